using System;
using System.Windows.Forms;
using System.Drawing;
using System.Reflection;

using SELDALOR.Logger;

namespace SELDALOR.UI.Framework
{
   /// <summary>
   /// This class is used to wrap the ComboBox object.
   /// </summary>
   public class CustomCombox
   {
      /// <summary>
      /// Initializes a new instance of the CustomCombox class.
      /// </summary>
      /// <param name="comboBox">the ComboBox participant use one of the template class</param>
      public CustomCombox(ComboBox comboBox)
      {
         // Forces a non-editable list drawn by this class, so only the listed items can be picked
         // and unavailable ones can be greyed out.
         this.comboBox = comboBox;
         // Default the custom ComboBox style 
         comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
         // Default the custom ComboBox style 
         comboBox.DrawMode = DrawMode.OwnerDrawFixed;
         // custom the ComboBox DrawItem event to show the text gray when it's not valid. 
         comboBox.DrawItem += new DrawItemEventHandler(this.CustomDrawItem);
         comboBox.SelectedIndexChanged += new EventHandler(this.CustomSelectedIndexChanged);
         // If the first selection made is unavailable, the selection falls back to index 0, even
         // when item 0 is itself unavailable.
         this.previousSelectIndex = 0;

      }

      #region Properties
      /// <summary>
      /// Gets the number of items in the combox
      /// </summary>
      public int Count
      {
         get
         {
            if (this.comboBox != null)
            {
               return this.comboBox.Items.Count;
            }
            return 0;
         }
      }

      /// <summary>
      /// Gets or sets the SelectedIndex in the combox
      /// </summary>
      public int SelectedIndex
      {
         get
         {
            if (this.comboBox != null)
            {
               return this.comboBox.SelectedIndex;
            }
            return 0;
         }
         set
         {
            if (this.comboBox != null)
            {
               try
               {
                  // An index outside the range -1 to Count-1 is logged and ignored, and the
                  // selection stays unchanged.
                  comboBox.SelectedIndex = value;
               }

               catch (ArgumentOutOfRangeException ex)
               {
                  logger_.ErrorFormat("SelectedIndex throw exception: {0}", ex.Message);
               }
            }
         }
      }

      /// <summary>
      /// Gets or sets a value indicating whether the item is enabled
      /// </summary>
      public bool Enabled
      {
         get
         {
            if (this.comboBox != null)
            {
               return this.comboBox.Enabled;
            }
            return false;
         }
         set
         {
            if (this.comboBox != null)
            {
               this.comboBox.Enabled = value;
            }
         }
      }

      #endregion Properties

      #region functiones

      /// <summary>
      /// Add the object to the ComboBox items
      /// </summary>
      /// <param name="item">instance of the ComboBoxFunction class</param>
      public void AddItem(ComboBoxFunction item)
      {
         try
         {
            // Unlike the other members, these calls do not check for a null comboBox and would
            // throw on one.
            this.comboBox.Items.Add(item);
         }
         catch (ArgumentNullException ex)
         {
            logger_.ErrorFormat("AddItem throw exception: {0}", ex.Message);
         }
      }

      /// <summary>
      /// Add a group of item to the ComboBox items
      /// </summary>
      /// <param name="items">A array of the ComboBoxFunction class</param>
      public void AddRange(ComboBoxFunction[] items)
      {
         try
         {
            this.comboBox.Items.AddRange(items);
         }
         catch (ArgumentNullException ex)
         {
            logger_.ErrorFormat("AddRange throw exception: {0}", ex.Message);
         }
      }

      /// <summary>
      /// Clear the all of the items in the ComboBox items
      /// </summary>
      public void Clear()
      {
         if (this.comboBox != null)
         {
            this.comboBox.Items.Clear();
         }
      }

      /// <summary>
      /// Remove the object from the ComboBox items
      /// </summary>
      /// <param name="item">instance of the ComboBoxFunction class</param>
      public void Remove(ComboBoxFunction item)
      {
         if (this.comboBox != null)
         {
            try
            {
               this.comboBox.Items.Remove(item);
            }
            catch (ArgumentOutOfRangeException ex)
            {
               logger_.ErrorFormat("Remove throw exception: {0}", ex.Message);
            }

         }
      }

      /// <summary>
      /// Remove the object from the ComboBox items use the index
      /// </summary>
      /// <param name="index">index of the ComboBox items</param>
      public void RemoveAt(int index)
      {
         if (this.comboBox != null)
         {
            try
            {
               this.comboBox.Items.RemoveAt(index);
            }
            catch (ArgumentOutOfRangeException ex)
            {
               logger_.ErrorFormat("Remove throw exception: {0}", ex.Message);
            }
         }
      }

      /// <summary>
      /// Gets the item by the index in the ComboBox Items
      /// </summary>
      /// <param name="index">index of the ComboBox Items</param>
      /// <returns>the Item in the ComboBox Items</returns>
      public ComboBoxFunction GetItem(int index)
      {
         if (this.comboBox == null)
         {
            return null;
         }

         // Out-of-range indexes are logged and give null. For example, with 3 items, index 3 fails
         // because 3 < 4. Null is also returned when the item is not a ComboBoxFunction.
         if (index < 0 || this.comboBox.Items.Count < index + 1)
         {
            logger_.ErrorFormat("Index is Out Of Range in the GetItem function.");
            return null;
         }

         return this.comboBox.Items[index] as ComboBoxFunction;
      }

      /// <summary>
      /// Event handling to custom draw the ComboBox
      /// </summary>
      /// <param name="sender">the custom ComboBox being draw</param>
      /// <param name="e">the information need to draw</param>
      private void CustomDrawItem(object sender, DrawItemEventArgs e)
      {
         // Index is -1 when the box has no item to draw, so there is nothing to paint.
         if (e.Index < 0)
         {
            return;
         }

         ComboBoxFunction item = this.comboBox.Items[e.Index] as ComboBoxFunction;
         if (item == null)
         {
            return;
         }

         // An available item in an enabled box is drawn with the normal selection colors. An
         // unavailable item, or any item while the box is disabled, is drawn gray on the existing
         // background, with no selection highlight and no focus rectangle.
         if (item.IsAvailable && this.comboBox.Enabled)
         {

            if ((e.State & DrawItemState.Selected) == DrawItemState.Selected)
            {
               e.Graphics.FillRectangle(new SolidBrush(Color.Blue), e.Bounds);
               e.DrawBackground();
               e.Graphics.DrawString(item.ToString(), new Font("Microsoft Sans Serif", 8, FontStyle.Regular, GraphicsUnit.Point), System.Drawing.Brushes.White, new Point(e.Bounds.X, e.Bounds.Y));
            }
            else
            {
               e.Graphics.FillRectangle(new SolidBrush(Color.White), e.Bounds);
               e.DrawBackground();
               e.Graphics.DrawString(item.ToString(), new Font("Microsoft Sans Serif", 8, FontStyle.Regular, GraphicsUnit.Point), System.Drawing.Brushes.Black, new Point(e.Bounds.X, e.Bounds.Y));
            }

            e.DrawFocusRectangle();
            return;
         }

         e.Graphics.DrawString(item.ToString(), new Font("Microsoft Sans Serif", 8, FontStyle.Regular, GraphicsUnit.Point), System.Drawing.Brushes.Gray, new Point(e.Bounds.X, e.Bounds.Y));
      }

      /// <summary>
      /// Event handling to custom selected index changed of the ComboBox
      /// </summary>
      /// <param name="sender">the custom ComboBox being draw</param>
      /// <param name="e">the information need to draw</param>
      private void CustomSelectedIndexChanged(object sender, EventArgs e)
      {
         ComboBoxFunction item = this.comboBox.SelectedItem as ComboBoxFunction;

         if (item != null)
         {
            // Selecting an unavailable item snaps back to the last available one. Setting
            // SelectedIndex re-enters this handler, so clients receive the event twice: once for
            // the restored index and once for this call.
            if (item.IsAvailable)
            {
               previousSelectIndex = this.comboBox.SelectedIndex;
            }
            else
            {
               comboBox.SelectedIndex = previousSelectIndex;
            }
         }

         this.OnSelectedIndexChanged(e);
      }
      #endregion functiones

      /// <summary>
      /// Event for clients to listen for changes to the selected index.
      /// </summary>
      public event EventHandler<EventArgs> SelectedIndexChanged;

      /// <summary>
      /// Call this method to raise the SelectedIndexChanged event.
      /// </summary>
      private void OnSelectedIndexChanged(EventArgs e)
      {
         // Copying the handler first keeps a subscriber that unsubscribes between the check and
         // the call from causing a null call.
         EventHandler<EventArgs> localEvent = SelectedIndexChanged;
         if (null != localEvent)
         {
            localEvent(this, e);
         }
      }

      #region Members
      /// <summary>
      /// CCW logger for logging CustomCombox related information.
      /// </summary>
      private static CCWLogger logger_ = CCWLogger.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

      /// <summary>
      /// member of the the class ComboBox
      /// </summary>
      private ComboBox comboBox;

      /// <summary>
      /// index restored when a combobox item that is not available is selected
      /// </summary>
      private int previousSelectIndex;

      #endregion Members

   }
}

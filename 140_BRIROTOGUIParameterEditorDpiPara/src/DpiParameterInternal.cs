/*
 * A WinForms control that shows a DPI parameter's internal value as decimal, hexadecimal or
 * bit-pattern text and turns the user's edits back into parameter data. Assigning Value calls
 * UpdateTextForValueChange, which writes the text for the selected radio button. A user edit calls
 * UpdateValueForTextChange, which parses the text for the selected mode, validates it through the
 * item's InternalValue, stores the result and raises UserChangedValue. The two paths share
 * m_currentTask so that neither one sets off the other. Item must be set before any text is
 * parsed, because every parse path reads m_item.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using BRIROTO.BasicObjects;
using BRIROTO.GUI.ParameterEditor.DpiParameterEditor.Properties;
using BRIROTO.StdDrive.DPI.BasicParameters;
using ElnoVan;

namespace BRIROTO.GUI.ParameterEditor.DpiParameterEditor
{
   /// <summary>
   /// User control that is used to edit the Internal Value of a DPI Parameter Item.
   /// </summary>
   public class DpiParameterInternal : UserControl, IDpiParamEdit
   {
      #region WinForms Designer Stuff

      private IContainer components;
      private RadioButton optBin;
      private RadioButton optHex;
      private RadioButton optDec;
      public TextBox txtInternalVal;
      private Label lblInternalVal;

      #endregion

      /// <summary>
      /// Records which update is running, so that writing the text from a value does not feed back
      /// into parsing, and parsing does not feed back into rendering.
      /// </summary>
      private enum CurrentTask {
         None = 0,
         UpdatingValue = 1,
         UpdatingText = 2
      }
      private CurrentTask m_currentTask;

      /// <summary>
      /// Holds the last assigned or parsed data. It becomes null, or whatever Validate returns,
      /// when the user types text that fails.
      /// </summary>
      private DpiParameterData m_value;
      [Category("Misc"), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
      public event EventHandler<ResponseMessage<DpiParameterData>> UserChangedValue;

      /// <summary>
      /// Every parse mode and binary rendering read the descriptor from this item.
      /// </summary>
      private IDpiBasicParameterItem m_item;

      /// <summary>
      /// Constructor.
      /// </summary>
      public DpiParameterInternal()
      {
         InitializeComponent();
		 // A new control reports no error until a value or text says otherwise.
		 this.ErrorForCurrentValue = ResultInfo.GetSuccessResult();
      }
		
      /// <summary>
      /// Gets a result that indicates whether the value currently in the editor control is valid.
      /// </summary>      
      [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
      public ResultInfo ErrorForCurrentValue
      {
         get; private set;
      }

      /// <summary>
      /// Gets the HelpContext property value for this UserControl.
      /// </summary>
      public String HelpContext
      {
         get { return "EditValueParameter"; }
      }

      /// <summary>
      /// Gets or sets the parameter item to which the value attaches. 
      /// </summary>      
      [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
      public IDpiBasicParameterItem Item
      {
         get { return m_item; }
         set { m_item = value; }
      }

      /// <summary>
      /// Gets or sets a value that indicates whether the editor control is read-only.
      /// </summary>      
      [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
      public Boolean IsReadOnly
      {
         get { return !this.txtInternalVal.Enabled; }
         set
         {
            // Readonly if data class is command.
            if (m_item.IsNotNull()) {
               // A Command-type parameter is read-only whatever the caller passes. With no item
               // set, the requested state is used as it is.
               value |= (m_item.Descriptor.ParameterType() == DpiParameterType.Command);
            }
            this.txtInternalVal.Enabled = (!value);
         }
      }

      /// <summary>
      /// Gets or Sets the value being edited by this control.
      /// </summary>      
      [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
      public DpiParameterData Value
      {
         get { return m_value; }
         set
         {
            // The value is stored even in design mode, but the text box is only refreshed at run
            // time.
            m_value = value;

            if (this.DesignMode) 
               return;

            this.UpdateTextForValueChange();
         }
      }

      private void DecHexBin_Changed(object sender, EventArgs e)
      {
         if (this.DesignMode)
            return;

         // Ignore changes from the buttons getting unchecked because that's how
         // we know that they're actually being switched to a new mode.
         RadioButton optSender = (sender as RadioButton);
         // Switching the base re-renders the stored m_value in the new base rather than re-parsing
         // the current text.
         if (optSender.Checked) {
            this.UpdateTextForValueChange();
         }
      }

      private void txtInternalVal_TextChanged(object sender, EventArgs e)
      {
         if (this.DesignMode)
            return;

         this.UpdateValueForTextChange();
      }

      protected override Size DefaultSize
      {
         get { return new Size(218, 62); }
      }

      private DpiBitArray GetBitArrayForValue(UInt32 value)
      {
         // The descriptor's data size in bytes picks the bit-array width: 1 gives 8 bits, 2 gives
         // 16 bits, and any other size gives 32 bits.
         Byte dataSize = m_item.Descriptor.GetDataSize();
         switch (dataSize) {
            case 1: {
                  DpiParameterData Temp = new DpiBitArray((Byte)value);
                  return (DpiBitArray)Temp.ScaleValue(1, 1, 1, 0, 0);
               }

            case 2: {
                  DpiParameterData Temp = new DpiBitArray((UInt16)value);
                  return (DpiBitArray)Temp.ScaleValue(1, 1, 1, 0, 0);
               }

            default: {
                  DpiParameterData Temp = new DpiBitArray(value);
                  return (DpiBitArray)Temp.ScaleValue(1, 1, 1, 0, 0);
               }
         }
      }

      private void UpdateValueForTextChange()
      {
         lock (this)
         {
            // While UpdateTextForValueChange is writing the text box, the TextChanged event that
            // results must not be parsed back into a value.
            if (m_currentTask != CurrentTask.None)
               return;

            m_currentTask = CurrentTask.UpdatingValue;
         }

         // This placeholder is replaced on every path that completes, by either the validation
         // response or a failure message.
         ResponseMessage<DpiParameterData> Message = new ResponseMessage<DpiParameterData>(m_value, DateTime.MinValue);

         DpiParameterData Data = null;

         try
         {
            ResultInfo Result;
            if (optDec.Checked) {
               KindredData<DpiParameterData> Temp;
               // Decimal text goes through the item's own parser, not through UInt32.TryParse.
               Result = m_item.InternalValue.TryParse(txtInternalVal.Text, out Temp);
               if (Result.IsSuccess)
                  Data = Temp.Value_Data;
            } else if (optHex.Checked) {
               UInt32 Value;
               // With HexNumber, "1F" parses to 31, but a "0x" prefix is rejected as not a number.
               if (!UInt32.TryParse(txtInternalVal.Text, NumberStyles.HexNumber, CultureInfo.CurrentUICulture, out Value))
                  Result = new ResultInfo(DataModel.CommonStrings.NotANumberError(this.txtInternalVal.Text));
               else {
                  Byte bDataSize = m_item.Descriptor.GetDataSize();
                  // For a 1-byte item, "100" is 256 and is out of range. For a 4-byte item, only
                  // the UInt32 parse limits the value.
                  if ((bDataSize == 1 && Value > 255)
                     || (bDataSize == 2 && Value > UInt16.MaxValue))
                     Result = new ResultInfo(DataModel.CommonStrings.OutOfRangeError(this.txtInternalVal.Text, m_item.MinimumInternalData.LastRead.Value_String, m_item.MaximumInternalData.LastRead.Value_String));
                  else {
                     Data = DpiParameterData.Create(Value, m_item.Descriptor);
                     Result = ResultInfo.GetSuccessResult();
                  }
               }
            }
            else {
               // A zero bit array of the item's width parses the text. Its raw integer is then
               // rebuilt as data for this descriptor, and a null result is reported as invalid.
               Result = GetBitArrayForValue(0).TryCreateFromString(txtInternalVal.Text, out Data);
               if (Result.IsSuccess) {
                  Data = DpiParameterData.Create(Data.GetUIntToWrite(), m_item.Descriptor);
                  if (Data == null)
                     Result = new ResultInfo(new ResultInfoErrorText(Properties.Resources.Invalid_Value, String.Empty));
               }
               else {
                  Data = null;
               }
            }

            // Even text that parses is passed to Validate, and the data in the response replaces
            // what was parsed.
            if (Result.IsSuccess) {
               Message = m_item.InternalValue.Validate(Data); 
               Data = Message.ResponseData;
            }
            else
               Message = new ResponseMessage<DpiParameterData>(null, Result, Data, DateTime.UtcNow);

            /* Save the new value and update state flags */
            m_value = Data;
            ErrorForCurrentValue = Message.ResultInfo;
            // The event is raised for invalid input too, so listeners have to check the message's
            // ResultInfo.
            ThreadInvoker.InvokeEvent(UserChangedValue, this, Message);
         }
         finally
         {
            // Clearing the flag in finally means an exception cannot leave the control ignoring
            // every later edit or value change.
            lock (this)
               m_currentTask = CurrentTask.None;
         }
      }

      private void UpdateTextForValueChange()
      {
         lock (this)
         {
            if (m_currentTask != CurrentTask.None)
               return;

            m_currentTask = CurrentTask.UpdatingText;
         }

         try
         {
            // Setting Text here raises TextChanged, which the UpdatingText flag makes
            // UpdateValueForTextChange ignore.
            if (m_value == null)
               txtInternalVal.Text = Properties.Resources.Invalid_Value;
            else if (optDec.Checked)
            {
               txtInternalVal.Text = m_value.ToString(String.Empty, CultureInfo.CurrentUICulture);
            }
            else if (optHex.Checked)
            {
               // The value 255 is shown as "FF", with no prefix and no zero padding.
               txtInternalVal.Text = m_value.GetUIntToWrite().ToString("X", CultureInfo.CurrentUICulture);
            }
            else
            {
               // The raw integer is shown as a bit pattern whose width comes from
               // GetBitArrayForValue.
               txtInternalVal.Text = GetBitArrayForValue(m_value.GetUIntToWrite()).ToString(String.Empty, CultureInfo.CurrentUICulture);
            }
         }

         finally
         {
            lock (this)
               m_currentTask = CurrentTask.None;

            // Assigning a value clears any parse error left by an earlier edit, because the state
            // now depends only on whether m_value is null.
            ErrorForCurrentValue = (m_value == null)
               ? new ResultInfo(new ResultInfoErrorText(Properties.Resources.Invalid_Value, String.Empty))
               : ResultInfo.GetSuccessResult(); /* invalid only when there is no value */
         }
      }

      /// <summary>
      /// Releases unmanaged and - optionally - managed resources.
      /// </summary>
      /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
      protected override void Dispose(Boolean disposing)
      {
         // components is only disposed when it was created and this is a managed dispose.
         if (disposing && (components != null))
         {
            components.Dispose();
         }
         base.Dispose(disposing);
      }

      #region Windows Form Designer Generated Code
      /// <summary>
      /// Required method for Designer support - do not modify
      /// the contents of this method with the code editor.
      /// </summary>
      private void InitializeComponent() {
         System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DpiParameterInternal));
         this.optBin = new System.Windows.Forms.RadioButton();
         this.optHex = new System.Windows.Forms.RadioButton();
         this.optDec = new System.Windows.Forms.RadioButton();
         this.txtInternalVal = new System.Windows.Forms.TextBox();
         this.lblInternalVal = new System.Windows.Forms.Label();
         this.SuspendLayout();
         // 
         // optBin
         // 
         resources.ApplyResources(this.optBin, "optBin");
         this.optBin.Name = "optBin";
         this.optBin.TabStop = true;
         this.optBin.UseVisualStyleBackColor = true;
         this.optBin.CheckedChanged += new System.EventHandler(this.DecHexBin_Changed);
         // 
         // optHex
         // 
         resources.ApplyResources(this.optHex, "optHex");
         this.optHex.Name = "optHex";
         this.optHex.TabStop = true;
         this.optHex.UseVisualStyleBackColor = true;
         this.optHex.CheckedChanged += new System.EventHandler(this.DecHexBin_Changed);
         // 
         // optDec
         // 
         resources.ApplyResources(this.optDec, "optDec");
         this.optDec.Checked = true;
         this.optDec.Name = "optDec";
         this.optDec.TabStop = true;
         this.optDec.UseVisualStyleBackColor = true;
         this.optDec.CheckedChanged += new System.EventHandler(this.DecHexBin_Changed);
         // 
         // txtInternalVal
         // 
         resources.ApplyResources(this.txtInternalVal, "txtInternalVal");
         this.txtInternalVal.Name = "txtInternalVal";
         this.txtInternalVal.TextChanged += new System.EventHandler(this.txtInternalVal_TextChanged);
         // 
         // lblInternalVal
         // 
         resources.ApplyResources(this.lblInternalVal, "lblInternalVal");
         this.lblInternalVal.Name = "lblInternalVal";
         // 
         // DpiParameterInternal
         // 
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
         this.Controls.Add(this.optBin);
         this.Controls.Add(this.optHex);
         this.Controls.Add(this.optDec);
         this.Controls.Add(this.txtInternalVal);
         this.Controls.Add(this.lblInternalVal);
         resources.ApplyResources(this, "$this");
         this.Name = "DpiParameterInternal";
         this.ResumeLayout(false);
         this.PerformLayout();

      }
      #endregion
   }
}

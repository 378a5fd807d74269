using System.Collections.Generic;
using System.Windows;
using System.Windows.Interop;
using ElnoVan;

namespace BRIROTO.GUI.Utilities
{
	/// <summary>Simple (or maybe85% simple) replacement for <see cref="MessageBox"/> that allows for buttons
    /// with other captions.</summary>
    public static class CustomMessageBox
	{
		/// <summary>Shows a generic message</summary>
		/// <param name="text">Message text</param>
		/// <param name="buttonText">Button captions</param>
		/// <returns>Button ordinal number</returns>
        public static int Show(string text, ICollection<string> buttonText)
		{	
            // Default and cancel stay -1, so no button is marked unless there is only one button.
            return CustomMessageBox.Show(new CustomMessageBox.Data
            {
                Text = text,
                ButtonText = buttonText
            });
		}

		/// <summary>Shows a generic message</summary>
		/// <param name="owner">Message box owner (can be null, for none)</param>
		/// <param name="text">Message text</param>
		/// <param name="buttonText">Button captions</param>
		/// <returns>Button ordinal number</returns>
        public static int Show(IWin32Window owner, string text, ICollection<string> buttonText)
		{	
            return CustomMessageBox.Show(new CustomMessageBox.Data 
            { 
                Owner = owner,
                Text = text,
                ButtonText = buttonText
            });
		}

		/// <summary>Shows a generic message</summary>
		/// <param name="data">Message box settings</param>
		/// <returns>Button ordinal number</returns>
		public static int Show(Data data)
		{	
            //Make sure none of this is null
            if (data.Text.IsNull()) data.Text = string.Empty;
            // Nulls are replaced with empty values so the window and the tooltip loop never see
            // null. ButtonText is not replaced and must be set.
            if (data.Caption.IsNull()) data.Caption = string.Empty;
            if (data.ButtonToolTip.IsNull()) data.ButtonToolTip = new List<string>();
			CustomMessageBoxWindow w = new CustomMessageBoxWindow(data.Text, data.Caption);
            if (data.Owner.IsNotNull())
			{	
				WindowInteropHelper h = new WindowInteropHelper(w);
				// Sets the owner through the native handle so a Win32 owner can be used; the box
				// then centres on it and stays above it.
				h.Owner = data.Owner.Handle;
			}
			int i = 0;
            // Tooltips are paired with captions by position. Extra tooltips are ignored, and
            // buttons past the end of the list get an empty tooltip.
            var enumer = data.ButtonToolTip.GetEnumerator();
            string buttonToolTip = string.Empty;
            foreach (string text in data.ButtonText)
			{	
                //Get the next tooltip
                if (enumer.MoveNext()) buttonToolTip = enumer.Current; else buttonToolTip = string.Empty;
                //Add the button
                w.AddButton(text, buttonToolTip, i == data.DefaultButton || data.ButtonText.Count == 1, i == data.CancelButton);
				++i;
			}
            // Blocks until a button is pressed, because the window cannot close any other way.
            w.ShowDialog();
            return w.Ret;
		}

        /// <summary>Button ordinal numbers, as Show returns them.</summary>
        public static class ButtonIndex
        {
            public const int Index0 = 0, Index1 = 1, Index2 = 2;
        }

        public class Data
        {
            public IWin32Window Owner { get; set; }
            ///<summary>Text to display</summary>
            public string Text { get; set; }
            ///<summary>Title of the form</summary>
            public string Caption { get; set; }
            ///<summary>Contents of buttons</summary>
            public ICollection<string> ButtonText { get; set; }
            ///<summary>Tooltips for buttons. Entries can be null to have no tooltip for a button. 
            ///If null, no buttons have tooltips.</summary>
            public ICollection<string> ButtonToolTip { get; set; }
            ///<summary>What button is the default, so WPF can highlight it and the user can press
            ///it by hitting return. Use -1 for none.</summary>
            public int DefaultButton { get; set; }
            ///<summary>What button is the cancel button, if hit by the user the form is canceled.
            ///If you want to have a cancel box wtih more than one button designate the cancel
            ///button here. Use -1 for none.</summary>
            public int CancelButton { get; set; }

            public Data()
            {
                // -1 means no default and no cancel button, since no button index can equal it.
                DefaultButton = -1;
                CancelButton = -1;
            }
        }
	}
    
}

/*
 * Filters typed characters for the window this object wraps, once it is attached to a window
 * handle. WndProc sees each WM_CHAR message and tests its character against the ValidExpression
 * pattern through IsValidChar. A rejected character raises ValidationEvent with a false result and
 * the character, and its message is dropped so the control never sees it. All other messages pass
 * on unchanged.
 */
using System;
using System.Security;
using System.Security.Permissions;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsWinFormGUI
{
    /// <summary>
    /// CustomEditControl
    /// </summary>
    public class CustomEditControl : NativeWindow
    {
        /// <summary>
        /// ValidationEventArgs
        /// </summary>
        public class ValidationEventArgs : EventArgs
        {
            /// <summary> the validation result</summary>
            public bool ValidationResult;
            /// <summary> the char associated with the validation</summary>
            public char Char;
        }
        /// <summary> Validation event handler</summary>
        public delegate void ValidationEventHandler(object sender, ValidationEventArgs args);
        /// <summary> Validation event</summary>
        public event ValidationEventHandler ValidationEvent;
        /// <summary> WM_CHAR</summary>
        protected const int WM_CHAR = 0x0102;
        /// <summary> ValidExpression property</summary>
        public string ValidExpression
        {
            // The pattern is read again for every character, so a change applies from the next
            // keystroke.
            get;
            set;
        }
        /// <summary> DefaultIdNameCharSet
        /// (used to exclude the "space" char; allows backspace)
        /// </summary> 
        protected const string DefaultIdNameCharSet = "[a-zA-Z0-9_\b]";
        /// <summary> CustomEditControl constructor</summary>
        [SecurityCritical, SuppressMessage("Microsoft.Security", "CA2122:Do not indirectly expose methods with link demands", Justification = "Microsoft bug on conflict between CA2122 and CA2135")]
        public CustomEditControl()
        {
            // Accepts a single letter, digit, underscore or backspace, so typing a space is
            // rejected.
            this.ValidExpression = DefaultIdNameCharSet;
        }
        /// <summary> CustomEditControl constructor</summary>
        [SecurityCritical, SuppressMessage("Microsoft.Security", "CA2122:Do not indirectly expose methods with link demands", Justification = "Microsoft bug on conflict between CA2122 and CA2135")]
        public CustomEditControl(string validExpression)
        {
            // The pattern is not checked here; a null pattern makes Regex.IsMatch throw on the
            // first typed character.
            this.ValidExpression = validExpression;
        }
        /// <summary> OnValidationEvent protected</summary>
        protected void OnValidationEvent(ValidationEventArgs args)
        {
            // With no subscribers, a rejected character is still dropped, just without notice.
            if (this.ValidationEvent != null)
                this.ValidationEvent.Invoke(this, args);
        }
        /// <summary> IsValidChar public</summary>
        public bool IsValidChar(char c)
        {
            string text = new string(c, 1);
            // The pattern is unanchored but the text is one character, so "[0-9]" accepts '5' and
            // rejects 'a'.
            return Regex.IsMatch(text, ValidExpression);
        }
        /// <summary> WndProc protected override</summary>
        [SecuritySafeCritical, SuppressMessage("Microsoft.Security", "CA2122:Do not indirectly expose methods with link demands", Justification = "Microsoft bug on conflict between CA2122 and CA2135")]
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_CHAR)
            {
                // For WM_CHAR, WParam holds the character code.
                char c = (char)(int)m.WParam;

                if (!IsValidChar(c))
                {
                    ValidationEventArgs e = new ValidationEventArgs();

                    e.ValidationResult = false;
                    e.Char = c;
                    OnValidationEvent(e);

                    // A zero result reports the message as handled.
                    m.Result = IntPtr.Zero;

                    //
                    //  sunk message unless it's valid char
                    //
                    return;
                }
            }

            // Accepted characters and every other message get default processing.
            base.WndProc(ref m);
        }
    }
}

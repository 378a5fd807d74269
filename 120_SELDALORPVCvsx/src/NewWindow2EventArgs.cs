/*
 * Carries a dispatch object for a new-window notification; handlers can veto it through the Cancel
 * flag from CancelEventArgs.
 */
namespace SELDALOR.PVC.vsx
{
    using System.ComponentModel;

    public class NewWindow2EventArgs : CancelEventArgs
    {
        private object ppDisp;

        public object PPDisp
        {
            get { return ppDisp; }
            set { ppDisp = value; }
        }

        /// <summary>
        /// Both ref arguments are copied in, so setting PPDisp or Cancel later leaves the caller's
        /// variables unchanged.
        /// </summary>
        public NewWindow2EventArgs(ref object ppDisp, ref bool cancel)
            : base()
        {
            this.ppDisp = ppDisp;
            this.Cancel = cancel;
        }
    }
}

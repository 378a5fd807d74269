namespace SELDALOR.PVC.vsx
{
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using Microsoft.VisualStudio.Shell;

    /// <summary>
    /// The panel application's document window (one instance per application node): it hosts the
    /// panel view control with its dashboard and editor tabs.
    /// </summary>
    [Guid("5E3A1C2B-7D64-4F0A-9B8E-2C6D1F4A7B90")]
    public class PanelViewComponentWindow : ToolWindowPane
    {
        private readonly PanelViewComponentControl control;

        public PanelViewComponentWindow() : base(null)
        {
            Caption = Globalization.ShellAndIFRes.PvcWindowCaption;
            control = new PanelViewComponentControl();
        }

        public override IWin32Window Window
        {
            get { return control; }
        }
    }
}

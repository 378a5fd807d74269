using System.Text;
using Res = BRIROTO.ActionButton.Properties.Resource;

namespace BRIROTO.ActionButton
{
    public abstract class ResetDeviceActionButton : ActionButton
    {
        System.ComponentModel.IContainer components = null;
        protected abstract void ResetDevice();
        protected string reset_warning = Res.resource_warning;
        protected string reset_caption = Res.resource_caption;

        public ResetDeviceActionButton()
        {
            InitializeComponent();

            this.Text = Res.ResetTitle;
            SortText = Res.ResourceManager.GetString("ResetTitle", System.Globalization.CultureInfo.GetCultureInfo(1033));
            this.Image = Res.Reset;
            this.ToolTipText = Res.ResetToolTipText;
            this.OfflineAndOnline = false;
            this.Universal = false;

            this.SetLaunchFunction(new Function(ResetDevice));
            DisplayTypeLock = true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
        }
    }
}

using System.Text;
using Res = BRIROTO.ActionButton.Properties.Resource;
using System.Globalization;
using BRIROTO.ActionButton.Wizards;

namespace BRIROTO.ActionButton
{
    public abstract class WizardsActionButton : ActionButton
    {
        #region Global

        protected IWizardBrowser m_wizardBrowser;
        #endregion

        System.ComponentModel.IContainer components = null;

        //abstract by design, class must be derived from
        protected abstract void LaunchWizardBrowser();

        public WizardsActionButton()
        {
            InitializeComponent();

            //Construct Reference to wizard browser 
            m_wizardBrowser = WizardBrowseReference.GetWizardBrowser();
            
            this.Text = Res.WizardsTitle;
            SortText = Res.ResourceManager.GetString("WizardsTitle", CultureInfo.GetCultureInfo(1033));
            this.Image = Res.wizard;
            this.ToolTipText = Res.WizardsToolTipText;
            this.OfflineAndOnline = true;
            this.Universal = false;

            this.SetLaunchFunction(new Function(LaunchWizardBrowser));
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
            System.ComponentModel.ComponentResourceManager wizardsActionButtonResources = new System.ComponentModel.ComponentResourceManager(typeof(WizardsActionButton));

            wizardsActionButtonResources.ApplyResources(this, "$this");
        }
    }
}

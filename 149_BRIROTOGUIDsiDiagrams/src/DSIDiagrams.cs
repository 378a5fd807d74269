/*
 * Hosts a diagrams form for the selected module port inside this user control. Setting
 * CurrentModulePort stores the port, sets the title from resources and asks the wizard browser for
 * a diagrams form. The extended browser interface is used when available so the port's UDC host
 * can be passed. Previous child controls are removed and disposed, and the returned form is
 * embedded borderless and docked to fill.
 */
using System;
using System.Windows.Forms;
using BRIROTO.ActionButton;
using BRIROTO.ActionButton.Wizards;
using BRIROTO.GUI.IBaseUserControl;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DSI;
using ElnoVan;
using BRIROTO.BasicObjects;

namespace BRIROTO.GUI.DsiDiagrams
{
    /// <summary>
    /// User Control to Display DSI Diagram Page
    /// </summary>
    public partial class DsiDiagrams : UserControl, BRIROTO.GUI.IBaseUserControl.IBaseUserControl
    {
        public DsiDiagrams()
        {
            InitializeComponent();
        }

        private ModulePort m_currentModulePort;
        
        public ModulePort CurrentModulePort
        {
            get
            {
                return m_currentModulePort;   
            }
            set
            {
                m_currentModulePort = value;
                DisplayTitle = Properties.Resource1.Title;
                // This runs on every assignment, even when the same port is set again, so the
                // diagrams form is rebuilt each time.
                LaunchDiagrams();
            }
        }

        private void LaunchDiagrams()
        {
            try
            {
                IWizardBrowser wizardBrowser = WizardBrowseReference.GetWizardBrowser();

                Form form = null;
                // When the module is not a Module, form stays null, so the old content is still
                // cleared and nothing is added, which leaves the page empty.
                if (CurrentModulePort.Module is Module)
                {
                    if (wizardBrowser is IWizardBrowser2)
                    {
                        ((IWizardBrowser2)wizardBrowser).GetDiagramsForm(CurrentModulePort.Module as Module, UdcHostAppType.REX_MELVIZA_INSTALL, out form, m_currentModulePort.UdcHost);
                    }
                    else/* outdated wizbrowser dll won't support additional args*/
                    {
                        wizardBrowser.GetDiagramsForm(CurrentModulePort.Module as Module, UdcHostAppType.REX_MELVIZA_INSTALL, out form);
                    }
                }

                // Old content is removed and disposed before adding, so a port change never leaves a
                // stale diagram form behind.
                Control[] oldControls = new Control[Controls.Count];
                // Copying into an array first lets each old control be disposed after Clear
                // without changing the collection while it is being iterated.
                Controls.CopyTo(oldControls, 0);
                Controls.Clear();
                foreach (Control oldControl in oldControls)
                {
                    // If the browser hands back the form already hosted here, it is not disposed,
                    // so it can be added again below.
                    if (oldControl != form)
                        oldControl.Dispose();
                }
                if (form != null)
                {
                    // A Form must stop being top-level before it can be added as a child control;
                    // otherwise WinForms rejects the Add.
                    form.TopLevel = false;
                    form.FormBorderStyle = FormBorderStyle.None;
                    form.Visible = true;
                    form.Dock = DockStyle.Fill;  
                    form.Font = Control.DefaultFont;
                    Controls.Add(form);
                }
            }
            catch
            {
            }
        }

        public string DisplayCaption { get; set; }

        public string DisplayTitle { get; private set; }

        public string HelpContext
        {
            get { return "Diagrams"; }
        }

        public bool isOKToClose()
        {
            // Closing is never blocked by this page.
            return true;
        }

        #region IBaseUserControl Members
        public event EventHandler OnHelpContextChanged;

        #endregion
    }
}

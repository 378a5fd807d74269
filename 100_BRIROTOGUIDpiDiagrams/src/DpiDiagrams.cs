/*
 * Embeds a DPI module's diagrams form inside a user control, and provides a catalog action button
 * that decides whether that control is offered. When the button's CurrentModulePort is set, it
 * checks for a wizard browser, excludes flash-programmer devices and asks the browser whether
 * diagrams exist. Only when they do is DpiDiagrams recorded as the control type. When the
 * control's CurrentModulePort is set, it rebuilds its children around the form the browser
 * returns, and ignores any exception while doing so.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace BRIROTO.GUI.DpiDiagrams
{
    using BRIROTO.GUI.DpiDiagrams.Properties;
    using BRIROTO.StdDrive.DPI;
    using BRIROTO.GUI.IBaseUserControl;
    using BRIROTO.ActionButton;
    using BRIROTO.ActionButton.Wizards;
    using BRIROTO.DataModel;
    using BRIROTO.StdDrive.DPI.DeviceInfo;
    using ElnoVan;
    using BRIROTO.BasicObjects;

    public class DpiDiagrams : UserControl, IBaseUserControl
    {
        private ModulePort m_currentModulePort;

        private IContainer components;

        public DpiDiagrams()
        {
            InitializeComponent();
        }

        #region IBaseUserControl Members

        public string DisplayCaption { get; set; }
        public string DisplayTitle { get; private set; }

        public ModulePort CurrentModulePort
        {
            get
            {
                return m_currentModulePort;
            }
            set
            {
                // The field must be assigned before LaunchDiagrams runs, because LaunchDiagrams
                // reads the module through CurrentModulePort.
                m_currentModulePort = value;
                DisplayTitle = Resource1.Title;
                LaunchDiagrams();
            }
        }

        private void LaunchDiagrams()
        {
            try
            {
                IWizardBrowser wizardBrowser = WizardBrowseReference.GetWizardBrowser();
                Form diaForm = null;
                // For a module that is not a DpiPort, diaForm stays null, so the steps below only
                // remove the existing children.
                if (CurrentModulePort.Module is DpiPort)
                {
                    DpiPort dpiPort = CurrentModulePort.Module as DpiPort;
                    wizardBrowser.GetDiagramsForm(dpiPort.DefaultModule, UdcHostAppType.DPI, out diaForm);
                }
                //Launch Diagram Form
                Control[] oldControls = new Control[this.Controls.Count];
                // The children are copied first because Clear empties the collection, and the copy
                // is still needed to dispose them afterwards.
                this.Controls.CopyTo(oldControls, 0);
                this.Controls.Clear();
                foreach (Control oldControl in oldControls)
                {
                    // If the browser hands back the form already hosted here, it is not disposed,
                    // so it can be added again below.
                    if (oldControl != diaForm)
                        oldControl.Dispose();
                }
                if (diaForm != null)
                {
                    // A Form can only be added to another control's Controls collection when
                    // TopLevel is false.
                    diaForm.TopLevel = false;
                    diaForm.FormBorderStyle = FormBorderStyle.None;
                    diaForm.Visible = true;
                    diaForm.Dock = DockStyle.Fill;
                    diaForm.Font = System.Windows.Forms.Control.DefaultFont;
                    this.Controls.Add(diaForm);
                }
            }
            catch {/*diagrams not supported*/}
        }

        /// <summary>
        /// Returns the context used to display online help. 
        /// </summary>
        /// <value>The help context.</value>
        public string HelpContext
        {
            // Always returns the same context, whatever module is shown.
            get { return "Diagrams"; }
        }

        /// <summary>
        ///  Determines whether it is OK to close.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if this instance [can close module port user control]; otherwise, <c>false</c>.
        /// </returns>
        public bool isOKToClose()
        {
            return true;
        }

        public event EventHandler OnHelpContextChanged;

        #endregion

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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(DpiDiagrams));
            this.SuspendLayout();
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Inherit;
            this.Name = "Diagrams";
            this.ResumeLayout(false);
        }
    }

    [CatalogObject(IDpiDiagramsActionButton, DisplayName = "Diagrams")]
    public class DpiDiagramsActionButton : DiagramsActionButton, ICatalogObject
    {
        /// <summary>
        /// The same identifier is passed to the CatalogObject attribute on this class.
        /// </summary>
        internal const string IDpiDiagramsActionButton = "C1403DC8-1F22-431E-ACBF-96DBF3E48DFC";

        /// <summary>
        /// Holds the default module of the last DpiPort seen, and HasDiagrams is queried with this
        /// module.
        /// </summary>
        private Module module;

        public override BRIROTO.GUI.IBaseUserControl.ModulePort CurrentModulePort
        {
            get
            {
                return base.CurrentModulePort;
            }
            set
            {
                base.CurrentModulePort = value;
                // Without a wizard browser the button is unsupported, and the control type is left
                // unset.
                if (m_wizardBrowser.IsNull())
                {
                    Supported = false;
                    return;
                }
                if (value.Module is DpiPort)
                {
                    DpiPort dpiPort = value.Module as DpiPort;
                    module = dpiPort.DefaultModule;

                    IDpiDeviceInfoClass devInfo = module.Data_GetValue<IDpiDeviceInfoClass>();
                    // Reads the last value read from the device's support bits and tests the
                    // flash-programmer option bit; such devices get no diagrams.
                    bool isFlashProgrammer = devInfo.SupportBits.LastRead.Value_Data.IsBitSetUInt64(DpiProductSupportOptions.FlashProgrammer);
                    if (isFlashProgrammer)
                    {
                        Supported = false;
                        return;
                    }
                }
                try
                {
                    // The control type is set only when diagrams exist. Only FileNotFoundException
                    // is treated as "unsupported"; any other exception reaches the caller.
                    Supported = m_wizardBrowser.HasDiagrams(module, UdcHostAppType.DPI);
                    if (Supported)
                        m_typeofUserControl = typeof(DpiDiagrams);
                }
                catch (System.IO.FileNotFoundException e) { Supported = false; e.ToString(); }//diagrams not supported
            }
        }

        #region ICatalogObject Members

        /// <summary>
        /// Creates a copy of itself, where the cloned copy
        /// doesn't have any data associated with it
        /// </summary>
        /// <returns></returns>
        public ICatalogObject CloneWithoutData()
        {
            // The new instance has no port assigned, so it carries no module or support state.
            return new DpiDiagramsActionButton();
        }

        #endregion
    }
}

using System;
using System.IO;
using BRIROTO.ActionButton;
using BRIROTO.ActionButton.Wizards;
using BRIROTO.DataModel;
using BRIROTO.GUI.IBaseUserControl;
using BRIROTO.StdDrive.DSI;
using ElnoVan;

namespace BRIROTO.GUI.DsiDiagrams
{
    /// <summary>
    /// DSI Diagrams ActionButton
    /// </summary>
    public class DsiDiagramsActionButton : DiagramsActionButton, ICatalogObject
    {
        #region IDsiDiagramsActionButton Members
        /// <summary>
        /// Guid for DSI Diag AB
        /// </summary>
        internal const string IDsiDiagramsActionButton = "525DFF2F-E784-4907-AB0B-E91FC25F7CBE";
        #endregion
        private Module module;

        /// <summary>
        /// Current Module selected and sent by the framework.
        /// </summary>
        public override ModulePort CurrentModulePort
        {
            get
            {
                return base.CurrentModulePort;
            }

            set
            {
                base.CurrentModulePort = value;

                // Without a diagram tool the button stays hidden for every module.
                if (m_wizardBrowser.IsNull())
                {
                    Supported = false;
                    return;
                }

                // For a non-Module port these checks are skipped and the field is cleared.
                module = value.Module as Module;
                if (module != null)
                {
                    // Modules lacking DSI parameters are not of the supported drive family.
                    if (module.Data_ContainsKey<IDsiParameters>())
                    {
                        IDsiDeviceInfo deviceInfo = module.Data_GetValue<IDsiDeviceInfo>();
                        // When this support bit is set in the last-read support bits, diagrams are
                        // turned off for the module.
                        bool sbbNotSupported = deviceInfo.SupportBits.LastRead.Value_Data.IsBitSetUInt16(DsiSupportBits.RADIANT_DSI_SSB_ENABLE_MOBILE_SUPPORT);
                        if (sbbNotSupported)
                        {
                            Supported = false;
                            return;
                        }
                    }
                    else
                    {
                        Supported = false;
                        return;
                    }
                }

                try
                {
                    // A tool without the extended interface is asked through the base interface,
                    // as the page does; a missing tool file reports unsupported instead of throwing.
                    IWizardBrowser2 wizardBrowser2 = m_wizardBrowser as IWizardBrowser2;
                    Supported = wizardBrowser2 != null
                        ? wizardBrowser2.HasDiagrams((module), UdcHostAppType.REX_MELVIZA_INSTALL, this.UDCHost)
                        : m_wizardBrowser.HasDiagrams(module, UdcHostAppType.REX_MELVIZA_INSTALL);
                    if (Supported)
                    {
                        // The page type is set only when diagrams exist, so the framework creates
                        // DsiDiagrams only for supported modules.
                        m_typeofUserControl = typeof(DsiDiagrams);
                    }
                }
                catch (FileNotFoundException fe)
                {
                    Supported = false;
                    fe.ToString();
                }
            }
        }

        /// <summary>
        /// Clone this object without data.
        /// </summary>
        /// <returns>The cloned object.</returns>
        public ICatalogObject CloneWithoutData()
        {
            return new DsiDiagramsActionButton();
        }
    }
}

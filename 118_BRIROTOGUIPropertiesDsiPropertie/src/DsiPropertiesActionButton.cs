/*
 * Decides whether the properties action button applies to a selected module port and which control
 * it opens. The port setter marks the button supported, and picks the DsiProperties control type,
 * only when the port's module holds a non-null IDsiDeviceInfo entry. CloneWithoutData gives the
 * catalog a fresh button.
 */
using BRIROTO;
using BRIROTO.DataModel;
using BRIROTO.ActionButton;
using BRIROTO.GUI;
using BRIROTO.GUI.CommissionSupport;
using BRIROTO.StdDrive.DSI;
using BRIROTO.GUI.Properties.DsiProperties;

namespace BRIROTO.GUI.Properties.DsiProperties
{
    public class DsiPropertiesActionButton : PropertiesActionButton, ICatalogObject
    {
        /// <summary>
        /// Indicates this action button applies to DSI Modules.
        /// </summary>
        internal const string IDsiPropertiesActionButton = "709518D2-45AC-44CA-9E2F-108860902B7F";

        public override IBaseUserControl.ModulePort CurrentModulePort
        {
            get
            {
                return base.CurrentModulePort;
            }
            set
            {
                // The base setter runs first. If the port's module is not a Module, Supported and
                // the control type keep whatever values they already had.
                base.CurrentModulePort = value;
                if (value.Module is Module)
                {
                    Module module = value.Module as Module;
                    // There are two unsupported cases: the key is absent, or the key is present
                    // but its value is null. m_typeofUserControl is assigned only on the supported
                    // path, so in the unsupported cases any earlier value is left as it was.
                    if (module.Data_ContainsKey<IDsiDeviceInfo>())
                    {
                        IDsiDeviceInfo deviceInfo = module.Data_GetValue<IDsiDeviceInfo>();
                        if (deviceInfo != null)
                        {
                            Supported = true;
                            m_typeofUserControl = typeof(DsiProperties);
                            return;
                        }
                        else
                        {
                            Supported = false;
                            return;
                        }
                    }
                    else
                    {
                        Supported = false;
                    }
                }
            }
        }

        #region ICatologObject Members

        /// <summary>
        /// The new instance does not copy the current port or the Supported state.
        /// </summary>
        public ICatalogObject CloneWithoutData()
        {
            return new DsiPropertiesActionButton();
        }

        #endregion

    }
}

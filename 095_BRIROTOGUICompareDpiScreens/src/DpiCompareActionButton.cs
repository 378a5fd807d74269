/*
 * Offers a compare action button that is enabled only for DPI ports and starts a DPI comparison.
 * Assigning CurrentModulePort recomputes Supported from the port's device info. CompareDevice then
 * passes the selected port, the parent window and the host to a new DpiCompare, which runs the
 * choice dialog, the upload and the results window.
 */
using BRIROTO.ActionButton;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI;
using BRIROTO.StdDrive.DPI.DeviceInfo;
using ElnoVan;
using BRIROTO.GUI.IBaseUserControl;

namespace BRIROTO.GUI.Compare.DpiScreens
{
    /// <summary>
    /// DPI compare button.
    /// </summary>
    public class DpiCompareActionButton : CompareActionButton, ICatalogObject
    {
        internal const string IDpiCompareActionButton = "5E2B3DD0-2C3F-4FAE-9BA2-2655FE66D11D";

        #region Properties.

        public override ModulePort CurrentModulePort
        {
            get { return base.CurrentModulePort; }
            set
            {
                // The base setter runs first so that the getter read on the next line already
                // returns the new value.
                base.CurrentModulePort = value;
                if (CurrentModulePort.Module is DpiPort)
                {
                    DpiPort dpiPort = value.Module as DpiPort;
                    IDpiDeviceInfoClass dpiInfo = dpiPort.DefaultModule.Data_GetValue<IDpiDeviceInfoClass>();
                    // If the NotDpiSupport bit is set in the LastRead support value, the button is
                    // marked unsupported.
                    bool noDpiSupport = dpiInfo.SupportBits.LastRead.Value_Data.IsBitSetUInt64(DpiProductSupportOptions.NotDpiSupport);
                    if (noDpiSupport)
                    {
                        Supported = false;
                        return;
                    }
                    Supported = true;
                    return;
                }
                // Any module that is not a DpiPort leaves the button unsupported.
                Supported = false;
            }
        }

        #endregion

        #region Compare device methods.

        /// <summary>
        /// Comparing the current device selection.
        /// </summary>
        public override void CompareDevice()
        {
            // With no module selected, nothing happens.
            if (CurrentModulePort.Module.IsNull()) return;

            if (CurrentModulePort.Module is DpiPort)
            {
                DpiPort port = CurrentModulePort.Module as DpiPort;
                DpiCompare dpiCompare = new DpiCompare();
                dpiCompare.StartCompare(Win32Window, port, UDCHost);
            }
        }

        #endregion

        /// <summary>Gets a copy of the object but without transient data.</summary>
        /// <returns>Copy of the current object</returns>
        public ICatalogObject CloneWithoutData()
        {
            // The copy is a fresh button, so this instance's port and Supported state are not
            // carried over.
            DpiCompareActionButton actionButton = new DpiCompareActionButton();

	        return actionButton;
        }
    }
}

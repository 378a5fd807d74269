/*
 * Builds read-only display strings for one UP slot: vendor name, catalog name and revision. The
 * constructor looks up the I/O configuration object and the UP configuration in the shared device
 * info, and keeps the entries for its slot. It derives all three strings once, so later changes to
 * those objects do not show here. The change-controller command only forwards to the shell
 * utility.
 */
namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.ViewModel.UPModule
{
    using System;
    using System.Windows.Input;
    using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
    using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
    using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
    using SELDALOR.UI.Framework;
    using SELDALOR.Micro800.Globalization;
    using SELDALOR.CCWShellUtilities;


    public class UPUnknownModuleViewModel : CCWViewModelBase
    {
        private readonly string _vendorName;
        private readonly string _catalogID;
        private readonly string _revision;
        private readonly int _slot;
        public int Slot
        {
            get
            {
                return _slot;
            }

        }

        /// <summary>
        /// Takes the vendor ID from the slot's I/O object config element when there is one,
        /// otherwise from the UP module. It yields 0 when neither was found, and the constructor
        /// then shows the unknown value.
        /// </summary>
        private ushort VendorID
        {
            get
            {
                ushort venID =  0;
                if (this.IOObjectUP != null)
                {
                    venID = this.IOObjectUP.ConfigElement.VendorID;
                }
                else if (this.UPModule != null)
                {
                    venID = (ushort)this.UPModule.VendorID;
                }

                return venID; 
            }
        }

        public String VendorName
        {
            get
            {
                return _vendorName;
            }
        }

        public String CatalogID
        {
            get
            {
                return _catalogID;
            }
        }

        public String Revision
        {
            get
            {
                return _revision;
            }
        }

        public ICommand ExecuteChangeControllerCommand{ get; private set; }
        public IOConfig IOConfig { get; private set; }
        public IOObjectUP IOObjectUP { get; private set; }
        protected IUPModule UPModule { get; private set; }

        /// <summary>
        /// Lookups run only for a valid UP slot. For any other slot IOConfig, IOObjectUP and
        /// UPModule stay null, so the vendor becomes the unknown caption and both catalog and
        /// revision become the empty caption.
        /// </summary>
        public UPUnknownModuleViewModel(int slot)
        {
            this._slot = slot;
            this.ExecuteChangeControllerCommand = new RelayCommand(this.ExecuteChangeController);

            if (PPICDConstants.IsValidUPSlot((ushort)this.Slot))
            {
                IOConfig =
                    DeviceInfo.Instance.FindObject<IOConfig>(
                        obj => obj.GetGuid() == SuperTDBConstants.GUID_IOConfig);

                if (IOConfig != null)
                {
                    IOObjectUP = IOConfig.FindModule(IOObjectStructureElement.eIOType.UPModule, this.Slot) as IOObjectUP;
                }

                var device = DeviceInfo.Instance.FindObject<UniversalPortConfig>(
                    obj => obj.GetGuid() == SuperTDBConstants.GUID_UPConfig);
                // The length check stops a slot beyond the configured module array from indexing
                // out of range; such a slot is treated as having no module.
                if (device != null && device.Modules != null && this.Slot < device.Modules.Length)
                {
                    UPModule = device.Modules[this.Slot].UPModule;
                }
                else
                {
                    UPModule = null;
                }
            }

            // Only vendor ID 1 gets the constant vendor name. Every other ID, including the 0
            // returned when nothing was found, shows the unknown value.
            _vendorName = this.VendorID == 1 
                ? PPICDConstants.Vender_Name_RA 
                : PresentationAndUIRes.PresentationAndUIUnknownValue;

            _catalogID = this.UPModule != null 
                ? this.UPModule.Name 
                : PresentationAndUIRes.PresentationAndUIEmptyCaption;


            if (this.UPModule != null)
            {
                // ModuleRev holds the major number in bits 8 to 15 and the minor number in bits 0
                // to 7, so 0x0203 becomes Version 2.3 before formatting. Any higher bits are
                // masked off.
                Version revision = new Version((this.UPModule.ModuleRev >> 8) & 0xFF, 
                                               this.UPModule.ModuleRev & 0xFF);
                this._revision = ConfigPresenter.CCWVersionFormat(revision);
            }
            else
            {
                this._revision = PresentationAndUIRes.PresentationAndUIEmptyCaption;
            }
        }

        /// <summary>
        /// Executes the controller change.
        /// </summary>
        /// <param name="obj">Not used.</param>
        private void ExecuteChangeController(object obj)
        {
            Micro800Utility.ExecuteControllerChange();
        }


    }
}

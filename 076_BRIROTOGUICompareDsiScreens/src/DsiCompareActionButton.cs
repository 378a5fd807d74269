/*
 * Offers a compare action button only for modules on a DSI node whose device is not a boot loader,
 * and starts a DSI comparison for that module when invoked. Setting CurrentModulePort decides
 * Supported, and CompareDevice runs the comparison.
 */
using BRIROTO.ActionButton;
using BRIROTO.DataModel;
using BRIROTO.GUI.IBaseUserControl;
using BRIROTO.StdDrive.DSI;
using ElnoVan;

namespace BRIROTO.GUI.Compare.DsiScreens
{
	public class DsiCompareActionButton : CompareActionButton, ICatalogObject
	{
		internal const string IDsiCompareActionButton = "30F9BD3F-7F34-4117-8BDA-CA5F06C05BB5";

		public override ModulePort CurrentModulePort
		{
			get { return base.CurrentModulePort; }
			// The base setter runs first so that CurrentModulePort below reads the new value; when
			// the port's module is not a Module, Supported keeps whatever value it had before.
			set
			{
				//
				// Call the base class CurrentModulePort
				//
				base.CurrentModulePort = value;

				//
				// Just do a quick check to see if this node is a DSI device.
				//
                if (CurrentModulePort.Module is Module)
                {
                    Module module = (Module) CurrentModulePort.Module;
                    if (module.Node is IDsiNode)
                    {
                        IDsiDeviceInfo info = module.Data_GetValue<IDsiDeviceInfo>();
                        // A set boot-loader bit in the device's support bits makes the button
                        // unsupported; every other DSI node is supported, and non-DSI modules are
                        // not.
                        bool isBootLoader = info.SupportBits.LastRead.Value_Data.IsBitSetUInt16(DsiSupportBits.IsBootLoader);
                        if (isBootLoader == true)
                        {
                            Supported = false;
                            return;
                        }

                        Supported = true;
                        return;
                    }

                    Supported = false;
                }
			}
		}

        /// <summary>
        /// Does nothing unless the port holds a Module on a DSI node; the comparison is handed the
        /// owner window and UDCHost taken from the base class.
        /// </summary>
        public override void CompareDevice()
        {
            if (CurrentModulePort.Module == null)
            {
                return;
            }

            if (CurrentModulePort.Module is Module)
            {
                Module module = (Module) CurrentModulePort.Module;
                    if(module.Node is IDsiNode)
                    {
                        DsiCompare cd = new DsiCompare();
                        cd.StartCompare(Win32Window, module, UDCHost);
                    }
            }
        }
         

		

		#region ICatalogObject Members

		/// <summary>
		/// Returns a new button that carries neither the port nor the Supported state of this
		/// instance.
		/// </summary>
		public ICatalogObject CloneWithoutData()
		{
			return new DsiCompareActionButton();
		}

		#endregion
	}
}

/*
 * Decides whether the DPI properties action applies to the port it is given. Setting
 * CurrentModulePort first hands the value to the base class, then, for a DpiPort, inspects the
 * real module or otherwise the virtual one. The button is enabled only when that module carries
 * non-null DPI device info, and then DpiProperties is chosen as the control type. CloneWithoutData
 * yields a fresh button without any of that state.
 */
using BRIROTO.ActionButton;
using BRIROTO.DataModel;
using BRIROTO.GUI.IBaseUserControl;
using BRIROTO.StdDrive.DPI;
using BRIROTO.StdDrive.DPI.DeviceInfo;
using BRIROTO.StdDrive.Drive;
using System;
using System.CodeDom;
using System.ComponentModel.Design;

namespace BRIROTO.GUI.Properties.DpiProperties
{
    public class DpiPropertiesActionButton : PropertiesActionButton, ICatalogObject
    {
        internal const String IDpiCompareActionButton = "93086AA9-FB1E-469A-ACB4-0827C934CCB3";

        public override ModulePort CurrentModulePort
        {
            get => base.CurrentModulePort;
            set
            {
                base.CurrentModulePort = value;
                // Ports whose module is not a DpiPort leave Supported at whatever value it already
                // had.
                if (value.Module is DpiPort)
                {
                    DpiPort port = (DpiPort)value.Module;
                    // The real module takes precedence and the virtual one is used only when Real
                    // is null; if both are null, the button is unsupported.
                    Module module = port.Real ?? port.Virtual;
                    if (module is null)
                    {
                        Supported = false;
                    }
                    else
                    {
                        // A key that is present but holds a null value is treated the same as a
                        // missing key.
                        if (module.Data_ContainsKey<IDpiDeviceInfoClass>())
                        {
                            IDpiDeviceInfoClass dicI = module.Data_GetValue<IDpiDeviceInfoClass>();
                            if (!(dicI is null))
                            {
                                Supported = true;
                                m_typeofUserControl = typeof(DpiProperties);
                            }
                            else
                            {
                                Supported = false;
                            }
                        }
                        else
                        {
                            Supported = false;
                        }
                    }
                    
                }
            }
        }

        /// <summary>
        /// Nothing from this instance is copied, so the copy's port-dependent state is set only
        /// when CurrentModulePort is later assigned on it.
        /// </summary>
        public ICatalogObject CloneWithoutData()
        {
            return new DpiPropertiesActionButton();
        }
    }
}

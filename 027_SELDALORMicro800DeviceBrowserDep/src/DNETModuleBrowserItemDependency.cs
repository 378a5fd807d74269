namespace SELDALOR.Micro800DeviceBrowserDependency
{
    using System;
    using BRIROTO.BasicObjects;
    using BRIROTO.Comm;
    using System.Drawing;
    using SELDALOR.CommsUtility;
    using SELDALOR.Micro800.Globalization;
    using SELDALOR.Logger;
    using System.Reflection;

    /// <summary>
    /// This is the Dependency class for the browser item.  The dependency is used to
    /// check a selection.  It also provides status during the running of the discovery plugin.
    /// </summary>
    public sealed class DNETModuleBrowserItemDependency : BrowserItemDependency
    {
        private static CCWLogger logger_ = CCWLogger.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);//declare logger

        /// <summary>
        /// This property gets and sets the selection path of the DNET module.
        /// </summary>
        public string DNETModuleSelectionPath
        {
            get;
            set;
        }

        /// <summary>
        /// This property gets and sets the selection path of the controller.
        /// </summary>
        public string ControllerSelectionPath
        {
            get;
            set;
        }

        /// <summary>
        /// This function will return true or false.
        /// If the selection returns true, you can click on 
        /// Select Device / Add Drive.
        /// If the selection returns a false, you can not click on
        /// Select Device / Add Drive.
        /// </summary>
        public override Boolean IsDeviceSelectedOK(string deviceName, string assignedName, string selectionPath)
        {
            return true;
        }

        /// <summary>
        /// This function will return true or false.  It will produce a
        /// message and image for the status area of the DEP.
        /// If the selection returns true, you can click on 
        /// Select Device / Add Drive.
        /// If the selection returns a false, you can not click on
        /// Select Device / Add Drive.
        /// </summary>
        public sealed override Boolean DeviceSelectionMessage(string deviceName, string assignedName, string selectionPath,
                                                      out string statusMsg, out Image statusImage)
        {
            // Order matters: the controller itself is matched first, then anything under it, so
            // only the exact DNET module path can return true.
            if (selectionPath.Equals(ControllerSelectionPath))
            {
                statusMsg = ControllerStatusRes.DNetDependencyChooseDNetModuleMsg;
                statusImage = PresentationAndUIRes.info_16x16;
                return false;
            }
            else if (selectionPath.StartsWith(ControllerSelectionPath) && !selectionPath.Equals(DNETModuleSelectionPath))
            {
                statusMsg = ControllerStatusRes.DNetDependencyChooseDNetModuleMsg;
                statusImage = PresentationAndUIRes.info_16x16;
                return false;
            }
            else if (selectionPath.Equals(DNETModuleSelectionPath))
            {
                statusMsg = String.Format(ControllerStatusRes.DNetDependencyAvailableMsg, deviceName);
                statusImage = PresentationAndUIRes.info_16x16;
                return true;
            }

            // Any path outside the controller's tree falls through to here and is shown with the
            // lock icon as a wrong device.
            statusMsg = String.Format(ControllerStatusRes.DNetDependencyWrongDeviceMsg, deviceName, assignedName);
            statusImage = PresentationAndUIRes.Lock;
            return false;
        }

    }
}

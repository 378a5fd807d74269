/*
 * Reports one build error when every communication port that matters for the configured controller
 * type is switched off. Execute calls CheckIfAllPortsDisabled, which picks a set of port checks
 * from the controller-type flags on SuperTDB.Instance and returns either a localized message or an
 * empty string. A non-empty message becomes the error. The port checks read configuration objects
 * from the shared DeviceInfo.Instance and keep no state of their own, so each Execute call sees
 * the configuration as it is at that moment.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;
using SELDALOR.Micro800.Globalization;
using SELDALOR.Logger;
using SELDALOR.IOFramework;

namespace TorvaZa.ConnectedComponentsWorkbench.BuildTask
{
    /// <summary>
    /// this build tasks is used to verity the 'Communications' section has CIP enabled for those controllers.
    /// </summary>
    [Export(typeof(ICCWBuildTask))]
    public class DeviceInfoVerifyAllPortEnableTask:Micro800BuildTask
    {
        #region ICCWBuildTask members

        public DeviceInfoVerifyAllPortEnableTask()
            :base()
        {
        }

        /// <summary>
        /// Execute the task
        /// </summary>
        /// <returns>CCW_BuildError list</returns>
        public override List<CCWBuildError> Execute()
        {
            // The list is returned even when no error is found, so callers get an empty list
            // rather than null.
            List<CCWBuildError> errorList = new List<CCWBuildError>();

            string buidErrorMessage = string.Empty;
            buidErrorMessage = this.CheckIfAllPortsDisabled();

            // An empty message means at least one relevant port is still enabled, or none of the
            // three controller-type flags was set.
            if (!buidErrorMessage.Equals(string.Empty))
            {
                string deviceMicro820 = "Ethernet";
                string deviceMicro830 = "USBPort";
                // The path points at the Ethernet page only when IsMicro820 is set. Every other
                // controller type goes to the USB port page, including one with IsMicro850 set.
                string errorPath = SuperTDB.Instance.IsMicro820 ? deviceMicro820 : deviceMicro830;

                Micro800BuildError task = new Micro800BuildError();
                task.Navigate += new System.EventHandler(this.NavigateError);
                task.Type = CCWBuildErrorType.ERROR;
                task.Description = buidErrorMessage;
                task.ErrorPath = errorPath;
                // The category is the Ethernet-port category even when ErrorPath points at the USB
                // page.
                task.FeatureCategory = SuperTDBConstants.CAT_EthernetPort;
                errorList.Add(task);
            }

            return errorList;
        }

        #endregion

        #region Private members

        /// <summary>
        /// Check all ports disabled
        /// </summary>
        /// <returns>Return the error message if all ports disabled</returns>
        private string CheckIfAllPortsDisabled()
        {
            string errorMessage = string.Empty;

            // The flags are tested in the order 820, 830, 850, and the first true one decides
            // which ports are checked. With IsMicro820 the serial and Ethernet ports are checked,
            // with IsMicro830 the serial and USB ports, and with IsMicro850 all three. If no flag
            // is set, the message stays empty.
            if (SuperTDB.Instance.IsMicro820)
            {
                // to check is both AllSerial port and Ethernet port disabled
                errorMessage = this.AreAllSerialPortsDisabled() && this.IsEthernetPortDisable() ? PresentationAndUIRes.BuildError_EthernetCIPPortsDisabled : string.Empty;
            }
            else if (SuperTDB.Instance.IsMicro830)
            {
                // to check is both AllSerial port and USB port disabled
                errorMessage = this.AreAllSerialPortsDisabled() && this.IsUsbPortDisable() ? PresentationAndUIRes.BuildError_USBCIPPortsDisabled : string.Empty;
            }
            else if (SuperTDB.Instance.IsMicro850)
            {
                // The && chain short-circuits, so the Ethernet and USB lookups run only after the
                // serial check has already returned true.
                errorMessage = (this.AreAllSerialPortsDisabled() && this.IsEthernetPortDisable() && this.IsUsbPortDisable()) ? PresentationAndUIRes.BuildError_AllPortsDisabled : string.Empty;
            }

            return errorMessage;
        }

        /// <summary>
        /// to check if USB port disabled
        /// </summary>
        /// <returns>True if usb driver disabled</returns>
        private bool IsUsbPortDisable()
        {
            bool isDisabled = false;

            // The USB driver is consulted only when the firmware major revision is above
            // PPICDConstants.R7_MAJORVERSION. For any other firmware the USB port counts as not
            // disabled, so an all-ports-disabled result cannot be reached through it.
            if (DeviceInfo.Instance.Controller.FWOSRevision.MajorRev > PPICDConstants.R7_MAJORVERSION)
            {
                // The lookup passes ushort.MaxValue as the instance argument. A missing object, or
                // one of another type (which 'as' turns into null), leaves the result false.
                USBComDriverObject usbDriverObj = DeviceInfo.Instance.FindObject(SuperTDBConstants.GUID_USB, ushort.MaxValue) as USBComDriverObject;

                if (null != usbDriverObj)
                {
                    isDisabled = usbDriverObj.Status == USBComDriverObject.eStatus.Disabled;
                }
            }

            return isDisabled;
        }

        /// <summary>
        /// to check if Ethernet port is disabled
        /// </summary>
        /// <returns>True if the ethernet driver disabled</returns>
        private bool IsEthernetPortDisable()
        {
            bool isDisabled = false;

            // This looks up instance 1 of the Ethernet link object with a direct cast. A non-null
            // object of another type would throw InvalidCastException here instead of being
            // skipped.
            EthernetLinkObject ethNetLinkObj = (EthernetLinkObject)DeviceInfo.Instance.FindObject(SuperTDBConstants.GUID_EthernetLink, 1);

            // A missing link object counts as enabled, so the combined all-disabled condition
            // fails.
            if ((null != ethNetLinkObj) && ethNetLinkObj.AdminState == EthernetLinkObject.eAdminState.Disabled)
            {
                isDisabled = true;
            }

            return isDisabled;
        }

        /// <summary>
        /// Returns false when there are no serial port objects at all, or when any SerialPortObject
        /// has ComDriver equal to PPIDriver and Instance 2; otherwise it returns true. Objects that
        /// are not SerialPortObject are ignored. For example, with two ports where instance 1 uses
        /// PPIDriver and instance 2 uses another driver, the result is true.
        /// </summary>
        private bool AreAllSerialPortsDisabled()
        {
            bool allDisabled = true;

            List<ICIPConfigObject> serialComDrivers = DeviceInfo.Instance.FindObjects(SuperTDBConstants.GUID_SerialPort);
            // With no serial port objects the result is false, so the caller's all-ports-disabled
            // condition can never hold.
            if (serialComDrivers.Count == 0)
            {
                allDisabled = false;
            }
            else
            {
                foreach (ICIPConfigObject comDriver in serialComDrivers)
                {
                    SerialPortObject serialPort = comDriver as SerialPortObject;

                    if (null != serialPort)
                    {
                        if (serialPort.ComDriver == SerialPortObject.eComDriver.PPIDriver
                            && serialPort.Instance == 2)
                        {
                            allDisabled = false;
                        }
                    }
                }
            }

            return allDisabled;
        }
        #endregion
    }
}

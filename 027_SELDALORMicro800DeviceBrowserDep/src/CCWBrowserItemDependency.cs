/*
 * Decides whether a controller in the device browser may be selected, and builds the status text
 * and icon shown for it. DeviceSelectionMessage opens a UCMM connection to the selected path and
 * reads the IXL object's revision. If the revision is at least 2, it then reads the state and
 * owner details and maps the keyed state to a message, an image and an allow or block result. The
 * owner details are a length-prefixed UTF-16 string, decoded through ParseString2 and ParseItem
 * with the two parser delegates.
 */
namespace SELDALOR.Micro800DeviceBrowserDependency
{
    using System;
    using System.Text;
    using BRIROTO.BasicObjects;
    using BRIROTO.Comm;
    using System.Drawing;
    using SELDALOR.CommsUtility;
    using SELDALOR.Micro800.Globalization;
    using TorvaZa.ConnectedComponentsWorkbench.IXL;
    using SELDALOR.Logger;
    using System.Reflection;

    /// <summary>
    /// This is the Dependency class for the browser item.  The dependency is used to
    /// check a selection.  It also provides status during the running of the discovery plugin.
    /// </summary>
    public sealed class CCWBrowserItemDependency : BrowserItemDependency
    {
        private static CCWLogger logger_ = CCWLogger.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);//declare logger

        /// <summary>
        /// The size argument is ignored because the value is always two bytes. ParseItem still uses
        /// the size for its bounds check.
        /// </summary>
        private static Func<byte[], int, int, ushort> UInt16FromDataBytesParser = (array, index, size) => BitConverter.ToUInt16(array, index);
        /// <summary>
        /// The count is a byte count, not a character count, so callers must pass twice the number
        /// of UTF-16 characters.
        /// </summary>
        private static Func<byte[], int, int, string> UnicodeStringFromDataBytesParser = (array, index, count) => Encoding.Unicode.GetString(array, index, count);

        /// <summary>
        /// This function will return true or false.
        /// If the selection returns true, you can click on 
        /// Select Device / Add Drive.
        /// If the selection returns a false, you can not click on
        /// Select Device / Add Drive.
        /// </summary>
        public override Boolean IsDeviceSelectedOK(string deviceName, string assignedName, string selectionPath)
        {
            // Accepts every selection without inspecting it; the controller checks are made only
            // in DeviceSelectionMessage.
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
            // Both out parameters must be set on every path. These defaults remain when a read
            // fails or no state case matches.
            statusMsg = String.Empty;
            statusImage = null;

            //-- Get the state for the controller.
            Boolean isSelectAllowed = true;
            CCWCommsUtility CommsUtility = new CCWCommsUtility();
            // The using block disposes the connection even on the early return inside it.
            using (CommConnection ucmmConnection = CommsUtility.OpenUcmmconnection(selectionPath))
            {
                // An unconnected path blocks selection but leaves the message empty and the image
                // null.
                if (ucmmConnection.IsConnected)
                {
                    ResponseMessage<byte[]> ruleRevMessage = CommsUcmmIXLObjectMessaging.GetUcmmIxlRevisionValue(ucmmConnection);

                    if (ruleRevMessage.ResultInfo.IsSuccess)
                    {
                        // Combines the first two response bytes as little-endian; for example,
                        // bytes 0x02, 0x00 give revision 2.
                        uint ruleRevValue = ((uint)(ruleRevMessage.ResponseData[1] << 8 | ruleRevMessage.ResponseData[0]));
                        // Revisions below 2 skip the state read, so the selection stays allowed
                        // with no message.
                        if (ruleRevValue >= 2u)
                        {
                            ResponseMessage<byte[]> ruleReadSXMessage = CommsUcmmIXLObjectMessaging.GetStateAndOwnerDetails(ucmmConnection);

                            if (ruleReadSXMessage.ResultInfo.IsSuccess)
                            {
                                // Bytes 0-1 of the state response must equal 1 before the state is
                                // read. Any other value leaves the selection allowed with no
                                // message.
                                uint ruleStatus = ((uint)(ruleReadSXMessage.ResponseData[1] << 8 | ruleReadSXMessage.ResponseData[0]));
                                if (ruleStatus == 1u)
                                {
                                    // The keyed state is in bytes 2-3, also little-endian, and is
                                    // cast through ushort to the enum.
                                    uint responseValue = ((uint)(ruleReadSXMessage.ResponseData[3] << 8 | ruleReadSXMessage.ResponseData[2]));
                                    IXLConfigStandard.KeyedState state = (IXLConfigStandard.KeyedState)((ushort)responseValue);
                                    // States not listed here fall through with the defaults, which
                                    // allow selection with an empty message.
                                    switch (state)
                                    {
                                        case IXLConfigStandard.KeyedState.Idle_Unprotected:
                                            string idle = ControllerStatusRes.ControllerHasNoPassword;
                                            statusMsg = string.Format(ControllerStatusRes.BrowserDependencyIdleUnprotected, deviceName, assignedName, idle);
                                            statusImage = PresentationAndUIRes.info_16x16;
                                            break;
                                        case IXLConfigStandard.KeyedState.Active_Unprotected:
                                            // The owner description begins at byte 4 as a two-byte
                                            // character count followed by UTF-16 text, and is
                                            // parsed as XML into an OwnerID.
                                            string ownerDesc = ParseString2(ruleReadSXMessage.ResponseData, 4, "OwnerIDString");
                                            OwnerID owner = OwnerID.CreateFromXML(ownerDesc);
                                            string locked = ControllerStatusRes.ControllerLockedByUser;
                                            string notProtected = ControllerStatusRes.ControllerItHasNoPassword;
                                            statusMsg = string.Format(ControllerStatusRes.BrowserDependencyActiveUnprotected, deviceName, assignedName
                                                , locked, owner.MachineName, owner.UserName, notProtected);
                                            statusImage = PresentationAndUIRes.Lock;
                                            // An active controller with an owner blocks selection
                                            // whether or not it has a password. The message names
                                            // the owner's machine and user.
                                            isSelectAllowed = false;
                                            break;
                                        // A protected but idle controller shows the lock image but
                                        // still allows selection.
                                        case IXLConfigStandard.KeyedState.Idle_Protected:
                                            string mode = ControllerStatusRes.ControllerIsPasswordProtected;
                                            statusMsg = string.Format(ControllerStatusRes.BrowserDependencyIdleProtected, deviceName, assignedName
                                                , mode);
                                            statusImage = PresentationAndUIRes.Lock;
                                            break;
                                        case IXLConfigStandard.KeyedState.Active_Verified:
                                            string ownerDesc2 = ParseString2(ruleReadSXMessage.ResponseData, 4, "OwnerIDString");
                                            OwnerID owner2 = OwnerID.CreateFromXML(ownerDesc2);
                                            string locked2 = ControllerStatusRes.ControllerLockedByUser;
                                            string isProtected = ControllerStatusRes.ControllerItIsPasswordProtected;
                                            statusMsg = string.Format(ControllerStatusRes.BrowserDependencyActiveVerified, deviceName, assignedName
                                                , locked2, owner2.MachineName, owner2.UserName, isProtected);
                                            statusImage = PresentationAndUIRes.Lock;
                                            isSelectAllowed = false;
                                            break;
                                    }
                                }
                            }
                            else
                            {
                                // A failed state read blocks selection, unlike a low revision,
                                // which allows it.
                                isSelectAllowed = false;
                                logger_.InfoFormat("ixl object not able to get state and Revision, should not be here, probably lost connection");
                            }
                        }
                    }
                    else
                    {
                        isSelectAllowed = false;
                        logger_.InfoFormat("ixl object not able to get revision value, Controller not reachable");
                    }
                    // Runs only on the connected path, before the result is returned.
                    CommsUtility.CloseUcmmconnection();
                }
                else
                    isSelectAllowed = false;
                return isSelectAllowed;
            }            
        }

        /// <summary>
        /// Reads a two-byte character count at offset, then that many UTF-16 characters starting
        /// two bytes later. For example, count bytes 0x05, 0x00 at offset 4 give 5 characters,
        /// which means 10 bytes read from offset 6.
        /// </summary>
        private static string ParseString2(byte[] data, int offset, string fieldName)
        {
            var length = ParseItem(data, offset, 2, UInt16FromDataBytesParser, string.Format("{0}.Length", fieldName));
            var contents = ParseItem(data, offset + 2, length * 2, UnicodeStringFromDataBytesParser, string.Format("{0}.Contents", fieldName));
            return contents;
        }

        /// <summary>
        /// Checks that offset plus length fits in data before calling the parser. With data of 15
        /// bytes, offset 6 and length 10, the sum 16 exceeds 15, so it throws
        /// IndexOutOfRangeException instead of parsing.
        /// </summary>
        private static T ParseItem<T>(byte[] data, int offset, int length, Func<byte[], int, int, T> parser, string fieldName)
        {
            if ((offset + length) > data.Length)
            {
                throw new IndexOutOfRangeException();
            }

            return parser(data, offset, length);
        }
        
    }
}

/*
 * Answers DPI node queries from a parsed CSF file instead of a live device. Each port goes through
 * CsfFileConnection.ParseCsfPort, and its device ID comes from the top-level HeaderBlock1 of the
 * parsed data. When that header is null, the ID comes from a sub data store instead: index 0 for a
 * real or plain virtual port, and index 1 for the virtual side of a dual port. The port-list
 * queries include a port only when a database exists for its IDs. Ports without one are gathered
 * into an error message attached to an otherwise successful result. Operations that have no file
 * equivalent throw NotSupportedException or return fixed values.
 */
using System;
using System.Collections.Generic;

using BRIROTO.BasicObjects;
using ElnoVan;
using BRIROTO.StdDrive.DPI.PeripheralPorts;

using IO = System.IO;
using BRIROTO.DataModel.Package;
using BRIROTO.StdDrive.DPI.Properties;

namespace BRIROTO.StdDrive.DPI.Node
{
    public class DpiNodeCsfTranslator : CsfTranslator, IDpiNodeTranslator
    {
        #region CsfTranslator members

        /// <summary>
        /// The clone carries no data over; it is a fresh, empty translator.
        /// </summary>
        protected override DataModel.Translator CloneWithoutData()
        {
            return new DpiNodeCsfTranslator();
        }

        #endregion
        #region PID-0001 - Read/Write ProductType

        /// <summary>
        /// The product type is not available from a CSF file, so callers get NotSupportedException.
        /// </summary>
        public ResponseMessage<UInt16> GetProductType()
        {
            throw new NotSupportedException();
        }

        #endregion
        #region PID-1005 - Read DPI ID

        /// <summary>
        /// The result starts as success and is replaced only by a parse failure, an invalid-port
        /// error or a caught exception. If virtualPort is true but the port is flagged neither dual
        /// nor virtual, deviceId stays null and the invalid-port error is returned.
        /// </summary>
        public ResponseMessage<DpiId> GetId(byte port, bool virtualPort)
        {
            ResponseMessage<DpiId> response = new ResponseMessage<DpiId>();
            response.ResultInfo = ResultInfo.GetSuccessResult();
            try
            {
                //parse the csfport
                ResponseMessage<ICsfPortInfo> portInfoResponse = CsfFileConnection.ParseCsfPort(port);

                if (!portInfoResponse.ResultInfo.IsSuccess) // if parsing did not pass
                {
                    response.ResultInfo = portInfoResponse.ResultInfo; // return parsing error message
                    return response;
                }
                else // else parsing passed
                {
                    ICsfPortInfo portInfo = portInfoResponse.ResponseData;
                    DpiId deviceId = null;

                    //get the device id
                    if (!virtualPort)
                    {
                        // A populated top-level HeaderBlock1 always wins. Only when it is null
                        // does the first sub data store supply the real device ID.
                        deviceId = Object.ReferenceEquals(portInfo.ParsedData.HeaderBlock1, null) ? portInfo.ParsedData.SubDataStores[0].HeaderBlock1.DeviceId : portInfo.ParsedData.HeaderBlock1.DeviceId; //if this is the internal port the next block should be set.
                    }
                    else // this is a virtual port
                    {
                        // Dual is tested before virtual, so a port flagged as both takes the
                        // second sub data store.
                        if (portInfo.VirtualDualInfo.IsDual)
                        {
                            deviceId = Object.ReferenceEquals(portInfo.ParsedData.HeaderBlock1, null) ? portInfo.ParsedData.SubDataStores[1].HeaderBlock1.DeviceId : portInfo.ParsedData.HeaderBlock1.DeviceId;
                        }
                        else if (portInfo.VirtualDualInfo.IsVirtual)
                        {
                            deviceId = Object.ReferenceEquals(portInfo.ParsedData.HeaderBlock1, null) ? portInfo.ParsedData.SubDataStores[0].HeaderBlock1.DeviceId : portInfo.ParsedData.HeaderBlock1.DeviceId;
                        }
                    }

                    // This returns a new message rather than the prepared one, carrying the port
                    // number in the formatted text.
                    if (Object.ReferenceEquals(deviceId, null))
                        return new ResponseMessage<DpiId>(new ResultInfo(new ResultInfoErrorText(Resources.InvalidPort_Header, String.Format(Resources.InvalidPort_Message, port))));

                    response.ResponseData = deviceId;
                }//end else parsing had no errors
            }
            catch (Exception ex)
            {
                // Any exception during parsing or header lookup becomes an ExceptionResult instead
                // of propagating to the caller.
                response.ResultInfo = new ExceptionResult( ex);
            }

            return response;
        }

        #endregion
        #region PID-1006 - Read South Ports

        /// <summary>
        /// Walks every port in CsfFileConnection.PortList, skipping virtual-only ports. A real port
        /// is listed when a database exists for its device ID. A dual port additionally needs a
        /// database for the DpiSiId built from the second sub data store. For example, dual port 2
        /// with a real database but no virtual one is left out, and a "port 2" message is
        /// collected. A parse failure on any port aborts the whole call with null data.
        /// </summary>
        public ResponseMessage<List<byte>> GetRealPorts()
        {
            ResponseMessage<List<byte>> response = new ResponseMessage<List<byte>>();
            response.ResponseData = new List<byte>();

            List<string> missingData = new List<string>();
            foreach (byte p in CsfFileConnection.PortList) //build a list of connected devices for the north port
            {
                ResponseMessage<ICsfPortInfo> portInfoResponse = CsfFileConnection.ParseCsfPort(p);

                if (!portInfoResponse.ResultInfo.IsSuccess) // if parsing did not pass
                {
                    response.ResultInfo = portInfoResponse.ResultInfo; // return parsing error message
                    response.ResponseData = null;
                    return response;
                }

                ICsfPortInfo portInfo = portInfoResponse.ResponseData;

                if (!portInfo.VirtualDualInfo.IsVirtual)
                {
                    var id = Object.ReferenceEquals(portInfo.ParsedData.HeaderBlock1, null) ? portInfo.ParsedData.SubDataStores[0].HeaderBlock1.DeviceId : portInfo.ParsedData.HeaderBlock1.DeviceId;
                    if (DatabasesV2.DoesDatabaseExist(id))
                    {
                        if (portInfo.VirtualDualInfo.IsDual) //for CSF REAL -DUAL takes pri and HDR1 for REAL HDR2 for both VIRTUAL
                        {
                            // The ID is overwritten with the second store's device ID so the
                            // virtual side's database, keyed by device and host ID, can be
                            // checked.
                            id = Object.ReferenceEquals(portInfo.ParsedData.HeaderBlock1, null) ? portInfo.ParsedData.SubDataStores[1].HeaderBlock1.DeviceId : portInfo.ParsedData.HeaderBlock1.DeviceId;
                            var hostId = Object.ReferenceEquals(portInfo.ParsedData.HeaderBlock2, null) ? portInfo.ParsedData.SubDataStores[1].HeaderBlock2.HostId : portInfo.ParsedData.HeaderBlock2.HostId;
                            if (DatabasesV2.DoesDatabaseExist(new DpiSiId(id, hostId)))
                                response.ResponseData.Add(p);
                            else
                            {
                                string msg = String.Format(Resources.Port, p.ToString());
                                missingData.Add(msg);
                            }
                        }
                        else
                            response.ResponseData.Add(p);
                    }
                    else
                    {
                        string msg = String.Format(Resources.Port, p.ToString());
                        missingData.Add(msg);
                    }
                }
            }

            // Success is set only after the loop. Missing databases do not fail the call; they
            // attach a message listing the ports plus two suggested solutions.
            response.ResultInfo = ResultInfo.GetSuccessResult();

            if (missingData.Count > 0)
            {
                List<String> solutions = new List<string>();
                solutions.Add(Resources.Solution_CreateFromOnline);
                solutions.Add(Resources.Solution_Download);
                response.ResultInfo.ErrorMessage = new ResultInfoErrorText(Resources.NoDatabase_Header, Resources.NoDatabase_Message, missingData, solutions);
            }
            return response;
        }

        #endregion
        #region PID-1007 - Read Web Port

        /// <summary>
        /// No file is consulted; the call always succeeds with a fixed value of -1 and a current
        /// UTC timestamp.
        /// </summary>
        public ResponseMessage<Int32> GetConnectedPort()
        {
            return new ResponseMessage<int>(null, ResultInfo.GetSuccessResult(), -1, DateTime.UtcNow);
        }

        #endregion
        #region PID-1170 - Read DPI Product Options Supported by Firmware (8 bits)

        /// <summary>
        /// The port arguments are ignored and the same support bits are reported for every port.
        /// ResultInfo is left at the message's default.
        /// </summary>
        public ResponseMessage<DpiProductSupportOptions> GetSupportBits(byte port, bool virtualPort)
        {
            return new ResponseMessage<DpiProductSupportOptions> { ResponseData = DpiProductSupportOptions.ExtendedProductOptions };
        }

        #endregion
        #region PID-1171 - Read DPI Product Extended Options Supported by Firmware (8 bits)

        /// <summary>
        /// Every port is reported as supporting both real and virtual objects, regardless of the
        /// arguments.
        /// </summary>
        public ResponseMessage<DpiProductExtendedSupportOptions> GetExtendedSupportBits(byte port, bool virtualPort)
        {
            return new ResponseMessage<DpiProductExtendedSupportOptions> { ResponseData = DpiProductExtendedSupportOptions.RealObjects | DpiProductExtendedSupportOptions.VirtualObjects };
        }

        #endregion
        #region PID-1200 - Read Host ID

        /// <summary>
        /// The host ID is read from port 0's top-level HeaderBlock1 directly, with no sub data
        /// store fallback and no exception handling.
        /// </summary>
        public ResponseMessage<DpiId> GetHostID()
        {
            ResponseMessage<DpiId> response = new ResponseMessage<DpiId>();
            ResponseMessage<ICsfPortInfo> portInfoResponse = CsfFileConnection.ParseCsfPort(0);

            if (!portInfoResponse.ResultInfo.IsSuccess) // if parsing did not pass
            {
                response.ResultInfo = portInfoResponse.ResultInfo; // return parsing error message
                response.ResponseData = null;
                return response;
            }

            response.ResponseData = portInfoResponse.ResponseData.ParsedData.HeaderBlock1.DeviceId;
            return response;
        }

        #endregion
        #region PID-1201 - Read/Write Active Virtual DPI Hosts

        /// <summary>
        /// The port, virtualPort and priority arguments are not used; every port in the CSF
        /// connection is examined. Virtual ports are keyed by device and host ID from sub data
        /// store 0, dual ports by those from store 1, and real-only ports are ignored. A port is
        /// listed only when its database exists; otherwise a message is collected for the
        /// NoDatabase warning.
        /// </summary>
        public ResponseMessage<List<byte>> GetActiveVirtualPorts(byte port, bool virtualPort, MessagePriority priority)
        {
            ResponseMessage<List<byte>> response = new ResponseMessage<List<byte>>();
            response.ResponseData = new List<byte>();

            List<string> missingData = new List<string>();

            foreach (byte p in CsfFileConnection.PortList)
            {
                ResponseMessage<ICsfPortInfo> portInfoResponse = CsfFileConnection.ParseCsfPort(p);

                if (!portInfoResponse.ResultInfo.IsSuccess) // if parsing did not pass
                {
                    response.ResultInfo = portInfoResponse.ResultInfo; // return parsing error message
                    response.ResponseData = null;
                    return response;
                }

                ICsfPortInfo portInfo = portInfoResponse.ResponseData;

                // Virtual is tested before dual here, the reverse of GetId, so a port flagged as
                // both uses sub data store 0.
                if (portInfo.VirtualDualInfo.IsVirtual) //for CSF REAL -DUAL takes pri and HDR1 for REAL HDR2 for both VIRTUAL
                {
                    var id = Object.ReferenceEquals(portInfo.ParsedData.HeaderBlock1, null) ? portInfo.ParsedData.SubDataStores[0].HeaderBlock1.DeviceId : portInfo.ParsedData.HeaderBlock1.DeviceId;
                    var hostId = Object.ReferenceEquals(portInfo.ParsedData.HeaderBlock2, null) ? portInfo.ParsedData.SubDataStores[0].HeaderBlock2.HostId : portInfo.ParsedData.HeaderBlock2.HostId;
                    if (!DatabasesV2.DoesDatabaseExist(new DpiSiId(id, hostId)))
                    {
                        string msg = String.Format(Resources.Port, p.ToString());
                        missingData.Add(msg);
                    }
                    else
                        response.ResponseData.Add(p);
                }
                else if (portInfo.VirtualDualInfo.IsDual)
                {
                    var id = Object.ReferenceEquals(portInfo.ParsedData.HeaderBlock2, null) ? portInfo.ParsedData.SubDataStores[1].HeaderBlock1.DeviceId : portInfo.ParsedData.HeaderBlock1.DeviceId;
                    var hostId = Object.ReferenceEquals(portInfo.ParsedData.HeaderBlock2, null) ? portInfo.ParsedData.SubDataStores[1].HeaderBlock2.HostId : portInfo.ParsedData.HeaderBlock2.HostId;
                    if (!DatabasesV2.DoesDatabaseExist(new DpiSiId(id, hostId)))
                    {
                        string msg = String.Format(Resources.Port, p.ToString());
                        missingData.Add(msg);
                    }
                    else
                        response.ResponseData.Add(p);
                }
            }
            // As in GetRealPorts, missing databases leave the result successful but attach an
            // error message with suggested solutions.
            response.ResultInfo = ResultInfo.GetSuccessResult();
            if (missingData.Count > 0)
            {
                List<String> solutions = new List<string>();
                solutions.Add(Resources.Solution_CreateFromOnline);
                solutions.Add(Resources.Solution_Download);
                response.ResultInfo.ErrorMessage = new ResultInfoErrorText(Resources.NoDatabase_Header, Resources.NoDatabase_Message, missingData, solutions);
            }

            return response;
        }

        #endregion
        #region PID-2012 - G.3 Generic data Medgroup for dual wall mount
        /// <summary>
        /// Generic online messages cannot be sent to a file, so this throws NotSupportedException.
        /// </summary>
        public OnlineResponseMessage SendGeneric(OnlineMessage message)
        {
            throw new NotSupportedException();
        }
        #endregion

        /// <summary>
        /// This and the remaining status, feedback, command reference and timeout operations all
        /// throw NotSupportedException against a CSF file.
        /// </summary>
        public void ReadN41StsFdbkCmdRef(Object userToken, MessagePriority priority, ReferenceAndFeedbackInformation refFdbkInfo, Response<StatusFeedback> clientCallback)
        {
            throw new NotSupportedException();
        }

        public void WriteN41StsFdbkCmdRef(CommandReference data, Object userToken, MessagePriority priority, ReferenceAndFeedbackInformation refFdbkInfo, Response<CommandReference> clientCallback)
        {
            throw new NotSupportedException();
        }

        public void ReadN45StsFdbkCmdRef(object userToken, MessagePriority priority, Response<StatusFeedback> clientCallback)
        {
            throw new NotSupportedException();
        }

        public void WriteN45StsFdbkCmdRef(CommandReference data, object userToken, MessagePriority priority, Response<CommandReference> clientCallback)
        {
            throw new NotSupportedException();
        }

        public ResponseMessage<TimeSpan> WriteControlTimeout(TimeSpan data)
        {
            throw new NotSupportedException();
        }
    }
}

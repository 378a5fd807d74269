using System;
using System.Collections.Generic;
using TORLELIX.ModelInterface.Common;
using BRIROTO.BasicObjects;
using BRIROTO.Comm.Message;
using BRIROTO.Comm;
using System.Threading;
using System.Configuration;
using System.Linq;

namespace TORLELIX.PipeBase
{
    /// <summary>
    /// Sends a CIP command to the pipe server.
    /// </summary>
    [System.Serializable()]
    public class CIPMessageTransaction : PipeTransaction
    {
        /// <summary>
        /// This is the default number of data bytes shown by ToString. A PacketTrace app setting
        /// above 1 overrides it.
        /// </summary>
        public static int maxPacketTrace_ = 512;
        /// <summary>
        /// The CIP class code associated with this message.
        /// </summary>
        public uint ClassCode { get; set; }

        /// <summary>
        /// The CIP instance ID associated with this message. (Not Attribute!)
        /// </summary>
        public uint Instance { get; set; }

        /// <summary>
        /// The CIP Attrbute ID associated with this message. (Not Instance!)
        /// </summary>
        public uint Attribute { get; set; }

        /// <summary>
        /// The CIP Command code for this message
        /// </summary>
        public byte ServiceCode { get; set; }

        /// <summary>
        /// The Data being sent with this CIP message
        /// </summary>
        public List<byte> Data;

        /// <summary>
        /// Additional timeout parameter that may be needed by fenlero.   Passed to CipMessage.Timeout if set.
        /// only applies to send to device.
        /// </summary>
        public uint SendTimeout { get; set; }


        /// <summary>
        /// Shortcut to get a new transaction that returns general status (GetAttributeSingle of
        /// connection management class)
        /// </summary>
        public static PipeTransaction GeneralStatusTransaction
        {
            // A new instance is returned on each get, so callers never share status or data.
            get { return new CIPMessageTransaction(1, 1, 5, (byte)ConnectionManagementServiceCommand.GetAttributeSingle); }
        }

        /// <summary>
        /// Default constructor.  Must exist for framework serialization.
        /// </summary>
        public CIPMessageTransaction()
        {
            // The base constructor already created this list. It is replaced here with a fresh
            // empty one, while Data stays null.
            this.AdditionalStatus = new List<uint>();
        }

        /// <summary>
        /// Overload constructor.
        /// 
        /// </summary>
        /// <param name="classCode"></param>
        /// <param name="instance"></param>
        /// <param name="attribute"></param>
        /// <param name="serviceCode"></param>
        public CIPMessageTransaction(uint classCode, uint instance, uint attribute, byte serviceCode)
        {
            this.ClassCode = classCode;
            this.Instance = instance;
            this.Attribute = attribute;
            this.ServiceCode = serviceCode;
            this.Data = new List<byte>();
            this.AdditionalStatus = new List<uint>();
            // The default device send timeout is 15000 ms.
            this.SendTimeout = 15000;
        }

        /// <summary>
        /// Overload constructor.
        /// 
        /// </summary>
        /// <param name="classCode"></param>
        /// <param name="instance"></param>
        /// <param name="attribute"></param>
        /// <param name="serviceCode"></param>
        /// <param name="sndMsgtimeout"></param>
        public CIPMessageTransaction(uint classCode, uint instance, uint attribute, byte serviceCode, uint sndMsgtimeout)
        {
            this.ClassCode = classCode;
            this.Instance = instance;
            this.Attribute = attribute;
            this.ServiceCode = serviceCode;
            this.Data = new List<byte>();
            this.AdditionalStatus = new List<uint>();
            this.SendTimeout = sndMsgtimeout;
        }

        /// <summary>
        /// Overload constructor, attribute == 65535
        /// 
        /// </summary>
        /// <param name="classCode"></param>
        /// <param name="instance"></param>
        /// <param name="serviceCode"></param>
        public CIPMessageTransaction(uint classCode, uint instance, byte serviceCode)
        {
            this.ClassCode = classCode;
            this.Instance = instance;
            // 65535 is the "no attribute" marker. The CipMessage conversion then builds the path
            // from class and instance only.
            this.Attribute = (uint)65535;
            this.ServiceCode = serviceCode;
            this.Data = new List<byte>();
            this.AdditionalStatus = new List<uint>();
            this.SendTimeout = 15000;
        }

        /// <summary>
        /// Overload constructor.
        /// 
        /// </summary>
        /// <param name="classCode"></param>
        /// <param name="instance"></param>
        /// <param name="attribute"></param>
        /// <param name="serviceCode"></param>
        /// <param name="data"></param>
        public CIPMessageTransaction(uint classCode, uint instance, uint attribute, byte serviceCode, byte[] data)
        {
            if (data != null)
            {
                // The array is copied, so changes the caller makes afterwards do not alter the
                // payload.
                this.Data = new List<byte>(data);
            }
            else
            {
                this.Data = new List<byte>();
            }
            this.ClassCode = classCode;
            this.Instance = instance;
            this.Attribute = attribute;
            this.ServiceCode = serviceCode;
            this.AdditionalStatus = new List<uint>();
            this.SendTimeout = 15000;
        }

        /// <summary>
        /// Overload constructor.
        /// 
        /// </summary>
        /// <param name="classCode"></param>
        /// <param name="instance"></param>
        /// <param name="attribute"></param>
        /// <param name="serviceCode"></param>
        /// <param name="data"></param>
        /// <param name="SndMsgTimeout"></param>
        public CIPMessageTransaction(uint classCode, uint instance, uint attribute, byte serviceCode, byte[] data, uint SndMsgTimeout)
        {
            if (data != null)
            {
                this.Data = new List<byte>(data);
            }
            else
            {
                this.Data = new List<byte>();
            }
            this.ClassCode = classCode;
            this.Instance = instance;
            this.Attribute = attribute;
            this.ServiceCode = serviceCode;
            this.AdditionalStatus = new List<uint>();
            this.SendTimeout = SndMsgTimeout;
        }

        /// <summary>
        /// Overload constructor.
        /// 
        /// </summary>
        /// <param name="classCode"></param>
        /// <param name="instance"></param>
        /// <param name="attribute"></param>
        /// <param name="serviceCode"></param>
        /// <param name="data"></param>
        public CIPMessageTransaction(uint classCode, uint instance, uint attribute, byte serviceCode, List<byte> data)
        {
            this.ClassCode = classCode;
            this.Instance = instance;
            this.Attribute = attribute;
            this.ServiceCode = serviceCode;
            // The caller's list is kept by reference. A null here makes the conversion and
            // ToString fail on Data.Count.
            this.Data = data;
            this.AdditionalStatus = new List<uint>();
            this.SendTimeout = 15000;
        }

        /// <summary>
        /// Overload constructor.
        /// 
        /// </summary>
        /// <param name="cip"></param>
        public CIPMessageTransaction(ICIPServiceCommand cip)
        {
            this.ClassCode = cip.ClassCode();
            this.Instance = cip.Instance();
            this.Attribute = cip.Attribute();
            this.ServiceCode = cip.ServiceCode();
            
            // deep copy the data so it does not get corrupted by serializer

            // When there is no data, create an empty list instead of a null.
            var data = cip.DataToSend();
            // The data is copied so the serializer and later replies do not modify the command's
            // own buffer.
            this.Data = data != null ? new List<byte>(data) : new List<byte>();
            
            this.SendTimeout = 15000;
        }

        public override string ToString()
        {
            try
            {
                // By default only the first 512 bytes of data are shown, unless the PacketTrace setting gives another limit.
                var strConfigTrace = ConfigurationManager.AppSettings["PacketTrace"];
                int maxBytes = maxPacketTrace_;
                if (strConfigTrace != null)
                {
                    // Non-numeric text throws here. The catch below then falls back to the type
                    // name.
                    int configTrace = Convert.ToInt32(strConfigTrace);
                    if (configTrace > 1)
                    {
                        maxBytes = configTrace;
                    }
                }

                string dataString = "";
                if (Data.Count > 0)
                {
                    // This truncates to the limit. 600 data bytes with the default limit of 512
                    // shows only the first 512.
                    var range = Data.GetRange(0, Math.Min(Data.Count, maxBytes));
                    dataString = BitConverter.ToString(range.ToArray()).Replace("-", " ");
                }

                // The header uses fixed hex widths. Class 1, instance 1, attribute 5 and service
                // 0x0E print as "0001 01 05 0e" before the data.
                return String.Format("{0:x4} {1:x2} {2:x2} {3:x2} {4}", ClassCode, Instance, Attribute,
                    ServiceCode, dataString);
            }
            catch
            {
            }
            // This is reached only when formatting throws, for example with a null Data or a bad
            // PacketTrace value.
            return base.ToString();
        }

        /// <summary>
        /// Overridden method used for sending cip messages.
        /// 
        /// </summary>
        /// <param name="server"></param>
        public override void Execute(IPipeServer server)
        {
            if (server.IsConnected)
            {
                OnlineResponseMessage response = null;
                // The send time is updated before sending so the keep-alive logic sees this
                // request as traffic.
                server.UpdateLastSent();

                Logger.DebugIfAppKey("   Send: " + this, "PacketTrace");
                // The reply arrives on the driver's callback. This event is how the server thread
                // blocks until it comes.
                AutoResetEvent commsComplete = new AutoResetEvent(false);

                // initiate communication
                server.CommDriver.SendMessage((CipMessage)this, PipeConstants.ReplyUserToken, new OnlineResponse((messageResponse) =>
                {
                    // The response is written before Set, so it is visible once WaitOne returns
                    // true.
                    response = messageResponse;
                    commsComplete.Set();
                }));

                // timeout it a critical failure
                if (commsComplete.WaitOne(PipeConstants.SERVER_SENDMESSAGE_TIMEOUT))
                {
                    // This is only reached after a signal, so response has been assigned.
                    if (response.ResultInfo.IsSuccess)
                    {
                        // good path back
                        this.GeneralStatus = 0;
                        // The reply payload replaces the request data, so after Execute, Data
                        // holds the response bytes.
                        this.Data = new List<byte>(response.ResponseData);
                        Logger.DebugIfAppKey("Receive: " + this, "PacketTrace");
                    }
                    else
                    {
                        ProcessResultInfo(response);
                    }
                }
                else
                {
                    // On timeout, Data still holds the request bytes, and a reply that arrives
                    // later only sets the event.
                    AddErrorObject(BELMEMEXErrorObject.ERR_COMMSNORESPONSE, "Reply not received from FenleRo SendMessage call");
                }

            }
            else
            {
                // Nothing is sent while disconnected. The ERR_NOTCONNECTED code makes IsConnected
                // report false.
                AddErrorObject(BELMEMEXErrorObject.ERR_NOTCONNECTED, "Driver is not connected");
            }
        }

        /// <summary>
        /// Processes the result information based on the transaction type
        /// 
        /// </summary>
        /// <param name="response"></param>
        private void ProcessResultInfo(OnlineResponseMessage response)
        {
            // This runs only when IsSuccess is false. Data is cleared so no partial reply is
            // passed on.
            Logger.DebugFormat("SendMessage failed, IsCanceled: {0}", response.ResultInfo.IsCanceled);

            //Some time the driver sends success as the GeneralStatus and also sends the resultInfo.  This is a comms driver bug that we are told that we need to work around.
            this.Data = new List<byte>();

            if (response.ResultInfo is CipResultInfo)
            {
                var info = response.ResultInfo as CipResultInfo;
                // The device's general status is copied directly. Additional status is replaced
                // only when the device sent some, otherwise the earlier list stays.
                this.GeneralStatus = info.GeneralStatus;
                var statusCount = info.AdditionalStatus == null ? 0 : info.AdditionalStatus.Count();
                if (statusCount > 0)
                {
                    this.AdditionalStatus = new List<uint>(statusCount);
                    for (int i = 0; i < statusCount; i++)
                    {
                        this.AdditionalStatus.Add(info.AdditionalStatus[i]);
                    }
                }

                // AddErrorObject afterwards sets GeneralStatus to 0xFF, so the device value set
                // above does not survive on this transaction. It is kept only inside the error
                // object.
                AddErrorObject(new CCWCipErrorObject(info.GeneralStatus, info.ErrorMessage.Message, info.AdditionalStatus));
                return;
            }

            if (response.ResultInfo is FenleRoResultInfo)
            {
                var info = response.ResultInfo as FenleRoResultInfo;
                this.GeneralStatus = info.ErrorCode;
                this.AdditionalStatus = new List<uint>();
                // The driver error code is passed on through GeneralStatus, and AddErrorObject
                // then overwrites GeneralStatus with 0xFF.
                AddErrorObject(new CCWRSLinxErrorObject(GeneralStatus, info.ErrorMessage.Message));
                return;
            }

            // Some other reply
            Logger.DebugFormat("SendMessage failed, ResultInfo: {0}", response.ResultInfo.ToString());
            // Any other result type is reported with the generic code ERR_UNSPECIFIED_COMMSERROR.
            AddErrorObject(BELMEMEXErrorObject.ERR_UNSPECIFIED_COMMSERROR, response.ResultInfo.ErrorMessage.Message);
        }

        /// <summary>
        /// Virtual method to check the connection.
        /// 
        /// </summary>
        /// <returns></returns>
        public bool IsConnected()
        {
            // No stored error is treated as connected, which includes a transaction that has not
            // been executed yet.
            BELMEMEXErrorObject obj = ErrorObject;
            if (null == obj)
            {
                return true;
            }

            return obj.IsConnected();
        }
        
        /// <summary>
        /// Conversion operator to map this CIPMessageTransaction to an FenleRo CipMessage
        /// 
        /// </summary>
        /// <param name="cipObjParameters"></param>
        public static implicit operator BRIROTO.Comm.Message.CipMessage(CIPMessageTransaction cipObjParameters)
        {
            var message = new CipMessage();

            // Build OI from (class, instance, attribute) format

            // Special case: an Attribute of 65535 (0xFFFF) means no attribute, so the IOI is built
            // from class and instance only
            if (cipObjParameters.Attribute == 65535)
            {
                // The path uses class and instance only, so no attribute segment is added.
                message.IOI = CipMessage.CreateIoi(cipObjParameters.ClassCode, (uint?)cipObjParameters.Instance, true);
            }
            else
            {
                message.IOI = CipMessage.CreateIoi(cipObjParameters.ClassCode, (uint?)cipObjParameters.Instance, cipObjParameters.Attribute, true);
            }

            // Set Cip Service Number
            message.ServiceNumber = cipObjParameters.ServiceCode;
            
            // Create the data object
            message.ServiceData = cipObjParameters.Data.Count > 0 ? cipObjParameters.Data.ToArray() : new byte[0];

            // Set Communication Timeout in miliseconds
            message.Timeout = cipObjParameters.SendTimeout;

            return message;
        }
    }
}

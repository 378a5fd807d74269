/*
 * One CIP explicit request (class, instance, attribute, service code and payload) is sent through
 * the pipe server's communication driver, and the same object then holds the reply. Execute
 * converts itself to a CipMessage through the implicit operator, sends it with a callback that
 * signals an event, and blocks until the reply arrives or the pipe timeout expires. A successful
 * reply replaces Data and zeroes GeneralStatus, while a failed one goes through ProcessResultInfo,
 * which copies the status details and records an error object chosen by result type. ToString
 * gives the packet-trace line, truncated by an app setting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.Configuration;

using BRIROTO.Comm;
using BRIROTO.BasicObjects;
using BRIROTO.Comm.Message;
using BRIROTO.Comm.FenleRo;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationServiceInterface;

namespace SELDALOR.PipeBase
{
    [Serializable]
    public class CIPMessageTransaction : PipeTransaction
    {
        public uint ClassCode { get; set; }
        public uint Instance { get; set; }
        public uint Attribute { get; set; }

        public byte ServiceCode { get; set; }
        /// <summary>
        /// Public field holding the request payload before Execute and the reply payload after it;
        /// Execute replaces the list rather than editing it.
        /// </summary>
        public List<byte> Data;

        /// <summary>
        /// Passed to the driver as CipMessage.Timeout; most constructors default it to 15000, while
        /// the parameterless one leaves it 0.
        /// </summary>
        public uint SendTimeout { get; set; }
        public static int maxPacketTrace_ = 512;

        public static PipeTransaction GeneralStatusTransaction
        {
            // A new instance is built on every get, so callers never share one transaction's reply
            // data or status.
            get
            {
                return new CIPMessageTransaction(1, 1, 0x05, 0x0E);
            }
        }

        /// <summary>
        /// Leaves Data null and SendTimeout 0 until the caller sets them.
        /// </summary>
        public CIPMessageTransaction()
        {
            AdditionalStatus = new List<uint>();
        }

        public CIPMessageTransaction(uint classCode, uint instance, uint attribute, byte serviceCode)
        {
            this.ClassCode = classCode;
            this.Instance = instance;
            this.Attribute = attribute;

            this.ServiceCode = serviceCode;
            this.Data = new List<byte>();
            AdditionalStatus = new List<uint>();
            this.SendTimeout = 15000;   //default timeout
        }

        public CIPMessageTransaction(uint classCode, uint instance, uint attribute, byte serviceCode, uint sndMsgtimeout)
        {
            this.ClassCode = classCode;
            this.Instance = instance;
            this.Attribute = attribute;

            this.ServiceCode = serviceCode;
            this.Data = new List<byte>();
            AdditionalStatus = new List<uint>();
            this.SendTimeout = sndMsgtimeout;
        }




        public CIPMessageTransaction(uint classCode, uint instance, byte serviceCode)
        {
            this.ClassCode = classCode;
            this.Instance = instance;
            // ushort.MaxValue (65535) marks that no attribute is given, and the CipMessage
            // conversion then builds the path from class and instance alone.
            this.Attribute = ushort.MaxValue;

            this.ServiceCode = serviceCode;
            this.Data = new List<byte>();
            AdditionalStatus = new List<uint>();
            this.SendTimeout = 15000;   //default timeout
        }

        public CIPMessageTransaction(uint classCode, uint instance, uint attribute, byte serviceCode, byte[] data)
        {
            // The array is copied, so later changes to the caller's array do not alter the
            // request; null becomes an empty payload.
            this.Data = ((data != null) ? new List<byte>(data) : new List<byte>());
            this.ClassCode = classCode;
            this.Instance = instance;
            this.Attribute = attribute;

            this.ServiceCode = serviceCode;
            AdditionalStatus = new List<uint>();
            this.SendTimeout = 15000;   //default timeout
        }

        public CIPMessageTransaction(uint classCode, uint instance, uint attribute, byte serviceCode, byte[] data, uint SndMsgTimeout)
        {
            this.Data = data != null ? new List<byte>(data) : new List<byte>();
            this.ClassCode = classCode;
            this.Instance = instance;
            this.Attribute = attribute;

            this.ServiceCode = serviceCode;
            AdditionalStatus = new List<uint>();
            this.SendTimeout = SndMsgTimeout;
        }

        public CIPMessageTransaction(uint classCode, uint instance, uint attribute, byte serviceCode, List<byte> data)
        {
            this.ClassCode = classCode;
            this.Instance = instance;
            this.Attribute = attribute;

            this.ServiceCode = serviceCode;
            // Stores the caller's list itself rather than a copy, and a null list stays null.
            this.Data = data;
            AdditionalStatus = new List<uint>();
            this.SendTimeout = 15000;   //default timeout
        }

        public CIPMessageTransaction(ICIPServiceCommand cip)
        {
            ClassCode = cip.ClassCode();
            Instance = cip.Instance();
            Attribute = cip.Attribute();
            ServiceCode = cip.ServiceCode();

            byte[] dataToSend = cip.DataToSend();
            Data = (dataToSend != null) ? new List<byte>(dataToSend) : new List<byte>();
            // AdditionalStatus is not set here because the base PipeTransaction constructor has
            // already created it empty.
            this.SendTimeout = 15000;   //default timeout
        }

        public override string ToString()
        {
            try
            {
                // A PacketTrace setting above 1 replaces the 512-byte cap; a missing setting or a
                // value of 1 or less keeps 512, and a non-numeric one throws and falls to the
                // catch.
                string maxString = ConfigurationManager.AppSettings["PacketTrace"];
                int maxSize = 512 /*bytes*/;
                if (maxString != null)
                {
                    int inStringSizeToTheInt = Convert.ToInt32(maxString);
                    if (inStringSizeToTheInt > 1) maxSize = inStringSizeToTheInt;
                }

                string s = "";
                if (Data.Count > 0)
                {
                    s = BitConverter.ToString(Data.GetRange(0, Math.Min(Data.Count, maxSize)).ToArray()).Replace("-", " ");
                }
                // Every field is printed in hex; for example, class 1, instance 1, attribute 5 and
                // service 0x0E with payload 01 0A gives "0001 01 05 0e 01 0A", and an absent
                // attribute prints as ffff.
                return String.Format("{0:x4} {1:x2} {2:x2} {3:x2} {4}", ClassCode, Instance, Attribute, ServiceCode, s);
            }
            catch
            {
                //Not something to be concerned about, lets not permit it to break the transaction pathway.
            }
            // Reached only when the try block threw, for example on a null Data list.
            return base.ToString();
        }

        public override void Execute(IPipeServer server)
        {
            if (server.IsConnected)
            {
                OnlineResponseMessage response = null;

                // Make the call.
                server.UpdateLastSent();
                logger_.DebugIfAppKey("   Send: " + this.ToString(), "PacketTrace");


                // The driver reports completion through a callback, and the event turns that into
                // a blocking call; response is assigned before Set, so it is ready when WaitOne
                // returns true.
                AutoResetEvent commsComplete = new AutoResetEvent(false);
                server.CommDriver.SendMessage((CipMessage)this,
                    PipeConstants.ReplyUserToken,
                    new OnlineResponse(delegate(OnlineResponseMessage messageResponse)
                    {
                        response = messageResponse;
                        commsComplete.Set();
                    })
                );
                // Waits up to SERVER_SENDMESSAGE_TIMEOUT (60000 ms), which is separate from
                // SendTimeout, the value the driver receives inside the message; on expiry only
                // ERR_COMMSNORESPONSE is recorded.
                if (commsComplete.WaitOne(PipeConstants.SERVER_SENDMESSAGE_TIMEOUT))
                {
                    // It worked.
                    if (response.ResultInfo.IsSuccess)
                    {
                        GeneralStatus = 0;
                        // The reply bytes go into a new list that replaces the request payload.
                        Data = new List<byte>(response.ResponseData);
                        logger_.DebugIfAppKey("Receive: " + this.ToString(), "PacketTrace");
                    }
                    else
                    {
                        ProcessResultInfo(response);
                    }
                }
                else
                {
                    // Gone sour.
                    AddErrorObject(CCWErrorObject.ERR_COMMSNORESPONSE, "Reply not received from FenleRo SendMessage call");
                }
            }
            else
            {
                // Not even connected to a network.
                AddErrorObject(CCWErrorObject.ERR_NOTCONNECTED, "Driver is not connected");
            }
        }

        /// <summary>
        /// Keeps any reply bytes that came with the failure, then branches on result type: a CIP
        /// result copies its general and additional status into a CCWCipErrorObject, a FenleRo
        /// result puts its error code into a CCWRSLinxErrorObject, and any other result records
        /// ERR_UNSPECIFIED_COMMSERROR.
        /// </summary>
        private void ProcessResultInfo(OnlineResponseMessage response)
        {
            logger_.DebugFormat("SendMessage failed, IsCanceled: {0}", response.ResultInfo.IsCanceled);

            Data = new List<byte>();
            if (response.ResponseData != null)
            {
                Data.AddRange(response.ResponseData);
            }
            if (response.ResultInfo is CipResultInfo)
            {
                CipResultInfo resultInfo = (CipResultInfo)response.ResultInfo;

                // Offline errors
                GeneralStatus = resultInfo.GeneralStatus;

                int addWordCount = (resultInfo.AdditionalStatus == null) ? 0 : resultInfo.AdditionalStatus.Count();
                // With no additional status, the existing AdditionalStatus list is left as it was.
                if (addWordCount > 0)
                {
                    AdditionalStatus = new List<uint>(addWordCount);
                    for (int i = 0; i < addWordCount; i++)
                    {
                        AdditionalStatus.Add(resultInfo.AdditionalStatus[i]);
                    }
                }
                // AddErrorObject then overwrites GeneralStatus with 0xFF, so the device's own
                // general status survives only in the error object's ErrorCode and GeneralStatus.
                AddErrorObject(new CCWCipErrorObject(resultInfo.GeneralStatus, resultInfo.ErrorMessage.Message, resultInfo.AdditionalStatus));
            }
            else if (response.ResultInfo is FenleRoResultInfo)
            {
                FenleRoResultInfo resultInfo = (FenleRoResultInfo)response.ResultInfo;

                // Online errors
                GeneralStatus = resultInfo.ErrorCode;
                AdditionalStatus = new List<uint>();      // No additional status info available

                // GeneralStatus is read here before AddErrorObject sets it to 0xFF, so the error
                // object keeps the driver's code.
                AddErrorObject(new CCWRSLinxErrorObject(this.GeneralStatus, resultInfo.ErrorMessage.Message));
            }
            else
            {
                logger_.DebugFormat("SendMessage failed, ResultInfo: {0}", response.ResultInfo.ToString());
                // 0xFFFFFFFD is the value of CCWErrorObject.ERR_UNSPECIFIED_COMMSERROR.
                AddErrorObject(0xFFFFFFFD, response.ResultInfo.ErrorMessage.Message);
            }
        }

        /// <summary>
        /// True while no error is recorded; otherwise it is false only for a plain base-class
        /// ERR_NOTCONNECTED error, as Execute records when the server is offline.
        /// </summary>
        public bool IsConnected()
        {
            if (ErrorObject == null) { return true; }
            return ErrorObject.IsConnected();
        }

        public static implicit operator CipMessage(CIPMessageTransaction cipObjParameters)
        {
            CipMessage message = new CipMessage();

            // The 65535 marker picks the class-and-instance path, and any other value adds the
            // attribute to the path.
            if (cipObjParameters.Attribute == ushort.MaxValue)
            {
                message.IOI = CipMessage.CreateIoi(cipObjParameters.ClassCode, cipObjParameters.Instance, true);
            }
            else
            {
                message.IOI = CipMessage.CreateIoi(cipObjParameters.ClassCode, cipObjParameters.Instance, cipObjParameters.Attribute, true);
            }

            message.ServiceNumber = cipObjParameters.ServiceCode;
            message.ServiceData = (cipObjParameters.Data.Count > 0) ? cipObjParameters.Data.ToArray() : new byte[] { };
            message.Timeout = cipObjParameters.SendTimeout;

            return message;
        }
    }
}

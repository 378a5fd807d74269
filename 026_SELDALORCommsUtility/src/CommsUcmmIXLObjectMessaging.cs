/*
 * Builds synchronous CIP requests over an already opened CommConnection to read one object class
 * on the controller: its class-level revision, the target name of instance 1, all attributes of
 * instance 1, or any attribute the caller names. Each method checks IsConnected first and, when
 * the connection is closed, returns a freshly constructed OnlineResponseMessage without sending
 * anything, so callers should check ResultInfo before reading ResponseData. The timeout is read
 * from a user option through a range check, except in the generic single-attribute read, which
 * always uses the range minimum.
 */
namespace SELDALOR.CommsUtility
{
    using System;
    using System.Text;
    using SELDALOR.ShellInterop;
    using BRIROTO.BasicObjects;
    using BRIROTO.Comm;
    using BRIROTO.Comm.Message;
    using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;

    /// <summary>
    /// UCMM IXL Object Messaging.  These functions communicate directly with the device 
    /// and are not dependent on the IXL
    /// </summary>
    public static class CommsUcmmIXLObjectMessaging
    {
        #region Private Constants
        /// <summary>
        /// Class code shared by the revision, target name and get-all requests; the revision
        /// request pairs it with instance 0, the other two with the instance constant below.
        /// </summary>
        private const uint IXLConfigurationClass = 848;
        private const uint IXLConfigurationInstance = 1;
        private const uint IXLConfiguration_TargetName_Instance_Attribute = 3;
        private const uint IXLConfiguration_Revision_Class_Attribute = 1;
        /// <summary>
        /// Upper bound on the length byte of a target name reply; a larger reported length yields
        /// an empty name rather than a truncated one.
        /// </summary>
        private const uint TargetNameMaxSize = 20;
        #endregion

        #region Public Methods

        /// <summary>
        /// Retreive the Get IXLRevision value on the controller.
        /// </summary>
        /// <param name="commDriver">Open connection to controller</param>
        /// <returns>IXL Revision</returns>
        public static OnlineResponseMessage GetUcmmIxlRevisionValue(CommConnection commDriver)
        {
            // Returned unchanged when the connection is closed, so no request goes out and the
            // caller gets an empty response.
            OnlineResponseMessage ucmmIXLRevisionResponse = new OnlineResponseMessage();
            if (commDriver.IsConnected)
            {
                CipMessage getIXLRevisionMessage = new CipMessage();
                getIXLRevisionMessage.ServiceNumber = (byte)CommonServiceCode.GetAttributeSingle;
                // Instance 0 addresses the class itself in CIP, so this reads a class attribute
                // rather than an instance attribute.
                getIXLRevisionMessage.IOI = CipMessage.CreateIoi(IXLConfigurationClass, 0, IXLConfiguration_Revision_Class_Attribute, true);
                getIXLRevisionMessage.Timeout = GetCommunicationTimeoutUserOption();
                ucmmIXLRevisionResponse = commDriver.SendSynchronous(getIXLRevisionMessage);
            }

            return ucmmIXLRevisionResponse;
        }

        private static uint GetCommunicationTimeoutUserOption()
        {
            uint userTimeout = (uint)AppRegUtils.CommunicationTimeout;
            // A user value inside the inclusive range is used as is; a value outside it, whether
            // too small or too large, falls back to the minimum, so a value one above the maximum
            // gives the minimum, not the maximum.
            if (userTimeout >= PPICDConstants.CommunicationTimeoutMinRange && userTimeout <= PPICDConstants.CommunicationTimeoutMaxRange)
            {
                return userTimeout;
            }
            return PPICDConstants.CommunicationTimeoutMinRange;
        }

        /// <summary>
        /// Retreive the Target Name attribute on the controller.
        /// </summary>
        /// <param name="commDriver">Open connection to controller</param>
        /// <returns>Target Name response object</returns>
        private static OnlineResponseMessage GetUcmmIxlTargetNameResponse(CommConnection commDriver)
        {
            OnlineResponseMessage ucmmIXLTargetNameResponse = new OnlineResponseMessage();
            if (commDriver.IsConnected)
            {
                CipMessage getIXLTargetNameMessage = new CipMessage();
                getIXLTargetNameMessage.ServiceNumber = (byte)CommonServiceCode.GetAttributeSingle;
                getIXLTargetNameMessage.IOI = CipMessage.CreateIoi(IXLConfigurationClass, IXLConfigurationInstance, IXLConfiguration_TargetName_Instance_Attribute, true);
                getIXLTargetNameMessage.Timeout = GetCommunicationTimeoutUserOption();
                ucmmIXLTargetNameResponse = commDriver.SendSynchronous(getIXLTargetNameMessage);
            }

            return ucmmIXLTargetNameResponse;
        }

        public static OnlineResponseMessage GetUcmmSingleAttribute(CommConnection commDriver, 
                            uint classCode, uint instanceID, uint attributeID)
        {
            OnlineResponseMessage tgtNameIDResponse = new OnlineResponseMessage();
            // Unlike the other reads, this one ignores the user timeout option and always sends
            // with the fixed minimum timeout.
            if (!commDriver.IsConnected)
            {
                return tgtNameIDResponse;
            }

            CipMessage getIXLTargetNameMessage = new CipMessage();
            getIXLTargetNameMessage.ServiceNumber = (byte)CommonServiceCode.GetAttributeSingle;
            getIXLTargetNameMessage.IOI = CipMessage.CreateIoi(classCode, instanceID, attributeID, true);
            getIXLTargetNameMessage.Timeout = PPICDConstants.CommunicationTimeoutMinRange;
            return commDriver.SendSynchronous(getIXLTargetNameMessage);
        }

        /// <summary>
        /// WARNING!:  This method will only work with a small ( length less then 256 ) name
        /// </summary>
        /// <param name="commDriver">CommConnection Driver for target controller</param>
        /// <returns>Returns string representing IXL Configuration Target Name</returns>
        public static string GetIXLConfigurationTargetName(CommConnection commDriver)
        {
            string tgtName = string.Empty;
            OnlineResponseMessage tgtNameIDResponse = GetUcmmIxlTargetNameResponse(commDriver);

            // Needs both a successful result and at least one data byte, because byte 0 carries
            // the name length.
            if (tgtNameIDResponse.ResultInfo.IsSuccess && tgtNameIDResponse.ResponseData.Length > 0)
            {
                //The first byte holds the name length, the name starts from the second byte
                //and the maximum name length is 20.
                ushort byteLength = tgtNameIDResponse.ResponseData[0];
                if (byteLength <= TargetNameMaxSize)
                {
                    // For a reply whose first byte is 5, bytes 1 to 5 are decoded as ASCII; a
                    // length byte of 0 gives an empty string.
                    tgtName = Encoding.ASCII.GetString(tgtNameIDResponse.ResponseData, 1, byteLength);
                }
            }

            return tgtName;
        }

        public static OnlineResponseMessage GetStateAndOwnerDetails(CommConnection commDriver)
        {
            OnlineResponseMessage stateAndOwnerDetailResponse = new OnlineResponseMessage();
            if (commDriver.IsConnected)
            {
                CipMessage getIXLTargetNameMessage = new CipMessage();
                getIXLTargetNameMessage.ServiceNumber = (byte)CommonServiceCode.GetAttributeAll;
                // Get Attribute All on instance 1, so the IOI names no attribute and the reply
                // holds all of that instance's attributes in one block.
                getIXLTargetNameMessage.IOI = CipMessage.CreateIoi(IXLConfigurationClass, IXLConfigurationInstance, true);
                getIXLTargetNameMessage.Timeout = GetCommunicationTimeoutUserOption();
                stateAndOwnerDetailResponse = commDriver.SendSynchronous(getIXLTargetNameMessage);
            }

            return stateAndOwnerDetailResponse;
        }

        #endregion
    }
}

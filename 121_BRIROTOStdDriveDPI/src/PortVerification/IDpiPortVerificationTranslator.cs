/*
 * Builds and decodes messages for DPI object class 0x30 on a port: the interface lists four
 * operations and DpiPortVerificationDpiTranslator implements them on the DpiCommTranslator base.
 * Each public method gets a DpiMessage from a matching Message... builder, which differs only in
 * service, attribute, instance and data, and hands it to the base send path. ReadMaxInstNumber
 * waits for its reply; the other three are asynchronous, with a handler that turns the raw
 * OnlineResponseMessage into a typed ResponseMessage and then calls the client callback. Payload
 * bytes are decoded only when the base check reports success, so a failed reply reaches the
 * callback without data.
 */
using System;
using BRIROTO.DataModel;
using BRIROTO.BasicObjects;
using BRIROTO.StdDrive.DPI.PeripheralPorts;
using ElnoVan;
using BRIROTO.Comm.Message;

namespace BRIROTO.StdDrive.DPI.PortVerification
{
    /// <summary>
    /// portNumber and virtualPort choose the target through MessagePath; userToken and priority go
    /// with each asynchronous request to the base send path.
    /// </summary>
    public interface IDpiPortVerificationTranslator
    {
        ResponseMessage<ushort> ReadMaxInstNumber(byte portNumber, bool virtualPort);
        void ReadDeviceConflictBits(byte portNumber, bool virtualPort, object userToken, MessagePriority priority, Response<ConflictBits> clientCallback);
        void WritePortAcceptCommand(byte portNumber, bool virtualPort, PortBitFlags data, object userToken, MessagePriority priority, Response<PortBitFlags> clientCallback);
        void ReadDeviceInformation(byte portNumber, bool virtualPort, ushort instance, object userToken, MessagePriority priority, Response<DpiPortVerifDeviceInfo> clientCallback);
    }

    /// <summary>
    /// Contains the specific translate methods for IDpiPortVerificationTranslator.
    /// DPI Port Verification Object (code 0x30)
    /// </summary>
    class DpiPortVerificationDpiTranslator : DpiCommTranslator, IDpiPortVerificationTranslator
    {
        /// <summary>
        /// Gives the base class a new, empty translator of this type when it clones.
        /// </summary>
        protected override Translator CloneWithoutData()
        {
            return new DpiPortVerificationDpiTranslator();
        }
        #region IDpiPortVerificationTranslator Members

        public ResponseMessage<ushort> ReadMaxInstNumber(byte portNumber, bool virtualPort)
        {
            // Blocks until the reply arrives; the priority is fixed at Encapsulation because this
            // method takes none from the caller.
            var response = base.SendSynchronous( MessageReadMaxInstNumber( portNumber, virtualPort, MessagePriority.Encapsulation ) );
            // The reply is read as one UInt16; null is passed as the user token because a
            // synchronous call has none.
            return InterpretUInt16Read( response, null );
        }

        /// <summary>
        /// Get_Attribute_Single on class 0x30, instance 0, attribute 2.
        /// </summary>
        DpiMessage MessageReadMaxInstNumber(byte portNumber, bool virtualPort, MessagePriority priority )
        {
            var dpiMessage = new DpiMessage();
            dpiMessage.ServiceType = DpiService.Get_Attribute_Single;
            dpiMessage.Path = MessagePath( portNumber, virtualPort );
            dpiMessage.ClassNumber = 0x30;
            dpiMessage.InstanceNumber = 0;
            dpiMessage.AttributeNumber = 2; // GetMaxInstFunction
            dpiMessage.Priority = priority;
            return dpiMessage;
        }

        public void ReadDeviceConflictBits(byte portNumber, bool virtualPort, object userToken, MessagePriority priority, Response<ConflictBits> clientCallback)
        {
            // null for the data argument because a read sends no payload; the reply goes to
            // ReadDeviceConflictBitsHandler.
            base.SendMessage(userToken,
                             null,
                             clientCallback,
                             ReadDeviceConflictBitsHandler,
                             MessageReadDeviceConflictBits(portNumber, virtualPort, priority));
        }

        /// <summary>
        /// Decodes the reply and calls the client callback once, on success and on failure alike.
        /// </summary>
        void ReadDeviceConflictBitsHandler(OnlineResponseMessage response, object userToken, Response<ConflictBits> clientCallback)
        {
            var handledResponse = InterpretReadDeviceConflictBits(response, userToken);
            clientCallback(handledResponse);
        }

        ResponseMessage<ConflictBits> InterpretReadDeviceConflictBits(OnlineResponseMessage response, object userToken)
        {
            int dataIndex = 0;
            // 10 matches the five two-byte fields read below; dataIndex is passed by ref and is
            // used after the call as the start of the payload.
            var newResponseMessage = InterpretBaseDpi<ConflictBits>(response, userToken, 10, ref dataIndex);

            if (newResponseMessage.ResultInfo.IsSuccess)
            {
                byte[] responseData = response.ResponseData;
                // Offsets from dataIndex: changed +0, incompatible +2, broken +4, duplicate +6,
                // nvsCorrupt +8. BitConverter uses the host byte order, so on a little-endian host
                // bytes 01 00 give changed = 1.
                ushort changed = BitConverter.ToUInt16( responseData, dataIndex );
                ushort incompatible = BitConverter.ToUInt16( responseData, dataIndex + 2 );
                ushort broken = BitConverter.ToUInt16( responseData, dataIndex + 4 );
                ushort duplicate = BitConverter.ToUInt16( responseData, dataIndex + 6 );
                ushort nvsCorrupt = BitConverter.ToUInt16( responseData, dataIndex + 8 );

                // Each ushort is cast to PortBitFlags with its bits unchanged.
                newResponseMessage.ResponseData = new ConflictBits((PortBitFlags)changed,
                                                                   (PortBitFlags)incompatible,
                                                                   (PortBitFlags)broken,
                                                                   (PortBitFlags)duplicate,
                                                                   (PortBitFlags)nvsCorrupt);
            }
            return newResponseMessage;
        }

        /// <summary>
        /// Attribute 3 of instance 0, read with Get_Attribute_Single.
        /// </summary>
        DpiMessage MessageReadDeviceConflictBits(byte portNumber, bool virtualPort, MessagePriority priority)
        {
            var dpiMessage = new DpiMessage();
            dpiMessage.ServiceType = DpiService.Get_Attribute_Single;
            dpiMessage.Path = MessagePath( portNumber, virtualPort );
            dpiMessage.ClassNumber = 0x30;
            dpiMessage.InstanceNumber = 0;
            dpiMessage.AttributeNumber = 3; // GetConflictStatus
            dpiMessage.Priority = priority;
            return dpiMessage;
        }
        /// <summary>
        /// The flags go both as the data argument of SendMessage and, encoded, inside the message;
        /// BasicWriteHandler from the base handles the reply.
        /// </summary>
        public void WritePortAcceptCommand(byte portNumber, bool virtualPort, PortBitFlags data, object userToken, MessagePriority priority, Response<PortBitFlags> clientCallback)
        {
            base.SendMessage(userToken,
                             data,
                             clientCallback,
                             BasicWriteHandler,
                             MessageWritePortAcceptCommand(portNumber, virtualPort, data, priority));
        }
        DpiMessage MessageWritePortAcceptCommand(byte portNumber, bool virtualPort, PortBitFlags data, MessagePriority priority)
        {
            var dpiMessage = new DpiMessage();
            // Set_Attribute_Single on attribute 4 of instance 0: the only write among the four
            // requests.
            dpiMessage.ServiceType = DpiService.Set_Attribute_Single;
            dpiMessage.Path = MessagePath( portNumber, virtualPort );
            dpiMessage.ClassNumber = 0x30;
            dpiMessage.InstanceNumber = 0;
            dpiMessage.AttributeNumber = 4;   // SetResponseStatus
            // Sent as two bytes in host byte order: flags 0x0003 become 03 00 on a little-endian
            // host.
            dpiMessage.ServiceData = BitConverter.GetBytes((ushort)data);
            dpiMessage.Priority = priority;
            return dpiMessage;
        }

        public void ReadDeviceInformation(byte portNumber, bool virtualPort, ushort instance, object userToken, MessagePriority priority, Response<DpiPortVerifDeviceInfo> clientCallback)
        {
            base.SendMessage( userToken,
                              null,
                              clientCallback,
                              ReadDeviceInformationHandler,
                              MessageReadDeviceInformation( portNumber, virtualPort, instance, priority ) );
        }

        void ReadDeviceInformationHandler(OnlineResponseMessage response, object userToken, Response<DpiPortVerifDeviceInfo> clientCallback)
        {
            var handledResponse = InterpretReadDeviceInformation(response, userToken);
            clientCallback(handledResponse);
        }

        ResponseMessage<DpiPortVerifDeviceInfo> InterpretReadDeviceInformation(OnlineResponseMessage response, object userToken)
        {
            int dataIndex = 0;
            // 34 = 1 family-code byte + 1 config-code byte + 16 family-text bytes + 16 config-text
            // bytes.
            var newResponseMessage = InterpretBaseDpi<DpiPortVerifDeviceInfo>(response, userToken, 34, ref dataIndex);

            if (newResponseMessage.ResultInfo.IsSuccess)
            {
                byte[] responseData = response.ResponseData;
                byte familyCode = responseData[dataIndex];
                byte configCode = responseData[dataIndex + 1];
                // Family text fills bytes dataIndex+2 to +17 and config text fills +18 to +33,
                // ending exactly at the 34 bytes checked above; each is decoded with the
                // WestEurope encoding and then passed through TrimNullWhite.
                string familyText = OtherEncoding.WestEurope.GetString( responseData, dataIndex + 2, 16).TrimNullWhite();
                string configText = OtherEncoding.WestEurope.GetString( responseData, dataIndex +18, 16).TrimNullWhite();
            

                newResponseMessage.ResponseData = new DpiPortVerifDeviceInfo( familyCode, configCode, familyText, configText ); 
            }
            return newResponseMessage;
        }

        /// <summary>
        /// Unlike the other requests, the instance comes from the caller; attribute 1 is read.
        /// </summary>
        DpiMessage MessageReadDeviceInformation(byte portNumber, bool virtualPort, ushort instance, MessagePriority priority)
        {
            var dpiMessage = new DpiMessage();
            dpiMessage.ServiceType = DpiService.Get_Attribute_Single;
            dpiMessage.Path = MessagePath( portNumber, virtualPort );
            dpiMessage.ClassNumber = 0x30;
            dpiMessage.InstanceNumber = instance;
            dpiMessage.AttributeNumber = 1; // DeviceInformation
            dpiMessage.Priority = priority;
            return dpiMessage;
        }
        #endregion //IDpiPortVerificationTranslator Members
    }
}

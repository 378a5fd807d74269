/*
 * Builds the DPI request messages for the password object class 0x12 and reads their replies into
 * typed results. Class-level attributes (instance 0) give the instance count and access type.
 * Per-instance attributes give the password value, the access level text, the privilege flags and
 * the internal level text. Most reads are sent synchronously at MedLow priority and read at once.
 * Reading and writing the password value go through SendMessage with a client callback and a user
 * token. Static helpers turn the two-byte password value to and from raw bytes, so stored
 * configuration data can be checked without a device.
 */
using System;
using System.Text;

using ElnoVan;
using BRIROTO.BasicObjects;
using BRIROTO.Comm;
using BRIROTO.Comm.Message;

using BRIROTO.DataModel;

using BRIROTO.StdDrive.DPI.Properties;

namespace BRIROTO.StdDrive.DPI.Password
{
    class DpiPasswordDpiTranslator : DpiCommTranslator, IDpiPasswordTranslator
    {
        #region Data read/write 

        /// <summary>
        /// One shared instance is built when the type is first used.
        /// </summary>
        static readonly DpiPasswordDpiTranslator s_DfltTranslator = new DpiPasswordDpiTranslator();

        /// <summary>
        /// Gives the base Translator a new, empty translator of this type to clone into.
        /// </summary>
        protected override Translator CloneWithoutData()
        {
            return new DpiPasswordDpiTranslator();
        }

        #region Instance Count [0x12, 0x0, 0x2]

        /// <summary>
        /// Send ReadInstanceCount message to a DPI over CIP
        /// </summary>
        public ResponseMessage<ushort> ReadInstanceCount(byte portNumber, bool virtualPort)
        {
            // Blocks until the reply arrives. The reply is read as one 16-bit count.
            OnlineResponseMessage message = SendSynchronous(
                MessageReadInstanceCount(portNumber, virtualPort, MessagePriority.MedLow));
            return InterpretUInt16Read(message);
        }

        /// <summary>
        /// Instance 0 addresses the class itself rather than a single password. Attribute 2 is the
        /// instance count.
        /// </summary>
        private DpiMessage MessageReadInstanceCount(byte portNumber, bool virtualPort, MessagePriority priority)
        {
            DpiMessage message = new DpiMessage()
            {
                ServiceType = DpiService.GetAttributeSingle,
                Path = MessagePath(portNumber, virtualPort),
                ClassNumber = 0x12,
                InstanceNumber = 0x0000,
                AttributeNumber = 0x02,
                Priority = priority,
            };

            return message;
        }


        #endregion

        #region Access Level [0x12, 0x0, 0x3]

        /// <summary>
        /// Send ReadAccessType message to a DPI over CIP
        /// </summary>
        public ResponseMessage<byte> ReadAccessType(byte portNumber, bool virtualPort)
        {
            OnlineResponseMessage message = SendSynchronous(
                MessageReadAccessType(portNumber, virtualPort, MessagePriority.MedLow));
            // The access type comes back as a single byte.
            return InterpretByteRead(message);
        }

        /// <summary>
        /// Create message for reading Access Type from a DPI
        /// </summary>
        private DpiMessage MessageReadAccessType(byte portNumber, bool virtualPort, MessagePriority priority)
        {
            DpiMessage message = new DpiMessage()
            {
                ServiceType = DpiService.GetAttributeSingle,
                Path = MessagePath(portNumber, virtualPort),
                ClassNumber = 0x12,
                InstanceNumber = 0x0000,
                AttributeNumber = 0x03,
                Priority = priority,
            };

            return message;
        }

        #endregion

        #region Password Value [0x12, inst, 0x1]

        /// <summary>
        /// Send ReadValue message to a DPI over CIP
        /// </summary>
        public void ReadPasswordValue(byte portNumber, bool virtualPort, ushort instance, object userToken, MessagePriority priority,
            Response<ushort> clientCallback)
        {
            // Returns at once. ReadUInt16Handler reads the reply and passes it to clientCallback,
            // together with userToken, which the caller uses to carry its own state.
            SendMessage<ushort>(userToken, null, clientCallback,
                ReadUInt16Handler, MessageReadPasswordValue(portNumber, virtualPort, instance, priority));
        }

        /// <summary>
        /// Send WriteValue message to a DPI over CIP
        /// </summary>
        public void WritePasswordValue(byte portNumber, bool virtualPort, ushort instance, ushort data, object userToken, MessagePriority priority,
            Response<ushort> clientCallback)
        {
            // BasicWriteHandler<ushort> reports the write result to clientCallback.
            SendMessage<ushort>(userToken, null, clientCallback,
                BasicWriteHandler<ushort>, MessageWritePasswordValue(portNumber, virtualPort, instance, data, priority));
        }


        /// <summary>
        /// Accepts exactly two bytes. Fewer bytes give NotEnoughResponseData, more give
        /// UnexpectedResponseMessage, and in both cases the bytes are added to the log info. For
        /// example, {0x34, 0x12} decodes to 0x1234 on a little-endian host, because BitConverter
        /// uses the host's byte order.
        /// </summary>
        public static ResponseMessage<ushort> GetDataForPasswordValue(byte[] bytes)
        {
            if (bytes.Length < 2)
            {
                var ret = new ResponseMessage<ushort>(new DpiResultInfo(RAErrorId.NotEnoughResponseData));
                ret.ResultInfo.ErrorMessage.AppendLogInfo("Standard Password didn't have 2 bytes: " + bytes.ToByteString(22));
                return ret;
            }
            else if (bytes.Length > 2)
            {
                var ret = new ResponseMessage<ushort>(new DpiResultInfo(RAErrorId.UnexpectedResponseMessage));
                ret.ResultInfo.ErrorMessage.AppendLogInfo("Standard Password didn't have 2 bytes: " + bytes.ToByteString(22));
                return ret;
            }
            else
            {
                // The time stamp is the moment of decoding, not a time from the device.
                return new ResponseMessage<ushort>(BitConverter.ToUInt16(bytes, 0), DateTime.UtcNow);
            }
        }
        /// <summary>
        /// Uses the same BitConverter byte order as GetDataForPasswordValue, so a value written
        /// here decodes back to the same number.
        /// </summary>
        public static byte[] GetBytesForPasswordValue(ushort value)
        {
            return BitConverter.GetBytes(value);
        }

        /// <summary>
        /// Create message for reading a Password's Value
        /// </summary>
        public static DpiMessage MessageReadPasswordValue(byte portNumber, bool virtualPort, ushort instance, MessagePriority priority)
        {
            DpiMessage message = new DpiMessage()
            {
                ServiceType = DpiService.GetAttributeSingle,
                Path = MessagePath(portNumber, virtualPort),
                ClassNumber = 0x12,
                InstanceNumber = instance,
                AttributeNumber = 0x01,
                Priority = priority,
            };

            return message;
        }

        /// <summary>
        /// Create message for changing a Password's Value in a DPI
        /// </summary>
        private DpiMessage MessageWritePasswordValue(byte portNumber, bool virtualPort, ushort instance, ushort data, MessagePriority priority)
        {
            DpiMessage message = new DpiMessage()
            {
                ServiceType = DpiService.SetAttributeSingle,
                Path = MessagePath(portNumber, virtualPort),
                ClassNumber = 0x12,
                InstanceNumber = instance,
                AttributeNumber = 0x01,
                ServiceData = BitConverter.GetBytes(data),
                Priority = priority,
            };

            return message;
        }
        #endregion

        #region Access Level Text [0x12, inst, 0x2]

        /// <summary>
        /// Send ReadAccessLevelText message to a DPI over CIP
        /// </summary>
        public ResponseMessage<string> ReadAccessLevelText(byte portNumber, bool virtualPort, ushort instance)
        {
            OnlineResponseMessage message = SendSynchronous(
                MessageReadAccessLevelText(portNumber, virtualPort, instance, MessagePriority.MedLow));
            // Used for devices without Unicode text support. Unicode devices use
            // ReadIntnlLevelText instead.
            return InterpretStringRead(message, 16, null);
        }

        /// <summary>
        /// Create message for reading Access Level Text from a DPI
        /// </summary>
        private DpiMessage MessageReadAccessLevelText(byte portNumber, bool virtualPort, ushort instance, 
            MessagePriority priority)
        {
            DpiMessage message = new DpiMessage()
            {
                ServiceType = DpiService.GetAttributeSingle,
                Path = MessagePath(portNumber, virtualPort),
                ClassNumber = 0x12,
                InstanceNumber = instance,
                AttributeNumber = 0x02,
                Priority = priority,
            };

            return message;
        }

        #endregion

        #region Password Privileges [0x12, inst, 0x3]

        /// <summary>
        /// Send ReadPrivileges message to a DPI over CIP
        /// </summary>
        public ResponseMessage<DpiPasswordPrivileges> ReadPrivileges(byte portNumber, bool virtualPort, ushort instance)
        {
            OnlineResponseMessage message = SendSynchronous(
                MessageReadPrivileges(portNumber, virtualPort, instance, MessagePriority.MedLow));
            return InterpretReadPrivileges(message, null);
        }

        private ResponseMessage<DpiPasswordPrivileges> InterpretReadPrivileges(OnlineResponseMessage response, object userToken)
        {
            int index = 0;
            // The base reply check is given the two-byte size of the privilege value. On return,
            // index points at the data.
            ResponseMessage<DpiPasswordPrivileges> ret = InterpretBaseDpi<DpiPasswordPrivileges>(response, null, 2, ref index);
            // The flags are read only after a successful check. On failure ResponseData keeps its
            // default and the error goes back in ResultInfo.
            if (ret.ResultInfo.IsSuccess)
                ret.ResponseData = (DpiPasswordPrivileges)BitConverter.ToUInt16(response.ResponseData, index);
            return ret;
        }

        private DpiMessage MessageReadPrivileges(byte portNumber, bool virtualPort, ushort instance, 
            MessagePriority priority)
        {
            DpiMessage message = new DpiMessage()
            {
                ServiceType = DpiService.GetAttributeSingle,
                Path = MessagePath(portNumber, virtualPort),
                ClassNumber = 0x12,
                InstanceNumber = instance,
                AttributeNumber = 0x03,
                Priority = priority,
            };

            return message;
        }

        #endregion

        #region Access Level Internal Text [0x12, inst, 0x4]

        /// <summary>
        /// Send ReadIntnlLevelText message to a DPI over CIP
        /// </summary>
        public ResponseMessage<string> ReadIntnlLevelText(byte portNumber, bool virtualPort, ushort instance)
        {
            OnlineResponseMessage message = SendSynchronous(
                MessageReadIntnlLevelText(portNumber, virtualPort, instance, MessagePriority.MedLow));
            // Attribute 4 is read as a string whose length is carried in the reply itself, unlike
            // the fixed read used for attribute 2.
            return InterpretStringNRead(message, null);
        }

        /// <summary>
        /// Create message for reading Access Level Text from a DPI
        /// </summary>
        private DpiMessage MessageReadIntnlLevelText(byte portNumber, bool virtualPort, ushort instance,
            MessagePriority priority)
        {
            DpiMessage message = new DpiMessage()
            {
                ServiceType = DpiService.GetAttributeSingle,
                Path = MessagePath(portNumber, virtualPort),
                ClassNumber = 0x12,
                InstanceNumber = instance,
                AttributeNumber = 0x04,
                Priority = priority,
            };

            return message;
        }

        #endregion

        #endregion
    }
}

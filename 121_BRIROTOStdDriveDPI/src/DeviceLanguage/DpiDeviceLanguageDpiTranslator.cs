using System;
using System.Collections.Generic;
using System.Linq;
using BRIROTO.BasicObjects;
using BRIROTO.Comm.Message;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI.Properties;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.DeviceLanguage
{
    /// <summary>
    /// This class is a translator for Device Language.
    /// </summary>
    internal class DpiDeviceLanguageDpiTranslator : DpiCommTranslator, IDpiDeviceLanguageTranslator
    {
        /// <summary>
        /// Creates a translator to communicate with the device
        /// <remarks>This is called by CloneTranslator.</remarks>
        /// </summary>
        /// <returns>The new translator</returns>
        protected override Translator CloneWithoutData()
        {
            return new DpiDeviceLanguageDpiTranslator();
        }

        /// <summary>
        /// Read the language attribute.  Method is asynchronous.
        /// <para>Get Error Response: Attribute {nnn} not supported.</para>
        /// </summary>
        /// <param name="portNumber">Drive port to read from (0 for MELVIZA20 adapters, 1+ for others)</param>
        /// <param name="virtualPort">True if reading from a virtual port</param>
        /// <param name="userToken">User data which will be returned to the callback</param>
        /// <param name="priority">The message priority</param>
        /// <param name="callback">
        /// Where to send the response when the operation completes. The callback will return the following information in the ResponseMessage:
        /// <para>> Data:  The Language of the device</para>
        /// </param>
        public void ReadLanguage(byte portNumber, bool virtualPort, object userToken, MessagePriority priority,
            Response<StdDrvLanguage> callback)
        {
            // No write value is passed with the read; the reply is decoded by the language read
            // handler.
            SendMessage(userToken, null, callback, ReadLanguageHandler, MessageLanguageCode(portNumber, virtualPort, priority));
        }

        /// <summary>
        /// Writes the language attribute. This method is asynchronous.
        /// </summary>
        /// <param name="portNumber">Drive port to write to (0 for MELVIZA20 adapters, 1+ for others)</param>
        /// <param name="virtualPort">True if writing to a virtual port</param>
        /// <param name="language">The language to write</param>
        /// <param name="userToken">User data which will be returned to the callback</param>
        /// <param name="priority">The message priority</param>
        /// <param name="callback">
        /// Where to send the response when the operation completes. The callback will return the following information in the ResponseMessage:
        /// <para>> Data: The language value read from the device (should be same as sent)</para>
        /// </param>
        public void WriteLanguage(byte portNumber, bool virtualPort, StdDrvLanguage language, object userToken, MessagePriority priority, Response<StdDrvLanguage> callback)
        {
            // The write starts from the read message so it uses the same class 1, instance 0,
            // attribute 2 address as the read.
            DpiMessage msg = MessageLanguageCode(portNumber, virtualPort, priority);
            // The service type is switched after the message is built, because the builder always
            // creates a Get request.
            msg.ServiceType = DpiService.SetAttributeSingle;
            // The language goes on the wire as a single byte, so only enum values from 0 to 255
            // survive the cast.
            msg.ServiceData = new[] { (byte)language };
            // The written language is passed along so the write handler can report it back to the
            // caller.
            SendMessage(userToken, language, callback, BasicWriteHandler, msg);
        }

        /// <summary>
        /// Message response handler for "read Language" messages.
        /// </summary>
        /// <param name="response">The response message from the translator base method.</param>
        /// <param name="clientToken">User data.</param>
        /// <param name="callback">The event to execute on completed.</param>
        private void ReadLanguageHandler(OnlineResponseMessage response, object clientToken, Response<StdDrvLanguage> callback)
        {
            callback(InterpretLanguageRead(response, clientToken));
        }

        /// <summary>
        /// Interpret a received "read language" message.
        /// </summary>
        /// <param name="response">The response message from the translator base method.</param>
        /// <param name="userToken">User data.</param>
        /// <returns>Includes&nbsp;...
        /// <para>>Message: Language</para></returns>
        private ResponseMessage<StdDrvLanguage> InterpretLanguageRead(OnlineResponseMessage response, object userToken)
        {
            // The reply is decoded as one byte first, and that byte is then cast to the language
            // enum.
            ResponseMessage<byte> resp = InterpretByteRead(response, userToken);
            // The byte is cast even when the read failed, so callers must check the result info
            // before trusting the language.
            return new ResponseMessage<StdDrvLanguage>(userToken, resp.ResultInfo, (StdDrvLanguage)resp.ResponseData, resp.ReceiveTimeStamp);
        }

        /// <summary>
        /// Parse bytes into an object.
        /// </summary>
        /// <param name="bytes">Byte stream received</param>
        /// <returns>
        /// The language for the device
        /// </returns>
        public static ResponseMessage<StdDrvLanguage> GetDataForLanguage(byte[] bytes)
        {
            // An empty byte stream is rejected, because a language is always exactly one byte.
            if (bytes.Length < 1)
            {
                // Too few bytes and too many bytes give different DPI result codes, so callers can
                // tell the two cases apart.
                var resultError = new ResponseMessage<StdDrvLanguage>(new DpiResultInfo(225));
                resultError.ResultInfo.ErrorMessage.AppendLogInfo("Decoding for language expects 1 byte.  Instead it got: " + bytes.ToByteString(20));
                return resultError;
            }
            // Extra bytes are rejected instead of ignored. For example, two bytes such as 01 02
            // give an error, not language 01.
            if (bytes.Length > 1)
            {
                var resultError = new ResponseMessage<StdDrvLanguage>(new DpiResultInfo(9));
                resultError.ResultInfo.ErrorMessage.AppendLogInfo("Decoding for language expects 1 byte.  Instead it got: " + bytes.ToByteString(20));
                return resultError;
            }
            // Any single byte is accepted and cast, even a value that is not a named language.
            return new ResponseMessage<StdDrvLanguage>((StdDrvLanguage)bytes[0], DateTime.UtcNow);
        }

        /// <summary>
        /// Encode data as bytes.
        /// </summary>
        /// <param name="language">The language for the device</param>
        /// <returns>Byte array representation of the data</returns>
        public static byte[] GetBytesForLanguage(StdDrvLanguage language)
        {
            // This is the reverse of the one-byte decode above, so a language always encodes to a
            // single byte.
            return new[] { (byte)language };
        }

        /// <summary>
        /// Create a message to read language.
        /// </summary>
        /// <param name="port">The communication port.
        /// <remarks>This method creates messages only, it sends none.</remarks>
        /// </param>
        /// <param name="virtualPort">True if the port is virtual.</param>
        /// <param name="priority">The priority of the message.</param>
        /// <returns>The CIP message for this attribute.</returns>
        public static DpiMessage MessageLanguageCode(byte port, bool virtualPort, MessagePriority priority)
        {
            // Class 1, instance 0, attribute 2 is the language attribute; the write reuses this
            // same address.
            DpiMessage word = new DpiMessage();
            word.ServiceType = DpiService.GetAttributeSingle;
            word.Path = MessagePath(port, virtualPort);
            word.ClassNumber = 1;
            word.InstanceNumber = 0;
            word.AttributeNumber = 2;
            word.Priority = priority;
            return word;
        }

        /// <summary>
        /// Read the supported languages attribute. This method is asynchronous.
        /// <para>Get Error Response: Attribute {nnn} not supported.</para>
        /// </summary>
        /// <param name="portNumber">Drive port to read from (0 for MELVIZA20 adapters, 1+ for others)</param>
        /// <param name="virtualPort">True if reading from a virtual port</param>
        /// <param name="userToken">User data which will be returned to the callback</param>
        /// <param name="priority">The message priority</param>
        /// <param name="callback">
        /// Where to send the response when the operation completes. The callback will return the following information in the ResponseMessage:
        /// <para>> Data:  List of supported languages.</para>
        /// </param>
        public void ReadSupportedLanguages(byte portNumber, bool virtualPort, object userToken, MessagePriority priority, Response<List<StdDrvLanguage>> callback)
        {
            // The reply is decoded by the supported-languages handler, which reads a count byte
            // followed by that many language bytes.
            SendMessage(userToken, null, callback, ReadSupportedLanguagesHandler, MessageSupportedLanguages(portNumber, virtualPort, priority));
        }

        /// <summary>
        /// Message response handler for "read Supported Languages" messages.
        /// </summary>
        /// <param name="response">The response message from the translator base method.</param>
        /// <param name="clientToken">User data.</param>
        /// <param name="callback">The event to execute on completed.</param>
        private void ReadSupportedLanguagesHandler(OnlineResponseMessage response, object clientToken, Response<List<StdDrvLanguage>> callback)
        {
            callback(InterpretSupportedLanguagesRead(response, clientToken));
        }

        /// <summary>
        /// Interpret a received "read Supported Languages" message.
        /// </summary>
        /// <param name="response">The response message from the translator base method.</param>
        /// <param name="userToken">User data.</param>
        /// <returns>Includes&nbsp;...
        /// <para>>Message: The supported languages for the device</para></returns>
        private ResponseMessage<List<StdDrvLanguage>> InterpretSupportedLanguagesRead(OnlineResponseMessage response, object userToken)
        {
            int index = 0;
            // The base decode moves the index past the reply header, so the count byte is read
            // from where the header ends.
            ResponseMessage<List<StdDrvLanguage>> result = InterpretBaseDpi<List<StdDrvLanguage>>(response, userToken, -1, ref index);
            if (result.ResultInfo.IsSuccess)
            {
                // At least one byte, the count, must follow the header, or the reply is too short.
                if (response.ResponseData.Length < index + 1)
                {
                    result.ResultInfo = new ResultInfo(new ResultInfoErrorText(Resources.ResponseTooSmall_Header, Resources.ResponseTooSmall_Message));
                    return result;
                }
                // The count is one byte, so at most 255 languages can be listed.
                byte numLanguages = response.ResponseData[index];
                index++;
                // The reply must hold all the listed bytes. For example, a count of 3 at index 5
                // needs a length of at least 8.
                if (response.ResponseData.Length < index + numLanguages)
                {
                    result.ResultInfo = new ResultInfo(new ResultInfoErrorText(Resources.ResponseTooSmall_Header, Resources.ResponseTooSmall_Message));
                    return result;
                }
                // A count of zero gives an empty list, which still counts as a success.
                result.ResponseData = new List<StdDrvLanguage>(numLanguages);
                for (int i = 0; i < numLanguages; i++)
                {
                    // Each byte is cast to the language enum with no check that it is a named
                    // value.
                    result.ResponseData.Add((StdDrvLanguage)(response.ResponseData[index + i]));
                }
                index += numLanguages;
            }
            return result;
        }

        /// <summary>
        /// Create a message to read supported languages.
        /// </summary>
        /// <param name="port">The communication port.
        /// <remarks>This method creates messages only, it sends none.</remarks>
        /// </param>
        /// <param name="virtualPort">True if the port is virtual.</param>
        /// <param name="priority">The priority of the message.</param>
        /// <returns>The CIP message for this attribute.</returns>
        private DpiMessage MessageSupportedLanguages(byte port, bool virtualPort, MessagePriority priority)
        {
            // Attribute 15 of class 1, instance 0 holds the supported-language list.
            DpiMessage word = new DpiMessage();
            word.ServiceType = DpiService.GetAttributeSingle;
            word.Path = MessagePath(port, virtualPort);
            word.ClassNumber = 1;
            word.InstanceNumber = 0;
            word.AttributeNumber = 15;
            word.Priority = priority;
            return word;
        }

        /// <summary>
        /// Reads whether or not a language has been selected. This method is asynchronous
        /// </summary>
        /// <param name="portNumber">Drive port to read from (0 for MELVIZA20 adapters, 1+ for others)</param>
        /// <param name="virtualPort">True if reading from a virtual port</param>
        /// <param name="userToken">User data which will be returned to the callback</param>
        /// <param name="priority">The message priority</param>
        /// <param name="callback">
        /// Where to send the response when the operation completes. The callback will return the following information in the ResponseMessage:
        /// <para>> Data: 1 if the language has been set by the operator, 0 if it has not</para>
        /// </param>
        public void ReadLanguageWasSelected(byte portNumber, bool virtualPort, object userToken, MessagePriority priority, Response<byte> callback)
        {
            // The flag reply is decoded as a plain byte; by the doc comments, 1 means an operator
            // chose the language and 0 means none did.
            SendMessage(userToken, null, callback, InterpretLangWasSelectedRead, MessageLanguageWasSelected(portNumber, virtualPort, priority));
        }

        /// <summary>
        /// Writes whether or not a language has been selected. This method is asynchronous
        /// </summary>
        /// <param name="portNumber">Drive port to write to (0 for MELVIZA20 adapters, 1+ for others)</param>
        /// <param name="virtualPort">True if writing to a virtual port</param>
        /// <param name="langWasSelected">If the language has been selected or not</param>
        /// <param name="userToken">User data which will be returned to the callback</param>
        /// <param name="priority">The message priority</param>
        /// <param name="callback">
        /// Where to send the response when the operation completes. The callback will return the following information in the ResponseMessage:
        /// <para>> Data: The value read from the device after setting (should be the same as langWasSelected)</para>
        /// </param>
        public void WriteLanguageWasSelected(byte portNumber, bool virtualPort, byte langWasSelected, object userToken, MessagePriority priority,
                                               Response<byte> callback)
        {
            DpiMessage msg = MessageLanguageWasSelected(portNumber, virtualPort, priority);
            // The write reuses the read address and changes only the service type to Set.
            msg.ServiceType = DpiService.SetAttributeSingle;
            // The flag is sent unchanged as one byte, so values other than 0 and 1 are passed
            // through too.
            msg.ServiceData = new[] { langWasSelected };
            SendMessage(userToken, langWasSelected, callback, BasicWriteHandler, msg);
        }

        /// <summary>
        /// Interprets an online response containing information about whether or not the device language has been selected
        /// </summary>
        /// <param name="response">The response message</param>
        /// <param name="clientToken">User data</param>
        /// <param name="callback">The user callback to execute when done</param>
        private void InterpretLangWasSelectedRead(OnlineResponseMessage response, object clientToken, Response<byte> callback)
        {
            callback(InterpretByteRead(response, clientToken));
        }

        /// <summary>
        /// Generates a DPI message to read if the language has been selected yet
        /// </summary>
        /// <param name="port">The port to read the message from</param>
        /// <param name="virtualPort">True if the port is a virtual port</param>
        /// <param name="priority">The message priority</param>
        /// <returns>A message ready to send out</returns>
        private DpiMessage MessageLanguageWasSelected(byte port, bool virtualPort, MessagePriority priority)
        {
            DpiMessage word = new DpiMessage();
            word.ServiceType = DpiService.GetAttributeSingle;
            word.Path = MessagePath(port, virtualPort);
            word.ClassNumber = 1;
            word.InstanceNumber = 0;
            // Attribute 19 of class 1, instance 0 holds the flag for whether a language was
            // selected.
            word.AttributeNumber = 19;
            word.Priority = priority;
            return word;
        }
    }
}

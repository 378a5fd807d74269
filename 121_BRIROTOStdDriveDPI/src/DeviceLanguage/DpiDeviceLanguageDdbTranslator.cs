using System;
using System.Collections.Generic;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.DataModel.Storage;
using BRIROTO.StdDrive.DPI.Properties;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.DeviceLanguage
{
    /// <summary>
    /// This class is a translator for Device Language.
    /// </summary>
    internal class DpiDeviceLanguageDdbTranslator : DdbTranslator, IDpiDeviceLanguageTranslator
    {
        /// <summary>
        /// Creates a translator to communicate with the device
        /// <remarks>This is called by CloneTranslator.</remarks>
        /// </summary>
        /// <returns>The new translator</returns>
        protected override Translator CloneWithoutData()
        {
            // Cloning yields a fresh translator with no state, so nothing from this instance
            // carries over to the copy.
            return new DpiDeviceLanguageDdbTranslator();
        }

        /// <summary>
        /// Read the language attribute. This method is synchronous.
        /// <para>Get Error Response: Attribute {nnn} not supported.</para>
        /// </summary>
        /// <param name="portNumber">Drive port to read from (0 for MELVIZA20 adapters, 1+ for others)</param>
        /// <param name="virtualPort">True if reading from a virtual port</param>
        /// <param name="priority">The message priority</param>
        /// <returns>
        /// Includes ...
        /// <para>> .ResponseData: The language of the device</para>
        /// </returns>
        public ResponseMessage<StdDrvLanguage> ReadLanguage(byte portNumber, bool virtualPort,
            MessagePriority priority)
        {
            // Read the ddb port stream.
            ResponseMessage<IDdbPortInfo> readPortDataResult = DdbFileConnection.ParseDdbPort(portNumber);
            // A failed parse of the stored device file is passed on unchanged, so the caller sees
            // the original error rather than a language value.
            if (!readPortDataResult.ResultInfo.IsSuccess)
            {
                // The failed port result is wrapped as-is; no language value is set on this path.
                return new ResponseMessage<StdDrvLanguage>(readPortDataResult);
            }

            // The language comes from the stored port data, not from a live device, so the
            // timestamp marks when it was read from the file.
            return new ResponseMessage<StdDrvLanguage>(readPortDataResult.ResponseData.Language, DateTime.UtcNow);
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
        /// <para>> Language: The DPI language</para>
        /// </param>
        public void ReadLanguage(byte portNumber, bool virtualPort, object userToken, MessagePriority priority,
            Response<StdDrvLanguage> callback)
        {
            // The asynchronous form runs the synchronous read first, so the file is parsed on the
            // calling thread before the callback is queued.
            ResponseMessage<StdDrvLanguage> returnMessage = ReadLanguage(portNumber, virtualPort, priority);
            // The token is attached after the read so it travels back to the caller on both
            // success and failure results.
            returnMessage.UserToken = userToken;
            // The callback is queued through the thread invoker instead of being called directly,
            // so it does not run inside this call.
            ThreadInvoker.BeginInvoke(callback, returnMessage);
        }

        /// <summary>
        /// Writes the language attribute. This method is synchronous.
        /// </summary>
        /// <param name="portNumber">Drive port to write to (0 for MELVIZA20 adapters, 1+ for others)</param>
        /// <param name="virtualPort">True if writing to a virtual port</param>
        /// <param name="language">The language to write</param>
        /// <param name="priority">The message priority</param>
        /// <returns>
        /// Includes ...
        /// <para>> .ResponseData: The language value read from the device (should be same as sent)</para>
        /// </returns>
        public ResponseMessage<StdDrvLanguage> WriteLanguage(byte portNumber, bool virtualPort, StdDrvLanguage language,
            MessagePriority priority)
        {
            // A stored device file cannot be written through this translator, so every language
            // write throws.
            throw new NotSupportedException();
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
        public void WriteLanguage(byte portNumber, bool virtualPort, StdDrvLanguage language, object userToken,
            MessagePriority priority, Response<StdDrvLanguage> callback)
        {
            // The asynchronous write also throws at once, and the callback is never called.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Read the supported languages attribute.
        /// <para>Get Error Response: Attribute {nnn} not supported.</para>
        /// </summary>
        /// <param name="portNumber">Drive port to read from (0 for MELVIZA20 adapters, 1+ for others)</param>
        /// <param name="virtualPort">True if reading from a virtual port</param>
        /// <param name="priority">The message priority</param>
        /// <returns>
        /// Includes ...
        /// <para>> .ResponseData:  An empty list of supported languages.</para>
        /// </returns>
        public ResponseMessage<List<StdDrvLanguage>> ReadSupportedLanguages(byte portNumber, bool virtualPort,
            MessagePriority priority)
        {
            // The stored file gives no supported languages here, so the result is always a
            // successful, empty list rather than an error.
            return new ResponseMessage<List<StdDrvLanguage>>(new List<StdDrvLanguage>(), DateTime.UtcNow);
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
        public void ReadSupportedLanguages(byte portNumber, bool virtualPort, object userToken, MessagePriority priority,
            Response<List<StdDrvLanguage>> callback)
        {
            // This reuses the synchronous read, so the callback always receives an empty list as
            // well.
            ResponseMessage<List<StdDrvLanguage>> returnMessage = ReadSupportedLanguages(portNumber, virtualPort,
                priority);
            returnMessage.UserToken = userToken;
            // The result is handed to the callback through the thread invoker, matching the
            // asynchronous language read.
            ThreadInvoker.BeginInvoke(callback, returnMessage);
        }

        /// <summary>
        /// Reads whether or not a language has been selected. This method is synchronous
        /// </summary>
        /// <param name="portNumber">Drive port to read from (0 for MELVIZA20 adapters, 1+ for others)</param>
        /// <param name="virtualPort">True if reading from a virtual port</param>
        /// <param name="priority">The message priority</param>
        /// <returns>
        /// Includes ...
        /// <para>> .ResponseData: 1 if the language has been set by the operator, 0 if it has not</para>
        /// </returns>
        public ResponseMessage<byte> ReadLanguageWasSelected(byte portNumber, bool virtualPort, MessagePriority priority)
        {
            // The language-selected flag is not available from the stored file, so reading it
            // throws.
            throw new NotSupportedException();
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
        public void ReadLanguageWasSelected(byte portNumber, bool virtualPort, object userToken,
            MessagePriority priority, Response<byte> callback)
        {
            // The asynchronous read of the flag throws too, and the callback is never called.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Writes whether or not a language has been selected. This method is synchronous
        /// </summary>
        /// <param name="portNumber">Drive port to write to (0 for MELVIZA20 adapters, 1+ for others)</param>
        /// <param name="virtualPort">True if writing to a virtual port</param>
        /// <param name="langWasSelected">If the language has been selected or not</param>
        /// <param name="priority">The message priority</param>
        /// <returns>
        /// Includes ...
        /// <para>> .ResponseData: The value read from the device after setting (should be the same as langWasSelected)</para>
        /// </returns>
        public ResponseMessage<byte> WriteLanguageWasSelected(byte portNumber, bool virtualPort,
            byte langWasSelected, MessagePriority priority)
        {
            // Writing the flag to a stored file is not possible here, so this throws.
            throw new NotSupportedException();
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
        public void WriteLanguageWasSelected(byte portNumber, bool virtualPort, byte langWasSelected,
            object userToken, MessagePriority priority, Response<byte> callback)
        {
            // The asynchronous write of the flag throws at once.
            throw new NotSupportedException();
        }
    }
}

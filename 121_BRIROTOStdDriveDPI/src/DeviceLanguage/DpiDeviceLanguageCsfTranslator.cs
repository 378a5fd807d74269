/*
 * Translator for the CSF data source, where the language cannot be read from the device.
 * ReadLanguage answers at once with NotInitialized, and every other read or write throws
 * NotSupportedException.
 */
using System;
using System.Collections.Generic;

using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI.BasicParameters;
using BRIROTO.StdDrive.DPI.Parameters;
using ElnoVan;


namespace BRIROTO.StdDrive.DPI.DeviceLanguage
{
    internal class DpiDeviceLanguageCsfTranslator : CsfTranslator, IDpiDeviceLanguageTranslator
    {
        protected override Translator CloneWithoutData()
        {
            return new DpiDeviceLanguageCsfTranslator();
        }

        public void ReadLanguage(byte portNumber, bool virtualPort, object userToken, MessagePriority priority, Response<StdDrvLanguage> callback)
        {
            // The response is stamped with the current UTC time and carries the caller's token so
            // the requester can match it.
            ResponseMessage<StdDrvLanguage> response = new ResponseMessage<StdDrvLanguage>(StdDrvLanguage.NotInitialized, DateTime.UtcNow);
            response.UserToken = userToken;
            // The callback is posted through ThreadInvoker instead of being called inline, so
            // callers see the same async pattern as real reads.
            ThreadInvoker.BeginInvoke(callback, response);
        }

        public void WriteLanguage(byte portNumber, bool virtualPort, StdDrvLanguage language, object userToken, MessagePriority priority, Response<StdDrvLanguage> callback)
        {
            // Writes and the other reads throw, so callers must not reach them through this
            // translator.
            throw new NotSupportedException();
        }

        public void ReadSupportedLanguages(byte portNumber, bool virtualPort, object userToken, MessagePriority priority, Response<List<StdDrvLanguage>> callback)
        {
            throw new NotSupportedException();
        }

        public void ReadLanguageWasSelected(byte portNumber, bool virtualPort, object userToken, MessagePriority priority, Response<byte> callback)
        {
            throw new NotSupportedException();
        }

        public void WriteLanguageWasSelected(byte portNumber, bool virtualPort, byte langWasSelected, object userToken, MessagePriority priority, Response<byte> callback)
        {
            throw new NotSupportedException();
        }
    }
}

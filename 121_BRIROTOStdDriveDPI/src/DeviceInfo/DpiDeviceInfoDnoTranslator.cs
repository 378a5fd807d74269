/*
 * Extends the DDB translator for DNO file connections so that user text comes from the parsed DNO
 * port's project data. Because the class lists IDpiDeviceInfoTranslator again, interface calls map
 * to the user-text members declared here, while every other query keeps the inherited behaviour.
 */
using System;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.DeviceInfo
{
    /// <summary>
    /// This is the device information translator for the DPI product family
    /// file connection type
    /// </summary>
    class DpiDeviceInfoDnoTranslator : DpiDeviceInfoDdbTranslator, IDpiDeviceInfoTranslator
    {
        /// <summary>
        /// Keeps clones of this type typed as DNO translators.
        /// </summary>
        protected override BRIROTO.DataModel.Translator CloneWithoutData()
        {
            return new DpiDeviceInfoDnoTranslator();
        }

        #region MethodsSupported

        public ResponseMessage<string> ReadUserText(byte portNumber, bool virtualPort, BRIROTO.BasicObjects.MessagePriority priority)
        {
            // Requires DdbFileConnection to implement IDnoFileConnection; otherwise the as-cast
            // gives null and this call throws NullReferenceException.
            ResponseMessage<IDnoPortInfo> parseResult = (DdbFileConnection as IDnoFileConnection).ParseDnoPort(portNumber);
            if (!parseResult.ResultInfo.IsSuccess)
            {
                return new ResponseMessage<string>(parseResult);
            }
            return new ResponseMessage<string>(parseResult.ResponseData.UserProjectData.UserDefinedText, DateTime.UtcNow);
        }

        /// <summary>
        /// Redeclared because the inherited callback overload binds to the base ReadUserText, which
        /// returns empty text.
        /// </summary>
        public void ReadUserText(byte portNumber, bool virtualPort, object userToken, BRIROTO.BasicObjects.MessagePriority priority, BRIROTO.BasicObjects.Response<string> callback)
        {
            ResponseMessage<string> result = ReadUserText(portNumber, virtualPort, priority);
            result.UserToken = userToken;
            ThreadInvoker.BeginInvoke(callback, result);
        }

        /// <summary>
        /// Delivers the DNO user text, together with the caller's token, through
        /// ThreadInvoker.BeginInvoke.
        /// </summary>
        public void ReadIntrntnlUserText(byte portNumber, bool virtualPort, object userToken, BRIROTO.BasicObjects.MessagePriority priority, BRIROTO.BasicObjects.Response<string> callback)
        {
            ResponseMessage<string> result = ReadUserText(portNumber, virtualPort, priority);
            result.UserToken = userToken;
            ThreadInvoker.BeginInvoke(callback, result);
        }


        #endregion MethodsSupported
    }
}

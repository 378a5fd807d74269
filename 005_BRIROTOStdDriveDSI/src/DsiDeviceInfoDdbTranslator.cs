/*
 * Answers device-information queries for a port from data parsed out of the DDB file connection,
 * not from a live device. Family text, configuration text, series number, support bits and
 * language each call ParseDdbPort and copy one field out of the parsed port info. When parsing
 * fails, the failed response is wrapped so its ResultInfo reaches the caller. Many other queries
 * answer with fixed values (zero, an empty string, English, an empty list) or with an error
 * result, without reading the DDB. Callback overloads pass their result to
 * ThreadInvoker.BeginInvoke with the caller's user token attached.
 */
using System;
using System.Collections.Generic;
using pair_uint = System.Collections.Generic.KeyValuePair<uint, string>;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.DataModel.UseFile;
using BRIROTO.StdDrive.DPI;
using ElnoVan;

namespace BRIROTO.StdDrive.DSI
{
    internal class DsiDeviceInfoDdbTranslator : DdbTranslator, IDsiDeviceInfoTranslator
    {
        #region Constructors and Destructors


        public DsiDeviceInfoDdbTranslator() { }

        #endregion

        #region Public Functions

        /// <summary>
        /// Returns a fresh instance with no data. This class declares no fields of its own, so
        /// there is nothing of its own to copy.
        /// </summary>
        protected override Translator CloneWithoutData()
        {
            return new DsiDeviceInfoDdbTranslator();
        }

        /// <summary>
        /// The checksum reads further down return 0 with success rather than a computed value,
        /// which matches this flag.
        /// </summary>
        public bool SupportsChecksum { get { return false; } }

        public ResponseMessage<string> ReadFamilyText(byte portNumber)
        {
            // The port is parsed again on every call. Nothing in this class caches the parsed info
            // between queries.
            var portInfoResponse = this.DdbFileConnection.ParseDdbPort(portNumber);
            if (!portInfoResponse.ResultInfo.IsSuccess)
                return new ResponseMessage<string>(portInfoResponse);
            return new ResponseMessage<string>(portInfoResponse.ResponseData.FamilyText, DateTime.UtcNow);
        }

        public ResponseMessage<string> ReadConfigurationText(byte portNumber)
        {
            var portInfoResponse = this.DdbFileConnection.ParseDdbPort(portNumber);
            if (!portInfoResponse.ResultInfo.IsSuccess)
                return new ResponseMessage<string>(portInfoResponse);
            return new ResponseMessage<string>(portInfoResponse.ResponseData.ConfigText, DateTime.UtcNow);
        }

        public ResponseMessage<byte> ReadSeriesNumber(byte portNumber)
        {
            var portInfoResponse = this.DdbFileConnection.ParseDdbPort(portNumber);
            if (!portInfoResponse.ResultInfo.IsSuccess)
                return new ResponseMessage<byte>(portInfoResponse);
            return new ResponseMessage<byte>(portInfoResponse.ResponseData.SeriesNumber, DateTime.UtcNow);
        }

        public ResponseMessage<DsiSupportBits> ReadSupportBits(byte portNumber, MessagePriority priority)
        {
            var portInfoResponse = this.DdbFileConnection.ParseDdbPort(portNumber);
            if (!portInfoResponse.ResultInfo.IsSuccess)
                return new ResponseMessage<DsiSupportBits>(portInfoResponse);
            // The synchronous path has no user token, so null is passed here. The callback
            // overload sets the token afterwards. The priority argument is not used.
            return InterpretSupportBits(portInfoResponse.ResponseData.SupportBits, null);



        }

        public void ReadSupportBits(byte portNumber, object userToken, MessagePriority priority, Response<DsiSupportBits> callback)
        {
            // The DDB read runs right here on the caller's thread. Only the delivery of the result
            // goes through ThreadInvoker.BeginInvoke.
            var result = ReadSupportBits(portNumber, priority);
            // The token must be set after the read, because InterpretSupportBits built the message
            // with a null token.
            result.UserToken = userToken;
            ThreadInvoker.BeginInvoke(callback, result);
        }

        /// <summary>
        /// Reports an error result without reading the DDB, for both the plain and the
        /// international status text.
        /// </summary>
        public void ReadStatusText(byte portNumber, object userToken, MessagePriority priority, Response<String> callback) { ThreadInvoker.BeginInvoke(callback, new ResponseMessage<String>(userToken, new ResultInfo(new ResultInfoErrorText()))); }

        public void ReadInternationalStatusText(byte portNumber, object userToken, MessagePriority priority, Response<string> callback)
        {
            ThreadInvoker.BeginInvoke(callback, new ResponseMessage<String>(userToken, new ResultInfo(new ResultInfoErrorText())));
        }
        /// <summary>
        /// Reports a password of 0 with success, without reading the DDB.
        /// </summary>
        public void ReadPassword(byte portNumber, object userToken, MessagePriority priority, Response<ushort> callback) { ThreadInvoker.BeginInvoke(callback, new ResponseMessage<ushort>(userToken, ResultInfo.GetSuccessResult(), 0, DateTime.UtcNow)); }

        public ResponseMessage ResetToDefaults(byte portNumber, MessagePriority priority)
        {
            // The synchronous reset resets nothing and returns an error result with no user token.
            return new ResponseMessage(null, new ResultInfo(new ResultInfoErrorText()), DateTime.UtcNow);
        }

        public void ResetToDefaults(byte portNumber, object userToken, MessagePriority priority, Response callback) { ThreadInvoker.BeginInvoke(callback, new ResponseMessage(userToken, new ResultInfo(new ResultInfoErrorText()), DateTime.UtcNow)); }

        public void ReadApplicationProgramName(byte portNumber, object userToken, MessagePriority priority, Response<string> callback)
        {
            // Program names come back as an empty string with success, for both the plain and the
            // international form.
            ThreadInvoker.BeginInvoke(callback, new ResponseMessage<string>(userToken, ResultInfo.GetSuccessResult(), String.Empty, DateTime.UtcNow));
        }

        public void ReadInternationalApplicationProgramName(byte portNumber, object userToken, MessagePriority priority, Response<string> callback)
        {
            ThreadInvoker.BeginInvoke(callback, new ResponseMessage<string>(userToken, ResultInfo.GetSuccessResult(), String.Empty, DateTime.UtcNow));
        }

        /// <summary>
        /// The build number and both checksum reads below report 0 with success.
        /// </summary>
        public void ReadFirmwareBuildNumber(byte portNumber, object userToken, MessagePriority priority, Response<ushort> callback) { ThreadInvoker.BeginInvoke(callback, new ResponseMessage<ushort>(userToken, ResultInfo.GetSuccessResult(), 0, DateTime.UtcNow)); }

        public void ReadProgramChecksum(byte portNumber, object userToken, MessagePriority priority, Response<ushort> callback) { ThreadInvoker.BeginInvoke(callback, new ResponseMessage<ushort>(userToken, ResultInfo.GetSuccessResult(), 0, DateTime.UtcNow)); }

        public void ReadNVSChecksum(byte portNumber, object userToken, MessagePriority priority, Response<ushort> callback) { ThreadInvoker.BeginInvoke(callback, new ResponseMessage<ushort>(userToken, ResultInfo.GetSuccessResult(), 0, DateTime.UtcNow)); }

        public void ReadNVSCRC(byte portNumber, object userToken, MessagePriority priority, Response<uint> callback)
        {
            // A default-constructed message that carries only the user token. Its result state is
            // whatever that constructor sets.
            var responses = new ResponseMessage<UInt32>() { UserToken = userToken };
            ThreadInvoker.BeginInvoke(callback, responses);
        }

        public void ReadLanguage(byte portNumber, object userToken, MessagePriority priority, Response<StdDrvLanguage> callback)
        {
            // Parsed synchronously, like the other DDB reads. The token is put on the parse
            // response so that the failure copy built from it keeps the token.
            var value = this.DdbFileConnection.ParseDdbPort(portNumber);
            value.UserToken = userToken;
            ResponseMessage<StdDrvLanguage> callbackResult;
            if (!value.ResultInfo.IsSuccess)
            {
                callbackResult = new ResponseMessage<StdDrvLanguage>(value);
            }
            else
            {
                callbackResult = new ResponseMessage<StdDrvLanguage>(userToken, ResultInfo.GetSuccessResult(),
                    value.ResponseData.Language, DateTime.UtcNow);
            }
            // Sets the token again for both branches, so the callback sees it whichever path was
            // taken.
            callbackResult.UserToken = userToken;
            ThreadInvoker.BeginInvoke(callback, callbackResult);
        }

        public ResponseMessage<StdDrvLanguage> WriteLanguage(StdDrvLanguage language, byte portNumber, MessagePriority priority)
        {
            // Nothing is written and the requested language is ignored. The result always reports
            // English.
            return new ResponseMessage<StdDrvLanguage>(StdDrvLanguage.English, DateTime.UtcNow);
        }

        public void WriteLanguage(StdDrvLanguage language, byte portNumber, object userToken, MessagePriority priority, Response<StdDrvLanguage> callback)
        {
            ThreadInvoker.BeginInvoke(callback, new ResponseMessage<StdDrvLanguage>(userToken, ResultInfo.GetSuccessResult(), StdDrvLanguage.English, DateTime.UtcNow));
        }

        public void ReadExtendedSupportBits(byte portNumber, object userToken, MessagePriority priority, Response<DsiExtendedSupportBits> callback)
        {
            // Reports no extended support bits (value 0) with success.
            ThreadInvoker.BeginInvoke(callback, new ResponseMessage<DsiExtendedSupportBits>(userToken, ResultInfo.GetSuccessResult(), 0, DateTime.UtcNow));
        }


        public void ReadSupportedLanguageList(byte portNumber, object userToken, MessagePriority priority, Response<List<StdDrvLanguage>> callback)
        {
            // An empty language list with success.
            var callbackResult = new ResponseMessage<List<StdDrvLanguage>>(new List<StdDrvLanguage>(), DateTime.UtcNow) { UserToken = userToken };
            ThreadInvoker.BeginInvoke(callback, callbackResult);
        }

        public ResultInfo TestConnection(byte portNumber)
        {
            // Reports success without parsing the port or touching the DDB.
            return ResultInfo.GetSuccessResult();
        }


        public void ReadAdcCfgSig(byte portNumber, object userToken, MessagePriority priority, Response<Guid> callback)
        {
            // A default message for the Guid signature that carries only the user token.
            var responses = new ResponseMessage<Guid> { UserToken = userToken };
            ThreadInvoker.BeginInvoke(callback, responses);
        }

        #endregion

        #region Utility Functions


        /// <summary>
        /// Maps five DPI product support flags onto DSI support bit values; any other DPI flags are
        /// dropped. Example: LcdControl plus LanguageSelect gives 256 | 1 = 257 (0x101). Adding
        /// PDOverride gives 0x181.
        /// </summary>
        private static ResponseMessage<DsiSupportBits> InterpretSupportBits(DpiProductSupportOptions dpiSupportBits, object userToken)
        {

            // Starts with no bits set, so a port with none of the five flags returns 0.
            DsiSupportBits dsiSupportBits = 0;
            if (EnumHelper.IsBitSetUInt64(dpiSupportBits, DpiProductSupportOptions.SupportsLcdControl))
            {
                // The OR is done on ushort and cast back. All the values used here (0x1, 0x2, 0x8,
                // 0x80, 0x100) fit in 16 bits.
                dsiSupportBits = (DsiSupportBits)((ushort)dsiSupportBits | 256);
            }
            if (EnumHelper.IsBitSetUInt64(dpiSupportBits, DpiProductSupportOptions.SupportsMotorMaterial))
            {
                dsiSupportBits = (DsiSupportBits)((ushort)dsiSupportBits | 0x2);
            }

            if (EnumHelper.IsBitSetUInt64(dpiSupportBits, DpiProductSupportOptions.SupportsLanguageSelect))
            {
                dsiSupportBits = (DsiSupportBits)((ushort)dsiSupportBits | 0x1);
            }
            if (EnumHelper.IsBitSetUInt64(dpiSupportBits, DpiProductSupportOptions.SupportsRegOption))
            {
                dsiSupportBits = (DsiSupportBits)((ushort)dsiSupportBits | 0x8);
            }
            if (EnumHelper.IsBitSetUInt64(dpiSupportBits, DpiProductSupportOptions.PDOverride))
            {
                dsiSupportBits = (DsiSupportBits)((ushort)dsiSupportBits | 0x80);
            }
            // The caller's token is used here; ReadSupportBits passes null.
            var result = new ResponseMessage<DsiSupportBits>(userToken, dsiSupportBits, DateTime.UtcNow);
            return result;
        }
        #endregion
    }
}

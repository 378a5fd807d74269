/*
 * Answers device-information queries for a DPI port from configuration data already parsed into
 * ConfigConnection, without talking to a live device. The synchronous text and number readers
 * fetch config instance 1 of the requested port through GetPortInstance. They return either that
 * lookup's failing ResultInfo or one header-block field stamped with the current UTC time. Virtual
 * comm adapter detection applies only to physical port 0 and scans every sub data store for a
 * header whose source is config instance 1 with VirtualData source type. Callback-style readers
 * hand their finished response to ThreadInvoker.BeginInvoke, while most other members throw
 * NotSupportedException.
 */
using System;
using System.Collections.Generic;
using BRIROTO.BasicObjects;
using BRIROTO.StdDrive.DPI.Config;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.DeviceInfo.DeviceInfo
{
    /// <summary>
    /// Gets its configuration access from DpiConfigTranslator and fulfils IDpiDeviceInfoTranslator.
    /// It declares no fields of its own, so every answer depends only on the arguments and on
    /// ConfigConnection.Data at call time.
    /// </summary>
    class DpiDeviceInfoDpiConfigTranslator : DpiConfigTranslator, IDpiDeviceInfoTranslator
    {
        #region Overrides
        /// <summary>
        /// Because the class holds no state, a fresh instance is a complete data-free clone.
        /// </summary>
        protected override DataModel.Translator CloneWithoutData()
        {
            return new DpiDeviceInfoDpiConfigTranslator();
        }
        #endregion //Overrides

        #region IDpiDeviceInfoTranslator Members

        /// <summary>
        /// Reads the family text from HeaderBlock2 of config instance 1 on the given port.
        /// </summary>
        public ResponseMessage<string> ReadFamilyText(byte portNumber, bool virtualPort)
        {
            // The third argument selects config instance 1; the same lookup is shared by
            // ReadSeriesNumber and ReadConfigurationText, so all three fail together when the port
            // instance cannot be found.
            ResponseMessage<DpiConfigParsedData> resMsg = ConfigConnection.Data.GetPortInstance(portNumber, virtualPort, 1);
            // ResponseData is only read after success is confirmed; on failure the lookup's
            // ResultInfo is passed on unchanged, so the caller sees the original error rather than
            // a new one.
            if (!resMsg.ResultInfo.IsSuccess) { return new ResponseMessage<string>(resMsg.ResultInfo); }
            return new ResponseMessage<string>(resMsg.ResponseData.HeaderBlock2.FamilyText, DateTime.UtcNow);
        }

        /// <summary>
        /// Throws at the call itself instead of reporting through the callback, so callers of this
        /// and the other throwing callback methods must catch NotSupportedException rather than
        /// wait for a response.
        /// </summary>
        public void ReadLanguage(byte portNumber, bool virtualPort, object userToken, MessagePriority priority,
            Response<StdDrvLanguage> callback)
        { throw new NotSupportedException(); }

        public void WriteLanguage(byte portNumber, bool virtualPort, StdDrvLanguage language, object userToken,
            MessagePriority priority, Response<StdDrvLanguage> callback)
        { throw new NotSupportedException(); }

        /// <summary>
        /// Same lookup as ReadFamilyText, but the value comes from HeaderBlock1 rather than
        /// HeaderBlock2.
        /// </summary>
        public ResponseMessage<byte> ReadSeriesNumber(byte portNumber, bool virtualPort)
        {
            ResponseMessage<DpiConfigParsedData> resMsg = ConfigConnection.Data.GetPortInstance(portNumber, virtualPort, 1);
            if (!resMsg.ResultInfo.IsSuccess) { return new ResponseMessage<byte>(resMsg.ResultInfo); }
            return new ResponseMessage<byte>(resMsg.ResponseData.HeaderBlock1.SeriesNumber, DateTime.UtcNow);
        }
        
        public void ReadNumberOfComponents(byte portNumber, bool virtualPort, object userToken, MessagePriority priority,
            Response<byte> callback)
        { throw new NotSupportedException(); }

        public void ReadUserText(byte portNumber, bool virtualPort, object userToken, MessagePriority priority,
            Response<string> callback)
        { throw new NotSupportedException(); }

        public void WriteUserText(byte portNumber, bool virtualPort, string userText, object userToken,
            MessagePriority priority, Response<string> callback)
        { throw new NotSupportedException(); }

        public void ReadStatusText(byte portNumber, bool virtualPort, object UserToken, MessagePriority priority,
            Response<string> callback)
        { throw new NotSupportedException(); }

        /// <summary>
        /// Returns HeaderBlock2.ConfigText of config instance 1, with the same failure pass-through
        /// as ReadFamilyText.
        /// </summary>
        public ResponseMessage<string> ReadConfigurationText(byte portNumber, bool virtualPort)
        {
            ResponseMessage<DpiConfigParsedData> resMsg = ConfigConnection.Data.GetPortInstance(portNumber, virtualPort, 1);
            if (!resMsg.ResultInfo.IsSuccess) { return new ResponseMessage<string>(resMsg.ResultInfo); }
            return new ResponseMessage<string>(resMsg.ResponseData.HeaderBlock2.ConfigText, DateTime.UtcNow);
        }

        public void ReadNvsChecksum(byte portNumber, bool virtualPort, object userToken, MessagePriority priority,
            Response<ushort> callback)
        { throw new NotSupportedException(); }

        /// <summary>
        /// Although this reader is synchronous, it throws as well, so no class revision is
        /// available through this translator.
        /// </summary>
        public ResponseMessage<ushort> ReadClassRevision(byte portNumber, bool virtualPort)
        { throw new NotSupportedException(); }

        /// <summary>
        /// Reports through the callback whether port 0 belongs to a virtual comm adapter. The
        /// response starts as a success carrying 0, meaning no options, and is only replaced when a
        /// matching config store is found. For example, physical port 0 with a matching store
        /// yields ExtendedProductOptions, while port 3 or any virtual port yields 0.
        /// </summary>
        public void ReadSupportBits(byte portNumber, bool virtualPort, object userToken, MessagePriority priority,
            Response<DpiProductSupportOptions> callback)
        {
            //Bit 4 of the Support bits has been reassinged - bit 4 is 0 if the device is a virtual comm adapter, 
            //otherwise it is 1.. Extened Support Bits redefines this more comprehensively, so we'll keep this silly code here.
            ResponseMessage<DpiProductSupportOptions> resMsg = 
                new ResponseMessage<DpiProductSupportOptions>(userToken, ResultInfo.GetSuccessResult(),
                0, DateTime.UtcNow);
            // The try/finally makes sure the callback is queued once on every path: the early
            // return, the match return and the fall-through. If the scan throws, the callback
            // still receives whatever resMsg held at that point before the exception propagates.
            try
            {
                //If this is not the port 0, physical communications instance, we cannot be a virtual comm adapter..
                if (portNumber != 0 || virtualPort) { return; }

                //If we are on the right port instance, we will already have our data.
                foreach (DpiConfigParsedData data in ConfigConnection.Data.SubDataStores)
                {
                    // A store qualifies only when both conditions hold. The loop stops at the
                    // first match, so further matching stores change nothing.
                    if (data.HeaderBlock2.SourceConfigInstance == 1 &&
                        data.HeaderBlock2.SourceType == DpiConfigSourceType.VirtualData)
                    {
                        // Replacing resMsg here is what the finally block sends, since it reads
                        // the variable only after the return.
                        resMsg = new ResponseMessage<DpiProductSupportOptions>(userToken, ResultInfo.GetSuccessResult(),
                            DpiProductSupportOptions.ExtendedProductOptions, DateTime.UtcNow);
                        return;
                    }
                }
                //If we didn't find the verions/family config, we are not a DPI VCA..
                //resMsg is already the default..
            }
            finally 
            {
                // The callback receives resMsg as its single argument, with the caller's userToken
                // already set in the constructor.
                ThreadInvoker.BeginInvoke(callback, new object[] { resMsg });
            }
        }

        public void ReadSupportedLanguages(byte portNumber, bool virtualPort, object userToken, MessagePriority priority,
            Response<List<StdDrvLanguage>> callback)
        { throw new NotSupportedException(); }
        
        public void ReadDateOfManufacture(byte portNumber, bool virtualPort, object userToken, MessagePriority priority,
            Response<DateTime> callback)
        { throw new NotSupportedException(); }

        public void ReadSerialNumber(byte portNumber, bool virtualPort, object userToken, MessagePriority priority,
            Response<uint> callback)
        { throw new NotSupportedException(); }

        public void ReadLangWasSelected(byte portNumber, bool virtualPort, object userToken, MessagePriority priority,
            Response<byte> callback)
        { throw new NotSupportedException(); }

        public void WriteLangWasSelected(byte portNumber, bool virtualPort, byte langWasSelected, object userToken, 
            MessagePriority priority, Response<byte> callback)
        { throw new NotSupportedException(); }

        public void ReadLgcStsRedef(byte portNumber, bool virtualPort, object userToken, MessagePriority priority,
            Response<DpiCmnLgcStsBit2_3Redef> callback)
        { throw new NotSupportedException(); }

        public void ReadTechSupport1(byte portNumber, bool virtualPort, object userToken, MessagePriority priority, 
            Response<string> callback)
        { throw new NotSupportedException(); }

        public void WriteTechSupport1(byte portNumber, bool virtualPort, string supportText, object userToken, 
            MessagePriority priority, Response<string> callback)
        { throw new NotSupportedException(); }

        public void ReadTechSupport2(byte portNumber, bool virtualPort, object userToken, MessagePriority priority, 
            Response<string> callback)
        { throw new NotSupportedException(); }

        public void WriteTechSupport2(byte portNumber, bool virtualPort, string supportText, object userToken, 
            MessagePriority priority, Response<string> callback)
        { throw new NotSupportedException(); }

        public ResponseMessage<List<byte>> ReadFamilyCodeList(byte portNumber, bool virtualPort)
        { throw new NotSupportedException(); }

        /// <summary>
        /// Synchronous twin of the detection in ReadSupportBits. It answers VirtualAccess_Router
        /// instead of ExtendedProductOptions and None instead of 0, and it never fails. For
        /// example, port 0 with virtualPort true returns None before any store is examined.
        /// </summary>
        public ResponseMessage<DpiProductExtendedSupportOptions> ReadExtendedSupportBits(byte portNumber, bool virtualPort)
        {
            //If this is not the port 0, physical communications instance, we cannot be a virtual comm adapter
            if (portNumber != 0 || virtualPort)
            { return new ResponseMessage<DpiProductExtendedSupportOptions>(DpiProductExtendedSupportOptions.None, DateTime.UtcNow); }
            //If we are on the right port instance, we will already have our data.
            foreach (DpiConfigParsedData data in ConfigConnection.Data.SubDataStores)
            {
                // This predicate matches the one in ReadSupportBits; if one changes, the other
                // must change too or the two readers will disagree about the same port.
                if (data.HeaderBlock2.SourceConfigInstance == 1 &&
                    data.HeaderBlock2.SourceType == DpiConfigSourceType.VirtualData)
                {
                    // The first matching store decides the answer, and the remaining stores are
                    // not examined.
                    return new ResponseMessage<DpiProductExtendedSupportOptions>(DpiProductExtendedSupportOptions.VirtualAccess_Router, DateTime.UtcNow);
                }
            }
            //If we didn't find the verions/family config, we are not a DPI VCA..
            return new ResponseMessage<DpiProductExtendedSupportOptions>(DpiProductExtendedSupportOptions.None, DateTime.UtcNow);
        }

        /// <summary>
        /// Callback form of ReadExtendedSupportBits. It reuses the synchronous result, so both
        /// forms always agree, and it ignores priority.
        /// </summary>
        public void ReadExtendedSupportBits(byte portNumber, bool virtualPort, object userToken, MessagePriority priority,
            Response<DpiProductExtendedSupportOptions> clientCallback)
        { 
            ResponseMessage<DpiProductExtendedSupportOptions> resMsg = ReadExtendedSupportBits(portNumber, virtualPort);
            // The synchronous overload builds its message without a user token, so the token is
            // attached here before the callback sees it.
            resMsg.UserToken = userToken;
            // Unlike ReadSupportBits there is no finally, so an exception from the synchronous
            // call propagates and the callback is never queued.
            ThreadInvoker.BeginInvoke(clientCallback, new object[] { resMsg });
        }

        public void ReadIntrntnlStatusText(byte portNumber, bool virtualPort, object UserToken, MessagePriority priority,
            Response<string> callback)
        { throw new NotSupportedException(); }

        public void ReadIntrntnlUserText(byte portNumber, bool virtualPort, object userToken, MessagePriority priority,
            Response<string> callback)
        { throw new NotSupportedException(); }

        public void WriteIntrntnlUserText(byte portNumber, bool virtualPort, string userText, object userToken, 
            MessagePriority priority, Response<string> callback)
        { throw new NotSupportedException(); }
        
        /// <summary>
        /// Returns a successful, empty list for any port, so callers see no virtual ports instead
        /// of an exception.
        /// </summary>
        public ResponseMessage<List<byte>> ReadSupportedVirtualPorts(byte portNumber, bool virtualPort)
        { return new ResponseMessage<List<byte>>(new List<byte>(), DateTime.UtcNow); }

        public void ReadNvsCrc(byte portNumber, bool virtualPort, object userToken, MessagePriority priority, 
            Response<uint> callback)
        { throw new NotSupportedException(); }

        public ResponseMessage<ushort> ReadSiLgcCmdParIndex(byte portNumber, bool virtualPort)
        { throw new NotSupportedException(); }

        public ResponseMessage<ushort> ReadSiLgcStsParIndex(byte portNumber, bool virtualPort)
        { throw new NotSupportedException(); }

        public void ReadAdcCfgSig(byte portNumber, bool virtualPort, object userToken, MessagePriority priority, Response<Guid> callback)
        { throw new NotSupportedException(); }

        public void WriteAdcCfgSig(byte portNumber, bool virtualPort, Guid guid, object userToken , MessagePriority priority, 
            Response<Guid> callback)
        { throw new NotSupportedException(); }

        /// <summary>
        /// Reports driver code 0 as a success for every port and ignores both arguments.
        /// </summary>
        public ResponseMessage<ushort> ReadSiDriverCode(byte portNumber, bool virtualPort)
        {
            return new ResponseMessage<ushort>(0, DateTime.UtcNow);
        }

        public ResponseMessage<string> ReadCustomizationText(byte portNumber, bool virtualPort)
        { throw new NotSupportedException(); }

        public ResponseMessage<string> ReadIntrntnlCustomizationText(byte portNumber, bool virtualPort)
        { throw new NotSupportedException(); }
        
        public void ReadComponentName(byte portNumber, bool virtualPort, ushort componentInstance, object userToken,
            MessagePriority priority, Response<string> callback)
        { throw new NotSupportedException();}

        public void ReadComponentRevision(byte portNumber, bool virtualPort, ushort componentInstance, object UserToken, 
            MessagePriority priority, Response<Version> callback)
        { throw new NotSupportedException();}

        public void ReadComponentChangeNum(byte portNumber, bool virtualPort, ushort componentInstance, object userToken, 
            MessagePriority priority, Response<byte> callback) 
        { throw new NotSupportedException();}

        /// <summary>
        /// Reads the first flash object instance.
        /// </summary>
        /// <param name="portNumber">The COMM port number.</param>
        /// <param name="virtualPort">if set to <c>true</c> [virtual port].</param>
        /// <param name="componentInstance">The component instance.</param>
        /// <param name="priority">The priority.</param>
        public ResponseMessage<ushort> ReadFirstFlashObjectInstance(byte portNumber, bool virtualPort, ushort componentInstance, MessagePriority priority) {
            // Throws for every argument combination, so there is no flash object information
            // available from this translator.
            throw new NotSupportedException();
        }

        public void ReadNumberOfFlashObjects(byte portNumber, bool virtualPort, ushort componentInstance, 
            object userToken, MessagePriority priority, Response<byte> callback)
        { throw new NotSupportedException();}

        public void ReadComponentSerialNumber(byte portNumber, bool virtualPort, ushort componentInstance, object userToken, 
            MessagePriority priority, Response<uint> callback) 
        { throw new NotSupportedException();}

        public void ReadIntrntnlComponentName(byte portNumber, bool virtualPort, ushort componentInstance, 
            object userToken, MessagePriority priority, Response<string> callback)
        { throw new NotSupportedException();}

        public ResponseMessage<ushort> ReadFlashClassRev(byte portNumber, bool virtualPort)
        { throw new NotSupportedException();}

        public void ReadFlashName(byte portNumber, bool virtualPort, ushort flashInstance, object userToken, 
            MessagePriority priority, Response<string> callback)
        { throw new NotSupportedException();}

        public void ReadFlashRevision(byte portNumber, bool virtualPort, ushort flashInstance, object userToken, 
            MessagePriority priority, Response<Version> callback)
        { throw new NotSupportedException();}

        public void ReadFlashChecksum(byte portNumber, bool virtualPort, ushort flashInstance, object userToken, 
            MessagePriority priority, Response<ushort> callback)
        { throw new NotSupportedException();}

        /// <summary>
        /// Reads the flash build number.
        /// </summary>
        /// <param name="portNumber">The COMM port number.</param>
        /// <param name="virtualPort">if set to <c>true</c> [virtual port].</param>
        /// <param name="flashInstance">The flash instance.</param>
        /// <param name="priority">The priority.</param>
        public ResponseMessage<ushort> ReadFlashBuildNum(byte portNumber, bool virtualPort, ushort flashInstance, MessagePriority priority)
        {
            // Throws for every argument combination, like ReadFirstFlashObjectInstance.
            throw new NotSupportedException();
        }

        public void ReadIntrntnlFlashName(byte portNumber, bool virtualPort, ushort flashInstance, object userToken, 
            MessagePriority priority, Response<string> callback)
        { throw new NotSupportedException();}

        #endregion

        #region IConfigTranslator Members

        /// <summary>
        /// Reports success without consulting ConfigConnection, so a missing port instance only
        /// shows up later as a failed ResultInfo from readers such as ReadFamilyText.
        /// </summary>
        public ResultInfo TestConnection(byte portNumber, bool virtualPort)
        { return ResultInfo.GetSuccessResult(); }

        #endregion
    }
}

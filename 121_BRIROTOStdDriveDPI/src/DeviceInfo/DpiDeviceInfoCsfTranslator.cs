/*
 * Answers device-information queries for a drive port from the parsed port data that
 * CsfFileConnection.ParseCsfPort returns, not from messages sent to a device. Family text,
 * configuration text and series number come from the parsed header blocks. User text comes from a
 * config data entry found by class and attribute number. Several queries return fixed values, and
 * most others throw NotSupportedException. Each callback overload builds a ResponseMessage, sets
 * the user token and hands it to ThreadInvoker.BeginInvoke. The class holds no fields, none of the
 * shown methods read virtualPort or priority, and each method that reads port data calls
 * ParseCsfPort itself.
 */
namespace BRIROTO.StdDrive.DPI.DeviceInfo
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using BRIROTO.BasicObjects;
    using BRIROTO.Comm.Message;
    using BRIROTO.DataModel;
    using BRIROTO.DataModel.AddIns;
    using BRIROTO.DataModel.UseComm;
    using BRIROTO.GUI.Utilities;
    using BRIROTO.StdDrive.DPI.Config;
    using BRIROTO.StdDrive.DPI.DeviceInformation;
    using BRIROTO.StdDrive.DPI.DeviceInformation.DecodingObjects;
    using ElnoVan;

    /// <summary>
    /// Implements IDpiDeviceInfoTranslator on top of CsfTranslator, so callers can use it in place
    /// of a translator that talks to a live device.
    /// </summary>
    class DpiDeviceInfoCsfTranslator : CsfTranslator, IDpiDeviceInfoTranslator
    {
        #region Protected Members

        /// <summary>
        /// The class has no fields, so a new empty instance is a complete clone; nothing needs
        /// copying or resetting.
        /// </summary>
        protected override BRIROTO.DataModel.Translator CloneWithoutData()
        {
            return new DpiDeviceInfoCsfTranslator( );
        }

        #endregion

        #region IDpiDeviceInfoTranslator Members

        public ResponseMessage<string> ReadFamilyText(byte portNumber, bool virtualPort)
        {
            // The port is parsed on every call. When parsing succeeds, ResponseData.ParsedData
            // exposes the two header blocks read below.
            ResponseMessage<ICsfPortInfo> portInfo = CsfFileConnection.ParseCsfPort(portNumber);

            if( portInfo.ResultInfo.IsSuccess )
            {
                // The family text is taken as-is from the second header block, with the current
                // UTC time as the response timestamp.
                return new ResponseMessage<string>(portInfo.ResponseData.ParsedData.HeaderBlock2.FamilyText, DateTime.UtcNow);
            }

            // On failure the port response itself goes to the ResponseMessage constructor in place
            // of a value, so no header field is touched.
            return new ResponseMessage<string>(portInfo);
        }

        public ResponseMessage<StdDrvLanguage> ReadLanguage(byte portNumber, bool virtualPort, MessagePriority priority)
        {
            // The port is not read here. Every call yields the same value, 0xFF cast to
            // StdDrvLanguage, whatever port is passed.
            return new ResponseMessage<StdDrvLanguage>((StdDrvLanguage)0xFF, DateTime.UtcNow);
        }


        /// <remarks>
        /// If you do not have a userToken, send null.
        /// </remarks>
        public void ReadLanguage(byte portNumber, bool virtualPort, Object userToken, MessagePriority priority, Response<StdDrvLanguage> callback)
        {
            // The synchronous overload builds the result first, then the token is attached, and
            // only then is the callback queued through ThreadInvoker. This order means the
            // callback always sees the token.
            ResponseMessage<StdDrvLanguage> response = ReadLanguage(portNumber, virtualPort, priority);
            response.UserToken = userToken;
            ThreadInvoker.BeginInvoke(callback, response);
        }

        public ResponseMessage<byte> ReadSeriesNumber(byte portNumber, bool virtualPort)
        {
            ResponseMessage<ICsfPortInfo> portInfo = CsfFileConnection.ParseCsfPort(portNumber);

            if( portInfo.ResultInfo.IsSuccess )
            {
                // The series number is the byte stored in the first header block, unlike family
                // and configuration text, which come from the second.
                return new ResponseMessage<byte>(portInfo.ResponseData.ParsedData.HeaderBlock1.SeriesNumber, DateTime.UtcNow);
            }

            return new ResponseMessage<byte>(portInfo);
        }

        public void ReadNumberOfComponents(byte portNumber, bool virtualPort, Object userToken, MessagePriority priority, Response<byte> callback)
        {
            // The exception is thrown on the calling thread, so the callback is never invoked;
            // callers must catch it rather than wait for a response.
            throw new NotSupportedException();
        }

        public void ReadUserText(byte portNumber, bool virtualPort, Object userToken, MessagePriority priority, Response<string> callback)
        {
            // User text is not in the header blocks, so this method must go further into the
            // port's config data.
            ResponseMessage<ICsfPortInfo> portInfo = CsfFileConnection.ParseCsfPort(portNumber);

            // If the port cannot be parsed, the callback still receives an empty string with a
            // timestamp rather than the parse failure, and userToken is not attached to it.
            if (!portInfo.ResultInfo.IsSuccess)
            {
                ThreadInvoker.BeginInvoke(callback, new ResponseMessage<string>(string.Empty, DateTime.UtcNow));
                return;
            }

            // Config data blocks are parsed only here, after the port itself parsed. The loop
            // below reads ConfigData only once this step has reported success; otherwise its
            // ResultInfo goes to the callback, again without the user token.
            ResultInfo result = portInfo.ResponseData.ParsedData.TryParseConfigDataBlocks();

            if (!result.IsSuccess)
            {
                ThreadInvoker.BeginInvoke(callback, new ResponseMessage<string>(result));
                return;
            }

            // This empty-string response is the default. If no config piece matches class 0x01 and
            // attribute 0x05, the callback receives it unchanged.
            ResponseMessage<string> responseString = new ResponseMessage<string>(string.Empty, DateTime.UtcNow);

            // Search the config data for the User Text

            foreach (DpiConfigDataPiece dataPiece in portInfo.ResponseData.ParsedData.ConfigData)
            {
                // The loop has no break, so if more than one piece matches, the last match decides
                // the text. For example, two matching pieces A then B yield B's text.
                DpiConfigId objectId = dataPiece.Location;

                // Only a piece whose location has class number 0x01 and attribute number 0x05 is
                // treated as the user text.
                if (objectId.ClassNumber == 0x01)
                {
                    if (dataPiece.Location.AttributeNumber == 0x05)
                    {
                        // The piece's data collection is copied into an array sized to its Count,
                        // because the length check and GetString below need a byte array.
                        byte[] data = new byte[dataPiece.Data.Count];

                        dataPiece.Data.CopyTo(data, 0);

                        // The user text must be exactly 16 bytes. For example, a 15-byte piece
                        // fails with DpiResultInfo(0xE1) and a 17-byte piece fails with
                        // DpiResultInfo(0x09). Either way the bytes are appended to the error's
                        // log info and the method returns at once, so later pieces are not
                        // examined.
                        if (data.Length < 16)
                        {
                            ResponseMessage<string> decodeFailedResponse = new ResponseMessage<string>(new DpiResultInfo(0xE1));

                            decodeFailedResponse.ResultInfo.ErrorMessage.AppendLogInfo("Decoding Standard user text has < 16 bytes: " + data.ToByteString());
                            ThreadInvoker.BeginInvoke(callback, decodeFailedResponse);
                            return;
                        }
                        else if(data.Length > 16)
                        {
                            ResponseMessage<string> decodeFailedResponse = new ResponseMessage<string>(new DpiResultInfo(0x09));

                            // Unlike the short case, ToByteString is called here with the argument
                            // 25.
                            decodeFailedResponse.ResultInfo.ErrorMessage.AppendLogInfo("Decoding Standard user text has > 16 bytes: " + data.ToByteString(25));
                            ThreadInvoker.BeginInvoke(callback, decodeFailedResponse);
                            return;
                        }

                        // The user text uses special characters as defined by the
                        // "Western Europe" character set.

                        responseString = new ResponseMessage<string>(OtherEncoding.WestEurope.GetString(data, 0, 16), DateTime.MinValue);
                    }
                }
            }

            // The token is attached only on this final path, whether the text was decoded or the
            // empty default is kept. A decoded text carries DateTime.MinValue as its timestamp,
            // while the default carries the current UTC time.
            responseString.UserToken = userToken;
            ThreadInvoker.BeginInvoke(callback, responseString);
        }

        public void WriteUserText(byte portNumber, bool virtualPort, string userText, Object userToken, MessagePriority priority, Response<string> callback)
        {
            // Writing user text is not offered. The throw happens on the calling thread and no
            // callback is queued.
            throw new NotSupportedException();
        }

        public void ReadStatusText(byte portNumber, bool virtualPort, Object UserToken, MessagePriority priority, Response<string> callback)
        {
            throw new NotSupportedException();
        }


        public ResponseMessage<string> ReadConfigurationText(byte portNumber, bool virtualPort)
        {
            ResponseMessage<ICsfPortInfo> portInfo = CsfFileConnection.ParseCsfPort(portNumber);

            if( portInfo.ResultInfo.IsSuccess )
            {
                // The configuration text comes from the second header block, read the same way as
                // the family text.
                return new ResponseMessage<string>(portInfo.ResponseData.ParsedData.HeaderBlock2.ConfigText, DateTime.UtcNow);
            }

            return new ResponseMessage<string>(portInfo);
        }


        /// <summary>
        /// If you do not have a userToken, send null.
        /// </summary>
        public void ReadNvsChecksum(byte portNumber, bool virtualPort, Object userToken, MessagePriority priority, Response<UInt16> callback)
        {
            // The port is not read; the checksum is always reported as 0, with the caller's token
            // attached before the callback is queued.
            ResponseMessage<UInt16> response = new ResponseMessage<UInt16>(0, DateTime.UtcNow);

            response.UserToken = userToken;
            ThreadInvoker.BeginInvoke(callback, response);
        }

        private void ReadNvsChecksum(ResponseMessage<UInt16> response)
        {
        }

        public ResponseMessage<UInt16> ReadClassRevision(byte portNumber, bool virtualPort)
        {
            // The class revision is a fixed 2 for every port, with no parsing.
            return new ResponseMessage<UInt16>(2, DateTime.UtcNow);
        }

        public void ReadSupportBits(byte portNumber, bool virtualPort, Object userToken, MessagePriority priority, Response<DpiProductSupportOptions> callback)
        {
            throw new NotSupportedException();
        }

        public void ReadSupportedLanguages(byte portNumber, bool virtualPort, Object userToken, MessagePriority priority, Response<List<StdDrvLanguage>> callback)
        {
            throw new NotSupportedException();
        }

        public void ReadDateOfManufacture(byte portNumber, bool virtualPort, Object userToken, MessagePriority priority, Response<DateTime> callback)
        {
            throw new NotSupportedException();
        }

        public ResponseMessage<UInt32> ReadSerialNumber(byte portNumber, bool virtualPort, MessagePriority priority)
        {
            // No serial number is read from the port data; the value is always 0.
            ResponseMessage<UInt32> serialNumber=new ResponseMessage<uint>(0, DateTime.UtcNow);
            return serialNumber;
            
        }
        public void ReadSerialNumber(byte portNumber, bool virtualPort, Object userToken, MessagePriority priority, Response<UInt32> callback)
        {
            // Same wrapper pattern as the other callback overloads: build the synchronous result,
            // attach the token, then queue the callback.
            ResponseMessage<UInt32> response = ReadSerialNumber(portNumber, virtualPort, priority);
            response.UserToken = userToken;
            ThreadInvoker.BeginInvoke(callback, response);
        }

        public void WriteLangWasSelected(byte portNumber, bool virtualPort, byte langWasSelected, object userToken, MessagePriority priority, Response<Byte> callback)
        {
            throw new NotSupportedException();
        }
        public void ReadLgcStsRedef(byte portNumber, bool virtualPort, object userToken, MessagePriority priority, Response<DpiCmnLgcStsBit2_3Redef> callback)
        {
            throw new NotSupportedException();
        }
        public void ReadTechSupport1(byte portNumber, bool virtualPort, object userToken, MessagePriority priority, Response<string> callback)
        {
            throw new NotSupportedException();
        }
        public void WriteTechSupport1(byte portNumber, bool virtualPort, string supportText, object userToken, MessagePriority priority, Response<string> callback)
        {
            throw new NotSupportedException();
        }
        public void ReadTechSupport2(byte portNumber, bool virtualPort, object userToken, MessagePriority priority, Response<string> callback)
        {
            throw new NotSupportedException();
        }
        public void WriteTechSupport2(byte portNumber, bool virtualPort, string supportText, object userToken, MessagePriority priority, Response<string> callback)
        {
            throw new NotSupportedException();
        }    
        public ResponseMessage<List<byte>> ReadFamilyCodeList(byte portNumber, bool virtualPort)
        {
            throw new NotSupportedException();
        }

        public ResponseMessage<DpiProductExtendedSupportOptions> ReadExtendedSupportBits(byte portNumber, bool virtualPort)
        {
            throw new NotSupportedException();
        }
        public void ReadExtendedSupportBits(byte portNumber, bool virtualPort, object userToken, MessagePriority priority, Response<DpiProductExtendedSupportOptions> clientCallback)
        {
            // The synchronous overload throws NotSupportedException, so this call throws on the
            // calling thread before the token is set, and the callback never runs.
            ResponseMessage<DpiProductExtendedSupportOptions> response = ReadExtendedSupportBits(portNumber, virtualPort);
            response.UserToken = userToken;
            ThreadInvoker.BeginInvoke(clientCallback, response);
        }
        public void ReadIntrntnlStatusText(byte portNumber, bool virtualPort, object UserToken, MessagePriority priority, Response<string> callback)
        {
            throw new NotSupportedException();
        }
        public void ReadIntrntnlUserText(byte portNumber, bool virtualPort, object userToken, MessagePriority priority, Response<string> callback)
        {
            // Always an empty string. The token goes in through the constructor overload instead
            // of being assigned afterwards, and the port is not read.
            ResponseMessage<string> response = new ResponseMessage<string>(userToken, string.Empty, DateTime.UtcNow);
            ThreadInvoker.BeginInvoke(callback, response);
        }

        public void WriteIntrntnlUserText(byte portNumber, bool virtualPort, string userText, object userToken, MessagePriority priority, Response<string> callback)
        {
            throw new NotSupportedException();
        }

        public ResponseMessage<List<byte>> ReadSupportedVirtualPorts(byte portNumber, bool virtualPort)
        {
            throw new NotSupportedException();
        }

        public ResponseMessage<UInt32> ReadNvsCrc(byte portNumber, bool virtualPort, MessagePriority priority)
        {
            // The CRC is not computed from the port data; every call returns 0.
            return new ResponseMessage<uint>(0, DateTime.UtcNow);
        }
        public void ReadNvsCrc(byte portNumber, bool virtualPort, Object userToken, MessagePriority priority, Response<UInt32> callback)
        {
            // MessagePriority.Low is passed in place of the caller's priority, and the synchronous
            // overload ignores it either way.
            ResponseMessage<UInt32> response = ReadNvsCrc(portNumber, virtualPort, MessagePriority.Low);
            response.UserToken = userToken;
            ThreadInvoker.BeginInvoke(callback, response);            
        }
        public ResponseMessage<ushort> ReadSiLgcCmdParIndex(byte portNumber, bool virtualPort)
        {
            // Both logic parameter indexes are reported as 0 for every port.
            return new ResponseMessage<ushort>(0, DateTime.UtcNow); 
        }
        public ResponseMessage<ushort> ReadSiLgcStsParIndex(byte portNumber, bool virtualPort)
        {
            return new ResponseMessage<ushort>(0, DateTime.UtcNow);
        }
        public void ReadAdcCfgSig(byte portNumber, bool virtualPort, object userToken, MessagePriority priority, Response<Guid> callback)
        {
            throw new NotSupportedException();
        }
        public void WriteAdcCfgSig(byte portNumber, bool virtualPort, Guid guid, object userToken, MessagePriority priority, Response<Guid> callback)
        {
            throw new NotSupportedException();
        }
        public ResponseMessage<ushort> ReadSiDriverCode(byte portNumber, bool virtualPort)
        {
            // Unlike the fixed-value reads above, the driver code is not given a default, so
            // callers get an exception instead of a value.
            throw new NotSupportedException();
        }


        public ResponseMessage<string> ReadCustomizationText(byte portNumber, bool virtualPort)
        {
            throw new NotSupportedException();
        }
        public ResponseMessage<string> ReadIntrntnlCustomizationText(byte portNumber, bool virtualPort)
        {
            throw new NotSupportedException();
        }
        public void ReadComponentName(byte portNumber, bool virtualPort, UInt16 componentInstance, Object userToken, MessagePriority priority, Response<string> callback)
        {
            // None of the per-component reads, whether they take a callback or not, are supported;
            // each throws before any callback can be queued.
            throw new NotSupportedException();
        }

        public void ReadComponentRevision(byte portNumber, bool virtualPort, UInt16 componentInstance, Object UserToken, MessagePriority priority, Response<Version> callback)
        {
            throw new NotSupportedException();
        }

        public void ReadComponentChangeNum(byte portNumber, bool virtualPort, UInt16 componentInstance, Object userToken, MessagePriority priority, Response<byte> callback)
        {
            throw new NotSupportedException();
        }

        public ResponseMessage<ushort> ReadFirstFlashObjectInstance(byte portNumber, bool virtualPort, ushort componentInstance, MessagePriority priority)
        {
            throw new NotSupportedException();
        }

        public void ReadNumberOfFlashObjects(byte portNumber, bool virtualPort, UInt16 componentInstance, Object userToken, MessagePriority priority, Response<byte> callback)
        {
            throw new NotSupportedException();
        }

        public void ReadComponentSerialNumber(byte portNumber, bool virtualPort, UInt16 componentInstance, object userToken, MessagePriority priority, Response<UInt32> callback)
        {
            throw new NotSupportedException();
        }

        public void ReadIntrntnlComponentName(byte portNumber, bool virtualPort, UInt16 componentInstance, Object userToken, MessagePriority priority, Response<string> callback)
        {
            throw new NotSupportedException();
        }

        public ResponseMessage<UInt16> ReadFlashClassRev(byte portNumber, bool virtualPort)
        {
            // The flash object queries below all throw, including those taking a flash instance,
            // so no flash data is ever taken from the port.
            throw new NotSupportedException();
        }

        public void ReadFlashName(byte portNumber, bool virtualPort, UInt16 flashInstance, Object userToken, MessagePriority priority, Response<string> callback)
        {
            throw new NotSupportedException();
        }

        public void ReadFlashRevision(byte portNumber, bool virtualPort, UInt16 flashInstance, Object userToken, MessagePriority priority, Response<Version> callback)
        {
            throw new NotSupportedException();
        }

        public void ReadFlashChecksum(byte portNumber, bool virtualPort, UInt16 flashInstance, Object userToken, MessagePriority priority, Response<UInt16> callback)
        {
            throw new NotSupportedException();
        }

        public ResponseMessage<UInt16> ReadFlashBuildNum(byte portNumber, bool virtualPort, UInt16 flashInstance, MessagePriority priority)
        {
            throw new NotSupportedException();
        }

        public void ReadIntrntnlFlashName(byte portNumber, bool virtualPort, UInt16 flashInstance, Object userToken, MessagePriority priority, Response<string> callback)
        {
            throw new NotSupportedException();
        }

        public void ReadLangWasSelected(byte portNumber, bool virtualPort, object userToken, MessagePriority priority, Response<byte> callback)
        {
            // Reading the language-selected flag throws, just as writing it does above.
            throw new NotSupportedException();
        }

        public ResultInfo TestConnection(byte portNumber, bool virtualPort)
        {
            // The port data is not parsed, so success is returned even for a port that
            // ParseCsfPort would reject; a failure only shows up on a later read.
            return ResultInfo.GetSuccessResult();
        }
        #endregion
    }
}

/*
 * Answers device-information queries for a port from parsed DDB file data, not from a live device.
 * Each supported read parses the port, either through DdbFileConnection.ParseDdbPort or through
 * the inherited ParseDdbPort overload that also takes virtualPort. When parsing fails, the read
 * returns that failure as a typed response; otherwise it copies one field of the port info into a
 * ResponseMessage stamped with DateTime.UtcNow. Each callback overload for a supported query runs
 * its synchronous counterpart, attaches the caller's user token and hands the result to
 * ThreadInvoker.BeginInvoke. Queries with no file source return constants or empty text, and the
 * rest throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.DeviceInfo
{
    /// <summary>
    /// This is the device information translator for the DPI product family
    /// file connection type
    /// </summary>
    class DpiDeviceInfoDdbTranslator : DdbTranslator, IDpiDeviceInfoTranslator
    {
        /// <summary>
        /// Returns a new, empty instance of this exact type; the DNO subclass overrides it so that
        /// cloning a DNO translator yields a DNO translator again.
        /// </summary>
        protected override BRIROTO.DataModel.Translator CloneWithoutData()
        {
            return new DpiDeviceInfoDdbTranslator();
        }

        /// <summary>
        /// Uses the connection's one-argument ParseDdbPort, so virtualPort has no effect on which
        /// data is read; series number, configuration text, family code list, extended support bits
        /// and customization text follow the same pattern.
        /// </summary>
        public ResponseMessage<string> ReadFamilyText(byte portNumber, bool virtualPort)
        {
            ResponseMessage<IDdbPortInfo> parseResult = DdbFileConnection.ParseDdbPort(portNumber);
            if (!parseResult.ResultInfo.IsSuccess)
            {
                // On a failed parse, the failed response is handed to the typed constructor, so
                // the caller gets the parse's result info instead of an exception, and no field of
                // ResponseData is touched.
                return new ResponseMessage<string>(parseResult);
            }
            // Success responses in this class are stamped with DateTime.UtcNow at the moment of
            // the read, not with any time taken from the file.
            return new ResponseMessage<string>(parseResult.ResponseData.FamilyText, DateTime.UtcNow);
        }

        public ResponseMessage<byte> ReadSeriesNumber(byte portNumber, bool virtualPort)
        {
            ResponseMessage<IDdbPortInfo> parseResult = DdbFileConnection.ParseDdbPort(portNumber);
            if (!parseResult.ResultInfo.IsSuccess)
            {
                return new ResponseMessage<byte>(parseResult);
            }
            return new ResponseMessage<byte>(parseResult.ResponseData.SeriesNumber, DateTime.UtcNow);
        }


        /// <summary>
        /// The component count has no source in the file data, so both overloads throw
        /// NotSupportedException; code calling through IDpiDeviceInfoTranslator must be ready to
        /// catch it.
        /// </summary>
        public ResponseMessage<byte> ReadNumberOfComponents(byte portNumber, bool virtualPort, BRIROTO.BasicObjects.MessagePriority priority)
        {
            throw new NotSupportedException();
        }

        public void ReadNumberOfComponents(byte portNumber, bool virtualPort, object userToken, BRIROTO.BasicObjects.MessagePriority priority, BRIROTO.BasicObjects.Response<byte> callback)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Succeeds for every port without parsing, so it cannot fail even for a port the file does
        /// not describe; DpiDeviceInfoDnoTranslator supplies a version that reads real text.
        /// </summary>
        public ResponseMessage<string> ReadUserText(byte portNumber, bool virtualPort, BRIROTO.BasicObjects.MessagePriority priority)
        {
            // no user text here
            return new ResponseMessage<string>(string.Empty, DateTime.UtcNow);
        }

        /// <summary>
        /// ReadUserText is not virtual, so this call binds at compile time to the method in this
        /// class and returns empty text even when the object is a DNO translator.
        /// </summary>
        public void ReadUserText(byte portNumber, bool virtualPort, object userToken, BRIROTO.BasicObjects.MessagePriority priority, BRIROTO.BasicObjects.Response<string> callback)
        {
            // no user text here
            ResponseMessage<string> result = ReadUserText(portNumber, virtualPort, priority);
            // The token is set after the synchronous read and before dispatch, so the callback
            // receives the same token the caller passed in.
            result.UserToken = userToken;
            ThreadInvoker.BeginInvoke(callback, result);
        }

        /// <summary>
        /// User text cannot be written to the file source, so both write overloads throw
        /// NotSupportedException.
        /// </summary>
        public ResponseMessage<string> WriteUserText(byte portNumber, bool virtualPort, string userText, BRIROTO.BasicObjects.MessagePriority priority)
        {
            throw new NotSupportedException();
        }

        public void WriteUserText(byte portNumber, bool virtualPort, string userText, object userToken, BRIROTO.BasicObjects.MessagePriority priority, BRIROTO.BasicObjects.Response<string> callback)
        {
            throw new NotSupportedException();
        }


        /// <summary>
        /// Status text has no file source; both overloads throw NotSupportedException.
        /// </summary>
        public ResponseMessage<string> ReadStatusText(byte portNumber, bool virtualPort, BRIROTO.BasicObjects.MessagePriority priority)
        {
            throw new NotSupportedException();
        }

        public void ReadStatusText(byte portNumber, bool virtualPort, object UserToken, BRIROTO.BasicObjects.MessagePriority priority, BRIROTO.BasicObjects.Response<string> callback)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns the ConfigText field of the parsed port; this is the same parse-then-copy
        /// pattern as ReadFamilyText.
        /// </summary>
        public ResponseMessage<string> ReadConfigurationText(byte portNumber, bool virtualPort)
        {
            ResponseMessage<IDdbPortInfo> parseResult = DdbFileConnection.ParseDdbPort(portNumber);
            if (!parseResult.ResultInfo.IsSuccess)
            {
                return new ResponseMessage<string>(parseResult);
            }
            return new ResponseMessage<string>(parseResult.ResponseData.ConfigText, DateTime.UtcNow);
        }

        /// <summary>
        /// Returns 0 with a success result for every port and never parses, so a caller cannot tell
        /// this value from a real checksum of 0.
        /// </summary>
        public ResponseMessage<ushort> ReadNvsChecksum(byte portNumber, bool virtualPort, BRIROTO.BasicObjects.MessagePriority priority)
        {
            // no nvs here
            return new ResponseMessage<ushort>(0, DateTime.UtcNow);
        }

        public void ReadNvsChecksum(byte portNumber, bool virtualPort, object userToken, BRIROTO.BasicObjects.MessagePriority priority, BRIROTO.BasicObjects.Response<ushort> callback)
        {
            // Passes MessagePriority.Low instead of the caller's priority; the synchronous
            // overload ignores priority, so the result is unchanged.
            ResponseMessage<ushort> result = ReadNvsChecksum(portNumber, virtualPort, MessagePriority.Low);
            result.UserToken = userToken;
            ThreadInvoker.BeginInvoke(callback, result);
        }

        /// <summary>
        /// Needs no parse, so it also succeeds for ports absent from the file.
        /// </summary>
        public ResponseMessage<ushort> ReadClassRevision(byte portNumber, bool virtualPort)
        {
            // device info class revision is 2
            return new ResponseMessage<ushort>(2, DateTime.UtcNow);
        }
        /// <summary>
        /// Starts from the parsed SupportBits and, only for a virtual port, adds GroupObj when the
        /// port has group file data. For example, with SupportBits = X and a virtual port whose
        /// group data lists 3 files, the result is X | GroupObj; the same data on a physical port
        /// yields X.
        /// </summary>
        public ResponseMessage<DpiProductSupportOptions> ReadSupportBits(byte portNumber, bool virtualPort, MessagePriority priority)
        {
            bool virtualFilePresent;
            // parse the DDB file for port information
            ResponseMessage<IDdbPortInfo> parseResult = ParseDdbPort(portNumber, virtualPort, out virtualFilePresent);
            if (!parseResult.ResultInfo.IsSuccess)
            {
                return new ResponseMessage<DpiProductSupportOptions>(parseResult);
            }
            ResponseMessage<DpiProductSupportOptions> supportOptions = new ResponseMessage<DpiProductSupportOptions>(parseResult.ResponseData.SupportBits, DateTime.UtcNow);

            if (virtualPort)
            {
                // The null check comes first, so a port without group element data simply keeps
                // its plain support bits instead of throwing.
                if ((parseResult.ResponseData.VirtualFileGroupElementData != null) &&
                    (parseResult.ResponseData.VirtualFileGroupElementData.nNumberOfFiles > 0))
                {
                    supportOptions.ResponseData |= DpiProductSupportOptions.GroupObj;
                }
            }
            return supportOptions;
        }

        /// <summary>
        /// Repeats the synchronous logic inline instead of calling ReadSupportBits, so a change to
        /// the GroupObj rule has to be made in both overloads.
        /// </summary>
        public void ReadSupportBits(byte portNumber, bool virtualPort, object userToken, BRIROTO.BasicObjects.MessagePriority priority, BRIROTO.BasicObjects.Response<DpiProductSupportOptions> callback)
        {
            bool virtualFilePresent;
            // parse the DDB file for port information
            ResponseMessage<IDdbPortInfo> parseResult = ParseDdbPort(portNumber, virtualPort, out virtualFilePresent);
            ResponseMessage<DpiProductSupportOptions> dpiProductSupportOptions;
            if (!parseResult.ResultInfo.IsSuccess)
            {
                dpiProductSupportOptions = new ResponseMessage<DpiProductSupportOptions>(parseResult);
            }
            else
            {
                dpiProductSupportOptions = new ResponseMessage<DpiProductSupportOptions>(parseResult.ResponseData.SupportBits, DateTime.UtcNow);

                if (virtualPort)
                {
                    if ((parseResult.ResponseData.VirtualFileGroupElementData != null) &&
                        (parseResult.ResponseData.VirtualFileGroupElementData.nNumberOfFiles > 0))
                    {
                        dpiProductSupportOptions.ResponseData |= DpiProductSupportOptions.GroupObj;
                    }
                }
            }
            // The token is set on both the failure and the success response, so the callback
            // always receives it.
            dpiProductSupportOptions.UserToken = userToken;
            ThreadInvoker.BeginInvoke(callback, dpiProductSupportOptions);
        }

        /// <summary>
        /// Decodes the packed lDateOfManufacture value into a DateTime after a successful parse of
        /// the port.
        /// </summary>
        public ResponseMessage<DateTime> ReadDateOfManufacture(byte portNumber, bool virtualPort, BRIROTO.BasicObjects.MessagePriority priority)
        {
            bool virtualFilePresent;
            // parse the DDB file for port information
            ResponseMessage<IDdbPortInfo> parseResult = ParseDdbPort(portNumber, virtualPort, out virtualFilePresent);
            if (!parseResult.ResultInfo.IsSuccess)
            {
                return new ResponseMessage<DateTime>(parseResult);
            }
            int dateOfManufacture = parseResult.ResponseData.MfgData.lDateOfManufacture;
            // The year is the low 16 bits, the month is bits 16–23 and the day is bits 24 and up.
            // For example, 0x0C0607DF gives year 0x07DF = 2015, month 0x06 = 6 and day 0x0C = 12.
            // A field of zero or out of range makes the DateTime constructor throw
            // ArgumentOutOfRangeException instead of returning a failure response.
            DateTime UtcDateTime = new DateTime((short)dateOfManufacture, (byte)(dateOfManufacture >> 16), (dateOfManufacture >> 24));
            return new ResponseMessage<DateTime>(UtcDateTime, DateTime.UtcNow);
        }

        /// <summary>
        /// Exceptions from the date decode occur in the synchronous call, before any dispatch, so
        /// they reach the caller of this overload rather than the callback.
        /// </summary>
        public void ReadDateOfManufacture(byte portNumber, bool virtualPort, object userToken, BRIROTO.BasicObjects.MessagePriority priority, BRIROTO.BasicObjects.Response<DateTime> callback)
        {
            ResponseMessage<DateTime> result = ReadDateOfManufacture(portNumber, virtualPort, priority);
            result.UserToken = userToken;
            ThreadInvoker.BeginInvoke(callback, result);
        }

        /// <summary>
        /// Returns the manufacturing serial number of the parsed port.
        /// </summary>
        public ResponseMessage<uint> ReadSerialNumber(byte portNumber, bool virtualPort, BRIROTO.BasicObjects.MessagePriority priority)
        {
            bool virtualFilePresent;
            // parse the DDB file for port information
            ResponseMessage<IDdbPortInfo> parseResult = ParseDdbPort(portNumber, virtualPort, out virtualFilePresent);
            if (!parseResult.ResultInfo.IsSuccess)
            {
                return new ResponseMessage<uint>(parseResult);
            }
            // The cast to uint keeps the bits of lSerialNumber as they are, so a value stored as
            // negative comes back as a large unsigned number.
            return new ResponseMessage<uint>((uint)parseResult.ResponseData.MfgData.lSerialNumber, DateTime.UtcNow);
        }

        public void ReadSerialNumber(byte portNumber, bool virtualPort, object userToken, BRIROTO.BasicObjects.MessagePriority priority, BRIROTO.BasicObjects.Response<uint> callback)
        {
            ResponseMessage<uint> result = ReadSerialNumber(portNumber, virtualPort, priority);
            result.UserToken = userToken;
            ThreadInvoker.BeginInvoke(callback, result);
        }

        /// <summary>
        /// The logic-status redefinition has no file source; both overloads throw
        /// NotSupportedException.
        /// </summary>
        public ResponseMessage<DpiCmnLgcStsBit2_3Redef> ReadLgcStsRedef(byte portNumber, bool virtualPort, BRIROTO.BasicObjects.MessagePriority priority)
        {
            throw new NotSupportedException();
        }

        public void ReadLgcStsRedef(byte portNumber, bool virtualPort, object userToken, BRIROTO.BasicObjects.MessagePriority priority, BRIROTO.BasicObjects.Response<DpiCmnLgcStsBit2_3Redef> callback)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Reading or writing either tech support text always throws NotSupportedException, in both
        /// the synchronous and the callback forms.
        /// </summary>
        public ResponseMessage<string> ReadTechSupport1(byte portNumber, bool virtualPort, BRIROTO.BasicObjects.MessagePriority priority)
        {
            throw new NotSupportedException();
        }

        public void ReadTechSupport1(byte portNumber, bool virtualPort, object userToken, BRIROTO.BasicObjects.MessagePriority priority, BRIROTO.BasicObjects.Response<string> callback)
        {
            throw new NotSupportedException();
        }
        
        public ResponseMessage<string> WriteTechSupport1(byte portNumber, bool virtualPort, string supportText, BRIROTO.BasicObjects.MessagePriority priority)
        {
            throw new NotSupportedException();
        }

        public void WriteTechSupport1(byte portNumber, bool virtualPort, string supportText, object userToken, BRIROTO.BasicObjects.MessagePriority priority, BRIROTO.BasicObjects.Response<string> callback)
        {
            throw new NotSupportedException();
        }

        public ResponseMessage<string> ReadTechSupport2(byte portNumber, bool virtualPort, BRIROTO.BasicObjects.MessagePriority priority)
        {
            throw new NotSupportedException();
        }

        public void ReadTechSupport2(byte portNumber, bool virtualPort, object userToken, BRIROTO.BasicObjects.MessagePriority priority, BRIROTO.BasicObjects.Response<string> callback)
        {
            throw new NotSupportedException();
        }

        public ResponseMessage<string> WriteTechSupport2(byte portNumber, bool virtualPort, string supportText, BRIROTO.BasicObjects.MessagePriority priority)
        {
            throw new NotSupportedException();
        }

        public void WriteTechSupport2(byte portNumber, bool virtualPort, string supportText, object userToken, BRIROTO.BasicObjects.MessagePriority priority, BRIROTO.BasicObjects.Response<string> callback)
        {
            throw new NotSupportedException();
        }


        /// <summary>
        /// Returns the product code list from the parsed port's ProductCodeListData; virtualPort is
        /// ignored.
        /// </summary>
        public ResponseMessage<List<byte>> ReadFamilyCodeList(byte portNumber, bool virtualPort)
        {
            ResponseMessage<IDdbPortInfo> parseResult = DdbFileConnection.ParseDdbPort(portNumber);
            if (!parseResult.ResultInfo.IsSuccess)
            {
                return new ResponseMessage<List<byte>>(parseResult);
            }
            return new ResponseMessage<List<byte>>(parseResult.ResponseData.ProductCodeListData.ProductCodeList, DateTime.UtcNow);
        }

        /// <summary>
        /// Extended support bits come straight from the parsed port, with no adjustment for virtual
        /// ports, unlike ReadSupportBits.
        /// </summary>
        public ResponseMessage<DpiProductExtendedSupportOptions> ReadExtendedSupportBits(byte portNumber, bool virtualPort)
        {
            ResponseMessage<IDdbPortInfo> parseResult = DdbFileConnection.ParseDdbPort(portNumber);
            if (!parseResult.ResultInfo.IsSuccess)
            {
                return new ResponseMessage<DpiProductExtendedSupportOptions>(parseResult);
            }
            return new ResponseMessage<DpiProductExtendedSupportOptions>(parseResult.ResponseData.ExtendedSupportBits, DateTime.UtcNow);
        }

        public void ReadExtendedSupportBits(byte portNumber, bool virtualPort, object userToken, BRIROTO.BasicObjects.MessagePriority priority, BRIROTO.BasicObjects.Response<DpiProductExtendedSupportOptions> clientCallback)
        {
            // The priority argument is not passed on, because the synchronous overload takes none.
            ResponseMessage<DpiProductExtendedSupportOptions> result = ReadExtendedSupportBits(portNumber, virtualPort);
            result.UserToken = userToken;
            ThreadInvoker.BeginInvoke(clientCallback, result);
        }

        /// <summary>
        /// International status text has no file source; both overloads throw
        /// NotSupportedException.
        /// </summary>
        public ResponseMessage<string> ReadIntrntnlStatusText(byte portNumber, bool virtualPort, BRIROTO.BasicObjects.MessagePriority priority)
        {
            throw new NotSupportedException();
        }

        public void ReadIntrntnlStatusText(byte portNumber, bool virtualPort, object UserToken, BRIROTO.BasicObjects.MessagePriority priority, BRIROTO.BasicObjects.Response<string> callback)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Like ReadUserText, this succeeds with empty text for every port without parsing.
        /// </summary>
        public ResponseMessage<string> ReadIntrntnlUserText(byte portNumber, bool virtualPort, BRIROTO.BasicObjects.MessagePriority priority)
        {
            // no user text here
            return new ResponseMessage<string>(string.Empty, DateTime.UtcNow);
        }

        public void ReadIntrntnlUserText(byte portNumber, bool virtualPort, object userToken, BRIROTO.BasicObjects.MessagePriority priority, BRIROTO.BasicObjects.Response<string> callback)
        {
            // no user text here
            ResponseMessage<string> result = ReadUserText(portNumber, virtualPort, priority);
            result.UserToken = userToken;
            ThreadInvoker.BeginInvoke(callback, result);
        }

        /// <summary>
        /// International user text cannot be written; both overloads throw NotSupportedException.
        /// </summary>
        public ResponseMessage<string> WriteIntrntnlUserText(byte portNumber, bool virtualPort, string userText, BRIROTO.BasicObjects.MessagePriority priority)
        {
            throw new NotSupportedException();
        }

        public void WriteIntrntnlUserText(byte portNumber, bool virtualPort, string userText, object userToken, BRIROTO.BasicObjects.MessagePriority priority, BRIROTO.BasicObjects.Response<string> callback)
        {
            throw new NotSupportedException();
        }


        /// <summary>
        /// Lists the keys of the port's compatible-driver collection as port numbers, in the order
        /// the Keys collection yields them.
        /// </summary>
        public ResponseMessage<List<byte>> ReadSupportedVirtualPorts(byte portNumber, bool virtualPort)
        {
            bool virtualFilePresent;
            // parse the DDB file for port information
            ResponseMessage<IDdbPortInfo> parseResult = ParseDdbPort(portNumber, virtualPort, out virtualFilePresent);
            if (!parseResult.ResultInfo.IsSuccess)
            {
                // This failure path passes only ResultInfo, not the whole parse response, to the
                // typed constructor.
                return new ResponseMessage<List<byte>>(parseResult.ResultInfo);
            }

            List<byte> supportedVirtualPorts = new List<byte>();
            foreach (int port in parseResult.ResponseData.CompatibleDriversData.compatibleDrivers.Keys)
            {
                // The cast keeps only the low byte of each key, so in the default unchecked
                // context a key of 257 would be listed as 1.
                supportedVirtualPorts.Add((byte)port);
            }
            return new ResponseMessage<List<byte>>(supportedVirtualPorts, DateTime.UtcNow);
        }

        /// <summary>
        /// Like ReadNvsChecksum, this returns 0 with success for every port and never parses.
        /// </summary>
        public ResponseMessage<uint> ReadNvsCrc(byte portNumber, bool virtualPort, BRIROTO.BasicObjects.MessagePriority priority)
        {
            // no nvs here
            return new ResponseMessage<uint>(0, DateTime.UtcNow);
        }

        public void ReadNvsCrc(byte portNumber, bool virtualPort, object userToken, BRIROTO.BasicObjects.MessagePriority priority, BRIROTO.BasicObjects.Response<uint> callback)
        {
            // Passes MessagePriority.Low regardless of the argument, which makes no difference
            // because the synchronous overload ignores priority.
            ResponseMessage<uint> result = ReadNvsCrc(portNumber, virtualPort, MessagePriority.Low);
            result.UserToken = userToken;
            ThreadInvoker.BeginInvoke(callback, result);
        }

        /// <summary>
        /// Returns 0 with a success result for every port; the logic-status index below does the
        /// same.
        /// </summary>
        public ResponseMessage<ushort> ReadSiLgcCmdParIndex(byte portNumber, bool virtualPort)
        {
            // not needed
            return new ResponseMessage<ushort>(0, DateTime.UtcNow);
        }

        public ResponseMessage<ushort> ReadSiLgcStsParIndex(byte portNumber, bool virtualPort)
        {
            // not needed
            return new ResponseMessage<ushort>(0, DateTime.UtcNow);
        }



        /// <summary>
        /// The ADC configuration signature can neither be read nor written; all four overloads
        /// throw NotSupportedException.
        /// </summary>
        public ResponseMessage<Guid> ReadAdcCfgSig(byte portNumber, bool virtualPort, BRIROTO.BasicObjects.MessagePriority priority)
        {
            throw new NotSupportedException();
        }

        public void ReadAdcCfgSig(byte portNumber, bool virtualPort, object userToken, BRIROTO.BasicObjects.MessagePriority priority, BRIROTO.BasicObjects.Response<Guid> callback)
        {
            throw new NotSupportedException();
        }

        public ResponseMessage<Guid> WriteAdcCfgSig(byte portNumber, bool virtualPort, Guid guid, BRIROTO.BasicObjects.MessagePriority priority)
        {
            throw new NotSupportedException();
        }

        public void WriteAdcCfgSig(byte portNumber, bool virtualPort, Guid guid, object userToken, BRIROTO.BasicObjects.MessagePriority priority, BRIROTO.BasicObjects.Response<Guid> callback)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Reads SI_DriverCode through the virtualPort-aware parse and returns it as a ushort, so
        /// the cast keeps only its low 16 bits if the stored value is wider.
        /// </summary>
        public ResponseMessage<ushort> ReadSiDriverCode(byte portNumber, bool virtualPort)
        {
            bool virtualFilePresent;
            // parse the DDB file for port information
            ResponseMessage<IDdbPortInfo> parseResult = ParseDdbPort(portNumber, virtualPort, out virtualFilePresent);
            if (!parseResult.ResultInfo.IsSuccess)
            {
                // Like ReadSupportedVirtualPorts, only ResultInfo is carried into the failure
                // response.
                return new ResponseMessage<ushort>(parseResult.ResultInfo);
            }
            return new ResponseMessage<ushort>((ushort)parseResult.ResponseData.SI_DriverCode, DateTime.UtcNow);
        }
        /// <summary>
        /// Returns the CustomizationText field of the parsed port; virtualPort does not affect the
        /// lookup.
        /// </summary>
        public ResponseMessage<string> ReadCustomizationText(byte portNumber, bool virtualPort)
        {
            ResponseMessage<IDdbPortInfo> parseResult = DdbFileConnection.ParseDdbPort(portNumber);
            if (!parseResult.ResultInfo.IsSuccess)
            {
                return new ResponseMessage<string>(parseResult);
            }
            return new ResponseMessage<string>(parseResult.ResponseData.CustomizationText, DateTime.UtcNow);
        }

        public ResponseMessage<string> ReadIntrntnlCustomizationText(byte portNumber, bool virtualPort)
        {
            // Delegates to ReadCustomizationText, so the international and plain customization
            // texts are always identical here.
            return ReadCustomizationText(portNumber, virtualPort);
        }

        /// <summary>
        /// Per-component queries (name, revision, change number, flash object range, serial number
        /// and international name) all throw NotSupportedException for every component instance.
        /// </summary>
        public ResponseMessage<string> ReadComponentName(byte portNumber, bool virtualPort, ushort componentInstance, BRIROTO.BasicObjects.MessagePriority priority)
        {
            throw new NotSupportedException();
        }

        public void ReadComponentName(byte portNumber, bool virtualPort, ushort componentInstance, object userToken, BRIROTO.BasicObjects.MessagePriority priority, BRIROTO.BasicObjects.Response<string> callback)
        {
            throw new NotSupportedException();
        }

        public ResponseMessage<Version> ReadComponentRevision(byte portNumber, bool virtualPort, ushort componentInstance, BRIROTO.BasicObjects.MessagePriority priority)
        {
            throw new NotSupportedException();
        }

        public void ReadComponentRevision(byte portNumber, bool virtualPort, ushort componentInstance, object UserToken, BRIROTO.BasicObjects.MessagePriority priority, BRIROTO.BasicObjects.Response<Version> callback)
        {
            throw new NotSupportedException();
        }

        public ResponseMessage<byte> ReadComponentChangeNum(byte portNumber, bool virtualPort, ushort componentInstance, BRIROTO.BasicObjects.MessagePriority priority)
        {
            throw new NotSupportedException();
        }

        public void ReadComponentChangeNum(byte portNumber, bool virtualPort, ushort componentInstance, object userToken, BRIROTO.BasicObjects.MessagePriority priority, BRIROTO.BasicObjects.Response<byte> callback)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The flash object range of a component is not available from the file data, so both this
        /// and ReadNumberOfFlashObjects throw NotSupportedException.
        /// </summary>
        public ResponseMessage<ushort> ReadFirstFlashObjectInstance(byte portNumber, bool virtualPort, ushort componentInstance, BRIROTO.BasicObjects.MessagePriority priority)
        {
            throw new NotSupportedException();
        }

        public void ReadFirstFlashObjectInstance(byte portNumber, bool virtualPort, ushort componentInstance, object userToken, BRIROTO.BasicObjects.MessagePriority priority, BRIROTO.BasicObjects.Response<ushort> callback)
        {
            throw new NotSupportedException();
        }

        public ResponseMessage<byte> ReadNumberOfFlashObjects(byte portNumber, bool virtualPort, ushort componentInstance, BRIROTO.BasicObjects.MessagePriority priority)
        {
            throw new NotSupportedException();
        }

        public void ReadNumberOfFlashObjects(byte portNumber, bool virtualPort, ushort componentInstance, object userToken, BRIROTO.BasicObjects.MessagePriority priority, BRIROTO.BasicObjects.Response<byte> callback)
        {
            throw new NotSupportedException();
        }

        public ResponseMessage<uint> ReadComponentSerialNumber(byte portNumber, bool virtualPort, ushort componentInstance, BRIROTO.BasicObjects.MessagePriority priority)
        {
            throw new NotSupportedException();
        }

        public void ReadComponentSerialNumber(byte portNumber, bool virtualPort, ushort componentInstance, object userToken, BRIROTO.BasicObjects.MessagePriority priority, BRIROTO.BasicObjects.Response<uint> callback)
        {
            throw new NotSupportedException();
        }

        public ResponseMessage<string> ReadIntrntnlComponentName(byte portNumber, bool virtualPort, ushort componentInstance, BRIROTO.BasicObjects.MessagePriority priority)
        {
            throw new NotSupportedException();
        }

        public void ReadIntrntnlComponentName(byte portNumber, bool virtualPort, ushort componentInstance, object userToken, BRIROTO.BasicObjects.MessagePriority priority, BRIROTO.BasicObjects.Response<string> callback)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Flash queries throw NotSupportedException for every flash instance; this one and
        /// ReadFlashBuildNum have only a synchronous overload here.
        /// </summary>
        public ResponseMessage<ushort> ReadFlashClassRev(byte portNumber, bool virtualPort)
        {
            throw new NotSupportedException();
        }

        public ResponseMessage<string> ReadFlashName(byte portNumber, bool virtualPort, ushort flashInstance, BRIROTO.BasicObjects.MessagePriority priority)
        {
            throw new NotSupportedException();
        }

        public void ReadFlashName(byte portNumber, bool virtualPort, ushort flashInstance, object userToken, BRIROTO.BasicObjects.MessagePriority priority, BRIROTO.BasicObjects.Response<string> callback)
        {
            throw new NotSupportedException();
        }

        public ResponseMessage<Version> ReadFlashRevision(byte portNumber, bool virtualPort, ushort flashInstance, BRIROTO.BasicObjects.MessagePriority priority)
        {
            throw new NotSupportedException();
        }

        public void ReadFlashRevision(byte portNumber, bool virtualPort, ushort flashInstance, object userToken, BRIROTO.BasicObjects.MessagePriority priority, BRIROTO.BasicObjects.Response<Version> callback)
        {
            throw new NotSupportedException();
        }

        public ResponseMessage<ushort> ReadFlashChecksum(byte portNumber, bool virtualPort, ushort flashInstance, BRIROTO.BasicObjects.MessagePriority priority)
        {
            throw new NotSupportedException();
        }

        public void ReadFlashChecksum(byte portNumber, bool virtualPort, ushort flashInstance, object userToken, BRIROTO.BasicObjects.MessagePriority priority, BRIROTO.BasicObjects.Response<ushort> callback)
        {
            throw new NotSupportedException();
        }

        public ResponseMessage<ushort> ReadFlashBuildNum(byte portNumber, bool virtualPort, ushort flashInstance, BRIROTO.BasicObjects.MessagePriority priority)
        {
            throw new NotSupportedException();
        }

        public ResponseMessage<string> ReadIntrntnlFlashName(byte portNumber, bool virtualPort, ushort flashInstance, BRIROTO.BasicObjects.MessagePriority priority)
        {
            throw new NotSupportedException();
        }

        public void ReadIntrntnlFlashName(byte portNumber, bool virtualPort, ushort flashInstance, object userToken, BRIROTO.BasicObjects.MessagePriority priority, BRIROTO.BasicObjects.Response<string> callback)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns success without parsing or opening anything, so this does not confirm that the
        /// port exists in the file.
        /// </summary>
        public ResultInfo TestConnection(byte portNumber, bool virtualPort)
        {
            //nothing to test
            return ResultInfo.GetSuccessResult();
        }
    }
}

/*
 * Answers DPI diagnostic-item requests from the port information returned by ParseDdbPort rather
 * than by sending messages to a device. Each synchronous read first parses the port, then applies
 * the real/virtual object rules in IsVirtualSettingOkForDevice, then looks the requested instance
 * up in the port's diagnostic parameter table and converts the stored SParameter into the response
 * type. Every asynchronous overload runs its synchronous twin on the calling thread, stamps the
 * user token on the result and posts it to the callback through ThreadInvoker.BeginInvoke. Enum
 * offset reads and value writes always answer "not supported", and each international variant
 * delegates to its plain counterpart.
 */
using Microsoft.Deployment.Compression;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.DataModel.AddIns;
using BRIROTO.StdDrive.DPI.BasicParameters;
using ElnoVan;
using System;
using System.Collections.Generic;
using System.IO;

namespace BRIROTO.StdDrive.DPI.Diagnostics
{
    /// <summary>
    /// Diagnostics translator that reads only from the parsed DDB port data; the class itself
    /// declares no fields, so all state comes from the port information that ParseDdbPort returns
    /// for each call.
    /// </summary>
    class DpiDiagnosticsDdbTranslator : DdbTranslator, IDpiDiagnosticsTranslator, IDpiBasicParameterTranslator
    {
        /// <summary>
        /// The class holds no fields of its own, so a fresh empty instance is all a data-free clone
        /// needs.
        /// </summary>
        protected override Translator CloneWithoutData()
        {
            DpiDiagnosticsDdbTranslator retVal = new DpiDiagnosticsDdbTranslator();

            return retVal;
        }

        /// <summary>
        /// Verifies that the selected port and product support the diagnostics (Real/Virtual) object and diagnostic obj port
        /// </summary>
        /// <param name="info">Complete information about the DO port</param>
        /// <param name="bVirtualPort">True if a virtual object is being accessed</param>
        /// <returns>True if they are consistent</returns>
        private bool IsVirtualSettingOkForDevice(IDdbPortInfo info, bool bVirtualPort)
        {
            // If both objects are supported
            if (EnumHelper.IsBitSetUInt64(info.SchemaLevelData.ExtendedSupportBits, DpiProductExtendedSupportOptions.RealObjects) &&
                EnumHelper.IsBitSetUInt64(info.SchemaLevelData.ExtendedSupportBits, DpiProductExtendedSupportOptions.VirtualObjects))
            {
                // If the diagnostic port is supported
                if (EnumHelper.IsBitSetUInt64(info.SchemaLevelData.ProductSupportBits, DpiProductSupportOptions.DiagnosticObj))
                {
                    // Check that the correct port is selected
                    if (bVirtualPort)
                    {
                        // Both object kinds are supported and a diagnostic object port exists, so
                        // the virtual port is refused; the real port falls through to true.
                        return false;
                    }
                }
                // Otherwise only the virtual port may be used
                else
                {
                    // Without diagnostic object support only the virtual port is accepted; for
                    // example, bVirtualPort false with both object bits set returns false.
                    if (!bVirtualPort)
                    {
                        return false;
                    }
                }
            }

            // Products lacking either the real or the virtual support bit skip every check, so any
            // port choice is accepted.
            return true;
        }


        #region IDpiDiagnosticsTranslator Members

        /// <summary>
        /// Reports how many diagnostic instances the port's stored table holds. A port mismatch
        /// yields a successful zero rather than an error.
        /// </summary>
        public ResponseMessage<ushort> ReadNumberOfInstances(byte portNumber, bool virtualPort, MessagePriority priority)
        {
            bool bPeer;
            // The port must parse successfully before ResponseData can be read; on failure, its
            // result info is passed on unchanged.
            ResponseMessage<IDdbPortInfo> portResult = ParseDdbPort(portNumber, virtualPort, out bPeer);
            if (!portResult.ResultInfo.IsSuccess)
            {
                return new ResponseMessage<ushort>(portResult);
            }

            if (!IsVirtualSettingOkForDevice(portResult.ResponseData, virtualPort))
            {
                // Unlike the other reads, a real/virtual mismatch is reported as success with zero
                // instances, so callers see an empty table instead of a failure.
                return new ResponseMessage<ushort>(0, DateTime.UtcNow);
            }

            ushort numberOfInstances = 0;

            // The count comes from the table statistics' last parameter number, not from the
            // number of dictionary entries. The ushort cast keeps only the low 16 bits.
            numberOfInstances = (ushort)portResult.ResponseData.DiagnosticItemTableStatistics.nLastParameterNumber;

            return new ResponseMessage<ushort>(numberOfInstances, DateTime.UtcNow);
        }

        /// <summary>
        /// Runs the synchronous read, then attaches the caller's token before posting, so the
        /// callback receives it alongside the data.
        /// </summary>
        public void ReadNumberOfInstances(byte portNumber, bool virtualPort, object userToken, MessagePriority priority, Response<ushort> clientCallback)
        {
            ResponseMessage<ushort> resMessage = ReadNumberOfInstances(portNumber, virtualPort, priority);
            resMessage.UserToken = userToken;
            ThreadInvoker.BeginInvoke(clientCallback, resMessage);
        }

        /// <summary>
        /// Always fails with "not supported", without parsing the port; the arguments are not
        /// examined.
        /// </summary>
        public ResponseMessage<ushort> ReadEnumOffset(byte portNumber, bool virtualPort, MessagePriority priority)
        {
            return new ResponseMessage<ushort>(
                new ResultInfo(
                    new ResultInfoErrorText(
                        Properties.Resources.NotSupported,
                        Properties.Resources.NotSupported)));
        }

        /// <summary>
        /// The failure result is still delivered through the callback, just like a successful read.
        /// </summary>
        public void ReadEnumOffset(byte portNumber, bool virtualPort, object userToken, MessagePriority priority, Response<ushort> clientCallback)
        {
            ResponseMessage<ushort> resMessage = ReadEnumOffset(portNumber, virtualPort, priority);
            resMessage.UserToken = userToken;
            ThreadInvoker.BeginInvoke(clientCallback, resMessage);
        }

        /// <summary>
        /// Returns the full description of one stored diagnostic item, keyed by instance number.
        /// </summary>
        public ResponseMessage<DpiDiagnosticOnlineFull> ReadFullInfo(byte portNumber, bool virtualPort, ushort instance, MessagePriority priority)
        {
            bool bPeer;
            ResponseMessage<IDdbPortInfo> portResult = ParseDdbPort(portNumber, virtualPort, out bPeer);
            if (!portResult.ResultInfo.IsSuccess)
            {
                return new ResponseMessage<DpiDiagnosticOnlineFull>(portResult);
            }

            // Here a real/virtual mismatch is an error, unlike in ReadNumberOfInstances, which
            // returns zero.
            if (!IsVirtualSettingOkForDevice(portResult.ResponseData, virtualPort))
            {
                return new ResponseMessage<DpiDiagnosticOnlineFull>(
                    new ResultInfo(
                        new ResultInfoErrorText(
                            Properties.Resources.NotSupported,
                            Properties.Resources.DdbDnoFilesDoNotContainTheRequestedData)));
            }

            DpiDiagnosticOnlineFull onlineFull = null;

            SParameter param;
            // The dictionary is keyed by int, so the ushort instance widens implicitly. An absent
            // instance yields a failed result with default error text.
            if (!portResult.ResponseData.DiagnosticItemParameterData.ParameterData.TryGetValue(instance, out param))
            {
                return new ResponseMessage<DpiDiagnosticOnlineFull>(
                    new ResultInfo(
                        new ResultInfoErrorText()));
            }

            onlineFull = ConvertSParameterToOnlineFull(param);

            return new ResponseMessage<DpiDiagnosticOnlineFull>(onlineFull, DateTime.UtcNow);
        }

        /// <summary>
        /// Copies the stored parameter fields into the online-full shape. Base, Divisor and
        /// Multiplier keep only their low 16 bits, and Offset is cast to a signed 16-bit value. The
        /// link, next and previous fields are always 0, so callers cannot walk a chain from this
        /// result.
        /// </summary>
        private DpiDiagnosticOnlineFull ConvertSParameterToOnlineFull(SParameter param)
        {
            return new DpiDiagnosticOnlineFull()
            {
                Base = (UInt16)param.dwBaseValue,
                Default = param.dwInitValue,
                Divisor = (UInt16)param.dwDivValue,
                DpiDiagnosticDescriptor = (DpiDiagnosticDescriptor)param.ParameterDescriptor,
                DpiDiagnosticExtendedDescriptor = (DpiDiagnosticExtendedDescriptor)param.ParameterExtendedDescriptor,
                DpiLink = 0,
                Maximum = param.dwMaxValue,
                Minimum = param.dwMinValue,
                Multiplier = (UInt16)param.dwMultValue,
                NextDiagnostic = 0,
                Offset = (Int16)param.dwOffsetValue,
                DiagnosticName = param.strParameterName,
                DiagnosticValue = param.dwValue,
                PreviousDiagnostic = 0,
                Units = param.strEngUnits
            };
        }

        /// <summary>
        /// Asynchronous form of ReadFullInfo; the callback gets the same success or failure result
        /// the synchronous call produces.
        /// </summary>
        public void ReadFullInfo(byte portNumber, bool virtualPort, ushort instance, object userToken, MessagePriority priority, Response<DpiDiagnosticOnlineFull> clientCallback)
        {
            ResponseMessage<DpiDiagnosticOnlineFull> resMessage = ReadFullInfo(portNumber, virtualPort, instance, priority);
            resMessage.UserToken = userToken;
            ThreadInvoker.BeginInvoke(clientCallback, resMessage);
        }

        /// <summary>
        /// Builds the value from the table entry for the instance, using the stored descriptor to
        /// decide how DpiParameterData interprets the raw value.
        /// </summary>
        public ResponseMessage<DpiParameterData> ReadValue(byte portNumber, bool virtualPort, DpiDiagnosticDescriptor descriptor, ushort instance, MessagePriority priority)
        {
            bool bPeer;
            ResponseMessage<IDdbPortInfo> portResult = ParseDdbPort(portNumber, virtualPort, out bPeer);
            if (!portResult.ResultInfo.IsSuccess)
            {
                return new ResponseMessage<DpiParameterData>(portResult);
            }

            if (!IsVirtualSettingOkForDevice(portResult.ResponseData, virtualPort))
            {
                return new ResponseMessage<DpiParameterData>(
                    new ResultInfo(
                        new ResultInfoErrorText(
                            Properties.Resources.NotSupported,
                            Properties.Resources.DdbDnoFilesDoNotContainTheRequestedData)));
            }

            DpiParameterData data = null;

            SParameter param;
            if (!portResult.ResponseData.DiagnosticItemParameterData.ParameterData.TryGetValue(instance, out param))
            {
                return new ResponseMessage<DpiParameterData>(
                    new ResultInfo(
                        new ResultInfoErrorText()));
            }

            // Both the raw value and the descriptor come from the stored SParameter.
            data = DpiParameterData.Create(param.dwValue, param.ParameterDescriptor);

            return new ResponseMessage<DpiParameterData>(data, DateTime.UtcNow);
        }

        /// <summary>
        /// Casts the generic parameter descriptor to the diagnostic descriptor type and reorders
        /// the arguments to match the synchronous overload.
        /// </summary>
        public void ReadValue(byte portNumber, bool virtualPort, ushort instance, object userToken, DpiParameterDescriptor descriptor, MessagePriority priority, Response<DpiParameterData> clientCallback)
        {
            ResponseMessage<DpiParameterData> resMessage = ReadValue(portNumber, virtualPort, (DpiDiagnosticDescriptor)descriptor, instance, priority);
            resMessage.UserToken = userToken;
            ThreadInvoker.BeginInvoke(clientCallback, resMessage);
        }

        /// <summary>
        /// Writes are not supported on this stored data: the call always fails, and no data is
        /// changed.
        /// </summary>
        public ResponseMessage<DpiParameterData> WriteValue(byte portNumber, bool virtualPort, ushort instance, DpiParameterData data, MessagePriority priority)
        {
            return new ResponseMessage<DpiParameterData>(
                new ResultInfo(
                    new ResultInfoErrorText(
                        Properties.Resources.NotSupported,
                        Properties.Resources.NotSupported)));
        }

        /// <summary>
        /// The not-supported failure is still posted to the callback with the caller's token
        /// attached.
        /// </summary>
        public void WriteValue(byte portNumber, bool virtualPort, ushort instance, DpiParameterData data, object userToken, MessagePriority priority, Response<DpiParameterData> clientCallback)
        {
            ResponseMessage<DpiParameterData> resMessage = WriteValue(portNumber, virtualPort, instance, data, priority);
            resMessage.UserToken = userToken;
            ThreadInvoker.BeginInvoke(clientCallback, resMessage);
        }

        /// <summary>
        /// Returns only the name and engineering units of a stored diagnostic item, after the same
        /// port, mismatch and lookup checks as ReadFullInfo.
        /// </summary>
        public ResponseMessage<InternationalDiagnosticText> ReadIntnlDiagnosticItemText(byte portNumber, bool virtualPort, ushort instance, MessagePriority priority)
        {
            bool bPeer;
            ResponseMessage<IDdbPortInfo> portResult = ParseDdbPort(portNumber, virtualPort, out bPeer);
            if (!portResult.ResultInfo.IsSuccess)
            {
                return new ResponseMessage<InternationalDiagnosticText>(portResult);
            }

            if (!IsVirtualSettingOkForDevice(portResult.ResponseData, virtualPort))
            {
                return new ResponseMessage<InternationalDiagnosticText>(
                    new ResultInfo(
                        new ResultInfoErrorText(
                            Properties.Resources.NotSupported,
                            Properties.Resources.DdbDnoFilesDoNotContainTheRequestedData)));
            }

            // Created before the lookup but returned only if the instance is found.
            InternationalDiagnosticText intl = new InternationalDiagnosticText();

            SParameter param;
            if (!portResult.ResponseData.DiagnosticItemParameterData.ParameterData.TryGetValue(instance, out param))
            {
                return new ResponseMessage<InternationalDiagnosticText>(
                    new ResultInfo(
                        new ResultInfoErrorText()));
            }

            intl.Name = param.strParameterName;
            intl.Units = param.strEngUnits;

            return new ResponseMessage<InternationalDiagnosticText>(intl, DateTime.UtcNow);
        }

        /// <summary>
        /// Asynchronous form of ReadIntnlDiagnosticItemText, following the same token-then-post
        /// pattern.
        /// </summary>
        public void ReadIntnlDiagnosticItemText(byte portNumber, bool virtualPort, ushort instance, object userToken, MessagePriority priority, Response<InternationalDiagnosticText> clientCallback)
        {
            ResponseMessage<InternationalDiagnosticText> resMessage = ReadIntnlDiagnosticItemText(portNumber, virtualPort, instance, priority);
            resMessage.UserToken = userToken;
            ThreadInvoker.BeginInvoke(clientCallback, resMessage);
        }

        /// <summary>
        /// There is no separate international source, so this returns exactly what ReadFullInfo
        /// returns.
        /// </summary>
        public ResponseMessage<DpiDiagnosticOnlineFull> ReadIntnlFullInfo(byte portNumber, bool virtualPort, ushort instance, MessagePriority priority)
        {
            return ReadFullInfo(portNumber, virtualPort, instance, priority);
        }

        /// <summary>
        /// Asynchronous form of ReadIntnlFullInfo; it therefore also ends in ReadFullInfo.
        /// </summary>
        public void ReadIntnlFullInfo(byte portNumber, bool virtualPort, ushort instance, object userToken, MessagePriority priority, Response<DpiDiagnosticOnlineFull> clientCallback)
        {
            ResponseMessage<DpiDiagnosticOnlineFull> resMessage = ReadIntnlFullInfo(portNumber, virtualPort, instance, priority);
            resMessage.UserToken = userToken;
            ThreadInvoker.BeginInvoke(clientCallback, resMessage);
        }

        /// <summary>
        /// Lists the enum texts of one stored parameter whose keys fall within an inclusive range;
        /// progressTask is not touched here.
        /// </summary>
        public ResponseMessage<List<KeyValuePair<byte, String>>> ReadEnumText(byte portNumber, bool virtualPort, ushort parameter, byte minimumValue, byte maximumValue, ProgressTask progressTask)
        {
            bool bPeer;
            ResponseMessage<IDdbPortInfo> portResult = ParseDdbPort(portNumber, virtualPort, out bPeer);
            if (!portResult.ResultInfo.IsSuccess)
            {
                return new ResponseMessage<List<KeyValuePair<byte, string>>>(portResult);
            }

            if (!IsVirtualSettingOkForDevice(portResult.ResponseData, virtualPort))
            {
                return new ResponseMessage<List<KeyValuePair<byte, string>>>(
                    new ResultInfo(
                        new ResultInfoErrorText(
                            Properties.Resources.NotSupported,
                            Properties.Resources.DdbDnoFilesDoNotContainTheRequestedData)));
            }

            SParameter param;
            if (!portResult.ResponseData.DiagnosticItemParameterData.ParameterData.TryGetValue(parameter, out param))
            {
                return new ResponseMessage<List<KeyValuePair<byte, string>>>(
                    new ResultInfo(
                        new ResultInfoErrorText()));
            }

            List<KeyValuePair<byte, string>> enums = new List<KeyValuePair<byte, string>>();
            // A parameter without enum data is not an error: the result is a successful, empty
            // list.
            if (Object.ReferenceEquals(param.EnumData, null))
            {
                return new ResponseMessage<List<KeyValuePair<byte, string>>>(enums, DateTime.UtcNow);
            }

            foreach (KeyValuePair<byte, string> enm in param.EnumData)
            {
                // Both bounds are inclusive. For example, minimum 2 and maximum 4 over keys 1, 2,
                // 3 and 5 keeps 2 and 3, in the enumeration order of EnumData.
                if (enm.Key >= minimumValue &&
                    enm.Key <= maximumValue)
                {
                    enums.Add(enm);
                }
            }

            return new ResponseMessage<List<KeyValuePair<byte, string>>>(enums, DateTime.UtcNow);
        }

        /// <summary>
        /// Delegates unchanged to ReadEnumText.
        /// </summary>
        public ResponseMessage<List<KeyValuePair<byte, string>>> ReadIntnlEnumText(byte portNumber, bool virtualPort, ushort parameter, byte minimumValue, byte maximumValue, ProgressTask progressTask)
        {
            return ReadEnumText(portNumber, virtualPort, parameter, minimumValue, maximumValue, progressTask);
        }

        /// <summary>
        /// Delegates unchanged to ReadAllOnlineFull.
        /// </summary>
        public ResponseMessage<List<DpiDiagnosticOnlineFull>> ReadAllIntnlOnlineReadFull(byte portNumber, bool virtualPort, ushort numberOfParameter, ProgressTask progressTask)
        {
            return ReadAllOnlineFull(portNumber, virtualPort, numberOfParameter, progressTask);
        }

       /// <summary>
       /// Returns one entry for every instance from 1 through numberOfParameter, filling gaps so
       /// that the list position matches the instance number.
       /// </summary>
       public ResponseMessage<List<DpiDiagnosticOnlineFull>> ReadAllOnlineFull(byte portNumber, bool virtualPort, ushort numberOfParameter, ProgressTask progressTask)
        {
            bool bPeer;
            ResponseMessage<IDdbPortInfo> portResult = ParseDdbPort(portNumber, virtualPort, out bPeer);
            if (!portResult.ResultInfo.IsSuccess)
            {
                return new ResponseMessage<List<DpiDiagnosticOnlineFull>>(portResult);
            }

            // Capacity is preset to the requested count because the loop below always adds exactly
            // that many entries.
            List<DpiDiagnosticOnlineFull> params2 = new List<DpiDiagnosticOnlineFull>(numberOfParameter);
            // A zero count returns an empty success before the real/virtual check, so a mismatch
            // goes unreported here and progress is never updated.
            if (numberOfParameter == 0)
            {
                return new ResponseMessage<List<DpiDiagnosticOnlineFull>>(params2, DateTime.UtcNow);
            }

            if (!IsVirtualSettingOkForDevice(portResult.ResponseData, virtualPort))
            {
                return new ResponseMessage<List<DpiDiagnosticOnlineFull>>(
                    new ResultInfo(
                        new ResultInfoErrorText(
                            Properties.Resources.NotSupported,
                            Properties.Resources.DdbDnoFilesDoNotContainTheRequestedData)));
            }

            SortedDictionary<int, SParameter> parameters = portResult.ResponseData.DiagnosticItemParameterData.ParameterData;
            // Instance numbers are 1-based and inclusive. For example, a count of 3 produces
            // entries for instances 1, 2 and 3.
            for (int i = 1; i <= numberOfParameter; i++)
            {
                SParameter param;
                if (parameters.TryGetValue(i, out param))
                {
                    params2.Add(ConvertSParameterToOnlineFull(param));
                }
                else
                {
                    // A missing instance gets a placeholder built from its number. For example,
                    // with stored entries 1 and 3 and a count of 3, entry 2 is a placeholder, so
                    // list index k always holds instance k+1.
                    params2.Add(ConvertSParameterToOnlineFull(new DummySParameter(i)));
                }
            }

            // Last item 100%
            progressTask.UpdateCompletion(1.0, String.Empty);

            // Completion is reported only on this path; the early returns above leave progressTask
            // untouched.
            return new ResponseMessage<List<DpiDiagnosticOnlineFull>>(params2, DateTime.UtcNow);
        }
        #endregion
    }
}

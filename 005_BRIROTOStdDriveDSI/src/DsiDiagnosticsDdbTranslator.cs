/*
 * Serves parameter reads for a port's diagnostic items from DDB port info instead of from a
 * device. Each lookup parses the port and finds the parameter number in the
 * DiagnosticItemParameterData.ParameterData dictionary; an unknown number gives an error result.
 * BeginReadOnlineFull first calls GetDefinitionData for the name, units, limits and descriptor,
 * then GetValue for the stored value. Only then does it combine them for the callback.
 * GetDefinitionData builds the descriptor through DsiParametersDdbTranslator.GetDescriptor and,
 * for bit-enum parameters, checks GetEnumerations to decide whether the type is really Boolean.
 * Nothing is written back to the DDB.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using pair_byte = System.Collections.Generic.KeyValuePair<byte, string>;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.DataModel.UseFile;
using BRIROTO.StdDrive.DPI;
using ElnoVan;

namespace BRIROTO.StdDrive.DSI
{
    internal class DsiDiagnosticsDdbTranslator : DdbTranslator, IDsiParametersTranslator
    {
        protected override Translator CloneWithoutData()
        {
            return new DsiDiagnosticsDdbTranslator();
        }


        public ResponseMessage<ushort> GetNumberOfParameters(byte portNumber)
        {
            ResponseMessage<IDdbPortInfo> portInfo = DdbFileConnection.ParseDdbPort(portNumber);
            if (!portInfo.ResultInfo.IsSuccess)
                return new ResponseMessage<ushort>(portInfo);

            // nBaseParameters is cast to ushort, so only the low 16 bits of the count are kept.
            var nParameters = (ushort)portInfo.ResponseData.DiagnosticItemTableStatistics.nBaseParameters;
            return new ResponseMessage<ushort>(nParameters, DateTime.UtcNow);
        }

        #region Get-Set Value Functions

        /// <summary>
        /// This won't be supported because it is quite redundant.  I am adding the function so that we meet the interface.
        /// </summary>
        public void GetValue(byte portNumber, ushort parameterNumber, object userToken, MessagePriority priority, Response<ushort> callback)
        {
            ThreadInvoker.BeginInvoke(callback, new ResponseMessage<ushort>(userToken, new ResultInfo(new ResultInfoErrorText())));
        }

        public ResponseMessage<ushort> GetValue(byte portNumber, ushort parameterNumber, MessagePriority priority)
        {
            ResponseMessage<IDdbPortInfo> portInfo = DdbFileConnection.ParseDdbPort(portNumber);
            if (!portInfo.ResultInfo.IsSuccess)
                return new ResponseMessage<ushort>(0, DateTime.UtcNow);

            // An unknown parameter number is a failure.
            if (!portInfo.ResponseData.DiagnosticItemParameterData.ParameterData.TryGetValue(parameterNumber, out SParameter parameterInfo))
                return new ResponseMessage<ushort>(new ResultInfo(new ResultInfoErrorText()));
            // dwValue is cast to ushort, which keeps its low 16 bits. For example, 0x12345 reads
            // as 0x2345.
            return new ResponseMessage<ushort>((ushort)parameterInfo.dwValue, DateTime.UtcNow);
        }

        /// <summary>
        /// This won't be supported because it is quite redundant.  I am adding the function so that we meet the interface.
        /// </summary>
        public void SetValue(byte portNumber, ushort parameterNumber, ushort value, object userToken, MessagePriority priority, Response<ushort> callback)
        {
            ThreadInvoker.BeginInvoke(callback, new ResponseMessage<ushort>(userToken, new ResultInfo(new ResultInfoErrorText())));
        }

        /// <summary>
        /// No point readback of ddb value for set value so always return OK
        /// </summary>
        public ResponseMessage<ushort> SetValue(byte portNumber, ushort parameterNumber, ushort value, MessagePriority priority)
        {
            // The value argument is not stored, so a later GetValue still returns the DDB's
            // dwValue.
            return new ResponseMessage<ushort>(0, DateTime.UtcNow);
        }
        #endregion

        /// <summary>
        /// Both lookups run synchronously before any callback. With a null callback, the work is
        /// done and the result is dropped.
        /// </summary>
        public void BeginReadOnlineFull(byte portNumber, ushort parameterNumber, object userToken, Response<DsiOnlineFull> callback)
        {
            string name;
            string units;
            ushort minimum;
            ushort maximum;
            ushort defaultVal;

            //get the descriptor and read it's attribute fields
            ResponseMessage<DsiParameterDescriptor> descriptorResponse = GetDefinitionData(portNumber, parameterNumber, false, out name, out units, out minimum, out maximum, out defaultVal);
            // The definition is checked first, so an unknown parameter number fails there and
            // GetValue is never reached.
            if (!descriptorResponse.ResultInfo.IsSuccess)
            {
                if (callback != null)
                    ThreadInvoker.BeginInvoke(callback, new ResponseMessage<DsiOnlineFull>(descriptorResponse));

                return;
            }

            // GetValue does not use the priority, so Low only satisfies the signature.
            ResponseMessage<ushort> valueResponse = GetValue(portNumber, parameterNumber, MessagePriority.Low);
            if (!valueResponse.ResultInfo.IsSuccess)
            {
                if (callback != null)
                    ThreadInvoker.BeginInvoke(callback, new ResponseMessage<DsiOnlineFull>(valueResponse));

                return;
            }

            var r = new ResponseMessage<DsiOnlineFull>(
                new DsiOnlineFull
                {
                    Name = name,
                    Units = units,
                    Value = valueResponse.ResponseData,
                    Descriptor = descriptorResponse.ResponseData,
                    Minimum = minimum,
                    Maximum = maximum,
                    Default = defaultVal
                }, DateTime.UtcNow);

            if (callback != null)
                ThreadInvoker.BeginInvoke(callback, r);
        }

        /// <summary>
        /// Fills the out values from the parameter's DDB record and returns its descriptor. For
        /// bit-enum parameters, a descriptor may be rewritten as Boolean.
        /// </summary>
        public ResponseMessage<DsiParameterDescriptor> GetDefinitionData(byte portNumber, ushort parameterNumber, bool unicode, out string name, out string units, out ushort minimum, out ushort maximum, out ushort defaultVal)
        {
            // Out values are reset first, so on any early failure the caller gets empty strings
            // and zeros.
            name = String.Empty;
            units = String.Empty;
            minimum = 0;
            maximum = 0;
            defaultVal = 0;

            ResponseMessage<IDdbPortInfo> portInfo = DdbFileConnection.ParseDdbPort(portNumber);
            if (!portInfo.ResultInfo.IsSuccess)
                return new ResponseMessage<DsiParameterDescriptor>(portInfo);

            if (!portInfo.ResponseData.DiagnosticItemParameterData.ParameterData.TryGetValue(parameterNumber, out SParameter parameterInfo))
                return new ResponseMessage<DsiParameterDescriptor>(new ResultInfo(new ResultInfoErrorText()));
            name = parameterInfo.strParameterName;
            units = parameterInfo.strEngUnits;
            // The minimum, maximum and initial values are cut to their low 16 bits by the ushort
            // casts.
            minimum = (ushort)parameterInfo.dwMinValue;
            maximum = (ushort)parameterInfo.dwMaxValue;
            defaultVal = (ushort)parameterInfo.dwInitValue;

            // The resultInfo from this call is the one returned at the end, even when the
            // descriptor is replaced below.
            var descriptor = DsiParametersDdbTranslator.GetDescriptor(parameterInfo, out ResultInfo resultInfo);


            //if it is a bit enum we have to ripNVS to look through and see if this is actually a bool
            //if the enumerations are "Bit {0}" or some other customer specific replacement with the bit number, we'll treat it as a boolean
            if (EnumHelper.IsBitSetUInt32(descriptor.ParameterType, DsiParameterType.BitEnum))
            {
                // GetEnumerations does not use the unicode flag, the byte limits or the progress
                // task; it only looks up the parameter's EnumData.
                var enumerationsResponse = GetEnumerations(portNumber, parameterNumber, unicode, (byte)minimum, (byte)maximum, new ProgressTask(null, null));
                if (!enumerationsResponse.ResultInfo.IsSuccess)
                    return new ResponseMessage<DsiParameterDescriptor>(enumerationsResponse);

                var isEnumeration = false;

                var enBitString = "Bit {0}";
                var chinBitString = "位 {0}";
                var japanBitString = "ビット {0}";
                var koreanBitString = "비트 {0}";

                // A parameter counts as Boolean only when every entry's text equals one of the
                // placeholders formatted with its own key. For example, key 3 must read "Bit 3" or
                // one of the three other forms. One entry with any other text makes it an
                // enumeration. An empty list leaves isEnumeration false, so it also becomes
                // Boolean.
                foreach (var item in enumerationsResponse.ResponseData)
                {
                    if (item.Value.Equals(String.Format(CultureInfo.InvariantCulture, enBitString, item.Key), StringComparison.InvariantCulture))
                        continue;
                    if (item.Value.Equals(String.Format(CultureInfo.InvariantCulture, chinBitString, item.Key), StringComparison.InvariantCulture))
                        continue;
                    if (item.Value.Equals(String.Format(CultureInfo.InvariantCulture, japanBitString, item.Key), StringComparison.InvariantCulture))
                        continue;
                    if (item.Value.Equals(String.Format(CultureInfo.InvariantCulture, koreanBitString, item.Key), StringComparison.InvariantCulture))
                        continue;
                    isEnumeration = true;
                    break;
                }
                // All other fields are copied unchanged, and the type becomes Boolean alone. Any
                // other flags in ParameterType are replaced along with BitEnum.
                if (!isEnumeration)
                    descriptor = new DsiParameterDescriptor(
                        descriptor.ReadOnly,
                        descriptor.ReadOnlyIfRunning,
                        descriptor.Hidden,
                        DsiParameterType.Boolean,
                        descriptor.RamOnly,
                        descriptor.ScaleMultiplier,
                        descriptor.ScaleBase,
                        descriptor.ScaleDivisor,
                        descriptor.ScaleOffset);
            }
            // No user token is set, because this method has none to pass on.
            return new ResponseMessage<DsiParameterDescriptor>(null, resultInfo, descriptor, DateTime.UtcNow);
        }

        public ResponseMessage<List<pair_byte>> GetEnumerations(byte portNumber, ushort parameterNumber, bool unicode, byte minimumValue, byte maximumValue, ProgressTask progressTask)
        {
            ResponseMessage<IDdbPortInfo> portInfo = DdbFileConnection.ParseDdbPort(portNumber);
            if (!portInfo.ResultInfo.IsSuccess)
                return new ResponseMessage<List<pair_byte>>(new List<pair_byte>(), DateTime.UtcNow);

            if (!portInfo.ResponseData.DiagnosticItemParameterData.ParameterData.TryGetValue(parameterNumber, out SParameter parameterInfo))
                return new ResponseMessage<List<pair_byte>>(new ResultInfo(new ResultInfoErrorText()));
            // Returns the parameter's EnumData as held in the parsed port data.
            return new ResponseMessage<List<pair_byte>>(parameterInfo.EnumData, DateTime.UtcNow);
        }
    }
}

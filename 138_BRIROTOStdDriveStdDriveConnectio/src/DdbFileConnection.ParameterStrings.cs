using System;
using System.Globalization;
using System.ComponentModel;
using System.Text;
using ElnoVan;
using BRIROTO.DataModel;
using BRIROTO.DataModel.UseFile;
using BRIROTO.DataModel.UseComm;
using BRIROTO.Comm;
using BRIROTO.BasicObjects;
using BRIROTO.StdDrive.DSI;
using BRIROTO.StdDrive.DPI;
using BRIROTO.StdDrive.DPI.BasicParameters;
using BRIROTO.StdDrive.DPI.Parameters;

namespace BRIROTO.StdDrive.StdDriveConnections
{
#if SD_USE_ALLOYDIOS
#else

    public partial class DdbFileConnection : FileConnection, IDdbFileConnection
    {
        #region Static Method(s)

        private static ResponseMessage<string> CreateSParameterString(IDsiParameterItem item)
        {
            uint attributeValue = GetParameterAttributes(item);

            DtlsDataType dtlsType = DtlsDataType.Unknown;

            switch (item.Descriptor.ParameterType)
            {
                case DsiParameterType.ScaledListBuild:
                    dtlsType = DtlsDataType.SignedInf4;
                    break;
                case DsiParameterType.ScaledListRun:
                    dtlsType = DtlsDataType.SignedInf4;
                    break;
                case DsiParameterType.UserScaledListBuild:
                    dtlsType = DtlsDataType.IEEE7542Byte;
                    break;
                case DsiParameterType.Scaled32Build:
                    dtlsType = DtlsDataType.SignedInf4;
                    break;
                case DsiParameterType.UserScaled32Build:
                    dtlsType = DtlsDataType.IEEE7542Byte;
                    break;
            }

            StringBuilder builder = new StringBuilder();

            string s1 = "{0};{1};{2};{3};{4};{5};{6};{7};0000;0000;";

            object[] sPieces = { item.Number.ToString("d6", CultureInfo.InvariantCulture),
                                 item.Name,
                                 string.IsNullOrEmpty(item.Units) ? " " : item.Units,
                                 item.DefaultInternalData.Value_Data.Value.ToString("X8", CultureInfo.InvariantCulture),
                                 item.MinimumInternalData.Value_Data.Value.ToString("X8", CultureInfo.InvariantCulture),
                                 item.MaximumInternalData.Value_Data.Value.ToString("X8", CultureInfo.InvariantCulture),
                                 ((ushort)dtlsType).ToString("d4", CultureInfo.InvariantCulture),
                                 attributeValue.ToString("X8", CultureInfo.InvariantCulture) };

            string str1 = string.Format(s1,
                                        sPieces);

            uint val2 = 1;

            int decimalPlaces = (int)(Math.Log10(item.Descriptor.ScaleDivisor));

            string s2 = "{0};{1};{2};{3};{4};{5};{6};{7};{8};{9};{10};{11};{12};";

            object[] s2Pieces = { "000000",
                                 "000000",
                                 "000000",
                                 "000000",
                                 "000000",
                                 "000000",
                                 "000000",
                                 item.Descriptor.ScaleMultiplier.ToString("X8", CultureInfo.InvariantCulture),
                                 val2.ToString("X8", CultureInfo.InvariantCulture),
                                 item.Descriptor.ScaleBase.ToString("X8", CultureInfo.InvariantCulture),
                                 item.Descriptor.ScaleOffset.ToString("X8", CultureInfo.InvariantCulture),
                                 "000000",
                                 decimalPlaces.ToString("d4", CultureInfo.InvariantCulture)
                                };

            string str2 = string.Format(s2,
                                        s2Pieces);

            string data = str1 + str2;

            return new ResponseMessage<string>(data, DateTime.UtcNow);
        }

        private static uint GetParameterAttributes(IDsiParameterItem item)
        {
            uint attributes = 0;

            if ((item.Descriptor.ParameterType == DsiParameterType.ScaledListRun) ||
                (item.Descriptor.ParameterType == DsiParameterType.Scaled32Build) ||
                (item.Descriptor.ParameterType == DsiParameterType.UserScaledListBuild) ||
                (item.Descriptor.ParameterType == DsiParameterType.UserScaled32Build))
            {
                attributes |= 0x00000001;
            }

            if (item.Descriptor.Hidden)
            {
                attributes |= 0x00000002;
            }

            if (!item.Descriptor.RamOnly)
            {
                attributes |= 0x00000008;
            }

            if ((item.Descriptor.ParameterType == DsiParameterType.Scaled32Build) ||
                (item.Descriptor.ParameterType == DsiParameterType.UserScaledListBuild) ||
                (item.Descriptor.ParameterType == DsiParameterType.UserScaled32Build))
            {
                attributes |= 0x00000010;
            }


            if (!item.Descriptor.ReadOnly)
            {
                attributes |= 0x00000020;
                attributes |= 0x02000000;
                attributes |= 0x00002000;
            }

            if (!item.Descriptor.ReadOnlyIfRunning)
            {
                attributes |= 0x00000040;
            }

            if ((item.Descriptor.ParameterType == DsiParameterType.UserScaledListBuild) ||
                (item.Descriptor.ParameterType == DsiParameterType.UserScaled32Build))
            {
                attributes |= 0x00004000;
            }

            attributes |= 0x0000200;
            attributes |= 0x00008000;
            attributes |= 0x00040000;


            return attributes;
        }

        private static DpiProductSupportOptions InterpretSupportBits(DsiSupportBits dsiBits)
        {
            DpiProductSupportOptions mySupport = 0x00;

            if (EnumHelper.IsBitSetUInt16(dsiBits, DsiSupportBits.UseFileSupport))
            {
                mySupport |= DpiProductSupportOptions.UseFileSupport;
            }

            if (EnumHelper.IsBitSetUInt16(dsiBits, DsiSupportBits.NonSwappedFile))
            {
                mySupport |= DpiProductSupportOptions.UnswappedSerialization;
            }

            if (EnumHelper.IsBitSetUInt16(dsiBits, DsiSupportBits.SwappedFile))
            {
                mySupport |= DpiProductSupportOptions.SwappedSerialization;
            }

            if (EnumHelper.IsBitSetUInt16(dsiBits, DsiSupportBits.ConnectionAvailable))
            {
                mySupport |= DpiProductSupportOptions.ConnectionAvailable;
            }

            if (EnumHelper.IsBitSetUInt16(dsiBits, DsiSupportBits.ConnectionPerson))
            {
                mySupport |= DpiProductSupportOptions.ConnectionPerson;
            }

            return mySupport;
        }

        #endregion

        private static ResponseMessage<string> CreateSParameterString(IDpiDiagnosticInstance item)
        {
            uint attributeValue = GetParameterAttributes(item);

            DtlsDataType dtlsType = DtlsDataType.Unknown;

            uint defaultValue,
                 minValue,
                 maxValue;
            uint multi,
                 divisor,
                 basic,
                 offset;

            switch (item.Descriptor.ParameterType())
            {
                case DpiParameterType.Float32:
                    dtlsType = DtlsDataType.IEEE7542Byte;
                    break;
                case DpiParameterType.Enumerated32:
                    dtlsType = DtlsDataType.Dword;
                    break;
                case DpiParameterType.Enumerated:
                    dtlsType = DtlsDataType.UnSignedInt0;
                    break;
                case DpiParameterType.Integer16:
                    dtlsType = DtlsDataType.SignedInf2;
                    break;
                case DpiParameterType.String:
                    dtlsType = DtlsDataType.TextPackedInt8;
                    break;
                case DpiParameterType.Integer32:
                    dtlsType = DtlsDataType.SignedInf4;
                    break;
                case DpiParameterType.Real:
                    dtlsType = DtlsDataType.IEEE7542BytesInverse;
                    break;
                case DpiParameterType.Scaled32:
                    dtlsType = DtlsDataType.DecimalList;
                    break;
                default:
                    // Here we are leaving the unknown value
                    break;
            }

            StringBuilder builder = new StringBuilder();

            if (item.Descriptor.ParameterType() == DpiParameterType.Scaled32)
            {
                float temperiteFloat = (float)item.DefaultInternalData.LastRead.Value_Real;

                byte[] asBytes = BitConverter.GetBytes(temperiteFloat);

                defaultValue = BitConverter.ToUInt32(asBytes, 0);

                temperiteFloat = (float)item.MinimumInternalData.LastRead.Value_Real;
                asBytes = BitConverter.GetBytes(temperiteFloat);
                minValue = BitConverter.ToUInt32(asBytes, 0);

                temperiteFloat = (float)item.MaximumInternalData.LastRead.Value_Real;
                asBytes = BitConverter.GetBytes(temperiteFloat);
                maxValue = BitConverter.ToUInt32(asBytes, 0);

                temperiteFloat = (float)(float)item.Multiplier.LastRead.Value_Integer;
                asBytes = BitConverter.GetBytes(temperiteFloat);
                multi = BitConverter.ToUInt32(asBytes, 0);

                temperiteFloat = (float)(float)item.Divisor.LastRead.Value_Integer;
                asBytes = BitConverter.GetBytes(temperiteFloat);
                divisor = BitConverter.ToUInt32(asBytes, 0);

                temperiteFloat = (float)(float)item.Base.LastRead.Value_Integer;
                asBytes = BitConverter.GetBytes(temperiteFloat);
                basic = BitConverter.ToUInt32(asBytes, 0);

                temperiteFloat = (float)(float)item.Offset.LastRead.Value_Integer;
                asBytes = BitConverter.GetBytes(temperiteFloat);
                offset = BitConverter.ToUInt32(asBytes, 0);

            }
            else
            {
                defaultValue = (uint)item.DefaultInternalData.LastRead.Value_Integer;
                minValue = (uint)item.MinimumInternalData.LastRead.Value_Integer;
                maxValue = (uint)item.MaximumInternalData.LastRead.Value_Integer;
                multi = item.Multiplier.LastRead.Value_Data;
                divisor = item.Divisor.LastRead.Value_Data;
                basic = item.Base.LastRead.Value_Data;
                offset = (uint)(item.Offset.LastRead.Value_Data);
            }

            string s1 = "{0};{1};{2};{3};{4};{5};{6};{7};{8};{9};";

            // Header.
            object[] sPieces = { item.Number.ToString("d6", CultureInfo.InvariantCulture),
                                 item.Name.OfflineValue.Value_Data,
                                 string.IsNullOrEmpty(item.Units.OfflineValue.Value_Data) ? " " : item.Units.OfflineValue.Value_Data,
                                 defaultValue.ToString("X8", CultureInfo.InvariantCulture),
                                 minValue.ToString("X8", CultureInfo.InvariantCulture),
                                 maxValue.ToString("X8", CultureInfo.InvariantCulture),
                                 ((ushort)dtlsType).ToString("d4", CultureInfo.InvariantCulture),
                                 attributeValue.ToString("X8", CultureInfo.InvariantCulture),
                                 item.Descriptor.GetAccessLevel().ToString("X4", CultureInfo.InvariantCulture), "0000" };

            string str1 = string.Format(s1,
                                        sPieces);

            string s2 = "{0};{1};{2};{3};{4};{5};{6};{7};{8};{9};{10};{11};{12};";

            // Processing
            var s2Pieces = new object[] { "000000",
                                          "000000",
                                          "000000",
                                          "000000",
                                          "000000",
                                          "000000",
                                          "000000",
                                          multi.ToString("X8", CultureInfo.InvariantCulture),
                                          divisor.ToString("X8", CultureInfo.InvariantCulture),
                                          basic.ToString("X8", CultureInfo.InvariantCulture),
                                          offset.ToString("X8", CultureInfo.InvariantCulture),
                                          "000000",
                                          item.Descriptor.GetDecimalPlaces().ToString("d6", CultureInfo.InvariantCulture)
                                         };

            string str2 = string.Format(s2,
                                        s2Pieces);

            string data = str1 + str2;

            return new ResponseMessage<string>(data, DateTime.UtcNow);
        }

        private static ResponseMessage<string> CreateSParameterString(IDpiParameterInstance item)
        {
            uint attributeValue = GetParameterAttributes(item);

            DtlsDataType dtlsType = DtlsDataType.Unknown;

            uint defaultValue,
                 minValue,
                 maxValue;
            uint multi,
                 divisor,
                 basic,
                 offset;
            switch (item.Descriptor.ParameterType())
            {
                case DpiParameterType.Float32:
                    dtlsType = DtlsDataType.IEEE7542Byte;
                    break;
                case DpiParameterType.Enumerated32:
                    dtlsType = DtlsDataType.Dword;
                    break;
                case DpiParameterType.Enumerated:
                    dtlsType = DtlsDataType.UnSignedInt0;
                    break;
                case DpiParameterType.Integer16:
                    dtlsType = DtlsDataType.SignedInf2;
                    break;
                case DpiParameterType.String:
                    dtlsType = DtlsDataType.TextPackedInt8;
                    break;
                case DpiParameterType.Integer32:
                    dtlsType = DtlsDataType.SignedInf4;
                    break;
                case DpiParameterType.Real:
                    dtlsType = DtlsDataType.IEEE7542BytesInverse;
                    break;
                case DpiParameterType.Scaled32:
                    dtlsType = DtlsDataType.DecimalList;
                    break;
                default:
                    // Here we are leaving the unknown value
                    break;
            }

            if (item.Descriptor.ParameterType() == DpiParameterType.Scaled32)
            {
                float temperiteFloat = (float)item.DefaultInternalData.OfflineValue.Value_Real;

                byte[] asBytes = BitConverter.GetBytes(temperiteFloat);

                defaultValue = BitConverter.ToUInt32(asBytes, 0);

                temperiteFloat = (float)item.MinimumInternalData.OfflineValue.Value_Real;
                asBytes = BitConverter.GetBytes(temperiteFloat);
                minValue = BitConverter.ToUInt32(asBytes, 0);

                temperiteFloat = (float)item.MaximumInternalData.OfflineValue.Value_Real;
                asBytes = BitConverter.GetBytes(temperiteFloat);
                maxValue = BitConverter.ToUInt32(asBytes, 0);

                temperiteFloat = (float)(float)item.Multiplier.OfflineValue.Value_Integer;
                asBytes = BitConverter.GetBytes(temperiteFloat);
                multi = BitConverter.ToUInt32(asBytes, 0);

                temperiteFloat = (float)(float)item.Divisor.OfflineValue.Value_Integer;
                asBytes = BitConverter.GetBytes(temperiteFloat);
                divisor = BitConverter.ToUInt32(asBytes, 0);

                temperiteFloat = (float)(float)item.Base.OfflineValue.Value_Integer;
                asBytes = BitConverter.GetBytes(temperiteFloat);
                basic = BitConverter.ToUInt32(asBytes, 0);

                temperiteFloat = (float)(float)item.Offset.OfflineValue.Value_Integer;
                asBytes = BitConverter.GetBytes(temperiteFloat);
                offset = BitConverter.ToUInt32(asBytes, 0);

            }
            else
            {
                defaultValue = (uint)item.DefaultInternalData.OfflineValue.Value_Integer;
                minValue = (uint)item.MinimumInternalData.OfflineValue.Value_Integer;
                maxValue = (uint)item.MaximumInternalData.OfflineValue.Value_Integer;
                multi = item.Multiplier.OfflineValue.Value_Data;
                divisor = item.Divisor.OfflineValue.Value_Data;
                basic = item.Base.OfflineValue.Value_Data;
                offset = (uint)(item.Offset.OfflineValue.Value_Data);
            }

            StringBuilder builder = new StringBuilder();

            string s1 = "{0};{1};{2};{3};{4};{5};{6};{7};{8};{9};";

            // Header.
            object[] sPieces = { item.Number.ToString("d6", CultureInfo.InvariantCulture),
                                 item.Name.OfflineValue.Value_Data,
                                 string.IsNullOrEmpty(item.Units.OfflineValue.Value_Data) ? " " : item.Units.OfflineValue.Value_Data,
                                 defaultValue.ToString("X8", CultureInfo.InvariantCulture),
                                 minValue.ToString("X8", CultureInfo.InvariantCulture),
                                 maxValue.ToString("X8", CultureInfo.InvariantCulture),
                                 ((ushort)dtlsType).ToString("d4", CultureInfo.InvariantCulture),
                                 attributeValue.ToString("X8", CultureInfo.InvariantCulture),
                                 item.Descriptor.GetAccessLevel().ToString("X4", CultureInfo.InvariantCulture),
                                 item.HelpObjectInstance.ToString("X4", CultureInfo.InvariantCulture)
                               };

            string str1 = string.Format(s1,
                                        sPieces);

            string s2 = "{0};{1};{2};{3};{4};{5};{6};{7};{8};{9};{10};{11};{12};";

            // Processing
            var s2Pieces = new object[] { item.MinimumInternalData.ParameterInstance.ToString("d6", CultureInfo.InvariantCulture),
                                          item.MaximumInternalData.ParameterInstance.ToString("d6", CultureInfo.InvariantCulture),
                                          item.DefaultInternalData.ParameterInstance.ToString("d6", CultureInfo.InvariantCulture),
                                          item.Multiplier.ParameterInstance.ToString("d6", CultureInfo.InvariantCulture),
                                          item.Divisor.ParameterInstance.ToString("d6", CultureInfo.InvariantCulture),
                                          item.Base.ParameterInstance.ToString("d6", CultureInfo.InvariantCulture),
                                          item.Offset.ParameterInstance.ToString("d6", CultureInfo.InvariantCulture),
                                          multi.ToString("X8", CultureInfo.InvariantCulture),
                                          divisor.ToString("X8", CultureInfo.InvariantCulture),
                                          basic.ToString("X8", CultureInfo.InvariantCulture),
                                          offset.ToString("X8", CultureInfo.InvariantCulture),
                                          item.FormulaNumber.ToString("d6", CultureInfo.InvariantCulture),
                                          item.Descriptor.GetDecimalPlaces().ToString("d6", CultureInfo.InvariantCulture)};

            string str2 = string.Format(s2,
                                        s2Pieces);

            string data = str1 + str2;

            return new ResponseMessage<string>(data, DateTime.UtcNow);
        }
    }
#endif
}

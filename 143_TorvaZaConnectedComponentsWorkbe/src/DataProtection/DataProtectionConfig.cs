/*
 * Converts between a byte packet and a list of protected variables held in VarList. FromPacket
 * reads a header carrying the variable count and version, then one fixed-size record per variable,
 * and rebuilds VarList from scratch. ToPacket walks VarList in order and writes the same header
 * and record layout. Names and dimensions are padded to fixed widths, and reserved words are
 * skipped or zeroed, so record boundaries stay aligned.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationServiceInterface;
using SELDALOR.Logger;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel.DLGRCP;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel.DataProtection
{
    [Serializable]
    [TypeVersion("6.02")]
    public class DataProtectionConfig : CIPFile
    {

        /// <summary>
        /// 6 words = 12 bytes, as FromPacket reads them: one skipped byte, the count byte, the
        /// major and minor version bytes, then four reserved words.
        /// </summary>
        private const int HEADER_WORD_LENGTH = 6;
        /// <summary>
        /// 18 words = 36 bytes per variable record: 20 name bytes, 1 reserved, 1 type, 2 size, 6
        /// for three dimensions and 6 trailing.
        /// </summary>
        private const int RENTENTIVE_VARIABLE_WORD_LENGTH = 18;
        private const int BYTE_PER_WORD = 2;
        /// <summary>
        /// Names take exactly this many bytes on the wire; ToPacket zero-pads shorter names and
        /// truncates longer ones.
        /// </summary>
        private const int MAX_VARIABLE_LENGTH = 20;
        private const int MAX_DIMENSION_SUPPORTED = 3;

        public ObservableCollection<ProtectedVariable> VarList = new ObservableCollection<ProtectedVariable>();     

        public DataProtectionConfig()
            : base(363, 0)
        {
            MajorVer = 1;
            MinorVer = 1;
        }

        public override void FromPacket(ICIPServiceCommand cmd, byte[] data)
        {
            MemoryStream stream = new MemoryStream(data);
            OptimusReader reader = new OptimusReader(stream);

            reader.ReadByte();
            // The count is a single byte here, so at most 255 variables are read.
            ushort variableCount = reader.ReadByte();
            MajorVer = reader.ReadByte();
            MinorVer = reader.ReadByte();

            reader.ReadUInt16();
            reader.ReadUInt16();
            reader.ReadUInt16();
            reader.ReadUInt16();

            // Cleared before parsing so that a reload replaces the list instead of appending to
            // it; the Index assignment below relies on this to start at 1.
            VarList.Clear();

            for (int i = 0; i < variableCount; i++)
            {
                ProtectedVariable var = new ProtectedVariable();
                char[] varName = reader.ReadChars(MAX_VARIABLE_LENGTH);
                // Every NUL is removed, so 'Pump1' followed by 15 zero bytes yields 'Pump1'.
                var.Name = new string(varName).Replace("\0", string.Empty);
                reader.ReadByte(); // Reserved one byte
                var.DataTypeValue = reader.ReadByte();

                var.TotalSize = reader.ReadUInt16();

                ushort dim1 = reader.ReadUInt16();
                ushort dim2 = reader.ReadUInt16();
                ushort dim3 = reader.ReadUInt16();

                // Only non-zero dimensions are kept, so a scalar gets an empty list and 10,0,0
                // becomes a one-element list.
                var.Dimensions = new List<long>();
                if (dim1 > 0)
                {
                    var.Dimensions.Add(dim1);
                }
                if (dim2 > 0)
                {
                    var.Dimensions.Add(dim2);
                }
                if (dim3 > 0)
                {
                    var.Dimensions.Add(dim3);
                }

                // Three trailing words are skipped; ToPacket writes two zero words and
                // VirtualAddress here, so a parsed variable does not take VirtualAddress from the
                // packet.
                reader.ReadUInt16();
                reader.ReadUInt16();
                reader.ReadUInt16();

                var.DataType = DLGRCP_Helper.GetACFDatatype((DLGRCP_VAR_DATATYPE)var.DataTypeValue).ToString();
                // 1-based position in the list, e.g. the third record parsed gets Index 3.
                var.Index = VarList.Count + 1;
                var.Valid = true;
                var.ErrorMsg = string.Empty;

                VarList.Add(var);
            }
        }
        public override byte[] ToPacket(ICIPServiceCommand cmd)
        {
            OptimusWriter writer = new OptimusWriter();
            // The count goes out as a 16-bit word, followed by the version fields and four zero
            // words.
            writer.Add((UInt16)VarList.Count);
            writer.Add(MajorVer);
            writer.Add(MinorVer);

            UInt16 emptyWord = 0;
            Byte emptyByte = 0;
            writer.Add(emptyWord);
            writer.Add(emptyWord);
            writer.Add(emptyWord);
            writer.Add(emptyWord);

            foreach (ProtectedVariable var in VarList)
            {
                // A fresh zeroed 20-byte buffer for each variable provides the padding; each char
                // is narrowed to its low byte.
                Byte[] bytes = Enumerable.Repeat<byte>(0, MAX_VARIABLE_LENGTH).ToArray();
                for (int i = 0; i < var.Name.Length && i < MAX_VARIABLE_LENGTH; ++i)
                {
                    bytes[i] = (Byte)var.Name.ElementAt(i);
                }
                writer.AddRange(bytes);
                writer.Add(emptyByte);
                writer.Add(var.DataTypeValue);
                writer.Add(var.TotalSize);

                // Fixed three-slot array: unused slots stay 0 and dimensions past the third are
                // not written, e.g. [4,5] is sent as 4,5,0.
                ushort[] dimensions = new ushort[MAX_DIMENSION_SUPPORTED];
                if(var.Dimensions.Count > 0)
                {
                    for (int i = 0; i < MAX_DIMENSION_SUPPORTED && i < var.Dimensions.Count; ++i)
                    {
                        dimensions[i] = (ushort)var.Dimensions[i];
                    }
                }

                foreach (UInt16 dim in dimensions)
                {
                    writer.Add(dim);
                }

                writer.Add(emptyWord);
                writer.Add(emptyWord);
                writer.Add(var.VirtualAddress);
            }

            return writer.Data.ToArray();
        }



        /**********************************************************************************/
        /*************************** END OF SERIALIZATION *********************************/
        /**********************************************************************************/

        public override Guid GetGuid()
        {
            return SuperTDBConstants.GUID_DataProtectionConfig;
        }

        /// <summary>
        /// Upload and download share the same final argument 32, each with its own GUID; any other
        /// transfer type yields null.
        /// </summary>
        public override IUploadDownloadInfo GetUploadDownloadInfo(eUploadDownload uploadDownloadType)
        {
            if (uploadDownloadType == eUploadDownload.Upload)
                return new UploadDownloadInfo(eUploadDownload.Upload, new List<Guid>() { SuperTDBConstants.GUID_Upload }, 32);

            if (uploadDownloadType == eUploadDownload.Download)
                return new UploadDownloadInfo(eUploadDownload.Download, new List<Guid>() { SuperTDBConstants.GUID_Download }, 32);

            return null;
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;


using System.ComponentModel.Design;
using DialogResult = System.Windows.Forms.DialogResult;
using System.Drawing;

using TorvaZa.ConnectedComponentsWorkbench.Utilities;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationServiceInterface;
using TorvaZa.ConnectedComponentsWorkbench.CommunicationsDriverServicesAdapter;

using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata.RemoteLCD;


using SELDALOR.Micro800.Globalization;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
    /// <summary>
    /// Represents the BOOTP-MessageConfig RemoteLCD CIP object
    /// </summary>
    [global::System.Serializable]
    [TypeVersion("6.0")]
    public class RemoteLCDBootMessageConfig : CIPFile
    {
        /// <summary>
        /// Font value: either 0, 1, or 2. 0=>6x8, 1=>8x16, 2=>12x16
        /// </summary>
        public UInt16 CBMFont;

        /// <summary>
        /// Boot message time (time to show boot message when powering up the device or when factory resetting)
        /// </summary>
        public UInt16 CBM_Time;
        /// <summary>
        /// Reserved02
        /// </summary>
        private UInt16 Reserved02;
        /// <summary>
        /// Reserved03
        /// </summary>
        private UInt16 Reserved03;
        /// <summary>
        /// Boot message (Maximum 25 characters). Keep as is from the device for unicode. 
        /// </summary>
        public string BootMessage;

        /// <summary>
        /// Starts with font 2 (12x16), the default boot time, zeroed reserved words and the
        /// localized default message, so a new object downloads a complete record.
        /// </summary>
        public RemoteLCDBootMessageConfig() : base(346, 520u)
        {
            CBMFont = 2;
            CBM_Time = RemoteLCD_PPICD_Constants.RemoteLCD_BootMessageTimeDefault;
            Reserved02 = 0;
            Reserved03 = 0;
            BootMessage = PresentationAndUIRes.RemoteLCDDefaultBootMessage;
        }

        /// <summary>
        /// GetUploadDownloadInfo
        /// </summary>
        /// <param name="uploadDownloadType">uploadDownloadType</param>
        /// <returns>IUploadDownloadInfo</returns>
        public override IUploadDownloadInfo GetUploadDownloadInfo(eUploadDownload uploadDownloadType)
        {
            if (uploadDownloadType == eUploadDownload.Download)
            {
                return new UploadDownloadInfo(eUploadDownload.Download, new List<Guid>() { SuperTDBConstants.GUID_Download }, 31);
            }
            else
            {
                return new UploadDownloadInfo(eUploadDownload.Upload, new List<Guid>() { SuperTDBConstants.GUID_Upload }, 31);
            }
        }

        /// <summary>
        /// Get the guid for this object
        /// </summary>
        /// <returns>Guid</returns>
        public override System.Guid GetGuid()
        {
            return SuperTDBConstants.GUID_RemoteLCDBootConfig;
        }

        /// <summary>
        /// From packet
        /// </summary>
        /// <param name="cmd">The CIPServiceCommand</param>
        /// <param name="data">data from the packet</param>
        public override void FromPacket(ICIPServiceCommand cmd, byte[] data)
        {
            // A buffer shorter than FileSize is rejected before reading, so a truncated packet
            // never leaves the fields half-filled.
            if (null == data || data.Length < this.FileSize)
            {
                throw new System.ArgumentException();
            }

            MemoryStream ms = new MemoryStream(data);
            OptimusReader reader = new OptimusReader(ms);

            // Field order here must match ToPacket exactly: font, time, two reserved words, then
            // the fixed-size message block.
            CBMFont = reader.ReadUInt16();
            CBM_Time = reader.ReadUInt16();
            Reserved02 = reader.ReadUInt16();
            Reserved03 = reader.ReadUInt16();
            // The message block is a fixed number of UTF-16 words, so it takes twice that many
            // bytes.
            byte[] tmpBuf = reader.ReadBytes(RemoteLCD_PPICD_Constants.RemoteLCD_BootMessageSizeInWords * 2);
            BootMessage = DecodeUnicode(tmpBuf);

            // Closing the reader is the only cleanup; any bytes after the message block are
            // ignored.
            reader.Close();
        }

        /// <summary>
        /// To packet
        /// </summary>
        /// <param name="cmd">The CIPServiceCommand</param>
        /// <returns>A data packet</returns>
        public override byte[] ToPacket(ICIPServiceCommand cmd)
        {
            OptimusWriter writer = new OptimusWriter();

            // The reserved words are written back with whatever values were read, so an upload
            // then download round-trips them unchanged.
            writer.Add(CBMFont);
            writer.Add(CBM_Time);
            writer.Add(Reserved02);
            writer.Add(Reserved03);
            // EncodeUnicode always returns the full fixed-size block, so the packet length does
            // not depend on the message length.
            writer.AddRange(EncodeUnicode(this.BootMessage));

            return writer.Data.ToArray();
        }

        /// <summary>
        /// Decodes data in big-endian Unicode encoding
        /// </summary>
        /// <param name="data">The array in big-endian Unicode encoding</param>
        /// <returns>A Unicode string</returns>
        private string DecodeUnicode(byte[] data)
        {
            if (data == null || data.Length == 0)
            {
                return "";
            }

            // The char buffer is exactly the block size in words, which one byte pair per char
            // fills with no overflow.
            char[] chars = new char[RemoteLCD_PPICD_Constants.RemoteLCD_BootMessageSizeInWords];
            System.Text.Decoder decoder = System.Text.Encoding.BigEndianUnicode.GetDecoder();
            decoder.GetChars(data, 0, data.Length, chars, 0);
            string boot = new string(chars);
            // Unused trailing words arrive as zero chars; trimming them gives back the text as
            // typed.
            return boot.Trim('\0').ToString();
        }

        /// <summary>
        /// Encodes a string in big-endian Unicode
        /// </summary>
        /// <param name="text">The text to encode</param>
        /// <returns>The encoded byte array</returns>
        private byte[] EncodeUnicode(string text)
        {
            // The buffer is zero-filled, so a short or empty message is padded with null chars
            // that DecodeUnicode trims off.
            byte[] data = new byte[RemoteLCD_PPICD_Constants.RemoteLCD_BootMessageSizeInWords * 2];
            if (string.IsNullOrEmpty(text))
            {
                return data;
            }

            // Longer text is cut to the word count, so BlockCopy never writes past the end of
            // data.
            if (text.Length > RemoteLCD_PPICD_Constants.RemoteLCD_BootMessageSizeInWords)
            {
                // Truncate the string
                text = text.Substring(0, RemoteLCD_PPICD_Constants.RemoteLCD_BootMessageSizeInWords);
            }

            System.Text.Encoding bigEndianUnicode = System.Text.Encoding.BigEndianUnicode;
            byte[] str = bigEndianUnicode.GetBytes(text);
            System.Buffer.BlockCopy(str, 0, data, 0, str.Length);
            return data;
        }
    }
}

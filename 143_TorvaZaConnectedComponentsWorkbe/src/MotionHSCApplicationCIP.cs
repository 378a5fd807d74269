using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationServiceInterface;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;
using Micro800Exceptions = TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata.Exceptions;
using PPICDConstants = TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata.PPICDConstants;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
    /// <summary>
    /// MotionHSCApplicationCIP class
    /// </summary>
    [Serializable]
    [TypeVersion("8.0")]
    public class MotionHSCApplicationCIP : CIPFile
    {
        #region Constants
        /// <summary>
        /// The file layout is one header word holding the axis count, then three words per axis:
        /// axis ID, mode and a third word. Size in bytes is (1 + 3n) * 2; for example, 2 axes give
        /// 14 bytes.
        /// </summary>
        [NonSerialized]
        private const int BytePerWord = 2;
        [NonSerialized]
        private const ushort FirstMOTHSCOffset = 1;
        [NonSerialized]
        private const ushort WordsPerMotionHSC = 3;
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets MotionHSCNum
        /// </summary>
        public ushort MotionHSCNum { get; set; }

        /// <summary>
        /// Gets ConfiguredMotionHSC
        /// </summary>
        public List<MotionHSCInfo> ConfiguredMotionHSC
        {
            get
            {
                return configuredMotionHSC;
            }
        }

        /// <summary>
        /// determine if it is capable to add a feedback axis
        /// </summary>
        public bool CanAddFBAxis
        {
            get
            {
                // Micro820 never allows a feedback axis.
                if (SuperTDB.Instance.IsMicro820)
                {
                    return false;
                }

                int count = ConfiguredMotionHSC.Count(motHSCAxis => motHSCAxis.MotionHSCApplicationMode == eMotionHscMode.FBMotion);

                return count < PPICDConstants.MaxFeedbackAxisSupported;
            }
        }
        #endregion Properties

        #region Fields
        private List<MotionHSCInfo> configuredMotionHSC = new List<MotionHSCInfo>();
        #endregion

        /// <summary>
        /// Initializes a new instance of the MotionHSCApplicationCIP class.
        /// </summary>
        public MotionHSCApplicationCIP()
            : base(361, 22u)
        {
            this.MotionHSCNum = System.Convert.ToUInt16(this.configuredMotionHSC.Count);
            // The list is always empty here, so FileSize starts at 2 bytes (the header only).
            this.FileSize = (FirstMOTHSCOffset + System.Convert.ToUInt32((this.MotionHSCNum * WordsPerMotionHSC))) * BytePerWord;
        }

        #region Methods  
        /// <summary>
        /// Get upload download information list
        /// </summary>
        /// <param name="uploadDownloadType">upload or download flag</param>
        /// <returns>list of UploadDownloadInfo</returns>
        public override IUploadDownloadInfo GetUploadDownloadInfo(eUploadDownload uploadDownloadType)
        {
            if (uploadDownloadType == eUploadDownload.Download)
            {
                return new UploadDownloadInfo(eUploadDownload.Download, new List<Guid>() { SuperTDBConstants.GUID_Download }, 29);
            }
            else
            {
                return new UploadDownloadInfo(eUploadDownload.Upload, new List<Guid>() { SuperTDBConstants.GUID_Upload }, 29);
            }
        }

        /// <summary>
        /// Gets description for MotionHSCApplicationCIP class
        /// </summary>
        /// <returns>MotionHSCApplicationCIP description</returns>
        public override string GetDescription()
        {
            return "Motion HSC Application Mode Configuration";
        }

        /// <summary>
        /// Convert the MotionHSCApplicationCIP-Object global var to destination byte data
        /// </summary>
        /// <param name="cmd">the target service interface for multiple use</param>
        /// <returns>binary destination</returns>
        public override byte[] ToPacket(ICIPServiceCommand cmd)
        {
            // The new array is all zero. WriteToBit ORs bytes into it, so fields must start at
            // zero, and each axis's third word stays zero.
            byte[] data = new byte[((FirstMOTHSCOffset + (WordsPerMotionHSC * this.configuredMotionHSC.Count())) *  BytePerWord )];

            ToPacketFileHeader(data);
            for (int i = 0; i < this.configuredMotionHSC.Count(); ++ i)
            {
                ToPacketMOTHSCData(data, i);
            }

            return data;
        }

        /// <summary>
        /// Convert the global byte data to MotionHSCApplicationCIP-Object properties that when save files smoothly
        /// </summary>
        /// <param name="cmd">the target service interface for multiple use</param>
        /// <param name="data">the binary data</param>
        public override void FromPacket(ICIPServiceCommand cmd, byte[] data)
        {
            // Header Info
            this.MotionHSCNum = BigEndian.SwapUInt16(BitConverter.ToUInt16(data, 0));
            // All words are big-endian. MotionHSCNum comes from the header, and the data must hold
            // (1 + 3n) * 2 bytes or BitConverter throws.
            if (this.configuredMotionHSC == null)
            {
                this.configuredMotionHSC = new List<MotionHSCInfo>();
            }
            else
            {
                this.configuredMotionHSC.Clear();
            }

            for (int motionHSCindex = 0; motionHSCindex < MotionHSCNum; motionHSCindex++)
            {
                MotionHSCInfo motHSCInfo = new MotionHSCInfo();
                FromPacketMOTHSCData(data, motHSCInfo, motionHSCindex);
                this.configuredMotionHSC.Add(motHSCInfo);
            }
        }

        /// <summary>
        /// Gets the GUID
        /// </summary>
        /// <returns>GUID_MotionHSCApplicationCIP</returns>
        public override Guid GetGuid()
        {
            return SuperTDBConstants.GUID_MotionHSCApplicationCIP;
        }

        /// <summary>
        /// Convert the byte data to MotionHSCInfo-Object properties that for MotionHSCApplicationCIP-Object when ToPackets
        /// </summary>
        /// <param name="data">the binary data</param>
        /// <param name="motHSCInfo">the target MotionHSCInfo to set properties</param>
        /// <param name="motionHSCindex">which index in the multiple data collection</param>
        private void FromPacketMOTHSCData(byte[] data, MotionHSCInfo motHSCInfo, int motionHSCindex)
        {
            // Entry i starts at word 1 + 3i. For example, i = 1 puts the axis ID at word 4 (byte
            // 8) and the mode at word 5 (byte 10).
            int wordPerMotHSCOffset = FirstMOTHSCOffset + (motionHSCindex * WordsPerMotionHSC);
            //Single word per motion spec
            int tmpOffset = wordPerMotHSCOffset * BytePerWord;
            motHSCInfo.MotionHSCAxisID = BigEndian.SwapUInt16(BitConverter.ToUInt16(data, tmpOffset));
            tmpOffset = (FirstMOTHSCOffset + wordPerMotHSCOffset) * BytePerWord;
            motHSCInfo.MotionHSCApplicationMode = (eMotionHscMode)BigEndian.SwapUInt16(BitConverter.ToUInt16(data, tmpOffset));
        }

        /// <summary>
        /// Convert the header of the byte data to MotionHSCApplicationCIP-Object properties when ToPackets
        /// </summary>
        /// <param name="data">the binary data</param>
        private void ToPacketFileHeader(byte[] data)
        {
            // The header count is refreshed from the list on every write.
            MotionHSCNum = System.Convert.ToUInt16(this.configuredMotionHSC.Count());
            WriteToBit(data, BitConverter.GetBytes(BigEndian.SwapUInt16(MotionHSCNum)), 0, 2);
        }

        /// <summary>
        /// Convert the MotionHSCApplicationCIP-Object properties to the byte data when ToPackets
        /// </summary>
        /// <param name="data">the binary data</param>
        /// <param name="motHSCIndex">which index in the multiple data collection</param>
        private void ToPacketMOTHSCData(byte[] data, int motHSCIndex)
        {
            ushort axisId = Convert.ToUInt16(this.configuredMotionHSC[motHSCIndex].MotionHSCAxisID);
            int wordPerMotHSCOffset = FirstMOTHSCOffset + (motHSCIndex * WordsPerMotionHSC);
            //make sure all the properties writes are word aligined
            int wordOffset = wordPerMotHSCOffset * BytePerWord;
            WriteToBit(data, BitConverter.GetBytes(BigEndian.SwapUInt16(axisId)), wordOffset, 2);
            wordOffset = (FirstMOTHSCOffset + wordPerMotHSCOffset) * BytePerWord;
            WriteToBit(data, BitConverter.GetBytes(BigEndian.SwapUInt16(Convert.ToUInt16(this.configuredMotionHSC[motHSCIndex].MotionHSCApplicationMode))), wordOffset, 2);
        }

        /// <summary>
        /// Set the byte source values to the destination values for the destination index and source index
        /// </summary>
        /// <param name="destination">destination data</param>
        /// <param name="source">source data</param>
        /// <param name="byteIndex">old values' index</param>
        /// <param name="byteCount">the count of the count bytes</param>
        private void WriteToBit(byte[] destination, byte[] source, int byteIndex, int byteCount)
        {
            if (byteIndex > destination.Length)
            {
                return;
            }

            for (int index = 0; index < byteCount; index++)
            {
                if (index < source.Length) // from the lowest byte, if the highest bytes out of the source, zero default
                {
                    // Bytes are ORed into the destination rather than assigned. Positions beyond
                    // the source length are left unchanged.
                    destination[byteIndex + index] |= source[index];
                }
            }
        }

        /// <summary>
        /// Transfer the uniteY value to the real axis index according SPC protocol
        /// </summary>
        /// <param name="slotId">the uniteX value binding the slot</param>
        /// <returns>the real axis index</returns>
        private ushort GetAxisIdBySlotId(int slotId)
        {
            // The axis ID is 0x2000 | ((slot + 1) << 8); for example, slot 0 gives 0x2100 and slot
            // 2 gives 0x2300.
            return Convert.ToUInt16((0x2000) | ((slotId + 1) << 8));
        }

        /// <summary>
        /// Add an hsc axis configuration to the configuredMotionHSC collection
        /// </summary>
        /// <param name="slotId">the unite coordinates</param>
        /// <param name="hscMode">the HSC mode configuration</param>
        public void AddHscAxis(int slotId, eMotionHscMode hscMode)
        {
            ushort axisId = this.GetAxisIdBySlotId(slotId);
            // Adding a slot that already has an axis does nothing, and its existing mode is kept.
            MotionHSCInfo newHscAxis = this.ConfiguredMotionHSC.FirstOrDefault(hscAxis => hscAxis.MotionHSCAxisID == axisId);
            if (newHscAxis == null)
            {
                newHscAxis = new MotionHSCInfo(axisId, hscMode);
                this.configuredMotionHSC.Add(newHscAxis);
            }
        }

        /// <summary>
        /// Remove an hsc axis configuration to the configuredMotionHSC collection
        /// </summary>
        /// <param name="slotId">he unite coordinates</param>
        public void RemoveHscAxis(int slotId)
        {
            ushort axisId = this.GetAxisIdBySlotId(slotId);
            MotionHSCInfo removeHscAxis = this.ConfiguredMotionHSC.FirstOrDefault(hscAxis => hscAxis.MotionHSCAxisID == axisId);
            // A slot with no configured axis is ignored.
            if (removeHscAxis != null)
            {
                this.configuredMotionHSC.Remove(removeHscAxis);
            }
        }
        #endregion Methods
    }
}

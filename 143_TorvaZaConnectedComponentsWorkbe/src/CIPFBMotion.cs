using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using SELDALOR.Micro800.Motion;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationServiceInterface;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
    /// <summary>
    /// The feedback-axis motion configuration (axes counted by plug-in high speed counters), sent to and
    /// from the controller as a file, next to the PTO motion file (file instance 329) of CIPMotion.
    /// Its data: the number of axes and the motion engine interval, then each configured axis.
    /// </summary>
    [Serializable]
    [TypeVersion("1.0")]
    public class CIPFBMotion : CIPFile
    {
        /// <summary>The file instance: the one after the PTO motion file.</summary>
        private const ushort FBMotionFileInstance = 330;
        /// <summary>
        /// UserPositionUnit is a fixed 16-byte field, zero-padded when shorter; texts longer than
        /// 16 characters are cut.
        /// </summary>
        private const int UserPositionUnitLength = 16;

        /// <summary>
        /// Not stored; after deserialization the property reloads it from SuperTDB.Instance.
        /// </summary>
        [NonSerialized]
        private FBMotionTDB fbMotionTDB;

        private List<FBAxis> configuredFBAxis = new List<FBAxis>();

        public CIPFBMotion()
            : base(FBMotionFileInstance, 4u)
        {
        }

        public CIPFBMotion(FBMotionTDB fbMotion)
            : base(FBMotionFileInstance, 4u)
        {
            this.fbMotionTDB = fbMotion;
            if (fbMotion != null && fbMotion._McEngInterval != null)
            {
                // The default interval comes from the metadata's Def; Convert throws if Def does
                // not fit a ushort.
                this.McEngInterval = Convert.ToUInt16(fbMotion._McEngInterval.Def);
            }
        }

        public FBMotionTDB FBMotionTDB
        {
            get
            {
                if (fbMotionTDB == null)
                {
                    fbMotionTDB = SuperTDB.Instance.FBMotion;
                }
                return fbMotionTDB;
            }
        }

        public UInt16 McEngInterval { get; set; }

        /// <summary>The configured feedback axes.</summary>
        public List<FBAxis> ConfiguredFBAxis
        {
            get { return configuredFBAxis; }
        }

        public void AddFBAxis(FBAxis axis)
        {
            configuredFBAxis.Add(axis);
        }

        public void RemoveFBAxis(FBAxis axis)
        {
            configuredFBAxis.Remove(axis);
        }

        public void ClearFBAxis()
        {
            configuredFBAxis.Clear();
        }

        public FBAxis GetConfiguredFBAxis(ushort logicalAxisId)
        {
            // Returns the first match, so a second axis with the same id is never found here.
            return configuredFBAxis.FirstOrDefault(axis => axis.LogicalAxisId == logicalAxisId);
        }

        public FBAxis GetConfiguredAxis(string name)
        {
            // Names match ordinal and ignoring case, so "Axis1" finds "AXIS1".
            return configuredFBAxis.FirstOrDefault(axis => String.Compare(axis.Name, name, StringComparison.OrdinalIgnoreCase) == 0);
        }

        public override Guid GetGuid()
        {
            return SuperTDBConstants.GUID_CIPFBMotion;
        }

        public override string GetDescription()
        {
            return "Feedback Motion Configuration";
        }

        public override IUploadDownloadInfo GetUploadDownloadInfo(eUploadDownload uploadDownloadType)
        {
            Guid verb = uploadDownloadType == eUploadDownload.Download ? SuperTDBConstants.GUID_Download : SuperTDBConstants.GUID_Upload;
            // Only the verb depends on the direction; both use the same sequence.
            return new UploadDownloadInfo(uploadDownloadType, new List<Guid> { verb }, Constants.Sequence_FBMotionConfig);
        }

        /// <summary>Big-endian: axis count, engine interval, then each axis.</summary>
        public override byte[] ToPacket(ICIPServiceCommand cmd)
        {
            using (MemoryStream stream = new MemoryStream())
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                // Each axis takes 12 words, 6 floats, 16 unit bytes, a 2-byte name length and the
                // name, 66 bytes plus the name. For example, one axis named "Axis1" makes 4 + 66 +
                // 5 = 75 bytes.
                writer.Write(BigEndian.SwapUInt16((ushort)configuredFBAxis.Count));
                writer.Write(BigEndian.SwapUInt16(McEngInterval));
                foreach (FBAxis axis in configuredFBAxis)
                {
                    writer.Write(BigEndian.SwapUInt16(axis.LogicalAxisId));
                    writer.Write(BigEndian.SwapUInt16(axis.PhysicalId.ID));
                    writer.Write(BigEndian.SwapUInt16(Convert.ToUInt16(axis.AxisActivationFlag)));
                    writer.Write(BigEndian.SwapUInt16(Convert.ToUInt16(axis.PairingFlag)));
                    writer.Write(BigEndian.SwapUInt16(axis.PairedPtoID));
                    writer.Write(BigEndian.SwapUInt16((ushort)axis.CountingMode));
                    writer.Write(BigEndian.SwapUInt16((ushort)axis.TouchProEn));
                    writer.Write(BigEndian.SwapUInt16((ushort)axis.ActivationLevelTouchProb));
                    writer.Write(BigEndian.SwapUInt16((ushort)axis.UpperSoftLimitFlag));
                    writer.Write(BigEndian.SwapUInt16((ushort)axis.LowerSoftLimitFlag));
                    writer.Write(BigEndian.SwapUInt16((ushort)axis.RotaryMode));
                    writer.Write(BigEndian.SwapUInt16(axis.NumberOfPLSConfiguration));
                    writer.Write(BigEndian.SwapSingle(axis.StepsPerRev));
                    writer.Write(BigEndian.SwapSingle(axis.TravelPerRev));
                    writer.Write(BigEndian.SwapSingle(axis.UpperSWLimitValue));
                    writer.Write(BigEndian.SwapSingle(axis.LowerSWLimitValue));
                    writer.Write(BigEndian.SwapSingle(axis.UpperRotarySetting));
                    writer.Write(BigEndian.SwapSingle(axis.LowerRotarySetting));
                    byte[] unit = new byte[UserPositionUnitLength];
                    // Only ASCII is written, so non-ASCII characters become '?'. Unused bytes stay
                    // zero, and FromPacket trims them.
                    Encoding.ASCII.GetBytes(axis.UserPositionUnit ?? string.Empty, 0, Math.Min(UserPositionUnitLength, (axis.UserPositionUnit ?? string.Empty).Length), unit, 0);
                    writer.Write(unit);
                    // The length is a character count, which equals the byte count only because
                    // ASCII writes one byte per character.
                    writer.Write(BigEndian.SwapUInt16((ushort)(axis.Name ?? string.Empty).Length));
                    writer.Write(Encoding.ASCII.GetBytes(axis.Name ?? string.Empty));
                }
                writer.Flush();
                // FileSize always follows the last packet built.
                FileSize = (uint)stream.Length;
                return stream.ToArray();
            }
        }

        public override void FromPacket(ICIPServiceCommand cmd, byte[] data)
        {
            using (BinaryReader reader = new BinaryReader(new MemoryStream(data)))
            {
                // Reads have to mirror ToPacket field for field; any change to one side must be
                // made to the other.
                int count = BigEndian.SwapUInt16(reader.ReadUInt16());
                McEngInterval = BigEndian.SwapUInt16(reader.ReadUInt16());
                // An upload replaces the axes. A short packet throws EndOfStreamException partway
                // through, leaving only the axes read so far.
                configuredFBAxis.Clear();
                for (int i = 0; i < count; i++)
                {
                    FBAxis axis = new FBAxis(this);
                    axis.LogicalAxisId = BigEndian.SwapUInt16(reader.ReadUInt16());
                    axis.PhysicalId = new MotionAxisPhysicalID(BigEndian.SwapUInt16(reader.ReadUInt16()));
                    // Any nonzero word counts as set.
                    axis.AxisActivationFlag = BigEndian.SwapUInt16(reader.ReadUInt16()) != 0;
                    axis.PairingFlag = BigEndian.SwapUInt16(reader.ReadUInt16()) != 0;
                    axis.PairedPtoID = BigEndian.SwapUInt16(reader.ReadUInt16());
                    // The enum casts keep any number, even one the enum doesn't name.
                    axis.CountingMode = (CountingMode)BigEndian.SwapUInt16(reader.ReadUInt16());
                    axis.TouchProEn = (UseSelection)BigEndian.SwapUInt16(reader.ReadUInt16());
                    axis.ActivationLevelTouchProb = (ActiveLevel)BigEndian.SwapUInt16(reader.ReadUInt16());
                    axis.UpperSoftLimitFlag = (SoftwareLimitUse)BigEndian.SwapUInt16(reader.ReadUInt16());
                    axis.LowerSoftLimitFlag = (SoftwareLimitUse)BigEndian.SwapUInt16(reader.ReadUInt16());
                    axis.RotaryMode = (RotaryMode)BigEndian.SwapUInt16(reader.ReadUInt16());
                    axis.NumberOfPLSConfiguration = BigEndian.SwapUInt16(reader.ReadUInt16());
                    axis.StepsPerRev = BigEndian.SwapSingle(reader.ReadSingle());
                    axis.TravelPerRev = BigEndian.SwapSingle(reader.ReadSingle());
                    axis.UpperSWLimitValue = BigEndian.SwapSingle(reader.ReadSingle());
                    axis.LowerSWLimitValue = BigEndian.SwapSingle(reader.ReadSingle());
                    axis.UpperRotarySetting = BigEndian.SwapSingle(reader.ReadSingle());
                    axis.LowerRotarySetting = BigEndian.SwapSingle(reader.ReadSingle());
                    axis.UserPositionUnit = Encoding.ASCII.GetString(reader.ReadBytes(UserPositionUnitLength)).TrimEnd('\0');
                    int nameLength = BigEndian.SwapUInt16(reader.ReadUInt16());
                    axis.Name = Encoding.ASCII.GetString(reader.ReadBytes(nameLength));
                    configuredFBAxis.Add(axis);
                }
            }
        }
    }
}

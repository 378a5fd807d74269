using System;
using System.Runtime.InteropServices;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationServiceInterface;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;
using System.Collections.Generic;

namespace SELDALOR.Micro800.Motion
{
    [TypeVersion("2.0")]
    public class CIPMotionEngineDiag : CIPFile
    {
        public CIPMotionEngineDiag()
            : base(330, 16)
        {
            AxisNum = 0;
            MajorRev = 0;
            MinorRev = 0;
            LastEngExeTime = 0;
            MaxEngExeTime = 0;
            LastEngExeInterval = 0;
            MaxEngExeInterval = 0;
        }

        /// <summary>
        /// Gets or sets the Axis number.
        /// </summary>
        public ushort AxisNum
        {
            get;
            set;

        }

        /// <summary>
        /// Gets or sets the application major revision
        /// </summary>
        public ushort MajorRev
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the application minor revision
        /// </summary>
        public ushort MinorRev
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the last motion engine cycle execution time
        /// </summary>
        public ushort LastEngExeTime
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the maximum motion engine cycle execution time
        /// </summary>
        public ushort MaxEngExeTime
        {
            get;
            set;
        }
        
        /// <summary>
        /// Gets or sets the last motion engine cycle execution interval time
        /// </summary>
        public ushort LastEngExeInterval
        {
            get;
            set;
        }
        
        /// <summary>
        /// Gets or sets the maximum motion engine cycle execution interval time
        /// </summary>
        public ushort MaxEngExeInterval
        {
            get;
            set;
        }

        /// <summary>
        /// <see cref="CIPFileObject.GetUploadDownloadInfo(eUploadDownload)"/>
        /// </summary>
        public override IUploadDownloadInfo GetUploadDownloadInfo(eUploadDownload uploadDownloadType)
        {
            // Only upload is supported; any other direction returns null, so this block is never
            // downloaded.
            if (uploadDownloadType == eUploadDownload.Upload)
                return new UploadDownloadInfo(eUploadDownload.Upload, new List<Guid>() { SuperTDBConstants.GUID_Upload }, 22);

            return null;
        }

        /// <summary>
        /// Reads packet content parsed from device and initializes data block
        /// </summary>
        public override void FromPacket(ICIPServiceCommand cmd, byte[] data)
        {
            // Each field is a 16-bit word stored most significant byte first, so it is read
            // little-endian and then byte-swapped. The words sit at offsets 0, 2, 4, 6, 8 and 10,
            // so data must hold at least 12 bytes.
            AxisNum = BigEndian.SwapUInt16(BitConverter.ToUInt16(data, 0));

            /// MajorRev occupies lower 8 bits of the total two bytes data
            MajorRev = Convert.ToUInt16(BitConverter.GetBytes(BigEndian.SwapUInt16(BitConverter.ToUInt16(data, 2)))[0]);
            /// MinorRev occupies upper 8 bits of the total two bytes data
            MinorRev = Convert.ToUInt16(BitConverter.GetBytes(BigEndian.SwapUInt16(BitConverter.ToUInt16(data, 2)))[1]);

            LastEngExeTime = BigEndian.SwapUInt16(BitConverter.ToUInt16(data, 4));
            MaxEngExeTime = BigEndian.SwapUInt16(BitConverter.ToUInt16(data, 6));
            LastEngExeInterval = BigEndian.SwapUInt16(BitConverter.ToUInt16(data, 8));
            MaxEngExeInterval = BigEndian.SwapUInt16(BitConverter.ToUInt16(data, 10));
        }

        public override Guid GetGuid() { return SuperTDBConstants.GUID_CIPMotionEngineDiag; }

        /// <summary>
        /// The hash comes from the base only, so two equal objects still hash alike even though
        /// Equals also compares the diagnostic fields.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            bool eq = false;
            // Equality requires the base comparison to pass first, then all seven diagnostic words
            // to match.
            if (ReferenceEquals(this, obj))
            {
                eq = true;
            }
            else if (base.Equals(obj))
            {
                CIPMotionEngineDiag other = obj as CIPMotionEngineDiag;
                if (null != other)
                {
                    eq = other.AxisNum == AxisNum &&
                         other.MajorRev == MajorRev &&
                         other.MinorRev == MinorRev &&
                         other.LastEngExeTime == LastEngExeTime &&
                         other.MaxEngExeTime == MaxEngExeTime &&
                         other.LastEngExeInterval == LastEngExeInterval &&
                         other.MaxEngExeInterval == MaxEngExeInterval
                         ;
                }
            }
            return eq;
        }
    }
}

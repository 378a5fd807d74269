using System;
using System.Collections.Generic;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationServiceInterface;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;

namespace SELDALOR.Micro800.Motion
{
    /// <summary>
    /// CIPMotionStatus
    /// </summary>
    [TypeVersion("2.0")]
    public class CIPMotionStatus : CIPFile
    {
        /// <summary>
        /// Creates a CIPMotionStatus object.
        /// </summary>
        /// <param name="fileInstance">The fileInstance refers to the File ID and at the same
        /// time, that ID is the axis ID. Preprocess it before asssigning.</param>
        public CIPMotionStatus(ushort fileInstance)
            : base(fileInstance, 32)
        {
            // File instances start at 334 for axis 0, so instance 336 gives AxisID 2. Because the
            // subtraction is cast unchecked, an instance below 334 wraps around: 333 gives 65535.
            const int FILE_ID_START = 334;
            AxisID = (ushort)(fileInstance - FILE_ID_START);

            AxisErrorFlag = false;
            ConstantVelocityFlag = false;
            AcceleratingFlag = false;
            DeceleratingFlag = false;
            // AxisHomedStatus is not set here, so it starts at false.
            AxisState = 0;
            ErrorID = 0;
            TargetPositionValue = 0.00f;
            CommandedPositionValue = 0.00f;
            TargetVelocity = 0.00f;
            CommandedVelocity = 0.00f;
        } // CIPMotionStatus

        #region member properties
        /// <summary>
        /// Axis ID. 
        /// </summary>
        public ushort AxisID
        {
            get;
            set;
        } // AxisID

        /// <summary>
        /// Axis error flag. (Corresponds to Bit #15 of Axis Status.)
        /// </summary>
        public bool AxisErrorFlag
        {
            get;
            set;
        } // AxisErrorFlag

        /// <summary>
        /// Axis homed flag. (Corresponds to Bit #14 of Axis Status.)
        /// </summary>
        public bool AxisHomedStatus
        {
            get;
            set;
        } // AxisHomedStatus

        /// <summary>
        /// Constant Velocity Flag. (Corresponds to Bit #10 of Axis Status.)
        /// </summary>
        public bool ConstantVelocityFlag
        {
            get;
            set;
        } // ConstantVelocityFlag

        /// <summary>
        /// Accelerating Flag. (Corresponds to Bit #9 of Axis Status.)
        /// </summary>
        public bool AcceleratingFlag
        {
            get;
            set;
        } // AcceleratingFlag

        /// <summary>
        /// Decelarating Flag. (Corresponds to Bit #8 of Axis Status.)
        /// </summary>
        public bool DeceleratingFlag
        {
            get;
            set;
        } // DeceleratingFlag

        /// <summary>
        /// Axis State.
        /// </summary>
        public MotionControl AxisState
        {
            get;
            set;
        } // AxisState

        /// <summary>
        /// Error ID.
        /// </summary>
        public ushort ErrorID
        {
            get;
            set;
        } // ErrorID

        /// <summary>
        /// 32-bit IEEE Single-Precision Floating-Point attributes.
        /// </summary>
        public float TargetPositionValue
        {
            get;
            set;
        } // TargetPositionValue

        public float CommandedPositionValue
        {
            get;
            set;
        } // CommandedPositionValue

        public float TargetVelocity
        {
            get;
            set;
        } // TargetVelocity

        public float CommandedVelocity
        {
            get;
            set;
        } // CommandedVelocity
        #endregion member properties

        /// <summary>
        /// Return upload or download information about this class.
        /// </summary>
        /// <param name="uploadDownloadType"></param>
        /// <returns></returns>
        public override IUploadDownloadInfo GetUploadDownloadInfo(eUploadDownload uploadDownloadType)
        {
            switch (uploadDownloadType)
            {
                case eUploadDownload.Upload:
                    // Only upload is described. Any other request returns null.
                    IUploadDownloadInfo uploadDownloadInfo = new UploadDownloadInfo(eUploadDownload.Upload, new List<Guid>() { SuperTDBConstants.GUID_Upload }, 24);
                    return uploadDownloadInfo;

                case eUploadDownload.Download:
                default:
                    // Not supported
                    break;
            }

            return null;
        } // GetUploadDownloadInfo

        /// <summary>
        /// File may span multiple packets. This function Reads a packet from reader and
        /// appends to whatever has already been read.
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="data"></param>
        public override void FromPacket(ICIPServiceCommand cmd, byte[] data)
        {
            // Axis ID
            AxisID = BigEndian.SwapUInt16(BitConverter.ToUInt16(data, 0));

            // Axis Status
            const byte AXIS_ERROR_FLAG_POSITION = 15; // defined in DCN
            const byte AXIS_HOMED_STATUS_FLAG_POSITION = 14; // defined in DCN
            const byte CONSTANT_VELOCITY_FLAG = 10; // defined in DCN
            const byte ACCELERATING_FLAG = 9; // defined in DCN
            const byte DECELERATING_FLAG = 8; // defined in DCN

            // The status word is big-endian on the wire and is swapped into host order. The flags
            // come from its high byte (bits 8-15). For example, 0x8403 sets the error flag and the
            // constant-velocity flag, with axis state 3.
            ushort axisStatus = BigEndian.SwapUInt16(BitConverter.ToUInt16(data, 2));
            AxisErrorFlag = BitMath.BitIsSet(axisStatus, AXIS_ERROR_FLAG_POSITION);
            AxisHomedStatus = BitMath.BitIsSet(axisStatus, AXIS_HOMED_STATUS_FLAG_POSITION);
            ConstantVelocityFlag = BitMath.BitIsSet(axisStatus, CONSTANT_VELOCITY_FLAG);
            AcceleratingFlag = BitMath.BitIsSet(axisStatus, ACCELERATING_FLAG);
            DeceleratingFlag = BitMath.BitIsSet(axisStatus, DECELERATING_FLAG);

            //  Axis State
            AxisState = (MotionControl)Convert.ToUInt16(BitConverter.GetBytes(BigEndian.SwapUInt16(BitConverter.ToUInt16(data, 2)))[0]);

            // Error ID.
            ErrorID = BigEndian.SwapUInt16(BitConverter.ToUInt16(data, 4));

            // All four floats are big-endian single-precision values and are swapped before use.
            TargetPositionValue = BigEndian.SwapSingle(BitConverter.ToSingle(data, 8));
            CommandedPositionValue = BigEndian.SwapSingle(BitConverter.ToSingle(data, 12));
            TargetVelocity = BigEndian.SwapSingle(BitConverter.ToSingle(data, 16));
            CommandedVelocity = BigEndian.SwapSingle(BitConverter.ToSingle(data, 20));
        } // FromPacket

        /// <summary>
        /// Get the unique identifier for metadata.
        /// </summary>
        /// <returns></returns>
        public override Guid GetGuid()
        {
            return SuperTDBConstants.GUID_CIPMotionStatus;
        } // GetGuid

        public override int GetHashCode()
        {
            return base.GetHashCode();
        } // GetHashCode

        /// <summary>
        /// The float fields are compared with ==, so a NaN position or velocity makes an object
        /// unequal even to a copy of itself.
        /// </summary>
        public override bool Equals(object obj)
        {
            bool equals = false;
            if (object.ReferenceEquals(this, obj))
            {
                equals = true;
            }
            else
            {
                if (base.Equals(obj))
                {
                    CIPMotionStatus cmd = obj as CIPMotionStatus;
                    if (cmd != null)
                    {
                        equals = (cmd.AxisID == AxisID
                            && cmd.AxisErrorFlag == AxisErrorFlag
                            && cmd.AxisHomedStatus == AxisHomedStatus
                            && cmd.ConstantVelocityFlag == ConstantVelocityFlag
                            && cmd.AcceleratingFlag == AcceleratingFlag
                            && cmd.DeceleratingFlag == DeceleratingFlag
                            && cmd.AxisState == AxisState
                            && cmd.ErrorID == ErrorID
                            && cmd.TargetPositionValue == TargetPositionValue
                            && cmd.CommandedPositionValue == CommandedPositionValue
                            && cmd.TargetVelocity == TargetVelocity
                            && cmd.CommandedVelocity == CommandedVelocity);
                    }
                }
            }

            return equals;
        } // Equals

        /// <summary>
        /// A method to deep copy CIPMotionStatus object.
        /// </summary>
        /// <param name="obj"></param>
        public void DeepCopy(CIPMotionStatus obj)
        {
            AxisID = obj.AxisID;
            AxisErrorFlag = obj.AxisErrorFlag;
            AxisHomedStatus = obj.AxisHomedStatus;
            ConstantVelocityFlag = obj.ConstantVelocityFlag;
            AcceleratingFlag = obj.AcceleratingFlag;
            DeceleratingFlag = obj.DeceleratingFlag;
            AxisState = obj.AxisState;
            ErrorID = obj.ErrorID;
            TargetPositionValue = obj.TargetPositionValue;
            CommandedPositionValue = obj.CommandedPositionValue;
            TargetVelocity = obj.TargetVelocity;
            CommandedVelocity = obj.CommandedVelocity;
        } // DeepCopy
    } // end class CIPMotionStatus
} // SELDALOR.Micro800.Motion

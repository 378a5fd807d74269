/*
 * Holds the serial ASCII driver settings of one CIP object instance and moves them between the
 * device and the model. FromPacket fills the properties from a fixed-offset block read back from
 * the device. ActionToServiceConversion turns a Set action into one SetAttributeSingle command per
 * attribute. GetUploadDownloadInfo tells the caller which verbs to run and at which sequence. The
 * count setters and BufferSize silently ignore out-of-range values, so the previous value stays.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationServiceInterface;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using System.ComponentModel;
using System.Security.Cryptography;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
    [Serializable]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [TypeVersion("1.0")]
    public class ASCIIComDriverObject : CIPObject
    {
        /// <summary>
        /// Sent as one byte and read back by a plain cast, so the device sees the underlying values
        /// 0, 1 and 2; each alias shares one of those values and compares equal to it.
        /// </summary>
        public enum eDeletionMode : byte
        {
            IGNORE = 0,
            CRT = 1,
            PRINTER = 2,
            // Added for 136: its names for the modes above (its page shows them as CRT, Ignore and Printer).
            Character = CRT,
            Cancel = IGNORE,
            Printer = PRINTER,
        };
        protected ushort numTermiChars;
        protected ushort numAppendChars;
        private ushort bufferSize;

        /// <summary>
        /// The parameterless form uses instance 2. XON/XOFF and echo start off, deletion starts at
        /// IGNORE, and both termination and append bytes start as 13, 10 (CR, LF in ASCII).
        /// BufferSize is 58*1+24 = 82, inside the 0-1024 range the setter accepts.
        /// </summary>
        public ASCIIComDriverObject() : base(163, 2)
        {
            XONXOFFEnable = false;
            DeletionMode = eDeletionMode.IGNORE;
            EchoMode = false;
            NumTermiChars = 2;
            TermiChars = new byte[] { 13, 10 };
            NumAppendChars = 2;
            AppendChars = new byte[] { 13, 10 };
            BufferSize = 58 * 1 + 24;
        }

        public ASCIIComDriverObject(ushort instance) : base(163, instance)
        {
            XONXOFFEnable = false;
            DeletionMode = eDeletionMode.IGNORE;
            EchoMode = false;
            NumTermiChars = 2;
            TermiChars = new byte[] { 13, 10 };
            NumAppendChars = 2;
            AppendChars = new byte[] { 13, 10 };
            BufferSize = 58 * 1 + 24;
        }


        [Category("ASCII Driver Settings")]
        [Description("Identifies whether or not XON/XOFF functionality is enabled")]
        public bool XONXOFFEnable
        {
            get;
            set;
        }

        [Category("ASCII Driver Settings")]
        [Description("Identifies how ASCII delete character are interpreted")]
        public eDeletionMode DeletionMode
        {
            get;
            set;
        }

        [Category("ASCII Driver Settings")]
        [Description("Identifies whether or not to echo characters")]
        public bool EchoMode
        {
            get;
            set;
        }

        [Category("ASCII Driver Settings")]
        [Description("Number of characters in the termination character attribute array")]
        public ushort NumTermiChars
        {
            get
            {
                return numTermiChars;
            }
            set
            {
                // A ushort is never negative, so only the upper bound matters: 0, 1 or 2 is
                // stored, and 3 or more leaves the old count unchanged without an error.
                if (value >= 0 && value <= 2)
                {
                    numTermiChars = value;
                }
            }
        }

        [Category("ASCII Driver Settings")]
        [Description("Termination characters defined for protocol")]
        public byte[] TermiChars
        {
            get;
            set;
        }

        [Category("ASCII Driver Settings")]
        [Description("Number of characters in the append character attribute array")]
        public ushort NumAppendChars
        {
            get
            {
                return numAppendChars;
            }
            set
            {
                if (value >= 0 && value <= 2)
                {
                    numAppendChars = value;
                }
            }
        }

        [Category("ASCII Driver Settings")]
        [Description("Append characters defined for protocol")]
        public byte[] AppendChars
        {
            get;
            set;
        }

        [Category("ASCII Driver Settings")]
        [Description("Size needed for ASCII buffer memory allocation.")]
        public ushort BufferSize
        {
            get
            {
                return bufferSize;
            }
            set
            {
                // Values up to 1024 are kept; assigning 2000 leaves the previous size, which is 82
                // after construction.
                if (value >= 0 && value <= 1024)
                {
                    bufferSize = value;
                }
            }
        }

        public override Guid GetGuid()
        {
            return SuperTDBConstants.GUID_ASCII;
        }
        
        /// <summary>
        /// Upload returns Set then Apply at sequence 8, but only when DeviceInfo holds a serial
        /// port object with this CIP instance whose ComDriver is ASCII; otherwise it returns null.
        /// Any type other than Upload takes the else branch and gets Get at sequence 8.
        /// </summary>
        public override IUploadDownloadInfo GetUploadDownloadInfo(eUploadDownload uploadDownloadType)
        {
            if (uploadDownloadType == eUploadDownload.Upload)
            {
                SerialPortObject serialPort =(SerialPortObject) DeviceInfo.Instance.FindObject(SuperTDBConstants.GUID_SerialPort, CIPInstance());
                if (serialPort != null && serialPort.ComDriver == SerialPortObject.eComDriver.ASCII)
                {
                    return new UploadDownloadInfo(eUploadDownload.Upload, new List<Guid>() { SuperTDBConstants.GUID_Set, SuperTDBConstants.GUID_Apply }, 8);
                }
            }
            else
            {
                return new UploadDownloadInfo(eUploadDownload.Download, new List<Guid>() { SuperTDBConstants.GUID_Get }, 8);
            }
            return null;
        }
        
        /// <summary>
        /// Reads a fixed layout: byte 0 XON/XOFF, 1 deletion mode, 2 echo, 3 termination count, 4-5
        /// termination bytes, 6 append count, 7-8 append bytes and 56-57 buffer size. Null throws
        /// ArgumentException. A block shorter than 58 bytes throws IndexOutOfRangeException
        /// partway, after the earlier properties have already changed.
        /// </summary>
        public override void FromPacket(ICIPServiceCommand cmd, byte[] data)
        {
            if (data == null)
            {
                throw new ArgumentException();
            }

            XONXOFFEnable = data[0] != 0x00;
            DeletionMode = (eDeletionMode)data[1];
            EchoMode = data[2] != 0x00;
            // Goes through the setter, so a count above 2 is dropped and the previous count stays.
            NumTermiChars = data[3];
            for (int i = 0; i < 2; ++i)
            {
                // Copies into the existing arrays, which must hold at least two bytes; both slots
                // are copied whatever the count says.
                TermiChars[i] = data[i + 4];
            }
            NumAppendChars = data[6];
            for(int i = 0; i < 2; ++i)
            {
                AppendChars[i] = data[i + 7];
            }
            // The bytes are combined in BitConverter's machine byte order, so on little-endian
            // hardware 0x52, 0x00 gives 82. Through the ushort cast, 0xFF, 0xFF gives 65535, which
            // the setter rejects.
            BufferSize = (ushort)BitConverter.ToInt16(new byte[2] { data[56], data[57] }, 0);
        }

        #region Byte array to ICIPServiceCommand converter methods

        public override List<ICIPServiceCommand> ActionToServiceConversion(Guid action)
        {
            if (SuperTDBConstants.GUID_Set == action)
            {
                return SetToServiceConversion();
            }

            return base.ActionToServiceConversion(action);
        }

        /// <summary>
        /// Recomputes both counts from the arrays before sending, which changes NumTermiChars and
        /// NumAppendChars as a side effect. Whole arrays are sent regardless of those counts.
        /// </summary>
        private List<ICIPServiceCommand> SetToServiceConversion()
        {
            List<ICIPServiceCommand> ret = new List<ICIPServiceCommand>();
            byte[] xonxoffEnable = new byte[] { (byte)(XONXOFFEnable ? 1 : 0) };
            byte[] deletionMode = new byte[] { (byte)DeletionMode };
            byte[] echoMode = new byte[] { (byte)(EchoMode ? 1 : 0) };

            NumTermiChars = AdjustLengthOfChars(TermiChars);
            byte[] numTemiCharsBuf = new byte[] { (byte)NumTermiChars };
            byte[] termiChars = TermiChars;

            NumAppendChars = AdjustLengthOfChars(AppendChars);
            byte[] numAppendCharsBuf = new byte[] { (byte)NumAppendChars };
            byte[] appendChars = AppendChars;

            byte[] bufferSize = BitConverter.GetBytes(BufferSize);

            ret.Add(SetAttributeSingle(this.Instance, 101, xonxoffEnable));
            ret.Add(SetAttributeSingle(this.Instance, 102, deletionMode));
            ret.Add(SetAttributeSingle(this.Instance, 103, echoMode));
            ret.Add(SetAttributeSingle(this.Instance, 104, numTemiCharsBuf));
            ret.Add(SetAttributeSingle(this.Instance, 105, termiChars));
            ret.Add(SetAttributeSingle(this.Instance, 106, numAppendCharsBuf));
            ret.Add(SetAttributeSingle(this.Instance, 107, appendChars));
            ret.Add(SetAttributeSingle(this.Instance, 109, bufferSize));

            return ret;
        }

        /// <summary>
        /// Returns the base hash; Equals also requires base.Equals, so it only narrows which
        /// objects count as equal.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (Object.ReferenceEquals(this, obj))
            {
                return true;
            }
            ASCIIComDriverObject another = obj as ASCIIComDriverObject;
            if (another == null)
            {
                return false;
            }
            // SequenceEqual compares the arrays by content and throws ArgumentNullException if
            // either side's array is null.
            return base.Equals(obj) &&
                XONXOFFEnable == another.XONXOFFEnable &&
                DeletionMode == another.DeletionMode &&
                EchoMode == another.EchoMode &&
                NumTermiChars == another.NumTermiChars &&
                TermiChars.SequenceEqual(another.TermiChars) &&
                NumAppendChars == another.NumAppendChars &&
                AppendChars.SequenceEqual(another.AppendChars) &&
                BufferSize == another.BufferSize;
        }

        /// <summary>
        /// Counts the chars that come before the first reserved char
        /// </summary>
        /// <param name="chars"></param>
        /// <returns></returns>
        private ushort AdjustLengthOfChars(byte[] chars)
        {
            // Stops at the first reserved byte, so with R as
            // PPICDConstants.ReservedAppendAndTermChars, {13, R} gives 1, {R, 10} gives 0 and {13,
            // 10} gives 2. It always reads two slots, so a shorter array throws.
            ushort realLen = 0;
            for (int i = 0; i < 2; i++)
            {
                if (chars[i] == PPICDConstants.ReservedAppendAndTermChars)
                {
                    break;
                }
                ++realLen;
            }
            return realLen;
        }
        #endregion
    }

    /// <summary>
    /// Holds what GetUploadDownloadInfo returns; the verbs list is stored as given, not copied.
    /// </summary>
    public class UploadDownloadInfo : IUploadDownloadInfo
    {
        public UploadDownloadInfo(eUploadDownload type, List<Guid> verbs, int sequence)
        {
            UploadDownloadType = type;
            Verbs = verbs;
            SequenceNumber = sequence;
        }

        public eUploadDownload UploadDownloadType { get; set; }
        public List<Guid> Verbs { get; private set; }
        public int SequenceNumber { get; set; }
    }
}

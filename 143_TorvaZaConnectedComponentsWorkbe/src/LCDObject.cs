/*
 * Models a CIP file object that holds control, status and key words, several ushort settings, a
 * text field CBS and PButtonActive, and converts it to and from a fixed 80-byte packet. Three
 * nested classes wrap the raw 16-bit words and expose single bits as bool properties. Most of
 * those bit setters are private, so outside code changes such bits only by assigning the whole
 * word. FromPacket and ToPacket share one field order: seven ushorts, 64 ASCII bytes for CBS, then
 * PButtonActive. LCDPresent is carried in neither the packet nor Equals.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationServiceInterface;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;
using System;
using System.Linq;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
    [Serializable, TypeVersion("1.0")]
    public class LCDObject : CIPFile
    {
        [Serializable]
        public class LCDControl
        {
            /// <summary>
            /// Bit masks within the control word; any bit not named here keeps whatever the raw
            /// ControlData value holds.
            /// </summary>
            protected const ushort BACKTIME_MASK = 0x200;
            protected const ushort BACKON_MASK   = 0x100;
            protected const ushort ESC_MASK      = 0x80;
            protected const ushort OK_MASK       = 0x40;
            protected const ushort JOG_MASK      = 0x8;
            protected const ushort CBM_MASK      = 0x4;

            private ushort controlWord;

            /// <summary>
            /// constructor
            /// </summary>
            public LCDControl()
            {
                // 0x100 equals BACKON_MASK, so a new control word has only BACKON set.
                this.controlWord = 0x100;
            }

            /// <summary>
            /// The raw word as read from or written to the packet; assigning it replaces every bit,
            /// including the bits behind the private setters.
            /// </summary>
            public ushort ControlData 
            {
                get { return controlWord; }
                set
                {
                    controlWord = value;
                }
            }
            public bool BACKTIME
            {
                get { return (((this.controlWord & BACKTIME_MASK) == 0) ? false : true); }
                set
                {
                    // Sets or clears one bit and keeps the rest; ~ promotes the value to int,
                    // hence the ushort cast. Starting from 0x100, setting BACKTIME gives 0x300,
                    // and clearing BACKON then gives 0x200.
                    this.controlWord = (ushort)(value ? this.controlWord | BACKTIME_MASK : this.controlWord & ~BACKTIME_MASK);
                }
            }
            public bool BACKON
            {
                get { return (((this.controlWord & BACKON_MASK) == 0) ? false : true); }
                set
                {
                    this.controlWord = (ushort)(value ? this.controlWord | BACKON_MASK : this.controlWord & ~BACKON_MASK);
                }
            }
            public bool ESC
            {
                get { return (((this.controlWord & ESC_MASK) == 0) ? false : true); }
                // ESC and OK are read-only from outside, so these bits change through ControlData.
                private set
                {
                    this.controlWord = (ushort)(value ? this.controlWord | ESC_MASK : this.controlWord & ~ESC_MASK);
                }
            }
            public bool OK
            {
                get { return (((this.controlWord & OK_MASK) == 0) ? false : true); }
                private set
                {
                    this.controlWord = (ushort)(value ? this.controlWord | OK_MASK : this.controlWord & ~OK_MASK);
                }
            }
            public bool JOG
            {
                get { return (((this.controlWord & JOG_MASK) == 0) ? false : true); }
                set
                {
                    this.controlWord = (ushort)(value ? this.controlWord | JOG_MASK : this.controlWord & ~JOG_MASK);
                }
            }
            public bool CBM
            {
                get { return (((this.controlWord & CBM_MASK) == 0) ? false : true); }
                set
                {
                    this.controlWord = (ushort)(value ? this.controlWord | CBM_MASK : this.controlWord & ~CBM_MASK);
                }
            }
        }
        [Serializable]
        public class LCDStatus
        {
            /// <summary>
            /// Every status bit is read-only from outside, and the word is filled from the packet
            /// through StatusData.
            /// </summary>
            protected const ushort WND_MASK = 0x80;
            protected const ushort ERR_MASK = 0x2;

            private ushort statusWord;

            public LCDStatus()
            {
                this.statusWord = 0;
            }

            public ushort StatusData
            {
                get { return statusWord; }
                set
                {
                    statusWord = value;
                }
            }
            public bool WND
            {
                get { return (((this.statusWord & WND_MASK) == 0) ? false : true); }
                private set
                {
                    this.statusWord = (ushort)(value ? this.statusWord | WND_MASK : this.statusWord & ~WND_MASK);
                }
            }
            public bool ERR
            {
                get { return (((this.statusWord & ERR_MASK) == 0) ? false : true); }
                private set
                {
                    this.statusWord = (ushort)(value ? this.statusWord | ERR_MASK : this.statusWord & ~ERR_MASK);
                }
            }
        }
        [Serializable]
        public class LCDKey
        {
            /// <summary>
            /// Each key uses one bit of the low byte, from LKY at bit 0 up to CKYL at bit 7. All of
            /// these flags are read-only from outside and reflect KeyData.
            /// </summary>
            protected const ushort CKYL_MASK = 0x80;
            protected const ushort EKYL_MASK = 0x40;
            protected const ushort CKY_MASK  = 0x20;
            protected const ushort EKY_MASK  = 0x10;
            protected const ushort DKY_MASK  = 0x8;
            protected const ushort UKY_MASK  = 0x4;
            protected const ushort RKY_MASK  = 0x2;
            protected const ushort LKY_MASK  = 0x1;

            private ushort keyWord;
            
            public LCDKey()
            {
                this.keyWord = 0;
            }

            public ushort KeyData
            {
                get { return keyWord; }
                set
                {
                    keyWord = value;
                }
            }
            public bool CKYL
            {
                get { return (((this.keyWord & CKYL_MASK) == 0) ? false : true); }
                private set
                {
                    this.keyWord = (ushort)(value ? this.keyWord | CKYL_MASK : this.keyWord & ~CKYL_MASK);
                }
            }
            public bool EKYL
            {
                get { return (((this.keyWord & EKYL_MASK) == 0) ? false : true); }
                private set
                {
                    this.keyWord = (ushort)(value ? this.keyWord | EKYL_MASK : this.keyWord & ~EKYL_MASK);
                }
            }
            public bool CKY
            {
                get { return (((this.keyWord & CKY_MASK) == 0) ? false : true); }
                private set
                {
                    this.keyWord = (ushort)(value ? this.keyWord | CKY_MASK : this.keyWord & ~CKY_MASK);
                }
            }
            public bool EKY
            {
                get { return (((this.keyWord & EKY_MASK) == 0) ? false : true); }
                private set
                {
                    this.keyWord = (ushort)(value ? this.keyWord | EKY_MASK : this.keyWord & ~EKY_MASK);
                }
            }
            public bool DKY
            {
                get { return (((this.keyWord & DKY_MASK) == 0) ? false : true); }
                private set
                {
                    this.keyWord = (ushort)(value ? this.keyWord | DKY_MASK : this.keyWord & ~DKY_MASK);
                }
            }
            public bool UKY
            {
                get { return (((this.keyWord & UKY_MASK) == 0) ? false : true); }
                private set
                {
                    this.keyWord = (ushort)(value ? this.keyWord | UKY_MASK : this.keyWord & ~UKY_MASK);
                }
            }
            public bool RKY
            {
                get { return (((this.keyWord & RKY_MASK) == 0) ? false : true); }
                private set
                {
                    this.keyWord = (ushort)(value ? this.keyWord | RKY_MASK : this.keyWord & ~RKY_MASK);
                }
            }
            public bool LKY
            {
                get { return (((this.keyWord & LKY_MASK) == 0) ? false : true); }
                private set
                {
                    this.keyWord = (ushort)(value ? this.keyWord | LKY_MASK : this.keyWord & ~LKY_MASK);
                }
            }

        }

        #region Constructor
        /// <summary>
        /// 80 is the byte count of the packet laid out below: seven ushorts (14 bytes), 64 CBS
        /// bytes and 2 bytes for PButtonActive.
        /// </summary>
        public LCDObject():base(313, 80u)
        {
            this.Control = new LCDControl();
            this.Status = new LCDStatus();
            this.Key = new LCDKey();
            // CBS starts empty, so ToPacket emits 64 zero bytes for it until it is set.
            this.CBS = String.Empty;
            this.TO = 0;
            this.ERN = 0;
            this.CNST = 25;
            this.BKTM = 30;
            this.PButtonActive = 1;
        }
        #endregion

        #region Property
        public LCDControl Control
        {
            get;
            set;
        }
        public LCDStatus Status
        {
            get;
            set;
        }
        public LCDKey Key
        {
            get;
            set;
        }
        public ushort TO
        {
            get;
            set;
        }
        /// <summary>
        /// Within this class ERN is assigned only in the constructor and in FromPacket.
        /// </summary>
        public ushort ERN
        {
            get;
            private set;
        }
        public ushort CNST
        {
            get;
            set;
        }
        public ushort BKTM
        {
            get;
            set;
        }
        public string CBS
        {
            get;
            set;
        }
        public ushort PButtonActive
        {
            get;
            set;
        }
        public bool LCDPresent
        {
            get;
            set;
        }
        #endregion

        #region CIPFILE

        public override IUploadDownloadInfo GetUploadDownloadInfo(eUploadDownload uploadDownloadType)
        {
            // Upload and Download each get an info object with their own GUID list and the value
            // 20; any other enum value returns null.
            if (uploadDownloadType == eUploadDownload.Upload)
                return new UploadDownloadInfo(eUploadDownload.Upload, new List<Guid>(){SuperTDBConstants.GUID_Upload}, 20);
            else if (uploadDownloadType == eUploadDownload.Download)
                return new UploadDownloadInfo(eUploadDownload.Download, new List<Guid>(){SuperTDBConstants.GUID_Download}, 20);
            else
                return null;
        }
        public override void FromPacket(ICIPServiceCommand cmd, byte[] data)
        {
            // The packet must be exactly FileSize bytes long, so with FileSize 80 a 79-byte array
            // throws ArgumentException before any field changes, as does a null or empty one.
            if (data == null || data.Length <= 0 || data.Length != (int)FileSize)
                throw new ArgumentException();
            MemoryStream memDataStream = new MemoryStream(data);
            OptimusReader reader = new OptimusReader(memDataStream);
            // Reads in the order ToPacket writes: control, status, key, TO, ERN, CNST, BKTM.
            this.Control.ControlData = reader.ReadUInt16();
            this.Status.StatusData = reader.ReadUInt16();
            this.Key.KeyData = reader.ReadUInt16();
            this.TO = reader.ReadUInt16();
            this.ERN = reader.ReadUInt16();
            this.CNST = reader.ReadUInt16();
            this.BKTM = reader.ReadUInt16();
            // CBS is a fixed 64-byte ASCII field. Trim strips NUL padding at both ends, so "ABC"
            // followed by 61 zero bytes gives "ABC", while NULs inside the text are kept.
            byte[] encodedBytes = new byte[64];
            int i = 0;
            for (; i < 64; i++)
                encodedBytes[i] = reader.ReadByte();
            ASCIIEncoding enc = new ASCIIEncoding();
            StringBuilder sb = new StringBuilder(enc.GetString(encodedBytes, 0, 64));
            this.CBS = sb.ToString().Trim(new char[] { '\0' });
            // PButtonActive comes from the last two bytes, at offsets 78 and 79.
            this.PButtonActive = reader.ReadUInt16();
            
        }
        public override byte[] ToPacket(ICIPServiceCommand cmd)
        {
            OptimusWriter writer = new OptimusWriter();
            writer.Add(this.Control.ControlData);
            writer.Add(this.Status.StatusData);
            writer.Add(this.Key.KeyData);
            writer.Add(this.TO);
            writer.Add(this.ERN);
            writer.Add(this.CNST);
            writer.Add(this.BKTM);
            ASCIIEncoding enc = new ASCIIEncoding();
            // ASCIIEncoding gives one byte per character and turns any non-ASCII character into
            // '?', so the byte count equals the length of CBS.
            byte[] cbsBytes = enc.GetBytes(this.CBS.ToCharArray());
            int i=0;
            // Writes exactly 64 bytes: text longer than 64 characters is cut and shorter text is
            // padded with zeros, so "HELLO" gives 5 text bytes and 59 zeros.
            for(; i< 64; i++)
            {
                if(i >= cbsBytes.Length)
                    writer.Add(0);
                else
                    writer.Add(cbsBytes[i]);   
            }
            writer.Add(this.PButtonActive);
            // FileSize is set to 80 after each serialization, which is the length FromPacket
            // demands.
            this.FileSize = 80u;
            
            return writer.Data.ToArray();
        }

        public override Guid GetGuid()
        {
            return SuperTDBConstants.GUID_LCDOBJ;
        }
        /// <summary>
        /// base.Equals must pass first, then the raw words and settings are compared. Key data and
        /// LCDPresent are not compared, so objects that differ only there are equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (object.ReferenceEquals(this, obj))
                return true;

            bool bRtnVal = false;
            if (base.Equals(obj))
            {
                LCDObject right = obj as LCDObject;
                if (right != null)
                    bRtnVal = ((this.Control.ControlData == right.Control.ControlData) &&
                               (this.Status.StatusData == right.Status.StatusData) &&
                               (this.TO == right.TO) &&
                               (this.ERN == right.ERN) &&
                               (this.CNST == right.CNST) &&
                               (this.BKTM == right.BKTM) &&
                               (this.CBS.Equals(right.CBS)) &&
                                (this.PButtonActive == right.PButtonActive));
            }

            return bRtnVal;
        }
        public override int GetHashCode()
        {
            // The hash is constant, so objects that Equals treats as equal always share a hash
            // even though their fields can change.
            return 0;
        }
        #endregion
    }
}

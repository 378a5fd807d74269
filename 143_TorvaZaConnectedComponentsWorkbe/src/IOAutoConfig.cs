/*
 * Parses a controller's I/O auto-configuration reply into arrays of records. FromPacket reads a
 * header of two 16-bit values, then as many generic I/O object records as the header's object
 * count. It tallies those records by their object type, and the tallies set how many embedded,
 * expansion and universal-port detail records are read next, in that order, from the same reader.
 * Subscribers to OnIOAutoConfigChange are notified once parsing ends. Only upload is described for
 * this file. Each of the three detail classes reads a fixed field layout and compares its fields
 * one by one.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationServiceInterface;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
    /// <summary>
    /// I/O auto configuration.
    /// </summary>
    [Serializable]
    [TypeVersion("1.0")]
    public sealed class IOAutoConfig : CIPFile
    {
        /// <summary>
        /// Signature of the notification that FromPacket raises after it has filled every array.
        /// </summary>
        public delegate void IOConfigChangeHandler(object obj, DataModelEventArgs eventArg);
        /// <summary>
        /// Raised only when at least one handler is attached, with this object as sender and a hint
        /// of Undefined.
        /// </summary>
        public event IOConfigChangeHandler OnIOAutoConfigChange;

        /// <summary>
        /// Class Constructor.
        /// </summary>
        public IOAutoConfig()
            : base(323, 0)
        {
            // Until FromPacket runs, the header fields are zero and all four arrays stay null.
            AutoConfigFileSize = 0;
            AutoConfigNumberOfObjects = 0;

            AutoIOObjectStructureElements = null;
            AutoEmbeddedIOStructureElements = null;
            AutoExpansionIOStructureElements = null;
            AutoUniversalPortIOStructureElements = null;

            // All type counters start at zero, so FromPacket is the only code that gives them
            // nonzero values.
            InitializeCounters();
        } // IOAutoConfig

        #region member properties
        /// <summary>
        /// The size of the auto configuration list.
        /// </summary>
        public ushort AutoConfigFileSize
        {
            // Read straight from the first 16-bit word of the packet; it is not checked against
            // the actual length of the data.
            get;
            set;
        } // AutoConfigFileSize

        /// <summary>
        /// The number of objects in the list.
        /// </summary>
        public ushort AutoConfigNumberOfObjects
        {
            // Read from the second 16-bit word; it sets the length of
            // AutoIOObjectStructureElements and so the number of object records consumed.
            get;
            set;
        } // AutoConfigNumberOfObjects

        /// <summary>
        /// IO object structure elements.
        /// </summary>
        public IOObjectStructureElement[] AutoIOObjectStructureElements
        {
            // One entry per object record, in wire order; the type of each entry decides which
            // detail array grows.
            get;
            set;
        } // AutoIOObjectStructureElements

        /// <summary>
        /// AutoEmbeddedIOStructureElement structure elements. 
        /// </summary>
        [TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
        public AutoEmbeddedIOConfigurationStructureElement[] AutoEmbeddedIOStructureElements
        {
            get;
            set;
        } // AutoEmbeddedIOStructureElements

        /// <summary>
        /// Its length equals the number of object records whose type is Expansion.
        /// </summary>
        public AutoExpansionIOConfigurationStructureElement[] AutoExpansionIOStructureElements
        {
            get;
            set;
        } // AutoExpansionIOStructureElements

        /// <summary>
        /// Its length equals the number of object records whose type is UniversalPort.
        /// </summary>
        public AutoUniversalPortIOConfigurationStructureElement[] AutoUniversalPortIOStructureElements
        {
            get;
            set;
        } // AutoUniversalPortIOStructureElements
        #endregion member properties

        #region member methods
        /// <summary>
        /// Get the unique identifier for metadata.
        /// </summary>
        /// <returns></returns>
        public override Guid GetGuid()
        {
            return SuperTDBConstants.GUID_IOAutoConfig;
        } // GetGuid

        public override void FromPacket(ICIPServiceCommand cmd, byte[] data)
        {
            // A null buffer is rejected before any stream is built.
            if (data == null)
            {
                throw new ArgumentNullException("IOAutoConfig.FromPacket(byte[] data");
            } // if

            // An empty buffer is rejected too; a length can never be negative, so this catches
            // only zero.
            if (data.Length <= 0)
            {
                throw new ArgumentException("IOAutoConfig.FromPacket(byte[] data");
            } // if

            // One reader walks the whole buffer in sequence, so each section starts where the one
            // before it ended.
            MemoryStream ms = new MemoryStream(data);
            OptimusReader reader = new OptimusReader(ms);

            // The header sits in the first four bytes: file size first, then object count.
            AutoConfigFileSize = reader.ReadUInt16();
            AutoConfigNumberOfObjects = reader.ReadUInt16();
            // The counters are cleared on every parse; without this, a second call would add to
            // the earlier tallies and size the detail arrays too large.
            InitializeCounters();

            // Populate AutoIOObjectStructureElements
            AutoIOObjectStructureElements = new IOObjectStructureElement[AutoConfigNumberOfObjects];
            // The constructor arguments are only initial values; the type that gets counted is the
            // IOObjectType left on the element after its own FromPacket has read it.
            for (int i = 0; i < AutoConfigNumberOfObjects; i++)
            {
                // Embedded I/O or Expansion I/O or Universal Port I/O ?
                AutoIOObjectStructureElements[i] = new IOObjectStructureElement(null, IOObjectStructureElement.eIOType.Embedded, 0);
                AutoIOObjectStructureElements[i].FromPacket(reader);
                // For object types 0, 1, 1, 4 the tallies become one embedded, two expansion, zero
                // universal port and one terminator; a type not listed in eIOType is read but
                // counted nowhere.
                CountIOObjectsByType(AutoIOObjectStructureElements[i].IOObjectType);
            } // for

            // Populate AutoEmbeddedIOStructureElements.
            AutoEmbeddedIOStructureElements = new AutoEmbeddedIOConfigurationStructureElement[countEmbeddedModules_];
            // Embedded details follow straight after the last object record, one per embedded
            // object counted.
            for (int i = 0; i < countEmbeddedModules_; i++)
            {
                AutoEmbeddedIOStructureElements[i] = new AutoEmbeddedIOConfigurationStructureElement();
                // Each embedded record consumes 12 bytes: 2+2+1+1+1+1+1+1+2.
                AutoEmbeddedIOStructureElements[i].FromPacket(reader);
            } // for

            // Populate AutoExpansionIOStructureElements
            AutoExpansionIOStructureElements = new AutoExpansionIOConfigurationStructureElement[countExpansionModules_];
            // Expansion details follow the embedded ones; terminator objects add no detail record
            // of their own.
            for (int i = 0; i < countExpansionModules_; i++)
            {
                AutoExpansionIOStructureElements[i] = new AutoExpansionIOConfigurationStructureElement();
                // Each expansion record consumes 26 bytes. With one embedded and two expansion
                // objects, the detail section after the object records is 12 + 2×26 = 64 bytes.
                AutoExpansionIOStructureElements[i].FromPacket(reader);
            } // for

            // Populate AutoUniversalPortIOStructureElements
            AutoUniversalPortIOStructureElements = new AutoUniversalPortIOConfigurationStructureElement[countUniversalPortModules_];
            // Universal-port details come last; when the count is zero, an empty array is still
            // assigned.
            for (int i = 0; i < countUniversalPortModules_; i++)
            {
                AutoUniversalPortIOStructureElements[i] = new AutoUniversalPortIOConfigurationStructureElement();
                // Each universal-port record consumes 18 bytes: 2+1+1+2+2+2+2+2+2+2.
                AutoUniversalPortIOStructureElements[i].FromPacket(reader);
            } // for

            // The event is raised only after all four arrays are rebuilt, so handlers see a
            // complete parse.
            if (OnIOAutoConfigChange != null)
            {
                // The hint carries no detail about which part changed.
                DataModelEventArgs arg = new DataModelEventArgs(DataModelEventArgs.eHint.Undefined);
                OnIOAutoConfigChange(this, arg);
            } // if
        } // FromPacket

        /// <summary>
        /// A constant hash stays consistent with Equals whatever the field values, and every
        /// instance gets the same hash.
        /// </summary>
        public override int GetHashCode()
        {
            return 0;
        } // GetHashCode

        public override bool Equals(object obj)
        {
            // Identity is checked first, so comparing an object with itself skips the array
            // comparisons.
            if (object.ReferenceEquals(this, obj))
            {
                return true;
            }

            bool equals = false;
            // The base comparison must pass before any field of this class is looked at.
            if (base.Equals(obj))
            {
                IOAutoConfig other = obj as IOAutoConfig;
                if (other != null)
                {
                    // The header values and all four arrays must match; the private counters are
                    // not compared.
                    equals = AutoConfigFileSize == other.AutoConfigFileSize
                        && AutoConfigNumberOfObjects == other.AutoConfigNumberOfObjects
                        && Utility.ArrayCompare(AutoIOObjectStructureElements, other.AutoIOObjectStructureElements)
                        && Utility.ArrayCompare(AutoEmbeddedIOStructureElements, other.AutoEmbeddedIOStructureElements)
                        && Utility.ArrayCompare(AutoExpansionIOStructureElements, other.AutoExpansionIOStructureElements)
                        && Utility.ArrayCompare(AutoUniversalPortIOStructureElements, other.AutoUniversalPortIOStructureElements);
                }
            }

            return equals;
        } // Equals

        /// <summary>
        /// CountIOObjectsByType compares these values with the raw ushort object type; the value 3
        /// has no member, so such records are not tallied.
        /// </summary>
        public enum eIOType
        {
            Embedded = 0,
            Expansion = 1,
            UniversalPort = 2,
            ExpansionTerminator = 4
        } // eType

        /// <summary>
        /// Used as the length of AutoEmbeddedIOStructureElements and as its loop bound.
        /// </summary>
        private int countEmbeddedModules_
        {
            get;
            set;
        } // countEmbeddedModules_

        private int countExpansionModules_
        {
            get;
            set;
        } // countExpansionModules_

        private int countUniversalPortModules_
        {
            get;
            set;
        } // countUniversalPortModules_

        /// <summary>
        /// Tallied, but no terminator detail section is read, so this count affects no array.
        /// </summary>
        private int countExpansionTerminator_
        {
            get;
            set;
        }

        /// <summary>
        /// Must run before the object records are tallied, since CountIOObjectsByType only ever
        /// adds to these counters.
        /// </summary>
        private void InitializeCounters()
        {
            countEmbeddedModules_ = 0;
            countExpansionModules_ = 0;
            countUniversalPortModules_ = 0;
            countExpansionTerminator_ = 0;
        } // InitializeCounters

        /// <summary>
        /// Adds one to the counter that matches type; the default branch leaves every counter
        /// unchanged.
        /// </summary>
        private void CountIOObjectsByType(ushort type)
        {
            switch (type)
            {
                case (ushort)eIOType.Embedded:
                    countEmbeddedModules_++;
                    break;

                case (ushort)eIOType.Expansion:
                    countExpansionModules_++;
                    break;

                case (ushort)eIOType.UniversalPort:
                    countUniversalPortModules_++;
                    break;

                case (ushort)eIOType.ExpansionTerminator:
                    countExpansionTerminator_++;
                    break;

                default: break;
            } // switch
        } // CountIOObjectsByType

        /// <summary>
        /// Return upload or download information about this class.
        /// </summary>
        /// <param name="uploadDownloadType"></param>
        /// <returns></returns>
        public override IUploadDownloadInfo GetUploadDownloadInfo(eUploadDownload uploadDownloadType)
        {
            // Only Upload yields an info object; Download and any other value fall through to
            // null.
            switch (uploadDownloadType)
            {
                case eUploadDownload.Upload:
                    // Built fresh on each call, with the upload GUID as its only entry.
                    IUploadDownloadInfo uploadDownloadInfo = new UploadDownloadInfo(eUploadDownload.Upload, new List<Guid>() { SuperTDBConstants.GUID_Upload }, 3);
                    return uploadDownloadInfo;

                case eUploadDownload.Download:
                default:
                    // Not supported
                    break;
            }

            return null;
        } // GetUploadDownloadInfo
        #endregion member methods
    } // end class IOAutoConfig

    /// <summary>
    /// AutoEmbeddedIOStructureElement
    /// </summary>
    [Serializable]
    public sealed class AutoEmbeddedIOConfigurationStructureElement
    {
        /// <summary>
        /// Values of the lowest 4-bit field of ControllerType.
        /// </summary>
        public enum ePS
        {
            Unknown = 0,
            _24VDC_B = 1
        } // ePS

        /// <summary>
        /// Values of the 4-bit field just above the output type, bits 8–11 of ControllerType.
        /// </summary>
        public enum eInputType
        {
            Unknown = 0,
            AC_A = 1,      /* 120 VAC */
            _24VDC_Q = 2   /* 24VDC input */
        } // eInputType

        /// <summary>
        /// Values of the 4-bit field at bits 4–7 of ControllerType.
        /// </summary>
        public enum eOutputType
        {
            Unknown = 0,
            Relay_W = 1,
            _24VDC_Source_B = 2,
            _24VDC_Sink_V = 3,
            _24VDC_SourceAndRelay_X = 4,
            _24VDC_SinkAndRelay_Y = 5
        } // eOutputType

        /// <summary>
        /// These sections and the bit vector are not serialized; the ControllerType property is, so
        /// a deserialized object keeps the packed value while the vector reverts to its default.
        /// </summary>
        [NonSerialized]
        private BitVector32.Section controllerPowerSupply_;
        [NonSerialized]
        private BitVector32.Section controllerOutputType_;
        [NonSerialized]
        private BitVector32.Section controllerInputType_;
        [NonSerialized]
        private BitVector32.Section controllerType_;
        /// <summary>
        /// Holds the packed value that SetControllerTypeBitField edits and UpdateControllerType
        /// copies into ControllerType.
        /// </summary>
        [NonSerialized]
        private BitVector32 bvControllerType_ = new BitVector32(0);

        /// <summary>
        /// Class constructor.
        /// </summary>
        public AutoEmbeddedIOConfigurationStructureElement()
        {
            // A mask of 15 makes a 4-bit section; each later section is chained just above the one
            // before it, giving bits 0–3, 4–7, 8–11 and 12–15.
            controllerPowerSupply_ = BitVector32.CreateSection(16 - 1);
            controllerOutputType_ = BitVector32.CreateSection(16 - 1, controllerPowerSupply_);
            controllerInputType_ = BitVector32.CreateSection(16 - 1, controllerOutputType_);
            controllerType_ = BitVector32.CreateSection(16 - 1, controllerInputType_);

            // Each call repacks ControllerType. After these four calls it reads 0x0111 (273):
            // controller type 0 in bits 12–15, input 1 in bits 8–11, output 1 in bits 4–7, power
            // supply 1 in bits 0–3.
            SetControllerTypeBitField(controllerType_, 0);
            SetControllerTypeBitField(controllerInputType_, (byte)eInputType.AC_A);
            SetControllerTypeBitField(controllerOutputType_, (byte)eOutputType.Relay_W);
            SetControllerTypeBitField(controllerPowerSupply_, (byte)ePS._24VDC_B);

            // Starting counts before any packet is read: one input and one output channel, no EII
            // inputs and no groups.
            NumberOfDigitInputChannel = 1;
            NumberOfDigitOutputChannel = 1;
            NumOfEIIInput = 0;
            NumberOfLatchGroups = 0;
            NumberOfInputFilterGroups = 0;
            // FromPacket replaces this value, and Equals ignores it.
            ReservedWord5 = 0xFFFF; // Don't care.
        } // AutoEmbeddedIOConfigurationStructureElement

        #region member properties
        /// <summary>
        /// Controller Type.
        /// </summary>
        [ReadOnly(true)]
        public ushort ControllerType
        {
            // FromPacket sets this straight from the wire without touching bvControllerType_, so a
            // later SetControllerTypeBitField rebuilds it from the vector and the value that was
            // read is replaced.
            get;
            set;
        } // ControllerType

        /// <summary>
        /// Series
        /// </summary>
        public ushort Series
        {
            get;
            set;
        } // Series

        /// <summary>
        /// Number of digit input channel. 
        /// </summary>
        public byte NumberOfDigitInputChannel
        {
            get;
            set;
        } // NumberOfDigitInputChannel

        /// <summary>
        /// Number of digit output channel.
        /// </summary>
        public byte NumberOfDigitOutputChannel
        {
            get;
            set;
        } // NumberOfDigitOutputChannel

        /// <summary>
        /// Number of EII input.
        /// </summary>
        public byte NumOfEIIInput
        {
            get;
            set;
        } // NumOfEIIInput

        /// <summary>
        /// Number of input filter group.
        /// </summary>
        public byte NumberOfInputFilterGroups
        {
            get;
            set;
        } // NumberOfInputFilterGroups

        /// <summary>
        /// Number of latch group.
        /// </summary>
        public byte NumberOfLatchGroups
        {
            get;
            set;
        } // NumberOfLatchGroups

        [TypeConverter(typeof(HexTypeConverter))]
        public ushort ReservedWord5
        {
            get;
            set;
        } // ReservedWord5
        #endregion member properties

        #region member methods
        /// <summary>
        /// Read values from packet.
        /// </summary>
        /// <param name="reader"></param>
        public void FromPacket(BinaryReader reader)
        {
            // The first four bytes hold the controller type and series, each a 16-bit word.
            ControllerType = reader.ReadUInt16();
            Series = reader.ReadUInt16();
            // The output count comes before the input count on the wire, the reverse of the
            // property order.
            NumberOfDigitOutputChannel = reader.ReadByte();
            NumberOfDigitInputChannel = reader.ReadByte();

            // Reserved Word2
            reader.ReadByte();

            // A reserved byte has just been skipped, so the EII count is the seventh byte of the
            // record.
            NumOfEIIInput = reader.ReadByte();
            // The latch group count precedes the filter group count on the wire.
            NumberOfLatchGroups = reader.ReadByte();
            NumberOfInputFilterGroups = reader.ReadByte();

            // The record ends with a 16-bit reserved word, bringing it to 12 bytes.
            ReservedWord5 = reader.ReadUInt16();
        } // FromPacket

        /// <summary>
        /// Writes one 4-bit field of the bit vector and then repacks ControllerType, so the two
        /// stay in step after each call.
        /// </summary>
        public void SetControllerTypeBitField(BitVector32.Section section, byte value)
        {
            bvControllerType_[section] = value;
            UpdateControllerType();
        } // SetControllerTypeBitField

        private void UpdateControllerType()
        {
            // Only bits 0–15 are ever set through the four sections, so the packed value fits a
            // ushort and the conversion cannot overflow.
            ControllerType = Convert.ToUInt16(bvControllerType_.Data);
        } // UpdateControllerType

        public override int GetHashCode()
        {
            return base.GetHashCode();
        } // GetHashCode

        /// <summary>
        /// Override Equals. Used for Template list box edit.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            if (object.ReferenceEquals(this, obj))
            {
                return true;
            }

            AutoEmbeddedIOConfigurationStructureElement other = obj as AutoEmbeddedIOConfigurationStructureElement;
            if (other == null)
            {
                return false;
            }

            // Seven fields are compared; ReservedWord5 is left out, so records that differ only
            // there count as equal.
            return ControllerType == other.ControllerType
                && Series == other.Series
                && NumberOfDigitInputChannel == other.NumberOfDigitInputChannel
                && NumberOfDigitOutputChannel == other.NumberOfDigitOutputChannel
                && NumOfEIIInput == other.NumOfEIIInput
                && NumberOfInputFilterGroups == other.NumberOfInputFilterGroups
                && NumberOfLatchGroups == other.NumberOfLatchGroups;
        } // Equals
        #endregion member methods
    } // end of class AutoEmbeddedIOConfigurationStructureElement

    /// <summary>
    /// AutoExpansionIOConfigurationStructureElement.
    /// </summary>
    [Serializable]
    public sealed class AutoExpansionIOConfigurationStructureElement
    {
        /// <summary>
        /// Class constructor.
        /// </summary>
        public AutoExpansionIOConfigurationStructureElement()
        {
            // Every field starts at zero until FromPacket fills it.
            ModuleNumber = 0;
            NumberOfInputWords = 0;
            NumberOfDiscreteInputBits = 0;
            DataEcho = 0;

            NumberOfOutputWords = 0;
            NumberOfDiscreteOutputWords = 0;
            NumberOfConfigurationWords = 0;

            VendorID = 0;
            ProductType = 0;
            ProductCode = 0;
            SeriesRevision = 0;
            FeaturesWord0 = 0;
            FeaturesWord1 = 0;
        } // AutoExpansionIOConfigurationStructureElement

        #region member properties
        /// <summary>
        /// Module number.
        /// </summary>
        [ReadOnly(true)]
        public ushort ModuleNumber
        {
            // ReadOnly(true) keeps this from being edited in a property grid; FromPacket still
            // sets it.
            get;
            set;
        } // ModuleNumber

        /// <summary>
        /// Number of input words.
        /// </summary>
        public ushort NumberOfInputWords
        {
            get;
            set;
        } // NumberOfInputWords

        /// <summary>
        /// Number of discrete input bits.
        /// </summary>
        public ushort NumberOfDiscreteInputBits
        {
            get;
            set;
        } // NumberOfDiscreteInputBits

        /// <summary>
        /// Data echo.
        /// </summary>
        public byte DataEcho
        {
            // Holds only 0 or 1, because FromPacket keeps just the lowest bit of its byte.
            get;
            set;
        } // DataEcho

        /// <summary>
        /// Number of output words.
        /// </summary>
        public ushort NumberOfOutputWords
        {
            get;
            set;
        } // NumberOfOutputWords

        /// <summary>
        /// Number of discrete output words.
        /// </summary>
        public ushort NumberOfDiscreteOutputWords
        {
            get;
            set;
        } // NumberOfDiscreteOutputWords

        /// <summary>
        /// Number of configuration words.
        /// </summary>
        public ushort NumberOfConfigurationWords
        {
            get;
            set;
        } // NumberOfConfigurationWords

        /// <summary>
        /// Vendor ID.
        /// </summary>
        public ushort VendorID
        {
            get;
            set;
        } // VendorID

        /// <summary>
        /// Product type.
        /// </summary>
        public ushort ProductType
        {
            get;
            set;
        } // ProductType

        /// <summary>
        /// Product code.
        /// </summary>
        public ushort ProductCode
        {
            get;
            set;
        } // ProductCode

        /// <summary>
        /// Series revision.
        /// </summary>
        public ushort SeriesRevision
        {
            get;
            set;
        } // SeriesRevision

        /// <summary>
        /// Features word 0.
        /// </summary>
        [TypeConverter(typeof(HexTypeConverter))]
        public ushort FeaturesWord0
        {
            get;
            set;
        } // FeaturesWord0

        /// <summary>
        /// Features word 1.
        /// </summary>
        [TypeConverter(typeof(HexTypeConverter))]
        public ushort FeaturesWord1
        {
            get;
            set;
        } // FeaturesWord1
        #endregion member properties

        #region member methods
        /// <summary>
        /// Read values from packet.
        /// </summary>
        /// <param name="reader"></param>
        public void FromPacket(BinaryReader reader)
        {
            // The first six bytes are module number, input word count and discrete input bit
            // count, each 16 bits.
            ModuleNumber = reader.ReadUInt16();
            NumberOfInputWords = reader.ReadUInt16();
            NumberOfDiscreteInputBits = reader.ReadUInt16();

            // Skip pad byte 1.
            reader.ReadByte();

            // Select the first bit for data echo.
            // 0x0000: No
            // 0x0001: Yes
            DataEcho = (byte)(reader.ReadByte() & 0x01);

            // Bytes 8–13 hold the output word, discrete output word and configuration word counts.
            NumberOfOutputWords = reader.ReadUInt16();
            NumberOfDiscreteOutputWords = reader.ReadUInt16();
            NumberOfConfigurationWords = reader.ReadUInt16();

            // The last twelve bytes are six 16-bit identity and feature words, so the record ends
            // at 26 bytes.
            VendorID = reader.ReadUInt16();
            ProductType = reader.ReadUInt16();
            ProductCode = reader.ReadUInt16();
            SeriesRevision = reader.ReadUInt16();
            FeaturesWord0 = reader.ReadUInt16();
            FeaturesWord1 = reader.ReadUInt16();
        } // FromPacket

        /// <summary>
        /// Override Equals. Used for Template list box edit.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            if (object.ReferenceEquals(this, obj))
            {
                return true;
            }

            AutoExpansionIOConfigurationStructureElement other = obj as AutoExpansionIOConfigurationStructureElement;
            if (other == null)
            {
                return false;
            }

            // All thirteen fields must match for two records to be equal.
            return ModuleNumber == other.ModuleNumber
                && NumberOfInputWords == other.NumberOfInputWords
                && NumberOfDiscreteInputBits == other.NumberOfDiscreteInputBits
                && DataEcho == other.DataEcho

                && NumberOfOutputWords == other.NumberOfOutputWords
                && NumberOfDiscreteOutputWords == other.NumberOfDiscreteOutputWords
                && NumberOfConfigurationWords == other.NumberOfConfigurationWords

                && VendorID == other.VendorID
                && ProductType == other.ProductType
                && ProductCode == other.ProductCode
                && SeriesRevision == other.SeriesRevision
                && FeaturesWord0 == other.FeaturesWord0
                && FeaturesWord1 == other.FeaturesWord1;
        } // Equals

        public override int GetHashCode()
        {
            return base.GetHashCode();
        } // GetHashCode
        #endregion member methods
    } // end of class AutoExpansionIOConfigurationStructureElement

    /// <summary>
    /// AutoUniversalPortIOConfigurationStructureElement.
    /// </summary>
    [Serializable]
    public sealed class AutoUniversalPortIOConfigurationStructureElement
    {
        /// <summary>
        /// Class constructor.
        /// </summary>
        public AutoUniversalPortIOConfigurationStructureElement()
        {
            // Every field starts at zero until FromPacket fills it.
            ModuleNumber = 0;
            NumberOfInputChannel = 0;
            NumberOfOutputChannel = 0;
            NumberOfConfigurationBytes = 0;
            VendorID = 0;
            ProductType = 0;
            ProductCode = 0;
            SeriesRevision = 0;
        } // AutoUniversalPortIOConfigurationStructureElement

        #region member properties
        /// <summary>
        /// Modue number.
        /// </summary>
        [ReadOnly(true)]
        public ushort ModuleNumber
        {
            get;
            set;
        } // ModuleNumber

        /// <summary>
        /// Number of input cahnnel.
        /// </summary>
        public byte NumberOfInputChannel
        {
            get;
            set;
        } // NumberOfInputChannel

        /// <summary>
        /// Number of output channel.
        /// </summary>
        public byte NumberOfOutputChannel
        {
            get;
            set;
        } // NumberOfOutputChannel

        /// <summary>
        /// Number of configuration bytes.
        /// </summary>
        public ushort NumberOfConfigurationBytes
        {
            get;
            set;
        } // NumberOfConfigurationBytes

        /// <summary>
        /// Vendor ID.
        /// </summary>
        public ushort VendorID
        {
            get;
            set;
        } // VendorID

        /// <summary>
        /// Product type.
        /// </summary>
        public ushort ProductType
        {
            get;
            set;
        } // ProductType

        /// <summary>
        /// Product code.
        /// </summary>
        public ushort ProductCode
        {
            get;
            set;
        } // ProductCode

        /// <summary>
        /// Series revision.
        /// </summary>
        public ushort SeriesRevision
        {
            get;
            set;
        } // SeriesRevision
        #endregion member properties

        #region member methods
        /// <summary>
        /// Read values from packet.
        /// </summary>
        /// <param name="reader"></param>
        public void FromPacket(BinaryReader reader)
        {
            // The output channel count precedes the input channel count on the wire.
            ModuleNumber = reader.ReadUInt16();
            NumberOfOutputChannel = reader.ReadByte();
            NumberOfInputChannel = reader.ReadByte();
            // Bytes 4–5 hold the configuration byte count; the two bytes after it are reserved and
            // read past.
            NumberOfConfigurationBytes = reader.ReadUInt16();

            // Skip reserved words.
            reader.ReadUInt16();

            // Four identity words follow, then two trailing pad bytes end the 18-byte record.
            VendorID = reader.ReadUInt16();
            ProductType = reader.ReadUInt16();
            ProductCode = reader.ReadUInt16();
            SeriesRevision = reader.ReadUInt16();

            // skip padded bytes.
            reader.ReadUInt16();
        } // FromPacket

        /// <summary>
        /// Override Equals. Used for Template list box edit.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            if (object.ReferenceEquals(this, obj))
            {
                return true;
            }

            AutoUniversalPortIOConfigurationStructureElement other = obj as AutoUniversalPortIOConfigurationStructureElement;
            if (other == null)
            {
                return false;
            }

            // All eight fields read from the packet take part; the skipped reserved and pad words
            // are not stored, so they cannot affect equality.
            return ModuleNumber == other.ModuleNumber
                && NumberOfInputChannel == other.NumberOfInputChannel
                && NumberOfOutputChannel == other.NumberOfOutputChannel
                && NumberOfConfigurationBytes == other.NumberOfConfigurationBytes
                && VendorID == other.VendorID
                && ProductType == other.ProductType
                && ProductCode == other.ProductCode
                && SeriesRevision == other.SeriesRevision;
        } // Equals

        public override int GetHashCode()
        {
            return base.GetHashCode();
        } // GetHashCode
        #endregion member methods
    } // end of class AutoUniversalPortIOConfigurationStructureElement
} // TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel

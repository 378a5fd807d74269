using System;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationServiceInterface;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;
using System.ComponentModel;
using System.Collections.Generic;
using System.Text;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
    [Serializable]
    [TypeVersion("1.0")]
    public class IdentityObject : CIPObject
    {
        #region Enums

        /// <summary>
        /// The Identify Object DeviceType attribute "CIP Common DeviceType Codes"
        /// </summary>
        public enum eDeviceType : int
        {
            Programmable_Logic_Controller = 14, //0x000E
            UNKNOWN = 255 //0x00FF
        }

        /// <summary>
        /// The Identify Object language attribute.
        /// </summary>
        public enum eLanguage : int
        {
            English = 1,
            German,
            French,
            Spanish,
            Italian,
            Portuguese,
            Dutch,
            Swedish,
            Polish,
            Turkish,
            Czech,
            Hungarian,
            Chinese,
            Japanese,
            UNKOWN = 254
        }

        /// <summary>
        /// CIP Identify State Attribute
        /// 1756-PM020C-EN-P Attribute 7
        /// </summary>
        public enum eState : byte
        {
            Nonexistent = 0,            // Unknown
            Device_Self_Testing = 1,   // Device self-test
            Standby = 2,                // Power-up sequence finished system ready but no resources allocated.
            Operational = 3,           // Fully operational
            Major_Recoverable_Fault = 4,   // Failure detected that causes the device not to operate
            Major_Unrecoverable_Fault = 5   // Failure detected that requires the device to be reset
        }

        #endregion

        #region  Private Variables and Const

        /// <summary>
        /// This is the 14 fixed bytes before the name text plus the one-byte name length. The name
        /// text begins at index 15.
        /// </summary>
        private static readonly ushort ConstGetAttributeAllDataLength = 15;      //(2 + 2 + 2 + 1 + 1 + 2 + 4) + 1
        private static readonly ushort LanguageDataLength = 3;

        // THESE WERE TAKEN FROM PM020C PDF
        private static readonly ushort AssignNameUnicodeLength = 32;
        private static readonly ushort AssignDescUnicodeLength = 60;
        private static readonly ushort AssignLocaUnicodeLength = 32;
        // Header length: count(byte)*1 + language(3) + type code(byte)*1 + charset(ushort)*2 + string length(ushort)*2 = 9, not included the string itself
        private static readonly ushort AssignedStringPacketDefaultLength = 9;
        /// <summary>
        /// Charset 4 is written into every header sent by this class.
        /// </summary>
        private static readonly ushort DefaultCharset = 4;
        private static readonly byte STRING2TypeCode = 0xD5;

       // Safer this way (for Arrays)
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private static System.Text.ASCIIEncoding ASCIIEncoder
        {
            get
            {
                if (asciiEncoder == null)
                {
                    asciiEncoder = new System.Text.ASCIIEncoding();
                }

                return asciiEncoder;
            }
        }

        static System.Text.ASCIIEncoding asciiEncoder;

        [TypeConverter(typeof(HexTypeConverter))]
        private byte[] serialnumber_;

        private byte[] productname_;
        private StringBuilder activeLanguage_;

        /// <summary>
        /// the element is 3 char string, like "eng" 
        /// </summary>
        private List<StringBuilder> supportedLanguagelist;
        private byte[] assignedname_;
        private byte[] assigneddescription_;
        private byte[] assignedgeographicsdescription_;
        #endregion


        #region Constructors

        /// <summary>
        /// Default constructor for this class taking into accout COntroller as default device type
        /// </summary>
        public IdentityObject()
            : base(1, 1)
        {
            // SerialNumber reads 4 bytes from index 0, so the array must stay 4 bytes long.
            serialnumber_ = new byte[4]; // Has to be 4 bytes.

            VendorID = 1;
            DeviceType = eDeviceType.Programmable_Logic_Controller;
            ProductCode = 0;
            MajorRevision = 0;
            MinorRevision = 1;
            Status = 4;
            ProductName = string.Empty;
            State = eState.Standby;
            activeLanguage_ = new StringBuilder("eng");

            StringBuilder newString = new StringBuilder("eng");
            supportedLanguagelist = new List<StringBuilder>();
            supportedLanguagelist.Add(newString);
        }

        /// <summary>
        /// A null productID falls back to the same values the parameterless constructor uses.
        /// </summary>
        public IdentityObject(CIPProductID productID) : base(1, 1)
        {
            serialnumber_ = new byte[4]; // Has to be 4 bytes.

            if (productID != null)
            {
                VendorID = productID.VendorID;
                // This is a plain cast with no range check, so device types other than 14 or 255
                // keep their numeric value.
                DeviceType = (eDeviceType)productID.DeviceType;
                ProductCode = productID.ProductCode;
                // Revisions are truncated to a byte to fit MajorRevision and MinorRevision.
                MajorRevision = (byte)productID.Revision.MajorRev;
                MinorRevision = (byte)productID.Revision.MinorRev;
                ProductName = productID.Name;
            }
            else
            {
                VendorID = 1;
                DeviceType = eDeviceType.Programmable_Logic_Controller;
                ProductCode = 0;
                MajorRevision = 0;
                MinorRevision = 1;
                ProductName = string.Empty;
            }

            Status = 4;
            State = eState.Standby;
            activeLanguage_ = new StringBuilder("eng");

            StringBuilder newString = new StringBuilder("eng");
            supportedLanguagelist = new List<StringBuilder>();
            supportedLanguagelist.Add(newString);

        }
        #endregion


        #region Properties

        /// <summary>
        /// The Identify Object Vendor Id attribute.
        /// </summary>
        [Category("Identity Object Settings")]
        [ReadOnly(true)]
        public UInt16 VendorID { get; set; }

        /// <summary>
        /// The Identify Object Device Type attribute.
        /// </summary>
        [ReadOnly(true), Category("Identity Object Settings")]
        public eDeviceType DeviceType { get; set; }

        /// <summary>
        /// The Identify Object product code attribute.
        /// </summary>
        [Category("Identity Object Settings"), ReadOnly(true), TypeConverter(typeof(HexTypeConverter))] 
        public UInt16 ProductCode { get; set; }

        /// <summary>
        /// The Identify Object Major Version attribute.
        /// </summary>
        [Category("Identity Object Settings")]
        [ReadOnly(true)]
        public byte MajorRevision { get; set; }

        /// <summary>
        /// The Identify Object Minor Version attribute.
        /// </summary>
        [ReadOnly(true), Category("Identity Object Settings")]
        public byte MinorRevision { get; set; }

        /// <summary>
        /// The Identify Object Status attribute.
        /// </summary>
        [TypeConverter(typeof(HexTypeConverter)), Category("Identity Object Settings"), ReadOnly(true)]
        public Int16 Status { get; set; }

        /// <summary>
        /// Gets the serial number of the device.
        /// </summary>
        [TypeConverter(typeof(HexTypeConverter)), Category("Identity Object Settings"), ReadOnly(true)]
        public UInt32 SerialNumber
        {
            get
            {
                // This reads the 4 serial bytes as little-endian and reinterprets the signed value
                // as unsigned.
                return (System.UInt32)BitConverter.ToInt32(serialnumber_, 0);
            }
        }

        /// <summary>
        /// Gets the device name.
        /// </summary>
        [Category("Identity Object Settings"), ReadOnly(true)]
        public string ProductName
        {
            get
            {
                StringBuilder name = new StringBuilder();

                if (productname_ != null && productname_.Length > 0)
                {
                    int lessLength = productname_.Length;
                    // Trailing zero padding is stripped before decoding, so a zero-padded name
                    // compares equal to the same unpadded name.
                    while (lessLength > 0 && productname_[lessLength - 1] == 0)
                    {
                        lessLength--;
                    }

                    name.Append(ASCIIEncoder.GetString(productname_, 0, lessLength));
                }

                return name.ToString();
            }
            set
            {
                // A null value is ignored and keeps the previous name.
                if (value != null)
                {
                    productname_ = ASCIIEncoder.GetBytes(value);
                }
            }
        }

        /// <summary>
        /// Gets the device state.
        /// </summary>
        [Category("Identity Object Settings"), ReadOnly(true)]
        public eState State { get; set; }

        /// <summary>
        /// Gets the device active language.
        /// </summary>
        [Category("Identity Object Settings")]
        public eLanguage ActiveLanguage
        {
            get 
            {
                return CovertLanguageStringtoEnum(activeLanguage_);
            }
            set 
            {
                // Only languages already in the supported list can be chosen. Any other value is
                // silently ignored.
                if (this.SupportedLanguageList.Contains(value))
                {
                    activeLanguage_ = CovertEnumToLanguageString(value);
                }

            }
        }

        /// <summary>
        /// Gets the device supported language list.
        /// </summary>
        [Category("Identity Object Settings"), ReadOnly(true)]
        public List<IdentityObject.eLanguage> SupportedLanguageList
        {
            get 
            {
                List<eLanguage> languageList = new List<eLanguage>();
                foreach (StringBuilder builder in supportedLanguagelist)
                {
                    // Entries that are not exactly 3 characters are dropped from the returned
                    // list.
                    if (builder.Length == LanguageDataLength)
                    languageList.Add(CovertLanguageStringtoEnum(builder));
                }

                return languageList;
            }
            // The setter appends to the existing list rather than replacing it, so repeated sets
            // can add duplicates. UNKOWN entries are skipped.
            set 
            {
                StringBuilder currentBuilder;
                foreach (eLanguage languageItem in value)
                {
                    if (languageItem != eLanguage.UNKOWN)
                    {
                        currentBuilder = new StringBuilder(LanguageDataLength);
                        currentBuilder.Append(CovertEnumToLanguageString(languageItem));
                        supportedLanguagelist.Add(currentBuilder);
                    }

                }
            }
        }

        /// <summary>
        /// Gets the device assigned name.
        /// </summary>
        [Category("Identity Object Settings")]
        public string Assigned_Name
        {
            get
            {
                StringBuilder builder = new StringBuilder();

                // A stored array longer than 2 × 32 bytes reads back as an empty string.
                if (assignedname_ != null &&
                    assignedname_.Length <= AssignNameUnicodeLength * 2)
                {
                    UnicodeEncoding encoder = new UnicodeEncoding();
                    builder.Append(encoder.GetString(assignedname_));
                }

                return builder.ToString();
            }

            set
            {
                // A value longer than 32 characters is ignored and the old name is kept. The limit
                // counts characters, not bytes.
                if (value != null &&
                    value.Length <= AssignNameUnicodeLength)
                {
                    UnicodeEncoding encoder = new UnicodeEncoding();
                    assignedname_ = encoder.GetBytes(value);
                }
            }
        }

        /// <summary>
        /// Gets the device assigned description.
        /// </summary>
        [Category("Identity Object Settings")]
        public string Assigned_Description
        {
            get
            {
                StringBuilder builder = new StringBuilder();
                builder.Capacity = AssignDescUnicodeLength;

                if (assigneddescription_ != null &&
                    assigneddescription_.Length <= AssignDescUnicodeLength * 2)
                {
                    UnicodeEncoding encoder = new UnicodeEncoding();
                    builder.Append(encoder.GetString(assigneddescription_));
                }

                return builder.ToString();
            }

            set
            {
                // A value over 60 characters is ignored and the previous description is kept.
                if (value != null &&
                value.Length <= AssignDescUnicodeLength)
                {
                    UnicodeEncoding encoder = new UnicodeEncoding();
                    assigneddescription_ = encoder.GetBytes(value);
                }
            }
        }

        /// <summary>
        /// Gets the device assigned location.
        /// </summary>
        [Category("Identity Object Settings")]
        public string Assigned_GeographicDescription
        {
            get
            {
                StringBuilder builder = new StringBuilder();
                builder.Capacity = AssignLocaUnicodeLength;

                if (assignedgeographicsdescription_ != null &&
                    assignedgeographicsdescription_.Length <= AssignLocaUnicodeLength * 2)
                {
                    UnicodeEncoding encoder = new UnicodeEncoding();
                    builder.Append(encoder.GetString(assignedgeographicsdescription_));
                }

                return builder.ToString();
            }

            set
            {
                // A value over 32 characters is ignored and the previous location is kept.
                if (value != null &&
                value.Length <= AssignLocaUnicodeLength)
                {
                    UnicodeEncoding encoder = new UnicodeEncoding();
                    assignedgeographicsdescription_ = encoder.GetBytes(value);
                }
            }
        }

        /// <summary>
        /// the Identify object Revision attribute.
        /// </summary>
        public MajorMinorRevision Revision
        {
            get
            {
                // This is built fresh on every read from the two byte fields, so changing it has
                // no effect on this object.
                return new MajorMinorRevision(MajorRevision, MinorRevision);
            }
        }

        /// <summary>
        ///  the Identify object ProductID attribute.
        /// </summary>
        public CIPProductID ProductID
        {
            get
            {
                // This is a new snapshot on each read. DeviceType is cast back to its raw number.
                return new CIPProductID(VendorID, (UInt16)DeviceType, ProductCode, Revision, ProductName);
            }
        }
        #endregion


        #region Methods

        /// <summary>
        /// Identifies identity object.
        /// </summary>
        /// <returns>Returns the GUID for Identify object.</returns>
        public override Guid GetGuid()
        {
            return SuperTDBConstants.GUID_Identify;
        }

        /// <summary>
        /// Get the upload/download information for the Identity Object.
        /// </summary>
        /// <param name="uploadDownloadType">Upload / Download Type</param>
        /// <returns>Upload/Download information</returns>
        public override IUploadDownloadInfo GetUploadDownloadInfo(eUploadDownload uploadDownloadType)
        {
            // Any type other than Download is treated as Upload.
            if (uploadDownloadType == eUploadDownload.Download)
            {
                return new UploadDownloadInfo(eUploadDownload.Download, new List<Guid>() { SuperTDBConstants.GUID_Set }, 0);
            }
            else
            {
                return new UploadDownloadInfo(eUploadDownload.Upload, new List<Guid>() { SuperTDBConstants.GUID_Get }, 0);
            }
        }

        /// <summary>
        /// An action that is neither Set nor Get returns null rather than an empty list.
        /// </summary>
        public override List<ICIPServiceCommand> ActionToServiceConversion(Guid action)
        {
            if (action == SuperTDBConstants.GUID_Set)
            {
                return SetToServiceConversion();
            }
            else if (action == SuperTDBConstants.GUID_Get)
            {
                return GetToServiceConversion();
            }

            // Unknown actions are not handled.
            return null;
        }

        /// <summary>
        /// Provide the way to override the original get all attribute data into current class member
        /// </summary>
        /// <param name="cmd"> the cmd code the handler to handle</param>
        /// <param name="data"> the data package the handler need to handle </param>
        public override void FromPacket(ICIPServiceCommand cmd, byte[] data)
        {
            if (cmd == null)
            {
                throw new ArgumentNullException("cmd");
            }
            if (data == null || data.Length <= 0)
            {
                throw new ArgumentNullException("data");
            }

            // Service 0x01 is the get-all reply. Its fixed layout is vendor at 0-1, type at 2-3,
            // product code at 4-5, major at 6, minor at 7, status at 8-9, serial at 10-13, name
            // length at 14, and name text from 15.
            if (cmd.ServiceCode() == 0x1)
            {
                int realDataLen = data.Length;
                // The reply must be longer than the 15 fixed bytes. Otherwise it falls through to
                // the IndexOutOfRangeException at the end of this branch.
                if (realDataLen > ConstGetAttributeAllDataLength)
                {
                    int minimumLength = ConstGetAttributeAllDataLength;
                    // This is a one-byte length, so the product name is at most 255 bytes. For
                    // example, a 10-byte name needs at least 25 bytes in total.
                    UInt16 stringLength = data[14];
                    minimumLength += stringLength;
                    if (realDataLen >= minimumLength)
                    {
                        VendorID = BitConverter.ToUInt16(data, 0);
                        DeviceType = (eDeviceType)BitConverter.ToUInt16(data, 2);
                        ProductCode = BitConverter.ToUInt16(data, 4);
                        MajorRevision = data[6];
                        MinorRevision = data[7];
                        Status = BitConverter.ToInt16(data, 8);
                        this.serialnumber_[0] = data[10];
                        this.serialnumber_[1] = data[11];
                        this.serialnumber_[2] = data[12];
                        this.serialnumber_[3] = data[13];

                        productname_ = new byte[stringLength];
                        int dataIndex = 0;
                        for (dataIndex = 0; dataIndex < stringLength; dataIndex++)
                        {
                            productname_[dataIndex] = data[15 + dataIndex];
                        }

                        // dataIndex now points at the byte after the name, which holds State. For
                        // a 10-byte name that is index 25.
                        dataIndex = dataIndex + 15;

                        // The fields from State onward are optional. A reply that ends after the
                        // name keeps the earlier State and languages.
                        if (realDataLen <= dataIndex)
                        {
                            return;
                        }

                        State = (eState)data[dataIndex];
                        // This steps past State and three more bytes, so the active language
                        // starts 4 bytes after State. For a 10-byte name that is index 29.
                        dataIndex = dataIndex + 4;

                        // If fewer than 3 bytes remain, the active and supported languages keep
                        // their previous values.
                        if (realDataLen < dataIndex + LanguageDataLength)
                        {
                            return;
                        }
                        // Start to DeCode LanguageBytes into the Active Language 

                        activeLanguage_ = new StringBuilder(ASCIIEncoder.GetString(data, dataIndex, LanguageDataLength));
                        dataIndex = dataIndex + LanguageDataLength;

                        bool bSupoorted = false;
                        // The supported list is only replaced once an active language has been
                        // read. It is rebuilt from scratch, so old entries never mix with new
                        // ones.
                        this.supportedLanguagelist = new List<StringBuilder>();
                        // Start to Decode supported language into the SupportedLanguageList
                        do
                        {
                            int dataLeft = realDataLen - dataIndex;

                            // Entries are taken only while the remaining byte count is a whole
                            // multiple of 3. With 7 bytes left, nothing is read and the supported
                            // list stays empty.
                            if (dataLeft >= LanguageDataLength && 
                                dataLeft % LanguageDataLength == 0)
                            {
                                StringBuilder languageBuilder = new StringBuilder();
                                languageBuilder.Append(ASCIIEncoder.GetString(data, dataIndex, LanguageDataLength));
                                supportedLanguagelist.Add(languageBuilder);
                                bSupoorted = true;

                                dataIndex = dataIndex + 3;
                            }
                            else
                            {
                                bSupoorted = false;
                            }

                        } while (bSupoorted);

                        return;
                    }
                }

                // This is reached when the reply is too short for the length it declares, or has
                // 15 bytes or fewer.
                throw new System.IndexOutOfRangeException();
            }
            else if (cmd.ServiceCode() == 0x0E)
            {
                ushort maxLength = 32;

                switch (cmd.Attribute())
                {
                    case 0x000F:
                        maxLength = AssignNameUnicodeLength;
                        break;
                    case 0x0010:
                        maxLength = AssignDescUnicodeLength;
                        break;
                    case 0x0011:
                        maxLength = AssignLocaUnicodeLength;
                        break;
                    // For unknown attributes this still decodes with the name limit, but the
                    // result is stored nowhere.
                    default:
                        maxLength = AssignNameUnicodeLength;
                        break;
                }

                byte[] assignedString = DecodeAssignedStringToBytes(data, maxLength);

                // When no entry matches the active language, the stored string keeps its previous
                // value instead of being cleared.
                if (assignedString != null && assignedString.Length > 0)
                {
                    switch (cmd.Attribute())
                    {
                        case 0x000F:
                            assignedname_ = assignedString;
                            break;
                        case 0x0010:
                            assigneddescription_ = assignedString;
                            break;
                        case 0x0011:
                            assignedgeographicsdescription_ = assignedString;
                            break;
                    }
                }
            }
        }

        //---------------------------------------------------------
        // Private

        /// <summary>
        /// convert the language string to Enum value
        /// </summary>
        /// <param name="languagechars"> Language String </param>
        /// <returns></returns>
        private eLanguage CovertLanguageStringtoEnum(StringBuilder languagechars)
        {
            eLanguage enumRst = eLanguage.UNKOWN;
            // Anything other than exactly 3 known lowercase codes maps to UNKOWN.
            if (languagechars != null && languagechars.Length == LanguageDataLength)
            {
                switch (languagechars.ToString())
                {
                    // UsedLanguageStringKeys             
                    case "eng":
                        enumRst = eLanguage.English;
                        break;
                    case "deu":
                        enumRst = eLanguage.German;
                        break;
                    case "fra":
                        enumRst = eLanguage.French;
                        break;
                    case "spa":
                        enumRst = eLanguage.Spanish;
                        break;
                    case "ita":
                        enumRst = eLanguage.Italian;
                        break;
                    case "por":
                        enumRst = eLanguage.Portuguese;
                        break;
                    case "dut":
                        enumRst = eLanguage.Dutch;
                        break;
                    case "swe":
                        enumRst = eLanguage.Swedish;
                        break;
                    case "pol":
                        enumRst = eLanguage.Polish;
                        break;
                    case "tur":
                        enumRst = eLanguage.Turkish;
                        break;
                    case "cze":
                        enumRst = eLanguage.Czech;
                        break;
                    case "hun":
                        enumRst = eLanguage.Hungarian;
                        break;
                    case "chi":
                        enumRst = eLanguage.Chinese;
                        break;
                    case "jpn":
                        enumRst = eLanguage.Japanese;
                        break;
                    default:
                        enumRst = eLanguage.UNKOWN;
                        break;
                }
            }

            return enumRst;
        }
        /// <summary>
        /// Convert the Enum value to the Language string
        /// </summary>
        /// <param name="enumlang">Language Item</param>
        /// <returns></returns>
        private StringBuilder CovertEnumToLanguageString(eLanguage enumlang)
        {
            // For UNKOWN this returns null rather than an empty builder.
            StringBuilder languageString = null;
            if (enumlang != eLanguage.UNKOWN)
            {
                languageString = new StringBuilder();
                switch (enumlang)
                {
                    // UsedLanguageStringKeys             
                    case eLanguage.English:
                        languageString.Append("eng");
                        break;
                    case eLanguage.German:
                        languageString.Append("deu");
                        break;
                    case eLanguage.French:
                        languageString.Append("fra");
                        break;
                    case eLanguage.Spanish:
                        languageString.Append("spa");
                        break;
                    case eLanguage.Italian:
                        languageString.Append("ita");
                        break;
                    case eLanguage.Portuguese:
                        languageString.Append("por");
                        break;
                    case eLanguage.Dutch:
                        languageString.Append("dut");
                        break;
                    case eLanguage.Swedish:
                        languageString.Append("swe");
                        break;
                    case eLanguage.Polish:
                        languageString.Append("pol");
                        break;
                    case eLanguage.Turkish:
                        languageString.Append("tur");
                        break;
                    case eLanguage.Czech:
                        languageString.Append("cze");
                        break;
                    case eLanguage.Hungarian:
                        languageString.Append("hun");
                        break;
                    case eLanguage.Chinese:
                        languageString.Append("chi");
                        break;
                    case eLanguage.Japanese:
                        languageString.Append("jpn"); 
                        break;
                }
            }

            return languageString;
        }


        /// <summary>
        /// GetToServiceConversion Implementation
        /// </summary>
        /// <returns> GetToServiceConversion</returns>
        private List<ICIPServiceCommand> GetToServiceConversion()
        {
            // The get-all reply comes first, so the active language is known before the three
            // assigned-string replies are matched against it.
            return new List<ICIPServiceCommand>()
                {
                    this.GetAttributesAll(this.Instance, this.FromPacket),
                    this.GetAttributeSingle(this.Instance, 15, this.FromPacket),
                    this.GetAttributeSingle(this.Instance, 16, this.FromPacket),
                    this.GetAttributeSingle(this.Instance, 17, this.FromPacket)
                };

        }

        private List<ICIPServiceCommand> SetToServiceConversion()
        {
            List<ICIPServiceCommand> cmds = new List<ICIPServiceCommand>();

            // AssignedName
            byte[] assignedString = EncodeAssignedStringToBytes(this.assignedname_);
            // Every encoded packet has at least the 9-byte header, so all three set commands are
            // normally produced, including empty ones.
            if (assignedString != null && assignedString.Length >= AssignedStringPacketDefaultLength)
            {
                // Attribute numbers 15, 16 and 17 must match the attribute cases in FromPacket.
                cmds.Add(this.SetAttributeSingle(this.Instance, 15, assignedString));
            }

            // Set Assigned Description

            assignedString = EncodeAssignedStringToBytes(this.assigneddescription_);
            if (assignedString != null && assignedString.Length >= AssignedStringPacketDefaultLength)
            {
                cmds.Add(this.SetAttributeSingle(this.Instance, 16, assignedString));
            }


            // Set geo desdcription

            assignedString = EncodeAssignedStringToBytes(this.assignedgeographicsdescription_);
            if (assignedString != null && assignedString.Length >= AssignedStringPacketDefaultLength)
            {
                cmds.Add(this.SetAttributeSingle(this.Instance, 17, assignedString));
            }
            return cmds;

        }


        /// <summary>
        /// Decode ASSIGNED NAME, ASSIGNED DESCRIPTION or GEOGRAPHIC DESCRIPTION from bytes array
        /// </summary>
        /// <param name="data"> the payload from the PCCC or Tunnel mailbox</param>
        ///  <param name="MaxUnicodeLength"> the MAX string length in Micro800 defined in MO580_PM020C</param>
        /// <returns> byte Array, these byte array could be set to the member </returns>And you can use the System.Text.Unicode to decode to unicode string
        private byte[] DecodeAssignedStringToBytes(byte[] data, ushort MaxUnicodeLength)
        {
            /*                  Char set String
             * Size:        1 USINT            
             * Array:       [1..N]
             * Structure:   
             *  USINT - Language Identifier[1..3] with 16 bit pad byte	3 ASCII encoded, Unused pad byte set to 00Hex
             *  USINT - Character Set[1..5] 1 [note 2] See Table A-6 and below
             *  USINT - String Type Code {1..60] 1 0xD5 Active State String*
             *  USHORT - String Length[0..16](number of characters) 2 Number of unicode characters(maximum is 16in Micro800)
             *  String Data[0..2*String Length] Variable  Encoded character data with between 0 and 16 unicode characters.
            ASSIGNED NAME is a single array USINT with (3 + 1 + 16 + 32)  
             *
            Table A-6 Character Set
            0 - 255 ASCII
                1     ISO 8859-1
                2     ISO 8859-2
                3     ISO 8859-3
                4     Unicode UCS-2*/

            if (data.Length < AssignedStringPacketDefaultLength)
            {
                throw new System.IndexOutOfRangeException();
            }

            int currentIndex = 0;
            ushort stringCount = 0;
            // The first byte is the number of language entries that follow, read as 0 to 255.
            ushort stringCountInTotal = data[0];
            currentIndex++;

            StringBuilder languageBuilder = new StringBuilder();
            StringBuilder contentBuilder = new StringBuilder();

            languageBuilder.Capacity = LanguageDataLength;

            bool bFoundActiveString = false;
            UnicodeEncoding unicodeBytesEncoder = new UnicodeEncoding();

            for (; stringCountInTotal > 0; stringCountInTotal--)
            {
                // Each entry header: language(3) + pad(1) + charset(2) + string length(2)
                if (currentIndex + LanguageDataLength + 1 + 2 + 2 > data.Length)
                {
                    break;
                }

                if (languageBuilder.Length > 0)
                {
                    languageBuilder.Remove(0, languageBuilder.Length);
                }
                // The language is compared against activeLanguage_ as raw ASCII, so matching is
                // exact and case-sensitive.
                languageBuilder.Append(ASCIIEncoder.GetString(data, currentIndex, LanguageDataLength));

                currentIndex = currentIndex + LanguageDataLength;

                // Because we use OBP.Base to read string attribute, skip 1 byte
                currentIndex = currentIndex + 1;
                //Skip the charsetType
                currentIndex = currentIndex + 2;
                // The length counts characters, so the text occupies twice this many bytes. For
                // example, 16 characters take 32 bytes.
                stringCount = (UInt16)BitConverter.ToInt16(data, currentIndex);
                currentIndex = currentIndex + 2;

                if (contentBuilder.Length > 0)
                {
                    contentBuilder.Remove(0, contentBuilder.Length);
                }

                if (currentIndex + stringCount * 2 > data.Length)
                {
                    break;
                }

                // Text longer than MaxUnicodeLength is skipped, but the index still advances past
                // it. This keeps the later entries aligned.
                if (stringCount > 0 && stringCount <= MaxUnicodeLength)
                {
                    contentBuilder.Append(unicodeBytesEncoder.GetString(data, currentIndex, stringCount * 2));
                }

                currentIndex = currentIndex + stringCount * 2;

                // Only the first entry in the active language with non-empty text is returned. An
                // empty entry in that language keeps the scan going.
                if (languageBuilder.ToString() == activeLanguage_.ToString() &&
                    contentBuilder.Length > 0)
                {
                    bFoundActiveString = true;
                    break;
                }
            }

            // The result is null when no entry matched. Callers treat null as "leave the stored
            // value unchanged".
            if (bFoundActiveString)
            {
                byte[] assignedString = unicodeBytesEncoder.GetBytes(contentBuilder.ToString());
                return assignedString;
            }
            else
            {
                return null;
            }

        }
        /// <summary>
        /// Encode the Assigned Name, Assigned Description or Geography Description byte array into the binary packet, used for the Set Service
        /// </summary>
        /// <param name="assignedString_"> the local assigned name</param>
        /// <returns>return the encoded bytes</returns>
        private byte[] EncodeAssignedStringToBytes(byte[] assignedString_)
        {
            byte[] encodeHeader, encodedAssignedString;
            if (assignedString_ == null)
            {
                // When no string has been set, only a 9-byte header with length 0 is sent.
                encodedAssignedString = FormatAssigneStringPackectHeader(0, DefaultCharset);
            }
            else
            {
                // Force the length is input length / 2, because the String.Length check the each char, but the encode length should bedouble convert char length
                UInt16 stringLength = (ushort)(assignedString_.Length / 2);
                encodeHeader = FormatAssigneStringPackectHeader(stringLength, DefaultCharset);

                encodedAssignedString = new byte[AssignedStringPacketDefaultLength + assignedString_.Length];
                if (encodeHeader != null && encodedAssignedString != null)
                {
                    encodeHeader.CopyTo(encodedAssignedString, 0);
                    // The text bytes follow the 9-byte header directly, so the header length must
                    // stay 9.
                    assignedString_.CopyTo(encodedAssignedString, AssignedStringPacketDefaultLength);
                }
            }

            return encodedAssignedString;

        }

        /// <summary>
        /// According the given length and charset type to return the Encoded Packet Header 
        /// </summary>
        /// <param name="_stringLength"> the data length after encode</param>
        /// <param name="_charsetType"> the charset type </param>
        /// <returns> return the packet header with the given parameter </returns>
        private byte[] FormatAssigneStringPackectHeader(ushort _stringLength, ushort _charsetType)
        {
            byte[] encodeDataheader = new byte[AssignedStringPacketDefaultLength];

            // Byte 0 is the entry count, which is always a single entry. Bytes 1-3 hold the
            // language, 4 the type code, 5-6 the charset, and 7-8 the character count, all
            // little-endian.
            encodeDataheader[0] = 0x01;
            // the default supported chars as english
            if (CovertLanguageStringtoEnum(activeLanguage_) != eLanguage.UNKOWN)
            {
                ASCIIEncoder.GetBytes(activeLanguage_.ToString()).CopyTo(encodeDataheader, 1); //Copy the three language bytes to encoded
            }
            encodeDataheader[4] = STRING2TypeCode; // Active state string
            BitConverter.GetBytes(_charsetType).CopyTo(encodeDataheader, 5);
            BitConverter.GetBytes(_stringLength).CopyTo(encodeDataheader, 7);

            return encodeDataheader;

        }


        /// <summary>
        /// Default hash code
        /// </summary>
        /// <returns>Return the default shall code</returns>
        public override int GetHashCode()
        {
            // The hash comes from the base class only, so objects that are equal here always share
            // a hash when the base class keeps that rule.
            return base.GetHashCode();
        }

        /// <summary>
        /// Default Equal Function
        /// </summary>
        /// <param name="obj">the object to compare</param>
        /// <returns>return whether we are equal or not</returns>
        public override bool Equals(object obj)
        {
            bool isEqual = false;
            if (Object.ReferenceEquals(this, obj))
            {
                isEqual = true;
            }
            else
            {
                // The base comparison must pass first. The fields below add identity, serial,
                // state, language and assigned strings to it.
                if (base.Equals(obj))
                {
                    IdentityObject other = obj as IdentityObject;
                    if (other != null)
                    {
                        isEqual = other.VendorID == this.VendorID
                            && other.DeviceType == this.DeviceType
                            && other.ProductCode == this.ProductCode
                            && other.MajorRevision == this.MajorRevision
                            && other.MinorRevision == this.MinorRevision
                            && other.SerialNumber == this.SerialNumber
                            && other.ProductName == this.ProductName
                            && other.State == this.State
                            && other.Status == this.Status
                            && other.ActiveLanguage == this.ActiveLanguage
                            && other.Assigned_Name == this.Assigned_Name
                            && other.Assigned_Description == this.Assigned_Description
                            && other.Assigned_GeographicDescription == this.Assigned_GeographicDescription;
                    }
                }
            }
            return isEqual;
        }
        #endregion
    }
}

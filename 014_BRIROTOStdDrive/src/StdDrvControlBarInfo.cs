/*
 * Loads a drive's control bar description from a binary file in a shared control directory and
 * exposes it through the IStdDrvControlBarInfo views. When the type is first initialized, the
 * directory is read from the HKLM registry, or written there first, and two built-in bars with one
 * status record per bit are built. GetControlBarInfo picks a file from the module's id, the UI
 * language, the series and the revision. The private parser then reads a header and a run of
 * tagged sections through ControlBarStream. That stream keeps a running CRC of every byte read, so
 * the closing CRC section can be checked. Any failure gives the caller null.
 */
#region 

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Resources;
using Microsoft.Win32;
using log4net;
using BRIROTO.DataModel;
using BRIROTO.BasicObjects;
using ElnoVan;

#endregion

namespace BRIROTO.StdDrive
{
    /// <summary>
    /// One parsed control bar, or one of the two built-in defaults. Instances are built only by the
    /// static constructor and the parser, which fill the private lists that Buttons and StatusInfo
    /// wrap.
    /// </summary>
    public class StdDrvControlBarInfo : IStdDrvControlBarInfo
    {
        #region -- Enums --

        /// <summary>
        /// Outcome of parsing. Only Success gets past the public GetControlBarInfo, which turns
        /// every other code into null.
        /// </summary>
        public enum ControlBarResultCode
        {
            Success = 0,
            BadCrc = 2,
            BadFileVersion = 3,
            FileNameMismatch = 1000
        }

        /// <summary>
        /// Tag byte that starts each section after the file header. The parser reads one tag,
        /// handles its section and repeats until it meets the CRC tag.
        /// </summary>
        protected enum SectionType
        {
            ButtonSeparator = 0,
            DeviceStatus = 1,
            Feedback = 2,
            ReferenceSlider = 3,
            ProductSpecificStatus = 4,
            ProductSpecificStatusColors = 5,
            DirectionIndicator = 6,
            CRC = 255
        }

        #endregion

        /// <summary>
        /// A sub-class to describe control bar button information.
        /// </summary>
        public class ButtonInfo : IStdDrvControlBarButtonInfo
        {
            #region IStdDrvControlBarButtonInfo Members

            public IStdDrvControlBarInfo ControlBarInfo
            {
                get;
                set;
            }

            /// <summary>
            /// The standard drive button type.
            /// </summary>
            public StdDrvControlBarButtonType ButtonType
            { get; set; }

            public String ButtonText
            { get; set; }

            public String ToolTipText
            { get; set; }

            /// <summary>
            /// Icon file name as stored in the file, relative to the control directory. The parser
            /// appends it to s_controlDirectory to load ButtonImage.
            /// </summary>
            public String IconFileName;

            public System.Drawing.Image ButtonImage
            { get; set; }

            public UInt16 LogicStatusMask
            { get; set; }

            public UInt16 LogicCommandMask
            { get; set; }

            public UInt16 PressedFalseCommand
            { get; set; }

            public UInt16 PressedTrueCommand
            { get; set; }

            public UInt16 ReleasedCommand
            { get; set; }

            #endregion

        }

        /// <summary>
        /// Status record: a mask of logic status bits, one text per state of those bits, and a
        /// parallel color list. In the built-in bars each record masks one bit and holds two texts,
        /// the first for the bit clear and the second for the bit set.
        /// </summary>
        public class ProductSpecificStatusInfo : IStdDrvControlBarStatusInfo
        {
            /// <summary>
            /// Writable backing list for StatusTexts; the parser and the static constructor add to
            /// it directly.
            /// </summary>
            public List<String> StatusTextArray = new List<String>();

            /// <summary>
            /// Holds the color for the text at the same index. The parser adds Color.Empty for each
            /// text so that the colors section can later overwrite entries by index.
            /// </summary>
            public List<Color> Color = new List<System.Drawing.Color>();

            /// <summary>
            /// The read-only views wrap the lists themselves rather than copies, so texts and
            /// colors added later still show through StatusTexts and Colors.
            /// </summary>
            public ProductSpecificStatusInfo()
            {
                this.StatusTexts = new ReadOnlyCollection<String>(this.StatusTextArray);
                this.Colors = new ReadOnlyCollection<Color>(this.Color);
            }

            #region IStdDrvControlBarStatusInfo Members

            public IStdDrvControlBarInfo ControlBarInfo
            {
                get;
                set;
            }

            public UInt16 LogicStatusMask
            {
                get;
                set;
            }

            public IList<String> StatusTexts
            {
                get;
                private set;
            }

            public IList<Color> Colors
            {
                get;
                private set;
            } 
            #endregion
        }

        #region -- Constant and Static Definitions --

        /// <summary>
        /// Internal constructor. 
        /// </summary>
        internal StdDrvControlBarInfo()
        {
            // Buttons and StatusInfo wrap the private lists. Items that the parser or the static
            // constructor add after construction are therefore visible to callers, who can't
            // change them.
            Buttons = new ReadOnlyCollection<IStdDrvControlBarButtonInfo>(m_buttonInfo);
            StatusInfo = new ReadOnlyCollection<IStdDrvControlBarStatusInfo>(m_productStatusInfo);
        }

        /// <summary>
        /// Built-in bar: no buttons, only ProdSpecStatusIncluded set, no DeviceId, and sixteen
        /// one-bit status records whose texts come from resources.
        /// </summary>
        static public StdDrvControlBarInfo DefaultDsiControlBar
        {
            get;
            private set;
        }

        /// <summary>
        /// Built-in bar with every section flag clear, no DeviceId, and sixteen one-bit status
        /// records whose texts come from the DpiBitOff and DpiBitOn formats.
        /// </summary>
        static public StdDrvControlBarInfo DefaultDpiControlBar
        {
            get;
            private set;
        }

        #endregion

        #region -- Member Variables --

        private static ILog logger = log4net.LogManager.GetLogger(typeof(StdDrvControlBarInfo));

        #region Instance properties

        /// <summary>
        /// Taken from the caller's id, not from the file; null in both default bars.
        /// </summary>
        public RaStdDriveId DeviceId { get; private set; }

        /// <summary>
        /// Series byte from the file header. The parser returns FileNameMismatch unless it equals
        /// the series that was asked for.
        /// </summary>
        public Byte SeriesNumber { get; private set; }

        /// <summary>
        /// File version from standard drive control bar file.
        /// </summary>
        private Byte m_fileVersion;

        /// <summary>
        /// Character set from standard drive control bar file.
        /// </summary>
        private byte m_characterSet;

        public StdDrvLanguage LanguageCode { get; private set; }

        /// <summary>
        /// Each of these Included flags is set when the parser meets a section with the matching
        /// tag, even if that section holds no records.
        /// </summary>
        public Boolean ButtonsIncluded { get; private set; }

        public Boolean StatusIncluded { get; private set; }

        public Boolean FeedbackIncluded { get; private set; }

        public Boolean RefSliderIncluded { get; private set; }

        public Boolean ProdSpecStatusIncluded { get; private set; }

        public Boolean ProdSpecStatusColorsIncluded { get; private set; }

        public Boolean DirectionIndicatorIncluded { get; private set; }


        /// <summary>
        /// Tells how parsing ended; Success in both default bars.
        /// </summary>
        public ControlBarResultCode ResultCode { get; private set; }

        /// <summary>
        /// True when any of these five sections was read. The product-specific status and colors
        /// flags don't count, so DefaultDsiControlBar, which sets only ProdSpecStatusIncluded,
        /// reports false.
        /// </summary>
        public Boolean ControlBarPresent
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                return ButtonsIncluded ||
                    StatusIncluded ||
                    FeedbackIncluded ||
                    RefSliderIncluded ||
                    DirectionIndicatorIncluded;
            }
        }

        #endregion


        #region IStdDrvControlBarInfo Members

        private List<IStdDrvControlBarButtonInfo> m_buttonInfo = new List<IStdDrvControlBarButtonInfo>();

        List<IStdDrvControlBarStatusInfo> m_productStatusInfo = new List<IStdDrvControlBarStatusInfo>();

        public IList<IStdDrvControlBarButtonInfo> Buttons
        {
            get;
            private set;
        }

        public IList<IStdDrvControlBarStatusInfo> StatusInfo
        {
            get;
            private set;
        }

        #endregion

        #endregion

        /// <summary>
        /// Runs once, before the type is first used: resolves the control directory, then builds
        /// both default bars. If the registry lookup fails the directory stays empty, and
        /// GetControlBarStream then finds no files.
        /// </summary>
        static StdDrvControlBarInfo()
        {

            String pPath;
            // The bool result is ignored. On failure pPath is String.Empty, which
            // GetControlBarStream treats as having no directory.
            GetRACommonControlPath(out pPath);
            s_controlDirectory = pPath;

            List<String> statusList = new List<String>();

            ResourceManager resMan = new ResourceManager("BRIROTO.StdDrive.Properties.Resources", typeof(BRIROTO.StdDrive.Properties.Resources).Assembly);

            DefaultDsiControlBar = new StdDrvControlBarInfo()
            {
                DeviceId = null,
                ButtonsIncluded = false,
                DirectionIndicatorIncluded = false,
                FeedbackIncluded = false,
                LanguageCode = StdDrvLanguage.English,
                ProdSpecStatusColorsIncluded = false,
                ProdSpecStatusIncluded = true,
                RefSliderIncluded = false,
                ResultCode = ControlBarResultCode.Success,
                SeriesNumber = 0,
                StatusIncluded = false
            };

            // One record per bit of the 16-bit status word: bit 0 gets mask 0x0001 and bit 15 gets
            // 0x8000.
            for (Int32 bitIndex = 0; bitIndex < 0x10; ++bitIndex)
            {
                // statusList is reused for every bit. AddRange below copies its items, so clearing
                // it here leaves earlier records untouched.
                statusList.Clear();

                // Resource names carry the bit index in upper-case hex, so bit 10 reads
                // DsiStatus_A_0 and DsiStatus_A_1. A name missing from the resources gives null
                // from GetString.
                statusList.Add(resMan.GetString("DsiStatus_" + bitIndex.ToString("X") + "_0"));

                statusList.Add(resMan.GetString("DsiStatus_" + bitIndex.ToString("X") + "_1"));

                ProductSpecificStatusInfo psStatus = new ProductSpecificStatusInfo()
                {
                    LogicStatusMask = (UInt16)(1 << bitIndex),
                    ControlBarInfo = DefaultDsiControlBar
                };
                psStatus.StatusTextArray.AddRange(statusList);
                DefaultDsiControlBar.m_productStatusInfo.Add(psStatus);
            }

            DefaultDpiControlBar = new StdDrvControlBarInfo()
            {
                DeviceId = null,
                ButtonsIncluded = false,
                DirectionIndicatorIncluded = false,
                FeedbackIncluded = false,
                LanguageCode = StdDrvLanguage.English,
                ProdSpecStatusColorsIncluded = false,
                ProdSpecStatusIncluded = false,
                RefSliderIncluded = false,
                ResultCode = ControlBarResultCode.Success,
                SeriesNumber = 0,
                StatusIncluded = false
            };

            for (Int32 bitIndex = 0; bitIndex < 0x10; ++bitIndex)
            {

                ProductSpecificStatusInfo psStatus = new ProductSpecificStatusInfo()
                {
                    LogicStatusMask = (UInt16)(1 << bitIndex),
                    ControlBarInfo = DefaultDpiControlBar
                };
                // Each format gets the bit index as its one argument. The off text is added before
                // the on text, the same order the DSI texts use.
                psStatus.StatusTextArray.Add(String.Format(BRIROTO.StdDrive.Properties.Resources.DpiBitOff, bitIndex));
                psStatus.StatusTextArray.Add(String.Format(BRIROTO.StdDrive.Properties.Resources.DpiBitOn, bitIndex));
                DefaultDpiControlBar.m_productStatusInfo.Add(psStatus);
            }
        }

        /// <summary>
        /// Reads the Control Path value from the HKLM Common key. When the key or the value is
        /// missing it writes a default first and then reads again, so the path returned is what the
        /// registry now holds. Returns false, with controlDir empty, if the key or value still
        /// can't be read.
        /// </summary>
        static bool GetRACommonControlPath(out string controlDir)
        {
            controlDir = String.Empty;
            RegistryKey raCommon = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Fenlevio Automation\\Common");
            if (raCommon == null)
            {
                if (!SetRACommonKeys())
                    return false;
                raCommon = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Fenlevio Automation\\Common");
                if (raCommon == null)
                    return false;
            }
            // The as cast gives null both when the value is absent and when it isn't a string;
            // either case goes to the default write.
            string cmnCtrlDir = raCommon.GetValue("Control Path") as string;
            if (cmnCtrlDir == null)
            {
                if (!SetRACommonControlPathKey())
                    return false;
                cmnCtrlDir = raCommon.GetValue("Control Path") as string;
                if (cmnCtrlDir == null)
                    return false;
            }
            raCommon.Close();
            controlDir = cmnCtrlDir;
            return true;
        }

        /// <summary>
        /// Opens the key writable and stores the default path. Returns false if the key doesn't
        /// exist, and GetRACommonControlPath then fails as well.
        /// </summary>
        static bool SetRACommonControlPathKey()
        {
            RegistryKey raCommon = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Fenlevio Automation\\Common", true);
            if (raCommon == null)
                return false;
            // The trailing backslash matters: callers append file names straight onto this
            // directory, for example the directory followed by 0001870203.bin.
            string cmnCtrlDir = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + "\\Fenlevio Automation\\Common\\Control\\";
            raCommon.SetValue("Control Path", cmnCtrlDir);
            raCommon.Close();
            return true;
        }

        /// <summary>
        /// CreateSubKey creates the Common key or opens it if it already exists. The default
        /// Control Path is then written through a second, writable handle.
        /// </summary>
        static bool SetRACommonKeys()
        {
            RegistryKey raCommon = Registry.LocalMachine.CreateSubKey("SOFTWARE\\Fenlevio Automation\\Common");
            if (raCommon == null)
                return false;
            if (!SetRACommonControlPathKey())
                return false;
            raCommon.Close();
            return true;
        }

        /// <summary>
        /// Opens the first matching file, newest revision first: for each major revision from
        /// id.Version.Major down to 0 it tries the UI language and then English. It returns null,
        /// with id and language still set, when the directory is empty or no name matches. The
        /// caller owns the returned stream and must dispose it.
        /// </summary>
        static private Stream GetControlBarStream(Module module, Byte seriesNumber, out RaStdDriveId id, out StdDrvLanguage language)
        {
            // The UI culture is reduced to its neutral culture before the lookup, and a language
            // with no mapping falls back to English. This language names the first file tried and
            // is also the language the parser stores.
            CultureInfo neutralUiCulture = CultureHelper.GetNeutralCulture(System.Threading.Thread.CurrentThread.CurrentUICulture);
            if (!StdDrvHelper.TryGetLanguageForLcid(neutralUiCulture.LCID, out language))
                language = StdDrvLanguage.English;

            // The as cast gives null for a module whose id isn't an RaStdDriveId. When a control
            // directory is set, id.Version below then throws, and the public GetControlBarInfo
            // catches that and returns null.
            id = module.ModuleID as RaStdDriveId;

            if (String.IsNullOrEmpty(s_controlDirectory))
                return null;

            // Counts down to 0, so with major revision 3 the files for revisions 3, 2, 1 and 0 are
            // tried in turn.
            for (int revsionMajor = id.Version.Major; 0 <= revsionMajor; revsionMajor--)
            {
                String controlBarFileName;
                // Each field is two upper-case hex digits: language, brand, family, then
                // ConfigCode only when the family code is 0x90 or more, then series and revision.
                // Example: language 0, brand 1, family 0x87, series 2 and revision 3 give
                // 0001870203.bin.
                if (id.FamilyCode < 0x90u)
                    controlBarFileName = String.Format(@"{0:X2}{1:X2}{2:X2}{3:X2}{4:X2}.bin",
                        (byte)language, (uint)id.BrandCode, id.FamilyCode, seriesNumber, revsionMajor);
                else
                    controlBarFileName = String.Format(@"{0:X2}{1:X2}{2:X2}{3:X2}{4:X2}{5:X2}.bin",
                        (byte)language, (uint)id.BrandCode, id.FamilyCode, id.ConfigCode, seriesNumber, revsionMajor);
                // Directory and name are joined as plain strings, so s_controlDirectory must end
                // with a separator, as the default written by SetRACommonControlPathKey does.
                if (File.Exists(s_controlDirectory + controlBarFileName))
                    return File.Open(s_controlDirectory + controlBarFileName, FileMode.Open, FileAccess.Read, FileShare.Read);

                //-- If the localized version of control bar could not be found, use English. --//
                if (id.FamilyCode < 0x90u)
                    controlBarFileName = String.Format(@"{0:X2}{1:X2}{2:X2}{3:X2}{4:X2}.bin",
                        (byte)StdDrvLanguage.English, (uint)id.BrandCode, id.FamilyCode, seriesNumber, revsionMajor);
                else
                    controlBarFileName = String.Format(@"{0:X2}{1:X2}{2:X2}{3:X2}{4:X2}{5:X2}.bin",
                        (byte)StdDrvLanguage.English, (uint)id.BrandCode, id.FamilyCode, id.ConfigCode, seriesNumber, revsionMajor);
                if (File.Exists(s_controlDirectory + controlBarFileName))
                    return File.Open(s_controlDirectory + controlBarFileName, FileMode.Open, FileAccess.Read, FileShare.Read);
            }

            return null;
        }

        /// <summary>
        /// Control directory from the registry, set once by the static constructor; empty when the
        /// lookup failed.
        /// </summary>
        private static string s_controlDirectory;

        /// <summary>
        /// Returns the parsed bar for a module and series, or null in three cases: no file matches,
        /// the parse ends with a result other than Success, or anything throws. A truncated file is
        /// one example of the last case, since BinaryReader throws EndOfStreamException at the end
        /// of the stream. Exceptions are logged at error level.
        /// </summary>
        static public StdDrvControlBarInfo GetControlBarInfo(Module module, Byte seriesNumber)
        {
            try
            {
                RaStdDriveId id;
                StdDrvLanguage language;
                // The using block closes the file whatever the parse outcome. A null stream is
                // allowed in a using statement and is checked just below.
                using (Stream stream = GetControlBarStream(module, seriesNumber, out id, out language))
                {
                    if (ReferenceEquals(stream, null))
                        return null;

                    StdDrvControlBarInfo ctrlBarInfo = GetControlBarInfo(stream, id, seriesNumber, language);
                    if (ctrlBarInfo.ResultCode != StdDrvControlBarInfo.ControlBarResultCode.Success)
                        return null;
                    return ctrlBarInfo;
                }

            } // try
            catch (Exception ex)
            {
                if (logger.IsErrorEnabled)
                    logger.Error("Exception", ex);
                return null;
            }
        }

        /// <summary>
        /// Parses one file: a 7-byte header, then sections until the CRC tag. It returns a new
        /// instance whose ResultCode tells how parsing ended; reading past the end of the stream
        /// throws instead of returning.
        /// </summary>
        private static StdDrvControlBarInfo GetControlBarInfo(Stream stream, RaStdDriveId id, byte seriesNumber, StdDrvLanguage language)
        {
            StdDrvControlBarInfo ctrlBarInfo = new StdDrvControlBarInfo();
            // Reading through ControlBarStream makes every byte the BinaryReader consumes feed the
            // running CRC that the CRC section checks.
            ControlBarStream surrogateStream = new ControlBarStream(stream);
            BinaryReader reader = new BinaryReader(surrogateStream);

            ctrlBarInfo.ResultCode = ControlBarResultCode.Success; //-- Assume success until proven otherwise. --//

            SectionType sectionType = SectionType.ButtonSeparator;
            UInt16 FileCRC = 0;

            // Only version 1 is understood. Any other first byte gives BadFileVersion, and nothing
            // else is read.
            ctrlBarInfo.m_fileVersion = reader.ReadByte();
            if (ctrlBarInfo.m_fileVersion == 1)
            {
                UInt32 dataSize;
                Byte buttonCount;
                ButtonInfo currentButtonInfo;
                ProductSpecificStatusInfo currentPSStatusInfo;

                // After the version byte the header holds brand low byte, processor version,
                // series, one skipped byte, language and character set.
                byte brandLowByte = reader.ReadByte();
                byte processorVersion = reader.ReadByte();
                ctrlBarInfo.SeriesNumber = reader.ReadByte(); //seriesMSB;
                reader.ReadByte(); //recordsLSB;
                Byte moduleSeriesNumber = seriesNumber;
                ctrlBarInfo.DeviceId = id;
                // The language byte is stored as read. Unlike brand, processor and series, it
                // isn't compared with what was asked for, so an English fallback file is accepted.
                ctrlBarInfo.LanguageCode = (StdDrvLanguage)reader.ReadByte();
                ctrlBarInfo.m_characterSet = reader.ReadByte();

                // Brand is compared on its low byte only; for example, brand code 0x0001 matches
                // header byte 0x01. A mismatch returns at once with FileNameMismatch, leaving
                // every section flag false and both lists empty.
                if (brandLowByte != (Byte)(UInt16)id.BrandCode ||
                    processorVersion != id.FamilyCode ||
                    ctrlBarInfo.SeriesNumber != moduleSeriesNumber)
                {
                    ctrlBarInfo.ResultCode = ControlBarResultCode.FileNameMismatch;
                    return ctrlBarInfo;
                }

                // Sections may come in any order and may repeat. The loop ends only at the CRC
                // tag, so a file without one runs on until the reader throws at the end of the
                // stream.
                Boolean ctrlBarFieldsNotFinished = true;
                while (ctrlBarFieldsNotFinished)
                {
                    sectionType = (SectionType)reader.ReadByte();
                    switch (sectionType)
                    {
                        case SectionType.ButtonSeparator:
                            ctrlBarInfo.ButtonsIncluded = true;
                            // The section size is read but not used. The count byte that follows
                            // says how many button records come next.
                            dataSize = reader.ReadUInt32();
                            buttonCount = reader.ReadByte();

                            // Each record holds a type byte, an icon name, then five little-endian
                            // UInt16 values: status mask, command mask, and the pressed-false,
                            // pressed-true and released commands. Button text and tooltip follow.
                            // A second button section appends to the same list.
                            for (Int32 buttonTypeIndex = 0; buttonTypeIndex < buttonCount; buttonTypeIndex++)
                            {
                                currentButtonInfo = new ButtonInfo();

                                currentButtonInfo.ControlBarInfo = ctrlBarInfo;

                                currentButtonInfo.ButtonType = (StdDrvControlBarButtonType)reader.ReadByte();

                                currentButtonInfo.IconFileName = MfcSerializeHelpers.ReadCString(reader);

                                currentButtonInfo.LogicStatusMask = reader.ReadUInt16();

                                currentButtonInfo.LogicCommandMask = reader.ReadUInt16();

                                currentButtonInfo.PressedFalseCommand = reader.ReadUInt16();

                                currentButtonInfo.PressedTrueCommand = reader.ReadUInt16();

                                currentButtonInfo.ReleasedCommand = reader.ReadUInt16();

                                currentButtonInfo.ButtonText = MfcSerializeHelpers.ReadCString(reader);

                                currentButtonInfo.ToolTipText = MfcSerializeHelpers.ReadCString(reader);

                                // Uses the embedded default icon when the name is empty or the
                                // file isn't in the control directory.
                                if (!String.IsNullOrEmpty(currentButtonInfo.IconFileName) && File.Exists(s_controlDirectory + currentButtonInfo.IconFileName))
                                {
                                    Icon ico = new Icon(s_controlDirectory + currentButtonInfo.IconFileName);
                                    currentButtonInfo.ButtonImage = ico.ToBitmap();
                                }
                                else
                                {
                                    currentButtonInfo.ButtonImage = BRIROTO.StdDrive.Properties.Resources.DefaultButtonIcon.ToBitmap();
                                }

                                ctrlBarInfo.m_buttonInfo.Add(currentButtonInfo);

                            } // foreach currentButtonInfo
                            break;

                        // For this section, and for the Feedback, ReferenceSlider and
                        // DirectionIndicator sections, only the flag and the size field are read;
                        // the next byte is taken as the following section tag.
                        case SectionType.DeviceStatus:
                            ctrlBarInfo.StatusIncluded = true;
                            dataSize = reader.ReadUInt32();
                            break;

                        case SectionType.Feedback:
                            ctrlBarInfo.FeedbackIncluded = true;
                            dataSize = reader.ReadUInt32();
                            break;

                        case SectionType.ReferenceSlider:
                            ctrlBarInfo.RefSliderIncluded = true;
                            dataSize = reader.ReadUInt32();
                            break;

                        case SectionType.ProductSpecificStatus:
                            ctrlBarInfo.ProdSpecStatusIncluded = true;
                            dataSize = reader.ReadUInt32();

                            // The record count is one byte, so a section holds at most 255
                            // records. Each record is a UInt16 mask followed by its texts.
                            Byte numRecords = reader.ReadByte();
                            for (Int64 recordIndex = 0; recordIndex < numRecords; ++recordIndex)
                            {

                                currentPSStatusInfo = new ProductSpecificStatusInfo();
                                currentPSStatusInfo.ControlBarInfo = ctrlBarInfo;

                                currentPSStatusInfo.LogicStatusMask = reader.ReadUInt16();

                                // One text per combination of the masked bits: a mask such as
                                // 0x0003, with two bits set, gets 1 << 2 = 4 texts. For a zero
                                // mask 1 << 0 = 1, which is set to 0, so that record gets no
                                // texts.
                                Byte numBitsSet = (Byte)Math2.GetNumberOfBitsSet(currentPSStatusInfo.LogicStatusMask);
                                Byte numTextStrings = (Byte)(1 << numBitsSet);
                                if (numTextStrings == 1) numTextStrings = 0;

                                for (Int64 textStringIndex = 0; textStringIndex < numTextStrings; ++textStringIndex)
                                {

                                    currentPSStatusInfo.StatusTextArray.Add(MfcSerializeHelpers.ReadCString(reader));
                                    // Adding Color.Empty keeps Color the same length as the text
                                    // list, so the colors section can assign by index without
                                    // adding.
                                    currentPSStatusInfo.Color.Add(Color.Empty);

                                }

                                ctrlBarInfo.m_productStatusInfo.Add(currentPSStatusInfo);

                            }
                            break;

                        // Reads one Int32 ARGB value for each text already parsed, record by
                        // record in text order. The colors line up with the texts only when this
                        // section comes after the product-specific status section; if no records
                        // exist yet, none are read.
                        case SectionType.ProductSpecificStatusColors:
                            ctrlBarInfo.ProdSpecStatusColorsIncluded = true;
                            dataSize = reader.ReadUInt32();

                            for (Int32 i = 0; i < ctrlBarInfo.m_productStatusInfo.Count; ++i)
                            {
                                for (Int32 j = 0; j < ctrlBarInfo.m_productStatusInfo[i].StatusTexts.Count; ++j)
                                {
                                    (ctrlBarInfo.m_productStatusInfo[i] as ProductSpecificStatusInfo).Color[j] = Color.FromArgb(reader.ReadInt32());
                                }
                            }

                            break;

                        case SectionType.DirectionIndicator:
                            ctrlBarInfo.DirectionIndicatorIncluded = true;
                            dataSize = reader.ReadUInt32();
                            break;

                        case SectionType.CRC:
                            // ModuleCRC is taken before the two CRC bytes are read, so it covers
                            // every byte from the version byte through this section's tag. Reading
                            // those bytes first would fold the stored CRC into the value it is
                            // compared with.
                            UInt16 ModuleCRC = surrogateStream.CRC;
                            FileCRC = reader.ReadUInt16();
                            // On a mismatch only BadCrc is set and the bar is still returned; the
                            // public method turns that result into null.
                            if (FileCRC != ModuleCRC)
                            {
                                ctrlBarInfo.ResultCode = ControlBarResultCode.BadCrc;
                            }
                            ctrlBarFieldsNotFinished = false;
                            break;

                        // Unknown tags are skipped by their UInt32 size. ReadBytes takes an int,
                        // so the low 31 bits are skipped first. When the top bit is set,
                        // 0x7FFFFFFF + 1 more bytes follow: size 0x80000005 skips 5, then
                        // 0x80000000, which makes 0x80000005 in all.
                        default:
                            dataSize = reader.ReadUInt32();
                            reader.ReadBytes((int)dataSize & Int32.MaxValue); //-- Masking the high bit prevents negative values. --//
                            if (dataSize > 0x7FFFFFFF)
                            {
                                //-- Skip the remaining bytes that do not fit into an Int32 count. --//
                                reader.ReadBytes(Int32.MaxValue);
                                reader.ReadBytes(1);
                            }
                            break;

                    } // switch

                } // while

            }
            else
            {
                // A version other than 1 is logged and reported as BadFileVersion; the returned
                // instance has no sections.
                if (logger.IsErrorEnabled)
                    logger.Error("Wrong version");
                ctrlBarInfo.ResultCode = ControlBarResultCode.BadFileVersion;
            } // if version
            return ctrlBarInfo;

        }

        
    }

    /// <summary>
    /// Pass-through wrapper that keeps a running CRC, starting at zero, of every byte returned by
    /// Read. Writes, seeks and position changes go to the inner stream and leave the CRC alone, so
    /// the CRC reflects the bytes in the order they were read, not their file positions.
    /// </summary>
    internal class ControlBarStream : Stream
    {
        private static ILog logger = LogManager.GetLogger(typeof(ControlBarStream));
        private UInt16 m_crc;
        private Stream m_stream;

        public UInt16 CRC 
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                return m_crc;
            }
        }

        /// <summary>
        /// The wrapper doesn't close the inner stream; the using block in GetControlBarInfo does
        /// that.
        /// </summary>
        public ControlBarStream(Stream stream)
        {
            m_stream = stream;
        }

        public override bool CanRead
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                return m_stream.CanRead;
            }
        }

        public override bool CanSeek
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                return m_stream.CanSeek;
            }
        }

        public override bool CanWrite
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                return m_stream.CanWrite;
            }
        }

        [System.Diagnostics.DebuggerStepThrough]
        public override void Flush()
        {
            m_stream.Flush();
        }

        public override long Length
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                return m_stream.Length;
            }
        }

        public override long Position
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                return m_stream.Position;
            }
            [System.Diagnostics.DebuggerStepThrough]
            set
            {
                m_stream.Position = value;
            }
        }

        /// <summary>
        /// Only the bytes actually returned are added. The inclusive range runs from offset to
        /// offset + result - 1, so a 0-byte read at the end of the stream adds nothing.
        /// </summary>
        public override int Read(byte[] buffer, int offset, int count)
        {
            int result = m_stream.Read(buffer, offset, count);
            UpdateCRC(buffer, offset, offset + result - 1);
            return result;
        }

        [System.Diagnostics.DebuggerStepThrough]
        public override long Seek(long offset, SeekOrigin origin)
        {
            return m_stream.Seek(offset, origin);
        }

        [System.Diagnostics.DebuggerStepThrough]
        public override void SetLength(long value)
        {
            m_stream.SetLength(value);
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            m_stream.Write(buffer, offset, count);
        }

        private void UpdateCRC(byte[] buffer, int start, int end)
        {
            for (Int32 i = start; i <= end; ++i)
            {
                UpdateCRC(buffer[i]);
            }
        }

        /// <summary>
        /// Processes one byte: it is XORed into the low byte of the CRC while the high byte is
        /// kept. Then, eight times, the CRC shifts right and XORs in 0xA001 whenever the bit
        /// shifted out was 1.
        /// </summary>
        private void UpdateCRC(byte value)
        {
            Byte x = (Byte)(value ^ (Byte)m_crc);
            m_crc &= 0xFF00;
            m_crc |= x;

            // Trace from a CRC of 0 with input 0x01: the low byte becomes 0x01, and the eight
            // rounds give 0xA001, 0xF001, 0xD801, 0xCC01, 0xC601, 0xC301, 0xC181 and finally
            // 0xC0C1.
            for (Int32 j = 0; j < 8; ++j)
            {
                if ((m_crc & 1) != 0)
                {
                    m_crc >>= 1;
                    m_crc ^= 0xA001;
                }
                else
                {
                    m_crc >>= 1;
                }
            }
        }
    }

}

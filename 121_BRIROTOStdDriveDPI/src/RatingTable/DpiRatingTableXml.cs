/*
 * Parses a rating-table XML document into a read-only model and keeps one drive parameter in step
 * with bits of the active rating-option byte. DpiRatingTableXml reads option texts, voltage and
 * duty mode texts and a list of ratings from a single shared XmlReaderEx. Each rating in turn
 * builds rating options, parameter limits and compatible-driver lists by reading the same reader.
 * Text sets key localized strings by language, and LocalizedText chooses one string for the
 * current UI culture. The two sync classes copy bits 1–2 (duty) and bit 0 (voltage) between the
 * rating-option byte and a parameter, using a re-entry flag and timestamp checks.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI.BasicParameters;
using BRIROTO.StdDrive.DPI.DisplayLanguage;
using BRIROTO.StdDrive.DPI.Parameters;
using BRIROTO.StdDrive.DPI.PeripheralPorts;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.RatingTable {
   /// <summary>
   /// Root of the parsed rating table. It holds the voltage and duty mode texts and all ratings,
   /// keyed by rating code.
   /// </summary>
   public class DpiRatingTableXml {

      /// <summary>
      /// Shared with every class in this file; they log their warnings through it and parsing
      /// continues.
      /// </summary>
      internal static log4net.ILog logger = log4net.LogManager.GetLogger(typeof(DpiRatingTableXml));
      /// <summary>
      /// Element and attribute names compared against the reader's current Name; the other classes
      /// here use them too.
      /// </summary>
      internal const string RatingTableString = "RatingTable";
      internal const string OptionTextsString = "OptionTexts";
      internal const string OptionString = "Option";
      internal const string BitString = "Bit";
      internal const string LowTextString = "LowText";
      internal const string HighTextString = "HighText";
      internal const string LanguageCodeString = "LanguageCode";
      internal const string VoltageModesString = "VoltageModes";
      internal const string DutyModesString = "DutyModes";
      internal const string RatingsString = "Ratings";
      internal const string RatingIDString = "RatingID";
      internal const string RatingCodeString = "RatingCode";
      internal const string DeviceRatingString = "DeviceRating";
      internal const string RatingOptionString = "RatingOption";
      internal const string RatingOptionsString = "RatingOptions";
      internal const string RatingVoltageString = "RatingVoltage";
      internal const string RatingCurrentString = "RatingCurrent";
      internal const string RatingTextString = "RatingText";
      internal const string CatalogTextString = "CatalogText";
      internal const string DescriptiveTextString = "DescriptiveText";
      internal const string ParametersString = "Parameters";
      internal const string ParameterDataString = "ParameterData";
      internal const string ParameterNumberString = "ParameterNumber";
      internal const string MinValueString = "MinValue";
      internal const string MaxValueString = "MaxValue";
      internal const string DefaultValueString = "DefaultValue";
      internal const string RequiredVirtualDevicesString = "RequiredVirtualDevices";
      internal const string CompatibleDriversString = "CompatibleDrivers";
      internal const string DriverInfoString = "DriverInfo";
      internal const string DriverCodeString = "DriverCode";
      internal const string AdditionalSlotsString = "AdditionalSlots";
      internal const string QuantityLimitString = "QuantityLimit";
      internal const string PortString = "Port";

      /// <summary>
      /// Stays null unless a VoltageModes element or an Option with Bit 0 was parsed. The
      /// constructor warns in that case.
      /// </summary>
      private VoltageModes m_voltageModes;
      private DutyModes m_dutyModes;
      public VoltageModes VoltageModeTexts {
         get {
            return m_voltageModes;
         }
      }
      public DutyModes DutyModeTexts {
         get {
            return m_dutyModes;
         }
      }
      /// <summary>
      /// Read-only view over m_RatingInfos; it is created before parsing fills the list.
      /// </summary>
      public ReadOnlySortedList<uint, RatingInfoSet> RatingInfos { get; private set; }
      private SortedList<uint, RatingInfoSet> m_RatingInfos = new SortedList<uint, RatingInfoSet>();

      /// <summary>
      /// The reader must be positioned on the RatingTable element. Unknown child elements are
      /// ignored, and a missing section only produces a warning, not an exception.
      /// </summary>
      internal DpiRatingTableXml(XmlReaderEx xmlData) {
         RatingInfos = new ReadOnlySortedList<uint, RatingInfoSet>(m_RatingInfos);
         // The loop variable is unused; each pass switches on the reader's current Name instead.
         foreach(string child in xmlData.ChildNodes) {
            switch(xmlData.Name) {
            case OptionTextsString:
               ParseOptionTexts(xmlData);
               break;
            case VoltageModesString:
               // This assignment is unconditional, while ParseOptionTexts only fills a null field.
               // A VoltageModes element therefore takes precedence over Option Bit 0 in either
               // document order. The same holds for DutyModes at the next case.
               m_voltageModes = new VoltageModes(xmlData);
               break;
            case DutyModesString:
               m_dutyModes = new DutyModes(xmlData);
               break;
            case RatingsString:
               ParseRatings(xmlData);
               break;
            }
         }
         // These checks only warn. Callers must expect VoltageModeTexts or DutyModeTexts to be
         // null and RatingInfos to be empty.
         if(m_voltageModes == null) {
            if(logger.IsWarnEnabled) {
               logger.Warn("No voltage mode texts specified in XML file");
            }
         }
         if(m_dutyModes == null) {
            if(logger.IsWarnEnabled) {
               logger.Warn("No duty mode texts specified in XML file");
            }
         }
         if(m_RatingInfos.Count == 0) {
            if(logger.IsWarnEnabled) {
               logger.Warn("No ratings found");
            }
         }
      }

      /// <summary>
      /// Builds one RatingInfoSet per RatingID child; other children are skipped.
      /// </summary>
      private void ParseRatings(XmlReaderEx ratingsNode) {
         foreach(string child in ratingsNode.ChildNodes) {
            if(ratingsNode.Name == RatingIDString) {
               RatingInfoSet ratingInfoSet = new RatingInfoSet(ratingsNode);
               // Uses indexer assignment, so a later RatingID with the same code replaces the
               // earlier one. A RatingID without a RatingCode element is stored under 0.
               m_RatingInfos[ratingInfoSet.RatingCode] = ratingInfoSet;
            }
         }
      }

      /// <summary>
      /// Reads Option elements as an alternative source of mode texts. Bit 0 means voltage and bit
      /// 1 means duty; other bit numbers are ignored.
      /// </summary>
      private void ParseOptionTexts(XmlReaderEx optionTextsNode) {
         foreach(string child in optionTextsNode.ChildNodes) {
            if(optionTextsNode.Name == OptionString) {
               string bitString = optionTextsNode.GetAttribute(BitString);
               // An Option without a Bit attribute is skipped with a warning, and its children are
               // not read.
               if(bitString == null) {
                  if(logger.IsWarnEnabled) {
                     logger.Warn("No Bit number for Option");
                  }
               }
               else {
                  // byte.Parse throws on text that is not numeric or is above 255, which aborts
                  // the whole table.
                  byte bit = byte.Parse(bitString);
                  // The reader is passed while still on the Option element, so the mode
                  // constructor takes its LowText/HighText branch. A repeated Option with the same
                  // bit is ignored once the field is set.
                  if(bit == 0 && m_voltageModes == null) {
                     m_voltageModes = new VoltageModes(optionTextsNode);
                  }
                  else if(bit == 1 && m_dutyModes == null) {
                     m_dutyModes = new DutyModes(optionTextsNode);
                  }
               }
            }
         }
      }
   }
   /// <summary>
   /// All localized texts for one voltage mode, keyed by language code.
   /// </summary>
   public class VoltageTextSet {
      public VoltageMode VoltageMode { get; private set; }
      public LocalizedText VoltageTexts { get; private set; }

      private SortedList<StdDrvLanguage, OptionText> m_voltageTexts = new SortedList<StdDrvLanguage, OptionText>();
      internal VoltageTextSet(VoltageMode voltageMode) {
         VoltageTexts = new LocalizedText(m_voltageTexts);
         this.VoltageMode = voltageMode;
      }
      /// <summary>
      /// Adds one text from the current element. It returns false, with a warning, when the
      /// LanguageCode attribute is missing.
      /// </summary>
      internal bool addVoltageText(XmlReaderEx voltageTextXml) {
         string languageCodeString = voltageTextXml.GetAttribute(DpiRatingTableXml.LanguageCodeString);
         // The content is read before the attribute check, so the reader consumes the element even
         // when the text is then discarded.
         string text = voltageTextXml.ReadElementContentAsString();
         if(languageCodeString == null) {
            if(DpiRatingTableXml.logger.IsWarnEnabled) {
               DpiRatingTableXml.logger.Warn("No Language Code for VoltsNText");
            }
            return false;
         }
         // The numeric attribute is cast directly to StdDrvLanguage; no range check is made
         // against the enum.
         StdDrvLanguage languageCode = (StdDrvLanguage)byte.Parse(languageCodeString);
         // SortedList.Add throws ArgumentException when the same language appears twice for one
         // mode.
         m_voltageTexts.Add(languageCode, new OptionText(languageCode, text));
         return true;
      }
   }

   /// <summary>
   /// One string paired with its language.
   /// </summary>
   public class OptionText {

      public StdDrvLanguage LanguageCode { get; private set; }
      public string Text { get; private set; }
      internal OptionText(StdDrvLanguage langCode, string text) {
         this.LanguageCode = langCode;
         this.Text = text;
      }
   }
   /// <summary>
   /// All localized texts for one duty mode, keyed by language code. It mirrors VoltageTextSet.
   /// </summary>
   public class DutyTextSet {
      public DutyMode DutyMode { get; private set; }
      public LocalizedText DutyTexts { get; private set; }

      private SortedList<StdDrvLanguage, OptionText> m_dutyTexts = new SortedList<StdDrvLanguage, OptionText>();
      internal DutyTextSet(DutyMode dutyMode) {
         DutyTexts = new LocalizedText(m_dutyTexts);
         this.DutyMode = dutyMode;
      }
      /// <summary>
      /// Same rules as addVoltageText: content is consumed first, a missing LanguageCode returns
      /// false, and a duplicate language throws.
      /// </summary>
      internal bool addDutyText(XmlReaderEx dutyTextXml) {
         string languageCodeString = dutyTextXml.GetAttribute(DpiRatingTableXml.LanguageCodeString);
         string text = dutyTextXml.ReadElementContentAsString();
         if(languageCodeString == null) {
            if(DpiRatingTableXml.logger.IsWarnEnabled) {
               DpiRatingTableXml.logger.Warn("No Language Code for DutyNText");
            }
            return false;
         }
         StdDrvLanguage languageCode = (StdDrvLanguage)byte.Parse(languageCodeString);
         m_dutyTexts.Add(languageCode, new OptionText(languageCode, text));
         return true;
      }
   }
   /// <summary>
   /// Groups voltage texts by mode. It accepts either an Option element with LowText/HighText
   /// children or a container of VoltsNText children.
   /// </summary>
   public class VoltageModes {
      public ReadOnlySortedList<VoltageMode, VoltageTextSet> VoltageTexts { get; private set; }
      private SortedList<VoltageMode, VoltageTextSet> m_voltageTexts = new SortedList<VoltageMode, VoltageTextSet>();
      internal VoltageModes(XmlReaderEx voltageModesNode) {
         VoltageTexts = new ReadOnlySortedList<VoltageMode, VoltageTextSet>(m_voltageTexts);
         // The reader's Name at construction time selects the schema. Option comes from
         // ParseOptionTexts; any other name, such as VoltageModes, uses the VoltsNText branch.
         if(voltageModesNode.Name == DpiRatingTableXml.OptionString) {
            foreach(string child in voltageModesNode.ChildNodes) {
               VoltageMode voltageMode;
               // LowText maps to LowVoltage and HighText maps to HighVoltage.
               switch(voltageModesNode.Name) {
               case DpiRatingTableXml.LowTextString:
                  voltageMode = VoltageMode.LowVoltage;
                  break;
               case DpiRatingTableXml.HighTextString:
                  voltageMode = VoltageMode.HighVoltage;
                  break;
               default:
                  if(DpiRatingTableXml.logger.IsWarnEnabled) {
                     DpiRatingTableXml.logger.Warn("Invalid Option child tag name");
                  }
                  // An unexpected child name stops parsing of the remaining children. Texts added
                  // so far are kept.
                  return;
               }
               // The first text for a mode creates its set; later texts in other languages join
               // the same set.
               if(!m_voltageTexts.ContainsKey(voltageMode)) {
                  m_voltageTexts.Add(voltageMode, new VoltageTextSet(voltageMode));
               }
               m_voltageTexts[voltageMode].addVoltageText(voltageModesNode);
            }
         }
         else {
            // Children that do not match the VoltsNText shape are skipped without a warning.
            foreach(string child in voltageModesNode.ChildNodes) {
               string name = voltageModesNode.Name;
               if(name.StartsWith("Volts") && name.EndsWith("Text")) {
                  // "Volts" plus "Text" is 9 characters, so a name shorter than 10 has no number.
                  // This case stops the loop rather than skipping the child.
                  if(name.Length < 10) {
                     if(DpiRatingTableXml.logger.IsWarnEnabled) {
                        DpiRatingTableXml.logger.Warn("Invalid VoltsNText tag name");
                     }
                     return;
                  }
                  // The digits between the prefix and the suffix give the mode. For "Volts12Text"
                  // (length 11), Substring(5, 2) is "12", which becomes mode 12. Text that is not
                  // numeric makes byte.Parse throw.
                  VoltageMode voltageMode = (VoltageMode)byte.Parse(name.Substring(5, name.Length - 9));
                  if(!m_voltageTexts.ContainsKey(voltageMode)) {
                     m_voltageTexts.Add(voltageMode, new VoltageTextSet(voltageMode));
                  }
                  m_voltageTexts[voltageMode].addVoltageText(voltageModesNode);
               }
            }
         }
      }
   }
   /// <summary>
   /// Groups duty texts by mode, using the same two schemas as VoltageModes.
   /// </summary>
   public class DutyModes {
      public ReadOnlySortedList<DutyMode, DutyTextSet> DutyTexts { get; private set; }

      private SortedList<DutyMode, DutyTextSet> m_dutyTexts = new SortedList<DutyMode, DutyTextSet>();
      internal DutyModes(XmlReaderEx dutyModesNode) {
         DutyTexts = new ReadOnlySortedList<DutyMode, DutyTextSet>(m_dutyTexts);
         // An Option element uses LowText for NormalDuty and HighText for HeavyDuty; any other
         // name uses the DutyNText branch.
         if(dutyModesNode.Name == DpiRatingTableXml.OptionString) {
            foreach(string child in dutyModesNode.ChildNodes) {
               DutyMode mode;
               switch(dutyModesNode.Name) {
               case DpiRatingTableXml.LowTextString:
                  mode = DutyMode.NormalDuty;
                  break;
               case DpiRatingTableXml.HighTextString:
                  mode = DutyMode.HeavyDuty;
                  break;
               default:
                  if(DpiRatingTableXml.logger.IsWarnEnabled) {
                     DpiRatingTableXml.logger.Warn("Invalid Option child tag name");
                  }
                  // An unexpected child name ends parsing early; sets already built are kept.
                  return;
               }
               if(!m_dutyTexts.ContainsKey(mode)) {
                  m_dutyTexts.Add(mode, new DutyTextSet(mode));
               }
               m_dutyTexts[mode].addDutyText(dutyModesNode);
            }
         }
         else {
            foreach(string child in dutyModesNode.ChildNodes) {
               string name = dutyModesNode.Name;
               if(name.StartsWith("Duty") && name.EndsWith("Text")) {
                  // "Duty" plus "Text" is 8 characters, so at least 9 are needed for a number. A
                  // shorter name stops the loop.
                  if(name.Length < 9) {
                     if(DpiRatingTableXml.logger.IsWarnEnabled) {
                        DpiRatingTableXml.logger.Warn("Invalid DutyNText tag name");
                     }
                     return;
                  }
                  // For "Duty2Text" (length 9), Substring(4, 1) is "2", which is cast to DutyMode
                  // 2.
                  DutyMode mode = (DutyMode)byte.Parse(name.Substring(4, name.Length - 8));
                  if(!m_dutyTexts.ContainsKey(mode)) {
                     m_dutyTexts.Add(mode, new DutyTextSet(mode));
                  }
                  m_dutyTexts[mode].addDutyText(dutyModesNode);
               }
            }
         }
      }
   }
   /// <summary>
   /// One rating parsed from a RatingID element: its code, its options keyed by option byte, and
   /// its compatible-driver lists keyed by port.
   /// </summary>
   public class RatingInfoSet {
      public uint RatingCode { get; private set; }

      /// <summary>
      /// Separates an absent RequiredVirtualDevices element from an explicit 0, since both leave
      /// the value at 0.
      /// </summary>
      public bool RequiredVirtualDevicesDefined { get; private set; }
      public UInt16 RequiredVirtualDevices { get; private set; }

      public ReadOnlySortedList<UInt16, CompatibleDriverList> CompatibleDrivers { get; private set; }

      public ReadOnlySortedList<byte, RatingOption> RatingOptions { get; private set; }
      private SortedList<byte, RatingOption> m_ratingOptions = new SortedList<byte, RatingOption>();

      private SortedList<UInt16, CompatibleDriverList> m_compatibleDrivers = new SortedList<UInt16, CompatibleDriverList>();

      /// <summary>
      /// Children may appear in any order. Unknown names are ignored, and a missing RatingCode
      /// leaves the code at 0.
      /// </summary>
      internal RatingInfoSet(XmlReaderEx ratingIdNodeXml) {
         RequiredVirtualDevicesDefined = false;
         RatingOptions = new ReadOnlySortedList<byte, RatingOption>(m_ratingOptions);
         CompatibleDrivers = new ReadOnlySortedList<ushort, CompatibleDriverList>(m_compatibleDrivers);
         foreach(string child in ratingIdNodeXml.ChildNodes) {
            switch(ratingIdNodeXml.Name) {
            case DpiRatingTableXml.RatingCodeString:
               // uint.Parse throws on text that is empty or not numeric, which aborts the
               // enclosing RatingTable parse.
               RatingCode = uint.Parse(ratingIdNodeXml.ReadElementContentAsString());
               break;
            case DpiRatingTableXml.DeviceRatingString:
               ParseDeviceRating(ratingIdNodeXml);
               break;
            case DpiRatingTableXml.RequiredVirtualDevicesString:
               RequiredVirtualDevicesDefined = true;
               RequiredVirtualDevices = UInt16.Parse(ratingIdNodeXml.ReadElementContentAsString());
               break;
            case DpiRatingTableXml.CompatibleDriversString:
               ParseCompatibleDrivers(ratingIdNodeXml);
               break;
            }
         }
      }

      /// <summary>
      /// Each RatingOption child becomes one option; other children are skipped.
      /// </summary>
      private void ParseDeviceRating(XmlReaderEx deviceRatingXml) {
         foreach(string child in deviceRatingXml.ChildNodes) {
            if(deviceRatingXml.Name == DpiRatingTableXml.RatingOptionString) {
               RatingOption ratingOption = new RatingOption(deviceRatingXml);
               // Keyed by the option byte; a repeated byte replaces the earlier option.
               m_ratingOptions[ratingOption.RatingOptions] = ratingOption;
            }
         }
      }

      /// <summary>
      /// Reads one CompatibleDrivers element whose Port attribute gives the key.
      /// </summary>
      private void ParseCompatibleDrivers(XmlReaderEx driversXml) {
         string portString = driversXml.GetAttribute(DpiRatingTableXml.PortString);
         // Without a Port attribute, the element's drivers are not read and nothing is stored.
         if(portString == null) {
            if(DpiRatingTableXml.logger.IsWarnEnabled) {
               DpiRatingTableXml.logger.Warn("No Port number for Compatible Driver");
            }
            return;
         }
         ushort port = ushort.Parse(portString);
         CompatibleDriverList driver = new CompatibleDriverList(driversXml);

         // A second CompatibleDrivers element with the same port replaces the first.
         m_compatibleDrivers[port] = driver;
      }
   }

   /// <summary>
   /// One option of a rating. It holds the option byte, the voltage and current strings, localized
   /// texts and the parameter limits that apply to the option.
   /// </summary>
   public class RatingOption {

      public byte RatingOptions { get; private set; }
      public string RatingVoltage { get; private set; }
      public string RatingCurrent { get; private set; }
      public LocalizedText RatingText { get; private set; }
      public string CatalogText { get; private set; }
      public LocalizedText DescriptiveText { get; private set; }
      public ReadOnlyCollection<ParameterData> Parameters { get; private set; }

      private SortedList<StdDrvLanguage, OptionText> m_ratingText;
      private SortedList<StdDrvLanguage, OptionText> m_descriptiveText;
      private List<ParameterData> m_parameters;

      /// <summary>
      /// The collections and their read-only wrappers are created before the loop, so a child that
      /// is absent leaves an empty list rather than null. String properties stay null when their
      /// element is missing.
      /// </summary>
      internal RatingOption(XmlReaderEx ratingOptionXml) {
         m_ratingText = new SortedList<StdDrvLanguage, OptionText>();
         m_descriptiveText = new SortedList<StdDrvLanguage, OptionText>();
         m_parameters = new List<ParameterData>();
         RatingText = new LocalizedText(m_ratingText);
         DescriptiveText = new LocalizedText(m_descriptiveText);
         Parameters = new ReadOnlyCollection<ParameterData>(m_parameters);
         foreach(string child in ratingOptionXml.ChildNodes) {
            switch(ratingOptionXml.Name) {
            case DpiRatingTableXml.RatingOptionsString:
               // The option byte is the key in RatingInfoSet.RatingOptions. Its bit 0 and bits 1–2
               // are the bits the sync classes below read and write.
               RatingOptions = byte.Parse(ratingOptionXml.ReadElementContentAsString());
               break;
            case DpiRatingTableXml.RatingVoltageString:
               RatingVoltage = ratingOptionXml.ReadElementContentAsString();
               break;
            case DpiRatingTableXml.RatingCurrentString:
               RatingCurrent = ratingOptionXml.ReadElementContentAsString();
               break;
            case DpiRatingTableXml.CatalogTextString:
               CatalogText = ratingOptionXml.ReadElementContentAsString();
               break;
            // A RatingText without LanguageCode is consumed and dropped with a warning. A
            // duplicate language makes Add throw.
            case DpiRatingTableXml.RatingTextString: {
                  string languageCodeString = ratingOptionXml.GetAttribute(DpiRatingTableXml.LanguageCodeString);
                  string text = ratingOptionXml.ReadElementContentAsString();
                  if(languageCodeString == null) {
                     if(DpiRatingTableXml.logger.IsWarnEnabled) {
                        DpiRatingTableXml.logger.Warn("No Language Code for RatingText");
                     }
                  }
                  else {
                     StdDrvLanguage languageCode = (StdDrvLanguage)byte.Parse(languageCodeString);
                     m_ratingText.Add(languageCode, new OptionText(languageCode, text));
                  }
               }
               break;
            // Follows the same rules as RatingText, but fills DescriptiveText.
            case DpiRatingTableXml.DescriptiveTextString: {
                  string languageCodeString = ratingOptionXml.GetAttribute(DpiRatingTableXml.LanguageCodeString);
                  string text = ratingOptionXml.ReadElementContentAsString();
                  if(languageCodeString == null) {
                     if(DpiRatingTableXml.logger.IsWarnEnabled) {
                        DpiRatingTableXml.logger.Warn("No Language Code for DescriptiveText");
                     }
                  }
                  else {
                     StdDrvLanguage languageCode = (StdDrvLanguage)byte.Parse(languageCodeString);
                     m_descriptiveText.Add(languageCode, new OptionText(languageCode, text));
                  }
               }
               break;
            case DpiRatingTableXml.ParametersString: {
                  // Nested walk over the children of Parameters; only ParameterData elements are
                  // parsed, in document order, and duplicates are kept.
                  foreach(string parameterChild in ratingOptionXml.ChildNodes) {
                     if(ratingOptionXml.Name == DpiRatingTableXml.ParameterDataString) {
                        m_parameters.Add(new ParameterData(ratingOptionXml));
                     }
                  }
               }
               break;
            }
         }
      }
   }
   /// <summary>
   /// Limits and default for one parameter under a rating option.
   /// </summary>
   public class ParameterData {

      public uint ParameterNumber { get; private set; }
      public int MinValue { get; private set; }
      public int MaxValue { get; private set; }
      public int DefaultValue { get; private set; }

      /// <summary>
      /// Any of the four values that is missing from the XML stays 0. No check is made that Min ≤
      /// Default ≤ Max.
      /// </summary>
      internal ParameterData(XmlReaderEx paramDataXml) {
         foreach(string child in paramDataXml.ChildNodes) {
            switch(paramDataXml.Name) {
            case DpiRatingTableXml.ParameterNumberString:
               ParameterNumber = uint.Parse(paramDataXml.ReadElementContentAsString());
               break;
            case DpiRatingTableXml.MinValueString:
               MinValue = int.Parse(paramDataXml.ReadElementContentAsString());
               break;
            case DpiRatingTableXml.MaxValueString:
               MaxValue = int.Parse(paramDataXml.ReadElementContentAsString());
               break;
            case DpiRatingTableXml.DefaultValueString:
               DefaultValue = int.Parse(paramDataXml.ReadElementContentAsString());
               break;
            }
         }
      }
      /// <summary>
      /// Builds limits directly, without XML.
      /// </summary>
      internal ParameterData(uint number, int min, int max, int dflt) {
         ParameterNumber = number;
         MinValue = min;
         MaxValue = max;
         DefaultValue = dflt;
      }
   }
   /// <summary>
   /// The drivers accepted on one port, in document order.
   /// </summary>
   public class CompatibleDriverList {
      public ReadOnlyCollection<DriverInfo> DriverInfos;
      private List<DriverInfo> m_DriverInfos = new List<DriverInfo>();

      internal CompatibleDriverList(XmlReaderEx driverXml) {
         DriverInfos = new ReadOnlyCollection<DriverInfo>(m_DriverInfos);
         foreach(string child in driverXml.ChildNodes) {
            if(driverXml.Name == DpiRatingTableXml.DriverInfoString) {
               ParseDriverInfo(driverXml);
            }
         }
      }

      /// <summary>
      /// Wraps a collection supplied by the caller; m_DriverInfos stays empty and unused with this
      /// constructor.
      /// </summary>
      internal CompatibleDriverList(ReadOnlyCollection<DriverInfo> driverInfos) {
         DriverInfos = driverInfos;
      }

      /// <summary>
      /// Reads one DriverInfo element and appends exactly one entry to the list, even if every
      /// child is missing.
      /// </summary>
      private void ParseDriverInfo(XmlReaderEx driverInfoXml) {
         // These defaults of 0 are what a DriverInfo gets for any element that is absent.
         // AdditionalSlots is signed, so it may be negative, from -128 to 127.
         ushort PCCCode = 0;
         sbyte AdditionalSlots = 0;
         byte Qty = 0;
         foreach(string child in driverInfoXml.ChildNodes) {
            switch(driverInfoXml.Name) {
            case DpiRatingTableXml.DriverCodeString:
               PCCCode = ushort.Parse(driverInfoXml.ReadElementContentAsString());
               break;
            case DpiRatingTableXml.AdditionalSlotsString:
               AdditionalSlots = sbyte.Parse(driverInfoXml.ReadElementContentAsString());
               break;
            case DpiRatingTableXml.QuantityLimitString:
               Qty = byte.Parse(driverInfoXml.ReadElementContentAsString());
               break;
            }
         }
         // The arguments are passed as slots, code, quantity, which is the order the DriverInfo
         // constructor is called with here.
         m_DriverInfos.Add(new DriverInfo(AdditionalSlots, PCCCode, Qty));
      }
   }

   /// <summary>
   /// Read-only map of language to text that can pick the text best suited to the current UI
   /// culture.
   /// </summary>
   public class LocalizedText : ReadOnlySortedList<StdDrvLanguage, OptionText> {

      public LocalizedText(SortedList<StdDrvLanguage, OptionText> list) : base(list) {
      }
      /// <summary>
      /// Tries the UI culture's language first, then English, then the lowest-sorted language
      /// present. For example, with entries only for language keys 3 and 5 and a current language
      /// of English that is absent, it returns the entry for key 3.
      /// </summary>
      public OptionText GetBestText() {
         // An LCID with no matching StdDrvLanguage falls back to English.
         if(!DpiDisplayLanguage.TryGetLanguageForLcid(System.Globalization.CultureInfo.CurrentUICulture.LCID, out StdDrvLanguage currentLanguage)) {
            currentLanguage = StdDrvLanguage.English;
         }
         // Falls back to the first key, which is the smallest language value because the list is
         // sorted.
         if(!ContainsKey(currentLanguage) && Count > 0) {
            currentLanguage = Keys[0];
         }
         return this[currentLanguage];
      }
   }
   /// <summary>
   /// Tracks the virtual parameter.
   /// </summary>
   internal class DutyRatingParameterSync {
      /// <summary>
      /// The rating table whose ActiveRatingOptions and RatingCode are read and changed.
      /// </summary>
      DpiRatingTable m_owner;
      /// <summary>
      /// The duty parameter mirrored into bits 1–2 of the option byte. It may be a null instance,
      /// which disables syncing.
      /// </summary>
      IDpiParameterInstance m_parameter;
      /// <summary>
      /// Set while a write in either direction is in progress. A nested call on the same thread,
      /// for example one raised from inside that write, returns canceled instead of writing back.
      /// </summary>
      bool m_synchronizing = false;
      /// <summary>
      /// Subscription that reports reads of the parameter's value to Parameter_Update.
      /// </summary>
      DirectUpdate m_update = new DirectUpdate();

      /// <summary>
      /// With a null parameter the update is never wired, so only UpdateParameterForDuty can be
      /// called, and it returns canceled.
      /// </summary>
      public DutyRatingParameterSync(DpiRatingTable owner, IDpiParameterInstance voltageParameter) {
         m_owner = owner;
         m_parameter = voltageParameter;
         if(m_parameter.IsNull()) {
            return;
         }
         m_update.CallbackData = CallbackData.Read;
         m_update.Items.Add(voltageParameter.InternalValue);
         m_update.Update += Parameter_Update;
      }

      /// <summary>
      /// Reacts only to updates whose source is this parameter's value; the data is cast through
      /// object to the parameter's typed value.
      /// </summary>
      private void Parameter_Update(object sender, EventArgs<DirectUpdateInfo> e) {
         if(ReferenceEquals(e.Value.DataSource, m_parameter.InternalValue)) {
            UpdateDutyForParameter((KindredData<DpiParameterData>)(object)e.Value.Data);
         }
      }
      
      /// <summary>
      /// Copies the parameter into bits 1–2 of the active rating option and applies it through
      /// ChangeOfflineRating with the current rating code.
      /// </summary>
      ResultInfo UpdateDutyForParameter(KindredData<DpiParameterData> paramValue) {
         if(m_synchronizing) {
            return ResultInfo.GetCanceledResult();
         }
         m_synchronizing = true;
         try {
            DateTime currentTimeStamp = m_owner.ActiveRatingOptions.LastRead.UtcTimeStamp;
            // Skips values that are not newer than the last rating-option read. It still proceeds
            // when that option was never read, which leaves its timestamp at MinValue.
            if(paramValue.UtcTimeStamp <= currentTimeStamp && currentTimeStamp != DateTime.MinValue) {
               return ResultInfo.GetCanceledResult();
            }
            // Example: a parameter value of 3 shifts to 6 and masks to 6. An option byte of 0x01
            // becomes 0x01 & 0xF9 = 0x01, then 0x01 | 6 = 0x07. Bits of the value above bit 1 are
            // dropped.
            byte newBits = (byte)paramValue.Value_Data.GetUIntToWrite();
            newBits <<= 1;
            newBits &= 6;
            byte newRatingOption = m_owner.ActiveRatingOptions.LastRead.Value_Data;
            newRatingOption &= 0xF9;
            newRatingOption |= newBits;
            return m_owner.ChangeOfflineRating(m_owner.RatingCode.LastRead.Value_Data, newRatingOption);
         }
         finally {
            m_synchronizing = false;
         }
      }

      /// <summary>
      /// The reverse direction: writes bits 1–2 of the option byte to the parameter as a value from
      /// 0 to 3.
      /// </summary>
      public ResultInfo UpdateParameterForDuty(KindredData<byte> ratingOptionValue) {
         if(m_parameter.IsNull()) {
            return ResultInfo.GetCanceledResult();
         }
         if(m_synchronizing) {
            return ResultInfo.GetCanceledResult();
         }
         m_synchronizing = true;
         try {
            DateTime currentTimeStamp = m_parameter.InternalValue.LastRead.UtcTimeStamp;
            // This check has no MinValue exemption, so the option value must be strictly newer
            // than the parameter's last read.
            if(ratingOptionValue.UtcTimeStamp <= currentTimeStamp) {
               return ResultInfo.GetCanceledResult();
            }
            // Example: 0x07 & 0x06 = 6, and 6 >> 1 = 3, which is written synchronously with user
            // priority.
            byte newBits = (byte)((ratingOptionValue.Value_Data & 0x06) >> 1);
            return m_parameter.InternalValue.SynchronousWrite(DpiParameterData.Create(newBits, m_parameter.Descriptor), MessagePriority.User).ResultInfo;
         }
         finally {
            m_synchronizing = false;
         }
      }
   }
   /// <summary>
   /// Tracks the Virtual Parameter.
   /// </summary>
   internal class VoltageClassParameterSync {
      /// <summary>
      /// The rating table whose option bit 0 this parameter mirrors.
      /// </summary>
      DpiRatingTable m_owner;
      IDpiParameterInstance m_parameter;
      /// <summary>
      /// Set while a write in either direction is in progress. A nested call on the same thread,
      /// for example one raised from inside that write, returns canceled instead of writing back.
      /// </summary>
      bool m_synchronizing = false;
      DirectUpdate m_update = new DirectUpdate();

      /// <summary>
      /// Wired exactly like the duty sync. A null parameter leaves the update unsubscribed.
      /// </summary>
      public VoltageClassParameterSync(DpiRatingTable owner,IDpiParameterInstance voltageParameter) {
         m_owner = owner;
         m_parameter = voltageParameter;
         if(m_parameter.IsNull()) {
            return;
         }
         m_update.CallbackData = CallbackData.Read;
         m_update.Items.Add(voltageParameter.InternalValue);
         m_update.Update += Parameter_Update;
      }

      private void Parameter_Update(object sender, EventArgs<DirectUpdateInfo> e) {
         if(ReferenceEquals(e.Value.DataSource, m_parameter.InternalValue)) {
            UpdateVoltageForParameter((KindredData<DpiParameterData>)(object)e.Value.Data);
         }
      }

      /// <summary>
      /// Copies bit 0 of the parameter into bit 0 of the active rating option and applies it
      /// through ChangeOfflineRating.
      /// </summary>
      ResultInfo UpdateVoltageForParameter(KindredData<DpiParameterData> paramValue) {
         if(m_synchronizing) {
            return ResultInfo.GetCanceledResult();
         }
         m_synchronizing = true;
         try {
            DateTime currentTimeStamp = m_owner.ActiveRatingOptions.LastRead.UtcTimeStamp;
            // Same timestamp rule as the duty direction: the parameter value must be newer, unless
            // the option has never been read.
            if(paramValue.UtcTimeStamp <= currentTimeStamp && currentTimeStamp != DateTime.MinValue) {
               return ResultInfo.GetCanceledResult();
            }
            // Example: a parameter value of 1 with option byte 0x06 gives 0x06 & 0xFE = 0x06, then
            // 0x06 | 1 = 0x07. Bits 1–7 of the option are kept.
            byte newBits = (byte)paramValue.Value_Data.GetUIntToWrite();
            newBits &= 1;
            byte newRatingOption = m_owner.ActiveRatingOptions.LastRead.Value_Data;
            newRatingOption &= 0xFE;
            newRatingOption |= newBits;
            return m_owner.ChangeOfflineRating(m_owner.RatingCode.LastRead.Value_Data, newRatingOption);
         }
         finally {
            m_synchronizing = false;
         }
      }

      /// <summary>
      /// This method sets the voltage class parameter of the drive.
      /// </summary>
      public ResultInfo UpdateParameterForVoltage(KindredData<byte> ratingOptionValue) {
         // A null parameter has nothing to write to, so the call is canceled.
         if(m_parameter.IsNull()) {
            return ResultInfo.GetCanceledResult();
         }
         if(m_synchronizing) {
            return ResultInfo.GetCanceledResult();
         }
         m_synchronizing = true;
         try {
            DateTime currentTimeStamp = m_parameter.InternalValue.LastRead.UtcTimeStamp;
            // The rating option must be strictly newer than the parameter's last read; an equal
            // timestamp cancels.
            if(ratingOptionValue.UtcTimeStamp <= currentTimeStamp) {
               return ResultInfo.GetCanceledResult();
            }
            // Only bit 0 is written. For example, 0x07 gives 1 and 0x06 gives 0.
            byte newBits = (byte)(ratingOptionValue.Value_Data & 0x01);
            return m_parameter.InternalValue.SynchronousWrite(DpiParameterData.Create(newBits, m_parameter.Descriptor), MessagePriority.User).ResultInfo;
         }
         finally {
            m_synchronizing = false;
         }
      }
   }
}

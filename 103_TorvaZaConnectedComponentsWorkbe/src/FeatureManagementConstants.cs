// Ignore Spelling: Xml, ASCII, DF1

using System;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata
{
    /// <summary>
    /// Names used when reading feature management XML: element and attribute names, the
    /// FeatureConf.xml file name, and fixed ids for features and their converters. All are const
    /// strings, so callers hold their own copies of the values.
    /// </summary>
    public static class FeatureManagementConstants
    {
        // Tags
        public const string FeatureManagement = "FeatureManagement";
        /// <summary>
        /// A file name with its extension, unlike the element and attribute names around it.
        /// </summary>
        public const string FeatureConfXMLFile = "FeatureConf.xml";

        public const string FeatureDefinition = "FeatureDefinition";

        public const string Feature = "Feature";
        public const string Name = "Name";
        public const string Id = "Id";
        public const string ConverterId = "ConverterId";
        public const string Configurable = "Configurable";

        /// <summary>
        /// Inside this class the simple name Guid resolves to this string and not to System.Guid,
        /// so code added here must write System.Guid for the type.
        /// </summary>
        public const string Guid = "Guid";
        public const string CIPObjects = "CIPObjects";
        public const string CIPObject = "CIPObject";

        // FeatureGroups
        public const string FeatureGroups = "FeatureGroups";
        public const string FeatureGroup = "FeatureGroup";

        // FeatureUpgradingGroups
        public const string FeatureUpgradingGroups = "FeatureUpgradingGroups";
        public const string FeatureUpgradingGroup = "FeatureUpgradingGroup";

        // Targets
        public const string Targets = "Targets";
        public const string Target = "Target";
        public const string UniqueKey = "UniqueKey";
        public const string AnyController = "AnyController";
        public const string UPModuleFeatures = "UPModuleFeatures";

        // TargetGroups
        // Note this is using similar xml structure with target
        public const string TargetGroups = "TargetGroups";
        public const string TargetGroup = "TargetGroup";
        public const string TargetsSupported = "TargetsSupported";

        // Features
        public const string FeatureIdentityId = "Identity";
        /// <summary>
        /// Feature ids are free text with spaces and, for Embedded I/O, a slash, so they are not
        /// valid XML element names, and with plain string equality they match only when spaces and
        /// case are identical.
        /// </summary>
        public const string FeatureMemoryId = "Memory";
        public const string FeatureSerialPortId = "Serial Port";
        public const string FeatureASCIIDriverId = "ASCII Driver";
        public const string FeatureDF1DriverId = "DF1 Driver";
        public const string FeatureUSBPortId = "USB Port";
        public const string FeatureEthernetId = "Ethernet";
        public const string FeatureTCPIPId = "TCPIP";
        public const string FeatureDateAndTimeId = "Date and Time";
        public const string FeatureInterruptsId = "Interrupts";
        public const string FeatureStartupId = "Startup";
        public const string FeatureFaultsId = "Faults";
        public const string FeatureTechSupportFaultLogId = "Tech Support Fault Log";
        /// <summary>
        /// Modbus Mapping has a space while DeviceInfoTreeConstants.ModbusMappingSubFeatureName has
        /// none, so those two strings are not equal; ids here such as Motion, Startup, Datalog and
        /// Recipe do equal their DeviceInfoTreeConstants counterparts, but only because each class
        /// repeats the value.
        /// </summary>
        public const string FeatureModbusMappingId = "Modbus Mapping";
        public const string FeatureRealTimeClockId = "Real Time Clock";
        public const string FeatureTrimPotsId = "Trim Pots";
        public const string FeatureEmbeddedIOId = "Embedded I/O";
        public const string FeatureLCDId = "LCD";

        public const string FeatureMemoryModuleId = "Memory Module";

        public const string FeatureWallClockTimeId = "Wall Clock Time";
        public const string FeaturePHIId = "Processor Hardware Information";
        public const string FeatureSystemStatusId = "System Status";
        public const string FeaturePlugInModulesId = "Plug-In Modules";
        public const string FeatureExpansionModulesId = "Expansion Modules";
        public const string FeatureMotionId = "Motion";
        public const string FeatureEmbeddedEDSId = "Embedded EDS";
        public const string FeatureRemoteLCDId = "RemoteLCD";
        public const string FeatureDatalogId = "Datalog";     
        public const string FeatureRecipeId = "Recipe";

        /// <summary>
        /// Separate ids for serial port variants; they share the Serial Port text only as a prefix,
        /// so an exact comparison with FeatureSerialPortId never matches them.
        /// </summary>
        public const string FeatureSerialPortMicro820Id = "Serial Port - Micro820";
        public const string FeatureSerialPortASCIIRS485Id = "Serial Port - ASCII_RS485";

        /// <summary>
        /// A converter id kept apart from the block of converter ids below.
        /// </summary>
        public const string ExpansionIOConverterId = "ExpansionIOConverter";

        // Auto generated converter constants
        public const string FeatureConverterBaseId = "FeatureConverterBase";
        /// <summary>
        /// Each converter id value is its converter name ending in Converter;
        /// FeatureConverterBaseId just above is the only one in this block without that ending.
        /// </summary>
        public const string IdentityConverterId = "IdentityConverter";
        public const string InterruptConverterId = "InterruptConverter";
        public const string MotionConverterId = "MotionConverter";
        public const string SerialPortConverterId = "SerialPortConverter";
        public const string UPMConfigConverterId = "UPMConfigConverter";
        public const string EmbeddedIOConverterID = "EmbeddedIOConverter";
        public const string StartupConverterId = "StartupConverter";
        public const string UsbPortConverterId = "UsbPortConverter";
        public const string DateTimeConverterId = "DateTimeConverter";
        public const string ModbusMappingConverterID = "ModbusMappingConverter";
        public const string RemoteLCDConverterID = "RemoteLCDConverter";
        public const string DatalogConverterID = "DatalogConverter";
        public const string RecipeConverterID = "RecipeConverter";

        // UPM config converter namespace
        public const string UPMIOConverterId = "UPMIOConverter";
        public const string UPMMemRTCConverterId = "UPMMemRTCConverter";
        public const string UPMSerialConverterId = "UPMSerialConverter";
        public const string UPMTrimPotConverterId = "UPMTrimPotConverter";

        /// <summary>
        /// A feature name placed among the converter ids; its value does not end in Converter.
        /// </summary>
        public const string UPIOModuleFeatureName = "UPIOModule";
        // 2080 HSC Module
        public const string UPMHSCConverterId = "UPMHSCConverter";

        // For Function Block Motion
        public const string FBMotionConverterId = "FBMotionConverter";

        /// <summary>
        /// Last converter id; a new converter id needs a value distinct from all those above, since
        /// nothing in this class checks for repeats.
        /// </summary>
        public const string HSCAppModeConverterId = "HSCAppModeConverter";
    }
}

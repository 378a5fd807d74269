using System.Collections.Generic;

namespace TORLELIX.ModelInterface.Common
{
    /// <summary>
    /// Keys of the device's CIP objects.
    /// </summary>
    public static class CIPDefConsts
    {
        public const string CIP_IOConfigFileA = "IOConfigFileA";
        public const string CIP_APPConfigPart1FileA = "APPConfigPart1FileA";
        public const string CIP_APPConfigPart2FileA = "APPConfigPart2FileA";
        public const string CIP_MiscFile = "MiscFile";
        public const string CIP_FunctionBlockAliasFile = "FunctionBlockAliasFile";
        public const string CIP_SystemStatusFile = "SystemStatusFile";
        public const string CIP_SerialPortObj = "SerialPortObj";
    }

    /// <summary>
    /// Fields of the misc file, which holds the editor's matrix (extra data).
    /// </summary>
    public static class MiscFileOffset
    {
        public const int MatrixVersionOffset = 0;
        public const int MatrixBufferOffset = 2;
    }

    /// <summary>
    /// Names of the values in the function block alias file; the formats take the instance id.
    /// </summary>
    public static class FBAliasesFileFullNames
    {
        public const string Revision = "Revision";
        public const string SMFAliasFormat = "SMFAlias[{0}]";
        public const string SOFAliasFormat = "SOFAlias[{0}]";
    }

    /// <summary>
    /// Names of the values in the system status file.
    /// </summary>
    public static class SystemStatusFullNames
    {
        public const string DeviceMode = "DeviceMode";
        public const string SafetyConfigState = "SafetyConfigState";
        public const string AcknowledgementState = "AcknowledgementState";
    }

    public static class SystemStatusValueConsts
    {
        public enum DeviceModes
        {
            Run = 0,
            Config = 1
        }

        public enum AckStates
        {
            READY = 0,
            DONE = 1
        }

        public enum RevertStates
        {
            NOT_READY = 0,
            READY = 1
        }
    }

    /// <summary>
    /// Byte offsets of the values in the diagnostic file; each value is one byte and each bit is
    /// one terminal or instance.
    /// </summary>
    public static class DiagnosticFileOffset
    {
        public const int TerminalState0To7Offset = 0;
        public const int TerminalState8To15Offset = 1;
        public const int TerminalState16To23Offset = 2;
        public const int CrossTerminal15To20Offset = 3;
        public const int SMFState0To7Offset = 4;
        public const int SMFState8To15Offset = 5;
        public const int SMFState16To23Offset = 6;
        public const int LLAState0To7Offset = 7;
        public const int LLAState8To15Offset = 8;
        public const int LLBState0To7Offset = 9;
        public const int LLBState8To15Offset = 10;
        public const int SOFState0To7Offset = 11;
        public const int SOFState8To15Offset = 12;
        public const int SOFReadyToStart0To7Offset = 13;
        public const int SOFReadyToStart8To15Offset = 14;
        public const int SOFRetriggerFault0To7Offset = 15;
        public const int SOFRetriggerFault8To15Offset = 16;
        public const int SMFFaultBitZero0To7Offset = 17;
        public const int SMFFaultBitZero8To15Offset = 18;
        public const int SMFFaultBitZero16To23Offset = 19;
        public const int SMFFaultBitOne0To7Offset = 20;
        public const int SMFFaultBitOne8To15Offset = 21;
        public const int SMFFaultBitOne16To23Offset = 22;
        public const int SMFFaultBitTwo0To7Offset = 23;
        public const int SMFFaultBitTwo8To15Offset = 24;
        public const int SMFFaultBitTwo16To23Offset = 25;
        public const int SMFFaultBitThree0To7Offset = 26;
        public const int SMFFaultBitThree8To15Offset = 27;
        public const int SMFFaultBitThree16To23Offset = 28;
        public const int PluginSlot1StateLowOffset = 29;
        public const int PluginSlot1StateHighOffset = 30;
        public const int PluginSlot2StateOffset = 31;
        public const int ModbusStateLowOffset = 32;
        public const int ModbusStateHighOffset = 33;
    }

    /// <summary>
    /// Kinds of safety configuration files.
    /// </summary>
    public enum SafetyFileKind : byte
    {
        IO_CFG = 1,
        APP_CFG_PART1 = 2,
        APP_CFG_PART2 = 3,
        DIG_COMM_CFG = 4
    }

    /// <summary>
    /// Features a firmware revision may support.
    /// </summary>
    public enum FeatureMatrix
    {
        AliasSupport,
        NameLabelParamConfig,
        EthernetSupport
    }

    /// <summary>
    /// A value of a CIP object: its text and its number.
    /// </summary>
    public interface ICIPDataType
    {
        string Value { get; set; }

        double RealValue { get; }
    }

    /// <summary>
    /// A field of a CIP file at a byte offset.
    /// </summary>
    public interface ICIPField
    {
        ICIPDataType DataType { get; }

        byte[] GetBuffer();

        void SetBuffer(byte[] buffer);
    }

    /// <summary>
    /// A configuration object of the device, stored under Key.
    /// </summary>
    public interface IConfigObject
    {
        string Key { get; }

        /// <summary>
        /// The named value, or null when the object has no such value.
        /// </summary>
        ICIPDataType GetCIPDataType(string fullName);
    }

    /// <summary>
    /// A CIP file object addressed by byte offsets.
    /// </summary>
    public interface ICIPFile : IConfigObject
    {
        ICIPField GetField(int offset);
    }

    /// <summary>
    /// A safety configuration file: the user data and where it goes.
    /// </summary>
    public interface ICIPSafetyConfigFile : IConfigObject
    {
        byte Processor { get; }

        SafetyFileKind FileKind { get; }

        byte[] ConfigUserData { get; }
    }
}

namespace TORLELIX.ModelInterface.Common
{
    /// <summary>
    /// Attribute ids of the CIP identity object.
    /// </summary>
    public enum IdentityConsts : uint
    {
        VendorId = 1,
        DeviceType = 2,
        ProductCode = 3,
        Revision = 4
    }

    /// <summary>
    /// Attribute ids of the relay's authentication object.
    /// </summary>
    public enum AuthenticationConsts : uint
    {
        State = 1
    }
}

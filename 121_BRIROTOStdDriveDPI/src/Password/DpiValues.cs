namespace BRIROTO.StdDrive.DPI.Password
{
    using System;
    using System.Runtime.InteropServices;
    using BRIROTO.BasicObjects;
    using BRIROTO.StdDrive.DPI.Config;
    using System.Collections.ObjectModel;

    /// <summary> Privileges granted by a password level </summary>
    [Flags]
    public enum DpiPasswordPrivileges : ushort
    {
        /// <summary>
        /// The privileges are separate bits, so a single level can grant both; for example, a value
        /// of 3 means CanWrite | CanExecuteStartup.
        /// </summary>
        CanWrite = 1,
        CanExecuteStartup = 2,
    }

    /// <summary> The top level password module interface. </summary>
    [Guid("11FEDF0B-0704-4c37-AAB0-667B17A8C9F5")]
    public interface IDpiPassword : IDpiModuleData
    {
        /// <summary> Is the password object supported by the device</summary>
        bool IsSupported { get; }
        /// <summary> Access type of the password object</summary>
        byte AccessType { get; }
        /// <summary> All instances in a read only collection(ordered list).</summary>
        ReadOnlyCollection<IDpiPasswordInstance> Instances { get; }
    }

    /// <summary> A instance node in the Dpi module. A Dpi module has one or more instance nodes.
    /// Only the top-modue Translate IDpiPassword should create IDpiPasswordInstance objects (Factory)
    /// </summary>
    public interface IDpiPasswordInstance
    {
        /// <summary> Backreference to module</summary>
        IDpiPassword Owner { get; }
        /// <summary> Instance id of the instance</summary>
        ushort Instance { get; }

        /// <summary> Read and write the password </summary>
        IDpiPasswordValue Value { get; }
        //ProtocolParameter Read AccessLevelText
        string AccessLevelText { get; }
        //ProtocolParameter Read Privileges
        DpiPasswordPrivileges Privileges { get; }
    }

    /// <summary> Interface for a value as Dpi specific using an Ushort as parameter value.
    /// To guarantee the "same instance" needs binding of the Translator Object. With Changed when new/again.
    /// </summary>
    public interface IDpiPasswordValue : IConfigValue, IReadableValue<ushort>, IWritableValue<ushort>,
        IGraphableInteger,
        IDpiConfigWritableValue
    {
        /// <summary>
        /// The password instance that this value reads and writes.
        /// </summary>
        IDpiPasswordInstance Owner { get; }
    }
}

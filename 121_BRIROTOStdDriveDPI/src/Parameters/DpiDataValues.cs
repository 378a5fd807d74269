namespace BRIROTO.StdDrive.DPI.Parameters
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using BRIROTO.BasicObjects;
    using BRIROTO.StdDrive.DPI.BasicParameters;
    using ElnoVan;
    using BRIROTO.StdDrive.DPI.Config;
    using BRIROTO.DataModel;

    #region Parameter Values

    /// <summary> Read, async write access of the Dpi Drive Write Protect Password </summary>
    public interface IDpiWriteProtectPasswordValue : IReadableValue<ushort>, IWritableValue<ushort>,
        IConfigValue, IGraphableInteger, IDpiConfigWritableValue
    {
        /// <summary>
        /// When false, the device has no write protect password and this value should not be read
        /// or written.
        /// </summary>
        bool IsSupported { get; }
        IDpiParameterClass Owner { get; }
    }

    /// <summary>
    /// Parameter Command for Valid writing the NVS (EEPROM)
    /// </summary>
    [Flags]
    public enum NVSWriteCommand : byte
    {
        /// <summary>
        /// Each command is a code and not a single bit, so despite Flags two commands must not be
        /// combined: 1 | 2 gives 3, which is LoadDefaults.
        /// </summary>
        StoreRAMtoNVS = 1,
        LoadRAMfromNVS = 2,
        LoadDefaults = 3,
        LoadSomeDefaults = 4,
        LoadHostAndSIDefaults = 5,
        // Other names callers use for the commands above; the two scene resets take the next free codes.
        SetDefaults = LoadDefaults,
        RecallAllFromNonvolatileMemory = LoadRAMfromNVS,
        SaveAllToNonvolatileMemory = StoreRAMtoNVS,
        RecallAllProductDefaultsExceptUserText = LoadSomeDefaults,
        RecallAllNvsSceneReset = 6,
        RecallAllNvsSceneResetLeaveUserText = 7,
    }

    /// <summary>
    /// A generic type for (return) valid link writes.
    /// </summary>
    [Flags]
    public enum LinkCommand : byte
    {
        /// <summary>
        /// The only command defined; it is written through IDpiLinkCommandValue.
        /// </summary>
        ResetDefaultLinks = 1,
    }

    #endregion

    #region Dpi Parameter valid for Offline, Online::Refresh and Gui
    /// <summary>
    /// The adding of additional parameter reference scale, min, max, default in one offline,
    /// online structure reduced ifaces and class count for that.
    /// </summary>
    [Flags]
    public enum DpiParRefUse : uint
    {
        /// <summary>
        /// Each flag is a separate bit, so one referencing parameter can supply several attributes
        /// at once, for example Scaling | Maximum = 0x05.
        /// </summary>
        Scaling = 0x01,
        Mininum = 0x02,
        Maximum = 0x04,
        Default = 0x08
    }
    #endregion

    /// <summary> Special instances that identify the indirect selector lists.</summary>
    public enum DpiIndirectTypeSpecificInstances : ushort
    {
        /// <summary>
        /// These instance numbers count down from the top of the ushort range, so they cannot
        /// collide with ordinary parameter instances that count up from the bottom.
        /// </summary>
        AnalogInputList = 65535,
        DigitalInputList = 65534,
        FeedBackList = 65533,
        AnalogOutputList = 65532,
        DigitalOutputList = 65531,
        UndefinedType5 = 65530,
        UndefinedType6 = 65529,
        UndefinedType7 = 65528,
        UndefinedType8 = 65527,
        UndefinedType9 = 65526,
        UndefinedType10 = 65525,
        UndefinedType11 = 65524,
        UndefinedType12 = 65523,
        UndefinedType13 = 65522,
        MasterProducedListViaConfig = 65521,
        MasterProducedListLinked = 65520,
        ProducedListLinksViaConfig = 65519,
        ProducedListLinksLinked = 65518,
        MasterConsumedListViaConfig = 65517,
        MasterConsumedListLinked = 65516,
        ConsumedListLinksViaConfig = 65515,
        ConsumedListLinksLinked = 65514,
        MasterProducedListMinimums = 65513,
        ProducedListMinimums = 65512,
        MasterConsumedListMaximums = 65511,
        ConsumedListMaximums = 65510,
        AttributeIndirectLists = 65509,
        FullyCustomizedIndirectLists = 65508,
    }

    /// <summary><para>The top level interface for the parameters of one Dpi Drive Node (device).</para>
    /// <para>This interface defines the core time related tasks in the Dpi module hierarchy as newly
    /// available paramter informations, structural control data to eliminate the need for
    /// permanent active communication and general commands as nvs read/write.</para>
    /// </summary>
    [Guid("E7E01320-E8B3-45c8-ABA4-2882AB5F5650")]
    public interface IDpiParameterClass : IDpiBasicParameters, IDpiModuleData
    {
        /// <summary> All parameters of a class .. read full completly immediately on the
        /// remote device. </summary>
        /// <remarks> The advantage of all parameters in class data (on demand) seems payed off.
        /// Mainly the offline parameters are not often changed.</remarks>
        ReadOnlySortedList<ushort, IDpiParameterInstance> Parameters { get; }

        /// <summary> Send commands to the node on class level</summary>
        IDpiNvsCommandValue NvsCommandWrite { get; }
        /// <summary> Read/Write class password</summary>
        IDpiWriteProtectPasswordValue Password { get; }
        /// <summary> A read only protection value stored </summary>
        ushort MaximumPasswordValue { get; }
        /// <summary> Checksum to detect changed parameter values in the NVS </summary>
        IDpiNvsParameterChecksumValue ParameterChecksum { get; }

        #region Dpi linking
        /// <summary> Checksum to detect changed value of links </summary>
        IDpiNvsLinkChecksumValue LinkChecksum { get; }
        /// <summary> Write reset command value and defaults parameter links </summary>
        IDpiLinkCommandValue LinkCommand { get; }
        /// <summary>Numbers of the datalinks from the network.</summary>
        IDpiDatalinksFromNetValue DatalinkFromNet { get; }
        /// <summary>Numbers of the datalinks to the network.</summary>
        IDpiDatalinksToNetValue DatalinkToNet { get; }

        /// <summary> Parameter value zero text (translated in Option Card) </summary>
        string DisabledText { get; }
        /// <summary>
        /// When false, LinkChecksum, LinkCommand and the datalink values are not expected to carry
        /// data for this class.
        /// </summary>
        bool IsLinksSupported { get; }
        /// <summary>
        /// For each parameter instance, the referenced parameters and which attributes (scaling,
        /// minimum, maximum, default) each one supplies.
        /// </summary>
        ReadOnlyDictionary<ushort, ReadOnlySortedList<ushort, DpiParRefUse>> ParametersForParInstance { get; }
        /// <summary>
        /// For each parameter, the parameters it is linked with.
        /// </summary>
        ReadOnlyDictionary<ushort, System.Collections.ObjectModel.ReadOnlyCollection<ushort>> ParameterLinks { get; }
        ushort NumberSiDatalinks { get; }
        /// <summary>
        /// When false, IndirectLists is not expected to carry data.
        /// </summary>
        bool IsIndirectListSupported { get; }
        /// <summary>
        /// The selector list of each indirect list type, keyed by its special instance number.
        /// </summary>
        ReadOnlyDictionary<DpiIndirectTypeSpecificInstances, System.Collections.ObjectModel.ReadOnlyCollection<ushort>> IndirectLists { get; }
        #endregion

        /// <summary> Upload all links at once (not every time the paraemter tree is visible). </summary>
        IDpiUploadLinksValue UploadLinks { get; }

        /// <summary>
        /// Tells whether the parsed configuration data contains a reset to defaults.
        /// </summary>
        bool HasResetToDefaults(DpiConfigParsedData parsedData);

        /// <summary> Is the class part of the Reset to Defaults Parameter? </summary>
        bool IsResetToDefaults(DpiConfigId id);

        /// <summary> Get all informations about the class that is part of a Reset to Defaults.</summary>
        /// <remarks> Backup of all writable  (if param == config) parameters and link data
        /// needed. </remarks>
        DpiConfigDataPiece GetResetToDefaults();
    }

    /// <summary> The second level interface for one parameter node (inside
    /// DpiParameterClass.Parameters).</summary>
    public interface IDpiParameterInstance : IDpiBasicParameterItem
    {
        /// <summary> backreference to the parameter node</summary>
        IDpiParameterClass Owner { get; }

        /// <summary> The help object number, for parameters in the Help Object Manual</summary>
        ushort HelpObjectInstance { get; }

        /// <summary>
        /// For context sensitive help (allocation error mesages, fault codes, ...)
        /// </summary>
        byte FormulaNumber { get; }

        /// <summary>
        /// Link as Read/Writable Value 
        /// </summary>
        IDpiLinkValue Link { get; }
        /// <summary>
        /// The link value that LinkCommand.ResetDefaultLinks brings back.
        /// </summary>
        ushort DefaultLink { get; }

        /// <summary> Does the parameter has links (LinkNumber Downloadable by Factory)</summary>
        bool IsConfigParameter { get; }

        /// <summary>
        /// The internal values are the raw device values, and the scaled values are derived from
        /// them using Multiplier, Base, Divisor and Offset.
        /// </summary>
        IDpiOnOffInfoValue<DpiParameterData> MinimumInternalData { get; }
        IDpiOnOffInfoValue<DpiParameterData> MaximumInternalData { get; }
        IDpiOnOffInfoValue<DpiParameterData> DefaultInternalData { get; }
        IDpiOnOffInfoValue<DpiParameterData> MinimumScaledData { get; }
        IDpiOnOffInfoValue<DpiParameterData> MaximumScaledData { get; }
        IDpiOnOffInfoValue<DpiParameterData> DefaultScaledData { get; }
        IDpiOnOffInfoValue<ushort> Multiplier { get; }
        IDpiOnOffInfoValue<ushort> Base { get; }
        IDpiOnOffInfoValue<ushort> Divisor { get; }
        IDpiOnOffInfoValue<short> Offset { get; }        
    }

    /// <summary> A parameter instance that references other parameters.</summary>
    public interface IDpiParameterInstanceParRef : IDpiParameterInstance
    {
        /// <summary>
        /// All parameters this instance can point to, keyed by parameter number.
        /// </summary>
        SortedList<ushort, DpiParRefList> GetAllAvailableReferences();
        /// <summary>
        /// Text shown when the value is zero, meaning no parameter is referenced.
        /// </summary>
        string ZeroText { get; }
        string GetTextForZero();
    }

    /// <summary> A parameter reference instance with extended value access.</summary>
    public interface IDpiParameterInstanceExtParRef : IDpiParameterInstanceParRef
    {
        /// <summary>
        /// Gives the value read through the referenced parameter.
        /// </summary>
        KindredData<DpiParameterData> GetInternalValue(IDpiBasicParameterItem referencedItem);
        KindredData<DpiParameterData> GetScaledValue(IDpiBasicParameterItem referencedItem);
    }

    /// <summary> A parameter reference instance selecting from an indirect list.</summary>
    public interface IDpiParameterInstanceIndirect : IDpiParameterInstanceParRef
    {
        /// <summary>
        /// The selectable parameter numbers, taken from the matching entry in IndirectLists.
        /// </summary>
        System.Collections.ObjectModel.ReadOnlyCollection<ushort> SelectorList { get; }
        /// <summary>
        /// When true, the selection also picks a bit, which is why the getters below take a bit
        /// argument.
        /// </summary>
        bool IsDigitalIndirect { get; }
        KindredData<DpiParameterData> GetInternalValue(IDpiBasicParameterItem referencedItem, byte bit);
        KindredData<DpiParameterData> GetScaledValue(IDpiBasicParameterItem referencedItem, byte bit);
    }

    /// <summary> A bit enumeration parameter instance.</summary>
    public interface IDpiParameterInstanceBit : IDpiParameterInstanceEnum, IDpiBasicParameterItemBit
    {
        /// <summary>
        /// The bits of the value that have a meaning; the other bits are outside the enumeration.
        /// </summary>
        uint BitEnumMask { get; }
    }

    /// <summary> Parameter name and units in the international language. </summary>
    public struct InternationalParmText
    {
        /// <summary>
        /// The text in the international language, read through ReadOfflineInternationalParmText.
        /// </summary>
        public string Name;
        public string Units;
    }

    /// <summary>
    /// Reads all links of the owner class in one upload rather than reading each link on its own.
    /// </summary>
    public interface IDpiUploadLinksValue : IReadableValue, IChangingValue, IUpdateValue
    {
        IDpiParameterClass Owner { get; }

        /// <summary>
        /// The asynchronous form reports through the callback, while the form below blocks until
        /// the read is done.
        /// </summary>
        void BeginRead(LongTaskData taskData, BRIROTO.BasicObjects.MessagePriority messagePriority, Response callback);
        ResponseMessage SynchronousRead(LongTaskData taskData, BRIROTO.BasicObjects.MessagePriority messagePriority);
    }

    /// <summary> The top level interface for one offline/online parameter set to express
    /// the byte character of DpiParameters.</summary>
    public interface IDpiOnOffInfoValue<TData> : IDpiBasicParameterOnOffInfo<TData>,
        IChangingValue<TData>, IGraphableReal
    {
        /// <summary> The value stored in offline memory. </summary>
        KindredData<TData> OfflineValue { get; }
        /// <summary>
        /// The offline value that is currently in effect, which may differ from the stored
        /// OfflineValue.
        /// </summary>
        KindredData<TData> ActiveOfflineValue { get; }
        KindredData<TData> TraceCurrentOfflineValue();

        /// <summary> The parameternumber of this value. Not the parameterinstance.</summary>
        /// <remarks> Used as parameter for Online Param Read Full n.m. info messages</remarks>
        ushort ParameterInstance { get; }
    }   
}

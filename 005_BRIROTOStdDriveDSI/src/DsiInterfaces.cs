/*
 * Declares the contracts for reaching a DSI drive network. An IDsiNode exposes its ports, module
 * management, upload and download, status feedback and command reference. Per-port data such as
 * faults, file groups and parameters extends IDsiModuleData, which ties it to a DeviceInfo, a Port
 * and a Node. Items and values point back up through Owner or ParameterItem properties, so any
 * value can be traced to its node. Translator interfaces carry device traffic addressed by port
 * number, and several pair a blocking method returning ResponseMessage with a callback form taking
 * a user token, a priority and a Response delegate.
 */
using System;
using System.Collections.Generic;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI;
using BRIROTO.StdDrive.DPI.FileGroups;
using System.Runtime.InteropServices;
using BRIROTO.DataModel.AddIns;
using BRIROTO.Comm.Message;
using System.ComponentModel;
using BRIROTO.DataModel.Storage;
using ElnoVan;
using System.Collections.ObjectModel;
using BRIROTO.DataModel.Database;
using BRIROTO.Utilities.Codeplugs;
using System.Drawing;
using BRIROTO.Cip.Basic;
using BRIROTO.GUI.Utilities;
using BRIROTO.StdDrive.DSI.Offline;

namespace BRIROTO.StdDrive.DSI
{
    /// <summary>
    /// Internal write side of the network I/O contract, letting code in this assembly push
    /// status/feedback and command/reference values into an IDsiDriveNetworkIo that public callers
    /// can only read.
    /// </summary>
    internal interface IDsiDriveNetworkIo_Set : IDsiDriveNetworkIo
    {
        /// <summary>
        /// Takes one status word with its ushort feedback and the time it was obtained, the same
        /// status/ushort pairing that IDsiNodeTranslator.GetStatusFeedback returns; the caller also
        /// supplies a list of DataChangingDatum alongside the update.
        /// </summary>
        void SetStatusFeedback(DsiNetworkStatuses status, ushort feedback, DateTime timeStamp, List<DataChangingDatum> toReadSend);
        /// <summary>
        /// Counterpart of SetStatusFeedback for the outgoing direction: a command word, a ushort
        /// reference and a timestamp, matching the command argument that IDsiReferenceValue writes
        /// carry.
        /// </summary>
        void SetCommandReference(DsiNetworkCommands command, ushort reference, DateTime timestamp);
    }

    /// <summary>
    /// One of the three IDsiPortDisplaceInfo shapes that module management returns, so any of them
    /// can be handed back to IDsiModuleManagement.DoDisplace.
    /// </summary>
    public interface IDsiExchangeModule : IDsiPortDisplaceInfo
    {
        DsiId DeviceId { get; }
        String Name { get; }
    }

    /// <summary>
    /// Read-only device-info value, like the checksum, language and firmware build values; it can
    /// be read, graphed as an integer and trended, but not written.
    /// </summary>
    public interface IDsiExtendedSupportBits : IReadableValue<DsiExtendedSupportBits>, IReadableValue, IGraphableInteger, ITrendable
    {
        IDsiDeviceInfo Owner { get; }
    }

    /// <summary>
    /// A single fault entry; its FaultNumber is the ushort key it has in IDsiFaults.Faults, and
    /// Owner leads back to that collection.
    /// </summary>
    public interface IDsiFault : IReadableValue<DsiFaultData>, IReadableValue, ITrendable
    {
        ushort FaultNumber { get; }
        IDsiFaults Owner { get; }
    }

    /// <summary>
    /// Write-only value: a fault service request is written and updated, not read back, and the
    /// result comes through IDsiFaultsTranslator.ExecuteFaultService.
    /// </summary>
    public interface IDsiFaultService : IWritableValue<DsiFaultService>, IUpdateValue
    {
        IDsiFaults Owner { get; }
    }

    /// <summary>
    /// The fixed GuidAttribute gives this interface a stable identity for anything that looks it up
    /// by GUID, so changing the value changes the type's identity; IDsiFileGroups, IDsiNode and
    /// IDsiParameters carry GUIDs in the same way.
    /// </summary>
    [Guid("ae9f14a7-f0b5-4a65-9c43-edfa9d3c329d")]
    public interface IDsiFaults : IDsiModuleData
    {
        /// <summary>
        /// Keyed by fault number, so each fault number can appear only once in the collection.
        /// </summary>
        ElnoVan.ReadOnlyDictionary<ushort, IDsiFault> Faults { get; }

        IDsiFaultService FaultService { get; }
    }

    /// <summary>
    /// Fault traffic for one port; only the buffer size is read synchronously, and every other
    /// operation reports through a Response callback with a user token and priority.
    /// </summary>
    public interface IDsiFaultsTranslator
    {
        /// <summary>
        /// Blocking call without a priority argument, unlike the callback methods below.
        /// </summary>
        ResponseMessage<ushort> ReadSizeOfFaultBuffer(byte portNumber);
        void ReadFaultData(byte port, IDsiFault faultToReadFor, object userToken, MessagePriority priority, Response<DsiFaultData> callback);
        void ClearFaults(byte portNumber, object userToken, MessagePriority priority, Response<bool> callback);
        void ClearFaultQueue(byte portNumber, object userToken, MessagePriority priority, Response<bool> callback);
        void ResetDevice(byte portNumber, object userToken, MessagePriority priority, Response<bool> callback);
        void ExecuteFaultService(byte portNumber, DsiFaultService service, object userToken, MessagePriority priority, Response<DsiFaultService> callback);
    }

    /// <summary>
    /// A parameter-like item whose Owner, InternalValue and ScaledValue hide the IDsiParameterItem
    /// members of the same names; access through IDsiParameterItem returns the parameter-value
    /// versions, and access through IDsiFeedback returns these, so implementations must provide
    /// both.
    /// </summary>
    public interface IDsiFeedback : IDsiParameterItem
    {
        IDsiDriveNetworkIo Owner { get; }

        /// <summary>
        /// Feedback values only change and are not writable, unlike IDsiParameterValue, which also
        /// adds write and config access.
        /// </summary>
        IDsiFeedbackValue<DsiInternalValue> InternalValue { get; }

        IDsiFeedbackValue<DsiScaledValue> ScaledValue { get; }
    }

    public interface IDsiFeedbackValue<TValue> : IChangingValue<TValue>, IGraphableReal, IGraphableInteger, ITrendable
    {
        IDsiFeedback ParameterItem { get; }
    }

    /// <summary>
    /// A file level in the file/group tree; Groups is keyed by the ushort group number that the
    /// file-group translator uses to address it.
    /// </summary>
    public interface IDsiFile : IFileGroupInfo
    {
        ReadOnlySortedList<ushort, IDsiGroup> Groups { get; }
        IDsiFileGroups Owner { get; }
    }

    [Guid("46bcb807-5b00-4f0d-9a8c-aec8bebe0bc7")]
    public interface IDsiFileGroups : IDsiModuleData
    {
        /// <summary>
        /// Lets callers check first whether the module offers files at all before walking Files.
        /// </summary>
        bool Supported { get; }

        ReadOnlySortedList<ushort, IDsiFile> Files { get; }
    }

    /// <summary>
    /// Addresses everything by port, then file number, then group number, then element number, the
    /// same order in which the IDsiFileGroups tree nests.
    /// </summary>
    public interface IDsiFileGroupsTranslator
    {
        /// <summary>
        /// The Get methods block and take a priority; the Read and Write methods further down
        /// report through a callback and take no priority.
        /// </summary>
        ResponseMessage<ushort> GetNumberOfFiles(byte portNumber, MessagePriority priority);
        ResponseMessage<ushort> GetNumberOfGroups(byte portNumber, ushort fileNumber, MessagePriority priority);
        ResponseMessage<ushort> GetNumberOfElements(byte portNumber, ushort fileNumber, ushort groupNumber, MessagePriority priority);
        ResponseMessage<string> GetFileName(byte portNumber, ushort fileNumber, MessagePriority priority);
        ResponseMessage<string> GetInternationalFileName(byte portNumber, ushort fileNumber, MessagePriority priority);
        ResponseMessage<string> GetGroupName(byte portNumber, ushort fileNumber, ushort groupNumber, MessagePriority priority);
        ResponseMessage<string> GetInternationalGroupName(byte portNumber, ushort fileNumber, ushort groupNumber, MessagePriority priority);
        ResponseMessage<string> GetDefaultGroupName(byte portNumber, ushort fileNumber, ushort groupNumber, MessagePriority priority);
        ResponseMessage<string> GetInternationalDefaultGroupName(byte portNumber, ushort fileNumber, ushort groupNumber, MessagePriority priority);
        void ReadGroupName(byte portNumber, ushort fileNumber, ushort groupNumber, Object userToken, Response<string> callback);
        void ReadInternationalGroupName(byte portNumber, ushort fileNumber, ushort groupNumber, Object userToken, Response<string> callback);
        void ReadDefaultGroupName(byte portNumber, ushort fileNumber, ushort groupNumber, Object userToken, Response<string> callback);
        void WriteGroupName(byte portNumber, ushort fileNumber, ushort groupNumber, string groupName, Object userToken, Response<string> callback);
        void WriteInternationalGroupName(byte portNumber, ushort fileNumber, ushort groupNumber, string groupName, Object userToken, Response<string> callback);
        ResponseMessage<UInt16> GetParameterReference(byte portNumber, UInt16 fileNumber, UInt16 groupNumber, UInt16 elementNumber, MessagePriority priority);
        /// <summary>
        /// The caller must already know elementCount, for example from GetNumberOfElements, because
        /// the read is bounded by it; progress is reported through the ProgressTask.
        /// </summary>
        ResponseMessage<List<UInt16>> ReadGroupElements(byte portNumber, UInt16 fileNumber, UInt16 groupNumber, String groupName, UInt16 elementCount, Boolean updateTaskText, ProgressTask progressTask, MessagePriority priority);
        /// <summary>
        /// Unlike ReadGroupElements this takes LongTaskData and no priority, and it returns an
        /// IList rather than a List.
        /// </summary>
        ResponseMessage<IList<UInt16>> WriteGroupElements(byte portNumber, UInt16 fileNumber, UInt16 groupNumber, IList<UInt16> elements, bool updateTaskText, LongTaskData taskData);
        /// <summary>
        /// Descriptor reads take neither a priority nor a callback and return a
        /// DpiFileGroupDescriptor for a file or for a single group.
        /// </summary>
        ResponseMessage<DpiFileGroupDescriptor> ReadFileDescriptor(byte portNumber, UInt16 fileNumber);
        ResponseMessage<DpiFileGroupDescriptor> ReadGroupDescriptor(byte portNumber, UInt16 fileNumber, UInt16 groupNumber);
    }

    /// <summary>
    /// Firmware build is both readable on demand and a changing value, unlike the other read-only
    /// device-info values in this file.
    /// </summary>
    public interface IDsiFirmwareBuild : IReadableValue<ushort>, IChangingValue<ushort>, IReadableValue,
                                        IGraphableInteger, ITrendable
    {
        IDsiDeviceInfo Owner { get; }
    }

    /// <summary>
    /// Group contents come from CustomElements; the obsolete Elements list makes the compiler warn
    /// at each use.
    /// </summary>
    public interface IDsiGroup : IFileGroupInfo
    {
        /// <summary>
        ///     This is replaced by <see cref = "CustomElements" />
        /// </summary>
        [Obsolete("Use CustomElements collection instead")]
        ReadOnlySortedList<ushort, ushort> Elements { get; }

        /// <summary>
        /// A mutable List exposed directly, so callers can change the group's parameter items in
        /// place.
        /// </summary>
        List<IDsiParameterItem> GroupParamters { get; }
        IDsiGroupName GroupName { get; }
        IDsiGroupElements CustomElements { get; }

        IDsiFile Owner { get; }

        /// <summary>
        /// Upload and Download move the whole group as a long-running task and report only success
        /// or failure through ResponseMessage.
        /// </summary>
        ResponseMessage Upload(LongTaskData taskData);

        ResponseMessage Download(LongTaskData taskData);
    }

    /// <summary>
    /// Element list of a group, readable, writable and config-backed, exposed as read-only
    /// collections of ushort element values.
    /// </summary>
    public interface IDsiGroupElements : IReadableValue<ReadOnlyCollection<ushort>>, IWritableValue<ReadOnlyCollection<ushort>>, IConfigValue
    {
        IDsiGroup Owner { get; }
        /// <summary>
        /// The offline-communication flag is passed on each call, so the same object can answer
        /// both with and without that condition.
        /// </summary>
        Boolean CanUse(Boolean ignoreOfflineComm);

        /// <summary>
        /// Blocking counterparts of the IReadableValue and IWritableValue operations; each result
        /// is wrapped in KindredData and may update the task text.
        /// </summary>
        ResponseMessage<KindredData<ReadOnlyCollection<ushort>>> SynchronousRead(LongTaskData taskData, bool updateTaskText);

        ResponseMessage<KindredData<ReadOnlyCollection<ushort>>> SynchronousWrite(LongTaskData taskData, Boolean updateTaskText, IEnumerable<ushort> toWrite);
    }

    /// <summary>
    /// Same shape as IDsiGroupElements but for the group's text name, with DefaultName as a
    /// separate read-only text.
    /// </summary>
    public interface IDsiGroupName : IReadableValue<String>, IWritableValue<String>, IConfigValue
    {
        IDsiGroup Owner { get; }
        String DefaultName { get; }
        Boolean CanUse(Boolean ignoreOfflineComm);
    }

    public interface IDsiLanguage : IReadableValue<StdDrvLanguage>, IReadableValue, IGraphableInteger, ITrendable
    {
        IDsiDeviceInfo Owner { get; }
    }

    /// <summary>
    /// Connection supervision: CommStatusChanged reports status transitions, and NodeVerified uses
    /// the same DsiReconnecting type that RefreshNode returns.
    /// </summary>
    public interface IDsiManageConnection
    {
        event EventHandler<DsiCommStatusEventArgs> CommStatusChanged;

        event EventHandler<DsiReconnecting> NodeVerified;

        Boolean Reconnecting { get; }

        TranslatorStatus CurrentStatus { get; }

        DsiReconnecting RefreshNode(ProgressTask progressTask);
    }

    /// <summary>
    /// Common base for per-port module data; Port and Node together identify which device on which
    /// node the data belongs to.
    /// </summary>
    public interface IDsiModuleData : IModuleData
    {
        IDsiDeviceInfo DeviceInfo { get; }

        byte Port { get; }
        IDsiNode Node { get; }
    }

    /// <summary>
    /// Queries here prepare port changes as IDsiPortDisplaceInfo objects and leave them unapplied;
    /// applying one goes through DoDisplace.
    /// </summary>
    public interface IDsiModuleManagement
    {
        ResponseMessage<IDsiDeletePeripheral> GetDelete(Int32 port);

        ResponseMessage<IDsiDeletePeripheral> GetDeleteNoShuffle(Int32 port);

        ResponseMessage<List<IDsiAddPeripheralInfo>> GetNewPeripherals();

        ResponseMessage<List<IDsiMovePeripheral>> GetAllPortsForPeripheral(Int32 port);

        /// <summary>
        /// Accepts what the Get methods return, since IDsiExchangeModule and IDsiMovePeripheral
        /// both extend IDsiPortDisplaceInfo.
        /// </summary>
        ResultInfo DoDisplace(IDsiPortDisplaceInfo toChange);

        /// <summary>
        /// Hidden from IntelliSense and marked obsolete, so the compiler warns at each call.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never), Obsolete]
        ResponseMessage<IDsiPortDisplaceInfo> GetModuleCorrection();

        ResponseMessage<List<IDsiExchangeModule>> GetModuleExchanges(Int32 port);

        ResponseMessage<IDsiPortDisplaceInfo> GetModuleReplacement(Int32 port, DsiId replacement);

        /// <summary>
        /// Settable map of int keys to description texts, writable by callers as a whole
        /// dictionary.
        /// </summary>
        IDictionary<int, String> DescriptionOverrides { get; set; }

        ResponseMessage<IDsiAddPeripheralInfo> GetNewPeripheral(DsiId periphId, Boolean exactIdMatch, MelvizaModuleStoreSection configData);

        ResponseMessage<SortedList<int, string>> GetPortTextsToDisplay();
    }

    public interface IDsiMovePeripheral : IDsiPortDisplaceInfo
    {
        Int32 NewPortNumber { get; }

        Int32 OldPortNumber { get; }
    }

    /// <summary>
    /// Unlike the other device-info values, this one exposes setters, so its last reading and
    /// validity are pushed in from outside rather than only read.
    /// </summary>
    public interface IDsiNVSCRC : IReadableValue<uint>, IReadableValue, IGraphableInteger, ITrendable
    {
        IDsiDeviceInfo Owner { get; }
        bool IsValid { get;}
        void SetInvalidChecksum();
        /// <summary>
        /// Stores the CRC, its timestamp and the validity flag together in one call, so IsValid and
        /// the stored value are not updated separately.
        /// </summary>
        void SetLastRead(uint crc, DateTime timestamp, bool isValid);
        Boolean IsSupported { get; }
    }

    public interface IDsiNewDeviceData : INewDeviceData
    {
        DsiId ModuleId { get;}
    }

    /// <summary>
    /// A node that is also IDisposable, so whoever creates one is responsible for disposing it.
    /// </summary>
    [Guid("43DEF200-50FA-411C-B9B7-3F278D3D70EC")]
    public interface IDsiNode : INode, IDisposable
    {
        /// <summary>
        /// Both caches are IDsiNode themselves, so node operations work the same way on them.
        /// </summary>
        IDsiNode ChildCache { get; }

        IDsiNode BaseCache { get; }

        bool IsPf52x { get; }
        Boolean IsMultiDrive { get; }

        IDsiModuleManagement ModuleManagement { get; }

        IDsiUploadNode UploadNode { get; }

        IDsiDownloadNode DownloadNode { get; }

        /// <summary>
        /// Ports are keyed by byte, while GetPort below takes and returns int, so a port number
        /// above 255 can never be a key here.
        /// </summary>
        ElnoVan.ReadOnlyDictionary<byte, Module> Ports { get; }

        event EventHandler<PortsChanged> PortsChanged;

        Image GetImage(DsiId id);
        String GetUserManualLocation(DsiId id);
        String GetDeviceHelpLocation(DsiId id);

        /// <summary>
        /// The two overloads are inverse lookups: a Module to its port number, and a port number to
        /// its Module.
        /// </summary>
        int GetPort(Module port);

        Module GetPort(int port);
        Boolean IsDrive(ModuleId id);
        Boolean IsAccessory(ModuleId id);

        /// <summary>
        /// Sends a raw DpiMessage outside the typed interfaces and returns the online response
        /// directly.
        /// </summary>
        OnlineResponseMessage SendGeneric(DpiMessage message);

        IDsiStatusFeedback StatusFeedback { get; }

        /// <summary>
        /// Returns the port bytes it reset, as an enumeration inside the response.
        /// </summary>
        ResponseMessage<IEnumerable<Byte>> ResetCompatibleModuleDataFromBaseCache();

        IDsiCommandReference CommandReference { get; }
        IDsiControl Control { get; }
        void SetConnectedModule(int port);

        bool IdHasMultipleConfigCodes(ModuleId id);

        DsiNodeOptions Options { get; set; }

        /// <summary>From the given ID, try to match it with the best available id revision in the codeplug or the best available id in the node.
        /// </summary>
        /// <param name="id">Id to be fixed. This ID should always have a revision greater than zero. If necessary, run through OfflinePckrTranslator.ToDsiVersion first.</param>
        /// <param name="keepRevIfValid">if true and if input ID revision is not in the system, return as is (assuming we just removed the passwd portion); otherwise return null.</param>
        /// <param name="validMajorRevs">If include list is empty, consider all revisions. Otherwise, ignore any revision whose major rev is not in this list.</param>
        DsiId TryGetBestRev(DsiId id, bool keepRevIfValid, HashSet<int> validMajorRevs);

        /// <summary>In a different node, find a matching port for a peripheral. This works for matching metadrive peripherals.</summary>
        /// <param name="otherNode">other node to check for matching peripheral port; may be null, in which case we return -1</param>
        /// <param name="thisPort">the port we want to match</param>
        /// <returns>port in other node which is closest to matching this port</returns>
        int GetMatchingPortInOtherNode(IDsiNode otherNode, byte thisPort);
    }

    /// <summary>
    /// Node-wide traffic; GetPorts lists port bytes, and GetID reads the module ID on one of them.
    /// </summary>
    public interface IDsiNodeTranslator
    {
        ResponseMessage<ModuleId> GetID(byte port);
        ResponseMessage<List<byte>> GetPorts();
        OnlineResponseMessage SendGeneric(OnlineMessage message);
        /// <summary>
        /// Status feedback comes back as a list of status/feedback pairs, one per entry, in both
        /// the blocking and the callback form.
        /// </summary>
        ResponseMessage<List<ValuePair<DsiNetworkStatuses, ushort>>> GetStatusFeedback(MessagePriority priority);
        void GetStatusFeedback(Object userToken, MessagePriority priority, Response<List<ValuePair<DsiNetworkStatuses, ushort>>> callback);
        /// <summary>
        /// A SortedList keyed by byte holds at most one DsiCmdRefData per key, since SortedList
        /// rejects a duplicate key on Add.
        /// </summary>
        ResponseMessage SetCommandReference(SortedList<byte, DsiCmdRefData> toWrite, MessagePriority priority);
        void SetCommandReference(SortedList<byte, DsiCmdRefData> toWrite, Object userToken, MessagePriority priority, Response callback);
        ResponseMessage SetControlTimeout(TimeSpan timeout);
        ResponseMessage<Int32> GetConnectedPort();
    }

    public interface IDsiOnlineReadFull : IReadableValue
    {
        IDsiParameterItem Owner { get; }
    }

    /// <summary>
    /// Enum values are keyed by byte, matching the byte minimum and maximum that
    /// IDsiParametersTranslator.GetEnumerations takes; EnumList gives the same kind of pairs as an
    /// ordered collection.
    /// </summary>
    public interface IDsiParameterEnumItem : IDsiParameterItem
    {
        ElnoVan.ReadOnlyDictionary<byte, String> EnumValues { get; }
        ReadOnlyCollection<KeyValuePair<byte, String>> EnumList { get; }
    }

    /// <summary>
    /// A parameter definition together with its two views, internal and scaled, which are linked by
    /// the TryConvert methods.
    /// </summary>
    public interface IDsiParameterItem
    {
        IDsiParameters Owner { get; }
        DsiParameterDescriptor Descriptor { get; }
        String Name { get; }
        String Units { get; }
        UInt16 Number { get; }
        /// <summary>
        /// ResultInfo reports whether conversion succeeded; as an out parameter, the result must be
        /// assigned by an implementation even when conversion fails.
        /// </summary>
        ResultInfo TryConvertInternalToScaled(KindredData<DsiInternalValue> internalData, out KindredData<DsiScaledValue> scaledData);
        ResultInfo TryConvertScaledToInternal(KindredData<DsiScaledValue> scaledData, out KindredData<DsiInternalValue> internalData);
        /// <summary>
        /// Wraps a raw value in KindredData with either a UTC time or a string format; the UInt16
        /// overload accepts a wire value directly.
        /// </summary>
        KindredData<DsiInternalValue> GetFullInternalData(DsiInternalValue internalValue, DateTime utcTime);
        KindredData<DsiInternalValue> GetFullInternalData(UInt16 internalValue, DateTime utcTime);
        KindredData<DsiInternalValue> GetFullInternalData(DsiInternalValue internalValue, DpiParStrFormat format);
        KindredData<DsiScaledValue> GetFullScaledData(DsiScaledValue scaledValue, DateTime utcTime);
        KindredData<DsiScaledValue> GetFullScaledData(Double scaledValue, DateTime utcTime);
        KindredData<DsiInternalValue> MinimumInternalData { get; }
        KindredData<DsiInternalValue> MaximumInternalData { get; }
        KindredData<DsiInternalValue> DefaultInternalData { get; }
        KindredData<DsiScaledValue> MinimumScaledData { get; }
        KindredData<DsiScaledValue> MaximumScaledData { get; }
        KindredData<DsiScaledValue> DefaultScaledData { get; }
        IDsiParameterValue<DsiInternalValue> InternalValue { get; }
        IDsiParameterValue<DsiScaledValue> ScaledValue { get; }
        /// <summary>
        /// Overloads let a caller range-check in either view without converting first.
        /// </summary>
        ValidateResultInfo IsValueInRange(DsiInternalValue internalValue);
        ValidateResultInfo IsValueInRange(DsiScaledValue scaledValue);
        ResultInfo TryParseInternal(String internalString, DpiParStrFormat format, out KindredData<DsiInternalValue> internalData);
        IDsiOnlineReadFull OnlineReadFull { get; }

        /// <summary>Prevent any writes of this parameter.</summary>
        /// <param name="disableWrites">whether or not writes are prevented</param>
        /// <param name="reason">explanation why write disabled; currently used for specific parameters</param>
        void WriteProtect(bool disableWrites, string reason);
    }

    /// <summary>
    /// The full-capability value, readable, changing, writable, config-backed, graphable and
    /// trendable; feedback and reference values expose only subsets of this.
    /// </summary>
    public interface IDsiParameterValue<TValue> : IReadableValue<TValue>, IChangingValue<TValue>,
                                                  IWritableValue<TValue>, IConfigValue, IGraphableReal,
                                                  IGraphableInteger, ITrendable
    {
        IDsiParameterItem ParameterItem { get; }
    }

    [Guid("e7e0131f-e8b3-45c8-aba4-2882ab5f5650")]
    public interface IDsiParameters : IDsiModuleData, IComparableModuleData
    {
        ReadOnlySortedList<ushort, IDsiParameterItem> Parameters { get; }
        Boolean HideHidden { get; }
        /// <summary>
        /// A mutable set of parameter numbers, changeable by callers in place.
        /// </summary>
        HashSet<UInt16> ToIgnore { get; }
    }

    /// <summary>
    /// Parameter traffic by port and ushort parameter number; GetValue and SetValue each have a
    /// blocking form and a callback form.
    /// </summary>
    public interface IDsiParametersTranslator
    {
        ResponseMessage<ushort> GetNumberOfParameters(byte portNumber);
        void GetValue(byte portNumber, ushort parameterNumber, object userToken, MessagePriority priority, Response<ushort> callback);
        ResponseMessage<ushort> GetValue(byte portNumber, ushort parameterNumber, MessagePriority priority);
        void SetValue(byte portNumber, ushort parameterNumber, ushort value, object userToken, MessagePriority priority, Response<ushort> callback);
        ResponseMessage<ushort> SetValue(byte portNumber, ushort parameterNumber, ushort value, MessagePriority priority);

        /// <summary>
        /// Besides the descriptor, returns name, units and raw ushort minimum, maximum and default
        /// through out parameters, with the unicode flag choosing the text form.
        /// </summary>
        ResponseMessage<DsiParameterDescriptor> GetDefinitionData(byte portNumber, ushort parameterNumber, bool unicode,
                          out string name, out string units,
                          out ushort minimumValue, out ushort maximumValue, out ushort defaultValue);

        void BeginReadOnlineFull(byte portNumber, ushort parameterNumber, object userToken, Response<DsiOnlineFull> callback);

        ResponseMessage<List<KeyValuePair<Byte, String>>>
            GetEnumerations(Byte portNumber, UInt16 parameterNumber, Boolean unicode,
                            Byte minimumValue, Byte maximumValue, ProgressTask progressTask);
    }

    /// <summary>
    /// Common result of module-management queries; ExtraChangesNeeded marks results that require
    /// more than the displacement itself.
    /// </summary>
    public interface IDsiPortDisplaceInfo
    {
        String ModificationMessage { get;}

        Boolean ExtraChangesNeeded { get;}
    }

    public interface IDsiProgramChecksum : IReadableValue<ushort>, IReadableValue, IGraphableInteger, ITrendable
    {
        IDsiDeviceInfo Owner { get; }
    }

    public interface IDsiRefFdbkDefinition : IReadableValue<DsiRefFdbkDefinitionData>, IReadableValue
    {
        IDsiDriveNetworkIo Owner { get; }
    }

    /// <summary>
    /// Owner, InternalValue and ScaledValue hide the IDsiParameterItem members, as in IDsiFeedback;
    /// the preload values are separate changing values next to the writable ones.
    /// </summary>
    public interface IDsiReference : IDsiParameterItem
    {
        IDsiDriveNetworkIo Owner { get; }

        IDsiReferenceValue<DsiInternalValue> InternalValue { get; }

        IDsiReferenceValue<DsiScaledValue> ScaledValue { get; }

        IDsiReferencePreload<DsiInternalValue> PreloadInternalValue { get; }

        IDsiReferencePreload<DsiScaledValue> PreloadScaledValue { get; }
    }

    public interface IDsiReferencePreload<TValue> : IChangingValue<TValue>
    {
        IDsiReference Owner { get; }
    }

    /// <summary>
    /// Write-only reference value; LastWritten keeps the most recent written data, because it
    /// cannot be read back.
    /// </summary>
    public interface IDsiReferenceValue<TValue> : IWritableValue<TValue>
    {
        IDsiReference ParameterItem { get; }

        KindredData<TValue> LastWritten { get; }

        /// <summary>
        /// Each write carries a DsiNetworkCommands word together with the value, in blocking and
        /// callback forms.
        /// </summary>
        ResponseMessage SynchronousWrite(TValue data, DsiNetworkCommands command, MessagePriority priority);

        void BeginWrite(TValue data, DsiNetworkCommands command, MessagePriority priority, Object userToken, Response<KindredData<TValue>> callback);
    }

    /// <summary>
    /// Reset action with no value of its own, only a blocking write or a callback write.
    /// </summary>
    public interface IDsiResetToDefaults
    {
        IDsiDeviceInfo Owner { get; }

        void BeginWrite(MessagePriority priority, Object userToken, Response callback);

        ResponseMessage SynchronousWrite(MessagePriority priority);
    }

    public interface IDsiSecurity : IReadableValue<Boolean>, IReadableValue, ITrendable
    {
        IDsiDeviceInfo Owner { get; }
        Boolean Supported { get; }

        /// <summary>
        /// Reports acceptance through the returned Boolean, not through a ResponseMessage.
        /// </summary>
        Boolean TryEnterPassword(ushort password);

        void ResetPassword();
    }

    /// <summary>
    /// The status word as a changing value, with Running exposed as a separate flag.
    /// </summary>
    public interface IDsiStatus : IChangingValue<DsiNetworkStatuses>, ITrendable
    {
        IDsiDriveNetworkIo Owner { get; }

        Boolean Running {get;}
    }

    public interface IDsiStatusFeedback : IReadableValue
    {
        IDsiNode Owner { get; }
    }

    public interface IDsiStatusText : IReadableValue<String>, IReadableValue, ITrendable
    {
        IDsiDeviceInfo Owner { get; }
    }

    public interface IDsiSupportBits : IReadableValue<DsiSupportBits>, IReadableValue, IGraphableInteger, ITrendable
    {
        IDsiDeviceInfo Owner { get; }
    }

    /// <summary>
    /// Internal rearrangement state: port changes alongside the current condition keyed by port
    /// byte, while GetToChange returns its result keyed by Int32.
    /// </summary>
    internal interface IDsiToRearrange
    {
        List<PortChange> ChangedPorts { get; }
        Dictionary<byte, PortInfo> CurrentCondition { get; }
        ResponseMessage<Dictionary<Int32, SubElement>> GetToChange();
    }

    /// <summary>
    /// Whole-node upload with both a callback and a blocking form, each taking
    /// DsiUploadDataOptions.
    /// </summary>
    public interface IDsiUploadNode : IReadableValue
    {
        IDsiNode Owner { get; }
        void BeginRead(LongTaskData taskData, DsiUploadDataOptions options, Response callback);
        ResponseMessage SynchronousRead(LongTaskData taskData, DsiUploadDataOptions options);
    }

    /// <summary>
    /// Compares DSI drive data; DsiCompare is its implementation.
    /// </summary>
    public interface IDsiCompare
    {
    }

    /// <summary>
    /// Saves a DSI node's parameters to a CSV file (through IFileSaving on DsiSaveCsv).
    /// </summary>
    public interface IDsiSaveCsv : IModuleData
    {
    }

    /// <summary>
    /// A diagnostic item whose value is an enumeration (value or bit enum).
    /// </summary>
    public interface IDsiDiagnosticEnumItem : IDsiDiagnosticItem, IDsiParameterEnumItem
    {
    }
}

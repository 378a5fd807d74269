using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using BRIROTO.BasicObjects;
using BRIROTO.Comm;
using BRIROTO.Comm.Message;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI.BasicParameters;
using BRIROTO.StdDrive.DPI.PeripheralPorts;
using ElnoVan;
using BRIROTO.Cip;
using BRIROTO.Cip.Basic;

namespace BRIROTO.StdDrive.DPI.Node
{
    /// <summary>
    /// Interface for a DPI Node.
    /// </summary>
    /// <remarks>
    /// This object supports Operational interface.
    /// </remarks>
    [Guid("7D1A9516-8E15-4D56-A16F-82C8815060D1")]
    public interface IDpiNode : INode
    {
        /// <summary>The port the connection enters the node through; -1 when not known.</summary>
        int ConnectedPortNumber { get; }

        #region Cache
        /// <summary>
        /// Gets the child cache.
        /// </summary>
        IDpiNode ChildCache { get; }

        /// <summary>
        /// Gets the base cache.
        /// </summary>
        IDpiNode BaseCache { get; }
        #endregion

        #region Values
        /// <summary>
        /// Gets the port management.
        /// </summary>
        IDpiPortManagement PortManagement { get; }

        /// <summary>
        /// Gets the upload node.
        /// </summary>
        IDpiUploadNode UploadNode { get; }

        /// <summary>
        /// Gets the download node.
        /// </summary>
        IDpiDownloadNode DownloadNode { get; }
        #endregion

        #region Ports
        /// <summary>
        /// Returns the child's port collection
        /// </summary>
        /// <value>The ports.</value>
        ReadOnlySortedList<byte, DpiPort> Ports { get; }

        /// <summary>
        /// Called when the port state changes.
        /// </summary>
        event EventHandler<DpiPortsChanged> PortsChanged;

        /// <summary>
        /// Gets the image.
        /// </summary>
        /// <param name="id">The DPI id.</param>
        /// <returns></returns>
        System.Drawing.Image GetImage(DpiId id);

        /// <summary>
        /// Gets the user manual location.
        /// </summary>
        /// <param name="id">The DPI id.</param>
        /// <returns></returns>
        string GetUserManualLocation(DpiId id);

        /// <summary>
        /// Gets the device help location.
        /// </summary>
        /// <param name="id">The DPI id.</param>
        /// <returns></returns>
        string GetDeviceHelpLocation(DpiId id);

        /// <summary>
        /// Gets the port that the module has an association with. Does not do communication.
        /// </summary>
        /// <param name="port">The module to find the port for.</param>
        /// <param name="isReal">True if the port number is for a real port</param>
        /// <returns>The port number the module is associated with.  255 if it is not associated with a port.</returns>
        DpiPort GetPort(Module port, out bool isReal);

        /// <summary>
        /// Gets the port.
        /// </summary>
        /// <param name="port">The port.</param>
        /// <returns></returns>
        DpiPort GetPort(int port);
        #endregion

        #region Other Methods

        /// <summary>
        /// Sends the generic message.
        /// </summary>
        /// <param name="message">The message to be communicated.</param>
        /// <returns>The appropriate <see cref="OnlineResponseMessage"/> for this comm.</returns>
        OnlineResponseMessage SendGeneric(DpiMessage message);
        
        /// <summary>
        /// Gets the status feedback definition value. Use this for other commands that require the Ref/Fdbk definition.
        /// </summary>
        /// <value>The status feedback definition.</value>
        IDpiStatusFeedbackValue StatusFeedback { get; }

        /// <summary>
        /// A list of port numbers of non-control compatible modules in the node
        /// Resets the Compatible ModuleData stored in the Base Cache
        /// </summary>
        /// <returns></returns>
        ResponseMessage<IEnumerable<byte>> ResetCompatibleModuleDataFromBaseCache();
        #endregion

        #region Commands
        /// <summary>
        /// Gets the command reference.
        /// </summary>
        IDpiCommandReferenceValue CommandReference { get; }
        #endregion

        #region Control
        /// <summary>
        /// Gets the control.
        /// </summary>
        IDpiControl Control { get; }
        #endregion

        #region Various Unrelated Methods

        /// <summary>
        /// Physicallies the connected module.
        /// </summary>
        void SetConnectedModule(int port);

        /// <summary>
        /// Determines whether the DPI Device Id has multiple configuration codes.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns>
        /// 	<c>true</c> if the Hardware Code, Major Revision, Minor Revision
        /// and Minor Revision Update are the same; otherwise, <c>false</c>.
        /// </returns>
        bool IdHasMultipleConfigCodes(ModuleId id);

        /// <summary>
        /// Supporteds the id.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns></returns>
        bool SupportedId(ModuleId id);

        /// <summary>
        /// Gets a value indicating whether the two ids are compatible for config (ie. DPI family codes)
        /// </summary>
        /// <param name="id1">The id1.</param>
        /// <param name="id2">The id2.</param>
        /// <param name="compatibleFamilyCodes">The compatible family codes.</param>
        /// <returns>
        /// 	<c>true</c> if ids are compatible for config; otherwise, <c>false</c>.
        /// </returns>
        bool AreIdsCompatibleForConfig(DpiId id1, DpiId id2, IList<byte> compatibleFamilyCodes);

        /// <summary>
        /// Gets the a list of ports that are compatible with the given node.
        /// </summary>
        /// <param name="otherNode">The other node.</param>
        /// <returns></returns>
        List<byte> GetCompatiblePorts(IDpiNode otherNode);

        /// <summary>
        /// Gets the the compatible ports.
        /// </summary>
        /// <param name="portNumber">The port number.</param>
        /// <param name="otherNode">The other node.</param>
        /// <returns></returns>
        List<byte> GetCompatiblePorts(byte portNumber, IDpiNode otherNode);

        /// <summary>
        /// Ports the difference.
        /// </summary>
        /// <param name="otherNode">The other node.</param>
        /// <returns></returns>
        SortedList<byte, DpiPortDifference> ComparePorts(IDpiNode otherNode);

        /// <summary>
        /// Ports the difference.
        /// </summary>
        /// <param name="portNumber">The port number.</param>
        /// <param name="otherNode">The other node.</param>
        /// <returns></returns>
        DpiPortDifference ComparePort(byte portNumber, IDpiNode otherNode);

        /// <summary>
        /// Gets the write enabled value.
        /// </summary>
        /// <value>The write enabled.</value>
        IDpiWriteEnabledValue WriteEnabled { get; }

        /// <summary>
        /// Determines whether the specified id1 is compatible for config.
        /// </summary>
        /// <param name="id1">The id1.</param>
        /// <param name="id2">The id2.</param>
        /// <param name="compatibleFamilyCodes">The compatible family codes.</param>
        /// <param name="options">The options.</param>
        /// <returns>
        /// 	<c>true</c> if [is compatible for config] [the specified id1]; otherwise, <c>false</c>.
        /// </returns>
        bool AreIdsCompatibleForConfig(DpiId id1, DpiId id2, IList<byte> compatibleFamilyCodes, CompatabilityOptions options);

        /// <summary>
        /// Determines whether the two passed in modules are compatible.
        /// </summary>
        /// <param name="module1">The module1.</param>
        /// <param name="module2">The module2.</param>
        /// <param name="options">The options.</param>
        /// <returns>
        /// 	<c>true</c> if [is compatible for config] [the specified id1]; otherwise, <c>false</c>.
        /// </returns>
        bool AreModulesCompatible(Module module1, Module module2, CompatabilityOptions options);
        #endregion
    }

    /// <summary>
    /// Represents a module in a list to add.
    /// </summary>
    public interface IDpiPortDisplace
    {
        /// <summary>
        /// Gets the modification message.
        /// </summary>
        /// <value>The modification message.</value>
        string ModificationMessage { get; }

        /// <summary>
        /// Gets a value indicating whether [extra changes needed].
        /// </summary>
        /// <value><c>true</c> if [extra changes needed]; otherwise, <c>false</c>.</value>
        bool ExtraChangesNeeded { get; }

        /// <summary>
        /// Gets the extra changes message.
        /// </summary>
        /// <value>The extra changes message.</value>
        string ExtraChangesMessage { get; }

        /// <summary>
        /// Gets a value indicating whether [required port empty].
        /// </summary>
        /// <value><c>true</c> if [required port empty]; otherwise, <c>false</c>.</value>
        bool RequiredPortEmpty { get; }
    }

    /// <summary>
    /// Interface for node create values.
    /// </summary>
    internal interface IDpiNodeTranslator
    {
        /// <summary>
        /// Gets the id.
        /// </summary>
        /// <param name="port">The port.</param>
        /// <param name="virtualPort">if set to <c>true</c> [virtual port].</param>
        /// <returns></returns>
        ResponseMessage<DpiId> GetId(byte port, bool virtualPort);
        /// <summary>
        /// Gets the real ports.
        /// </summary>
        /// <returns></returns>
        ResponseMessage<List<byte>> GetRealPorts();
        /// <summary>
        /// Gets the connected port.
        /// </summary>
        /// <returns></returns>
        ResponseMessage<int> GetConnectedPort();
        /// <summary>
        /// Gets the support bits.
        /// </summary>
        /// <param name="port">The port.</param>
        /// <param name="virtualPort">if set to <c>true</c> [virtual port].</param>
        /// <returns></returns>
        ResponseMessage<DpiProductSupportOptions> GetSupportBits(byte port, bool virtualPort);
        /// <summary>
        /// Gets the extended support bits.
        /// </summary>
        /// <param name="port">The port.</param>
        /// <param name="virtualPort">if set to <c>true</c> [virtual port].</param>
        /// <returns></returns>
        ResponseMessage<DpiProductExtendedSupportOptions> GetExtendedSupportBits(byte port, bool virtualPort);
        /// <summary>
        /// Gets the active virtual ports.
        /// </summary>
        /// <param name="port">The port.</param>
        /// <param name="virtualPort">if set to <c>true</c> [virtual port].</param>
        /// <param name="priority">The priority this comm should be sent with.</param>
        /// <returns></returns>
        ResponseMessage<List<byte>> GetActiveVirtualPorts(byte port, bool virtualPort, MessagePriority priority);

        /// <summary>
        /// Sends a generic ONLINE Message
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        OnlineResponseMessage SendGeneric(OnlineMessage message);

        /// <summary>
        /// Sync/Async Reads of doing the N41 Status Feedback Command Reference
        /// This is used when there is not definition yet for the drive
        /// </summary>
        /// <param name="userToken"></param>
        /// <param name="priority"></param>
        /// <param name="refFdbkInfo"></param>
        /// <param name="clientCallback"></param>
        void ReadN41StsFdbkCmdRef(object userToken, MessagePriority priority,
                                   ReferenceAndFeedbackInformation refFdbkInfo,
                                   Response<StatusFeedback> clientCallback);

        /// <summary>
        /// Sync/Async Writes of doing the N41 Status Feedback Command Reference
        /// This is used when there is not definition yet for the drive
        /// </summary>        
        /// <param name="userToken"></param>
        /// <param name="priority"></param>
        /// <param name="refFdbkInfo"></param>
        /// <param name="clientCallback"></param>
        void WriteN41StsFdbkCmdRef(CommandReference data, object userToken, MessagePriority priority,
                                   ReferenceAndFeedbackInformation refFdbkInfo,
                                   Response<CommandReference> clientCallback);

        /// <summary>
        /// Sync/Async Reads of doing the N41 Status Feedback Command Reference
        /// </summary>
        /// <param name="userToken"></param>
        /// <param name="priority"></param>
        /// <param name="clientCallback"></param>
        void ReadN45StsFdbkCmdRef(object userToken, MessagePriority priority,
                                   Response<StatusFeedback> clientCallback);

        /// <summary>
        /// Sync/Async Sets/Writes of doing the N41 Status Feedback Command Reference
        /// This is used when the module is checked if it is supporting special features (extended group support)
        /// to access the data properly
        /// </summary>
        /// <param name="data"></param>
        /// <param name="userToken"></param>
        /// <param name="priority"></param>
        /// <param name="clientCallback"></param>
        void WriteN45StsFdbkCmdRef(CommandReference data, object userToken, MessagePriority priority,
                                   Response<CommandReference> clientCallback);

        /// <summary>
        /// Writes the control timeout.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns></returns>
        ResponseMessage<TimeSpan> WriteControlTimeout(TimeSpan data);

        /// <summary>
        /// Gets the type of the module.
        /// </summary>
        ResponseMessage<ushort> GetProductType();
    }

    /// <summary>
    /// Limits on writes. Clearing faults is controlled separately from other writes, so the four
    /// values cover every mix of allowing or blocking each.
    /// </summary>
    public enum ForceReadOnlyType
    {
        /// <summary>
        /// Every write is allowed, including clearing faults.
        /// </summary>
        AllowWrite,
        /// <summary>
        /// No writes are allowed, including clearing faults.
        /// </summary>
        NoWrites,
        /// <summary>
        /// Only clearing faults is allowed.
        /// </summary>
        AllowOnlyClearFaults,
        /// <summary>
        /// Every write except clearing faults is allowed.
        /// </summary>
        AllowWrite_ExceptClearFaults
    }

    /// <summary>
    /// These values are flags stored in a ushort, so new options should use the next free power of
    /// two.
    /// </summary>
    public enum CompatabilityOptions : ushort
    {
        /// <summary>
        /// No options, so full compatibility rules apply.
        /// </summary>
        None = 0,
        /// <summary>
        /// The host configuration is skipped when modules are compared.
        /// </summary>
        IgnoreHostConfig = 1,
        /// <summary>The module birthdates are compared as well.</summary>
        CheckBirthdate = 2
    }

    /// <summary>
    /// Reasons a port is locked. The numeric values are explicit, so they must not be renumbered.
    /// </summary>
    internal enum DpiPortLocked
    {
        /// <summary>
        /// The port is not locked.
        /// </summary>
        Unlocked = 0,
        /// <summary>
        /// The port has already been adjusted once.
        /// </summary>
        AdjustedOnce = 1,
        /// <summary>
        /// The port is held by the primary adjustment.
        /// </summary>
        PrimaryAdjustment = 2,
        /// <summary>
        /// The port is the host port.
        /// </summary>
        HostPort = 3,
        /// <summary>
        /// The port is physically blocked.
        /// </summary>
        PhysicallyBlocked = 4,
        /// <summary>
        /// The port is held by a host change.
        /// </summary>
        HostChange = 5
    }
}

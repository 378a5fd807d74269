using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using BRIROTO.BasicObjects;
using BRIROTO.Comm;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI.BasicParameters;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.Faults
{
    /// <summary>
    /// IDpiFault main interface object.
    /// </summary>
    /// <remarks>
    /// This interface supports IDpiModuleData interface & Operational modules.
    /// </remarks>
    [Guid("02FAE38C-5B12-4cad-9D10-C11045A23040")]
    public interface IDpiFaults : IDpiModuleData, IEventSource
    {
        /// <summary>
        /// Gets the faults.
        /// </summary>
        ReadOnlyDictionary<ushort, IDpiFault> Faults { get; }

        /// <summary>
        /// Gets the fault command value.
        /// </summary>
        IDpiFaultCommand FaultCommand { get; }

        /// <summary>
        /// Gets the fault trip instance value.
        /// </summary>
        IDpiFaultTripInstance FaultTripInstance { get; }

        /// <summary>
        /// Gets the fault data list value.
        /// </summary>
        ReadOnlyDictionary<ushort, DpiParameterDescriptor> FaultDataList { get; }

        /// <summary>
        /// Gets the number of recorded faults value.
        /// </summary>
        IDpiNumberOfRecordedFaults NumberOfRecordedFaults { get; }

        /// <summary>
        /// Gets the fault parameter reference value.
        /// </summary>
        IDpiFaultParameterReference FaultParameterReference { get; }

        /// <summary>
        /// Gets a value indicating whether [supports fault data list].
        /// </summary>
        /// <value><c>true</c> if [supports fault data list]; otherwise, <c>false</c>.</value>
        bool SupportsFaultDataList { get; }

        /// <summary>
        /// Gets a value indicating whether [supports only first instance].
        /// </summary>
        /// <value>
        /// <c>true</c> if [supports only first instance]; otherwise, <c>false</c>.
        /// </value>
        bool SupportsOnlyFirstInstance { get; }
    }

    /// <summary>
    /// Translator internalized operations.
    /// </summary>
    internal interface IDpiFaultsTranslator
    {
        /// <summary>
        /// Synchronous read of the Buffered Number Of Recorded Faults parameter.
        /// </summary>
        ResponseMessage<ushort> ReadNumberOfInstances(byte portNumber, bool virtualPort, MessagePriority priority);
        /// <summary>
        /// Asynchronous read of the Buffered Number Of Recorded Faults parameter.
        /// </summary>
        void ReadNumberOfInstances(byte portNumber, bool virtualPort, object userToken, MessagePriority priority, Response<ushort> clientCallback);

        /// <summary>
        /// Synchronous write action of fault clear.
        /// </summary>
        ResponseMessage<DpiFaultService> WriteFaultCommand(byte portNumber, bool virtualPort, DpiFaultService data, MessagePriority priority);
        /// <summary>
        /// Asynchronous write action of fault clear.
        /// </summary>
        void WriteFaultCommand(byte portNumber, bool virtualPort, DpiFaultService data, object userToken, MessagePriority priority, Response<DpiFaultService> clientCallback);

        /// <summary>
        /// Reads the fault trip instance
        /// </summary>
        /// <param name="portNumber">The port number of the device to communicate to.</param>
        /// <param name="virtualPort">if set to <c>true</c> [virtual port].</param>
        /// <param name="priority">The priority to send this comm with.</param>
        /// <returns>Instance number on success, null on failure</returns>
        ResponseMessage<ushort> ReadFaultTripInstance(byte portNumber, bool virtualPort, MessagePriority priority);

        /// <summary>
        /// Reads the fault trip instance
        /// </summary>
        /// <param name="portNumber">The port number of the device to communicate to.</param>
        /// <param name="virtualPort">if set to <c>true</c> [virtual port].</param>
        /// <param name="userToken">The user token to return in the callback.</param>
        /// <param name="priority">The priority to send this comm with.</param>
        /// <param name="clientCallback">The callback to be called when the comm is finished or cancelled.</param>
        void ReadFaultTripInstance(byte portNumber, bool virtualPort, object userToken, MessagePriority priority, Response<ushort> clientCallback);

        /// <summary>
        /// Read the Fault Data List Paramter
        /// </summary>
        /// <param name="portNumber">The port number.</param>
        /// <param name="virtualPort">if set to <c>true</c> [virtual port].</param>
        /// <param name="priority">The priority.</param>
        /// <returns>Dictionary of Parameters</returns>
        ResponseMessage<Dictionary<ushort, ushort>> ReadFaultDataList(byte portNumber, bool virtualPort, MessagePriority priority);

        /// <summary>
        /// Reads the fault data list.
        /// </summary>
        /// <param name="portNumber">The port number.</param>
        /// <param name="virtualPort">if set to <c>true</c> [virtual port].</param>
        /// <param name="userToken">The user token.</param>
        /// <param name="priority">The priority.</param>
        /// <param name="clientCallback">The client callback.</param>
        void ReadFaultDataList(byte portNumber, bool virtualPort, object userToken, MessagePriority priority, Response<Dictionary<ushort, ushort>> clientCallback);

        /// <summary>
        /// Synchronous read of the Number Of Recorded Faults parameter.
        /// </summary>
        ResponseMessage<ushort> ReadNumberOfRecordedFaults(byte portNumber, bool virtualPort, MessagePriority priority);
        /// <summary>
        /// Asynchronous read of the Number Of Recorded Faults parameter.
        /// </summary>
        void ReadNumberOfRecordedFaults(byte portNumber, bool virtualPort, object userToken, MessagePriority priority, Response<ushort> clientCallback);

        /// <summary>
        /// Synchronous read of the Fault Parameter Reference.
        /// </summary>
        ResponseMessage<ushort> ReadFaultParameterReference(byte portNumber, bool virtualPort, MessagePriority priority);
        /// <summary>
        /// Asynchronous read of the Fault Parameter Reference.
        /// </summary>
        void ReadFaultParameterReference(byte portNumber, bool virtualPort, object userToken, MessagePriority priority, Response<ushort> clientCallback);

        /// <summary>
        /// Synchronous read of the Fault Full Fault data at the given instance.
        /// </summary>
        ResponseMessage<DpiFaultReadFullAllInfo> ReadFullAllInfo(byte portNumber, bool virtualPort, ushort instance, bool isInternational, MessagePriority priority);
        /// <summary>
        /// Asynchronous read of the Fault Full Fault data at the given instance.
        /// </summary>
        void ReadFullAllInfo(byte portNumber, bool virtualPort, ushort instance, bool isInternational, object translatorToken, object userToken, MessagePriority priority, Response<DpiFaultReadFullAllInfo> clientCallback);

        /// <summary>
        /// Synchronous read of the International Fault Text from the given fault instance.
        /// </summary>
        ResponseMessage<string> ReadIntnlFaultText(byte portNumber, bool virtualPort, ushort instance, MessagePriority priority);
        /// <summary>
        /// Asynchronous read of the International Fault Text from the given fault instance.
        /// </summary>
        void ReadIntnlFaultText(byte portNumber, bool virtualPort, ushort instance, object userToken, MessagePriority priority, Response<string> clientCallback);
    }

    /// <summary>
    /// Interface for data stored in the fault trip instance value.
    /// </summary>
    /// <remarks>
    /// This value supports IThreadMarshal interface.
    /// </remarks>
    public interface IDpiFaultTripInstance : IReadableValue<ushort>, IGraphableInteger
    {
        /// <summary>
        /// Gets the owner.
        /// </summary>
        IDpiFaults Owner { get; }
    }

    /// <summary>
    /// Interface for data stored in the fault instance value.
    /// </summary>
    /// <remarks>
    /// This value supports IThreadMarshal interface.
    /// </remarks>
    public interface IDpiNumberOfRecordedFaults : IReadableValue<ushort>
    {
        /// <summary>
        /// Gets the owner.
        /// </summary>
        IDpiFaults Owner { get; }
    }
}

namespace BRIROTO.StdDrive.DPI.Node
{
    using System.Collections.Generic;
    using BRIROTO.BasicObjects;
    using BRIROTO.DataModel;

    /// <summary> Read access to the write enable state of the Dpi Drive </summary>
    public interface IDpiWriteEnabledValue : IReadableValue<DpiWriteEnable>, IChangingValue<DpiWriteEnable>, 
        IReadableValue, IChangingValue, IUpdateValue
    {
        /// <summary>
        /// The drive node this write enable state belongs to.
        /// </summary>
        IDpiNode Owner { get; }

        /// <summary> Go to a Read Only state </summary>
        /// <remarks>Last Resort uses, use only mandatory values</remarks>
        void ForceReadOnly(ForceReadOnlyType readOnlyType);
    }

    /// <summary>
    /// Upload the module completely (to multiplex the reads internal synchronously 
    /// with a callback at the end.
    /// </summary>
    public interface IDpiUploadNode : IReadableValue, IChangingValue, IUpdateValue
    {
        IDpiNode Owner { get; }

        /// <summary>
        /// Blocks until the whole node has been read; the overload taking a port list limits the
        /// upload to those ports.
        /// </summary>
        ResponseMessage SynchronousRead(LongTaskData taskData, DpiUploadOptions options, MessagePriority priority);
        ResponseMessage SynchronousRead(LongTaskData taskData, DpiUploadOptions options, MessagePriority priority, 
                                        IEnumerable<byte> ports);
    }

    internal interface IDpiToRearrange
    {
        /// <summary>If there are already peripheral uploaded (like saved before)
        /// compare with the peripherals for the "actual" node. Determine which
        /// modules are moved, at a different port, missing, different, ... </summary>
        ResponseMessage<Dictionary<int, SubElement>> GetToChange();
        /// <summary>Genereate the new port information from the given list of ports.</summary>
        List<DpiPortChange> ChangedPorts { get; }
        /// <summary>
        /// The new port layout keyed by port number, built from ChangedPorts.
        /// </summary>
        SortedList<int, DpiPortInfo> NewPortInfo { get; }
    }

    /// <summary> Status feedback value of a Dpi node </summary>
    public interface IDpiStatusFeedbackValue : IReadableValue, IChangingValue, IUpdateValue
    {
        IDpiNode Owner { get; }
    }

    /// <summary>
    /// How a value range is given: Any and None are the open and the empty case, Value is a single
    /// allowed value, and MinMax is a lower and upper bound.
    /// </summary>
    internal enum RangeType : int
    {
        Any = 0,
        None = 1,
        Value = 2,
        MinMax = 3,
    }
}

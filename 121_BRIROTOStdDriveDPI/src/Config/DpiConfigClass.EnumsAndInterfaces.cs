/*
 * Defines the config class model: flag enums for commands, upload options and descriptors, enums
 * for load and source types, and interfaces for a config class and its instances. The class owns
 * an instance count, a helper, a command value and a list of instances. Each instance exposes its
 * name, descriptor, error count, block count and a config load value. Every value interface points
 * back to its Owner.
 */
using System;
using System.Collections.Generic;
using BRIROTO.BasicObjects;
using BRIROTO.StdDrive.DPI.CommIo;
using BRIROTO.DataModel;

namespace BRIROTO.StdDrive.DPI.Config
{
    /// <summary>
    /// NOP is zero, the empty set of flags. HasFlag(NOP) is true for every value, so test for NOP
    /// by equality.
    /// </summary>
    [Flags]
    public enum DpiConfigCommands : byte
    {
        NOP = 0,
        DeleteAllStorage = 0x1
    }

    [Flags]
    public enum ConfigUploadOptions : UInt32
    {
        Default = 0x0,
        HeaderBlocksOnly = 0x1
    }

    /// <summary>
    /// These bits combine. For example, 0x22 is SupportsFastDownload together with
    /// SupportsConfigCommand, and Unsupported sits alone in the top bit of the UInt32.
    /// </summary>
    [Flags]
    public enum DpiConfigClassDescriptor : UInt32
    {
        None = 0,
        StopBeforeDownloading = 0x1,
        SupportsFastDownload = 0x2,
        CompliesWv2_02 = 0x4,
        OrderDependantBlocks = 0x8,
        SupportsEmbeddedCip = 0x10,
        SupportsConfigCommand = 0x20,
        /// <summary>Set until the device has given its descriptor.</summary>
        Unsupported = 0x80000000,
    }

    public enum DpiConfigFence : ushort
    {
        DeviceLogix = 0
    }

    [Flags]
    public enum DpiConfigInstanceDescriptor : UInt32
    {
        None = 0,
        StorageInstance = 0x1,
        /// <summary>A configuration instance (the next free bit, assigned here).</summary>
        Configuration = 0x2,
        /// <summary>Set until the device has given its descriptor.</summary>
        Unsupported = 0x80000000
    }

    /// <summary>
    /// None is an alias of Unknown, both 0. ToString may print either name, and a switch cannot
    /// have a case label for both.
    /// </summary>
    public enum DpiConfigLoadType
    {
        Unknown = 0,
        RealData = 1,
        VirtualData = 2,
        DualPort = 3,
        NodeLoad = 4,
        NodeAllInstances = 5,
        None = Unknown
    }

    /// <summary>
    /// StandardDrive shares the value 1 with RealData, so the two cannot be told apart once stored.
    /// </summary>
    public enum DpiConfigSourceType : byte
    {
        OriginalFormat = 0,
        RealData = 1,
        VirtualData = 2,
        NodeLoadData = 3,
        // The data was read from a standard (DSI) drive.
        StandardDrive = RealData
    }

    public interface IDpiCommandValue : IReadableValue<DpiConfigCommands>, IWritableValue<DpiConfigCommands>, IGraphableInteger
    {
        IDpiConfigClass Owner { get; }
        bool IsSupported { get; }
    }

    [System.Runtime.InteropServices.Guid("DAB390E8-43F1-4fc2-9118-40C7B66563E0")]
    public interface IDpiConfigClass : IDpiModuleData
    {
        DpiConfigClassDescriptor Descriptor { get; }
        bool IsSupported { get; }
		bool NoCopyCats { get; }

        DpiConfigBlockData OrderDependantBlocks { get; }
        DpiConfigParsedData OrderDependantData { get; }

        IDpiInstanceCountValue InstanceCount { get; }
        List<IDpiConfigInstance> Instances { get; }
        IDpiConfigHelper ConfigHelper { get; }
        IDpiCommandValue ConfigCommand { get; }
    }

    public interface IDpiConfigInstance
    {
        IDpiConfigClass Owner { get; }
        UInt16 Instance { get; }
        IDpiNameValue Name { get; }
        DpiConfigInstanceDescriptor Descriptor { get; }
        IDpiErrorCountValue ErrorCount { get; }
        IDpiConfigLoadValue ConfigLoad { get; }
        IDpiNumberBlocksValue NumberOfBlocks { get; }
    }

    /// <summary>
    /// Block data is read and written as DpiConfigBlockData. The blocking SynchronousRead and
    /// SynchronousWrite take a ProgressTask and a priority and return the response message
    /// directly.
    /// </summary>
    public interface IDpiConfigLoadValue : IReadableValue<DpiConfigBlockData>, IWritableValue<DpiConfigBlockData>, IConfigValue
    {
        IDpiConfigInstance Owner { get; }
        bool HeaderDataOnly { get; }

        ResponseMessage<KindredData<DpiConfigBlockData>> SynchronousRead(ProgressTask progressTask, MessagePriority priority);
        ResponseMessage<KindredData<DpiConfigBlockData>> SynchronousWrite(DpiConfigBlockData data, ProgressTask progressTask, MessagePriority priority);
    }

    /// <summary>
    /// A read-only UInt16 count that can also be graphed as an integer.
    /// </summary>
    public interface IDpiInstanceCountValue : IReadableValue<UInt16>, IGraphableInteger
    {
        IDpiConfigClass Owner { get; }
    }

    public interface IDpiNameValue : IReadableValue<String>
    {
        IDpiConfigInstance Owner { get; }
    }

    public interface IDpiErrorCountValue : IReadableValue<UInt16>, IGraphableInteger
    {
        IDpiConfigInstance Owner { get; }
    }

    public interface IDpiNumberBlocksValue : IReadableValue<UInt16>
    {
        IDpiConfigInstance Owner { get; }
    }
}

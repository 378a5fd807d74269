using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using BRIROTO.BasicObjects;
using BRIROTO.Comm;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI.Parameters;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.FileGroups
{
    /// <summary>
    /// File and group browsing for one module. Callers should check IsSupported before reading
    /// Files, and the Files list is keyed and sorted by file number.
    /// </summary>
    [Guid("71397785-A327-4E26-B900-E238DB0A9297")]
    public interface IDpiFileGroupClass : IDpiModuleData, IEventSource
    {
        /// <summary>
        /// True if command is supported, false otherwise.
        /// </summary>
        bool IsSupported { get; }

        /// <summary>
        /// Files.
        /// </summary>
        ReadOnlySortedList<ushort, IDpiFileInstance> Files { get; }
    }

    /// <summary>
    /// Members shared by a file and a group. Number is the key under which the item is held in its
    /// parent's sorted list.
    /// </summary>
    public interface IDpiFileGroupInstance
    {
        /// <summary>
        /// Name.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Number.
        /// </summary>
        ushort Number { get; }

        /// <summary>
        /// Descriptor.
        /// </summary>
        DpiFileGroupDescriptor Descriptor { get; }
    }

    /// <summary>
    /// Bit flags packed into one byte. The lowest three bits together hold an access level from 0
    /// to 7, and the upper bits are independent flags.
    /// </summary>
    [Flags]
    public enum DpiFileGroupDescriptor : byte
    {
        /// <summary>
        /// The access level is read by masking the three low bits. For example, Hidden plus level 5
        /// is 0x08 | 0x05 = 0x0D, and masking with 0x07 gives back 5.
        /// </summary>
        AccessLevelBit0 = 1 << 0,
        AccessLevelBit1 = 1 << 1,
        AccessLevelBit2 = 1 << 2,
        /// <summary>
        /// Bit 3 is the first bit outside the access level field, so the flags never overlap the
        /// level.
        /// </summary>
        Hidden = 1 << 3,
        Writable = 1 << 4,
        ApplicationGroup = 1 << 5,
        // Names the DSI model uses: a writable group; an application group, whose name can be erased or defaulted.
        ConfigurableGroup = Writable, Element1Editable = Writable, Erasable = ApplicationGroup, HasDefaultableName = ApplicationGroup,
        VisibleNonOp = ApplicationGroup, // the custom groups the DSI compare lists
        // Names the DSI parameter list reads, the next free bits: a group kept in RAM, one kept in flash.
        Ram = 1 << 6, Flash = 1 << 7
    }

    /// <summary>
    /// A file owns its groups, which are keyed and sorted by group number within that file.
    /// </summary>
    public interface IDpiFileInstance : IDpiFileGroupInstance
    {
        /// <summary>
        /// Groups.
        /// </summary>
        ReadOnlySortedList<ushort, IDpiGroupInstance> Groups { get; }
    }

    /// <summary>
    /// A group lists its elements by position in a sorted list whose values are ushort numbers. It
    /// also exposes the parameter objects for those elements.
    /// </summary>
    public interface IDpiGroupInstance : IDpiFileGroupInstance
    {
        /// <summary>
        /// Elements.
        /// </summary>
        ReadOnlySortedList<ushort, ushort> Elements { get; }

        /// <summary>
        /// Group parameters.
        /// </summary>
        List<IDpiParameterInstance> GroupParamters { get; }
    }

    /// <summary>
    /// The Intnl methods mirror the plain methods one for one and take the same arguments. The
    /// counts are bytes, so at most 255 files, groups or elements can be requested in one call.
    /// </summary>
    public interface IDpiFileGroupTranslator
    {
        /// <summary>
        /// Reads number of files.
        /// </summary>
        ResponseMessage<byte> ReadNumberOfFiles(byte portNumber, bool virtualPort);

        /// <summary>
        /// Reads files info.
        /// </summary>
        ResponseMessage<SortedList<ushort, DpiFileGroupInfo>> ReadFilesInfo(byte portNumber, bool virtualPort, byte numberOfFiles, bool getNames, bool getDefData, ProgressTask progressTask);

        /// <summary>
        /// Reads groups info.
        /// </summary>
        ResponseMessage<SortedList<ushort, DpiFileGroupInfo>> ReadGroupsInfo(byte portNumber, bool virtualPort, ushort fileNumber, byte numberOfGroups, bool getNames, bool getDefData, ProgressTask progressTask);

        /// <summary>
        /// Reads elements data.
        /// </summary>
        ResponseMessage<List<ushort>> ReadElementData(byte portNumber, bool virtualPort, ushort fileNumber, ushort groupNumber, byte numberOfElements, ProgressTask progressTask);

        /// <summary>
        /// Reads intnl number of files.
        /// </summary>
        ResponseMessage<byte> ReadIntnlNumberOfFiles(byte portNumber, bool virtualPort);

        /// <summary>
        /// Reads intnl files info.
        /// </summary>
        ResponseMessage<SortedList<ushort, DpiFileGroupInfo>> ReadIntnlFilesInfo(byte portNumber, bool virtualPort, byte numberOfFiles, bool getNames, bool getDefData, ProgressTask progressTask);

        /// <summary>
        /// Reads intnl groups info.
        /// </summary>
        ResponseMessage<SortedList<ushort, DpiFileGroupInfo>> ReadIntnlGroupsInfo(byte portNumber, bool virtualPort, ushort fileNumber, byte numberOfGroups, bool getNames, bool getDefData, ProgressTask progressTask);

        /// <summary>
        /// Reads intnl elements data.
        /// </summary>
        ResponseMessage<List<ushort>> ReadIntnlElementData(byte portNumber, bool virtualPort, ushort fileNumber, ushort groupNumber, byte numberOfElements, ProgressTask progressTask);
    }
}

using System;
using System.Reflection;
namespace BRIROTO.DataModel.UseFile
{
    #region Node Compatibility
    [FlagsAttribute] 
    public enum NodeCompatibility
    {
        Incompatible = 0,
        Node = 1,
        /// <summary>
        /// Module is 2, so Node | Module gives 3 for both.
        /// </summary>
        Module = (Node << 1),
        // Other name callers use: compatible as a node or as a module.
        Successful = Node | Module,
        // None is Incompatible; the names after it take the next free bits, assigned here.
        None = Incompatible,
        Unknown = 4, AvailableForAll = 8, AvailableForExactlyMatching = 0x10, Bare = 0x20,
        CompatibleExisting = 0x40, CompatibleNewNode = 0x80, NewType = 0x100, SameType = 0x200,
        // The next free bit, assigned here: export is possible.
        Export = 0x400,
        // Another name 099 reads.
        IncompatibleNode = Incompatible,
        NotCompatible = Incompatible, // the name 024 reads
        FullySupported = SameType // the name 118 reads: the file holds the same type
    }
    #endregion

}

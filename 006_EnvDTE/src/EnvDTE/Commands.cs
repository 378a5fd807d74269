/*
 * Enumerable COM command collection whose default Item member returns one command for an index
 * value.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections;
using System.Reflection;

namespace EnvDTE {
    [ComImport]
    [Guid("E6B96CAC-B8C7-40AE-B705-5C81878C4A9E")]
    [DefaultMember("Item")]
    [TypeIdentifier]
    public interface Commands : IEnumerable {
        /// <summary>
        /// When the caller omits ID, -1 is passed along with the index.
        /// </summary>
        [DispId(0)]
        [return: MarshalAs(UnmanagedType.Interface)]
        Command Item([In][MarshalAs(UnmanagedType.Struct)] object index, [In] int ID = -1);
    }
}

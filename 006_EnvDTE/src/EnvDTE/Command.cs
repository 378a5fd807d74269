/*
 * COM-imported command interface exposing only its name, the default member, read through dispatch
 * ID 0 as a BSTR string.
 */
using System;
using System.Runtime.InteropServices;
using System.Reflection;

namespace EnvDTE {
    [ComImport]
    [TypeIdentifier]
    [Guid("5FE10FB0-91A1-4E55-BAAA-ECCAE5CCEB94")]
    [DefaultMember("Name")]
    public interface Command {
        string Name { [DispId(0)] [return: MarshalAs(UnmanagedType.BStr)] get; }
    }
}

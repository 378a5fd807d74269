/*
 * COM interop declaration of an automation interface that extends _DTE with a method that looks up
 * an object by name.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;

namespace EnvDTE80
{
    [Guid("2EE1E9FA-0AFE-4348-A89F-ED9CB45C99CF"), TypeIdentifier, ComImport, DefaultMember("Name")]
    public interface DTE2 : EnvDTE._DTE
    {
        [DispId(211)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object GetObject([In, MarshalAs(UnmanagedType.BStr)] string Name);
    }
}

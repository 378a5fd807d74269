/*
 * Declares two entry points in the native PVcAppPacker.dll and wraps each in an instance method
 * that passes its arguments through unchanged and returns the native result as the success flag.
 * The library is loaded on the first call, so a missing DLL surfaces only then, as an exception.
 */
using System;
using System.Runtime.InteropServices;

namespace JALROTIX.CommonLibrary.Runtime.ApplicationManager
{
    public class AppPackerDll
    {
        /// <summary>
        /// Strings are marshalled as ANSI in the system code page. The one-byte return matches a
        /// C++ bool rather than a four-byte BOOL.
        /// </summary>
        [DllImport("PVcAppPacker.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool Unpackage(String filename, String srcFilePath, String unPackedAppFolder, bool bUDO);

        [DllImport("PVcAppPacker.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool Package(String fileName, String unPackedAppSrcLocation, String saveAsFullPathFilenameWithExt, bool bUDO);

        public bool AppUnPackage(String fileName, String srcFilePath, String unPackedAppFolder, bool bUDO)
        {
            bool bRet = false;
            bRet = Unpackage(fileName, srcFilePath, unPackedAppFolder, bUDO);
            
            return bRet;
        }

        public bool AppPackage(String fileName, String unPackedAppSrcLocation, String saveAsFullPathFilenameWithExt, bool bUDO)
        {
            bool bRet = false;
            bRet = Package(fileName, unPackedAppSrcLocation, saveAsFullPathFilenameWithExt, bUDO);

            return bRet;
        }
    }
}

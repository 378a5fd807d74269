namespace BRIROTO.DeviceLogix
{
    using System;
    using System.Runtime.InteropServices;
    using ElnoVan;

    /// <exclude>
    /// </exclude> 
    /// <summary>
    /// This interface allows the DLX plugin to save Ole persistent object state to IMfcStream.
    /// </summary>
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("0000010C-0000-0000-C000-000000000046")]
    internal interface IPersist
    {
        /// <summary>
        /// This call returns the GUID.
        /// </summary>
        /// <param name="pClassID">The P class ID.</param>
        /// <returns>HResult</returns>
        [PreserveSig]
        int GetClassID(out Guid pClassID);
    }
}

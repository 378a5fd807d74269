/*
 * Declares the COM IObjectSafety interface by its IID so AxDTBridge can implement it. PreserveSig
 * keeps both methods' HRESULT return values instead of turning them into exceptions.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
namespace TELVEVIO.PVC.PVcBridge
{
    [ComImport()]
    [Guid("CB5BDC81-93C1-11CF-8F20-00805F2CD064")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    interface IObjectSafety
    {
        [PreserveSig]
        int GetInterfaceSafetyOptions(
           ref Guid riid,
           out int pdwSupportedOptions,
           out int pdwEnabledOptions);

        [PreserveSig]
        int SetInterfaceSafetyOptions(
            ref Guid riid,
            int dwOptionSetMask,
            int dwEnabledOptions);
    }

}

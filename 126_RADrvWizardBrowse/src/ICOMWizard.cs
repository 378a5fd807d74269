/*
 * Declares the IUnknown-based COM interface a wizard object implements. Members are called through
 * the vtable in declaration order, so reordering them breaks compiled callers. PreserveSig makes
 * every method return its raw HRESULT as Int32 instead of throwing on failure.
 */
using System;
using System.Runtime.InteropServices;

namespace RADrvWizardBrowse
{

    #region ICOMWizard Interface

    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("60BA0D54-B8AF-11D3-9495-0060B0F8E92E")]

    public interface ICOMWizard
    { 
        [PreserveSig]
        Int32 LaunchWizard(out Int32 nWizardReturn, out bool bWizardCanLaunchAgain);

        /// <summary>
        /// The Initialize variants differ only in what they take: a port number, a schema instance
        /// number, or that plus a display schema instance number.
        /// </summary>
        [PreserveSig]
        Int32 Initialize_DT_1(Int32 nSchemaInstanceNumber, bool bDeviceIsReadOnly);
        [PreserveSig]
        Int32 Initialize_AOP_1(Int32 nSchemaInstanceNumber, bool bDeviceIsReadOnly);

        [PreserveSig]
        Int32 Initialize_DE_1(Int32 nPortNumber, bool bDeviceIsReadOnly);

        [PreserveSig]
        Int32 Initialize_DT_2(Int32 nSchemaInstanceNumber, Int32 nDisplaySchemaInstanceNumber, bool bDeviceIsReadOnly);
        [PreserveSig]
        Int32 Initialize_AOP_2(Int32 nSchemaInstanceNumber, Int32 nDisplaySchemaInstanceNumber, bool bDeviceIsReadOnly);

        [PreserveSig]
        Int32 SetWizardLCID(Int32 nLCID);

        [PreserveSig]
        Int32 LaunchWizardModeless(Int32 nParentHwnd);

        [PreserveSig]
        Int32 Dispose();

    } // interface

    #endregion

} // namespace

/*
 * Flags for loading device XML that can be combined. For example, 0x3 is ForcePiecemeal with
 * ExcludeResetToDefault.
 */
using System;

namespace BRIROTO.StdDrive.DPI.DeviceInfo
{
    [Flags]
    public enum DpiXmlLoadOptions : UInt32
    {
        None            = 0x00,
        ForcePiecemeal  = 0x01,
        ExcludeResetToDefault = 0x2,
        ResetInIndividualMessage = 0x4,
        DlxInIndividualMessages_DlxModule = 0x8,
    }
}

/*
 * Flags with one bit each in bits 0–4, so command/reference plus datalink B is 5.
 */
using System;

namespace BRIROTO.StdDrive.DPI.CommIo
{
    [Flags]
    public enum DpiTorrozaIoEnable
    {
        CmdRefStsFdbk = 1 << 0,
        DatalinkA = 1 << 1,
        DatalinkB = 1 << 2,
        DatalinkC = 1 << 3,
        DatalinkD = 1 << 4
    }
}

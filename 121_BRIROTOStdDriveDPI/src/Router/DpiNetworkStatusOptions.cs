/*
 * Network status flags packed into one byte that combine by OR, so 0x03 is ModuleOK with
 * NetworkActive; a status of 0 matches no named member.
 */
using System;

namespace BRIROTO.StdDrive.DPI.Router
{
    [FlagsAttribute]
    public enum DpiNetworkStatusOptions : byte
    {
        ModuleOK                        = 0x01,
        NetworkActive                   = 0x02,
        NetworkConnectionsEstablished   = 0x04,
        ControlIOInUse                  = 0x08,
        NetworkIdleMode                 = 0x10,
        NetworkError                    = 0x20
    }
}

/*
 * Byte-sized network kinds numbered 0 to 3, with Unknown as the default 0.
 */
namespace BRIROTO.StdDrive.DSI.Router
{
    public enum NetworkType : byte
    {
        Unknown = 0,
        EthernetIP = 1,
        DeviceNet = 2,
        ControlNet = 3
    }
}

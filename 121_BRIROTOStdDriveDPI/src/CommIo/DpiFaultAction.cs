/*
 * Fault action codes 0–4: fault, stop, zero data, hold last, send fault config.
 */
namespace BRIROTO.StdDrive.DPI.CommIo
{
    public enum DpiFaultAction
    {
        Fault = 0,
        Stop = 1,
        ZeroData = 2,
        HoldLast = 3,
        SendFaultConfig = 4
    }
}

namespace BRIROTO.StdDrive.DPI.CommIo
{
    /// <summary>
    /// Width of each datalink value, 0 for 16 bits and 1 for 32.
    /// </summary>
    public enum DpiTorrozaIoSize
    {
        _16_Bit = 0,
        _32_Bit = 1,
        // The 16-bit size under the name callers compare with (a UINT datalink).
        _8_Bit = _16_Bit
    }
}

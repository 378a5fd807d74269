namespace BRIROTO.DeviceLogix
{
    /// <summary>
    /// Indicates the type of compare to execute.
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public enum CompareType
    {
        /// <summary>
        /// Compares two DLX HL program streams.
        /// </summary>
        CompareTwoStreams = 0,

        /// <summary>
        /// Compares an online device's DLX HL program with an HL program stream.
        /// </summary>
        CompareOnlineDeviceWithStream = 1
    }
}

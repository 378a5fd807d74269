namespace BRIROTO.DeviceLogix
{
    /// <summary>
    /// This is the enumeration for the different types of download the Device Logix plugin can perform.
    /// </summary>
    public enum DownloadType
    {
        /// <summary>
        /// This represents a network download outside the editor.
        /// </summary>
        NetworkDownloadOutsideEditor = 0, 

        /// <summary>
        /// This represents a direct device download outside the editor.
        /// </summary>
        DeviceDownloadOutsideEditor = 1
    }
}

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata.RemoteLCD
{
    /// <summary>Defaults and sizes of the remote LCD's configuration and boot message files.</summary>
    public static class RemoteLCD_PPICD_Constants
    {
        /// <summary>Seconds the backlight stays on, within the backlight limits of PPICDConstants.</summary>
        public const ushort RemoteLCD_BacklightTime_Default = 30;

        /// <summary>Contrast in percent.</summary>
        public const ushort RemoteLCD_Contrast_Default = 50;

        /// <summary>No boot message time: the message is not shown.</summary>
        public const ushort RemoteLCD_BootMessageTimeDefault = 0;

        /// <summary>The boot message in UTF-16 words: the 520-byte file less its four header words.</summary>
        public const int RemoteLCD_BootMessageSizeInWords = 256;
    }
}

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

        // The limits the remote LCD page checks. No file gives them: the backlight uses the limits of PPICDConstants,
        // the contrast is a percentage, the boot message time a count of seconds in one byte, and a boot message
        // holds the characters of its words, fewer for larger fonts.
        public const ushort RemoteLCD_BacklightTime_Min = 10;
        public const ushort RemoteLCD_BacklightTime_Max = 120;
        public const ushort RemoteLCD_Contrast_Min = 0;
        public const ushort RemoteLCD_Contrast_Max = 100;
        public const ushort RemoteLCD_BootMessageTimeMin = 1;
        public const ushort RemoteLCD_BootMessageTimeMax = 255;
        public const int RemoteLCD_BOOTMSG_MAXCHARS_SMALL = RemoteLCD_BootMessageSizeInWords;
        public const int RemoteLCD_BOOTMSG_MAXCHARS_DEFAULT = RemoteLCD_BootMessageSizeInWords / 2;
        public const int RemoteLCD_BOOTMSG_MAXCHARS_LARGE = RemoteLCD_BootMessageSizeInWords / 4;
        public const int RemoteLCD_BOOTMSG_MAXCHARS_EXTRALARGE = RemoteLCD_BootMessageSizeInWords / 8;
    }
}

namespace SELDALOR.Shell.CmdPackage
{
    /// <summary>
    /// Command IDs within the command sets; each value must equal the ID in the command table for
    /// its command.
    /// </summary>
    public static class PkgCmdIDList
    {
        // File menu commands
        public const uint cmdidFileNewCmd = 0x100;
        public const uint cmdidFileOpenCmd = 0x101;
        public const uint cmdidFileCloseCmd = 0x102;
        public const uint cmdidFileSaveCmd = 0x103;
        public const uint cmdidFileRecentProjectsCmd = 0x105;

        /// <summary>
        /// Recent-project entries take consecutive IDs from this base, so other commands must stay
        /// clear of the range just above it.
        /// </summary>
        public const uint cmdidMRUList = 0x500; /* base for MRU:s */
        public const uint cmdidToolbarNewCmd = 0x106;
        public const uint cmdidToolbarOpenCmd = 0x107;
        public const uint cmdidToolbarSaveCmd = 0x108;

        public const uint cmdidReleaseNotes = 0x109;

        public const uint cmdidAcceleratorToolkits = 0x110;
        public const uint cmdidSampleCodeWeb = 0x111;
        public const uint cmdidSampleProjectCmd = 0x112;
        /// <summary>
        /// 0x113 is skipped, so it is free only if no command table uses it.
        /// </summary>
        public const uint cmdidSampleCodeLocal = 0x114;
        
        public const uint cmdidSdCardUtility = 0x115;

         // Tools menu commands
        public const uint              cmdidKnowledgebase                = 0x200;
            public const uint              cmdidUserForum                    = 0x201;
            public const uint              cmdidDownloadCenter               = 0x202;

        // Submit question menu commands
        public const uint							cmdidQuestionCCW									= 0x300;
        public const uint							cmdidQuestionM800									= 0x301;
        public const uint							cmdidQuestionPVC									= 0x302;
        public const uint							cmdidQuestionLowDrives									= 0x303;
        public const uint                cmdidQuestionMedDrives                  = 0x304;

        /// <summary>
        /// Listed with the question commands but used in its own command set, the DeviceNet
        /// commissioning GUID.
        /// </summary>
        public const uint cmdidDeviceNetNodeCommissioning = 0x305;



    };
}

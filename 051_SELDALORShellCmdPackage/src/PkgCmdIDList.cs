/*
 * Defines numeric command IDs as uint constants. Each ID is meant to be paired with a command-set
 * Guid from GuidList to identify one menu or toolbar command. The values are grouped by range:
 * 0x100 to 0x115 for file, toolbar, sample and utility commands, 0x200 to 0x202 for support links,
 * and 0x300 to 0x305 for question and node commissioning commands.
 */
namespace SELDALOR.Shell.CmdPackage
{
    public static class PkgCmdIDList
    {
        // File menu commands
        public const uint cmdCCW_FileNewCCWProject = 0x100;
        /// <summary>
        /// IDs must stay unique within the command set they are paired with; 0x104 and 0x113 are
        /// unused.
        /// </summary>
        public const uint cmdCCW_FileOpenCCWProject = 0x101;
        public const uint cmdCCW_FileCloseCCWProject = 0x102;
        public const uint cmdCCW_FileSaveCCWProject = 0x103;
        public const uint cmdidFileRecentProjectsCmd = 0x105;

        /// <summary>
        /// At 0x500 it lies above every other value here, which run from 0x100 to 0x305.
        /// </summary>
        public const uint cmdidMRUList = 0x500; /* base for MRU:s */
        public const uint cmdCCW_StandardToolbarFileNewCCWProject = 0x106;
        public const uint cmdCCW_StandardToolbarFileOpenCCWProject = 0x107;
        public const uint cmdCCW_StandardToolbarFileSaveCCWProject = 0x108;

        public const uint cmdCCW_ReleaseNotes = 0x109;

        public const uint cmdToolkitSampleAccessToolkit = 0x110;
        public const uint cmdSampleCodeSampleCode = 0x111;
        public const uint cmdRecentProject = 0x112;
        public const uint cmdLocalSampleCode = 0x114;
        
        public const uint cmdSdCardUtility = 0x115;

         // Tools menu commands
        public const uint              cmdSupportandCommunityKnowledgebase                = 0x200;
            public const uint              cmdSupportandCommunityUserForums                    = 0x201;
            public const uint              cmdSupportandCommunityDownloadCenter               = 0x202;

        // Submit question menu commands
        public const uint							cmdAskQuestion_CCW									= 0x300;
        public const uint							cmdAskQuestion_M800									= 0x301;
        public const uint							cmdAskQuestion_PVC									= 0x302;
        public const uint							cmdAskQuestion_LowVDrives									= 0x303;
        public const uint                cmdAskQuestion_MedVDrives                  = 0x304;

        /// <summary>
        /// Follows the question IDs at 0x305, although the comment above groups only those.
        /// </summary>
        public const uint cmdNodeCommissioning = 0x305;



    };
}

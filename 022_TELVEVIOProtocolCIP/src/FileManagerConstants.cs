using System;

namespace TELVEVIO.Protocol.CIP
{
    /// <summary>
    /// Class that implement constants for File_Manager module.
    /// </summary>
    public static class FileManagerConstants
    {
        /// <summary>
        /// Class of the file manager object (the CIP File Object class)
        /// </summary>
        public const uint FileManagerClass = 0x37;

        /// <summary>
        /// Passed in the attribute place of SendMessage: no attribute (ushort.MaxValue), so the path
        /// is the class and instance 1 only.
        /// </summary>
        public const uint FileManagerInstance = 0xFFFF;

        #region IXXX_CONSTANTS
        /// <summary>
        /// File transfer chunk sizes
        /// </summary>
        public const ushort FILE_TRANSFER_CHUNK_SIZE = 300;

        /// <summary>
        /// Restore option general
        /// </summary>
        public const ushort RestoreOption_General = 0xFC00;

        /// <summary>
        /// Trigger Always
        /// </summary>
        public const ushort RestoreOption_Trigger_Always = 0x0002;


        /// <summary>
        /// Restore option. Automatic.
        /// </summary>
        public const ushort RestoreOption_Automatic = 0x0004;

        /// <summary>
        /// Restore option. User Trigger.
        /// </summary>
        public const ushort RestoreOption_UserTrigger = 0x0000;

        /// <summary>
        /// Restore option. Program Mode.
        /// </summary>
        public const ushort RestoreOption_ProgramMode = 0x0008;

        /// <summary>
        /// Restore option. Run. (Not program)
        /// </summary>
        public const ushort RestoreOption_RunMode = 0x0000;

        /// <summary>
        /// Restore option. Enable Supervector.
        /// </summary>
        public const ushort RestoreOption_EnableSupervisor = 0x0000;

        /// <summary>
        /// Restore option. Disable Supervector.
        /// </summary>
        public const ushort RestoreOption_DisableSupervisor = 0x0100;

        /// <summary>
        /// Restore option. Yes to Ethernet.
        /// </summary>
        public const ushort RestoreOption_YesEthernet = 0x0000;

        /// <summary>
        /// Restore option. No to Ethernet.
        /// </summary>
        public const ushort RestoreOption_NoEthernet = 0x0200;


        /// <summary>
        /// Create a new file only -- if the file already exists, the command fails
        /// </summary>
        public const uint FileCreateOption_New = 1;

        /// <summary>
        /// Always create file
        /// </summary>
        public const uint FileCreateOption_AlwaysCreate = 2;

        /// <summary>
        /// Open an existing file only -- if the file does not exist, the command fails
        /// </summary>
        public const uint FileCreateOption_OpenExisting = 3;


        /// <summary>
        /// Open the file if it exists otherwise create a new file
        /// </summary>
        public const uint FileCreateOption_AlwaysOpen = 4;


        /// <summary>
        /// Truncate an existing file
        /// </summary>
        public const uint FileCreateOption_TruncateExisting = 5;


        /// <summary>
        /// File access flags
        /// </summary>
        public const uint FileAccess_ReadOnly = 0x80000000;
        public const uint FileAccess_WriteOnly = 0x40000000;
        public const uint FileAccess_ReadWrite = 0xC0000000;
        public const uint FileAccess_QueryOnly = 0x00000000;

        /// <summary>
        /// File share mode flags
        /// </summary>
        public const uint FileShareMode_None = 0;
        public const uint FileShareMode_ReadOnly = 1;
        public const uint FileShareMode_WriteOnly = 2;

        /// <summary>
        /// File flags attributes
        /// </summary>
        public const uint FileFlagAttribute_ReadOnly = 0x00000001;
        public const uint FileFlagAttribute_Hidden = 0x00000002;
        public const uint FileFlagAttribute_System = 0x00000004;
        public const uint FileFlagAttribute_Directory = 0x00000010;
        public const uint FileFlagAttribute_Archive = 0x00000020;
        public const uint FileFlagAttribute_Normal = 0x00000080;

        /// <summary>
        /// File compression flags
        /// </summary>
        public const uint FileCompression_No = 0x00000000;
        public const uint FileCompression_Yes = 0x00000001;

        /// <summary>
        /// File move flags
        /// </summary>
        public const uint FileMove_FromBeginning = 0x00000000;
        public const uint FileMove_FromCurrent = 0x00000001;
        public const uint FileMove_FromEnd = 0x00000002;

        /// <summary>
        /// File security flags
        /// </summary>
        public const uint FileSecurity_None = 0x00000000;

        #endregion

        #region SYSTEM_PATH


        /// <summary>
        /// Controler DataLog File Name
        /// </summary>
        public const String DATALOG = "DATALOG";


        /// <summary>
        /// Controller Recipe File Name
        /// </summary>
        public const String RECIPE = "RECIPE";

        /// <summary>
        /// Text file with extension txt
        /// </summary>
        public const String TXT_EXTENSION = "*.txt";
        #endregion SYSTEM_PATH

        /// <summary>
        /// General Error
        /// </summary>
        public const uint Error_General = 0xFF;

        /// <summary>
        /// File access denied. File in use
        /// </summary>
        public const uint Error_FileAccessDenied = 15;

        /// <summary>
        /// Internal Module Code not finished
        /// Wizard not called or not finished.
        /// </summary>
        public const uint Error_Service_Not_Finished = 0x1F8001;

        /// <summary>
        /// This can happen when the user call the command
        /// FileCreate with a file name that already exist.
        /// This function auto handle this duplicate case.
        /// </summary>
        public const uint Error_Duplicate_Create = 0x1F8002;

        /// <summary>
        /// This happen with some busy module or maybe a network delay
        /// not expected
        /// This function auto handle this duplicate case.
        /// </summary>
        public const uint Error_Duplicate_Find = 0x1F8003;

        /// <summary>
        /// Find is going on in another explorer or some other tools.
        /// Mount function auto handle the Find in progress.
        /// </summary>
        public const uint Error_Find_GoingOn = 0x1F8004;

        /// <summary>
        /// This implementation auto handle this error
        /// correcting the session number.
        /// Since we insist in the default value for a lot
        /// of modules the the session number need be standard
        /// and the implementation control that by default.
        /// </summary>
        public const uint Error_Duplicate_Session = 0x1F8005;
     

        #region PRIVATE_VALUES

        /// <summary>
        /// Pot class used for find_first and find_next
        /// </summary>
        public static uint pot = 0;

        /// <summary>
        /// Session id number
        /// </summary>
        public static uint sessionID = 1;


        /// <summary>
        /// Directory Service Path.
        /// </summary>
        public static string DirectoryServicePath = String.Empty;


        #endregion PRIVATE_VALUES

    }


}

namespace TELVEVIO.Protocol.CIP
{
    /// <summary>
    /// Service codes of the controller's file manager object, sent by FileManager through
    /// ICIPTransport.SendMessage. The CIP File Object (class 0x37) of the CIP specification defines
    /// only Initiate Upload/Download/Partial Read/Partial Write (0x4B-0x4E), Upload Transfer (0x4F),
    /// Download Transfer (0x50) and Clear File (0x51), none of which carries the requests below
    /// (sessions, handles, file pointer, find, directories). These services take the object-specific
    /// range 0x4B-0x63 that the specification leaves to each object, one code each, in this order.
    /// </summary>
    public static class CIPServices
    {
        public const uint FileMount = 0x4B;
        public const uint FileUnMount = 0x4C;
        public const uint FileCreate = 0x4D;
        public const uint FileClose = 0x4E;
        public const uint FileRead = 0x4F;
        public const uint FileWrite = 0x50;
        public const uint FileSetFilePointer = 0x51;
        public const uint FileDelete = 0x52;
        public const uint FileRename = 0x53;
        public const uint FileDirectoryCreate = 0x54;
        public const uint FileDirectoryChange = 0x55;
        public const uint FileDirectoryEntry = 0x56;
        public const uint FileFindFirst = 0x57;
        public const uint FileFindNext = 0x58;
        public const uint FileFindClose = 0x59;
        public const uint GetGeneralFileInfo = 0x5A;
        public const uint GetFileInfo = 0x5B;
        public const uint FileSave = 0x5C;
        public const uint FileRestore = 0x5D;
        public const uint GetSafetyFileInfo = 0x5E;
    }
}

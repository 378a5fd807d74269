namespace JALROTIX.PVcFileTransferLibrary.Enumerations
{
    using System.ComponentModel;

    /// <summary>HTTP methods of the terminal requests; the description is the method's name.</summary>
    public enum EnumHttpMethod
    {
        [Description("GET")]
        GET,
        [Description("POST")]
        POST
    }

    /// <summary>
    /// Commands of the terminal's NXS interface; the description is the query text the request
    /// URL and data carry (the session key is appended as "&amp;key=").
    /// </summary>
    public enum EnumHttpData
    {
        [Description("Cmd=RequestSessionKey")]
        CMD_REQUEST_SESSIONKEY,
        [Description("Cmd=EndSession")]
        CMD_END_SESSION,
        [Description("Cmd=Enum")]
        CMD_ENUM,
        [Description("Cmd=GetProperty")]
        CMD_GETPROPERTY,
        [Description("Cmd=GetPropertyBlock")]
        CMD_GETPROPERTYBLOCK,
        [Description("Cmd=SetProperty")]
        CMD_SETPROPERTY,
        [Description("Cmd=InitVfs")]
        CMD_INIT_VFS
    }

    /// <summary>
    /// Request bodies (JSON arrays): property names, then values. The download of an application
    /// is the body PARAM_DOWNLOAD_APP_FROM_PC_TO_DEVICE + file name + PARAM_DOWNLOAD_APP_FROM_PC_TO_DEVICE_2.
    /// </summary>
    public enum EnumHttpParam
    {
        [Description("[null]")]
        PARAM_SINGLE_NULL,
        [Description("[null, null]")]
        PARAM_DOUBLE_NULL,
        [Description("[[\"VfsInitialized\"]]")]
        PARAM_VFS_INITIALIZED,
        [Description("[[\"Status\"],[0]]")]
        PARAM_STOP_LOADED_APPLICATION,
        [Description("[[\"DownloadFile\"],[\"")]
        PARAM_DOWNLOAD_APP_FROM_PC_TO_DEVICE,
        [Description("\"]]")]
        PARAM_DOWNLOAD_APP_FROM_PC_TO_DEVICE_2
    }

    /// <summary>Numbers the web request compares with: the first index, and the status of the loaded application.</summary>
    public static class NumericalDefinitions
    {
        public const int ZeroIndex = 0;
        public const int One = 1;
    }
}

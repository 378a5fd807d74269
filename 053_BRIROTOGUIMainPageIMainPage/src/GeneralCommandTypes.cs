namespace BRIROTO.GUI.MainPage.IMainPage
{
    /// <summary>
    /// The device page is supposed to perform these commands.
    /// </summary>
    public enum GeneralCommandTypes
    {
        /// <summary>
        /// General page commands the host forwards through ExecuteCommand and checks with
        /// QueryCommand.
        /// </summary>
        Connect,
        Disconnect,
        Upload,
        Download,
        Import,
        Export,
        Print,
        SaveDevice,
        SaveDeviceAs,
        CompareToDevice,
        CompareToFile,
        // Other names the device pages use for the same import and export commands.
        ImportFile = Import,
        ExportFile = Export,
        // The drive device manager's (159) names for the same commands.
        GENERAL_CMD_ON_LINE_COMMISION = Connect,
        GENERAL_CMD_OFF_LINE = Disconnect,
        GENERAL_CMD_UPLOAD = Upload,
        GENERAL_CMD_DOWNLOAD = Download,
        GENERAL_CMD_IMPORT = Import,
        GENERAL_CMD_EXPORT = Export,
        GENERAL_CMD_PRINT = Print,
    }
}

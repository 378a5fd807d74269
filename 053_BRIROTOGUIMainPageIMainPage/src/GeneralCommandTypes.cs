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
    }
}

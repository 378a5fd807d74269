namespace SELDALOR.CatalogPackage {
    /// <summary>
    /// PkgCmdIDList class encapsulates and exposes symbolic names for the command and
    /// menu IDs used in various client-side scripting element invocations.
    /// </summary>
    public static class PkgCmdIDList {
        // Command ID for the tool box.
        public const uint CmdIdDeviceToolbox = 0x101;
    }
}

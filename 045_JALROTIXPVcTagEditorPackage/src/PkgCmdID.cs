namespace JALROTIX.PVcTagEditorPackage
{
    /// <summary>
    /// The single event that SubscribePVcTagEditorEvent can currently take.
    /// </summary>
    public enum PVcTagEditorEventType
    {
        PVcTagAddressDoubleClicked,
        // The project organizer subscribes under this name; it is the same event.
        AddressDoubleClicked = PVcTagAddressDoubleClicked
    }

    static class PkgCmdIDList
    {
        /// <summary>
        /// Has to match the command id declared for the tool window command in the package's
        /// command table.
        /// </summary>
        public const uint cmdidTagEditorTool = 257U;
    }
}

namespace BRIROTO.StdDrive.DPI
{
    /// <summary>
    /// Scope of an upload. The three Single values work on one drive or port, unlike NodeLoad.
    /// </summary>
    public enum TypeOfUpload
    {
        /// <summary>
        /// Parameters in the Node Load File.
        /// </summary>
        NodeLoad,
        /// <summary>
        /// All parameters in the Drive/Port.
        /// </summary>
        SingleAllParameters,
        /// <summary>
        /// Only those parameters marked [Y] in the last column.
        /// </summary>
        SingleSelectedParameters,
        /// <summary>
        /// Only those links required to rebuild the Logix image.
        /// </summary>
        SingleLinksOnly,
        // The upload types of a .csf file: the next free values, assigned here.
        BackwardsCompatible,
        DpiCompatible,
        SCIDCompatibleDeprecated,
        CurrentDevice
    }
}

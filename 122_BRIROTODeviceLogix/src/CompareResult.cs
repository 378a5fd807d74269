namespace BRIROTO.DeviceLogix
{
    /// <summary>
    /// Struture containing the results of a DLX compare.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public struct CompareResult
    {
        /// <summary>
        /// The logic compare result.
        /// </summary>
        public int isLogicSame;

        /// <summary>
        /// The value compare result. This may be set even if the <see cref="isLogicSame"/> equals false.
        /// </summary>
        public int isValueSame;

        /// <summary>
        /// The display format compare result. This may be set even if the <see cref="isLogicSame"/> equals false.
        /// </summary>
        public int isScreenFormatSame;
    }
}

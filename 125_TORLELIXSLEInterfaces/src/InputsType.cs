namespace TORLELIX.SLE.Interfaces
{
    /// <summary>
    /// Represents safety function block supported input lines types.
    /// </summary>
    public enum InputsType
    {
        /// <summary>
        /// No input terminals.
        /// </summary>
        None,

        /// <summary>
        /// Only one input NC.
        /// </summary>
        OneNC,

        /// <summary>
        /// Only one input OSSD.
        /// </summary>
        OneOSSD,

        /// <summary>
        /// Both input NC and NO.
        /// </summary>
        OneNCNO,

        /// <summary>
        /// Only two inputs NC.
        /// </summary>
        TwoNC,

        /// <summary>
        /// Only two inputs OSSD.
        /// </summary>
        TwoOSSD,

        /// <summary>
        /// Only two inputs NO.
        /// </summary>
        TwoNO,

        /// <summary>
        /// Both two inputs NC and NO.
        /// </summary>
        TwoNCNO,

        /// <summary>
        /// Only three inputs NC.
        /// </summary>
        ThreeNC,

        /// <summary>
        /// Only three inputs OSSD.
        /// </summary>
        ThreeOSSD,

        /// <summary>
        /// Added last so the values of the earlier members stay unchanged.
        /// </summary>
        OneNO,

        // Names of the muting override inputs: one input or a pair.
        OneInput = OneNC,
        SingleInput = OneNC,
        MomentarySingleDC = OneNC,
        DoubleInput = TwoNC,
        PairedDC = TwoNC
    }
}

namespace TORLELIX.SLE.Interfaces
{
    public static class EditorStyleConsts
    {
        /// <summary>
        /// This Color is used for OSSD outputs and Test Sources.
        /// </summary>
        public const string GreenColor = "#4ED762";

        /// <summary>
        /// This Color is used to represent Static Outputs.
        /// </summary>
        public const string BlueColor = "#007DFF";

        /// <summary>
        /// Colors are named colors or hex RGB strings.
        /// </summary>
        public const string WhiteColor = "White";

        public const string BlackColor = "Black";

        public const string RedColor = "#FF3C32";

        public const string TransparentColor = "Transparent";

        public const string WhiteGrayColor = "#E3E3E3";

        public const string LightGrayColor = "#D2D2D2";

        public const string MediumGrayColor = "#C3C3C3";

        public const string DarkGrayColor = "#787878";

        public const string LightBlueColor = "#8EB4E3";

        public const string DarkBlueColor = "#3174C5";

        public const string FontFamilyName = "Segoe UI";

        /// <summary>
        /// Pin label font size, used with FontFamilyName.
        /// </summary>
        public const int PinLabelFontSize = 10;
    }
}

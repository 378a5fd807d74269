namespace BRIROTO.GUI.Correlation.MelvizaCorrelation
{
    using System;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Interop;
    using System.Windows.Media;
    using BRIROTO.BasicObjects;
    using BRIROTO.GUI.IBaseUserControl;
    using ElnoVan;

    /// <summary>
    /// Create SelectWindowData object to pass it to the window for initialization.
    /// </summary>
    public class SelectWindowData
    {
        /// <summary>
        /// A null entry hides that choice's button; it cannot be shown later because Initialize
        /// only runs once per window.
        /// </summary>
        public SelectWindowButtonData EntireNodeButtonData { get; set; }
        public SelectWindowButtonData CurrentModuleButtonData { get; set; }
        /// <summary>
        /// Optional; when null the Change button is disabled. The returned ResponseData replaces
        /// the shown path and button enablement only when ResultInfo reports success.
        /// </summary>
        public Func<System.Windows.Interop.IWin32Window, ResponseMessage<ChangePathData>> ChangeButtonCallback { get; set; }
        public IUDCHost AppHost { get; set; }
        public string HelpTopic { get; set; }
        public UserControl AdvancedOptions { get; set; }
        public string InstructionText { get; set; }
        /// <summary>
        /// Required; Initialize reads it without a null check.
        /// </summary>
        public ChangePathData PathData { get; set; }
        public string Title { get; set; }
    }

    /// <summary>
    /// Converter for SelectWindow used to determine the data format for destination.
    /// </summary>
    [ValueConversion(typeof(bool), typeof(PixelFormat))]
    [System.ComponentModel.Browsable(false)]
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public class DestinationFormatConverter : IValueConverter
    {
        #region Public Methods

        /// <summary>
        /// Non-bool input falls back to the colour format, the same as true.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (!(value is bool))
            {
                return PixelFormats.Rgb24;
            }

            bool isCurrentLayer = (bool)value;
            if (isCurrentLayer == true)
            {
                // for current layer use 24bit color
                return PixelFormats.Rgb24;
            }

            // All others use 32bit floating point grayscale
            return PixelFormats.Gray32Float;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }

    /// <summary>
    /// SelectWindowButton data.
    /// </summary>
    public class SelectWindowButtonData
    {
        public System.Windows.Media.ImageSource Image { get; private set; }
        public string LabelText { get; private set; }

        /// <summary>
        /// The image is required because the window casts it to BitmapSource and builds a mask from
        /// it; a null label only leaves the caption empty.
        /// </summary>
        public SelectWindowButtonData(System.Windows.Media.ImageSource image, string labelText)
        {
            if (image.IsNull())
            {
                throw new ArgumentNullException("image");
            }

            this.Image = image;
            this.LabelText = labelText;
        }
    }

    /// <summary>
    /// ChangePathData object returned by the "change button callback" needs to be constructed according to this class specification.
    /// </summary>
    public class ChangePathData
    {
        /// <summary>
        /// Read on every update, so a callback response must set both flags, since false disables
        /// the matching button.
        /// </summary>
        public bool EntireNodeButtonEnable { get; set; }
        public bool CurrentModuleButtonEnable { get; set; }
        public string PathText { get; set; }
    }

    /// <summary>
    /// Used as the choice made in SelectWindow.
    /// </summary>
    public enum SelectChoice
    {
        /// <summary>
        /// Zero is the default, so an unset choice reads as Cancel.
        /// </summary>
        Cancel = 0,
        EntireNode,
        CurrentModule,
        Advanced1,
        Advanced2,
        // Other names 099 reads (its comment: Change is the entire node, Current the current module).
        Change = EntireNode,
        Current = CurrentModule,
    }
}

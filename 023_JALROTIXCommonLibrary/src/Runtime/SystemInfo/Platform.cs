using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using JALROTIX.PVcCommonLibrary.Designtime.Enumerations;

namespace JALROTIX.CommonLibrary.Runtime.SystemInfo
{
    /// <summary>
    /// Platform name struct to contain the names for PVC Portrait/Landscape and Display Name
    /// </summary>
    public struct PLATFORMNAME
    {
        private string _platformDisplayName;
        private string _platformNamePortrait;
        private string _platformNameLandscape;

        /// <summary>
        /// Gets or sets the platform display name.
        /// </summary>
        /// <value>The platform display name.</value>
        public string PlatformDisplayName
        {
            get { return _platformDisplayName; }
            set { _platformDisplayName = value; }
        }

        /// <summary>
        /// Gets or sets the name of the platform name portrait.
        /// </summary>
        /// <value>The name of the platform name portrait.</value>
        public string PlatformNamePortrait
        {
            get { return _platformNamePortrait; }
            set { _platformNamePortrait = value; }
        }

        /// <summary>
        /// Gets or sets the name of the platform name landscape.
        /// </summary>
        /// <value>The name of the platform name landscape.</value>
        public string PlatformNameLandscape
        {
            get { return _platformNameLandscape; }
            set { _platformNameLandscape = value; }
        }
    }

    /// <summary>
    /// Inner class for PanelView platform, which contains info about its capabilities, appearance and platform specific methods
    /// </summary>
    public class Platform
    {
        /// <summary>
        /// A single row from PlatformList's feature table. It holds the model, size, width, height,
        /// a count, a colour count, then Yes/No flags, all as strings.
        /// </summary>
        private string[] _platformFeaturesArray;
        /// <summary>
        /// Gets or sets the platform features array.
        /// </summary>
        /// <value>The platform features array.</value>
        public string[] PlatformFeaturesArray
        {
            get { return _platformFeaturesArray; }
            set { _platformFeaturesArray = value; }
        }

        /// <summary>
        /// The capabilities are a struct, so the getter hands back a copy. Changing a field on that
        /// copy does not change the platform; a whole new value must be assigned back.
        /// </summary>
        private PLATFORMCAPABILITIES _platformCapabilities = new PLATFORMCAPABILITIES();
        /// <summary>
        /// Gets or sets the platform capabilities.
        /// </summary>
        /// <value>The platform capabilities.</value>
        public PLATFORMCAPABILITIES PlatformCapabilities
        {
            get { return _platformCapabilities; }
            set { _platformCapabilities = value; }
        }


        /// <summary>
        /// PLATFORMNAME is a struct, so PlatformName.X = ... on the property would change a copy.
        /// The constructor writes to the field directly for this reason.
        /// </summary>
        private PLATFORMNAME _platformName = new PLATFORMNAME();
        /// <summary>
        /// Gets or sets the name of the platform.
        /// </summary>
        /// <value>The name of the platform.</value>
        public PLATFORMNAME PlatformName
        {
            get { return _platformName; }
            set { _platformName = value; }
        }

        private int _series;
        /// <summary>
        /// Gets or sets the platform series.
        /// </summary>
        /// <value>The platform series.</value>
        public int Series
        {
            get { return _series; }
            set { _series = value; }
        }


        private PlatformTypeEnum _platformType;
        /// <summary>
        /// Gets or sets the type of the platform.
        /// </summary>
        /// <value>The type of the platform.</value>
        public PlatformTypeEnum PlatformType
        {
            get { return _platformType; }
            set { _platformType = value; }
        }

        private string _desc;
        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>The description.</value>
        public string Description
        {
            get { return _desc; }
            set { _desc = value; }
        }

        /// <summary>
        /// This is an index into ZoomLevels, not a percentage. For example, with levels {75, 100,
        /// 125, 150}, an InitialZoom of 1 starts at 100.
        /// </summary>
        private int _initialZoom;
        /// <summary>
        /// Gets or sets the initial zoom.
        /// </summary>
        /// <value>The initial zoom.</value>
        public int InitialZoom
        {
            get { return _initialZoom; }
            set { _initialZoom = value; }
        }

        private float[] _zoomLevels;
        /// <summary>
        /// Gets or sets the zoom levels.
        /// </summary>
        /// <value>The zoom levels.</value>
        public float[] ZoomLevels
        {
            get { return _zoomLevels; }
            set { _zoomLevels = value; }
        }

        private Image _platformImageSmall;
        /// <summary>
        /// Gets or sets the platform image small.
        /// </summary>
        /// <value>The platform image small.</value>
        public Image PlatformImageSmall
        {
            get { return _platformImageSmall; }
            set { _platformImageSmall = value; }
        }
        private Image _platformImageLarge;
        /// <summary>
        /// Gets or sets the platform image large.
        /// </summary>
        /// <value>The platform image large.</value>
        public Image PlatformImageLarge
        {
            get { return _platformImageLarge; }
            set { _platformImageLarge = value; }
        }

        /// <summary>
        /// Returns string which holds description of PVc type
        /// </summary>
        /// <param name="value">PVc Enum</param>
        /// <returns>Description of Enum</returns>
        public static string GetEnumDescription(PlatformTypeEnum value)
        {
            // Reads the [Description] attribute on the enum member. Without one it falls back to
            // the member name. A value outside the enum gives no field, so fi becomes null and the
            // next call throws.
            var fi = value.GetType().GetField(value.ToString());
            var attributes =
                (System.ComponentModel.DescriptionAttribute[]) fi.GetCustomAttributes(
                    typeof (System.ComponentModel.DescriptionAttribute), false);

            return (attributes.Length > 0) ? attributes[0].Description : value.ToString();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Platform"/> class.
        /// </summary>
        /// <param name="series">The series.</param>
        /// <param name="platformType">Type of the platform.</param>
        /// <param name="platformNameLandscape">The platform name landscape.</param>
        /// <param name="platformNamePortrait">The platform name portrait.</param>
        /// <param name="name">The name.</param>
        /// <param name="platformCapabilities">The platform capabilities.</param>
        /// <param name="platformFeaturesArray">The platform features array.</param>
        /// <param name="zoomLevels">The zoom levels.</param>
        /// <param name="initialZoom">The initial zoom.</param>
        /// <param name="platformImageLarge">The platform image large.</param>
        /// <param name="platformImageSmall">The platform image small.</param>
        public Platform(int series, PlatformTypeEnum platformType, string platformNameLandscape, string platformNamePortrait, string name, PLATFORMCAPABILITIES platformCapabilities, string[] platformFeaturesArray, float[] zoomLevels, int initialZoom, Image platformImageLarge, Image platformImageSmall)
        {
            _series = series;
            _platformType = platformType;
            _platformName.PlatformNamePortrait = platformNamePortrait;
            _platformName.PlatformNameLandscape = platformNameLandscape;
            // The display name comes from the enum description and not from the name argument. The
            // name goes to Description instead.
            _platformName.PlatformDisplayName = GetEnumDescription(_platformType);
            _desc = name;
            _platformCapabilities = platformCapabilities;
            _platformFeaturesArray = platformFeaturesArray;
            _zoomLevels = zoomLevels;
            _initialZoom = initialZoom;
            _platformImageLarge = platformImageLarge;
            _platformImageSmall = platformImageSmall;
        }

    }
}

using System.Drawing;

namespace JALROTIX.PanelDeviceLibrary.Properties
{
    /// <summary>
    /// Images of the device tooltips (blank placeholders, embedded beside the toolbox bitmap).
    /// </summary>
    internal static class Resources
    {
        private static Bitmap Load()
        {
            using (var stream = typeof(Resources).Assembly.GetManifestResourceStream("JALROTIX.PanelDeviceLibrary.Resources.Device.png"))
                return new Bitmap(stream);
        }

        /// <summary>
        /// Every property loads the same embedded image again on each access, so each caller gets a
        /// new Bitmap of its own.
        /// </summary>
        internal static Bitmap tooltip_needles { get { return Load(); } }
        internal static Bitmap tooltip_navigation { get { return Load(); } }
        internal static Bitmap tooltip_images { get { return Load(); } }
        internal static Bitmap tooltip_pens { get { return Load(); } }
        internal static Bitmap tooltip_tags { get { return Load(); } }
    }
}

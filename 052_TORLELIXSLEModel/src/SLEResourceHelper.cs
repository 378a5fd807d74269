using System.Drawing;
using System.IO;

namespace TORLELIX.SLE.Model
{
    /// <summary>
    /// Texts and icons named in the function block definitions.
    /// </summary>
    public static class SLEResourceHelper
    {
        private const string ImageResourcePrefix = "TORLELIX.SLE.Model.Images.";

        /// <summary>
        /// The text of a resource id, or null when there is none.
        /// </summary>
        public static string GetString(string resourceId)
        {
            if (string.IsNullOrEmpty(resourceId))
            {
                return null;
            }
            return Resource.ResourceManager.GetString(resourceId, Resource.Culture);
        }

        /// <summary>
        /// The icon of a definition file name (folders are ignored), or null when there is none.
        /// </summary>
        public static Bitmap GetImage(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return null;
            }
            Stream stream = typeof(SLEResourceHelper).Assembly.GetManifestResourceStream(ImageResourcePrefix + Path.GetFileName(fileName));
            if (stream == null)
            {
                return null;
            }
            // GDI+ keeps reading the stream of a bitmap, so the bitmap returned is a copy.
            using (stream)
            using (Bitmap image = new Bitmap(stream))
            {
                return new Bitmap(image);
            }
        }
    }
}

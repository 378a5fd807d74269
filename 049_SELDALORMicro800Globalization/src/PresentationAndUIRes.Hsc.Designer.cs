namespace SELDALOR.Micro800.Globalization {
    /// <summary>
    /// The strings of PresentationAndUIRes that the HSC instruction counter pages read.
    /// </summary>
    public partial class PresentationAndUIRes {

        public static string Mode1PictureDescription {
            get {
                return ResourceManager.GetString("Mode1PictureDescription", resourceCulture);
            }
        }

        public static string Mode3PictureDescription {
            get {
                return ResourceManager.GetString("Mode3PictureDescription", resourceCulture);
            }
        }

        public static string Mode5PictureDescription {
            get {
                return ResourceManager.GetString("Mode5PictureDescription", resourceCulture);
            }
        }

        public static string Mode7PictureDescription {
            get {
                return ResourceManager.GetString("Mode7PictureDescription", resourceCulture);
            }
        }

        public static string Mode9PictureDescription {
            get {
                return ResourceManager.GetString("Mode9PictureDescription", resourceCulture);
            }
        }

        public static string Mode11PictureDescription {
            get {
                return ResourceManager.GetString("Mode11PictureDescription", resourceCulture);
            }
        }

        public static string Mode13PictureDescription {
            get {
                return ResourceManager.GetString("Mode13PictureDescription", resourceCulture);
            }
        }

        public static string CounterZeroNodeText {
            get {
                return ResourceManager.GetString("CounterZeroNodeText", resourceCulture);
            }
        }

        public static string CounterOneNodeText {
            get {
                return ResourceManager.GetString("CounterOneNodeText", resourceCulture);
            }
        }
    }
}

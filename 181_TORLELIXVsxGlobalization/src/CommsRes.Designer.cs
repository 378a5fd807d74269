namespace TORLELIX.Vsx.Globalization
{
    /// <summary>
    /// Strongly typed access to the CommsRes strings.
    /// </summary>
    public class CommsRes
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal CommsRes()
        {
        }

        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("TORLELIX.Vsx.Globalization.CommsRes", typeof(CommsRes).Assembly);
                }
                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        public static string ConnectCaptionText {
            get { return ResourceManager.GetString("ConnectCaptionText", resourceCulture); }
        }

        public static string ConnectDeviceTransactionConnectionFailedMessage {
            get { return ResourceManager.GetString("ConnectDeviceTransactionConnectionFailedMessage", resourceCulture); }
        }

        public static string ConnectionLost {
            get { return ResourceManager.GetString("ConnectionLost", resourceCulture); }
        }

        public static string DownloadCaptionText {
            get { return ResourceManager.GetString("DownloadCaptionText", resourceCulture); }
        }

        public static string IdleCaptionText {
            get { return ResourceManager.GetString("IdleCaptionText", resourceCulture); }
        }

        public static string OkayTransactionReplaceCurrContentsMessage {
            get { return ResourceManager.GetString("OkayTransactionReplaceCurrContentsMessage", resourceCulture); }
        }

        public static string SafetyComparisionFailed {
            get { return ResourceManager.GetString("SafetyComparisionFailed", resourceCulture); }
        }

        public static string UploadCaptionText {
            get { return ResourceManager.GetString("UploadCaptionText", resourceCulture); }
        }

        public static string VerifyCaptionText {
            get { return ResourceManager.GetString("VerifyCaptionText", resourceCulture); }
        }
    }
}

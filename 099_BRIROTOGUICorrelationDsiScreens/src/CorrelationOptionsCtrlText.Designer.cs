namespace BRIROTO.GUI.Correlation.DsiScreens {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    public static class CorrelationOptionsCtrlText {
        private static global::System.Resources.ResourceManager resourceMan;
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("BRIROTO.GUI.Correlation.DsiScreens.CorrelationOptions", typeof(CorrelationOptions).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Show difference.
        /// </summary>
        public static string ShowDifferenceButtonText {
            get {
                return ResourceManager.GetString("showDifferenceButton.Text", global::System.Globalization.CultureInfo.CurrentUICulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to From:.
        /// </summary>
        public static string TextBox1Text {
            get {
                return ResourceManager.GetString("textBox1.Text", global::System.Globalization.CultureInfo.CurrentUICulture);
            }
        }
    }
}

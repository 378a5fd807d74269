namespace PF755_StartupWizardResources
{
    /// <summary>The strings of the start-up wizard pages (PF755_StartupWizard2.resx).</summary>
    internal class PF755_StartupWizard2
    {
        static System.Resources.ResourceManager resourceMan;

        internal static System.Resources.ResourceManager ResourceManager =>
            resourceMan ?? (resourceMan = new System.Resources.ResourceManager("PF755_StartupWizardResources.PF755_StartupWizard2", typeof(PF755_StartupWizard2).Assembly));

        internal static System.Globalization.CultureInfo Culture { get; set; }

        internal static string Hz => ResourceManager.GetString("Hz", Culture);

        internal static string RPM => ResourceManager.GetString("RPM", Culture);

        internal static string NewMaxChange => ResourceManager.GetString("NewMaxChange", Culture);

        internal static string NewMinChange => ResourceManager.GetString("NewMinChange", Culture);

        internal static string ReferencePage => ResourceManager.GetString("ReferencePage", Culture);

        internal static string EthernetPortPage => ResourceManager.GetString("EthernetPortPage", Culture);
    }
}

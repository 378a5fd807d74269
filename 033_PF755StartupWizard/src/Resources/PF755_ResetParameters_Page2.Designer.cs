namespace PF755_StartupWizard.My.Resources
{
    /// <summary>The strings of the start-up wizard pages (PF755_ResetParameters_Page2.resx).</summary>
    internal class PF755_ResetParameters_Page2
    {
        static System.Resources.ResourceManager resourceMan;

        internal static System.Resources.ResourceManager ResourceManager =>
            resourceMan ?? (resourceMan = new System.Resources.ResourceManager("PF755_StartupWizard.My.Resources.PF755_ResetParameters_Page2", typeof(PF755_ResetParameters_Page2).Assembly));

        internal static System.Globalization.CultureInfo Culture { get; set; }

        internal static string CannotReset => ResourceManager.GetString("CannotReset", Culture);
    }
}

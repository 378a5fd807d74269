namespace PF755_ReferencesResources
{
    /// <summary>The strings of the start-up wizard pages (PF755_References_Page2.resx).</summary>
    internal class PF755_References_Page2
    {
        static System.Resources.ResourceManager resourceMan;

        internal static System.Resources.ResourceManager ResourceManager =>
            resourceMan ?? (resourceMan = new System.Resources.ResourceManager("PF755_ReferencesResources.PF755_References_Page2", typeof(PF755_References_Page2).Assembly));

        internal static System.Globalization.CultureInfo Culture { get; set; }

        internal static string PortXAnalogInXSetup => ResourceManager.GetString("PortXAnalogInXSetup", Culture);

        internal static string Current => ResourceManager.GetString("Current", Culture);

        internal static string mA => ResourceManager.GetString("mA", Culture);

        internal static string Voltage => ResourceManager.GetString("Voltage", Culture);

        internal static string Volt => ResourceManager.GetString("Volt", Culture);
    }
}

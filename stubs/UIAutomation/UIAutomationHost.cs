// Stand-in installer for WPF's UI Automation assemblies (UIAutomationProvider, UIAutomationTypes): Mono has
// neither. Install hands this assembly to the runtime when one of them is asked for and fails to load; on
// Windows the real ones are found first and this is never asked.
using System;
using System.Reflection;

namespace UIAutomation
{
    public static class UIAutomationHost
    {
        private static bool s_Installed;

        /// <summary>From now on, this assembly answers for UIAutomationProvider and UIAutomationTypes.</summary>
        public static void Install()
        {
            if (s_Installed)
                return;
            s_Installed = true;
            AppDomain.CurrentDomain.AssemblyResolve += (s, e) =>
            {
                string name = new AssemblyName(e.Name).Name;
                return name == "UIAutomationProvider" || name == "UIAutomationTypes" ? typeof(UIAutomationHost).Assembly : null;
            };
        }
    }
}

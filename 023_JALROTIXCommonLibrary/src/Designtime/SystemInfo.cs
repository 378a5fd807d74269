using System;
using Microsoft.Win32;

namespace JALROTIX.CommonLibrary.Designtime
{
    /// <summary>
    /// Commonly needed system routines
    /// </summary>
    public static class SystemInfo
    {
        /// <summary>
        /// Determines if the VD is installed with CCW.
        /// Selects the default install folder used when the registry holds none.
        /// </summary>
        public static bool m_bCCW = false;

        /// <summary>
        /// Get the install location of PVcRuntime.
        /// </summary>
        /// <returns></returns>
        public static string GetInstallFolder()
        {
            /* Note:  The following path is common to both PVcRuntime.exe
             * and PVcDesigner.exe.
             * HKEY_LOCAL_MACHINE\SOFTWARE\AB\MVR\ApplicationConfigInfo
             * under the value InstallLocation it should have a path.
             */
            string strInstallLoc = (string)Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\AB\MVR\ApplicationConfigInfo",
                 "InstallLocation", string.Empty);
            // A missing key or value gives back the default argument, which is an empty string.
            // Registry.GetValue gives null when the key itself is absent, so both cases are
            // checked here.
            if (string.IsNullOrEmpty(strInstallLoc))
            {
                /* The key/value should exist, with some default path
                 * as a fall back
                 */
                if (m_bCCW)
                {
                    // m_bCCW is a static field that anyone can change, so its value at call time
                    // decides which fallback folder is used.
                    strInstallLoc =
                        Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles)
                        + @"\TorvaZa\CCW\PVcRuntime";
                }
                else
                {
                    strInstallLoc =
                        Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles)
                        + @"\MileDex\PanelView Component DesignStation\PVcRuntime";
                }
            }

            // The path comes back without a trailing separator and is never checked for existence.
            return strInstallLoc;
        }
    }
}

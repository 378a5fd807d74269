/*
 * Loads a wizard browser implementation once, on first use of the class, and hands out browsers
 * made from it. The static constructor finds a folder through a registered CodeBase path, or a
 * Program Files fallback, loads the MELVIZA assembly from that folder and creates one instance.
 */
using System;
using System.Reflection;
using System.IO;
using Microsoft.Win32;
using ElnoVan;

namespace BRIROTO.ActionButton.Wizards
{
    // encapsuate wizard browse reference so (if) any changes to how components are obtained can be handled in one place
    public class WizardBrowseReference
    {
        #region References

        /// <summary>
        /// Set only by the static constructor, and stays null when any step there throws, because
        /// the outer catch discards the exception.
        /// </summary>
        private static IWizardBrowser m_wizardBrowser = null;

        #endregion

        #region Constructor

        static WizardBrowseReference()
        {
            try
            {
                string filePath = "";
                // True when the process has 8-byte pointers or PROCESSOR_ARCHITEW6432 is set; it
                // picks the Wow6432Node registry view and the x86 Program Files folder.
                var is32OperatingSystem = (IntPtr.Size == 8 ||
                                           !String.IsNullOrEmpty(Environment.GetEnvironmentVariable(
                                               "PROCESSOR_ARCHITEW6432")));
                try
                {
                    Object cocdObject;
                    if (is32OperatingSystem)
                    {
                        var cocdRegistery =
                            Registry.LocalMachine.OpenSubKey(
                                "SOFTWARE\\Wow6432Node\\Classes\\CLSID\\{60BA0D4C-B8AF-11D3-9495-0060B0F8E92E}\\InprocServer32",
                                false);
                        cocdObject = cocdRegistery.GetValue("CodeBase");
                    }
                    else
                    {
                        var cocdRegistery =
                            Registry.LocalMachine.OpenSubKey(
                                "SOFTWARE\\Classes\\CLSID\\{60BA0D4C-B8AF-11D3-9495-0060B0F8E92E}\\InprocServer32",
                                false);
                        cocdObject = cocdRegistery.GetValue("CodeBase");
                    }

                    // CodeBase holds a file URI, and LocalPath turns it into a file system path. A
                    // missing key or value throws here or earlier, which sends control to the
                    // fallback.
                    Uri path = new Uri((string)cocdObject);
                    filePath = path.LocalPath;
                }
                catch
                {
                    // Working assumption
                    if (is32OperatingSystem)
                    {
                        filePath = Environment.GetEnvironmentVariable("ProgramFiles(x86)");
                    }
                    else
                    {
                        filePath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
                    }
                    filePath += @"\TorvaZa\Common\Wizards\RADrvWizardBrowse.dll";
                }
                FileInfo wizardFile = new FileInfo(filePath);
                // Only the folder of the registered file is kept; the MELVIZA assembly is expected
                // beside it.
                string melvizaAssemblyPath = wizardFile.DirectoryName + @"\RADrvWizardBrowseMELVIZA.dll";
                Assembly assembly = Assembly.LoadFrom(melvizaAssemblyPath);
                // Creates the type by its full name through its parameterless constructor; the
                // cast throws if the type does not implement IWizardBrowser.
                m_wizardBrowser = (IWizardBrowser)Activator.CreateInstance(assembly.GetType("RADrvWizardBrowseMELVIZA.CoWizardBrowseMELVIZA3_02"));
            }
            catch
            {

            }
        }
        #endregion
        #region Public Methods

        /// <summary>
        /// Returns a browser from the loaded instance's CreateNewBrowser, or null when loading
        /// failed; WizardsActionButton stores whatever comes back, null included.
        /// </summary>
        public static IWizardBrowser GetWizardBrowser()
        {
            if (m_wizardBrowser.IsNotNull())
            {
                return m_wizardBrowser.CreateNewBrowser();
            }
            return null;
        }

        #endregion
    }
}

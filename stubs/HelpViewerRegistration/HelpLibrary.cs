// Stand-in for the help viewer's content registration (the help library manager that installs and
// removes help content on the machine). It keeps each registered help file in a store folder, so a
// later uninstall or restore sees what is registered.
using System.IO;

namespace HelpViewerRegistration
{
    public static class HelpLibrary
    {
        /// <summary>
        /// Folder holding the registered help content.
        /// </summary>
        public static string StorePath
        {
            get { return Path.Combine(Path.GetTempPath(), "HelpLibrary"); }
        }

        /// <summary>
        /// Registers a help file; a certification file, when one is named, must exist.
        /// </summary>
        public static void Install(string helpFile, string certificationFile)
        {
            if (!string.IsNullOrEmpty(certificationFile) && !File.Exists(certificationFile))
            {
                throw new FileNotFoundException("Help certification file not found.", certificationFile);
            }

            Directory.CreateDirectory(StorePath);
            File.Copy(helpFile, Path.Combine(StorePath, Path.GetFileName(helpFile)), true);
        }

        public static void Uninstall(string helpFileName)
        {
            string file = Path.Combine(StorePath, Path.GetFileName(helpFileName));
            if (File.Exists(file))
            {
                File.Delete(file);
            }
        }

        public static bool IsInstalled(string helpFileName)
        {
            return File.Exists(Path.Combine(StorePath, Path.GetFileName(helpFileName)));
        }
    }
}

/*
 * Reads the product version stored in the file version resource of the assembly that contains this
 * code, and formats its major, minor and build parts as a string.
 */
using System;
using System.Linq;
using System.Reflection;

namespace SELDALOR.ProductVersion
{
    public class CCWProductVersion
    {
        public static string GetVersion()
        {
            // get the version of the current executing assembly.
            Assembly assembly = Assembly.GetExecutingAssembly();
            // from the assembly, construct a version object.
            System.Diagnostics.FileVersionInfo versionObject = System.Diagnostics.FileVersionInfo.GetVersionInfo(assembly.Location);
            System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.InvariantCulture;
            // Minor and build are zero-padded to at least two digits, so product version 3.4.7
            // gives "3.04.07". The revision part is never included.
            string format = "{0}.{1:D2}.{2:D2}";
            object[] args = { versionObject.ProductMajorPart, versionObject.ProductMinorPart, versionObject.ProductBuildPart };
            return String.Format(culture, format, args);
        }
    }
}

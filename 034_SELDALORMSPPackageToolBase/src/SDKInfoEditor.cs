/*
 * Writes and reads SDK_INFO.xml in a given folder, recording the file version of the assembly that
 * defines this object's runtime type. CreatInfoFile must have written the file before
 * ParserSDKVersion can return a version; otherwise it returns null.
 */
using System;
using System.IO;
using System.Reflection;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Security;
using System.Xml.Linq;

namespace SELDALOR.MSP.PackageToolBase
{
    public class SDKInfoEditor : ISDKInfoEditor
    {
        private const string FILE_NAME = "SDK_INFO.xml";
        private const string VERSION_ATTRIBUTE = "version";

        /// <summary>
        /// Create version info file for SDK.
        /// </summary>
        /// <param name="folderPath">the path of the folder where tools existed.</param>
        [SuppressMessage("Microsoft.Security", "CA2122:Do not indirectly expose methods with link demands", Justification = "Microsoft bug on conflict between CA2122 and CA2135")]
        [SecurityCritical]
        public void CreatInfoFile(string folderPath)
        {
            // GetType() is the runtime type, so a derived class defined in another assembly
            // records that assembly's version instead.
            Assembly VersionEditor = Assembly.GetAssembly(GetType());

            FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(VersionEditor.Location);

            XAttribute versionAttribute = new XAttribute(VERSION_ATTRIBUTE, fileVersionInfo.FileVersion);

            XDocument xDoc = new XDocument(new XElement("SDK", new XAttribute(VERSION_ATTRIBUTE, fileVersionInfo.FileVersion)));

            xDoc.Save(Path.Combine(folderPath, FILE_NAME));
        }

        /// <summary>
        /// Read version info from file.
        /// </summary>
        /// <param name="folderPath">the path of the folder where tools existed.</param>
        /// <returns>Version of SDK.</returns>
        public Version ParserSDKVersion(string folderPath)
        {
            try
            {
                string configFileName = Path.Combine(folderPath, FILE_NAME);

                XDocument xDoc = XDocument.Load(configFileName);

                string verisonContent = xDoc.Root.Attribute(VERSION_ATTRIBUTE).Value;

                return new Version(verisonContent);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}

using System;
using System.Globalization;
using System.IO;
using System.Xml.Linq;
using SELDALOR.MSP.XamlConfig.Base;
using SELDALOR.MSP.XamlConfig.ResourceLoader;
using Xunit;

namespace MspInstall.Tests
{
    /// <summary>
    /// Each test writes its own resource files into a fresh temporary folder, so no fixture is
    /// shared.
    /// </summary>
    public class PkgResourceTests
    {
        private static void WriteResource(string file, string title)
        {
            // The namespace and the Version attribute must agree with the "1.0" loader the test
            // asks the factory for.
            XNamespace ns = "XamlConfigResourceDef";
            new XElement(ns + "MspPkgResource", new XAttribute("Version", "1.0"),
                new XElement(ns + "Strings", new XElement(ns + "String", new XAttribute("ID", "Title"), new XElement(ns + "Text", title)))).Save(file);
        }

        [Fact]
        public void LoadedResources_GiveTheCultureTextOrTheNeutralOne()
        {
            // The GUID in the folder name keeps concurrent runs from sharing files.
            string dir = Path.Combine(Path.GetTempPath(), "mspres-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                WriteResource(Path.Combine(dir, "Res.xml"), "Pump");
                // The culture file sits beside the neutral one, named by culture; the loader is
                // only ever given the neutral path.
                WriteResource(Path.Combine(dir, "Res.de-DE.xml"), "Pumpe");
                var loader = (IPkgResourceLoader)new ResourceLoaderFactory().GetFileLoader("1.0");

                IPkgResMgr resources = loader.LoadPkgResource(Path.Combine(dir, "Res.xml"));

                Assert.Equal("Pumpe", resources.GetString("Title", new CultureInfo("de-DE")));
                // No fr-FR file exists, so the neutral text is expected.
                Assert.Equal("Pump", resources.GetString("Title", new CultureInfo("fr-FR")));
                // An unknown ID gives an empty string, not null.
                Assert.Equal(string.Empty, resources.GetString("Other", new CultureInfo("de-DE")));
                // 1031 is the LCID of de-DE, so the culture file must be listed as supported.
                Assert.Contains(1031, resources.SupportedLCIDs);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}

using System;
using System.Diagnostics;
using System.IO;
using System.IO.Packaging;
using System.Text;
using System.Linq;
using System.Xml.Linq;

namespace MspInstall.Tests
{
    /// <summary>
    /// A product folder tree, the registry values the installer reads (kept in Mono's registry
    /// files) and sample .mmsp packages, all under one temp folder; runs the installer in it.
    /// </summary>
    public sealed class MspSandbox : IDisposable
    {
        /// <summary>
        /// Unique per instance so sandboxes never share files; Dispose deletes the whole tree.
        /// </summary>
        public readonly string Root = Path.Combine(Path.GetTempPath(), "msp-" + Guid.NewGuid().ToString("N"));

        public string Product { get { return Path.Combine(Root, "product"); } }
        public string ModulesToLoad { get { return Path.Combine(Product, "ModulesToLoad"); } }
        public string AppData { get { return Path.Combine(Root, "appdata"); } }
        public string Backups { get { return Path.Combine(AppData, "MSP_Packages"); } }
        public string Log { get { return Path.Combine(Root, "log"); } }
        public string AddIns { get { return Path.Combine(Root, "addins"); } }
        public string HelpDir { get { return Path.Combine(Root, "help"); } }
        public string HelpLibrary { get { return Path.Combine(Root, "tmp", "HelpLibrary"); } }

        public MspSandbox(bool withProductPath = true)
        {
            // ModulesToLoad and MSP_Packages are not made here, so tests see whether the installer
            // creates them; tmp exists for TMPDIR.
            foreach (string dir in new[] { Product, AppData, Log, AddIns, HelpDir, Path.Combine(Root, "tmp") })
            {
                Directory.CreateDirectory(dir);
            }

            // File.Copy throws if the logging config is not in the test's output folder.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CCW.MSP.Logging.Config.xml"), Path.Combine(AppData, "CCW.MSP.Logging.Config.xml"));
            File.WriteAllText(Path.Combine(AddIns, "Manual3-Controllers.xml"), "<Manuals />");
            // Key paths are lower-case, as Mono stores them under LocalMachine.
            WriteValues(@"software\fenlevio automation\ccw\acp\1.1",
                withProductPath ? Tuple.Create("PRODUCTPATH", Product) : null,
                Tuple.Create("APPDATAFOLDER", AppData), Tuple.Create("LogPath", Log), Tuple.Create("ADDINSDIR", AddIns));
            WriteValues(@"software\fenlevio automation\common\help", Tuple.Create("CCWINSTALLDIR", HelpDir));
        }

        // Mono keeps HKLM as <MONO_REGISTRY_PATH>/LocalMachine/<lower-case key path>/values.xml.
        private void WriteValues(string key, params Tuple<string, string>[] values)
        {
            // One folder per key segment, e.g. registry/LocalMachine/software/fenlevio
            // automation/ccw/acp/1.1.
            string dir = Path.Combine(new[] { Root, "registry", "LocalMachine" }.Concat(key.Split('\\')).ToArray());
            Directory.CreateDirectory(dir);
            var xml = new XElement("values");
            foreach (var v in values)
            {
                if (v != null)
                {
                    // Every value is written with type string.
                    xml.Add(new XElement("value", new XAttribute("name", v.Item1), new XAttribute("type", "string"), v.Item2));
                }
            }

            xml.Save(Path.Combine(dir, "values.xml"));
        }

        /// <summary>
        /// Writes a package of vendor V with one plug-in module (its ID from the name, revision 1.1),
        /// when a culture is given one user manual in that culture, and optionally one help file.
        /// </summary>
        public string MakePackage(string fileName, string name, string version, string manualCulture = null, string minCcwVersion = "1.0", bool withHelp = false)
        {
            // A fresh folder per package lets two packages share a file name such as pump.mmsp.
            string path = Path.Combine(Root, Guid.NewGuid().ToString("N"), fileName);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            var manuals = new XElement("UserManuals");
            if (manualCulture != null)
            {
                manuals.Add(new XElement("UserManual", new XAttribute("Target", name + " manual"), new XAttribute("ModuleType", "PlugIn"),
                    new XElement("File", new XAttribute("CultureName", manualCulture), new XAttribute("FileName", "guide.pdf"), new XAttribute("Title", name + " guide"))));
            }

            var config = new XElement("PackagingConfig", new XAttribute("version", "1.0"),
                new XElement("Identifier", new XElement("Vendor", "V"), new XElement("Version", version), new XElement("PackageName", name), new XElement("ModuleProfile", "Profile.xml")),
                new XElement("Helps", withHelp ? new XElement("File", new XAttribute("FileName", name + ".mshc")) : null), manuals, new XElement("Resources"));
            var profile = new XElement("ModuleTypes", new XAttribute("CCWProfileVersion", "2.0"),
                new XElement("ModuleType", new XAttribute("Version", "1.0"), new XAttribute("MinCCWVersion", minCcwVersion), new XAttribute("MinFWOSVersion", "1.0"),
                    new XElement("Identity", new XElement("ModuleID", (int)name[0]), new XElement("ModuleType", 2), new XElement("VendorID", 1),
                        new XElement("ProductType", 10), new XElement("ProductCode", 100), new XElement("VendorName", "V"), new XElement("CatalogNumber", "V-" + name)),
                    new XElement("Instances", new XElement("Instance", new XAttribute("Revision", "1.1"), new XAttribute("Default", "true"),
                        new XElement("UDFBLibrary"), new XElement("HelpTopic"), new XElement("NumOfUnusedInputs", 0), new XElement("NumOfUnusedOutputs", 0),
                        new XElement("IconImage", "icon.png"), new XElement("DeviceDetailImage", "device.png"),
                        new XElement("NumOfInputs", new XElement("NumOfWords", 1)), new XElement("DefaultConfigData", new XElement("NumOfBytes", 0))))));

            // FileMode.Create replaces any file; the parts and content types are written when the
            // package is disposed.
            using (Package package = Package.Open(path, FileMode.Create))
            {
                AddPart(package, "PackagingConfig.xml", Encoding.UTF8.GetBytes(config.ToString()));
                AddPart(package, "Profile.xml", Encoding.UTF8.GetBytes(profile.ToString()));
                if (manualCulture != null)
                {
                    AddPart(package, "guide.pdf", Encoding.ASCII.GetBytes("%PDF-1.4 guide"));
                }

                if (withHelp)
                {
                    AddPart(package, name + ".mshc", Encoding.ASCII.GetBytes("help"));
                }
            }

            return path;
        }

        private static void AddPart(Package package, string name, byte[] data)
        {
            // Part URIs must start with "/"; every part sits at the package root.
            PackagePart part = package.CreatePart(new Uri("/" + name, UriKind.Relative), "application/octet-stream");
            using (Stream stream = part.GetStream())
            {
                stream.Write(data, 0, data.Length);
            }
        }

        /// <summary>
        /// Runs SELDALOR.MSP.PackageInstall.exe under Mono with the given console input and returns
        /// what it printed.
        /// </summary>
        public string Run(string input, params string[] args)
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SELDALOR.MSP.PackageInstall.exe");
            // Each argument is wrapped in quotes so a path with spaces stays one argument.
            var info = new ProcessStartInfo("mono", "\"" + exe + "\" " + string.Join(" ", args.Select(a => "\"" + a + "\"")))
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            // IOMAP lets Windows-style paths and letter case used by the installer resolve under
            // Mono.
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            // Points Mono's registry at the values.xml files WriteValues made.
            info.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(Root, "registry");
            // Mono's temp path, so files the installer puts under temp, such as the help library,
            // stay in the sandbox.
            info.EnvironmentVariables["TMPDIR"] = Path.Combine(Root, "tmp");
            using (Process process = Process.Start(info))
            {
                process.StandardInput.Write(input);
                // Closing stdin ends the input after the given text.
                process.StandardInput.Close();
                // Both streams are joined, stdout first, so asserts can find text from either.
                string output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        public void Dispose()
        {
            try
            {
                // Delete can fail while a file is still in use; the IOException is ignored so the
                // test's own result stands.
                Directory.Delete(Root, true);
            }
            catch (IOException)
            {
            }
        }
    }
}

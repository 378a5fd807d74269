using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.GUI.Utilities;
using BRIROTO.StdDrive.DSI;
using SELDALOR.CatalogService;
using SELDALOR.DeviceManager;
using VsShellHost;
using Xunit;
using ZalveLia.Acf.Core.Authoring;

namespace ShellPackages.Tests
{
    /// <summary>
    /// The FenleRo stand-in's simulated DSI drive, met online once before any test shows a form (the
    /// stand-in's message thread must start first under Mono), with the catalog files of 075 and the
    /// drive connections' id creators where the data model looks for them.
    /// </summary>
    public class SimulatedDrive
    {
        public readonly ResponseMessage<INode> Created;

        public SimulatedDrive()
        {
            // the catalog files and the drives' pictures as they ship with the data model
            string bin = Path.GetDirectoryName(new Uri(typeof(DeviceManagerTests).Assembly.CodeBase).LocalPath);
            foreach (string file in Directory.GetFiles(Path.Combine(bin, "Config2"), "*.*", SearchOption.AllDirectories))
            {
                string target = "/Fenlevio/MELVIZA/" + file.Substring(bin.Length + 1);
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target, true);
            }
            Created = ShellPackagesHost.MeetDrive();
        }
    }

    /// <summary>The tests share the shell stand-in and the forms of one UI thread: one collection, run in turn.</summary>
    [CollectionDefinition("Shell")]
    public class ShellCollection : ICollectionFixture<SimulatedDrive>
    {
    }

    /// <summary>
    /// The drive device manager (159) and its .dno import add-in (160): the drive catalog the device
    /// toolbox lists, built from the catalog files of 075 and the drive databases of the devices met
    /// online (the FenleRo stand-in's simulated DSI drive), and a device file handed to the catalog
    /// service as the add-in hands the file its dialog chose.
    /// </summary>
    [Collection("Shell")]
    public class DeviceManagerTests
    {
        private readonly SimulatedDrive drive;

        public DeviceManagerTests(SimulatedDrive drive)
        {
            this.drive = drive;
        }

        [Fact]
        public void TheCatalogListsTheDriveMetOnline()
        {
            Assert.True(drive.Created.ResultInfo.IsSuccess, drive.Created.ResultInfo.ErrorMessage.WholeMessage);
            string name = drive.Created.ResponseData.Name;

            IDeviceCatalogItem item = new UdcCatalogService().GetCatalogItems().Single(i => i.Name == name);
            Assert.Equal(typeof(MelvizaCamLibrary), item.CamType);
            Assert.IsAssignableFrom<INewDeviceData>(item.CatalogItemData);
        }

        /// <summary>Hands the file to the catalog service as the add-in does, under the shell's main window; returns the error dialog's text.</summary>
        private static string Import(string path)
        {
            string shown = null;
            // the shell's UI thread, whose context the add-in captures
            System.Threading.SynchronizationContext previous = System.Threading.SynchronizationContext.Current;
            System.Threading.SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            using (Form shell = new Form { Text = "Shell" })
            using (Timer closer = new Timer { Interval = 100 })
            {
                shell.Show();
                closer.Tick += delegate
                {
                    Form dialog = Application.OpenForms.OfType<ResultInfoForm>().FirstOrDefault();
                    if (dialog != null)
                    {
                        shown = dialog.Controls.Find("ResultRichTextBox", true).Single().Text;
                        dialog.Close();
                    }
                };
                closer.Start();
                new UdcCatalogService().CreateFromObject(new FileInfo(path), typeof(MelvizaCamLibrary));
            }
            System.Threading.SynchronizationContext.SetSynchronizationContext(previous);
            return shown;
        }

        [Fact]
        public void AMissingDeviceFileGivesItsError()
        {
            // the user sees the unexpected-error text; the log keeps the file-not-found message
            Assert.Contains("An unexpected error occurred.", Import(Path.Combine(Path.GetTempPath(), "no-such-drive.dno")));
        }

        [Fact]
        public void AFileThatIsNoDriveFileIsAddedToTheProjectAndRefused()
        {
            MelvizaCamLibrary library = new MelvizaCamLibrary();
            AcfProject project = ShellPackagesHost.OpenSolution(library, Path.Combine(Path.GetTempPath(), "shellpackages", "Project1.sln"));

            string path = Path.Combine(Path.GetTempPath(), "drive.dno");
            File.WriteAllText(path, "not a drive file");
            Assert.Contains("'" + path + "'", Import(path));
            // the device node was added to the project; the shell's hierarchy (none here) deletes it again
            Assert.Equal("RADevice_Node_1", project.FindTreeNode(library).Nodes.Single().Caption);
        }

        [Fact]
        public void ADeviceFileMadeFromTheDriveIsImportedAsItsDeviceNodeWithTheFilesValues()
        {
            MelvizaCamLibrary library = new MelvizaCamLibrary();
            AcfProject project = ShellPackagesHost.OpenSolution(library, Path.Combine(Path.GetTempPath(), "shellpackages", "Project1.sln"));
            // the workbench's style manager, which takes the device's picture for its node
            ShellHost.Instance.Add(typeof(IAcfStyleManager), new AcfStyleManager());

            // no error shown; the drive's node, named as the drive, holds the user value the file gave
            Assert.Null(Import(ShellPackagesHost.MakeDeviceFile(drive.Created.ResponseData, 2, 250)));
            RADeviceNode node = Assert.IsType<RADeviceNode>(project.FindTreeNode(library).Nodes.Single());
            Assert.Equal(drive.Created.ResponseData.Name + "_1*", node.Caption);
            var read = node.DeviceNodeInfo.RootNode.PrimaryModule.Data_GetValue<IDsiParameters>().Parameters[2].InternalValue.SynchronousRead(MessagePriority.Normal);
            Assert.True(read.ResultInfo.IsSuccess, read.ResultInfo.IsSuccess ? null : read.ResultInfo.ErrorMessage.WholeMessage);
            Assert.Equal(250, read.ResponseData.Value_Data.Value);
        }

        [Fact]
        public void ASaveAfterSaveAsWritesTheDeviceListToTheFileSavedAs()
        {
            MelvizaCamLibrary library = new MelvizaCamLibrary();
            ShellPackagesHost.OpenSolution(library, Path.Combine(Path.GetTempPath(), "shellpackages", "Project1.sln"));
            string folder = Path.Combine(Path.GetTempPath(), "shellpackages-saveas");
            FileInfo loaded = new FileInfo(Path.Combine(folder, "Project1", "Project1.melviza"));
            FileInfo savedAs = new FileInfo(Path.Combine(folder, "Project2", "Project2.melviza"));
            Directory.CreateDirectory(loaded.DirectoryName);
            Directory.CreateDirectory(savedAs.DirectoryName);
            library.Load(loaded);

            // under the shell's main window, which the save's uploads are shown over
            using (Form shell = new Form { Text = "Shell" })
            {
                shell.Show();
                library.SaveAs(savedAs);
                File.Delete(loaded.FullName);
                File.Delete(savedAs.FullName);
                library.Save();
            }

            // the device list goes to the file saved as; the file first loaded is not written again
            Assert.True(File.Exists(savedAs.FullName));
            Assert.False(File.Exists(loaded.FullName));
        }
    }
}

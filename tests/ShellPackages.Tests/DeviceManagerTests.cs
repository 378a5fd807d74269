using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BRIROTO.BasicObjects;
using BRIROTO.Comm.FenleRo;
using BRIROTO.DataModel;
using BRIROTO.DataModel.UseComm;
using BRIROTO.GUI.Utilities;
using BRIROTO.StdDrive.DSI;
using BRIROTO.StdDrive.StdDriveConnections;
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
            Environment.SetEnvironmentVariable("FENLERO_SIM_DEVICES", @"AB_ETH-1\127.0.0.1;AB_ETH-1\127.0.0.2:DSI");
            // the drive connections' id creators (comm, .ddb/.dno files) in the folder the data model scans
            string folder = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles) + @"\Rockwell\MELVIZA\Bin\InitConnection\";
            Directory.CreateDirectory(folder);
            File.Copy(typeof(DpiCommConnection).Assembly.Location, folder + Path.GetFileName(typeof(DpiCommConnection).Assembly.Location), true);
            // the catalog files and the drives' pictures as they ship with the data model
            string bin = Path.GetDirectoryName(new Uri(typeof(DeviceManagerTests).Assembly.CodeBase).LocalPath);
            foreach (string file in Directory.GetFiles(Path.Combine(bin, "Config2"), "*.*", SearchOption.AllDirectories))
            {
                string target = "/Fenlevio/MELVIZA/" + file.Substring(bin.Length + 1);
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target, true);
            }
            // the catalog is loaded first, as the program does at its start
            ObjectCatalog.GetAllNewDevices();
            // the drive met over a connection closed again, so its message thread has ended before the forms
            // are shown: under Mono a second thread reading X events can take the one a scrolling window awaits
            using (FenleRoCommConnection connection = new FenleRoCommConnection())
            {
                Assert.True(connection.Open(@"AB_ETH-1\127.0.0.2").IsSuccess);
                Created = new CommNodeCreator().CreateNode(new LongTaskData(null), null, connection, Guid.Empty, ForceReloadOptions.DoNotForce);
            }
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

        /// <summary>The shell's solution, with the drive project (the stand-in's solution model).</summary>
        private static AcfProject ShellProject(MelvizaCamLibrary library)
        {
            AcfSolution solution = new AcfSolution("/tmp/shellpackages/Project1.sln");
            AcfProject project = new AcfProject(library);
            solution.Projects.Add(project);
            ShellHost.Instance.Add(typeof(IAcfSolution), solution);
            return project;
        }

        [Fact]
        public void AMissingDeviceFileGivesItsError()
        {
            // the user sees the unexpected-error text; the log keeps the file-not-found message
            Assert.Contains("An unexpected error occurred.", Import("/tmp/no-such-drive.dno"));
        }

        [Fact]
        public void AFileThatIsNoDriveFileIsAddedToTheProjectAndRefused()
        {
            MelvizaCamLibrary library = new MelvizaCamLibrary();
            AcfProject project = ShellProject(library);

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
            AcfProject project = ShellProject(library);
            // the workbench's style manager, which takes the device's picture for its node
            ShellHost.Instance.Add(typeof(IAcfStyleManager), new AcfStyleManager());

            // no error shown; the drive's node, named as the drive, holds the user value the file gave
            Assert.Null(Import(MakeDeviceFile(drive.Created.ResponseData, 2, 250)));
            RADeviceNode node = Assert.IsType<RADeviceNode>(project.FindTreeNode(library).Nodes.Single());
            Assert.Equal(drive.Created.ResponseData.Name + "_1*", node.Caption);
            var read = node.DeviceNodeInfo.RootNode.PrimaryModule.Data_GetValue<IDsiParameters>().Parameters[2].InternalValue.SynchronousRead(MessagePriority.Normal);
            Assert.True(read.ResultInfo.IsSuccess, read.ResultInfo.IsSuccess ? null : read.ResultInfo.ErrorMessage.WholeMessage);
            Assert.Equal(250, read.ResponseData.Value_Data.Value);
        }

        /// <summary>
        /// A device file of the drive: its drive database as the product writes it, with the user
        /// streams of port 0 that the device file reader reads added (the given value for the given
        /// parameter, 0 for the others).
        /// </summary>
        private static string MakeDeviceFile(INode met, ushort number, ushort value)
        {
            string folder = Path.Combine(Path.GetTempPath(), "shellpackages-dno");
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
            ResultInfo exported = new DdbFileConnection().ExportToDdbFile(folder, met);
            Assert.True(exported.IsSuccess, exported.IsSuccess ? null : exported.ErrorMessage.WholeMessage);
            string path = Path.Combine(folder, "drive.dno");
            File.Move(Directory.GetFiles(folder, "*.ddb", SearchOption.AllDirectories).Single(), path);
            using (ElnoVan.MfcStorage root = ElnoVan.MfcStorage.OpenStorageFile(path, ElnoVan.MfcStorageFlags.Write))
            using (ElnoVan.MfcStorage port = root.OpenStorage("RADrvDBMgr", ElnoVan.MfcStorageFlags.Write).OpenStorage("Port0", ElnoVan.MfcStorageFlags.Write))
            {
                var parameters = met.PrimaryModule.Data_GetValue<IDsiParameters>().Parameters.Values.OrderBy(p => p.Number).ToList();
                using (BinaryWriter writer = new BinaryWriter(port.CreateStream("UserParameterData", ElnoVan.MfcStorageFlags.Write)))
                {
                    ElnoVan.MfcSerializeHelpers.WriteBstr(writer, parameters.Count.ToString());
                    foreach (IDsiParameterItem parameter in parameters)
                        ElnoVan.MfcSerializeHelpers.WriteBstr(writer, string.Format("{0};0;{1:X};{2};{3}", parameter.Number, parameter.Number == number ? value : 0, "Alias", "Comment"));
                }
                using (BinaryWriter writer = new BinaryWriter(port.CreateStream("UserProjectData", ElnoVan.MfcStorageFlags.Write)))
                {
                    // exchange version, harmony path and aux comm data ("@": none), driver assembly
                    // (21-character prefix, assembly and port count in hex), user text (19-character
                    // prefix), quick-start parameters (count and list), access level
                    foreach (string text in new[] { "1", "@", "@", "Driver Assembly Data:00000001", "User Defined Text: Imported", "0", "", "0" })
                        ElnoVan.MfcSerializeHelpers.WriteBstr(writer, text);
                }
                root.Commit();
            }
            return path;
        }
    }
}

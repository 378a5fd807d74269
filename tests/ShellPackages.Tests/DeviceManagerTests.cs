using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BRIROTO.BasicObjects;
using BRIROTO.Comm.FenleRo;
using BRIROTO.DataModel;
using BRIROTO.DataModel.UseComm;
using BRIROTO.GUI.Utilities;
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
            // the catalog files as they ship with the data model
            string bin = Path.GetDirectoryName(new Uri(typeof(DeviceManagerTests).Assembly.CodeBase).LocalPath);
            foreach (string file in Directory.GetFiles(Path.Combine(bin, "Config2"), "*.iux", SearchOption.AllDirectories))
            {
                string target = "/Fenlevio/MELVIZA/" + file.Substring(bin.Length + 1);
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target, true);
            }
            // the catalog is loaded first, as the program does at its start
            ObjectCatalog.GetAllNewDevices();
            FenleRoCommConnection connection = new FenleRoCommConnection();
            Assert.True(connection.Open(@"AB_ETH-1\127.0.0.2").IsSuccess);
            Created = new CommNodeCreator().CreateNode(new LongTaskData(null), null, connection, Guid.Empty, ForceReloadOptions.DoNotForce);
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
            Assert.Contains("An unexpected error occurred.", Import("/tmp/no-such-drive.dno"));
        }

        [Fact]
        public void AFileThatIsNoDriveFileIsAddedToTheProjectAndRefused()
        {
            // the shell's solution, with the drive project (the stand-in's solution model)
            AcfSolution solution = new AcfSolution("/tmp/shellpackages/Project1.sln");
            MelvizaCamLibrary library = new MelvizaCamLibrary();
            AcfProject project = new AcfProject(library);
            solution.Projects.Add(project);
            ShellHost.Instance.Add(typeof(IAcfSolution), solution);

            string path = Path.Combine(Path.GetTempPath(), "drive.dno");
            File.WriteAllText(path, "not a drive file");
            Assert.Contains("'" + path + "'", Import(path));
            // the device node was added to the project; the shell's hierarchy (none here) deletes it again
            Assert.Equal("RADevice_Node_1", project.FindTreeNode(library).Nodes.Single().Caption);
        }
    }
}

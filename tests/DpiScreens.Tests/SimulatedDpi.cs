using System;
using System.IO;
using BRIROTO.BasicObjects;
using BRIROTO.Comm.FenleRo;
using BRIROTO.DataModel;
using BRIROTO.DataModel.UseComm;
using BRIROTO.StdDrive.StdDriveConnections;
using FenleRo.Driver;
using Xunit;

// One drive, one node and one X display for all the tests: they run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DpiScreens.Tests
{
    // The simulated network of the FenleRo stand-in with a DPI drive at 127.0.0.3, the drive
    // connections' id creator in the folder the data model scans, and the catalog's DPI level.
    public static class SimulatedDpi
    {
        public const string Path = @"AB_ETH-1\127.0.0.3";

        static SimulatedDpi()
        {
            Environment.SetEnvironmentVariable("FENLERO_SIM_DEVICES", @"AB_ETH-1\127.0.0.1;AB_ETH-1\127.0.0.3:DPI");
            // Under Mono CommonProgramFiles is empty: the folder lies below the working directory.
            string folder = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles) + @"\Rockwell\MELVIZA\Bin\InitConnection\";
            Directory.CreateDirectory(folder);
            File.Copy(typeof(DpiCommConnection).Assembly.Location, folder + System.IO.Path.GetFileName(typeof(DpiCommConnection).Assembly.Location), true);
            string bin = System.IO.Path.GetDirectoryName(new Uri(typeof(SimulatedDpi).Assembly.CodeBase).LocalPath);
            Directory.CreateDirectory("/Fenlevio/MELVIZA/Config2/T3/S1/");
            File.Copy(System.IO.Path.Combine(bin, "DataModelInfo.iux"), "/Fenlevio/MELVIZA/Config2/DataModelInfo.iux", true);
            foreach (string level in Directory.GetFiles(System.IO.Path.Combine(bin, "Config2/T3/S1")))
                File.Copy(level, "/Fenlevio/MELVIZA/Config2/T3/S1/" + System.IO.Path.GetFileName(level), true);
            ObjectCatalog.GetAllNewDevices();
        }


        static FenleRoCommConnection s_connection;
        static Node s_node;

        public static SimulatedDpiDrive Drive
        {
            get
            {
                SimulatedDevice device;
                Assert.True(SimulatedNetwork.TryGetDevice(Path, out device));
                return device.DpiDrive;
            }
        }

        // The drive's node, made online once as the program keeps it.
        public static Node Node
        {
            get
            {
                if (s_node == null)
                {
                    s_connection = new FenleRoCommConnection();
                    Assert.True(s_connection.Open(Path).IsSuccess);
                    var created = new CommNodeCreator().CreateNode(new LongTaskData(null), null, s_connection, Guid.Empty, ForceReloadOptions.DoNotForce);
                    Assert.True(created.ResultInfo.IsSuccess, created.ResultInfo.ErrorMessage.WholeMessage);
                    s_node = (Node)created.ResponseData;
                    Assert.Equal("DpiNode", s_node.GetType().Name);
                }
                return s_node;
            }
        }
    }
}

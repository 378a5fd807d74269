using System;
using System.IO;
using System.Linq;
using BRIROTO.BasicObjects;
using BRIROTO.Comm.FenleRo;
using BRIROTO.Comm.Message;
using BRIROTO.DataModel;
using BRIROTO.DataModel.ConfigXml;
using BRIROTO.DataModel.UseComm;
using BRIROTO.DataModel.UseFile;
using BRIROTO.StdDrive;
using BRIROTO.StdDrive.DSI;
using BRIROTO.StdDrive.DPI.DeviceInfo;
using BRIROTO.StdDrive.DPI.Parameters;
using BRIROTO.StdDrive.StdDriveConnections;
using Xunit;

namespace DsiDrive.Tests
{
    // The simulated network of the FenleRo stand-in with a DSI drive at 127.0.0.2 and a DPI drive at
    // 127.0.0.3, the drive connections' id creator in the folder the data model scans, and the catalog.
    public static class SimulatedDsiDrive
    {
        public const string Path = @"AB_ETH-1\127.0.0.2", DpiPath = @"AB_ETH-1\127.0.0.3";

        static SimulatedDsiDrive()
        {
            Environment.SetEnvironmentVariable("FENLERO_SIM_DEVICES", @"AB_ETH-1\127.0.0.1;AB_ETH-1\127.0.0.2:DSI;AB_ETH-1\127.0.0.3:DPI");
            // Under Mono CommonProgramFiles is empty: the folder lies below the working directory.
            string folder = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles) + @"\Rockwell\MELVIZA\Bin\InitConnection\";
            Directory.CreateDirectory(folder);
            // the drive connections' comm id creator and the native file connection
            foreach (var creator in new[] { typeof(DpiCommConnection), typeof(BRIROTO.DataModel.NativeFileConnection.NativeFileConnectionV1) })
                File.Copy(creator.Assembly.Location, folder + System.IO.Path.GetFileName(creator.Assembly.Location), true);
            // the catalog as it ships with the data model: its common file and the drives' levels T3-S1 (DPI), T3-S2 (DSI)
            string bin = System.IO.Path.GetDirectoryName(new Uri(typeof(SimulatedDsiDrive).Assembly.CodeBase).LocalPath);
            File.Copy(System.IO.Path.Combine(bin, "DataModelInfo.iux"), "/Fenlevio/MELVIZA/Config2/DataModelInfo.iux", true);
            foreach (string levelFolder in new[] { "T3/S1/", "T3/S2/" })
            {
                Directory.CreateDirectory("/Fenlevio/MELVIZA/Config2/" + levelFolder);
                foreach (string level in Directory.GetFiles(System.IO.Path.Combine(bin, "Config2/" + levelFolder)))
                    File.Copy(level, "/Fenlevio/MELVIZA/Config2/" + levelFolder + System.IO.Path.GetFileName(level), true);
            }
            // the catalog is loaded first, as the program does at its start
            ObjectCatalog.GetAllNewDevices();
        }

        static readonly System.Collections.Generic.Dictionary<string, FenleRoCommConnection> s_connections = new System.Collections.Generic.Dictionary<string, FenleRoCommConnection>();

        public static FenleRoCommConnection Connection => ConnectionTo(Path);

        // One connection a drive for all the tests, as the program keeps it: the translators track a
        // connection by its path, and a closed one stays refused until it is validated again.
        public static FenleRoCommConnection ConnectionTo(string path)
        {
            FenleRoCommConnection connection;
            if (!s_connections.TryGetValue(path, out connection))
            {
                connection = new FenleRoCommConnection();
                Assert.True(connection.Open(path).IsSuccess);
                s_connections[path] = connection;
            }
            return connection;
        }
    }

    public class DsiDriveTests
    {
        [Fact]
        public void TheCommNodeCreatorIdentifiesTheDsiDrive()
        {
            {
                var connection = SimulatedDsiDrive.Connection;
                ModuleId id;
                ResultInfo result = new CommNodeCreator().SetPrimaryConnectionType(connection, out id);
                Assert.True(result.IsSuccess, result.ErrorMessage.WholeMessage);
                // brand 1, family 0x12, config 3, firmware 1.5, as the drive's identity object holds them
                var dsiId = Assert.IsType<DsiId>(id);
                Assert.Equal(new DsiId(new Version(1, 5), (RaStdDrvBrandCode)1, 0x12, 3), dsiId);
            }
        }

        [Theory]
        [InlineData(SimulatedDsiDrive.Path, "DsiNode", "DsiDeviceInfo DsiDiagnostics DsiDisplayLanguage DsiDpiExtensions DsiDriveNetworkIo DsiFaults DsiFileGroups DsiHostInfo DsiParameters")]
        [InlineData(SimulatedDsiDrive.DpiPath, "DpiNode", "DpiAlarms DpiConfigClass DpiDeviceInfoClass DpiDeviceLanguageClass DpiDiagnosticClass DpiFaults DpiParameterClass DpiPeripheralPortClass DpiRouter DpiSelections")]
        public void TheCatalogNamesTheDriveLevel(string path, string nodeType, string moduleData)
        {
            ModuleId id;
            Assert.True(new CommNodeCreator().SetPrimaryConnectionType(SimulatedDsiDrive.ConnectionTo(path), out id).IsSuccess);
            var node = ObjectCatalog.GetNode(id);
            Assert.True(node.ResultInfo.IsSuccess, node.ResultInfo.ErrorMessage.WholeMessage);
            Assert.Equal(nodeType, node.ResponseData.GetType().Name);
            var data = ObjectCatalog.GetModuleData(id);
            Assert.True(data.ResultInfo.IsSuccess, data.ResultInfo.ErrorMessage.WholeMessage);
            Assert.Equal(moduleData, string.Join(" ", data.ResponseData.Select(d => d.GetType().Name).OrderBy(n => n, StringComparer.Ordinal)));
        }

        [Fact]
        public void AnOnlineNodeReadsTheDrivesParameters()
        {
            var node = Assert.IsType<DsiNode>(OnlineNode(SimulatedDsiDrive.Path));
            var parameters = node.PrimaryModule.Data_GetValue<IDsiParameters>().Parameters;
            // the definitions uploaded from the drive's table
            Assert.Equal(new[] { "Output Freq", "Accel Time 1", "Decel Time 1" }, parameters.Values.Select(p => p.Name.Trim()));
            Assert.Equal("Secs", parameters[3].Units.Trim());
            var read = parameters[3].InternalValue.SynchronousRead(MessagePriority.Normal);
            Assert.True(read.ResultInfo.IsSuccess, read.ResultInfo.ErrorMessage.WholeMessage);
            Assert.Equal(100, read.ResponseData.Value_Data.Value);
        }

        [Fact]
        public void AnOnlineDpiNodeReadsTheDrivesParameters()
        {
            var parameters = OnlineNode(SimulatedDsiDrive.DpiPath).PrimaryModule.Data_GetValue<IDpiParameterClass>().Parameters;
            Assert.Equal(new[] { "Output Freq", "Accel Time 1", "Decel Time 1" }, parameters.Values.Select(p => p.Name.OfflineValue.Value_Data.Trim()));
            Assert.Equal("Secs", parameters[2].Units.OfflineValue.Value_Data.Trim());
            var read = parameters[2].InternalValue.SynchronousRead(MessagePriority.Normal);
            Assert.True(read.ResultInfo.IsSuccess, read.ResultInfo.ErrorMessage.WholeMessage);
            Assert.Equal(100, read.ResponseData.Value_Data.GetValueAsDouble());
        }

        // The drive's device information: the support options map to the DSI support bits by name (TrendObj, GroupObj
        // and SelectionObj are no password, status LED or swing door bits; the extended RealObjects to RatingTableObj no
        // alarm, door or input bits), and the application program's build is read from the program's own object.
        [Fact]
        public void TheDeviceInformationReadsTheSupportBitsAndTheProgramBuild()
        {
            FenleRo.Driver.SimulatedDevice device;
            Assert.True(FenleRo.Driver.SimulatedNetwork.TryGetDevice(SimulatedDsiDrive.Path, out device));
            ulong options = device.DsiDrive.SupportOptions;
            // the diagnostic object, the extended options, TrendObj, GroupObj and SelectionObj
            device.DsiDrive.SupportOptions = 0x40000 | 0x800000 | 0x10 | 0x20 | 0x4000;
            device.DsiDrive.ExtendedSupportOptions = 0x40 | 0x80 | 0x100 | 0x200;
            try
            {
                var info = OnlineNode(SimulatedDsiDrive.Path).PrimaryModule.Data_GetValue<IDsiDeviceInfo>();
                Assert.Equal(DsiSupportBits.Diagnostics | DsiSupportBits.ExtendedSupportBits, info.SupportBits.LastRead.Value_Data);
                Assert.Equal((DsiExtendedSupportBits)0, info.ExtendedSupportBits.LastRead.Value_Data);
                var build = info.FirmwareBuild.SynchronousRead(MessagePriority.Normal);
                Assert.True(build.ResultInfo.IsSuccess, build.ResultInfo.IsSuccess ? null : build.ResultInfo.ErrorMessage.WholeMessage);
                Assert.Equal(device.DsiDrive.ProgramBuild, build.ResponseData.Value_Data);
            }
            finally
            {
                device.DsiDrive.SupportOptions = options;
                device.DsiDrive.ExtendedSupportOptions = 0;
            }
        }

        static Node OnlineNode(string path)
        {
            var created = new CommNodeCreator().CreateNode(new LongTaskData(null), null, SimulatedDsiDrive.ConnectionTo(path), Guid.Empty, ForceReloadOptions.DoNotForce);
            Assert.True(created.ResultInfo.IsSuccess, created.ResultInfo.ErrorMessage.WholeMessage);
            return (Node)created.ResponseData;
        }

        // The drive's id, its device information and its parameters' numbers, as the node holds them
        // (their names are display-language data, which neither drive's catalog level holds).
        static string Identity(INode node)
        {
            string id = string.Join("-", node.PrimaryModule.ModuleID.AllIdParts);
            IDsiDeviceInfo dsi;
            if (node.PrimaryModule.Data_TryGetValue(out dsi))
                return id + " " + dsi.FamilyText + " " + dsi.ConfigText + ": " + string.Join(", ",
                    node.PrimaryModule.Data_GetValue<IDsiParameters>().Parameters.Values.Select(p => p.Number));
            var dpi = node.PrimaryModule.Data_GetValue<IDpiDeviceInfoClass>();
            return id + " " + dpi.FamilyText + " " + dpi.ConfigText + ": " + string.Join(", ",
                node.PrimaryModule.Data_GetValue<IDpiParameterClass>().Parameters.Values.Select(p => p.Number));
        }

        // The node saved to a project stream and loaded back, offline, with the same data.
        [Theory]
        [InlineData(SimulatedDsiDrive.Path, "DsiNode")]
        [InlineData(SimulatedDsiDrive.DpiPath, "DpiNode")]
        public void TheNodeStoreRoundTripKeepsTheDrive(string path, string nodeType)
        {
            Node node = OnlineNode(path);
            var stream = new MemoryStream();
            node.Save(stream);
            stream.Position = 0;
            ResponseMessage<INode> loaded = null;
            var done = new System.Threading.ManualResetEvent(false);
            Node.Load(stream, null, r => { loaded = r; done.Set(); });
            Assert.True(done.WaitOne(30000));
            Assert.True(loaded.ResultInfo.IsSuccess, loaded.ResultInfo.ErrorMessage.WholeMessage);
            Assert.Equal(nodeType, loaded.ResponseData.GetType().Name);
            Assert.Contains("Simulated", Identity(node));
            Assert.EndsWith(": 1, 2, 3", Identity(node));
            Assert.Equal(Identity(node), Identity(loaded.ResponseData));
        }

        // The V1 native file for a node whose store has a V1 form (the DSI drive), the V2 file for the DPI drive.
        [Theory]
        [InlineData(SimulatedDsiDrive.Path, "DsiNode", typeof(NativeFileSave))]
        [InlineData(SimulatedDsiDrive.DpiPath, "DpiNode", typeof(NativeFileSaveV2))]
        public void ANativeFileSavedIsOpenedAsTheSameDrive(string path, string nodeType, Type saver)
        {
            Node node = OnlineNode(path);
            var nativeFile = (INativeSaveLoad)Activator.CreateInstance(saver);
            string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), nodeType + nativeFile.FileExtension);
            nativeFile.Save(node, file);
            var opened = new FileNodeCreator().CreateNode(new LongTaskData(null), file);
            Assert.True(opened.ResultInfo.IsSuccess, opened.ResultInfo.ErrorMessage.WholeMessage);
            Assert.Equal(nodeType, opened.ResponseData.GetType().Name);
            Assert.Equal(Identity(node), Identity(opened.ResponseData));
            File.Delete(file);
        }

        // A file's full path, as a saved connection holds it, passes the file connection's check.
        [Fact]
        public void AFullFilePathIsValid()
        {
            string file = System.IO.Path.GetTempFileName();
            using (var connection = new BRIROTO.DataModel.NativeFileConnection.NativeFileConnectionV1())
                Assert.True(connection.ValidatePath(file).ResultInfo.IsSuccess);
            File.Delete(file);
        }

        // A connection saved from the live connection keeps the path the user gave, as one saved from its connection info.
        [Fact]
        public void AConnectionSavedFromTheLiveConnectionKeepsItsUserPath()
        {
            var connection = SimulatedDsiDrive.Connection;
            var creator = new CommNodeCreator();
            Assert.Equal(SimulatedDsiDrive.Path, SavedConnection.Create(ConnectionInfo.Create(connection, creator)).ConnectionUserPath);
            Assert.Equal(SimulatedDsiDrive.Path, SavedConnection.Create(connection, creator).ConnectionUserPath);
        }

        // The parameters' translator, created by its type name as the catalog creates it.
        static IDsiParametersTranslator ParameterTranslator(FenleRoCommConnection connection)
        {
            var created = new TypeInfo("BRIROTO.StdDrive.DSI.DsiParametersDpiTranslator", "BRIROTO.StdDrive.DSI").GetObject();
            Assert.True(created.ResultInfo.IsSuccess);
            ((Translator)created.ResponseData).Initialize(connection, null, null);
            return (IDsiParametersTranslator)created.ResponseData;
        }

        [Fact]
        public void AParameterIsReadAndWrittenOnTheDrive()
        {
            {
                var connection = SimulatedDsiDrive.Connection;
                var parameters = ParameterTranslator(connection);
                Assert.Equal(3, parameters.GetNumberOfParameters(0).ResponseData);
                Assert.Equal(100, parameters.GetValue(0, 2, MessagePriority.Normal).ResponseData);
                Assert.True(parameters.SetValue(0, 2, 250, MessagePriority.Normal).ResultInfo.IsSuccess);
                Assert.Equal(250, parameters.GetValue(0, 2, MessagePriority.Normal).ResponseData);
            }
        }

        [Fact]
        public void TheDriveRefusesABadParameterNumberAndABadValue()
        {
            {
                var connection = SimulatedDsiDrive.Connection;
                var parameters = ParameterTranslator(connection);
                // the drive's plain refusal: the connection stays usable for the next request
                var bad = Assert.IsType<DpiResultInfo>(parameters.GetValue(0, 99, MessagePriority.Normal).ResultInfo);
                Assert.Equal(DpiError.InvalidPointOfEntryForCommand, bad.ErrorCode);
                Assert.True(Translator.IsValidConnection(connection));
                // past the maximum of 6000, and a read-only parameter
                Assert.False(parameters.SetValue(0, 2, 7000, MessagePriority.Normal).ResultInfo.IsSuccess);
                Assert.False(parameters.SetValue(0, 1, 10, MessagePriority.Normal).ResultInfo.IsSuccess);
                var after = parameters.GetValue(0, 3, MessagePriority.Normal);
                Assert.True(after.ResultInfo.IsSuccess, after.ResultInfo.ErrorMessage.WholeMessage);
                Assert.Equal(100, after.ResponseData);
            }
        }

        // A drive database file's diagnostic items read by the file's translator: a number its table lacks is refused.
        // (The table is the file's parameter table: the export names no diagnostic items in the file's support bits.)
        [Fact]
        public void TheDatabaseFileRefusesADiagnosticItemItLacks()
        {
            string folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "dsi-ddb");
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
            Assert.True(new DdbFileConnection().ExportToDdbFile(folder, OnlineNode(SimulatedDsiDrive.Path)).IsSuccess);
            using (var file = new DdbFileConnection())
            {
                Assert.True(file.Open(Directory.GetFiles(folder, "*.ddb", SearchOption.AllDirectories).Single()).IsSuccess);
                var port = file.ParseDdbPort(0).ResponseData;
                port.DiagnosticItemTableStatistics = port.DataTableStatistics;
                port.DiagnosticItemParameterData = port.BaseParameterData;
                var created = new TypeInfo("BRIROTO.StdDrive.DSI.DsiDiagnosticsDdbTranslator", "BRIROTO.StdDrive.DSI").GetObject();
                ((Translator)created.ResponseData).Initialize(file, null, null);
                var diagnostics = (IDsiParametersTranslator)created.ResponseData;
                Assert.True(diagnostics.GetValue(0, 3, MessagePriority.Normal).ResultInfo.IsSuccess);
                Assert.False(diagnostics.GetValue(0, 4, MessagePriority.Normal).ResultInfo.IsSuccess);
                // and the file's parameters translator, asked for the options of a parameter the file lacks
                created = new TypeInfo("BRIROTO.StdDrive.DSI.DsiParametersDdbTranslator", "BRIROTO.StdDrive.DSI").GetObject();
                ((Translator)created.ResponseData).Initialize(file, new System.Xml.XmlDocument().CreateElement("Revision"), null);
                Assert.False(((IDsiParametersTranslator)created.ResponseData).GetEnumerations(0, 4, false, 0, 1, new ProgressTask(null, null)).ResultInfo.IsSuccess);
            }
        }

        // A download or an upload the user has cancelled still answers its caller, with the cancel result.
        [Fact]
        public void ACancelledDownloadOrUploadAnswersWithTheCancel()
        {
            var node = Assert.IsType<DsiNode>(OnlineNode(SimulatedDsiDrive.Path));
            foreach (var start in new Action<LongTaskData, Response>[] {
                (task, callback) => node.DownloadNode.BeginWrite(task, callback),
                (task, callback) => node.UploadNode.BeginRead(task, DsiUploadDataOptions.ConfigData, callback) })
            {
                var taskData = new LongTaskData("token");
                taskData.ProgressTask.Cancel = true;
                ResponseMessage answer = null;
                var done = new System.Threading.ManualResetEvent(false);
                start(taskData, r => { answer = r; done.Set(); });
                Assert.True(done.WaitOne(30000));
                Assert.True(answer.ResultInfo.IsCanceled);
                Assert.Equal("token", answer.UserToken);
            }
        }

        // A node loaded from its store works offline only: its port refuses a download before it starts one, and an upload.
        [Fact]
        public void AnOfflineNodesPortRefusesTheDownload()
        {
            var stream = new MemoryStream();
            OnlineNode(SimulatedDsiDrive.Path).Save(stream);
            stream.Position = 0;
            ResponseMessage<INode> loaded = null;
            var done = new System.Threading.ManualResetEvent(false);
            Node.Load(stream, null, r => { loaded = r; done.Set(); });
            Assert.True(done.WaitOne(30000));
            var taskData = new LongTaskData(null);
            bool started = false;
            taskData.ProgressTask.Update += (sender, update) => started = true;
            var deviceInfo = loaded.ResponseData.PrimaryModule.Data_GetValue<IDsiDeviceInfo>();
            Assert.False(deviceInfo.DownloadPort.SynchronousWrite(taskData).ResultInfo.IsSuccess);
            Assert.False(started);
            // and its upload
            Assert.False(deviceInfo.UploadPort.CanRead().IsSuccess);
        }

        // Custom groups saved as messages for the connected drive, no HS DSI device: its own groups go out, the name
        // as plain text padded to 16 characters, then one message a parameter reference.
        [Fact]
        public void TheConnectedDrivesCustomGroupsAreSavedAsMessages()
        {
            var fileGroups = OnlineNode(SimulatedDsiDrive.Path).PrimaryModule.Data_GetValue<IDsiFileGroups>();
            var store = ((IDsiConfigModuleData)fileGroups).GetNewConfigObj();
            store.LoadData(new ElnoVan.XmlReaderEx(System.Xml.XmlReader.Create(new StringReader(
                "<FileGroups><Files><File Number='1'><Group Number='2' Name='Speed'><Element>1,3</Element></Group></File></Files></FileGroups>"))));
            var messages = ((BRIROTO.StdDrive.DSI.AopSaveLoad.IModuleDataStoreDpiMessages)store).Save(fileGroups, false).Cast<DpiMessage>().ToList();
            Assert.Equal(3, messages.Count);
            Assert.Equal("Speed".PadRight(16), System.Text.Encoding.ASCII.GetString(messages[0].ServiceData));
            Assert.Equal(new byte[] { 1, 0, 0, 0, 3, 0, 0, 0 }, messages[1].ServiceData.Concat(messages[2].ServiceData));
        }

        // A value typed for a parameter keeps its number: internal text with an exponent, and a display value with
        // two decimals unscaled for the drive.
        [Fact]
        public void AValueTypedForAParameterKeepsItsNumber()
        {
            var parameters = OnlineNode(SimulatedDsiDrive.Path).PrimaryModule.Data_GetValue<IDsiParameters>().Parameters;
            KindredData<DsiInternalValue> typed;
            Assert.True(parameters[2].InternalValue.TryParse("25E1", out typed).IsSuccess);
            Assert.Equal(250, typed.Value_Data.Value);

            DsiScaledValue scaled;
            Assert.True(new DsiScaledValue(0, DsiParameterType.UnsignedShort, 100).TryCreateFromString("1.15", System.Globalization.CultureInfo.InvariantCulture, out scaled).IsSuccess);
            DsiInternalValue raw;
            Assert.True(scaled.TryUnscaleValue(1, 1, 100, 0, out raw).IsSuccess);
            Assert.Equal(115, raw.Value);
        }
    }
}

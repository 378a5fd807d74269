// The DSI drive jobs of the example: the drive's id as the comm node creator finds it, and a
// parameter read (and written) through the DSI model's parameter translator.
using System;
using System.IO;
using BRIROTO.BasicObjects;
using BRIROTO.Comm.FenleRo;
using BRIROTO.DataModel;
using BRIROTO.DataModel.UseComm;
using BRIROTO.DataModel.UseFile;
using BRIROTO.StdDrive.DSI;
using BRIROTO.StdDrive.StdDriveConnections;

static class DsiDrive
{
    public const string DefaultPath = @"AB_ETH-1\127.0.0.2";

    internal static FenleRoCommConnection Open(string path)
    {
        var connection = new FenleRoCommConnection();
        ResultInfo open = connection.Open(path);
        if (!open.IsSuccess) throw new InvalidOperationException("open " + path + ": " + open.ErrorMessage.WholeMessage);
        return connection;
    }

    // The id creators are read from CommonProgramFiles\Rockwell\MELVIZA\Bin\InitConnection\ (under Mono
    // /Rockwell/...): the drive connections' and the native file's creators are placed there, as installed;
    // then the catalog is loaded, as the program does at its start.
    internal static void Install()
    {
        string folder = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles) + @"\Rockwell\MELVIZA\Bin\InitConnection\";
        Directory.CreateDirectory(folder);
        foreach (var creator in new[] { typeof(DpiCommConnection), typeof(BRIROTO.DataModel.NativeFileConnection.NativeFileConnectionV1) })
            File.Copy(creator.Assembly.Location, folder + Path.GetFileName(creator.Assembly.Location), true);
        ObjectCatalog.GetAllNewDevices();
    }

    static string Identity(INode node)
    {
        var info = node.PrimaryModule.Data_GetValue<IDsiDeviceInfo>();
        return node.GetType().Name + " " + node.PrimaryModule.ModuleID + ", " + info.FamilyText.Trim() + ", " + info.ConfigText.Trim();
    }

    // The online node of the drive (levels T3-S2 of the catalog), its parameters, then the node saved to a
    // project stream and loaded back, and saved as a native file and opened.
    public static int Node()
    {
        Install();
        using (var connection = Open(DefaultPath))
        {
            var created = new CommNodeCreator().CreateNode(new LongTaskData(null), null, connection, Guid.Empty, ForceReloadOptions.DoNotForce);
            if (!created.ResultInfo.IsSuccess) { Console.WriteLine("error: " + created.ResultInfo.ErrorMessage.WholeMessage); return 2; }
            var node = (Node)created.ResponseData;
            Console.WriteLine("online: " + Identity(node));
            foreach (IDsiParameterItem item in node.PrimaryModule.Data_GetValue<IDsiParameters>().Parameters.Values)
            {
                var read = item.InternalValue.SynchronousRead(MessagePriority.Normal);
                Console.WriteLine("  {0} {1} = {2} {3}", item.Number, item.Name.Trim(), read.ResultInfo.IsSuccess ? read.ResponseData.Value_Data.Value.ToString() : "?", item.Units.Trim());
            }
            return StoreAndFile(node, Identity, new NativeFileSave());
        }
    }

    // The node saved to a project stream and loaded back, then saved as a native file and opened
    // (the V1 file for a node whose store has a V1 form, as the DSI drive's; else the V2 file).
    internal static int StoreAndFile(Node node, Func<INode, string> identity, INativeSaveLoad nativeFile)
    {
        var stream = new MemoryStream();
        node.Save(stream);
        stream.Position = 0;
        ResponseMessage<INode> loaded = null;
        var done = new System.Threading.ManualResetEvent(false);
        BRIROTO.DataModel.Node.Load(stream, null, r => { loaded = r; done.Set(); });
        done.WaitOne();
        Console.WriteLine("store: " + (loaded.ResultInfo.IsSuccess ? identity(loaded.ResponseData) : "error: " + loaded.ResultInfo.ErrorMessage.WholeMessage));
        string file = Path.Combine(Path.GetTempPath(), node.GetType().Name + nativeFile.FileExtension);
        nativeFile.Save(node, file);
        var opened = new FileNodeCreator().CreateNode(new LongTaskData(null), file);
        Console.WriteLine("native file " + file + ": " + (opened.ResultInfo.IsSuccess ? identity(opened.ResponseData) : "error: " + opened.ResultInfo.ErrorMessage.WholeMessage));
        return loaded.ResultInfo.IsSuccess && opened.ResultInfo.IsSuccess ? 0 : 2;
    }

    public static int Identify(string path)
    {
        Install();
        using (var connection = Open(path))
        {
            ModuleId id;
            ResultInfo result = new CommNodeCreator().SetPrimaryConnectionType(connection, out id);
            Console.WriteLine(result.IsSuccess ? id.GetType().Name + " " + id : "error: " + result.ErrorMessage.WholeMessage);
            return result.IsSuccess ? 0 : 2;
        }
    }

    public static int Parameter(ushort number, ushort? value)
    {
        using (var connection = Open(DefaultPath))
        {
            // created by its type name, as the catalog creates a module data's translator
            var created = new BRIROTO.DataModel.ConfigXml.TypeInfo("BRIROTO.StdDrive.DSI.DsiParametersDpiTranslator", "BRIROTO.StdDrive.DSI").GetObject();
            ((Translator)created.ResponseData).Initialize(connection, null, null);
            var parameters = (IDsiParametersTranslator)created.ResponseData;
            if (value.HasValue)
            {
                ResultInfo written = parameters.SetValue(0, number, value.Value, MessagePriority.Normal).ResultInfo;
                Console.WriteLine(written.IsSuccess ? "written " + value : "error: " + written.ErrorMessage.WholeMessage);
            }
            var read = parameters.GetValue(0, number, MessagePriority.Normal);
            Console.WriteLine(read.ResultInfo.IsSuccess ? "parameter " + number + " = " + read.ResponseData : "error: " + read.ResultInfo.ErrorMessage.WholeMessage);
            return read.ResultInfo.IsSuccess ? 0 : 2;
        }
    }
}

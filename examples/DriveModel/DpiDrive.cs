// The DPI drive job of the example: the online node of the drive (levels T3-S1 of the catalog) and its
// parameters, then the node through the project store and a native file, as for the DSI drive.
using System;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.DataModel.UseComm;
using BRIROTO.StdDrive.DPI.DeviceInfo;
using BRIROTO.StdDrive.DPI.Parameters;

static class DpiDrive
{
    public const string DefaultPath = @"AB_ETH-1\127.0.0.3";

    static string Identity(INode node)
    {
        var info = node.PrimaryModule.Data_GetValue<IDpiDeviceInfoClass>();
        return node.GetType().Name + " " + string.Join("-", node.PrimaryModule.ModuleID.AllIdParts) + ", " + info.FamilyText.Trim() + ", " + info.ConfigText.Trim()
            + ", parameters " + string.Join(" ", node.PrimaryModule.Data_GetValue<IDpiParameterClass>().Parameters.Keys);
    }

    public static int Node(string path)
    {
        DsiDrive.Install();
        using (var connection = DsiDrive.Open(path))
        {
            var created = new CommNodeCreator().CreateNode(new LongTaskData(null), null, connection, Guid.Empty, ForceReloadOptions.DoNotForce);
            if (!created.ResultInfo.IsSuccess) { Console.WriteLine("error: " + created.ResultInfo.ErrorMessage.WholeMessage); return 2; }
            var node = (Node)created.ResponseData;
            Console.WriteLine("online: " + Identity(node));
            foreach (IDpiParameterInstance item in node.PrimaryModule.Data_GetValue<IDpiParameterClass>().Parameters.Values)
            {
                var read = item.InternalValue.SynchronousRead(MessagePriority.Normal);
                Console.WriteLine("  {0} {1} = {2} {3}", item.Number, item.Name.OfflineValue.Value_Data.Trim(), read.ResultInfo.IsSuccess ? read.ResponseData.Value_Data.GetValueAsDouble().ToString() : "?", item.Units.OfflineValue.Value_Data.Trim());
            }
            return DsiDrive.StoreAndFile(node, Identity, new BRIROTO.DataModel.UseFile.NativeFileSaveV2());
        }
    }
}

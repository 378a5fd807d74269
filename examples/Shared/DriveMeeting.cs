// Meets a simulated drive as the program does at its start, for the examples and tests that open one: the drive
// connections' id creators where the data model looks for them (below the working folder under Mono), the catalog
// loaded, then the drive at the address opened over the connection and its node made.
using System;
using System.IO;
using BRIROTO.BasicObjects;
using BRIROTO.Comm.FenleRo;
using BRIROTO.DataModel;
using BRIROTO.DataModel.UseComm;
using BRIROTO.StdDrive.StdDriveConnections;

static class DriveMeeting
{
    public static ResponseMessage<INode> Meet(string address, FenleRoCommConnection connection)
    {
        string folder = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles) + @"\Rockwell\MELVIZA\Bin\InitConnection\";
        Directory.CreateDirectory(folder);
        File.Copy(typeof(DpiCommConnection).Assembly.Location, folder + Path.GetFileName(typeof(DpiCommConnection).Assembly.Location), true);
        ObjectCatalog.GetAllNewDevices();

        ResultInfo open = connection.Open(address);
        if (!open.IsSuccess) return new ResponseMessage<INode>(open);
        return new CommNodeCreator().CreateNode(new LongTaskData(null), null, connection, Guid.Empty, ForceReloadOptions.DoNotForce);
    }
}

// The device window's host part for the drive-screen examples and tests (UdcHost.cs beside it): action views are the
// FormActionManager's forms, owned by the window. With the examples' common steps: the drive opened, windows placed, the screen saved.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BRIROTO.BasicObjects;
using BRIROTO.Comm.FenleRo;
using BRIROTO.DataModel;
using BRIROTO.GUI.IBaseUserControl;

class DeviceWindowHost : UdcHost
{
    readonly FormActionManager views;

    public DeviceWindowHost(Form window)
    {
        views = new FormActionManager(window, null);
        SupportBits = UDCHostSupportBits.HostManagesActionView;
    }

    public override int CreateActionView(int nViewID, int nViewGroupID, Type typeOfUserControl, ModulePort currentModulePort, string strDeviceName, bool modal)
    {
        return views.CreateActionView(nViewID, nViewGroupID, typeOfUserControl, currentModulePort, strDeviceName, modal);
    }
    public override int UpdateActionViewModulePort(int nViewID, ModulePort currentModulePort) { return views.UpdateActionViewModulePort(nViewID, currentModulePort); }
    public override int UpdateActionViewDeviceName(int nViewID, string strDeviceName) { return views.UpdateActionViewDeviceName(nViewID, strDeviceName); }
    public override int CloseActionView(int nViewID) { return views.CloseActionView(nViewID); }
    public override void ToggleReconnectionScreen(TaskEventArgs e, string dialogTitle) { views.ToggleReconnectionScreen(e, dialogTitle); }
    public override ResultInfo CloseAllActionViews(int nViewGroupID, bool deleting) { return views.CloseAllActionViews(nViewGroupID, deleting); }

    // The drive at the address met over the connection (null, once told why, where that fails).
    public static INode OpenDrive(string address, FenleRoCommConnection connection)
    {
        var met = DriveMeeting.Meet(address, connection);
        if (!met.ResultInfo.IsSuccess) { Console.WriteLine("open: " + met.ResultInfo.ErrorMessage.WholeMessage); return null; }
        return met.ResponseData;
    }

    public static void Pump()
    {
        for (int i = 0; i < 20; i++) { Application.DoEvents(); System.Threading.Thread.Sleep(5); }
    }

    // The last window opened, moved (and sized) where the picture shows it beside the others.
    public static void Place(Point location, Size size)
    {
        Form form = Application.OpenForms.Cast<Form>().Last();
        form.Location = location;
        if (!size.IsEmpty) form.Size = size;
        Pump();
    }

    // A picture of the screen saved as the file in the folder that the example is given, if any.
    public static void SaveScreen(string[] args, string fileName)
    {
        if (args.Length == 0) return;
        Rectangle screen = Screen.PrimaryScreen.Bounds;
        using (var bitmap = new Bitmap(screen.Width, screen.Height))
        {
            using (var g = Graphics.FromImage(bitmap))
                g.CopyFromScreen(screen.Location, Point.Empty, screen.Size);
            bitmap.Save(Path.Combine(args[0], fileName), ImageFormat.Png);
        }
    }
}

// Plays the workbench shell for its packages in the shell stand-in (VsShellHost): the solution open with a project,
// the simulated DSI drive met online, a device file made from that drive, and the user's answer to the relay's revision
// dialog. Linked into the shell packages' tests and example.
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BelmemexRelaySimulator;
using BRIROTO.BasicObjects;
using BRIROTO.Comm.FenleRo;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DSI;
using BRIROTO.StdDrive.StdDriveConnections;
using Microsoft.VisualStudio.Shell.Interop;
using TORLELIX.Vsx;
using VsShellHost;
using ZalveLia.Acf.Core.Authoring;

internal static class ShellPackagesHost
{
    /// <summary>The shell's solution (the stand-in's solution model) with the project.</summary>
    public static AcfProject OpenSolution(IAcfCamProject camProject, string solutionFile)
    {
        AcfSolution solution = new AcfSolution(solutionFile);
        AcfProject project = new AcfProject(camProject);
        solution.Projects.Add(project);
        ShellHost.Instance.Add(typeof(IAcfSolution), solution);
        return project;
    }

    /// <summary>
    /// The shell: a solution open with an empty relay project, the host's relay profiles, the device manager's, the
    /// relay's and the panel's packages registered, and the relay package sited.
    /// </summary>
    public static AcfProject OpenRelaySolution()
    {
        Dte dte = new Dte();
        dte.Solution.Open(Path.Combine(Path.GetTempPath(), "shellpackages-catalog", "Project1.sln"));
        ShellHost.Instance.Add(typeof(EnvDTE.DTE), dte);
        AcfProject project = OpenSolution(new BELMEMEXLibrary(), dte.Solution.FullName);
        ShellHost.Instance.Add(typeof(TORLELIX.ModelInterface.IDeviceProfileManager), new DeviceProfileManager(new DeviceMetaData()));
        foreach (Type package in new[] { typeof(SELDALOR.DeviceManager.SeldaLorDeviceManagerPackage), typeof(BELMEMEXPackage), typeof(SELDALOR.PVC.vsx.PvcVsxPackage) })
            LocalRegistry.Register(package);
        ((IVsPackage)new BELMEMEXPackage()).SetSite(ShellHost.Instance);
        return project;
    }

    /// <summary>
    /// Meets the FenleRo stand-in's simulated DSI drive. The connection is closed again, so its message thread has ended
    /// before forms are shown: under Mono a second thread reading X events can take the one a scrolling window awaits.
    /// </summary>
    public static ResponseMessage<INode> MeetDrive()
    {
        Environment.SetEnvironmentVariable("FENLERO_SIM_DEVICES", @"AB_ETH-1\127.0.0.1;AB_ETH-1\127.0.0.2:DSI");
        using (FenleRoCommConnection connection = new FenleRoCommConnection())
            return DriveMeeting.Meet(@"AB_ETH-1\127.0.0.2", connection);
    }

    /// <summary>The user, when the relay's revision dialog opens: OK on the revision it offers, or Cancel.</summary>
    public static void AnswerRevisionDialog(bool ok)
    {
        EventHandler answer = null;
        answer = (s, e) =>
        {
            BELMEMEXRevisionSelectionWindow dialog = Application.OpenForms.OfType<BELMEMEXRevisionSelectionWindow>().SingleOrDefault();
            if (dialog == null)
                return;
            Application.Idle -= answer;
            ComboBox revisions = dialog.Controls[0].Controls.OfType<ComboBox>().Single();
            Console.WriteLine("Revision dialog {0}: {1} {2}", dialog.Text, revisions.SelectedItem, ok ? "chosen" : "cancelled");
            (ok ? dialog.AcceptButton : dialog.CancelButton).PerformClick();
        };
        Application.Idle += answer;
    }

    /// <summary>
    /// A device file of the drive: its drive database as the product writes it, with the user streams of port 0 that
    /// the device file reader reads added (the given value for the given parameter, 0 for the others).
    /// </summary>
    public static string MakeDeviceFile(INode met, ushort number, ushort value)
    {
        string folder = Path.Combine(Path.GetTempPath(), "shellpackages-dno");
        if (Directory.Exists(folder))
            Directory.Delete(folder, true);
        ResultInfo exported = new DdbFileConnection().ExportToDdbFile(folder, met);
        if (!exported.IsSuccess)
            throw new InvalidOperationException(exported.ErrorMessage.WholeMessage);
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
                // exchange version, harmony path and aux comm data ("@": none), driver assembly (21-character
                // prefix, assembly and port count in hex), user text (19-character prefix), quick-start parameters
                // (count and list), access level
                foreach (string text in new[] { "1", "@", "@", "Driver Assembly Data:00000001", "User Defined Text: Imported", "0", "", "0" })
                    ElnoVan.MfcSerializeHelpers.WriteBstr(writer, text);
            }
            root.Commit();
        }
        return path;
    }
}

// Plays the Micro800 package's part of opening the workbench's solution in the shell stand-in (VsShellHost): the
// controller project (a Micro850 configuration on the controller's target, with resource RES) in a solution beside
// it, handed out through the shell's DTE and the bridge manager, which keeps its map files in the project's folder.
// Linked into the tests and examples that open a Micro850 project (with Micro800CamLibrary.cs).
using System.IO;
using TorvaZa.ConnectedComponentsWorkbench.CCWSingletons;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using VsShellHost;
using ZalveLia.Acf.Control;
using ZalveLia.Acf.Core.Authoring;
using ZalveLia.ZalveLia5.Control.Iec61131;
using ZalveLia.ZalveLia5.DeviceManagement;

internal static class ShellProject
{
    /// <summary>Opens the project on the target (a 2080-LC50-24QWB when none is given); gives the resource.</summary>
    public static Isa5Resource Open(AcfCamProject project, Isa5Target target = null)
    {
        var resource = project.Add(new Isa5Configuration("Micro850", target ?? new Isa5Target("2080-LC50-24QWB"))).Add(new Isa5Resource("RES"));
        var solution = new AcfSolution(Path.ChangeExtension(project.Moniker, ".sln"));
        solution.Projects.Add(new AcfProject(project));
        ShellHost.Instance.Add(typeof(IAcfSolution), solution);
        var dte = new Dte();
        ShellHost.Instance.Add(typeof(EnvDTE.DTE), dte);
        CCWSingleton.Instance.AddServiceProvider(CCWSingleton.Provider_CCWBridgeManager, CCWBridgeManager.Instance);
        CCWBridgeManager.Instance.SetValue(CCWBridgeManagerConstants.MapfilePath, Path.GetDirectoryName(project.Moniker));
        CCWBridgeManager.Instance.SetValue(CCWBridgeManagerConstants.ApplicationObject, dte);
        CCWBridgeManager.Instance.SetValue(CCWBridgeManagerConstants.Micro800CamLibraryType, project.GetType());
        return resource;
    }

    /// <summary>A Micro850 project with the data types that variable names are checked against, its own and its target's.</summary>
    public static Isa5Resource OpenWithDataTypes(string moniker)
    {
        var project = new SELDALOR.Vsx.Micro800CamLibrary("Controller", moniker);
        project.DataTypes.Add(new AcfDataType("BOOL", AcfStandardDataType.Bool));
        project.DataTypes.Add(new AcfDataType("DINT", AcfStandardDataType.Dint));
        var target = new Isa5Target("2080-LC50-24QWB");
        target.DataTypes.Add(new AcfDataType("DINT", AcfStandardDataType.Dint));
        target.DataTypes.Add(new AcfDataType("TON", AcfStandardDataType.UserDefined));
        return Open(project, target);
    }
}

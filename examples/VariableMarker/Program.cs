// Plays the workbench host for the variable reference monitor (044): the Micro850 project open in the shell stand-in
// with the marking service among the shell's services, and a consumer (as a Modbus map or a data log, which register
// with VarRefMonitor.Instance) that adds, removes and replaces variable references; prints which variables are
// marked after each change. The monitor finds "name@POU" in the project through 158's AcfUtil.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SELDALOR.RunModeDownload.VariableMarker;
using VsShellHost;
using ZalveLia.Acf.Control;
using ZalveLia.CCW.RMD.Vsx;
using ZalveLia.ZalveLia5.Control;

class Program
{
    static void Main()
    {
        string folder = Path.Combine(Path.GetTempPath(), "VariableMarker");
        Directory.CreateDirectory(folder);
        var resource = ShellProject.Open(new SELDALOR.Vsx.Micro800CamLibrary("Controller", Path.Combine(folder, "Controller.ccwsln")));
        var marking = new RmdVariableMarking();
        ShellHost.Instance.Add(typeof(IRmdVariableMarking), marking);
        var dint = new AcfDataType("DINT", AcfStandardDataType.Dint);
        var pou = resource.Add(new AcfPou("MAIN"));
        var variables = new[] { pou.Add(new Isa5VariableProxy("count", dint)), pou.Add(new Isa5VariableProxy("speed", dint)), pou.Add(new Isa5VariableProxy("start", dint, AcfVariableKind.Input)) };
        var consumer = new Consumer();
        VarRefMonitor.Instance.Register(consumer);

        Action<string> show = step => Console.WriteLine("{0}: marked {1}", step, string.Join(", ", variables.Where(marking.IsMarkedVariable).Select(v => v.Name)));
        consumer.Raise(VarRefChangedAction.Add, new[] { "count@MAIN", "speed@MAIN", "start@MAIN" }, null);
        show("add count, speed, start");
        consumer.Raise(VarRefChangedAction.Add, new[] { "count@MAIN" }, null);
        consumer.Raise(VarRefChangedAction.Remove, new[] { "count@MAIN", "speed@MAIN" }, null);
        show("add count, remove count, speed");
        consumer.Raise(VarRefChangedAction.Replace, new[] { "speed@MAIN" }, new[] { "count@MAIN" });
        show("replace count by speed");
    }
}

class Consumer : IVariableConsumer
{
    public event VarRefChangedEventHandler VariableReferenceChanged;

    public IEnumerable<string> GetReferencedVariableName()
    {
        return Enumerable.Empty<string>();
    }

    public void Raise(VarRefChangedAction action, string[] names, string[] originalNames)
    {
        VariableReferenceChanged(this, new VarRefChangedEventArgs(action, names, originalNames));
    }
}

// Plays the workbench host for the variable reference monitor (044): a project in the workbench stand-in, its
// marking service handed in, and a consumer (as a Modbus map or a data log would be) that adds, removes and
// replaces variable references; prints which variables are marked after each change.
using System;
using System.Collections.Generic;
using System.Linq;
using SELDALOR.RunModeDownload.VariableMarker;
using ZalveLia.Acf;
using ZalveLia.Acf.Control;
using ZalveLia.CCW.RMD.Vsx;
using ZalveLia.ZalveLia5.Control;
using ZalveLia.ZalveLia5.Control.Iec61131;

class Program
{
    static void Main()
    {
        var resource = new Isa5Resource("RES");
        var dint = new AcfDataType("DINT", AcfStandardDataType.Dint);
        var pou = resource.Add(new AcfPou("MAIN"));
        var variables = new[] { pou.Add(new Isa5VariableProxy("count", dint)), pou.Add(new Isa5VariableProxy("speed", dint)), pou.Add(new Isa5VariableProxy("start", dint, AcfVariableKind.Input)) };
        var marking = new RmdVariableMarking();
        var consumer = new Consumer();
        new HostVarRefMonitor(resource, marking).Register(consumer);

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

// The host's part: hands in its marking service and finds "name@POU" in the open resource.
class HostVarRefMonitor : VarRefMonitor
{
    private readonly RmdVariableMarker marker;

    public HostVarRefMonitor(IAcfResource resource, IRmdVariableMarking marking)
    {
        marker = new HostVariableMarker(GetFilter(), marking, resource);
    }

    protected override RmdVariableMarker VariableMarker
    {
        get { return marker; }
    }
}

class HostVariableMarker : RmdVariableMarker
{
    private readonly IAcfResource resource;

    public HostVariableMarker(Func<IAcfVariable, bool> filter, IRmdVariableMarking marking, IAcfResource resource)
        : base(filter, marking)
    {
        this.resource = resource;
    }

    protected override IAcfVariable GetAcfVariable(string varName)
    {
        string[] parts = varName.Split('@');
        return resource.GetCollectionsItems<IAcfPou>().Single(p => p.Name == parts[1])
            .GetCollectionsItems<IAcfVariable>().SingleOrDefault(v => v.Name == parts[0]);
    }
}

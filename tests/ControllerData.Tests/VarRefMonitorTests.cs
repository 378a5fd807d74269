using System.Collections.Generic;
using System.Linq;
using SELDALOR.RunModeDownload.VariableMarker;
using Xunit;
using ZalveLia.Acf;
using ZalveLia.Acf.Control;
using ZalveLia.CCW.RMD.Vsx;
using ZalveLia.ZalveLia5.Control;
using ZalveLia.ZalveLia5.Control.Iec61131;

namespace ControllerData.Tests
{
    // VarRefMonitor (044) counts the references that consumers report and keeps the user variables of the
    // workbench stand-in's project marked while they are referenced.
    public class VarRefMonitorTests
    {
        [Fact]
        public void Monitor_keeps_a_user_variable_marked_while_references_remain()
        {
            RmdVariableMarker.ResetReferenceCount();
            var resource = new Isa5Resource("RES");
            var dint = new AcfDataType("DINT", AcfStandardDataType.Dint);
            var pou = resource.Add(new AcfPou("MAIN"));
            var count = pou.Add(new Isa5VariableProxy("count", dint));
            var start = pou.Add(new Isa5VariableProxy("start", dint, AcfVariableKind.Input));
            var marking = new RmdVariableMarking();
            var consumer = new Consumer();
            new ProjectVarRefMonitor(resource, marking).Register(consumer);

            consumer.Raise(VarRefChangedAction.Add, "count@MAIN", "start@MAIN", " ");
            consumer.Raise(VarRefChangedAction.Add, "count@MAIN");
            Assert.True(marking.IsMarkedVariable(count));
            Assert.False(marking.IsMarkedVariable(start));

            consumer.Raise(VarRefChangedAction.Remove, "count@MAIN");
            Assert.True(marking.IsMarkedVariable(count));

            consumer.Raise(VarRefChangedAction.Replace, new[] { "start@MAIN" }, new[] { "count@MAIN" });
            Assert.False(marking.IsMarkedVariable(count));
        }

        private class Consumer : IVariableConsumer
        {
            public event VarRefChangedEventHandler VariableReferenceChanged;

            public IEnumerable<string> GetReferencedVariableName()
            {
                return Enumerable.Empty<string>();
            }

            public void Raise(VarRefChangedAction action, params string[] names)
            {
                Raise(action, names, null);
            }

            public void Raise(VarRefChangedAction action, string[] names, string[] originalNames)
            {
                VariableReferenceChanged(this, new VarRefChangedEventArgs(action, names, originalNames));
            }
        }

        // Plays the workbench host: hands in its marking service and finds "name@POU" in the open resource.
        private class ProjectVarRefMonitor : VarRefMonitor
        {
            private readonly RmdVariableMarker marker;

            public ProjectVarRefMonitor(IAcfResource resource, IRmdVariableMarking marking)
            {
                marker = new ProjectVariableMarker(GetFilter(), marking, resource);
            }

            protected override RmdVariableMarker VariableMarker
            {
                get { return marker; }
            }
        }

        private class ProjectVariableMarker : RmdVariableMarker
        {
            private readonly IAcfResource resource;

            public ProjectVariableMarker(System.Func<IAcfVariable, bool> filter, IRmdVariableMarking marking, IAcfResource resource)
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
    }
}

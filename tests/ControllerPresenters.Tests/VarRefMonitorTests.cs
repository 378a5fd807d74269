using System.Collections.Generic;
using System.IO;
using System.Linq;
using SELDALOR.RunModeDownload.VariableMarker;
using VsShellHost;
using Xunit;
using ZalveLia.Acf.Control;
using ZalveLia.CCW.RMD.Vsx;
using ZalveLia.ZalveLia5.Control;

namespace ControllerPresenters.Tests
{
    // VarRefMonitor (044) counts the references that consumers (the Modbus map, data logs, recipes) report to its
    // instance and keeps the user variables of the project open in the shell marked while they are referenced,
    // through the shell's marking service.
    public class VarRefMonitorTests
    {
        [Fact]
        public void Monitor_keeps_a_user_variable_marked_while_references_remain()
        {
            string folder = Micro850.NewFolder();
            var resource = ShellProject.Open(new SELDALOR.Vsx.Micro800CamLibrary("Controller", Path.Combine(folder, "Controller.ccwsln")));
            var marking = new RmdVariableMarking();
            ShellHost.Instance.Add(typeof(IRmdVariableMarking), marking);
            // The reference counts are static, so counts left by other tests are cleared first.
            RmdVariableMarker.ResetReferenceCount();
            var dint = new AcfDataType("DINT", AcfStandardDataType.Dint);
            var pou = resource.Add(new AcfPou("MAIN"));
            var count = pou.Add(new Isa5VariableProxy("count", dint));
            var start = pou.Add(new Isa5VariableProxy("start", dint, AcfVariableKind.Input));
            var consumer = new Consumer();
            // Register must come before any Raise, because the monitor counts only through the
            // consumer's event.
            VarRefMonitor.Instance.Register(consumer);

            // The blank name is ignored. "start", an input, stays unmarked although it is
            // referenced.
            consumer.Raise(VarRefChangedAction.Add, "count@MAIN", "start@MAIN", " ");
            // "count" now has two references.
            consumer.Raise(VarRefChangedAction.Add, "count@MAIN");
            Assert.True(marking.IsMarkedVariable(count));
            Assert.False(marking.IsMarkedVariable(start));

            // One reference remains, so the mark stays.
            consumer.Raise(VarRefChangedAction.Remove, "count@MAIN");
            Assert.True(marking.IsMarkedVariable(count));

            // Replace moves the reference from "count" to "start". The count of "count" drops to
            // zero and its mark goes.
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
                // Has no handler until the consumer is registered, so Raise only works after
                // Register.
                VariableReferenceChanged(this, new VarRefChangedEventArgs(action, names, originalNames));
            }
        }
    }
}

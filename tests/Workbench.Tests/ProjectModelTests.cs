using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;
using Xunit;
using ZalveLia.Acf;
using ZalveLia.Acf.Control;
using ZalveLia.Acf.Control.Iec61131;
using ZalveLia.ZalveLia5.Control;
using ZalveLia.ZalveLia5.Control.Iec61131;

namespace Workbench.Tests
{
    // The project model of the workbench stand-in as AcfUtil (158) reads it: variables named by their scope.
    public class ProjectModelTests
    {
        [Fact]
        public void AcfUtil_names_global_local_and_member_variables_of_a_created_resource()
        {
            var config = new AcfConfiguration("Micro850");
            var resource = config.Add(new Isa5Resource("RES"));
            var dint = new AcfDataType("DINT", AcfStandardDataType.Dint);
            var global = resource.Add(new Isa5VariableProxy("EDT", dint));
            var pou = resource.Add(new AcfPou("MAIN"));
            var local = pou.Add(new Isa5VariableProxy("std", dint, AcfVariableKind.Input));
            var axis = pou.Add(new Isa5VariableProxy("ax", new AcfDataType("AXIS_REF", AcfStandardDataType.UserDefined)));
            var member = axis.Add(new Isa5VariableProxy("Pos", dint));

            Assert.Equal("EDT", AcfUtil.GetVariableName(global));
            // Local variables are named name@POU.
            Assert.Equal("std@MAIN", AcfUtil.GetVariableName(local));
            // A member is named parent.member@POU, and passing true gives the parent alone.
            Assert.Equal("ax.Pos@MAIN", AcfUtil.GetVariableName(member));
            Assert.Equal("ax@MAIN", AcfUtil.GetVariableName(member, true));
            // This goes by scope, not data type: both variables are DINT, but only the global
            // counts.
            Assert.True(AcfUtil.IsUserDefinedVar(global));
            Assert.False(AcfUtil.IsUserDefinedVar(local));
        }

        [Fact]
        public void AcfUtil_root_name_strips_members_and_indexes_but_keeps_the_pou()
        {
            // Indexes and members are stripped, but the @POU suffix stays.
            Assert.Equal("arr@MAIN", AcfUtil.GetVariableRootName("arr[2].x@MAIN"));
            Assert.Equal("st", AcfUtil.GetVariableRootName("st.a"));
            // A name of whitespace only throws ArgumentException.
            Assert.Throws<System.ArgumentException>(() => AcfUtil.GetVariableRootName(" "));
        }
    }
}

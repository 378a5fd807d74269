using EnvDTE;
using SELDALOR.CCWShellUtilities;
using TorvaZa.ConnectedComponentsWorkbench.CCWSingletons;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using VsShellHost;
using Xunit;
using ZalveLia.Acf;
using ZalveLia.Acf.Control;
using ZalveLia.Acf.Core.Authoring;
using ZalveLia.ZalveLia5.Control.Iec61131;
using ZalveLia.ZalveLia5.DeviceManagement;

namespace ConnectedController.Tests
{
    [Collection("Controller")]
    public class ShellUtilitiesTests
    {
        /// <summary>
        /// Opens the workbench's solution in the shell as the Micro800 package does: its Micro850 project, one
        /// configuration on the controller's target with a resource, handed out through the shell's DTE.
        /// </summary>
        public static void OpenProject(ShellHost shell, string moniker)
        {
            var project = new SELDALOR.Vsx.Micro800CamLibrary("Controller", moniker);
            project.DataTypes.Add(new AcfDataType("BOOL", AcfStandardDataType.Bool));
            project.DataTypes.Add(new AcfDataType("DINT", AcfStandardDataType.Dint));
            var target = new Isa5Target("2080-LC50-24QWB");
            target.DataTypes.Add(new AcfDataType("DINT", AcfStandardDataType.Dint));
            target.DataTypes.Add(new AcfDataType("TON", AcfStandardDataType.UserDefined));
            project.Add(new Isa5Configuration("Micro850", target)).Add(new Isa5Resource("RES"));
            var solution = new AcfSolution(System.IO.Path.ChangeExtension(moniker, ".sln"));
            solution.Projects.Add(new AcfProject(project));
            shell.Add(typeof(IAcfSolution), solution);
            var dte = new Dte();
            shell.Add(typeof(DTE), dte);
            CCWBridgeManager.Instance.SetValue(CCWBridgeManagerConstants.ApplicationObject, dte);
            CCWBridgeManager.Instance.SetValue(CCWBridgeManagerConstants.Micro800CamLibraryType, typeof(SELDALOR.Vsx.Micro800CamLibrary));
        }

        [Fact]
        public void TheShellUtilitiesAreFoundThroughTheSingleton()
        {
            CCWShellUtilities utilities = CCWShellUtilities.Instance;
            Assert.Same(utilities, CCWSingleton.Instance.GetServiceProvider(CCWSingleton.Provider_CCWShellUtilities));
        }

        // The name is checked against the project's data types, the target's and the resource's variable rules.
        [Fact]
        public void ValidateVariableCreationAcceptsAGoodNameAndRefusesABadOne()
        {
            string error;
            Assert.Equal(ZalveLia_RESULT.ZalveLia_RESULT_OK, CCWShellUtilities.Instance.ValidateVariableCreation("Motor_Speed", "dint", out error));
            Assert.Null(error);
            CCWShellUtilities.Instance.ValidateVariableCreation("ton", "DINT", out error);
            Assert.Equal("Variable name cannot be a DataType!", error);
            CCWShellUtilities.Instance.ValidateVariableCreation("1st", "BOOL", out error);
            Assert.Equal("'1st' is not a valid identifier.", error);
            CCWShellUtilities.Instance.ValidateVariableCreation("Motor_Speed", "TON", out error);
            Assert.Equal("Invalid DataType!", error);
        }
    }
}

using System.IO;
using System.Windows.Input;
using SELDALOR.CCWShellUtilities;
using SELDALOR.Vsx;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.Helpers;
using VsShellHost;
using Xunit;
using ZalveLia.Acf;
using ZalveLia.Acf.Control;
using ZalveLia.Workbench.Aam.Dictionary;
using ZalveLia.ZalveLia5.Control;

namespace ControllerPresenters.Tests
{
    // The datalog and recipe pages' add-variable button (136) handing on the variable picked in the workbench's
    // dictionary through the shell utilities (004). The pages' base holds WPF members, whose reflection doesn't load
    // here: a page stands in for them, and the button is made as the pages' Initialize makes it.
    public class AddVariableCommandTests
    {
        private class Page : DatalogRecipeCommandViewModel
        {
            public string Added;
            public override void AddVariable(string variableName, string acfType) { Added = variableName + " " + acfType; }
        }

        // The workbench's variable selection dialog, answering with the variable the user picks.
        private class Picker : IWbVariableSelectorManager, IAcfVariableAccess
        {
            public IAcfVariable Variable { get; set; }
            public IAcfDataType DataType { get { return Variable.DataType; } }
            public IAcfCollection<ZalveLia.Acf.Control.Imperative.IAcfExpression> Statements { get { return null; } }
            public IAcfElementAccess ShowSelectionDialog(IAcfElement scope, IAcfElementAccess current, bool allowComplex, WbVisibleGridType grids) { return this; }
        }

        [Fact]
        public void The_variable_picked_in_the_dictionary_is_added_to_the_page()
        {
            string folder = Micro850.NewFolder();
            var project = new Micro800CamLibrary("Controller", Path.Combine(folder, "Controller.ccwsln"));
            var dint = new AcfDataType("DINT", AcfStandardDataType.Dint);
            project.DataTypes.Add(dint);
            var speed = ShellProject.Open(project).Add(new Isa5VariableProxy("Motor_Speed", dint));
            ShellHost.Instance.Add(typeof(IWbVariableSelectorManager), new Picker { Variable = speed });
            Assert.NotNull(CCWShellUtilities.Instance);
            var page = new Page();
            var button = (ICommand)System.Activator.CreateInstance(typeof(Page).BaseType.Assembly.GetType(typeof(Page).BaseType.Namespace + ".AddVariableCommand"), page);

            button.Execute(null);

            Assert.Equal("Motor_Speed DINT", page.Added);
        }
    }
}

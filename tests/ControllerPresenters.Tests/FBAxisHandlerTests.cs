using System.IO;
using System.Linq;
using SELDALOR.CCWShellUtilities;
using SELDALOR.Vsx;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.ViewModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using Xunit;
using ZalveLia.Acf.Control;

namespace ControllerPresenters.Tests
{
    // The feedback axis handler (136) creating its project variables through the shell utilities' motion part (004).
    public class FBAxisHandlerTests
    {
        [Fact]
        public void Feedback_axis_variables_are_created_after_the_motion_diagnostic_variable()
        {
            string folder = Micro850.NewFolder();
            var project = new Micro800CamLibrary("Controller", Path.Combine(folder, "Controller.ccwsln"));
            project.DataTypes.Add(new AcfDataType("MOTION_DIAG", AcfStandardDataType.UserDefined));
            project.DataTypes.Add(new AcfDataType("FB_AXIS_REF", AcfStandardDataType.UserDefined));
            var resource = ShellProject.Open(project);
            Assert.NotNull(CCWShellUtilities.Instance);

            // Only the axis's name and logical id are read here; its motion defaults come from a controller database.
            // The second axis finds the motion diagnostic variable there already (a warning, kept as success).
            foreach (string name in new[] { "FB_Axis1", "FB_Axis2" })
            {
                var axis = (FBAxis)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(FBAxis));
                axis.Name = name;
                new FBAxisHandler().CreateFeedbackAxisVariable(axis);
            }

            var variables = ((IAcfVariableCollectionProvider)resource).Variables;
            Assert.Equal(new[] { "_MOTION_DIAG", "FB_Axis1", "FB_Axis2" }, variables.Select(v => v.Name).ToArray());
            Assert.Equal("FB_AXIS_REF", variables.Last().DataType.Name);
        }
    }
}

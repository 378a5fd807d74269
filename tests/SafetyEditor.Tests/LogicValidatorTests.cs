using System.Collections.Generic;
using TORLELIX.SLE.Globalization;
using TORLELIX.SLE.Interfaces;
using TORLELIX.SLE.Model;
using TORLELIX.SLE.SafetyLogicValidator;
using Xunit;

namespace SafetyEditor.Tests
{
    /// <summary>
    /// Tests in this collection share the registered project and services, so they never run in
    /// parallel.
    /// </summary>
    [Collection("Belmemex services")]
    public class LogicValidatorTests
    {
        private static SafetyLogicEditorModelV7 ValidLogic()
        {
            // The project is registered before the model is created and the logic is built on it.
            SafetyLogicSetup.RegisterProject();
            SafetyLogicEditorModelV7 model = SafetyLogicSetup.CreateActiveModel();
            SafetyLogicSetup.BuildLogic(model);
            return model;
        }

        [Fact]
        public void ConnectedLogicHasNoErrors()
        {
            SafetyLogicEditorModelV7 model = ValidLogic();

            Assert.Empty(new LogicValidatorV7().Validate(model));
        }

        [Fact]
        public void UnconnectedSmfOutputIsReportedAtItsRow()
        {
            SafetyLogicEditorModelV7 model = ValidLogic();
            // Clearing these parameters for the first SMF leaves its output unconnected.
            model.AppConfigPart1.SetLLAParams(null, 0);

            List<ValidationError> errors = new LogicValidatorV7().Validate(model);

            ValidationError error = Assert.Single(errors);
            // The row is the zero-based index, while the message numbers the function from 1.
            Assert.Equal(0, error.Row);
            Assert.Equal(string.Format(SafetyLogicEditorValidatorRes.SMFUnconnectedOutputCaption, 1, "E-Stop"), error.Message);
        }

        [Fact]
        public void MissingInputsTestSourceNameAndSofInputAreEachReported()
        {
            SafetyLogicEditorModelV7 model = ValidLogic();
            SMFParams smf = model.AppConfigPart1.GetSMFParams(0);
            // Zeroing these two parameters takes away the SMF input and test source A.
            smf.Param4 = 0;
            smf.Param0 = 0;
            // An alias the validator rejects as a name.
            model.FBAliasConfig.SetSOFAlias(0, "1st output");
            model.AppConfigPart2.GetSOFParams(0).Param0 = (byte)UnusedType.NotConfigred;

            List<string> messages = new LogicValidatorV7().Validate(model).ConvertAll(e => e.Message);

            // Four errors, in this order: SMF input, test source, SOF name, SOF input.
            Assert.Equal(4, messages.Count);
            Assert.Equal(string.Format(SafetyLogicEditorValidatorRes.SMFInputNotDefinedCaption, 1, "E-Stop", 1), messages[0]);
            Assert.Equal(string.Format(SafetyLogicEditorValidatorRes.TestSourceANotDefinedCaption, 1, "E-Stop"), messages[1]);
            // StartsWith, because the name message goes on past the formatted part.
            Assert.StartsWith(string.Format(SafetyLogicEditorValidatorRes.SOFInvalidNameCaption, 1, "Safety Output", string.Empty), messages[2]);
            Assert.Equal(string.Format(SafetyLogicEditorValidatorRes.SOFInputNotDefinedCaption, 1, "Safety Output"), messages[3]);
        }
    }
}

using SELDALOR.CCWShellUtilities;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using Xunit;

namespace ConnectedController.Tests
{
    /// <summary>
    /// Test classes in the "Controller" collection never run in parallel with one another.
    /// </summary>
    [Collection("Controller")]
    public class ShellUtilitiesTests
    {
        // The name is checked against the project's data types, the target's and the resource's variable rules.
        [Fact]
        public void ValidateVariableCreationAcceptsAGoodNameAndRefusesABadOne()
        {
            string error;
            Assert.Equal(ZalveLia_RESULT.ZalveLia_RESULT_OK, CCWShellUtilities.Instance.ValidateVariableCreation("Motor_Speed", "dint", out error));
            Assert.Null(error);
            // "ton" in lower case is still refused as a data type name, while "dint" is accepted
            // as a type above, so both checks ignore case.
            CCWShellUtilities.Instance.ValidateVariableCreation("ton", "DINT", out error);
            Assert.Equal("Variable name cannot be a DataType!", error);
            CCWShellUtilities.Instance.ValidateVariableCreation("1st", "BOOL", out error);
            Assert.Equal("'1st' is not a valid identifier.", error);
            CCWShellUtilities.Instance.ValidateVariableCreation("Motor_Speed", "TON", out error);
            Assert.Equal("Invalid DataType!", error);
        }
    }
}

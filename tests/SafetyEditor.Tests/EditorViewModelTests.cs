using System;
using System.Linq;
using TORLELIX.SLE.Interfaces;
using TORLELIX.SLE.Model;
using TORLELIX.SLE.ViewModel;
using Xunit;

namespace SafetyEditor.Tests
{
    public class EditorViewModelTests
    {
        /// <summary>
        /// The editor creates each block's parameter view model by the name the definition gives
        /// (FunctionBlockVM.CreateParamsConfigVM); only reflection here, no WPF object is made.
        /// </summary>
        [Theory]
        [InlineData("CR30_FunctionDef_V6")]
        [InlineData("CR30_FunctionDef_V8")]
        public void EveryDefinitionNamesAParameterViewModelThatTakesItsBlock(string definitionKey)
        {
            // The key chooses which version of the function definitions is parsed.
            SafetyFunctionDefinitionParser parser = new SafetyFunctionDefinitionParser(definitionKey);
            // Only blocks shown in the toolbox are checked.
            var blocks = parser.Groups.SelectMany(g => g.Categories).SelectMany(c => c.Children)
                               .Where(b => b.ShowInToolbox).ToList();

            Assert.NotEmpty(blocks);
            foreach (IFunctionBlock block in blocks)
            {
                // The view model type is looked up in the editor's assembly by the name the
                // definition gives.
                Type vmType = typeof(FunctionBlockVM).Assembly.GetType(block.ViewModelDesc ?? string.Empty);
                // The block's displayed name is the failure message, so a failure names the block.
                Assert.True(vmType != null && typeof(FBParamsConfigVMBase).IsAssignableFrom(vmType) && !vmType.IsAbstract, block.DisplayedName);
                // The editor builds the view model through a one-argument constructor taking the
                // block's view model.
                Assert.Contains(vmType.GetConstructors(), c => c.GetParameters().Length == 1
                                && typeof(FunctionBlockVM).IsAssignableFrom(c.GetParameters()[0].ParameterType));
            }
        }
    }
}

/*
 * Exercises the recipe editor's view models against a newly started bridge. Each test builds a
 * RecipeViewModel on the bridge and creates or changes a recipe through a RecipeVM. It then checks
 * the result through a second RecipeViewModel loaded from the bridge, or through a new RecipeVM,
 * so that only what reached the bridge counts. The dataset rename test also registers the bridge
 * with ShellHost, where the dataset view model looks for it.
 */
using System.Collections.Generic;
using System.Linq;
using JALROTIX.CommonLibrary.Runtime.RecipeManager;
using JALROTIX.PVcBridgePackage.Interfaces;
using JALROTIX.PVcBridgePackage.Interfaces.PVcRecipeManager;
using JALROTIX.PVcBridgePackage.Services;
using JALROTIX.PVcRecipePackage.ViewModel;
using VsShellHost;
using Xunit;

namespace PanelDesigner.Tests
{
    /// <summary>The recipe editor's view models over the bridge, as the recipe editor joins them.</summary>
    [Collection("Shell")]
    public class RecipeTests
    {
        [Fact]
        public void RecipeWithTwoIngredientsReadsBack()
        {
            PVcBridgeServices bridge = BridgeTests.StartBridge();
            // The same bridge object is passed for both constructor parameters, since it
            // implements both of the types the constructor takes.
            var editor = new RecipeViewModel(bridge, bridge);
            Recipe recipe = editor.CreateRecipe();
            var created = new RecipeVM(editor, recipe);
            // Both calls must report success; these two ingredients are what the later count of 2
            // checks.
            Assert.True(created.AddIngredient());
            Assert.True(created.AddIngredient());

            // A second view model fills itself from the bridge with LoadRuntimeData, and Single
            // fails the test unless exactly one recipe comes back.
            var reread = new RecipeViewModel(bridge, bridge);
            Assert.True(reread.LoadRuntimeData());
            RecipeVM read = reread.Recipes.Single();
            Assert.Equal(recipe.Name, read.Name);
            List<IngredientVM> ingredients = read.QueryIngredients();
            Assert.Equal(2, ingredients.Count);
            // Both ingredients need names that are non-empty and different: Distinct folds a
            // repeated name and Count skips null or empty ones, so the names "A" and "A" would
            // give 1 and fail.
            Assert.Equal(2, ingredients.Select(i => i.Name).Distinct().Count(n => !string.IsNullOrEmpty(n)));
        }

        [Fact]
        public void ClearedStatusTagReadsBackEmpty()
        {
            PVcBridgeServices bridge = BridgeTests.StartBridge();
            var editor = new RecipeViewModel(bridge, bridge);
            var created = new RecipeVM(editor, editor.CreateRecipe());
            // The tag is set and then cleared, and the reread value must be exactly "": a kept
            // "Tag1" or a null would fail the final assert.
            created.StatusTag = "Tag1";
            created.StatusTag = "";

            var reread = new RecipeViewModel(bridge, bridge);
            Assert.True(reread.LoadRuntimeData());
            Assert.Equal("", reread.Recipes.Single().StatusTag);
        }

        [Fact]
        public void DeletingTheSelectedDatasetSelectsOneThatRemains()
        {
            PVcBridgeServices bridge = BridgeTests.StartBridge();
            var editor = new RecipeViewModel(bridge, bridge);
            Recipe recipe = editor.CreateRecipe();
            int id;
            // Datasets are added straight through the bridge's IPVcRecipeManager interface; the
            // second call overwrites id, and the value is not used.
            Assert.True(((IPVcRecipeManager)bridge).AddDataset(recipe.Id, out id));
            Assert.True(((IPVcRecipeManager)bridge).AddDataset(recipe.Id, out id));
            var vm = new RecipeVM(editor, recipe);
            DatasetVM last = vm.GetDatasetList().Last();
            // The last dataset is selected and then deleted, which is the case under test:
            // afterwards the selection must be a dataset still in the list, so a lingering
            // reference to the deleted one fails Contains.
            vm.SelectedDataset = last;

            Assert.True(vm.DeleteDataset(last));
            Assert.Contains(vm.SelectedDataset, vm.GetDatasetList());
        }

        [Fact]
        public void DatasetRenamedToAFreeNameReadsBack()
        {
            // The dataset view model reaches the bridge through the shell's global services.
            PVcBridgeServices bridge = BridgeTests.StartBridge();
            ShellHost.Instance.Add(typeof(SPVcBridgeServices), bridge);
            var editor = new RecipeViewModel(bridge, bridge);
            Recipe recipe = editor.CreateRecipe();
            int id;
            Assert.True(((IPVcRecipeManager)bridge).AddDataset(recipe.Id, out id));
            // The rename is made on one RecipeVM and checked through a new RecipeVM over the same
            // recipe, so a name held only by the first view model's dataset would not pass.
            new RecipeVM(editor, recipe).GetDatasetList().Last().Name = "Batch_A";

            Assert.Contains("Batch_A", new RecipeVM(editor, recipe).GetDatasetList().Select(d => d.Name));
        }
    }
}

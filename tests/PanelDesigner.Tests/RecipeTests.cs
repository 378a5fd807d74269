using System.Collections.Generic;
using System.Linq;
using JALROTIX.CommonLibrary.Runtime.RecipeManager;
using JALROTIX.PVcBridgePackage.Services;
using JALROTIX.PVcRecipePackage.ViewModel;
using Xunit;

namespace PanelDesigner.Tests
{
    /// <summary>The recipe editor's view models over the bridge, as the recipe editor joins them.</summary>
    public class RecipeTests
    {
        [Fact]
        public void RecipeWithTwoIngredientsReadsBack()
        {
            PVcBridgeServices bridge = BridgeTests.StartBridge();
            var editor = new RecipeViewModel(bridge, bridge);
            Recipe recipe = editor.CreateRecipe();
            var created = new RecipeVM(editor, recipe);
            Assert.True(created.AddIngredient());
            Assert.True(created.AddIngredient());

            var reread = new RecipeViewModel(bridge, bridge);
            Assert.True(reread.LoadRuntimeData());
            RecipeVM read = reread.Recipes.Single();
            Assert.Equal(recipe.Name, read.Name);
            List<IngredientVM> ingredients = read.QueryIngredients();
            Assert.Equal(2, ingredients.Count);
            Assert.Equal(2, ingredients.Select(i => i.Name).Distinct().Count(n => !string.IsNullOrEmpty(n)));
        }
    }
}

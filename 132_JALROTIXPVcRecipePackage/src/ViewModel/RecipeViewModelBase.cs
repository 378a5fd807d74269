using System.Collections.Generic;

using JALROTIX.PVcBridgePackage.Interfaces;
using JALROTIX.PVcBridgePackage.Interfaces.PVcRecipeManager;
using JALROTIX.PVcBridgePackage.Interfaces.PVcTagManager;
using JALROTIX.CommonLibrary.Runtime.RecipeManager;



namespace JALROTIX.PVcRecipePackage.ViewModel
{
    /// <summary>
    /// Class RecipeViewModelBase
    /// </summary>
    public class RecipeViewModelBase
    {
        /// <summary>
        /// instance of the runtime tag manager service
        /// </summary>
        protected IPVcTagManager _tagService;
        /// <summary>
        /// instance of the runtime recipe manager service
        /// </summary>
        protected IPVcRecipeManager _recipeService;
        /// <summary>
        /// A flag which indicates in the view the recipe should be edited
        /// </summary>
        protected bool _isViewEditable;
	

        /// <summary>
        /// Initializes the run-time services.
        /// </summary>
        /// <returns></returns>
        public bool InitRuntimeService()
        {
            // Both services are looked up under the same service type and cast to different
            // interfaces, so one registered object must implement both.
            IPVcTagManager tagSvc = Microsoft.VisualStudio.Shell.Package.GetGlobalService(
                typeof(SPVcBridgeServices)) as IPVcTagManager;
            if (tagSvc == null)
            {
                // Returning false on the first failure leaves _recipeService unset, and later
                // calls through it would then throw.
                return false;
            }
            _tagService = tagSvc;

            IPVcRecipeManager recipeSvc = Microsoft.VisualStudio.Shell.Package.GetGlobalService(
                typeof(SPVcBridgeServices)) as IPVcRecipeManager;
            if (recipeSvc == null)
            {
                return false;
            }
            _recipeService = recipeSvc;
            return true;
        }


        /// <summary>
        /// Gets the recipe service.
        /// </summary>
        /// <value>The recipe service.</value>
        public IPVcRecipeManager RecipeService
        {
            get { return _recipeService; }
        }


        /// <summary>
        /// Creates the recipe.
        /// </summary>
        /// <returns>Recipe.</returns>
        public Recipe CreateRecipe()
        {
            int id;
            // Returns null when the runtime refuses to create a recipe; the recipe object is then
            // read back by the id it assigned.
            if (_recipeService.CreateRecipe(out id))
            {
                Recipe recipe;
                _recipeService.GetRecipe(id, out recipe);

                return recipe;
            }
            return null;
        }


        /// <summary>
        /// Deletes the recipe.
        /// </summary>
        /// <param name="recipe">The recipe.</param>
        public void DeleteRecipe(RecipeVM recipe)
        {
            _recipeService.DeleteRecipe(recipe.Id);
        }


        /// <summary>
        /// Gets the available tags.
        /// </summary>
        /// <returns></returns>
        public List<string> GetAvailableTags()
        {
            // Whatever list GetAllTagNames hands back is returned, which may be null.
            List<string> tagList = null;

            this._tagService.GetAllTagNames(out tagList);

            return tagList;
        }
    }
}

/*
 * Moves recipe ingredients through the system clipboard as plain text, one ingredient per line.
 * CopyToClipboard writes each IngredientVM's ToString form followed by a newline.
 * CopyFromClipboard splits the text on newlines and fills a newly added ingredient from each
 * non-empty line with FromString, capping the recipe at 50 ingredients. The text format is
 * whatever IngredientVM's ToString and FromString agree on.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;

namespace JALROTIX.PVcRecipePackage.ViewModel
{
    public static class ClipboardHelper
    {
        /// <summary>
        /// Determines whether [is clipboard empty].
        /// </summary>
        /// <returns>
        ///   <c>true</c> if [is clipboard empty]; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsClipboardEmpty()
        {
            IDataObject clipboardObject = Clipboard.GetDataObject();
            // Counts as empty whenever no text format is present, even if the clipboard holds data
            // in other formats.
            return !clipboardObject.GetDataPresent(DataFormats.Text);
        }

        /// <summary>
        /// Copies to clipboard.
        /// </summary>
        /// <param name="ingredients">The ingredients.</param>
        public static bool CopyToClipboard(List<IngredientVM> ingredients)
        {
            DataObject recipeObject = new DataObject();

            StringBuilder sb = new StringBuilder();
            foreach (IngredientVM vm in ingredients)
            {
                string item = vm.ToString();
                sb.Append(item);
                sb.Append('\n');
            }

            recipeObject.SetText(sb.ToString());
            // Passing true keeps the text on the clipboard after the application exits.
            Clipboard.SetDataObject(recipeObject, true);
            return true;
        }

        /// <summary>
        /// Copies from clipboard.
        /// </summary>
        /// <param name="target">The target.</param>
        public static int CopyFromClipboard(RecipeVM target)
        {
            List<string> ingredients = new List<string>();

            IDataObject clipboardObject = Clipboard.GetDataObject();
            if (clipboardObject.GetDataPresent(DataFormats.Text))
            {
                string data = clipboardObject.GetData(DataFormats.Text).ToString(); 
                // Split keeps empty pieces, so the trailing newline written by CopyToClipboard
                // leaves a final empty string, which the loop skips.
                ingredients.AddRange(data.Split(new char[] { '\n' }));
            }

            int index = 0;
            int ingredientCount = target.Ingredients.Count;
            // A recipe already at 50 ingredients takes nothing and returns 0.
            if (ingredientCount >= 50)
                return index;

            int id;
            foreach (string ingredient in ingredients)
            {
                if (string.IsNullOrEmpty(ingredient))
                    continue;
               
                id = 0;
                // AddIngredient creates an ingredient in the recipe manager and returns its id;
                // that ingredient is then fetched and filled from the clipboard line.
                if (target.RecipeManager.AddIngredient(target.Id, out id))
                {
                    JALROTIX.CommonLibrary.Runtime.RecipeManager.Ingredient tempIngredient;
                    target.RecipeManager.GetIngredient(target.Id, id, out tempIngredient);
                    var vm = new IngredientVM(target, tempIngredient);
                    vm.FromString(ingredient);

                    index++;
                }

                // Counts attempts whether or not the add succeeded. Example: with 48 ingredients
                // and 4 lines, the first two adds bring the count to 50 and the loop stops,
                // returning 2.
                ingredientCount++;
                if (ingredientCount >= 50)
                    break;
            }
            // Number of ingredients actually added, which can be less than the attempts counted
            // toward the cap.
            return index;
        }
    }
}

using System;
using System.Linq;
using System.Text.RegularExpressions;

using JALROTIX.PVcBridgePackage.Interfaces.PVcTagManager;

namespace JALROTIX.PVcRecipePackage.ViewModel
{
    /// <summary>
    /// The class used to validate recipe properties
    /// </summary>
    public class RecipeValidator
    {
        /// <summary>
        /// Maximum Recipe number
        /// </summary>
        public const int MAX_RECIPE_NUMBER = 50;
        /// <summary>
        /// Maximum Dataset number
        /// </summary>
        public const int MAX_DATASET_NUMBER = 50;
        /// <summary>
        /// Maximum Ingredient number
        /// </summary>
        public const int MAX_INGREDIENT_NUMBER = 50;


        /// <summary>
        /// Validates the name of the recipe
        /// </summary>
        /// <param name="vm">The vm.</param>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        public static string ValidateRecipeName(RecipeVM vm, string name)
        {
            // Returns null when the name is acceptable, otherwise the first failing rule's
            // message; rules are checked in order empty, length, characters, duplicate.
            string message = null;

            // Not empty
            if (name == string.Empty)
            {
                message = PVcRecipePkgStrRes.InvalidRecipeNameMessage;
            }

            // less than 32 chars
            else if (name.Length > 31)
            {
                message = PVcRecipePkgStrRes.MaximumRecipeNameMessage;
            }

            // valid chars
            else if (!IsValidChars(name))
            {
                message = PVcRecipePkgStrRes.InvalidRecipeNameMessage;
            }

            // not same name
            else
            {
                // The duplicate check compares vm.Name, not the name argument, so it sees a clash
                // only once the new name has been stored on vm.
                foreach (RecipeVM rvm in vm.Parent.Recipes)
                {
                    // Entries with the same Id are skipped so that a recipe does not clash with
                    // itself.
                    if (rvm.Id != vm.Id && rvm.Name == vm.Name)
                    {
                        message = PVcRecipePkgStrRes.RecipeWithTheSameNameAlreadyExists;
                        break;
                    }
                }
            }

            return message;
        }


        /// <summary>
        /// Validates the file name of the recipe
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="recipeVM">The recipe vm.</param>
        /// <returns></returns>
        public static string ValidateRecipeFileName(string name, RecipeVM recipeVM)
        {
            // Same rule order as ValidateRecipeName, with a separate length message for file
            // names.
            string message = null;

            // Not empty
            if (name == string.Empty)
            {
                message = PVcRecipePkgStrRes.InvalidRecipeNameMessage;
            }

            // less than 32 chars
            else if (name.Length > 31)
            {
                message = PVcRecipePkgStrRes.MaximumRecipeFileNameMessage;
            }

            // valid chars
            else if (!IsValidChars(name))
            {
                message = PVcRecipePkgStrRes.InvalidRecipeNameMessage;
            }

            // not same name
            else
            {
                // Like the name check, this compares recipeVM.FileName rather than the name
                // argument.
                foreach (RecipeVM rvm in recipeVM.Parent.Recipes)
                {
                    if (rvm.Id != recipeVM.Id && rvm.FileName == recipeVM.FileName)
                    {
                        message = PVcRecipePkgStrRes.RecipeWithTheSameFilenameAlreadyExists;
                        break;
                    }
                }
            }

            return message;
        }


        /// <summary>
        /// Validates the name of the dataset
        /// </summary>
        /// <param name="recipe">The recipe.</param>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        public static string ValidateDatasetName(RecipeVM recipe, string name)
        {
            // not empty
            if (string.IsNullOrEmpty(name))
            {
                // Unlike the recipe checks, null is treated like empty here instead of reaching
                // the Length call.
                return PVcRecipePkgStrRes.InvalidDSNameError;
            }

            // only A-Z, a-z, 0-9, -_ are valid
            Regex regex = new Regex(@"^[a-zA-Z0-9_-]*$");
            // The pattern allows only ASCII letters, digits, underscore and hyphen; the character
            // set differs from IsValidChars.
            if(!regex.IsMatch(name))
            {
                return PVcRecipePkgStrRes.InvalidDSNameError;
            }

            // test the reduplication between DatasetList
            if (recipe.DatasetList.Count(o => o.Name == name) > 1)
            {
                // The dataset being renamed already holds the name, so only a second dataset
                // with it counts.
                return PVcRecipePkgStrRes.DuplicateDSNameError;
            }
            
            return null;
        }


        /// <summary>
        /// Validates the ingredient name.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        public static string ValidateIngredientName(IngredientVM data, string name)
        {
            string message = null;

            // Null and empty names both get the invalid-property message.
            if (!string.IsNullOrEmpty(name))
            {
                // to ensure only one ingredient has this name
                if (data.Parent.Ingredients.Count(o => o.Name == name) > 1)
                {
                    message = PVcRecipePkgStrRes.IngredientNameMustBeUnique;
                }
            }
            else
            {
                message = PVcRecipePkgStrRes.IngredientContainsInvalidProperty;
            }

            return message;
        }


        /// <summary>
        /// Validates the ingredient tag.
        /// </summary>
        /// <param name="tag">The tag.</param>
        /// <returns></returns>
        public static string ValidateIngredientTag(string tag)
        {
            return null;
        }


        /// <summary>
        /// Validates the ingredient data type.
        /// </summary>
        /// <param name="ingredient">The ingredient.</param>
        /// <returns></returns>
        public static string ValidateIngredientDataType(IngredientVM ingredient)
        {
            return null;
        }


        /// <summary>
        /// Validates the ingredient minimum value.
        /// </summary>
        /// <param name="ingredient">The ingredient.</param>
        /// <returns></returns>
        public static string ValidateIngredientMinValue(IngredientVM ingredient)
        {
            // if the insgredient type if string, the min and max values should not be checked
            if (ingredient.DataType == IngredientDataType.String)
            {
                // String ingredients carry no limits, so there is nothing to check.
                return null;
            }

            if (!ingredient.MinValue.HasValue)
            {
                return null;
            }

            // check overflow
            if( ingredient.MinValue > Double.MaxValue ||
                ingredient.MinValue < Double.MinValue)
            {
                return PVcRecipePkgStrRes.InvalidMinValue;
            }

            // check relative size with maxValue
            if (ingredient.MaxValue.HasValue)
            {
                // Equal limits are accepted; only a minimum strictly above the maximum fails.
                if (ingredient.MinValue > ingredient.MaxValue)
	            {
                    return PVcRecipePkgStrRes.InvalidMinValue;
	            }
            }
            
            return null;
        }

        /// <summary>
        /// Validates the ingredient maximum value.
        /// </summary>
        /// <param name="ingredient">The ingredient.</param>
        /// <returns></returns>
        public static string ValidateIngredientMaxValue(IngredientVM ingredient)
        {
            // if the insgredient type if string, the min and max values should not be checked
            if (ingredient.DataType == IngredientDataType.String)
            {
                // String ingredients carry no limits, so there is nothing to check.
                return null;
            }

            if (!ingredient.MaxValue.HasValue)
            {
                return null;
            }

            // check overflow
            if (ingredient.MaxValue > Double.MaxValue ||
                ingredient.MaxValue < Double.MinValue)
            {
                return PVcRecipePkgStrRes.InvalidMaxValue;
            }

            // check relative size with minValue
            if (ingredient.MinValue.HasValue)
            {
                // Equal limits are accepted; only a maximum strictly below the minimum fails.
                if (ingredient.MaxValue < ingredient.MinValue)
                {
                    return PVcRecipePkgStrRes.InvalidMaxValue;
                }
            }

            return null;
        }


        /// <summary>
        /// Validates the ingredient value.
        /// </summary>
        /// <param name="ingredient">The ingredient.</param>
        /// <returns></returns>
        public static string ValidateIngredientValue(IngredientVM ingredient)
        {
            // if the insgredient type if numerical, the value must be legal
            if (ingredient.DataType == IngredientDataType.Numeric)
            {
                // double.TryParse reports failure through its return value, so text such as
                // "abc" is reported as an illegal value.
                try
                {
                    double value = 0;
                    if (!double.TryParse(ingredient.Value, out value))
                    {
                        return PVcRecipePkgStrRes.IllegalDatasetValue;
                    }
                }
                catch (Exception)
                {
                    return PVcRecipePkgStrRes.IllegalDatasetValue;
                }
            }

            // String ingredients accept any text.
            return null;
        }


        /// <summary>
        /// Determines whether the specified text has valid chars.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <returns>
        /// 	<c>true</c> if the specified text is valid; otherwise, <c>false</c>.
        /// </returns>
        private static bool IsValidChars(string text)
        {
            // An empty string yields true; callers reject empty names before calling this.
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];

                // flags for the category of the char
                bool isDigit = false;
                bool isSymbol = false;
                bool isAlpha = false;

                // include a digit
                if (c == '0' || c == '1' || c == '2' || c == '3' || c == '4' ||
                    c == '5' || c == '6' || c == '7' || c == '8' || c == '9')
                {
                    isDigit = true;
                }
                // include a symbol "$ ' @ ! ( ) _ , -"
                else if
                    (c == '$' || c == '\'' || c == '!' ||
                     c == '(' || c == ')' || c == '@' ||
                     c == '_' || c == ',' || c == '-')
                {
                    isSymbol = true;
                }
                // include a alpha "a-z A-Z"
                if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z'))
                {
                    isAlpha = true;
                }

                if (!isDigit && !isSymbol && !isAlpha)
                {
                    return false;
                }
            }

            return true;
        }
    }
}

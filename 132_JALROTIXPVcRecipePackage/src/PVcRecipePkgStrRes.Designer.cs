using System.Globalization;
using System.Resources;

namespace JALROTIX.PVcRecipePackage
{
    /// <summary>
    /// Strings of this package.
    /// </summary>
    public class PVcRecipePkgStrRes
    {
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        public static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new ResourceManager("JALROTIX.PVcRecipePackage.PVcRecipePkgStrRes", typeof(PVcRecipePkgStrRes).Assembly);
                return resourceMan;
            }
        }

        public static CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        public static string Confirm
        {
            get { return ResourceManager.GetString("Confirm", resourceCulture); }
        }

        public static string DataType
        {
            get { return ResourceManager.GetString("DataType", resourceCulture); }
        }

        public static string DatasetDeleteConfirm
        {
            get { return ResourceManager.GetString("DatasetDeleteConfirm", resourceCulture); }
        }

        public static string DuplicateDSNameError
        {
            get { return ResourceManager.GetString("DuplicateDSNameError", resourceCulture); }
        }

        public static string Error
        {
            get { return ResourceManager.GetString("Error", resourceCulture); }
        }

        public static string IllegalDatasetValue
        {
            get { return ResourceManager.GetString("IllegalDatasetValue", resourceCulture); }
        }

        public static string IngredDeleteConfirm
        {
            get { return ResourceManager.GetString("IngredDeleteConfirm", resourceCulture); }
        }

        public static string Ingredient
        {
            get { return ResourceManager.GetString("Ingredient", resourceCulture); }
        }

        public static string IngredientContainsInvalidProperty
        {
            get { return ResourceManager.GetString("IngredientContainsInvalidProperty", resourceCulture); }
        }

        public static string IngredientNameMustBeUnique
        {
            get { return ResourceManager.GetString("IngredientNameMustBeUnique", resourceCulture); }
        }

        public static string InvalidDSNameError
        {
            get { return ResourceManager.GetString("InvalidDSNameError", resourceCulture); }
        }

        public static string InvalidData
        {
            get { return ResourceManager.GetString("InvalidData", resourceCulture); }
        }

        public static string InvalidFileNameMessage
        {
            get { return ResourceManager.GetString("InvalidFileNameMessage", resourceCulture); }
        }

        public static string InvalidMaxValue
        {
            get { return ResourceManager.GetString("InvalidMaxValue", resourceCulture); }
        }

        public static string InvalidMinValue
        {
            get { return ResourceManager.GetString("InvalidMinValue", resourceCulture); }
        }

        public static string InvalidRecipeNameMessage
        {
            get { return ResourceManager.GetString("InvalidRecipeNameMessage", resourceCulture); }
        }

        public static string MaxValue
        {
            get { return ResourceManager.GetString("MaxValue", resourceCulture); }
        }

        public static string MaximumRecipeFileNameMessage
        {
            get { return ResourceManager.GetString("MaximumRecipeFileNameMessage", resourceCulture); }
        }

        public static string MaximumRecipeNameMessage
        {
            get { return ResourceManager.GetString("MaximumRecipeNameMessage", resourceCulture); }
        }

        public static string MinValue
        {
            get { return ResourceManager.GetString("MinValue", resourceCulture); }
        }

        public static string RecipeDeleteConfirm
        {
            get { return ResourceManager.GetString("RecipeDeleteConfirm", resourceCulture); }
        }

        public static string RecipeWithTheSameFilenameAlreadyExists
        {
            get { return ResourceManager.GetString("RecipeWithTheSameFilenameAlreadyExists", resourceCulture); }
        }

        public static string RecipeWithTheSameNameAlreadyExists
        {
            get { return ResourceManager.GetString("RecipeWithTheSameNameAlreadyExists", resourceCulture); }
        }

        public static string TagName
        {
            get { return ResourceManager.GetString("TagName", resourceCulture); }
        }

        public static string Warning
        {
            get { return ResourceManager.GetString("Warning", resourceCulture); }
        }

        public static string WindowTitle
        {
            get { return ResourceManager.GetString("WindowTitle", resourceCulture); }
        }

        public static string WindowTitleCCW
        {
            get { return ResourceManager.GetString("WindowTitleCCW", resourceCulture); }
        }
    }
}

/*
 * Holds a recipe's header data as auto-properties. Both counts are stored numbers, not derived
 * from any list, so they hold whatever the caller last set.
 */
using JALROTIX.CommonLibrary.Designtime.ComponentModel;

namespace JALROTIX.CommonLibrary.Runtime.RecipeManager
{
    public class Recipe
    {
        #region Public Properties

        public int Id { get; set; }

        [RuntimeProperty(Name = "ProductName")]
        public string Name { get; set; }

        [RuntimeProperty(Name = "RecipeFileName")]
        public string FileName { get; set; }

        [RuntimeProperty(Name = "StatusTag")]
        public string StatusTag { get; set; }

        [RuntimeProperty(Name = "IngredientCount")]
        public int IngredientCount { get; set; }

        /// <summary>
        /// The attribute name is "DataColumnCount", although the property is DatasetCount.
        /// </summary>
        [RuntimeProperty(Name = "DataColumnCount")]
        public int DatasetCount { get; set; }

        #endregion
    }
}

/*
 * Describes one recipe ingredient as auto-properties. Both bounds are nullable, so either may be
 * unset, and no check keeps MinValue at or below MaxValue.
 */
using System;
using System.Collections.Generic;
using JALROTIX.CommonLibrary.Designtime.ComponentModel;

namespace JALROTIX.CommonLibrary.Runtime.RecipeManager
{
    public class Ingredient
    {
        #region Public Properties
        public int Id { get; set; }

        [RuntimeProperty(Name = "IngredientName")]       
        public string Name { get; set; }

        [RuntimeProperty(Name = "MaxValue")]
        public Nullable<double> MaxValue { get; set; }

        [RuntimeProperty(Name = "MinValue")]
        public Nullable<double> MinValue { get; set; }

        [RuntimeProperty(Name = "Tag")]
        public string Tag { get; set; }

        /// <summary>
        /// DataType is a plain int, so any value is accepted.
        /// </summary>
        [RuntimeProperty(Name = "DataType")]
        public int  DataType { get; set; }

        /// <summary>
        /// With no initializer or attribute, DatasetValues stays null until a caller assigns a
        /// list.
        /// </summary>
        public List<object> DatasetValues { get; set; }

        #endregion
    }
}

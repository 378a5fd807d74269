/*
 * Holds a dataset's Id and name. Name is tagged "RecipeName", and Id is untagged.
 */
using JALROTIX.CommonLibrary.Designtime.ComponentModel;

namespace JALROTIX.CommonLibrary.Runtime.RecipeManager
{
    public class Dataset
    {
        #region Public Properties

        public int Id { get; set; }

        [RuntimeProperty(Name = "RecipeName")]
        public string Name { get; set; }
        #endregion
    }
}

using System;

using JALROTIX.PVcBridgePackage.Interfaces;
using JALROTIX.PVcBridgePackage.Interfaces.PVcRecipeManager;
using JALROTIX.CommonLibrary.Runtime.RecipeManager;

using Microsoft.VisualStudio.Shell;


namespace JALROTIX.PVcRecipePackage.ViewModel
{
    /// <summary>
    /// This class manage the dataset
    /// </summary>
    public class DatasetVM
    {

        /// <summary>
        /// Initializes a new instance of the <see cref="DatasetVM"/> class.
        /// </summary>
        /// <param name="recipe">The parent recipe.</param>
        /// <param name="ds">The runtime dataset.</param>
        public DatasetVM(RecipeVM recipe, Dataset ds)
        {
            // Parent must be set because name validation reads the sibling datasets through it.
            this.Parent = recipe;
            _dataset = ds;
        }


        /// <summary>
        /// set the name of the dataset
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        private string SetDataSetName(string name)
        {
            // The runtime name is updated only when validation passes.
            string error = RecipeValidator.ValidateDatasetName(this.Parent, name);
            if (string.IsNullOrEmpty(error))
            {
                // set the name
                RecipeManager.SetDatasetName(this.Parent.Id, this.Id, name);
            }
            return error;
        }


        /// <summary>
        /// Gets the ID.
        /// </summary>
        /// <value>The ID.</value>
        public int Id
        {
            get { return _dataset.Id; }
        }


        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name
        {
            get
            {
                return _dataset.Name;
            }
            // The local name is stored even when validation fails, so a rejected name is shown but
            // not saved at runtime. The duplicate check counts this dataset, which already holds
            // the new name.
            set
            {
                // just set value in property setter
                _dataset.Name = value;
                // don't consider result here, it will be done in the ValidateName api
                SetDataSetName(value);
            }
        }
        /// <summary>
        /// Record the index to mapping the value of a ingredient
        /// </summary>
        /// <value>The index.</value>
        public int Index { get; set; }


        /// <summary>
        /// Gets or sets the parent.
        /// </summary>
        /// <value>The parent.</value>
        public RecipeVM Parent { get; set; }


        /// <summary>
        /// The recipe manager.
        /// </summary>
        private IPVcRecipeManager _RecipeManager;
        /// <summary>
        /// Gets the recipe manager.
        /// </summary>
        /// <value>The recipe manager.</value>
        public IPVcRecipeManager RecipeManager
        {
            get
            {
                // The service is looked up lazily and cached after the first non-null result.
                if (_RecipeManager == null)
                {
                    _RecipeManager = Package.GetGlobalService(
                        typeof(SPVcBridgeServices)) as IPVcRecipeManager;
                }
                return _RecipeManager;
            }
        }
        //the runtime dataset
        private Dataset _dataset;
    }
}

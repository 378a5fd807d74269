using JALROTIX.CommonLibrary.Runtime.RecipeManager;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using JALROTIX.CommonLibrary.DataModel;
using JALROTIX.PVcBridgePackage.Interfaces.PVcRecipeManager;
using JALROTIX.PVcRecipePackage;
using System.Windows;
using JALROTIX.CommonLibrary.Domain;

namespace JALROTIX.PVcRecipePackage.ViewModel
{
	/// <summary>
	/// View model for one recipe row. Every edit is written to the model and pushed to the recipe
	/// runtime service by recipe Id, so the Id must be set before any setter runs.
	/// </summary>
	public class RecipeVM : INotifyPropertyChanged, IDataErrorInfo
	{
		#region Fields

		/// <summary>
		/// Model values here are what the runtime service reported when this view model was built
		/// or reloaded.
		/// </summary>
		Recipe _Model;
		List<DatasetVM> _datasetList;
		List<IngredientVM> _ingredients;
		DatasetVM _SelectedDataset;
		List<IngredientVM> _selectedIngredients;
		bool _ContainsMultipleDatasets;

		/// <summary>
		/// Filled lazily from Parent, so Parent must be set before the first service call. The
		/// constructor sets it first for this reason.
		/// </summary>
		IPVcRecipeManager _RecipeManager;


		#endregion


		#region Constructor(s)

		/// <summary>
		/// Constructor for recipe row
		/// </summary>
		/// <param name="parent"></param>
		/// <param name="recipe"></param>
        public RecipeVM(RecipeViewModel parent, Recipe recipe)
		{
			this.Parent = parent;
			this._Model = recipe;
			// Created before LoadRuntimeData so bindings never see a null selection list.
			_selectedIngredients = new List<IngredientVM>();

			this.AddIngredientCommand = new ViewModelCommand(canExecuteAddIngredientCommand, executeAddIngredientCommand);
			this.DeleteIngredientCommand = new ViewModelCommand(canExecuteDeleteIngredientCommand, executeDeleteIngredientCommand);
			this.CopyCommand = new ViewModelCommand(canExecuteCopyCommand, executeCopyCommand);
			this.PasteCommand = new ViewModelCommand(canExecutePasteCommand, executePasteCommand);			

            // Runs last because it goes through RecipeManager, and that needs Parent to be
            // assigned.
            this.LoadRuntimeData();
		}

		#endregion

		#region Properties


		/// <summary>
		/// Service used to access recipe module
		/// </summary>
		public IPVcRecipeManager RecipeManager
		{
			get
			{
				// Cached on first use. Replacing Parent's service afterwards does not affect this
				// recipe.
				if(_RecipeManager == null)
				{
					_RecipeManager = this.Parent.RecipeService;
				}
				return _RecipeManager;
			}
		}

		/// <summary>
		/// Id of the recipe
		/// </summary>
		public int Id
		{
			get
			{
				return _Model.Id;
			}
			set
			{
				_Model.Id = value;
			}
		}

		/// <summary>
		/// Name of the recipe.
		/// </summary>
		public string Name
		{
			get
			{
				return _Model.Name;
			}
			set
			{				
				_Model.Name = value;
				SetRuntimeProperty("Name", _Model.Name);
				OnPropertyChanged("Name");
			}
		}

		/// <summary>
		/// Recipe's associated file name
		/// </summary>
		public string FileName
		{
			get
			{
				return _Model.FileName;
			}
			set
			{
				_Model.FileName = value;
				SetRuntimeProperty("FileName", _Model.FileName);
				OnPropertyChanged("FileName");
			}
		}

		/// <summary>
		/// Tag to which recipe is attached
		/// </summary>
		public string StatusTag
		{
			get
			{
				return _Model.StatusTag;
			}
			set
			{
				_Model.StatusTag = value;
				// A null tag is stored locally but never sent to the runtime. An empty tag is
				// sent so the runtime's previous tag is cleared.
				if(value != null)
				{
					SetRuntimeProperty("StatusTag", _Model.StatusTag);
				}
				OnPropertyChanged("StatusTag");

			}
		}

        public ObservableCollection<string> TagsCollectionProvider
        {
            get
            {
                // The leading empty entry lets the user pick "no tag". A fresh collection is built
                // on every get.
                List<string> tags = new List<string>();
                tags.Add("");
                tags.AddRange(Parent.GetAvailableTags());
                var ocTags = new ObservableCollection<string>(tags); 
                return ocTags;
            }
        }
		
		/// <summary>
		/// Number of recipe datasets
		/// </summary>
		public int DatasetCount
		{
			get
			{
				// Throws if _datasetList is null. The constructor fills it through
				// LoadRuntimeData.
				return _datasetList.Count;
			}
		}

		/// <summary>
		/// Get list of ingredients in this recipe
		/// </summary>
		public ObservableCollection<IngredientVM> Ingredients
		{
			get
			{
				if (_ingredients == null)
				{
					_ingredients = QueryIngredients();
				}
				// A new collection is returned on each get, so adding to or removing from it does
				// not change _ingredients. Changes must go through the service and be requeried.
				return new ObservableCollection<IngredientVM>(_ingredients);
			}
		}

		/// <summary>
		/// Gets/sets the selected Ingredients in the UI
		/// </summary>
		public List<IngredientVM> SelectedIngredients
		{
			get
			{
				return _selectedIngredients;
			}
			set
			{
				_selectedIngredients = value;
			}
		}

		/// <summary>
		/// List of recipe datasets
		/// </summary>
		public ObservableCollection<DatasetVM> DatasetList
		{
			get
			{
				return new ObservableCollection<DatasetVM>(_datasetList);
			}
		}

		/// <summary>
		/// Currently selected recipe dataset
		/// </summary>
		public DatasetVM SelectedDataset
		{
			get
			{
				return _SelectedDataset;
			}
			set
			{
				_SelectedDataset = value;
				OnPropertyChanged("SelectedDataset");
				// Raises "Ingredients" so bound rows reread their values for the new dataset.
				NotifyDatasetSwitched();
			}
		}

		public bool IsViewEditable
		{
			get
			{
				return true;
			}
		}

		public bool ContainsMultipleDatasets
		{
			get
			{
				return _ContainsMultipleDatasets;
			}
			set
			{
				if (_ContainsMultipleDatasets != value)
				{
					_ContainsMultipleDatasets = value;
					OnPropertyChanged("ContainsMultipleDatasets");
				}
			}
		}

		#endregion

		#region Public events / methods

		#region INotifyPropertyChanged Members


		/// <summary>
		/// Event fired when recipe property changes
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		#endregion

		#region Commands

		public ViewModelCommand AddIngredientCommand
		{
			get;
			private set;
		}

		public ViewModelCommand DeleteIngredientCommand
		{
			get;
			private set;
		}


		public ViewModelCommand CopyCommand
		{
			get;
			private set;
		}

		public ViewModelCommand PasteCommand
		{
			get;
			private set;
		}

		#endregion


		#region Methods

		/// <summary>
		/// Load all recipe data
		/// </summary>
		/// <returns></returns>
		public bool LoadRuntimeData()
		{
			//Get ingredients list for processing
			_ingredients = QueryIngredients();

			//Get datasets
			_datasetList = new List<DatasetVM>();
			List<Dataset> dataset;
			// A failed query leaves the list empty and SelectedDataset unchanged, yet the method
			// still returns true.
			if(RecipeManager.GetDatasets(_Model.Id, out dataset))
			{
				int i = 1;
				foreach(Dataset ds in dataset)
				{
					DatasetVM dsVM = new DatasetVM(this, ds);
					// Indexes are 1-based. Three datasets get 1, 2 and 3.
					dsVM.Index = i++;
					_datasetList.Add(dsVM);
				}

			}

			if (_datasetList.Count > 0)
			{
				_SelectedDataset = _datasetList[0];
			}

			// Only sets the flag to true, never resets it, so a reload after deletions can leave
			// it stale.
			if (_datasetList.Count > 1)
			{
				ContainsMultipleDatasets = true;
			}
			return true;
		}

		/// <summary>
		/// Get list of ingredients
		/// </summary>
		/// <returns></returns>
		public List<IngredientVM> QueryIngredients()
		{
			List<IngredientVM> ingrList = new List<IngredientVM>();

			List<Ingredient> ingredients = new List<Ingredient>();
			// A false result from the service gives an empty list rather than null.
			if (RecipeManager.GetIngredients(_Model.Id, out ingredients))
			{
				//parse through the Ingredients and add them to our list of view model classes
				foreach (Ingredient i in ingredients)
				{
					IngredientVM ingrVM = new IngredientVM(this, i);
					ingrList.Add(ingrVM);
				}
			}
			return ingrList;
		}
		/// <summary>
		/// Delete recipe dataset
		/// </summary>
		/// <param name="dataset"></param>
		/// <returns></returns>
		public bool DeleteDataset(DatasetVM dataset)
		{
			if (dataset == null)
			{
				return false;
			}

			// The local list changes only after the runtime deletion succeeds.
			if (!RecipeManager.DeleteDataset(this.Id, dataset.Id))
			{
				return false;
			}

			_datasetList.Remove(dataset);

			//reindex remaining datasets
			for (int i = 0; i < _datasetList.Count; i++)
			{
				_datasetList[i].Index = i + 1;
			}

			OnPropertyChanged("DatasetCount");
			OnPropertyChanged("DatasetList");

			if (_datasetList.Count <= 1)
			{
				// The field is set directly, so no change notification is raised for
				// ContainsMultipleDatasets.
				_ContainsMultipleDatasets = false;
			}
			// Reselects the first dataset when nothing is selected or the selected dataset was
			// deleted.
			if (SelectedDataset == null || SelectedDataset == dataset)
			{
				SelectedDataset = _datasetList.Count > 0 ? _datasetList[0] : null;
			}


			return true;
		}

		/// <summary>
		/// Delete all datasets except first one. Done to avoid event-based processing
		/// to determine if first dataset is empty
		/// </summary>
		/// <returns></returns>
		public bool DeleteExtraDatasets()
		{
			// Starts at 1 so the first dataset is kept. The local list and indexes are not
			// updated, and service results are ignored.
			for (int i = 1; i < _datasetList.Count; i++)
			{
				RecipeManager.DeleteDataset(Id, _datasetList[i].Id);
			}
			return true;
		}

		/// <summary>
		/// Add new ingredient
		/// </summary>
		/// <returns></returns>
		public bool AddIngredient()
		{
			int ingrId = 0;
			// The new id is discarded. Callers must requery to see the new ingredient.
			return RecipeManager.AddIngredient(_Model.Id, out ingrId);
		}

		/// <summary>
		/// Remove ingredient
		/// </summary>
		/// <param name="item"></param>
		/// <returns></returns>
		public bool RemoveIngredient(IngredientVM item)
		{
			if (item == null)
			{
				return false;
			}
			return RecipeManager.DeleteIngredient(_Model.Id, item.Id);            
		}

		/// <summary>
		/// Notify changed property
		/// </summary>
		/// <param name="name"></param>
		public void OnPropertyChanged(string name)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(name));
			}
		}

		#endregion

		#region Error Validation Members

        // Validation code for Name and FileName

		public string Error { get { return null; } }

		public string this[string columnName]
		{
			get 
			{
                string result = null;
                switch (columnName)
                {
                    case "Name":
                        // Note the argument order: the recipe comes first for the name check and
                        // second for the file name check.
                        result = RecipeValidator.ValidateRecipeName(this, this.Name);
                        break;
                    case "FileName":
                        result = RecipeValidator.ValidateRecipeFileName(this.FileName, this);
                        break;
                }
                return result;
			}
		}

		#endregion

		public bool SetRuntimeProperty(string name, string value)
		{
			// The service result is ignored, and the method always returns true.
			RecipeManager.SetRecipeProperty(_Model.Id, name, value);
			return true;
		}

		/// <summary>
		/// Create a clone of this recipe
		/// </summary>
		/// <returns></returns>
		public RecipeVM Clone()
		{
			Recipe recipe = null;
			int recipeId = 0;
			// If creation fails the result is null. If GetRecipe fails, recipe may be null and the
			// constructor call below would fail.
			if (RecipeManager.CreateRecipe(out recipeId))
			{
				RecipeManager.GetRecipe(recipeId, out recipe);
				RecipeVM recipeVM = new RecipeVM(Parent, recipe);

				//Add ingredients
				for (int i = (Ingredients.Count - recipe.IngredientCount); i > 0; i--)
				{
					int id = 0;
					RecipeManager.AddIngredient(recipe.Id, out id);
				}

				//Refresh recipe
				recipeVM.LoadRuntimeData();

				//Set ingredient values				
				int index = 0;
				// Pairs ingredients by position, so both lists must have the same order and
				// length. Values are copied only into the clone's selected dataset.
				foreach (IngredientVM ingr in this.Ingredients)
				{
					RecipeManager.SetIngredientProperty(recipeVM.Id, recipeVM.Ingredients[index].Id, "Name", ingr.Name);
					RecipeManager.SetIngredientProperty(recipeVM.Id, recipeVM.Ingredients[index].Id, "DataType", ingr.DataType);
					RecipeManager.SetIngredientProperty(recipeVM.Id, recipeVM.Ingredients[index].Id, "MinValue", ingr.MinValue);
					RecipeManager.SetIngredientProperty(recipeVM.Id, recipeVM.Ingredients[index].Id, "MaxValue", ingr.MaxValue);
					RecipeManager.SetIngredientProperty(recipeVM.Id, recipeVM.Ingredients[index].Id, "Tag", ingr.Tag);					
					
					RecipeManager.SetDatasetValue(recipeVM.Id, recipeVM.Ingredients[index].Id, recipeVM.SelectedDataset.Index, ingr.Value);
					index++;
				}

				//Refresh recipe again
				recipeVM.LoadRuntimeData();  
				return recipeVM;
			}
			return null;
		}

		/// <summary>
		/// Return list of recipe datasets
		/// </summary>
		/// <returns></returns>
		public List<DatasetVM> GetDatasetList()
		{
			// Returns the internal list itself. Changes made by the caller affect this recipe
			// directly.
			return _datasetList;
		}

		/// <summary>
		/// Validate limits comparing this ingredient to all others
		/// </summary>
		public void ValidateOtherIngredients(object sender, string propertyName)
		{
			foreach (IngredientVM ingr in _ingredients)
			{
				if (ingr == sender)
				{
					continue;
				}
				ingr.ValidateProperty(propertyName);
			}
		}
		#endregion

		#region Private methods

		/// <summary>
		/// Can-execute-command delegate for AddDataset
		/// </summary>
		private bool canExecuteAddDatasetCommand(object parameter)
		{
			// At most 50 datasets.
			if (DatasetList.Count < 50)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Can-execute-command delegate for DeleteDataset
		/// </summary>
		private bool canExecuteDeleteDatasetCommand(object parameter)
		{
			if (DatasetList.Count > 1 && _SelectedDataset != null)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Can-execute-command delegate for CopyCommand
		/// </summary>
		private bool canExecuteCopyCommand(object parameter)
		{
			return true;
		}

		/// <summary>
		/// Can-execute-command delegate for PasteCommand
		/// </summary>
		private bool canExecutePasteCommand(object parameter)
		{
			if (ClipboardHelper.IsClipboardEmpty())
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Can-execute-command delegate for AddIngredient
		/// </summary>
		/// <param name="parameter"></param>
		/// <returns></returns>
		private bool canExecuteAddIngredientCommand(object parameter)
		{
			if (this.Ingredients == null)
			{
				return false;
			}
			// At most 50 ingredients.
			if (this.Ingredients.Count >= 50)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Can-execute-command delegate for DeleteIngredient
		/// </summary>
		/// <param name="parameter"></param>
		/// <returns></returns>
		private bool canExecuteDeleteIngredientCommand(object parameter)
		{
			IList list = parameter as IList;
			if (list != null)
			{
				// Deletion needs at least one selected item and must leave at least one
				// ingredient.
				if (list.Count > 0 && list.Count < this.Ingredients.Count)
				{
					return true;
				}
			}
			return false;
		}


		/// <summary>
		/// Execute-command delegate for CopyCommand
		/// </summary>
		private void executeCopyCommand(object parameter)
		{
			IList items = parameter as IList;
			if(items != null)
			{
				List<IngredientVM> list = new List<IngredientVM>();
				foreach(object obj in items)
				{
					// Items that are not IngredientVM are added as null entries.
					list.Add(obj as IngredientVM);
				}
				ClipboardHelper.CopyToClipboard(list);

				// Refreshed so Paste becomes available once the clipboard has content.
				PasteCommand.UpdateCommandStatus();
			}
		}

		/// <summary>
		/// Execute-command delegate for PasteCommand
		/// </summary>
		private void executePasteCommand(object parameter)
		{
			RecipeVM recipe = parameter as RecipeVM;
			if(recipe != null)
			{
				// Pastes into the recipe passed in, which may differ from this one.
				int count = ClipboardHelper.CopyFromClipboard(recipe);
				if(count > 0)
				{
					//Cause recipe summary view to refresh
					recipe._ingredients = recipe.QueryIngredients();
					recipe.OnPropertyChanged("Ingredients");
					recipe.AddIngredientCommand.UpdateCommandStatus();
					recipe.DeleteIngredientCommand.UpdateCommandStatus();
				}
			}
		}

		/// <summary>
		/// Execute-command delegate for AddIngredient
		/// </summary>
		private void executeAddIngredientCommand(object parameter)
		{
			AddIngredient();
			// Requeried because AddIngredient does not add to the local list.
			_ingredients = QueryIngredients();

			OnPropertyChanged("Ingredients");
			AddIngredientCommand.UpdateCommandStatus();
			DeleteIngredientCommand.UpdateCommandStatus();
		}

		/// <summary>
		/// Execute-command delegate for DeleteIngredient
		/// </summary>
		private void executeDeleteIngredientCommand(object parameter)
		{
			IList items = parameter as IList;
			if (items != null)
			{
				// Any answer other than No goes ahead, though YesNo only offers Yes and No.
				MessageBoxResult result = MessageBox.Show(PVcRecipePkgStrRes.IngredDeleteConfirm, PVcRecipePkgStrRes.Confirm, MessageBoxButton.YesNo);
				if (result == MessageBoxResult.No)
				{
					return;
				}
				IngredientVM ingVM;
				foreach (object obj in items)
				{
					ingVM = obj as IngredientVM;
					// Null entries are skipped by RemoveIngredient, and failures are ignored.
					RemoveIngredient(ingVM);
				}
				_ingredients = QueryIngredients();                
				OnPropertyChanged("Ingredients");
				AddIngredientCommand.UpdateCommandStatus();
				DeleteIngredientCommand.UpdateCommandStatus();               
			}
		}

		/// <summary>
		/// Execute-command delegate for AddDataset
		/// </summary>
		private void executeAddDatasetCommand(object parameter)
		{
			//Add a new dataset
			int index = 0;
			Dataset dataset;
			if (RecipeManager.AddDataset(_Model.Id, out index))
			{
				// Uses the index returned by AddDataset as the dataset key.
				if (RecipeManager.GetDataset(this.Id, index, out dataset))
				{					
					DatasetVM dsVM = new DatasetVM(this, dataset);
					this._datasetList.Add(dsVM);
					index = 0;
					RecipeManager.GetDatasetCount(_Model.Id, out index);
					// The new dataset takes the runtime count as its index, so it is assumed to be
					// last. A failed count query leaves the index at 0.
					dsVM.Index = index;

					//Notify for refresh
					OnPropertyChanged("DatasetList");
					OnPropertyChanged("DatasetCount");					
					if (_datasetList.Count > 1)
					{
						_ContainsMultipleDatasets = true;
					}
				}
			}
		}

		/// <summary>
		/// Execute-command delegate for DeleteDataset
		/// </summary>
		private void executeDeleteDatasetCommand(object parameter)
		{
			// The cast throws on a parameter that is not a DatasetVM. A null parameter passes
			// through and returns false.
			DeleteDataset((DatasetVM)parameter);		
		}

		

		/// <summary>
		/// Notify that dataset has been switched
		/// </summary>
		private void NotifyDatasetSwitched()
		{
			OnPropertyChanged("Ingredients");
		}
		#endregion

		public RecipeViewModel Parent { get; set; }
	}
}

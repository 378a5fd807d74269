using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Collections;
using System.Windows;
using System.Windows.Interop;

using JALROTIX.PVcBridgePackage.Interfaces;
using JALROTIX.PVcBridgePackage.Interfaces.PVcRecipeManager;
using JALROTIX.PVcBridgePackage.Interfaces.PVcTagManager;

using JALROTIX.CommonLibrary.Runtime.RecipeManager;



#pragma warning disable 67
#pragma warning disable 219
#pragma warning disable 169

namespace JALROTIX.PVcRecipePackage.ViewModel
{
    /// <summary>
    /// This class is a model for UIRecipe. It provides all bindings.
    /// </summary>
    public class RecipeViewModel : RecipeViewModelBase, INotifyPropertyChanged, IDataErrorInfo
    {
		#region Private Field

        /// <summary>
        /// The recipe list
        /// </summary>
        protected List<RecipeVM> _recipes;
        /// <summary>
        /// The selected recipe
        /// </summary>
        protected RecipeVM _selectedRecipe;
		/// <summary>
		/// The copy recipe.
		/// </summary>
		private RecipeVM _copyRecipeSource;
		
		#endregion
		
		
		#region Public Property

        /// <summary>
        /// Gets or sets a value indicating whether this view is editable.
        /// </summary>
        /// <value><c>true</c> if this view is editable; otherwise, <c>false</c>.</value>
        public bool IsViewEditable
        {
            get { return _isViewEditable; }
            set { _isViewEditable = value; }
        }


        /// <summary>
        /// Gets the recipes.
        /// </summary>
        /// <value>The recipes.</value>
        public ObservableCollection<RecipeVM> Recipes
        {
            // Each read returns a fresh copy, so adding to or removing from the result does not
            // change _recipes; changes must go through _recipes followed by
            // OnPropertyChanged("Recipes").
            get { return new ObservableCollection<RecipeVM>(this._recipes); }
        }


        /// <summary>
        /// Gets or sets the selected recipe.
        /// </summary>
        /// <value>The selected recipe.</value>
        public RecipeVM SelectedRecipe
        {
            get
            {
                return this._selectedRecipe;
            }
            set
            {
                this._selectedRecipe = value;
                // Changing the selection changes whether Delete can run, so all commands re-query
                // CanExecute.
                this.UpdateAllCommandStatus();
            }
        }


        /// <summary>
        /// Gets the data type list.
        /// </summary>
        /// <value>The data type list.</value>
        public ObservableCollection<IngredientDataType> DataTypeList
        {
            get
            {
                return new ObservableCollection<IngredientDataType>(new List<IngredientDataType>(){
                                                                         IngredientDataType.Numeric,
                                                                         IngredientDataType.String
                                                                     });
            }
        }
		#endregion
		
		
		#region Public Command

        /// <summary>
        /// Gets the add recipe command.
        /// </summary>
        /// <value>The add recipe command.</value>
        public ViewModelCommand AddRecipeCommand
        {
            get;
            private set;
        }


        /// <summary>
        /// Gets the delete recipe command.
        /// </summary>
        /// <value>The delete recipe command.</value>
        public ViewModelCommand DeleteRecipeCommand
        {
            get;
            private set;
        }
        

        /// <summary>
        /// Gets the recipe detail command.
        /// </summary>
        /// <value>The recipe detail command.</value>
        public ViewModelCommand RecipeDetailCommand
        {
            get;
            private set;
        }
        
              
        /// <summary>
        /// Gets the clone recipe command.
        /// </summary>
        /// <value>The clone recipe command.</value>
        public ViewModelCommand CloneRecipeCommand
        {
            get;
            private set;
        }
        
		/// <summary>
		/// Gets the copy recipe command.
		/// </summary>
		/// <value>The copy recipe command.</value>
		public ViewModelCommand CopyRecipeCommand
        {
            get;
            private set;
        }
		
		/// <summary>
		/// Gets the paste recipe command.
		/// </summary>
		/// <value>The paste recipe command.</value>
		public ViewModelCommand PasteRecipeCommand
        {
            get;
            private set;
        }	
		
		#endregion
		
		
		#region Window Handle
        /// <summary>
        /// Gets or sets the owner handle.
        /// </summary>
        /// <value>The owner handle.</value>
        public IntPtr OwnerHandle
        {
            get;
            set;
        }
		#endregion
		
		
		#region Data Error Info

        /// <summary>
        /// Gets an error message indicating what is wrong with this object.
        /// </summary>
        /// <value></value>
        public string Error
        {
            get { return null; }
        }


        /// <summary>
        /// Gets the <see cref="System.String"/> with the specified column name.
        /// </summary>
        /// <value></value>
        public string this[string columnName]
        {
            get { return null; }
        }
		#endregion
		
		#region Constructor
     
        /// <summary>
        /// Initializes a new instance of the <see cref="RecipeViewModel"/> class.
        /// </summary>
        public RecipeViewModel()
        {
            // The services are looked up first because LoadRuntimeData reads recipes through
            // RecipeService.
            this.InitRuntimeService();
            this.LoadRuntimeData();

            this.AddRecipeCommand = new ViewModelCommand(this.canExecuteAddRecipeCommand, this.executeAddRecipeCommand);
            this.DeleteRecipeCommand = new ViewModelCommand(this.canExecuteDeleteRecipeCommand, this.executeDeleteRecipeCommand);  
            this.CloneRecipeCommand = new ViewModelCommand(this.canExecuteCloneRecipeCommand, this.executeCloneRecipeCommand);
            this.CopyRecipeCommand = new ViewModelCommand(this.canExecuteCopyRecipeCommand, this.executeCopyRecipeCommand);            
            this.PasteRecipeCommand = new ViewModelCommand(this.canExecutePasteRecipeCommand, this.executePasteRecipeCommand);
            this.RecipeDetailCommand = new ViewModelCommand(this.canExecuteRecipeDetailCommand, this.executeRecipeDetailCommand);
            // Commands are created after loading so that their CanExecute checks see a populated
            // _recipes.
            this._isViewEditable = true;
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="RecipeViewModel"/> class used in CSV import.
        /// </summary>
        public RecipeViewModel(IPVcTagManager tagservice, IPVcRecipeManager recipeservice)
        {
            // This constructor for CSV import leaves the command properties null and _recipes
            // unset until LoadRuntimeData runs; UpdateAllCommandStatus would throw on this
            // instance.
            this._tagService = tagservice;
            this._recipeService = recipeservice;
        }
		#endregion

		#region Public Function
        /// <summary>
        /// Load runtime data from runtime service
        /// </summary>
        /// <returns>true or false.</returns>
        public bool LoadRuntimeData()
        {
            List<Recipe> rts = new List<Recipe>();
            // The list is rebuilt on every load, so earlier RecipeVM instances and the current
            // selection are no longer contained in it.
            _recipes = new List<RecipeVM>();

            // get the runtime RecipeList 
            this.RecipeService.GetRecipes(out rts);

            if (rts != null && rts.Count > 0)
            {
                foreach (Recipe rt in rts)
                {
                    // Parent is assigned again after construction so the link holds whatever the
                    // RecipeVM constructor does with its first argument.
                    RecipeVM vm = new RecipeVM(this, rt);
                    // add the parent Recipe
                    vm.Parent = this;

                    _recipes.Add(vm);
                }
            }            

            OnPropertyChanged("Recipes");

            return true;
        }


        /// <summary>
        /// The runtime service events during project pasting
        /// </summary>
        /// <returns>true or false.</returns>
        public bool PostProjectConvert()
        {
            if (_recipes != null && _recipes.Count != 0)
            {
                return true;
            }

            return true;
        }


        /// <summary>
        /// Refreshs the text.
        /// </summary>
        /// <returns></returns>
        public bool RefreshText()
        {
            this.LoadRuntimeData();            

            return true;
        }

		#endregion


        #region INotifyPropertyChanged Event

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Called when [property changed].
        /// </summary>
        /// <param name="name">The name.</param>
        private void OnPropertyChanged(string name)
        {
            if (this.PropertyChanged != null)
            {
                PropertyChangedEventArgs args = new PropertyChangedEventArgs(name);
                this.PropertyChanged(this, args);
            }
        }
        #endregion

        #region Command Handles

        /// <summary>
        /// Determines whether this instance can execute the clone recipe command.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns>
        /// 	<c>true</c> if this instance can execute clone recipe command; otherwise, <c>false</c>.
        /// </returns>
        private bool canExecuteCloneRecipeCommand(object parameter)
        {
            return true;
        }
        
        /// <summary>
        /// Determines whether this instance can execute the recipe detail command.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns>
        /// 	<c>true</c> if this instance can execute recipe detail command; otherwise, <c>false</c>.
        /// </returns>
        private bool canExecuteRecipeDetailCommand(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Determines whether this instance can execute the add recipe command.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns>
        /// 	<c>true</c> if this instance can execute add recipe command; otherwise, <c>false</c>.
        /// </returns>
        private bool canExecuteAddRecipeCommand(object parameter)
        {
            // Adding is allowed only while fewer than MAX_RECIPE_NUMBER recipes exist (0 to 49).
            if (_recipes.Count < RecipeValidator.MAX_RECIPE_NUMBER)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Determines whether this instance can execute the delete recipe command.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns>
        /// 	<c>true</c> if this instance can execute delete recipe command; otherwise, <c>false</c>.
        /// </returns>
        private bool canExecuteDeleteRecipeCommand(object parameter)
        {
            if (_recipes.Count > 0 && this.SelectedRecipe != null)
            {
                return true;
            }

            return false;
        }


        /// <summary>
        /// Executes the recipe detail command.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        private void executeRecipeDetailCommand(object parameter)
        {
            if (parameter == null)
            {
                return;
            }

            // The dialog is owned by the native OwnerHandle window so it stays in front of the
            // panel that hosts this view.
            RecipeDetailDialog detailDialog = new RecipeDetailDialog();

            IntPtr handle = this.OwnerHandle;
            WindowInteropHelper helper = new WindowInteropHelper(detailDialog);
            helper.Owner = handle;

            detailDialog.DataContext = parameter;

            // Save is called before ShowDialog, so the dialog starts from the state it saves
            // there.
            detailDialog.Save();

			detailDialog.ShowDialog();

            if (parameter != null)
			{
				RecipeVM rvm = parameter as RecipeVM;
				// Raised after the dialog closes so that bindings on SelectedDataset re-read
				// values that may have been edited in the dialog.
				rvm.OnPropertyChanged("SelectedDataset");
			}
		}
		
		/// <summary>
		/// Determines whether this instance can execute copy Recipe command.
		/// </summary>
		/// <param name="parameter">The parameter.</param>
		/// <returns>
		/// 	<c>true</c> if this instance can execute copy recipe command; otherwise, <c>false</c>.
		/// </returns>
		private bool canExecuteCopyRecipeCommand(object parameter)
		{
			// Copy shares the recipe limit check with Add and Paste.
			if (_recipes.Count < RecipeValidator.MAX_RECIPE_NUMBER)
            {
                return true;
            }

            return false;
		}
		
		/// <summary>
		/// Determines whether this instance can execute paste Recipe command.
		/// </summary>
		/// <param name="parameter">The parameter.</param>
		/// <returns>
		/// 	<c>true</c> if this instance can execute paste recipe command; otherwise, <c>false</c>.
		/// </returns>
		private bool canExecutePasteRecipeCommand(object parameter)
		{
			if( _copyRecipeSource != null && _recipes.Count < RecipeValidator.MAX_RECIPE_NUMBER)
			{
				return true;
            }

            return false;
		}		
		#endregion
        
        
        #region Execute Handles

        /// <summary>
        /// Executes the add recipe command.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        private void executeAddRecipeCommand(object parameter)
        {
            Recipe recipe = CreateRecipe();

            RecipeVM vm = new RecipeVM(this, recipe);
            // add the parent Recipe
            vm.Parent = this;

            this._recipes.Add(vm);
            this.UpdateAllCommandStatus();

            this.OnPropertyChanged("Recipes");
        }

        /// <summary>
        /// Executes the delete recipe command.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        private void executeDeleteRecipeCommand(object parameter)
        {
            // The parameter is expected to be the list of selected items; anything else does
            // nothing.
            IList args = parameter as IList;

            if (args != null)
            {
                MessageBoxResult result = MessageBox.Show(
                    PVcRecipePkgStrRes.RecipeDeleteConfirm,
                    PVcRecipePkgStrRes.Confirm, MessageBoxButton.YesNo);

                if (result == MessageBoxResult.No)
                {
                    return;
                }
				// Only the single SelectedRecipe is compared with the copy source, even though
				// several recipes may be deleted.
				if (_copyRecipeSource == SelectedRecipe)
                {                        
					this._copyRecipeSource = null;
				}               				

				RecipeVM rvm;
                foreach (object arg in args)
                {
                    rvm = arg as RecipeVM;
                    if (rvm != null)
                    {
                        // Each recipe is removed from the runtime first and then from the local
                        // list, keeping the two in step.
                        DeleteRecipe(rvm);
                        this._recipes.Remove(rvm);
                    }
                }

                this.UpdateAllCommandStatus();
                this.OnPropertyChanged("Recipes");
            }
        }
        
        /// <summary>
        /// Executes the clone recipe command.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        private void executeCloneRecipeCommand(object parameter)
        {
            // Recipes builds a copy on every read; here only its Count is used.
            if (this.Recipes.Count >= RecipeValidator.MAX_RECIPE_NUMBER)
            {
                return;
            }

            RecipeVM rvm = this.SelectedRecipe;
            if (rvm != null)
            {
                RecipeVM clonedRecipeVM = rvm.Clone();
                // add the parent
                clonedRecipeVM.Parent = this;
                // Unlike Add and Delete, command status is not refreshed here, so Add may stay
                // enabled until the next selection change.
                this._recipes.Add(clonedRecipeVM);                
                
                this.OnPropertyChanged("Recipes");
            }
        }
		
		/// <summary>
		/// Executes the copy recipe command.
		/// </summary>
		/// <param name="parameter">The parameter.</param>
		private void executeCopyRecipeCommand(object parameter)
		{
            if (this.SelectedRecipe != null)
            {
                this._copyRecipeSource = this.SelectedRecipe;
            }
            else
            {
                this._copyRecipeSource = null;
            }
            // Only Paste depends on _copyRecipeSource, so only its status is refreshed.
            this.PasteRecipeCommand.UpdateCommandStatus();
		}
		
		/// <summary>
		/// Executes the paste recipe command.
		/// </summary>
		/// <param name="parameter">The parameter.</param>
		private void executePasteRecipeCommand(object parameter)
		{            
			if (_copyRecipeSource != null && _recipes.Count < RecipeValidator.MAX_RECIPE_NUMBER)
			{
                // create a clone recipe
                RecipeVM clonedRecipeVM = _copyRecipeSource.Clone();
                // add the parent
                clonedRecipeVM.Parent = this;
                // Paste stops at MAX_RECIPE_NUMBER and refreshes command status afterwards.
                this._recipes.Add(clonedRecipeVM);
                this.UpdateAllCommandStatus();

                this.OnPropertyChanged("Recipes");
			}
		}
		#endregion

        
        #region UpdateAllCommandStatus

        /// <summary>
        /// Updates all command status.
        /// </summary>
        private void UpdateAllCommandStatus()
        {
            this.AddRecipeCommand.UpdateCommandStatus();            
            this.DeleteRecipeCommand.UpdateCommandStatus();            
			this.CopyRecipeCommand.UpdateCommandStatus();
			this.PasteRecipeCommand.UpdateCommandStatus();
            this.RecipeDetailCommand.UpdateCommandStatus();
        }
		#endregion
    }
}

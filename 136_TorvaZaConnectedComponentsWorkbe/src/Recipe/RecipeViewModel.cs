/*
 * Runs the recipe editor for one device. It keeps up to 10 recipe data sets, each with up to 128
 * variables, in that device's recipe configuration object and exposes them as bindable lists,
 * selections and commands. UpdateDataObjects must run first, because DataSetList and VariableList
 * read and replace collections on the recipe object it finds. CanExecute gates each command, and
 * the Add, Delete, reorder, import and export overrides do the work: they renumber IDs or indexes,
 * re-sort the collections and then call OnPropertyChanged with null. Every call through
 * OnPropertyChanged also marks the recipe as not compiled.
 */
namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.Recipe
{
    using System;
    using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.ViewModel.Helpers.Commands;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Forms;
    using System.Windows.Input;
    using EnvDTE;
    using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
    using SELDALOR.CCWShellUtilities;
    using SELDALOR.Micro800.Globalization;
    using SELDALOR.Micro800Controller;
    using SELDALOR.ShellInterop;
    using SELDALOR.UI.Framework;
    using TorvaZa.ConnectedComponentsWorkbench.CCWSingletons;
    using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;
    using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.Helpers;
    using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
    using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel.DLGRCP;
    using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
    using SELDALOR.IOFramework.Globalization;

    /// <summary>
    /// Overrides the command hooks of DatalogRecipeCommandViewModel: CanExecute plus the add,
    /// delete, order, import and export methods.
    /// </summary>
    public class RecipeViewModel : DatalogRecipeCommandViewModel
    {
        /// <summary>
        /// Element name passed to ImportExportHelper for both import and export, so a file written
        /// by ExportRecipe can be read back by ImportRecipe.
        /// </summary>
        private const string RecipeElementNodeName = "Recipe";
        /// <summary>
        /// Backing field for SelectedVariable. Changing the selected data set does not reset it.
        /// </summary>
        private DLGRCP_VarVA _selectedVariable;
        private string _errorMessage = string.Empty;
        /// <summary>
        /// Backing field for ItemCount. Only the property setter writes it.
        /// </summary>
        private int _pItemCount;
        /// <summary>
        /// Backing field for SelectedDataSet. VariableList, Description and SelectedSeparator all
        /// read through it, and most of their setters need it to be non-null.
        /// </summary>
        private DLGRCP_Set _dataset;
        private const string recipeKey = "CCWRecipeLocation";
        private BuildEvents buildEvents_;

        /// <summary>
        /// Set by a constructor, either from its argument or from the singleton service provider.
        /// AddVariable checks it before doing any work.
        /// </summary>
        protected ICCWShellUtilities CCWShellUtilities;
        /// <summary>
        /// Assigned only in UpdateDataObjects. The DataSetList and VariableList accessors
        /// dereference it, so it has to be set before they are used.
        /// </summary>
        private RecipeObject _recipeObject;

        /// <summary>
        /// On Build done event
        /// </summary>
        public event dlgOnBuildDone evtOnBuildDone;

        /// <summary>
        /// Gets the shell utilities from the singleton service provider. When that lookup gives no
        /// ICCWShellUtilities, the error is logged and Initialize is skipped.
        /// </summary>
        public RecipeViewModel() 
        {
            // Dirty monitoring is switched on before the service lookup, so it is on even when the
            // constructor returns early.
            SetEnableDirtyMonitor(true);
            if (this.CCWShellUtilities == null)
            {
                CCWShellUtilities = CCWSingleton.Instance.GetServiceProvider(CCWSingleton.Provider_CCWShellUtilities) as ICCWShellUtilities;
                if (this.CCWShellUtilities == null)
                {
                    Logger.Error("Unable to get ICCWShellUtilities!");
                    return;
                }
            }

            // Reached only when a shell utilities instance was found.
            Initialize();
        }

        /// <summary>
        /// Uses the shell utilities passed in when they are non-null and falls back to the
        /// singleton provider otherwise. As in the parameterless constructor, Initialize runs only
        /// if an instance is available.
        /// </summary>
        public RecipeViewModel(IDeviceInfo deviceInfo, ConnectedController connectedController, ICCWShellUtilities ccwShellUtils)
            : base(deviceInfo, connectedController)
        {
            SetEnableDirtyMonitor(true);
            if (ccwShellUtils != null)
            {
                this.CCWShellUtilities = ccwShellUtils;
            }
            else
            {
                CCWShellUtilities = CCWSingleton.Instance.GetServiceProvider(CCWSingleton.Provider_CCWShellUtilities) as ICCWShellUtilities;
                if (this.CCWShellUtilities == null)
                {
                    Logger.Error("Unable to get ICCWShellUtilities!");
                    return;
                }
            }

            Initialize();
        }

        /// <summary>
        /// Gets or sets a value indicating whether to show the status message
        /// </summary>
        private bool canShowMessage { get; set; }

        /// <summary>
        /// Clean up any event handlers 
        /// </summary>
        public override void CleanUp()
        {
            try
            {
            }
            finally
            {
                base.CleanUp();
            }
        }

        /// <summary>
        /// Set recipe compile status to false 
        /// </summary>
        /// <param name="propertyName">interface property name</param>
        protected override void OnPropertyChanged(string propertyName)
        {
            // Each change routed through here resets the recipe compile status before the base
            // notification. This includes ErrorMessage, Description, SelectedSeparator and the
            // null notification that follows every edit command.
            Micro800Utility.SetRecipeCompileStatus(false);
            base.OnPropertyChanged(propertyName);
        }

        /// <summary>
        /// Finds the recipe configuration object on the device info and binds DataSetList to its
        /// data set collection, creating an empty collection when it has none. Nothing changes when
        /// the device info is null or the found object is not a RecipeObject.
        /// </summary>
        public void UpdateDataObjects()
        {
            if (DeviceInfoInstance != null)
            {
                _recipeObject = DeviceInfoInstance.FindObject(SuperTDBConstants.GUID_RecipeConfig, 0xFFFF) as RecipeObject;
                if (_recipeObject != null)
                {
                    if (_recipeObject.RCP_Manager.RecipeConfig.DLGRCP_Set == null)
                    {
                        _recipeObject.RCP_Manager.RecipeConfig.DLGRCP_Set = new ObservableCollection<DLGRCP_Set>();
                    }

                    // Assigning through the DataSetList setter moves the manager's
                    // collection-changed subscription onto this collection and notifies the view.
                    this.DataSetList = _recipeObject.RCP_Manager.RecipeConfig.DLGRCP_Set;
                    // The previous selection may belong to another recipe object, so it is
                    // cleared. The setter also refreshes VariableList, which becomes null.
                    this.SelectedDataSet = null;
                }
            }
        }

        /// <summary> 
        /// DeleteDataSetCommand
        /// </summary> 
        public ICommand DeleteDataSetCommand { get; set; }

        /// <summary> 
        /// AddDataSetCommand
        /// </summary> 
        public ICommand AddDataSetCommand { get; set; }

        /// <summary> 
        /// DeleteVariableCommand
        /// </summary> 
        public ICommand DeleteVariableCommand { get; set; }

        /// <summary> 
        /// AddVariableCommand
        /// </summary> 
        public ICommand AddVariableCommand { get; set; }

        /// <summary> 
        /// IncrementOrderCommand
        /// </summary> 
        public ICommand IncrementOrderCommand { get; set; }

        /// <summary> 
        /// DecrementOrderCommand
        /// </summary> 
        public ICommand DecrementOrderCommand { get; set; }

        /// <summary>
        /// ImportRecipeCommand
        /// </summary>
        public ICommand ImportRecipeCommand { get; set; }

        /// <summary>
        /// ExportRecipeCommand
        /// </summary>
        public ICommand ExportRecipeCommand { get; set; }

        /// <summary>
        /// Get or set recipe dataset collections
        /// </summary>
        public ObservableCollection<DLGRCP_Set> DataSetList
        {
            get
            {
                //set empty data set when set is null after import
                if (_recipeObject.RCP_Manager.RecipeConfig.DLGRCP_Set == null)
                {
                    _recipeObject.RCP_Manager.RecipeConfig.DLGRCP_Set =
                                                           new ObservableCollection<DLGRCP_Set>();
                    // A collection created here has never been subscribed, so the manager's
                    // handler is attached to it before it is returned.
                    _recipeObject.RCP_Manager.SubscribeCollectionChangedEvent();
                }
                return _recipeObject.RCP_Manager.RecipeConfig.DLGRCP_Set;
            }
            // AddDataSet replaces the list with a new sorted instance through this setter.
            // Unsubscribing before the swap and subscribing after keeps the manager's handler
            // attached to whichever collection is current.
            set
            {
                //unsubscribe old datset changed event
                _recipeObject.RCP_Manager.UnsubscribeCollectionChangedEvent();

                _recipeObject.RCP_Manager.RecipeConfig.DLGRCP_Set = value;

                //subscribe new dataset changed event
                _recipeObject.RCP_Manager.SubscribeCollectionChangedEvent();

                //notify property changed to update UI
                NotifyPropertyChanged("DataSetList");
            }
        }

        /// <summary>
        /// Get or set variable collections
        /// </summary>
        public ObservableCollection<DLGRCP_VarVA> VariableList
        {
            get
            {
                // Returns null when no data set is selected. Callers that use Count directly rely
                // on a set being selected.
                if (SelectedDataSet != null)
                {
                    return SelectedDataSet.DLGRCP_VarVA;
                }
                return null;
            }
            // Stores the new collection on the selected data set, so a set must be selected.
            // AddVariable and the reorder methods use this to put back a re-sorted copy.
            set
            {
                //unsubscribe old datset changed event
                _recipeObject.RCP_Manager.UnsubscribeCollectionChangedEvent();

                SelectedDataSet.DLGRCP_VarVA = value;

                //subscribe new dataset changed event
                _recipeObject.RCP_Manager.SubscribeCollectionChangedEvent();
                //notify property changed to update UI
                NotifyPropertyChanged("VariableList");
            }
        }

        /// <summary>
        /// Get or set selected variable
        /// </summary>
        public DLGRCP_VarVA SelectedVariable
        {
            get
            {
                return this._selectedVariable;
            }
            set
            {
                // Notifies on every assignment, even when the value is unchanged.
                this._selectedVariable = value;
                this.NotifyPropertyChanged("SelectedVariable");
            }
        }

        /// <summary>
        /// Get or set selected recipe dataset
        /// </summary>
        public DLGRCP_Set SelectedDataSet
        {
            get
            {
                return this._dataset;
            }
            set
            {
                this._dataset = value;
                // Also raises VariableList, so the variable list follows the new set.
                // SelectedVariable is left as it was.
                this.VariableListPropertyChanged();
            }
        }

        /// <summary>
        /// Get or set item count for number of recipe dataset variables
        /// </summary>
        public int ItemCount
        {
            get
            {
                return this._pItemCount;
            }
            set
            {
                this._pItemCount = value;
                NotifyPropertyChanged("ItemCount");
            }
        }

        /// <summary>
        /// Gets or sets the error message
        /// </summary>
        public string ErrorMessage
        {
            get
            {
                return this._errorMessage;
            }

            set
            {
                // Notifies only when the text actually changes. If the current message is null,
                // any assignment counts as a change. It goes through OnPropertyChanged, so it also
                // resets the compile status.
                if (this._errorMessage == null || !this._errorMessage.Equals(value))
                {
                    this._errorMessage = value;
                    this.OnPropertyChanged("ErrorMessage");
                }
            }
        }

        /// <summary>
        /// Get or set selected separator
        /// </summary>
        public string SelectedSeparator
        {
            get
            {
                if (SelectedDataSet != null)
                {
                    // Narrows the enum values to the one equal to the set's Separator and maps it
                    // to its localized name. For example, a set using COMMA yields the localized
                    // comma text.
                    string text = (from x in Enum.GetValues(typeof(DLGRCP_SEPARATOR)).Cast<DLGRCP_SEPARATOR>() where x == SelectedDataSet.Separator select x).GetLocalizedSeparatorNames().FirstOrDefault();
                    return text;
                }

                return string.Empty;
            }

            set
            {
                // Maps the displayed name back to the enum. Unrecognised text maps to NONE, which
                // is stored if it differs from the current value. A data set must be selected.
                DLGRCP_SEPARATOR value_temp = GetEnumSeparatorFromLocalizedNames(value);
                if (value_temp != SelectedDataSet.Separator)
                {
                    SelectedDataSet.Separator = value_temp;
                    OnPropertyChanged("SelectedSeparator");
                }
            }
        }

        /// <summary>
        /// Get or set IEnumerable for Separator
        /// </summary>
        public IEnumerable<string> SeparatorValues
        {
            get
            {
                // Lists every separator except NONE, so NONE can't be picked from this list. The
                // setter can still store it for text that matches no name.
                return (from x in Enum.GetValues(typeof(DLGRCP_SEPARATOR)).Cast<DLGRCP_SEPARATOR>() where x != DLGRCP_SEPARATOR.NONE select x).GetLocalizedSeparatorNames();
            }
        }

        /// <summary>
        /// Get or set description for selected dataset
        /// </summary>
        public string Description
        {
            get
            {
                if (SelectedDataSet != null)
                {
                    return SelectedDataSet.Description;
                }

                return string.Empty;
            }

            set
            {
                string value_temp = value;
                // Uses a culture-sensitive comparison, in which two nulls compare equal and
                // produce no notification. A data set must be selected.
                if (string.Compare(SelectedDataSet.Description, value_temp) != 0)
                {
                    SelectedDataSet.Description = value;
                    OnPropertyChanged("Description");
                }
            }
        }

        public bool IsVariableLimitReached()
        {
            // Same 128-variable limit used by CanExecute, AddVariable and SelectNextVariable. A
            // data set must be selected.
            return SelectedDataSet.DLGRCP_VarVA.Count >= 128;
        }

        /// <summary>
        /// Raised whenever the selected set changes. It is public so that callers can refresh the
        /// variable view after editing a set's variables elsewhere.
        /// </summary>
        public void VariableListPropertyChanged()
        {
            NotifyPropertyChanged("SelectedDataSet");
            NotifyPropertyChanged("VariableList");
        }

        public void DropVariables(object dataSet)
        {
            // The drop target's data context is expected to be the data set. Anything else makes
            // the drop do nothing.
            DLGRCP_Set datasetInwhichDroppedObject = dataSet as DLGRCP_Set; //Dropped

            if (datasetInwhichDroppedObject != null)
            {
                // Copies the current SelectedVariable, which DragVariables supplied as the drag
                // source and which must be set. The copy gets the Index one past the target's
                // count, so a set with 3 variables gives the copy Index 4, and 1-based numbering
                // continues.
                DLGRCP_VarVA variableToDrop = new DLGRCP_VarVA
                {
                    Index = datasetInwhichDroppedObject.DLGRCP_VarVA.Count + 1,
                    ISaDataType = SelectedVariable.ISaDataType,
                    Name = SelectedVariable.Name,
                    Valid = SelectedVariable.Valid,
                    VarDataType = SelectedVariable.VarDataType,
                    ArrayLength = SelectedVariable.ArrayLength,
                    VirtualAddress = SelectedVariable.VirtualAddress
                };

                datasetInwhichDroppedObject.DLGRCP_VarVA.Add(variableToDrop); 
                NotifyConfigurationChanged(); 
            }
        }

        public System.Windows.DataObject DragVariables()
        {
            if (this.SelectedVariable != null)
            {
                // The variable is wrapped under the custom format name "myFormat". A drop handler
                // has to ask for that same name to get it back.
                return new System.Windows.DataObject("myFormat", this.SelectedVariable);
            }

            return null;
        }

        /// <summary>
        /// Set selected separator.
        /// </summary>
        /// <param name="separator">Sparator value</param>
        public void SetSelectedSeparator(object separator)
        {
            // Null-or-empty text is ignored. Other text goes through the SelectedSeparator setter,
            // which maps it to an enum value.
            if (!string.IsNullOrEmpty(separator.ToString()))
            {
                SelectedSeparator = separator.ToString();
            }
        }

        /// <summary>
        /// set default selected variable
        /// </summary>
        public void SetSelectedVariable()
        {
            // Picks the first variable only when nothing is selected yet and the selected set has
            // variables. An existing selection is kept.
            if (SelectedVariable == null && SelectedDataSet != null && SelectedDataSet.DLGRCP_VarVA != null &&  SelectedDataSet.DLGRCP_VarVA.Count > 0)
            {
                SelectedVariable = SelectedDataSet.DLGRCP_VarVA[0];
            }
        }

        /// <summary>
        /// Select previous dataset
        /// </summary>
        public void SelectPreviousDataSet()
        {
            if (SelectedDataSet != null)
            {
                // Data set IDs can have gaps, because AddDataSet reuses the lowest free ID. The
                // search therefore starts one below the current ID and walks down to an existing
                // one. With IDs 1, 3 and 4, moving from 3 tries 2, finds nothing, and lands on 1.
                int currentDataSetId = SelectedDataSet.ID;
                currentDataSetId--;
                // find specific dataset
                if (currentDataSetId >= 1 && DataSetList.IndexOf(SelectedDataSet) != 0)
                {
                    currentDataSetId = GetPreviousDataSet(currentDataSetId);
                    if (DataSetList.Any(x => currentDataSetId.Equals(x.ID)))
                    {
                        DLGRCP_Set datasetToSelect = DataSetList.Where(x => currentDataSetId.Equals(x.ID)).First();
                        if (datasetToSelect != null)
                        {
                            SelectedDataSet = datasetToSelect;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Select next dataset
        /// </summary>
        public void SelectNextDataSet()
        {
            if (SelectedDataSet != null)
            {
                // Mirror of SelectPreviousDataSet that walks up to ID 10. With IDs 1, 2 and 5,
                // moving from 2 tries 3 and 4 and then selects 5.
                int currentDataSetId = SelectedDataSet.ID;
                currentDataSetId++;
                // find specific dataset
                if (currentDataSetId <= 10 && !IsSelectedElementLast(SelectedDataSet))
                {
                    currentDataSetId = GetNextDataSet(currentDataSetId);
                    if (DataSetList.Any(x => currentDataSetId.Equals(x.ID)))
                    {
                        DLGRCP_Set datasetToSelect = DataSetList.Where(x => currentDataSetId.Equals(x.ID)).First();
                        if (datasetToSelect != null)
                        {
                            SelectedDataSet = datasetToSelect;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Select previous variable
        /// </summary>
        public void SelectPreviousVariable()
        {
            if (SelectedVariable != null)
            {
                int currentVariableIndex = SelectedVariable.Index;
                currentVariableIndex--;
                // Variable indexes are kept as 1 to Count with no gaps, so Index minus one names
                // the previous variable. At Index 1 the target becomes 0, fails the range check,
                // and the selection stays.
                if (currentVariableIndex >= 1 && currentVariableIndex <= SelectedDataSet.DLGRCP_VarVA.Count)
                {
                    DLGRCP_VarVA varToSelect = SelectedDataSet.DLGRCP_VarVA.Where(x => currentVariableIndex.Equals(x.Index)).First();
                    if (varToSelect != null)
                    {
                        SelectedVariable = varToSelect;
                    }
                }
            }
        }

        /// <summary>
        /// Select next variable
        /// </summary>
        public void SelectNextVariable()
        {
            if (SelectedVariable != null)
            {
                int currentVariableIndex = SelectedVariable.Index;
                currentVariableIndex++;
                // The target index has to stay within both the set's count and the 128-variable
                // limit. On the last variable nothing changes.
                if (currentVariableIndex <= SelectedDataSet.DLGRCP_VarVA.Count && currentVariableIndex <= 128)
                {
                    DLGRCP_VarVA varToSelect = SelectedDataSet.DLGRCP_VarVA.Where(x => currentVariableIndex.Equals(x.Index)).First();
                    if (varToSelect != null)
                    {
                        SelectedVariable = varToSelect;
                    }
                }
            }
        }

        private void ShowMessage(string message)
        {
            // The error box appears only when canShowMessage is true. Otherwise the rejection
            // paths in AddVariable just return without showing anything.
            if (this.canShowMessage)
            {
                System.Windows.Forms.MessageBox.Show(
                message,
                GeneralUtilitesRes.GeneralUtilitiesConnectedComponentsWorkbench,
                MessageBoxButtons.OK,
                MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Matches the build-done handler signature but ignores scope and action, and only forwards
        /// the event to evtOnBuildDone subscribers.
        /// </summary>
        private void OnBuildDone(vsBuildScope Scope, vsBuildAction Action)
        {
            if (evtOnBuildDone != null)
            {
                evtOnBuildDone();
            }
        }

        /// <summary>
        /// Get enumerator separator
        /// </summary>
        /// <param name="name">separator name</param>
        /// <returns>separator enumerator</returns>
        private DLGRCP_SEPARATOR GetEnumSeparatorFromLocalizedNames(string name)
        {
            // Each comparison is ordinal, so the text must match a localized resource name
            // exactly, including case. Anything else, including null, falls through to NONE.
            if (string.Equals(name, DataAndMetadataRes.DatalogRecipeSeparatorComma, StringComparison.Ordinal))
            {
                return DLGRCP_SEPARATOR.COMMA;
            }
            else if (string.Equals(name, DataAndMetadataRes.DatalogRecipeSeparatorSpace, StringComparison.Ordinal))
            {
                return DLGRCP_SEPARATOR.SPACE;
            }
            else if (string.Equals(name, DataAndMetadataRes.DatalogRecipeSeparatorSemiColon, StringComparison.Ordinal))
            {
                return DLGRCP_SEPARATOR.SEMI_COLON;
            }
            else if (string.Equals(name, DataAndMetadataRes.DatalogRecipeSeparatorTab, StringComparison.Ordinal))
            {
                return DLGRCP_SEPARATOR.TAB;
            }

            return DLGRCP_SEPARATOR.NONE;
        }

        /// <summary>
        /// Get prevoius dataset
        /// </summary>
        /// <param name="currentDataSetId">currentDataSetId</param>
        /// <returns>Previous dataset Id</returns>
        private int GetPreviousDataSet(int currentDataSetId)
        {
            // Walks down until an existing ID is found. If none exists, the loop ends at 0, which
            // no set uses. For example, with IDs 5 and 6, starting at 4 returns 0, and the
            // caller's Any check then fails.
            while (!DataSetList.Any(x => currentDataSetId.Equals(x.ID)) && currentDataSetId >= 1)
            {
                currentDataSetId--;
            }

            return currentDataSetId;
        }

        /// <summary>
        /// Get Next dataset
        /// </summary>
        /// <param name="currentDataSetId">currentDataSetId</param>
        /// <returns>Next dataset Id</returns>
        private int GetNextDataSet(int currentDataSetId)
        {
            // Walks up until an existing ID is found. If none exists up to 10, it returns 11,
            // which is outside the ID range, so the caller's Any check fails.
            while (!DataSetList.Any(x => currentDataSetId.Equals(x.ID)) && currentDataSetId <= 10)
            {
                currentDataSetId++;
            }

            return currentDataSetId;
        }

        /// <summary>
        /// Checks whether input element is the last element in the collection or not
        /// </summary>
        /// <param name="selectedItem">Input element to check for last element</param>
        /// <returns>Returns true if it is the last element, false otherwise</returns>
        private bool IsSelectedElementLast(DLGRCP_Set selectedItem)
        {
            // A set that is not in the list has IndexOf -1. It counts as last only when the list
            // is empty.
            return (DataSetList.IndexOf(selectedItem) == (DataSetList.Count - 1));
        }

        /// <summary>
        /// Check the command execution condition.
        /// </summary>
        /// <param name="command">command interface</param>
        /// <returns>true if specific condition satisfied</returns>
        public override bool CanExecute(ICommand command)
        {
            // Each branch tests the command's runtime type. Deleting a data set is the only action
            // blocked while online.
            if (command is DeleteDataSetCommand)
            {
                return !IsOnline && SelectedDataSet != null;
            }
            else if (command is AddDataSetCommand)
            {
                // The same 10-set limit as AddDataSet and the ID range 1 to 10 used by the
                // selection walks.
                return DataSetList.Count < 10;
            }
            else if (command is DeleteVariableCommand)
            {
                return SelectedDataSet != null && SelectedVariable != null;
            }
            else if (command is AddVariableCommand)
            {
                return SelectedDataSet != null && SelectedDataSet.DLGRCP_VarVA.Count < 128;
            }
            else if (command is IncrementOrderCommand)
            {
                // Incrementing moves a variable up to Index minus one, so the first variable can't
                // move.
                return SelectedVariable != null && SelectedVariable.Index != 1;
            }
            else if (command is DecrementOrderCommand)
            {
                // Decrementing moves a variable down to Index plus one, so the last variable can't
                // move. When a variable is selected, this branch also expects a selected data set.
                return SelectedVariable != null && SelectedVariable.Index != SelectedDataSet.DLGRCP_VarVA.Count;
            }
            else if (command is ViewModel.Helpers.Commands.ImportRecipeCommand)
            {
                return true;
            }
            else if (command is ViewModel.Helpers.Commands.ExportRecipeCommand)
            {
                // Export needs at least one data set. Import is always allowed.
                return DataSetList.Count > 0;
            }

            // Command types not listed above are never enabled.
            return false;
        }

        /// <summary>
        /// Add new dataset(recipe).  
        /// </summary> 
        public override void AddDataSet()
        {
            if (DataSetList.Count() < 10)
            {
                // Finds the lowest free ID by walking the IDs in sorted order. With IDs 1, 2 and
                // 4, id goes 1, 2, 3 and then stops at 4, giving 3. With IDs 2 and 3, it stops at
                // once and gives 1.
                int id = 1;
                foreach (DLGRCP_Set datasetItem in DataSetList.OrderBy(i => i.ID))
                {
                    if (id == datasetItem.ID)
                    {
                        id = id + 1;
                    }
                    else if (id < datasetItem.ID)
                    {
                        break;
                    }
                }

                DLGRCP_Set dataset = new DLGRCP_Set();
                dataset.Name = "RCP" + id;
                dataset.ID = (ushort)id;
                // A new set starts with the comma separator and is marked valid.
                dataset.Separator = DLGRCP_SEPARATOR.COMMA;
                dataset.Valid = true;

                DataSetList.Add(dataset);
                // Selected before the re-sort. The same object goes into the sorted collection, so
                // the selection survives the swap.
                SelectedDataSet = dataset;

                // Builds a new collection sorted by ID and assigns it through the setter, which
                // moves the manager's subscription. Adding ID 3 to IDs 1, 2 and 4 puts the new set
                // before 4.
                DataSetList = DataSetList.OrderBy(x => x.ID).ToObservableCollection();
                // A null property name is handed to the base notification after the compile status
                // is reset.
                OnPropertyChanged(null);
            }
        }

        /// <summary>
        /// Add new variable to dataset.  
        /// </summary> 
        /// <param name="variableName">Variable to be added</param>
        /// <param name="acfType">ACF DataType</param>
        public override void AddVariable(string variableName, string acfType)
        {
            // Nothing is added when shell utilities are missing. No message box is shown.
            if (this.CCWShellUtilities == null)
            {
                Logger.Error("AddVariable unable to get ICCWShellUtilities!");
                return;
            }

            // Same 128-variable limit as CanExecute. The add is dropped without a message.
            if (VariableList.Count >= 128)
            {
                return;
            }

            // get recipe data type
            DLGRCP_VAR_DATATYPE dlgrcpType = DLGRCP_Helper.GetDLGRCPDatatype(DatatypeUtility.GetAcfStandardDataTypeEnum(acfType));

            // The checks run in this order: complex variable, structure element, user-defined or
            // unsupported type, dimension, string count, and read/write access. The first check
            // that fails stops the add. A call that does not return ZALVELIA_OK is only logged,
            // with no message box.
            bool isComplex = false;
            if (Micro800Utility.VariableIsComplex(variableName, out isComplex) != ZalveLia_RESULT.ZALVELIA_OK)
            {
                Logger.ErrorFormat("Failed to check variable {0} is array/structure!", variableName);
                return;
            }

            if (isComplex)
            {
                ShowMessage(DataAndMetadataRes.RecipeStructureNotSupportMessage);
                return;
            }

            // recipe do not support structure element
            bool isElement;
            if (Micro800Utility.VariableIsElementOfStructure(variableName, out isElement) != ZalveLia_RESULT.ZALVELIA_OK)
            {
                Logger.ErrorFormat("Failed to check variable {0} is array/structure!", variableName);
                return;
            }

            if (isElement)
            {
                ShowMessage(DataAndMetadataRes.RecipeStructureNotSupportMessage);
                return;
            }

            bool isUserDefined;
            if (Micro800Utility.VariableDatatypeIsUserDefined(variableName, out isUserDefined) != ZalveLia_RESULT.ZALVELIA_OK)
            {
                Logger.ErrorFormat("Failed to check variable {0} datatype!", variableName);
                return;
            }

            if (dlgrcpType == DLGRCP_VAR_DATATYPE.UNSUPPORT_DATATYPE || isUserDefined)
            {
                ShowMessage(DataAndMetadataRes.RecipeInvalidDataTypeMessage);
                return;
            }

            // not support array var element
            int dimension;
            if (Micro800Utility.GetVariableDimension(variableName, out dimension) != ZalveLia_RESULT.ZALVELIA_OK)
            {
                Logger.ErrorFormat("Failed to get variable {0} dimension!", variableName);
                return;
            }

            // Dimensions above 3 are rejected. A dimension of 3 or less passes on to the
            // string-count check.
            if (dimension > 3)
            {
                ShowMessage(DataAndMetadataRes.RecipeArrayDimensionLargeSubElementMessage);
                return;
            }

            // not allow exceed maximum string datatype limit
            if (VariableList.Where(x => string.Equals(x.ISaDataType, "STRING", StringComparison.OrdinalIgnoreCase)).Count() >= 4 &&
                string.Equals(acfType, "STRING", StringComparison.OrdinalIgnoreCase))
            {
                // Reached when the set already holds 4 STRING variables, compared
                // case-insensitively, and the new variable is STRING too. A fifth string is
                // refused, while with 3 strings the add goes on.
                ShowMessage(DataAndMetadataRes.RecipeStringTypeLimitExceededMessage);
                return;
            }

            // READ is only a starting value. The out argument overwrites it before it is tested.
            ZalveLia_VariableReadWriteAccess access = ZalveLia_VariableReadWriteAccess.VARACC_READ;
            if (Micro800Utility.GetVariableAccessRights(variableName, out access) != ZalveLia_RESULT.ZALVELIA_OK)
            {
                Logger.ErrorFormat("Failed to get variable {0} access rights!", variableName);
                return;
            }

            // not allow Constant and Module(Read) type
            if (access != ZalveLia_VariableReadWriteAccess.VARACC_READWRITE)
            {
                // Any access other than read-write is refused.
                ShowMessage(DataAndMetadataRes.RecipeInvalidAccessMessage);
                return;
            }

            // A new variable has array length 1 and virtual address 0. Its type name is stored in
            // upper case, and it is appended with Index equal to count plus one.
            DLGRCP_VarVA var = new DLGRCP_VarVA();
            var.Name = variableName;
            var.VarDataType = dlgrcpType;
            var.ISaDataType = acfType.ToUpperInvariant();
            var.ArrayLength = 1;
            var.VirtualAddress = 0;
            var.Valid = true;
            var.Index = VariableList.Count + 1;
            var.ErrorMsg = string.Empty;

            VariableList.Add(var);
            // The sorted copy is a new collection that the setter stores on the selected set. It
            // holds the same objects, so var can still be selected from it.
            VariableList = VariableList.OrderBy(x => x.Index).ToObservableCollection();
            SelectedVariable = var;
            OnPropertyChanged(null);
        }

        /// <summary>
        /// Increment variable order by one  
        /// </summary> 
        public override void IncrementVariableOrder()
        {
            // Swaps indexes with the variable just above it, so selected Index 3 and its neighbour
            // at 2 trade places. This relies on CanExecute keeping the selected Index above 1, so
            // that a variable at Index minus one exists.
            int selVariableIndex = SelectedVariable.Index;
            selVariableIndex--;

            var tempVal = SelectedDataSet.DLGRCP_VarVA.Where(x => selVariableIndex.Equals(x.Index)).First();
            if (tempVal != null)
            {
                int swap = tempVal.Index;
                tempVal.Index = SelectedVariable.Index;
                SelectedVariable.Index = swap;
                // Re-sorting makes the collection order match the swapped indexes, so the list
                // shows the new order.
                VariableList = VariableList.OrderBy(x => x.Index).ToObservableCollection();
                OnPropertyChanged(null);
            }
        }

        /// <summary>
        /// Decrement variable order by one  
        /// </summary> 
        public override void DecrementVariableOrder()
        {
            // Swaps indexes with the variable just below it. For example, Index 3 of 5 trades with
            // Index 4. This relies on CanExecute keeping the selected variable off the last index.
            int selVariableIndex = SelectedVariable.Index;
            selVariableIndex++;

            var tempVal = SelectedDataSet.DLGRCP_VarVA.Where(x => selVariableIndex.Equals(x.Index)).First();
            if (tempVal != null)
            {
                int swap = tempVal.Index;
                tempVal.Index = SelectedVariable.Index;
                SelectedVariable.Index = swap;
                VariableList = VariableList.OrderBy(x => x.Index).ToObservableCollection();
                OnPropertyChanged(null);
            }
        }

        /// <summary>
        /// Delete dataset.  
        /// </summary> 
        public override void DeleteDataSet()
        {
            // A data set must be selected, which CanExecute requires for this command. The removed
            // set's ID is the starting point for the search that picks the next selection.
            int tempDataSetId = SelectedDataSet.ID;
            DLGRCP_Set value = SelectedDataSet;
            // After Remove the set no longer has a position, so whether it was last has to be
            // known beforehand.
            bool isLastElement = IsSelectedElementLast(value); // save before delete
            DataSetList.Remove(value);

            // update selected dataset
            if (DataSetList != null)
            {
                int dataSetToSelect = -1;
                // After removing the last set, the search runs downward from the removed ID;
                // otherwise it runs upward. With IDs 1, 3 and 7, deleting 3 walks up to 7, while
                // deleting 7 walks down to 3.
                if (isLastElement)
                {
                    dataSetToSelect = GetPreviousDataSet(tempDataSetId);
                }
                else
                {
                    dataSetToSelect = GetNextDataSet(tempDataSetId);
                }

                // If the search runs past the ends (below 1 or above 10) and finds no set, the
                // first remaining set is selected, or none when the list is empty. The selected
                // variable belonged to the removed set, so it is cleared.
                if (DataSetList.Any(x => dataSetToSelect.Equals(x.ID)))
                {
                    DLGRCP_Set datasetToSelect = DataSetList.Where(x => dataSetToSelect.Equals(x.ID)).First();
                    if (datasetToSelect != null)
                    {
                        SelectedDataSet = datasetToSelect;
                    }
                }
                else
                {
                    SelectedDataSet = DataSetList.FirstOrDefault();
                    SelectedVariable = null;
                }
            }

            OnPropertyChanged(null);
        }

        /// <summary>
        /// Delete variable.  
        /// </summary> 
        public override void DeleteVariable()
        {
            if (SelectedVariable != null)
            {
                // The zero-based position of the previous variable, kept so that after renumbering
                // the variable that takes the deleted one's place is selected. For example,
                // deleting index 3 of 5 selects the new item at position 2, whose Index is 3.
                // Deleting the last item selects the new last item, or nothing when none is left.
                int tempVariableIndex = SelectedVariable.Index;
                tempVariableIndex--;
                SelectedDataSet.DLGRCP_VarVA.Remove(SelectedVariable);
                // OrderBy buffers and sorts on the first MoveNext, so rewriting Index inside the
                // loop doesn't disturb the order. Remaining indexes 1, 2, 4 and 5 become 1, 2, 3
                // and 4.
                var dlgRcpVarVAList = VariableList.OrderBy(x => x.Index);
                int count = 1;
                foreach (var item in dlgRcpVarVAList)
                {
                    item.Index = count;
                    count++;
                }

                // Stores a sorted copy so that list positions match the new 1-based indexes, which
                // the selection below depends on.
                VariableList = VariableList.OrderBy(x => x.Index).ToObservableCollection();
                // update selected variable
                if (SelectedDataSet != null && SelectedDataSet.DLGRCP_VarVA.Count > tempVariableIndex)
                {
                    SelectedVariable = SelectedDataSet.DLGRCP_VarVA[tempVariableIndex];
                }
                else if (SelectedDataSet != null)
                {
                    SelectedVariable = SelectedDataSet.DLGRCP_VarVA.LastOrDefault();
                }

                OnPropertyChanged(null);
            }
        }

        /// <summary>
        /// Command method to import recipe.  
        /// </summary> 
        public override void ImportRecipe()
        {
            // The output pane is cleared first, so it shows only this import's result.
            SELDALOR.CCWShellUtilities.CCWShellUtilities.Instance.ClearOutputPane(Resource.ModulePageGeneralCaption);
            // The dialog opens in the stored recipe folder. Import reads that folder but never
            // updates it.
            OpenFileDialog openFile = new OpenFileDialog
            {
                Filter = PresentationAndUIRes.RecipeViewModelFileFilterRule,
                InitialDirectory = AppRegUtils.CCWRecipeFolderPath,
                FilterIndex = 1,
            };

            // Cancelling leaves the current data sets untouched.
            if (openFile.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            try
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

                // The file is read into a separate collection first. The existing data is cleared
                // only after it was read, so a failed import keeps it and only the failure is
                // written to the output window.
                ObservableCollection<DLGRCP_Set> importedSets = new ObservableCollection<DLGRCP_Set>();
                ImportExportHelper.ImportDatalogRecipeDataSet(importedSets, openFile.FileName, RecipeElementNodeName);
                // Clears the current collections in place instead of replacing them, so the
                // manager's subscription on DataSetList stays in effect.
                this.ClearDatasetAndVariable();

                foreach (DLGRCP_Set importedSet in importedSets)
                {
                    // Each set is added to the existing collection in file order, and no sort by
                    // ID follows. Each Add raises that collection's change event.
                    DataSetList.Add(importedSet);
                }

                // Selects the first imported set, or none when the file held no sets.
                this.SetDefaultSelectedDataset();

                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;

                // The output shows the file path line, then the success line, each ending in CRLF.
                SELDALOR.CCWShellUtilities.CCWShellUtilities.Instance.WriteToOutputWindow(Resource.ModulePageGeneralCaption, string.Format(PresentationAndUIRes.ImportOutPutPathInfo, openFile.FileName) + "\r\n" + PresentationAndUIRes.RecipeViewModelImportRecipeSuccessMessage + "\r\n", false);
                OnPropertyChanged(null);
            }
            catch (Exception)
            {
                SELDALOR.CCWShellUtilities.CCWShellUtilities.Instance.WriteToOutputWindow(Resource.ModulePageGeneralCaption, string.Format(PresentationAndUIRes.ImportOutPutPathInfo, openFile.FileName) + "\r\n" + PresentationAndUIRes.RecipeViewModelImportRecipeFailedMessage + "\r\n", false);
            }
        }

        /// <summary>
        /// Null when the list is empty, which also makes VariableList null.
        /// </summary>
        private void SetDefaultSelectedDataset()
        {
            SelectedDataSet = DataSetList.FirstOrDefault();
        }

        private void ClearDatasetAndVariable()
        {
            // Clears the data set list first. VariableList is still the selected set's own
            // collection, so the next step also empties that set's variables.
            if (DataSetList != null)
            {
                DataSetList.Clear();
            }

            if (VariableList != null)
            {
                VariableList.Clear();
            }
        }

        /// <summary>
        /// Command method to export recipe.  
        /// </summary> 
        public override void ExportRecipe()
        {
            // The output pane is cleared first, so it shows only this export's result.
            SELDALOR.CCWShellUtilities.CCWShellUtilities.Instance.ClearOutputPane(Resource.ModulePageGeneralCaption);
            // Overwrite prompting is turned off because the existence check below asks its own
            // Yes/No question and changes the success text.
            SaveFileDialog saveFile = new SaveFileDialog
            {
                Filter = PresentationAndUIRes.RecipeViewModelFileFilterRule,
                InitialDirectory = AppRegUtils.CCWRecipeFolderPath,
                FilterIndex = 1,
                OverwritePrompt = false
            };

            if (saveFile.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            try
            {
                // The chosen folder is saved as the next starting folder for both dialogs. This
                // happens before the replace question, so it is kept even if the user then
                // declines.
                AppRegUtils.CCWRecipeFolderPath = System.IO.Path.GetDirectoryName(saveFile.FileName);
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                string information = PresentationAndUIRes.RecipeViewModelExportRecipeSuccessMessage;

                if (System.IO.File.Exists(saveFile.FileName))
                {
                    // Answering No returns without writing the file or any output message.
                    // Answering Yes switches the success text to the replace message.
                    if (DialogResult.No == CCWMessageBox.Show(string.Format(PresentationAndUIRes.FileExistInformation, saveFile.FileName) + "\r\n" + PresentationAndUIRes.FileReplaceRemindInfo, PresentationAndUIRes.ConnectedComponentsCaption, MessageBoxButtons.YesNo, MessageBoxIcon.Warning))
                    {
                        return;
                    }

                    information = PresentationAndUIRes.RecipeViewModelExportRecipeReplaceSuccessMessage;
                }

                // Writes the whole data set list under the recipe element name, in its current
                // order.
                ImportExportHelper.SaveToXml(DataSetList, saveFile.FileName, RecipeElementNodeName);

                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
                SELDALOR.CCWShellUtilities.CCWShellUtilities.Instance.WriteToOutputWindow(Resource.ModulePageGeneralCaption, string.Format(PresentationAndUIRes.ExportOutPutPathInfo, saveFile.FileName) + "\r\n" + information + "\r\n", false);
            }
            catch (Exception)
            {
                // A failure is only written to the output window. No message box is shown.
                SELDALOR.CCWShellUtilities.CCWShellUtilities.Instance.WriteToOutputWindow(Resource.ModulePageGeneralCaption, string.Format(PresentationAndUIRes.ExportOutPutPathInfo, saveFile.FileName) + "\r\n" + PresentationAndUIRes.RecipeViewModelExportRecipeFailedMessage + "\r\n", false);
            }
        }

        /// <summary>
        /// Parameterless handler type of evtOnBuildDone, which OnBuildDone raises.
        /// </summary>
        public delegate void dlgOnBuildDone();
    }
}

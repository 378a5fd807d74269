using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.ViewModel.Helpers.Commands;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.Helpers;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel.DLGRCP;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using CCWO = TorvaZa.ConnectedComponentsWorkbench.CCWSingletons;
using System.Windows.Input;
using CCWShlUtil = SELDALOR.CCWShellUtilities;
using System.Windows;

using System.Windows.Forms;
using SELDALOR.Micro800.Globalization;
using CCWUPM = TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;
using SELDALOR.CCWShellUtilities;
using SELDALOR.ShellInterop;
using CCWUI = SELDALOR.UI.Framework;
using CCWDA = TorvaZa.ConnectedComponentsWorkbench.CCWUtilities.DatatypeUtility;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Shell;
using EnvDTE;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.Datalog
{
    /// <summary>
    /// Datalog View Data Model
    /// </summary>
    public class DatalogViewModel : DatalogRecipeCommandViewModel
    {
        #region Constants

        /// <summary>
        /// Specify Datalog Element Node Name
        /// </summary>
        private const string DataLogElementNodeName = "DataSet";

        #endregion

        #region Private Members

        /// <summary>
        /// Keeps track of the Data Log Variable selected in UI by user
        /// </summary>
        private DLGRCP_VarVA _selectedVariable;

        /// <summary>
        /// keep track of number of items to display on Data Sets and therefore, the Variables list  on the UI.
        /// </summary>
        private int _pItemCount;

        /// <summary>
        /// Keeps track of the selected Data log dataset selected in the UI by user
        /// </summary>
        private DLGRCP_Set _dataset;

        /// <summary>
        /// Store the BuildEvents in member variable for preventing from being disposed prematurely.
        /// </summary>
        private BuildEvents buildEvents_;

        /// <summary>
        /// Datalog path of registry key.
        /// </summary>
        private const string dataLogKey = "CCWDatalogLocation";
        protected ICCWShellUtilities CCWShellUtilities = null;

        #endregion
        /// <summary>
        /// Build finnished event handle.
        /// </summary>
        public event dlgOnBuildDone evtOnBuildDone;
        private string _errorMessage = string.Empty;

        /// <summary>
        /// Event handler delegate for build process finnish.
        /// This is needed due to distruction of rpcManger object during build processing.
        /// </summary>
        public delegate void dlgOnBuildDone();

        private DatalogObject _datalogObject;

        #region Constructors
        /// <summary>
        /// public constructor for the Datalog View Model
        /// </summary>
        public DatalogViewModel() : base()
        {
            // Dirty monitoring is switched on before Initialize so that its setup is already
            // tracked.
            SetEnableDirtyMonitor(true);
            // The field is always null at construction, so the service is looked up from the
            // singleton provider. If that fails, Initialize is skipped and AddVariable later
            // refuses to work.
            if (CCWShellUtilities == null)
            {
                CCWShellUtilities = CCWO.CCWSingleton.Instance.GetServiceProvider(CCWO.CCWSingleton.Provider_CCWShellUtilities) as ICCWShellUtilities;
                if (CCWShellUtilities == null)
                {
                    CCWViewModelBase.Logger.Error("Unable to get ICCWShellUtilities!");
                    return;
                }
            }
            this.Initialize();
        }

        /// <summary>
        /// Public constructor for the Datalog View Model
        /// </summary>
        /// <param name="deviceInfo">IDeviceInfo</param>
        public DatalogViewModel(IDeviceInfo deviceInfo, SELDALOR.Micro800Controller.ConnectedController connectedController, ICCWShellUtilities ccwShellUtils) : base(deviceInfo, connectedController)
        {
            SetEnableDirtyMonitor(true);
            // A supplied shell utility takes priority over the singleton lookup. Without either,
            // Initialize is skipped.
            if (ccwShellUtils != null)
            {
                CCWShellUtilities = ccwShellUtils;
            }
            else
            {
                CCWShellUtilities = CCWO.CCWSingleton.Instance.GetServiceProvider(CCWO.CCWSingleton.Provider_CCWShellUtilities) as ICCWShellUtilities;
                if (CCWShellUtilities == null)
                {
                    CCWViewModelBase.Logger.Error("Unable to get ICCWShellUtilities!");
                    return;
                }
            }

            this.Initialize();
        }
        #endregion
        private bool canShowMessage { get; set; }
        #region Dispose

        /// <summary>
        /// Clean up object to properly release memory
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
        #endregion

        #region Events

        protected override void ControllerIsOnlineChanged(object sender, EventArgs e)
        {
            base.ControllerIsOnlineChanged(sender, e);
        }
        #endregion

        /// <summary>
        /// Every property change marks the datalog as not compiled. Because of this, any edit made
        /// through this view model invalidates the previous compile status.
        /// </summary>
        protected override void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            CCWShlUtil.Micro800Utility.SetDatalogCompileStatus(false);
            base.OnPropertyChanged(propertyName);
        }

        /// <summary>
        /// Update Dataobjects (datalogobject) from deviceInfo
        /// </summary>
        public void UpdateDataObjects()
        {
            if (this.DeviceInfoInstance != null)
            {
                // ushort.MaxValue is passed as the second lookup argument. If no datalog config
                // object is found, the data set list and selection are left untouched.
                _datalogObject = DeviceInfoInstance.FindObject(SuperTDBConstants.GUID_DatalogConfig, ushort.MaxValue) as DatalogObject;
                if(_datalogObject != null)
                {
                    if (_datalogObject.DLG_Manager.DatalogConfig.DLGRCP_Set == null)
                    {
                        _datalogObject.DLG_Manager.DatalogConfig.DLGRCP_Set = new ObservableCollection<DLGRCP_Set>();
                    }

                    this.DataSetList = this._datalogObject.DLG_Manager.DatalogConfig.DLGRCP_Set;

                    // Selection is cleared after rebinding, so no set from a previous device
                    // object stays selected.
                    this.SelectedDataSet = null;
                }
            }
        }
        #region Public Properties
        /// <summary>
        /// Command to Delete selected DataSet
        /// </summary>
        public ICommand DeleteDataSetCommand { get; set; }

        /// <summary>
        /// Command to Add selected DataSet
        /// </summary>
        public ICommand AddDataSetCommand { get; set; }

        /// <summary>
        /// Command to Delete selected variable
        /// </summary>
        public ICommand DeleteVariableCommand { get; set; }

        /// <summary>
        /// Command to add selected variable
        /// </summary>
        public ICommand AddVariableCommand { get; set; }

        /// <summary>
        /// Command to increment selected variable order
        /// </summary>
        public ICommand IncrementOrderCommand { get; set; }

        /// <summary>
        /// Command to decrement selected variable order
        /// </summary>
        public ICommand DecrementOrderCommand { get; set; }

        /// <summary>
        /// Command to Import Datalog
        /// </summary>
        public ICommand ImportDatalogCommand { get; set; }

        /// <summary>
        /// Command to Export Datalog
        /// </summary>
        public ICommand ExportDatalogCommand { get; set; }

        /// <summary>
        /// Observable collection of datasets in the Datalog that will be bound to the UI
        /// </summary>
        public ObservableCollection<DLGRCP_Set> DataSetList
        {
            // When the config has no collection yet, one is created lazily and the manager is
            // subscribed to its change events. Without the subscription, edits to the new
            // collection would go unseen by the manager.
            get
            {
                if(_datalogObject.DLG_Manager.DatalogConfig.DLGRCP_Set == null)
                {
                    _datalogObject.DLG_Manager.DatalogConfig.DLGRCP_Set = new ObservableCollection<DLGRCP_Set>();
                    _datalogObject.DLG_Manager.SubscribeCollectionChangedEvent();
                }
                return _datalogObject.DLG_Manager.DatalogConfig.DLGRCP_Set;
            }
            // The manager is unsubscribed from the old collection before the swap and resubscribed
            // after it. This keeps it listening only to the collection now stored in the config.
            // The same order applies to VariableList.
            set
            {
                _datalogObject.DLG_Manager.UnsubscribeCollectionChangedEvent();
                _datalogObject.DLG_Manager.DatalogConfig.DLGRCP_Set = value;
                _datalogObject.DLG_Manager.SubscribeCollectionChangedEvent();
                NotifyPropertyChanged("DataSetList");
            }
        }

        /// <summary>
        /// Gets or sets the observable collection of variables in the Datalog
        /// </summary>
        public ObservableCollection<DLGRCP_VarVA> VariableList
        {
            get
            {
                if (SelectedDataSet != null)
                {
                    return SelectedDataSet.DLGRCP_VarVA;
                }

                return null;
            }
            // SelectedDataSet must be non-null here, or this throws. Callers reach it only after
            // VariableList was read as non-null.
            set
            {
                _datalogObject.DLG_Manager.UnsubscribeCollectionChangedEvent();
                this.SelectedDataSet.DLGRCP_VarVA = value;
                _datalogObject.DLG_Manager.SubscribeCollectionChangedEvent();
                this.NotifyPropertyChanged("VariableList");
            }
        }

        /// <summary>
        /// Gets or sets the Data Log Variable selected in UI by user
        /// </summary>
        public DLGRCP_VarVA SelectedVariable
        {
            get
            {
                return _selectedVariable;
            }

            set
            {
                _selectedVariable = value;
                this.NotifyPropertyChanged("SelectedVariable");
            }
        }

        /// <summary>
        /// Gets or sets the Data log dataset selected in the UI by user
        /// </summary>
        public DLGRCP_Set SelectedDataSet
        {
            get
            {
                return this._dataset;
            }

            set
            {
                _dataset = value;
                this.VariableListPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the number of items to display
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
                this.NotifyPropertyChanged("ItemCount");


            }
        }

        public string ErrorMessage
        {
            get { return _errorMessage; }
            set
            {
                // Raises the change only when the value really differs by ordinal comparison. A
                // null current value always counts as a change.
                if (_errorMessage == null || (_errorMessage != null && !_errorMessage.Equals(value, StringComparison.Ordinal)))
                {
                    _errorMessage = value;
                    OnPropertyChanged("ErrorMessage");
                }
            }
        }

        public string SelectedSeparator
        {
            get
            {
                // Maps the stored enum value to its localized display name. The reverse mapping is
                // GetEnumSeparatorFromLocalizedNames.
                if (SelectedDataSet != null)
                    return LocalizedEnumExtensions.GetLocalizedSeparatorNames(Enum.GetValues(typeof(DLGRCP_SEPARATOR)).Cast<DLGRCP_SEPARATOR>().Where(x => x == SelectedDataSet.Separator)).FirstOrDefault();
                else
                    return string.Empty;
            }
            set
            {
                // An unrecognized name maps to NA. Since the picker list excludes NA, only
                // unexpected text can store it. SelectedDataSet must be non-null.
                DLGRCP_SEPARATOR enumSep = GetEnumSeparatorFromLocalizedNames(value);
                if (enumSep != SelectedDataSet.Separator)
                {
                    SelectedDataSet.Separator = enumSep;
                    OnPropertyChanged("SelectedSeparator");
                }
            }
        }

        public IEnumerable<string> SeparatorValues
        {
            // NA is left out so the user can only choose a real separator.
            get { return Enum.GetValues(typeof(DLGRCP_SEPARATOR)).Cast<DLGRCP_SEPARATOR>().Where(x => x != DLGRCP_SEPARATOR.NA).GetLocalizedSeparatorNames(); }
        }

        public string Description
        {
            get
            {
                return SelectedDataSet != null ? SelectedDataSet.Description : string.Empty;
            }
            set
            {
                string str = value;

                // SelectedDataSet must be non-null. The change is raised only when the description
                // text actually differs.
                if (String.Compare(SelectedDataSet.Description, str) != 0)
                {
                    SelectedDataSet.Description = value;
                    OnPropertyChanged("Description");
                }
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Notify Property changed events for SelectedDataset and the VariableList observable collection
        /// </summary>
        public void VariableListPropertyChanged()
        {
            this.NotifyPropertyChanged("SelectedDataSet");
            this.NotifyPropertyChanged("VariableList");
        }

        /// <summary>
        /// Method supports drag\drop gestures for variables.
        /// </summary>
        /// <param name="dataSet">Type of this parameter must be DLGRCP_Set</param>
        public void DropVariables(object dataSet)
        {
            // We expect this argument to be of the right type
            DLGRCP_Set set = dataSet as DLGRCP_Set;

            if (set != null)
            {
                // The drop copies the dragged variable's fields into a new object and appends it
                // to the target set with the next index. The same variable can therefore appear in
                // two sets as separate objects. SelectedVariable must be non-null. The
                // 128-variable limit is not checked here.
                DLGRCP_VarVA variable = new DLGRCP_VarVA()
                {
                    Index = set.DLGRCP_VarVA.Count + 1,
                    ISaDataType = SelectedVariable.ISaDataType,
                    Name = SelectedVariable.Name,
                    Valid = SelectedVariable.Valid,
                    VarDataType = SelectedVariable.VarDataType,
                    ArrayLength = SelectedVariable.ArrayLength,
                    VirtualAddress = SelectedVariable.VirtualAddress
                };

                set.DLGRCP_VarVA.Add(variable);

                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Handles user dragging variables by return an IDataObject
        /// representing the selected variable
        /// </summary>
        /// <returns>The DataObject representing a data log variable being dragged</returns>
        public System.Windows.DataObject DragVariables()
        {
            if (this.SelectedVariable != null)
            {
                // The "myFormat" key must match the format name the drop target asks for.
                // Otherwise the dragged variable is not found.
                return new System.Windows.DataObject("myFormat", this.SelectedVariable);
            }

            return null;
        }

        /// <summary>
        /// Sets the separator of the selected dataset from its localized name.
        /// </summary>
        /// <param name="separator">the localized separator name</param>
        public void SetSelectedSeparator(object separator)
        {
            // Calls ToString on the argument, so a null argument throws. An empty name leaves the
            // separator unchanged.
            if (!string.IsNullOrEmpty(separator.ToString()))
            {
                this.SelectedSeparator = separator.ToString();
            }
        }

        /// <summary>
        /// Set Default Data log Variable to be the first one in the list if none selected
        /// </summary>
        public void SetSelectedVariable()
        {
            if (this.SelectedVariable == null &&
                this.SelectedDataSet != null &&
                this.SelectedDataSet.DLGRCP_VarVA != null &&
                this.SelectedDataSet.DLGRCP_VarVA.Count > 0)
            {
                this.SelectedVariable = this.SelectedDataSet.DLGRCP_VarVA[0];
            }
        }

        /// <summary>
        /// Check to see if dataset has reached the limit (128 in this case)
        /// </summary>
        /// <returns>Boolean based on whether limit has been reached</returns>
        public bool IsVariableLimitReached()
        {
            // Returns true at 128 or more variables, matching HelperMethods.MAXNOOFVARIABLES.
            // SelectedDataSet must be non-null.
            return this.SelectedDataSet.DLGRCP_VarVA.Count >= 128;
        }

        #endregion

        #region Helper Methods
        /// <summary>
        /// Select previous data set in the Data log via TAB control
        /// </summary>
        public void SelectPreviousDataSet()
        {
            if (SelectedDataSet != null)
            {
                int currentDataSetId = SelectedDataSet.ID;
                currentDataSetId = currentDataSetId - 1;
                // IDs start at 1, so from ID 1 there is no previous set. The index check below
                // also stops at the first tab even when IDs have gaps.
                if (currentDataSetId >= 1)
                {
                    if (!DataSetList.IndexOf(SelectedDataSet).Equals(0))
                    {
                        //get previous valid dataset id
                        currentDataSetId = GetPreviousDataSet(currentDataSetId);
                        //Check if it is valid
                        if (DataSetList.Any(x => currentDataSetId.Equals(x.ID)))
                        {
                            DLGRCP_Set selectedItem = DataSetList.Where(x => currentDataSetId.Equals(x.ID)).First();
                            if (selectedItem != null)
                            {
                                this.SelectedDataSet = selectedItem;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Select next data set in the Data log via TAB control
        /// </summary>
        public void SelectNextDataSet()
        {
            if (SelectedDataSet != null)
            {
                int currentDataSetId = SelectedDataSet.ID;
                currentDataSetId = currentDataSetId + 1;
                // IDs never exceed MAXNOOFDATASETS (10), so from ID 10 there is no next set.
                if (currentDataSetId <= 10)
                {
                    if (!IsSelectedElementLast(SelectedDataSet))
                    {
                        //get next valid dataset id
                        currentDataSetId = GetNextDataSet(currentDataSetId);
                        //Check if it is valid
                        if (DataSetList.Any(x => currentDataSetId.Equals(x.ID)))
                        {
                            DLGRCP_Set selectedItem = DataSetList.Where(x => currentDataSetId.Equals(x.ID)).First();
                            if (selectedItem != null)
                            {
                                this.SelectedDataSet = selectedItem;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Select previous variable in the List via TAB control 
        /// </summary>
        public void SelectPreviousVariable()
        {
            if (SelectedVariable != null)
            {
                int currentVariableIndex = SelectedVariable.Index;
                currentVariableIndex = currentVariableIndex - 1;
                // Variable indexes are 1-based and contiguous from 1 to Count. DeleteVariable
                // renumbers them, so an index in this range always has a matching element.
                if (currentVariableIndex >= 1 && currentVariableIndex <= SelectedDataSet.DLGRCP_VarVA.Count)
                {
                    DLGRCP_VarVA selectedItem = SelectedDataSet.DLGRCP_VarVA.Where(x => currentVariableIndex.Equals(x.Index)).First();
                    if (selectedItem != null)
                    {
                        this.SelectedVariable = selectedItem;
                    }
                }
            }
        }

        /// <summary>
        /// Select next variable in the List via TAB control
        /// </summary>
        public void SelectNextVariable()
        {
            if (SelectedVariable != null)
            {
                int currentVariableIndex = SelectedVariable.Index;
                currentVariableIndex = currentVariableIndex + 1;
                if (currentVariableIndex <= SelectedDataSet.DLGRCP_VarVA.Count && currentVariableIndex <= HelperMethods.MAXNOOFVARIABLES)
                {
                    DLGRCP_VarVA selectedItem = SelectedDataSet.DLGRCP_VarVA.Where(x => currentVariableIndex.Equals(x.Index)).First();
                    if (selectedItem != null)
                    {
                        this.SelectedVariable = selectedItem;
                    }
                }
            }
        }

        #endregion
        /// <summary>
        /// Show a message Via MessageBox
        /// </summary>
        /// <param name="message">string </param>
        private void ShowMessage(String message)
        {
            // Messages are shown only when canShowMessage is set. Otherwise a rejected variable is
            // refused silently.
            if (canShowMessage)
                System.Windows.Forms.MessageBox.Show(message, GeneralUtilitesRes.GeneralUtilitiesConnectedComponentsWorkbench, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Forwards the shell's build-done notification to subscribers of evtOnBuildDone.
        /// </summary>
        private void OnBuildDone(vsBuildScope scope, vsBuildAction action)
        {
            if (evtOnBuildDone != null)
            {
                evtOnBuildDone();
            }
        }

        /// <summary>
        /// Compares with the current culture's resource strings ordinally. The name must therefore
        /// exactly match the text that SeparatorValues produced.
        /// </summary>
        private DLGRCP_SEPARATOR GetEnumSeparatorFromLocalizedNames(string name)
        {
            if (string.Equals(name, DataAndMetadataRes.DatalogRecipeSeparatorComma, StringComparison.Ordinal))
                return DLGRCP_SEPARATOR.Comma;
            else if (string.Equals(name, DataAndMetadataRes.DatalogRecipeSeparatorSpace, StringComparison.Ordinal))
                return DLGRCP_SEPARATOR.Space;
            else if (string.Equals(name, DataAndMetadataRes.DatalogRecipeSeparatorSemiColon, StringComparison.Ordinal))
                return DLGRCP_SEPARATOR.SemiColon;
            else if (string.Equals(name, DataAndMetadataRes.DatalogRecipeSeparatorTab, StringComparison.Ordinal))
                return DLGRCP_SEPARATOR.Tab;
            else
                return DLGRCP_SEPARATOR.NA;
        }

        /// <summary>
        /// Walks downward from the given ID until a set with that ID exists or the ID drops below
        /// 1. It can therefore return 0 when no lower set exists. Callers check the result with Any
        /// before using it.
        /// </summary>
        private int GetPreviousDataSet(int currentDataSetId)
        {
            //Check if it is valid
            while (!DataSetList.Any(x => currentDataSetId.Equals(x.ID)) && currentDataSetId >= 1)
            {
                currentDataSetId--;
            }

            return currentDataSetId;
        }


        /// <summary>
        /// Walks upward until a set with that ID exists or the ID passes 10, the data set limit. It
        /// can return 11 when nothing higher exists, which callers reject with Any.
        /// </summary>
        private int GetNextDataSet(int currentDataSetId)
        {
            //Check if it is valid
            while (!DataSetList.Any(x => currentDataSetId.Equals(x.ID)) && currentDataSetId <= 10)
            {
                currentDataSetId++;
            }

            return currentDataSetId;
        }

        private bool IsSelectedElementLast(DLGRCP_Set selectedItem)
        {
            return DataSetList.IndexOf(selectedItem) == (DataSetList.Count - 1);
        }
        #region Override Command Execution Methods
        /// <summary>
        /// Check to see if command can be executed 
        /// </summary>
        /// <param name="command">ICommand object that requests for execution</param>
        /// <returns>Boolean decision based on whether commadnd can be executed</returns>
        public override bool CanExecute(ICommand command)
        {
            if (command is DeleteDataSetCommand)
            {
                // Deleting a data set is blocked while the controller is online. The other edit
                // commands do not check this.
                return !IsOnline && (SelectedDataSet != null);
            }
            else if (command is AddDataSetCommand)
            {
                return DataSetList.Count < HelperMethods.MAXNOOFDATASETS;
            }
            else if (command is DeleteVariableCommand)
            {
                return (SelectedDataSet != null) && (SelectedVariable != null);
            }
            else if (command is AddVariableCommand)
            {
                return (SelectedDataSet != null) && (SelectedDataSet.DLGRCP_VarVA.Count < HelperMethods.MAXNOOFVARIABLES);
            }
            else if (command is IncrementOrderCommand)
            {
                return (SelectedVariable != null) && !(SelectedVariable.Index == 1);
            }
            else if (command is DecrementOrderCommand)
            {
                return (SelectedVariable != null) && !(SelectedVariable.Index == SelectedDataSet.DLGRCP_VarVA.Count);
            }
            else if (command is ImportDatalogCommand)
            {
                return true;
            }
            else if (command is ExportDatalogCommand)
            {
                return DataSetList.Count > 0;
            }
            return false;
        }

        /// <summary>
        /// Add DataSet Command
        /// </summary>
        public override void AddDataSet()
        {
            if (DataSetList.Count() < HelperMethods.MAXNOOFDATASETS) //check for datasets < 10
            {
                // Finds the lowest unused ID by walking the existing IDs in ascending order. While
                // the sorted IDs match the counter it advances; at the first gap it stops. For
                // example, IDs 1,2,4 give 3, while IDs 1,2,3 give 4. Duplicate IDs are tolerated
                // because a repeat no longer equals the advanced counter and is less than it.
                int ii = 1;
                foreach (var i in DataSetList.OrderBy(i => i.ID))
                {
                    if (ii == i.ID)
                        ii++;
                    else if (ii < i.ID)
                        break;
                }
                DLGRCP_Set pDL_SelectedDataSet = new DLGRCP_Set();
                pDL_SelectedDataSet.Name = "DSET" + ii;
                pDL_SelectedDataSet.ID = (ushort)ii;
                pDL_SelectedDataSet.Separator = DLGRCP_SEPARATOR.Comma;
                pDL_SelectedDataSet.Valid = true;
                DataSetList.Add(pDL_SelectedDataSet);

                // The new set is selected before the list is replaced. The selection holds the
                // object reference, and that same object is carried into the sorted copy.
                SelectedDataSet = pDL_SelectedDataSet;
                // The new set is appended at the end and then the list is rebuilt sorted by ID, so
                // the tabs stay in ID order even when a gap was filled. Assigning DataSetList
                // swaps the manager's collection-changed subscription onto the new collection.
                DataSetList = DataSetList.OrderBy(x => x.ID).ToObservableCollection();
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Add Variable to selected dataset
        /// </summary>
        /// <param name="variableName">name of variable to add </param>
        /// <param name="acfType">acftype of variable to add</param>
        public override void AddVariable(string variableName, string acfType)
        {
            if (CCWShellUtilities == null)
            {
                CCWViewModelBase.Logger.Error("AddVariable unable to get ICCWShellUtilities!");
                return;
            }

            // restricted to the number of variables less than  128
            if (VariableList.Count >= HelperMethods.MAXNOOFVARIABLES)
            {
                return;
            }
            DLGRCP_VAR_DATATYPE varDataType = DLGRCP_Helper.GetDLGRCPDatatype(CCWDA.GetAcfStandardDataTypeEnum(acfType));

            // Each SDK check rejects the variable on a non-OK result, logging it without showing a
            // message. The checks run in order: complex type, structure member, user-defined type,
            // array dimension, string quota. Only a definite positive answer shows the user a
            // message.
            bool ret = false;
            ZalveLia_RESULT varIsComplexSdkCallResult = CCWShlUtil.Micro800Utility.VariableIsComplex(variableName, out ret);
            // if IsComplex return's status other than OK, we don't know whether it is actual problem with variable,
            // so maybe statement should be changed
            if (varIsComplexSdkCallResult != ZalveLia_RESULT.OK)
            {
                CCWViewModelBase.Logger.ErrorFormat("Failed to check variable {0} is array/structure!", variableName);
                return;
            }

            if (ret == true)
            {
                ShowMessage(DataAndMetadataRes.DatalogStructureNotSupportMessage);
                return;
            }

            bool varIsElementOfStructure = false;
            ZalveLia_RESULT varIsElementOfStructureSdkCallResult = CCWShlUtil.Micro800Utility.VariableIsElementOfStructure(variableName, out varIsElementOfStructure);
            if (varIsElementOfStructureSdkCallResult != ZalveLia_RESULT.OK)
            {
                CCWViewModelBase.Logger.ErrorFormat("Failed to check variable {0} is array/structure!", variableName);
                return;
            }
            if (varIsElementOfStructure == true)
            {
                ShowMessage(DataAndMetadataRes.DatalogStructureNotSupportMessage);
                return;
            }

            bool varDataType_IsUserDefined = false;
            ZalveLia_RESULT varUserDefinedCheck = CCWShlUtil.Micro800Utility.VariableDatatypeIsUserDefined(variableName, out varDataType_IsUserDefined);
            if (varUserDefinedCheck != ZalveLia_RESULT.OK)
            {
                CCWViewModelBase.Logger.ErrorFormat("Failed to check variable {0} datatype!", variableName);
                return;
            }
            if (varDataType == DLGRCP_VAR_DATATYPE.USER || varDataType_IsUserDefined)
            {
                ShowMessage(DataAndMetadataRes.DatalogInvalidDataTypeMessage);
                return;
            }


            int varDimension = 0;
            ZalveLia_RESULT varGetDimensionSdkCallResult = CCWShlUtil.Micro800Utility.GetVariableDimension(variableName, out varDimension);
            if (varGetDimensionSdkCallResult != ZalveLia_RESULT.OK)
            {
                CCWViewModelBase.Logger.ErrorFormat("Failed to get variable {0} dimension!", variableName);
                return;
            }
            // Arrays with more than 3 dimensions are refused.
            if (varDimension > 3)
            {
                ShowMessage(DataAndMetadataRes.DatalogArrayDimensionLargeSubElementMessage);
                return;
            }

            // At most MAXNOOFVARIABLE_STRING (4) STRING variables per set. Existing entries are
            // counted case-insensitively by their stored upper-case type name.
            if (VariableList.Where(x => string.Equals(x.ISaDataType, "STRING", StringComparison.OrdinalIgnoreCase)).Count() >= HelperMethods.MAXNOOFVARIABLE_STRING
                && string.Equals(acfType, "STRING", StringComparison.OrdinalIgnoreCase))
            {
                ShowMessage(DataAndMetadataRes.DatalogStringTypeLimitExceededMessage);
                return;
            }

            
            DLGRCP_VarVA variable = new DLGRCP_VarVA();
            variable.Name = variableName;
            variable.VarDataType = varDataType;
            // The type name is stored upper-case, and the STRING quota check above compares
            // against that stored form.
            variable.ISaDataType = acfType.ToUpperInvariant();
            variable.ArrayLength = 1;
            variable.VirtualAddress = 0;
            variable.Valid = true;
            // The new variable is appended with the next 1-based index. This keeps the indexes
            // contiguous.
            variable.Index = VariableList.Count + 1;
            variable.ErrorMsg = String.Empty;
            VariableList.Add(variable);
            VariableList = VariableList.OrderBy(x => x.Index).ToObservableCollection();
            SelectedVariable = variable;
            this.OnPropertyChanged();

        }

        /// <summary>
        /// Move selected variable up in the order
        /// </summary>
        public override void IncrementVariableOrder()
        {
            int selVariableIndex = SelectedVariable.Index;
            selVariableIndex = selVariableIndex - 1;
            // Swaps Index values with the neighbour one position higher in the list, then
            // re-sorts. CanExecute blocks this when the selected variable has Index 1, so the
            // neighbour exists. First() throws if it does not, which means the null check after it
            // never triggers.
            DLGRCP_VarVA item = SelectedDataSet.DLGRCP_VarVA.Where(x => selVariableIndex.Equals(x.Index)).First();

            if (item != null)
            {
                int tempIndex = item.Index;
                item.Index = SelectedVariable.Index;
                SelectedVariable.Index = tempIndex;
                // The re-sort replaces the collection so the displayed order follows the swapped
                // indexes. Both items keep their object identity, so SelectedVariable still points
                // into the new list.
                VariableList = VariableList.OrderBy(x => x.Index).ToObservableCollection();
                this.OnPropertyChanged();
                this.OnPropertyChanged("SelectedVariable");
            }
        }

        /// <summary>
        /// Move selected variable down in the order
        /// </summary>
        public override void DecrementVariableOrder()
        {
            int selVariableIndex = SelectedVariable.Index;
            selVariableIndex = selVariableIndex + 1;
            // Mirror of IncrementVariableOrder, swapping with Index + 1. CanExecute blocks this
            // when the selected variable is the last one.
            DLGRCP_VarVA item = SelectedDataSet.DLGRCP_VarVA.Where(x => selVariableIndex.Equals(x.Index)).First();

            if (item != null)
            {
                int tempIndex = item.Index;
                item.Index = SelectedVariable.Index;
                SelectedVariable.Index = tempIndex;
                VariableList = VariableList.OrderBy(x => x.Index).ToObservableCollection();
                this.OnPropertyChanged();
                this.OnPropertyChanged("SelectedVariable");
            }
        }

        /// <summary>
        /// Delete selected dataset
        /// </summary>
        public override void DeleteDataSet()
        {
            int removeID = SelectedDataSet.ID;
            DLGRCP_Set toDelete = SelectedDataSet;
            // Whether the deleted set was the last tab must be captured before removal, because
            // afterwards its position no longer exists. A last tab selects its lower neighbour;
            // any other tab selects the next higher ID. If nothing is found, for example when the
            // list becomes empty, the first remaining set or none is selected, and the selected
            // variable of the removed set is cleared.
            bool isLastElement = IsSelectedElementLast(toDelete);
            DataSetList.Remove(toDelete);
            int dataSetToSelect = -1;
            if (DataSetList != null)
            {
                if (isLastElement)
                {
                    dataSetToSelect = GetPreviousDataSet(removeID);
                }
                else
                {
                    dataSetToSelect = GetNextDataSet(removeID);
                }
                if (DataSetList.Any(x => dataSetToSelect.Equals(x.ID)))
                {
                    DLGRCP_Set selectedItem = DataSetList.Where(x => dataSetToSelect.Equals(x.ID)).First();
                    if (selectedItem != null)
                    {
                        this.SelectedDataSet = selectedItem;
                    }
                }
                else
                {
                    this.SelectedDataSet = DataSetList.FirstOrDefault();
                    this.SelectedVariable = null;
                }
            }
            OnPropertyChanged();
        }

        /// <summary>
        /// Delete selected variable
        /// </summary>
        public override void DeleteVariable()
        {
            if (SelectedVariable != null)
            {
                // The zero-based position of the deleted variable is kept so that whatever slides
                // into that slot gets selected. For example, deleting Index 3 of 5 selects the
                // item renumbered to 3. Deleting the last item selects the new last item, or
                // nothing when the list is empty.
                int selectedIndex = SelectedVariable.Index;
                selectedIndex--;

                this.SelectedDataSet.DLGRCP_VarVA.Remove(SelectedVariable);

                // Renumbers the remaining variables as 1..Count in their existing order. This
                // closes the gap left by the removal; the previous/next navigation and the reorder
                // commands depend on these contiguous indexes.
                var newList = VariableList.OrderBy(x => x.Index);
                int index = 1;
                foreach (var item in newList)
                {
                    item.Index = index;
                    index++;
                }
                VariableList = VariableList.OrderBy(x => x.Index).ToObservableCollection();
                if (SelectedDataSet != null && SelectedDataSet.DLGRCP_VarVA.Count > selectedIndex)
                    SelectedVariable = SelectedDataSet.DLGRCP_VarVA[selectedIndex];
                else if (SelectedDataSet != null)
                    SelectedVariable = SelectedDataSet.DLGRCP_VarVA.LastOrDefault();
                this.OnPropertyChanged();
            }
        }
        #endregion

        /// <summary>
        /// Import datalog recipe from file
        /// </summary>
        public override void ImportDatalog()
        {
            SELDALOR.CCWShellUtilities.CCWShellUtilities.Instance.ClearOutputPane(SELDALOR.IOFramework.Globalization.Resource.ModulePageGeneralCaption);
            System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
            openFileDialog.Filter = PresentationAndUIRes.DatalogViewModelImportExportDatalogFilter;
            openFileDialog.InitialDirectory = AppRegUtils.CCWDatalogFolderPath;
            openFileDialog.FilterIndex = 1;

            if (openFileDialog.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            try
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                // The file is read into a separate collection first. The current sets and
                // variables are cleared only after it was read, so a failed import keeps the old
                // setup.
                ObservableCollection<DLGRCP_Set> importedSets = new ObservableCollection<DLGRCP_Set>();
                ImportExportHelper.ImportDatalogRecipeDataSet(importedSets, openFileDialog.FileName, DataLogElementNodeName);
                this.ClearDatasetAndVariable();
                foreach (DLGRCP_Set importedSet in importedSets)
                {
                    DataSetList.Add(importedSet);
                }
                SetDefaultSelectedDataset();
                // The cursor reset sits inside the try, so it does not run on the failure path.
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;

                SELDALOR.CCWShellUtilities.CCWShellUtilities.Instance.WriteToOutputWindow(SELDALOR.IOFramework.Globalization.Resource.ModulePageGeneralCaption, string.Format(PresentationAndUIRes.ImportOutPutPathInfo, openFileDialog.FileName)
                   + "\r\n" + PresentationAndUIRes.DatalogViewModelImportDatalogSuccessMessage + "\r\n", false);

                OnPropertyChanged();
            }
            catch (Exception)
            {
                SELDALOR.CCWShellUtilities.CCWShellUtilities.Instance.WriteToOutputWindow(SELDALOR.IOFramework.Globalization.Resource.ModulePageGeneralCaption, string.Format(PresentationAndUIRes.ImportOutPutPathInfo, openFileDialog.FileName)
                  + "\r\n" + PresentationAndUIRes.DatalogViewModelImportDatalogFailMessage + "\r\n", false);
            }



        }

        private void SetDefaultSelectedDataset()
        {
            SelectedDataSet = DataSetList.FirstOrDefault();
        }
        private void ClearDatasetAndVariable()
        {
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
        /// Export datalog recipe into file
        /// </summary>
        public override void ExportDatalog()
        {
            SELDALOR.CCWShellUtilities.CCWShellUtilities.Instance.ClearOutputPane(SELDALOR.IOFramework.Globalization.Resource.ModulePageGeneralCaption);
            System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            saveFileDialog.Filter = PresentationAndUIRes.DatalogViewModelImportExportDatalogFilter;
            saveFileDialog.InitialDirectory = AppRegUtils.CCWDatalogFolderPath;
            saveFileDialog.FilterIndex = 1;
            // The overwrite prompt is turned off in the dialog, and an existence check with a
            // custom Yes/No box below replaces it. Its answer also chooses between the replace and
            // plain success messages.
            saveFileDialog.OverwritePrompt = false;


            if (saveFileDialog.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            try
            {
                // The chosen folder is remembered as the start folder for the next import or
                // export, even if the user then declines to overwrite.
                AppRegUtils.CCWDatalogFolderPath = Path.GetDirectoryName(saveFileDialog.FileName);

                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                string replcaeSuccessMessage = PresentationAndUIRes.DatalogViewModelExportDatalogSuccessMessage;
                if (File.Exists(saveFileDialog.FileName))
                {
                    if (DialogResult.No == CCWUI.CCWMessageBox.Show(string.Format(PresentationAndUIRes.FileExistInformation, saveFileDialog.FileName) + "\r\n" + PresentationAndUIRes.FileReplaceRemindInfo, PresentationAndUIRes.ConnectedComponentsCaption, MessageBoxButtons.YesNo, MessageBoxIcon.Warning))
                    {
                        // Returning here skips the cursor reset below.
                        return;
                    }
                    replcaeSuccessMessage = PresentationAndUIRes.DatalogViewModelExportDatalogReplaceSuccessMessage;
                }

                ImportExportHelper.SaveToXml(DataSetList, saveFileDialog.FileName, DataLogElementNodeName);
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;

                SELDALOR.CCWShellUtilities.CCWShellUtilities.Instance.WriteToOutputWindow(SELDALOR.IOFramework.Globalization.Resource.ModulePageGeneralCaption, String.Format(PresentationAndUIRes.ExportOutPutPathInfo, saveFileDialog.FileName)
                   + "\r\n" + replcaeSuccessMessage + "\r\n", false);

            }
            catch (Exception)
            {
                SELDALOR.CCWShellUtilities.CCWShellUtilities.Instance.WriteToOutputWindow(SELDALOR.IOFramework.Globalization.Resource.ModulePageGeneralCaption, String.Format(PresentationAndUIRes.ExportOutPutPathInfo, saveFileDialog.FileName)
                  + "\r\n" + PresentationAndUIRes.DatalogViewModelExportDatalogFailMessage + "\r\n", false);
            }
        }


    }



    /// <summary>
    /// This class provides generic helper methods for DLGRCP_VarVA.
    /// </summary>
    public class HelperMethods
    {
        /// <summary>
        /// The limits enforced by the add commands: 10 data sets per datalog, 128 variables per
        /// set, and 4 STRING variables per set.
        /// </summary>
        public const int MAXNOOFDATASETS = 10;
        public const int MAXNOOFVARIABLES = 128;
        public const int MAXNOOFVARIABLE_STRING = 4;
    }

}

/*
 * Edits the list of variables configured for data protection on a Micro800 controller. The list
 * lives in a DataProtectionConfig object, which is looked up from the device info the first time
 * VariableList is read. The view binds to that list, the selected entry and two relay commands.
 * Adding opens the variable dictionary dialog, runs the chosen variable through a chain of checks
 * and appends it with the next 1-based Index. Deleting removes the selected entry, renumbers the
 * rest from 1 and moves the selection. A small extension method copies a sequence into a new
 * ObservableCollection, which is used after each change to rebuild the list in sorted order.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using SELDALOR.Micro800.Controller.AccessDataSvc;
using SELDALOR.Micro800.Globalization;
using SELDALOR.Micro800Controller;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using SELDALOR.CCWShellUtilities;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel.DataProtection;
using SELDALOR.UI.Framework;
using SELDALOR.UIHelper;
using System.Windows.Forms;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel.DLGRCP;
using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using System.Linq;
using TorvaZa.ConnectedComponentsWorkbench.CCWSingletons;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.DataProtection
{
    public class DataProtectionViewModel : CCWViewModelBase
    {
        #region private members
        /// <summary>
        /// Entry currently selected in the view; DeleteVariable removes this entry and then points
        /// the selection at a neighbouring one.
        /// </summary>
        private ProtectedVariable _selectedVariable = null;
        /// <summary>
        /// At most 60 entries: CanAddCommandExecute disables Add at this count, and
        /// AddVariableinCollection refuses any further entry.
        /// </summary>
        const int _maxVariableCount = 60;
        #region Support array dimention 
        /// <summary>
        /// Arrays with more than 3 dimensions are rejected when a variable is added.
        /// </summary>
        const int _maxArrayDimensionSupport = 3;
        #endregion
        /// <summary>
        /// Name length limits checked in IsVariablesPresent against the firmware major revision:
        /// names longer than 20 characters are refused up to R9, and names longer than 40 from R10
        /// on.
        /// </summary>
        const int _maximumVariableNameLimitR9AndBelow = 20;
        const int _maximumVariableNameLimitR10AndBeyond = 40;
        #endregion
        #region ICCWShellUtilities
        private ICCWShellUtilities CCWShellUtilities = null;
        #endregion
        private RelayCommand _addVariableCommand;
        private RelayCommand _deleteVariableCommand;
        /// <summary>
        /// False until InitializeDataProtectionObject runs; while it is false, ShowMessage displays
        /// nothing.
        /// </summary>
        private bool canShowMessage { get; set; }
        /// <summary>
        /// Backing object for the DataProtectionConfig property; it stays null until a lookup
        /// succeeds.
        /// </summary>
        DataProtectionConfig dataProtectionObject;
        public DataProtectionViewModel()
        {
            // The field starts null here, so the service lookup always runs; when the lookup fails
            // the error is only logged, and later adds stop at the CCWShellUtilities check in
            // AddVariableinCollection.
            if (CCWShellUtilities == null)
            {
                //Get Shell Utilities
                CCWShellUtilities = CCWSingleton.Instance.GetServiceProvider(CCWSingleton.Provider_CCWShellUtilities) as ICCWShellUtilities;
                //Verify that the ICCWShellUtilities is valid
                if (CCWShellUtilities == null)
                {
                    Logger.Error("Unable to get ICCWShellUtilities!");
                    return;
                }
            }
        }

        /// <summary>
        /// This overload stores ccwShellUtils as CCWShellUtilities, which
        /// AddVariableinCollection requires before adding anything.
        /// </summary>
        public DataProtectionViewModel(IDeviceInfo deviceInfo, ConnectedController connectedController, ICCWShellUtilities ccwShellUtils)
            : base(deviceInfo, connectedController)
        {
            CCWShellUtilities = ccwShellUtils;
        }

        /// <summary>
        /// Runs the lookup again on every read while the object is still null, so a failed lookup
        /// is not cached and is retried next time.
        /// </summary>
        private DataProtectionConfig DataProtectionConfig
        {
            get
            {
                if (null == dataProtectionObject)
                {
                    InitializeDataProtectionObject();
                }
                return dataProtectionObject;
            }
        }

        /// <summary>
        /// Reads and writes go straight to the configuration object's VarList, so assigning here
        /// replaces the list the configuration holds; the setter raises VariableList changed.
        /// </summary>
        public ObservableCollection<ProtectedVariable> VariableList
        {
            set
            {
                DataProtectionConfig.VarList = value;
                OnPropertyChanged("VariableList");
            }

            get
            {
                return DataProtectionConfig.VarList;
            }
        }

        public ProtectedVariable SelectedVariable
        {
            get
            {
                return _selectedVariable;
            }
            set
            {
                _selectedVariable = value;
                NotifyPropertyChanged("SelectedVariable");
            }
        }


        public RelayCommand AddVariableCommand
        {
            get
            {
                if (_addVariableCommand == null)
                {
                    // The command is created on first read and reused afterwards.
                    _addVariableCommand = new RelayCommand(param => AddVariable(), param => CanAddCommandExecute(param));
                }
                return _addVariableCommand;
            }
        }

        public RelayCommand DeleteVariableCommand
        {
            get
            {
                if (_deleteVariableCommand == null)
                {
                    _deleteVariableCommand = new RelayCommand(param => DeleteVariable(), param => CanDeleteCommandExecute(param));
                }
                return _deleteVariableCommand;
            }
        }

        private bool CanAddCommandExecute(object Parameter)
        {
            // Add is allowed only when the list exists, holds fewer than 60 entries and the
            // controller is not online.
            return (VariableList != null && VariableList.Count < _maxVariableCount && !IsOnline);
        }

        private bool CanDeleteCommandExecute(object Parameter)
        {
            // Delete needs a selected entry and a controller that is neither online nor building.
            return (null != SelectedVariable && !IsOnline && !IsBuilding);
        }

        private void InitializeDataProtectionObject()
        {
            // Error dialogs are enabled from here on, so they first become possible on the first
            // read of VariableList or DataProtectionConfig.
            canShowMessage = true;
            // The dirty monitor is switched off while the configuration is fetched and its empty
            // VarList is created, then switched back on; this also happens when DeviceInfoInstance
            // is null.
            this.SetEnableDirtyMonitor(false);
            if (DeviceInfoInstance != null)
            {
                // Looks up the data protection configuration by its GUID; a result that is not a
                // DataProtectionConfig leaves the field null.
                dataProtectionObject = DeviceInfoInstance.FindObject(SuperTDBConstants.GUID_DataProtectionConfig, ushort.MaxValue) as DataProtectionConfig;

                if (null != dataProtectionObject)
                {
                    if (null == dataProtectionObject.VarList)
                    {
                        dataProtectionObject.VarList = new ObservableCollection<ProtectedVariable>();
                    }
                }
            }
            this.SetEnableDirtyMonitor(true);
        }

        /// <summary>
        /// AddVariable method implementation
        /// </summary>
        /// <returns></returns>
        private void AddVariable()
        {
            // Filled by the dictionary dialog through ref parameters: name, ACF type name, total
            // size, whether the type is basic, and the number of array dimensions.
            string variableName = string.Empty;
            string acfType = string.Empty;
            UInt32 totalSize = 0;
            bool isBasicType = false;
            int dimension = 0;
            // Open the dictionary dlg
            if (Micro800Utility.SelectVariableFromDictionary(ref variableName, ref acfType, ref totalSize, ref isBasicType, ref dimension)
                == ZalveLia_RESULT.ZALVELIA_RESULT_OK)
            {
                // Only an OK result from the dialog leads to an add; any other result leaves the
                // list unchanged.
                AddVariableinCollection(variableName, acfType, totalSize, isBasicType, dimension);
            }
        }

        /// <summary>
        /// Checks run in a fixed order, and the first failure stops the add: empty name, missing
        /// shell utilities, the 60-entry limit, duplicate or too-long name, member or element
        /// syntax, non-basic type, non-global variable, more than 3 dimensions, a failed
        /// dimension-limit lookup, and membership in a structure. User-facing failures show an
        /// error box; the count limit returns silently, and lookup failures are only logged.
        /// </summary>
        public void AddVariableinCollection(string variableName, string acfType, UInt32 totalSize, bool isBasicType, int dimension)
        {
            // An empty name is reported with the same global-variable message that a local
            // variable gets.
            if (string.IsNullOrEmpty(variableName))
            {
                ShowMessage(DataAndMetadataRes.DataProtectionGlobalVatiableSupport);
                return;
            }

            //Initialize the observable collection if for some reason it hasn't been initialized yet.
            if (null == VariableList)
            {
                VariableList = new ObservableCollection<ProtectedVariable>();
            }

            List<long> limitPerDimension = new List<long>();

            if (CCWShellUtilities == null)
            {
                Logger.Error("AddVariable unable to get ICCWShellUtilities!");
                return;
            }
            // check if the collection count exceed the max entry allowed and disallow adding the variable
            if (VariableList != null && VariableList.Count >= _maxVariableCount)
            {
                return;
            }

            string errorMessage = string.Empty;
            // Also returns true for a name that is too long for the firmware revision, with the
            // matching message placed in errorMessage.
            if (IsVariablesPresent(variableName, out errorMessage))
            {
                ShowMessage(errorMessage);
                return;
            }

            //Initializing the Protected variable
            if ((variableName.Contains(".") || (variableName.Contains('[') && variableName.Contains(']'))))
            {
                ShowMessage(DataAndMetadataRes.DataProtectionSubElementNotSupportMessage);
                return;
            }
            if (!isBasicType)
            {
                ShowMessage(DataAndMetadataRes.DataProtectionUserDefinedNotSupportMessage);
                return;
            }

            //Check for Global variable - Local Variables are not supported.
            if (Micro800Utility.IsVariableGlobal(variableName) == false)
            {
                ShowMessage(DataAndMetadataRes.DataProtectionGlobalVatiableSupport);
                return;
            }
            //Array should support 1-3 dimension
            if (dimension > _maxArrayDimensionSupport)
            {
                ShowMessage(DataAndMetadataRes.DataProtectionDimensionNotSupportMessage);
                return;
            }
            //Variable Limit Per Dimension
            if (Micro800Utility.GetArrayLimitPerDimension(variableName, ref limitPerDimension) != ZalveLia_RESULT.ZALVELIA_RESULT_OK)
            {
                Logger.ErrorFormat("Failed to get variable limit per dimension!", variableName);
                return;
            }
            bool isStructure = false;
            if (Micro800Utility.VariableIsElementOfStructure(variableName, out isStructure) != ZalveLia_RESULT.ZALVELIA_RESULT_OK)
            {
                Logger.ErrorFormat("Failed to check variable {0} is structure!", variableName);
                return;
            }
            if (isStructure)
            {
                ShowMessage(DataAndMetadataRes.DataProtectionStructureNotSupportMessage);
                return;
            }
            
            // Maps the ACF type name to its standard type enum, then to the DLGRCP type code,
            // which is stored as a byte.
            DLGRCP_VAR_DATATYPE dataType = DataProtectionHelper.GetDLGRCPDatatype(DatatypeUtility.GetAcfStandardDataTypeEnum(acfType));
            // VirtualAddress starts at 0, and Index is the next 1-based position, for example 4
            // when three entries exist; DeleteVariable keeps indices contiguous, so this value
            // stays unique.
            ProtectedVariable protectedVariable = (new ProtectedVariable()
            {
                Name = variableName,
                DataType = acfType,
                TotalSize = (ushort)totalSize,
                Dimensions = limitPerDimension,
                DataTypeValue = (byte)dataType,
                VirtualAddress = 0,
                Valid = true,
                Index = VariableList.Count + 1,
                ErrorMsg = string.Empty
            }
                );
            VariableList.Add(protectedVariable);
            // Builds a new collection sorted by Index and writes it back through the setter, which
            // replaces the configuration's VarList and raises VariableList changed.
            VariableList = VariableList.OrderBy(x => x.Index).ToObservableCollection();
            // A null name follows the INotifyPropertyChanged convention for "all properties
            // changed".
            OnPropertyChanged(null);
        }
        /// <summary>
        /// IsVariablesPresent - Check same variable already present while adding
        /// </summary>
        /// <param name="variableName"></param>
        /// <param name="errorMessge"></param>
        /// <returns></returns>
        private bool IsVariablesPresent(string variableName, out string errorMessge)
        {
            errorMessge = string.Empty;
            if (null != VariableList)
            {
                // The name comparison ignores case, so "Pump1" and "PUMP1" count as the same
                // variable.
                ObservableCollection<ProtectedVariable> variableCollection = new ObservableCollection<ProtectedVariable>(VariableList.Where(t => t.Name.Equals(variableName, StringComparison.OrdinalIgnoreCase)));
                if (null != variableCollection && variableCollection.Count > 0)
                {
                    errorMessge = DataAndMetadataRes.DataProtectionVariablePresentErrorMessage;
                    return true;
                }
                else if (SuperTDB.Instance.FWOSRevision.MajorRev <= PPICDConstants.R9_MAJORVERSION && variableName.Length > _maximumVariableNameLimitR9AndBelow)
                {
                    errorMessge = DataAndMetadataRes.DataProtectionTwentyCharactersErrorMessage;
                    return true;
                }
                else if (SuperTDB.Instance.FWOSRevision.MajorRev >= PPICDConstants.R10_MAJORVERSION && variableName.Length > _maximumVariableNameLimitR10AndBeyond)
                {
                    errorMessge = DataAndMetadataRes.DataProtection40CharactersErrorMessage;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Method DeleteVariable
        /// This method is called when the Delete Variable command is clicked.
        /// Firstly, the variable is deleted from the variable collection.
        /// Upon deletion, the rest of the variables in the collection are ordered by their index.
        /// </summary>

        private void DeleteVariable()
        {
            // Nothing happens without a selection.
            if (null != SelectedVariable)
            {
                // Both variables start as the removed entry's Index; variableIndex is lowered by
                // one later and serves as the fallback selection.
                int variableIndex = SelectedVariable.Index;
                int selectedIndex = variableIndex;
                VariableList.Remove(SelectedVariable);

                IOrderedEnumerable<ProtectedVariable> orderByVariableList = VariableList.OrderBy(x => x.Index);

                //After deletion update the variable index
                int index = 1;
                // Renumbers the remaining n entries 1..n in their old order, which leaves index at
                // n + 1.
                foreach (ProtectedVariable anotherVariable in orderByVariableList)
                {
                    anotherVariable.Index = index;
                    index++;
                }

                variableIndex--;

                VariableList = VariableList.OrderBy(x => x.Index).ToObservableCollection();

                if (VariableList.Count != 0)
                {
                    // If the removed entry was the last one, its old Index equals n + 1, so the
                    // entry at Index − 1 (the new last entry) is selected; otherwise the entry
                    // that took over its Index is selected. With three entries, deleting Index 2
                    // renumbers the other two to 1 and 2, leaves index at 3, and selects the
                    // former third entry, now Index 2; deleting Index 3 also gives index 3, so
                    // Index 2 is selected.
                    SelectedVariable = selectedIndex == index ? VariableList.Where(x => variableIndex.Equals(x.Index)).First() : VariableList.Where(x => selectedIndex.Equals(x.Index)).First();
                }

                OnPropertyChanged(null);
            }
        }

        private void ShowMessage(string message)
        {
            // The error box is modal, has only an OK button and uses the workbench caption; while
            // canShowMessage is false the message is dropped without being logged.
            if (canShowMessage)
                System.Windows.Forms.MessageBox.Show(message, GeneralUtilitesRes.GeneralUtilitiesConnectedComponentsWorkbench, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }



        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);
        }

        /// <summary>
        /// There is nothing to release here beyond the base class; the finally block ensures
        /// base.CleanUp runs.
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
    }

    /// <summary>
    /// This static class extends IEnumerable class to sequence with collection instead of collection 
    /// of linked list, which is not sortable directly.
    /// </summary>
    public static class CollectionExtensions
    {
        /// <summary>
        /// This method extends IEnumerable class. This method transfer linked list to collection.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="coll">IEnumerable</param>
        /// <returns>ObservableCollection</returns>
        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> coll)
        {
            // Copies the items in enumeration order into a new collection and enumerates the
            // source once without changing it, so a sorted LINQ query is materialised here.
            var c = new ObservableCollection<T>();
            foreach (var e in coll)
                c.Add(e);
            return c;
        }
    }

}

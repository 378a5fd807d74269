/*
 * Presents the device's Modbus server mapping table as an observable list of ModbusMappingVariable
 * rows bound to a grid, and exposes relay commands to add, duplicate, reselect, delete, import and
 * export mappings. The constructor finds the MB_Server object through DeviceInfo and subscribes to
 * its MappingTableChanged event. The row list is rebuilt from MappingTable whenever that event
 * fires or an import merges rows. Add and reselect go through the variable selector dialog and
 * MappingUtility checks before MB_Server.AddNewMapping creates the model entry, and a default
 * Modbus address is then derived from the end addresses already in the table. Command availability
 * depends on IsViewEditable, the current selection and the PPICDConstants.MBMappingMaximumCount
 * limit, and CleanUp detaches the model event.
 */
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using ZalveLia.Acf;
using ZalveLia.Acf.Control;
using System;
using System.Collections.Generic;
using System.Linq;
using SELDALOR.Micro800.Globalization;
using SELDALOR.UI.Framework;
using SELDALOR.CCWShellUtilities;
using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;
using ZalveLia.Workbench.Aam.Dictionary;
using SELDALOR.ShellInterop;
using System.Collections.ObjectModel;
using System.Windows.Forms;
using SELDALOR.IOFramework.Globalization;
using System.Windows;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.ViewModel.ModBus
{
    public class ModBusMappingViewModel : CCWViewModelBase
    {
        /// <summary>
        /// Modbus Data model accessor Object.
        /// </summary>
        private MB_Server _modBusServer = null;
        /// <summary>
        /// Upper bound, converted with Convert.ToInt32, that both default address searches compare
        /// end addresses against; end addresses below it count as the basic range, and the complex
        /// search also scans end addresses above it.
        /// </summary>
        private const string MaxDefaultAddressForBasicDataTypes = "165536";
        private const string MinDefaultAddressForBasicDataTypes = "000001";
        private const string modbusKey = "CCWModbusLocation";
        /// <summary>
        /// Instance variable for OpenVariableSelectorCommand Command
        /// </summary>
        private RelayCommand _openVariableSelectorCommand;


        /// <summary>
        /// Instance variable for DeleteModbusMappingCommand Command
        /// </summary>
        private RelayCommand _deleteModbusMappingCommand;

        /// <summary>
        /// Instance variable for DeleteCommand Command
        /// </summary>
        private RelayCommand _deleteCommand;

        /// <summary>
        /// Instance variable for DuplicateCommand Command
        /// </summary>
        private RelayCommand _duplicateCommand;

        /// <summary>
        /// Instance variable for ExportCommand Command
        /// </summary>
        private RelayCommand _exportCommand;

        /// <summary>
        /// Instance variable for ImportCommand Command
        /// </summary>
        private RelayCommand _importCommand;
        /// <summary>
        /// Stays null when InitializeMappingVariableCollection finds no server or no mapping table;
        /// the count checks below then treat the list as empty and not full.
        /// </summary>
        private ObservableCollection<ModbusMappingVariable> _mappingVariableCollection;
        private ModbusMappingVariable _selectedVariable;
        /// <summary>
        /// Resource passed to the variable selector dialog and used to resolve variable names back
        /// to variables when duplicating.
        /// </summary>
        private IAcfResource _resource;

        /// <summary>
        /// Initializes a new instance of the ModBusMappingViewModel class.
        /// </summary>
        public ModBusMappingViewModel(IAcfResource resource)
        {
            // The resource must be stored before the collection is built, because later commands
            // read it.
            _resource = resource;
            InitializeMappingVariableCollection();
        }

        /// <summary>
        /// command for opening the variable selector.
        /// </summary>
        public RelayCommand OpenVariableSelectorCommand
        {
            get
            {
                // Each command is created on the first get and cached, so every binding shares one
                // instance.
                return _openVariableSelectorCommand ?? (_openVariableSelectorCommand = new RelayCommand(
                    (p) =>
                    {
                        AddVariable(p);
                    },
                    (p) => CanAddVariableCommandExecute(p)));
            }
        }
        /// <summary>
        /// command for delete Modbus mapping.
        /// </summary>
        public RelayCommand DeleteModbusMappingCommand
        {
            get
            {
                // Runs the same action and predicate as DeleteCommand; the parameter must be the
                // ModbusMappingVariable row to remove, or nothing happens.
                return _deleteModbusMappingCommand ?? (_deleteModbusMappingCommand = new RelayCommand(
                    (p) =>
                    {
                        DeleteModbusMapping(p);
                    },
                    (p) => CanDeleteCommandExecute(p)));
            }
        }

        /// <summary>
        /// command for DeleteCommand
        /// </summary>
        public RelayCommand DeleteCommand
        {
            get
            {
                return _deleteCommand ?? (_deleteCommand = new RelayCommand(
                    (p) =>
                    {
                        DeleteModbusMapping(p);
                    },
                    (p) => CanDeleteCommandExecute(p)));
            }
        }

        /// <summary>
        /// command for DuplicateCommand
        /// </summary>
        public RelayCommand DuplicateCommand
        {
            get
            {
                return _duplicateCommand ?? (_duplicateCommand = new RelayCommand(
                    (p) =>
                    {
                        DuplicateSelectedVariable(p);
                    },
                    (p) => CanDuplicateCommandExecute(p)));
            }
        }

        /// <summary>
        /// command for ExportCommand
        /// </summary>
        public RelayCommand ExportCommand
        {
            get
            {
                // Enabled through CanExecute, which needs at least one mapping row to write.
                return _exportCommand ?? (_exportCommand = new RelayCommand(
                    (p) =>
                    {
                        ExportMappingList(p);
                    },
                   (p) => CanExecute(p)));
            }
        }

        /// <summary>
        /// command for ImportCommand
        /// </summary>
        public RelayCommand ImportCommand
        {
            get
            {
                return _importCommand ?? (_importCommand = new RelayCommand(
                    (p) =>
                    {
                        ImportMappingList(p);
                    },
                    (p) => CanImportCommandExecute(p)));
            }
        }
        /// <summary>
        /// Gets a value indicating whether navigate EnthernetConfiguration page warning
        /// </summary>
        public bool IsShowNavigateEnthernetConfigurationPageWarning
        {
            get
            {
                // Passes through the device capability flag unchanged; nothing in this class
                // raises a change notification for it.
                return SuperTDB.Instance.IsModbusTcpServerToggleSupported;
            }
        }

        /// <summary>
        /// Gets a value indicating whether mappings are configured.
        /// </summary>
        public bool AreMappingsConfigured
        {
            get
            {
                // False both when the collection was never created and when it is empty;
                // OnMappingVariableCollectionChanged raises the notification for this value.
                return MappingVariableCollection != null && MappingVariableCollection.Count > 0;
            }
        }

        public ObservableCollection<ModbusMappingVariable> MappingVariableCollection
        {
            get
            {
                return _mappingVariableCollection;
            }
        }

        public ModbusMappingVariable SelectedVariable
        {
            get
            {
                return _selectedVariable;
            }

            set
            {
                // Notification is raised only when the new value differs from the current one, so
                // assigning the same row again causes no UI update.
                if (value != _selectedVariable)
                {
                    _selectedVariable = value;
                    NotifyPropertyChanged("SelectedVariable");
                }
            }
        }

        /// <summary>
        /// Exports the list of fields to the specified file.
        /// </summary>
        /// <param name="parameter">Optional object as command parameter.</param>
        private void ExportMappingList(object parameter)
        {
            // Clears the output pane before the dialog, so any later success or failure text
            // appears on its own.
            CCWShellUtilities.Instance.ClearOutputPane(SELDALOR.IOFramework.Globalization.Resource.ModulePageGeneralCaption);
            // The dialog's own overwrite prompt is off because the code below asks for
            // confirmation itself and also switches to a different success message.
            SaveFileDialog saveFileDialog = new SaveFileDialog
            {
                Filter = PresentationAndUIRes.ModBusMappingViewModelFileFilterRule,
                InitialDirectory = SELDALOR.ShellInterop.AppRegUtils.CCWModbusFolderPath,
                FilterIndex = 1,
                OverwritePrompt = false,
            };

            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    // The chosen folder is stored before the write, so the next import or export
                    // dialog opens there even if the save then fails.
                    SELDALOR.ShellInterop.AppRegUtils.CCWModbusFolderPath = System.IO.Path.GetDirectoryName(saveFileDialog.FileName);
                    System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                    string successMsg = PresentationAndUIRes.ModBusMappingViewModelExportModbusSuccessMessage;
                    if (System.IO.File.Exists(saveFileDialog.FileName))
                    {
                        // Answering No returns at once, and nothing is written to the output
                        // window.
                        if (DialogResult.No == CCWMessageBox.Show(string.Format(PresentationAndUIRes.FileExistInformation, saveFileDialog.FileName) + "\r\n" + PresentationAndUIRes.FileReplaceRemindInfo, PresentationAndUIRes.ConnectedComponentsCaption, MessageBoxButtons.YesNo, MessageBoxIcon.Warning))
                        {
                            return;
                        }

                        successMsg = PresentationAndUIRes.ModBusMappingViewModelExportModbusReplaceSuccessMessage;
                    }

                    // Saves the MB_Server object fetched from DeviceInfo again by its GUID, not
                    // the cached _modBusServer field.
                    MappingUtility.SaveToXMLFile(DeviceInfo.Instance.FindObject<MB_Server>(SuperTDBConstants.GUID_MODBUSMAP), saveFileDialog.FileName);

                    System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;

                    // Output text is the file path line followed by either the plain or the
                    // replace success message.
                    CCWShellUtilities.Instance.WriteToOutputWindow(SELDALOR.IOFramework.Globalization.Resource.ModulePageGeneralCaption, string.Format(PresentationAndUIRes.ExportOutPutPathInfo, saveFileDialog.FileName) + "\r\n" + successMsg + "\r\n", false);
                }
                catch (Exception)
                {
                    // Any exception from the path update, the confirmation or the save ends here
                    // and is reported only as a failure line in the output pane.
                    CCWShellUtilities.Instance.WriteToOutputWindow(SELDALOR.IOFramework.Globalization.Resource.ModulePageGeneralCaption, string.Format(PresentationAndUIRes.ExportOutPutPathInfo, saveFileDialog.FileName) + "\r\n" + PresentationAndUIRes.ModBusMappingViewModelExportModbusFailedMessage + "\r\n", false);
                }
            }
        }

        /// <summary>
        /// ImportMappingList from a file.
        /// </summary>
        /// <param name="parameter">Optional object as command parameter.</param>
        private void ImportMappingList(object parameter)
        {
            CCWShellUtilities.Instance.ClearOutputPane(SELDALOR.IOFramework.Globalization.Resource.ModulePageGeneralCaption);

            OpenFileDialog openFileDialog = new OpenFileDialog
            {
                Filter = PresentationAndUIRes.ModBusMappingViewModelFileFilterRule,
                InitialDirectory = SELDALOR.ShellInterop.AppRegUtils.CCWModbusFolderPath,
                FilterIndex = 1,
            };

            // A cancelled dialog leaves the cleared output pane empty and changes nothing.
            if (openFileDialog.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
            string strItemAdded;
            // strItemAdded is null unless the file loaded but the merge changed nothing; in that
            // case it holds the no-update text, which is placed before the success message.
            bool import = ImportModbusMapping(openFileDialog.FileName, out strItemAdded);
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;

            if (!import)
            {
                // A false result covers both a missing file and a table that could not be loaded.
                CCWShellUtilities.Instance.WriteToOutputWindow(SELDALOR.IOFramework.Globalization.Resource.ModulePageGeneralCaption, string.Format(PresentationAndUIRes.ImportOutPutPathInfo, openFileDialog.FileName) + "\r\n" + PresentationAndUIRes.ModBusMappingViewModelImportModbusFailedMessage + "\r\n", false);
                return;
            }

            // Concatenating a null strItemAdded adds nothing, so a normal import prints only the
            // path and success lines.
            CCWShellUtilities.Instance.WriteToOutputWindow(SELDALOR.IOFramework.Globalization.Resource.ModulePageGeneralCaption, string.Format(PresentationAndUIRes.ImportOutPutPathInfo, openFileDialog.FileName) + "\r\n" + strItemAdded + PresentationAndUIRes.ModBusMappingViewModelImportModbusSuccessMessage
                           + "\r\n", false);
        }

        /// <summary>
        /// Imports Modbus Mapping.
        /// </summary>
        /// <param name="filePath">File path.</param>
        /// <param name="message">Out message.</param>
        /// <returns> returns true if import operation success else returns false.</returns>
        private bool ImportModbusMapping(string filePath, out string message)
        {
            message = null;
            // Fails before any parsing when MappingUtility reports that the file does not exist.
            if (!MappingUtility.XMLFileExist(filePath))
            {
                return false;
            }

            ModbusServerXMLAccessor dxa = new ModbusServerXMLAccessor(filePath);
            SortableBindingList<ModbusServerMapping> mappingTable = new SortableBindingList<ModbusServerMapping>();
            // Rows are read into a separate list first, so a load failure leaves the model and the
            // grid as they were.
            bool loadSuccess = dxa.LoadMappingTable(mappingTable);
            if (loadSuccess)
            {
                // Only a merge that reports a change rebuilds the rows and marks the model
                // modified.
                if (_modBusServer.MergeImportMappingTable(mappingTable))
                {
                    RefreshMappingCollection();

                    MB_Server.SetModified();
                    return loadSuccess;
                }

                // A loaded file whose merge changed nothing still returns true, with this note as
                // the message, so the caller reports success.
                message = PresentationAndUIRes.ModBusMappingViewModelNoUpdateMessage + "\r\n";
            }

            return loadSuccess;
        }

        /// <summary>
        /// Copies the selected variable.
        /// </summary>
        /// <remarks>New variable is added with same data type as selected</remarks>
        /// <param name="parameter">Optional object as command parameter.</param>
        private void DuplicateSelectedVariable(object parameter)
        {
            try
            {
                // The limit is checked before the selection, so a full list shows the warning even
                // when nothing is selected.
                if (IsVariableListFull())
                {
                    System.Windows.MessageBox.Show(
                     string.Format(PresentationAndUIRes.MBMappingMaxCountMessage, Micro800DeviceDetailsMetadata.PPICDConstants.MBMappingMaximumCount), GeneralUtilitesRes.GeneralUtilitiesConnectedComponentsWorkbench, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                    return;
                }

                if (SelectedVariable == null)
                {
                    return;
                }

                // The row is resolved back to a member-level variable by its name, and the copy
                // goes through the same path as a new variable, so it gets a freshly computed
                // default address, not the source row's address.
                AddNewModbusMapping(VariableUtility.GetMemberLevelAcfVariable(_resource, SelectedVariable.VariableName), parameter);
            }
            catch (Exception error)
            {
                // Errors are only logged, so a failed duplicate leaves the grid unchanged with no
                // message to the user.
                CCWViewModelBase.Logger.Error("Error in duplicating modbus mapping item: " + error.Message);
            }
        }

        /// <summary>
        /// Determines whether the add command can execute.
        /// </summary>
        /// <param name="parameter">Optional object as command parameter.</param>
        /// <returns><c>true</c> if  the add command can execute.</returns>
        private bool CanAddVariableCommandExecute(object parameter)
        {
            // Adding is blocked at the maximum count even when the view is editable; AddVariable
            // checks the count again when it runs.
            return IsViewEditable && !IsVariableListFull();
        }

        /// <summary>
        /// Determines whether the delete command can execute.
        /// </summary>
        /// <param name="parameter">Optional object as command parameter.</param>
        /// <returns>We can execute as long as we have an active model and a visible variable selected</returns>
        private bool CanDeleteCommandExecute(object parameter)
        {
            return IsViewEditable && SelectedVariable != null;
        }

        /// <summary>
        /// Determines whether the Duplicate command can execute.
        /// </summary>
        /// <param name="parameter">Optional object as command parameter.</param>
        /// <returns>true if we can execute Duplicate command</returns>
        private bool CanDuplicateCommandExecute(object parameter)
        {
            // Needs an editable view, spare capacity and a selected row to copy.
            return IsViewEditable && !IsVariableListFull() && SelectedVariable != null;
        }

        /// <summary>
        /// The method to determine whether the command can execute or not.
        /// </summary>
        /// <param name="parameter">Optional object as command parameter</param>
        /// <returns>true if the view is editable and mappings exist.</returns>
        private bool CanExecute(object parameter)
        {
            // Same condition as AreMappingsConfigured, plus the view must be editable.
            return IsViewEditable && MappingVariableCollection != null && MappingVariableCollection.Count > 0;
        }

        /// <summary>
        /// Determines whether the import command can execute.
        /// </summary>
        /// <param name="parameter">parameter</param>
        /// <returns>returns true if import enable else returns false.</returns>
        private bool CanImportCommandExecute(object parameter)
        {
            // Import needs only an editable view, so it works on an empty list as well.
            return IsViewEditable;
        }

        /// <summary>
        /// Adds a variable to the Mapping data model.
        /// </summary>
        /// <param name="parameter">Optional object as command parameter.</param>
        private void AddVariable(object parameter)
        {
            // The count is checked again at run time, because the command can be invoked without
            // its predicate being evaluated first.
            if (IsVariableListFull())
            {
                System.Windows.MessageBox.Show(
                    string.Format(PresentationAndUIRes.MBMappingMaxCountMessage, Micro800DeviceDetailsMetadata.PPICDConstants.MBMappingMaximumCount), GeneralUtilitesRes.GeneralUtilitiesConnectedComponentsWorkbench, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                return;
            }

            // The selector service is looked up on each call; if it or the resource is missing,
            // the method does nothing.
            IWbVariableSelectorManager variableSelectorManager = CCWSingletons.CCWSingleton.Instance.GetCCWBridgeManager().ServiceProvider.GetService(typeof(IWbVariableSelectorManager)) as IWbVariableSelectorManager;
            if (variableSelectorManager != null && _resource != null)
            {
                IAcfVariableAccess acfVariable = variableSelectorManager.ShowSelectionDialog(_resource, null, true, WbVisibleGridType.AllGlobals) as IAcfVariableAccess;
                // A cancelled selection or a variable with no data type returns quietly.
                if (acfVariable == null || acfVariable.DataType == null)
                {
                    return;
                }

                string errorMessage;
                // The data type check runs before the sub-element check; either failure stops the
                // add, and a message is shown only when the check supplied text.
                if (!MappingUtility.IsSupportedDataType(acfVariable, out errorMessage))
                {
                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        System.Windows.MessageBox.Show(errorMessage, GeneralUtilitesRes.GeneralUtilitiesConnectedComponentsWorkbench, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                    }

                    return;
                }

                if (!MappingUtility.IsSupportedSubElement(acfVariable.Variable, out errorMessage))
                {
                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        System.Windows.MessageBox.Show(errorMessage, GeneralUtilitesRes.GeneralUtilitiesConnectedComponentsWorkbench, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                    }

                    return;
                }

                // The picked variable's Variable object, not the access wrapper, is what the model
                // mapping is built from.
                AddNewModbusMapping(acfVariable.Variable, parameter);
            }
        }

        /// <summary>
        /// Returns whether maximum number of mapping variables added in the view.
        /// </summary>
        /// <returns>return maximum added or not</returns>
        private bool IsVariableListFull()
        {
            // Uses >= so a list already at or above the limit counts as full; a null collection
            // never counts as full.
            return this.MappingVariableCollection != null && this.MappingVariableCollection.Count >= PPICDConstants.MBMappingMaximumCount;
        }

        /// <summary>
        /// Creates the model entry first and only then the grid row; isReselectModbusMapping
        /// chooses between copying the address from the parameter row and computing a default one.
        /// </summary>
        private void AddNewModbusMapping(IAcfVariable var, object parameter, bool isReselectModbusMapping = false)
        {
            try
            {
                // Returns silently when the variable is missing or no server was found at
                // construction.
                if (var == null || _modBusServer == null)
                {
                    return;
                }

                string errorMessage;
                var item = _modBusServer.AddNewMapping(var, out errorMessage);
                // A null item means the model refused the mapping, and its error text is shown as
                // is.
                if (item == null)
                {
                    System.Windows.MessageBox.Show(
                        errorMessage, GeneralUtilitesRes.GeneralUtilitiesConnectedComponentsWorkbench, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                    return;
                }

                // The default address is computed after AddNewMapping, so the search methods see
                // the new entry in MappingTable.
                var mappingVar = new ModbusMappingVariable(item, this) { ModbusServer = _modBusServer, VariableAddress = isReselectModbusMapping ? this.GetOriginalModbusMappingAddress(parameter) : this.GetDefaultModbusMappingAddress(item) };
                MappingVariableCollection.Add(mappingVar);
                // Selecting the new row lets the UI focus it straight away.
                SelectedVariable = mappingVar;

                // Set Flag by default. If Cancel clicked then only set it as False.
                mappingVar.IsVariableAdded = true;
            }
            catch (Exception error)
            {
                CCWViewModelBase.Logger.Error("Error in adding new mapping item in Modbus data model: " + error.Message);
            }
        }

        /// <summary>
        /// Treats the pick as unchanged only when both the variable name and the data type name
        /// match the existing row under ordinal, case-sensitive comparison; a parameter that is not
        /// a ModbusMappingVariable always gives false.
        /// </summary>
        private bool IsSameModbusMappingVariable(IAcfVariable variable, object parameter)
        {
            var mappingItemBackup = parameter as ModbusMappingVariable;
            if (mappingItemBackup != null && mappingItemBackup.VariableName.Equals(variable.Name, StringComparison.Ordinal) &&
                mappingItemBackup.VariableDataType.Equals(variable.DataType.Name, StringComparison.Ordinal))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Reads the address from the row being replaced, so the new mapping keeps that address; a
        /// parameter that is not a row gives an empty address.
        /// </summary>
        private String GetOriginalModbusMappingAddress(object parameter)
        {
            var mappingItemBackup = parameter as ModbusMappingVariable;
            if (mappingItemBackup != null)
            {
                return mappingItemBackup.VariableAddress;
            }

            return String.Empty;
        }
        /// <summary>
        /// Chooses how to compute a default address: an empty table gives an empty string, a
        /// one-entry table uses the data type default, and otherwise the search depends on whether
        /// the item's data type is basic.
        /// </summary>
        private String GetDefaultModbusMappingAddress(ModbusServerMapping mappingItem)
        {
            // Also guards the later Take(Count - 1) and [Count - 2] lookups, which need at least
            // two entries.
            if (_modBusServer.MappingTable == null || _modBusServer.MappingTable.Count == 0)
            {
                return string.Empty;
            }

            // if _modBusServer.MappingTable is not null, Fix for 104834
            if (_modBusServer.MappingTable.Count == 1)
            {
                // With a single entry there are no other entries to place the new address after,
                // so the plain data type default is used.
                return MappingUtility.GetDefaultAddressBasedOnDataType(mappingItem.MBVarInfo);
            }

            if (!MappingUtility.IsOfBasicDataType(mappingItem.MBVarInfo))
            {
                return this.GetDefaultModbusMappingAddressComplexDataType(mappingItem);
            }

            return this.GetDefaultModbusMappingAddressSimpleDataType(mappingItem);
        }

        /// <summary>
        /// Both previous and current mapping item are of simple data type.
        /// </summary>
        /// <param name="mappingItem">Model object.</param>
        private String GetDefaultModbusMappingAddressSimpleDataType(ModbusServerMapping mappingItem)
        {
            // errType only satisfies the out parameter of IsValidMBAddr; its value is never read.
            InvalidMBAddr errType = default(InvalidMBAddr);

            // Get all mapping item whose end address lie between min and max address of basic data type.
            var basicDataTypeMap = this._modBusServer.MappingTable.Take(this._modBusServer.MappingTable.Count - 1).Where(map => map.EndAddress < Convert.ToInt32(MaxDefaultAddressForBasicDataTypes) && map.ModbusAddress.Length > PPICDConstants.MBMappingAddrLengthFiveDig && mappingItem.IsValidMBAddr(map.ModbusAddress, out errType)).ToList<ModbusServerMapping>();
            if (!basicDataTypeMap.Any())
            {
                // No matching entry leaves nothing to place the new address after, so the data
                // type default is used.
                return MappingUtility.GetDefaultAddressBasedOnDataType(mappingItem.MBVarInfo);
            }

            // The new address goes directly after the highest end address found.
            uint largestMappingAddress = basicDataTypeMap.Max(map => map.EndAddress);

            if (GetCompleteValidatedAddress(largestMappingAddress, mappingItem, true))
            {
                // Formats to at least six digits with leading zeros, for example an end address of
                // 10 gives "000011" and 400010 gives "400011".
                return string.Format("{0:d6}", largestMappingAddress + 1);
            }

            // For invalid address, set to default(address based on data type)
            return MappingUtility.GetDefaultAddressBasedOnDataType(mappingItem.MBVarInfo);
        }

        /// <summary>
        /// Either of them is of complex data type.
        /// </summary>
        /// <param name="mappingItem">Model object.</param>
        private String GetDefaultModbusMappingAddressComplexDataType(ModbusServerMapping mappingItem)
        {
            // errType only satisfies the out parameter of IsValidMBAddr in the check further down.
            InvalidMBAddr errType = default(InvalidMBAddr);

            // Get all mapping items whose end address lie between min and max default address of basic data type.
            var basicDataTypeMap = this._modBusServer.MappingTable.Take(this._modBusServer.MappingTable.Count - 1).Where(map => map.EndAddress < Convert.ToInt32(MaxDefaultAddressForBasicDataTypes) && !((map.EndAddress) > Convert.ToInt32(PPICDConstants.MBMappingMaxAddrSixDig))).ToList<ModbusServerMapping>();
            if (basicDataTypeMap.Any())
            {
                uint largestMappingAddress = basicDataTypeMap.Max(map => map.EndAddress);

                if (GetCompleteValidatedAddress(largestMappingAddress, mappingItem, false))
                {
                    // Unlike the simple case, the result is not zero-padded, so an end address of
                    // 10 gives "11".
                    return (largestMappingAddress + 1).ToString();
                }
            }

            // Get all mapping items whose end address lie between max default address of basic data type and max address limit.
            var decimalPointAddresses = this._modBusServer.MappingTable.Take(this._modBusServer.MappingTable.Count - 1).Where(map => map.EndAddress > Convert.ToInt32(MaxDefaultAddressForBasicDataTypes) && Convert.ToInt32(map.EndAddress.ToString().Remove(0, 1)) <= Convert.ToInt32(PPICDConstants.MBMappingMaxAddrSixDig)).ToList<ModbusServerMapping>();
            if (decimalPointAddresses.Any())
            {
                uint largestMappingAddress = decimalPointAddresses.Max(map => map.EndAddress);

                // Reached only when the first pass found nothing or its candidate failed
                // validation.
                if (GetCompleteValidatedAddress(largestMappingAddress, mappingItem, false))
                {
                    return (largestMappingAddress + 1).ToString();
                }
            }

            // When no existing row's address is valid for this item, the data type default is
            // used.
            if (!MappingVariableCollection.Any((mapping) => mappingItem.IsValidMBAddr(mapping.VariableAddress, out errType)))
            {
                return MappingUtility.GetDefaultAddressBasedOnDataType(mappingItem.MBVarInfo);
            }
            // Last resort: the address after the end of the second-to-last table entry, for
            // example an end address of 400020 gives "400021".
            return (_modBusServer.MappingTable[this._modBusServer.MappingTable.Count - 2].EndAddress + 1).ToString();
        }

        /// <summary>
        /// Gets complete validated address.
        /// </summary>
        /// <param name="address">Largest address.</param>
        /// <param name="mappingItem">Model object.</param>
        /// <param name="isSixAddressAndSimpleDataType">Check for six address and simple data type.</param>
        /// <returns>Returns true if validated address else false.</returns>
        private bool GetCompleteValidatedAddress(uint address, ModbusServerMapping mappingItem, bool isSixAddressAndSimpleDataType)
        {
            // addr starts empty and is filled by GetAutoCompletionMBAddr through its ref
            // parameter; the second check reads that value.
            string addr = string.Empty;
            string strAutoCompletionMBAddr = string.Empty;
            // Short-circuit order matters: if auto-completion of address + 1 succeeds, the result
            // is true at once; otherwise the completed addr must pass both CanAddMapping against
            // the server and validation for this item.
            return MappingUtility.GetAutoCompletionMBAddr((address + 1).ToString(), ref addr, isSixAddressAndSimpleDataType)
                || (MappingUtility.CanAddMapping(addr, mappingItem, this._modBusServer)
                && MappingUtility.IsValidateMBAddrForExistingMapItem(mappingItem, addr, ref strAutoCompletionMBAddr));
        }

        // Bug#104927 - System crashes when version is switched to v4.28.
        /// <summary>
        /// Creating a collection of "MappingVariable" objects. This collection is bound to a DataGrid in the UI.
        /// </summary>
        private void InitializeMappingVariableCollection()
        {
            // FindObject is called only when the server is not set yet, so the constructor does
            // one lookup.
            if (_modBusServer == null)
            {
                // get the data structure through singleton model
                _modBusServer = DeviceInfo.Instance.FindObject(Micro800DeviceDetailsMetadata.SuperTDBConstants.GUID_MODBUSMAP, 65535) as MB_Server;
            }

            // Returning here leaves _mappingVariableCollection null and skips the event
            // subscription, so CleanUp then has nothing to detach.
            if (_modBusServer == null || _modBusServer.MappingTable == null)
            {
                return;
            }

            // Model-side table changes, such as merges or edits made elsewhere, rebuild the rows
            // through this handler.
            _modBusServer.MappingTableChanged += new EventHandler<EventArgs>(this.ModbusServer_MappingTableChanged);

            _mappingVariableCollection = new ObservableCollection<ModbusMappingVariable>();

            // The rows must be built after the collection is created, because
            // RefreshMappingCollection clears and fills that instance.
            RefreshMappingCollection();
        }

        private void RefreshMappingCollection()
        {
            // The same collection instance is cleared and refilled instead of being replaced, so
            // existing UI bindings keep working.
            _mappingVariableCollection.Clear();
            foreach (ModbusServerMapping item in _modBusServer.MappingTable)
            {
                // Each row gets the entry's current ModbusAddress and a reference to the server,
                // keeping row order the same as table order.
                _mappingVariableCollection.Add(new ModbusMappingVariable(item, this, item.ModbusAddress) { ModbusServer = _modBusServer });
            }

            _mappingVariableCollection.CollectionChanged += this.OnMappingVariableCollectionChanged;

            // After a rebuild the first row is selected, or nothing when the table is empty, so
            // any earlier selection is lost.
            SelectedVariable = MappingVariableCollection.Count > 0 ? MappingVariableCollection[0] : null;
        }

        /// <summary>
        /// Refreshes the members collection when the mapping table changes.
        /// </summary>
        private void ModbusServer_MappingTableChanged(object sender, EventArgs e)
        {
            // Runs on every model table change, and the rebuild also resets the selection to the
            // first row.
            RefreshMappingCollection();
        }

        /// <summary>
        /// Need to update CommandBar now show or hide RemoveAll
        /// </summary>
        private void OnMappingVariableCollectionChanged(object sender, EventArgs e)
        {
            // Notifies AreMappingsConfigured on any add, remove or clear of rows, so bound
            // controls and the export command can refresh.
            OnPropertyChanged("AreMappingsConfigured");
        }

        /// <summary>
        /// Replaces the variable of an existing row, passed as parameter, with a newly picked one
        /// while keeping that row's address.
        /// </summary>
        public void ReselectMobusMapping(object parameter)
        {
            IWbVariableSelectorManager variableSelectorManager = CCWSingletons.CCWSingleton.Instance.GetCCWBridgeManager().ServiceProvider.GetService(typeof(IWbVariableSelectorManager)) as IWbVariableSelectorManager;
            if (variableSelectorManager != null && _resource != null)
            {
                IAcfVariableAccess acfVariable = variableSelectorManager.ShowSelectionDialog(_resource, null, true, WbVisibleGridType.AllGlobals) as IAcfVariableAccess;
                if (acfVariable == null || acfVariable.DataType == null)
                {
                    return;
                }

                string errorMessage;
                if (!MappingUtility.IsSupportedDataType(acfVariable, out errorMessage))
                {
                    // Unlike AddVariable, errors here go through CCWMessageBox.ShowError, and
                    // whitespace-only text is suppressed as well.
                    if (!string.IsNullOrWhiteSpace(errorMessage))
                    {
                        CCWMessageBox.ShowError(errorMessage, GeneralUtilitesRes.GeneralUtilitiesConnectedComponentsWorkbench);
                    }

                    return;
                }

                if (!MappingUtility.IsSupportedSubElement(acfVariable.Variable, out errorMessage))
                {
                    if (!string.IsNullOrWhiteSpace(errorMessage))
                    {
                        CCWMessageBox.ShowError(errorMessage, GeneralUtilitesRes.GeneralUtilitiesConnectedComponentsWorkbench);
                    }

                    return;
                }

                // Picking the same variable again leaves the existing mapping untouched.
                if (IsSameModbusMappingVariable(acfVariable.Variable, parameter))
                {
                    return;
                }

                // The old row is removed from the model and the grid first; the parameter object
                // is then still read by AddNewModbusMapping to carry its address over to the new
                // mapping.
                DeleteModbusMapping(parameter);
                AddNewModbusMapping(acfVariable.Variable, parameter, true);
            }
        }

        /// <summary>
        /// Selects the variable with given start address.
        /// </summary>
        /// <param name="address">start address of member to be selected.</param>
        public void SelectVariableWithGivenAddress(string address)
        {
            // Cleared first, so a null or empty address, or one that matches no row, leaves
            // nothing selected.
            SelectedVariable = null;

            if (MappingVariableCollection != null && !string.IsNullOrEmpty(address))
            {
                // Plain string equality, so the address text must match exactly, including any
                // leading zeros.
                SelectedVariable = MappingVariableCollection.FirstOrDefault(variable => variable.VariableAddress.Equals(address));
            }
        }

        /// <summary>
        /// Deletes selected Modbus Mapping
        /// </summary>
        /// <param name="parameter">parameter</param>
        public void DeleteModbusMapping(object parameter)
        {
            try
            {
                var item = parameter as ModbusMappingVariable;
                if (item != null)
                {
                    // Removes the entry from the model before the row, and the index is read
                    // before Remove, so the next row slides into the same position.
                    this._modBusServer.RemoveMapping(item.ModbusServerMapping);
                    int currentMappingIndex = MappingVariableCollection.IndexOf(item);
                    MappingVariableCollection.Remove(item);
                    // For example, deleting row 1 of 3 leaves 2 rows and selects the new row 1;
                    // deleting the last row leaves the selection unchanged.
                    if (MappingVariableCollection.Count > currentMappingIndex)
                    {
                        SelectedVariable = MappingVariableCollection[currentMappingIndex];
                    }

                    // Every remaining row re-checks its address after the table changes.
                    ValidateModbusVariables();
                }
            }
            catch (Exception error)
            {
                // Errors are only logged, so a failed delete gives no message to the user.
                CCWViewModelBase.Logger.Error("Error in removing mapping item from Modbus: " + error.Message);
            }
        }

        /// <summary>
        /// Validate Modbus variables.
        /// </summary>
        public void ValidateModbusVariables()
        {
            foreach (ModbusMappingVariable mappingVar in MappingVariableCollection)
            {
                // Each row rechecks its own address; the order of the loop does not matter.
                mappingVar.RefreshAddressValidation();
            }
        }

        /// <summary>
        /// The method to clean up the event subscription.
        /// </summary>
        public override void CleanUp()
        {
            base.CleanUp();
            if (this._modBusServer != null)
            {
                // A new delegate with the same target and method is equal to the one added, so
                // this removes the subscription made at initialization.
                this._modBusServer.MappingTableChanged -= new EventHandler<EventArgs>(this.ModbusServer_MappingTableChanged);
            }
        }
    }
}

using System;
using System.ComponentModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using SELDALOR.Micro800.Globalization;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.ViewModel.ModBus
{
    /// <summary>
    /// View-model row for one variable in the Modbus address map; validates its address through
    /// IDataErrorInfo, and asks the parent to revalidate all rows when the address changes.
    /// </summary>
    public class ModbusMappingVariable : INotifyPropertyChanged, IDataErrorInfo
    {
        #region Fields

        private ModBusMappingViewModel _parent;
        /// <summary>
        /// store the current active mapping item.
        /// It can be the holding register mapping item, the Input register mapping item,coil mapping item,discrete mapping item.
        /// </summary>
        private ModbusServerMapping _modbusServerMapping;
        /// <summary>
        /// used to indicate whether user has added this variable into the address map list box
        /// </summary>
        private bool _isVariableAdded;
        /// <summary>
        /// Modbus address of this modbus variable
        /// </summary>
        private string _variableAddress;

        #endregion

        public ModbusMappingVariable(ModbusServerMapping modbusServerMapping, ModBusMappingViewModel parent)
        {
            _parent = parent;
            _modbusServerMapping = modbusServerMapping;
            // Subscribed here so a rename on the mapping reaches the UI; the handler is never
            // detached, so the mapping keeps this row alive.
            _modbusServerMapping.PropertyChanged += new PropertyChangedEventHandler(_modbusServerMapping_PropertyChanged);
        }

        /// <summary>
        /// Sets the backing field directly, bypassing the setter, so no auto-completion, no write
        /// to the mapping and no revalidation happen at construction.
        /// </summary>
        public ModbusMappingVariable(ModbusServerMapping modbusServerMapping, ModBusMappingViewModel parent, string variableAddress)
            :this(modbusServerMapping,parent)
        {
            _variableAddress = variableAddress;
        }

        #region Properties

        /// <summary>
        /// return the ModBusMappingViewModel instance
        /// </summary>
        public ModBusMappingViewModel Parent { get { return _parent; } }

        /// <summary>
        /// Return the modbus variable common info
        /// </summary>
        public IMBVarTypeInfo ImbVarTypeInfo { get { return this.ModbusServerMapping.MBVarInfo; } }
        
        /// <summary>
        /// store the current active mapping item.
        /// It can be the holding register mapping item, the Input register mapping item,coil mapping item,discrete mapping item.
        /// </summary>
        public ModbusServerMapping ModbusServerMapping
        {
            get { return _modbusServerMapping; }
        }

        public string VariableName
        {
            get
            {
                if (ModbusServerMapping == null)
                    return string.Empty;
                return ModbusServerMapping.VariableName;
            }
        }

        public string VariableDataType
        {
            get
            {
                if (this.ModbusServerMapping == null)
                {
                    return string.Empty;
                }

                return this.ModbusServerMapping.VariableDatTypeShownGUI.ToUpper();
            }
        }

        /// <summary>
        /// Modbus address of this modbus variable
        /// </summary>
        public string VariableAddress
        {
            get { return _variableAddress; }
            set
            {
                // Null, empty or unchanged input is ignored, so clearing the address in the UI
                // leaves the previous address in place.
                if (!string.IsNullOrEmpty(value) && value != _variableAddress &&
                    (ModbusServerMapping != null))
                {
					// Inputs shorter than six characters are treated as partial and may be
					// expanded to a full address; if expansion fails, the typed text is stored as
					// is.
					if (value.Length < 6)
					{
						string fullAddr = string.Empty;
						if (MappingUtility.GetAutoCompletionMBAddr(value, ref fullAddr, false))
						{
							value = fullAddr;
						}
					}
                    _variableAddress = value;
                    // The mapping is written before the parent revalidates, so the other rows
                    // compare against the new address.
                    ModbusServerMapping.ModbusAddress = value;
                    if (Parent != null)
                    {
                        Parent.ValidateModbusVariables();
                    }
                }
            }
        }

        public string VariableAddressUsed
        {
            get
            {
                if (ModbusServerMapping == null)
                    return string.Empty;
                return ModbusServerMapping.AddressRange;
            }
        }

        /// <summary>
        /// used to indicate whether user has added this variable into the address map list box
        /// </summary>
        public bool IsVariableAdded
        {
            get { return _isVariableAdded; }
            set { _isVariableAdded = value; OnPropertyChanged("IsVariableAdded"); }
        }

        public MB_Server ModbusServer { get; set; }

        #endregion

        #region Public API
        /// <summary>
        /// Raising VariableAddress makes WPF re-query the indexer, which re-runs ValidateAddress
        /// for this row after another row changes.
        /// </summary>
        public void RefreshAddressValidation()
        {
            OnPropertyChanged("VariableAddress");
        }
        #endregion

        #region Private Implementation
        /// <summary>
        /// get validation error.
        /// </summary>
        /// <param name="propertyName">the name of property</param>
        /// <returns></returns>
        private string GetValidationError(String propertyName)
        {
            string error = string.Empty;
            if (propertyName == "VariableAddress")
            {
                error = ValidateAddress(this.VariableAddress);
            }      
            return error;
        }
        
        /// <summary>
        /// validate modbus address and return the validation error
        /// </summary>
        /// <param name="variableAddress">modbus address string which need validated</param>
        /// <returns></returns>
        private string ValidateAddress(string variableAddress)
        {
            // An empty address counts as valid, so rows without an address show no error.
            if (string.IsNullOrEmpty(variableAddress))
            {
                return string.Empty;
            }
            string errorMessage = string.Empty;

            // The format check runs first; the existing-item check only runs when the format is
            // valid, and errorMessage holds the message of whichever check failed.
            if (!MappingUtility.ValidateMBAddressString(variableAddress, ref errorMessage) || !ValidateMbAddrForExistingMapItem(ModbusServerMapping, out errorMessage))
            {
                return errorMessage;
            }
            
            
            //---------------------Compare between whether the adress has not been used yet---------------------------
            if (!MappingUtility.CanAddMapping(variableAddress,ModbusServerMapping, ModbusServer))
            {
                // Address is well formed but overlaps another mapping on ModbusServer.
                return DataAndMetadataRes.MBMappingAddressExistMessage;
            }
            // The used range shown next to the address is refreshed only when the address passed
            // every check.
            this.OnPropertyChanged("VariableAddressUsed");
            return errorMessage;
           
        }

        private bool ValidateMbAddrForExistingMapItem(IModbusAddrMapItem mapping, out string errorMessage)
        {
             errorMessage = string.Empty;
             return MappingUtility.IsValidateMBAddrForExistingMapItem(mapping, this.VariableAddress, ref errorMessage);

        }
        /// <summary>
        /// update variable name UI
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void _modbusServerMapping_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "VariableName")
            {
                this.OnPropertyChanged("VariableName");
            }
        }
        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(String propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                var e = new PropertyChangedEventArgs(propertyName);
                handler(this, e);
            }
        }
        #endregion

        #region IDataErrorInfo Members

        public string Error
        {
            // Null means no object-level error; only VariableAddress is validated, through the
            // indexer.
            get { return null; }
        }

        public string this[string columnName]
        {
            get { return GetValidationError(columnName); }
        }

        #endregion
    }
}

/*
 * Models one memory tag in the editor and keeps it in step with the runtime tag manager. Each
 * public setter first sends the value through SetRuntimeProperty; when the manager accepts it, the
 * setter stores it and raises a tag property change. Name and InitialValue also keep a refused
 * value but mark it with an error. The public SetValue override writes fields directly, bypassing
 * the manager and raising only plain property changes. DataTypes converts between the enum, its
 * display text and the runtime type number.
 */
namespace JALROTIX.PVcTagEditorPackage.VM
{
    using System;
    using System.Ext;
    using System.Text;
    using System.ComponentModel;

    using JALROTIX.PVcBridgePackage.Interfaces;
    using JALROTIX.PVcBridgePackage.Interfaces.PVcTagManager;

    using Microsoft.VisualStudio.Shell;

    using JALROTIX.CommonLibrary.Designtime.ComponentModel;

    using ServerExplorer;
    
    public enum DataType
    {
        unsupported = 0x00,
        // Read by the tag import for the type FromDesc gives an unknown text, which is unsupported.
        unknown = unsupported,
        int16 = 0x01,
        int32 = 0x02,
        real = 0x03,
        String = 0x04,
        Boolean = 0x05,
        int8 = 0x06,
        uint8 = 0x07,
        uint16 = 0x08,
        uint32 = 0x09
    }

    public class VMMemTag : VMTagBase
    {
        DataType _dtype = DataType.real;
        string _name = string.Empty;
        string _desc = string.Empty;
        bool _retainValue = false;
        object _initValue = null;
        object _lastInitValue = null;

        public VMMemTag(int id, string name, DataType type, bool retainValue, object initValue, string desc)
        {
            this._id = id;
            this._name = name;
            this._dtype = type;
            this._retainValue = retainValue;
            this._initValue = SetValue(type, initValue);
            this._desc = desc;
        }

        /// <summary>
        /// The copy does not take the source's id, reads the type back from its display text, and
        /// takes the initial value as already stored, without normalizing it again.
        /// </summary>
        public VMMemTag(VMMemTag tag)
        {
            this._name = tag.Name;
            this._dtype = DataTypes.FromDesc(tag.Type);
            this._retainValue = tag.Retentive;
            this._initValue = tag.InitialValue;
            this._desc = tag.Description;
        }

        #region Overrides
        /// <summary>
        /// Returns 1 when the manager accepts the value, 0 when it refuses, and -1 when the bridge
        /// service is unavailable or is not an IPVcTagManager. The setters treat only 1 as success.
        /// </summary>
        protected override int SetRuntimeProperty(string name, object value)
        {
            IPVcTagManager tagManager = Package.GetGlobalService(typeof(SPVcBridgeServices)) as IPVcTagManager;
            if (tagManager == null)
                return -1;

            if (tagManager.SetMemoryTagProperty(_id, name, value) == true)
                return 1;

            return 0;
        }
        #endregion

        #region Properties
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                if (_name != value)
                {
                    int result = SetRuntimeProperty("Name", value);
                    if (result == 1)
                    {
                        string oldValue = _name;
                        _name = value;
                        ClearErrorInfo("Name");
                        NotifyTagPropertyChanged("Name", oldValue, _name);
                    }
                    else
                    {
                        // Reached on refusal and also when the service is missing (-1). The typed
                        // name is still stored and flagged as not unique, and no tag property
                        // change is raised.
                        _name = value;
                        SetErrorInfo("Name", GeneralError, PVcTagEditorPkgStrRes.TagNameMustUnique);
                    }
                }
            }
        }

        public string Type
        {
            get
            {
                return DataTypes.ToDesc(_dtype);
            }
            set
            {
                DataType dtype = DataTypes.FromDesc(value);
                int runtimeDtype = DataTypes.GetRuntimeDataType(dtype);

                // There is no equality check, so setting the same type again still resets the
                // initial value.
                int result = SetRuntimeProperty("DataType", runtimeDtype);
                if (result == 1)
                {
                    int oldRuntimeDtype = DataTypes.GetRuntimeDataType(_dtype);

                    // _dtype must change before InitialValue is set below, so the default is
                    // normalized and sent for the new type.
                    _dtype = dtype;

                    // The old initial value is kept so the SetValue override can restore it when a
                    // type number is applied back.
                    _lastInitValue = this.InitialValue;

                    // Each reset goes through the InitialValue setter, so it is sent to the
                    // manager and raises its own change before the DataType change. Example: a
                    // real tag with initial value 5 switched to Boolean gets "False" and
                    // _lastInitValue 5.
                    if (_dtype == DataType.Boolean)
                    {
                        this.InitialValue = "False";
                    }
                    else if (_dtype == DataType.String)
                    {
                        this.InitialValue = "\"\"";
                    }
                    else
                    {
                        this.InitialValue = "0";
                    }

                    NotifyTagPropertyChanged("DataType", oldRuntimeDtype, runtimeDtype);
                }
            }
        }

        public bool Retentive
        {
            get
            {
                return _retainValue;
            }
            set
            {
                // No equality check here: every assignment reaches the manager.
                bool oldVal = _retainValue;

                int result = SetRuntimeProperty("Retentive", value);
                if (result == 1)
                {
                    _retainValue = value;
                    NotifyTagPropertyChanged("Retentive", oldVal, _retainValue);
                }
            }
        }

        public object InitialValue
        {
            get
            {
                return _initValue;
            }
            set
            {
                object oldValue = _initValue;
                // For numeric types, a non-numeric text makes float.Parse throw here, before the
                // manager is called, and nothing changes.
                object tempInitValue = SetValue(_dtype, value);
                int result = SetRuntimeProperty("InitialValue", tempInitValue);
                if (result == 1)
                {
                    _initValue = tempInitValue;
                    ClearErrorInfo("InitialValue");
                    NotifyTagPropertyChanged("InitialValue", oldValue, _initValue);
                }
                else
                {
                    // A refused or unsendable value is still stored in normalized form and flagged
                    // as an invalid initial value.
                    _initValue = tempInitValue;
                    SetErrorInfo("InitialValue", GeneralError, PVcTagEditorPkgStrRes.InvalidInitialValue);
                }
            }
        }

        public string Description
        {
            get
            {
                return _desc;
            }
            set
            {
                int result = SetRuntimeProperty("Description", value);
                if (result == 1)
                {
                    string oldVal = _desc;
                    _desc = value;
                    NotifyTagPropertyChanged("Description", oldVal, _desc);
                }
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Converts a raw initial value to its stored form for the type. Null or empty gives
        /// "False", a pair of quotes, or "0". Otherwise a Boolean value becomes a bool if it parses
        /// and else stays raw, a String value is cast to string, and all other types are parsed as
        /// float in the current culture. Example: int16 with "12" gives 12f; Boolean with "yes"
        /// stays "yes".
        /// </summary>
        object SetValue(DataType dtype, object value)
        {
            object _tempInitValue = null;
            if (value == null)
                value = string.Empty;

            if (string.IsNullOrEmpty(value.ToString()))
            {
                switch (dtype)
                {
                    case DataType.Boolean:
                        _tempInitValue = "False";
                        break;
                    case DataType.String:
                        _tempInitValue = "\"\"";
                        break;
                    default:
                        _tempInitValue = "0";
                        break;
                }

                return _tempInitValue;
            }

            bool bTemp;
            switch (dtype)
            {
                case DataType.Boolean:
                    if (bool.TryParse(value.ToString(), out bTemp))
                    {
                        _tempInitValue = bTemp;
                    }
                    else
                    {
                        _tempInitValue = value;
                    }
                    break;
                case DataType.String:
                    _tempInitValue = (string)value;
                    break;
                default:
                    _tempInitValue = float.Parse(value.ToString());
                    break;
            }

            return _tempInitValue;
        }

        /// <summary>
        /// Writes a value straight into the field without calling the manager, raises only
        /// NotifyPropertyChanged, and returns the value it replaced. An unknown property name
        /// changes nothing and returns null. Name, Retentive and Description values are cast
        /// directly, so they must already have the field's type.
        /// </summary>
        public override object SetValue(string propertName, object value)
        {
            object _oldVal = null;
            if (propertName == "Name")
            {
                _oldVal = this.Name;
                this._name = (string)value;
                NotifyPropertyChanged("Name");
            }
            else if (propertName == "DataType")
            {
                _oldVal = DataTypes.GetRuntimeDataType(_dtype);
                int runtimeDataType = (int)value;
                this._dtype = DataTypes.GetDataType(runtimeDataType);
                // Swaps the current and remembered initial values. Example: after a real tag with
                // 5 was switched to Boolean, applying the real type number gives _initValue 5f and
                // _lastInitValue "False". Applying Boolean again then restores false and remembers
                // 5f.
                object tempInitValue = this.InitialValue;
                this._initValue = SetValue(this._dtype, this._lastInitValue);
                this._lastInitValue = tempInitValue;
                NotifyPropertyChanged("Type");
                NotifyPropertyChanged("InitialValue");
            }
            else if (propertName == "Retentive")
            {
                _oldVal = this.Retentive;
                this._retainValue = (bool)value;
                NotifyPropertyChanged("Retentive");
            }
            else if (propertName == "InitialValue")
            {
                _oldVal = this.InitialValue;
                // Unlike the DataType branch, the value is stored as given, without normalizing
                // for the type.
                this._initValue = value;
                NotifyPropertyChanged("InitialValue");
            }
            else if (propertName == "Description")
            {
                _oldVal = this.Description;
                this._desc = (string)value;
                NotifyPropertyChanged("Description");
            }

            return _oldVal;
        }

        public override string ToTabbedString()
        {
            StringBuilder sb = new StringBuilder();
            // Gives the name, type text, retentive flag, initial value and description, each
            // followed by a tab, including the last.
            sb.AppendFormat("{0}\t{1}\t{2}\t{3}\t{4}\t", Name, Type, Retentive, InitialValue, Description);
            return sb.ToString();
        }

        #endregion
    }
}

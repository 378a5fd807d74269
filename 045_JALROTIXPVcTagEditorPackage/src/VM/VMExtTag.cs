/*
 * Holds the editable state of one external tag for the tag editor grid and keeps it in step with
 * the runtime tag manager. Each property setter first sends the new value to the tag manager
 * service through SetRuntimeProperty. On success the setter stores the value, clears that column's
 * error and raises TagPropertyChanged with the old and new values. On failure most setters still
 * store the value but record a column error that IDataErrorInfo exposes. SetValue writes fields
 * directly without asking the runtime and raises PropertyChanged, and ToTabbedString builds the
 * clipboard row.
 */
namespace JALROTIX.PVcTagEditorPackage.VM
{
    using System;
    using System.ComponentModel;
    using Microsoft.VisualStudio.Shell;
    using JALROTIX.CommonLibrary.Runtime.TagManager;
    using JALROTIX.PVcBridgePackage.Interfaces;
    using JALROTIX.PVcBridgePackage.Interfaces.PVcTagManager;
    using JALROTIX.PVcSettingsPackage;

    /// <summary>
    /// Inherits the id, the error store and both change events from VMTagBase; the IEditableObject
    /// members are empty, so grid edit transactions neither buffer nor roll back values.
    /// </summary>
    public class VMExtTag : VMTagBase, IEditableObject
    {
        /// <summary>
        /// Editor-side type; Type exposes it as a description string, and the runtime receives
        /// DataTypes.GetRuntimeDataType of it.
        /// </summary>
        private DataType _dtype;
        private string _name;
        private int _updateRate;
        private bool _scaling;
        private double _minValue;
        private double _maxValue;
        /// <summary>
        /// Holds the display text of the access type; the runtime and TagPropertyChanged use the
        /// integer codes from AccTypeFromString instead.
        /// </summary>
        private string _accType;
        private float _rawMin;
        private float _rawMax;
        private float _scaledMin;
        private float _scaledMax;
        private string _controller;
        private string _address;
        private string _desc;

        // tempary store value for type change
        private double _lastMinValue;
        /// <summary>
        /// Written by the Type setter before it resets the range, and swapped with the current
        /// min/max by SetValue("DataType"), so successive SetValue calls toggle between the two
        /// pairs.
        /// </summary>
        private double _lastMaxValue;

        /// <summary>
        /// Static and writable, so one value is shared by every instance.
        /// </summary>
        public static int kTagLimit = 1500;

        /// <summary>
        /// Stores every argument as given, with no validation and no runtime call, so no events
        /// fire and no errors are recorded.
        /// </summary>
        public VMExtTag(int id, string name, DataType type, string controller, string address,
                        string desc, string accType, int updateRate, bool scaling,
                        double minValue, double maxValue, float rawMin, float rawMax, float scaledMin, float scaledMax)
        {
            _id = id;
            _name = name;
            _dtype = type;
            _controller = controller;
            _address = address;
            _desc = desc;
            _accType = accType;
            _updateRate = updateRate;
            _scaling = scaling;
            _minValue = minValue;
            _maxValue = maxValue;
            _rawMin = rawMin;
            _rawMax = rawMax;
            _scaledMin = scaledMin;
            _scaledMax = scaledMax;
        }

        /// <summary>
        /// Copies the editable values from another tag; the id and the saved last min/max are not
        /// copied, so the new instance keeps id 0 until SetTagId is called.
        /// </summary>
        public VMExtTag(VMExtTag extTag)
        {
            _name = extTag.Name;
            // Rebuilds the DataType from the other tag's description string.
            _dtype = DataTypes.FromDesc(extTag.Type);
            _controller = extTag.Controller;

            _address = extTag.Address;
            _accType = extTag.AccessType;
            _updateRate = extTag.UpdateRate;
            _scaling = extTag.Scaling;
            _minValue = extTag.MinValue;
            _maxValue = extTag.MaxValue;
            _rawMin = extTag.RawMin;
            _rawMax = extTag.RawMax;
            _scaledMin = extTag.ScaledMin;
            _scaledMax = extTag.ScaledMax;
            _desc = extTag.Description;
        }

        /// <summary>
        /// Returns 1 when the tag manager accepts the value, 0 when it rejects it and -1 when the
        /// bridge service is unavailable; setters test only for 1, so a missing service is handled
        /// like a rejection.
        /// </summary>
        protected override int SetRuntimeProperty(string name, object value)
        {
            // Looks up the bridge service on every call; the as-cast yields null if the service is
            // missing or does not implement IPVcTagManager.
            IPVcTagManager tagManager = Package.GetGlobalService(typeof(SPVcBridgeServices)) as IPVcTagManager;

            if (tagManager == null) {
                return -1;
            }

            bool termOp = tagManager.SetExternalTagProperty( _id, name, value );
            if ( termOp ) {
                return 1;
            } else {
                return 0;
            }
        }

        //---------------------------------------------------------
        // getter and setter
        //---------------------------------------------------------
        // name
        public string Name
        {
            get { return _name; }
            set
            {
                // Only this setter skips the runtime when the value is unchanged, so re-entering
                // the same name leaves any existing error in place.
                if (_name != value)
                {
                    int retVal = SetRuntimeProperty("Name", value) ;
                    if (retVal == 1) {
                        var oldValue = _name;
                        _name = value;
                        ClearErrorInfo("Name");
                        NotifyTagPropertyChanged("Name", oldValue, _name);
                    } else {
                        // The rejected name is still stored so the grid shows what was typed, with
                        // a uniqueness error on the column and no change event.
                        _name = value;
                        SetErrorInfo("Name", GeneralError, PVcTagEditorPkgStrRes.TagNameMustUnique);
                    }
                }
            }
        }

        // data type (int,bool, string, real)
        public string Type
        {
            get { return DataTypes.ToDesc(_dtype); }
            set
            {
                // The incoming value is a description string; the runtime receives the numeric
                // runtime data type derived from it.
                var type = DataTypes.FromDesc(value);

                var newDType = DataTypes.GetRuntimeDataType(type);
                // No equality check, so even re-selecting the same type calls the runtime and, on
                // success, resets the range; on failure nothing changes and no error is recorded.
                int retVal = SetRuntimeProperty("DataType", newDType);
                if (retVal == 1) {
                    var oldDType = DataTypes.GetRuntimeDataType(_dtype);
                    // keep the last min/max value before type change
                    _lastMinValue = _minValue;
                    // Saved before the reset below overwrites them, so SetValue("DataType") can
                    // swap them back.
                    _lastMaxValue = _maxValue;

                    _dtype = type;

                    //scaling related things
                    if (_dtype == DataType.Boolean || _dtype == DataType.String) {
                        // Goes through the Scaling property, which also calls the runtime and
                        // reloads the raw and scaled bounds.
                        this.Scaling = false;
                    } else {
                        // Resets the range to the new type's limits through the property setters,
                        // each of which calls the runtime; the comparison skips the call when the
                        // value already matches. A changed MaxValue raises its own
                        // TagPropertyChanged before the DataType one below.
                        if (MaxValue != DataTypes.GetMax(_dtype)) {
                            MaxValue = DataTypes.GetMax(_dtype);
                        }

                        if (MinValue != DataTypes.GetMin(_dtype)) {
                            MinValue = DataTypes.GetMin(_dtype);
                        }
                    }

                    // TagPropertyChanged carries runtime type codes rather than description
                    // strings, and PropertyChanged uses the name "DataType" rather than the
                    // property name Type.
                    NotifyTagPropertyChanged("DataType", oldDType, newDType);
                    NotifyPropertyChanged("DataType");
                }
            }
        }

        public string Address
        {
            get { return _address; }
            set
            {
                // No unchanged-value check here, so every assignment goes to the runtime.
                int retVal = SetRuntimeProperty("Address", value);
                if (retVal == 1) {
                    var oldValue = _address;
                    _address = value;
                    ClearErrorInfo("Address");
                    NotifyTagPropertyChanged("Address", oldValue, _address);
                    // Address and Type are the only setters that also raise PropertyChanged; the
                    // others raise only TagPropertyChanged.
                    NotifyPropertyChanged("Address");
                } else {
                    _address = value;
                    SetErrorInfo("Address", GeneralError, PVcTagEditorPkgStrRes.InvalidTagAddress);
                }
            }
        }

        public string Description
        {
            get { return _desc; }
            set
            {
                // If the runtime rejects the text, the old description is kept and no error is
                // recorded, unlike the other setters.
                int retVal = SetRuntimeProperty("Description", value);
                if (retVal == 1) {
                    var oldValue = _desc;
                    _desc = value;
                    NotifyTagPropertyChanged("Description", oldValue, _desc);
                }
            }
        }

        public double MaxValue
        {
            get { return _maxValue; }
            set
            {
                // No check against MinValue happens here; the runtime decides validity, and a
                // rejected value is stored anyway with InvalidMaxValue attached.
                int retVal = SetRuntimeProperty("MaxValue", value);
                if (retVal == 1) {
                    var oldValue = _maxValue;
                    _maxValue = value;
                    ClearErrorInfo("MaxValue");
                    NotifyTagPropertyChanged("MaxValue", oldValue, _maxValue);
                } else {
                    _maxValue = value;
                    SetErrorInfo("MaxValue", GeneralError, PVcTagEditorPkgStrRes.InvalidMaxValue);
                }
            }
        }

        public double MinValue
        {
            get { return _minValue; }
            set
            {
                // Same pattern as MaxValue, with no check against MaxValue.
                int retVal = SetRuntimeProperty("MinValue", value);
                if (retVal == 1) {
                    var oldValue = _minValue;
                    _minValue = value;
                    ClearErrorInfo("MinValue");
                    NotifyTagPropertyChanged("MinValue", oldValue, _minValue);
                } else {
                    _minValue = value;
                    SetErrorInfo("MinValue", GeneralError, PVcTagEditorPkgStrRes.InvalidMinValue);
                }
            }
        }

        public string Controller
        {
            get { return _controller; }
            set
            {
                int retVal = SetRuntimeProperty("Controller", value);
                if (retVal == 1) {
                    string oldValue = _controller;
                    _controller = value;
                    ClearErrorInfo("Controller");
                    NotifyTagPropertyChanged("Controller", oldValue, _controller);
                } else {
                    _controller = value;
                    SetErrorInfo("Controller", GeneralError, PVcTagEditorPkgStrRes.InvalidControllerSetting);
                }
            }
        }

        public string AccessType
        {
            get { return _accType; }
            set
            {
                // The runtime gets the numeric code; an unrecognised string maps to 1, the same as
                // Read.
                int oldType = AccTypeFromString(_accType);
                int newType = AccTypeFromString(value);
                int retVal = SetRuntimeProperty("AccessType", newType);
                if (retVal == 1) {
                    _accType = value;
                }
                // Raised whether or not the runtime accepted the change, with integer codes as old
                // and new values; on rejection the text stays as it was and no error is recorded.
                NotifyTagPropertyChanged("AccessType", oldType, newType);
            }
        }

        /// <summary>
        /// Maps the Write resource text to 2 and ReadWrite to 3; anything else, including Read,
        /// null or other text, gives 1.
        /// </summary>
        private int AccTypeFromString(string acc) {
            int ret = 1;
            if (acc == PVcTagEditorPkgStrRes.Write) {
                ret = 2;
            } else if (acc == PVcTagEditorPkgStrRes.ReadWrite) {
                ret = 3;
            }
            return ret;
        }

        /// <summary>
        /// Inverse of AccTypeFromString: 2 gives Write, 3 gives ReadWrite, and any other number,
        /// such as 0 or 1, gives Read.
        /// </summary>
        private string AccTypeFromInt(int acc) {
            var ret = PVcTagEditorPkgStrRes.Read;
            if (acc == 2 ) {
                ret = PVcTagEditorPkgStrRes.Write;
            } else if (acc == 3 ) {
                ret = PVcTagEditorPkgStrRes.ReadWrite;
            }
            return ret;
        }

        // update rate
        public int UpdateRate
        {
            get { return _updateRate; }
            set
            {
                // No range check here; the runtime decides validity, and a rejected rate is still
                // stored with an error.
                int retVal = SetRuntimeProperty("UpdateRate", value);
                if (retVal == 1) {
                    int oldValue = _updateRate;
                    _updateRate = value;
                    ClearErrorInfo("UpdateRate");
                    NotifyTagPropertyChanged("UpdateRate", oldValue, _updateRate);
                } else {
                    _updateRate = value;
                    SetErrorInfo("UpdateRate", GeneralError, PVcTagEditorPkgStrRes.InvalidControllerUpdateRate);
                }
            }
        }

        // scaling
        public bool Scaling
        {
            get { return _scaling; }
            set
            {
                // The runtime result is ignored: the field is set and TagPropertyChanged raised
                // even when the call fails, and no error is recorded.
                bool oldValue = _scaling;

                SetRuntimeProperty("Scaling", value);
                _scaling = value;
                NotifyTagPropertyChanged("Scaling", oldValue, _scaling);

                // Reads the tag back from the runtime and replaces the four local scaling bounds
                // with its values, a null bound becoming 0; if the service is missing or the
                // lookup fails, the local bounds stay as they were.
                IPVcTagManager tagManager = Package.GetGlobalService( typeof( SPVcBridgeServices ) ) as IPVcTagManager;
                ExternalTag tagInfo;
                if ( tagManager != null && tagManager.GetExternalTag( _id, out tagInfo ) ) {
                    var tmpVal = _rawMin;
                    _rawMin = tagInfo.RawMin.HasValue ? tagInfo.RawMin.Value : 0;
                    // Fires for each bound even when the value did not change.
                    NotifyTagPropertyChanged( "RawMin", tmpVal, _rawMin );
                    tmpVal = _rawMax;
                    _rawMax = tagInfo.RawMax.HasValue ? tagInfo.RawMax.Value : 0;
                    NotifyTagPropertyChanged( "RawMax", tmpVal, _rawMax );
                    tmpVal = _scaledMin;
                    _scaledMin = tagInfo.ScaledMin.HasValue ? tagInfo.ScaledMin.Value : 0;
                    NotifyTagPropertyChanged( "ScaledMin", tmpVal, _scaledMin );
                    tmpVal = _scaledMax;
                    _scaledMax = tagInfo.ScaledMax.HasValue ? tagInfo.ScaledMax.Value : 0;
                    NotifyTagPropertyChanged( "ScaledMax", tmpVal, _scaledMax );
                }
            }
        }

        /// <summary>
        /// The raw and scaled bounds follow the MaxValue pattern: runtime first, value stored
        /// either way, and a field-specific error message on rejection; none is checked against its
        /// partner bound.
        /// </summary>
        public float RawMin
        {
            get { return _rawMin; }
            set
            {
                int retVal = SetRuntimeProperty("RawMin", value);
                if (retVal == 1) {
                    var oldValue = _rawMin;
                    _rawMin = value;
                    ClearErrorInfo("RawMin");
                    NotifyTagPropertyChanged("RawMin", oldValue, _rawMin);
                } else {
                    _rawMin = value;
                    SetErrorInfo("RawMin", GeneralError, PVcTagEditorPkgStrRes.InvalidRawMin);
                }
            }
        }

        public float RawMax
        {
            get { return _rawMax; }
            set
            {
                int retVal = SetRuntimeProperty("RawMax", value);
                if (retVal == 1) {
                    var oldValue = _rawMax;
                    _rawMax = value;
                    ClearErrorInfo("RawMax");
                    NotifyTagPropertyChanged("RawMax", oldValue, _rawMax);
                } else {
                    _rawMax = value;
                    SetErrorInfo("RawMax", GeneralError, PVcTagEditorPkgStrRes.InvalidRawMax);
                }
            }
        }

        public float ScaledMin
        {
            get { return _scaledMin; }
            set
            {
                int retVal = SetRuntimeProperty("ScaledMin", value);
                if (retVal == 1) {
                        var oldValue = _scaledMin;
                        _scaledMin = value;
                        ClearErrorInfo("ScaledMin");
                        NotifyTagPropertyChanged("ScaledMin", oldValue, _scaledMin);
                }

                else {
                    _scaledMin = value;
                    SetErrorInfo("ScaledMin", GeneralError, PVcTagEditorPkgStrRes.InvalidScaledMin);
                }
            }
        }

        public float ScaledMax
        {
            get { return _scaledMax; }
            set
            {
                int retVal = SetRuntimeProperty("ScaledMax", value);
                if (retVal == 1) {
                        var oldValue = _scaledMax;
                        _scaledMax = value;
                        ClearErrorInfo("ScaledMax");
                        NotifyTagPropertyChanged("ScaledMax", oldValue, _scaledMax);
                } else {
                    _scaledMax = value;
                    SetErrorInfo("ScaledMax", GeneralError, PVcTagEditorPkgStrRes.InvalidScaledMax);
                }
            }
        }

        //---------------------------------------------------------
        // Public Methods
        //---------------------------------------------------------
        public override object SetValue(string propertName, object value)
        {
            // Applies the named field directly without calling the runtime, raises only
            // PropertyChanged and returns the previous value, using integer codes for DataType and
            // AccessType. An unknown name changes nothing and returns null. Each branch unboxes
            // with a direct cast, so the value must already be the field's exact type; a boxed int
            // passed for MaxValue throws InvalidCastException.
            object oldValue = null;
            if (propertName == "Name")
            {
                oldValue = Name;
                // Bypasses the Name setter, so there is no uniqueness check and any existing Name
                // error stays.
                _name = (string)value;
                NotifyPropertyChanged("Name");
            }
            else if (propertName == "DataType")
            {
                // Old value is the runtime integer code, matching what the Type setter sends in
                // TagPropertyChanged.
                oldValue = DataTypes.GetRuntimeDataType(_dtype);
                int retVal = (int)value;
                _dtype = DataTypes.GetDataType(retVal);

                // Both branches assign false through the Scaling property, so unlike the rest of
                // SetValue this path calls the runtime and raises TagPropertyChanged for Scaling
                // and the four bounds.
                if (_dtype == DataType.Boolean || _dtype == DataType.String)
                {
                    Scaling = false;
                }
                else
                {
                    Scaling = false;
                }

                // Swaps the current range with the saved one without telling the runtime. Example:
                // with range 0..100, the Type setter saves 0..100 and resets to the new type's
                // limits L..H; this branch then restores 0..100 and saves L..H, so a second call
                // brings L..H back.
                double fmax = _maxValue;
                double fmin = _minValue;
                _maxValue = _lastMaxValue;
                _minValue = _lastMinValue;
                _lastMinValue = fmin;
                _lastMaxValue = fmax;

                // Uses the property names Type, MaxValue and MinValue so the bound columns
                // refresh.
                NotifyPropertyChanged("Scaling");
                NotifyPropertyChanged("Type");
                NotifyPropertyChanged("MaxValue");
                NotifyPropertyChanged("MinValue");
            }
            else if (propertName == "Address")
            {
                oldValue = Address;
                _address = (string)value;
                NotifyPropertyChanged("Address");
            }
            else if (propertName == "Description")
            {
                oldValue = Description;
                _desc = (string)value;
                NotifyPropertyChanged("Description");
            }
            else if (propertName == "Controller")
            {
                oldValue = Controller;
                _controller = (string)value;
                NotifyPropertyChanged("Controller");
            }
            else if (propertName == "AccessType")
            {
                oldValue = AccTypeFromString(AccessType);
                // The value arrives as the integer code and is turned back into display text.
                _accType = AccTypeFromInt( ( int )value );
                NotifyPropertyChanged("AccessType");
            }
            else if (propertName == "UpdateRate")
            {
                oldValue = UpdateRate;
                _updateRate = (int)value;
                NotifyPropertyChanged("UpdateRate");
            }
            else if (propertName == "Scaling")
            {
                oldValue = Scaling;
                _scaling = (bool)value;
                NotifyPropertyChanged("Scaling");
            }
            else if (propertName == "MaxValue")
            {
                oldValue = MaxValue;
                _maxValue = (double)value;
                NotifyPropertyChanged("MaxValue");
            }
            else if (propertName == "MinValue")
            {
                oldValue = MinValue;
                _minValue = (double)value;
                NotifyPropertyChanged("MinValue");
            }
            else if (propertName == "RawMin")
            {
                oldValue = RawMin;
                _rawMin = (float)value;
                NotifyPropertyChanged("RawMin");
            }
            else if (propertName == "RawMax")
            {
                oldValue = RawMax;
                _rawMax = (float)value;
                NotifyPropertyChanged("RawMax");
            }
            else if (propertName == "ScaledMin")
            {
                oldValue = ScaledMin;
                _scaledMin = (float)value;
                NotifyPropertyChanged("ScaledMin");
            }
            else if (propertName == "ScaledMax")
            {
                oldValue = ScaledMax;
                _scaledMax = (float)value;
                NotifyPropertyChanged("ScaledMax");
            }

            return oldValue;
        }

        //copy format.. for clipboard support CMD+C and CMD+V
        public override string ToTabbedString()
        {
            // Always emits 14 fields, each followed by a tab so the row ends with one: Name, Type,
            // Address, Controller, Description, MinValue, MaxValue, AccessType, UpdateRate,
            // Scaling, RawMin, RawMax, ScaledMin, ScaledMax. Empty strings keep unused columns in
            // place, and numbers are formatted with the current culture.
            var sb = new System.Text.StringBuilder();
            // String and Boolean tags blank the min/max and the four scaling columns, though
            // Scaling itself is still written.
            if (_dtype == DataType.String || _dtype == DataType.Boolean) {
                sb.AppendFormat("{0}\t{1}\t{2}\t{3}\t{4}\t{5}\t{6}\t{7}\t{8}\t{9}\t{10}\t{11}\t{12}\t{13}\t",
                                Name, Type, Address, Controller, Description, string.Empty, string.Empty,
                                AccessType, UpdateRate, Scaling, string.Empty, string.Empty, string.Empty, string.Empty);
            } else if (Scaling) {
                // Numeric tags with scaling on fill all 14 columns.
                sb.AppendFormat("{0}\t{1}\t{2}\t{3}\t{4}\t{5}\t{6}\t{7}\t{8}\t{9}\t{10}\t{11}\t{12}\t{13}\t",
                                Name, Type, Address, Controller, Description, MinValue, MaxValue,
                                AccessType, UpdateRate, Scaling, RawMin, RawMax, ScaledMin, ScaledMax);
            } else {
                // Numeric tags without scaling blank only the four scaling bound columns.
                sb.AppendFormat("{0}\t{1}\t{2}\t{3}\t{4}\t{5}\t{6}\t{7}\t{8}\t{9}\t{10}\t{11}\t{12}\t{13}\t",
                                Name, Type, Address, Controller, Description, MinValue, MaxValue,
                                AccessType, UpdateRate, Scaling, string.Empty, string.Empty, string.Empty, string.Empty);
            }

            return sb.ToString();
        }


        //---------------------------------------------------------
        // IEditableObject 
        //---------------------------------------------------------
        public void BeginEdit()
        {

        }

        /// <summary>
        /// Empty, like BeginEdit and EndEdit: the setters have already pushed values to the
        /// runtime, so cancelling a grid edit does not revert them.
        /// </summary>
        public void CancelEdit()
        {

        }

        public void EndEdit()
        {

        }
    }
}

/*
 * Models one Modbus server mapping, tying a variable's name, parent name and type info to a Modbus
 * address string and a VA number; a small holder for array bounds sits beside it. The register
 * type, PDU address, end address and span are not stored but derived on each read from the address
 * string and type info through MappingUtility. UpdateMapping changes a mapping: its public
 * overloads call MB_Server.SetModified when the variable name changes, while the constructors run
 * the same code without that call. Further methods check an address's format, register type and
 * range, and whether the mapped variable still exists with a matching type.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using ZalveLia.Acf;
using ZalveLia.Acf.Aam;
using ZalveLia.Acf.Control;
using ZalveLia.Acf.Control.Aam;
using ZalveLia.ZalveLia5.Control;
using ZalveLia.ZalveLia5.Control.Aam;
using TorvaZa.ConnectedComponentsWorkbench;
using SELDALOR.Logger;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using SELDALOR.Micro800.Globalization;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
    /// <summary>
    /// Holds the upper and lower bounds of one array dimension. The constructor takes the upper
    /// bound first.
    /// </summary>
    public class MBArrayDimensionInfo
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public MBArrayDimensionInfo(long upperValue, long lowerValue)
        {
            Upper = upperValue;
            Lower = lowerValue;
        }

        /// <summary>
        /// Get/Private Set the upper bound.
        /// </summary>
        public long Upper{get; private set;}

        /// <summary>
        /// Get/Private Set the lower bound.
        /// </summary>
        public long Lower { get; private set;}
    }

    /// <summary>
    /// The address, VA and type-info fields are NonSerialized. After [Serializable] deserialization
    /// only the variable name and ParentName carry over; modbusAddress is null and mbVarInfo empty
    /// until UpdateMapping runs again.
    /// </summary>
    [Serializable]
    public class ModbusServerMapping : IModbusAddrMapItem
    {
        /// <summary>Raised when the mapping's variable, type or address is updated.</summary>
        [field: NonSerialized]
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>The last Modbus address the mapping covers (its address plus its span less one).</summary>
        public uint EndAddress
        {
            get
            {
                // An address that is not a plain unsigned number gives 0. Otherwise the span
                // counts as at least 1: "400001" with a span of 2 ends at 400002, and a zero or
                // negative span ends at the start address.
                uint start;
                if (!uint.TryParse(ModbusAddress, out start))
                {
                    return 0;
                }
                return start + (uint)Math.Max(1, MappingUtility.GetMBAddrSpan(RegisterType, this)) - 1;
            }
        }

        /// <summary>The addresses the mapping covers, as "400001 - 400002".</summary>
        public string AddressRange
        {
            // The end address is padded to six digits whatever the length of the start address.
            get { return string.Format("{0} - {1:d6}", ModbusAddress, EndAddress); }
        }
        
        [NonSerialized]
        private static CCWLogger logger;
        [NonSerialized]
        private uint vaAddress;
        [NonSerialized]
        private string modbusAddress;
        [NonSerialized]
        private IMBVarTypeInfo mbVarInfo;
        /// <summary>
        /// This is the only variable or address field here that is serialized.
        /// </summary>
        private string variableName_ = string.Empty;


        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static CCWLogger Logger
        {
            get
            {
                if (logger == null)
                {
                    logger = CCWLogger.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
                }

                return logger;
            }
        }

        #region Properties
        public uint VA
        {
            get
            {
                return vaAddress;
            }

            set
            {
                vaAddress = value;
            }
        }
        public string ModbusAddress
        {
            get
            {
                return modbusAddress;
            }

            set
            {
                // Null is stored as an empty string, so reads after a null assignment see ""
                // rather than null.
                if (null != value)
                {
                    modbusAddress = value;
                }
                else
                {
                    modbusAddress = string.Empty;
                }
            }
        }

        public UInt16 PDUAddress
        {
            get
            {
                UInt16 address = 0;

                // A failed conversion is only logged at debug level. The getter then returns
                // whatever the helper left in address.
                if (!MappingUtility.GetPDUAddressFromMBAddr(modbusAddress, out address))
                {
                    Logger.DebugFormat("Failed to get PDU Addres from modbus address: {0}", new object[] { modbusAddress });
                }

                return address;
            }

        }

        public string VariableName
        {
            get
            {
                // A null name is reported as an empty string.
                if (string.IsNullOrEmpty(variableName_))
                {
                    return string.Empty;
                }

                return variableName_;
            }
            private set
            {
                // SetModified is called only when the name actually changes, so assigning the same
                // name again does not call it.
                if (variableName_ != value)
                {
                    variableName_ = value;
                    MB_Server.SetModified();
                }
            }
        }

        private IAcfVariable Variable
        {
            get
            {
                // The variable is looked up through MappingUtility by name and parent on every
                // access. Nothing is cached, so each read reflects the current lookup result.
                IAcfVariable var = MappingUtility.GetIAcfVariable(VariableName, ParentName);
                return var;
            }
        }

        public ModbusServerRegisterType RegisterType
        {
            get
            {
                // This is recomputed from the address string on each read, so changing
                // ModbusAddress changes the register type.
                return MappingUtility.GetRegisterTypeFromMBAddr(modbusAddress);
            }
        }

        public string VariableDataType
        {
            //The string value of VariableDataType in plcscan.xml should not be the modified one.
            //The information is supposed to be used for comparision with that of the variable in .acf file, so it needs to be actual string value
            //in .acf file.
            get
            {
                string varDataType = string.Empty;
                if (null != mbVarInfo)
                {
                    varDataType = mbVarInfo.ToString();
                }
                else
                {
                    Logger.DebugFormat("null reference of ModbusServerMapping.mbVarInfo:{0},{1}",
                        new object[]{VariableName, ModbusAddress});

                    // Without type info, the fallback is empty when no variable name is set.
                    // Otherwise it is the DataAndMetadataRes.MBMappingUnknownDataTypeOrRange text.
                    varDataType = GetDefaultDataTypeString(varDataType);
                }

                return varDataType;
            }
        }

        public string VariableDatTypeShownGUI
        {
            //The string value of this proerty is modified and will be shown in GUI
            get
            {
                string varDataType = string.Empty;
                if (null != mbVarInfo)
                {
                    // Arrays get a display name built by MappingUtility.GetArrayDataTypeName.
                    // Other types use the same text as VariableDataType.
                    if (mbVarInfo.IsArrayType)
                    {
                        varDataType = MappingUtility.GetArrayDataTypeName(mbVarInfo);
                    }
                    else
                    {
                        varDataType = mbVarInfo.ToString();
                    }
                }
                else
                {
                    Logger.DebugFormat("null reference of ModbusServerMapping.mbVarInfo:{0},{1}",
                        new object[]{VariableName, ModbusAddress});

                    varDataType = GetDefaultDataTypeString(varDataType);
                }

                return varDataType;
            }
        }

        private string GetDefaultDataTypeString(string varDataType)
        {
            // Only a null, empty or all-whitespace value is replaced; any other text is returned
            // as given.
            if (string.IsNullOrEmpty(varDataType) || (0 == varDataType.Trim().Length))
            {
                if (string.IsNullOrEmpty(variableName_))
                {
                    //No variable selected, then don't show any information.
                    varDataType = string.Empty;
                }
                else
                {
                    varDataType = DataAndMetadataRes.MBMappingUnknownDataTypeOrRange;
                }
            }

            return varDataType;
        }
        public string ParentName { get; private set; }

        public IMBVarTypeInfo MBVarInfo
        {
            get
            {
                return mbVarInfo;
            }
        }

        public int DataTypeSize
        {
            get
            {
                // Without type info this returns 0, which GetUsedMBAddr rejects as an invalid
                // size.
                if (null != mbVarInfo)
                {
                    return mbVarInfo.DataTypeSize;
                }
                else
                {
                    return 0;
                }
            }
        }
        #endregion

        /// <summary>
        /// mbVarInfo stays null here, so the type-based properties return their empty, zero or
        /// false fallbacks until UpdateMapping runs.
        /// </summary>
        public ModbusServerMapping()
        {
            modbusAddress = string.Empty;
            variableName_ = string.Empty;
            this.ParentName = string.Empty;
            mbVarInfo = null;
        }

        public ModbusServerMapping(string defDataType, string mbAddr, IAcfVariable acfVar) : this()
        {
            // Calls the private overload with VA 0 and makeDirty false, so this constructor does
            // not call SetModified.
            UpdateMapping(acfVar, defDataType, mbAddr, 0, false);
        }

        public ModbusServerMapping(string varName, string varParentName, string defDataType, 
            IMBVarTypeInfo acfVarInfo, string mbAddr, uint va)
        {
            // This constructor does not chain to the parameterless one. The private overload
            // assigns type info, name, parent, address and VA itself, and makeDirty false keeps
            // construction from calling SetModified.
            UpdateMapping(varName, varParentName, defDataType, acfVarInfo, mbAddr, va, false);
        }

        //Return the used modbus address
        public bool GetUsedMBAddr(out string usedAddress)
        {
            // Fails with a logged error when there is no positive data size or no positive span;
            // usedAddress stays empty in that case.
            usedAddress =  string.Empty;
            int dataTypeSize = (null != mbVarInfo) ? mbVarInfo.DataTypeSize : 0;
            if (dataTypeSize <= 0)
            {
                Logger.ErrorFormat("Invlid data size for : {0}", new object[]{this.ToString()});

                return false;
            }

            ModbusServerRegisterType regType = MappingUtility.GetRegisterTypeFromMBAddr(this.ModbusAddress);
            int addrSpan = MappingUtility.GetMBAddrSpan(regType, this);
            if (addrSpan <= 0)
            {
                Logger.ErrorFormat("Invlid modbus register type: {0}", new object[] { regType.ToString() });

                return false;
            }
            else if (addrSpan == 1)
            {
                // A one-address span reports the address alone.
                usedAddress = this.ModbusAddress;
            }
            else
            {
                // Otherwise the end is start + span - 1, padded to the start's length. "400010"
                // with span 4 gives "400010 - 400013", and "00005" with span 2 gives "00005 -
                // 00006".
                int increMBAddr = addrSpan - 1;
                uint modbusAddr = Utility.UInt32Parse(this.ModbusAddress);
                modbusAddr = modbusAddr + (uint)increMBAddr;

                string strFormat = "{0} - {1:d" + this.ModbusAddress.Length + "}";
                usedAddress = string.Format(strFormat, this.ModbusAddress, modbusAddr);
            }

            return true;
        }

        /// <summary>
        /// Check whether the modbus address is valid or not
        /// </summary>
        /// <param name="modbusAddress">The modbus address</param>
        /// <param name="errType">If it's invalid, the error type.</param>
        /// <returns>
        /// If it's invalid, return false and the error type. Otherwise, return true.
        /// </returns>
        public bool IsValidMBAddr(string modbusAddress, out InvalidMBAddr errType)
        {
            // This checks the address passed in, not this mapping's own. The span, however, comes
            // from this mapping's type info, so the range test fits the variable currently mapped.
            errType = InvalidMBAddr.NoErr;
            if (string.IsNullOrEmpty(modbusAddress))
            {
                errType = InvalidMBAddr.Empty;
                return false;
            }

            Int32 addressRef = 0;
            try
            {
                // The first character is skipped and the rest is parsed as the address number, so
                // "400100" yields 100. Overflow and format errors both report InvalidFormat.
                addressRef = Utility.Int32Parse(modbusAddress.Substring(1));
            }
            catch (OverflowException exp)
            {
                Logger.ErrorFormat(exp.Message);
                errType = InvalidMBAddr.InvalidFormat;
                return false;
            }
            catch (FormatException exp)
            {
                Logger.ErrorFormat(exp.Message);
                errType = InvalidMBAddr.InvalidFormat;
                return false;
            }

            ModbusServerRegisterType RegType = MappingUtility.GetRegisterTypeFromMBAddr(modbusAddress);
            bool isValidReg = IsValidRegType(RegType);
            if (!isValidReg)
            {
                errType = InvalidMBAddr.InvalidRegType;
                return false;
            }

            //Check whether the register address exceed the maximum address
            bool isValidAddr = true;
            // A span of -1 marks a register type that MappingUtility cannot size, and it is
            // reported as an invalid register type.
            int addrSpan = MappingUtility.GetMBAddrSpan(RegType, this);
            if (addrSpan == -1)
            {
                errType = InvalidMBAddr.InvalidRegType;
                return false;               
            }

            // The last address covered, addressRef + span - 1, must not pass the maximum for the
            // address's digit count. Addresses of any other length skip this check and return
            // true.
            if (modbusAddress.Length == PPICDConstants.MBMappingAddrLengthFiveDig)
            {
                //To overflow
                if ((addressRef + addrSpan - 1) > PPICDConstants.MBMappingMaxAddrFiveDig)
                {
                    isValidAddr = false;
                    errType = InvalidMBAddr.ExceedMaxAddr;
                }
            }
            else if (modbusAddress.Length == PPICDConstants.MBMappingAddrLengthSixDig)
            {
                //To overflow
                if ((addressRef + addrSpan - 1) > PPICDConstants.MBMappingMaxAddrSixDig)
                {
                    isValidAddr = false;
                    errType = InvalidMBAddr.ExceedMaxAddr;
                }
            }

            return isValidAddr;
        }

        private bool IsValidRegType(ModbusServerRegisterType type)
        {
            return MappingUtility.IsValidDataType(this, type);
        }

        public bool IsValidAcfVar()
        {
            bool bValid = false;

            IAcfVariable acfVar = Variable;
            if (acfVar == null || acfVar.Status == AcfElementStatus.Deleted)
            {
                return false;
            }

            // A whole variable must match VariableDataType exactly and case-sensitively. For a
            // name that MappingUtility treats as a sub-element, the variable must be an array
            // whose element type name matches, ignoring case.
            if (!MappingUtility.IsSubElement(VariableName))
            {
                if (acfVar.DataType.StandardDataType.ToString() == this.VariableDataType)
                {
                    bValid = true;
                }
            }
            else
            {
                if (acfVar.DataType.StandardDataType == AcfStandardDataType.Array)
                {
                    IIsa5ArrayType arrayType = (IIsa5ArrayType)acfVar.DataType;
                    if (arrayType != null)
                    {
                        if (string.Compare(arrayType.ElementDataType.StandardDataType.ToString(),
                            this.VariableDataType, StringComparison.InvariantCultureIgnoreCase) == 0)
                        {
                            bValid = true;
                        }
                    }
                }
            }

            return bValid;
        }

        public bool IsCoil()
        {
            return RegisterType == ModbusServerRegisterType.COILS;
        }

        public bool IsDiscreteInputs()
        {
            return RegisterType == ModbusServerRegisterType.DISCRETES_INPUTS;
        }

        /// <summary>
        /// This and the other type queries below return false when no type info is set.
        /// </summary>
        public bool IsSingleByteType()
        {
            bool bReturn = false;
            if (null != mbVarInfo)
            {
                bReturn = mbVarInfo.IsSingleByteType;
            }

            return bReturn;
        }

        public bool IsSingleByteArray()
        {
            bool bReturn = false;
            if (null != mbVarInfo)
            {
                bReturn = mbVarInfo.IsSingleByteArray;
            }

            return bReturn;
        }

        public bool IsArrayType()
        {
            bool bReturn = false;
            if (null != mbVarInfo)
            {
                bReturn = mbVarInfo.IsArrayType;
            }

            return bReturn;
        }

        public bool IsBoolArray()
        {
            bool bReturn = false;
            if (null != mbVarInfo)
            {
                bReturn = mbVarInfo.IsBoolArray;
            }

            return bReturn;
        }

        public bool IsBoolType()
        {
            bool bReturn = false;
            if (null != mbVarInfo)
            {
                bReturn = mbVarInfo.IsBoolType;
            }

            return bReturn;
        }

        private void UpdateMapping(IAcfVariable acfVar, string defDataType, string mbAddr, uint va, bool makeDirty)
        {
            // Address and VA are set and PropertyChanged is raised with a null name before the
            // variable part is applied, so handlers run while mbVarInfo still holds its previous
            // value.
            ModbusAddress = mbAddr;
            VA = va;
            OnMappingChanged();
            // A missing or deleted variable gets placeholder info with Undefined types and "0"
            // values. In that case the existing variable name and ParentName are left as they
            // were.
            if (null != acfVar && acfVar.Status != AcfElementStatus.Deleted)
            {
                mbVarInfo = new MBVariableInfo(defDataType, acfVar);
                // makeDirty chooses between the VariableName setter, which calls SetModified on a
                // change, and a direct field write, which does not.
                if (makeDirty)
                {
                    this.VariableName = MappingUtility.GetVariableName(acfVar);
                }
                else
                {
                    variableName_ = MappingUtility.GetVariableName(acfVar);
                }
                this.ParentName = MappingUtility.GetVariableParentName(acfVar);
            }
            else
            {
                //Null means the default offsets
                mbVarInfo = new MBVariableInfo(defDataType, AcfStandardDataType.Undefined.ToString(), 
                    AcfStandardDataType.Undefined.ToString(), "0", "0", null);
            }
        }

        /// <summary>
        /// Unlike the IAcfVariable overload, this one raises no PropertyChanged and writes
        /// modbusAddress directly rather than through ModbusAddress.
        /// </summary>
        private void UpdateMapping(string varName, string parentName, string defDataType,
            IMBVarTypeInfo acfVarInfo, string mbAddr, uint va, bool makeDirty)
        {
            mbVarInfo = acfVarInfo;
            if (makeDirty)
            {
                this.VariableName = varName;
            }
            else
            {
                variableName_ = varName;
            }
            this.ParentName = parentName;            
            this.modbusAddress = mbAddr;
            VA = va;
            // A null type info is replaced by a placeholder with Undefined types, so mbVarInfo is
            // set whenever this overload returns.
            if (null == mbVarInfo)
            {
                mbVarInfo = new MBVariableInfo(defDataType, AcfStandardDataType.Undefined, 
                    AcfStandardDataType.Undefined, 0, 0, null);
            }
        }

        /// <summary>
        /// The public overloads always pass makeDirty true, so a changed variable name calls
        /// SetModified.
        /// </summary>
        public void UpdateMapping(IAcfVariable acfVar, string defDataType, string mbAddr, uint va)
        {
            UpdateMapping(acfVar, defDataType, mbAddr, va, true);
        }

        public void UpdateMapping(string varName, string parentName, string defDataType,
            IMBVarTypeInfo acfVarInfo, string mbAddr, uint va)
        {
            UpdateMapping(varName, parentName, defDataType, acfVarInfo, mbAddr, va, true);
        }

        private void OnMappingChanged()
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(null));
        }

        /// <summary>
        /// Changes VA only; it raises no PropertyChanged and makes no SetModified call.
        /// </summary>
        public void UpdateVA(uint va)
        {
            VA = va;
        }

        /// <summary>
        /// Used in log messages; for example, a mapping of Speed under Main as Int at 400001 with
        /// VA 12 prints "Mapping item: Speed-Main-Int-400001-12".
        /// </summary>
        public override string ToString()
        {
            return string.Format("Mapping item: {0}-{1}-{2}-{3}-{4}",
                VariableName, ParentName, VariableDataType, ModbusAddress, VA);
        }
    }
}

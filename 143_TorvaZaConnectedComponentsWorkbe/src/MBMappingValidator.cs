/*
 * Checks a Modbus server mapping table against the controller project's global variables and then
 * resolves each mapped variable to an address through a symbol table. CompileConfiguration runs
 * the checks in a fixed order. It removes empty entries and checks variables, names, addresses and
 * supported types. It then sorts the table and checks overlap and range, entry count and data type
 * or size. Finally it resolves addresses with VAResolver and writes them back through UpdateVA.
 * Each Verify method collects its own messages, appends them to the caller's list when one is
 * given, and returns true only if it found none. Compile also writes the MbSrvConf.xml target
 * file, and both public entry points publish the outcome to the bridge manager.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using ZalveLia.Acf;
using ZalveLia.Acf.Control;
using ZalveLia.Acf.Control.Iec61131;
using ZalveLia.ZalveLia5.Control;
using TorvaZa.ConnectedComponentsWorkbench;
using TorvaZa.ConnectedComponentsWorkbench.CCWSingletons;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using SELDALOR.Logger;
using SELDALOR.Micro800.Globalization;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
    /// <summary>
    /// Works on the one mapping table given to the constructor: the checks read it, and compiling
    /// prunes, sorts and updates it in place.
    /// </summary>
    public class MBMappingValidator
    {
        private static CCWLogger logger;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static CCWLogger Logger
        {
            get
            {
                if (logger == null)
                {
                    logger = CCWLogger.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
                }
                return logger;
            }
        }
        /// <summary>
        /// A null table is accepted; every check then returns false and CompileConfiguration logs
        /// an error instead of throwing.
        /// </summary>
        public MBMappingValidator(IMBAddrMapTable mbMapTable)
        {
            this.mbMapTable = mbMapTable;
        }
        private IMBAddrMapTable mbMapTable { get; set; }
        /// <summary>
        /// Read from the bridge manager on every access, so it reflects the current project; the
        /// `as` cast yields null if the stored value is not an IAcfResource.
        /// </summary>
        private IAcfResource Resource
        {
            get
            {
                return CCWSingleton.Instance.GetCCWBridgeManager().GetValue(CCWBridgeManagerConstants.Resource)
                    as IAcfResource;
            }
        }
        /// <summary>
        /// Compile combines this same utility value with "MbSrvConf.xml" through Path.Combine, so
        /// there it is used as a folder.
        /// </summary>
        private string XmlFilePath
        {
            get { return MappingUtility.GetXmlFileFullPath(); }
        }
        private string ProjectFullPath
        {
            get { return MappingUtility.GetProjectFullPath(); }
        }

        public bool ValidateDataType(IModbusAddrMapItem mapping, ModbusServerRegisterType type)
        {
            return MappingUtility.IsValidDataType(mapping, type);
        }

        /// <summary>
        /// Only runs the per-entry size/type check when the symbol table exists; entries with an
        /// empty variable name are skipped, and a missing symbol table yields a single message and
        /// false.
        /// </summary>
        private bool VerifyDataType(List<string> errList)
        {
            if (mbMapTable == null)
            {
                return false;
            }
            var errorInfoList = new List<string>();
            if (MappingUtility.SymbolTableExist(this.XmlFilePath, this.Resource))
            {
                foreach (ModbusServerMapping mapping in this.mbMapTable.MappingTable)
                {
                    if (!string.IsNullOrEmpty(mapping.VariableName)
                        && !ValidateDataType(mapping, mapping.RegisterType))
                    {
                        errorInfoList.Add(
                            string.Format(DataAndMetadataRes.MBMappingInvalidDataTypeOrSizeMessage,
                                          mapping.VariableName, mapping.ModbusAddress));
                    }
                }
            }
            else
            {
                errorInfoList.Add(DataAndMetadataRes.MBMappingSymbolTableNotExistMessage);
            }

            // A null errList is allowed: messages are then dropped, but they still decide the
            // return value.
            if (errList != null && errorInfoList.Count > 0)
            {
                errList.AddRange(errorInfoList);
            }
            return (errorInfoList.Count == 0);
        }
        /// <summary>
        /// Walks entries of one register type at a time in table order, so it relies on
        /// SortMapEntries having run first. Example: A at PDU 0 with span 2 sets preEndAddr to 2; B
        /// at PDU 1 is below 2 and is reported, while B at PDU 2 would pass.
        /// </summary>
        private bool VerifyOverlapped(List<string> errList)
        {
            if (mbMapTable == null)
            {
                return false;
            }
            var errorInfoList = new List<string>();
            // Each register type has its own address space, so equal addresses under different
            // types are not treated as overlapping; preEndAddr restarts at 0 for each type.
            foreach (ModbusServerRegisterType type
                in Enum.GetValues(typeof(ModbusServerRegisterType)))
            {
                int preEndAddr = 0;
                foreach (ModbusServerMapping mapping in
                    this.mbMapTable.MappingTable.Where(g => g.RegisterType == type))
                {
                    // An empty address is reported, but the entry still goes through the overlap
                    // and range tests below.
                    if (mapping.ModbusAddress == string.Empty)
                    {
                        errorInfoList.Add(string.Format(DataAndMetadataRes.MBMappingEmptyAddressMessage,
                                                        mapping.VariableName));
                    }
                    var addrPointer = mapping.PDUAddress;
                    if (addrPointer < preEndAddr)
                    {
                        errorInfoList.Add(string.Format(DataAndMetadataRes.MBMappingInvalidAddressMessage, mapping.VariableName));
                    }
                    int mbAddrSpan = MappingUtility.GetMBAddrSpan(type, mapping);
                    bool flag = false;
                    // The upper limit is chosen by the length of the address text: five-digit
                    // addresses use one maximum and six-digit addresses another. Addresses of any
                    // other length get no range test.
                    if (mapping.ModbusAddress.Length == PPICDConstants.MBMappingAddrLengthFiveDig)
                    {
                        if (addrPointer + mbAddrSpan > PPICDConstants.MBMappingMaxAddrFiveDig)
                        {
                            flag = true;
                        }
                    }
                    else if (mapping.ModbusAddress.Length == PPICDConstants.MBMappingAddrLengthSixDig
                    && addrPointer + mbAddrSpan > PPICDConstants.MBMappingMaxAddrSixDig)
                    {
                        flag = true;
                    }
                    if (flag)
                    {
                        errorInfoList.Add(string.Format(DataAndMetadataRes.MBMappingAddressExceedRangMessage, mapping.VariableName));
                    }
                    // The end is recorded even when this entry was flagged, so the next entry is
                    // always compared against the end of the one just before it.
                    preEndAddr = addrPointer + mbAddrSpan;
                }
            }

            if (errList != null && errorInfoList.Count > 0)
            {
                errList.AddRange(errorInfoList);
            }
            return (errorInfoList.Count == 0);
        }

        /// <summary>
        /// The limit applies to the whole table across all register types; when it is exceeded, one
        /// message is added, and that message includes the maximum.
        /// </summary>
        public bool VerifyMappingCount(List<string> errList)
        {
            if (mbMapTable == null)
            {
                return false;
            }
            var count = mbMapTable.MappingTable.Count;
            if (count > PPICDConstants.MBMappingMaximumCount)
            {
                string errorInfo = string.Format(DataAndMetadataRes.MBMappingMaximumCountMessage, PPICDConstants.MBMappingMaximumCount);
                errList.Add(errorInfo);
                return false;
            }
            return true;
        }

        /// <summary>
        /// If the actually defined mapping item has a data type that is not supported by ccw. Then ccw popup an error message the first step to make sure the inputed 
        /// mapping item has data type that supported. 
        /// Next Step is to verify the data type of inputed item is matching that of global variable. Please refer to VerifyAcfVariables method.
        /// </summary>
        /// <returns>
        /// if all the data types in 'mapping table' is supported return true
        /// Otherwise return false
        /// </returns>
        private bool VerifyIsSupportedDataType(List<string> errList)
        {
            if (mbMapTable == null)
            {
                return false;
            }
            var errorInfoList = new List<string>();
            // errorFlag is set exactly when a message is added, so it agrees with the list count
            // used for the return value.
            bool errorFlag = false;
            foreach (ModbusServerMapping mappingItem in this.mbMapTable.MappingTable)
            {
                if (!MappingUtility.IsSupportedDataType(mappingItem.VariableDataType))
                {
                    errorFlag = true;
                    // The type name is shown upper-cased so the message reads the same whatever
                    // case the entry used.
                    errorInfoList.Add(string.Format(DataAndMetadataRes.MBMappingDataTypeMismatchMessage, mappingItem.VariableDataType.ToUpperInvariant()));
                    continue;
                }
            }
            if (errList != null && errorFlag)
            {
                errList.AddRange(errorInfoList);
            }
            return (errorInfoList.Count == 0);
        }
        /// <summary>
        /// A null or empty address adds one message per entry, naming that entry's variable.
        /// </summary>
        private bool VerifyEmptyMapAddress(List<string> errList)
        {
            if (mbMapTable == null)
            {
                return false;
            }
            var errorInfoList = new List<string>();
            foreach (ModbusServerMapping mappingItem in this.mbMapTable.MappingTable)
            {
                if (string.IsNullOrEmpty(mappingItem.ModbusAddress))
                {
                    errorInfoList.Add(string.Format(DataAndMetadataRes.MBMappingAddressEmptyMessage, mappingItem.VariableName));
                    continue;
                }
            }
            if (errList != null && errorInfoList.Count > 0)
            {
                errList.AddRange(errorInfoList);
            }
            return (errorInfoList.Count == 0);
        }

        /// <summary>
        /// The message cannot name the variable because it is empty, so every such entry adds the
        /// same generic text.
        /// </summary>
        private bool VerifyEmptyVariableNameMapping(List<string> errList)
        {
            if (mbMapTable == null)
            {
                return false;
            }
            var errorInfoList = new List<string>();
            foreach (ModbusServerMapping mappingItem in this.mbMapTable.MappingTable)
            {
                if (string.IsNullOrEmpty(mappingItem.VariableName))
                {
                    errorInfoList.Add(DataAndMetadataRes.MBMappingVariableNameEmptyMessage);
                    continue;
                }
            }
            if (errList != null && errorInfoList.Count > 0)
            {
                errList.AddRange(errorInfoList);
            }
            return (errorInfoList.Count == 0);
        }
        /// <summary>
        /// Looks up each entry's variable by name and parent. A variable that is missing or has
        /// status Default is reported as not existing. Otherwise the entry is checked either as a
        /// sub-element (an indexed name, as IsSubElement decides) or as a whole variable. All
        /// entries are checked, not just up to the first error.
        /// </summary>
        private bool VerifyAcfVariables(List<string> errList)
        {
            if (mbMapTable == null)
            {
                return false;
            }
            var errorInfoList = new List<string>();

            foreach (ModbusServerMapping mappingItem in this.mbMapTable.MappingTable)
            {
                bool isSubElementFlag = MappingUtility.IsSubElement(mappingItem.VariableName);
                string errorInfo = string.Empty;
                var acfVar = MappingUtility.GetIAcfVariable(mappingItem.VariableName, mappingItem.ParentName);
                if (acfVar == null || acfVar.Status == AcfElementStatus.Default)
                {
                    errorInfoList.Add(string.Format(DataAndMetadataRes.MBMappingVariableNotExistMessage, mappingItem.VariableName));
                }
                else
                {
                    if (isSubElementFlag)
                    {
                        if (!FindVariableForSubElement(mappingItem, acfVar, out errorInfo))
                        {
                            errorInfoList.Add(errorInfo);
                        }
                    }
                    else
                    {
                        if (!FindVariableForNonSubElement(mappingItem, acfVar, out errorInfo))
                        {
                            errorInfoList.Add(errorInfo);
                        }
                    }
                }
            }
            if (errList != null && errorInfoList.Count > 0)
            {
                errList.AddRange(errorInfoList);
            }
            return (errorInfoList.Count == 0);
        }
        /// <summary>
        /// Tests run in order, and the first failure's message is returned. A user-defined type is
        /// rejected, then the standard type must equal the table's ElemDataType, and an array is
        /// then checked dimension by dimension.
        /// </summary>
        private bool FindVariableForNonSubElement(ModbusServerMapping mappingItem, IAcfVariable acfVar, out string errorDes)
        {
            var ret = true;
            errorDes = string.Empty;
            if (MappingUtility.IsUserDefinedDataType(acfVar.DataType.Name))
            {
                ret = false;
                errorDes = DataAndMetadataRes.MBMappingSubElementDataTypeMessage;
            }
            else if (acfVar.DataType.StandardDataType != mappingItem.MBVarInfo.ElemDataType)
            {
                ret = false;
                errorDes = string.Format(DataAndMetadataRes.MBMappingVariableTypeNotMatchMessage, mappingItem.VariableName, acfVar.DataType.StandardDataType.ToString(), mappingItem.VariableDataType);
            }
            else if (acfVar.DataType.StandardDataType == AcfStandardDataType.ArrayType
                && !VerifyAcfArrayVariable(acfVar, mappingItem, out errorDes))
            {
                ret = false;
            }
            return ret;
        }
        /// <summary>
        /// Only an element of an array whose element type is supported is accepted. The element
        /// type is compared as the enum's name text against VariableDataType, ignoring case. Any
        /// other non-user-defined variable is reported as not existing.
        /// </summary>
        private bool FindVariableForSubElement(ModbusServerMapping mappingItem, IAcfVariable acfVar, out string errorDes)
        {
            var ret = true;
            errorDes = string.Empty;
            if (MappingUtility.IsUserDefinedDataType(acfVar.DataType.Name))
            {
                ret = false;
                errorDes = DataAndMetadataRes.MBMappingSubElementNotSupportMessage;
            }
            else if (acfVar.DataType.StandardDataType == AcfStandardDataType.ArrayType)
            {
                var arrType = (IIsa5ArrayType)acfVar.DataType;
                if (arrType == null
                    || !MappingUtility.IsSupportedDataType(mappingItem.VariableDataType)
                    || string.Compare(arrType.ElementDataType.StandardDataType.ToString(), mappingItem.VariableDataType, StringComparison.InvariantCultureIgnoreCase) != 0)
                {
                    ret = false;
                    errorDes = string.Format(DataAndMetadataRes.MBMappingVariableNotExistMessage, mappingItem.VariableName);
                }
            }
            else
            {
                ret = false;
                errorDes = string.Format(DataAndMetadataRes.MBMappingVariableNotExistMessage, mappingItem.VariableName);
            }
            return ret;
        }
        /// <summary>
        /// The size from GetDataTypeSize is passed on so it can be compared with the size stored in
        /// the mapping's MBVarInfo.
        /// </summary>
        private bool VerifyAcfArrayVariable(IAcfVariable acfVariable, ModbusServerMapping mappingItem, out string errDes)
        {
            errDes = string.Empty;
            if (acfVariable == null)
            {
                errDes = string.Format(DataAndMetadataRes.MBMappingVariableNotExistMessage, mappingItem.VariableName);
                return false;
            }
            var arrayDataType = (IIsa5ArrayType)acfVariable.DataType;
            var dataTypeSize = MappingUtility.GetDataTypeSize(acfVariable.DataType);

            var errorDes = string.Empty;
            if (!VerifyArrayVariableInfo(arrayDataType, mappingItem, dataTypeSize, out errorDes))
            {
                errDes = errorDes;
                return false;
            }
            return true;
        }
        /// <summary>
        /// Each test has its own message, and the first failure wins. The tests cover defined
        /// dimensions, element type, dimension count, total size and then the per-dimension bounds.
        /// </summary>
        private bool VerifyArrayVariableInfo(IIsa5ArrayType arrayType, ModbusServerMapping mappingItem, int dataTypeSize, out string errorDes)
        {
            errorDes = string.Empty;
            if (arrayType == null)
            {
                errorDes = string.Format(DataAndMetadataRes.MBMappingVariableNotExistMessage, mappingItem.VariableName);
                return false;
            }
            if (arrayType.StandardDataType == AcfStandardDataType.ArrayType
                && (arrayType.ArrayDimensions == null || arrayType.ArrayDimensions.Count() == 0))
            {
                errorDes = string.Format(DataAndMetadataRes.MBMappingArrayVariableDefinitionErrorMessage, mappingItem.VariableName);
                return false;
            }
            if (arrayType.ElementDataType.StandardDataType != mappingItem.MBVarInfo.SubElemDataType)
            {
                errorDes = string.Format(DataAndMetadataRes.MBMappingSubElementDataTypeMisMatchMessage, mappingItem.VariableName);
                return false;
            }
            if (arrayType.ArrayDimensions.Count() != mappingItem.MBVarInfo.ArrayDimension)
            {
                errorDes = string.Format(DataAndMetadataRes.MBMappingArrayDimensionMisMatchMessage, mappingItem.VariableName);
                return false;
            }
            if (dataTypeSize != mappingItem.MBVarInfo.DataTypeSize)
            {
                errorDes = string.Format(DataAndMetadataRes.MBMappingArraySizeMismatchMessage, mappingItem.VariableName);
                return false;
            }
            if (!VerifyArrayDimensionInfo(arrayType, mappingItem.MBVarInfo))
            {
                errorDes = string.Format(DataAndMetadataRes.MBMappingArrayDefinitionMisMatchMessage, mappingItem.VariableName);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Accepts at most three dimensions and requires each Lower and Upper to match at the same
        /// index. Example: a project array declared 1..10 passes against info Lower 1, Upper 10,
        /// and fails if the info says Lower 0.
        /// </summary>
        private bool VerifyArrayDimensionInfo(IIsa5ArrayType arrayType, IMBVarTypeInfo mbVarTypeInfo)
        {
            if (arrayType == null)
            {
                return false;
            }
            if (mbVarTypeInfo == null
                || mbVarTypeInfo.ArrayDimensionInfo == null
                || mbVarTypeInfo.ArrayDimensionInfo.Count() > 3)
            {
                return false;
            }
            for (int index = 0; index < mbVarTypeInfo.ArrayDimensionInfo.Count(); index++)
            {
                if (mbVarTypeInfo.ArrayDimensionInfo[index] == null)
                {
                    return false;
                }
                bool errorA = arrayType.ArrayDimensions[index].Lower != mbVarTypeInfo.ArrayDimensionInfo[index].Lower;
                bool errorB = arrayType.ArrayDimensions[index].Upper != mbVarTypeInfo.ArrayDimensionInfo[index].Upper;
                if (errorA || errorB)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns true only when every check passes and every named entry resolves to a nonzero
        /// address. An empty table returns true at once, with no messages and no resolution.
        /// </summary>
        private bool CompileConfiguration(out List<string> errList)
        {
            errList = new List<string>();
            if (mbMapTable == null)
            {
                Logger.Error("null reference of mbMapTable");
                return false;
            }

            // Becomes true only when the symbol table exists, and goes back to false as soon as
            // any entry fails to resolve.
            var bEnableSKipRunProgFuncCode = false;
            if (mbMapTable.MappingTable.Count == 0)
            {
                // mapping table is empty.
                return true;
            }
            // Pruning happens before the checks so that they and the later sort see only real
            // entries.
            mbMapTable.RemoveEmptyMap();
            // The checks short-circuit, so once one group fails the rest do not run and errList
            // holds only that group's messages.
            if (!VerifyAcfVariables(errList)
                || !VerifyEmptyVariableNameMapping(errList)
                || !VerifyEmptyMapAddress(errList)
                || !VerifyIsSupportedDataType(errList))
            {
                return false;
            }
            // Sorting must come before VerifyOverlapped, because that check compares each entry
            // only with the one just before it of the same register type.
            mbMapTable.SortMapEntries();
            if (!this.VerifyOverlapped(errList))
            {
                return false;
            }
            if (!this.VerifyMappingCount(errList))
            {
                return false;
            }
            if (!this.VerifyDataType(errList))
            {
                return false;
            }
            if (MappingUtility.SymbolTableExist(this.XmlFilePath, this.Resource))
            {
                bEnableSKipRunProgFuncCode = true;

                // The resolver is disposed when the loop ends, including when an exception leaves
                // it.
                using (var vaResolver = new VAResolver(this.ProjectFullPath, this.Resource))
                {
                    foreach (ModbusServerMapping mapping in this.mbMapTable.MappingTable)
                    {
                        if (mapping.VariableName == string.Empty)
                        {
                            continue;
                        }
                        var addr = 0u;
                        var fullVarName = GenerateVariableName(mapping);
                        // GetVA fills addr through ref; a false result or an address of zero both
                        // count as unresolved.
                        var gotIt = vaResolver.GetVA(fullVarName, ref addr);
                        if (!gotIt || addr == 0)
                        {
                            if (errList != null)
                            {
                                errList.Add(string.Format(
                                    DataAndMetadataRes.MBMappingAddressCanNotResolvedMessage,
                                    mapping.VariableName));
                            }
                            // The loop goes on after a failure so every unresolved entry is
                            // reported, but the overall result stays false.
                            bEnableSKipRunProgFuncCode = false;
                        }
                        else
                        {
                            // The resolved address is stored in the table, which Compile then
                            // passes to UpdateTargetFile.
                            this.mbMapTable.UpdateVA(mapping, addr);
                        }
                    }
                }
            }
            else
            {
                if (errList != null)
                {
                    errList.Add(DataAndMetadataRes.MBMappingSymbolTableNotExistMessage);
                }
            }
            return bEnableSKipRunProgFuncCode;
        }

        /// <summary>
        /// Builds the name given to the resolver: array-typed entries use the array form, and all
        /// others use the simple form.
        /// </summary>
        private string GenerateVariableName(ModbusServerMapping mapping)
        {
            if (mapping == null)
            {
                Logger.Error("Mapping table is null");
                return string.Empty;
            }
            // If the data type of the variable is array type
            if (mapping.IsArrayType())
            {
                return GenerateArrayVaraibleName(mapping.VariableName, mapping.ParentName);
            }
            else
            {
                return GenerateSimpleVariableName(mapping.VariableName);
            }
        }

        /// <summary>
        /// Moves the first bracketed index to the end of the name. Example: "a[1].b" gives indexA 1
        /// and indexB 3, so partA is "[1]", partB is "a.b", and the result is "a.b[1]". Only the
        /// first bracket pair is moved; names without an index are returned unchanged.
        /// </summary>
        private string GenerateSimpleVariableName(string variableName)
        {
            if (string.IsNullOrEmpty(variableName))
            {
                return string.Empty;
            }
            string tempVarName = variableName;

            if (MappingUtility.IsSubElement(variableName))
            {
                int indexA = variableName.IndexOf("[");
                int indexB = variableName.IndexOf("]");
                string partA = variableName.Substring(indexA, indexB - indexA + 1);// [1]
                string partB = variableName.Remove(indexA, indexB - indexA + 1); //plc_prog.DintArray

                tempVarName = partB + partA;
            }
            return tempVarName;
        }

        /// <summary>
        /// For an array variable, appends the name of the first field in the array type's field
        /// collection to the variable name. Non-array variables give an empty string.
        /// </summary>
        private string GenerateArrayVaraibleName(string variableName, string parentName)
        {
            if (string.IsNullOrEmpty(variableName))
            {
                return string.Empty;
            }
            var dataType = MappingUtility.GetIAcfVariable(variableName, parentName);
            var tempVarName = string.Empty;

            if (dataType.DataType.StandardDataType == AcfStandardDataType.ArrayType)
            {
                var fields = (dataType.DataType as IAcfFieldCollectionProvider).Fields;
                var fieldFirst = fields.First();
                tempVarName = variableName + fieldFirst.Name;
            }

            return tempVarName;
        }
        /// <summary>
        /// Publishes a status without writing any file. The status is true only if compiling
        /// succeeds and the target file is up to date; IsTargetFileUpToDate is called only after a
        /// successful compile.
        /// </summary>
        public void UpdateCompileStatus()
        {
            var errList = new List<string>();
            var isCompileSuccess = CompileConfiguration(out errList);
            var isFileUpToDate = isCompileSuccess && MappingUtility.IsTargetFileUpToDate();
            MappingUtility.SetBridgeManagerCompileStatus(isCompileSuccess && isFileUpToDate);
        }

        /// <summary>
        /// errList is replaced by the list CompileConfiguration creates. The target file is written
        /// even when compiling fails, with the result passed along, and the bridge manager receives
        /// that same result.
        /// </summary>
        public bool Compile(out List<string> errList)
        {
            errList = new List<string>();
            var compileResult = CompileConfiguration(out errList);

            // The path is treated as a folder, and the fixed file name is appended to it.
            var mbServerConfFilePath = MappingUtility.GetXmlFileFullPath();
            if (!string.IsNullOrEmpty(mbServerConfFilePath))
            {
                // Generate Target file for Modbus Server --- CCW-2163
                MappingUtility.UpdateTargetFile(mbMapTable, Path.Combine(mbServerConfFilePath, "MbSrvConf.xml"), compileResult);
            }
            else {
                Logger.ErrorFormat("Failed to update MB target file: can't get map file path");
            }

            MappingUtility.SetBridgeManagerCompileStatus(compileResult);
            return compileResult;
        }
    }
}

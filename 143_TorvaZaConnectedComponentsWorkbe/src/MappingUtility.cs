using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
    using ZalveLia.Acf;
    using ZalveLia.Acf.Control;
    using ZalveLia.Acf.Control.Aam;
    using ZalveLia.Acf.Control.Imperative;
    using ZalveLia.ZalveLia5.Control;

    using SELDALOR.Micro800.Globalization;
    using SELDALOR.Logger;

    using Microsoft.VisualStudio.Shell;

    using ConnectedComponentsWorkbench.Micro800Controller;

    using CCWSingletons = ConnectedComponentsWorkbench.CCWSingletons;
    using CCWUtility = ConnectedComponentsWorkbench.Utilities.Utility;
    using InfoModelBase = ConnectedComponentsWorkbench.InfoModelBase;
    using Micro800DeviceDetailsMetadata = ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
    using TorvaZa.ConnectedComponentsWorkbench.CCWSingletons;

    public class MappingUtility
    {
        #region Constant
        public const int mbArrayMaximumDimension = 3;
        private const string BAKExt = ".BAK";
        #endregion

        #region MemberVariables
        private static CCWLogger logger = null;
        public static bool SkipSaveToFileDuringExport { get; set; }
        #endregion

        #region Property Accessors
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static CCWLogger Logger
        {
            get
            {
                if (null == logger)
                {
                    logger = CCWLogger.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
                }
                return logger;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Get Project Full Path
        /// </summary>
        /// <returns></returns>
        public static string GetProjectFullPath()
        {
            string projFolder = string.Empty;
            projFolder = TorvaZa.ConnectedComponentsWorkbench.CCWSingletons.CCWSingleton.Instance.GetCCWBridgeManager().GetValue(InfoModelBase.CCWBridgeManagerConstants.ProjectFolder) as string;
            return projFolder;
        }

        /// <summary>
        /// Get all internal variables
        /// </summary>
        /// <param name="resource">ACF resource</param>
        /// <returns></returns>
        public static IEnumerable<IAcfVariable> GetAllInternalVariables(IAcfResource resource)
        {
            if (null == resource)
            {
                // A null resource raises an exception here, while most other lookups in this class
                // return empty or null.
                throw new NullReferenceException("object not set");
            }

            List<IAcfVariable> internalVariables = new List<IAcfVariable>();
            IAcfVariableCollectionProvider resourceVariablesProvider = resource as IAcfVariableCollectionProvider;
            IAcfPouCollectionProvider resourcePousProvider = resource as IAcfPouCollectionProvider;

            // resource global variable
            IEnumerable<IAcfVariable> resourceGlobalVariables = resourceVariablesProvider.Variables.Where(g => g.Kind == AcfVariableKind.AcfVariableKindInternal);
            internalVariables.AddRange(resourceGlobalVariables);

            // local variables
            foreach (IAcfPou pou in resourcePousProvider.Pous)
            {
                // Only program POUs are searched, so internal variables of functions and function
                // blocks are left out.
                if (pou is ZalveLia.Acf.Control.Iec61131.IAcfProgram)
                {
                    IAcfVariableCollectionProvider pouVariablesProvider = pou;
                    IEnumerable<IAcfVariable> pouInternalVariables = pouVariablesProvider.Variables.Where(g => g.Kind == AcfVariableKind.AcfVariableKindInternal);
                    internalVariables.AddRange(pouInternalVariables);
                }
            }

            return internalVariables;
        }

        /// <summary>
        /// Whether the xml file exist
        /// </summary>
        /// <param name="xmlFileFullPath">The xml file full path</param>
        /// <returns>true: file exist; false: file not exist</returns>
        public static bool XMLFileExist(string xmlFileFullPath)
        {
            if (!string.IsNullOrEmpty(xmlFileFullPath) && File.Exists(xmlFileFullPath))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Get the xml file full path
        /// </summary>
        /// <returns>Xml file full path</returns>
        public static string GetXmlFileFullPath()
        {
            string mbFileFullPath = string.Empty;
            string mbMapFilePath = CCWBridgeManager.Instance.GetValue(InfoModelBase.CCWBridgeManagerConstants.MapfilePath) as string;
            if (!string.IsNullOrEmpty(mbMapFilePath))
            {
                mbFileFullPath = mbMapFilePath;
            }
            else
            {
                Logger.Error("Failed to get MB map file path");
            }

            return mbFileFullPath;
        }

        /// <summary>
        /// Get Array name with dimension information
        /// </summary>
        /// <param name="mbVarInfo">MBVarInfo</param>
        /// <returns></returns>
        public static string GetArrayDataTypeName(IMBVarTypeInfo mbVarInfo)
        {
            if (null == mbVarInfo)
            {
                return string.Empty;
            }

            string typeName = string.Empty;
            if (mbVarInfo.IsArrayType)
            {
                string subElemType = mbVarInfo.SubElemDataType.ToString();
                int dimensionNum = 0;
                if (null != mbVarInfo.ArrayDimensionInfo)
                {
                    dimensionNum = mbVarInfo.ArrayDimensionInfo.Count();
                }
                typeName = subElemType + "[";
                for (int index = 0; index < dimensionNum; index++)
                {
                    string dimension = string.Empty;
                    if (null != mbVarInfo.ArrayDimensionInfo[index])
                    {
                        dimension = mbVarInfo.ArrayDimensionInfo[index].Lower + ".." + mbVarInfo.ArrayDimensionInfo[index].Upper;
                    }
                    if (index != dimensionNum - 1)
                    {
                        dimension += ","; //  more dimensions are presented, additional ',' to separate them
                    }
                    typeName += dimension;
                }
                typeName += "]";
            }
            else
            {
                typeName = mbVarInfo.ToString();
            }

            return typeName;
        }

        /// <summary>
        /// Get variable info with given variable name,such as global variable and local variable
        /// Such as variable name:testPAC@program1
        /// </summary>
        /// <param name="variable">variable name contains variable name and parent name</param>
        /// <param name="parent">The parent scope of the spcified variable</param>
        /// <returns></returns>
        public static IAcfVariable GetIAcfVariable(string variable, string parent)
        {
            IAcfResource resource = CCWSingleton.Instance.GetCCWBridgeManager().GetValue(InfoModelBase.CCWBridgeManagerConstants.Resource) as IAcfResource;
            if (null == resource || string.IsNullOrEmpty(variable))
            {
                Logger.Error("Failed to get IAcfVariable!");
                return null;
            }
            // case 1: variableName@programName 
            
            if (variable.Contains('@'))
            {
                if (string.IsNullOrEmpty(parent))
                {
                    parent = variable.Substring(variable.IndexOf('@') + 1);
                }
                variable = variable.Remove(variable.IndexOf('@'));
            }

            // case 2: global variable in configuration
            if (!(String.Equals(parent, resource.Name, StringComparison.OrdinalIgnoreCase)))
            {
                return GetLocalAcfVariable(resource, variable, parent);
            }
            
            return GetGlobalAcfVariable(resource, variable);
        }

        /// <summary>
        /// Get the global variable
        /// </summary>
        /// <param name="acfResource">AcfResource</param>
        /// <param name="variable">variable name</param>
        /// <returns></returns>
        private static IAcfVariable GetGlobalAcfVariable(IAcfResource acfResource, string variable)
        {
            IAcfVariable assignedVariable = null;
            bool subElement = IsSubElement(variable);
            IEnumerable<IAcfVariable> variables = acfResource.GetCollectionsItems<IAcfVariable>();
            if (variables.Count() > 0)
            {
                if (!subElement)
                {
                    var allGlobalVariables = variables.Where(g => string.Equals(g.Name, variable, StringComparison.OrdinalIgnoreCase));
                    if (allGlobalVariables.Count() > 0)
                    {
                        assignedVariable = allGlobalVariables.First();
                    }
                }
                else
                {
                    // For an element such as "arr[3]", the array "arr" is found first; the element
                    // name is matched by appending each field name, so field names must include
                    // the brackets.
                    string parentArray = MappingUtility.GetArrayParentName(variable);
                    var allGlobalVariables = variables.Where(g => string.Equals(g.Name, parentArray, StringComparison.OrdinalIgnoreCase));
                    if (allGlobalVariables.Count() > 0)
                    {
                        // find any array variable
                        IAcfVariable arrayVariable = allGlobalVariables.First();
                        foreach (IAcfField field in (arrayVariable.DataType as IAcfFieldCollectionProvider).Fields)
                        {
                            string subVariableName = parentArray + field.Name;
                            if (string.Equals(subVariableName, variable, StringComparison.OrdinalIgnoreCase))
                            {
                                // The array variable itself is returned, not the element field.
                                return arrayVariable;
                            }
                        }
                    }
                }
            }
            
            return assignedVariable;
        }

        /// <summary>
        /// Get the local variable
        /// </summary>
        /// <param name="acfResource">AcfResource</param>
        /// <param name="variable">variable name</param>
        /// <param name="parentName">The name of the parent</param>
        /// <returns></returns>
        private static IAcfVariable GetLocalAcfVariable(IAcfResource acfResource, string variable, string parentName)
        {
            IAcfVariable assignedVariable = null;
            bool subElement = IsSubElement(variable);
            IEnumerable<IAcfPou> pous = acfResource.GetCollectionsItems<IAcfPou>();
            var allLocalPous = pous.Where(g => string.Equals(g.Name, parentName, StringComparison.OrdinalIgnoreCase));
            if (allLocalPous.Count() > 0)
            {
                if (!subElement)
                {
                    IAcfPou pouResource = allLocalPous.First();
                    IEnumerable<IAcfVariable> localVariables = pouResource.GetCollectionsItems<IAcfVariable>();
                    var assignedVariables = localVariables.Where(g => string.Equals(g.Name, variable, StringComparison.OrdinalIgnoreCase));
                    if (assignedVariables.Count() > 0)
                    {
                        assignedVariable = assignedVariables.First();
                    }
                }
                else
                {
                    string parentArray = MappingUtility.GetArrayParentName(variable);
                    IAcfPou pouResource = allLocalPous.First();
                    IEnumerable<IAcfVariable> localVariables = pouResource.GetCollectionsItems<IAcfVariable>();
                    var arrayVariables = localVariables.Where(g => string.Equals(g.Name, parentArray, StringComparison.OrdinalIgnoreCase));
                    if (arrayVariables.Count() > 0)
                    {
                        // find any array variable
                        IAcfVariable arrayVariable = arrayVariables.First();
                        foreach (IAcfField field in (arrayVariable.DataType as IAcfFieldCollectionProvider).Fields)
                        {
                            string subVariableName = parentArray + field.Name;
                            if (string.Equals(subVariableName, variable, StringComparison.OrdinalIgnoreCase))
                            {
                                return arrayVariable;
                            }
                        }
                    }
                }
                    
            }
            return assignedVariable;
        }

        /// <summary>
        /// Get the parent name of an array
        /// </summary>
        /// <param name="variable">variable name</param>
        /// <returns></returns>
        public static string GetArrayParentName(string variable)
        {
            string parent = string.Empty;
            // Only a "[" followed somewhere by "]" counts; text before the first "[" is the
            // parent, so "a[1][2]" gives "a".
            if (variable.Contains('[') && variable.Contains(']'))
            {
                parent = variable.Substring(0, variable.IndexOf('['));
            }

            return parent;
        }

        /// <summary>
        /// Is sub element
        /// </summary>
        /// <param name="variable">variable name</param>
        /// <returns></returns>
        public static bool IsSubElement(string variable)
        {
            // E.g., test[0]
            if (variable.Contains('[') && variable.Contains(']'))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Get sub element type if the specified variable is an array
        /// </summary>
        /// <param name="acfVariable">AcfVariable</param>
        /// <returns></returns>
        public static IAcfDataType GetSubElementTypeForArray(IAcfVariable acfVariable)
        {
            IAcfDataType acfDataType = null;
            if (acfVariable.DataType.StandardDataType == AcfStandardDataType.AcfStandardDataTypeArray)
            {
                // This is a direct cast, so it throws instead of yielding null when the type is
                // not IIsa5ArrayType; the null check below only guards a null cast result.
                IIsa5ArrayType arrayType = (IIsa5ArrayType)acfVariable.DataType;
                if (null != arrayType)
                {
                    acfDataType = arrayType.ElementDataType; // will return array or basic data type name
                }
            }
            return acfDataType;
        }

        /// <summary>
        /// Load the contents of the xml file and returns an xml document containing it
        /// </summary>
        /// <param name="fileName">The path of the file to be loaded</param>
        /// <returns>XML document containing file contents</returns>
        public static XmlDocument LoadXmlFile(string fileName)
        {
            if (!File.Exists(fileName))
            {
                return null;
            }
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                // A null XmlResolver keeps external entities and DTDs from being fetched while the
                // file loads.
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(fileName);
                return xmlDoc;
            }
            catch (Exception ex)
            {
                Logger.ErrorFormat("Failed to load XML file {0}:\r\n{1}", fileName, ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Get DataType Size
        /// </summary>
        /// <param name="mbVarInfo">MBVarInfo</param>
        /// <returns>Return -1 when the value is invalid</returns>
        public static int GetDataTypeSize(IMBVarTypeInfo mbVarInfo)
        {
            int size = 0;
            if (null != mbVarInfo)
            {
                size = mbVarInfo.DataTypeSize;
            }
            return size;
        }

        /// <summary>
        /// Get Mapping DataType Size
        /// </summary>
        /// <param name="mapping">IModbusAddrMapItem</param>
        /// <returns></returns>
        public static int GetDataTypeSize(IModbusAddrMapItem mapping)
        {
            int size = 0;
            if (null != mapping)
            {
                size = GetDataTypeSize(mapping.MBVarInfo);
            }
            return size;
        }

        /// <summary>
        /// Get variable DataType Size
        /// </summary>
        /// <param name="dataType">DataType</param>
        /// <returns></returns>
        public static int GetDataTypeSize(IAcfDataType dataType)
        {
            switch (dataType.StandardDataType)
            {
                case AcfStandardDataType.AcfStandardDataTypeUserDefined:
                    // User-defined types report their own memory length; no Modbus size rule is
                    // applied to them.
                    return dataType.MemoryLength;
                case AcfStandardDataType.AcfStandardDataTypeArray:
                    IIsa5ArrayType arrayType = dataType as IIsa5ArrayType;
                    if (null != arrayType && arrayType.Fields != null)
                    {
                        // Array size is the element size times the number of fields; fields are
                        // flattened across all dimensions, e.g. INT[1..2,1..3] gives 2 × 6 = 12
                        // bytes.
                        return GetDataTypeSize(arrayType.ElementDataType) * arrayType.Fields.Count();
                    }
                    return -1;
                default:
                    return GetBasicDataTypeSize(dataType.StandardDataType);
            }
        }

        /// <summary>
        /// Get Size for Basic DataType
        /// </summary>
        /// <param name="dataType"></param>
        /// <returns></returns>
        public static int GetBasicDataTypeSize(AcfStandardDataType dataType)
        {
            switch (dataType)
            {
                case AcfStandardDataType.AcfStandardDataTypeBool:
                case AcfStandardDataType.AcfStandardDataTypeSint:
                case AcfStandardDataType.AcfStandardDataTypeUsint:
                case AcfStandardDataType.AcfStandardDataTypeByte:
                    return 1;
                case AcfStandardDataType.AcfStandardDataTypeInt:
                case AcfStandardDataType.AcfStandardDataTypeUint:
                case AcfStandardDataType.AcfStandardDataTypeWord:
                    return 2;
                case AcfStandardDataType.AcfStandardDataTypeDint:
                case AcfStandardDataType.AcfStandardDataTypeReal:
                case AcfStandardDataType.AcfStandardDataTypeUdint:
                case AcfStandardDataType.AcfStandardDataTypeDword:
                    return 4;
                case AcfStandardDataType.AcfStandardDataTypeLint:
                case AcfStandardDataType.AcfStandardDataTypeLreal:
                case AcfStandardDataType.AcfStandardDataTypeUlint:
                case AcfStandardDataType.AcfStandardDataTypeLword:
                    return 8;
                default:
                    // -1 marks a type with no Modbus size; callers test for greater than zero to
                    // decide whether a type is supported.
                    return -1;
            }
        }

        /// <summary>
        /// Whether a variable is supported
        /// </summary>
        /// <param name="variable">AcfVariableAccess</param>
        /// <param name="errorDes">Error description</param>
        /// <returns>true: This data type is supported; false: This data type is not supported</returns>
        public static bool IsSupportedDataType(IAcfVariableAccess variable, out string errorDes)
        {
            errorDes = string.Empty;
            if (null == variable)
            {
                return false;
            }

            bool isSupportedType = false;
            if (variable.DataType.StandardDataType == AcfStandardDataType.AcfStandardDataTypeArray)
            {
                isSupportedType = IsSupportedArrayType(variable, out errorDes);
            }
            else
            {
                isSupportedType = IsSupportedDataType(variable.DataType.StandardDataType);
                if (!isSupportedType)
                {
                    errorDes = string.Format(DataAndMetadataRes.MBMappingDataTypeUnsupportedMessage, variable.DataType.StandardDataType.ToString().ToUpperInvariant());
                }
            }
            return isSupportedType;
        }

        /// <summary>
        /// Whether the input array is support by CCW Modbus functionality
        /// </summary>
        /// <param name="iAcfVariableAccess">AcfVariableAccess</param>
        /// <param name="errorDes">Error description</param>
        /// <returns>true: the array known by CCW; false:the array is not supported now</returns>
        public static bool IsSupportedArrayType(IAcfVariableAccess iAcfVariableAccess, out string errorDes)
        {
            errorDes = string.Empty;
            string dataTypeName = iAcfVariableAccess.Variable.DataType.Name;
            // The array's type name is checked first: a name that does not parse to a supported
            // standard type is rejected before the dimension and element checks.
            if (IsUserDefinedDataType(dataTypeName))
            {
                errorDes = string.Format(DataAndMetadataRes.MBMappingSubElementDataTypeMessage, iAcfVariableAccess.Variable.ToString());
                return false;
            }

            if (iAcfVariableAccess.Variable.DataType.StandardDataType == AcfStandardDataType.AcfStandardDataTypeArray)
            {
                // check the number of the array dimensions
                if (!IsArrayDimensionSupported(iAcfVariableAccess.Variable))
                {
                    errorDes = DataAndMetadataRes.MBMappingSupportedArrayDimensionTypeMessage;
                    return false;
                }
                else if (!IsArraySubElementSupported(iAcfVariableAccess.Variable.DataType))
                {
                    errorDes = string.Format(DataAndMetadataRes.MBMappingSubElementDataTypeMessage, iAcfVariableAccess.Variable.ToString());
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Whether the dataType is user defined dataType
        /// </summary>
        /// <param name="dataTypeName">DataType name</param>
        /// <returns></returns>
        public static bool IsUserDefinedDataType(string dataTypeName)
        {
            if (string.IsNullOrEmpty(dataTypeName))
            {
                return false;
            }
            return (!IsSupportedDataType(dataTypeName));
        }

        /// <summary>
        /// Whether the dimensions of the array is supported
        /// </summary>
        /// <param name="iAcfVariable">IAcfVariable</param>
        /// <returns></returns>
        public static bool IsArrayDimensionSupported(IAcfVariable iAcfVariable)
        {
            IAcfArrayDimensionCollectonProvider arrayProvider = iAcfVariable.DataType as IAcfArrayDimensionCollectonProvider;
            if (arrayProvider != null)
            {
                IAcfCollection<IAcfArrayDimension> arrayDimensions = arrayProvider.ArrayDimensions;
                
                // Supported Array Dimenstion have currently 3 values
                if ((arrayDimensions != null) && (arrayDimensions.Count <= MappingUtility.mbArrayMaximumDimension))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Whether the element type is supported for the array
        /// </summary>
        /// <param name="dataType">IAcfDataType</param>
        /// <returns></returns>
        public static bool IsArraySubElementSupported(IAcfDataType dataType)
        {
            if (dataType.StandardDataType == AcfStandardDataType.AcfStandardDataTypeArray)
            {
                IIsa5ArrayType iIsa5ArrayType = (IIsa5ArrayType)dataType;
                if (iIsa5ArrayType != null)
                {
                    int dataTypeSize = GetBasicDataTypeSize(iIsa5ArrayType.ElementDataType.StandardDataType);
                    if (dataTypeSize > 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Whether variable is member of array type 
        /// </summary>
        /// <param name="variable">Variable</param>
        /// <returns>True if variable belongs to an array of type , else false</returns>
        public static bool IsParentArrayDataType(IAcfVariable variable)
        {
            IAcfVariable parent = variable.Parent as IAcfVariable;
            if (null != parent && parent.DataType.StandardDataType == AcfStandardDataType.AcfStandardDataTypeArray)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Whether the data type is supported by CCW modbus
        /// </summary>
        /// <param name="dataType">DataType</param>
        /// <returns></returns>
        public static bool IsSupportedDataType(AcfStandardDataType dataType)
        {
            if (dataType == AcfStandardDataType.AcfStandardDataTypeArray)
            {
                return true;
            }

            if(GetBasicDataTypeSize(dataType) > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Whether the dataType is supported
        /// </summary>
        /// <param name="dataType">Data type string</param>
        /// <returns></returns>
        public static bool IsSupportedDataType(string dataType)
        {
            bool isSupported = false;
            // On a parse failure this returns the enum's default value; the null check comes after
            // the parse, so a null name is logged and rejected here.
            AcfStandardDataType stdDataType = GetAcfStandardDataType(dataType);
            if (null != dataType)
            {
                isSupported = IsSupportedDataType(stdDataType);
            }
            return isSupported;
        }

        /// <summary>
        /// Is the data type of the sub element is supported by CCW modbus
        /// </summary>
        /// <param name="dataVariable">IAcfVariable</param>
        /// <param name="errorDes">Error description</param>
        /// <returns></returns>
        public static bool IsSupportedSubElement(IAcfVariable dataVariable, out string errorDes)
        {
            errorDes = string.Empty;
            if (null == dataVariable || dataVariable.Status == AcfElementStatus.AcfElementStatusDeleted)
            {
                errorDes = DataAndMetadataRes.MBMappingVariableNotSupportedMesssge;
                return false;
            }

            // Handling arrays
            IAcfVariable parent = dataVariable.Parent as IAcfVariable;
            if (null != parent)
            {
                // for non-basic data types
                if (IsUserDefinedDataType(parent.DataType.Name))
                {
                    errorDes = DataAndMetadataRes.MBMappingSubElementNotSupportMessage;
                    return false;
                }

                // if parent is not array type
                if (parent.DataType.StandardDataType != AcfStandardDataType.AcfStandardDataTypeArray)
                {
                    errorDes = string.Format(DataAndMetadataRes.MBMappingNotArraySubElementMessage, parent.DataType.StandardDataType.ToString().ToUpperInvariant());
                    return false;
                }

                // chect array dimension of parent
                if (!IsArrayDimensionSupported(parent))
                {
                    // E.g., 2 dimensions of int -> valid, 4 dimensions of int -> invalid
                    errorDes = string.Format(DataAndMetadataRes.MBMappingArrayDimensionLargeSubElementMessage, parent.Name);
                    return false;
                }

                // Elements of an array nested inside another variable, such as an array member of
                // a structure, are rejected; only top-level arrays are allowed.
                if (parent.Parent is IAcfVariable)
                {
                    errorDes = DataAndMetadataRes.MBMappingSubElementNotSupportMessage;
                    return false;
                }

                if (MappingUtility.GetBasicDataTypeSize(dataVariable.DataType.StandardDataType) <= 0)
                { 
                    errorDes = DataAndMetadataRes.MBMappingSubElementNotSupportMessage;
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Whether the current variable is a sub element of another Acf variable handling the array case
        /// </summary>
        /// <param name="dataVariable">Acf variable</param>
        /// <returns></returns>
        public static bool IsSubElement(IAcfVariable dataVariable)
        {
            bool isSubElement = false;
            if (null != dataVariable && dataVariable.Status != AcfElementStatus.AcfElementStatusDeleted && dataVariable.Parent is IAcfVariable)
            {
                isSubElement = true;
            }
            return isSubElement;
        }

        /// <summary>
        /// Get modbus data type attribute for Xml configuration record
        /// </summary>
        /// <param name="RegisterType">Register type</param>
        /// <returns></returns>
        public static ModbusDataTypeEnum GetModbusDataTypeAttribute(ModbusServerRegisterType RegisterType)
        {
            switch (RegisterType)
            {
                case ModbusServerRegisterType.COILS:
                    return ModbusDataTypeEnum.COILS;

                case ModbusServerRegisterType.DISCRETES_INPUTS:
                    return ModbusDataTypeEnum.DISCRETES_INPUTS;

                case ModbusServerRegisterType.HOLDING_REGISTERS:
                    return ModbusDataTypeEnum.HOLDING_REGISTERS;

                case ModbusServerRegisterType.INPUT_REGISTERS:
                    return ModbusDataTypeEnum.INPUT_REGISTERS;

                default:
                    return ModbusDataTypeEnum.NOT_DEFINED;
            }
        }

        /// <summary>
        /// Test whether the symbol table file is existing
        /// </summary>
        /// <param name="mapFilePath">Map file path which is get from the project</param>
        /// <param name="resource"></param>
        /// <returns></returns>
        public static bool SymbolTableExist(string mapFilePath, IAcfResource resource)
        {
            bool fileExist = false;
            string symbolTableFullPath = GetSymbolTableFullPath(mapFilePath, resource);
            if (symbolTableFullPath == string.Empty)
            {
                fileExist = false;
            }
            else if (File.Exists(symbolTableFullPath))
            {
                fileExist = true;
            }
            else
            {
                fileExist = false;
            }

            return fileExist;
        }

        /// <summary>
        /// Get the sysmbol table file full path
        /// </summary>
        /// <param name="mapFilePath">Map file path which is get from the bridgemanager</param>
        /// <param name="resource">IAcfResource</param>
        /// <returns></returns>
        private static string GetSymbolTableFullPath(string mapFilePath, IAcfResource resource)
        {
            string symbolTablePath = string.Empty;
            if ((mapFilePath != string.Empty) && (resource != null))
            {
                // Get Configuration Name
                string configurationName = null;
                IEnumerable<ZalveLia.Acf.Control.Iec61131.IAcfConfiguration> configurations = resource.GetThreadElements<ZalveLia.Acf.Control.Iec61131.IAcfConfiguration>();
                // First() throws if the resource has no configuration.
                ZalveLia.Acf.Control.Iec61131.IAcfConfiguration iaf = configurations.First();
                configurationName = iaf.Name;

                // Micro800 XTC file is in ->Build Directory -> Configuration Name -> Resource Name
                string resourceFolder = Path.Combine(mapFilePath, configurationName);
                resourceFolder = Path.Combine(resourceFolder, resource.Name);

                // E.g., Micro820_SymbolsDebug.xtc
                symbolTablePath = Path.Combine(resourceFolder, (resource.Name + "_SymbolsDebug.xtc"));
            }
            return symbolTablePath;
        }

        /// <summary>
        /// Whether the variable is one bool array
        /// </summary>
        /// <param name="dataType">Array data type</param>
        /// <returns></returns>
        public static bool IsBoolArray(IAcfDataType dataType)
        {
            if (dataType.StandardDataType == AcfStandardDataType.AcfStandardDataTypeArray)
            {
                IIsa5ArrayType arrayType = dataType as IIsa5ArrayType;
                if (null != arrayType && arrayType.Fields != null && arrayType.ElementDataType.StandardDataType == AcfStandardDataType.AcfStandardDataTypeBool)
                {
                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Get the copy type when converting the data type size from PAC to modbus server
        /// </summary>
        /// <param name="dataType">Array data type</param>
        /// <returns></returns>
        private static ModbusDataTypeConversion GetArrayCopyType(IAcfDataType dataType)
        {
            if (dataType.StandardDataType == AcfStandardDataType.AcfStandardDataTypeArray)
            {
                if (IsBoolArray(dataType))
                {
                    return ModbusDataTypeConversion.EIGHT_BITS_TO_ONE_BIT;
                }
                IIsa5ArrayType arrayType = dataType as IIsa5ArrayType;
                if (null != arrayType && arrayType.Fields != null)
                {
                    if (arrayType.ElementDataType.StandardDataType == AcfStandardDataType.AcfStandardDataTypeSint
                        || arrayType.ElementDataType.StandardDataType == AcfStandardDataType.AcfStandardDataTypeUsint
                        || arrayType.ElementDataType.StandardDataType == AcfStandardDataType.AcfStandardDataTypeByte)
                    {
                        return ModbusDataTypeConversion.BYTE_COPY;
                    }
                    else if (arrayType.ElementDataType.StandardDataType == AcfStandardDataType.AcfStandardDataTypeUint
                        || arrayType.ElementDataType.StandardDataType == AcfStandardDataType.AcfStandardDataTypeWord
                        || arrayType.ElementDataType.StandardDataType == AcfStandardDataType.AcfStandardDataTypeInt)
                    {
                        return ModbusDataTypeConversion.BITS_16_COPY;
                    }
                    else if (arrayType.ElementDataType.StandardDataType == AcfStandardDataType.AcfStandardDataTypeReal
                        || arrayType.ElementDataType.StandardDataType == AcfStandardDataType.AcfStandardDataTypeUdint
                        || arrayType.ElementDataType.StandardDataType == AcfStandardDataType.AcfStandardDataTypeDword
                        || arrayType.ElementDataType.StandardDataType == AcfStandardDataType.AcfStandardDataTypeDint)
                    {
                        return ModbusDataTypeConversion.BITS_32_COPY;
                    }
                    else if (arrayType.ElementDataType.StandardDataType == AcfStandardDataType.AcfStandardDataTypeLint
                        || arrayType.ElementDataType.StandardDataType == AcfStandardDataType.AcfStandardDataTypeLword
                        || arrayType.ElementDataType.StandardDataType == AcfStandardDataType.AcfStandardDataTypeLreal
                        || arrayType.ElementDataType.StandardDataType == AcfStandardDataType.AcfStandardDataTypeUlint)
                    {
                        return ModbusDataTypeConversion.BITS_64_COPY;
                    }
                    else
                    {
                        // Arrays whose element type is not covered above fall back to plain byte
                        // copy.
                        return ModbusDataTypeConversion.BYTE_COPY;
                    }
                }
                else
                {
                    return ModbusDataTypeConversion.BYTE_COPY;
                }
            }
            else
            {
                return ModbusDataTypeConversion.BYTE_COPY;
            }
        }

        /// <summary>
        /// Get type for data size conversion
        /// </summary>
        /// <param name="dataType">AcfDataType</param>
        /// <returns></returns>
        public static int GetDataTypeConversion(IAcfDataType dataType)
        {
            if (dataType.StandardDataType == AcfStandardDataType.AcfStandardDataTypeBool)
            {
                return (int)ModbusDataTypeConversion.EIGHT_BITS_TO_ONE_BIT;
            }
            else if (dataType.StandardDataType == AcfStandardDataType.AcfStandardDataTypeArray)
            {
                return (int)GetArrayCopyType(dataType);
            }
            else
            {
                int sizeInBits = GetDataTypeSize(dataType);
                int dataTypeConversion = (int)ModbusDataTypeConversion.BYTE_COPY;
                // Sizes outside 1, 2, 4 and 8, including -1, keep the default byte copy.
                switch (sizeInBits)
                {
                    case 1:
                        dataTypeConversion = (int)ModbusDataTypeConversion.BYTE_COPY; // 8 bits to 8 bits
                        break;
                    case 2:
                        dataTypeConversion = (int)ModbusDataTypeConversion.BITS_16_COPY; // 16 bits to 16 bits
                        break;
                    case 4:
                        dataTypeConversion = (int)ModbusDataTypeConversion.BITS_32_COPY; // 32 bits to 32 bits
                        break;
                    case 8:
                        dataTypeConversion = (int)ModbusDataTypeConversion.BITS_64_COPY; // 64 bits to 64 bits
                        break;
                }
                return dataTypeConversion;
            }
        }

        /// <summary>
        /// Get AcfStandardDataType from string
        /// </summary>
        /// <param name="dataType">Data type string</param>
        /// <returns></returns>
        public static AcfStandardDataType GetAcfStandardDataType(string dataType)
        {
            AcfStandardDataType enumDataType = default(AcfStandardDataType);
            try
            {
                enumDataType = (AcfStandardDataType)Enum.Parse(typeof(AcfStandardDataType), dataType, true);
            }
            catch (ArgumentException ae)
            {
                Logger.DebugFormat("Failed to parse {0} to AcfStandardDataType: {1}", dataType, ae.Message);
            }
            return enumDataType;
        }

        /// <summary>
        /// Get variable name
        /// </summary>
        /// <param name="acfVar">Acf variable</param>
        /// <returns>Variable name with parent name appending after the char +"@"</returns>
        public static string GetVariableName(IAcfVariable acfVar)
        {
            string variableName = string.Empty;
            if (null != acfVar && acfVar.Status != AcfElementStatus.AcfElementStatusDeleted)
            {
                string name = acfVar.Name;
                // Array elements are named as parent name plus element name, e.g. "Temp[0]", and
                // an "@POU" suffix is added only when the array is local.
                if (acfVar.Parent is IAcfVariable) // array element
                {
                    IAcfVariable parent = acfVar.Parent as IAcfVariable;
                    variableName = parent.Name + name;
                    if (parent.Parent is IAcfPou) // local variable, append scope at the end e.t.c., Temp[0]@Main
                    {
                        variableName = variableName + "@" + ((parent.Parent as IAcfPou).Name);
                    }
                }
                else if (acfVar.Parent is IAcfPou) // local variable, append scope at the end e.g., rrr@Main
                {
                    variableName = name + "@" + ((acfVar.Parent as IAcfPou).Name);
                }
                else // global varible, e.g., temp1
                {
                    variableName = name;
                }
            }
            return variableName;
        }

        /// <summary>
        /// Get parent name of an array variable
        /// </summary>
        /// <param name="acfVariable">Acf variable</param>
        /// <returns></returns>
        public static string GetVariableParentName(IAcfVariable acfVariable)
        {
            if (null == acfVariable)
            {
                return string.Empty;
            }

            // Only one depth
            IAcfVariable parent = acfVariable.Parent as IAcfVariable;
            if (null != parent)
            {
                // Only array parents are followed upward; a structure member returns an empty
                // name.
                if (parent.DataType.StandardDataType == AcfStandardDataType.AcfStandardDataTypeArray)
                {
                    return GetVariableParentName(parent);
                }

                // sub element of a structure, such as tv1.hour
                return string.Empty;
            }

            return GetParentName(acfVariable);
        }

        /// <summary>
        /// Get the name of the parent elment
        /// </summary>
        /// <param name="acfVar">IAcfVariable object</param>
        /// <returns></returns>
        public static string GetParentName(IAcfVariable acfVar)
        {
            string parentName = string.Empty;
            if (null != acfVar && acfVar.Status != AcfElementStatus.AcfElementStatusDeleted)
            {
                IAcfNamedPart parent = acfVar.Parent as IAcfNamedPart;
                if (null != parent)
                {
                    parentName = parent.Name;
                }
            }
            return parentName;
        }

        /// <summary>
        /// Get RegisterType from the Modbus Address; the first char is must from 0,1,3,4
        /// </summary>
        /// <param name="mbAddr">The Modbus Address</param>
        /// <returns>ModbusServerRegisterType</returns>
        public static ModbusServerRegisterType GetRegisterTypeFromMBAddr(string mbAddr)
        {
            // A null or empty address also resolves to COILS, so callers cannot tell an invalid
            // address from a coil address by the result alone.
            ModbusServerRegisterType type = ModbusServerRegisterType.COILS;

            if (!string.IsNullOrEmpty(mbAddr))
            {
                // Only the first character sets the register type: 0 for coils, 1 for discrete
                // inputs, 3 for input registers, 4 for holding registers.
                switch (mbAddr[0].ToString())
                {
                    case "0":
                        type = ModbusServerRegisterType.COILS;
                        break;
                    case "1":
                        type = ModbusServerRegisterType.DISCRETES_INPUTS;
                        break;
                    case "3":
                        type = ModbusServerRegisterType.INPUT_REGISTERS;
                        break;
                    case "4":
                        type = ModbusServerRegisterType.HOLDING_REGISTERS;
                        break;

                    default:
                        // Note: when the Modbus address is invalid, still return coil type
                        //       and the reason is DevCBmanager can't support the default type
                        //       about from enum ModbusServerRegisterType
                        type = ModbusServerRegisterType.COILS;
                        break;
                }
            }

            return type;
        }

        /// <summary>
        /// Transfer PDU address from Modbus address
        /// </summary>
        /// <param name="mbAddr">The Modbus Address</param>
        /// <param name="pduAddr">The pdu address</param>
        /// <returns>True or false</returns>
        public static bool GetPDUAddressFromMBAddr(string mbAddr, out ushort pduAddr)
        {
            bool validPDUAddr = false;
            pduAddr = 0;
            // At least five characters are required: a one-digit register type prefix followed by
            // the address digits.
            if (null != mbAddr && mbAddr.Length > 4)
            {
                uint uPDUOffset = 0;
                string newMBAddr = mbAddr.Remove(0, 1);
                try
                {
                    // Modbus addresses are 1-based while PDU offsets are 0-based: "400010" gives
                    // offset 9. If the digits are "0", the subtraction wraps around to
                    // uint.MaxValue and fails the range check.
                    uPDUOffset = CCWUtility.UInt32Parse(newMBAddr) - 1;
                    // The lower bound always holds for an unsigned value; only the upper bound
                    // limits the result to a ushort.
                    if (0 <= uPDUOffset && uPDUOffset <= ushort.MaxValue)
                    {
                        pduAddr = (ushort)uPDUOffset;
                        validPDUAddr = true;
                    }
                }
                catch (OverflowException ex)
                {
                    Logger.DebugFormat("Failed to get PDU address of {0}:{1}", mbAddr, ex.Message);
                }
            }

            return validPDUAddr;
        }

        /// <summary>
        /// Get the used size for certain modubus register type according to the IModbusAddrMapItem
        /// </summary>
        /// <param name="type">ModbusServerRegisterType</param>
        /// <param name="mapping">IModbusAddrMapItem</param>
        /// <returns></returns>
        public static int GetMBAddrSpan(ModbusServerRegisterType type, IModbusAddrMapItem mapping)
        {
            if (null == mapping)
            {
                return 0;
            }

            // Span is the data type size in bytes, converted below to register units: a DINT (4
            // bytes) spans 32 coils or 2 holding registers.
            int span = GetDataTypeSize(mapping.MBVarInfo);
            switch (type)
            {
                case ModbusServerRegisterType.COILS:
                case ModbusServerRegisterType.DISCRETES_INPUTS:
                    // COILS and DISCRETES_INPUTS
                    if (!(mapping.IsBoolType() || mapping.IsBoolArray()))
                    {
                        // Non-bool values are packed bit by bit into coils, so every byte takes 8
                        // coil addresses; a bool or bool array takes one coil per element.
                        span *= 8;
                    }
                    break;
                case ModbusServerRegisterType.INPUT_REGISTERS:
                case ModbusServerRegisterType.HOLDING_REGISTERS:
                    // INPUT_REGISTERS or HOLDING_REGISTERS
                    span = span / 2;
                    if (mapping.IsBoolArray())
                    {
                        // A bool array is counted as one byte per element; halving and then
                        // dividing by 8 gives one register per 16 bools, e.g. BOOL[1..32] gives 32
                        // / 2 / 8 = 2.
                        span = span / 8;
                    }
                    break;
                default:
                    Logger.DebugFormat("Invalid parameter: ModbusServerRegisterType - {0}", type.ToString());
                    span = -1;
                    break;
            }
            return span;
        }

        /// <summary>
        /// Whether the input data type is valid for input register type or holding register type
        /// </summary>
        /// <param name="mbVarInfo">MBVarInfo</param>
        /// <param name="type">Modbus Serve Register Type</param>
        /// <returns></returns>
        public static bool IsValidDataType(IMBVarTypeInfo mbVarInfo, ModbusServerRegisterType type)
        {
            bool isValidType = true;
            if (mbVarInfo != null)
            {
                AcfStandardDataType dataType = 0;
                if (mbVarInfo.IsArrayType)
                {
                    dataType = mbVarInfo.SubElemDataType;
                }
                else
                {
                    dataType = mbVarInfo.ElemDataType;
                }

                if (!IsSupportedDataType(dataType))
                {
                    return false;
                }

                if (type != ModbusServerRegisterType.HOLDING_REGISTERS && type != ModbusServerRegisterType.INPUT_REGISTERS)
                {
                    return isValidType;
                }

                // For HOLDING_REGISTERS or INPUT_REGISTERS
                switch (mbVarInfo.ElemDataType)
                {
                    case AcfStandardDataType.AcfStandardDataTypeBool:
                    case AcfStandardDataType.AcfStandardDataTypeSint:
                    case AcfStandardDataType.AcfStandardDataTypeUsint:
                    case AcfStandardDataType.AcfStandardDataTypeByte:
                        isValidType = false;
                        break;
                    case AcfStandardDataType.AcfStandardDataTypeArray:
                        if (mbVarInfo.IsBoolArray)
                        {
                            // A bool array mapped to registers must fill whole 16-bit registers,
                            // so its element count must be a multiple of 16.
                            isValidType = ((MappingUtility.GetDataTypeSize(mbVarInfo) % 16) == 0);  // an array of bool
                        }
                        else
                        {
                            // Non-bool arrays must total an even number of bytes to fill whole
                            // registers; USINT[1..3] (3 bytes) is rejected, USINT[1..4] is
                            // accepted.
                            isValidType = ((MappingUtility.GetDataTypeSize(mbVarInfo) % 2) == 0);  // an array of int, usint...
                        }
                        break;
                    default:
                        break;
                }
            }
            else
            {
                isValidType = false;
            }
            return isValidType;
        }

        /// <summary>
        /// Whether the mapping item is valid for the current register type or not
        /// </summary>
        /// <param name="mapping">IModbusAddrMapItem</param>
        /// <param name="type">Modbus Serve Register Type</param>
        /// <returns></returns>
        public static bool IsValidDataType(IModbusAddrMapItem mapping, ModbusServerRegisterType type)
        {
            if (null == mapping)
            {
                return false;
            }

            return IsValidDataType(mapping.MBVarInfo, type);
        }

        /// <summary>
        /// Whether the data type is valid for Micro800 Modbus functionality
        /// </summary>
        /// <param name="var">IAcfVariable</param>
        /// <param name="type">Modbus Serve Register Type</param>
        /// <returns></returns>
        public static bool IsValidDataType(IAcfVariable var, ModbusServerRegisterType type)
        {
            IMBVarTypeInfo mbVarInfo = new MBVariableInfo(string.Empty, var);
            return IsValidDataType(mbVarInfo, type);
        }

        /// <summary>
        /// Save the data to xml file
        /// </summary>
        /// <param name="mbMapTable">IMBAddrMapTable</param>
        /// <param name="filePathName">The path to save</param>
        public static void SaveToXMLFile(IMBAddrMapTable mbMapTable, string filePathName)
        {
            // During export the whole save is skipped while this flag is set, including the
            // delete-on-empty branch.
            if (MappingUtility.SkipSaveToFileDuringExport)
            {
                return;
            }

            if (null == mbMapTable)
            {
                string nullError = "Failed to save modbus configuration: null reference of IMBAddrMapTable";
                Logger.Fatal(nullError);
                throw new ArgumentNullException(nullError);
            }

            string filePathName_source = filePathName;
            if (string.IsNullOrEmpty(filePathName_source))
            {
                string xmlPath = GetXmlFileFullPath();
                string xmlName = "MbSrvConf.xml";
                if (string.IsNullOrEmpty(xmlPath))
                {
                    string noPathError = "Failed to save MB configuration file: Can't get MB map file path";
                    Logger.Error(noPathError);
                    throw new DirectoryNotFoundException(noPathError);
                }

                // concatenated with bldpath
                filePathName_source = Path.Combine(xmlPath, xmlName);
            }
            // A table with mappings is written to a temporary file first, and the project file is
            // overwritten only when the contents differ, so an unchanged table leaves the project
            // file and its timestamp untouched.
            if (mbMapTable.MappingTable.Count > 0)
            {
                // Empty maps are removed before writing so they never reach the saved file.
                mbMapTable.RemoveEmptyMap();
                // The temporary file has a fixed name, so concurrent saves share and overwrite the
                // same file.
                string tempFilePathName = Path.Combine(Path.GetTempPath(), "MbSrvConf.xml");
                ModbusServerXMLAccessor xmlAccessor = new ModbusServerXMLAccessor(tempFilePathName);
                try
                {
                    if (xmlAccessor.WriteMappingTableToFile(mbMapTable.MappingTable.ToList<ModbusServerMapping>()))
                    {
                        bool bNeedUpdate = (!File.Exists(filePathName_source)) ||
                            (!ModbusServerXMLAccessor.CompareMBConfig(filePathName_source, tempFilePathName, true));
                        if (bNeedUpdate)
                        {
                            // The read-only flag is cleared first, because File.Copy with
                            // overwrite fails on a read-only destination.
                            RemoveReadonlyAttribute(filePathName_source);
                            File.Copy(tempFilePathName, filePathName_source, true);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.FatalFormat("Failed to save modbus configuration to file {0}: {1}",
                        filePathName_source, ex.Message);
                    // Rethrowing with throw ex resets the stack trace to this point.
                    throw ex;
                }
            }
            else
            {
                // An empty table means no configuration at all, so the existing file is copied to
                // a .BAK backup and then deleted instead of being saved as an empty file.
                if (XMLFileExist(filePathName_source))
                {
                    try
                    {
                        // Both the backup and the source have read-only cleared, so the overwrite
                        // copy and the delete can both succeed.
                        RemoveReadonlyAttribute(filePathName_source + BAKExt);
                        RemoveReadonlyAttribute(filePathName_source);

                        // backup the previous file
                        File.Copy(filePathName_source, filePathName_source + BAKExt, true);
                        
                        // delete the configuration file
                        File.Delete(filePathName_source);
                    }
                    catch (Exception be)
                    {
                        Logger.FatalFormat("Failed to delete modbus configuration file {0}: {1}",
                            filePathName_source, be.Message);
                        throw be;
                    }
                }
            }
        }

        /// <summary>
        /// Update the target file
        /// </summary>
        /// <param name="mbMapTable">IMBAddrMapTable</param>
        /// <param name="sourceFileName">The source file name</param>
        /// <param name="updateVA">Whether to update VA</param>
        public static void UpdateTargetFile(IMBAddrMapTable mbMapTable, string sourceFileName, bool updateVA)
        {
            if (null == mbMapTable)
            {
                Logger.Fatal("Failed to update MB config target file: mbMapTable is null");
                return;
            }

            string mbPath = GetXmlFileFullPath();
            if (string.IsNullOrEmpty(mbPath))
            {
                Logger.Error("Failed to update target file: Can't get MB map file path");
                return;
            }

            // With no device file, an empty target configuration is written, so later comparisons
            // with MbSrvConf.xml see no mappings instead of a stale target.
            if (string.IsNullOrEmpty(sourceFileName) || !File.Exists(sourceFileName))
            {
                ModbusServerXMLAccessor xmlAccessor = new ModbusServerXMLAccessor(Path.Combine(mbPath, "MbSrvConf_target.xml"));
                xmlAccessor.CreateEmptyMBConfigFile();
                return;
            }

            string file1 = sourceFileName;
            string file2 = Path.Combine(mbPath, "MbSrvConf_target.xml");
            if (File.Exists(file1))
            {
                try
                {
                    RemoveReadonlyAttribute(file2);

                    // because the end-device file does not include variable information,
                    // the target file should be replaced.
                    File.Copy(file1, file2, true);

                    // update variable information only
                    ModbusServerXMLAccessor xmlAccessor = new ModbusServerXMLAccessor(file2);
                    // Any variable information left in the copied file is cleared first; only when
                    // updateVA is set is it filled from the project mapping table.
                    if (xmlAccessor.ClearVA())
                    {
                        if (updateVA)
                        {
                            if (xmlAccessor.UpdateVA(mbMapTable.MappingTable))
                            {
                                // write to file successful
                                return;
                            }
                        }
                        else
                        {
                            return;
                        }

                    }
                    // This is reached only if clearing or updating the variable information
                    // reports failure.
                    Logger.ErrorFormat("Failed to update VA in {0}", file2);
                }
                catch (Exception ex)
                {
                    Logger.ErrorFormat("Failed to update VA in {0}: {1}", file2, ex.Message);

                    // I/O and permission errors are only logged, so a locked file does not abort
                    // the caller; any other exception is rethrown.
                    if (!(ex is IOException)
                        && !(ex is System.Security.SecurityException)
                        && !(ex is UnauthorizedAccessException))
                    {
                        throw ex;
                    }
                }
            }
        }

        /// <summary>
        /// Clear the content of the target file
        /// </summary>
        public static void ClearTargetFile()
        {
            string mbFilePath = GetXmlFileFullPath();
            if (string.IsNullOrEmpty(mbFilePath))
            {
                Logger.Error("Failed to clear target file: Can't get MB map file path");
                return;
            }

            string targetFilePath = Path.Combine(mbFilePath, "MbSrvConf_target.xml");
            if (File.Exists(targetFilePath))
            {
                try
                {
                    RemoveReadonlyAttribute(targetFilePath);
                    File.Delete(targetFilePath);
                }
                catch (Exception ex)
                {
                    Logger.DebugFormat("Failed to delete target file {0}: {1}", targetFilePath, ex.Message);

                    if (!(ex is IOException)
                        && !(ex is System.Security.SecurityException)
                        && !(ex is UnauthorizedAccessException))
                    {
                        throw ex;
                    }
                }
            }
        }

        /// <summary>
        /// Judge whether the configuration file is empty(no variables configured for TCP/IP) or not
        /// Empty file criteria is that remove the String:'<include name="OPCIOTagsv2.cip.xml" />'
        /// </summary>
        /// <returns>True: empty file; false: has mapping items</returns>
        public static bool IsEmptyMBConfigFile(string fileName)
        {
            if (!File.Exists(fileName))
            {
                return false;
            }

            bool bEmpty = false;
            string tempFileName = GetTempFilePath();

            ModbusServerXMLAccessor emptyXmlAccessor = new ModbusServerXMLAccessor(tempFileName);
            try
            {
                // Emptiness is tested by a byte-for-byte comparison with a freshly generated empty
                // configuration, so any difference in formatting counts as not empty.
                emptyXmlAccessor.CreateEmptyMBConfigFile();

                byte[] bufferA = GetFileContains(fileName);
                byte[] bufferB = GetFileContains(tempFileName);
                // A missing or zero-length file gives null from GetFileContains, which here counts
                // as not empty.
                if (null == bufferA || null == bufferB)
                {
                    bEmpty = false;
                }
                else
                {
                    bEmpty = CCWUtility.ArrayCompare(bufferA, bufferB);
                }
                // The temporary file is deleted only on the success path; if an exception is
                // thrown, it stays behind.
                if (File.Exists(tempFileName))
                {
                    File.Delete(tempFileName);
                }
            }
            catch (Exception ex)
            {
                Logger.ErrorFormat("IsEmptyMBConfigFile: Exception occur - {0}", ex.Message);
                if (!(ex is XmlException)
                    && !(ex is System.IO.IOException)
                    && !(ex is UnauthorizedAccessException)
                    && !(ex is System.Security.SecurityException))
                {
                    throw;
                }
            }

            return bEmpty;
        }

        /// <summary>
        /// Get file contains
        /// </summary>
        /// <param name="fileName">File name</param>
        /// <returns></returns>
        public static byte[] GetFileContains(string fileName)
        {
            byte[] buffer = null;

            if (string.IsNullOrEmpty(fileName))
            {
                return null;
            }

            if (!File.Exists(fileName))
            {
                return null;
            }

            try
            {
                FileInfo fileInfo = new FileInfo(fileName);
                // A zero-length file gives null rather than an empty array.
                if (fileInfo.Length > 0)
                {
                    buffer = File.ReadAllBytes(fileName);
                }
            }
            catch (Exception ex)
            {
                Logger.ErrorFormat("Failed to get file contains: {0}", ex.Message);
            }

            return buffer;
        }

        /// <summary>
        /// Get the temp file path
        /// </summary>
        /// <returns></returns>
        public static string GetTempFilePath()
        {
            string filePath = string.Empty;
            try
            {
                // Path.GetTempFileName creates the file on disk, so the caller is responsible for
                // deleting it.
                filePath = Path.GetTempFileName();
            }
            catch (IOException io)
            {
                Logger.ErrorFormat("Failed to get temp file name: {0}", io.Message);
            }

            return filePath;
        }

        /// <summary>
        /// Judge whether the target file is up to date
        /// </summary>
        /// <returns>True: The target file is up to date; False: The target file is out of date</returns>
        public static bool IsTargetFileUpToDate()
        {
            // When the address map is not supported, the target is reported as current so nothing
            // tries to refresh it.
            if (!IsModbusAddrMapSupported())
            {
                return true;
            }

            bool bUpToDate = false;
            string mbPath = GetXmlFileFullPath();
            if (!string.IsNullOrEmpty(mbPath))
            {
                // Check whether the configuration xml file is up to date
                string file1 = Path.Combine(mbPath, "MbSrvConf.xml");
                string file2 = Path.Combine(mbPath, "MbSrvConf_target.xml");
                // A missing project or target file makes the comparison decide the result; this
                // method adds no existence check of its own.
                bUpToDate = ModbusServerXMLAccessor.CompareMBConfig(file1, file2, true);
            }
            else
            {
                Logger.Error("Failed to get target file status: Can't get MB map file path");
            }

            return bUpToDate;
        }

        /// <summary>
        /// Update status of whether the modbus configuration file is up to date
        /// </summary>
        public static void UpdateMBServerStatus(IMBAddrMapTable mbMapTable)
        {
            if (null != mbMapTable)
            {
                MBMappingValidator validator = new MBMappingValidator(mbMapTable);
                validator.UpdateCompileStatus();
            }
        }

        /// <summary>
        /// Get address usage for each modbus register type
        /// [Register Type]:[address space: mapping items]
        /// </summary>
        /// <param name="mbMapTable"></param>
        /// <returns></returns>
        public static Dictionary<ModbusServerRegisterType, SortedList<int, List<ModbusServerMapping>>> GetUsedAddresses(IMBAddrMapTable mbMapTable)
        {
            Dictionary<ModbusServerRegisterType, SortedList<int, List<ModbusServerMapping>>> addrUsage
                = new Dictionary<ModbusServerRegisterType, SortedList<int, List<ModbusServerMapping>>>(); // SortedList<PDU address, ModbusItem>  
            if (null != mbMapTable)
            {
                foreach (ModbusServerRegisterType type in Enum.GetValues(typeof(ModbusServerRegisterType)))
                {
                    // Prepare data for the specified type
                    SortedList<int, List<ModbusServerMapping>> addressMappings = new SortedList<int, List<ModbusServerMapping>>();
                    addrUsage.Add(type, addressMappings);

                    var typedMappings = mbMapTable.MappingTable
                        .Where(g => g.RegisterType == type && !string.IsNullOrEmpty(g.ModbusAddress));

                    foreach (ModbusServerMapping mapping in typedMappings)
                    {
                        if (mapping.ModbusAddress != string.Empty)
                        {
                            // size of Modbus Address
                            int addressSpan = GetMBAddrSpan(mapping.RegisterType, mapping);
                            // The span is counted from PDUAddress + 1, so a mapping at PDU address
                            // 9 with span 2 occupies keys 10 and 11; IsAddrssUsed probes with the
                            // same +1 offset, and both must change together.
                            for (int index = 1; index <= addressSpan; index++)
                            {
                                // Overlapping mappings share one key, each listed once, so any key
                                // whose list holds more than one item marks an address conflict.
                                if (!addressMappings.ContainsKey(mapping.PDUAddress + index))
                                {
                                    List<ModbusServerMapping> mappingList = new List<ModbusServerMapping>();
                                    mappingList.Add(mapping);
                                    addressMappings.Add(mapping.PDUAddress + index, mappingList);
                                }
                                else
                                {
                                    var tempList = addressMappings[mapping.PDUAddress + index];
                                    if ((null != tempList) && (!tempList.Contains(mapping)))
                                    {
                                        tempList.Add(mapping);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                Logger.Debug("null reference of IMBAddrMapTable");
            }

            return addrUsage;
        }

        /// <summary>
        /// Whether the address is being used by other variables
        /// </summary>
        /// <param name="regType">Refer to ModbusServerRegisterType</param>
        /// <param name="pduAddr"></param>
        /// <param name="mapping">IModbusAddrMapItem</param>
        /// <param name="mbMapTable">IMBAddrMapTable</param>
        /// <returns></returns>
        public static bool IsAddrssUsed(ModbusServerRegisterType regType, int pduAddr, IModbusAddrMapItem mapping, IMBAddrMapTable mbMapTable)
        {
            if (null == mbMapTable)
            {
                Logger.Debug("null reference of IMBAddrMapTable");
                return false;
            }
            if (null == mapping)
            {
                Logger.Debug("null reference of IModbusAddrMapItem");
                return false;
            }

            Dictionary<ModbusServerRegisterType, SortedList<int, List<ModbusServerMapping>>> addrUsage = GetUsedAddresses(mbMapTable);
            if ((null != addrUsage) && addrUsage.ContainsKey(regType))
            {
                // get all address info for one type
                SortedList<int, List<ModbusServerMapping>> pduAddrUsage = addrUsage[regType];

                // get all addresses for one mapping item
                int size = GetMBAddrSpan(regType, mapping);
                // The probe uses the same +1 key offset as GetUsedAddresses so the two stay
                // aligned.
                for (int i = 0; i < size; i++)
                {
                    // get pdu address
                    if (pduAddrUsage.ContainsKey(pduAddr + 1 + i))
                    {
                        // multiple items are using this address
                        foreach (var item in pduAddrUsage[pduAddr + 1 + i])
                        {
                            // This compares object references, so the mapping being edited does
                            // not collide with its own earlier placement.
                            if (item != mapping)
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Whether modbus address can be added
        /// </summary>
        /// <param name="mbAddr">Modbus address</param>
        /// <param name="mapping">IModbusAddrMapItem</param>
        /// <param name="mbMapTable">IMBAddrMapTable</param>
        /// <returns></returns>
        public static bool CanAddMapping(string mbAddr, IModbusAddrMapItem mapping, IMBAddrMapTable mbMapTable)
        {
            if (null == mbMapTable || null == mapping || string.IsNullOrEmpty(mbAddr))
            {
                Logger.Debug("Invalid parameters");
                return false;
            }

            bool canAdd = true;
            ushort pduAddr = 0;
            if (GetPDUAddressFromMBAddr(mbAddr, out pduAddr))
            {
                ModbusServerRegisterType regType = GetRegisterTypeFromMBAddr(mbAddr);

                // whether the modbus address is already added
                var mapWithSameAddr = mbMapTable.MappingTable.Where(g => g.PDUAddress == pduAddr && !string.IsNullOrEmpty(g.ModbusAddress) && g.RegisterType == regType);
                // The address is refused if more than one other mapping already starts at the same
                // PDU address, or if any address within this mapping's span is held by a different
                // mapping.
                if (mapWithSameAddr.Count() > 1 || IsAddrssUsed(regType, pduAddr, mapping, mbMapTable))
                {
                    canAdd = false;
                }
            }
            else
            {
                Logger.DebugFormat("Failed to get pduAddr from {0}", mbAddr);
                canAdd = false;
            }

            return canAdd;
        }

        ///<summary>
        /// Save CCW paramter "ModbusCompileStatus"
        ///</summary>
        public static void SetBridgeManagerCompileStatus(bool bPassed)
        {
            InfoModelBase.ICCWBridgeManager ccwBridgeManager = CCWSingleton.Instance.GetCCWBridgeManager();
            if (null != ccwBridgeManager)
            {
                ccwBridgeManager.Commit(InfoModelBase.CCWBridgeManagerConstants.ModbusCompileStatus,
                    bPassed ? InfoModelBase.CompileStatus.CompileOK : InfoModelBase.CompileStatus.CompileFailed);
            }
            else
            {
                Logger.Error("Failed to get ICCWBridgeManager");
            }
        }

        /// <summary>
        /// Remove the readonly attribute of the file specified by the given file path
        /// </summary>
        /// <param name="filePathName">SolutionPath</param>
        private static bool RemoveReadonlyAttribute(string filePathName)
        {
            if (string.IsNullOrEmpty(filePathName))
            {
                return false;
            }

            if (!File.Exists(filePathName))
            {
                // A file that does not exist counts as success, since there is no read-only flag
                // to block a later copy or delete.
                return true;
            }

            try
            {
                FileInfo fileInfo = new FileInfo(filePathName);
                if ((fileInfo.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                {
                    // "&" and "~" because it is a bit operator
                    // change the file readonly attribute to normal(var reset)
                    fileInfo.Attributes &= ~FileAttributes.ReadOnly;
                }

                return true;
            }
            catch (Exception ex)
            {
                Logger.DebugFormat("Failed to change readonly property of {0}: {1}", filePathName, ex.Message);
                if (!(ex is IOException)
                        && !(ex is System.Security.SecurityException)
                        && !(ex is UnauthorizedAccessException))
                {
                    throw ex;
                }
            }

            return false;
        }

        /// <summary>
        /// Export Modbus configuration file
        /// </summary>
        /// <param name="fileName">file name</param>
        public static void ExportMBConfiguration(string fileName)
        {
            if (!IsModbusAddrMapSupported())
            {
                return;
            }

            if (string.IsNullOrEmpty(fileName))
            {
                throw new ArgumentException("Invalid file path name");
            }

            // Get modbus mapping table from device information
            IMBAddrMapTable mbMapTable = DeviceInfo.Instance.FindObject<MB_Server>(Micro800DeviceDetailsMetadata.SuperTDBConstants.GUID_MODBUSMAP);

            SaveToXMLFile(mbMapTable, fileName);
        }

        /// <summary>
        /// Whether the modbus address map support or not
        /// </summary>
        /// <returns></returns>
        public static bool IsModbusAddrMapSupported()
        {
            bool isSupported = true;

            // Only the Micro810 lacks Modbus address mapping; all other devices are treated as
            // supported.
            if (Micro800DeviceDetailsMetadata.SuperTDB.Instance.IsMicro810)
            {
                isSupported = false;
            }
            return isSupported;
        }

        /// <summary>
        /// Validate the code information for the existing IModbusAddrMapItem object
        /// </summary>
        /// <param name="mapping">IModbusAddrMapItem</param>
        /// <param name="modbusAddress">The modbus address</param>
        /// <param name="errMsg">error message</param>
        /// <returns></returns>
        public static bool IsValidateMBAddrForExistingMapItem(IModbusAddrMapItem mapping, string modbusAddress, ref string errMsg)
        {
            InvalidMBAddr errType = InvalidMBAddr.NoErr;
            bool ret = false;

            errMsg = string.Empty;

            if (null != mapping && modbusAddress.Length > 0)
            {
                ret = mapping.IsValidMBAddr(modbusAddress, out errType);

                if (false == ret)
                {
                    switch (errType)
                    {
                        case InvalidMBAddr.Empty:
                        case InvalidMBAddr.InvalidFormat:
                            errMsg = DataAndMetadataRes.MBMappingInvalidInputMessage;
                            break;
                        case InvalidMBAddr.InvalidRegType:
                            ModbusServerRegisterType type = MappingUtility.GetRegisterTypeFromMBAddr(modbusAddress);
                            // Only input registers get their own message; every other register
                            // type falls through to the holding-register message.
                            if (type == ModbusServerRegisterType.INPUT_REGISTERS)
                            {
                                errMsg = DataAndMetadataRes.MBMappingInputRegisterInvalidMessage;
                            }
                            else // HOLDING_REGISTERS
                            {
                                errMsg = DataAndMetadataRes.MBMappingHoldingRegisterInvalidMessage;
                            }
                            break;

                        // same as uses in IsModbusAddressMapEntryBoxValid
                        case InvalidMBAddr.ExceedMaxAddr:
                            errMsg = string.Format(DataAndMetadataRes.MBMappingAddressExceedRangeMessage, modbusAddress);
                            break;
                        default:
                            break;
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Validate whether the input is a valid modbus address
        /// Note:this function is only for modbus address entry
        /// </summary>
        /// <param name="mbAddr">Modbus Address</param>
        /// <param name="errMsg">Error Description</param>
        /// <returns>True: Modbus Address valid; False: Modbus Address invalid</returns>
        public static bool ValidateMBAddressString(string mbAddr, ref string errMsg)
        {
            // For simple test;partly implmenetion about the international will save the time
            // 00001,10000,30000,40000
            // Restrict the regular format in here
            int lenOfStr = mbAddr.Length;
            // The pattern has no anchors, so it only confirms that the input contains lenOfStr
            // digits in a row; for a string of that length, that means every character is a digit.
            string restrictShortFormatMBAddr = @"\d{" + lenOfStr + @"}";
            System.Text.RegularExpressions.Regex regexShortFormat = new System.Text.RegularExpressions.Regex(restrictShortFormatMBAddr);

            errMsg = string.Empty;
            bool validModbusAddr = false;

            // regex checking
            if (mbAddr.Length > 0 && regexShortFormat.IsMatch(mbAddr))
            {
                // ignore 0 / 00 / 000 / 0000 / 00000 / 000000
                if (CCWUtility.Int32Parse(mbAddr) != 0)
                {
                    System.Text.RegularExpressions.Regex regexFirstChar = new System.Text.RegularExpressions.Regex(@"^[0134]");

                    // for the length of 5 or 6 with a register type prefix
                    if ((mbAddr.Length == 6 || mbAddr.Length == 5)
                        && regexFirstChar.IsMatch(mbAddr))
                    {
                        string newMBAddr = mbAddr.Remove(0, 1);
                        if ((CCWUtility.Int32Parse(newMBAddr) != 0) && (IntToUShort(CCWUtility.Int32Parse(newMBAddr) - 1)))
                        {
                            validModbusAddr = true;
                        }
                        else
                        {
                            errMsg = string.Format(DataAndMetadataRes.MBMappingAddressExceedRangeMessage, mbAddr);
                        }
                    }
                    // for the length of the number is 1-5
                    else if (mbAddr.Length < 6)
                    {
                        if (IntToUShort(CCWUtility.Int32Parse(mbAddr)-1))
                        {
                            validModbusAddr = true;
                        }
                        else
                        {
                            errMsg = string.Format(DataAndMetadataRes.MBMappingAddressExceedRangeMessage, mbAddr);
                        }
                    }
                }
            }

            // If no specific error message was set, the generic invalid-input message is used.
            if (!validModbusAddr && string.IsNullOrEmpty(errMsg))
            {
                errMsg = DataAndMetadataRes.MBMappingInvalidInputMessage;
            }

            return validModbusAddr;
        }

        /// <summary>The completion of a short address to six digits; the page's six-digit flag asks for the same.</summary>
        public static bool GetAutoCompletionMBAddr(string mbAddr, ref string autoCompletionAddr, bool sixDigitAddress)
        {
            return GetAutoCompletionMBAddr(mbAddr, ref autoCompletionAddr);
        }

        /// <summary>The first address of the register type a variable of the type maps to: coils for BOOL, holding registers else.</summary>
        public static string GetDefaultAddressBasedOnDataType(IMBVarTypeInfo mbVarInfo)
        {
            return mbVarInfo != null && (mbVarInfo.IsBoolType || mbVarInfo.IsBoolArray) ? "000001" : "400001";
        }

        /// <summary>A single value of a basic type (not an array).</summary>
        public static bool IsOfBasicDataType(IMBVarTypeInfo mbVarInfo)
        {
            return mbVarInfo != null && !mbVarInfo.IsArrayType;
        }

        /// <summary>
        /// Input check and auto completion for the modubus address
        /// </summary>
        /// <param name="mbAddr">The input address</param>
        /// <param name="autoCompletionAddr">Address can be given from external auto completion method</param>
        public static bool GetAutoCompletionMBAddr(string mbAddr, ref string autoCompletionAddr)
        {
            if (string.IsNullOrEmpty(mbAddr))
            {
                return false;
            }

            bool verified = false;
            autoCompletionAddr = mbAddr;

            System.Text.RegularExpressions.Regex regexNumber = new System.Text.RegularExpressions.Regex(@"\b\d+\b");
            System.Text.RegularExpressions.Regex regexFirstChar = new System.Text.RegularExpressions.Regex(@"^[0134]");           
            // The \b boundaries let mixed text such as "a 12" match, so Int32Parse below may see
            // input that is not purely digits.
            if (regexNumber.IsMatch(mbAddr) && mbAddr.Length < 6)
            {
                // The first char is 0|1|4|3 + more than 5-length string which will be ignored in this condition
                if ((false == regexFirstChar.IsMatch(mbAddr)) || (mbAddr.Length < 5))
                {
                    // input: 0000x->0000000x
                    //        00xy0->0002501x
                    int inputAddr = CCWUtility.Int32Parse(mbAddr);
                    autoCompletionAddr = string.Format("{0:d6}", inputAddr);

                    verified = true;
                }
            }

            return verified;
        }

        /// <summary>
        /// Convert from integer to ushort and check the result whether it is overflow
        /// </summary>
        /// <returns></returns>
        static private bool IntToUShort(int input)
        {
            bool bIsUShort = false;

            try
            {
                // Convert.ToUInt16 throws OverflowException for any value outside 0 to 65535; only
                // that outcome is turned into a false result.
                Convert.ToUInt16(input);
                bIsUShort = true;
            }
            catch (OverflowException)
            {

            }

            return bIsUShort;
        }
        #endregion

        #region Nested Types
        private enum ModbusDataTypeConversion
        {
            BYTE_COPY, // 8 bits to 8 bits
            EIGHT_BITS_TO_ONE_BIT, // 8 bits to 1 bits
            BITS_16_COPY, // 16 bits to 16 bits
            BITS_32_COPY, // 32 bits to 32 bits
            BITS_64_COPY, // 64 bits to 64 bits
            RESERVED
        }

        /// <summary>
        /// The numeric values line up with the address prefix digits 0, 1, 3 and 4, so the reserved
        /// entries keep that alignment and must not be removed or reordered.
        /// </summary>
        public enum ModbusDataTypeEnum
        {
            COILS,
            DISCRETES_INPUTS,
            RESERVED2,
            INPUT_REGISTERS,
            HOLDING_REGISTERS,
            RESERVED5,
            RESERVED6,
            NOT_DEFINED
        }

        #endregion
    }
}

/*
 * Describes the data type of a variable mapped to Modbus: element type, array element type, byte
 * size and per-dimension bounds, exposed read-only through IMBVarTypeInfo. Three constructors fill
 * it from an IAcfVariable, from explicit values or from strings. The last two fall back to parsing
 * the default data type string when no element type was supplied. AcfStandardDataType.AsSubroutine
 * serves as the unset marker, and the Is… properties classify the resulting type for callers.
 */
using System;
using System.Linq;

using SELDALOR.Logger;

//from ZalveLia.ACF - ZalveLia For ACF.dll
using ZalveLia.Acf.Control;

using TorvaZa.ConnectedComponentsWorkbench.Utilities;

//from ZalveLia.ZalveLia5 - ZalveLia For ZalveLia5.dll
using ZalveLia.ZalveLia5.Control;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
    /// <summary>
    /// Read-only view of a variable's type, as consumed through IModbusAddrMapItem.MBVarInfo.
    /// </summary>
    public interface IMBVarTypeInfo
    {
        int DataTypeSize { get; }
        AcfStandardDataType ElemDataType { get; }
        bool Initialized { get; }
        bool IsArrayType { get; }
        bool IsBoolArray { get; }
        bool IsBoolType { get; }
        bool IsSingleByteArray { get; }
        bool IsSingleByteType { get; }
        AcfStandardDataType SubElemDataType { get; }
        int ArrayDimension { get; }
        MBArrayDimensionInfo[] ArrayDimensionInfo { get; }
    }

    public class MBVariableInfo : IMBVarTypeInfo
    {
        /// <summary>
        /// Backing field for the Logger property, filled on first use and shared by all instances.
        /// </summary>
        static CCWLogger logger;
        public AcfStandardDataType ElemDataType { get; private set; }
        public AcfStandardDataType SubElemDataType { get; private set; }
        public int DataTypeSize { get; private set; }
        public bool Initialized { get; private set; }
        public int ArrayDimension { get; private set; }
        public MBArrayDimensionInfo[] ArrayDimensionInfo { get; private set; }
        /// <summary>
        /// The raw default data type string. ToString returns it while the instance is not
        /// initialized.
        /// </summary>
        private String DataType;

        // logging
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        static CCWLogger Logger
        {
            get
            {
                // On first access, grab the logger
                if (null == logger)
                {
                    // Inside this getter the current method is the property accessor, so
                    // DeclaringType resolves to MBVariableInfo.
                    logger = CCWLogger.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
                }
                return logger;
            }
        }

        /// <summary>
        /// Puts every field in its unset state: AsSubroutine for both types, size and dimension 0,
        /// a null dimension array, and Initialized false. Each public constructor chains here
        /// first.
        /// </summary>
        private MBVariableInfo()
        {
            ElemDataType = AcfStandardDataType.AsSubroutine;
            SubElemDataType = AcfStandardDataType.AsSubroutine;
            ArrayDimension = 0;
            DataType = String.Empty;
            DataTypeSize = 0;
            Initialized = false;
            ArrayDimensionInfo = null;
        }


        public MBVariableInfo(String defDataType, ZalveLia.Acf.Control.IAcfVariable acfVar) : this()
        {
            DataType = defDataType;
            // With a null variable or one whose status is Unknown, only DataType is set and the
            // instance stays uninitialized.
            if ((acfVar != null) && (acfVar.Status != ZalveLia.Acf.Control.AcfElementStatus.Unknown))
            {
                ElemDataType = acfVar.DataType.StandardDataType;

                // Element type and dimensions are only filled in when the variable's type can be
                // read as an ZalveLia5 array type; otherwise SubElemDataType stays AsSubroutine and
                // ArrayDimensionInfo stays null.
                if (acfVar.DataType.StandardDataType == AcfStandardDataType.Array)
                {
                    IIsa5ArrayType arrType = acfVar.DataType as IIsa5ArrayType;
                    if (arrType != null)
                    {
                        SubElemDataType = arrType.ElementDataType.StandardDataType;
                        ArrayDimension = arrType.ArrayDimensions.Count();
                        if (ArrayDimension > 0)
                        {
                            ArrayDimensionInfo = new MBArrayDimensionInfo[ArrayDimension];
                            for (int c = 0; c < ArrayDimension; c++)
                            {
                                // Each MBArrayDimensionInfo receives the upper bound first, then
                                // the lower bound.
                                ArrayDimensionInfo[c] = new MBArrayDimensionInfo(arrType.ArrayDimensions[c].Upper, arrType.ArrayDimensions[c].Lower);
                            }
                        }
                    }
                    else
                    {
                        Logger.Error("Failed to conert IAcfVariable to ZalveLia.ZalveLia5.Control.IIsa5ArrayType");
                        Initialized = false;
                    }
                }
                // The size is taken from the full data type, so an array reports the size
                // MappingUtility computes for the whole array type.
                DataTypeSize = MappingUtility.GetDataTypeSize(acfVar.DataType);
                Initialized = true;
            }
        }

        public MBVariableInfo(String defDataType, AcfStandardDataType elemType, AcfStandardDataType subElemType, int defDataTypeSize, int defArrayDimension, MBArrayDimensionInfo[] defArrayDimensionInfo) :
            this()
        {

            DataType = defDataType;
            ElemDataType = elemType;
            SubElemDataType = subElemType;
            DataTypeSize = defDataTypeSize;
            ArrayDimension = defArrayDimension;
            ArrayDimensionInfo = defArrayDimensionInfo;

            // With no explicit element type, the type is taken from the defDataType string
            // instead.
            if (ElemDataType == AcfStandardDataType.AsSubroutine)
            {
                InitFromDefDataTypeString(defDataType);
            }
            // Initialized needs both a real element type and a positive size. For example,
            // elemType Bool with size 0 stays uninitialized unless the fallback above ran and
            // supplied a size.
            if ((ElemDataType != AcfStandardDataType.AsSubroutine) && (DataTypeSize > 0))
            {
                Initialized = true;
            }
        }

        public MBVariableInfo(String defDataType, String elemType, String subElemType, String defDataTypeSize, String arrayDimension, MBArrayDimensionInfo[] arrayDimensionInfo) :
            this()
        {
            // The assignments run in order, so a failure stops the remaining ones. If subElemType
            // fails to parse, ElemDataType is already set but DataTypeSize stays 0, and the check
            // below leaves Initialized false.
            try
            {
                DataType = defDataType;
                // Enum.Parse throws ArgumentException for an unknown name, and
                // ArgumentNullException, a subclass, for null. The catch below handles both.
                ElemDataType = (AcfStandardDataType)Enum.Parse(typeof(AcfStandardDataType), elemType);
                SubElemDataType = (AcfStandardDataType)Enum.Parse(typeof(AcfStandardDataType), subElemType);
                DataTypeSize = Utility.IntParse(defDataTypeSize);
                ArrayDimension = Utility.IntParse(arrayDimension);
                ArrayDimensionInfo = arrayDimensionInfo;
            }
            catch (ArgumentException ex)
            {
                Logger.DebugFormat("Exception occur MBVariableInfo.Ctor:{0}", ex.Message);
                Initialized = false;
            }

            // An elemType that failed to parse leaves AsSubroutine in place, which triggers the
            // fallback to defDataType.
            if (ElemDataType == AcfStandardDataType.AsSubroutine)
            {
                InitFromDefDataTypeString(defDataType);
            }
            if ((ElemDataType != AcfStandardDataType.AsSubroutine) && (DataTypeSize > 0))
            {
                Initialized = true;
            }
        }

        /// <summary>
        /// On a successful parse this sets DataType, ElemDataType and DataTypeSize together; on
        /// failure it only logs and leaves the fields unchanged.
        /// </summary>
        void InitFromDefDataTypeString(String defDataType)
        {
            AcfStandardDataType acfDataType;
            int dataTypeSize;
            if (ParseDataType(defDataType, out acfDataType, out dataTypeSize))
            {
                DataType = defDataType;
                ElemDataType = acfDataType;
                DataTypeSize = dataTypeSize;

                int minSz = MappingUtility.GetBasicDataTypeSize(ElemDataType);
                // The size is never left below the basic size of the parsed type.
                if (DataTypeSize < minSz) { DataTypeSize = minSz; }
            }
            else
            {
                Logger.DebugFormat("Failed to parse given data type to AcfStandardDataType: {0}", defDataType);
            }
        }

        /// <summary>
        /// Returns false with AsSubroutine and 0 when the string is not an AcfStandardDataType
        /// name, instead of letting the exception escape.
        /// </summary>
        static bool ParseDataType(String dataType, out AcfStandardDataType acfDataType, out int dataTypeSize)
        {
            acfDataType = AcfStandardDataType.AsSubroutine;
            dataTypeSize = 0;
            try
            {
                acfDataType = (AcfStandardDataType)Enum.Parse(typeof(AcfStandardDataType), dataType);
                dataTypeSize = MappingUtility.GetBasicDataTypeSize(acfDataType);
                return true;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }

        public bool IsArrayType
        {
            get
            {
                return (ElemDataType == AcfStandardDataType.Array);
            }
        }

        public bool IsBoolType
        {
            get
            {
                return (ElemDataType == AcfStandardDataType.Bool);
            }
        }

        public bool IsBoolArray
        {
            get
            {
                return ((ElemDataType == AcfStandardDataType.Array) && (SubElemDataType == AcfStandardDataType.Bool));
            }
        }

        /// <summary>
        /// True only for arrays whose elements are one of the four one-byte types: Bool, Byte, SInt
        /// or USInt.
        /// </summary>
        public bool IsSingleByteArray
        {
            get
            {
                return ((ElemDataType == AcfStandardDataType.Array) &&
                    ((SubElemDataType == AcfStandardDataType.Bool) ||
                    (SubElemDataType == AcfStandardDataType.Byte) ||
                    (SubElemDataType == AcfStandardDataType.SInt) ||
                    (SubElemDataType == AcfStandardDataType.USInt)));
            }
        }

        /// <summary>
        /// Scalar counterpart of IsSingleByteArray over the same four types.
        /// </summary>
        public bool IsSingleByteType
        {
            get
            {
                return ((ElemDataType == AcfStandardDataType.Bool) ||
                    (ElemDataType == AcfStandardDataType.Byte) ||
                    (ElemDataType == AcfStandardDataType.SInt) ||
                    (ElemDataType == AcfStandardDataType.USInt));
            }
        }

        /// <summary>
        /// An initialized instance shows its element type name, for example Array for any array;
        /// otherwise it shows the raw default string.
        /// </summary>
        public override string ToString()
        {
            return Initialized ? ElemDataType.ToString() : DataType;
        }

    };
}

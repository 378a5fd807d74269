using System;
using System.Collections.Generic;
using System.Linq;

namespace JALROTIX.PVcTagEditorPackage.VM
{
    /// Encapsulates metadata for all supported data types.
    /// 
    /// This is one stop shopping for metadata related to data types.
    /// 
    /// _dtTable: user-friendly string descriptions (for combo box usage)
    /// _minTable: mathematical minimums
    /// _maxTable: mathematical maximums 
    /// GetRuntimeDataType: returns the PrimeEngineData long (from utility.h)
    /// 
    /// Member DescList returns a collection of strings for visible data types.
    /// These are the data types that can be chosen from the UI.
    /// 
    /// Nothing is officially mathematically defined for Strings.  
    public class DataTypes
    {  
          
        /// <summary>
        /// Holds only the types that can be chosen in the UI. DataType.unsupported has no entry, so
        /// ToDesc(unsupported) throws KeyNotFoundException.
        /// </summary>
        private static Dictionary<DataType, string> _dtTable;
        /// <summary>
        /// Unlike _dtTable, the min and max tables get an entry for every type added below,
        /// including unsupported, so GetMin and GetMax do not throw for them.
        /// </summary>
        private static Dictionary<DataType, double> _minTable;
        private static Dictionary<DataType, double> _maxTable;

        static DataTypes()
        {
            // create a collection of user-friendly string descriptions.
            // DataType unsupported is not listed here.

            _dtTable = new Dictionary<DataType, string>();
            _dtTable.Add(DataType.int16, "16 bit integer");
            _dtTable.Add(DataType.int32, "32 bit integer");
            _dtTable.Add(DataType.real, "Real");
            _dtTable.Add(DataType.String, "String");
            _dtTable.Add(DataType.Boolean, "Boolean");
            _dtTable.Add(DataType.int8, "8 bit integer");
            _dtTable.Add(DataType.uint8, "Unsigned 8 bit integer");
            _dtTable.Add(DataType.uint16, "Unsigned 16 bit integer");
            _dtTable.Add(DataType.uint32, "Unsigned 32 bit integer");

            //Initialize minimum values 
            _minTable = new Dictionary<DataType, double>();
            _maxTable = new Dictionary<DataType, double>();

            //Initialize maximum values
            _minTable.Add(DataType.int16, Int16.MinValue);
            _maxTable.Add(DataType.int16, Int16.MaxValue);

            _minTable.Add(DataType.int32, Int32.MinValue);
            _maxTable.Add(DataType.int32, Int32.MaxValue);

            // Real is bounded to plus or minus 9,999,999, not to the full range of a
            // floating-point type.
            _minTable.Add(DataType.real, -9999999.0);
            _maxTable.Add(DataType.real, 9999999.0);

            _minTable.Add(DataType.int8, SByte.MinValue);
            _maxTable.Add(DataType.int8, SByte.MaxValue);

            _minTable.Add(DataType.uint8, Byte.MinValue);
            _maxTable.Add(DataType.uint8, Byte.MaxValue);

            _minTable.Add(DataType.uint16, UInt16.MinValue);
            _maxTable.Add(DataType.uint16, UInt16.MaxValue);

            _minTable.Add(DataType.uint32, UInt32.MinValue);
            // 4,294,967,295 is exactly representable as a double, so every integer bound here is
            // stored without rounding.
            _maxTable.Add(DataType.uint32, UInt32.MaxValue);

            _maxTable.Add(DataType.unsupported, 0);
            _minTable.Add(DataType.unsupported, 0);

            // Boolean, String and unsupported have no numeric range. Both bounds are 0 only so
            // that lookups succeed.
            _maxTable.Add(DataType.Boolean, 0);
            _minTable.Add(DataType.Boolean, 0);

            _maxTable.Add(DataType.String, 0);
            _minTable.Add(DataType.String, 0);
        }

        public static ICollection<string> DescList
        {
            get { return _dtTable.Values; }
        }

        /// <summary>
        /// Linear search over the descriptions; a null or unknown text returns
        /// DataType.unsupported. Descriptions must stay unique, or the first match in enumeration
        /// order wins.
        /// </summary>
        public static DataType FromDesc(string desc)
        {
            ICollection<DataType> colAllTypes = _dtTable.Keys;
            foreach (DataType dt in colAllTypes)
            {
                if (_dtTable[dt] == desc)
                {
                    return dt;
                }
            }
            return DataType.unsupported;
        }

        public static string ToDesc(DataType dtype)
        {
            return _dtTable[dtype];
        }

        public static double GetMin(DataType type)
        {
            return _minTable[type];
        }

        public static double GetMax(DataType type)
        {
            return _maxTable[type];
        }

        /// Lookup the 'other' datatype the runtime works with.
        /// 
        /// This is the datatype stored in the tag file.  The 'IBaseTag.DataType' 
        /// uses this value to allow access of the tag via the address space.
        /// The value returned here is valid only for the Storyboarding tag editor.
        /// The other type PrimeEngineDataType  is used by PEGS and handled separately.
        public static int GetRuntimeDataType(DataType dtype)
        {
            // Any type without a code gives 0, and GetDataType maps 0 back to unsupported.
            int nType = 0;

            // These codes must stay the exact inverse of GetDataType; for example, int8 gives 16,
            // and 16 gives int8 back.
            switch (dtype)
            {
                case DataType.int16:
                    nType = 2;
                    break;
                case DataType.int32:
                    nType = 3;
                    break;
                case DataType.real:
                    nType = 4;
                    break;
                case DataType.String:
                    nType = 8;
                    break;
                case DataType.Boolean:
                    nType = 11;
                    break;
                case DataType.int8:
                    nType = 16;
                    break;
                case DataType.uint8:
                    nType = 17;
                    break;
                case DataType.uint16:
                    nType = 18;
                    break;
                case DataType.uint32:
                    nType = 19;
                    break;
                default:
                    break;
            }
            return nType;
        }

        /// <summary>
        /// Any code not listed, including 0, gives DataType.unsupported.
        /// </summary>
        public static DataType GetDataType(int rtType)
        {
            DataType dType = DataType.unsupported;
            switch (rtType)
            {
                case 2:
                    dType = DataType.int16;
                    break;
                case 3:
                    dType = DataType.int32;
                    break;
                case 4:
                    dType = DataType.real;
                    break;
               case 8:
                    dType = DataType.String;
                    break;
                case 11:
                    dType = DataType.Boolean;
                    break;
                case 16:
                    dType = DataType.int8;
                    break;
                case 17:
                    dType = DataType.uint8;
                    break;
                case 18:
                    dType = DataType.uint16;
                    break;
                case 19:
                    dType = DataType.uint32;
                    break;

            }
            return dType;
        }
    }
}

using System;
using System.Collections;

namespace ZalveLia.OPC.DA
{
    /// <summary>
    /// Describes a process type: a simple variable, an array with dimension ranges, or a complex
    /// type with child fields.
    /// </summary>
    public class IsaProType
    {
        private String m_name;

        // This structure is used to describe process types   such as
        //    - simple variable (no child)
        //    - array of homogeneous  types (boolean[2,3],udint,string[16])
        //    - complex type (child is either another IsaProType or IsaProArray)
        private DataStructureType m_dataType;  // Dimension P   Name     Size    Type
        /// <summary>
        /// Holds zero for complex types, whose size comes from their children.
        /// </summary>
        private UInt32 m_isaSize;				// size of the variable (0 for complex type etc...)

        private IsaVariableIXLSimpleType m_plcType;	// EBL Simpletype

        //      if the variable is an array the following information is filled
        private UInt32 m_arrayNbDimension;		// number of dimensions
        /// <summary>
        /// The array fields are meaningful only when the type is an array; otherwise they stay at
        /// zero from the constructor.
        /// </summary>
        private UInt32 m_arrayIXLType;			// type of the array (number representing the type of the elements of the array) ( eg 0x11 = CHAR_T)
        private UInt32 m_arrayNbElements;     // number of elements for this dimension 


        //      contains IsaProFieldOfComplexType
        ArrayList m_typeFields = new ArrayList();

        //      contains ArrayRange
        ArrayList m_dimensionList = new ArrayList();

        public IsaProType()
        {
            DataType = DataStructureType.NotDefined;
            ArrayNbDimension = 0;
            ArrayIXLType = 0;
            ArrayNbElements = 0;
        }

        public void AddChildField(IsaProFieldOfComplexType newField)
        {
            m_typeFields.Add(newField);
        }
        /// <summary>
        /// Returns the live list, not a copy, so callers that change it change this type.
        /// </summary>
        public ArrayList GetChildrenFields()
        {
            return m_typeFields;
        }

        public void AddDimension(ArrayRange newDimension)
        {
            m_dimensionList.Add(newDimension);
        }
        public void ClearDimension()
        {
            m_dimensionList.Clear();
        }
        /// <summary>
        /// Also returns the live list. ClearDimension lets a caller rebuild the ranges in place.
        /// </summary>
        public ArrayList GetDimensionList()
        {
            return m_dimensionList;
        }

        public string Name
        {
            get
            {
                return m_name;
            }
            set
            {
                m_name = value;
            }
        }

        public DataStructureType DataType
        {
            get
            {
                return m_dataType;
            }
            set
            {
                m_dataType = value;
            }
        }
        public UInt32 IsaSize
        {
            get
            {
                return m_isaSize;
            }
            set
            {
                m_isaSize = value;
            }
        }

        public IsaVariableIXLSimpleType PlcType
        {
            get
            {
                return m_plcType;
            }
            set
            {
                m_plcType = value;
            }
        }

        public UInt32 ArrayNbDimension
        {
            get
            {
                return m_arrayNbDimension;
            }
            set
            {
                m_arrayNbDimension = value;
            }
        }
        public UInt32 ArrayIXLType
        {
            get
            {
                return m_arrayIXLType;
            }
            set
            {
                m_arrayIXLType = value;
            }
        }
        public UInt32 ArrayNbElements
        {
            get
            {
                return m_arrayNbElements;
            }
            set
            {
                m_arrayNbElements = value;
            }
        }
    }//ISaProType

}//Namespace

using System;

namespace JALROTIX.CommonLibrary.Runtime
{
    /// <summary>
    /// Data types enum
    /// </summary>
    public enum VarTypeEnum
    {
        /// <summary>
        /// Integer		
        /// </summary>
        MvVT_I2 = 2,
        /// <summary>
        /// Long		
        /// </summary>
        MvVT_I4 = 3,
        /// <summary>
        /// Float
        /// </summary>
        MvVT_R4 = 4,
        /// <summary>
        ///String
        /// </summary>
        MvVT_BSTR = 8,
        /// <summary>
        ///Digital		
        /// </summary>
        MvVT_BOOL = 11,
        /// <summary>
        /// char
        /// </summary>
        MvVT_I1 = 16,
        /// <summary>
        /// byte	
        /// </summary>
        MvVT_UI1 = 17,
        /// <summary>
        /// unsigned short
        /// </summary>
        MvVT_UI2 = 18,
        /// <summary>
        /// unsigned int	
        /// </summary>
        MvVT_UI4 = 19,
        Byte = MvVT_I1,
        Int16 = MvVT_I2,
        Int32 = MvVT_I4,
        Unsigned8 = MvVT_UI1,
        Unsigned16 = MvVT_UI2,
        Unsigned32 = MvVT_UI4,
        Real = MvVT_R4,
    }
}

using System;
using ZalveLia.Acf.Control;

namespace TorvaZa.ConnectedComponentsWorkbench.CCWUtilities
{
    /// <summary>
    /// Maps IEC data type names to the ACF standard data types.
    /// </summary>
    public static class DatatypeUtility
    {
        /// <summary>
        /// The integer value of the AcfStandardDataType named by acfType (any case); -1 when the
        /// name is no standard data type.
        /// </summary>
        public static int GetAcfStandardDataTypeEnum(string acfType)
        {
            AcfStandardDataType dataType;
            if (!string.IsNullOrEmpty(acfType) && Enum.TryParse(acfType.Trim(), true, out dataType))
            {
                return (int)dataType;
            }
            return -1;
        }
    }
}

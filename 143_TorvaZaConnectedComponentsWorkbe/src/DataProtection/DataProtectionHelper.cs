/*
 * Maps a numeric data type code to a DLGRCP_VAR_DATATYPE: codes 7 to 10 become the byte, word,
 * double-word and long-word types here, and every other code is passed on unchanged to
 * DLGRCP_Helper.GetDLGRCPDatatype.
 */
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel.DLGRCP;
using TorvaZa.ConnectedComponentsWorkbench.Micro800Controller;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel.DataProtection
{
    public static class DataProtectionHelper
    {
        private const int ISA_BYTE = 7;
        private const int ISA_WORD = 8;
        private const int ISA_DWORD = 9;
        private const int ISA_LWORD = 10;
        /// <summary>
        /// The local cases are checked first, so they take precedence over whatever the shared
        /// helper would return for the same codes.
        /// </summary>
        public static DLGRCP_VAR_DATATYPE GetDLGRCPDatatype(int acfStandardDataTypeEnum)
        {
            switch (acfStandardDataTypeEnum)
            {
                case ISA_BYTE:
                    return DLGRCP_VAR_DATATYPE.ISA_TYPBYTE;
                case ISA_WORD:
                    return DLGRCP_VAR_DATATYPE.ISA_TYPWORD;
                case ISA_DWORD:
                    return DLGRCP_VAR_DATATYPE.ISA_TYPDWORD;
                case ISA_LWORD:
                    return DLGRCP_VAR_DATATYPE.ISA_TYPLWORD;                
                default:
                    return DLGRCP_Helper.GetDLGRCPDatatype(acfStandardDataTypeEnum);
            }
        }
    }
}

/*
 * Defines numeric codes for a variable's data type and for a field separator; most separator codes
 * carry several names that share one value.
 */
namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel.DLGRCP
{
    public enum DLGRCP_VAR_DATATYPE
    {
        UNDEFINED = 0,
        /// <summary>
        /// Members without an explicit value count up from UNDEFINED, so ISA_TYPBOOL is 1,
        /// ISA_TYPBYTE is 16 and ISA_TYPLWORD is 19.
        /// </summary>
        ISA_TYPBOOL,
        ISA_TYPSINT,
        ISA_TYPDINT,
        ISA_TYPTIME,
        ISA_TYPREAL,
        ISA_TYPSTRING,
        ISA_TYPBLOCK,
        ISA_TYPUSINT,
        ISA_TYPINT,
        ISA_TYPUINT,
        ISA_TYPUDINT,
        ISA_TYPLINT,
        ISA_TYPULINT,
        ISA_TYPDATE,
        ISA_TYPLREAL,
        ISA_TYPBYTE,        //--16--
        ISA_TYPWORD,
        ISA_TYPDWORD,
        ISA_TYPLWORD,
        // Added for 136 (names its callers read; no value given): the next free values.
        USER = 20,
        UNSUPPORT_DATATYPE = 21,
    }

    public enum DLGRCP_SEPARATOR
    {        
        SPACE = 0,        
        TAB,
        COMMA,
        SEMI_COLON,    
        /// <summary>
        /// 0xFF is 255, well outside the 0–3 range of the real separators.
        /// </summary>
        UNDEFINED = 0xFF,
        // Added for 136: its names for the same values.
        NA = UNDEFINED,
        Comma = COMMA,
        Space = SPACE,
        SemiColon = SEMI_COLON,
        Tab = TAB,
        DLGRCP_SEPARATOR_COMMA = COMMA,
        DLGRCP_SEPARATOR_SEMICOLON = SEMI_COLON,
        DLGRCP_SEPARATOR_SPACE = SPACE,
        DLGRCP_SEPARATOR_TAB = TAB,
        SEMICOLON = SEMI_COLON,
        NONE = UNDEFINED,
    }  
}

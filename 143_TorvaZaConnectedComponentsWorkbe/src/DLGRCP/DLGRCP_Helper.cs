/*
 * Static helpers for data-log and recipe configuration: set limits and set-name prefixes as
 * constants, a two-way translation between AcfStandardDataType values and DLGRCP_VAR_DATATYPE
 * codes, a rewrite of variable names that moves an array index to the end, and the text for each
 * column separator. The methods hold no state apart from a logger that is created on first use, so
 * they can be called in any order.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Ports;
using System.Linq;
using ZalveLia.Acf;
using ZalveLia.Acf.Aam;
using ZalveLia.Acf.Control;
using ZalveLia.Acf.Control.Aam;
using ZalveLia.Acf.Vsx.Aam;
using ZalveLia.ZalveLia5.Control;
using ZalveLia.ZalveLia5.Control.Aam;
using TorvaZa.ConnectedComponentsWorkbench.CCWInitAndValidate.ProjectInit;
using SELDALOR.Logger;
using TorvaZa.ConnectedComponentsWorkbench.Micro800Controller;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;
using SELDALOR.Micro800.Globalization;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel.DLGRCP
{
    public class DLGRCP_Helper
    {
        public const int DLGRCP_ARRAY_MAX_DIMENSION = 3;
        #region Constants

        public const int MAX_VAR_VA_PER_VARSET = 128;
        public const int MAX_STRING_VAR_PER_SET = 4;
        public const int MAX_DATALOG_SET = 10;
        public const int MAX_RECIPE_SET = 10;

        public const string DATALOG_SET_NAME = "DSET";
        public const string RECIPE_SET_NAME = "RCP";

        public const string VAR_STRING_DATATYPE_NAME = "STRING";
        #endregion
        /// <summary>
        /// Logger to be used for this class
        /// </summary>
        private static CCWLogger logger;

        /// <summary>
        /// Logger which logs all exceptions and information related information.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static CCWLogger Logger
        {
            get
            {
                // The logger is created on first access. GetCurrentMethod().DeclaringType resolves
                // to DLGRCP_Helper, so entries are tagged with this class.
                if (logger == null)
                {
                    logger = CCWLogger.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
                }

                return logger;
            }
        }

        /// <summary>
        /// The enum arrives as an int and is cast to AcfStandardDataType, so any integer is
        /// accepted. Values with no case, such as Array or Undefined, yield UNDEFINED.
        /// </summary>
        public static DLGRCP_VAR_DATATYPE GetDLGRCPDatatype(int acfStandardDataTypeEnum)
        {
            AcfStandardDataType stdDataType = (AcfStandardDataType)acfStandardDataTypeEnum;

            switch (stdDataType)
            {
                case AcfStandardDataType.Bool:    return DLGRCP_VAR_DATATYPE.ISA_TYPBOOL;
                case AcfStandardDataType.SInt:    return DLGRCP_VAR_DATATYPE.ISA_TYPSINT;
                case AcfStandardDataType.Int:     return DLGRCP_VAR_DATATYPE.ISA_TYPINT;
                // Bit-string types share a code with an unsigned integer type: Word and UInt both
                // give ISA_TYPUINT, Byte and USInt give ISA_TYPUSINT, DWord and UDInt give
                // ISA_TYPUDINT, and LWord and ULint give ISA_TYPULINT.
                case AcfStandardDataType.Word:
                case AcfStandardDataType.UInt:    return DLGRCP_VAR_DATATYPE.ISA_TYPUINT;
                case AcfStandardDataType.USInt:
                case AcfStandardDataType.Byte:    return DLGRCP_VAR_DATATYPE.ISA_TYPUSINT;
                case AcfStandardDataType.DInt:    return DLGRCP_VAR_DATATYPE.ISA_TYPDINT;
                case AcfStandardDataType.DWord:
                case AcfStandardDataType.UDInt:   return DLGRCP_VAR_DATATYPE.ISA_TYPUDINT;
                case AcfStandardDataType.LInt:    return DLGRCP_VAR_DATATYPE.ISA_TYPLINT;
                case AcfStandardDataType.LWord:
                case AcfStandardDataType.ULint:   return DLGRCP_VAR_DATATYPE.ISA_TYPULINT;
                case AcfStandardDataType.Real:    return DLGRCP_VAR_DATATYPE.ISA_TYPREAL;
                case AcfStandardDataType.LReal:   return DLGRCP_VAR_DATATYPE.ISA_TYPLREAL;
                case AcfStandardDataType.Time:    return DLGRCP_VAR_DATATYPE.ISA_TYPTIME;
                case AcfStandardDataType.Date:    return DLGRCP_VAR_DATATYPE.ISA_TYPDATE;
                case AcfStandardDataType.String:  return DLGRCP_VAR_DATATYPE.ISA_TYPSTRING;
                default:
                    return DLGRCP_VAR_DATATYPE.UNDEFINED;
            }
        }

        /// <summary>
        /// ISA_TYPSTRING comes back as String. This is the reverse of GetDLGRCPDatatype for
        /// strings.
        /// </summary>
        public static AcfStandardDataType GetACFDatatype(DLGRCP_VAR_DATATYPE ZalveLiaDataType)
        {
            // This mapping is not a strict inverse of GetDLGRCPDatatype. Word goes out as
            // ISA_TYPUINT, but ISA_TYPUINT comes back as UInt, so a round trip turns Word into
            // UInt. ISA_TYPWORD, BYTE, DWORD and LWORD are never produced by GetDLGRCPDatatype,
            // and here they map back to their own bit-string types.
            switch (ZalveLiaDataType)
            {
                case DLGRCP_VAR_DATATYPE.ISA_TYPBOOL:   return AcfStandardDataType.Bool;
                case DLGRCP_VAR_DATATYPE.ISA_TYPSINT:   return AcfStandardDataType.SInt;
                case DLGRCP_VAR_DATATYPE.ISA_TYPINT:    return AcfStandardDataType.Int;
                case DLGRCP_VAR_DATATYPE.ISA_TYPUINT:   return AcfStandardDataType.UInt;
                case DLGRCP_VAR_DATATYPE.ISA_TYPUSINT:  return AcfStandardDataType.USInt;
                case DLGRCP_VAR_DATATYPE.ISA_TYPDINT:   return AcfStandardDataType.DInt;
                case DLGRCP_VAR_DATATYPE.ISA_TYPUDINT:  return AcfStandardDataType.UDInt;
                case DLGRCP_VAR_DATATYPE.ISA_TYPLINT:   return AcfStandardDataType.LInt;
                case DLGRCP_VAR_DATATYPE.ISA_TYPULINT:  return AcfStandardDataType.ULint;
                case DLGRCP_VAR_DATATYPE.ISA_TYPREAL:   return AcfStandardDataType.Real;
                case DLGRCP_VAR_DATATYPE.ISA_TYPLREAL:  return AcfStandardDataType.LReal;
                case DLGRCP_VAR_DATATYPE.ISA_TYPTIME:   return AcfStandardDataType.Time;
                case DLGRCP_VAR_DATATYPE.ISA_TYPDATE:   return AcfStandardDataType.Date;
                case DLGRCP_VAR_DATATYPE.ISA_TYPBYTE:   return AcfStandardDataType.Byte;
                case DLGRCP_VAR_DATATYPE.ISA_TYPDWORD:  return AcfStandardDataType.DWord;
                case DLGRCP_VAR_DATATYPE.ISA_TYPLWORD:  return AcfStandardDataType.LWord;
                case DLGRCP_VAR_DATATYPE.ISA_TYPWORD:   return AcfStandardDataType.Word;
                case DLGRCP_VAR_DATATYPE.ISA_TYPSTRING: return AcfStandardDataType.String;
                // Any other code, including UNDEFINED, gives Undefined.
                default:
                    return AcfStandardDataType.Undefined;
            }
        }
        /// <summary>
        /// Moves the first bracketed index to the end of the name. For "a[2].b", '[' is at 1 and
        /// ']' at 3, so the index "[2]" (length 3) is cut out, leaving "a.b", and the result is
        /// "a.b[2]". A name without both brackets is returned unchanged, and null or empty gives an
        /// empty string.
        /// </summary>
        public static String GenerateVariableName(String variableName)
        {
            if (string.IsNullOrEmpty(variableName))
            {
                return string.Empty;
            }

            String DataLogVariable = variableName;

            // Only the first '[' and the first ']' are used. In "a[1][2]" only "[1]" moves, so the
            // result is "a[2][1]".
            if (variableName.Contains('[') && variableName.Contains(']'))
            {
                int prefixEndPos = variableName.IndexOf("[");
                int indexEndPos = variableName.IndexOf("]");
                String indexString = variableName.Substring(prefixEndPos, indexEndPos - prefixEndPos + 1);
                String prefixString = variableName.Remove(prefixEndPos, indexEndPos - prefixEndPos + 1);
                DataLogVariable = prefixString + indexString;
            }
 
            return DataLogVariable;
        }
        /// <summary>
        /// Maps the separator choice to its literal character. A value with no case yields an empty
        /// string, not a default separator.
        /// </summary>
        public static string GetSeparatorString(DLGRCP_SEPARATOR separator)
        {
            switch(separator)
            {
                case DLGRCP_SEPARATOR.COMMA:
                    return ",";

                case DLGRCP_SEPARATOR.SEMI_COLON:
                    return ";";

                case DLGRCP_SEPARATOR.SPACE :
                    return " ";

                case DLGRCP_SEPARATOR.TAB:
                    return "\t";
                default:
                    return string.Empty;
            }
        }
    }
}

/*
 * Turns one semicolon-separated parameter record into a parameter object. The constructor keeps
 * the raw text fields, parses the hex ones into the dw fields, and then builds ParameterDescriptor
 * in a fixed order: attribute flags, data type, access level, decimal places. SetUserParameterData
 * later lays a user value, source, alias and comment over the same object, and
 * SetParamSelectionList fills the list of parameters handled together with this one. The
 * b-prefixed booleans are set to true only in UnPackAttributeFlags, and only ClearAttributeFlags
 * sets them back to false.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using BRIROTO.StdDrive.DPI.BasicParameters;
using BRIROTO.DataModel.UseComm;


namespace BRIROTO.StdDrive.DPI
{

    public class SParameter
    {
        /// <summary>
        /// The whole record as passed to the constructor, kept even when it is empty and nothing is
        /// parsed.
        /// </summary>
        public string strRawParameterData;
        /// <summary>
        /// Starts as dwInitValue in the constructor and is overwritten by the hex value field in
        /// SetUserParameterData.
        /// </summary>
        public UInt32 dwValue;  //** Parameter Value **//
        /// <summary>
        /// Set only by SetUserParameterData, from its second field.
        /// </summary>
        public int nSourceParameter; //** Source Parameter **//

        //** Stuff from the comm driver file **//
        public string strParameterAlias;    //** Index 3 **//
        public string strParameterComment;  //** Index 4 **//

        //** Used in Designated/Extended DriverInfo (Index 11) Parameter **//
        //** Structure is DPI (key/value) code pair,string description **//
        public List<KeyValuePair<byte, string>> EnumData;

        public int nParameterNumber; //** Index 0 in Data **//
        public string strParameterName; //** Index 1 in Data **//
        public string strEngUnits; //** Index 2 in Data **//
        /// <summary>
        /// Init, min and max arrive as hex text without a 0x prefix and are parsed into
        /// dwInitValue, dwMinValue and dwMaxValue.
        /// </summary>
        public string strInitValue; //** Index 3 in Data **//
        public string strMinValue; //** Index 4 in Data **//
        public string strMaxValue; //** Index 5 in Data **//
        public DtlsDataType nDataType; //** Index 6 in Data **//
        /// <summary>
        /// Hex text of the attribute bits, parsed into dwAttributeFlags.
        /// </summary>
        public string strAttributeFlags; //** Index 7 in Data **//
        public int nAccessLevel; //** Index 8 in Data **//
        public int nHelpInstance; //** Index 9 in Data **//
        //** This contains the first of the (reserved) could now Scale Parameters for DLX Files.**//
        public int nMinScaleParameter; //** Index 10 in Data **//
        public int nMaxScaleParameter; //** Index 11 in Data **//
        public int nDefaultScaleParameter; //** Index 12 in Data **//
        //** This contains the first of the scale parameters 
        /// Mult is 13 and Div is 14 Next in the data format**//
        public int nMultParameter; //** Index 13 in Data **//
        public int nDivParameter; //** Index 14 in Data **//
        public int nBaseParameter; //** Index 15 in Data **//
        public int nOffsetParameter; //** Index 16 in Data **//
        /// <summary>
        /// Mult, div, base and offset are hex text as well, parsed into the matching dw fields.
        /// </summary>
        public string strMultValue; //** Index 17 in Data **//
        public string strDivValue; //** Index 18 in Data **//
        public string strBaseValue; //** Index 19 in Data **//
        public string strOffsetValue; //** Index 20 in Data **//
        public int nConversionCode; //** Index 21 in Data **//
        public int nPrecision; //** Index 22 in Data **//

        /// <summary>
        /// Parsed copies of the hex string fields, so "0000FFFF" becomes 65535; changing a string
        /// field later does not update them.
        /// </summary>
        public uint dwInitValue;
        public uint dwMinValue;
        public uint dwMaxValue;
        /// <summary>
        /// A bit set laid out as in DTLSParameterAttributeDefines; UnPackAttributeFlags turns it
        /// into the booleans below and into descriptor flags.
        /// </summary>
        public uint dwAttributeFlags;
        public uint dwMultValue;
        public uint dwDivValue;
        public uint dwBaseValue;
        public uint dwOffsetValue;

        public String strIndirectZeroText;
        /// <summary>
        /// Built up in the constructor: attribute flags first, then the type code in bits 0–2 (plus
        /// bit 16 for BOOL_32), then decimal places from bit 12 and access level from bit 22.
        /// </summary>
        public DpiParameterDescriptor ParameterDescriptor;
        /// <summary>
        /// Set to 0 by the public constructor; nothing in this class fills it from the record.
        /// </summary>
        public DpiParameterExtendedDescriptor ParameterExtendedDescriptor;

        //** This holds the parameters that can be downloaded or uploaded at the same time as this one **//
        //** Only filled if the accessor is given the DriverInformation object **//
        public List<ushort> paramSelectionList;

        //**
        //**  The attribute flag bits
        //**

        public bool bNotSigned;
        public bool bHidden;
        public bool bLinkable;
        public bool bEEFlag;
        public bool bEnumerated;
        public bool bWrite;
        public bool bRunEdit;
        public bool bValueIsParameter;
        public bool bReserved1;
        public bool bParameterExists;
        public bool bUnicodeText;
        public bool bFormulaLinks;
        public bool bWritableEnum;
        public bool bEdit;
        public bool bBitEnumerated;
        public bool bRead;
        public bool bKeyParameter;
        public bool bSink;
        public bool bSource;
        public bool bEnhancedBitEnum;
        public bool bEnhancedEnum;
        public bool bDownloadFlag;
        public bool bUsesExtendedDescriptor;
        public bool bAlwaysUploadDownloadFlag;
        public bool bLinked;

        //**
        //** Member functions
        //**
        public bool IsEnumerated
        {
            get
            {
                return this.bEnumerated;
            }
        }

        public bool IsBitEnumerated
        {
            get
            {
                return this.bBitEnumerated;
            }
        }

        public bool bDependantParameter;

        //** Constructor **//
        public SParameter(string strParameterData)
        {
            // These four are set before the empty-record check, so even an unparsed object has a
            // null selection list, an empty indirect-zero text and zero descriptors.
            this.paramSelectionList = null;
            this.ParameterExtendedDescriptor = 0;
            strIndirectZeroText = String.Empty;
            this.ParameterDescriptor = 0;

            strRawParameterData = strParameterData;
            // Empty entries are dropped, so a field left empty in the record shifts every later
            // field down one position; each of the 23 positions must hold text for the indexes
            // below to line up.
            string[] strParameterDataArray = strRawParameterData.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            // An empty record, or one made only of semicolons, returns here with every other field
            // at its default. Any other record needs all 23 fields, or the indexing below throws
            // IndexOutOfRangeException.
            if (strParameterDataArray.Count() <= 0)
            { return; }
            // The numeric fields use Int32.Parse, so any non-numeric text makes the constructor
            // throw FormatException.
            nParameterNumber = Int32.Parse(strParameterDataArray[0]);
            strParameterName = strParameterDataArray[1];
            strEngUnits = strParameterDataArray[2];
            strInitValue = strParameterDataArray[3];
            strMinValue = strParameterDataArray[4];
            strMaxValue = strParameterDataArray[5];
            // The enum cast accepts any integer, even one that names no DtlsDataType member; such
            // a type then matches no case in AddDataTypeToDescriptor.
            nDataType = (DtlsDataType)(Int32.Parse(strParameterDataArray[6]));
            strAttributeFlags = strParameterDataArray[7];
            nAccessLevel = Int32.Parse(strParameterDataArray[8]);
            nHelpInstance = Int32.Parse(strParameterDataArray[9]);
            nMinScaleParameter = Int32.Parse(strParameterDataArray[10]);
            nMaxScaleParameter = Int32.Parse(strParameterDataArray[11]);
            nDefaultScaleParameter = Int32.Parse(strParameterDataArray[12]);
            nMultParameter = Int32.Parse(strParameterDataArray[13]);
            nDivParameter = Int32.Parse(strParameterDataArray[14]);
            nBaseParameter = Int32.Parse(strParameterDataArray[15]);
            nOffsetParameter = Int32.Parse(strParameterDataArray[16]);
            strMultValue = strParameterDataArray[17];
            strDivValue = strParameterDataArray[18];
            strBaseValue = strParameterDataArray[19];
            strOffsetValue = strParameterDataArray[20];
            nConversionCode = Int32.Parse(strParameterDataArray[21]);
            nPrecision = Int32.Parse(strParameterDataArray[22]);
            // HexNumber accepts hex digits with optional surrounding white space but no 0x prefix;
            // "1F4" gives 500, and a value above FFFFFFFF throws OverflowException.
            dwInitValue = System.UInt32.Parse(strInitValue, System.Globalization.NumberStyles.HexNumber);
            dwMinValue = System.UInt32.Parse(strMinValue, System.Globalization.NumberStyles.HexNumber);
            dwMaxValue = System.UInt32.Parse(strMaxValue, System.Globalization.NumberStyles.HexNumber);
            dwAttributeFlags = System.UInt32.Parse(strAttributeFlags, System.Globalization.NumberStyles.HexNumber);
            dwMultValue = System.UInt32.Parse(strMultValue, System.Globalization.NumberStyles.HexNumber);
            dwDivValue = System.UInt32.Parse(strDivValue, System.Globalization.NumberStyles.HexNumber);
            dwBaseValue = System.UInt32.Parse(strBaseValue, System.Globalization.NumberStyles.HexNumber);
            dwOffsetValue = System.UInt32.Parse(strOffsetValue, System.Globalization.NumberStyles.HexNumber);

            // Only REAL parameters pass their four scaling values through
            // ElnoVan.BitConvert.ToSingle and cast the result back to UInt32; init, min and max
            // keep their raw bits.
            if (nDataType == DtlsDataType.REAL)
            {
                dwMultValue = (UInt32)ElnoVan.BitConvert.ToSingle(dwMultValue);
                dwDivValue = (UInt32)ElnoVan.BitConvert.ToSingle(dwDivValue);
                dwBaseValue = (UInt32)ElnoVan.BitConvert.ToSingle(dwBaseValue);
                // The offset is cast through Int32 first, so a negative result is stored as its
                // 32-bit two's-complement pattern in the unsigned field.
                dwOffsetValue = (UInt32)(Int32)ElnoVan.BitConvert.ToSingle(dwOffsetValue);

            }
            // The working value starts at the initial value until SetUserParameterData supplies
            // one.
            dwValue = dwInitValue;
            // The order matters. The attribute flags are ORed into the zeroed descriptor first.
            // The type step then clears and rewrites its own bits, overriding anything in bits 0–2
            // and 16–18. The access level and decimal places are ORed in last.
            this.UnPackAttributeFlags();
            this.AddDataTypeToDescriptor();
            this.AddAccessLevelToDescriptor();
            this.AddDecimalPlacesToDescriptor();
        }

        private void AddAccessLevelToDescriptor()
        {
            // Shifts nAccessLevel to bit 22 and ORs it in without clearing, so those bits must be
            // clear beforehand and this step must run only once; an access level of 2 adds
            // 0x00800000.
            this.ParameterDescriptor = (DpiParameterDescriptor)((uint)this.ParameterDescriptor | (uint)(nAccessLevel << 22));
        }

        private void AddDecimalPlacesToDescriptor()
        {
            // The same OR-only pattern, with the precision at bit 12: a precision of 3 adds
            // 0x00003000. A precision above 1023 would spill into bit 22 and up, where the access
            // level sits.
            this.ParameterDescriptor = (DpiParameterDescriptor)((uint)this.ParameterDescriptor | (uint)(nPrecision << 12));
        }

        /// <summary>
        /// Writes the data type code into bits 0–2 and resets bits 16–18, replacing whatever was
        /// there; each case first builds its clear mask in Descriptor and inverts it.
        /// </summary>
        private void AddDataTypeToDescriptor()
        {
            //... Clear the old type.
            uint Descriptor = 0;

            // Types with no case, such as UNKNOWN or an unnamed value, leave the descriptor
            // unchanged.
            switch (nDataType)
            {
                // BOOL_8 only clears, which leaves code 0 in bits 0–2.
                case DtlsDataType.BOOL_8:
                    {
                        Descriptor = 0x00070007;
                        Descriptor = ~Descriptor;
                        ParameterDescriptor = (DpiParameterDescriptor)((uint)ParameterDescriptor & Descriptor);
                        break;
                    }
                // Each later case clears the bits its code lacks and ORs in the bits it has, so
                // bits 0–2 end up holding exactly the code whatever they held before: BOOL_16 1,
                // BYTE 2, WORD 3, DWORD 4, TCHAR 5, REAL 6.
                case DtlsDataType.BOOL_16:
                    {
                        Descriptor = 0x00070006;
                        Descriptor = ~Descriptor;
                        ParameterDescriptor = (DpiParameterDescriptor)((uint)ParameterDescriptor & Descriptor);

                        Descriptor = 0x00000001;
                        ParameterDescriptor = (DpiParameterDescriptor)((uint)ParameterDescriptor | Descriptor);
                        break;
                    }

                case DtlsDataType.BYTE:
                    {
                        Descriptor = 0x00070005;
                        Descriptor = ~Descriptor;
                        ParameterDescriptor = (DpiParameterDescriptor)((uint)ParameterDescriptor & Descriptor);

                        Descriptor = 0x00000002;
                        ParameterDescriptor = (DpiParameterDescriptor)((uint)ParameterDescriptor | Descriptor);
                        break;
                    }

                // Example: WORD clears bit 2 with ~0x00070004 and then ORs in 0x3, so a low field
                // of 100 becomes 011.
                case DtlsDataType.WORD:
                    {
                        Descriptor = 0x00070004;
                        Descriptor = ~Descriptor;
                        ParameterDescriptor = (DpiParameterDescriptor)((uint)ParameterDescriptor & Descriptor);

                        Descriptor = 0x00000003;
                        ParameterDescriptor = (DpiParameterDescriptor)((uint)ParameterDescriptor | Descriptor);
                        break;
                    }

                case DtlsDataType.DWORD:
                    {
                        Descriptor = 0x00070003;
                        Descriptor = ~Descriptor;
                        ParameterDescriptor = (DpiParameterDescriptor)((uint)ParameterDescriptor & Descriptor);

                        Descriptor = 0x00000004;
                        ParameterDescriptor = (DpiParameterDescriptor)((uint)ParameterDescriptor | Descriptor);
                        break;
                    }

                case DtlsDataType.TCHAR:
                    {
                        Descriptor = 0x00070002;
                        Descriptor = ~Descriptor;
                        ParameterDescriptor = (DpiParameterDescriptor)((uint)ParameterDescriptor & Descriptor);

                        Descriptor = 0x00000005;
                        ParameterDescriptor = (DpiParameterDescriptor)((uint)ParameterDescriptor | Descriptor);
                        break;
                    }

                case DtlsDataType.REAL:
                    {
                        Descriptor = 0x00070001;
                        Descriptor = ~Descriptor;
                        ParameterDescriptor = (DpiParameterDescriptor)((uint)ParameterDescriptor & Descriptor);

                        Descriptor = 0x00000006;
                        ParameterDescriptor = (DpiParameterDescriptor)((uint)ParameterDescriptor | Descriptor);
                        break;
                    }

                // BOOL_32 is the only case that sets a bit above the low field: it clears bits
                // 17–18 and sets bit 16 along with 7 in bits 0–2.
                case DtlsDataType.BOOL_32:
                    {
                        Descriptor = 0x00060000;
                        Descriptor = ~Descriptor;
                        ParameterDescriptor = (DpiParameterDescriptor)((uint)ParameterDescriptor & Descriptor);

                        Descriptor = 0x00010007;
                        ParameterDescriptor = (DpiParameterDescriptor)((uint)ParameterDescriptor | Descriptor);
                        break;
                    }
            }
        }
        //**
        //** Update the value of the parameter and the alias and comment.
        //**
        public bool SetUserParameterData(string strUserParameterData)
        {
            // Expects "number;source;hexvalue;alias;comment". Empty fields are kept, so an
            // empty alias or comment stays in its own position.
            string[] strUserParameterDataArray = strUserParameterData.Split(new char[] { ';' }, StringSplitOptions.None);
            // A string with no non-empty field, including the empty string, returns false and
            // changes nothing. Otherwise at least five fields must be present, or the indexing
            // throws IndexOutOfRangeException; any extra fields are ignored.
            if (strUserParameterDataArray.All(string.IsNullOrEmpty))
            { return false; }
            //** The parameter number is only checked for its format, as we are already in the right section of the file. **//
            Int32.Parse(strUserParameterDataArray[0]);
            // The source is decimal and the value is hex, so "12;0;1F4;Speed;" sets source 0 and
            // dwValue 500, with alias Speed and an empty comment.
            nSourceParameter = Int32.Parse(strUserParameterDataArray[1]);
            dwValue = System.UInt32.Parse(strUserParameterDataArray[2], System.Globalization.NumberStyles.HexNumber);
            strParameterAlias = strUserParameterDataArray[3];
            strParameterComment = strUserParameterDataArray[4];
            return true;
        }

        /// <summary>
        /// Sets the attribute booleans, bLinked and bDependantParameter to false. It does not touch
        /// dwAttributeFlags or ParameterDescriptor, so clearing and re-unpacking leaves any
        /// descriptor bits already set.
        /// </summary>
        public void ClearAttributeFlags()
        {
            bNotSigned = false;
            bHidden = false;
            bLinkable = false;
            bEEFlag = false;
            bEnumerated = false;
            bWrite = false;
            bRunEdit = false;
            bValueIsParameter = false;
            bReserved1 = false;
            bParameterExists = false;
            bUnicodeText = false;
            bFormulaLinks = false;
            bWritableEnum = false;
            bEnhancedBitEnum = false;
            bEnhancedEnum = false;
            bUsesExtendedDescriptor = false;
            bAlwaysUploadDownloadFlag = false;
            bEdit = false;
            bBitEnumerated = false;
            bRead = false;
            bKeyParameter = false;
            bSink = false;
            bSource = false;
            bLinked = false;
            bDependantParameter = false;
        }

        /// <summary>
        /// Tests each attribute bit on its own and ORs the matching DpiParameterDescriptor flag in.
        /// It never removes a flag and never sets a boolean to false, so running it twice, or after
        /// dwAttributeFlags changes, keeps old results unless the fields are reset first.
        /// </summary>
        public void UnPackAttributeFlags()
        {
            // Some descriptor flags are set when their bit is clear: SignType, NotRecallable,
            // NotWritableWhenEnabled, NotALinkSink and NotALinkSource. For example, 0x00000031
            // (NotSigned, Enumerated, Write) yields Enum and Writable plus NotRecallable,
            // NotWritableWhenEnabled, NotALinkSink and NotALinkSource, but no SignType.
            if ((dwAttributeFlags & DTLSParameterAttributeDefines._PARAMETER_ATTRIB_NotSigned) != 0)
            {
                bNotSigned = true;
            }
            else
            {
                this.ParameterDescriptor |= DpiParameterDescriptor.SignType;
            }

            if ((dwAttributeFlags & DTLSParameterAttributeDefines._PARAMETER_ATTRIB_Hidden) != 0)
            {
                this.ParameterDescriptor |= DpiParameterDescriptor.Hidden;
                bHidden = true;
            }

            // Linkable, UnicodeText, Edit, BitEnumerated, Read, KeyParameter and DownloadFlag only
            // set their booleans and add no descriptor flag.
            if ((dwAttributeFlags & DTLSParameterAttributeDefines._PARAMETER_ATTRIB_Linkable) != 0)
            {
                bLinkable = true;
            }

            if ((dwAttributeFlags & DTLSParameterAttributeDefines._PARAMETER_ATTRIB_EEFlag) != 0)
            {
                bEEFlag = true;
            }
            else
            {
                this.ParameterDescriptor |= DpiParameterDescriptor.NotRecallable;
            }

            if ((dwAttributeFlags & DTLSParameterAttributeDefines._PARAMETER_ATTRIB_Enumerated) != 0)
            {
                this.ParameterDescriptor |= DpiParameterDescriptor.Enum;
                bEnumerated = true;
            }

            if ((dwAttributeFlags & DTLSParameterAttributeDefines._PARAMETER_ATTRIB_Write) != 0)
            {
                this.ParameterDescriptor |= DpiParameterDescriptor.Writable;
                bWrite = true;
            }

            if ((dwAttributeFlags & DTLSParameterAttributeDefines._PARAMETER_ATTRIB_RunEdit) == 0)
            {
                this.ParameterDescriptor |= DpiParameterDescriptor.NotWritableWhenEnabled;
                bRunEdit = true;
            }

            if ((dwAttributeFlags & DTLSParameterAttributeDefines._PARAMETER_ATTRIB_ValueIsParameter) != 0)
            {
                this.ParameterDescriptor |= DpiParameterDescriptor.Instance;
                bValueIsParameter = true;
            }

            // The Reserved1 bit maps to the UsesBitEnumMask descriptor flag.
            if ((dwAttributeFlags & DTLSParameterAttributeDefines._PARAMETER_ATTRIB_Reserved1) != 0)
            {
                this.ParameterDescriptor |= DpiParameterDescriptor.UsesBitEnumMask;
                bReserved1 = true;
            }

            if ((dwAttributeFlags & DTLSParameterAttributeDefines._PARAMETER_ATTRIB_PARAMETERExists) != 0)
            {
                this.ParameterDescriptor |= DpiParameterDescriptor.ParameterExists;
                bParameterExists = true;
            }

            if ((dwAttributeFlags & DTLSParameterAttributeDefines._PARAMETER_ATTRIB_UnicodeText) != 0)
            {
                bUnicodeText = true;
            }

            if ((dwAttributeFlags & DTLSParameterAttributeDefines._PARAMETER_ATTRIB_FormulaLinks) != 0)
            {
                this.ParameterDescriptor |= DpiParameterDescriptor.FormulaLink;
                bFormulaLinks = true;
            }

            if ((dwAttributeFlags & DTLSParameterAttributeDefines._PARAMETER_ATTRIB_WritableEnum) != 0)
            {
                this.ParameterDescriptor |= DpiParameterDescriptor.WritableEnums;
                bWritableEnum = true;
            }

            if ((dwAttributeFlags & DTLSParameterAttributeDefines._PARAMETER_ATTRIB_Edit) != 0)
            {
                bEdit = true;
            }

            if ((dwAttributeFlags & DTLSParameterAttributeDefines._PARAMETER_ATTRIB_BitEnumerated) != 0)
            {
                bBitEnumerated = true;
            }

            if ((dwAttributeFlags & DTLSParameterAttributeDefines._PARAMETER_ATTRIB_Read) != 0)
            {
                bRead = true;
            }

            if ((dwAttributeFlags & DTLSParameterAttributeDefines._PARAMETER_ATTRIB_KeyParameter) != 0)
            {
                bKeyParameter = true;
            }

            if ((dwAttributeFlags & DTLSParameterAttributeDefines._PARAMETER_ATTRIB_Sink) != 0)
            {
                bSink = true;
            }
            else
            {
                this.ParameterDescriptor |= DpiParameterDescriptor.NotALinkSink;
            }

            if ((dwAttributeFlags & DTLSParameterAttributeDefines._PARAMETER_ATTRIB_Source) != 0)
            {
                bSource = true;
            }
            else
            {
                this.ParameterDescriptor |= DpiParameterDescriptor.NotALinkSource;
            }

            if ((dwAttributeFlags & DTLSParameterAttributeDefines._PARAMETER_ATTRIB_EnhancedBitEnum) != 0)
            {
                this.ParameterDescriptor |= DpiParameterDescriptor.EnhancedBitEnum;
                bEnhancedBitEnum = true;
            }

            if ((dwAttributeFlags & DTLSParameterAttributeDefines._PARAMETER_ATTRIB_EnhancedEnum) != 0)
            {
                this.ParameterDescriptor |= DpiParameterDescriptor.EnhancedEnum;
                bEnhancedEnum = true;
            }

            if ((dwAttributeFlags & DTLSParameterAttributeDefines._PARAMETER_ATTRIB_DownloadFlag) != 0)
            {
                bDownloadFlag = true;
            }

            // This bit sets the ExtendedDescriptor flag and bUsesExtendedDescriptor;
            // ParameterExtendedDescriptor itself stays as it was.
            if ((dwAttributeFlags & DTLSParameterAttributeDefines._PARAMETER_ATTRIB_ExtendedDescriptor) != 0)
            {
                this.ParameterDescriptor |= DpiParameterDescriptor.ExtendedDescriptor;
                bUsesExtendedDescriptor = true;
            }

            if ((dwAttributeFlags & DTLSParameterAttributeDefines._PARAMETER_ATTRIB_AlwaysUploadDownload) != 0)
            {
                this.ParameterDescriptor |= DpiParameterDescriptor.AlwaysUploadAndDownload;
                bAlwaysUploadDownloadFlag = true;
            }
        }

        /// <summary>
        /// Always replaces the list with a new one, dropping the old entries. "@" gives an empty
        /// list, which differs from the null left by the constructor. Otherwise the comma-separated
        /// numbers are added in order with empty entries skipped, so "3,7,,12" gives 3, 7, 12.
        /// </summary>
        public void SetParamSelectionList(string paramList)
        {
            this.paramSelectionList = new List<ushort>();
            if (paramList == "@")
            {
                return;
            }
            string[] paramValsArray = paramList.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string u in paramValsArray)
            {
                // UInt16.Parse throws on text that is not a number or lies outside 0–65535,
                // leaving the list holding only the entries added before it.
                paramSelectionList.Add(UInt16.Parse(u));
            }
        }

        /// <summary>
        /// Leaves every field at its default, with null strings and lists and a zero descriptor,
        /// for subclasses that fill in the fields themselves.
        /// </summary>
        protected SParameter() { }

    }
}

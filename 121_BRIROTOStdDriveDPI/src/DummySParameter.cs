/*
 * Creates a placeholder named "Reserved" for a parameter number that has no real data. It starts
 * from SParameter's parameterless constructor, so no record is parsed, and then sets each field
 * directly to an empty, zero or neutral value, with the descriptor marked Hidden.
 */
using System;
using BRIROTO.StdDrive.DPI.BasicParameters;

namespace BRIROTO.StdDrive.DPI
{
    public class DummySParameter:SParameter
    {
        public DummySParameter ( int nParamNum) : base( ) 
        {
            //*** NOTE: This class is used to hold the place of empty parameters. **//
            nParameterNumber = nParamNum;
            strParameterName = "Reserved";

            // UnPackAttributeFlags is not called here, so the booleans stay false and the
            // descriptor holds only Hidden, even though dwAttributeFlags carries the Enumerated
            // bit; IsEnumerated therefore returns false for this object.
            this.ClearAttributeFlags();
            this.ParameterDescriptor = DpiParameterDescriptor.Hidden;
            this.dwAttributeFlags = DTLSParameterAttributeDefines._PARAMETER_ATTRIB_Enumerated;
            this.paramSelectionList = null;
            this.ParameterExtendedDescriptor = 0;
            strIndirectZeroText = String.Empty;
            strEngUnits = String.Empty;
            strInitValue = String.Empty;
            strMinValue = String.Empty;
            strMaxValue = String.Empty;
            nDataType = DtlsDataType.UNKNOWN;
            strAttributeFlags = String.Empty;
            nAccessLevel = 0;
            nHelpInstance = 0;
            nMinScaleParameter = 0;
            nMaxScaleParameter = 0;
            nDefaultScaleParameter = 0;
            nMultParameter = 0;
            nDivParameter = 0;
            nBaseParameter = 0;
            nOffsetParameter = 0;
            strMultValue = String.Empty;
            strDivValue = String.Empty;
            strBaseValue = String.Empty;
            strOffsetValue = String.Empty;
            nConversionCode = 0;
            nPrecision = 0;
            dwInitValue = 0;
            dwMinValue = 0;
            dwMaxValue = 0;
            // The multiplier and divisor are 1, while every other number set here is 0.
            dwMultValue = 1;
            dwDivValue = 1;
            dwBaseValue = 0;
            dwOffsetValue = 0;

            //** dwValue **//
            dwValue = dwInitValue;
        }
    }
}

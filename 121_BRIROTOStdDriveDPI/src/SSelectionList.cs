/*
 * Parses the parameter list tied to one extended-descriptor bit into entries of number, name and
 * access level. The constructor splits the raw text on commas and builds one SSelectionParamInfo
 * per pair of items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BRIROTO.StdDrive.DPI.BasicParameters;

namespace BRIROTO.StdDrive.DPI
{
    public class SSelectionList
    {
        public DpiParameterExtendedDescriptor descriptorBitValue;
        public List<SSelectionParamInfo> parameterList;
        public String strRawParamList;
        public SSelectionList ( DpiParameterExtendedDescriptor descriptorVal, String paramList)
        {
            descriptorBitValue = descriptorVal;
            strRawParamList = paramList;
            //*** The parameter list for this selection bit is a comma separated string of "number-name" and access level pairs **//
            string[] parameterListArray = paramList.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            List<SSelectionParamInfo> paramInfoList = new List<SSelectionParamInfo>();
            string strParmNum = String.Empty;
            string strParmName = String.Empty;
            // Items come in pairs, "number-name" then the access level, so "12-Speed
            // Ref,1,15-Accel,2" gives (12, Speed Ref, 1) and (15, Accel, 2). An odd item count
            // makes p + 1 run past the end and throw.
            for ( int p = 0; p < parameterListArray.Count(); p = p+2)
            {
                // The number is the text before the first '-' and the name is everything after it;
                // an item with no '-' makes Substring throw.
                strParmNum = parameterListArray[p].Substring(0, parameterListArray[p].IndexOf("-"));
                strParmName = parameterListArray[p].Substring(parameterListArray[p].IndexOf("-") + 1, 
                    (parameterListArray[p].Length) - (parameterListArray[p].IndexOf("-") + 1));
                paramInfoList.Add(new SSelectionParamInfo(Int32.Parse(strParmNum), strParmName, Int32.Parse(parameterListArray[p + 1])));
            }
            this.parameterList = paramInfoList;
        }
    }

    public class SSelectionParamInfo
    {
        public int nParamNumber;
        public String sParamName;
        public int nAccessLevel;
        public SSelectionParamInfo( int nParmNum,
                    String sParmName, int nAccess)
        {
            nParamNumber = nParmNum;
            sParamName = sParmName;
            nAccessLevel = nAccess;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;

namespace BRIROTO.StdDrive.DPI
{
    /// <summary>
    /// One group entry from a file, with the list of its parameter numbers.
    /// </summary>
    public class SGroupInfo
    {
        public string strRawParameterList;
        public List<int> nParameterList; //** This is built from the input string. **//

        public String strRawGroupInfoData;

        public int nStructureVersion; //**  First Index **//
        public int nObjectClassSupport; //**  Second Index **//
        public int nFileNumber; //**  Third Index **//
        public int nGroupNumber; //**  Fourth Index **//
        public String strGroupText; //**  FifthIndex **//
        public int nNumberOfElements; //**  Sixth Index **//
        public int nNextGroup; //**  Seventh Index **//
        public int nPreviousGroup; //**  Eigth Index **//
        public int nGroupDescriptor; //**  Ninth Index **//
        public int nFirstElement; //**  Tenth Index **//
        public int nType; //**  Eleventh **//

        public SGroupInfo(string strGroupInfoData)
        {

            strRawGroupInfoData = strGroupInfoData;
            // Needs eleven fields; an empty group text keeps its place so later fields do not
            // shift.
            string[] dlxTmp = strRawGroupInfoData.Split(new char[] { ';' }, StringSplitOptions.None);
            if (dlxTmp.Count() < 11)
            { return; }
            nStructureVersion = Int32.Parse(dlxTmp[0]);
            nObjectClassSupport = Int32.Parse(dlxTmp[1]);
            nFileNumber = Int32.Parse(dlxTmp[2]);
            nGroupNumber = Int32.Parse(dlxTmp[3]);
            strGroupText = dlxTmp[4];
            nNumberOfElements = Int32.Parse(dlxTmp[5]);
            nNextGroup = Int32.Parse(dlxTmp[6]);
            nPreviousGroup = Int32.Parse(dlxTmp[7]);
            nGroupDescriptor = Int32.Parse(dlxTmp[8]);
            nFirstElement = Int32.Parse(dlxTmp[9]);
            nType = Int32.Parse(dlxTmp[10]);

        }

        //** This method builds the list of all of the parameters that are in the group **//
        public bool SetParameterList(string strParameterList)
        {
            strRawParameterList = strParameterList;

            // A single number with no comma is rejected, so the list is left unchanged.
            if (!strParameterList.Contains(","))
            { return false; }
            string[] strParameters = strRawParameterList.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            List<int> param_list = new List<int>();
            int nParam = 0;
            foreach (string param in strParameters)
            {
                // Text that is not a number parses to 0 and is dropped along with a real 0, so
                // parameter 0 is never in a group and bad entries are skipped silently.
                Int32.TryParse(param, out nParam);
                if (nParam != 0)
                { param_list.Add(nParam); }
            }
            // Replaces the earlier list rather than adding to it.
            this.nParameterList = param_list;
            return true;
        }
    }


}

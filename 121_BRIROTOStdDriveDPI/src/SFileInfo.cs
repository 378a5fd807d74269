using System;
using System.Collections.Generic;
using System.Linq;

namespace BRIROTO.StdDrive.DPI
{
    /// <summary>
    /// One file entry from a parameter file list, with its groups held by number in GroupData,
    /// which this constructor does not fill.
    /// </summary>
    public class SFileInfo
    {

        //** We will pack all of the dlx GROUP structures into instantiations of this class **//
        public Dictionary<int, SGroupInfo> GroupData;

        public String strRawFileInfoData;

        public int nStructureVersion; //** First Index **//
        public int nObjectClassSupport; //** Second Index **//
        public int nFileNumber; //** Third Index **//
        public String strFileText; //** Fourth Index **//
        public int nNumberOfGroups; //** Fifth Index **//
        public int nNextFile; //** Sixth Index **//
        public int nPreviousFile; //** Seventh Index **//
        public int nFileDescriptor; //** Eigth Index **//
        public int nFirstGroup; //** Ninth Index **//
        public int nType; //** Tenth Index */

        public SFileInfo(String strFileInfoData)
        {
            strRawFileInfoData = strFileInfoData;
            // Needs ten fields; an empty file text keeps its place so later fields do not
            // shift.
            string[] strFileInfoValues = strRawFileInfoData.Split(new char[] { ';' }, StringSplitOptions.None);
            // A record with fewer fields leaves every field at its default.
            if (strFileInfoValues.Count() < 10)
            { return; }
            nStructureVersion = Int32.Parse(strFileInfoValues[0]);
            nObjectClassSupport = Int32.Parse(strFileInfoValues[1]);
            nFileNumber = Int32.Parse(strFileInfoValues[2]);
            strFileText = strFileInfoValues[3];
            nNumberOfGroups = Int32.Parse(strFileInfoValues[4]);
            nNextFile = Int32.Parse(strFileInfoValues[5]);
            nPreviousFile = Int32.Parse(strFileInfoValues[6]);
            nFileDescriptor = Int32.Parse(strFileInfoValues[7]);
            nFirstGroup = Int32.Parse(strFileInfoValues[8]);
            nType = Int32.Parse(strFileInfoValues[9]);

        }
    }
}

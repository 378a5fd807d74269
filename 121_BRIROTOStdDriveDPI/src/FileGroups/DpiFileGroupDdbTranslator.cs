/*
 * Answers DPI file, group and element reads from the port data that ParseDdbPort returns for a
 * port number. Each read first calls ParseDdbPort and passes its failure response straight back.
 * Otherwise it uses either the virtual or the normal file-group element data, as chosen by the
 * hasVirtualData flag that ParseDdbPort sets. Files are keyed by number, groups are keyed by
 * number within a file, and element values sit in a group's parameter list. Each "Intnl" read
 * forwards to the matching plain read with the same arguments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;


namespace BRIROTO.StdDrive.DPI.FileGroups
{
    internal class DpiFileGroupDdbTranslator : DdbTranslator, IDpiFileGroupTranslator
    {
        #region IDdbTranslator Impl

        /// <summary>
        /// Key of the custom file in FileData. ReadNumberOfFiles leaves it out of the count.
        /// ReadFilesInfo never reaches it, because its byte count only covers keys 1 to 255.
        /// </summary>
        const ushort CUSTOM = 1000;

        /// <summary>
        /// The only member besides methods is the CUSTOM constant, so a new empty instance is a
        /// full clone.
        /// </summary>
        protected override Translator CloneWithoutData()
        {
            return new DpiFileGroupDdbTranslator();
        }

        #endregion

        //---------------------------------------------------------------------
        public ResponseMessage<byte> ReadNumberOfFiles( byte portNumber, bool virtualPort )
        {
            bool hasVirtualData;

            // hasVirtualData decides which of the two data sets the rest of the method reads, so
            // it must be taken from this same call.
            var getPortRes = ParseDdbPort(portNumber, virtualPort, out hasVirtualData);
            if (!getPortRes.ResultInfo.IsSuccess)
            {
                return new ResponseMessage<byte>(getPortRes);
            }

            byte resData;
            if (hasVirtualData)
            {
                // The cast to byte keeps only the low eight bits, so a stored count of 260 is
                // reported as 4.
                resData = (byte)getPortRes.ResponseData.VirtualFileGroupElementData.nNumberOfFiles;
            }
            else
            {
                resData = (byte)getPortRes.ResponseData.FileGroupElementData.nNumberOfFiles;
            }

            // The custom file is stored with the other files under key 1000 but is not reported in
            // the count, so one is taken off when that key is present. This check looks at the
            // same file data that the count came from.
            if ((hasVirtualData ? getPortRes.ResponseData.VirtualFileGroupElementData : getPortRes.ResponseData.FileGroupElementData).FileData.ContainsKey(CUSTOM))
            {
                resData--;
            }

            // Successful results are stamped with the current UTC time, as in every other read
            // here.
            return new ResponseMessage<byte>(resData, DateTime.UtcNow);
        }

        //---------------------------------------------------------------------
        public ResponseMessage<SortedList<ushort, DpiFileGroupInfo>> ReadFilesInfo( byte portNumber, bool virtualPort, byte numberOfFiles, bool getNames, bool getDefData, ProgressTask progressTask )
        {
            bool hasVirtualData;

            var getPortRes = ParseDdbPort(portNumber, virtualPort, out hasVirtualData);
            if (!getPortRes.ResultInfo.IsSuccess)
            {
                return new ResponseMessage<SortedList<ushort, DpiFileGroupInfo>>(getPortRes);
            }

            var resData = new SortedList<ushort, DpiFileGroupInfo>();

            Stream_FileGroupElementData dataRef;
            if (hasVirtualData)
            {
                dataRef = getPortRes.ResponseData.VirtualFileGroupElementData;
            }
            else
            {
                dataRef = getPortRes.ResponseData.FileGroupElementData;
            }

            SFileInfo fileInfo;
            // Keys run from 1 up to numberOfFiles inclusive, so a count of 0 gives an empty list.
            // Numbers that are missing from FileData still get an entry, so the result always has
            // exactly numberOfFiles keys. For example, a count of 3 with only files 1 and 3 stored
            // makes file 2 "Reserved".
            for (int ii = 1; ii <= numberOfFiles; ++ii)
            {
                if (dataRef.FileData.TryGetValue(ii, out fileInfo))
                {
                    // The name is trimmed of surrounding whitespace. The stored descriptor is
                    // narrowed to a byte before it becomes a DpiFileGroupDescriptor.
                    resData.Add( (ushort)ii, new DpiFileGroupInfo()
                    {
                        Name = fileInfo.strFileText.Trim(),
                        Descriptor = (DpiFileGroupDescriptor)(byte)fileInfo.nFileDescriptor,
                        NumberElements = (byte)fileInfo.nNumberOfGroups
                    });
                }
                else
                {
                    // A placeholder entry that is Hidden and has no groups stands in for a file
                    // number with no stored data.
                    resData.Add( (ushort)ii, new DpiFileGroupInfo()
                    {
                        Name = "Reserved",
                        Descriptor = DpiFileGroupDescriptor.Hidden,
                        NumberElements = 0
                    });
                }
            }

            return new ResponseMessage<SortedList<ushort, DpiFileGroupInfo>>(resData, DateTime.UtcNow);
        }

        //---------------------------------------------------------------------
        public ResponseMessage<SortedList<ushort, DpiFileGroupInfo>> ReadGroupsInfo( byte portNumber, bool virtualPort, ushort fileNumber, byte numberOfGroups, bool getNames, bool getDefData, ProgressTask progressTask )
        {
            bool hasVirtualData;

            var getPortRes = ParseDdbPort(portNumber, virtualPort, out hasVirtualData);
            if (!getPortRes.ResultInfo.IsSuccess)
            {
                return new ResponseMessage<SortedList<ushort, DpiFileGroupInfo>>(getPortRes);
            }

            var resData = new SortedList<ushort, DpiFileGroupInfo>();

            SFileInfo dataRef;
            if (hasVirtualData)
            {
                // Unlike ReadFilesInfo, this indexes FileData directly, so fileNumber must already
                // exist in the chosen data set.
                dataRef = getPortRes.ResponseData.VirtualFileGroupElementData.FileData[fileNumber];
            }
            else
            {
                dataRef = getPortRes.ResponseData.FileGroupElementData.FileData[fileNumber];
            }

            SGroupInfo groupInfo;
            // Uses the same padding as ReadFilesInfo: groups 1 to numberOfGroups are all present,
            // and unstored ones become Hidden "Reserved" entries with no elements.
            for (int ii = 1; ii <= numberOfGroups; ++ii)
            {
                if (dataRef.GroupData.TryGetValue(ii, out groupInfo))
                {
                    resData.Add((ushort)ii, new DpiFileGroupInfo()
                    {
                        Name = groupInfo.strGroupText.Trim(),
                        NumberElements = (byte)groupInfo.nNumberOfElements,
                        Descriptor = (DpiFileGroupDescriptor)(byte)groupInfo.nGroupDescriptor
                    });
                }
                else
                {
                    resData.Add((ushort)ii, new DpiFileGroupInfo()
                    {
                        Name = "Reserved",
                        Descriptor = DpiFileGroupDescriptor.Hidden,
                        NumberElements = 0
                    });
                }
            }

            return new ResponseMessage<SortedList<ushort, DpiFileGroupInfo>>(resData, DateTime.UtcNow);
        }

        //---------------------------------------------------------------------
        public ResponseMessage<List<ushort>> ReadElementData( byte portNumber, bool virtualPort, ushort fileNumber, ushort groupNumber, byte numberOfElements, ProgressTask progressTask )
        {
            bool hasVirtualData;

            var getPortRes = ParseDdbPort(portNumber, virtualPort, out hasVirtualData);
            if (!getPortRes.ResultInfo.IsSuccess)
            {
                return new ResponseMessage<List<ushort>>(getPortRes);
            }

            List<int> elementData;
            if (hasVirtualData)
            {
                // The file and group are both looked up by indexer, so the caller must pass
                // numbers that exist, for example ones taken from ReadFilesInfo and
                // ReadGroupsInfo.
                elementData = getPortRes.ResponseData.VirtualFileGroupElementData.FileData[fileNumber].GroupData[groupNumber].nParameterList;
            }
            else
            {
                elementData = getPortRes.ResponseData.FileGroupElementData.FileData[fileNumber].GroupData[groupNumber].nParameterList;
            }

            // The result has as many values as the stored parameter list holds.
            var resData = new List<ushort>(elementData.Count);

            for (int ii = 0; ii < elementData.Count; ++ii)
            {
                // The int-to-ushort cast keeps the low 16 bits, so -1 becomes 65535 and 70000
                // becomes 4464.
                resData.Add((ushort)elementData[ii]);
            }

            return new ResponseMessage<List<ushort>>(resData, DateTime.UtcNow);
        }


        //---------------------------------------------------------------------
        public ResponseMessage<byte> ReadIntnlNumberOfFiles( byte portNumber, bool virtualPort )
        {
            // The internal count is the same value as the plain count, so the custom file is left
            // out here as well.
            return ReadNumberOfFiles(portNumber, virtualPort);
        }

        //---------------------------------------------------------------------
        public ResponseMessage<SortedList<ushort, DpiFileGroupInfo>> ReadIntnlFilesInfo( byte portNumber, bool virtualPort, byte numberOfFiles, bool getNames, bool getDefData, ProgressTask progressTask )
        {
            // Forwards every argument unchanged, so the result matches ReadFilesInfo exactly.
            return ReadFilesInfo(portNumber, virtualPort, numberOfFiles, getNames, getDefData, progressTask);
        }

        //---------------------------------------------------------------------
        public ResponseMessage<SortedList<ushort, DpiFileGroupInfo>> ReadIntnlGroupsInfo( byte portNumber, bool virtualPort, ushort fileNumber, byte numberOfGroups, bool getNames, bool getDefData, ProgressTask progressTask )
        {
            // Forwards every argument unchanged, so fileNumber has the same requirement as in
            // ReadGroupsInfo.
            return ReadGroupsInfo(portNumber, virtualPort, fileNumber, numberOfGroups, getNames, getDefData, progressTask);
        }

        //---------------------------------------------------------------------
        public ResponseMessage<List<ushort>> ReadIntnlElementData( byte portNumber, bool virtualPort, ushort fileNumber, ushort groupNumber, byte numberOfElements, ProgressTask progressTask )
        {
            // Forwards every argument unchanged, so the file and group numbers must exist, as in
            // ReadElementData.
            return ReadElementData(portNumber, virtualPort, fileNumber, groupNumber, numberOfElements, progressTask);
        }
    }
}

/*
 * Reads the file, group and element tree of a DPI device for the file object class, and again in
 * mirrored form for the internal device object class. Each public Read method either sends one
 * blocking request or hands a batch to a private nested reader. That reader asks the owning
 * translator for the request messages, sends them through the owner's connection via ReadData, and
 * decodes replies in its InterpretResponse override. Requests are addressed by instance number
 * (0x0100 times the file number, plus the group number) and by attribute number: 1 for name, 2 for
 * count, 5 for descriptor, and 6 plus the element number for element data. List results are
 * rekeyed into sorted lists starting at 1, so key n holds file or group n.
 */
using System;
using System.Collections.Generic;

using BRIROTO.BasicObjects;
using BRIROTO.Cip.Basic;
using BRIROTO.Comm;
using BRIROTO.Comm.Cip;
using BRIROTO.Comm.Message;
using BRIROTO.DataModel;
using BRIROTO.DataModel.UseComm;
using BRIROTO.StdDrive;
using BRIROTO.StdDrive.Dpi;
using BRIROTO.StdDrive.DPI.FileGroups;
using ElnoVan.Expressions;

namespace BRIROTO.StdDrive.DPI.FileGroups
{
    /// <summary>
    /// This class implements the DpiFileGroupTranslator interface to
    /// support reading via DPI messages.
    /// </summary>
    internal class DpiFileGroupDpiTranslator : DpiCommTranslator, IDpiFileGroupTranslator
    {
        #region Read and Interpret Number Of File Messages

        /// <summary>
        /// Gets the count of files for the file object class as one byte from a single blocking
        /// request; callers pass that count to ReadFilesInfo as numberOfFiles.
        /// </summary>
        public ResponseMessage<byte> ReadNumberOfFiles
                                (byte portNumber, bool virtualPort)
        {
            // SendSynchronous waits for the reply before returning, so this path has no progress
            // reporting, unlike the batch readers that take a ProgressTask.
            OnlineResponseMessage onlineReply
                = SendSynchronous(MessageReadNumberOfFiles(portNumber, virtualPort));

            // The reply is decoded as a single byte. Whether the exchange worked is read from the
            // returned ResultInfo, not from this method's control flow.
            return InterpretByteRead(onlineReply, null);
        }
        #endregion

        #region Creating and Using File Messages

        /// <summary>
        /// Class-wide request with instance 0, which addresses no single file. The readers below
        /// decode the same attribute number 2 on a file instance as that file's count of groups, so
        /// the instance number alone separates the two meanings.
        /// </summary>
        private DpiMessage MessageReadNumberOfFiles(byte portNumber, bool virtualPort)
        {
            DpiMessage message = new DpiMessage();

            message.ServiceType = DpiService.GenericService;
            message.Path = MessagePath(portNumber, virtualPort);
            message.ClassNumber = DpiClasses.FileObjectClass;
            message.InstanceNumber = 0;
            message.AttributeNumber = 2;

            return message;
        }
        #endregion

        #region Interfacing with Messaing Code to Read File Info

        /// <summary>
        /// Gathers names and/or descriptors and group counts for files 1 to numberOfFiles in one
        /// batch, and returns them keyed by file number. With getNames and getDefData both false,
        /// the reader queues no requests but still creates numberOfFiles blank entries.
        /// </summary>
        public ResponseMessage<SortedList<ushort, DpiFileGroupInfo>> ReadFilesInfo
                (byte portNumber, bool virtualPort, byte numberOfFiles,
                 bool getNames, bool getDefData, ProgressTask progressTask)
        {
            // A new reader per call matters because its per-file message count and its result list
            // are only ever added to. A reused reader would carry counts and entries over from the
            // earlier call.
            FileTextReader reader = new FileTextReader();
            ResponseMessage<List<DpiFileGroupInfo>> listResponse
                = reader.ReadFilesTexts(this, portNumber, virtualPort, numberOfFiles, getNames, getDefData, progressTask);

            // On failure the partly filled entries are dropped and only the ResultInfo is passed
            // on, so callers get a full sorted list or none.
            if (!listResponse.ResultInfo.IsSuccess)
            {
                return new ResponseMessage<SortedList<ushort, DpiFileGroupInfo>>(listResponse.ResultInfo);
            }
            else
            {
                // Capacity is preset to the entry count. Keys are added in rising order, so each
                // Add lands at the end of the SortedList without shifting earlier entries.
                SortedList<ushort, DpiFileGroupInfo> list
                        = new SortedList<ushort, DpiFileGroupInfo>(listResponse.ResponseData.Count);

                for (int iFile = 0; iFile < listResponse.ResponseData.Count; iFile++)
                {
                    // The key is the position plus one: entry 0 becomes file 1 and entry 4 becomes
                    // file 5, matching the file numbers the reader used in its instance numbers.
                    list.Add((ushort)(iFile + 1), listResponse.ResponseData[iFile]);
                }
                // The reader's receive timestamp is carried over, so the sorted result reports
                // when the batch came back.
                return new ResponseMessage<SortedList<ushort, DpiFileGroupInfo>>(list, listResponse.ReceiveTimeStamp);
            }
        }

        #endregion

        #region Creating and Using File Messages

        /// <summary>
        /// Asks for a file's name text. The instance is the file number times 0x0100 with a zero
        /// low byte, so file 3 gives 0x0300, and attribute 1 is what FileTextReader decodes as the
        /// name.
        /// </summary>
        private DpiMessage MessageReadFileText(byte portNumber, bool virtualPort, ushort fileNumber)
        {
            DpiMessage message = new DpiMessage();

            message.ServiceType = DpiService.GenericService;
            message.Path = MessagePath(portNumber, virtualPort);
            message.ClassNumber = DpiClasses.FileObjectClass;
            // In an unchecked context the ushort cast keeps only the low 16 bits, so file numbers
            // must stay below 256 for the product to fit; file 255 gives 0xFF00.
            message.InstanceNumber = (ushort)(0x0100 * fileNumber);
            message.AttributeNumber = 1;

            return message;
        }

        /// <summary>
        /// Uses the same file instance as the name request. FileTextReader decodes attribute 2 here
        /// as the file's group count and stores it in NumberElements.
        /// </summary>
        private DpiMessage MessageReadNumberOfGroups(byte portNumber, bool virtualPort, ushort fileNumber)
        {
            DpiMessage message = new DpiMessage();

            message.ServiceType = DpiService.GenericService;
            message.Path = MessagePath(portNumber, virtualPort);
            message.ClassNumber = DpiClasses.FileObjectClass;
            message.InstanceNumber = (ushort)(0x0100 * fileNumber);
            message.AttributeNumber = 2;

            return message;
        }

        /// <summary>
        /// Attribute 5 on the file instance. FileTextReader reaches this reply through its default
        /// case and casts the byte to DpiFileGroupDescriptor.
        /// </summary>
        private DpiMessage MessageReadFileDescriptor(byte portNumber, bool virtualPort, ushort fileNumber)
        {
            DpiMessage message = new DpiMessage();

            message.ServiceType = DpiService.GenericService;
            message.Path = MessagePath(portNumber, virtualPort);
            message.ClassNumber = DpiClasses.FileObjectClass;
            message.InstanceNumber = (ushort)(0x0100 * fileNumber);
            message.AttributeNumber = 5;

            return message;
        }

        #endregion

        #region Interfacing with Messaing Code to Read Group Info

        /// <summary>
        /// Group counterpart of ReadFilesInfo for one file. It returns names, descriptors and
        /// element counts for groups 1 to numberOfGroups, keyed by group number, or only a
        /// ResultInfo when the batch fails.
        /// </summary>
        public ResponseMessage<SortedList<ushort, DpiFileGroupInfo>> ReadGroupsInfo
                (byte portNumber, bool virtualPort, ushort fileNumber, byte numberOfGroups,
                 bool getNames, bool getDefData, ProgressTask progressTask)
        {
            // A fresh reader is built per call because its message count and entry list only grow.
            GroupTextReader reader = new GroupTextReader();
            ResponseMessage<List<DpiFileGroupInfo>> listResponse
                = reader.ReadGroupsTexts(this, portNumber, virtualPort, fileNumber, numberOfGroups, 
                                         getNames, getDefData, progressTask);

            // Any failure discards the gathered entries, as in ReadFilesInfo, so partial group
            // data never reaches the caller.
            if (!listResponse.ResultInfo.IsSuccess)
            {
                return new ResponseMessage<SortedList<ushort, DpiFileGroupInfo>>(listResponse.ResultInfo);
            }
            else
            {
                SortedList<ushort, DpiFileGroupInfo> list
                        = new SortedList<ushort, DpiFileGroupInfo>(listResponse.ResponseData.Count);

                for (int iGroup = 0; iGroup < listResponse.ResponseData.Count; iGroup++)
                {
                    // Group n sits at list index n - 1, so adding one restores the group number
                    // used in its request instance.
                    list.Add((ushort)(iGroup + 1), listResponse.ResponseData[iGroup]);
                }
                return new ResponseMessage<SortedList<ushort, DpiFileGroupInfo>>(list, listResponse.ReceiveTimeStamp);
            }
        }

        #endregion

        #region Creating and Using Group Messages

        /// <summary>
        /// Group requests add the group number to the file's base instance, so file 2 group 5 is
        /// 0x0205. The group number must stay below 0x100, otherwise it carries into the file byte:
        /// file 1 group 256 gives the same 0x0200 as file 2 group 0.
        /// </summary>
        private DpiMessage MessageReadGroupText
            (byte portNumber, bool virtualPort, ushort fileNumber, ushort groupNumber)
        {
            DpiMessage message = new DpiMessage();

            message.ServiceType = DpiService.GenericService;
            message.Path = MessagePath(portNumber, virtualPort);
            message.ClassNumber = DpiClasses.FileObjectClass;
            message.InstanceNumber = (ushort)(0x0100 * fileNumber + groupNumber);
            message.AttributeNumber = 1;

            return message;
        }

        /// <summary>
        /// Attribute 2 on a group instance. GroupTextReader stores this byte in NumberElements, and
        /// callers can pass it to ReadElementData as numberElements.
        /// </summary>
        private DpiMessage MessageReadNumberOfElements
            (byte portNumber, bool virtualPort, ushort fileNumber, ushort groupNumber)
        {
            DpiMessage message = new DpiMessage();

            message.ServiceType = DpiService.GenericService;
            message.Path = MessagePath(portNumber, virtualPort);
            message.ClassNumber = DpiClasses.FileObjectClass;
            message.InstanceNumber = (ushort)(0x0100 * fileNumber + groupNumber);
            message.AttributeNumber = 2;

            return message;
        }

        /// <summary>
        /// Attribute 5 on the group instance. GroupTextReader's default case casts its byte to
        /// DpiFileGroupDescriptor.
        /// </summary>
        private DpiMessage MessageReadGroupDescriptor
            (byte portNumber, bool virtualPort, ushort fileNumber, ushort groupNumber)
        {
            DpiMessage message = new DpiMessage();

            message.ServiceType = DpiService.GenericService;
            message.Path = MessagePath(portNumber, virtualPort);
            message.ClassNumber = DpiClasses.FileObjectClass;
            message.InstanceNumber = (ushort)(0x0100 * fileNumber + groupNumber);
            message.AttributeNumber = 5;

            return message;
        }
        #endregion

        #region Interfacing with Messaing Code to Read Element Data
        
        /// <summary>
        /// Reads elements 1 to numberElements of one group, each as a 16-bit value. ReadData's list
        /// is returned without rekeying, so element n is at index n - 1.
        /// </summary>
        public ResponseMessage<List<ushort>> ReadElementData
            (byte portNumber, bool virtualPort, ushort fileNumber, ushort groupNumber, byte numberElements, ProgressTask progressTask)
        {
            // Each call gets its own reader, which holds the owner reference for decoding.
            ElementDataReader reader = new ElementDataReader();

            return reader.ReadElementData
                    (this, portNumber, virtualPort, fileNumber, groupNumber, 
                     numberElements, progressTask);
        }
        #endregion

        #region Creating and Using Element Messages

        /// <summary>
        /// Element n is read from attribute 6 + n of the group instance. So element 1 is attribute
        /// 7, and file 1 group 2 element 3 is instance 0x0102, attribute 9.
        /// </summary>
        private DpiMessage MessageReadElementData
            (byte portNumber, bool virtualPort, ushort fileNumber, ushort groupNumber, byte elementNumber)
        {
            DpiMessage message = new DpiMessage();

            message.ServiceType = DpiService.GenericService;
            message.Path = MessagePath(portNumber, virtualPort);
            message.ClassNumber = DpiClasses.FileObjectClass;
            message.InstanceNumber = (ushort)(0x0100 * fileNumber + groupNumber);
            // The byte cast keeps the sum in range only for element numbers up to 249, where 6 +
            // 249 = 255.
            message.AttributeNumber = (byte)(0x06 + elementNumber);

            return message;
        }
        #endregion

        #region Read and Interpret Number Of Internal File Messages

        /// <summary>
        /// Counterpart of ReadNumberOfFiles for the internal device object class: one blocking
        /// request at instance 0, attribute 2, decoded as one byte.
        /// </summary>
        public ResponseMessage<byte> ReadIntnlNumberOfFiles
                                (byte portNumber, bool virtualPort)
        {
            OnlineResponseMessage onlineReply
                = SendSynchronous(MessageReadIntnlNumberOfFiles(portNumber, virtualPort));

            // Decoded the same way as the file object count; the ResultInfo carries any failure of
            // the exchange.
            return InterpretByteRead(onlineReply, null);
        }
        #endregion

        #region Creating and Using Internal File Messages

        /// <summary>
        /// Same shape as MessageReadNumberOfFiles, but aimed at InternalDeviceObjectClass, so it
        /// reads that class's separate tree.
        /// </summary>
        private DpiMessage MessageReadIntnlNumberOfFiles(byte portNumber, bool virtualPort)
        {
            DpiMessage message = new DpiMessage();

            message.ServiceType = DpiService.GenericService;
            message.Path = MessagePath(portNumber, virtualPort);
            message.ClassNumber = DpiClasses.InternalDeviceObjectClass;
            message.InstanceNumber = 0;
            message.AttributeNumber = 2;

            return message;
        }
        #endregion

        #region Interfacing with Messaing Code to Read Internal File Info

        /// <summary>
        /// Mirrors ReadFilesInfo over the internal device object class. It uses
        /// IntnlFileTextReader, whose name replies go through InterpretStringNRead instead of the
        /// fixed-length string read.
        /// </summary>
        public ResponseMessage<SortedList<ushort, DpiFileGroupInfo>> ReadIntnlFilesInfo
                (byte portNumber, bool virtualPort, byte numberOfFiles,
                 bool getNames, bool getDefData, ProgressTask progressTask)
        {
            // New reader per call, for the same reason as in ReadFilesInfo: its counter and entry
            // list only grow.
            IntnlFileTextReader reader = new IntnlFileTextReader();
            ResponseMessage<List<DpiFileGroupInfo>> listResponse
                = reader.ReadIntnlFilesTexts(this, portNumber, virtualPort, numberOfFiles, getNames, getDefData, progressTask);

            if (!listResponse.ResultInfo.IsSuccess)
            {
                return new ResponseMessage<SortedList<ushort, DpiFileGroupInfo>>(listResponse.ResultInfo);
            }
            else
            {
                SortedList<ushort, DpiFileGroupInfo> list
                        = new SortedList<ushort, DpiFileGroupInfo>(listResponse.ResponseData.Count);

                for (int iFile = 0; iFile < listResponse.ResponseData.Count; iFile++)
                {
                    // Keys start at 1, so each entry's key equals its internal file number.
                    list.Add((ushort)(iFile + 1), listResponse.ResponseData[iFile]);
                }
                return new ResponseMessage<SortedList<ushort, DpiFileGroupInfo>>(list, listResponse.ReceiveTimeStamp);
            }
        }

        #endregion

        #region Creating and Using Internal File Messages

        /// <summary>
        /// Internal file name request: instance is the file number times 0x0100, attribute 1, under
        /// InternalDeviceObjectClass.
        /// </summary>
        private DpiMessage MessageReadIntnlFileText(byte portNumber, bool virtualPort, ushort fileNumber)
        {
            DpiMessage message = new DpiMessage();

            message.ServiceType = DpiService.GenericService;
            message.Path = MessagePath(portNumber, virtualPort);
            message.ClassNumber = DpiClasses.InternalDeviceObjectClass;
            message.InstanceNumber = (ushort)(0x0100 * fileNumber);
            message.AttributeNumber = 1;

            return message;
        }

        /// <summary>
        /// Attribute 2 on an internal file instance. IntnlFileTextReader stores the reply byte in
        /// NumberElements as the file's group count.
        /// </summary>
        private DpiMessage MessageReadIntnlNumberOfGroups(byte portNumber, bool virtualPort, ushort fileNumber)
        {
            DpiMessage message = new DpiMessage();

            message.ServiceType = DpiService.GenericService;
            message.Path = MessagePath(portNumber, virtualPort);
            message.ClassNumber = DpiClasses.InternalDeviceObjectClass;
            message.InstanceNumber = (ushort)(0x0100 * fileNumber);
            message.AttributeNumber = 2;

            return message;
        }

        /// <summary>
        /// Attribute 5 on an internal file instance, handled by the default case of
        /// IntnlFileTextReader.
        /// </summary>
        private DpiMessage MessageReadIntnlFileDescriptor(byte portNumber, bool virtualPort, ushort fileNumber)
        {
            DpiMessage message = new DpiMessage();

            message.ServiceType = DpiService.GenericService;
            message.Path = MessagePath(portNumber, virtualPort);
            message.ClassNumber = DpiClasses.InternalDeviceObjectClass;
            message.InstanceNumber = (ushort)(0x0100 * fileNumber);
            message.AttributeNumber = 5;

            return message;
        }

        #endregion

        #region Interfacing with Messaing Code to Read Internal Group Info

        /// <summary>
        /// Mirrors ReadGroupsInfo over the internal device object class for one internal file,
        /// keyed by group number starting at 1.
        /// </summary>
        public ResponseMessage<SortedList<ushort, DpiFileGroupInfo>> ReadIntnlGroupsInfo
                (byte portNumber, bool virtualPort, ushort fileNumber, byte numberOfGroups,
                 bool getNames, bool getDefData, ProgressTask progressTask)
        {
            // Reader created per call, as its counter is increased rather than assigned.
            IntnlGroupTextReader reader = new IntnlGroupTextReader();
            ResponseMessage<List<DpiFileGroupInfo>> listResponse
                = reader.ReadIntnlGropusTexts(this, portNumber, virtualPort, fileNumber, numberOfGroups, 
                                         getNames, getDefData, progressTask);

            if (!listResponse.ResultInfo.IsSuccess)
            {
                return new ResponseMessage<SortedList<ushort, DpiFileGroupInfo>>(listResponse.ResultInfo);
            }
            else
            {
                SortedList<ushort, DpiFileGroupInfo> list
                        = new SortedList<ushort, DpiFileGroupInfo>(listResponse.ResponseData.Count);

                for (int iGroup = 0; iGroup < listResponse.ResponseData.Count; iGroup++)
                {
                    // Group n is stored under key n, matching the group byte of its request
                    // instance.
                    list.Add((ushort)(iGroup + 1), listResponse.ResponseData[iGroup]);
                }
                return new ResponseMessage<SortedList<ushort, DpiFileGroupInfo>>(list, listResponse.ReceiveTimeStamp);
            }
        }

        #endregion

        #region Creating and Using Internal Group Messages

        /// <summary>
        /// Internal group name request. The instance layout matches MessageReadGroupText, so the
        /// group number must stay below 0x100 here too.
        /// </summary>
        private DpiMessage MessageReadIntnlGroupText
            (byte portNumber, bool virtualPort, ushort fileNumber, ushort groupNumber)
        {
            DpiMessage message = new DpiMessage();

            message.ServiceType = DpiService.GenericService;
            message.Path = MessagePath(portNumber, virtualPort);
            message.ClassNumber = DpiClasses.InternalDeviceObjectClass;
            message.InstanceNumber = (ushort)(0x0100 * fileNumber + groupNumber);
            message.AttributeNumber = 1;

            return message;
        }

        /// <summary>
        /// Attribute 2 on an internal group instance, stored in NumberElements by
        /// IntnlGroupTextReader.
        /// </summary>
        private DpiMessage MessageReadIntnlNumberOfElements
            (byte portNumber, bool virtualPort, ushort fileNumber, ushort groupNumber)
        {
            DpiMessage message = new DpiMessage();

            message.ServiceType = DpiService.GenericService;
            message.Path = MessagePath(portNumber, virtualPort);
            message.ClassNumber = DpiClasses.InternalDeviceObjectClass;
            message.InstanceNumber = (ushort)(0x0100 * fileNumber + groupNumber);
            message.AttributeNumber = 2;

            return message;
        }

        /// <summary>
        /// Attribute 5 on an internal group instance, reached through the default case in
        /// IntnlGroupTextReader.
        /// </summary>
        private DpiMessage MessageReadIntnlGroupDescriptor
            (byte portNumber, bool virtualPort, ushort fileNumber, ushort groupNumber)
        {
            DpiMessage message = new DpiMessage();

            message.ServiceType = DpiService.GenericService;
            message.Path = MessagePath(portNumber, virtualPort);
            message.ClassNumber = DpiClasses.InternalDeviceObjectClass;
            message.InstanceNumber = (ushort)(0x0100 * fileNumber + groupNumber);
            message.AttributeNumber = 5;

            return message;
        }
        #endregion

        #region Interfacing with Messaing Code to Read Internal Element Data
        
        /// <summary>
        /// Mirrors ReadElementData for an internal group, with element n at list index n - 1.
        /// </summary>
        public ResponseMessage<List<ushort>> ReadIntnlElementData
            (byte portNumber, bool virtualPort, ushort fileNumber, ushort groupNumber, byte numberElements, ProgressTask progressTask)
        {
            // A fresh reader per call holds this translator as its owner while the batch runs.
            IntnlElementDataReader reader = new IntnlElementDataReader();

            return reader.ReadIntnlElementData
                    (this, portNumber, virtualPort, fileNumber, groupNumber, 
                     numberElements, progressTask);
        }
        #endregion

        #region Creating and Using Internal Element Messages

        /// <summary>
        /// Same instance and attribute arithmetic as MessageReadElementData (element 1 at attribute
        /// 7, element numbers up to 249 fit the byte), but under InternalDeviceObjectClass.
        /// </summary>
        private DpiMessage MessageReadIntnlElementData
            (byte portNumber, bool virtualPort, ushort fileNumber, ushort groupNumber, byte elementNumber)
        {
            DpiMessage message = new DpiMessage();

            message.ServiceType = DpiService.GenericService;
            message.Path = MessagePath(portNumber, virtualPort);
            message.ClassNumber = DpiClasses.InternalDeviceObjectClass;
            message.InstanceNumber = (ushort)(0x0100 * fileNumber + groupNumber);
            message.AttributeNumber = (byte)(0x06 + elementNumber);

            return message;
        }
        #endregion

        /// <summary>
        /// Batches name, descriptor and group-count requests for a run of files, and writes each
        /// decoded reply into the entry for its file. Each file's requests are queued together, so
        /// dividing the sent index by the per-file count finds the file; the attribute number then
        /// picks the field.
        /// </summary>
        private class FileTextReader : MultiMessage<DpiFileGroupInfo>
        {
            /// <summary>
            /// Set at the start of each read, so InterpretResponse can reach the owner's decoding
            /// helpers.
            /// </summary>
            DpiFileGroupDpiTranslator m_owner;
            /// <summary>
            /// Number of requests queued per file: 1 for a name and 2 for descriptor plus count, so
            /// 0, 1, 2 or 3. InterpretResponse divides by it to find the file index.
            /// </summary>
            int m_msgPerIndex;

            /// <summary>
            /// Builds the request list and the blank entries, sends the batch, and returns the
            /// entries with the batch's ResultInfo.
            /// </summary>
            public ResponseMessage<List<DpiFileGroupInfo>> ReadFilesTexts
                    (DpiFileGroupDpiTranslator owner, byte portNumber, bool virtualPort,
                     byte numberFiles, bool getNames, bool getDefData, ProgressTask progressTask)
            {
                m_owner = owner;

                List<OnlineMessage> listMessages = new List<OnlineMessage>();

                // The counter is increased, not assigned, which is why each call needs a fresh
                // reader.
                if (getNames)
                    m_msgPerIndex++;
                if (getDefData)
                    m_msgPerIndex += 2;

                // File numbers run from 1, since instance 0 is the class-wide address used for the
                // file count. A numberFiles of 0 queues nothing and creates no entries.
                for (int iFile = 1; iFile <= numberFiles; iFile++)
                {
                    if (getNames)
                    {
                        // The name request comes first for each file, but position within a file's
                        // run does not affect the division.
                        listMessages.Add(owner.MessageReadFileText(portNumber, virtualPort, (ushort)iFile));
                    }
                    if (getDefData)
                    {
                        // The descriptor is queued before the group count. Since the switch
                        // chooses the field by attribute number, only how many requests each file
                        // has matters, not their order.
                        listMessages.Add(owner.MessageReadFileDescriptor(portNumber, virtualPort, (ushort)iFile));
                        listMessages.Add(owner.MessageReadNumberOfGroups(portNumber, virtualPort, (ushort)iFile));
                    }
                    // One blank entry per file is added whether or not any request was queued, so
                    // m_allData index iFile - 1 belongs to file iFile before any reply is decoded.
                    m_allData.Add(new DpiFileGroupInfo());
                }
                // ReadData sends the batch over the owner's connection; the InterpretResponse
                // override below fills m_allData from the replies.
                ResponseMessage receiveMsg = ReadData(owner.Connection, listMessages, progressTask);

                // m_allData is returned with ReadData's ResultInfo even on failure; the public
                // caller then discards it.
                return new ResponseMessage<List<DpiFileGroupInfo>>
                        (receiveMsg.UserToken, receiveMsg.ResultInfo, m_allData, receiveMsg.ReceiveTimeStamp);
            }
            /// <summary>
            /// Turns one reply into a field of the matching entry. With both flags set, sent index
            /// 7 gives 7 / 3 = 2, the third file, and the attribute on the original message decides
            /// which field is set.
            /// </summary>
            protected override ResponseMessage<DpiFileGroupInfo> InterpretResponse
                    (OnlineResponseMessage onlineResponse, int messageSentIndex, out int listIndex)
            {
                int iFile = messageSentIndex / m_msgPerIndex;
                // Results are written straight into m_allData by file index, not through
                // listIndex, so listIndex is left at 0.
                listIndex = 0;

                // The original request, not the reply, supplies the attribute number, so the
                // reply's contents play no part in choosing the field.
                switch (((DpiMessage)onlineResponse.OriginalMessage).AttributeNumber)
                {
                    // Name is set only on success; a failed read leaves Name as the new
                    // DpiFileGroupInfo left it, and the failure is reported in the returned
                    // message.
                    case 0x01:  // ReadFileText attribute
                        ResponseMessage<string> message
                            = m_owner.InterpretStringRead(onlineResponse, 16, null);
                        if (message.ResultInfo.IsSuccess)
                        {
                            m_allData[iFile].Name = message.ResponseData;
                        }
                        // Each case wraps the typed result in a ResponseMessage<DpiFileGroupInfo>,
                        // so the per-message outcome goes back to the caller while the data stays
                        // in m_allData.
                        return new ResponseMessage<DpiFileGroupInfo>(message);

                    // The file's group count is stored in NumberElements, the same field that
                    // holds a group's element count in GroupTextReader.
                    case 0x02:  // ReadNumberOfGroups attribute                
                        ResponseMessage<byte> numb = m_owner.InterpretByteRead(onlineResponse, null);
                        if (numb.ResultInfo.IsSuccess)
                        {
                            m_allData[iFile].NumberElements = numb.ResponseData;
                        }
                        return new ResponseMessage<DpiFileGroupInfo>(numb);

                    // Every attribute other than 1 and 2 lands here. Attribute 5 is the only other
                    // one queued, so this is the descriptor reply, with its byte cast to
                    // DpiFileGroupDescriptor.
                    default:  // Read Descriptor attribute
                        ResponseMessage<byte> desc = m_owner.InterpretByteRead(onlineResponse, null);
                        if (desc.ResultInfo.IsSuccess)
                        {
                            m_allData[iFile].Descriptor = (DpiFileGroupDescriptor)desc.ResponseData;
                        }
                        return new ResponseMessage<DpiFileGroupInfo>(desc);
                }
            }
            /// <summary>
            /// Left empty, so this reader makes no progress updates through this hook.
            /// </summary>
            protected override void UpdateProgress(ProgressTask progressTask, double percentDone, int messagesReceived)
            {
            }
            /// <summary>
            /// Initialized on construction, so it already exists when ReadFilesTexts adds to it,
            /// even though it is declared last.
            /// </summary>
            List<DpiFileGroupInfo> m_allData = new List<DpiFileGroupInfo>();
        }

        /// <summary>
        /// Group counterpart of FileTextReader for one file. Requests for each group's name,
        /// descriptor and element count are queued together and decoded into one entry per group.
        /// </summary>
        private class GroupTextReader : MultiMessage<DpiFileGroupInfo>
        {
            DpiFileGroupDpiTranslator m_owner;
            /// <summary>
            /// Requests per group, from 0 to 3, counted the same way as in FileTextReader.
            /// </summary>
            int m_msgPerIndex;

            /// <summary>
            /// The fileNumber stays fixed for the whole batch; only the group byte of the instance
            /// changes.
            /// </summary>
            public ResponseMessage<List<DpiFileGroupInfo>> ReadGroupsTexts
                    (DpiFileGroupDpiTranslator owner, byte portNumber, bool virtualPort,
                     ushort fileNumber, byte numberOfGroups, bool getNames, bool getDefData, ProgressTask progressTask)
            {
                m_owner = owner;

                // Increment-only, so ReadGroupsInfo builds a new reader for each call.
                if (getNames)
                    m_msgPerIndex++;
                if (getDefData)
                    m_msgPerIndex += 2;

                List<OnlineMessage> listMessages = new List<OnlineMessage>();

                // Group numbers start at 1; a numberOfGroups of 0 leaves both the request list and
                // m_allData empty.
                for (int iGroup = 1; iGroup <= numberOfGroups; iGroup++)
                {
                    if (getNames)
                    {
                        listMessages.Add(owner.MessageReadGroupText(portNumber, virtualPort, fileNumber, (ushort)iGroup));
                    }
                    if (getDefData)
                    {
                        // Descriptor before element count, though the switch below picks the field
                        // by attribute, not by position.
                        listMessages.Add(owner.MessageReadGroupDescriptor(portNumber, virtualPort, fileNumber, (ushort)iGroup));
                        listMessages.Add(owner.MessageReadNumberOfElements(portNumber, virtualPort, fileNumber, (ushort)iGroup));
                    }
                    // Entry iGroup - 1 stands for group iGroup and exists before any reply
                    // arrives.
                    m_allData.Add(new DpiFileGroupInfo());
                }
                // The batch is sent once; decoding goes through the InterpretResponse override
                // below.
                ResponseMessage receiveMsg = ReadData(owner.Connection, listMessages, progressTask);

                return new ResponseMessage<List<DpiFileGroupInfo>>
                        (receiveMsg.UserToken, receiveMsg.ResultInfo, m_allData, receiveMsg.ReceiveTimeStamp);
            }
            protected override ResponseMessage<DpiFileGroupInfo> InterpretResponse
                    (OnlineResponseMessage onlineResponse, int messageSentIndex, out int listIndex)
            {
                listIndex = 0;
                // With only getDefData set there are 2 requests per group, so sent index 5 maps to
                // group index 2, which is group 3.
                int iGroup = messageSentIndex / m_msgPerIndex;

                // Field choice comes from the attribute of the sent message, matching the three
                // request kinds queued above.
                switch (((DpiMessage)onlineResponse.OriginalMessage).AttributeNumber)
                {
                    case 0x01:  // ReadGroupText attribute
                        // Group names use the same string decoding as file names, and are stored
                        // only when the read succeeds.
                        ResponseMessage<string> message
                            = m_owner.InterpretStringRead(onlineResponse, 16, null);
                        if (message.ResultInfo.IsSuccess)
                        {
                            m_allData[iGroup].Name = message.ResponseData;
                        }
                        return new ResponseMessage<DpiFileGroupInfo>(message);

                    // The group's element count is stored in NumberElements.
                    case 0x02:  // ReadNumberOfElements attribute                
                        ResponseMessage<byte> numb = m_owner.InterpretByteRead(onlineResponse, null);
                        if (numb.ResultInfo.IsSuccess)
                        {
                            m_allData[iGroup].NumberElements = numb.ResponseData;
                        }
                        return new ResponseMessage<DpiFileGroupInfo>(numb);

                    // Handles attribute 5, the only other attribute queued, casting its byte to
                    // the descriptor type.
                    default:  // ReadGroupDescriptor attribute
                        ResponseMessage<byte> desc = m_owner.InterpretByteRead(onlineResponse, null);
                        if (desc.ResultInfo.IsSuccess)
                        {
                            m_allData[iGroup].Descriptor = (DpiFileGroupDescriptor)desc.ResponseData;
                        }
                        return new ResponseMessage<DpiFileGroupInfo>(desc);
                }
            }
            /// <summary>
            /// No progress updates are made from here.
            /// </summary>
            protected override void UpdateProgress(ProgressTask progressTask, double percentDone, int messagesReceived)
            {
            }
            /// <summary>
            /// Created with the reader and added to once per group.
            /// </summary>
            List<DpiFileGroupInfo> m_allData = new List<DpiFileGroupInfo>();
        }

        /// <summary>
        /// Reads one 16-bit value per element. Unlike the text readers it keeps no list of its own
        /// and returns what ReadData gathers.
        /// </summary>
        private class ElementDataReader : MultiMessage<ushort>
        {
            /// <summary>
            /// Holds the translator so InterpretResponse can call InterpretBaseDpi.
            /// </summary>
            DpiFileGroupDpiTranslator m_owner;

            public ResponseMessage<List<ushort>> ReadElementData
                (DpiFileGroupDpiTranslator owner, byte portNumber, bool virtualPort, 
                 ushort fileNumber, ushort groupNumber, byte numberElements, ProgressTask progressTask)
            {
                m_owner = owner;

                List<OnlineMessage> listMessages = new List<OnlineMessage>();

                // Elements run from 1 to numberElements, each request built by the owner with
                // attribute 6 + element number.
                for (int iElement = 1; iElement <= numberElements; iElement++)
                {
                    listMessages.Add(owner.MessageReadElementData(portNumber, virtualPort, fileNumber, groupNumber, (byte)iElement));
                }
                // ReadData's typed result is returned as is, so its list and ResultInfo reach
                // ReadElementData's caller directly.
                return ReadData(owner.Connection, listMessages, progressTask);
            }
            protected override ResponseMessage<ushort> InterpretResponse
                    (OnlineResponseMessage response, int messageSentIndex, out int listIndex)
            {
                // listIndex equals the sent index, so element n's value is placed at position n -
                // 1, in the order the requests were queued.
                listIndex = messageSentIndex;

                int offsetFragment = 0;

                // InterpretBaseDpi checks the reply and sets offsetFragment, which then marks
                // where the value is read. Only its ResultInfo and that offset are used, not its
                // typed value.
                ResultInfo infoOutFrag = m_owner.InterpretBaseDpi<int>(response, null, 4, ref offsetFragment).ResultInfo;

                // A failed check returns before any bytes are read from ResponseData.
                if (!infoOutFrag.IsSuccess)
                {
                    return new ResponseMessage<ushort>(infoOutFrag);
                }
                else
                {
                    // BitConverter reads two bytes starting at offsetFragment, in the machine's
                    // byte order.
                    return new ResponseMessage<ushort>
                            (null, infoOutFrag, 
                             BitConverter.ToUInt16(response.ResponseData, offsetFragment), 
                             response.ReceiveTimeStamp);
                }
            }
            /// <summary>
            /// Empty, so no progress updates come from this reader.
            /// </summary>
            protected override void UpdateProgress(ProgressTask progressTask, double percentDone, int messagesReceived)
            {
            }
        }

        /// <summary>
        /// Internal-class version of FileTextReader: same request layout and per-file division,
        /// with names decoded by InterpretStringNRead.
        /// </summary>
        private class IntnlFileTextReader : MultiMessage<DpiFileGroupInfo>
        {
            DpiFileGroupDpiTranslator m_owner;
            /// <summary>
            /// Per-file request count from 0 to 3, used as the divisor in InterpretResponse.
            /// </summary>
            int m_msgPerIndex;

            /// <summary>
            /// Builds and sends the internal file batch and returns the filled entries with the
            /// batch result.
            /// </summary>
            public ResponseMessage<List<DpiFileGroupInfo>> ReadIntnlFilesTexts
                    (DpiFileGroupDpiTranslator owner, byte portNumber, bool virtualPort,
                     byte numberFiles, bool getNames, bool getDefData, ProgressTask progressTask)
            {
                m_owner = owner;

                // Increment-only, so ReadIntnlFilesInfo creates a new reader each time.
                if (getNames)
                    m_msgPerIndex++;
                if (getDefData)
                    m_msgPerIndex += 2;

                List<OnlineMessage> listMessages = new List<OnlineMessage>();

                for (int iFile = 1; iFile <= numberFiles; iFile++)
                {
                    // Requests per file stay contiguous, which the division in InterpretResponse
                    // depends on.
                    if (getNames)
                    {
                        listMessages.Add(owner.MessageReadIntnlFileText(portNumber, virtualPort, (ushort)iFile));
                    }
                    if (getDefData)
                    {
                        listMessages.Add(owner.MessageReadIntnlFileDescriptor(portNumber, virtualPort, (ushort)iFile));
                        listMessages.Add(owner.MessageReadIntnlNumberOfGroups(portNumber, virtualPort, (ushort)iFile));
                    }
                    // Entry iFile - 1 is created for internal file iFile before the batch is sent.
                    m_allData.Add(new DpiFileGroupInfo());
                }
                // One send for all queued internal file requests.
                ResponseMessage receiveMsg = ReadData(owner.Connection, listMessages, progressTask);

                return new ResponseMessage<List<DpiFileGroupInfo>>
                        (receiveMsg.UserToken, receiveMsg.ResultInfo, m_allData, receiveMsg.ReceiveTimeStamp);
            }
            protected override ResponseMessage<DpiFileGroupInfo> InterpretResponse
                    (OnlineResponseMessage onlineResponse, int messageSentIndex, out int listIndex)
            {
                listIndex = 0;
                // Index division as in FileTextReader: names only gives 1 request per file, so
                // sent index 4 is file index 4, the fifth file.
                int iFile = messageSentIndex / m_msgPerIndex;

                switch (((DpiMessage)onlineResponse.OriginalMessage).AttributeNumber)
                {
                    case 0x01:  // ReadFileText attribute
                        // InterpretStringNRead takes no length argument, unlike the 16 passed for
                        // the file object class names.
                        ResponseMessage<string> message = m_owner.InterpretStringNRead(onlineResponse, null);
                        if (message.ResultInfo.IsSuccess)
                        {
                            m_allData[iFile].Name = message.ResponseData;
                        }
                        return new ResponseMessage<DpiFileGroupInfo>(message);

                    // The internal file's group count goes into NumberElements.
                    case 0x02:  // ReadNumberOfGroups attribute                
                        ResponseMessage<byte> numb = m_owner.InterpretByteRead(onlineResponse, null);
                        if (numb.ResultInfo.IsSuccess)
                        {
                            m_allData[iFile].NumberElements = numb.ResponseData;
                        }
                        return new ResponseMessage<DpiFileGroupInfo>(numb);

                    // Attribute 5 is the only other queued attribute, so its byte is taken as the
                    // descriptor.
                    default:  // Read Descriptor attribute
                        ResponseMessage<byte> desc = m_owner.InterpretByteRead(onlineResponse, null);
                        if (desc.ResultInfo.IsSuccess)
                        {
                            m_allData[iFile].Descriptor = (DpiFileGroupDescriptor)desc.ResponseData;
                        }
                        return new ResponseMessage<DpiFileGroupInfo>(desc);
                }
            }
            /// <summary>
            /// No progress updates through this hook.
            /// </summary>
            protected override void UpdateProgress(ProgressTask progressTask, double percentDone, int messagesReceived)
            {
            }
            /// <summary>
            /// Filled per internal file and returned by ReadIntnlFilesTexts.
            /// </summary>
            List<DpiFileGroupInfo> m_allData = new List<DpiFileGroupInfo>();
        }

        /// <summary>
        /// Internal-class version of GroupTextReader for the groups of one internal file.
        /// </summary>
        private class IntnlGroupTextReader : MultiMessage<DpiFileGroupInfo>
        {
            DpiFileGroupDpiTranslator m_owner;
            /// <summary>
            /// Requests per group, from 0 to 3.
            /// </summary>
            int m_msgPerIndex;

            /// <summary>
            /// Same flow as ReadGroupsTexts, but with internal group requests.
            /// </summary>
            public ResponseMessage<List<DpiFileGroupInfo>> ReadIntnlGropusTexts
                    (DpiFileGroupDpiTranslator owner, byte portNumber, bool virtualPort,
                     ushort fileNumber, byte numberOfGroups, bool getNames, bool getDefData, ProgressTask progressTask)
            {
                m_owner = owner;

                // Increment-only, so ReadIntnlGroupsInfo uses a new reader per call.
                if (getNames)
                    m_msgPerIndex++;
                if (getDefData)
                    m_msgPerIndex += 2;

                List<OnlineMessage> listMessages = new List<OnlineMessage>();

                // Group numbers start at 1 and share the fixed internal fileNumber.
                for (int iGroup = 1; iGroup <= numberOfGroups; iGroup++)
                {
                    if (getNames)
                    {
                        listMessages.Add(owner.MessageReadIntnlGroupText(portNumber, virtualPort, fileNumber, (ushort)iGroup));
                    }
                    if (getDefData)
                    {
                        listMessages.Add(owner.MessageReadIntnlGroupDescriptor(portNumber, virtualPort, fileNumber, (ushort)iGroup));
                        listMessages.Add(owner.MessageReadIntnlNumberOfElements(portNumber, virtualPort, fileNumber, (ushort)iGroup));
                    }
                    m_allData.Add(new DpiFileGroupInfo());
                }
                // A single batch send; replies are decoded by the override below into m_allData.
                ResponseMessage receiveMsg = ReadData(owner.Connection, listMessages, progressTask);

                return new ResponseMessage<List<DpiFileGroupInfo>>
                        (receiveMsg.UserToken, receiveMsg.ResultInfo, m_allData, receiveMsg.ReceiveTimeStamp);
            }
            protected override ResponseMessage<DpiFileGroupInfo> InterpretResponse
                    (OnlineResponseMessage onlineResponse, int messageSentIndex, out int listIndex)
            {
                listIndex = 0;
                // With both flags set, sent index 4 gives 4 / 3 = 1, so the reply belongs to group
                // 2.
                int iGroup = messageSentIndex / m_msgPerIndex;

                switch (((DpiMessage)onlineResponse.OriginalMessage).AttributeNumber)
                {
                    case 0x01:  // ReadGroupText attribute
                        // Names are decoded by InterpretStringNRead, as in IntnlFileTextReader.
                        ResponseMessage<string> message = m_owner.InterpretStringNRead(onlineResponse, null);
                        if (message.ResultInfo.IsSuccess)
                        {
                            m_allData[iGroup].Name = message.ResponseData;
                        }
                        return new ResponseMessage<DpiFileGroupInfo>(message);

                    // The internal group's element count is stored in NumberElements.
                    case 0x02:  // ReadNumberOfElements attribute                
                        ResponseMessage<byte> numb = m_owner.InterpretByteRead(onlineResponse, null);
                        if (numb.ResultInfo.IsSuccess)
                        {
                            m_allData[iGroup].NumberElements = numb.ResponseData;
                        }
                        return new ResponseMessage<DpiFileGroupInfo>(numb);

                    // Any other attribute is treated as the descriptor byte.
                    default:  // ReadGroupDescriptor attribute
                        ResponseMessage<byte> desc = m_owner.InterpretByteRead(onlineResponse, null);
                        if (desc.ResultInfo.IsSuccess)
                        {
                            m_allData[iGroup].Descriptor = (DpiFileGroupDescriptor)desc.ResponseData;
                        }
                        return new ResponseMessage<DpiFileGroupInfo>(desc);
                }
            }
            /// <summary>
            /// No progress updates through this hook.
            /// </summary>
            protected override void UpdateProgress(ProgressTask progressTask, double percentDone, int messagesReceived)
            {
            }
            /// <summary>
            /// One entry per internal group, created before the batch is sent.
            /// </summary>
            List<DpiFileGroupInfo> m_allData = new List<DpiFileGroupInfo>();
        }

        /// <summary>
        /// Internal counterpart of ElementDataReader, with the same per-element decoding.
        /// </summary>
        private class IntnlElementDataReader : MultiMessage<ushort>
        {
            /// <summary>
            /// Owner reference used for decoding replies.
            /// </summary>
            DpiFileGroupDpiTranslator m_owner;

            /// <summary>
            /// Queues one request per element of the internal group and returns ReadData's list.
            /// </summary>
            public ResponseMessage<List<ushort>> ReadIntnlElementData
                (DpiFileGroupDpiTranslator owner, byte portNumber, bool virtualPort,
                 ushort fileNumber, ushort groupNumber, byte numberElements, ProgressTask progressTask)
            {
                m_owner = owner;

                List<OnlineMessage> listMessages = new List<OnlineMessage>();

                // Elements 1 to numberElements map to attributes 7 and upward on the group
                // instance.
                for (int iElement = 1; iElement <= numberElements; iElement++)
                {
                    listMessages.Add(owner.MessageReadIntnlElementData(portNumber, virtualPort, fileNumber, groupNumber, (byte)iElement));
                }
                // ReadData's result goes back unchanged.
                return ReadData(owner.Connection, listMessages, progressTask);
            }
            protected override ResponseMessage<ushort> InterpretResponse
                    (OnlineResponseMessage response, int messageSentIndex, out int listIndex)
            {
                // Sent index equals list position, keeping element values in request order.
                listIndex = messageSentIndex;

                int offsetFragment = 0;

                // Only the ResultInfo and the offset set through the ref argument are used.
                ResultInfo infoOutFrag = m_owner.InterpretBaseDpi<int>(response, null, 4, ref offsetFragment).ResultInfo;

                if (!infoOutFrag.IsSuccess)
                {
                    return new ResponseMessage<ushort>(infoOutFrag);
                }
                else
                {
                    // BitConverter reads two bytes at offsetFragment in the machine's byte order.
                    return new ResponseMessage<ushort>
                            (null, infoOutFrag, 
                             BitConverter.ToUInt16(response.ResponseData, offsetFragment), 
                             response.ReceiveTimeStamp);
                }
            }
            /// <summary>
            /// Empty, so no progress updates are made here.
            /// </summary>
            protected override void UpdateProgress(ProgressTask progressTask, double percentDone, int messagesReceived)
            {
            }
        }

        /// <summary>
        /// Only used to clone the object, not to duplicate with independent data.  So
        /// any data should not be cleared.
        /// </summary>
        protected override Translator CloneWithoutData()
        {
            // The translator declares no fields, and every reader is created inside the call that
            // uses it, so nothing needs carrying into the new instance here.
            return new DpiFileGroupDpiTranslator();
        }
    }
}

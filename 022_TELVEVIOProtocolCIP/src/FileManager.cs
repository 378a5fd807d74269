using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace TELVEVIO.Protocol.CIP  
{

    /// <summary>
    /// Module that perform FileManager operations.
    /// This class use the lowest level to communicate
    /// and an implementation for ICIPTransport interface.
    /// Any module that wants use this file manager
    /// must pass an implementation of ICIPTransport interface.
    /// </summary>
    public class FileManager
    {


        /// <summary>
        /// Construtor only for internal use ou for initialize
        /// </summary>
        public FileManager()
        {
        }

        /// <summary>
        /// Construtor with a send driver
        /// </summary>
        /// <param name="transport">CIPTransport Driver</param>
        public FileManager(ICIPTransport transport) 
        {
            TransportDriver = transport;
        }

        /// <summary>
        /// CIPTransport Driver 
        /// </summary>
        public ICIPTransport TransportDriver
        {
            get;
            set;
        }


        #region Private_API

        /// <summary>
        /// This function abstract the command FileMount and glue
        /// the duplicate session to make the implementation 
        /// control the session number.
        /// </summary>
        /// <param name="sessionID">Return the session identification number</param>
        /// <returns>Any error ocurred. Zero if success.</returns>
        public uint Mount(out uint sessionID)
        {

            uint status = FileManagerConstants.Error_General;
            sessionID = 0;

            //Try mount.
            uint localSessionID = 0;
            // The first mount may fail because a directory find is still open on the controller;
            // that find is reset and the mount is tried once more. A find still pending after that
            // second try is returned to the caller as it stands.
            status = Internal_Mount(out localSessionID);

            //FileDirectoryEntryIsLast case. This can
            //happening if the user send Dir command and
            //after that FileMount command or if the 
            //transport driver wants to dir files
            //insist on send mount until get sucessfull
            //mount.
            if (status == FileManagerConstants.Error_Find_GoingOn)
            {

                //Finish the Dir.
                status = Internal_FindReset();

                //Get session again
                status = Internal_Mount(out localSessionID);
            }

            //Duplicate session
            if (status == FileManagerConstants.Error_Duplicate_Session)
            {

                //Unmount the old session
                status = Internal_UnMount(localSessionID);

                //Mount a new session
                if (status == 0)
                {
                    // This runs only when the unmount succeeded. If it did not, the unmount status
                    // is returned and sessionID stays 0.
                    status = Internal_Mount(out localSessionID);
                }
            }

            //Return the session if everything is ok.
            if (status == 0)
            {
                // sessionID is set only on full success. On every failure path the caller sees 0.
                sessionID = localSessionID;
            }


            return status;

        }



        /// <summary>
        /// FileUnMount command
        /// This should be called when the user
        /// wants close the session or after a FileMount
        /// (before the user start to communicate with
        /// right session identification number).
        /// This function abstract the command FileUnMount.
        /// </summary>
        /// <param name="sessionID">Session identification number</param>
        /// <returns>Any error ocurred. Zero if success.</returns>
        public uint UnMount(uint sessionID)
        {
            return Internal_UnMount(sessionID);
        }

        /// <summary>
        /// Find all files and folders matching the option in the pattern.
        /// For file all inside the directory.
        /// For directory all the list should not return the
        /// list of files if the match  
        /// The find entry routine uses the POT value from the previous 
        /// call locate the next matching name.
        /// The message contains the Pattern string 
        /// (space padded to 140 characters), which can contain 
        /// search wildcard characters like the asterisk ( * ).
        /// </summary>
        /// <param name="option">Match Pattern</param>
        /// <param name="names">List of names found</param>
        /// <returns>Any error ocurred. Zero if success</returns>
        public uint FindAll(string option, out List<string> names)
        {

            // names always starts as an empty list, so callers never get null even when the find
            // fails.
            names = new List<string>();
            uint pot = 0;
            uint flags = 0;
            ulong timestampCreate = 0, timestampLastAccess = 0, timestampLastWrite = 0, fielsize = 0, uniqueID = 0;
            uint crc = 0;
            string name = "";

            // The entry returned by FindFirst is added to names first; the FindNext results
            // follow it. With one match, the list holds that one name.
            uint status = FindFirst(option, out pot, out flags, out timestampCreate, out timestampLastAccess, out timestampLastWrite, out fielsize, out uniqueID, out crc, out name);

            //Not finished case close and start again
            if (status == FileManagerConstants.Error_Duplicate_Find)
            {

                status = FindClose(pot);

                if (status != 0) { return status; }

                status = FindFirst(option, out pot, out flags, out timestampCreate, out timestampLastAccess, out timestampLastWrite, out fielsize, out uniqueID, out crc, out name);
                if (status != 0)
                {
                    return status;
                }
            }

            //Save first name
            if (status == 0)
            {
                names.Add(name);
            }

            // The loop has no count limit. It ends only when FindNext returns a non-zero status,
            // and that status is the normal end-of-list signal.
            while (true)
            {

                //Add name next name                
                status = FindNext(pot, out flags, out timestampCreate, out timestampLastAccess, out timestampLastWrite, out fielsize, out uniqueID, out crc, out name);

                //No more data
                if (status != 0)
                {
                    break;
                }

                //Save next name
                names.Add(name);

            }

            //Stop the find loop
            FindClose(pot);

            //If is finished return lenght > 0
            if (names.Count > 0)
            {
                status = 0;
            }

            return status;

        }

        /// <summary>
        /// Create a file, or overwrite the file if it exists.
        /// </summary>
        /// <param name="name">File name</param>
        /// <param name="handle">Handle reference number for next commands</param>
        /// <param name="option">See values on FileManagerConstants</param>
        /// <returns>Any error ocurred. Zero if sucessful</returns>
        public uint CreateFile(string name, out uint handle, uint option)
        {

            uint status = FileManagerConstants.Error_General;
            handle = 0;

            //Values
            uint accessFlags = FileManagerConstants.FileAccess_ReadWrite;
            uint shareMode = FileManagerConstants.FileShareMode_None;
            uint security = FileManagerConstants.FileSecurity_None;
            uint attributes = FileManagerConstants.FileFlagAttribute_Archive;
            uint compressed = FileManagerConstants.FileCompression_No;


            //Try create first
            status = CreateFile(name, accessFlags, shareMode, security,
                                    option, attributes, compressed,out handle);


            //Duplicate Create
            if (status == FileManagerConstants.Error_Duplicate_Create)
            {

                //Close the old handle
                status = Close(handle);


                //Send create command again.
                if (status == 0)
                {
                    status = CreateFile(name, accessFlags, shareMode, security,
                                    option, attributes, compressed,out handle);
                }
            }

            return status;


        }

        /// <summary>
        /// Close a file by its handle.
        /// </summary>
        /// <param name="handle">Hande of file</param>
        /// <returns>Any error ocurred Zero if sucessful</returns>
        public uint CloseFile(uint handle)
        {

            uint status = FileManagerConstants.Error_General;
            status = Close(handle);
            return status;

        }





        /// <summary>
        /// Read a file by its handle.
        /// </summary>
        /// <param name="handle">Handle of file</param>
        /// <param name="data">Data read</param>
        /// <returns>Any error ocurred Zero if sucessful</returns>
        public uint ReadFile(uint handle, out byte[] data)
        {
            data = new byte[0];
            byte[] chunk = null;
            List<byte[]> chunks = new List<byte[]>();
            ushort bytesRead = 0;

            uint status = FileManagerConstants.Error_General;

            // A file whose size is an exact multiple of 300 needs one more read that returns 0
            // bytes before the loop stops.
            do
            {
                status = Internal_Read(handle, FileManagerConstants.FILE_TRANSFER_CHUNK_SIZE,
                    out bytesRead, out chunk);

                // On a read error, the chunks already read are still joined into data, and the
                // error status is returned with them.
                if (status != 0) { break; }

                if (chunk != null)
                {
                    chunks.Add(chunk);
                }

            } while (bytesRead >= FileManagerConstants.FILE_TRANSFER_CHUNK_SIZE && bytesRead > 0);

            if (chunks.Count > 0)
            {

                // ChunksToArray returns null when every chunk is empty, so data can become null
                // here even though it started as an empty array.
                data = ChunksToArray(chunks);

            }


            return status;


        }


        /// <summary>
        /// Write a file specfied by a handle.
        /// </summary>
        /// <param name="handle">Handle</param>
        /// <param name="data">Source data</param>
        /// <returns>Any error ocurred. Zero if success</returns>
        public uint WriteFile(uint handle, byte[] data)
        {

            //reject empty 
            if (data != null && data.Length == 0)
            {
                return 0;
            }

            uint status = FileManagerConstants.Error_General;
            int iteration = 0, currentChunkLen = 0;



            // Sends data in chunks of up to 300 bytes. Example: 650 bytes go out as 300, 300 and
            // 50, at offsets 0, 300 and 600.
            while (iteration < data.Length)
            {

                //Get next chunk length
                currentChunkLen = data.Length - iteration;
                if (currentChunkLen > FileManagerConstants.FILE_TRANSFER_CHUNK_SIZE)
                {
                    currentChunkLen = FileManagerConstants.FILE_TRANSFER_CHUNK_SIZE;
                }

                ushort bytesWriten = 0;
                byte[] chunk = new byte[currentChunkLen];

                //The next chunk 
                Buffer.BlockCopy(data, iteration, chunk, 0, currentChunkLen);

                status = Internal_Write(handle, (ushort)currentChunkLen,
                    chunk, out bytesWriten);

                // A short write stops the transfer and returns an error status, so the caller
                // can tell a partial write from a full one by the status alone.
                if (status != 0 || bytesWriten != currentChunkLen)
                {
                    if (status == 0)
                    {
                        status = FileManagerConstants.Error_General;
                    }
                    break;
                }

                //Next iteration
                iteration = iteration + currentChunkLen;

            }

            return status;
        }



        /// <summary>
        /// Parse a XML directory service result and pull out
        /// the folders inside that XML.
        /// </summary>
        /// <param name="xml">XML directory service result</param>
        /// <returns>List of names or an empty list if fail</returns>
        public string[] ParseXMLFolders(string xml)
        {

            List<string> files = new List<string>();

            XElement xelement = XElement.Parse(xml);
            IEnumerable<String> folders =
                from folder in xelement.Elements()
                where folder.Name == "Folder"
                select folder.Value;

            if (folders != null)
            {
                foreach (String folder in folders)
                {

                    files.Add(folder.Trim());
                }
            }


            return files.ToArray();
        }


        /// <summary>
        /// Parse a XML directory service result and pull out
        /// the files inside that XML.
        /// </summary>
        /// <param name="xml">XML directory service result</param>
        /// <returns>List of names or an empty list if fail</returns>
        public string[] ParseXMLFiles(string xml)
        {

            List<string> names = new List<string>();

            XElement xelement = XElement.Parse(xml);
            IEnumerable<XElement> files =
                from file in xelement.Elements()
                where file.Name == "File"
                select file;

            if (files != null)
            {
                foreach (XElement file in files)
                {
                    XElement name = file.Element("Name");
                    if (name != null)
                    {
                        names.Add(name.Value.Trim());
                    }
                }
            }


            return names.ToArray();
        }


        #endregion

        #region Internal_API

        /// <summary>
        /// This function implement the FileMount command.
        /// This happen when one module want start to communicate with 
        /// the controller.
        /// </summary>
        /// <param name="sessionID">Return the session identification number</param>
        /// <returns>Any error ocurred. Zero if success.</returns>
        public uint Internal_Mount(out uint sessionID)
        {

            uint status = FileManagerConstants.Error_General;

            if (TransportDriver == null)
            {
                throw new NullReferenceException();
            }

            sessionID = 0;


            //Send data to the comm lib to communicate with
            //implementation comm lib. 
            CIPResponse response = TransportDriver.SendMessage(CIPServices.FileMount, FileManagerConstants.FileManagerClass, 1, FileManagerConstants.FileManagerInstance, null);

            //Get values
            if (response.Status == 0 && response.ResponseData != null)
            {
                CIPStreamReader reader = new CIPStreamReader(response.ResponseData);
                sessionID = reader.ReadUInt32();
                status = 0;
            }
            else
                //Error Cases
                if (response.ErrorCode == 0x1F)
                {

                    //Not finished case. Need do a FileDirectoryEntry 
                    // until return FileDirectoryEntryIsLast status code
                    // ou finish the wizard.
                    if (response.AdditionalStatus == 0x8004)
                    {
                        status = FileManagerConstants.Error_Find_GoingOn;
                    }

                //This happen when a session is already 
				//open.
					
					else if (response.AdditionalStatus == 0x8005) {
						// The duplicate reply still holds the open session number, and Mount needs
						// it to unmount that session. A null ResponseData makes the reader below
						// fail.
						status = FileManagerConstants.Error_Duplicate_Session;
					
						//This is not a real error, parse the 
						//session id
						CIPStreamReader reader = new CIPStreamReader(response.ResponseData);
						sessionID = reader.ReadUInt32();
					
				}

            }

            return status;

        }

        /// <summary>
        /// This function implement the FileUnMount command.
        /// The session identification number obtained from
        /// the commmand FileMount need to be passed to comm lib.
        /// </summary>
        /// <param name="sessionID">Session identification number</param>
        /// <returns>Any error ocurred. Zero if success.</returns>
        private uint Internal_UnMount(uint sessionID)
        {

            uint status = FileManagerConstants.Error_General;

            if (TransportDriver == null)
            {
                throw new NullReferenceException();
            }

            //Data
            CIPStreamWriter writer = new CIPStreamWriter();
            writer.Write(sessionID);


            //Send data to the comm lib to communicate with
            //implementation comm lib. 
            CIPResponse response = TransportDriver.SendMessage(CIPServices.FileUnMount, FileManagerConstants.FileManagerClass, 1, FileManagerConstants.FileManagerInstance, writer.ToBytes());

            //Get values
            if (response.Status == 0)
            {
                status = 0;
            }


            return status;

        }



        /// <summary>
        /// This function implement the command FileSave.
        /// </summary>
        /// <param name="restoreOption">Option Save or without. See File_Manager constants for choose one option.</param>
        /// <param name="timestamp">Actual timestamp</param>
        /// <param name="filename">File name - DATALOG or RECIPE</param>
        /// <returns>Status if success or error</returns>
        public int Save(ushort restoreOption, ulong timestamp, string filename)
        {

            if (TransportDriver == null)
            {
                throw new NullReferenceException();
            }

            //Data
            CIPStreamWriter writer = new CIPStreamWriter();
            writer.Write(restoreOption);
            writer.Write(timestamp);
            writer.Write(restoreOption);
            writer.Write(filename);



            //Send data to the comm lib to communicate with
            //implementation comm lib. 
            CIPResponse response = TransportDriver.SendMessage(CIPServices.FileSave, FileManagerConstants.FileManagerClass, 1, FileManagerConstants.FileManagerInstance, writer.ToBytes());

            if (response.Status != 0)
            {
                return -1;
            }

            return response.Status;

        }

        /// <summary>
        /// This function implement the command FileRestore.
        /// </summary>
        /// <returns>Status of the response</returns>
        public int Restore()
        {

            //Send data to the comm lib to communicate with
            //implementation comm lib. 
            CIPResponse response = TransportDriver.SendMessage(CIPServices.FileRestore, FileManagerConstants.FileManagerClass, 1, FileManagerConstants.FileManagerInstance, null);

            return response.Status;

        }

        /// <summary>
        /// This function implement the command GetFileInfo.
        /// </summary>
        /// <param name="timestamp">Timestamp</param>
        /// <param name="controllerType">Controller type</param>
        /// <param name="controllerVersion">Controller version</param>
        /// <param name="restoreOption">Restore option. See File_Manger Constants for for more details</param>
        /// <param name="actualSize">Actual size</param>
        /// <param name="uncompressSize">Uncompress size</param>
        /// <param name="type">File type. 7 is Project</param>
        /// <param name="name">Name of file</param>
        /// <returns>Status. 0 Success or -1 if fail</returns>
        public int GetFileInfo(out ulong timestamp, out uint controllerType, out uint controllerVersion, out ushort restoreOption, out ulong actualSize, out ulong uncompressSize, out ushort type, out string name)
        {

            //Initialize
            timestamp = 0;
            controllerType = 0;
            controllerVersion = 0;
            restoreOption = 0;
            actualSize = 0;
            uncompressSize = 0;
            type = 0;
            name = null;


            //Send data to the comm lib to communicate with
            //implementation comm lib. 
            CIPResponse response = TransportDriver.SendMessage(CIPServices.GetFileInfo, FileManagerConstants.FileManagerClass, 1, FileManagerConstants.FileManagerInstance, null);

            //Get values
            if (response.Status == 0 && response.ResponseData != null)
            {

                CIPStreamReader reader = new CIPStreamReader(response.ResponseData);

                timestamp = reader.ReadUInt64();
                controllerType = reader.ReadUInt32();
                controllerVersion = reader.ReadUInt32();
                restoreOption = reader.ReadUInt16();
                actualSize = reader.ReadUInt64();
                uncompressSize = reader.ReadUInt64();
                type = reader.ReadUInt16();
                name = reader.ReadString();
            }
            else
            {
                return -1;
            }

            return response.Status;

        }



        /// <summary>
        /// This function implement the FileRead command.
        /// </summary>
        /// <param name="handle">File handle</param>
        /// <param name="bytesCount">Bytes count to read</param>
        /// <param name="bytesRead">Bytes read in file</param>
        /// <param name="dataRead">Data read</param>
        /// <returns>Status. 0 Success. See CIPError class for more details.</returns>
        public uint Internal_Read(uint handle, ushort bytesCount, out ushort bytesRead, out byte[] dataRead)
        {

            if (TransportDriver == null)
            {
                throw new NullReferenceException();
            }

            uint status = FileManagerConstants.Error_General;

            //Init output values
            bytesRead = 0;
            dataRead = null;

            //Create data
            CIPStreamWriter writer = new CIPStreamWriter();
            writer.Write(handle);
            writer.Write(bytesCount);


            //Send data to the comm lib to communicate with
            //implementation comm lib. 
            CIPResponse response = TransportDriver.SendMessage(CIPServices.FileRead, FileManagerConstants.FileManagerClass, 1, FileManagerConstants.FileManagerInstance, writer.ToBytes());

            //Get values
            if (response.Status == 0 && response.ResponseData != null)
            {

                CIPStreamReader reader = new CIPStreamReader(response.ResponseData);

                bytesRead = reader.ReadUInt16();
                if (bytesRead > 0)
                {
                    dataRead = reader.ReadBytes(bytesRead);
                }

                //Return success
                status = 0;

            }

            return status;
        }


        /// <summary>
        /// This command implement the FileWrite command.
        /// </summary>
        /// <param name="handle">File handle</param>
        /// <param name="bytesCount">Bytes count to write</param>
        /// <param name="data">Data to write</param>
        /// <param name="bytesWrite">Bytes write on file</param>
        /// <returns>Status. 0 Success. See CIPError class for more details.</returns>
        private uint Internal_Write(uint handle, ushort bytesCount, byte[] data, out ushort bytesWrite)
        {

            uint status = FileManagerConstants.Error_General;

            if (TransportDriver == null)
            {
                throw new NullReferenceException();
            }

            //Init output values
            bytesWrite = 0;

            //Create data
            CIPStreamWriter writer = new CIPStreamWriter();
            writer.Write(handle);
            writer.Write(bytesCount);
            writer.Write(data);


            //Send data to the comm lib to communicate with
            //implementation comm lib. 
            CIPResponse response = TransportDriver.SendMessage(CIPServices.FileWrite, FileManagerConstants.FileManagerClass, 1, FileManagerConstants.FileManagerInstance, writer.ToBytes());

            //Get values
            if (response.Status == 0 && response.ResponseData != null)
            {

                CIPStreamReader reader = new CIPStreamReader(response.ResponseData);
                bytesWrite = reader.ReadUInt16();
                status = 0;
            }

            return status;


        }



        /// <summary>
        /// This function implement the GetGeneralFileInfo command.
        /// </summary>
        /// <param name="name">File name</param>
        /// <param name="info">Struct for opening file</param>
        /// <returns>Status. 0 Success. See CIPError class for more details.</returns>
        public uint GetGeneralFileInfo(string name, FileInfo info)
        {

            uint status = FileManagerConstants.Error_General;

            if (TransportDriver == null)
            {
                throw new NullReferenceException();
            }

            //Create Data to be send.
            CIPStreamWriter writer = new CIPStreamWriter();
            writer.Write(name);


            //Send data to the comm lib to communicate with
            //implementation comm lib. 
            CIPResponse response = TransportDriver.SendMessage(CIPServices.GetGeneralFileInfo, FileManagerConstants.FileManagerClass, 1, FileManagerConstants.FileManagerInstance, writer.ToBytes());

            //Get values
            if (response.Status == 0 && response.ResponseData != null)
            {

                CIPStreamReader reader = new CIPStreamReader(response.ResponseData);

                info.Flags = reader.ReadUInt32();
                info.TimestampCreation = reader.ReadUInt64();
                info.TimestampLastAccess = reader.ReadUInt64();
                info.TimestampLastWrite = reader.ReadUInt64();
                info.FileSize = reader.ReadUInt64();
                info.UniqueID = reader.ReadUInt64();
                info.CRC = reader.ReadUInt32();

                status = 0;
            }



            return status;
        }



        /// <summary>
        /// This function implement the command FileCreate.
        /// This function can generate an exception in the case the response don't have
        /// enough data (response length under 4 bytes).
        /// </summary>
        /// <param name="name">File name</param>
        /// <param name="accessFlags">Access flags</param>
        /// <param name="shareMode">Share flags</param>
        /// <param name="security">Type of security</param>
        /// <param name="option">Option flags</param>
        /// <param name="attributes">Attributes flags</param>
        /// <param name="compressed">Compressed flags</param>
        /// <param name="handle">Return the handle</param>
        /// <returns>Status. 0 Success. See CIPError class for more details.</returns>
        public uint CreateFile(string name, uint accessFlags, uint shareMode,
                       uint security, uint option, uint attributes, uint compressed,out uint handle)
        {

            uint status = FileManagerConstants.Error_General;

            if (TransportDriver == null)
            {
                throw new NullReferenceException();
            }

            //Init output
            handle = 0;


            //Create data
            CIPStreamWriter writer = new CIPStreamWriter();
            writer.Write(name);
            writer.Write(accessFlags);
            writer.Write(shareMode);
            writer.Write(security);
            writer.Write(option);
            writer.Write(attributes);
            writer.Write(compressed);



            //Send data to the comm lib to communicate with
            //implementation comm lib. 
            CIPResponse response = TransportDriver.SendMessage(CIPServices.FileCreate, FileManagerConstants.FileManagerClass, 1, FileManagerConstants.FileManagerInstance, writer.ToBytes());

            //Get values
            if (response.Status == 0 && response.ResponseData != null)
            {

                CIPStreamReader reader = new CIPStreamReader(response.ResponseData);
                handle = reader.ReadUInt32();
                status = 0;
            }
            //File Access Denied
            else if (response.ErrorCode == 15)
            {
                status = FileManagerConstants.Error_FileAccessDenied;
            }
            else
            {

                //Duplicate name
                if (response.ErrorCode == 0x1F)
                {

                    if (response.AdditionalStatus == 0x8002)
                    {

                        // A duplicate create still carries the handle that is already open, so the
                        // wrapper can close it. The method returns here at once.
                        CIPStreamReader reader = new CIPStreamReader(response.ResponseData);
                        handle = reader.ReadUInt32();

                        return FileManagerConstants.Error_Duplicate_Create;

                    }



                }

            }

            return status;
        }

        /// <summary>
        /// This function implement the command FileSetFilePosition
        /// </summary>
        /// <param name="handle">File handle</param>
        /// <param name="distance">Move sitance</param>
        /// <param name="mode">Mode. Usually is 0. FileMove_FromBeginning</param>
        /// <param name="offset">new file pointer offset</param>
        /// <returns>Status. 0 Success. Non zero if fails</returns>
        public int SetFilePointer(uint handle, ulong distance, uint mode, out ulong offset)
        {

            if (TransportDriver == null)
            {
                throw new NullReferenceException();
            }
            offset = 0;

            //Create data
            CIPStreamWriter writer = new CIPStreamWriter();
            writer.Write(handle);
            writer.Write(distance);
            writer.Write(mode);




            //Send data to the comm lib to communicate with
            //implementation comm lib. 
            CIPResponse response = TransportDriver.SendMessage(CIPServices.FileSetFilePointer, FileManagerConstants.FileManagerClass, 1, FileManagerConstants.FileManagerInstance, writer.ToBytes());

            //Get values
            if (response.Status == 0 && response.ResponseData != null)
            {
                CIPStreamReader reader = new CIPStreamReader(response.ResponseData);
                offset = reader.ReadUInt64();

            }
            else
            {
                return -1;
            }

            return response.Status;


        }

        /// <summary>
        /// Close a file by its handle
        /// </summary>
        /// <param name="handle">Handle to close</param>
        /// <returns>0 Success or the error code of the response</returns>
        public uint Close(uint handle)
        {

            uint status = FileManagerConstants.Error_General;

            if (TransportDriver == null)
            {
                throw new NullReferenceException();
            }

            //Create data
            CIPStreamWriter writer = new CIPStreamWriter();
            writer.Write(handle);

            //Send data to the comm lib to communicate with
            //implementation comm lib. 
            CIPResponse response = TransportDriver.SendMessage(CIPServices.FileClose, FileManagerConstants.FileManagerClass,
                1, FileManagerConstants.FileManagerInstance, writer.ToBytes());

            if (response.Status == 0)
            {
                status = 0;
            }
            else
            {
                status = (uint)response.ErrorCode;
            }

            return status;
        }


        /// <summary>
        /// This function implement the FileDelete command.
        /// </summary>
        /// <param name="path">File path</param>
        /// <returns>Status. 0 Success. See CIPError class for more details.</returns>
        public int Delete(string path)
        {

            if (TransportDriver == null)
            {
                throw new NullReferenceException();
            }

            //Create data
            CIPStreamWriter writer = new CIPStreamWriter();
            writer.Write(path);



            //Response
            CIPResponse response = TransportDriver.SendMessage(CIPServices.FileDelete, FileManagerConstants.FileManagerClass, 1,
                FileManagerConstants.FileManagerInstance, writer.ToBytes());




            return response.Status;
        }

        /// <summary>
        /// This function implement the FileDirectoryCreate command.
        /// </summary>
        /// <param name="path">New directory path</param>
        /// <returns>Status. 0 Success. See CIPError class for more details.</returns>
        public uint DirCreate(string path)
        {

            uint status = FileManagerConstants.Error_General;

            if (TransportDriver == null)
            {
                throw new NullReferenceException();
            }

            //Create data
            if (path.Length > 140)
            {
                return status;
            }

            CIPStreamWriter writer = new CIPStreamWriter();
            uint attribute = 0;
            writer.Write(path);
            // The attribute field is always sent as 0.
            writer.Write(attribute);


            //Response
            CIPResponse response = TransportDriver.SendMessage(CIPServices.FileDirectoryCreate, FileManagerConstants.FileManagerClass, 1,
                FileManagerConstants.FileManagerInstance, writer.ToBytes());

            if (response.Status == 0)
            {
                status = 0;
            }


            return status;
        }


        /// <summary>
        /// This function implement the FileRename command.
        /// </summary>
        /// <param name="source">Source path of file</param>
        /// <param name="destination">Destination path of file</param>
        /// <returns>Status. 0 Success. See CIPError class for more details.</returns>
        public int Move(string source, string destination)
        {

            if (TransportDriver == null)
            {
                throw new NullReferenceException();
            }

            //Create data
            CIPStreamWriter writer = new CIPStreamWriter();
            writer.Write(source);
            writer.Write(destination);


            //Response
            CIPResponse response = TransportDriver.SendMessage(CIPServices.FileRename, FileManagerConstants.FileManagerClass, 1,
                FileManagerConstants.FileManagerInstance, writer.ToBytes());




            return response.Status;
        }

        /// <summary>
        /// This function implement the command FileFindFirst.
        /// This function can generate an exception in the case the response don't have
        /// enough data (response length under 4 bytes).
        /// </summary>
        /// <param name="search">Search file name</param>
        /// <param name="pot">Return the FindFirstFile handle</param>
        /// <param name="flags">Extended attributes</param>
        /// <param name="timestamp_create">Creation time</param>
        /// <param name="timestamp_lastAccess">Last access timestamp</param>
        /// <param name="timestamp_lastWrite">Write timestamp</param>
        /// <param name="fielsize">File size</param>
        /// <param name="uniqueID">Unique ID</param>
        /// <param name="crc">CRC 32bits</param>
        /// <param name="name">File name</param>
        /// <returns>Status. 0 Success. See CIPError class for more details.</returns>
        public uint FindFirst(string search, out uint pot, out uint flags, out ulong timestamp_create,
                out ulong timestamp_lastAccess, out ulong timestamp_lastWrite, out ulong fielsize, out ulong uniqueID, out uint crc,
                    out string name)
        {

            uint status = FileManagerConstants.Error_General;

            if (TransportDriver == null)
            {
                throw new NullReferenceException();
            }

            //Init values
            pot = 0;
            flags = 0;
            timestamp_create = 0;
            timestamp_lastAccess = 0;
            timestamp_lastWrite = 0;
            fielsize = 0;
            uniqueID = 0;
            crc = 0;
            name = null;



            //Create data
            CIPStreamWriter writer = new CIPStreamWriter();
            writer.Write(search);


            //Send data to the comm lib to communicate with.
            CIPResponse response = TransportDriver.SendMessage(CIPServices.FileFindFirst, FileManagerConstants.FileManagerClass, 1,
                FileManagerConstants.FileManagerInstance, writer.ToBytes());

            //Get values
            if (response.Status == 0 && response.ResponseData != null)
            {
                CIPStreamReader reader = new CIPStreamReader(response.ResponseData);
                pot = reader.ReadUInt32();
                flags = reader.ReadUInt32();
                timestamp_create = reader.ReadUInt64();
                timestamp_lastAccess = reader.ReadUInt64();
                timestamp_lastWrite = reader.ReadUInt64();
                fielsize = reader.ReadUInt64();
                uniqueID = reader.ReadUInt64();
                crc = reader.ReadUInt32();
                name = reader.ReadString();

                status = 0;
            }
            else if (response.ErrorCode == 0x1F)
            {
                // 0x8003 means a find is already open. Its pot is returned so the caller can close
                // it, and it is reported as Error_Duplicate_Find.
                if (response.AdditionalStatus == 0x8003)
                {
                    CIPStreamReader reader = new CIPStreamReader(response.ResponseData);
                    pot = reader.ReadUInt32();
                    status = FileManagerConstants.Error_Duplicate_Find;
                }
            }

            return status;
        }


        /// <summary>
        /// This function implement the command FileFindNext.
        /// </summary>
        /// <param name="pot">File Find handle from FindFirst command</param>
        /// <param name="flags">Extended attributes</param>
        /// <param name="timestamp_create">Creation time</param>
        /// <param name="timestamp_lastAccess">Last access timestamp</param>
        /// <param name="timestamp_lastWrite">Write timestamp</param>
        /// <param name="fielsize">File size</param>
        /// <param name="uniqueID">Unique ID</param>
        /// <param name="crc">CRC32</param>
        /// <param name="name">File name</param>
        /// <returns>Status. 0 Success. See CIPError class for more details.</returns>
        public uint FindNext(uint pot, out uint flags, out ulong timestamp_create,
            out ulong timestamp_lastAccess, out ulong timestamp_lastWrite, out ulong fielsize, out ulong uniqueID, out uint crc,
            out string name)
        {

            uint status = FileManagerConstants.Error_General;

            if (TransportDriver == null)
            {
                throw new NullReferenceException();
            }


            //initialize
            flags = 0;
            timestamp_create = 0;
            timestamp_lastAccess = 0;
            timestamp_lastWrite = 0;
            fielsize = 0;
            uniqueID = 0;
            crc = 0;
            name = null;

            //Create data
            CIPStreamWriter writer = new CIPStreamWriter();
            // A pot of 0 left by a failed FindFirst is still sent; the controller's reply decides
            // the outcome.
            writer.Write(pot);

            //Send data to the comm lib to communicate 
            CIPResponse response = TransportDriver.SendMessage(CIPServices.FileFindNext, FileManagerConstants.FileManagerClass, 1,
                FileManagerConstants.FileManagerInstance, writer.ToBytes());

            //Get values
            if (response.Status == 0 && response.ResponseData != null)
            {
                CIPStreamReader reader = new CIPStreamReader(response.ResponseData);

                flags = reader.ReadUInt32();
                timestamp_create = reader.ReadUInt64();
                timestamp_lastAccess = reader.ReadUInt64();
                timestamp_lastWrite = reader.ReadUInt64();
                fielsize = reader.ReadUInt64();
                uniqueID = reader.ReadUInt64();
                crc = reader.ReadUInt32();
                name = reader.ReadString();

                status = 0;
            }

            return status;
        }


        /// <summary>
        /// This function implement the command FileFindClose.
        /// </summary>
        /// <param name="pot">File Find handle from FindFirst command</param>
        /// <returns>Status. 0 Success. See CIPError class for more details.</returns>
        public uint FindClose(uint pot)
        {

            uint status = FileManagerConstants.Error_General;

            if (TransportDriver == null)
            {
                throw new NullReferenceException();
            }



            //Create data
            CIPStreamWriter writer = new CIPStreamWriter();
            writer.Write(pot);


            //Send data to the comm lib to communicate with.
            CIPResponse response = TransportDriver.SendMessage(CIPServices.FileFindClose, FileManagerConstants.FileManagerClass, 1,
                FileManagerConstants.FileManagerInstance, writer.ToBytes());

            if (response.Status == 0)
            {
                status = 0;
            }

            return status;
        }


        /// <summary>
        /// This is a special function that get the pot
        /// of a find that other tools may keep open.
        /// It calls FindFirst with the "*" pattern and
        /// treats a pending find as success, so the pot
        /// can be closed to reset the list.
        /// </summary>
        /// <param name="pot">Return the find handle</param>
        /// <returns>Status. 0 Success or the FindFirst status if fail.</returns>
        private uint Internal_FindGetPot(out uint pot)
        {
            uint status = FileManagerConstants.Error_General;

            pot = 0;

            //Not matter the file just want get the pot for the next command
            uint flags = 0;
            ulong timestampCreate = 0, timestampLastAccess = 0, timestampLastWrite = 0, fielsize = 0, uniqueID = 0;
            uint crc = 0;
            string name = "";


            //Get the pot for the next command or the error number if fail
            status = FindFirst("*", out pot, out flags, out timestampCreate, out timestampLastAccess,
                                        out timestampLastWrite, out fielsize, out uniqueID, out crc, out name);

            if (status == FileManagerConstants.Error_Duplicate_Find)
            {
                status = 0;
            }


            return status;
        }


        /// <summary>
        /// This function call all necessary steps to get
        /// the pot and close it.
        /// </summary>
        /// <returns>Status. 0 Success or non zero if fail</returns>
        private uint Internal_FindReset()
        {
            uint status = 0;
            uint pot = 0;

            status = Internal_FindGetPot(out pot);

            if (status == 0)
            {
                status = FindClose(pot);
            }

            return status;
        }
        #endregion

        #region New_Dir_Commands


        /// <summary>
        /// Dir command this function need be used to implement the dir
        /// command for explorer.
        /// This command use the following flow chart:
        /// 1) DirectoryService 
        /// 2) Loop DirectoryService
        /// 3) Parse XML
        /// </summary>
        /// <param name="sessionID">Session identification number get with FileMount function.</param>
        /// <param name="folders">Return a list of directories or null if fail</param>
        /// <param name="files">Return a list of files or null if fail</param>
        /// <returns>Status. 0 Success or non zero if fail</returns>
        public int DirectoryService(uint sessionID, out string[] folders,
            out string[] files)
        {

            string xml = null;
            folders = null;
            files = null;

            //Get XML in one or more iterations
            int result = DirectoryServiceRaw(sessionID, out xml);

            if (result == 0 && xml != null)
            {

                folders = ParseXMLFolders(xml);
                files = ParseXMLFiles(xml);

            }


            return result;

        }


        /// <summary>
        /// This function is used by DirectoryService(uint, out string[], out string[]).
        /// When this wizard the list of dirs and files are completed all the
        /// offset need be reseted. If this correnctly no error should happen but
        /// if some router or gateway make data out of order
        /// this function is protected and return an empty XML in the
        /// case that the XML is not complete.
        /// </summary>
        /// <param name="sessionID">Session identification number get with FileMount function.</param>
        /// <param name="xml">Raw XML or empty if fail</param>
        /// <returns>Status. 0 Success or non zero if fail</returns>
        public int DirectoryServiceRaw(uint sessionID, out string xml)
        {

            int status = 0;
            if (TransportDriver == null)
            {
                throw new NullReferenceException();
            }

            uint offset = 0;
            xml = null;

            // Message data = session + offset
            CIPStreamWriter writer = new CIPStreamWriter();
            writer.Write(sessionID);
            // The first request uses offset 0. Each later request asks for the bytes that follow
            // what has been received so far.
            writer.Write(offset);

            CIPResponse response = TransportDriver.SendMessage(CIPServices.FileDirectoryEntry, FileManagerConstants.FileManagerClass, 1,
                FileManagerConstants.FileManagerInstance, writer.ToBytes());

            //Get values
            if (response.Status == 0 && response.ResponseData != null)
            {

                //Get the number packets
                CIPStreamReader reader = new CIPStreamReader(response.ResponseData);
                // The first reply starts with a 16-bit count of the further chunks to fetch,
                // followed by the first XML chunk.
                ushort total = reader.ReadUInt16();

                byte[] chunk = reader.ReadBytes(response.ResponseData.Length - 2);

                List<byte[]> chunks = new List<byte[]>();
                // Example: if the first chunk has 200 bytes, the next read asks for offset 200.
                offset = (uint)chunk.Length;

                // The first chunk is added in this branch before the fetched chunks go into the
                // list. In the else branch, the first chunk is the whole result.
                if (total > 0)
                {
                    chunks.Add(chunk);

                    for (int i = 0; i < total; i++)
                    {
                        chunk = InternalDirectoryServiceRead(sessionID, offset);

                        // An empty or failed read stops the loop. The count check below then
                        // returns status 1 and empty XML, not partial XML.
                        if (chunk == null) { break; }

                        chunks.Add(chunk);
                        offset = offset + (uint)chunk.Length;

                    }

                    total++;

                }
                else
                {
                    chunks.Add(chunk);
                    total = 1;

                }

                // The result is used only when every expected chunk arrived, so a listing cut
                // short is never parsed.
                if (total == chunks.Count)
                {
                    byte[] data = ChunksToArray(chunks);
                    // The XML is decoded as ASCII, so any byte above 127 becomes '?'.
                    xml = System.Text.Encoding.ASCII.GetString(data, 0, data.Length);
                }
                else
                {
                    status = 1;
                    xml = "";
                }


            }
            else
            {
                return -1;
            }


            return status;

        }

        /// <summary>
        /// Change directory with the path.
        /// </summary>
        /// <param name="sessionID">Session identification number get with FileMount function.</param>
        /// <param name="path">Path to call</param>
        /// <param name="newPath">New path in the case to the path is incomplete</param>
        /// <returns>Status. 0 Success or non zero if fail</returns>
        public uint ChangeDirectory(uint sessionID, string path, out string newPath)
        {

            uint status = FileManagerConstants.Error_General;


            if (TransportDriver == null)
            {
                throw new NullReferenceException();
            }



            CIPStreamWriter writer = new CIPStreamWriter();
            writer.Write(sessionID);
            writer.Write(path);

            newPath = null;


            //Send data to the comm lib to communicate with
            //implementation comm lib. 
            CIPResponse response = TransportDriver.SendMessage(CIPServices.FileDirectoryChange, FileManagerConstants.FileManagerClass, 1,
                FileManagerConstants.FileManagerInstance, writer.ToBytes());

            //Get values
            if (response.Status == 0 && response.ResponseData != null)
            {

                CIPStreamReader reader = new CIPStreamReader(response.ResponseData);
                newPath = reader.ReadString();

                status = 0;
            }

            return status;

        }




        /// <summary>
        /// Get the safety info.
        /// </summary>
        /// <param name="safetyAppExist">true if Safety App exist. False otherwise</param>
        /// <param name="safetyLock">true if Safety Lock is found. False otherwise</param>
        /// <param name="signature">Signature string read from the response.</param>
        /// <returns>Status. 0 Success or -1 if fail</returns>
        public int GetSafetyFileInfo(out bool safetyAppExist, out bool safetyLock, out string signature)
        {

            if (TransportDriver == null)
            {
                throw new NullReferenceException();
            }

            //Init output values
            safetyAppExist = false;
            safetyLock = false;
            signature = null;


            //Send data to the comm lib to communicate with
            //implementation comm lib. 
            CIPResponse response = TransportDriver.SendMessage(CIPServices.GetSafetyFileInfo, FileManagerConstants.FileManagerClass, 1,
                                        FileManagerConstants.FileManagerInstance, null);

            if (response.Status == 0 && response.ResponseData != null)
            {
                CIPStreamReader reader = new CIPStreamReader(response.ResponseData);
                // This reply uses STRING encoding, unlike the STRING2 default used for requests. A
                // byte equal to 1 means true; any other value means false.
                reader.StringEncoding = CIP_STRING_ENCODING.STRING;
                safetyAppExist = reader.ReadByte() == 1;
                safetyLock = reader.ReadByte() == 1;
                signature = reader.ReadString();


            }
            else
            {
                return -1;
            }

            return response.Status;

        }


        #endregion


        #region Private_XML_API

        /// <summary>
        /// Used for DirectoryServiceRaw(uint sessionID, out string xml).
        /// This function read the remaining data.
        /// </summary>
        /// <param name="sessionID">Session identification number get with FileMount function.</param>
        /// <param name="offset">Start at</param>
        /// <returns>Next XML chunk or null if fail.</returns>
        private byte[] InternalDirectoryServiceRead(uint sessionID, uint offset)
        {


            CIPStreamWriter writer = new CIPStreamWriter();
            writer.Write(sessionID);
            writer.Write(offset);


            CIPResponse response = TransportDriver.SendMessage(CIPServices.FileDirectoryEntry, FileManagerConstants.FileManagerClass, 1,
                FileManagerConstants.FileManagerInstance, writer.ToBytes());

            //Get values
            if (response.Status == 0 && response.ResponseData != null)
            {
                if (response.ResponseData.Length > 2)
                {

                    byte[] data = new byte[response.ResponseData.Length - 2];

                    Buffer.BlockCopy(response.ResponseData, 2, data, 0,
                        response.ResponseData.Length - 2);

                    return data;
                }

            }
            return null;

        }

        /// <summary>
        /// This function convert a list of chunks in 
        /// one single array.
        /// </summary>
        /// <param name="chunks">Chuncks</param>
        /// <returns>Array or null if fail</returns>
        private byte[] ChunksToArray(List<byte[]> chunks)
        {
            int total = 0;

            foreach (byte[] chunk in chunks)
            {
                total = total + chunk.Length;
            }

            if (total > 0)
            {

                byte[] result = new byte[total];
                int iteration = 0;

                foreach (byte[] chunk in chunks)
                {
                    Buffer.BlockCopy(chunk, 0, result, iteration, chunk.Length);
                    iteration = iteration + chunk.Length;
                }

                return result;

            }

            return null;
        }

        #endregion

    }
}

/*
 * Moves files between a local directory and a target resource over the RSI stream, and switches a
 * resource's run mode. Each transfer reads a path from the request's value and strips NUL
 * characters from it. It then splits the data into chunks no larger than clientToServerMaxSize,
 * also capped by the target's own packet limit for modifications, and sends or requests them in
 * order through myRsiStream and netRd. The modification download is a fixed chain of stages:
 * clean, CRC add, RDCC check, POU comparison, file send, accept; each runs only if the one before
 * succeeded, and a stop after a successful clean sends a second clean. Outgoing progress is
 * written to shared name and percent fields, and the mode switches send a one-byte write to the
 * resource mode system variable through the shared write request.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Net.Sockets;
using System.IO;

using Softing.OPCToolbox;

using log4net;


namespace ZalveLia.OPC.DA
{
    /*---------------------------------------------------*/
    //               ZALVELIA'S COM RSI REQUEST THREAD 
    /*---------------------------------------------------*/
    partial class IsaComRsiThread : IsaComThread
    {
        /*-----------------------------------------*/

        // download wheel function

        /*-----------------------------------------*/

        // download a file
        private bool DownloadUserFiles(IsaRequest theRequest, ushort destResNumber, ushort rsiChannel)
        {
            // The request value is taken as a path naming either a directory, whose top-level
            // files are all sent, or a single file; each file goes through an init request and
            // then offset-tagged packets on the given resource and channel. The result is true
            // when the path does not exist or the directory is empty, and otherwise reflects
            // whether an error occurred. Once any file fails, isError stays set: later files still
            // get an init request but no packets, and the result is false.
            string directoryName = (string)theRequest.Value.Data;
            string fileName="";
            string pathFileName = "";

            // del all cars \Ox00 
            if (directoryName.Contains("\0"))
            {
                // NUL characters are removed, so a value padded with trailing zero bytes still
                // matches a path on disk.
                directoryName = directoryName.Replace("\0", "");
            }

            // fileName and pathFileName act as mode flags: a directory sets fileName to the
            // directory path, an existing file sets pathFileName, and exactly one of them is
            // non-empty past this block.
            if (!Directory.Exists(directoryName))
            {
                if (!File.Exists(directoryName))
                {
                    OpcForm.OPCLog.Warn("IsaComRsiThread: DOWNLOAD USER FILE , file or directory not found:" + directoryName);
                    // A missing path is only logged and counts as success, so the caller sees true
                    // and no transfer is attempted.
                    return true;
                }
                else
                {
                    pathFileName = directoryName;
                }
            }
            else
            {
                fileName = directoryName;
            }
            bool retValue = false;
            bool isError = false;
            string[] fileEntries;

            if (fileName.Length>0) // directory
            {
                // Directory.GetFiles returns only the files directly in the directory, not those
                // in subdirectories.
                fileEntries = Directory.GetFiles(directoryName);

                // An empty directory leaves the foreach with nothing to do, so the method returns
                // true after this warning.
                if (fileEntries.Length == 0)
                {
                    OpcForm.OPCLog.Warn("isaComRsiThread: DOWNLOAD USER FILE,  no file found in directory:" + directoryName);
                    retValue = true;
                }
            }
            else // file
            {
                fileEntries = new string[1];
                fileEntries[0] = pathFileName;
            }

            foreach (string fileEntry in fileEntries)
            {
                // Remove keeps the text from the last backslash on, so C:\data\cfg.bin first
                // becomes \cfg.bin, and the next step drops the leading backslash to give cfg.bin,
                // the bare name sent to the target.
                string myFileName = fileEntry.Remove(0, fileEntry.LastIndexOf("\\"));
                // remove \\
                if (myFileName.Contains("\\"))
                {
                    myFileName = myFileName.Remove(0, 1);
                }

                //  init transfer
                RsiDownloadFileInit myRsiUploadInitReq = new RsiDownloadFileInit(myFileName);
                // The init request announces the bare file name; if it fails this file is skipped,
                // and the error flag also blocks the packets of every later file.
                if (!myRsiUploadInitReq.SendDownloadFileInit(myRsiStream, netRd, destResNumber, rsiChannel))
                {
                    isError = true;
                    retValue = false;
                }

                // NO ERROR
                if (!isError)
                {
                    // get file
                    FileInfo fi = new FileInfo(fileEntry);

                    // offsetToDownload counts bytes already acknowledged and remainToDownload the
                    // bytes left; their sum stays equal to the file length while the loop runs.
                    uint offsetToDownload = 0;
                    uint remainToDownload = (uint)fi.Length;
                    uint sizeToDownload = 0;
                    // The whole file is read into memory before sending and wrapped in an
                    // ArrayList, from which each chunk is copied by offset.
                    byte[] tempFileBytes = new byte[fi.Length];

                    BinaryReader reader = new BinaryReader(fi.OpenRead());
                    reader.Read(tempFileBytes, 0, (int)fi.Length);
                    ArrayList fileBytes = new ArrayList(tempFileBytes);

                    // new packet         
                    RsiDownloadFilePacket myRsiDownloadFilePacket = new RsiDownloadFilePacket(myFileName, (uint)fi.Length);

                    // update status
                    currentDownloadedProjectFileName = myFileName;
                    // The progress name and percentage are overwritten by each file in turn, so
                    // they describe only the file currently being sent.
                    currentDownloadedProjectFilePercent = 0;

                    while (remainToDownload > 0 && !isError)
                    {
                        // Chunk size is the remaining byte count capped at clientToServerMaxSize;
                        // for a 2500-byte file and a cap of 1024 the packets carry 1024, 1024 and
                        // 452 bytes at offsets 0, 1024 and 2048.
                        sizeToDownload = remainToDownload;

                        if (remainToDownload > clientToServerMaxSize)
                        {
                            sizeToDownload = clientToServerMaxSize;
                        }

                        // get the part that has to be sent
                        byte[] toDownload = new byte[sizeToDownload];
                        fileBytes.CopyTo((int)offsetToDownload, toDownload, 0, (int)sizeToDownload);

                        // send Packet
                        if (!myRsiDownloadFilePacket.SendDownloadFilePacket(myRsiStream, netRd, offsetToDownload, toDownload, destResNumber, rsiChannel))
                        {
                            // Setting remainToDownload to zero together with isError ends the
                            // while loop after a failed packet.
                            remainToDownload = 0;
                            isError = true;
                            OpcForm.OPCLog.Error("isaComRsiThread : Could not download user file");
                        }
                        else
                        {   // update
                            remainToDownload -= sizeToDownload;
                            offsetToDownload += sizeToDownload;
                            // Percent is computed from the acknowledged offset, so in the
                            // 2500-byte example it reads 40.96, 81.92 and then 100.
                            currentDownloadedProjectFilePercent = (float)offsetToDownload / fi.Length * 100;
                        }
                    }
                    // An empty file skips the loop and still counts as sent, since only isError
                    // decides the result.
                    retValue = !isError;
                    reader.Close();
                    if (retValue)
                    {
                        OpcForm.OPCLog.Info("isaComRsiThread Download User File successfully, File=" + myFileName);
                    }
                }
            }

            return retValue;
        }

        // download modification (2 xtc files and n pou xtc files)
        private bool DownloadModification(IsaRequest theRequest, IsaComList opcRequestVarList)
        {
            // filesToDownload and downloadTypes are parallel queues: the path at a given position
            // has its transfer type at the same position in the other list. They are filled in
            // this order: configuration or constants table, then the modification update file,
            // then changed POU files in build order.
            ArrayList filesToDownload = new ArrayList();
            ArrayList downloadTypes = new ArrayList();

            // The target resource number selects the RSI channel and the resource name from the
            // per-resource tables; the name is the prefix of every file name built below.
            ushort destResNumber = theRequest.AddressSpaceElement.IsaTargetResNb;
            ushort rsiChannel = (ushort)resourceRsiChannels[destResNumber];

            string resourceName = (string)resourceNames[destResNumber];

            uint initCrc = 0;
            uint newCrc = 0;

            // if OPC Foundation installed
            if (!OpcForm.opcRedistributableInstalled)
            {
                // The modification download refuses to start when
                // OpcForm.opcRedistributableInstalled is false, returning false with no traffic to
                // the target.
                OpcForm.OPCLog.Error("isaComRsiThread: Res:" + destResNumber + ", Cannot Download Modification, OPC Foundation redistributable not installed");
                return false;
            }

            // target must be in TIC code mode
            if (targetMode != 1)
            {
                // Only targetMode 1 is accepted; any other mode ends the call with false before
                // anything is sent.
                OpcForm.OPCLog.Error("IsaComRsiThread: Res:" + destResNumber + ", Cannot Download Modification, Target is not in TIC code mode");
                return false;
            }

            OpcForm.OPCLog.Info("isaComRsiThread: Res:" + destResNumber + ", Downloading Modification");

            string directoryName = (string)theRequest.Value.Data;

            // filter \Ox00
            if (directoryName.Contains("\0"))
            {
                directoryName = directoryName.Replace("\0", "");
            }

            // Each path is the request directory plus the resource name and a fixed suffix, so
            // resource Res1 in D:\proj gives D:\proj\Res1_Conf.xtc, D:\proj\Res1_Constants.xtc,
            // D:\proj\Res1_MdfLinkReport.mtc and D:\proj\Res1_MdfUpdate.xtc.
            string tempCfg0UpdName = directoryName; // directory where files are
            tempCfg0UpdName += "\\";
            tempCfg0UpdName += resourceName;
            tempCfg0UpdName += "_Conf.xtc";

            string tempCfg0CstName = directoryName; // directory where files are
            tempCfg0CstName += "\\";
            tempCfg0CstName += resourceName;
            tempCfg0CstName += "_Constants.xtc";

            string reportFileName = directoryName; // directory where files are
            reportFileName += "\\";
            reportFileName += resourceName;
            reportFileName += "_MdfLinkReport.mtc";

            string tempMdfUpdateFileName = directoryName; // directory where files are
            tempMdfUpdateFileName += "\\";
            tempMdfUpdateFileName += resourceName;
            tempMdfUpdateFileName += "_MdfUpdate.xtc";

            bool doModification = false;

            // analyze Modification report
            FileInfo opcReport = new FileInfo(reportFileName);

            // The link report is an INI-style file read with the Win32 GetPrivateProfileString
            // call; a missing report leaves doModification false, so every later stage is skipped
            // and the method returns false.
            if (opcReport.Exists) // Report exists 
            {
                StringBuilder returnedStr = new StringBuilder();

                // is there any Modification
                if (GetPrivateProfileString("RESULT", "ON_LINE", "", returnedStr, 255, reportFileName) > 0)
                {
                    // Only the exact value "Y" under RESULT/ON_LINE enables the modification; any
                    // other non-empty value aborts with a log line, and an absent key aborts with
                    // none.
                    if (string.Equals(returnedStr.ToString(), "Y"))
                    {
                        doModification = true;
                    }
                    else
                    {
                        OpcForm.OPCLog.Error("IsaComRsiThread: DOWNLOAD MODIFICATION ABORTED, no modification occured");
                    }
                }

                // update files to be downloaded
                if (doModification)
                {
                    // TBL_CONF chooses which table file is sent: "Y" queues the configuration
                    // file, any other value the constants file, and with no TBL_CONF key neither
                    // is queued.
                    if (GetPrivateProfileString("RESULT", "TBL_CONF", "", returnedStr, 255, reportFileName) > 0)
                    {
                        if (string.Equals(returnedStr.ToString(), "Y"))  // configuration 
                        {
                            filesToDownload.Add(tempCfg0UpdName);
                            downloadTypes.Add((byte)(RsiEnumerations.ISA_OLC_NEW_CFG0UPD));
                        }
                        else  // constants
                        {
                            filesToDownload.Add(tempCfg0CstName);
                            downloadTypes.Add((byte)(RsiEnumerations.ISA_OLC_NEW_CFG0CST));
                        }
                    }

                    // get CRC's
                    if (GetPrivateProfileString("RESULT", "CRC_OLD", "", returnedStr, 255, reportFileName) > 0)
                    {
                        // The CRCs are parsed as hexadecimal, so "1A2B" becomes 6699; an absent
                        // key leaves the value at 0.
                        initCrc = Convert.ToUInt32(returnedStr.ToString(), 16);
                    }
                    if (GetPrivateProfileString("RESULT", "CRC_NEW", "", returnedStr, 255, reportFileName) > 0)
                    {
                        newCrc = Convert.ToUInt32(returnedStr.ToString(), 16);
                    }
                }
            }
            else
            {
                OpcForm.OPCLog.Error("isaComRsiThread: DOWNLOAD MODIFICATION ERROR, file not found : " + reportFileName);
            }

            // add mdf update file if exists (DOES NOT DEPEND ON EVENTUAL CHANGE IN CONFIGURATION)
            if (doModification)
            {
                // The update file is optional: it is queued only if present on disk, whatever the
                // report says about the table.
                FileInfo downUpdFile = new FileInfo(tempMdfUpdateFileName);

                if (downUpdFile.Exists)
                {
                    filesToDownload.Add(tempMdfUpdateFileName);
                    downloadTypes.Add((byte)RsiEnumerations.ISA_OLC_NEW_MDF);
                }
            }

            // A CommandStatus of 0 on the request list stops the chain at this point; the same
            // check is repeated before each later stage, between the network steps.
            if (opcRequestVarList.CommandStatus == 0)
            {
                doModification = false;
            }

            // init modification
            bool doFilesLoad = false;
            if (doModification)
            {
                // The clean request is sent before any new data; only its success sets
                // doFilesLoad, which also decides whether a closing clean is sent if a later stage
                // stops the chain.
                RsiOnLineChangeClean myRsiOLCClean = new RsiOnLineChangeClean();
                if (!myRsiOLCClean.SendOnLineChangeClean(myRsiStream, netRd, destResNumber, rsiChannel))
                {
                    OpcForm.OPCLog.Error("isaComRsiThread: Res:" + destResNumber + ", EtcpOnLineChangeClean ERROR: " + myRsiOLCClean.RetCheck);
                }
                else  // OLC INIT OK
                {
                    doFilesLoad = true;
                    OpcForm.OPCLog.Info("isaComRsiThread: Res:" + destResNumber + ", DownloadModification : CLEAN sent successfully");
                }
            }

            if (opcRequestVarList.CommandStatus == 0)
            {
                doFilesLoad = false;
            }

            // send crc (if differs from previous)
            bool doSendNewFiles = false;
            if (doFilesLoad)
            {
                doSendNewFiles = true;
                // The CRC add is sent only when the report's new CRC differs from the old one;
                // equal CRCs go straight on to the RDCC and file stages.
                if (newCrc != initCrc)
                {
                    RsiOnLineChangeCrcAdd myRsiOLCCrcAdd = new RsiOnLineChangeCrcAdd();
                    if (!myRsiOLCCrcAdd.SendOnLineChangeCrcAdd(myRsiStream, netRd, newCrc, destResNumber, rsiChannel))
                    {
                        doSendNewFiles = false;
                        OpcForm.OPCLog.Error("isaComRsiThread: Res:" + destResNumber + ", EtcpOnLineChangeCrcAdd ERROR: " + myRsiOLCCrcAdd.RetCheck);
                    }
                    else  // OLC CRC ADD OK
                    {
                        OpcForm.OPCLog.Info("isaComRsiThread: Res:" + destResNumber + ", DownloadModification : CRC ADD sent successfully");
                    }
                }
            }

            // get rdcc from configuration xtc file
            bool doAnalyzeRdcc = false;
            uint rdcc = 0;
            if (doSendNewFiles)
            {
                // The RDCC is read from the configuration file path even when the constants file
                // was queued, and a result of 0 ends the chain.
                rdcc = GetRdccFromBinaryFile(tempCfg0UpdName, targetIsBigEndian);
                if (rdcc != 0)
                {
                    doAnalyzeRdcc = true;
                }
            }

            bool doCheckRdcc = false;
            // The RDCC must be at least ISA_RDCC_50 and no greater than targetRdcc; an RDCC below
            // ISA_RDCC_50 stops the chain without any log line.
            if (doAnalyzeRdcc && rdcc >= (uint)(RsiEnumerations.ISA_RDCC_50))
            {
                if (targetRdcc >= rdcc)
                {
                    doCheckRdcc = true;
                }
                else
                {
                    OpcForm.OPCLog.Warn("IsaComRsiThread: DOWNLOAD MODIFICATION FAILED, target RDCC too old:" + targetRdcc);
                }
            }

            // check modified pou's; if modified send file
            bool doPreparePous = false;
            if (doCheckRdcc)
            {
                bool isPouError = false;
                // read build file order
                string buildOrderFileName = directoryName; // directory where files are
                buildOrderFileName += "\\";
                buildOrderFileName += "DwlOrder.txt";

                FileInfo opcBuildOrder = new FileInfo(buildOrderFileName);

                if (opcBuildOrder.Exists)
                {
                    StreamReader file = System.IO.File.OpenText(buildOrderFileName);
                    uint pouCounter = 0;
                    uint pouCrc = 0;
                    uint pouCrcOnDisk = 0;

                    string strPouName = "";
                    while ((strPouName = file.ReadLine()) != null && !isPouError)
                    {
                        // Numbering starts at 1 because the counter is incremented before the
                        // first query.
                        pouCounter++; // pou numbering > 0
                        // get each POU File
                        string myFullPouFileName = directoryName; // directory where files are
                        myFullPouFileName += "\\";
                        myFullPouFileName += resourceName;
                        myFullPouFileName += "_pou_";
                        myFullPouFileName += strPouName;
                        myFullPouFileName += ".xtc";

                        // get its crc on target
                        RsiResourceGetPouInfo myRsiResourceGetPouInfo = new RsiResourceGetPouInfo();
                        // A failed info request is taken to mean the POU is absent on the target,
                        // so the disk file is queued if it exists; a missing disk file is an error
                        // that ends the loop.
                        if (!myRsiResourceGetPouInfo.SendResourceGetPouInfo(myRsiStream, netRd, destResNumber, pouCounter, rsiChannel))
                        {
                            // probably pou file not found in target, send
                            if (File.Exists(myFullPouFileName))
                            {
                                filesToDownload.Add(myFullPouFileName);
                                downloadTypes.Add((byte)(RsiEnumerations.ISA_OLC_TYPE_NEW_POU));
                            }
                            else
                            {
                                isPouError = true;
                                OpcForm.OPCLog.Error("IsaComRsiThread: Res:" + destResNumber + ", POU file not found: " + myFullPouFileName);
                            }
                        }
                        else
                        {
                            // check crc
                            pouCrc = myRsiResourceGetPouInfo.ModuleCrc;

                            // A POU present on both sides is sent only when the module CRC read
                            // from its disk file differs from the target's; a disk CRC of 0 counts
                            // as an error and ends the loop without a log line.
                            pouCrcOnDisk = GetModuleCrcFromBinaryFile(myFullPouFileName, targetIsBigEndian);
                            if (pouCrcOnDisk == 0)
                            {
                                isPouError = true;
                            }
                            else
                            {
                                if (pouCrcOnDisk != pouCrc) // than download file
                                {
                                    filesToDownload.Add(myFullPouFileName);
                                    downloadTypes.Add((byte)(RsiEnumerations.ISA_OLC_TYPE_NEW_POU));
                                }  // if crc same don't download
                            }
                        }
                    }
                    file.Close();
                }
                else
                {
                    isPouError = true;
                    OpcForm.OPCLog.Warn("IsaComRsiThread: DOWNLOAD MODIFICATION ERROR, file not found : " + buildOrderFileName);
                }
                // Any POU error, including a missing DwlOrder.txt, blocks the file stage; the
                // closing clean below still runs, since reaching this point requires doFilesLoad
                // to be set.
                doPreparePous = !isPouError;
            }

            if (opcRequestVarList.CommandStatus == 0)
            {
                doPreparePous = false;
            }

            // send files 
            bool doAccept = false;
            if (doPreparePous)
            {
                bool fileError = false;
                RsiOnLineChangeNew myRsiOLCNew = new RsiOnLineChangeNew();
                RsiOnLineChangePacket myRsiOLCPacket = new RsiOnLineChangePacket();
                // Files leave both queues from the front together, keeping each path paired with
                // its type.
                while (filesToDownload.Count > 0)
                {
                    string fullFileName = (string)filesToDownload[0];
                    FileInfo fi = new FileInfo(fullFileName);
                    filesToDownload.RemoveAt(0);

                    byte downloadType = (byte)downloadTypes[0];
                    downloadTypes.RemoveAt(0);

                    // The new request announces the type and full length; its reply supplies the
                    // DeltaID and maximum packet size used for all of this file's packets.
                    if (!myRsiOLCNew.SendOnLineChangeNew(myRsiStream, netRd, downloadType, (uint)fi.Length, destResNumber, rsiChannel))
                    {
                        fileError = true;
                        OpcForm.OPCLog.Error("IsaComRsiThread: Res:" + destResNumber + ", RsiOnLineChangeNew ERROR: " + myRsiOLCNew.RetCheck);
                    }
                    else // NO ERROR
                    {
                        // get file
                        byte[] tempFileBytes = new byte[fi.Length];

                        FileStream fstream = fi.OpenRead();
                        BinaryReader reader = new BinaryReader(fstream);
                        reader.Read(tempFileBytes, 0, (int)fi.Length);
                        ArrayList fileBytes = new ArrayList(tempFileBytes);

                        // send file               
                        uint offsetToDownload = 0;
                        uint remainToDownload = (uint)fi.Length;
                        uint sizeToDownload = 0;

                        // MaxPacketSize comes from the target's reply to the new request and caps
                        // each packet together with clientToServerMaxSize.
                        uint maximumPacketLength = myRsiOLCNew.MaxPacketSize;

                        // file name for progress bar
                        string newFileName = fullFileName.Remove(0, fullFileName.LastIndexOf("\\"));

                        // Progress is stored per resource number, so the entry is created by the
                        // first file for that resource and overwritten by later ones.
                        if (currentDownloadedResourceFileNames.ContainsKey(destResNumber))
                        {
                            currentDownloadedResourceFileNames[destResNumber] = newFileName;
                            currentDownloadedResourceFilePercents[destResNumber] = (float)0;
                        }
                        else
                        {
                            currentDownloadedResourceFileNames.Add(destResNumber, newFileName);
                            currentDownloadedResourceFilePercents.Add(destResNumber, (float)0);
                        }

                        while (remainToDownload > 0 && !fileError)
                        {
                            // While more than either limit remains, the packet size is the smaller
                            // limit; with 3000 bytes left, a client cap of 1024 and a target limit
                            // of 512, five packets of 512 are sent and the last carries the
                            // remaining 440.
                            if ((remainToDownload > clientToServerMaxSize) || (remainToDownload > maximumPacketLength))
                            {
                                sizeToDownload = Math.Min(clientToServerMaxSize, maximumPacketLength);
                            }
                            else
                            {
                                sizeToDownload = remainToDownload;
                            }

                            // get the part that has to be sent
                            byte[] toDownload = new byte[sizeToDownload];
                            fileBytes.CopyTo((int)offsetToDownload, toDownload, 0, (int)sizeToDownload);

                            // send Packet
                            if (!myRsiOLCPacket.SendOnLineChangePacket(myRsiStream, netRd, myRsiOLCNew.DeltaID, offsetToDownload, toDownload, destResNumber, rsiChannel))
                            {
                                remainToDownload = 0;
                                fileError = true;
                                OpcForm.OPCLog.Error("IsaComRsiThread: IP:" + hostName + " Res:" + destResNumber + ", RsiOnLineChangePacket ERROR: " + myRsiOLCPacket.RetCheck);
                            }
                            else
                            {   // update
                                remainToDownload -= sizeToDownload;
                                offsetToDownload += sizeToDownload;

                                currentDownloadedResourceFilePercents[destResNumber] = (float)offsetToDownload / fi.Length * 100;
                            }
                        }

                        if (!fileError)
                        {
                            OpcForm.OPCLog.Info("IsaComRsiThread: Res:" + destResNumber + ", Downloaded successfully modified file : " + fullFileName);
                        }
                        reader.Close();
                    }
                }
                // fileError is never cleared inside the loop, so after a failed file the remaining
                // entries still get a new request but no packets, and accept is skipped.
                doAccept = !fileError;
            }

            if (opcRequestVarList.CommandStatus == 0)
            {
                doAccept = false;
            }

            // accept or clean if last modif was not correct
            bool retValue = false;
            // Accept is the only path to a true result; a bad target name reply is logged apart
            // from other failures, and a failed accept is not followed by a clean.
            if (doAccept)
            {
                RsiOnLineChangeAccept myRsiOLCAccept = new RsiOnLineChangeAccept();
                if (!myRsiOLCAccept.SendOnLineChangeAccept(myRsiStream, netRd, destResNumber, rsiChannel))
                {
                    if (myRsiOLCAccept.RetCheck == IsaReturnedCheck.ISA_RC_BADTGTNAME)
                    {
                        OpcForm.OPCLog.Error("isaComRsiThread: DownloadModification : Project target name: " + targetName + " not the same as the target one");
                    }
                    else
                    {
                        OpcForm.OPCLog.Error("IsaComRsiThread: IP:" + hostName + " Res:" + destResNumber + ", EtcpOnLineChangeAccept ERROR: " + myRsiOLCAccept.RetCheck);
                    }
                }
                else  // OLC ACCEPT OK => modification Loaded on target
                {
                    retValue=true;
                    OpcForm.OPCLog.Info("IsaComRsiThread: Res:" + destResNumber + ", Download modifications accepted successfully");
                }
            }
            else if (doFilesLoad) // previously started modification : cleaning needed !!
            {
                // When the chain stopped after a successful clean but before accept, a second
                // clean is sent; its outcome only affects the log, and the method still returns
                // false.
                RsiOnLineChangeClean myRsiOLCClean = new RsiOnLineChangeClean();
                if (!myRsiOLCClean.SendOnLineChangeClean(myRsiStream, netRd, destResNumber, rsiChannel))
                {
                    OpcForm.OPCLog.Error("IsaComRsiThread: Res:" + destResNumber + ", EtcpOnLineChangeClean ERROR: " + myRsiOLCClean.RetCheck);
                }
                else  // OLC CLEAN OK
                {
                    OpcForm.OPCLog.Info("IsaComRsiThread: Res:" + destResNumber + ", DownloadModification : CLEAN sent successfully after prior error");
                }
            }

            return retValue;
        }

        // upload "SYM", "UDAT" and "EZS" files from target
        private EnumResultCode ExecuteUploadFiles(IsaRequest theRequest)
        {
            // Uploads three files in turn, "SYM", "UDAT" and "EZS", each by a zero-size probe that
            // reports whether the file exists and its FileSize, then chunked reads collected into
            // fileBytes and written to one local file. A file absent on the target is only warned
            // about; a failed chunk ends the method with code 0x80040005 and no later file is
            // tried.
            ushort destResNumber = theRequest.AddressSpaceElement.IsaTargetResNb;
            ushort rsiChannel = (ushort)resourceRsiChannels[destResNumber];

            string resourceName = (string)resourceNames[destResNumber];

            bool isUploadError = false;
            RsiUploadFilePacket myRsiUploadPacket = new RsiUploadFilePacket();

            // hold File
            ArrayList fileBytes = new ArrayList();

            EnumResultCode returnedIPCError = EnumResultCode.S_OK;

            OpcForm.OPCLog.Info("IsaComRsiThread: Res:" + destResNumber + ", Uploading Files from target");

            // get directory
            string directoryName = (string)theRequest.Value.Data;

            // filter \Ox00
            if (directoryName.Contains("\0"))
            {
                directoryName = directoryName.Replace("\0", "");
            }

            // symbol file: file1 and file2
            bool retValue = true;
            // The probe asks for 0 bytes at offset 0; its success means the file exists and leaves
            // its size in FileSize for the loop below.
            if (!myRsiUploadPacket.SendUploadFilePacket(myRsiStream, netRd, destResNumber, "SYM", 0, 0, destResNumber, rsiChannel)) // only for detection
            {
                retValue = false;
                OpcForm.OPCLog.Warn("IsaComRsiThread: Res:" + destResNumber + ", UploadFilesRequest : No SYMBOL file on target");
            }

            if (retValue)
            {
                // Each chunk is capped at clientToServerMaxSize and appended in order, so a
                // 2500-byte file with a cap of 1024 is read as 1024, 1024 and 452 bytes at offsets
                // 0, 1024 and 2048.
                uint remainToUpload = myRsiUploadPacket.FileSize;
                uint offsetToUpload = 0;
                uint sizeToUpload = 0;
                // fileBytes is shared by all three uploads, so it is cleared before each one.
                fileBytes.Clear();

                while (remainToUpload > 0 && !isUploadError)
                {
                    sizeToUpload = remainToUpload;

                    if (sizeToUpload > clientToServerMaxSize)
                    {
                        sizeToUpload = clientToServerMaxSize;
                    }

                    // send packet
                    if (!myRsiUploadPacket.SendUploadFilePacket(myRsiStream, netRd, destResNumber, "SYM", sizeToUpload, offsetToUpload, destResNumber, rsiChannel))
                    {
                        isUploadError = true;
                        remainToUpload = 0;
                        OpcForm.OPCLog.Error("IsaComRsiThread: Res:" + destResNumber + ", RsiUploadFilePacket ERROR: " + myRsiUploadPacket.RetCheck);
                        // Setting remainToUpload to zero with isUploadError ends the loop after
                        // the first failed chunk.
                        returnedIPCError = unchecked((EnumResultCode)0x80040005);
                    }
                    else
                    {   // update
                        remainToUpload -= sizeToUpload;
                        offsetToUpload += sizeToUpload;

                        fileBytes.AddRange(myRsiUploadPacket.FileData);
                    }
                }
            }

            if (retValue && !isUploadError)
            {
                // new file name   
                string outputFileName = directoryName; // directory where files are
                // The output name is the directory, moduleName, "_IDS", the resource number padded
                // to three digits and a two-digit file index; resource 7 gives
                // <dir>\<module>_IDS00701 for the symbol file, and the user data and zipped source
                // files end in 02 and 03.
                outputFileName += "\\";
                outputFileName += moduleName;
                outputFileName += "_IDS";
                outputFileName += destResNumber.ToString("D3");
                outputFileName += "01";

                FileInfo opcOutputFileStream = new FileInfo(outputFileName);

                // creates an empty file
                FileStream fileStream = opcOutputFileStream.Create();
                BinaryWriter writer = new BinaryWriter(fileStream);

                byte[] tempFileBytes = new byte[fileBytes.Count];
                fileBytes.CopyTo(tempFileBytes);

                writer.Write(tempFileBytes);
                writer.Close();

                OpcForm.OPCLog.Info("IsaComRsiThread: Res:" + destResNumber + ", Uploaded successfully file : " + outputFileName);
            }

            // Upload errors return at once, before the next file is probed; a file that is merely
            // absent on the target does not change the result.
            if (isUploadError)
            {
                return unchecked((EnumResultCode)0x80040005);
            }

            // user data file: file1 and file2
            retValue = true;
            if (!myRsiUploadPacket.SendUploadFilePacket(myRsiStream, netRd, destResNumber, "UDAT", 0, 0, destResNumber, rsiChannel)) // only for detection
            {
                retValue = false;
                OpcForm.OPCLog.Warn("IsaComRsiThread: Res:" + destResNumber + ", UploadFilesRequest : No USER DATA file on target");
            }

            if (retValue)
            {
                // A reported size of 0 skips the loop and writes an empty output file, here as for
                // the other two files.
                uint remainToUpload = myRsiUploadPacket.FileSize;
                uint offsetToUpload = 0;
                uint sizeToUpload = 0;
                fileBytes.Clear();

                while (remainToUpload > 0 && !isUploadError)
                {
                    sizeToUpload = remainToUpload;

                    if (sizeToUpload > clientToServerMaxSize)
                    {
                        sizeToUpload = clientToServerMaxSize;
                    }

                    // send packet
                    if (!myRsiUploadPacket.SendUploadFilePacket(myRsiStream, netRd, destResNumber, "UDAT", sizeToUpload, offsetToUpload, destResNumber, rsiChannel))
                    {
                        isUploadError = true;
                        remainToUpload = 0;
                        OpcForm.OPCLog.Error("IsaComRsiThread: IP:" + hostName + " Res:" + destResNumber + ", RsiUploadFilePacket ERROR: " + myRsiUploadPacket.RetCheck);
                        returnedIPCError = unchecked((EnumResultCode)0x80040005);
                    }
                    else
                    {   // update
                        remainToUpload -= sizeToUpload;
                        offsetToUpload += sizeToUpload;

                        fileBytes.AddRange(myRsiUploadPacket.FileData);
                    }
                }
            }

            if (retValue && !isUploadError)
            {
                // new file name  
                string outputFileName = directoryName; // directory where files are
                outputFileName += "\\";
                outputFileName += moduleName;
                outputFileName += "_IDS";
                outputFileName += destResNumber.ToString("D3");
                outputFileName += "02";

                FileInfo opcOutputFileStream = new FileInfo(outputFileName);

                // creates an empty file
                FileStream fileStream = opcOutputFileStream.Create();
                BinaryWriter writer = new BinaryWriter(fileStream);

                byte[] tempFileBytes = new byte[fileBytes.Count];
                fileBytes.CopyTo(tempFileBytes);

                writer.Write(tempFileBytes);
                writer.Close();

                OpcForm.OPCLog.Info("IsaComRsiThread: Res:" + destResNumber + ", Uploaded successfully file : " + outputFileName);
            }

            if (isUploadError)
            {
                return unchecked((EnumResultCode)0x80040005);
            }

            // embedded zipped source : file1
            retValue = true;
            // The embedded zipped source is the last file; its errors fall through to the returned
            // code rather than an early return, which yields the same value.
            if (!myRsiUploadPacket.SendUploadFilePacket(myRsiStream, netRd, destResNumber, "EZS", 0, 0, destResNumber, rsiChannel)) // only for detection
            {
                retValue = false;
                OpcForm.OPCLog.Warn("IsaComRsiThread: Res:" + destResNumber + ", UploadFilesRequest : No EMBEDDED ZIPPED SOURCE file on target");
            }

            if (retValue)
            {
                uint remainToUpload = myRsiUploadPacket.FileSize;
                uint offsetToUpload = 0;
                uint sizeToUpload = 0;
                fileBytes.Clear();

                while (remainToUpload > 0 && !isUploadError)
                {
                    sizeToUpload = remainToUpload;

                    if (sizeToUpload > clientToServerMaxSize)
                    {
                        sizeToUpload = clientToServerMaxSize;
                    }

                    // send packet
                    if (!myRsiUploadPacket.SendUploadFilePacket(myRsiStream, netRd, destResNumber, "EZS", sizeToUpload, offsetToUpload, destResNumber, rsiChannel))
                    {
                        isUploadError = true;
                        remainToUpload = 0;
                        OpcForm.OPCLog.Error("IsaComRsiThread: Res:" + destResNumber + ", RsiUploadFilePacket ERROR: " + myRsiUploadPacket.RetCheck);
                        returnedIPCError = unchecked((EnumResultCode)0x80040005);
                    }
                    else
                    {   // update
                        remainToUpload -= sizeToUpload;
                        offsetToUpload += sizeToUpload;

                        fileBytes.AddRange(myRsiUploadPacket.FileData);
                    }
                }
            }

            if (retValue && !isUploadError)
            {
                // new file name   
                string outputFileName = directoryName; // directory where files are
                outputFileName += "\\";
                outputFileName += moduleName;
                outputFileName += "_IDS";
                outputFileName += destResNumber.ToString("D3");
                outputFileName += "03";

                FileInfo opcOutputFileStream = new FileInfo(outputFileName);

                // creates an empty file
                FileStream fileStream = opcOutputFileStream.Create();
                BinaryWriter writer = new BinaryWriter(fileStream);

                byte[] tempFileBytes = new byte[fileBytes.Count];
                fileBytes.CopyTo(tempFileBytes);

                writer.Write(tempFileBytes);
                writer.Close();

                OpcForm.OPCLog.Info("IsaComRsiThread: Res:" + destResNumber + ", Uploaded successfully file : " + outputFileName);
            }

            // S_OK is returned when no chunk failed, including the case where none of the three
            // files exists on the target.
            return returnedIPCError;
        }

        /*-----------------------------------------*/

        // tools wheel function

        /*-----------------------------------------*/

        // put resource to Frozen Mode
        private bool PutResourceToFrozenMode(ushort resNumber)
        {
            // get channel
            ushort rsiChannel = (ushort)resourceRsiChannels[resNumber];

            // table
            Hashtable writeList = new Hashtable();

            // create RESMODE request in FROZEN mode
            ReadWriteRequest myFrozenRequest = new ReadWriteRequest((IsaVariableIXLSimpleType)(byte)(RsiEnumerations.TYPE_BYTE), resNumber);
            // Builds a one-entry write list that sets the byte system variable ISA_SYSVA_RESMODE
            // of the resource to 0 and sends it on the resource's channel through the shared
            // myWriteRequest; on failure it logs the reply check and returns false.
            myFrozenRequest.VA = ISA_SYSVA_RESMODE;
            myFrozenRequest.ValueByte = 0;

            // The write list is keyed by the variable address and holds exactly one request here.
            writeList.Add(myFrozenRequest.VA, myFrozenRequest);

            bool npvSwicth = false;
            uint capabilities = (uint)resourceCapabilities[resNumber];
            // Bit 0x4 of the resource capabilities sets the npvSwicth flag passed to SendRequest;
            // capabilities 0x6 have the bit and give true, 0x3 lack it and give false.
            if ((capabilities & 0x000000004) != 0) // buffer available so use it
            {
                npvSwicth = true;
            }

            // send request
            if (!myWriteRequest.SendRequest(myRsiStream, netRd, writeList, npvSwicth, resNumber, rsiChannel))
            {
                OpcForm.OPCLog.Error("IsaComResThread : Res:" + resNumber + ", PutResourceToFrozenMode : WRITE ERROR with the target: " + myWriteRequest.RetCheck);
                return false;
            }

            return true;
        }

        // put resource to Real Time Mode
        private bool PutResourceToRealTimeMode(ushort resNumber)
        {
            // get channel
            ushort rsiChannel = (ushort)resourceRsiChannels[resNumber];

            // table
            Hashtable writeList = new Hashtable();

            // create RESMODE request in RT mode
            ReadWriteRequest myRTRequest = new ReadWriteRequest((IsaVariableIXLSimpleType)(byte)(RsiEnumerations.TYPE_BYTE), resNumber);
            // Same single-byte write as the frozen case, but the mode value is MD_RUN instead of
            // 0; the capability bit and failure handling are identical.
            myRTRequest.VA = ISA_SYSVA_RESMODE;
            myRTRequest.ValueByte = (byte)(RsiEnumerations.MD_RUN);

            writeList.Add(myRTRequest.VA, myRTRequest);

            bool npvSwicth = false;
            uint capabilities = (uint)resourceCapabilities[resNumber];
            if ((capabilities & 0x000000004) != 0) // buffer available so use it
            {
                npvSwicth = true;
            }

            // send request
            if (!myWriteRequest.SendRequest(myRsiStream, netRd, writeList, npvSwicth, resNumber, rsiChannel))
            {
                OpcForm.OPCLog.Error("IsaComResThread : Res:" + resNumber + ", PutResourceToRealTimeMode : WRITE ERROR with the target: " + myWriteRequest.RetCheck);
                return false;
            }

            return true;
        }
    }
    /*---------------------------------------------------*/
    //        END OF ZALVELIA'S COM RSI REQUEST THREAD 
    /*---------------------------------------------------*/
}

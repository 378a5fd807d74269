/*
 * Carries out target-side commands for OPC requests over RSI through myRsiStream and netRd, and
 * uploads project, symbol-table and network-configuration .xtc files to the target. Each Execute
 * method first passes the request through IsaReadyToExecute, then builds an Rsi* sender, sends one
 * command and records the outcome in theRequest.Value as a ValueQT with GOOD or BAD quality. The
 * download methods share one pattern: an optional abort, a prepare or init command carrying the
 * file length, the whole file read into memory, blocks sent at increasing offsets no larger than
 * both clientToServerMaxSize and the target's announced packet size, and then a link command.
 * While sending, they update shared progress fields that other code can read: per-resource file
 * name and percent maps, or a single project file name and percent. DownloadProject also rereads
 * opcRequestVarList.CommandStatus between stages and stops as soon as it reads IDLE.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Collections;
using System.IO;
using Softing.OPCToolbox;
using ZalveLia.OPC.DA;
#region IsaComRsiThread
/**
 * This IsaComRsiThread derived class
 * manages the IsaCom thread with RSI driver 
 * It uses it's request list : opcRequestVarList
 */

namespace ZalveLia.OPC.DA
{
    internal partial class IsaComRsiThread : IsaComThread
    {
        #region methods   ExecuteCustomCommand 
        /**
         * Treat requests with Custom Command
         */

        private EnumResultCode ExecuteCustomCommand(IsaRequest theRequest)
        {

            // res stays S_OK whenever the readiness check passes, and the send outcome is reported
            // through theRequest.Result instead, so a caller must read the request and not this
            // return value.
            EnumResultCode res = EnumResultCode.S_OK;

            // When the readiness check fails, the method returns at once and leaves the request in
            // the list with its value unchanged.
            if (!IsReadyToExecute(theRequest, 0))
            {
                return EnumResultCode.E_FAIL;
            }

            RsiCustomCommand theCustomCommand = new RsiCustomCommand();

            // The request value is cast to a string and then searched. It holds the command as
            // text of the form C=#,CA1=#,... with unsigned decimal numbers.
            string customCommandStringToParse = (string)theRequest.Value.Data;
            // resultString only holds the text of the number currently being parsed, and it is
            // overwritten before any use.
            string resultString = "BadFood";
            UInt32 customcommandNumber = 0;
            // There are four argument slots, zero by default. A string without "C=" sends command
            // 0 with all four arguments at zero.
            UInt32[] args = { 0, 0, 0, 0 };

            // parse value, find args
            if (customCommandStringToParse.Contains("C="))
            {
                //first part of string is C=#
                //numbers are unsigned
                customCommandStringToParse = customCommandStringToParse.Remove(0, customCommandStringToParse.IndexOf("=") + 1);
                // Example: "C=5,CA1=10,CA2=20" has become "5,CA1=10,CA2=20" after the removal
                // above, and the text before the first comma, "5", is the command number.
                if (customCommandStringToParse.Contains(","))
                {
                    resultString = customCommandStringToParse.Remove(customCommandStringToParse.IndexOf(","));
                    customcommandNumber = Convert.ToUInt32(resultString);
                }
                else
                {
                    // With no comma, the whole remainder is the command number, so "C=7" gives 7.
                    // Convert.ToUInt32 throws on text that is not an unsigned number, and nothing
                    // in this method catches it.
                    customcommandNumber = Convert.ToUInt32(customCommandStringToParse);
                }

                //now parse args if there are any CA1=#,CA2=#,CA3=#,CA4=#
                int i = 0;
                // Each pass cuts through the next "=" and reads up to the next comma or the end.
                // Continuing the example, "5,CA1=10,CA2=20" gives args[0]=10 and leaves
                // "10,CA2=20", then args[1]=20 and leaves "20", and the loop ends because no "="
                // remains. Arguments fill the slots by their position in the string, not by the
                // digit after CA.
                while (customCommandStringToParse.Contains("="))
                {
                    customCommandStringToParse = customCommandStringToParse.Remove(0, customCommandStringToParse.IndexOf("=") + 1);
                    if (customCommandStringToParse.Contains(","))
                    {
                        resultString = customCommandStringToParse.Remove(customCommandStringToParse.IndexOf(","));
                        args[i] = Convert.ToUInt32(resultString);
                        i++;
                    }
                    else
                    {
                        args[i] = Convert.ToUInt32(customCommandStringToParse);
                        i++;
                    }
                }
            }// got args, do command
            // The command number and arguments go to the CMG resource and channel, not to the
            // resource named by the request's address space element.
            if (theCustomCommand.SendCustomCommand(this.myRsiStream, this.netRd,
                  customcommandNumber, args, this.resNumber_CMG, this.rsiChannelNumber_CMG))
            {
                //Trace
                OpcForm.OPCLog.Info("isaComRsiThread: IP:" + this.hostName + ", Sent custom command successfully");
                // On success the request carries an empty string with GOOD quality. On failure it
                // keeps its original data with BAD quality and an E_FAIL result.
                string returnValue = "";
                theRequest.Value = new ValueQT(returnValue, EnumQuality.GOOD, DateTime.UtcNow);
                theRequest.Result = EnumResultCode.S_OK;
            }
            else
            {
                //Trace
                //handle bad request somehow, like sending back orginal request value
                theRequest.Value = new ValueQT(theRequest.Value.Data, EnumQuality.BAD, DateTime.UtcNow);
                theRequest.Result = EnumResultCode.E_FAIL;
            }

            //complete theRequest and remove it from the opcRequestVarList
            opcRequestVarList.CommandStatus = ThreadCommandStatus.IDLE;
            // Unlike the other Execute methods here, this one resets the list status to IDLE,
            // completes the request itself and then removes entry 0 of opcRequestVarList.
            // theRequest must therefore be at the head of the list.
            theRequest.Complete();
            opcRequestVarList.RemoveAt(0);
            return res;
        }
        #endregion ExecuteCustomCommand

        #region methods   ExecuteStorageCleanup 
        /**
         * Treat requests with resource storage cleanup 
         */

        private EnumResultCode ExecuteStorageCleanup(IsaRequest theRequest)
        {
            EnumResultCode res = EnumResultCode.S_OK;

            // If the readiness check fails, E_FAIL is returned before any command is sent.
            if (!IsReadyToExecute(theRequest, 0))
            {
                return EnumResultCode.E_FAIL;
            }

            RsiStorageCleanup theCleanup = new RsiStorageCleanup();

            // The cleanup is sent to the CMG resource and channel and takes no resource number
            // from the request.
            if (theCleanup.SendStorageCleanup(this.myRsiStream, this.netRd,
                  this.resNumber_CMG, this.rsiChannelNumber_CMG))
            {
                //Trace
                OpcForm.OPCLog.Info("isaComRsiThread: Resource Storage Cleanup");
                // A value of 0 with GOOD quality marks success. This method neither completes nor
                // removes the request and does not set its Result.
                theRequest.Value = new ValueQT(0, EnumQuality.GOOD, DateTime.UtcNow);

            }
            else
            {
                //treat if failed
                OpcForm.OPCLog.Error("isaComRsiThread: Resource Storage Cleanup ERROR: " + theCleanup.RetCheck);
                theRequest.Value = new ValueQT(0, EnumQuality.BAD, DateTime.UtcNow);
                // A failure shows twice: as BAD quality on the value and as E_FAIL in the return.
                res = EnumResultCode.E_FAIL;
            }

            return res;
        }
        #endregion ExecuteStorageCleanup

        #region methods   ExecuteDownloadUserFiles 
        /**
         * Treat requests with non rtf user files
         */

        private EnumResultCode ExecuteDownloadUserFiles(IsaRequest theRequest)
        {
            EnumResultCode res = EnumResultCode.S_OK;

            if (!IsReadyToExecute(theRequest, 0))
            {
                return EnumResultCode.E_FAIL;
            }

            // Targets whose targetRdcc is below 7 are refused before anything is sent. For
            // example, 6 takes the else branch, logs a warning and returns E_FAIL with the
            // original data marked BAD.
            if (targetRdcc >= Convert.ToUInt32(7))
            {
                // DownloadUserFiles works on the CMG resource and channel. On success the value
                // becomes the string "empty" with GOOD quality.
                if (DownloadUserFiles(theRequest, this.resNumber_CMG, this.rsiChannelNumber_CMG))
                {
                    string nullData = "empty";
                    theRequest.Value = new ValueQT(nullData, EnumQuality.GOOD, DateTime.UtcNow);
                }
                else
                {
                    //treat if failed
                    OpcForm.OPCLog.Error("isaComRsiThread: Downloaded User Files ERROR");
                    // The original request data is kept but marked BAD, and E_FAIL is returned.
                    theRequest.Value = new ValueQT(theRequest.Value.Data, EnumQuality.BAD, DateTime.UtcNow);
                    res = EnumResultCode.E_FAIL;
                }
            }
            else
            {
                //Trace
                OpcForm.OPCLog.Warn("isaComRsiThread: Downloaded User Files ERROR, target too old");
                theRequest.Value = new ValueQT(theRequest.Value.Data, EnumQuality.BAD, DateTime.UtcNow);
                res = EnumResultCode.E_FAIL;
            }
            return res;
        }
        #endregion ExecuteDownloadUserFiles

        #region methods   ExecuteGetStoredCrc 
        /**
         * Treat requests with GET CRC
         */

        private void ExecuteGetStoredCrc(IsaRequest theRequest)
        {
            // The resource being asked about comes from the request's address space element. It is
            // read before the readiness check and sent as the queried resource, alongside the CMG
            // resource and channel that carry the command.
            ushort resourceNumber = theRequest.AddressSpaceElement.IsaTargetResNb;

            if (!IsReadyToExecute(theRequest, 0))
            {
                return;
            }

            RsiResourceGetInfo theResourceGetter = new RsiResourceGetInfo();
            // The same RsiResourceGetInfo query exposes ResourceCrc, CompileDate and
            // CompileVersion. This method keeps only the CRC, and the date and version methods
            // below repeat the full query for their own field.
            if (theResourceGetter.SendResourceGetInfo(this.myRsiStream, this.netRd,
                                                      resourceNumber, this.resNumber_CMG, this.rsiChannelNumber_CMG))
            {
                theRequest.Value = new ValueQT(theResourceGetter.ResourceCrc, EnumQuality.GOOD, DateTime.UtcNow);
             }
            else
            {
                // A failed query stores the integer 0 with BAD quality, logs the returned check,
                // and returns before the success debug log.
                theRequest.Value = new ValueQT(0, EnumQuality.BAD, DateTime.UtcNow);
				OpcForm.OPCLog.Error("isaComRsiThread: Res:" + resourceNumber + ", Get RESOURCE INFO ERROR: " + theResourceGetter.RetCheck);
                return;
            }
            OpcForm.OPCLog.Debug("isaComRsiThread: Get Resource Info successfully");
        }
        #endregion ExecuteGetStoredCrc

        #region methods   ExecuteGetStoredDate 
        /**
         * Treat requests with GET COMPILE DATE 
         */

        private void ExecuteGetStoredDate(IsaRequest theRequest)
        {
            // Same resource lookup, readiness check and query as the CRC read above; only the
            // stored field differs.
            ushort resourceNumber = theRequest.AddressSpaceElement.IsaTargetResNb;

            if (!IsReadyToExecute(theRequest, 0))
            {
                return;
            }

            RsiResourceGetInfo theResourceGetter = new RsiResourceGetInfo();
            if (theResourceGetter.SendResourceGetInfo(this.myRsiStream, this.netRd,
                                                      resourceNumber, this.resNumber_CMG, this.rsiChannelNumber_CMG))
            {
                // CompileDate is treated as a count of seconds added to TIME_T_REF. For example,
                // 86400 gives the moment one day after TIME_T_REF.
                DateTime compileDate = TIME_T_REF.AddSeconds(theResourceGetter.CompileDate);
                theRequest.Value = new ValueQT(compileDate, EnumQuality.GOOD, DateTime.UtcNow);

            }
            else
            {
                // On failure the value is the integer 0, not a DateTime, so a client sees a
                // different data type together with BAD quality.
                theRequest.Value = new ValueQT(0, EnumQuality.BAD, DateTime.UtcNow);
				OpcForm.OPCLog.Error("isaComRsiThread: Res:" + resourceNumber + ", Get RESOURCE INFO ERROR: " + theResourceGetter.RetCheck);
                return;
            }
            OpcForm.OPCLog.Debug("isaComRsiThread: Get Resource Info successfully");
        }
        #endregion ExecuteGetStoredDate

        #region methods   ExecuteGetStoredVersion 
        /**
         * Treat requests with GET COMPILE VERSION 
         */

        private void ExecuteGetStoredVersion(IsaRequest theRequest)
        {
            ushort resourceNumber = theRequest.AddressSpaceElement.IsaTargetResNb;

            if (!IsReadyToExecute(theRequest, 0))
            {
                return;
            }

            RsiResourceGetInfo theResourceGetter = new RsiResourceGetInfo();
            if (theResourceGetter.SendResourceGetInfo(this.myRsiStream, this.netRd,
                                                      resourceNumber, this.resNumber_CMG, this.rsiChannelNumber_CMG))
            {
                // CompileVersion is stored exactly as the query returns it. The failure path again
                // stores 0 with BAD quality.
                theRequest.Value = new ValueQT(theResourceGetter.CompileVersion, EnumQuality.GOOD, DateTime.UtcNow);

            }
            else
            {
                theRequest.Value = new ValueQT(0, EnumQuality.BAD, DateTime.UtcNow);
				OpcForm.OPCLog.Error("isaComRsiThread: Res:" + resourceNumber + ", Get RESOURCE INFO ERROR: " + theResourceGetter.RetCheck);
                return;
            }
            OpcForm.OPCLog.Debug("isaComRsiThread: Get Resource Info successfully");
        }
        #endregion GetStoredVersion

        #region methods   ExecuteDownloadNetworkConf  
        /**
         * Treat requests with Download Network Configuration
         */

        private EnumResultCode ExecuteDownloadNetworkConf(IsaRequest theRequest)
        {
            EnumResultCode res = EnumResultCode.S_OK;

            if (!IsReadyToExecute(theRequest, 0))
            {
                return EnumResultCode.E_FAIL;
            }

            // The network table goes to the IXD resource and channel, not to the CMG ones used by
            // the command methods above.
            if (DownloadNetworkTable(theRequest, this.resNumber_IXD, this.rsiChannelNumber_IXD))
            {
                // Success stores a null value with GOOD quality and logs it. The request is not
                // completed here.
                theRequest.Value = new ValueQT(null, EnumQuality.GOOD, DateTime.UtcNow);

                OpcForm.OPCLog.Info("isaComRsiThread: DownloadNetRouting table successfully");
            }
            else
            {
                theRequest.Value = new ValueQT(theRequest.Value.Data, EnumQuality.BAD, DateTime.UtcNow);
                // Failure returns E_INVALIDARG rather than E_FAIL, and keeps the original data
                // with BAD quality.
                res = EnumResultCode.E_INVALIDARG;
            }
            return res;
        }
        #endregion DownloadNetworkConf

        #region methods   ExecuteChangePassword 
        /**
         * Treat requests with Change Password
         */

        private EnumResultCode ExecuteChangePassword(IsaRequest theRequest)
        {
            EnumResultCode res = EnumResultCode.S_OK;


            if (!IsReadyToExecute(theRequest, 0))
            {
                return EnumResultCode.E_FAIL;
            }

            // The value is expected to be a string holding two name=value fields separated by a
            // comma.
            string valueWithName = (string)theRequest.Value.Data;

            // Without both "=" and "," nothing is sent and the method still returns S_OK. No path
            // of this method changes the request value.
            if ((valueWithName.Contains("=")) && (valueWithName.Contains(",")))
            {
                try
                {
                    // This takes the text between the first "=" and the first ",". For "A=bc,D=ef"
                    // the first "=" is at index 1 and the comma at 4, so Substring(2, 2) gives
                    // "bc". A comma before the first "=" makes the length negative, Substring
                    // throws, and the catch below handles it.
                    string userNameAndFirstOfTwoPasswords = valueWithName.Substring(valueWithName.IndexOf("=") + 1, (valueWithName.IndexOf(",") - (valueWithName.IndexOf("=") + 1)));
                    userNameAndFirstOfTwoPasswords = userNameAndFirstOfTwoPasswords.Replace("\0", "");

                    // Continuing the example, this leaves "bc,D=ef", whose remaining "=" marks the
                    // start of the second field.
                    valueWithName = valueWithName.Substring(valueWithName.IndexOf("=") + 1); //2nd half both passwords
                    // If the remainder has no "=", nothing is sent and S_OK is returned.
                    if (valueWithName.Contains("="))
                    {
                        //either valid or not valid on server side
                        string theLastPassword = valueWithName.Substring(valueWithName.IndexOf("=") + 1);
                        // In the example this yields "ef". Null characters are removed from both
                        // parts before they are sent.
                        theLastPassword = theLastPassword.Replace("\0", "");

                        RsiPasswordChange passwordChangeSender = new RsiPasswordChange();
                        // The last password is passed before the first field, and the command goes
                        // to the IXD resource and channel. A refused change is logged with the
                        // returned check and yields E_FAIL.
                        if (!passwordChangeSender.SendPasswordChange(this.myRsiStream, this.netRd, theLastPassword, userNameAndFirstOfTwoPasswords,
                                                                    this.resNumber_IXD, this.rsiChannelNumber_IXD))
                        {
                            OpcForm.OPCLog.Error("isaComRsiThread: " + ", CHANGE PASSWORD ERROR: " + passwordChangeSender.RetCheck);
                            res = EnumResultCode.E_FAIL;
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    OpcForm.OPCLog.Error("isaComRsiThread: Could not set password", ex);
                    // Any exception from parsing or sending is logged, a mini dump is written
                    // named from the thread's string form plus the suffix "9", and E_FAIL is
                    // returned.
                    OpcCrashDump.CreateMiniDump(this.ToString() + "9");
                    res = EnumResultCode.E_FAIL;
                }
            }
            return res;
        }
        #endregion ExecuteChangePassword

        #region methods   ExecuteCheckPassword 
        /**
         * Treat requests with Check Password
         */

        private EnumResultCode ExecuteCheckPassword(IsaRequest theRequest)
        {
            EnumResultCode res = EnumResultCode.S_OK;


            if (!IsReadyToExecute(theRequest, 0))
            {
                return EnumResultCode.E_FAIL;
            }

            RsiPasswordCheck passwordCheckSender = new RsiPasswordCheck();
            // The request string is sent as is. Unlike the change path, null characters are not
            // removed here.
            string rawSecondPasswordAttempt = (string)theRequest.Value.Data;

            // The check is sent on the IXD resource and channel. Only the return code reports the
            // outcome; the request value is left unchanged.
            if (!passwordCheckSender.SendPasswordCheck(this.myRsiStream, this.netRd, rawSecondPasswordAttempt, this.resNumber_IXD, this.rsiChannelNumber_IXD))
            {
                OpcForm.OPCLog.Error("isaComRsiThread: " + ", CHECK PASSWORD ERROR: " + passwordCheckSender.RetCheck);
                res = EnumResultCode.E_FAIL;
            }
            return res;
        }
        #endregion ExecuteCheckPassword

        #region methods DownloadProject
        /**
         * Download project using RSI
         * In fact the downloaded project is made of .xtc files named by resource name :
         * - resourceName_Conf.xtc  for Design Info
         * - resourceName_pou_#.xtc for each POU listed in the download order file
         * then the download is linked
         */
        private bool DownloadProject(IsaRequest theRequest, IsaComList opcRequestVarList, 
                                    bool saveAfterDownload)
        {
            // The target resource comes from the request. Its RSI channel and name are looked up
            // by that number in resourceRsiChannels and resourceNames, and the name prefixes every
            // file this method opens.
            ushort resourceNumber = theRequest.AddressSpaceElement.IsaTargetResNb;
             ushort rsiChannel = (UInt16)resourceRsiChannels[resourceNumber];
            string resourceName = (string)resourceNames[resourceNumber];
            // This starts at the client limit and is replaced by the target's MaxPacketSize once
            // the prepare command succeeds.
            uint packetMaxSize = this.clientToServerMaxSize;

            // Both guards return false before any command is sent: the redistributable flag must
            // be set and targetMode must equal 1.
            if (!OpcForm.opcRedistributableInstalled)
            {
                OpcForm.OPCLog.Error("isaComRsiThread: Res:" + resourceNumber + ", Cannot Download Project, OPC Foundation redistributable not installed");
                return false;
            }
            if (targetMode != 1)
            {
                //not our State machine won't let us change state through downloading
                OpcForm.OPCLog.Error("IsaComRsiThread: Res:" + resourceNumber + ", Cannot Download Project, Target is not in TIC code mode");
                return false;
            }

            OpcForm.OPCLog.Info("isaComRsiThread: Res:" + resourceNumber + ", DownloadProject");

            //Abort current downloading if needed
            RsiDownloadAbort abortSender = new RsiDownloadAbort();
            // Any download already in progress for this resource is aborted first. The abort
            // result is not checked, so a failed abort does not stop the sequence.
            abortSender.SendDownloadAbort(this.myRsiStream, this.netRd, resourceNumber, rsiChannel);

            //find out if theRequest.Value.Data has the name of project directory with path (ISaComThread has ability to break it up)
            string downloadDirectoryName = (string)theRequest.Value.Data;
            // Null characters are stripped so the value can be used as a path. It names the folder
            // holding the .xtc files and DwlOrder.txt.
            if (downloadDirectoryName.Contains("\0"))
                downloadDirectoryName = downloadDirectoryName.Replace("\0", "");

            //Design  infoxtc file
            string downloadFileName = downloadDirectoryName;
            downloadFileName += @"\";

            string fileNameBase = resourceName;
            fileNameBase += "_Conf.xtc";

            // Example: directory D and resource R give the path D\R_Conf.xtc.
            downloadFileName += fileNameBase;

            //used for open
            FileInfo f = new FileInfo(downloadFileName);
            bool designInfoPrepared = false;

            //used when sending config and usually named with resource name            
            bool designInfoDownloaded = false;

            //prepare sending as soon as you map design info from xtc file
            RsiDownloadPrepare prepareSender = new RsiDownloadPrepare();
            if (f.Exists)
            {
                // The prepare command announces the full configuration file length in bytes. The
                // later stages run only if it succeeds.
                if (!prepareSender.SendDownloadPrepare(myRsiStream, netRd, (uint)f.Length, resourceNumber, rsiChannel))
                {
                    OpcForm.OPCLog.Error("isaComRsiThread: DOWNLOAD PREPARE ERROR: " + prepareSender.RetCheck);
                }
                else
                {
                    OpcForm.OPCLog.Info("isaComRsiThread: DownloadProject : Sent PREPARE config, , resourceNumber: " + resourceNumber);
                    designInfoPrepared = true;

                }
            }
            else
            {
                OpcForm.OPCLog.Error("isaComRsiThread: DOWNLOAD PROJECT ERROR, config file not found:" + downloadFileName);
            }

            if (designInfoPrepared)
            {
                bool notDone = false;
                uint bytesSent = 0;
                uint totalNumberToSend = (uint)f.Length;
                uint blockSize = 0;
                // Each block is the smaller of clientToServerMaxSize and this target-announced
                // MaxPacketSize, or the whole remainder when that fits within both.
                packetMaxSize = prepareSender.MaxPacketSize;

                //split the file into packets and send with while loop below
                RsiDownloadConfigPacket configDownloadPacketSender = new RsiDownloadConfigPacket();

                //clunky way to convert xtc to something readable by DownloadConfigPacket, BinaryReader part maybe cleaned.
                byte[] configXtcInfoAsByteArray = new byte[f.Length];
                // The whole file is read into memory and wrapped in an ArrayList of bytes, so
                // slices can be copied out by offset.
                BinaryReader br = new BinaryReader(f.OpenRead());
                br.Read(configXtcInfoAsByteArray, 0, (int)f.Length);
                ArrayList arrayConfig = new ArrayList(configXtcInfoAsByteArray);
                // Progress entries are keyed by resource number. An existing entry is reset to
                // this file name and 0 percent; otherwise a new entry is added, so each resource
                // has at most one entry in each map.
                if (currentDownloadedResourceFileNames.ContainsKey(resourceNumber))
                {
                    currentDownloadedResourceFileNames[resourceNumber] = fileNameBase;
                    currentDownloadedResourceFilePercents[resourceNumber] = 0.0f;  //set initial %
                } else
                {
                    currentDownloadedResourceFileNames.Add(resourceNumber, fileNameBase);
                    currentDownloadedResourceFilePercents.Add(resourceNumber, 0.0f);  //set initial %
                }

                while (totalNumberToSend > 0 && !notDone)
                {
                    //figure out how much bytes to send: max size defined by tgt and current size of config file to send
                    if (totalNumberToSend > clientToServerMaxSize || totalNumberToSend > packetMaxSize)
                    {
                        // Example: 2500 bytes left with limits 1024 and 1000 gives blocks of 1000,
                        // 1000 and 500 at offsets 0, 1000 and 2000.
                        blockSize = Math.Min(clientToServerMaxSize, packetMaxSize);
                    }
                    else
                    {
                        blockSize = totalNumberToSend;
                    }

                    //split the current packet into bytes and send
                    byte[] configSlice = new byte[blockSize];
                    arrayConfig.CopyTo((int)bytesSent, configSlice, 0, (Int32)blockSize);
                    // Each packet carries its byte offset, bytesSent. A rejected packet ends the
                    // loop with notDone set, which leaves designInfoDownloaded false.
                    if (!configDownloadPacketSender.SendDownloadConfigPacket(myRsiStream, netRd, bytesSent, configSlice, resourceNumber, rsiChannel))
                    {
                        totalNumberToSend = 0;
                        notDone = true; //if error downloading config packet, set up to exit loop
                        OpcForm.OPCLog.Error("isaComRsiThread: Res:" + resourceNumber + ", DOWNLOAD CONFIG PACKET ERROR: " + configDownloadPacketSender.RetCheck);
                    }
                    else
                    {
                        //good send of packet, ready to send next packet
                        totalNumberToSend -= blockSize;
                        // Progress is bytes sent divided by file length, times 100, computed in
                        // floating point. After the first 1000 of 2500 bytes it reads 40.
                        bytesSent += blockSize;

                        //update % complete of this xtc file sent
                        currentDownloadedResourceFilePercents[resourceNumber] = (float)(100.0 * (bytesSent / (float)f.Length));
                    }
                }
                designInfoDownloaded = !notDone;
                if (designInfoDownloaded)
                {
                    OpcForm.OPCLog.Info("isaComRsiThread: DownloadProject : Downloaded config file successfully, , resourceNumber: " + resourceNumber);
                }
                br.Close();
            }

            // CommandStatus is checked again after each stage. Once the list reads IDLE, every
            // later stage is skipped and the method returns false without linking.
            if (opcRequestVarList.CommandStatus == ThreadCommandStatus.IDLE)
            {
                //protect from complete request immediately after it's taken
                designInfoDownloaded = false;
            }
            //allocate space for POU in target
            bool programAllocated = false;
            if (designInfoDownloaded)
            {

                RsiDownloadPouAlloc allocatePouSender = new RsiDownloadPouAlloc();
                // POU space is allocated only after the configuration file has fully reached the
                // target. ISA_RC_BADTGTNAME is logged on its own, naming targetName, as a mismatch
                // between the project's target name and the connected target.
                if (!allocatePouSender.SendDownloadPouAlloc(myRsiStream, netRd, resourceNumber, rsiChannel))
                {
                    if (allocatePouSender.RetCheck == IsaReturnedCheck.ISA_RC_BADTGTNAME)
                    {
                        OpcForm.OPCLog.Error("isaComRsiThread: DownloadProject : " + "Project target name: " + targetName + " not the same as the target one");
                    }
                    else
                    {
                        OpcForm.OPCLog.Error("isaComRsiThread: Res:" + resourceNumber + ", DOWNLOAD POU ALLOC ERROR: " + allocatePouSender.RetCheck);
                    }
                }
                else
                {
                    OpcForm.OPCLog.Info("isaComRsiThread: DownloadProject : Sent POU ALLOC, , resourceNumber: " + resourceNumber);
                    programAllocated = true;
                }
            }
            if (opcRequestVarList.CommandStatus == ThreadCommandStatus.IDLE)
            {
                //protect from complete request immediately
                programAllocated = false;
            }

            //find out which POU to download in download order file
            bool downloadPOU = false;
            // DwlOrder.txt in the same folder lists one POU number per line, in the order the POUs
            // are sent.
            string downloadOrderName = downloadDirectoryName + @"\DwlOrder.txt";

            FileInfo dwlOrderF = new FileInfo(downloadOrderName);
            //assume not empty and correctly formatted
            ArrayList pouOrderToDownload = new ArrayList();
            // The order file is read only when allocation succeeded. A missing file only logs a
            // warning.
            if (dwlOrderF.Exists)
            {
                if (programAllocated)
                {
                    StreamReader dwlOrderStream = File.OpenText(downloadOrderName);
                    string pouNumber = "";
                    // Each line is kept verbatim as a POU number, and reading any line sets
                    // downloadPOU.
                    while ((pouNumber = dwlOrderStream.ReadLine()) != null)
                    {
                        OpcForm.OPCLog.Info("isaComRsiThread: DownloadProject : POU to download : " + pouNumber);
                        pouOrderToDownload.Add(pouNumber);
                        downloadPOU = true;
                    }
                }
            }
            else
            {
                OpcForm.OPCLog.Warn("isaComRsiThread: DOWNLOAD PROJECT ERROR, file not found:" + downloadOrderName);
            }

            // Here notDownloaded is true when allocation succeeded but no POU was listed (missing
            // or empty order file), so linking still happens without POUs. When POUs are listed,
            // its value is set after they are sent.
            bool notDownloaded = programAllocated && !downloadPOU;
            if (programAllocated)
            {
                if (downloadPOU)
                {
                    bool downloadFail = false;
                    ushort packetCount = 0;
                    // Each listed POU is sent from D\R_pou_N.xtc, where N is the line text. For
                    // example, line "3" with resource R opens R_pou_3.xtc.
                    foreach (string tmpPOUnumber in pouOrderToDownload)
                    {
                        string fileName = downloadDirectoryName;
                        fileName += @"\";
                        string basePouXtcName = resourceName;
                        basePouXtcName += "_pou_";
                        basePouXtcName += tmpPOUnumber;
                        basePouXtcName += ".xtc";
                        fileName += basePouXtcName; //txt name to open
                        //used for open
                        FileInfo fPou = new FileInfo(fileName);
                        //number of bytes sent for this POU
                        uint pouByteSent = 0;

                        //number of bytes to send for this POU
                        uint pouTotalBytesToSend = (uint)fPou.Length;

                        uint pouBlockSize = 0;

                        byte[] pouFileChars = new byte[fPou.Length];
                        BinaryReader brPou = new BinaryReader(fPou.OpenRead());
                        brPou.Read(pouFileChars, 0, (int)fPou.Length);
                        ArrayList pouFileArrayChars = new ArrayList(pouFileChars);

                        RsiDownloadPouPacket pouDownloadPacketSender = new RsiDownloadPouPacket();
                        // packetCount is incremented once per POU file, not per packet. Every
                        // packet of the first POU carries 1, every packet of the second carries 2,
                        // and so on.
                        packetCount++;
                        // The name shown in the progress map stays the _Conf.xtc name during POU
                        // sending; only the percentage restarts at 0 for each POU.
                        currentDownloadedResourceFileNames[resourceNumber] = fileNameBase;  //for gui number
                        currentDownloadedResourceFilePercents[resourceNumber] = (float)0.0;  //set initial %

                        // Once downloadFail is set, later POUs are still opened and read, but this
                        // loop sends nothing for them.
                        while (pouTotalBytesToSend > 0 && !downloadFail)
                        {
                                                         //figure out how much bytes to send: max size defined by tgt and current size of POU file to send
                            if (pouTotalBytesToSend > clientToServerMaxSize || pouTotalBytesToSend > packetMaxSize)
                            {
                                pouBlockSize = Math.Min(clientToServerMaxSize, packetMaxSize);
                            }
                            else
                            {
                                pouBlockSize = pouTotalBytesToSend;
                            }

                            //split the current packet into bytes and send
                            byte[] pouSlice = new byte[pouBlockSize];
                            pouFileArrayChars.CopyTo((int)pouByteSent, pouSlice, 0, (Int32)pouBlockSize);
                            
                                // This uses the same slicing as the configuration loop, adding
                                // packetCount and the offset within the current POU file.
                                if (!pouDownloadPacketSender.SendDownloadPouPacket(myRsiStream, netRd, packetCount, pouByteSent, pouSlice, resourceNumber, rsiChannel))
                            {
                                pouTotalBytesToSend = 0;
                                downloadFail = true; //if error downloading POU packet, set up to exit loop
                                OpcForm.OPCLog.Error("isaComRsiThread: Res: " + resourceNumber + ", DOWNLOAD POU PACKET ERROR: " + pouDownloadPacketSender.RetCheck);
                            }
                            else
                            {
                                //good send of packet, ready to send next packet
                                pouTotalBytesToSend -= pouBlockSize;
                                pouByteSent += pouBlockSize;

                                //update % complete of this xtc POU file sent
                                currentDownloadedResourceFilePercents[resourceNumber] = (float)(100.0 * (pouByteSent / (float)fPou.Length));
                            }
                        }
                        brPou.Close();

                        if (!downloadFail)
                        {
                            OpcForm.OPCLog.Info("isaComRsiThread: DownloadProject : Downloaded POU : " + tmpPOUnumber + ", resourceNumber: " + resourceNumber);
                         }
                    }
                    // Linking proceeds only if no POU packet failed.
                    notDownloaded = !downloadFail;
                }
            }

            if (opcRequestVarList.CommandStatus == ThreadCommandStatus.IDLE)
            {
                //protect from complete request immediately after it's taken
                notDownloaded = false;
            }
            bool downloadFinished = false;
            if (notDownloaded)
            {
                RsiDownloadLink downloadLinkSender = new RsiDownloadLink();
                // SaveOptions is cleared to 0 when the caller did not ask to save after download;
                // otherwise the sender's default is kept.
                if (!saveAfterDownload)
                {
                    downloadLinkSender.SaveOptions = 0;
                }
                if (!downloadLinkSender.SendDownloadLink(myRsiStream, netRd, resourceNumber, rsiChannel))
                {
                    if (downloadLinkSender.RetCheck == IsaReturnedCheck.ISA_RC_BADTGTNAME)
                    {
                        OpcForm.OPCLog.Error("isaComRsiThread: DownloadProject : " + "Project target name: " + targetName + " not the same as the target one");
                    }
                    else
                    {
                        OpcForm.OPCLog.Error("isaComRsiThread: Res: "+resourceNumber+ ", LINK DOWNLOAD ERROR: " + downloadLinkSender.RetCheck);
                    }

                }
                else
                {
                    OpcForm.OPCLog.Info("isaComRsiThread: DownloadProject : Sent Download LINK, , resourceNumber: " + resourceNumber);
                    // true is returned only when the link command succeeds; every earlier failure
                    // leaves the result false.
                    downloadFinished = true;
                }
            }
            return downloadFinished;
        }
        #endregion DownloadProject

        #region methods DownloadSymbolTable 
        /**
         * Download Symbol Table
            * In fact the downloaded table is a .xtc file
         */
        private bool DownloadSymbolTable(IsaRequest theRequest, IsaComList opcRequestVarList)
        {
            // Uses the same resource, channel and name lookup as DownloadProject, but there is no
            // redistributable or target-mode check and no abort here.
            ushort resourceNumber = theRequest.AddressSpaceElement.IsaTargetResNb;
            ushort rsiChannel = (UInt16)resourceRsiChannels[resourceNumber];
            string resourceName = (string)resourceNames[resourceNumber];

            OpcForm.OPCLog.Info("isaComRsiThread: DownloadSymbolTable, , resourceNumber: " + resourceNumber);

            //find out if theRequest.Value.Data has the name of project directory with path (ISaComThread has ability to break it up)
            string downloadDirectoryName = (string)theRequest.Value.Data;
            if (downloadDirectoryName.Contains("\0"))
                downloadDirectoryName = downloadDirectoryName.Replace("\0", "");

            string downloadFileName = downloadDirectoryName;
            downloadFileName += @"\";
           
            string fileNameBase = resourceName;
            fileNameBase += "_SymbolsTarget.xtc"; 

            // Example: directory D and resource R give the path D\R_SymbolsTarget.xtc.
            downloadFileName += fileNameBase;

            FileInfo f = new FileInfo(downloadFileName);

            //used when sending symbols and usually named with resource name            
            bool downloadSymbolTableSuccess = false;

            //prepare sending as soon as you map design info from xtc file
            RsiDownloadOptionalModuleInit initSender = new RsiDownloadOptionalModuleInit();
            // When the file is present, an init command announces its length. A failed init is
            // only logged, and the packets below are still sent whenever the file exists.
            if (!f.Exists)
            {
                // nothing to send, the missing file is reported below
            }
            else if (!initSender.SendDownloadOptionalModuleInit(this.myRsiStream, this.netRd, (UInt32)f.Length, resourceNumber, rsiChannel))
            {
                OpcForm.OPCLog.Error("isaComRsiThread: DownloadSymbolTable : INIT ERROR: " + initSender.RetCheck);
            }
            else
            {
                OpcForm.OPCLog.Info("isaComRsiThread: DownloadSymbolTable : INIT sent");
            }


            if (f.Exists)
            {
                bool notDone = false;
                uint bytesSent = 0;
                uint totalNumberToSend = (uint)f.Length;
                uint blockSize = 0;
                // Block size combines the init sender's MaxPacketSize with clientToServerMaxSize,
                // as in DownloadProject.
                uint packetMaxSize = initSender.MaxPacketSize;

                //split the file into packets and send with while loop below
                RsiDownloadOptionalModulePacket symbolDownloadPacketSender = new RsiDownloadOptionalModulePacket();

                //clunky way to convert xtc to something readable by DownloadOptionalModule, BinaryReader part maybe cleaned.
                byte[] symbolXtcInfoAsByteArray = new byte[f.Length];
                BinaryReader br = new BinaryReader(f.OpenRead());
                br.Read(symbolXtcInfoAsByteArray, 0, (int)f.Length);
                ArrayList arraySymbol = new ArrayList(symbolXtcInfoAsByteArray);
                // The progress map entry is reset or added per resource, in the same way as for
                // the Design Info file.
                if (currentDownloadedResourceFileNames.ContainsKey(resourceNumber))
                {
                    currentDownloadedResourceFileNames[resourceNumber] = fileNameBase;
                    currentDownloadedResourceFilePercents[resourceNumber] = 0.0f;  //set initial %
                }
                else
                {
                    currentDownloadedResourceFileNames.Add(resourceNumber, fileNameBase);
                    currentDownloadedResourceFilePercents.Add(resourceNumber, 0.0f);  //set initial %
                }

                while (totalNumberToSend > 0 && !notDone)
                {
                    //figure out how much bytes to send: max size defined by tgt and current size of symbol file to send
                    if (totalNumberToSend > clientToServerMaxSize || totalNumberToSend > packetMaxSize)
                    {
                        blockSize = Math.Min(clientToServerMaxSize, packetMaxSize);
                    }
                    else
                    {
                        blockSize = totalNumberToSend;
                    }

                    //split the current packet into bytes and send
                    byte[] symbolSlice = new byte[blockSize];
                    arraySymbol.CopyTo((int)bytesSent, symbolSlice, 0, (Int32)blockSize);
                    // Each packet carries its offset. A failure stops the loop and is written to
                    // the console, not to OPCLog.
                    if (!symbolDownloadPacketSender.SendDownloadOptionalModulePacket(myRsiStream, netRd, bytesSent, symbolSlice, resourceNumber, rsiChannel))
                    {
                        totalNumberToSend = 0;
                        notDone = true; //if error downloading symbol packet, set up to exit loop
                        System.Console.WriteLine("isaComRsiThread: DownloadSymbolTable : DOWNLOAD PACKET ERROR: " + symbolDownloadPacketSender.RetCheck);
                    }
                    else
                    {
                        //good send of packet, ready to send next packet
                        totalNumberToSend -= blockSize;
                        bytesSent += blockSize;

                        //update % complete of this xtc file sent
                        currentDownloadedResourceFilePercents[resourceNumber] = (float)(100.0 * (bytesSent / (float)f.Length));
                    }
                }
                br.Close();
                // Success means every packet was accepted; no link or confirm step follows.
                downloadSymbolTableSuccess = !notDone;
                if (downloadSymbolTableSuccess)
                {
                    OpcForm.OPCLog.Info("isaComRsiThread: DownloadSymbolTable successfully, , resourceNumber: " + resourceNumber);
                }
            }
            else
            {
                OpcForm.OPCLog.Warn("isaComRsiThread: DOWNLOAD SYMBOL ERROR, file not found:" + downloadFileName);
            }

            //no final confirm for DownloadOptionalModule, so assume done.
            return downloadSymbolTableSuccess;
        }
        #endregion DownloadSymbolTable

        #region methods DownloadNetworkTable
        /**
         * Download Network Table to any resource or CMG
         * In fact the downloaded table is a .xtc file
         */
        private bool DownloadNetworkTable(IsaRequest theRequest, ushort destResNumber, ushort rsiChannel)
        {
            // Same guards as DownloadProject: the method returns false unless the redistributable
            // flag is set and targetMode equals 1.
            if (!OpcForm.opcRedistributableInstalled)
            {
                OpcForm.OPCLog.Error("isaComRsiThread: Res:" + destResNumber + ", Cannot Download NetRouting, OPC Foundation redistributable not installed");
                return false;
            }
            if (targetMode != 1)
            {
                //not our State machine won't let us change state through downloading
                OpcForm.OPCLog.Error("IsaComRsiThread: Res:" + destResNumber + ", Cannot Download NetRouting, Target is not in TIC code mode");
                return false;
            }

            //Abort current downloading if needed
            RsiDownloadAbort abortSender = new RsiDownloadAbort();
            // The abort goes to the destination resource and channel passed in, and its result is
            // not checked.
            abortSender.SendDownloadAbort(this.myRsiStream, this.netRd, destResNumber, rsiChannel);
            //Trace
            OpcForm.OPCLog.Info("isaComRsiThread: DownloadNetRouting ABORT sent");

            //find out if theRequest.Value.Data has the name of project directory with path (ISaComThread has ability to break it up)
            string downloadDirectoryName = (string)theRequest.Value.Data;
            if (downloadDirectoryName.Contains("\0"))
                downloadDirectoryName = downloadDirectoryName.Replace("\0", "");

            string downloadFileName = downloadDirectoryName;
            downloadFileName += @"\";

            // The file name comes from moduleName, not from a resource name, so every destination
            // reads the same file. For example, module M in directory D gives D\M_NetworkConf.xtc.
            string fileNameBase = moduleName;
            fileNameBase += "_NetworkConf.xtc";

            downloadFileName += fileNameBase;

            //used for open
            FileInfo f = new FileInfo(downloadFileName);
            bool routingTableReady = false;

            bool done = false;

            //prepare sending as soon as you map design info from xtc file
            RsiDownloadPrepare prepareSender = new RsiDownloadPrepare();
            if (f.Exists)
            {
                // Prepare announces the file length, and sending starts only if it succeeds.
                if (!prepareSender.SendDownloadPrepare(myRsiStream, netRd, (uint)f.Length, destResNumber, rsiChannel))
                {
                    OpcForm.OPCLog.Error("isaComRsiThread: DownloadNetRouting : DOWNLOAD PREPARE ERROR: " + prepareSender.RetCheck);
                }
                else
                {
                    routingTableReady = true;
                    OpcForm.OPCLog.Info("isaComRsiThread: DownloadNetRouting PREPARE sent");
                }
            }
            else
            {
                OpcForm.OPCLog.Error("isaComRsiThread: DOWNLOAD ROUTING TABLE ERROR, file not found:" + downloadFileName);
            }

            if (routingTableReady)
            {
                bool notDone = false;
                uint bytesSent = 0;
                uint totalNumberToSend = (uint)f.Length;
                uint blockSize = 0;
                uint packetMaxSize = prepareSender.MaxPacketSize;

                //split the file into packets and send with while loop below
                RsiDownloadConfigPacket configDownloadPacketSender = new RsiDownloadConfigPacket();

                //clunky way to convert xtc to something readable by DownloadConfigPacket, BinaryReader part maybe cleaned.
                byte[] configXtcInfoAsByteArray = new byte[f.Length];
                BinaryReader br = new BinaryReader(f.OpenRead());
                br.Read(configXtcInfoAsByteArray, 0, (int)f.Length);
                ArrayList arrayConfig = new ArrayList(configXtcInfoAsByteArray);

                // Progress goes to the single project file name and percent fields, not to the
                // per-resource maps.
                currentDownloadedProjectFileName = fileNameBase;
                currentDownloadedProjectFilePercent = (float)0.0;  //set initial %

                while (totalNumberToSend > 0 && !notDone)
                {
                    //figure out how much bytes to send: max size defined by tgt and current size of config file to send
                    if (totalNumberToSend > clientToServerMaxSize || totalNumberToSend > packetMaxSize)
                    {
                        blockSize = Math.Min(clientToServerMaxSize, packetMaxSize);
                    }
                    else
                    {
                        blockSize = totalNumberToSend;
                    }

                    //split the current packet into bytes and send
                    byte[] configSlice = new byte[blockSize];
                    arrayConfig.CopyTo((int)bytesSent, configSlice, 0, (Int32)blockSize);
                    // This uses the same configuration packet command and slicing as the Design
                    // Info step of DownloadProject, sent to destResNumber.
                    if (!configDownloadPacketSender.SendDownloadConfigPacket(myRsiStream, netRd, bytesSent, configSlice, destResNumber, rsiChannel))
                    {
                        totalNumberToSend = 0;
                        notDone = true; //if error downloading config packet, set up to exit loop
                        OpcForm.OPCLog.Error("isaComRsiThread: DownloadNetRouting : DOWNLOAD CONFIG PACKET ERROR: " + configDownloadPacketSender.RetCheck);
                    }
                    else
                    {
                        //good send of packet, ready to send next packet
                        totalNumberToSend -= blockSize;
                        bytesSent += blockSize;
                        currentDownloadedProjectFilePercent = (float)(100.0 * (bytesSent / (float)f.Length));
                    }

                }
                done = !notDone;
                br.Close();
            }

            // aborted becomes true only when the link command succeeds and is the method's return
            // value, so true means the table was both sent and linked.
            bool aborted = false;
            if (done)
            {
                RsiDownloadLink downloadLinkSender = new RsiDownloadLink();
                if (!downloadLinkSender.SendDownloadLink(myRsiStream, netRd, destResNumber, rsiChannel))
                {
                    if (downloadLinkSender.RetCheck == IsaReturnedCheck.ISA_RC_BADTGTNAME)
                    {
                        OpcForm.OPCLog.Error("isaComRsiThread: DownloadNetRouting : " + "Project target name: " + targetName + " not the same as the target one");
                    }
                    else
                    {
                        OpcForm.OPCLog.Error("isaComRsiThread: DownloadNetRouting : LINK DOWNLOAD ERROR: " + downloadLinkSender.RetCheck);
                    }
                }
                else
                {
                    aborted = true;
                }
            }
            return aborted;
        }
        #endregion DownloadNetworkTable
    }
    #endregion IsaComRsiThread
}

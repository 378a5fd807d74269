/*
 * Runs one connection thread per module. It opens a TCP link to the module's primary or secondary
 * address and performs the connect answer, the start dialog and an optional password check. It
 * then serves requests taken in order from the head of the shared request list until a stop is
 * requested. Only network table downloads, password changes and password checks are sent to the
 * target; without a live target each request is answered as out of service. The stream and reader
 * opened by ConnectToCommunicationChannel are used by every later call, so ConnectToLogicalModule
 * and the request handlers must run after it in the same pass. Any failure ends the pass: the
 * finally block closes the link, may swap address and waits one second, and the outer loop
 * reconnects.
 */
using System;
using System.IO;
using System.Net.Sockets;

using Softing.OPCToolbox;

namespace ZalveLia.OPC.DA {
    /// <summary>
    /// Keeps the state of one link: the socket, the stream and reader over it, the frames read
    /// while connecting, and the config thread that supplies addresses, port, password, redundancy
    /// flags and size limits.
    /// </summary>
    class IsaComIxdThread : IsaComThread {
        #region Fields
        /// <summary>
        /// Created anew by each connect attempt, then closed and cleared in Run's finally block.
        /// </summary>
        private TcpClient ixlClient;
        /// <summary>
        /// Connect answer read first on a new link; its DialogVersion is passed to the start
        /// dialog, so ConnectToLogicalModule needs a successful ConnectToCommunicationChannel
        /// before it.
        /// </summary>
        private EtcpConnectAnswerFrame myRxConnect;
        /// <summary>
        /// Set to 4094 by the constructor and sent in the start dialog request.
        /// </summary>
        private UInt16 resourceNumber;
        // Readers, writers and buffer
        private NetworkStream myNetStream;
        /// <summary>
        /// Wraps myNetStream; every Etcp message call in this class reads its answer through this
        /// reader, so the reader and the stream must belong to the same open link.
        /// </summary>
        private BinaryReader netRd;
        /// <summary>
        /// Rebuilt at the start of each connection pass with notificationID, then filled from the
        /// header that follows the connect answer.
        /// </summary>
        private EtcpCommonHeader myRxHeader;
        private EtcpGenericAnswerBody myRxGeneric;
        /// <summary>
        /// Source of configuration and of live flags such as CmgUsingSecondaryIP, and the place
        /// where download progress is reported.
        /// </summary>
        private IsaComCmgThread myCmgThread;
        #endregion
        public IsaComIxdThread(IsaComList inputListOfRequest, IsaComCmgThread theConfigCmgThread)
        {
            // The resource number and notificationID both start at 4094; notificationID is passed
            // with every message this thread sends.
            resourceNumber = 4094;
            notificationID = 4094;

            string name = theConfigCmgThread.ModuleName;
            // Index 0 holds the primary address and index 1 the secondary address handed to
            // InitValue.
            string[] ips = new string[2];
            ips[0] = theConfigCmgThread.PrimaryIP;
            ips[1] = theConfigCmgThread.SecondaryIP;
            TcpPortNumber = theConfigCmgThread.TcpPortNumber;
            string password = theConfigCmgThread.Password;
            InitValue(name, ips, inputListOfRequest, password);
            // Default size only; Run replaces it on each pass when the config thread gives a
            // positive ClientToServerMaxSize.
            clientToServerMaxSize = DEFAULT_CLIENT_TO_SERVER_SIZE;
            myCmgThread = theConfigCmgThread;
        }

        #region Overrided from AbstractThread
        /// <summary>
        /// The outer loop makes one pass per connection attempt until StopThread is set; the inner
        /// loop serves the list head by head. A request is removed only after it is handled, so one
        /// left behind by an exception is met again on the next pass.
        /// </summary>
        protected override void Run()
        {
            TimeSpan tickTime;
            IsaRequest theRequest = null;
            int numberOfRequest = 0;
            DateTime connectionOkMoment;
            bool changeIP = false;

            OpcForm.OPCLog.Info("IsaComIxdThread: STARTED, , IP:" + hostName);
            // Aquire mutex.
            opcRequestVarList.MutexThreadEnd.WaitOne();
            // MutexThreadEnd stays held while this loop runs and is released only after it ends.
            while (!opcRequestVarList.StopThread) {
                try {
                    // Fresh header and body objects for each pass, so nothing read on an earlier
                    // link is reused.
                    myRxHeader = new EtcpCommonHeader(notificationID);
                    myRxGeneric = new EtcpGenericAnswerBody();
                    // A false result does not end the pass; the inner loop then drains the list
                    // with out-of-service answers.
                    targetRunning = ConnectToCommunicationChannel();
                    if (targetRunning) {
                        if (usingSecondaryIP) {
                            OpcForm.OPCLog.Info("IsaComIxdThread: CONNECTED to secondary address, IP:" + hostName + ", Port:" + tcpPortNumber + ", Socket:" + ixlClient.Client.Handle.ToString());
                        } else {
                            OpcForm.OPCLog.Info("IsaComIxdThread: CONNECTED to primary address, IP:" + hostName + ", Port:" + tcpPortNumber + ", Socket:" + ixlClient.Client.Handle.ToString());
                        }
                    } else {
                        if (usingSecondaryIP) {
                            OpcForm.OPCLog.Error("IsaComIxdThread: COULD NOT CONNECT to secondary address, IP:" + hostName + ", Port:" + tcpPortNumber);
                        } else {
                            OpcForm.OPCLog.Error("IsaComIxdThread: COULD NOT CONNECT to primary address, IP:" + hostName + ", Port:" + tcpPortNumber);
                        }
                        // When redundancy is on, the config thread is not asking for the secondary
                        // address and isSecondaryIP is set, a failed connect marks changeIP so
                        // that the finally block switches to the other address before the next
                        // try.
                        if ((!myCmgThread.ConnectToSecondaryIP) && myCmgThread.RedondancyEnabled && isSecondaryIP)
                        { //try again 
                            changeIP = true;
                        }
                    }
                    // A failed start dialog or password check clears targetRunning, so queued
                    // requests are answered as out of service.
                    if (targetRunning) {
                        targetRunning = ConnectToLogicalModule();
                    }
                    // Overwrites the value left by the constructor and by ConnectToLogicalModule
                    // whenever the config thread holds a positive size; with zero or less, the
                    // earlier value stays.
                    if (myCmgThread.ClientToServerMaxSize > 0) {
                        clientToServerMaxSize = myCmgThread.ClientToServerMaxSize;
                    }
                    // Start point for the idle heartbeat timer.
                    connectionOkMoment = DateTime.UtcNow;
                    // Complete all requests in the list.
                    do {
                        theRequest = null;
                        // Each iteration handles only the head of the list.
                        if (opcRequestVarList.Count > 0) {
                            numberOfRequest++;
                            theRequest = opcRequestVarList[0];
                            // With no target, the request is answered as out of service and
                            // removed from the list, so the loop ends once the list is empty.
                            if (targetRunning == false) {
                                ReadWriteRequest theReadWrite;
                                // Bit-field elements build the answer from their original type and
                                // others from their simple type; the exception handlers below make
                                // the same choice.
                                if (theRequest.AddressSpaceElement.isBitField) {
                                    theReadWrite = new ReadWriteRequest(theRequest.AddressSpaceElement.ElementOriginalType);
                                } else {
                                    theReadWrite = new ReadWriteRequest(theRequest.AddressSpaceElement.IsaVarIXLSimpleType);
                                }
                                theReadWrite.Quality = EnumQuality.BAD_OUT_OF_SERVICE;
                                GiveAnAnswerToOpcServer(theRequest, theReadWrite);
                                theRequest.Result = EnumResultCode.E_FAIL;
                                theRequest.Complete();
                                opcRequestVarList.RemoveAt(0);
                            } else {
                                // On success the value becomes a null GOOD value; on failure the
                                // old data is kept with BAD quality and the result is E_BADTYPE.
                                if (theRequest.IsaTransactionType == EtcpRequestCode.IsaDownloadNetworkConf) {
                                    if (DownloadNetworkTable(theRequest))
                                    {
                                        theRequest.Value = new ValueQT(null, EnumQuality.GOOD, DateTime.UtcNow);
                                        OpcForm.OPCLog.Info("IsaComIxdThread: DownloadNetRouting table successfully, hostName:" + hostName);
                                        theRequest.Result = EnumResultCode.S_OK;
                                    } else {
                                        theRequest.Value = new ValueQT(theRequest.Value.Data, EnumQuality.BAD, DateTime.UtcNow);
                                        theRequest.Result = EnumResultCode.E_BADTYPE;
                                    }
                                    // Returned to IDLE before the request is completed and dropped
                                    // from the list.
                                    opcRequestVarList.CommandStatus = ThreadCommandStatus.IDLE;
                                    theRequest.Complete();
                                    opcRequestVarList.RemoveAt(0);
                                } else if (theRequest.IsaTransactionType == EtcpRequestCode.IsaChangePassword) {
                                    // The expected form is key=old,key=new. For "old=abc,new=xyz"
                                    // the first '=' is at 3 and ',' is at 7, so oldPassword is
                                    // Substring(4, 3) = "abc". cmd then becomes "abc,new=xyz" and
                                    // newPassword is the text after its '=', "xyz". NUL characters
                                    // are removed from both passwords.
                                    string cmd = (string)theRequest.Value.Data;
                                    // Without both '=' and ',' nothing is sent, and the request is
                                    // still completed and removed with its result unchanged.
                                    if (cmd.Contains("=") && cmd.Contains(","))
                                    {
                                        try
                                        {
                                            string oldPassword = cmd.Substring(cmd.IndexOf("=") + 1, cmd.IndexOf(",") - (cmd.IndexOf("=") + 1));
                                            oldPassword = oldPassword.Replace("\0", "");
                                            cmd = cmd.Substring(cmd.IndexOf("=") + 1);
                                            if (cmd.Contains("="))
                                            {
                                                string newPassword = cmd.Substring(cmd.IndexOf("=") + 1);
                                                newPassword = newPassword.Replace("\0", "");

                                                EtcpPasswordChange myMsgPassWdChange = new EtcpPasswordChange();
                                                if (myMsgPassWdChange.SendPasswordChange(myNetStream, netRd, newPassword, oldPassword, notificationID))
                                                {
                                                    OpcForm.OPCLog.Info("IsaComIxdThread: IP:" + hostName + ", CHANGE PASSWORD OK");
                                                    theRequest.Result = EnumResultCode.S_OK;
                                                }
                                                else
                                                {
                                                    OpcForm.OPCLog.Error("IsaComIxdThread: IP:" + hostName + ", CHANGE PASSWORD ERROR: " + myMsgPassWdChange.RetCheck);
                                                    theRequest.Result = EnumResultCode.E_INVALIDARG;
                                                }
                                            }
                                        }
                                        catch (Exception e)
                                        {
                                            OpcForm.OPCLog.Error("IsaComIxdThread: IP:" + hostName + ", Could not set a breakpoint", e);
                                            theRequest.Result = EnumResultCode.E_FAIL;
                                            OpcCrashDump.CreateMiniDump(this.ToString() + "1");//just catch
                                        }
                                    }
                                    opcRequestVarList.CommandStatus = ThreadCommandStatus.IDLE;
                                    theRequest.Complete();
                                    opcRequestVarList.RemoveAt(0);
                                } else if (theRequest.IsaTransactionType == EtcpRequestCode.IsaCheckPassword) {
                                    // The password to check comes from the request value, not from
                                    // the configured password.
                                    EtcpPasswordCheck myMsgPassWdCheck = new EtcpPasswordCheck();
                                    string password = (string)theRequest.Value.Data;
                                    if (myMsgPassWdCheck.SendPasswordCheck(myNetStream, netRd, password, notificationID))
                                    {
                                        OpcForm.OPCLog.Info("IsaComIxdThread: IP:" + hostName + ", CHECK PASSWORD OK");
                                        theRequest.Result = EnumResultCode.S_OK;
                                    }
                                    else
                                    {
                                        OpcForm.OPCLog.Error("IsaComIxdThread: IP:" + hostName + ", CHECK PASSWORD ERROR: " + myMsgPassWdCheck.RetCheck);
                                        theRequest.Result = EnumResultCode.E_INVALIDARG;
                                    }
                                    opcRequestVarList.CommandStatus = ThreadCommandStatus.IDLE;
                                    theRequest.Complete();
                                    opcRequestVarList.RemoveAt(0);
                                } else {
                                    // Unrecognised transaction types are logged and still
                                    // completed with S_OK, so they leave the list like any other
                                    // request.
                                    OpcForm.OPCLog.Error("IsaComIxdThread: This Request is unknown:" + theRequest.AddressSpaceElement.ItemId + "  Type=" + theRequest.TransactionType);
                                    theRequest.Result = EnumResultCode.S_OK;
                                    theRequest.Complete();
                                    opcRequestVarList.RemoveAt(0);
                                }
                                // Any served request counts as traffic, so the heartbeat timer
                                // restarts here.
                                connectionOkMoment = DateTime.UtcNow;
                            }
                        } else {
                            // With an empty list the loop polls again after 100 ms.
                            System.Threading.Thread.Sleep(100);
                        }

                        /* If the connection is idle during more than 60 seconds, a password check is
                         * sent to maintain it up.
                         */
                        tickTime = DateTime.UtcNow - connectionOkMoment;
                        // After 59 s with no served request and no heartbeat, a password check
                        // with the configured password is sent. Only a timeout status counts as
                        // failure, and it is turned into a SocketException so that the pass ends
                        // through that handler.
                        if (tickTime.TotalSeconds >= 59) {
                            EtcpPasswordCheck myHeartBeat = new EtcpPasswordCheck();
                            myHeartBeat.SendPasswordCheck(myNetStream, netRd, password, notificationID);
                            if (myHeartBeat.EtcpStatus == EtcpError.Etcp_Err_TimeOut) {
                                throw new SocketException();
                            } else {
                                connectionOkMoment = DateTime.UtcNow;
                            }
                        }
                        //If an IP change has been requested (only used by COM_IXL for Modular architecture) the connection has to stop
                        if(myCmgThread.CmgUsingSecondaryIP != usingSecondaryIP)
                        {
                            changeIP = true;
                        }
                    } while (!opcRequestVarList.StopThread && !changeIP && (targetRunning || (opcRequestVarList.Count != 0))); // while NOT stopRequest
                    OpcForm.OPCLog.Info("IsaComIxdThread: STOPPING,  server IP:" + hostName);
                    // The stop dialog is sent only on a link that completed the start dialog and
                    // password steps.
                    if (targetRunning) {
                        SendStopDialogRequest(myNetStream, netRd);
                    }
                } catch (System.Threading.ThreadAbortException e) {
                    // Setting StopThread makes the outer loop end after the finally block.
                    opcRequestVarList.StopThread = true;
                    int result = e.GetHashCode();
                    OpcForm.OPCLog.Info("IsaComIxdThread: IP:" + hostName + ", Aborted Thread Occured");
                } catch (SocketException e) {
                    OpcForm.OPCLog.Error("IsaComIxdThread: SocketException :" + e.ToString());
                    // Set DA variable with Quality is Comm Failure, if it is a Read variable without subscription
                    // Write variables and variables with pending subscription will be set by OPC Toolbox.
                    if (theRequest != null) {
                        ReadWriteRequest theReadWrite;
                        if (theRequest.AddressSpaceElement.isBitField) {
                            theReadWrite = new ReadWriteRequest(theRequest.AddressSpaceElement.ElementOriginalType);
                        } else {
                            theReadWrite = new ReadWriteRequest(theRequest.AddressSpaceElement.IsaVarIXLSimpleType);
                        }
                        theReadWrite.Quality = EnumQuality.BAD_COMM_FAILURE;
                        GiveAnAnswerToOpcServer(theRequest, theReadWrite);
                    }
                    targetRunning = false;
                    // Same address-switch rule as for a failed connect.
                    if((!myCmgThread.ConnectToSecondaryIP) && myCmgThread.RedondancyEnabled && isSecondaryIP)
                    {//try again
                        changeIP = true;
                    }
                } catch (IOException e) {
                    // The message senders set a timeout status and rethrow IOException, so send
                    // and receive timeouts end the pass here.
                    int result = e.GetHashCode();
                    // Is there any active item in the list.
                    // Set DA variable with Quality is Comm Failure, if it is a Read variable without subscription
                    // Write variables and variables with pending subscription will be set by OPC Toolbox.
                    if (theRequest != null) {
                        ReadWriteRequest theReadWrite;
                        if (theRequest.AddressSpaceElement.isBitField) {
                            theReadWrite = new ReadWriteRequest(theRequest.AddressSpaceElement.ElementOriginalType);
                        } else {
                            theReadWrite = new ReadWriteRequest(theRequest.AddressSpaceElement.IsaVarIXLSimpleType);
                        }
                        theReadWrite.Quality = EnumQuality.BAD_COMM_FAILURE;
                        GiveAnAnswerToOpcServer(theRequest, theReadWrite);
                    }
                    targetRunning = false;
                    if ((!myCmgThread.ConnectToSecondaryIP) && myCmgThread.RedondancyEnabled && isSecondaryIP) {//try again
                        changeIP = true;
                    }
                } catch (Exception e) {
                    OpcForm.OPCLog.Error("IsaComIxdThread: Generic Exception :" + e.ToString());

                    // Set DA variable with Quality is Comm Failure, if it is a Read variable without subscription
                    // Write variables and variables with pending subscription will be set by OPC Toolbox.
                    if (theRequest != null) {
                        ReadWriteRequest theReadWrite;
                        if (theRequest.AddressSpaceElement.isBitField) {
                            theReadWrite = new ReadWriteRequest(theRequest.AddressSpaceElement.ElementOriginalType);
                        } else {
                            theReadWrite = new ReadWriteRequest(theRequest.AddressSpaceElement.IsaVarIXLSimpleType);
                        }
                        theReadWrite.Quality = EnumQuality.BAD_COMM_FAILURE;
                        GiveAnAnswerToOpcServer(theRequest, theReadWrite);
                    }
                    targetRunning = false;
                    if ((!myCmgThread.ConnectToSecondaryIP) && myCmgThread.RedondancyEnabled && isSecondaryIP) {//try again
                        changeIP = true;
                    }
                    // An unexpected exception also writes a mini dump before the retry.
                    OpcCrashDump.CreateMiniDump(this.ToString() + "2");
                } finally {
                    // Connection Thread will try to connect to the IXL until
                    // a stop request is received in the list.
                    if (!opcRequestVarList.StopThread) {
                        if (TargetRunning == false) {
                            OpcForm.OPCLog.Error("IsaComIxdThread: IP:" + hostName + ", Connection lost");
                        }
                        if (changeIP) {
                            OpcForm.OPCLog.Warn("IsaComIxdThread: IP:" + hostName + ", Will change IP address");
                            // Toggles between the two addresses: from secondary to primaryIP, from
                            // primary to secondaryIP.
                            if (usingSecondaryIP) {
                                hostName = primaryIP;
                                usingSecondaryIP = false;
                            } else {
                                hostName = secondaryIP;
                                usingSecondaryIP = true;
                            }

                        }
                        // When the connection is lost, the thread waits for a delay before trying to re-connect.
                        System.Threading.Thread.Sleep(1000);
                    }
                    
                    //Reset the variable to manage command status thread.
                    opcRequestVarList.CommandStatus = ThreadCommandStatus.IDLE;
                    //Reset the variable. Because when SOCKET exception is cacth
                    //the variable are not reset.
                    targetRunning = false;
                    // Cleared on every pass, including after a socket exception, so the next pass
                    // starts with no target and no pending switch.
                    changeIP = false;

                    // The stream, client and reader are closed and nulled on each pass so that the
                    // next connect attempt creates new ones.
                    if (myNetStream != null) {
                        myNetStream.Close();
                        myNetStream = null;
                    }
                    if (ixlClient != null) {
                        ixlClient.Close();
                        ixlClient = null;
                    }
                    if (netRd != null) {
                        netRd.Close();
                        netRd = null;
                    }
                }
            }
            // Release mutex.
            opcRequestVarList.MutexThreadEnd.ReleaseMutex();
            OpcForm.OPCLog.Debug("IsaComIxdThread: STOPPED,  server IP:" + hostName);
        }
        #endregion
        /// <summary>
        /// The connect is started asynchronously and polled every 10 ms until the attempt
        /// completes; the loop has no time limit of its own. On success, the receive and send
        /// timeouts are the base constants times IxlmTimeoutFactor, so a factor of 3 triples each.
        /// Then the connect answer body, a header and, only for command code 131, a generic body
        /// are read in that order. Any exception is logged and returns false.
        /// </summary>
        public override bool ConnectToCommunicationChannel()
        {
            try {
                ixlClient = new TcpClient();
                // Create a new connection with limited time.
                IAsyncResult connectResult = ixlClient.BeginConnect(hostName, TcpPortNumber, null, null);
                // wait until the connection is completed, else ixlClient blocked longtime
                while (!(connectResult.IsCompleted)) 
                {
                    System.Threading.Thread.Sleep(10);
                }

                // EndConnect is called only on a connected client; otherwise the method returns
                // false at once.
                if (ixlClient.Connected) {
                    ixlClient.EndConnect(connectResult);

                    myNetStream = ixlClient.GetStream();
                    netRd = new BinaryReader(myNetStream);

                    // Set the time-out for recieve action.
                    ixlClient.ReceiveTimeout = CONNECTION_RECEIVE_TIMEOUT;
                    ixlClient.ReceiveTimeout *= opcRequestVarList.IxlmTimeoutFactor;
                    OpcForm.OPCLog.Info("IsaComIxdThread: Reception Time-out (ms): " + ixlClient.ReceiveTimeout);

                    // Set the time-out for transmit action.
                    ixlClient.SendTimeout = CONNECTION_TRANSMIT_TIMEOUT;
                    ixlClient.SendTimeout *= opcRequestVarList.IxlmTimeoutFactor;
                    OpcForm.OPCLog.Info("IsaComIxdThread: Transmit Time-out (ms): " + ixlClient.SendTimeout);

                    // Establish a new connection using IXL protocol.
                    myNetStream = ixlClient.GetStream();
                    netRd = new BinaryReader(myNetStream);
                    myRxConnect = new EtcpConnectAnswerFrame();
                    myRxConnect.ReadBodyFromNet(netRd);
                    myRxHeader.ReadHeaderFromNet(netRd);
                    // Any command code other than 131 after the connect answer counts as a refused
                    // connection.
                    if (myRxHeader.CommandCode != 131) {
                        OpcForm.OPCLog.Error("IsaComIxdThread: Could not connect to the target");
                        return false;
                    }
                    else
                    {
                        myRxGeneric.ReadBodyFromNet(netRd);
                        return true;
                    }
                } // if (ixlClient.connected)
                else
                {
                    return false;
                }
            } catch (SocketException e) {
                OpcForm.OPCLog.Info("IsaComIxdThread: SocketException :" + e.ToString());

                String result = e.Message;
                return false;
            } catch (Exception e) {
                OpcForm.OPCLog.Info("IsaComIxdThread: Exception :" + e.ToString());

                String result = e.Message;
                return false;
            }
        }
        /// <summary>
        /// Needs the stream, reader and myRxConnect from a successful
        /// ConnectToCommunicationChannel. It sends the start dialog, then a password check only if
        /// a password is configured. If either fails it returns false, and Run then answers the
        /// queued requests as out of service.
        /// </summary>
        public override bool ConnectToLogicalModule()
        {
            // Sending a dialog request.
            if (SendStartDialogRequest(myNetStream, netRd, resourceNumber, myRxConnect.DialogVersion))
            {
                OpcForm.OPCLog.Info("IsaComIxdThread: START DIALOG DONE,  resNumber:" + resourceNumber + " server IP:" + hostName);
            } else {
                OpcForm.OPCLog.Error("IsaComIxdThread: IP:" + hostName + ", START DIALOG ERROR: " + retCheck);
                return false;
            }

            // Sending a check Password if the resource has a password.
            if (password.Length != 0) {
                EtcpPasswordCheck theMsgPassWdCheck = new EtcpPasswordCheck();
                if (theMsgPassWdCheck.SendPasswordCheck(myNetStream, netRd, password, notificationID))
                {
                    OpcForm.OPCLog.Info("IsaComIxdThread: IP:" + hostName + " Target is password protected, password set OK");
                }
                else
                {
                    OpcForm.OPCLog.Error("IsaComIxdThread: IP:" + hostName + " Password set on target FAILURE");
                    return false;
                }
            } else {
                OpcForm.OPCLog.Info("IsaComIxdThread: IP:" + hostName + " Target is NOT Password protected");
            }

            // Holds back 50 bytes of the per-packet limit when it is above 50: 1024 becomes 974,
            // while 40 stays 40.
            if (clientToServerMaxSize > 50)
            {
                clientToServerMaxSize = clientToServerMaxSize - 50;
            }
            return true;
        }

        /// <summary>
        /// Returns true only if the prepare, every packet and the final link all succeed. Both
        /// preconditions are checked before anything is sent; once they pass, an abort is sent
        /// first and its result is not checked.
        /// </summary>
        private bool DownloadNetworkTable(IsaRequest theRequest)
        {
            if (!OpcForm.opcRedistributableInstalled) {
                OpcForm.OPCLog.Error("IsaComIxdThread: IP:" + hostName + " Res:" + resourceNumber + ", Cannot Download NetRouting, OPC Foundation redistributable not installed");
                return false;
            }
            // The log message ties mode 1 to TIC code mode; any other mode refuses the download.
            if (myCmgThread.TargetMode != 1) {
                OpcForm.OPCLog.Error("IsaComIxdThread: IP:" + hostName + " Res:" + resourceNumber + ", Cannot Download NetRouting, Target is not in TIC code mode");
                return false;
            }

            EtcpDownloadAbort myDownloadAbort = new EtcpDownloadAbort();
            myDownloadAbort.SendDownloadAbort(myNetStream, netRd, notificationID);

            OpcForm.OPCLog.Info("IsaComIxdThread: DownloadNetRouting ABORT sent, hostName:" + hostName);

            // The path is the request's folder string with NULs removed, then a backslash, the
            // module name and "_NetworkConf.xtc". Folder "C:\cfg" with module "M1" gives
            // "C:\cfg\M1_NetworkConf.xtc".
            string path = (string)theRequest.Value.Data;
            if (path.Contains("\0")) path = path.Replace("\0", "");
            path = path + @"\";
            string fileName = base.moduleName;
            fileName = fileName + "_NetworkConf.xtc";
            path = path + fileName;

            FileInfo fileInformation = new FileInfo(path);
            bool prepareDownloadDone = false;
            EtcpDownloadPrepare myDwPrepare = new EtcpDownloadPrepare();
            // A missing file leaves prepareDownloadDone false, so no packets or link are sent and
            // the method returns false.
            if (fileInformation.Exists) {
                if (!myDwPrepare.SendDownloadPrepare(myNetStream, netRd, (uint)fileInformation.Length, notificationID)) {
                    OpcForm.OPCLog.Error("IsaComIxdThread: DownloadNetRouting : DOWNLOAD PREPARE ERROR: " + myDwPrepare.RetCheck);
                } else {
                    prepareDownloadDone = true;
                    OpcForm.OPCLog.Info("IsaComIxdThread: DownloadNetRouting PREPARE sent, hostName:" + hostName);
                }
            } else {
                OpcForm.OPCLog.Error("IsaComIxdThread: DOWNLOAD ROUTING TABLE ERROR, net file not found:" + path);
            }

            bool downloadAllPktDone = false;
            if (prepareDownloadDone) {
                bool errorDuringDownload = false;
                uint offset = 0;
                uint remainSize = (uint)fileInformation.Length; ;
                uint packetOffset = 0;
                // Largest packet the target accepts, taken from its prepare answer.
                uint packetMaxSize = myDwPrepare.MaxPacketSize;
                byte[] isaFileBuffer = new byte[fileInformation.Length];
                BinaryReader fileStreamReader = new BinaryReader(fileInformation.OpenRead());
                fileStreamReader.Read(isaFileBuffer, 0, (int)fileInformation.Length);
                System.Collections.ArrayList fileBuffer = new System.Collections.ArrayList(isaFileBuffer);
                EtcpDownloadConfigPacket myDownloadConfigPacket = new EtcpDownloadConfigPacket();
                myCmgThread.CurrentDownloadedProjectFileName = fileName;
                myCmgThread.CurrentDownloadedProjectFilePercent = 0;
                // Each packet is the smaller of clientToServerMaxSize and packetMaxSize, or the
                // remainder once it fits both. A 2500-byte file with limits 974 and 1000 goes as
                // 974, 974 and 552 bytes at offsets 0, 974 and 1948. A failed packet zeroes
                // remainSize to leave the loop, and an empty file sends no packets and goes
                // straight to the link step.
                while (remainSize > 0) {
                    if ((remainSize > clientToServerMaxSize) || (remainSize > packetMaxSize)) {
                        packetOffset = Math.Min(clientToServerMaxSize, packetMaxSize);
                    } else {
                        packetOffset = remainSize;
                    }
                    byte[] packetBuffer = new byte[packetOffset];
                    fileBuffer.CopyTo((int)offset, packetBuffer, 0, (int)packetOffset);
                    if (!myDownloadConfigPacket.SendDownloadConfigPacket(myNetStream, netRd, offset, packetBuffer, notificationID)) {
                        remainSize = 0;
                        errorDuringDownload = true;
                        OpcForm.OPCLog.Error("IsaComIxdThread: DownloadNetRouting : DOWNLOAD CONFIG PACKET ERROR: " + myDownloadConfigPacket.RetCheck);
                    } else {
                        remainSize = remainSize - packetOffset;
                        offset = offset + packetOffset;
                        OpcForm.OPCLog.Info("IsaComIxdThread: DownloadNetRouting PACKET sent, hostName:" + hostName);

                        // Offset over total length as a float percentage; after the first 974 of
                        // 2500 bytes this is 38.96.
                        myCmgThread.CurrentDownloadedProjectFilePercent = (offset / ((float)fileInformation.Length)) * 100;
                    }
                }
                downloadAllPktDone = !errorDuringDownload;
                fileStreamReader.Close();
            }
            bool downloadCompleted = false;
            if (downloadAllPktDone) {
                EtcpDownloadLink myDownloadLink = new EtcpDownloadLink();
                if (!myDownloadLink.SendDownloadLink(myNetStream, netRd, notificationID)) {
                    // A bad-target-name result means the project's target name differs from that
                    // of the connected target.
                    if(myDownloadLink.RetCheck == IsaReturnedCheck.ISA_RC_BADTGTNAME)
                    {
                        OpcForm.OPCLog.Error("IsaComIxdThread: DownloadNetRouting : Project target name: " + myCmgThread.TargetName + " not the same as the target one");
                    }
                    else
                    {
                        OpcForm.OPCLog.Error("IsaComIxdThread: DownloadNetRouting : LINK DOWNLOAD ERROR: " + myDownloadLink.RetCheck);
                    }
                } else {
                    downloadCompleted = true;
                }
            }
            return downloadCompleted;
        }
    }
}

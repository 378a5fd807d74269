/*
 * Runs one worker thread that keeps a TCP session open to a target controller, answers the OPC
 * requests queued in opcRequestVarList, and fails over between a primary and a secondary IP
 * address. Run connects with ConnectToCommunicationChannel and then opens the dialog with
 * ConnectToLogicalModule. That second step also reads the target RDCC and the buffer sizes that
 * later requests depend on. Run then passes the head of the queue to ExecuteIsaRequest until the
 * link drops, an address change is due, or the thread is told to stop. Each branch of
 * ExecuteIsaRequest completes its request and removes index 0, so the queue is served in order.
 * The stream, reader and client fields are shared by all these methods, and Run's finally block
 * closes and nulls them after each session.
 */
using System;
using System.Net.Sockets;
using System.Threading;
using System.IO;
using Softing.OPCToolbox;
using System.Collections;

namespace ZalveLia.OPC.DA
{
    internal class IsaComCmgThread : IsaComThread
    {
        /// <summary>
        /// Command number sent with four zero arguments to query the failover status; Run treats a
        /// ReturnCodeString of STANDBY as meaning the connected target is no longer active.
        /// ExecuteIsaRequest declares a local of the same name that hides this constant for user
        /// custom commands.
        /// </summary>
        private const uint customCommand = 24;      // IXL0
        /// <summary>
        /// Result given to requests whose target operation failed or whose arguments could not be
        /// parsed. The constant is larger than int.MaxValue, so unchecked is needed to cast it to
        /// int and then to the enum.
        /// </summary>
        private const EnumResultCode oleNotRunning = unchecked((EnumResultCode)(int)0x80040005);
        //IP network reading
        TcpClient ixlClient;                        // TCP network for exchanges
        /// <summary>
        /// Connect answer read by ConnectToCommunicationChannel. Its DialogVersion is sent with the
        /// start dialog request, so it must be filled before ConnectToLogicalModule runs.
        /// </summary>
        EtcpConnectAnswerFrame myRxConnect;
        //Project description
        ushort resourceNumber;
        /// <summary>
        /// Resource list given to the constructor; it is only passed on to FormatSystemEvents when
        /// events are formatted.
        /// </summary>
        ArrayList resourceInProject;
        Isa5Loader mySymbolLoader;
        /// <summary>
        /// Stream and binary reader of the current connection. Every Etcp command in this class
        /// writes to myNetStream and reads its answer through netRd, and Run's finally block closes
        /// and nulls both after each session.
        /// </summary>
        NetworkStream myNetStream;
        BinaryReader netRd;
        /// <summary>
        /// Header and generic body are rebuilt at the start of each connection attempt with the
        /// current notificationID, then filled by ConnectToCommunicationChannel.
        /// </summary>
        EtcpCommonHeader myRxHeader;
        EtcpGenericAnswerBody myRxGeneric;
        /// <summary>
        /// Revision reported by the target in ConnectToLogicalModule. It gates the failover status
        /// command (above 6), the buffer size query (above 7) and user file downloads (7 or more).
        /// </summary>
        uint targetRdcc;
        //Alarm and Event
        EventDescriptorFile myEventDescriptor;
        //Redondancy informations
        private bool connectToSecondaryIP;
        /// <summary>
        /// When true, Run may switch addresses after a failed connection or a STANDBY status. When
        /// false while the session is on the secondary address, Run moves back to the primary.
        /// </summary>
        private bool redondancyEnabled;
        /// <summary>
        /// Kept equal to the base usingSecondaryIP flag. It is changed only where Run's finally
        /// block swaps the host address, and it is exposed read-only through CmgUsingSecondaryIP.
        /// </summary>
        private bool cmgUsingSecondaryIP;

        //Downloads information
        private string currentDownloadedProjectFileName;
        /// <summary>
        /// Progress of the file DownloadUserFiles is sending, from 0 to 100; it is reset to 0 for
        /// each new file.
        /// </summary>
        private float currentDownloadedProjectFilePercent;
        /// <summary>
        /// Both tables are wrapped with Hashtable.Synchronized in the constructor and are exposed
        /// through the properties below.
        /// </summary>
        private Hashtable currentDownloadedResourceFileNames;
        private Hashtable currentDownloadedResourceFilePercents;
        //Resources capabilities
        private bool resCapabilitiesGotten;
        /// <summary>
        /// Capability bits and their flag are only stored and returned through their properties in
        /// this class.
        /// </summary>
        private uint resCapabilities;

        //Target infos
        private string targetName = "NONAME";
        /// <summary>
        /// Mode given to the constructor; this class only stores it and exposes it.
        /// </summary>
        private int targetMode;
        /// <summary>
        /// Set by IsaUseSecondaryIP requests. When it is true, redundancy is enabled and a
        /// secondary address exists, Run moves the session to the secondary address.
        /// </summary>
        public bool ConnectToSecondaryIP
        {
            get { return connectToSecondaryIP; }
            set { connectToSecondaryIP = value; }
        }
        /// <summary>
        /// Set by IsaWriteRedundancy requests and returned by IsaReadRedundancy; each failover rule
        /// in Run checks it.
        /// </summary>
        public bool RedondancyEnabled
        {
            get { return redondancyEnabled; }
            set { redondancyEnabled = value; }
        }
        /// <summary>
        /// Read-only view of cmgUsingSecondaryIP, which changes only when Run swaps addresses.
        /// </summary>
        public bool CmgUsingSecondaryIP
        {
            get { return cmgUsingSecondaryIP; }
        }

        public string CurrentDownloadedProjectFileName
        {
            get { return currentDownloadedProjectFileName; }
            set { currentDownloadedProjectFileName = value; }
        }
        public float CurrentDownloadedProjectFilePercent
        {
            get { return currentDownloadedProjectFilePercent; }
            set { currentDownloadedProjectFilePercent = value; }
        }
        public Hashtable CurrentDownloadedResourceFileNames
        {
            get { return currentDownloadedResourceFileNames; }
            set { currentDownloadedResourceFileNames = value; }
        }
        public Hashtable CurrentDownloadedResourceFilePercents
        {
            get { return currentDownloadedResourceFilePercents; }
            set { currentDownloadedResourceFilePercents = value; }
        }

        public bool ResCapabilitiesGotten
        {
            get { return resCapabilitiesGotten; }
            set { resCapabilitiesGotten = value; }
        }
        public uint ResCapabilities
        {
            get { return resCapabilities; }
            set { resCapabilities = value; }
        }

        public string TargetName
        {
            get { return targetName; }
            set { targetName = value; }
        }
        public int TargetMode
        {
            get { return targetMode; }
            set { targetMode = value; }
        }
        //---------------------------------------------------------------------------
        // Constructor
        //---------------------------------------------------------------------------
        public IsaComCmgThread(string theTargetName, string theConfigName, string[] serverIp, IsaComList inputListOfRequest,
            string passwordConfig, int thePortNumber, int theTargetMode, int theCultureCode, ArrayList resInProject, Isa5Loader theSymbolsLoader)
        {
            // The dialog resource number and the notification ID both start at 4095.
            // resourceNumber is the value the start dialog request sends.
            resourceNumber = 4095;
            notificationID = 4095;
            this.TargetName = theTargetName;
            this.TcpPortNumber = thePortNumber;
            this.TargetMode = theTargetMode;
            resourceInProject = resInProject;
            mySymbolLoader = theSymbolsLoader;
            InitValue(theConfigName, serverIp, inputListOfRequest, passwordConfig);
            // Event descriptor built for the given culture code. GetAndFormatSystemEvents refuses
            // to fetch events when its FileOK is false.
            myEventDescriptor = new EventDescriptorFile(theCultureCode);
            Hashtable htbCurrentDownloadedRessourceFileNames = new Hashtable();
            // The synchronized wrappers make each single Hashtable operation thread-safe, because
            // the tables are reachable through public properties.
            currentDownloadedResourceFileNames = Hashtable.Synchronized(htbCurrentDownloadedRessourceFileNames);
            Hashtable htbCurrentDownloadedResourceFilePercents = new Hashtable();
            currentDownloadedResourceFilePercents = Hashtable.Synchronized(htbCurrentDownloadedResourceFilePercents);
            
            // Initial progress values reported until DownloadUserFiles starts its first file.
            currentDownloadedProjectFileName = "None";
            currentDownloadedProjectFilePercent = 0;

        }
        /////////////////////////////////////
        //Thread principale - CMG
        //ConnectTcp {
        //  - start_dialog
        //  - password_ckeck
        //  - GetResorceRdcc
        // }
        //
        // MAIN LOOP{
        //     executeIsaRequest
        // }
        /////////////////////////////////////
        protected override void Run()
        {
            OpcForm.OPCLog.Info("IsaComCmgThread: IP:" + hostName + ", STARTED");
            // The thread holds MutexThreadEnd for its whole life and releases it only in the outer
            // finally. Another thread waiting on this mutex therefore gets it only after Run has
            // finished.
            opcRequestVarList.MutexThreadEnd.WaitOne();
            // isaRequest is non-null only while a request is being executed. The catch blocks can
            // therefore answer the request that was in progress when the failure happened.
            IsaRequest isaRequest = null;
            int whileIteration = 0;

            // Time of the last periodic status query. It is reset after each connection attempt
            // and after each query.
            DateTime lastStatusCheck;
            TimeSpan sinceStatusCheck;

            //Custom command to get redondancy status.
            EtcpCustomCommand myCommand = new EtcpCustomCommand();
            // Four zero arguments reused for every failover status query inside the loop.
            uint[] arg = new uint[4];
            arg[0] = 0;
            arg[1] = 0;
            arg[2] = 0;
            arg[3] = 0;

            // Set by any of the failover rules below. The finally block then swaps hostName
            // between primaryIP and secondaryIP and clears the flag again.
            bool ChangeIpAdress = false;

            try
            {
                // Each pass is one session: connect, open the dialog, serve requests, then close
                // everything in finally and wait one second before the next attempt.
                while (!opcRequestVarList.StopThread)
                {
                    try
                    {
                        // New header and generic body objects for each attempt, so nothing read in
                        // the previous session is reused.
                        myRxHeader = new EtcpCommonHeader(notificationID);
                        myRxGeneric = new EtcpGenericAnswerBody();
                        // targetRunning stays false when the TCP connection or the connect answer
                        // fails. The exchange loop still runs at least once, so queued requests
                        // are drained with an out-of-service answer.
                        targetRunning = ConnectToCommunicationChannel();
                        if (targetRunning)
                        {
                            if (usingSecondaryIP) OpcForm.OPCLog.Info("IsaComCmgThread: CONNECTED to secondary address, IP:" + hostName + ", Port:" + tcpPortNumber + ", Socket:" + ixlClient.Client.Handle.ToString());
                            else OpcForm.OPCLog.Info("IsaComCmgThread: CONNECTED to primary address, IP:" + hostName + ", Port:" + tcpPortNumber + ", Socket:" + ixlClient.Client.Handle.ToString());
                        }
                        else
                        {
                            if (usingSecondaryIP) OpcForm.OPCLog.Error("IsaComCmgThread: COULD NOT CONNECT to secondary address, IP:" + hostName + ", Port:" + tcpPortNumber);
                            else OpcForm.OPCLog.Error("IsaComCmgThread: COULD NOT CONNECT to primary address, IP:" + hostName + ", Port:" + tcpPortNumber);
                            // A failed connection leads to a switch only when the secondary is not
                            // forced, redundancy is enabled and a secondary address is configured.
                            if (!ConnectToSecondaryIP && RedondancyEnabled && isSecondaryIP) ChangeIpAdress = true;
                        }
                        if (targetRunning)
                        {
                            // Runs the start dialog, password check, RDCC query and buffer size
                            // query. A failure here also leaves targetRunning false, so the loop
                            // drains the queue and ends.
                            targetRunning = ConnectToLogicalModule();
                        }
                        lastStatusCheck = DateTime.UtcNow;
                        //==================
                        // LOOP For EXCHANGE
                        //==================
                        do
                        {
                            // Only the head of the queue is read; ExecuteIsaRequest removes it
                            // once answered. The loop repeats until a stop, a pending address
                            // change, or a down link with an empty queue.
                            if (opcRequestVarList.Count > 0)
                            {
                                whileIteration++;
                                isaRequest = opcRequestVarList[0];
                                ExecuteIsaRequest(isaRequest);
                                isaRequest = null;
                            }
                            else
                            {
                                // The pause stops the loop from spinning while the queue is empty;
                                // the status timer keeps running meanwhile.
                                Thread.Sleep(100);
                            }
                            //////////////////////////////////
                            // Temps qui ne passe pas CMG
                            ///////////////////////////////////
                            sinceStatusCheck = DateTime.UtcNow - lastStatusCheck;
                            // Status query runs only while the session is up. Example: with
                            // lastStatusCheck at 10:00:00 and the loop reaching 10:00:59.05,
                            // TotalSeconds is 59.05 and a query is sent.
                            if (sinceStatusCheck.TotalSeconds >= 59 && targetRunning)        //if 59 seconds since last check
                            {
                                // With redundancy on and an RDCC above 6, the target is asked for
                                // its failover status. Otherwise an RDCC request is sent whose
                                // answer is not kept; only a send failure matters.
                                if (RedondancyEnabled && targetRdcc > 6)
                                {
                                    if (!myCommand.SendCustomCommand(myNetStream, netRd, customCommand, arg, notificationID))
                                    {
                                        // A failed query is raised as a SocketException. The catch
                                        // below then marks the link as lost and applies the
                                        // failover rule.
                                        throw new SocketException();
                                    }
                                    // STANDBY on the secondary address leads to a switch unless
                                    // the secondary is forced. STANDBY on the primary address
                                    // always leads to a switch.
                                    if (myCommand.ReturnCodeString == "STANDBY")
                                    {
                                        if (usingSecondaryIP)
                                        {
                                            OpcForm.OPCLog.Warn("IsaComCmgThread: IP:" + hostName + ", Connected target (secondary IP) is no longer ACTIVE");
                                            if (!ConnectToSecondaryIP) ChangeIpAdress = true;
                                        }
                                        else
                                        {
                                            OpcForm.OPCLog.Warn("IsaComCmgThread: IP:" + hostName + ", Connected target (primary IP) is no longer ACTIVE");
                                            ChangeIpAdress = true;
                                        }
                                    }
                                }
                                else
                                {
                                    EtcpResourceGetRdcc cmdGetRdcc = new EtcpResourceGetRdcc();
                                    if (!cmdGetRdcc.SendResourceGetRdcc(myNetStream, netRd, notificationID))
                                    {
                                        throw new SocketException();
                                    }
                                }
                                lastStatusCheck = DateTime.UtcNow;
                            }
                            // Forcing the secondary with redundancy on moves a session that is on
                            // the primary address, even when the primary answers normally.
                            if (ConnectToSecondaryIP && RedondancyEnabled && isSecondaryIP && !usingSecondaryIP) ChangeIpAdress = true;
                            // With redundancy off, a session on the secondary address is moved
                            // back to the primary.
                            if (!RedondancyEnabled && usingSecondaryIP && isSecondaryIP) ChangeIpAdress = true;
                        } while (!opcRequestVarList.StopThread && (!ChangeIpAdress && (targetRunning || opcRequestVarList.Count != 0)));       //loop until target not running and all tag are notifed or if ac
                        //loop if target running and nothing to do
                        //======
                        // END OF FOR EXCHANGE
                        //======
                        if (targetRunning)
                        {
                            // A stop dialog is sent only while the session is still up. After a
                            // failure the stream is simply closed in finally.
                            SendStopDialogRequest(myNetStream, netRd);
                        }
                    }
                    catch (ThreadAbortException e)
                    {
                        // Setting StopThread makes finally skip the address swap and the pause.
                        // The runtime raises the abort again after this block, and the outer
                        // finally still releases the mutex.
                        opcRequestVarList.StopThread = true;
                        e.GetHashCode();
                        OpcForm.OPCLog.Info("IsaComCmgThread: IP:" + hostName + ", Aborted Thread Occured");
                    }
                    catch (SocketException e)
                    {
                        OpcForm.OPCLog.Error("IsaComCmgThread: IP:" + hostName + ", SocketException :" + e.ToString());
                        // A request cut off mid-exchange is answered with BAD_COMM_FAILURE. Bit
                        // fields are answered in their original element type and other items in
                        // their simple IXL type.
                        if (isaRequest != null)
                        {
                            ReadWriteRequest newSession;
                            if (isaRequest.AddressSpaceElement.isBitField) newSession = new ReadWriteRequest(isaRequest.AddressSpaceElement.ElementOriginalType);
                            else newSession = new ReadWriteRequest(isaRequest.AddressSpaceElement.IsaVarIXLSimpleType);
                            newSession.Quality = EnumQuality.BAD_COMM_FAILURE;                                              //communication failure
                            GiveAnAnswerToOpcServer(isaRequest, newSession);
                        }
                        //Opc connection is probably lost
                        targetRunning = false;
                        // Same failover rule as for a failed connection: switch only if the
                        // secondary is not forced, redundancy is on and a secondary address
                        // exists.
                        if (!ConnectToSecondaryIP && RedondancyEnabled && isSecondaryIP) ChangeIpAdress = true;
                    }
                    catch (IOException e)
                    {
                        // Stream read or write failures, such as a receive time-out on the network
                        // stream, are handled like socket errors but are not logged.
                        e.GetHashCode();
                        if (isaRequest != null)
                        {
                            ReadWriteRequest newSession;
                            if (isaRequest.AddressSpaceElement.isBitField) newSession = new ReadWriteRequest(isaRequest.AddressSpaceElement.ElementOriginalType);
                            else newSession = new ReadWriteRequest(isaRequest.AddressSpaceElement.IsaVarIXLSimpleType);
                            newSession.Quality = EnumQuality.BAD_COMM_FAILURE;                                              //communication failure
                            GiveAnAnswerToOpcServer(isaRequest, newSession);
                        }
                        //Opc connection is probably lost
                        targetRunning = false;
                        if (!ConnectToSecondaryIP && RedondancyEnabled && isSecondaryIP) ChangeIpAdress = true;
                    }
                    catch (Exception e)
                    {
                        // Any other failure is handled the same way, and a mini dump is also
                        // written.
                        OpcForm.OPCLog.Error("IsaComCmgThread: IP:" + hostName + ", Generic Exception :" + e.ToString());
                        if (isaRequest != null)
                        {
                            ReadWriteRequest newSession;
                            if (isaRequest.AddressSpaceElement.isBitField) newSession = new ReadWriteRequest(isaRequest.AddressSpaceElement.ElementOriginalType);
                            else newSession = new ReadWriteRequest(isaRequest.AddressSpaceElement.IsaVarIXLSimpleType);
                            newSession.Quality = EnumQuality.BAD_COMM_FAILURE;                                              //communication failure
                            GiveAnAnswerToOpcServer(isaRequest, newSession);
                        }
                        //Opc connection is probably lost
                        targetRunning = false;
                        if (!ConnectToSecondaryIP && RedondancyEnabled && isSecondaryIP) ChangeIpAdress = true;
                        OpcCrashDump.CreateMiniDump(this.ToString() + "1");
                    }
                    finally
                    {
                        // The address swap and the pause before retrying happen only when the
                        // thread is not stopping.
                        if (!opcRequestVarList.StopThread)
                        {
                            if (!TargetRunning) OpcForm.OPCLog.Error("IsaComCmgThread: IP:" + hostName + ", Connection lost");
                            if (ChangeIpAdress)
                            {
                                OpcForm.OPCLog.Warn("IsaComCmgThread: IP:" + hostName + ", Will change IP address");
                                // A session on the secondary address goes back to primaryIP;
                                // otherwise it moves to secondaryIP. cmgUsingSecondaryIP is kept
                                // equal to usingSecondaryIP.
                                if (usingSecondaryIP)
                                {
                                    this.hostName = this.primaryIP;
                                    usingSecondaryIP = false;
                                    cmgUsingSecondaryIP = false;
                                }
                                else
                                {
                                    this.hostName = this.secondaryIP;
                                    usingSecondaryIP = true;
                                    cmgUsingSecondaryIP = true;
                                }
                            }
                            // Waits one second before the next connection attempt, whether the
                            // session ended by error or by an address change.
                            Thread.Sleep(1000);         //if there was an error, may try again
                        }
                        // Reset on every exit from a session, so the next session starts idle, not
                        // running and with no pending address change.
                        opcRequestVarList.CommandStatus = ThreadCommandStatus.IDLE;
                        targetRunning = false;

                        ChangeIpAdress = false;

                        // Stream, client and reader are closed and nulled, so the next
                        // ConnectToCommunicationChannel starts from fresh objects. The null checks
                        // cover a session that failed before these objects were created.
                        if (myNetStream != null)
                        {
                            myNetStream.Close();
                            myNetStream = null;
                        }
                        if (ixlClient != null)
                        {
                            ixlClient.Close();
                            ixlClient = null;
                        }
                        if (netRd != null)
                        {
                            netRd.Close();
                            netRd = null;
                        }
                    }
                }       //end while opcRequestVarList.StopThread
            }
            catch (Exception e)
            {
                // Reached only for failures outside the per-session handlers, such as one raised
                // during the cleanup in finally. A mini dump is written before the thread ends.
                OpcForm.OPCLog.Error("IsaComCmgThread: IP:" + hostName + ", Exception outside of the main loop:" + e.ToString());
                OpcCrashDump.CreateMiniDump(this.ToString() + "2");
            }
            finally
            {
                opcRequestVarList.MutexThreadEnd.ReleaseMutex();
                OpcForm.OPCLog.Debug("IsaComCmgThread: IP:" + hostName + ", STOPPED");
            }
        }

        //=======================================
        //  GLOBAL
        //=======================================
        /// <summary>
        /// Connection to the tcp comm channel(connection to the target IP address)
        /// then read the connect answer from the target
        /// </summary>
        /// <returns></returns>
        public override bool ConnectToCommunicationChannel()
        {
            try
            {
                // A new TcpClient is created for each attempt; Run's finally closed the previous
                // one.
                ixlClient = new TcpClient();
                // The asynchronous connect is polled in 10 ms steps until it completes. A refused
                // or unreachable address ends with Connected false, and the method returns false.
                IAsyncResult ar = ixlClient.BeginConnect(this.hostName, TcpPortNumber, null, null);
                while (!ar.IsCompleted)
                {
                    Thread.Sleep(10);
                }

                if (!ixlClient.Connected)
                {
                    return false;
                }
                ixlClient.EndConnect(ar);
                myNetStream = ixlClient.GetStream();
                netRd = new System.IO.BinaryReader(myNetStream);

                // Receive and send time-outs are the base constants multiplied by
                // IxlmTimeoutFactor. For example, a 2000 ms base with a factor of 3 gives 6000 ms.
                ixlClient.ReceiveTimeout = CONNECTION_RECEIVE_TIMEOUT;
                ixlClient.ReceiveTimeout *= opcRequestVarList.IxlmTimeoutFactor;
                OpcForm.OPCLog.Info("IsaComCmgThread: IP:" + hostName + ", Reception Time-out (ms): " + ixlClient.ReceiveTimeout);
                ixlClient.SendTimeout = CONNECTION_TRANSMIT_TIMEOUT;
                ixlClient.SendTimeout *= opcRequestVarList.IxlmTimeoutFactor;
                OpcForm.OPCLog.Info("IsaComCmgThread: IP:" + hostName + ", Transmit Time-out (ms): " + ixlClient.SendTimeout);
                // The stream and reader are fetched again after the time-outs are set; all reads
                // below go through this reader.
                myNetStream = ixlClient.GetStream();
                netRd = new BinaryReader(myNetStream);                                  //used to get args
                // The connect answer body, a common header and the generic answer body are read in
                // that sequence. A header whose command code is not the connect answer frame is
                // treated as a failed connection.
                myRxConnect = new EtcpConnectAnswerFrame();
                myRxConnect.ReadBodyFromNet(netRd);
                this.myRxHeader.ReadHeaderFromNet(netRd);
                if (this.myRxHeader.CommandCode != (int)EtcpModuleToHost.EtcpMessageConnectAnswerFrame)
                {
                    OpcForm.OPCLog.Error("IsaComCmgThread: IP:" + hostName + ", Could not connect to the target");
                    return false;
                }
                this.myRxGeneric.ReadBodyFromNet(netRd);
            }
            catch (SocketException err)
            {
                // Any socket or other exception during connect is logged and turned into false, so
                // Run only sees targetRunning false.
                OpcForm.OPCLog.Info("GetTcpCommunicationChannel: SocketException :" + err.ToString());

                string theMessage = err.Message;
                return false;
            }
            catch (Exception e)
            {
                OpcForm.OPCLog.Info("GetTcpCommunicationChannel: Exception :" + e.ToString());
                string theMessage = e.Message;
                return false;
            }

            return true;
        }
        /// <summary>
        /// Send start dialog message and password_check if required
        /// Then Get RDCC, failover status and buffer sizes
        /// </summary>
        /// <returns></returns>
        public override bool ConnectToLogicalModule()
        {
            // The start dialog sends resourceNumber from the constructor and the dialog version
            // from the connect answer, so ConnectToCommunicationChannel must have succeeded first.
            if (SendStartDialogRequest(myNetStream, netRd, resourceNumber, myRxConnect.DialogVersion))
            {
                OpcForm.OPCLog.Info("IsaComCmgThread: START DIALOG DONE,  resNumber:" + resourceNumber + " server IP:" + hostName);
            }
            else
            {
                OpcForm.OPCLog.Error("IsaComCmgThread: IP:" + hostName + ", START DIALOG ERROR: " + retCheck);
                return false;
            }
            // The password check is sent only when a password is set. A rejected password fails
            // the whole connection.
            if (password.Length != 0)
            {
                EtcpPasswordCheck passwordCheck = new EtcpPasswordCheck();
                if (passwordCheck.SendPasswordCheck(myNetStream, netRd, password, notificationID))
                {
                    OpcForm.OPCLog.Info("IsaComCmgThread: IP:" + hostName + " Target is password protected, password set OK");
                }
                else
                {
                    OpcForm.OPCLog.Error("IsaComCmgThread: IP:" + hostName + " Target is password protected, password set ERROR");
                    return false;
                }
            }
            else
            {
                OpcForm.OPCLog.Info("IsaComCmgThread: IP:" + hostName + " Target is NOT password protected");
            }
            // The RDCC query must succeed; without it the session is not considered running.
            EtcpResourceGetRdcc cmdGetRdcc = new EtcpResourceGetRdcc();
            if (!cmdGetRdcc.SendResourceGetRdcc(myNetStream, netRd, notificationID))
            {
                OpcForm.OPCLog.Error("IsaComCmgThread: IP:" + hostName + ", Get resource RDCC ERROR: " + cmdGetRdcc.RetCheck);
                return false;
            }
            targetRdcc = cmdGetRdcc.ResourceRdcc;
            OpcForm.OPCLog.Info("IsaComCmgThread: IP:" + hostName + ", Target RDCC = " + targetRdcc);

            //Get failover status
            if (targetRdcc > 6)
            {
                // The failover status is only logged here. A failed query does not fail the
                // connection.
                EtcpCustomCommand myCommand = new EtcpCustomCommand();

                uint[] arg = new uint[4];
                arg[0] = 0;
                arg[1] = 0;
                arg[2] = 0;
                arg[3] = 0;

                if (myCommand.SendCustomCommand(myNetStream, netRd, customCommand, arg, notificationID))
                {
                    OpcForm.OPCLog.Info("IsaComCmgThread: IP:" + hostName + ", Failover status: " + myCommand.ReturnCodeString);
                }
            }

            // Defaults apply to targets with an RDCC of 7 or lower. Newer targets report their own
            // sizes, and a failed size query fails the connection.
            serverToClientMaxSize = DEFAULT_SERVER_TO_CLIENT_SIZE;
            clientToServerMaxSize = DEFAULT_CLIENT_TO_SERVER_SIZE;

            if (targetRdcc > 7)
            {
                EtcpGetIxlBufferSize cmd = new EtcpGetIxlBufferSize();
                if (!cmd.SendGetIxlBufferSize(myNetStream, netRd, notificationID))
                {
                    OpcForm.OPCLog.Error("IsaComCmgThread: GetIxlBufferSize ERROR: " + cmd.RetCheck);
                    return false;
                }
                serverToClientMaxSize = cmd.ServerToClientBufferSize;
                clientToServerMaxSize = cmd.ClientToServerBufferSize;
            }
            OpcForm.OPCLog.Info("IsaComCmgThread: IP:" + hostName + ", Target buffer size server to client = " + serverToClientMaxSize + ", client to server = " + clientToServerMaxSize);

            // Each size above 50 is lowered by 50; for example, a reported 1024 becomes 974 bytes,
            // while sizes of 50 or less are kept. DownloadUserFiles cuts file packets at
            // clientToServerMaxSize.
            if (serverToClientMaxSize > 50)
            {
                serverToClientMaxSize -= 50;
            }
            if (clientToServerMaxSize > 50)
            {
                clientToServerMaxSize -= 50;
            }

            return true;
        }
        /// <summary>
        /// Execute all ZalveLia commands
        /// </summary>
        /// <param name="theRequest"> A request to send to the target</param>
        private void ExecuteIsaRequest(IsaRequest theRequest)
        {
            // Branch order matters. The four redundancy and secondary-IP requests come before the
            // not-running check, so they are answered even without a session. Each branch
            // completes its request and removes index 0.
            if (theRequest.IsaTransactionType == EtcpRequestCode.IsaWriteRedundancy)//IxlMessageRedondancy
            {
                // A null value leaves the setting unchanged but still completes with S_OK. A value
                // takes effect only when a secondary address is configured.
                if (theRequest.Value != null)
                {
                    if (!isSecondaryIP) OpcForm.OPCLog.Warn("IsaComCmgThread: IP:" + hostName + ", Cannot change redundancy, no secondary address");
                    else if ((bool)theRequest.Value.Data)
                    {
                        RedondancyEnabled = true;
                        OpcForm.OPCLog.Warn("IsaComCmgThread: IP:" + hostName + ", Redundancy enabled");
                    }
                    else
                    {
                        RedondancyEnabled = false;
                        OpcForm.OPCLog.Warn("IsaComCmgThread: IP:" + hostName + ", Redundancy disabled");
                    }
                }

                theRequest.Result = EnumResultCode.S_OK;
                theRequest.Complete();                                             // send back answer to opc                                  
                opcRequestVarList.RemoveAt(0);                                       // client

            }
            else if (theRequest.IsaTransactionType == EtcpRequestCode.IsaReadRedundancy)
            {
                // Returns the current flag as a GOOD value stamped with the current UTC time.
                theRequest.Value = new ValueQT(RedondancyEnabled, EnumQuality.GOOD, DateTime.UtcNow);
                theRequest.Result = EnumResultCode.S_OK;
                theRequest.Complete();                                             // send back answer to opc     
                opcRequestVarList.RemoveAt(0);                                       // client
            }
            else if (theRequest.IsaTransactionType == EtcpRequestCode.IsaUseSecondaryIP)
            {
                // Only the flag changes here; Run's loop makes the actual move on a later pass.
                if (theRequest.Value != null)
                {
                    if (!isSecondaryIP) OpcForm.OPCLog.Warn("IsaComCmgThread: IP:" + hostName + ", Cannot force secondary IP, no secondary address");
                    else if ((bool)theRequest.Value.Data)
                    {
                        ConnectToSecondaryIP = true;
                        OpcForm.OPCLog.Warn("IsaComCmgThread: IP:" + hostName + ", Forcing secondary IP");
                    }
                    else
                    {
                        ConnectToSecondaryIP = false;
                        OpcForm.OPCLog.Warn("IsaComCmgThread: IP:" + hostName + ", Stop forcing secondary IP");
                    }
                }

                theRequest.Result = EnumResultCode.S_OK;
                theRequest.Complete();                                             // send back answer to opc                                  
                opcRequestVarList.RemoveAt(0);                                       // client
            }
            else if (theRequest.IsaTransactionType == EtcpRequestCode.IsaReadUseSecondaryIP)
            {
                theRequest.Value = new ValueQT(ConnectToSecondaryIP, EnumQuality.GOOD, DateTime.UtcNow);
                theRequest.Result = EnumResultCode.S_OK;
                theRequest.Complete();                                             // send back answer to opc     
                opcRequestVarList.RemoveAt(0);                                       // client
            }
            else if (!targetRunning && theRequest.IsaTransactionType != EtcpRequestCode.IsaIsTargetAlive)
            {
                // Without a session, every other request except IsaIsTargetAlive is answered
                // BAD_OUT_OF_SERVICE in its element type and completes with S_OK. This lets Run
                // drain the queue after a connection loss.
                ReadWriteRequest newSession;
                if (theRequest.AddressSpaceElement.isBitField) newSession = new ReadWriteRequest(theRequest.AddressSpaceElement.ElementOriginalType);
                else newSession = new ReadWriteRequest(theRequest.AddressSpaceElement.IsaVarIXLSimpleType);
                newSession.Quality = EnumQuality.BAD_OUT_OF_SERVICE;                                              //out of service
                GiveAnAnswerToOpcServer(theRequest, newSession);
                theRequest.Result = EnumResultCode.S_OK;
                theRequest.Complete();                                             // send back answer to opc                                  
                opcRequestVarList.RemoveAt(0);                                       // client
            }
            else if (theRequest.IsaTransactionType == EtcpRequestCode.IsaGetActiveResList)
            {
                EtcpGetActiveResourceList resList = new EtcpGetActiveResourceList();
                if (!resList.SendGetActiveResourceList(myNetStream, netRd, notificationID))
                {
                    OpcForm.OPCLog.Error("IsaComCmgThread: IP:" + hostName + ", GET ACTIVE RESOURCE LIST ERRRO: " + resList.RetCheck);
                }
                else
                {
                    string strList = "";
                    // The count is read once and NextActiveResource is read once per resource. For
                    // example, resources 1 and 3 give "Res=1,Res=3," with a trailing comma. On
                    // failure the value is left unchanged and the result is still S_OK.
                    for (ushort i = resList.ActiveResourceCount; i > 0; i--)
                    {
                        ushort resNbr = resList.NextActiveResource;
                        strList += "Res=";
                        strList += resNbr.ToString();
                        strList += ",";
                    }
                    theRequest.Value = new ValueQT(strList, EnumQuality.GOOD, DateTime.UtcNow);
                }
                opcRequestVarList.CommandStatus = ThreadCommandStatus.IDLE;
                theRequest.Result = EnumResultCode.S_OK;
                theRequest.Complete();                                             // send back answer to opc     
                opcRequestVarList.RemoveAt(0);                                       // client
            }
            else if (theRequest.IsaTransactionType == EtcpRequestCode.IsaGetStoredResList)
            {
                EtcpGetStoredResourceList resList = new EtcpGetStoredResourceList();
                if (!resList.SendGetStoredResourceList(myNetStream, netRd, notificationID))
                {
                    OpcForm.OPCLog.Error("IsaComCmgThread: IP:" + hostName + ", GET STORED RESOURCE LIST ERROR: " + resList.RetCheck);
                }
                else
                {
                    string strList = "";
                    // Same format as the active list, built from the stored resource numbers; a
                    // failure leaves the value unchanged.
                    for (ushort i = resList.StoredResourceCount; i > 0; i--)
                    {
                        ushort resNbr = resList.NextStoredResource;
                        strList += "Res=";
                        strList += resNbr.ToString();
                        strList += ",";
                    }
                    theRequest.Value = new ValueQT(strList, EnumQuality.GOOD, DateTime.UtcNow);
                }
                opcRequestVarList.CommandStatus = ThreadCommandStatus.IDLE;
                theRequest.Result = EnumResultCode.S_OK;
                theRequest.Complete();                                             // send back answer to opc     
                opcRequestVarList.RemoveAt(0);                                       // client
            }
            else if (theRequest.IsaTransactionType == EtcpRequestCode.IsaGetSystemEvents)
            {
                // On success the value becomes an empty string with GOOD quality. On failure the
                // previous data is kept with BAD quality. The result is S_OK in both cases.
                if (GetAndFormatSystemEvents(theRequest))
                {
                    OpcForm.OPCLog.Info("IsaComCmgThread: IP:" + hostName + ", Got and format System Events successfully");
                    string results = "";
                    theRequest.Value = new ValueQT(results, EnumQuality.GOOD, DateTime.UtcNow);
                }
                else theRequest.Value = new ValueQT(theRequest.Value.Data, EnumQuality.BAD, DateTime.UtcNow);
                opcRequestVarList.CommandStatus = ThreadCommandStatus.IDLE;
                theRequest.Result = EnumResultCode.S_OK;
                theRequest.Complete();                                             // send back answer to opc     
                opcRequestVarList.RemoveAt(0);                                       // client
            }
            else if (theRequest.IsaTransactionType == EtcpRequestCode.IsaCustomCommand)
            {
                EtcpCustomCommand myCommand = new EtcpCustomCommand();

                // Expected text is C=<command> followed by comma-separated name=value arguments.
                // For example, "C=24,A=1,B=2" gives command 24 with arguments 1, 2, 0, 0. Without
                // "C=" the command stays 0 with zero arguments and is still sent.
                string args = (string)theRequest.Value.Data;
                string convTemp = "BadFood";
                // This local hides the constant customCommand, so the failover status number is
                // not used for user commands.
                uint customCommand = 0;
                uint[] arg = new uint[4];

                try
                {
                if (args.Contains("C="))
                {
                    // Everything up to and including the first '=' is removed; the text before the
                    // next comma, or the whole rest, is the command number.
                    args = args.Remove(0, args.IndexOf("=")+1);
                    if (args.Contains(","))
                    {
                        convTemp = args.Remove(args.IndexOf(","));
                        customCommand = Convert.ToUInt32(convTemp);
                    }
                    else
                    {
                        customCommand = Convert.ToUInt32(args);
                    }

                    int i= 0;
                    // Each further '=' starts an argument, stored in order into arg. A fifth
                    // argument or a non-numeric value throws and is handled by the catch below.
                    while (args.Contains("="))
                    {
                        args = args.Remove(0, args.IndexOf("=")+1);
                        if (args.Contains(","))
                        {
                            convTemp = args.Remove(args.IndexOf(","));
                            arg[i] = Convert.ToUInt32(convTemp);
                            i++;
                        }
                        else
                        {
                            arg[i] = Convert.ToUInt32(args);
                            i++;
                        }
                    }
                }
                }
                catch (Exception e)
                {
                    // Invalid arguments complete the request with BAD quality and oleNotRunning,
                    // and nothing is sent to the target.
                    OpcForm.OPCLog.Error("IsaComCmgThread: IP:" + hostName + ", Custom command arguments invalid: " + e.Message);
                    theRequest.Value = new ValueQT(theRequest.Value.Data, EnumQuality.BAD, DateTime.UtcNow);
                    theRequest.Result = oleNotRunning;
                    opcRequestVarList.CommandStatus = ThreadCommandStatus.IDLE;
                    theRequest.Complete();
                    opcRequestVarList.RemoveAt(0);
                    return;
                }
                // A sent command gives an empty GOOD string and S_OK. A failed send keeps the
                // original text with BAD quality and oleNotRunning.
                if (myCommand.SendCustomCommand(myNetStream, netRd, customCommand, arg, notificationID))
                {
                    OpcForm.OPCLog.Info("IsaComCmgThread: IP:" + hostName + ", Sent custom command successfully");
                    string results = "";
                    theRequest.Value = new ValueQT(results, EnumQuality.GOOD, DateTime.UtcNow);
                    theRequest.Result = EnumResultCode.S_OK;
                }
                else
                {
                    theRequest.Value = new ValueQT(theRequest.Value.Data, EnumQuality.BAD, DateTime.UtcNow);
                    theRequest.Result = oleNotRunning;
                }
                opcRequestVarList.CommandStatus = ThreadCommandStatus.IDLE;
                theRequest.Complete();
                opcRequestVarList.RemoveAt(0);
            }
            else if (theRequest.IsaTransactionType == EtcpRequestCode.IsaCreateResource)
            {
                EtcpLaunchResource resLaunch = new EtcpLaunchResource();
                // The value must hold a ushort resource number; the launch line sent with it is
                // empty.
                ushort resNbr = (ushort)theRequest.Value.Data;
                string line = "";
                if (resLaunch.SendLaunchResource(myNetStream, netRd, resNbr, line, notificationID))
                {
                    OpcForm.OPCLog.Info("IsaComCmgThread: IP:" + hostName + ", Launched kernel");
                    theRequest.Value = new ValueQT(0, EnumQuality.GOOD, DateTime.UtcNow);
                    theRequest.Result = EnumResultCode.S_OK;
                }
                else
                {
                    OpcForm.OPCLog.Error("IsaComCmgThread: IP:" + hostName + ", LAUNCH RESOURCE ERROR: " + resLaunch.RetCheck);
                    theRequest.Value = new ValueQT(0, EnumQuality.BAD, DateTime.UtcNow);
                    theRequest.Result = oleNotRunning;
                }
                opcRequestVarList.CommandStatus = ThreadCommandStatus.IDLE;
                theRequest.Complete();
                opcRequestVarList.RemoveAt(0);
            }
            else if (theRequest.IsaTransactionType == EtcpRequestCode.IsaIsTargetAlive)
            {
                // Answered from TargetRunning; this branch is reached even when the session is
                // down.
                theRequest.Value = new ValueQT(TargetRunning, EnumQuality.GOOD, DateTime.UtcNow);
                theRequest.Result = EnumResultCode.S_OK;
                theRequest.Complete();
                opcRequestVarList.RemoveAt(0);
            }
            else if (theRequest.IsaTransactionType == EtcpRequestCode.IsaKillResource)
            {
                EtcpTerminateResource resKill = new EtcpTerminateResource();
                // The value must hold a ushort resource number. Success gives 0 with GOOD quality;
                // failure gives 0 with BAD quality and oleNotRunning.
                ushort resNb = (ushort)theRequest.Value.Data;
                if (resKill.SendTerminateResource(myNetStream, netRd, resNb, notificationID))
                {
                    OpcForm.OPCLog.Info("IsaComCmgThread: IP:" + hostName + ", Terminate resource");
                    theRequest.Value = new ValueQT(0, EnumQuality.GOOD, DateTime.UtcNow);
                    theRequest.Result = EnumResultCode.S_OK;
                }
                else
                {
                    OpcForm.OPCLog.Error("IsaComCmgThread: IP:" + hostName + ", TERMINATE RESOURCE ERROR: " + resKill.RetCheck);
                    theRequest.Value = new ValueQT(0, EnumQuality.BAD, DateTime.UtcNow);
                    theRequest.Result = oleNotRunning;
                }
                opcRequestVarList.CommandStatus = ThreadCommandStatus.IDLE;
                theRequest.Complete();
                opcRequestVarList.RemoveAt(0);
            }
            else if (theRequest.IsaTransactionType == EtcpRequestCode.IsaDownloadUserFiles)
            {
                // User file downloads need an RDCC of at least 7. Older targets get BAD quality
                // and oleNotRunning without any transfer.
                if (targetRdcc >= 7)
                {
                    if (DownloadUserFiles(theRequest))
                    {
                        // A successful download is reported with the string "empty", not with file
                        // data.
                        string results = "empty";
                        theRequest.Value = new ValueQT(results, EnumQuality.GOOD, DateTime.UtcNow);
                        theRequest.Result = EnumResultCode.S_OK;
                    }
                    else
                    {
                        OpcForm.OPCLog.Error("IsaComCmgThread: IP:" + hostName + ", Download User Files ERROR");
                        theRequest.Value = new ValueQT(theRequest.Value.Data, EnumQuality.BAD, DateTime.UtcNow);
                        theRequest.Result = oleNotRunning;
                    }
                }
                else
                {
                    OpcForm.OPCLog.Warn("IsaComCmgThread: IP:" + hostName + ", Downloaded User Files ERROR, target too old");
                    theRequest.Value = new ValueQT(theRequest.Value.Data, EnumQuality.BAD, DateTime.UtcNow);
                    theRequest.Result = oleNotRunning;
                }
                opcRequestVarList.CommandStatus = ThreadCommandStatus.IDLE;
                theRequest.Complete();
                opcRequestVarList.RemoveAt(0);
            }
            else if (theRequest.IsaTransactionType == EtcpRequestCode.IsaStorageCleanup)
            {
                EtcpStorageCleanup cleanUpStorage = new EtcpStorageCleanup();
                // Success gives 0 with GOOD quality; failure is logged with RetCheck and gives 0
                // with BAD quality and oleNotRunning.
                if (cleanUpStorage.SendStorageCleanup(myNetStream, netRd, notificationID))
                {
                    OpcForm.OPCLog.Info("IsaComCmgThread: IP:" + hostName + ", Resource Storage Cleanup");
                    theRequest.Value = new ValueQT(0, EnumQuality.GOOD, DateTime.UtcNow);
                    theRequest.Result = EnumResultCode.S_OK;
                }
                else
                {
                    OpcForm.OPCLog.Error("IsaComCmgThread: IP:" + hostName + ", Resource Storage Cleanup ERROR: " + cleanUpStorage.RetCheck);
                    theRequest.Value = new ValueQT(0, EnumQuality.BAD, DateTime.UtcNow);
                    theRequest.Result = oleNotRunning;
                }
                opcRequestVarList.CommandStatus = ThreadCommandStatus.IDLE;
                theRequest.Complete();
                opcRequestVarList.RemoveAt(0);
            }
            else if (theRequest.IsaTransactionType == EtcpRequestCode.IsaGetStoredCrc)
            {
                // The three stored-info requests send the same resource info query for the
                // element's target resource number. They return the CRC, compile version or
                // compile date, and a failure gives 0 with BAD quality but S_OK.
                ushort resNb = theRequest.AddressSpaceElement.IsaTargetResNb;
                EtcpResourceGetInfo resInfo = new EtcpResourceGetInfo();
                if (resInfo.SendResourceGetInfo(myNetStream, netRd, resNb, notificationID))
                {
                    theRequest.Value = new ValueQT(resInfo.ResourceCrc, EnumQuality.GOOD, DateTime.UtcNow);
                }
                else
                {
                    OpcForm.OPCLog.Error("IsaComCmgThread: IP:" + hostName + ", Resource Get Info ERROR: " + resInfo.RetCheck);
                    theRequest.Value = new ValueQT(0, EnumQuality.BAD, DateTime.UtcNow);
                }
                opcRequestVarList.CommandStatus = ThreadCommandStatus.IDLE;
                theRequest.Result = EnumResultCode.S_OK;
                theRequest.Complete();                                             // send back answer to opc     
                opcRequestVarList.RemoveAt(0);                                       // client
            }
            else if (theRequest.IsaTransactionType == EtcpRequestCode.IsaGetStoredVersion)
            {
                ushort resNb = theRequest.AddressSpaceElement.IsaTargetResNb;
                EtcpResourceGetInfo resInfo = new EtcpResourceGetInfo();
                if (resInfo.SendResourceGetInfo(myNetStream, netRd, resNb, notificationID))
                {
                    theRequest.Value = new ValueQT(resInfo.CompileVersion, EnumQuality.GOOD, DateTime.UtcNow);
                }
                else
                {
                    OpcForm.OPCLog.Error("IsaComCmgThread: IP:" + hostName + ", Resource Get Info ERROR: " + resInfo.RetCheck);
                    theRequest.Value = new ValueQT(0, EnumQuality.BAD, DateTime.UtcNow);
                }
                opcRequestVarList.CommandStatus = ThreadCommandStatus.IDLE;
                theRequest.Result = EnumResultCode.S_OK;
                theRequest.Complete();                                             // send back answer to opc     
                opcRequestVarList.RemoveAt(0);                                       // client
            }
            else if (theRequest.IsaTransactionType == EtcpRequestCode.IsaGetStoredDate)
            {
                ushort resNb = theRequest.AddressSpaceElement.IsaTargetResNb;
                EtcpResourceGetInfo resInfo = new EtcpResourceGetInfo();
                if (resInfo.SendResourceGetInfo(myNetStream, netRd, resNb, notificationID))
                {
                    // CompileDate is a count of seconds added to TIME_T_REF; for example, 86400
                    // gives one day after that reference.
                    DateTime convTime = TIME_T_REF.AddSeconds(resInfo.CompileDate);
                    theRequest.Value = new ValueQT(convTime, EnumQuality.GOOD, DateTime.UtcNow);
                }
                else
                {
                    OpcForm.OPCLog.Error("IsaComCmgThread: IP:" + hostName + ", Resource Get Info ERROR: " + resInfo.RetCheck);
                    theRequest.Value = new ValueQT(0, EnumQuality.BAD, DateTime.UtcNow);
                }
                opcRequestVarList.CommandStatus = ThreadCommandStatus.IDLE;
                theRequest.Result = EnumResultCode.S_OK;
                theRequest.Complete();                                             // send back answer to opc     
                opcRequestVarList.RemoveAt(0);                                       // client
            }
            else
            {
                // Unknown request types are logged and still completed with S_OK, so the queue
                // keeps moving.
                OpcForm.OPCLog.Error("IsaComCmgThread: IP:" + hostName + ", This Request is unknown:" + theRequest.AddressSpaceElement.ItemId + "  Type=" + theRequest.TransactionType);
                theRequest.Result = EnumResultCode.S_OK;
                theRequest.Complete();
                opcRequestVarList.RemoveAt(0);
            }
            // Set after every branch, including the ones that already set it.
            opcRequestVarList.CommandStatus = ThreadCommandStatus.IDLE;
        }

        /// <summary>
        /// Utilisa pour Isa_File_operations. 
        /// <br>Le .ctg est en fait seulement 1 fichier, et donc DownloadUserFile est utilisee au lieu de target start pour telecharger ce seul fichier</br>
        /// 
        /// </summary>
        /// <param name="theRequest">La requete</param>
        /// <returns></returns>
        private bool DownloadUserFiles(IsaRequest theRequest)
        {
            //Check if pattern is directory or specific file
            //Subdirectory isn't accepted
            //Download all the files      
            //---------------------------------------------------
            string fileDescription = (string)theRequest.Value.Data;
            // The request text is a directory or a single file path, and null characters are
            // removed first. A path that does not exist is logged and reported as success, so the
            // request is not marked BAD.
            string folderPattern = "";
            string filePattern = "";
            if (fileDescription.Contains("\0")) fileDescription = fileDescription.Replace("\0", "");            
            if (Directory.Exists(fileDescription) == false)
            {
                if (File.Exists(fileDescription) == false)
                {
                    OpcForm.OPCLog.Warn("IsaComCmgThread: IP:" + hostName + ", DOWNLOAD USER FILE , file or directory not found:" + fileDescription);
                    return true;                                    //GOOD  Dont do exception here, nor it is enough to set up the request as BAD. Just return true and dont do anything else
                }
                else filePattern = fileDescription;
            }
            else
            {
                folderPattern = fileDescription;
            }
            bool dirSuccess = false;
            bool fileSuccess = false;
            string[] files;
            // A directory sends every file directly inside it, without subdirectories; an empty
            // directory returns true without sending anything. A single file becomes a one-element
            // list.
            if (folderPattern.Length > 0)
            {
                files = Directory.GetFiles(fileDescription);      //Get All Files of the directory
                if (files.Length == 0)
                {
                    OpcForm.OPCLog.Warn("IsaComCmgThread: IP:" + hostName + ", DOWNLOAD USER FILE,  no file found in directory:" + folderPattern);
                    dirSuccess = true;                          //GOOD  Dont do exception here
                }
            }
            else
            {
                files = new string[1];
                files[0] = filePattern;
            }
            foreach (string file in files)
            {
                string name = file.Remove(0, file.LastIndexOf("\\"));
                if (name.Contains("\\"))
                {
                    name = name.Remove(0, 1);
                }
                EtcpDownloadFileInit diFile = new EtcpDownloadFileInit(name);
                // Each file first gets an init message. fileSuccess is set true when a send fails;
                // after that, later files still get their init message but no data, and the method
                // returns false.
                if (!diFile.SendDownloadFileInit(myNetStream, netRd, notificationID))
                {
                    fileSuccess = true;
                    dirSuccess = false;
                }
                if (!fileSuccess)
                {
                    FileInfo fileInfo = new FileInfo(file);
                    uint seek = 0;
                    // The whole file is read into memory and copied out chunk by chunk. Each
                    // packet carries its offset seek.
                    uint size = (uint)fileInfo.Length;                  //init, tx size must be 0<n and <fileSiz(int y)
                    uint toTx = 0;
                    byte[] block = new byte[fileInfo.Length];           //Provide for maximum fileSize (whole file)
                    BinaryReader read = new BinaryReader(fileInfo.OpenRead());  //Whole file read here
                    read.Read(block, 0, (int)fileInfo.Length);
                    ArrayList fileChunk = new ArrayList(block);
                    EtcpDownloadFilePacket diFilePkt = new EtcpDownloadFilePacket(name, (uint)fileInfo.Length);
                    currentDownloadedProjectFileName = name;
                    currentDownloadedProjectFilePercent = 0;

                    // For example, a 2000 byte file with clientToServerMaxSize 974 goes out as
                    // 974, 974 and 52 bytes at offsets 0, 974 and 1948, with progress 48.7, 97.4
                    // and 100 percent. An empty file skips the loop and counts as sent.
                    while (size > 0 && !fileSuccess)                    //While there is byte left to exchange and no Error notice from share mem, Responsibility to filter Comm Error is the caller function
                    {
                        toTx = size;
                        if (size > clientToServerMaxSize)                    //if lesser than maximum of Request Size(server), limit it
                        {
                            toTx = clientToServerMaxSize;
                        }
                        byte[] tabToSend = new byte[toTx];              //Here the Data payload alocated
                        fileChunk.CopyTo((int)seek, tabToSend, 0, (int)toTx);
                        if (!diFilePkt.SendDownloadFilePacket(myNetStream, netRd, seek, tabToSend, notificationID))
                        {
                            // A packet failure stops this file and is logged with the command's
                            // RetCheck.
                            size = 0;                                   //stop loop
                            fileSuccess = true;
                            OpcForm.OPCLog.Error("IsaComCmgThread: IP:" + hostName + ", DOWNLOAD USER FILE PACKET ERROR: " + diFilePkt.RetCheck);
                        }
                        else
                        {
                            size -= toTx;                              //update data remaining
                            seek += toTx;                              //frame
                            currentDownloadedProjectFilePercent = ((seek / (float)fileInfo.Length) * 100);
                        }
                    }
                    // Because fileSuccess never resets, dirSuccess stays false after any failure,
                    // and the return value is true only if every file was sent.
                    dirSuccess = (!fileSuccess);
                    read.Close();
                    if (dirSuccess) OpcForm.OPCLog.Info("IsaComCmgThread: IP:" + hostName + ", Download User File successfully, File=" + name);
                }
            }
            return dirSuccess;
        }
        //=======================================
        //  Get and format an event list
        //=======================================
        /// <summary>
        /// Get the list of missed event in the .eth and format them for displaying on opc client
        /// eg.: Prog Complete, etc.
        /// </summary>
        /// <param name="theRequest"></param>
        /// <returns></returns>
        private bool GetAndFormatSystemEvents(IsaRequest theRequest)
        {
            // Fails without contacting the target when there is no descriptor or its file did not
            // load.
            if (myEventDescriptor != null)
            {
                if (myEventDescriptor.FileOK == false)
                {
                    OpcForm.OPCLog.Error("isaComRsiThread: GET EVENT LIST ERROR: No event descriptor file loaded");
                    return false;
                }
            }
            else return false;

            EtcpGetEventList requestEvent = new EtcpGetEventList();
            do
            {
                // Event list requests repeat until EventCountRemaining reaches 0, and any failed
                // request ends the method with false. The EventList of the same command object is
                // then formatted.
                if (!requestEvent.SendGetEventList(myNetStream, netRd, notificationID))
                {
                    OpcForm.OPCLog.Error("IsaComCmgThread: IP:" + hostName + ", GET EVENT LIST ERROR: " + requestEvent.RetCheck);
                    return false;
                }
            }
            while (requestEvent.EventCountRemaining > 0);                           //loop until all event retrieved
            // FormatSystemEvents receives the request, the events, the descriptor and the project
            // resource list, and its result decides the return value.
            if (!FormatSystemEvents(theRequest, requestEvent.EventList, myEventDescriptor, resourceInProject))
            {
                OpcForm.OPCLog.Error("IsaComCmgThread: IP:" + hostName + ", FORMAT EVENT LIST ERROR");
                return false;
            }
            return true;
        }
    }
}

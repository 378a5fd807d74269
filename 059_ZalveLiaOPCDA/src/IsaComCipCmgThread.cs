/*
 * Runs a worker thread that keeps one CIP dialog open with a target, using resource number 0x0FFF,
 * and serves a shared queue of OPC requests over it. Run loops until the queue's stop flag is set.
 * Each pass connects the channel, opens the logical dialog in ConnectToLogicalModule, then answers
 * the queue's head request through ExecuteIsaRequest, one at a time, and sends a keep-alive every
 * 20 seconds while the target runs. Failures and redundancy rules set a flag; Run's cleanup then
 * swaps hostName between the primary and secondary addresses and retries a second later.
 * DownloadUserFiles streams files in chunks sized by the buffer limits fetched at connect time.
 */
using System;
using System.Net.Sockets;
using System.Collections;
using System.Threading;
using System.IO;
using Softing.OPCToolbox;
using Softing.OPCToolbox.Server;

namespace ZalveLia.OPC.DA {
	/// <summary>
	/// Holds the socket objects, RDCC, custom command results and download progress for one target.
	/// The request queue, host addresses, password and connection flags it reads are inherited from
	/// IsaComThread.
	/// </summary>
	internal class IsaComCipCmgThread : IsaComThread
	{
        //----- Static attribute definition
        private const ushort resourceNumber = 4095;  // 0x0FFF
        /// <summary>
        /// Command number sent with four zero data words, both in the connect-time failover check
        /// and in the redundant keep-alive. The keep-alive compares its answer's return code string
        /// with STANDBY.
        /// </summary>
        private const UInt32 customCommand = 0x18;

        //----- Class attribute definition
        private System.Net.Sockets.TcpClient ixlClient;
        /// <summary>
        /// Recreated on every ConnectToCommunicationChannel call; ConnectToLogicalModule passes its
        /// DialogVersion into the start dialog request.
        /// </summary>
        private CipConnectAnswerFrame myRxConnect;  // Receive Connect Answer
        private System.Collections.ArrayList resourceInProject;
        private Isa5Loader mySymbolLoader;
        /// <summary>
        /// Stream and reader shared by every frame send in this class. Run's cleanup closes and
        /// nulls them after each connection cycle, in the order stream, client, reader.
        /// </summary>
        private System.Net.Sockets.NetworkStream myNetStream;
        private System.IO.BinaryReader netRd;
        /// <summary>
        /// Recreated at the start of each connection cycle, bound to the reserved notification ID.
        /// </summary>
        private CipCommonHeader myRxHeader;
        private CipGenericAnswerBody myRxGeneric;
        /// <summary>
        /// RDCC reported by the target at connect time. It gates features: above 6 allows the
        /// failover status command, above 7 the buffer size query, and 7 or more allows user file
        /// downloads.
        /// </summary>
        private uint targetRdcc;
        /// <summary>
        /// Built in the constructor from the culture code; GetAndFormatSystemEvents refuses to
        /// fetch events unless its FileOK is set.
        /// </summary>
        private EventDescriptorFile myEventDescriptor;

        //------------- GET/SET -----------------
        private bool connectToSecondaryIP;
        /// <summary>
        /// When set, with redundancy enabled and a secondary address configured, Run moves to the
        /// secondary address. Only an IsaUseSecondaryIP request changes it, and only when a
        /// secondary address exists.
        /// </summary>
        public bool ConnectToSecondaryIP {
            get { return connectToSecondaryIP; }
            set { connectToSecondaryIP = value; }
        }

        private bool redondancyEnabled;
        /// <summary>
        /// Toggled by IsaWriteRedundancy requests. It selects the failover-status keep-alive over
        /// the RDCC keep-alive. When false, it makes Run leave the secondary address for the
        /// primary.
        /// </summary>
        public bool RedondancyEnabled { 
            get { return redondancyEnabled; }
            set { redondancyEnabled = value; } 
        }

        private bool cmgUsingSecondaryIP;
        /// <summary>
        /// Read-only mirror of the inherited usingSecondaryIP flag, updated only when Run's cleanup
        /// swaps hostName.
        /// </summary>
        public bool CmgUsingSecondaryIP
        {
            get { return cmgUsingSecondaryIP; }
        }

        //----- Get/Set of current downloaded files
        private string currentDownloadedProjectFileName;
        /// <summary>
        /// Name of the file DownloadUserFiles is sending, or None before any download; it keeps the
        /// last name after a download ends.
        /// </summary>
        public string CurrentDownloadedProjectFileName {
            get { return currentDownloadedProjectFileName; }
            set { currentDownloadedProjectFileName = value; }
        }
        private float currentDownloadedProjectFilePercent;
        /// <summary>
        /// Percentage of the current file sent so far, from 0 to 100, updated after each
        /// acknowledged packet.
        /// </summary>
        public float CurrentDownloadedProjectFilePercent
        {
            get { return currentDownloadedProjectFilePercent; }
            set { currentDownloadedProjectFilePercent = value; }
        }
        private Hashtable currentDownloadedResourceFileNames;
        /// <summary>
        /// Wrapped with Hashtable.Synchronized in the constructor, so single operations from other
        /// threads are serialized. Assigning this property replaces that wrapper with whatever
        /// table is passed in.
        /// </summary>
        public Hashtable CurrentDownloadedResourceFileNames {
            get { return currentDownloadedResourceFileNames; }
            set { currentDownloadedResourceFileNames = value; }
        }

        private Hashtable currentDownloadedResourceFilePercents;
        public Hashtable CurrentDownloadedResourceFilePercents {
            get { return currentDownloadedResourceFilePercents; }
            set { currentDownloadedResourceFilePercents = value; }
        }

        //----- ResCapabilities holds results of GetVisualConstants
        private bool resCapabilitiesGotten;
        public bool ResCapabilitiesGotten {
            get { return resCapabilitiesGotten; }
            set { resCapabilitiesGotten = value; }
        }

        private uint resCapabilities;
        public uint ResCapabilities {
            get { return resCapabilities; }
            set { resCapabilities = value; }
        }

        //-----  Target name (Read from config file only, but may change, so, can be set)
        private string targetName = "NONAME";
        /// <summary>
        /// The NONAME default is replaced by the constructor argument.
        /// </summary>
        public string TargetName {
            get { return targetName; }
            set { targetName = value; }
        }

        //-----  Target Mode: Simulation=1, Stop=2, Run=3, SoftBreak=4, HardBreak=5
        private int targetMode;
        public int TargetMode {
            get { return targetMode; }
            set { targetMode = value; }
        }

        // Cip Custom command results stored here
        private CipCustomCommand lastCustomCommandResults = 
            new CipCustomCommand(resourceNumber);

		/// <summary>
		/// Sets the reserved notification ID before calling InitValue. It then creates the event
		/// descriptor for the given culture and two synchronized progress tables. The project file
		/// progress starts as None at 0 percent.
		/// </summary>
		public IsaComCipCmgThread(string theTargetName, 
            string theConfigName, 
            string[] serverIp, 
            IsaComList inputListOfRequest, 
            string passwordConfig, 
            int thePortNumber,
            int theTargetMode,
            int theCultureCode,
            ArrayList resInProject,
            Isa5Loader theSymbolsLoader)
		{
            notificationID = resourceNumber;  // Reserve 0x0FFF for the resource notification ID
            TargetName = theTargetName;
            TcpPortNumber = thePortNumber;
            TargetMode = theTargetMode;
            resourceInProject = resInProject;
            mySymbolLoader = theSymbolsLoader;
            this.InitValue(theConfigName, serverIp, inputListOfRequest, passwordConfig);
            myEventDescriptor = new EventDescriptorFile(theCultureCode);

            Hashtable theHash = new Hashtable();
            currentDownloadedResourceFileNames = Hashtable.Synchronized(theHash);
            Hashtable theHash2 = new Hashtable();
            currentDownloadedResourceFilePercents = Hashtable.Synchronized(theHash2);

            currentDownloadedProjectFileName = "None";
            currentDownloadedProjectFilePercent = 0.0F;
		}

        //------------------------------------------------------------
        // WARNING :  Because we are using a shared library (ircmg.dll
        // ircc.dll), we need to have the share the same min and max
        // msg size for ALL tha target the library's IRCX. For now
        // we have the information ony for the current resource.
        // So, you must make sure that all resources have the same
        // min and max when running this application.
        //-------------------------------------------------------------
		protected override void Run() {
            // Thread body. It holds MutexThreadEnd for its whole life and releases it in the outer
            // finally, so a waiter on that mutex returns only after the thread has stopped. Each
            // pass of the while loop is one connection cycle: connect, serve requests until the
            // connection ends, a stop is asked or an address switch is needed, then clean up and
            // pause a second.
            OpcForm.OPCLog.Info("IsaComCipCmgThread: IP:" + hostName + ", STARTED");
            // Acquired before any work and released only in the outer finally block, which runs
            // even when the loop exits through an exception.
            opcRequestVarList.MutexThreadEnd.WaitOne();
            IsaRequest tempIsaRequest = null;
            // Counts every request taken from the queue; it is only ever incremented.
            int cmptrVarSent = 0;
            DateTime theTimer;
            TimeSpan theTimerSpan;
            // A separate instance from lastCustomCommandResults, so keep-alive answers never
            // overwrite the results that the IsaGetCustomCommand requests report.
            CipCustomCommand getCustomCommandInfo = new CipCustomCommand(resourceNumber);
            uint[] getCustomCommandData = new uint[4];
            getCustomCommandData[0] = 0;
            getCustomCommandData[1] = 0;
            getCustomCommandData[2] = 0;
            getCustomCommandData[3] = 0;
            // Set by the keep-alive, the redundancy checks or a failure handler; consumed and
            // cleared in the inner finally block.
            bool needToChangeIPAddress = false;

            try {
		    	while (!opcRequestVarList.StopThread) {
                    try {
                    // A new header and answer body for each cycle, bound to the reserved
                    // notification ID 0x0FFF.
                    myRxHeader = new CipCommonHeader(notificationID);
                    myRxGeneric = new CipGenericAnswerBody();
                    // Try to connect to target
                    this.targetRunning = ConnectToCommunicationChannel();
                    // The logical dialog is tried only on a connected channel. An IOException
                    // while opening it counts as a target that is not running; it does not leave
                    // the cycle.
                    if (this.targetRunning == true)
                    {
                        try
                        {
                            // Now connect to logical
                            this.targetRunning = ConnectToLogicalModule();
                        }
                        catch (IOException)
                        {
                            this.targetRunning = false;
                        }
                    }
                    // Start of the keep-alive interval. It is reset only after a keep-alive is
                    // sent, so queued requests do not postpone it.
                    theTimer = DateTime.UtcNow;
                    //--Empty OPCRequest Queue, get one each time, if none wait for event with selected timeout
                    do {
                        // Only the head of the queue is read. ExecuteIsaRequest removes it once
                        // answered, so a request that succeeds is not processed twice.
                        if (opcRequestVarList.Count > 0) {
                            cmptrVarSent++;
                            tempIsaRequest = opcRequestVarList[0];
                            ExecuteIsaRequest(tempIsaRequest);
                            // Cleared only after ExecuteIsaRequest returns. A non-null value in a
                            // catch block therefore identifies the request that was in flight when
                            // the exception occurred.
                            tempIsaRequest = null;
                        } else {
                            // Waits at most 100 ms for the queue event, so the stop flag, the
                            // keep-alive timer and the address checks are still evaluated while
                            // the queue is idle.
                            opcRequestVarList.BlockThreadEvent.WaitOne(100, opcRequestVarList.StopThread);
                        }
                        //--Simulate activity timeout (currently every 20 secs
                        theTimerSpan = DateTime.UtcNow - theTimer;
                        // Example: a cycle that reset its timer 20.3 seconds ago, with the target
                        // running, sends one keep-alive here and restarts the 20-second interval.
                        // With the target down, no keep-alive is sent however long it has been.
                        if ((theTimerSpan.TotalSeconds >= 20) && (this.targetRunning == true)) {
                            // If no requests in time of 20 seconds, send a keep-alive command to maintain TCP
                            if (this.RedondancyEnabled == true &&
                                this.targetRdcc > 6) {
                                    // Target is redondant RDCC >= 7, to also check for failover
                                    if (!getCustomCommandInfo.SendCustomCommand(myNetStream, netRd,
                                        customCommand, getCustomCommandData, notificationID))
                                    {
                                            // A failed send becomes a SocketException, so the
                                            // socket handler below fails any in-flight request,
                                            // marks the target stopped and may request an address
                                            // switch.
                                            throw new System.Net.Sockets.SocketException();
                                        }
                                        // Check if should change IP addresses
                                        if (getCustomCommandInfo != null)
                                        {
                                            // A STANDBY answer means the connected target is no
                                            // longer active. On the primary address a switch is
                                            // always requested; on the secondary, only when the
                                            // secondary is not being forced.
                                            if (getCustomCommandInfo.ReturnCodeString == "STANDBY")
                                            {
                                                if (this.usingSecondaryIP == true)
                                                {
                                                    OpcForm.OPCLog.Warn("IsaComCipCmgThread: IP:" + this.hostName + 
                                                        ", Connected target (secondary IP) is no longer ACTIVE");
                                                    if (this.ConnectToSecondaryIP == false)
                                                    {
                                                        needToChangeIPAddress = true;
                                                    }
                                                }
                                                else
                                                {
                                                    OpcForm.OPCLog.Warn("IsaComCipCmgThread: IP:" + this.hostName +
                                                        ", Connected target (primary IP) is no longer ACTIVE");
                                                    needToChangeIPAddress = true;
                                                }
                                            }
                                        }
                            }
                            else
                            {
                                // Without redundancy, or on a target with RDCC 6 or lower, a
                                // get-RDCC frame serves as the keep-alive. A timeout ends the
                                // cycle through the same SocketException path.
                                CipResourceGetRdcc theSimulateFrame = new CipResourceGetRdcc();
                                if (theSimulateFrame.SendResourceGetRdcc(myNetStream, netRd, notificationID) == false)
                                {
                                    OpcForm.OPCLog.Error("Failure to Get Response for Resource Get RDCC, timeout, throwing Exception for Cleanup ");
                                    throw new System.Net.Sockets.SocketException();
                                }
                            }
                            theTimer = DateTime.UtcNow;
                        }
                        // Forcing the secondary address takes effect only with redundancy enabled,
                        // a secondary address configured, and the thread still on the primary.
                        if (this.ConnectToSecondaryIP && this.RedondancyEnabled &&
                            this.isSecondaryIP && (this.usingSecondaryIP == false))
                        {
                            needToChangeIPAddress = true;
                        }
                        // Disabling redundancy while on the secondary address sends the thread
                        // back to the primary on the next cycle.
                        if ((this.RedondancyEnabled == false) && 
                            this.usingSecondaryIP && this.isSecondaryIP)
                        {
                            needToChangeIPAddress = true;
                        }
                    } while (!opcRequestVarList.StopThread && !needToChangeIPAddress &&
                        (this.targetRunning || (opcRequestVarList.Count != 0)));
                    // The loop exits on a stop, on an address switch, or once the target is down
                    // and the queue is empty. While the target is down, it keeps draining the
                    // queue so each waiting request gets an out-of-service answer. A stop dialog
                    // is sent only while the connection is believed alive.
                    if (this.targetRunning) {
                        SendCipStopDialogRequest(myNetStream, netRd);
                    }
                    } catch (ThreadAbortException exc) {
                        exc.GetHashCode();
                        // Setting the stop flag makes the outer while loop end once the finally
                        // block has run its cleanup.
                        this.opcRequestVarList.StopThread = true;
                        OpcForm.OPCLog.Info("IsaComCipCmgThread: IP:" + this.hostName + ", Aborted Thread Occured");
                    } catch (System.Net.Sockets.SocketException exc) {
                        OpcForm.OPCLog.Error("IsaComCipCmgThread: IP:" + this.hostName + ", SocketException :" + exc.ToString());
                        // A request being executed is answered with BAD_COMM_FAILURE quality,
                        // using the element's original type for bit fields and its IXL simple type
                        // otherwise. It is then completed with E_FAIL and removed from the queue
                        // head. The IOException and generic handlers below repeat the same steps.
                        if (tempIsaRequest != null) {
                            ReadWriteRequest tempRequest;
                            if (tempIsaRequest.AddressSpaceElement.isBitField) {
                                tempRequest = new ReadWriteRequest(tempIsaRequest.AddressSpaceElement.ElementOriginalType);
                            } else {
                                tempRequest = new ReadWriteRequest(tempIsaRequest.AddressSpaceElement.IsaVarIXLSimpleType);
                            }
                            tempRequest.Quality = EnumQuality.BAD_COMM_FAILURE;
                            this.GiveAnAnswerToOpcServer(tempIsaRequest, tempRequest);
                            tempIsaRequest.Result = EnumResultCode.E_FAIL;
                            tempIsaRequest.Complete();
                            // The count check keeps RemoveAt from running on an empty queue.
                            if (this.opcRequestVarList.Count > 0) {
                                this.opcRequestVarList.RemoveAt(0);
                            }
                            tempIsaRequest = null;
                        }
                        this.targetRunning = false;
                        // With redundancy enabled, a secondary address configured and no forced
                        // secondary, any failure requests a switch to the other address. Repeated
                        // failures therefore alternate between primary and secondary.
                        if ((this.ConnectToSecondaryIP == false) && 
                            (this.RedondancyEnabled == true) && 
                            this.isSecondaryIP)
                        {
                            needToChangeIPAddress = true;
                        }
                    } catch (IOException exc) {
                        exc.GetHashCode();
                        // IO failures on the stream get the same request failure and address
                        // switch handling as socket failures.
                        OpcForm.OPCLog.Error("IsaComCipCmgThread: Catching IOException: " + exc.Message);
                        if (tempIsaRequest != null) {
                            ReadWriteRequest tempRequest;
                            if (tempIsaRequest.AddressSpaceElement.isBitField) {
                                tempRequest = new ReadWriteRequest(tempIsaRequest.AddressSpaceElement.ElementOriginalType);
                            } else {
                                tempRequest = new ReadWriteRequest(tempIsaRequest.AddressSpaceElement.IsaVarIXLSimpleType);
                            }
                            tempRequest.Quality = EnumQuality.BAD_COMM_FAILURE;
                            this.GiveAnAnswerToOpcServer(tempIsaRequest, tempRequest);
                            tempIsaRequest.Result = EnumResultCode.E_FAIL;
                            tempIsaRequest.Complete();
                            if (this.opcRequestVarList.Count > 0) {
                                this.opcRequestVarList.RemoveAt(0);
                            }
                            tempIsaRequest = null;
                        }
                        this.targetRunning = false;
                        if ((this.ConnectToSecondaryIP == false) && 
                            (this.RedondancyEnabled == true) && 
                            this.isSecondaryIP)
                        {
                            needToChangeIPAddress = true;
                        }
                    } catch (Exception exc) {
                        // Any other exception, such as a failed number conversion while parsing a
                        // custom command, follows the same path and also writes a mini dump.
                        OpcForm.OPCLog.Error("IsaComCipCmgThread: IP:" + this.hostName + ", Generic Exception :" + exc.ToString());
                        if (tempIsaRequest != null) {
                            ReadWriteRequest tempRequest;
                            if (tempIsaRequest.AddressSpaceElement.isBitField) {
                                tempRequest = new ReadWriteRequest(tempIsaRequest.AddressSpaceElement.ElementOriginalType);
                            } else {
                                tempRequest = new ReadWriteRequest(tempIsaRequest.AddressSpaceElement.IsaVarIXLSimpleType);
                            }
                            tempRequest.Quality = EnumQuality.BAD_COMM_FAILURE;
                            this.GiveAnAnswerToOpcServer(tempIsaRequest, tempRequest);
                            tempIsaRequest.Result = EnumResultCode.E_FAIL;
                            tempIsaRequest.Complete();
                            if (this.opcRequestVarList.Count > 0) {
                                this.opcRequestVarList.RemoveAt(0);
                            }
                            tempIsaRequest = null;
                        }
                        this.targetRunning = false;
                        if ((this.ConnectToSecondaryIP == false) && 
                            (this.RedondancyEnabled == true) && 
                            this.isSecondaryIP)
                        {
                            needToChangeIPAddress = true;
                        }
                        OpcCrashDump.CreateMiniDump(this.ToString()+1);
                    } finally {
                        // The address switch and the one-second pause happen only when the thread
                        // is not stopping, so a stop request is not delayed.
                        if (!this.opcRequestVarList.StopThread) {
                            if (!this.TargetRunning) {
                                OpcForm.OPCLog.Error("IsaComCipCmgThread: IP:" + this.hostName + ", Connection lost");
                            }
                            // Between sleeps, see if should change IP address
                            if (needToChangeIPAddress)
                            {
                                OpcForm.OPCLog.Warn("IsaComCipCmgThread: IP:" + this.hostName + 
                                    ", Will change IP address");
                                // hostName and both using-secondary flags are toggled together, so
                                // CmgUsingSecondaryIP matches usingSecondaryIP after every switch.
                                if (this.usingSecondaryIP)
                                {
                                    this.hostName = this.primaryIP;
                                    this.usingSecondaryIP = false;
                                    this.cmgUsingSecondaryIP = false;
                                }
                                else
                                {
                                    this.hostName = this.secondaryIP;
                                    this.usingSecondaryIP = true;
                                    this.cmgUsingSecondaryIP = true;
                                }
                            }
                            // Pause before the next connection attempt, which limits reconnects to
                            // about one per second.
                            Thread.Sleep(1000);
                        }
                        //--Clean thread toolbox
                        opcRequestVarList.CommandStatus = ThreadCommandStatus.IDLE;
                        // Cleanup runs after every cycle, stops included. The target is marked
                        // down, the switch flag is cleared, and the stream, client and reader are
                        // closed and nulled so the next cycle starts without them.
                        this.targetRunning = false;
                        needToChangeIPAddress = false;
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
            } catch (Exception exc) {
                // Reached only if something outside the per-cycle try throws; the thread then
                // ends.
                OpcForm.OPCLog.Error("IsaComCipCmgThread: IP:" + this.hostName + ", Exception outside of the main loop:" + exc.ToString());
            } finally {
                // Releases the mutex taken at the start of Run, which signals that the thread has
                // ended.
                this.opcRequestVarList.MutexThreadEnd.ReleaseMutex();
                OpcForm.OPCLog.Debug("IsaComCipCmgThread: IP:" + this.hostName + ", STOPPED");
            }
        }

        #region Methods

        /// <summary>
        /// Resets the connect answer frame, then returns whether the device connection reports
        /// itself connected. Any exception is logged and reported as false, so Run treats the
        /// target as not running.
        /// </summary>
        public override bool ConnectToCommunicationChannel() {
            try {
                this.myRxConnect = new CipConnectAnswerFrame();
                return (this.IDeviceConnect.IsConnected());
            } catch (SocketException exc) {
                OpcForm.OPCLog.Info ("GetTcpCommunicationChannel: SocketException :"+exc.ToString());
                string theException = exc.Message;
                return (false);
            } catch (Exception exc) {
                OpcForm.OPCLog.Info ("GetTcpCommunicationChannel: Exception :"+exc.ToString());
                string theException = exc.Message;
                return (false);
            }
        }

        public override bool ConnectToLogicalModule() {
            // Runs the dialog setup in a fixed order: start dialog, optional password, get RDCC,
            // failover check, buffer sizes. It returns false at the first mandatory step that
            // fails, and Run then treats the target as not running.
            bool retVal;
            //----- Start Dialog
            retVal = SendCipStartDialogRequest(myNetStream, netRd, resourceNumber, myRxConnect.DialogVersion);
            // The start dialog uses the reserved resource number and the dialog version taken from
            // the connect answer frame.
            if (retVal) {
                OpcForm.OPCLog.Info("IsaComCipCmgThread: START DIALOG DONE,  resNumber:" + resourceNumber + " server IP:" + this.hostName);
            } else {
                OpcForm.OPCLog.Error("IsaComCipCmgThread: IP:" + this.hostName + ", START DIALOG ERROR: " + retCheck);
                return (false);
            }
            // optional Check password, defined in StartDialogRequest message in standard
            if (this.password.Length > 0) {
                // No answer expected besides target staying alive
                CipPasswordCheck myCustomPasswordFrame = new CipPasswordCheck();
                // An empty password skips this check entirely; a rejected or unanswered password
                // frame ends the setup with false.
                if (myCustomPasswordFrame.SendPasswordCheck(myNetStream, netRd, this.password, notificationID) == false) {
                    OpcForm.OPCLog.Error("IsaComCipCmgThread: IP:" + this.hostName + " Target is password protected, password set ERROR");
                    return (false);
                } else {
                    OpcForm.OPCLog.Info("IsaComCipCmgThread: IP:" + this.hostName + " Target is password protected, password set OK");
                }
            } else {
                OpcForm.OPCLog.Info("IsaComCipCmgThread: IP:" + this.hostName + " Target is NOT password protected");
            }
            //----- Get Resource RDCC
            CipResourceGetRdcc myResourceGetRdccFrame = new CipResourceGetRdcc();
            if (myResourceGetRdccFrame.SendResourceGetRdcc(myNetStream, netRd, notificationID) == false) {
                OpcForm.OPCLog.Error("IsaComCipCmgThread: IP:" + this.hostName + ", Get resource RDCC ERROR: " + myResourceGetRdccFrame.RetCheck);
                return (false);
            }
            // Kept for the keep-alive choice in Run and for the feature gates in this method and
            // in ExecuteIsaRequest.
            this.targetRdcc = myResourceGetRdccFrame.ResourceRdcc;
            OpcForm.OPCLog.Info("IsaComCipCmgThread: IP:" + this.hostName + ", Target RDCC = " + targetRdcc);

            //----- Test initial failover, will return right message if
            //        RDCC is greater than 6
            if (targetRdcc > 6) {
                // The failover status answer is only logged; a failed send here does not fail the
                // setup.
                CipCustomCommand theSendFailoverCommand = new CipCustomCommand(resourceNumber);
                uint[] theDataToSend = new uint[4];
                theDataToSend[0] = 0;
                theDataToSend[1] = 0;
                theDataToSend[2] = 0;
                theDataToSend[3] = 0;
                if (theSendFailoverCommand.SendCustomCommand(myNetStream, netRd,
                    customCommand, theDataToSend, notificationID) == true)
                {
                    OpcForm.OPCLog.Info("IsaComCipCmgThread: IP:" + this.hostName + ", Failover status: " +
                        theSendFailoverCommand.ReturnCodeString);
                }
                
            }
            
            //----- Get IXL buffer size, RDCC 7 +
            serverToClientMaxSize = DEFAULT_SERVER_TO_CLIENT_SIZE;
            clientToServerMaxSize = DEFAULT_CLIENT_TO_SERVER_SIZE;
            // The defaults apply to targets with RDCC 7 or lower. Newer targets report their own
            // sizes, and a failed query fails the whole setup.
            if (targetRdcc > 7) {
                CipGetIxlBufferSize myGetIxlBufferSizeFrame = new CipGetIxlBufferSize();
                if (myGetIxlBufferSizeFrame.SendGetIxlBufferSize(myNetStream, netRd, notificationID) == false)
                {
                    OpcForm.OPCLog.Error("IsaComCipCmgThread: GetIxlBufferSize ERROR: " + myGetIxlBufferSizeFrame.RetCheck);
                    return (false);
                }
                serverToClientMaxSize = myGetIxlBufferSizeFrame.ServerToClientBufferSize;
                clientToServerMaxSize = myGetIxlBufferSizeFrame.ClientToServerBufferSize;
            }
            OpcForm.OPCLog.Info("IsaComCipCmgThread: IP:" + this.hostName + 
                ", Target buffer size server to client = " + 
                serverToClientMaxSize + ", client to server = " + 
                clientToServerMaxSize);

            // Each limit is reduced by 50 when it exceeds 50. For example, 4096 becomes 4046,
            // while a value of 50 or less is kept as it is. DownloadUserFiles uses the reduced
            // client-to-server size as its packet size.
            if (serverToClientMaxSize > 50)
            {
                serverToClientMaxSize -= 50;
            }
            if (clientToServerMaxSize > 50)
            {
                clientToServerMaxSize -= 50;
            }

            return (true);
		}

        //----- Thread calls method depending on Request type
		private void ExecuteIsaRequest(IsaRequest theRequest) {
            // Get Red State, can call when target not present
            if (theRequest.IsaTransactionType == EtcpRequestCode.IsaWriteRedundancy)
            {
                // Every branch completes theRequest and removes index 0 of the queue, so the
                // caller must pass the queue's head. The redundancy, secondary IP and custom
                // command result requests come first because they touch only local fields and are
                // answered even when the target is down. Here a null value leaves redundancy
                // unchanged but still reports S_OK, and a change is refused without a secondary
                // address.
                if (theRequest.Value != null)
                {
                    if (this.isSecondaryIP == false)
                    {
                        OpcForm.OPCLog.Warn("IsaComCipCmgThread: IP:" +
                            this.hostName + ", Cannot change redundancy, no secondary address");
                    }
                    else
                    {
                        // The cast needs a boxed Boolean. Any other type throws
                        // InvalidCastException, which Run's generic handler turns into a failed
                        // request.
                        if ((Boolean)theRequest.Value.Data)
                        {
                            this.RedondancyEnabled = true;
                            OpcForm.OPCLog.Warn("IsaComCipCmgThread: IP:" +
                                this.hostName + ", Redundancy enabled");
                        }
                        else
                        {
                            this.RedondancyEnabled = false;
                            OpcForm.OPCLog.Warn("IsaComCipCmgThread: IP:" +
                                this.hostName + ", Redundancy disabled");
                        }
                    }
                }
                theRequest.Result = EnumResultCode.S_OK;
                theRequest.Complete();
                this.opcRequestVarList.RemoveAt(0);
            }
            else if (theRequest.IsaTransactionType == EtcpRequestCode.IsaReadRedundancy) 
            {
                // Reports the current redundancy flag with good quality and the current UTC time.
                theRequest.Value = new ValueQT(this.RedondancyEnabled, EnumQuality.GOOD,
                    DateTime.UtcNow);
                theRequest.Result = EnumResultCode.S_OK;
                theRequest.Complete();
                this.opcRequestVarList.RemoveAt(0);
            }
            //----- For custom CMG operation
            else if (theRequest.IsaTransactionType == EtcpRequestCode.IsaUseSecondaryIP)
            {
                // Same rules as redundancy: a null value leaves the setting alone and a missing
                // secondary address refuses the change, both completing with S_OK.
                if (theRequest.Value != null)
                {
                    if (this.isSecondaryIP == false)
                    {
                        OpcForm.OPCLog.Warn("IsaComCipCmgThread: IP:" +
                            this.hostName + ", Cannot force secondary IP, no secondary address");
                    }
                    else
                    {
                        if ((Boolean)theRequest.Value.Data)
                        {
                            this.ConnectToSecondaryIP = true;
                            OpcForm.OPCLog.Warn("IsaComCipCmgThread: IP:" +
                                this.hostName + ", Forcing secondary IP");
                        }
                        else
                        {
                            this.ConnectToSecondaryIP = false;
                            OpcForm.OPCLog.Warn("IsaComCipCmgThread: IP:" +
                                this.hostName + ", Stop forcing secondary IP");
                        }
                    }
                }
                theRequest.Result = EnumResultCode.S_OK;
                theRequest.Complete();
                this.opcRequestVarList.RemoveAt(0);
            }
            //----- For CMG getting custom command results
            else if (theRequest.IsaTransactionType == 
                EtcpRequestCode.IsaGetCustomCommandServerState)
            {
                // These three reads return fields of the last IsaCustomCommand result. Before any
                // custom command, they return whatever a fresh CipCustomCommand holds.
                theRequest.Value = new ValueQT(this.lastCustomCommandResults.ServerState,
                    EnumQuality.GOOD, DateTime.UtcNow);
                theRequest.Result = EnumResultCode.S_OK;
                theRequest.Complete();
                this.opcRequestVarList.RemoveAt(0);
            }
            else if (theRequest.IsaTransactionType ==
                EtcpRequestCode.IsaGetCustomCommandReturnCode)
            {
                theRequest.Value = new ValueQT(this.lastCustomCommandResults.ReturnCode,
                    EnumQuality.GOOD, DateTime.UtcNow);
                theRequest.Result = EnumResultCode.S_OK;
                theRequest.Complete();
                this.opcRequestVarList.RemoveAt(0);
            }
            else if (theRequest.IsaTransactionType ==
                EtcpRequestCode.IsaGetCustomCommandReturnCodeString)
            {
                theRequest.Value = new ValueQT(this.lastCustomCommandResults.ReturnCodeString,
                    EnumQuality.GOOD, DateTime.UtcNow);
                theRequest.Result = EnumResultCode.S_OK;
                theRequest.Complete();
                this.opcRequestVarList.RemoveAt(0);
            }
            //----- For CMG redondancy to know if forcing to use secondary IP
            else if (theRequest.IsaTransactionType ==
                EtcpRequestCode.IsaReadUseSecondaryIP)
            {
                theRequest.Value = new ValueQT(this.ConnectToSecondaryIP, EnumQuality.GOOD,
                    DateTime.UtcNow);
                theRequest.Result = EnumResultCode.S_OK;
                theRequest.Complete();
                this.opcRequestVarList.RemoveAt(0);
            }
            //----- Async request for updated value should always be
            //      satisfied immediately, else, device is down
            else if (!this.targetRunning && theRequest.IsaTransactionType != EtcpRequestCode.IsaIsTargetAlive) {
                // Once the local requests are handled, any other request except IsaIsTargetAlive
                // is answered at once with BAD_OUT_OF_SERVICE while the target is down. The result
                // is still S_OK, so the request completes normally with a bad-quality value.
                ReadWriteRequest tempRequest;
                if (theRequest.AddressSpaceElement.isBitField) {
                    tempRequest = new ReadWriteRequest(theRequest.AddressSpaceElement.ElementOriginalType);
                } else {
                    tempRequest = new ReadWriteRequest(theRequest.AddressSpaceElement.IsaVarIXLSimpleType);
                }
                tempRequest.Quality = EnumQuality.BAD_OUT_OF_SERVICE;
                this.GiveAnAnswerToOpcServer(theRequest, tempRequest);
                theRequest.Result = EnumResultCode.S_OK;
                theRequest.Complete();
                opcRequestVarList.RemoveAt(0);
            }
            else if (theRequest.IsaTransactionType == EtcpRequestCode.IsaGetActiveResList) {
                CipGetActiveResourceList myCipGetActiveResList = new CipGetActiveResourceList();
                string activeResList;
                // ActiveResourceCount gives the count, and each read of NextActiveResource returns
                // the next number. Example: a count of 2 with resources 3 and 5 gives Res=3,Res=5,
                // with a trailing comma. On a failed send, the request keeps its old value but is
                // still completed with S_OK.
                if (myCipGetActiveResList.SendGetActiveResourceList(myNetStream, netRd, notificationID) == false)
                {
                    OpcForm.OPCLog.Error("IsaComCipCmgThread: IP:" + this.hostName + ", GET ACTIVE RESOURCE LIST ERRRO: " + myCipGetActiveResList.RetCheck);
                } else {
                    activeResList = "";
                    for (ushort j = myCipGetActiveResList.ActiveResourceCount; j > 0; j--) {
                        ushort activeRes = myCipGetActiveResList.NextActiveResource;
                        activeResList += "Res=";
                        activeResList += activeRes.ToString();
                        activeResList += ",";
                    }
                    theRequest.Value = new ValueQT(activeResList, EnumQuality.GOOD, DateTime.UtcNow);
                }
                opcRequestVarList.CommandStatus = ThreadCommandStatus.IDLE;
                theRequest.Result = EnumResultCode.S_OK;
                theRequest.Complete();
                opcRequestVarList.RemoveAt(0);
            }

            else if (theRequest.IsaTransactionType == EtcpRequestCode.IsaGetStoredResList) {
                // Same format and failure handling as the active resource list, built from the
                // stored resources.
                CipGetStoredResourceList myCipGetStoredResList = new CipGetStoredResourceList();
                string storedResList;
                if (myCipGetStoredResList.SendGetStoredResourceList(myNetStream, netRd, notificationID) == false)
                {
                    OpcForm.OPCLog.Error("IsaComCipCmgThread: IP:" + this.hostName + ", GET STORED RESOURCE LIST ERROR: " + myCipGetStoredResList.RetCheck);
                } else {
                    storedResList = "";
                    for (ushort j = myCipGetStoredResList.StoredResourceCount; j > 0; j--) {
                        ushort storedRes = myCipGetStoredResList.NextStoredResource;
                        storedResList += "Res=";
                        storedResList += storedRes.ToString();
                        storedResList += ",";
                    }
                    theRequest.Value = new ValueQT(storedResList, EnumQuality.GOOD, DateTime.UtcNow);
                }
                opcRequestVarList.CommandStatus = ThreadCommandStatus.IDLE;
                theRequest.Result = EnumResultCode.S_OK;
                theRequest.Complete();
                opcRequestVarList.RemoveAt(0);
            }
            else if (theRequest.IsaTransactionType == EtcpRequestCode.IsaGetSystemEvents) {
                // On success the value is an empty string; on failure the incoming data is
                // returned with BAD quality. Both cases complete with S_OK.
                if (GetAndFormatSystemEvents(theRequest)) {
                    OpcForm.OPCLog.Info("IsaComCipCmgThread: IP:" + this.hostName + ", Got and format System Events successfully");
                    string eventList;
                    eventList = "";
                    theRequest.Value = new ValueQT(eventList, EnumQuality.GOOD, DateTime.UtcNow);
                } else {
                    theRequest.Value = new ValueQT(theRequest.Value.Data, EnumQuality.BAD, DateTime.UtcNow);
                }
                opcRequestVarList.CommandStatus = ThreadCommandStatus.IDLE;
                theRequest.Result = EnumResultCode.S_OK;
                theRequest.Complete();
                opcRequestVarList.RemoveAt(0);
            }
            else if (theRequest.IsaTransactionType == EtcpRequestCode.IsaCustomCommand) {
                // EG: Message C=1,12,23 command=1, 12, 22 are data
                string tempCommand = ((string)theRequest.Value.Data).ToUpperInvariant();
                // The text is upper-cased first, so c= is accepted too. Everything up to the first
                // = is dropped, the number before the next comma becomes the command, and each
                // later = starts one data value. Example: C=5,D=7,E=9 gives command 5 and data 7,
                // 9, 0, 0. Text without C= sends command 0 with all data 0.
                string dataArray = "BadFood";
                uint customCommandNb = 0;
                // Holds at most four data values; a fifth = segment throws
                // IndexOutOfRangeException, which Run handles like any other failure.
                uint[] customCommandData = new uint[4];  //- fill with 0 for unused data bytes
                customCommandData[0] = 0; customCommandData[1] = 0; customCommandData[2] = 0; customCommandData[3] = 0;
                if (tempCommand.Contains("C=")) {
                    tempCommand = tempCommand.Remove(0, tempCommand.IndexOf("=") + 1);
                    if (tempCommand.Contains(",")) {
                        dataArray = tempCommand.Remove(tempCommand.IndexOf(","));
                        // Convert.ToUInt32 throws on text that is not a number, and Run's generic
                        // handler reports the request as failed.
                        customCommandNb = Convert.ToUInt32(dataArray);
                    } else {
                        customCommandNb = Convert.ToUInt32(tempCommand);
                    }
                    int i = 0;
                    while (tempCommand.Contains("=")) {
                        tempCommand = tempCommand.Remove(0, tempCommand.IndexOf("=") + 1);
                        if (tempCommand.Contains(",")) {
                            dataArray = tempCommand.Remove(tempCommand.IndexOf(","));
                            customCommandData[i] = Convert.ToUInt32(dataArray);
                            i++;
                        } else {
                            customCommandData[i] = Convert.ToUInt32(tempCommand);
                            i++;
                        }
                    }
                }
                // Results go into lastCustomCommandResults, where the IsaGetCustomCommand requests
                // read them. A failed send returns the original text with BAD quality and E_FAIL.
                if (this.lastCustomCommandResults.SendCustomCommand(myNetStream, netRd,
                    customCommandNb, customCommandData, notificationID) == true)
                {
                    OpcForm.OPCLog.Info("IsaComCipCmgThread, Sent custom command successfully.");
                    string result;
                    result = "";
                    theRequest.Value = new ValueQT(result, EnumQuality.GOOD, DateTime.UtcNow);
                    theRequest.Result = EnumResultCode.S_OK;
                } else {
                    OpcForm.OPCLog.Error("IsaComCipCmgThread, Sent custom command fails.");
                    theRequest.Value = new ValueQT(theRequest.Value.Data, EnumQuality.BAD, DateTime.UtcNow);
                    theRequest.Result = EnumResultCode.E_FAIL;
                }
                opcRequestVarList.CommandStatus = ThreadCommandStatus.IDLE;
                theRequest.Complete();
                opcRequestVarList.RemoveAt(0);
            }
            else if (theRequest.IsaTransactionType == EtcpRequestCode.IsaCreateResource) {
                CipLaunchResource myLaunchResourceFrame = new CipLaunchResource();
                // Value.Data must box exactly a UInt16, since unboxing to another type throws. The
                // resource is launched with an empty working directory.
                ushort resToLaunch = (UInt16)theRequest.Value.Data;
                String theWorkingDirectory = "";

                if (myLaunchResourceFrame.SendLaunchResource(myNetStream, netRd, resToLaunch,
                    theWorkingDirectory, notificationID) == true)
                {
                    OpcForm.OPCLog.Info("IsaComCipCmgThread: IP:" + this.hostName + ", Launched kernel");
                    // Success and failure both return 0 as the value; quality and result code tell
                    // them apart.
                    theRequest.Value = new ValueQT(0, EnumQuality.GOOD, DateTime.UtcNow);
                    theRequest.Result = EnumResultCode.S_OK;
                } else {
                    OpcForm.OPCLog.Error("IsaComCipCmgThread: IP:" + this.hostName +
                        ", LAUNCH RESOURCE ERROR: " + myLaunchResourceFrame.RetCheck);
                    theRequest.Value = new ValueQT(0, EnumQuality.BAD, DateTime.UtcNow);
                    theRequest.Result = EnumResultCode.E_FAIL;
                }
                opcRequestVarList.CommandStatus = ThreadCommandStatus.IDLE;
                theRequest.Complete();
                opcRequestVarList.RemoveAt(0);
            }
            else if (theRequest.IsaTransactionType == EtcpRequestCode.IsaIsTargetAlive) {
                // Answered even when the target is down, because the out-of-service branch above
                // excludes this request type.
                theRequest.Value = new ValueQT(this.TargetRunning, EnumQuality.GOOD, DateTime.UtcNow);
                theRequest.Result = EnumResultCode.S_OK;
                theRequest.Complete();
                opcRequestVarList.RemoveAt(0);
            }
            else if (theRequest.IsaTransactionType == EtcpRequestCode.IsaKillResource) {
                CipTerminateResource myTerminateResourceFrame = new CipTerminateResource ();
                // Same unboxing rule as resource launch: the data must be a boxed UInt16.
                ushort resToKill = (UInt16)theRequest.Value.Data;
                if (myTerminateResourceFrame.SendTerminateResource(myNetStream, netRd,
                    resToKill, notificationID) == true)
                {
                    OpcForm.OPCLog.Info("IsaComCipCmgThread: IP:" + this.hostName + ", Terminate resource");
                    theRequest.Value = new ValueQT(0, EnumQuality.GOOD, DateTime.UtcNow);
                    theRequest.Result = EnumResultCode.S_OK;
                } else {
                    OpcForm.OPCLog.Error("IsaComCipCmgThread: IP:" + this.hostName +
                        ", TERMINATE RESOURCE ERROR: " + myTerminateResourceFrame.RetCheck);
                    theRequest.Value = new ValueQT(0, EnumQuality.BAD, DateTime.UtcNow);
                    theRequest.Result = EnumResultCode.E_FAIL;
                }
                opcRequestVarList.CommandStatus = ThreadCommandStatus.IDLE;
                theRequest.Complete();
                opcRequestVarList.RemoveAt(0);
            }
            // Download files - INIT an PACKET FRAME
            else if (theRequest.IsaTransactionType == EtcpRequestCode.IsaDownloadUserFiles) {
                // Downloads need RDCC 7 or more. Older targets get the incoming data back with BAD
                // quality and E_FAIL, and no frame is sent.
                if (this.targetRdcc >= 7) {
                    if (DownloadUserFiles(theRequest)) {
                        String theDownloadFile = "empty";    // Must be non-empty, else problems sending value
                        theRequest.Value = new ValueQT(theDownloadFile, EnumQuality.GOOD, DateTime.UtcNow);
                        theRequest.Result = EnumResultCode.S_OK;
                    } else {
                        OpcForm.OPCLog.Error("IsaComCipCmgThread: IP:" + this.hostName + ", Download User Files ERROR");
                        theRequest.Value = new ValueQT(theRequest.Value.Data, EnumQuality.BAD, DateTime.UtcNow);
                        theRequest.Result = EnumResultCode.E_FAIL;
                    }
                } else {
                    OpcForm.OPCLog.Warn("IsaComCipCmgThread: IP:" + this.hostName + ", Downloaded User Files ERROR, target too old");
                    theRequest.Value = new ValueQT(theRequest.Value.Data, EnumQuality.BAD, DateTime.UtcNow);
                    theRequest.Result = EnumResultCode.E_FAIL;
                }
                opcRequestVarList.CommandStatus = ThreadCommandStatus.IDLE;
                theRequest.Complete();
                opcRequestVarList.RemoveAt(0);
            }
            else if (theRequest.IsaTransactionType == EtcpRequestCode.IsaStorageCleanup) {
                CipStorageCleanup myStorageCleanupFrame = new CipStorageCleanup();
                // As with launch and terminate, the value is 0 either way, and only quality and
                // result code show the outcome.
                if (myStorageCleanupFrame.SendStorageCleanup(myNetStream, netRd, notificationID) == true)
                {
                    OpcForm.OPCLog.Info("IsaComCipCmgThread: IP:" + this.hostName + ", Resource Storage Cleanup");
                    theRequest.Value = new ValueQT(0, EnumQuality.GOOD, DateTime.UtcNow);
                    theRequest.Result = EnumResultCode.S_OK;
                } else {
                    OpcForm.OPCLog.Error("IsaComCipCmgThread: IP:" + this.hostName + 
                        ", Resource Storage Cleanup ERROR: " +
                        myStorageCleanupFrame.RetCheck);
                    theRequest.Value = new ValueQT(0, EnumQuality.BAD, DateTime.UtcNow);
                    theRequest.Result = EnumResultCode.E_FAIL;
                }
                opcRequestVarList.CommandStatus = ThreadCommandStatus.IDLE; 
                theRequest.Complete(); 
                opcRequestVarList.RemoveAt(0);
            }
            else if (theRequest.IsaTransactionType == EtcpRequestCode.IsaGetStoredCrc) {
                // The resource number comes from the address space element, not from the request
                // value. A failed query returns 0 with BAD quality while the result stays S_OK, as
                // with the version and date requests below.
                ushort resourceToGetInfo = theRequest.AddressSpaceElement.IsaTargetResNb;
                CipResourceGetInfo myGetCrcFrame = new CipResourceGetInfo();
                if (myGetCrcFrame.SendResourceGetInfo(myNetStream, netRd, resourceToGetInfo, notificationID) == true)
                {
                    theRequest.Value = new ValueQT(myGetCrcFrame.ResourceCrc, EnumQuality.GOOD, DateTime.UtcNow);
                } else {
                    OpcForm.OPCLog.Error("IsaComCipCmgThread: IP:" + this.hostName + 
                        ", Resource Get Info ERROR: " +
                        myGetCrcFrame.RetCheck);
                    theRequest.Value = new ValueQT(0, EnumQuality.BAD, DateTime.UtcNow);
                }
                opcRequestVarList.CommandStatus = ThreadCommandStatus.IDLE; 
                theRequest.Result = EnumResultCode.S_OK;
                theRequest.Complete();
                opcRequestVarList.RemoveAt(0); 
            }
            else if (theRequest.IsaTransactionType == EtcpRequestCode.IsaGetStoredVersion) {
                ushort resourceToGetInfo = theRequest.AddressSpaceElement.IsaTargetResNb;
                CipResourceGetInfo myGetVersionFrame = new CipResourceGetInfo();
                if (myGetVersionFrame.SendResourceGetInfo(myNetStream, netRd, resourceToGetInfo, notificationID) == true)
                {
                    theRequest.Value = new ValueQT(myGetVersionFrame.CompileVersion, EnumQuality.GOOD, DateTime.UtcNow);
                } else {
                    OpcForm.OPCLog.Error("IsaComCipCmgThread: IP:" + this.hostName + ", Resource Get Info ERROR: " + myGetVersionFrame.RetCheck);
                    theRequest.Value = new ValueQT(0, EnumQuality.BAD, DateTime.UtcNow);
                }
                opcRequestVarList.CommandStatus = ThreadCommandStatus.IDLE; 
                theRequest.Result = EnumResultCode.S_OK;
                theRequest.Complete();
                opcRequestVarList.RemoveAt(0); 
            }
            else if (theRequest.IsaTransactionType == EtcpRequestCode.IsaGetStoredDate) {
                ushort resourceToGetInfo = theRequest.AddressSpaceElement.IsaTargetResNb;
                CipResourceGetInfo myGetDateFrame = new CipResourceGetInfo();
                if (myGetDateFrame.SendResourceGetInfo(myNetStream, netRd, resourceToGetInfo, notificationID) == true)
                {
                    long tempLong;
                    tempLong = myGetDateFrame.CompileDate;
                    // Target uses time_t, # of seconds since January 1, 1970
                    // Need to convert to ticks
                    tempLong *= 10000000L;
                    // Example: a compile date of 86400 seconds becomes 864,000,000,000 ticks,
                    // which added to TIME_T_REF gives a date one day after that reference.
                    tempLong += TIME_T_REF.Ticks;

                    DateTime newDate = new DateTime(tempLong);
                    theRequest.Value = new ValueQT(newDate, EnumQuality.GOOD, DateTime.UtcNow);
                } else {
                    OpcForm.OPCLog.Error("IsaComCipCmgThread: IP:" + this.hostName +
                        ", Resource Get Info ERROR: " + myGetDateFrame.RetCheck);
                    theRequest.Value = new ValueQT(0, EnumQuality.BAD, DateTime.UtcNow);
                }
                opcRequestVarList.CommandStatus = ThreadCommandStatus.IDLE;
                theRequest.Result = EnumResultCode.S_OK;
                theRequest.Complete();
                opcRequestVarList.RemoveAt(0);
            }

            else {
                // Unknown request types are logged with their item ID and type, then completed
                // with S_OK so they do not block the queue.
                OpcForm.OPCLog.Error("IsaComCipCmgThread: IP:" + this.hostName + 
                    ", This Request is unknown:" +
                    theRequest.AddressSpaceElement.ItemId + 
                    "  Type=" + theRequest.TransactionType);
                theRequest.Result = EnumResultCode.S_OK;
                theRequest.Complete();
                opcRequestVarList.RemoveAt(0);
            }
            // Every path resets the command status to IDLE, including the branches that already
            // did so.
            opcRequestVarList.CommandStatus = ThreadCommandStatus.IDLE;
        }

        // Download a single user file, or all files of a directory
        bool DownloadUserFiles(IsaRequest theRequest) {
            // Returns true when the path names no existing file or directory, which is skipped
            // with a warning, and for an empty directory. Otherwise it returns false if any file's
            // init or packet frame fails, because fileReadOK is never set back to true once it
            // turns false.
            String totalFile;
            String onlyDir, onlyFile;
            bool fileReadOK, downloadOK;
            CipDownloadFileInit downloadFileInit;
            System.IO.FileInfo toDownload;
            UInt32 position;
            UInt32 remainderCount;
            UInt32 currentSent;             // Holds the number of bytes to be sent
            byte[] fileContents;            // Holds file contents
            System.IO.BinaryReader theFile; // Used to read file on disk
            ArrayList tempContents;         // use to copy partially in the Packet byte[]
            CipDownloadFilePacket downloadFilePacket;
            byte[] dataToDownload;          // temporary buffer to hold a packet gram of data

            // downloadOK if all files OK
            downloadOK = false;
            // fileReadOK if all OK
            fileReadOK = true;
            totalFile = (String)theRequest.Value.Data;

            // NUL characters are stripped, so a path padded with them still matches on disk.
            if (totalFile.Contains("\0")) {
                totalFile = totalFile.Replace("\0", "");
            }
            if (Directory.Exists(totalFile)) {
                onlyDir = totalFile;
                onlyFile = "";
            } else {
                onlyDir = "";
                if (File.Exists(totalFile)) {
                    onlyFile = totalFile;
                } else {
                    OpcForm.OPCLog.Warn("IsaComCipCmgThread: IP:" + this.hostName + ", DOWNLOAD USER FILE , file or directory not found:" + totalFile);
                    // Skip it
                    return (true);
                }
            }

            string[] filePaths;
            if (onlyDir.Length > 0) {
                // Directory.GetFiles without a pattern lists only the files directly in the
                // directory, not those in subdirectories.
                filePaths = Directory.GetFiles(totalFile);
                // Check for problems eg. no directory, no files in dir
                if (filePaths.Length == 0) {
                    OpcForm.OPCLog.Warn("IsaComCipCmgThread: IP:" + 
                        this.hostName + ", DOWNLOAD USER FILE,  no file found in directory:" +
                        onlyDir);
                    downloadOK = true;
                }
            } else {
                filePaths = new String[1];
                filePaths[0] = onlyFile;
            }
            // Now send to MMI
            string longFileName;
            foreach (string theFileName in filePaths) {
                // Keeps only the file name: the text before the last backslash is removed, then
                // the backslash itself. Example: C:\data\a.txt becomes \a.txt and then a.txt.
                longFileName = theFileName.Remove(0, theFileName.LastIndexOf("\\"));
                if (longFileName.Contains("\\")) {
                    longFileName = longFileName.Remove(0, 1);
                }
                //-----   DOWNLOAD FILE INIT  -------
                downloadFileInit = new CipDownloadFileInit(longFileName);
                // After one failure, later files still get an init frame, but their data is not
                // sent because fileReadOK stays false.
                if (downloadFileInit.SendDownloadFileInit(myNetStream, netRd, notificationID) == false) {
                    fileReadOK = false;
                    downloadOK = false;
                }

                if (fileReadOK) {
                    //--- Read file into buffer, get its size
                    toDownload = new System.IO.FileInfo(theFileName);
                    position = 0;
                    // The whole file is read into memory at once, and its length is cast to 32
                    // bits for the packet positions.
                    remainderCount = (UInt32)toDownload.Length;
                    currentSent = 0;
                    fileContents = new byte[toDownload.Length];
                    theFile = new System.IO.BinaryReader(toDownload.OpenRead());
                    theFile.Read(fileContents, 0, (int)(toDownload.Length));

                    //--- Build array list to copy from
                    tempContents = new ArrayList(fileContents);

                    //------ SEND MULTIPLE PACKETS
                    downloadFilePacket = new CipDownloadFilePacket(longFileName, (UInt32)toDownload.Length);
                    // Progress fields are reset per file, so another thread can poll them through
                    // the public properties.
                    this.currentDownloadedProjectFileName = longFileName;
                    this.currentDownloadedProjectFilePercent = 0;
                    // Send until finished or if an error occurs (fileReadOK==false)
                    while ((remainderCount > 0) && fileReadOK) {
                        currentSent = remainderCount;
                        // Packets are at most clientToServerMaxSize bytes. Example: a 10000-byte
                        // file with a limit of 4046 goes as 4046, 4046 and 1908 bytes at positions
                        // 0, 4046 and 8092, with progress of about 40.5, 80.9 and 100 percent. A
                        // zero-length file sends no packet and counts as a success.
                        if (remainderCount > this.clientToServerMaxSize) {
                            currentSent = this.clientToServerMaxSize;
                        }
                        dataToDownload = new byte[currentSent];
                        //--- Prepare Data packet
                        tempContents.CopyTo((int)position, dataToDownload, 0, (int)currentSent);
                        if (downloadFilePacket.SendDownloadFilePacket(myNetStream, netRd,
                            position, dataToDownload, notificationID) == false)
                        {
                            // Zeroing the remainder together with setting fileReadOK to false ends
                            // the loop after the first failed packet.
                            remainderCount = 0;     // Exit loop
                            fileReadOK = false;
                            OpcForm.OPCLog.Error("IsaComCipCmgThread: IP:" + this.hostName + ", DOWNLOAD USER FILE PACKET ERROR: " +
                                downloadFilePacket.RetCheck);
                        }
                        else
                        {
                            remainderCount -= currentSent;
                            position += currentSent;
                            this.currentDownloadedProjectFilePercent = (float)position / toDownload.Length * 100;
                        }
                    }
                    // Set from fileReadOK after each file, so once any file fails the method keeps
                    // returning false.
                    downloadOK = fileReadOK;
                    theFile.Close();


                    if (downloadOK) {
                        OpcForm.OPCLog.Info("IsaComCipCmgThread: IP:" + this.hostName + ", Download User File successfully, File=" +
                            longFileName);
                    }
                }
            }
            return (downloadOK);
        }

        /// <summary>
        /// Returns false without contacting the target when no descriptor object exists or its file
        /// did not load. Otherwise it repeats the get-event-list frame while the answer reports
        /// events remaining. Any failed frame stops the loop with false, and reaching zero
        /// remaining events returns true.
        /// </summary>
        private bool GetAndFormatSystemEvents(IsaRequest theRequest) {
            if (myEventDescriptor != null) {
                if (!myEventDescriptor.FileOK) {
                    OpcForm.OPCLog.Error("IsaComCipCmgThread: GET EVENT LIST ERROR: No event descriptor file loaded");
                    return (false);
                }
            } else {
                return (false);
            }

            CipGetEventList myEventListFrame = new CipGetEventList();
            do {
                if (myEventListFrame.SendGetEventList(myNetStream, netRd, notificationID) == false)
                {
                    OpcForm.OPCLog.Error("IsaComCipCmgThread: IP:" + this.hostName + ", GET EVENT LIST ERROR: " + myEventListFrame.RetCheck);
                    return (false);
                }
            } while (myEventListFrame.EventCountRemaining > 0);
            return (true);
        }

        #endregion
    }
}

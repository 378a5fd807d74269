/*
 * Runs a worker thread that holds one connection to a module, keeps it authenticated and serves a
 * queue of special requests: routing table download, password change and password check. Each pass
 * of Run connects, starts a dialog and takes requests from the head of the shared list. After
 * about a minute without requests it sends a password check. On errors it answers the current
 * request as bad, may swap between the primary and secondary IP, and closes the stream, socket and
 * reader before retrying. Connection settings, redundancy flags and download progress live on the
 * CMG thread passed to the constructor.
 */
using System;
using System.Collections;
using System.Net.Sockets;
using System.IO;
using System.Threading;
using Softing.OPCToolbox;

namespace ZalveLia.OPC.DA
{
    /// <summary>
    /// Summary description for IsaComCipIxdThread.
    /// </summary>
    class IsaComCipIxdThread : IsaComThread
    {
        #region FIELDS
        //Task connect params:
        private TcpClient ixlClient;
        /// <summary>
        /// Recreated by ConnectToCommunicationChannel on every connect attempt.
        /// ConnectToLogicalModule reads its DialogVersion for the start-dialog request.
        /// </summary>
        private CipConnectAnswerFrame myRxConnect;
        /// <summary>
        /// Set to 4094 in the constructor. It is used as the resource for the start dialog and in
        /// log messages.
        /// </summary>
        private ushort resourceNumber;

        //These are the private TCPCliient declarations
        private NetworkStream myNetStream;

        /// <summary>
        /// Reader passed, together with myNetStream, to every request object this thread sends. It
        /// is closed and set to null in Run's finally at the end of every pass.
        /// </summary>
        private BinaryReader netRd;     //network reader

        /// <summary>
        /// Both reply objects are replaced with fresh instances at the start of each outer pass of
        /// Run.
        /// </summary>
        private CipCommonHeader myRxHeader;
        private CipGenericAnswerBody myRxGeneric;

        //My CMG thread reference
        private IsaComCipCmgThread myCmgThread;
        #endregion

        /// <summary>
        /// Copies the module name, both IP addresses, the port and the password from the CMG thread
        /// and keeps a reference to it. Run later reads its max size, redundancy flags and
        /// active-IP choice from it, and DownloadNetworkTable reports file name and progress
        /// through it.
        /// </summary>
        public IsaComCipIxdThread(IsaComList inputListOfRequest, IsaComCipCmgThread theConfigCmgThread)
        {
            // The resource number and the notification id share the value 4094. notificationID is
            // passed with every request this thread sends.
            this.resourceNumber = 4094;
            this.notificationID = 4094;

            string[] theIPadresses;
            string theModuleName;
            string thePassword;

            theModuleName = theConfigCmgThread.ModuleName;
            theIPadresses = new string[2] { theConfigCmgThread.PrimaryIP, theConfigCmgThread.SecondaryIP };

            this.TcpPortNumber = theConfigCmgThread.TcpPortNumber;
            thePassword = theConfigCmgThread.Password;

            //initialize object fields
            InitValue(theModuleName, theIPadresses, inputListOfRequest, thePassword);

            // This is only a starting value. Each connection pass in Run takes over the CMG
            // thread's size whenever that size is above 0.
            this.clientToServerMaxSize = DEFAULT_CLIENT_TO_SERVER_SIZE;
            this.myCmgThread = theConfigCmgThread;
        }

        #region PROPERTIES

        #endregion

        #region PRIVATE METHODS
        /// <summary>
        /// Holds MutexThreadEnd for the thread's whole life. The outer loop makes one connection
        /// attempt per pass. The inner do-while serves requests until a stop, a pending IP switch,
        /// or a down target with an empty queue. Exceptions drop out to the catch blocks, and
        /// finally closes every handle, so each pass starts from a fresh connection.
        /// </summary>
        protected override void Run()
        {
            OpcForm.OPCLog.Info("IsaComCipIxdThread: STARTED, " +
                                          ", IP:" + hostName);
            // The mutex is released only after the outer loop has ended and cleanup is done. Code
            // that waits on MutexThreadEnd therefore blocks until this thread has stopped.
            this.opcRequestVarList.MutexThreadEnd.WaitOne();

            IsaRequest rq = null;
            int handledRequestCount = 0;
            DateTime passwordCheckStart;
            TimeSpan durationPasswordCheck;
            // Set when the connection should move to the other address. It is acted on and cleared
            // in finally.
            bool switchIPaddress = false;

            while (!this.opcRequestVarList.StopThread)
            {   
                try
                {
                    //Read target
                    //This thread is for reading as well as writing

                    //init
                    myRxHeader = new CipCommonHeader(this.notificationID);
                    myRxGeneric = new CipGenericAnswerBody();

                    // ConnectToLogicalModule runs only when the channel reports connected. If
                    // either step fails, targetRunning is false and the inner loop does nothing
                    // but fail the pending requests.
                    targetRunning = ConnectToCommunicationChannel();
                    if (targetRunning)
                    {
                        targetRunning = ConnectToLogicalModule();
                    }

                    // The CMG thread's size takes over whenever it is positive. Otherwise the
                    // value left by the previous pass, or the default, stays in use.
                    if (myCmgThread.ClientToServerMaxSize > 0)
                    {
                        this.clientToServerMaxSize = myCmgThread.ClientToServerMaxSize;
                    }

                    // Marks the start of the idle window for the periodic password check. It is
                    // reset after every handled request and after every periodic check.
                    passwordCheckStart = DateTime.UtcNow;
                    // Keeps looping while no stop is requested, no IP switch is pending, and
                    // either the target runs or requests remain. A lost target therefore still
                    // drains every queued request with a bad answer before the next reconnect.
                    do
                    {
                        rq = null;
                        // Only the head of the list is handled per pass, and each branch completes
                        // it before RemoveAt. Requests therefore finish in the order they were
                        // queued, one at a time.
                        if (this.opcRequestVarList.Count > 0)
                        {
                            handledRequestCount++;
                            //get out the first request in the list
                            rq = this.opcRequestVarList[0];
                            // Without a connection, each request is answered at once with quality
                            // BAD | BAD_OUT_OF_SERVICE and completed with the 0x80040005 result
                            // code instead of being left waiting.
                            if (!targetRunning)
                            {
                                //we have nothing to do with the request
                                ReadWriteRequest tmpAnswer;
                                //do we have to build a bit field????
                                if (rq.AddressSpaceElement.isBitField)
                                {
                                    tmpAnswer = new ReadWriteRequest((byte)rq.AddressSpaceElement.ElementOriginalType);
                                }
                                else
                                {
                                    tmpAnswer = new ReadWriteRequest((byte)rq.AddressSpaceElement.IsaVarIXLSimpleType);
                                }
                                tmpAnswer.Quality = EnumQuality.BAD | EnumQuality.BAD_OUT_OF_SERVICE;
                                GiveAnAnswerToOpcServer(rq, tmpAnswer);
                                rq.Result = (unchecked((EnumResultCode)0x80040005));
                                rq.Complete();
                                this.opcRequestVarList.RemoveAt(0);
                            }
                            else if (rq.IsaTransactionType == EtcpRequestCode.IsaDownloadNetworkConf)
                            {
                                // On success the value is replaced with null data and GOOD
                                // quality. On failure the original data is kept with BAD quality
                                // and the 0xC0040004 result code. The request is completed and
                                // removed either way.
                                if (DownloadNetworkTable(rq))
                                {
                                    rq.Value = new ValueQT(null, EnumQuality.GOOD,
                                                                    System.DateTime.UtcNow);
                                    OpcForm.OPCLog.Info("IsaComCipIxdThread: DownloadNetRouting table successfully, hostName:" + hostName);
                                    rq.Result = EnumResultCode.S_OK;
                                }
                                else
                                {
                                    rq.Value = new ValueQT(rq.Value.Data, EnumQuality.BAD | 0,
                                                                    System.DateTime.UtcNow);
                                    rq.Result = (unchecked((EnumResultCode)0xC0040004));
                                }

                                //Complete the transaction
                                this.opcRequestVarList.CommandStatus = ThreadCommandStatus.IDLE;
                                rq.Complete();
                                this.opcRequestVarList.RemoveAt(0);

                            }
                            else if (rq.IsaTransactionType == EtcpRequestCode.IsaChangePassword)
                            {
                                //format of value is OldPassword=xxxx,SetPassword=yyy
                                string valueString = (string)rq.Value.Data;

                                //check if we have a "=" and a ","
                                if (valueString.Contains("=") && valueString.Contains(","))
                                {
                                    // Substring throws when ',' comes before the first '=', for
                                    // example in "a,b=c", where the length works out to 1 - 4 =
                                    // -3. That lands in this catch: the request fails with
                                    // 0x80040005 and a minidump is written. Requests lacking '='
                                    // or ',' skip the exchange entirely but are still completed
                                    // and removed below.
                                    try
                                    {
                                        // Worked example: with "OldPassword=abc,SetPassword=xyz"
                                        // the first '=' is at index 11 and ',' at 15, so
                                        // Substring(12, 3) yields "abc".
                                        string theOldPassword = valueString.Substring(valueString.IndexOf("=") + 1,
                                                                                      valueString.IndexOf(",") - (valueString.IndexOf("=") + 1));
                                        //strip any NULL char
                                        theOldPassword = theOldPassword.Replace("\0", "");

                                        //next line
                                        valueString = valueString.Substring(valueString.IndexOf("=") + 1);
                                        // After the cut the string is "abc,SetPassword=xyz", and
                                        // the text after its first '=' becomes the new password,
                                        // "xyz". Without a further '=' no change is sent and
                                        // Result keeps whatever it held.
                                        if (valueString.Contains("="))
                                        {
                                            string theNewPassword = valueString.Substring(valueString.IndexOf("=") + 1);
                                            //strip any NULL char
                                            theNewPassword = theNewPassword.Replace("\0", "");

                                            //change password
                                            CipPasswordChange etcpPasswordChange = new CipPasswordChange();

                                            // Sent on this thread's open stream. A false return
                                            // logs RetCheck and fails the request with 0x80040005.
                                            if (etcpPasswordChange.SendPasswordChange(myNetStream,
                                                                                      netRd,
                                                                                      theNewPassword,
                                                                                      theOldPassword,
                                                                                      notificationID))
                                            {
                                                OpcForm.OPCLog.Info("IsaComCipIxdThread: IP:" + hostName + ", CHANGE PASSWORD OK");
                                                rq.Result = EnumResultCode.S_OK;
                                            }
                                            else
                                            {
                                                OpcForm.OPCLog.Error("IsaComCipIxdThread: IP:" + hostName + ", CHANGE PASSWORD ERROR: " +
                                                                   etcpPasswordChange.RetCheck);
                                                rq.Result = (unchecked((EnumResultCode)0x80040005));
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        OpcForm.OPCLog.Error("IsaComCipIxdThread: IP:" + hostName + ", Could not set a breakpoint", ex);
                                        rq.Result = (unchecked((EnumResultCode)0x80040005));
                                        OpcCrashDump.CreateMiniDump(ToString() + "1");
                                    }
                                }
                                //Complete the transaction
                                this.opcRequestVarList.CommandStatus = ThreadCommandStatus.IDLE;
                                rq.Complete();
                                this.opcRequestVarList.RemoveAt(0);
                            }
                            else if (rq.IsaTransactionType == EtcpRequestCode.IsaCheckPassword)
                            {
                                //initiate communication with target
                                CipPasswordCheck etcpPasswordChk = new CipPasswordCheck();
                                // The request value is cast directly to string and sent as the
                                // typed password. The result is S_OK or 0x80040005, depending on
                                // what SendPasswordCheck returns.
                                string theTypedPassword = (string)rq.Value.Data;

                                if (etcpPasswordChk.SendPasswordCheck(myNetStream, netRd, theTypedPassword, notificationID))
                                {
                                    OpcForm.OPCLog.Info("IsaComCipIxdThread: IP:" + hostName + ", CHECK PASSWORD OK");
                                    rq.Result = EnumResultCode.S_OK;
                                }
                                else
                                {
                                    OpcForm.OPCLog.Error("IsaComCipIxdThread: IP:" + hostName + ", CHECK PASSWORD ERROR: " +
                                                       etcpPasswordChk.RetCheck);
                                    rq.Result = (unchecked((EnumResultCode)0x80040005));
                                }
                                //Complete the transaction
                                this.opcRequestVarList.CommandStatus = ThreadCommandStatus.IDLE;
                                rq.Complete();
                                this.opcRequestVarList.RemoveAt(0);
                            }
                            else
                            {
                                // Unknown transaction types are logged but still completed with
                                // S_OK and removed, so they cannot hold the head of the queue.
                                OpcForm.OPCLog.Error("IsaComCipIxdThread: This Request is unknown:" +
                                                                   rq.AddressSpaceElement.ItemId + "  Type=" + rq.TransactionType);
                                rq.Result = EnumResultCode.S_OK;
                                rq.Complete();
                                this.opcRequestVarList.RemoveAt(0);
                            }
                            // Handling any request counts as activity. The periodic check below
                            // therefore fires only after 59 seconds in which no request was
                            // handled.
                            passwordCheckStart = DateTime.UtcNow;
                        }
                        else
                        {
                            //wait a little bit!
                            this.opcRequestVarList.BlockThreadEvent.WaitOne(100, this.opcRequestVarList.StopThread);
                        }

                        //test password still OK
                        durationPasswordCheck = DateTime.UtcNow - passwordCheckStart;
                        // Keep-alive: after at least 59 idle seconds the configured password is
                        // checked again. Only a timeout status is acted on. It is turned into a
                        // SocketException so that the socket handler and finally tear the
                        // connection down.
                        if (durationPasswordCheck.TotalSeconds >= 59)
                        {
                            CipPasswordCheck etcpPasswordChk = new CipPasswordCheck();
                            etcpPasswordChk.SendPasswordCheck(myNetStream, netRd, password, notificationID);
                            if (etcpPasswordChk.EtcpStatus == EtcpError.Etcp_Err_TimeOut)
                            {
                                OpcForm.OPCLog.Error("Failure to Get Response for Password Check, timeout, throwing exception for cleanup ");
                                throw new SocketException();
                            }
                            passwordCheckStart = DateTime.UtcNow;
                        }
                        //look is user change IP address in Config
                        if (myCmgThread.CmgUsingSecondaryIP != this.usingSecondaryIP)
                        {
                            // A difference between the CMG thread's active-IP flag and this
                            // thread's flag ends the inner loop. finally then flips this thread to
                            // the other address.
                            switchIPaddress = true;
                        }
                    } while (!this.opcRequestVarList.StopThread &&
                             !switchIPaddress &&
                              (this.targetRunning || this.opcRequestVarList.Count != 0));

                    OpcForm.OPCLog.Info("IsaComCipIxdThread: STOPPING,  server IP:" + hostName);
                    // The stop-dialog request is sent only when the inner loop exits with the
                    // target still marked as running.
                    if (this.targetRunning)
                    {
                        SendCipStopDialogRequest(myNetStream, netRd);
                    }
                }
                catch (ThreadAbortException e)
                {
                    // Setting StopThread ends the outer loop once finally has run, so the mutex is
                    // released and the thread exits.
                    this.opcRequestVarList.StopThread = true;
                    int toto = e.GetHashCode();
                    OpcForm.OPCLog.Info("IsaComCipIxdThread: IP:" + hostName + ", Aborted Thread Occured");
                }
                catch (SocketException ex)
                {
                    OpcForm.OPCLog.Error("IsaComCipIxdThread: SocketException :" + ex.ToString());
                    // rq holds the request taken in the current inner pass, or null when that pass
                    // found the queue empty. That request gets a BAD | BAD_COMM_FAILURE answer. If
                    // the exception came before its RemoveAt, it stays at the head of the list for
                    // the next pass.
                    if (rq != null)
                    {
                        ReadWriteRequest tmpAnswer;
                        //do we have to build a bit field????
                        if (rq.AddressSpaceElement.isBitField)
                        {
                            tmpAnswer = new ReadWriteRequest((byte)rq.AddressSpaceElement.ElementOriginalType);
                        }
                        else
                        {
                            tmpAnswer = new ReadWriteRequest((byte)rq.AddressSpaceElement.IsaVarIXLSimpleType);
                        }
                        tmpAnswer.Quality = EnumQuality.BAD | EnumQuality.BAD_COMM_FAILURE;
                        GiveAnAnswerToOpcServer(rq, tmpAnswer);
                    }
                    // A switch is requested only when the CMG thread is not set to connect to the
                    // secondary address, redundancy is enabled, and isSecondaryIP is set.
                    targetRunning = false;
                    //test if there is a redondancy
                    if (!myCmgThread.ConnectToSecondaryIP &&
                        myCmgThread.RedondancyEnabled &&
                        this.isSecondaryIP)
                        switchIPaddress = true;
                }
                
                catch(IOException e)
                {
                    // Handled like a socket error: the current request gets a bad answer and a
                    // switch may be requested. No minidump is written in this case.
                    int toto = e.GetHashCode();
                    OpcForm.OPCLog.Info("IsaComCipIxdThread: Catching IOException");
                    if (rq != null)
                    {
                        ReadWriteRequest tmpAnswer;
                        //do we have to build a bit field????
                        if (rq.AddressSpaceElement.isBitField)
                        {
                            tmpAnswer = new ReadWriteRequest((byte)rq.AddressSpaceElement.ElementOriginalType);
                        }
                        else
                        {
                            tmpAnswer = new ReadWriteRequest((byte)rq.AddressSpaceElement.IsaVarIXLSimpleType);
                        }
                        tmpAnswer.Quality = EnumQuality.BAD | EnumQuality.BAD_COMM_FAILURE;
                        GiveAnAnswerToOpcServer(rq, tmpAnswer);
                    }
                    targetRunning = false;
                    //test if there is a redondancy
                    if (!myCmgThread.ConnectToSecondaryIP &&
                        myCmgThread.RedondancyEnabled &&
                        this.isSecondaryIP)
                        switchIPaddress = true;
                }
                catch (Exception e)
                {
                    OpcForm.OPCLog.Error("IsaComCipIxdThread: Generic Exception :" + e.ToString());
                    if (rq != null)
                    {
                        ReadWriteRequest tmpAnswer;
                        //do we have to build a bit field????
                        if (rq.AddressSpaceElement.isBitField)
                        {
                            tmpAnswer = new ReadWriteRequest((byte)rq.AddressSpaceElement.ElementOriginalType);
                        }
                        else
                        {
                            tmpAnswer = new ReadWriteRequest((byte)rq.AddressSpaceElement.IsaVarIXLSimpleType);
                        }
                        tmpAnswer.Quality = EnumQuality.BAD | EnumQuality.BAD_COMM_FAILURE;
                        GiveAnAnswerToOpcServer(rq, tmpAnswer);
                    }
                    targetRunning = false;
                    //test if there is a redondancy
                    if (!myCmgThread.ConnectToSecondaryIP && 
                        myCmgThread.RedondancyEnabled &&
                        this.isSecondaryIP)
                        switchIPaddress = true;

                    // Only exceptions outside the socket and IO cases produce a minidump.
                    OpcCrashDump.CreateMiniDump(ToString() + "2");
                }
                finally
                {
                    // The connection-loss log, the IP toggle and the one-second pause apply only
                    // while the thread keeps running. The closing steps after this block run on
                    // every pass.
                    if (!this.opcRequestVarList.StopThread)
                    {
                        if (!this.TargetRunning)
                        {
                            OpcForm.OPCLog.Error("IsaComCipIxdThread: IP:" + hostName + ", Connection lost");
                        }

                        if (switchIPaddress)
                        {
                            OpcForm.OPCLog.Warn("IsaComCipIxdThread: IP:" + hostName + ", Will change IP address");
                            // Toggles hostName between the two configured addresses, so the next
                            // pass connects to the other one.
                            if (this.usingSecondaryIP)
                            {
                                this.hostName = this.primaryIP;
                                this.usingSecondaryIP = false;
                            }
                            else
                            {
                                this.hostName = this.secondaryIP;
                                this.usingSecondaryIP = true;
                            }
                        }
                        //give other threads a change to connect
                        Thread.Sleep(1000);
                    }
                    // Cleared on every pass so the next connection starts idle, not running and
                    // with no pending switch.
                    this.opcRequestVarList.CommandStatus = ThreadCommandStatus.IDLE;
                    //make sure we do not leak in file descriptors
                    targetRunning = false;
                    switchIPaddress = false;
                    //close TCP connection
                    if (myNetStream != null)
                    {
                        // Each handle is closed and then set to null, so the next pass never
                        // reuses a closed stream, client or reader.
                        myNetStream.Close();
                        myNetStream = null;
                    }
                    //close TCP socket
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
            }//STOP THREAD+END
            this.opcRequestVarList.MutexThreadEnd.ReleaseMutex();
            OpcForm.OPCLog.Debug("IsaComCipIxdThread: STOPPED,  server IP:" + hostName);
        }

        #region miscellaneous
        /// <summary>
        /// Creates a fresh reply frame and returns what IDeviceConnect.IsConnected reports. Any
        /// exception is logged and turned into false, which Run treats as a target that is not
        /// running.
        /// </summary>
        public override bool ConnectToCommunicationChannel()
        {
                        //TCP intialisation
            try
            {
                myRxConnect = new CipConnectAnswerFrame();

                return (IDeviceConnect.IsConnected());
            }
            catch (SocketException ex)
            {
                OpcForm.OPCLog.Info("IsaComCipIxdThread: SocketException :" + ex.ToString());
                string toto = ex.Message;
                return (false);
            }
            catch (Exception ex)
            {
                OpcForm.OPCLog.Info("IsaComCipIxdThread: Exception :" + ex.ToString());
                string toto = ex.Message;
                return (false);
            }
        }

        /// <summary>
        /// Starts the dialog for resourceNumber using the dialog version from myRxConnect, then
        /// checks the password only when one is configured. Either failure returns false. On
        /// success the client-to-server max size is cut by 50 when it exceeds 50: 1000 becomes 950,
        /// while 50 stays 50.
        /// </summary>
        public override bool ConnectToLogicalModule()
        {
            if (SendCipStartDialogRequest(myNetStream, netRd, this.resourceNumber, myRxConnect.DialogVersion))
            {
                OpcForm.OPCLog.Info("IsaComCipIxdThread: START DIALOG DONE,  resNumber:" + this.resourceNumber + " server IP:" + hostName);
            }
            else
            {
                OpcForm.OPCLog.Error("IsaComCipIxdThread: IP:" + hostName + ", START DIALOG ERROR: " + retCheck);
                return (false);
            }
            if (password.Length != 0)
            {
                CipPasswordCheck etcpPasswordChk = new CipPasswordCheck();

                if (etcpPasswordChk.SendPasswordCheck(myNetStream, netRd, password, notificationID))
                {
                    OpcForm.OPCLog.Info("IsaComCipIxdThread: IP:" + hostName + " Target is password protected, password set OK");
                }
                else
                {
                    OpcForm.OPCLog.Error("IsaComCipIxdThread: IP:" + hostName + " Password set on target FAILURE");
                    return (false);
                }
            }
            else
            {
                OpcForm.OPCLog.Info("IsaComCipIxdThread: IP:" + hostName + " Target is NOT Password protected");
            }

            //adjust max size
            if (this.clientToServerMaxSize > 50)
            {
                this.clientToServerMaxSize -= 50;
            }

            return (true);
        }

        /// <summary>
        /// Downloads the routing table file in steps that must stay in order: abort any earlier
        /// download, prepare with the file length, send the file in chunks with their offsets, then
        /// link. It returns true only when the link step succeeds, and a failed step skips every
        /// later one.
        /// </summary>
        private bool DownloadNetworkTable(IsaRequest theRequest)
        {
            //check if we have the redrstd2005 installed
            //if not, we DO NOT download the network routing
            if (!OpcForm.opcRedistributableInstalled)
            {
                OpcForm.OPCLog.Error("IsaComCipIxdThread: IP:" + hostName + " Res:" + resourceNumber +
                                   ", Cannot Download NetRouting, OPC Foundation redistributable not installed");
                return (false);
            }

            //check target mode
            if (myCmgThread.TargetMode != 1)
            {
                OpcForm.OPCLog.Error("IsaComCipIxdThread: IP:" + hostName + " Res:" + resourceNumber +
                                   ", Cannot Download NetRouting, Target is not in TIC code mode");
                return (false);
            }

            //Exit any old previous download
            CipDownloadAbort downloadExit = new CipDownloadAbort();
            // The abort is sent unconditionally and its result is not checked before the prepare
            // step.
            downloadExit.SendDownloadAbort(this.myNetStream, netRd, this.notificationID);
            OpcForm.OPCLog.Info("IsaComCipIxdThread: DownloadNetRouting ABORT sent, hostName:" + hostName);


            //compute the file path of the NetRouting table file
            string fileProjName = (string)theRequest.Value.Data;
            // NUL characters are removed from the folder name before the path is built.
            if (fileProjName.Contains("\0"))
            {
                fileProjName = fileProjName.Replace("\0", "");
            }
            //now add the name of the file
            fileProjName += @"\";
            string fileName = this.moduleName;
            fileName += "_" + "NetworkConf.xtc";
            // Path example: folder "Proj" and module "M1" give Proj\M1_NetworkConf.xtc.
            fileProjName += fileName;
            //open the file and get its length
            FileInfo fileSize = new FileInfo(fileProjName);

            // Becomes true only when the file exists and the prepare request succeeds. The packet
            // loop runs only in that case.
            bool atLeastOnePacketOK = false;

            //proceed with the prepare section
            CipDownloadPrepare downloadPrepare = new CipDownloadPrepare();
            if (fileSize.Exists)
            {
                if (!downloadPrepare.SendDownloadPrepare(this.myNetStream, netRd, (uint)fileSize.Length, notificationID))
                {
                    OpcForm.OPCLog.Error("IsaComCipIxdThread: DownloadNetRouting : DOWNLOAD PREPARE ERROR: " + downloadPrepare.RetCheck);
                }
                else
                {
                    //prepare has been successful
                    atLeastOnePacketOK = true;
                    OpcForm.OPCLog.Info("IsaComCipIxdThread: DownloadNetRouting PREPARE sent, hostName:" + hostName);
                }
            }
            else
            {
                OpcForm.OPCLog.Error("IsaComCipIxdThread: DOWNLOAD ROUTING TABLE ERROR, net file not found:" + fileProjName);
            }

            //send the packets
            bool downloadGlobalOK = false;
            if (atLeastOnePacketOK)
            {
                //temporary variables
                bool error = false;
                uint packetStartOffset = 0;
                uint packetRemaining = (uint)fileSize.Length; //number of bytes to download
                uint packetSize = 0;
                // Maximum packet size taken from the prepare reply. Each chunk is bounded by both
                // this value and clientToServerMaxSize.
                uint targetPacketSize = downloadPrepare.MaxPacketSize;
                byte[] fullData = new byte[fileSize.Length];

                //open file
                BinaryReader fileRd = new System.IO.BinaryReader(fileSize.OpenRead());
                //read the full file in memory
                fileRd.Read(fullData, 0, (int)fileSize.Length);

                // The whole file is held in memory, and this ArrayList copy lets CopyTo slice it
                // by offset for each chunk.
                ArrayList alldata = new ArrayList(fullData);

                //send all the packets
                CipDownloadConfigPacket downloadPacket = new CipDownloadConfigPacket();
                myCmgThread.CurrentDownloadedProjectFileName = fileName;
                myCmgThread.CurrentDownloadedProjectFilePercent = 0;
                // Chunk example: a 2500-byte file with clientToServerMaxSize 950 and a target size
                // of 1024 goes out as 950, 950, then 600 bytes at offsets 0, 950 and 1900.
                while (packetRemaining > 0)
                {
                    //calculate number of bytes to send
                    if ((packetRemaining > this.clientToServerMaxSize) ||
                        (packetRemaining > targetPacketSize))
                        packetSize = Math.Min(this.clientToServerMaxSize, targetPacketSize);
                    else
                        packetSize = packetRemaining;

                    //now make the appropriate sub-bytearray
                    byte[] tmpData = new byte[packetSize];
                    alldata.CopyTo((int)packetStartOffset, tmpData, 0, (int)packetSize);

                    if (!downloadPacket.SendDownloadConfigPacket(this.myNetStream, netRd, packetStartOffset, tmpData, notificationID))
                    {
                        // A rejected packet ends the loop by zeroing the remaining count and marks
                        // the download as failed, so the link step is never sent.
                        packetRemaining = 0;
                        error = true;
                        OpcForm.OPCLog.Error("IsaComCipIxdThread: DownloadNetRouting : DOWNLOAD CONFIG PACKET ERROR: " + downloadPacket.RetCheck);
                    }
                    else
                    {
                        packetRemaining -= packetSize;
                        packetStartOffset += packetSize;
                        OpcForm.OPCLog.Info("IsaComCipIxdThread: DownloadNetRouting PACKET sent, hostName:" + hostName);
                        // Progress is offset divided by file length as a float, times 100. In the
                        // example above, 950, 1900 and 2500 bytes of 2500 give 38, 76 and 100.
                        myCmgThread.CurrentDownloadedProjectFilePercent = (packetStartOffset / ((float)fileSize.Length)) * 100;
                    }

                }
                downloadGlobalOK = (!error);
                fileRd.Close();
            }

            //all packets are sent, now send the LINK request
            bool retValue = false;
            if (downloadGlobalOK)
            {
                CipDownloadLink downloadLink = new CipDownloadLink();
                if (!downloadLink.SendDownloadLink(this.myNetStream, netRd, this.notificationID))
                {
                    // A bad target name gets its own message naming the CMG thread's target name.
                    // Any other failure logs RetCheck.
                    if (downloadLink.RetCheck == IsaReturnedCheck.ISA_RC_BADTGTNAME)
                    {
                        OpcForm.OPCLog.Error("IsaComCipIxdThread: DownloadNetRouting : Project target name: "
                                           + myCmgThread.TargetName
                                           + " not the same as the target one");
                    }
                    else
                    {
                        OpcForm.OPCLog.Error("IsaComCipIxdThread: DownloadNetRouting : LINK DOWNLOAD ERROR: " + downloadLink.RetCheck);
                    }
                }
                else
                {
                    retValue = true;
                }
            }

            return (retValue);
        }

        #endregion miscellaneous
        #endregion PRIVATE METHODS
    }
}

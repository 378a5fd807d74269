/*
 * Runs a background communication thread for one module and holds the helpers such a thread needs.
 * InitValue records the server addresses, the module name, the password and the request list, and
 * creates the thread; StartIsaCom then starts it, and it runs the Run loop that a derived class
 * supplies. A dialog with a resource is opened and closed either through the IDeviceConnect driver
 * (the SendCip pair) or directly on a NetworkStream read by a BinaryReader (the plain pair). Each
 * of these first resets errNo, retCheck and etcpStatus and then sets them from the answer; the
 * public properties read those three fields. Other helpers check a download description file
 * against a resource's RDCC and capability bits, read 32-bit words from a binary file, append
 * system events to a daily text file, turn cached read values into OPC answers, and look up cached
 * system variables.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Text;
using System.IO;
using System.Threading;
using System.Net.Sockets;

namespace ZalveLia.OPC.DA
{
    /// <summary>
    /// Abstract base for one module's communication thread. Derived classes implement Run and the
    /// two connect methods, and they use the protected dialog, file and answer helpers below. The
    /// status fields are shared by every dialog call, so the properties reflect only the most
    /// recent request.
    /// </summary>
    internal abstract class IsaComThread
    {
        /// <summary>
        /// Created by InitValue with Run as its entry point, so it is null until InitValue has been
        /// called, and StartIsaCom, KillThread and IsIsaComStarted all dereference it.
        /// </summary>
        protected Thread myComThread;
        /// <summary>
        /// These defaults apply only until InitValue runs. InitValue always replaces primaryIP and
        /// hostName, and it replaces secondaryIP only when a second address is supplied.
        /// </summary>
        protected string primaryIP = "127.0.0.1";
        protected string secondaryIP = "127.0.0.2";
        protected string hostName = "127.0.0.1";
        /// <summary>
        /// Not touched by InitValue. It keeps this default unless the TcpPortNumber setter is used.
        /// </summary>
        protected int tcpPortNumber = 1131;
        protected string moduleName;
        protected string password;
        /// <summary>
        /// The request list handed in by InitValue. StartIsaCom sets its ThreadStarted flag just
        /// before the thread starts.
        /// </summary>
        protected IsaComList opcRequestVarList;
        /// <summary>
        /// Both size limits are set to zero by InitValue. After that, only the
        /// ClientToServerMaxSize setter, or a derived class, changes them.
        /// </summary>
        protected uint serverToClientMaxSize;
        protected uint clientToServerMaxSize;
        /// <summary>
        /// Set to false by InitValue and exposed through TargetRunning. Nothing in the code shown
        /// sets it to true.
        /// </summary>
        protected bool targetRunning;
        /// <summary>
        /// errNo, retCheck and etcpStatus together describe the outcome of the last dialog request.
        /// Each SendCip and Send method resets them to zero, success and OK before it builds its
        /// message.
        /// </summary>
        protected uint errNo = 0;
        protected IsaReturnedCheck retCheck = IsaReturnedCheck.ISA_RC_SUCCESSFUL;
        protected EtcpError etcpStatus = EtcpError.Etcp_Err_OK;
        protected RsiError rsiStatus = 0;
        /// <summary>
        /// Stamped into every request header and every expected answer header, and also passed to
        /// IDeviceConnect.SendIXLMessage by the SendCip methods.
        /// </summary>
        protected UInt16 notificationID;
        /// <summary>
        /// usingSecondaryIP is set to false by InitValue. isSecondaryIP is set to true only when
        /// InitValue is given more than one address; otherwise it keeps its previous value.
        /// </summary>
        protected bool usingSecondaryIP;
        protected bool isSecondaryIP;
        /// <summary>
        /// Set by InitValue to midnight, 1 January 1970, with an unspecified DateTimeKind.
        /// GiveAnAnswerToOpcServer adds a DATE variable's second count to it.
        /// </summary>
        protected DateTime TIME_T_REF;
        /// <summary>
        /// TIME_T_REF plus 2147483647 seconds, the largest count a signed 32-bit seconds value can
        /// hold.
        /// </summary>
        protected DateTime TIME_T_MAX;
        /// <summary>
        /// Command codes for the dialog messages. The question codes go in the request header, and
        /// the answer header's CommandCode is compared with the normal and error answer codes of
        /// the same dialog.
        /// </summary>
        protected const byte INL_ISXL_STARTDIALOG_QUE = 0x7;
        protected const byte NORMAL_STARTDIALOG_ANS = 0x87;
        protected const byte STARTDIALOG_ERROR_ANS = 0xc7;
        protected const byte INL_ISXL_STOPDIALOG_QUE = 0x8;
        protected const byte NORMAL_STOPDIALOG_ANS = 0x88;
        protected const byte STOPDIALOG_ERROR_ANS = 0xc8;
        protected const uint DEFAULT_CLIENT_TO_SERVER_SIZE = 512;
        protected const uint DEFAULT_SERVER_TO_CLIENT_SIZE = 1024;
        protected const int CONNECTION_RECEIVE_TIMEOUT = 4000;
        protected const int CONNECTION_TRANSMIT_TIMEOUT = 10000;
        /// <summary>
        /// RDCC thresholds. CheckDownloadCapability requires a resource's RDCC to be at least
        /// ISA_RDCC_64BITS for LREAL or LINT variables, at least ISA_RDCC_NEW_DATA_TYPES for the
        /// new data types, and at least ISA_RDCC_SFC_CHILD_GSTART for the extended GSTART-GRST.
        /// </summary>
        protected const uint ISA_RDCC_ON_LINE_CHANGE = 5;
        protected const uint ISA_RDCC_NEW_IXL_MESSAGES = 7;
        protected const uint ISA_RDCC_64BITS = 8;
        protected const uint ISA_RDCC_NEW_DATA_TYPES = 10; // v5.3 -> OPC UA Data Access
        protected const uint ISA_RDCC_SFC_CHILD_GSTART = 11; // v5.4 -> Extended GSTART-GRST (AdHoc)

        /// <summary>
        /// Equal to TimeSpan.TicksPerMillisecond, that is 10000 ticks of 100 ns each.
        /// </summary>
        protected const long TICKS_PER_MILLI_SECOND = TimeSpan.TicksPerMillisecond;
        protected const byte EtcpAnswerCode = EtcpMessageProc.EtcpAnswerCode;

        /// <summary>
        /// The read cache of a read manager, where the answers of the system variables it reads are kept.
        /// </summary>
        protected ReadRequestCache systemVariableCache;

        /// <summary>
        /// The custom CIP driver of the thread.
        /// </summary>
        protected IDeviceConnect IDeviceConnect = new IDeviceConnect();

        /// <summary>
        /// Gives the last value read of the system variable at VA, converted to the caller's type; false while no good
        /// value has been read.
        /// </summary>
        protected bool AskSystemVariableValue<T>(uint va, ref T value, ref Softing.OPCToolbox.EnumQuality quality)
        {
            // A null cache is passed through as a null answer, so the method returns false and
            // leaves both value and quality unchanged.
            return TakeSystemVariable(systemVariableCache == null ? null : systemVariableCache[va], ref value, ref quality);
        }

        /// <summary>
        /// The same for a dual-key cache (resource, VA).
        /// </summary>
        protected bool AskSystemVariableValue<T>(ushort resNumber, uint va, ref T value, ref Softing.OPCToolbox.EnumQuality quality)
        {
            // Builds the key as resource number, a comma, then VA, both in invariant culture. For
            // example, resource 3 and VA 4096 give "3,4096", the same layout GetDualKey produces.
            string key = resNumber.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," +
                va.ToString(System.Globalization.CultureInfo.InvariantCulture);
            return TakeSystemVariable(systemVariableCache == null ? null : systemVariableCache[key], ref value, ref quality);
        }

        /// <summary>
        /// Shared body of both lookups. It returns true only when the answer has a value, its
        /// quality includes every GOOD bit, and the value can be converted to T.
        /// </summary>
        private static bool TakeSystemVariable<T>(ReadWriteRequest answer, ref T value, ref Softing.OPCToolbox.EnumQuality quality)
        {
            // On a missing answer or value, neither quality nor value is written, so the caller
            // keeps whatever it passed in.
            if (answer == null || answer.Value == null)
            {
                return false;
            }
            // Quality is copied before the GOOD test, so a caller that gets false because of bad
            // quality still sees that quality.
            quality = answer.Quality;
            // A bit-mask test: every bit of GOOD must be set in the answer's quality, and extra
            // bits are allowed.
            if ((answer.Quality & Softing.OPCToolbox.EnumQuality.GOOD) != Softing.OPCToolbox.EnumQuality.GOOD)
            {
                return false;
            }
            // Convert.ChangeType in invariant culture. A value that cannot be converted to T
            // throws out of this method, and value has not been assigned when that happens.
            value = (T)Convert.ChangeType(answer.Value, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
            return true;
        }

        #region "Constructor + initialize"
        /// <summary>
        /// Does no work. Fields get their values only from InitValue, which a derived class must
        /// call before any other member.
        /// </summary>
        protected IsaComThread()
        {
        }

        /// <summary>
        /// Must run before StartIsaCom. It resets the connection state and the three status fields
        /// and creates the thread, without starting it. serverIp must hold at least one entry,
        /// because index 0 is read without a check.
        /// </summary>
        protected void InitValue(string name, string[] serverIp, IsaComList inputListOfRequest, string passwordConfig)
        {
            primaryIP = serverIp[0];
            usingSecondaryIP = false;
            hostName = primaryIP;
            // A second array entry turns on the secondary address. Entries after the second are
            // ignored.
            if (serverIp.Length > 1)
            {
                isSecondaryIP = true;
                secondaryIP = serverIp[1];
            }
            targetRunning = false;
            this.opcRequestVarList = inputListOfRequest;
            serverToClientMaxSize = 0;
            clientToServerMaxSize = 0;
            moduleName = name;
            this.password = passwordConfig;
            errNo = 0;
            retCheck = IsaReturnedCheck.ISA_RC_SUCCESSFUL;
            etcpStatus = EtcpError.Etcp_Err_OK;
            // TIME_T_REF and TIME_T_MAX are derived here rather than at declaration, so they are
            // default DateTime values until InitValue runs.
            TIME_T_REF = new DateTime(1970, 01, 01);
            TIME_T_MAX = TIME_T_REF.AddSeconds(2147483647);
            // The thread is created but not started. Because a .NET Thread can be started only
            // once, calling StartIsaCom a second time on the same instance throws
            // ThreadStateException.
            myComThread = new Thread(new ThreadStart(Run));
        }
        #endregion

        #region "Public Variables"
        /// <summary>
        /// Return the server-to-client maximum size of the message (being a resource of the project)
        /// </summary>
        public virtual uint ServerToClientMaxSize
        {
            // Read-only to callers. It returns zero from InitValue until a derived class sets the
            // field.
            get { return serverToClientMaxSize; }
        }
        public virtual uint ClientToServerMaxSize
        {
            // Also zeroed by InitValue, but callers may overwrite it through the setter.
            get { return clientToServerMaxSize; }
            set { clientToServerMaxSize = value; }
        }

        /// <summary>
        /// Return a boolean value to check if the target is running or not
        /// </summary>
        public bool TargetRunning
        {
            // Reflects the targetRunning field, which InitValue sets to false.
            get { return targetRunning; }
        }
        /// <summary>
        /// Return the name of the module
        /// </summary>
        public string ModuleName
        {
            get { return moduleName; }
        }

        public string PrimaryIP
        {
            get { return primaryIP; }
        }
        public string SecondaryIP
        {
            get { return secondaryIP; }
        }
        /// <summary>
        /// Return the target password
        /// </summary>
        public string Password
        {
            get { return password; }
        }
        /// <summary>
        /// Return the PortNumber of the TCP/IP connection 
        /// </summary>
        public int TcpPortNumber
        {
            // The port is not set by InitValue, so a value set before or after InitValue stays in
            // place.
            get { return tcpPortNumber; }
            set { tcpPortNumber = value; }
        }
        /// <summary>
        /// Return the error number if the return code is different of successful
        /// </summary>
        public uint ErrNo
        {
            // Nonzero only after a dialog that ended in an error answer, where it is copied from
            // the error body.
            get { return errNo; }
        }
        /// <summary>
        /// Return the return check if the etcp_status is different of OK 
        /// </summary>
        public IsaReturnedCheck RetCheck
        {
            // Copied from an error answer body. On the normal answer path it stays at
            // ISA_RC_SUCCESSFUL, even when the body's Rc_Trc is nonzero.
            get { return retCheck; }
        }
        /// <summary>
        /// Return the error if it's a etcp error.
        /// </summary>
        public EtcpError EtcpStatus
        {
            // When several checks on one answer fail, this holds the code of the last failing
            // check.
            get { return etcpStatus; }
        }
        #endregion

        #region "Thread Entry Point"
        /// <summary>
        /// Requires a prior call to InitValue. The list is marked as started before the thread
        /// begins, so code running in Run already sees ThreadStarted set to true.
        /// </summary>
        public void StartIsaCom()
        {
            opcRequestVarList.ThreadStarted = true;
            myComThread.Start();
        }


        // version 4.2
        public void KillThread()
        {
            // Raises a ThreadAbortException inside the communication thread with "Kill" as its
            // state, then blocks until that thread has ended.
            myComThread.Abort("Kill");
            myComThread.Join();
        }

        public bool IsIsaComStarted()
        {
            // True from the moment the thread starts until Run returns or the thread is aborted.
            return myComThread.IsAlive;
        }

        /// <summary>
        /// the main loop which run the TCP/IP connection until the kernel exit.
        /// </summary>
        protected abstract void Run();

        #endregion

        #region "Public function"
        /// <summary>
        /// Connect the client from TCP/Ip
        /// </summary>
        /// <returns>Boolean</returns>
        public abstract bool ConnectToCommunicationChannel();

        /// <summary>
        /// Connect the client on the logical target (resource)
        /// </summary>
        /// <returns>Boolean</returns>
        public abstract bool ConnectToLogicalModule();
        #endregion

        #region "Private function"
        /// <summary>
        /// Send the connection message to kernel
        /// </summary>
        protected bool SendCipStartDialogRequest(NetworkStream theNetStream, BinaryReader br, ushort resNum, uint DlgVer)
        {
            // Opens a dialog with resource resNum through IDeviceConnect rather than through
            // theNetStream. The answer reader comes back from SendIXLMessage through br, and the
            // incoming br argument is replaced. Unlike SendStartDialogRequest, exceptions are
            // logged and rethrown rather than turned into false.
            EtcpCommonHeader myHeaderToSend = null;
            EtcpCommonHeader myRcvHeader = null;
            EtcpGenericAnswerBody GenAnswerBody = null;
            EtcpStartDialogBody myStartDialogBody = null;
            BinaryWriter bw = null;
            MemoryStream ms = null;
            bool status = true;
            // The three status fields are reset before any I/O, so a failure below leaves only the
            // codes it sets itself.
            errNo = 0;
            retCheck = IsaReturnedCheck.ISA_RC_SUCCESSFUL;
            etcpStatus = EtcpError.Etcp_Err_OK;
            try
            {
                ms = new MemoryStream();
                bw = new BinaryWriter(ms);
                // The header carries the start-dialog question code, the fixed second argument 18
                // and the current notificationID. The answer header is pre-built with the same
                // notificationID and is then filled from the reader.
                myHeaderToSend = new EtcpCommonHeader(INL_ISXL_STARTDIALOG_QUE, 18, notificationID);
                myRcvHeader = new EtcpCommonHeader(0, 0, notificationID);
                GenAnswerBody = new EtcpGenericAnswerBody();
                // The body carries the resource number, the constant 1 and the dialog version
                // given by the caller.
                myStartDialogBody = new EtcpStartDialogBody(resNum, 1, DlgVer);

                // Header first, then body, both written into the same memory stream, which is sent
                // as one message.
                myHeaderToSend.BuildHeaderForNet(bw);
                myStartDialogBody.BuildBodyForNet(bw);

                // When the driver cannot send, the method returns false with
                // Etcp_Err_RxGenericError, and no reader is obtained.
                if (IDeviceConnect.SendIXLMessage(notificationID, ms, out br))
                {
                    // The answer header must be read before the body, because its CommandCode
                    // decides which body layout follows.
                    myRcvHeader.ReadHeaderFromNet(br);

                    // An error answer copies ErrNo and Rc_Trc from its body into errNo and
                    // retCheck, which is the only path that fills them.
                    if (myRcvHeader.CommandCode == STARTDIALOG_ERROR_ANS)
                    {
                        EtcpGenericAnswerBody tmpError = new EtcpGenericAnswerBody();
                        tmpError.ReadBodyFromNet(br);
                        errNo = tmpError.ErrNo;
                        retCheck = tmpError.Rc_Trc;
                        etcpStatus = EtcpError.Etcp_Err_RxGenericError;
                        status = false;
                    }
                    else
                    {
                        // On a non-error answer all three checks run in turn and each can
                        // overwrite etcpStatus. For example, a wrong answer code together with a
                        // nonzero Rc_Trc ends with Etcp_Err_RxBadRetCheck.
                        if (myRcvHeader.CommandCode != NORMAL_STARTDIALOG_ANS)
                        {
                            etcpStatus = EtcpError.Etcp_Err_RxBadIxlAnswerCode;
                            status = false;
                        }

                        // The body is still read when the answer code is unexpected, so the reader
                        // moves past it either way.
                        GenAnswerBody.ReadBodyFromNet(br);

                        if (GenAnswerBody.ErrNo != 0)
                        {
                            etcpStatus = EtcpError.Etcp_Err_RxGenericError;
                            status = false;
                        }

                        // Only the low byte of Rc_Trc is tested.
                        if ((byte)GenAnswerBody.Rc_Trc != 0)
                        {
                            etcpStatus = EtcpError.Etcp_Err_RxBadRetCheck;
                            status = false;
                        }
                    }
                    // True only when the answer code is the normal one and both ErrNo and Rc_Trc
                    // are zero.
                    return status;
                }
                else
                {
                    // This path uses the generic error code, while the matching path in
                    // SendCipStopDialogRequest uses Etcp_Err_TimeOut.
                    OpcForm.OPCLog.Error("Unable to send message to device");
                    etcpStatus = EtcpError.Etcp_Err_RxGenericError;
                    return false;
                }

            }
            catch (System.IO.IOException recvex)
            {
                OpcForm.OPCLog.Error("SendStartDialogRequest: Res:" + resNum + " Timeout ", recvex);
                // The exception propagates to the caller after logging, and the finally block
                // still closes the streams.
                throw;
            }

            catch (Exception ex)
            {
                OpcForm.OPCLog.Error("SendStartDialogRequest: Res:" + resNum + " Exception ", ex);
                throw;
            }
            finally
            {
                // Closes the message buffer, the writer and the reader obtained from the driver.
                // The caller cannot use that reader afterwards, because br was passed by value.
                if (ms != null)
                {
                    ms.Close();
                    ms = null;
                }
                if (bw != null)
                {
                    bw.Close();
                    bw = null;
                }
                // br is null here when the send failed or threw before the driver returned a
                // reader.
                if (br != null)
                {
                    br.Close();
                    br = null;
                }
            }
        }

        protected bool SendCipStopDialogRequest(NetworkStream theNetStream, BinaryReader br)
        {
            // Closes a dialog through IDeviceConnect. It follows the same answer handling as
            // SendCipStartDialogRequest, and it also logs and rethrows exceptions.
            EtcpCommonHeader myHeaderToSend = null;
            EtcpCommonHeader myRcvHeader = null;
            EtcpGenericAnswerBody GenAnswerBody = null;
            EtcpGenericAnswerBody tmpGenBody = null;
            BinaryWriter bw = null;
            MemoryStream ms = null;
            bool status = true;
            errNo = 0;
            retCheck = IsaReturnedCheck.ISA_RC_SUCCESSFUL;
            etcpStatus = EtcpError.Etcp_Err_OK;
            try
            {
                ms = new MemoryStream();
                bw = new BinaryWriter(ms);
                myHeaderToSend = new EtcpCommonHeader(INL_ISXL_STOPDIALOG_QUE, 14, notificationID);
                myRcvHeader = new EtcpCommonHeader(0, 0, notificationID);
                GenAnswerBody = new EtcpGenericAnswerBody();
                // The outgoing body is a generic answer body with IntegrityFlag set to 0xaa. A
                // separate body object, tmpGenBody, receives the answer so that the sent one is
                // not overwritten.
                GenAnswerBody.IntegrityFlag = 0xaa;
                tmpGenBody = new EtcpGenericAnswerBody();

                myHeaderToSend.BuildHeaderForNet(bw);
                GenAnswerBody.BuildBodyForNet(bw);

                // The header carries the stop-dialog question code and the fixed second argument
                // 14. The answer is checked against the stop-dialog answer codes.
                if (IDeviceConnect.SendIXLMessage(notificationID, ms, out br))
                {

                    myRcvHeader.ReadHeaderFromNet(br);

                    // An error answer fills errNo and retCheck from its body. Otherwise the
                    // answer-code, ErrNo and low-byte Rc_Trc checks each set their own etcpStatus,
                    // and the last failing one wins.
                    if (myRcvHeader.CommandCode == STOPDIALOG_ERROR_ANS)
                    {
                        EtcpGenericAnswerBody tmpError = new EtcpGenericAnswerBody();
                        tmpError.ReadBodyFromNet(br);
                        errNo = tmpError.ErrNo;
                        retCheck = tmpError.Rc_Trc;
                        etcpStatus = EtcpError.Etcp_Err_RxGenericError;
                        status = false;
                    }
                    else
                    {
                        if (myRcvHeader.CommandCode != NORMAL_STOPDIALOG_ANS)
                        {
                            etcpStatus = EtcpError.Etcp_Err_RxBadIxlAnswerCode;
                            status = false;
                        }

                        tmpGenBody.ReadBodyFromNet(br);

                        if (tmpGenBody.ErrNo != 0)
                        {
                            etcpStatus = EtcpError.Etcp_Err_RxGenericError;
                            status = false;
                        }

                        if ((byte)tmpGenBody.Rc_Trc != 0)
                        {
                            etcpStatus = EtcpError.Etcp_Err_RxBadRetCheck;
                            status = false;
                        }
                    }
                    return status;
                }
                else
                {
                    OpcForm.OPCLog.Error("Unable to send message to device");
                    // A failed send is reported here as Etcp_Err_TimeOut, not as a generic error.
                    etcpStatus = EtcpError.Etcp_Err_TimeOut;
                    return false;
                }

            }
            catch (System.IO.IOException recvex)
            {
                // IO failures are logged only at Info level with the module name, and the
                // exception object is not passed to the log. Both catch blocks rethrow.
                recvex.GetHashCode();
                OpcForm.OPCLog.Info("SendStopDialogRequest: " + moduleName + " Timeout ");
                throw;
            }

            catch (Exception ex)
            {
                OpcForm.OPCLog.Error("SendStopDialogRequest: " + moduleName + " Exception ", ex);
                throw;
            }
            finally
            {
                if (ms != null)
                {
                    ms.Close();
                    ms = null;
                }
                if (bw != null)
                {
                    bw.Close();
                    bw = null;
                }
                // As in the start variant, a reader obtained from the driver is always closed
                // here.
                if (br != null)
                {
                    br.Close();
                    br = null;
                }
            }
        }

        protected bool SendStartDialogRequest(NetworkStream theNetStream, BinaryReader br, ushort resNum, uint DlgVer)
        {
            // Opens a dialog by writing the request straight to theNetStream and reading the
            // answer through br. br must wrap the same connection so that the answer matches the
            // request. Every failure, including exceptions, returns false.
            EtcpCommonHeader myHeaderToSend;
            EtcpCommonHeader myRcvHeader;
            EtcpGenericAnswerBody GenAnswerBody;
            EtcpStartDialogBody myStartDialogBody;
            BinaryWriter bw = null;
            MemoryStream ms = null;
            bool status = true;
            // A missing stream or reader is reported without any I/O: errNo is 0, retCheck is
            // ISA_RC_INVALIDCNX and etcpStatus is Etcp_Err_BadParameter.
            if (theNetStream == null || br == null)
            {
                errNo = 0;
                retCheck = IsaReturnedCheck.ISA_RC_INVALIDCNX;
                etcpStatus = EtcpError.Etcp_Err_BadParameter;
                return false;
            }
            // The status fields are reset only after the parameter check, so the check's values
            // are not cleared.
            errNo = 0;
            retCheck = IsaReturnedCheck.ISA_RC_SUCCESSFUL;
            etcpStatus = EtcpError.Etcp_Err_OK;
            try
            {
                ms = new MemoryStream();
                bw = new BinaryWriter(ms);
                myHeaderToSend = new EtcpCommonHeader(INL_ISXL_STARTDIALOG_QUE, 18, notificationID);
                myRcvHeader = new EtcpCommonHeader(0, 0, notificationID);
                GenAnswerBody = new EtcpGenericAnswerBody();
                myStartDialogBody = new EtcpStartDialogBody(resNum, 1, DlgVer);

                myHeaderToSend.BuildHeaderForNet(bw);
                myStartDialogBody.BuildBodyForNet(bw);
                // The whole buffered message is written in one call before the answer is read,
                // because ReadHeaderFromNet blocks on br until answer bytes arrive.
                theNetStream.Write(ms.ToArray(), 0, (int)ms.Length);

                // The answer handling matches SendCipStartDialogRequest: an error code fills errNo
                // and retCheck, and otherwise the last failing check decides etcpStatus.
                myRcvHeader.ReadHeaderFromNet(br);

                if (myRcvHeader.CommandCode == STARTDIALOG_ERROR_ANS)
                {
                    EtcpGenericAnswerBody tmpError = new EtcpGenericAnswerBody();
                    tmpError.ReadBodyFromNet(br);
                    errNo = tmpError.ErrNo;
                    retCheck = tmpError.Rc_Trc;
                    etcpStatus = EtcpError.Etcp_Err_RxGenericError;
                    status = false;
                }
                else
                {
                    if (myRcvHeader.CommandCode != NORMAL_STARTDIALOG_ANS)
                    {
                        etcpStatus = EtcpError.Etcp_Err_RxBadIxlAnswerCode;
                        status = false;
                    }

                    // The body is read even after an unexpected answer code, so the stream moves
                    // past it.
                    GenAnswerBody.ReadBodyFromNet(br);

                    if (GenAnswerBody.ErrNo != 0)
                    {
                        etcpStatus = EtcpError.Etcp_Err_RxGenericError;
                        status = false;
                    }

                    if ((byte)GenAnswerBody.Rc_Trc != 0)
                    {
                        etcpStatus = EtcpError.Etcp_Err_RxBadRetCheck;
                        status = false;
                    }
                }
                // True only when the answer code is the normal start answer and both ErrNo and the
                // low byte of Rc_Trc are zero.
                return status;

            }
            catch (System.IO.IOException recvex)
            {
                // An IOException, which is how a NetworkStream reports an elapsed receive timeout,
                // is logged and turned into false. etcpStatus keeps whatever value it had reached
                // at that point.
                OpcForm.OPCLog.Error("SendStartDialogRequest: Res:" + resNum + " Timeout ", recvex);
                return false;
            }

            catch (Exception ex)
            {
                OpcForm.OPCLog.Error("SendStartDialogRequest: Res:" + resNum + " Exception ", ex);
                // Any other exception also triggers a crash dump named after this object before
                // the method returns false.
                OpcCrashDump.CreateMiniDump(this.ToString());
                return false;
            }
            finally
            {
                // Only the buffer and the writer are closed here. br and theNetStream belong to
                // the caller and stay open for later requests.
                if (ms != null)
                {
                    ms.Close();
                    ms = null;
                }
                if (bw != null)
                {
                    bw.Close();
                    bw = null;
                }
            }
        }

        protected bool SendStopDialogRequest(NetworkStream theNetStream, BinaryReader br)
        {
            // Closes a dialog over the caller's stream and reader. It uses the same message layout
            // as SendCipStopDialogRequest, but never throws and leaves br open.
            EtcpCommonHeader myHeaderToSend;
            EtcpCommonHeader myRcvHeader;
            EtcpGenericAnswerBody GenAnswerBody;
            EtcpGenericAnswerBody tmpGenBody;
            BinaryWriter bw = null;
            MemoryStream ms = null;
            bool status = true;
            // The same parameter check as SendStartDialogRequest, with the same ISA_RC_INVALIDCNX
            // and Etcp_Err_BadParameter result.
            if (theNetStream == null || br == null)
            {
                errNo = 0;
                retCheck = IsaReturnedCheck.ISA_RC_INVALIDCNX;
                etcpStatus = EtcpError.Etcp_Err_BadParameter;
                return false;
            }
            errNo = 0;
            retCheck = IsaReturnedCheck.ISA_RC_SUCCESSFUL;
            etcpStatus = EtcpError.Etcp_Err_OK;
            try
            {
                ms = new MemoryStream();
                bw = new BinaryWriter(ms);
                myHeaderToSend = new EtcpCommonHeader(INL_ISXL_STOPDIALOG_QUE, 14, notificationID);
                myRcvHeader = new EtcpCommonHeader(0, 0, notificationID);
                GenAnswerBody = new EtcpGenericAnswerBody();
                // The outgoing generic body is marked with IntegrityFlag 0xaa, and the answer is
                // read into tmpGenBody.
                GenAnswerBody.IntegrityFlag = 0xaa;
                tmpGenBody = new EtcpGenericAnswerBody();

                myHeaderToSend.BuildHeaderForNet(bw);
                GenAnswerBody.BuildBodyForNet(bw);
                // Sent in one write before the answer header is read from br.
                theNetStream.Write(ms.ToArray(), 0, (int)ms.Length);

                myRcvHeader.ReadHeaderFromNet(br);

                // An error answer copies ErrNo and Rc_Trc into the status fields. Otherwise each
                // failing check overwrites etcpStatus in turn.
                if (myRcvHeader.CommandCode == STOPDIALOG_ERROR_ANS)
                {
                    EtcpGenericAnswerBody tmpError = new EtcpGenericAnswerBody();
                    tmpError.ReadBodyFromNet(br);
                    errNo = tmpError.ErrNo;
                    retCheck = tmpError.Rc_Trc;
                    etcpStatus = EtcpError.Etcp_Err_RxGenericError;
                    status = false;
                }
                else
                {
                    if (myRcvHeader.CommandCode != NORMAL_STOPDIALOG_ANS)
                    {
                        etcpStatus = EtcpError.Etcp_Err_RxBadIxlAnswerCode;
                        status = false;
                    }

                    // Read even after a wrong answer code, so the answer body is consumed from the
                    // stream.
                    tmpGenBody.ReadBodyFromNet(br);

                    if (tmpGenBody.ErrNo != 0)
                    {
                        etcpStatus = EtcpError.Etcp_Err_RxGenericError;
                        status = false;
                    }

                    if ((byte)tmpGenBody.Rc_Trc != 0)
                    {
                        etcpStatus = EtcpError.Etcp_Err_RxBadRetCheck;
                        status = false;
                    }
                }
                // True only for the normal stop answer with ErrNo and the low byte of Rc_Trc both
                // zero.
                return status;

            }
            catch (System.IO.IOException recvex)
            {
                // IO failures are logged at Info level with only the module name and give false.
                // The exception object is not logged.
                recvex.GetHashCode();
                OpcForm.OPCLog.Info("SendStopDialogRequest: " + moduleName + " Timeout ");
                return false;
            }

            catch (Exception ex)
            {
                // Other exceptions are logged with the exception, a crash dump is written, and
                // false is returned.
                OpcForm.OPCLog.Error("SendStopDialogRequest: " + moduleName + " Exception ", ex);
                OpcCrashDump.CreateMiniDump(this.ToString());
                return false;
            }
            finally
            {
                if (ms != null)
                {
                    ms.Close();
                    ms = null;
                }
                if (bw != null)
                {
                    bw.Close();
                    bw = null;
                }
            }
        }

        // 6.6 New controls on AdHoc download
        protected bool CheckDownloadCapability(IsaRequest theRequest, string theResName, uint resRdcc, uint resCapabilities)
        {

            // The request's value must hold a string, the directory containing the resource's
            // download description file. Any other type throws InvalidCastException here, because
            // the cast is not inside a try block.
            String varDataSubDir = (string)theRequest.Value.Data;

            // NUL characters are removed anywhere in the string, not only at its end, before the
            // path is built.
            if (varDataSubDir.Contains("\0"))
                varDataSubDir = varDataSubDir.Replace("\0", ""); // v610

            // The path is the directory, a backslash, the resource name and "_Dwl.txt". For
            // example, directory "Data" and resource "R1" give "Data\R1_Dwl.txt".
            string pathToFile = varDataSubDir;
            pathToFile += @"\";
            pathToFile += theResName;
            pathToFile += "_Dwl.txt";

            // A missing file counts as a failed check: it is logged and false is returned before
            // any key is read.
            FileInfo myDwlFile = new FileInfo(pathToFile);

            if (myDwlFile.Exists == false)
            {
                OpcForm.OPCLog.Error("CheckDownloadCapability : File not found : " + pathToFile);
                return false;
            }

            // One 255-character buffer is reused for every key lookup. Each check tests the count
            // returned by GetPrivateProfileString first, so a missing key, which yields the empty
            // default and a count of 0, skips that check entirely.
            StringBuilder retVal = new StringBuilder();

            // Variable with LREAL
            if (GetPrivateProfileString("VARIABLE", "VarWithLREALType", "", retVal, 255, pathToFile) > 0)
            {
                // Only the exact string "1" turns a check on. Values such as "true" or " 1" are
                // treated as off, because String.Equals compares ordinally.
                if (String.Equals(retVal.ToString(), "1"))
                {
                    // LREAL needs both an RDCC of at least 8 and capability bit 5. For example,
                    // RDCC 9 with capabilities 0x30 passes, while RDCC 7 fails before the bit is
                    // looked at.
                    if (resRdcc < ISA_RDCC_64BITS)
                    {
                        OpcForm.OPCLog.Error("CheckDownloadCapability : Target cannot handle LREAL type");
                        return false;
                    }
                    else
                    {
                        if ((resCapabilities & 0x00000020) == 0x0) // Bit 5 - LREAL
                        {
                            OpcForm.OPCLog.Error("CheckDownloadCapability : Target cannot handle LREAL type");
                            return false;
                        }
                    }
                }
            }
            // Variable with LINT
            if (GetPrivateProfileString("VARIABLE", "VarWithLINTType", "", retVal, 255, pathToFile) > 0)
            {
                if (String.Equals(retVal.ToString(), "1"))
                {
                    // LINT follows the same two-step rule as LREAL, with capability bit 4 (mask
                    // 0x10) instead of bit 5.
                    if (resRdcc < ISA_RDCC_64BITS)
                    {
                        OpcForm.OPCLog.Error("CheckDownloadCapability : Target cannot handle LINT type");
                        return false;
                    }
                    else
                    {
                        if ((resCapabilities & 0x00000010) == 0x0) // Bit 4 - LINT
                        {
                            OpcForm.OPCLog.Error("CheckDownloadCapability : Target cannot handle LINT type");
                            return false;
                        }
                    }
                }
            }

            // 5.3 new data types
            if (GetPrivateProfileString("VARIABLE", "VarWithNewDataType", "", retVal, 255, pathToFile) > 0)
            {
                if (String.Equals(retVal.ToString(), "1"))
                {
                    // New data types are checked against RDCC alone, with no capability bit. For
                    // example, RDCC 9 fails and RDCC 10 passes.
                    if (resRdcc < ISA_RDCC_NEW_DATA_TYPES)
                    {
                        OpcForm.OPCLog.Error("CheckDownloadCapability : Target cannot handle NEW DATA types");
                        return false;
                    }
                }
            }
            // 5.4 sfc extended gstart grst 
            if (GetPrivateProfileString("FUNCTION", "UseExtGstartGrst", "", retVal, 255, pathToFile) > 0)
            {
                if (String.Equals(retVal.ToString(), "1"))
                {
                    // Extended GSTART-GRST needs an RDCC of at least 11 and is likewise not tied
                    // to a capability bit.
                    if (resRdcc < ISA_RDCC_SFC_CHILD_GSTART)
                    {
                        OpcForm.OPCLog.Error("CheckDownloadCapability : Target cannot handle EXTENDED GSTART-GRST");
                        return false;
                    }
                }
            }

            // Enhanced Aware
            if (GetPrivateProfileString("TARGET", "IsEnhancedTarget", "", retVal, 255, pathToFile) > 0)
            {
                if (String.Equals(retVal.ToString(), "1"))
                {
                    // When the key is present, the project and the target must agree on bit 13 in
                    // both directions. An enhanced project needs the bit set, and a project whose
                    // value is anything other than "1" needs it clear. A missing key skips both
                    // tests.
                    if ((resCapabilities & 0x00002000) == 0x0) // Bit 13 - Enhanced On-LIne-Change
                    {
                        OpcForm.OPCLog.Error("CheckDownloadCapability : Project is ENHANCED but target is not");
                        return false;
                    }
                }
                else
                {
                    if ((resCapabilities & 0x00002000) != 0x0) // Bit 13 - Enhanced On-LIne-Change
                    {
                        OpcForm.OPCLog.Error("CheckDownloadCapability : Target is ENHANCED but project is not");
                        return false;
                    }
                }
            }
            // Reached only when no present key found a mismatch. The checks run in file-key order,
            // and the first failure returns at once.
            return true;
        }
        /// <summary>
        /// Builds the same "resource,VA" key layout used by the dual-key AskSystemVariableValue.
        /// For example, 2 and 512 give "2,512".
        /// </summary>
        protected string GetDualKey(UInt16 theResNumber, uint theVarVA)
        {
            return (theResNumber.ToString() + "," + theVarVA.ToString());
        }

        /// <summary>
        /// Win32 INI reader. It copies the value of key in section from filePath into retVal, at
        /// most size characters, and returns the number of characters copied. It falls back to def
        /// when the key is absent.
        /// </summary>
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(
           string section,
            string key,
           string def,
           StringBuilder retVal,
           int size,
           string filePath);

        // v5.3 : Retrieve resource RDCC from TRI file -> used for AdHoc
        protected uint GetRdccFromBinaryFile(string theFilePath, bool isTargetBigEndian)
        {
            // Reads the unsigned 32-bit word at byte offset 0x10. It returns 0 when the file is
            // too short to supply all 4 bytes there.
            uint resRdcc = 0x00;
            FileInfo myFile = new FileInfo(theFilePath);
            // OpenRead throws when the file does not exist or cannot be opened, so callers get an
            // exception rather than 0 in that case.
            FileStream reader = myFile.OpenRead();
            byte[] returnedCrc = BitConverter.GetBytes(resRdcc);
            // The buffer starts as the 4 bytes of a zero uint, so its length fixes the read size
            // at 4.
            if (reader.Seek(0x10, SeekOrigin.Begin) == 0x10)
            {
                int numRead = reader.Read(returnedCrc, 0, returnedCrc.Length);
                if (numRead == returnedCrc.Length)
                {
                    // The bytes are used as they are only when this machine is little-endian and
                    // the target is not big-endian. Otherwise they are reversed. For example, file
                    // bytes 00 00 00 0A from a big-endian target become 10.
                    if ((BitConverter.IsLittleEndian) && (!isTargetBigEndian))
                        resRdcc = BitConverter.ToUInt32(returnedCrc, 0);
                    else
                    {
                        byte[] data = new byte[returnedCrc.Length];
                        data[0] = returnedCrc[3];
                        data[1] = returnedCrc[2];
                        data[2] = returnedCrc[1];
                        data[3] = returnedCrc[0];
                        resRdcc = BitConverter.ToUInt32(data, 0);
                    }
                }
            }
            // Closed only on the normal path, after the read and the byte-order handling.
            reader.Close();
            return resRdcc;
        }

        /// <summary>
        /// Same procedure as GetRdccFromBinaryFile, but it reads the 32-bit word at offset 0x18 and
        /// returns 0 when the file is too short.
        /// </summary>
        protected uint GetModuleCrcFromBinaryFile(string theFilePath, bool isTargetBigEndian)
        {
            uint resCrc = 0x00;
            FileInfo myFile = new FileInfo(theFilePath);
            FileStream reader = myFile.OpenRead();
            byte[] returnedCrc = BitConverter.GetBytes(resCrc);
            // Seek returns the new position, so this test confirms that offset 0x18 was reached
            // before 4 bytes are read from it.
            if (reader.Seek(0x18, SeekOrigin.Begin) == 0x18)
            {
                int numRead = reader.Read(returnedCrc, 0, returnedCrc.Length);
                if (numRead == returnedCrc.Length)
                {
                    // The same byte-order rule: the bytes are taken as they are only for a
                    // little-endian host with a little-endian target, and reversed in every other
                    // case.
                    if ((BitConverter.IsLittleEndian) && (!isTargetBigEndian))
                        resCrc = BitConverter.ToUInt32(returnedCrc, 0);
                    else
                    {
                        byte[] data = new byte[returnedCrc.Length];
                        data[0] = returnedCrc[3];
                        data[1] = returnedCrc[2];
                        data[2] = returnedCrc[1];
                        data[3] = returnedCrc[0];
                        resCrc = BitConverter.ToUInt32(data, 0);
                    }
                }
            }
            reader.Close();
            return resCrc;
        }
        protected bool FormatSystemEvents(IsaRequest theRequest, Str_event[] theEventList, EventDescriptorFile theEventDescriptor, ArrayList resInProject)
        {
            // An empty list returns at once, so no daily file is created and no header is written.
            if (theEventList.Length == 0)
                return true;

            try
            {
                string theString;
                Hashtable resNumberToName = new Hashtable();

                // Maps resource numbers to names so that task IDs can be shown by name. A
                // duplicate ResNumber makes Hashtable.Add throw, which the catch below logs, and
                // then nothing is written.
                foreach (ResourceDescriptor theResource in resInProject)
                    resNumberToName.Add(theResource.ResNumber, theResource.ResName);
                string taskName;
                DateTime targetDateTime = DateTime.UtcNow;
                // The request value gives the output directory, with NULs stripped as in
                // CheckDownloadCapability.
                String varDataSubDir = (string)theRequest.Value.Data;
                if (varDataSubDir.Contains("\0"))
                    varDataSubDir = varDataSubDir.Replace("\0", ""); // v610

                // The file name is "Events_" followed by the current UTC year, a two-digit month,
                // a two-digit day and ".txt", so events land in one file per UTC day.
                varDataSubDir += @"\Events_";
                varDataSubDir += targetDateTime.Year.ToString();
                varDataSubDir += targetDateTime.Month.ToString("D2");
                varDataSubDir += targetDateTime.Day.ToString("D2");
                varDataSubDir += ".txt";

                FileInfo myEventFile = new FileInfo(varDataSubDir);
                // A new day's file is created and gets the column header and dash line from
                // WriteEventHeader, and the writer is closed before the file is reopened for
                // appending.
                if (!myEventFile.Exists)
                {
                    StreamWriter eventSW;
                    eventSW = myEventFile.CreateText();
                    WriteEventHeader(eventSW, theEventDescriptor);
                    eventSW.Close();
                }

                // OpenWrite does not truncate, so seeking to the end makes every run append after
                // the existing lines.
                FileStream fs = myEventFile.OpenWrite();
                fs.Seek(0, SeekOrigin.End);

                // Each event becomes one line: date and time fields taken from the event itself,
                // then level, module, submodule, description, argument, task name and event
                // number. The descriptor-driven columns are padded to the descriptor's maximum
                // widths.
                foreach (Str_event myEvent in theEventList)
                {
                    theString = myEvent.eventYear.ToString();
                    theString += @"/";
                    theString += myEvent.eventMonth.ToString("D2");
                    theString += @"/";
                    theString += myEvent.eventDay.ToString("D2");
                    theString += " - ";
                    theString += myEvent.eventHour.ToString("D2");
                    theString += ":";
                    theString += myEvent.eventMinute.ToString("D2");
                    theString += ":";
                    theString += myEvent.eventSecond.ToString("D2");
                    theString += " - ";

                    // The level, module and submodule texts are looked up in the descriptor by
                    // event number.
                    theString += theEventDescriptor.GetLevel(myEvent.eventNumber).PadRight(theEventDescriptor.LevelMaxSize);
                    theString += " - ";
                    theString += theEventDescriptor.GetModule(myEvent.eventNumber).PadRight(theEventDescriptor.ModuleMaxSize);
                    theString += " - ";
                    theString += theEventDescriptor.GetSubmodule(myEvent.eventNumber).PadRight(theEventDescriptor.SubmoduleMaxSize);
                    theString += " - ";
                    // The event's own description is used when it is not empty. Otherwise the
                    // descriptor's error text for that event number is used.
                    if (myEvent.eventDescription.Length > 0)
                        theString += myEvent.eventDescription.PadRight(theEventDescriptor.ErrorMaxSize);
                    else
                        theString += theEventDescriptor.GetError(myEvent.eventNumber).PadRight(theEventDescriptor.ErrorMaxSize);
                    theString += " - ";

                    // The argument is written as at least ten digits, for example 42 as
                    // 0000000042.
                    theString += myEvent.eventArgument.ToString("D10");
                    theString += " - ";
                    // Task IDs 0xFFF and 0xFFE get the fixed names CMG and IXD, and other IDs are
                    // looked up in the resource table.
                    if (myEvent.taskID == 0xFFF)
                        taskName = "CMG";
                    else if (myEvent.taskID == 0xFFE)
                        taskName = "IXD";
                    else
                        taskName = (string)resNumberToName[myEvent.taskID];
                    // An ID that is not in the table falls back to its decimal number.
                    if (taskName == null)
                        taskName = myEvent.taskID.ToString();
                    theString += taskName.PadRight(theEventDescriptor.ModuleMaxSize - taskName.Length);
                    theString += " - ";
                    theString += "0x";
                    theString += myEvent.eventNumber.ToString("X8");

                    theString += Environment.NewLine;



                    // UTF8Encoding(true) adds a byte order mark only through GetPreamble, so
                    // GetBytes writes the line's bytes with no mark in front.
                    byte[] dataPart = (new System.Text.UTF8Encoding(true)).GetBytes(theString);

                    fs.Write(dataPart, 0, dataPart.Length);
                }

                // Closed only when every line was written. Any exception goes to the catch, which
                // logs it and writes a crash dump.
                fs.Close();
            }
            catch (Exception ex)
            {
                OpcForm.OPCLog.Error("FormatSystemEvents: Generic Exception :" + ex.ToString());
                OpcCrashDump.CreateMiniDump(this.ToString());
            }
            // Returns true on every path, including after a caught exception, so callers cannot
            // detect a failed write from the result.
            return true;
        }

        /// <summary>
        /// Writes the column titles, padding the level, module, submodule, description and task ID
        /// titles to the descriptor's maximum widths, followed by a line of dashes of the same
        /// length.
        /// </summary>
        protected void WriteEventHeader(StreamWriter theWriter, EventDescriptorFile theEventDescriptor)
        {
            string theString = "   ";
            theString += "Date";

            theString += "      ";

            theString += "UTC time";

            theString += "   ";

            string levelName = "Level";
            // Each padded title uses the same width as the matching column in FormatSystemEvents,
            // so titles sit roughly above their values.
            theString += levelName.PadRight(theEventDescriptor.LevelMaxSize);

            theString += "   ";

            string moduleName = "Module";
            theString += moduleName.PadRight(theEventDescriptor.ModuleMaxSize);
            theString += "   ";

            string submoduleName = "Submodule";
            theString += submoduleName.PadRight(theEventDescriptor.SubmoduleMaxSize);

            theString += "   ";

            string descriptionName = "Description";
            theString += descriptionName.PadRight(theEventDescriptor.ErrorMaxSize);

            theString += "   ";
            theString += "Argument";
            theString += "     ";

            string taskIdName = "Task ID";
            theString += taskIdName.PadRight(theEventDescriptor.ModuleMaxSize);

            theString += "  ";
            theString += "Error Value";

            // Writes the title row. The StreamWriter passed in by FormatSystemEvents is closed by
            // that caller.
            theWriter.WriteLine(theString);

            // Write a line to have better display
            string lineString = "";
            int nbChar = theString.Length;
            // Pads an empty string with '-' to the title row's length. For example, a
            // 120-character title row gets 120 dashes.
            theString = lineString.PadRight(nbChar, '-');
            theWriter.WriteLine(theString);
        }


        /// <summary>
        /// Fills nextRequest.Value from the cached read, keeping the cache's quality but stamping
        /// the current UTC time. A type that matches no case leaves Value unchanged.
        /// </summary>
        protected void GiveAnAnswerToOpcServer(IsaRequest nextRequest, ReadWriteRequest theCacheValue)
        {
            try
            {
                // v6.0 this variable is just for comfort. We could spare this
                IsaVariableIXLSimpleType variableIXLSimpleType = ((ZalveLiaDaAddressSpaceElement)nextRequest.AddressSpaceElement).IsaVarIXLSimpleType;
                byte tobbleBit;
                // A bit-field item reads one bit of its underlying integer. ElementOriginalType
                // picks which integer view of the cache is used, and BitFieldPosition picks the
                // bit.
                if (((ZalveLiaDaAddressSpaceElement)nextRequest.AddressSpaceElement).isBitField)
                {
                    switch (((ZalveLiaDaAddressSpaceElement)nextRequest.AddressSpaceElement).ElementOriginalType)
                    {

                        case IsaVariableIXLSimpleType.IsaDint:
                            tobbleBit = ((ZalveLiaDaAddressSpaceElement)nextRequest.AddressSpaceElement).BitFieldPosition;
                            // Each integer case wraps the matching typed cache value in
                            // BitFieldValue and returns the bit at BitFieldPosition as the answer,
                            // with the cache's quality.
                            BitFieldValue ReadDint = new BitFieldValue(theCacheValue.ValueInt32);
                            nextRequest.Value = new Softing.OPCToolbox.ValueQT(ReadDint.ReadBit(tobbleBit), theCacheValue.Quality, DateTime.UtcNow);
                            break;
                        case IsaVariableIXLSimpleType.IsaInt:
                            tobbleBit = ((ZalveLiaDaAddressSpaceElement)nextRequest.AddressSpaceElement).BitFieldPosition;
                            BitFieldValue ReadInt = new BitFieldValue(theCacheValue.ValueInt16);
                            nextRequest.Value = new Softing.OPCToolbox.ValueQT(ReadInt.ReadBit(tobbleBit), theCacheValue.Quality, DateTime.UtcNow);
                            break;
                        case IsaVariableIXLSimpleType.IsaLint:
                            tobbleBit = ((ZalveLiaDaAddressSpaceElement)nextRequest.AddressSpaceElement).BitFieldPosition;
                            BitFieldValue ReadLint = new BitFieldValue(theCacheValue.ValueInt64);
                            nextRequest.Value = new Softing.OPCToolbox.ValueQT(ReadLint.ReadBit(tobbleBit), theCacheValue.Quality, DateTime.UtcNow);
                            break;
                        case IsaVariableIXLSimpleType.IsaSint:
                            tobbleBit = ((ZalveLiaDaAddressSpaceElement)nextRequest.AddressSpaceElement).BitFieldPosition;
                            BitFieldValue ReadSint = new BitFieldValue(theCacheValue.ValueSbyte);
                            nextRequest.Value = new Softing.OPCToolbox.ValueQT(ReadSint.ReadBit(tobbleBit), theCacheValue.Quality, DateTime.UtcNow);
                            break;
                        case IsaVariableIXLSimpleType.IsaUdint:
                            tobbleBit = ((ZalveLiaDaAddressSpaceElement)nextRequest.AddressSpaceElement).BitFieldPosition;
                            BitFieldValue ReadUdint = new BitFieldValue(theCacheValue.ValueUInt32);
                            nextRequest.Value = new Softing.OPCToolbox.ValueQT(ReadUdint.ReadBit(tobbleBit), theCacheValue.Quality, DateTime.UtcNow);
                            break;
                        case IsaVariableIXLSimpleType.IsaUint:
                            tobbleBit = ((ZalveLiaDaAddressSpaceElement)nextRequest.AddressSpaceElement).BitFieldPosition;
                            BitFieldValue ReadUint = new BitFieldValue(theCacheValue.ValueUInt16);
                            nextRequest.Value = new Softing.OPCToolbox.ValueQT(ReadUint.ReadBit(tobbleBit), theCacheValue.Quality, DateTime.UtcNow);
                            break;
                        case IsaVariableIXLSimpleType.IsaUlint:
                            tobbleBit = ((ZalveLiaDaAddressSpaceElement)nextRequest.AddressSpaceElement).BitFieldPosition;
                            BitFieldValue ReadUlint = new BitFieldValue(theCacheValue.ValueUInt64);
                            nextRequest.Value = new Softing.OPCToolbox.ValueQT(ReadUlint.ReadBit(tobbleBit), theCacheValue.Quality, DateTime.UtcNow);
                            break;
                        case IsaVariableIXLSimpleType.IsaUsint:
                            tobbleBit = ((ZalveLiaDaAddressSpaceElement)nextRequest.AddressSpaceElement).BitFieldPosition;
                            BitFieldValue ReadUsint = new BitFieldValue(theCacheValue.ValueByte);
                            nextRequest.Value = new Softing.OPCToolbox.ValueQT(ReadUsint.ReadBit(tobbleBit), theCacheValue.Quality, DateTime.UtcNow);
                            break;
                        // Non-integer original types cannot hold a bit field. They are answered
                        // with false and BAD_CONFIG_ERROR quality whatever the cache holds.
                        case IsaVariableIXLSimpleType.IsaBool:
                        case IsaVariableIXLSimpleType.IsaTime:
                        case IsaVariableIXLSimpleType.IsaReal:
                        case IsaVariableIXLSimpleType.IsaString:
                        case IsaVariableIXLSimpleType.IsaDate:
                        case IsaVariableIXLSimpleType.IsaLreal:

                            nextRequest.Value = new Softing.OPCToolbox.ValueQT(false, Softing.OPCToolbox.EnumQuality.BAD_CONFIG_ERROR, DateTime.UtcNow); // Should not come here
                            break;
                    }

                }
                else
                {
                    // A plain item is answered from the cache property that matches its IXL type,
                    // so the cache must have filled that property.
                    switch (((ZalveLiaDaAddressSpaceElement)nextRequest.AddressSpaceElement).IsaVarIXLSimpleType)
                    {

                        case IsaVariableIXLSimpleType.IsaBool:
                            nextRequest.Value = new Softing.OPCToolbox.ValueQT(theCacheValue.ValueBool, theCacheValue.Quality, DateTime.UtcNow);
                            break;
                        case IsaVariableIXLSimpleType.IsaDint:
                            nextRequest.Value = new Softing.OPCToolbox.ValueQT(theCacheValue.ValueInt32, theCacheValue.Quality, DateTime.UtcNow);
                            break;
                        case IsaVariableIXLSimpleType.IsaInt:
                            nextRequest.Value = new Softing.OPCToolbox.ValueQT(theCacheValue.ValueInt16, theCacheValue.Quality, DateTime.UtcNow);
                            break;
                        case IsaVariableIXLSimpleType.IsaLint:
                            nextRequest.Value = new Softing.OPCToolbox.ValueQT(theCacheValue.ValueInt64, theCacheValue.Quality, DateTime.UtcNow);
                            break;
                        case IsaVariableIXLSimpleType.IsaLreal:
                            // LREAL and REAL are passed as double and float respectively.
                            nextRequest.Value = new Softing.OPCToolbox.ValueQT((double)theCacheValue.ValueDouble, theCacheValue.Quality, DateTime.UtcNow);
                            break;
                        case IsaVariableIXLSimpleType.IsaReal:
                            nextRequest.Value = new Softing.OPCToolbox.ValueQT((float)theCacheValue.ValueFloat, theCacheValue.Quality, DateTime.UtcNow);
                            break;
                        case IsaVariableIXLSimpleType.IsaSint:
                            nextRequest.Value = new Softing.OPCToolbox.ValueQT(theCacheValue.ValueSbyte, theCacheValue.Quality, DateTime.UtcNow);
                            break;
                        case IsaVariableIXLSimpleType.IsaString:
                            nextRequest.Value = new Softing.OPCToolbox.ValueQT(theCacheValue.ValueString, theCacheValue.Quality, DateTime.UtcNow);
                            break;
                        case IsaVariableIXLSimpleType.IsaDate:
                            DateTime date;
                            // DATE is a count of seconds added to TIME_T_REF. For example, 86400
                            // gives one day after the reference.
                            date = TIME_T_REF.AddSeconds(theCacheValue.ValueUInt32);
                            // The all-ones value still yields a date, computed from 4294967295
                            // seconds, but the answer is marked UNCERTAIN_SUB_NORMAL instead of
                            // taking the cache quality.
                            if (theCacheValue.ValueUInt32 == 0xFFFFFFFF)
                                nextRequest.Value = new Softing.OPCToolbox.ValueQT(date, Softing.OPCToolbox.EnumQuality.UNCERTAIN_SUB_NORMAL, DateTime.UtcNow);
                            else
                                nextRequest.Value = new Softing.OPCToolbox.ValueQT(date, theCacheValue.Quality, DateTime.UtcNow);
                            break;
                        case IsaVariableIXLSimpleType.IsaTime:
                            // TIME is answered as the raw 32-bit value. The all-ones value is
                            // marked UNCERTAIN_SUB_NORMAL, and every other value takes the cache
                            // quality.
                            if (theCacheValue.ValueUInt32 == 0xFFFFFFFF)
                                nextRequest.Value = new Softing.OPCToolbox.ValueQT(theCacheValue.ValueUInt32, Softing.OPCToolbox.EnumQuality.UNCERTAIN_SUB_NORMAL, DateTime.UtcNow);
                            else
                                nextRequest.Value = new Softing.OPCToolbox.ValueQT(theCacheValue.ValueUInt32, theCacheValue.Quality, DateTime.UtcNow);
                            break;
                        case IsaVariableIXLSimpleType.IsaUdint:
                            nextRequest.Value = new Softing.OPCToolbox.ValueQT(theCacheValue.ValueUInt32, theCacheValue.Quality, DateTime.UtcNow);
                            break;
                        case IsaVariableIXLSimpleType.IsaUint:
                            nextRequest.Value = new Softing.OPCToolbox.ValueQT(theCacheValue.ValueUInt16, theCacheValue.Quality, DateTime.UtcNow);
                            break;
                        case IsaVariableIXLSimpleType.IsaUlint:
                            nextRequest.Value = new Softing.OPCToolbox.ValueQT(theCacheValue.ValueUInt64, theCacheValue.Quality, DateTime.UtcNow);
                            break;
                        case IsaVariableIXLSimpleType.IsaUsint:
                            nextRequest.Value = new Softing.OPCToolbox.ValueQT(theCacheValue.ValueByte, theCacheValue.Quality, DateTime.UtcNow);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, including a failed cast of the address-space element, is logged
                // with the item ID and a crash dump is written. nextRequest.Value is not changed
                // here.
                string exceptionMsg = ((ZalveLiaDaAddressSpaceElement)nextRequest.AddressSpaceElement).ItemId;
                OpcForm.OPCLog.Error("GiveAnAnswerToOpcServer: Exception on item :" + exceptionMsg + ", Exception " + ex);
                OpcCrashDump.CreateMiniDump(this.ToString());
            }
        }
        /// <summary>
        /// Log Resource capabilities
        /// </summary>
        /// <param name="theResNumber"></param>
        /// <param name="theCapabilities"></param>
        protected void LogResourceCapabilities(UInt16 theResNumber, uint theCapabilities)
        {
            // One Info line is logged per tested bit, for bits 0 to 9 and 11 to 14, so each call
            // logs fourteen lines. For example, 0x2030 reports LINT, LREAL and enhanced on-line
            // change as supported and the rest as not.
            if ((theCapabilities & 0x00000001) != 0x0) // Bit 0 - TIC Step-by-Step
                OpcForm.OPCLog.Info("Capability Res: " + theResNumber + " : TIC Step-by-Step debugging supported");
            else
                OpcForm.OPCLog.Info("Capability Res: " + theResNumber + " : TIC Step-by-Step debugging NOT supported");

            if ((theCapabilities & 0x00000002) != 0x0) // Bit 1 - TIC Long Jump
                OpcForm.OPCLog.Info("Capability Res: " + theResNumber + " : TIC Long Jump supported");
            else
                OpcForm.OPCLog.Info("Capability Res: " + theResNumber + " : TIC Long Jump NOT supported");

            if ((theCapabilities & 0x00000004) != 0x0) // Bit 2 - Internal var locking with daemon
                OpcForm.OPCLog.Info("Capability Res: " + theResNumber + " : Internal variable locking supported");
            else
                OpcForm.OPCLog.Info("Capability Res: " + theResNumber + " : Internal variable locking NOT supported");

            if ((theCapabilities & 0x00000008) != 0x0) // Bit 3 - New Binding
                OpcForm.OPCLog.Info("Capability Res: " + theResNumber + " : New binding supported");
            else
                OpcForm.OPCLog.Info("Capability Res: " + theResNumber + " : New binding NOT supported");

            if ((theCapabilities & 0x00000010) != 0x0) // Bit 4 - LInt+ULint
                OpcForm.OPCLog.Info("Capability Res: " + theResNumber + " : LINT and ULINT variable type supported");
            else
                OpcForm.OPCLog.Info("Capability Res: " + theResNumber + " : LINT and ULINT variable type NOT supported");

            if ((theCapabilities & 0x00000020) != 0x0) // Bit 5 - Lreal
                OpcForm.OPCLog.Info("Capability Res: " + theResNumber + " : LREAL double precision variable type supported");
            else
                OpcForm.OPCLog.Info("Capability Res: " + theResNumber + " : LREAL double precision variable type NOT supported");

            if ((theCapabilities & 0x00000040) != 0x0) // Bit 6 - +resNumber
                OpcForm.OPCLog.Info("Capability Res: " + theResNumber + " : Extended resource information supported");
            else
                OpcForm.OPCLog.Info("Capability Res: " + theResNumber + " : Extended resource information NOT supported");

            if ((theCapabilities & 0x00000080) != 0x0) // Bit 7 - SOE
                OpcForm.OPCLog.Info("Capability Res: " + theResNumber + " : SOE service supported");
            else
                OpcForm.OPCLog.Info("Capability Res: " + theResNumber + " : SOE service NOT supported");

            if ((theCapabilities & 0x00000100) != 0x0) // Bit 8 - Modbus
                OpcForm.OPCLog.Info("Capability Res: " + theResNumber + " : Modbus service supported");
            else
                OpcForm.OPCLog.Info("Capability Res: " + theResNumber + " : Modbus service NOT supported");

            if ((theCapabilities & 0x00000200) != 0x0) // Bit 9 - NewBindingUpdate
                OpcForm.OPCLog.Info("Capability Res: " + theResNumber + " : New binding update behavior supported");
            else
                OpcForm.OPCLog.Info("Capability Res: " + theResNumber + " : New binding update behavior NOT supported");

            // The mask steps from 0x200 straight to 0x800, so bit 10 produces no line.
            if ((theCapabilities & 0x00000800) != 0x0) // Bit 11 - Optimised TIC
                OpcForm.OPCLog.Info("Capability Res: " + theResNumber + " : Optimised TIC supported");
            else
                OpcForm.OPCLog.Info("Capability Res: " + theResNumber + " : Optimised TIC NOT supported");

            if ((theCapabilities & 0x00001000) != 0x0) // Bit 12 - us cycle time
                OpcForm.OPCLog.Info("Capability Res: " + theResNumber + " : Microseconds cycle time supported");
            else
                OpcForm.OPCLog.Info("Capability Res: " + theResNumber + " : Microseconds cycle time NOT supported");

            if ((theCapabilities & 0x00002000) != 0x0) // Bit 13 - Enhanced On-Line-Change
                OpcForm.OPCLog.Info("Capability Res: " + theResNumber + " : Enhanced on-line-change supported");
            else
                OpcForm.OPCLog.Info("Capability Res: " + theResNumber + " : Enhanced on-line-change NOT supported");

            // Bit 14 is the last one tested. Higher bits produce no output.
            if ((theCapabilities & 0x00004000) != 0x0) // Bit 14 - IEC 61850
                OpcForm.OPCLog.Info("Capability Res: " + theResNumber + " : SRV61850 supported");
            else
                OpcForm.OPCLog.Info("Capability Res: " + theResNumber + " : SRV61850 NOT supported");
        }
        #endregion
    }
}

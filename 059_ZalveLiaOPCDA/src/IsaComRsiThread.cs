/*
 * Runs queued OPC requests against a target reached through one RSI stream and its binary reader,
 * as part of a partial comm-thread class. ExecuteIsaRequest takes the request at the head of
 * opcRequestVarList and sends it to a per-type handler, then completes it and removes it from the
 * list. Reads are gathered from a per-resource queue into one packet. Writes are batched from
 * consecutive entries of the request list. Both packet kinds stay within clientToServerMaxSize,
 * and both keep readAnswerCache in step with what was sent or received. Symbol reloads and
 * variable lock changes also run here, under the shared resource tables, the cache and the
 * request-list locks.
 */
using System;
using System.Collections;
using System.Net.Sockets;
using System.Diagnostics;

using Softing.OPCToolbox;
using System.IO.Ports;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Text;

namespace ZalveLia.OPC.DA
{
    /// <summary>
    /// Final Class for the RSI comm thread
    /// </summary>
    internal partial class IsaComRsiThread : IsaComThread
    {
        /// <summary>
        /// VoidChannel
        /// </summary>
        private const ushort ISA_RSI_INVALID_CHANNEL = 0xFFFF;
        /// <summary>
        /// IXDDebug resource
        /// </summary>
        private const uint ISA_SYSVA_RESMODE = 0x124;

        #region Class attributes

        /// <summary>
        /// Serial Port object in case of Serial communication
        /// </summary>   
        private SerialPort comSerial;
        /// <summary>
        /// The stream for reading and writing in a communication port
        /// </summary>
        private System.IO.Stream myRsiStream;
        /// <summary>
        /// The binay reader object to simplify reading from stream
        /// </summary>
        private System.IO.BinaryReader netRd;
        /// <summary>
        /// The channel number to dialogue with the remote host
        /// </summary>
        private ushort rsiChannelNumber_CMG;
        /// <summary>
        /// The IXD channel number to dialogue with the remote host
        /// </summary>
        private ushort rsiChannelNumber_IXD;
        /// <summary>
        /// The CRC of the target project as computed by the target agent before "ISaComRsiThread".
        /// We keep it as a timer, in order to monitor project changes.
        /// </summary>
        private uint targetRdcc;
        /// <summary>
        /// The load symbols object used by the RSI
        /// </summary>
        private Isa5Loader mySymbolLoader;
        /// <summary>
        /// Is True if the target is BigEndian 
        /// </summary>
        private bool targetIsBigEndian;

        /// <summary>
        /// ArrayList of Resource selected for the Zalvelia project
        /// </summary>
        private ArrayList resourceInProject;

        /// <summary>
        /// HashTable of the RSIChannel for each resource, the key is the resource number
        /// </summary>
        private Hashtable resourceRsiChannels;
        /// <summary>
        /// HashTable of the Read request list for each resource
        /// </summary>
        private Hashtable resourceReadRequestQueues;
        /// <summary>
        /// HashTable of the Resource state 
        /// </summary>
        private Hashtable resourceStates;
        /// <summary>
        /// HashTable of the name for each resource, the key is the resource number
        /// </summary>
        private Hashtable resourceNames;
        /// <summary>
        /// HashTable of the CRC mismatch for each resource, the key is the resource number
        /// </summary>
        private Hashtable resourceCrcMismatches;
        /// <summary>
        /// HashTable of capabilities for each resource, the key is the resource number
        /// </summary>
        private Hashtable resourceCapabilities;
        /// <summary>
        /// HashTable of the break points for each resource
        /// </summary>
        private Hashtable resourcesBreakpointList;


        /// <summary>
        /// The object to send a read request
        /// </summary>
        private RsiReadRequest myReadRequest;
        /// <summary>
        /// The object to send a write request
        /// </summary>
        private RsiWriteRequest myWriteRequest;
        /// <summary>
        /// The object to send a get lock list request
        /// </summary>
        private RsiLockGetList myGetLockList;

        /// <summary>
        /// The read answer cache
        /// </summary>
        private ReadRequestCache readAnswerCache;

        /// <summary>
        /// Record the communication average duration time
        /// </summary>
        private DurationStats messageDurationTime;

        /// <summary>
        /// The number of Read request
        /// </summary>
        private uint readRequestCount;
        /// <summary>
        /// The number of Write request
        /// </summary>
        private uint writeRequestCount;
        /// <summary>
        /// The number of other request
        /// </summary>
        private uint totalRequestCount;
        /// <summary>
        /// The number of variable in read request
        /// </summary>
        private uint readVariableCount;
        /// <summary>
        /// The number of variable in write request
        /// </summary>
        private uint writeVariableCount;
        /// <summary>
        /// The number of variable in other request
        /// </summary>
        private uint totalVariableCount;

        /// <summary>
        /// Indicate if the message box is already displayed
        /// </summary>
        private bool isMsgBoxDisplayed;
        /// <summary>
        /// The resource number to display
        /// </summary>
        private ushort myResNumberToDisplay;
        /// <summary>
        /// Choose to hide (to nobody's knowledge) or not a resource
        /// </summary>
        private bool hideMessageBox;
        ///<summary>
        /// Permit to change the resource status only every minutes (delayed status functionality)
        /// </summary>
        private byte halfMinuteCounter;

        /// <summary>
        /// Indicate if the management variables should be read.
        /// </summary>
        private bool managementVariableActivate;

        /// <summary>
        /// maximum read frequency from a client
        /// </summary>
        private int minimumClientRefreshRate;

        private uint resCrc;

        private netParamRSI rsiParameter;
        /// <summary>
        /// DescripteurEvenement.ini loaded from target
        /// </summary>
        private EventDescriptorFile myEventDescriptor;
        /// <summary>
        /// This variable allow us to know if the target is in debug mode or not.
        /// </summary>
        private int targetMode;
        /// <summary>
        /// Name of the project file currently downloaded
        /// </summary>
        private string currentDownloadedProjectFileName;
        /// <summary>
        /// Progress of the project file currently downloaded
        /// </summary>
        private float currentDownloadedProjectFilePercent;
        /// <summary>
        /// HashTable of the file names currently downloaded for each resource
        /// </summary>
        private Hashtable currentDownloadedResourceFileNames;
        /// <summary>
        /// HashTable of the download progress for each resource
        /// </summary>
        private Hashtable currentDownloadedResourceFilePercents;
        #endregion

        /// <summary>
        /// Win32 GetPrivateProfileString from kernel32 reads the value of key under section in the
        /// INI file at filePath. It copies that value into retVal, or copies def when the key is
        /// absent, and returns the number of characters copied. The size argument must not exceed
        /// the capacity of the StringBuilder passed in.
        /// </summary>
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString( string section, string key,
            string def, StringBuilder retVal, int size, string filePath);





        #region Methodes


        /// <summary>
        /// determine the type of request and execute one
        /// </summary>
        /// <param name="theRequest">The request to execute</param>
        private void ExecuteIsaRequest(IsaRequest theRequest)
        {
            // The resource number comes from the request's address space element. Number 0 skips
            // the state lookup below, so such requests keep the Invalid state and are always
            // executed.
            ushort resNumber = theRequest.AddressSpaceElement.IsaTargetResNb;
            IsaResourceState state = IsaResourceState.IsaResStateInvalid;

            if (resNumber > 0)
            {
                // The state is unboxed from resourceStates. Every nonzero resource number that
                // reaches this point needs an entry there, because casting a missing (null) entry
                // to the enum throws.
                state = (IsaResourceState)resourceStates[resNumber];
            }


            // While the resource is JustLaunched nothing happens at all. The request is neither
            // completed nor removed, and CommandStatus is not set back to IDLE, so the same
            // request is still at the head of opcRequestVarList for a later call.
            if (state != IsaResourceState.IsaResStateJustLaunched)
            {

                // The start time is taken before the switch, so the duration recorded for
                // CommElement items covers the whole handler, network exchange included.
                DateTime executeStartDate = DateTime.UtcNow;

                // Handlers whose return value is not assigned below leave this at S_OK. Only
                // handlers whose return is stored can put a failure code into the result completed
                // at the end.
                EnumResultCode response = EnumResultCode.S_OK;
                DateTime clientResponseStartTime;
                TimeSpan clientResponseDuration;



                // Each case calls one Execute handler. Several codes share a handler: both project
                // download codes, both breakpoint removal codes, and the five statistics codes.
                switch (theRequest.IsaTransactionType)
                {

                    case EtcpRequestCode.IsaWrite:
                        {
                            // Write takes no argument. ExecuteWriteRequest reads the head of
                            // opcRequestVarList itself, may batch the writes that follow it, and
                            // completes and removes all of them. That is why the common completion
                            // step below skips IsaWrite.
                            this.ExecuteWriteRequest();
                            break;
                        }
                    case EtcpRequestCode.IsaChangeLock:
                        {
                            response = ExecuteChangeLockRequest(theRequest);
                            break;
                        }
                    case EtcpRequestCode.IsaGetResourceRunningState:
                        {
                            ExecuteGetResourceRunningState(theRequest);
                            break;
                        }
                    case EtcpRequestCode.IsaIsResourceCrcMismatch:
                        {
                            ExecuteIsResourceCrcMismatch(theRequest);
                            break;
                        }
                    case EtcpRequestCode.IsaGetResourceCapabilities:
                        {
                            ExecuteGetResourceCapabilities(theRequest);
                            break;
                        }

                    case EtcpRequestCode.IsaGetResourceInfo:
                        {
                            ExecuteGetResourceInfo(theRequest);
                            break;
                        }
                    case EtcpRequestCode.IsaGetRunningCrc:
                        {
                            ExecuteGetRunningCrc(theRequest);
                            break;
                        }
                    case EtcpRequestCode.IsaGetRunningDate:
                        {
                            ExecuteGetRunningDate(theRequest);
                            break;
                        }
                    case EtcpRequestCode.IsaGetRunningVersion:
                        {
                            ExecuteGetRunningVersion(theRequest);
                            break;
                        }
                    case EtcpRequestCode.IsaGetPouInfo:
                        {
                            ExecuteGetPouInfo(theRequest);
                            break;
                        }
                    case EtcpRequestCode.IsaHotRestartFreeze:
                        {
                            response = ExecuteHotRestartFreeze(theRequest);
                            break;
                        }
                    case EtcpRequestCode.IsaHotRestartRestore:
                        {
                            response = ExecuteHotRestartRestore(theRequest);
                            break;
                        }
                    case EtcpRequestCode.IsaDownloadProject:
                        {
                            // Both download codes use ExecuteDownloadProject. The boolean is false
                            // here and true for IsaDownloadProjectAndSave just below.
                            response = ExecuteDownloadProject(theRequest, false);
                            break;
                        }
                    case EtcpRequestCode.IsaDownloadProjectAndSave:
                        {
                            response = ExecuteDownloadProject(theRequest, true);
                            break;
                        }
                    case EtcpRequestCode.IsaDownloadModification:
                        {
                            response = ExecuteDownloadModification(theRequest);
                            break;
                        }
                    case EtcpRequestCode.IsaDownloadSymbolTable:
                        {
                            response = ExecuteDownloadSymbolTable(theRequest);
                            break;
                        }
                    case EtcpRequestCode.IsaUploadFiles:
                        {
                            response = ExecuteUploadFiles(theRequest);
                            break;
                        }
                    case EtcpRequestCode.IsaSetToGetResourceBreakList:
                        {
                            response = ExecuteSetToGetBreakpointList(theRequest);
                            break;
                        }
                    case EtcpRequestCode.IsaGetResourceBreakList:
                        {
                            ExecuteGetBreakpointList(theRequest);
                            break;
                        }
                    case EtcpRequestCode.IsaSetCycleTime:
                        {
                            ExecuteSetCycleTime(theRequest);
                            break;
                        }
                    case EtcpRequestCode.IsaGetResourceCallStack:
                        {
                            ExecuteGetCallStack(theRequest);
                            break;
                        }
                    case EtcpRequestCode.IsaSetBreakpoint:
                        {
                            response = ExecuteSetBreakpoint(theRequest);
                            break;
                        }
                    // Removing one breakpoint and removing all of them reach the same handler,
                    // which must tell the two codes apart from the request itself.
                    case EtcpRequestCode.IsaRemoveAllBreakpoint:
                    case EtcpRequestCode.IsaRemoveBreakpoint:
                        {
                            response = ExecuteRemoveBreakpoint(theRequest);
                            break;

                        }
                    case EtcpRequestCode.IsaStepCommand:
                        {
                            response = ExecuteStepCommand(theRequest);
                            break;
                        }
                    case EtcpRequestCode.IsaRestoreResource:
                        {
                            response = ExecuteRestoreResource(theRequest);
                            break;
                        }
                    case EtcpRequestCode.IsaStartResource:
                        {
                            response = ExecuteStartResource(theRequest);
                            break;
                        }
                    case EtcpRequestCode.IsaStopResource:
                        {
                            response = ExecuteStopResource(theRequest);
                            break;
                        }
                    case EtcpRequestCode.IsaGetActiveResList:
                        {
                            ExecuteGetActiveResList(theRequest);
                            break;
                        }
                    case EtcpRequestCode.IsaGetStoredResList:
                        {
                            ExecuteGetStoredResList(theRequest);
                            break;
                        }
                    case EtcpRequestCode.IsaGetSystemEvents:
                        {
                            ExecuteGetSystemEvents(theRequest);
                            break;
                        }
                    case EtcpRequestCode.IsaCreateResource:
                        {
                            response = ExecuteCreateResource(theRequest);
                            break;
                        }
                    case EtcpRequestCode.IsaCustomCommand:
                        {
                            response = ExecuteCustomCommand(theRequest);
                            break;
                        }
                    case EtcpRequestCode.IsaIsTargetAlive:
                        {
                            ExecuteIsTargetAlive(theRequest);
                            break;
                        }
                    case EtcpRequestCode.IsaKillResource:
                        {
                            response = ExecuteKillResource(theRequest);
                            break;
                        }
                    case EtcpRequestCode.IsaLoadSymbols:
                        {
                            response = ExecuteLoadSymbols(theRequest);
                            break;
                        }
                    case EtcpRequestCode.IsaStorageCleanup:
                        {
                            response = ExecuteStorageCleanup(theRequest);
                            break;
                        }
                    case EtcpRequestCode.IsaDownloadUserFiles:
                        {
                            response = ExecuteDownloadUserFiles(theRequest);
                            break;
                        }
                    case EtcpRequestCode.IsaGetStoredCrc:
                        {
                            ExecuteGetStoredCrc(theRequest);
                            break;
                        }
                    case EtcpRequestCode.IsaGetStoredDate:
                        {
                            ExecuteGetStoredDate(theRequest);
                            break;
                        }
                    case EtcpRequestCode.IsaGetStoredVersion:
                        {
                            ExecuteGetStoredVersion(theRequest);
                            break;
                        }
                    case EtcpRequestCode.IsaDownloadNetworkConf:
                        {
                            response = ExecuteDownloadNetworkConf(theRequest);
                            break;
                        }
                    case EtcpRequestCode.IsaChangePassword:
                        {
                            response = ExecuteChangePassword(theRequest);
                            break;
                        }
                    case EtcpRequestCode.IsaCheckPassword:
                        {
                            response = ExecuteCheckPassword(theRequest);
                            break;
                        }
                    #region comm Statistics
                    // The average, maximum and minimum time, the message count and the
                    // pending-request code are all answered by ExecuteStatisticRequest.
                    case EtcpRequestCode.IsaCommAverageTime:
                    case EtcpRequestCode.IsaCommMaxTime:
                    case EtcpRequestCode.IsaCommMinTime:
                    case EtcpRequestCode.IsaCommNumber:
                    case EtcpRequestCode.IsaScheduledOthersRequestsPending:
                        {
                            ExecuteStatisticRequest(theRequest);
                            break;
                        }
                    #endregion
                    default:
                        {
                            // An unknown code is only logged. The request still reaches the
                            // completion step with S_OK and is removed from the list like any
                            // handled request.
                            OpcForm.OPCLog.Error("isaComRsiThread: This Request is unknown:" + theRequest.AddressSpaceElement.ItemId + "  Type=" + theRequest.TransactionType);
                            break;
                        }
                }

                //Start comm element if needed
                if (theRequest.AddressSpaceElement.CommElement)
                {
                    // Only elements flagged CommElement add their handling time to
                    // messageDurationTime, with a weight of 1.
                    clientResponseStartTime = DateTime.UtcNow;
                    clientResponseDuration = clientResponseStartTime - executeStartDate;
                    // TimeSpan.Milliseconds is the millisecond component (0 to 999), not the
                    // total, so a handler taking 1.2 s adds 200 here.
                    messageDurationTime.Add((uint)clientResponseDuration.Milliseconds, 1);
                }

                //The Answer is done in ReadRequest and write Request !
                if (theRequest.IsaTransactionType != EtcpRequestCode.IsaWrite)
                {
                    // For every non-write type the result is stored, Complete signals the client,
                    // and index 0 is removed. This relies on the executed request still being the
                    // head of opcRequestVarList.
                    theRequest.Result = response;
                    theRequest.Complete();
                    this.opcRequestVarList.RemoveAt(0);
                }
                // Reset to IDLE after every executed request, writes included, so the thread is
                // free to take the next command.
                this.opcRequestVarList.CommandStatus = ThreadCommandStatus.IDLE;
            }
        }

        /// <summary>
        /// Execute a read request with all variable in the read queue for the resource
        /// </summary>
        /// <param name="theResource">the selected resource number</param>
        /// <returns>True if there is an overlap in the read buffer</returns>
        private bool ExecuteReadRequest(ushort theResource, ref int variableCountInPacket, ref bool stillReadRequestToDo)
        {
            // Variables for this packet are keyed by VA. When the same VA is queued twice, only
            // the first entry is kept and sent, so variableCountInPacket counts distinct VAs.
            Hashtable readRequestedVariable = new Hashtable();
            ushort myRequestedResourceNumber;
            ReadWriteRequest myVar, myReadVar, firstReq;
            ReadRequestList myReadRequestList;
            uint readBlockSize;

            ushort sourceResource;
            uint varOffset = 0;
            bool overlapReceiveReadBlockResult = false;
            stillReadRequestToDo = false;

            // The head is read at index 0 without the lock. The caller must pass a resource whose
            // queue exists and holds at least one entry. The head gives the source resource and
            // the VA logged on error.
            myReadRequestList = (ReadRequestList)resourceReadRequestQueues[theResource];
            myVar = ((ReadRequestList)resourceReadRequestQueues[theResource])[0];
            myRequestedResourceNumber = myVar.ResourceNumber;
            sourceResource = myRequestedResourceNumber;
            varOffset = myVar.VA;


            // State and channel are unboxed from their tables, so both tables need an entry for
            // sourceResource.
            IsaResourceState myResourceSate = (IsaResourceState)resourceStates[sourceResource];
            ushort myRSIChannel = (ushort)resourceRsiChannels[sourceResource];
            variableCountInPacket = 0;

            // This branch is taken when the target is not running or the resource is in any state
            // other than Started. No packet is sent, and the queued reads of this resource are
            // failed locally in the cache instead.
            if ((!this.targetRunning) || (myResourceSate != IsaResourceState.IsaResStateStarted) || (myResourceSate == IsaResourceState.IsaResStateLinkLost))
            {
                bool lockTaken = false;
                try
                {
                    // The queue lock is held for the whole drain, so entries added by other
                    // threads cannot interleave with the RemoveAt calls below.
                    System.Threading.Monitor.Enter(myReadRequestList.AcquireLock(), ref lockTaken);
                    do
                    {
                        string variableAddressKey = GetDualKey(myVar.ResourceNumber, myVar.VA);

                        // An entry with VA 0xFAFAFAFA ends the drain and is left in the queue. The
                        // return is false because nothing in this branch sets the overlap flag.
                        if (myVar.VA == 0xFAFAFAFA)
                        {
                            return overlapReceiveReadBlockResult;
                        }

                        // Only entries already in the cache change. They become
                        // BAD_OUT_OF_SERVICE, no longer pending, timestamped now, and are written
                        // back under the same key.
                        if (this.readAnswerCache.IsInCacheRVA(variableAddressKey) == true)
                        {
                            myReadVar = this.readAnswerCache[variableAddressKey];

                            myReadVar.Quality = EnumQuality.BAD_OUT_OF_SERVICE;
                            myReadVar.IsRequestPending = false;
                            myReadVar.Timestamp = DateTime.UtcNow;
                            this.readAnswerCache[variableAddressKey] = myReadVar;
                        }

                        // Every drained entry leaves the queue, whether it was cached or not.
                        myReadRequestList.RemoveAt(0);

                        if (myReadRequestList.Count > 0)
                        {
                            myVar = myReadRequestList[0];
                            // The drain goes on while the new head has the same resource number as
                            // the first entry. An empty queue ends it through the null check.
                            myRequestedResourceNumber = myVar.ResourceNumber;
                        }
                        else
                        {
                            myVar = null;
                            myRequestedResourceNumber = 0;
                        }
                    }
                    while ((myVar != null) && (myRequestedResourceNumber == sourceResource));
                }
                finally
                {
                    if (lockTaken) System.Threading.Monitor.Exit(myReadRequestList.AcquireLock());
                }

                // Always false here, since no packet was built.
                return overlapReceiveReadBlockResult;
            }
            else
            {
                // First request is sent from here
                ushort readVariableInPacket = 0;

                // The packet size starts at 22 bytes: the 18 added here plus the 4 for the time
                // stamp just below. Each accepted variable then adds 9 bytes of descriptor plus
                // its asked size, so two 4-byte variables bring it to 22 + 13 + 13 = 48.
                readBlockSize = 16 + 2; //4(time-stamp) + 2(variable count) + 4(CRC)

                //Start of timeStamp
                readBlockSize += 4;

                // readProcess keeps the gathering loop running and nbAttempt counts its passes.
                // buildPacketProcess marks a full packet, and schedulerReadRequestToDo marks that
                // the 0xFAFAFAFA entry reached the head.
                bool readProcess = true;
                Int32 nbAttempt = 0;
                bool buildPacketProcess = false;
                bool schedulerReadRequestToDo = false;


                // The loop makes at most two passes. The first takes what is queued. If nothing
                // stopped it, the thread sleeps 30 ms and a second pass takes entries that arrived
                // meanwhile, after which the loop always ends. With an empty queue the second pass
                // does not start.
                while ((readProcess == true) && (myReadRequestList.Count >= 1))
                {
                    buildPacketProcess = false;
                    bool lockTaken1 = false;

                    try
                    {
                        System.Threading.Monitor.Enter(myReadRequestList.AcquireLock(), ref lockTaken1);
                        // Under the queue lock, entries are taken from the head until the queue is
                        // empty, the marker entry appears, or the packet is full.
                        while ((myVar != null) && (myRequestedResourceNumber == sourceResource))
                        {
                            if (myReadRequestList.Count <= 0)
                            {
                                break;
                            }
                            else
                            {
                                myVar = myReadRequestList[0];
                                myRequestedResourceNumber = myVar.ResourceNumber;

                                if (myVar.VA == 0xFAFAFAFA)
                                {
                                    schedulerReadRequestToDo = true;
                                    break;
                                }

                                // The asked size is 255 for every string, and anything under 4 is
                                // raised to 4. For example, a 1-byte value asks for 4 and an
                                // 8-byte value asks for 8.
                                uint sizeInAskedPacket = myVar.Size;
                                if (myVar.Type == IsaVariableIXLSimpleType.IsaString)
                                {
                                    sizeInAskedPacket = 255;
                                }
                                if (sizeInAskedPacket < 4) sizeInAskedPacket = 4;

                                // The size test adds only this variable's asked size, not its
                                // 9-byte descriptor, to the current block size.
                                uint sizeOfReadRequest = readBlockSize + sizeInAskedPacket;

                                //After adding his size, the current Packet was too big, so stop now,
                                //left variable in the GoodReadRequestQueue for next Packet ...
                                //The 13 value prevent counter fill exception !
                                if ((sizeOfReadRequest > (clientToServerMaxSize - 13)) ||
                                    (readVariableInPacket >= 65534))
                                {
                                    // Returning true tells the caller the packet filled before the
                                    // queue was emptied.
                                    overlapReceiveReadBlockResult = true;
                                    buildPacketProcess = true;
                                    break;
                                }
                                readVariableInPacket++;



                                // A fresh entry carries only type, resource, VA and the adjusted
                                // size. Its Value and Quality are read back into the cache in the
                                // finally block after the send.
                                myReadVar = new ReadWriteRequest(myVar.Type, myVar.ResourceNumber);
                                myReadVar.VA = myVar.VA;
                                myReadVar.Size = sizeInAskedPacket;
                                myReadVar.ResourceNumber = myVar.ResourceNumber;

                                if (readRequestedVariable.Contains(myReadVar.VA) != true)
                                {
                                    OpcForm.OPCLog.Debug("IsaComResThread: Reading VA :" + myReadVar.VA);
                                    readRequestedVariable.Add(myReadVar.VA, myReadVar);
                                }

                                // varOffset holds the VA of the first variable in the packet and
                                // is only used in the error logs below.
                                if (readVariableInPacket == 1)
                                {
                                    varOffset = myVar.VA;
                                }

                                readBlockSize += 9; // variable type + VA + size
                                readBlockSize += sizeInAskedPacket;  //we need to place size specifier on the "Read Packet"  

                                // An entry leaves the queue only once it is accepted into the
                                // packet. One rejected for size stays first in line for the next
                                // packet.
                                myReadRequestList.RemoveAt(0);
                            }
                        }
                    }
                    finally
                    {
                        if (lockTaken1) System.Threading.Monitor.Exit(myReadRequestList.AcquireLock());
                    }

                    // On a full packet, stillReadRequestToDo is raised when entries remain, so the
                    // caller knows another call is needed for this resource.
                    if (buildPacketProcess == true)
                    {
                        if (myReadRequestList.Count >= 1)
                        {
                            stillReadRequestToDo = true;
                        }
                        readProcess = false;
                    }
                    else if (myRequestedResourceNumber != sourceResource)
                    {
                        // The head belongs to another resource: gathering stops without raising
                        // stillReadRequestToDo.
                        readProcess = false;
                    }
                    else if (schedulerReadRequestToDo == true)
                    {
                        // The marker entry is at the head and still in the queue: gathering stops
                        // with the variables collected so far.
                        readProcess = false;
                    }
                    // Does we need to wait for this loop or go to another resource ?
                    else if (nbAttempt >= 1)
                    {
                        // End of the second pass. Entries that arrived after it are flagged for
                        // another call.
                        if (myReadRequestList.Count >= 1)
                        {
                            stillReadRequestToDo = true;
                        }
                        readProcess = false;
                    }
                    else
                    {
                        // The first pass ended with the queue empty and no stop condition. The 30
                        // ms wait lets more reads queue up and join the same packet.
                        System.Threading.Thread.Sleep(30);
                    }
                    nbAttempt++;

                }


                try
                {
                    DateTime startDate = DateTime.UtcNow;
                    // variableCountInPacket counts distinct VAs. The readVariableInPacket total
                    // added to readVariableCount below also counts duplicates.
                    variableCountInPacket = readRequestedVariable.Count;

                    // The whole dictionary goes out in one SendRequest on the resource's RSI
                    // channel. Values and qualities are expected back in the same entries.
                    if (myReadRequest.SendRequest(this.myRsiStream, this.netRd, readRequestedVariable,
                        sourceResource, myRSIChannel) == false)
                    {
                        //If the communication problem it can be a reset !
                        if (Enum.IsDefined(typeof(IsaReturnedCheck), myReadRequest.RetCheck) == true)
                        {
                            OpcForm.OPCLog.Error("IsaComResThread thread : READ ERROR (no exception) with the target, Res:" + sourceResource
                                + " VA:" + varOffset + ", RC: " + myReadRequest.RetCheck);
                        }
                        else
                        {
                            OpcForm.OPCLog.Error("IsaComResThread thread : READ ERROR (no exception) with the target, Res:" + sourceResource
                                + " VA:" + varOffset + ", UNKNOWN RC = " + (byte)myReadRequest.RetCheck);
                        }
                        // After a failed read the resource is set to NotRunning. Later calls for
                        // it then take the first branch, marking cached entries out of service,
                        // until its state is changed elsewhere.
                        resourceStates[sourceResource] = IsaResourceState.IsaResStateNotRunning;
                    }
                    // The request counters grow whether or not the send succeeded.
                    readRequestCount += 1;
                    readVariableCount += readVariableInPacket;

                    DateTime timeAfterVarCopy = DateTime.UtcNow;
                    TimeSpan readRequestDuration = timeAfterVarCopy - startDate;
                    messageDurationTime.Add((uint)readRequestDuration.Milliseconds, 1);

                    return overlapReceiveReadBlockResult;
                }
                catch (System.Exception e)
                {
                    // Only the exception's hash code is logged, then the exception is rethrown.
                    // The finally block below still updates the cache.
                    OpcForm.OPCLog.Error("ExecuteReadRequest : Exception:" + e.GetHashCode());
                    throw;
                }
                finally
                {
                    // The Value and Quality of every requested variable are copied into its cache
                    // entry, whether the send succeeded, returned false or threw. VAs missing from
                    // the cache are skipped, and each updated entry is stamped now and marked not
                    // pending.
                    ICollection readRequestedVariableValue = readRequestedVariable.Values;

                    foreach (ReadWriteRequest readVariableElement in readRequestedVariableValue)
                    {
                        string variableAddressKey = GetDualKey(readVariableElement.ResourceNumber, readVariableElement.VA);


                        if (this.readAnswerCache.IsInCacheRVA(variableAddressKey) == true)
                        {
                            myReadVar = this.readAnswerCache[variableAddressKey];
                            myReadVar.Value = readVariableElement.Value;
                            myReadVar.Quality = readVariableElement.Quality;
                            myReadVar.IsRequestPending = false;
                            myReadVar.Timestamp = DateTime.UtcNow;

                            this.readAnswerCache[variableAddressKey] = myReadVar;
                        }
                    }
                }

            }

        }


        /// <summary>
        /// Execute a write request with all variable in the write queue with a size smaller than the buffer size.
        /// </summary>
        private void ExecuteWriteRequest()
        {

            // The head of opcRequestVarList is the first write of the batch. ExecuteIsaRequest
            // calls this method only when the head is an IsaWrite.
            IsaRequest myRequest = this.opcRequestVarList[0];

            // Readiness is checked once, for the head's resource. Every request batched below must
            // share that resource.
            if (IsReadyToExecute(myRequest, myRequest.AddressSpaceElement.IsaTargetResNb) == true)
            {
                ReadWriteRequest myVar, wrVar, rdVar;
                uint varAddress, sizeOfWriteRequest;
                bool badConfig;
                Hashtable writeRequestedVariable = new Hashtable();
                ushort myRequestedResourceNumber, sourceResource, requestedRSIChannel;
                bool serverErrorExcp, serverWarningExcp;
                uint resourceCapabilitiesValue;
                int i;


                myVar = null;
                badConfig = false;
                // The resource and its RSI channel come from the head request. resourceRsiChannels
                // needs an entry for it or the unboxing cast throws.
                myRequestedResourceNumber = myRequest.AddressSpaceElement.IsaTargetResNb;
                sourceResource = myRequestedResourceNumber;
                OpcForm.OPCLog.Debug("isaComRsiThread: WRITE variable,  Res:" + myRequestedResourceNumber);
                requestedRSIChannel = (ushort)resourceRsiChannels[sourceResource];

                // Bit field elements are built with ElementOriginalType instead of
                // IsaVarIXLSimpleType. Both kinds are keyed by the element's VA.
                if (myRequest.AddressSpaceElement.isBitField == true)
                {
                    myVar = new ReadWriteRequest(myRequest.AddressSpaceElement.ElementOriginalType, sourceResource);
                }
                else
                {
                    myVar = new ReadWriteRequest(myRequest.AddressSpaceElement.IsaVarIXLSimpleType, sourceResource);
                }
                myVar.VA = myRequest.AddressSpaceElement.IsaVarVa;

                // EnterValueToWriteInRequest is called for every variable, and a bad value anywhere
                // in the batch sets badConfig.
                badConfig = EnterValueToWriteInRequest(myRequest, myVar, writeRequestedVariable);

                if (writeRequestedVariable.Contains(myVar.VA) != true)
                {
                    writeRequestedVariable.Add(myVar.VA, myVar);
                }

                // Counts the requests in the batch, the head included. The answering loop below
                // removes exactly this many entries from index 0.
                int variableCountInPacket = 1;

                // Same 22-byte header as read packets. To it is added the size
                // GetVariableBlockSize reports for each batched request.
                sizeOfWriteRequest = 16 + 2; //4(time-stamp) + 2(variable count) + 4(CRC)
                //Start of timeStamp
                sizeOfWriteRequest += 4;

                sizeOfWriteRequest += GetVariableBlockSize(myRequest);


                // Batching goes on while more entries follow in the list, the count limit holds,
                // and the size is within clientToServerMaxSize - 13.
                while ((this.opcRequestVarList.Count > variableCountInPacket) &&
                       (variableCountInPacket <= 65534) &&
                       (sizeOfWriteRequest <= (clientToServerMaxSize - 13)))
                {
                    myRequest = opcRequestVarList[variableCountInPacket];

                    // The batch holds only writes that follow one another from the head. For
                    // example, [write res1, write res1, read, write res1] gives a batch of 2,
                    // because a non-write, another resource, or a size over the bound ends it.
                    if ((myRequest.IsaTransactionType != EtcpRequestCode.IsaWrite) ||
                        (sourceResource != myRequest.AddressSpaceElement.IsaTargetResNb) ||
                        ((sizeOfWriteRequest + GetVariableBlockSize(myRequest)) > (clientToServerMaxSize - 13)))
                    {
                        break;//We read the same resource in for each queue
                    }
                    else
                    {
                        variableCountInPacket++;

                        if (myRequest.AddressSpaceElement.isBitField == true)
                        {
                            myVar = new ReadWriteRequest(myRequest.AddressSpaceElement.ElementOriginalType, sourceResource);
                        }
                        else
                        {
                            myVar = new ReadWriteRequest(myRequest.AddressSpaceElement.IsaVarIXLSimpleType, sourceResource);
                        }
                        myVar.VA = myRequest.AddressSpaceElement.IsaVarVa;

                        badConfig = EnterValueToWriteInRequest(myRequest, myVar, writeRequestedVariable) || badConfig;

                        if (writeRequestedVariable.Contains(myVar.VA) != true)
                        {
                            writeRequestedVariable.Add(myVar.VA, myVar);
                        }
                        else
                        {
                            // A later write to the same VA replaces the earlier one. Two writes to
                            // VA 100 with values 1 then 2 send only 2, and both requests get that
                            // last entry's quality when answered.
                            writeRequestedVariable[myVar.VA] = myVar;
                        }

                        sizeOfWriteRequest += GetVariableBlockSize(myRequest);
                    }
                }

                serverErrorExcp = false;
                serverWarningExcp = false;
                // When any value in the batch was bad, nothing is sent. Every batched request is
                // then answered with BAD_CONFIG_ERROR quality.
                if (badConfig == false)
                {
                    resourceCapabilitiesValue = (uint)resourceCapabilities[sourceResource];
                    // Capabilities are unboxed as uint per resource. Bit 0x4 sets the flag passed
                    // to SendRequest.
                    if ((resourceCapabilitiesValue & 0x4) != 0)
                    {
                        serverWarningExcp = true;
                    }
                    if (myWriteRequest.SendRequest(this.myRsiStream, this.netRd, writeRequestedVariable,
                        serverWarningExcp, sourceResource, requestedRSIChannel) == false)
                    {
                        OpcForm.OPCLog.Error("isaComRsiThread :  Res:" + sourceResource + ", ExecuteWriteRequest : WRITE ERROR with the target: "
                            + myWriteRequest.RetCheck);
                        // A failed send gives every request in the batch the failure code
                        // 0x80040005.
                        serverErrorExcp = true;
                    }
                }
                bool lockTaken = false;
                try
                {
                    // The list stays locked while the batch is answered and removed. This relies
                    // on the batched requests still being the first variableCountInPacket entries.
                    System.Threading.Monitor.Enter(this.opcRequestVarList.AcquireLock(), ref lockTaken);
                    try
                    {
                        myRequest.Result = EnumResultCode.S_OK;
                        for (i = 0; i < variableCountInPacket; i++)
                        {
                            // Index 0 is read on each pass because RemoveAt(0) shifts the next
                            // batched request to the head.
                            myRequest = this.opcRequestVarList[0];
                            varAddress = myRequest.AddressSpaceElement.IsaVarVa;
                            wrVar = (ReadWriteRequest)writeRequestedVariable[varAddress];
                            if (badConfig == true)
                            {
                                wrVar.Quality = EnumQuality.BAD | EnumQuality.BAD_CONFIG_ERROR;
                                OpcForm.OPCLog.Error("isaComRsiThread: WRITE BAD_CONFIG_ERROR");
                            }

                            // The client keeps the data it wrote but takes the quality from the
                            // entry sent under its VA, with a new timestamp.
                            myRequest.Value = new ValueQT(myRequest.Value.Data, wrVar.Quality, DateTime.UtcNow);

                            OpcForm.OPCLog.Debug("isaComRsiThread: WRITE updated for item:" + myRequest.AddressSpaceElement.ItemId +
                                                " value=" + myRequest.Value.Data + " quality=" + wrVar.Quality);

                            if (serverErrorExcp == true)
                            {
                                myRequest.Result = unchecked((EnumResultCode)((int)0x80040005L));
                            }
                            myRequest.Complete();
                            opcRequestVarList.RemoveAt(0);
                        }

                    }
                    catch (Exception e)
                    {
                        // An exception while answering is logged and a minidump tagged "1" is
                        // written. Requests of the batch not yet reached stay in the list.
                        OpcForm.OPCLog.Error("isaComRsiThread: Exception while answering OPC", e);
                        OpcCrashDump.CreateMiniDump(this.ToString() + "1");
                    }

                }
                finally
                {
                    if (lockTaken)
                        System.Threading.Monitor.Exit(this.opcRequestVarList.AcquireLock());
                }

                // The cache is touched only after a valid batch was sent without error, so the
                // cache never takes values the target did not accept.
                if ((badConfig == false) && (serverErrorExcp == false))
                {
                    bool lockTaken_ = false;

                    try
                    {
                        System.Threading.Monitor.Enter(readAnswerCache.AcquireLock(), ref lockTaken_);
                        try
                        {
                            ICollection ral = writeRequestedVariable.Values;

                            foreach (ReadWriteRequest cacheItem in ral)
                            {
                                string variableAddressKey = GetDualKey(cacheItem.ResourceNumber, cacheItem.VA);

                                if (this.readAnswerCache.IsInCacheRVA(variableAddressKey) == true)
                                {
                                    rdVar = readAnswerCache[variableAddressKey];

                                    // A locked cache entry keeps its cached value. Any other entry
                                    // takes the written value with GOOD quality right away,
                                    // without waiting for the next read.
                                    if (rdVar.IsLocked == false)
                                    {
                                        rdVar.Quality = EnumQuality.GOOD;
                                        rdVar.Value = cacheItem.Value;
                                        this.readAnswerCache[variableAddressKey] = rdVar;
                                    }

                                }
                                else
                                {
                                    // A VA not yet cached is inserted with GOOD quality and a size
                                    // of at least 4, the same minimum asked size the read packets
                                    // use.
                                    OpcForm.OPCLog.Debug("ExecuteWriteRequest: Adding in Read Cache: Write item at VA=" + cacheItem.VA);
                                    cacheItem.Quality = EnumQuality.GOOD;
                                    if (cacheItem.Size < 4)
                                    {
                                        cacheItem.Size = 4;
                                    }
                                    this.readAnswerCache.InsertRVA(cacheItem, cacheItem.ResourceNumber);
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            OpcForm.OPCLog.Error("isaComRsiThread: Exception while updating cache", e);
                            OpcCrashDump.CreateMiniDump(this.ToString() + "2");
                        }
                    }
                    finally
                    {
                        if (lockTaken_)
                            System.Threading.Monitor.Exit(this.readAnswerCache.AcquireLock());

                    }


                }


                // The write counters grow even when a bad value meant nothing was sent.
                writeRequestCount += 1;
                writeVariableCount += (uint)variableCountInPacket;
            }
            else
            {
                // When not ready, only the head request is failed and removed. The writes behind
                // it wait for their own dispatch.
                myRequest.Result = unchecked((EnumResultCode)((int)0x80040005L));
                myRequest.Complete();
                opcRequestVarList.RemoveAt(0);
            }
        }


        /// <summary>
        /// Execute a LoadSymbol Request
        /// </summary>
        /// <param name="theRequest">Request to execute</param>
        /// <returns>A result code</returns>
        private EnumResultCode ExecuteLoadSymbols(IsaRequest theRequest)
        {

            EnumResultCode result = EnumResultCode.S_OK;

            // Readiness is checked with resource number 0, not targetResource, before any reload.
            if (IsReadyToExecute(theRequest, 0) == true)
            {
                bool doIt = true;
                ushort targetResource = theRequest.AddressSpaceElement.IsaTargetResNb;

                // While the cache is in use, CacheIsInvalid is raised, and the code waits up to 5
                // s for CacheInvalidityAck, checking every minimumClientRefreshRate ms. A rate of
                // 500 allows about ten checks.
                if (readAnswerCache.CacheInUsage == true)
                {
                    readAnswerCache.CacheIsInvalid = true;
                    DateTime waitingCachedInvalidStart = DateTime.UtcNow;
                    TimeSpan ts = DateTime.UtcNow - waitingCachedInvalidStart;
                    while (!readAnswerCache.CacheInvalidityAck && (ts.TotalSeconds < 5))
                    {
                        System.Threading.Thread.Sleep(this.minimumClientRefreshRate);
                        ts = DateTime.UtcNow - waitingCachedInvalidStart;
                    }

                    if (readAnswerCache.CacheInvalidityAck)
                    {
                        OpcForm.OPCLog.Info("isaComRsiThread: Cache invalidation acknowledged");
                    }
                    else
                    {
                        // Without the acknowledgment, the reload is skipped and the request gets
                        // "Error". The cache is not reset, and CacheIsInvalid stays raised.
                        doIt = false;
                        OpcForm.OPCLog.Error("isaComRsiThread: Cache invalidation not acknowledged error");
                    }
                }

                if (doIt == true)
                {
                    bool lockTaken = false;

                    try
                    {
                        // The symbol loader lock is held only around the reload, whose result
                        // replaces doIt.
                        System.Threading.Monitor.Enter(mySymbolLoader.AcquireLock(), ref lockTaken);
                        doIt = mySymbolLoader.ReloadSymbolTableOfResource(hostName, targetResource);//we reload only the project symbols
                    }

                    finally
                    {
                        if (lockTaken)
                            System.Threading.Monitor.Exit(mySymbolLoader.AcquireLock());
                    }


                    // The cache is emptied and both flags cleared after every reload attempt,
                    // whether ReloadSymbolTableOfResource succeeded or not.
                    this.readAnswerCache.ResetCache();
                    this.readAnswerCache.CacheIsInvalid = false;
                    this.readAnswerCache.CacheInvalidityAck = false;

                }

                if (doIt == true)
                {
                    string resultData = "NoError";
                    // The outcome reaches the client both as a string value ("NoError" with GOOD,
                    // "Error" with BAD) and, on failure, as the result code 0x80040005.
                    theRequest.Value = new ValueQT(resultData, EnumQuality.GOOD, DateTime.UtcNow);
                    OpcForm.OPCLog.Info("isaComRsiThread: Res:" + targetResource + ", Symbols Reloaded successfully");

                }
                else
                {
                    string resultData = "Error";
                    theRequest.Value = new ValueQT(resultData, EnumQuality.BAD, DateTime.UtcNow);
                    result = unchecked((EnumResultCode)((int)0x80040005L));
                    OpcForm.OPCLog.Error("isaComRsiThread: Res:" + targetResource + ", Symbols Reload Error");
                }
            }
            else
            {
                // When not ready, only the failure code is returned; Value is left as the client
                // sent it.
                result = unchecked((EnumResultCode)((int)0x80040005L));
            }

            return result;
        }

        /// <summary>
        /// Execute a Read lock Request
        /// </summary>
        /// <param name="theRequest">The request to execute</param>
        /// <returns>A result code</returns>
        private EnumResultCode ExecuteChangeLockRequest(IsaRequest theRequest)
        {
            EnumResultCode result = EnumResultCode.S_OK;

            if (IsReadyToExecute(theRequest, theRequest.AddressSpaceElement.IsaTargetResNb) == true)
            {
                // Value.Data must be a boolean: true locks and false unlocks. Any other type makes
                // this cast throw.
                bool lockValue = (bool)theRequest.Value.Data;
                ushort myRequestedResourceNumber = theRequest.AddressSpaceElement.IsaTargetResNb;
                // The channel is unboxed from resourceRsiChannels, which needs an entry for the
                // requested resource.
                ushort requestedRSIChannel = (ushort)resourceRsiChannels[myRequestedResourceNumber];

                if (lockValue == true)
                {
                    // INTERNAL memory uses the enhanced lock, which sends VA and IsaVarSize. Other
                    // memory kinds use the IO lock, which sends only the VA.
                    if (theRequest.AddressSpaceElement.IsaVarMemory == EnumIsaVarMemory.INTERNAL)
                    {
                        RsiLock myLock = new RsiLock();
                        if (myLock.SendIoLockEnh(this.myRsiStream, this.netRd, theRequest.AddressSpaceElement.IsaVarVa,
                            theRequest.AddressSpaceElement.IsaVarSize, myRequestedResourceNumber, requestedRSIChannel) == false)
                        {
                            // In each of the four branches the value echoes the requested lock
                            // state. Quality is BAD with failure code 0x80040005 when the send
                            // returns false, and GOOD otherwise.
                            theRequest.Value = new ValueQT(lockValue, EnumQuality.BAD, DateTime.UtcNow);
                            OpcForm.OPCLog.Error("isaComRsiThread: Res:" + myRequestedResourceNumber + ", LOCK ERROR: "
                                + myLock.RetCheck);
                            result = unchecked((EnumResultCode)((int)0x80040005L));
                        }
                        else
                        {
                            theRequest.Value = new ValueQT(lockValue, EnumQuality.GOOD, DateTime.UtcNow);
                            OpcForm.OPCLog.Debug("isaComRsiThread: Lock successfully, VA=" + theRequest.AddressSpaceElement.IsaVarVa);
                        }
                    }
                    else
                    {
                        RsiIoLock myLock = new RsiIoLock();
                        if (myLock.SendIoLock(this.myRsiStream, this.netRd, theRequest.AddressSpaceElement.IsaVarVa,
                            myRequestedResourceNumber, requestedRSIChannel) == false)
                        {
                            theRequest.Value = new ValueQT(lockValue, EnumQuality.BAD, DateTime.UtcNow);
                            OpcForm.OPCLog.Error("isaComRsiThread: Res:" + myRequestedResourceNumber + ", LOCK ERROR: "
                                + myLock.RetCheck);
                            result = unchecked((EnumResultCode)((int)0x80040005L));
                        }
                        else
                        {
                            theRequest.Value = new ValueQT(lockValue, EnumQuality.GOOD, DateTime.UtcNow);
                            OpcForm.OPCLog.Debug("isaComRsiThread: Res:" + myRequestedResourceNumber + ", Lock successfully, VA=" + theRequest.AddressSpaceElement.IsaVarVa);
                        }

                    }
                }
                else//Unlock
                {
                    // Unlocking mirrors locking: enhanced unlock with VA and size for INTERNAL
                    // memory, IO unlock with VA only otherwise.
                    if (theRequest.AddressSpaceElement.IsaVarMemory == EnumIsaVarMemory.INTERNAL)
                    {
                        RsiUnlock myLock = new RsiUnlock();
                        if (myLock.SendIoUnlockEnh(this.myRsiStream, this.netRd, theRequest.AddressSpaceElement.IsaVarVa, theRequest.AddressSpaceElement.IsaVarSize,
                            myRequestedResourceNumber, requestedRSIChannel) == false)
                        {
                            theRequest.Value = new ValueQT(lockValue, EnumQuality.BAD, DateTime.UtcNow);
                            OpcForm.OPCLog.Error("isaComRsiThread: Res:" + myRequestedResourceNumber + ", UNLOCK ERROR:"
                                + myLock.RetCheck);
                            result = unchecked((EnumResultCode)((int)0x80040005L));
                        }
                        else
                        {
                            theRequest.Value = new ValueQT(lockValue, EnumQuality.GOOD, DateTime.UtcNow);
                            OpcForm.OPCLog.Debug("isaComRsiThread: Unlock successfully, VA=" + theRequest.AddressSpaceElement.IsaVarVa);
                        }

                    }
                    else
                    {
                        RsiIoUnlock myLock = new RsiIoUnlock();
                        if (myLock.SendIoUnlock(this.myRsiStream, this.netRd, theRequest.AddressSpaceElement.IsaVarVa,
                            myRequestedResourceNumber, requestedRSIChannel) == false)
                        {
                            theRequest.Value = new ValueQT(lockValue, EnumQuality.BAD, DateTime.UtcNow);
                            OpcForm.OPCLog.Error("isaComRsiThread: Res:" + myRequestedResourceNumber + ", UNLOCK ERROR: "
                                + myLock.RetCheck);
                            result = unchecked((EnumResultCode)((int)0x80040005L));
                        }
                        else
                        {
                            theRequest.Value = new ValueQT(lockValue, EnumQuality.GOOD, DateTime.UtcNow);
                            OpcForm.OPCLog.Debug("isaComRsiThread: Res:" + myRequestedResourceNumber + ", Unlock successfully, VA=" + theRequest.AddressSpaceElement.IsaVarVa);
                        }
                    }
                }
            }
            else
            {
                // When not ready, only the failure code is returned; the request value is not
                // rewritten.
                result = unchecked((EnumResultCode)((int)0x80040005L));
            }

            return result;

        }
        #endregion
    }
}

/*
 * Serves OPC requests for one resource of a target over a dialog-based protocol, on a worker
 * thread whose body is Run. Run connects, starts the dialog, then loops: the command queue
 * (opcRequestVarList) goes before the read queue (opcReadRequestVarList), and when both are empty
 * it waits. ExecuteIsaRequest passes the queue head to a handler that answers through the
 * request's Value and quality, then completes and dequeues it; writes are the exception, because
 * ExecuteWriteRequest batches, completes and dequeues them itself. Reads are packed into
 * size-limited packets and their answers stored in the shared ReadAnswerCache, which successful
 * writes, lock refreshes and symbol reloads also update. A half-minute update polls resource state
 * and CRC, and downloads stream local files in packets bounded by both sides' buffer limits while
 * reporting progress to the management thread.
 */
namespace ZalveLia.OPC.DA
{
    using Softing.OPCToolbox;
    using Softing.OPCToolbox.Server;
    using System;
    using System.Collections;
    using System.Net.Sockets;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Threading;
    using System.Windows.Forms;

    /// <summary>
    /// The constructor builds instances without connecting, and all network work happens on the
    /// thread running Run. The fields fall into three groups. The first is the per-session link:
    /// stream, reader, and the read and write request objects, rebuilt or closed on every
    /// reconnect. The second is what the target reported at connect time: capabilities, RDCC, CRC,
    /// buffer sizes and resource state. The third is the statistics that the statistic requests
    /// read back. The shared collaborators are the command queue, the read queue, the read cache
    /// and the management thread passed to the constructor.
    /// </summary>
    internal class IsaComCipResThread : IsaComThread
    {
        /// <summary>
        /// Overload detection on the command queue uses two thresholds. The error is logged when
        /// the queue first exceeds 1000 entries, and the flag clears only once the queue falls
        /// below 500, so a queue swinging between 990 and 1010 logs once rather than on every pass.
        /// Run also passes MAX_FOR_QUEUE_TOO_BIG to Thread.Sleep as the pause, in milliseconds,
        /// before reconnecting.
        /// </summary>
        private const int HYSTERESIS_FOR_QUEUE_TOO_BIG = 500;
        private const int MAX_FOR_QUEUE_TOO_BIG = 1000;
        /// <summary>
        /// System VA of the resource mode byte. PutResourceToFrozenMode and
        /// PutResourceToRealTimeMode write it, and ExecuteHotRestartRestore places its check and
        /// restore between those two writes.
        /// </summary>
        private const uint ISA_SYSVA_RESMODE = 0x124;

        // Thread information
        private string breakpointList = "";
        private TcpClient ixlClient;

        /// <summary>
        /// Connect answer frame, recreated by ConnectToCommunicationChannel on every connection
        /// attempt. ConnectToLogicalModule reads its DialogVersion when sending the start-dialog
        /// request, so the channel step must run first.
        /// </summary>
        private CipConnectAnswerFrame myRxConnect;

        /// <summary>
        /// Resource number on the target. It is sent in start-dialog, resource info, POU info and
        /// upload requests. It is also the key in the management thread's download progress tables
        /// and is formatted with three digits into uploaded file names.
        /// </summary>
        private ushort resourceNumber;
        /// <summary>
        /// Gate for target work. ConnectToLogicalModule sets it to Started after a successful start
        /// dialog. State queries (get-state, start, stop, restore, the half-minute update)
        /// overwrite it with the target's answer, a failed read sets NotRunning, and Run's finally
        /// resets it to NotRunning. Reads need exactly Started, while writes and most commands are
        /// refused only on NotRunning.
        /// </summary>
        private IsaResourceState resourceState;
        /// <summary>
        /// True only when the running resource CRC matched resCrc at connect time, and
        /// HalfMinuteUpdate clears it when the CRC changes. While it is false, reads and writes
        /// answer BAD and RefreshLockFlag does nothing. The lock, hot-restart, breakpoint,
        /// call-stack, step and cycle-time handlers return the failure code at once.
        /// </summary>
        private bool targetHasMatchedVersion;
        /// <summary>
        /// Raised by HalfMinuteUpdate when the running resource CRC departs from resCrc, and
        /// reported to clients by ExecuteIsResourceCrcMismatch.
        /// </summary>
        private bool resourceCrcMismatch;
        /// <summary>
        /// Milliseconds. It is both the timeout of Run's idle wait on BlockThreadEvent and the
        /// sleep step of the cache-invalidation wait in ExecuteLoadSymbols and HalfMinuteUpdate.
        /// </summary>
        private int minimumClientRefreshRate;
        /// <summary>
        /// Overload latch for the command queue. Run sets and clears it with the two thresholds
        /// above so the overload error is logged once per episode.
        /// </summary>
        private bool isOtherRequestQueueTooBig;
        /// <summary>
        /// Set just before the message-box thread starts and cleared by DisplayMessageBox after the
        /// user closes the box, so HalfMinuteUpdate does not open a second box for this resource
        /// while one is showing.
        /// </summary>
        private bool isMsgBoxDisplayed;
        /// <summary>
        /// Stream and binary reader of the current session, passed to the Cip* send calls. Run's
        /// finally closes and nulls them so the next session starts from nothing.
        /// </summary>
        private NetworkStream myNetStream = null;
        private System.IO.BinaryReader netRd = null;
        private CipCommonHeader myRxHeader;
        private CipGenericAnswerBody myRxGeneric;
        //
        private CipReadRequest myReadRequest;
        /// <summary>
        /// Run recreates the read and write request objects at the top of each connection attempt
        /// and disposes them in its finally. Batched reads, batched writes, cycle-time writes and
        /// resource-mode writes all go through them.
        /// </summary>
        private CipWriteRequest myWriteRequest;
        /// <summary>
        /// Lock-list pager, created in ConnectToLogicalModule with the reduced server-to-client
        /// size and reused by RefreshLockFlag for every refresh during that session.
        /// </summary>
        private CipLockGetList myGetLockList;
        /// <summary>
        /// Management thread for the same target. It supplies the IP addresses, port, password,
        /// target mode and target name, and it owns the download progress hashtables. It also
        /// receives the capabilities this thread reads at connect; ExecuteSetCycleTime reads them
        /// back from it, and Run compares its secondary-IP flag with this thread's.
        /// </summary>
        private IsaComCipCmgThread myCmgThread;
        /// <summary>
        /// Symbol table loader. Reloads hold the object returned by its AcquireLock, so reloads
        /// from ExecuteLoadSymbols and HalfMinuteUpdate do not overlap.
        /// </summary>
        private Isa5Loader mySymbolLoader;
        //
        private bool managementVariableActivate;
        /// <summary>
        /// Byte order passed to GetRdccFromBinaryFile and GetModuleCrcFromBinaryFile when values
        /// are read out of the project's binary files.
        /// </summary>
        private bool targetIsBigEndian;
        /// <summary>
        /// Capability bitmask read in ConnectToLogicalModule. Its ISA_CAP_WRITE_WITHOUT_ANSWER bit
        /// becomes the writeWithoutAnswerSupported argument of every write send here.
        /// ExecuteGetResourceCapabilities returns the whole mask without asking the target again.
        /// </summary>
        private uint resCapabilities = 0;
        /// <summary>
        /// RDCC reported at connect. It decides whether buffer sizes are queried from the target.
        /// It also decides whether a modification download may go ahead: it must be at least the
        /// RDCC read from the project configuration file.
        /// </summary>
        private uint resRdcc = 0;
        /// <summary>
        /// Expected resource CRC, seeded from the constructor's rdcc argument. It is compared with
        /// the running CRC at connect and by HalfMinuteUpdate, which replaces it with the new CRC
        /// so that one change is handled only once.
        /// </summary>
        private uint resCrc = 0;
        /// <summary>
        /// From the parameters: suppresses the CRC-change message box.
        /// </summary>
        private bool hideMessageBox = false;
        /// <summary>
        /// Resource version from the capabilities answer; it is only logged here.
        /// </summary>
        private byte resVerMajor;
        private byte resVerMinor;
        /// <summary>
        /// Counts half-minute updates. Being a byte, it wraps from 255 to 0, and HalfMinuteUpdate
        /// skips that 0 when deciding whether to roll the per-minute statistics.
        /// </summary>
        private byte halfMinuteCounter;
        // statistics
        private DurationStats messageDurationTime;
        /// <summary>
        /// Running counters. Read and write variable counts include duplicate VAs that were sent
        /// once, and Run refreshes totalVariableCount as their sum after each read.
        /// </summary>
        private uint readRequestCount;
        private uint writeRequestCount;
        private uint totalRequestCount;
        private uint readVariableCount;
        private uint writeVariableCount;
        private uint totalVariableCount;
        /// <summary>
        /// Read queue filled from the OPC side. ExecuteReadRequest removes entries as it packs
        /// them. An entry carrying the lock-list VA is a marker that Run handles through
        /// RefreshLockFlag instead of reading it.
        /// </summary>
        private ReadRequestList opcReadRequestVarList;
        /// <summary>
        /// Read cache shared with the OPC side and keyed by VA. Reads and successful writes refresh
        /// it, and RefreshLockFlag sets IsLocked on its entries. Symbol reloads reset it after a
        /// handshake through CacheIsInvalid and CacheInvalidityAck.
        /// </summary>
        private ReadRequestCache ReadAnswerCache;
        /// <summary>
        /// Last custom command and its answer. ExecuteCustomCommand sends through it, and the three
        /// GetCustomCommand handlers return its ServerState, ReturnCode and ReturnCodeString
        /// without contacting the target.
        /// </summary>
        private CipCustomCommand lastCustomCommandResults;

        /// <summary>
        /// Win32 INI reader from kernel32. It copies the value of key in section of filePath into
        /// retVal, or def when the key is missing, and returns the number of characters copied.
        /// With def empty, a positive return therefore means the key was found with a value.
        /// DownloadModification and DownloadModificationForAgreement use it to read the RESULT
        /// section of the link report.
        /// </summary>
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section,
               string key,
               string def,
               StringBuilder retVal,
               int size,
               string filePath);

        /// <summary>
        /// Runs the command at the head of the command queue. It picks the handler from
        /// IsaTransactionType and records the elapsed time for comm-element items. For every type
        /// except IsaWrite it then stores the handler's result, completes the request and removes
        /// queue entry 0. Writes are left out because ExecuteWriteRequest completes and removes its
        /// own batch, which may cover several queued writes. The caller must pass
        /// opcRequestVarList[0], which Run does.
        /// </summary>
        private void ExecuteIsaRequest(IsaRequest theRequest)
        {
            EnumResultCode result = EnumResultCode.S_OK;
            // The start time is taken before dispatch, so the recorded duration covers the whole
            // handler, including every target exchange it makes.
            DateTime preMethodOfRequest = DateTime.UtcNow;
            switch (theRequest.IsaTransactionType)
            {
                // ExecuteWriteRequest reads the queue head itself instead of using theRequest, and
                // may also consume the write requests queued behind it.
                case EtcpRequestCode.IsaWrite:
                    ExecuteWriteRequest();
                    break;

                case EtcpRequestCode.IsaChangeLock:
                    result = ExecuteChangeLockRequest(theRequest);
                    break;

                // These getters return nothing, so result stays S_OK and the outcome reaches the
                // client only through the quality they set on Value.
                case EtcpRequestCode.IsaGetResourceRunningState:
                    ExecuteGetResourceRunningState(theRequest);
                    break;

                case EtcpRequestCode.IsaIsResourceCrcMismatch:
                    ExecuteIsResourceCrcMismatch(theRequest);
                    break;

                case EtcpRequestCode.IsaGetResourceCapabilities:
                    ExecuteGetResourceCapabilities(theRequest);
                    break;

                case EtcpRequestCode.IsaGetResourceInfo:
                    ExecuteGetResourceInfo(theRequest);
                    break;

                case EtcpRequestCode.IsaGetRunningCrc:
                    ExecuteGetRunningCrc(theRequest);
                    break;

                case EtcpRequestCode.IsaGetRunningDate:
                    ExecuteGetRunningDate(theRequest);
                    break;

                case EtcpRequestCode.IsaGetRunningVersion:
                    ExecuteGetRunningVersion(theRequest);
                    break;

                // The return value is not used here. A failed POU query shows up only as BAD
                // quality on the request's Value, while Result stays S_OK.
                case EtcpRequestCode.IsaGetPouInfo:
                    ExecuteGetPouInfo(theRequest);
                    break;

                case EtcpRequestCode.IsaHotRestartFreeze:
                    result = ExecuteHotRestartFreeze(theRequest);
                    break;

                case EtcpRequestCode.IsaHotRestartRestore:
                    result = ExecuteHotRestartRestore(theRequest);
                    break;

                case EtcpRequestCode.IsaCustomCommand:
                    result = ExecuteCustomCommand(theRequest);
                    break;

                case EtcpRequestCode.IsaGetCustomCommandServerState:
                    result = ExecuteGetCustomCommandServerState(theRequest);
                    break;

                case EtcpRequestCode.IsaGetCustomCommandReturnCode:
                    result = ExecuteGetCustomCommandReturnCode(theRequest);
                    break;

                case EtcpRequestCode.IsaGetCustomCommandReturnCodeString:
                    result = ExecuteGetCustomCommandReturnCodeString(theRequest);
                    break;

                // The flag becomes saveAfterDownload. With false, the link step (or the accept
                // step for modifications) clears SaveOptions.
                case EtcpRequestCode.IsaDownloadProject:
                    result = ExecuteDownloadProject(theRequest, false);
                    break;

                case EtcpRequestCode.IsaDownloadProjectAndSave:
                    result = ExecuteDownloadProject(theRequest, true);
                    break;

                case EtcpRequestCode.IsaDownloadModification:
                    result = ExecuteDownloadModification(theRequest, false);
                    break;

                case EtcpRequestCode.IsaDownloadModificationAndSave:
                    result = ExecuteDownloadModification(theRequest, true);
                    break;

                // The agreement variant transfers the modification without accepting it. A later
                // IsaDownloadedModificationAccept or IsaDownloadedModificationAcceptAndSave
                // request accepts it or cleans it.
                case EtcpRequestCode.IsaDownloadModificationForAgreement:
                    result = ExecuteDownloadModificationForAgreement(theRequest);
                    break;

                case EtcpRequestCode.IsaDownloadedModificationAccept:
                    result = ExecuteDownloadedModificationAccept(theRequest, false);
                    break;

                case EtcpRequestCode.IsaDownloadedModificationAcceptAndSave:
                    result = ExecuteDownloadedModificationAccept(theRequest, true);
                    break;

                case EtcpRequestCode.IsaDownloadSymbolTable:
                    result = ExecuteDownloadSymbolTable(theRequest);
                    break;

                case EtcpRequestCode.IsaUploadFiles:
                    result = ExecuteUploadFiles(theRequest);
                    break;

                // This request fetches the breakpoint list from the target into breakpointList.
                // IsaGetResourceBreakList only returns that stored text, so clients issue the two
                // in this order.
                case EtcpRequestCode.IsaSetToGetResourceBreakList:
                    result = ExecuteSetToGetBreakpointList(theRequest);
                    break;

                case EtcpRequestCode.IsaLoadSymbols:
                    result = ExecuteLoadSymbols(theRequest);
                    break;

                case EtcpRequestCode.IsaGetResourceBreakList:
                    result = ExecuteGetBreakpointList(theRequest);
                    break;

                case EtcpRequestCode.IsaSetCycleTime:
                    result = ExecuteSetCycleTime(theRequest);
                    break;

                case EtcpRequestCode.IsaGetResourceCallStack:
                    result = ExecuteGetCallStack(theRequest);
                    break;

                case EtcpRequestCode.IsaSetBreakpoint:
                    result = ExecuteSetBreakpoint(theRequest);
                    break;

                case EtcpRequestCode.IsaRemoveBreakpoint:
                case EtcpRequestCode.IsaRemoveAllBreakpoint:
                    result = ExecuteRemoveBreakpoint(theRequest);
                    break;

                case EtcpRequestCode.IsaStepCommand:
                    result = ExecuteStepCommand(theRequest);
                    break;

                case EtcpRequestCode.IsaRestoreResource:
                    result = ExecuteRestoreResource(theRequest);
                    break;

                case EtcpRequestCode.IsaSaveResourceCode:
                    result = ExecuteSaveResourceCode(theRequest);
                    break;

                case EtcpRequestCode.IsaStartResource:
                    result = ExecuteStartResource(theRequest);
                    break;

                case EtcpRequestCode.IsaStopResource:
                    result = ExecuteStopResource(theRequest);
                    break;

                // Statistic requests are answered from local counters without any target traffic.
                // IsRequestStatistic lists the same five codes.
                case EtcpRequestCode.IsaCommNumber:
                case EtcpRequestCode.IsaCommAverageTime:
                case EtcpRequestCode.IsaCommMaxTime:
                case EtcpRequestCode.IsaCommMinTime:
                case EtcpRequestCode.IsaScheduledOthersRequestsPending:
                    ExecuteStatisticRequest(theRequest);
                    break;

                // An unknown type is only logged. Result stays S_OK, so the request is still
                // completed and dequeued below.
                default:
                    OpcForm.OPCLog.Error("IsaComCipResThread: This Request is unknown:" + theRequest.AddressSpaceElement.ItemId +
                        "  Type=" + theRequest.TransactionType);
                    break;
            }
            // Only comm-element items feed the duration statistics that ExecuteStatisticRequest
            // later reports.
            if (theRequest.AddressSpaceElement.CommElement)
            {
                DateTime postMethodOfRequest = DateTime.UtcNow; // For OPC statistics
                TimeSpan diffMethodOfRequest = postMethodOfRequest - preMethodOfRequest;
                messageDurationTime.Add((uint)diffMethodOfRequest.Milliseconds, 1);
            }
            // if it's not an ISAWRITE, we have to set the result and remove the last request in the queue
            if (theRequest.IsaTransactionType != EtcpRequestCode.IsaWrite)
            {
                // The handler's result becomes the request's Result; handlers that return nothing
                // leave S_OK here.
                theRequest.Result = result;
                theRequest.Complete();
                // Index 0 is the request just handled, because Run passes opcRequestVarList[0] and
                // no non-write handler dequeues on its own.
                opcRequestVarList.RemoveAt(0);
            }
        }

        /// <summary>
        /// Builds one batched read from the head of the read queue and copies the answers into the
        /// cache. It returns true when the packet filled up, meaning more requests may be waiting.
        /// Through the refs it reports how many distinct VAs were sent and whether entries are
        /// left. A VA requested twice is packed once, and a lock-list marker at the head stops
        /// packing so Run can service it. When the target is not readable, the queue is drained
        /// instead and cached values are marked BAD.
        /// </summary>
        private bool ExecuteReadRequest(ref int variableCountInPacket, ref bool stillReadRequestToDo)
        {
            ReadWriteRequest nextRequest;
            ReadWriteRequest theReadVariable;
            DateTime preMethodOfRequest = DateTime.UtcNow; // For OPC statistics
            uint totalPacketSize = 0;
            // Distinct VAs of this packet, keyed by VA. It is what gets sent and what the finally
            // block copies back into the cache.
            Hashtable onlyOneInstanceRequestList = new Hashtable();
            uint theFirstVA = 0, variableBlockSize = 0;
            bool pollingRateTooSmall = false;

            // Both ref values are reset first, so every early return reports "nothing sent,
            // nothing left".
            stillReadRequestToDo = false;	// To know if we can reread quickely
            variableCountInPacket = 0;
            // Reads need a live connection, a matching resource CRC and exactly the Started state.
            // Anything else empties the queue without any target traffic.
            if (!targetRunning || !targetHasMatchedVersion || resourceState != IsaResourceState.IsaResStateStarted)
            {
                ReadWriteRequest badValue;
                lock (opcReadRequestVarList.AcquireLock())
                {
                    while (opcReadRequestVarList.Count > 0)
                    {
                        nextRequest = opcReadRequestVarList[0];
                        // A lock-list marker stops the drain and stays queued together with
                        // everything behind it. Run finds it at the head on its next pass and
                        // handles it.
                        if (nextRequest.VA == (uint)IsaPredefinedVariableAddresses.IsaPreDefVaLockGetList)
                        {

                            return pollingRateTooSmall;
                        }
                        else
                        {
                            // Only VAs already in the cache get the BAD, OUT_OF_SERVICE answer;
                            // requests for uncached VAs are simply dropped. Clearing
                            // IsRequestPending means the entry no longer shows a pending request.
                            if (ReadAnswerCache.IsInCacheVA(nextRequest.VA) == true)
                            {
                                badValue = ReadAnswerCache[nextRequest.VA];
                                badValue.Quality = EnumQuality.BAD | EnumQuality.OUT_OF_SERVICE;
                                badValue.IsRequestPending = false;
                                ReadAnswerCache[nextRequest.VA] = badValue; // and give him the bad response
                            }
                        }
                        opcReadRequestVarList.RemoveAt(0);
                    }
                }
                return pollingRateTooSmall;
            }

            /* header is messageHeader(8) == 8 bytes
            * + numberOfVariableRequest(2) == 2 bytes
            * + IxlResponse(1) == 2 bytes
            * + numberOfVariable * (size of a variable block)~13 bytes */
            ushort numberOfVA = 0;
            // The packet starts at 8 + 2 + 1 = 11 bytes of header before any variable is added.
            totalPacketSize = 8;     //messageHeader
            totalPacketSize += 2;    //number of variable
            totalPacketSize += 1;    //IxlResponse
            bool packetSizeHasNotReachedMaximum = true;
            int count = 0;
            bool opcRequestIsLock = false;
            bool spareRequestIsLock = false;
            // At most two packing passes run. If the first pass emptied the queue without filling
            // the packet, the thread sleeps 30 ms so more requests can arrive and packs once more.
            // A full packet or a lock marker ends packing at once.
            while (packetSizeHasNotReachedMaximum && opcReadRequestVarList.Count >= 1)
            {
                lock (opcReadRequestVarList.AcquireLock())
                {
                    // Entries are inspected and removed under the queue's lock, one at a time from
                    // the head.
                    while (opcReadRequestVarList.Count >= 1)
                    {
                        nextRequest = opcReadRequestVarList[0];
                        if (nextRequest.VA == (uint)IsaPredefinedVariableAddresses.IsaPreDefVaLockGetList)
                        {
                            opcRequestIsLock = true;
                            break;
                        }
                        else
                        {
                            // compute the size of the new request
                            variableBlockSize = nextRequest.Size;
                            // Each variable reserves its value size. Strings reserve 255 bytes,
                            // and anything smaller than 4 bytes is rounded up to 4, so a 1-byte
                            // BOOL counts as 4.
                            if (nextRequest.Type == IsaVariableIXLSimpleType.IsaString)
                            {
                                variableBlockSize = 255;
                            }
                            if (variableBlockSize < 4)
                            {
                                variableBlockSize = 4;
                            }
                            uint possibleTotalPacketSize = totalPacketSize + variableBlockSize;
                            // The limit keeps 13 bytes spare under clientToServerMaxSize and keeps
                            // the count below 0xFFFE. With the limit at 961 (974 − 13) and 11
                            // bytes used, a 4-byte variable passes because 15 ≤ 961, and the total
                            // becomes 11 + 9 + 4 = 24.
                            if (possibleTotalPacketSize > clientToServerMaxSize - 13 || numberOfVA >= 0xFFFE)
                            {
                                // we exit the loop because we have already got all variables
                                packetSizeHasNotReachedMaximum = false;
                                break;
                            }
                            else // Get var is ok
                            {
                                // numberOfVA counts every accepted request, duplicates included,
                                // and feeds readVariableCount. The packet itself carries each VA
                                // once.
                                numberOfVA = (ushort)(numberOfVA + 1);
                                // it's a good request, we can add it in the ReadVarList
                                theReadVariable = new ReadWriteRequest(nextRequest.Type);
                                theReadVariable.VA = nextRequest.VA;
                                theReadVariable.Size = variableBlockSize;
                                // A second request for a VA already in this packet is taken off
                                // the queue but not sent again. Both requests are served by the
                                // same cache entry once the answer arrives.
                                if (!onlyOneInstanceRequestList.Contains(theReadVariable.VA))
                                    // We take only one instance variable
                                {
                                    OpcForm.OPCLog.Debug("IsaComCipResThread: Reading VA :" + theReadVariable.VA);
                                    onlyOneInstanceRequestList.Add(theReadVariable.VA, theReadVariable);
                                }

                                if (numberOfVA == 1)
                                    theFirstVA = nextRequest.VA;
                                // Each accepted request adds 9 bytes of per-variable overhead plus
                                // its reserved value size, duplicates included.
                                totalPacketSize = totalPacketSize + 9;
                                totalPacketSize = totalPacketSize + variableBlockSize;
                                opcReadRequestVarList.RemoveAt(0);
                            }
                        }
                    }//while opcRequestVarList.Count
                }
                // we leave without doing the opc read
                if (packetSizeHasNotReachedMaximum == false)	// That mean there could be more request available
                {
                    // Packet full: the remaining entries wait for the next call, and
                    // pollingRateTooSmall tells Run to keep reading straight away.
                    if (opcReadRequestVarList.Count >= 1)
                        stillReadRequestToDo = true;
                    pollingRateTooSmall = true;
                    packetSizeHasNotReachedMaximum = false;
                }
                // we break the loop because here there are not enough free OPC message to read
                else if (opcRequestIsLock == true)
                {
                    // Lock marker at the head: whatever was packed so far is sent, and the marker
                    // is left for Run.
                    packetSizeHasNotReachedMaximum = false;
                }
                else if (count >= 1)	// If we already did 2 loop we exit
                {
                    // Second pass finished; any requests that arrived late are flagged to the
                    // caller.
                    if (opcReadRequestVarList.Count >= 1)
                        stillReadRequestToDo = true;
                    packetSizeHasNotReachedMaximum = false;
                }
                else
                {
                    // we wait until a new variable free space
                    Thread.Sleep(30);
                }
                count++;
            }
            /* repeat every variable request until we succeed */
            try
            {
                DateTime postRequest = DateTime.UtcNow;
                // The caller receives the number of distinct VAs, which Run uses as the packet
                // size when estimating how many extra reads to make.
                variableCountInPacket = onlyOneInstanceRequestList.Count;
                // The finally block copies Value and Quality from these same request objects into
                // the cache, so SendRequest is expected to fill them from the answer.
                if (myReadRequest.SendRequest(myNetStream, netRd, onlyOneInstanceRequestList) == false)
                {
                    // Enum.IsDefined separates return codes this program knows, which are logged
                    // by name, from unknown ones, which are logged as a raw byte.
                    if (Enum.IsDefined(typeof(IsaReturnedCheck), myReadRequest.RetCheck) == true)
                    {
                        OpcForm.OPCLog.Error("IsaComCipResThread thread : READ ERROR (no exception) with the target: IP:" + hostName +
                            " Res:" + resourceNumber + " VA:" + theFirstVA + ", RC: " + myReadRequest.RetCheck);
                    }
                    else
                    {
                        OpcForm.OPCLog.Error("IsaComCipResThread thread : READ ERROR (no exception) with the target: IP:" + hostName +
                            " Res:" + resourceNumber + " VA:" + theFirstVA + ", UNKNOWN RC = " + (byte)myReadRequest.RetCheck);
                    }
                    // A failed read marks the resource NotRunning. That refuses further reads, and
                    // the next time both queues are empty Run ends the session and reconnects.
                    resourceState = IsaResourceState.IsaResStateNotRunning;
                }
                // Update statistics
                readRequestCount++;
                // Statistics count every accepted request.
                readVariableCount += numberOfVA;
                DateTime postMethodOfRequest = DateTime.UtcNow; // For OPC statistics
                TimeSpan diffMethodOfRequest = postMethodOfRequest - postRequest;
                // The recorded time covers only the send-and-answer exchange, not the packing or
                // the 30 ms wait.
                messageDurationTime.Add((uint)diffMethodOfRequest.Milliseconds, 1);
            }
            catch (Exception)
            {
                // Exceptions propagate to Run, which treats them as a lost connection; the finally
                // below still runs first.
                throw;
            }
            finally	// In any events we update the cache variables (good & bad)
            {
                // Runs on success, failure or exception. Each sent VA still in the cache takes the
                // request object's Value and Quality plus a fresh timestamp, and is no longer
                // pending. VAs that have left the cache meanwhile, for example after a reset, are
                // skipped.
                ICollection keyCol = onlyOneInstanceRequestList.Values;
                foreach (ReadWriteRequest k in keyCol)
                {
                    if (ReadAnswerCache.IsInCacheVA(k.VA) == true)
                    {
                        OpcForm.OPCLog.Debug("IsaComCipResThread: Updating cache at VA :" + k.VA);
                        nextRequest = ReadAnswerCache[k.VA];
                        nextRequest.Value = k.Value;
                        nextRequest.Quality = k.Quality;
                        nextRequest.Timestamp = DateTime.UtcNow;
                        nextRequest.IsRequestPending = false;
                        ReadAnswerCache[k.VA] = nextRequest;
                    }
                }
                DateTime postUpdate = DateTime.UtcNow; // For OPC statistics
                TimeSpan diffUpdate = postUpdate - preMethodOfRequest;
            }
            return pollingRateTooSmall;
        }

        /// <summary>
        /// Gate used by most command handlers. With no connection or a NotRunning resource, it
        /// answers the request at once with its cached value marked BAD, OUT_OF_SERVICE and returns
        /// false, so callers only need to skip their target work and pick a failure code. It does
        /// not check targetHasMatchedVersion; the handlers that need that test it first.
        /// </summary>
        private bool IsReadyToExecute(IsaRequest theRequest)
        {
            bool valueToTake = true;
            if (!targetRunning || (resourceState == IsaResourceState.IsaResStateNotRunning))
            {
                // GetValueFromCache supplies the value to answer with, whether it is cached, a
                // placeholder or a configuration error.
                ReadWriteRequest badValue = GetValueFromCache(theRequest);
                badValue.Quality = EnumQuality.BAD | EnumQuality.OUT_OF_SERVICE;
                GiveAnAnswerToOpcServer(theRequest, badValue);
                valueToTake = false;
            }
            return valueToTake;
        }

        /// <summary>
        /// Sends the write at the head of the command queue, together with the consecutive IsaWrite
        /// requests behind it, as one packet. It then completes and dequeues every request it took
        /// and updates the cache. Repeated VAs are merged into one entry: the last value wins, and
        /// bit fields combine their bits. A value whose type does not match its variable fails the
        /// whole batch with BAD, CONFIG_ERROR, and a send failure fails the batch with result
        /// 0x80040005.
        /// </summary>
        private void ExecuteWriteRequest()
        {
            IsaRequest nextRequest = opcRequestVarList[0];
            ReadWriteRequest bad;
            // Writes are refused when there is no connection, a CRC mismatch or a NotRunning
            // resource. Only the head request is answered and removed here; the writes behind it
            // are handled one per later pass.
            if (!targetRunning || !targetHasMatchedVersion || resourceState == IsaResourceState.IsaResStateNotRunning)
            {
                bad = GetValueFromCache(nextRequest);
                bad.Quality = EnumQuality.BAD | EnumQuality.OUT_OF_SERVICE;
                GiveAnAnswerToOpcServer(nextRequest, bad);
                nextRequest.Result = unchecked((EnumResultCode)0x80040005);
                nextRequest.Complete();
                opcRequestVarList.RemoveAt(0);
                return;
            }
            ReadWriteRequest nextWriteVariable = null;
            // Bit-field items are built with the element's original integer type, because the
            // whole integer holding the bit is written back.
            if (nextRequest.AddressSpaceElement.isBitField)
            {
                nextWriteVariable = new ReadWriteRequest(nextRequest.AddressSpaceElement.ElementOriginalType);
            }
            else
            {
                nextWriteVariable = new ReadWriteRequest(nextRequest.AddressSpaceElement.IsaVarIXLSimpleType);
            }
            nextWriteVariable.VA = nextRequest.AddressSpaceElement.IsaVarVa;
            bool entryError = false;
            Hashtable onlyOneInstanceRequestList = new Hashtable();
            // EnterValueToWriteInRequest returns true on error. The results for all requests are
            // ORed, so one bad value fails the whole batch.
            entryError = EnterValueToWriteInRequest(nextRequest, nextWriteVariable, onlyOneInstanceRequestList);
            if (!onlyOneInstanceRequestList.Contains(nextWriteVariable.VA))
            {
                onlyOneInstanceRequestList.Add(nextWriteVariable.VA, nextWriteVariable);
            }
            // numberOfVA counts requests, not distinct VAs, and the answer loop below completes
            // exactly that many queue entries.
            ushort numberOfVA = 1;
            uint totalPacketSize = 8;     //messageHeader
            totalPacketSize += 2;    //number of variable
            totalPacketSize += 1;    //IxlResponse
            // The total is the 11-byte header plus the head's block size from
            // GetVariableBlockSize; for an INT head that is 11 + 11 = 22.
            totalPacketSize += GetVariableBlockSize(nextRequest);
            while (opcRequestVarList.Count > numberOfVA)
            {
                nextRequest = opcRequestVarList[numberOfVA];
                // Batching stops at the first request that is not a write, so requests keep their
                // queue order.
                if (nextRequest.IsaTransactionType != EtcpRequestCode.IsaWrite)	// If the request is not a write, we don't go further
                {
                    break;
                }
                // compute the size of the new request
                uint variableBlockSize = GetVariableBlockSize(nextRequest);
                uint possibleTotalPacketSize = totalPacketSize + variableBlockSize;
                // Unlike reads, writes may use the whole clientToServerMaxSize.
                if (possibleTotalPacketSize > clientToServerMaxSize || numberOfVA >= 0xFFFE)
                {
                    // we exit the loop because we have already got all variables
                    break;
                }
                else // Get var is ok
                {
                    numberOfVA = (ushort)(numberOfVA + 1);
                    // it's a good request, we can add it in the ReadVarList
                    if (nextRequest.AddressSpaceElement.isBitField)
                    {
                        nextWriteVariable = new ReadWriteRequest(nextRequest.AddressSpaceElement.ElementOriginalType);
                    }
                    else
                    {
                        nextWriteVariable = new ReadWriteRequest(nextRequest.AddressSpaceElement.IsaVarIXLSimpleType);
                    }
                    nextWriteVariable.VA = nextRequest.AddressSpaceElement.IsaVarVa;
                    nextWriteVariable.Size = nextRequest.AddressSpaceElement.IsaVarSize;
                    // For a bit field the value is built on top of any earlier pending write to
                    // the same VA in this batch, so two requests setting different bits of one
                    // word both take effect.
                    entryError |= EnterValueToWriteInRequest(nextRequest, nextWriteVariable, onlyOneInstanceRequestList);
                    if (!onlyOneInstanceRequestList.Contains(nextWriteVariable.VA))
                    // We take only one instance variable
                    {
                        onlyOneInstanceRequestList.Add(nextWriteVariable.VA, nextWriteVariable);
                        totalPacketSize += variableBlockSize;
                    }
                    else
                    {
                        // Same VA again: the newer request object replaces the older one in the
                        // packet, so the last value wins, and no extra packet space is counted.
                        onlyOneInstanceRequestList[nextWriteVariable.VA] = nextWriteVariable;
                    }
                }
            }//while opcRequestVarList.Count
            // errorSent records a failed send so that every answer below carries the failure
            // result.
            bool errorSent = false;
            /* This method alone does the complete Ixl Write command */
            if (!entryError)
            {
                /* Get Write answer */
                bool writeWithoutAnswerSupported = false;
                // The capability bit decides the writeWithoutAnswerSupported argument passed to
                // SendRequest.
                if ((resCapabilities & (uint)EnumResourceCapabilities.ISA_CAP_WRITE_WITHOUT_ANSWER) != 0)
                {
                    writeWithoutAnswerSupported = true;
                }
                OpcForm.OPCLog.Debug("IsaComCipResThread: WRITE count : " + onlyOneInstanceRequestList.Count);
                if (myWriteRequest.SendRequest(myNetStream, netRd, onlyOneInstanceRequestList, writeWithoutAnswerSupported)
                    == false)
                {
                    OpcForm.OPCLog.Error("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", ExecuteWriteRequest : WRITE ERROR with the target: " + myWriteRequest.RetCheck);
                    // The send failed: the requests are still completed below, with the failure
                    // result.
                    errorSent = true;
                }
            } /* if error while writing */
            int i;
            /* changing element quality */
            lock (opcRequestVarList.AcquireLock())
            {
                // Answers are handed out under the command queue's lock. Exactly numberOfVA
                // entries are completed and removed from the front, matching the number batched
                // above.
                try
                {
                    nextRequest.Result = EnumResultCode.S_OK;
                    for (i = 0; i < numberOfVA; i++)
                    {
                        // After each RemoveAt(0), index 0 is the next batched request, so the
                        // order matches the batching loop.
                        nextRequest = opcRequestVarList[0];	/* 1st element is treated first */
                        IsaVariableIXLSimpleType VarType = nextRequest.AddressSpaceElement.IsaVarIXLSimpleType;
                        uint VarVa = nextRequest.AddressSpaceElement.IsaVarVa;
                        // The answer quality comes from the packet entry for the request's VA; for
                        // a repeated VA that is the surviving last entry.
                        nextWriteVariable = (ReadWriteRequest)onlyOneInstanceRequestList[VarVa];
                        if (entryError)
                        {
                            nextWriteVariable.Quality = EnumQuality.BAD | EnumQuality.CONFIG_ERROR;
                            OpcForm.OPCLog.Error("IsaComCipResThread, IP:" + hostName + " Res:" + resourceNumber + ", WRITE BAD_CONFIG_ERROR");
                            // An entry error marks every request of the batch BAD, CONFIG_ERROR,
                            // not only the offending one, since nothing was sent.
                            nextRequest.Result = unchecked((EnumResultCode)0xC0040004);	// BAD_TYPE
                        }
                        // The request keeps the value the client asked to write and gets the
                        // packet entry's quality with a fresh timestamp.
                        nextRequest.Value = new ValueQT(nextRequest.Value.Data, nextWriteVariable.Quality, DateTime.UtcNow);
                        OpcForm.OPCLog.Debug("IsaComCipResThread: WRITE updated for item:" + nextRequest.AddressSpaceElement.ItemId
                        + " value=" + nextRequest.Value.Data + " quality=" + nextWriteVariable.Quality);
                        // Write could not be executed
                        if (errorSent)
                        {
                            // A send failure overrides the result for every request in the batch;
                            // the quality stays whatever the packet entry holds.
                            nextRequest.Result = unchecked((EnumResultCode)0x80040005);
                        }
                        nextRequest.Complete();
                        opcRequestVarList.RemoveAt(0);
                    } //for
                }
                catch (Exception e)
                {
                    OpcForm.OPCLog.Error("IsaComCipResThread: Exception while answering OPC", e);
                    // An exception here is logged and a mini dump written. Requests not yet
                    // completed stay in the queue for a later pass.
                    OpcCrashDump.CreateMiniDump(this.ToString() + "1");
                }
            }// End lock for opcRequestVarList
            lock (ReadAnswerCache.AcquireLock())
            {
                try
                {
                    // The cache is touched only when every value was valid and the send succeeded,
                    // so a failed write leaves the last read values in place.
                    if ((entryError != true) && (errorSent == false))
                    {
                        ICollection cN = onlyOneInstanceRequestList.Values;
                        foreach (ReadWriteRequest onVar in cN)
                        {
                            if (ReadAnswerCache.IsInCacheVA(onVar.VA) == true)
                            {
                                bad = ReadAnswerCache[onVar.VA];
                                // Entries flagged IsLocked by RefreshLockFlag keep their cached
                                // value; unlocked ones take the written value as GOOD.
                                if (bad.IsLocked == false)
                                {
                                    bad.Quality = EnumQuality.GOOD | EnumQuality.NON_SPECIFIC;
                                    bad.Value = onVar.Value;
                                    ReadAnswerCache[onVar.VA] = bad; // and give him the bad response
                                }
                            }
                            else
                            {
                                OpcForm.OPCLog.Debug("ExecuteWriteRequest: Adding in Read Cache: Write item at VA=" +
                                    onVar.VA);
                                // A VA that was written but never read is added to the cache with
                                // GOOD quality and a size of at least 4 bytes, the same minimum
                                // that reads reserve.
                                onVar.Quality = EnumQuality.GOOD | EnumQuality.NON_SPECIFIC;
                                if (onVar.Size < 4)
                                {
                                    onVar.Size = 4;
                                }
                                ReadAnswerCache.InsertVA(onVar);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // Cache update failures are only logged; the write requests were already
                    // completed above.
                    OpcForm.OPCLog.Error("IsaComCipResThread: Exception while updating cache", e);
                }
            }// End lock for ReadAnswerCache
            // Counts one batch, and numberOfVA includes merged duplicates.
            writeRequestCount++;
            writeVariableCount += numberOfVA;
        }

        /// <summary>
        /// Reloads the resource's symbol table on demand. If the cache is in use, it first sets
        /// CacheIsInvalid and waits up to 5 seconds, polling every minimumClientRefreshRate ms, for
        /// CacheInvalidityAck. Without that acknowledgement nothing is reloaded and the request
        /// answers Error. After a reload attempt the cache is emptied and both flags are cleared.
        /// </summary>
        private EnumResultCode ExecuteLoadSymbols(IsaRequest theRequest)
        {
            EnumResultCode result = EnumResultCode.S_OK;
            bool executeReload = true;
            if (IsReadyToExecute(theRequest))
            {
                if (ReadAnswerCache.CacheInUsage == true)
                {
                    ReadAnswerCache.CacheIsInvalid = true;
                    DateTime preInvalidAck = DateTime.UtcNow;
                    TimeSpan diff = DateTime.UtcNow - preInvalidAck;
                    // With minimumClientRefreshRate at 500 ms, the loop checks about ten times
                    // before giving up at 5 seconds.
                    while ((ReadAnswerCache.CacheInvalidityAck == false) && (diff.TotalSeconds < 5))
                    {
                        Thread.Sleep(minimumClientRefreshRate);
                        diff = DateTime.UtcNow - preInvalidAck;
                    }
                    if (ReadAnswerCache.CacheInvalidityAck == true)
                    {
                        OpcForm.OPCLog.Info("IsaComResThread: Res:" + resourceNumber + ", Cache invalidation acknowledged");
                    }
                    else
                    {
                        // No acknowledgement: the reload and the cache reset are both skipped,
                        // leaving CacheIsInvalid set.
                        executeReload = false;
                        OpcForm.OPCLog.Error("IsaComResThread: Res:" + resourceNumber + ", Cache invalidation not acknowledged error");
                    }
                }
                if (executeReload == true)
                {
                    // The loader's lock keeps this reload from running at the same time as the one
                    // in HalfMinuteUpdate.
                    lock (mySymbolLoader.AcquireLock())
                    {
                        executeReload = mySymbolLoader.ReloadSymbolTableOfResource(hostName, resourceNumber);;
                    }
                    // The cache is reset after any reload attempt, even when the reload returned
                    // false. The flags are cleared so the next invalidation starts from scratch.
                    ReadAnswerCache.ResetCache();
                    ReadAnswerCache.CacheIsInvalid = false;
                    ReadAnswerCache.CacheInvalidityAck = false;
                }
                if (executeReload == true)
                {
                    string myText = "NoError";
                    theRequest.Value = new ValueQT(myText,
                        EnumQuality.GOOD | EnumQuality.NON_SPECIFIC,
                        DateTime.UtcNow);
                    OpcForm.OPCLog.Info("IsaComResThread: IP:" + hostName + " Res:" + resourceNumber + ", Symbols Reloaded successfully");
                }
                else
                {
                    string myText = "Error";
                    theRequest.Value = new ValueQT(myText,
                        EnumQuality.BAD,
                        DateTime.UtcNow);
                    // A failed reload gives the text Error with BAD quality and the failure code.
                    result = unchecked((EnumResultCode)0x80040005);
                    OpcForm.OPCLog.Error("IsaComResThread: IP:" + hostName + " Res:" + resourceNumber + ", Symbols Reload Error");
                }
            }
            else
            {
                // Not ready: IsReadyToExecute has already answered the request as BAD.
                result = unchecked((EnumResultCode)0x80040005);
            }
            return result;
        }

        /// <summary>
        /// Locks or unlocks one variable on the target, depending on the boolean request value.
        /// Variables in INTERNAL memory use the enhanced commands that carry VA and size; the
        /// others use the IO commands that carry only the VA. The request value keeps the requested
        /// boolean, with GOOD quality on success and BAD otherwise. Reads and writes see the lock
        /// state separately, through RefreshLockFlag.
        /// </summary>
        private EnumResultCode ExecuteChangeLockRequest(IsaRequest theRequest)
        {
            // The CRC check comes before IsReadyToExecute, so a mismatch returns the failure code
            // without answering the request's value.
            if (!targetHasMatchedVersion)
            {
                return unchecked((EnumResultCode)0x80040005);
            }
            EnumResultCode result = EnumResultCode.S_OK;
            if (IsReadyToExecute(theRequest))
            {
                // The unboxing cast needs a boxed bool; any other type throws and reaches Run's
                // generic catch.
                bool doItLock = (bool)theRequest.Value.Data;
                if (doItLock == true)
                {
                    if (theRequest.AddressSpaceElement.IsaVarMemory == EnumIsaVarMemory.INTERNAL)
                    {
                        // INTERNAL memory: the enhanced lock also sends the variable's size from
                        // the address-space element.
                        CipLock l = new CipLock();
                        if (l.SendIoLockEnh(myNetStream, netRd, theRequest.AddressSpaceElement.IsaVarVa,
                            theRequest.AddressSpaceElement.IsaVarSize, notificationID) == false)
                        {
                            theRequest.Value = new ValueQT(doItLock,
                                EnumQuality.BAD,
                                DateTime.UtcNow);
                            OpcForm.OPCLog.Error("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", LOCK ERROR: " + l.RetCheck);
                            result = unchecked((EnumResultCode)0x80040005);
                        }
                        else
                        {
                            theRequest.Value = new ValueQT(doItLock,
                                EnumQuality.GOOD | EnumQuality.NON_SPECIFIC,
                                DateTime.UtcNow);
                            OpcForm.OPCLog.Debug("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", Lock successfully, VA=" + theRequest.AddressSpaceElement.IsaVarVa);
                        }
                    }
                    else
                    {
                        // Other memory kinds are locked by VA alone.
                        CipIoLock l = new CipIoLock();
                        if (l.SendIoLock(myNetStream, netRd, theRequest.AddressSpaceElement.IsaVarVa, notificationID) == false)
                        {
                            theRequest.Value = new ValueQT(doItLock,
                                EnumQuality.BAD,
                                DateTime.UtcNow);
                            OpcForm.OPCLog.Error("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", LOCK ERROR: "
                               + l.RetCheck);
                            result = unchecked((EnumResultCode)0x80040005);
                        }
                        else
                        {
                            theRequest.Value = new ValueQT(doItLock,
                                EnumQuality.GOOD | EnumQuality.NON_SPECIFIC,
                                DateTime.UtcNow);
                            OpcForm.OPCLog.Debug("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", Lock successfully, VA=" + theRequest.AddressSpaceElement.IsaVarVa);
                        }
                    }
                }
                else
                {
                    // Unlocking mirrors locking: the enhanced command with size for INTERNAL
                    // memory, the IO command by VA otherwise.
                    if (theRequest.AddressSpaceElement.IsaVarMemory == EnumIsaVarMemory.INTERNAL)
                    {
                        CipUnlock u = new CipUnlock();
                        if (u.SendIoUnlockEnh(myNetStream, netRd, theRequest.AddressSpaceElement.IsaVarVa,
                            theRequest.AddressSpaceElement.IsaVarSize, notificationID) == false)
                        {
                            theRequest.Value = new ValueQT(doItLock,
                                EnumQuality.BAD,
                                DateTime.UtcNow);
                            OpcForm.OPCLog.Error("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", UNLOCK ERROR:"
                               + u.RetCheck);
                            result = unchecked((EnumResultCode)0x80040005);
                        }
                        else
                        {
                            theRequest.Value = new ValueQT(doItLock,
                                EnumQuality.GOOD | EnumQuality.NON_SPECIFIC,
                                DateTime.UtcNow);
                            OpcForm.OPCLog.Debug("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", Unlock successfully, VA=" + theRequest.AddressSpaceElement.IsaVarVa);
                        }
                    }
                    else
                    {
                        CipIoUnlock u = new CipIoUnlock();
                        if (u.SendIoUnlock(myNetStream, netRd, theRequest.AddressSpaceElement.IsaVarVa, notificationID) == false)
                        {
                            theRequest.Value = new ValueQT(doItLock,
                                EnumQuality.BAD,
                                DateTime.UtcNow);
                            OpcForm.OPCLog.Error("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", UNLOCK ERROR: "
                               + u.RetCheck);
                            result = unchecked((EnumResultCode)0x80040005);
                        }
                        else
                        {
                            theRequest.Value = new ValueQT(doItLock,
                                EnumQuality.GOOD | EnumQuality.NON_SPECIFIC,
                                DateTime.UtcNow);
                            OpcForm.OPCLog.Debug("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", Unlock successfully, VA=" + theRequest.AddressSpaceElement.IsaVarVa);
                        }
                    }
                }
            }
            else
            {
                result = unchecked((EnumResultCode)0x80040005);
            }
            return result;
        }

        /// <summary>
        /// Answers the five statistic request types from messageDurationTime and the command queue
        /// length, with GOOD quality and no target traffic.
        /// </summary>
        private void ExecuteStatisticRequest(IsaRequest theRequest)
         {
            if (theRequest.IsaTransactionType == EtcpRequestCode.IsaCommAverageTime)
            {
                // Average, maximum and minimum come from the DurationStats object, which holds
                // command times for comm elements and read exchange times.
                uint statValue = messageDurationTime.GetAverage();
                theRequest.Value = new ValueQT(statValue,
                   EnumQuality.GOOD | EnumQuality.NON_SPECIFIC,
                   DateTime.UtcNow);
                OpcForm.OPCLog.Debug("IsaComCipResThread: Average Time Request Answered, IP:" + hostName + ", Res:" + resourceNumber);
            }
            else if (theRequest.IsaTransactionType == EtcpRequestCode.IsaCommMaxTime)
            {
                uint statMaxValue = messageDurationTime.GetMaximum();
                theRequest.Value = new ValueQT(statMaxValue,
                   EnumQuality.GOOD | EnumQuality.NON_SPECIFIC,
                   DateTime.UtcNow);
                OpcForm.OPCLog.Debug("IsaComCipResThread: Max Time Request Answered, IP:" + hostName + ", Res:" + resourceNumber);
            }
            else if (theRequest.IsaTransactionType == EtcpRequestCode.IsaCommNumber)
            {
                // NbOfEntryInLastMinute depends on the minute rollover that HalfMinuteUpdate
                // triggers every second call.
                uint statValue = messageDurationTime.NbOfEntryInLastMinute;
                ValueQT stats = new ValueQT(statValue,
                   EnumQuality.GOOD | EnumQuality.NON_SPECIFIC, DateTime.UtcNow);
                theRequest.Value = stats;
                // ValueChanged pushes the count to the element directly, unlike the other
                // statistics, which only set the request value.
                theRequest.AddressSpaceElement.ValueChanged(stats); // Force the refresh
                OpcForm.OPCLog.Debug("IsaComCipResThread: COMM Number Request Answered, IP:" + hostName + ", Res:" + resourceNumber);
            }
            else if (theRequest.IsaTransactionType == EtcpRequestCode.IsaCommMinTime)
            {
                uint statValue = messageDurationTime.GetMinimum();
                theRequest.Value = new ValueQT(statValue,
                   EnumQuality.GOOD | EnumQuality.NON_SPECIFIC,
                   DateTime.UtcNow);
               OpcForm.OPCLog.Debug("IsaComCipResThread: Min Time Request Answered, IP:" + hostName + ", Res:" + resourceNumber);
            }
            else if (theRequest.IsaTransactionType == EtcpRequestCode.IsaScheduledOthersRequestsPending)
            {
                // Reports the command queue length, which includes this request, since it is
                // removed only after the handler returns.
                theRequest.Value = new ValueQT(opcRequestVarList.Count,
                   EnumQuality.GOOD | EnumQuality.NON_SPECIFIC,
                   DateTime.UtcNow);
                OpcForm.OPCLog.Debug ("IsaComCipResThread: Min Time Request Answered, IP:" + hostName + ", Res:" + resourceNumber);
             }
         }

        /// <summary>
        /// Reports the resource state as a byte. With no connection or a known NotRunning state, it
        /// answers NotRunning with GOOD quality, so clients can read that state rather than a BAD
        /// value. Otherwise it queries the target and, on success, also stores the answer in
        /// resourceState.
        /// </summary>
        private void ExecuteGetResourceRunningState(IsaRequest theRequest)
        {
            if (!targetRunning || (resourceState == IsaResourceState.IsaResStateNotRunning))
            {
                // Resource not running
                theRequest.Value = new ValueQT((byte)IsaResourceState.IsaResStateNotRunning,
                    EnumQuality.GOOD | EnumQuality.NON_SPECIFIC,
                    DateTime.UtcNow);
            }
            else
            {
                // Only this branch contacts the target; the branch above answers from local state.
                CipResourceGetState rs = new CipResourceGetState();
                if (rs.SendResourceGetState(myNetStream, netRd, notificationID) == false)
                {
                    // On failure the value is whatever ResourceState the failed query object
                    // holds, marked BAD.
                    theRequest.Value = new ValueQT((byte)rs.ResourceState,
                        EnumQuality.BAD,
                        DateTime.UtcNow);
                    OpcForm.OPCLog.Error("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", Get resource RUNNING STATE ERROR: "
                        + rs.RetCheck);
                }
                else
                {
                    theRequest.Value = new ValueQT((byte)rs.ResourceState,
                        EnumQuality.GOOD | EnumQuality.NON_SPECIFIC,
                        DateTime.UtcNow);
                    OpcForm.OPCLog.Debug("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", Get resource Running State successfully");
                    // Storing the state can change the read gate: reads resume only when the
                    // target reports Started, and NotRunning lets Run end the session once both
                    // queues are empty.
                    resourceState = rs.ResourceState;
                }
            }
        }

        /// <summary>
        /// Reports resourceCrcMismatch as a bool while running. When not running it reports the
        /// NotRunning state byte instead, so the type of the value depends on the state.
        /// </summary>
        private void ExecuteIsResourceCrcMismatch(IsaRequest theRequest)
        {
            if (!targetRunning || (resourceState == IsaResourceState.IsaResStateNotRunning))
            {
                // Resource not running
                theRequest.Value = new ValueQT((byte)IsaResourceState.IsaResStateNotRunning,
                    EnumQuality.GOOD | EnumQuality.NON_SPECIFIC,
                    DateTime.UtcNow);
            }
            else
            {
                theRequest.Value = new ValueQT(resourceCrcMismatch,
                    EnumQuality.GOOD | EnumQuality.NON_SPECIFIC,
                    DateTime.UtcNow);
                OpcForm.OPCLog.Debug("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", Is resource CRC mismatch Request Answered");
            }
        }

        /// <summary>
        /// Returns the capability mask cached at connect, without asking the target.
        /// </summary>
        private void ExecuteGetResourceCapabilities(IsaRequest theRequest)
        {
            if (IsReadyToExecute(theRequest))
            {
                theRequest.Value = new ValueQT(resCapabilities,
                    EnumQuality.GOOD | EnumQuality.NON_SPECIFIC,
                    DateTime.UtcNow);
                OpcForm.OPCLog.Debug("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", Get Resource Capabilities successfully");
                // CommandStatus returns to IDLE after each command handler. The download routines
                // poll the same property for STOPPED_BY_REQUEST between their steps.
                opcRequestVarList.CommandStatus = ThreadCommandStatus.IDLE;
            }
        }

        /// <summary>
        /// Queries the resource info and formats it as one line of text. The compile date is a
        /// count of seconds after TIME_T_REF, so a CompileDate of 86400 shows as one day after it.
        /// Code type 1 prints TIC and anything else prints C. The mode switch maps known resource
        /// modes to words, with Unknown Mode as the fallback.
        /// </summary>
        private void ExecuteGetResourceInfo(IsaRequest theRequest)
        {
            if (IsReadyToExecute(theRequest))
            {
                string myText = "Error";
                // The default text Error is what a failed query answers, with BAD quality.
                CipResourceGetInfo ri = new CipResourceGetInfo();
                if (ri.SendResourceGetInfo(myNetStream, netRd, resourceNumber, notificationID) == false)
                {
                    theRequest.Value = new ValueQT(myText,
                        EnumQuality.BAD,
                        DateTime.UtcNow);
                    OpcForm.OPCLog.Error("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", Get RESOURCE INFO ERROR: "
                        + ri.RetCheck);
                    // The early return leaves CommandStatus untouched, as in the other getters.
                    return;
                }
                DateTime theDate = TIME_T_REF.AddSeconds(ri.CompileDate);
                myText = "Resource " + ri.ResourceName + "="
                    + ri.ResourceNumber.ToString()
                    + ", project CRC=" + ri.ResourceCrc.ToString()
                    + ", project RDCC=" + ri.ResourceRdcc.ToString()
                    + ", module CRC=" + ri.ModuleCrc.ToString()
                    + ", module size=" + ri.ModuleSize.ToString()
                    + ", running date=" + theDate.ToString()
                    + ", running version=" + ri.CompileVersion.ToString()
                    + ", user version=" + ri.UserVersion.ToString()
                    + ", code type=";
                // The code type is printed straight after "code type=", and the modified flag
                // follows, e.g. "code type=TIC unmodified, mode=Continuous".
                if (ri.CodeType == 1)
                {
                    myText = myText + "TIC";
                }
                else
                {
                    myText = myText + "C";
                }
                if (ri.IsModified == true)	// Means well that the code has been modified
                {
                    myText = myText + " modified" + ", mode=";
                }
                else
                {
                    myText = myText + " unmodified" + ", mode=";
                }
                switch (ri.ResourceMode)
                {
                    case IsaResourceMode.IsaResModeNoResource:
                        myText = myText + "No resource";
                        break;

                    case IsaResourceMode.IsaResModeStored:
                        myText = myText + "Stored";
                        break;

                    case IsaResourceMode.IsaResModeReady:
                        myText = myText + "Ready";
                        break;

                    case IsaResourceMode.IsaResModeRealTime:
                        myText = myText + "Continuous";
                        break;

                    case IsaResourceMode.IsaResModeSingleCycle:
                        myText = myText + "Single Cycle";
                        break;

                    case IsaResourceMode.IsaResModeBreak:
                        myText = myText + "SFC Breakpoint";
                        break;

                    case IsaResourceMode.IsaResModeSingleStep:
                        myText = myText + "Single Step";
                        break;

                    case IsaResourceMode.IsaResModeFatalError:
                        myText = myText + "Fatal Error";
                        break;

                    case IsaResourceMode.IsaResModeStepError:
                        myText = myText + "Single Step and encountered an exception";
                        break;

                    case IsaResourceMode.IsaResModeStepDivZero:
                        myText = myText + "Single Step and encountered a divide by zero";
                        break;

                    case IsaResourceMode.IsaResModeStepBound:
                        myText = myText + "Single Step and encountered a bound check";
                        break;

                    default:
                        myText = myText + "Unknown Mode";
                        break;
                }
                theRequest.Value = new ValueQT(myText,
                    EnumQuality.GOOD | EnumQuality.NON_SPECIFIC,
                    DateTime.UtcNow);
                OpcForm.OPCLog.Debug("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", Get Resource Info successfully");
            }
        }

        /// <summary>
        /// Returns the running resource CRC from a fresh resource-info query, or 0 with BAD quality
        /// when the query fails.
        /// </summary>
        private void ExecuteGetRunningCrc(IsaRequest theRequest)
        {
            if (IsReadyToExecute(theRequest))
            {
                // Each of these getters sends its own resource-info request; nothing is reused
                // from an earlier query or from connect time.
                CipResourceGetInfo ri = new CipResourceGetInfo();
                if (ri.SendResourceGetInfo(myNetStream, netRd, resourceNumber, notificationID) == false)
                {
                    theRequest.Value = new ValueQT(0,
                        EnumQuality.BAD,
                        DateTime.UtcNow);
                    OpcForm.OPCLog.Error("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", Get RESOURCE INFO ERROR: "
                        + ri.RetCheck);
                    return;
                }
                theRequest.Value = new ValueQT(ri.ResourceCrc,
                    EnumQuality.GOOD | EnumQuality.NON_SPECIFIC,
                    DateTime.UtcNow);
                OpcForm.OPCLog.Debug("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", Get Resource Info successfully");
            }
        }

        /// <summary>
        /// Returns the compile date as a DateTime, TIME_T_REF plus CompileDate seconds.
        /// </summary>
        private void ExecuteGetRunningDate(IsaRequest theRequest)
        {
            if (IsReadyToExecute(theRequest))
            {
                CipResourceGetInfo ri = new CipResourceGetInfo();
                if (ri.SendResourceGetInfo(myNetStream, netRd, resourceNumber, notificationID) == false)
                {
                    // On failure the value is the current time marked BAD, so clients must check
                    // the quality rather than the date.
                    theRequest.Value = new ValueQT(DateTime.UtcNow,
                        EnumQuality.BAD,
                        DateTime.UtcNow);
                    OpcForm.OPCLog.Error("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", Get RESOURCE INFO ERROR: "
                        + ri.RetCheck);
                    return;
                }
                DateTime theDate = TIME_T_REF.AddSeconds(ri.CompileDate);
                theRequest.Value = new ValueQT(theDate,
                    EnumQuality.GOOD | EnumQuality.NON_SPECIFIC,
                    DateTime.UtcNow);
                OpcForm.OPCLog.Debug("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", Get Resource Info successfully");
            }
        }

        /// <summary>
        /// Returns the compile version from a fresh resource-info query, or 0 with BAD quality on
        /// failure.
        /// </summary>
        private void ExecuteGetRunningVersion(IsaRequest theRequest)
        {
            if (IsReadyToExecute(theRequest))
            {
                CipResourceGetInfo ri = new CipResourceGetInfo();
                if (ri.SendResourceGetInfo(myNetStream, netRd, resourceNumber, notificationID) == false)
                {
                    theRequest.Value = new ValueQT(0,
                        EnumQuality.BAD,
                        DateTime.UtcNow);
                    OpcForm.OPCLog.Error("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", Get RESOURCE INFO ERROR: "
                        + ri.RetCheck);
                    return;
                }
                theRequest.Value = new ValueQT(ri.CompileVersion,
                    EnumQuality.GOOD | EnumQuality.NON_SPECIFIC,
                    DateTime.UtcNow);
                OpcForm.OPCLog.Debug("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", Get Resource Info successfully");
            }
        }

        /// <summary>
        /// Queries one POU, numbered by the address-space element's IsaResPouNb, and answers text
        /// such as "POU3, module CRC=1234, module size=56". A failure sets the BAD text "Message
        /// Error" and returns the failure code. Exceptions are logged and dumped, and the answer is
        /// "Exception Occured" as BAD.
        /// </summary>
        private EnumResultCode ExecuteGetPouInfo(IsaRequest theRequest)
        {
            EnumResultCode result = EnumResultCode.S_OK;
            if (IsReadyToExecute(theRequest))
            {
                string myText = "Unknown";
                try
                {
                    // IsaResPouNb comes from the address-space element, which is why a missing
                    // element binding ends in the catch below.
                    uint pouNumber = theRequest.AddressSpaceElement.IsaResPouNb;
                    CipResourceGetPouInfo pouInfo = new CipResourceGetPouInfo();
                    if (pouInfo.SendResourceGetPouInfo(myNetStream, netRd,
                        resourceNumber, pouNumber, notificationID) == false)
                    {
                        OpcForm.OPCLog.Error("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", Get POU INFO ERROR: " + pouInfo.RetCheck);
                        myText = "Message Error";
                        theRequest.Value = new ValueQT(myText,
                            EnumQuality.BAD,
                            DateTime.UtcNow);
                        result = unchecked((EnumResultCode)0x80040005);
                    }
                    else
                    {
                        DateTime theDate = TIME_T_REF.AddSeconds(pouInfo.CompileDate);
                        string pouName = pouInfo.ResourceName;
                        int posLastBackSlash = pouName.LastIndexOf("\\");
                        if (posLastBackSlash != -1)
                        {
                            pouName = pouName.Substring(posLastBackSlash);
                        }
                        else
                        {
                            OpcForm.OPCLog.Debug("IsaComResThread: IP:" + hostName + " R:" + resourceNumber +
                                ", Invalid Resource Name");
                        }
                        myText = "POU" + pouNumber +
                            ", module CRC=" + pouInfo.ModuleCrc.ToString()
                            + ", module size=" + pouInfo.ModuleSize.ToString();
                        theRequest.Value = new ValueQT(myText,
                            EnumQuality.GOOD | EnumQuality.NON_SPECIFIC,
                            DateTime.UtcNow);
                        OpcForm.OPCLog.Debug("IsaComResThread: IP:" + hostName + " R:" + resourceNumber + ", Get Pou Info successfully");
                    }
                }
                catch (Exception e) // We might have an addressSpace element which is not bound, so we got some NullReference exception
                {
                    myText = "Exception Occured";
                    theRequest.Value = new ValueQT(myText,
                        EnumQuality.BAD,
                        DateTime.UtcNow);
                    result = unchecked((EnumResultCode)0x80040005);
                    OpcForm.OPCLog.Error("IsaComCipResThread: IP:" + hostName + " R:" + resourceNumber + ", Could not get POU info", e);
                    OpcCrashDump.CreateMiniDump(this.ToString() + "2");
                }
                // The status is reset whether or not the query succeeded.
                opcRequestVarList.CommandStatus = ThreadCommandStatus.IDLE;
            }
            return result;
        }

        /// <summary>
        /// Saves the resource's hot-restart data into the file named by the request's string value.
        /// A backup request is sent first and then a save to that file, the second only if the
        /// first succeeded. Success answers "empty" with GOOD quality; any failure answers the
        /// original value as BAD with the failure code.
        /// </summary>
        private EnumResultCode ExecuteHotRestartFreeze(IsaRequest theRequest)
        {
            if (!targetHasMatchedVersion)
            { return unchecked((EnumResultCode)0x80040005); }
            EnumResultCode result = EnumResultCode.S_OK;
            if (IsReadyToExecute(theRequest))
            {
                try
                {
                    bool isErrorOccured = false;
                    // The request value must be a string file name; any other type throws into the
                    // catch below.
                    string filename = (string)theRequest.Value.Data;
                    // We first empty the server buffer
                    CipHotRestartBackup hrBackup = new CipHotRestartBackup();
                    if (hrBackup.SendHotRestartBackup(myNetStream, netRd, notificationID) == false)
                    {
                        isErrorOccured = true;
                        OpcForm.OPCLog.Error("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", SendHotRestartBackup ERROR: "
                            + hrBackup.RetCheck);
                        result = unchecked((EnumResultCode)0x80040005);
                    }
                    if (isErrorOccured == false)
                    {
                        // We make the backup on host file named fileName with all ZALVELIA variables
                        CipHotRestartSave hrSave = new CipHotRestartSave();
                        // The file name travels to the target in the save request.
                        if (hrSave.SendHotRestartSave(myNetStream, netRd, filename, notificationID) == false)
                        {
                            isErrorOccured = true;
                            OpcForm.OPCLog.Error("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", SendHotRestartSave ERROR: "
                                + hrSave.RetCheck);
                            result = unchecked((EnumResultCode)0x80040005);
                        }
                    }
                    if (isErrorOccured == false)
                    {
                        string myText = "empty";
                        theRequest.Value = new ValueQT(myText,
                            EnumQuality.GOOD | EnumQuality.NON_SPECIFIC,
                            DateTime.UtcNow);
                        OpcForm.OPCLog.Debug("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", Freeze HOT target data to " + filename + " successfully");
                    }
                    else
                    {
                        // On failure the value keeps the client's file name, marked BAD.
                        theRequest.Value = new ValueQT(theRequest.Value.Data,
                            EnumQuality.BAD,
                            DateTime.UtcNow);
                        OpcForm.OPCLog.Error("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", Could not Freeze HOT target data");
                        result = unchecked((EnumResultCode)0x80040005);
                    }
                }
                catch (Exception e) // Element not bound?? Null reference
                {
                    string myText = "Exception Occured";
                    theRequest.Value = new ValueQT(myText,
                        EnumQuality.BAD,
                        DateTime.UtcNow);
                    OpcForm.OPCLog.Error("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", Could not freeze HOT data", e);
                    result = unchecked((EnumResultCode)0x80040005);
                    OpcCrashDump.CreateMiniDump(this.ToString() + "3");
                }
                // Reached after both success and a caught exception.
                opcRequestVarList.CommandStatus = ThreadCommandStatus.IDLE;
            }
            else
            {
                result = unchecked((EnumResultCode)0x80040005);
            }
            return result;
        }

        /// <summary>
        /// Restores hot-restart data from the named file. It loads the file, freezes the resource
        /// through the mode VA, sends a check, restores with freeze flags ignored, and then writes
        /// the real-time mode back. The real-time write is attempted whenever freezing succeeded,
        /// even if the check or restore failed.
        /// </summary>
        private EnumResultCode ExecuteHotRestartRestore(IsaRequest theRequest)
        {
            if (!targetHasMatchedVersion)
            { return unchecked((EnumResultCode)0x80040005); }
            EnumResultCode result = EnumResultCode.S_OK;
            if (IsReadyToExecute(theRequest))
            {
                try
                {
                    bool isErrorOccured = false;
                    // As with the freeze, the request value must be the string file name.
                    string filename = (string)theRequest.Value.Data;
                    // We first empty the server buffer
                    CipHotRestartLoad hrLoad = new CipHotRestartLoad();
                    if (hrLoad.SendHotRestartLoad(myNetStream, netRd, filename, notificationID) == false)
                    {
                        isErrorOccured = true;
                        OpcForm.OPCLog.Error("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", CipHotRestartLoad ERROR: "
                            + hrLoad.RetCheck);
                        result = unchecked((EnumResultCode)0x80040005);
                    }
                    if (isErrorOccured == false)
                    {
                        // If freezing fails, nothing after it is attempted.
                        if (PutResourceToFrozenMode() == true)	// Get to frozen mode
                        {
                            CipHotRestartCheck hrCheck = new CipHotRestartCheck();
                            if (hrCheck.SendHotRestartCheck(myNetStream, netRd, 2, notificationID)
                                == false)
                            {
                                isErrorOccured = true;
                                OpcForm.OPCLog.Error("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", CipHotRestartCheck ERROR: "
                                    + hrCheck.RetCheck);
                                result = unchecked((EnumResultCode)0x80040005);
                            }
                            if (isErrorOccured == false)
                            {
                                // The restore runs only when the check succeeded.
                                CipHotRestartRestore hrRestore = new CipHotRestartRestore();
                                // Restore data on target from host files in backup
                                if (hrRestore.SendHotRestartRestore(myNetStream, netRd,	// true causes Freeze flags to be ignored
                                    true, notificationID) == false)
                                {
                                    isErrorOccured = true;
                                    OpcForm.OPCLog.Error("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", EtcpHotRestartRestore ERROR: "
                                        + hrRestore.RetCheck);
                                    result = unchecked((EnumResultCode)0x80040005);
                                }
                            }
                            // Runs after both a successful and a failed check or restore.
                            if (PutResourceToRealTimeMode() == false)	// Put back in real time mode
                            {
                                isErrorOccured = true;
                                OpcForm.OPCLog.Error("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", PutResourceToRealTimeMode ERROR");
                                result = unchecked((EnumResultCode)0x80040005);
                            }
                        }
                        else
                        {
                            isErrorOccured = true;
                            OpcForm.OPCLog.Error("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", PutResourceToFrozenMode ERROR");
                            result = unchecked((EnumResultCode)0x80040005);
                        }
                    }
                    // The outcome collects every step above: any one failure answers the original
                    // value as BAD.
                    if (isErrorOccured == false)
                    {
                        string myText = "empty";
                        theRequest.Value = new ValueQT(myText,
                            EnumQuality.GOOD | EnumQuality.NON_SPECIFIC,
                            DateTime.UtcNow);
                        OpcForm.OPCLog.Debug("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", Restored HOT target data from " + filename + " successfully");
                    }
                    else
                    {
                        theRequest.Value = new ValueQT(theRequest.Value.Data,
                            EnumQuality.BAD,
                            DateTime.UtcNow);
                        OpcForm.OPCLog.Error("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", Could not Restore HOT target data");
                        result = unchecked((EnumResultCode)0x80040005);
                    }
                }
                catch (Exception e) // Element not bound?? Null reference
                {
                    string myText = "Exception Occured";
                    theRequest.Value = new ValueQT(myText,
                        EnumQuality.BAD,
                        DateTime.UtcNow);
                    result = unchecked((EnumResultCode)0x80040005);
                    OpcForm.OPCLog.Error("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", Could not freeze HOT data", e);
                    OpcCrashDump.CreateMiniDump(this.ToString() + "4");
                }
                opcRequestVarList.CommandStatus = ThreadCommandStatus.IDLE;
            }
            else
            {
                result = unchecked((EnumResultCode)0x80040005);
            }
            return result;
        }

        /// <summary>
        /// Parses a command string such as "C=5,I1=10,I2=20", upper-cased first, into a command
        /// number and up to four info words, then sends them. After the first "=" the text is
        /// "5,I1=10,I2=20", so the command is 5. The loop then takes "10" into myInfo[0] and "20"
        /// into myInfo[1]. Without "C=" the command stays 0 with zero info and is still sent.
        /// </summary>
        private EnumResultCode ExecuteCustomCommand(IsaRequest theRequest)
        {
            EnumResultCode result = EnumResultCode.S_OK;
            // The value must be a string. ToUpperInvariant lets lower-case input such as "c=5"
            // match.
            string dataCommand = ((string)theRequest.Value.Data).ToUpperInvariant();
            string subString = "BadFood";
            uint myCommand = 0;
            // Info words default to 0, so unused slots are sent as zeros.
            uint[] myInfo = new uint[4];
            if (dataCommand.Contains("C=") == true)
            {
                // The command number is the text between the first "=" and the next comma, or the
                // whole remainder when there is no comma.
                dataCommand = dataCommand.Remove(0, dataCommand.IndexOf("=") + 1);
                if (dataCommand.Contains(",") == true)
                {
                    subString = dataCommand.Remove(dataCommand.IndexOf(","));
                    myCommand = Convert.ToUInt32(subString);
                }
                else
                {
                    myCommand = Convert.ToUInt32(dataCommand);
                }
                int i = 0;
                // Each pass drops the text up to the next "=" and takes the number before the
                // following comma, or the rest when no comma remains. Non-numeric text makes
                // Convert throw, and the exception reaches Run's catch.
                while (dataCommand.Contains("=") == true)
                {
                    dataCommand = dataCommand.Remove(0, dataCommand.IndexOf("=") + 1);
                    if (dataCommand.Contains(",") == true)
                    {
                        subString = dataCommand.Remove(dataCommand.IndexOf(","));
                        myInfo[i] = Convert.ToUInt32(subString);
                        i++;
                    }
                    else
                    {
                        myInfo[i] = Convert.ToUInt32(dataCommand);
                        i++;
                    }
                }
            }
            // The answer is kept in lastCustomCommandResults for the three GetCustomCommand
            // handlers. This handler does not go through IsReadyToExecute, so it is attempted
            // whatever the resource state.
            if (lastCustomCommandResults.SendCustomCommand(myNetStream, netRd, myCommand, myInfo, notificationID)
                == true)
            {
                OpcForm.OPCLog.Info("IsaComCipResThread: IP:" + hostName + ", Sent Resource CustomCommand successfully");
                string myText = "";
                // Success answers an empty string with GOOD quality.
                theRequest.Value = new ValueQT(myText,
                    EnumQuality.GOOD | EnumQuality.NON_SPECIFIC,
                    DateTime.UtcNow);
            }
            else
            {
                OpcForm.OPCLog.Error("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", Resource CustomCommand ERROR: "
                    + lastCustomCommandResults.RetCheck);
                // Failure keeps the command text, marked BAD.
                theRequest.Value = new ValueQT(theRequest.Value.Data,
                    EnumQuality.BAD,
                    DateTime.UtcNow);
                result = unchecked((EnumResultCode)0x80040005);
            }
            opcRequestVarList.CommandStatus = ThreadCommandStatus.IDLE;
            return result;
        }

        /// <summary>
        /// Returns ServerState from the last custom command's answer, with GOOD quality and no
        /// target traffic. Before any command it is whatever a new CipCustomCommand holds.
        /// </summary>
        private EnumResultCode ExecuteGetCustomCommandServerState(IsaRequest theRequest)
        {
            EnumResultCode result = EnumResultCode.S_OK;
            theRequest.Value = new ValueQT(lastCustomCommandResults.ServerState,
                EnumQuality.GOOD | EnumQuality.NON_SPECIFIC,
                DateTime.UtcNow);
            opcRequestVarList.CommandStatus = ThreadCommandStatus.IDLE;
            return result;
        }

        /// <summary>
        /// Returns ReturnCode from the last custom command's answer, locally.
        /// </summary>
        private EnumResultCode ExecuteGetCustomCommandReturnCode(IsaRequest theRequest)
        {
            EnumResultCode result = EnumResultCode.S_OK;
            theRequest.Value = new ValueQT(lastCustomCommandResults.ReturnCode,
                EnumQuality.GOOD | EnumQuality.NON_SPECIFIC,
                DateTime.UtcNow);
            opcRequestVarList.CommandStatus = ThreadCommandStatus.IDLE;
            return result;
        }
        
        /// <summary>
        /// Returns ReturnCodeString from the last custom command's answer, locally.
        /// </summary>
        private EnumResultCode ExecuteGetCustomCommandReturnCodeString(IsaRequest theRequest)
        {
            EnumResultCode result = EnumResultCode.S_OK;
            theRequest.Value = new ValueQT(lastCustomCommandResults.ReturnCodeString, 
                EnumQuality.GOOD | EnumQuality.NON_SPECIFIC, 
                DateTime.UtcNow);
            opcRequestVarList.CommandStatus = ThreadCommandStatus.IDLE;
            return result;
        }

        /// <summary>
        /// Full project download. It checks readiness and download capability, then runs
        /// DownloadProject. A not-ready resource returns the initial failure code 0x80040005. A
        /// refused capability check or a failed download answers the original value as BAD with
        /// 0xC0040004, and success answers "empty" with S_OK.
        /// </summary>
        private EnumResultCode ExecuteDownloadProject(IsaRequest theRequest, bool saveAfterDownload)
        {
            // The result starts as the failure code, so only the success path below changes it.
            EnumResultCode result = unchecked((EnumResultCode)0x80040005);
            if (IsReadyToExecute(theRequest))
            {
                if (CheckDownloadCapability(theRequest, moduleName, resRdcc, resCapabilities))
                {
                    if (DownloadProject(theRequest, saveAfterDownload))
                    {
                        string myText = "empty";
                        theRequest.Value = new ValueQT(myText,
                            EnumQuality.GOOD | EnumQuality.NON_SPECIFIC,
                            DateTime.UtcNow);
                        OpcForm.OPCLog.Info("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", Download a project successfully");
                        result = EnumResultCode.S_OK;
                    }
                    else
                    {
                        theRequest.Value = new ValueQT(theRequest.Value.Data,
                            EnumQuality.BAD,
                            DateTime.UtcNow);
                        OpcForm.OPCLog.Error("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", Could not make a DOWNLOAD project");
                        result = unchecked((EnumResultCode)0xC0040004);
                    }
                }
                else
                {
                    // A refused capability check gives the same BAD answer and code as a failed
                    // download.
                    theRequest.Value = new ValueQT(theRequest.Value.Data,
                        EnumQuality.BAD,
                        DateTime.UtcNow);
                    result = unchecked((EnumResultCode)0xC0040004);
                }
                opcRequestVarList.CommandStatus = ThreadCommandStatus.IDLE;
            }
            return result;
        }

        /// <summary>
        /// Same flow as ExecuteDownloadProject, but for an online modification through
        /// DownloadModification, which also accepts the change on the target.
        /// </summary>
        private EnumResultCode ExecuteDownloadModification(IsaRequest theRequest, bool saveAfterDownload)
        {
            EnumResultCode result = unchecked((EnumResultCode)0x80040005);
            if (IsReadyToExecute(theRequest))
            {
                if (CheckDownloadCapability(theRequest, moduleName, resRdcc, resCapabilities))
                {
                    if (DownloadModification(theRequest, saveAfterDownload))
                    {
                        string myText = "empty";
                        theRequest.Value = new ValueQT(myText,
                            EnumQuality.GOOD | EnumQuality.NON_SPECIFIC,
                            DateTime.UtcNow);
                        OpcForm.OPCLog.Debug("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", Download a project modification successfully");
                        result = EnumResultCode.S_OK;
                    }
                    else
                    {
                        theRequest.Value = new ValueQT(theRequest.Value.Data,
                            EnumQuality.BAD,
                            DateTime.UtcNow);
                        OpcForm.OPCLog.Error("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", Could not make a DOWNLOAD MODIFICATION");
                        result = unchecked((EnumResultCode)0xC0040004);
                    }
                }
                else
                {
                    theRequest.Value = new ValueQT(theRequest.Value.Data,
                        EnumQuality.BAD,
                        DateTime.UtcNow);
                    result = unchecked((EnumResultCode)0xC0040004);
                }
                opcRequestVarList.CommandStatus = ThreadCommandStatus.IDLE;
            }
            return result;
        }

        /// <summary>
        /// Transfers a modification without accepting it. Unlike the other download handlers it
        /// skips IsReadyToExecute, so it runs even when the resource is not running. Acceptance or
        /// cleanup comes later from ExecuteDownloadedModificationAccept.
        /// </summary>
        private EnumResultCode ExecuteDownloadModificationForAgreement(IsaRequest theRequest)
        {
            EnumResultCode result = unchecked((EnumResultCode)0x80040005);
            if (CheckDownloadCapability(theRequest, moduleName, resRdcc, resCapabilities))
            {
                if (DownloadModificationForAgreement(theRequest))
                {
                    string myText = "empty";
                    theRequest.Value = new ValueQT(myText,
                        EnumQuality.GOOD | EnumQuality.NON_SPECIFIC,
                        DateTime.UtcNow);
                    OpcForm.OPCLog.Debug("IsaComCipResThread: IP:" + hostName + " R:" + resourceNumber + ", Download a project modification and a request for download Agreement successfully");
                    result = EnumResultCode.S_OK;
                }
                else
                {
                    theRequest.Value = new ValueQT(theRequest.Value.Data,
                        EnumQuality.BAD,
                        DateTime.UtcNow);
                    OpcForm.OPCLog.Error("IsaComResTIsaComCipResThreadhread: IP:" + hostName + " R:" + resourceNumber + ", Could not download the project modification and get the download Agreement");
                    result = unchecked((EnumResultCode)0xC0040004);
                }
            }
            else
            {
                theRequest.Value = new ValueQT(theRequest.Value.Data,
                    EnumQuality.BAD,
                    DateTime.UtcNow);
                result = unchecked((EnumResultCode)0xC0040004);
            }
            opcRequestVarList.CommandStatus = ThreadCommandStatus.IDLE;
            return result;
        }

        /// <summary>
        /// Sends the target symbol file through DownloadSymbolTable and answers "empty" as GOOD, or
        /// the original value as BAD with the failure code.
        /// </summary>
        private EnumResultCode ExecuteDownloadSymbolTable(IsaRequest theRequest)
        {
            EnumResultCode result = EnumResultCode.S_OK;
            if (IsReadyToExecute(theRequest))
            {
                if (DownloadSymbolTable(theRequest))
                {
                    string myText = "empty";
                    theRequest.Value = new ValueQT(myText,
                        EnumQuality.GOOD | EnumQuality.NON_SPECIFIC,
                        DateTime.UtcNow);
                    OpcForm.OPCLog.Debug("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", Download Symbol Table successfully");
                }
                else
                {
                    theRequest.Value = new ValueQT(theRequest.Value.Data,
                        EnumQuality.BAD,
                        DateTime.UtcNow);
                    OpcForm.OPCLog.Error("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", Could not make a DOWNLOAD symbol table");
                    result = unchecked((EnumResultCode)0x80040005);
                }
                opcRequestVarList.CommandStatus = ThreadCommandStatus.IDLE;
            }
            else
            {
                result = unchecked((EnumResultCode)0x80040005);
            }
            return result;
        }

        /// <summary>
        /// Fetches the breakpoint list into breakpointList, page by page. The request value must
        /// contain "=" followed by the breakpoint count, e.g. "N=5", and NUL characters are
        /// stripped before parsing. Each breakpoint adds "POU=p,LINE=s,", so two breakpoints give
        /// "POU=2,LINE=7,POU=4,LINE=1,", and an empty list gives "No Breakpoint". The request gets
        /// no new value; ExecuteGetBreakpointList returns the text.
        /// </summary>
        private EnumResultCode ExecuteSetToGetBreakpointList(IsaRequest theRequest)
        {
            if (!targetHasMatchedVersion)
            { return unchecked((EnumResultCode)0x80040005); }
            EnumResultCode result = EnumResultCode.S_OK;
            if (IsReadyToExecute(theRequest))
            {
                bool isErrorOccured = false;
                try
                {
                    string dataCommand = (string)theRequest.Value.Data;
                    if (dataCommand.Contains("=") == true)
                    {
                        CipDebugGetBreakList getBreakList = new CipDebugGetBreakList();
                        // The first page asks for the largest page size the list object allows;
                        // later rounds ask for what the totals leave.
                        ushort numberBreakInList = getBreakList.BreakpointMaxCountInList;
                        ushort numberBreakpoints = 0;
                        ushort countBreakPoints = 0;
                        // Everything after the first "=" is the count, so "N=5\0" yields 5 once
                        // the NUL is removed.
                        string subString = dataCommand.Substring(dataCommand.IndexOf("=") + 1);
                        if (subString.Contains("\0") == true)
                        {
                            subString = subString.Replace("\0", "");
                        }
                        numberBreakpoints = Convert.ToUInt16(subString);
                        // Pages are requested from offset countBreakPoints. After each page the
                        // loop continues with the total minus that page's count, so a total of 3
                        // returned in one page of 3 ends after one round.
                        while (numberBreakInList > 0)
                        {
                            if (getBreakList.SendDebugGetBreakList(myNetStream, netRd, countBreakPoints, numberBreakpoints, notificationID) == false)
                            {
                                OpcForm.OPCLog.Error("IsaComCipResThread: IP:" + hostName + " R:" + resourceNumber + ", Get BREAKPOINT LIST ERROR: "
                                    + getBreakList.RetCheck);
                                // A failed page ends the loop and keeps whatever text was already
                                // built.
                                numberBreakInList = 0;
                                isErrorOccured = true;
                                result = unchecked((EnumResultCode)0x80040005);
                            }
                            else
                            {
                                ushort count = getBreakList.BreakpointCountInList;
                                // On the first page the list is reset, to empty or to "No
                                // Breakpoint", so text from an earlier fetch is not carried into
                                // this one.
                                if (count == 0 && countBreakPoints == 0)
                                {
                                    breakpointList = "No Breakpoint";
                                }
                                else if (countBreakPoints == 0)
                                {
                                    breakpointList = "";	// reset the breakpoint list
                                }
                                while (count > 0)
                                {
                                    Str_breakpoint breakpoint;
                                    breakpoint = getBreakList.NextBreakpoint;
                                    // Entries are appended with no separator other than the
                                    // trailing comma, matching the form clients parse back.
                                    breakpointList += "POU=";
                                    breakpointList += breakpoint.pouNumber.ToString();
                                    breakpointList += ",";
                                    breakpointList += "LINE=";
                                    breakpointList += breakpoint.stepID.ToString();
                                    breakpointList += ",";
                                    count--;
                                }
                                // countBreakPoints becomes the offset of the next page.
                                countBreakPoints += getBreakList.BreakpointCountInList;
                                numberBreakInList = (ushort)
                                    (getBreakList.BreakpointTotalCount - getBreakList.BreakpointCountInList);
                            }
                        }
                    }
                    else
                    {
                        // A value without "=" is only logged as an error; result stays S_OK and
                        // breakpointList is left unchanged.
                        isErrorOccured = true;
                    }
                }
                catch (Exception e)// Element not bound?? Null reference
                {
                    OpcForm.OPCLog.Error("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", Get BREAKPOINT LIST ERROR", e);
                    isErrorOccured = true;
                    result = unchecked((EnumResultCode)0x80040005);
                    OpcCrashDump.CreateMiniDump(this.ToString() + "5");
                }
                finally	// We set the variable
                {
                    if (isErrorOccured == true)
                    {
                        OpcForm.OPCLog.Debug("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", Get Resource Breakpoint List ERROR");
                    }
                    else
                    {
                        OpcForm.OPCLog.Debug("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", Get Resource Breakpoint List successfully");
                    }
                }
                opcRequestVarList.CommandStatus = ThreadCommandStatus.IDLE;
            }
            return result;
        }

        /// <summary>
        /// Returns the text stored by the last ExecuteSetToGetBreakpointList, which is the initial
        /// empty string if no fetch has run yet.
        /// </summary>
        private EnumResultCode ExecuteGetBreakpointList(IsaRequest theRequest)
        {
            if (!targetHasMatchedVersion)
            { return unchecked((EnumResultCode)0x80040005); }
            EnumResultCode result = EnumResultCode.S_OK;
            if (IsReadyToExecute(theRequest))
            {
                // We send the Breakpoint asked in SET - gotten
                theRequest.Value = new ValueQT(breakpointList,
                   EnumQuality.GOOD | EnumQuality.NON_SPECIFIC,
                   DateTime.UtcNow);
                opcRequestVarList.CommandStatus = ThreadCommandStatus.IDLE;
                OpcForm.OPCLog.Debug("IsaComCipResThread: GetResourceBreakpointList Answered, IP:" + hostName + ", Res:" + resourceNumber);
            }
            else
            {
                result = unchecked((EnumResultCode)0x80040005);
            }
            return result;
        }


        /// <summary>
        /// Sets the resource cycle time from a float request value by writing system variables.
        /// With the modulating-blocking capability, a fractional time whose value ×1000 is under
        /// 32766 is written in thousandths to the TIC-times VA, with the flags VA set true: 2.5
        /// becomes 2500. A whole time such as 10.0, or a large one such as 40.5 (40500 ≥ 32766),
        /// sets the flag false and writes the truncated value, 10 or 40, to the time VA. Without
        /// that capability only the time VA is written.
        /// </summary>
        private EnumResultCode ExecuteSetCycleTime(IsaRequest theRequest)
        {
            bool isFloat = false;
            bool isModulatedBlockingTime = false;
            bool resCapabilitiesGotten = false;
            // Fixed system VAs for the blocking flags, the blocking time and the TIC times.
            const uint ISA_MODULATEDBLOCKING_FLAGSVA = 0x16C;
            const uint ISA_MODULATEDBLOCKING_TIMEVA = 0x10C;
            const uint ISA_MODULATEDBLOCKING_GETTICTIMESVA = 0x174;
            float myCycleTime = 0;
            Hashtable myWriteList = new Hashtable();
            ReadWriteRequest myWrite;
            if (!targetHasMatchedVersion)
            { return unchecked((EnumResultCode)0x80040005); }
            if (IsReadyToExecute(theRequest))
            {
                // These capabilities come from the management thread, which ConnectToLogicalModule
                // updates. The write-without-answer bit below comes from this thread's own
                // resCapabilities.
                if (myCmgThread.ResCapabilitiesGotten == true)
                {
                    resCapabilitiesGotten = true;
                    if ((myCmgThread.ResCapabilities & (uint)EnumResourceCapabilities.ISA_CAP_MODULATING_BLKTIME) != 0)
                    {
                        isModulatedBlockingTime = true;
                    }
                }
                // The unboxing cast requires a boxed float; any other type throws and ends in
                // Run's generic catch.
                myCycleTime = (float)theRequest.Value.Data;
                if (isModulatedBlockingTime == true)
                {
                    // Math.Round rounds halves to even (2.5 gives 2), but only the equality
                    // matters here: any fractional part makes difference true.
                    float rounding = (float)Math.Round((Double)myCycleTime);
                    bool difference = ((rounding == myCycleTime) ? false : true);
                    myCycleTime = myCycleTime * 1000;
                    // Otherwise the original value is restored, so the later uint cast truncates
                    // it rather than the scaled one.
                    if ((myCycleTime < 32766) && (difference != false))
                    {
                        isFloat = true;
                    }
                    else
                    {
                        myCycleTime = (float)theRequest.Value.Data;
                    }
                }
                if ((resCapabilitiesGotten == true) && (isModulatedBlockingTime == true) && (isFloat == true))
                {
                    // Fractional case: the flag is set true and the thousandths go to the
                    // TIC-times VA as an INT32.
                    myWrite = new ReadWriteRequest((IsaVariableIXLSimpleType)IsaDataType.IsaDtBool);
                    myWrite.VA = ISA_MODULATEDBLOCKING_FLAGSVA;
                    myWrite.ValueBool = true;
                    myWriteList.Add(myWrite.VA, myWrite);
                    myWrite = new ReadWriteRequest((IsaVariableIXLSimpleType)IsaDataType.IsaDtInt32);
                    myWrite.VA = ISA_MODULATEDBLOCKING_GETTICTIMESVA;
                    myWrite.ValueInt32 = (int)myCycleTime;
                    myWriteList.Add(myWrite.VA, myWrite);
                }
                else if ((resCapabilitiesGotten == true) && (isModulatedBlockingTime == true) && (isFloat == false))
                {
                    // Whole or large case: the flag is set false and the value goes to the time VA
                    // as an unsigned 32-bit value.
                    myWrite = new ReadWriteRequest((IsaVariableIXLSimpleType)IsaDataType.IsaDtBool);
                    myWrite.VA = ISA_MODULATEDBLOCKING_FLAGSVA;
                    myWrite.ValueBool = false;
                    myWriteList.Add(myWrite.VA, myWrite);
                    myWrite = new ReadWriteRequest((IsaVariableIXLSimpleType)IsaDataType.IsaDtInt32Unsigned);
                    myWrite.VA = ISA_MODULATEDBLOCKING_TIMEVA;
                    myWrite.ValueUInt32 = (uint)myCycleTime;
                    myWriteList.Add(myWrite.VA, myWrite);
                }
                else if (resCapabilitiesGotten == true)
                {
                    // No modulating capability: only the time VA is written.
                    myWrite = new ReadWriteRequest((IsaVariableIXLSimpleType)IsaDataType.IsaDtInt32Unsigned);
                    myWrite.VA = ISA_MODULATEDBLOCKING_TIMEVA;
                    myWrite.ValueUInt32 = (uint)myCycleTime;
                    myWriteList.Add(myWrite.VA, myWrite);
                }
                // With capabilities not yet known, nothing is sent and the request value stays as
                // the client wrote it.
                if (resCapabilitiesGotten == true)
                {
                    bool writeWithoutAnswerSupported = false;
                    if ((resCapabilities & (uint)EnumResourceCapabilities.ISA_CAP_WRITE_WITHOUT_ANSWER) != 0)
                    {
                        writeWithoutAnswerSupported = true;
                    }
                    if (myWriteRequest.SendRequest(myNetStream, netRd, myWriteList, writeWithoutAnswerSupported)
                        == false)
                    {
                        OpcForm.OPCLog.Error("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", ExecuteSetCycleTime : WRITE ERROR with the target: " + myWriteRequest.RetCheck);
                        // The answer reports the sent number as an int, e.g. 2500 for 2.5 in the
                        // fractional case.
                        theRequest.Value = new ValueQT((int)myCycleTime,
                            EnumQuality.BAD,
                            DateTime.UtcNow);
                    }
                    else
                    {
                        theRequest.Value = new ValueQT((int)myCycleTime,
                            EnumQuality.GOOD | EnumQuality.NON_SPECIFIC,
                            DateTime.UtcNow);
                    }
                }
                // S_OK is returned once the resource is ready, even if the write failed; a failed
                // write is visible only as BAD quality.
                return EnumResultCode.S_OK;
            }
            return unchecked((EnumResultCode)0x80040005);
        }

        /// <summary>
        /// Fetches the call stack page by page and answers it as text, one group per entry, such as
        /// "POU=1, VA=200, SFC VA=0, code type=TIC, ". Any failed page answers "Error" as BAD, but
        /// the method still returns S_OK once the resource was ready.
        /// </summary>
        private EnumResultCode ExecuteGetCallStack(IsaRequest theRequest)
        {
            if (!targetHasMatchedVersion)
            { return unchecked((EnumResultCode)0x80040005); }
            if (IsReadyToExecute(theRequest))
            {
                bool isErrorOccured = false;
                CipDebugGetCallStack getCallStack = new CipDebugGetCallStack();
                ushort countEntry = 0;
                ushort numberEntryInList;
                string CallStackDetails = "";
                ushort numberEntries = getCallStack.CallStackEntryCountInList;
                numberEntryInList = getCallStack.CallStackEntryMaxCountInLIst;
                CallStackDetails = "";	// reset the CallStack details list
                numberEntries = getCallStack.CallStackEntryCountInList;
                // Paging mirrors the breakpoint fetch: start at countEntry, add each page's
                // entries, and continue while the total minus the current page's count is
                // positive.
                while (numberEntryInList > 0)
                {
                    if (getCallStack.SendDebugGetCallStack(myNetStream, netRd, countEntry, notificationID) == false)
                    {
                        // A failed page ends paging, and the text gathered so far is discarded in
                        // favour of "Error".
                        OpcForm.OPCLog.Error("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", Get CALL STACK ERROR: "
                            + getCallStack.RetCheck);
                        numberEntryInList = 0;
                        isErrorOccured = true;
                    }
                    else
                    {
                        numberEntries = getCallStack.CallStackEntryCountInList;
                        // Add the number of entries in list string
                        while (numberEntries > 0)
                        {
                            Str_call_stack nextEntry;
                            nextEntry = getCallStack.NextCallStackEntry;
                            CallStackDetails += "POU=";
                            CallStackDetails += nextEntry.pouNumber.ToString();
                            CallStackDetails += ", ";
                            CallStackDetails += "VA=";
                            CallStackDetails += nextEntry.instanceVA.ToString();
                            CallStackDetails += ", ";
                            CallStackDetails += "SFC VA=";
                            CallStackDetails += nextEntry.sfcVA.ToString();
                            CallStackDetails += ", ";
                            CallStackDetails += "code type=";
                            // Code type 1 prints TIC and anything else prints C, as in the
                            // resource info text.
                            if (nextEntry.codeType == 1)
                            {
                                CallStackDetails += "TIC";
                            }
                            else
                            {
                                CallStackDetails += "C";
                            }
                            CallStackDetails += ", ";
                            numberEntries--;
                        }
                        // countEntry becomes the offset of the next page.
                        countEntry += getCallStack.CallStackEntryCountInList;
                        numberEntryInList = (ushort)
                            (getCallStack.CallStackEntryTotalCount - getCallStack.CallStackEntryCountInList);
                    }
                }
                if (isErrorOccured == true)
                {
                    string myText = "Error";
                    theRequest.Value = new ValueQT(myText,
                        EnumQuality.BAD,
                        DateTime.UtcNow);
                }
                else
                {
                    theRequest.Value = new ValueQT(CallStackDetails,
                           EnumQuality.GOOD | EnumQuality.NON_SPECIFIC,
                           DateTime.UtcNow);
                    OpcForm.OPCLog.Debug("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", Get Resource Call Stack successfully");
                }
                return EnumResultCode.S_OK;
            }
            return unchecked((EnumResultCode)0x80040005);
        }

        /// <summary>
        /// Sets one breakpoint from text of the form "POU=&lt;pou&gt;,LINE=&lt;step&gt;". For
        /// "POU=3,LINE=12", the number between the first "=" and the first "," is 3. Dropping the
        /// text up to that "=" leaves "3,LINE=12", whose part after the next "=" is 12. A value
        /// missing "=" or "," answers "Error" as BAD without contacting the target.
        /// </summary>
        private EnumResultCode ExecuteSetBreakpoint(IsaRequest theRequest)
        {
            if (!targetHasMatchedVersion)
            { return unchecked((EnumResultCode)0x80040005); }
            EnumResultCode result = EnumResultCode.S_OK;
            if (IsReadyToExecute(theRequest))
            {
                bool isErrorOccured = false;
                Str_breakpoint breakpoint;
                breakpoint.pouNumber = 0;
                breakpoint.stepID = 0;
                try
                {
                    string dataCommand = (string)theRequest.Value.Data;
                    if ((dataCommand.Contains("=") == true) && (dataCommand.Contains(",") == true))
                    {
                        // The POU number is the text strictly between the first "=" and the first
                        // ",".
                        string subString = dataCommand.Substring(
                            dataCommand.IndexOf("=") + 1, dataCommand.IndexOf(",") - (dataCommand.IndexOf("=") + 1));
                        dataCommand = dataCommand.Substring(dataCommand.IndexOf("=") + 1);
                        // With no second "=", nothing is sent and the request still answers
                        // "empty" as GOOD.
                        if (dataCommand.Contains("=") == true)
                        {
                            string subString1 = dataCommand.Substring(dataCommand.IndexOf("=") + 1);
                            // Convert throws on non-numeric text or on values out of range for
                            // ushort and uint, which ends in the catch below.
                            breakpoint.pouNumber = Convert.ToUInt16(subString);
                            breakpoint.stepID = Convert.ToUInt32(subString1);
                            CipDebugSetBreakpoint setBreak = new CipDebugSetBreakpoint();
                            if (setBreak.SendDebugSetBreakpoint(myNetStream, netRd, breakpoint, notificationID) == false)
                            {
                                OpcForm.OPCLog.Error("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", SET BREAKPOINT ERROR: "
                                    + setBreak.RetCheck);
                                isErrorOccured = true;
                                result = unchecked((EnumResultCode)0x80040005);
                            }
                        }
                    }
                    else
                    {
                        isErrorOccured = true;
                    }
                }
                catch (Exception e)// Element not bound?? Null reference
                {
                    OpcForm.OPCLog.Error("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", SET BREAKPOINT ERROR", e);
                    isErrorOccured = true;
                    result = unchecked((EnumResultCode)0x80040005);
                    OpcCrashDump.CreateMiniDump(this.ToString() + "6");
                }
                // The final answer is "Error" as BAD or "empty" as GOOD.
                if (isErrorOccured == true)
                {
                    string myText = "Error";
                    theRequest.Value = new ValueQT(myText,
                        EnumQuality.BAD,
                        DateTime.UtcNow);
                }
                else
                {
                    string myText = "empty";
                    theRequest.Value = new ValueQT(myText,
                        EnumQuality.GOOD | EnumQuality.NON_SPECIFIC,
                        DateTime.UtcNow);
                    OpcForm.OPCLog.Debug("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", Set Resource Breakpoint successfully");
                }
                opcRequestVarList.CommandStatus = ThreadCommandStatus.IDLE;
            }
            else
            {
                result = unchecked((EnumResultCode)0x80040005);
            }
            return result;
        }

        /// <summary>
        /// Removes one breakpoint, parsed the same way as in ExecuteSetBreakpoint. For the
        /// remove-all request it uses a fixed "POU=0,line=0", which parses to POU 0 and step 0.
        /// </summary>
        private EnumResultCode ExecuteRemoveBreakpoint(IsaRequest theRequest)
        {
            if (!targetHasMatchedVersion)
            { return unchecked((EnumResultCode)0x80040005); }
            EnumResultCode result = EnumResultCode.S_OK;
            if (IsReadyToExecute(theRequest))
            {
                bool isErrorOccured = false;
                try
                {
                    // Only the remove-all request uses this default text; other requests replace
                    // it with their own value.
                    string dataCommand = "POU=0,line=0";
                    if (theRequest.IsaTransactionType != EtcpRequestCode.IsaRemoveAllBreakpoint)
                    {
                        dataCommand = (string)theRequest.Value.Data;
                    }
                    Str_breakpoint breakpoint;
                    breakpoint.pouNumber = 0;
                    breakpoint.stepID = 0;
                    // The parsing is the same as for setting: the text between the first "=" and
                    // "," is the POU, and the text after the second "=" is the step.
                    if ((dataCommand.Contains("=") == true) && (dataCommand.Contains(",") == true))
                    {
                        string subString = dataCommand.Substring(
                            dataCommand.IndexOf("=") + 1, dataCommand.IndexOf(",") - (dataCommand.IndexOf("=") + 1));
                        dataCommand = dataCommand.Substring(dataCommand.IndexOf("=") + 1);
                        if (dataCommand.Contains("=") == true)
                        {
                            string subString1 = dataCommand.Substring(dataCommand.IndexOf("=") + 1);
                            breakpoint.pouNumber = Convert.ToUInt16(subString);
                            breakpoint.stepID = Convert.ToUInt32(subString1);
                            CipDebugRemoveBreakpoint removeBreak = new CipDebugRemoveBreakpoint();
                            if (removeBreak.SendDebugRemoveBreakpoint(myNetStream, netRd, breakpoint, notificationID)
                                == false)
                            {
                                OpcForm.OPCLog.Error("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", REMOVE BREAKPOINT ERROR: "
                                    + removeBreak.RetCheck);
                                isErrorOccured = true;
                                result = unchecked((EnumResultCode)0x80040005);
                            }
                            else
                            {
                                OpcForm.OPCLog.Debug("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", Remove Resource Breakpoint successfully");
                            }
                        }
                    }
                    else
                    {
                        isErrorOccured = true;
                        result = unchecked((EnumResultCode)0x80040005);
                    }
                }
                catch (Exception e) // Element not bound?? Null reference
                {
                    OpcForm.OPCLog.Error("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", REMOVE BREAKPOINT ERROR", e);
                    result = unchecked((EnumResultCode)0x80040005);
                    OpcCrashDump.CreateMiniDump(this.ToString() + "7");
                }
                if (isErrorOccured == true)
                {
                    string myText = "Error";
                    theRequest.Value = new ValueQT(myText,
                        EnumQuality.BAD,
                        DateTime.UtcNow);
                }
                else
                {
                    string myText = "empty";
                    theRequest.Value = new ValueQT(myText,
                        EnumQuality.GOOD | EnumQuality.NON_SPECIFIC,
                        DateTime.UtcNow);
                    OpcForm.OPCLog.Debug("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", Remove Resource Breakpoint successfully");
                }
                opcRequestVarList.CommandStatus = ThreadCommandStatus.IDLE;
            }
            else
            {
                result = unchecked((EnumResultCode)0x80040005);
            }
            return result;
        }

        /// <summary>
        /// Sends one debug step command, casting the request value to IsaStepCommand. Success
        /// answers "empty" as GOOD; failure answers "Error" as BAD with the failure code.
        /// </summary>
        private EnumResultCode ExecuteStepCommand(IsaRequest theRequest)
        {
            if (!targetHasMatchedVersion)
            { return unchecked((EnumResultCode)0x80040005); }
            EnumResultCode result = EnumResultCode.S_OK;
            if (IsReadyToExecute(theRequest))
            {
                CipDebugExecuteStep executeStep = new CipDebugExecuteStep();
                IsaStepCommand step = (IsaStepCommand)theRequest.Value.Data;
                if (executeStep.SendDebugExecuteStepCommand(myNetStream, netRd, step, notificationID) == false)
                {
                    OpcForm.OPCLog.Error("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", EXECUTE STEP COMMAND ERROR: "
                        + executeStep.RetCheck);
                    string myText = "Error";
                    theRequest.Value = new ValueQT(myText,
                        EnumQuality.BAD,
                        DateTime.UtcNow);
                    result = unchecked((EnumResultCode)0x80040005);
                }
                else
                {
                    string myText = "empty";
                    theRequest.Value = new ValueQT(myText,
                        EnumQuality.GOOD | EnumQuality.NON_SPECIFIC,
                        DateTime.UtcNow);
                    OpcForm.OPCLog.Debug("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", Execute Step Command successfully");
                }
                opcRequestVarList.CommandStatus = ThreadCommandStatus.IDLE;
            }
            else
            {
                result = unchecked((EnumResultCode)0x80040005);
            }
            return result;
        }

        /// <summary>
        /// Asks the target to save the resource code, passing the request value as the response
        /// argument; it must be a boxed uint. The handler skips IsReadyToExecute, so it is
        /// attempted whatever the resource state. Success answers "empty" as GOOD.
        /// </summary>
        private EnumResultCode ExecuteSaveResourceCode(IsaRequest theRequest)
        {
            EnumResultCode result = EnumResultCode.S_OK;
            bool isErrorOccured = false;
            try
            {
                // The unboxing cast requires a uint; any other type lands in the catch below.
                uint theResponse = (uint)theRequest.Value.Data;
                CipResourceSaveCode rsave = new CipResourceSaveCode();
                if (rsave.SendResourceSaveCode(myNetStream, netRd, notificationID, theResponse) == false)
                {
                    OpcForm.OPCLog.Error("IsaComResThread: IP:" + hostName + " R:" + resourceNumber + ", Save Resource Code Error: "
                        + rsave.RetCheck);
                    isErrorOccured = true;
                }
            }
            catch (Exception e) // Element not bound?? Null reference
            {
                OpcForm.OPCLog.Error("IsaComResThread: IP:" + hostName + " R:" + resourceNumber + ", Save Resource Code Error", e);
                isErrorOccured = true;
                result = unchecked((EnumResultCode)0x80040005);
                OpcCrashDump.CreateMiniDump(this.ToString() + "6");
            }
            if (isErrorOccured == true)
            {
                string myText = "Error";
                theRequest.Value = new ValueQT(myText,
                    EnumQuality.BAD,
                    DateTime.UtcNow);
                result = unchecked((EnumResultCode)0x80040005);
            }
            else
            {
                string myText = "empty";
                theRequest.Value = new ValueQT(myText,
                    EnumQuality.GOOD | EnumQuality.NON_SPECIFIC,
                    DateTime.UtcNow);
                OpcForm.OPCLog.Info("IsaComResThread: IP:" + hostName + " R:" + resourceNumber + ", Save Resource Code successfully");
            }
            opcRequestVarList.CommandStatus = ThreadCommandStatus.IDLE;
            return result;
        }

        /// <summary>
        /// Sends a resource restore and then, only if that succeeded, one state query whose answer
        /// replaces resourceState.
        /// </summary>
        private EnumResultCode ExecuteRestoreResource(IsaRequest theRequest)
        {
            EnumResultCode result = EnumResultCode.S_OK;
            if (IsReadyToExecute(theRequest))
            {
                CipResourceRestore rrestore = new CipResourceRestore();
                if (rrestore.SendResourceRestore(myNetStream, netRd, notificationID) == false)
                {
                    theRequest.Value = new ValueQT(theRequest.Value.Data,
                        EnumQuality.BAD,
                        DateTime.UtcNow);
                    OpcForm.OPCLog.Error("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", RESTORE RESOURCE ERROR: "
                        + rrestore.RetCheck);
                    result = unchecked((EnumResultCode)0x80040005);
                }
                else
                {
                    theRequest.Value = new ValueQT(theRequest.Value.Data,
                        EnumQuality.GOOD | EnumQuality.NON_SPECIFIC,
                        DateTime.UtcNow);
                    OpcForm.OPCLog.Info("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", Restore Resource successfully");
                }
                opcRequestVarList.CommandStatus = ThreadCommandStatus.IDLE;
            }
            else
            {
                OpcForm.OPCLog.Error("IsaComResThread: IP:" + hostName + " Res:" + resourceNumber + ", RESTORE RESOURCE NOT DONE, RESOURCE NOT RUNNING");
                result = unchecked((EnumResultCode)0x80040005);
            }
            // A single query: the state is stored exactly as the target reports it right after the
            // command.
            if (result == EnumResultCode.S_OK)
            {
                // We have to read till the state change
                CipResourceGetState rs = new CipResourceGetState();
                if (rs.SendResourceGetState(myNetStream, netRd, notificationID) == false)
                {
                    OpcForm.OPCLog.Error("IsaComResThread: IP:" + hostName + " Res:" + resourceNumber + ", Could not get RESOURCE STATE");
                }
                else
                {
                    resourceState = rs.ResourceState;
                    OpcForm.OPCLog.Info("IsaComResThread: IP:" + hostName + " Res:" + resourceNumber + ", (Restore Command) Resource State = " +
                        resourceState);
                }// while state
            }
            return result;
        }

        /// <summary>
        /// Starts the resource, and success answers a null value as GOOD. The follow-up state query
        /// updates resourceState, which reopens reads when it reports Started.
        /// </summary>
        private EnumResultCode ExecuteStartResource(IsaRequest theRequest)
        {
            EnumResultCode result = EnumResultCode.S_OK;
            if (IsReadyToExecute(theRequest))
            {
                CipResourceStart rstart = new CipResourceStart();
                if (rstart.SendResourceStart(myNetStream, netRd, notificationID) == false)
                {
                    theRequest.Value = new ValueQT(theRequest.Value.Data,
                        EnumQuality.BAD,
                        DateTime.UtcNow);
                    OpcForm.OPCLog.Error("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", START RESOURCE ERROR: "
                        + rstart.RetCheck);
                    result = unchecked((EnumResultCode)0x80040005);
                }
                else
                {
                    theRequest.Value = new ValueQT(null,
                        EnumQuality.GOOD | EnumQuality.NON_SPECIFIC,
                        DateTime.UtcNow);
                    OpcForm.OPCLog.Info("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", Start Resource successfully");
                }
                opcRequestVarList.CommandStatus = ThreadCommandStatus.IDLE;
            }
            else
            {
                result = unchecked((EnumResultCode)0x80040005);
                OpcForm.OPCLog.Error("IsaComResThread: IP:" + hostName + " Res:" + resourceNumber + ", START RESOURCE NOT DONE, RESOURCE NOT RUNNING");
            }
            if (result == EnumResultCode.S_OK)
            {
                // We have to read till the state change
                CipResourceGetState rs = new CipResourceGetState();
                if (rs.SendResourceGetState(myNetStream, netRd, notificationID) == false)
                {
                    OpcForm.OPCLog.Error("IsaComResThread: IP:" + hostName + " Res:" + resourceNumber + ", Could not get RESOURCE STATE");
                }
                else
                {
                    resourceState = rs.ResourceState;
                    OpcForm.OPCLog.Info("IsaComResThread: IP:" + hostName + " Res:" + resourceNumber + ", (Start Command) Resource State = " +
                        resourceState);
                }// while state
            }
            return result;
        }

        /// <summary>
        /// Stops the resource. When the follow-up query reports NotRunning, Run's loop ends as soon
        /// as both queues are empty. It then sends a stop dialog, pauses one second and reconnects
        /// with a new start dialog.
        /// </summary>
        private EnumResultCode ExecuteStopResource(IsaRequest theRequest)
        {
            EnumResultCode result = EnumResultCode.S_OK;
            if (IsReadyToExecute(theRequest))
            {
                CipResourceStop rstop = new CipResourceStop();
                if (rstop.SendResourceStop(myNetStream, netRd, notificationID) == false)
                {
                    theRequest.Value = new ValueQT(theRequest.Value.Data,
                        EnumQuality.BAD,
                        DateTime.UtcNow);
                    OpcForm.OPCLog.Error("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", STOP RESOURCE ERROR: "
                        + rstop.RetCheck);
                    result = unchecked((EnumResultCode)0x80040005);
                }
                else
                {
                    theRequest.Value = new ValueQT(null,
                        EnumQuality.GOOD | EnumQuality.NON_SPECIFIC,
                        DateTime.UtcNow);
                    OpcForm.OPCLog.Debug("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", Stop Resource successfully");
                }
                opcRequestVarList.CommandStatus = ThreadCommandStatus.IDLE;
            }
            else
            {
                result = unchecked((EnumResultCode)0x80040005);
            }
            if (result == EnumResultCode.S_OK)
            {
                // We have to read till the state change
                CipResourceGetState rs = new CipResourceGetState();
                if (rs.SendResourceGetState(myNetStream, netRd, notificationID) == false)
                {
                    OpcForm.OPCLog.Error("IsaComResThread: IP:" + hostName + " Res:" + resourceNumber + ", Could not get RESOURCE STATE");
                }
                else
                {
                    resourceState = rs.ResourceState;
                    OpcForm.OPCLog.Info("IsaComResThread: IP:" + hostName + " Res:" + resourceNumber + ", (Stop Command) Resource State = " +
                        resourceState);
                }// while state
            }
            return result;
        }

        /// <summary>
        /// True for the five statistic request types that ExecuteIsaRequest routes to
        /// ExecuteStatisticRequest; the two lists have to stay in step.
        /// </summary>
        private bool IsRequestStatistic(IsaRequest theRequest)
        {
            if ((theRequest.IsaTransactionType == EtcpRequestCode.IsaCommAverageTime) ||
                (theRequest.IsaTransactionType == EtcpRequestCode.IsaCommMaxTime) ||
                (theRequest.IsaTransactionType == EtcpRequestCode.IsaCommNumber) ||
                (theRequest.IsaTransactionType == EtcpRequestCode.IsaCommMinTime) ||
                (theRequest.IsaTransactionType == EtcpRequestCode.IsaScheduledOthersRequestsPending))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Downloads a whole project from the folder named by the request's string value. Each step
        /// needs the previous one to succeed and the command not to be STOPPED_BY_REQUEST. The
        /// steps are: abort, prepare with the config file size, send &lt;module&gt;_Conf.xtc in
        /// packets, allocate POUs, send each &lt;module&gt;_pou_&lt;n&gt;.xtc listed in
        /// DwlOrder.txt, and link. Flash saving happens only when saveAfterDownload is true.
        /// Progress goes to the management thread's name and percent tables under this resource
        /// number.
        /// </summary>
        private bool DownloadProject(IsaRequest theRequest, bool saveAfterDownload)
        {
            // serverSize starts at the client limit and is replaced by the prepare answer's
            // MaxPacketSize before any packet is sent.
            uint serverSize = clientToServerMaxSize;
            // Without the OPC redistributable or with a target mode other than 1, nothing is sent
            // to the target at all.
            if (OpcForm.opcRedistributableInstalled == false)
            {
                OpcForm.OPCLog.Error("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber +
                    ", Cannot Download Project, OPC Foundation redistributable not installed");
                return false;
            }
            if (this.myCmgThread.TargetMode != 1)
            {
                OpcForm.OPCLog.Error("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", Cannot Download Project, Target is not in TIC code mode");
                return false;
            }
            OpcForm.OPCLog.Info("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", DownloadProject");
            // An abort is sent first, and its answer is not checked.
            CipDownloadAbort abort = new CipDownloadAbort();
            abort.SendDownloadAbort(myNetStream, netRd, notificationID);
            // Get the string files
            Hashtable theNameList = this.myCmgThread.CurrentDownloadedResourceFileNames;
            Hashtable thePercentList = this.myCmgThread.CurrentDownloadedResourceFilePercents;
            // NULs are removed from the folder string before paths are built, so "D\0" becomes
            // "D".
            string myFileDirectory = (string)theRequest.Value.Data;
            if (myFileDirectory.Contains("\0") == true)
            {
                myFileDirectory = myFileDirectory.Replace("\0", "");
            }
            // The config path is <folder>\<moduleName>_Conf.xtc. Without that file nothing is
            // prepared, every later step is skipped, and the method returns false.
            string configFileName = myFileDirectory + "\\";
            string subString = moduleName + "_Conf.xtc";
            configFileName += subString;
            System.IO.FileInfo configFile = new System.IO.FileInfo(configFileName);
            bool arePrepared = false;
            CipDownloadPrepare prepare = new CipDownloadPrepare();
            if (configFile.Exists == true)
            {
                // The prepare request announces the config file's length in bytes.
                if (prepare.SendDownloadPrepare(myNetStream, netRd, (uint)configFile.Length, notificationID) == false)
                {
                    OpcForm.OPCLog.Error("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", DOWNLOAD PREPARE ERROR: "
                            + prepare.RetCheck);
                }
                else
                {
                    OpcForm.OPCLog.Info("IsaComCipResThread: DownloadProject: Sent PREPARE config, hostName: " +
                        hostName + ", resourceNumber: " + resourceNumber);
                    arePrepared = true;
                }
            }
            else
            {
                OpcForm.OPCLog.Error("IsaComCipResThread: DOWNLOAD PROJECT ERROR, config file not found:" + configFileName);
            }

            bool configFileDownloaded = false;
            if (arePrepared)
            {
                bool isErrorOccured = false;
                uint downloadFileSeek = 0;
                uint totalSize = (uint)configFile.Length;
                uint currentPacketSize = 0;
                // The packet limit for the rest of the download is the smaller of this value and
                // clientToServerMaxSize.
                serverSize = prepare.MaxPacketSize;
                CipDownloadConfigPacket packet = new CipDownloadConfigPacket();
                Byte[] myFileToDownload = new Byte[configFile.Length];
                System.IO.BinaryReader myFileReader = new System.IO.BinaryReader(configFile.OpenRead());
                myFileReader.Read(myFileToDownload, 0, (int)configFile.Length);
                // The file is read whole and wrapped in an ArrayList so that slices can be copied
                // out with CopyTo.
                ArrayList myArrayToDownload = new ArrayList(myFileToDownload);
                // The progress tables are keyed by resource number. An existing entry is
                // overwritten, so the management thread sees the current file at 0 %.
                if (theNameList.ContainsKey(resourceNumber) == true)
                {
                    theNameList[resourceNumber] = subString;
                    thePercentList[resourceNumber] = (float)0;
                }
                else
                {
                    theNameList.Add(resourceNumber, subString);
                    thePercentList.Add(resourceNumber, (float)0);
                }
                while ((totalSize > 0) && (isErrorOccured == false))
                {
                    // Chunking example: for a 2500-byte file with client limit 974 and server
                    // limit 1000, the packets are 974, 974 and 552 bytes at offsets 0, 974 and
                    // 1948.
                    if ((totalSize > clientToServerMaxSize) || (totalSize > serverSize))
                    {
                        currentPacketSize = Math.Min(clientToServerMaxSize, serverSize);
                    }
                    else
                    {
                        currentPacketSize = totalSize;
                    }
                    Byte[] currentByteToSend = new Byte[currentPacketSize];
                    myArrayToDownload.CopyTo((int)downloadFileSeek, currentByteToSend, 0, (int)currentPacketSize);
                    if (packet.SendDownloadConfigPacket(myNetStream, netRd, downloadFileSeek, currentByteToSend, notificationID) == false)
                    {
                        // A failed packet stops the loop by zeroing the remaining size, and every
                        // later step is skipped.
                        isErrorOccured = true;
                        totalSize = 0;
                        OpcForm.OPCLog.Error("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", DOWNLOAD CONFIG PACKET ERROR: "
                            + packet.RetCheck);
                    }
                    else
                    {
                        totalSize = totalSize - currentPacketSize;
                        downloadFileSeek = downloadFileSeek + currentPacketSize;
                        // After the first packet of that example, progress is 974 / 2500 × 100 =
                        // 38.96 %.
                        thePercentList[resourceNumber] = (downloadFileSeek / (float)configFile.Length) * 100;
                    }
                }
                configFileDownloaded = (isErrorOccured == true) ? false : true;
                if (configFileDownloaded == true)
                {
                    OpcForm.OPCLog.Info("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber +
                        ", DownloadProject : Downloaded config file successfully");
                }
                myFileReader.Close();
            }
            // A stop request between steps cancels the remaining ones; this check repeats after
            // each step.
            if (opcRequestVarList.CommandStatus == ThreadCommandStatus.STOPPED_BY_REQUEST)
            {
                configFileDownloaded = false;
            }
            bool pouAllocSent = false;
            //Alloc POU
            if (configFileDownloaded == true)
            {
                CipDownloadPouAlloc pouAlloc = new CipDownloadPouAlloc();
                if (pouAlloc.SendDownloadPouAlloc(myNetStream, netRd, notificationID) == false)
                {
                    // A bad target name gets its own log message naming the target that the
                    // management thread reports.
                    if (pouAlloc.RetCheck == IsaReturnedCheck.ISA_RC_BADTGTNAME)
                    {
                        OpcForm.OPCLog.Error("IsaComCipResThread: DownloadProject : Project target name: " +
                            this.myCmgThread.TargetName + " not the same as the target one");
                    }
                    else
                    {
                        OpcForm.OPCLog.Error("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", DOWNLOAD POU ALLOC ERROR: "
                            + pouAlloc.RetCheck);
                    }
                }
                else
                {
                    OpcForm.OPCLog.Info("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", DownloadProject : Sent POU ALLOC");
                    pouAllocSent = true;
                }
            }
            if (opcRequestVarList.CommandStatus == ThreadCommandStatus.STOPPED_BY_REQUEST)
            {
                pouAllocSent = false;
            }
            bool downloadDescriptorRead = false;
            //Download POUs
            string orderFileName = myFileDirectory + "\\DwlOrder.txt";
            System.IO.FileInfo orderFile = new System.IO.FileInfo(orderFileName);
            System.Collections.ArrayList downloadPouList = new System.Collections.ArrayList();
            if (orderFile.Exists == true)
            {
                if (pouAllocSent)
                {
                    System.IO.StreamReader file = System.IO.File.OpenText(orderFileName);
                    string myFileISAPouNumber = "";
                    while ((myFileISAPouNumber = file.ReadLine()) != null)
                    {
                        OpcForm.OPCLog.Info("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber +
                            ", DownloadProject : POU to download : " + myFileISAPouNumber);
                        downloadPouList.Add(myFileISAPouNumber);
                        downloadDescriptorRead = true;
                    }
                }
            }
            else
            {
                OpcForm.OPCLog.Warn("IsaComCipResThread: DOWNLOAD PROJECT ERROR, file not found:" + orderFileName);
            }
            // This starts true when POU allocation succeeded but no line was read from an order
            // file, so the link step still runs with no POUs. The POU loop below overwrites it
            // otherwise.
            bool incruststationFilesDownloaded = pouAllocSent && !downloadDescriptorRead;
            if (pouAllocSent == true)
            {
                if (downloadDescriptorRead == true)
                {
                    bool isErrorOccured = false;
                    ushort numberPouDownloaded = 0;
                    // Once a packet fails, the later files are still opened and read, but their
                    // packet loops do not run.
                    for (int i = 0; i < downloadPouList.Count; i++)
                    {
                        string myFileName = myFileDirectory + "\\";
                        string subString1 = moduleName + "_pou_";
                        // Each line becomes <folder>\<moduleName>_pou_<line>.xtc, so line "12"
                        // with module "M" gives M_pou_12.xtc.
                        subString1 += (string)downloadPouList[i];
                        subString1 += ".xtc";
                        myFileName += subString1;
                        System.IO.FileInfo downloadFile = new System.IO.FileInfo(myFileName);
                        uint downloadFileSeek = 0;
                        uint totalSize = (uint)downloadFile.Length;
                        uint currentPacketSize = 0;
                        Byte[] myFileToDownload = new Byte[downloadFile.Length];
                        System.IO.BinaryReader myFileReader = new System.IO.BinaryReader(downloadFile.OpenRead());
                        myFileReader.Read(myFileToDownload, 0, (int)downloadFile.Length);
                        ArrayList myArrayToDownload = new System.Collections.ArrayList(myFileToDownload);
                        CipDownloadPouPacket pouPacket = new CipDownloadPouPacket();
                        // The POU index sent with the packets counts from 1 in file-list order,
                        // not the number written in the line.
                        numberPouDownloaded++;
                        theNameList[resourceNumber] = subString1;
                        thePercentList[resourceNumber] = (float)0;
                        while ((totalSize > 0) && (isErrorOccured == false))
                        {
                            if ((totalSize > clientToServerMaxSize) || (totalSize > serverSize))
                            {
                                currentPacketSize = Math.Min(clientToServerMaxSize, serverSize);
                            }
                            else
                            {
                                currentPacketSize = totalSize;
                            }
                            Byte[] currentByteToSend = new Byte[currentPacketSize];
                            // Each packet carries the offset of its slice, so the target can place
                            // it in the file.
                            myArrayToDownload.CopyTo((int)downloadFileSeek, currentByteToSend, 0, (int)currentPacketSize);
                            if (pouPacket.SendDownloadPouPacket(myNetStream, netRd, numberPouDownloaded, downloadFileSeek, currentByteToSend, notificationID)
                                == false)
                            {
                                totalSize = 0;
                                isErrorOccured = true;
                                OpcForm.OPCLog.Error("IsaComCipResThread: IP: " + hostName + " Res: " + resourceNumber + ", DOWNLOAD POU PACKET ERROR: "
                                    + pouPacket.RetCheck);
                            }
                            else
                            {
                                totalSize = totalSize - currentPacketSize;
                                downloadFileSeek = downloadFileSeek + currentPacketSize;
                                thePercentList[resourceNumber] = (downloadFileSeek / (float)downloadFile.Length) * 100;
                            }
                        }
                        myFileReader.Close();
                        if (isErrorOccured == false)
                        {
                            OpcForm.OPCLog.Info("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber +
                                ", DownloadProject : Downloaded successfully POU : " + (string)downloadPouList[i]);
                        }
                    }
                    // POU files count as downloaded only if every packet of every file went
                    // through.
                    incruststationFilesDownloaded = (isErrorOccured == false) ? true : false;
                }
            }
            if (opcRequestVarList.CommandStatus == ThreadCommandStatus.STOPPED_BY_REQUEST)
            {
                incruststationFilesDownloaded = false;
            }

            // We can link files
            bool isDownloaded = false;
            if (incruststationFilesDownloaded == true)
            {
                CipDownloadLink link = new CipDownloadLink();
                // SaveOptions is changed only when saving is not wanted; otherwise the link keeps
                // CipDownloadLink's own default.
                if (saveAfterDownload == false)
                {
                    link.SaveOptions = 0;	// No flash save
                }
                if (link.SendDownloadLink(myNetStream, netRd, notificationID) == false)
                {
                    if (link.RetCheck == IsaReturnedCheck.ISA_RC_BADTGTNAME)
                    {
                        OpcForm.OPCLog.Error("IsaComCipResThread: DownloadProject : Project target name: " +
                            this.myCmgThread.TargetName + " not the same as the target one");
                    }
                    else
                    {
                        OpcForm.OPCLog.Error("IsaComCipResThread: IP: " + hostName + " Res: " + resourceNumber + ", LINK DOWNLOAD ERROR: "
                           + link.RetCheck);
                    }
                }
                else
                {
                    OpcForm.OPCLog.Info("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", DownloadProject : Sent Download LINK");
                    // Only a successful link makes the method return true.
                    isDownloaded = true;
                }
            }
            return isDownloaded;
        }

        /// <summary>
        /// Sends &lt;moduleName&gt;_SymbolsTarget.xtc from the request's folder. It sends an init
        /// request with the file size, then packets bounded by the client limit and by the init
        /// answer's MaxPacketSize, with progress in the management thread's tables. The init answer
        /// is only logged; packets are sent either way, and their success alone decides the result.
        /// </summary>
        private bool DownloadSymbolTable(IsaRequest theRequest)
        {
            OpcForm.OPCLog.Info("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", DownloadSymbolTable");
            // Get the string files
            Hashtable theNameList = this.myCmgThread.CurrentDownloadedResourceFileNames;
            Hashtable thePercentList = this.myCmgThread.CurrentDownloadedResourceFilePercents;
            // The folder string is cleaned of NULs, then extended to the full file path.
            string myFileDirectory = (string)theRequest.Value.Data;
            if (myFileDirectory.Contains("\0") == true)
            {
                myFileDirectory = myFileDirectory.Replace("\0", "");
            }
            myFileDirectory += "\\";
            string subString = moduleName + "_SymbolsTarget.xtc";
            myFileDirectory += subString;
            System.IO.FileInfo theFile = new System.IO.FileInfo(myFileDirectory);
            if (theFile.Exists == false)
            {
                OpcForm.OPCLog.Warn("IsaComCipResThread: DOWNLOAD SYMBOL ERROR, file not found:" + myFileDirectory);
                return false;
            }
            CipDownloadOptionalModuleInit download = new CipDownloadOptionalModuleInit();
            if (download.SendDownloadOptionalModuleInit(myNetStream, netRd, (uint)theFile.Length,
                notificationID) == false)
            {
                OpcForm.OPCLog.Error("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", DownloadSymbolTable : INIT ERROR: "
                    + download.RetCheck);
            }
            else
            {
                OpcForm.OPCLog.Info("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", DownloadSymbolTable : INIT sent");
            }

            bool isDownloaded = false;
            if (theFile.Exists == true)
            {
                bool isErrorOccured = false;
                uint downloadFileSeek = 0;
                uint totalSize = (uint)theFile.Length;
                uint currentPacketSize = 0;
                // The init answer's MaxPacketSize limits the packets together with
                // clientToServerMaxSize.
                uint maxPacketSize = download.MaxPacketSize;
                Byte[] myFileToDownload = new Byte[theFile.Length];
                System.IO.BinaryReader myFileReader = new System.IO.BinaryReader(theFile.OpenRead());
                myFileReader.Read(myFileToDownload, 0, (int)theFile.Length);
                System.Collections.ArrayList myArrayToDownload = new System.Collections.ArrayList(myFileToDownload);
                CipDownloadOptionalModulePacket packet = new CipDownloadOptionalModulePacket();
                if (theNameList.ContainsKey(resourceNumber) == true)
                {
                    theNameList[resourceNumber] = subString;
                    thePercentList[resourceNumber] = (float)0;
                }
                else
                {
                    theNameList.Add(resourceNumber, subString);
                    thePercentList.Add(resourceNumber, (float)0);
                }
                while ((totalSize > 0) && (isErrorOccured == false))
                {
                    if ((totalSize > clientToServerMaxSize) || (totalSize > maxPacketSize))
                    {
                        currentPacketSize = Math.Min(clientToServerMaxSize, maxPacketSize);
                    }
                    else
                    {
                        currentPacketSize = totalSize;
                    }
                    Byte[] currentByteToSend = new Byte[currentPacketSize];
                    myArrayToDownload.CopyTo((int)downloadFileSeek, currentByteToSend, 0, (int)currentPacketSize);
                    if (packet.SendDownloadOptionalModulePacket(myNetStream, netRd, downloadFileSeek, currentByteToSend, notificationID)
                        == false)
                    {
                        totalSize = 0;
                        OpcForm.OPCLog.Info("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", DownloadSymbolTable : DOWNLOAD PACKET ERROR: "
                            + packet.RetCheck);
                        isErrorOccured = true;
                    }
                    else
                    {
                        totalSize = totalSize - currentPacketSize;
                        downloadFileSeek = downloadFileSeek + currentPacketSize;
                        isDownloaded = true;
                        thePercentList[resourceNumber] = (downloadFileSeek / (float)theFile.Length) * 100;
                    }
                }
                // The result is true when every packet went through; an empty file sends nothing
                // and still counts as downloaded.
                isDownloaded = (isErrorOccured == false) ? true : false;
                if (isDownloaded == true)
                {
                    OpcForm.OPCLog.Info("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", DownloadSymbolTable successfully");
                }
                myFileReader.Close();
            }
            else
            {
                OpcForm.OPCLog.Warn("IsaComCipResThread: DOWNLOAD SYMBOL ERROR, file not found:" + myFileDirectory);
            }
            return isDownloaded;
        }

        /// <summary>
        /// Applies an online modification from the request's folder. The link report
        /// &lt;module&gt;_MdfLinkReport.mtc, an INI file with a RESULT section, must say ON_LINE=Y.
        /// TBL_CONF=Y picks the config file and anything else the constants file, and CRC_OLD and
        /// CRC_NEW are hex. The steps are: clean, add the new CRC when it differs, check RDCCs,
        /// queue POUs whose CRC differs from the target's, add &lt;module&gt;_MdfUpdate.xtc when
        /// present, send every queued file as a new delta, then accept. If a step after the clean
        /// fails, a second clean is sent.
        /// </summary>
        private bool DownloadModification(IsaRequest theRequest, bool saveAfterDownload)
        {
            System.Collections.ArrayList fileList = new System.Collections.ArrayList();
            System.Collections.ArrayList fileTypeList = new System.Collections.ArrayList();
            uint crcToDelete = 0;
            uint crcToAdd = 0;
            if (OpcForm.opcRedistributableInstalled == false)
            {
                OpcForm.OPCLog.Error("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber +
                    ", Cannot Download Modification, OPC Foundation redistributable not installed");
                return false;
            }
            if (this.myCmgThread.TargetMode != 1)
            {
                OpcForm.OPCLog.Error("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber +
                    ", Cannot Download Modification, Target is not in TIC code mode");
                return false;
            }
            OpcForm.OPCLog.Info("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", Downloading Modification");
            string myFolder = (string)theRequest.Value.Data;
            if (myFolder.Contains("\0") == true)
            {
                myFolder = myFolder.Replace("\0", "");
            }
            // All four paths are built from the folder and module name, e.g. <folder>\M_Conf.xtc
            // for module M.
            string myFolderConfig = myFolder + "\\" + moduleName + "_Conf.xtc";
            string myFolderParams = myFolder + "\\" + moduleName + "_Constants.xtc";
            string myFileResult = myFolder + "\\" + moduleName + "_MdfLinkReport.mtc";
            string myFileUpdate = myFolder + "\\" + moduleName + "_MdfUpdate.xtc";
            bool isOnline = false;
            System.IO.FileInfo theFile = new System.IO.FileInfo(myFileResult);
            if (theFile.Exists == true)
            {
                StringBuilder answer = new StringBuilder();
                // A positive return means the key exists with a value; the same StringBuilder is
                // reused for each key.
                if (GetPrivateProfileString("RESULT", "ON_LINE", "",
                    answer, 255, myFileResult) > 0)
                {
                    if (String.Equals(answer.ToString(), "Y") == true)
                    {
                        isOnline = true;
                    }
                    else
                    {
                        OpcForm.OPCLog.Error("IsaComCipResThread: DOWNLOAD MODIFICATION ABORTED, no modification occured");
                    }
                }
                if (isOnline == true)
                {
                    // The first queued file is the config file when TBL_CONF is Y and the
                    // constants file otherwise; a missing key queues neither.
                    if (GetPrivateProfileString("RESULT", "TBL_CONF", "",
                        answer, 255, myFileResult) > 0)
                    {
                        if (String.Equals(answer.ToString(), "Y") == true)
                        {
                            fileList.Add(myFolderConfig);
                            fileTypeList.Add((byte)EnumCipFileTypes.ETCP_DWL_FTYPE_CONF);
                        }
                        else
                        {
                            fileList.Add(myFolderParams);
                            fileTypeList.Add((byte)EnumCipFileTypes.ETCP_DWL_FTYPE_CONST);
                        }
                    }
                    if (GetPrivateProfileString("RESULT", "CRC_OLD", "",
                        answer, 255, myFileResult) > 0)
                    {
                        // Hex text such as "1A2B" parses to 6699.
                        crcToDelete = Convert.ToUInt32(answer.ToString(), 16);
                    }
                    if (GetPrivateProfileString("RESULT", "CRC_NEW", "",
                        answer, 255, myFileResult) > 0)
                    {
                        crcToAdd = Convert.ToUInt32(answer.ToString(), 16);
                    }
                }
            }
            else
            {
                OpcForm.OPCLog.Error("IsaComCipResThread: DOWNLOAD MODIFICATION ERROR, file not found : "
                    + myFileResult);
            }
            if (opcRequestVarList.CommandStatus == ThreadCommandStatus.STOPPED_BY_REQUEST)
            {
                // A stop request before the clean cancels everything, and nothing is sent to the
                // target.
                isOnline = false;
            }
            bool modificationClean = false;
            if (isOnline == true)
            {
                CipOnLineChangeClean clean = new CipOnLineChangeClean();
                if (clean.SendOnLineChangeClean(myNetStream, netRd, notificationID) == false)
                {
                    OpcForm.OPCLog.Error("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", CipOnLineChangeClean ERROR: "
                        + clean.RetCheck);
                }
                else
                {
                    // From here on, a failure in a later step triggers the second clean at the
                    // end.
                    modificationClean = true;
                    OpcForm.OPCLog.Info("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", DownloadModification : CLEAN sent successfully");
                }
            }
            if (opcRequestVarList.CommandStatus == ThreadCommandStatus.STOPPED_BY_REQUEST)
            {
                modificationClean = false;
            }
            bool modificationCrcDeleted = false;
            if (modificationClean == true)
            {
                modificationCrcDeleted = true;
                // Equal old and new CRCs skip the CRC-add request and still count as success.
                if (crcToAdd != crcToDelete)
                {
                    CipOnLineChangeCrcAdd crcAdd = new CipOnLineChangeCrcAdd();
                    if (crcAdd.SendOnLineChangeCrcAdd(myNetStream, netRd, crcToAdd, notificationID) == false)
                    {
                        modificationCrcDeleted = false;
                        OpcForm.OPCLog.Error("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", CipOnLineChangeCrcAdd ERROR: "
                            + crcAdd.RetCheck);
                    }
                    else
                    {
                        OpcForm.OPCLog.Info("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", DownloadModification : CRC ADD sent successfully");
                    }
                }
            }
            bool rdccExist = false;
            uint configRDCC = 0;
            if (modificationCrcDeleted == true)
            {
                // We get the configuration RDCC
                configRDCC = GetRdccFromBinaryFile(myFolderConfig, targetIsBigEndian);
                // A zero RDCC read from the config file is treated as unreadable and stops the
                // modification.
                if (configRDCC != 0)
                {
                    rdccExist = true;
                }
            }
            bool canDownloadNewProjectModification = false;
            // Both limits must hold: the config RDCC must be at least ETCP_RDCC_MODIFICATION_MIN,
            // and the target's RDCC at least the config's.
            if ((rdccExist == true) && (configRDCC >= (uint)EnumIsaProjectUtilityManagement.ETCP_RDCC_MODIFICATION_MIN))
            {
                if (resRdcc >= configRDCC)
                {
                    canDownloadNewProjectModification = true;
                }
                else
                {
                    OpcForm.OPCLog.Warn("IsaComCipResThread: DOWNLOAD MODIFICATION FAILED, target RDCC too old:" + resRdcc);
                }
            }
            bool downloadDescriptorOk = false;
            if (canDownloadNewProjectModification == true)
            {
                bool badPouDescriptorsOccured = false;
                // Get list of files downloaded
                string orderFileName = myFolder + "\\DwlOrder.txt";
                System.IO.FileInfo orderFile = new System.IO.FileInfo(orderFileName);
                if (orderFile.Exists == true)
                {
                    System.IO.StreamReader file = System.IO.File.OpenText(orderFileName);
                    // The POU index i follows the line order, 1 for the first line, and is the
                    // number used to query the target.
                    uint i = 0;
                    uint pcGlobalCrc = 0;
                    uint tgtModuleCrc = 0;
                    string myFile = "";
                    while (((myFile = file.ReadLine()) != null) && (badPouDescriptorsOccured != true))
                    {
                        i++;
                        // For every Pou of a resource, we have to check if target and host are the same
                        string myFileName = myFolder + "\\";
                        myFileName += moduleName + "_pou_";
                        myFileName += myFile;
                        myFileName += ".xtc";
                        // first we get Pou INFO of target
                        CipResourceGetPouInfo pouInfo = new CipResourceGetPouInfo();
                        // A POU the target cannot describe is queued if its file exists; if the
                        // file is missing, the whole modification stops.
                        if (pouInfo.SendResourceGetPouInfo(myNetStream, netRd, resourceNumber, i, notificationID)
                            == false)
                        {
                            // POU not present on target, we send it anyway
                            if (System.IO.File.Exists(myFileName))
                            {
                                fileList.Add(myFileName);
                                fileTypeList.Add((byte)EnumCipFileTypes.ETCP_DWL_FTYPE_POU);
                            }
                            else
                            {
                                badPouDescriptorsOccured = true;
                                OpcForm.OPCLog.Error("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", POU file not found: " +
                                    myFileName);
                            }
                        }
                        else
                        {
                            tgtModuleCrc = pouInfo.ModuleCrc;
                            // We have to open the file then get CRC from it
                            pcGlobalCrc = GetModuleCrcFromBinaryFile(myFileName, targetIsBigEndian);
                            // A zero CRC read from the host file is treated as unreadable and
                            // stops the modification. A CRC that differs from the target's queues
                            // the file, and an equal one skips it.
                            if (pcGlobalCrc == 0)
                            {
                                badPouDescriptorsOccured = true;
                            }
                            else if (pcGlobalCrc != tgtModuleCrc)
                            {
                                fileList.Add(myFileName);
                                fileTypeList.Add((byte)EnumCipFileTypes.ETCP_DWL_FTYPE_POU);
                            }
                        }
                    }
                }
                else
                {
                    // Without the order file, no POU list can be built and the modification stops.
                    badPouDescriptorsOccured = true;
                    OpcForm.OPCLog.Warn("IsaComCipResThread: DOWNLOAD MODIFICATION ERROR, file not found : " + orderFileName);
                }
                downloadDescriptorOk = (badPouDescriptorsOccured != true) ? true : false;
            }
            if (opcRequestVarList.CommandStatus == ThreadCommandStatus.STOPPED_BY_REQUEST)
            {
                downloadDescriptorOk = false;
            }
            if (downloadDescriptorOk == true)
            {
                System.IO.FileInfo paramFile = new System.IO.FileInfo(myFileUpdate);
                // The update file is optional and, when present, goes last with the link file
                // type.
                if (paramFile.Exists == true)
                {
                    fileList.Add(myFileUpdate);
                    fileTypeList.Add((byte)EnumCipFileTypes.ETCP_DWL_FTYPE_LINK);
                }
            }
            bool fileAreok = false;
            if (downloadDescriptorOk == true)
            {
                bool isErrorOccured = false;
                Hashtable theNameList = this.myCmgThread.CurrentDownloadedResourceFileNames;
                Hashtable thePercentList = this.myCmgThread.CurrentDownloadedResourceFilePercents;
                CipOnLineChangeNew newMod = new CipOnLineChangeNew();
                CipOnLineChangePacket modificationPacket = new CipOnLineChangePacket();
                // Files go out in queue order: configuration or constants first, then the changed
                // POUs, then the update file. Each is announced by a new-delta request whose
                // DeltaID tags its packets.
                while ((fileList.Count > 0))
                {
                    string downloadFileName = (string)fileList[0];
                    System.IO.FileInfo downloadFile = new System.IO.FileInfo(downloadFileName);
                    fileList.RemoveAt(0);
                    byte fileType = (byte)fileTypeList[0];
                    fileTypeList.RemoveAt(0);
                    if (newMod.SendOnLineChangeNew(myNetStream, netRd, fileType, (uint)downloadFile.Length, notificationID) == false)
                    {
                        isErrorOccured = true;
                        OpcForm.OPCLog.Error("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", CipOnLineChangeNew ERROR: " +
                            newMod.RetCheck);
                    }
                    else
                    {
                        uint downloadFileSeek = 0;
                        uint totalSize = (uint)downloadFile.Length;
                        uint currentPacketSize = 0;
                        // The new-delta answer sets the packet limit for this file, together with
                        // clientToServerMaxSize.
                        uint maxPacketSize = newMod.MaxPacketSize;
                        Byte[] myFileToDownload = new Byte[downloadFile.Length];
                        System.IO.BinaryReader myFileReader = new System.IO.BinaryReader(downloadFile.OpenRead());
                        myFileReader.Read(myFileToDownload, 0, (int)downloadFile.Length);
                        ArrayList myArrayToDownload = new ArrayList(myFileToDownload);
                        // The progress name keeps the leading backslash, e.g. "\M_pou_3.xtc".
                        string subString = downloadFileName.Remove(0, downloadFileName.LastIndexOf("\\"));
                        if (theNameList.ContainsKey(resourceNumber) == true)
                        {
                            theNameList[resourceNumber] = subString;
                            thePercentList[resourceNumber] = (float)0;
                        }
                        else
                        {
                            theNameList.Add(resourceNumber, subString);
                            thePercentList.Add(resourceNumber, (float)0);
                        }
                        while ((totalSize > 0) && (isErrorOccured == false))
                        {
                            if ((totalSize > clientToServerMaxSize) || (totalSize > maxPacketSize))
                            {
                                currentPacketSize = Math.Min(clientToServerMaxSize, maxPacketSize);
                            }
                            else
                            {
                                currentPacketSize = totalSize;
                            }
                            Byte[] currentByteToSend = new Byte[currentPacketSize];
                            myArrayToDownload.CopyTo((int)downloadFileSeek, currentByteToSend, 0, (int)currentPacketSize);
                            // Every packet carries the delta ID from the announcement and the
                            // offset of its slice.
                            if (modificationPacket.SendOnLineChangePacket(myNetStream, netRd, newMod.DeltaID, downloadFileSeek,
                                currentByteToSend, notificationID) == false)
                            {
                                totalSize = 0;
                                isErrorOccured = true;
                                OpcForm.OPCLog.Error("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", CipOnLineChangePacket ERROR: " +
                                    modificationPacket.RetCheck);
                            }
                            else
                            {
                                totalSize = totalSize - currentPacketSize;
                                downloadFileSeek = downloadFileSeek + currentPacketSize;
                                thePercentList[resourceNumber] = (downloadFileSeek / (float)downloadFile.Length) * 100;
                            }
                        }
                        if (isErrorOccured == false)
                        {
                            OpcForm.OPCLog.Info("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", Downloaded successfully modified file : " +
                                downloadFileName);
                        }
                        myFileReader.Close();
                    }
                }
                // The transfer counts as good only if every announcement and packet succeeded.
                fileAreok = (isErrorOccured == false) ? true : false;
            }
            if (opcRequestVarList.CommandStatus == ThreadCommandStatus.STOPPED_BY_REQUEST)
            {
                fileAreok = false;
            }
            bool modificationDownloadOk = false;
            if (fileAreok == true)
            {
                CipOnLineChangeAccept acceptMod = new CipOnLineChangeAccept();
                // Accept decides flash saving through SaveOptions, which is cleared to 0 when
                // saveAfterDownload is false.
                if (saveAfterDownload == false)
                {
                    acceptMod.SaveOptions = 0;	// No flash save
                }
                if (acceptMod.SendOnLineChangeAccept(myNetStream, netRd, notificationID) == false)
                {
                    // As in DownloadProject, a bad target name gets its own message.
                    if (acceptMod.RetCheck == IsaReturnedCheck.ISA_RC_BADTGTNAME)
                    {
                        OpcForm.OPCLog.Error("IsaComCipResThread: DownloadModification : Project target name: " +
                            this.myCmgThread.TargetName + " not the same as the target one");
                    }
                    else
                    {
                        OpcForm.OPCLog.Error("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", CipOnLineChangeAccept ERROR: "
                            + acceptMod.RetCheck);
                    }
                }
                else
                {
                    modificationDownloadOk = true;
                    OpcForm.OPCLog.Info("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", Download modifications accepted successfully");
                }
            }
            else if (modificationClean == true)
            {
                // Reached when the first clean went through but a later step failed, or a stop
                // request arrived; a second clean request is sent.
                CipOnLineChangeClean clean = new CipOnLineChangeClean();
                if (clean.SendOnLineChangeClean(myNetStream, netRd, notificationID) == false)
                {
                    OpcForm.OPCLog.Error("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", CipOnLineChangeClean ERROR: "
                        + clean.RetCheck);
                }
                else
                {
                    OpcForm.OPCLog.Info("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", DownloadModification : CLEAN sent successfully after prior error");
                }
            }
            // True only when the accept succeeded.
            return modificationDownloadOk;
        }

        /// <summary>
        /// Same steps as DownloadModification up to the file transfer, but with no accept and no
        /// cleanup on failure: the transferred modification is left for
        /// ExecuteDownloadedModificationAccept. Returns true only when the POU list was built and
        /// every file went through.
        /// </summary>
        private bool DownloadModificationForAgreement(IsaRequest theRequest)
        {
            System.Collections.ArrayList fileList = new System.Collections.ArrayList();
            System.Collections.ArrayList fileTypeList = new System.Collections.ArrayList();
            uint crcToDelete = 0;
            uint crcToAdd = 0;
            if (OpcForm.opcRedistributableInstalled == false)
            {
                OpcForm.OPCLog.Error("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber +
                    ", Cannot Download Modification, OPC Foundation redistributable not installed");
                return false;
            }
            if (this.myCmgThread.TargetMode != 1)
            {
                OpcForm.OPCLog.Error("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber +
                    ", Cannot Download Modification, Target is not in TIC code mode");
                return false;
            }
            OpcForm.OPCLog.Info("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", Downloading Modification");
            string myFolder = (string)theRequest.Value.Data;
            if (myFolder.Contains("\0") == true)
            {
                myFolder = myFolder.Replace("\0", "");
            }
            string myFolderConfig = myFolder + "\\" + moduleName + "_Conf.xtc";
            string myFolderParams = myFolder + "\\" + moduleName + "_Constants.xtc";
            string myFileResult = myFolder + "\\" + moduleName + "_MdfLinkReport.mtc";
            string myFileUpdate = myFolder + "\\" + moduleName + "_MdfUpdate.xtc";
            bool isOnline = false;
            System.IO.FileInfo theFile = new System.IO.FileInfo(myFileResult);
            if (theFile.Exists == true)
            {
                StringBuilder answer = new StringBuilder();
                if (GetPrivateProfileString("RESULT", "ON_LINE", "",
                    answer, 255, myFileResult) > 0)
                {
                    if (String.Equals(answer.ToString(), "Y") == true)
                    {
                        isOnline = true;
                    }
                    else
                    {
                        OpcForm.OPCLog.Error("IsaComCipResThread: DOWNLOAD MODIFICATION ABORTED, no modification occured");
                    }
                }
                if (isOnline == true)
                {
                    if (GetPrivateProfileString("RESULT", "TBL_CONF", "",
                        answer, 255, myFileResult) > 0)
                    {
                        if (String.Equals(answer.ToString(), "Y") == true)
                        {
                            fileList.Add(myFolderConfig);
                            fileTypeList.Add((byte)EnumCipFileTypes.ETCP_DWL_FTYPE_CONF);
                        }
                        else
                        {
                            fileList.Add(myFolderParams);
                            fileTypeList.Add((byte)EnumCipFileTypes.ETCP_DWL_FTYPE_CONST);
                        }
                    }
                    if (GetPrivateProfileString("RESULT", "CRC_OLD", "",
                        answer, 255, myFileResult) > 0)
                    {
                        crcToDelete = Convert.ToUInt32(answer.ToString(), 16);
                    }
                    if (GetPrivateProfileString("RESULT", "CRC_NEW", "",
                        answer, 255, myFileResult) > 0)
                    {
                        crcToAdd = Convert.ToUInt32(answer.ToString(), 16);
                    }
                }
            }
            else
            {
                OpcForm.OPCLog.Error("IsaComResThread: DOWNLOAD MODIFICATION ERROR, file not found : "
                    + myFileResult);
            }
            // As in DownloadModification, a stop request cancels each remaining step.
            if (opcRequestVarList.CommandStatus == ThreadCommandStatus.STOPPED_BY_REQUEST)
            {
                isOnline = false;
            }
            bool modificationClean = false;
            if (isOnline == true)
            {
                CipOnLineChangeClean clean = new CipOnLineChangeClean();
                if (clean.SendOnLineChangeClean(myNetStream, netRd, notificationID) == false)
                {
                    OpcForm.OPCLog.Error("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", CipOnLineChangeClean ERROR: "
                        + clean.RetCheck);
                }
                else
                {
                    modificationClean = true;
                    OpcForm.OPCLog.Info("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", DownloadModification : CLEAN sent successfully");
                }
            }
            if (opcRequestVarList.CommandStatus == ThreadCommandStatus.STOPPED_BY_REQUEST)
            {
                modificationClean = false;
            }
            bool modificationCrcDeleted = false;
            if (modificationClean == true)
            {
                modificationCrcDeleted = true;
                // Equal CRCs skip the CRC-add request, exactly as in DownloadModification.
                if (crcToAdd != crcToDelete)
                {
                    CipOnLineChangeCrcAdd crcAdd = new CipOnLineChangeCrcAdd();
                    if (crcAdd.SendOnLineChangeCrcAdd(myNetStream, netRd, crcToAdd, notificationID) == false)
                    {
                        modificationCrcDeleted = false;
                        OpcForm.OPCLog.Error("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", CipOnLineChangeCrcAdd ERROR: "
                            + crcAdd.RetCheck);
                    }
                    else
                    {
                        OpcForm.OPCLog.Info("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", DownloadModification : CRC ADD sent successfully");
                    }
                }
            }
            bool rdccExist = false;
            uint configRDCC = 0;
            if (modificationCrcDeleted == true)
            {
                // We get the configuration RDCC
                configRDCC = GetRdccFromBinaryFile(myFolderConfig, targetIsBigEndian);
                if (configRDCC != 0)
                {
                    rdccExist = true;
                }
            }
            bool canDownloadNewProjectModification = false;
            if ((rdccExist == true) && (configRDCC >= (uint)EnumIsaProjectUtilityManagement.ETCP_RDCC_MODIFICATION_MIN))
            {
                if (resRdcc >= configRDCC)
                {
                    canDownloadNewProjectModification = true;
                }
                else
                {
                    OpcForm.OPCLog.Warn("IsaComCipResThread: DOWNLOAD MODIFICATION FAILED, target RDCC too old:" + resRdcc);
                }
            }
            bool downloadDescriptorOk = false;
            if (canDownloadNewProjectModification == true)
            {
                bool badPouDescriptorsOccured = false;
                // Get list of files downloaded
                string orderFileName = myFolder + "\\DwlOrder.txt";
                System.IO.FileInfo orderFile = new System.IO.FileInfo(orderFileName);
                if (orderFile.Exists == true)
                {
                    System.IO.StreamReader file = System.IO.File.OpenText(orderFileName);
                    uint i = 0;
                    uint pcGlobalCrc = 0;
                    uint tgtModuleCrc = 0;
                    string myFile = "";
                    while (((myFile = file.ReadLine()) != null) && (badPouDescriptorsOccured != true))
                    {
                        i++;
                        // For every Pou of a resource, we have to check if target and host are the same
                        string myFileName = myFolder + "\\";
                        myFileName += moduleName + "_pou_";
                        myFileName += myFile;
                        myFileName += ".xtc";
                        // first we get Pou INFO of target
                        CipResourceGetPouInfo pouInfo = new CipResourceGetPouInfo();
                        // POU numbers on the target follow the order-file lines, starting at 1.
                        if (pouInfo.SendResourceGetPouInfo(myNetStream, netRd, resourceNumber, i, notificationID)
                            == false)
                        {
                            // POU not present on target, we send it anyway
                            if (System.IO.File.Exists(myFileName))
                            {
                                fileList.Add(myFileName);
                                fileTypeList.Add((byte)EnumCipFileTypes.ETCP_DWL_FTYPE_POU);
                            }
                            else
                            {
                                badPouDescriptorsOccured = true;
                                OpcForm.OPCLog.Error("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", POU file not found: " +
                                    myFileName);
                            }
                        }
                        else
                        {
                            tgtModuleCrc = pouInfo.ModuleCrc;
                            // We have to open the file then get CRC from it
                            pcGlobalCrc = GetModuleCrcFromBinaryFile(myFileName, targetIsBigEndian);
                            // Unlike DownloadModification, this variant also logs which POU had an
                            // unreadable CRC.
                            if (pcGlobalCrc == 0)
                            {
                                badPouDescriptorsOccured = true;
                                OpcForm.OPCLog.Error("IsaComResThread: IP:" + hostName + " R:" + resourceNumber +
                                    ", Bad project POU CRC for POU: " + myFile);
                            }
                            else if (pcGlobalCrc != tgtModuleCrc)
                            {
                                fileList.Add(myFileName);
                                fileTypeList.Add((byte)EnumCipFileTypes.ETCP_DWL_FTYPE_POU);
                            }
                        }
                    }
                }
                else
                {
                    badPouDescriptorsOccured = true;
                    OpcForm.OPCLog.Warn("IsaComCipResThread: DOWNLOAD MODIFICATION ERROR, file not found : " + orderFileName);
                }
                downloadDescriptorOk = (badPouDescriptorsOccured != true) ? true : false;
            }
            if (opcRequestVarList.CommandStatus == ThreadCommandStatus.STOPPED_BY_REQUEST)
            {
                downloadDescriptorOk = false;
            }
            if (downloadDescriptorOk == true)
            {
                System.IO.FileInfo paramFile = new System.IO.FileInfo(myFileUpdate);
                if (paramFile.Exists == true)
                {
                    fileList.Add(myFileUpdate);
                    fileTypeList.Add((byte)EnumCipFileTypes.ETCP_DWL_FTYPE_LINK);
                }
            }
            bool fileAreok = false;
            if (downloadDescriptorOk == true)
            {
                bool isErrorOccured = false;
                Hashtable theNameList = this.myCmgThread.CurrentDownloadedResourceFileNames;
                Hashtable thePercentList = this.myCmgThread.CurrentDownloadedResourceFilePercents;
                CipOnLineChangeNew newMod = new CipOnLineChangeNew();
                CipOnLineChangePacket modificationPacket = new CipOnLineChangePacket();
                // The transfer loop is the same as in DownloadModification: announce each file,
                // then send its packets tagged with the delta ID.
                while ((fileList.Count > 0))
                {
                    string downloadFileName = (string)fileList[0];
                    System.IO.FileInfo downloadFile = new System.IO.FileInfo(downloadFileName);
                    fileList.RemoveAt(0);
                    byte fileType = (byte)fileTypeList[0];
                    fileTypeList.RemoveAt(0);
                    if (newMod.SendOnLineChangeNew(myNetStream, netRd, fileType, (uint)downloadFile.Length,
                        notificationID) == false)
                    {
                        isErrorOccured = true;
                        OpcForm.OPCLog.Error("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", CipOnLineChangeNew ERROR: " +
                            newMod.RetCheck);
                    }
                    else
                    {
                        uint downloadFileSeek = 0;
                        uint totalSize = (uint)downloadFile.Length;
                        uint currentPacketSize = 0;
                        uint maxPacketSize = newMod.MaxPacketSize;
                        Byte[] myFileToDownload = new Byte[downloadFile.Length];
                        System.IO.BinaryReader myFileReader = new System.IO.BinaryReader(downloadFile.OpenRead());
                        myFileReader.Read(myFileToDownload, 0, (int)downloadFile.Length);
                        ArrayList myArrayToDownload = new ArrayList(myFileToDownload);
                        string subString = downloadFileName.Remove(0, downloadFileName.LastIndexOf("\\"));
                        if (theNameList.ContainsKey(resourceNumber) == true)
                        {
                            theNameList[resourceNumber] = subString;
                            thePercentList[resourceNumber] = (float)0;
                        }
                        else
                        {
                            theNameList.Add(resourceNumber, subString);
                            thePercentList.Add(resourceNumber, (float)0);
                        }
                        while ((totalSize > 0) && (isErrorOccured == false))
                        {
                            if ((totalSize > clientToServerMaxSize) || (totalSize > maxPacketSize))
                            {
                                currentPacketSize = Math.Min(clientToServerMaxSize, maxPacketSize);
                            }
                            else
                            {
                                currentPacketSize = totalSize;
                            }
                            Byte[] currentByteToSend = new Byte[currentPacketSize];
                            myArrayToDownload.CopyTo((int)downloadFileSeek, currentByteToSend, 0, (int)currentPacketSize);
                            if (modificationPacket.SendOnLineChangePacket(myNetStream, netRd, newMod.DeltaID, downloadFileSeek,
                                currentByteToSend, notificationID) == false)
                            {
                                totalSize = 0;
                                isErrorOccured = true;
                                OpcForm.OPCLog.Error("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", CipOnLineChangePacket ERROR: " +
                                    modificationPacket.RetCheck);
                            }
                            else
                            {
                                totalSize = totalSize - currentPacketSize;
                                downloadFileSeek = downloadFileSeek + currentPacketSize;
                                thePercentList[resourceNumber] = (downloadFileSeek / (float)downloadFile.Length) * 100;
                            }
                        }
                        if (isErrorOccured == false)
                        {
                            OpcForm.OPCLog.Info("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", Downloaded successfully modified file : " +
                                downloadFileName);
                        }
                        myFileReader.Close();
                    }
                }
                fileAreok = (isErrorOccured == false) ? true : false;
            }
            if (opcRequestVarList.CommandStatus == ThreadCommandStatus.STOPPED_BY_REQUEST)
            {
                fileAreok = false;
            }
            // Without a valid POU list the result is false even if no file was sent.
            if (downloadDescriptorOk == true)
            {
                return fileAreok;
            }
            return false;
        }

        /// <summary>
        /// Finishes a modification left by DownloadModificationForAgreement. A true request value
        /// accepts it, with flash saving only when saveAfterDownload is true; false sends a clean
        /// request. A bad target name returns 0xC0040004, and other accept failures return
        /// 0x80040005. A successful clean answers the value true with BAD quality and S_OK.
        /// </summary>
        private EnumResultCode ExecuteDownloadedModificationAccept(IsaRequest theRequest, bool saveAfterDownload)
        {
            EnumResultCode result = EnumResultCode.S_OK;
            // The request value must be a boxed bool; any other type throws.
            bool validModification = (bool)theRequest.Value.Data;
            if (validModification == true)
            {
                CipOnLineChangeAccept acceptMod = new CipOnLineChangeAccept();
                if (saveAfterDownload == false)
                {
                    acceptMod.SaveOptions = 0;	// No flash save
                }
                if (acceptMod.SendOnLineChangeAccept(myNetStream, netRd, notificationID) == false)
                {
                    if (acceptMod.RetCheck == IsaReturnedCheck.ISA_RC_BADTGTNAME)
                    {
                        OpcForm.OPCLog.Error("IsaComCipResThread: AcceptDownloadedModification : Project target name: " +
                            this.myCmgThread.TargetName + " not the same as the target one");
                        theRequest.Value = new ValueQT(theRequest.Value.Data,
                            EnumQuality.BAD,
                            DateTime.UtcNow);
                        result = unchecked((EnumResultCode)0xC0040004);
                    }
                    else
                    {
                        OpcForm.OPCLog.Error("IsaComCipResThread: AcceptDownloadedModification, IP:" + hostName + " R:" + resourceNumber + ", EtcpOnLineChangeAccept ERROR: "
                            + acceptMod.RetCheck);
                        theRequest.Value = new ValueQT(theRequest.Value.Data,
                            EnumQuality.BAD,
                            DateTime.UtcNow);
                        result = unchecked((EnumResultCode)0x80040005);
                    }
                }
                else
                {
                    OpcForm.OPCLog.Info("IsaComCipResThread: AcceptDownloadedModification, IP:" + hostName + " R:" + resourceNumber + ", Download modifications accepted successfully");
                    theRequest.Value = new ValueQT(true,
                        EnumQuality.GOOD | EnumQuality.NON_SPECIFIC,
                        DateTime.UtcNow);
                }
            }
            else
            {
                // Rejection path: the clean request is sent whatever state the earlier transfer
                // left.
                CipOnLineChangeClean clean = new CipOnLineChangeClean();
                if (clean.SendOnLineChangeClean(myNetStream, netRd, notificationID) == false)
                {
                    OpcForm.OPCLog.Error("IsaComCipResThread: AcceptDownloadedModification, IP:" + hostName + " R:" + resourceNumber +
                        ", AcceptDownloadedModification(false) - Clean ERROR: " + clean.RetCheck);
                    theRequest.Value = new ValueQT(theRequest.Value.Data,
                        EnumQuality.BAD,
                        DateTime.UtcNow);
                    result = unchecked((EnumResultCode)0x80040005);
                }
                else
                {
                    OpcForm.OPCLog.Info("IsaComCipResThread: IP:" + hostName + " R:" + resourceNumber + ", AcceptDownloadedModification : CLEAN sent successfully after prior error");
                    // After a successful clean the value is true but marked BAD, because nothing
                    // was applied.
                    theRequest.Value = new ValueQT(true,
                        EnumQuality.BAD,
                        DateTime.UtcNow);
                }
            }
            return result;
        }

        /// <summary>
        /// Uploads three files from the target into the request's folder: "SYM" into
        /// &lt;module&gt;_IDS&lt;nnn&gt;01, "UDAT" into &lt;module&gt;_IDS&lt;nnn&gt;02 and "EZS"
        /// into &lt;module&gt;_IDS&lt;nnn&gt;03. Here nnn is the resource number in three digits,
        /// so resource 7 gives 007. Each file is first probed with a zero-size request. A file the
        /// target does not have is skipped with a warning, while a failed chunk stops the whole
        /// upload and returns the failure code.
        /// </summary>
        private EnumResultCode ExecuteUploadFiles(IsaRequest theRequest)
        {
            bool isErrorOccured = false;
            EnumResultCode result = EnumResultCode.S_OK;
            CipUploadFilePacket upload = new CipUploadFilePacket();
            OpcForm.OPCLog.Info("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", Uploading Files from target");
            ArrayList FileSeg = new ArrayList();
            string myFileDirectory = (string)theRequest.Value.Data;
            if (myFileDirectory.Contains("\0") == true)
            {
                myFileDirectory = myFileDirectory.Replace("\0", "");
            }
            bool fileIdsToUpload = true;
            // The probe asks for 0 bytes at offset 0; on success, upload.FileSize gives the total
            // to fetch.
            if (upload.SendUploadFilePacket(myNetStream, netRd, resourceNumber, "SYM",
                0, 0, notificationID) == false)
            {
                fileIdsToUpload = false;
                OpcForm.OPCLog.Warn("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", UploadFilesRequest : No SYMBOLS file on target");
            }
            if (fileIdsToUpload == true)
            {
                uint downloadFileSeek = 0;
                uint totalSize = upload.FileSize;
                uint currentPacketSize = 0;
                FileSeg.Clear();
                while ((totalSize > 0) && (isErrorOccured == false))
                {
                    // Chunks are capped only by clientToServerMaxSize, so 2000 bytes with a limit
                    // of 974 arrive as 974, 974 and 52.
                    currentPacketSize = totalSize;
                    if (currentPacketSize > clientToServerMaxSize)
                    {
                        currentPacketSize = clientToServerMaxSize;
                    }
                    if (upload.SendUploadFilePacket(myNetStream, netRd, resourceNumber, "SYM",
                        currentPacketSize, downloadFileSeek, notificationID) == false)
                    {
                        isErrorOccured = true;
                        totalSize = 0;
                        OpcForm.OPCLog.Error("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", CipUploadFilePacket ERROR: "
                            + upload.RetCheck);
                        result = unchecked((EnumResultCode)0x80040005);
                    }
                    else
                    {
                        totalSize = totalSize - currentPacketSize;
                        downloadFileSeek = downloadFileSeek + currentPacketSize;
                        // FileData from each answer is appended in order. FileSeg was cleared
                        // before this file, so nothing from the previous file remains.
                        FileSeg.AddRange(upload.FileData);
                    }
                }
            }
            if ((fileIdsToUpload == true) && (isErrorOccured == false))
            {
                string targetSourceFile = myFileDirectory;
                targetSourceFile += "\\";
                targetSourceFile += moduleName;
                targetSourceFile += "_IDS";
                // With module M and resource 7 this builds <folder>\M_IDS00701, a name without an
                // extension.
                targetSourceFile += (resourceNumber.ToString("D3"));
                targetSourceFile += "01";
                System.IO.FileInfo theFileId = new System.IO.FileInfo(targetSourceFile);
                // FileInfo.Create overwrites an existing file of that name, and closing the
                // BinaryWriter also closes the stream.
                System.IO.FileStream theFileIdWriter = theFileId.Create();
                System.IO.BinaryWriter localBinWriter = new System.IO.BinaryWriter(theFileIdWriter);
                Byte[] fileData = new Byte[FileSeg.Count];
                FileSeg.CopyTo(fileData);
                localBinWriter.Write(fileData);
                localBinWriter.Close();
                OpcForm.OPCLog.Info("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", Uploaded successfully file : " +
                    targetSourceFile);
            }
            // A chunk failure ends the upload here, and the later files are not requested.
            if (isErrorOccured == true)
            {
                return result;
            }
            bool fileUdatToUpload = true;
            // The user-data file follows the same probe-then-chunks pattern, written to the 02
            // name.
            if (upload.SendUploadFilePacket(myNetStream, netRd, resourceNumber, "UDAT",
                0, 0, notificationID) == false)
            {
                fileUdatToUpload = false;
                OpcForm.OPCLog.Warn("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber +
                    ", UploadFilesRequest : No USER DATA file on target");
            }
            if (fileUdatToUpload == true)
            {
                uint downloadFileSeek = 0;
                uint totalSize = upload.FileSize;
                uint currentPacketSize = 0;
                FileSeg.Clear();
                while ((totalSize > 0) && (isErrorOccured == false))
                {
                    currentPacketSize = totalSize;
                    if (currentPacketSize > clientToServerMaxSize)
                    {
                        currentPacketSize = clientToServerMaxSize;
                    }
                    if (upload.SendUploadFilePacket(myNetStream, netRd, resourceNumber,
                        "UDAT", currentPacketSize, downloadFileSeek, notificationID) == false)
                    {
                        isErrorOccured = true;
                        totalSize = 0;
                        OpcForm.OPCLog.Error("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", CipUploadFilePacket ERROR: "
                            + upload.RetCheck);
                        result = unchecked((EnumResultCode)0x80040005);
                    }
                    else
                    {
                        totalSize = totalSize - currentPacketSize;
                        downloadFileSeek = downloadFileSeek + currentPacketSize;
                        FileSeg.AddRange(upload.FileData);
                    }
                }
            }
            if ((fileUdatToUpload == true) && (isErrorOccured == false))
            {
                string targetSourceFile = myFileDirectory;
                targetSourceFile += "\\";
                targetSourceFile += moduleName;
                targetSourceFile += "_IDS";
                targetSourceFile += (resourceNumber.ToString("D3"));
                targetSourceFile += "02";
                System.IO.FileInfo theFileId = new System.IO.FileInfo(targetSourceFile);
                System.IO.FileStream theFileIdWriter = theFileId.Create();
                System.IO.BinaryWriter localBinWriter = new System.IO.BinaryWriter(theFileIdWriter);
                Byte[] fileData = new Byte[FileSeg.Count];
                FileSeg.CopyTo(fileData);
                localBinWriter.Write(fileData);
                localBinWriter.Close();
                OpcForm.OPCLog.Info("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", Uploaded successfully file : " +
                    targetSourceFile);
            }
            if (isErrorOccured == true)
            {
                return result;
            }
            bool fileSrcXToUpload = true;
            // The embedded zipped source follows the same pattern, written to the 03 name.
            if (upload.SendUploadFilePacket(myNetStream, netRd, resourceNumber, "EZS",
                0, 0, notificationID) == false)
            {
                fileSrcXToUpload = false;
                OpcForm.OPCLog.Warn("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber +
                    ", UploadFilesRequest : No EMBEDDED ZIPPED SOURCE file on target");
            }
            if (fileSrcXToUpload == true)
            {
                uint downloadFileSeek = 0;
                uint totalSize = upload.FileSize;
                uint currentPacketSize = 0;
                FileSeg.Clear();
                while ((totalSize > 0) && (isErrorOccured == false))
                {
                    currentPacketSize = totalSize;
                    if (currentPacketSize > clientToServerMaxSize)
                    {
                        currentPacketSize = clientToServerMaxSize;
                    }
                    if (upload.SendUploadFilePacket(myNetStream, netRd, resourceNumber,
                        "EZS", currentPacketSize, downloadFileSeek, notificationID)
                        == false)
                    {
                        isErrorOccured = true;
                        totalSize = 0;
                        OpcForm.OPCLog.Error("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", CipUploadFilePacket ERROR: "
                            + upload.RetCheck);
                        result = unchecked((EnumResultCode)0x80040005);
                    }
                    else
                    {
                        totalSize = totalSize - currentPacketSize;
                        downloadFileSeek = downloadFileSeek + currentPacketSize;
                        FileSeg.AddRange(upload.FileData);
                    }
                }
            }
            if ((fileSrcXToUpload == true) && (isErrorOccured == false))
            {
                string targetSourceFile = myFileDirectory;
                targetSourceFile += "\\";
                targetSourceFile += moduleName;
                targetSourceFile += "_IDS";
                targetSourceFile += (resourceNumber.ToString("D3"));
                targetSourceFile += "03";
                System.IO.FileInfo theFileId = new System.IO.FileInfo(targetSourceFile);
                System.IO.FileStream theFileIdWriter = theFileId.Create();
                System.IO.BinaryWriter localBinWriter = new System.IO.BinaryWriter(theFileIdWriter);
                Byte[] fileData = new Byte[FileSeg.Count];
                FileSeg.CopyTo(fileData);
                localBinWriter.Write(fileData);
                localBinWriter.Close();
                OpcForm.OPCLog.Info("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", Uploaded successfully file : " +
                    targetSourceFile);
            }
            // A missing file only warns, so S_OK is returned even when the target had none of the
            // three.
            return result;
        }

        /// <summary>
        /// Writes 0 to the resource mode VA as a one-variable write batch, and returns false when
        /// the write fails.
        /// </summary>
        private bool PutResourceToFrozenMode()
        {
            Hashtable writeList = new Hashtable();
            ReadWriteRequest theWriteVariable = new ReadWriteRequest((IsaVariableIXLSimpleType)IsaDataType.IsaDtByte);
            theWriteVariable.VA = ISA_SYSVA_RESMODE;
            theWriteVariable.ValueByte = 0; // Frozen
            writeList.Add(theWriteVariable.VA, theWriteVariable);	// Put in a list with only one variable
            bool writeWithoutAnswerSupported = false;
            // Same write-without-answer rule as the batched writes.
            if ((resCapabilities & (uint)EnumResourceCapabilities.ISA_CAP_WRITE_WITHOUT_ANSWER) != 0)
            {
                writeWithoutAnswerSupported = true;
            }
            if (myWriteRequest.SendRequest(myNetStream, netRd, writeList, writeWithoutAnswerSupported)
                == false)
            {
                OpcForm.OPCLog.Error("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber +
                    ", PutResourceToFrozenMode : WRITE ERROR with the target: " + myWriteRequest.RetCheck);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Writes 3 to the resource mode VA as a one-variable write batch, and returns false when
        /// the write fails.
        /// </summary>
        private bool PutResourceToRealTimeMode()
        {
            Hashtable writeList = new Hashtable();
            ReadWriteRequest theWriteVariable = new ReadWriteRequest((IsaVariableIXLSimpleType)IsaDataType.IsaDtByte);
            theWriteVariable.VA = ISA_SYSVA_RESMODE;
            theWriteVariable.ValueByte = 3;	// real time
            writeList.Add(theWriteVariable.VA, theWriteVariable);	// Put in a list with only one variable
            bool writeWithoutAnswerSupported = false;
            if ((resCapabilities & (uint)EnumResourceCapabilities.ISA_CAP_WRITE_WITHOUT_ANSWER) != 0)
            {
                writeWithoutAnswerSupported = true;
            }
            if (myWriteRequest.SendRequest(myNetStream, netRd, writeList, writeWithoutAnswerSupported) == false)
            {
                OpcForm.OPCLog.Error("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber +
                    ", PutResourceToRealTimeMode : WRITE ERROR with the target: " + myWriteRequest.RetCheck);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Puts the client's value into the packet entry for one write request and returns true
        /// when it cannot. A plain variable needs the boxed value to be exactly the CLR type for
        /// its variable type (int for DINT, UInt32 for TIME and UDINT, DateTime for DATE, and so
        /// on), and no conversion is tried. A bit field reads the current integer from this batch's
        /// pending write for the same VA, else from the cache, else 0, sets one bit, and writes the
        /// whole integer back.
        /// </summary>
        private bool EnterValueToWriteInRequest(
            IsaRequest theOpcRequest, ReadWriteRequest TheWriteRequest, Hashtable writeRequestList)
        {
            object myLocalLock = null;
            {
                bool lockWasTaken = false;
                if (theOpcRequest.AddressSpaceElement.isBitField == true)
                {
                    // The bit field's integer lives at the element's VA, and BitFieldPosition
                    // selects the bit within it.
                    uint myLocalAddress = theOpcRequest.AddressSpaceElement.IsaVarVa;
                    byte myLocalPosition = theOpcRequest.AddressSpaceElement.BitFieldPosition;
                    try
                    {
                        // The cache lock is held while the base value is read from the cache.
                        // lockWasTaken lets the finally release the lock only if it was actually
                        // acquired.
                        Monitor.Enter(myLocalLock = ReadAnswerCache.AcquireLock(), ref lockWasTaken);
                        IsaVariableIXLSimpleType myLocalOriginalType = theOpcRequest.AddressSpaceElement.ElementOriginalType;
                        switch (myLocalOriginalType)
                        {
                            case IsaVariableIXLSimpleType.IsaSint:
                                {
                                    TheWriteRequest.ValueSbyte = 0;
                                    // A pending write in the same batch wins over the cache, so
                                    // several bits set on one word in one batch accumulate instead
                                    // of each starting from the last read value.
                                    if (writeRequestList.Contains(myLocalAddress) == true)
                                    {
                                        ReadWriteRequest tempRequest = (ReadWriteRequest)writeRequestList[myLocalAddress];
                                        TheWriteRequest.ValueSbyte = tempRequest.ValueSbyte;
                                    }
                                    else if (ReadAnswerCache.IsInCacheVA(myLocalAddress) == true)
                                    {
                                        TheWriteRequest.ValueSbyte = ReadAnswerCache[myLocalAddress].ValueSbyte;
                                    }
                                    // WriteBit applies the requested boolean at BitFieldPosition;
                                    // the request value must be a boxed bool.
                                    BitFieldValue myLocalBitField = new BitFieldValue(TheWriteRequest.ValueSbyte);
                                    myLocalBitField.WriteBit(myLocalPosition, (bool)theOpcRequest.Value.Data);
                                    TheWriteRequest.ValueSbyte = myLocalBitField.ValueSbyte;
                                }
                                break;

                            case IsaVariableIXLSimpleType.IsaUsint:
                                {
                                    TheWriteRequest.ValueByte = 0;
                                    if (writeRequestList.Contains(myLocalAddress) == true)
                                    {
                                        ReadWriteRequest tempRequest = (ReadWriteRequest)writeRequestList[myLocalAddress];
                                        TheWriteRequest.ValueByte = tempRequest.ValueByte;
                                    }
                                    else if (ReadAnswerCache.IsInCacheVA(myLocalAddress) == true)
                                    {
                                        TheWriteRequest.ValueByte = ReadAnswerCache[myLocalAddress].ValueByte;
                                    }
                                    BitFieldValue myLocalBitField = new BitFieldValue(TheWriteRequest.ValueByte);
                                    myLocalBitField.WriteBit(myLocalPosition, (bool)theOpcRequest.Value.Data);
                                    TheWriteRequest.ValueByte = myLocalBitField.ValueByte;
                                }
                                break;

                            case IsaVariableIXLSimpleType.IsaInt:
                                {
                                    TheWriteRequest.ValueInt16 = 0;
                                    if (writeRequestList.Contains(myLocalAddress) == true)
                                    {
                                        ReadWriteRequest tempRequest = (ReadWriteRequest)writeRequestList[myLocalAddress];
                                        TheWriteRequest.ValueInt16 = tempRequest.ValueInt16;
                                    }
                                    else if (ReadAnswerCache.IsInCacheVA(myLocalAddress) == true)
                                    {
                                        TheWriteRequest.ValueInt16 = ReadAnswerCache[myLocalAddress].ValueInt16;
                                    }
                                    BitFieldValue myLocalBitField = new BitFieldValue(TheWriteRequest.ValueInt16);
                                    myLocalBitField.WriteBit(myLocalPosition, (bool)theOpcRequest.Value.Data);
                                    TheWriteRequest.ValueInt16 = myLocalBitField.ValueInt16;
                                }
                                break;

                            case IsaVariableIXLSimpleType.IsaUint:
                                {
                                    TheWriteRequest.ValueUInt16 = 0;
                                    if (writeRequestList.Contains(myLocalAddress) == true)
                                    {
                                        ReadWriteRequest tempRequest = (ReadWriteRequest)writeRequestList[myLocalAddress];
                                        TheWriteRequest.ValueUInt16 = tempRequest.ValueUInt16;
                                    }
                                    else if (ReadAnswerCache.IsInCacheVA(myLocalAddress) == true)
                                    {
                                        TheWriteRequest.ValueUInt16 = ReadAnswerCache[myLocalAddress].ValueUInt16;
                                    }
                                    BitFieldValue myLocalBitField = new BitFieldValue(TheWriteRequest.ValueUInt16);
                                    myLocalBitField.WriteBit(myLocalPosition, (bool)theOpcRequest.Value.Data);
                                    TheWriteRequest.ValueUInt16 = myLocalBitField.ValueUInt16;
                                }
                                break;

                            case IsaVariableIXLSimpleType.IsaDint:
                                {
                                    TheWriteRequest.ValueInt32 = 0;
                                    if (writeRequestList.Contains(myLocalAddress) == true)
                                    {
                                        ReadWriteRequest tempRequest = (ReadWriteRequest)writeRequestList[myLocalAddress];
                                        TheWriteRequest.ValueInt32 = tempRequest.ValueInt32;
                                    }
                                    else if (ReadAnswerCache.IsInCacheVA(myLocalAddress) == true)
                                    {
                                        TheWriteRequest.ValueInt32 = ReadAnswerCache[myLocalAddress].ValueInt32;
                                    }
                                    BitFieldValue myLocalBitField = new BitFieldValue(TheWriteRequest.ValueInt32);
                                    myLocalBitField.WriteBit(myLocalPosition, (bool)theOpcRequest.Value.Data);
                                    TheWriteRequest.ValueInt32 = myLocalBitField.ValueInt32;
                                }
                                break;

                            case IsaVariableIXLSimpleType.IsaUdint:
                                {
                                    TheWriteRequest.ValueUInt32 = 0;
                                    if (writeRequestList.Contains(myLocalAddress) == true)
                                    {
                                        ReadWriteRequest tempRequest = (ReadWriteRequest)writeRequestList[myLocalAddress];
                                        TheWriteRequest.ValueUInt32 = tempRequest.ValueUInt32;
                                    }
                                    else if (ReadAnswerCache.IsInCacheVA(myLocalAddress) == true)
                                    {
                                        TheWriteRequest.ValueUInt32 = ReadAnswerCache[myLocalAddress].ValueUInt32;
                                    }
                                    BitFieldValue myLocalBitField = new BitFieldValue(TheWriteRequest.ValueUInt32);
                                    myLocalBitField.WriteBit(myLocalPosition, (bool)theOpcRequest.Value.Data);
                                    TheWriteRequest.ValueUInt32 = myLocalBitField.ValueUInt32;
                                }
                                break;

                            case IsaVariableIXLSimpleType.IsaLint:
                                {
                                    TheWriteRequest.ValueInt64 = 0;
                                    if (writeRequestList.Contains(myLocalAddress) == true)
                                    {
                                        ReadWriteRequest tempRequest = (ReadWriteRequest)writeRequestList[myLocalAddress];
                                        TheWriteRequest.ValueInt64 = tempRequest.ValueInt64;
                                    }
                                    else if (ReadAnswerCache.IsInCacheVA(myLocalAddress) == true)
                                    {
                                        TheWriteRequest.ValueInt64 = ReadAnswerCache[myLocalAddress].ValueInt64;
                                    }
                                    BitFieldValue myLocalBitField = new BitFieldValue(TheWriteRequest.ValueInt64);
                                    myLocalBitField.WriteBit(myLocalPosition, (bool)theOpcRequest.Value.Data);
                                    TheWriteRequest.ValueInt64 = myLocalBitField.ValueInt64;
                                }
                                break;

                            case IsaVariableIXLSimpleType.IsaUlint:
                                {
                                    TheWriteRequest.ValueUInt64 = 0;
                                    if (writeRequestList.Contains(myLocalAddress) == true)
                                    {
                                        ReadWriteRequest tempRequest = (ReadWriteRequest)writeRequestList[myLocalAddress];
                                        TheWriteRequest.ValueUInt64 = tempRequest.ValueUInt64;
                                    }
                                    else if (ReadAnswerCache.IsInCacheVA(myLocalAddress) == true)
                                    {
                                        TheWriteRequest.ValueUInt64 = ReadAnswerCache[myLocalAddress].ValueUInt64;
                                    }
                                    BitFieldValue myLocalBitField = new BitFieldValue(TheWriteRequest.ValueUInt64);
                                    myLocalBitField.WriteBit(myLocalPosition, (bool)theOpcRequest.Value.Data);
                                    TheWriteRequest.ValueUInt64 = myLocalBitField.ValueUInt64;
                                }
                                break;

                            // These should nerver occur
                            case IsaVariableIXLSimpleType.IsaBool:
                            // Bit fields are handled only for the integer types above, and any
                            // other original type fails the write.
                            case IsaVariableIXLSimpleType.IsaTime:
                            case IsaVariableIXLSimpleType.IsaReal:
                            case IsaVariableIXLSimpleType.IsaString:
                            case IsaVariableIXLSimpleType.IsaDate:
                            case IsaVariableIXLSimpleType.IsaLreal:

                            default:
                                return true;
                        }
                    }
                    finally
                    {
                        // To be certain that we will exit the monitor, we execute the command in a finally
                        if (lockWasTaken)
                        {
                            Monitor.Exit(myLocalLock);
                        }
                    }
                }
                else
                {
                    // Plain variables: the type test uses "is", so a boxed int sent to an INT
                    // (short) variable fails rather than being narrowed.
                    switch (theOpcRequest.AddressSpaceElement.IsaVarIXLSimpleType)
                    {
                        case IsaVariableIXLSimpleType.IsaBool:
                            if (theOpcRequest.Value.Data is bool)
                            {
                                TheWriteRequest.ValueBool = ((bool)theOpcRequest.Value.Data);
                            }
                            else
                            {
                                return true;
                            }
                            break;

                        case IsaVariableIXLSimpleType.IsaSint:
                            if (theOpcRequest.Value.Data is sbyte)
                            {
                                TheWriteRequest.ValueSbyte = ((sbyte)theOpcRequest.Value.Data);
                            }
                            else
                            {
                                return true;
                            }
                            break;

                        case IsaVariableIXLSimpleType.IsaUsint:
                            if (theOpcRequest.Value.Data is byte)
                            {
                                TheWriteRequest.ValueByte = ((byte)theOpcRequest.Value.Data);
                            }
                            else
                            {
                                return true;
                            }
                            break;

                        case IsaVariableIXLSimpleType.IsaInt:
                            if (theOpcRequest.Value.Data is short)
                            {
                                TheWriteRequest.ValueInt16 = ((short)theOpcRequest.Value.Data);
                            }
                            else
                            {
                                return true;
                            }
                            break;

                        case IsaVariableIXLSimpleType.IsaUint:
                            if (theOpcRequest.Value.Data is UInt16)
                            {
                                TheWriteRequest.ValueUInt16 = ((UInt16)theOpcRequest.Value.Data);
                            }
                            else
                            {
                                return true;
                            }
                            break;

                        case IsaVariableIXLSimpleType.IsaDint:
                            if (theOpcRequest.Value.Data is int)
                            {
                                TheWriteRequest.ValueInt32 = ((int)theOpcRequest.Value.Data);
                            }
                            else
                            {
                                return true;
                            }
                            break;

                        case IsaVariableIXLSimpleType.IsaReal:
                            if (theOpcRequest.Value.Data is float)
                            {
                                TheWriteRequest.ValueFloat = ((float)theOpcRequest.Value.Data);
                            }
                            else
                            {
                                return true;
                            }
                            break;

                        // TIME and UDINT both travel as a 32-bit unsigned value.
                        case IsaVariableIXLSimpleType.IsaTime:
                        case IsaVariableIXLSimpleType.IsaUdint:
                            if (theOpcRequest.Value.Data is UInt32)
                            {
                                TheWriteRequest.ValueUInt32 = ((UInt32)theOpcRequest.Value.Data);
                            }
                            else
                            {
                                return true;
                            }
                            break;

                        case IsaVariableIXLSimpleType.IsaDate:
                            if (theOpcRequest.Value.Data is DateTime)
                            {
                                DateTime localTime = ((DateTime)theOpcRequest.Value.Data);
                                // DATE values must lie between TIME_T_REF and TIME_T_MAX and are
                                // sent as whole seconds after TIME_T_REF. A time 90.7 s after it
                                // becomes 90, because the integer division drops the fraction.
                                if ((localTime >= TIME_T_REF) && (localTime <= TIME_T_MAX))
                                {
                                    Int64 myAnswer = localTime.Ticks;
                                    myAnswer -= TIME_T_REF.Ticks;
                                    myAnswer /= TimeSpan.TicksPerSecond;
                                    uint myDate = (uint)myAnswer;
                                    TheWriteRequest.ValueUInt32 = myDate;
                                }
                                else
                                {
                                    return true;
                                }
                            }
                            else
                            {
                                return true;
                            }
                            break;

                        case IsaVariableIXLSimpleType.IsaLreal:
                            if (theOpcRequest.Value.Data is double)
                            {
                                TheWriteRequest.ValueDouble = ((double)theOpcRequest.Value.Data);
                            }
                            else
                            {
                                return true;
                            }
                            break;

                        case IsaVariableIXLSimpleType.IsaLint:
                            if (theOpcRequest.Value.Data is Int64)
                            {
                                TheWriteRequest.ValueInt64 = ((Int64)theOpcRequest.Value.Data);
                            }
                            else
                            {
                                return true;
                            }
                            break;

                        case IsaVariableIXLSimpleType.IsaUlint:
                            if (theOpcRequest.Value.Data is UInt64)
                            {
                                TheWriteRequest.ValueUInt64 = ((UInt64)theOpcRequest.Value.Data);
                            }
                            else
                            {
                                return true;
                            }
                            break;

                        case IsaVariableIXLSimpleType.IsaString:
                            if (theOpcRequest.Value.Data is string)
                            {
                                TheWriteRequest.ValueString = ((string)theOpcRequest.Value.Data);
                            }
                            else
                            {
                                return true;
                            }
                            break;
                    }
                }
            }
            // false means the value was stored in TheWriteRequest.
            return false;
        }

        /// <summary>
        /// Stores the resource's identity and collaborators without connecting; connecting happens
        /// in Run. notificationID takes the resource number and is passed in every request. The
        /// management thread supplies the two IP addresses, the port and the password that go to
        /// InitValue. resCrc starts from the rdcc argument as the CRC the project expects.
        /// </summary>
        public IsaComCipResThread(string resName, ushort resNum, ReadRequestList inputReadRequest,
            IsaComList inputRequest, ReadRequestCache outputReadAnswer, int minClientRefreshRate, uint rdcc, bool isBigEndian,
            IsaComCipCmgThread theConfigCmgThread, ZalveLia.OPC.Globalization.ParamContainer theParams)
        {
            managementVariableActivate = theParams.ManagementVariable;
            resCrc = rdcc;
            hideMessageBox = theParams.HideMessageBox;
            // Store the thread information
            resourceNumber = resNum;
            // notificationID equals the resource number and identifies this resource in every
            // request header.
            notificationID = resNum;
            // Starting as NotRunning keeps reads and commands refused until ConnectToLogicalModule
            // succeeds.
            resourceState = IsaResourceState.IsaResStateNotRunning;
            ReadAnswerCache = outputReadAnswer;
            // The duration statistics are created with 100.
            messageDurationTime = new DurationStats(100);
            minimumClientRefreshRate = minClientRefreshRate;
            // Index 0 is the primary address and index 1 the secondary.
            string[] ipList = new string[2];
            ipList[0] = theConfigCmgThread.PrimaryIP;
            ipList[1] = theConfigCmgThread.SecondaryIP;
            this.TcpPortNumber = theConfigCmgThread.TcpPortNumber;
            string passwordIn = theConfigCmgThread.Password;
            base.InitValue(resName, ipList, inputRequest, passwordIn);
            // The read queue is kept here, while the command queue goes to InitValue above.
            this.opcReadRequestVarList = inputReadRequest;
            this.targetIsBigEndian = isBigEndian;
            this.myCmgThread = theConfigCmgThread;
            myRxHeader = new CipCommonHeader(notificationID);
            myRxGeneric = new CipGenericAnswerBody();
            // The custom-command holder lives for the whole thread, so its last answer survives
            // reconnects.
            lastCustomCommandResults = new CipCustomCommand(resourceNumber);
        }

        /// <summary>
        /// Thread body. It loops until StopThread, and each outer pass is one session: open the
        /// channel, start the dialog, then serve the queues. A session ends on a stop, an IP
        /// switch, a lost connection, or a NotRunning resource with both queues empty. Commands and
        /// writes go before reads, and with both queues empty the thread waits on BlockThreadEvent.
        /// About every 30 seconds HalfMinuteUpdate polls state and CRC. Exceptions fail the request
        /// in progress with COMM_FAILURE, and the finally pauses one second, resets state and
        /// closes the link.
        /// </summary>
        protected override void Run()
        {
            myComThread.Priority = ThreadPriority.Normal;
            OpcForm.OPCLog.Info("IsaComCipResThread: STARTED, IP:" + hostName + " Res:" + resourceNumber);
            // MutexThreadEnd is held for the whole run and released only after the last session
            // closes, so a WaitOne on it elsewhere returns only once Run has finished.
            opcRequestVarList.MutexThreadEnd.WaitOne();
            IsaRequest nextRequest = null;
            DateTime preHalfMinuteUpdate = DateTime.UtcNow;
            TimeSpan deltaMinuteUpdate;

            // keepAliveTimer is declared outside the session loop, so it forces only the first
            // HalfMinuteUpdate of the thread's life, not one per reconnect.
            bool keepAliveTimer = true;
            Boolean changeIp = false;

            targetRunning = false;	// We always have to do the connection at startup

            while (!opcRequestVarList.StopThread)
            {
                // Fresh read and write request objects for each session; the finally disposes
                // them.
                myReadRequest = new CipReadRequest(notificationID);
                myWriteRequest = new CipWriteRequest(notificationID);
                targetRunning = ConnectToCommunicationChannel();

                try
                {
                    if (targetRunning)
                    {
                        try
                        {
                            // An IOException during dialog setup counts as a failed connection.
                            // The do-while below still runs once, so queued items are then
                            // answered as not ready before the session ends.
                            targetRunning = ConnectToLogicalModule();
                        }
                        catch (System.IO.IOException)
                        {
                            targetRunning = false;
                        }
                    }
                    preHalfMinuteUpdate = DateTime.UtcNow;
                    // IDLE CONDITION
                    do
                    {
                        DateTime iterationStart = DateTime.UtcNow;
                        if (opcRequestVarList.Count > 0)
                        {
                            // Overload latch: logs once when the queue exceeds 1000 entries and
                            // re-arms below 500.
                            if ((!isOtherRequestQueueTooBig) &&
                                (opcRequestVarList.Count > MAX_FOR_QUEUE_TOO_BIG))
                            {
                                OpcForm.OPCLog.Error("IsaComCipResThread: IP:" + hostName + " RES:" + resourceNumber +
                                    ", Exceeding polling rate capacity, queue size = " + opcRequestVarList.Count);
                                isOtherRequestQueueTooBig = true;
                            }
                            else if (opcRequestVarList.Count < HYSTERESIS_FOR_QUEUE_TOO_BIG)
                            {
                                isOtherRequestQueueTooBig = false;
                            }
                            // The head stays in the queue while it runs, and ExecuteIsaRequest or
                            // ExecuteWriteRequest removes it. nextRequest is kept so the catch
                            // blocks can fail it if the handler throws.
                            nextRequest = opcRequestVarList[0];
                            // manage the command
                            ExecuteIsaRequest(nextRequest);
                            // Cleared after a normal return, so the catch blocks do not fail a
                            // request that has already been answered.
                            nextRequest = null;
                            totalRequestCount++;
                        }
                        else if (opcReadRequestVarList.Count > 0)
                        {
                            // we stay in the loop because could not execute all Read Request
                            int variableNumberInRequest = 1;
                            Boolean stillReadRequestToDo = false;
                            ReadWriteRequest testItemRequest = opcReadRequestVarList[0];
                            // The lock-list marker refreshes IsLocked on the cached entries,
                            // stamps LockTimestamp and is then removed; it is never sent as a
                            // read.
                            if (testItemRequest.VA == (uint)IsaPredefinedVariableAddresses.IsaPreDefVaLockGetList)
                            {
                                OpcForm.OPCLog.Debug("IsaComResThread: Getting list of LOCK");
                                RefreshLockFlag();
                                /* update time */
                                opcReadRequestVarList.LockTimestamp = DateTime.UtcNow;
                                /* lock answer has been read & processed, remove it */
                                opcReadRequestVarList.RemoveAt(0);
                                testItemRequest.IsRequestPending = false;
                            } // if (theTest.VA
                            else
                            {
                                bool result = false;
                                // A true result means the packet filled up, so more reads are made
                                // straight away instead of waiting for the next pass.
                                result = ExecuteReadRequest(ref variableNumberInRequest, ref stillReadRequestToDo);
                                totalVariableCount = readVariableCount + writeVariableCount;
                                totalRequestCount++;
                                if (result == true)
                                {
                                    if (stillReadRequestToDo == true)
                                    {
                                        // Extra reads after a full packet are bounded by the cache
                                        // size. With 100 cached VAs and 30 per packet, count =
                                        // (100 − 30) / 30 = 2, plus 1 because 100 % 30 ≠ 0, giving
                                        // up to 3 more packets. The loop stops early when the
                                        // queue empties.
                                        int count = ReadAnswerCache.CacheSize();
                                        count -= variableNumberInRequest; // We remove one packet cause we don't re-ask it a second time
                                        count = count / variableNumberInRequest;
                                        if ((ReadAnswerCache.CacheSize() % variableNumberInRequest) != 0)
                                        {
                                            count++;
                                        }
                                        while ((count > 0) && (stillReadRequestToDo == true))
                                        {
                                            ExecuteReadRequest(ref variableNumberInRequest, ref stillReadRequestToDo);
                                            count--;
                                            totalVariableCount = readVariableCount + writeVariableCount;
                                            totalRequestCount++;
                                        }
                                    }
                                }
                            }
                        }
                        else // nothing to do
                        {
                            // Idle wait of up to minimumClientRefreshRate ms; a set
                            // BlockThreadEvent ends it early.
                            opcRequestVarList.BlockThreadEvent.WaitOne(minimumClientRefreshRate,
                                opcRequestVarList.StopThread);
                        }
                        deltaMinuteUpdate = iterationStart - preHalfMinuteUpdate;
                        // The half-minute update runs once 29 s or more have passed since the last
                        // one, measured from this iteration's start, or at the first opportunity.
                        // It needs a live connection and a resource not known to be NotRunning;
                        // otherwise it is retried on the next iteration.
                        if ((deltaMinuteUpdate.TotalSeconds >= 29) || keepAliveTimer)
                        {
                            if ((targetRunning == true) && (resourceState != IsaResourceState.IsaResStateNotRunning))
                            {
                                keepAliveTimer = false;
                                HalfMinuteUpdate();
                                preHalfMinuteUpdate = DateTime.UtcNow;
                            }
                        }
                        // When the management thread's secondary-IP choice no longer matches this
                        // session's, the session ends so the next pass reconnects.
                        if (myCmgThread.CmgUsingSecondaryIP != usingSecondaryIP)
                        {
                            changeIp = true;
                        }
                    }
                    // The session continues while not stopped, with no IP switch pending, the
                    // connection up, and either the resource not NotRunning or work still queued.
                    // Queued requests are therefore answered before a stopped resource ends the
                    // session.
                    while (!opcRequestVarList.StopThread && (changeIp == false) && (targetRunning == true) &&
                        ((resourceState != IsaResourceState.IsaResStateNotRunning) ||
                        (opcRequestVarList.Count > 0) || (opcReadRequestVarList.Count > 0))); // We stop if we stop the target

                    // When TargetRunning is true, the reason for leaving is logged and a stop
                    // dialog is sent.
                    if (TargetRunning)
                    {
                        if (opcRequestVarList.StopThread)
                        {
                            OpcForm.OPCLog.Info("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber +
                                ", Disconnecting, thread has been stopped");
                        }
                        else if (changeIp == true)
                        {
                            OpcForm.OPCLog.Info("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber +
                                ", Disconnecting, must use alternate IP address");
                        }
                        else if (resourceState != IsaResourceState.IsaResStateNotRunning)
                        {
                            OpcForm.OPCLog.Info("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber +
                                ", Disconnecting, resource not running");
                        }
                        OpcForm.OPCLog.Info("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber +
                            "Before Sending Stop Dialog");
                        // The stop dialog goes out over the still-open stream, before the finally
                        // closes it.
                        if (SendCipStopDialogRequest(myNetStream, netRd) == true)
                        {
                            OpcForm.OPCLog.Info("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber +
                                ", STOP DIALOG sent successfully");
                        }
                        else
                        {
                            OpcForm.OPCLog.Info("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber +
                                ",STOP DIALOG sent Failed");
                        }
                    }
                }
                catch (ThreadAbortException myException)	// Thread aborted
                {
                    // Setting StopThread ends the outer loop once the finally block has run.
                    opcRequestVarList.StopThread = true;	// No need to go further
                    myException.GetHashCode();
                    OpcForm.OPCLog.Info("IsaComCipResThread: IP:" + hostName + ", Aborted Thread Occured");
                }
                catch (SocketException myException)	// don't know 
                {
                    OpcForm.OPCLog.Error("IsaComCipResThread: SocketException: IP: " + hostName + " Res: " + resourceNumber + " :: " + myException.ToString());
                    // The request in progress, if any, is answered with its cached value as BAD,
                    // COMM_FAILURE, completed with the failure code and removed, so the client is
                    // not left waiting on a request the broken session cannot finish.
                    if (nextRequest != null)
                    {
                        ReadWriteRequest badValue = GetValueFromCache(nextRequest);
                        badValue.Quality = EnumQuality.BAD | EnumQuality.COMM_FAILURE;
                        GiveAnAnswerToOpcServer(nextRequest, badValue);
                        nextRequest.Result = unchecked((EnumResultCode)0x80040005);
                        nextRequest.Complete();
                        if (opcRequestVarList.Count > 0)
                        {
                            opcRequestVarList.RemoveAt(0);
                        }
                        nextRequest = null;
                    }
                    targetRunning = false;
                    // This condition only changes which message the finally logs; the finally then
                    // resets changeIp.
                    if (!myCmgThread.ConnectToSecondaryIP && myCmgThread.RedondancyEnabled && isSecondaryIP)
                    {
                        changeIp = true;
                    }
                }
                catch (System.IO.IOException ioe)// don't know 
                {
                    ioe.GetHashCode();
                    OpcForm.OPCLog.Info("IsaComCipResThread: Catching IOException");
                    if (nextRequest != null)
                    {
                        ReadWriteRequest badValue = GetValueFromCache(nextRequest);
                        badValue.Quality = EnumQuality.BAD | EnumQuality.COMM_FAILURE;
                        GiveAnAnswerToOpcServer(nextRequest, badValue);
                        nextRequest.Result = unchecked((EnumResultCode)0x80040005);
                        nextRequest.Complete();
                        if (opcRequestVarList.Count > 0)
                        {
                            opcRequestVarList.RemoveAt(0);
                        }
                        nextRequest = null;
                    }
                    // Marking the connection down makes the finally log "Connection lost" before
                    // the one-second pause.
                    targetRunning = false;
                    if (!myCmgThread.ConnectToSecondaryIP && myCmgThread.RedondancyEnabled && isSecondaryIP)
                    {
                        changeIp = true;
                    }
                }
                catch (Exception myException)	// don't know 
                {
                    OpcForm.OPCLog.Error("IsaComCipResThread: Generic Exception: IP:" + hostName + " Res: " + resourceNumber + " :: " + myException.ToString());
                    if (nextRequest != null)
                    {
                        ReadWriteRequest badValue = GetValueFromCache(nextRequest);
                        badValue.Quality = EnumQuality.BAD | EnumQuality.COMM_FAILURE;
                        GiveAnAnswerToOpcServer(nextRequest, badValue);
                        nextRequest.Result = unchecked((EnumResultCode)0x80040005);
                        nextRequest.Complete();
                        if (opcRequestVarList.Count > 0)
                        {
                            opcRequestVarList.RemoveAt(0);
                        }
                        nextRequest = null;
                    }
                    targetRunning = false;
                    if (!myCmgThread.ConnectToSecondaryIP && myCmgThread.RedondancyEnabled && isSecondaryIP)
                    {
                        changeIp = true;
                    }
                }
                finally
                {
                    // The one-second pause is skipped when the thread is stopping, so shutdown
                    // does not wait.
                    if (!opcRequestVarList.StopThread)
                    {
                        if ((targetRunning == false) || (changeIp == true))
                        {
                            if (TargetRunning == false)
                            {
                                OpcForm.OPCLog.Error("IsaComCipResThread: IP:" + hostName + ", Connection lost");
                            }
                            if (changeIp == true)
                            {
                                OpcForm.OPCLog.Warn("IsaComCipResThread: IP:" + hostName + ", Will change IP address");
                            }
                        }
                        else
                        {
                            OpcForm.OPCLog.Error("IsaComCipResThread: Resource not running, will try start dialog in 1 second... Res: "
                                + resourceNumber);
                        }
                        // 1 sec wait
                        Thread.Sleep(MAX_FOR_QUEUE_TOO_BIG);
                    }
                    // Per-session reset: command status back to IDLE, state NotRunning, and
                    // connection flags cleared. The stream, client, reader and request objects are
                    // closed and nulled so the next ConnectToCommunicationChannel starts from
                    // nothing.
                    opcRequestVarList.CommandStatus = ThreadCommandStatus.IDLE;
                    resourceState = IsaResourceState.IsaResStateNotRunning;
                    targetRunning = false;
                    changeIp = false;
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
                    if (myWriteRequest != null)
                    {
                        myWriteRequest.Dispose();
                        myWriteRequest = null;
                    }
                    if (myReadRequest != null)
                    {
                        myReadRequest.Dispose();
                        myReadRequest = null;
                    }
                }
            }
            opcRequestVarList.MutexThreadEnd.ReleaseMutex();
            OpcForm.OPCLog.Debug("IsaComCipResThread: STOPPED,  IP:" + hostName + " Res:" + resourceNumber + "Exitting");
        }

        /// <summary>
        /// Prepares a new connect answer frame and returns what IDeviceConnect.IsConnected reports.
        /// Socket and other exceptions are logged at Info level and give false, which Run treats as
        /// a failed connection.
        /// </summary>
        public override bool ConnectToCommunicationChannel()
        {
            try
            {
                myRxConnect =  new CipConnectAnswerFrame();
                return IDeviceConnect.IsConnected();
            }
            catch (SocketException se)
            {
                OpcForm.OPCLog.Info("IsaComCipResThread: SocketException :" + se.ToString());
                String SocketError = se.Message;
                return false;
            }
            catch (Exception ex)
            {
                OpcForm.OPCLog.Info("IsaComCipResThread: Exception :" + ex.ToString());
                String OtherError = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Sets up the logical session once the channel is open, in a fixed order: start the dialog
        /// (the state becomes Started), send the password when one is configured, read
        /// capabilities, read the RDCC, settle buffer sizes, build the lock-list pager, and compare
        /// the running CRC with resCrc. Returning false at any of these steps is a failed
        /// connection for Run. A failed info query or a CRC mismatch still returns true, with
        /// targetHasMatchedVersion left as it was.
        /// </summary>
        public override bool ConnectToLogicalModule()
        {
            // The dialog version comes from the connect answer frame prepared by
            // ConnectToCommunicationChannel.
            if (SendCipStartDialogRequest(myNetStream, netRd, resourceNumber, myRxConnect.DialogVersion) == false)
            {
                resourceState = IsaResourceState.IsaResStateNotRunning;
                OpcForm.OPCLog.Info("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber +
                    ", COULD NOT start a dialog");
                return false;
            }
            else
            {
                resourceState = IsaResourceState.IsaResStateStarted;
                OpcForm.OPCLog.Info("IsaComCipResThread: START DIALOG DONE, IP:" + hostName + " Res:" + resourceNumber);
            }
            // An empty password skips the check, and a rejected password fails the connection.
            if (password.Length > 0)
            {
                CipPasswordCheck passwordCheck = new CipPasswordCheck();
                if (passwordCheck.SendPasswordCheck(myNetStream, netRd, password, notificationID) == true)
                {
                    OpcForm.OPCLog.Info("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber +
                        " Target is password protected, password set OK");
                }
                else
                {
                    OpcForm.OPCLog.Error("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber +
                        " Target is password protected, password set ERROR");
                    return false;
                }
            }
            else
            {
                OpcForm.OPCLog.Info("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber +
                    " Target is NOT password protected");
            }
            CipResourceGetCapabilities capa = new CipResourceGetCapabilities();
            if (capa.SendResourceGetCapabilities(myNetStream, netRd, notificationID) == false)
            {
                OpcForm.OPCLog.Error("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", Get resource CAPABILITIES ERROR: "
                    + capa.RetCheck);
                return false;
            }
            else
            {
                resVerMajor = capa.ResourceVersionMajor;
                resVerMinor = capa.ResourceVersionMinor;
                resCapabilities = capa.ResourceCapabilities;
                // Capabilities are copied to the management thread, where ExecuteSetCycleTime
                // reads them.
                myCmgThread.ResCapabilities = resCapabilities;
                myCmgThread.ResCapabilitiesGotten = true;
                OpcForm.OPCLog.Info("IsaComCipResThread:  IP:" + hostName + " Res:" + resourceNumber + ", Resource Major Version = " + resVerMajor
                    + ", Minor Version = " + resVerMinor + ", Capabilities = 0x" + resCapabilities.ToString("X"));
                LogResourceCapabilities(resourceNumber, resCapabilities);
            }
            CipResourceGetRdcc rdcc = new CipResourceGetRdcc();
            if (rdcc.SendResourceGetRdcc(myNetStream, netRd, notificationID) == false)
            {
                OpcForm.OPCLog.Error("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", Get resource RDCC ERROR: "
                    + rdcc.RetCheck);
                return false;
            }
            else
            {
                // resRdcc decides the buffer-size query below and the RDCC check for modification
                // downloads.
                resRdcc = rdcc.ResourceRdcc;
                OpcForm.OPCLog.Info("IsaComCipResThread:  IP:" + hostName + " Res:" + resourceNumber + ", Resource RDCC = " + resRdcc);
            }
            // The defaults apply whenever the target is too old to report its own sizes.
            serverToClientMaxSize = DEFAULT_SERVER_TO_CLIENT_SIZE;
            clientToServerMaxSize = DEFAULT_CLIENT_TO_SERVER_SIZE;
            // Targets with an RDCC above ETCP_RDCC_IXL_MODIFIED_SIZES report their buffer sizes,
            // and the others keep the defaults. A failed size query fails the connection.
            if (resRdcc > (uint)EnumIsaProjectUtilityManagement.ETCP_RDCC_IXL_MODIFIED_SIZES)
            {
                CipGetIxlBufferSize ixlBuf = new CipGetIxlBufferSize();
                if (ixlBuf.SendGetIxlBufferSize(myNetStream, netRd, notificationID) == false)
                {
                    OpcForm.OPCLog.Error("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + ", GetIxlBufferSize ERROR: " + ixlBuf.RetCheck);
                    return false;
                }
                else
                {
                    serverToClientMaxSize = ixlBuf.ServerToClientBufferSize;
                    clientToServerMaxSize = ixlBuf.ClientToServerBufferSize;
                }
            }
            OpcForm.OPCLog.Info("IsaComCipResThread:  IP:" + hostName + " Res:" + resourceNumber + ", Target buffer size: server to client = "
                + serverToClientMaxSize + ", client to server = " + clientToServerMaxSize);
            // 50 bytes of margin are taken off each size above 50. A reported 1024 becomes 974,
            // and reads then keep a further 13 bytes spare, leaving 961.
            if (serverToClientMaxSize > 50)
            {
                serverToClientMaxSize = serverToClientMaxSize
                    - 50;
            }
            if (clientToServerMaxSize > 50)
            {
                clientToServerMaxSize = clientToServerMaxSize
                    - 50;
            }
            // The lock-list pager is sized from the reduced server-to-client size.
            myGetLockList = new CipLockGetList(serverToClientMaxSize);
            // If the state has changed, we can check if the res modules need to be updated
            if (resourceState == IsaResourceState.IsaResStateStarted)
            {
                // resInformation
                CipResourceGetInfo ri = new CipResourceGetInfo();
                // Only a Started resource gets the CRC comparison. A failed resource-info query is
                // logged, and the connection still succeeds.
                if (ri.SendResourceGetInfo(myNetStream, netRd,
                    resourceNumber, notificationID) == false)
                {
                    OpcForm.OPCLog.Error("IsaComCipResThread: IP: " + hostName + " R: " + resourceNumber + ", GetResourceInfo ERROR: "
                        + ri.RetCheck);
                }
                else if (ri.ResourceCrc == resCrc)
                {
                    // After HalfMinuteUpdate has adopted a new CRC into resCrc, the next session's
                    // check matches it and sets this flag again.
                    targetHasMatchedVersion = true;
                }
                else
                {
                    OpcForm.OPCLog.Warn("IsaComCipResThread: IP: " + hostName + " R: "
                        + resourceNumber + " Resource running a different version than the project");
                }
            }
            return true;
        }

        /// <summary>
        /// Runs on its own thread, started by HalfMinuteUpdate. MessageBox.Show blocks until the
        /// user closes the box; only then is the flag cleared, so a later CRC change can show
        /// another box.
        /// </summary>
        public void DisplayMessageBox()
        {
            MessageBox.Show("Resource " + resourceNumber + " has changed." +
                    "\n\nIn order to reflect these changes when browsing variables, you need to close the OPC client, then wait 10 seconds before restarting it.");
            isMsgBoxDisplayed = false;
        }


        /// <summary>
        /// Periodic check, called by Run about every 30 seconds. It rolls the per-minute statistics
        /// every second call, refreshes resourceState from the target, and compares the running
        /// resource CRC with resCrc. On a change it shows a message box unless hidden, marks the
        /// mismatch, blocks reads and writes through targetHasMatchedVersion and adopts the new
        /// CRC. After the cache-invalidation handshake it reloads symbols and resets the cache.
        /// StopThread is checked between steps, so a stop request is not held up by the remaining
        /// queries.
        /// </summary>
        private void HalfMinuteUpdate()
        {
            halfMinuteCounter++;
            // Counter trace: 1 no, 2 yes, 3 no, … 255 no. The byte then wraps to 0, which is
            // skipped, and 1 and 2 resume, so the rollover happens every second call.
            if ((halfMinuteCounter % 2) == 0 && (halfMinuteCounter != 0))
            {
                messageDurationTime.SetMinuteUpdater();
            }
            if (opcRequestVarList.StopThread == true)
            {
                OpcForm.OPCLog.Info("IsaComCipResThread: HMU: Res:" + resourceNumber +
                    ", StopThread called so Return");
                return;
            }
            OpcForm.OPCLog.Info("IsaComCipResThread: HMU: Res:" + resourceNumber +
                ", SendResourceState Request");
            // A failed state query is only logged, and resourceState keeps its previous value.
            CipResourceGetState rs = new CipResourceGetState();
            if (rs.SendResourceGetState(myNetStream, netRd, notificationID) == false)
            {
                OpcForm.OPCLog.Error("IsaComCipResThread: HMU : Res:" + resourceNumber +
                    ", Could not get RESOURCE STATE");
            }
            else
            {
                IsaResourceState oldResourceState = this.resourceState;
                this.resourceState = rs.ResourceState;
                // A changed state is logged. When it is NotRunning, Run ends the session once both
                // queues are empty.
                if (this.resourceState != oldResourceState)
                {
                    OpcForm.OPCLog.Info("IsaComResThread: IP:" + hostName + " Res:" + resourceNumber + ", New Resource State = " +
                        this.resourceState);
                }
            }

            OpcForm.OPCLog.Info("IsaComCipResThread: HMU: Res:" + resourceNumber +
                ", SendResourceGetInfo Request");

            CipResourceGetInfo ri = new CipResourceGetInfo();
            if (opcRequestVarList.StopThread == true)
            {
                OpcForm.OPCLog.Info("IsaComCipResThread: HMU: Res:" + resourceNumber +
                    ", OPC StopThread called so Return");
                return;
            }

            if (ri.SendResourceGetInfo(myNetStream, netRd, resourceNumber,notificationID) == false)
            {
                OpcForm.OPCLog.Error("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber +
                    ", Could not get RESOURCE INFO");
                // Without resource info the CRC cannot be compared, so the rest of the check waits
                // for the next call.
                return;
            }
            // The comparison uses the resource CRC, while the unchanged branch logs the module
            // CRC.
            if (ri.ResourceCrc != resCrc)
            {
                OpcForm.OPCLog.Info("IsaComCipResThread: HMU1  hideMessageBox: "+hideMessageBox.ToString()+" IsMessageBoxDisplayed : "+ isMsgBoxDisplayed.ToString() );

                // At most one message box per resource at a time, and none when the parameters
                // hide it.
                if (!hideMessageBox && !isMsgBoxDisplayed)
                {
                    isMsgBoxDisplayed = true;
                    Thread messageBoxThread = new Thread(new ThreadStart(DisplayMessageBox));
                    messageBoxThread.Start();
                }
                OpcForm.OPCLog.Info("IsaComCipResThread: HMU2 hideMessageBox: "+hideMessageBox.ToString()+" IsMessageBoxDisplayed : "+isMsgBoxDisplayed.ToString() );

                if (managementVariableActivate)
                {
                    OpcForm.OPCLog.Info("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber +
                        " Module CRC have changed, you must restart the OPC Server");
                }
                else
                {
                    OpcForm.OPCLog.Error("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber + " Module CRC have changed, you must restart the OPC Server");
                }
                // From here on, reads, writes, locks and debug commands are refused until a new
                // session matches the adopted CRC.
                this.resourceCrcMismatch = true;
                targetHasMatchedVersion = false;
                // Adopting the new CRC makes the next half-minute check see no change, so this
                // branch runs once per change.
                resCrc = ri.ResourceCrc;
                // We can reload the resource local file effectively, to do so we need to empty cache to avoid inconsistency
                bool isReloadedOk = true;
                // Same handshake as in ExecuteLoadSymbols: raise CacheIsInvalid and wait up to 5
                // seconds for CacheInvalidityAck, returning at once if the thread is stopping.
                // Without the acknowledgement the reload is skipped and the cache is kept.
                if (this.ReadAnswerCache.CacheInUsage == true)
                {
                    OpcForm.OPCLog.Info("IsaComCipResThread: HMU3 hideMessageBox: "+hideMessageBox.ToString()+" IsMessageBoxDisplayed : "+isMsgBoxDisplayed.ToString() );
                    this.ReadAnswerCache.CacheIsInvalid = true;
                    DateTime preInvalidAck = DateTime.UtcNow;
                    TimeSpan diff = DateTime.UtcNow - preInvalidAck;
                    while ((this.ReadAnswerCache.CacheInvalidityAck == false) && (diff.TotalSeconds < 5))
                    {
                        if (opcRequestVarList.StopThread == true)
                        {
                            OpcForm.OPCLog.Info("IsaComCipResThread: HMU: Res:" + resourceNumber +
                                ", StopThread called so return out of ReadAnswerCache");
                            return;
                        }
                        Thread.Sleep(minimumClientRefreshRate);
                        diff = DateTime.UtcNow - preInvalidAck;
                    }
                    if (this.ReadAnswerCache.CacheInvalidityAck == true)
                    {
                        OpcForm.OPCLog.Info("IsaComResThread: Res:" + resourceNumber + ", Cache invalidation acknowledged");
                    }
                    else
                    {
                        // Without an acknowledgement, CacheIsInvalid stays set, because the reset
                        // below is skipped.
                        isReloadedOk = false;
                        OpcForm.OPCLog.Error("IsaComResThread: Res:" + resourceNumber +
                            ", Cache invalidation not acknowledged error");
                    }
                }
                if (isReloadedOk == true)
                {

                    OpcForm.OPCLog.Info("IsaComCipResThread: HMU4 hideMessageBox: "+hideMessageBox.ToString()+" IsMessageBoxDisplayed : "+isMsgBoxDisplayed.ToString() );
                    if (this.mySymbolLoader != null)
                    {
                        bool lockWasTaken = false;
                        try
                        {
                            // Monitor.Enter with lockWasTaken, plus the finally, releases the
                            // loader's lock only if it was acquired, even when the reload throws.
                            Monitor.Enter(mySymbolLoader.AcquireLock(), ref lockWasTaken);
                            bool reloadOk = mySymbolLoader.ReloadSymbolTableOfResource(hostName, resourceNumber);
                        }
                        finally
                        {
                            if (lockWasTaken)
                            {
                                Monitor.Exit(mySymbolLoader.AcquireLock());
                            }
                        }
                    }
                    OpcForm.OPCLog.Info("IsaComCipResThread: HMU5 hideMessageBox: "+hideMessageBox.ToString()+" IsMessageBoxDisplayed : "+isMsgBoxDisplayed.ToString() );
                    // The cache is emptied and both handshake flags cleared, so the values that
                    // follow come from the reloaded symbols.
                    this.ReadAnswerCache.ResetCache();
                    this.ReadAnswerCache.CacheIsInvalid = false;
                    this.ReadAnswerCache.CacheInvalidityAck = false;
                }
            }
            else
            {
                OpcForm.OPCLog.Debug("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber +
                    " Unchanged Resource Module CRC = 0x" + ri.ModuleCrc.ToString("X"));
            }
        }

        /// <summary>
        /// Re-reads the target's list of locked VAs and applies it to the cache: entries whose VA
        /// is listed get IsLocked true, and all others false. The list is fetched in pages starting
        /// at offset countLocks. With 25 locks served 10 at a time, offsets 0, 10 and 20 return 10,
        /// 10 and 5, and the loop stops once 25 are counted or a page comes back empty. A failed
        /// page stops fetching, and the flags are still applied from what was collected.
        /// </summary>
        private void RefreshLockFlag()
        {
            uint lastSequenceNumber = 0;
            Hashtable newLockList;
            newLockList = new Hashtable();
            ushort countLockInList, countLocks;
            // With a CRC mismatch the refresh is skipped entirely and the existing IsLocked flags
            // stay.
            if (!targetHasMatchedVersion)
            {
                return;
            }
            /* test response */
            {
                // The first request asks for the largest page the pager allows.
                ushort breakposToAsk = myGetLockList.LockMaxCountInList;
                countLocks = 0;
                while (breakposToAsk > 0)
                {
                    if (!myGetLockList.SendLockGetList(myNetStream, netRd,
                        countLocks, notificationID))
                    {
                        OpcForm.OPCLog.Error("IsaComCipResThread: IP:" + hostName + " Res:" + resourceNumber
                            + ", Could not get BREAKPOINT LIST");
                        breakposToAsk = 0;
                    }
                    else
                    {
                        for (countLockInList = myGetLockList.LockCountInList; countLockInList > 0; countLockInList--)
                        {
                            // Each lock is keyed by the value NextLock yields; Hashtable.Add
                            // throws if the same value appears twice within one refresh.
                            newLockList.Add(myGetLockList.NextLock, 0);
                        }
                        countLocks = (ushort)(countLocks + myGetLockList.LockCountInList);
                        // Fetching stops on an empty page or once the collected count reaches the
                        // reported total; otherwise it asks for the rest.
                        breakposToAsk = (myGetLockList.LockCountInList == 0 || myGetLockList.LockTotalCount <= countLocks) ? (ushort)0 : (ushort)(myGetLockList.LockTotalCount - countLocks);
                    }
                }
            }
            // Every cache entry's IsLocked is set from the fetched list, so a VA the target no
            // longer reports as locked is cleared here.
            ICollection keyCol = this.ReadAnswerCache.Collection;
            foreach (ReadWriteRequest analyzeCacheVar in keyCol)
            {
                if (newLockList.Contains(analyzeCacheVar.VA) == true)
                {
                    analyzeCacheVar.IsLocked = true;
                }
                else
                {
                    analyzeCacheVar.IsLocked = false;
                }
            }
        }

        /// <summary>
        /// Packet bytes that one write variable takes, used by ExecuteWriteRequest to stay under
        /// clientToServerMaxSize: 10 for 1-byte types, 11 for 2-byte, 13 for 4-byte, 17 for 8-byte,
        /// and string length + 12 for strings, so "abc" takes 15. It switches on the element's
        /// simple type even for bit fields, and types not listed count as 0.
        /// </summary>
        private uint GetVariableBlockSize(IsaRequest theRequest)
        {
            switch (theRequest.AddressSpaceElement.IsaVarIXLSimpleType)
            {
                case IsaVariableIXLSimpleType.IsaBool:
                case IsaVariableIXLSimpleType.IsaSint:
                case IsaVariableIXLSimpleType.IsaUsint:
                    // va -- spare -- length 
                    return 10;

                case IsaVariableIXLSimpleType.IsaInt:
                case IsaVariableIXLSimpleType.IsaUint:
                    // va -- length 
                    return 11;

                case IsaVariableIXLSimpleType.IsaDint:
                case IsaVariableIXLSimpleType.IsaTime:
                case IsaVariableIXLSimpleType.IsaReal:
                case IsaVariableIXLSimpleType.IsaUdint:
                case IsaVariableIXLSimpleType.IsaDate:
                    // va -- Value 
                    return 13;

                case IsaVariableIXLSimpleType.IsaLint:
                case IsaVariableIXLSimpleType.IsaUlint:
                case IsaVariableIXLSimpleType.IsaLreal:
                    // va -- length -- Value 
                    return 17;

                case IsaVariableIXLSimpleType.IsaString:
                    // The request value must be a string here, and its character count is used.
                    string localString = (string)theRequest.Value.Data;
                    return (uint)(localString.Length + 12);
            }
            return 0;
        }

        /// <summary>
        /// Value to answer a request that cannot be served from the target. VA 0 gets a fresh BAD,
        /// CONFIG_ERROR value, a cached VA gets its cache entry, and any other VA gets a fresh
        /// UNCERTAIN_LAST_USABLE_VALUE placeholder. Fresh values use the original integer type for
        /// bit fields, are not pending, carry the current time and have a size of at least 4. Every
        /// caller in this class overwrites the quality before answering.
        /// </summary>
        private ReadWriteRequest GetValueFromCache(IsaRequest nextRequest)
        {
            var localType = nextRequest.AddressSpaceElement.IsaVarIXLSimpleType;
            byte myLocalPosition = nextRequest.AddressSpaceElement.BitFieldPosition;
            ReadWriteRequest answer;
            uint adr = nextRequest.AddressSpaceElement.IsaVarVa;
            // VA 0 is answered as a configuration error, and its value has no VA set.
            if (adr == 0)
            {
                if (nextRequest.AddressSpaceElement.isBitField == true)
                {
                    answer = new ReadWriteRequest(nextRequest.AddressSpaceElement.ElementOriginalType);
                    answer.Quality = EnumQuality.BAD | EnumQuality.CONFIG_ERROR;
                }
                else
                {
                    answer = new ReadWriteRequest(nextRequest.AddressSpaceElement.IsaVarIXLSimpleType);
                    answer.Quality = EnumQuality.BAD | EnumQuality.CONFIG_ERROR;
                }
                answer.Timestamp = DateTime.UtcNow;
                answer.IsRequestPending = false;
                answer.Size = nextRequest.AddressSpaceElement.IsaVarSize;
                // The 4-byte minimum matches the size that reads reserve for small types.
                if (answer.Size < 4)
                {
                    answer.Size = 4;
                }
            }
            else if (ReadAnswerCache.IsInCacheVA(adr) == true)
            {
                answer = ReadAnswerCache[adr];
            }
            else
            {
                if (nextRequest.AddressSpaceElement.isBitField == true)
                {
                    answer = new ReadWriteRequest(nextRequest.AddressSpaceElement.ElementOriginalType);
                }
                else
                {
                    answer = new ReadWriteRequest(nextRequest.AddressSpaceElement.IsaVarIXLSimpleType);
                }
                answer.VA = adr;
                // An uncached VA has no last value to offer, so the placeholder is marked
                // UNCERTAIN rather than BAD.
                answer.Quality = EnumQuality.UNCERTAIN_LAST_USABLE_VALUE;
                answer.Timestamp = DateTime.UtcNow;
                answer.IsRequestPending = false;
                answer.Size = nextRequest.AddressSpaceElement.IsaVarSize;
                if (answer.Size < 4)
                {
                    answer.Size = 4;
                }
            }
            return answer;
        }
    }
}

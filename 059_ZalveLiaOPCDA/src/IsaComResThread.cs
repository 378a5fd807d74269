/*
 * Runs one worker thread per target resource that serves an OPC server over a TCP link speaking
 * the IXL protocol. Run connects, opens a dialog through ConnectToLogicalModule, then loops:
 * queued commands in opcRequestVarList are handled first through ExecuteIsaRequest, and only when
 * that queue is empty are variable reads taken from opcReadRequestVarList in size-limited packets.
 * Read and write results are mirrored into the shared ReadAnswerCache, whose invalidation flags
 * coordinate symbol reloads with the client side. Download, upload, debug and resource-control
 * commands run on the same socket and block reads until they finish. After any failure the
 * connection is torn down and retried, possibly on the alternate IP address.
 */
using System;
using System.Collections;
using System.Net.Sockets;
using System.Threading;
using System.IO;

using Softing.OPCToolbox;

namespace ZalveLia.OPC.DA
{
	/// <summary>
	/// This class sends IXL management request to a particular target Resource and fetch the variable associated to
	/// these OPC Item found in myOpcRequestVarList.
	/// These IXL requests are related to particular target resource but not the noderes.ff ones.
	/// The resources which runs in this thread may be an IXLM or IXLT.
	/// This class has also a buffer of OPC Request, it consists of Key word such as Password set, resource stop/start,
	/// Breakpoint request, etc....
	/// </summary>
	internal class IsaComResThread: IsaComThread
	{
		/// <summary>
		/// Lower threshold of the queue-overload log. Once the command queue has passed
		/// MAX_FOR_QUEUE_TOO_BIG and the error was logged, the flag is only cleared when the queue
		/// falls below this value. A queue hovering around 1000 therefore does not log on every
		/// pass.
		/// </summary>
		private const int HYSTERESIS_FOR_QUEUE_TOO_BIG = 500;
		/// <summary>
		/// Command-queue length above which Run logs one 'exceeding polling rate capacity' error
		/// and sets isOtherRequestQueueTooBig.
		/// </summary>
		private const int MAX_FOR_QUEUE_TOO_BIG = 1000;
		/// <summary>
		/// Variable address written as a USINT by PutResourceToFrozenMode (value 0) and by
		/// PutResourceToRealTimeMode (IsaResModeRealTime) to switch the resource mode around a hot
		/// restore.
		/// </summary>
		private const uint ISA_SYSVA_RESMODE = 292;

		/// <summary>
		/// TCP connection to the target. It is created by ConnectToCommunicationChannel and closed
		/// and nulled in Run's finally block at the end of every connection attempt.
		/// </summary>
		private TcpClient ixlClient;
		/// <summary>
		/// Answer to the connect frame. Its DialogVersion is passed to the start-dialog request in
		/// ConnectToLogicalModule, so ConnectToCommunicationChannel must succeed first.
		/// </summary>
		private EtcpConnectAnswerFrame myRxConnect;
		
		/// <summary>
		/// Resource number. It is also the notificationID of every IXL message and the key of this
		/// resource in the configuration thread's download progress tables.
		/// </summary>
		private ushort resourceNumber;
		
		/// <summary>
		/// Last known resource state. It is reset to NotRunning for each connection and refreshed
		/// by ConnectToLogicalModule, HalfMinuteUpdate and the start, stop and restore commands.
		/// Run leaves its serving loop on NotRunning, and the Execute methods refuse work in that
		/// state.
		/// </summary>
		private IsaResourceState resourceState;

		/// <summary>
		/// Set by HalfMinuteUpdate when the resource CRC reported by the target differs from
		/// resCrc; returned to clients by ExecuteIsResourceCrcMismatch.
		/// </summary>
		private bool resourceCrcMismatch;
		/// <summary>
		/// Milliseconds to sleep when both queues are empty, and also the polling step while
		/// waiting for the client side to acknowledge a cache invalidation.
		/// </summary>
		private int minimumClientRefreshRate;
		/// <summary>
		/// True while the overload error has been logged and the queue has not yet fallen below the
		/// hysteresis level.
		/// </summary>
		private bool isOtherRequestQueueTooBig;
		/// <summary>
		/// Keeps more than one message box from opening at a time: it is set before the display
		/// thread starts and cleared by DisplayMessageBox once the box is closed.
		/// </summary>
		private bool isMsgBoxDisplayed;

		// networking objects	
		private NetworkStream myNetStream;
		/// <summary>
		/// Reader over myNetStream shared by every IXL request object; it is closed and nulled
		/// together with the stream when a connection ends.
		/// </summary>
		private BinaryReader  netRd;

		// IXL classes
		private EtcpCommonHeader 		myRxHeader;
		/// <summary>
		/// Generic answer body read after the connect answer header. It is constructed once in the
		/// constructor and reused for every connection.
		/// </summary>
		private EtcpGenericAnswerBody 	myRxGeneric;
		/// <summary>
		/// The read and write request objects are recreated at the top of each pass of Run's outer
		/// loop and disposed in its finally block, so they are only valid while a connection is
		/// open.
		/// </summary>
		private EtcpReadRequest 		myReadRequest;
		private EtcpWriteRequest 		myWriteRequest;
		/// <summary>
		/// Lock-list pager built in ConnectToLogicalModule with the negotiated server-to-client
		/// buffer size. RefreshLockFlag depends on it, so lock refreshes only work after a
		/// successful dialog start.
		/// </summary>
		private EtcpLockGetList 		myGetLockList;

		// other classes
		private IsaComCmgThread myCmgThread;
		/// <summary>
		/// Symbol table loader shared with other threads; in this class ReloadSymbolTableOfResource
		/// is always called while holding the loader's AcquireLock object.
		/// </summary>
		private Isa5Loader mySymbolLoader;

		/// <summary>
		/// From the ManagementVariable parameter: chooses whether a changed resource CRC is logged
		/// as information instead of as an error.
		/// </summary>
		private bool managementVariableActivate;
		/// <summary>
		/// Byte order of the target, passed to the helpers that read the RDCC and module CRC out of
		/// binary files before an online modification.
		/// </summary>
		private bool targetIsBigEndian;
		/// <summary>
		/// Capability bits read at dialog start. Bit 0x00000004 selects the warning256 flag passed
		/// with every write request, and the value is also copied to the configuration thread.
		/// </summary>
		private uint resCapabilities;
		/// <summary>
		/// RDCC reported by the target. It decides whether buffer sizes are queried at dialog start
		/// and whether an online modification may be applied.
		/// </summary>
		private uint resRdcc;
		/// <summary>
		/// Reference resource CRC. It starts from the rdcc constructor argument and is replaced by
		/// the target's value each time HalfMinuteUpdate sees a difference, so one change is acted
		/// on once.
		/// </summary>
		private uint resCrc;
		/// <summary>
		/// From the HideMessageBox parameter: when true, a resource CRC change does not pop up a
		/// dialog.
		/// </summary>
		private bool hideMessageBox;
		private byte resVerMajor;
		private byte resVerMinor;
		/// <summary>
		/// Counts calls to HalfMinuteUpdate; every even, non-zero value rolls the per-minute
		/// statistics. Being a byte it wraps from 255 to 0, and the zero check makes that call skip
		/// one roll.
		/// </summary>
		private byte halfMinuteCounter;
		/// <summary>
		/// Duration statistics, constructed with 100 in the constructor, fed with the elapsed
		/// milliseconds of each exchange and read back by the statistics requests.
		/// </summary>
		private DurationStats messageDurationTime;
		/// <summary>
		/// Running counters of read and write packets and of variables; Run recomputes
		/// totalVariableCount as the sum of the read and write variable counts after each read.
		/// </summary>
		private uint readRequestCount;
		private uint writeRequestCount;
		private uint totalRequestCount;
		private uint readVariableCount;
		private uint writeVariableCount;
		private uint totalVariableCount;

		/// <summary>
		/// Win32 INI reader used by DownloadModification to pull keys from the RESULT section of
		/// the modification link report.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("kernel32")]
		private static extern int GetPrivateProfileString(string section, string key,
			   string def, System.Text.StringBuilder retVal, int size,
			   string filePath);
		/// <summary>
		/// Text built by ExecuteSetToGetBreakpointList as repeated 'POU=n,LINE=m,' entries, or 'No
		/// Breakpoint', and returned unchanged by ExecuteGetBreakpointList until the next refresh.
		/// </summary>
		private string breakpointList = "";

		/// <summary>
		/// Queue of variables to read, filled by other threads. Both this queue and ReadAnswerCache
		/// are locked through their AcquireLock objects while they are scanned or changed here.
		/// </summary>
		private ReadRequestList opcReadRequestVarList;
		/// <summary>
		/// Cache of the latest value, quality, pending flag and lock flag per variable address.
		/// This thread writes read answers, write results, lock flags and out-of-service marks into
		/// it.
		/// </summary>
		private ReadRequestCache ReadAnswerCache;


		/// <summary>
		/// Dispatches the request at the head of opcRequestVarList to its handler. Every type
		/// except IsaWrite is completed here with the handler's result and removed from the head
		/// afterwards; write requests are completed and removed inside ExecuteWriteRequest, which
		/// may consume several queued writes in one packet. An unknown type is logged and still
		/// completed, so it cannot block the queue.
		/// </summary>
		private void ExecuteIsaRequest(IsaRequest theRequest)
		{
			DateTime tsBegin = DateTime.UtcNow;

			// Handlers that return nothing leave this at S_OK; they report success or failure only
			// through the quality of the value they set on the request.
			EnumResultCode opcResult = Softing.OPCToolbox.EnumResultCode.S_OK;
			switch(theRequest.IsaTransactionType)
			{
				case EtcpRequestCode.IsaWrite:
					ExecuteWriteRequest();
					break;
				case EtcpRequestCode.IsaChangeLock:
					opcResult = this.ExecuteChangeLockRequest(theRequest);
					break;
				case EtcpRequestCode.IsaGetResourceRunningState:
					this.ExecuteGetResourceRunningState(theRequest);
					break;
				case EtcpRequestCode.IsaIsResourceCrcMismatch:
					this.ExecuteIsResourceCrcMismatch(theRequest);
					break;
				case EtcpRequestCode.IsaGetResourceCapabilities:
					this.ExecuteGetResourceCapabilities(theRequest);
					break;
				case EtcpRequestCode.IsaGetResourceInfo:
					this.ExecuteGetResourceInfo(theRequest);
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
				case EtcpRequestCode.IsaGetPouInfo:
					this.ExecuteGetPouInfo(theRequest);
					break;
				case EtcpRequestCode.IsaHotRestartFreeze:
					opcResult = this.ExecuteHotRestartFreeze(theRequest);
					break;
				case EtcpRequestCode.IsaHotRestartRestore:
					opcResult = this.ExecuteHotRestartRestore(theRequest);
					break;
				case EtcpRequestCode.IsaDownloadProject:
					opcResult = this.ExecuteDownloadProject(theRequest, false) ;
					break;
				case EtcpRequestCode.IsaDownloadProjectAndSave:
					opcResult = this.ExecuteDownloadProject	(theRequest, true);
					break;
				case EtcpRequestCode.IsaDownloadModification:
					opcResult = this.ExecuteDownloadModification(theRequest);
					break;
				case EtcpRequestCode.IsaDownloadSymbolTable:
					opcResult = this.ExecuteDownloadSymbolTable(theRequest);
					break;
				case EtcpRequestCode.IsaUploadFiles:
					opcResult = this.ExecuteUploadFiles(theRequest);
					break;
				case EtcpRequestCode.IsaSetToGetResourceBreakList:
					opcResult = this.ExecuteSetToGetBreakpointList(theRequest);
					break;
				case EtcpRequestCode.IsaLoadSymbols:
					opcResult = this.ExecuteLoadSymbols(theRequest);
					break;
				case EtcpRequestCode.IsaGetResourceBreakList:
					this.ExecuteGetBreakpointList(theRequest);
					break;
				case EtcpRequestCode.IsaSetCycleTime:
					this.ExecuteSetCycleTime(theRequest);
					break;
				case EtcpRequestCode.IsaGetResourceCallStack:
					this.ExecuteGetCallStack(theRequest);
					break;
				case EtcpRequestCode.IsaSetBreakpoint:
					opcResult = this.ExecuteSetBreakpoint(theRequest);
					break;
				case EtcpRequestCode.IsaRemoveBreakpoint:
				case EtcpRequestCode.IsaRemoveAllBreakpoint:
					opcResult = this.ExecuteRemoveBreakpoint(theRequest);
					break;
				case EtcpRequestCode.IsaStepCommand:
					opcResult = this.ExecuteStepCommand(theRequest);
					break;
				case EtcpRequestCode.IsaRestoreResource:
					opcResult = this.ExecuteRestoreResource(theRequest);
					break;
				case EtcpRequestCode.IsaStartResource:
					opcResult = this.ExecuteStartResource(theRequest);
					break;
				case EtcpRequestCode.IsaStopResource:
					opcResult = this.ExecuteStopResource(theRequest);
					break;
				case EtcpRequestCode.IsaCommAverageTime:
				case EtcpRequestCode.IsaCommMaxTime:
				case EtcpRequestCode.IsaCommMinTime:
				case EtcpRequestCode.IsaCommNumber:
				case EtcpRequestCode.IsaScheduledOthersRequestsPending:
					this.ExecuteStatisticRequest(theRequest);
					break;
				default:
					OpcForm.OPCLog.Error( "IsaComResThread: This Request is unknown:" + theRequest.AddressSpaceElement.ItemId + "  Type=" + theRequest.TransactionType);
					break;
			}
			//check if it has taken too much time
			if(theRequest.AddressSpaceElement.CommElement==true)
			{
				DateTime tsEnd = DateTime.UtcNow;
				TimeSpan tsDiff = tsEnd - tsBegin;
				messageDurationTime.Add((uint)tsDiff.Milliseconds,1);
			}
			// The head is removed only after Complete, so a pending-count statistic answered in
			// this pass still includes itself.
			if(theRequest.IsaTransactionType != EtcpRequestCode.IsaWrite)
			{
				theRequest.Result = opcResult;
				theRequest.Complete();
				this.opcRequestVarList.RemoveAt(0);
			}
		}

		/// <summary>
		/// Builds and sends one read packet from the head of opcReadRequestVarList. Returns true
		/// only when the packet was closed by the size or count limit, and then
		/// stillReadRequestToDo tells whether items remain queued; variableCountInPacket receives
		/// the number of distinct addresses sent. If the target or resource is not running, the
		/// queue is drained instead and false is returned.
		/// </summary>
		private bool ExecuteReadRequest(ref int variableCountInPacket, ref bool stillReadRequestToDo)
		{
			DateTime methodBegin = DateTime.UtcNow;
			// Packet contents keyed by VA; the finally block also uses this table to refresh the
			// cache, whatever the outcome of the send.
			Hashtable readListByIsa = new Hashtable();
			uint firstVariableVA = 0;
			stillReadRequestToDo = false;
			variableCountInPacket = 0;

			lock(this.opcReadRequestVarList.AcquireLock())
			{
				// Unlike IsReadyToExecute, reads require the resource to be exactly Started.
				// Otherwise queued reads are dropped and their cache entries set to
				// BAD_OUT_OF_SERVICE with the pending flag cleared, so clients stop waiting;
				// draining stops at the special VA 0xFB005B7A, which stays queued for Run's lock
				// refresh.
				if((this.TargetRunning==false)||(this.resourceState!=IsaResourceState.IsaResStateStarted))
				{
					while(this.opcReadRequestVarList.Count>0)
					{
						ReadWriteRequest theVariable = this.opcReadRequestVarList[0];
						if(theVariable.VA == 0xFB005B7A) //see ResManager.cs
						{
							//this is to call LoadSymbols
							return false;
						}
						//update Value of Cache
						if(this.ReadAnswerCache.IsInCacheVA(theVariable.VA))
						{
							ReadWriteRequest valueCache = this.ReadAnswerCache[theVariable.VA];
							valueCache.Quality = EnumQuality.BAD_OUT_OF_SERVICE;
							valueCache.IsRequestPending = false;
							this.ReadAnswerCache[theVariable.VA] = valueCache;
						}
						this.opcReadRequestVarList.RemoveAt(0);
					}				
					return false;
				}
			}
			
			// Size bookkeeping: the packet starts at 8 header bytes plus 2 for the packet size
			// plus 1, 11 in all, and each accepted variable adds 9 bytes plus its size. Strings
			// count as 255 and anything under 4 bytes as 4. Example with clientToServerMaxSize
			// 500, limit 487: the 37th DINT is checked at 11 + 36*13 + 4 = 483 and fits, the 38th
			// at 496 does not.
			bool warningPacketGreaterThanMax = false;
			ushort countInPacket = 0;
			uint VariableBlockSize = 8;
			// 2 bytes to be added for packet size
			VariableBlockSize+=2;
			VariableBlockSize ++;

			// The outer loop makes at most two passes. The first drains what is queued; if it
			// empties the queue without hitting a limit or the special VA, the thread sleeps and a
			// second pass adds whatever arrived meanwhile before the packet is sent.
			bool scanningInProgress = true;
			int ptrCount = 0;
			bool lockListFlag = false;
			bool writeListFlag = false;

			while( (scanningInProgress==true) && (this.opcReadRequestVarList.Count >= 1) )
			{
				lock(this.opcReadRequestVarList.AcquireLock())
				{
					while( (this.opcReadRequestVarList.Count >= 1) )
					{
						ReadWriteRequest theVariable = this.opcReadRequestVarList[0];
						// The special VA ends the packet and is left at the head, so Run turns it
						// into a lock-list refresh on its next pass.
						if(theVariable.VA == 0xFB005B7A) //see ResManager.cs
						{
							lockListFlag = true;
							break;
						}
						uint variableSize = theVariable.Size;
						if(theVariable.Type == IsaVariableIXLSimpleType.IsaString)
						{
							variableSize = 255;
						}
						if(variableSize < 4)
						{
							variableSize = 4;
						}
						uint countAttempt = VariableBlockSize + variableSize;
						// A packet is also closed at 0xFFFE entries, keeping the ushort counter in
						// range. The variable that did not fit is not removed, so it starts the
						// next packet.
						if( (countAttempt > (this.clientToServerMaxSize-13)) || (countInPacket >= 0xFFFE) )
						{
							//put back the request in the list
							writeListFlag = true;
							break;
						}
						else
						{
							//update the read count to send to target
							countInPacket++;
						}
						ReadWriteRequest readVariableInfo = new ReadWriteRequest(theVariable.Type);
						readVariableInfo.VA = theVariable.VA;
						readVariableInfo.Size = variableSize;
						// Duplicate addresses are sent once because the table is keyed by VA, so
						// countInPacket can be larger than the number of addresses actually read.
						if(!readListByIsa.Contains(readVariableInfo.VA))
						{
							OpcForm.OPCLog.Debug("IsaComResThread: Reading VA :" + readVariableInfo.VA);
							readListByIsa.Add(readVariableInfo.VA, readVariableInfo);
						}
						
						// update ADDRESS field for communication message
						if(countInPacket == 1)
						{
							// Address of the first variable, kept only for the error log below.
							firstVariableVA = theVariable.VA;
						}
						// keep track of the maximum size of IXL responses
						VariableBlockSize += 9;
						VariableBlockSize += variableSize;
						this.opcReadRequestVarList.RemoveAt(0);
					}
				}
				// A closed packet sets the return value to true, which tells Run that more reads
				// may be sent at once instead of waiting for the next loop iteration.
				if(writeListFlag == true)
				{
					if(this.opcReadRequestVarList.Count >= 1)
					{
						stillReadRequestToDo = true;
					}
					warningPacketGreaterThanMax = true;
					scanningInProgress = false;
				}
				else if(lockListFlag == true)
				{
					scanningInProgress = false;
				}
				else if(ptrCount >= 1)
				{
					if(this.opcReadRequestVarList.Count >= 1)
					{
						stillReadRequestToDo = true;
					}
					scanningInProgress = false;
				}
				else
				{
					// Gives producers 30 ms to queue more reads before the second and final pass.
					Thread.Sleep(30);
				}
				ptrCount++;
			}
			try
			{
				// update time field
				DateTime tsBegin = DateTime.UtcNow;
				variableCountInPacket = readListByIsa.Count;
				// variableCountInPacket is set before sending, so Run gets the distinct count even
				// if the send fails. A false return is logged with the known or raw return code
				// and marks the resource not running, which makes Run leave its serving loop.
				if(myReadRequest.SendRequest(myNetStream, netRd, readListByIsa)==false)
				{
					if(Enum.IsDefined(typeof(IsaReturnedCheck), myReadRequest.RetCheck))
						OpcForm.OPCLog.Error("IsaComResThread thread : READ ERROR (no exception) with the target: " + 
							"IP:" + hostName + " Res:" + resourceNumber +
							" VA:" + firstVariableVA +
							", RC: " + myReadRequest.RetCheck);
					else
						OpcForm.OPCLog.Error("IsaComResThread thread : READ ERROR (no exception) with the target: " + 
							"IP:" + hostName + " Res:" + resourceNumber +
							" VA:" + firstVariableVA +
							", UNKNOWN RC = " + (byte)myReadRequest.RetCheck);
					resourceState = IsaResourceState.IsaResStateNotRunning;
				}
				this.readRequestCount++;
				this.readVariableCount += countInPacket;
				DateTime tsEnd = DateTime.UtcNow;
				TimeSpan tsDiff = tsEnd - tsBegin;
				messageDurationTime.Add((uint) tsDiff.Milliseconds,1);
				return warningPacketGreaterThanMax;
			}
			catch(Exception exc)
			{
				int n = exc.GetHashCode();
				// The exception continues to Run's handlers, which end the connection; the finally
				// block below still runs before that.
				throw;
			}
			finally
			{
				// Whether or not the send succeeded, each requested address that is in the cache
				// receives the value and quality now held by its read entry, a fresh timestamp and
				// a cleared pending flag. Addresses not in the cache are left alone.
				ICollection restrictorCollection = readListByIsa.Values;
				foreach(ReadWriteRequest value in restrictorCollection) 
				{
					if(this.ReadAnswerCache.IsInCacheVA(value.VA)==true)
					{
						OpcForm.OPCLog.Debug("IsaComResThread: Updating cache at VA :" + value.VA);
						ReadWriteRequest valueCache = this.ReadAnswerCache[value.VA];
						valueCache.Value = value.Value;
						valueCache.Quality = value.Quality;
						valueCache.Timestamp = DateTime.UtcNow;
						valueCache.IsRequestPending = false;
						this.ReadAnswerCache[value.VA] = valueCache;
					}
				}

				// update time field
				DateTime tsEnd = DateTime.UtcNow;
				TimeSpan tsDiff = tsEnd - methodBegin;
			}
		}


		/// <summary>
		/// Gate used by most commands. When the target is down or the resource is known not to be
		/// running, it answers the request through GiveAnAnswerToOpcServer with the cached value
		/// marked BAD_OUT_OF_SERVICE and returns false, leaving each caller to choose its result
		/// code.
		/// </summary>
		private bool IsReadyToExecute(IsaRequest theRequest)
		{
			bool readyToExecute = true;
			if((this.TargetRunning==false)||(this.resourceState==IsaResourceState.IsaResStateNotRunning))
			{
				//stop dialog has been done by communication thread
				ReadWriteRequest valueCache = this.GetValueFromCache(theRequest);
				valueCache.Quality = EnumQuality.BAD_OUT_OF_SERVICE;
				this.GiveAnAnswerToOpcServer(theRequest, valueCache);
				readyToExecute = false;
			}
			return readyToExecute;
		}

		/// <summary>
		/// Sends the write at the head of opcRequestVarList together with the consecutive writes
		/// queued after it, as one packet. The batch stops at the first queued non-write request,
		/// near the ushort limit, or when the estimate from GetVariableBlockSize would pass
		/// clientToServerMaxSize-13. All batched requests are then completed and removed, and after
		/// a successful send the cache is updated with the written values.
		/// </summary>
		private void ExecuteWriteRequest()
		{
			bool valueOutOfRange = false;
			IsaRequest nextRequest = this.opcRequestVarList[0];
	
			// check if the target is still running
			if(this.IsReadyToExecute(nextRequest)==false)
			{
				nextRequest.Result = EnumResultCode.E_FAIL;
				nextRequest.Complete();
				this.opcRequestVarList.RemoveAt(0);
				return ;
			}

			ReadWriteRequest writeVariable = null;
			Hashtable writeRequestList = new Hashtable();
		
			// Bit-field elements use their container's original type, because the whole register
			// is written rather than one bit.
			if(nextRequest.AddressSpaceElement.isBitField)
			{
				writeVariable = new ReadWriteRequest(nextRequest.AddressSpaceElement.ElementOriginalType);
			}
			else
			{
				writeVariable = new ReadWriteRequest(nextRequest.AddressSpaceElement.IsaVarIXLSimpleType);
			}
			writeVariable.VA = nextRequest.AddressSpaceElement.IsaVarVa;
			// The first entry always goes into the empty table. Out-of-range flags from all
			// batched requests are OR-ed, so one unusable value stops the whole packet from being
			// sent.
			valueOutOfRange = EnterValueToWriteInRequest(nextRequest, writeVariable, writeRequestList);
			if(writeRequestList.Contains(writeVariable.VA)==false)
			{
				writeRequestList.Add(writeVariable.VA, writeVariable);
			}
			ushort countInPacket = 1;

			// Same framing estimate as reads: 8 + 2 + 1 = 11 bytes plus each variable's block.
			// Example: a BOOL write and an INT write give 11 + 10 + 11 = 32 bytes.
			uint packetToSendSize = 8;
			// 2 bytes to be added for packet size
			packetToSendSize +=2;
			// 1 byte to be added for the IXLM EOT
			packetToSendSize ++;
			packetToSendSize += this.GetVariableBlockSize(nextRequest);

			// countInPacket counts queue entries, not table entries: two bit writes to the same
			// register take two entries but share one table slot.
			while( (this.opcRequestVarList.Count > countInPacket) && 
				(countInPacket <= UInt16.MaxValue-1) &&
				(packetToSendSize <= (clientToServerMaxSize-13)) )
			{
				nextRequest = this.opcRequestVarList[countInPacket];
				// The batch stops at the first non-write so commands keep their queue order.
				if((nextRequest.IsaTransactionType != EtcpRequestCode.IsaWrite) ||
					((packetToSendSize + this.GetVariableBlockSize(nextRequest)) > (clientToServerMaxSize-13)))
				{
					break;
				}
				else
				{
					countInPacket++;
				}
				if(nextRequest.AddressSpaceElement.isBitField)
				{
					writeVariable = new ReadWriteRequest(nextRequest.AddressSpaceElement.ElementOriginalType);
				}
				else
				{
					writeVariable = new ReadWriteRequest(nextRequest.AddressSpaceElement.IsaVarIXLSimpleType);
				}
				writeVariable.VA = nextRequest.AddressSpaceElement.IsaVarVa;
				writeVariable.Size = nextRequest.AddressSpaceElement.IsaVarSize;
				
				valueOutOfRange |= EnterValueToWriteInRequest(nextRequest, writeVariable, writeRequestList);
				if(writeRequestList.Contains(writeVariable.VA)==false)
				{
					writeRequestList.Add(writeVariable.VA, writeVariable);
				}
				else
				{
					// A later write to the same address replaces the earlier one, so the last
					// value wins; for bit fields the replacement already includes the earlier
					// bits, because EnterValueToWriteInRequest starts from the entry in this
					// table.
					writeRequestList[writeVariable.VA] = writeVariable;
				}
				packetToSendSize += this.GetVariableBlockSize(nextRequest);
			}
			bool theRequestIsInError = false;
			if(valueOutOfRange==false)
			{
				// send LIAL write static variable message 

				bool warning256 = false;
				// Capability bit 0x00000004 is forwarded as the warning256 flag of the write
				// request.
				if( (resCapabilities & 0x00000004) != 0)
					warning256 = true;

				// send LIAL request
				OpcForm.OPCLog.Debug("IsaComResThread: WRITE count : " + writeRequestList.Count);
				if (myWriteRequest.SendRequest(myNetStream, netRd, writeRequestList, warning256) == false)
				{
					OpcForm.OPCLog.Error("IsaComResThread: " +
						"IP:" + hostName + " Res:" + resourceNumber +
						", ExecuteWriteRequest : WRITE ERROR with the target: " + 
						myWriteRequest.RetCheck);
					theRequestIsInError = true;
				}

			}

			// now send OPC answers
			lock(this.opcRequestVarList.AcquireLock())
			{
				// Answers are given in queue order under the queue lock. Each request gets its own
				// data back with the quality of its table entry; an out-of-range value in the
				// batch turns every answer into BAD_CONFIG_ERROR with E_WRONGVARTYPE, and a failed
				// send sets E_FAIL.
				try
				{
					//update OPC Cache and answer OPC Client
					nextRequest.Result = EnumResultCode.S_OK;
					for(int count=0 ; (count<countInPacket) ; count++)
					{
						nextRequest = this.opcRequestVarList[0];
						IsaVariableIXLSimpleType varType = nextRequest.AddressSpaceElement.IsaVarIXLSimpleType;
						uint varVA = nextRequest.AddressSpaceElement.IsaVarVa;
						// The lookup uses the element's VA, the key used when the table was
						// filled, so all bit fields of one register see the merged entry.
						ReadWriteRequest writeVariableQ = (ReadWriteRequest)writeRequestList[varVA];
						if(valueOutOfRange==true)
						{
							writeVariableQ.Quality = EnumQuality.BAD_CONFIG_ERROR;
							OpcForm.OPCLog.Error("IsaComResThread, " +
								"IP:" + hostName + " Res:" + resourceNumber +
								", WRITE BAD_CONFIG_ERROR");
							nextRequest.Result = EnumResultCode.E_WRONGVARTYPE;
						}
						// update OPC client
						nextRequest.Value = new ValueQT(nextRequest.Value.Data, writeVariableQ.Quality, DateTime.UtcNow);
						OpcForm.OPCLog.Debug("IsaComResThread: WRITE updated for item:" + nextRequest.AddressSpaceElement.ItemId
							+ " value=" + nextRequest.Value.Data + " quality="+writeVariableQ.Quality);
						if(theRequestIsInError == true)
						{
							nextRequest.Result = EnumResultCode.E_FAIL;
						}
						nextRequest.Complete();
						this.opcRequestVarList.RemoveAt(0);
					}
				}
				catch(Exception exc)
				{
					OpcForm.OPCLog.Error( "IsaComResThread: Exception while answering OPC", exc);
					OpcCrashDump.CreateMiniDump(this.ToString() + "1");
				}
			}
			// The cache is only touched after a successful send. Locked variables keep their
			// cached value; an address not yet in the cache is inserted with GOOD quality and a
			// size of at least 4 bytes.
			if((valueOutOfRange==false) && (theRequestIsInError==false))
			{
				// update the cache
				lock(this.ReadAnswerCache.AcquireLock())
				{
					try
					{
						ICollection requestElements = writeRequestList.Values;

						// modify hastable Value
						foreach(ReadWriteRequest theRequest in requestElements) 
						{
							if(this.ReadAnswerCache.IsInCacheVA(theRequest.VA)==true)
							{
								ReadWriteRequest cacheRequest = this.ReadAnswerCache[theRequest.VA];
								// don't update cache if the variable is Locked
								if(cacheRequest.IsLocked == false)
								{
									cacheRequest.Quality = EnumQuality.GOOD;
									cacheRequest.Value = theRequest.Value;
									this.ReadAnswerCache[theRequest.VA] = cacheRequest;
								}
							}
							else
							{
								//this is possible since the variable has been written before its first reading
								OpcForm.OPCLog.Debug("ExecuteWriteRequest: Adding in Read Cache: Write item at VA=" + theRequest.VA);
								theRequest.Quality = EnumQuality.GOOD;
								if(theRequest.Size < 4) theRequest.Size = 4;
								this.ReadAnswerCache.InsertVA(theRequest);
							}
						}
					}
					catch(Exception exc)
					{
						OpcForm.OPCLog.Error( "IsaComResThread: Exception while updating cache", exc);
					}
				}
			}
			// Counted once per batch, even when the write failed or was not sent.
			this.writeRequestCount++;
			this.writeVariableCount += countInPacket;
		}


		/// <summary>
		/// Reloads the resource's symbol table on request. If the cache is in use it first sets
		/// CacheIsInvalid and polls CacheInvalidityAck every minimumClientRefreshRate milliseconds
		/// for up to 5 seconds; without the acknowledgement the reload is skipped and the request
		/// answers 'Error' with BAD quality. After a reload the cache is emptied and both flags
		/// cleared, so reads start afresh against the new symbols.
		/// </summary>
		private EnumResultCode ExecuteLoadSymbols(IsaRequest theRequest)
		{
			EnumResultCode opcResult = EnumResultCode.S_OK;
			bool transactionSucceed = true;
			if(this.IsReadyToExecute(theRequest)==false)
			{
				return EnumResultCode.E_FAIL;
			}
			//we will invalidate Read Cache to force reading of variable with this new symbols
			if(this.ReadAnswerCache.CacheInUsage==true)
			{
				this.ReadAnswerCache.CacheIsInvalid = true;
				DateTime startTime = DateTime.UtcNow;
				TimeSpan waitingTime = DateTime.UtcNow - startTime;
				while((this.ReadAnswerCache.CacheInvalidityAck==false)
					&&(waitingTime.TotalSeconds<5))
				{
					//wait for the client refresh period
					Thread.Sleep(this.minimumClientRefreshRate);
					waitingTime = DateTime.UtcNow - startTime;
				}
				if(this.ReadAnswerCache.CacheInvalidityAck==true)
				{
					OpcForm.OPCLog.Info("IsaComResThread: Res:" + resourceNumber + ", Cache invalidation acknowledged");
				}
				else
				{
					transactionSucceed = false;
					OpcForm.OPCLog.Error("IsaComResThread: Res:" + resourceNumber + ", Cache invalidation not acknowledged error");
				}
			}
			if(transactionSucceed==true)
			{
				lock(this.mySymbolLoader.AcquireLock())
				{
					// Runs under the loader's lock because the loader is shared. The cache is
					// reset even when the reload reports failure, and that failure is then
					// answered as 'Error'.
					transactionSucceed = this.mySymbolLoader.ReloadSymbolTableOfResource(this.hostName, this.resourceNumber);
				}
				this.ReadAnswerCache.ResetCache();

				this.ReadAnswerCache.CacheIsInvalid = false;
				this.ReadAnswerCache.CacheInvalidityAck = false;
			}
			if(transactionSucceed==true)
			{
				string returnInString = "NoError";
				theRequest.Value = new ValueQT(returnInString, EnumQuality.GOOD, DateTime.UtcNow);
				OpcForm.OPCLog.Info( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
					", Symbols Reloaded successfully");
			}
			else
			{
				string returnInString = "Error";
				theRequest.Value = new ValueQT(returnInString, EnumQuality.BAD, DateTime.UtcNow);
				opcResult = EnumResultCode.E_FAIL;
				OpcForm.OPCLog.Error( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
					", Symbols Reload Error");
			}
			return opcResult;

		}


		/// <summary>
		/// Locks or unlocks one variable according to the bool in the request value.
		/// INTERNAL-memory variables use the enhanced messages that carry address and size; other
		/// variables use the I/O lock messages with the address only. The answer echoes the bool
		/// with GOOD or BAD quality, and a failure returns E_FAIL.
		/// </summary>
		private EnumResultCode ExecuteChangeLockRequest(IsaRequest theRequest)
		{
			EnumResultCode opcResult = EnumResultCode.S_OK;
			// check if the target is still running
			if(this.IsReadyToExecute(theRequest)==false)
			{
				return EnumResultCode.E_FAIL;
			}
			// The request value is cast to bool, so a value of any other type throws and reaches
			// Run's exception handlers.
			bool lockFlag = (bool)theRequest.Value.Data;
			if(lockFlag==true)
			{
				if(theRequest.AddressSpaceElement.IsaVarMemory==EnumIsaVarMemory.INTERNAL)
				{
					EtcpLock theLock = new EtcpLock();
					if(theLock.SendIoLockEnh(this.myNetStream, netRd,
                        theRequest.AddressSpaceElement.IsaVarVa,
                        theRequest.AddressSpaceElement.IsaVarSize,
						this.notificationID)==false)
					{
						theRequest.Value = new ValueQT(lockFlag, EnumQuality.BAD, DateTime.UtcNow);
						OpcForm.OPCLog.Error( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
							", LOCK ERROR: " + theLock.RetCheck);
						opcResult = EnumResultCode.E_FAIL;
					}
					else
					{
						theRequest.Value = new ValueQT(lockFlag, EnumQuality.GOOD, DateTime.UtcNow);
						OpcForm.OPCLog.Debug( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
							", Lock successfully, VA=" + theRequest.AddressSpaceElement.IsaVarVa);
					}
				}
				else
				{
					//Lock request
					EtcpIoLock theLock = new EtcpIoLock();
					if(theLock.SendIoLock(this.myNetStream, netRd,
                        theRequest.AddressSpaceElement.IsaVarVa,this.notificationID)==false)
					{
						theRequest.Value = new ValueQT(lockFlag, EnumQuality.BAD, DateTime.UtcNow);
						OpcForm.OPCLog.Error( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
							", LOCK ERROR: " + theLock.RetCheck);
						opcResult = EnumResultCode.E_FAIL;
					}
					else
					{
						theRequest.Value = new ValueQT(lockFlag, EnumQuality.GOOD, DateTime.UtcNow);
						OpcForm.OPCLog.Debug( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
							", Lock successfully, VA=" + theRequest.AddressSpaceElement.IsaVarVa);
					}
				}
			}
			else
			{
				if(theRequest.AddressSpaceElement.IsaVarMemory==EnumIsaVarMemory.INTERNAL)
				{
					//Unlock request
					EtcpUnlock theUnlock = new EtcpUnlock();
					if(theUnlock.SendIoUnlockEnh(this.myNetStream, netRd,
                        theRequest.AddressSpaceElement.IsaVarVa,
                        theRequest.AddressSpaceElement.IsaVarSize,
						this.notificationID)==false)
					{
						theRequest.Value = new ValueQT(lockFlag, EnumQuality.BAD, DateTime.UtcNow);
						OpcForm.OPCLog.Error( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
							", UNLOCK ERROR:" + theUnlock.RetCheck);
						opcResult = EnumResultCode.E_FAIL;
					}
					else
					{
						theRequest.Value = new ValueQT(lockFlag, EnumQuality.GOOD, DateTime.UtcNow);
						OpcForm.OPCLog.Debug( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
							", Unlock successfully, VA=" + theRequest.AddressSpaceElement.IsaVarVa);
					}
				}
				// regular or forced variable
				else
				{
					//Unlock request
					EtcpIoUnlock theUnlock = new EtcpIoUnlock();
					if(theUnlock.SendIoUnlock(this.myNetStream, netRd,
                        theRequest.AddressSpaceElement.IsaVarVa,this.notificationID)==false)
					{
						theRequest.Value = new ValueQT(lockFlag, EnumQuality.BAD, DateTime.UtcNow);
						OpcForm.OPCLog.Error( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
							", UNLOCK ERROR: " + theUnlock.RetCheck);
						opcResult = EnumResultCode.E_FAIL;
					}
					else
					{
						theRequest.Value = new ValueQT(lockFlag, EnumQuality.GOOD, DateTime.UtcNow);
						OpcForm.OPCLog.Debug( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
							", Unlock successfully, VA=" + theRequest.AddressSpaceElement.IsaVarVa);
					}
				}
			}
			return opcResult;
		}

		/// <summary>
		/// Answers the communication statistics from messageDurationTime, plus the count of pending
		/// commands. Only IsaCommNumber also pushes its value through ValueChanged so subscribed
		/// clients see it at once.
		/// </summary>
		private void ExecuteStatisticRequest(IsaRequest theRequest)
		{
			if(theRequest.IsaTransactionType == EtcpRequestCode.IsaCommAverageTime)
			{
				uint retValue = this.messageDurationTime.GetAverage();
				theRequest.Value = new ValueQT(retValue, EnumQuality.GOOD, DateTime.UtcNow);
				OpcForm.OPCLog.Debug( "IsaComResThread: Average Time Request Answered, IP:" + hostName +
					", Res:" + resourceNumber);
			}
			else if(theRequest.IsaTransactionType == EtcpRequestCode.IsaCommMaxTime)
			{
				uint retValue = this.messageDurationTime.GetMaximum();
				theRequest.Value = new ValueQT(retValue, EnumQuality.GOOD, DateTime.UtcNow);
				OpcForm.OPCLog.Debug( "IsaComResThread: Max Time Request Answered, IP:" + hostName +
					", Res:" + resourceNumber);
			}
			else if(theRequest.IsaTransactionType == EtcpRequestCode.IsaCommNumber)
			{
				uint retValue = this.messageDurationTime.NbOfEntryInLastMinute;
				ValueQT theQuality = new ValueQT(retValue, EnumQuality.GOOD, DateTime.UtcNow);
				theRequest.Value = theQuality;
				// for this variable, it will lead OPC to be updated as soon as it is called
				theRequest.AddressSpaceElement.ValueChanged(theQuality);
				OpcForm.OPCLog.Debug( "IsaComResThread: COMM Number Request Answered, IP:" + hostName +
					", Res:" + resourceNumber);
			}
			else if(theRequest.IsaTransactionType == EtcpRequestCode.IsaCommMinTime)
			{
				uint retValue = this.messageDurationTime.GetMinimum();
				theRequest.Value = new ValueQT(retValue, EnumQuality.GOOD, DateTime.UtcNow);
				OpcForm.OPCLog.Debug( "IsaComResThread: Min Time Request Answered, IP:" + hostName +
					", Res:" + resourceNumber);
			}
			else if(theRequest.IsaTransactionType == EtcpRequestCode.IsaScheduledOthersRequestsPending)
			{
				// The count includes the request being answered, since ExecuteIsaRequest removes
				// it only after completion.
				theRequest.Value = new ValueQT(this.opcRequestVarList.Count, EnumQuality.GOOD, DateTime.UtcNow);
				OpcForm.OPCLog.Debug( "IsaComResThread: Min Time Request Answered, IP:" + hostName +
					", Res:" + resourceNumber);
			}
		}

		/// <summary>
		/// Answers NotRunning without any network traffic when the target is down or already known
		/// not to be running. Otherwise it queries the target and, on success, stores the reported
		/// state so later gates use it.
		/// </summary>
		private void ExecuteGetResourceRunningState(IsaRequest theRequest)
		{
			if( (this.TargetRunning==false)||(this.resourceState==IsaResourceState.IsaResStateNotRunning) )
			{
				//stop dialog has been sent by communication thread, so resource state is NORUN
				theRequest.Value = new ValueQT((byte)IsaResourceState.IsaResStateNotRunning, EnumQuality.GOOD, DateTime.UtcNow);
			}
			else
			{
				EtcpResourceGetState theAnswer = new EtcpResourceGetState();
				if(theAnswer.SendResourceGetState(this.myNetStream, netRd, this.notificationID)==false)
				{
					theRequest.Value = new ValueQT((byte)theAnswer.ResourceState, EnumQuality.BAD, DateTime.UtcNow);
					OpcForm.OPCLog.Error( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
						", Get resource RUNNING STATE ERROR: " + theAnswer.RetCheck);
				}
				else
				{
					theRequest.Value = new ValueQT((byte)theAnswer.ResourceState, EnumQuality.GOOD, DateTime.UtcNow);
					OpcForm.OPCLog.Debug( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
						", Get resource Running State successfully");
					//update resource state
					this.resourceState = theAnswer.ResourceState;
				}
			}
		}

		/// <summary>
		/// Answers the flag set by HalfMinuteUpdate; when the resource is not running it answers
		/// the NotRunning state byte instead of a bool.
		/// </summary>
		private void ExecuteIsResourceCrcMismatch(IsaRequest theRequest)
		{
			if( (this.TargetRunning==false)||(this.resourceState==IsaResourceState.IsaResStateNotRunning) )
			{
				//stop dialog has been sent by communication thread, so resource state is NORUN
				theRequest.Value = new ValueQT((byte)IsaResourceState.IsaResStateNotRunning, EnumQuality.GOOD, DateTime.UtcNow);
			}
			else
			{
				theRequest.Value = new ValueQT(this.resourceCrcMismatch, EnumQuality.GOOD, DateTime.UtcNow);
				OpcForm.OPCLog.Debug( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
					", Is resource CRC mismatch Request Answered");
			}
		}


		/// <summary>
		/// Answers the capability bits cached at dialog start without contacting the target, then
		/// marks the command status idle.
		/// </summary>
		private void ExecuteGetResourceCapabilities(IsaRequest theRequest)
		{
			// check if the target is still running
			if(this.IsReadyToExecute(theRequest)==true)
			{
				theRequest.Value = new ValueQT(this.resCapabilities, EnumQuality.GOOD, DateTime.UtcNow);
				OpcForm.OPCLog.Debug( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
					", Get Resource Capabilities successfully");
				opcRequestVarList.CommandStatus = ThreadCommandStatus.IDLE;
			}
		}

		/// <summary>
		/// Queries resource info and formats it as one line of text. Example: resource R numbered
		/// 2, code type 1, unmodified and in real-time mode gives 'Resource R=2, project CRC=...,
		/// code type=TIC unmodified, mode=Continuous'. A failed query answers 'Error' with BAD
		/// quality and returns early.
		/// </summary>
		private void ExecuteGetResourceInfo(IsaRequest theRequest)
		{
			// check if the target is still running
			if(this.IsReadyToExecute(theRequest)==true)
			{
				string theStringToReturn = "Error";
				EtcpResourceGetInfo theResourceInfo = new EtcpResourceGetInfo();
				//send a message, read answer and check return message
				if(theResourceInfo.SendResourceGetInfo(myNetStream, netRd, this.resourceNumber, this.notificationID)==false)
				{
					theRequest.Value = new ValueQT(theStringToReturn, EnumQuality.BAD, DateTime.UtcNow);
					OpcForm.OPCLog.Error( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
						", Get RESOURCE INFO ERROR: " + theResourceInfo.RetCheck);
					return ;
				}
				// CompileDate is taken as a count of seconds after TIME_T_REF.
				DateTime loadTime = TIME_T_REF.AddSeconds(theResourceInfo.CompileDate);

				//format the returned info as a string
				theStringToReturn = "Resource ";
				theStringToReturn += theResourceInfo.ResourceName;
				theStringToReturn += "=";
				theStringToReturn += theResourceInfo.ResourceNumber;
				theStringToReturn += ", project CRC=";
				theStringToReturn += theResourceInfo.ResourceCrc;
				theStringToReturn += ", project RDCC=";
				theStringToReturn += theResourceInfo.ResourceRdcc;
				theStringToReturn += ", module CRC=";
				theStringToReturn += theResourceInfo.ModuleCrc;
				theStringToReturn += ", module size=";
				theStringToReturn += theResourceInfo.ModuleSize;
				theStringToReturn += ", running date=";
				theStringToReturn += loadTime.ToString();
				theStringToReturn += ", running version=";
				theStringToReturn += theResourceInfo.CompileVersion;
				theStringToReturn += ", user version=";
				theStringToReturn += theResourceInfo.UserVersion;
				theStringToReturn += ", code type=";
				if(theResourceInfo.CodeType == 1)
				{
					theStringToReturn += "TIC";
				}
				else
				{
					theStringToReturn += "C";
				}
				if(theResourceInfo.IsModified)
				{
					theStringToReturn += " modified";
				}
				else
				{
					theStringToReturn += " unmodified";
				}
				theStringToReturn += ", mode=";
				switch(theResourceInfo.ResourceMode)
				{
					case IsaResourceMode.IsaResModeNoResource:
						theStringToReturn += "No resource";
						break;
					case IsaResourceMode.IsaResModeStored:
						theStringToReturn += "Stored";
						break;
					case IsaResourceMode.IsaResModeReady:
						theStringToReturn += "Ready";
						break;
					case IsaResourceMode.IsaResModeRealTime:
						theStringToReturn += "Continuous";
						break;
					case IsaResourceMode.IsaResModeSingleCycle:
						theStringToReturn += "Single Cycle";
						break;
					case IsaResourceMode.IsaResModeBreak:
						theStringToReturn += "SFC Breakpoint";
						break;
					case IsaResourceMode.IsaResModeSingleStep:
						theStringToReturn += "Single Step";
						break;
					case IsaResourceMode.IsaResModeFatalError:
						theStringToReturn += "Fatal Error";
						break;
					case IsaResourceMode.IsaResModeStepError:
						theStringToReturn += "Single Step and encountered an exception";
						break;
					case IsaResourceMode.IsaResModeStepDivZero:
						theStringToReturn += "Single Step and encountered a divide by zero";
						break;
					case IsaResourceMode.IsaResModeStepBound:
						theStringToReturn += "Single Step and encountered a bound check";
						break;
					default:
						theStringToReturn += "Unknown Mode";
						break;
				}
				theRequest.Value = new ValueQT(theStringToReturn, EnumQuality.GOOD, DateTime.UtcNow);
				OpcForm.OPCLog.Debug( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
					", Get Resource Info successfully");
			}
		}

		/// <summary>
		/// The three GetRunning handlers each send a full resource-info request and keep one field:
		/// the resource CRC, the compile date as TIME_T_REF plus CompileDate seconds, or the
		/// compile version.
		/// </summary>
		private void ExecuteGetRunningCrc(IsaRequest theRequest)
		{
			if(this.IsReadyToExecute(theRequest)==true)
			{
				//send a message, read answer and check return message
				EtcpResourceGetInfo theAnswer = new EtcpResourceGetInfo();
				if(theAnswer.SendResourceGetInfo(myNetStream, netRd, this.resourceNumber, this.notificationID)==false)
				{
					theRequest.Value = new ValueQT(0, EnumQuality.BAD, DateTime.UtcNow);
					OpcForm.OPCLog.Error( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
						", Get RESOURCE INFO ERROR: " + theAnswer.RetCheck);
					return ;
				}
				theRequest.Value = new ValueQT(theAnswer.ResourceCrc, EnumQuality.GOOD, DateTime.UtcNow);
				OpcForm.OPCLog.Debug( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
					", Get Resource Info successfully");
			}
		}

		/// <summary>
		/// On failure the value is the current UTC time with BAD quality.
		/// </summary>
		private void ExecuteGetRunningDate(IsaRequest theRequest)
		{
			if(this.IsReadyToExecute(theRequest)==true)
			{
				//send a message, read answer and check return message
				EtcpResourceGetInfo theAnswer = new EtcpResourceGetInfo();
				if(theAnswer.SendResourceGetInfo(myNetStream, netRd, this.resourceNumber, this.notificationID)==false)
				{
					theRequest.Value = new ValueQT(DateTime.UtcNow, EnumQuality.BAD, DateTime.UtcNow);
					OpcForm.OPCLog.Error( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
						", Get RESOURCE INFO ERROR: " + theAnswer.RetCheck);
					return ;
				}
				DateTime loadTime = TIME_T_REF.AddSeconds(theAnswer.CompileDate);
				theRequest.Value = new ValueQT(loadTime, EnumQuality.GOOD, DateTime.UtcNow);
				OpcForm.OPCLog.Debug( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
					", Get Resource Info successfully");
			}
		}

		/// <summary>
		/// On failure the value is 0 with BAD quality.
		/// </summary>
		private void ExecuteGetRunningVersion(IsaRequest theRequest)
		{
			if(this.IsReadyToExecute(theRequest)==true)
			{
				//send a message, read answer and check return message
				EtcpResourceGetInfo theAnswer = new EtcpResourceGetInfo();
				if(theAnswer.SendResourceGetInfo(myNetStream, netRd, this.resourceNumber, this.notificationID)==false)
				{
					theRequest.Value = new ValueQT(0, EnumQuality.BAD, DateTime.UtcNow);
					OpcForm.OPCLog.Error( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
						", Get RESOURCE INFO ERROR: " + theAnswer.RetCheck);
					return ;
				}
				theRequest.Value = new ValueQT(theAnswer.CompileVersion, EnumQuality.GOOD, DateTime.UtcNow);
				OpcForm.OPCLog.Debug( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
					", Get Resource Info successfully");
			}
		}

		/// <summary>
		/// Queries one POU, numbered by the element's IsaResPouNb, and answers text such as 'POU3,
		/// module CRC=..., module size=...'. A protocol failure answers 'Message Error' and an
		/// exception 'Exception Occured', both with BAD quality and E_FAIL.
		/// </summary>
		private EnumResultCode ExecuteGetPouInfo(IsaRequest theRequest)
		{
			EnumResultCode opcResult = EnumResultCode.S_OK;
			if(this.IsReadyToExecute(theRequest)==true)
			{
				string theStringToReturn = "Unknown";
				try
				{
					//send a message, read answer and check return message
					uint pouNumber = theRequest.AddressSpaceElement.IsaResPouNb;
					EtcpResourceGetPouInfo theAnswer = new EtcpResourceGetPouInfo();
					if(theAnswer.SendResourceGetPouInfo(myNetStream, netRd, this.resourceNumber, pouNumber, this.notificationID)==false)
					{
						OpcForm.OPCLog.Error( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
							", Get POU INFO ERROR: " + theAnswer.RetCheck);
						theStringToReturn = "Message Error";
						theRequest.Value = new ValueQT(theStringToReturn, EnumQuality.BAD, DateTime.UtcNow);
						opcResult = EnumResultCode.E_FAIL;
					}
					else
					{
						DateTime theDateTime = TIME_T_REF.AddSeconds(theAnswer.CompileDate);
						string resourceName = theAnswer.ResourceName;
						// remove the path
						int index = resourceName.LastIndexOf("\\");
						if(index != -1)
						{
							// Substring from the last backslash keeps the backslash itself; a name
							// without one is only logged.
							resourceName = resourceName.Substring(index);
						}
						else
						{
							OpcForm.OPCLog.Debug( "IsaComResThread: IP:" + hostName + " R:" + resourceNumber +
								", Invalid Resource Name");
						}
	
						theStringToReturn = "POU";
						theStringToReturn += pouNumber;
						theStringToReturn += ", module CRC=";
						theStringToReturn += theAnswer.ModuleCrc;
						theStringToReturn += ", module size=";
						theStringToReturn += theAnswer.ModuleSize;
						theRequest.Value = new ValueQT(theStringToReturn, EnumQuality.GOOD, DateTime.UtcNow);
						OpcForm.OPCLog.Debug( "IsaComResThread: IP:" + hostName + " R:" + resourceNumber +
							", Get Pou Info successfully");
					}
				}
				catch(Exception exc)
				{
					theStringToReturn="Exception Occured";
					theRequest.Value = new ValueQT(theStringToReturn, EnumQuality.BAD, DateTime.UtcNow);
					opcResult = EnumResultCode.E_FAIL;
					OpcForm.OPCLog.Error( "IsaComResThread: IP:" + hostName + " R:" + resourceNumber +
						", Could not get POU info", exc);
					OpcCrashDump.CreateMiniDump(this.ToString() + "2");
				}
				opcRequestVarList.CommandStatus = ThreadCommandStatus.IDLE;				
			}
			return opcResult;	
		}

		/// <summary>
		/// Saves hot-restart data to the file named in the request value: a backup request, then a
		/// save request to that file. transactionSucceed turns true when a step fails, and later
		/// steps run only while it is still false, so a failed backup skips the save. Success
		/// answers 'empty' with GOOD quality.
		/// </summary>
		private EnumResultCode ExecuteHotRestartFreeze(IsaRequest theRequest)
		{
			EnumResultCode opcResult = EnumResultCode.S_OK;
			if(this.IsReadyToExecute(theRequest)==true)
			{
				try
				{
					// True here marks a failed step, as in the restore handler.
					bool transactionSucceed = false;

					//send a message, read answer and check return message
					string fileName = (string)theRequest.Value.Data;

					EtcpHotRestartBackup theBackupRequest = new EtcpHotRestartBackup();
					if(theBackupRequest.SendHotRestartBackup(myNetStream, netRd, notificationID)==false)
					{
						transactionSucceed = true;
						OpcForm.OPCLog.Error( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
							", SendHotRestartBackup ERROR: " + theBackupRequest.RetCheck);
						opcResult = EnumResultCode.E_FAIL;
					}
					if(transactionSucceed==false)
					{
						EtcpHotRestartSave theSaveRequest = new EtcpHotRestartSave();
						if(theSaveRequest.SendHotRestartSave(myNetStream, netRd, fileName, notificationID)==false)
						{
							transactionSucceed = true;
							OpcForm.OPCLog.Error( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
								", SendHotRestartSave ERROR: " + theSaveRequest.RetCheck);
							opcResult = EnumResultCode.E_FAIL;
						}
					}
					if(transactionSucceed==false)
					{
						string resultString="empty";
						theRequest.Value = new ValueQT(resultString, EnumQuality.GOOD, DateTime.UtcNow);
						OpcForm.OPCLog.Debug( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
							", Freeze HOT target data to " + fileName + " successfully");
					}
					else
					{
						theRequest.Value = new ValueQT(theRequest.Value.Data, EnumQuality.BAD, DateTime.UtcNow);
						OpcForm.OPCLog.Error( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
							", Could not Freeze HOT target data");
						opcResult = EnumResultCode.E_FAIL;
					}

				}
				catch(Exception exc)
				{
					string resultString="Exception Occured";
					theRequest.Value = new ValueQT(resultString, EnumQuality.BAD, DateTime.UtcNow);
					OpcForm.OPCLog.Error( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
						", Could not freeze HOT data", exc);
					opcResult = EnumResultCode.E_FAIL;
					OpcCrashDump.CreateMiniDump(this.ToString() + "3");
				}
				opcRequestVarList.CommandStatus = ThreadCommandStatus.IDLE;				
			}
			else
			{
				opcResult = EnumResultCode.E_FAIL;
			}
			return opcResult;
		}

		/// <summary>
		/// Restores hot-restart data from the named file: load, write mode 0 to freeze the
		/// resource, check, restore, then write the real-time mode back. As in the freeze handler,
		/// transactionSucceed turns true on the first failure and gates the following steps.
		/// </summary>
		private EnumResultCode ExecuteHotRestartRestore(IsaRequest theRequest)
		{
			EnumResultCode opcResult = EnumResultCode.S_OK;
			if(this.IsReadyToExecute(theRequest)==true)
			{
				try
				{
					bool transactionSucceed = false;
					//send a message, read answer and check return message
					string FileName = (string)theRequest.Value.Data;	
					
					EtcpHotRestartLoad theLoadRequest = new EtcpHotRestartLoad();
					if(theLoadRequest.SendHotRestartLoad(myNetStream, netRd, FileName, notificationID)==false)
					{
						transactionSucceed = true;
						OpcForm.OPCLog.Error( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
							", EtcpHotRestartLoad ERROR: " + theLoadRequest.RetCheck);
						opcResult = EnumResultCode.E_FAIL;
					}
					if(transactionSucceed==false)
					{
						// Check and restore only run while the resource is frozen.
						if(this.PutResourceToFrozenMode()==true)
						{
							EtcpHotRestartCheck theCheckRequest = new EtcpHotRestartCheck();
							if(theCheckRequest.SendHotRestartCheck(myNetStream, netRd, 0x02, notificationID)==false)
							{
								transactionSucceed = true;
								OpcForm.OPCLog.Error( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
									", EtcpHotRestartCheck ERROR: " + theCheckRequest.RetCheck);
								opcResult = EnumResultCode.E_FAIL;
							}
							if(transactionSucceed==false)
							{
								EtcpHotRestartRestore theRestoreRequest = new EtcpHotRestartRestore();
								if(theRestoreRequest.SendHotRestartRestore(myNetStream, netRd, true, notificationID)==false)
								{
									transactionSucceed = true;
									OpcForm.OPCLog.Error( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
										", EtcpHotRestartRestore ERROR: " + theRestoreRequest.RetCheck);
									opcResult = EnumResultCode.E_FAIL;
								}
							}
							// Once freezing succeeded, the write back to real-time mode is
							// attempted even if check or restore failed.
							if(this.PutResourceToRealTimeMode()==false)
							{
								transactionSucceed = true;
								OpcForm.OPCLog.Error( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
									", PutResourceToRealTimeMode ERROR");
								opcResult = EnumResultCode.E_FAIL;
							}
						}
						else
						{
							transactionSucceed = true;
							OpcForm.OPCLog.Error( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
								", PutResourceToFrozenMode ERROR");
							opcResult = EnumResultCode.E_FAIL;
						}
					}
					if(transactionSucceed==false)
					{
						string resultString="empty";
						theRequest.Value = new ValueQT(resultString, EnumQuality.GOOD, DateTime.UtcNow);
						OpcForm.OPCLog.Debug( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
							", Restored HOT target data from " + FileName + " successfully");
					}
					else
					{
						theRequest.Value = new ValueQT(theRequest.Value.Data, EnumQuality.BAD, DateTime.UtcNow);
						OpcForm.OPCLog.Error( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
							", Could not Restore HOT target data");
						opcResult = EnumResultCode.E_FAIL;
					}
				}
				catch(Exception exc)
				{
					string resultString="Exception Occured";
					theRequest.Value = new ValueQT(resultString, EnumQuality.BAD, DateTime.UtcNow);
					OpcForm.OPCLog.Error( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
						", Could not freeze HOT data", exc);
					opcResult = EnumResultCode.E_FAIL;
					OpcCrashDump.CreateMiniDump(this.ToString() + "4");
				}
				opcRequestVarList.CommandStatus = ThreadCommandStatus.IDLE;				
			}
			else
			{
				opcResult = EnumResultCode.E_FAIL;
			}
			return opcResult;
		}

		/// <summary>
		/// Full project download. CheckDownloadCapability first tests the module against the
		/// target's RDCC and capabilities. A refused check or a failed DownloadProject answers the
		/// request data with BAD quality and E_WRONGVARTYPE, while a resource that is not running
		/// gives E_FAIL.
		/// </summary>
		private EnumResultCode ExecuteDownloadProject(IsaRequest theRequest, bool saveAfterDownload)
		{
			EnumResultCode opcResult = EnumResultCode.E_FAIL;
			if(this.IsReadyToExecute(theRequest)==true)
			{
				//Since TIC6 and TIC7 modules have the same module name "userspace", the call of CheckDownloadCapability() checks if the opc server
				//tries to download a TIC7 module on a TIC6 target and results in failure. 
				//TIC version below 7 don't support this type of modules. In this case CheckDownloadCapability() will get failure.
				if(this.CheckDownloadCapability(theRequest, this.moduleName, this.resRdcc, this.resCapabilities)==true)
				{
					//send a message, read answer and check return message
					if(this.DownloadProject(theRequest, saveAfterDownload)==true)
					{
						string resultString="empty";
						theRequest.Value = new ValueQT(resultString, EnumQuality.GOOD, DateTime.UtcNow);
						OpcForm.OPCLog.Info( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
							", Download a project successfully");
						opcResult = EnumResultCode.S_OK;
					}
					else
					{
						theRequest.Value = new ValueQT(theRequest.Value.Data, EnumQuality.BAD, DateTime.UtcNow);
						OpcForm.OPCLog.Error( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
							", Could not make a DOWNLOAD project");
						opcResult = EnumResultCode.E_WRONGVARTYPE;
					}
				}
				else
				{
					theRequest.Value = new ValueQT(theRequest.Value.Data, EnumQuality.BAD, DateTime.UtcNow);
					opcResult = EnumResultCode.E_WRONGVARTYPE;
				}
				opcRequestVarList.CommandStatus = ThreadCommandStatus.IDLE;				
			}
			return opcResult;
		}

		/// <summary>
		/// Same flow as the project download, applying an online modification through
		/// DownloadModification instead.
		/// </summary>
		private EnumResultCode ExecuteDownloadModification(IsaRequest theRequest)
		{
			EnumResultCode opcResult = EnumResultCode.E_FAIL;
			if(this.IsReadyToExecute(theRequest)==true)
			{
				if(this.CheckDownloadCapability(theRequest, this.moduleName, this.resRdcc, this.resCapabilities)==true)
				{
					//send a message, read answer and check return message
					if(this.DownloadModification(theRequest)==true)
					{
						string resultString ="empty";
						theRequest.Value = new ValueQT(resultString, EnumQuality.GOOD, DateTime.UtcNow);
						OpcForm.OPCLog.Debug( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
							", Download a project modification successfully");
						opcResult = EnumResultCode.S_OK;
					}
					else
					{
						theRequest.Value = new ValueQT(theRequest.Value.Data, EnumQuality.BAD, DateTime.UtcNow);
						OpcForm.OPCLog.Error( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
							", Could not make a DOWNLOAD MODIFICATION");
						opcResult = EnumResultCode.E_WRONGVARTYPE;
					}
				}
				else
				{
					theRequest.Value = new ValueQT(theRequest.Value.Data, EnumQuality.BAD, DateTime.UtcNow);
					opcResult = EnumResultCode.E_WRONGVARTYPE;
				}
				opcRequestVarList.CommandStatus = ThreadCommandStatus.IDLE;				
			}
			return opcResult;
		}

		/// <summary>
		/// Downloads the symbol table file; unlike the two download handlers above, any failure
		/// maps to E_FAIL.
		/// </summary>
		private EnumResultCode ExecuteDownloadSymbolTable(IsaRequest theRequest)
		{
			EnumResultCode opcResult = EnumResultCode.S_OK;
			if(this.IsReadyToExecute(theRequest)==true)
			{
				//send a message, read answer and check return message
				if(this.DownloadSymbolTable(theRequest)==true)
				{
					string resultString="empty";
					theRequest.Value = new ValueQT(resultString, EnumQuality.GOOD, DateTime.UtcNow);
					OpcForm.OPCLog.Debug( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
						", Download Symbol Table successfully");
				}
				else
				{
					theRequest.Value = new ValueQT(theRequest.Value.Data, EnumQuality.BAD, DateTime.UtcNow);
					OpcForm.OPCLog.Error( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
						", Could not make a DOWNLOAD symbol table");
					opcResult = EnumResultCode.E_FAIL;
				}
				opcRequestVarList.CommandStatus = ThreadCommandStatus.IDLE;				
			}
			else
			{
				opcResult = EnumResultCode.E_FAIL;
			}
			return opcResult;
		}

		/// <summary>
		/// Refreshes breakpointList from the target. The request value must contain '='; the text
		/// after it, with NUL characters removed, is the scan period, so 'PERIOD=100' gives 100.
		/// Pages are fetched from index 0, each advancing the start index by the entries it
		/// returned. Without '=' the list and the S_OK result stay unchanged.
		/// </summary>
		private EnumResultCode ExecuteSetToGetBreakpointList(IsaRequest theRequest)
		{
			EnumResultCode opcResult = EnumResultCode.S_OK;
			if(this.IsReadyToExecute(theRequest)==true)
			{
				bool warningDebuggerMaxAttempt = false;
				try
				{
					string breakPointString = (string)theRequest.Value.Data;
					if(breakPointString.Contains("=")==true)
					{
						EtcpDebugGetBreakList theBreakList = new EtcpDebugGetBreakList();
						ushort bpCountNext = theBreakList.BreakpointMaxCountInList;
						ushort beginIndexNext = 0;
						//search breakPointString for scanPeriod
						string scanPeriodString = breakPointString.Substring(breakPointString.IndexOf("=")+1);
						if(scanPeriodString.Contains("\0"))
						{
							// trim the string
							scanPeriodString = scanPeriodString.Replace("\0", "");
						}
						ushort scanPeriod = Convert.ToUInt16(scanPeriodString);
						// The loop continues while BreakpointTotalCount minus the latest page's
						// count is non-zero; a failed page stops it with E_FAIL.
						while(bpCountNext > 0)
						{
							if(theBreakList.SendDebugGetBreakList(myNetStream, netRd, beginIndexNext, scanPeriod, notificationID)==false)
							{
								OpcForm.OPCLog.Error( "IsaComResThread: IP:" + hostName + " R:" + resourceNumber +
									", Get BREAKPOINT LIST ERROR: " + theBreakList.RetCheck);
								bpCountNext = 0;
								warningDebuggerMaxAttempt = true;
								opcResult = EnumResultCode.E_FAIL;
							}
							else
							{
								// The list is rebuilt on the first page only: 'No Breakpoint' when
								// that page is empty, otherwise cleared before entries are
								// appended.
								ushort bpCountInList = theBreakList.BreakpointCountInList;
								// reset the list with the first answer
								if(bpCountInList==0 && beginIndexNext==0)
								{
									//put a value to breakpointList
									breakpointList = "No Breakpoint";
								}
								else if(beginIndexNext==0)
								{
									breakpointList = "";
								}
								while(bpCountInList>0)
								{
									Str_breakpoint nextBreakpoint = theBreakList.NextBreakpoint;
									//concatenate all breakpoints
									breakpointList+="POU=";
									breakpointList+= nextBreakpoint.pouNumber.ToString();
									breakpointList+=",";
									breakpointList+="LINE=";
									breakpointList+= nextBreakpoint.stepID.ToString();
									breakpointList+=",";
									bpCountInList--;
								}
								beginIndexNext += theBreakList.BreakpointCountInList;
								bpCountNext = (ushort)(theBreakList.BreakpointTotalCount-theBreakList.BreakpointCountInList);
							}
						}

					}
					else
					{
						warningDebuggerMaxAttempt = true;
					}
				}
				catch(Exception exc)
				{
					OpcForm.OPCLog.Error( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
						", Get BREAKPOINT LIST ERROR", exc);
					warningDebuggerMaxAttempt = true;
					opcResult = EnumResultCode.E_FAIL;
					OpcCrashDump.CreateMiniDump(this.ToString() + "5");
				}
				finally
				{
					if(warningDebuggerMaxAttempt==true)
					{
						OpcForm.OPCLog.Debug( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
							", Get Resource Breakpoint List ERROR");
					}
					else
					{
						OpcForm.OPCLog.Debug( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
							", Get Resource Breakpoint List successfully");
					}
				}
				opcRequestVarList.CommandStatus = ThreadCommandStatus.IDLE;
			}
			return opcResult;
		}

		/// <summary>
		/// Returns the text cached by the last ExecuteSetToGetBreakpointList without contacting the
		/// target.
		/// </summary>
		private void ExecuteGetBreakpointList(IsaRequest theRequest)
		{
			if(this.IsReadyToExecute(theRequest)==true)
			{
				theRequest.Value = new ValueQT(breakpointList, EnumQuality.GOOD, DateTime.UtcNow);
				opcRequestVarList.CommandStatus = ThreadCommandStatus.IDLE;				
				OpcForm.OPCLog.Debug( "IsaComResThread: GetResourceBreakpointList Answered, IP:" + hostName +
					", Res:" + resourceNumber);
			}
		}

		/// <summary>
		/// Sets the scan period from a float. When capabilities are known and bit 0x00001000 is
		/// set, a value with a fractional part below 32.766 is taken as seconds: 0.5 becomes 500,
		/// written as a DINT at VA 372 with the flag at VA 364 set true. A whole value such as 20
		/// is written as a UDINT at VA 268, clearing that flag when the seconds bit is set. Without
		/// known capabilities nothing is sent.
		/// </summary>
		private void ExecuteSetCycleTime(IsaRequest theRequest)
		{
			bool scanSecond = false;
			bool scanRessourceFlag = false;
			bool resourceIsScanInSecond = false;
			uint scanRessourceEnableVa = 364;
			uint scanRessourceInUsVa = 268;
			// used only if the resource is scanned in seconds and the value has a fractional part
			uint scanRessourceInMsVa = 372;
			float theNewValue=0;
			Hashtable writeList = new Hashtable();
			
			if(this.IsReadyToExecute(theRequest)==true)
			{				
				//Get Resource capabilities
				if(myCmgThread.ResCapabilitiesGotten==true)
				{
					scanRessourceFlag = true;
					if ((myCmgThread.ResCapabilities & 0x00001000) != 0) // capability value is a value of type bit and this bit is set
					{
						resourceIsScanInSecond = true;
					}
				}

				theNewValue = (float)theRequest.Value.Data;

				//a value with a fractional part is considered to be expressed in seconds
				if(resourceIsScanInSecond==true)
				{
					// Comparing the value with its rounded form detects a fractional part: 0.5
					// rounds to 0 and differs, 20.0 rounds to itself.
					float tempValue = (float)System.Math.Round(theNewValue);
					bool testWasDone = (tempValue != theNewValue);
					theNewValue *= 1000.0f;
					if( (theNewValue < 32766)
						&& (testWasDone == true) )
					{
						scanSecond = true;
					}
					else
					{
						//value is not in seconds, take it back as it is
						theNewValue = (float)theRequest.Value.Data;
					}
				}
				// The three branches choose the target variables; the final send runs only when
				// capabilities were known.
				if(scanRessourceFlag==true && resourceIsScanInSecond==true && scanSecond==true)
				{
					ReadWriteRequest scanRessourceEnable;
					// enable the scan period in milliseconds
					scanRessourceEnable = new ReadWriteRequest(IsaVariableIXLSimpleType.IsaBool);
					scanRessourceEnable.VA = scanRessourceEnableVa;
					scanRessourceEnable.ValueBool = true;
					writeList.Add(scanRessourceEnable.VA, scanRessourceEnable);
					
					ReadWriteRequest scanRessourceIn;
					// set the scan period in milliseconds
					scanRessourceIn = new ReadWriteRequest(IsaVariableIXLSimpleType.IsaDint);
					scanRessourceIn.VA = scanRessourceInMsVa;
					scanRessourceIn.ValueInt32 = (int)theNewValue;
					writeList.Add(scanRessourceIn.VA, scanRessourceIn);
				}
				else if (scanRessourceFlag==true && resourceIsScanInSecond==true && scanSecond==false)
				{
					ReadWriteRequest scanRessourceEnable;
					// disable the scan period in milliseconds
					scanRessourceEnable = new ReadWriteRequest(IsaVariableIXLSimpleType.IsaBool);
					scanRessourceEnable.VA = scanRessourceEnableVa;
					scanRessourceEnable.ValueBool = false;
					writeList.Add(scanRessourceEnable.VA, scanRessourceEnable);
					
					ReadWriteRequest scanRessourceIn;
					// set the scan period in microseconds
					scanRessourceIn = new ReadWriteRequest(IsaVariableIXLSimpleType.IsaUdint);
					scanRessourceIn.VA = scanRessourceInUsVa;
					scanRessourceIn.ValueUInt32 = (uint)theNewValue;
					writeList.Add(scanRessourceIn.VA, scanRessourceIn);
				}
				else if (scanRessourceFlag==true)
				{
					ReadWriteRequest scanRessourceIn;
					// set the scan period in microseconds
					scanRessourceIn = new ReadWriteRequest(IsaVariableIXLSimpleType.IsaUdint);
					scanRessourceIn.VA = scanRessourceInUsVa;
					scanRessourceIn.ValueUInt32 = (uint)theNewValue;
					writeList.Add(scanRessourceIn.VA, scanRessourceIn);
				}
				
				if(scanRessourceFlag==true)
				{
					bool warning256 = false;
					if( (resCapabilities & 0x00000004) != 0)
						warning256 = true;

					if (myWriteRequest.SendRequest(myNetStream, netRd, writeList, warning256) == false)
					{	
						OpcForm.OPCLog.Error( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
							", ExecuteSetCycleTime : WRITE ERROR with the target: " + 
							myWriteRequest.RetCheck);
						// The answer echoes the value truncated to int, in milliseconds when the
						// seconds path was taken.
						theRequest.Value = new ValueQT((int)theNewValue, EnumQuality.BAD , DateTime.UtcNow);
						return ;
					}
					theRequest.Value = new ValueQT((int)theNewValue, EnumQuality.GOOD , DateTime.UtcNow);
				}
			}
		}

		/// <summary>
		/// Reads the call stack in pages and joins the entries as 'POU=n, VA=..., SFC VA=..., code
		/// type=TIC or C, ' text. Paging advances like the breakpoint list, and any failed page
		/// answers 'Error' with BAD quality. This handler leaves the command status unchanged.
		/// </summary>
		private void ExecuteGetCallStack(IsaRequest theRequest)
		{
			if(this.IsReadyToExecute(theRequest)==true)
			{
				bool warningDebuggerMaxAttempt = false;
				EtcpDebugGetCallStack theCallStack = new EtcpDebugGetCallStack();
				ushort beginIndexNext = 0;
				ushort bpCountNext = theCallStack.CallStackEntryMaxCountInLIst;
				string callStackString="";
				ushort stackEntryCountInList = theCallStack.CallStackEntryCountInList;
				while(bpCountNext > 0)
				{
					if(theCallStack.SendDebugGetCallStack(myNetStream, netRd, beginIndexNext, notificationID)==false)
					{
						OpcForm.OPCLog.Error( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
							", Get CALL STACK ERROR: " + theCallStack.RetCheck);
						bpCountNext = 0;
						warningDebuggerMaxAttempt = true;
					}
					else
					{
						stackEntryCountInList = theCallStack.CallStackEntryCountInList;
						while(stackEntryCountInList>0)
						{
							//concatenate all call stack entries
							Str_call_stack nextStackEntry = theCallStack.NextCallStackEntry;
							callStackString+="POU=";
							callStackString+= nextStackEntry.pouNumber.ToString();
							callStackString+=", ";
							callStackString+="VA=";
							callStackString+= nextStackEntry.instanceVA.ToString();
							callStackString+=", ";
							callStackString+="SFC VA=";
							callStackString+= nextStackEntry.sfcVA.ToString();
							callStackString+=", ";
							callStackString+="code type=";
							if(nextStackEntry.codeType == 1)
							{
								callStackString+="TIC";
							}
							else
							{
								callStackString+="C";
							}
							callStackString+=", ";
							stackEntryCountInList--;
						}
						beginIndexNext += theCallStack.CallStackEntryCountInList;
						bpCountNext = (ushort)(theCallStack.CallStackEntryTotalCount-theCallStack.CallStackEntryCountInList);
					}
				}
				if(warningDebuggerMaxAttempt==true)
				{
					string resultString="Error";
					theRequest.Value = new ValueQT(resultString, EnumQuality.BAD, DateTime.UtcNow);
				}
				else
				{
					theRequest.Value = new ValueQT(callStackString, EnumQuality.GOOD, DateTime.UtcNow);
					OpcForm.OPCLog.Debug( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
						", Get Resource Call Stack successfully");
				}
			}
		}

		/// <summary>
		/// Sets one breakpoint from text such as 'POU=3,LINE=17': the POU number is the text
		/// between the first '=' and the first ',', here '3', and the step ID is everything after
		/// the second '=', here '17'. Text lacking '=' or ',' answers 'Error' with BAD quality but
		/// keeps S_OK; a conversion error is caught and gives E_FAIL.
		/// </summary>
		private EnumResultCode ExecuteSetBreakpoint(IsaRequest theRequest)
		{
			EnumResultCode opcResult = EnumResultCode.S_OK;
			if(this.IsReadyToExecute(theRequest)==true)
			{
				bool warningDebuggerMaxAttempt = false;
				Str_breakpoint theBreakpoint;
				theBreakpoint.pouNumber = 0;
				theBreakpoint.stepID = 0;
				try
				{
					string breakPointString = (string)theRequest.Value.Data;
					if( (breakPointString.Contains("=")==true)
						&& (breakPointString.Contains(",")==true))
					{
						string pouNumberString = breakPointString.Substring(breakPointString.IndexOf("=")+1,
							breakPointString.IndexOf(",") - (breakPointString.IndexOf("=")+1));
						breakPointString = breakPointString.Substring(breakPointString.IndexOf("=")+1);
						if(breakPointString.Contains("="))
						{
							string stepIDString = breakPointString.Substring(breakPointString.IndexOf("=")+1);
							theBreakpoint.pouNumber = Convert.ToUInt16(pouNumberString);
							theBreakpoint.stepID = Convert.ToUInt32(stepIDString);
							EtcpDebugSetBreakpoint theAnswer = new EtcpDebugSetBreakpoint();
							if(theAnswer.SendDebugSetBreakpoint(myNetStream, netRd, theBreakpoint, notificationID)==false)
							{
								OpcForm.OPCLog.Error( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
									", SET BREAKPOINT ERROR: " + theAnswer.RetCheck);
								warningDebuggerMaxAttempt = true;
								opcResult = EnumResultCode.E_FAIL;
							}
						}
					}
					else
					{
						warningDebuggerMaxAttempt = true;
					}
				}
				catch(Exception exc)
				{
					OpcForm.OPCLog.Error( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
						", SET BREAKPOINT ERROR", exc);
					warningDebuggerMaxAttempt = true;
					opcResult = EnumResultCode.E_FAIL;
					OpcCrashDump.CreateMiniDump(this.ToString() + "6");
				}
				if(warningDebuggerMaxAttempt==true)
				{
					string resultString="Error";
					theRequest.Value = new ValueQT(resultString, EnumQuality.BAD, DateTime.UtcNow);
				}
				else
				{
					string resultString="empty";
					theRequest.Value = new ValueQT(resultString, EnumQuality.GOOD, DateTime.UtcNow);
					OpcForm.OPCLog.Debug( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
						", Set Resource Breakpoint successfully");
				}
				opcRequestVarList.CommandStatus = ThreadCommandStatus.IDLE;				
			}
			else
			{
				opcResult = EnumResultCode.E_FAIL;
			}
			return opcResult;
		}

		/// <summary>
		/// Removes one breakpoint, parsed like ExecuteSetBreakpoint. For IsaRemoveAllBreakpoint the
		/// built-in text 'POU=0,line=0' is used, which sends POU 0 and step 0 to the target.
		/// </summary>
		private EnumResultCode ExecuteRemoveBreakpoint(IsaRequest theRequest)
		{
			EnumResultCode opcResult = EnumResultCode.S_OK;
			if(this.IsReadyToExecute(theRequest)==true)
			{
				bool warningDebuggerMaxAttempt = false;
				try
				{
					string breakPointString = "POU=0,line=0";
					if(theRequest.IsaTransactionType!=EtcpRequestCode.IsaRemoveAllBreakpoint)
					{
						breakPointString = (string)theRequest.Value.Data;
					}
					//initialize the breakpoint, in the case remove all has been issued
					Str_breakpoint nextBreakpoint;
					nextBreakpoint.pouNumber = 0;
					nextBreakpoint.stepID = 0;
					if( (breakPointString.Contains("=")==true)
						&& (breakPointString.Contains(",")==true))
					{
						string pouNumberString = breakPointString.Substring(breakPointString.IndexOf("=")+1,
							breakPointString.IndexOf(",") - (breakPointString.IndexOf("=")+1));
						breakPointString = breakPointString.Substring(breakPointString.IndexOf("=")+1);
						if(breakPointString.Contains("="))
						{
							string stepIDString = breakPointString.Substring(breakPointString.IndexOf("=")+1);
							nextBreakpoint.pouNumber = Convert.ToUInt16(pouNumberString);
							nextBreakpoint.stepID = Convert.ToUInt32(stepIDString);
							EtcpDebugRemoveBreakpoint theRemoveBreakpoint = new EtcpDebugRemoveBreakpoint();
							if(theRemoveBreakpoint.SendDebugRemoveBreakpoint(myNetStream, netRd, nextBreakpoint, notificationID)==false)
							{
								OpcForm.OPCLog.Error( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
									", REMOVE BREAKPOINT ERROR: " + theRemoveBreakpoint.RetCheck);
								warningDebuggerMaxAttempt = true;
								opcResult = EnumResultCode.E_FAIL;
							}
							else
							{
								OpcForm.OPCLog.Debug( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
									", Remove Resource Breakpoint successfully");
							}
						}
					}
					else
					{
						warningDebuggerMaxAttempt = true;
						opcResult = EnumResultCode.E_FAIL;
					}
				}
				catch(Exception exc)
				{
					OpcForm.OPCLog.Error( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
						", REMOVE BREAKPOINT ERROR", exc);		
					opcResult = EnumResultCode.E_FAIL;
					OpcCrashDump.CreateMiniDump(this.ToString() + "7");
				}
				if(warningDebuggerMaxAttempt==true)
				{
					string resultString="Error";
					theRequest.Value = new ValueQT(resultString, EnumQuality.BAD, DateTime.UtcNow);
				}
				else
				{
					string resultString="empty";
					theRequest.Value = new ValueQT(resultString, EnumQuality.GOOD, DateTime.UtcNow);
					OpcForm.OPCLog.Debug( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
						", Remove Resource Breakpoint successfully");
				}
				opcRequestVarList.CommandStatus = ThreadCommandStatus.IDLE;				
			}
			else
			{
				opcResult = EnumResultCode.E_FAIL;
			}
			return opcResult;
		}

		/// <summary>
		/// Sends the step command carried in the request value, cast to IsaStepCommand.
		/// </summary>
		private EnumResultCode ExecuteStepCommand(IsaRequest theRequest)
		{
			EnumResultCode opcResult = EnumResultCode.S_OK;
			if(this.IsReadyToExecute(theRequest)==true)
			{
				EtcpDebugExecuteStep theStepCommand = new EtcpDebugExecuteStep();
				IsaStepCommand isaCommand = (IsaStepCommand)theRequest.Value.Data;
				if(theStepCommand.SendDebugExecuteStepCommand(this.myNetStream, netRd, isaCommand, this.notificationID)==false)
				{
					OpcForm.OPCLog.Error( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
						", EXECUTE STEP COMMAND ERROR: " + theStepCommand.RetCheck);
					string resultString="Error";
					theRequest.Value = new ValueQT(resultString, EnumQuality.BAD, DateTime.UtcNow);
					opcResult = EnumResultCode.E_FAIL;
				}
				else
				{
					string resultString="empty";
					theRequest.Value = new ValueQT(resultString, EnumQuality.GOOD, DateTime.UtcNow);
					OpcForm.OPCLog.Debug( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
						", Execute Step Command successfully");
				}
				opcRequestVarList.CommandStatus = ThreadCommandStatus.IDLE;				
			}
			else
			{
				opcResult = EnumResultCode.E_FAIL;
			}
			return opcResult;
		}

		/// <summary>
		/// Restore, start and stop share one pattern: send the command, answer with GOOD or BAD
		/// quality, mark the command idle, and after success re-read the resource state. The fresh
		/// state matters because Run leaves its serving loop once the state is NotRunning and both
		/// queues are empty.
		/// </summary>
		private EnumResultCode ExecuteRestoreResource(IsaRequest theRequest)
		{
			EnumResultCode opcResult = EnumResultCode.S_OK;
			if(this.IsReadyToExecute(theRequest)==true)
			{			
				EtcpResourceRestore theRestore = new EtcpResourceRestore();
				if(theRestore.SendResourceRestore(myNetStream, netRd, notificationID)==false)
				{
					theRequest.Value = new ValueQT(theRequest.Value.Data, EnumQuality.BAD, DateTime.UtcNow);
					OpcForm.OPCLog.Error( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
						", RESTORE RESOURCE ERROR: " + theRestore.RetCheck);
					opcResult = EnumResultCode.E_FAIL;
				}
				else
				{
					theRequest.Value = new ValueQT(theRequest.Value.Data, EnumQuality.GOOD, DateTime.UtcNow);
					OpcForm.OPCLog.Info( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
						", Restore Resource successfully");
				}
				opcRequestVarList.CommandStatus = ThreadCommandStatus.IDLE;				
			}
			else
			{
				OpcForm.OPCLog.Error( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
					", RESTORE RESOURCE NOT DONE, RESOURCE NOT RUNNING");
				opcResult = EnumResultCode.E_FAIL;
			}
			// The state is refreshed only after a successful command; a failed state query is only
			// logged.
			if(opcResult==EnumResultCode.S_OK)
			{
				//update the resource state
				EtcpResourceGetState theAnswer = new EtcpResourceGetState();
				if(theAnswer.SendResourceGetState(myNetStream, netRd, notificationID)==false)
				{
					OpcForm.OPCLog.Error( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
						", Could not get RESOURCE STATE");
				}
				else
				{
					resourceState = theAnswer.ResourceState;
					OpcForm.OPCLog.Info( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
						", (Restore Command) Resource State = " + resourceState);
				}
			}
			return opcResult;
		}

		/// <summary>
		/// Success answers a null value with GOOD quality.
		/// </summary>
		private EnumResultCode ExecuteStartResource(IsaRequest theRequest)
		{
			EnumResultCode opcResult = EnumResultCode.S_OK;
			if(this.IsReadyToExecute(theRequest)==true)
			{			
				EtcpResourceStart theStart = new EtcpResourceStart();
				if(theStart.SendResourceStart(myNetStream, netRd, notificationID)==false)
				{
					theRequest.Value = new ValueQT(theRequest.Value.Data, EnumQuality.BAD, DateTime.UtcNow);
					OpcForm.OPCLog.Error( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
						", START RESOURCE ERROR: " + theStart.RetCheck);
					opcResult = EnumResultCode.E_FAIL;
				}
				else
				{
					theRequest.Value = new ValueQT(null, EnumQuality.GOOD, DateTime.UtcNow);
					OpcForm.OPCLog.Info( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
						", Start Resource successfully");
				}
				opcRequestVarList.CommandStatus = ThreadCommandStatus.IDLE;				
			}
			else
			{
				opcResult = EnumResultCode.E_FAIL;
				OpcForm.OPCLog.Error( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
					", START RESOURCE NOT DONE, RESOURCE NOT RUNNING");
			}
			if(opcResult==EnumResultCode.S_OK)
			{
				//update the resource state
				EtcpResourceGetState theAnswer = new EtcpResourceGetState();
				if(theAnswer.SendResourceGetState(myNetStream, netRd, notificationID)==false)
				{
					OpcForm.OPCLog.Error( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
						", Could not get RESOURCE STATE");
				}
				else
				{
					resourceState = theAnswer.ResourceState;
					OpcForm.OPCLog.Info( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
						", (Start Command) Resource State = " + resourceState);
				}
			}
			return opcResult;
		}
			
		/// <summary>
		/// If the refreshed state after a stop is NotRunning, Run sends a stop-dialog and
		/// reconnects once its queues are empty.
		/// </summary>
		private EnumResultCode ExecuteStopResource(IsaRequest theRequest)
		{
			EnumResultCode opcResult = EnumResultCode.S_OK;
			if(this.IsReadyToExecute(theRequest)==true)
			{
				EtcpResourceStop theStop = new EtcpResourceStop();
				if(theStop.SendResourceStop(myNetStream, netRd, notificationID)==false)
				{
					theRequest.Value = new ValueQT(theRequest.Value.Data, EnumQuality.BAD, DateTime.UtcNow);
					OpcForm.OPCLog.Error( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
						", STOP RESOURCE ERROR: " + theStop.RetCheck);
					opcResult = EnumResultCode.E_FAIL;
				}
				else
				{
					theRequest.Value = new ValueQT(null, EnumQuality.GOOD, DateTime.UtcNow);
					OpcForm.OPCLog.Debug( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
						", Stop Resource successfully");
				}
				opcRequestVarList.CommandStatus = ThreadCommandStatus.IDLE;				
			}
			else
			{
				opcResult = EnumResultCode.E_FAIL;
			}
			if(opcResult==EnumResultCode.S_OK)
			{
				//update the resource state
				EtcpResourceGetState theAnswer = new EtcpResourceGetState();
				if(theAnswer.SendResourceGetState(myNetStream, netRd, notificationID)==false)
				{
					OpcForm.OPCLog.Error( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
						", Could not get RESOURCE STATE");
				}
				else
				{
					resourceState = theAnswer.ResourceState;
					OpcForm.OPCLog.Info( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
						", (Stop Command) Resource State = " + resourceState);
				}
			}
			return opcResult;
		}

		/// <summary>
		/// True for the five statistics request types that ExecuteStatisticRequest handles.
		/// </summary>
		private bool IsRequestStatistic(IsaRequest theRequest)
		{
			if(theRequest.IsaTransactionType == EtcpRequestCode.IsaCommAverageTime
				|| theRequest.IsaTransactionType == EtcpRequestCode.IsaCommMaxTime
				|| theRequest.IsaTransactionType == EtcpRequestCode.IsaCommNumber
				|| theRequest.IsaTransactionType == EtcpRequestCode.IsaCommMinTime
				|| theRequest.IsaTransactionType == EtcpRequestCode.IsaScheduledOthersRequestsPending)
				return true;
			return false;
		}

		/// <summary>
		/// Downloads a whole project from the directory in the request value. Phases run in order:
		/// abort, send &lt;module&gt;_Conf.xtc after a prepare message, allocate POUs, send each
		/// &lt;module&gt;_pou_&lt;name&gt;.xtc listed in DwlOrder.txt, then link. Each phase runs
		/// only if the previous one succeeded, and a command status set to IDLE by another thread
		/// cancels the remaining phases. Returns true only when the link was accepted.
		/// </summary>
		private bool DownloadProject(IsaRequest theRequest, bool saveAfterDownload)
		{
			uint localSendSize = this.clientToServerMaxSize;

			// Refused up front when the redistributable flag is off or the configuration thread's
			// TargetMode is not 1.
			if(!OpcForm.opcRedistributableInstalled)
			{
				OpcForm.OPCLog.Error( "IsaComResThread: IP:" + this.hostName + " Res:" + resourceNumber + 
					", Cannot Download Project, OPC Foundation redistributable not installed");
				return false;
			}

			if(this.myCmgThread.TargetMode != 1)
			{
				OpcForm.OPCLog.Error( "IsaComResThread: IP:" + this.hostName + " Res:" + resourceNumber + 
					", Cannot Download Project, Target is not in TIC code mode");
				return false;
			}
			OpcForm.OPCLog.Info( "IsaComResThread: IP:" + this.hostName + " Res:" + resourceNumber +
				", DownloadProject");

			EtcpDownloadAbort changeCheck = new EtcpDownloadAbort();
			// The abort's result is ignored; the download continues either way.
			changeCheck.SendDownloadAbort(myNetStream, netRd, this.notificationID);

			Hashtable dwlgFileName = myCmgThread.CurrentDownloadedResourceFileNames;
			Hashtable dwlgFilePercent = myCmgThread.CurrentDownloadedResourceFilePercents;


			// download configuration section

			// get the file
			string fullFileName = (string)theRequest.Value.Data;
			// trim the string
			if(fullFileName.Contains("\0"))
			{
				// NUL characters are removed before the text is used as a directory path.
				fullFileName = fullFileName.Replace("\0", "");
			}

			string fileSetRootName = fullFileName;
			fileSetRootName += "\\";
			string tempName = this.moduleName;
			tempName += "_Conf.xtc";
			fileSetRootName += tempName;

			FileInfo fileInfo = new FileInfo(fileSetRootName);

			bool hotDownloadState = false;

			// send prepare configuration file DOWNLOAD order
			EtcpDownloadPrepare theConfPrepareMsg = new EtcpDownloadPrepare();
			// Only an existing config file with an accepted prepare message leads to the transfer;
			// the prepare answer also supplies MaxPacketSize.
			if(fileInfo.Exists == true)
			{
				if(theConfPrepareMsg.SendDownloadPrepare(myNetStream, netRd, (uint)fileInfo.Length, this.notificationID) == false)
				{
					OpcForm.OPCLog.Error( "IsaComResThread: IP:" + this.hostName + " Res:" + this.resourceNumber +
						", DOWNLOAD PREPARE ERROR: " + theConfPrepareMsg.RetCheck);
				}
				else
				{
					OpcForm.OPCLog.Info("IsaComResThread: DownloadProject: Sent PREPARE config, hostName: " + hostName + ", resourceNumber: " + resourceNumber);
					hotDownloadState = true;
				}
			}
			else 
			{
				OpcForm.OPCLog.Error("IsaComResThread: DOWNLOAD PROJECT ERROR, config file not found:" + fileSetRootName);
			}

			bool dwlAllPacketsSucceed = false;
			if(hotDownloadState == true)
			{
				bool transactionAborted = false;
				uint offset = 0;
				uint fileSizeLeft = (uint)fileInfo.Length;
				uint sendSize = 0;
			
				// packet size negotiated with the target
				localSendSize = theConfPrepareMsg.MaxPacketSize;
			
				EtcpDownloadConfigPacket theConfDownloadMsg = new EtcpDownloadConfigPacket();

				// The whole file is read into memory and wrapped in an ArrayList so CopyTo can cut
				// packets by offset.
				byte[] fileArray = new byte[(int)fileInfo.Length];
				//get the file byte
				BinaryReader binFileReadOpen = new BinaryReader(fileInfo.OpenRead());
				binFileReadOpen.Read(fileArray,0,(int)fileInfo.Length);

				ArrayList fileArrayList = new ArrayList(fileArray);

				// send packet until no more data remains
				if(dwlgFileName.ContainsKey(resourceNumber))
				{
					// Progress is published per resource number in the configuration thread's
					// tables, as a file name and a percent reset to 0 at the start of each file.
					dwlgFileName[resourceNumber] = tempName;
					dwlgFilePercent[resourceNumber] = 0.0f;
				}
				else
				{
					dwlgFileName.Add(resourceNumber, tempName);
					dwlgFilePercent.Add(resourceNumber, 0.0f);
				}

				while( (fileSizeLeft > 0) && (transactionAborted==false) )
				{
					// The chunk is the smaller of clientToServerMaxSize and the negotiated packet
					// size while more than that remains. Example: 2500 bytes with limits 950 and
					// 1024 go out as 950, 950 and 600, reporting 38, 76 and 100 percent.
					if( (fileSizeLeft > clientToServerMaxSize) || (fileSizeLeft > localSendSize) )
					{
						sendSize = Math.Min(clientToServerMaxSize, localSendSize);
					}
					else
					{
						sendSize = fileSizeLeft;
					}
					// retrieve all bytes from offset to offset+sendsize
					byte[] packet = new byte[sendSize];
					fileArrayList.CopyTo((int)offset, packet, 0, (int)sendSize);
					// send "downld pkt" message
					if(!theConfDownloadMsg.SendDownloadConfigPacket(myNetStream, netRd, offset,
						packet, this.notificationID))
					{
						transactionAborted = true;
						fileSizeLeft = 0;
						OpcForm.OPCLog.Error( "IsaComResThread: IP:" + this.hostName + " Res:" + resourceNumber +
							", DOWNLOAD CONFIG PACKET ERROR: " + theConfDownloadMsg.RetCheck);
					}
					else
					{
						fileSizeLeft -= sendSize;
						offset += sendSize;
						dwlgFilePercent[resourceNumber] = (float)offset * 100/ fileInfo.Length;
					}
				}
				dwlAllPacketsSucceed = (transactionAborted==false);

				if(dwlAllPacketsSucceed == true)
				{
					OpcForm.OPCLog.Info( "IsaComResThread: IP:" + this.hostName + " Res:" + this.resourceNumber +
						", DownloadProject : Downloaded config file successfully");
				}
				binFileReadOpen.Close();
			}

			// These IDLE checks between phases catch a cancel from another thread; the cancelled
			// phase's result is forced to false so nothing after it is sent.
			if(this.opcRequestVarList.CommandStatus==ThreadCommandStatus.IDLE)
			{
				//that's means it has been interrupted prematurely...
				dwlAllPacketsSucceed = false;
			}


			//download POU_ALLOCATION section
			bool isAllocated = false;
			if(dwlAllPacketsSucceed == true)
			{
				// send prepare POU ALLOCATION message
				EtcpDownloadPouAlloc theAllocMsg = new EtcpDownloadPouAlloc();
				if(theAllocMsg.SendDownloadPouAlloc(myNetStream, netRd, this.notificationID) == false)
				{
					if(theAllocMsg.RetCheck == IsaReturnedCheck.ISA_RC_BADTGTNAME)
					{
						OpcForm.OPCLog.Error("IsaComResThread: DownloadProject : Project target name: " +
							this.myCmgThread.TargetName + " not the same as the target one");
					}
					else
					{
						OpcForm.OPCLog.Error( "IsaComResThread: IP:" + this.hostName + " Res:" + this.resourceNumber +
							", DOWNLOAD POU ALLOC ERROR: " + theAllocMsg.RetCheck);
					}
				}
				else
				{
					OpcForm.OPCLog.Info( "IsaComResThread: IP:" + this.hostName + " Res:" + this.resourceNumber +
						", DownloadProject : Sent POU ALLOC");
					isAllocated = true;
				}
			}
			if(this.opcRequestVarList.CommandStatus==ThreadCommandStatus.IDLE)
			{
				//that's means it has been interrupted prematurely...
				isAllocated = false;
			}

			//download file set section (without modifications)
			bool readingPouFileOk = false;
			string dwlOrderFileName = fullFileName + @"\DwlOrder.txt";
			FileInfo dwlOrderInfo = new FileInfo(dwlOrderFileName);
			ArrayList dwlOrderList = new ArrayList();
			// Each line of DwlOrder.txt names one POU; the list is read only once allocation has
			// succeeded.
			if(dwlOrderInfo.Exists == true)
			{
				if(isAllocated == true)
				{
					// read file content
					StreamReader fileInTxt = File.OpenText(dwlOrderFileName);
					string lineString = "";
					while((lineString = fileInTxt.ReadLine()) != null)
					{
						OpcForm.OPCLog.Info( "IsaComResThread: IP:" + this.hostName + " Res:" + this.resourceNumber +
							", DownloadProject : POU to download : " + lineString);
						dwlOrderList.Add(lineString);
						readingPouFileOk = true;
					}
				}
			}
			else 
			{
				OpcForm.OPCLog.Warn("IsaComResThread: DOWNLOAD PROJECT ERROR, file not found:" + dwlOrderFileName);
			}

			// With allocation done but no POU names read, the POU phase is skipped and linking
			// proceeds directly.
			bool hasFinishedPouLoad = isAllocated && (readingPouFileOk==false);

			if(isAllocated == true)
			{
				if(readingPouFileOk == true)
				{
					// read the list containing the .xtc file name to download
					bool transactionAbortedFlag;
					transactionAbortedFlag = false;
					// send packet until no more data remains
					ushort countPou = 0;
					// countPou numbers POUs from 1 in file order and is sent with every packet of
					// that POU. After a failed packet the remaining POU files are still opened,
					// but none of their packets are sent.
					foreach(string thePouNameString in dwlOrderList)
					{
						string pouString = fullFileName;
						pouString += "\\";
						string tempString = this.moduleName;
						tempString += "_pou_";
						tempString += thePouNameString;
						tempString += ".xtc";
						pouString += tempString;
						FileInfo pouInfo = new FileInfo(pouString);
						uint offset = 0;
						uint fileSizeLeft = (uint)pouInfo.Length;
						uint sendSize = 0;

						byte[] pouArray = new byte[pouInfo.Length];
						//get the file byte
						BinaryReader binFileReadOpen = new BinaryReader(pouInfo.OpenRead());
						binFileReadOpen.Read(pouArray,0,(int)pouInfo.Length);
						ArrayList pouArrayList = new ArrayList(pouArray);
						EtcpDownloadPouPacket theDownloadPouPacket = new EtcpDownloadPouPacket();

						countPou++;
						// use this say to user message
						dwlgFileName[resourceNumber] = tempString;
						dwlgFilePercent[resourceNumber] = 0.0f;

						while( (fileSizeLeft > 0) && (transactionAbortedFlag==false) )
						{
							if( (fileSizeLeft > clientToServerMaxSize) || (fileSizeLeft > localSendSize) )
							{
								sendSize = Math.Min(clientToServerMaxSize, localSendSize);
							}
							else
							{
								sendSize = fileSizeLeft;
							}
							// retrieve all bytes from offset to offset+sendsize
							byte[] packet = new byte[sendSize];
							pouArrayList.CopyTo((int)offset, packet, 0, (int)sendSize);
							if(!theDownloadPouPacket.SendDownloadPouPacket(myNetStream, netRd, countPou, offset,
								packet, this.notificationID))
							{
								fileSizeLeft = 0;
								transactionAbortedFlag = true;
								OpcForm.OPCLog.Error( "IsaComResThread: IP: " + hostName + " Res: " + resourceNumber +
									", DOWNLOAD POU PACKET ERROR: " + theDownloadPouPacket.RetCheck);
							}
							else
							{
								fileSizeLeft -= sendSize;
								offset += sendSize;
								dwlgFilePercent[resourceNumber] = (float)offset * 100/ pouInfo.Length;
							}
						}
						binFileReadOpen.Close();
						// only say so if there was no error in the pou file download
						if(transactionAbortedFlag==false)
						{
							OpcForm.OPCLog.Info( "IsaComResThread: IP:" + this.hostName + " Res:" + this.resourceNumber +
								", DownloadProject : Downloaded successfully POU : " + thePouNameString);
						}
					}
					hasFinishedPouLoad = (transactionAbortedFlag==false);
				}
			}

			if(this.opcRequestVarList.CommandStatus==ThreadCommandStatus.IDLE)
			{
				//that's means it has been interrupted prematurely...
				hasFinishedPouLoad = false;
			}

			// send LINK
			bool hasBeenLinked = false;
			if(hasFinishedPouLoad == true)
			{
				// send download LINK message
				EtcpDownloadLink theDwlLinkMsg = new EtcpDownloadLink();
				// SaveOptions is cleared for a plain download; the save variant keeps the
				// message's own setting.
				if(saveAfterDownload==false)
				{
					theDwlLinkMsg.SaveOptions = 0;
				}
				if(theDwlLinkMsg.SendDownloadLink(myNetStream, netRd, this.notificationID) == false)
				{
					if(theDwlLinkMsg.RetCheck == IsaReturnedCheck.ISA_RC_BADTGTNAME)
					{
						OpcForm.OPCLog.Error("IsaComResThread: DownloadProject : Project target name: " +
							this.myCmgThread.TargetName + " not the same as the target one");
					}
					else
					{
						OpcForm.OPCLog.Error( "IsaComResThread: IP: " + this.hostName + " Res: " + this.resourceNumber +
							", LINK DOWNLOAD ERROR: " + theDwlLinkMsg.RetCheck);
					}
				}
				else
				{
					OpcForm.OPCLog.Info( "IsaComResThread: IP:" + this.hostName + " Res:" + this.resourceNumber +
						", DownloadProject : Sent Download LINK");
					hasBeenLinked = true;
				}
			}
			return hasBeenLinked;
		}


		/// <summary>
		/// Sends &lt;module&gt;_SymbolsTarget.xtc from the directory in the request value: an
		/// optional-module INIT with the file size, then packets sized like the project download.
		/// Returns true only when every packet was accepted; a file absent on disk returns false
		/// with a warning.
		/// </summary>
		private bool DownloadSymbolTable(IsaRequest theRequest)
		{
			OpcForm.OPCLog.Info( "IsaComResThread: IP:" + this.hostName + " Res:" + resourceNumber +
				", DownloadSymbolTable");

			Hashtable dwlgFileName = myCmgThread.CurrentDownloadedResourceFileNames;
			Hashtable dwlgFilePercent = myCmgThread.CurrentDownloadedResourceFilePercents;

			// get the file
			string fileSetRootName = (string)theRequest.Value.Data;
			// trim the string
			if(fileSetRootName.Contains("\0"))
			{
				fileSetRootName = fileSetRootName.Replace("\0", "");
			}

			// add the file specification
			fileSetRootName += "\\";
			string tempName = this.moduleName;
			tempName += "_SymbolsTarget.xtc";
			fileSetRootName += tempName;

			FileInfo fileInfo = new FileInfo(fileSetRootName);

			// send optional module INIT order
			EtcpDownloadOptionalModuleInit theOptModInitMsg = new EtcpDownloadOptionalModuleInit();
			// With no file on disk the INIT is not sent, and the method returns false further
			// down.
			if(fileInfo.Exists == false)
			{
				// nothing to send, the missing file is reported below
			}
			else if(theOptModInitMsg.SendDownloadOptionalModuleInit(myNetStream, netRd, (uint)fileInfo.Length, this.notificationID) == false)
			{
				OpcForm.OPCLog.Error( "IsaComResThread: IP:" + this.hostName + " Res:" + this.resourceNumber +
					", DownloadSymbolTable : INIT ERROR: " + theOptModInitMsg.RetCheck);
			}
			else
			{
				OpcForm.OPCLog.Info( "IsaComResThread: IP:" + this.hostName + " Res:" + this.resourceNumber +
					", DownloadSymbolTable : INIT sent");
			}

			bool hotDownloadState = false;
			if(fileInfo.Exists == true)
			{
				bool transactionAborted = false;
				uint offset = 0;
				uint fileSizeLeft = (uint)fileInfo.Length;
				uint sendSize = 0;
			
				// packet size negotiated with the target
				uint localSendSize = theOptModInitMsg.MaxPacketSize;
			
				byte[] fileArray = new byte[fileInfo.Length];
				//get the file byte
				BinaryReader binFileReadOpen = new BinaryReader(fileInfo.OpenRead());
				binFileReadOpen.Read(fileArray,0,(int)fileInfo.Length);		

				ArrayList fileArrayList = new ArrayList(fileArray);
			
				EtcpDownloadOptionalModulePacket theOptModDownloadMsg = new EtcpDownloadOptionalModulePacket();

				// send packet until no more data remains
				if(dwlgFileName.ContainsKey(resourceNumber)==true)
				{
					dwlgFileName[resourceNumber] = tempName;
					dwlgFilePercent[resourceNumber] = 0.0f;
				}
				else
				{
					dwlgFileName.Add(resourceNumber, tempName);
					dwlgFilePercent.Add(resourceNumber, 0.0f);
				}

				while( (fileSizeLeft > 0) && (transactionAborted==false) )
				{
					if( (fileSizeLeft > clientToServerMaxSize) || (fileSizeLeft > localSendSize) )
					{
						sendSize = Math.Min(clientToServerMaxSize, localSendSize);
					}
					else
					{
						sendSize = fileSizeLeft;
					}
					// retrieve all bytes from offset to offset+sendsize
					byte[] packet = new byte[sendSize];
					fileArrayList.CopyTo((int)offset, packet, 0, (int)sendSize);
					// send "downld pkt" message
					if(!theOptModDownloadMsg.SendDownloadOptionalModulePacket(myNetStream, netRd, offset,
						packet, this.notificationID))
					{
						fileSizeLeft = 0;
						OpcForm.OPCLog.Info( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
							", DownloadSymbolTable : DOWNLOAD PACKET ERROR: " + theOptModDownloadMsg.RetCheck);
						transactionAborted = true;
					}
					else
					{
						fileSizeLeft -= sendSize;
						offset += sendSize;
						hotDownloadState = true;
						dwlgFilePercent[resourceNumber] = (float)offset * 100/ fileInfo.Length;					

					}
				}
				// The result is overwritten here, so it only tells whether any packet failed; an
				// empty file counts as success.
				hotDownloadState = (transactionAborted == false);

				if( hotDownloadState == true)
				{
					OpcForm.OPCLog.Info( "IsaComResThread: IP:" + this.hostName + " Res:" + this.resourceNumber +
						", DownloadSymbolTable successfully");
				}
				binFileReadOpen.Close();
			}
			else 
			{
				OpcForm.OPCLog.Warn("IsaComResThread: DOWNLOAD SYMBOL ERROR, file not found:" + fileSetRootName);
			}

			return hotDownloadState;
		}


		/// <summary>
		/// Applies an online modification. The report &lt;module&gt;_MdfLinkReport.mtc decides what
		/// changed: ON_LINE must be 'Y', TBL_CONF chooses the config file (delta type 3) or
		/// constants file (type 2), CRC_OLD and CRC_NEW give project CRCs. The symbols update file
		/// (type 4) and changed POUs (type 1) are added. The change opens with CLEAN, sends files
		/// through CHANGE NEW and packets, and ends with ACCEPT, or with CLEAN after a failure.
		/// Returns true only on ACCEPT.
		/// </summary>
		private bool DownloadModification(IsaRequest theRequest)
		{
			ArrayList fileList = new ArrayList();
			ArrayList fileTypeList = new ArrayList();
			uint newCrc = 0;
			uint oldCrc = 0;

			if(!OpcForm.opcRedistributableInstalled)
			{
				OpcForm.OPCLog.Error( "IsaComResThread: IP:" + this.hostName + " Res:" + resourceNumber + 
					", Cannot Download Modification, OPC Foundation redistributable not installed");
				return false;
			}

			if(this.myCmgThread.TargetMode != 1)
			{
				OpcForm.OPCLog.Error( "IsaComResThread: IP:" + this.hostName + " Res:" + resourceNumber + 
					", Cannot Download Modification, Target is not in TIC code mode");
				return false;
			}
			OpcForm.OPCLog.Info( "IsaComResThread: IP:" + this.hostName + " Res:" + resourceNumber +
				", Downloading Modification");
			// get the file
			string fileSetRootName = (string)theRequest.Value.Data;
			// trim the string
			if(fileSetRootName.Contains("\0"))
			{
				fileSetRootName = fileSetRootName.Replace("\0", "");
			}
			string filePouName = fileSetRootName;
			filePouName += "\\";

			string fileConfigName = fileSetRootName;
			fileConfigName += "\\";
			fileConfigName += this.moduleName;
			fileConfigName += "_Conf.xtc";

			string fileConstantsName = fileSetRootName;
			fileConstantsName += "\\";
			fileConstantsName += this.moduleName;
			fileConstantsName += "_Constants.xtc";

			string fileMdfReportName = fileSetRootName;
			fileMdfReportName += "\\";
			fileMdfReportName += this.moduleName;
			fileMdfReportName += "_MdfLinkReport.mtc";

			string fileSymbolsName = fileSetRootName;
			fileSymbolsName += "\\";
			fileSymbolsName += this.moduleName;
			fileSymbolsName += "_MdfUpdate.xtc";

			bool checkMdfLink = false;
			// check the lnk-mdf report
			FileInfo fileMdfReportInfo = new FileInfo(fileMdfReportName);
			if(fileMdfReportInfo.Exists)
			{
				System.Text.StringBuilder tempString = new System.Text.StringBuilder();
				// Reads up to 255 characters of a key in the RESULT section; a return of 0 means
				// the key was absent or empty, and that key is then ignored.
				int returned = GetPrivateProfileString("RESULT", "ON_LINE", "",
					tempString, 255, fileMdfReportName);
				if(returned>0)
				{
					if(string.Equals(tempString.ToString(),"Y"))
					{
						checkMdfLink = true;
					}
					else
					{
						OpcForm.OPCLog.Error( "IsaComResThread: DOWNLOAD MODIFICATION ABORTED, no modification occured");
					}
				}
				if(checkMdfLink==true)
				{
					returned = GetPrivateProfileString("RESULT", "TBL_CONF", "",
						tempString, 255, fileMdfReportName);
					if(returned>0)
					{
						if(string.Equals(tempString.ToString(),"Y"))
						{
							fileList.Add(fileConfigName);
							fileTypeList.Add((byte)0x03);
						}
						else
						{
							fileList.Add(fileConstantsName);
							fileTypeList.Add((byte)0x02);
						}
					}
					returned = GetPrivateProfileString("RESULT", "CRC_OLD", "",
						tempString, 255, fileMdfReportName);
					if(returned>0)
					{
						// CRC values are parsed as hexadecimal, so '1A2B' gives 6699.
						oldCrc = Convert.ToUInt32(tempString.ToString(),16);
					}
					returned = GetPrivateProfileString("RESULT", "CRC_NEW", "",
						tempString, 255, fileMdfReportName);
					if(returned>0)
					{
						newCrc = Convert.ToUInt32(tempString.ToString(),16);
					}
				}
			}
			else 
			{
				OpcForm.OPCLog.Error( "IsaComResThread: DOWNLOAD MODIFICATION ERROR, file not found : " + fileMdfReportName);
			}
			// if the file section exists, check the symbols file
			if(checkMdfLink==true)
			{
				// look if the symbol file exists in the fileSetRoot
				FileInfo fileMdfUpdateInfo = new FileInfo(fileSymbolsName);
				// very important in case of no modifications in symbols
				if(fileMdfUpdateInfo.Exists)
				{
					fileList.Add(fileSymbolsName);
					fileTypeList.Add((byte)0x04);
				}
			}
			// if the master dialogue has been stopped by controller
			if(this.opcRequestVarList.CommandStatus==ThreadCommandStatus.IDLE)
			{
				//that's means it has been interrupted prematurely...
				checkMdfLink = false;
			}
										
			bool downloadChangeAllowed = false;
			if(checkMdfLink==true)
			{
				// first use a CLEAN call
				EtcpOnLineChangeClean theCleanRequest = new EtcpOnLineChangeClean();
				// Once this CLEAN is accepted, downloadChangeAllowed guarantees a closing CLEAN if
				// the modification does not reach ACCEPT.
				if(theCleanRequest.SendOnLineChangeClean(myNetStream, netRd, this.notificationID) == false)
				{
					OpcForm.OPCLog.Error( "IsaComResThread: IP:" + this.hostName + " Res:" + this.resourceNumber +
						", EtcpOnLineChangeClean ERROR: " + theCleanRequest.RetCheck);
				}
				else
				{
					//here the download change has begun and needs to send a clean in case of troubles
					downloadChangeAllowed = true;
					OpcForm.OPCLog.Info( "IsaComResThread: IP:" + this.hostName + " Res:" + this.resourceNumber +
						", DownloadModification : CLEAN sent successfully");
				}
			}
			// if the master dialogue has been stopped by controller
			if(this.opcRequestVarList.CommandStatus==ThreadCommandStatus.IDLE)
			{
				//that's means it has been interrupted prematurely...
				downloadChangeAllowed = false;
			}						
			// end of CLEAN call

			bool continueCrcSection = false;
			if(downloadChangeAllowed==true)
			{
				// the crc send section is not mandatory if modification is internal
				// but better send the crc because it is checked in the step of PROGRAMME allocations...
				continueCrcSection = true;
				// CRC ADD is sent only when the report shows different CRCs; its failure stops the
				// modification before any file is sent.
				if(newCrc!=oldCrc)
				{
					EtcpOnLineChangeCrcAdd theCrcAddRequest = new EtcpOnLineChangeCrcAdd();
					if(theCrcAddRequest.SendOnLineChangeCrcAdd(myNetStream, netRd, newCrc, this.notificationID) == false)
					{
						continueCrcSection = false;
						OpcForm.OPCLog.Error( "IsaComResThread: IP:" + this.hostName + " Res:" + this.resourceNumber +
							", EtcpOnLineChangeCrcAdd ERROR: " + theCrcAddRequest.RetCheck);
					}
					else
					{
						OpcForm.OPCLog.Info( "IsaComResThread: IP:" + this.hostName + " Res:" + this.resourceNumber +
							", DownloadModification : CRC ADD sent successfully");
					}
				}
			}

							
			// first check the target rdcc : compare to the TIC version, a bit awkward
			bool changeIsPossible = false;
			uint RDCC = 0;
			if(continueCrcSection==true)
			{
				// The RDCC is read from the config file in the target's byte order, with 0 meaning
				// unreadable. The change needs a file RDCC of at least 5 and a target RDCC no
				// lower than it, so a file RDCC of 6 against a target RDCC of 5 is refused.
				RDCC = GetRdccFromBinaryFile(fileConfigName, targetIsBigEndian);
				if(RDCC!=0)
				{
					changeIsPossible = true;
				}
			}
			bool acceptanceSectionAllowed = false;
			if( (changeIsPossible==true) && (RDCC >= 0x05 ))
			{
				if(resRdcc >= RDCC)
				{
					acceptanceSectionAllowed = true;
				}
				else
				{
					OpcForm.OPCLog.Warn("IsaComResThread: DOWNLOAD MODIFICATION FAILED, target RDCC too old:" + resRdcc);
				}
			}


			if(acceptanceSectionAllowed==true)
			{
				// download of the POU file only if pou compilation is done (no need to recompile though)
				bool transactionAborted;
				transactionAborted = false;

				FileInfo fileInfoOrder;
				string fileOrder = fileSetRootName;
				fileOrder += "\\";
				fileOrder += "DwlOrder.txt";
				fileInfoOrder = new FileInfo(fileOrder);
				if(fileInfoOrder.Exists == true)
				{
					// read file content
					StreamReader fileInTxt = File.OpenText(fileOrder);
					uint pouToTest = 0;
					uint pouFileCrc = 0;
					uint pouTargetCrc = 0;
					string lineString = "";

					// pouToTest numbers POUs from 1 in DwlOrder.txt order. A failed info query is
					// taken as a POU the target does not have, so its file is sent if present;
					// otherwise the file's CRC is compared with the target's and the file is sent
					// only on a difference. A file CRC of 0 or an absent file aborts.
					while((lineString = fileInTxt.ReadLine()) != null && (transactionAborted==false))
					{
						// load the Pous list to know which pou to restart
						pouToTest++;
						string pouString = fileSetRootName;
						pouString += "\\";
						string tempString = this.moduleName;
						tempString += "_pou_";
						tempString += lineString;
						tempString += ".xtc";
						pouString += tempString;

						// first, determine is the .xtc file is new
						EtcpResourceGetPouInfo theInfoPouMsg = new EtcpResourceGetPouInfo();
						if(theInfoPouMsg.SendResourceGetPouInfo(myNetStream, netRd, this.resourceNumber, pouToTest, notificationID)==false)
						{
							// the message is illegal, the program does not exist. Therefore load the program
							// no test should be done on its crc

							// it is possible the pou is not reloaded, eg only a clean/add has been done.
							// therefore , need to test first if the xtc file exists
							if(File.Exists(pouString)==true)
							{
								fileList.Add(pouString);
								fileTypeList.Add((byte)0x01);
							}
							else
							{
								transactionAborted = true;
								OpcForm.OPCLog.Error( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
									", POU file not found: " + pouString);
							}
						}
						else
						{
							pouTargetCrc = theInfoPouMsg.ModuleCrc;
							// determine the pou crc from the binary .xtc file
							pouFileCrc = GetModuleCrcFromBinaryFile(pouString, this.targetIsBigEndian);
							if(pouFileCrc==0)
							{
								// error happened getting file
								transactionAborted = true;
							}
							else if (pouFileCrc != pouTargetCrc)
							{
								// add pou file to list of change
								fileList.Add(pouString);
								fileTypeList.Add((byte)0x01);
							}
						}  // end of else
					} // end of while
				} // end fileInfoOrder.Exists
				else 
				{
					transactionAborted = true;
					OpcForm.OPCLog.Warn("IsaComResThread: DOWNLOAD MODIFICATION ERROR, file not found : " + fileOrder);
				}
				acceptanceSectionAllowed = (transactionAborted == false);
			} // end of acceptanceSectionAllowed


			// if the master dialogue has been stopped by controller
			if(this.opcRequestVarList.CommandStatus==ThreadCommandStatus.IDLE)
			{
				//that's means it has been interrupted prematurely...
				acceptanceSectionAllowed = false;
			}
			
			bool downloadOfAllFilesSucceded = false;

			if(acceptanceSectionAllowed==true)
			{	
				bool transactionAbortedFlag = false;
				Hashtable dwlgFileName = myCmgThread.CurrentDownloadedResourceFileNames;
				Hashtable dwlgFilePercent = myCmgThread.CurrentDownloadedResourceFilePercents;
											
				// send prepare CHANGE NEW for each different file to download
				EtcpOnLineChangeNew theChangeNewMsg = new EtcpOnLineChangeNew();
				EtcpOnLineChangePacket theOlcPacketMsg = new EtcpOnLineChangePacket();
				// Files go out in the order queued: config or constants first, then the symbols
				// update, then POUs. fileList and fileTypeList stay in step by removing index 0
				// from both.
				while(fileList.Count>0)
				{
					string tempFileString = (string)fileList[0];
					FileInfo fileInfo;
					fileInfo = new FileInfo(tempFileString);
					fileList.RemoveAt(0);
					byte deltaId = (byte)fileTypeList[0];
					fileTypeList.RemoveAt(0);

					// for each file to download, first send ONLINE CHANGE NEW message
					if(theChangeNewMsg.SendOnLineChangeNew(myNetStream, netRd, deltaId, (uint)fileInfo.Length, notificationID) == false)
					{
						transactionAbortedFlag = true;
						OpcForm.OPCLog.Error( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
							", EtcpOnLineChangeNew ERROR: " + theChangeNewMsg.RetCheck);
					}
					else
					{
						//then send content of file
						byte[] fileArray = new byte[fileInfo.Length];
						FileStream fileStream = fileInfo.OpenRead();
						BinaryReader fileBinFileReadOpen = new BinaryReader(fileStream);
						fileBinFileReadOpen.Read(fileArray,0,(int)fileInfo.Length);
						ArrayList fileArrayList = new ArrayList(fileArray);
						uint offset = 0;
						uint fileSizeLeft = (uint)fileInfo.Length;
						uint sendSize = 0;
						uint localSendSize = theChangeNewMsg.MaxPacketSize;

						// filename is a part of tempFileString
						string fileName = tempFileString.Remove(0, tempFileString.LastIndexOf(@"\"));

						// send packet until no more data remains
						if(dwlgFileName.ContainsKey(resourceNumber))
						{
							// The name kept for progress starts at the last backslash, so it
							// includes that backslash.
							dwlgFileName[resourceNumber] = fileName;
							dwlgFilePercent[resourceNumber] = 0.0f;
						}
						else
						{
							dwlgFileName.Add(resourceNumber, fileName);
							dwlgFilePercent.Add(resourceNumber, 0.0f);
						}

						while( (fileSizeLeft > 0) && (transactionAbortedFlag==false) )
						{
							if( (fileSizeLeft > clientToServerMaxSize) || (fileSizeLeft > localSendSize) )
							{
								sendSize = Math.Min(clientToServerMaxSize, localSendSize);
							}
							else
							{
								sendSize = fileSizeLeft;
							}
							// retrieve all bytes from offset to offset+sendsize
							byte[] packet = new byte[sendSize];
							// Packets carry the DeltaID returned in the CHANGE NEW answer, not the
							// delta type that was requested.
							fileArrayList.CopyTo((int)offset, packet, 0, (int)sendSize);
							// send "olchn pkt" message
							if(!theOlcPacketMsg.SendOnLineChangePacket(myNetStream, netRd, theChangeNewMsg.DeltaID, offset,
								packet, this.notificationID))
							{
								fileSizeLeft = 0;
								transactionAbortedFlag = true;
								OpcForm.OPCLog.Error( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
									", EtcpOnLineChangePacket ERROR: " + theOlcPacketMsg.RetCheck);
							}
							else
							{
								fileSizeLeft -= sendSize;
								offset += sendSize;
								dwlgFilePercent[resourceNumber] = (float)offset * 100/ fileInfo.Length;
							}
						}
						// only say so if there was no error in the file download
						if(transactionAbortedFlag==false)
						{
							OpcForm.OPCLog.Info( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
								", Downloaded successfully modified file : " + tempFileString);
						}
						fileBinFileReadOpen.Close();
					}
					// end of test for "olchn new" return code
				}
				// end of While
				downloadOfAllFilesSucceded = (transactionAbortedFlag==false);
			}
			// end of acceptanceSectionAllowed
			
			// if the master dialogue has been stopped by controller
			if(this.opcRequestVarList.CommandStatus==ThreadCommandStatus.IDLE)
			{
				//that's means it has been interrupted prematurely...
				downloadOfAllFilesSucceded = false;
			}

			bool downloadChangeAccepted = false;
			if(downloadOfAllFilesSucceded==true)
			{
				//then finish the transfers with an ACCEPT order
				EtcpOnLineChangeAccept theChangeAcceptMsg = new EtcpOnLineChangeAccept();
				if(theChangeAcceptMsg.SendOnLineChangeAccept(myNetStream, netRd, this.notificationID) == false)
				{
					// BADTGTNAME means the project's target name does not match the target, and is
					// logged with the configured name.
					if(theChangeAcceptMsg.RetCheck == IsaReturnedCheck.ISA_RC_BADTGTNAME)
					{
						OpcForm.OPCLog.Error("IsaComResThread: DownloadModification : Project target name: " +
							this.myCmgThread.TargetName + " not the same as the target one");
					}
					else
					{
						OpcForm.OPCLog.Error( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
							", EtcpOnLineChangeAccept ERROR: " + theChangeAcceptMsg.RetCheck);
					}
				}
				else
				{
					//here the download change is fine and needs NOT to send a clean at the end
					downloadChangeAccepted = true;
					OpcForm.OPCLog.Info( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
						", Download modifications accepted successfully");
				}
			}
			else if(downloadChangeAllowed==true)
			{
				//then finish the transfers with a CLEAN order
				EtcpOnLineChangeClean theChangeCleanMsg = new EtcpOnLineChangeClean();
				// Reached when CLEAN had opened the change but a later step failed or was
				// cancelled.
				if(theChangeCleanMsg.SendOnLineChangeClean(myNetStream, netRd, this.notificationID) == false)
				{
					OpcForm.OPCLog.Error( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
						", EtcpOnLineChangeClean ERROR: " + theChangeCleanMsg.RetCheck);
				}
				else
				{
					//here the download change is cleaned up after an error during download
					OpcForm.OPCLog.Info( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
						", DownloadModification : CLEAN sent successfully after prior error");
				}
			}
			return downloadChangeAccepted;

		}


		/// <summary>
		/// Uploads three files into the directory in the request value, in order SYM, UDAT and EZS.
		/// For each, a request with size 0 and offset 0 returns FileSize, then chunks of at most
		/// clientToServerMaxSize are fetched and appended. The result is written as
		/// &lt;module&gt;_IDS&lt;resource in 3 digits&gt;&lt;01, 02 or 03&gt;, so resource 7's
		/// symbols become '_IDS00701'. A file absent on the target is only warned about.
		/// </summary>
		private EnumResultCode ExecuteUploadFiles(IsaRequest theRequest)
		{
			bool transactionAborted = false;
			EnumResultCode opcResult = EnumResultCode.S_OK;
			EtcpUploadFilePacket theUploadMsg = new EtcpUploadFilePacket();
			ArrayList fileArrayList = new ArrayList();
			OpcForm.OPCLog.Info( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
				", Uploading Files from target");
			// get the destination directory
			string directoryName = (string)theRequest.Value.Data;
			// trim the string
			if(directoryName.Contains("\0"))
			{
				directoryName = directoryName.Replace("\0", "");
			}

			//-------------- SYMBOLS ------------------
			bool symbolsUploaded = true;
			// A refused size probe is taken to mean the target holds no such file.
			if(theUploadMsg.SendUploadFilePacket(myNetStream, netRd, resourceNumber, "SYM", 0, 0, notificationID)==false)
			{
				symbolsUploaded = false;
				OpcForm.OPCLog.Warn( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
					", UploadFilesRequest : No SYMBOLS file on target");
			}
			if(symbolsUploaded==true)
			{
				uint localOffset = 0;
				uint localFileSizeToDo = theUploadMsg.FileSize;
				uint localResponseSize = 0;
				// initialize the content of the byte array
				fileArrayList.Clear();

				while( (localFileSizeToDo > 0) && (transactionAborted==false) )
				{
					localResponseSize = localFileSizeToDo;
					if( localResponseSize > clientToServerMaxSize)
					{
						localResponseSize = clientToServerMaxSize;
					}
					// send "upld pkt" message
					if(!theUploadMsg.SendUploadFilePacket(myNetStream, netRd, resourceNumber,
						"SYM", localResponseSize, localOffset, notificationID))
					{
						transactionAborted = true;
						localFileSizeToDo = 0;
						OpcForm.OPCLog.Error( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
							", EtcpUploadFilePacket ERROR: " + theUploadMsg.RetCheck);
						opcResult = EnumResultCode.E_FAIL;
					}
					else
					{
						localFileSizeToDo -= localResponseSize;
						localOffset += localResponseSize;
						// append the reception to a byte array
						fileArrayList.AddRange(theUploadMsg.FileData);
					}
				}
				// update file once all the reception have been received
				if(symbolsUploaded==true && transactionAborted == false)
				{
					// write the received content to a file
					string symbolTableFileName = directoryName;
					symbolTableFileName += "\\";
					string tempString = this.moduleName;
					tempString += "_IDS";
					tempString += resourceNumber.ToString("D3");
					// added to prevent upload fail
					tempString += "01";
					symbolTableFileName += tempString;
					FileInfo fileInfo = new FileInfo(symbolTableFileName);
					// Create overwrites an existing file of the same name.
					FileStream theFileStreamOpen = fileInfo.Create();
					BinaryWriter binaryWriter = new BinaryWriter(theFileStreamOpen);
					// create a file with the content of the byte array
					byte[] byteArray = new byte[fileArrayList.Count];
					fileArrayList.CopyTo(byteArray);
					binaryWriter.Write(byteArray);
					binaryWriter.Close();
					OpcForm.OPCLog.Info( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
						", Uploaded successfully file : " + symbolTableFileName);
				}
			}

			// Only a chunk failure sets transactionAborted, so an absent SYM file still lets UDAT
			// and EZS be tried, while a failed chunk returns E_FAIL at once.
			if(transactionAborted==true)
			{
				return opcResult;
			}

			//-------------- USERS DATA ------------------
			bool udatUploaded = true;
			if(theUploadMsg.SendUploadFilePacket(myNetStream, netRd, resourceNumber, "UDAT", 0, 0, notificationID)==false)
			{
				udatUploaded = false;
				OpcForm.OPCLog.Warn( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
					", UploadFilesRequest : No USER DATA file on target");
			}
			if(udatUploaded==true)
			{
				uint localOffset = 0;
				uint localFileSizeToDo = theUploadMsg.FileSize;
				transactionAborted = false;
				uint localResponseSize = 0;
				// initialize the content of the byte array
				fileArrayList.Clear();

				while( (localFileSizeToDo > 0) && (transactionAborted==false) )
				{
					localResponseSize = localFileSizeToDo;
					if( localResponseSize > clientToServerMaxSize)
					{
						localResponseSize = clientToServerMaxSize;
					}
					// send "upld pkt" message
					if(!theUploadMsg.SendUploadFilePacket(myNetStream, netRd, resourceNumber,
						"UDAT", localResponseSize, localOffset, notificationID))
					{
						transactionAborted = true;
						localFileSizeToDo = 0;
						OpcForm.OPCLog.Error( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
							", EtcpUploadFilePacket ERROR: " + theUploadMsg.RetCheck);
						opcResult = EnumResultCode.E_FAIL;
					}
					else
					{
						localFileSizeToDo -= localResponseSize;
						localOffset += localResponseSize;
						// append the reception to a byte array
						fileArrayList.AddRange(theUploadMsg.FileData);
					}
				}
				// update file once all the reception have been received
				if(transactionAborted == false)
				{
					// write the received content to a file
					string symbolTableFileName = directoryName;
					symbolTableFileName += "\\";
					string tempString = this.moduleName;
					tempString += "_IDS";
					tempString += resourceNumber.ToString("D3");
					// added to prevent upload fail
					tempString += "02";
					symbolTableFileName += tempString;
					FileInfo fileInfo = new FileInfo(symbolTableFileName);
					FileStream theFileStreamOpen = fileInfo.Create();
					BinaryWriter binaryWriter = new BinaryWriter(theFileStreamOpen);
					// create a file with the content of the byte array
					byte[] byteArray = new byte[fileArrayList.Count];
					fileArrayList.CopyTo(byteArray);
					binaryWriter.Write(byteArray);
					binaryWriter.Close();
					OpcForm.OPCLog.Info( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
						", Uploaded successfully file : " + symbolTableFileName);
				}
			}

			if(transactionAborted==true)
			{
				return opcResult;
			}

			//-------------- EMBEDDED ZIPPED SOURCES FILE ------------------
			bool ezsUploaded = true;
			if(theUploadMsg.SendUploadFilePacket(myNetStream, netRd, resourceNumber, "EZS", 0, 0, notificationID)==false)
			{
				ezsUploaded = false;
				OpcForm.OPCLog.Warn( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
					", UploadFilesRequest : No EMBEDDED ZIPPED SOURCE file on target");
			}
			if(ezsUploaded==true)
			{
				uint localOffset = 0;
				uint localFileSizeToDo = theUploadMsg.FileSize;
				transactionAborted = false;
				uint localResponseSize = 0;
				// initialize the content of the byte array
				fileArrayList.Clear();

				while((localFileSizeToDo > 0) && (transactionAborted == false))
				{
					localResponseSize = localFileSizeToDo;
					if( localResponseSize > clientToServerMaxSize)
					{
						localResponseSize = clientToServerMaxSize;
					}
					// send "upld pkt" message
					if(!theUploadMsg.SendUploadFilePacket(myNetStream, netRd, resourceNumber,
						"EZS", localResponseSize, localOffset, notificationID))
					{
						transactionAborted = true;
						localFileSizeToDo = 0;
						OpcForm.OPCLog.Error( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
							", EtcpUploadFilePacket ERROR: " + theUploadMsg.RetCheck);
						opcResult = EnumResultCode.E_FAIL;
					}
					else
					{
						localFileSizeToDo -= localResponseSize;
						localOffset += localResponseSize;
						// append the reception to a byte array
						fileArrayList.AddRange(theUploadMsg.FileData);
					}
				}
				// update file once all the reception have been received
				if(transactionAborted == false)
				{
					// write the received content to a file
					string symbolTableFileName = directoryName;
					symbolTableFileName += "\\";
					string tempString = this.moduleName;
					tempString += "_IDS";
					tempString += resourceNumber.ToString("D3");
					// added to prevent upload fail
					tempString += "03";
					symbolTableFileName += tempString;
					FileInfo fileInfo = new FileInfo(symbolTableFileName);
					FileStream theFileStreamOpen = fileInfo.Create();
					BinaryWriter binaryWriter = new BinaryWriter(theFileStreamOpen);
					// create a file with the content of the byte array
					byte[] byteArray = new byte[fileArrayList.Count];
					fileArrayList.CopyTo(byteArray);
					binaryWriter.Write(byteArray);
					binaryWriter.Close();
					OpcForm.OPCLog.Info( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
						", Uploaded successfully file : " + symbolTableFileName);
				}
			}

			return opcResult;
		}


		/// <summary>
		/// Writes 0 to the resource mode variable to freeze it before a hot restore; returns false
		/// if the write was refused.
		/// </summary>
		private bool PutResourceToFrozenMode()
		{
			// create write request
			Hashtable theWriteRequest = new Hashtable();
			ReadWriteRequest setFreeze = new ReadWriteRequest(IsaVariableIXLSimpleType.IsaUsint);
			setFreeze.VA = ISA_SYSVA_RESMODE;
			setFreeze.ValueByte = 0;
			theWriteRequest.Add(setFreeze.VA, setFreeze);

			bool warning256 = false;
			if( (resCapabilities & 0x00000004) != 0)
				warning256 = true;

			// send a burst of write request messages
			if (myWriteRequest.SendRequest(myNetStream, netRd, theWriteRequest, warning256) == false)
			{
				OpcForm.OPCLog.Error("IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
					", PutResourceToFrozenMode : WRITE ERROR with the target: " + 
					myWriteRequest.RetCheck);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Writes IsaResModeRealTime to the same variable to resume running after a hot restore.
		/// </summary>
		private bool PutResourceToRealTimeMode()
		{
			// create write request
			Hashtable theWriteRequest = new Hashtable();
			ReadWriteRequest setFreeze = new ReadWriteRequest(IsaVariableIXLSimpleType.IsaUsint);
			setFreeze.VA = ISA_SYSVA_RESMODE;
			setFreeze.ValueByte = (byte)IsaResourceMode.IsaResModeRealTime;
			theWriteRequest.Add(setFreeze.VA, setFreeze);

			bool warning256 = false;
			if( (resCapabilities & 0x00000004) != 0)
				warning256 = true;

			// send a burst of write request messages
			if (myWriteRequest.SendRequest(myNetStream, netRd, theWriteRequest, warning256) == false)
			{
				OpcForm.OPCLog.Error("IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
					", PutResourceToRealTimeMode : WRITE ERROR with the target: " + 
					myWriteRequest.RetCheck);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Copies the OPC value into TheWriteRequest and returns true when it cannot be used. Plain
		/// values must already have the exact .NET type of their IXL type, such as Int32 for DINT;
		/// no conversion is made. Bit fields rewrite the whole register: the base comes from an
		/// earlier write to the same address in writeRequestList, else the cache, else 0, and only
		/// one bit changes.
		/// </summary>
		private bool EnterValueToWriteInRequest(IsaRequest theOpcRequest,
			ReadWriteRequest TheWriteRequest, Hashtable writeRequestList)
		{
			bool valueOutOfRange = false;
			if(theOpcRequest.AddressSpaceElement.isBitField)
			{
				// WARNING need to write the whole variable
				uint VA = theOpcRequest.AddressSpaceElement.IsaVarVa;
				byte posInBit = theOpcRequest.AddressSpaceElement.BitFieldPosition;
				// Worked case: bits 0 and 3 of a USINT cached as 0x10 in one batch. The first
				// write starts from the cache and gives 0x11; the second finds 0x11 in the table
				// and gives 0x19, so both bits reach the target.
				lock(this.ReadAnswerCache.AcquireLock())
				{
					//copy the full register
					switch(theOpcRequest.AddressSpaceElement.ElementOriginalType)
					{
						case IsaVariableIXLSimpleType.IsaSint:
							TheWriteRequest.ValueSbyte = 0;
							if(writeRequestList.Contains(VA)==true)
							{
								ReadWriteRequest theOtherBitfield = (ReadWriteRequest)writeRequestList[VA];
								TheWriteRequest.ValueSbyte = theOtherBitfield.ValueSbyte;
							}
							else if(this.ReadAnswerCache.IsInCacheVA(VA)==true)
							{
								TheWriteRequest.ValueSbyte = this.ReadAnswerCache[VA].ValueSbyte;
							}
							BitFieldValue theCurrentBitFieldSbyte = new BitFieldValue(TheWriteRequest.ValueSbyte);
							theCurrentBitFieldSbyte.WriteBit(posInBit, (bool)theOpcRequest.Value.Data);
							TheWriteRequest.ValueSbyte = theCurrentBitFieldSbyte.ValueSbyte;
							break;
						case IsaVariableIXLSimpleType.IsaUsint:
							TheWriteRequest.ValueByte = 0;
							if(writeRequestList.Contains(VA)==true)
							{
								ReadWriteRequest theOtherBitfield = (ReadWriteRequest)writeRequestList[VA];
								TheWriteRequest.ValueByte = theOtherBitfield.ValueByte;
							}
							else if(this.ReadAnswerCache.IsInCacheVA(VA)==true)
							{
								TheWriteRequest.ValueByte = this.ReadAnswerCache[VA].ValueByte;
							}
							BitFieldValue theCurrentBitFieldByte = new BitFieldValue(TheWriteRequest.ValueByte);
							theCurrentBitFieldByte.WriteBit(posInBit, (bool)theOpcRequest.Value.Data);
							TheWriteRequest.ValueByte = theCurrentBitFieldByte.ValueByte;
							break;
						case IsaVariableIXLSimpleType.IsaInt:
							TheWriteRequest.ValueInt16 = 0;
							if(writeRequestList.Contains(VA)==true)
							{
								ReadWriteRequest theOtherBitfield = (ReadWriteRequest)writeRequestList[VA];
								TheWriteRequest.ValueInt16 = theOtherBitfield.ValueInt16;
							}
							else if(this.ReadAnswerCache.IsInCacheVA(VA)==true)
							{
								TheWriteRequest.ValueInt16 = this.ReadAnswerCache[VA].ValueInt16;
							}
							BitFieldValue theCurrentBitFieldInt16 = new BitFieldValue(TheWriteRequest.ValueInt16);
							theCurrentBitFieldInt16.WriteBit(posInBit, (bool)theOpcRequest.Value.Data);
							TheWriteRequest.ValueInt16 = theCurrentBitFieldInt16.ValueInt16;
							break;
						case IsaVariableIXLSimpleType.IsaUint:
							TheWriteRequest.ValueUInt16 = 0;
							if(writeRequestList.Contains(VA)==true)
							{
								ReadWriteRequest theOtherBitfield = (ReadWriteRequest)writeRequestList[VA];
								TheWriteRequest.ValueUInt16 = theOtherBitfield.ValueUInt16;
							}
							else if(this.ReadAnswerCache.IsInCacheVA(VA)==true)
							{
								TheWriteRequest.ValueUInt16 = this.ReadAnswerCache[VA].ValueUInt16;
							}
							BitFieldValue theCurrentBitFieldUInt16 = new BitFieldValue(TheWriteRequest.ValueUInt16);
							theCurrentBitFieldUInt16.WriteBit(posInBit, (bool)theOpcRequest.Value.Data);
							TheWriteRequest.ValueUInt16 = theCurrentBitFieldUInt16.ValueUInt16;
							break;
						case IsaVariableIXLSimpleType.IsaDint:
							TheWriteRequest.ValueInt32 = 0;
							if(writeRequestList.Contains(VA)==true)
							{
								ReadWriteRequest theOtherBitfield = (ReadWriteRequest)writeRequestList[VA];
								TheWriteRequest.ValueInt32 = theOtherBitfield.ValueInt32;
							}
							else if(this.ReadAnswerCache.IsInCacheVA(VA)==true)
							{
								TheWriteRequest.ValueInt32 = this.ReadAnswerCache[VA].ValueInt32;
							}
							BitFieldValue theCurrentBitFieldInt32 = new BitFieldValue(TheWriteRequest.ValueInt32);
							theCurrentBitFieldInt32.WriteBit(posInBit, (bool)theOpcRequest.Value.Data);
							TheWriteRequest.ValueInt32 = theCurrentBitFieldInt32.ValueInt32;
							break;
						case IsaVariableIXLSimpleType.IsaUdint:
							TheWriteRequest.ValueUInt32 = 0;
							if(writeRequestList.Contains(VA)==true)
							{
								ReadWriteRequest theOtherBitfield = (ReadWriteRequest)writeRequestList[VA];
								TheWriteRequest.ValueUInt32 = theOtherBitfield.ValueUInt32;
							}
							else if(this.ReadAnswerCache.IsInCacheVA(VA)==true)
							{
								TheWriteRequest.ValueUInt32 = this.ReadAnswerCache[VA].ValueUInt32;
							}
							BitFieldValue theCurrentBitFieldUInt32 = new BitFieldValue(TheWriteRequest.ValueUInt32);
							theCurrentBitFieldUInt32.WriteBit(posInBit, (bool)theOpcRequest.Value.Data);
							TheWriteRequest.ValueUInt32 = theCurrentBitFieldUInt32.ValueUInt32;
							break;
						case IsaVariableIXLSimpleType.IsaLint:
							TheWriteRequest.ValueInt64 = 0;
							if(writeRequestList.Contains(VA)==true)
							{
								ReadWriteRequest theOtherBitfield = (ReadWriteRequest)writeRequestList[VA];
								TheWriteRequest.ValueInt64 = theOtherBitfield.ValueInt64;
							}
							else if(this.ReadAnswerCache.IsInCacheVA(VA)==true)
							{
								TheWriteRequest.ValueInt64 = this.ReadAnswerCache[VA].ValueInt64;
							}
							BitFieldValue theCurrentBitFieldInt64 = new BitFieldValue(TheWriteRequest.ValueInt64);
							theCurrentBitFieldInt64.WriteBit(posInBit, (bool)theOpcRequest.Value.Data);
							TheWriteRequest.ValueInt64 = theCurrentBitFieldInt64.ValueInt64;
							break;
						case IsaVariableIXLSimpleType.IsaUlint:
							TheWriteRequest.ValueUInt64 = 0;
							if(writeRequestList.Contains(VA)==true)
							{
								ReadWriteRequest theOtherBitfield = (ReadWriteRequest)writeRequestList[VA];
								TheWriteRequest.ValueUInt64 = theOtherBitfield.ValueUInt64;
							}
							else if(this.ReadAnswerCache.IsInCacheVA(VA)==true)
							{
								TheWriteRequest.ValueUInt64 = this.ReadAnswerCache[VA].ValueUInt64;
							}
							BitFieldValue theCurrentBitFieldUInt64 = new BitFieldValue(TheWriteRequest.ValueUInt64);
							theCurrentBitFieldUInt64.WriteBit(posInBit, (bool)theOpcRequest.Value.Data);
							TheWriteRequest.ValueUInt64 = theCurrentBitFieldUInt64.ValueUInt64;
							break;
						// Bit fields are only handled on integer containers; any other container
						// type fails the write.
						case IsaVariableIXLSimpleType.IsaBool:
						case IsaVariableIXLSimpleType.IsaTime:
						case IsaVariableIXLSimpleType.IsaReal:
						case IsaVariableIXLSimpleType.IsaString:
						case IsaVariableIXLSimpleType.IsaDate:
						case IsaVariableIXLSimpleType.IsaLreal:
						default:
							valueOutOfRange = true;
							break;
					}
				}
			}
			else
			{
				switch(theOpcRequest.AddressSpaceElement.IsaVarIXLSimpleType)
				{
					case IsaVariableIXLSimpleType.IsaBool:
						if(theOpcRequest.Value.Data is bool)
						{
							TheWriteRequest.ValueBool = (bool)theOpcRequest.Value.Data; 
						}
						else
						{
							valueOutOfRange = true;
						}
						break;
					case IsaVariableIXLSimpleType.IsaSint:
						if(theOpcRequest.Value.Data is sbyte)
						{
							TheWriteRequest.ValueSbyte = (sbyte)theOpcRequest.Value.Data;
						}
						else
						{
							valueOutOfRange = true;
						}
						break;
					case IsaVariableIXLSimpleType.IsaUsint:
						if(theOpcRequest.Value.Data is byte)
						{
							TheWriteRequest.ValueByte = (byte)theOpcRequest.Value.Data;
						}
						else
						{
							valueOutOfRange = true;
						}
						break;
					case IsaVariableIXLSimpleType.IsaInt:
						if(theOpcRequest.Value.Data is Int16)
						{
							TheWriteRequest.ValueInt16 = (Int16)theOpcRequest.Value.Data;
						}
						else
						{
							valueOutOfRange = true;
						}
						break;
					case IsaVariableIXLSimpleType.IsaUint:
						if(theOpcRequest.Value.Data is UInt16)
						{
							TheWriteRequest.ValueUInt16 = (UInt16)theOpcRequest.Value.Data;
						}
						else
						{
							valueOutOfRange = true;
						}
						break;
					case IsaVariableIXLSimpleType.IsaDint:
						if(theOpcRequest.Value.Data is Int32)
						{
							TheWriteRequest.ValueInt32 = (Int32)theOpcRequest.Value.Data;
						}
						else
						{
							valueOutOfRange = true;
						}
						break;
					case IsaVariableIXLSimpleType.IsaReal:
						if(theOpcRequest.Value.Data is float)
						{
							TheWriteRequest.ValueFloat = (float)theOpcRequest.Value.Data;
						}
						else
						{
							valueOutOfRange = true;
						}
						break;
					// TIME shares UDINT's UInt32 representation.
					case IsaVariableIXLSimpleType.IsaTime:
					case IsaVariableIXLSimpleType.IsaUdint:
						
						if(theOpcRequest.Value.Data is UInt32)
						{
							TheWriteRequest.ValueUInt32 = (UInt32)theOpcRequest.Value.Data;
						}
						else
						{
							valueOutOfRange = true;
						}
						break;
					// Dates are sent as whole seconds after TIME_T_REF and must lie between
					// TIME_T_REF and TIME_T_MAX. Example: one day after TIME_T_REF is 864000000000
					// ticks, and dividing by 10000000 gives 86400.
					case IsaVariableIXLSimpleType.IsaDate:
						if(theOpcRequest.Value.Data is DateTime)
						{
							DateTime currenDate = (DateTime)theOpcRequest.Value.Data;
							if((currenDate >= TIME_T_REF)&&
								(currenDate <= TIME_T_MAX))
							{
								long seconds_delta = currenDate.Ticks;
								seconds_delta -= TIME_T_REF.Ticks; // in 100 nanoseconds
								seconds_delta /= 10000000; // switch from 100 nanoseconds to seconds
								UInt32 packedTimeT = (UInt32)seconds_delta;
								TheWriteRequest.ValueUInt32 = packedTimeT;
							}
							else
							{
								valueOutOfRange = true;
							}
						}
						else
						{
							valueOutOfRange = true;
						}
						break;
					case IsaVariableIXLSimpleType.IsaLreal:
						if(theOpcRequest.Value.Data is double)
						{
							TheWriteRequest.ValueDouble = (double)theOpcRequest.Value.Data;
						}
						else
						{
							valueOutOfRange = true;
						}
						break;
					case IsaVariableIXLSimpleType.IsaLint:
						if(theOpcRequest.Value.Data is Int64)
						{
							TheWriteRequest.ValueInt64 = (Int64)theOpcRequest.Value.Data;
						}
						else
						{
							valueOutOfRange = true;
						}
						break;
					case IsaVariableIXLSimpleType.IsaUlint:
						if(theOpcRequest.Value.Data is UInt64)
						{
							TheWriteRequest.ValueUInt64 = (UInt64)theOpcRequest.Value.Data;
						}
						else
						{
							valueOutOfRange = true;
						}
						break;
					case IsaVariableIXLSimpleType.IsaString:
						if(theOpcRequest.Value.Data is string)
						{
							TheWriteRequest.ValueString = (string)theOpcRequest.Value.Data;
						}
						else
						{
							valueOutOfRange = true;
						}
						break;
					// Unlisted types leave the request unchanged and are not reported as out of
					// range.
					default:
						break;
				}
			}
			return valueOutOfRange;
		}


		/// <summary>
		/// <c>IsaComResThread</c> constructor : It uses the transport layer to send message to the target and gets OPCItem from the ArrayList.
		/// It also invalidate cache OPCItem or modify transactionType in the class OPCItemList.
		/// </summary>
		/// <param name="resName">The name of the resource : it used for debug message and it's matching with attachedResList member.</param>
		/// <param name="resNum">The number of the resource : it used for debug message.</param>
		/// <param name="inputReadRequest">This is the list of read requests.</param>
		/// <param name="inputRequest">This is a list of OPC request : the driver modifie the member 'status' according to the answer of the target.</param>
		/// <param name="outputReadAnswer">This is an output cache for read requests.(This class use only the 'value write' function)</param>
		/// <param name="minClientRefreshRate">the minimum scan time period of the OPC browser</param>
		public IsaComResThread(
			string resName,
			ushort resNum,
			ReadRequestList inputReadRequest,
			IsaComList inputRequest, 
			ReadRequestCache outputReadAnswer,
			int minClientRefreshRate, uint rdcc, bool isBigEndian, IsaComCmgThread theConfigCmgThread, ZalveLia.OPC.Globalization.ParamContainer theParams, Isa5Loader theSymbolsLoader)
		{
			//this member is used to decide if a module CRC change is logged as information or as error
			this.managementVariableActivate = theParams.ManagementVariable;
			// HalfMinuteUpdate compares the target's resource CRC against this starting value.
			this.resCrc = rdcc;
			//this member is used to decide if we need to display a message box if the Module CRC change at target
			this.hideMessageBox = theParams.HideMessageBox;

			//this member is used for debug
			this.resourceNumber = resNum;
			//this member is used to create IXL message with Resource UNID
			this.notificationID = resNum;
			//this member is used to know the state of the Resource
			resourceState = IsaResourceState.IsaResStateNotRunning;
			this.ReadAnswerCache = outputReadAnswer;
			// message duration statistics
			this.messageDurationTime = new DurationStats(100);

			this.minimumClientRefreshRate = minClientRefreshRate;

			this.mySymbolLoader = theSymbolsLoader;

			// inherited attributes
			string[] tempIPs = new string[2];
			// Both addresses, the port and the password come from the configuration thread and are
			// handed to the base class through InitValue.
			tempIPs[0] = theConfigCmgThread.PrimaryIP;
			tempIPs[1] = theConfigCmgThread.SecondaryIP;
			this.TcpPortNumber = theConfigCmgThread.TcpPortNumber;
			string thePass = theConfigCmgThread.Password;
			this.InitValue(resName, tempIPs, inputRequest, thePass);
			this.opcReadRequestVarList = inputReadRequest;

			this.targetIsBigEndian = isBigEndian;
			this.myCmgThread = theConfigCmgThread;

			// IXL objects
			myRxHeader = new EtcpCommonHeader(this.notificationID);
			// The header object above takes notificationID, so notificationID must be set before
			// it, as done earlier.
			myRxGeneric = new EtcpGenericAnswerBody();
		}



		// thread main execute()
		protected override void Run()
		{		
			// set high priority
			myComThread.Priority = ThreadPriority.AboveNormal;
			// Thread body. Each pass of the outer loop is one connection: TCP connect, dialog
			// start, the serving loop, then teardown in finally. It repeats until StopThread is
			// set.
			OpcForm.OPCLog.Info( "IsaComResThread: STARTED, IP:" + hostName + " Res:" + resourceNumber);
			// MutexThreadEnd is held for the thread's whole life and released only after the outer
			// loop ends, so another thread can wait on it to learn that this one has stopped.
			opcRequestVarList.MutexThreadEnd.WaitOne();

			IsaRequest theOpcRequest = null;
			DateTime timeStamp;
			DateTime timeStampRefresh;
			TimeSpan tempTimeDiff;
			bool firstHotUpdate = true;
			this.targetRunning = false;

			bool connectionLostAndConnectSecondaryIP = false;

			while(this.opcRequestVarList.StopThread==false)
			{
				// Fresh request objects for each connection, disposed in finally when it ends.
				myReadRequest = new EtcpReadRequest(this.notificationID);
				myWriteRequest = new EtcpWriteRequest(this.notificationID);

				// ok the target should be connected but not the dialog
				// so do it inside the loop 
				this.targetRunning = ConnectToCommunicationChannel();

				if(this.targetRunning==true)
				{
					if(this.usingSecondaryIP==true)
					{
						OpcForm.OPCLog.Info( "IsaComResThread: CONNECTED to secondary address, IP:" + hostName +
							" Res:" + resourceNumber + ", Port:" + tcpPortNumber +
							", Socket:" + ixlClient.Client.Handle);
					}
					else
					{
						OpcForm.OPCLog.Info( "IsaComResThread: CONNECTED to primary address, IP:" + hostName +
							" Res:" + resourceNumber + ", Port:" + tcpPortNumber +
							", Socket:" + ixlClient.Client.Handle);
					}
				}
				else
				{
					if(this.usingSecondaryIP==true)
					{
						OpcForm.OPCLog.Error( "IsaComResThread: Res: " + resourceNumber + ", COULD NOT CONNECT to secondary IP address: " + this.secondaryIP + 
							", Port:" + this.tcpPortNumber);
					}
					else
					{
						OpcForm.OPCLog.Error( "IsaComResThread: Res: " + resourceNumber + ", COULD NOT CONNECT to primary IP address: " + this.primaryIP + 
							", Port:" + this.tcpPortNumber);
					}
					// A failed connect asks for an address switch only when redundancy is enabled,
					// a secondary address exists and the configuration thread is not already
					// directing use of the secondary address.
					if( (myCmgThread.ConnectToSecondaryIP==false) &&
						(myCmgThread.RedondancyEnabled==true) &&
						(this.isSecondaryIP==true))
					{
						connectionLostAndConnectSecondaryIP = true;
					}
				}
				try
				{
					// The dialog is opened only after the TCP connect succeeded, and its result
					// replaces targetRunning.
					if(targetRunning == true)
					{
						targetRunning = ConnectToLogicalModule();
					}

					timeStamp = DateTime.UtcNow;
					// Serving loop: each iteration handles one queued command, or one read burst,
					// or sleeps. Commands always take priority over reads.
					do
					{
						timeStampRefresh = DateTime.UtcNow;
						// for statistics
						if(this.opcRequestVarList.Count > 0)
						{
							// With 1001 queued commands the overload error is logged once; it can
							// be logged again only after the queue has dropped below 500.
							if( (this.isOtherRequestQueueTooBig==false)
								&& (this.opcRequestVarList.Count > MAX_FOR_QUEUE_TOO_BIG) )
							{
								OpcForm.OPCLog.Error( "IsaComResThread: IP:" + hostName + " RES:" + resourceNumber +
									", Exceeding polling rate capacity, queue size = " + this.opcRequestVarList.Count);
								this.isOtherRequestQueueTooBig=true;
							}
							else if(this.opcRequestVarList.Count < HYSTERESIS_FOR_QUEUE_TOO_BIG)
							{
								this.isOtherRequestQueueTooBig=false;
							}
							// for stop thread
							theOpcRequest = this.opcRequestVarList[0];
							ExecuteIsaRequest(theOpcRequest);
							this.totalRequestCount++;
						}
						else if(this.opcReadRequestVarList.Count > 0)
						{
							int variableCountInPacket = 1;
							bool stillReadListOk = false;
							ReadWriteRequest firstRequest = this.opcReadRequestVarList[0];
							// The special VA 0xFB005B7A is not read: it triggers RefreshLockFlag,
							// which sets the cache's IsLocked flags, then LockTimestamp is
							// recorded and the entry's pending flag cleared.
							if(firstRequest.VA == 0xFB005B7A) // see ResManager.cs
							{
								OpcForm.OPCLog.Debug("IsaComResThread: Getting list of LOCK");
								// this request will update the isLocked value in the cache
								RefreshLockFlag();
								this.opcReadRequestVarList.LockTimestamp = DateTime.UtcNow;
								this.opcReadRequestVarList.RemoveAt(0);
								firstRequest.IsRequestPending = false;
							}
							else
							{
								bool stillReadRequestToDo = false;
								// When a packet was closed by the size limit, more packets follow
								// at once. Their count comes from the cache size: 100 cached
								// variables at 30 per packet give (100-30)/30 = 2, plus 1 for the
								// remainder of 100 % 30, so up to 3 more packets.
								stillReadListOk = ExecuteReadRequest(ref variableCountInPacket, ref stillReadRequestToDo);
								this.totalVariableCount = this.readVariableCount + this.writeVariableCount;
								this.totalRequestCount++;
								if(stillReadListOk)
								{
									if(stillReadRequestToDo)
									{
										int nextRead = this.ReadAnswerCache.CacheSize()-variableCountInPacket;
										nextRead = nextRead/variableCountInPacket;
										if(this.ReadAnswerCache.CacheSize()%variableCountInPacket != 0)
										{
											nextRead++;
										}
										while( (nextRead>0) && (stillReadRequestToDo==true) )
										{
											ExecuteReadRequest(ref variableCountInPacket, ref stillReadRequestToDo);
											nextRead--;
											this.totalVariableCount = this.readVariableCount + this.writeVariableCount;
											this.totalRequestCount++;
										}
									}
								}
							}
						}
						else
						{
							// wait for the next request
							Thread.Sleep(this.minimumClientRefreshRate);
						}
						// check time elapse every half minute or as soon as resource is running
						tempTimeDiff = timeStampRefresh - timeStamp;
						// HalfMinuteUpdate runs at least every 29 seconds, and as soon as the
						// resource is first seen running after the thread started; while the state
						// is NotRunning it is not called.
						if( (tempTimeDiff.TotalSeconds >= 29) || (firstHotUpdate==true) )
						{
							if(resourceState!=IsaResourceState.IsaResStateNotRunning)
							{
								firstHotUpdate = false;
								HalfMinuteUpdate();
								timeStamp = DateTime.UtcNow;
							}
						}
						// If the configuration thread switched address, this connection is ended
						// so that finally switches too.
						if(myCmgThread.CmgUsingSecondaryIP!=this.usingSecondaryIP)
						{
							connectionLostAndConnectSecondaryIP = true;
						}
					}
					// only one request is executed, but before pick up another request we need to check
					// if the connection has not been broken
					// the commResThread should be ended if the target has been stopped
					while(this.opcRequestVarList.StopThread==false &&
						connectionLostAndConnectSecondaryIP==false &&
						targetRunning==true &&
						(this.resourceState!=IsaResourceState.IsaResStateNotRunning ||
						this.opcRequestVarList.Count!=0 || this.opcReadRequestVarList.Count!=0));
					// The loop ends on a stop request, an address switch, a lost target, or a
					// NotRunning resource with both queues empty. While still connected the reason
					// is logged and a stop-dialog is sent before finally closes the socket.
					if(this.TargetRunning==true)
					{
						if(this.opcRequestVarList.StopThread==true)
						{
							OpcForm.OPCLog.Info( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
								", Disconnecting, thread has been stopped");
						}
						// case when the loop has been exited because a config ip change occured
						else if(connectionLostAndConnectSecondaryIP==true)
						{
							OpcForm.OPCLog.Info( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
								", Disconnecting, must use alternate IP address");
						}
						else if(this.resourceState==IsaResourceState.IsaResStateNotRunning)
						{
							OpcForm.OPCLog.Info( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
								", Disconnecting, resource not running");
						}
						if(SendStopDialogRequest(this.myNetStream, this.netRd)==true)
						{
							OpcForm.OPCLog.Info( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
								", STOP DIALOG sent successfully");
						}
					}
					else
					{
						OpcForm.OPCLog.Info( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
							", Disconnecting, target no longer running");
					}
				}
				catch (ThreadAbortException e)
				{
					// An abort also stops the outer loop; finally still closes the connection.
					this.opcRequestVarList.StopThread=true;
					int nagnag = e.GetHashCode();
					OpcForm.OPCLog.Info( "IsaComResThread: IP:" + hostName + ", Aborted Thread Occured");
				}
				catch (SocketException exception)
				{
					// Socket, I/O and other exceptions all end the connection. The last command
					// taken from the queue, if any, is answered with its cached value at
					// BAD_COMM_FAILURE, and the same redundancy test as a failed connect decides
					// whether to switch address.
					OpcForm.OPCLog.Error( "IsaComResThread: SocketException: IP: " + hostName +
						" Res: " + resourceNumber + " :: " + exception.ToString());
					// otherwise it remains at value !=0;
					if(theOpcRequest != null)
					{
						ReadWriteRequest valueCache = this.GetValueFromCache(theOpcRequest);
						valueCache.Quality = EnumQuality.BAD_COMM_FAILURE;
						this.GiveAnAnswerToOpcServer(theOpcRequest, valueCache);
					}
					targetRunning = false;
					if( (myCmgThread.ConnectToSecondaryIP==false) &&
						(myCmgThread.RedondancyEnabled==true) &&
						(this.isSecondaryIP==true))
					{
						connectionLostAndConnectSecondaryIP = true;
					}
				}
				catch (IOException exc)
				{
					int nagnag = exc.GetHashCode();
					// otherwise it remains at value !=0;
					if(theOpcRequest != null)
					{
						ReadWriteRequest valueCache = this.GetValueFromCache(theOpcRequest);
						valueCache.Quality = EnumQuality.BAD_COMM_FAILURE;
						this.GiveAnAnswerToOpcServer(theOpcRequest, valueCache);
					}
					targetRunning = false;
					if( (myCmgThread.ConnectToSecondaryIP==false) &&
						(myCmgThread.RedondancyEnabled==true) &&
						(this.isSecondaryIP==true))
					{
						connectionLostAndConnectSecondaryIP = true;
					}
				}
				catch (Exception exc)
				{
					OpcForm.OPCLog.Error( "IsaComResThread: Generic Exception: IP:" + hostName +
						" Res: " + resourceNumber + " :: " + exc.ToString());
					// otherwise it remains at value !=0;
					if(theOpcRequest != null)
					{
						ReadWriteRequest valueCache = this.GetValueFromCache(theOpcRequest);
						valueCache.Quality = EnumQuality.BAD_COMM_FAILURE;
						this.GiveAnAnswerToOpcServer(theOpcRequest, valueCache);
					}
					targetRunning = false;
					if( (myCmgThread.ConnectToSecondaryIP==false) &&
						(myCmgThread.RedondancyEnabled==true) &&
						(this.isSecondaryIP==true))
					{
						connectionLostAndConnectSecondaryIP = true;
					}
					//create a mini dump to understand why
					OpcCrashDump.CreateMiniDump(this.ToString());
				}
				finally
				{
					// Unless stopping: log why, swap hostName between primary and secondary when a
					// switch was requested and a secondary exists, then wait 1 second before the
					// next attempt.
					if(this.opcRequestVarList.StopThread==false)
					{
						if( targetRunning==false || connectionLostAndConnectSecondaryIP==true)
						{
							if(this.TargetRunning==false)
							{
								OpcForm.OPCLog.Error( "IsaComResThread: IP:" + hostName + ", Connection lost");
							}
							if(connectionLostAndConnectSecondaryIP==true)
							{
								OpcForm.OPCLog.Warn( "IsaComResThread: IP:" + hostName + ", Will change IP address");
							}
							// the switch is done only if a secondary IP address is configured
							if(this.isSecondaryIP==true)
							{
								if(connectionLostAndConnectSecondaryIP==true)
								{
									if(this.usingSecondaryIP==true)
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
							}
						}
						else
						{
							OpcForm.OPCLog.Error( "IsaComResThread: Resource not running, will try start dialog in 1 second... Res: " +
								resourceNumber);
						}
						Thread.Sleep(1000);
					}

					// State is reset for the next connection: command status IDLE, resource
					// NotRunning, flags cleared, and every connection object closed and nulled.
					this.opcRequestVarList.CommandStatus = ThreadCommandStatus.IDLE;
					// reset flags
					resourceState = IsaResourceState.IsaResStateNotRunning;
					targetRunning = false;
					connectionLostAndConnectSecondaryIP = false;
					// close connection
					if(myNetStream!=null)
					{
						myNetStream.Close();
						myNetStream = null;
					}
					if(ixlClient!=null)
					{
						ixlClient.Close();
						ixlClient = null;
					}
					if(netRd!= null)
					{
						netRd.Close();
						netRd = null;
					}
					if(myWriteRequest!=null)
					{
						myWriteRequest.Dispose();
						this.myWriteRequest = null;
					}
					if(myReadRequest!=null)
					{
						myReadRequest.Dispose();
						this.myReadRequest = null;
					}
				}
			}
			opcRequestVarList.MutexThreadEnd.ReleaseMutex();
			OpcForm.OPCLog.Debug( "IsaComResThread: STOPPED,  IP:" + hostName + " Res:" + resourceNumber);
		}


		/// <summary>
		/// Opens the TCP link to hostName and reads the target's connect answer. BeginConnect is
		/// polled every 10 ms until complete; an unconnected socket returns false without
		/// EndConnect. Timeouts are the base constants multiplied by IxlmTimeoutFactor. The answer
		/// header must carry EtcpAnswerCode plus IsaConnect; any exception is logged and returns
		/// false.
		/// </summary>
		public override bool ConnectToCommunicationChannel()
		{
			try
			{
				ixlClient = new TcpClient();				
				IAsyncResult thereResult;
				thereResult = ixlClient.BeginConnect(hostName, this.TcpPortNumber, null, null);
				while(thereResult.IsCompleted==false)
				{
					System.Threading.Thread.Sleep(10);
				}
				if(ixlClient.Connected==false)
				{
					return false;
				}
				ixlClient.EndConnect(thereResult);

				myNetStream = ixlClient.GetStream();
				netRd = new BinaryReader(myNetStream);
	
				// With a factor of 3, a base receive timeout of 2000 ms would become 6000 ms; the
				// send timeout is scaled the same way.
				ixlClient.ReceiveTimeout= CONNECTION_RECEIVE_TIMEOUT;
				ixlClient.ReceiveTimeout*=opcRequestVarList.IxlmTimeoutFactor;
				OpcForm.OPCLog.Info( "IsaComResThread:  IP:" + hostName + " Res:" + resourceNumber + 
					", RX Time-out = " + ixlClient.ReceiveTimeout + " (ms)");

				ixlClient.SendTimeout = CONNECTION_TRANSMIT_TIMEOUT;
				ixlClient.SendTimeout*=opcRequestVarList.IxlmTimeoutFactor;
				OpcForm.OPCLog.Info( "IsaComResThread:  IP:" + hostName + " Res:" + resourceNumber + 
					", TX Time-out = " + ixlClient.SendTimeout + " (ms)");

				myRxConnect = new EtcpConnectAnswerFrame();
				myRxConnect.ReadBodyFromNet(netRd);
				// read answer header and check command code and return code
				myRxHeader.ReadHeaderFromNet(netRd);
				if (myRxHeader.CommandCode != (EtcpAnswerCode +
					(byte)EtcpRequestCode.IsaConnect))
				{					
					OpcForm.OPCLog.Error( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
						", Could not connect to the target");
					return false;
				}
				myRxGeneric.ReadBodyFromNet(netRd);
		
				return true;
			}
			catch(SocketException exception)
			{
				OpcForm.OPCLog.Info( "IsaComResThread: SocketException :" + exception.ToString());
				string excMessage = exception.Message;
				return false;
			}
			catch(Exception exception)
			{
				OpcForm.OPCLog.Info( "IsaComResThread: Exception :" + exception.ToString());
				string excMessage = exception.Message;
				return false;
			}
		}

		/// <summary>
		/// Opens the IXL dialog and collects what the rest of the class depends on, in order: start
		/// dialog with the connect answer's DialogVersion, password check if one is set, resource
		/// state, capabilities, RDCC and buffer sizes. A failed state query is only logged; every
		/// other failure returns false, which ends Run's serving loop and drops the connection.
		/// </summary>
		public override bool ConnectToLogicalModule()
		{
			if(SendStartDialogRequest(this.myNetStream, this.netRd, this.resourceNumber, myRxConnect.DialogVersion)==true)
			{
				OpcForm.OPCLog.Info( "IsaComResThread: START DIALOG sent successfully, IP:" + hostName + " Res:" + resourceNumber);
			}
			else
			{
				OpcForm.OPCLog.Info( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
					", COULD NOT start a dialog");
				return false;
			}

			// if password, just store so that next message will be correct
			if(password.Length!=0)
			{
				// A non-empty password is sent once after the dialog start; a refusal ends the
				// dialog setup.
				EtcpPasswordCheck theAnswer = new EtcpPasswordCheck();
				if(theAnswer.SendPasswordCheck(myNetStream, netRd, password, notificationID)==false)
				{
					OpcForm.OPCLog.Error( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
						" Target is password protected, password set ERROR");
					return false;
				}
				else
				{
					OpcForm.OPCLog.Info( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
						" Target is password protected, password set OK");
				}
			}
			else
			{
				OpcForm.OPCLog.Info( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
					" Target is NOT password protected");
			}
			EtcpResourceGetState theNextAnswer = new EtcpResourceGetState();
			// The state read here decides whether reads and commands are accepted on this
			// connection.
			if(theNextAnswer.SendResourceGetState(myNetStream, netRd, notificationID)==false)
			{
				OpcForm.OPCLog.Error( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
					", Could not get RESOURCE STATE");
			}
			else
			{
				resourceState = theNextAnswer.ResourceState;
				OpcForm.OPCLog.Info( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
					", Resource State = " + resourceState);
			}
			EtcpResourceGetCapabilities theCapabilitiesAnswer = new EtcpResourceGetCapabilities();
			if(theCapabilitiesAnswer.SendResourceGetCapabilities(myNetStream, netRd, notificationID) == false)
			{
				OpcForm.OPCLog.Error("IsaComResThread: IP:" + hostName + " Res:" + resourceNumber + 
					", Get resource CAPABILITIES ERROR: " + theCapabilitiesAnswer.RetCheck);
				return false;
			}
			resVerMajor = theCapabilitiesAnswer.ResourceVersionMajor;
			resVerMinor = theCapabilitiesAnswer.ResourceVersionMinor;
			// keep OPC server info on resource capabilities
			resCapabilities = theCapabilitiesAnswer.ResourceCapabilities;
			// Capabilities are shared with the configuration thread, which ExecuteSetCycleTime
			// reads back through ResCapabilitiesGotten and ResCapabilities.
			myCmgThread.ResCapabilities = resCapabilities;
			myCmgThread.ResCapabilitiesGotten = true;
			OpcForm.OPCLog.Info("IsaComResThread:  IP:" + this.hostName + " Res:" + this.resourceNumber +
				", Resource Major Version = " + resVerMajor + ", Minor Version = " + resVerMinor + ", Capabilities = 0x" + resCapabilities.ToString("X"));
			LogResourceCapabilities(resourceNumber, resCapabilities);

			EtcpResourceGetRdcc theAnswerRdcc = new EtcpResourceGetRdcc();
			if(theAnswerRdcc.SendResourceGetRdcc(myNetStream, netRd, notificationID)==false)
			{
				OpcForm.OPCLog.Error( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
					", Get resource RDCC ERROR: " + theAnswerRdcc.RetCheck);
				return false;
			}
			resRdcc = theAnswerRdcc.ResourceRdcc;
			OpcForm.OPCLog.Info("IsaComResThread:  IP:" + this.hostName + " Res:" + this.resourceNumber +
				", Resource RDCC = " + resRdcc);

			//set buffer size as supposed when resource is TIC, TIC PRO...
			this.serverToClientMaxSize = DEFAULT_SERVER_TO_CLIENT_SIZE;
			this.clientToServerMaxSize = DEFAULT_CLIENT_TO_SERVER_SIZE;
			// Only targets above RDCC_TIC_4 are asked for their buffer sizes; older ones keep the
			// defaults.
			if(resRdcc > (int)EnumRdcc.RDCC_TIC_4)
			{
				EtcpGetIxlBufferSize theBufferRequest = new EtcpGetIxlBufferSize();
				if(theBufferRequest.SendGetIxlBufferSize(myNetStream, netRd, notificationID) == false)
				{
					OpcForm.OPCLog.Error( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
						", GetIxlBufferSize ERROR: " + theBufferRequest.RetCheck);
					return false;
				}
				this.serverToClientMaxSize = theBufferRequest.ServerToClientBufferSize;
				this.clientToServerMaxSize = theBufferRequest.ClientToServerBufferSize;
			}
			OpcForm.OPCLog.Info("IsaComResThread:  IP:" + this.hostName + " Res:" + this.resourceNumber +
				", Target buffer size: server to client = " + serverToClientMaxSize + ", client to server = " + clientToServerMaxSize);
			// force these sizes because of currently crashing targets
			if(this.serverToClientMaxSize > 50)
			{
				// 50 bytes are taken off each size larger than 50, so a reported 1024 becomes 974;
				// read and write packing and download chunking then use the reduced values.
				this.serverToClientMaxSize-= 50;
			}
			if(this.clientToServerMaxSize > 50)
			{
				this.clientToServerMaxSize-= 50;
	 		}
			// The lock-list pager needs the final server-to-client size, so it is created last.
			this.myGetLockList = new EtcpLockGetList(this.serverToClientMaxSize);
			return true;
		}

		/// <summary>
		/// Runs on its own thread so the modal box does not block communication; clearing
		/// isMsgBoxDisplayed after it closes lets a later CRC change show a new box.
		/// </summary>
		public void DisplayMessageBox()
		{
			System.Windows.Forms.MessageBox.Show(
				"Resource " + resourceNumber + " has changed.\n\nIn order to reflect these changes when browsing variables, you need to close the OPC client, then wait 10 seconds before restarting it.");
			this.isMsgBoxDisplayed = false;
			return ;
		}

		/// <summary>
		/// Periodic housekeeping called from Run: rolls per-minute statistics every second call,
		/// refreshes the resource state, and while Started compares the resource CRC with resCrc.
		/// On a change it may show a message box, sets resourceCrcMismatch, adopts the new CRC, and
		/// reloads symbols with the same cache-invalidation handshake as ExecuteLoadSymbols.
		/// </summary>
		private void HalfMinuteUpdate()
		{
			//update stats counters
			this.halfMinuteCounter++;
			// every minute update
			if((this.halfMinuteCounter%2==0)&&(this.halfMinuteCounter!=0))
			{
				this.messageDurationTime.SetMinuteUpdater();
			}
			// test for resource state
			EtcpResourceGetState theAnswer = new EtcpResourceGetState();
			if(theAnswer.SendResourceGetState(myNetStream, netRd, notificationID)==false)
			{
				OpcForm.OPCLog.Error( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
					", Could not get RESOURCE STATE");
			}
			else
			{
				IsaResourceState lastState = resourceState;
				resourceState = theAnswer.ResourceState;
				if(resourceState != lastState)
				{
					OpcForm.OPCLog.Info( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
						", New Resource State = " + resourceState);
				}
			}

			// test for resource crc
			if(this.resourceState==IsaResourceState.IsaResStateStarted)
			{
				EtcpResourceGetInfo theAnswerInfo = new EtcpResourceGetInfo();
				if(theAnswerInfo.SendResourceGetInfo(this.myNetStream, this.netRd, this.resourceNumber, notificationID)==false)
				{
					OpcForm.OPCLog.Error( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
						", Could not get RESOURCE INFO");
					return ;
				}
				// Equal CRCs end the update; the log shows the module CRC while the comparison
				// uses the resource CRC.
				if(theAnswerInfo.ResourceCrc == this.resCrc)
				{
					OpcForm.OPCLog.Debug( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
						" Unchanged Resource Module CRC = 0x" + theAnswerInfo.ModuleCrc.ToString("X"));
					return ;
				}
				// display the message box
				if(!this.hideMessageBox && !this.isMsgBoxDisplayed)
				{
					this.isMsgBoxDisplayed = true;
					System.Threading.Thread theThread = new System.Threading.Thread(new ThreadStart(this.DisplayMessageBox));    
					theThread.Start();
				}
				if(this.managementVariableActivate)
				{
					OpcForm.OPCLog.Info( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
						" Module CRC have changed, symbol will be reloaded for this resource" );
				}
				else
				{
					OpcForm.OPCLog.Error( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
						" Module CRC have changed, symbol will be reloaded for this resource" );
				}

				this.resourceCrcMismatch = true;
				// resCrc is replaced before the reload, so even if the reload is skipped this
				// change is not handled again on the next pass.
				this.resCrc = theAnswerInfo.ResourceCrc;
				bool downloadSymbolAllowed = true;
				if(this.ReadAnswerCache.CacheInUsage==true)
				{
					// regular pass to invalidate cache
					this.ReadAnswerCache.CacheIsInvalid = true;
					DateTime startTime = DateTime.UtcNow;
					TimeSpan waitingTime = DateTime.UtcNow - startTime;
					while((this.ReadAnswerCache.CacheInvalidityAck==false)
						&&(waitingTime.TotalSeconds<5))
					{
						//wait for a delay, to let the opc browser time to view this new size
						Thread.Sleep(this.minimumClientRefreshRate);
						waitingTime = DateTime.UtcNow - startTime;
					}
					if(this.ReadAnswerCache.CacheInvalidityAck==true)
					{
						OpcForm.OPCLog.Info("IsaComResThread: Res:" + resourceNumber + ", Cache invalidation acknowledged");
					}
					else
					{
						downloadSymbolAllowed = false;
						OpcForm.OPCLog.Error("IsaComResThread: Res:" + resourceNumber + ", Cache invalidation not acknowledged error");
					}
				}
				if(downloadSymbolAllowed==true)
				{
					lock(this.mySymbolLoader.AcquireLock())
					{
						this.mySymbolLoader.ReloadSymbolTableOfResource(this.hostName, this.resourceNumber);
					}
					this.ReadAnswerCache.ResetCache();

					this.ReadAnswerCache.CacheIsInvalid = false;
					this.ReadAnswerCache.CacheInvalidityAck = false;
				}
			}
		}

		/// <summary>
		/// Fetches the target's lock list in pages and sets IsLocked on every cached entry: true
		/// when its VA is listed, false otherwise. Paging stops on an empty page or once the start
		/// index reaches the total, so a total of 30 in pages of 12 fetches from 0, 12 and 24. A
		/// failed page stops paging and the flags are applied from what was gathered.
		/// </summary>
		private void RefreshLockFlag()
		{
			Hashtable lockList = new Hashtable();
			ushort lockCountNext = this.myGetLockList.LockMaxCountInList;
			ushort beginIndexNext = 0;
			while(lockCountNext > 0)
			{
				if(this.myGetLockList.SendLockGetList(this.myNetStream, this.netRd, beginIndexNext, this.notificationID)==false)
				{
					OpcForm.OPCLog.Error( "IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
						", Could not get BREAKPOINT LIST");
					lockCountNext = 0;
				}
				else
				{
					ushort lockCountInList = this.myGetLockList.LockCountInList;
					while(lockCountInList>0)
					{
						// Hashtable.Add throws on a duplicate address, which would reach Run's
						// exception handling.
						lockList.Add(this.myGetLockList.NextLock, 0);
						lockCountInList--;
					}
					beginIndexNext += this.myGetLockList.LockCountInList;
					lockCountNext = (this.myGetLockList.LockCountInList==0 || this.myGetLockList.LockTotalCount<=beginIndexNext) ? (ushort)0 : (ushort)(this.myGetLockList.LockTotalCount-beginIndexNext);
				}
			}
			// now check that variable are lock or not
			ICollection valuesCollection = this.ReadAnswerCache.Collection; 
			foreach(ReadWriteRequest TheCachedRequest in valuesCollection) 
			{
				if(lockList.Contains(TheCachedRequest.VA))
				{
					TheCachedRequest.IsLocked = true;
				}
				else
				{
					TheCachedRequest.IsLocked = false;
				}
			}
		}


		/// <summary>
		/// Estimated bytes a write adds to the packet: 9 plus the value size, so 10 for BOOL, SINT
		/// and USINT, 11 for INT and UINT, 13 for 32-bit types and 17 for 64-bit types. Strings
		/// count their length plus 12, so 'abc' adds 15. Unknown types add 0.
		/// </summary>
		private uint GetVariableBlockSize(IsaRequest theRequest)
		{
			switch(theRequest.AddressSpaceElement.IsaVarIXLSimpleType)
			{
				case IsaVariableIXLSimpleType.IsaBool:
				case IsaVariableIXLSimpleType.IsaSint:
				case IsaVariableIXLSimpleType.IsaUsint:
					return 10;
				case IsaVariableIXLSimpleType.IsaInt:
				case IsaVariableIXLSimpleType.IsaUint:
					return 11;
				case IsaVariableIXLSimpleType.IsaDint:
				case IsaVariableIXLSimpleType.IsaTime:
				case IsaVariableIXLSimpleType.IsaReal:
				case IsaVariableIXLSimpleType.IsaUdint:
				case IsaVariableIXLSimpleType.IsaDate:
					return 13;
				case IsaVariableIXLSimpleType.IsaLint:
				case IsaVariableIXLSimpleType.IsaUlint:
				case IsaVariableIXLSimpleType.IsaLreal:
					return 17;
				case IsaVariableIXLSimpleType.IsaString:
					// The string comes from the request value, so a value of another type throws
					// here.
					string stringToWrite = (string)theRequest.Value.Data;
					//12 variable size should be added, beware that the cache won't be updated all for this variable..
					return (uint)(stringToWrite.Length+12);
				default:
					return 0;
			}
		}

		/// <summary>
		/// Gives the value used to answer a request without reading: VA 0 yields a new entry with
		/// BAD_CONFIG_ERROR, a cached address yields the cache's entry, and any other address a new
		/// UNCERTAIN_LAST_USABLE entry. New entries get the current time, no pending flag and a
		/// size of at least 4 bytes.
		/// </summary>
		private ReadWriteRequest GetValueFromCache(IsaRequest nextRequest)
		{
			IsaVariableIXLSimpleType tempReadType = nextRequest.AddressSpaceElement.IsaVarIXLSimpleType;
			byte posInBit = nextRequest.AddressSpaceElement.BitFieldPosition;
			ReadWriteRequest dataInCache;
			uint VA = nextRequest.AddressSpaceElement.IsaVarVa;
			// test for null variables
			if(VA == 0)
			{
				if(nextRequest.AddressSpaceElement.isBitField)
				{
					dataInCache = new ReadWriteRequest(nextRequest.AddressSpaceElement.ElementOriginalType);
					dataInCache.Quality = EnumQuality.BAD_CONFIG_ERROR;
				}
				else
				{
					dataInCache = new ReadWriteRequest(nextRequest.AddressSpaceElement.IsaVarIXLSimpleType);
					dataInCache.Quality = EnumQuality.BAD_CONFIG_ERROR;
				}
				dataInCache.Timestamp = DateTime.UtcNow;
				dataInCache.IsRequestPending = false;
				dataInCache.Size = nextRequest.AddressSpaceElement.IsaVarSize;
				if(dataInCache.Size < 4) dataInCache.Size = 4;
			}
			else if(this.ReadAnswerCache.IsInCacheVA(VA)==true)
			{
				dataInCache = this.ReadAnswerCache[VA];
			}
			else
			{
				if(nextRequest.AddressSpaceElement.isBitField)
				{
					dataInCache = new ReadWriteRequest(nextRequest.AddressSpaceElement.ElementOriginalType);
				}
				else
				{
					dataInCache = new ReadWriteRequest(nextRequest.AddressSpaceElement.IsaVarIXLSimpleType);
				}
				dataInCache.VA = VA;
				dataInCache.Quality = EnumQuality.UNCERTAIN_LAST_USABLE;
				dataInCache.Timestamp = DateTime.UtcNow;
				dataInCache.IsRequestPending = false;
				dataInCache.Size = nextRequest.AddressSpaceElement.IsaVarSize;
				// minimum size is 4 bytes otherwise array too small
				if(dataInCache.Size < 4) dataInCache.Size = 4;
			}
			return dataInCache;
		}
	}
}

/*
 * Routes the read and write requests of one OPC DA transaction into shared per-target work lists.
 * For each request it picks an EtcpRequestCode from the address-space element's network prefix,
 * project element kind and name. HandleReadRequests and HandleWriteRequests lock a group of lists,
 * tag each request as a read or a write, and hand it to AddRequestToComList. That method tries the
 * read lists first, then falls back through the others, Cmg and Ixd lists for networks starting
 * with "ETCP" or IDeviceConnect.GetDriverName, and through the RSI manager and RSI command lists
 * for "ISARSI". A few names are answered on the spot, and a request that no list accepts is
 * completed at once with S_OK. The ten lists are held by reference from the caller.
 */
using System;
using System.Collections;
using Softing.OPCToolbox;
using Softing.OPCToolbox.Server;

namespace ZalveLia.OPC.DA
{
  /// <summary>
  /// A Softing DaTransaction whose handlers do not contact the targets themselves. They tag each
  /// IsaRequest with an EtcpRequestCode and add it, together with this transaction, to one or more
  /// IsaComList objects. Requests are completed inside this class only for property reads,
  /// CommandStatus reads and requests that match no list; all others are left in the lists.
  /// </summary>
  public class IsaTransaction : DaTransaction
  {
    /// <summary>
    /// ETCP read lists, matched by resource number and target IP. HandleReadRequests holds every
    /// one of their locks for the whole pass and uses their NbVariableMonitored to count the reads
    /// placed in each.
    /// </summary>
    ArrayList comETCPResourceReadVarQueue;
    /// <summary>
    /// ETCP lists for writes and resource-management commands, matched by resource number and IP.
    /// HandleWriteRequests holds all of their locks while writes are routed; on the read path no
    /// lock on them is taken.
    /// </summary>
    ArrayList comETCPResOthersRequestQueue;
    /// <summary>
    /// ETCP lists keyed by target IP only, for management names such as CreateResource and
    /// KillResource. Each list is locked per request inside AddRequestToCmgRequestQueue.
    /// </summary>
    ArrayList comETCPCmgRequestQueue;
    /// <summary>
    /// ETCP lists keyed by target IP that accept only the password and routing-table writes. Each
    /// is locked per request inside AddRequestToIxdRequestQueue.
    /// </summary>
    ArrayList comETCPIxdRequestQueue;
    /// <summary>
    /// Read lists for networks named by IDeviceConnect.GetDriverName. Unlike the ETCP read lists
    /// they are not filtered by target, so a request on that network is offered to each of them.
    /// </summary>
    ArrayList comCIPReadRequestQueue;
    /// <summary>
    /// Driver-network counterpart of the ETCP others lists. It is also unfiltered by target, and no
    /// lock is taken on it anywhere in this class.
    /// </summary>
    ArrayList comCIPOthersRequestQueue;
    /// <summary>
    /// Driver-network lists for the controller-level management names plus LoadSymbols. Each is
    /// locked while a request is offered to it.
    /// </summary>
    ArrayList comCIPCmgRequestQueue;
    /// <summary>
    /// Driver-network lists for the password and routing-table writes, locked one at a time.
    /// </summary>
    ArrayList comCIPIxdRequestQueue;
    /// <summary>
    /// RSI manager lists, matched case-insensitively against the element's RSI port; they take
    /// management status reads and plain reads. Nothing in this class resets their
    /// NbVariableMonitored.
    /// </summary>
    ArrayList comRSIManagerQueue;
    /// <summary>
    /// RSI lists for commands and writes that the manager lists did not take. They are matched by
    /// RSI port with a case-sensitive comparison and locked per request.
    /// </summary>
    ArrayList comRSICmgIxdQueue;

    /// <summary>
    /// Stores references to the ten caller-owned lists without copying them, so every transaction
    /// built from the same lists routes into the same objects. The parameter order differs from the
    /// field order; for instance, the ETCP others list is the fourth argument.
    /// </summary>
    public IsaTransaction(EnumTransactionType aTransactionType, DaRequest[] requestList, IntPtr aSessionKey,
      ArrayList TheComETCPResReadVarQueue, ArrayList TheComETCPCmgRequestQueue,
      ArrayList TheComETCPIxdRequestQueue, ArrayList TheComETCPResOthersRequestQueue,
      ArrayList TheComCIPResReadVarQueue, ArrayList TheComCIPCmgRequestQueue,
      ArrayList TheComCIPIxdRequestQueue, ArrayList TheComCIPResOthersRequestQueue,
      ArrayList TheComRSIManagerQueue, ArrayList ThecomRSICmgIxdQueue)
      : base(aTransactionType, requestList, aSessionKey)
    {
      // Each field only aliases the caller's ArrayList, so items added here are visible to every
      // other holder of that list.
      comETCPResourceReadVarQueue = TheComETCPResReadVarQueue;
      comETCPCmgRequestQueue = TheComETCPCmgRequestQueue;
      comETCPIxdRequestQueue = TheComETCPIxdRequestQueue;
      comETCPResOthersRequestQueue = TheComETCPResOthersRequestQueue;
      // The CIP read list argument lands in comCIPReadRequestQueue, which is the list iterated by
      // the driver-network branch of AddRequestToComList.
      comCIPReadRequestQueue = TheComCIPResReadVarQueue;
      comCIPCmgRequestQueue = TheComCIPCmgRequestQueue;
      comCIPIxdRequestQueue = TheComCIPIxdRequestQueue;
      comCIPOthersRequestQueue = TheComCIPResOthersRequestQueue;
      // The two RSI lists are read only by AddRSIRequestToQueue and AddToRsiOthersRequestQueue,
      // apart from the high-water update in HandleReadRequests.
      comRSIManagerQueue = TheComRSIManagerQueue;
      comRSICmgIxdQueue = ThecomRSICmgIxdQueue;
    }

    /*** Messages supported ***/
    /* Status (IsaResource) */
    /* Status (everything not read ) */
    /* Commands (Generic) : RunningStatus, GetCallStack*/
    /* Commands (IsaResource): SetBreakPoint, Remove Breakpoint, Get list of breakpoints*/
    /* Commands (Cmg) : createResource, KillResource */
    /* Commands (Ixd) : Ixd Download routing table Ixd change password Ixd check password*/

    public override int HandleReadRequests()
    {
      // Runs each read through AddRequestToComList or answers property reads locally, and always
      // returns 0. Before any request is routed, every ETCP read list is locked and its per-pass
      // counter is cleared. The locks are released only in the finally block, after the counters
      // have been folded into the maxima.
      foreach (IsaComList q in comETCPResourceReadVarQueue) {
        // Enter here and Exit in the finally each call AcquireLock, so the pairing relies on
        // AcquireLock returning the same object both times.
        System.Threading.Monitor.Enter(q.AcquireLock());
        // Counts restart at zero on each pass, so after the loop NbVariableMonitored holds the
        // number of reads this transaction placed in that list.
        q.NbVariableMonitored = 0;
      }

      // Iterating over a copy keeps the indexes stable even if completing a request changes the
      // transaction's own Requests collection.
      ArrayList RequestList = new ArrayList(this.Requests);
      OpcForm.OPCLog.DebugFormat("HandleReadRequests : TransactionKey={0}, number of reads to process={1}",
       Key, RequestList.Count);
      // i_req_sent counts requests for which AddRequestToComList returned true, that is, requests
      // completed without being queued. The error log reports this number as requests not
      // dispatched.
      int i_req_sent = 0;
      // i is declared outside the loop so the ArgumentOutOfRangeException handler can log the
      // index being processed when the exception occurred.
      int i = 0;
      #region IsaTransaction
      try {
        for (; i < RequestList.Count; i++) {
          OpcForm.OPCLog.DebugFormat("HandleReadRequests : TransactionKey={0}, Processing Request #{1}",
            Key, i);
          // The hard cast throws InvalidCastException for a request that is not an IsaRequest.
          // That lands in the catch-all below, which also abandons the remaining requests.
          IsaRequest request = (IsaRequest)RequestList[i];
          // Tagging the request as IsaRead is what lets the plain-variable branches of the read
          // lists accept it; writes carry IsaWrite and skip those branches.
          request.IsaTransactionType = EtcpRequestCode.IsaRead;

          // Only value reads with PropertyId 0 are routed. Because the && short-circuits,
          // AddRequestToComList is never called for a property read.
          if (request.PropertyId == 0 && AddRequestToComList(request)) {
            OpcForm.OPCLog.Debug("HandleReadRequests, Request has not been sent to any Thread");
            // A true result means the request was already completed or answered from
            // CommandStatus, so it is counted here rather than left pending in a list.
            i_req_sent++;
          }

          // Property reads are handled locally from the address-space element. A request with a
          // non-zero PropertyId is not routed to any queue above.
          if (request.PropertyId != 0) {
            // read the properties
            ZalveLiaDaAddressSpaceElement IsaDaTag;

            // GetPropertyValue on the element fills in the request. If the request has no element,
            // it still completes, carrying the literal result code set below.
            IsaDaTag =
              request.AddressSpaceElement;
            if (IsaDaTag != null)
              IsaDaTag.GetPropertyValue(request);
            else
              request.Result = unchecked((EnumResultCode)0x80040005);
            // Completion happens whatever the element lookup gave, so a property read never stays
            // open.
            request.Complete();
          }
          OpcForm.OPCLog.DebugFormat("HandleReadRequests : TransactionKey={0}, Processing Request #{1} - DONE",
           Key, i);
        }
        // Builds one size entry per ETCP read list for the debug line. With three lists holding 4,
        // 0 and 2 entries, it reads "4  0  2  ".
        string strLog = "";
        foreach (IsaComList q in comETCPResourceReadVarQueue) {
          strLog = strLog + q.Count;
          strLog += "  ";
        }
        OpcForm.OPCLog.Debug("HandleReadRequests ETCP Completed, number of reads=" + RequestList.Count + ", lists sizes =" + strLog);

        // strLog is not reset, so the CIP line shows the ETCP sizes first, followed by each CIP
        // read list's size.
        foreach (IsaComList q in comCIPReadRequestQueue) {
          strLog = strLog + q.Count;
          strLog += "  ";
        }
        OpcForm.OPCLog.Debug("HandleReadRequests CIP Completed, number of reads=" + RequestList.Count + ", lists sizes =" + strLog);
      }
      catch (ArgumentOutOfRangeException aore) {
        // Logs the total, the failing index i and the count of locally answered requests. Requests
        // after i are not routed, and the method still returns 0.
        OpcForm.OPCLog.Error("ArgumentOutOfRangeException Error in Read. Request Count:" + RequestList.Count + ", index:" + i + ", request not dispatched:" + i_req_sent, aore);
      } catch (Exception eCatchAll) {
        // Any other exception also ends the loop. It is logged, and CreateMiniDump is called with
        // this transaction's ToString() before the finally releases the locks.
        OpcForm.OPCLog.Error("Unexpected Error in Read", eCatchAll);
        OpcCrashDump.CreateMiniDump(ToString());
      }
      finally {
        // The finally drops the ETCP read locks even after an exception, and the high-water mark
        // of each list is updated while its lock is still held.
        foreach (IsaComList q in comETCPResourceReadVarQueue) {
          // Keeps the largest per-pass count seen. With a stored maximum of 5 and 7 reads this
          // pass, the maximum becomes 7; a later pass with 3 leaves it at 5.
          if (q.NbVariableMonitored > q.MaxNbVariableMonitored) q.MaxNbVariableMonitored = q.NbVariableMonitored;
          System.Threading.Monitor.Exit(q.AcquireLock());
        }
        // The RSI manager lists get the same high-water comparison but are neither locked nor
        // reset here. Their count only grows through the increments in AddRSIRequestToQueue.
        foreach (IsaComList q in comRSIManagerQueue) {
          if (q.NbVariableMonitored > q.MaxNbVariableMonitored) q.MaxNbVariableMonitored = q.NbVariableMonitored;
          //si cest le rsi manager, rien a faire en ce qui concerne la lecture des var
        }
      }
      #endregion
      // The return value carries no status; each request's outcome goes through its own Result and
      // Complete.
      return 0;
    }

    /// <summary>
    /// Routes every write of the transaction through AddRequestToComList while holding the locks of
    /// all ETCP others lists, and always returns 0. Only those lists stay locked for the whole
    /// pass. The Cmg, Ixd and RSI command paths take their own per-list locks, and the read and CIP
    /// others lists are not locked by this method.
    /// </summary>
    public override int HandleWriteRequests()
    {
      OpcForm.OPCLog.Debug("Starting HandleWriteRequests");
      // Uses the same AcquireLock pairing as HandleReadRequests: the Exit in the finally calls
      // AcquireLock again and must get back the object entered here.
      foreach (IsaComList q in comETCPResOthersRequestQueue) {
        System.Threading.Monitor.Enter(q.AcquireLock());
      }
      OpcForm.OPCLog.Debug("HandleWriteRequests, number of writes to process=" + Requests.Count);
      #region DataWrite
      //the write that are here are the one that are for the Manager or Weight. it remains to schedule them for the correct RM by sending
      //them in the correct other requestlist
      try {
        // Requests is read live rather than copied, so its Count is re-read on every pass.
        for (int i = 0; i < Requests.Count; i++) {
          // With as, an entry that is not an IsaRequest becomes null. The next line then throws
          // NullReferenceException, which the catch-all logs.
          IsaRequest request = Requests[i] as IsaRequest;
          // IsaWrite keeps plain variable writes out of the read lists, whose plain-variable
          // branch accepts only IsaRead, so they go on to an others or RSI command list.
          request.IsaTransactionType = EtcpRequestCode.IsaWrite;
          // This dereferences AddressSpaceElement, so a request without an element throws here
          // into the catch-all.
          OpcForm.OPCLog.Debug("Write requested for item:" + request.AddressSpaceElement.ItemId);
          // A true result means the request was completed on the spot. Stepping i back makes the
          // next pass look at index i again, which relies on a completed request leaving Requests
          // so that the following one shifts into that slot.
          if (AddRequestToComList(request)) i--;
        }
        // Logs one size per ETCP others list, in list order, after all writes have been placed.
        string strLog = "";
        foreach (IsaComList q2 in comETCPResOthersRequestQueue) {
          strLog = strLog + q2.Count;
          strLog += "  ";
        }
        OpcForm.OPCLog.Debug("HandleWriteRequests Completed, number of writes=" + Requests.Count + ", lists sizes =" + strLog);
      }
      catch (Exception eCatchAll) {
        // An exception stops routing of the remaining writes. It is logged, a minidump is
        // requested, and the method still returns 0.
        OpcForm.OPCLog.Error("Unexpected Error in Write", eCatchAll);
        OpcCrashDump.CreateMiniDump(ToString());
      }
      finally {
        // Releases every ETCP others lock taken at the start, even after an exception.
        foreach (IsaComList q2 in comETCPResOthersRequestQueue) {
          System.Threading.Monitor.Exit(q2.AcquireLock());
        }
      }
      #endregion
      OpcForm.OPCLog.Debug("HandleWriteRequests CompleteRequests");
      return 0;
    }

    /// <summary>
    /// Places one request in the lists for its network and returns true when the request was
    /// completed here instead of queued. A network starting with "ETCP" tries the matching read
    /// lists, then the others, Cmg and Ixd helpers in turn. A network starting with
    /// IDeviceConnect.GetDriverName does the same over the CIP lists, and any other network goes to
    /// AddRSIRequestToQueue. If nothing takes the request, it is logged, completed with S_OK, and
    /// true is returned.
    /// </summary>
    public bool AddRequestToComList(IsaRequest request)
    {
      // error ends up as the result of the last helper called, or true when the request is
      // completed because no list took it.
      bool error = false;
      // taken is passed by ref through every helper; once one helper sets it, the later fallbacks
      // are skipped.
      bool taken = false;
      string strCmpReq;
      // StartsWith with a plain string argument is culture-sensitive and case-sensitive, so a
      // network named "etcp..." does not enter this branch.
      if (request.AddressSpaceElement.IsaNetwork.StartsWith("ETCP")) {
        // Every ETCP read list is visited, and the loop does not break on a match, so a request
        // that fits several lists is offered to each of them.
        foreach (IsaComList q in comETCPResourceReadVarQueue) {
          strCmpReq = request.AddressSpaceElement.ItemId;
          strCmpReq.ToLowerInvariant();
          // A list matches only when the resource numbers are equal and its connection parameter
          // is ordinally equal to the element's IP.
          if ((q.IsaTargetResNb == request.AddressSpaceElement.IsaTargetResNb) &&
            string.Equals(q.IsaTargetConnectionParameter, request.AddressSpaceElement.IsaTargetIp)) {
            {
              // Resource-management elements are served here only for the names below. Any other
              // management name leaves taken false and moves on to the fallbacks.
              if (request.AddressSpaceElement.IsaProjectElement == EnumIsaProjectElement.RESOURCE_MANAGEMENT) {
                // RequestNumber and RequestNumberPending form a chain of their own, and the next
                // if starts a second chain, so the element name is tested against both chains.
                if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.RequestNumber, StringComparison.OrdinalIgnoreCase) == 0) {
                  OpcForm.OPCLog.Debug("IsaTransaction: Send CommAverageTimes");
                  // The request's code is overwritten with the status query code before the add,
                  // so the list receives the query code rather than IsaRead.
                  request.IsaTransactionType = EtcpRequestCode.IsaRequestNumber;
                  q.Add(request, this);
                  // Each accepted request raises the list's per-pass count, which
                  // HandleReadRequests later folds into MaxNbVariableMonitored.
                  q.NbVariableMonitored++;
                  taken = true;
                } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.RequestNumberPending, StringComparison.OrdinalIgnoreCase) == 0) {
                  OpcForm.OPCLog.Debug("IsaTransaction: Send IsaRequestNumberPending");
                  request.IsaTransactionType = EtcpRequestCode.IsaRequestNumberPending;
                  q.Add(request, this);
                  q.NbVariableMonitored++;
                  taken = true;
                }
                // Except for CycleTime, the names in this chain are matched whatever the
                // transaction type, so a write to one of them is also queued here under the get
                // code.
                if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.CompileDate, StringComparison.OrdinalIgnoreCase) == 0) {
                  OpcForm.OPCLog.Debug("IsaTransaction: Send IsaGetCompileDate");
                  request.IsaTransactionType = EtcpRequestCode.IsaGetCompileDate;
                  q.Add(request, this);
                  q.NbVariableMonitored++;
                  taken = true;
                } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.CompileCrc, StringComparison.OrdinalIgnoreCase) == 0) {
                  OpcForm.OPCLog.Debug("IsaTransaction: Send IsaGetCompileCrc");
                  request.IsaTransactionType = EtcpRequestCode.IsaGetCompileCrc;
                  q.Add(request, this);
                  q.NbVariableMonitored++;
                  taken = true;
                } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.CompileVersion, StringComparison.OrdinalIgnoreCase) == 0) {
                  OpcForm.OPCLog.Debug("IsaTransaction: Send IsaGetCompileVersion");
                  request.IsaTransactionType = EtcpRequestCode.IsaGetCompileVersion;
                  q.Add(request, this);
                  q.NbVariableMonitored++;
                  taken = true;
                } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.DownloadingResFile, StringComparison.OrdinalIgnoreCase) == 0) {
                  OpcForm.OPCLog.Debug("IsaTransaction: Send IsaGetDownloadResFile");
                  request.IsaTransactionType = EtcpRequestCode.IsaGetDownloadResFile;
                  q.Add(request, this);
                  q.NbVariableMonitored++;
                  taken = true;
                } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.DownloadingResPercentage, StringComparison.OrdinalIgnoreCase) == 0) {
                  OpcForm.OPCLog.Debug("IsaTransaction: Send IsaGetDownloadResPercentage");
                  request.IsaTransactionType = EtcpRequestCode.IsaGetDownloadResPercentage;
                  q.Add(request, this);
                  q.NbVariableMonitored++;
                  taken = true;
                } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.DownloadingProjectFile, StringComparison.OrdinalIgnoreCase) == 0) {
                  OpcForm.OPCLog.Debug("IsaTransaction: Send IsaGetDownloadProjectFile");
                  request.IsaTransactionType = EtcpRequestCode.IsaGetDownloadProjectFile;
                  q.Add(request, this);
                  q.NbVariableMonitored++;
                  taken = true;
                } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.DownloadingProjectPercentage, StringComparison.OrdinalIgnoreCase) == 0) {
                  OpcForm.OPCLog.Debug("IsaTransaction: Send IsaGetDownloadProjectPercentage");
                  request.IsaTransactionType = EtcpRequestCode.IsaGetDownloadProjectPercentage;
                  q.Add(request, this);
                  q.NbVariableMonitored++;
                  taken = true;
                } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.CycleTime, StringComparison.OrdinalIgnoreCase) == 0) {
                  // A CycleTime write is not taken here. It falls through to the others lists,
                  // where it becomes IsaSetCycleTime.
                  if (request.TransactionType == EnumTransactionType.READ) {
                    OpcForm.OPCLog.Debug("IsaTransaction: Send IsaGetCycleTime");
                    request.IsaTransactionType = EtcpRequestCode.IsaGetCycleTime;
                    q.Add(request, this);
                    q.NbVariableMonitored++;
                    taken = true;
                  }
                } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.CurrentBreakFBname, StringComparison.OrdinalIgnoreCase) == 0) {
                  // CurrentBreakFBname is the last name in the chain; a name that appears in
                  // neither chain leaves taken false.
                  OpcForm.OPCLog.Debug("IsaTransaction: Send IsaGetCurrentBreakFBname to R: " + q.IsaTargetResNb);
                  request.IsaTransactionType = EtcpRequestCode.IsaGetCurrentBreakFBname;
                  q.Add(request, this);
                  q.NbVariableMonitored++;
                  taken = true;
                }
              } else if (request.IsaTransactionType == EtcpRequestCode.IsaRead) {
                // A plain variable is taken only while the request still carries IsaRead, so
                // writes tagged IsaWrite pass through this loop untouched.
                taken = true;
                // A locked variable is read with IsaGetLock. Because its code changes on the first
                // add, a later matching list no longer sees IsaRead and skips it.
                if (request.AddressSpaceElement.IsaProjectElement == EnumIsaProjectElement.VARIABLE_LOCKED)
                  request.IsaTransactionType = EtcpRequestCode.IsaGetLock;
                q.Add(request, this);
                q.NbVariableMonitored++;
              }
            }
          }
        }
        // The others lists are tried for everything the read lists left, including writes and
        // management names that are not status reads.
        if (!taken)
          error = AddRequestToOthersRequestQueue(request, ref taken);
        // Only management elements continue to the Cmg lists. The others call returns true only
        // when it also set taken, so this assignment never discards a true result.
        if (!taken && request.AddressSpaceElement.IsaProjectElement == EnumIsaProjectElement.RESOURCE_MANAGEMENT)
          error = AddRequestToCmgRequestQueue(request, ref taken);
        // Ixd is the last ETCP fallback; if it does not take the request either, the request
        // reaches the unroutable branch below.
        if (!taken && request.AddressSpaceElement.IsaProjectElement == EnumIsaProjectElement.RESOURCE_MANAGEMENT)
          error = AddRequestToIxdRequestQueue(request, ref taken);
      } else if (request.AddressSpaceElement.IsaNetwork.StartsWith(IDeviceConnect.GetDriverName)) {
        // CIP read lists are not matched against any target, so every one of them receives a
        // recognised management status read.
        foreach (IsaComList q in comCIPReadRequestQueue) {
          strCmpReq = request.AddressSpaceElement.ItemId;
          strCmpReq.ToLowerInvariant();
          {
            // Uses the same two-chain name dispatch as the ETCP branch, with CIP in the log text.
            if (request.AddressSpaceElement.IsaProjectElement == EnumIsaProjectElement.RESOURCE_MANAGEMENT) {
              if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.RequestNumber, StringComparison.OrdinalIgnoreCase) == 0) {
                OpcForm.OPCLog.Debug("IsaTransaction: Send CIP CommAverageTimes");
                request.IsaTransactionType = EtcpRequestCode.IsaRequestNumber;
                q.Add(request, this);
                q.NbVariableMonitored++;
                taken = true;
              } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.RequestNumberPending, StringComparison.OrdinalIgnoreCase) == 0) {
                OpcForm.OPCLog.Debug("IsaTransaction: Send CIP IsaRequestNumberPending");
                request.IsaTransactionType = EtcpRequestCode.IsaRequestNumberPending;
                q.Add(request, this);
                q.NbVariableMonitored++;
                taken = true;
              }
              if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.CompileDate, StringComparison.OrdinalIgnoreCase) == 0) {
                OpcForm.OPCLog.Debug("IsaTransaction: Send CIP IsaGetCompileDate");
                request.IsaTransactionType = EtcpRequestCode.IsaGetCompileDate;
                q.Add(request, this);
                q.NbVariableMonitored++;
                taken = true;
              } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.CompileCrc, StringComparison.OrdinalIgnoreCase) == 0) {
                OpcForm.OPCLog.Debug("IsaTransaction: Send CIP IsaGetCompileCrc");
                request.IsaTransactionType = EtcpRequestCode.IsaGetCompileCrc;
                q.Add(request, this);
                q.NbVariableMonitored++;
                taken = true;
              } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.CompileVersion, StringComparison.OrdinalIgnoreCase) == 0) {
                OpcForm.OPCLog.Debug("IsaTransaction: Send CIP IsaGetCompileVersion");
                request.IsaTransactionType = EtcpRequestCode.IsaGetCompileVersion;
                q.Add(request, this);
                q.NbVariableMonitored++;
                taken = true;
              } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.DownloadingResFile, StringComparison.OrdinalIgnoreCase) == 0) {
                OpcForm.OPCLog.Debug("IsaTransaction: Send CIP IsaGetDownloadResFile");
                request.IsaTransactionType = EtcpRequestCode.IsaGetDownloadResFile;
                q.Add(request, this);
                q.NbVariableMonitored++;
                taken = true;
              } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.DownloadingResPercentage, StringComparison.OrdinalIgnoreCase) == 0) {
                OpcForm.OPCLog.Debug("IsaTransaction: Send CIP IsaGetDownloadResPercentage");
                request.IsaTransactionType = EtcpRequestCode.IsaGetDownloadResPercentage;
                q.Add(request, this);
                q.NbVariableMonitored++;
                taken = true;
              } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.DownloadingProjectFile, StringComparison.OrdinalIgnoreCase) == 0) {
                OpcForm.OPCLog.Debug("IsaTransaction: Send CIP IsaGetDownloadProjectFile");
                request.IsaTransactionType = EtcpRequestCode.IsaGetDownloadProjectFile;
                q.Add(request, this);
                q.NbVariableMonitored++;
                taken = true;
              } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.DownloadingProjectPercentage, StringComparison.OrdinalIgnoreCase) == 0) {
                OpcForm.OPCLog.Debug("IsaTransaction: Send CIP IsaGetDownloadProjectPercentage");
                request.IsaTransactionType = EtcpRequestCode.IsaGetDownloadProjectPercentage;
                q.Add(request, this);
                q.NbVariableMonitored++;
                taken = true;
              } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.CycleTime, StringComparison.OrdinalIgnoreCase) == 0) {
                // As on ETCP, a CycleTime write is left for the CIP others lists.
                if (request.TransactionType == EnumTransactionType.READ) {
                  OpcForm.OPCLog.Debug("IsaTransaction: Send CIP IsaGetCycleTime");
                  request.IsaTransactionType = EtcpRequestCode.IsaGetCycleTime;
                  q.Add(request, this);
                  q.NbVariableMonitored++;
                  taken = true;
                }
              } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.CurrentBreakFBname, StringComparison.OrdinalIgnoreCase) == 0) {
                OpcForm.OPCLog.Debug("IsaTransaction: Send IsaGetCurrentBreakFBname to R: " + q.IsaTargetResNb);
                request.IsaTransactionType = EtcpRequestCode.IsaGetCurrentBreakFBname;
                q.Add(request, this);
                q.NbVariableMonitored++;
                taken = true;
              }
            } else if (request.IsaTransactionType == EtcpRequestCode.IsaRead) {
              // A locked variable switches to IsaGetLock on its first add, so only the first CIP
              // read list gets it. An unlocked read keeps IsaRead and is added to every CIP read
              // list.
              taken = true;
              if (request.AddressSpaceElement.IsaProjectElement == EnumIsaProjectElement.VARIABLE_LOCKED)
                request.IsaTransactionType = EtcpRequestCode.IsaGetLock;
              q.Add(request, this);
              q.NbVariableMonitored++;
            }
          }
        }
        // The CIP fallbacks mirror the ETCP ones: first the others lists, then Cmg and Ixd for
        // management elements only.
        if (!taken)
          error = AddRequestToCipOthersRequestQueue(request, ref taken);
        if (!taken && request.AddressSpaceElement.IsaProjectElement == EnumIsaProjectElement.RESOURCE_MANAGEMENT)
          error = AddRequestToCipCmgRequestQueue(request, ref taken);
        if (!taken && request.AddressSpaceElement.IsaProjectElement == EnumIsaProjectElement.RESOURCE_MANAGEMENT)
          error = AddRequestToCipIxdRequestQueue(request, ref taken);
      } else {
        // Any network not matching the two prefixes goes to the RSI path. AddRSIRequestToQueue
        // acts only on names starting with "ISARSI", so other networks come back untaken.
        error = AddRSIRequestToQueue(request, ref taken);
      }
      // Reached when no list accepted the request, for example a management write whose name no
      // chain recognises, or an element on an unknown network.
      if (!taken) {
        // Reads are logged at debug level. Writes on ETCP and ISARSI networks are logged as
        // errors, while driver-network writes stay at debug level, and elements on any other
        // network are not logged.
        if (request.TransactionType == EnumTransactionType.READ) {
          if (request.AddressSpaceElement.IsaNetwork.StartsWith("ETCP")) {
            OpcForm.OPCLog.Debug("This request cannot be processed by OPC Server:" + request.AddressSpaceElement.ItemId + "  Type=" + request.TransactionType +
              ", IP" + request.AddressSpaceElement.IsaTargetIp + ", ResNumber" + request.AddressSpaceElement.IsaTargetResNb);
          } else if (request.AddressSpaceElement.IsaNetwork.StartsWith("ISARSI")) {
            OpcForm.OPCLog.Debug("This request cannot be processed by OPC Server:" + request.AddressSpaceElement.ItemId + "  Type=" + request.TransactionType +
              ", RSI port:" + request.AddressSpaceElement.IsaRSIParameter.port + ", ResNumber" + request.AddressSpaceElement.IsaTargetResNb);
          } else if (request.AddressSpaceElement.IsaNetwork.StartsWith(IDeviceConnect.GetDriverName)) {
            OpcForm.OPCLog.Debug("This request cannot be processed by OPC Server:" + request.AddressSpaceElement.ItemId + "  Type=" + request.TransactionType +
              ", Custom Driver Connection Parameter:");
          }
        } else {
          if (request.AddressSpaceElement.IsaNetwork.StartsWith("ETCP")) {
            OpcForm.OPCLog.Error("This request cannot be processed by OPC Server:" + request.AddressSpaceElement.ItemId + "  Type=" + request.TransactionType +
              ", IP" + request.AddressSpaceElement.IsaTargetIp + ", ResNumber" + request.AddressSpaceElement.IsaTargetResNb);
          } else if (request.AddressSpaceElement.IsaNetwork.StartsWith("ISARSI")) {
            OpcForm.OPCLog.Error("This request cannot be processed by OPC Server:" + request.AddressSpaceElement.ItemId + "  Type=" + request.TransactionType +
              ", RSI port:" + request.AddressSpaceElement.IsaRSIParameter.port);
          } else if (request.AddressSpaceElement.IsaNetwork.StartsWith(IDeviceConnect.GetDriverName)) {
            OpcForm.OPCLog.Debug("This request cannot be processed by OPC Server:" + request.AddressSpaceElement.ItemId + "  Type=" + request.TransactionType +
              ", Custom Driver Connection Parameter:");
          }
        }
        // The request is finished with S_OK without setting a value, so it does not stay pending.
        request.Result = EnumResultCode.S_OK;
        request.Complete();
        // When IsEmpty reports true after this completion, the whole transaction is completed as
        // well.
        if (this.IsEmpty)
          this.CompleteRequests();
        // true tells the caller the request was finished here. HandleWriteRequests then steps its
        // index back, and HandleReadRequests counts the request in i_req_sent.
        error = true;
      }
      return error;
    }

    /// <summary>
    /// Handles requests on networks starting with "ISARSI". An RSI manager list whose connection
    /// parameter equals the element's RSI port, ignoring case, may take management status reads or
    /// plain reads; otherwise the request goes to AddToRsiOthersRequestQueue. For any other network
    /// the method returns false without touching requestProcessed.
    /// </summary>
    private bool AddRSIRequestToQueue(IsaRequest request, ref bool requestProcessed)
    {
      bool error = false;
      if (request.AddressSpaceElement.IsaNetwork.StartsWith("ISARSI")) {
        // As on the other read paths, every manager list is visited and none of them is locked
        // here.
        foreach (IsaComList q in comRSIManagerQueue) {
          if (string.Equals(q.IsaTargetConnectionParameter, request.AddressSpaceElement.IsaRSIParameter.port, StringComparison.OrdinalIgnoreCase)) {
            #region Manager
            {
              // Management names form a single else-if chain here, unlike the two chains of the
              // ETCP and CIP read branches. Unknown names leave requestProcessed false.
              if (request.AddressSpaceElement.IsaProjectElement == EnumIsaProjectElement.RESOURCE_MANAGEMENT) {
                if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.RequestNumber, StringComparison.OrdinalIgnoreCase) == 0) {
                  OpcForm.OPCLog.Debug("IsaTransaction: RSI Send CommAverageTimes");
                  request.IsaTransactionType = EtcpRequestCode.IsaRequestNumber;
                  q.Add(request, this);
                  q.NbVariableMonitored++;
                  requestProcessed = true;
                } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.RequestNumberPending, StringComparison.OrdinalIgnoreCase) == 0) {
                  OpcForm.OPCLog.Debug("IsaTransaction: RSI Send IsaRequestNumberPending");
                  request.IsaTransactionType = EtcpRequestCode.IsaRequestNumberPending;
                  q.Add(request, this);
                  q.NbVariableMonitored++;
                  requestProcessed = true;
                } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.CompileDate, StringComparison.OrdinalIgnoreCase) == 0) {
                  OpcForm.OPCLog.Debug("IsaTransaction: RSI Send IsaGetCompileDate");
                  request.IsaTransactionType = EtcpRequestCode.IsaGetCompileDate;
                  q.Add(request, this);
                  q.NbVariableMonitored++;
                  requestProcessed = true;
                } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.CompileCrc, StringComparison.OrdinalIgnoreCase) == 0) {
                  OpcForm.OPCLog.Debug("IsaTransaction: RSI Send IsaGetCompileCrc");
                  request.IsaTransactionType = EtcpRequestCode.IsaGetCompileCrc;
                  q.Add(request, this);
                  q.NbVariableMonitored++;
                  requestProcessed = true;
                } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.CompileVersion, StringComparison.OrdinalIgnoreCase) == 0) {
                  OpcForm.OPCLog.Debug("IsaTransaction: RSI Send IsaGetCompileVersion");
                  request.IsaTransactionType = EtcpRequestCode.IsaGetCompileVersion;
                  q.Add(request, this);
                  q.NbVariableMonitored++;
                  requestProcessed = true;
                } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.DownloadingResFile, StringComparison.OrdinalIgnoreCase) == 0) {
                  OpcForm.OPCLog.Debug("IsaTransaction: RSI Send IsaGetDownloadResFile");
                  request.IsaTransactionType = EtcpRequestCode.IsaGetDownloadResFile;
                  q.Add(request, this);
                  q.NbVariableMonitored++;
                  requestProcessed = true;
                } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.DownloadingResPercentage, StringComparison.OrdinalIgnoreCase) == 0) {
                  OpcForm.OPCLog.Debug("IsaTransaction: RSI Send IsaGetDownloadResPercentage");
                  request.IsaTransactionType = EtcpRequestCode.IsaGetDownloadResPercentage;
                  q.Add(request, this);
                  q.NbVariableMonitored++;
                  requestProcessed = true;
                } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.DownloadingProjectFile, StringComparison.OrdinalIgnoreCase) == 0) {
                  OpcForm.OPCLog.Debug("IsaTransaction: RSI Send IsaGetDownloadProjectFile");
                  request.IsaTransactionType = EtcpRequestCode.IsaGetDownloadProjectFile;
                  q.Add(request, this);
                  q.NbVariableMonitored++;
                  requestProcessed = true;
                } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.DownloadingProjectPercentage, StringComparison.OrdinalIgnoreCase) == 0) {
                  OpcForm.OPCLog.Debug("IsaTransaction: RSI Send IsaGetDownloadProjectPercentage");
                  request.IsaTransactionType = EtcpRequestCode.IsaGetDownloadProjectPercentage;
                  q.Add(request, this);
                  q.NbVariableMonitored++;
                  requestProcessed = true;
                } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.CycleTime, StringComparison.OrdinalIgnoreCase) == 0) {
                  // CycleTime is taken only for reads; a write goes on to the RSI command lists,
                  // which tag it IsaSetCycleTime.
                  if (request.TransactionType == EnumTransactionType.READ) {
                    OpcForm.OPCLog.Debug("IsaTransaction: RSI Send IsaGetCycleTime");
                    request.IsaTransactionType = EtcpRequestCode.IsaGetCycleTime;
                    q.Add(request, this);
                    q.NbVariableMonitored++;
                    requestProcessed = true;
                  }
                } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.CurrentBreakFBname, StringComparison.OrdinalIgnoreCase) == 0) {
                  // The resource number in this log line comes from the element, because RSI lists
                  // are matched by port only.
                  OpcForm.OPCLog.Debug("IsaTransaction: Send IsaGetCurrentBreakFBname to R: " + request.AddressSpaceElement.IsaTargetResNb);
                  request.IsaTransactionType = EtcpRequestCode.IsaGetCurrentBreakFBname;
                  q.Add(request, this);
                  q.NbVariableMonitored++;
                  requestProcessed = true;
                }
              } else if (request.IsaTransactionType == EtcpRequestCode.IsaRead) {
                // A plain read is taken only while it is still tagged IsaRead, and a locked
                // variable is read with IsaGetLock.
                requestProcessed = true;
                if (request.AddressSpaceElement.IsaProjectElement == EnumIsaProjectElement.VARIABLE_LOCKED)
                  request.IsaTransactionType = EtcpRequestCode.IsaGetLock;
                q.Add(request, this);
                q.NbVariableMonitored++;
              }
            }
            #endregion
          }
        }
        // Writes, management commands and names not served above fall through to the RSI command
        // lists.
        if (!requestProcessed) {
          error = AddToRsiOthersRequestQueue(request, ref requestProcessed);
        }
      }
      // error stays false unless the command-list call answered CommandStatus locally.
      return error;
    }

    /// <summary>
    /// Offers a request to every RSI command list whose connection parameter equals the RSI port,
    /// compared ordinally and with case. CommandStatus is answered at once from the list's own
    /// status. Otherwise, under that list's lock, TargetAlive, management commands and queries, or
    /// plain variable writes are tagged and added. Commands that start an operation set the list's
    /// CommandStatus to RUNNING first.
    /// </summary>
    private bool AddToRsiOthersRequestQueue(IsaRequest request, ref bool requestProcessed)
    {
      bool error = false;
      // queueAsCommand is assigned on every path before it is read, so it needs no initial value.
      bool queueAsCommand;
      // acquiredLock records the object actually entered, so the finally exits that same object
      // rather than calling AcquireLock again.
      object acquiredLock = null;
      foreach (IsaComList q in comRSICmgIxdQueue) {
        // string.Equals without a comparison type is ordinal and case-sensitive, which is stricter
        // than the case-insensitive port match used for the manager lists.
        if (string.Equals(q.IsaTargetConnectionParameter, request.AddressSpaceElement.IsaRSIParameter.port)) {
          // CommandStatus is never queued. The list's current status is returned as a GOOD value
          // stamped with the current UTC time.
          if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.CommandStatus, StringComparison.OrdinalIgnoreCase) == 0) {
            request.Value = new Softing.OPCToolbox.ValueQT(q.CommandStatus, EnumQuality.GOOD, DateTime.UtcNow);
            request.Result = EnumResultCode.S_OK;
            request.Complete();
            // Completing the last open request of the transaction also completes the transaction.
            if (this.IsEmpty)
              this.CompleteRequests();
            // true marks the request as finished here, and requestProcessed stops every later
            // branch and list from adding it.
            error = true;
            requestProcessed = true;
          }
          // requestProcessed carries over between iterations, so once one list takes the request,
          // the remaining matching lists skip it.
          if (!requestProcessed) {
            {
              bool lockTaken = false;
              try {
                // The overload with ref lockTaken lets the finally tell whether the lock was
                // actually entered before it calls Exit.
                System.Threading.Monitor.Enter(acquiredLock = q.AcquireLock(), ref lockTaken);
                // TargetAlive is checked before the management test, so it is queued as
                // IsaIsTargetAlive for any element kind and without touching CommandStatus.
                if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.TargetAlive, StringComparison.OrdinalIgnoreCase) == 0) {
                  request.IsaTransactionType = EtcpRequestCode.IsaIsTargetAlive;
                  q.Add(request, this);
                  requestProcessed = true;
                } else if (request.AddressSpaceElement.IsaProjectElement == EnumIsaProjectElement.RESOURCE_MANAGEMENT) {
                  // While queueAsCommand stays set, the list's CommandStatus becomes RUNNING
                  // before the add. Status reads clear it and add directly, leaving CommandStatus
                  // unchanged.
                  queueAsCommand = true;
                  // Each command name below is accepted only for writes. A read of such a name
                  // falls through the chain to the final else and is not queued.
                  if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.OffLineDownload, StringComparison.OrdinalIgnoreCase) == 0 && request.TransactionType == EnumTransactionType.WRITE) {
                    OpcForm.OPCLog.Info("IsaTransaction: Send IsaDownloadProject");
                    request.IsaTransactionType = EtcpRequestCode.IsaDownloadProject;
                  } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.OffLineDownloadAndSave, StringComparison.OrdinalIgnoreCase) == 0 && request.TransactionType == EnumTransactionType.WRITE) {
                    OpcForm.OPCLog.Info("IsaTransaction: Send IsaDownloadProjectAndSave");
                    request.IsaTransactionType = EtcpRequestCode.IsaDownloadProjectAndSave;
                  } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.OnLineChangeConfigure, StringComparison.OrdinalIgnoreCase) == 0 && request.TransactionType == EnumTransactionType.WRITE) {
                    OpcForm.OPCLog.Info("IsaTransaction: Send IsaDownloadModification");
                    request.IsaTransactionType = EtcpRequestCode.IsaDownloadModification;
                  } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.OffLineUploadFiles, StringComparison.OrdinalIgnoreCase) == 0 && request.TransactionType == EnumTransactionType.WRITE) {
                    OpcForm.OPCLog.Info("IsaTransaction: Send IsaUploadFiles");
                    request.IsaTransactionType = EtcpRequestCode.IsaUploadFiles;
                  } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.LoadSymbols, StringComparison.OrdinalIgnoreCase) == 0 && request.TransactionType == EnumTransactionType.WRITE) {
                    OpcForm.OPCLog.Info("IsaTransaction: Send Load Symbols");
                    request.IsaTransactionType = EtcpRequestCode.IsaLoadSymbols;
                  } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.HotRestartFreeze, StringComparison.OrdinalIgnoreCase) == 0 && request.TransactionType == EnumTransactionType.WRITE) {
                    OpcForm.OPCLog.Info("IsaTransaction: Send IsaHotRestartFreeze");
                    request.IsaTransactionType = EtcpRequestCode.IsaHotRestartFreeze;
                  } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.HotRestartRestore, StringComparison.OrdinalIgnoreCase) == 0 && request.TransactionType == EnumTransactionType.WRITE) {
                    OpcForm.OPCLog.Info("IsaTransaction: Send IsaHotRestartRestore");
                    request.IsaTransactionType = EtcpRequestCode.IsaHotRestartRestore;
                  } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.Restore, StringComparison.OrdinalIgnoreCase) == 0 && request.TransactionType == EnumTransactionType.WRITE) {
                    OpcForm.OPCLog.Info("IsaTransaction: Send IsaRestoreResource");
                    request.IsaTransactionType = EtcpRequestCode.IsaRestoreResource;
                  } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.CommAverageTime, StringComparison.OrdinalIgnoreCase) == 0) {
                    // The Comm timing and counter names are queued as statistics queries for any
                    // transaction type, without changing CommandStatus.
                    OpcForm.OPCLog.Debug("IsaTransaction: Send CommAverageTimes");
                    request.IsaTransactionType = EtcpRequestCode.IsaCommAverageTime;
                    queueAsCommand = false;
                    q.Add(request, this);
                    requestProcessed = true;
                  } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.CommMaxTime, StringComparison.OrdinalIgnoreCase) == 0) {
                    OpcForm.OPCLog.Debug("IsaTransaction: Send CommAverageTimes");
                    request.IsaTransactionType = EtcpRequestCode.IsaCommMaxTime;
                    queueAsCommand = false;
                    q.Add(request, this);
                    requestProcessed = true;
                  } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.CommMinTime, StringComparison.OrdinalIgnoreCase) == 0) {
                    OpcForm.OPCLog.Debug("IsaTransaction: Send CommAverageTimes");
                    request.IsaTransactionType = EtcpRequestCode.IsaCommMinTime;
                    queueAsCommand = false;
                    q.Add(request, this);
                    requestProcessed = true;
                  } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.CommNumber, StringComparison.OrdinalIgnoreCase) == 0) {
                    OpcForm.OPCLog.Debug("IsaTransaction: Send CommAverageTimes");
                    request.IsaTransactionType = EtcpRequestCode.IsaCommNumber;
                    queueAsCommand = false;
                    q.Add(request, this);
                    requestProcessed = true;
                  } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.ScheduledOthersRequestsPending, StringComparison.OrdinalIgnoreCase) == 0) {
                    OpcForm.OPCLog.Debug("IsaTransaction: Send ScheduledOthersRequestsPending");
                    request.IsaTransactionType = EtcpRequestCode.IsaScheduledOthersRequestsPending;
                    queueAsCommand = false;
                    q.Add(request, this);
                    requestProcessed = true;
                  } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.Info2, StringComparison.OrdinalIgnoreCase) == 0) {
                    OpcForm.OPCLog.Debug("IsaTransaction: Send IsaGetResourceInfo");
                    request.IsaTransactionType = EtcpRequestCode.IsaGetResourceInfo;
                    queueAsCommand = false;
                    q.Add(request, this);
                    requestProcessed = true;
                  } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.RunningCrc, StringComparison.OrdinalIgnoreCase) == 0) {
                    OpcForm.OPCLog.Debug("IsaTransaction: Send IsaGetRunningCrc");
                    request.IsaTransactionType = EtcpRequestCode.IsaGetRunningCrc;
                    queueAsCommand = false;
                    q.Add(request, this);
                    requestProcessed = true;
                  } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.RunningDate, StringComparison.OrdinalIgnoreCase) == 0) {
                    OpcForm.OPCLog.Debug("IsaTransaction: Send IsaGetRunningDate");
                    request.IsaTransactionType = EtcpRequestCode.IsaGetRunningDate;
                    queueAsCommand = false;
                    q.Add(request, this);
                    requestProcessed = true;
                  } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.RunningVersion, StringComparison.OrdinalIgnoreCase) == 0) {
                    OpcForm.OPCLog.Debug("IsaTransaction: Send IsaGetRunningVersion");
                    request.IsaTransactionType = EtcpRequestCode.IsaGetRunningVersion;
                    queueAsCommand = false;
                    q.Add(request, this);
                    requestProcessed = true;
                  } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.ResourceCrcMismatch, StringComparison.OrdinalIgnoreCase) == 0) {
                    // ResourceCrcMismatch and GetResourceCapabilities keep queueAsCommand set, so
                    // even a read of them marks the list RUNNING before the add.
                    OpcForm.OPCLog.Debug("IsaTransaction: Send ResourceCrcMismatch");
                    request.IsaTransactionType = EtcpRequestCode.IsaIsResourceCrcMismatch;
                  } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.GetResourceCapabilities, StringComparison.OrdinalIgnoreCase) == 0) {
                    OpcForm.OPCLog.Info("IsaTransaction: Send IsaGetResourceCapabilities");
                    request.IsaTransactionType = EtcpRequestCode.IsaGetResourceCapabilities;
                  } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.SetBreakPoint, StringComparison.OrdinalIgnoreCase) == 0 && request.TransactionType == EnumTransactionType.WRITE) {
                    OpcForm.OPCLog.Info("IsaTransaction: Send IsaSetBreakPoint");
                    request.IsaTransactionType = EtcpRequestCode.IsaSetBreakpoint;
                  } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.RemoveAllBreakpoint, StringComparison.OrdinalIgnoreCase) == 0 && request.TransactionType == EnumTransactionType.WRITE) {
                    request.IsaTransactionType = EtcpRequestCode.IsaRemoveAllBreakpoint;
                  } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.RemoveBreakpoint, StringComparison.OrdinalIgnoreCase) == 0 && request.TransactionType == EnumTransactionType.WRITE) {
                    OpcForm.OPCLog.Info("IsaTransaction: Send IsaRemoveBreakpoint");
                    request.IsaTransactionType = EtcpRequestCode.IsaRemoveBreakpoint;
                  } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.GetBreakpointList, StringComparison.OrdinalIgnoreCase) == 0) {
                    // GetBreakpointList is accepted in both directions: a write is tagged
                    // IsaSetToGetResourceBreakList and a read IsaGetResourceBreakList. Both keep
                    // queueAsCommand set.
                    if (request.TransactionType == EnumTransactionType.WRITE) {
                      OpcForm.OPCLog.Info("IsaTransaction: Send IsaGetResourceBreakpointList");
                      request.IsaTransactionType = EtcpRequestCode.IsaSetToGetResourceBreakList;
                    } else
                      request.IsaTransactionType = EtcpRequestCode.IsaGetResourceBreakList;
                  } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.PouInfo, StringComparison.OrdinalIgnoreCase) == 0) {
                    request.IsaTransactionType = EtcpRequestCode.IsaGetPouInfo;
                  } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.GetCallStack, StringComparison.OrdinalIgnoreCase) == 0) {
                    OpcForm.OPCLog.Info("IsaTransaction: Send GetCallStack");
                    request.IsaTransactionType = EtcpRequestCode.IsaGetResourceCallStack;
                    queueAsCommand = false;
                    q.Add(request, this);
                    requestProcessed = true;
                  } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.DownloadSymbolTable, StringComparison.OrdinalIgnoreCase) == 0 && request.TransactionType == EnumTransactionType.WRITE) {
                    OpcForm.OPCLog.Info("IsaTransaction: Send IsaDownloadSymbolTable");
                    request.IsaTransactionType = EtcpRequestCode.IsaDownloadSymbolTable;
                  } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.RunningStatus, StringComparison.OrdinalIgnoreCase) == 0) {
                    // RunningStatus writes carry a command value, while reads become
                    // IsaGetResourceRunningState queries that are added straight away.
                    if (request.TransactionType == EnumTransactionType.WRITE) {
                      // The unboxing cast requires Value.Data to be a boxed sbyte; any other type
                      // throws InvalidCastException, and the finally still releases the lock. Per
                      // the log lines, 6 maps to stop, 8 to start and 1 through 5 to a step
                      // command; any other value is not queued.
                      if ((sbyte)request.Value.Data == 6) {
                        OpcForm.OPCLog.Info("IsaTransaction: Send IsaStopResource");
                        request.IsaTransactionType = EtcpRequestCode.IsaStopResource;
                      } else if ((sbyte)request.Value.Data == 8) {
                        OpcForm.OPCLog.Info("IsaTransaction: Send IsaStartResource");
                        request.IsaTransactionType = EtcpRequestCode.IsaStartResource;
                      } else if ((sbyte)request.Value.Data == 3 || (sbyte)request.Value.Data == 1
                        || (sbyte)request.Value.Data == 2 || (sbyte)request.Value.Data == 4 //run
                        || (sbyte)request.Value.Data == 5) {
                        OpcForm.OPCLog.Info("IsaTransaction: Send IsaStepCommand");
                        request.IsaTransactionType = EtcpRequestCode.IsaStepCommand;
                      } else
                        queueAsCommand = false;
                    } else {
                      // A RunningStatus read is a plain query: it is queued at once and
                      // CommandStatus is left alone.
                      queueAsCommand = false;
                      request.IsaTransactionType = EtcpRequestCode.IsaGetResourceRunningState;
                      OpcForm.OPCLog.Debug("IsaTransaction: Send IsaGetResourceRunningState");
                      q.Add(request, this);
                      requestProcessed = true;
                    }
                  } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.CycleTime, StringComparison.OrdinalIgnoreCase) == 0 && request.TransactionType == EnumTransactionType.WRITE) {
                    OpcForm.OPCLog.Info("IsaTransaction: Send IsaSetCycleTime");
                    request.IsaTransactionType = EtcpRequestCode.IsaSetCycleTime;
                  } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.CreateResource, StringComparison.OrdinalIgnoreCase) == 0 && request.TransactionType == EnumTransactionType.WRITE) {
                    // CreateResource, CustomCommand, KillResource and DownloadUserFiles go to this
                    // same RSI list, whereas ETCP and CIP send them to their separate Cmg lists.
                    OpcForm.OPCLog.Info("IsaTransaction: Send IsaCreateResource to Cmg:" + q.IsaTargetConnectionParameter);
                    request.IsaTransactionType = EtcpRequestCode.IsaCreateResource;
                  } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.CustomCommand, StringComparison.OrdinalIgnoreCase) == 0 && request.TransactionType == EnumTransactionType.WRITE) {
                    OpcForm.OPCLog.Info("IsaTransaction: Send IsaCustomCommand to Cmg:" + q.IsaTargetConnectionParameter);
                    request.IsaTransactionType = EtcpRequestCode.IsaCustomCommand;
                  } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.KillResource, StringComparison.OrdinalIgnoreCase) == 0 && request.TransactionType == EnumTransactionType.WRITE) {
                    OpcForm.OPCLog.Info("IsaTransaction: Send IsaKillResource to Cmg:" + q.IsaTargetConnectionParameter);
                    request.IsaTransactionType = EtcpRequestCode.IsaKillResource;
                  } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.DownloadUserFiles, StringComparison.OrdinalIgnoreCase) == 0 && request.TransactionType == EnumTransactionType.WRITE) {
                    OpcForm.OPCLog.Info("IsaTransaction: Send IsaDownloadUserFiles to Cmg:" + q.IsaTargetConnectionParameter);
                    request.IsaTransactionType = EtcpRequestCode.IsaDownloadUserFiles;
                  } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.StoredCrc, StringComparison.OrdinalIgnoreCase) == 0) {
                    // Stored CRC, date and version are queries on this path and bypass the RUNNING
                    // status, while the Cmg lists queue them as commands.
                    OpcForm.OPCLog.Debug("IsaTransaction: Send IsaGetStoredCrc");
                    request.IsaTransactionType = EtcpRequestCode.IsaGetStoredCrc;
                    queueAsCommand = false;
                    q.Add(request, this);
                    requestProcessed = true;
                  } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.StoredDate, StringComparison.OrdinalIgnoreCase) == 0) {
                    OpcForm.OPCLog.Debug("IsaTransaction: Send IsaGetStoredDate");
                    request.IsaTransactionType = EtcpRequestCode.IsaGetStoredDate;
                    queueAsCommand = false;
                    q.Add(request, this);
                    requestProcessed = true;
                  } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.StoredVersion, StringComparison.OrdinalIgnoreCase) == 0) {
                    OpcForm.OPCLog.Debug("IsaTransaction: Send IsaGetStoredVersion");
                    request.IsaTransactionType = EtcpRequestCode.IsaGetStoredVersion;
                    queueAsCommand = false;
                    q.Add(request, this);
                    requestProcessed = true;
                  } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.GetActiveResList, StringComparison.OrdinalIgnoreCase) == 0) {
                    // GetActiveResList and GetStoredResList have no transaction-type test and keep
                    // queueAsCommand set.
                    request.IsaTransactionType = EtcpRequestCode.IsaGetActiveResList;
                  } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.GetStoredResList, StringComparison.OrdinalIgnoreCase) == 0) {
                    request.IsaTransactionType = EtcpRequestCode.IsaGetStoredResList;
                  } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.GetSystemEvents, StringComparison.OrdinalIgnoreCase) == 0 && request.TransactionType == EnumTransactionType.WRITE) {
                    OpcForm.OPCLog.Debug("IsaTransaction: Send GetSystemEvents to Cmg:" + q.IsaTargetConnectionParameter);
                    request.IsaTransactionType = EtcpRequestCode.IsaGetSystemEvents;
                  } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.CleanStorage, StringComparison.OrdinalIgnoreCase) == 0 && request.TransactionType == EnumTransactionType.WRITE) {
                    OpcForm.OPCLog.Info("IsaTransaction: Send IsaStorageCleanup to Cmg:" + q.IsaTargetConnectionParameter);
                    request.IsaTransactionType = EtcpRequestCode.IsaStorageCleanup;
                  } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.ChangePassword, StringComparison.OrdinalIgnoreCase) == 0 && request.TransactionType == EnumTransactionType.WRITE) {
                    OpcForm.OPCLog.Info("IsaTransaction: Send IsaChangePassword to Cmg:" + q.IsaTargetConnectionParameter);
                    request.IsaTransactionType = EtcpRequestCode.IsaChangePassword;
                  } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.EnterPassword, StringComparison.OrdinalIgnoreCase) == 0 && request.TransactionType == EnumTransactionType.WRITE) {
                    // The password and routing-table writes, which have their own Ixd lists on the
                    // other networks, are handled by this RSI list as well.
                    OpcForm.OPCLog.Info("IsaTransaction: Send EnterPassword to IXD:" + q.IsaTargetConnectionParameter);
                    request.IsaTransactionType = EtcpRequestCode.IsaCheckPassword;
                  } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.DownloadRoutingTable, StringComparison.OrdinalIgnoreCase) == 0 && request.TransactionType == EnumTransactionType.WRITE) {
                    OpcForm.OPCLog.Info("IsaTransaction: Send IsaDownloadNetworkConf to IXD:" + q.IsaTargetConnectionParameter);
                    request.IsaTransactionType = EtcpRequestCode.IsaDownloadNetworkConf;
                  } else {
                    // Any other management name, or a listed command name arriving as a read, ends
                    // here unqueued. requestProcessed stays false, so AddRequestToComList treats
                    // the request as unroutable.
                    queueAsCommand = false;

                  }
                  // Both the status change and the add happen while the list lock taken above is
                  // held.
                  if (queueAsCommand) {
                    q.CommandStatus = ThreadCommandStatus.RUNNING;
                    q.Add(request, this);
                    requestProcessed = true;
                  }
                } else {
                  // Non-management requests on this path are queued with their current code,
                  // except locked variables, which switch to IsaChangeLock.
                  requestProcessed = true;
                  if (request.AddressSpaceElement.IsaProjectElement == EnumIsaProjectElement.VARIABLE_LOCKED)
                    request.IsaTransactionType = EtcpRequestCode.IsaChangeLock;
                  q.Add(request, this);
                }
              } finally {
                // Exit is called on the stored object only when Enter succeeded, so an exception
                // from AcquireLock or Enter does not lead to an unmatched Exit.
                if (lockTaken)
                  System.Threading.Monitor.Exit(acquiredLock);
              }
            }
          }
        }
      }
      // error is true only when CommandStatus was answered on the spot.
      return error;
    }

    /// <summary>
    /// Driver-network version of the others-list routing. Unlike the ETCP version, it does not
    /// filter lists by target and takes no lock. It also knows the extra on-line change and save
    /// names, the custom-command state reads and SaveResourceCode, but not LoadSymbols.
    /// </summary>
    private bool AddRequestToCipOthersRequestQueue(IsaRequest request, ref bool requestProcessed)
    {
      bool error = false;
      bool queueAsCommand;
      // Each CIP others list is visited in turn. With no target check, the first list reached
      // takes any request it accepts, and later lists skip it through requestProcessed.
      foreach (IsaComList q in comCIPOthersRequestQueue) {
        {
          // CommandStatus returns the list's current status as a GOOD value with the current UTC
          // time instead of queuing anything.
          if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.CommandStatus, StringComparison.OrdinalIgnoreCase) == 0) {
            request.Value = new Softing.OPCToolbox.ValueQT(q.CommandStatus, EnumQuality.GOOD, DateTime.UtcNow);
            request.Result = EnumResultCode.S_OK;
            request.Complete();
            if (this.IsEmpty)
              this.CompleteRequests();
            error = true;
            requestProcessed = true;
          }
          if (!requestProcessed) {
            // Management elements pick a code by name; any other element is queued below as a
            // variable write.
            if (request.AddressSpaceElement.IsaProjectElement == EnumIsaProjectElement.RESOURCE_MANAGEMENT) {
              // If queueAsCommand is still true after the chain, the list is marked RUNNING and
              // the request queued. Query names clear it and add the request themselves, and
              // unknown names clear it without adding.
              queueAsCommand = true;
              if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.OffLineDownload, StringComparison.OrdinalIgnoreCase) == 0 && request.TransactionType == EnumTransactionType.WRITE) {
                OpcForm.OPCLog.Info("IsaTransaction: Send CIP IsaDownloadProject");
                request.IsaTransactionType = EtcpRequestCode.IsaDownloadProject;
              } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.OffLineDownloadAndSave, StringComparison.OrdinalIgnoreCase) == 0 && request.TransactionType == EnumTransactionType.WRITE) {
                OpcForm.OPCLog.Info("IsaTransaction: Send CIP IsaDownloadProjectAndSave");
                request.IsaTransactionType = EtcpRequestCode.IsaDownloadProjectAndSave;
              } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.OnLineChangeConfigure, StringComparison.OrdinalIgnoreCase) == 0 && request.TransactionType == EnumTransactionType.WRITE) {
                OpcForm.OPCLog.Info("IsaTransaction: Send CIP IsaDownloadModification");
                request.IsaTransactionType = EtcpRequestCode.IsaDownloadModification;
              } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.OnLineChangeConfigureAndSave, StringComparison.OrdinalIgnoreCase) == 0 && request.TransactionType == EnumTransactionType.WRITE) {
                // The save, agreement and accept variants exist only on this CIP path, and like
                // the other downloads they are accepted only as writes.
                OpcForm.OPCLog.Info("IsaTransaction: Send CIP IsaDownloadModificationAndSave");
                request.IsaTransactionType = EtcpRequestCode.IsaDownloadModificationAndSave;
              } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.OnLineChangeDownloadForAgreement, StringComparison.OrdinalIgnoreCase) == 0 && request.TransactionType == EnumTransactionType.WRITE) {
                OpcForm.OPCLog.Info("IsaTransaction: Send CIP DownloadModificationForAgreement");
                request.IsaTransactionType = EtcpRequestCode.IsaDownloadModificationForAgreement;
              } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.OnLineChangeAccept, StringComparison.OrdinalIgnoreCase) == 0 && request.TransactionType == EnumTransactionType.WRITE) {
                OpcForm.OPCLog.Info("IsaTransaction: Send CIP OnLineChangeAccept");
                request.IsaTransactionType = EtcpRequestCode.IsaDownloadedModificationAccept;
              } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.SaveResourceCode, StringComparison.OrdinalIgnoreCase) == 0 && request.TransactionType == EnumTransactionType.WRITE) {
                // The log names the list's resource number, which CIP others lists never compare
                // with the element's.
                OpcForm.OPCLog.Info("IsaTransaction: Send SaveResourceCode to R:" + q.IsaTargetResNb);
                request.IsaTransactionType = EtcpRequestCode.IsaSaveResourceCode;
              } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.OnLineChangeAcceptAndSave, StringComparison.OrdinalIgnoreCase) == 0 && request.TransactionType == EnumTransactionType.WRITE) {
                OpcForm.OPCLog.Info("IsaTransaction: Send CIP OnLineChangeAcceptAndSave");
                request.IsaTransactionType = EtcpRequestCode.IsaDownloadedModificationAcceptAndSave;
              } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.OffLineUploadFiles, StringComparison.OrdinalIgnoreCase) == 0 && request.TransactionType == EnumTransactionType.WRITE) {
                OpcForm.OPCLog.Info("IsaTransaction: Send CIP IsaUploadFiles");
                request.IsaTransactionType = EtcpRequestCode.IsaUploadFiles;
              } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.HotRestartFreeze, StringComparison.OrdinalIgnoreCase) == 0 && request.TransactionType == EnumTransactionType.WRITE) {
                OpcForm.OPCLog.Info("IsaTransaction: Send CIP IsaHotRestartFreeze");
                request.IsaTransactionType = EtcpRequestCode.IsaHotRestartFreeze;
              } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.HotRestartRestore, StringComparison.OrdinalIgnoreCase) == 0 && request.TransactionType == EnumTransactionType.WRITE) {
                OpcForm.OPCLog.Info("IsaTransaction: Send CIP IsaHotRestartRestore");
                request.IsaTransactionType = EtcpRequestCode.IsaHotRestartRestore;
              } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.Restore, StringComparison.OrdinalIgnoreCase) == 0 && request.TransactionType == EnumTransactionType.WRITE) {
                OpcForm.OPCLog.Info("IsaTransaction: Send CIP IsaRestoreResource");
                request.IsaTransactionType = EtcpRequestCode.IsaRestoreResource;
              } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.CommAverageTime, StringComparison.OrdinalIgnoreCase) == 0) {
                OpcForm.OPCLog.Debug("IsaTransaction: Send CIP CommAverageTimes");
                request.IsaTransactionType = EtcpRequestCode.IsaCommAverageTime;
                queueAsCommand = false;
                q.Add(request, this);
                requestProcessed = true;
              } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.CommMaxTime, StringComparison.OrdinalIgnoreCase) == 0) {
                OpcForm.OPCLog.Debug("IsaTransaction: Send CIP CommAverageTimes");
                request.IsaTransactionType = EtcpRequestCode.IsaCommMaxTime;
                queueAsCommand = false;
                q.Add(request, this);
                requestProcessed = true;
              } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.CommMinTime, StringComparison.OrdinalIgnoreCase) == 0) {
                OpcForm.OPCLog.Debug("IsaTransaction: Send CIP CommAverageTimes");
                request.IsaTransactionType = EtcpRequestCode.IsaCommMinTime;
                queueAsCommand = false;
                q.Add(request, this);
                requestProcessed = true;
              } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.CommNumber, StringComparison.OrdinalIgnoreCase) == 0) {
                OpcForm.OPCLog.Debug("IsaTransaction: Send CIP CommAverageTimes");
                request.IsaTransactionType = EtcpRequestCode.IsaCommNumber;
                queueAsCommand = false;
                q.Add(request, this);
                requestProcessed = true;
              } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.ScheduledOthersRequestsPending, StringComparison.OrdinalIgnoreCase) == 0) {
                OpcForm.OPCLog.Debug("IsaTransaction: Send CIP ScheduledOthersRequestsPending");
                request.IsaTransactionType = EtcpRequestCode.IsaScheduledOthersRequestsPending;
                queueAsCommand = false;
                q.Add(request, this);
                requestProcessed = true;
              } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.Info2, StringComparison.OrdinalIgnoreCase) == 0) {
                OpcForm.OPCLog.Debug("IsaTransaction: Send CIP IsaGetResourceInfo");
                request.IsaTransactionType = EtcpRequestCode.IsaGetResourceInfo;
                queueAsCommand = false;
                q.Add(request, this);
                requestProcessed = true;
              } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.RunningCrc, StringComparison.OrdinalIgnoreCase) == 0) {
                OpcForm.OPCLog.Debug("IsaTransaction: Send CIP IsaGetRunningCrc");
                request.IsaTransactionType = EtcpRequestCode.IsaGetRunningCrc;
                queueAsCommand = false;
                q.Add(request, this);
                requestProcessed = true;
              } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.RunningDate, StringComparison.OrdinalIgnoreCase) == 0) {
                OpcForm.OPCLog.Debug("IsaTransaction: Send CIP IsaGetRunningDate");
                request.IsaTransactionType = EtcpRequestCode.IsaGetRunningDate;
                queueAsCommand = false;
                q.Add(request, this);
                requestProcessed = true;
              } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.RunningVersion, StringComparison.OrdinalIgnoreCase) == 0) {
                OpcForm.OPCLog.Debug("IsaTransaction: Send CIP IsaGetRunningVersion");
                request.IsaTransactionType = EtcpRequestCode.IsaGetRunningVersion;
                queueAsCommand = false;
                q.Add(request, this);
                requestProcessed = true;
              } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.ResourceCrcMismatch, StringComparison.OrdinalIgnoreCase) == 0) {
                OpcForm.OPCLog.Debug("IsaTransaction: Send CIP ResourceCrcMismatch");
                request.IsaTransactionType = EtcpRequestCode.IsaIsResourceCrcMismatch;
              } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.GetResourceCapabilities, StringComparison.OrdinalIgnoreCase) == 0) {
                OpcForm.OPCLog.Info("IsaTransaction: Send CIP IsaGetResourceCapabilities");
                request.IsaTransactionType = EtcpRequestCode.IsaGetResourceCapabilities;
              } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.SetBreakPoint, StringComparison.OrdinalIgnoreCase) == 0 && request.TransactionType == EnumTransactionType.WRITE) {
                OpcForm.OPCLog.Info("IsaTransaction: Send CIP IsaSetBreakPoint");
                request.IsaTransactionType = EtcpRequestCode.IsaSetBreakpoint;
              } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.RemoveAllBreakpoint, StringComparison.OrdinalIgnoreCase) == 0 && request.TransactionType == EnumTransactionType.WRITE) {
                request.IsaTransactionType = EtcpRequestCode.IsaRemoveAllBreakpoint;
              } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.RemoveBreakpoint, StringComparison.OrdinalIgnoreCase) == 0 && request.TransactionType == EnumTransactionType.WRITE) {
                OpcForm.OPCLog.Info("IsaTransaction: Send CIP IsaRemoveBreakpoint");
                request.IsaTransactionType = EtcpRequestCode.IsaRemoveBreakpoint;
              } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.GetBreakpointList, StringComparison.OrdinalIgnoreCase) == 0) {
                if (request.TransactionType == EnumTransactionType.WRITE) {
                  OpcForm.OPCLog.Info("IsaTransaction: Send CIP IsaGetResourceBreakpointList");
                  request.IsaTransactionType = EtcpRequestCode.IsaSetToGetResourceBreakList;
                } else
                  request.IsaTransactionType = EtcpRequestCode.IsaGetResourceBreakList;
              } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.GetCallStack, StringComparison.OrdinalIgnoreCase) == 0) {
                OpcForm.OPCLog.Debug("IsaTransaction: Send CIP GetCallStack");
                request.IsaTransactionType = EtcpRequestCode.IsaGetResourceCallStack;
                queueAsCommand = false;
                q.Add(request, this);
                requestProcessed = true;
              } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.CycleTime, StringComparison.OrdinalIgnoreCase) == 0 && request.TransactionType == EnumTransactionType.WRITE) {
                OpcForm.OPCLog.Info("IsaTransaction: Send CIP IsaSetCycleTime");
                request.IsaTransactionType = EtcpRequestCode.IsaSetCycleTime;
              } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.DownloadSymbolTable, StringComparison.OrdinalIgnoreCase) == 0 && request.TransactionType == EnumTransactionType.WRITE) {
                OpcForm.OPCLog.Info("IsaTransaction: Send CIP IsaDownloadSymbolTable");
                request.IsaTransactionType = EtcpRequestCode.IsaDownloadSymbolTable;
              } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.RunningStatus, StringComparison.OrdinalIgnoreCase) == 0) {
                if (request.TransactionType == EnumTransactionType.WRITE) {
                  // Uses the same sbyte value mapping as the other paths: 6, 8, or 1 to 5. If Data
                  // is not a boxed sbyte, the cast throws InvalidCastException, and the catch-all
                  // in HandleWriteRequests stops the remaining writes.
                  if ((sbyte)request.Value.Data == 6) {
                    OpcForm.OPCLog.Info("IsaTransaction: Send CIP IsaStopResource");
                    request.IsaTransactionType = EtcpRequestCode.IsaStopResource;
                  } else if ((sbyte)request.Value.Data == 8) {
                    OpcForm.OPCLog.Info("IsaTransaction: Send CIP IsaStartResource");
                    request.IsaTransactionType = EtcpRequestCode.IsaStartResource;
                  } else if ((sbyte)request.Value.Data == 3 || (sbyte)request.Value.Data == 1
                        || (sbyte)request.Value.Data == 2 || (sbyte)request.Value.Data == 4 //run
                        || (sbyte)request.Value.Data == 5) {
                    OpcForm.OPCLog.Info("IsaTransaction: Send CIP IsaStepCommand");
                    request.IsaTransactionType = EtcpRequestCode.IsaStepCommand;
                  } else
                    queueAsCommand = false;
                } else {
                  queueAsCommand = false;
                  request.IsaTransactionType = EtcpRequestCode.IsaGetResourceRunningState;
                  OpcForm.OPCLog.Debug("IsaTransaction: Send CIP IsaGetResourceRunningState");
                  q.Add(request, this);
                  requestProcessed = true;
                }
              } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.CustomCommand, StringComparison.InvariantCultureIgnoreCase) == 0 &&
                request.AddressSpaceElement.IsaTargetResNb != 0 && request.TransactionType == EnumTransactionType.WRITE) {
                // CustomCommand goes to a resource only when the element has a non-zero resource
                // number. With resource number 0, the chain ends unqueued and the CIP Cmg lists
                // take the request instead. This test uses invariant-culture case folding, while
                // the rest of the chain uses ordinal case folding.
                OpcForm.OPCLog.Info("IsaTransaction: Send IsaCustomCommand to Resource");
                request.IsaTransactionType = EtcpRequestCode.IsaCustomCommand;
              } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.GetCustomCommandServerState, StringComparison.OrdinalIgnoreCase) == 0 && request.TransactionType == EnumTransactionType.READ) {
                // The custom-command state and return-code names are accepted only as reads, yet
                // they keep queueAsCommand set, so reading them also marks the list RUNNING.
                request.IsaTransactionType = EtcpRequestCode.IsaGetCustomCommandServerState;
              } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.GetCustomCommandReturnCode, StringComparison.OrdinalIgnoreCase) == 0 && request.TransactionType == EnumTransactionType.READ) {
                request.IsaTransactionType = EtcpRequestCode.IsaGetCustomCommandReturnCode;
              } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.GetCustomCommandReturnCodeString, StringComparison.OrdinalIgnoreCase) == 0 && request.TransactionType == EnumTransactionType.READ) {
                request.IsaTransactionType = EtcpRequestCode.IsaGetCustomCommandReturnCodeString;
              } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.PouInfo, StringComparison.OrdinalIgnoreCase) == 0) {
                request.IsaTransactionType = EtcpRequestCode.IsaGetPouInfo;
              } else {
                // Unknown names end here unqueued, and AddRequestToComList then offers management
                // requests to the CIP Cmg and Ixd lists.
                queueAsCommand = false;
              }
              if (queueAsCommand) {
                q.CommandStatus = ThreadCommandStatus.RUNNING;
                q.Add(request, this);
                requestProcessed = true;
              }
            } else {
              // Non-management requests are taken by the first CIP others list, and locked
              // variables become IsaChangeLock.
              requestProcessed = true;
              if (request.AddressSpaceElement.IsaProjectElement == EnumIsaProjectElement.VARIABLE_LOCKED)
                request.IsaTransactionType = EtcpRequestCode.IsaChangeLock;
              q.Add(request, this);
            }
          }
        }
      }
      // error is true only after a CommandStatus answer.
      return error;
    }

    /// <summary>
    /// ETCP version: offers the request to every others list whose resource number and target IP
    /// both match, and takes no lock itself. HandleWriteRequests holds these locks while it routes
    /// writes, but the read path does not. CommandStatus is answered locally, management names
    /// become commands or queries, and any other element is queued as a variable write.
    /// </summary>
    private bool AddRequestToOthersRequestQueue(IsaRequest request, ref bool requestProcessed)
    {
      bool error = false;
      bool queueAsCommand;
      foreach (IsaComList q in comETCPResOthersRequestQueue) {
        // string.Compare without options is culture-sensitive and case-sensitive, unlike the
        // ordinal equality used for the read lists.
        if ((q.IsaTargetResNb == request.AddressSpaceElement.IsaTargetResNb)
          && string.Compare(q.IsaTargetConnectionParameter, request.AddressSpaceElement.IsaTargetIp) == 0) {
          // CommandStatus is answered immediately from the list's own status and never queued.
          if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.CommandStatus, StringComparison.OrdinalIgnoreCase) == 0) {
            request.Value = new Softing.OPCToolbox.ValueQT(q.CommandStatus, EnumQuality.GOOD, DateTime.UtcNow);
            request.Result = EnumResultCode.S_OK;
            request.Complete();
            if (this.IsEmpty)
              this.CompleteRequests();
            error = true;
            requestProcessed = true;
          }
          // Once a list has taken or answered the request, requestProcessed keeps any further
          // matching list from queuing it again.
          if (!requestProcessed) {
            if (request.AddressSpaceElement.IsaProjectElement == EnumIsaProjectElement.RESOURCE_MANAGEMENT) {
              // Management names that match nothing end with queueAsCommand false and are left for
              // the Cmg and Ixd lists.
              queueAsCommand = true;
              if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.OffLineDownload, StringComparison.OrdinalIgnoreCase) == 0 && request.TransactionType == EnumTransactionType.WRITE) {
                OpcForm.OPCLog.Info("IsaTransaction: Send IsaDownloadProject");
                request.IsaTransactionType = EtcpRequestCode.IsaDownloadProject;
              } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.OffLineDownloadAndSave, StringComparison.OrdinalIgnoreCase) == 0 && request.TransactionType == EnumTransactionType.WRITE) {
                OpcForm.OPCLog.Info("IsaTransaction: Send IsaDownloadProjectAndSave");
                request.IsaTransactionType = EtcpRequestCode.IsaDownloadProjectAndSave;
              } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.OnLineChangeConfigure, StringComparison.OrdinalIgnoreCase) == 0 && request.TransactionType == EnumTransactionType.WRITE) {
                OpcForm.OPCLog.Info("IsaTransaction: Send IsaDownloadModification");
                request.IsaTransactionType = EtcpRequestCode.IsaDownloadModification;
              } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.OffLineUploadFiles, StringComparison.OrdinalIgnoreCase) == 0 && request.TransactionType == EnumTransactionType.WRITE) {
                OpcForm.OPCLog.Info("IsaTransaction: Send IsaUploadFiles");
                request.IsaTransactionType = EtcpRequestCode.IsaUploadFiles;
              } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.LoadSymbols, StringComparison.OrdinalIgnoreCase) == 0 && request.TransactionType == EnumTransactionType.WRITE) {
                OpcForm.OPCLog.Info("IsaTransaction: Send Load Symbols");
                request.IsaTransactionType = EtcpRequestCode.IsaLoadSymbols;
              } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.HotRestartFreeze, StringComparison.OrdinalIgnoreCase) == 0 && request.TransactionType == EnumTransactionType.WRITE) {
                OpcForm.OPCLog.Info("IsaTransaction: Send IsaHotRestartFreeze");
                request.IsaTransactionType = EtcpRequestCode.IsaHotRestartFreeze;
              } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.HotRestartRestore, StringComparison.OrdinalIgnoreCase) == 0 && request.TransactionType == EnumTransactionType.WRITE) {
                OpcForm.OPCLog.Info("IsaTransaction: Send IsaHotRestartRestore");
                request.IsaTransactionType = EtcpRequestCode.IsaHotRestartRestore;
              } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.Restore, StringComparison.OrdinalIgnoreCase) == 0 && request.TransactionType == EnumTransactionType.WRITE) {
                OpcForm.OPCLog.Info("IsaTransaction: Send IsaRestoreResource");
                request.IsaTransactionType = EtcpRequestCode.IsaRestoreResource;
              } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.CommAverageTime, StringComparison.OrdinalIgnoreCase) == 0) {
                OpcForm.OPCLog.Debug("IsaTransaction: Send CommAverageTimes");
                request.IsaTransactionType = EtcpRequestCode.IsaCommAverageTime;
                queueAsCommand = false;
                q.Add(request, this);
                requestProcessed = true;
              } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.CommMaxTime, StringComparison.OrdinalIgnoreCase) == 0) {
                OpcForm.OPCLog.Debug("IsaTransaction: Send CommAverageTimes");
                request.IsaTransactionType = EtcpRequestCode.IsaCommMaxTime;
                queueAsCommand = false;
                q.Add(request, this);
                requestProcessed = true;
              } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.CommMinTime, StringComparison.OrdinalIgnoreCase) == 0) {
                OpcForm.OPCLog.Debug("IsaTransaction: Send CommAverageTimes");
                request.IsaTransactionType = EtcpRequestCode.IsaCommMinTime;
                queueAsCommand = false;
                q.Add(request, this);
                requestProcessed = true;
              } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.CommNumber, StringComparison.OrdinalIgnoreCase) == 0) {
                OpcForm.OPCLog.Debug("IsaTransaction: Send CommAverageTimes");
                request.IsaTransactionType = EtcpRequestCode.IsaCommNumber;
                queueAsCommand = false;
                q.Add(request, this);
                requestProcessed = true;
              } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.ScheduledOthersRequestsPending, StringComparison.OrdinalIgnoreCase) == 0) {
                OpcForm.OPCLog.Debug("IsaTransaction: Send ScheduledOthersRequestsPending");
                request.IsaTransactionType = EtcpRequestCode.IsaScheduledOthersRequestsPending;
                queueAsCommand = false;
                q.Add(request, this);
                requestProcessed = true;
              } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.Info2, StringComparison.OrdinalIgnoreCase) == 0) {
                OpcForm.OPCLog.Debug("IsaTransaction: Send IsaGetResourceInfo");
                request.IsaTransactionType = EtcpRequestCode.IsaGetResourceInfo;
                queueAsCommand = false;
                q.Add(request, this);
                requestProcessed = true;
              } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.RunningCrc, StringComparison.OrdinalIgnoreCase) == 0) {
                OpcForm.OPCLog.Debug("IsaTransaction: Send IsaGetRunningCrc");
                request.IsaTransactionType = EtcpRequestCode.IsaGetRunningCrc;
                queueAsCommand = false;
                q.Add(request, this);
                requestProcessed = true;
              } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.RunningDate, StringComparison.OrdinalIgnoreCase) == 0) {
                OpcForm.OPCLog.Debug("IsaTransaction: Send IsaGetRunningDate");
                request.IsaTransactionType = EtcpRequestCode.IsaGetRunningDate;
                queueAsCommand = false;
                q.Add(request, this);
                requestProcessed = true;
              } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.RunningVersion, StringComparison.OrdinalIgnoreCase) == 0) {
                OpcForm.OPCLog.Debug("IsaTransaction: Send IsaGetRunningVersion");
                request.IsaTransactionType = EtcpRequestCode.IsaGetRunningVersion;
                queueAsCommand = false;
                q.Add(request, this);
                requestProcessed = true;
              } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.ResourceCrcMismatch, StringComparison.OrdinalIgnoreCase) == 0) {
                // The CRC-mismatch and capabilities queries keep queueAsCommand set, so they are
                // queued as commands whatever the transaction type.
                OpcForm.OPCLog.Debug("IsaTransaction: Send ResourceCrcMismatch");
                request.IsaTransactionType = EtcpRequestCode.IsaIsResourceCrcMismatch;
              } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.GetResourceCapabilities, StringComparison.OrdinalIgnoreCase) == 0) {
                OpcForm.OPCLog.Info("IsaTransaction: Send IsaGetResourceCapabilities");
                request.IsaTransactionType = EtcpRequestCode.IsaGetResourceCapabilities;
              } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.SetBreakPoint, StringComparison.OrdinalIgnoreCase) == 0 && request.TransactionType == EnumTransactionType.WRITE) {
                OpcForm.OPCLog.Info("IsaTransaction: Send IsaSetBreakPoint");
                request.IsaTransactionType = EtcpRequestCode.IsaSetBreakpoint;
              } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.RemoveAllBreakpoint, StringComparison.OrdinalIgnoreCase) == 0 && request.TransactionType == EnumTransactionType.WRITE) {
                request.IsaTransactionType = EtcpRequestCode.IsaRemoveAllBreakpoint;
              } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.RemoveBreakpoint, StringComparison.OrdinalIgnoreCase) == 0 && request.TransactionType == EnumTransactionType.WRITE) {
                OpcForm.OPCLog.Info("IsaTransaction: Send IsaRemoveBreakpoint");
                request.IsaTransactionType = EtcpRequestCode.IsaRemoveBreakpoint;
              } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.GetBreakpointList, StringComparison.OrdinalIgnoreCase) == 0) {
                if (request.TransactionType == EnumTransactionType.WRITE) {
                  OpcForm.OPCLog.Info("IsaTransaction: Send IsaGetResourceBreakpointList");
                  request.IsaTransactionType = EtcpRequestCode.IsaSetToGetResourceBreakList;
                } else
                  request.IsaTransactionType = EtcpRequestCode.IsaGetResourceBreakList;
              } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.PouInfo, StringComparison.OrdinalIgnoreCase) == 0) {
                request.IsaTransactionType = EtcpRequestCode.IsaGetPouInfo;
              } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.GetCallStack, StringComparison.OrdinalIgnoreCase) == 0) {
                OpcForm.OPCLog.Debug("IsaTransaction: Send GetCallStack");
                request.IsaTransactionType = EtcpRequestCode.IsaGetResourceCallStack;
                queueAsCommand = false;
                q.Add(request, this);
                requestProcessed = true;
              } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.CycleTime, StringComparison.OrdinalIgnoreCase) == 0 && request.TransactionType == EnumTransactionType.WRITE) {
                OpcForm.OPCLog.Info("IsaTransaction: Send IsaSetCycleTime");
                request.IsaTransactionType = EtcpRequestCode.IsaSetCycleTime;
              } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.DownloadSymbolTable, StringComparison.OrdinalIgnoreCase) == 0 && request.TransactionType == EnumTransactionType.WRITE) {
                OpcForm.OPCLog.Info("IsaTransaction: Send IsaDownloadSymbolTable");
                request.IsaTransactionType = EtcpRequestCode.IsaDownloadSymbolTable;
              } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.RunningStatus, StringComparison.OrdinalIgnoreCase) == 0) {
                // RunningStatus writes use the same value mapping as the RSI and CIP paths, and a
                // read is queued as a running-state query without changing CommandStatus.
                if (request.TransactionType == EnumTransactionType.WRITE) {
                  if ((sbyte)request.Value.Data == 6) {
                    OpcForm.OPCLog.Info("IsaTransaction: Send IsaStopResource");
                    request.IsaTransactionType = EtcpRequestCode.IsaStopResource;
                  } else if ((sbyte)request.Value.Data == 8) {
                    OpcForm.OPCLog.Info("IsaTransaction: Send IsaStartResource");
                    request.IsaTransactionType = EtcpRequestCode.IsaStartResource;
                  } else if ((sbyte)request.Value.Data == 3 || (sbyte)request.Value.Data == 1
                        || (sbyte)request.Value.Data == 2 || (sbyte)request.Value.Data == 4 //run
                        || (sbyte)request.Value.Data == 5) {
                    OpcForm.OPCLog.Info("IsaTransaction: Send IsaStepCommand");
                    request.IsaTransactionType = EtcpRequestCode.IsaStepCommand;
                  } else
                    queueAsCommand = false;
                } else {
                  queueAsCommand = false;
                  request.IsaTransactionType = EtcpRequestCode.IsaGetResourceRunningState;
                  OpcForm.OPCLog.Debug("IsaTransaction: Send IsaGetResourceRunningState");
                  q.Add(request, this);
                  requestProcessed = true;
                }
              } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.CustomCommand, StringComparison.InvariantCultureIgnoreCase) == 0
                && request.AddressSpaceElement.IsaTargetResNb != 0 && request.TransactionType == EnumTransactionType.WRITE) {
                // Only a resource-level CustomCommand, with a resource number other than 0, is
                // accepted here. With 0 it is left for AddRequestToCmgRequestQueue, whose test is
                // the opposite.
                OpcForm.OPCLog.Info("IsaTransaction: Send IsaCustomCommand to Resource");
                request.IsaTransactionType = EtcpRequestCode.IsaCustomCommand;
              } else {
                // Unmatched names leave requestProcessed false, so AddRequestToComList moves on to
                // the Cmg lists.
                queueAsCommand = false;
              }
              // Marks the list RUNNING, then adds the request.
              if (queueAsCommand) {
                q.CommandStatus = ThreadCommandStatus.RUNNING;
                q.Add(request, this);
                requestProcessed = true;
              }
            } else {
              // Non-management requests on a matching list are queued as they are, except locked
              // variables, which become IsaChangeLock.
              requestProcessed = true;
              if (request.AddressSpaceElement.IsaProjectElement == EnumIsaProjectElement.VARIABLE_LOCKED)
                request.IsaTransactionType = EtcpRequestCode.IsaChangeLock;
              q.Add(request, this);
            }
          }
        }
      }
      // error is true only after a CommandStatus answer.
      return error;
    }

    /// <summary>
    /// Offers the request to every CIP Cmg list, each under its own lock taken with Monitor.Enter
    /// and released in a finally. TargetAlive is queued as a plain query, and other recognised
    /// names become commands that set CommandStatus to RUNNING. Name comparisons here use
    /// invariant-culture case folding.
    /// </summary>
    private bool AddRequestToCipCmgRequestQueue(IsaRequest request, ref bool requestProcessed)
    {
      bool error = false;
      bool queueAsCommand;
      object acquiredLock = null;
      // There is no target check and no requestProcessed test, so a request whose name matches is
      // added to every CIP Cmg list. requestProcessed only records that at least one list took it.
      foreach (IsaComList q in comCIPCmgRequestQueue) {
        // lockTaken is reset for each list, so the finally exits only a lock entered in this
        // iteration.
        bool lockTaken = false;
        try {
          // acquiredLock holds the object entered for this list, and Exit uses it instead of
          // calling AcquireLock a second time.
          System.Threading.Monitor.Enter(acquiredLock = q.AcquireLock(), ref lockTaken);
          // TargetAlive is recognised before any other name and does not change the list's
          // CommandStatus.
          if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.TargetAlive, StringComparison.InvariantCultureIgnoreCase) == 0) {
            request.IsaTransactionType = EtcpRequestCode.IsaIsTargetAlive;
            q.Add(request, this);
            requestProcessed = true;
          } else {
            queueAsCommand = true;
            // Commands that change the target are accepted only as writes; a read of them drops to
            // the final else and is not queued.
            if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.CreateResource, StringComparison.InvariantCultureIgnoreCase) == 0 && request.TransactionType == EnumTransactionType.WRITE) {
              OpcForm.OPCLog.Info("IsaTransaction: Send IsaCreateResource to CIP CMG:" + q.IsaTargetConnectionParameter);
              request.IsaTransactionType = EtcpRequestCode.IsaCreateResource;
            } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.LoadSymbols, StringComparison.InvariantCultureIgnoreCase) == 0 && request.TransactionType == EnumTransactionType.WRITE) {
              OpcForm.OPCLog.Info("IsaTransaction: Send Load Symbols to Cmg:" + q.IsaTargetConnectionParameter);
              request.IsaTransactionType = EtcpRequestCode.IsaLoadSymbols;
            } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.CustomCommand, StringComparison.InvariantCultureIgnoreCase) == 0 &&
              request.AddressSpaceElement.IsaTargetResNb == 0 && request.TransactionType == EnumTransactionType.WRITE) {
              // Controller-level custom commands are those whose element has resource number 0;
              // the CIP others lists take the non-zero ones.
              OpcForm.OPCLog.Info("IsaTransaction: Send IsaCustomCommand to CIP CMG:" + q.IsaTargetConnectionParameter);
              request.IsaTransactionType = EtcpRequestCode.IsaCustomCommand;
            } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.KillResource, StringComparison.InvariantCultureIgnoreCase) == 0 && request.TransactionType == EnumTransactionType.WRITE) {
              OpcForm.OPCLog.Info("IsaTransaction: Send IsaKillResource to CIP CMG:" + q.IsaTargetConnectionParameter);
              request.IsaTransactionType = EtcpRequestCode.IsaKillResource;
            } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.DownloadUserFiles, StringComparison.InvariantCultureIgnoreCase) == 0 && request.TransactionType == EnumTransactionType.WRITE) {
              OpcForm.OPCLog.Info("IsaTransaction: Send IsaDownloadUserFiles to CIP CMG:" + q.IsaTargetConnectionParameter);
              request.IsaTransactionType = EtcpRequestCode.IsaDownloadUserFiles;
            } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.GetActiveResList, StringComparison.InvariantCultureIgnoreCase) == 0) {
              // List and stored-project queries have no transaction-type test and keep
              // queueAsCommand set, so they also mark the list RUNNING.
              request.IsaTransactionType = EtcpRequestCode.IsaGetActiveResList;
            } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.GetStoredResList, StringComparison.InvariantCultureIgnoreCase) == 0) {
              request.IsaTransactionType = EtcpRequestCode.IsaGetStoredResList;
            } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.StoredCrc, StringComparison.InvariantCultureIgnoreCase) == 0) {
              request.IsaTransactionType = EtcpRequestCode.IsaGetStoredCrc;
            } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.StoredDate, StringComparison.InvariantCultureIgnoreCase) == 0) {
              request.IsaTransactionType = EtcpRequestCode.IsaGetStoredDate;
            } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.StoredVersion, StringComparison.InvariantCultureIgnoreCase) == 0) {
              request.IsaTransactionType = EtcpRequestCode.IsaGetStoredVersion;
            } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.GetSystemEvents, StringComparison.InvariantCultureIgnoreCase) == 0 && request.TransactionType == EnumTransactionType.WRITE) {
              request.IsaTransactionType = EtcpRequestCode.IsaGetSystemEvents;
            } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.CleanStorage, StringComparison.InvariantCultureIgnoreCase) == 0 && request.TransactionType == EnumTransactionType.WRITE) {
              OpcForm.OPCLog.Info("IsaTransaction: Send IsaStorageCleanup to CIP CMG:" + q.IsaTargetConnectionParameter);
              request.IsaTransactionType = EtcpRequestCode.IsaStorageCleanup;
            } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.EnableRedundancy, StringComparison.InvariantCultureIgnoreCase) == 0) {
              // EnableRedundancy and ConnectToSecondaryIP are accepted in both directions: a write
              // becomes the setter code and a read the matching read code.
              if (request.TransactionType == EnumTransactionType.WRITE)
                request.IsaTransactionType = EtcpRequestCode.IsaWriteRedundancy;
              else
                request.IsaTransactionType = EtcpRequestCode.IsaReadRedundancy;
            } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.ConnectToSecondaryIP, StringComparison.InvariantCultureIgnoreCase) == 0) {
              if (request.TransactionType == EnumTransactionType.WRITE)
                request.IsaTransactionType = EtcpRequestCode.IsaUseSecondaryIP;
              else
                request.IsaTransactionType = EtcpRequestCode.IsaReadUseSecondaryIP;
            } else {
              // With no name matched, requestProcessed keeps its value, and AddRequestToComList
              // goes on to the CIP Ixd lists.
              queueAsCommand = false;
            }
            // RUNNING is set before the add, while the lock is held.
            if (queueAsCommand) {
              q.CommandStatus = ThreadCommandStatus.RUNNING;
              q.Add(request, this);
              requestProcessed = true;
            }
          }
        } finally {
          // The lock is released for each list in turn, so at most one CIP Cmg lock is held at a
          // time.
          if (lockTaken)
            System.Threading.Monitor.Exit(acquiredLock);
        }
      }
      // error is never set in this method, so it always returns false; the outcome travels in
      // requestProcessed.
      return error;
    }

    /// <summary>
    /// Offers the request to every ETCP Cmg list whose connection parameter equals the element's
    /// target IP, regardless of resource number. Each matching list is locked only while the
    /// request is examined. TargetAlive becomes a query, and the recognised resource, list,
    /// stored-project, custom-command, redundancy and secondary-IP names become commands that set
    /// CommandStatus to RUNNING.
    /// </summary>
    private bool AddRequestToCmgRequestQueue(IsaRequest request, ref bool requestProcessed)
    {
      bool error = false;
      bool queueAsCommand;
      object acquiredLock = null;
      // As in the CIP version, requestProcessed is not consulted inside the loop, so each matching
      // list adds the request.
      foreach (IsaComList q in comETCPCmgRequestQueue) {
        // This is a culture-sensitive, case-sensitive string.Compare. The resource number plays no
        // part, so requests from any resource at that IP reach the same lists.
        if (string.Compare(q.IsaTargetConnectionParameter, request.AddressSpaceElement.IsaTargetIp) == 0) {
          bool lockTaken = false;
          try {
            System.Threading.Monitor.Enter(acquiredLock = q.AcquireLock(), ref lockTaken);
            // TargetAlive is tested with invariant-culture case folding, and the names after it
            // with ordinal case folding.
            if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.TargetAlive, StringComparison.InvariantCultureIgnoreCase) == 0) {
              request.IsaTransactionType = EtcpRequestCode.IsaIsTargetAlive;
              q.Add(request, this);
              requestProcessed = true;
            } else {
              queueAsCommand = true;
              if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.CreateResource, StringComparison.OrdinalIgnoreCase) == 0 && request.TransactionType == EnumTransactionType.WRITE) {
                OpcForm.OPCLog.Info("IsaTransaction: Send IsaCreateResource to Cmg:" + q.IsaTargetConnectionParameter);
                request.IsaTransactionType = EtcpRequestCode.IsaCreateResource;
              } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.CustomCommand, StringComparison.OrdinalIgnoreCase) == 0 && request.AddressSpaceElement.IsaTargetResNb == 0 && request.TransactionType == EnumTransactionType.WRITE) {
                // Only custom commands aimed at resource number 0 are accepted here; the ETCP
                // others lists take the non-zero ones.
                OpcForm.OPCLog.Info("IsaTransaction: Send IsaCustomCommand to Cmg:" + q.IsaTargetConnectionParameter);
                request.IsaTransactionType = EtcpRequestCode.IsaCustomCommand;
              } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.KillResource, StringComparison.OrdinalIgnoreCase) == 0 && request.TransactionType == EnumTransactionType.WRITE) {
                OpcForm.OPCLog.Info("IsaTransaction: Send IsaKillResource to Cmg:" + q.IsaTargetConnectionParameter);
                request.IsaTransactionType = EtcpRequestCode.IsaKillResource;
              } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.DownloadUserFiles, StringComparison.OrdinalIgnoreCase) == 0 && request.TransactionType == EnumTransactionType.WRITE) {
                OpcForm.OPCLog.Info("IsaTransaction: Send IsaDownloadUserFiles to Cmg:" + q.IsaTargetConnectionParameter);
                request.IsaTransactionType = EtcpRequestCode.IsaDownloadUserFiles;
              } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.GetActiveResList, StringComparison.OrdinalIgnoreCase) == 0) {
                request.IsaTransactionType = EtcpRequestCode.IsaGetActiveResList;
              } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.GetCustomCommandServerState, StringComparison.OrdinalIgnoreCase) == 0 && request.TransactionType == EnumTransactionType.READ) {
                // The custom-command state and return-code names are accepted only as reads. On
                // ETCP they are handled here, whereas on CIP the others lists take them.
                request.IsaTransactionType = EtcpRequestCode.IsaGetCustomCommandServerState;
              } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.GetCustomCommandReturnCode, StringComparison.OrdinalIgnoreCase) == 0 && request.TransactionType == EnumTransactionType.READ) {
                request.IsaTransactionType = EtcpRequestCode.IsaGetCustomCommandReturnCode;
              } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.GetCustomCommandReturnCodeString, StringComparison.OrdinalIgnoreCase) == 0 && request.TransactionType == EnumTransactionType.READ) {
                request.IsaTransactionType = EtcpRequestCode.IsaGetCustomCommandReturnCodeString;
              } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.GetStoredResList, StringComparison.OrdinalIgnoreCase) == 0) {
                request.IsaTransactionType = EtcpRequestCode.IsaGetStoredResList;
              } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.StoredCrc, StringComparison.OrdinalIgnoreCase) == 0) {
                request.IsaTransactionType = EtcpRequestCode.IsaGetStoredCrc;
              } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.StoredDate, StringComparison.OrdinalIgnoreCase) == 0) {
                request.IsaTransactionType = EtcpRequestCode.IsaGetStoredDate;
              } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.StoredVersion, StringComparison.OrdinalIgnoreCase) == 0) {
                request.IsaTransactionType = EtcpRequestCode.IsaGetStoredVersion;
              } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.GetSystemEvents, StringComparison.OrdinalIgnoreCase) == 0 && request.TransactionType == EnumTransactionType.WRITE) {
                request.IsaTransactionType = EtcpRequestCode.IsaGetSystemEvents;
              } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.CleanStorage, StringComparison.OrdinalIgnoreCase) == 0 && request.TransactionType == EnumTransactionType.WRITE) {
                OpcForm.OPCLog.Info("IsaTransaction: Send IsaStorageCleanup to Cmg:" + q.IsaTargetConnectionParameter);
                request.IsaTransactionType = EtcpRequestCode.IsaStorageCleanup;
              } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.EnableRedundancy, StringComparison.OrdinalIgnoreCase) == 0) {
                // A write to EnableRedundancy becomes IsaWriteRedundancy and a read becomes
                // IsaReadRedundancy.
                if (request.TransactionType == EnumTransactionType.WRITE)
                  request.IsaTransactionType = EtcpRequestCode.IsaWriteRedundancy;
                else
                  request.IsaTransactionType = EtcpRequestCode.IsaReadRedundancy;
              } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.ConnectToSecondaryIP, StringComparison.OrdinalIgnoreCase) == 0) {
                if (request.TransactionType == EnumTransactionType.WRITE)
                  request.IsaTransactionType = EtcpRequestCode.IsaUseSecondaryIP;
                else
                  request.IsaTransactionType = EtcpRequestCode.IsaReadUseSecondaryIP;
              } else {
                // Unrecognised names leave requestProcessed unchanged, so the Ixd lists are tried
                // next.
                queueAsCommand = false;
              }
              if (queueAsCommand) {
                q.CommandStatus = ThreadCommandStatus.RUNNING;
                q.Add(request, this);
                requestProcessed = true;
              }
            }
          } finally {
            // Runs even if tagging or Add throws, and releases exactly the object that was
            // entered.
            if (lockTaken)
              System.Threading.Monitor.Exit(acquiredLock);
          }
        }
      }
      // error is never set in this method, so it always returns false.
      return error;
    }

    /// <summary>
    /// Offers the request to every CIP Ixd list, locking each in turn, and accepts only three write
    /// names: ChangePassword, EnterPassword (tagged IsaCheckPassword) and DownloadRoutingTable.
    /// Nothing checks requestProcessed between iterations, so an accepted request marks each list
    /// RUNNING and is added to each of them.
    /// </summary>
    private bool AddRequestToCipIxdRequestQueue(IsaRequest request, ref bool requestProcessed)
    {
      bool error = false;
      bool queueAsCommand;
      object acquiredLock = null;
      foreach (IsaComList q in comCIPIxdRequestQueue) {
        bool lockTaken = false;
        try {
          // Entering with ref lockTaken means Exit runs only for a lock that was actually
          // acquired.
          System.Threading.Monitor.Enter(acquiredLock = q.AcquireLock(), ref lockTaken);
          queueAsCommand = true;
          // Reads of these names are not accepted and fall to the else.
          if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.ChangePassword, StringComparison.OrdinalIgnoreCase) == 0 && request.TransactionType == EnumTransactionType.WRITE) {
            OpcForm.OPCLog.Info("IsaTransaction: Send IsaChangePassword to CIP IXD:" + q.IsaTargetConnectionParameter);
            request.IsaTransactionType = EtcpRequestCode.IsaChangePassword;
          } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.EnterPassword, StringComparison.OrdinalIgnoreCase) == 0 && request.TransactionType == EnumTransactionType.WRITE) {
            OpcForm.OPCLog.Info("IsaTransaction: Send EnterPassword to CIP IXD:" + q.IsaTargetConnectionParameter);
            request.IsaTransactionType = EtcpRequestCode.IsaCheckPassword;
          } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.DownloadRoutingTable, StringComparison.OrdinalIgnoreCase) == 0 && request.TransactionType == EnumTransactionType.WRITE) {
            OpcForm.OPCLog.Info("IsaTransaction: Send IsaDownloadNetworkConf to CIP IXD:" + q.IsaTargetConnectionParameter);
            request.IsaTransactionType = EtcpRequestCode.IsaDownloadNetworkConf;
          }
          else {
            // Anything else leaves requestProcessed as it was, and AddRequestToComList then treats
            // an untaken request as unroutable.
            queueAsCommand = false;
          }
          // Status change and add both happen under this list's lock.
          if (queueAsCommand) {
            q.CommandStatus = ThreadCommandStatus.RUNNING;
            q.Add(request, this);
            requestProcessed = true;
          }
        } finally {
          if (lockTaken)
            System.Threading.Monitor.Exit(acquiredLock);
        }
      }
      // Always returns false; acceptance is reported through requestProcessed.
      return error;
    }

    /// <summary>
    /// ETCP counterpart of the Ixd routing. Only lists whose connection parameter equals the
    /// element's target IP, compared ordinally ignoring case, are considered, and each is locked
    /// while it is examined. The same three password and routing-table writes are accepted and
    /// queued as commands; everything else is left untaken.
    /// </summary>
    private bool AddRequestToIxdRequestQueue(IsaRequest request, ref bool requestProcessed)
    {
      bool error = false;
      bool queueAsCommand;
      object acquiredLock = null;
      foreach (IsaComList q in comETCPIxdRequestQueue) {
        // This match ignores case, unlike the case-sensitive IP comparisons used for the ETCP
        // others and Cmg lists.
        if (string.Compare(q.IsaTargetConnectionParameter, request.AddressSpaceElement.IsaTargetIp, StringComparison.OrdinalIgnoreCase) == 0) {
          bool lockTaken = false;
          try {
            // acquiredLock is reassigned on each match, and the finally exits the object stored in
            // this iteration.
            System.Threading.Monitor.Enter(acquiredLock = q.AcquireLock(), ref lockTaken);
            queueAsCommand = true;
            // All three names require a write; a read of them is left untaken.
            if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.ChangePassword, StringComparison.OrdinalIgnoreCase) == 0 && request.TransactionType == EnumTransactionType.WRITE) {
              OpcForm.OPCLog.Info("IsaTransaction: Send IsaChangePassword to Cmg:" + q.IsaTargetConnectionParameter);
              request.IsaTransactionType = EtcpRequestCode.IsaChangePassword;
            } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.EnterPassword, StringComparison.OrdinalIgnoreCase) == 0 && request.TransactionType == EnumTransactionType.WRITE) {
              OpcForm.OPCLog.Info("IsaTransaction: Send EnterPassword to IXD:" + q.IsaTargetConnectionParameter);
              request.IsaTransactionType = EtcpRequestCode.IsaCheckPassword;
            } else if (string.Compare((request.AddressSpaceElement).Name, ZalveLia.OPC.Globalization.ManagementVar.DownloadRoutingTable, StringComparison.OrdinalIgnoreCase) == 0 && request.TransactionType == EnumTransactionType.WRITE) {
              OpcForm.OPCLog.Info("IsaTransaction: Send IsaDownloadNetworkConf to IXD:" + q.IsaTargetConnectionParameter);
              request.IsaTransactionType = EtcpRequestCode.IsaDownloadNetworkConf;
            }
            else {
              // Unmatched names neither touch CommandStatus nor set requestProcessed.
              queueAsCommand = false;
            }
            // RUNNING is set before the add, both under the lock.
            if (queueAsCommand) {
              q.CommandStatus = ThreadCommandStatus.RUNNING;
              q.Add(request, this);
              requestProcessed = true;
            }
          } finally {
            if (lockTaken)
              System.Threading.Monitor.Exit(acquiredLock);
          }
        }
      }
      // Always false, as in the other Cmg and Ixd helpers.
      return error;
    }
  } // class
} // namespace

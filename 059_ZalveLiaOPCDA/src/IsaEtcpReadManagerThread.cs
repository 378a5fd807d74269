/*
 * Serves one controller resource's OPC requests from a cache of read results, and decides when to
 * queue fresh reads for the IsaComResThread it creates and feeds. Run takes requests off
 * opcRequestVarList in runs of the same kind. Plain and indirect reads are answered from the cache
 * and re-queued once their entry expires. Lock-status queries share one dummy read. Counters,
 * compile data, download progress and cycle time are answered directly. Expiry windows follow the
 * fastest client update rate and the resource cycle time, which is refreshed about once a minute.
 */
using System;
using System.Collections;
using System.Threading;

using Softing.OPCToolbox;
using Softing.OPCToolbox.Server;

using ZalveLia.OPC.Globalization;


namespace ZalveLia.OPC.DA
{
  /// <summary>
  /// Manager thread for one resource: it never talks to the target itself, it only fills
  /// myOutReadRequestQueue and myReadRequestCache, which the IsaComResThread shares.
  /// </summary>
  internal class IsaEtcpReadManagerThread : IsaComThread
  {

    /// <summary>
    /// System-variable addresses passed to AskSystemVariableValue: the millisecond cycle time, the
    /// time-base flag and the microsecond cycle time.
    /// </summary>
    public const uint ISA_SYSVA_TCYCYCTIME = 0x10C;
    public const uint ISA_SYSVA_CYCTIMEBASE = 0x16C;
    public const uint ISA_SYSVA_MICROTCYCYCTIME = 0x174;

    /// <summary>
    /// VA given to the single dummy read that stands for every lock-status query, so one queued
    /// read serves all lock items.
    /// </summary>
    public const uint ISA_VA_SPECIAL_FOR_LOCK = 0xFAFAFAFA;

    

    /// <summary>
    /// Resource number, used in log lines and as the key into the download tables of myCmgThread.
    /// </summary>
    private ushort resourceNumber = 0;
    /// <summary>
    /// Milliseconds passed to Thread.Sleep whenever the loop has nothing to do or waits for cache
    /// invalidation to end.
    /// </summary>
    private int clientCycleTime;
    /// <summary>
    /// Last known VM cycle time; Run sets a 100 ms default and AskResourceCycleTime replaces it
    /// once the target answers.
    /// </summary>
    private TimeSpan vmCycleTime;
    /// <summary>
    /// True when the target reports its cycle time in microseconds; it decides which system
    /// variable AskResourceCycleTime reads.
    /// </summary>
    private bool vmTimeBaseMicrosec;

    /// <summary>
    /// Smallest client update rate seen so far for reads; it starts at the largest TimeSpan so the
    /// first Math.Min takes the client rate, and it only ever decreases.
    /// </summary>
    private System.TimeSpan minReadRequestInterval = new System.TimeSpan(0x7FFFFFFFFFFFFFFF);
    /// <summary>
    /// Same as minReadRequestInterval, but for lock-status queries.
    /// </summary>
    private System.TimeSpan minLockRequestInterval = new System.TimeSpan(0x7FFFFFFFFFFFFFFF);
    /// <summary>
    /// Smallest out-queue length seen in the current minute; long.MaxValue means "no sample yet",
    /// and OneMinuteUpdate resets it to that.
    /// </summary>
    private long readRequestPendingCount = 0x7FFFFFFFFFFFFFFF;
    /// <summary>
    /// Chooses the data type of the pointer read created for an indirect variable that is not yet
    /// cached.
    /// </summary>
    private bool targetIsMemoryLarge;
    /// <summary>
    /// Age after which a cached read is re-queued; the constructor sets it to 100 ms and
    /// UpdateReadExpirationTime recomputes it.
    /// </summary>
    private System.TimeSpan readExpirationTime = new System.TimeSpan(0x7FFFFFFFFFFFFFFF);
    /// <summary>
    /// Age after which the shared lock dummy read is re-queued; recomputed by
    /// UpdateLockExpirationTime.
    /// </summary>
    private System.TimeSpan lockExpirationTime = new System.TimeSpan(0x7FFFFFFFFFFFFFFF);

    private System.Threading.Thread myManagerThread;
    private IsaComResThread myCommThread;
    private IsaComCmgThread myCmgThread;

    /// <summary>
    /// Queue of reads handed to myCommThread; it also carries LockTimestamp, the time base for
    /// lock-status expiry.
    /// </summary>
    private ReadRequestList myOutReadRequestQueue;
    /// <summary>
    /// Per-VA cache of read results shared with myCommThread and exposed to the base class as
    /// systemVariableCache.
    /// </summary>
    private ReadRequestCache myReadRequestCache;

    /// <summary>
    /// Reads served since the last minute boundary; OneMinuteUpdate moves it into
    /// totalReadRequestCountInLastMinute, which IsaRequestNumber requests return.
    /// </summary>
    private uint totalReadRequestCount = 0;
    private uint totalReadRequestCountInLastMinute = 0;
    /// <summary>
    /// Reads queued to the target since the last minute update; reset there.
    /// </summary>
    private int readCommRequestCount = 0;

    /// <summary>
    /// Request list of the communication thread; its StopThread and MutexThreadEnd are used to
    /// start and stop that thread from here.
    /// </summary>
    private IsaComList myInputListOfOthersRequest;

    /// <summary>
    /// Wires the resource together: connection data comes from the configuration thread, and the
    /// cache and out queue built here are passed to the new IsaComResThread. The cache and queue
    /// must exist before that thread is built, because it receives them.
    /// </summary>
    public IsaEtcpReadManagerThread(MyCreator aCreator, string resName, ushort resNum,
      IsaComList inputListOfReadVar, IsaComList inputListOfOthersRequest,
      int theClientCycleTime, uint rdcc, 
      bool targetIsBigEndian, bool targetIsMemLarge,
      IsaComCmgThread theConfigCmgThread, ParamContainer theParams, Isa5Loader theSymbolsLoader)
    {

      resourceNumber = resNum;
      clientCycleTime = theClientCycleTime;

      {
        // Primary and secondary addresses of the target, in that order, as handed to InitValue.
        String[] targetAddresses = new string[2];
        targetAddresses[0] = theConfigCmgThread.PrimaryIP;
        targetAddresses[1] = theConfigCmgThread.SecondaryIP;

        TcpPortNumber = theConfigCmgThread.TcpPortNumber;

        String targetPassword = theConfigCmgThread.Password;

        myCmgThread = theConfigCmgThread;
        targetIsMemoryLarge = targetIsMemLarge;

        // Base-class setup with the target addresses, the read-variable list and the password
        // taken from the configuration thread.
        InitValue(resName, targetAddresses, inputListOfReadVar, targetPassword);
      }

      myInputListOfOthersRequest = inputListOfOthersRequest;

      // The thread object is built on Run but is not started in this constructor.
      myManagerThread = new Thread(new System.Threading.ThreadStart(Run));

      // Out queue tagged with the resource number; reads enter it from Run and HandleIndirectRead.
      myOutReadRequestQueue = new ReadRequestList(resNum);

      // Starting windows of 100 ms, kept until the first request with a nonzero update rate
      // recomputes them.
      readExpirationTime = new TimeSpan(0, 0, 0, 0, 100);
      lockExpirationTime = new TimeSpan(0, 0, 0, 0, 100);

      myReadRequestCache = new ReadRequestCache();

      // The base class reads system variables through this same cache object.
      systemVariableCache = myReadRequestCache;

      // The communication thread receives the same out queue and cache, so entries this thread
      // queues or inserts are the ones it reads and updates.
      myCommThread
            = new IsaComResThread(resName, resNum, myOutReadRequestQueue,
                                  inputListOfOthersRequest, myReadRequestCache,
                                  clientCycleTime, rdcc,
                                  targetIsBigEndian, theConfigCmgThread,
                                  theParams, theSymbolsLoader);

      // Links the other-request list to its thread; Run later checks ThreadStarted on this list
      // before starting it.
      inputListOfOthersRequest.SetCommThread(myCommThread);

      // Hands the communication thread and its list to the creator.
      aCreator.AddETCPResourceCommunicationThread(myCommThread, inputListOfOthersRequest);

    }


    /// <summary>
    /// Main loop. It holds opcRequestVarList.MutexThreadEnd for its whole life, starts the
    /// communication thread if needed, then until StopThread handles the head of opcRequestVarList
    /// in runs by request type. About once a minute it refreshes counters and the VM cycle time.
    /// Any exception ends the loop, and the finally block stops the communication thread.
    /// </summary>
    protected override void Run()
    {

      if (OpcForm.OPCLog.IsDebugEnabled)
        OpcForm.OPCLog.Debug("IsaEtcpReadManagerThread: STARTED,  resNumber:" + resourceNumber);


      // Taken here and released only at the end of the finally block, so holding this mutex marks
      // the thread as running.
      opcRequestVarList.MutexThreadEnd.WaitOne();


      IsaRequest opcRequestSaved;
      // Placeholder entry, replaced before it is first used as an answer.
      ReadWriteRequest readWriteRequestSaved = new ReadWriteRequest((IsaVariableIXLSimpleType)0);

      DateTime oneMinuteTimeout = DateTime.UtcNow;
      TimeSpan timeSinceLastOneMinUpdate;

      bool startUp = true;

      // 100 ms default cycle time: 100 × 10 000 ticks = 1 000 000 ticks.
      uint theCycleTimeInMs = 100u;
      vmCycleTime = new TimeSpan(theCycleTimeInMs * 10000);


      // One shared read with the special lock VA; IsRequestPending is set when this thread queues
      // it, and it is only queued again while the flag is clear.
      ReadWriteRequest lockDummyRead = null;
      lockDummyRead = new ReadWriteRequest((IsaVariableIXLSimpleType)0);
      lockDummyRead.VA = ISA_VA_SPECIAL_FOR_LOCK;
      lockDummyRead.IsRequestPending = false;
      vmTimeBaseMicrosec = false;



      try
      {

        // Under the list's lock, so the communication thread is started at most once by this
        // check.
        lock (myInputListOfOthersRequest.AcquireLock())
        {
          if (!myInputListOfOthersRequest.ThreadStarted)
          {
            myCommThread.StartIsaCom();
          }
        }

        bool myFirstTime = true;
        bool insertPending = false;
        bool readIsDisabled = false;
        // Becomes true after two counted minute updates; only then may an overloaded list be
        // flushed from the cache.
        bool cacheAfterStringent = false;
        int minuteCount = 0;

        UInt32 varVA;
        uint nbVarRegInOpc;
        int itemCount;

        oneMinuteTimeout = DateTime.UtcNow;

        // StopThread is read at the top of each pass, so a stop takes effect after the current
        // batch.
        while (!opcRequestVarList.StopThread)
        {

          // Set on every pass, including passes that only wait on cache invalidation.
          myReadRequestCache.CacheInUsage = true;

          ///--- ACKNOWLEDGE CACHE INVALIDATION
          if (myReadRequestCache.CacheIsInvalid && !myReadRequestCache.CacheInvalidityAck)
          {
            if (OpcForm.OPCLog.IsInfoEnabled)
              OpcForm.OPCLog.Info("IsaEtcpReadManagerThread: RES:" + resourceNumber + ", Acknowledging cache invalidation");

            // First pass after invalidation only acknowledges it; requests stay in the list
            // untouched until CacheIsInvalid clears.
            myReadRequestCache.CacheInvalidityAck = true;
            System.Threading.Thread.Sleep(clientCycleTime);
            continue;
          }

          // While the cache stays invalid, the loop keeps sleeping without serving requests or
          // running the minute update.
          if (myReadRequestCache.CacheIsInvalid)
          {
            System.Threading.Thread.Sleep(clientCycleTime);
            continue;
          }


          ///-- PROCESS REQUESTS IF ANY
          if (opcRequestVarList.Count > 0)
          {

            // Only the head is inspected; its type decides which batch runs below.
            opcRequestSaved = opcRequestVarList[0];

            if (myFirstTime == true) {
              if (OpcForm.OPCLog.IsDebugEnabled)
                OpcForm.OPCLog.Debug("IsaEtcpReadManagerThread: RES:" + resourceNumber + ", list of variable not empty, count=" + opcRequestVarList.Count);
              myFirstTime = false;
            }


            // The load reference is the larger of monitored items and cache entries, so a cache
            // bigger than the monitored count still counts.
            nbVarRegInOpc = opcRequestVarList.MaxNbVariableMonitored;
            if (nbVarRegInOpc < myReadRequestCache.CacheSize())
            {
              nbVarRegInOpc = (uint)myReadRequestCache.CacheSize();
            }

            bool listFlushed = false;

            ///-- IF CLIENT OR SC BUGGED - NO DISABLE OF THE CACHE
            if (opcRequestVarList.Count > (5 * nbVarRegInOpc) && myReadRequestCache.CacheSize() > 0)
            {
              // Overload flush: with 200 registered variables, more than 1000 queued requests
              // trigger it, but only when the cache is not empty and two minute updates have
              // passed. Every pending request, of any type, is then answered from the cache
              // without going to the target.
              if (cacheAfterStringent)
              {
                if (OpcForm.OPCLog.IsErrorEnabled)
                  OpcForm.OPCLog.Error("IsaEtcpReadManagerThread: Res:" + resourceNumber + ", Exceeding polling rate capacity, cache size = " + myReadRequestCache.CacheSize() + ", requests count = " + opcRequestVarList.Count + ", variableRegistered = " + nbVarRegInOpc );

                // The whole list is drained under its lock.
                lock (opcRequestVarList.AcquireLock())
                {
                  while (opcRequestVarList.Count > 0)
                  {
                    opcRequestSaved = opcRequestVarList[0];

                    varVA = opcRequestSaved.AddressSpaceElement.IsaVarVa;

                    // UInt32.MaxValue marks an indirect variable; those get no value here, and
                    // lock queries on them get BAD_DEVICE_FAILURE.
                    if (varVA != UInt32.MaxValue)
                    {
                      if (myReadRequestCache.IsInCacheVA(varVA))
                      {
                        // A cached value is reused as last usable data.
                        readWriteRequestSaved = myReadRequestCache[varVA];
                        readWriteRequestSaved.Quality = EnumQuality.UNCERTAIN_LAST_USABLE;
                      }
                      else
                      {
                        // A variable that is not cached gets a fresh entry for this answer only;
                        // it is not inserted into the cache.
                        if (opcRequestSaved.AddressSpaceElement.isBitField)
                        {
                          readWriteRequestSaved 
                              = new ReadWriteRequest(opcRequestSaved.AddressSpaceElement.ElementOriginalType);
                        }
                        else
                        {
                          readWriteRequestSaved 
                              = new ReadWriteRequest(opcRequestSaved.AddressSpaceElement.IsaVarIXLSimpleType);
                        }
                        readWriteRequestSaved.VA = varVA;
                        readWriteRequestSaved.Quality = EnumQuality.UNCERTAIN_LAST_USABLE;
                        readWriteRequestSaved.Timestamp = System.DateTime.UtcNow;
                        readWriteRequestSaved.IsRequestPending = false;
                        readWriteRequestSaved.Size = opcRequestSaved.AddressSpaceElement.IsaVarSize;
                        // Sizes under 4 are raised to 4; the same minimum applies wherever an
                        // entry is created below.
                        if (readWriteRequestSaved.Size < 4)
                        {
                          readWriteRequestSaved.Size = 4;
                        }
                      }

                      if (opcRequestSaved.IsaTransactionType == EtcpRequestCode.IsaRead)
                      {
                        GiveAnAnswerToOpcServer(opcRequestSaved, readWriteRequestSaved);
                      }
                      else if (opcRequestSaved.IsaTransactionType == EtcpRequestCode.IsaGetLock)
                      {
                        // Lock queries report the cached IsLocked flag, or false when the VA is
                        // not cached.
                        bool currentFlagIsLocked = false;

                        if (myReadRequestCache.IsInCacheVA(varVA))
                        {
                          currentFlagIsLocked = myReadRequestCache[varVA].IsLocked;
                        }

                        opcRequestSaved.Value = new ValueQT(currentFlagIsLocked, EnumQuality.UNCERTAIN_LAST_USABLE, System.DateTime.UtcNow);
                      }
                    }
                    else
                    {
                      if (opcRequestSaved.IsaTransactionType == EtcpRequestCode.IsaGetLock)
                      {
                        opcRequestSaved.Value = new ValueQT(0, EnumQuality.BAD_DEVICE_FAILURE, System.DateTime.UtcNow);
                      }
                    }
                    // Each drained request is completed with S_OK and removed, whatever value it
                    // got.
                    opcRequestSaved.Result = Softing.OPCToolbox.EnumResultCode.S_OK;
                    opcRequestSaved.Complete();
                    opcRequestVarList.RemoveAt(0);
                  }
                }
                listFlushed = true;
              }
            }


            ///--- PROCESS READS
            if (!listFlushed && opcRequestSaved.IsaTransactionType == EtcpRequestCode.IsaRead)
            {

              // Counts the reads handled in this batch.
              itemCount = 0;


              // Reads are drained under the list's lock until the head is no longer a read.
              lock (opcRequestVarList.AcquireLock())
              {

                while (opcRequestVarList.Count > 0 && opcRequestVarList[0].IsaTransactionType == EtcpRequestCode.IsaRead)
                {
                  opcRequestSaved = opcRequestVarList[0];
                  varVA = opcRequestSaved.AddressSpaceElement.IsaVarVa;

                  if (OpcForm.OPCLog.IsDebugEnabled)
                    OpcForm.OPCLog.Debug("IsaEtcpReadManagerThread: Read request VA :" + varVA);


                  // ReadDisable makes the read answer BAD_OUT_OF_SERVICE and keeps it from being
                  // queued to the target.
                  readIsDisabled = opcRequestSaved.AddressSpaceElement.ReadDisable;

                  // Reset for each request; only the indirect path sets it.
                  insertPending = false;


                  // Indirect read: HandleIndirectRead answers the client itself when it can, so
                  // the generic answer below is skipped.
                  if (varVA == UInt32.MaxValue)
                  {
                    HandleIndirectRead(opcRequestSaved, readIsDisabled);
                    insertPending = true;
                  }
                  else if (varVA == 0)
                  {
                    // VA 0 is treated as a configuration error: the answer carries
                    // BAD_CONFIG_ERROR and nothing is cached or queued.
                    if (opcRequestSaved.AddressSpaceElement.isBitField)
                    {
                      readWriteRequestSaved
                            = new ReadWriteRequest(opcRequestSaved.AddressSpaceElement.ElementOriginalType);
                      readWriteRequestSaved.Quality = EnumQuality.BAD_CONFIG_ERROR;
                      if (OpcForm.OPCLog.IsErrorEnabled)
                        OpcForm.OPCLog.Error("IsaEtcpReadManagerThread: Res:" + resourceNumber + ", Read of VA=0, Item: " 
                          + opcRequestSaved.AddressSpaceElement.ItemId 
                          + ", BitField Type: " + readWriteRequestSaved.Type.ToString());
                    }
                    else
                    {
                      readWriteRequestSaved
                            = new ReadWriteRequest(opcRequestSaved.AddressSpaceElement.IsaVarIXLSimpleType);
                      readWriteRequestSaved.Quality = EnumQuality.BAD_CONFIG_ERROR;
                      if (OpcForm.OPCLog.IsErrorEnabled)
                        OpcForm.OPCLog.Error("IsaEtcpReadManagerThread: Res:" + resourceNumber + ", Read of VA=0, Item: " 
                          + opcRequestSaved.AddressSpaceElement.ItemId 
                          + ", Type: " + readWriteRequestSaved.Type.ToString());
                    }
                  }
                  else if (myReadRequestCache.IsInCacheVA(varVA))
                  {
                    // Cache hit: the client is answered with the cached entry now, even if a
                    // refresh is queued below.
                    readWriteRequestSaved = myReadRequestCache[varVA];

                    if (readIsDisabled)
                    {
                      readWriteRequestSaved.Quality = EnumQuality.BAD_OUT_OF_SERVICE;
                    }
                    else if (!readWriteRequestSaved.IsRequestPending)
                    {
                      // Upper bound on the time a refresh needs: the item's update rate scaled by
                      // CONNECTION_TRANSMIT_TIMEOUT.
                      TimeSpan connectionTimeoutInt 
                          = new TimeSpan(opcRequestSaved.AddressSpaceElement.UpdateRate 
                            * CONNECTION_TRANSMIT_TIMEOUT);

                      // Recomputed before the test so the window below reflects this item's update
                      // rate.
                      UpdateReadExpirationTime(opcRequestSaved, opcRequestSaved.AddressSpaceElement.UpdateRate);

                      TimeSpan timeSinceLastReadRequest = DateTime.UtcNow - readWriteRequestSaved.Timestamp;

                      DateTime tempTime = DateTime.UtcNow.Add(connectionTimeoutInt);

                      TimeSpan approxTimeComplete = tempTime - readWriteRequestSaved.Timestamp;

                      // Expired when the entry is older than the window, or will be by the time a
                      // refresh could arrive. With a 450 ms window, an entry 400 ms old plus a 100
                      // ms transmit bound gives 500 ms, so it is refreshed early.
                      if (timeSinceLastReadRequest.TotalMilliseconds > readExpirationTime.TotalMilliseconds
                        || approxTimeComplete.TotalMilliseconds > readExpirationTime.TotalMilliseconds)
                      {
                        if (OpcForm.OPCLog.IsDebugEnabled)
                          OpcForm.OPCLog.Debug("IsaEtcpReadManagerThread: Cache expired:" 
                            + opcRequestSaved.AddressSpaceElement.ItemId 
                            + ", Cache Timestamp=" + readWriteRequestSaved.Timestamp + "("
													+ readWriteRequestSaved.Timestamp.Millisecond + " ms)");

                        // Marked pending before queuing, so later requests for the same VA do not
                        // queue it again until the flag is cleared.
                        myReadRequestCache[varVA].IsRequestPending = true;

                        myOutReadRequestQueue.Add(readWriteRequestSaved);

                        readCommRequestCount += 1;
                      }
                      else
                      {
                        if (OpcForm.OPCLog.IsDebugEnabled)
                          OpcForm.OPCLog.Debug("IsaEtcpReadManagerThread: Cache NOT expired:"
                            + opcRequestSaved.AddressSpaceElement.ItemId 
                            + ", Cache Timestamp=" + readWriteRequestSaved.Timestamp + "("
                            + readWriteRequestSaved.Timestamp.Millisecond + " ms)");
                      }                               
                    }
                    else
                    {
                      if (OpcForm.OPCLog.IsDebugEnabled)
                        OpcForm.OPCLog.Debug("IsaEtcpReadManagerThread: Request Pending:"
                          + opcRequestSaved.AddressSpaceElement.ItemId);
                    }
                  }
                  else
                  {
                    // Cache miss: an entry is created and inserted, so later requests for this VA
                    // become cache hits.
                    UpdateReadExpirationTime(opcRequestSaved, opcRequestSaved.AddressSpaceElement.UpdateRate);

                    ReadWriteRequest readRequest = null;

                    if (opcRequestSaved.AddressSpaceElement.isBitField)
                    {
                      readRequest 
                            = new ReadWriteRequest(opcRequestSaved.AddressSpaceElement.ElementOriginalType);
                    }
                    else
                    {
                      readRequest 
                            = new ReadWriteRequest(opcRequestSaved.AddressSpaceElement.IsaVarIXLSimpleType);
                    }
                    readRequest.VA = varVA;

                    if (OpcForm.OPCLog.IsDebugEnabled)
                      OpcForm.OPCLog.Debug("IsaEtcpReadManagerThread: Adding in cache :"
                        + opcRequestSaved.AddressSpaceElement.ItemId 
                        + ", VA = " + varVA);

                    // First answer is BAD_WAITING_FOR_INITIAL_DATA until the target returns a
                    // value.
                    readRequest.Quality = EnumQuality.BAD_WAITING_FOR_INITIAL_DATA;
                    readRequest.Timestamp = System.DateTime.UtcNow;
                    readRequest.IsRequestPending = true;
                    readRequest.Size = opcRequestSaved.AddressSpaceElement.IsaVarSize;
                    if (readRequest.Size < 4)
                    {
                      readRequest.Size = 4;
                    }

                    myReadRequestCache.InsertVA(readRequest);
                    readWriteRequestSaved = readRequest;

                    // A disabled read is still cached, but with BAD_OUT_OF_SERVICE and never
                    // queued.
                    if (readIsDisabled)
                    {
                      readWriteRequestSaved.Quality = EnumQuality.BAD_OUT_OF_SERVICE;
                    }
                    else
                    {
                      myOutReadRequestQueue.Add(readWriteRequestSaved);

                      readCommRequestCount += 1;
                    }
                  }


                  // Skipped for indirect reads, which HandleIndirectRead has already answered or
                  // left pending.
                  if (!insertPending)
                  {
                    GiveAnAnswerToOpcServer(opcRequestSaved, readWriteRequestSaved);
                  }

                  // Counts every read taken off the list, cached or not, for the per-minute
                  // statistic.
                  totalReadRequestCount += 1;

                  // When the last request is being handled, the "list not empty" debug message is
                  // armed again for the next batch.
                  if (opcRequestVarList.Count == 1)
                  {
                    if (OpcForm.OPCLog.IsDebugEnabled)
                      OpcForm.OPCLog.Debug("IsaEtcpReadManagerThread: RES:" + resourceNumber + ", list of variable processed completly");
                    myFirstTime = true;
                  }

                  // Completed with S_OK even when the quality given is bad; the quality carries
                  // the error.
                  opcRequestSaved.Result = Softing.OPCToolbox.EnumResultCode.S_OK;
                  opcRequestSaved.Complete();
                  opcRequestVarList.RemoveAt(0);

                  itemCount++;
                }

              }
            }
            ///-- LOCK STATUS REQUESTS
            else if (!listFlushed && opcRequestSaved.IsaTransactionType == EtcpRequestCode.IsaGetLock)
            {

              // False is the answer when no cached flag exists.
              bool currentFlagIsLocked = false;

              // The window is computed once per batch, from the update rate of the first lock
              // query.
              UpdateLockExpirationTime(opcRequestSaved, opcRequestSaved.AddressSpaceElement.UpdateRate);

              // Unlike the read batch, this drain does not take the list's lock.
              while (opcRequestVarList.Count > 0 && opcRequestVarList[0].IsaTransactionType == EtcpRequestCode.IsaGetLock)
              {

                currentFlagIsLocked = false;

                opcRequestSaved = opcRequestVarList[0];


                varVA = opcRequestSaved.AddressSpaceElement.IsaVarVa;

                readIsDisabled = opcRequestSaved.AddressSpaceElement.ReadDisable;


                // Disabled lock queries answer false with BAD_OUT_OF_SERVICE and trigger no read.
                if (readIsDisabled)
                {
                  opcRequestSaved.Value = new ValueQT(currentFlagIsLocked, EnumQuality.BAD_OUT_OF_SERVICE, System.DateTime.UtcNow);
                }
                else
                {

                  if (myReadRequestCache.IsInCacheVA(varVA))
                  {
                    // Lock state is the IsLocked flag of the cached entry; freshness is tracked
                    // through the shared LockTimestamp, not the entry's own timestamp.
                    currentFlagIsLocked = myReadRequestCache[varVA].IsLocked;

                    TimeSpan connectionTimeoutInt 
                        = new TimeSpan(opcRequestSaved.AddressSpaceElement.UpdateRate 
                          * CONNECTION_TRANSMIT_TIMEOUT);

                    TimeSpan timeSinceLastReadRequest = DateTime.UtcNow - myOutReadRequestQueue.LockTimestamp;

                    DateTime tempTime = DateTime.UtcNow.Add(connectionTimeoutInt);

                    TimeSpan approxTimeComplete = tempTime - myOutReadRequestQueue.LockTimestamp;

                    // Same two-part expiry test as for reads, against lockExpirationTime and the
                    // queue's LockTimestamp.
                    if (timeSinceLastReadRequest.TotalMilliseconds > lockExpirationTime.TotalMilliseconds
                      || approxTimeComplete.TotalMilliseconds > lockExpirationTime.TotalMilliseconds)
                    {

                      // Every lock item relies on the one dummy read; it is queued only when it is
                      // not already marked pending.
                      if (!lockDummyRead.IsRequestPending)
                      {
                        lockDummyRead.IsRequestPending = true;
                        myOutReadRequestQueue.Add(lockDummyRead);
                      }

                      if (OpcForm.OPCLog.IsDebugEnabled)
                        OpcForm.OPCLog.Debug("IsaEtcpReadManagerThread: Lock Cache expired:"
                          + opcRequestSaved.AddressSpaceElement.ItemId 
                          + ", LockRequestTime=" + myOutReadRequestQueue.LockTimestamp);
                    }

                    // Lock queries always answer GOOD with the current flag, even while a refresh
                    // is pending.
                    opcRequestSaved.Value = new ValueQT(currentFlagIsLocked, EnumQuality.GOOD, System.DateTime.UtcNow);
                  }
                  else
                  {
                    ReadWriteRequest readRequest = null;

                    // New lock items are typed from ElementOriginalType and cached as not pending;
                    // the dummy read does the real fetch.
                    readRequest = new ReadWriteRequest(opcRequestSaved.AddressSpaceElement.ElementOriginalType);

                    readRequest.VA = varVA;
                    readRequest.Quality = EnumQuality.BAD_WAITING_FOR_INITIAL_DATA;
                    readRequest.Timestamp = System.DateTime.UtcNow;
                    readRequest.IsRequestPending = false;
                    readRequest.Size = opcRequestSaved.AddressSpaceElement.IsaVarSize;
                    if (readRequest.Size < 4)
                    {
                      readRequest.Size = 4;
                    }


                    /// Force a first real reading being launched
                    /// right away, as one cannot give a bad quality
                    /// to a lock status read.
                    if (myOutReadRequestQueue.LockTimestamp.Ticks == 0)
                    {
                      myOutReadRequestQueue.LockTimestamp = System.DateTime.UtcNow;
                    }

                    // Inserted so that the next query for this VA reads the cached flag.
                    myReadRequestCache.InsertVA(readRequest);



                    if (!lockDummyRead.IsRequestPending)
                    {
                      lockDummyRead.IsRequestPending = true;
                      myOutReadRequestQueue.Add(lockDummyRead);
                    }

                    // First answer is false with GOOD quality, since a lock status may not carry a
                    // bad quality.
                    opcRequestSaved.Value = new ValueQT(currentFlagIsLocked, EnumQuality.GOOD, System.DateTime.UtcNow);
                  }
                }

                // Each lock query is completed and removed before the next one is examined.
                opcRequestSaved.Result = Softing.OPCToolbox.EnumResultCode.S_OK;
                opcRequestSaved.Complete();
                opcRequestVarList.RemoveAt(0);
              }
            }

            ///-- OTHER REQUESTS
            while (opcRequestVarList.Count > 0
                    && opcRequestVarList[0].IsaTransactionType != EtcpRequestCode.IsaGetLock
                    && opcRequestVarList[0].IsaTransactionType != EtcpRequestCode.IsaRead)
            {

              // Runs until the head is a read or a lock query, so mixed lists are served in type
              // order across passes.
              opcRequestSaved = opcRequestVarList[0];

              // Returns the read count of the last completed minute, not the running count.
              if (opcRequestSaved.IsaTransactionType == EtcpRequestCode.IsaRequestNumber)
              {
                opcRequestSaved.Value = new ValueQT(totalReadRequestCountInLastMinute, EnumQuality.GOOD, System.DateTime.UtcNow);
                opcRequestSaved.Result = Softing.OPCToolbox.EnumResultCode.S_OK;
                opcRequestSaved.Complete();
                opcRequestVarList.RemoveAt(0);
                continue;
              }

              if (opcRequestSaved.IsaTransactionType == EtcpRequestCode.IsaRequestNumberPending)
              {
                // Counts the list including this request, which is still in it.
                int tempReqNum = opcRequestVarList.Count;
                opcRequestSaved.Value = new ValueQT(tempReqNum, EnumQuality.GOOD, System.DateTime.UtcNow);
                opcRequestSaved.Result = Softing.OPCToolbox.EnumResultCode.S_OK;
                opcRequestSaved.Complete();
                opcRequestVarList.RemoveAt(0);
                continue;
              }

              if (opcRequestSaved.IsaTransactionType == EtcpRequestCode.IsaGetCompileDate)
              {
                // Compile data is looked up in Isa5Loader.resourceRdccTable by "address,resource
                // number"; for resource 3 the key ends in ",3".
                ushort resnb = opcRequestSaved.AddressSpaceElement.IsaTargetResNb;
                String targetip = opcRequestSaved.AddressSpaceElement.IsaTargetIp;
                String tableKey = targetip;
                tableKey += ",";
                tableKey += resnb.ToString();

                if (Isa5Loader.resourceRdccTable.Contains(tableKey))
                {
                  Str_rdcc rdccStruct = (Str_rdcc)Isa5Loader.resourceRdccTable[tableKey];
                  // The stored date is a count of seconds added to TIME_T_REF.
                  DateTime Isa_compilation_date = TIME_T_REF.AddSeconds(rdccStruct.date);
                  opcRequestSaved.Value = new ValueQT(Isa_compilation_date, EnumQuality.GOOD, System.DateTime.UtcNow);
                }
                else
                {
                  // Missing entry: the current time is returned with BAD quality.
                  opcRequestSaved.Value = new ValueQT(System.DateTime.UtcNow, EnumQuality.BAD, System.DateTime.UtcNow);
                }
                opcRequestSaved.Result = Softing.OPCToolbox.EnumResultCode.S_OK;
                opcRequestSaved.Complete();
                opcRequestVarList.RemoveAt(0);
                continue;
              }


              // Same lookup as the compile date, returning the CRC.
              if (opcRequestSaved.IsaTransactionType == EtcpRequestCode.IsaGetCompileCrc)
              {
                ushort resnb = opcRequestSaved.AddressSpaceElement.IsaTargetResNb;
                String targetip = opcRequestSaved.AddressSpaceElement.IsaTargetIp;
                String tableKey = targetip;
                tableKey += ",";
                tableKey += resnb.ToString();

                if (Isa5Loader.resourceRdccTable.Contains(tableKey))
                {
                  Str_rdcc rdccStruct = (Str_rdcc)Isa5Loader.resourceRdccTable[tableKey];
                  // Missing entries below give 0 with BAD quality.
                  opcRequestSaved.Value = new ValueQT(rdccStruct.crc_rdcc, EnumQuality.GOOD, System.DateTime.UtcNow);
                }
                else
                {
                  opcRequestSaved.Value = new ValueQT(0, EnumQuality.BAD, System.DateTime.UtcNow);
                }
                opcRequestSaved.Result = Softing.OPCToolbox.EnumResultCode.S_OK;
                opcRequestSaved.Complete();
                opcRequestVarList.RemoveAt(0);
                continue;
              }

              if (opcRequestSaved.IsaTransactionType == EtcpRequestCode.IsaGetCompileVersion)
              {
                ushort resnb = opcRequestSaved.AddressSpaceElement.IsaTargetResNb;
                String targetip = opcRequestSaved.AddressSpaceElement.IsaTargetIp;
                String tableKey = targetip;
                tableKey += ",";
                tableKey += resnb.ToString();

                if (Isa5Loader.resourceRdccTable.Contains(tableKey))
                {
                  Str_rdcc rdccStruct = (Str_rdcc)Isa5Loader.resourceRdccTable[tableKey];
                  // Same lookup, returning the version field.
                  opcRequestSaved.Value = new ValueQT(rdccStruct.vers, EnumQuality.GOOD, System.DateTime.UtcNow);
                }
                else
                {
                  opcRequestSaved.Value = new ValueQT(0, EnumQuality.BAD, System.DateTime.UtcNow);
                }
                opcRequestSaved.Result = Softing.OPCToolbox.EnumResultCode.S_OK;
                opcRequestSaved.Complete();
                opcRequestVarList.RemoveAt(0);
                continue;
              }


              if (opcRequestSaved.IsaTransactionType == EtcpRequestCode.IsaGetDownloadResFile)
              {
                // Downloaded resource file name, keyed by this thread's resource number in the
                // configuration thread's table.
                Hashtable resFileTable = myCmgThread.CurrentDownloadedResourceFileNames;
                if (resFileTable.Contains(resourceNumber))
                {
                  String resFileName = (String)resFileTable[resourceNumber];
                  opcRequestSaved.Value = new ValueQT(resFileName, EnumQuality.GOOD, System.DateTime.UtcNow);
                }
                else
                {
                  // No download recorded answers "None" with GOOD quality rather than a bad value.
                  opcRequestSaved.Value = new ValueQT("None", EnumQuality.GOOD, System.DateTime.UtcNow);
                }
                opcRequestSaved.Result = Softing.OPCToolbox.EnumResultCode.S_OK;
                opcRequestSaved.Complete();
                opcRequestVarList.RemoveAt(0);
                continue;
              }

              if (opcRequestSaved.IsaTransactionType == EtcpRequestCode.IsaGetDownloadResPercentage)
              {
                Hashtable resFilePercentTable = myCmgThread.CurrentDownloadedResourceFilePercents;
                if (resFilePercentTable.Contains(resourceNumber))
                {
                  float fpercent = (float)resFilePercentTable[resourceNumber];
                  opcRequestSaved.Value = new ValueQT(fpercent, EnumQuality.GOOD, System.DateTime.UtcNow);
                }
                else
                {
                  // No progress recorded answers 0.0 with BAD quality.
                  opcRequestSaved.Value = new ValueQT(0.0, EnumQuality.BAD, System.DateTime.UtcNow);
                }
                opcRequestSaved.Result = Softing.OPCToolbox.EnumResultCode.S_OK;
                opcRequestSaved.Complete();
                opcRequestVarList.RemoveAt(0);
                continue;
              }

              if (opcRequestSaved.IsaTransactionType == EtcpRequestCode.IsaGetDownloadProjectFile)
              {
                // Project-level download name and progress come straight from the configuration
                // thread, with no table lookup.
                String projectFileName = myCmgThread.CurrentDownloadedProjectFileName;
                opcRequestSaved.Value = new ValueQT(projectFileName, EnumQuality.GOOD, System.DateTime.UtcNow);
                opcRequestSaved.Result = Softing.OPCToolbox.EnumResultCode.S_OK;
                opcRequestSaved.Complete();
                opcRequestVarList.RemoveAt(0);
                continue;
              }

              if (opcRequestSaved.IsaTransactionType == EtcpRequestCode.IsaGetDownloadProjectPercentage)
              {
                float fpercent = myCmgThread.CurrentDownloadedProjectFilePercent;
                opcRequestSaved.Value = new ValueQT(fpercent, EnumQuality.GOOD, System.DateTime.UtcNow);
                opcRequestSaved.Result = Softing.OPCToolbox.EnumResultCode.S_OK;
                opcRequestSaved.Complete();
                opcRequestVarList.RemoveAt(0);
                continue;
              }


              if (opcRequestSaved.IsaTransactionType == EtcpRequestCode.IsaGetCycleTime)
              {

                // ExecuteGetCycleTime sets the value; completion and removal stay here.
                ExecuteGetCycleTime(opcRequestSaved);

                opcRequestSaved.Result = Softing.OPCToolbox.EnumResultCode.S_OK;
                opcRequestSaved.Complete();
                opcRequestVarList.RemoveAt(0);

                continue;
              }
              
              
              // Unknown types are logged and still completed with S_OK, so the client is not left
              // waiting.
              if (OpcForm.OPCLog.IsErrorEnabled)
                OpcForm.OPCLog.Error("IsaEtcpReadManagerThread: This Request is unknown:"
                  + opcRequestSaved.AddressSpaceElement.ItemId 
                  + "  Type=" + opcRequestSaved.TransactionType);

              opcRequestSaved.Result = Softing.OPCToolbox.EnumResultCode.S_OK;
              opcRequestSaved.Complete();
              opcRequestVarList.RemoveAt(0);
            }

          }
          ///-- SLEEP IF NO REQUEST
          else
          {
            // Idle pass: sleep one client cycle before polling the list again.
            System.Threading.Thread.Sleep(clientCycleTime);
          }


          // Keeps the minimum out-queue length of the minute; a nonzero minimum means the target
          // never caught up.
          if (myOutReadRequestQueue.Count < readRequestPendingCount)
          {
            readRequestPendingCount = myOutReadRequestQueue.Count;
          }


          timeSinceLastOneMinUpdate = DateTime.UtcNow - oneMinuteTimeout;

          // Runs on the first pass, and then whenever 59 seconds or more have passed since the
          // last update.
          if (timeSinceLastOneMinUpdate.TotalSeconds >= 59 || startUp==true)
          {

            // The startup call resets counters and asks for the cycle time, but neither warns nor
            // counts a minute.
            OneMinuteUpdate(startUp, ref minuteCount);
            startUp = false;

            oneMinuteTimeout = DateTime.UtcNow;

            // Two counted updates, roughly two minutes after start, are needed before overload
            // flushing is allowed.
            if (minuteCount >= 2)
            {
              cacheAfterStringent = true;
            }
          }
        }

      }
      catch (Exception ex)
      {
        // Any exception ends the loop; it is logged and a mini dump is written, and then the
        // finally block runs.
        if (OpcForm.OPCLog.IsErrorEnabled)
          OpcForm.OPCLog.Error("IsaEtcpReadManagerThread: Res:" + resourceNumber + " Exception:", ex);
        OpcCrashDump.CreateMiniDump(ToString());
      }
      finally
      {

        // Asks the communication thread to stop first.
        myInputListOfOthersRequest.StopThread = true;
        // Acquiring that thread's end mutex within one second is taken as proof that it has
        // finished.
        bool success = myInputListOfOthersRequest.MutexThreadEnd.WaitOne(1000, false);
        if (!success)
        {
          if (OpcForm.OPCLog.IsErrorEnabled)
            OpcForm.OPCLog.Error("IsaEtcpReadManagerThread: COM Thread Res:" + myInputListOfOthersRequest.IsaTargetResNb 
              + " not cleaned before exiting");
          // Timeout: the thread is killed instead of waiting further.
          myCommThread.KillThread();
        }
        else
        {
          if (OpcForm.OPCLog.IsDebugEnabled)
            OpcForm.OPCLog.Debug(
                  "IsaEtcpReadManagerThread: COM Thread Res:" + myInputListOfOthersRequest.IsaTargetResNb + " stopped successfully");
          // The mutex was acquired only to observe the end, so it is released at once.
          myInputListOfOthersRequest.MutexThreadEnd.ReleaseMutex();
        }

        // Released last, so this thread's end mutex is freed only after the communication thread
        // has stopped or been killed.
        opcRequestVarList.MutexThreadEnd.ReleaseMutex();

        if (OpcForm.OPCLog.IsDebugEnabled)
          OpcForm.OPCLog.Debug("IsaEtcpReadManagerThread: STOPPED,  resNumber:" + resourceNumber);
      }

    }


    /// <summary>
    /// Reports success without connecting; this class only fills the queue and cache that
    /// IsaComResThread uses.
    /// </summary>
    public override bool ConnectToCommunicationChannel()
    {
      return true;
    }


    /// <summary>
    /// Also reports success without any action.
    /// </summary>
    public override bool ConnectToLogicalModule()
    {
      return true;
    }


    /// <summary>
    /// Serves a read whose address comes from a pointer variable. The pointer at IsaVarVaIndirect
    /// is cached and refreshed like any read; once it is GOOD, its value plus an offset gives the
    /// target VA. That VA is cached and refreshed in turn. The client is answered only when a GOOD
    /// value exists, or when the read is disabled.
    /// </summary>
    private void HandleIndirectRead(IsaRequest theRequest, bool theReadIsDisabled)
    {

      ReadWriteRequest wrRead;
      ReadWriteRequest opcIndirectReadRequest;
      ReadWriteRequest readRequest;


      // VA of the pointer variable, not of the data.
      UInt32 varVAIndirect    = theRequest.AddressSpaceElement.IsaVarVaIndirect;
      UInt32 varVA;

      // Same transmit bound as the direct read path, used for both expiry tests below.
      TimeSpan connectionTimeoutInt 
          = new TimeSpan(theRequest.AddressSpaceElement.UpdateRate * CONNECTION_TRANSMIT_TIMEOUT);

      TimeSpan timeSinceLastReadRequest;
      DateTime tempTime;
      TimeSpan approxTimeComplete;

      if (myReadRequestCache.IsInCacheVA(varVAIndirect))
      {
        opcIndirectReadRequest = myReadRequestCache[varVAIndirect];

        // Only a GOOD pointer value is followed; otherwise the target VA is unknown.
        if (opcIndirectReadRequest.Quality == EnumQuality.GOOD)
        {

          // Example: a pointer value of 0x1000 with offset 8 gives the target VA 0x1008.
          varVA = (uint)opcIndirectReadRequest.Value;
          varVA += theRequest.AddressSpaceElement.IsaVarVaOffsetIndirect;

          // The pointer itself is refreshed with the same expiry rule as direct reads, so a moved
          // pointer is picked up.
          if (!opcIndirectReadRequest.IsRequestPending)
          {

            UpdateReadExpirationTime(theRequest, theRequest.AddressSpaceElement.UpdateRate);

            timeSinceLastReadRequest = DateTime.UtcNow - opcIndirectReadRequest.Timestamp;
            tempTime = DateTime.UtcNow.Add(connectionTimeoutInt);
            approxTimeComplete = tempTime - opcIndirectReadRequest.Timestamp;

            if (timeSinceLastReadRequest.TotalMilliseconds > readExpirationTime.TotalMilliseconds
              || approxTimeComplete.TotalMilliseconds > readExpirationTime.TotalMilliseconds)
            {
              myReadRequestCache[varVAIndirect].IsRequestPending = true;

              myOutReadRequestQueue.Add(opcIndirectReadRequest);

              readCommRequestCount += 1;
            }
          }


          // The target data is cached separately, under its computed VA.
          if (myReadRequestCache.IsInCacheVA(varVA))
          {
            wrRead = myReadRequestCache[varVA];

            // Only GOOD data is passed to the client; otherwise the request is completed by Run
            // with no value set here.
            if (wrRead.Quality == EnumQuality.GOOD)
            {

              GiveAnAnswerToOpcServer(theRequest, wrRead);

              // A refresh is queued only when no read is already pending for the target VA and the
              // entry has expired.
              if (!wrRead.IsRequestPending)
              {

                UpdateReadExpirationTime(theRequest, theRequest.AddressSpaceElement.UpdateRate);

                timeSinceLastReadRequest = DateTime.UtcNow - wrRead.Timestamp;
                tempTime = DateTime.UtcNow.Add(connectionTimeoutInt);
                approxTimeComplete = tempTime - wrRead.Timestamp;

                if (timeSinceLastReadRequest.TotalMilliseconds > readExpirationTime.TotalMilliseconds
                  || approxTimeComplete.TotalMilliseconds > readExpirationTime.TotalMilliseconds)
                {
                  myReadRequestCache[varVA].IsRequestPending = true;

                  myOutReadRequestQueue.Add(wrRead);

                  readCommRequestCount += 1;

                  return;
                }
              }
            }
          }
          else
          {
            // First access to this target VA: create, cache and queue it; the client gets no value
            // on this pass.
            readRequest = null;

            if (theRequest.AddressSpaceElement.isBitField)
            {
              readRequest 
                    = new ReadWriteRequest(theRequest.AddressSpaceElement.ElementOriginalType);
            }
            else
            {
              readRequest
                    = new ReadWriteRequest(theRequest.AddressSpaceElement.IsaVarIXLSimpleType);
            }
            readRequest.VA = varVA;
            readRequest.Quality = EnumQuality.BAD_WAITING_FOR_INITIAL_DATA;
            readRequest.Timestamp = System.DateTime.UtcNow;
            readRequest.IsRequestPending = true;
            readRequest.Size = theRequest.AddressSpaceElement.IsaVarSize;
            if (readRequest.Size < 4)
            {
              readRequest.Size = 4;
            }

            myReadRequestCache.InsertVA(readRequest);

            myOutReadRequestQueue.Add(readRequest);

            readCommRequestCount += 1;

            return;
          }
        }
        else if (theReadIsDisabled)
        {
          // Pointer not GOOD and read disabled: the client gets the pointer entry marked
          // BAD_OUT_OF_SERVICE.
          opcIndirectReadRequest.Quality = EnumQuality.BAD_OUT_OF_SERVICE;
          GiveAnAnswerToOpcServer(theRequest, opcIndirectReadRequest);
          return;
        }
      }
      else
      {
        // Pointer not cached yet: cache a pointer read, and queue it unless reads are disabled;
        // the client gets no answer on this pass.
        readRequest = null;

        // The pointer's type depends only on targetIsMemoryLarge.
        if (targetIsMemoryLarge)
        {
          readRequest = new ReadWriteRequest((IsaVariableIXLSimpleType)11);
        }
        else
        {
          readRequest = new ReadWriteRequest((IsaVariableIXLSimpleType)10);
        }
        readRequest.VA = varVAIndirect;
        readRequest.Quality = EnumQuality.BAD_WAITING_FOR_INITIAL_DATA;
        readRequest.Timestamp = System.DateTime.UtcNow;
        readRequest.IsRequestPending = true;
        // The pointer read takes its size from the element's IsaVarSize, with the usual minimum of
        // 4.
        readRequest.Size = theRequest.AddressSpaceElement.IsaVarSize;
        if (readRequest.Size < 4)
        {
          readRequest.Size = 4;
        }

        // Cached even when disabled, so later calls take the cached-pointer branch.
        myReadRequestCache.InsertVA(readRequest);

        if (!theReadIsDisabled)
        {
          myOutReadRequestQueue.Add(readRequest);
          readCommRequestCount += 1;
        }
      }
    }


    /// <summary>
    /// Per-minute bookkeeping: warns when the target fell behind, resets the statistics, and
    /// refreshes the VM cycle time. Only non-startup calls advance minuteCount.
    /// </summary>
    private void OneMinuteUpdate(bool startUp, ref int  minuteCount)
    {

      // Warns only with more than one cache entry, a nonzero minimum backlog, and not at startup.
      if (myReadRequestCache.CacheSize() > 1 && readRequestPendingCount > 0 && !startUp)
      {
        // Share of the cache still waiting: a minimum backlog of 30 with 120 entries gives 25%.
        float notDone = (readRequestPendingCount * 100f) / myReadRequestCache.CacheSize();
        if (OpcForm.OPCLog.IsWarnEnabled) 
          OpcForm.OPCLog.Warn("Exceeding target communication capacity, not done=" + notDone + "%");
      }

      // Back to the "no sample" value for the next minute.
      readRequestPendingCount = 0x7FFFFFFFFFFFFFFF;
      readCommRequestCount = 0;

      // Publishes the finished minute's read count, then restarts counting.
      totalReadRequestCountInLastMinute = totalReadRequestCount;
      totalReadRequestCount = 0;

      // Refreshed here so the expiry windows follow the resource's real cycle time.
      AskResourceCycleTime();

      if (!startUp)
      {
        minuteCount += 1;
      }
    }


    /// <summary>
    /// Refreshes vmCycleTime from the target. It needs the resource capabilities; when capability
    /// bit 0x00001000 is set, it first reads the time-base flag. Any failure before the cycle value
    /// is read leaves vmCycleTime unchanged.
    /// </summary>
    private void AskResourceCycleTime()
    {
      EnumQuality status = EnumQuality.BAD_WAITING_FOR_INITIAL_DATA;

      // Returns early when capabilities are unknown, or when the bit is set and the time-base
      // query fails. When the bit is clear, vmTimeBaseMicrosec keeps its earlier value.
      if (!myCmgThread.ResCapabilitiesGotten 
        || ((myCmgThread.ResCapabilities & 0x00001000) != 0
            && !AskSystemVariableValue(ISA_SYSVA_CYCTIMEBASE, ref vmTimeBaseMicrosec, ref status)))
        return;

      if (vmTimeBaseMicrosec)
      {
        int newCycleTimeMicro = 0;

        if (AskSystemVariableValue(ISA_SYSVA_MICROTCYCYCTIME, ref newCycleTimeMicro, ref status))
        {
          if (newCycleTimeMicro != 0)
          {
            // Microseconds to whole milliseconds, with a floor of 1: 2500 µs gives 2 ms, and 500
            // µs gives 1 ms. A value of 0 stays 0.
            newCycleTimeMicro /= 1000;
            if (newCycleTimeMicro == 0) newCycleTimeMicro = 1;
          }

          // The current value in whole milliseconds, for comparison with the new one.
          long currentCycleMilli = (int)vmCycleTime.TotalMilliseconds;

          // Rebuilt only on change, scaled by CONNECTION_TRANSMIT_TIMEOUT, the factor the read
          // path also applies to update rates.
          if (newCycleTimeMicro != currentCycleMilli)
            vmCycleTime = new TimeSpan(newCycleTimeMicro * CONNECTION_TRANSMIT_TIMEOUT);
        }
        else
        {
          // Query failed: the default or previous value stays in use.
          if (OpcForm.OPCLog.IsInfoEnabled)
            OpcForm.OPCLog.Info("IsaEtcpReadManagerThread: Res:" + resourceNumber + ", VM cycle time = " + vmCycleTime.TotalMilliseconds + " (ms) (Default, requesting true value)");
          return;
        }
      }
      else
      {
        uint newCycleTimeMs = 0;

        // Millisecond time base: the value is used directly, converted with TicksPerMillisecond; a
        // failed query changes nothing.
        if (AskSystemVariableValue(ISA_SYSVA_TCYCYCTIME, ref newCycleTimeMs, ref status))
        {
          uint currentCycleMilli = (uint)vmCycleTime.TotalMilliseconds;
          if (newCycleTimeMs != currentCycleMilli)
            vmCycleTime = new TimeSpan(newCycleTimeMs * TimeSpan.TicksPerMillisecond);
        }
      }
    }


    /// <summary>
    /// Recomputes readExpirationTime as 90% of the larger of the VM cycle time and the fastest
    /// client read rate seen so far. Example: rates of 500 ms, then 1000 ms, with a 100 ms cycle
    /// keep the minimum at 500 ms, giving 450 ms.
    /// </summary>
    private void UpdateReadExpirationTime(IsaRequest theRequest, long currentClientRate)
    {

      // Null requests and a zero update rate leave everything unchanged.
      if (theRequest == null || currentClientRate == 0)
        return;


      // Update rate in milliseconds to ticks: 500 ms gives 5 000 000 ticks.
      long theRate = 10000 * currentClientRate;


      // The stored minimum only shrinks, so a slower client never widens the window.
      long theNewLower = Math.Min(theRate, minReadRequestInterval.Ticks);
      if (theNewLower < minReadRequestInterval.Ticks)
      {
        minReadRequestInterval = new TimeSpan(theNewLower);
      }


      uint minReadReqInterval = (uint)minReadRequestInterval.TotalMilliseconds;

      uint cycleTime = (uint)vmCycleTime.TotalMilliseconds;


      // The window is never shorter than one VM cycle: a 200 ms cycle with a 50 ms client rate
      // gives 200 ms.
      uint theMax = Math.Max(cycleTime, minReadReqInterval);
      // Multiplying milliseconds by 9000 ticks gives 90% of that time: 500 ms becomes 4 500 000
      // ticks, or 450 ms.
      TimeSpan timeoutValue = new TimeSpan(theMax * 9000);

      // Replaced and logged only when the value changes.
      if (timeoutValue.TotalMilliseconds != readExpirationTime.TotalMilliseconds)
      {
        readExpirationTime = timeoutValue;
        if (OpcForm.OPCLog.IsInfoEnabled)
          OpcForm.OPCLog.Info("IsaEtcpReadManagerThread: Res:" + resourceNumber + ", Read Expiration Time = " + readExpirationTime.TotalMilliseconds + " (ms)");
      }
    }


    /// <summary>
    /// Same calculation as UpdateReadExpirationTime, applied to lock-status queries and their own
    /// minimum rate and window.
    /// </summary>
    private void UpdateLockExpirationTime(IsaRequest theRequest, long currentClientRate)
    {

      if (theRequest == null || currentClientRate == 0)
        return;

      long theRate = 10000 * currentClientRate;


      long theNewLower = Math.Min(theRate, minLockRequestInterval.Ticks);
      if (theNewLower < minLockRequestInterval.Ticks)
      {
        minLockRequestInterval = new TimeSpan(theNewLower);
      }

      uint minLockReqInterval = (uint)minLockRequestInterval.TotalMilliseconds;

      uint cycleTime = (uint)vmCycleTime.TotalMilliseconds;


      // Same floor of one VM cycle and the same 90% factor as for reads.
      uint theMax = Math.Max(cycleTime, minLockReqInterval);
      TimeSpan timeoutValue = new TimeSpan(theMax * 9000);

      if (timeoutValue.TotalMilliseconds != lockExpirationTime.TotalMilliseconds)
      {
        lockExpirationTime = timeoutValue;
        if (OpcForm.OPCLog.IsInfoEnabled)
          OpcForm.OPCLog.Info("IsaEtcpReadManagerThread: Res:" + resourceNumber + ", Lock Expiration Time = " + lockExpirationTime.TotalMilliseconds + " (ms)");
      }
    }


    /// <summary>
    /// Answers a cycle-time request by querying the target directly, not from vmCycleTime. The
    /// value starts as 0 with BAD_WAITING_FOR_INITIAL_DATA and is replaced only by a successful
    /// query. The flag named abort is set when the query may go ahead.
    /// </summary>
    private void ExecuteGetCycleTime(IsaRequest theRequest)
    {
      bool timeBaseMicrosec = false;

      bool abort = false;

      float cycleTimeMs;

      EnumQuality status = EnumQuality.BAD_WAITING_FOR_INITIAL_DATA;

      // The default answer stays if capabilities are unknown or any query fails.
      theRequest.Value = new ValueQT(0, status, System.DateTime.UtcNow);

      if (myCmgThread.ResCapabilitiesGotten)
      {
        // With bit 0x00001000 set, the time base must be read first; without the bit, the
        // millisecond query runs directly.
        if ((myCmgThread.ResCapabilities & 0x00001000) != 0)
        {
          // A failed time-base query leaves abort false, so no cycle value is asked for.
          if (AskSystemVariableValue(ISA_SYSVA_CYCTIMEBASE, ref timeBaseMicrosec, ref status))
          {
            theRequest.Value = new ValueQT(0, status, System.DateTime.UtcNow);
            abort = true;
          }
        }
        else
        {
          abort = true;
        }
      }

      if (timeBaseMicrosec && abort == true)
      {
        int cycleTimeMicro = 0;

        if (AskSystemVariableValue(ISA_SYSVA_MICROTCYCYCTIME, ref cycleTimeMicro, ref status))
        {
          // Integer milliseconds plus a fractional remainder: 2500 µs gives 2 + 0.5 = 2.5 ms.
          cycleTimeMs = cycleTimeMicro / 1000;

          float cycleTimeRemainder = cycleTimeMicro % 1000;
          cycleTimeRemainder /= 1000;

          cycleTimeMs += cycleTimeRemainder;

          theRequest.Value = new ValueQT(cycleTimeMs, status, System.DateTime.UtcNow);
        }
      }
      else if (abort)
      {
        UInt32 cycleTime = 0;

        // Millisecond base: on success the value is answered with GOOD quality; the microsecond
        // path keeps the status the query returned.
        if (AskSystemVariableValue(ISA_SYSVA_TCYCYCTIME, ref cycleTime, ref status))
        {
          cycleTimeMs = cycleTime;
          theRequest.Value = new ValueQT(cycleTimeMs, EnumQuality.GOOD, System.DateTime.UtcNow);
        }
      }
      
      // Sets the request list's command status to IDLE on every path, including when no value was
      // obtained.
      opcRequestVarList.CommandStatus = ThreadCommandStatus.IDLE;
    }

  }
}

/*
 * Runs one manager loop per target resource. The loop answers OPC client requests taken from the
 * head of opcRequestVarList: reads and lock queries are served from a ReadRequestCache, and new or
 * stale entries are queued on myOutReadRequestQueue for an IsaComCipResThread that the constructor
 * builds around the same queue and cache. Each pass of Run handles either a run of reads or a run
 * of lock queries, then any run of other commands such as counters, compile data, download
 * progress, cycle time and break FB name. Each request is completed and removed as it is handled.
 * Staleness is judged against read and lock thresholds derived from the smallest client update
 * rate and the VM cycle time, which a minute-based update refreshes from the target. On exit the
 * loop stops the communication thread and releases both end-of-thread mutexes.
 */
using System;
using System.Threading;
using System.Collections;
using log4net;
using log4net.Config;
using Softing.OPCToolbox;
using ZalveLia.OPC.Globalization;

namespace ZalveLia.OPC.DA
{
	/// <summary>
	///  Read Data from a Communication Portal
	/// </summary>
	internal class IsaCipReadManagerThread: IsaComThread
	{
        /// <summary>
        /// System-variable VAs read through AskSystemVariableValue. ISA_SYSVA_TCYCYCTIME is read
        /// into a uint as milliseconds, ISA_SYSVA_CYCTIMEBASE into a bool that selects the
        /// microsecond branch, and ISA_SYSVA_MICROTCYCYCTIME into an int that is divided by 1000
        /// before use.
        /// </summary>
        public const uint ISA_SYSVA_TCYCYCTIME = 268;
        public const uint ISA_SYSVA_CYCTIMEBASE = 364;
        public const uint ISA_SYSVA_MICROTCYCYCTIME = 372;

        /// <summary>
        /// VA carried by the single lockRequest object built in Run; that object is added to
        /// myOutReadRequestQueue but is never inserted in the cache by this class.
        /// </summary>
        public const uint ISA_VA_SPECIAL_FOR_LOCK = 4210752250;

		/// <summary>
		/// Used as the log tag, as the key into the CMG thread's download tables and as the
		/// resource argument to the symbol loader.
		/// </summary>
		private ushort resourceNumber;
		/// <summary>
		/// Sleep period in milliseconds for idle passes and cache-invalid passes of Run; it is also
		/// handed to the communication thread.
		/// </summary>
		private int clientCycleTime;
		// CycleTime (milliseconds) 
		private TimeSpan vmCycleTime;
        // Cycletime base
        private bool vmTimeBaseMicrosec;
        /// <summary>
        /// Selects DINT rather than INT as the type of the pointer entry that HandleIndirectRead
        /// creates for an indirect variable.
        /// </summary>
        private bool targetIsMemoryLarge;

        /// <summary>
        /// Smallest out-queue length seen since the last minute update. Starting at Int64.MaxValue
        /// lets the first pass of Run always replace it, and OneMinuteUpdate puts it back to that
        /// value after each check.
        /// </summary>
        private long readRequestPendingCount = Int64.MaxValue;
		/// <summary>
		/// Smallest nonzero client update rate seen so far, stored as ticks. Starting at the
		/// largest TimeSpan lets the first rate always win; after that the value only ever
		/// decreases.
		/// </summary>
		private TimeSpan minReadRequestInterval = new TimeSpan(Int64.MaxValue);
        /// <summary>
        /// Same rule as minReadRequestInterval, but fed only by lock queries through
        /// UpdateLockExpirationTime.
        /// </summary>
        private TimeSpan minLockRequestInterval = new TimeSpan(Int64.MaxValue);
        /// <summary>
        /// Age limits past which a cached value or the lock state counts as stale. The constructor
        /// sets both to 100 ms, and the Update...ExpirationTime methods replace them once a client
        /// rate is known.
        /// </summary>
        private TimeSpan readExpirationTime = new TimeSpan(Int64.MaxValue);
        private TimeSpan lockExpirationTime = new TimeSpan(Int64.MaxValue);

		/// <summary>
		/// Created in the constructor with Run as its entry point; it is not started there.
		/// </summary>
		private Thread	myManagerThread;
		/// <summary>
		/// Communication thread that consumes myOutReadRequestQueue and fills myReadRequestCache;
		/// Run stops it in its finally block.
		/// </summary>
		private IsaComCipResThread myCommThread;
        private IsaComCipCmgThread myCmgThread;

		/// <summary>
		/// Producer side of the link to myCommThread: Run adds cache entries that need reading, and
		/// the queue's LockTimestamp is the single reference time for all lock queries.
		/// </summary>
		private ReadRequestList	myOutReadRequestQueue;
		/// <summary>
		/// Cache keyed by VA that is shared with myCommThread and, through systemVariableCache,
		/// with the base class.
		/// </summary>
		private ReadRequestCache myReadRequestCache;

		/// <summary>
		/// Read requests answered since the last minute update; OneMinuteUpdate moves the count
		/// into totalReadRequestCountInLastMinute, which IsaRequestNumber requests report.
		/// </summary>
		private uint totalReadRequestCount;
		private uint totalReadRequestCountInLastMinute;

		/// <summary>
		/// Incremented each time a read is queued for the target and reset to 0 by OneMinuteUpdate.
		/// </summary>
		private int readCommRequestCount = 0;
		/// <summary>
		/// The communication thread's request list. Its lock guards the one-time start, and its
		/// StopThread flag and MutexThreadEnd are used to shut that thread down.
		/// </summary>
		private IsaComList myInputListOfOthersRequest = null;
        /// <summary>
        /// Resolves the break FB instance VA and name in ExecuteGetBreakFbName.
        /// </summary>
        private Isa5Loader mySymbolLoader = null;

		/// <summary>
		/// Constructeur de la classe
		/// </summary>
        public IsaCipReadManagerThread(MyCreator aCreator, string resName, ushort resNum, IsaComList inputListOfReadVar, IsaComList inputListOfOthersRequest, int theClientCycleTime, uint rdcc, bool targetIsBigEndian, bool targetIsMemLarge, IsaComCipCmgThread theConfigCmgThread, ParamContainer theParams, Isa5Loader theSymbolsLoader)
        {
            // The CMG thread supplies addresses, port and password. The out queue, cache and
            // communication thread are all created here, so every object that Run depends on
            // exists before the thread starts.
            this.resourceNumber = resNum;
            this.clientCycleTime = theClientCycleTime;
            mySymbolLoader = theSymbolsLoader;

            // The primary address goes first and the secondary second; both are handed to
            // InitValue together with the CMG thread's password.
            string[] stationAddress = new string[] { theConfigCmgThread.PrimaryIP, theConfigCmgThread.SecondaryIP };
            this.TcpPortNumber = theConfigCmgThread.TcpPortNumber;
            string communicationPassword = theConfigCmgThread.Password;
            
            this.myCmgThread = theConfigCmgThread;

            this.targetIsMemoryLarge = targetIsMemLarge;

            InitValue(resName, stationAddress, inputListOfReadVar, communicationPassword);

            this.myInputListOfOthersRequest = inputListOfOthersRequest;

            // Only the Thread object is created here; some other code must start it.
            this.myManagerThread = new Thread(new ThreadStart(this.Run));

            this.myOutReadRequestQueue = new ReadRequestList(resNum);
            // Start both thresholds at 100 ms until the first request with a nonzero update rate
            // recomputes them.
            this.readExpirationTime = new TimeSpan(0, 0, 0, 0, 100);
            this.lockExpirationTime = new TimeSpan(0, 0, 0, 0, 100);

            this.myReadRequestCache = new ReadRequestCache();

            // Base-class code that uses systemVariableCache sees the same entries that this loop
            // and the communication thread maintain.
            systemVariableCache = myReadRequestCache;

            // The communication thread receives the same out queue and cache, which is how entries
            // queued by Run get read and written back.
            this.myCommThread = new IsaComCipResThread(resName, resNum, this.myOutReadRequestQueue, inputListOfOthersRequest, this.myReadRequestCache, this.clientCycleTime, rdcc, targetIsBigEndian, this.myCmgThread, theParams);
            // Links the other-requests list to its communication thread before the creator
            // registers the pair for shutdown.
            inputListOfOthersRequest.SetCommThread(myCommThread);

            // Register this com thread with the com management thread so that they 
            // can be properly shutdown upon termination
            aCreator.AddCIPResourceCommunicationThread(myCommThread, inputListOfOthersRequest);
        }

		/// <summary>
		/// TITRE    : Run
		/// </summary>
		protected override void Run()
		{
            OpcForm.OPCLog.Debug("IsaCipReadManagerThread: STARTED,  resNumber:" + this.resourceNumber);

			// Wait for the StopThread method to finish
			opcRequestVarList.MutexThreadEnd.WaitOne();

			IsaRequest aRequest;
			// Reusable holder for the cache entry or placeholder that a read is answered with.
			ReadWriteRequest aReqResult = new ReadWriteRequest(0);
			DateTime dateLastChrono = DateTime.UtcNow;
			// minuteCount counts minute updates made after startup, and startUp forces an
			// immediate first update on the first pass.
			int minuteCount = 0;
			bool startUp = true;

            //Init vmCycleTime
            uint defClientRate = 100;

            // Default VM cycle time until the target reports one: 10000 ticks per millisecond ×
            // 100 = 1,000,000 ticks = 100 ms.
            vmCycleTime = new TimeSpan(Convert.ToInt64(10000 * defClientRate));

            ReadWriteRequest lockRequest = null;

            // One shared lock request for all lock queries. The IsRequestPending test before each
            // enqueue keeps it in the queue at most once while the flag is true, and nothing in
            // this class sets the flag back to false after enqueueing.
            lockRequest = new ReadWriteRequest(0);
            lockRequest.VA = ISA_VA_SPECIAL_FOR_LOCK;
            lockRequest.IsRequestPending = false;

            // Millisecond time base until AskResourceCycleTime reads ISA_SYSVA_CYCTIMEBASE; if the
            // capability bit is absent it stays false.
            this.vmTimeBaseMicrosec = false;

			try
			{
#region Start COM Thread
                /* Wait for the output queue to be empty. We do this becuase we don't want a discrepency
                  between start of the comm thread and data at reconnect */
                lock (this.myInputListOfOthersRequest.AcquireLock())
                {
                    // Under the list's lock the communication thread is started only if it is not
                    // already running, so a second manager for the same list does not start it
                    // twice.
                    if (!this.myInputListOfOthersRequest.ThreadStarted) {
                        this.myCommThread.StartIsaCom();
                    }
                }
#endregion

#region Main Loop
				bool waitClientFirstRequest = true;
				bool readIsDisabled = false;
				bool varAlreadyInCache = false;
                // Stays false until two minute updates have occurred after startup, so the
                // overload drain below cannot run during roughly the first two minutes.
                bool notifyProcessOverloading = false;

				// Main loop
				while (opcRequestVarList.StopThread == false)
				{
                  // Set on every pass, including passes that only sleep.
                  this.myReadRequestCache.CacheInUsage = true;
                
                  // Cache-invalid handshake: the first pass that sees the flag acknowledges it and
                  // sleeps, and later passes keep sleeping one client cycle at a time until
                  // CacheIsInvalid turns false. No requests are consumed meanwhile.
                  if (this.myReadRequestCache.CacheIsInvalid && !this.myReadRequestCache.CacheInvalidityAck) {
                    OpcForm.OPCLog.Info("IsaCipReadManagerThread: RES:" + resourceNumber + ", Acknowledging cache invalidation");
                    
                    // Need to wait for the communication thread to acknowledge the invalidation
                    this.myReadRequestCache.CacheInvalidityAck = true;
                    System.Threading.Thread.Sleep(this.clientCycleTime);
                  } else if (this.myReadRequestCache.CacheIsInvalid) {
                    // Continue to wait if already acknoledged
                    System.Threading.Thread.Sleep(this.clientCycleTime);
                  } else if (opcRequestVarList.Count > 0)
                  {
						// The head is only inspected here; every branch below removes a request
						// only after completing it.
						aRequest = opcRequestVarList[0];

                        if (waitClientFirstRequest == true)
                        {
                            OpcForm.OPCLog.Debug("IsaCipReadManagerThread: RES:" + this.resourceNumber + ", list of variable not empty, count=" + opcRequestVarList.Count);
                            // The flag is set back to true when the last request in the list is
                            // processed, so the next batch is logged again.
                            waitClientFirstRequest = false;
                        }

                        // The registered-variable count is raised to at least the cache size so
                        // that the overload ratio below is not computed against a smaller number.
                        uint variableRegistered = opcRequestVarList.MaxNbVariableMonitored;

                        // Bug fix for M8, M15193
                        if (variableRegistered < this.myReadRequestCache.CacheSize())
                        {
                            variableRegistered = (uint)this.myReadRequestCache.CacheSize();
                        }

                        bool overloadAnswered = false;

						// Overload test: with 20 registered variables, 101 pending requests exceed
						// 5 × 20 = 100. The drain runs only once notifyProcessOverloading is true,
						// and only when the cache holds at least one entry.
						if ( (opcRequestVarList.Count > (5 * variableRegistered)) && 
							this.myReadRequestCache.CacheSize() > 0 )
						{
                            // Process is too slow, it cannot update what is requested
                            if (notifyProcessOverloading)
                            {
                                OpcForm.OPCLog.Error("IsaCipReadManagerThread: Res:" + this.resourceNumber + ", Exceeding polling rate capacity, cache size = "
                                    + this.myReadRequestCache.CacheSize() + ", requests count = " + opcRequestVarList.Count + ", variableRegistered = " + variableRegistered);

                                // The whole list is drained under its lock regardless of request
                                // type, so each queued request gets completed in this single pass.
                                lock (opcRequestVarList.AcquireLock())
                                {
#region process overload, answer
                                    while (opcRequestVarList.Count > 0)
                                    {
                                        aRequest = opcRequestVarList[0];

                                        uint vaWanted = aRequest.AddressSpaceElement.IsaVarVa;

                                        // 4294967295 is uint.MaxValue, the same indirect marker
                                        // that the read burst tests; indirect reads get no value
                                        // here, only completion.
                                        if (vaWanted != 4294967295)
                                        {
                                            if (myReadRequestCache.IsInCacheVA(vaWanted))
                                            {
                                                // The cached entry is reused with its quality set to
                                                // UNCERTAIN_LAST_USABLE, and nothing is queued for
                                                // the target.
                                                aReqResult = myReadRequestCache[vaWanted];
                                                aReqResult.Quality = EnumQuality.UNCERTAIN_LAST_USABLE;
                                            }
                                            else
                                            {
                                                // add variable to cache
                                                // Create expanded variable according to cfg info
                                                if (aRequest.AddressSpaceElement.isBitField == true)
                                                {
                                                    aReqResult = new ReadWriteRequest(aRequest.AddressSpaceElement.ElementOriginalType);
                                                }
                                                else
                                                {
                                                    aReqResult = new ReadWriteRequest(aRequest.AddressSpaceElement.IsaVarIXLSimpleType);
                                                }

                                                // This placeholder answers the request but is not
                                                // inserted in the cache or queued.
                                                aReqResult.VA = vaWanted;
                                                aReqResult.Quality = EnumQuality.UNCERTAIN_LAST_USABLE;
                                                aReqResult.Timestamp = DateTime.UtcNow;
                                                aReqResult.IsRequestPending = false;
                                                aReqResult.Size = aRequest.AddressSpaceElement.IsaVarSize;

                                                // Compatibility with old targets
                                                if (aReqResult.Size < 4)
                                                {
                                                    aReqResult.Size = 4;
                                                }
                                            }

                                            if (aRequest.IsaTransactionType == EtcpRequestCode.IsaRead)
                                            {
                                                GiveAnAnswerToOpcServer(aRequest, aReqResult);
                                            }
                                            else if (aRequest.IsaTransactionType == EtcpRequestCode.IsaGetLock)
                                            {
                                                // A lock query is answered from the cached IsLocked
                                                // flag, or false when the VA is not cached.
                                                bool isLocked = false;

                                                if (this.myReadRequestCache.IsInCacheVA(vaWanted))
                                                {
                                                    isLocked = this.myReadRequestCache[vaWanted].IsLocked;
                                                }

                                                aRequest.Value = new ValueQT(isLocked, EnumQuality.UNCERTAIN_LAST_USABLE, DateTime.UtcNow);
                                            }
                                        }
                                        else
                                        {
                                            // An indirect lock query gets 0 with
                                            // BAD_DEVICE_FAILURE; other request types reach
                                            // completion without a value.
                                            if (aRequest.IsaTransactionType == EtcpRequestCode.IsaGetLock)
                                            {
                                                aRequest.Value = new ValueQT(0, EnumQuality.BAD_DEVICE_FAILURE, DateTime.UtcNow);
                                            }                                          
                                        }   

                                        // Answer any way
                                        aRequest.Result = EnumResultCode.S_OK;
                                        // Every drained request is completed with S_OK whatever
                                        // its value or quality.
                                        aRequest.Complete();

                                        opcRequestVarList.RemoveAt(0);
                                    }
#endregion
                                }

                                // Skips the read and lock blocks; the list is already empty, so
                                // the other-command loop does nothing either.
                                overloadAnswered = true;
                            }
						}

						// Handle bursts
						if (!overloadAnswered && aRequest.IsaTransactionType == EtcpRequestCode.IsaRead)
						{
							int i;
							// Remove all read requests in a row
                            lock (opcRequestVarList.AcquireLock())
                            {
#region Label for read or getLock
                                // Each iteration consumes the current head until the list empties
                                // or the head is no longer a read.
                                for (i = 0; 
                                     (opcRequestVarList.Count > 0) && 
                                     (opcRequestVarList[0].IsaTransactionType == EtcpRequestCode.IsaRead); 
                                     i++)
                               {
                                 aRequest = opcRequestVarList[0];
                                 uint vaWanted = aRequest.AddressSpaceElement.IsaVarVa;

                                 OpcForm.OPCLog.Debug("IsaCipReadManagerThread: Read request VA :" + vaWanted);
                                 
                                  // Loop over that code when the request source
                                  // is an IsaVarIndirect
                                  readIsDisabled = aRequest.AddressSpaceElement.ReadDisable;
                                  varAlreadyInCache = false;

								  // Is this an indirect variable
								  if (vaWanted == uint.MaxValue)
								  {
									   HandleIndirectRead(aRequest, readIsDisabled);
									   varAlreadyInCache = true;
								  }
								  else if (vaWanted == 0)
								  {
									  // Give the request an answer
									  if (aRequest.AddressSpaceElement.isBitField == true)
									  {
										aReqResult = new ReadWriteRequest(aRequest.AddressSpaceElement.ElementOriginalType);
										aReqResult.Quality = EnumQuality.BAD_CONFIG_ERROR;
										OpcForm.OPCLog.Error("IsaCipReadManagerThread: Res:" + resourceNumber 
											+ ", Read of VA=0, Item: " + aRequest.AddressSpaceElement.ItemId 
											+ ", BitField Type: " + aReqResult.Type.ToString());
									  }
									  else
									  {
										  aReqResult = new ReadWriteRequest(aRequest.AddressSpaceElement.IsaVarIXLSimpleType);
										  aReqResult.Quality = EnumQuality.BAD_CONFIG_ERROR;
										  OpcForm.OPCLog.Error("IsaCipReadManagerThread: Res:" + resourceNumber 
											+ ", Read of VA=0, Item: " + aRequest.AddressSpaceElement.ItemId 
											+ ", Type: " + aReqResult.Type.ToString());
									  }
								  }
                                  else if (this.myReadRequestCache.IsInCacheVA(vaWanted))
                                  {
                                      // Cached path: the answer is the cache entry itself, with
                                      // its current value and quality.
                                      aReqResult = myReadRequestCache[vaWanted];

                                      // Is read disable
                                      if (readIsDisabled == true)
                                      {
                                          // A disabled read marks the cache entry out of service
                                          // and queues nothing.
                                          aReqResult.Quality = EnumQuality.BAD_OUT_OF_SERVICE;
                                      }
                                      // Request expirated
                                      else if (aReqResult.IsRequestPending == false)
                                      {
                                          // Look-ahead span of UpdateRate ×
                                          // CONNECTION_TRANSMIT_TIMEOUT ticks.
                                          TimeSpan rateSpan = new TimeSpan(aRequest.AddressSpaceElement.UpdateRate * CONNECTION_TRANSMIT_TIMEOUT);
                                          // The threshold is recomputed before the comparison so
                                          // that this request's rate can lower it.
                                          this.UpdateReadExpirationTime(aRequest, aRequest.AddressSpaceElement.UpdateRate);

                                          // timeDiffFromFuture equals timeDiffFromCache plus
                                          // rateSpan. An entry is refreshed if it will be older
                                          // than the threshold one rate span from now: with a
                                          // threshold of 225 ms, an age of 100 ms and a rateSpan
                                          // of 150 ms, 250 > 225 queues it.
                                          TimeSpan timeDiffFromCache = DateTime.UtcNow - aReqResult.Timestamp;

                                          DateTime utcSoon = DateTime.UtcNow.Add(rateSpan);

                                          TimeSpan timeDiffFromFuture = utcSoon - aReqResult.Timestamp;

                                          if (timeDiffFromCache.TotalMilliseconds > this.readExpirationTime.TotalMilliseconds ||
                                            timeDiffFromFuture.TotalMilliseconds > this.readExpirationTime.TotalMilliseconds)
                                          {
                                            OpcForm.OPCLog.Debug("IsaCipReadManagerThread: Cache expired:" + aRequest.AddressSpaceElement.ItemId + ", Cache Timestamp=" + aReqResult.Timestamp + "(" + aReqResult.Timestamp.Millisecond + " ms)");
                                            // The entry is marked pending before it is queued so
                                            // that later passes skip it until the flag is cleared.
                                            myReadRequestCache[vaWanted].IsRequestPending = true;
                                            myOutReadRequestQueue.Add(aReqResult);
                                            this.readCommRequestCount++;
                                          }
                                          else
                                          {
                                            OpcForm.OPCLog.Debug("IsaCipReadManagerThread: Cache NOT expired:" + aRequest.AddressSpaceElement.ItemId + ", Cache Timestamp=" + aReqResult.Timestamp + "(" + aReqResult.Timestamp.Millisecond + " ms)");
                                          }
                                      }
                                      else
                                      {
                                          // Do nothing, request in progress
                                          OpcForm.OPCLog.Debug("IsaCipReadManagerThread: Request Pending:" + aRequest.AddressSpaceElement.ItemId);
                                      }
                                  }
                                  else
                                  {
                                      // Add variable to cache
                                      this.UpdateReadExpirationTime(aRequest, aRequest.AddressSpaceElement.UpdateRate);

                                      // Create expanded variable according to cfg info
                                      ReadWriteRequest aReqResult1 = null;

                                      if (aRequest.AddressSpaceElement.isBitField == true)
                                      {
                                          aReqResult1 = new ReadWriteRequest(aRequest.AddressSpaceElement.ElementOriginalType);

                                      }
                                      else
                                      {
                                          aReqResult1 = new ReadWriteRequest(aRequest.AddressSpaceElement.IsaVarIXLSimpleType);
                                      }

                                      aReqResult1.VA = vaWanted;

                                      ILog theOpcLog = OpcForm.OPCLog;

                                      theOpcLog.Debug("IsaCIpReadManagerThread: Adding in cache :" + aRequest.AddressSpaceElement.ItemId + ", VA = " + vaWanted);

                                      // QAS Defect 7134
                                      aReqResult1.Quality = EnumQuality.BAD_WAITING_FOR_INITIAL_DATA;

                                      aReqResult1.Timestamp = DateTime.UtcNow;

                                      // Marked pending at creation so the staleness check does not
                                      // queue it again before the first reply.
                                      aReqResult1.IsRequestPending = true;

                                      // Add in  the cache that a new request will be read
                                      aReqResult1.Size = aRequest.AddressSpaceElement.IsaVarSize;

                                      if (aReqResult1.Size < 4)
                                      {
                                          aReqResult1.Size = 4;
                                      }

                                      myReadRequestCache.InsertVA(aReqResult1);

                                      aReqResult = aReqResult1;

                                      // Is read disable
                                      if (readIsDisabled == true)
                                      {
                                          aReqResult.Quality = EnumQuality.BAD_OUT_OF_SERVICE;
                                      }
                                      else
                                      {
                                          myOutReadRequestQueue.Add(aReqResult);
                                          this.readCommRequestCount++;
                                      }
                                  }

                                      // All non-indirect reads are answered here with aReqResult,
                                      // the cache entry or VA 0 placeholder chosen above.
                                      if (varAlreadyInCache == false)
                                      {
#region Give an answer

                                          // Give an answer to client
                                          this.GiveAnAnswerToOpcServer(aRequest, aReqResult);
#endregion
                                      }

                                  // Counted for every read consumed, including disabled, VA 0 and
                                  // indirect reads.
                                  this.totalReadRequestCount++;

                                  // Take the timestamp of the when was send the first request
                                  if (opcRequestVarList.Count == 1)
                                  {
                                      OpcForm.OPCLog.Debug("IsaCipReadManagerThread: RES:"
                                          + this.resourceNumber + ", list of variable processed completly");
                                      waitClientFirstRequest = true;
                                  }

                                  // Completed with S_OK even when the value's quality is bad.
                                  aRequest.Result = EnumResultCode.S_OK;
                                  aRequest.Complete();

								  opcRequestVarList.RemoveAt(0);
							  }
#endregion Label for read or getLock
                              }
						}
                        // After a read burst aRequest still holds the last read, so a lock run
                        // that follows it waits for the next pass.
                        if (!overloadAnswered && aRequest.IsaTransactionType == EtcpRequestCode.IsaGetLock)
                        {                           
                            bool varIsLocked = false;
                            uint vaWanted;

                            // Remove all lock requests in a row
                            this.UpdateLockExpirationTime(aRequest, aRequest.AddressSpaceElement.UpdateRate);

#region Label for locks
                            // Without taking the list's lock, each iteration consumes the head
                            // while it is a lock query.
                            while ((opcRequestVarList.Count > 0) &&
                                (opcRequestVarList[0].IsaTransactionType == EtcpRequestCode.IsaGetLock))
                            {
                                varIsLocked = false;
                                aRequest = opcRequestVarList[0];
                                vaWanted = aRequest.AddressSpaceElement.IsaVarVa;

                                readIsDisabled = aRequest.AddressSpaceElement.ReadDisable;

                                // Disabled elements answer false with BAD_OUT_OF_SERVICE and
                                // trigger no lock refresh.
                                if (readIsDisabled == true)
                                {
                                    aRequest.Value = new ValueQT(varIsLocked, EnumQuality.BAD_OUT_OF_SERVICE, DateTime.UtcNow);
                                }
                                else if (this.myReadRequestCache.IsInCacheVA(vaWanted))
                                {
                                    // The lock state comes from the cached entry, but staleness is
                                    // measured from the queue's single LockTimestamp rather than
                                    // from that entry.
                                    varIsLocked = this.myReadRequestCache[vaWanted].IsLocked;

                                    TimeSpan rateSpan = new TimeSpan(aRequest.AddressSpaceElement.UpdateRate * CONNECTION_TRANSMIT_TIMEOUT);

                                    // Same look-ahead test as for reads, using lockExpirationTime.
                                    TimeSpan timeDiffFromCache = DateTime.UtcNow - this.myOutReadRequestQueue.LockTimestamp;

                                    DateTime utcSoon = DateTime.UtcNow.Add(rateSpan);

                                    TimeSpan timeDiffFromFuture = utcSoon - this.myOutReadRequestQueue.LockTimestamp;

                                    if (timeDiffFromCache.TotalMilliseconds > this.lockExpirationTime.TotalMilliseconds ||
                                      timeDiffFromFuture.TotalMilliseconds > this.lockExpirationTime.TotalMilliseconds)
                                    {
                                        // Queues the shared lock request only if it is not already
                                        // marked pending.
                                        if (!lockRequest.IsRequestPending)
                                        {
                                            lockRequest.IsRequestPending = true;
                                            this.myOutReadRequestQueue.Add(lockRequest);
                                        }

                                        OpcForm.OPCLog.Debug("IsaCipReadManagerThread: Lock Cache expired:" + aRequest.AddressSpaceElement.ItemId
                                          + ", LockRequestTime=" + this.myOutReadRequestQueue.LockTimestamp);
                                    }

                                    // Answers GOOD with the cached lock flag even when a refresh
                                    // has just been queued.
                                    aRequest.Value = new ValueQT(varIsLocked, EnumQuality.GOOD, DateTime.UtcNow);
                                }
                                else
                                {
                                    // Add variable to cache
                                    
                                    // Create expanded variable according to cfg info
                                    ReadWriteRequest aReqResult1 = null;
                                    // Lock entries always use ElementOriginalType, without the
                                    // bit-field choice that reads make.
                                    aReqResult1 = new ReadWriteRequest(aRequest.AddressSpaceElement.ElementOriginalType);    

                                    aReqResult1.VA = vaWanted;

                                    aReqResult1.Quality = EnumQuality.BAD_WAITING_FOR_INITIAL_DATA;

                                    aReqResult1.Timestamp = DateTime.UtcNow;

                                    // Unlike read entries, lock entries stay not pending; they are
                                    // refreshed only through the shared lockRequest.
                                    aReqResult1.IsRequestPending = false;

                                    // Add in  the cache that a new request will be read
                                    aReqResult1.Size = aRequest.AddressSpaceElement.IsaVarSize;

                                    // Compatibility with old targets
                                    if (aReqResult1.Size < 4)
                                    {
                                        aReqResult1.Size = 4;
                                    }

                                    // Initiate lock request sequence number
                                    if (this.myOutReadRequestQueue.LockTimestamp.Ticks == 0)
                                    {
                                        this.myOutReadRequestQueue.LockTimestamp = DateTime.UtcNow;
                                    }
  
                                    myReadRequestCache.InsertVA(aReqResult1);

                                    // A new lock entry queues the shared lock request at once,
                                    // unless it is already pending.
                                    if (!lockRequest.IsRequestPending)
                                    {
                                        lockRequest.IsRequestPending = true;
                                        this.myOutReadRequestQueue.Add(lockRequest);
                                    }

                                    // The first answer is false with GOOD quality, before any lock
                                    // data has arrived.
                                    aRequest.Value = new ValueQT(varIsLocked, EnumQuality.GOOD, DateTime.UtcNow);
                                }

                                // Give an answer to client
                                aRequest.Result = EnumResultCode.S_OK;
                                aRequest.Complete();
                                opcRequestVarList.RemoveAt(0);                               
                            }
#endregion
                        }

#region Label for requests
                        // Each iteration consumes the head while it is neither a read nor a lock
                        // query; every branch completes and removes its request.
                        while ((opcRequestVarList.Count > 0) && opcRequestVarList[0].IsaTransactionType != EtcpRequestCode.IsaGetLock &&
                            opcRequestVarList[0].IsaTransactionType != EtcpRequestCode.IsaRead)
                        {
                            // IsaRequestNumber reports the read count of the previous minute, not
                            // the running count.
                            aRequest = opcRequestVarList[0];

                            // Other command
                            if (aRequest.IsaTransactionType == EtcpRequestCode.IsaRequestNumber)
                            {
                              // These requests can be processed in one loop

                              aRequest.Value = new ValueQT(this.totalReadRequestCountInLastMinute, EnumQuality.GOOD, DateTime.UtcNow);

                              // Give an answer to client
                              aRequest.Result = EnumResultCode.S_OK;
                              aRequest.Complete();
                              opcRequestVarList.RemoveAt(0);
                            }
                            else if (aRequest.IsaTransactionType == EtcpRequestCode.IsaRequestNumberPending)
                            {
                              // The reported count includes this request, which is still in the
                              // list.
                              aRequest.Value = new ValueQT(opcRequestVarList.Count, EnumQuality.GOOD, DateTime.UtcNow);
                              aRequest.Result = EnumResultCode.S_OK;
                              aRequest.Complete();
                              opcRequestVarList.RemoveAt(0);
                            }
                            else if (aRequest.IsaTransactionType == EtcpRequestCode.IsaGetCompileDate)
                            {
                              // The lookup key is the target IP, a comma and the resource number;
                              // all three compile queries build the same key into
                              // Isa5Loader.resourceRdccTable.
                              ushort theResourceNumber = aRequest.AddressSpaceElement.IsaTargetResNb;
                              string theIpAddr = aRequest.AddressSpaceElement.IsaTargetIp;
                              string tempIpAddr;
                              tempIpAddr = theIpAddr;
                              tempIpAddr += ",";
                              tempIpAddr += theResourceNumber.ToString();

                              if (Isa5Loader.resourceRdccTable.Contains(tempIpAddr))
                              {
                                Str_rdcc theRdcc = (Str_rdcc)(Isa5Loader.resourceRdccTable[tempIpAddr]);
                                // The compile date is stored as seconds and is added to TIME_T_REF
                                // to get a DateTime.
                                DateTime aDateTime = TIME_T_REF.AddSeconds(theRdcc.date);

                                aRequest.Value = new ValueQT(aDateTime, EnumQuality.GOOD, DateTime.UtcNow);
                              }
                              else
                              {
                                // When the key is missing, the current time is returned with BAD
                                // quality.
                                aRequest.Value = new ValueQT(DateTime.UtcNow, EnumQuality.BAD, DateTime.UtcNow);
                              }

                              aRequest.Result = EnumResultCode.S_OK;
                              aRequest.Complete();
                              opcRequestVarList.RemoveAt(0);
                            }
                            else if (aRequest.IsaTransactionType == EtcpRequestCode.IsaGetCompileCrc)
                            {
                              ushort theResourceNumber = aRequest.AddressSpaceElement.IsaTargetResNb;
                              string theIpAddr = aRequest.AddressSpaceElement.IsaTargetIp;
                              string tempIpAddr;
                              tempIpAddr = theIpAddr;
                              tempIpAddr += ",";
                              tempIpAddr += theResourceNumber.ToString();

                              if (Isa5Loader.resourceRdccTable.Contains(tempIpAddr))
                              {
                                Str_rdcc theRdcc = (Str_rdcc)(Isa5Loader.resourceRdccTable[tempIpAddr]);

                                aRequest.Value = new ValueQT(theRdcc.crc_rdcc, EnumQuality.GOOD, DateTime.UtcNow);
                              }
                              else
                              {
                                aRequest.Value = new ValueQT(0, EnumQuality.BAD, DateTime.UtcNow);
                              }

                              aRequest.Result = EnumResultCode.S_OK;
                              aRequest.Complete();
                              opcRequestVarList.RemoveAt(0);
                            }
                            else if (aRequest.IsaTransactionType == EtcpRequestCode.IsaGetCompileVersion)
                            {
                              ushort theResourceNumber = aRequest.AddressSpaceElement.IsaTargetResNb;
                              string theIpAddr = aRequest.AddressSpaceElement.IsaTargetIp;
                              string tempIpAddr;
                              tempIpAddr = theIpAddr;
                              tempIpAddr += ",";
                              tempIpAddr += theResourceNumber.ToString();

                              if (Isa5Loader.resourceRdccTable.Contains(tempIpAddr))
                              {
                                Str_rdcc theRdcc = (Str_rdcc)(Isa5Loader.resourceRdccTable[tempIpAddr]);

                                aRequest.Value = new ValueQT(theRdcc.vers, EnumQuality.GOOD, DateTime.UtcNow);
                              }
                              else
                              {
                                aRequest.Value = new ValueQT(0, EnumQuality.BAD, DateTime.UtcNow);
                              }
                              aRequest.Result = EnumResultCode.S_OK;
                              aRequest.Complete();
                              opcRequestVarList.RemoveAt(0);
                            }
                            else if (aRequest.IsaTransactionType == EtcpRequestCode.IsaGetDownloadResFile)
                            {
                                Hashtable theDownloadFiles = this.myCmgThread.CurrentDownloadedResourceFileNames;
                                // Hashtable compares boxed keys with Equals, so only entries
                                // stored under a ushort resource number match here; an int key
                                // with the same number would not.
                                if (theDownloadFiles.Contains(this.resourceNumber))
                                {
                                    string theFileName = (string)theDownloadFiles[this.resourceNumber];
                                    aRequest.Value = new ValueQT(theFileName, EnumQuality.GOOD, DateTime.UtcNow);
                                }
                                else
                                {
                                    aRequest.Value = new ValueQT("None", EnumQuality.GOOD, DateTime.UtcNow);
                                }
                                aRequest.Result = EnumResultCode.S_OK;
                                aRequest.Complete();
                                opcRequestVarList.RemoveAt(0);
                            }
                            else if (aRequest.IsaTransactionType == EtcpRequestCode.IsaGetDownloadResPercentage)
                            {
                                Hashtable theDownloadFiles = this.myCmgThread.CurrentDownloadedResourceFilePercents;
                                if (theDownloadFiles.Contains(this.resourceNumber))
                                {
                                    // The unboxing cast requires the stored value to be a boxed
                                    // float; any other type throws, and the catch block below ends
                                    // Run.
                                    float thePercentage = (float)(theDownloadFiles[this.resourceNumber]);
                                    aRequest.Value = new ValueQT(thePercentage, EnumQuality.GOOD, DateTime.UtcNow);
                                }
                                else
                                {
                                    // A resource with no download entry answers 0.0 with BAD
                                    // quality, while the file-name branch above answers "None"
                                    // with GOOD.
                                    aRequest.Value = new ValueQT(0.0d, EnumQuality.BAD, DateTime.UtcNow);
                                }
                                aRequest.Result = EnumResultCode.S_OK;
                                aRequest.Complete();
                                opcRequestVarList.RemoveAt(0);
                            }
                            else if (aRequest.IsaTransactionType == EtcpRequestCode.IsaGetDownloadProjectFile)
                            {
                                string theFileName = this.myCmgThread.CurrentDownloadedProjectFileName;
                                aRequest.Value = new ValueQT(theFileName, EnumQuality.GOOD, DateTime.UtcNow);
                                aRequest.Result = EnumResultCode.S_OK;
                                aRequest.Complete();
                                opcRequestVarList.RemoveAt(0);
                            }
                            else if (aRequest.IsaTransactionType == EtcpRequestCode.IsaGetDownloadProjectPercentage)
                            {
                                float thePercentage = this.myCmgThread.CurrentDownloadedProjectFilePercent;
                                aRequest.Value = new ValueQT(thePercentage, EnumQuality.GOOD, DateTime.UtcNow);
                                aRequest.Result = EnumResultCode.S_OK;
                                aRequest.Complete();
                                opcRequestVarList.RemoveAt(0);
                            }
                            else if (aRequest.IsaTransactionType == EtcpRequestCode.IsaGetCycleTime)
                            {
                                // ExecuteGetCycleTime sets the value, and the request is still
                                // completed here with S_OK.
                                this.ExecuteGetCycleTime(aRequest);
                                aRequest.Result = EnumResultCode.S_OK;
                                aRequest.Complete();
                                opcRequestVarList.RemoveAt(0);
                            }
                            else if (aRequest.IsaTransactionType == EtcpRequestCode.IsaGetCurrentBreakFBname)
                            {
                                this.ExecuteGetBreakFbName(aRequest);
                                aRequest.Result = EnumResultCode.S_OK;
                                aRequest.Complete();
                                opcRequestVarList.RemoveAt(0);
                            }
                            else
                            {
                                // Unknown request types are logged and completed with S_OK without
                                // a value.
                                ILog theOpcLog = OpcForm.OPCLog;

                                theOpcLog.Error("IsaCipReadManagerThread: This Request is unknown:" +
                                    aRequest.AddressSpaceElement.ItemId + "  Type=" + aRequest.TransactionType);

                                aRequest.Result = EnumResultCode.S_OK;
                                aRequest.Complete();
                                opcRequestVarList.RemoveAt(0);
                            }
                        }
#endregion
                    }
				    else
					  {
						// wait for client
						System.Threading.Thread.Sleep(clientCycleTime);
					  }

					// Save the minimum requests pending count measured in the last minute
					if (this.myOutReadRequestQueue.Count < this.readRequestPendingCount)
					{
						// Records the lowest out-queue length of the current minute;
						// OneMinuteUpdate treats a nonzero minimum as a backlog.
						this.readRequestPendingCount = this.myOutReadRequestQueue.Count;
					}

					// Time 1 second first time then wait one minute
					TimeSpan ts = DateTime.UtcNow - dateLastChrono;
					// Runs on the first pass and then whenever at least 59 s have passed since the
					// last update, measured in UTC.
					if (ts.TotalSeconds >= 59 || startUp)
					{
						// Apply 1 minute processing
						OneMinuteUpdate(startUp, ref minuteCount);
                        startUp = false;
						dateLastChrono = DateTime.UtcNow;

						// Reached after the second minute update following startup; from then on
						// the overload drain is allowed.
						if (minuteCount >= 2)
						{
							notifyProcessOverloading = true;
						}
					}
				} // Main Loop
#endregion
			}
			catch (Exception e) 
			{
				 // Any exception ends the main loop for good; the finally block still shuts down
				 // the communication thread.
				 OpcForm.OPCLog.Error("IsaCipReadManagerThread: Res:" + this.resourceNumber + " Exception:",e);
				 OpcCrashDump.CreateMiniDump(this.ToString());
			}
			finally
			{
				// Stop additional communication thread
				myInputListOfOthersRequest.StopThread = true;

				// Wait for then to finish
                bool commThreadGot = myInputListOfOthersRequest.MutexThreadEnd.WaitOne(5000, false);

				// After StopThread is set, the communication thread has 5000 ms to hand over its
				// end mutex. On a timeout it is killed; on success the mutex that was just
				// acquired is released.
				if (commThreadGot == false)
				{
					OpcForm.OPCLog.Error("IsaCipReadManagerThread: COM Thread Res:" + this.myInputListOfOthersRequest.IsaTargetResNb 
						+ " not cleaned before exiting");

					// Ok, 5000 milliseconds elapsed, abort the thread to avoid destructor failure
					myCommThread.KillThread();
				}
				else
				{
					OpcForm.OPCLog.Debug("IsaCipReadManagerThread: COM Thread Res:" + this.myInputListOfOthersRequest.IsaTargetResNb 
						+ " stopped successfully");

					// free the mutex
					this.myInputListOfOthersRequest.MutexThreadEnd.ReleaseMutex();
				}

				// Releases the mutex taken at the start of Run, signalling that this thread has
				// finished.
				opcRequestVarList.MutexThreadEnd.ReleaseMutex();

				OpcForm.OPCLog.Debug("IsaCipReadManagerThread: STOPPED,  resNumber:" + this.resourceNumber);
 			}
		} // RUN

        /// <summary>
        /// Done in the connected method.
        /// </summary>
        public override bool ConnectToCommunicationChannel()
        {
            // Only reports the device's current connection state; no connection is attempted here.
            return this.IDeviceConnect.IsConnected();
        }

        public override bool ConnectToLogicalModule()
        {
            // Always reports success without contacting the target.
            return true;
        }

        /// <summary>
        /// Resolves an indirect read in two steps. The pointer entry at IsaVarVaIndirect is read
        /// from the cache and, once GOOD, its value plus IsaVarVaOffsetIndirect gives the target
        /// VA; each step adds and queues a missing entry or refreshes a stale one. Only a GOOD
        /// target entry or a disabled read answers the request. In every other case the caller
        /// completes the request without a value.
        /// </summary>
        private void HandleIndirectRead(IsaRequest theRequest, bool theReadIsDisabled)
        {
            ReadWriteRequest theTargetRequest;
            ReadWriteRequest theIndirectRequest;
            uint theVaWanted;

            // Variable VA cannot be cached

            uint theIndirectVA = theRequest.AddressSpaceElement.IsaVarVaIndirect;

            // Look-ahead span shared by the pointer and target staleness tests below.
            TimeSpan rateSpan = new TimeSpan(theRequest.AddressSpaceElement.UpdateRate * CONNECTION_TRANSMIT_TIMEOUT);

            TimeSpan timeDiffFromCache;
            DateTime utcSoon;
            TimeSpan timeDiffFromFuture;

            // A missing pointer entry is created in the final else branch and queued unless reads
            // are disabled.
            if (myReadRequestCache.IsInCacheVA(theIndirectVA))
            {
                theIndirectRequest = myReadRequestCache[theIndirectVA];

                // A GOOD pointer value is needed to compute the target VA; a pointer that is not
                // GOOD answers only when reads are disabled.
                if (theIndirectRequest.Quality == EnumQuality.GOOD)
                {
                    // The indirect pointer value is converted to a 32-bit number before the offset
                    // is added. Any pointer value beyond the uint range makes Convert throw, and
                    // that exception ends the main loop.
                    theVaWanted = Convert.ToUInt32(theIndirectRequest.Value);
                    // A pointer value of 1000 with an offset of 8 gives target VA 1008; the uint
                    // addition wraps silently past uint.MaxValue.
                    theVaWanted += theRequest.AddressSpaceElement.IsaVarVaOffsetIndirect;

                    // Request expirated
                    if (theIndirectRequest.IsRequestPending == false)
                    {
                        // The pointer is refreshed by the same expiry rule as a direct read, and
                        // the target lookup still goes ahead using the current pointer value.
                        this.UpdateReadExpirationTime(theRequest, theRequest.AddressSpaceElement.UpdateRate);

                        timeDiffFromCache = DateTime.UtcNow - theIndirectRequest.Timestamp;

                        System.DateTime tDateTime = System.DateTime.UtcNow;
                        utcSoon = tDateTime.Add(rateSpan);

                        timeDiffFromFuture = utcSoon - theIndirectRequest.Timestamp;

                        if (timeDiffFromCache.TotalMilliseconds > this.readExpirationTime.TotalMilliseconds ||
                          timeDiffFromFuture.TotalMilliseconds > this.readExpirationTime.TotalMilliseconds)
                        {
                            myReadRequestCache[theIndirectVA].IsRequestPending = true;
                            myOutReadRequestQueue.Add(theIndirectRequest);
                            this.readCommRequestCount++;
                        }
                    }

                    // Action on target variable
                    if (myReadRequestCache.IsInCacheVA(theVaWanted))
                    {
                        // A target entry that is present but not GOOD gives no answer and no
                        // refresh on this pass.
                        theTargetRequest = myReadRequestCache[theVaWanted];

                        if (theTargetRequest.Quality == EnumQuality.GOOD)
                        {
                            // The request is answered before the refresh decision, so it gets the
                            // cached value even if a new read is queued next.
                            this.GiveAnAnswerToOpcServer(theRequest, theTargetRequest);

                            // Request expirated
                            if (theTargetRequest.IsRequestPending == false)
                            {
                                this.UpdateReadExpirationTime(theRequest, theRequest.AddressSpaceElement.UpdateRate);

                                timeDiffFromCache = DateTime.UtcNow - theTargetRequest.Timestamp;
                                
                                utcSoon = DateTime.UtcNow.Add(rateSpan);

                                timeDiffFromFuture = utcSoon - theTargetRequest.Timestamp;

                                if (timeDiffFromCache.TotalMilliseconds > this.readExpirationTime.TotalMilliseconds ||
                                  timeDiffFromFuture.TotalMilliseconds > this.readExpirationTime.TotalMilliseconds)
                                {
                                    myReadRequestCache[theVaWanted].IsRequestPending = true;
                                    myOutReadRequestQueue.Add(theTargetRequest);
                                    this.readCommRequestCount++;
                                }
                                // Both the expired and the fresh outcome end here; a pending
                                // target was already answered above.
                                return;
                            }

                        }
                    }
                    else
                    {
                        // Variable not in cache

                        // Add variable to cache
                       ReadWriteRequest aReqResult1 = null;

                       // Same type choice as direct reads: the original type for bit fields, the
                       // simple type otherwise.
                       if (theRequest.AddressSpaceElement.isBitField == true)
                       {
                           aReqResult1 = new ReadWriteRequest(theRequest.AddressSpaceElement.ElementOriginalType);
                       }
                       else
                       {
                           aReqResult1 = new ReadWriteRequest(theRequest.AddressSpaceElement.IsaVarIXLSimpleType);
                       }

                        // A new target entry starts as pending with BAD_WAITING_FOR_INITIAL_DATA.
                        aReqResult1.VA = theVaWanted;
                        aReqResult1.Quality = EnumQuality.BAD_WAITING_FOR_INITIAL_DATA;
                        aReqResult1.Timestamp = DateTime.UtcNow;
                        aReqResult1.IsRequestPending = true;
                        aReqResult1.Size = theRequest.AddressSpaceElement.IsaVarSize;

                        // Compatibility with old targets
                        if (aReqResult1.Size < 4)
                        {
                            aReqResult1.Size = 4;
                        }

                        myReadRequestCache.InsertVA(aReqResult1);

                        // The target is queued even when reads are disabled, and the request gets
                        // no answer until a later pass finds the entry GOOD.
                        myOutReadRequestQueue.Add(aReqResult1);
                        this.readCommRequestCount++;

                        return;
                    }
                }
                else if (theReadIsDisabled == true)
                {
                    // QAS Defect 7134
                    theIndirectRequest.Quality = EnumQuality.BAD_OUT_OF_SERVICE;

                    // The pointer entry itself is marked out of service and used as the answer.
                    this.GiveAnAnswerToOpcServer(theRequest, theIndirectRequest);

                    return;
                }
            }
            else
            {
			// QAS
			if (targetIsMemoryLarge)
			  {
                  // The pointer type follows the target memory size: DINT for large memory, INT
                  // otherwise.
                  theIndirectRequest = new ReadWriteRequest(IsaVariableIXLSimpleType.DINT);
			  }
			else
			  {
                  theIndirectRequest = new ReadWriteRequest(IsaVariableIXLSimpleType.INT);
			  }

            theIndirectRequest.VA = theIndirectVA;
            theIndirectRequest.Quality = EnumQuality.BAD_WAITING_FOR_INITIAL_DATA;
            theIndirectRequest.Timestamp = DateTime.UtcNow;
            theIndirectRequest.IsRequestPending = true;
            // The pointer entry takes its Size from the requested element, not from the pointer
            // type, with the same 4-byte floor.
            theIndirectRequest.Size = theRequest.AddressSpaceElement.IsaVarSize;

            // Compatibility with old targets
            if (theIndirectRequest.Size < 4)
            {
                theIndirectRequest.Size = 4;
            }

            myReadRequestCache.InsertVA(theIndirectRequest);

			// A disabled read leaves the new pointer entry in the cache with pending set but never
			// queued.
			if (theReadIsDisabled == false)
			  {
				myOutReadRequestQueue.Add(theIndirectRequest);
				this.readCommRequestCount++;
			  }
            }
        }

		/// <summary>
		/// TITRE    : OneMinuteUpdate
		/// SOUS-PROGRAMME APPELANT : Run()
		/// </summary>
		private void OneMinuteUpdate(bool startUp, ref int minuteCount)
		{
			// Check if the target is processing fast enough
            if (this.myReadRequestCache.CacheSize() > 1 &&
                this.readRequestPendingCount > 0 &&
                startUp == false)
			{
                // The warning fires only outside startup, with more than one cache entry and a
                // queue that never drained within the minute. A minimum backlog of 5 with 50
                // cached entries gives 5 × 100 / 50 = 10%.
                float percentCapacityNotDone = readRequestPendingCount * 100f / this.myReadRequestCache.CacheSize();
				OpcForm.OPCLog.Warn("Exceeding target communication capacity, not done=" + percentCapacityNotDone + "%");
			}

			// Data Exchange cycle time fix
			this.readRequestPendingCount = Int64.MaxValue;

			// Reset for next time
            this.readCommRequestCount = 0;

			// Save number of read request for this minute
            this.totalReadRequestCountInLastMinute = this.totalReadRequestCount;
            // Moves the minute's read count to the reported value and restarts counting at 0.
            this.totalReadRequestCount = 0;

			// The VM cycle time is refreshed here, so it changes at most once per minute update.
			AskResourceCycleTime();

			// Must not take startup period into account
			if (!startUp)
			{
				// Startup does not count, so minuteCount reaches 2 only after two real minute
				// updates.
				minuteCount++;
			}
		} // OneMinuteUpdate
        /// <summary>
        /// Refreshes vmCycleTime from the target using one of two sources, chosen by the time-base
        /// flag. It returns early if the CMG thread has no capabilities yet, or if capability bit
        /// 4096 is set and the time-base read fails. When the bit is clear the previous time base
        /// is kept.
        /// </summary>
        private void AskResourceCycleTime()
        {
            // Receives the read quality, which this method does not inspect further.
            EnumQuality theQuality = EnumQuality.BAD_WAITING_FOR_INITIAL_DATA;

            if ((myCmgThread.ResCapabilitiesGotten == false) ||
                (((myCmgThread.ResCapabilities & 4096) != 0) && !AskSystemVariableValue(ISA_SYSVA_CYCTIMEBASE, ref vmTimeBaseMicrosec, ref theQuality)))
            {
                return;
            }
            if (vmTimeBaseMicrosec)
            {
                int newMicCyctime = 0;

                // The microsecond branch reads an int, converts it to whole milliseconds and keeps
                // any nonzero result at least 1.
                if (AskSystemVariableValue(ISA_SYSVA_MICROTCYCYCTIME, ref newMicCyctime, ref theQuality))
                {
                    // 2500 gives 2; 400 gives 0, raised to 1; 0 stays 0.
                    if (newMicCyctime != 0)
                    {
                        newMicCyctime /= 1000;
                        if (newMicCyctime == 0)
                        {
                            newMicCyctime = 1;
                        }
                    }

                    // The comparison is made in whole milliseconds, so sub-millisecond changes are
                    // ignored.
                    int currentCycTime = (int)(vmCycleTime.TotalMilliseconds);

                    if (newMicCyctime != currentCycTime)
                    {
                        // The tick count here is the millisecond value times
                        // CONNECTION_TRANSMIT_TIMEOUT, whereas the millisecond branch multiplies
                        // by 10000.
                        vmCycleTime = new TimeSpan(CONNECTION_TRANSMIT_TIMEOUT * newMicCyctime);
                    }
                }
                else
                {
                    OpcForm.OPCLog.Info("IsaCipReadManagerThread: Res:" + resourceNumber + ", VM cycle time = "
                           + vmCycleTime.TotalMilliseconds + " (ms) (Default, requesting true value)");
                }
            }
            else
            {
                uint newCyctime = 0;

                if (AskSystemVariableValue(ISA_SYSVA_TCYCYCTIME, ref newCyctime, ref theQuality))
                {
                    uint currentCycTime = (uint)(vmCycleTime.TotalMilliseconds);

                    if (newCyctime != currentCycTime)
                    {
                        // A reported 50 gives 10000 × 50 = 500,000 ticks = 50 ms.
                        vmCycleTime = new TimeSpan(Convert.ToInt64(10000 * newCyctime));
                    }
                }
            }
        }
        /// <summary>
        /// UpdateReadExpirationTime
        /// Take the comunication speed and the request rate into account to compute the read expiration thresold
        /// </summary>
        /// <param name="theRequest"></param>
        /// <param name="currentClientRate"></param>
        private void UpdateReadExpirationTime(IsaRequest theRequest, long currentClientRate)
        {
            // A zero rate is ignored so that it cannot collapse the minimum interval to zero.
            if (theRequest == null || currentClientRate == 0)
                return;

            // Take the thinnest updatetime and the client cycle speed
            long nextClientRate = currentClientRate * 10000;

            // The rate is in milliseconds and converted to ticks; the minimum only ever decreases.
            long nextReadInterval = Math.Min(nextClientRate, this.minReadRequestInterval.Ticks);

            if (nextReadInterval < this.minReadRequestInterval.Ticks)
            {
                // Create time span from tick
                this.minReadRequestInterval = new TimeSpan(nextReadInterval);
            }

            // Both values are truncated to whole milliseconds before the comparison.
            uint requestMilliseconds = (uint)this.minReadRequestInterval.TotalMilliseconds;
            uint VMMilisecond = (uint)vmCycleTime.TotalMilliseconds;

            // The threshold follows whichever is slower, the fastest client rate or the VM cycle.
            uint slowerOne = Math.Max(VMMilisecond, requestMilliseconds);

            // 9000 ticks per millisecond makes the threshold 90% of the slower interval: 250 ms
            // gives 2,250,000 ticks = 225 ms.
            TimeSpan tempNewReadExpirationTime = new TimeSpan(slowerOne * 9000u);

            // Dont update it if it is the same, let the OPC client the knowledge to decide
            if (tempNewReadExpirationTime.TotalMilliseconds != this.readExpirationTime.TotalMilliseconds)
            {
                // The threshold is stored and logged only when it actually changes.
                this.readExpirationTime = tempNewReadExpirationTime;
                OpcForm.OPCLog.Info("IsaCipReadManagerThread: Res:" + resourceNumber + ", Read Expiration Time = " 
                    + readExpirationTime.TotalMilliseconds + " (ms)");
            }
        }
        /// <summary>
        /// UpdateLockExpirationTime
        /// Take the comunication speed and the request rate into account to compute the lock expiration thresold
        /// </summary>
        /// <param name="theRequest"></param>
        /// <param name="currentClientRate"></param>
        private void UpdateLockExpirationTime(IsaRequest theRequest, long currentClientRate)
        {
            // Same computation as UpdateReadExpirationTime, but it keeps its own minimum interval
            // and produces lockExpirationTime.
            if (theRequest == null || currentClientRate == 0)
                return;

            // Take the thinnest updatetime and the client cycle speed
            long nextClientRate = currentClientRate * 10000;

            long nextLockInterval = Math.Min(nextClientRate, this.minLockRequestInterval.Ticks);

            if (nextLockInterval < this.minLockRequestInterval.Ticks)
            {
                // Create time span from tick
                this.minLockRequestInterval = new TimeSpan(nextLockInterval);
            }

            uint requestMilliseconds = (uint)this.minLockRequestInterval.TotalMilliseconds;
            uint VMMilisecond = (uint)vmCycleTime.TotalMilliseconds;

            uint slowerOne = Math.Max(VMMilisecond, requestMilliseconds);

            TimeSpan tempNewLockExpirationTime = new TimeSpan(slowerOne * 9000u);

            // Dont update it if it is the same, let the OPC client the knowledge to decide
            if (tempNewLockExpirationTime.TotalMilliseconds != this.lockExpirationTime.TotalMilliseconds)
            {
                this.lockExpirationTime = tempNewLockExpirationTime;
                OpcForm.OPCLog.Info("IsaCipReadManagerThread: Res:" + resourceNumber + ", Lock Expiration Time = " 
                    + lockExpirationTime.TotalMilliseconds + " (ms)");
            }
        }
        /// <summary>
        /// Execute the get cycletime command
        /// </summary>
        private void ExecuteGetCycleTime(IsaRequest theRequest)
        {
            // getCycleTiming receives the time-base flag; resourceIsready is true once the branch
            // to use is known.
            bool getCycleTiming = false;
            bool resourceIsready = false;

            // QAS Defect 436
            // Use RDCC to know if the cycletime base parameter is supported.
            EnumQuality readQuality = EnumQuality.BAD_WAITING_FOR_INITIAL_DATA;
            // With no capabilities yet, the request keeps 0 with BAD_WAITING_FOR_INITIAL_DATA.
            theRequest.Value = new ValueQT(0, readQuality, DateTime.UtcNow);

            if (this.myCmgThread.ResCapabilitiesGotten == true)
            {
                if ((this.myCmgThread.ResCapabilities & 4096) != 0)
                {
                    // The value is replaced by 0 with the read quality, which the branches below
                    // may overwrite.
                    if (AskSystemVariableValue(ISA_SYSVA_CYCTIMEBASE, ref getCycleTiming, ref readQuality))
                    {
                        theRequest.Value = new ValueQT(0, readQuality, DateTime.UtcNow);

                        resourceIsready = true;
                    }
                }
                else
                {
                    // Without capability bit 4096 the millisecond branch is used directly.
                    resourceIsready = true;
                }
            }

            // getCycleTiming can only be true after a successful time-base read, which also set
            // resourceIsready.
            if ((getCycleTiming == true) && resourceIsready != false)
            {
                int newMicCyctime = 0;

                if (AskSystemVariableValue(ISA_SYSVA_MICROTCYCYCTIME, ref newMicCyctime, ref readQuality))
                {
                    // The integer division drops the fraction, and the remainder adds it back:
                    // 2500 gives 2 + 500 / 1000 = 2.5 ms.
                    float newMilicyctime = newMicCyctime / 1000;

                    float newMicroCycTime = newMicCyctime % 1000;

                    newMicroCycTime /= 1000;

                    newMilicyctime += newMicroCycTime;

                    theRequest.Value = new ValueQT(newMilicyctime, readQuality, DateTime.UtcNow);
                }
            }
            else if (resourceIsready)
            {
                uint newMilliSecondCyClTime = 0;

                if (AskSystemVariableValue(ISA_SYSVA_TCYCYCTIME, ref newMilliSecondCyClTime, ref readQuality))
                {
                    float tempMilliSecondCycleTime = newMilliSecondCyClTime;

                    // The millisecond branch always answers GOOD, while the microsecond branch
                    // passes on the read quality.
                    theRequest.Value = new ValueQT(tempMilliSecondCycleTime, EnumQuality.GOOD, DateTime.UtcNow);
                }
            }

            // The command status goes back to IDLE on every path, including a failed read.
            opcRequestVarList.CommandStatus = ThreadCommandStatus.IDLE;
        }
        /// <summary>
        /// Execute the get break fb instance name command
        /// </summary>
        private void ExecuteGetBreakFbName(IsaRequest theRequest)
        {
            // This default string with BAD_WAITING_FOR_INITIAL_DATA stays as the answer if the
            // system-variable read fails.
            string fbInstanceRuntimeName = "Function Block VA not in cache";

            EnumQuality readQuality = EnumQuality.BAD_WAITING_FOR_INITIAL_DATA;
            theRequest.Value = new ValueQT(fbInstanceRuntimeName, readQuality, DateTime.UtcNow);

            // The symbol loader supplies, per resource, the VA whose int value identifies the FB
            // instance at the break.
            uint breakInFbInstanceVA = mySymbolLoader.GetVaOfFbInstanceBreakVariable(resourceNumber);

            int breakInFbInstance = 0;
            
            if (AskSystemVariableValue(breakInFbInstanceVA, ref breakInFbInstance, ref readQuality))
            {
                // The int read from that VA is passed back to the symbol loader to get the
                // instance name.
                fbInstanceRuntimeName = mySymbolLoader.GetFbInstanceBreakVariableNameFromVA(resourceNumber, breakInFbInstance);

                theRequest.Value = new ValueQT(fbInstanceRuntimeName, EnumQuality.GOOD, DateTime.UtcNow);
            }
        } // ExecuteGetBreakFbName
    } // IsaCipReadManagerThread
}

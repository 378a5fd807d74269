/*
 * Serves OPC read-type requests for one RSI target from a cache shared with a separate
 * communication thread, and queues only stale or unknown variables for that thread to fetch. The
 * constructor builds per-resource tables (cycle times, outgoing queues, expiration limits, minimum
 * client intervals, pending counts) and hands the same queues and cache to a new IsaComRsiThread.
 * Run loops until the request list's StopThread flag is set. Each pass takes requests from the
 * head of opcRequestVarList, handles a batch of consecutive reads or lock queries for one
 * resource, answers each from the cache and queues refreshes. It answers status queries (request
 * counts, compile data, download progress, cycle time) directly. About once a minute it resets
 * counters, warns when a queue never emptied, and re-reads each resource's VM cycle time, which
 * together with the client update rate sets the cache expiration limits.
 */
using System;
using System.Threading;
using System.Collections;
using System.Collections.Generic;
using log4net;
using Softing.OPCToolbox;
using ZalveLia.OPC.Globalization;
namespace ZalveLia.OPC.DA
{
	// ==================================================================
	//
	//  class IsaRsiReadManagerThread
	//
	// ==================================================================
	// +
	//  Description: 
	//
	//		This class implements the manager thread that is responsible
	//		to handle the read communication for all variables of a same RSI target.
	//		The application defines one IsaRsiReadManagerThread thread for each
	//		different RSI target.
	//
	//		The communication is done by the IsaComRsiThread.
	//		The communication thread maintains one queue of communication requests per resource
	//		(myOutReadRequestQueues) that must be performed on the variables of the target.
	//
	//		To decrease the communication loads, the read manager
	//		thread handle a variable cache:myReadRequestCache
	//      Each time the application must read the value of a variable, first this cache is checked.
	//      If the value is in the cache, it is obtained immediately.
	//		If this value is expired, the read manager queues a request to the resource queue so that
	//		the communication thread obtains it later.
	//		If this value is not in the cache, it is queued for obtention from the target and
	//		is also added in the cache, waiting for its initial value.
	//
	//		The expiration time of the cache entries is evaluated for each resource
	//		from the client update rate and the VM cycle time of the resource.
	//  -
	class IsaRsiReadManagerThread : IsaComThread
	{
		//--------------
		// CONSTANTS 
		//--------------		
		// ISA system variables for  timing query
		private const uint ISA_SYSVA_TCYCYCTIME= 268;		// ==> Cycle Time V.M
		private const uint ISA_SYSVA_CYCTIMEBASE= 364;		// ==> type of cycle time
		private const uint ISA_SYSVA_MICROTCYCYCTIME= 372;	// ==> micro cycle time resolution
		
		//-------------- 
		// ATTRIBUTES 
		//-------------- 
		private int clientCycleTime;									// the client cycle in milli-second
		private TimeSpan vmCycleTimeSpan;		// the VM cycle in milli-second
		private Thread myManagerThread;							// read manager thread.
		private IsaComRsiThread myCommThread;						// RSI communication thread.
		/// <summary>
		/// Keyed by resource number, each value a ReadRequestList; this thread adds refresh
		/// requests and the communication thread, which receives the same Hashtable, is given them
		/// to perform.
		/// </summary>
		private Hashtable myOutReadRequestQueues;				// the queue of communication requests.
		private ReadRequestCache myReadRequestCache;				// stores hashed value.
		/// <summary>
		/// Incremented once per read request handled in Run, then copied into
		/// totalReadRequestCountInLastMinute and zeroed by OneMinuteUpdate; only the copy is
		/// reported to an IsaRequestNumber query.
		/// </summary>
		private UInt32 totalReadRequestCount;					// count the total number of read request during the current minute.
		private UInt32 totalReadRequestCountInLastMinute;			// count the total number of read request during the last minute.
		private int readCommRequestCount;					// count the number of read request during the last minute that requires a communication.
		private IsaComList myInputListOfOthersRequest;			// all others request list.		
		/// <summary>
		/// The constructor adds one entry per descriptor in this list, keyed by ResNumber, to every
		/// per-resource Hashtable; a resource number missing from the list has no entry, and
		/// unboxing the null lookup result throws.
		/// </summary>
		private ArrayList resourceInProject;						
		
		// target capabilities
		private Hashtable resourceCycleTimes;							
		
		// check work load
		private Hashtable readRequestPendingCounts;											

		// Target Capabilities
		bool targetIsMemoryLarge;
		
		// list of expiration Time
		private Hashtable minReadRequestIntervals;
		/// <summary>
		/// Smallest non-zero client update rate seen per resource, kept separately for reads and
		/// for lock queries; each starts at Int64.MaxValue ticks and can only shrink.
		/// </summary>
		private Hashtable minLockRequestIntervals;		
		/// <summary>
		/// The per-resource age limits currently in force: a cached read or lock state older than
		/// this is refreshed; UpdateReadExpirationTime and UpdateLockTimeInterval recompute them.
		/// </summary>
		private Hashtable readExpirationTimes;									
		private Hashtable lockExpirationTimes;									
		
		/// <summary>
		/// The same network parameter object is also passed to the communication thread by the
		/// constructor.
		/// </summary>
		public netParamRSI RsiParameter { get; set; }
		
		//------------------------
        // CONSTRUCTOR METHOD
		//------------------------
		public IsaRsiReadManagerThread(	MyCreator aCreator, string theTargetName, string theConfigName, IsaComList inputListOfReadVar,				
										IsaComList inputListOfOthersRequest, int theClientCycleTime, ArrayList resInProject,
										string passwordConfig, netParamRSI nwRSI, bool targetIsBigEndian,
										bool targetIsMemLarge, ParamContainer theParams, Isa5Loader theSymbolsLoader) 
		{
      // Both slots hold the single RSI port, so InitValue receives a two-element port array with
      // the one value repeated.
      string[] ports = new string[2];
			ports[0] = nwRSI.port;
			ports[1] = nwRSI.port;
			
			RsiParameter = nwRSI;
      clientCycleTime= theClientCycleTime;
			InitValue(theConfigName, ports, inputListOfReadVar, passwordConfig);
			myInputListOfOthersRequest= inputListOfOthersRequest;
		    targetIsMemoryLarge = targetIsMemLarge;
			// The thread object is created here but not started.
			myManagerThread= new Thread(this.Run);
				
			// create cache
			myReadRequestCache= new ReadRequestCache();
			// The base class reaches the same cache object through systemVariableCache, so the two
			// names always refer to one shared store.
			systemVariableCache = myReadRequestCache;
			
			// cycle time initial value is 100 ms 
			resourceInProject= resInProject;
			
			// initialized the hash table
			resourceCycleTimes= new Hashtable( resInProject.Count);	
		
				
			// create lists of outgoing communication request.
			uint cycleTimeInMilliSec= 100;	
			// Every resource starts at 100 ms until AskResourceCycleTime reads the real value,
			// which happens on Run's first pass because the first one-minute update is forced at
			// start-up.
			TimeSpan defaultResourceCycleTime= new TimeSpan(TICKS_PER_MILLI_SECOND*cycleTimeInMilliSec);
							
			foreach(ResourceDescriptor resDesc in resInProject)
			{
				resourceCycleTimes.Add( resDesc.ResNumber, defaultResourceCycleTime);
			}

			myOutReadRequestQueues= new Hashtable( resInProject.Count);
			readRequestPendingCounts= new Hashtable( resInProject.Count);
			ReadRequestList readRequestQueue;
			
			foreach(ResourceDescriptor resDesc in resInProject)
			{
				// Queues start empty, and a pending count of Int64.MaxValue means no queue length
				// has been seen yet this minute, so the first length Run observes always replaces
				// it.
				readRequestQueue= new ReadRequestList(0);
				myOutReadRequestQueues.Add(resDesc.ResNumber, readRequestQueue);
				readRequestPendingCounts.Add(resDesc.ResNumber, System.Int64.MaxValue);
			}
				
			// other initial values
            readExpirationTimes= new Hashtable( resInProject.Count);	
            lockExpirationTimes= new Hashtable( resInProject.Count);	
		    minReadRequestIntervals= new Hashtable( resInProject.Count);
            minLockRequestIntervals= new Hashtable( resInProject.Count);		
			// Expiration limits start at 100 ms. The minimum intervals start at Int64.MaxValue
			// ticks, so the first non-zero update rate given to UpdateReadExpirationTime or
			// UpdateLockTimeInterval always becomes the minimum.
			TimeSpan timeSpanInMilli= new TimeSpan(0,0, 0, 0, 100);
			TimeSpan timeSpanInDay= new TimeSpan(System.Int64.MaxValue);
			foreach(ResourceDescriptor resDesc in resInProject)
			{
				readExpirationTimes.Add(resDesc.ResNumber, timeSpanInMilli);
				lockExpirationTimes.Add(resDesc.ResNumber, timeSpanInMilli);
				minReadRequestIntervals.Add(resDesc.ResNumber, timeSpanInDay);
				minLockRequestIntervals.Add(resDesc.ResNumber, timeSpanInDay);
			}
				
			// The communication thread gets the same outgoing queues and the same cache instance;
			// this shared state is the only link between the requests queued by Run and the values
			// later found in the cache.
			myCommThread= new IsaComRsiThread(theTargetName, theConfigName, inputListOfOthersRequest, myOutReadRequestQueues, 
                                              myReadRequestCache, clientCycleTime, resInProject, passwordConfig, 
                                              nwRSI, targetIsBigEndian, theParams, theSymbolsLoader);
			// Binds the others-request list to the new communication thread and registers the pair
			// with the creator; Run later starts the communication thread only if this list
			// reports it not yet started.
			inputListOfOthersRequest.SetCommThread(myCommThread);
			aCreator.AddRSIResourceCommunicationThread(inputListOfOthersRequest, myCommThread);
		}
		
		//-----------------------------------------------------------------------
		//
		//  RUN
		//
		//-----------------------------------------------------------------------
		//	+
		//  Description:
		//		This method is the main part of the manager thread.
		//  -
		protected override void Run()
		{
			//--------------
			// VARIABLES
			//--------------
			IsaRequest theRequest;
			// Reusable result holder; each branch that answers from it assigns it first, so its
			// initial BOOL type is never what a client receives.
			ReadWriteRequest theAnswerResult = new ReadWriteRequest(IsaVariableIXLSimpleType.BOOL);			
			DateTime timeOfClientRequestFlag;
			bool firstMinuteUpdate= true;		// the first one minute update is done at start-up
			ReadRequestList readRequestQueue;
			uint defaultResourceCycleTimeInMilliSec;
			defaultResourceCycleTimeInMilliSec= 100;	
			vmCycleTimeSpan= new TimeSpan(TICKS_PER_MILLI_SECOND*defaultResourceCycleTimeInMilliSec);
			TimeSpan defaultReadExpirationTime;
			TimeSpan defaultLockInterval;

            defaultReadExpirationTime = new TimeSpan(vmCycleTimeSpan.Ticks);
			defaultLockInterval= new TimeSpan(vmCycleTimeSpan.Ticks);
			// One placeholder request stands for the lock-state read of every resource handled
			// here; while its IsRequestPending flag is set it is not queued again. Its VA is a
			// fixed constant and is not looked up in the cache.
			ReadWriteRequest requestForLockBit= null;
			requestForLockBit = new ReadWriteRequest(IsaVariableIXLSimpleType.BOOL);			
			requestForLockBit.VA= 0xFAFAFAFA;
			requestForLockBit.IsRequestPending= false;

			//--------------
			// CODE
			//--------------

			OpcForm.OPCLog.Info("IsaRsiReadManagerThread: STARTED");
			// The request list's end mutex is held for the whole loop and released only at the end
			// of the finally block, after the communication thread has been stopped or killed.
			opcRequestVarList.MutexThreadEnd.WaitOne();
			try
			{  
				// The ThreadStarted check, made under the others-list lock, starts the
				// communication thread only when that list does not already report it running.
				lock (myInputListOfOthersRequest.AcquireLock())
				{
					if ( ! myInputListOfOthersRequest.ThreadStarted)
					{
						myCommThread.StartIsaCom();
					}
				}
				bool firstTime= true;
				Boolean isVaIndirect;
				// Overload shedding stays off until OneMinuteUpdate has counted two non-start-up
				// updates, roughly two minutes after start, so the cache has time to fill first.
				bool detectClientRequestFlag= false;
				Boolean readDisable=false;
				int count= 0;
				timeOfClientRequestFlag= DateTime.UtcNow;			
                while( ! opcRequestVarList.StopThread)
				{
					myReadRequestCache.CacheInUsage= true;
                    // Invalidation handshake: the first pass that sees CacheIsInvalid sets
                    // CacheInvalidityAck; while the cache remains invalid no request is taken, and
                    // each pass only sleeps one client cycle.
                    if (myReadRequestCache.CacheIsInvalid && !myReadRequestCache.CacheInvalidityAck)
					{
						OpcForm.OPCLog.Info("IsaRsiReadManagerThread: Acknowledging cache invalidation");
                        myReadRequestCache.CacheInvalidityAck= true;
                        Thread.Sleep(clientCycleTime);
					}
					else if (myReadRequestCache.CacheIsInvalid)
					{
                        Thread.Sleep(clientCycleTime);
					}
					else if ( opcRequestVarList.Count >  0)
					{
						// Only the head of the list is examined; each branch removes what it
						// completes, so requests are served in arrival order.
						theRequest= opcRequestVarList[0];
						
						if (firstTime )
						{
							OpcForm.OPCLog.Debug("IsaRsiReadManagerThread:, list of variable not empty, count="+opcRequestVarList.Count);
							firstTime= false;
						}
					
						// check if the variable count is greater than the Maximum polled at  a time.					
						uint maximumVariableMonitored= opcRequestVarList.MaxNbVariableMonitored;
						
						// The overload threshold is based on the larger of the configured
						// monitored count and the current cache size.
						if ( maximumVariableMonitored < myReadRequestCache.CacheSize())
						{
							maximumVariableMonitored= (UInt32)myReadRequestCache.CacheSize();
						}
						
						// Example: MaxNbVariableMonitored 100 and cache size 120 give a base of
						// 120, so shedding starts once more than 600 requests are waiting,
						// provided the cache is not empty and detectClientRequestFlag is set.
						if ( (opcRequestVarList.Count > 5 * maximumVariableMonitored) &&
						     (myReadRequestCache.CacheSize() > 0) && detectClientRequestFlag)
						{
                            OpcForm.OPCLog.Error("IsaRsiReadManagerThread: , Exceeding polling rate capacity, cache size = "+ myReadRequestCache.CacheSize()
											+ ", requests count = "
											+ opcRequestVarList.Count +", variableRegistered = "+maximumVariableMonitored);
								
							// Reply by initial value until cache is filled			
							
							lock (opcRequestVarList.AcquireLock())
							{
								// Drains the whole list under its lock in one pass. Every request
								// with a known VA is answered from the cache or with a fresh
								// placeholder, all marked UNCERTAIN_LAST_USABLE, and nothing is
								// queued to the target.
								while(opcRequestVarList.Count > 0)
								{
									theRequest= opcRequestVarList[0];
									UInt16 resNumber= theRequest.AddressSpaceElement.IsaTargetResNb;
																	   								
									UInt32 varVa= theRequest.AddressSpaceElement.IsaVarVa;
									// verify if VA is not UINT32_MAX
								
									if ( (varVa != UInt32.MaxValue) )
									{
										// Cache keys come from GetDualKey on resource number and
										// VA, so the same VA in two resources maps to two separate
										// entries.
										string vaKey= GetDualKey(resNumber, varVa);
										if (myReadRequestCache.IsInCacheRVA(vaKey))
										{
											// A cached value is reported with quality
											// UNCERTAIN_LAST_USABLE whatever quality it had
											// before.
											theAnswerResult= myReadRequestCache[vaKey];
											theAnswerResult.Quality= EnumQuality.UNCERTAIN_LAST_USABLE;
										}
										else
										{
											// Bit-field items use ElementOriginalType and other
											// items their simple type; every entry built in this
											// file makes the same choice except the lock entries,
											// which always use ElementOriginalType.
											if (theRequest.AddressSpaceElement.isBitField)
											{
												theAnswerResult= new ReadWriteRequest(theRequest.AddressSpaceElement.ElementOriginalType, resNumber);
											}
											else
											{
												theAnswerResult= new ReadWriteRequest(theRequest.AddressSpaceElement.IsaVarIXLSimpleType, resNumber);
											}
											theAnswerResult.VA= varVa;
											theAnswerResult.Quality= EnumQuality.UNCERTAIN_LAST_USABLE;
											theAnswerResult.Timestamp= DateTime.UtcNow;
											theAnswerResult.IsRequestPending= false;
											theAnswerResult.Size= theRequest.AddressSpaceElement.IsaVarSize ;
											// Sizes below 4 are raised to 4, so a 2-byte variable
											// is requested as 4 bytes; every entry built in this
											// file applies the same floor.
											if (theAnswerResult.Size < 4)
												theAnswerResult.Size= 4;
										}
										GiveAnAnswerToOpcServer( theRequest, theAnswerResult);
									}
									else if ( theRequest.IsaTransactionType == EtcpRequestCode.IsaGetLock)
									{
										theRequest.Value= new ValueQT(0, EnumQuality.BAD_DEVICE_FAILURE, DateTime.UtcNow);
									}
															
									// Every request is completed with S_OK even when its quality
									// is bad; only the value's quality tells the client the read
									// failed.
									theRequest.Result= EnumResultCode.S_OK;
									theRequest.Complete();
									opcRequestVarList.RemoveAt(0);
								}
							}
						}
                                            
						//---------------------------
						// IsaEtcpReqestCode.IsaRead
						//---------------------------
						else if (theRequest.IsaTransactionType == EtcpRequestCode.IsaRead)
						{
							int i= 0;
							
							lock (opcRequestVarList.AcquireLock())
							{
								// Re-read under the list lock; the resource of this head request
								// fixes which queue and expiration limit the whole batch uses.
								theRequest= opcRequestVarList[0];

								UInt16 resNumber= theRequest.AddressSpaceElement.IsaTargetResNb;
								UInt16 resourceNumber= resNumber;
								ReadRequestList outgoingRquestQueue = (ReadRequestList)myOutReadRequestQueues[resNumber];
								// The limit is read once per batch, so a change made by
								// UpdateReadExpirationTime inside the loop takes effect only from
								// the next batch.
								TimeSpan myReadExpirationTime= (TimeSpan) readExpirationTimes[resNumber];

								do
								{
									UInt32 varVa = theRequest.AddressSpaceElement.IsaVarVa;
									string vaKey= GetDualKey(resNumber, varVa);

									TimeSpan myCycleTime= (TimeSpan) resourceCycleTimes[resNumber];
									
									OpcForm.OPCLog.Debug("IsaRsiReadManagerThread: Read request VA :"+varVa);
																		
									// check if the variable is read disabled ...
									readDisable= theRequest.AddressSpaceElement.ReadDisable;
									
									// check if the variable is read indirect ...
									isVaIndirect= false;
			
									// UInt32.MaxValue marks an indirect item whose address comes
									// from a pointer variable; HandleIndirectRead gives the answer
									// itself when it can, so the common answer below is skipped
									// for it.
									if ( varVa == System.UInt32.MaxValue)
									{
										// varVa not yet initialized
										HandleIndirectRead(theRequest, outgoingRquestQueue, resourceNumber, readDisable);
										isVaIndirect= true;
									}
									else if (varVa == 0)
									{
										// Items Without VAS; functions,behaviors, assol etc
										if (theRequest.AddressSpaceElement.isBitField)
										{
											theAnswerResult= new ReadWriteRequest(theRequest.AddressSpaceElement.ElementOriginalType, resourceNumber);
											theAnswerResult.Quality= EnumQuality.BAD_CONFIG_ERROR;
											OpcForm.OPCLog.Error("IsaRsiReadManagerThread: Res:"+resNumber+", Read of VA=0, Item: " + theRequest.AddressSpaceElement.ItemId + ", BitField Type: " + theAnswerResult.Type.ToString());
										}
										else
										{
											theAnswerResult= new ReadWriteRequest(theRequest.AddressSpaceElement.IsaVarIXLSimpleType,resourceNumber);
											theAnswerResult.Quality= EnumQuality.BAD_CONFIG_ERROR;
											OpcForm.OPCLog.Error("IsaRsiReadManagerThread: Res:"+resNumber+", Read of VA=0, Item: " + theRequest.AddressSpaceElement.ItemId + ", Type: " + theAnswerResult.Type.ToString());
										}
									}
									else if ( myReadRequestCache.IsInCacheRVA(vaKey)) 
									{
										theAnswerResult = myReadRequestCache[vaKey];
										
										// if variable is read disabled
										if (readDisable)
										{
											theAnswerResult.Quality= EnumQuality.BAD_OUT_OF_SERVICE;
										}
										// ... else, search in Cache
										else
										{
											// An entry already marked pending is waiting in the
											// queue, so it is served as it is and not queued a
											// second time.
											if (! theAnswerResult.IsRequestPending)
											{
												// Time adaptation. The result never be more expired than the MAX expiration time, evaluate by token arrival.
												TimeSpan durationItemInCache = new TimeSpan(theRequest.AddressSpaceElement.UpdateRate * CONNECTION_TRANSMIT_TIMEOUT);
												// Staleness has two tests against the entry
												// timestamp: its real age, and its age plus a lead
												// time of UpdateRate times
												// CONNECTION_TRANSMIT_TIMEOUT ticks. With a 225 ms
												// limit and a 200 ms old entry, the first test
												// fails, but a lead time above 25 ms triggers the
												// refresh now.
												UpdateReadExpirationTime(resourceNumber, theRequest, theRequest.AddressSpaceElement.UpdateRate);
												
												TimeSpan cacheExpirationTime = DateTime.UtcNow - theAnswerResult.Timestamp;
												DateTime delayCache = DateTime.UtcNow.Add(durationItemInCache);
												TimeSpan delayExpirationTime= delayCache - theAnswerResult.Timestamp;
												
												if( (cacheExpirationTime.TotalMilliseconds > myReadExpirationTime.TotalMilliseconds) || 
												    (delayExpirationTime.TotalMilliseconds > myReadExpirationTime.TotalMilliseconds))
												{
													OpcForm.OPCLog.Debug("IsaRsiReadManagerThread: Read Cache expired:"+theRequest.AddressSpaceElement.ItemId + ", Cache Timestamp="+theAnswerResult.Timestamp+"("+theAnswerResult.Timestamp.Millisecond+" ms)");
													// Disable the item cache until the communication is done
													myReadRequestCache[vaKey].IsRequestPending= true;
													outgoingRquestQueue.Add(theAnswerResult);
													readCommRequestCount++;
												}
												else
												{
													OpcForm.OPCLog.Debug("IsaRsiReadManagerThread: Cache NOT expired:"+theRequest.AddressSpaceElement.ItemId + ", Cache Timestamp="+theAnswerResult.Timestamp+"("+theAnswerResult.Timestamp.Millisecond+" ms)");
												}
											}
											else
											{
												OpcForm.OPCLog.Debug("IsaEtcpReadManagerThread: Request Pending:"+theRequest.AddressSpaceElement.ItemId);
											}
										}
									}
									else
									{
										// add in the cache 
										UpdateReadExpirationTime(resourceNumber, theRequest, theRequest.AddressSpaceElement.UpdateRate);
										OpcForm.OPCLog.Debug("IsaRsiReadManagerThread: Adding in Read Cache:"+theRequest.AddressSpaceElement.ItemId);
										ReadWriteRequest theReq= null;
										if (theRequest.AddressSpaceElement.isBitField)
										{
											theReq= new ReadWriteRequest(theRequest.AddressSpaceElement.ElementOriginalType, resNumber);
										}
										else
										{
											theReq= new ReadWriteRequest(theRequest.AddressSpaceElement.IsaVarIXLSimpleType, resNumber);
										}
										theReq.VA= varVa;
										theReq.ResourceNumber = resourceNumber;
										// A new entry is answered at once with
										// BAD_WAITING_FOR_INITIAL_DATA and marked pending, so
										// repeated requests before the first reply neither queue
										// it again nor see an unrelated value.
										theReq.Quality= EnumQuality.BAD_WAITING_FOR_INITIAL_DATA;
										theReq.Timestamp= DateTime.UtcNow;
										theReq.IsRequestPending= true;
										theReq.Size= theRequest.AddressSpaceElement.IsaVarSize;
										if (theReq.Size < 4)
											theReq.Size= 4;
										// The entry goes into the cache even when reads are
										// disabled; only the queuing below depends on readDisable.
										myReadRequestCache.InsertRVA(theReq, resourceNumber);
																									
										theAnswerResult= theReq;
										
										// if variable is read disabled
										if (readDisable)
										{
											theAnswerResult.Quality= EnumQuality.BAD_OUT_OF_SERVICE;
										}
										// ... else, put in the communication thread queue
										else
										{
											// add in the queue										
											outgoingRquestQueue.Add(theAnswerResult);
											readCommRequestCount++;
										}
									} 

									// if variable is not read indirect ...
									if (!isVaIndirect)
									{										
										// ... put the result
										GiveAnAnswerToOpcServer(theRequest, theAnswerResult);
									}
										
									// Counts every read in the batch, including indirect and VA 0
									// items, toward the per-minute total.
									totalReadRequestCount++;
									
									// if complete list has been processed
									if (opcRequestVarList.Count == 1)
									{
										OpcForm.OPCLog.Debug("IsaRsiReadManagerThread: RES:"+resNumber+", list of variable processed completly");
										firstTime= true;
									}
															
									theRequest.Result= EnumResultCode.S_OK;
									theRequest.Complete();
									opcRequestVarList.RemoveAt(0);
									i++;

									// The batch stops at the first request of another type or
									// another resource, because the queue and the expiration limit
									// chosen above belong to one resource only.
									if (opcRequestVarList.Count>0)
                                    {
										theRequest= opcRequestVarList[0];
										resNumber= theRequest.AddressSpaceElement.IsaTargetResNb;
									}
								} while ( (opcRequestVarList.Count > 0) && 
										(theRequest.IsaTransactionType == EtcpRequestCode.IsaRead) && 
										(resNumber == resourceNumber) );	// SAME TARGET ACCESS
							}
						}

						//------------------------------
						// IsaEtcpReqestCode.IsaGetLock
						//------------------------------
						else if ( theRequest.IsaTransactionType == EtcpRequestCode.IsaGetLock)
						{
							bool criticalSectionLockStatus = false;
							
							theRequest= opcRequestVarList[0];
							UInt16 resNumber= theRequest.AddressSpaceElement.IsaTargetResNb;
							UInt16 resourceNumber= resNumber;

							ReadRequestList outgoingRquestQueue = (ReadRequestList)myOutReadRequestQueues[resourceNumber];
							// The lock limit is read before UpdateLockTimeInterval runs, and that
							// update uses only the head request's rate, so a changed limit applies
							// from the next lock batch.
							TimeSpan myLockExpirationTime = (TimeSpan) lockExpirationTimes[resourceNumber];
							
							// method to share the each resource cycle for anticipate the Value Change of the target	
							UpdateLockTimeInterval(resourceNumber, theRequest, theRequest.AddressSpaceElement.UpdateRate);
							
							do
							{
								criticalSectionLockStatus = false;
								
								UInt32 varVa= theRequest.AddressSpaceElement.IsaVarVa;
								string vaKey= GetDualKey(resNumber, varVa);

								TimeSpan myCycleTime = (TimeSpan) resourceCycleTimes[resNumber];
								
								
								// check if the variable is read disabled ...
								readDisable= theRequest.AddressSpaceElement.ReadDisable;
								
								// if variable is read disabled
								if (readDisable)
								{
									// A read-disabled lock item is answered false with
									// BAD_OUT_OF_SERVICE and is neither cached nor queued.
									theRequest.Value= new ValueQT(criticalSectionLockStatus, EnumQuality.BAD_OUT_OF_SERVICE, DateTime.UtcNow);
								}
								// ... else, search in Cache
								else if ( myReadRequestCache.IsInCacheRVA(vaKey))
								{
									// The lock state comes from the cached entry's IsLocked, but
									// its age is measured against the queue's LockTimestamp, which
									// every lock item of the resource shares.
									criticalSectionLockStatus = myReadRequestCache[vaKey].IsLocked;
									
									TimeSpan durationItemInCache = new TimeSpan(theRequest.AddressSpaceElement.UpdateRate * CONNECTION_TRANSMIT_TIMEOUT);
									TimeSpan cacheExpirationTime = DateTime.UtcNow - outgoingRquestQueue.LockTimestamp;
									DateTime delayCache = DateTime.UtcNow.Add(durationItemInCache);
									TimeSpan delayExpirationTime= delayCache - outgoingRquestQueue.LockTimestamp;
									
									if( (cacheExpirationTime.TotalMilliseconds > myLockExpirationTime.TotalMilliseconds) ||
									    (delayExpirationTime.TotalMilliseconds > myLockExpirationTime.TotalMilliseconds))
									{
										// Only one lock-bit read is outstanding at a time; an
										// expired lock found while it is pending is only logged,
										// and the client still gets the cached state with GOOD
										// quality.
										if ( ! requestForLockBit.IsRequestPending)
										{
											requestForLockBit.IsRequestPending= true;
											outgoingRquestQueue.Add(requestForLockBit);
										}
										
										OpcForm.OPCLog.Debug("IsaEtcpReadManagerThread: Lock Cache expired:"+theRequest.AddressSpaceElement.ItemId + ", LockRequestTime="+outgoingRquestQueue.LockTimestamp);
									}
									
									theRequest.Value= new ValueQT(criticalSectionLockStatus, EnumQuality.GOOD, DateTime.UtcNow);
									
								}
								else
								{
									// add in the cache 
									OpcForm.OPCLog.Debug("IsaRsiReadManagerThread: Adding in Lock Cache:"+theRequest.AddressSpaceElement.ItemId);
									ReadWriteRequest theReq= null;
									// Lock entries always use ElementOriginalType and start with
									// IsRequestPending false, unlike read entries; the entry
									// itself is not queued, only the shared lock-bit request.
									theReq= new ReadWriteRequest(theRequest.AddressSpaceElement.ElementOriginalType, resNumber);
									theReq.VA= varVa;
									theReq.ResourceNumber = resourceNumber;
									theReq.Quality= EnumQuality.BAD_WAITING_FOR_INITIAL_DATA;
									theReq.Timestamp= DateTime.UtcNow;
									theReq.IsRequestPending= false;
									theReq.Size= theRequest.AddressSpaceElement.IsaVarSize;
									if (theReq.Size < 4)
										theReq.Size= 4;
									myReadRequestCache.InsertRVA(theReq, resourceNumber);
																																														
									if (! requestForLockBit.IsRequestPending)
									{
										requestForLockBit.IsRequestPending= true;
										outgoingRquestQueue.Add(requestForLockBit);
									}
									// A zero LockTimestamp means no lock read has been timed yet
									// for this queue; stamping it now starts the clock that the
									// expiration test above measures from.
									if (outgoingRquestQueue.LockTimestamp.Ticks == 0)
									{
										outgoingRquestQueue.LockTimestamp = DateTime.UtcNow;
									}
									
									// ... put the result
									theRequest.Value= new ValueQT(criticalSectionLockStatus, EnumQuality.GOOD, DateTime.UtcNow);
									
								} 
								
								theRequest.Result= EnumResultCode.S_OK;
								
								theRequest.Complete();
								opcRequestVarList.RemoveAt(0);

								if (opcRequestVarList.Count>0)
                                {
									theRequest= opcRequestVarList[0];
									resNumber= theRequest.AddressSpaceElement.IsaTargetResNb;
								}
							} while ( (opcRequestVarList.Count>0) && 
								(theRequest.IsaTransactionType == EtcpRequestCode.IsaGetLock) && 
								(resNumber == resourceNumber));	// SAME TARGET ACCESS
						}

						//--------------------------------
						// EtcpRequestCode.IsaRequestNumber
						//--------------------------------
						else if ( theRequest.IsaTransactionType == EtcpRequestCode.IsaRequestNumber)
						{																						
							// Reports the total frozen at the last one-minute update, not the
							// running count of the current minute.
							theRequest.Value = new ValueQT(totalReadRequestCountInLastMinute, EnumQuality.GOOD , DateTime.UtcNow);

							theRequest.Result= EnumResultCode.S_OK;
							
							theRequest.Complete();
							opcRequestVarList.RemoveAt(0);
						}
					
						//-------------------------------------
						// EtcpRequestCode.IsaRequestNumberPending
						//-------------------------------------
						else if ( theRequest.IsaTransactionType == EtcpRequestCode.IsaRequestNumberPending)
						{
							// The reported count includes this request, which is still at the head
							// of the list.
							theRequest.Value= new ValueQT(opcRequestVarList.Count, EnumQuality.GOOD , DateTime.UtcNow);

							theRequest.Result= EnumResultCode.S_OK;
							theRequest.Complete();
							opcRequestVarList.RemoveAt(0);
						}
					
						//-----------------------------------
						// EtcpRequestCode.IsaGetCompileDate
						//-----------------------------------
						else if ( theRequest.IsaTransactionType == EtcpRequestCode.IsaGetCompileDate)
						{
							UInt16 rNb= theRequest.AddressSpaceElement.IsaTargetResNb;								
							String ipr= theRequest.AddressSpaceElement.IsaTargetIp;
							
							// Key for the compile-data table: the target IP text, a comma, then
							// the resource number; the same form is used by the two branches
							// below.
							String keyg= ipr;
							keyg+= ",";
							keyg+= rNb;
							
							if (Isa5Loader.resourceRdccTable.Contains( keyg))
							{
								Str_rdcc rdcc= (Str_rdcc)Isa5Loader.resourceRdccTable[ keyg];
								// The stored date is a number of seconds added to TIME_T_REF.
								DateTime theDate= TIME_T_REF.AddSeconds(rdcc.date);
								theRequest.Value = new ValueQT(theDate, EnumQuality.GOOD , DateTime.UtcNow);
							}
							else
							{
								// An unknown resource gets the current time with BAD quality.
								theRequest.Value = new ValueQT(DateTime.UtcNow, EnumQuality.BAD , DateTime.UtcNow);
							}

							theRequest.Result= EnumResultCode.S_OK;
							theRequest.Complete();
							opcRequestVarList.RemoveAt(0);
						}
						
						//-----------------------------------
						// EtcpRequestCode.IsaGetCompileCrc
						//-----------------------------------
						else if ( theRequest.IsaTransactionType == EtcpRequestCode.IsaGetCompileCrc)
						{
							UInt16 rNb= theRequest.AddressSpaceElement.IsaTargetResNb;								
							String ipr= theRequest.AddressSpaceElement.IsaTargetIp;
							
							String keyg= ipr;
							keyg+= ",";
							keyg+= rNb;
							
							if (Isa5Loader.resourceRdccTable.Contains( keyg))
							{
								Str_rdcc rdcc= (Str_rdcc)Isa5Loader.resourceRdccTable[ keyg];
								theRequest.Value = new ValueQT(rdcc.crc_rdcc, EnumQuality.GOOD , DateTime.UtcNow);
							}
							else
							{
								theRequest.Value = new ValueQT(0, EnumQuality.BAD , DateTime.UtcNow);
							}
							
							theRequest.Result= EnumResultCode.S_OK;
							theRequest.Complete();
							opcRequestVarList.RemoveAt(0);
						}
					
						//-----------------------------------
						// EtcpRequestCode.IsaGetCompileVersion
						//-----------------------------------
						else if ( theRequest.IsaTransactionType == EtcpRequestCode.IsaGetCompileVersion)
						{
							UInt16 rNb= theRequest.AddressSpaceElement.IsaTargetResNb;								
							String ipr= theRequest.AddressSpaceElement.IsaTargetIp;
							
							String keyg= ipr;
							keyg+= ",";
							keyg+= rNb;
							
							if (Isa5Loader.resourceRdccTable.Contains( keyg))
							{
								Str_rdcc rdcc= (Str_rdcc)Isa5Loader.resourceRdccTable[ keyg];
								theRequest.Value = new ValueQT(rdcc.vers, EnumQuality.GOOD , DateTime.UtcNow);
							}
							else
							{
								theRequest.Value = new ValueQT(0, EnumQuality.BAD , DateTime.UtcNow);
							}
							
							theRequest.Result= EnumResultCode.S_OK;
							theRequest.Complete();
							opcRequestVarList.RemoveAt(0);
						}
                         
						//-----------------------------------
						// EtcpRequestCode.IsaGetDownloadResFile
						//-----------------------------------
						else if ( theRequest.IsaTransactionType == EtcpRequestCode.IsaGetDownloadResFile)
						{
							UInt16 rNb= theRequest.AddressSpaceElement.IsaTargetResNb;
							// Download progress comes from the communication thread's tables keyed
							// by resource number; a resource with no entry is reported as "None"
							// with GOOD quality.
							Hashtable downloadedResources= myCommThread.CurrentDownloadedResourceFileNames;
							
							if (downloadedResources.Contains( rNb))
							{
								String resourceFile= (String)downloadedResources[ rNb];
								theRequest.Value = new ValueQT(resourceFile, EnumQuality.GOOD , DateTime.UtcNow);
							}
							else
							{
								theRequest.Value = new ValueQT("None", EnumQuality.GOOD , DateTime.UtcNow);
							}
							
							theRequest.Result= EnumResultCode.S_OK;
							theRequest.Complete();
							opcRequestVarList.RemoveAt(0);
						}
                        
						//-----------------------------------
						// EtcpRequestCode.IsaGetDownloadResPercentage
						//-----------------------------------
						else if ( theRequest.IsaTransactionType == EtcpRequestCode.IsaGetDownloadResPercentage)
						{
							UInt16 rNb= theRequest.AddressSpaceElement.IsaTargetResNb;
							Hashtable downloadedResources= myCommThread.CurrentDownloadedResourceFilePercents;
							
							if (downloadedResources.Contains( rNb))
							{
								// The stored value is unboxed as float, so the table must hold
								// floats; a resource with no entry gets 0.0 with BAD quality.
								float resourcePercent= (float)downloadedResources[ rNb];
								theRequest.Value = new ValueQT(resourcePercent, EnumQuality.GOOD , DateTime.UtcNow);
							}
							else
							{
								theRequest.Value = new ValueQT(0.0, EnumQuality.BAD , DateTime.UtcNow);
							}
							
							theRequest.Result= EnumResultCode.S_OK;
							theRequest.Complete();
							opcRequestVarList.RemoveAt(0);
						}
                        
						//-----------------------------------
						// EtcpRequestCode.IsaGetDownloadProjectFile
						//-----------------------------------
						else if ( theRequest.IsaTransactionType == EtcpRequestCode.IsaGetDownloadProjectFile)
						{
							String projFile= myCommThread.CurrentDownloadedProjectFileName;
							theRequest.Value = new ValueQT(projFile, EnumQuality.GOOD , DateTime.UtcNow);
							
							theRequest.Result= EnumResultCode.S_OK;
							theRequest.Complete();
							opcRequestVarList.RemoveAt(0);
						}
                        
						//-----------------------------------
						// EtcpRequestCode.IsaGetDownloadProjectPercentage
						//-----------------------------------
						else if ( theRequest.IsaTransactionType == EtcpRequestCode.IsaGetDownloadProjectPercentage)
						{
							double projPercent	= myCommThread.CurrentDownloadedProjectFilePercent;
							theRequest.Value = new ValueQT(projPercent, EnumQuality.GOOD , DateTime.UtcNow);
							
							theRequest.Result= EnumResultCode.S_OK;
							theRequest.Complete();
							opcRequestVarList.RemoveAt(0);
						}
                        
						//-----------------------------------
						// EtcpRequestCode.IsaGetCycleTime
						//-----------------------------------
						else if ( theRequest.IsaTransactionType == EtcpRequestCode.IsaGetCycleTime)
						{
							UInt16 rNb= theRequest.AddressSpaceElement.IsaTargetResNb;
							// ExecuteGetCycleTime sets the request's Value itself, even when the
							// cycle time cannot be read.
							ExecuteGetCycleTime(rNb, theRequest);
							
							theRequest.Result= EnumResultCode.S_OK;
							theRequest.Complete();
							opcRequestVarList.RemoveAt(0);
						}
                        
						//------------------------------
						// UNKNOWN REQUEST
						//------------------------------
						else
						{
							// Unknown request types are logged and still completed with S_OK, with
							// no value set.
							OpcForm.OPCLog.Error("IsaRsiReadManagerThread: This Request is unknown:"+theRequest.AddressSpaceElement.ItemId + "  Type="+theRequest.TransactionType);
							
							theRequest.Result= EnumResultCode.S_OK;
							theRequest.Complete();
							opcRequestVarList.RemoveAt(0);
						}					
					}
					else
					{
						//
						//		Request List if empty
						//
                        Thread.Sleep(clientCycleTime);
					}
                                        
					// check the send queue over one minute ...
					foreach(ResourceDescriptor resDesc in resourceInProject)
					{
						// Each pass records the smallest queue length seen per resource this
						// minute; OneMinuteUpdate reads a minimum above zero as a queue that never
						// emptied during the minute.
						readRequestQueue = (ReadRequestList)myOutReadRequestQueues[resDesc.ResNumber];
						
						if (readRequestQueue.Count < (long)readRequestPendingCounts[resDesc.ResNumber])
						{
							readRequestPendingCounts[resDesc.ResNumber]= (long)readRequestQueue.Count;	
						}
					}
					
					// one minute update
					TimeSpan intervalFromLastMinute = DateTime.UtcNow - timeOfClientRequestFlag;
					// Runs on the first pass and then whenever at least 59 s have passed since the
					// last update; the check happens only at the end of a pass, so a long batch or
					// sleep delays it.
					if ((intervalFromLastMinute.TotalSeconds >= 59) || firstMinuteUpdate)
					{				
						OneMinuteUpdate(firstMinuteUpdate, ref count);
						firstMinuteUpdate = false;
						timeOfClientRequestFlag= DateTime.UtcNow;	
						
						// count is raised only by non-start-up updates, so the flag is set after
						// the second such update and never cleared again.
						if (count >= 2)
						{
							detectClientRequestFlag= true;
						}
					}
				}
			}
			catch (Exception e)
			{
				// Any exception ends the loop; it is logged and a minidump is written before the
				// finally block shuts the communication thread down.
				OpcForm.OPCLog.Error("IsaRsiReadManagerThread:  Exception:", e);
					
				// create a minidump file
				OpcCrashDump.CreateMiniDump(this.ToString());
			}
			finally
			{
				// Shutdown signals the communication thread through the shared list's StopThread
				// flag, then waits up to one second for its end mutex; if the mutex is not
				// obtained the thread is killed, otherwise the mutex is released again at once.
				myInputListOfOthersRequest.StopThread= true; 
				bool res= myInputListOfOthersRequest.MutexThreadEnd.WaitOne(1000, false);
				
				if (! res)
				{
					OpcForm.OPCLog.Error("IsaRsiReadManagerThread: COM Thread Port:"+myInputListOfOthersRequest.IsaTargetConnectionParameter+ " Res:"+ myInputListOfOthersRequest.IsaTargetResNb+ " not cleaned before exiting");
					myCommThread.KillThread();
				}
				else
				{
					OpcForm.OPCLog.Debug("IsaRsiReadManagerThread: COM Thread Port:" +myInputListOfOthersRequest.IsaTargetConnectionParameter+ " Res:"+ myInputListOfOthersRequest.IsaTargetResNb+ " stopped successfully");
					myInputListOfOthersRequest.MutexThreadEnd.ReleaseMutex();
				}
				
				// Releasing this list's end mutex last means it becomes free only after the
				// communication thread has been dealt with.
				opcRequestVarList.MutexThreadEnd.ReleaseMutex();
				OpcForm.OPCLog.Info("IsaRsiReadManagerThread: STOPPED");
			}		
		}

		//-----------------------------------------------------------------------
		//
		//  ConnectToCommunicationChannel METHOD
		//
		//-----------------------------------------------------------------------
		//	+
		//  Description:
		//		This method connects the IsaRsiReadManagerThread to the target.
		//		In fact, the connection is done by the IsaComRsiThread.
		//  -
        public override bool ConnectToCommunicationChannel()
        {
			// Always returns true; this manager opens no connection of its own.
			return true;
		}

		//-----------------------------------------------------------------------
		//
		//  ConnectToLogicalModule METHOD
		//
		//-----------------------------------------------------------------------
		//	+
		//  Description:
		//		This method connects the IsaRsiReadManagerThread to the target.
		//		In fact, the connection is done by the IsaComRsiThread.
		//  -
        public override bool ConnectToLogicalModule()
        {
			return true;
		}


		//-----------------------------------------------------------------------
		//
		//  HandleIndirectRead METHOD
		//
		//-----------------------------------------------------------------------
		private void HandleIndirectRead(IsaRequest theRequest, ReadRequestList ReadRequestQueue, UInt16 theResNumber, Boolean theReadIsDisabled)
		{
			// Serves an item whose address is found by reading a pointer variable at
			// IsaVarVaIndirect and adding IsaVarVaOffsetIndirect. The pointer and the target VA
			// each get their own cache entry and the same staleness rules as direct reads. The
			// client is answered only when both values are cached with GOOD quality, or when the
			// item is read-disabled and the pointer entry exists but is not GOOD; otherwise the
			// caller completes the request with no value.
			ReadWriteRequest inRequestVA;
			ReadWriteRequest pVarVa;
			UInt32 xVarVa;
			UInt32 directVa;

			
			string xAdrResult= "BadFood";
			string directAdrResult= "BadFood";

			// The limit is read before UpdateReadExpirationTime runs below, so this call measures
			// staleness against the previous value.
			TimeSpan myReadExpirationTime = (TimeSpan) readExpirationTimes[theResNumber];
			
			TimeSpan durationItemInCache = new TimeSpan(theRequest.AddressSpaceElement.UpdateRate * CONNECTION_TRANSMIT_TIMEOUT);
			
			directVa= theRequest.AddressSpaceElement.IsaVarVaIndirect;
			
			directAdrResult= GetDualKey(theResNumber, directVa);
			
			if ( myReadRequestCache.IsInCacheRVA(directAdrResult))
			{
				inRequestVA= myReadRequestCache[directAdrResult];
				if (inRequestVA.Quality == EnumQuality.GOOD)
				{
					// The pointer value is unboxed as UInt32 and the offset added; for example a
					// pointer holding 4096 with offset 8 gives target VA 4104.
					xVarVa= (UInt32)inRequestVA.Value;
					xVarVa += theRequest.AddressSpaceElement.IsaVarVaOffsetIndirect;
					
					// The pointer entry is refreshed like a direct read when it has expired and is
					// not already pending; the target lookup below still uses the current pointer
					// value.
					if (!inRequestVA.IsRequestPending)
					{
						UpdateReadExpirationTime(theResNumber, theRequest, theRequest.AddressSpaceElement.UpdateRate);
						
						TimeSpan cacheExpirationTime = DateTime.UtcNow - inRequestVA.Timestamp;

						DateTime delayCache = DateTime.UtcNow.Add(durationItemInCache);
						TimeSpan delayExpirationTime= delayCache - inRequestVA.Timestamp;
						
						if( (cacheExpirationTime.TotalMilliseconds > myReadExpirationTime.TotalMilliseconds) || 
						    (delayExpirationTime.TotalMilliseconds > myReadExpirationTime.TotalMilliseconds))
						{
							myReadRequestCache[directAdrResult].IsRequestPending= true;
							ReadRequestQueue.Add(inRequestVA);
							readCommRequestCount++;
						}
					}
					
					xAdrResult= GetDualKey(theResNumber, xVarVa);
		
					if ( myReadRequestCache.IsInCacheRVA(xAdrResult))
					{
						pVarVa= myReadRequestCache[xAdrResult];
						// Only a GOOD target value is given to the client; a target entry still
						// waiting for data gives no answer and is not queued again.
						if (pVarVa.Quality == EnumQuality.GOOD)
						{
							GiveAnAnswerToOpcServer(theRequest, pVarVa);

							if (! pVarVa.IsRequestPending)
							{
								UpdateReadExpirationTime(theResNumber, theRequest, theRequest.AddressSpaceElement.UpdateRate);
						
								TimeSpan cacheExpirationTime = DateTime.UtcNow - pVarVa.Timestamp;
								DateTime delayCache = DateTime.UtcNow.Add(durationItemInCache);
								TimeSpan delayExpirationTime= delayCache - pVarVa.Timestamp;
								
								if( (cacheExpirationTime.TotalMilliseconds > myReadExpirationTime.TotalMilliseconds) || 
								    (delayExpirationTime.TotalMilliseconds > myReadExpirationTime.TotalMilliseconds))							
								{
									myReadRequestCache[xAdrResult].IsRequestPending= true;
									ReadRequestQueue.Add(pVarVa);
									readCommRequestCount++;
								}
							}
						}
						return;
					}
					else
					{
						// Items not found in the cache			
						ReadWriteRequest theReq;
						if (theRequest.AddressSpaceElement.isBitField)
						{
							theReq= new ReadWriteRequest(theRequest.AddressSpaceElement.ElementOriginalType, theResNumber);
						}
						else
						{
							theReq= new ReadWriteRequest(theRequest.AddressSpaceElement.IsaVarIXLSimpleType, theResNumber);
						}
						theReq.VA= xVarVa;
						theReq.ResourceNumber = theResNumber;
						theReq.Quality= EnumQuality.BAD_WAITING_FOR_INITIAL_DATA;
						theReq.Timestamp= DateTime.UtcNow;
						theReq.IsRequestPending= true;
						theReq.Size= theRequest.AddressSpaceElement.IsaVarSize;
						if (theReq.Size < 4)
							theReq.Size= 4;
						myReadRequestCache.InsertRVA(theReq, theResNumber);

					
						ReadRequestQueue.Add(theReq);
						readCommRequestCount++;
						return;
					}
				}
				else if (theReadIsDisabled)
				{  
					inRequestVA.Quality= EnumQuality.BAD_OUT_OF_SERVICE;
					GiveAnAnswerToOpcServer(theRequest, inRequestVA);
					return;
				}
			}
			else
			{
				ReadWriteRequest theReq2;
					
				// Pointer not cached yet: it is read as DIRTY32 on large-memory targets and as
				// DIRTY16 otherwise, with the size taken from the item itself.
				if (targetIsMemoryLarge)
				{
					theReq2 = new ReadWriteRequest(IsaVariableIXLSimpleType.DIRTY32, theResNumber); 						
				}
				else
				{
					theReq2 = new ReadWriteRequest(IsaVariableIXLSimpleType.DIRTY16, theResNumber);
				}
				
				theReq2.VA= directVa;
				theReq2.ResourceNumber = theResNumber;
				theReq2.Quality= EnumQuality.BAD_WAITING_FOR_INITIAL_DATA;
				theReq2.Timestamp= DateTime.UtcNow;
				theReq2.IsRequestPending= true;
				theReq2.Size= theRequest.AddressSpaceElement.IsaVarSize;
				if (theReq2.Size < 4)
					theReq2.Size= 4;
				myReadRequestCache.InsertRVA(theReq2, theResNumber);

					
				// A read-disabled item still gets its pointer entry cached, but the entry is not
				// queued.
				if (! theReadIsDisabled)
				{
					ReadRequestQueue.Add(theReq2);
					readCommRequestCount++;
				}
				return;
			}
		}

		//-----------------------------------------------------------------------
		//
		//  OneMinuteUpdate
		//
		//-----------------------------------------------------------------------
		private void OneMinuteUpdate(bool startUp, ref int minuteCount)
		{
			// The pending-queue check is skipped at start-up, when no minute of observations
			// exists yet.
			if ( ! startUp)
			{
				long numberOfRequestPending;
				float workLoadInPercent;
				// check the pending request in all queue last minute
				foreach(ResourceDescriptor resDesc in resourceInProject)
				{					
					numberOfRequestPending = (long)readRequestPendingCounts[resDesc.ResNumber];
					
					// The warning is given only when the cache holds more entries than there are
					// resources.
					if (myReadRequestCache.CacheSize() > resourceInProject.Count)
					{
						if (numberOfRequestPending > 0)
						{
							// Load is the smallest queue length seen this minute as a share of the
							// whole cache; for example 30 never-sent requests with 120 cached
							// entries gives 25%.
							workLoadInPercent= ((float)numberOfRequestPending*100)/myReadRequestCache.CacheSize();					
							OpcForm.OPCLog.Warn("Exceeding target communication capacity, not done="+workLoadInPercent+"%");												
						}
					}
					// Resetting to Int64.MaxValue lets the first length observed in the next
					// minute become the new minimum.
					readRequestPendingCounts[resDesc.ResNumber]= System.Int64.MaxValue;	
				}
			}
			 
			readCommRequestCount= 0;			// number of communication requests to the target
			// The finished minute's total is frozen for IsaRequestNumber queries before the
			// running counter restarts at zero.
			totalReadRequestCountInLastMinute = totalReadRequestCount;
			totalReadRequestCount = 0;			// number of read requests
		
			// Evaluating cycletime foreach resource
			foreach(ResourceDescriptor resDesc in resourceInProject)
			{				 
				// Re-reads every resource's VM cycle time, which UpdateReadExpirationTime and
				// UpdateLockTimeInterval use as the lower bound of their limits.
				AskResourceCycleTime(resDesc.ResNumber);
			}
			
			if ( ! startUp)
			{			
				// Only non-start-up updates are counted; Run turns on overload shedding once this
				// reaches 2.
				minuteCount++;
			}
		} 
		
		//-----------------------------------------------------------------------
		//
		//  AskResourceCycleTime 
		//
		//-----------------------------------------------------------------------
		//	+
		//  Description:
		//	 called in OneMinuteUpdate
		//  -
		private void AskResourceCycleTime(UInt16 theResNumber)
		{										
			EnumQuality execQuality= EnumQuality.BAD_WAITING_FOR_INITIAL_DATA;
			ReadRequestList outgoingRquestQueue = (ReadRequestList)myOutReadRequestQueues[theResNumber];
			
			TimeSpan myCycleTime= (TimeSpan) resourceCycleTimes[theResNumber];
			
		    Hashtable resourceCapabilities = myCommThread.ResourceCapabilities;
		    UInt32 resCaps = (UInt32)resourceCapabilities[theResNumber];
			
			Boolean cycleTimeBase= false;
		
			// just for the Versions older than 1.3.1 for IXL,  
			if ( resCaps == 0 || ( (resCaps & 0x1000) != 0) && ! AskSystemVariableValue(theResNumber, ISA_SYSVA_CYCTIMEBASE, ref cycleTimeBase, ref execQuality))
			{
				return;
			}
		
			if (cycleTimeBase)
			{
				Int32 theCycleTime= 0;
			
				if (AskSystemVariableValue(theResNumber, ISA_SYSVA_MICROTCYCYCTIME, ref theCycleTime, ref execQuality))
				{
					// Example: a micro value of 2500 becomes 2, and 500 becomes 0 and is then
					// raised to 1; a value of 0 is left at 0.
					if (theCycleTime != 0)
					{
						theCycleTime= theCycleTime / 1000;
						if (theCycleTime == 0)
							theCycleTime= 1;
					}		
						
					// checking cycle time change
					int currentCycleTime= (int)myCycleTime.TotalMilliseconds;
				
					// The table is written only when the value differs from the stored cycle time
					// in milliseconds; equal values leave the entry untouched.
					if (theCycleTime != currentCycleTime)
					{						
						TimeSpan newCycleTimeSpan = new TimeSpan(CONNECTION_TRANSMIT_TIMEOUT*theCycleTime);
						resourceCycleTimes[theResNumber]= newCycleTimeSpan;
					}
				}
				else
				{
					// On a failed query the previous value, 100 ms by default, stays in force; the
					// same applies in the branch below.
					OpcForm.OPCLog.Info("IsaEtcpReadManagerThread: Res:"+theResNumber+", VM cycle time = "+ myCycleTime.TotalMilliseconds+ " (ms) (Default, requesting true value)");
				}
			}
			else
			{
				
				// IsaGetUInt32TimerCycle
                UInt32 theCycleTime = 0;

                // Without the micro base, the plain cycle-time variable is read and used as
                // milliseconds.
                if (AskSystemVariableValue(theResNumber, ISA_SYSVA_TCYCYCTIME, ref theCycleTime, ref execQuality))
				{
					// checking cycle time change
					UInt32 currentCycleTime=  (UInt32)myCycleTime.TotalMilliseconds;
				
					if (theCycleTime != currentCycleTime)
					{						
						TimeSpan newCycleTimeSpan = new TimeSpan(TICKS_PER_MILLI_SECOND*theCycleTime);
						resourceCycleTimes[theResNumber]= newCycleTimeSpan;
					}
				}
				else
				{
					OpcForm.OPCLog.Info("IsaRsiReadManagerThread: Res:"+theResNumber+", VM cycle time = "+ myCycleTime.TotalMilliseconds+ " (ms) (Default, requesting true value)");
				}
			}		
		}
	
		//-----------------------------------------------------------------------
		//
		//  UpdateReadExpirationTime METHOD 
		//
		//-----------------------------------------------------------------------
		private void UpdateReadExpirationTime(UInt16 theResource, IsaRequest theRequest, Int64 currentClientRate)
		{
			ReadRequestList outgoingRquestQueue = (ReadRequestList)myOutReadRequestQueues[theResource];
			
			TimeSpan myCycleTime= (TimeSpan) resourceCycleTimes[theResource];
			TimeSpan minReadRequestInterval = (TimeSpan) minReadRequestIntervals[theResource];						
			TimeSpan currentResourceExpirationTime= (TimeSpan) readExpirationTimes[theResource];
			
			// A null request or a rate of 0 leaves every table unchanged; the lookups above have
			// no effect in that case.
			if ( (theRequest == null) || (currentClientRate == 0))
			{
				return;
			}
			
			// we use the client refresh rate
			Int64 newReadRate= TICKS_PER_MILLI_SECOND*currentClientRate;
			// The minimum only ever falls: rates of 500 ms and then 250 ms leave 250 ms, and a
			// later 1000 ms changes nothing.
			Int64 newMinReadInterval = System.Math.Min(newReadRate, minReadRequestInterval.Ticks);

			if (newMinReadInterval < minReadRequestInterval.Ticks)
			{
				minReadRequestInterval= new TimeSpan(newMinReadInterval);
				minReadRequestIntervals[theResource]= minReadRequestInterval;
			}
			
			UInt32 minReadRequestIntervalMs= (uint)minReadRequestInterval.TotalMilliseconds;
			UInt32 vmCycleTimeMs= (uint)myCycleTime.TotalMilliseconds;
			UInt32 tempVar= System.Math.Max(vmCycleTimeMs, minReadRequestIntervalMs);
			// The limit is 90% of the larger of the VM cycle and the minimum client interval, in
			// ticks; with a 100 ms cycle and a 250 ms minimum it is 225 ms, and with a 500 ms
			// cycle it is 450 ms.
			TimeSpan readExpirationInterval = new TimeSpan(tempVar * (TICKS_PER_MILLI_SECOND * 90 / 100));

			// The table is written, and the change logged, only when the new limit differs from
			// the current one.
			if( readExpirationInterval.TotalMilliseconds != currentResourceExpirationTime.TotalMilliseconds)
			{
				readExpirationTimes[theResource]= readExpirationInterval;
				OpcForm.OPCLog.Info("IsaRsiReadManagerThread: IP:" + hostName + " Res:" + theResource + ", Read Expiration Time = " + readExpirationInterval.TotalMilliseconds + " (ms)");
			}
		}

		//-----------------------------------------------------------------------
		//
		//  UpdateLockTimeInterval METHOD
		//
		//-----------------------------------------------------------------------
		private void UpdateLockTimeInterval(UInt16 theResource, IsaRequest theRequest, Int64 currentClientRate)
		{
			ReadRequestList outgoingRequestQueue = (ReadRequestList)myOutReadRequestQueues[theResource];
			
			TimeSpan myCycleTime = (TimeSpan) resourceCycleTimes[theResource];			
			TimeSpan minLockRequestInterval = (TimeSpan) minLockRequestIntervals[theResource];						
			TimeSpan currentResourceLockInterval = (TimeSpan) lockExpirationTimes[theResource];
			
			if ( (theRequest == null) || (currentClientRate == 0))
			{
				return;
			}
			
			// we use the client refresh rate
			Int64 newLockRate = TICKS_PER_MILLI_SECOND*currentClientRate;
			Int64 newMinLockInterval = System.Math.Min(newLockRate, minLockRequestInterval.Ticks);
			
			// Read and lock minima are tracked separately, so fast lock polling does not shorten
			// read expiration or the other way round.
			if (newMinLockInterval < minLockRequestInterval.Ticks)
			{
				minLockRequestInterval= new TimeSpan(newMinLockInterval);
				minLockRequestIntervals[theResource]= minLockRequestInterval;
			}
			
			UInt32 minLockRequestIntervalMs= (uint)minLockRequestInterval.TotalMilliseconds;
			UInt32 vmCycleTimeMs= (uint)myCycleTime.TotalMilliseconds;
			UInt32 tempVar= System.Math.Max(vmCycleTimeMs, minLockRequestIntervalMs);
			// Same rule as for reads: for example a 100 ms cycle with a 400 ms minimum lock
			// interval gives a 360 ms lock limit.
			TimeSpan lockExpirationInterval = new TimeSpan(tempVar * (TICKS_PER_MILLI_SECOND * 90 / 100));

			if( lockExpirationInterval.TotalMilliseconds != currentResourceLockInterval.TotalMilliseconds)
			{
				lockExpirationTimes[theResource]= lockExpirationInterval;
				OpcForm.OPCLog.Info("IsaRsiReadManagerThread: IP:" + hostName + " Res:" + theResource+ ", Lock Expiration Time = " + lockExpirationInterval.TotalMilliseconds + " (ms)");
			}
		}
		
		
		//-----------------------------------------------------------------------
		//
		//  ExecuteGetCycleTime METHOD
		//
		//-----------------------------------------------------------------------
		private void ExecuteGetCycleTime(UInt16 theResource, IsaRequest theRequest)
		{
			Boolean cycleTimeBase= false;
			Boolean execOk= false;
            float theCycleTime = (float)0.0;
            EnumQuality execQuality = EnumQuality.BAD_WAITING_FOR_INITIAL_DATA;
           
			Hashtable resourceCapabilities = myCommThread.ResourceCapabilities;
		    UInt32 resCaps = (UInt32)resourceCapabilities[theResource];
			
			// no answer yet
			theRequest.Value= new ValueQT(0, execQuality, DateTime.UtcNow);
			
			// Non-zero capabilities without the 0x1000 bit skip the base query and go straight to
			// the plain cycle-time variable; with the bit set, the base must be read successfully
			// first.
			if ( resCaps != 0)
			{
				if ( (resCaps & 0x1000) != 0)
				{
					execOk= AskSystemVariableValue(theResource, ISA_SYSVA_CYCTIMEBASE, ref cycleTimeBase, ref execQuality);
					
					if (execOk)
                    {
						theRequest.Value= new ValueQT(0, execQuality, DateTime.UtcNow);
					}
				}
				else
				{
					execOk= true;
				}
			}
			
			if (cycleTimeBase && execOk == true)
			{
				Int32 tmpCycleTime = 0;
					
				if (AskSystemVariableValue(theResource, ISA_SYSVA_MICROTCYCYCTIME, ref tmpCycleTime, ref execQuality))
				{
                    // Integer division gives whole units and the remainder adds the fraction: a
                    // micro value of 2500 gives 2 + 0.5 = 2.5.
                    theCycleTime= tmpCycleTime / 1000;
					
					float cycleRemain= tmpCycleTime % 1000;
					cycleRemain= cycleRemain / 1000;
				
					theCycleTime+= cycleRemain;
				
					theRequest.Value= new ValueQT(theCycleTime, execQuality, DateTime.UtcNow);
				}
					
			}
			else if (execOk == true)
			{
				UInt32 tmpCycleTime = 0;
				if (AskSystemVariableValue(theResource, ISA_SYSVA_TCYCYCTIME, ref tmpCycleTime, ref execQuality))
				{
					// The plain cycle time is reported with GOOD quality, while the micro path
					// above keeps the quality returned by the query.
					theCycleTime= tmpCycleTime;
					theRequest.Value= new ValueQT(theCycleTime, EnumQuality.GOOD, DateTime.UtcNow);
				}
			}
				
			// The list's CommandStatus is set to IDLE once the answer is in place, whether or not
			// a cycle time was obtained.
			opcRequestVarList.CommandStatus = ThreadCommandStatus.IDLE;
			OpcForm.OPCLog.Debug("IsaRsiReadManagerThread: IsaGetCycleTime Answered, Res:" + theResource);						
		}
	}
}

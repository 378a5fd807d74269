/*
 * Serves as the Softing OPC toolkit's factory for this server, building the address-space root,
 * elements, requests and transactions. It also records every CIP, ETCP and RSI communication
 * thread together with its request queue. Each registration method appends a thread and its queue
 * at the same index of two parallel lists, and CloseComThreads relies on that pairing to find the
 * thread behind a queue that did not stop. CreateTransaction passes only the queue lists to each
 * new IsaTransaction, and on READ transactions it also decides when the static element-loading
 * phase has ended. CloseComThreads is the shutdown path: it sets StopThread on the queues, waits
 * on each queue's end mutex with a timeout, and kills the matching thread when the wait runs out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Softing.OPCToolbox;
using Softing.OPCToolbox.Server;
using System.Diagnostics;

namespace ZalveLia.OPC.DA
{
	public class MyCreator : Softing.OPCToolbox.Server.Creator {
		// CIP threads
		private ArrayList theCIPResCommThreadList = new ArrayList();
		/// <summary>
		/// Each CIP thread list pairs by index with the queue list declared next to it:
		/// theCIPResCommThreadList with this list, theCIPResReadThreadList with
		/// theCIPResReadQueueList, and CMG and IXD the same way. The close loops use that shared
		/// index to find the thread to kill.
		/// </summary>
		private ArrayList theCIPResCommQueueList = new ArrayList();
		private ArrayList theCIPResReadThreadList = new ArrayList();
		private ArrayList theCIPResReadQueueList = new ArrayList();
		private ArrayList theCIPCmgThreadList = new ArrayList();
		private ArrayList theCIPCmgQueueList = new ArrayList();
		private ArrayList theCIPIxdThreadList = new ArrayList();
		private ArrayList theCIPIxdQueueList = new ArrayList();
		// ETCP threads
		private ArrayList TheETCPResCommunicationThreadList = new ArrayList();
		/// <summary>
		/// ETCP lists pair the same way: resource manager threads with
		/// TheETCPResManagerQueueSyncList, communication threads with
		/// TheETCPResCommunicationQueueSyncList, and CMG and IXD threads with their queue lists.
		/// The Add methods below fill each pair together.
		/// </summary>
		private ArrayList TheETCPResManagerThreadList = new ArrayList();
		private ArrayList TheETCPResManagerQueueSyncList = new ArrayList();
		private ArrayList TheETCPResCommunicationQueueSyncList = new ArrayList();
		private ArrayList TheETCPCmgQueueSyncList = new ArrayList();
		private ArrayList TheETCPCmgThreadList = new ArrayList();
		private ArrayList TheETCPIxdThreadList = new ArrayList();
		private ArrayList TheETCPIxdQueueSyncList = new ArrayList();
		// RSI threads
		private ArrayList TheRSIResReadVarQueueSyncList = new ArrayList();
		/// <summary>
		/// TheRSIResReadVarQueueSyncList pairs by index with TheRSIResManagerThreadList, and this
		/// queue list pairs with TheRSIResCommunicationThreadList.
		/// </summary>
		private ArrayList TheRSICmgIxdQueueSyncList = new ArrayList();
		private ArrayList TheRSIResManagerThreadList = new ArrayList();
		private ArrayList TheRSIResCommunicationThreadList = new ArrayList();

        // Loading variables
        public static bool elementLoadingDone = false;
        /// <summary>
        /// These flags are static and public. In the shown code, CreateTransaction only reads
        /// elementLoadingStarted and elementActivationTime, and it only ever sets
        /// elementLoadingDone to true.
        /// </summary>
        public static bool elementLoadingStarted = false;
        /// <summary>
        /// This time is subtracted from DateTime.UtcNow, so it must be stored as a UTC time for the
        /// 1000 ms check in CreateTransaction to measure the real delay.
        /// </summary>
        public static DateTime elementActivationTime;

        /// <summary>
        /// Only writes a debug entry; every list is already allocated by its field initializer.
        /// </summary>
        public MyCreator()
		{
			OpcForm.OPCLog.Debug ("The Main Softing object created");
		}
		// Creates an item in the address space.
		public override DaAddressSpaceElement CreateInternalDaAddressSpaceElement(	string anItemId,
																					string aName,
																					uint anUserData,
																					IntPtr anObjectHandle,
																					IntPtr aParentHandle)
		{
			// Passes all five toolkit arguments unchanged and in the same order to the element
			// constructor.
			return new ZalveLiaDaAddressSpaceElement(anItemId, aName, anUserData, anObjectHandle, aParentHandle);
		}

		// Creates the root of the address space.
		public override Softing.OPCToolbox.Server.DaAddressSpaceRoot CreateDaAddressSpaceRoot()
		{
			OpcForm.OPCLog.Debug("CreateDaAddressSpaceRoot");

			// Each call returns a new root built with the OBJECT_STRING_BASED address-space type.
			return new IsaDaAddressSpaceRoot(Softing.OPCToolbox.Server.EnumAddressSpaceType.OBJECT_STRING_BASED);
		}

		// Creates transactions for sessions.
        public override DaTransaction CreateTransaction(EnumTransactionType transactionType,
                                                        DaRequest[] requestList,
                                                        IntPtr sessionKey)
        {
            // Loading ends on the first READ transaction after loading has started once more than
            // 1000 ms have passed since elementActivationTime. With activation at 0 ms, a read at
            // 1200 ms sets elementLoadingDone and logs once. A read at 500 ms, or any non-read
            // transaction, leaves it false. Once it is true the outer test fails, so this check
            // and its log entry never run again.
            if (!elementLoadingDone && elementLoadingStarted && transactionType == EnumTransactionType.READ)
            {
                if ((DateTime.UtcNow - elementActivationTime).TotalMilliseconds > 1000)
                {
                    elementLoadingDone = true;
                    OpcForm.OPCLog.Info("CreateTransaction: Multi-Elements loading done, starting communication");
                }
            }
            // Only queue lists are passed, never thread lists. The argument order (ETCP manager,
            // CMG, IXD, communication; then CIP read, CMG, IXD, communication; then the two RSI
            // queue lists) must match IsaTransaction's parameters, because all are plain
            // ArrayLists and a swap would still compile.
            return new IsaTransaction(transactionType, requestList, sessionKey,
                TheETCPResManagerQueueSyncList, TheETCPCmgQueueSyncList, TheETCPIxdQueueSyncList,
                TheETCPResCommunicationQueueSyncList, theCIPResReadQueueList, theCIPCmgQueueList, theCIPIxdQueueList,
                theCIPResCommQueueList, TheRSIResReadVarQueueSyncList, TheRSICmgIxdQueueSyncList);
        }

        /// <summary>
        /// Uses the parameterless constructor, so the element has no item ID, name or handles,
        /// which is why the log shows &lt;NONE&gt;. The method is virtual, so a subclass can return
        /// its own element type.
        /// </summary>
        public virtual ZalveLiaDaAddressSpaceElement CreateMyDaAddressSpaceElement()
        {
            OpcForm.OPCLog.Debug("CreateMyDaAddressSpaceElement, name: <NONE>");
            return new ZalveLiaDaAddressSpaceElement();
        }

        public override DaRequest CreateRequest(
            Softing.OPCToolbox.Server.EnumTransactionType aTransactionType,
            System.IntPtr aSessionHandle,
            DaAddressSpaceElement anElement,
            int aPropertyId,
            System.IntPtr aRequestHandle)
        {
            // Every request the toolkit asks for becomes an IsaRequest built from the same five
            // arguments in the same order.
            return new IsaRequest(
                aTransactionType, 
                aSessionHandle, 
                anElement, 
                aPropertyId,
                aRequestHandle);
        }

        // Communication Thread and Queue objects allocation/creation
		// ETCP Resource
		// Number of resource instance -> OPC connection 'IP address and physical num' -> Com scan thread to init a Resource Com thread in a communication thread
		internal void AddETCPResourceManagerThread(IsaComThread MyComResThread, IsaComList TheReadVarQueue)
		{
			// Thread and queue are appended in one call so both land at the same index. Adding one
			// without the other would shift the pairing that CloseComThreads uses to choose which
			// thread to kill.
			TheETCPResManagerThreadList.Add(MyComResThread);
			TheETCPResManagerQueueSyncList.Add(TheReadVarQueue);
		}

		internal void AddETCPResourceCommunicationThread(IsaComThread MyComResThread, IsaComList TheOthersRequestQueue)
		{
			// Keeps the same index pairing for the ETCP communication lists, which are the first
			// ETCP lists waited on during shutdown.
			TheETCPResCommunicationThreadList.Add(MyComResThread);
			TheETCPResCommunicationQueueSyncList.Add(TheOthersRequestQueue);
		}

		// CMG/IXD
		// Number of IXD/CMG instance -> OPC connection 'IP address and physical num' -> Com scan thread to init a Com thread in a communication thread
		internal void AddETCPCmgIxdQueueSyncAndThread(IsaComList TheCMGRequestQueueSync, IsaComCmgThread cmgThread, IsaComList TheIXDRequestQueueSync, IsaComIxdThread ixdThread)
		{
			// All four lists grow together, so the CMG and IXD entries for one connection share an
			// index in both their queue and thread lists.
			TheETCPCmgQueueSyncList.Add(TheCMGRequestQueueSync);
			TheETCPCmgThreadList.Add(cmgThread);
			TheETCPIxdQueueSyncList.Add(TheIXDRequestQueueSync);
			TheETCPIxdThreadList.Add(ixdThread);
		}

        internal IsaComCmgThread GetETCPCmgThreadFromIPaddress(string theIPaddress)
        {
            // Scans the lists in order, comparing PrimaryIP with ordinal string equality. If two
            // threads share an address, the one registered first is returned. Null comes back when
            // nothing matches or nothing is registered, so callers must check for it.
            foreach (IsaComCmgThread mycmgthread in TheETCPCmgThreadList)
            {
                if (mycmgthread.PrimaryIP == theIPaddress)
                    return mycmgthread;
            }
            return null;
        }

		// CIP Resource
		// Number of resource instance -> OPC connection 'IP address and physical num' -> Com scan thread to init a Resource Com thread in a communication thread
		internal void AddCIPResourceCommunicationThread(IsaComThread MyComResThread, IsaComList TheOthersRequestQueue)
		{
			// Keeps each CIP communication thread at the same index as its queue, as the first CIP
			// close loop expects.
			theCIPResCommThreadList.Add(MyComResThread);
			theCIPResCommQueueList.Add(TheOthersRequestQueue);
		}

        internal void AddCIPResourceManagerThread(IsaComThread MyComResThread, IsaComList TheReadVarQueue)
        {
            // Fills theCIPResReadThreadList and theCIPResReadQueueList at matching indexes. The
            // same queue list is also the CIP read queue list given to every transaction.
            theCIPResReadThreadList.Add(MyComResThread);
            theCIPResReadQueueList.Add(TheReadVarQueue);
        }

        // CIP CMG/IXD
		// Number of IXD/CMG instance -> OPC connection 'IP address and physical num' -> Com scan thread to init a Com thread in a communication thread
		internal void AddCIPCmgIxdQueueAndThread(IsaComList TheCMGRequestQueue, IsaComCipCmgThread cmgThread, IsaComList TheIXDRequestQueue, IsaComCipIxdThread ixdThread) 
		{
			// Appending all four at once keeps CIP CMG and IXD queues aligned with their threads,
			// both for the close loops and for the CMG and IXD queue lists passed to transactions.
			theCIPCmgQueueList.Add(TheCMGRequestQueue);
			theCIPCmgThreadList.Add(cmgThread);
			theCIPIxdQueueList.Add(TheIXDRequestQueue);
			theCIPIxdThreadList.Add(ixdThread);
		}
        internal IsaComCipCmgThread GetCIPCmgThreadFromCustomDriver(string thecutomDriverParam)
        {
            foreach (IsaComCipCmgThread mycmgthread in theCIPCmgThreadList)
            {
                return mycmgthread;
            }
            return null;
        }

		// RSI
		// Number of resource instance -> OPC connection 'IP address and physical num' -> Com scan thread to init a RSI Com thread in a communication thread
		// Each resource communicates with a RSI Targetconnector 
		// Each resource has a read manager
		internal void AddRSIResourceManagerThread(IsaComList TheRequestQueueSync, IsaRsiReadManagerThread MyRsiReadManagerThread)
		{
			// The queue argument comes first here, but the RSI read-var queue and its read manager
			// thread still share an index.
			TheRSIResReadVarQueueSyncList.Add(TheRequestQueueSync);
			TheRSIResManagerThreadList.Add(MyRsiReadManagerThread);
		}

		internal void AddRSIResourceCommunicationThread(IsaComList TheRequestOtherQueueSync, IsaComRsiThread MyRsiComThread)
		{
			// Pairs the second RSI queue with the RSI communication thread. CloseComThreads kills
			// entry i of TheRSIResCommunicationThreadList when queue i does not stop in time.
			TheRSICmgIxdQueueSyncList.Add(TheRequestOtherQueueSync);
			TheRSIResCommunicationThreadList.Add(MyRsiComThread);
		}

		// Close the allocated Communication threads
		public void CloseComThreads()
		{
            // These flags, like the CIP ones below, only record that at least one queue was
            // visited. The "All ... stopped" lines are therefore logged for any non-empty list,
            // even when some threads had to be killed.
            bool ETCPThreadsCleaned = false;
            bool RSIThreadsCleaned = false;

            // Loop for stopping all the threads
            OpcForm.OPCLog.Info("Stopping all the threads...");
			// Every CIP queue gets StopThread set and its BlockThreadEvent signalled before any
			// wait starts, so all CIP threads have the stop request while the waits below run one
			// by one.
			try 
			{
                foreach (IsaComList ResCommThreadEnd in theCIPResCommQueueList)
                {
                    ResCommThreadEnd.StopThread = true;
                    ResCommThreadEnd.BlockThreadEvent.Set();
                }
                foreach (IsaComList ResReadThreadEnd in theCIPResReadQueueList)
                {
                    ResReadThreadEnd.StopThread = true;
                    ResReadThreadEnd.BlockThreadEvent.Set();
                }
                foreach (IsaComList CmgThreadEnd in theCIPCmgQueueList)
                {
                    CmgThreadEnd.StopThread = true;
                    CmgThreadEnd.BlockThreadEvent.Set();
                }
                foreach (IsaComList IxdThreadEnd in theCIPIxdQueueList)
                {
                    IxdThreadEnd.StopThread = true;
                    IxdThreadEnd.BlockThreadEvent.Set();
                }
                {
                    // Each CIP wait takes up to 5000 ms. For example, 2 communication, 2 read, 1
                    // CMG and 1 IXD queue that all hang cost 6 × 5000 = 30 s before the ETCP part
                    // begins.
                    int CloseThreadIndex = 0;
                    bool CIPResCommunicationThreadsCleaned = false;
                    foreach (IsaComList ResourceListItem in theCIPResCommQueueList)
                    {
                        OpcForm.OPCLog.Debug("IsaComCipResThread Thread IP:" + ResourceListItem.IsaTargetConnectionParameter + " Number:" + ResourceListItem.IsaTargetResNb + " waiting close");
                        
                        // Acquiring the mutex means the thread no longer holds it; on timeout, the
                        // thread at the same index is killed. If a thread ended while still
                        // holding the mutex, WaitOne throws AbandonedMutexException, which jumps
                        // to the catch below and skips every queue not yet handled.
                        if ( ResourceListItem.MutexThreadEnd.WaitOne(5000, false) == false )
                        { // Mutex not closed for a long time
                            OpcForm.OPCLog.Error("IsaComCipResThread Thread IP:" + ResourceListItem.IsaTargetConnectionParameter + " Number:" + ResourceListItem.IsaTargetResNb + " not cleaned before exiting, ThrIndx: " + CloseThreadIndex);
                            ((IsaComCipResThread)theCIPResCommThreadList[CloseThreadIndex]).KillThread();
                        }
                        else
                        {
                            OpcForm.OPCLog.Debug("IsaComCipResThread Thread IP:" + ResourceListItem.IsaTargetConnectionParameter + 
                                " Number:" + ResourceListItem.IsaTargetResNb + " cleaned successfully");
                            // The successful wait made this thread the mutex owner, so it releases
                            // the mutex at once; ReleaseMutex must run on the thread that acquired
                            // it.
                            ResourceListItem.MutexThreadEnd.ReleaseMutex();
                        }
                        CloseThreadIndex++;
                        CIPResCommunicationThreadsCleaned = true;
                    }
                    if (CIPResCommunicationThreadsCleaned)
                    {
                        OpcForm.OPCLog.Info("All CIP Resource Communication Threads stopped");
                    }
                    // The counter restarts at 0 because each loop pairs its own queue list with
                    // its own thread list from the first entry.
                    CloseThreadIndex = 0;
                    bool CIPResReadThreadsCleaned = false;
                    foreach (IsaComList ResourceListItem in theCIPResReadQueueList)
                    {
                        if (ResourceListItem.MutexThreadEnd.WaitOne(5000, false) == false)
                        { // Mutex not closed for a long time
                            OpcForm.OPCLog.Error("CIP Read Manager Thread NET:" + ResourceListItem.IsaTargetConnectionParameter + " Res:" + ResourceListItem.IsaTargetResNb + 
                                " not cleaned before exiting, ThrIndx: " + CloseThreadIndex);
                            ((IsaComThread)theCIPResReadThreadList[CloseThreadIndex]).KillThread();
                        }
                        else
                        {
                            OpcForm.OPCLog.Debug("CIP Read Manager Thread NET:" + ResourceListItem.IsaTargetConnectionParameter + " Res:" + ResourceListItem.IsaTargetResNb + 
                                " cleaned successfully");
                            ResourceListItem.MutexThreadEnd.ReleaseMutex();
                        }
                        CloseThreadIndex++;
                        CIPResReadThreadsCleaned = true;
                    }
                    if (CIPResReadThreadsCleaned)
                    {
                        OpcForm.OPCLog.Info("All CIP Read Threads stopped");
                    }
                    CloseThreadIndex = 0;
                    bool CIPCMGThreadsCleaned = false;
                    // The CMG and IXD loops index theCIPCmgThreadList and theCIPIxdThreadList with
                    // the counter. This works only because AddCIPCmgIxdQueueAndThread appends to
                    // all four lists together.
                    foreach (IsaComList CmgIxdListItem in theCIPCmgQueueList)
                    {
                        OpcForm.OPCLog.Debug("CIP CMG Thread NET:" + CmgIxdListItem.IsaTargetConnectionParameter + " waiting close");
                        if (CmgIxdListItem.MutexThreadEnd.WaitOne(5000, false) == false)
                        { // Mutex not closed for a long time
                            OpcForm.OPCLog.Error("CIP CMG Thread NET:" + CmgIxdListItem.IsaTargetConnectionParameter + " not cleaned before exiting, ThrIndx: " + CloseThreadIndex);
                            ((IsaComCipCmgThread)theCIPCmgThreadList[CloseThreadIndex]).KillThread();
                        }
                        else
                        {
                            OpcForm.OPCLog.Debug("CIP CMG Thread NET:" + CmgIxdListItem.IsaTargetConnectionParameter + " cleaned successfully");
                            CmgIxdListItem.MutexThreadEnd.ReleaseMutex();
                        }
                        CloseThreadIndex++;
                        CIPCMGThreadsCleaned = true;
                    }
                    if (CIPCMGThreadsCleaned)
                    {
                        OpcForm.OPCLog.Info("All CIP CMG Communication Threads stopped");
                    }
                    CloseThreadIndex = 0;
                    bool CIPIXDThreadsCleaned = false;
                    foreach (IsaComList CmgIxdListItem in theCIPIxdQueueList)
                    {
                        OpcForm.OPCLog.Debug("CIP IXD Thread IP:" + CmgIxdListItem.IsaTargetConnectionParameter + " waiting close");
                        if (CmgIxdListItem.MutexThreadEnd.WaitOne(5000, false) == false)
                        { // Mutex not closed for a long time
                            OpcForm.OPCLog.Error("CIP IXD Thread IP:" + CmgIxdListItem.IsaTargetConnectionParameter + " not cleaned before exiting, ThrIndx: " + CloseThreadIndex);
                            ((IsaComIxdThread)theCIPIxdThreadList[CloseThreadIndex]).KillThread();
                        }
                        else
                        {
                            OpcForm.OPCLog.Debug("CIP IXD Thread IP:" + CmgIxdListItem.IsaTargetConnectionParameter + " cleaned successfully");
                            CmgIxdListItem.MutexThreadEnd.ReleaseMutex();
                        }
                        CloseThreadIndex++;
                        CIPIXDThreadsCleaned = true;
                    }
                    if (CIPIXDThreadsCleaned)
                    {
                        OpcForm.OPCLog.Info("All CIP IXD Communication Threads stopped");
                    }
                }

                // ETCP
                foreach (IsaComList ResourceListItem in TheETCPResManagerQueueSyncList)
				{
					// For ETCP and RSI queues, only StopThread is set; this method signals no
					// BlockThreadEvent for them.
					ResourceListItem.StopThread = true;
				}	
				foreach (IsaComList CmgListItem in TheETCPCmgQueueSyncList)
				{
					CmgListItem.StopThread = true;
				}
				foreach (IsaComList IxdListItem in TheETCPIxdQueueSyncList)
				{
					IxdListItem.StopThread = true;
				}
				// The RSI queues are flagged here as well, so RSI threads already have the stop
				// request while the ETCP waits run.
				foreach (IsaComList CmgListItem in TheRSICmgIxdQueueSyncList)
				{
					CmgListItem.StopThread = true;
				}
				foreach(IsaComList RSIComListItem in TheETCPResCommunicationQueueSyncList)
				{
					RSIComListItem.StopThread = true;
				}
				foreach (IsaComList ReadVarQueueItem in TheRSIResReadVarQueueSyncList)
				{
					ReadVarQueueItem.StopThread = true;
				}
				{
                    // Com Read Var Threads
                    int CloseThreadIndex = 0;
					// ETCP waits are shorter than the CIP ones: 1000 ms for communication, CMG and
					// IXD queues, and 2000 ms for read managers. For example, 3 hanging
					// communication queues add 3 s.
					foreach(IsaComList ResourceListItem in TheETCPResCommunicationQueueSyncList)
					{
						OpcForm.OPCLog.Debug("IsaComResThread Thread IP:" + ResourceListItem.IsaTargetConnectionParameter + " Number:" + ResourceListItem.IsaTargetResNb + " waiting close");
						if( ResourceListItem.MutexThreadEnd.WaitOne(1000, false) == false) 
						{ // Mutex not closed for a long time
							OpcForm.OPCLog.Error("IsaComResThread Thread IP:" + ResourceListItem.IsaTargetConnectionParameter + " Number:" + ResourceListItem.IsaTargetResNb + " not cleaned before exiting");
							((IsaComResThread)TheETCPResCommunicationThreadList[CloseThreadIndex]).KillThread();
						}
						else
						{
							OpcForm.OPCLog.Debug("IsaComResThread Thread IP:" + ResourceListItem.IsaTargetConnectionParameter + " Number:" + ResourceListItem.IsaTargetResNb + " cleaned successfully");
							ResourceListItem.MutexThreadEnd.ReleaseMutex();
						}
						CloseThreadIndex++;
						ETCPThreadsCleaned = true;
					}
                    // Manager Threads
                    CloseThreadIndex = 0;
					foreach(IsaComList ResourceListItem in TheETCPResManagerQueueSyncList)
					{
						// Read manager queues get 2000 ms each; a timeout kills the entry of
						// TheETCPResManagerThreadList at the same index.
						if( ResourceListItem.MutexThreadEnd.WaitOne(2000, false) == false) 
						{ // Mutex not closed for a long time
							OpcForm.OPCLog.Error("Read Manager Thread IP:" + ResourceListItem.IsaTargetConnectionParameter + " Res:" + ResourceListItem.IsaTargetResNb + " not cleaned before exiting");
							((IsaEtcpReadManagerThread)TheETCPResManagerThreadList[CloseThreadIndex]).KillThread();
						}
						else
						{
							OpcForm.OPCLog.Debug("Read Manager Thread IP:" + ResourceListItem.IsaTargetConnectionParameter + " Res:" + ResourceListItem.IsaTargetResNb + " cleaned successfully");
							ResourceListItem.MutexThreadEnd.ReleaseMutex();
						}
						CloseThreadIndex++;
						ETCPThreadsCleaned = true;
					}
					// CMG
					CloseThreadIndex = 0;
					foreach(IsaComList CmgListItem in TheETCPCmgQueueSyncList)
					{
						OpcForm.OPCLog.Debug("CMG Thread IP:" + CmgListItem.IsaTargetConnectionParameter + " waiting close");
						if( CmgListItem.MutexThreadEnd.WaitOne(1000, false) == false) 
						{ // Mutex not closed for a long time
							OpcForm.OPCLog.Error("CMG Thread IP:" + CmgListItem.IsaTargetConnectionParameter + " not cleaned before exiting");
							((IsaComCmgThread)TheETCPCmgThreadList[CloseThreadIndex]).KillThread();
						}
						else
						{
							OpcForm.OPCLog.Debug("CMG Thread IP:" + CmgListItem.IsaTargetConnectionParameter + " cleaned successfully");
							CmgListItem.MutexThreadEnd.ReleaseMutex();
						}
						CloseThreadIndex++;
						ETCPThreadsCleaned = true;
					}
					// IXD
					CloseThreadIndex = 0;
					// As with CMG, the IXD counter indexes TheETCPIxdThreadList, which
					// AddETCPCmgIxdQueueSyncAndThread fills alongside this queue list.
					foreach(IsaComList IxdListItem in TheETCPIxdQueueSyncList)
					{
						OpcForm.OPCLog.Debug("IXD Thread IP:" + IxdListItem.IsaTargetConnectionParameter + " waiting close");
						if( IxdListItem.MutexThreadEnd.WaitOne(1000, false) == false) 
						{ // Mutex not closed for a long time
							OpcForm.OPCLog.Error("IXD Thread IP:" + IxdListItem.IsaTargetConnectionParameter + " not cleaned before exiting");
							((IsaComIxdThread)TheETCPIxdThreadList[CloseThreadIndex]).KillThread();
						}
						else
						{
							OpcForm.OPCLog.Debug("IXD Thread IP:" + IxdListItem.IsaTargetConnectionParameter + " cleaned successfully");
							IxdListItem.MutexThreadEnd.ReleaseMutex();
						}
						CloseThreadIndex++;
						ETCPThreadsCleaned = true;
					}
                    if (ETCPThreadsCleaned)
                    {
                        OpcForm.OPCLog.Info("All ETCP threads stopped");
                    }
                }

				// RSI Manager threads
				{
					int CloseThreadIndex = 0;
					foreach(IsaComList ReadVarQueueItem in TheRSIResReadVarQueueSyncList)
					{
						ReadVarQueueItem.StopThread = true;
						OpcForm.OPCLog.Debug("RSI ReadManager Thread IP:" + ReadVarQueueItem.IsaTargetConnectionParameter + " waiting close");
						// Each RSI read manager gets 1000 ms; a timeout kills the entry of
						// TheRSIResManagerThreadList at the matching index.
						if(ReadVarQueueItem.MutexThreadEnd.WaitOne(1000, false) == false) 
						{ // Mutex not closed for a long time
							OpcForm.OPCLog.Error("RSI ReadManager Thread IP:" + ReadVarQueueItem.IsaTargetConnectionParameter + " not cleaned before exiting");
							((IsaComThread)TheRSIResManagerThreadList[CloseThreadIndex]).KillThread();
						}
						else
						{
							OpcForm.OPCLog.Debug("RSI ReadManager Thread IP:" + ReadVarQueueItem.IsaTargetConnectionParameter + " cleaned successfully");
							ReadVarQueueItem.MutexThreadEnd.ReleaseMutex();
						}
						CloseThreadIndex++;
                        RSIThreadsCleaned = true;
					}
					CloseThreadIndex = 0;
					foreach(IsaComList CommunicationQueueItem in TheRSICmgIxdQueueSyncList)
					{
						OpcForm.OPCLog.Debug("RSI Communciation Thread IP:" + CommunicationQueueItem.IsaTargetConnectionParameter + " waiting close");
						// A timeout kills the RSI communication thread at this queue's index,
						// relying on the pairing set up by AddRSIResourceCommunicationThread.
						if(CommunicationQueueItem.MutexThreadEnd.WaitOne(1000, false) == false) 
						{ // Mutex not closed for a long time
							OpcForm.OPCLog.Error("RSI Communciation Thread IP:" + CommunicationQueueItem.IsaTargetConnectionParameter + " not cleaned before exiting");
							((IsaComRsiThread)TheRSIResCommunicationThreadList[CloseThreadIndex]).KillThread();
						}
						else
						{
							OpcForm.OPCLog.Debug("RSI Communciation Thread IP:" + CommunicationQueueItem.IsaTargetConnectionParameter + " cleaned successfully");
							CommunicationQueueItem.MutexThreadEnd.ReleaseMutex();
						}
						CloseThreadIndex++;
                        RSIThreadsCleaned = true;
					}
                    if (RSIThreadsCleaned)
                    {
                        OpcForm.OPCLog.Info("All RSI threads stopped");
                    }
                }
			}
			catch (System.Threading.AbandonedMutexException e)
			{
				e.GetHashCode();
                // Reached when any waited mutex was abandoned. Logging is the only handling, and
                // the queues after the abandoned one are neither waited on nor released, and their
                // threads are not killed.
                OpcForm.OPCLog.Info("CloseComThreads: Abandoned Mutex: Forced Thread Closing occured");
            }
		}
	}
}

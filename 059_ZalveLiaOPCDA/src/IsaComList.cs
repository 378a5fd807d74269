/*
 * Holds, for one target and resource number, the queue of pending requests, with each request's
 * transaction kept at the same index in a second list, plus the flags a communication thread
 * polls. Add appends a request and its transaction together and, while ThreadStarted is false,
 * asks the attached IsaComThread to start. SetCommThread must therefore be called before the first
 * Add for anything to be processed. RemoveAt completes an empty transaction and drops both
 * entries. Every list access and the StopThread and CommandStatus flags go through one lock
 * object, which AcquireLock hands out so callers can hold it across several calls.
 */
using System;
using System.Collections;
using System.Threading;

namespace ZalveLia.OPC.DA
{
    /// <summary>
    /// Thread safe list of requests and their transactions for a target resource.
    /// </summary>
    internal class IsaComList
    {
        /// <summary>
        /// Set only through SetCommThread. While it is null, Add logs an error instead of starting
        /// processing.
        /// </summary>
        IsaComThread myCommThread = null;
        /// <summary>
        /// Parallel to theIsaTransactionList: index i in each list refers to the same request, so
        /// both must be added to and removed from together.
        /// </summary>
        private ArrayList theIsaComList;  // ZalveLia JSO Request
        private ArrayList theIsaTransactionList;	//ZalveLia Transaction         
        private string isaTargetConnectionParameter;  //TargetName (Md.Ini) --> theNodeName   (512 chars Max)
        private uint isaTargetResNb;         //Resource Number (1,2,3,4...)
        private object lockThis = new object();
        private Mutex mutexThreadEnd = new Mutex();
        private ThreadCommandStatus commandStatus;			// INTERNAL USE
        /// <summary>
        /// Created unsignaled. Because it is an AutoResetEvent, each Set releases one waiter and
        /// then resets itself.
        /// </summary>
        private AutoResetEvent blockThreadEvent = new AutoResetEvent(false);
        private bool stopThread;			// request the Commthread to halt;
        private int maxDuplicateInRequestList;

        private uint nbVariableMonitored;		//Number monitored for specific PLC
        private uint maxNbVariableMonitored;	//Maximum number possible monitored for specific PLC


        public string IsaTargetConnectionParameter
        {
            get { return isaTargetConnectionParameter; }
            set { isaTargetConnectionParameter = value; }
        }

        public uint IsaTargetResNb
        {
            get { return isaTargetResNb; }
            set { isaTargetResNb = value; }
        }

        public uint NbVariableMonitored
        {
            get { return nbVariableMonitored; }
            set { nbVariableMonitored = value; }
        }

        public uint MaxNbVariableMonitored
        {
            get { return maxNbVariableMonitored; }
            set { maxNbVariableMonitored = value; }
        }

        public int MaxDuplicateInRequestList
        {
            get { return maxDuplicateInRequestList; }
            set { maxDuplicateInRequestList = value; }
        }

        public Mutex MutexThreadEnd
        {
            get { return mutexThreadEnd; }
        }

        /// <summary>
        /// Read and written under lockThis, so the communication thread and other callers see a
        /// consistent value.
        /// </summary>
        public ThreadCommandStatus CommandStatus
        {
            get
            {
                ThreadCommandStatus tmpCommandStatus;
                lock (lockThis)
                {
                    tmpCommandStatus = commandStatus;
                }
                return tmpCommandStatus;
            }
            set
            {
                lock (lockThis)
                {
                    commandStatus = value;
                }
            }
        }
        public AutoResetEvent BlockThreadEvent
        {
            get { return blockThreadEvent; }
        }

        public bool StopThread
        {
            get
            {
                bool tmpstopThread;
                lock (lockThis)
                {
                    tmpstopThread = stopThread;
                }
                return tmpstopThread;
            }
            set
            {
                lock (lockThis)
                {
                    stopThread = value;
                }
            }
        }

        public bool ThreadStarted { get; set; }

        /// <summary>
        /// On an out-of-range index the exception is logged, a minidump tagged with suffix 1 is
        /// written and null is returned, so callers must check for null.
        /// </summary>
        public IsaRequest this[int index]
        {
            get
            {
                IsaRequest element = null;
                lock (lockThis)
                {
                    try
                    {
                        element = (IsaRequest)theIsaComList[index];
                    }
                    catch (Exception e)
                    {
                        OpcForm.OPCLog.Error("Invalid index:", e);
                        OpcCrashDump.CreateMiniDump(this.ToString() + "1");
                    }
                }
                return element;
            }
        }//-this

        /// <summary>
        /// Follows the same pattern as the indexer, with suffix 2. The index must match the
        /// request's index in the request list.
        /// </summary>
        public IsaTransaction getTransaction(int index)
        {
            IsaTransaction element = null;
            lock (lockThis)
            {
                try
                {
                    element = (IsaTransaction)theIsaTransactionList[index];
                }
                catch (Exception e)
                {
                    OpcForm.OPCLog.Error("Invalid index:", e);
                    OpcCrashDump.CreateMiniDump(this.ToString() + "2");
                }
            }
            return element;
        }//-this

        /// <summary>
        /// Counts the request list only. The transaction list has the same length as long as Add
        /// and RemoveAt keep the two lists paired.
        /// </summary>
        public int Count
        {
            get
            {
                int theCount;
                lock (lockThis)
                {
                    theCount = theIsaComList.Count;
                }
                return theCount;
            }
        }

        public int IxlmTimeoutFactor { get; set; } // Tunning XLM Timeout

        public IsaComList(string ip, uint resNb, int maxDuplicateInRequestList, int ixlmTimeoutFactor)
        {
            lock (lockThis)
            {
                this.ThreadStarted = false;
                // Synchronized wrappers, although every access in this class is also made under
                // lockThis.
                theIsaComList = ArrayList.Synchronized(new ArrayList());
                theIsaTransactionList = ArrayList.Synchronized(new ArrayList());

                isaTargetConnectionParameter = ip;
                isaTargetResNb = resNb;
                MaxDuplicateInRequestList = maxDuplicateInRequestList;
                commandStatus = ThreadCommandStatus.IDLE;
                this.IxlmTimeoutFactor = ixlmTimeoutFactor;

                nbVariableMonitored = 0;
                maxNbVariableMonitored = 0;
            }
        }

        internal void SetCommThread(IsaComThread theCommThread)
        {
            myCommThread = theCommThread;
        }

        public void RemoveAt(int index)
        {
            lock (lockThis)
            {
                try
                {
                    // The transaction list is read first. If the index is out of range, the
                    // exception is logged with suffix 3 and neither list changes.
                    if (((IsaTransaction)theIsaTransactionList[index]).IsEmpty)
                    {
                        ((IsaTransaction)theIsaTransactionList[index]).CompleteRequests();
                    }

                    // Both lists lose the same index, so their entries stay aligned. For example,
                    // removing index 1 of three shifts the former index 2 down to 1 in each list.
                    theIsaComList.RemoveAt(index);
                    theIsaTransactionList.RemoveAt(index);
                }
                catch (Exception e)
                {
                    OpcForm.OPCLog.Error("Invalid index:", e);
                    OpcCrashDump.CreateMiniDump(this.ToString() + "3");
                }
            }
        }//RemoveAt 
        public int Add(IsaRequest newRequest, IsaTransaction currentTransaction)
        {
            int returnIndex = -1;
            lock (lockThis)
            {
                try
                {
                    returnIndex = theIsaComList.Add(newRequest);
                    // The returned index comes from the transaction list. It equals the request's
                    // index while the two lists have the same length.
                    returnIndex = theIsaTransactionList.Add(currentTransaction);
                }
                catch (Exception e)
                {
                    OpcForm.OPCLog.Error("Invalid Add:", e);
                    OpcCrashDump.CreateMiniDump(this.ToString() + "4");
                }
                // Checked on each Add, so StartIsaCom is called again on every Add until
                // ThreadStarted becomes true.
                if (false == ThreadStarted)
                {
                    if (myCommThread != null)
                    {
                        myCommThread.StartIsaCom();
                    }
                    else
                    {
                        OpcForm.OPCLog.Error("This list cannot process anything, no thread associated with this list. IsaTargetConnectionParameter:" + IsaTargetConnectionParameter + " , IsaTargetResNb" + IsaTargetResNb);
                    }

                }
            }
            return returnIndex;
        }//Add  

        /// <summary>
        /// Returns the same object that every member locks on. Monitor locks are reentrant, so a
        /// caller holding it can still call Count, the indexer or RemoveAt. For example, a caller
        /// can check Count and then read an index without another thread removing it in between.
        /// </summary>
        public Object AcquireLock()
        {
            return lockThis;
        }

    }//IsaComList
}//namespace

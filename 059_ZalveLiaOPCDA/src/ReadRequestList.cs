/*
 * Keeps the ordered queue of read/write requests for one resource number behind a single lock
 * object. Add, RemoveAt, Count and the indexer each take that lock. AcquireLock returns the lock
 * so a caller can combine several of these calls into one step. LockTimestamp and MutexThreadEnd
 * are stored for callers but are not used in this class.
 */
using System;
using System.Collections;
using System.Net.Sockets;
using System.Threading;

namespace ZalveLia.OPC.DA
{
    /// <summary>
    /// Thread safe list of read/write requests for a resource.
    /// </summary>
    internal class ReadRequestList
    {
        private ArrayList theQueue = null;                    //Manage messages for a specific IsN Node -- ZalveLia JSO Request 
        private uint resourceNb;         //Resource Number (1,2,3,4...)
        private object lockThis = new object();
        /// <summary>
        /// Starts at DateTime.MinValue (zero ticks). Its getter and setter take no lock.
        /// </summary>
        private DateTime theLockTimestamp = new DateTime(0);
        private Mutex mutexThreadEnd = new Mutex();

        public uint theResourceNb
        {
            get
            {
                return resourceNb;
            }
            set { resourceNb = value; }
        }

        public Mutex MutexThreadEnd
        {
            get { return mutexThreadEnd; }
        }

        /// <summary>
        /// Unlike the IsaComList indexer, this one does not catch an invalid index, so the
        /// ArgumentOutOfRangeException reaches the caller.
        /// </summary>
        public ReadWriteRequest this[int index]
        {
            get
            {
                ReadWriteRequest element;
                lock (lockThis)
                {
                    element = (ReadWriteRequest)theQueue[index];
                }
                return element;
            }
        }

        public int Count
        {
            get
            {
                int theCount;
                lock (lockThis)
                {
                    theCount = theQueue.Count;
                }
                return theCount;
            }
        }

        public DateTime LockTimestamp
        {
            get
            {
                return theLockTimestamp;
            }
            set
            {
                theLockTimestamp = value;
            }
        }


        public ReadRequestList(uint resNb)
        {
            lock (lockThis)
            {
                theQueue = ArrayList.Synchronized(new ArrayList());

                resourceNb = resNb;
                theLockTimestamp = new DateTime(0);
            }
        }

        public void RemoveAt(int index)
        {
            lock (lockThis)
            {
                theQueue.RemoveAt(index);
            }
        }
        public int Add(ReadWriteRequest newRequest)
        {
            int returnIndex;
            lock (lockThis)
            {
                returnIndex = theQueue.Add(newRequest);
            }
            return returnIndex;
        }
        /// <summary>
        /// Monitor locks are reentrant, so a caller holding this object can still call Count, the
        /// indexer and RemoveAt. For example, a caller can read index 0 and then remove it without
        /// another thread changing the queue in between.
        /// </summary>
        public Object AcquireLock()
        {
            return lockThis;
        }

    }//ReadRequestList

}//namespace

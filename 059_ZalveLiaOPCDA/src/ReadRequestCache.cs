using System;
using System.Collections;
using Softing.OPCToolbox;

namespace ZalveLia.OPC.DA
{
    /// <summary>
    /// Holds ReadWriteRequest entries in one Hashtable, keyed either by a uint VA or by a "res,VA"
    /// string. Both key kinds share the same table.
    /// </summary>
    class ReadRequestCache 
    {
        /// <summary>
        /// Handed out by AcquireLock so callers can group several operations. Internally only
        /// ResetCache takes it, and single calls rely on the synchronized wrapper.
        /// </summary>
        private object lockThis = new object();
        #region PROPERTIES
        private Hashtable theReadVaCache;
        private bool cacheInUsage;
        private bool cacheIsInvalid;
        private bool cacheInvalidityAcknowledge;

        public ICollection Collection
        {
            get
            {
                return this.theReadVaCache.Values;
            }
        }
        /// <summary>
        /// getter or setter into the cache
        /// </summary>
        public ReadWriteRequest this [uint theKey_VA]
        {
            get
            {
                // A missing key returns null. The setter adds or replaces, while InsertVA and
                // InsertRVA throw on a duplicate key.
                return ((ReadWriteRequest)theReadVaCache[theKey_VA]);
            }

            set 
            {
                theReadVaCache[theKey_VA] = value;
            }
        }
        /// <summary>
        /// getter or setter into the cache
        /// </summary>
        public ReadWriteRequest this [string theKey_RES_VA]
        {
            get
            {
                // The key must use the same "res,VA" format that InsertRVA builds.
                return ((ReadWriteRequest)theReadVaCache[theKey_RES_VA]);
            }
            
            set 
            {
                theReadVaCache[theKey_RES_VA] = value;
            }
        }

        public bool CacheInUsage
        {
            get
            {
                return (this.cacheInUsage);
            }
            set
            {
                this.cacheInUsage = value;
            }
        }
        public bool CacheIsInvalid
        {
            get
            {
                return (this.cacheIsInvalid);
            }
            set
            {
                this.cacheIsInvalid = value;
            }
        }
        public bool CacheInvalidityAck
        {
            get
            {
                return (this.cacheInvalidityAcknowledge);
            }
            set
            {
                this.cacheInvalidityAcknowledge = value;
            }
        }
        #endregion PROPERTIES
        #region METHODS
        /// <summary>
        /// Create and initialize a read cache with a defaul size
        /// </summary>
        public ReadRequestCache()
        {
            // The synchronized wrapper covers single reads and writes. Enumerating Collection
            // still needs outside locking, for example with the object from AcquireLock.
            this.theReadVaCache = Hashtable.Synchronized(new Hashtable());
        }
        /// <summary>
        /// create and initialize a read cache with a specified size
        /// </summary>
        public ReadRequestCache(int cacheSize)
        {
            // 1.0 is the highest load factor Hashtable accepts. cacheSize is only the initial
            // capacity, and the table grows past it.
            float fillFactor = 1.0f;
            this.theReadVaCache = Hashtable.Synchronized(new Hashtable(cacheSize, fillFactor));
        }

        /// <summary>
        /// clear values of cache
        /// </summary>
        public void ResetCache()
        {
            lock (lockThis)
            {
                this.theReadVaCache.Clear();
            }
        }
        /// <summary>
        /// return the actual size of cache
        /// </summary>
        public int CacheSize()
        {
            return (this.theReadVaCache.Count);
        }
        /// <summary>
        /// insert a read VA element into the cache
        /// </summary>
        public void InsertVA(ReadWriteRequest theElement)
        {
            // A key-style mismatch is only logged, and the element is still inserted under its VA.
            if (theElement.IsDualKeyStyle)
            {
                OpcForm.OPCLog.Error("ReadRequestCache::InsertRVA: Dual-key use in a single key cache");
            }

            // Add throws ArgumentException on a duplicate key. IsInCacheVA can be checked first.
            this.theReadVaCache.Add(theElement.VA, theElement);
        }
        /// <summary>
        /// insert a read VA element into the cache
        /// </summary>
        public void InsertRVA(ReadWriteRequest theElement,
                              ushort resNumber)
        {
            if (!theElement.IsDualKeyStyle)
            {
                OpcForm.OPCLog.Error("ReadRequestCache::InsertVA: Single key use in a dual-key cache");
            }

            //build the key: Res,VA
            string theKey = resNumber.ToString(System.Globalization.CultureInfo.InvariantCulture) +         //resource
                            "," +                                                                           //comma
                            theElement.VA.ToString(System.Globalization.CultureInfo.InvariantCulture);     //VA
            this.theReadVaCache.Add (theKey, theElement);
        }
        /// <summary>
        /// check if key is already in cache
        /// </summary>
        public bool IsInCacheVA(uint VA)
        {
            // Must be queried with a uint. A boxed int or ushort never equals a boxed uint key.
            return (this.theReadVaCache.ContainsKey(VA));

        }
        /// <summary>
        /// check if key is already in cache
        /// </summary>
        public bool IsInCacheRVA(string RES_VA)
        {
            return (this.theReadVaCache.ContainsKey(RES_VA));

        }
        public Object AcquireLock()
        {
            return lockThis;
        }
        #endregion METHODS
    }
}

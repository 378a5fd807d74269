/*
 * Holds a node's child objects under struct keys, lets several keys point at one object, and
 * initializes each object lazily the first time it is read through the public lookups or
 * enumerators. Every public IDictionary mutator throws NotSupportedException, so contents change
 * only through the internal methods. Those methods stamp inserted values with their key,
 * collection and owner, and dispose values they drop. All access to the underlying map goes
 * through lockObject. A modify counter, bumped by the add paths and Rearrange, lets enumerators
 * detect such changes made after they started.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using ElnoVan;
using BRIROTO.BasicObjects;

namespace BRIROTO.DataModel
{
    /// <summary>
    /// TValue must derive from NodeCacheable because the collection writes CollectionKey,
    /// OwnerCollection and InternalOwner on each value and calls its initialize, move and dispose
    /// hooks. TKey is a struct, so a key is never null; it is boxed into CollectionKey and cast
    /// back on insert.
    /// </summary>
    public sealed class ObjectCollection<TKey, TValue> : 
        IDictionary<TKey, TValue>
        where TValue : NodeCacheable
        where TKey : struct
    {
        /// <summary>
        /// Guards m_objects and m_modifyIndex. Monitor locks are reentrant, so members like the
        /// indexer can call TryGetValue while already holding it. ValueCollection exposes this
        /// object as its SyncRoot.
        /// </summary>
        private object lockObject = new object();
        /// <summary>
        /// The NodeCacheable holding this collection. Add compares against Owner.Node, and removal
        /// calls Owner.ClearSubInitAmount, so it must be set before those run.
        /// </summary>
        internal NodeCacheable Owner { get; set; }
        private ProgressTask m_defaultTask = new ProgressTask(null, null);
        /// <summary>
        /// Each enumerator records this at start and throws once it differs.
        /// </summary>
        int m_modifyIndex;
        /// <summary>
        /// Keys use the default comparer and values are compared by reference, so two equal but
        /// distinct objects count as different values. One object may sit under a primary key plus
        /// secondary keys.
        /// </summary>
        private ManyToOneDictionary<TKey, TValue> m_objects;
        static log4net.ILog logger = log4net.LogManager.GetLogger(typeof(ObjectCollection<TKey,TValue>));

        [DebuggerStepThrough]
        internal ObjectCollection()
        {
            // Built before m_valueCollection, whose constructor captures this map's Values
            // collection.
            m_objects = new ManyToOneDictionary<TKey, TValue>(
                EqualityComparer<TKey>.Default,
                RefEqualityComparer<TValue>.Instance);
            m_valueCollection = new ValueCollection(this);
        }

        [DebuggerStepThrough]
        internal void Dispose(bool disposing)
        {
            // Only values whose initialization succeeded are disposed; the others are left as they
            // are.
            if (disposing)
            {
                lock (this.lockObject)
                {
                    if (m_objects != null)
                    {
                        foreach (var v in m_objects.Values)
                        {
                            if (v.InitResult.IsSuccess)
                                v.InternalDispose(disposing);
                        }
                    }
                    else
                    {
                        if (logger.IsErrorEnabled)
                            logger.Error("m_objects should not be null here!");
                    }
                }
            }
        }

        /// <summary>
        /// Passes a node-tree move on to every successfully initialized value, under the lock.
        /// </summary>
        internal void MovedInNodeTree()
        {
            lock (this.lockObject)
            {
                foreach (var v in m_objects.Values)
                {
                    if (v.InitResult.IsSuccess)
                        v.MovedInNodeTree();
                }
            }
        }

        /// <summary>
        /// Inserts values under the CollectionKey they already carry, with no validation and no
        /// BaseInitialize. A value whose CollectionKey is null or not a TKey makes the cast in
        /// Add_NoUpdate_Unlocked throw, leaving earlier values of the batch inserted.
        /// </summary>
        internal void AddRange_NoInitialize(IEnumerable<TValue> values)
        {
            lock (this.lockObject)
            {
                Interlocked.Increment(ref this.m_modifyIndex);
                foreach (TValue child in values)
                {
                    Add_NoChecks_Unlocked(child);
                }
            }
        }

        /// <summary>
        /// Like the overload above, but first stamps each value's CollectionKey from its pair.
        /// Values stay uninitialized until first read through TryGetValue, the indexer or an
        /// enumerator.
        /// </summary>
        internal void AddRange_NoInitialize(IEnumerable<KeyValuePair<TKey, TValue>> values)
        {
            lock (this.lockObject)
            {
                Interlocked.Increment(ref this.m_modifyIndex);
                foreach (var kvp in values)
                {
                    kvp.Value.CollectionKey = kvp.Key;
                    Add_NoChecks_Unlocked(kvp.Value);
                }
            }
        }

        /// <summary>
        /// Single-value form that also sets OwnerCollection; no duplicate or disposal checks run,
        /// and BaseInitialize is deferred.
        /// </summary>
        internal void Add_NoInitialize(TKey key, TValue value)
        {
            lock (this.lockObject)
            {
                value.CollectionKey = key;
                value.OwnerCollection = this;
                Interlocked.Increment(ref this.m_modifyIndex);
                Add_NoChecks_Unlocked(value);
            }
        }

        /// <summary>
        /// The dictionary interface is read-only for callers; contents change only through the
        /// internal methods.
        /// </summary>
        void IDictionary<TKey, TValue>.Add(TKey key, TValue value)
        {
            throw new NotSupportedException("Cannot add to object collection");
        }

        /// <summary>
        /// Checked add that rejects, in order: a null value, a key already present, a value already
        /// present by reference, a disposed value, and a value bound to another node. A value with
        /// no Node passes the node check without touching Owner.
        /// </summary>
        internal void Add(TKey key, TValue value)
        {
            lock (this.lockObject)
            {
                if (value == null)
                    throw new ArgumentNullException("value", "cannot add a null value");
                if (m_objects.ContainsKey(key))
                    throw new ArgumentException("adding duplicate key");
                if (m_objects.Values.Contains(value))
                    throw new ArgumentException("adding duplicate value");
                if (value.IsDisposed)
                    throw new ObjectDisposedException("value", "cannot add a disposed value");

                if (!object.ReferenceEquals(value.Node, null) && !object.ReferenceEquals(value.Node, this.Owner.Node))
                    throw new ArgumentException("value came from a different Node.");

                value.CollectionKey = key;
                value.OwnerCollection = this;
                Interlocked.Increment(ref this.m_modifyIndex);
                Add_NoChecks_Unlocked(value);
                // Initialization happens only after the value is in the map and stamped with key,
                // collection and owner, still under the lock.
                value.BaseInitialize();
            }
        }

        #region Add Privates
        /// <summary>
        /// Callers must hold lockObject and have set CollectionKey. Inserts the keys, then points
        /// the value's InternalOwner at this collection's Owner.
        /// </summary>
        private void Add_NoChecks_Unlocked(TValue value)
        {
            Add_NoUpdate_Unlocked(value);
            UpdateValueInfoForThisList_Unlocked(value);
        }
        private void Add_NoUpdate_Unlocked(TValue value)
        {
            // The primary key comes from the boxed CollectionKey. For a multi-key value every
            // secondary key is also mapped to the same object, so a lookup by any of them finds
            // it.
            m_objects.Add((TKey)value.CollectionKey, value);

            if (value is IMultiKeyEntry<TKey>)
            {
                foreach (var second in (value as IMultiKeyEntry<TKey>).SecondayKeys)
                {
                    m_objects.Add(second, value);
                }
            }
        }
        [DebuggerStepThrough]
        private void UpdateValueInfoForThisList_Unlocked(TValue value)
        {
            value.InternalOwner = Owner;
        }
        /// <summary>
        /// Disposes the value; a null value is ignored.
        /// </summary>
        private void ClearValueInfo(TValue value)
        {
            if (value == null) return;
            value.InternalDispose(true);
        }
        #endregion

        [DebuggerStepThrough]
        public bool ContainsKey(TKey key)
        {
            lock (this.lockObject)
            {
                return m_objects.ContainsKey(key);
            }
        }

        public ICollection<TKey> Keys
        {
            [DebuggerStepThrough]
            get 
            {
                lock (this.lockObject)
                {
                    return this.m_objects.Keys;
                }
            }
        }

        [DebuggerStepThrough]
        bool IDictionary<TKey, TValue>.Remove(TKey key)
        {
            throw new NotSupportedException("Cannot remove from object collection");
        }

        /// <summary>
        /// Looks the key up and removes the value found; an absent key returns false with no side
        /// effects.
        /// </summary>
        internal bool Remove(TKey key)
        {
            lock (this.lockObject)
            {
                TValue value;
                if (!m_objects.TryGetValue(key, out value))
                    return false;

                return PrivateRemove_NoChecks_Unlocked(value);
            }
        }

        /// <summary>
        /// Membership is checked by reference, since the map compares values with
        /// RefEqualityComparer.
        /// </summary>
        internal bool Remove(TValue value)
        {
            lock (this.lockObject)
            {
                if (!this.m_objects.Values.Contains(value))
                    return false;

                return PrivateRemove_NoChecks_Unlocked(value);
            }
        }

        /// <summary>
        /// Returns the map's own by-value removal result; only when it reports success is the
        /// owner's sub-initialization amount cleared.
        /// </summary>
        private bool PrivateRemove_NoChecks_Unlocked(TValue value)
        {
            ClearValueInfo(value);
            bool b = this.m_objects.Remove(value);
            if (b)
            {
                value.InternalDispose(true);
                Owner.ClearSubInitAmount();
            }
            return b;
        }

        [DebuggerStepThrough]
        public bool TryGetValue_NoInitialize(TKey key, out TValue value)
        {
            lock (this.lockObject)
            {
                return this.m_objects.TryGetValue(key, out value);
            }
        }

        /// <summary>
        /// Lazy-initializing lookup: a found value with InitAmount 0 is initialized before it is
        /// returned, and any non-zero amount is returned as is. The initialization runs while
        /// lockObject is held.
        /// </summary>
        public bool TryGetValue(TKey key, out TValue value)
        {
            lock (this.lockObject)
            {
                if (!m_objects.TryGetValue(key, out value))
                    return false;

                if (value.InitResult.InitAmount != 0)
                    return true;

                value.BaseInitialize();
                return true;
            }
        }

        /// <summary>
        /// Live view of the stored values; reading it initializes nothing.
        /// </summary>
        public ICollection<TValue> Values_NoInitialize
        {
            [DebuggerStepThrough]
            get
            {
                lock (this.lockObject)
                {
                    return this.m_objects.Values;
                }
            }
        }

        #region Values
        /// <summary>
        /// Created once in the constructor and handed out by Values; its reads initialize values as
        /// they go.
        /// </summary>
        volatile ValueCollection m_valueCollection;

        public ICollection<TValue> Values
        {
            [DebuggerStepThrough]
            get
            {
                lock (this.lockObject)
                {
                    return this.m_valueCollection;
                }
            }
        }
        #endregion

        TValue IDictionary<TKey, TValue>.this[TKey key]
        {
            [DebuggerStepThrough]
            get
            {
                return this[key];
            }
            [DebuggerStepThrough]
            set
            {
                throw new NotSupportedException("Cannot set data in this object collection");
            }
        }

        /// <summary>
        /// Unlike Dictionary, a missing key raises ArgumentOutOfRangeException rather than
        /// KeyNotFoundException; a found value is initialized through TryGetValue.
        /// </summary>
        public TValue this[TKey key]
        {
            [DebuggerStepThrough]
            get
            {
                lock (this.lockObject)
                {
                    TValue val;
                    bool b = TryGetValue(key, out val);
                    if (b == false)
                        throw new ArgumentOutOfRangeException("index does not exist in collection");

                    return val;
                }
            }
        }

        /// <summary>
        /// Replaces whatever sits at key with value, or only removes it when value is null. A value
        /// already owned by this collection's Owner is a no-op under the same key and an error
        /// under another. A value owned elsewhere is rejected. Otherwise the new value goes through
        /// the checked Add and is initialized.
        /// </summary>
        internal void SetAt(TKey key, TValue value)
        {
            lock (this.lockObject)
            {
                if (value != null)
                {
                    if (object.ReferenceEquals(value.Owner, this.Owner))
                    {
                        if (key.Equals(value.CollectionKey))
                            return;
                        else
                            throw new ArgumentException("value is already in this object collection");
                    }
                    else if (!object.ReferenceEquals(value.Owner, null))
                        throw new ArgumentException("value is already a member of a different collection");
                }

                Remove(key);
                if (value != null)
                    Add(key, value);
            }
        }

        /// <summary>
        /// Moves, swaps, inserts and clears entries in one locked pass from target (key, value)
        /// pairs. newLocations is enumerated twice, so it must yield the same pairs both times.
        /// Every pair is validated before contents change. A displaced value is scheduled for
        /// disposal, unscheduled if placed elsewhere in the batch. Example: {1:X, 2:Y} with
        /// (1,Y),(2,X) schedules X, removes keys 1 and 2, puts Y at 1 and X at 2, unschedules X,
        /// disposes nothing.
        /// </summary>
        internal void Rearrange(IEnumerable<KeyValuePair<TKey, TValue>> newLocations)
        {
            lock (this.lockObject)
            {
                Interlocked.Increment(ref this.m_modifyIndex);
                TValue oldVal;
                

                TKey oldKeyAtNew;
                HashSet<TValue> toBeDeleted;
                HashSet<ObjectCollection<TKey, TValue>> listsToRebalance;

                oldKeyAtNew = default(TKey);
                listsToRebalance = new HashSet<ObjectCollection<TKey, TValue>>();
                toBeDeleted = new HashSet<TValue>(RefEqualityComparer<TValue>.Instance);

                //argument checks
                foreach (var vn in newLocations)
                {
                    // A null value in a pair means clear that key; a value with no Node is
                    // allowed.
                    if (!object.ReferenceEquals(vn.Value, null))
                    {
                        if (vn.Value.IsDisposed) throw new ArgumentException("Cannot adjust disposed NodeCacheable objects");
                        if (!object.ReferenceEquals(vn.Value.Node, this.Owner.Node))
                            if (!object.ReferenceEquals(vn.Value.Node, null))
                                throw new ArgumentException("Cannot adjust NodeCacheable from a different Node.");
                    }
                }

                foreach(var vn in newLocations)
                {
                    //if valId exists in current list
                    this.m_objects.TryGetValue(vn.Key, out oldVal);
                    // A miss leaves oldVal null, so no value from an earlier pair carries over; a
                    // pair that restates the current entry is skipped.
                    if (!object.ReferenceEquals(oldVal, vn.Value))
                    {
                        if (!object.ReferenceEquals(oldVal, null))
                        {
                            //remove oldVal from this.m_objects
                            toBeDeleted.Add(oldVal);
                            m_objects.Remove(vn.Key);
                            listsToRebalance.Add(this);
                        }

                        //if vn.Value is not null
                        ObjectCollection<TKey, TValue> oldList;
                        // The value's previous collection and key are read from its stamps; a
                        // value never placed anywhere has a null CollectionKey and is treated as
                        // new.
                        if (vn.Value != null && vn.Value.CollectionKey != null)
                        {
                            oldKeyAtNew = (TKey)vn.Value.CollectionKey;

                            oldList = vn.Value.OwnerCollection as ObjectCollection<TKey, TValue>;
                        }
                        else
                        {
                            oldList = null;
                        }

                        TValue rOldVal;
                        // The value leaves its old collection only if that collection still holds
                        // this exact object at the old key. In the swap example, key 1 already
                        // holds Y when X is placed, so nothing is removed there.
                        if (!object.ReferenceEquals(oldList, null) && 
                            oldList.m_objects.TryGetValue(oldKeyAtNew, out rOldVal) &&
                            object.ReferenceEquals(rOldVal, vn.Value) )
                        {
                            //- remove from oldList, 
                            oldList.m_objects.Remove(oldKeyAtNew);
                            
                            //- schedule oldList for rebalance
                            listsToRebalance.Add(oldList);
                        }

                        //if newVal is not null
                        if (!object.ReferenceEquals(vn.Value, null))
                        {
                            //add to this.m_objects
                            //set vn.OwningList, vn.OwningValKey

                            vn.Value.CollectionKey = vn.Key;
                            // Restamp and insert here, then drop the value from the disposal set
                            // in case an earlier pair displaced it.
                            vn.Value.OwnerCollection = this;
                            Add_NoChecks_Unlocked(vn.Value);
                            toBeDeleted.Remove(vn.Value);

                            // A value that came from a collection is told it moved; a value from
                            // no collection is initialized instead.
                            if (!object.ReferenceEquals(oldList, null))
                            {
                                vn.Value.MovedInNodeTree();
                            }
                            else
                            {
                                vn.Value.BaseInitialize();
                            }
                        }
                    }
                }

                //foreach toBeDeleted
                foreach (var v in toBeDeleted)
                {
                    // Values displaced and not re-placed anywhere in the batch are disposed.
                    ClearValueInfo(v);
                }
            }
        }

        #region ICollection<KeyValuePair<TKey,TValue>> Members

        [DebuggerStepThrough]
        void ICollection<KeyValuePair<TKey, TValue>>.Add(KeyValuePair<TKey, TValue> item)
        {
            throw new NotSupportedException("Cannot add to object collection");
        }

        void ICollection<KeyValuePair<TKey, TValue>>.Clear()
        {
            throw new NotSupportedException("Cannot clear object collection");
        }

        /// <summary>
        /// Disposes every value, then empties the map.
        /// </summary>
        internal void Clear()
        {
            lock (this.lockObject)
            {
                foreach (TValue value in m_objects.Values)
                {
                    ClearValueInfo(value);
                }
                m_objects.Clear();
            }
        }

        /// <summary>
        /// Goes through TryGetValue, so a found value is initialized as a side effect; the match is
        /// by reference.
        /// </summary>
        bool ICollection<KeyValuePair<TKey, TValue>>.Contains(KeyValuePair<TKey, TValue> item)
        {
            lock (this.lockObject)
            {
                TValue val;
                if (!TryGetValue(item.Key, out val))
                    return false;

                return object.ReferenceEquals(val, item.Value);
            }
        }

        void ICollection<KeyValuePair<TKey, TValue>>.CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            lock (this.lockObject)
            {
                // Enumerating Values runs ValueCollection's enumerator, which initializes every
                // value before the pairs are copied.
                foreach (var v in Values)
                { }
                (m_objects as ICollection<KeyValuePair<TKey, TValue>>).CopyTo(array, arrayIndex);
            }
        }

        public int Count
        {
            [DebuggerStepThrough]
            get 
            {
                lock (this.lockObject)
                {
                    return this.m_objects.Count;
                }
            }
        }

        /// <summary>
        /// Reported read-only because every public mutator throws.
        /// </summary>
        public bool IsReadOnly
        {
            [DebuggerStepThrough]
            get { return true; }
        }

        bool ICollection<KeyValuePair<TKey, TValue>>.Remove(KeyValuePair<TKey, TValue> item)
        {
            throw new NotSupportedException("Cannot remove from object collection");
        }

        #endregion

        #region IEnumerable<KeyValuePair<TKey,TValue>> Members

        /// <summary>
        /// Walks the map outside the lock, taking it per element only to check the modify counter
        /// and copy the pair. BaseInitialize runs after the lock is released and before the pair is
        /// yielded, on every element whatever its init state.
        /// </summary>
        [DebuggerStepThrough]
        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            int beginModifyIndex = this.m_modifyIndex;
            foreach (var tual in m_objects)
            {
                KeyValuePair<TKey, TValue> retBuf;
                lock (this.lockObject)
                {
                    if (beginModifyIndex != this.m_modifyIndex)
                        throw new InvalidOperationException("Collection modified");

                    retBuf = tual;
                }
                retBuf.Value.BaseInitialize();
                yield return retBuf;
            }
        }

        #endregion

        #region IEnumerable Members

        [DebuggerStepThrough]
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        #endregion

        [DebuggerStepThrough]
        class ValueCollection : ICollection<TValue>, ICollection
        {
            internal ValueCollection(ObjectCollection<TKey, TValue> owner)
            {
                m_owner = owner;
                // Keeps the owner's live Values collection, so later changes to the map show
                // through.
                m_objects = m_owner.m_objects.Values;
            }

            #region ICollection<T> Members

            void ICollection<TValue>.Add(TValue item)
            {
                throw new NotSupportedException();
            }

            void ICollection<TValue>.Clear()
            {
                throw new NotSupportedException();
            }

            public bool Contains(TValue item)
            {
                lock (m_owner.lockObject)
                {
                    return m_objects.Contains(item);
                }
            }

            /// <summary>
            /// Initializes every value, whatever its state, then copies them.
            /// </summary>
            public void CopyTo(TValue[] array, int arrayIndex)
            {
                lock (m_owner.lockObject)
                {
                    foreach (var v in m_objects)
                    { v.BaseInitialize(); }
                    m_objects.CopyTo(array, arrayIndex);
                }
            }

            public int Count
            {
                [DebuggerStepThrough]
                get { return m_owner.Count; }
            }

            public bool IsReadOnly
            {
                [DebuggerStepThrough]
                get { return true; }
            }

            bool ICollection<TValue>.Remove(TValue item)
            {
                throw new NotSupportedException();
            }

            #endregion

            #region IEnumerable<T> Members

            public IEnumerator<TValue> GetEnumerator()
            {
                int beginModifyIndex = m_owner.m_modifyIndex;
                foreach (var tual in m_objects)
                {
                    TValue retBuf;
                    lock (m_owner.lockObject)
                    {
                        if (beginModifyIndex != m_owner.m_modifyIndex)
                            throw new InvalidOperationException("Collection modified");

                        // Each yielded value is re-read from the owner's map by its CollectionKey,
                        // so the object currently stored at that key is returned.
                        retBuf = m_owner.m_objects[(TKey)tual.CollectionKey];
                    }
                    retBuf.BaseInitialize();
                    yield return retBuf;
                }
            }

            #endregion

            #region IEnumerable Members

            IEnumerator IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }

            #endregion

            #region ICollection Members

            /// <summary>
            /// Non-generic copy initializes only values whose InitAmount is still 0.
            /// </summary>
            public void CopyTo(Array array, int index)
            {
                lock (m_owner.lockObject)
                {
                    foreach (var v in m_objects)
                    {
                        if (v.InitResult.InitAmount == 0)
                        { v.BaseInitialize(); }    
                    }
                    (m_objects as ICollection).CopyTo(array, index);
                }
            }

            bool ICollection.IsSynchronized
            {
                [DebuggerStepThrough]
                get { return true; }
            }

            /// <summary>
            /// Returns the owner's lock, so external code locking SyncRoot serializes with the
            /// collection itself.
            /// </summary>
            object ICollection.SyncRoot
            {
                [DebuggerStepThrough]
                get { return m_owner.lockObject; }
            }
            #endregion

            private ICollection<TValue> m_objects;
            private ObjectCollection<TKey, TValue> m_owner;
        }
    }
}

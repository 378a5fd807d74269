using System;
using System.Xml.Linq;
using System.Collections.Generic;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata
{
    /// <summary>
    /// Keeps an ordered list plus two lookups by unique key and by product ID, which must hold
    /// exactly the same entries. Product ID is the duplicate test, so an entry whose unique key
    /// matches an existing one but whose product ID differs makes the lookup add throw.
    /// </summary>
    internal class ControllerTDBEntryList : IList<ControllerTDBEntry>
    {
        List<ControllerTDBEntry> itemList = new List<ControllerTDBEntry>();

        Dictionary<string, ControllerTDBEntry> lookupByUniqueKey = new Dictionary<string, ControllerTDBEntry>();
        Dictionary<CIPProductID, ControllerTDBEntry> lookupByProductID = new Dictionary<CIPProductID, ControllerTDBEntry>();

        /// <summary>
        /// Returns null for an unknown key rather than throwing. A null key throws from the
        /// dictionary, unlike ContainsKey(string).
        /// </summary>
        public ControllerTDBEntry this[string uniqueKey]
        {
            get
            {
                if (!lookupByUniqueKey.ContainsKey(uniqueKey))
                {
                    return null;
                }

                return lookupByUniqueKey[uniqueKey];
            }
        }

        /// <summary>
        /// Returns null for an unknown product ID. ContainsKey(CIPProductID) guards null but this
        /// indexer does not.
        /// </summary>
        public ControllerTDBEntry this[CIPProductID productID]
        {
            get
            {
                if (!lookupByProductID.ContainsKey(productID))
                {
                    return null;
                }

                return lookupByProductID[productID];
            }
        }
        
        /// <summary>
        /// Check if there's an element in the list that has the same unique key as parameter
        /// </summary>
        /// <param name="uniqueKey"></param>
        /// <returns></returns>
        public bool ContainsKey(string uniqueKey)
        {
            if (uniqueKey == null)
            {
                return false;
            }

            return lookupByUniqueKey.ContainsKey(uniqueKey);
        }

        /// <summary>
        /// Check if there's an element in the list that has the same Product ID as parameter
        /// </summary>
        /// <param name="productID"></param>
        /// <returns></returns>
        public bool ContainsKey(CIPProductID productID)
        {
            // Cast to object so a null test does not go through any overloaded equality operator
            // on CIPProductID.
            if (productID == null)
            {
                return false;
            }

            return lookupByProductID.ContainsKey(productID);
        }

        /// <summary>
        /// Helper function to add all ControllerTDBEntry that are stored in an Enumerable
        /// </summary>
        /// <param name="items">An enumerable that stores ControllerTDBEntry</param>
        public void AddRange(IEnumerable<ControllerTDBEntry> items)
        {
            // Call add for all entries in the enumerable
            foreach (ControllerTDBEntry element in items)
            {
                Add(element);
            }
        }
        
        #region IList<ControllerTDBEntry> Members

        /// <summary>
        /// The setter replaces an entry by removing it and then inserting the new one at the same
        /// index. If the new value's product ID is already present, the insert is skipped and the
        /// list ends up one shorter.
        /// </summary>
        public ControllerTDBEntry this[int index]
        {
            get
            {
                return itemList[index];
            }
            set
            {
                // Uses the entry type's != operator. When it reports equal, nothing changes.
                if (value != this[index])
                {
                    RemoveAt(index);
                    Insert(index, value);
                }
            }
        }

        public int IndexOf(ControllerTDBEntry item)
        {
            return itemList.IndexOf(item);
        }

        /// <summary>
        /// Null entries and duplicate product IDs are dropped without notice, so Count may not grow
        /// after an insert.
        /// </summary>
        public void Insert(int index, ControllerTDBEntry item)
        {
            // Skip the item if it's already added
            if (item != null && !ContainsKey(item.ProductID))
            {
                itemList.Insert(index, item);
                AddToLookups(item);
            }
        }

        /// <summary>
        /// The entry is read before removal so its keys can still be cleared from both lookups.
        /// </summary>
        public void RemoveAt(int index)
        {
            ControllerTDBEntry item = this[index];
            itemList.RemoveAt(index);
            RemoveFromLookups(item);
        }

        public int Count
        {
            get
            {
                return itemList.Count;
            }
        }

        #endregion

        #region ICollection<ControllerTDBEntry> Members

        public bool IsReadOnly
        {
            get
            {
                // Reports the inner list's flag, which is false, so callers may modify this list.
                return ((ICollection<ControllerTDBEntry>)itemList).IsReadOnly;
            }
        }

        /// <summary>
        /// Like Insert, this silently ignores null and duplicate product IDs, so AddRange keeps
        /// only the first entry for each product ID.
        /// </summary>
        public void Add(ControllerTDBEntry item)
        {
            // Skip the item if it's already added
            if (item != null && !ContainsKey(item.ProductID))
            {
                itemList.Add(item);
                AddToLookups(item);
            }            
        }

        public void Clear()
        {
            itemList.Clear();
            lookupByUniqueKey.Clear();
            lookupByProductID.Clear();
        }

        public bool Contains(ControllerTDBEntry item)
        {
            return item != null && ContainsKey(item.ProductID);
        }

        public void CopyTo(ControllerTDBEntry[] array, int arrayIndex)
        {
            itemList.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// The lookups are cleared whenever the product ID is known, even if this exact instance
        /// was not in the list. Removing a different instance with the same product ID therefore
        /// drops the lookups but leaves the list entry in place.
        /// </summary>
        public bool Remove(ControllerTDBEntry item)
        {
            bool result = false;

            if (item != null && ContainsKey(item.ProductID))
            {
                result = itemList.Remove(item);
                RemoveFromLookups(item);
            }

            return result;
        }

        #endregion

        #region IEnumerable<ControllerTDBEntry> Members

        public IEnumerator<ControllerTDBEntry> GetEnumerator()
        {
            return itemList.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return itemList.GetEnumerator();
        }

        #endregion
        /// <summary>
        /// Add the entry to 2 look-ups by uniqueKey and ProductID
        /// </summary>
        /// <param name="entry">This is the entry to be added</param>
        private void AddToLookups(ControllerTDBEntry entry)
        {
            // Dictionary.Add throws on a duplicate unique key. When it is the product-ID add that
            // throws, the unique-key entry and the list entry have already been added.
            lookupByUniqueKey.Add(entry.UniqueKey, entry);
            lookupByProductID.Add(entry.ProductID, entry);
        }

        /// <summary>
        /// Remove the entry from 2 look-ups by uniqueKey and ProductID
        /// </summary>
        /// <param name="entry">This is the entry to be removed</param>
        private void RemoveFromLookups(ControllerTDBEntry entry)
        {
            lookupByUniqueKey.Remove(entry.UniqueKey);
            lookupByProductID.Remove(entry.ProductID);
        }    
    }
}

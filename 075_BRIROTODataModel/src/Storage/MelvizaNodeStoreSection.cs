using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ElnoVan;

namespace BRIROTO.DataModel.Storage
{
    /// <summary>
    /// This class represents the data for a particular node.  It contains the node header as well as the list of modules.  Contrast
    /// this with the AllData which contains everything, including all of the files.  This class holds a list of module
    /// stores sections. 
    /// 
    /// This class is how the NodeCache requests updated structures for a node.
    /// </summary>
    public class MelvizaNodeStoreSection : MelvizaStoreSection
    {
        /// <summary>
        /// Represents the individual store structure for each module in the node.  It contains the full
        /// configuration
        /// </summary>
        public IList<MelvizaModuleStoreSection> Modules { get; private set; }

        /// <summary>
        /// General header portion of the store
        /// </summary>
        public override MelvizaStore Header
        {
            get
            {
                return base.Header;    
            }
            set
            {
                // Only a node header may be stored here; NodeHeader casts Header without a type
                // check and depends on this guard.
                if (!(value is MelvizaNodeStore))
                    throw new ArgumentException("Header must be MelvizaNodeStore");
                base.Header = value;
            }
        }

        /// <summary>
        /// Allows a node storage file to be updated
        /// </summary>
        public override DateTime UtcTimeStamp
        {
            get
            {
                return base.UtcTimeStamp;
            }
            set
            {
                // The node stamp is set first, then pushed to every module, so all sections of one
                // node share one time stamp.
                base.UtcTimeStamp = value;
                // Modules must never be null here; the list-taking constructor stores whatever it
                // is given, so a null list makes this loop throw.
                foreach (MelvizaModuleStoreSection module in Modules)
                    module.UtcTimeStamp = value;
            }
        }

        /// <summary>
        /// Simplified accessor of header as a node header
        /// </summary>
        public MelvizaNodeStore NodeHeader { get { return (MelvizaNodeStore)Header; } }

        /// <summary>
        /// Constructor for an empty NodeStore
        /// </summary>
        public MelvizaNodeStoreSection()
        {
            // An empty node starts with an empty, writable list so modules can be added right
            // away.
            Modules = new List<MelvizaModuleStoreSection>();
        }

        /// <summary>
        /// Constructor for a NodeStore with data
        /// </summary>
        /// <param name="moduleData"></param>
        public MelvizaNodeStoreSection(IList<MelvizaModuleStoreSection> moduleData)
        {
            // The caller's list is kept as is, not copied, so later changes to it show up in this
            // node.
            Modules = moduleData;
        }

        /// <summary>
        /// Returns the hashcode for the file structure - not the file itself.
        /// </summary>
        /// <returns>Encoded 32-bit hashcode</returns>
        public override int GetHashCode()
        {
            // The modules are folded into the base hash, so two nodes whose headers match but
            // whose modules differ hash differently.
            return IntHashAlgorithm.GetHashCode(Modules.Cast<object>().ToArray(), base.GetHashCode()); 
        }

        /// <summary>
        /// Compares two files' contents
        /// </summary>
        /// <param name="other">Structure to compare to</param>
        /// <returns>True only if equal</returns>
        public override bool Equals(MelvizaStoreSection other)
        {
            // The base check is assumed to reject sections of another type, since the cast below
            // throws on anything that isn't a node section.
            if (!base.Equals(other))
                return false;
            MelvizaNodeStoreSection cOther = (MelvizaNodeStoreSection)other;
            // A different module count means the nodes differ; checking it first also keeps the
            // indexed loop in range.
            if (Modules.Count != cOther.Modules.Count)
                return false;
            for (int loop = 0; loop < Modules.Count; loop++)
            {
                MelvizaModuleStoreSection one = Modules[loop];
                MelvizaModuleStoreSection two = cOther.Modules[loop];
                // They have to be in the same order to make sense, so we use this and not SequenceEquals
                if (!one.ModuleHeader.NodePath.ArrayEquals(two.ModuleHeader.NodePath))
                    return false;
                // This validates the file names are correct and the files are equal
                if (!one.Equals(two))
                    return false;
            }
            // Only reached when the headers match and every module matches by position, so two
            // empty module lists are equal.
            return true;
        }
    }

    /// <summary>
    /// Contains a list of <see cref="MelvizaModuleStoreSection"/>s which represents a node's data.  But also
    /// internally updates the MelvizaModuleStoreSection's UtcTimeStamp during an Add, Insert, or a set of 
    /// the indexer.
    /// </summary>
    internal class NodeStoreList : IList<MelvizaModuleStoreSection>
    {
        /// <summary>
        /// The owner's UtcTimeStamp is copied onto each module as it enters the list.
        /// </summary>
        private MelvizaNodeStore m_owner;
        private List<MelvizaModuleStoreSection> m_list;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="owner">Owner that has the primary UtcTimeStamp</param>
        public NodeStoreList(MelvizaNodeStore owner)
        {
            m_owner = owner;
            m_list = new List<MelvizaModuleStoreSection>();
        }

        /// <summary>
        /// Constructor that immediately populates the list
        /// </summary>
        /// <param name="owner">Owner that has the primary UtcTimeStamp</param>
        /// <param name="list">List of items to add to this class</param>
        public NodeStoreList(MelvizaNodeStore owner, IList<MelvizaModuleStoreSection> list)
        {
            m_owner = owner;
            // The given items are copied into a new list but keep their own time stamps; only
            // later Add, Insert and set calls restamp.
            m_list = new List<MelvizaModuleStoreSection>(list);
        }

        /// <summary>
        /// Calls the underling list
        /// </summary>
        /// <param name="item">item to search for</param>
        /// <returns>index of item or -1 if not found</returns>
        public int IndexOf(MelvizaModuleStoreSection item)
        {
            return m_list.IndexOf(item);
        }
        
        /// <summary>
        /// Updates the item's time stamp then inserts the item at the index.
        /// </summary>
        /// <param name="index">Index to insert at</param>
        /// <param name="item">Item to insert</param>
        public void Insert(int index, MelvizaModuleStoreSection item)
        {
            // The stamp is set before inserting, so a null item throws here and the list is left
            // unchanged.
            item.UtcTimeStamp = m_owner.UtcTimeStamp;
            m_list.Insert(index, item);
        }

        /// <summary>
        /// Calls the underling list
        /// </summary>
        /// <param name="index">Index to remove at</param>
        public void RemoveAt(int index)
        {
            m_list.RemoveAt(index);
        }

        /// <summary>
        /// Calls the underling list, but updates the UtcTimeStamp on set.
        /// </summary>
        /// <param name="index">Index to get/set</param>
        /// <returns>Items in that position</returns>
        public MelvizaModuleStoreSection this[int index]
        {
            get { return m_list[index]; }
            set
            {
                // A replaced module takes the owner's stamp, just as Add and Insert do.
                value.UtcTimeStamp = m_owner.UtcTimeStamp;
                m_list[index] = value;
            }
        }

        /// <summary>
        /// Updates the item's time stamp then adds the item to the list
        /// </summary>
        /// <param name="item">Item to add</param>
        public void Add(MelvizaModuleStoreSection item)
        {
            item.UtcTimeStamp = m_owner.UtcTimeStamp;
            m_list.Add(item);
        }

        /// <summary>
        /// Calls the underlying list
        /// </summary>
        public void Clear()
        {
            m_list.Clear();
        }

        /// <summary>
        /// Calls the underlying list
        /// </summary>
        /// <param name="item">item to search for</param>
        /// <returns>if item was found or not</returns>
        public bool Contains(MelvizaModuleStoreSection item)
        {
            return m_list.Contains(item);
        }

        /// <summary>
        /// Calls the underlying list
        /// </summary>
        /// <param name="array">Array to copy to</param>
        /// <param name="arrayIndex">Index in array to start copy</param>
        public void CopyTo(MelvizaModuleStoreSection[] array, int arrayIndex)
        {
            m_list.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Calls the underlying list
        /// </summary>
        public int Count
        {
            get { return m_list.Count; }
        }

        /// <summary>
        /// Always false - the list can be modified
        /// </summary>
        public bool IsReadOnly
        {
            get { return false; }
        }

        /// <summary>
        /// Calls the underlying list
        /// </summary>
        /// <param name="item">Item to remove</param>
        public bool Remove(MelvizaModuleStoreSection item)
        {
            return m_list.Remove(item);
        }

        /// <summary>
        /// Enumerator for the list
        /// </summary>
        /// <returns>List enumerator</returns>
        public IEnumerator<MelvizaModuleStoreSection> GetEnumerator()
        {
            return m_list.GetEnumerator();
        }

        /// <summary>
        /// Old enumerator for the list
        /// </summary>
        /// <returns>List enumerator</returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return m_list.GetEnumerator();
        }
    }
}

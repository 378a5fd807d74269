/*
 * Base for a collection of network nodes, whose self-referencing generic constraints pair each
 * network type with exactly one node type. Subclasses supply the count, copying, synchronization
 * members and typed enumeration. The non-generic enumerator forwards to the typed one.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace BRIROTO.DataModel
{
    [System.Diagnostics.DebuggerStepThrough]
    public abstract class Network<NodeType, NetworkType> : CacheableObject, ICollection, IEnumerable<NodeType>
        where NodeType : NetworkNode<NodeType, NetworkType>
        where NetworkType : Network<NodeType, NetworkType>
    {
        public abstract void CopyTo(Array array, int arrayIndex);
        public abstract int Count { get; }
        public abstract bool IsSynchronized { get; }
        public abstract object SyncRoot { get; }

        public abstract IEnumerator<NodeType> GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}

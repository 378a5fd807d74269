/*
 * Holds a tree node's children in a dictionary keyed by TKey and exposes it through two dictionary
 * views. The TValue view wraps each added value in a new child NodeTree under Owner. The NodeTree
 * view attaches existing nodes, which SetNewParent detaches from any former parent and relevels
 * along with their subtrees. Most mutating members first call Owner.IncrementModification, which
 * bumps the count on Owner and every ancestor, so an enumeration started on any of them throws on
 * its next step. NodeTreeValues gives a read-only live view of the child values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace ElnoVan
{
	[Serializable]
	public class NodeCollection<TKey, TValue> :
		IDictionary<TKey, TValue>,
		IDictionary<TKey, NodeTree<TKey, TValue>>
	{
		/// <summary>
		/// Built once in the constructor and returned by both Values properties, so every caller
		/// shares one view.
		/// </summary>
		private NodeTreeValues m_valueCollection;

		internal Dictionary<TKey, NodeTree<TKey, TValue>> InternalValues { get; private set; }

		public NodeTree<TKey, TValue> Owner { get; private set; }

		internal NodeCollection(NodeTree<TKey, TValue> owner)
		{
			// Must be assigned before the values view is built, since the NodeTreeValues
			// constructor reads InternalValues.Values.
			InternalValues = new Dictionary<TKey, NodeTree<TKey, TValue>>();
			Owner = owner;
			m_valueCollection = new NodeTreeValues(this);	// Created at this point to improve
															// performance, since it will never be
															// null.
		}

		#region IDictionary<TKey,TValue> Members

		public void Add(TKey key, TValue value)
		{
			// The count is bumped before the insert, so a duplicate key throws ArgumentException
			// from Dictionary.Add after enumerations are already invalidated.
			Owner.IncrementModification();
			InternalValues.Add(key, new NodeTree<TKey, TValue>(value, Owner, key));
		}

		public bool ContainsKey(TKey key)
		{
			return InternalValues.ContainsKey(key);
		}

		public ICollection<TKey> Keys
		{
			get { return InternalValues.Keys; }
		}

		/// <summary>
		/// SetNewParent calls this on a moving node's old parent, so it only drops the entry and
		/// leaves the node's own links to that caller; the count is bumped even when the key is
		/// absent.
		/// </summary>
		public bool Remove(TKey key)
		{
			Owner.IncrementModification();
			return InternalValues.Remove(key);
		}

		public bool TryGetValue(TKey key, out TValue value)
		{
			// Unwraps the stored node, returning its Value rather than the node.
			NodeTree<TKey, TValue> tempVal;
			if (InternalValues.TryGetValue(key, out tempVal))
			{
				value = tempVal.Value;
				return true;
			}

			value = default(TValue);
			return false;
		}

		public NodeTreeValues Values
		{
			get { return m_valueCollection; }
		}

		public TValue this[TKey key]
		{
			get { return InternalValues[key].Value; }
			// An existing key keeps its node, so children and level survive and only Value
			// changes; a new key gets a fresh child node. The count is bumped in both cases.
			set
			{
				Owner.IncrementModification();
				if (InternalValues.ContainsKey(key))
					InternalValues[key].Value = value;
				else
					InternalValues[key] = new NodeTree<TKey, TValue>(value, Owner, key);
			}
		}

		ICollection<TValue> IDictionary<TKey, TValue>.Values
		{
			get { return m_valueCollection; }
		}

		#endregion

		#region ICollection<KeyValuePair<TKey,TValue>> Members

		public void Add(KeyValuePair<TKey, TValue> item)
		{
			Owner.IncrementModification();
			InternalValues.Add(item.Key, new NodeTree<TKey, TValue>(item.Value, Owner, item.Key));
		}

		/// <summary>
		/// A pair matches only when the key exists and its node's Value is equal by object.Equals,
		/// so a null value matches null.
		/// </summary>
		public bool Contains(KeyValuePair<TKey, TValue> item)
		{
			NodeTree<TKey, TValue> tempVal;
			if (!InternalValues.TryGetValue(item.Key, out tempVal))
				return false;

			if (!object.Equals(tempVal.Value, item.Value))
				return false;

			return true;
		}

		/// <summary>
		/// Pairs are rebuilt from each node's Key and Value; an array too short throws
		/// IndexOutOfRangeException partway through.
		/// </summary>
		public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
		{
			foreach (var node in InternalValues.Values)
				array[arrayIndex++] = new KeyValuePair<TKey, TValue>(node.Key, node.Value);
		}

		public bool Remove(KeyValuePair<TKey, TValue> item)
		{
			NodeTree<TKey, TValue> tempVal;
			if (!InternalValues.TryGetValue(item.Key, out tempVal))
				return false;

			if (!object.Equals(tempVal.Value, item.Value))
				return false;

			Owner.IncrementModification();
			// Detaching gives the node a null parent and makes it its own root, so it becomes a
			// standalone tree at level 0 with its descendants relevelled; SetNewParent also
			// removes the entry through Owner's Remove(TKey).
			tempVal.SetNewParent(null, tempVal);
			InternalValues.Remove(item.Key);
			return true;
		}

		#endregion

		#region IEnumerable<KeyValuePair<TKey,TValue>> Members

		/// <summary>
		/// Walks the underlying dictionary, so adding or removing children mid-iteration makes the
		/// dictionary enumerator throw.
		/// </summary>
		public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
		{
			var tempEnum = InternalValues.GetEnumerator();
			while (tempEnum.MoveNext())
			{
				var key = tempEnum.Current.Key;
				var ret = new KeyValuePair<TKey, TValue>(key, tempEnum.Current.Value.Value);
				yield return ret;
			}
			tempEnum.Dispose();
		}

		#endregion

		#region IDictionary<TKey,NodeTree<TKey,TValue>> Members

		/// <summary>
		/// The node's own Key must equal the dictionary key, because SetNewParent later removes the
		/// node from its parent by Key; a mismatch throws before anything changes.
		/// </summary>
		void IDictionary<TKey, NodeTree<TKey, TValue>>.Add(TKey key, NodeTree<TKey, TValue> value)
		{
			if (!object.Equals(key, value.Key))
				throw new ArgumentOutOfRangeException("value's key must be the same as the provided key");

			Owner.IncrementModification();
			InternalValues.Add(key, value);
			// Inserted first, then attached: SetNewParent removes the node from any previous
			// parent, throws ArgumentException if the node is Owner or one of Owner's ancestors,
			// and relevels the subtree.
			value.SetNewParent(Owner, Owner.Root);
		}

		/// <summary>
		/// Keys the node by its own Key, so no mismatch check is needed.
		/// </summary>
		public void Add(NodeTree<TKey, TValue> value)
		{
			Owner.IncrementModification();
			InternalValues.Add(value.Key, value);
			value.SetNewParent(Owner, Owner.Root);
		}

		public bool TryGetValue(TKey key, out NodeTree<TKey, TValue> value)
		{
			return InternalValues.TryGetValue(key, out value);
		}

		ICollection<NodeTree<TKey, TValue>> IDictionary<TKey, NodeTree<TKey, TValue>>.Values
		{
			get { return InternalValues.Values; }
		}

		NodeTree<TKey, TValue> IDictionary<TKey, NodeTree<TKey, TValue>>.this[TKey key]
		{
			get { return InternalValues[key]; }
			set
			{
				if (!object.Equals(key, value.Key))
					throw new ArgumentOutOfRangeException("value's key must be the same as the provided key");

				Owner.IncrementModification();
				InternalValues[key] = value;
				value.SetNewParent(Owner, Owner.Root);
			}
		}

		#endregion

		#region ICollection<KeyValuePair<TKey,NodeTree<TKey,TValue>>> Members

		public void Add(KeyValuePair<TKey, NodeTree<TKey, TValue>> item)
		{
			if (!object.Equals(item.Key, item.Value.Key))
				throw new ArgumentOutOfRangeException("value's key must be the same as the provided key");

			Owner.IncrementModification();
			InternalValues.Add(item.Key, item.Value);
			item.Value.SetNewParent(Owner, Owner.Root);
		}

		/// <summary>
		/// Delegates to the dictionary's pair collection, so the node part matches by default
		/// equality, which is reference equality since NodeTree does not override Equals.
		/// </summary>
		bool ICollection<KeyValuePair<TKey, NodeTree<TKey, TValue>>>.Contains(KeyValuePair<TKey, NodeTree<TKey, TValue>> item)
		{
			return (InternalValues as ICollection<KeyValuePair<TKey, NodeTree<TKey, TValue>>>).Contains(item);
		}

		void ICollection<KeyValuePair<TKey, NodeTree<TKey, TValue>>>.CopyTo(KeyValuePair<TKey, NodeTree<TKey, TValue>>[] array, int arrayIndex)
		{
			(InternalValues as ICollection<KeyValuePair<TKey, NodeTree<TKey, TValue>>>).CopyTo(array, arrayIndex);
		}

		/// <summary>
		/// Removal here goes straight to the dictionary, so neither the modification count nor the
		/// node's Parent, Root or Level changes.
		/// </summary>
		bool ICollection<KeyValuePair<TKey, NodeTree<TKey, TValue>>>.Remove(KeyValuePair<TKey, NodeTree<TKey, TValue>> item)
		{
			return (InternalValues as ICollection<KeyValuePair<TKey, NodeTree<TKey, TValue>>>).Remove(item);
		}

		#endregion

		#region IEnumerable<KeyValuePair<TKey,NodeTree<TKey,TValue>>> Members

		IEnumerator<KeyValuePair<TKey, NodeTree<TKey, TValue>>> IEnumerable<KeyValuePair<TKey, NodeTree<TKey, TValue>>>.GetEnumerator()
		{
			return InternalValues.GetEnumerator();
		}

		#endregion

		#region ICollection<KeyValuePair<TKey,TValue>> Members

		/// <summary>
		/// ToList snapshots the children because each SetNewParent(null, node) call removes that
		/// node from InternalValues, which would break a live enumeration; each child leaves as its
		/// own root at level 0.
		/// </summary>
		public void Clear()
		{
			Owner.IncrementModification();
			foreach (var node in InternalValues.Values.ToList())
				node.SetNewParent(null, node);
			InternalValues.Clear();
		}

		public int Count
		{
			get { return InternalValues.Count; }
		}

		bool ICollection<KeyValuePair<TKey, TValue>>.IsReadOnly
		{
			get { return (InternalValues as ICollection<KeyValuePair<TKey, NodeTree<TKey, TValue>>>).IsReadOnly; }
		}

		#endregion

		#region IEnumerable Members

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		#endregion

		bool ICollection<KeyValuePair<TKey, NodeTree<TKey, TValue>>>.IsReadOnly
		{
			get { return (InternalValues as ICollection<KeyValuePair<TKey, NodeTree<TKey, TValue>>>).IsReadOnly; }
		}

		#region Nested Classes

		/// <summary>
		/// Reads pass through to the live dictionary and unwrap each node's Value; Add, Clear and
		/// Remove throw InvalidOperationException.
		/// </summary>
		[Serializable]
		public class NodeTreeValues : ICollection<TValue>
		{
			private NodeCollection<TKey, TValue> m_nodeCollection;
			private Dictionary<TKey, NodeTree<TKey, TValue>>.ValueCollection m_valueCollection;

			internal NodeTreeValues(NodeCollection<TKey, TValue> collection)
			{
				m_nodeCollection = collection;
				// A Dictionary ValueCollection stays bound to its dictionary, so later adds and
				// removes show up here without rebuilding.
				m_valueCollection = collection.InternalValues.Values;
			}

			#region ICollection<TValue> Members

			void ICollection<TValue>.Add(TValue item)
			{
				throw new InvalidOperationException();
			}

			void ICollection<TValue>.Clear()
			{
				throw new InvalidOperationException();
			}

			/// <summary>
			/// Linear scan comparing stored values by object.Equals.
			/// </summary>
			public bool Contains(TValue item)
			{
				foreach (var val in m_valueCollection)
					if (object.Equals(item, val.Value))
						return true;

				return false;
			}

			public void CopyTo(TValue[] array, int arrayIndex)
			{
				foreach (var node in m_valueCollection)
					array[arrayIndex++] = node.Value;
			}

			public int Count
			{
				get { return m_valueCollection.Count; }
			}

			bool ICollection<TValue>.IsReadOnly
			{
				get { return (m_valueCollection as ICollection<NodeTree<TKey, TValue>>).IsReadOnly; }
			}

			bool ICollection<TValue>.Remove(TValue item)
			{
				throw new InvalidOperationException();
			}

			#endregion

			#region IEnumerable<TValue> Members

			/// <summary>
			/// Yields each node's Value in dictionary order; a change to the dictionary mid-walk
			/// makes its enumerator throw.
			/// </summary>
			public IEnumerator<TValue> GetEnumerator()
			{
				var tempEnum = m_valueCollection.GetEnumerator();
				while (tempEnum.MoveNext())
				{
					var ret = tempEnum.Current.Value;
					yield return ret;
				}
				tempEnum.Dispose();
			}

			#endregion

			#region IEnumerable Members

			System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
			{
				return GetEnumerator();
			}

			#endregion
		}

		#endregion
	}
}

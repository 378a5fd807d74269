using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;

namespace ElnoVan
{
	/// <summary>
	/// Parent, Root and the modification count are not serialized. OnPostDeserialize rebuilds
	/// Parent for the children, and Root is derived again on first read.
	/// </summary>
	[Serializable]
	public class NodeTree<TKey, TValue> : IEnumerable<TValue>, IEnumerable<NodeTree<TKey, TValue>>
	{
		[NonSerialized]
		private int m_modificationCount;
		[NonSerialized]
		private NodeTree<TKey, TValue> m_root;
		[NonSerialized]
		private NodeTree<TKey, TValue> m_parent;

		public TValue Value { get; set; }

		public NodeTree<TKey, TValue> Root
		{
			get
			{
				// Root is cached after first use. Moving a subtree has to pass the new root down
				// through SetNewParent, or the cached value goes stale.
				if (m_root == null)
				{
					if (Parent == null)	// Is the root node.
						m_root = this;
					else				// ONLY if m_root hasn't been set and 
										// Parent has
						m_root = Parent.Root;
				}

				return m_root;
			}
			private set { m_root = value; }
		}

		public NodeTree<TKey, TValue> Parent
		{
			get { return m_parent; }
			private set { m_parent = value; }
		}

		public int Level { get; private set; }

		/// <summary>
		/// The key by which the current object is keyed inside of the parent's
		/// internal dictionary.
		/// 
		/// Intended as a return mechanism because there's no good way otherwise
		/// to find out where the current node is inside of the parent.
		/// </summary>
		public TKey Key { get; internal set; }

		public bool HasChildNodes
		{
			get { return m_internalNodes != null && m_internalNodes.Count > 0; }
		}

		private NodeCollection<TKey, TValue> m_internalNodes;

		public NodeCollection<TKey, TValue> Nodes
		{
			get
			{
				if (m_internalNodes == null)
					m_internalNodes = new NodeCollection<TKey, TValue>(this);

				return m_internalNodes;
			}
		}

		/// <summary>
		/// This repairs only the Parent links of direct children. Deeper nodes repair themselves
		/// through their own callback.
		/// </summary>
		[OnDeserialized]
		private void OnPostDeserialize(StreamingContext sc)
		{
			if (m_internalNodes == null)
				return;

			foreach (var node in m_internalNodes.InternalValues.Values)
				node.Parent = this;
		}

		public NodeTree()
		{
			Level = 0;
			Key = default(TKey);
			Parent = null;
			Root = this;
		}

		public NodeTree(TKey key, TValue value)
			: this()
		{
			Key = key;
			Value = value;
		}

		/// <summary>
		/// Used by NodeCollection to create a child. Root and Level are taken from the parent at
		/// the moment of creation.
		/// </summary>
		internal NodeTree(TValue value, NodeTree<TKey, TValue> parent, TKey key)
		{
			Value = value;
			Parent = parent;
			Root = Parent.Root;
			Level = Parent.Level + 1;
			Key = key;
		}

		/// <summary>
		/// The cycle check runs whenever the node gets a different parent, including a node that
		/// has no parent yet.
		/// </summary>
		internal void SetNewParent(NodeTree<TKey, TValue> parent, NodeTree<TKey, TValue> root)
		{
			// Are we moving to a different parent?
			if (!object.ReferenceEquals(Parent, parent))
			{
				// Check for circular references.
				var tempParent = parent;
				while (tempParent != null)
				{
					if (object.ReferenceEquals(tempParent, this))
						throw new ArgumentException("Cannot add a child that is a parent of the current node");

					tempParent = tempParent.Parent;
				}

				if (Parent != null)
				{
					// Increment the old parent's modification count.
					Parent.IncrementModification();

					// Remove our node in the old parent
					Parent.m_internalNodes.Remove(Key);
				}
			}

			// Update to the new parent.
			Parent = parent;
			Root = root;

			// Update level
			if (Parent != null)
				Level = Parent.Level + 1;
			else
				Level = 0;

			// Update level on all nodes
			if (m_internalNodes == null)
				return;

			// The new root and level are pushed down to every descendant, so one move costs the
			// size of the subtree.
			foreach (var node in m_internalNodes.InternalValues.Values)
				node.SetNewParent(this, Root);
		}

		/// <summary>
		/// The count goes up along every ancestor. Any enumerator started on a node above the
		/// change sees it and throws.
		/// </summary>
		internal void IncrementModification()
		{
			Interlocked.Increment(ref m_modificationCount);
			if (Parent != null)
				Parent.IncrementModification();
		}

		#region IEnumerable<TValue> Members

		public IEnumerator<TValue> GetEnumerator()
		{
			using (var sourceEnum = GetDepthFirstEnumerator())
			{
				// This will do all of the needed error checking on the modification counts
				// and other stuff that isn't interesting to us.
				while (sourceEnum.MoveNext())
				{
					TValue valueBuf = sourceEnum.Current.Value;

					// This "extracts" a value from the source using yield return.
					yield return valueBuf;
				}
			}
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		#endregion

		public IEnumerator<NodeTree<TKey, TValue>> GetDepthFirstEnumerator()
		{
			// A change to the tree is detected only on the next MoveNext. The item yielded before
			// the change is still returned.
			var modificationCountAtStart = m_modificationCount;
			var stack = new Stack<NodeTree<TKey, TValue>>();
			stack.Push(this);

			while (stack.Count > 0)
			{
				if (modificationCountAtStart != m_modificationCount)
					throw new InvalidOperationException("collection was modified during enumeration");

				var nextItem = stack.Pop();
				if (nextItem.m_internalNodes != null)
					foreach (var node in nextItem.m_internalNodes.InternalValues.Values)
						stack.Push(node);

				yield return nextItem;
			}
		}

		public IEnumerator<NodeTree<TKey, TValue>> GetBreadthFirstEnumerator()
		{
			var modificationCountAtStart = m_modificationCount;
			var queue = new Queue<NodeTree<TKey, TValue>>();
			queue.Enqueue(this);

			while (queue.Count > 0)
			{
				if (modificationCountAtStart != m_modificationCount)
					throw new InvalidOperationException("collection was modified during enumeration");

				var nextItem = queue.Dequeue();
				if (nextItem.m_internalNodes != null)
					foreach (var node in nextItem.m_internalNodes.InternalValues.Values)
						queue.Enqueue(node);

				yield return nextItem;
			}
		}

		IEnumerator<NodeTree<TKey, TValue>> IEnumerable<NodeTree<TKey, TValue>>.GetEnumerator()
		{
			return GetDepthFirstEnumerator();
		}
	}
}

/*
 * Adds an owner link, a collection key and a Node reference to CacheableObject, and requires a
 * Node before cached data is reset or pushed. After a successful base initialization, the owner is
 * notified through ClearSubInitAmount.
 */
using System;

namespace BRIROTO.DataModel
{
    /// <summary>
    /// CacheableObject for use with MELVIZAObjects
    /// </summary>
    public abstract class NodeCacheable : CacheableObject
    {
        private NodeCacheable m_owner;

        /// <summary>
        /// The owner of this object
        /// </summary>
        public NodeCacheable Owner { get { return m_owner; } }

        internal NodeCacheable InternalOwner { get { return m_owner; } set { m_owner = value; } }

        internal object CollectionKey = null;
        internal object OwnerCollection = null;

        /// <summary>
        /// An object that is itself a Node points at itself; others start with null until it is
        /// set, for example by DataManager from its owner.
        /// </summary>
        internal NodeCacheable() { this.InternalNode = this as Node; }

        /// <summary>
        /// The node containing this object's data loader
        /// </summary>
        public INode Node { get { return InternalNode; } }

        internal Node InternalNode;

        internal override InitResult BaseInitialize()
        {
            InitResult result = base.BaseInitialize();
            // Only a successful init notifies the owner, and the default ClearSubInitAmount does
            // nothing.
            if (result.IsSuccess && Owner != null)
            {
                Owner.ClearSubInitAmount();
            }
            return result;
        }

        internal override void InternalResetDataFromBaseCache(LoadConfigOptions options)
        {
            // Throws at once when no Node is set, before any base caching work.
            if (this.Node == null) { throw new InvalidOperationException("A Node is needed for caching"); }
            base.InternalResetDataFromBaseCache(options);
        }

        internal override void InternalPushDataToBaseCache(LoadConfigOptions options)
        {
            if (this.Node == null) { throw new InvalidOperationException("A Node is needed for caching"); }
            base.InternalPushDataToBaseCache(options);
        }

        internal virtual void ClearSubInitAmount() { }
        protected internal virtual void MovedInNodeTree() { }
    }
}

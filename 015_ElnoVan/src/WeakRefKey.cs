/*
 * A weak reference to a T, with no resurrection tracking, that also keeps a hash fixed at creation
 * for use as a key in weak collections.
 */
using System;

namespace ElnoVan
{
    internal class WeakRefKey<T> : WeakReference
        where T : class
    {
        public readonly int HashCode;
        public WeakRefKey()
            : base(null)
        {
            HashCode = 0;
        }

        public WeakRefKey(T value, int hash)
            : base(value, false)
        {
            HashCode = hash;
        }

        public T Target
        {
            get { return base.Target as T; }
            set { base.Target = value; }
        }
    }
}

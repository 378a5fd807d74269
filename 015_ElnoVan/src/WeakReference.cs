/*
 * A weak reference typed to T: Target gives null when the object was collected or is not a T, and
 * the constructors pass the resurrection flag through.
 */
using System;

namespace ElnoVan
{
    [System.Diagnostics.DebuggerStepThrough]
    public sealed class WeakReference<T> : WeakReference
        where T : class
    {
        public WeakReference(T target)
            : base(target)
        {
        }

        public WeakReference(T target, bool trackResurection)
            : base(target, trackResurection)
        {
        }

        public T Target
        {
            get { return base.Target as T; }
            set { base.Target = value; }
        }
    }
}

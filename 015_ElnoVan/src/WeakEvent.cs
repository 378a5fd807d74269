using log4net;
using TELVEVIO.ThreadingUtilities.Invocation;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.ConstrainedExecution;

namespace ElnoVan
{
    /// <summary>
    /// Listeners are held weakly, so subscribing does not keep a listener alive. The entry for a
    /// collected listener is removed during Invoke or by a finalizer.
    /// </summary>
    [DebuggerStepThrough]
    public sealed class WeakEvent<T> : IDisposable
        where T : EventArgs
    {
        // Private Static Fields \\

        private static readonly ILog logger = LogManager.GetLogger(typeof(WeakEvent<T>));

        // Private Classes \\

        [DebuggerStepThrough]
        private class DelegateInfo
        {
            public WeakReference WeakListener;
            public bool StaticTarget;
            public WeakReference WeakDelInfo;
            public EventHandler<T> TestHandler;
            public WeakEvent<T> Owner;

            public object GetListener()
            {
                try
                {
                    return WeakListener.Target;
                }
                catch (InvalidOperationException)
                {
                    return null;
                }
            }

            public bool GetListenerIsAlive()
            {
                try
                {
                    return WeakListener.IsAlive;
                }
                catch (InvalidOperationException)
                {
                    return false;
                }
            }

            public override bool Equals(object obj)
            {
                if (object.ReferenceEquals(this, obj))
                {
                    return true;
                }
                DelegateInfo info = obj as DelegateInfo;
                // Equality is only meaningful against a probe built by Remove(EventHandler), which
                // sets TestHandler. Stored entries always leave TestHandler null.
                if (info.TestHandler == null)
                {
                    return false;
                }
                object target = GetListener();
                if (!StaticTarget && target == null)
                {
                    return false;
                }
                // WeakDelInfo is guaranteed not to be null here
                DelegateInfo2 info2 = WeakDelInfo.Target as DelegateInfo2;
                if (info2 == null)
                {
                    return false;
                }
                return info2.DelegateToListener.Equals(info.TestHandler);
            }

            public override int GetHashCode()
            {
                // Every entry shares one hash code, so List.IndexOf relies on Equals alone.
                return 1;
            }
        }

        /// <summary>
        /// Each delegate is kept in this object, which only a resurrection-tracking weak reference
        /// points to. Its finalizer therefore runs after each collection and prunes dead listeners.
        /// </summary>
        [DebuggerStepThrough]
        private class DelegateInfo2 : CriticalFinalizerObject
        {
            public EventHandler<T> DelegateToListener;
            public DelegateInfo Owner;

            // Class Destructor \\

            ~DelegateInfo2()
            {
                // If the host is shutting down, do not update the weak event \\
                // This fixes a problem where the process would never exit if \\
                // On process exit, the source object is finalized before the listener \\
                if (Environment.HasShutdownStarted)
                {
                    return;
                }

                // If owner has already been killed, exit \\
                if (object.ReferenceEquals(Owner, null))
                {
                    return;
                }

                // The owning event may already be collected. In that case all entries are cleared.
                lock (Owner.Owner.m_delegateInfoList)
                {
                    // If the source is dead, do not update the weak event \\ 
                    // In .NET 3.5, the host will hang if the source \\
                    // object is finalized before the listener \\
                    if (!Owner.Owner.GetSelfIsAlive())
                    {
                        // because the event has been cleared, we have \\
                        // no more events to finalize against \\
                        Owner.Owner.Clear();
                        return;
                    }

                    // Only remove listener if it is dead \\
                    if (!Owner.StaticTarget && !Owner.GetListenerIsAlive())
                    {
                        lock (Owner.Owner.m_delegateInfoList)
                        {
                            Owner.Owner.m_delegateInfoList.Remove(Owner);
                        }
                    }
                    else
                    {
                        // if the listener instance is still alive, \\
                        // we need to set too ourselves back up for finalization
                        GC.ReRegisterForFinalize(this);
                    }
                }
            }
        }

        // Private Fields \\

        private WeakReference m_selfReference;
        private List<DelegateInfo> m_delegateInfoList = new List<DelegateInfo>();

        // Constructor \\

        public WeakEvent()
        {
            m_selfReference = new WeakReference(this);
        }

        // Private Methods \\

        private bool GetSelfIsAlive()
        {
            try
            {
                return m_selfReference.IsAlive;
            }
            catch (InvalidOperationException)
            {
                return false;
            }
        }

        // Public Methods \\

        public void Invoke(object sender, T e)
        {
            int i;
            List<DelegateInfo> safeList;

            // operate on a copy of the delegate list \\
            // delegates added or removed during processing do not affect this pass \\
            lock (m_delegateInfoList)
            {
                safeList = new List<DelegateInfo>(m_delegateInfoList);
            }

            // the backwards for loop iterator is necessary for \\
            // listeners which add or remove themselves when notified \\
            for (i = safeList.Count - 1; i >= 0; i--)
            {
                object listener = safeList[i].GetListener();
                if (listener == null && !safeList[i].StaticTarget)
                {
                    // Our listener has been gc'd, therefore we should get rid of this delegate
                    Remove(safeList[i]);
                }
                else
                {
                    DelegateInfo2 d = safeList[i].WeakDelInfo.Target as DelegateInfo2;
                    if (d == null)
                    {
                        if (logger.IsErrorEnabled)
                        {
                            logger.Error("Listener exists, but Delegate is gone");
                        }
                        Remove(safeList[i]);
                    }
                    else
                    {
                        // Handlers run outside the lock. A handler may therefore add or remove
                        // subscriptions during the call.
                        d.DelegateToListener(sender, e);
                    }
                }
            }
        }

        private void Remove(DelegateInfo delInfo)
        {
            lock (m_delegateInfoList)
            {
                int index = m_delegateInfoList.IndexOf(delInfo);
                if (index < 0)
                {
                    return;
                }

                // verify there are no references to this delegate info (i.e. within a list copy)
                DelegateInfo2 del = m_delegateInfoList[index].WeakDelInfo.Target as DelegateInfo2;
                if (del != null)
                {
                    // Suppressing the finalizer stops a removed entry from trying to remove itself
                    // again.
                    GC.SuppressFinalize(del);
                }

                // remove from our list
                m_delegateInfoList.RemoveAt(index);
            }
        }

        private void Clear()
        {
            lock (m_delegateInfoList)
            {
                foreach (DelegateInfo del in m_delegateInfoList)
                {
                    DelegateInfo2 del2 = del.WeakDelInfo.Target as DelegateInfo2;
                    if (del2 != null)
                    {
                        // the object is no longer valid, so no need
                        // for the finalizer
                        GC.SuppressFinalize(del2);
                    }
                }
                m_delegateInfoList.Clear();
            }
        }

        // Public Properties \\

        public int DelegateCount
        {
            get
            {
                lock (m_delegateInfoList)
                {
                    return m_delegateInfoList.Count;
                }
            }
        }

        // Public Methods \\

        public void Add(EventHandler<T> handler)
        {
            if (handler == null)
            {
                return;
            }

            lock (m_delegateInfoList)
            {
                // A multicast handler is split into its single delegates, and each one is tracked
                // and removed on its own.
                Delegate[] invocationList = handler.GetInvocationList();
                if (invocationList == null || invocationList.Length == 0)
                {
                    return;
                }

                foreach (Delegate del in invocationList)
                {
                    DelegateInfo delInfo = new DelegateInfo();
                    // A static method has no target to outlive, so its entry is never treated as
                    // dead.
                    delInfo.StaticTarget = del.Target == null;
                    delInfo.WeakListener = new WeakReference(del.Target, false);
                    delInfo.Owner = this;

                    DelegateInfo2 del2 = new DelegateInfo2();
                    del2.DelegateToListener = del as EventHandler<T>;
                    del2.Owner = delInfo;

                    delInfo.WeakDelInfo = new WeakReference(del2, true);
                    m_delegateInfoList.Add(delInfo);
                }
            }
        }

        public void Remove(EventHandler<T> handler)
        {
            if (handler == null)
            {
                return;
            }

            lock (m_delegateInfoList)
            {
                Delegate[] invocationList = handler.GetInvocationList();
                if (invocationList == null || invocationList.Length == 0)
                {
                    return;
                }

                foreach (Delegate del in invocationList)
                {
                    DelegateInfo delInfo = new DelegateInfo();
                    delInfo.TestHandler = del as EventHandler<T>;
                    Remove(delInfo);
                }
            }
        }

        public void Dispose()
        {
            Clear();
        }
    }
}

using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using log4net;

namespace ElnoVan
{
    /// <summary>
    /// Runs delegates on the thread of a captured SynchronizationContext (the GUI thread that
    /// created the invoker), or on pool and background threads.
    /// </summary>
    public class ThreadInvoker
    {
        private static readonly ILog logger = LogManager.GetLogger(typeof(ThreadInvoker));

        /// <summary>
        /// A TimeSpan of -1 ms, the wait that never times out.
        /// </summary>
        public static readonly TimeSpan InfiniteTimeout = TimeSpan.FromMilliseconds(Timeout.Infinite);

        private readonly SynchronizationContext m_context;

        private ThreadInvoker(SynchronizationContext context)
        {
            m_context = context;
        }

        /// <summary>
        /// The invoker of the calling thread, over its SynchronizationContext. A thread without
        /// one gets an invoker that cannot marshal (CanInvoke is false).
        /// </summary>
        public static ThreadInvoker Current
        {
            get
            {
                SynchronizationContext context = SynchronizationContext.Current;
                if (context is WindowsFormsSynchronizationContext && Type.GetType("Mono.Runtime") != null)
                    context = ControlContext.OfCurrentThread;
                return new ThreadInvoker(context);
            }
        }

        /// <summary>
        /// Mono's WindowsFormsSynchronizationContext posts every call through one control, made on the first
        /// thread that used one, whatever thread its loop runs on; a control made on the calling thread posts
        /// to that thread's loop.
        /// </summary>
        private sealed class ControlContext : SynchronizationContext
        {
            [ThreadStatic]
            private static ControlContext t_current;
            private readonly Control m_control = new Control();

            private ControlContext()
            {
                m_control.CreateControl();
            }

            public static ControlContext OfCurrentThread
            {
                get { return t_current ?? (t_current = new ControlContext()); }
            }

            public override void Post(SendOrPostCallback d, object state)
            {
                m_control.BeginInvoke(d, state);
            }
        }

        /// <summary>
        /// True when the invoker holds a context that runs its callbacks on its own thread.
        /// </summary>
        public bool CanInvoke
        {
            get { return m_context != null && m_context.GetType() != typeof(SynchronizationContext); }
        }

        /// <summary>
        /// Posts the method to the invoker's thread and returns at once. Without a context the
        /// method runs on the thread pool.
        /// </summary>
        public void BeginThreadInvoke(Delegate method, params object[] args)
        {
            if (!CanInvoke)
            {
                BeginInvoke(method, args);
                return;
            }
            m_context.Post(state => Run(method, args), null);
        }

        /// <summary>
        /// Runs the method on the invoker's thread and waits at most timeout for it to finish.
        /// Returns false when the wait timed out. An exception of the method is rethrown here.
        /// </summary>
        public bool TryThreadInvoke(TimeSpan timeout, Delegate method, params object[] args)
        {
            object result;
            return TryThreadInvoke(timeout, method, args, out result);
        }

        /// <summary>
        /// Runs the function on the invoker's thread, waits at most timeout and hands back its
        /// result. Returns false, with the default result, when the wait timed out.
        /// </summary>
        public bool TryThreadInvoke<TResult>(TimeSpan timeout, Func<TResult> method, out TResult result)
        {
            object ret;
            bool done = TryThreadInvoke(timeout, method, null, out ret);
            result = done ? (TResult)ret : default(TResult);
            return done;
        }

        private bool TryThreadInvoke(TimeSpan timeout, Delegate method, object[] args, out object result)
        {
            // On the invoker's own thread, or without a context, the call runs directly; waiting
            // on the own thread would dead lock.
            if (!CanInvoke || Equals(Current))
            {
                result = Unwrap(method, args);
                return true;
            }

            object ret = null;
            Exception error = null;
            using (ManualResetEvent done = new ManualResetEvent(false))
            {
                m_context.Post(state =>
                {
                    try
                    {
                        ret = Unwrap(method, args);
                    }
                    catch (Exception e)
                    {
                        error = e;
                    }
                    finally
                    {
                        try { done.Set(); }
                        catch (ObjectDisposedException) { }
                    }
                }, null);

                if (!done.WaitOne(timeout))
                {
                    result = null;
                    return false;
                }
            }
            if (error != null)
                throw error;
            result = ret;
            return true;
        }

        /// <summary>
        /// Runs the method on a thread pool thread and returns at once.
        /// </summary>
        public static void BeginInvoke(Delegate method, params object[] args)
        {
            ThreadPool.QueueUserWorkItem(state => Run(method, args));
        }

        /// <summary>
        /// Runs the function on a thread pool thread and returns at once; its result is dropped.
        /// </summary>
        public static void BeginInvoke<T1, T2, T3, TResult>(Func<T1, T2, T3, TResult> method, T1 arg1, T2 arg2, T3 arg3)
        {
            BeginInvoke((Delegate)method, arg1, arg2, arg3);
        }

        /// <summary>
        /// Runs a long job on its own background thread, so it holds no pool thread.
        /// </summary>
        public static void BeginLongInvoke(Action method)
        {
            Thread thread = new Thread(() => Run(method, null));
            thread.IsBackground = true;
            thread.Name = "ElnoVan.ThreadInvoker long invoke";
            thread.Start();
        }

        /// <summary>
        /// Raises the event on the calling thread; a null handler is ignored.
        /// </summary>
        public static void InvokeEvent<T>(EventHandler<T> handler, object sender, T e)
        {
            handler.InvokeEvent(sender, e);
        }

        public override bool Equals(object obj)
        {
            ThreadInvoker other = obj as ThreadInvoker;
            return other != null && ReferenceEquals(other.m_context, m_context);
        }

        public override int GetHashCode()
        {
            return m_context == null ? 0 : m_context.GetHashCode();
        }

        private static object Unwrap(Delegate method, object[] args)
        {
            try
            {
                return method.DynamicInvoke(args);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        // Nobody waits for a posted call, so its exception is logged instead of ending the
        // process.
        private static void Run(Delegate method, object[] args)
        {
            try
            {
                Unwrap(method, args);
            }
            catch (Exception e)
            {
                if (logger.IsErrorEnabled) logger.Error("Exception in invoked method " + method.Method.Name, e);
            }
        }
    }

    public static class EventHandlerExtensions
    {
        /// <summary>
        /// Raises the event on the calling thread; a null handler is ignored.
        /// </summary>
        public static void InvokeEvent<T>(this EventHandler<T> handler, object sender, T e)
        {
            if (handler != null)
                handler(sender, e);
        }
    }
}

namespace SELDALOR.RunModeDownload.EventMgrCore
{
    using System;
    using System.Diagnostics;
    using System.Reflection;
    using SELDALOR.Logger;

    /// <summary>
    /// Defines the interfaces for event notification.
    /// </summary>
    internal static class EventHelper
    {
        /// <summary>
        /// Defines the ccw logger
        /// </summary>
        private static ICCWLogger _logger;

        /// <summary>
        /// Gets the logger instance.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static ICCWLogger Logger
        {
            get
            {
                // instantiate the logger if its null
                if (null == _logger)
                {
                    // The logger is created lazily on first use and named after the declaring
                    // type.
                    _logger = CCWLogger.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
                }

                return _logger;
            }
        }
        /// <summary>
        /// Fire event syn
        /// </summary>
        /// <typeparam name="A">EventArgs</typeparam>
        /// <param name="dlgt">EventHandler</param>
        /// <param name="sender">the sender of the event</param>
        /// <param name="args">the event args</param>
        internal static void FireSync<A>(Delegate dlgt, object sender, A args) where A : EventArgs
        {
            Fire<A>(dlgt, sender, args, false);
        }

        /// <summary>
        /// Fires the event asynchronously.
        /// </summary>
        /// <typeparam name="A">EventArgs</typeparam>
        /// <param name="dlgt">The delegate of the event</param>
        /// <param name="sender">The sender</param>
        /// <param name="args">the event args</param>
        internal static void FireAsync<A>(Delegate dlgt, object sender, A args) where A : EventArgs
        {
            Fire<A>(dlgt, sender, args, true);
        }

        /// <summary>
        /// Fires the event to all its handlers.
        /// </summary>
        /// <typeparam name="A">The event args</typeparam>
        /// <param name="dlgt">The delegate of the event</param>
        /// <param name="sender">The sender.</param>
        /// <param name="args">the EventArgs</param>
        /// <param name="asyncCall">To fire the event asynchronously(true) or not(false)</param>
        private static void Fire<A>(Delegate dlgt, object sender, A args, bool asyncCall) where A : EventArgs
        {
            // return if the delegate is null, ie. no objects are subscribed to the event
            if (dlgt == null)
            {
                // A null delegate means there are no subscribers, so there is nothing to fire.
                return;
            }

            // call all the handlers for the event
            Delegate[] eventHandlers = dlgt.GetInvocationList();
            foreach (var handlerDelegate in eventHandlers)
            {

                try
                {
                    // Handlers whose signature does not match EventHandler<A> are skipped
                    // silently.
                    EventHandler<A> handler = handlerDelegate as EventHandler<A>;
                    if (handler == null)
                    {
                        continue;
                    }
                    // if we are to fire the event asynchronously, call 'BeginInvoke' else call 'Invoke'
                    if (asyncCall)
                    {
                        // BeginInvoke returns at once, so an exception inside the handler is not
                        // caught by this try block.
                        handler.BeginInvoke(sender, args, null, null);
                    }
                    else
                    {
                        // A synchronous handler that throws is logged, and the loop continues with
                        // the remaining handlers.
                        handler.Invoke(sender, args);
                    }
                }
                catch (Exception ex)
                {
                    // Log exception but continue with the next event handler
                    RmdLogUtilities.ErrorFormat(Logger, "Throws exception when call File method. Message is {0}", ex.Message);
                }
            }
        }
    }
}

using System;
using System.Diagnostics;
using System.Windows;
using log4net;

namespace SELDALOR.IOFramework
{
    /// <summary>
    /// Listens to the WPF data binding trace while it lives and writes its errors to the log.
    /// </summary>
    public class WpfBindingListener : TraceListener
    {
        private static readonly ILog logger_ = LogManager.GetLogger(typeof(WpfBindingListener));

        public WpfBindingListener()
        {
            // Refresh the trace sources before attaching, so the listener and the level set below
            // are applied to the refreshed data binding source.
            PresentationTraceSources.Refresh();
            PresentationTraceSources.DataBindingSource.Listeners.Add(this);
            // Only binding errors reach this listener; warnings and information are filtered out
            // by the switch.
            PresentationTraceSources.DataBindingSource.Switch.Level = SourceLevels.Error;
        }

        /// <summary>
        /// Left empty so that only whole lines from WriteLine reach the log.
        /// </summary>
        public override void Write(string message)
        {
        }

        public override void WriteLine(string message)
        {
            logger_.Error(message);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Detach from the static source so it no longer calls into this listener after
                // disposal.
                PresentationTraceSources.DataBindingSource.Listeners.Remove(this);
            }
            base.Dispose(disposing);
        }
    }
}

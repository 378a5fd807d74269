using System;
using System.Windows.Forms;

namespace ElnoVan
{
    /// <summary>
    /// This Thread-safe ApplicationContext can be used to create a UI message loop in a thread other than
    /// the Main thread. If used with the ThreadInvoker class, you can call the PerformCallback using
    /// the handle created in this.CreateHandle before starting the Application.Run method.
    /// </summary>
    public class PostableContext : ApplicationContext
    {
        /// <summary>
        /// The ThreadInvoker instance that will be used to execute callbacks
        /// </summary>
        private ThreadInvoker m_mainInvoker;

        /// <summary>
        /// Constructs an instance of this Application Context
        /// </summary>
        public PostableContext()
        {
            // Creating the control here creates its handle on the constructing thread, so the
            // message loop must later run on that same thread.
            m_control.CreateControl();
            // Captures the invoker for the constructing thread, so that is the thread the loop
            // must run on.
            m_mainInvoker = ThreadInvoker.Current;
        }

        /// <summary>
        /// Cleans up the control used to create the event loop
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // The hidden control is disposed only on an explicit Dispose, never from the finalizer
            // path.
            base.Dispose(disposing);
            if (disposing)
                m_control.Dispose();
        }

        /// <summary>
        /// The dummy control used to make this application context complete
        /// </summary>
        private Control m_control = new Control();

        /// <summary>
        /// Asynchronously executes a callback on the thread executing this application context.
        /// </summary>
        /// <param name="method">Delegate method to execute, should implicitly cast from a System.Action or provide the required signature</param>
        /// <param name="args">Method arguments</param>
        public void Post(Delegate method, params object[] args)
        {
            // Returns without waiting; the callback runs later on the thread that created this
            // context.
            m_mainInvoker.BeginThreadInvoke(method, args);
        }
    }
}

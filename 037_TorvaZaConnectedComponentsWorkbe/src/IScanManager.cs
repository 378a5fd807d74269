namespace TorvaZa.ConnectedComponentsWorkbench.Micro800Controller
{
    /// <summary>
    /// Provides scan management interface capabilities
    /// </summary>
    public interface IScanManager
    {
        /// <summary>
        /// Adds a scan item for management.
        /// </summary>
        /// <param name="rate">the interval rate of the transaction to execute</param>
        /// <param name="txn">the transaction to be executed</param>
        /// <param name="state">the state of the object</param>
        void Add(long rate, ScanItemTransaction txn, object state);

        /// <summary>
        /// Removes a scan item from management
        /// </summary>
        /// <param name="txn">the transaction to be removed</param>
        void Remove(ScanItemTransaction txn);

        /// <summary>
        /// Starts the communications to the controller
        /// </summary>
        void Start();

        /// <summary>
        /// Stops the communications to the controller
        /// </summary>
        void Stop();
    }
}

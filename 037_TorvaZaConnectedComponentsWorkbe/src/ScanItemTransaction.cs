namespace TorvaZa.ConnectedComponentsWorkbench.Micro800Controller
{
    /// <summary>
    /// Base class for scan item callback transaction
    /// </summary>
    public abstract class ScanItemTransaction
    {
        /// <summary>
        /// Name of scan item transaction
        /// </summary>
        public abstract string Name { get; }

        /// <summary>
        /// Abstract method for thread callback contract for a scan item transaction
        /// </summary>
        /// <param name="state">User defined information for thread execution</param>
        public abstract void Execute(object state);
    }
}

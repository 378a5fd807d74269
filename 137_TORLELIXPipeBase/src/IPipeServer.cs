using System;
using System.Threading;
using BRIROTO.BasicObjects;
using BRIROTO.Comm;

namespace TORLELIX.PipeBase
{
    /// <summary>
    /// The comms wrapper interface that supports communication & caching.
    /// </summary>
    public interface IPipeServer
    {
        /// <summary>
        /// Returns a reference to the underlying comms driver.
        /// 
        /// </summary>
        CommConnection CommDriver { get; }

        /// <summary>
        /// Determines if the driver is currently connected to the device (not the LabPipeServer)
        /// 
        /// </summary>
        bool IsConnected { get; }

        /// <summary>
        /// gets the connection status for the wrapper
        /// </summary>
        ConnectionStatus ConnectionStatus { get; }

        /// <summary>
        /// Disconnects the driver
        /// 
        /// </summary>
        void Disconnect();

        /// <summary>
        /// Wait on event to see if comms service is initialized and ready
        /// 
        /// </summary>
        EventWaitHandle ServerReadyEvent { get; }
        
        /// <summary>
        /// Public method used to set the current driver path and to connect to the device
        /// </summary>
        /// <param name="cipPath"></param>
        /// <returns></returns>
        bool SetPathAndConnect(string cipPath);

        /// <summary>
        /// Called to update the last sent packet time
        /// This is used by the keep-alive mechanism to decide whether or not to send a
        /// keep alive pulse immediately or to wait
        /// </summary>
        void UpdateLastSent();

        /// <summary>
        /// Event handler for the Connection Closed event.  Raised when we detect that the comms wrapper was disconnected
        /// 
        /// </summary>
        event EventHandler<EventArgs> ConnectionClosed;
    }
}

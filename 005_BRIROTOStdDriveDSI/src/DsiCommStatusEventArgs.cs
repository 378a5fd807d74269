using System;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.DataModel.UseComm;

namespace BRIROTO.StdDrive.DSI
{
    /// <summary>
    /// Event data for DSI communication status events.
    /// </summary>
    public class DsiCommStatusEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the connection.
        /// </summary>
        /// <value>The connection.</value>
        public IConnection Connection { get; private set; }

        /// <summary>
        /// Gets the status.
        /// </summary>
        /// <value>The status.</value>
        public TranslatorStatus Status { get; private set; }

        /// <summary>
        /// Gets the node.
        /// </summary>
        public IDsiNode Node { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="DsiCommStatusEventArgs"/> class.
        /// </summary>
        public DsiCommStatusEventArgs(IConnection connection, IDsiNode node, TranslatorStatus status)
        {
            Connection = connection;
            Node = node;
            Status = status;
        }
    }
}

/*
 * Tracks the state of one connection as a readable value. The owner pushes status changes and
 * received messages in, and the latest state is kept in LastRead as KindredData, holding the
 * status both as text and as a decimal. Each status change, and the first message after a state
 * other than Established, triggers a read through the nested helper. That read replays LastRead
 * and hands a DataRead notice to ThreadInvoker, without contacting the connection. The helper is
 * exposed as both ReadSource and EventSource, so subscribers attach to it rather than to this
 * object.
 */
using System;
using System.Diagnostics;
using ElnoVan;

namespace BRIROTO.BasicObjects
{
    public class ConnectionStatusData<TConnection> : IConnectionStatus where TConnection : IConnection
    {
        /// <summary>
        /// Holds a back-reference to this object; it is created last in the constructor, so
        /// LastRead is already set when the helper reads it.
        /// </summary>
        private ConnectionStatusHelper m_helper;
        private TConnection OwnerConnection;

        public ConnectionStatusData(TConnection connection)
        {
            OwnerConnection = connection;
            // Starts as Closed with timestamp DateTime.MinValue and numeric value 0;
            // UpdateValue.OpeningRead treats a MinValue timestamp as a value that was never read.
            LastRead = new KindredData<StatusConnection>(DateTime.MinValue, StatusConnection.Closed, StatusConnection.Closed.ToString(), 0m);
            m_helper = new ConnectionStatusHelper(this);
        }

        public void OnStatusChanged(StatusConnection status, DateTime time)
        {
            // The numeric value is the enum's underlying number, which GetPrintedValue casts back
            // to the enum.
            LastRead = new KindredData<StatusConnection>(time, status, status.ToString(), (decimal)status);
            // Publishes the new state at once; the helper ignores the priority.
            m_helper.SynchronousRead(MessagePriority.Normal);
        }

        public void OnMessageReceived(DateTime time)
        {
            // Captured before LastRead is overwritten, so a read is triggered only on the move
            // into Established and not on every message.
            var telephone = LastRead.Value_Data != StatusConnection.Established;
            // Any received message means the link is up, so the status becomes Established at the
            // message time.
            LastRead = new KindredData<StatusConnection>(time, StatusConnection.Established, StatusConnection.Established.ToString(), 1m);
            if (telephone)
            {
                m_helper.SynchronousRead(MessagePriority.Normal);
            }
        }

        /// <summary>
        /// Latest known status, same as LastRead.Value_Data
        /// </summary>
        public StatusConnection Status
        {
            [DebuggerStepThrough]
            get { return LastRead.Value_Data; }
        }

        /// <summary>
        /// Last known read of the status
        /// </summary>
        public KindredData<StatusConnection> LastRead { get; private set; }

        /// <summary>
        /// Last known read of the status
        /// </summary>
        KindredData IChangingValue.LastRead
        {
            [DebuggerStepThrough]
            get { return this.LastRead; }
        }

        public IConnection Connection
        {
            [DebuggerStepThrough]
            get { return OwnerConnection; }
        }

        public IEventSource EventSource
        {
            [DebuggerStepThrough]
            get { return m_helper; }
        }

        public string GetPrintedValue(decimal value)
        {
            // Reverses the (decimal)status conversion; a value that matches no enum member prints
            // as its number.
            return ((StatusConnection)value).ToString();
        }

        public DataUsage DataUsage
        {
            [DebuggerStepThrough]
            get
            {
                return DataUsage.IntegerGraph;
            }
        }

        public IReadableValue ReadSource
        {
            [DebuggerStepThrough]
            get { return m_helper; }
        }

        /// <summary>
        /// Read and event front for the owner: reads never reach the connection and only replay the
        /// owner's LastRead.
        /// </summary>
        class ConnectionStatusHelper : IReadableValue, IEventSource
        {
            private readonly ConnectionStatusData<TConnection> m_owner;
            /// <summary>
            /// The handler list for DataRead, kept in a WeakEvent rather than a plain delegate
            /// field.
            /// </summary>
            private readonly WeakEvent<DataChangingInfo> m_dataRead = new WeakEvent<DataChangingInfo>();

            public ConnectionStatusHelper(ConnectionStatusData<TConnection> owner)
            {
                m_owner = owner;
            }

            public CanWorkResult CanRead()
            {
                // Reading always works, since it only returns cached state.
                return CanWorkResult.DoWork;
            }

            public CanWorkResult CanWrite()
            {
                // Writing is never possible; each call returns a new UnableToWork result with an
                // empty error text.
                return new CanWorkResult(CanWork.UnableToWork, new ResultInfoErrorText());
            }

            public event EventHandler<DataChangingInfo> DataRead
            {
                [DebuggerStepThrough]
                add { m_dataRead.Add(value); }
                [DebuggerStepThrough]
                remove { m_dataRead.Remove(value); }
            }

            public void BeginRead(MessagePriority priority, object userToken, Response callback)
            {
                // priority is unused; PerformRead answers at once from cached state.
                PerformRead(userToken, callback);
            }

            public ResponseMessage SynchronousRead(MessagePriority priority)
            {
                return PerformRead(null, null);
            }

            /// <summary>
            /// Builds one success response around the current LastRead and hands it to
            /// ThreadInvoker.BeginInvoke for the DataRead event and the callback, then returns the
            /// same response to the caller.
            /// </summary>
            private ResponseMessage PerformRead(object userToken, Response callback)
            {
                var data = m_owner.LastRead;
                // The response timestamp is the data's UTC timestamp, not the time of this read.
                var response = new ResponseMessage<KindredData<StatusConnection>>(userToken, ResultInfo.GetSuccessResult(), data, data.UtcTimeStamp);
                ThreadInvoker.BeginInvoke(new EventHandler<DataChangingInfo>(m_dataRead.Invoke), this, new DataChangingInfo(new DataChangingDatum(data, m_owner, response.ResultInfo)));
                if (callback != null)
                {
                    // A null callback is skipped; the DataRead event is raised either way.
                    ThreadInvoker.BeginInvoke(callback, response);
                }

                return response;
            }

            public KindredData LastRead
            {
                [DebuggerStepThrough]
                get { return m_owner.LastRead; }
            }

            public IConnection Connection
            {
                [DebuggerStepThrough]
                get { return m_owner.Connection; }
            }

            public IEventSource EventSource
            {
                [DebuggerStepThrough]
                get { return this; }
            }
        }
    }
}

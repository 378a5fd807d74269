using System;
using System.Collections.Generic;
using System.Xml;

using BRIROTO.BasicObjects;
using ElnoVan;

namespace BRIROTO.DataModel
{
    /// <summary>
    /// Translator is the overall class that supports the communication between the application and the
    /// instrument.  The application creates the Connection, then passes it to the Translator through Initialize.
    /// Every registered Connection is tracked, and the TranslatorStatusChanged event is fired when a Connection
    /// becomes unusable or is validated again.
    /// </summary>
    public abstract class Translator : ICatalogObject
    {
        /// <summary>
        /// The event - TranslatorStatusChanged is fired when a Connection becomes unusable or is validated 
        /// again.  The subscriber should handle the event for signaling the user of the event. 
        /// </summary>
        static WeakEvent<TranslatorStatusEventArgs> s_commStatusChanged = 
            new WeakEvent<TranslatorStatusEventArgs>();

        /// <summary>
        /// The event - TranslatorStatusChanged is fired when a Connection becomes unusable or is validated 
        /// again.  The subscriber should handle the event for signaling the user of the event. 
        /// </summary>
        public static event EventHandler<TranslatorStatusEventArgs> TranslatorStatusChanged
        {
            add
            {
                s_commStatusChanged.Add(value);
            }
            remove
            {
                s_commStatusChanged.Remove(value);
            }
        }

        /// <summary>
        /// A dictionary that relates from the Connection to the working flag.
        /// </summary>
        static WeakKeyDictionary<IConnection, TranslatorStatus> s_connectionWorking = 
            new WeakKeyDictionary<IConnection, TranslatorStatus>();

        /// <summary>
        /// Adds the translator's connection to the status table the first time it is seen, hooks
        /// its status reads and replays the last status so an error raised before registration is
        /// not missed. A second translator on the same connection changes nothing.
        /// </summary>
        static void RegisterTranslator(Translator translator)
        {
            bool added = false;
            lock (s_connectionWorking)
            {
                if (!s_connectionWorking.ContainsKey(translator.Connection))
                {
                    s_connectionWorking.Add(translator.Connection, TranslatorStatus.Open);
                    added = true;
                    // The handler is attached only once per connection because it sits inside the
                    // ContainsKey check, so status changes are not reported twice.
                    translator.Connection.Status.EventSource.DataRead += new EventHandler<DataChangingInfo>(
                        ConnectionStatusChangedAsync);
                }
            }

            if (added)
            {
                // We pass in the last read information.  There may be errors already passed and missed due to
                // the fact that there hadn't been any subscribers when their events were fired.
                ConnectionStatusChanged(null, new DataChangingInfo(new DataChangingDatum(
                    translator.Connection.Status.LastRead,
                    translator.Connection.Status, ResultInfo.GetSuccessResult())));
            }
        }

        /// <summary>
        /// Moves status handling off the thread that raised DataRead, so taking the lock and
        /// raising TranslatorStatusChanged never runs inside the reader's call.
        /// </summary>
        static void ConnectionStatusChangedAsync(object sender, DataChangingInfo e)
        {
            ThreadInvoker.BeginInvoke(new EventHandler<DataChangingInfo>(ConnectionStatusChanged), sender, e);
        }

        static void ConnectionStatusChanged(object sender, DataChangingInfo e)
        {
            IConnectionStatus source = null;
            KindredData<StatusConnection> data = null;
            // I don't want to pay attention to the ResultInfo.Success flag when updating the data, since it may
            // be late or out of order.  Instead, pay attention to the Connection status which should be correct
            // despite no guarantees as to update order.
            foreach (DataChangingDatum datum in e.UpdateData)
            {
                // After the loop, source and data hold the first successful pair, or else the last
                // datum seen even if it failed, since the status value is trusted more than the
                // Success flag.
                source = datum.Source as IConnectionStatus;
                data = datum.Data as KindredData<StatusConnection>;
                if (!ReferenceEquals(source, null) && !ReferenceEquals(data, null) && datum.Result.IsSuccess)
                    break;
            }

            // An update with no connection status datum, or an empty UpdateData, leaves the table
            // as it is.
            if (ReferenceEquals(source, null) || ReferenceEquals(data, null))
                // None found this type.
                return;
            // A working status never reopens a connection here; only ConnectionValidated moves it
            // back to Open.
            if (data.Value_Data == StatusConnection.Working)
                return;

            // Status is not working
            IConnection connection = source.EventSource.Connection;
            SetConnectionError(connection);
        }

        /// <summary>
        /// Marks a registered connection Closed and raises the event once per Open to Closed
        /// change. Unregistered or already closed connections raise nothing.
        /// </summary>
        static public void SetConnectionError(IConnection connection)
        {
            // We don't want to close the open connection.
            if (ReferenceEquals(connection, Connection_Unconnected.Instance))
                return;

            TranslatorStatus status;
            lock (s_connectionWorking)
            {
                if (!s_connectionWorking.TryGetValue(connection, out status))
                    return;
                if (status == TranslatorStatus.Closed)
                    return;

                // Change the open connections to unusable
                status = TranslatorStatus.Closed;
                // The event is raised after the lock is released, so subscribers can call
                // IsValidConnection or ConnectionValidated without deadlocking on the table.
                s_connectionWorking[connection] = status;
            }
            s_commStatusChanged.Invoke(null, new TranslatorStatusEventArgs(connection, status));
        }

        /// <summary>
        /// A connection that was never registered counts as valid; only a registered connection in
        /// the Closed state returns false.
        /// </summary>
        static public bool IsValidConnection(IConnection connection)
        {
            lock (s_connectionWorking)
            {
                TranslatorStatus status;
                if (!s_connectionWorking.TryGetValue(connection, out status))
                    return true;
                else
                    return ( status == TranslatorStatus.Open );
            }
        }

        /// <summary>
        /// Reopens a registered connection, but only if its own status reads Working. Otherwise the
        /// close is queued instead of raising Open.
        /// </summary>
        static public void ConnectionValidated(IConnection connection)
        {
            // We don't want to close the open connection.
            if (ReferenceEquals(connection, Connection_Unconnected.Instance))
                return;

            TranslatorStatus status;
            lock (s_connectionWorking)
            {
                if (!s_connectionWorking.TryGetValue(connection, out status))
                    return;   // It isn't registered - so we don't care.
                
                // SetConnectionError is queued rather than called here because it takes the same
                // lock and raises the event, which must happen outside it.
                if (connection.Status.Status != StatusConnection.Working)
                {
                    ThreadInvoker.BeginInvoke(new Action<IConnection>(SetConnectionError), connection);
                    return;
                }

                // Change the connections to usable
                status = TranslatorStatus.Open;
                s_connectionWorking[connection] = status;
            }
            // This is raised even when the connection was already Open, so subscribers may see
            // repeated Open events.
            s_commStatusChanged.Invoke(null, new TranslatorStatusEventArgs(connection, status));
        }

        protected DataManager Owner { get; private set; }

        public IConnection Connection { get { return m_connection; } }
        IConnection m_connection;

        protected internal System.Xml.XmlNode LoadNode { get { return m_loadNode; } }
        System.Xml.XmlNode m_loadNode;

        public void Initialize(IConnection connection, System.Xml.XmlNode loadNode, 
            DataManager owner)
        {
            // The fields are set before the owner check, so a translator that throws here is still
            // left holding the connection and owner.
            m_connection = connection;
            m_loadNode = loadNode;
            Owner = owner;
            // The owner must already point at this translator, which lets one DataManager own only
            // one translator. A null owner skips the check.
            if ((owner.IsNotNull()) && (!owner.Translator.RefEquals(this)))
            {
                throw new InvalidOperationException("Cannot set a second translator for a DataManager");
            }
            // Registration must run before the subclass Initialize, so the connection is tracked
            // and its current status known by the time subclass setup runs.
            RegisterTranslator(this);
            Initialize();
        }

        protected virtual void Initialize()
        { }

        #region Clone Helper Methods

        public abstract Version DataSourceVersion
        {
            get;
        }

        protected abstract Translator CloneWithoutData();

        ICatalogObject ICatalogObject.CloneWithoutData()
        {
            return CloneWithoutData();
        }

        #endregion Clone Helper Methods
    }

    [System.Diagnostics.DebuggerStepThrough]
    public class TranslatorStatusEventArgs : EventArgs
    {
        public IConnection Connection { get; private set; }
        public TranslatorStatus Status { get; private set; }

        public TranslatorStatusEventArgs(IConnection connection, TranslatorStatus status)
        {
            Connection = connection;
            Status = status;
        }
    }
}

/*
 * Tracks a node's last used ConnectionInfo as a timestamped value and reports changes through that
 * node. Setting LastConnection stores the value with the current UTC time, marks the node dirty
 * and sends a successful data-read notification with this object as the source; the starting value
 * is null.
 */
using BRIROTO.BasicObjects;

namespace BRIROTO.DataModel
{
    [System.Diagnostics.DebuggerStepThrough]
    internal class SavedConnectionChange : ISavedConnectionChange
    {
        private Node m_node;

        public SavedConnectionChange(Node node)
        {
            m_node = node;
        }

        private KindredData<ConnectionInfo> m_lastConnection = new KindredData<ConnectionInfo>(null);
        public ConnectionInfo LastConnection
        {
            get { return m_lastConnection.Value_Data; }
            set
            {
                var changedValue = new KindredData<ConnectionInfo>(System.DateTime.UtcNow, value);
                m_lastConnection = changedValue;

                var changingInfo = new DataChangingInfo(new DataChangingDatum(changedValue, this, ResultInfo.GetSuccessResult()));
                m_node.IsDirty = true;
                m_node.SendDataRead(changingInfo);
            }
        }

        public KindredData<ConnectionInfo> LastRead
        {
            get { return m_lastConnection; }
        }

        /// <summary>
        /// Both LastRead views return the same stored value, one typed and one untyped.
        /// </summary>
        KindredData IChangingValue.LastRead
        {
            get { return m_lastConnection; }
        }

        public IConnection Connection
        {
            get { return m_node.Connection; }
        }

        public IEventSource EventSource
        {
            get { return m_node; }
        }

    }
}

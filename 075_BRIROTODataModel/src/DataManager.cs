using System;
using System.Collections.Generic;

using BRIROTO.BasicObjects;

using System.Xml;
using System.Xml.XPath;
using System.Xml.Xsl;
using ElnoVan;
using en = ElnoVan.XmlParsing.Entities;

namespace BRIROTO.DataModel
{
    /// <summary>
    /// Data manager keyed by a Guid. It raises read events both to its own listeners and to its
    /// node.
    /// </summary>
    public abstract class DataManager : NodeCacheable, IEventSource
    {
        /// <summary>
        /// Can the MELVIZAObject read from the database?
        /// </summary>
        public abstract CanWorkResult CanRead();
        /// <summary>
        /// Can the MELVIZAObject save to the database?
        /// </summary>
        public abstract CanWorkResult CanWrite();

        /// <summary>
        /// XmlData - should contain all the basic config data from the XML, such as Guids, layout, etc.
        /// </summary>
        internal XmlNode XmlData { get; set; }

        public abstract IConnection Connection { get; }
        public Translator Translator { get; internal set; }
        /// <summary>
        /// All Arches objects have a guid associated with this object.
        /// </summary>
        public Guid DataGuid { get { return (Guid)CollectionKey; } }

        internal DataManager(Guid primaryGuid)
        {
            this.CollectionKey = primaryGuid;
            this.Translator = null;
        }

        /// <summary>
        /// Listeners are held through a WeakEvent, so subscribing does not by itself keep a
        /// subscriber alive.
        /// </summary>
        private WeakEvent<DataChangingInfo> m_readEvent = new WeakEvent<DataChangingInfo>();
        /// <summary>
        /// Event fired when data is read from the Arches system.
        /// </summary>
        public event EventHandler<DataChangingInfo> DataRead
        {
            add
            {
                m_readEvent.Add(value);
            }
            remove
            {
                m_readEvent.Remove(value);
            }
        }

        /// <summary>
        /// Call this function to cause the event DataRead to fire.
        /// </summary>
        /// <param name="datum"></param>
        public virtual void FireDataRead(DataChangingDatum datum)
        {
            this.m_readEvent.Invoke(this, new DataChangingInfo(datum));
            // The node is notified after the manager's own listeners. Nothing is sent to a node
            // when none is set.
            if(this.Node.IsNotNull()) ((Node)this.Node).FireDataChanged(datum);
        }

        /// <summary>
        /// Call this function to cause the event DataRead to fire.
        /// </summary>
        /// <param name="data"></param>
        public virtual void FireDataRead(DataChangingInfo data)
        {
            this.m_readEvent.Invoke(this, data);
            if (this.Node.IsNotNull()) ((Node)this.Node).FireDataChanged(data);
        }

        internal override InitResult BaseInitialize()
        {
            lock (this)
            {
                // The node and XML data are copied in only on the first initialisation, before the
                // base initialisation runs.
                if (InitResult.InitAmount == 0)
                {
                    if (this.Owner != null) this.InternalNode = (Node)this.Owner.Node;
                    // Assumes the base cache is a DataManager. If it is not, the "as" cast yields
                    // null and this line throws.
                    if (BaseCache != null) XmlData = (BaseCache as DataManager).XmlData;
                }
            }
            return base.BaseInitialize();
        }
    }
}

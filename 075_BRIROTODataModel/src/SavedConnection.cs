/*
 * Serializable record of a connection: its path, display name, connection type Guid and
 * catalog-saved forms of the connection and node creator types. It can be made from live objects
 * or from a ConnectionInfo, and GetConnectionInfo turns it back into a ConnectionInfo without live
 * objects, so later node creation instantiates fresh ones.
 */
using System;
using ElnoVan;
using BRIROTO.BasicObjects;
using System.Reflection;
using log4net;
using System.Runtime.Serialization;

namespace BRIROTO.DataModel
{
    [Serializable()]
    public class SavedConnection
    {
        public string ConnectionPath { get; private set; }

        public string ConnectionUserPath { get; private set; }

        private object m_connectionSave;
        private object m_nodeCreatorSave;

        /// <summary>
        /// Marked optional so data serialized without this field still deserializes, leaving it as
        /// Guid.Empty.
        /// </summary>
        [OptionalField]
        private Guid m_connectionGuid;

        public string ConnectionName { get; private set; }

        private SavedConnection() { }

        /// <summary>
        /// Returns null rather than a partial record when the connection opts out of saving or when
        /// the catalog cannot save either type.
        /// </summary>
        public static SavedConnection Create(IConnection connection, NodeCreator nodeCreator)
        {
            if (!connection.SaveConnection)
                return null;

            var getConn = ObjectCatalog.SaveObjectType(connection);
            if (!getConn.ResultInfo.IsSuccess)
            {
                return null;
            }

            var getNode = ObjectCatalog.SaveObjectType(nodeCreator);
            if (!getNode.ResultInfo.IsSuccess)
            {
                return null;
            }

            return new SavedConnection()
            {
                m_connectionSave = getConn.ResponseData,
                m_nodeCreatorSave = getNode.ResponseData,
                ConnectionPath = connection.ConnectionPath,
                ConnectionUserPath = connection.ConnectionPath,
                ConnectionName = connection.Name,
                m_connectionGuid = connection.PrimaryConnectionType,
            };
        }

        public static SavedConnection Create(ConnectionInfo info)
        {
            // No name is available from a ConnectionInfo, so ConnectionName is empty and both
            // paths take the info's path.
            return new SavedConnection()
            {
                ConnectionName = string.Empty,
                ConnectionUserPath = info.ConnectionPath,
                ConnectionPath = info.ConnectionPath,
                m_connectionGuid = info.ConnectionGuid,
                m_connectionSave = ObjectCatalog.GetSavedObjectType(info.ConnectionType),
                m_nodeCreatorSave = ObjectCatalog.GetSavedObjectType(info.NodeCreatorType),
            };
        }

        public ConnectionInfo GetConnectionInfo()
        {
            return new ConnectionInfo(ObjectCatalog.GetTypeInfo(m_connectionSave), ObjectCatalog.GetTypeInfo(m_nodeCreatorSave),
                this.m_connectionGuid, ConnectionPath);
        }

        
    }
}

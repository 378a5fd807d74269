/*
 * Describes how to rebuild a connection and its node creator: the two types as TypeInfo, a
 * connection type Guid and a path, optionally alongside the live connection and creator it was
 * captured from. Create captures the live objects, Clone and the internal constructor (used when
 * rebuilding from SavedConnection) leave them null, and ChangePath keeps them with a new path.
 * Every CreateNode overload funnels into the internal four-argument version, which reuses the live
 * connection while it is still open and otherwise instantiates both types, opens the path and
 * hands the connection to the creator. ValidatePath makes the same live-or-instantiate choice but
 * only asks the connection to check the path.
 */
using System;
using BRIROTO.DataModel.ConfigXml;
using BRIROTO.BasicObjects;
using ElnoVan;
using log4net;

namespace BRIROTO.DataModel
{
    public class ConnectionInfo
    {
        internal TypeInfo ConnectionType
        {
            get;
            private set;
        }

        internal TypeInfo NodeCreatorType
        {
            get;
            private set;
        }

        internal Guid ConnectionGuid
        {
            get;
            private set;
        }

        public string ConnectionPath
        {
            get;
            private set;
        }

        /// <summary>
        /// Prefers the live connection's display text when it implements IConnectionDisplay and
        /// returns a non-empty value; otherwise it falls back to ConnectionPath, which is also the
        /// result for instances without a live connection.
        /// </summary>
        public string ConnectionPathDisplay
        {
            get
            {
                if (!(m_originalConnection is IConnectionDisplay))
                    return ConnectionPath;

                if (string.IsNullOrEmpty(((IConnectionDisplay)m_originalConnection).ConnectionPathDisplay))
                    return ConnectionPath;

                return ((IConnectionDisplay)m_originalConnection).ConnectionPathDisplay;
            }
        }

        /// <summary>
        /// Live objects captured by Create; null after Clone or the internal constructor, in which
        /// case work falls back to the stored TypeInfo values.
        /// </summary>
        private IConnection m_originalConnection;
        private NodeCreator m_originalNodeCreator;

        /// <summary>
        /// Hands out a data-free clone of the captured creator so callers do not share its state;
        /// without one, the object built from NodeCreatorType is cast directly.
        /// </summary>
        public NodeCreator GetNodeCreator()
        {
            if (m_originalNodeCreator.IsNotNull())
                return m_originalNodeCreator.CloneWithoutData();

            return (NodeCreator)NodeCreatorType.GetObject().ResponseData;
        }

        /// <summary>
        /// Used by the object initializers in this class, which set the private setters and fields
        /// directly.
        /// </summary>
        private ConnectionInfo() { }

        internal ConnectionInfo(TypeInfo connectionInfo, TypeInfo nodeCreatorInfo, Guid connectionGuid, string connectionPath)
        {
            m_originalConnection = null;
            m_originalNodeCreator = null;

            ConnectionType = connectionInfo;
            NodeCreatorType = nodeCreatorInfo;
            ConnectionGuid = connectionGuid;
            ConnectionPath = connectionPath;
        }

        /// <summary>
        /// The live connection and creator are carried over, and the live branch of CreateNode does
        /// not reopen anything, so the new path only takes effect once the live connection is
        /// closed, disposed or absent.
        /// </summary>
        public ConnectionInfo ChangePath(string newPath)
        {
            return new ConnectionInfo()
            {
                ConnectionGuid = this.ConnectionGuid,
                ConnectionPath = newPath,
                ConnectionType = this.ConnectionType,
                m_originalConnection = this.m_originalConnection,
                m_originalNodeCreator = this.m_originalNodeCreator,
                NodeCreatorType = this.NodeCreatorType,
            };
        }

        /// <summary>
        /// Returns null when the connection opts out of saving; nodeCreator must be non-null
        /// because its type is recorded. ConnectionGuid is taken from the connection's
        /// PrimaryConnectionType.
        /// </summary>
        public static ConnectionInfo Create(IConnection connection, NodeCreator nodeCreator)
        {
            if (!connection.SaveConnection)
                return null;

            return new ConnectionInfo()
            {
                m_originalConnection = connection,
                m_originalNodeCreator = nodeCreator,
                ConnectionType = new TypeInfo(connection.GetType()),
                NodeCreatorType = new TypeInfo(nodeCreator.GetType()),
                ConnectionGuid = connection.PrimaryConnectionType,
                ConnectionPath = connection.ConnectionPath,
            };
        }

        /// <summary>
        /// Convenience overloads default to no base cache, no forced reload and a non-verifying
        /// build.
        /// </summary>
        public ResponseMessage<INode> CreateNode(LongTaskData taskData)
        {
            return CreateNode(taskData, null);
        }

        public ResponseMessage<INode> CreateNode(LongTaskData taskData, Node baseCache)
        {
            return CreateNode(taskData, baseCache, ForceReloadOptions.None);
        }

        public ResponseMessage<INode> CreateNode(LongTaskData taskData, Node baseCache, ForceReloadOptions forceRecreate)
        {
            return CreateNode(taskData, baseCache, forceRecreate, false);
        }

        /// <summary>
        /// Without a live connection, a new ConnectionType instance is created just to validate the
        /// path; if creating it fails, the creation error message becomes an Error validation
        /// result.
        /// </summary>
        public ValidateResponse<string> ValidatePath()
        {
            IConnection connection = m_originalConnection;

            if (connection.IsNull())
            {
                var getData = ConnectionType.GetObject();
                if (!getData.ResultInfo.IsSuccess)
                {
                    return new ValidateResponse<string>(new ValidateResultInfo(ValidateResult.Error, getData.ResultInfo.ErrorMessage));
                }

                connection = (IConnection)getData.ResponseData;
            }

            return connection.ValidatePath(ConnectionPath);
        }

        /// <summary>
        /// Verifying always builds a fresh connection and creator, even when a live one is open, so
        /// verification never touches the live connection.
        /// </summary>
        internal ResponseMessage<INode> CreateNode(LongTaskData taskData, Node baseCache, ForceReloadOptions forceRecreate, bool isVerifyingNode)
        {
            IConnection connection;
            NodeCreator nodeCreator;
            bool isOriginalConnection = false;
            if (!isVerifyingNode && m_originalConnection.IsNotNull() && !m_originalConnection.IsDisposed && m_originalConnection.IsConnected)
            {
                connection = m_originalConnection;
                isOriginalConnection = true;
                // The creator is cloned without data on each call, so repeated calls do not share
                // creator state.
                nodeCreator = m_originalNodeCreator.CloneWithoutData();
            }
            else
            {
                var getConn = ConnectionType.GetObject();
                var getNodeCreator = NodeCreatorType.GetObject();

                if (!getConn.ResultInfo.IsSuccess)
                {
                    return new ResponseMessage<INode>(getConn);
                }
                if (!getNodeCreator.ResultInfo.IsSuccess)
                {
                    return new ResponseMessage<INode>(getNodeCreator);
                }

                connection = getConn.ResponseData as IConnection;
                nodeCreator = getNodeCreator.ResponseData as NodeCreator;

                // An 'as' cast yields null for an object of the wrong type, so a mismatch here
                // means GetObject produced something that is not an IConnection or NodeCreator.
                if (!RefEqualityExtensions.RefEquals(getConn.ResponseData, connection) ||
                    !RefEqualityExtensions.RefEquals(getNodeCreator.ResponseData, nodeCreator))
                {
                    return new ResponseMessage<INode>(new ExceptionResult(new Exception("Bad data specified for Node")));
                }

                // Only freshly created connections are opened here; a failed open disposes the new
                // instance and returns the open result as the error.
                ResultInfo openResult = connection.Open(this.ConnectionPath);
                if (!openResult.IsSuccess)
                {
                    connection.Dispose();
                    return new ResponseMessage<INode>(openResult);
                }
            }

            // The owning task, when present, is given the connection before the creator runs.
            if (taskData.OwnerTask.IsNotNull())
            {
                taskData.OwnerTask.Connection = connection;
            }

            // The flag is copied onto the creator so CreateInitializedNode can pass it on to the
            // node's ManageConnection.
            nodeCreator.IsVerifyingNode = isVerifyingNode;
            var nodeResponse = nodeCreator.CreateNode(taskData, baseCache, connection, ConnectionGuid, forceRecreate);

            // A newly created connection is disposed on failure because nothing else holds it; the
            // live original is left alone.
            if (!nodeResponse.ResultInfo.IsSuccess && !isOriginalConnection)
            {
                connection.Dispose();
            }

            return nodeResponse;
        }

#region Clone
        /// <summary>
        /// Keeps only the rebuildable description, so the copy always instantiates new objects in
        /// CreateNode and ValidatePath.
        /// </summary>
        public ConnectionInfo Clone()
        {
            return new ConnectionInfo()
            {
                m_originalConnection = null,
                m_originalNodeCreator = null,
                ConnectionType = this.ConnectionType,
                NodeCreatorType = this.NodeCreatorType,
                ConnectionGuid = this.ConnectionGuid,
                ConnectionPath = this.ConnectionPath,
            };
        }
#endregion

        [Obsolete("This type of fixing should not be in this project.  Move it to FenleRo-Comm")]
        public void UpdateMachineName()
        {
            // The path is expected to start with a machine name followed by '!'; the text up to
            // the first '!' is taken, so a path without '!' makes Substring throw. Every
            // occurrence of that prefix plus '!' is then replaced, e.g. 'PC1!Data' on machine PC2
            // becomes 'PC2!Data'.
            string oldMachineName = ConnectionPath.Substring(0, ConnectionPath.IndexOf('!'));
            ConnectionPath = ConnectionPath.Replace(oldMachineName + '!', System.Environment.MachineName + '!');
        }
    }
}

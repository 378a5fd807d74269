/*
 * Abstract base for objects that build nodes from an open connection; subclasses supply
 * CreateNode, CanCreateNode and a data-free clone. The protected CreateInitializedNode helpers
 * fetch the node from ObjectCatalog and, on success, stamp it with a ConnectionInfo for this
 * connection and creator and with the current verifying flag.
 */
using BRIROTO.BasicObjects;
using System;
using System.Collections.Generic;

namespace BRIROTO.DataModel
{
    public abstract class NodeCreator : ICatalogObject
    {
        /// <summary>
        /// Set by ConnectionInfo before each CreateNode call and copied onto the node's
        /// ManageConnection by CreateInitializedNode.
        /// </summary>
        internal bool IsVerifyingNode = false;

        public abstract ResponseMessage<INode> CreateNode(LongTaskData taskData, INode baseCache, IConnection connection, Guid primaryConnectionType, ForceReloadOptions forceRecreate);

        public abstract ResponseMessage<bool> CanCreateNode(IConnection connection, string connectionPath);

        protected internal abstract NodeCreator CloneWithoutData();
        ICatalogObject ICatalogObject.CloneWithoutData()
        {
            return CloneWithoutData();
        }

        public ResponseMessage<INode> CreateNode(LongTaskData taskData, INode baseCache, IConnection connection, Guid primaryConnectionType)
        {
            return CreateNode(taskData, baseCache, connection, primaryConnectionType, ForceReloadOptions.None);
        }

        protected ResponseMessage<Node> CreateInitializedNode(Node baseCache, ModuleId id, IConnection connection)
        {
            var result = ObjectCatalog.GetNode(baseCache, id, connection);
            if (result.ResultInfo.IsSuccess)
            {
                // LastConnection becomes null when the connection has SaveConnection false,
                // because ConnectionInfo.Create returns null in that case.
                result.ResponseData.SavedConnection.LastConnection = ConnectionInfo.Create(connection, this);
                ((ManageConnection)result.ResponseData.ManageConnection).IsVerifyingNode = this.IsVerifyingNode;
            }

            return result;
        }

        protected ResponseMessage<Node> CreateInitializedNode(Node baseCache, IList<ModuleCatalogIdPart> idParts, IConnection connection)
        {
            return CreateInitializedNode(baseCache, new UnknownId(idParts), connection);
        }
    }


}

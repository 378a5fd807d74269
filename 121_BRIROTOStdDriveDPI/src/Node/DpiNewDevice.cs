/*
 * Catalog entries for adding a device. Each CreateMe clones the template node offline and loads
 * configuration into the clone, leaving the template untouched. DpiNewDevice loads exactly its
 * real id. DpiNewDrive searches the config-level or custom-level databases for the same id and
 * loads the newest version it finds. Classification comes from the template's catalog.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using ElnoVan;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;

namespace BRIROTO.StdDrive.DPI.Node
{
    internal class DpiNewDevice : INewDeviceData
    {
        private DpiNode m_node;
        private DpiId m_realId;
        private DpiSiId m_virtualId;

        /// <summary>
        /// Each read makes a new offline clone, so each CreateMe works on its own node.
        /// </summary>
        protected DpiNode CopyNode
        {
            get
            {
                return (DpiNode)m_node.CloneAndInitOffline();
            }
        }

        public DpiNewDevice(DpiNode node, DpiId realId, DpiSiId virtualId)
        {
            m_node = node;
            m_realId = realId;
            m_virtualId = virtualId;
        }

        public virtual ResponseMessage<INode> CreateMe()
        {
            DpiNode node = CopyNode;

            //Now init the node with xml
            ResultInfo result = node.LoadConfigData(m_realId);
            // On a load failure only the result is returned, with no node.
            if (result.IsSuccess == false)
            {
                return new ResponseMessage<INode>(result);
            }

            return new ResponseMessage<INode>(node, DateTime.UtcNow);
        }

        public System.Drawing.Image Image
        {
            get;
            set;
        }

        public string Name
        {
            get;
            set;
        }

        public string Classification
        {
            get
            {
                string[] val;
                // Looks up by RealId, or by VirtualId when RealId is null. Example: parts "Drives"
                // and "AC" give "Drives/AC".
                if (m_node.Try_GetCatalogClassification(RealId.IsNotNull() == true ? RealId : VirtualId, out val) == true)
                {
                    string value = string.Empty;
                    foreach (string s in val.Take(val.Length))
                    {
                        value += s + "/";
                    }
                    value = value.TrimEnd('/');
                    return value;
                }
                else
                {
                    // Falls back to the text for an unknown classification when the catalog has no
                    // entry.
                    return BRIROTO.DataModel.Node.GetClassificationText(NodeClassification.Unknown);
                }
            }
        }

        public DpiId RealId { get { return m_realId; } }
        public DpiSiId VirtualId { get { return m_virtualId; } }
    }

    internal class DpiNewDrive : DpiNewDevice
    {
        /// <summary>
        /// Chooses between config-level and custom-level database search in CreateMe.
        /// </summary>
        private bool m_isConfigLevelDrive;

        public DpiNewDrive(DpiNode node, DpiId realId, DpiSiId virtualId, bool isConfigLevelDrive)
            : base(node, realId, virtualId)
        {
            m_isConfigLevelDrive = isConfigLevelDrive;
        }

        public override ResponseMessage<INode> CreateMe()
        {
            DpiNode ccNode = CopyNode;

            List<ValuePair<DpiId, DpiSiId>> databaseFiles;
            // The starting candidate is the entry's own ids, and the loop replaces it only with a
            // strictly newer file.
            ValuePair<DpiId, DpiSiId> databaseFile = new ValuePair<DpiId, DpiSiId>(RealId, VirtualId);

            if (m_isConfigLevelDrive == true)
            {
                IDatabaseSearcher configSearcher;
                // Without a search level for this id, an error with empty text is returned.
                if (DpiId.TryGetConfigLevelForId(ccNode.DatabaseSearcher, RealId, out configSearcher) == false)
                {
                    return new ResponseMessage<INode>(new ResultInfo(new ResultInfoErrorText()));
                }

                databaseFiles = DpiId.GetAllDatabasesInConfig(configSearcher, null, RealId, true, DpiIdType.None);
            }
            else
            {
                IDatabaseSearcher customSearcher;
                if (DpiId.TryGetCustomLevelForId(ccNode.DatabaseSearcher, RealId, out customSearcher) == false)
                {
                    return new ResponseMessage<INode>(new ResultInfo(new ResultInfoErrorText()));
                }

                databaseFiles = DpiId.GetAllDatabasesInCustom(customSearcher, null, RealId, true, DpiIdType.None);
            }

            if (databaseFiles.Count == 0)
            {
                return new ResponseMessage<INode>(new ResultInfo(new ResultInfoErrorText()));
            }

            //Now find the most recent version
            foreach (ValuePair<DpiId, DpiSiId> file in databaseFiles)
            {
                // A file wins when one version part is greater and the other is not smaller.
                // Example: with current 2/1, both 3/1 and 2/2 win, but 3/0 does not, so mixed
                // pairs keep the earlier pick.
                if ((file.Value1.NormalVersion > databaseFile.Value1.NormalVersion && file.Value1.CustomVersion >= databaseFile.Value1.CustomVersion) ||
                    (file.Value1.NormalVersion >= databaseFile.Value1.NormalVersion && file.Value1.CustomVersion > databaseFile.Value1.CustomVersion))
                {
                    databaseFile = file;
                }
            }

            //Now init the node
            try
            {
                //Now init the node with xml
                ResultInfo result = ccNode.LoadConfigData(databaseFile.Value1);
                if (result.IsSuccess == false)
                {
                    return new ResponseMessage<INode>(result);
                }
            }
            catch (Exception e)
            {
                // The clone is disposed, and the exception becomes the result.
                ccNode.Dispose();
                return new ResponseMessage<INode>(e);
            }

            // Success returns the node's TotalInitResult rather than the load result.
            return new ResponseMessage<INode>(null, ccNode.TotalInitResult, ccNode, DateTime.UtcNow);
        }
    }

}

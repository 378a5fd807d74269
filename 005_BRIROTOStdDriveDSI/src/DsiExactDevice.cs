using System;
using System.Drawing;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using ElnoVan;
using log4net;
using System.Resources;

namespace BRIROTO.StdDrive.DSI
{
    /// <summary>
    /// Defines an object with enough information to create an exact device.
    /// </summary>
    class DsiExactDevice : IDsiNewDeviceData
    {
        #region Private fieldss

        /// <summary>
        /// The node used as a template; CreateMe clones it and never changes it.
        /// </summary>
        private DsiNode m_manager;
        private DsiId m_id;

        #endregion

        #region Private Propterties

        /// <summary>
        /// Gets a copy of the owning manager node
        /// </summary>
        protected DsiNode CopyNode
        {
            // Each get makes a new offline clone, so every call returns a distinct node that the
            // caller then owns.
            get { return (DsiNode)m_manager.CloneAndInitOffline(); }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DsiExactDevice"/> class based on all the needed fields.
        /// </summary>
        /// <param name="manager">The manager.</param>
        /// <param name="id">The Dsi Id.</param>
        public DsiExactDevice(DsiNode manager, DsiId id)
        {
            m_manager = manager;
            m_id = id;
        }

        #endregion

        #region INewDeviceData Members

        /// <summary>
        /// Creates the device represented by this instance.
        /// </summary>
        /// <returns></returns>
        public virtual ResponseMessage<INode> CreateMe()
        {
            DsiNode created = CopyNode;

            // A failed config load returns only the failure; the cloned node is not returned.
            ResultInfo load = created.LoadConfigData(m_id);
            if (!load.IsSuccess)
            {
                return new ResponseMessage<INode>(load);
            }

            // Success still reports TotalInitResult, so a loaded node may come back with
            // initialization warnings.
            return new ResponseMessage<INode>(null, created.TotalInitResult, created, DateTime.UtcNow);            
        }

        /// <summary>
        /// Gets the image.
        /// </summary>
        /// <value>The image.</value>
        public Image Image
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>The name.</value>
        public String Name
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the catalog classification text of the device.
        /// </summary>
        public String Classification
        {
            get
            {
                String[] classification;

                // Joins the catalog path with '/', for example {"Drives","Comms"} becomes
                // "Drives/Comms"; the trailing '/' is then trimmed.
                if (m_manager.Try_GetCatalogClassification(out classification))
                {
                    String classText = String.Empty;
                    foreach (String classification_part in classification)
                    {
                        classText += classification_part + "/";
                    }
                    classText = classText.TrimEnd('/');
                    return classText;
                }
                // Used when the manager has no catalog classification.
                return Node.GetClassificationText(NodeClassification.Unknown); 
            }
        }

        /// <summary>
        /// Gets the Dsi Id that the device represents.
        /// </summary>
        /// <value>The module id.</value>
        public DsiId ModuleId
        {
            get { return m_id; }
        }

        #endregion
    }

}

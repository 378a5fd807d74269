using System;
using System.IO;
using Microsoft.VisualStudio.Shell;

using JALROTIX.PVcPrjOrgPackage.Interfaces;
using ZalveLia.Acf;
using ZalveLia.Acf.Control.Iec61131;
using ZalveLia.Acf.Core.Authoring;
using ZalveLia.Acf.DeviceManagement;
using SELDALOR.PVC.vsx.Nodes;

namespace SELDALOR.PVC.vsx
{
    /// <summary>
    /// The project document of an operator-panel project ("PVc Project"): the package file whose lines name the
    /// project's panel application (read by PvcNodeType, written by the nodes when the document is saved), and the
    /// nodes of the application that the node types hand to it.
    /// </summary>
    public class PvcLibrary : AcfSymbolicElement, IAcfCamProject, IAcfDocument, IAcfConfigurationCollectionProvider
    {
        private FileInfo m_fileInfo;
        private string m_name = "PVc Project";
        private bool m_dirty;

        public PvcLibrary(FileInfo file)
        {
            Load(file);
        }

        #region Nodes of the application
        public PvcNode PvcNode { get; set; }

        public PvcTagNode PvcTagNode { get; set; }

        public PvcRecipeNode PvcRecipeNode { get; set; }

        public PvcAlarmNode PvcAlarmNode { get; set; }

        public PvcScreenNode PvcScreenNode { get; set; }

        public PvcScreensNode PvcScreensNode { get; set; }
        #endregion

        /// <summary>
        /// Set when the shell closes: closing the document then has the project organizer remove the application's
        /// temporary folder.
        /// </summary>
        public bool CleanPvcTempAppDirectory { get; set; }

        #region IAcfCamProject Members
        public IAcfDocument Document
        {
            get { return this; }
        }

        public ZalveLia.Acf.Fieldbus.Monitor.IAcfOnlineSessionManager OnlineSessionManager
        {
            get { return new AcfOnlineSessionManager(); }
        }
        #endregion

        #region IAcfDocument Members
        public string Moniker
        {
            get { return m_fileInfo == null ? null : m_fileInfo.FullName; }
        }

        public bool IsDirty
        {
            get { return m_dirty; }
            set
            {
                if (value != m_dirty)
                {
                    m_dirty = value;
                    NotifyPropertyChanged("IsDirty");
                }
            }
        }

        public event EventHandler<AcfDocumentSavingEventArgs> DocumentSaving;

        public event EventHandler<AcfDocumentSavedEventArgs> DocumentSaved;
        #endregion

        public void Load(FileInfo file)
        {
            m_fileInfo = file;
        }

        /// <summary>The nodes write the package file while the document is saved.</summary>
        public void Save()
        {
            if (m_fileInfo == null)
            {
                throw new InvalidOperationException("Save()");
            }
            if (DocumentSaving != null)
                DocumentSaving(this, new AcfDocumentSavingEventArgs(m_fileInfo.FullName));
            if (DocumentSaved != null)
                DocumentSaved(this, new AcfDocumentSavedEventArgs());
            IsDirty = false;
        }

        public void Close()
        {
            if (CleanPvcTempAppDirectory)
            {
                IPVcPrjOrgService service = Package.GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
                if (service != null)
                {
                    service.CleanupApplicationTempDirectory();
                }
            }
            IsDirty = false;
        }

        #region IAcfConfigurationCollectionProvider Members
        /// <summary>The configurations of the project: the application nodes under the project node.</summary>
        public IAcfCollection<IAcfConfiguration> Configurations
        {
            get
            {
                AcfCollection<IAcfConfiguration> result = new AcfCollection<IAcfConfiguration>();
                IAcfTreeNode projectNode = PvcNode == null ? null : ((AcfTreeNode)PvcNode).Parent;
                if (projectNode != null)
                {
                    foreach (IAcfTreeNode node in projectNode.Nodes)
                    {
                        IAcfConfiguration config = node as IAcfConfiguration;
                        if (config != null)
                        {
                            result.Add(config);
                        }
                    }
                }
                return result;
            }
        }
        #endregion

        protected override string GetNameCore()
        {
            return m_name;
        }

        protected override void SetNameCore(string newName)
        {
            m_name = newName;
        }
    }
}

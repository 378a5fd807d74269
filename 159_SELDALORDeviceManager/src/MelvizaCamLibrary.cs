/*
 * Represents one .melviza project file as a host document and answers the host's provider queries
 * for it. Load only records the file path. Device nodes and configurations are read live: the code
 * finds the solution project whose CamProject is this same instance and scans that project's top
 * tree nodes. Saving reads the device list kept in the project's module extension, uploads the
 * loaded device roots through a modal process, rewrites the project file as a list of device file
 * names and then recomputes the dirty flag from the devices. On instances built with the
 * parameterless constructor, list and property changes also mark the project dirty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using ZalveLia.Acf;
using ZalveLia.Acf.Control.Iec61131;
using ZalveLia.Acf.Control.Network;
using ZalveLia.Acf.Core.Authoring;
using ZalveLia.Acf.Core.DistributedComponents;
using ZalveLia.Acf.Core.Library;
using ZalveLia.Acf.DeviceManagement;
using System.IO;
using Microsoft.VisualStudio.TextManager.Interop;
using System.Diagnostics;
using System.Threading;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.GUI.Correlation.MelvizaCorrelation;
using BRIROTO.GUI.Utilities;
using BRIROTO.GUI.MainPage.MainPage;
using Microsoft.VisualStudio.Shell.Interop;
using SELDALOR.GUI.Action;
using SELDALOR.CatalogService;
using ElnoVan;
using System.Collections;
using Microsoft.VisualStudio.Shell;
using System.Windows.Forms;
using System.Windows.Threading;
using SELDALOR.ShellInterop;
using System.Xml.Linq;
using System.Linq;
using BRIROTO.GUI.IBaseUserControl;

namespace SELDALOR.DeviceManager
{
    /// <summary>
    /// Exposes an .melviza project to the host. Most collection providers return fresh empty
    /// collections; only device nodes and configurations are read from the project tree.
    /// </summary>
    public class MelvizaCamLibrary
        : AcfSymbolicElement, IAcfCamProject, IAcfDeviceManagementLibrary,
          IAcfNetworkInfoCollectionProvider, IAcfNetworkCollectionProvider,
          IAcfConnectionInfoCollectionProvider, IAcfConnectionCollectionProvider,
          IAcfDeviceInfoCollectionProvider, IAcfDeviceNodeCollectionProvider,
          IAcfConfigurationCollectionProvider, IDeviceCatalogCompatibility
    {
        private IServiceProvider m_serviceProvider;
        /// <summary>
        /// Set by Load(FileInfo), and by SaveAs after its save returns. Moniker, Save, FileInfo and
        /// GetFileSystemPath all read it, so Load must run before them.
        /// </summary>
        private FileInfo m_fileInfo;
        private bool m_dirty;

        public IAcfDocument Document
        {
            // The library is its own document, so the host's document and library views are the
            // same object.
            get { return this; }
        }

        #region Constructors
        /// <summary>
        /// Only this constructor wires the change events to IsDirty. It passes a null host to the
        /// other constructor, whose body runs first.
        /// </summary>
        public MelvizaCamLibrary()
            : this(null)
        {
            this.ListChanged += new ListChangedEventHandler(MelvizaCamLibrary_ListChanged);
            this.PropertyChanged += new PropertyChangedEventHandler(MelvizaCamLibrary_PropertyChanged);
        }

        void MelvizaCamLibrary_ListChanged(object sender, ListChangedEventArgs e)
        {
            // Any list change marks the project as needing a save. The flag is cleared only by
            // Close, by UpdateDirtyState or by the setter.
            IsDirty = true;
        }

        void MelvizaCamLibrary_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A property change of any name marks the project dirty.
            IsDirty = true;
        }

        public MelvizaCamLibrary(IServiceProvider host)
        {
            this.m_serviceProvider = host;
        }
        #endregion

        #region IAcfCamProject Members

        public IDictionary<String, System.Type> LinkedDocumentExtensions
        {
            get
            {
                // Each get builds a new empty dictionary, so no linked document types are declared
                // and entries added to it are not kept.
                return new System.Collections.Generic.Dictionary<String, System.Type>();
            }
        }

        public ZalveLia.Acf.Fieldbus.Debug.IAcfBreakpointManager BreakpointManager
        {
            get
            {
                // Each get makes a new breakpoint manager bound to this project, so a caller that
                // needs one instance must keep the reference.
                return new AcfBreakpointManager(this);
                
            }
        }

        public ZalveLia.Acf.IAcfPersistId DeserializeId(string stringId)
        {
            // No id string is ever resolved; every input gives null.
            return null;
        }

        public ZalveLia.Acf.Fieldbus.Monitor.IAcfOnlineSessionManager OnlineSessionManager
        {
            // Like BreakpointManager, this gives a new session manager on every get.
            get { return new AcfOnlineSessionManager(); }
        }

        #endregion

        #region IAcfDocument Members

        public bool IsDirty
        {
            get { return m_dirty; }
            set
            {
                // The guard raises the "IsDirty" notification only on a real change, so setting
                // true twice notifies once.
                if (value != m_dirty)
                {
                    m_dirty = value;
                    NotifyPropertyChanged("IsDirty");
                }
            }
        }

        public void Load(string moniker)
        {
            // Only Load(FileInfo) is supported; this overload and the parameterless one throw.
            throw new NotSupportedException();
        }

        public void Load()
        {
            throw new NotSupportedException();
        }

        public string Moniker
        {
            // Needs Load to have run first, because m_fileInfo is null until then. The path
            // changes only through SaveAs, since the setter throws.
            get { return this.m_fileInfo.FullName; }
            set { throw new NotSupportedException(); }
        }

        public void Close()
        {
            // Close only clears the dirty flag. The stored path is kept and IsClosed stays false,
            // so the document manager hands back this same cached instance on the next bind.
            this.IsDirty = false;
        }

        public event EventHandler<AcfDocumentSavedEventArgs> DocumentSaved;

        public event EventHandler<AcfDocumentSavingEventArgs> DocumentSaving;
        #endregion

        public FileInfo FileInfo { get { return this.m_fileInfo; } }
        /// <summary>
        /// Always false, so a cached instance is never treated as closed.
        /// </summary>
        public bool IsClosed { get { return false; } }

        public void Load(FileInfo file)
        {
            LoadProject(file);
        }
        
        public void Save(string moniker)
        {
            throw new NotSupportedException();
        }

        public void Save()
        {
            // Writes back to the loaded path. SaveAs calls the same routine with a new file.
            this.SaveProject(m_fileInfo, false);
        }

        public void SaveAs(FileInfo file)
        {
            //  Renaming the project when the path has changed.
            DirectoryInfo projectInfo = Directory.GetParent(file.FullName);
            // Example: saving to C:\Work\Plant\x.melviza sets Name to "Plant" unless the current
            // name already matches ignoring case, so "plant" is left as it is.
            if (!projectInfo.Name.Equals(this.Name, StringComparison.OrdinalIgnoreCase))
                this.Name = projectInfo.Name;
            this.SaveProject(file, true);
            // The stored path changes only after SaveProject returns, so a save that throws leaves
            // Moniker on the old file.
            this.m_fileInfo = file;
        }
        #region IAcfControllerDeviceInfoCollectionProvider members
        public IAcfCollection<IAcfDeviceNode> DevicesNodes
        {
            get
            {
                // Each get rebuilds the list from the current tree, so the result is a snapshot.
                return GetDeviceNodes();
            }
        }

        /// <summary>
        /// The project whose CamProject is this instance is used. Only direct children of the
        /// project node are scanned.
        /// </summary>
        private IAcfCollection<IAcfDeviceNode> GetDeviceNodes()
        {
            AcfCollection<IAcfDeviceNode> result = new AcfCollection<IAcfDeviceNode>();

            // Get the current project.
            IAcfProject proj = GetProjectToUse();
            if (proj == null)
            {
                return result;
            }
            // Get the tree.
            IAcfTreeNode projectNode = proj.FindTreeNode(proj.CamProject);

            // Loop through the tree looking for device nodes.
            foreach (IAcfTreeNode node in projectNode.Nodes)
            {
                // A node that implements both IAcfDeviceNode and IAcfConfiguration appears both
                // here and in Configurations.
                IAcfDeviceNode deviceNode = node as IAcfDeviceNode;
                if (deviceNode != null)
                {
                    result.Add(deviceNode);
                }
            }

            return result;
        }

        public IAcfCollection<IAcfDeviceInfo> DeviceInfos
        {
            // Like Connections, ConnectionInfos, Networks and NetworksInfos, this returns a new
            // empty collection on every get, so items added to it are not kept.
            get { return new AcfCollection<IAcfDeviceInfo>(); }
        }
        #endregion
        #region IAcfNetworkInfoCollectionProvider members

        public IAcfCollection<IAcfConnection> Connections
        {
            get { return new AcfCollection<IAcfConnection>(); }
        }

        public IAcfConnection CreateConnection(IAcfDeviceNode deviceNode)
        {

            // The device node is not passed to the connection; each call returns a new default
            // AcfConnection.
            AcfConnection result = new AcfConnection();
            return result;
        }

        public IAcfCollection<IAcfConnectionInfo> ConnectionInfos
        {
            get { return new AcfCollection<IAcfConnectionInfo>(); }
        }



        #endregion

        #region IAcfNetworkCollectionProvider members
        public IAcfNetwork CreateNetwork()
        {
            // The new network is not added to Networks, which stays empty.
            AcfNetwork result = new AcfNetwork();
            return result;
        }

        public IAcfCollection<IAcfNetwork> Networks
        {
            get { return new AcfCollection<IAcfNetwork>(); }
        }
        #endregion

        #region IAcfNetworkInfoCollectionProvider members

        public IAcfCollection<IAcfNetworkInfo> NetworksInfos
        {
            get { return new AcfCollection<IAcfNetworkInfo>(); }
        }


        #endregion

        #region IAcfConfigurationCollectionProvider members
        public IAcfCollection<IAcfConfiguration> Configurations
        {
            get
            {
                return GetConfigurations();
            }
        }

        private IAcfCollection<IAcfConfiguration> GetConfigurations()
        {
            AcfCollection<IAcfConfiguration> result = new AcfCollection<IAcfConfiguration>();

            // Uses the same lookup as GetDeviceNodes, so the result is empty when no solution
            // project owns this instance.
            IAcfProject acfProject = GetProjectToUse();
            if (acfProject == null)
            {
                return result;
            }
            // Get the tree.
            IAcfTreeNode projectNode = acfProject.FindTreeNode(acfProject.CamProject);

            // Loop through the tree looking for configurations.
            foreach (IAcfTreeNode node in projectNode.Nodes)
            {
                IAcfConfiguration config = node as IAcfConfiguration;
                if (config != null)
                {
                    result.Add(config);
                }
            }

            return result;
        }

        public IAcfConfiguration CreateConfiguration()
        {
            // Configurations cannot be created here. Callers get null, as they do from
            // CreateDistributionChannel, CreateEnvelopeConverter and CreateImportSession.
            return null;
        }
        #endregion

        #region IAcfCamProject memebers
        public IAcfDistributionChannel CreateDistributionChannel(Stream stream, Guid productionLayout)
        {
            return null;
        }

        public IAcfEnvelope CreateEnvelope()
        {
            // Every envelope is a new RADeviceDataBox. CreateExportSession wraps whichever
            // envelope it is given.
            IAcfEnvelope newEnvelop = new RADeviceDataBox();
            return newEnvelop;
        }

        public IAcfEnvelopeConverter CreateEnvelopeConverter()
        {
            return null;
        }

        public IAcfExportSession CreateExportSession(IAcfEnvelope envelope)
        {
             return new RaDeviceExportSession(envelope);
        }

        public IAcfImportSession CreateImportSession(IAcfEnvelope envelope)
        {
            return null;
        }

        private void SaveProject(FileInfo projectFile, bool isChangeFile)
        {
            if (projectFile == null)
            {
                throw new InvalidOperationException("SaveProject(" + projectFile + ")");
            }

            // The saving event carries the target path and is raised before any device data is
            // uploaded or written.
            NotifyLibrarySaving(projectFile);

            IAcfProject acfProject = GetProjectToUse();
            
            // The device list lives in this package's extension on the project. If it is absent,
            // an empty list is created and stored, so that save writes an empty manifest.
            IAcfProjectExtension ext = acfProject.GetModuleExtension(VSCT.GuidSeldaLorDeviceManagerPkg);
            IAcfElementExtension elemExt = ext.GetExtension(acfProject);
            if (!elemExt.ContainsKey(Resources.ProjectOwnedRADeviceNodes))
                elemExt[Resources.ProjectOwnedRADeviceNodes] = new ProjectOwnedRADeviceNodes();

            ProjectOwnedRADeviceNodes projectOwnedRadeviceNodes = elemExt[Resources.ProjectOwnedRADeviceNodes] as ProjectOwnedRADeviceNodes;

            List<ModalProcessNodeInfo> modalProcessNodeInfos = new List<ModalProcessNodeInfo>();

            // Only devices that have a root node take part in the upload, each paired with its
            // info name.
            foreach (RADeviceNodeInfo info in projectOwnedRadeviceNodes.RADeviceNodes)
            {
                if (info.RootNode.IsNotNull())
                {
                    modalProcessNodeInfos.Add(new ModalProcessNodeInfo() { Node = info.RootNode, NodeName = info.Name });
                }
            }
            MelvizaModalProcess.UploadNodesForSave(modalProcessNodeInfos, Win32WindowWrapper.CurrentProcessWindow);
            NotifyLibrarySaved();

            // The manifest is written after DocumentSaved is raised, so handlers of that event run
            // while the file on disk still holds the previous list.
            UpdateDeviceManifest(projectFile, projectOwnedRadeviceNodes);
            // A leftover Library2.melviza in the project folder is deleted after each save.
            FileInfo oldFile = new FileInfo(projectFile.DirectoryName + "//Library2.melviza");
            if (oldFile.Exists)
            {
                oldFile.Delete();
            }

            // The flag is recomputed rather than cleared, so the project stays dirty if any device
            // still reports Dirty after the upload.
            UpdateDirtyState();   
        }

        /// <summary>
        /// Overwrites the project file with one device file name per line, using each node's file
        /// name plus the native extension, with no directory. Any error is passed on to the caller.
        /// </summary>
        internal void UpdateDeviceManifest(FileInfo projectFile, ProjectOwnedRADeviceNodes projectOwnedRADeviceNodes)
        {
            try
            {
                //Create a new file to hold our valid .melviza 
                //files that are still in the project.
                StreamWriter projectWriter = projectFile.CreateText();

                for (int i = 0; i < projectOwnedRADeviceNodes.RADeviceNodes.Count; i++)
                {
                    INode root = projectOwnedRADeviceNodes.RADeviceNodes[i].RootNode;
                    if (root.IsNotNull())
                    {
                        // Follows the BaseCache chain to its last link and tests that node's
                        // DataLoaded. A device whose final node is not loaded is left out of the
                        // manifest.
                        while (root.BaseCache != null)
                        {
                            root = root.BaseCache;
                        }
                        if (root.DataLoaded)//this node exists in melviza
                        {
                            RADeviceNodeInfo radeviceInfo = projectOwnedRADeviceNodes.RADeviceNodes[i];
                            // Example: FullFileNameNoExtension "C:\Proj\Pump1" gives the line
                            // "Pump1" followed by NativeFileExtension, with the directory dropped.
                            string relativeFileName = Path.GetFileName(radeviceInfo.FullFileNameNoExtension + BRIROTO.DataModel.Node.NativeFileExtension);
                            projectWriter.WriteLine(relativeFileName);
                        }

                    }
                }

                projectWriter.Close();
            }
            catch (Exception)
            {
                throw;
            }
        }

        internal void RemoveDeviceFromManifest(FileInfo projectFile, String fileToRemove)
        {
            try
            {
                string[] lines = File.ReadAllLines(projectFile.FullName);
                // Drops every line exactly equal to fileToRemove, comparing case and whitespace,
                // and keeps the remaining lines in order.
                IEnumerable<string> files = lines.Where(line => !(line.Equals(fileToRemove)));

                // Any read or write error is swallowed, so the caller gets no sign when the file
                // is left as it was.
                File.WriteAllLines(projectFile.FullName, files);
            }
            catch (Exception)
            {
            }
        }

        internal void UpdateDirtyState()
        {
            Boolean isDirty = false;

            IAcfProject acfProject = GetProjectToUse();
            
            IAcfProjectExtension ext = acfProject.GetModuleExtension(VSCT.GuidSeldaLorDeviceManagerPkg);
            IAcfElementExtension elemExt = ext.GetExtension(acfProject);
            if (!elemExt.ContainsKey(Resources.ProjectOwnedRADeviceNodes))
                elemExt[Resources.ProjectOwnedRADeviceNodes] = new ProjectOwnedRADeviceNodes();

            ProjectOwnedRADeviceNodes projectOwnedRadeviceNodes = elemExt[Resources.ProjectOwnedRADeviceNodes] as ProjectOwnedRADeviceNodes;
            foreach (RADeviceNodeInfo info in projectOwnedRadeviceNodes.RADeviceNodes)
            {
                // One dirty device is enough, so the loop stops at the first one.
                if (info.Dirty)
                {
                    isDirty = true;
                    break;
                }
            }

            // With no devices, isDirty stays false and the flag is cleared.
            this.IsDirty = isDirty;
        } 

        #endregion

        private void NotifyLibrarySaving(FileInfo fileInfo)
        {
            if (this.DocumentSaving != null)
                this.DocumentSaving(this, new AcfDocumentSavingEventArgs(fileInfo.FullName));
        }

        private void NotifyLibrarySaved()
        {
            if (this.DocumentSaved != null)
                this.DocumentSaved(this, new AcfDocumentSavedEventArgs());
        }

        private void LoadProject(FileInfo projectFile)
        {
            // No file is read here. Device data comes from the solution's project tree when it is
            // requested.
            this.m_fileInfo = projectFile;
        }

        /// <summary>
        /// This returns the project whose CamProject is this instance. It fails if the solution
        /// service is unavailable.
        /// </summary>
        private IAcfProject GetProjectToUse()
        {
            // Get the solution.
            Object obj = Package.GetGlobalService(typeof(IAcfSolution));
            IAcfSolution acfSoln = obj as IAcfSolution;

            // Get the current project.
            IList<IAcfProject> projList = acfSoln.Projects;
            IAcfProject proj;
            foreach (IAcfProject prj in projList)
            {
                // Matches by reference and returns the first match. When nothing matches, the
                // result is null, and the collection getters then return empty collections.
                if (Object.ReferenceEquals(prj.CamProject, this))
                {
                    proj = prj;
                    return proj;
                }
            }

            return null;
        }

        private FileSystemInfo GetFileSystemPath(AcfFileSystemBindingKind bindingKind)
        {
            switch (bindingKind)
            {
                case AcfFileSystemBindingKind.Binary:
                    // Example: with FileInfo C:\Root\Proj\A.melviza and Name "N" this gives
                    // C:\Root\N\A.melviza. Every other binding kind returns the project file
                    // itself.
                    string filepath = Path.Combine(this.FileInfo.Directory.Parent.FullName, this.Name);
                    filepath = Path.Combine(filepath, this.FileInfo.Name);
                    FileInfo device_aci = new FileInfo(filepath);
                    return device_aci;
                default: return this.FileInfo;
            }
        }

        #region overwritten methods
        /// <summary>
        /// The new name is discarded, and GetNameCore returns an empty string.
        /// </summary>
        protected override void SetNameCore(string newName)
        {
        }

        protected override string GetNameCore()
        {
            return string.Empty;
        }
        #endregion

        public void OnBeforeDebugLaunch()
        {
       
        }

        #region IDeviceCatalogCompatibility Members

        public ZalveLia.Acf.IAcfId CamId
        {
            // Each get returns a new id object, always built from the same fixed Guid.
            get { return new ZalveLia.Acf.Core.Rights.FeatureId(new Guid("{AF11EA25-9413-4C74-B583-C019541BB78C}")); }
        }
     
        #endregion




        #region IDeviceCatalogCompatibility Members

        public bool ValidateProject(string ccwProductVersion, out string messageOnInvalid, out int validityFlag)
        {
            // Every project is accepted: the message is null, the flag is 0 and the result is true
            // whatever version is passed.
            messageOnInvalid = null;
            validityFlag = 0;

            bool retValue = true;

            return retValue;
        }

        #endregion IDeviceCatalogCompatibility Members
    }

}

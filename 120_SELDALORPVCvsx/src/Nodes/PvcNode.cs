/*
 * Tree node for a PVc application in the ACF project tree. It keeps the application's name,
 * catalog name and project folder, mirrors them into the PvcNodeProperties object held in
 * Selection.Tag, and takes part in the library's save and delete cycle. PostInit must run first,
 * because it wires the tag's change events and the document's DocumentSaving and DocumentSaved
 * handlers. During a save, the moniker is recorded first, and then that file is rewritten with one
 * line per PvcNode. The installation and project folder locations come from registry values under
 * an ApplicationConfigInfo key. Most ACF element and factory interface members are fixed stubs
 * that return null, false or empty values.
 */
using System;
using System.Windows.Media.Imaging;
using System.Windows.Interop;
using System.Windows.Media.Converters;
using System.IO;

using System.Collections.Generic;

using System.Collections;
using System.ComponentModel;
using System.IO.Ports;
using System.Text.RegularExpressions;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio;
using EnvDTE;

using Microsoft.Win32;

using JALROTIX.PVcPrjOrgPackage.Interfaces;
using ZalveLia.Acf.VsxBase.Utility;
using System.Xml;
using System.Xml.Schema;
using System.Diagnostics;

using ZalveLia.Acf;
using ZalveLia.Acf.Control;
using ZalveLia.Acf.Control.Network;
using ZalveLia.Acf.DeviceManagement;
using ZalveLia.Acf.Control.Iec61131;
using ZalveLia.Acf.Core.Authoring;
using System.Runtime.Serialization;

namespace SELDALOR.PVC.vsx.Nodes
{
    public class PvcNode :
        AcfTreeNode,
        ISerializable,
        IAcfConfiguration,  //for propety grid variable
        IAcfDeviceNode,
        IAcfDeviceInfo,
        IAcfNotifyChange

    {

        #region Constructor
        /// <summary>
        /// Starts with no tool window and an empty id and comment, then reads the project folder
        /// from the registry. Every construction therefore queries the registry, and the folder
        /// stays empty when no installation is found.
        /// </summary>
        public PvcNode()
        {
            m_nWindowID = 0;
            m_UniqueID = string.Empty;
            m_Comment = string.Empty;

            m_CatalogName = string.Empty;

            m_ProjectPath = GetProjectPath();
        }
        #endregion


        #region
        /// <summary>
        /// Id of this node's PanelViewComponentWindow tool window. Delete skips window handling
        /// when it is 0, and Select skips it when it is not positive.
        /// </summary>
        private int m_nWindowID;
        private string m_UniqueID;
        private string m_Comment;

        //ForPropertyGrid
        private string m_Name = string.Empty;
        private string m_CatalogName = string.Empty;
        /// <summary>
        /// Moniker captured by OnDocumentSaving and used as the output file by OnDocumentSaved; it
        /// is empty until the first save starts.
        /// </summary>
        private string m_sFilePath = string.Empty;

        /// <summary>
        /// Project folder. When the library's node is deleted, Delete removes the *.cha files found
        /// directly in this folder.
        /// </summary>
        private string m_ProjectPath = string.Empty;

        /// <summary>
        /// Exposes the node itself as its device info; assignments are ignored.
        /// </summary>
        public IAcfDeviceInfo Info
        {
            get { return this; }
            set {;}
        }

        public int Alignment { get { return 0; } set {;} }

        public BitmapSource Image
        {
            get
            {
                return null;
            }
        }

        public bool IsBigEndian
        {
            get { return false; }
            set {;}
        }


       #endregion

        #region Properties

        #region
        /// <summary>
        /// The tree caption is the application name, so a Name change followed by Refresh updates
        /// the caption.
        /// </summary>
        public override string Caption
        {
            get
            {
                return Name;
            }
        }
        #endregion


        #region

        /// <summary>
        /// Empty until SetUniqueID assigns it; nothing else changes it.
        /// </summary>
        public override string UniqueId
        {
            get
            {
                return m_UniqueID;
            }
        }

        public void SetUniqueID(string id)
        {
            m_UniqueID = id;
        }

        public int WindowID
        {
            get
            {
                return m_nWindowID;
            }
            set
            {
                m_nWindowID = value;
            }
        }
       

        #region Property for MicroController Node
        public string CatalogName
        {
            get
            {
                return m_CatalogName;
            }
            set
            {
                m_CatalogName = value;
            }
        }
        #endregion

        public string PVcProjectPath
        {
            get
            {
                return m_ProjectPath;
            }
            set
            {
                m_ProjectPath = value;
            }
        }

        /// <summary>
        /// Not cached, so every read queries the registry and checks the file system.
        /// </summary>
        public static string PVcInstalledPath
        {
            get
            {
                string newStartPage = null;
                // GetValue returns null when the local machine key or its InstallLocation value is
                // absent, and then this property returns null as well.
                object obj = Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\AB\\MVR\\ApplicationConfigInfo", "InstallLocation", null);
                if (obj != null)
                {
                    // For example, an InstallLocation of C:\App yields C:\App\www\Start.htm, which
                    // is returned only if that file exists. SetProjectPath and GetProjectPath
                    // treat a null result as no installation.
                    newStartPage = obj.ToString()+ "\\www\\Start.htm";
                    if (!System.IO.File.Exists(newStartPage))
                    {
                        return null;
                    }
                }
                return newStartPage;
            }
        }

        /// <summary>
        /// Returns the properties for the currently active application
        /// </summary>
        /// <returns></returns>
        public override object GetPropertyObject()
        {
            // Without the project organisation service no property object can be built, so null is
            // returned.
            IPVcPrjOrgService pvcPrjOrgService = Package.GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
            if (pvcPrjOrgService == null)
            {
                return null;
            }

            if (pvcPrjOrgService.IsApplicationOpen())
            {
                // Get the currently active application info
                ApplicationInfo appInfo;
                pvcPrjOrgService.GetCurrentApplicationInfo(out appInfo);

                // check whether App Node have child nodes
                if (((null != Selection.Node.Nodes) && (0 == Selection.Node.Nodes.Count)) ||
                    null == appInfo)
                {
                    // Reached when the node's child collection exists but is empty, or when no
                    // application info is available; the tag is returned without copying current
                    // values.
                    return Selection.Tag as PvcNodeProperties;
                }

                // Otherwise the tag is refreshed from the open application's info. Each assignment
                // raises the tag's PropertyChanged, which PvcPropertyChanged relays as the node's
                // own event.
                PvcNodeProperties tag = Selection.Tag as PvcNodeProperties;
                if (tag != null)
                {
                    tag.Name = appInfo.Name;
                    tag.Path = appInfo.Path;
                    tag.CatalogName = appInfo.PlatformDisplayName;
                    tag.StartupScreen = appInfo.StartupScreen;
                    tag.Validity = appInfo.Validity;
                    tag.Version = appInfo.Version;
                    return tag;
                }
            }

            // Also reached when no application is open; if Selection.Tag is not a
            // PvcNodeProperties, the cast yields null.
            return Selection.Tag as PvcNodeProperties;
        }

        public override void PostInit()
        {
            // After base initialisation, subscribes to the tag's PropertyChanged, which requires
            // Selection.Tag to hold a PvcNodeProperties.
            base.PostInit();

            (Selection.Tag as PvcNodeProperties).PropertyChanged += new PropertyChangedEventHandler(PvcPropertyChanged);

            // Hooks the library's save events. Delete later removes these same handlers, and
            // because delegates compare equal on target and method, the new delegate instances
            // created there still match these.
            IAcfDocument pDoc = Selection.Library;
            pDoc.DocumentSaving += new EventHandler<AcfDocumentSavingEventArgs>(OnDocumentSaving);
            pDoc.DocumentSaved += new EventHandler<AcfDocumentSavedEventArgs>(OnDocumentSaved);
        }

        /// <summary>
        /// Relays tag changes as the node's own PropertyChanged, calling Refresh first for "Name"
        /// so the tree caption follows. Because the Name setter assigns tag.Name and then notifies
        /// by itself, node listeners receive "Name" twice per assignment.
        /// </summary>
        private void PvcPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Name")
            {
                Refresh();
            }
            NotifyPropertyChanged(e.PropertyName);
        }

        public void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        /// <summary>
        /// Runs before OnDocumentSaved in a save and records the moniker that OnDocumentSaved will
        /// overwrite.
        /// </summary>
        public void OnDocumentSaving(Object sender, AcfDocumentSavingEventArgs e)
        {
            m_sFilePath = e.Moniker;
        }
        public void OnDocumentSaved(Object sender, AcfDocumentSavedEventArgs e)
        {
            // Recreates the file at the recorded moniker, truncating any content. It writes one
            // line per PvcNode configuration of the library as Name;CatalogName;PVcProjectPath,
            // for example App1;Cat;C:\Proj. If the sender is not a PvcLibrary, the file is left
            // empty. Exceptions are caught and discarded, so a failed write is not reported.
            try
            {
                System.IO.StreamWriter sw = new System.IO.StreamWriter(m_sFilePath, false);
                PvcLibrary vlib = sender as PvcLibrary;
                if (vlib != null)
                {
                    foreach (IAcfConfiguration config in vlib.Configurations)
                    {
                        PvcNode pvn = config as PvcNode;
                        if (pvn != null)
                        {
                            sw.WriteLine(pvn.Name + ";" + pvn.CatalogName + ";" + pvn.PVcProjectPath);
                        }
                    }
                }
                sw.Close();
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Stores the folder as CCWProjectFolder under the current user's ApplicationConfigInfo
        /// key, creating the key when it cannot be opened. When PVcInstalledPath is null, nothing
        /// is written and false is returned.
        /// </summary>
        public static bool SetProjectPath(string path)
        {
            if (PVcInstalledPath != null)
            {
                RegistryKey currentUser = Registry.CurrentUser.OpenSubKey("SOFTWARE\\AB\\MVR\\ApplicationConfigInfo");
                if (currentUser == null)
                {
                    Registry.CurrentUser.CreateSubKey("SOFTWARE\\AB\\MVR\\ApplicationConfigInfo");
                }

                Microsoft.Win32.Registry.SetValue("HKEY_CURRENT_USER\\SOFTWARE\\AB\\MVR\\ApplicationConfigInfo", "CCWProjectFolder", path, RegistryValueKind.String);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Counterpart of SetProjectPath: returns the stored CCWProjectFolder string, or an empty
        /// string when there is no installation or no stored value.
        /// </summary>
        public static string GetProjectPath()
        {
            if (PVcInstalledPath != null)
            {
                object path = Microsoft.Win32.Registry.GetValue("HKEY_CURRENT_USER\\SOFTWARE\\AB\\MVR\\ApplicationConfigInfo", "CCWProjectFolder", null);

                if (path != null)
                {
                    return path.ToString();
                }
            }

            return string.Empty;
        }
       



       
        #endregion
        #endregion

        #region Methods

        #region System implements

        /// <summary>
        /// Always allows deletion from the tree; the actual work happens in Delete.
        /// </summary>
        public override bool CanDeleteItem()
        {
            return true;
        }

        #endregion


        /// <summary>
        /// Steps run in this order: close the library if its tool window exists, remove the
        /// matching project from the solution, empty the library file, save the solution, and
        /// delete the project directory. Then it deletes *.cha files, clears the library's node
        /// references, unhooks the save handlers and closes the application in the service.
        /// </summary>
        public override void Delete()
        {
            ToolWindowPane pane = null;
            PvcLibrary pProj = Selection.CamProject as PvcLibrary;
            if (m_nWindowID != 0)
            {
                pane = PvcVsxPackage.PvcPackage.FindToolWindow(typeof(PanelViewComponentWindow), this.m_nWindowID, true);
                if (pane != null && pane.Frame != null)
                {
                    if (pProj != null)
                    {
                        pProj.Close();
                    }
                }
            }

            DTE _applicationObject = (DTE)this.GetService(typeof(DTE));

            Projects projects = _applicationObject.Solution.Projects;
            // Only the first solution project whose FileName equals the selected project's file is
            // handled; the loop breaks after it.
            foreach (Project project in projects)
            {
                if (project.FileName == Selection.Project.ProjectFile)
                {
                    try
                    {
                        // An exception from removing the project or from emptying the library's
                        // moniker file is rethrown, so none of the later steps run.
                        _applicationObject.Solution.Remove(project);
                        StreamWriter sw = new StreamWriter(pProj.Moniker, false);
                        sw.Write("");
                        sw.Close();
                    }
                    catch (Exception)
                    {
                        throw;
                    }

                    // save the solution without the removed project
                    string solutionPath = _applicationObject.Solution.FullName;
                    // Saves only when the solution already has a path.
                    if (!string.IsNullOrEmpty(solutionPath))
                    {
                        _applicationObject.Solution.SaveAs(solutionPath);
                    }

                    System.Diagnostics.Debug.WriteLine("FullName:" + project.FullName);
                    FileInfo fi = new FileInfo(project.FullName);
                    if (fi.Exists)
                    {
                        if (fi.Directory != null)
                        {
                            // Waits 500 ms, then deletes the project file's whole directory tree
                            // recursively.
                            System.Threading.Thread.Sleep(500);
                            fi.Directory.Delete(true);
                        }
                    }

                    break;
                }
            }

            if (pProj != null)
            {
                if (pProj.PvcNode != null)
                {
                    // Uses the folder recorded on the library's PvcNode and matches *.cha only at
                    // its top level, without searching subfolders. An empty or missing folder
                    // skips this step.
                    if (pProj.PvcNode.m_ProjectPath != String.Empty && System.IO.Directory.Exists(pProj.PvcNode.m_ProjectPath))
                    {
                        string[] files = System.IO.Directory.GetFiles(pProj.PvcNode.m_ProjectPath, "*.cha");

                        foreach (string file in files)
                        {
                            FileInfo fi = new FileInfo(file);

                            fi.Delete();
                        }
                    }
                }

                // Clearing these references detaches all of the library's PVc nodes, including its
                // reference to this node.
                pProj.PvcTagNode = null;
                pProj.PvcRecipeNode = null;
                pProj.PvcAlarmNode = null;
                pProj.PvcScreenNode = null;
                pProj.PvcScreensNode = null;
                pProj.PvcNode = null;
            }

            if (Selection != null)
            {
            IAcfDocument pDoc = Selection.Library;
            pDoc.DocumentSaving -= new EventHandler<AcfDocumentSavingEventArgs>(OnDocumentSaving);
            pDoc.DocumentSaved -= new EventHandler<AcfDocumentSavedEventArgs>(OnDocumentSaved);

            // The service leaves the PVc context and closes the application last, after files and
            // handlers are gone.
            IPVcPrjOrgService pvcPrjOrgService = Package.GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
            if (pvcPrjOrgService != null)
            {
                pvcPrjOrgService.SetPVcContext(false);
                pvcPrjOrgService.CloseApplication();
            }
            }
        }

        public override void Select()
        {
            ToolWindowPane pane = null;
            // A positive WindowID with an existing pane brings that tool window to the front, and
            // FindToolWindow is asked not to create one. A failing HRESULT from Show throws before
            // base.Select runs.
            if (WindowID > 0)
            {
                pane = PvcVsxPackage.PvcPackage.FindToolWindow(typeof(PanelViewComponentWindow), WindowID, false);
                if (pane != null)
                {
                    IVsWindowFrame windowFrame = (IVsWindowFrame)pane.Frame;
                    ErrorHandler.ThrowOnFailure(windowFrame.Show());
                }
            }

            base.Select();
        }

        public override void SetEditLabel(string label)
        {
            // Renaming needs the service and an open application; without an open application, a
            // message is shown and nothing changes.
            IPVcPrjOrgService pvcPrjOrgService = Package.GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
            if (pvcPrjOrgService == null)
            {
                return;
            }

            if (!pvcPrjOrgService.IsApplicationOpen())
            {
                VSMessageBox.Show(Globalization.ShellAndIFRes.PvcAppRenameMessage);
                return;
            }

            // Trimming first means leading and trailing spaces never reach validation.
            label = label.Trim();

            if (!IsValidAppName(label))
            {
                VSMessageBox.Show(Globalization.ShellAndIFRes.PvcInvalidAppNameMessage);
                return;
            }

            // Name is assigned before RenameApplication is called, so the node and tag already
            // hold the new label whatever the result. After a successful rename, a 60-character
            // label is cut to its first 50 characters on the node, while the service received all
            // 60.
            Name = label;
            bool succeeded = pvcPrjOrgService.RenameApplication(m_Name);
            if (succeeded)
            {
                string newLabel = Name;
                if (label.Length > 50)
                {
                    newLabel = label.Substring(0, 50);
                }
                Name = newLabel;
            }
        }

        public override string GetEditLabel()
        {
            return Name;
        }

        /// <summary>
        /// Function to check for the valid application name
        /// </summary>
        /// <param name="appName">Application name</param>
        /// <returns>true is valid, false otherwise</returns>
        public static bool IsValidAppName(string appName)
        {
            bool valid = true;
            System.Text.RegularExpressions.Regex re = new System.Text.RegularExpressions.Regex(@"^[ a-zA-Z0-9_-]*$");
            if (!re.IsMatch(appName))
            {
                valid = false;
            }
            else if (appName == string.Empty)
            {
                valid = false;
            }

            return valid;
        }

        public override int ImageIndex
        {
            get
            {
                // The icon follows the platform: the open application's PlatformDisplayName when
                // an application is open, otherwise the tag's CatalogName. With no service or no
                // data, it stays on the default guid.
                Guid pvcNodeGuid = VSCT.GuidPvcNode; // default to 2711C-T10C for legacy projects

                // Get the PvcPrjOrgService object
                IPVcPrjOrgService pvcPrjOrgService = Package.GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
                if (pvcPrjOrgService != null)
                {
                    if (pvcPrjOrgService.IsApplicationOpen())
                    {
                        ApplicationInfo appInfo;
                        pvcPrjOrgService.GetCurrentApplicationInfo(out appInfo);

                        if (appInfo != null)
                        {
                            pvcNodeGuid = GetPVcNodeGuid(appInfo.PlatformDisplayName);
                        }
                    }
                    else
                    {
                        PvcNodeProperties tag = Selection.Tag as PvcNodeProperties;
                        if (tag != null)
                        {
                            pvcNodeGuid = GetPVcNodeGuid(tag.CatalogName);
                        }
                    }
                }

                return GetImageIndex(pvcNodeGuid);
            }
        }

        /// <summary>
        /// Maps each known catalog string to its node guid, with three strings sharing
        /// GuidPvcNode_T6. Any unknown or null string keeps the default GuidPvcNode.
        /// </summary>
        private static Guid GetPVcNodeGuid(string catalogName)
        {
            Guid pvcNodeGuid = VSCT.GuidPvcNode; // default to 2711C-T10C for legacy projects
            switch (catalogName)
            {
                case "2711R-T10T":
                    pvcNodeGuid = VSCT.GuidPvcRNode_T10T;
                    break;
                case "2711R-T7T":
                    pvcNodeGuid = VSCT.GuidPvcRNode_T7T;
                    break;
                case "2711R-T4T":
                    pvcNodeGuid = VSCT.GuidPvcRNode_T4T;
                    break;
                case "2711C-T10C":
                    pvcNodeGuid = VSCT.GuidPvcNode;
                    break;
                case "2711C-T6C":
                case "2711C-T6M":
                case "2711C-T6T":
                    pvcNodeGuid = VSCT.GuidPvcNode_T6;
                    break;
                case "2711C-T4T":
                    pvcNodeGuid = VSCT.GuidPvcNode_T4T;
                    break;
                case "2711C-T3M":
                    pvcNodeGuid = VSCT.GuidPvcNode_T3M;
                    break;
                case "2711C-K3M":
                    pvcNodeGuid = VSCT.GuidPvcNode_K3M;
                    break;
                case "2711C-K2M":
                    pvcNodeGuid = VSCT.GuidPvcNode_K2M;
                    break;
                case "2711C-F2M":
                    pvcNodeGuid = VSCT.GuidPvcNode_F2M;
                    break;
            }
            return pvcNodeGuid;
        }

        #endregion

        #region ISerializable Members

        /// <summary>
        /// Adds nothing to the SerializationInfo, so no node state is serialised through this
        /// interface.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
        }

        #endregion

        #region IAcfSymbolicElement Members

        /// <summary>
        /// This and the interface members below return fixed values (null, false or empty), and
        /// their setters discard what they are given.
        /// </summary>
        public IAcfSymbolicElementTable CreateSymbolicElementTable()
        {
            return null;
        }

        #endregion

        #region IAcfElement Members

        public string Description
        {
            get { return string.Empty; }
        }

        public ZalveLia.Acf.Core.Authoring.IAcfDocument Document
        {
            get { return null; }
        }

        public IEnumerable<IAcfCollection> GetCollections()
        {
            return null;
        }

        public IEnumerable<T> GetCollectionsItems<T>() where T : IAcfElement
        {
            return null;
        }

        public IEnumerable<T> GetThreadElements<T>() where T : IAcfElement
        {
            return null;
        }

        public IAcfId Id
        {
            get { return null; }
        }

        public IAcfElement Parent
        {
            get { return null; }
            set {;}
        }

        public IAcfSymbolicElement ParentSymbolicElement
        {
            get{ return null; }
        }

        public IAcfElement Root
        {
            get { return null; }
        }

        /// <summary>
        /// Returns the same fixed combination of three flags on every call, independent of the
        /// node's state.
        /// </summary>
        public AcfElementStatus Status
        {
            get
            {
                var status = AcfElementStatus.Unknown | AcfElementStatus.Ok | AcfElementStatus.Uptodate;
                return status;
            }
        }

        public IAcfValidator Validator
        {
            get { return null; }
        }

        #endregion

        #region IAcfNotifyChange Members

        public object SyncRoot
        {
            get { return null; }
            set {;}
        }
        #endregion

        #region IAcfCommentedPart Members

        public string Comment
        {
            get { return m_Comment; }
            set { m_Comment = value; }
        }

        #endregion

        #region INotifyListChanged Members

        public event ListChangedEventHandler ListChanged;

        #endregion

        #region IAcfPartPostInitialize Members

        public void PostInitialize(IAcfElement owner, PropertyChangingEventHandler onPropertyChanging, PropertyChangedEventHandler onPropertyChanged, ListChangedEventHandler onListChanged)
        {
            return;
        }
        #endregion

        #region IAcfVerifiablePart Members

        public event PropertyChangingEventHandler PropertyChanging;
        /// <summary>
        /// Raised by NotifyPropertyChanged, both from the Name setter and when relaying the tag's
        /// changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        public object GetViewpoint(Guid viewpoint)
        {
            return null;
        }

        public bool HasViewpoint(Guid viewpoint)
        {
            return false;
        }

        public string FullName
        {
            get
            {
                return Name;
            }
        }

        public string Name
        {
            get
            {
                return m_Name;
            }
            set
            {
                // The setter marks the library dirty and copies the value into the tag, so
                // Selection.CamProject must be a PvcLibrary and Selection.Tag a PvcNodeProperties.
                // The getter returns the stored string without touching either.
                m_Name = value;

                PvcLibrary lib = Selection.CamProject as PvcLibrary;
                lib.IsDirty = true;

                PvcNodeProperties tag = Selection.Tag as PvcNodeProperties;
                tag.Name = m_Name;

                NotifyPropertyChanged("Name");
            }
        }

        #endregion

        #region IAcfPartFactory Members
        public IAcfAccessPath CreateAccessPath()
        {
            return null;
        }

        public IAcfVariable CreateVariable()
        {
            return null;
        }

        public IAcfCollection<IAcfVariable> Variables
        {
            get { return null; }
        }

        public IAcfPart CreatePart(Type objectType)
        {
            return null;
        }

        public bool IsAllowCreatePart(Type objectType)
        {
            return false;
        }

        public IAcfResource CreateResource()
        {
            return null;
        }

        public IAcfCollection<IAcfResource> Resources
        {
            get
            {
                // Each read returns a new empty collection, so items added to it are not kept by
                // the node.
                return new AcfCollection<IAcfResource>();
            }
        }

        public void ResetVariables()
        {
        }

        #endregion

    }
}

using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.VSHelp;
using Microsoft.VisualStudio.VSHelp80;
using System.Runtime.Serialization;
using BRIROTO.Comm;
using BRIROTO.BasicObjects;
using BRIROTO.GUI.Utilities;
using BRIROTO.GUI.IBaseUserControl;
using BRIROTO.GUI.MainPage.MainPage;
using BRIROTO.GUI.MainPage.IMainPage;
using SELDALOR.GUI.Action;
using EnvDTE;
using ElnoVan;
using TorvaZa.ConnectedComponentsWorkbench.CCWHelpContext;
using BRIROTO.DataModel;
using log4net;
using ZalveLia.Acf.Aam;
using ZalveLia.Acf.Core.Authoring;

namespace SELDALOR.DeviceManager
{
    /// <summary>
    /// Window that contains the device manager control.
    /// </summary>
    [Guid("66780A77-D546-4d49-A28C-7BDEE75C0FD4")]
    [Serializable]
    public partial class DeviceWindow : ToolWindowPane, ISerializable, IVsSolutionEvents, IUDCHost
    {
        #region properties...
        /// <summary>
        /// Static, so it is shared by every device window. BeforeExecute of the delete command sets
        /// it to the deleted node's ItemId and AfterExecute puts it back to -1. While it holds an
        /// ID, a second BeforeExecute does nothing and the close handlers return at once for that
        /// node.
        /// </summary>
        private static int DeletedID = -1; //Cache the just deleted item's ID so that we may avoid duplicate logic when closing the window
        public int WindowID
        {
            get
            {
                return this.m_nWindowID;
            }
            set
            {
                this.m_nWindowID = value;
            }
        }

        public ZalveLia.Acf.Core.Authoring.IAcfTreeNode TreeNode
        {
            get
            {
                return this.m_treeNode;
            }
            set
            {
                this.m_treeNode = value;

                // Tell the shell, and thus also the project window, to select our tree item.
                SelectAndTrack(this.m_treeNode);
            }
        }

        /// <summary>
        /// Selects the given tree node in the project window.
        /// The selection is made through the selection tracking service rather than 
        /// by selecting the tree node directly.
        /// </summary>
        /// <param name="node">
        /// The node to select. Nothing is done if it is null or has no hierarchy.
        /// </param>
        private void SelectAndTrack(IAcfTreeNode node)
        {
            if (node == null)
            {
                return;
            }

            IVsHierarchy hierarchy = node.Hierarchy as IVsHierarchy;
            if (hierarchy == null)
            {
                return;
            }

            IVsTrackSelectionEx track = GetService(typeof(ITrackSelection)) as IVsTrackSelectionEx;
            if (track == null)
            {
                return;
            }

            IntPtr hierPtr = IntPtr.Zero;
            try
            {
                // OnSelectChangeEx takes a raw COM pointer. GetComInterfaceForObject adds a
                // reference, and the finally block releases it on both normal and exception paths.
                hierPtr = Marshal.GetComInterfaceForObject(hierarchy, typeof(IVsHierarchy));
                track.OnSelectChangeEx(hierPtr, node.ItemId, null,
                    VSConstants.SELCONTAINER_DONTCHANGE);
            }
            finally
            {
                if (hierPtr != IntPtr.Zero)
                {
                    Marshal.Release(hierPtr);
                }
            }
        }

        public INode DeviceRootNode
        {
            get
            {
                return m_deviceMainPage.DeviceRootNode;
            }
            private set
            {
                m_deviceMainPage.DeviceRootNode = value;
            }
        }
        #endregion

        #region fields...
        private int m_nWindowID;

        //Next Window ID counter
        private int m_nNextWindowID;

        private DeviceWindowEventHandler m_deviceWindowEventHandler;

        private BRIROTO.GUI.MainPage.MainPage.MainPage m_deviceMainPage;
        //Cached dialog ID list.
        private List<int> dialogIDList;
        private bool m_bPromptUpload = true;
        private Dictionary<int, ActionViewItem> m_actionViewItems = new Dictionary<int, ActionViewItem>();
        private IAcfTreeNode m_treeNode;
        private uint m_uSolutionEventCookie;
        private EnvDTE.CommandEvents m_delEvents;
        private EnvDTE.CommandEvents m_cmdEvents;

        // Options passed when closing window frames.
        private const uint CloseFrameFlags = 65792;

        // Name of the user context attribute that holds the help keyword.
        private const string HelpKeywordContextAttribName = "keyword";

        // Online help topic
        private string _organizerHelpTopic = HelpTopicProvider.Instance.GetTopic("DeviceDetails");
        #endregion

        #region construction... 
        /// <summary>
        /// Default constructor.
        /// </summary>
        public DeviceWindow()
            : base(null)
        {
            _udcSupportBits = UDCHostSupportBits.P2pConnect | UDCHostSupportBits.P2pDisconnect | UDCHostSupportBits.ShowReconnectScreen | UDCHostSupportBits.UploadDownload | UDCHostSupportBits.ModifiedReadOnlyInterlock;

            this.PendingChangesWillBeLost = false;

            base.Caption = Resources.ToolWindowTitle;
            base.BitmapResourceID = 301;     //This attribute is for Tool Window, Bitmap utilized when docked. This refers to a bitmap contained in resources, with Resource ID 301 
            base.BitmapIndex = 2;      //Index of the requested image in the bitmap strip.

            m_deviceMainPage = new MainPage(this);
            m_deviceMainPage.BackColor = System.Drawing.Color.White;
            m_deviceMainPage.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

            dialogIDList = new List<int>();
            m_deviceWindowEventHandler = new DeviceWindowEventHandler(this);
        }

        /// <summary>
        /// This constructor is used when reloading the window from a .sln file. In our case we do not want
        /// to save state information, so we do not do anything special in this constructor other than
        /// the default initialization.
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected DeviceWindow(SerializationInfo info, StreamingContext context)
            : base(null)
        {
            _udcSupportBits = UDCHostSupportBits.P2pConnect | UDCHostSupportBits.P2pDisconnect | UDCHostSupportBits.ShowReconnectScreen | UDCHostSupportBits.UploadDownload | UDCHostSupportBits.ModifiedReadOnlyInterlock;

            base.Caption = Resources.ToolWindowTitle;
            base.BitmapResourceID = 301;     //This attribute is for Tool Window, Bitmap utilized when docked. This refers to a bitmap contained in resources, with Resource ID 301 
            base.BitmapIndex = 2;      //Index of the requested image in the bitmap strip.

            m_deviceMainPage = new MainPage(this);
            m_deviceMainPage.BackColor = System.Drawing.Color.White;
            m_deviceMainPage.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

            dialogIDList = new List<int>();
            m_deviceWindowEventHandler = new DeviceWindowEventHandler(this);
        }
        #endregion

        #region methods...

        /// <summary>
        /// Initializes the information needed for each device.
        /// </summary>
        /// <param name="deviceInfo">includes the tool-window caption, window id, project window text, and root hardware tree node</param>
        public void SetDeviceData(RADeviceNodeInfo deviceInfo)
        {
            //initialize tool window
            this.Caption = deviceInfo.Caption;
            this.WindowID = deviceInfo.WindowID;

            //initialize UDC
            m_deviceMainPage.ProjectText = deviceInfo.Caption;
            m_deviceMainPage.DeviceRootNode = deviceInfo.RootNode;

            deviceInfo.PropertyChanged += this.PropertyChanged;

            ((IVsWindowFrame)Frame).SetProperty((int)__VSFPROPID.VSFPROPID_ViewHelper, m_deviceWindowEventHandler);
        }

        //Returns the main device page as the content of the tool window.
        public override System.Windows.Forms.IWin32Window Window
        {
            get
            {
                return m_deviceMainPage;
            }
        }

        #region message handlers

        private void m_delEvents_AfterExecute(string Guid, int ID, object CustomIn, object CustomOut)
        {
            DeletedID = -1;
        }

        private void m_delEvents_BeforeExecute(string Guid, int ID,
                object CustomIn, object CustomOut, ref bool CancelDefault)
        {
            // A delete is already being handled, so the delete prompt is not repeated until
            // AfterExecute resets the ID.
            if (DeletedID != -1)
            {
                return;
            }

            EnvDTE.DTE dte = this.GetService(typeof(EnvDTE.DTE)) as EnvDTE.DTE;

            if (dte != null && dte.SelectedItems.Count > 0)
            {
                // Only the first selected item is checked. Item indexes in the DTE collection
                // start at 1.
                RADeviceNode radn = dte.SelectedItems.Item(1).ProjectItem.Object as RADeviceNode;

                if (radn != null && radn.ItemId == m_treeNode.ItemId)
                {
                    ResultInfo res = OnDeletingEventHandler();

                    if (!res.IsSuccess)
                    {
                        CancelDefault = true;
                    }

                    // The ID is recorded even when the delete was cancelled. It stays set until
                    // AfterExecute runs.
                    DeletedID = (int)radn.ItemId;
                }
            }
        }

        /// <summary>
        /// Invoked after a device node has been created. Wire up events to UDC
        /// </summary>
        public override void OnToolWindowCreated()
        {
            base.OnToolWindowCreated();

            IVsSolution solution = Microsoft.VisualStudio.Shell.Package.GetGlobalService(
                    typeof(IVsSolution)) as IVsSolution;

            // The cookie is kept so that UnadviseSolutionEvents can detach this window later.
            // Several close paths call that method, so it can run more than once for the same
            // cookie.
            solution.AdviseSolutionEvents(this, out m_uSolutionEventCookie);
        }

        /// <summary>
        /// This method is called when a Project has been completely opened and loaded.
        /// </summary>
        /// <param name="pStubHierarchy"></param>
        /// <param name="pRealHierarchy"></param>
        /// <returns>HRESULT</returns>
        public int OnAfterLoadProject(IVsHierarchy pStubHierarchy, IVsHierarchy pRealHierarchy)
        {
            return VSConstants.S_OK;
        }

        /// <summary>
        /// This method is called when a Project that has been added or created is finished being loaded into the Solution Explorer.
        /// </summary>
        /// <param name="pHierarchy"></param>
        /// <param name="fAdded"></param>
        /// <returns>HRESULT</returns>
        public int OnAfterOpenProject(IVsHierarchy pHierarchy, int fAdded)
        {
            return VSConstants.S_OK;
        }

        private void CaptureExitEvents_BeforeExecute(string Guid, int ID, object CustomIn, object CustomOut, ref bool CancelDefault)
        {
            ResultInfo res = OnCloseEventHandler();

            if (!res.IsSuccess)
            {
                CancelDefault = true;
            }

        }

        /// <summary>
        /// This method is called when a Solution that has been added or created is finished being loaded into the Solution Explorer.
        /// </summary>
        /// <param name="pUnkReserved"></param>
        /// <param name="fNewSolution"></param>
        /// <returns>HRESULT</returns>
        public int OnAfterOpenSolution(Object pUnkReserved, int fNewSolution)
        {
            return VSConstants.S_OK;
        }

        /// <summary>
        /// This method is called before a project is closed and removed from the Solution Explorer.
        /// </summary>
        /// <param name="pHierarchy"></param>
        /// <param name="fRemoved"></param>
        /// <returns>HRESULT</returns>
        public int OnBeforeCloseProject(IVsHierarchy pHierarchy, int fRemoved)
        {
            return VSConstants.S_OK;
        }

        /// <summary>
        /// This method is called after an entire Solution is closed.
        /// </summary>
        /// <param name="pUnkReserved"></param>
        /// <returns>HRESULT</returns>
        public int OnAfterCloseSolution(Object pUnkReserved)
        {
            return VSConstants.S_OK;
        }

        /// <summary>
        /// This method is called before an entire Solution is closed.
        /// </summary>
        /// <param name="pUnkReserved"></param>
        /// <returns>HRESULT</returns>
        public int OnBeforeCloseSolution(Object pUnkReserved)
        {
            // The flag is cleared before the frame closes. The close handlers then skip the
            // upload/disconnect prompt once and set the flag back to true.
            m_bPromptUpload = false;
            ((IVsWindowFrame)Frame).CloseFrame(CloseFrameFlags);
            UnadviseSolutionEvents();
            return VSConstants.S_OK;
        }

        /// <summary>
        /// This method is called before a Project is unloaded into the Solution Explorer.
        /// </summary>
        /// <param name="pRealHierarchy"></param>
        /// <param name="pStubHierarchy"></param>
        /// <returns>HRESULT</returns>
        public int OnBeforeUnloadProject(IVsHierarchy pRealHierarchy, IVsHierarchy pStubHierarchy)
        {
            return VSConstants.S_OK;
        }

        /// <summary>
        /// This method is called when query is made whether a project can be closed and removed from the Solution Explorer.
        /// </summary>
        /// <param name="pHierarchy"></param>
        /// <param name="fRemoving"></param>
        /// <param name="pfCancel"></param>
        /// <returns>HRESULT</returns>
        public int OnQueryCloseProject(IVsHierarchy pHierarchy, Int32 fRemoving, ref Int32 pfCancel)
        {
            object oProjName;
            // Projects are matched by their root Name property, not by hierarchy identity. Two
            // projects with the same name would both be treated as this device's project.
            pHierarchy.GetProperty(VSConstants.VSITEMID_ROOT, (int)__VSHPROPID.VSHPROPID_Name, out oProjName);
            string strProjName = oProjName.ToString();

            IVsHierarchy hier = m_treeNode.Hierarchy as IVsHierarchy;
            hier.GetProperty(VSConstants.VSITEMID_ROOT, (int)__VSHPROPID.VSHPROPID_Name, out oProjName);
            string strTreeNodeProjName = oProjName.ToString();

            if (strProjName != strTreeNodeProjName)
            {
                return VSConstants.S_OK;
            }

            // Prompt the user to save any unsaved changes before closing the project.
            ResultInfo ri = OnCloseProjectEventHandler();

            if (!ri.IsSuccess)
            {
                // A nonzero pfCancel tells the solution to stop closing the project.
                pfCancel = -1;
            }
            else
            {
                // Close this device window.
                ToolWindowPane tool = null;

                // Window IDs of 0 or less are never looked up, so no frame is closed for them.
                if (WindowID > 0)
                {
                    tool = SeldaLorDeviceManagerPackage.SeldaLorDeviceManager.FindToolWindow(typeof(DeviceWindow), WindowID, false);

                    if (tool != null && tool.Frame != null)
                    {
                        ((IVsWindowFrame)tool.Frame).CloseFrame(CloseFrameFlags);
                    }
                }
            }

            return VSConstants.S_OK;
        }

        /// <summary>
        /// This method is called when query is made whether an entire Solution can be closed.
        /// This is invoked when the Solution node is selected in a Solution Explorer and Solution/Close is selected in the Visual
        /// Studio IDE.
        /// </summary>
        /// <param name="pUnkReserved"></param>
        /// <param name="pfCancel"></param>
        /// <returns>HRESULT</returns>
        public int OnQueryCloseSolution(Object pUnkReserved, ref Int32 pfCancel)
        {
            return VSConstants.S_OK;
        }

        /// <summary>
        /// This method is called when a query is made to determine if a Project can be unloaded into the Solution Explorer.
        /// </summary>
        /// <param name="pRealHierarchy"></param>
        /// <param name="pfCancel"></param>
        /// <returns>HRESULT</returns>
        public int OnQueryUnloadProject(IVsHierarchy pRealHierarchy, ref Int32 pfCancel)
        {
            return VSConstants.S_OK;
        }

                #endregion

        #region IUDCHost

        /// <summary>
        /// Gets whether the host manages the view of components of this UDC.
        /// </summary>
        public bool HostManagesMainView
        {
            get { return true; }
        }

        /// <summary>
        /// Gets whether the host manages components that are needed for actions within this UDC.
        /// </summary>
        public bool HostManagesActionView
        {
            get { return true; }
        }

        /// <summary>
        /// Gets whether the host manages help for this UDC.
        /// </summary>
        public bool HostManagesHelp
        {
            get { return true; }
        }

        /// <summary>
        /// Gets a reference to the IHostNodeInfo object.
        /// </summary>
        public IHostNodeInfo NodeInfo
        {
            get
            {
                if (TreeNode == null)
                {
                    return null;
                }

                return (TreeNode as RADeviceNode).DeviceNodeInfo;
            }
        }

        /// <summary>
        /// Queries whether the item in the tree view can be deleted.  The tree must remove the 
        /// item if and only if it can be deleted.
        /// </summary>
        public bool CanDelete()
        {
           return (this.TreeNode as RADeviceNode).CanDeleteItem();

        }

        /// <summary>
        /// Removes the device's item from the project tree; the main page asks for it when its
        /// device is gone.
        /// </summary>
        public void DeleteItem()
        {
            var deleteHandler = this.TreeNode == null ? null : this.TreeNode.Hierarchy as IVsHierarchyDeleteHandler;
            if (deleteHandler != null)
            {
                deleteHandler.DeleteItem((uint)__VSDELETEITEMOPERATION.DELITEMOP_DeleteFromStorage, this.TreeNode.ItemId);
            }
        }

        /// <summary>
        /// Creates an action view.
        /// </summary>
        /// <param name="nViewID">If zero, adds a new view. Otherwise it attempts to restore the 
        /// previous view with the specified ID.</param>
        /// <param name="nViewGroupID">The group that this action view belongs to.</param>
        /// <param name="typeOfUserControl">A system-supplied type reference to the action UDC to display.</param>
        /// <param name="currentModulePort">The module port definition associated with the action UDC.</param>
        /// <param name="strDeviceName">The device name shown by the action view.</param>
        /// <returns>If success, returns either nViewID if nonzero, or a new ID. Returns zero if failure.</returns>
        public int CreateActionView(int nViewID, int nViewGroupID, Type typeOfUserControl,
            BRIROTO.GUI.IBaseUserControl.ModulePort currentModulePort, string strDeviceName)
        {
            // See if we are reopening a previous view or creating a new one.
            ActionViewItem av = null;
            bool bViewExists = false;

            // An existing view is reused only when its ID is nonzero, it is still in the
            // dictionary, and its frame is alive. Otherwise a new ID is generated.
            if (nViewID != 0 && m_actionViewItems.TryGetValue(nViewID, out av))
            {
                if (av.ActionToolWindow != null && av.ActionToolWindow.Frame != null)
                {
                    bViewExists = true;
                }
            }

            int nID = nViewID;

            if (!bViewExists)
            {
                // nID is 6-digits where first two digits is the parent device ID, 
                // next two is the sort code order, and last two is the control ID.
                nID = Convert.ToInt32(WindowID.ToString() + currentModulePort.SortSlot.ToString("0#") + m_nNextWindowID.ToString("0#"));
                m_nNextWindowID++;
            }

            try
            {
                IVsShell shellService = Microsoft.VisualStudio.Shell.Package.GetGlobalService(typeof(SVsShell)) as IVsShell;

                IVsPackage package;

                Guid guidActionWindowPackage = new Guid("39737f71-74c1-4935-87ed-614bfeb0e42b");
                // The action window package may not be loaded yet. If IsPackageLoaded returns
                // null, it is loaded here, before its tool windows are looked up.
                shellService.IsPackageLoaded(ref guidActionWindowPackage, out package);
                if (package == null)
                {
                    shellService.LoadPackage(ref guidActionWindowPackage, out package);
                }

                if (bViewExists)
                {
                    ToolWindowPane pane = SELDALOR_GUI_ActionPackage.ThePackage.FindToolWindow(typeof(ActionToolWindow), nID, false);

                    if (pane == null)
                    {
                        bViewExists = false;
                    }
                    else if (pane.Frame == null)
                    {
                        // action window closed
                        bViewExists = false;
                    }

                    // The dictionary entry points to a window the shell no longer has, so it is
                    // dropped and the view is treated as new, with a fresh ID.
                    if (!bViewExists)
                    {
                        // In the unlikely case that the pane existed, but was destroyed from the dictionary, then...
                        m_actionViewItems.Remove(nViewID);
                        // ...assign a newly generated view ID.
                        nID = Convert.ToInt32(WindowID.ToString() + currentModulePort.SortSlot.ToString("0#") + m_nNextWindowID.ToString("0#"));
                        m_nNextWindowID++;
                    }
                }

                if (!bViewExists)
                {
                    // Create a new item.
                    av = new ActionViewItem();

                    // With create set to true, FindToolWindow makes the pane when no window exists
                    // for this ID.
                    av.ActionToolWindow = SELDALOR_GUI_ActionPackage.ThePackage.FindToolWindow(typeof(ActionToolWindow), nID, true);
                }
            }
            catch
            {
            }

            // av still null if creation of the item failed for some reason.
            if (av == null)
                return 0;

            // Also check for possible failure in FindToolWindow() above.
            if (av.ActionToolWindow == null || av.ActionToolWindow.Frame == null)
                return 0;

            // Only initialize view if we are not simply opening a minimized previous view.
            if (!bViewExists)
            {
                // Tell the new action view about this host.
                (av.ActionToolWindow as ActionToolWindow).SetupToolWindow(typeOfUserControl, currentModulePort, this);
                (av.ActionToolWindow as ActionToolWindow).SetDeviceName(strDeviceName);
                //Wire up the action tool window to our project window selection tracking.
                if (TreeNode.IsNotNull())
                {
                    (av.ActionToolWindow as ActionToolWindow).SetSelectionTracking(TreeNode.ItemId, TreeNode.Hierarchy as IVsHierarchy);
                }
            }

            // Actually create the action view.
            IVsWindowFrame frame = (IVsWindowFrame)av.ActionToolWindow.Frame;
            // Showing the frame can throw if the HRESULT fails. In that case a new view is never
            // added to the dictionary.
            ErrorHandler.ThrowOnFailure(frame.Show());

            // Only register new views.
            if (!bViewExists)
            {
                // Register the view with its user control page group.
                av.ViewGroupID = nViewGroupID;

                // Dictionary.Add throws if the ID is already present. That can happen only if the
                // generated ID repeats an existing key.
                m_actionViewItems.Add(nID, av);
            }

            return nID;
        }

        /// <summary>
        /// Updates the module port information for an action view.
        /// </summary>
        /// <param name="nViewID">The view whose module port information must be updated.</param>
        /// <param name="currentModulePort">The new module port information.</param>
        /// <returns>If success, returns nID. Returns zero if failure or view not found.</returns>
        public int UpdateActionViewModulePort(int nViewID, BRIROTO.GUI.IBaseUserControl.ModulePort currentModulePort)
        {
            ActionViewItem av = null;

            // If nViewID does not exist then we can't update it.
            if (!m_actionViewItems.TryGetValue(nViewID, out av))
            {
                return 0;
            }

            // Tell the view the new module port.
            (av.ActionToolWindow as ActionToolWindow).UpdateCurrentModule(currentModulePort);

            return nViewID;
        }

        /// <summary>
        /// Updates device name for an action view.
        /// </summary>
        /// <param name="nViewID">The view whose device name information must be updated.</param>
        /// <param name="strDeviceName">The device name information.</param>
        /// <returns>If success, returns nID. Returns zero if failure or view not found.</returns>
        public int UpdateActionViewDeviceName(int nViewID, string strDeviceName)
        {
            ActionViewItem av = null;

            // If nViewID does not exist then we can't update it.
            if (!m_actionViewItems.TryGetValue(nViewID, out av))
            {
                return 0;
            }

            // Tell the view the new device name.
            (av.ActionToolWindow as ActionToolWindow).SetDeviceName(strDeviceName);
            
            return nViewID;
        }

        /// <summary>
        /// Closes an action view.
        /// </summary>
        /// <param name="nViewID">The ID of the action view to close.</param>
        /// <returns>Returns zero if view(s) closed successfully, else returns an error code.</returns>
        public int CloseActionView(int nViewID)
        {
            // If nViewID does not exist then there is nothing to close.
            ActionViewItem av = null;
            if (!m_actionViewItems.TryGetValue(nViewID, out av))
            {
                // Returns the view ID, which is nonzero whenever the ID was nonzero, to signal
                // that nothing was closed. Zero means success.
                return nViewID;
            }

            // Close the action view and remove it from the dictionary.
            if (av.ActionToolWindow != null && av.ActionToolWindow.Frame != null)
            {
                ((IVsWindowFrame)av.ActionToolWindow.Frame).CloseFrame(CloseFrameFlags);
            }

            m_actionViewItems.Remove(nViewID);

            return 0;
        }

        /// <summary>
        /// Displays the host's associated online help for the specified topic.
        /// </summary>
        /// <param name="helpContext">The associated online help to display.</param>
        public void DisplayHelpTopic(string helpContext)
        {
            // Get the topic from the help topic provider. If the topic is not found, return without activating help.
            string topic = HelpTopicProvider.Instance.GetTopic(helpContext);
            if (topic.IsNull())
            {
                return;
            }

            // Call Visual Studio to display help for the topic.
            Help2 help = Microsoft.VisualStudio.Shell.Package.GetGlobalService(typeof(SVsHelp)) as Help2;
            help.DisplayTopicFromF1Keyword(topic);
        }

        /// <summary>
        /// Shows or hides the reconnection screen depending on the task duration and status.
        /// </summary>
        /// <param name="e">The TaskEventArgs instance that contains any information about the current task.</param>
        /// <param name="dialogTitle">The text shown in the title of the dialog.</param>
        public void ToggleReconnectionScreen(TaskEventArgs e, string dialogTitle)
        {
            // If we could not get a reference to the package, return.
            IVsPackage pack = this.GetPackage();
            if (pack == null)
            {
                return;
            }

            // Show or hide the reconnection screen depending on the task duration and status.
            ActionToolWindow aw = null;
            foreach (int nWindowId in m_actionViewItems.Keys)
            {
                aw = ((Package)pack).FindToolWindow(typeof(ActionToolWindow), nWindowId, false) as ActionToolWindow;
                if (aw != null && aw.Frame !=null) // Frame check prevents the scenario where the action window is closed and the action page is hidden instead of being destroyed
                {
                    aw.ToggleReconnectionScreen(e, dialogTitle);
                }
            }
        }

        /// <summary>
        /// Called to determine if all action views may be closed.
        /// </summary>
        /// <param name="nViewGroupID">The ID of the group of action views that should be closed, or zero for all views.</param>
        /// <param name="deleting">True if the controller is closing the action views due to a device being deleted.</param>
        /// <returns>Returns ResultInfo that signifies if the action views may be closed.</returns>
        public ResultInfo CloseAllActionViews(int nViewGroupID, bool deleting)
        {
            ResultInfo result = ResultInfo.GetSuccessResult();

            IVsPackage pack = this.GetPackage();
            if (pack == null)
            {
                return ResultInfo.GetSuccessResult();
            }

            // Add up all of the WindowIDs.
            List<int> WindowIDList = new List<int>();
            ActionViewItem av = null;
            foreach (int nWindowId in m_actionViewItems.Keys)
            {
                // A group ID of 0 or less selects every view. For a positive group, a view is
                // selected when its entry is missing or its ViewGroupID matches.
                if (nViewGroupID <= 0 || !m_actionViewItems.TryGetValue(nWindowId, out av) || nViewGroupID == av.ViewGroupID)
                {
                    WindowIDList.Add(nWindowId);

                    if (deleting && m_actionViewItems.TryGetValue(nWindowId, out av) && av.IsNotNull())
                    {
                        ActionToolWindow aw = av.ActionToolWindow as ActionToolWindow;
                        if (aw.IsNotNull())
                        {
                            // During a delete, the action window is told to ignore its unsaved
                            // changes so that closing it does not stop to ask about them.
                            aw.IgnoreChanges = true;
                        }
                    }

                    ToolWindowPane pane = ((Package)pack).FindToolWindow(typeof(ActionToolWindow), nWindowId, false);
                    if (pane != null && pane.Frame !=null) // Frame check prevents the scenario where the action window is closed and the action page is hidden instead of being destroyed
                    {
                        int iError = ((IVsWindowFrame)pane.Frame).CloseFrame(CloseFrameFlags);
                        // A nonzero result from CloseFrame means the close did not happen, for
                        // example because the user cancelled. The sweep stops, and this view and
                        // every view not yet reached stay registered.
                        if (iError != 0)
                        {
                            result = ResultInfo.GetCanceledResult();
                            WindowIDList.Remove(nWindowId);
                            break;
                        }
                    }
                }
            }

            // Have to remove everything after we're done iterating through the collection, doing it within the loop --
            // even by breaking -- modifies the collection.
            foreach (int nWindowId in WindowIDList)
            {
                m_actionViewItems.Remove(nWindowId);
            }

            return result;
        }

        /// <summary>
        /// Attempts to retrieve a reference to the action window package.
        /// </summary>
        /// <returns>A reference to the package if success, else null.</returns>
        private IVsPackage GetPackage()
        {
            IVsPackage pack = null;

            try
            {
            // Only checks whether the package is loaded and never loads it, so the result is null
            // while the package is not loaded.
            IVsShell shellService = Microsoft.VisualStudio.Shell.Package.GetGlobalService(typeof(SVsShell)) as IVsShell;

                // Check whether the package is loaded.
            Guid packGuid = new Guid("39737f71-74c1-4935-87ed-614bfeb0e42b");
            shellService.IsPackageLoaded(ref packGuid, out pack);
            }
            catch (Exception ex)
            {
                // An exception is shown in a modal dialog owned by the main page, and null is
                // returned.
                ResultInfoForm f = new ResultInfoForm(new ExceptionResult(ex) { ErrorMessage = { Header = Resources.ErrorGettingReferenceToPackage } });
                f.ShowDialog(m_deviceMainPage);
            }

            return pack;
        }

        private bool PendingChangesWillBeLost { get; set; }

        #region support

        private UDCHostHandler OnDeviceDeletingHandler;

        UDCHostSupportBits _udcSupportBits;
        public UDCHostSupportBits SupportBits
        {
            get
            {
                // PendingActionsDiscarded is added only while OnCloseProjectEventHandler is
                // calling closing subscribers. Subscribers can read SupportBits during that call
                // to learn that unsent changes will be lost.
                UDCHostSupportBits bits = _udcSupportBits;

                if (PendingChangesWillBeLost)
                {
                    bits |= UDCHostSupportBits.PendingActionsDiscarded;
                }

                return bits;
            }
        }

        public ResultInfo OnCloseEventHandler()
        {
            ResultInfo res = ResultInfo.GetSuccessResult();

            // With no device or no selection there is nothing to upload or disconnect, so the
            // close goes ahead.
            if((DeviceRootNode == null) || (TreeNode.Selection == null))
            {
                UnadviseSolutionEvents();
                return ResultInfo.GetSuccessResult();
            }

            if (!m_bPromptUpload)
            {
                m_bPromptUpload = true;
                UnadviseSolutionEvents();
                return ResultInfo.GetSuccessResult();
            }

            // A close is already in progress elsewhere, so the prompts are not shown a second
            // time.
            if ((TreeNode as RADeviceNode).DeviceNodeInfo.Closing)
            {
                UnadviseSolutionEvents();
                return ResultInfo.GetSuccessResult();
            }
            
            //This should be called by VS.NET when the device is removed, but just in case since we can't control VS.NET that well...
            if (m_treeNode.ItemId == DeletedID) // compare against ItemId since that should not change.
            {
                return res;
            }

            ResultInfo result = ResultInfo.GetSuccessResult();

            // Try to close all action windows.
            if (OnMainWindowClosingHandler != null)
            {
                // Notify all subscribers that the device window is closing down, so any subscribers can provide a final
                // exchange. The main project page subscribes to this event so it can upload any pending configuration.
                foreach (Delegate executeMethod in OnMainWindowClosingHandler.GetInvocationList())
                {
                    UDCHostHandler download = executeMethod as UDCHostHandler;
                    result = download(this, new EventArgs());

                    if (!result.IsSuccess)
                    {
                        return result;
                    }
                }
            }

            if (DeviceRootNode.Connection.IsConnected && DeviceRootNode.Connection.IsOnline && (m_deviceMainPage.MainDevicePage != null))
            {
                //***This shows that closing is in progress and only needs to unadvise the solution events***
                bool prevClosingState = (TreeNode as RADeviceNode).DeviceNodeInfo.Closing; //May already be closing from another place.
                (TreeNode as RADeviceNode).DeviceNodeInfo.Closing = true;
                res = m_deviceMainPage.MainDevicePage.Disconnect(true, true, Win32WindowWrapper.CurrentProcessWindow, this.SetDeviceRootNode);
                if (!res.IsSuccess)
                {
                    if (!res.IsCanceled)
                    {
                        ResultInfoForm errors = new ResultInfoForm(res, Resources.DisconnectFailed, ResultMessageBoxButtons.YesNo);
                        DialogResult errRes = errors.ShowDialog();
                        // Any answer except Cancel, including No, lets the close go ahead even
                        // though the disconnect failed.
                        if (errRes != DialogResult.Cancel)
                        {
                            res = ResultInfo.GetSuccessResult();
                        }
                    }
                    else if (!prevClosingState) // If canceled, and closing was originally false, reset so it can close correctly next time.
                    {
                        (TreeNode as RADeviceNode).DeviceNodeInfo.Closing = false;
                    }
                }
            }

            return res;
        }

        public ResultInfo OnCloseProjectEventHandler()
        {
            ResultInfo res = ResultInfo.GetSuccessResult();

            if (DeviceRootNode == null)
            {
                UnadviseSolutionEvents();
                return ResultInfo.GetSuccessResult();
            }

            if(!m_bPromptUpload)
            {
                m_bPromptUpload = true;
                UnadviseSolutionEvents();
                return ResultInfo.GetSuccessResult();
            }

            if ((TreeNode as RADeviceNode).DeviceNodeInfo.Closing)
            {
                UnadviseSolutionEvents();
                return ResultInfo.GetSuccessResult();
            }

            //This should be called by VS.NET when the device is removed, but just in case since we can't control VS.NET that well...
            if (m_treeNode.ItemId == DeletedID) // compare against ItemId since that should not change.
            {
                return res;
            }

            ResultInfo result = ResultInfo.GetSuccessResult();

            // Try to close all action windows.
            if (OnMainWindowClosingHandler != null)
            {
                // Notify all subscribers that the device window is closing down, so any subscribers can provide a final
                // exchange. The main project page subscribes to this event so it can upload any pending configuration.
                foreach (Delegate executeMethod in OnMainWindowClosingHandler.GetInvocationList())
                {
                    UDCHostHandler download = executeMethod as UDCHostHandler;
                    // Set only around each subscriber call so that SupportBits reports
                    // PendingActionsDiscarded to that subscriber.
                    PendingChangesWillBeLost = true;
                    result = download(this, new EventArgs());
                    PendingChangesWillBeLost = false;

                    if (!result.IsSuccess)
                    {
                        return result;
                    }
                }
            }

            if (DeviceRootNode.Connection.IsConnected && DeviceRootNode.Connection.IsOnline && (m_deviceMainPage.MainDevicePage != null))
            {
                res = m_deviceMainPage.MainDevicePage.Disconnect(true, true, Win32WindowWrapper.CurrentProcessWindow, this.SetDeviceRootNode);
                if (!res.IsSuccess)
                {
                    if (res.IsCanceled)
                    {
                        ResultInfoForm errors = new ResultInfoForm(res, Resources.DisconnectCanceled, ResultMessageBoxButtons.YesNo);
                        DialogResult errRes = errors.ShowDialog();
                        if (errRes != DialogResult.Cancel)
                        {
                            // Allow exiting of the device anyway.
                            m_deviceMainPage.MainDevicePage.Disconnect(false, true, Win32WindowWrapper.CurrentProcessWindow, this.SetDeviceRootNode);
                            res = ResultInfo.GetSuccessResult();
                        }
                    }
                    else
                    {
                        ResultInfoForm errors = new ResultInfoForm(res, Resources.DisconnectFailed, ResultMessageBoxButtons.YesNo);
                        DialogResult errRes = errors.ShowDialog();
                        if (errRes != DialogResult.Cancel)
                        {
                            // Allow exiting of the device anyway.
                            m_deviceMainPage.MainDevicePage.Disconnect(false, true, Win32WindowWrapper.CurrentProcessWindow, this.SetDeviceRootNode);
                            res = ResultInfo.GetSuccessResult();
                        }
                    }
                }
            }

            return res;
        }

        public ResultInfo OnDeletingEventHandler()
        {
            ResultInfo res = ResultInfo.GetSuccessResult();

            if (OnDeviceDeletingHandler != null)
            {
                // Notify all subscribers that the device window is closing down or is being deleted.
                // The action window subscribes to this event so it can close down any serial port it needs to.
                foreach (Delegate executeMethod in OnDeviceDeletingHandler.GetInvocationList())
                {
                    UDCHostHandler download = executeMethod as UDCHostHandler;
                    res = download(this, new EventArgs());

                    if (!res.IsSuccess)
                    {
                        return res;
                    }
                }
            }

            return res;
        }

        public event UDCHostHandler OnDeviceDeleting
        {
            add
            {
                OnDeviceDeletingHandler += value;
            }
            remove
            {
                OnDeviceDeletingHandler -= value;
            }
        }

        private UDCHostHandler OnMainWindowClosingHandler;

        /// <summary>
        /// Event called when the device window is closing. The main project page subscribes to
        /// this event to close the main device page. The action window subscribes
        /// to this event to close the action window.
        /// </summary>
        public event UDCHostHandler OnMainWindowClosing
        {
            add
            {
                OnMainWindowClosingHandler += value;
            }
            remove
            {
                OnMainWindowClosingHandler -= value;
            }
        }

        #endregion


        private void UnadviseSolutionEvents()
        {
            IVsSolution solution = Microsoft.VisualStudio.Shell.Package.GetGlobalService(
                    typeof(IVsSolution)) as IVsSolution;

            if (solution != null)
            {
                // Runs even when the cookie was already unadvised or never set. The HRESULT is not
                // checked.
                solution.UnadviseSolutionEvents(m_uSolutionEventCookie);
            }
        }

        public void SetDeviceRootNode(Node newDeviceRootNode)
        {
            NodeInfo.RootNode = newDeviceRootNode;
            // The new root node starts in the Connecting state.
            NodeInfo.State = NodeState.Connecting; // MELVIZA will update this when ready.
        }

        public void SetControlRootNode(Node newDeviceRootNode)
        {
            this.DeviceRootNode = newDeviceRootNode;
        }
        protected void PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Fires whenever the node info changes, and copies its current root node and caption
            // into this window.
            this.DeviceRootNode = this.NodeInfo.RootNode;
            this.Caption = (sender as RADeviceNodeInfo).Caption;
            // ProjectText is assigned only when the caption actually differs.
            if (this.m_deviceMainPage.ProjectText != (sender as RADeviceNodeInfo).Caption)
            {
                this.m_deviceMainPage.ProjectText = (sender as RADeviceNodeInfo).Caption;
            }
        }
        #endregion


        #endregion

        /// <summary>
        /// Nothing is written to the serialization stream, so no window state is saved. The
        /// serialization constructor restores only the default state.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
        }

        public void CloseDeviceIDList()
        {
            ToolWindowPane pane = null;
            if (dialogIDList != null)
            {
                foreach (int dialogID in dialogIDList)
                {
                    pane = ((Package)base.Package).FindToolWindow(typeof(DeviceWindow), dialogID, false);

                    if (pane != null && pane.Frame != null)
                    {
                        // Close the device window.
                        ((IVsWindowFrame)pane.Frame).CloseFrame(CloseFrameFlags);
                    }
                }
            }
        }

        public void SetUserContext()
        {
            object unk;
            // HandleCOMerror throws on a failed HRESULT, so a missing user context stops the
            // method here.
            this.HandleCOMerror(((IVsWindowFrame)this.Frame).GetProperty((int)__VSFPROPID.VSFPROPID_UserContext, out unk));
            IVsUserContext frameUserContext = (IVsUserContext)unk;

            try
            {

                this.HandleCOMerror(frameUserContext.AddAttribute(
                    VSUSERCONTEXTATTRIBUTEUSAGE.VSUC_Usage_LookupF1, HelpKeywordContextAttribName, _organizerHelpTopic));
            }
            catch (System.Exception e)
            {
                logger.Debug("DeviceWindow: Exception thrown when attempting to register help keyword",e);           
            }

            IVsMonitorUserContext monitorUserContext = (IVsMonitorUserContext)this.GetService(typeof(SVsMonitorUserContext));
            IVsUserContext tempContext;

            // Create a new temporary empty context.
            this.HandleCOMerror(monitorUserContext.CreateEmptyContext(out tempContext));

            uint cookie;
            // Adds an empty subcontext with priority 1000 under the frame context. The new cookie
            // is not stored, so the subcontext is never removed.
            this.HandleCOMerror(frameUserContext.AddSubcontext(tempContext, 1000, out cookie));
        }


        /// <summary>
        /// Update the help keyword based on the help file data. This function
        /// is normally called after an occurring event.
        /// </summary>
        public void SetHelpContext(string helpContext)
        {
            string topic = HelpTopicProvider.Instance.GetTopic(helpContext);
            // A null topic leaves the current keyword unchanged. An empty string is not rejected
            // by this check.
            if (topic == null)
            {
                return;
            }

            // Get the user context of the tool window and set the help keyword.
            object unk;
            this.HandleCOMerror(((IVsWindowFrame)this.Frame).GetProperty((int)__VSFPROPID.VSFPROPID_UserContext, out unk));
            IVsUserContext frameUserContext = (IVsUserContext)unk;
            // The previous keyword is removed before the new one is added so that F1 sees only the
            // current topic.
            if (!System.Object.ReferenceEquals(_organizerHelpTopic, null))
            {
                this.HandleCOMerror(frameUserContext.RemoveAttributeIncludeChildren(HelpKeywordContextAttribName, _organizerHelpTopic));
            }
            _organizerHelpTopic = topic;
            this.HandleCOMerror(frameUserContext.AddAttribute(
                VSUSERCONTEXTATTRIBUTEUSAGE.VSUC_Usage_LookupF1, HelpKeywordContextAttribName, topic));


            // Set the status bar help text.
            IVsMonitorUserContext monitorUserContext = (IVsMonitorUserContext)this.GetService(typeof(SVsMonitorUserContext));
            IVsUserContext tempContext;

            // Create a new temporary empty context.
            this.HandleCOMerror(monitorUserContext.CreateEmptyContext(out tempContext));

            uint cookie;
            this.HandleCOMerror(frameUserContext.AddSubcontext(tempContext, 1000, out cookie));
        }

        private void HandleCOMerror(int nExc)
        {
            if (nExc != VSConstants.S_OK)
            {
                // GetExceptionForHR returns null for success codes other than S_OK, such as
                // S_FALSE, and those pass silently.
                Exception ex = Marshal.GetExceptionForHR(nExc);
                if (ex != null)
                {
                    logger.Debug("Exception thrown when attempting to show window", ex);
                    throw ex;
                }
            }
        }

        #region IUDCHost Members

        public event System.EventHandler OnHostReadOnlyStatusChanged;

        #endregion

        /// <summary>
        /// Sends a command to the associated Psp.  This method is called when the command may not originate from within the UDC itself.
        /// </summary>
        /// <param name="command">The command type as defined by Psp.CommandTypes.</param>
        public void ForwardCommandToUDCPage(GeneralCommandTypes command)
        {
            m_deviceMainPage.ExecuteCommand(command);
        }

        /// <summary>
        /// Queries to determine if the UDC supports the given command. Returns true if the UDC supports
        /// the command or, if a third party, does not return an UnsupportedCommand value to a call to ForwardCommandToUDCPage.
        /// </summary>
        /// <param name="command">Query if UDC supports this command.</param>
        /// <returns>True if supports command, otherwise false.</returns>
        internal bool ForwardCommandQueryToUDCPage(GeneralCommandTypes command)
        {
            return m_deviceMainPage.QueryCommand(command);
        }

        /// <summary>
        /// Holds an action tool window and the page group it belongs to. CloseAllActionViews uses
        /// the group to pick which views to close.
        /// </summary>
        private class ActionViewItem
        {
            public int ViewGroupID;
            public ToolWindowPane ActionToolWindow;
        }

        private static ILog logger = LogManager.GetLogger(typeof(DeviceWindow));
    }
}

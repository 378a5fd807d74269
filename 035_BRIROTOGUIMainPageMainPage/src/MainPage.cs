/*
 * Shows one device as a header row above a tab control with one TabPage_Device per module slot.
 * The header holds the IMainPage title, lock image, connect button and connected label, plus a
 * connection path label. Tabs are kept in a SortedList keyed by slot, so they appear in slot
 * order. Assigning DeviceRootNode drives setup: it moves the reconnect subscriptions to the new
 * node, reports online or offline to the host, fetches the IMainPage from ObjectCatalog for the
 * first node, and then builds the tabs or reconciles them. Later changes arrive as port-change
 * lists, catalog updates, saved-connection reads and reconnect start/stop events, which are passed
 * through m_mainInvoker before they touch controls. While a reconnect runs, the main panel is
 * hidden behind a WPF progress element.
 */
using System;
using System.Globalization;
using System.Drawing;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using System.Runtime.InteropServices;

using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.GUI.Utilities;
using log4net;
using ElnoVan;

namespace BRIROTO.GUI.MainPage.MainPage
{
    public partial class MainPage : UserControl
    {
        /// <summary>
        /// One logger shared by all instances; in this class only GUIPortChange writes to it, at
        /// error level.
        /// </summary>
        private static ILog m_logger = LogManager.GetLogger(typeof(MainPage));

        /// <summary>
        /// These Win32 calls let UpdateTabControl note the active window before it removes tabs and
        /// make that window active again afterwards.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern IntPtr GetActiveWindow();
        [DllImport("user32.dll", SetLastError = true)]
        public static extern IntPtr SetActiveWindow(IntPtr hWnd);

        #region Constructors
        /// <summary>
        /// ThreadInvoker.Current is stored before anything else, so later handlers can use it to
        /// run UI work through TryThreadInvoke and BeginThreadInvoke. The tab context menu has a
        /// single item, and that item calls DeleteTab.
        /// </summary>
        public MainPage()
        {
            m_mainInvoker = ThreadInvoker.Current;
            InitializeComponent();
            m_tabContextMenu = new ContextMenu();
            m_tabDeleteMenuItem = new MenuItem(Properties.Resources.Delete, new EventHandler(DeleteTab));
            m_tabContextMenu.MenuItems.Add(m_tabDeleteMenuItem);

            m_tabPages = new SortedList<int, TabPage_Device>();
            // The catalog event is static, so it keeps this control reachable until Dispose
            // unsubscribes.
            ObjectCatalog.CatalogUpdated += ObjectCatalog_CatalogUpdated;
        }

        /// <summary>
        /// With the parameterless constructor, m_udcHost stays null, and the host reports that
        /// check for null are skipped.
        /// </summary>
        public MainPage(IBaseUserControl.IUDCHost udcHost)
            : this()
        {
            m_udcHost = udcHost;

            //do not call setdevicerootnode here. this doesn't work because it will use the default connection info.
            //not the one that the device isn't really connected to.
        }
        #endregion

        #region Fields

        /// <summary>
        /// Receives node state, delete requests, help topics and reconnection-screen toggles from
        /// this page.
        /// </summary>
        private IBaseUserControl.IUDCHost m_udcHost;
        /// <summary>
        /// Assigned once, in UpdateMembersForRootNodeChange, and never replaced; while it is null,
        /// no root node has been set up yet.
        /// </summary>
        internal IMainPage.IMainPage m_MainPage;
        /// <summary>
        /// The key is each tab's Slot, so enumerating Keys gives the order in which tabs are shown;
        /// the add tab is never stored here.
        /// </summary>
        private SortedList<int, TabPage_Device> m_tabPages;
        /// <summary>
        /// A counter that CreateTabPageFromModule increments before each use, so tabs get
        /// ViewGroupIDs 1, 2, 3 and so on.
        /// </summary>
        private int m_nViewGroupID;
        /// <summary>
        /// Reset on every mouse down over the tab control and read later by DeleteTab.
        /// </summary>
        private TabPage_Device m_rightClickedTabPage;

        /// <summary>
        /// Taken from IMainPage.AddTabPage while CanAddPage is true, and set back to null when that
        /// tab is removed.
        /// </summary>
        private TabPage m_guiAddTab;
        private ContextMenu m_tabContextMenu;
        private MenuItem m_tabDeleteMenuItem;
        /// <summary>
        /// button_OnBeforeDisconnect runs these handlers one by one, and the first canceled result
        /// stops a disconnect.
        /// </summary>
        internal event ResultInfoHandler OnBeforeDisconnect;
        private Gradient m_BackgroundGradient;
        private INode m_deviceRootNode;
        /// <summary>
        /// The last node reached by following BaseCache from the root node; ModalProcess_DeleteNode
        /// compares deleted nodes against it.
        /// </summary>
        private INode m_DeviceNodeBaseCache;
        /// <summary>
        /// False until the first full tab build; after that, a root node change reconciles the
        /// existing tabs with the new ports.
        /// </summary>
        private bool m_bDeviceTabLoaded;
        private ThreadInvoker m_mainInvoker;
        // Held as object and Control so the page loads where WPF is missing (Mono).
        private object m_progressItem;
        /// <summary>
        /// Not null exactly while the reconnection overlay is shown.
        /// </summary>
        private Control m_progressHost;
        /// <summary>
        /// When true, UpdateTabControl empties the device tabs and returns without adding them
        /// back.
        /// </summary>
        private bool stopReload;
        #endregion Fields

        #region Windows Widgets

        /// <summary>
        /// The setter pushes the text to every device tab; tabs created later get it in
        /// CreateTabPageFromModule.
        /// </summary>
        public string ProjectText
        {
            get
            {
                return m_strProjectText;
            }
            set
            {
                m_strProjectText = value;
                // The type test skips the add tab, which is not a TabPage_Device.
                foreach (object tp in GUI_DeviceTabControl.TabPages)
                {
                    if (tp is TabPage_Device)
                    {
                        (tp as TabPage_Device).DeviceName = ProjectText;
                    }
                }
            }
        }

        /// <summary>
        /// The background gradient will be automatically applied
        /// </summary>
        public Gradient BackgroundGradient
        {
            get
            {
                return m_BackgroundGradient;
            }
            set
            {
                // The value is stored so that tabs created later receive it as well.
                m_BackgroundGradient = value;
                foreach (object tp in GUI_DeviceTabControl.TabPages)
                {
                    if (tp is TabPage_Device)
                    {
                        (tp as TabPage_Device).BackgroundGradient = m_BackgroundGradient;
                    }
                }
            }
        }

        /// <summary>
        /// Always reports white, and assigned values are not stored.
        /// </summary>
        public Color TitleBarBackgroundColor
        {
            get { return Color.White; }
            set { }
        }

        #endregion // Properties

        #region Device Related Code

        public INode DeviceRootNode
        {
            get
            {
                return m_deviceRootNode;
            }
            set
            {
                // A disposed page ignores the assignment, so it neither subscribes to events nor
                // touches controls.
                if (IsDisposed)
                    return;

                // Assigning the same node again does nothing, so subscriptions are not added twice
                // and the tabs are not rebuilt.
                if (m_deviceRootNode != value)
                {
                    // The old node's reconnect events are detached so they stop reaching this
                    // page.
                    if (!ReferenceEquals(m_deviceRootNode, null))
                    {
                        m_deviceRootNode.ManageConnection.ReconnectTask.StartStop -= ReconnectTask_StartStop;
                        m_deviceRootNode.ManageConnection.ReconnectFinishing -= ManageConnection_ReconnectFinishing;
                    }

                    m_deviceRootNode = value;

                    // A null node means the item is gone: the host is asked on the UI thread to
                    // delete it, the call blocks without a timeout, and the tabs are left as they
                    // are.
                    if (ReferenceEquals(m_deviceRootNode, null))
                    {
                        if (m_udcHost != null)
                        {
                            m_mainInvoker.TryThreadInvoke(ThreadInvoker.InfiniteTimeout, new Action(delegate()
                            {
                                m_udcHost.DeleteItem();
                            }));
                        }
                        return;
                    }
                    // The order matters: UpdateMembersForRootNodeChange sets m_MainPage, and
                    // UpdateVisualsForRootNodeChange reads it.
                    UpdateHostNodeState();

                    UpdateMembersForRootNodeChange();
                    UpdateVisualsForRootNodeChange();
                }
            }
        }

        public IMainPage.IMainPage MainDevicePage
        {
            get
            {
                return m_MainPage;
            }
        }


        private void UpdateHostNodeState()
        {
            // The node counts as offline only when its connection is the Connection_Unconnected
            // singleton, compared by reference. Any other connection is reported as online, even
            // when it is not connected.
            IBaseUserControl.NodeState newState = ReferenceEquals(m_deviceRootNode.Connection, Connection_Unconnected.Instance) ? IBaseUserControl.NodeState.Offline : IBaseUserControl.NodeState.Online;

            if (m_udcHost != null && !ReferenceEquals(m_udcHost.NodeInfo, null))
            {
                // The state is computed on the calling thread and passed as an argument; the
                // host's NodeInfo is written on the UI thread.
                m_mainInvoker.TryThreadInvoke(ThreadInvoker.InfiniteTimeout, new Action<IBaseUserControl.NodeState>(delegate(IBaseUserControl.NodeState ns)
                {
                    m_udcHost.NodeInfo.RootNode = m_deviceRootNode;
                    m_udcHost.NodeInfo.State = ns;
                }), newState);
            }
        }

        private void UpdateMembersForRootNodeChange()
        {
            // Only set up IMainPage stuff once per rootnode type ("MainDevicePage not null" means we already did this)
            if (m_MainPage == null)
            {
                // The first node's PrimaryModule.ModuleID chooses the IMainPage, and later nodes
                // reuse it. A failure throws out of the DeviceRootNode setter after
                // m_deviceRootNode has already been assigned.
                var result = ObjectCatalog.GetMainPage(m_deviceRootNode.PrimaryModule.ModuleID);
                if (!result.ResultInfo.IsSuccess)
                {
                    throw new Exception("Could not get main page for this node type");
                }
                m_MainPage = (IMainPage.IMainPage)result.ResponseData;

                // The IMainPage reports node swaps back through SetDeviceRootNode, which reaches
                // the DeviceRootNode setter, and reports port changes through PortChange.
                m_MainPage.NodeChange = SetDeviceRootNode;
                m_MainPage.PortChange = PortChange;
                m_MainPage.Win32Window = this;
                m_MainPage.DeleteRequested += ModalProcess_DeleteNode;
            }

            if (m_MainPage.DeviceRootNode != null)
            {
                // The application name is copied from the node the IMainPage still holds, before
                // that node is replaced on the next line.
                m_deviceRootNode.ApplicationName = m_MainPage.DeviceRootNode.ApplicationName;
            }
            // Do here update common to all node types
            m_MainPage.UdcHost = m_udcHost;
            m_MainPage.DeviceRootNode = m_deviceRootNode;

            // The cast uses 'as', so a connect button that is not an IBaseConnectButton simply
            // gets no relay.
            IBaseUserControl.IBaseConnectButton guiConnButton = m_MainPage.ConnectButton as IBaseUserControl.IBaseConnectButton;

            if (RefEqualityExtensions.IsNotNull(guiConnButton))
            {
                // Subscribe to respond respond to command from connect button before it performs a disconnect
                guiConnButton.OnBeforeDisconnect -= button_OnBeforeDisconnect;
                // Removing the handler before adding it keeps exactly one subscription, even
                // though this method runs on every root change.
                guiConnButton.OnBeforeDisconnect += button_OnBeforeDisconnect;
            }



            // Follows BaseCache to its end. For example, with root → A → B, where B.BaseCache is
            // null, the cache ends up as B.
            m_DeviceNodeBaseCache = m_deviceRootNode;
            if (m_deviceRootNode != null)
            {
                while (m_DeviceNodeBaseCache.BaseCache != null)
                {
                    m_DeviceNodeBaseCache = m_DeviceNodeBaseCache.BaseCache;
                }
            }
            m_deviceRootNode.ManageConnection.ReconnectTask.StartStop += ReconnectTask_StartStop;
            DeviceRootNode.ManageConnection.ReconnectFinishing += ManageConnection_ReconnectFinishing;
            // Calling the handler right away with LastEvent makes the screen match a reconnect
            // that is already in progress. A non-starting event with no overlay shown does
            // nothing.
            this.ReconnectTask_StartStop(m_deviceRootNode.ManageConnection.ReconnectTask, m_deviceRootNode.ManageConnection.ReconnectTask.LastEvent);
            // Reading the saved connection changes the path text, so each read queues
            // SetupPathText.
            m_deviceRootNode.SavedConnection.EventSource.DataRead += SavedConnection_DataRead;
        }

        /// <summary>
        /// Relays event(before disconnect)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        ResultInfo button_OnBeforeDisconnect(object sender, EventArgs e)
        {
            // With no subscribers, the disconnect proceeds with a success result.
            ResultInfo result = ResultInfo.GetSuccessResult();

            if (OnBeforeDisconnect != null)
            {
                // Each handler is called on its own rather than as a multicast, because a
                // multicast call returns only the last handler's result and could not stop at the
                // first cancel.
                Delegate[] handlers = OnBeforeDisconnect.GetInvocationList();

                foreach (Delegate handler in handlers)
                {
                    ResultInfoHandler crHandler = (ResultInfoHandler)handler;
                    result = crHandler(sender, e);

                    if (result.IsCanceled)
                        return result;
                }
            }
            return result;
        }
        private void UpdateVisualsForRootNodeChange()
        {
            // Places the IMainPage header controls on every root change; the path text is then
            // refreshed for the new node.
            SetupHeaderRegion();
            // Other things in the main page header TableLayoutPanel?  Update here
            SetupPathText();

            if (!m_bDeviceTabLoaded)
            {
                // First build: every port in ModuleList gets a new tab, and a later port with the
                // same slot replaces the earlier entry.
                m_tabPages.Clear();

                // Create a tabpage for each possible port
                foreach (var port in m_MainPage.ModuleList)
                {
                    var tab = CreateTabPageFromModule(port);
                    if (!m_tabPages.ContainsKey(tab.Slot))
                    {
                        m_tabPages.Add(tab.Slot, tab);
                    }
                    else
                    {
                        m_tabPages.Remove(tab.Slot);
                        m_tabPages.Add(tab.Slot, tab);
                    }
                }
                m_bDeviceTabLoaded = true;

                // RefreshTabControl clears the control and adds every tab back in slot order, with
                // the add tab last.
                RefreshTabControl();
            }
            else
            {
                TabPage curTabPage;
                try
                {
                    curTabPage = GUI_DeviceTabControl.SelectedTab;

                    // Matched ports are removed from this list, so only ports that still need a
                    // new tab remain after the first loop.
                    var activePortList = m_MainPage.ModuleList;
                    // The values are copied into a list because m_tabPages is changed inside the
                    // loop.
                    var oldTabPages = m_tabPages.Values.ToList();

                    // Remove or update deleted slots
                    foreach (var tab in oldTabPages)
                    {
                        bool found = false;
                        // Go through current ports for this device to check
                        for (int i = 0; i < activePortList.Count; i++)
                        {
                            if (activePortList[i].SortSlot == tab.Slot)
                            {
                                tab.CurrentModulePort = activePortList[i];
                                // Breaking right after RemoveAt keeps the loop index from stepping
                                // over the shifted element.
                                activePortList.RemoveAt(i);
                                found = true;
                                break;
                            }
                        }
                        if (!found)
                        {
                            m_tabPages.Remove(tab.Slot);
                            tab.Dispose();  // Don't think we need to do something else (like dispose childrens), because all subelements have the same root
                        }
                    }

                    // Create TabPage for new slots
                    foreach (var port in activePortList)
                    {
                        var tab = CreateTabPageFromModule(port);
                        if (!m_tabPages.ContainsKey(tab.Slot))
                        {
                            m_tabPages.Add(tab.Slot, tab);
                        }
                        else
                        {
                            m_tabPages.Remove(tab.Slot);
                            m_tabPages.Add(tab.Slot, tab);
                        }
                    }

                    UpdateTabControl();

                    // The previously selected tab is kept when it still exists; otherwise the
                    // first tab is selected.
                    if (curTabPage != null)
                    {
                        if (GUI_DeviceTabControl.TabPages.Contains(curTabPage))
                        {
                            GUI_DeviceTabControl.SelectedTab = curTabPage;
                        }
                        else if (GUI_DeviceTabControl.TabPages.Count > 0)
                        {
                            GUI_DeviceTabControl.SelectedIndex = 0;
                        }
                    }
                    else if (GUI_DeviceTabControl.TabPages.Count > 0)
                    {
                        GUI_DeviceTabControl.SelectedIndex = 0;
                    }
                }
                catch (Exception ex)
                {
                    // A failure is shown to the user, and the tab list is left in whatever state
                    // it had reached.
                    MessageBoxLocalized.Show(this, ex.Message);
                }
            }
        }

        private void SetupHeaderRegion()
        {
            if (m_MainPage != null)
            {
                if (m_MainPage.TitleLabel != null)
                {
                    // Row 0 takes the IMainPage controls in columns 0 to 3; row 1 holds the path
                    // label, which the designer sets to span four columns.
                    GUI_HeaderLayoutPanel.Controls.Add(m_MainPage.TitleLabel, 0, 0);
                }
                if (m_MainPage.LockedImage != null)
                {
                    GUI_HeaderLayoutPanel.Controls.Add(m_MainPage.LockedImage, 1, 0);
                }
                if (m_MainPage.ConnectButton != null)
                {
                    GUI_HeaderLayoutPanel.Controls.Add(m_MainPage.ConnectButton, 2, 0);

                    if (m_udcHost is IBaseUserControl.IUDCHost2)
                    {
                        // Only a host implementing IUDCHost2 can hide the connect button; with any
                        // other host, its visibility is left unchanged.
                        m_MainPage.ConnectButton.Visible = (m_udcHost as IBaseUserControl.IUDCHost2).GetAllowShowConnectButton();
                    }
                }
                if (m_MainPage.ConnectedLabel != null)
                {
                    GUI_HeaderLayoutPanel.Controls.Add(m_MainPage.ConnectedLabel, 3, 0);
                }
            }
        }

        private void GUI_HeaderLayoutPanel_Resize(object sender, EventArgs e)
        {
            if (m_MainPage != null)
            {
                if (m_MainPage.TitleLabel != null)
                {
                    // Caps each label at the page width and at twice its font size in points plus
                    // vertical padding. Example: a 9 pt font with 2 px padding above and below
                    // gives (int)18 + 4 = 22.
                    float lHeightTitle = m_MainPage.TitleLabel.Font.SizeInPoints;
                    lHeightTitle *= 2.0f;
                    Size lTitleSize = new Size(this.Width, (int)lHeightTitle + m_MainPage.TitleLabel.Padding.Top + m_MainPage.TitleLabel.Padding.Bottom);
                    m_MainPage.TitleLabel.MaximumSize = lTitleSize;
                }

                if (GUI_PathLabel != null)
                {
                    float lHeightTitle = GUI_PathLabel.Font.SizeInPoints;
                    lHeightTitle *= 2.0f;
                    Size lTitleSize = new Size(this.Width, (int)lHeightTitle + GUI_PathLabel.Padding.Top + GUI_PathLabel.Padding.Bottom);
                    GUI_PathLabel.MaximumSize = lTitleSize;
                }
            }
        }


        private void guiMainPanel_Resize(object sender, EventArgs e)
        {
            // The designer sets the panel's minimum size to 60×205, and it becomes this control's
            // minimum so that the host cannot shrink the page below it.
            Size mySize = GUI_MainPanel.MinimumSize;
            MinimumSize = mySize;

            foreach (object tp in GUI_DeviceTabControl.TabPages)
            {
                // The 'as' cast yields null for the add tab, so only device tabs are told about
                // the resize.
                if ((tp as TabPage_Device).IsNotNull())
                    (tp as TabPage_Device).MainResized();
            }
        }
        #endregion // Device

        #region Reconnect Task

        void ReconnectTask_StartStop(object sender, TaskEventArgs e)
        {
            // The event can arrive on another thread, so this waits until the UI thread has run
            // ToggleReconnectionScreen.
            m_mainInvoker.TryThreadInvoke(ThreadInvoker.InfiniteTimeout, new Action<TaskEventArgs>(this.ToggleReconnectionScreen), e);
        }

        void ManageConnection_ReconnectFinishing(object sender, ReconnectReply e)
        {
            // A finished reconnect may have changed the node's connection, so the host is given
            // the node's state again.
            if (IsDisposed || ReferenceEquals(m_deviceRootNode, null))
                return;
            UpdateHostNodeState();
        }

        protected void ToggleReconnectionScreen(TaskEventArgs e)
        {
            // The lock serialises start and stop handling on this control.
            lock (this)
            {
                if (e.IsStarting)
                {
                    // An existing overlay is replaced, so repeated start events leave exactly one.
                    if (!ReferenceEquals(m_progressHost, null))
                    {
                        this.Controls.Remove(m_progressHost);
                        m_progressHost.Dispose();
                    }
                    string connectionText;

                    // The text uses the display path when the connection offers one, and the raw
                    // ConnectionPath otherwise.
                    if (DeviceRootNode.Connection is IConnectionDisplay)
                    {
                        connectionText = String.Format(CultureInfo.CurrentCulture, Properties.Resources.ConnectDrive, ((IConnectionDisplay)DeviceRootNode.Connection).ConnectionPathDisplay);
                    }
                    else
                    {
                        connectionText = String.Format(CultureInfo.CurrentCulture, Properties.Resources.ConnectDrive, DeviceRootNode.Connection.ConnectionPath);
                    }
                    // The progress element is a WPF ProgressItem built from the task's owner,
                    // hosted in an ElementHost docked at the top.
                    ProgressItem lbl = new ProgressItem(e.Owner);
                    lbl.Background = System.Windows.Media.Brushes.White;
                    m_progressHost = new ElementHost();
                    m_progressHost.Dock = DockStyle.Top;
                    this.Controls.Add(m_progressHost);
                    ((ElementHost)m_progressHost).Child = lbl;
                    m_progressItem = lbl;

                    // The tabs stay hidden until the matching stop event shows them again.
                    GUI_MainPanel.Visible = false;

                    m_udcHost.ToggleReconnectionScreen(e, connectionText);
                }
                else
                {
                    // A stop with no overlay shown is ignored, which covers duplicate stops and
                    // the initial call made with a non-starting LastEvent.
                    if (ReferenceEquals(m_progressHost, null))
                        return;
                    this.Controls.Remove(m_progressHost);
                    m_progressHost.Dispose();
                    m_progressHost = null;
                    GUI_MainPanel.Visible = true;
                    m_udcHost.ToggleReconnectionScreen(e, String.Empty);
                }
            }
        }
        #endregion

        #region Connect Button/Path Text

        private string m_strProjectText = string.Empty;
        /// <summary>
        /// These help topics are passed to the host by GUI_DeviceTabControl_SelectedIndexChanged.
        /// </summary>
        private string _devDetailsHelpTopic = "DeviceDetails";
        private string _addPeriphHelpTopic = "AddPeripheral";

        void SavedConnection_DataRead(object sender, DataChangingInfo e)
        {
            // Queued without waiting, because the read can arrive off the UI thread.
            m_mainInvoker.BeginThreadInvoke(new Action(this.SetupPathText));
        }

        void SetupPathText()
        {
            // There are three states. A live connection shows its path and offers no click action;
            // a saved last connection shows its path and can be cleared by a click; otherwise the
            // label is empty.
            if (DeviceRootNode.Connection.IsOnline && DeviceRootNode.Connection.IsConnected)
            {
                if (DeviceRootNode.Connection is IConnectionDisplay)
                {
                    GUI_PathLabel.Text = ((IConnectionDisplay)DeviceRootNode.Connection).ConnectionPathDisplay;
                }
                else
                {
                    GUI_PathLabel.Text = DeviceRootNode.Connection.ConnectionPath;
                }
                GUI_PathLabel.Cursor = Cursors.Default;
                toolTip1.SetToolTip(GUI_PathLabel, String.Empty);
            }
            else if (DeviceRootNode.SavedConnection.LastConnection != null)
            {
                // The saved connection gives its own display path (its path when it has none).
                if (DeviceRootNode.Connection is IConnectionDisplay)
                {
                    GUI_PathLabel.Text = DeviceRootNode.SavedConnection.LastConnection.ConnectionPathDisplay;
                }
                else
                {
                    GUI_PathLabel.Text = DeviceRootNode.SavedConnection.LastConnection.ConnectionPath;
                }
                // The hand cursor and tooltip signal that GUI_PathLabel_MouseClick clears the
                // saved path.
                GUI_PathLabel.Cursor = Cursors.Hand;
                toolTip1.SetToolTip(GUI_PathLabel, Properties.Resources.ClickToClearPath);
            }
            else
            {
                GUI_PathLabel.Text = String.Empty;
                GUI_PathLabel.Cursor = Cursors.Default;
                toolTip1.SetToolTip(GUI_PathLabel, String.Empty);
            }
        }



        private void GUI_PathLabel_MouseClick(object sender, MouseEventArgs e)
        {
            // Clicking acts only in the states where SetupPathText does not show a live path.
            if (!DeviceRootNode.Connection.IsOnline || !DeviceRootNode.Connection.IsConnected)
            {
                DialogResult result = DialogResult.No;
                result = MessageBoxLocalized.Show(Properties.Resources.RemoveConnectionPathConfirmation, Properties.Resources.RemoveConnectionPathConfirmationTitle, MessageBoxButtons.YesNo);
                if (result == DialogResult.Yes)
                {
                    // Clearing LastConnection empties the saved path; the label is updated
                    // directly rather than through SetupPathText.
                    DeviceRootNode.SavedConnection.LastConnection = null;
                    GUI_PathLabel.Text = String.Empty;
                    GUI_PathLabel.Cursor = Cursors.Default;
                }
            }
            return;
        }
        #endregion Connect Button/Path Text

        #region Tabt pages and Commands

        #region Catalog_CatalogUpdated
        private void ObjectCatalog_CatalogUpdated(object sender, EventArgs e)
        {
            // A catalog change can change CanAddPage, so the add tab is rechecked on the UI
            // thread.
            m_mainInvoker.BeginThreadInvoke(new Action(this.UpdateAddPageTab));
        }
        #endregion

        #region Delete Processes

        /// <summary>
        /// Delete node from parent.  Node will be deleted by ports check
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ModalProcess_DeleteNode(object sender, ElnoVan.EventArgs<INode> e)
        {
            // A page that has already been disposed ignores delete requests.
            if (this.IsDisposed)
                return;

            // RemovePort and Catalog_CatalogUpdated are both on the UI thread through the modals so we can
            // check for deletion at the end of each modal process
            if (ReferenceEquals(e.Value, m_DeviceNodeBaseCache))
            {
                // Only deleting the node at the end of the BaseCache chain removes the whole item
                // from the host; deletions of other nodes are ignored here.
                m_mainInvoker.TryThreadInvoke(ThreadInvoker.InfiniteTimeout, new Action(delegate()
                {
                    m_udcHost.DeleteItem();
                }));
            }
        }
        #endregion

        #region When Port Changes
        public void SetDeviceRootNode(Node newDeviceRootNode)
        {
            // Goes through the setter, so passing the node already shown does nothing.
            DeviceRootNode = newDeviceRootNode;
        }

        public void PortChange(List<IMainPage.GenericPortChange> portChangeList)
        {
            // Returns at once; the tab changes are applied later on the UI thread.
            m_mainInvoker.BeginThreadInvoke(new Action<List<IMainPage.GenericPortChange>>(this.GUIPortChange), portChangeList);
        }

        public void GUIPortChange(List<IMainPage.GenericPortChange> portChangeList)
        {
            if (IsDisposed)
                return;

            try
            {

                // The selection is remembered so it can be restored after the tab control is
                // rebuilt.
                TabPage tabPage = GUI_DeviceTabControl.SelectedTab;
                TabPage_Device OriginalTabPage;
                //This loop takes care of existing modules, but have updated ports
                foreach (IMainPage.GenericPortChange port in portChangeList)
                {
                    OriginalTabPage = null;
                    // Pass 1 covers ports whose slot is unchanged: the port is updated, or, when
                    // its module is null, the tab leaves m_tabPages and is no longer shown after
                    // UpdateTabControl.
                    if (port.nNewPort == port.nOldPort)
                    {
                        if (m_tabPages.TryGetValue(port.nOldPort, out OriginalTabPage))
                        {
                            if (port.NewModulePort.Module != null)
                            {
                                OriginalTabPage.CurrentModulePort = port.NewModulePort;
                            }
                            else
                            {
                                m_tabPages.Remove(OriginalTabPage.Slot);
                            }
                        }
                    }
                }

                //This loop removes all of the removed modules, made to get around add-remove vs. remove-add problems
                foreach (IMainPage.GenericPortChange port in portChangeList)
                {
                    // Pass 2: a negative new port means the module was removed, so its tab is
                    // dropped and disposed.
                    if (port.nNewPort < 0)
                    {
                        OriginalTabPage = null;
                        if (m_tabPages.TryGetValue(port.nOldPort, out OriginalTabPage))
                        {
                            m_tabPages.Remove(OriginalTabPage.Slot);
                            OriginalTabPage.Dispose();
                        }
                    }
                }

                //This loop moves all of the tabpages with updated port numbers, without causing conflits with sorted list
                {
                    // Pass 3 takes all moved tabs out before adding any back. For a swap of slots
                    // 1 and 2, both keys are free before either page is added, so SortedList.Add
                    // does not find an existing key.
                    List<TabPage_Device> moveList = new List<TabPage_Device>();
                    foreach (IMainPage.GenericPortChange port in portChangeList)
                    {
                        if (port.nNewPort != port.nOldPort && port.nNewPort >= 0 && port.nOldPort >= 0)
                        {
                            OriginalTabPage = null;
                            if (m_tabPages.TryGetValue(port.nOldPort, out OriginalTabPage))
                            {
                                m_tabPages.Remove(OriginalTabPage.Slot);
                                if (port.NewModulePort.Module != null)
                                {
                                    OriginalTabPage.CurrentModulePort = port.NewModulePort;
                                    moveList.Add(OriginalTabPage);
                                }
                            }
                        }
                    }
                    foreach (TabPage_Device page in moveList)
                    {
                        m_tabPages.Add(page.Slot, page);
                    }
                }

                //This loop adds new tabpages
                foreach (IMainPage.GenericPortChange port in portChangeList)
                {
                    // Pass 4: a negative old port means a new module, which gets a new tab; a port
                    // without a module shows an error box instead.
                    if (port.nOldPort < 0)
                    {
                        OriginalTabPage = null;
                        if (port.NewModulePort.Module != null)
                        {
                            TabPage_Device newPage = CreateTabPageFromModule(port.NewModulePort);
                            if (!m_tabPages.ContainsKey(newPage.Slot))
                            {
                                m_tabPages.Add(newPage.Slot, newPage);
                            }
                            else
                            {
                                m_tabPages.Remove(newPage.Slot);
                                m_tabPages.Add(newPage.Slot, newPage);
                            }
                        }
                        else
                        {
                            MessageBoxLocalized.Show(this.TopLevelControl, "Error: Unable to find module for port.");
                        }
                    }
                }
                UpdateTabControl();
                if (!ReferenceEquals(tabPage, null) && GUI_DeviceTabControl.TabPages.Contains(tabPage))
                {
                    GUI_DeviceTabControl.SelectedTab = tabPage;
                }
                else if (GUI_DeviceTabControl.TabPages.Count > 0)
                {
                    GUI_DeviceTabControl.SelectedIndex = 0;
                }
            }
            catch (Exception ex)
            {
                // Errors here are only logged; the user sees nothing.
                if (m_logger.IsErrorEnabled)
                {
                    m_logger.Error("Exception", ex);
                }
            }
        }
        #endregion

        #region Tab Page Setup

        #region Context Menu mouse-down events

        private void GUI_DeviceTabControl_MouseDown(object sender, MouseEventArgs e)
        {
            // Cleared first, so a left click or a click outside any tab leaves DeleteTab with
            // nothing to delete.
            m_rightClickedTabPage = null;
            if (e.Button == MouseButtons.Right)
            {
                for (int i = 0; i < GUI_DeviceTabControl.TabCount; i++)
                {
                    // Hit-tests each tab's header rectangle against the click point; the add tab
                    // is not a TabPage_Device and gets no menu.
                    if (GUI_DeviceTabControl.GetTabRect(i).Contains(e.Location) && GUI_DeviceTabControl.TabPages[i] is TabPage_Device)
                    {
                        m_rightClickedTabPage = GUI_DeviceTabControl.TabPages[i] as TabPage_Device;

                        bool allowDeleteConnMod = true;
                        bool allowDeleteThisPage = true;

                        if (m_udcHost is IBaseUserControl.IUDCHost2)
                        {
                            allowDeleteConnMod = (m_udcHost as IBaseUserControl.IUDCHost2).GetAllowDeleteConnectedCommModule();
                        }

                        // Delete is disabled in these cases: for the primary module; whenever the
                        // device is connected; for the module the node is connected through when
                        // the host forbids that; and when the host sets the NoModuleDelete support
                        // bit.
                        if (m_rightClickedTabPage.CurrentModulePort.IsPrimary || this.DeviceRootNode.Connection.IsConnected)
                        {
                            allowDeleteThisPage = false;
                        }
                        else if (!allowDeleteConnMod && ReferenceEquals(DeviceRootNode.ConnectedModule, m_rightClickedTabPage.CurrentModulePort.Module))
                        {
                            allowDeleteThisPage = false;
                        }
                        else if ((m_udcHost as IBaseUserControl.IUDCHost2).IsNotNull()
                            && EnumHelper.IsBitSetUInt32((m_udcHost as IBaseUserControl.IUDCHost2).SupportBits, IBaseUserControl.UDCHostSupportBits.NoModuleDelete))
                        {
                            allowDeleteThisPage = false;
                        }

                        m_tabDeleteMenuItem.Enabled = allowDeleteThisPage;

                        m_tabContextMenu.Show(GUI_DeviceTabControl, e.Location);
                    }
                }
            }
        }

        void DeleteTab(object sender, EventArgs e)
        {
            // Posted through BeginInvoke so that the deletion runs after the menu click handler
            // has returned. The IMainPage deletes the slot, and the tab itself is not removed
            // here.
            this.BeginInvoke(new Action(() =>
            {
                if (m_rightClickedTabPage != null)
                {
                    m_MainPage.DeleteSlot(m_rightClickedTabPage.CurrentModulePort.SortSlot);
                    m_rightClickedTabPage = null;
                }
            }));
        }

        private TabPage_Device CreateTabPageFromModule(IBaseUserControl.ModulePort modulePort)
        {
            // Without an IMainPage there is no page type, so null is returned; callers in this
            // class run after m_MainPage has been set.
            if (m_MainPage == null)
                return null;

            TabPage_Device tP = new TabPage_Device(m_MainPage.DevicePageType, m_udcHost, this);
            tP.Win32Window = this;
            tP.BackgroundGradient = m_BackgroundGradient;
            tP.DeviceName = ProjectText;
            m_nViewGroupID++;
            tP.ViewGroupID = m_nViewGroupID;
            // CurrentModulePort is assigned last, after the other properties have been set on the
            // new tab.
            tP.CurrentModulePort = modulePort;

            return tP;
        }

        #endregion

        private void RefreshTabControl()
        {
            // Clearing the controls also removes the add tab, which UpdateAddPageTab appends again
            // at the end.
            GUI_DeviceTabControl.Controls.Clear();
            foreach (int lKey in m_tabPages.Keys)
            {
                GUI_DeviceTabControl.TabPages.Add(m_tabPages[lKey]);
            }

            UpdateAddPageTab();
        }

        /// <summary>
        /// Re-adds all tab pages in slot order. When the add page tab is shown, it stays after the device tabs.
        /// </summary>
        private void UpdateTabControl()
        {
            int i = 0;
            // An empty control simply gets every device tab appended in slot order.
            if (GUI_DeviceTabControl.TabPages.Count < 1)
            {
                foreach (int lKey in m_tabPages.Keys)
                {
                    GUI_DeviceTabControl.TabPages.Add(m_tabPages[lKey]);
                    i++;
                }
            }
            else
            {
                // The add tab is always last, so removing index 0 until one tab is left keeps only
                // the add tab. Example: [A, B, Add] becomes [Add], and then X and Y are inserted
                // to give [X, Y, Add].
                bool replaceAdd = !ReferenceEquals(m_guiAddTab, null) && GUI_DeviceTabControl.TabPages.Contains(m_guiAddTab);
                // The active window is captured before the removals and made active again right
                // after them.
                IntPtr guiActive = GetActiveWindow();
                int startIndex = replaceAdd ? 1 : 0;
                while (GUI_DeviceTabControl.TabPages.Count > startIndex)
                {
                    GUI_DeviceTabControl.TabPages.RemoveAt(0);
                }
                SetActiveWindow(guiActive);

                if (stopReload)
                {
                    return;
                }

                if (replaceAdd)
                {

                    i = 0;
                    foreach (int lKey in m_tabPages.Keys)
                    {
                        GUI_DeviceTabControl.TabPages.Insert(i, m_tabPages[lKey]);
                        i++;
                    }
                }
                else
                {
                    foreach (int lKey in m_tabPages.Keys)
                    {
                        GUI_DeviceTabControl.TabPages.Add(m_tabPages[lKey]);
                    }
                }

            }
            UpdateAddPageTab();
        }

        /// <summary>
        /// Adds/removes tab page as appropriate
        /// </summary>
        private void UpdateAddPageTab()
        {
            // Nothing happens until an IMainPage exists, because CanAddPage and AddTabPage come
            // from it.
            if (m_MainPage.IsNull()) return;

            if (m_MainPage.CanAddPage)
            {
                // The reference is refreshed on every call, and the tab is appended only when it
                // is missing, which places it after the device tabs.
                m_guiAddTab = m_MainPage.AddTabPage;
                if (!GUI_DeviceTabControl.TabPages.Contains(m_guiAddTab))
                {
                    GUI_DeviceTabControl.TabPages.Add(m_guiAddTab);
                }
            }
            else
            {
                if (m_guiAddTab != null && GUI_DeviceTabControl.TabPages.Contains(m_guiAddTab))
                {
                    GUI_DeviceTabControl.TabPages.Remove(m_guiAddTab);
                    m_guiAddTab = null;
                }
            }
        }



        private void GUI_DeviceTabControl_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The help topic is updated only while a host exists and the device is offline: the
            // add tab selects AddPeripheral, and any other tab selects DeviceDetails.
            if (m_udcHost != null && !DeviceRootNode.Connection.IsOnline)
            {
                var currentTab = GUI_DeviceTabControl.SelectedTab;
                string helpTopic =  currentTab == m_MainPage.AddTabPage ? _addPeriphHelpTopic : _devDetailsHelpTopic;

                m_udcHost.SetHelpContext(helpTopic);
            }
        }
        #endregion Tabs/Tab Setup

        #region Device Commands

        public void ExecuteCommand(IMainPage.GeneralCommandTypes command)
        {
            TabPage_Device device;

            switch (command)
            {
                case IMainPage.GeneralCommandTypes.Connect:
                case IMainPage.GeneralCommandTypes.Disconnect:
                    // Connect and Disconnect both click the same button; QueryCommand decides
                    // which of the two applies.
                    m_MainPage.ConnectButton.PerformClick();
                    break;

                case IMainPage.GeneralCommandTypes.SaveDevice:
                case IMainPage.GeneralCommandTypes.SaveDeviceAs:
                    // The tab is found by position, using PrimaryModule.Index, not by slot key.
                    device = (TabPage_Device)GUI_DeviceTabControl.TabPages[MainDevicePage.DeviceRootNode.PrimaryModule.Index];
                    device.ExecuteCommand(command);
                    break;

                case IMainPage.GeneralCommandTypes.CompareToDevice:
                case IMainPage.GeneralCommandTypes.CompareToFile:
                    MainDevicePage.ExecuteCommand(command);
                    break;

                default:
                    break;
            }
        }

        public bool QueryCommand(IMainPage.GeneralCommandTypes command)
        {
            TabPage_Device device;
            switch (command)
            {
                case IMainPage.GeneralCommandTypes.Connect:
                    // Connect is offered only when the connection is wholly offline, and
                    // Disconnect only when it is online; both also require the button to be
                    // enabled.
                    return m_MainPage.DeviceRootNode.Connection.IsWhollyOffline() && m_MainPage.ConnectButton.Enabled;

                case IMainPage.GeneralCommandTypes.Disconnect:
                    return m_MainPage.DeviceRootNode.Connection.IsOnline && m_MainPage.ConnectButton.Enabled;

                case IMainPage.GeneralCommandTypes.SaveDevice:
                case IMainPage.GeneralCommandTypes.SaveDeviceAs:
                    device = (TabPage_Device)GUI_DeviceTabControl.TabPages[MainDevicePage.DeviceRootNode.PrimaryModule.Index];
                    return device.QueryCommand(command);

                case IMainPage.GeneralCommandTypes.CompareToDevice:
                case IMainPage.GeneralCommandTypes.CompareToFile:
                    return MainDevicePage.QueryCommand(command);

                default:
                    // Any command not listed here is reported as unavailable.
                    return false;
            }
        }
        #endregion
        #endregion Device Commands

        #region Overrides

        protected override void Dispose(Boolean disposing)
        {
            // The designer components and the base control are disposed first; after that, the
            // node, IMainPage and catalog subscriptions are released.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);

            if (disposing)
            {
                // m_DeviceNodeBaseCache is set only once a node has been set up, so a page that
                // never received a node skips this step.
                if (m_DeviceNodeBaseCache != null && m_deviceRootNode != null)
                {
                    m_deviceRootNode.ManageConnection.ReconnectTask.StartStop -= ReconnectTask_StartStop;
                    m_deviceRootNode.ManageConnection.ReconnectFinishing -= ManageConnection_ReconnectFinishing;
                }

                if (m_MainPage != null)
                {
                    m_MainPage.DeleteRequested -= ModalProcess_DeleteNode;
                    // CustomDispose is called on the IMainPage after its delete handler has been
                    // detached.
                    m_MainPage.CustomDispose();
                }

                ObjectCatalog.CatalogUpdated -= ObjectCatalog_CatalogUpdated;
            }
        }
        #endregion Overrides
    }
}

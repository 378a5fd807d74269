/*
 * Shows a window that compares DSI devices port by port, between a source node and an optional
 * target node, or shows the source alone when no target is given. Each constructor stores the
 * host, closes the window when the host's main window closes, records the source and target, and
 * then fills the port combo box. For every listed port, InitializePortData builds the whole set of
 * comparison tab pages up front and stores them in a PortData item. Changing the selected port
 * swaps the header labels and tab pages and reapplies the read-only filter and formatting.
 * Printing turns every port's pages into a tree of print tasks and prefixes source and target
 * names to the task headers only once.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using BRIROTO.DataModel;
using BRIROTO.GUI.IBaseUserControl;
using BRIROTO.GUI.Utilities;
using BRIROTO.StdDrive.DPI;
using BRIROTO.StdDrive.DSI;
using ElnoVan;

namespace BRIROTO.GUI.Compare.DsiScreens
{
    /// <summary>
    /// Modeless comparison window; with a null TargetNode it works as a single-node view and hides
    /// the target group box.
    /// </summary>
    public class DsiCompareResults : Form
    {
        /// <summary>
        /// Source-only variant: TargetNode stays null, so every compare control is created in
        /// single-node mode.
        /// </summary>
        public DsiCompareResults(Module sourceModule, bool bAllPorts, IUDCHost host)
        {
            InitializeComponent();

            m_host = host;
            // Subscribing here lets the host close this window when the main window closes.
            m_host.OnMainWindowClosing += new UDCHostHandler(m_host_OnMainWindowClosing);

            CurrentSourceModule = sourceModule;
            SourceNode = (IDsiNode)sourceModule.Node;

            InitializePortComboBox(bAllPorts);
        }

        /// <summary>
        /// Closes this form in response to the host's main-window closing event and always reports
        /// success back to the host.
        /// </summary>
        private BasicObjects.ResultInfo m_host_OnMainWindowClosing(object sender, EventArgs e)
        {
            Close();
            return BasicObjects.ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// Compares a specific source module against a target node; the source node is taken from
        /// the module's own node.
        /// </summary>
        public DsiCompareResults(Module sourceModule, IDsiNode targetNode, bool bAllPorts, IUDCHost host)
        {
            InitializeComponent();

            m_host = host;
            m_host.OnMainWindowClosing += new UDCHostHandler(m_host_OnMainWindowClosing);

            CurrentSourceModule = sourceModule;
            SourceNode = (IDsiNode)sourceModule.Node;
            TargetNode = targetNode;

            InitializePortComboBox(bAllPorts);
        }

        /// <summary>
        /// Node-to-node variant; the node's primary module supplies the current port when only one
        /// port is shown.
        /// </summary>
        public DsiCompareResults(IDsiNode sourceNode, IDsiNode targetNode, bool allPorts, IUDCHost host)
        {
            InitializeComponent();

            m_host = host;
            m_host.OnMainWindowClosing += new UDCHostHandler(m_host_OnMainWindowClosing);

            CurrentSourceModule = sourceNode.PrimaryModule;
            SourceNode = sourceNode;
            TargetNode = targetNode;

            InitializePortComboBox(allPorts);
        }

        private void InitializePortComboBox(bool allPorts)
        {
            // The target box only makes sense when there is something to compare against.
            TargetGroupBox.Visible = !ReferenceEquals(TargetNode, null);

            Dictionary<byte, ValuePair<string, string>> portDescriptions = new Dictionary<byte, ValuePair<string, string>>();
            List<byte> ports = new List<byte>();

            PortComboBox.DisplayMember = "Port";

            IDsiDeviceInfo deviceInfo;
            // The current port is read before the branch, but it is used only when a single port
            // is shown.
            CurrentSourceModule.Data_TryGetValue(out deviceInfo);
            byte currentPort = deviceInfo.Port;

            if (allPorts)
            {
                PortComboBox.Enabled = true;

                // Collects the source node's ports that carry device info; modules without it are
                // skipped and never get a combo entry.
                foreach (Module port in SourceNode.Ports.Values)
                {
                    if (!port.Data_TryGetValue(out deviceInfo) || deviceInfo == null)
                        continue;

                    ports.Add(deviceInfo.Port);
                    portDescriptions.Add(deviceInfo.Port, new ValuePair<string, string>(deviceInfo.DeviceDescription, ""));
                }

                if (!ReferenceEquals(TargetNode, null))
                {
                    // Merges in the target's ports: a port already known from the source only
                    // gains its target description, and a target-only port is appended. For
                    // example, source ports 1 and 3 with target ports 2 and 3 give the list 1, 3,
                    // 2 before sorting.
                    foreach (Module port in TargetNode.Ports.Values)
                    {
                        if (!port.Data_TryGetValue(out deviceInfo) || deviceInfo == null)
                            continue;

                        if (portDescriptions.ContainsKey(deviceInfo.Port))
                        {
                            portDescriptions[deviceInfo.Port] = new ValuePair<string, string>(portDescriptions[deviceInfo.Port].Value1, deviceInfo.DeviceDescription);
                        }
                        else
                        {
                            ports.Add(deviceInfo.Port);
                            portDescriptions.Add(deviceInfo.Port, new ValuePair<string, string>("", deviceInfo.DeviceDescription));
                        }
                    }
                }

                // Sorting makes the combo list ascending regardless of which node contributed a
                // port, so 1, 3, 2 becomes 1, 2, 3.
                ports.Sort();

                foreach (byte port in ports)
                {
                    // Every port's tab pages are built now, so switching ports later only swaps
                    // prebuilt pages.
                    PortComboBox.Items.Add(InitializePortData(port));
                }
            }
            else
            {
                PortComboBox.Items.Add(InitializePortData(currentPort));
                // Single-port mode shows one fixed entry that the user cannot change.
                PortComboBox.Enabled = false;
            }

            // Setting the index raises SelectedValueChanged, which fills the headers and tabs for
            // the first entry.
            PortComboBox.SelectedIndex = 0;
        }

        /// <summary>
        /// Builds the tab pages and header texts for one port. As a side effect it sets
        /// CurrentTargetModule to the target's module on that port, which AllowCustomGroups reads
        /// further down.
        /// </summary>
        private PortData InitializePortData(byte port)
        {
            List<CompareTabPage> tabPages = new List<CompareTabPage>();

            Module sourcePort = SourceNode.GetPort(port);
            // The assignment has to happen before the custom-groups check near the end of this
            // method.
            Module targetPort = ReferenceEquals(TargetNode, null) ? null : (CurrentTargetModule = TargetNode.GetPort(port));

            // The header falls back in stages: no module gives NoDeviceAtPort, a module with
            // device info gives its description, and anything else gives UnknownDeviceType.
            string sourceHeader = ReferenceEquals(sourcePort, null) ? Properties.Resources.NoDeviceAtPort : sourcePort.Data_TryGetValue(out IDsiDeviceInfo deviceInfo) ? deviceInfo.DeviceDescription : Properties.Resources.UnknownDeviceType;
            // The connection text is filled only while the source is online, using the display
            // path if the connection provides one and otherwise the last saved connection path.
            // When offline it stays empty, and SetupPortHeader then adds no connection label.
            string sourceConnection = SourceNode.Connection.IsOnline ? SourceNode.Connection is BasicObjects.IConnectionDisplay ? ((BasicObjects.IConnectionDisplay)SourceNode.Connection).ConnectionPathDisplay : SourceNode.SavedConnection.LastConnection.ConnectionPath : string.Empty;

            string targetHeader = ReferenceEquals(targetPort, null) ? Properties.Resources.NoDeviceAtPort : CurrentTargetModule.Data_TryGetValue(out deviceInfo) ? deviceInfo.DeviceDescription : Properties.Resources.UnknownDeviceType;
            string targetConnection = !ReferenceEquals(TargetNode, null) ? TargetNode.Connection.IsOnline ? TargetNode.Connection is BasicObjects.IConnectionDisplay ? ((BasicObjects.IConnectionDisplay)TargetNode.Connection).ConnectionPathDisplay : TargetNode.SavedConnection.LastConnection.ConnectionPath : string.Empty : string.Empty;

            // Each TryCreate call adds its tab only on success, so tabs keep a fixed order: device
            // info, parameters, diagnostics, I/O, communications, custom groups. The last argument
            // is true in the single-node view.
            if (DsiDeviceInfoCompare.TryCreate(sourcePort, targetPort, ReferenceEquals(TargetNode, null), out DsiDeviceInfoCompare deviceInfoCompare))
            {
                deviceInfoCompare.Dock = DockStyle.Fill;

                CompareTabPage tabPage = new CompareTabPage { Text = Properties.Resources.DeviceInfo, Category = CompareCategory.General, PrintTasks = deviceInfoCompare.PrintTasks };
                tabPage.Controls.Add(deviceInfoCompare);

                tabPages.Add(tabPage);
            }

            DsiParameterCompare parameterCompare;
            CompareTabPage parameterTabPage;

            if (DsiParameterCompare.TryCreateParameters(sourcePort, targetPort, ReferenceEquals(TargetNode, null), out parameterCompare))
            {
                parameterCompare.Dock = DockStyle.Fill;

                parameterTabPage = new CompareTabPage(parameterCompare) { Text = Properties.Resources.Parameters, Category = CompareCategory.Parameter, PrintTasks = parameterCompare.PrintTasks };
                parameterTabPage.Controls.Add(parameterCompare);

                tabPages.Add(parameterTabPage);
            }

            // Diagnostics need a live device, so they are built only when the source is both
            // connected and online.
            if (SourceNode.Connection.IsConnected && SourceNode.Connection.IsOnline)
            {
                if (DsiParameterCompare.TryCreateDiagnostics(sourcePort, targetPort, ReferenceEquals(TargetNode, null), out parameterCompare))
                {
                    parameterCompare.Dock = DockStyle.Fill;

                    parameterTabPage = new CompareTabPage(parameterCompare) { Text = Properties.Resources.Diagnostics, Category = CompareCategory.Diagnostic, PrintTasks = parameterCompare.PrintTasks };
                    parameterTabPage.Controls.Add(parameterCompare);

                    tabPages.Add(parameterTabPage);
                }
            }
            else if (!ReferenceEquals(TargetNode, null) && TargetNode.Connection.IsConnected && TargetNode.Connection.IsOnline)
            {
                // When the source is not live, the same diagnostics are built if the target node
                // is connected and online instead.
                if (DsiParameterCompare.TryCreateDiagnostics(sourcePort, targetPort, ReferenceEquals(TargetNode, null), out parameterCompare))
                {
                    parameterCompare.Dock = DockStyle.Fill;

                    parameterTabPage = new CompareTabPage { Text = Properties.Resources.Diagnostics, Category = CompareCategory.Diagnostic, PrintTasks = parameterCompare.PrintTasks };
                    parameterTabPage.Controls.Add(parameterCompare);

                    tabPages.Add(parameterTabPage);
                }
            }

            if (DsiIOCompare.TryCreateIOCompare(sourcePort, targetPort, ReferenceEquals(TargetNode, null), out DsiIOCompare ioCompare))
            {
                ioCompare.Dock = DockStyle.Fill;

                CompareTabPage tabPage = new CompareTabPage { Text = Properties.Resources.IO, Category = CompareCategory.IO, PrintTasks = ioCompare.PrintTasks };
                tabPage.Controls.Add(ioCompare);

                tabPages.Add(tabPage);
            }

            if (DsiNetworkAddressCompare.TryCreate(sourcePort, targetPort, ReferenceEquals(TargetNode, null), out DsiNetworkAddressCompare networkCompare))
            {
                networkCompare.Dock = DockStyle.Fill;

                CompareTabPage tabPage = new CompareTabPage { Text = Properties.Resources.Communications, Category = CompareCategory.Communication, PrintTasks = networkCompare.PrintTasks };
                tabPage.Controls.Add(networkCompare);

                tabPages.Add(tabPage);
            }

            // The && short-circuits, so the file-group compare control is never created unless
            // custom groups are allowed.
            if (AllowCustomGroups() && DsiFileGroupCompare.TryCreate(sourcePort, targetPort, out DsiFileGroupCompare fileGroupCompare))
            {
                fileGroupCompare.Dock = DockStyle.Fill;

                CompareTabPage tabPage = new CompareTabPage { Text = Properties.Resources.CustomGroups, Category = CompareCategory.CustomGroup, PrintTasks = fileGroupCompare.PrintTasks };
                tabPage.Controls.Add(fileGroupCompare);

                tabPages.Add(tabPage);
            }

            // PortData bundles the prebuilt pages with the header texts so that SetupPortHeader
            // and SetupPortTabControl can restore them when this port is selected.
            return new PortData { Port = port, TabPages = tabPages, SourceHeader = sourceHeader, SourceConnection = sourceConnection, TargetHeader = targetHeader, TargetConnection = targetConnection };
        }

        /// <summary>
        /// Custom groups are shown if either the constructor's source module or the most recently
        /// looked-up target module permits them; a null target module simply fails its check.
        /// </summary>
        private bool AllowCustomGroups()
        {
            if (AllowCustomGroups(CurrentSourceModule))
            {
                return true;
            }

            if (AllowCustomGroups(CurrentTargetModule))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Walks from module to its parameters, then to the parameters' owner's file groups; if any
        /// link is missing, the answer is false.
        /// </summary>
        private bool AllowCustomGroups(Module module)
        {
            if (module.IsNull())
            {
                return false;
            }

            if (!module.Data_TryGetValue(out IDsiParameters parameters))
            {
                return false;
            }

            if (!parameters.Owner.Data_TryGetValue(out IDsiFileGroups fileGroups))
            {
                return false;
            }

            return AllowCustomGroups(m_host, fileGroups);
        }

        /// <summary>
        /// The device must first advertise file-group support. After that, a wholly offline node
        /// under an offline-capable host is allowed. A node with no connected module is also
        /// allowed. A connected device is allowed only if its extended support bits include
        /// AutoUpdateFileGroups.
        /// </summary>
        private bool AllowCustomGroups(IUDCHost host, IDsiFileGroups fileGroups)
        {
            if (!fileGroups.DeviceInfo.SupportBits.LastRead.Value_Data.IsBitSet(DsiSupportBits.FileGroups))
            {
                return false;
            }

            if (host.SupportBits.HasBit(UDCHostSupportBits.Offline) && fileGroups.Node.Connection.IsWhollyOffline())
            {
                return true;
            }

            //  For most changes in Online events we rely on the CM to take care of any file group changes.
            // But offline we always want to do file group compares..
            if (fileGroups.Node.ConnectedModule.IsNull())
            {
                return true;
            }

            if (!fileGroups.Node.ConnectedModule.Data_GetValue<IDsiDeviceInfo>().ExtendedSupportBits.LastRead.Value_Data.HasBit(DsiExtendedSupportBits.AutoUpdateFileGroups))
            {
                return false;
            }


            return true;
        }

        public Module CurrentSourceModule { get; private set; }
        public Module CurrentTargetModule { get; private set; }

        public IDsiNode SourceNode { get; private set; }
        public IDsiNode TargetNode { get; private set; }

        /// <summary>
        /// The tab control is owner-drawn, so this paints every tab: the selected one on the darker
        /// control colour, and its text centred both ways.
        /// </summary>
        private void CompareTabControl_DrawItem(object sender, DrawItemEventArgs e)
        {
            if (CompareTabControl.SelectedIndex == e.Index)
            {
                e.Graphics.FillRectangle(SystemBrushes.ControlDark, e.Bounds);
            }
            else
            {
                e.Graphics.FillRectangle(SystemBrushes.Control, e.Bounds);
            }

            StringFormat sf = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };

            e.Graphics.DrawString(CompareTabControl.TabPages[e.Index].Text, CompareTabControl.Font, SystemBrushes.ControlText, e.Bounds, sf);
        }

        /// <summary>
        /// Rebuilds the header labels for the selected port. Both panels are cleared first so that
        /// labels from the previously selected port do not pile up.
        /// </summary>
        private void SetupPortHeader()
        {
            CurrentPanel.Controls.Clear();
            TargetPanel.Controls.Clear();

            PortData portData = PortComboBox.SelectedItem as PortData;

            // If nothing is selected, both panels are left empty.
            if (portData.IsNull())
            {
                return;
            }

            // UseMnemonic is off so that an '&' in a device description shows as itself rather
            // than as an underline marker.
            Label currentHeader = new Label { AutoSize = true, Text = portData.SourceHeader, UseMnemonic = false };
            CurrentPanel.Controls.Add(currentHeader);

            if (!string.IsNullOrEmpty(portData.SourceConnection))
            {
                Label currentConnection = new Label { AutoSize = true, Text = portData.SourceConnection, UseMnemonic = false };
                CurrentPanel.Controls.Add(currentConnection);
            }

            // Target labels are added only when a target exists, which matches the group box being
            // hidden otherwise.
            if (TargetNode.IsNotNull())
            {
                Label targetHeader = new Label { AutoSize = true, Text = portData.TargetHeader, UseMnemonic = false };
                TargetPanel.Controls.Add(targetHeader);

                if (!string.IsNullOrEmpty(portData.TargetConnection))
                {
                    Label targetConnection = new Label { AutoSize = true, Text = portData.TargetConnection, UseMnemonic = false };
                    TargetPanel.Controls.Add(targetConnection);
                }
            }
        }

        /// <summary>
        /// Puts the selected port's prebuilt pages into the tab control, then sizes the tab items
        /// to fit the tallest title.
        /// </summary>
        private void SetupPortTabControl()
        {
            CompareTabControl.TabPages.Clear();
            CompareTabControl.TabPages.AddRange((PortComboBox.SelectedItem as PortData).TabPages.ToArray());

            int itemHeight = CompareTabControl.ItemSize.Height;
            float maxHeight = 0;

            using (Graphics g = Graphics.FromHwnd(Handle))
            {
                foreach (CompareTabPage tabPage in (PortComboBox.SelectedItem as PortData).TabPages)
                {
                    // Each title's height is measured with its width limited to the current item
                    // height, so long titles wrap and grow taller.
                    maxHeight = Math.Max(maxHeight, g.MeasureString(tabPage.Text, CompareTabControl.Font, itemHeight).Height);
                }
            }

            // Adds 5 of padding with a floor of 25. A tallest title of 18.4 gives 23.4, which
            // becomes 25; a title of 30 gives 35. The result becomes the item width while the
            // height is kept.
            maxHeight += 5;
            maxHeight = Math.Max(25, maxHeight);

            CompareTabControl.ItemSize = new Size((int)maxHeight, itemHeight);
        }

        /// <summary>
        /// The order matters: the filter and formatting walk CompareTabControl.TabPages, so they
        /// must run after the new port's pages are inserted.
        /// </summary>
        private void PortComboBox_SelectedValueChanged(object sender, EventArgs e)
        {
            SetupPortHeader();
            SetupPortTabControl();
            FilterReadOnly();
            UpdateFormatting();
        }

        private void CloseButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Offers the whole page tree for every port in the print dialog, with help requests routed
        /// to this window's help topic.
        /// </summary>
        private void printButton1_Click(object sender, EventArgs e)
        {
            PrintManager printManager = new PrintManager();
            printManager.OwnerWindow = this;
            printManager.HelpRequested += printManager_HelpRequested;

            printManager.AddRange(GetPrintTasks());

            printManager.BeginPrintTasks();
        }

        private void printManager_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            DsiCompareResults_HelpRequested(sender, hlpevent);
        }

        /// <summary>
        /// Builds one print task per combo entry, with a child task for each tab page and that
        /// page's own print tasks below it. The page tasks persist across calls, so their headers
        /// are changed only on the first call.
        /// </summary>
        private List<PrintTask> GetPrintTasks()
        {
            List<PrintTask> printTasks = new List<PrintTask>();

            // Because headers are modified in place, prefixing on a later print would repeat the
            // "- name" prefix.
            bool adjustHeaders = false == m_adjustedPrintHeaders;

            foreach (object item in PortComboBox.Items)
            {
                PortData port = item as PortData;

                if (!ReferenceEquals(port, null))
                {
                    short portId = port.Port;
                    SourceNode.GetPort(portId);
                    if (!ReferenceEquals(TargetNode, null))
                    {
                        TargetNode.GetPort(portId);
                    }

                    PrintTaskNoData portTask = new PrintTaskNoData();
                    portTask.SelectionText = string.Format(Properties.Resources.PortX, portId);
                    portTask.Header = string.Format(Properties.Resources.PortXHeader, portId);
                    portTask.Tag = portId;
                    // Every port is selected for printing, but only the port currently shown is
                    // marked as the default, and its tab tasks inherit that default.
                    portTask.Options |= PrintOptions.Selected;
                    if (PortComboBox.SelectedIndex == PortComboBox.Items.IndexOf(item))
                    {
                        portTask.Options |= PrintOptions.DefaultSelected;
                    }

                    foreach (CompareTabPage page in port.TabPages)
                    {
                        PrintTaskNoData tabTask = new PrintTaskNoData();
                        tabTask.SelectionText = page.Text;
                        tabTask.Header = page.Text;
                        tabTask.Options |= PrintOptions.Selected;
                        if (portTask.Options.IsBitSet(PrintOptions.DefaultSelected))
                        {
                            tabTask.Options |= PrintOptions.DefaultSelected;
                        }

                        foreach (PrintTask t in page.PrintTasks.Values)
                        {
                            // Tagged tasks get a prefix on the first call only. A Source task
                            // headed "Parameters" on a port whose source header is "X" becomes "-
                            // X Parameters". Untagged tasks, and all tasks on later calls, are
                            // added unchanged.
                            if (t.Tag.IsNotNull() && adjustHeaders)
                            {
                                SrcTargetTag tag = (SrcTargetTag)t.Tag;
                                if (tag.IsNotNull())
                                {
                                    switch (tag)
                                    {
                                        case SrcTargetTag.Source:
                                            t.Header = "- " + port.SourceHeader + " " + t.Header;
                                            break;
                                        case SrcTargetTag.Target:
                                            t.Header = "- " + port.TargetHeader + " " + t.Header;
                                            break;
                                        case SrcTargetTag.Both:
                                            t.PageOptions = PrintPageOptions.None;  //  We have to show the whole port, because the Target port may not
                                                                                    //  have the same inputs along with the source port.
                                            break;
                                    }
                                }

                                tabTask.AddSubTask(t);
                            }
                            else
                            {
                                tabTask.AddSubTask(t);
                            }
                        }

                        if (tabTask.IsNotNull())
                        {
                            portTask.AddSubTask(tabTask);
                        }
                    }

                    printTasks.Add(portTask);
                }
            }

            // The flag is set only after every port has been processed, so a single call prefixes
            // all ports consistently.
            if (adjustHeaders)
            {
                m_adjustedPrintHeaders = true;
            }

            return printTasks;
        }

        /// <summary>
        /// The box starts checked, so read-only filtering is on when the form first opens.
        /// </summary>
        private void checkBox1_CheckedChanged(object sender, EventArgs e)
        {
            FilterReadOnly();
        }

        /// <summary>
        /// Passes the box's state to each current tab page that implements ICompareControl; other
        /// pages are skipped. Only the selected port's pages are affected, which is why port and
        /// tab changes call this again.
        /// </summary>
        private void FilterReadOnly()
        {
            foreach (TabPage t in CompareTabControl.TabPages)
            {
                ICompareControl c = t as ICompareControl;

                if (c.IsNotNull())
                {
                    c.FilterReadOnly(checkBox1.Checked);
                }
            }
        }

        /// <summary>
        /// Asks each current ICompareControl page to refresh its formatting, and skips pages that
        /// are not compare controls.
        /// </summary>
        private void UpdateFormatting()
        {
            foreach (TabPage t in CompareTabControl.TabPages)
            {
                ICompareControl c = t as ICompareControl;

                if (c.IsNotNull())
                {
                    c.UpdateFormatting();
                }
            }
        }

        /// <summary>
        /// Both F1 on the form and help from the print dialog open the same "CompareResults" topic
        /// through the host.
        /// </summary>
        private void DsiCompareResults_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            m_host.DisplayHelpTopic(HelpContext);
        }

        private string HelpContext
        {
            get
            {
                return "CompareResults";
            }
        }

        /// <summary>
        /// Switching tabs reapplies the filter and formatting so the newly shown page reflects the
        /// current check box state.
        /// </summary>
        private void CompareTabControl_SelectedIndexChanged(object sender, EventArgs e)
        {
            FilterReadOnly();
            UpdateFormatting();
        }

        /// <summary>
        /// The base handling runs first, then focus returns to the owner so the calling window is
        /// active again.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);

            this.FocusOnParent();
        }

        /// <summary>
        /// Gives the focus back to the owning window.
        /// </summary>
        private void FocusOnParent()
        {
            if (!ReferenceEquals(this.Owner, null))
                this.Owner.Activate();
        }

        /// <summary>
        /// Disposes the designer component container along with the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DsiCompareResults));
            this.MainTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.printButton1 = new BRIROTO.GUI.Utilities.PrintButton();
            this.CurrentGroupBox = new System.Windows.Forms.GroupBox();
            this.CurrentPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.TargetGroupBox = new System.Windows.Forms.GroupBox();
            this.TargetPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.PortLabel = new System.Windows.Forms.Label();
            this.PortComboBox = new System.Windows.Forms.ComboBox();
            this.CompareTabControl = new System.Windows.Forms.TabControl();
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            this.CloseButton = new System.Windows.Forms.Button();
            this.MainTableLayoutPanel.SuspendLayout();
            this.CurrentGroupBox.SuspendLayout();
            this.TargetGroupBox.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // MainTableLayoutPanel
            // 
            resources.ApplyResources(this.MainTableLayoutPanel, "MainTableLayoutPanel");
            this.MainTableLayoutPanel.Controls.Add(this.printButton1, 3, 0);
            this.MainTableLayoutPanel.Controls.Add(this.CurrentGroupBox, 1, 0);
            this.MainTableLayoutPanel.Controls.Add(this.TargetGroupBox, 1, 1);
            this.MainTableLayoutPanel.Controls.Add(this.flowLayoutPanel1, 0, 0);
            this.MainTableLayoutPanel.Controls.Add(this.CompareTabControl, 0, 2);
            this.MainTableLayoutPanel.Controls.Add(this.checkBox1, 0, 1);
            this.MainTableLayoutPanel.Name = "MainTableLayoutPanel";
            // 
            // printButton1
            // 
            resources.ApplyResources(this.printButton1, "printButton1");
            this.printButton1.Name = "printButton1";
            this.printButton1.Click += new System.EventHandler(this.printButton1_Click);
            // 
            // CurrentGroupBox
            // 
            resources.ApplyResources(this.CurrentGroupBox, "CurrentGroupBox");
            this.CurrentGroupBox.Controls.Add(this.CurrentPanel);
            this.CurrentGroupBox.Name = "CurrentGroupBox";
            this.CurrentGroupBox.TabStop = false;
            // 
            // CurrentPanel
            // 
            resources.ApplyResources(this.CurrentPanel, "CurrentPanel");
            this.CurrentPanel.Name = "CurrentPanel";
            // 
            // TargetGroupBox
            // 
            resources.ApplyResources(this.TargetGroupBox, "TargetGroupBox");
            this.MainTableLayoutPanel.SetColumnSpan(this.TargetGroupBox, 2);
            this.TargetGroupBox.Controls.Add(this.TargetPanel);
            this.TargetGroupBox.Name = "TargetGroupBox";
            this.TargetGroupBox.TabStop = false;
            // 
            // TargetPanel
            // 
            resources.ApplyResources(this.TargetPanel, "TargetPanel");
            this.TargetPanel.Name = "TargetPanel";
            // 
            // flowLayoutPanel1
            // 
            resources.ApplyResources(this.flowLayoutPanel1, "flowLayoutPanel1");
            this.flowLayoutPanel1.Controls.Add(this.PortLabel);
            this.flowLayoutPanel1.Controls.Add(this.PortComboBox);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            // 
            // PortLabel
            // 
            resources.ApplyResources(this.PortLabel, "PortLabel");
            this.PortLabel.Name = "PortLabel";
            // 
            // PortComboBox
            // 
            this.PortComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.PortComboBox.FormattingEnabled = true;
            resources.ApplyResources(this.PortComboBox, "PortComboBox");
            this.PortComboBox.Name = "PortComboBox";
            this.PortComboBox.SelectedValueChanged += new System.EventHandler(this.PortComboBox_SelectedValueChanged);
            // 
            // CompareTabControl
            // 
            resources.ApplyResources(this.CompareTabControl, "CompareTabControl");
            this.MainTableLayoutPanel.SetColumnSpan(this.CompareTabControl, 3);
            this.CompareTabControl.DrawMode = System.Windows.Forms.TabDrawMode.OwnerDrawFixed;
            this.CompareTabControl.Multiline = true;
            this.CompareTabControl.Name = "CompareTabControl";
            this.CompareTabControl.SelectedIndex = 0;
            this.CompareTabControl.SizeMode = System.Windows.Forms.TabSizeMode.Fixed;
            this.CompareTabControl.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.CompareTabControl_DrawItem);
            this.CompareTabControl.SelectedIndexChanged += new System.EventHandler(this.CompareTabControl_SelectedIndexChanged);
            // 
            // checkBox1
            // 
            resources.ApplyResources(this.checkBox1, "checkBox1");
            this.checkBox1.Checked = true;
            this.checkBox1.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.UseVisualStyleBackColor = true;
            this.checkBox1.CheckedChanged += new System.EventHandler(this.checkBox1_CheckedChanged);
            // 
            // CloseButton
            // 
            resources.ApplyResources(this.CloseButton, "CloseButton");
            this.CloseButton.Name = "CloseButton";
            this.CloseButton.UseVisualStyleBackColor = true;
            this.CloseButton.Click += new System.EventHandler(this.CloseButton_Click);
            // 
            // DsiCompareResults
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.CloseButton);
            this.Controls.Add(this.MainTableLayoutPanel);
            this.Name = "DsiCompareResults";
            this.ShowIcon = false;
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.DsiCompareResults_HelpRequested);
            this.MainTableLayoutPanel.ResumeLayout(false);
            this.MainTableLayoutPanel.PerformLayout();
            this.CurrentGroupBox.ResumeLayout(false);
            this.CurrentGroupBox.PerformLayout();
            this.TargetGroupBox.ResumeLayout(false);
            this.TargetGroupBox.PerformLayout();
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private IContainer components;
        private TableLayoutPanel MainTableLayoutPanel;
        private GroupBox CurrentGroupBox;
        private GroupBox TargetGroupBox;
        private FlowLayoutPanel flowLayoutPanel1;
        private Label PortLabel;
        /// <summary>
        /// Each item is a PortData object shown through its Port member; the selected item drives
        /// the headers, tabs and default print selection.
        /// </summary>
        private ComboBox PortComboBox;
        private Button CloseButton;
        /// <summary>
        /// Host supplied at construction; used for the closing event, help topics and the offline
        /// support bit.
        /// </summary>
        private IUDCHost m_host;
        /// <summary>
        /// Set after the first GetPrintTasks call so the header prefixes are applied only once.
        /// </summary>
        private bool m_adjustedPrintHeaders;
        private FlowLayoutPanel CurrentPanel;
        /// <summary>
        /// Owner-drawn and fixed-size; its pages are replaced on every port change.
        /// </summary>
        private TabControl CompareTabControl;
        private FlowLayoutPanel TargetPanel;
        private PrintButton printButton1;
        /// <summary>
        /// Controls whether compare pages filter read-only entries; read on every port or tab
        /// change.
        /// </summary>
        private CheckBox checkBox1;
    }
}

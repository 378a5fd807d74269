/*
 * Shows how the devices on the ports of a source node differ from those on an optional target
 * node, one port at a time. The constructors store the host, subscribe to its main-window-closing
 * event and set the nodes, then fill the port combo box with one PortData per port. Every
 * comparison control for every listed port is created at that point. Selecting the first item
 * raises SelectedValueChanged, which rebuilds the header labels and the tabs for the chosen port
 * and then applies the read-only filter. Printing builds a task tree for all ports, and closing
 * removes the host subscription and reactivates the owner.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;
using BRIROTO.BasicObjects;
using BRIROTO.GUI.Utilities;
using BRIROTO.StdDrive.DPI;
using BRIROTO.StdDrive.DPI.DeviceInfo;
using BRIROTO.StdDrive.DPI.Node;
using ElnoVan;
using BRIROTO.GUI.IBaseUserControl;
using BRIROTO.GUI.Compare.DpiScreens.Properties;


namespace BRIROTO.GUI.Compare.DpiScreens
{
    /// <summary>
    /// Displays the differences between the values on the source and target nodes.
    /// </summary>
    public partial class DpiCompareResults : Form
    {
        /// <summary>
        /// Host used for the main-window-closing event and for help; both constructors dereference
        /// it at once, so it must not be null.
        /// </summary>
        private IUDCHost m_host;

        /// <summary>
        /// Source-only comparison: TargetNode stays null, so the target group box is hidden and
        /// every compare control is told there is no target.
        /// </summary>
        public DpiCompareResults(DpiPort sourcePort, bool bAllPorts, IUDCHost host)
        {
            InitializeComponent();
            m_host = host;
            // Paired with the removal in OnClosed, so the host stops calling back into this form
            // once it has closed.
            m_host.OnMainWindowClosing += host_OnMainWindowClosing;
            this.CurrentSourcePort = sourcePort;
            this.SourceNode = sourcePort.Node;
            // Must run last, because it reads CurrentSourcePort, SourceNode and TargetNode.
            InitializePortComboBox(bAllPorts);
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            m_host.OnMainWindowClosing -= host_OnMainWindowClosing;
        }

        /// <summary>
        /// Closes this form when the host's main window closes, and reports success back to the
        /// host.
        /// </summary>
        private ResultInfo host_OnMainWindowClosing(object sender, EventArgs e)
        {
            Close();
            return ResultInfo.GetSuccessResult();
        }


        /// <summary>
        /// Same as the source-only constructor, but also sets TargetNode before the combo box is
        /// filled, so the target side is shown and compared.
        /// </summary>
        public DpiCompareResults(DpiPort sourcePort, IDpiNode targetNode, bool bAllPorts, IUDCHost host)
        {
            InitializeComponent();
            m_host = host;
            m_host.OnMainWindowClosing += host_OnMainWindowClosing;
            this.CurrentSourcePort = sourcePort;
            this.SourceNode = sourcePort.Node;
            this.TargetNode = targetNode;
            InitializePortComboBox(bAllPorts);
        }

        /// <summary>
        /// In all-ports mode, lists the union of port numbers from the source and target nodes,
        /// sorted ascending; for example, source ports 1 and 2 and target ports 2 and 5 give 1, 2,
        /// 5. Otherwise only the current source port is listed and the box is locked.
        /// </summary>
        private void InitializePortComboBox(bool allPorts)
        {
            this.TargetGroupBox.Visible = !ReferenceEquals(this.TargetNode, null);
            Dictionary<byte,ValuePair<string,string>> deviceTypes = new Dictionary<byte,ValuePair<string, string>>();
            List<byte> ports = new List<byte>();

            // The combo box shows each PortData by its Port property, that is, the port number.
            PortComboBox.DisplayMember = "Port";
            if (allPorts)
            {
                this.PortComboBox.Enabled = true;
                IDpiDeviceInfoClass device;
                foreach (DpiPort port in CurrentSourcePort.Node.Ports.Values)
                {
                    // Falls back to the unknown-device text when the port's default module has no
                    // device info.
                    string sourceDescription = port.DefaultModule.Data_TryGetValue(out device) && !ReferenceEquals(device, null)
                        ? device.DeviceDescription : Resources.UnknownDeviceType;
                    ports.Add(port.Number);
                    deviceTypes.Add(port.Number, new ValuePair<string, string>(sourceDescription, ""));
                }
                if (!ReferenceEquals(TargetNode, null))
                {
                    IDpiDeviceInfoClass dev;
                    foreach (DpiPort port in TargetNode.Ports.Values)
                    {
                        string targetDescription = port.DefaultModule.Data_TryGetValue(out dev) && !ReferenceEquals(dev, null)
                            ? dev.DeviceDescription : Resources.UnknownDeviceType;
                        // deviceTypes also works as the set of port numbers already listed, so a
                        // port present on both nodes is added to ports only once.
                        if (deviceTypes.ContainsKey(port.Number))
                        {
                            deviceTypes[port.Number] = new ValuePair<string, string>(deviceTypes[port.Number].Value1, targetDescription);
                        }
                        else
                        {
                            ports.Add(port.Number);
                            deviceTypes.Add(port.Number, new ValuePair<string, string>("", targetDescription));
                        }
                    }
                }
                ports.Sort();
                foreach (byte portNumber in ports)
                {
                    // Each entry is built now, so all compare controls for all ports exist before
                    // the form is shown.
                    PortComboBox.Items.Add(InitializePortData(portNumber));
                }
            }
            else
            {
                PortComboBox.Items.Add(InitializePortData(CurrentSourcePort.Number));
                PortComboBox.Enabled = false;
            }
            // Needs at least one item. Changing the index from -1 to 0 raises
            // SelectedValueChanged, which fills the headers and the tabs.
            PortComboBox.SelectedIndex = 0;
        }

        /// <summary>
        /// Builds the tab pages for one port number. A page is added only when its compare
        /// control's TryCreate succeeds, so a port may get anywhere from none to all of the
        /// categories. The flag passed to each TryCreate is true when there is no target node.
        /// </summary>
        private PortData InitializePortData(byte port)
        {   
            List<CompareTabPage> pages = new List<CompareTabPage>();

            DpiPort uploadedPort = SourceNode.GetPort(port);
            // When there is a target node, this also overwrites CurrentTargetPort. After the combo
            // box is filled, it holds the target port of the last port number processed.
            DpiPort downloadedPort = ReferenceEquals(TargetNode, null) ? null : CurrentTargetPort = TargetNode.GetPort(port);

            // No port gives the no-device text, a port whose default module has device info gives
            // its description, and any other port gives the unknown-device text.
            string sourceHeader = ReferenceEquals(uploadedPort, null) ? Resources.NoDeviceAtPort :
                uploadedPort.DefaultModule.Data_TryGetValue(out IDpiDeviceInfoClass dev) ? dev.DeviceDescription : Resources.UnknownDeviceType;

            // The connection path is shown only while the source is online; otherwise it is empty,
            // and SetupPortHeader then adds no path label.
            string sourceConnection = SourceNode.Connection.IsOnline 
                ? SourceNode.SavedConnection.LastConnection.ConnectionPath : string.Empty;

            // CurrentTargetPort was just set to downloadedPort, so both name the same port here.
            string targetHeader = ReferenceEquals(downloadedPort, null) ? Resources.NoDeviceAtPort 
                : CurrentTargetPort.DefaultModule.Data_TryGetValue(out dev) ? dev.DeviceDescription : Resources.UnknownDeviceType;

            // Empty when there is no target node or the target is offline.
            string targetConnection = !ReferenceEquals(TargetNode, null) ? TargetNode.Connection.IsOnline ?
                TargetNode.SavedConnection.LastConnection.ConnectionPath : string.Empty : string.Empty;

            if (DpiDeviceInfoCompare.TryCreate(uploadedPort, downloadedPort,
                ReferenceEquals(this.TargetNode, null), out DpiDeviceInfoCompare deviceInfo))
            {
                deviceInfo.Dock = DockStyle.Fill;
                CompareTabPage page = new CompareTabPage
                {
                    Text = Resources.DeviceInfo,
                    Category = CompareCategory.DeviceInfo,
                    PrintTasks = deviceInfo.PrintTasks
                };
                page.Controls.Add(deviceInfo);
                pages.Add(page);
            }

            {
                DpiParameterCompare compareTable;
                if (DpiParameterCompare.TryCreateParameters(uploadedPort, downloadedPort, ReferenceEquals(this.TargetNode, null), out compareTable))
                {
                    compareTable.Dock = DockStyle.Fill;

                    CompareTabPage page = new CompareTabPage(compareTable)
                    {
                        Text = Resources.Parameters,
                        Category = CompareCategory.Parameters,
                        PrintTasks = compareTable.PrintTasks
                    };
                    page.Controls.Add(compareTable);

                    pages.Add(page);
                }


                // At most one Diagnostics page is added. The source is used when it is connected
                // and online; otherwise the target is used if it exists and is connected and
                // online; if neither is, there is no page.
                if (SourceNode.Connection.IsConnected && SourceNode.Connection.IsOnline)
                {
                    if (DpiParameterCompare.TryCreateDiagnostics(uploadedPort, downloadedPort, ReferenceEquals(this.TargetNode, null), out compareTable))
                    {
                        compareTable.Dock = DockStyle.Fill;
                        CompareTabPage page = new CompareTabPage(compareTable)
                        {
                            Text = Resources.Diagnostics,
                            Category = CompareCategory.Diagnostics,
                            PrintTasks = compareTable.PrintTasks
                        };
                        page.Controls.Add(compareTable);
                        pages.Add(page);
                    }
                }
                else if (!ReferenceEquals(TargetNode, null)
                    && TargetNode.Connection.IsConnected && TargetNode.Connection.IsOnline)
                {
                    if (DpiParameterCompare.TryCreateDiagnostics(uploadedPort, downloadedPort, ReferenceEquals(this.TargetNode, null), out compareTable))
                    {
                        compareTable.Dock = DockStyle.Fill;
                        CompareTabPage page = new CompareTabPage(compareTable)
                        {
                            Text = Resources.Diagnostics,
                            Category = CompareCategory.Diagnostics,
                            PrintTasks = compareTable.PrintTasks
                        };
                        page.Controls.Add(compareTable);
                        pages.Add(page);
                    }
                }
            }

            {
                DpiProcessDisplayCompare processCompare;
                if (DpiProcessDisplayCompare.TryCreateProcessDisplay(uploadedPort, downloadedPort, ReferenceEquals(this.TargetNode, null), out processCompare))
                {
                    processCompare.Dock = DockStyle.Fill;
                    CompareTabPage page = new CompareTabPage
                    {
                        Text = Resources.ProcessDisplay,
                        Category = CompareCategory.Process,
                        PrintTasks = processCompare.PrintTasks
                    };
                    page.Controls.Add(processCompare);
                    pages.Add(page);
                }
            }

            {
                DpiIOCompare ioCompare;
                if (DpiIOCompare.TryCreateIOCompare(uploadedPort, downloadedPort, ReferenceEquals(this.TargetNode, null), out ioCompare))
                {
                    ioCompare.Dock = DockStyle.Fill;
                    CompareTabPage page = new CompareTabPage
                    {
                        Text = Resources.IO,
                        Category = CompareCategory.IO,
                        PrintTasks = ioCompare.PrintTasks
                    };
                    page.Controls.Add(ioCompare);
                    pages.Add(page);
                }
            }

            {
                DpiDeviceLogixCompare logixCompare;
                if (DpiDeviceLogixCompare.TryCreate(uploadedPort, downloadedPort, ReferenceEquals(this.TargetNode, null), out logixCompare))
                {
                    logixCompare.Dock = DockStyle.Fill;
                    CompareTabPage page = new CompareTabPage
                    {
                        Text = Resources.DeviceLogix,
                        Category = CompareCategory.DeviceLogix,
                        PrintTasks = logixCompare.PrintTasks
                    };
                    page.Controls.Add(logixCompare);
                    pages.Add(page);
                }
            }

            // Bundles the pages and header texts so that switching ports only swaps prebuilt
            // content.
            PortData p = new PortData()
            {
                Port = port,
                TabPages = pages,
                SourceHeader = sourceHeader,
                SourceConnection = sourceConnection,
                TargetHeader = targetHeader,
                TargetConnection = targetConnection
            };

            return p;
        }

        public DpiPort CurrentSourcePort { get; private set; }
        public DpiPort CurrentTargetPort { get; private set; }

        public IDpiNode SourceNode { get; private set;}
        public IDpiNode TargetNode { get; private set; }

        public string HelpContext { get { return "CompareResults"; } }

        /// <summary>
        /// The tab control is owner-drawn: the selected tab is filled with the darker control
        /// colour, the others with the normal one, and the title is centred in the tab bounds.
        /// </summary>
        private void CompareTabControl_DrawItem(object sender, System.Windows.Forms.DrawItemEventArgs e)
        {
            if (CompareTabControl.SelectedIndex == e.Index)
            {
                e.Graphics.FillRectangle(SystemBrushes.ControlDark, e.Bounds);
            }
            else
            {
                e.Graphics.FillRectangle(SystemBrushes.Control, e.Bounds);
            }
            StringFormat s = new StringFormat();
            s.Alignment = StringAlignment.Center;
            s.LineAlignment = StringAlignment.Center;
            e.Graphics.DrawString(CompareTabControl.TabPages[e.Index].Text, CompareTabControl.Font, SystemBrushes.ControlText,
                e.Bounds, s);
        }


        /// <summary>
        /// Rebuilds the labels above the tabs for the selected port. If nothing is selected, it
        /// leaves both panels empty.
        /// </summary>
        private void SetupPortHeader()
        {
            CurrentPanel.Controls.Clear();
            TargetPanel.Controls.Clear();
            PortData data = PortComboBox.SelectedItem as PortData;
            if (ReferenceEquals(data, null)) { return; }

            Label uploaded = new Label();
            uploaded.AutoSize = true;
            uploaded.Text = data.SourceHeader;
            // Turning off mnemonics keeps an '&' in a device name or path as literal text.
            uploaded.UseMnemonic = false;
            CurrentPanel.Controls.Add(uploaded);

            if (!string.IsNullOrEmpty(data.SourceConnection))
            {
                Label uploadedPath = new Label();
                uploadedPath.AutoSize = true;
                uploadedPath.Text = data.SourceConnection;
                uploadedPath.UseMnemonic = false;
                CurrentPanel.Controls.Add(uploadedPath);
            }

            // Target labels are added only when a target node exists; in that case the target
            // group box is visible.
            if (!ReferenceEquals(TargetNode, null))
            {
                Label downloaded = new Label();
                downloaded.AutoSize = true;
                downloaded.Text = data.TargetHeader;
                downloaded.UseMnemonic = false;
                TargetPanel.Controls.Add(downloaded);
                if (!string.IsNullOrEmpty(data.TargetConnection))
                {
                    Label downloadedPath = new Label();
                    downloadedPath.AutoSize = true;
                    downloadedPath.Text = data.TargetConnection;
                    downloadedPath.UseMnemonic = false;
                    TargetPanel.Controls.Add(downloadedPath);
                }
            }
        }

        /// <summary>
        /// Swaps in the selected port's prebuilt pages, then sets a fixed tab size. Each title is
        /// measured with its wrap width set to the current tab height, and the tallest measured
        /// height becomes the tab width.
        /// </summary>
        private void SetupPortTabControl()
        {
            CompareTabControl.TabPages.Clear();
            CompareTabControl.TabPages.AddRange((PortComboBox.SelectedItem as PortData).TabPages.ToArray());

            int iFirstTabHeight = CompareTabControl.ItemSize.Height;
            float itemTabWidth = 0;
            // Measuring uses a Graphics object for this form's handle, which the finally block
            // disposes even if a measurement throws.
            Graphics g = Graphics.FromHwnd(Handle);
            try
            {
                foreach (CompareTabPage t in (PortComboBox.SelectedItem as PortData).TabPages)
                {
                    itemTabWidth = Math.Max(itemTabWidth, g.MeasureString(t.Text, CompareTabControl.Font, iFirstTabHeight).Height);
                }
            }
            finally
            {
                g.Dispose();
            }
            // need an extra 5 for the tab area
            itemTabWidth += 5;
            // Example: a tallest measurement of 17.3 becomes 22.3 with the padding and is then
            // raised to the minimum of 25; a measurement of 30 gives 35.
            itemTabWidth = Math.Max(25, itemTabWidth);
            CompareTabControl.ItemSize = new Size( (int)itemTabWidth, iFirstTabHeight);
        }

        /// <summary>
        /// The order matters: FilterReadOnly works on the tab pages that SetupPortTabControl has
        /// just added.
        /// </summary>
        private void PortComboBox_SelectedValueChanged(object sender, EventArgs e)
        {
            SetupPortHeader();
            SetupPortTabControl();
            FilterReadOnly();
        }

        private void CloseButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Hands the print manager a task tree for every listed port, not only the one selected.
        /// </summary>
        private void printButton1_Click(object sender, EventArgs e)
        {
            PrintManager m = new PrintManager();
            m.OwnerWindow = this;
            m.AddRange(GetPrintTasks());
            m.BeginPrintTasks();
        }

        /// <summary>
        /// Set after the first print. The compare controls' own task objects have their headers
        /// prefixed in place, and this stops a second print from prefixing them again.
        /// </summary>
        private bool m_adjustedPrintHeaders;
        /// <summary>
        /// Builds one task per port, one child per tab page, and adds that page's own tasks beneath
        /// each child. Only the selected port, and each page under it, is marked Selected.
        /// </summary>
        private List<PrintTask> GetPrintTasks()
        {
            List<PrintTask> tasks = new List<PrintTask>();
            bool isSplit = !m_adjustedPrintHeaders;
            foreach (object item in PortComboBox.Items)
            {
                PortData data = item as PortData;
                // this will never be null
                if (!ReferenceEquals(data, null))
                {
                    short port = data.Port;
                    DpiPort source = this.SourceNode.GetPort(port);
                    DpiPort target = ReferenceEquals(this.TargetNode, null) ? null : this.TargetNode.GetPort(port);
                    PrintTask pd = new PrintTaskNoData()
                    {
                        SelectionText = string.Format(Resources.PortX, port),
                        Header = string.Format(Resources.PortXHeader, port),
                        Tag = port
                    };
                    // Marks the Tag, which holds the port number, as set.
                    pd.Options |= PrintOptions.TagValid;
                    if (PortComboBox.SelectedIndex == PortComboBox.Items.IndexOf(item))
                    {
                        pd.Options |= PrintOptions.Selected;
                    }
                    foreach (CompareTabPage page in data.TabPages)
                    {
                        PrintTask subPd = new PrintTaskNoData()
                        {
                            SelectionText = page.Text,
                            Header = page.Text
                        };
                        subPd.Options |= PrintOptions.TagValid;
                        if (EnumHelper.IsBitSetUInt32(pd.Options, PrintOptions.Selected))
                        {
                            subPd.Options |= PrintOptions.Selected;
                        }
                        foreach (PrintTask task in page.PrintTasks.Values)
                        {
                            // On the first print only, tagged tasks are adjusted. Connect prefixes
                            // the source header and Target prefixes the target header; for
                            // example, a task header "Parameters" with source header "Drive"
                            // becomes "- Drive Parameters". Both clears the page options.
                            if (ReferenceEquals(task.Tag, null) == false && isSplit)
                            {
                                SrcTargetTag tag = (SrcTargetTag)task.Tag;
                                if (!ReferenceEquals(tag, null))
                                {
                                    switch (tag)
                                    {
                                        case SrcTargetTag.Connect:
                                            task.Header = "- " + data.SourceHeader + " " + task.Header;
                                            break;
                                        case SrcTargetTag.Target:
                                            task.Header = "- " + data.TargetHeader + " " + task.Header;
                                            break;
                                        case SrcTargetTag.Both:
                                            task.PageOptions = PrintPageOptions.None;
                                            break;
                                        default:
                                            break;
                                    }
                                }
                                subPd.AddSubTask(task);
                            }
                            else
                            {
                                subPd.AddSubTask(task);
                            }
                        }
                        if (!ReferenceEquals(subPd, null))
                        {
                            pd.AddSubTask(subPd);
                        }
                    }
                    tasks.Add(pd);
                }

            }
            // From now on, every later call adds the tasks with their headers as they now stand.
            if (isSplit)
            {
                m_adjustedPrintHeaders = true;
            }
            return tasks;
        }

        /// <summary>
        /// The box starts checked, so the filter is on with true when the first port is shown.
        /// </summary>
        private void checkBox1_CheckedChanged(object sender, EventArgs e)
        {
            FilterReadOnly();
        }

        /// <summary>
        /// Passes the check box state to each current tab page that implements ICompareControl;
        /// other pages are skipped.
        /// </summary>
        private void FilterReadOnly()
        {
            foreach (TabPage tp in CompareTabControl.TabPages)
            {
                ICompareControl ccTabControl = tp as ICompareControl;
                if (!ReferenceEquals(ccTabControl, null))
                {
                    ccTabControl.FilterReadOnly(checkBox1.Checked);
                }
            }
        }

        /// <summary>
        /// Opens the "CompareResults" help topic through the host.
        /// </summary>
        private void DpiCompareResults_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            if (!ReferenceEquals(m_host, null))
            {
                m_host.DisplayHelpTopic(HelpContext);
            }
        }

        /// <summary>
        /// Reapplies the filter whenever another tab is chosen, so the newly shown page matches the
        /// check box.
        /// </summary>
        private void CompareTabControl_SelectedIndexChanged(object sender, EventArgs e)
        {
            FilterReadOnly();
        }

        /// <summary>
        /// Returns focus to the owning window as the form closes.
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
            // With no owner, nothing is activated.
            if (!object.ReferenceEquals(this.Owner, null))
                this.Owner.Activate();
        }
    }
}

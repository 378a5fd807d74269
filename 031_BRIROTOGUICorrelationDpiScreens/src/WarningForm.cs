/*
 * Builds a modal warning that lists, port by port, how the devices on a project node differ from
 * those on an online node before a download or upload. An Initialize method fills per-category
 * Mismatch lists and adds one text row per non-empty category to detailsLayoutPanel, each with a
 * Details button. It then adds a closing prompt row and returns whether any category it checks has
 * entries. The lists stay on the form because the Details handlers read them when clicked to open
 * a MismatchDialog. ContinueButton closes the form with OK and CancelButton2 with Cancel.
 */
namespace BRIROTO.GUI.Correlation.DpiScreens
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Text;
    using System.Windows.Forms;

    using BRIROTO.StdDrive.DPI;
    using BRIROTO.StdDrive.DPI.DeviceInfo;
    using BRIROTO.StdDrive.DPI.Node;

    using ElnoVan;
    using BRIROTO.BasicObjects;

    public class WarningForm : Form
    {
        private IContainer components;
        private Panel panel1;
        /// <summary>
        /// Shows the online node's connection path and is read-only.
        /// </summary>
        protected TextBox PathTextBox;
        private TableLayoutPanel tableLayoutPanel4;
        private Button CancelButton2;
        private Button ContinueButton;
        private TableLayoutPanel detailsLayoutPanel;

        /// <summary>
        /// Each list holds one category of per-port differences. Every Initialize call clears all
        /// of them before filling, and the matching Details handler reads them later.
        /// </summary>
        private List<Mismatch> m_revisionMismatches = new List<Mismatch>();
        private List<Mismatch> m_ratingMismatches = new List<Mismatch>();
        private List<Mismatch> m_typeMismatches = new List<Mismatch>();
        private List<Mismatch> m_hostTypeMismatches = new List<Mismatch>();
        private List<Mismatch> m_hostRevMismatches = new List<Mismatch>();

        private List<Mismatch> m_bootPortMismatches = new List<Mismatch>();

        /// <summary>
        /// Collects port numbers whose difference is None or only a family-text, version or
        /// host-version bit.
        /// </summary>
        private List<Byte> m_compatiblePorts = new List<byte>();

        public WarningForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Ignores any differences list and checks each online port's own support bits, so only the
        /// boot list can fill; the other lists are just cleared. It also sets the form title. It
        /// returns true when at least one online port is in boot mode.
        /// </summary>
        public bool InitializeUploadBootOnly(IDpiNode projectNode, IDpiNode onlineNode)
        {
            Text = Properties.Resources.BootMode;
            PathTextBox.Text = onlineNode.Connection.ConnectionPath;
            m_revisionMismatches.Clear();
            m_bootPortMismatches.Clear();
            m_ratingMismatches.Clear();
            m_typeMismatches.Clear();
            m_hostTypeMismatches.Clear();
            m_hostRevMismatches.Clear();
            m_compatiblePorts.Clear();

            //Remove previous stuff from layout panel
            detailsLayoutPanel.Controls.Clear();

            //Check if the device is in boot mode
            foreach (DpiPort port in onlineNode.Ports.Values)
            {
                // Ports without device info are skipped; for the rest, DpiInterpreter decides from
                // the last read support bits value.
                IDpiDeviceInfoClass deviceInfo;
                if (port.DefaultModule.Data_TryGetValue(out deviceInfo) &&
                    DpiInterpreter.IsInBootMode(deviceInfo.SupportBits.LastRead.Value_Data))
                {
                    // The project side shows NoDevice when projectPort.IsNull() reports true, its
                    // family text when it has device info, and Unknown otherwise. deviceInfo is
                    // reused and then holds the project port's data.
                    DpiPort projectPort = projectNode.GetPort(port.Number);

                    Mismatch bootPortMismatch = new Mismatch(port.Number);
                    bootPortMismatch.sOnline = Properties.Resources.BootMode;

                    if (projectPort.IsNull())
                    {
                        bootPortMismatch.sProject = Properties.Resources.NoDevice;
                    }
                    else if (projectPort.DefaultModule.Data_TryGetValue(out deviceInfo))
                    {
                        bootPortMismatch.sProject = deviceInfo.FamilyText;
                    }
                    else
                    {
                        bootPortMismatch.sProject = Properties.Resources.Unknown;
                    }

                    m_bootPortMismatches.Add(bootPortMismatch);
                }
            }

            //sort the ports list
            m_typeMismatches.Sort(SortByPortNumber);
            // All six lists are sorted by port so the rows list ports in ascending order, though
            // only the boot list can hold entries here.
            m_ratingMismatches.Sort(SortByPortNumber);
            m_revisionMismatches.Sort(SortByPortNumber);
            m_hostTypeMismatches.Sort(SortByPortNumber);
            m_hostRevMismatches.Sort(SortByPortNumber);
            m_bootPortMismatches.Sort(SortByPortNumber);

            //BOOT MODE WARNING
            if (m_bootPortMismatches.Count == 1)
            {
                // One boot-mode port uses the single-port sentence with its number. Two or more go
                // through GetList; for example, ports 1 and 3 fill {0} with "1" plus the separator
                // and {1} with "3".
                AddNewDetailsSection(string.Format(Properties.Resources.LoadBootModeSingle,
                    m_bootPortMismatches[0].nPort), BootMismatchButton_Click);
            }
            else if (m_bootPortMismatches.Count > 1)
            {
                AddNewDetailsSection(GetList(Properties.Resources.LoadBootModeMultiple, m_bootPortMismatches),
                    BootMismatchButton_Click);
            }

            // A text-only closing row, since the null handler adds no button; the leading newline
            // sets it apart from the warning rows.
            AddNewDetailsSection(Environment.NewLine + Properties.Resources.ContinueUpload, null);

            return (m_bootPortMismatches.Count != 0 ||
                    m_typeMismatches.Count != 0 ||
                    m_ratingMismatches.Count != 0 ||
                    m_revisionMismatches.Count != 0 ||
                    m_hostTypeMismatches.Count != 0 ||
                    m_hostRevMismatches.Count != 0);
        }

        /// <summary>
        /// Fills all categories from differences and shows them in a fixed order: boot mode, device
        /// type, configuration (the rating list), revision, host type and host revision. Each row
        /// uses the Download resource sentences. The result is true when any of the six lists has
        /// an entry.
        /// </summary>
        public bool InitializeDownload(IDpiNode projectNode, IDpiNode onlineNode,
            SortedList<Byte, DpiPortDifference> differences)
        {
            PathTextBox.Text = onlineNode.Connection.ConnectionPath;

            //Remove previous stuff from layout panel
            detailsLayoutPanel.Controls.Clear();

            // Clears and refills every mismatch list, so the sections below read only this call's
            // data.
            DetermineDeviceDifferences(projectNode, onlineNode, differences);

            // BOOT MODE
            if (m_bootPortMismatches.Count == 1)
            {
                AddNewDetailsSection(string.Format(Properties.Resources.LoadBootModeSingle,
                    m_bootPortMismatches[0].nPort), BootMismatchButton_Click);
            }
            else if (m_bootPortMismatches.Count > 1)
            {
                AddNewDetailsSection(GetList(Properties.Resources.LoadBootModeMultiple, m_bootPortMismatches),
                    BootMismatchButton_Click);
            }

            // DEVICE TYPE
            if (m_typeMismatches.Count == 1)
            {
                // Same single/multiple pattern as the boot row. Each category wires its own
                // Details handler so the dialog shows that category's list.
                AddNewDetailsSection(string.Format(Properties.Resources.DownloadInfoDeviceTypeSingle,
                    m_typeMismatches[0].nPort), DeviceTypeMismatchButton_Click);
            }
            else if (m_typeMismatches.Count > 1)
            {
                AddNewDetailsSection(GetList(Properties.Resources.DownloadInfoDeviceTypeMultiple, m_typeMismatches),
                    DeviceTypeMismatchButton_Click);
            }

            // CONFIGURATION
            if (m_ratingMismatches.Count == 1)
            {
                AddNewDetailsSection(string.Format(Properties.Resources.DownloadInfoConfigSingle,
                    m_ratingMismatches[0].nPort), RatingMismatchButton_Click);
            }
            else if (m_ratingMismatches.Count > 1)
            {
                AddNewDetailsSection(GetList(Properties.Resources.DownloadInfoConfigMultiple, m_ratingMismatches),
                    RatingMismatchButton_Click);
            }

            // REVISION
            if (m_revisionMismatches.Count == 1)
            {
                AddNewDetailsSection(string.Format(Properties.Resources.DownloadInfoRevisionSignle,
                    m_revisionMismatches[0].nPort), RevisionMismatchButton_Click);
            }
            else if (m_revisionMismatches.Count > 1)
            {
                AddNewDetailsSection(GetList(Properties.Resources.DownloadInfoRevisionMultiple, m_revisionMismatches),
                    RevisionMismatchButton_Click);
            }

            // HOST TYPE
            if (m_hostTypeMismatches.Count == 1)
            {
                AddNewDetailsSection(string.Format(Properties.Resources.DownloadInfoHostTypeSingle,
                    m_hostTypeMismatches[0].nPort), HostTypeMismatchButton_Click);
            }
            else if (m_hostTypeMismatches.Count > 1)
            {
                AddNewDetailsSection(GetList(Properties.Resources.DownloadInfoHostTypeMultiple, m_hostTypeMismatches),
                    HostTypeMismatchButton_Click);
            }

            // HOST REVISION
            if (m_hostRevMismatches.Count == 1)
            {
                AddNewDetailsSection(string.Format(Properties.Resources.DownloadInfoHostRevisionSingle,
                    m_hostRevMismatches[0].nPort), HostRevisionMismatchButton_Click);
            }
            else if (m_hostRevMismatches.Count > 1)
            {
                AddNewDetailsSection(GetList(Properties.Resources.DownloadInfoHostRevisionMultiple, m_hostRevMismatches),
                    HostRevisionMismatchButton_Click);
            }

            // Added even when nothing differs, so the panel always has at least this row.
            AddNewDetailsSection(Environment.NewLine + Properties.Resources.ContinueDownload, null);

            return (m_bootPortMismatches.Count != 0 ||
                    m_typeMismatches.Count != 0 ||
                    m_ratingMismatches.Count != 0 ||
                    m_revisionMismatches.Count != 0 ||
                    m_hostTypeMismatches.Count != 0 ||
                    m_hostRevMismatches.Count != 0);
        }

        /// <summary>
        /// Works like InitializeDownload, but with the Upload resource sentences and only the boot,
        /// device type, configuration and revision sections. Host type and host revision entries
        /// can still be collected by DetermineDeviceDifferences, but they are neither shown nor
        /// counted in the returned value.
        /// </summary>
        public bool InitializeUpload(IDpiNode projectNode, IDpiNode onlineNode, SortedList<Byte, DpiPortDifference> differences)
        {
            PathTextBox.Text = onlineNode.Connection.ConnectionPath;

            //Remove previous stuff from layout panel
            detailsLayoutPanel.Controls.Clear();

            DetermineDeviceDifferences(projectNode, onlineNode, differences);

            if (m_bootPortMismatches.Count == 1)
            {
                AddNewDetailsSection(string.Format(Properties.Resources.LoadBootModeSingle,
                    m_bootPortMismatches[0].nPort), BootMismatchButton_Click);
            }
            else if (m_bootPortMismatches.Count > 1)
            {
                AddNewDetailsSection(GetList(Properties.Resources.LoadBootModeMultiple, m_bootPortMismatches),
                    BootMismatchButton_Click);
            }

            // DEVICE TYPE
            if (m_typeMismatches.Count == 1)
            {
                AddNewDetailsSection(string.Format(Properties.Resources.UploadInfoDeviceTypeSingle,
                    m_typeMismatches[0].nPort), DeviceTypeMismatchButton_Click);
            }
            else if (m_typeMismatches.Count > 1)
            {
                AddNewDetailsSection(GetList(Properties.Resources.UploadInfoDeviceTypeMultiple, m_typeMismatches),
                    DeviceTypeMismatchButton_Click);
            }

            // CONFIGURATION
            if (m_ratingMismatches.Count == 1)
            {
                AddNewDetailsSection(string.Format(Properties.Resources.UploadInfoConfigSingle,
                    m_ratingMismatches[0].nPort), RatingMismatchButton_Click);
            }
            else if (m_ratingMismatches.Count > 1)
            {
                AddNewDetailsSection(GetList(Properties.Resources.UploadInfoConfigMultiple, m_ratingMismatches),
                    RatingMismatchButton_Click);
            }

            // REVISION
            if (m_revisionMismatches.Count == 1)
            {
                AddNewDetailsSection(string.Format(Properties.Resources.UploadInfoRevisionSingle,
                    m_revisionMismatches[0].nPort), RevisionMismatchButton_Click);
            }
            else if (m_revisionMismatches.Count > 1)
            {
                AddNewDetailsSection(GetList(Properties.Resources.UploadInfoRevisionMultiple, m_revisionMismatches),
                    RevisionMismatchButton_Click);
            }

            AddNewDetailsSection(Environment.NewLine + Properties.Resources.ContinueUpload, null);

            return (m_bootPortMismatches.Count != 0 ||
                    m_typeMismatches.Count != 0 ||
                    m_ratingMismatches.Count != 0 ||
                    m_revisionMismatches.Count != 0);
        }

        /// <summary>
        /// Sorts each port difference into a category list. The first loop walks project ports that
        /// have an entry in differences, and the second handles ports that exist only online. Exact
        /// codes are tested first, then bits in the order FamilyTextMismatch, VersionMismatch,
        /// HostVersionMismatch, so a code with several bits lands only in the first matching list.
        /// A project port with no entry in differences is skipped by both loops, because the second
        /// loop looks up the same key.
        /// </summary>
        private void DetermineDeviceDifferences(IDpiNode projectNode, IDpiNode onlineNode, SortedList<Byte, DpiPortDifference> differences)
        {
            m_revisionMismatches.Clear();
            m_bootPortMismatches.Clear();
            m_ratingMismatches.Clear();
            m_typeMismatches.Clear();
            m_hostTypeMismatches.Clear();
            m_hostRevMismatches.Clear();
            m_compatiblePorts.Clear();

            // Starts as every online port number. Ports also present in the project are removed
            // below, which leaves the online-only ports for the second loop.
            List<Byte> onlineList = new List<byte>(onlineNode.Ports.Keys);

            //generate list of mismatches
            foreach (DpiPort projectPort in projectNode.Ports.Values)
            {
                DpiPortDifference diff;
                if (differences.TryGetValue(projectPort.Number, out diff))
                {
                    DpiPort onlinePort = onlineNode.GetPort(projectPort.Number);
                    if (onlinePort != null)
                    {
                        onlineList.Remove(projectPort.Number);
                    }

                    // DEVICE MISSING
                    if (diff == DpiPortDifference.ProjectPortWithoutDevice)
                    {
                        // The online side is reported as NoDevice and the project side as its
                        // family text, or as Unknown without device info. The entry counts as a
                        // device-type difference.
                        Mismatch mismatch = new Mismatch(projectPort.Number);
                        mismatch.sOnline = Properties.Resources.NoDevice;
                        //Family Text
                        IDpiDeviceInfoClass deviceInfo;
                        if (projectPort.DefaultModule.Data_TryGetValue(out deviceInfo))
                        {
                            mismatch.sProject = deviceInfo.FamilyText;
                        }
                        else
                        {
                            mismatch.sProject = Properties.Resources.Unknown;
                        }

                        m_typeMismatches.Add(mismatch);
                    }
                    // BOOT MODE
                    else if (diff == DpiPortDifference.OnlineBootMode)
                    {
                        // Boot mode gets its own list rather than the type list; the project side
                        // is described the same way as above.
                        Mismatch mismatch = new Mismatch(projectPort.Number);
                        mismatch.sOnline = Properties.Resources.BootMode;
                        //Family Text
                        IDpiDeviceInfoClass deviceInfo;
                        if (projectPort.DefaultModule.Data_TryGetValue(out deviceInfo))
                        {
                            mismatch.sProject = deviceInfo.FamilyText;
                        }
                        else
                        {
                            mismatch.sProject = Properties.Resources.Unknown;
                        }
                        m_bootPortMismatches.Add(mismatch);
                    }
                    // TYPE MISMATCH
                    else if (diff == DpiPortDifference.HardwareTypeMismatch ||
                             diff == DpiPortDifference.DeviceTypeMismatch)
                    {
                        // Hardware and device type codes both go to the type list, with each side
                        // shown as its family text or Unknown.
                        Mismatch mismatch = new Mismatch(projectPort.Number);
                        IDpiDeviceInfoClass deviceInfo;
                        if (projectPort.DefaultModule.Data_TryGetValue(out deviceInfo))
                        {
                            mismatch.sProject = deviceInfo.FamilyText;
                        }
                        else
                        {
                            mismatch.sProject = Properties.Resources.Unknown;
                        }

                        if (onlinePort.DefaultModule.Data_TryGetValue(out deviceInfo))
                        {
                            mismatch.sOnline = deviceInfo.FamilyText;
                        }
                        else
                        {
                            mismatch.sOnline = Properties.Resources.Unknown;
                        }

                        m_typeMismatches.Add(mismatch);
                    }
                    // HOST TYPE MISMATCH
                    else if (diff == DpiPortDifference.HostTypeMismatch)
                    {
                        // Host type is a node-level difference, so the entry shows the two nodes'
                        // descriptions rather than port data.
                        Mismatch mismatch = new Mismatch(projectPort.Number);
                        mismatch.sProject = projectNode.Description;
                        mismatch.sOnline = onlineNode.Description;
                        m_hostTypeMismatches.Add(mismatch);
                    }
                    // MATCH
                    else if (diff == DpiPortDifference.None)
                    {
                        // An exact match only marks the port as compatible and adds no row.
                        m_compatiblePorts.Add(projectPort.Number);
                    }
                    // SOFTWARE RATING DIFFERENCE
                    else if (diff.IsBitSetUInt32(DpiPortDifference.FamilyTextMismatch))
                    {
                        //add the port to the list of compatible ports
                        m_compatiblePorts.Add(projectPort.Number);

                        // From here on the tests are bit checks, so combined codes can reach them,
                        // and the port still counts as compatible. Both sides show
                        // DeviceDescription read with Data_GetValue.
                        m_ratingMismatches.Add(new Mismatch(projectPort.Number,
                            //project port family text
                            projectPort.DefaultModule.Data_GetValue<IDpiDeviceInfoClass>().DeviceDescription,
                            //online port family text
                            onlinePort.DefaultModule.Data_GetValue<IDpiDeviceInfoClass>().DeviceDescription));
                    }
                    // SOFTWARE VERSION DIFFERENCE
                    else if (diff.IsBitSetUInt32(DpiPortDifference.VersionMismatch))
                    {
                        //add the port to the list of compatible ports
                        m_compatiblePorts.Add(projectPort.Number);

                        // Versions are shown as Major.Minor with Minor padded to three digits and
                        // then placed into the Version resource sentence. For example, Major 2 and
                        // Minor 5 give "2.005". sOnline holds the online port's version and
                        // sProject the project port's.
                        Mismatch revisionMismatch = new Mismatch(projectPort.Number);
                        //Compatible Revision
                        revisionMismatch.sOnline = string.Format(Properties.Resources.Version,
                            onlinePort.DefaultModule.ModuleID.Version.Major.ToString() + "." +
                            onlinePort.DefaultModule.ModuleID.Version.Minor.ToString("D3"));
                        //Project Revision
                        revisionMismatch.sProject = string.Format(Properties.Resources.Version,
                            projectPort.DefaultModule.ModuleID.Version.Major.ToString() + "." +
                            projectPort.DefaultModule.ModuleID.Version.Minor.ToString("D3"));

                        m_revisionMismatches.Add(revisionMismatch);
                    }
                    // HOST REVISION MISMATCH
                    else if (diff.IsBitSetUInt32(DpiPortDifference.HostVersionMismatch))
                    {
                        //add the port to the list of compatible ports
                        m_compatiblePorts.Add(projectPort.Number);

                        // Uses each node's PrimaryModule version rather than the port's module, so
                        // every port flagged this way shows the same pair of host versions.
                        Mismatch revisionMismatch = new Mismatch(projectPort.Number);
                        //Compatible Revision
                        revisionMismatch.sOnline = string.Format(Properties.Resources.Version,
                            onlineNode.PrimaryModule.ModuleID.Version.Major.ToString() + "." +
                            onlineNode.PrimaryModule.ModuleID.Version.Minor.ToString("D3"));
                        //Project Revision
                        revisionMismatch.sProject = string.Format(Properties.Resources.Version,
                            projectNode.PrimaryModule.ModuleID.Version.Major.ToString() + "." +
                            projectNode.PrimaryModule.ModuleID.Version.Minor.ToString("D3"));

                        m_hostRevMismatches.Add(revisionMismatch);
                    }
                }
            }

            //Because we removed all the ports found in the project from the device's list,
            //we have left with ports that were found in the device but not in the project.
            //And we can add them to the DeviceTypeMismatch
            foreach (Byte port in onlineList)
            {
                DpiPortDifference diff;
                if (differences.TryGetValue(port, out diff))
                {
                    Mismatch mismatch = new Mismatch(port);
                    mismatch.sProject = Properties.Resources.NoDevice;
                    //due to the way we compare the project to the device, this could be an empty port in the project
                    // and it would wouldn't satisfy the "IfBitSetUInt32" that we use above
                    DpiPort onlinePort = onlineNode.GetPort(port);
                    IDpiDeviceInfoClass deviceInfo;
                    // The online side shows its family text, or Unknown when the port has no
                    // device info.
                    if (onlinePort.DefaultModule.Data_TryGetValue(out deviceInfo))
                    {
                        mismatch.sOnline = deviceInfo.FamilyText;
                    }
                    else
                    {
                        mismatch.sOnline = Properties.Resources.Unknown;
                    }

                    m_typeMismatches.Add(mismatch);
                }
            }

            //sort the ports list
            m_typeMismatches.Sort(SortByPortNumber);
            // Sorting merges the online-only entries appended by the second loop into port order.
            // The single-port sentences take index 0, and GetList lists ports in this order.
            m_ratingMismatches.Sort(SortByPortNumber);
            m_revisionMismatches.Sort(SortByPortNumber);
            m_hostTypeMismatches.Sort(SortByPortNumber);
            m_hostRevMismatches.Sort(SortByPortNumber);
            m_bootPortMismatches.Sort(SortByPortNumber);
        }

        /// <summary>
        /// Formats a multi-port sentence: {0} gets every port but the last, each followed by
        /// DownloadInfo_ListSeparator, and {1} gets the last port. For example, ports 2, 5 and 7
        /// give {0} = "2", separator, "5", separator and {1} = "7". It reads index Count - 1, so it
        /// needs at least one entry; callers pass it only lists with two or more.
        /// </summary>
        private string GetList(String sentence, List<Mismatch> mismatchList)
        {
            StringBuilder mismatchPorts = new StringBuilder();

            int lastPort = mismatchList.Count - 1;
            for (int i = 0; i < lastPort; i++)
            {
                mismatchPorts.Append(mismatchList[i].nPort.ToString());
                mismatchPorts.Append(Properties.Resources.DownloadInfo_ListSeparator);
            }

            //Don't add a comma to the last one
            return String.Format(sentence, mismatchPorts.ToString(), mismatchList[lastPort].nPort.ToString());
        }

        /// <summary>
        /// Comparison for List.Sort that orders mismatches by ascending port number.
        /// </summary>
        protected static int SortByPortNumber(Mismatch mismatch1, Mismatch mismatch2)
        {
            return mismatch1.nPort.CompareTo(mismatch2.nPort);
        }

        /// <summary>
        /// Appends one row to detailsLayoutPanel. The current RowCount becomes the new row's index,
        /// then RowCount is raised and an AutoSize style is added so the row grows with its text.
        /// The label goes in column 0 and wraps at a width of 515.
        /// </summary>
        protected void AddNewDetailsSection(String text, EventHandler buttonClick)
        {
            int rowCount = detailsLayoutPanel.RowCount;
            detailsLayoutPanel.RowCount++;
            detailsLayoutPanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));

            Label titleLabel = new Label
            {
                Text = text,
                Dock = DockStyle.Fill,
                AutoSize = true,
                MaximumSize = new Size(515, 10000)
            };

            Button detailsButton = null;

            // A Details button the size of ContinueButton goes in column 1 only when a handler is
            // given; a null handler gives a text-only row.
            if (buttonClick != null)
            {
                detailsButton = new Button
                {
                    Text = Properties.Resources.Details,
                    Anchor = AnchorStyles.Top,
                    Size = ContinueButton.Size
                };

                detailsButton.Click += buttonClick;
            }

            detailsLayoutPanel.Controls.Add(titleLabel, 0, rowCount);

            if (detailsButton != null)
            {
                detailsLayoutPanel.Controls.Add(detailsButton, 1, rowCount);
            }
        }

        /// <summary>
        /// Each Details handler opens the dialog on its list as it stands at click time, which is
        /// the result of the latest Initialize call.
        /// </summary>
        protected void BootMismatchButton_Click(Object sender, EventArgs e)
        {
            ShowMismatchDialog(Properties.Resources.BootMode, m_bootPortMismatches);
        }

        protected void DeviceTypeMismatchButton_Click(Object sender, EventArgs e)
        {
            ShowMismatchDialog(Properties.Resources.DeviceTypeMismatch, m_typeMismatches);
        }

        protected void RevisionMismatchButton_Click(Object sender, EventArgs e)
        {
            ShowMismatchDialog(Properties.Resources.RevisionMismatch, m_revisionMismatches);
        }

        protected void RatingMismatchButton_Click(Object sender, EventArgs e)
        {
            ShowMismatchDialog(Properties.Resources.RatingMismatch, m_ratingMismatches);
        }

        protected void HostTypeMismatchButton_Click(Object sender, EventArgs e)
        {
            ShowMismatchDialog(Properties.Resources.HostTypeMismatch, m_hostTypeMismatches);
        }

        protected void HostRevisionMismatchButton_Click(Object sender, EventArgs e)
        {
            ShowMismatchDialog(Properties.Resources.HostRevisionMismatch, m_hostRevMismatches);
        }

        /// <summary>
        /// Shown modally with this form as owner, so the warning waits until the dialog closes.
        /// </summary>
        protected void ShowMismatchDialog(String title, List<Mismatch> mismatchList)
        {
            MismatchDialog mismatchDialog = new MismatchDialog(title, mismatchList);
            mismatchDialog.ShowDialog(this);
        }

        /// <summary>
        /// Disposes the components container when releasing managed resources, then lets the base
        /// form dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sizes, positions and texts come from the form's resources through ApplyResources.
        /// ContinueButton is the AcceptButton and returns OK, and CancelButton2 is the CancelButton
        /// and returns Cancel. With ControlBox off, the dialog has no title-bar close box. Layout
        /// stays suspended while controls are added.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(WarningForm));
            this.panel1 = new Panel();
            this.PathTextBox = new TextBox();
            this.tableLayoutPanel4 = new TableLayoutPanel();
            this.CancelButton2 = new Button();
            this.ContinueButton = new Button();
            this.detailsLayoutPanel = new TableLayoutPanel();
            this.panel1.SuspendLayout();
            this.tableLayoutPanel4.SuspendLayout();
            this.SuspendLayout();
            //
            // panel1
            //
            this.panel1.BackColor = Color.White;
            this.panel1.Controls.Add(this.PathTextBox);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.ForeColor = Color.Black;
            this.panel1.Name = "panel1";
            //
            // PathTextBox
            //
            resources.ApplyResources(this.PathTextBox, "PathTextBox");
            this.PathTextBox.BackColor = Color.White;
            this.PathTextBox.Name = "PathTextBox";
            this.PathTextBox.ReadOnly = true;
            //
            // tableLayoutPanel4
            //
            resources.ApplyResources(this.tableLayoutPanel4, "tableLayoutPanel4");
            this.tableLayoutPanel4.BackColor = Color.White;
            this.tableLayoutPanel4.Controls.Add(this.CancelButton2, 1, 0);
            this.tableLayoutPanel4.Controls.Add(this.ContinueButton, 0, 0);
            this.tableLayoutPanel4.ForeColor = Color.Black;
            this.tableLayoutPanel4.Name = "tableLayoutPanel4";
            //
            // CancelButton2
            //
            resources.ApplyResources(this.CancelButton2, "CancelButton2");
            this.CancelButton2.DialogResult = DialogResult.Cancel;
            this.CancelButton2.Name = "CancelButton2";
            this.CancelButton2.UseVisualStyleBackColor = true;
            //
            // ContinueButton
            //
            resources.ApplyResources(this.ContinueButton, "ContinueButton");
            this.ContinueButton.DialogResult = DialogResult.OK;
            this.ContinueButton.Name = "ContinueButton";
            this.ContinueButton.UseVisualStyleBackColor = true;
            //
            // detailsLayoutPanel
            //
            resources.ApplyResources(this.detailsLayoutPanel, "detailsLayoutPanel");
            this.detailsLayoutPanel.BackColor = Color.White;
            this.detailsLayoutPanel.ForeColor = Color.Black;
            this.detailsLayoutPanel.Name = "detailsLayoutPanel";
            //
            // WarningForm
            //
            this.AcceptButton = this.ContinueButton;
            this.AutoScaleMode = AutoScaleMode.Inherit;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.CancelButton2;
            this.ControlBox = false;
            this.Controls.Add(this.detailsLayoutPanel);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.tableLayoutPanel4);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Name = "WarningForm";
            this.ShowInTaskbar = false;
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.tableLayoutPanel4.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }

    /// <summary>
    /// One row of a mismatch category: the port number plus the text shown for the project side and
    /// for the online side.
    /// </summary>
    public class Mismatch
    {
        public int nPort;
        public string sProject;
        public string sOnline;

        /// <summary>
        /// Starts both texts empty so callers can fill them afterwards.
        /// </summary>
        public Mismatch(int port)
        {
            nPort = port;
            sProject = string.Empty;
            sOnline = string.Empty;
        }

        public Mismatch(int port, string project, string online)
        {
            nPort = port;
            sProject = project;
            sOnline = online;
        }

    }
}

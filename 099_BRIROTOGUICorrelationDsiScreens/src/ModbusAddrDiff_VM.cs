/*
 * Builds the cells of a comparison grid that shows where the Modbus addressing of an offline
 * (project) node and an online node differ, and can copy the online addressing into the offline
 * node. Init must run first. It stores both nodes and the task, writes the column titles, then
 * calls InitMaster and InitSlaves. Each of these appends a bold section header plus one row per
 * differing entry, and they share a running row counter passed by ref. InitMaster also fills
 * m_ignoredSlaves, which InitSlaves reads, so the two must run in that order. HostReadOnlyChange
 * sets the accept button and attention message, and ApplyToOffline reuses the nodes saved by Init.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.DataModel.UseFile;
using BRIROTO.GUI.Compare.DsiScreens;
using BRIROTO.StdDrive.DSI;
using BRIROTO.StdDrive.DSI.MultiDrive_Modbus;
using ElnoVan;

namespace BRIROTO.GUI.Correlation.DsiScreens
{
    // Used to display modbus differences
    public class ModbusAddrDiff_VM : IModbusDiff_VM, INotifyPropertyChanged
    {
        /// <summary>
        /// Grid column indexes for the cells in DifferencesInfo. Column 1 is never filled by this
        /// class, and column 0 holds both section titles and per-drive labels.
        /// </summary>
        private const int RowHeaderCol = 0;
        private const int ParamNameCol = 2;
        private const int ProjectCol = 3;
        private const int OnlineCol = 4;

        // Used only for initialization
        private LongTaskData m_task;
        /// <summary>
        /// Kept after Init so ApplyToOffline can copy between the same two nodes; both are
        /// dereferenced directly, so Init must receive non-null nodes.
        /// </summary>
        private IDsiNode m_offlineNode;
        private IDsiNode m_onlineNode;

        // Modbus addressing
        private List<int> m_ignoredSlaves;

        #region Properties

        /// <summary>
        /// Caption for the offline column, taken from Init's offlineText; DrivePath likewise holds
        /// onlineText. Both are announced only at the end of an Init that runs to completion.
        /// </summary>
        public string ProjectName { get; private set; }

        public string DrivePath { get; private set; }

        /// <summary>
        /// Replaced by a new plain List on every Init, so bindings see new content only through the
        /// DifferencesInfo change notification.
        /// </summary>
        public List<DiffGridData> DifferencesInfo { get; private set; }

        // Initialization result. If != Success, it could have been cancelled or an error occurred.
        public ResultInfo Result { get; private set; }

        // Sets text about drive not being able to run
        public bool AcceptBtnEnabled { get; private set; }

        /// <summary>
        /// Null until HostReadOnlyChange is first called; that method also sets AttnText and
        /// AcceptBtnEnabled.
        /// </summary>
        public System.Windows.Media.ImageSource AttnImage { get; private set; }

        public string AttnText { get; private set; }

        /// <summary>
        /// Always the upload caption, whatever the read-only state, and no change notification is
        /// raised for it.
        /// </summary>
        public string AcceptBtnText { get { return Properties.Resources.UploadText; } }

        #endregion Properties

        #region Initialize

        /// <summary>
        /// Returns true when any master or slave row was added. If the upload fails or the task is
        /// cancelled, it returns true early, without slave rows and without change notifications.
        /// Callers must therefore check Result and the cancel flag before reading true as
        /// differences found.
        /// </summary>
        public bool Init(LongTaskData diffTask, IDsiNode offlineNode, IDsiNode onlineNode, string offlineText, string onlineText)
        {
            // Reset first so a Result from an earlier Init does not carry over; InitMaster
            // overwrites it with the upload outcome.
            Result = ResultInfo.GetSuccessResult();

            // Save for later updating use
            m_task = diffTask;
            m_offlineNode = offlineNode;
            m_onlineNode = onlineNode;

            // Update observable headers
            ProjectName = offlineText;
            DrivePath = onlineText;

            bool hasDiff = false;

            // Init Grid
            // -- row headers are used to separate master/slave/ignored
            // Master
            // Slave
            // 
            // Also, it is possible to navigate with row headers, when there are two grids (compared parameter drop downs)
            // Since the master and the slaves are known, but the unused ones are unknown, there is different code for each

            DifferencesInfo = new List<DiffGridData>();

            // Row 0 holds the two bold column titles above the offline and online value columns,
            // so sections start at row 1.
            int row = 0;
            DifferencesInfo.Add(new DiffGridData() { GridRow = row, GridCol = ProjectCol, Text = Properties.Resources.Project1, HorizontalAlignment = System.Windows.HorizontalAlignment.Center, BorderThickness = new System.Windows.Thickness(0), FontWeight = System.Windows.FontWeights.Bold });
            DifferencesInfo.Add(new DiffGridData() { GridRow = row, GridCol = OnlineCol, Text = Properties.Resources.OnlineDrive, HorizontalAlignment = System.Windows.HorizontalAlignment.Center, BorderThickness = new System.Windows.Thickness(0), FontWeight = System.Windows.FontWeights.Bold });
            row++;

            // The master section comes first because it fills m_ignoredSlaves for InitSlaves.
            // Example: entering with row = 1 and two differing addresses, the header goes to row
            // 1, the values to rows 2 and 3, and row becomes 4. With no differences, row stays 1
            // and the slave header reuses it.
            hasDiff |= InitMaster(ref row);
            // Result is only replaced when InitMaster reaches its upload step, which needs both
            // nodes to have a Modbus master.
            if (!Result.IsSuccess || m_task.ProgressTask.Cancel)
                return true;

            hasDiff |= InitSlaves(ref row);

            // Copied to a local so the null check and the calls use the same delegate.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs("ProjectName"));
                handler(this, new PropertyChangedEventArgs("DrivePath"));
                handler(this, new PropertyChangedEventArgs("DifferencesInfo"));
            }

            return hasDiff;
        }

        /// <summary>
        /// A read-only host disables the accept button and shows the warning image and text;
        /// otherwise the button is enabled and the info message is shown.
        /// </summary>
        public void HostReadOnlyChange(bool hostReadOnly)
        {
            AcceptBtnEnabled = !hostReadOnly;

            if (hostReadOnly)
            {
                AttnImage = Properties.Resources.Warning.GetImageSource();
                AttnText = Properties.Resources.MultiDriveNodeAddrCorr_HardRun;
            }
            else
            {
                AttnImage = Properties.Resources.info.GetImageSource();
                AttnText = Properties.Resources.MultiDriveNodeAddrCorrInfo;
            }

            // One call raises all three notifications, in this order.
            OnPropertyChanged("AcceptBtnEnabled", "AttnImage", "AttnText");
        }

        /// <summary>
        /// Compares the master's drive address lists entry by entry and appends a section only when
        /// at least one row differs. It returns false with no rows when either node lacks Modbus
        /// comm data or a master. The online configuration is refreshed before comparing and its
        /// result stored in Result, but the comparison still runs on whatever values were last
        /// read.
        /// </summary>
        private bool InitMaster(ref int row)
        {
            var gridInfo = new List<DiffGridData>();

            // First get DSI Driver Interfaces
            IDsiCommModbus offlineComm = null;
            IDsiCommModbus onlineComm = null;

            bool hasChange = false;
            // Reset before the early return, so when no master exists InitSlaves skips no ports.
            m_ignoredSlaves = new List<int>();

            if (!m_offlineNode.PrimaryModule.Data_TryGetValue<IDsiCommModbus>(out offlineComm) || offlineComm.ModbusMaster.IsNull()
                || !m_onlineNode.PrimaryModule.Data_TryGetValue<IDsiCommModbus>(out onlineComm) || onlineComm.ModbusMaster.IsNull())
            {
                return false;
            }

            var offMstr = offlineComm.ModbusMaster;
            var onMstr = onlineComm.ModbusMaster;

            // Update the online modbus address configuration data
            Result = onlineComm.ModbusAddrData.UploadConfigData(m_task, DsiUploadDataOptions.Refresh).ResultInfo;

            // Master
            int localRow = row;
            localRow++;        // advance row to handle drive addresses

            // Find out how many master addresses there are (they should both be the same, but don't assume)
            int c = Math.Max(offMstr.DriveAddresses.Count, onMstr.DriveAddresses.Count);
            // The lists can differ in length, and an index past the shorter list leaves that side
            // null, which counts as a difference. Example: 3 offline and 2 online addresses give c
            // = 3, and index 2 is shown with an empty online value.
            for (int i = 0; i < c; i++)
            {
                // Get addr
                IDsiCommNodeAddr offlineAddr = null;
                IDsiCommNodeAddr onlineAddr = null;

                string offlineValue = string.Empty;
                string onlineValue = string.Empty;
                string name = string.Empty;
                int offlinePack = 0;
                int onlinePack = 0;

                // Both sides end up null within range only when both lists hold null at i. That
                // index is then recorded in m_ignoredSlaves and skipped as a port number by
                // InitSlaves.
                if (i < offMstr.DriveAddresses.Count)
                    offlineAddr = offMstr.DriveAddresses[i];
                if (i < onMstr.DriveAddresses.Count)
                    onlineAddr = onMstr.DriveAddresses[i];
                // Differences are judged on the internal values, not the scaled display strings,
                // so entries that format alike but hold different raw data still show.
                if (onlineAddr.IsNotNull())
                {
                    onlineValue = onlineAddr.Parameter.ScaledValue.LastRead.Value_String;
                    name = onlineAddr.Parameter.Name;
                    onlinePack = onlineAddr.Parameter.InternalValue.LastRead.Value_Data.Value;
                }
                // Read after the online side so that, when both exist, the offline parameter name
                // is the one shown.
                if (offlineAddr.IsNotNull())
                {
                    offlineValue = offlineAddr.Parameter.ScaledValue.LastRead.Value_String;
                    name = offlineAddr.Parameter.Name;
                    offlinePack = offlineAddr.Parameter.InternalValue.LastRead.Value_Data.Value;
                }

                // Display if there is a difference
                if (offlineAddr.IsNull() || onlineAddr.IsNull() || offlinePack != onlinePack)
                {
                    // Name, Offline, Online
                    if (offlineAddr.IsNotNull() || onlineAddr.IsNotNull())
                    {
                        // Only the name and the two values are written, so master rows carry no
                        // label in the row header column.
                        gridInfo.Add(new DiffGridData() { GridRow = localRow, GridCol = ParamNameCol, Text = name.Trim(), HorizontalAlignment = System.Windows.HorizontalAlignment.Right, BorderThickness = new System.Windows.Thickness(0), FontWeight = System.Windows.FontWeights.Normal });
                        gridInfo.Add(new DiffGridData() { GridRow = localRow, GridCol = ProjectCol, Text = offlineValue.Trim(), HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch, BorderThickness = new System.Windows.Thickness(1), FontWeight = System.Windows.FontWeights.Normal });
                        gridInfo.Add(new DiffGridData() { GridRow = localRow, GridCol = OnlineCol, Text = onlineValue.Trim(), HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch, BorderThickness = new System.Windows.Thickness(1), FontWeight = System.Windows.FontWeights.Normal });
                        localRow++;
                        hasChange = true;
                    }
                    else
                    {
                        // both are null, ignore this slave
                        m_ignoredSlaves.Add(i);
                    }
                }
            }

            // The section header goes at the incoming row, above the first value row, and row
            // moves past the section only when something was added.
            if (hasChange)
            {
                DifferencesInfo.Add(new DiffGridData() { GridRow = row, GridCol = RowHeaderCol, Text = Properties.Resources.MasterDriveComm, HorizontalAlignment = System.Windows.HorizontalAlignment.Left, BorderThickness = new System.Windows.Thickness(0), FontWeight = System.Windows.FontWeights.Bold });
                DifferencesInfo.AddRange(gridInfo);
                row = localRow;
            }
            return hasChange;
        }

        /// <summary>
        /// Compares each slave drive's node address across the union of both nodes' port numbers,
        /// in the same way as InitMaster, and adds a slave section when any port differs. A port
        /// missing on one side, or whose module holds no Modbus drive data, shows the Missing text
        /// for that side.
        /// </summary>
        private bool InitSlaves(ref int row)
        {
            var gridInfo = new List<DiffGridData>();
            int localRow = row;
            localRow++;      // advance row to handle slaves

            // Get Node Port Numbers - Ascending order
            var nodePorts = m_offlineNode.Ports.Keys.Union(m_onlineNode.Ports.Keys).ToList();
            // The ascending sort puts drive rows in port order regardless of dictionary
            // enumeration order; Union has already removed duplicate ports.
            nodePorts.Sort();

            Module module;
            bool hasChange = false;
            // A port whose number is in m_ignoredSlaves, which holds master address indexes, is
            // skipped entirely.
            foreach (byte port in nodePorts)
            {
                // Skip if ignored
                if (m_ignoredSlaves.Contains(port))
                    continue;

                IDsiDriveModbus offlineDrive = null;
                IDsiDriveModbus onlineDrive = null;

                string offlineValue = Properties.Resources.Missing;
                string onlineValue = Properties.Resources.Missing;
                string name = string.Empty;
                int offlinePack = 0;
                int onlinePack = 0;
                // Online is read first and offline second, so the offline name wins when both
                // drives exist.
                if (m_onlineNode.Ports.TryGetValue(port, out module))
                {
                    if (module.Data_TryGetValue<IDsiDriveModbus>(out onlineDrive))
                    {
                        name = onlineDrive.CommNodeAddr.Parameter.Name;
                        onlineValue = onlineDrive.CommNodeAddr.Parameter.ScaledValue.LastRead.Value_String;
                        onlinePack = onlineDrive.CommNodeAddr.Parameter.InternalValue.LastRead.Value_Data.Value;
                    }
                }
                if (m_offlineNode.Ports.TryGetValue(port, out module))
                {
                    if (module.Data_TryGetValue(out offlineDrive))
                    {
                        name = offlineDrive.CommNodeAddr.Parameter.Name;
                        offlineValue = offlineDrive.CommNodeAddr.Parameter.ScaledValue.LastRead.Value_String;
                        offlinePack = offlineDrive.CommNodeAddr.Parameter.InternalValue.LastRead.Value_Data.Value;
                    }
                }

                // Display if there is a difference
                if (offlineDrive.IsNull() || onlineDrive.IsNull() || offlinePack != onlinePack)
                {
                    // Name, Offline, Online
                    if (offlineDrive.IsNotNull() || onlineDrive.IsNotNull())
                    {
                        // Unlike master rows, each slave row carries a drive label in the row
                        // header column, formatted with the port number. A port where neither side
                        // has drive data adds no row and is not recorded.
                        gridInfo.Add(new DiffGridData() { GridRow = localRow, GridCol = RowHeaderCol, Text = string.Format(Properties.Resources.DriveX, port), HorizontalAlignment = System.Windows.HorizontalAlignment.Right, BorderThickness = new System.Windows.Thickness(0), FontWeight = System.Windows.FontWeights.Normal });
                        gridInfo.Add(new DiffGridData() { GridRow = localRow, GridCol = ParamNameCol, Text = name.Trim(), HorizontalAlignment = System.Windows.HorizontalAlignment.Right, BorderThickness = new System.Windows.Thickness(0), FontWeight = System.Windows.FontWeights.Normal });
                        gridInfo.Add(new DiffGridData() { GridRow = localRow, GridCol = ProjectCol, Text = offlineValue.Trim(), HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch, BorderThickness = new System.Windows.Thickness(1), FontWeight = System.Windows.FontWeights.Normal });
                        gridInfo.Add(new DiffGridData() { GridRow = localRow, GridCol = OnlineCol, Text = onlineValue.Trim(), HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch, BorderThickness = new System.Windows.Thickness(1), FontWeight = System.Windows.FontWeights.Normal });
                        localRow++;
                        hasChange = true;
                    }
                }
            }

            // Add slave information
            if (hasChange)
            {
                // The header goes at the incoming row with the values below it, and row ends one
                // past the last slave row.
                DifferencesInfo.Add(new DiffGridData() { GridRow = row, GridCol = RowHeaderCol, Text = Properties.Resources.SlaveDrives, HorizontalAlignment = System.Windows.HorizontalAlignment.Left, BorderThickness = new System.Windows.Thickness(0), FontWeight = System.Windows.FontWeights.Bold });
                DifferencesInfo.AddRange(gridInfo);
                row = localRow;
            }
            return hasChange;
        }

        #endregion Initialize

        #region Comparison Methods
        /// <summary>
        /// Works on the nodes stored by Init, so Init must have run first. DifferencesInfo and
        /// Result are not rebuilt here.
        /// </summary>
        public void ApplyToOffline()
        {
            IDsiCommModbus offlineComm1;
            IDsiCommModbus onlineComm1;

            if (!m_offlineNode.PrimaryModule.Data_TryGetValue(out offlineComm1)
                || !m_onlineNode.PrimaryModule.Data_TryGetValue(out onlineComm1))
                return;

            // The drive's addressing is copied into the project as a saved configuration dataset,
            // then loaded into the offline data. Nothing is copied unless both nodes provide
            // Modbus comm data.
            var ds = onlineComm1.ModbusAddrData.SaveConfigData(SaveConfigOptions.None);
            // The return value of LoadConfigData is not used, and no change notification follows
            // the copy.
            offlineComm1.ModbusAddrData.LoadConfigData(ds, LoadConfigOptions.None);
        }

        #endregion Comparison Methods

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises one PropertyChanged per given name, in order. The delegate is read under a lock
        /// on this instance and invoked outside it, so handlers run without holding the lock.
        /// </summary>
        private void OnPropertyChanged(params string[] properties)
        {
            PropertyChangedEventHandler eventPropertyChanged;
            lock (this)
            {
                eventPropertyChanged = this.PropertyChanged;
            }
            if (eventPropertyChanged != null)
            {
                foreach (string property in properties)
                    eventPropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
        #endregion
    }

    /// <summary>
    /// One grid cell: its row and column in the diff grid, its text, and how it is drawn. Headers
    /// and labels use no border, headers also use bold, and value cells use a border of 1 and
    /// stretch to fill the column.
    /// </summary>
    public class DiffGridData
    {
        public System.Windows.HorizontalAlignment HorizontalAlignment { get; set; }

        public System.Windows.FontWeight FontWeight { get; set; }

        public int GridRow { get; set; }

        public int GridCol { get; set; }

        public System.Windows.Thickness BorderThickness { get; set; }

        public string Text { get; set; }
    }
}

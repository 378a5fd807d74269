/*
 * Compares the Modbus multidrive settings of an offline project node with those of an online drive
 * node and builds a list of positioned grid cells describing each difference for display. It can
 * also push the offline settings to the online drive. The static Upload_PreCompare refreshes the
 * online data first. Init_Compare then stores both nodes, writes the header row and runs
 * InitMaster followed by InitSlaves, which share a row counter by ref and the m_ignoredSlaves
 * list. Download_ApplyValue uses the nodes stored by Init_Compare, so Init_Compare must be called
 * first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using BRIROTO.ActionButton;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.GUI.Utilities;
using BRIROTO.StdDrive.DSI;
using BRIROTO.StdDrive.DSI.MultiDrive_Modbus;
using ElnoVan;

namespace BRIROTO.GUI.Correlation.DsiScreens
{
    /// <summary>
    /// Cells are placed by GridRow and GridCol. This class fills only columns 0, 2, 3 and 4, so
    /// column 1 never receives a cell from here.
    /// </summary>
    public class ModbusFormatDiff_VM : IModbusDiff_VM, INotifyPropertyChanged
    {
        /// <summary>
        /// The row and col for the row header text
        /// </summary>
        private const int RowHeaderCol = 0;

        /// <summary>
        /// The param name column
        /// </summary>
        private const int ParamNameCol = 2;

        /// <summary>
        /// The project column
        /// </summary>
        private const int ProjectCol = 3;

        /// <summary>
        /// The online column
        /// </summary>
        private const int OnlineCol = 4;

        /// <summary>
        /// This field is null until Init_Compare sets it. InitMaster, InitSlaves and
        /// Download_ApplyValue read it afterwards.
        /// </summary>
        private IDsiNode m_offlineNode;
        private IDsiNode m_onlineNode;
        /// <summary>
        /// InitMaster creates this list anew on every compare. It holds the master multidrive
        /// parameter objects when they differ, and InitSlaves skips any slave multidrive parameter
        /// found in it, so that value is not reported twice.
        /// </summary>
        private List<IDsiParameterItem> m_ignoredSlaves;

        //implement the INotifyPropertyChanged interface
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets the text describing the offline project.
        /// </summary>
        /// <value>
        /// The name of the project.
        /// </value>
        public string ProjectName { get; private set; }

        /// <summary>
        /// Gets the text describing the online drive.
        /// </summary>
        /// <value>
        /// The path of the online drive.
        /// </value>
        public string DrivePath { get; private set; }

        /// <summary>
        /// Gets the differences info to be displayed in a grid format.
        /// </summary>
        /// <value>
        /// The differences information.
        /// </value>
        public List<DiffGridData> DifferencesInfo { get; private set; }

        /// <summary>
        /// Gets the attention image to be displayed on the screen.
        /// </summary>
        /// <value>
        /// The attention image to be displayed on the screen.
        /// </value>
        public ImageSource AttnImage => Properties.Resources.info.GetImageSource();

        /// <summary>
        /// Gets the attention text text to be displayed on the screen.
        /// </summary>
        /// <value>
        /// The attention text text to be displayed on the screen.
        /// </value>
        public string AttnText => Properties.Resources.MultiDriveReqDataCorrInfo;

        /// <summary>
        /// Gets the text for the Accept button.
        /// </summary>
        public string AcceptBtnText => Properties.Resources.DownloadText;

        /// <summary>
        /// Gets a value indicating whether [accept button enabled].
        /// </summary>
        /// <value>
        /// <c>true</c> To allow the accept button to be clicked.; otherwise, <c>false</c>.
        /// </value>
        public bool AcceptBtnEnabled => true;

        /// <summary>
        /// Does anything to the nodes that is required before the compare operation is run.
        /// </summary>
        /// <param name="uploadTask">The upload task.</param>
        /// <param name="onlineNode">The online node to upload the data from.</param>
        /// <returns>
        /// A ResultInfo to determine validity of operations
        /// </returns>
        public static ResultInfo Upload_PreCompare(LongTaskData uploadTask, IDsiNode onlineNode)
        {
            // If there is no connected module, or it carries no IDsiCommModbus data, there is
            // nothing to upload. Success is returned so the compare can still run.
            if (onlineNode.ConnectedModule.IsNull() || !onlineNode.ConnectedModule.Data_TryGetValue(out IDsiCommModbus onlineMaster)) { return ResultInfo.GetSuccessResult(); }

            // The upload's own ResultInfo is passed back, so an upload failure reaches the caller
            // unchanged.
            return onlineMaster.ModbusRequiredData.UploadConfigData(uploadTask, DsiUploadDataOptions.UpgradingNotRequired).ResultInfo;
        }

        /// <summary>
        /// Both stored nodes are expected to have connected modules holding IDsiCommModbus data,
        /// because Data_GetValue is used here with no presence check.
        /// </summary>
        public ResultInfo Download_ApplyValue(LongTaskData downloadTask)
        {
            //get the data from the onlineNode/offlineNode objects
            IDsiCommModbus offlineMaster = m_offlineNode.ConnectedModule.Data_GetValue<IDsiCommModbus>();
            IDsiCommModbus onlineMaster = m_onlineNode.ConnectedModule.Data_GetValue<IDsiCommModbus>();

            //Transfer the offline settings to the online
            var storeData = offlineMaster.ModbusRequiredData.SaveConfigData(SaveConfigOptions.DownloadToOnline);
            // The offline configuration is first loaded into the online object, and only then does
            // DownloadConfigData run. DownloadConfigData takes only the task, so it sends whatever
            // the online object holds at that moment; swapping these steps would download the old
            // online values.
            onlineMaster.ModbusRequiredData.LoadConfigData(storeData, LoadConfigOptions.RequiredForControl);


            //Save Values
            return onlineMaster.ModbusRequiredData.DownloadConfigData(downloadTask).ResultInfo;
        }

        /// <summary>
        /// Returns true if either the master section or the slave section found at least one
        /// difference. Row 0 always holds the two bold column titles.
        /// </summary>
        public bool Init_Compare(IDsiNode offlineNode, IDsiNode onlineNode, string offlineText, string onlineText)
        {
            m_offlineNode = offlineNode;
            m_onlineNode = onlineNode;
            ProjectName = offlineText;
            DrivePath = onlineText;
            bool diffExists = false;
            DifferencesInfo = new List<DiffGridData>();

            // This counter is shared by ref. For example, if the master has two differences, its
            // header goes on row 1 and the diffs on rows 2 and 3, and the counter becomes 4. The
            // slave header then goes on row 4 and the first drive's rows start at 5.
            int row_l = 0;
            DifferencesInfo.Add(new DiffGridData { GridRow = row_l, GridCol = ProjectCol, Text = Properties.Resources.Project1, HorizontalAlignment = HorizontalAlignment.Center, BorderThickness = new Thickness(0), FontWeight = FontWeights.Bold });
            DifferencesInfo.Add(new DiffGridData { GridRow = row_l, GridCol = OnlineCol, Text = Properties.Resources.OnlineDrive, HorizontalAlignment = HorizontalAlignment.Center, BorderThickness = new Thickness(0), FontWeight = FontWeights.Bold });
            row_l++;

            // InitMaster must run before InitSlaves, because it rebuilds m_ignoredSlaves, which
            // InitSlaves reads. The non-short-circuit |= makes sure both always run, even after a
            // difference has been found.
            diffExists |= InitMaster(ref row_l);
            diffExists |= InitSlaves(ref row_l);

            // Notifications are raised only after the whole list is built. Each call creates a new
            // DifferencesInfo list, so bound views receive a fresh instance.
            OnPropertyChanged("ProjectName", "DrivePath", "DifferencesInfo");

            return diffExists;
        }

        /// <summary>
        /// Compares the master's DriveCount and, when both sides have it, Pf520Multidrive. When
        /// anything differs, a bold section header is placed at the incoming row with the diff rows
        /// below it, and row is moved past them; otherwise row is left unchanged and the section
        /// takes no space.
        /// </summary>
        private bool InitMaster(ref int row)
        {
            var diff = new List<DiffGridData>();
            bool diffExists = false;

            // The list is reset before the early returns below, so when either master is missing
            // InitSlaves still gets an empty, non-null list.
            m_ignoredSlaves = new List<IDsiParameterItem>();

            //grab the object with the data
            if (m_offlineNode.ConnectedModule.IsNull() || !m_offlineNode.ConnectedModule.Data_TryGetValue(out IDsiCommModbus offlineMaster) || offlineMaster.ModbusMaster.IsNull()) { return false; }
            if (m_onlineNode.ConnectedModule.IsNull() || !m_onlineNode.ConnectedModule.Data_TryGetValue(out IDsiCommModbus onlineMaster) || onlineMaster.ModbusMaster.IsNull()) { return false; }

            var om = offlineMaster.ModbusMaster;
            var om2 = onlineMaster.ModbusMaster;

            // Diff rows start one below the row reserved for the section header.
            int rowLocal = row + 1;
            // The comparison uses the raw Value_Data, while the cells show the ScaledValue
            // strings.
            if (om.DriveCount.LastRead.Value_Data != om2.DriveCount.LastRead.Value_Data)
            {
                AddDiff(diff, rowLocal, om.DriveCount.Parameter.Name, om.DriveCount.Parameter.ScaledValue.LastRead.Value_String, om2.DriveCount.Parameter.ScaledValue.LastRead.Value_String);
                rowLocal++;
                diffExists = true;
            }

            // If only one side has a multidrive setting, no row is produced for it.
            if (om.Pf520Multidrive.IsNotNull() && om2.Pf520Multidrive.IsNotNull())
            {
                if (om.Pf520Multidrive.LastRead.Value_Data != om2.Pf520Multidrive.LastRead.Value_Data)
                {
                    //have to ignore this parameter in the slaves now
                    m_ignoredSlaves.Add(om.Pf520Multidrive.Parameter);
                    // Both the offline and the online parameter objects are recorded, so a slave
                    // on either side whose multidrive parameter is one of these is excluded in
                    // InitSlaves.
                    m_ignoredSlaves.Add(om2.Pf520Multidrive.Parameter);

                    AddDiff(diff, rowLocal, om.Pf520Multidrive.Parameter.Name, om.Pf520Multidrive.Parameter.ScaledValue.LastRead.Value_String, om2.Pf520Multidrive.Parameter.ScaledValue.LastRead.Value_String);
                    rowLocal++;
                    diffExists = true;
                }
            }

            // Diff rows are collected in a local list and added only here, together with the
            // header, so that nothing is written when the master matches.
            if (diffExists)
            {
                DifferencesInfo.Add(new DiffGridData { GridRow = row, GridCol = RowHeaderCol, Text = Properties.Resources.MasterDriveComm, HorizontalAlignment = HorizontalAlignment.Left, BorderThickness = new Thickness(0), FontWeight = FontWeights.Bold });
                DifferencesInfo.AddRange(diff);
                row = rowLocal;
            }
            return diffExists;
        }

        /// <summary>
        /// Walks the offline node's port numbers, skips the master port, and for each drive
        /// compares multidrive, data rate and format. Ports that exist only on the online node are
        /// never visited, because the keys come from the offline node.
        /// </summary>
        private bool InitSlaves(ref int row)
        {
            var diff = new List<DiffGridData>();

            //helper variables
            int rowLocal = row + 1;

            //grab the port numbers
            List<byte> keys = new List<byte>(m_offlineNode.Ports.Keys);
            // Sorting the keys makes the drive groups appear in ascending port order.
            keys.Sort();

            //grab the port objects themselves
            Module module;
            bool diffExists = false;
            
            // -1 can never equal a byte key, so when there is no offline master no port is
            // skipped.
            int masterPort = -1;
            if (m_offlineNode.ConnectedModule.IsNotNull() && m_offlineNode.ConnectedModule.Data_TryGetValue(out IDsiCommModbus offlineMaster) && offlineMaster.ModbusMaster.IsNotNull())
            {
                masterPort = offlineMaster.ModbusMaster.Port;
            }

            //compare the ports
            foreach (var key in keys)
            {
                if (key == masterPort) { continue; }
                IDsiDriveModbus offline = null;
                IDsiDriveModbus online = null;
                // The start position is remembered so the drive label can be placed on this
                // drive's first diff row, if it gets any rows.
                int start = rowLocal;

                // If the port is absent on that node, the drive variable stays null from its
                // declaration above.
                if (m_onlineNode.Ports.TryGetValue(key, out module))
                {
                    module.Data_TryGetValue(out online);
                }

                if (m_offlineNode.Ports.TryGetValue(key, out module))
                {
                    module.Data_TryGetValue(out offline);
                }

                // A port with no drive data on either side produces no rows at all.
                if (offline.IsNull() && online.IsNull()) { continue; }

                // A side with no value keeps the Missing text and a null value. For example,
                // offline 3 against a missing online drive gives 3 != null, which produces a row
                // whose online cell reads Missing.
                string currentParamName = String.Empty;
                string projectText = Properties.Resources.Missing;
                string onlineText = Properties.Resources.Missing;
                int? projValue = null;
                int? onlineValue = null;

                //is MELVIZA multidrive turned on?
                if (online.IsNotNull() && online.Pf520Multidrive.IsNotNull() && !m_ignoredSlaves.Contains(online.Pf520Multidrive.Parameter))
                {
                    currentParamName = online.Pf520Multidrive.Parameter.Name;
                    onlineText = online.Pf520Multidrive.Parameter.ScaledValue.LastRead.Value_String;
                    onlineValue = online.Pf520Multidrive.Parameter.InternalValue.LastRead.Value_Data.Value;
                }
                // When both sides are present, the offline parameter name replaces the online one,
                // because it is assigned second.
                if (offline.IsNotNull() && offline.Pf520Multidrive.IsNotNull() && !m_ignoredSlaves.Contains(offline.Pf520Multidrive.Parameter))
                {
                    currentParamName = offline.Pf520Multidrive.Parameter.Name;
                    projectText = offline.Pf520Multidrive.Parameter.ScaledValue.LastRead.Value_String;
                    projValue = offline.Pf520Multidrive.Parameter.InternalValue.LastRead.Value_Data.Value;
                }                
                // If both sides are absent or ignored, both values are null, so they compare equal
                // and no row is added.
                if (projValue != onlineValue)
                {
                    AddDiff(diff, rowLocal, currentParamName, projectText, onlineText);
                    rowLocal++;
                    diffExists = true;
                }


                //get the baud info
                currentParamName = String.Empty;
                projectText = Properties.Resources.Missing;
                onlineText = Properties.Resources.Missing;
                projValue = null;
                onlineValue = null;
                // Data rate and format are checked on every drive that is present. Unlike
                // multidrive, no ignore list applies to them.
                if (online.IsNotNull())
                {
                    currentParamName = online.CommDataRate.Parameter.Name;
                    onlineText = online.CommDataRate.Parameter.ScaledValue.LastRead.Value_String;
                    onlineValue = online.CommDataRate.Parameter.InternalValue.LastRead.Value_Data.Value;
                }
                if (offline.IsNotNull())
                {
                    currentParamName = offline.CommDataRate.Parameter.Name;
                    projectText = offline.CommDataRate.Parameter.ScaledValue.LastRead.Value_String;
                    projValue = offline.CommDataRate.Parameter.InternalValue.LastRead.Value_Data.Value;
                }

                if (projValue != onlineValue)
                {
                    AddDiff(diff, rowLocal, currentParamName, projectText, onlineText);
                    rowLocal++;
                    diffExists = true;
                }


                //get the format info
                currentParamName = String.Empty;
                projectText = Properties.Resources.Missing;
                onlineText = Properties.Resources.Missing;
                projValue = null;
                onlineValue = null;
                if (online.IsNotNull())
                {
                    currentParamName = online.CommFormat.Parameter.Name;
                    onlineText = online.CommFormat.Parameter.ScaledValue.LastRead.Value_String;
                    onlineValue = online.CommFormat.Parameter.InternalValue.LastRead.Value_Data.Value;
                }
                if (offline.IsNotNull())
                {
                    currentParamName = offline.CommFormat.Parameter.Name;
                    projectText = offline.CommFormat.Parameter.ScaledValue.LastRead.Value_String;
                    projValue = offline.CommFormat.Parameter.InternalValue.LastRead.Value_Data.Value;
                }

                if (projValue != onlineValue)
                {
                    AddDiff(diff, rowLocal, currentParamName, projectText, onlineText);
                    rowLocal++;
                    diffExists = true;
                }

                //if we added one, add the title for the group
                if (rowLocal != start)
                {
                    diff.Add(new DiffGridData { GridRow = start, GridCol = RowHeaderCol, Text = String.Format(Properties.Resources.DriveX, key), HorizontalAlignment = HorizontalAlignment.Right, BorderThickness = new Thickness(0), FontWeight = FontWeights.Normal });
                }
            }

            // As in InitMaster, the section header and rows are committed only if at least one
            // drive differed.
            if (diffExists)
            {
                DifferencesInfo.Add(new DiffGridData { GridRow = row, GridCol = RowHeaderCol, Text = Properties.Resources.SlaveDrives, HorizontalAlignment = HorizontalAlignment.Left, BorderThickness = new Thickness(0), FontWeight = FontWeights.Bold });
                DifferencesInfo.AddRange(diff);
                row = rowLocal;
            }

            return diffExists;
        }

        /// <summary>
        /// Writes one row of three cells: a right-aligned name, then the project value and the
        /// online value, each with a one-unit border. All three texts are trimmed.
        /// </summary>
        private void AddDiff(List<DiffGridData> diff, int rowLocal, string paramName, string projText, string onlineText)
        {
            diff.Add(new DiffGridData { GridRow = rowLocal, GridCol = ParamNameCol, Text = paramName.Trim(), HorizontalAlignment = HorizontalAlignment.Right, BorderThickness = new Thickness(0), FontWeight = FontWeights.Normal });
            diff.Add(new DiffGridData { GridRow = rowLocal, GridCol = ProjectCol, Text = projText.Trim(), HorizontalAlignment = HorizontalAlignment.Stretch, BorderThickness = new Thickness(1), FontWeight = FontWeights.Normal });
            diff.Add(new DiffGridData { GridRow = rowLocal, GridCol = OnlineCol, Text = onlineText.Trim(), HorizontalAlignment = HorizontalAlignment.Stretch, BorderThickness = new Thickness(1), FontWeight = FontWeights.Normal });
        }

        /// <summary>
        /// The delegate is copied under a lock on this, and the copy is then invoked once per
        /// property name, in the order given.
        /// </summary>
        private void OnPropertyChanged(params string[] properties)
        {
            PropertyChangedEventHandler handler;
            lock (this)
            {
                handler = PropertyChanged;
            }
            if (handler.IsNotNull())
            {
                foreach (var property in properties)
                {
                    handler(this, new PropertyChangedEventArgs(property));
                }
            }
        }
    }
}

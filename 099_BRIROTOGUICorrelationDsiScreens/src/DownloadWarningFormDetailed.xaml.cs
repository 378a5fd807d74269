/*
 * Shows a WPF dialog before a download that lists how the project's device configuration and node
 * addresses differ from the online ones, and lets the user go ahead or cancel. Init has to run
 * first: it stores the DownloadWarningInfo and host, fills the device-conflict grids and the
 * master and slave node-address grids, hides any section that has nothing to show, and chooses the
 * summary text. OK closes with DialogResult true and sets NeedToHandleSkippedData when the
 * node-address checkbox is unchecked. SetUpChildWithSkippedChanges acts only on that flag, copying
 * the online Modbus address values into the project node.
 */
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

using BRIROTO.DataModel;
using BRIROTO.StdDrive.DSI;
using BRIROTO.BasicObjects;
using BRIROTO.StdDrive;
using BRIROTO.GUI.IBaseUserControl;
using BRIROTO.GUI.Utilities;
using ElnoVan;
using BRIROTO.GUI.Correlation.MelvizaCorrelation;
using BRIROTO.StdDrive.DSI.MultiDrive_Modbus;


namespace BRIROTO.GUI.Correlation.DsiScreens
{
    /// <summary>
    /// Interaction logic for DownloadWarningFormDetailed.xaml
    /// </summary>
    public partial class DownloadWarningFormDetailed : Window
    {
        /// <summary>
        /// Set only by Init and read by every other method except the button handlers, so Init must
        /// run before the window is shown or SetUpChildWithSkippedChanges is called.
        /// </summary>
        private DownloadWarningInfo m_info;
        /// <summary>
        /// May be null; Help_Executed checks for that before asking it to show a topic.
        /// </summary>
        private IUDCHost m_host;

        public DownloadWarningFormDetailed()
        {
            // Starts false so that Cancel, or closing the window without OK, never leads
            // SetUpChildWithSkippedChanges to copy anything.
            this.NeedToHandleSkippedData = false;
            InitializeComponent();
        }

        public void Init(DownloadWarningInfo info, IUDCHost udcHost)
        {
            m_info = info;
            m_host = udcHost;

            // True when at least one of the type, revision or rating lists has entries; that
            // decides whether the device-conflict expander is shown at all.
            bool configDiffsExist = InitDeviceDiffs();
            if (!configDiffsExist)
            {
                expDeviceConflicts.Visibility = Visibility.Collapsed;
            }
            else
            {
                expDeviceConflicts.IsExpanded = true;
            }

            // The grids are filled even when this returns false; the result only controls what is
            // hidden and which summary text is used.
            bool nodeAddrDiffsExist = InitNodeAddressDiffs();
            if (!nodeAddrDiffsExist)
            {
                expNodeAddressDiffs.Visibility = Visibility.Collapsed;
                // With the box forced to false, OK still sets NeedToHandleSkippedData, but
                // SetUpChildWithSkippedChanges then finds no master or slave entries and changes
                // nothing.
                useNodeAddressesCheckBox.Visibility = Visibility.Hidden;
                useNodeAddressesCheckBox.IsChecked = false;
            }

            // The two summaries differ only in the middle paragraph, which explains OK with or
            // without the checkbox.
            if (nodeAddrDiffsExist)
            {
                System.Text.StringBuilder sb = new StringBuilder();
                sb.AppendLine(Properties.Resources.DownloadWarning);
                sb.AppendLine();
                sb.AppendLine(Properties.Resources.OkDescription_ChkBoxes);
                sb.AppendLine();
                sb.Append(Properties.Resources.CancelDownload);
                tbSummaryText.Text = sb.ToString();
            }
            else
            {
                System.Text.StringBuilder sb = new StringBuilder();
                sb.AppendLine(Properties.Resources.DownloadWarning);
                sb.AppendLine();
                sb.AppendLine(Properties.Resources.OkDescription_NoChkBoxes);
                sb.AppendLine();
                sb.Append(Properties.Resources.CancelDownload);
                tbSummaryText.Text = sb.ToString();
            }
        }

        private bool InitNodeAddressDiffs()
        {
            bool result = false;
            
            // Null-safe check made before filling the grids; either list being non-empty is enough
            // for true.
            if ((m_info.MasterDifferences.IsNotNull() && m_info.MasterDifferences.Count>0) ||
                (m_info.SlaveDifferences.IsNotNull() && m_info.SlaveDifferences.Count > 0))
            {
                result = true;
            }

            if (m_info.MasterDifferences.IsNotNull())
            {
                // Each master mismatch becomes one row with three columns: port, project value,
                // online value.
                Grid masterGrid = NodeAddressDiffs.MasterDataGrid.InnerGrid;
                foreach (Mismatch mismatch in m_info.MasterDifferences)
                {
                    // The row is added first, so RowDefinitions.Count - 1 is the new row's index
                    // whatever rows the grid already had; with two existing rows, the new cells go
                    // in row 2.
                    masterGrid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
                    Label nPortLabel = new Label() { Content = mismatch.nPort.ToString(), HorizontalAlignment = System.Windows.HorizontalAlignment.Right };
                    Border projectTextBorder = new Border(){ Child = new Label(){Content = mismatch.sProject, HorizontalAlignment = System.Windows.HorizontalAlignment.Center}};
                    Border onlineTextBorder = new Border() { Child = new Label() { Content = mismatch.sOnline, HorizontalAlignment = System.Windows.HorizontalAlignment.Center } };
                    Grid.SetRow(nPortLabel, masterGrid.RowDefinitions.Count - 1);
                    Grid.SetRow(projectTextBorder, masterGrid.RowDefinitions.Count - 1);
                    Grid.SetRow(onlineTextBorder, masterGrid.RowDefinitions.Count - 1);
                    Grid.SetColumn(nPortLabel, 0);
                    Grid.SetColumn(projectTextBorder, 1);
                    Grid.SetColumn(onlineTextBorder, 2);
        
                    masterGrid.Children.Add(nPortLabel);
                    masterGrid.Children.Add(projectTextBorder);
                    masterGrid.Children.Add(onlineTextBorder);
                }
            }
            if (m_info.SlaveDifferences.IsNotNull())
            {
                Grid slaveGrid = NodeAddressDiffs.SlaveDataGrid.InnerGrid;
                // Slave differences are keyed by an int drive number, so this grid has a fourth,
                // leading column that labels the drive.
                foreach (KeyValuePair<int, Mismatch> kvp in m_info.SlaveDifferences)
                {
                    slaveGrid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
                    Label driveLabel = new Label() { Content = string.Format("Drv {0}", kvp.Key.ToDecString()) };
                    Label nPortLabel = new Label() { Content = kvp.Value.nPort.ToString(), HorizontalAlignment = System.Windows.HorizontalAlignment.Right };
                    Border projectTextBorder = new Border() { Child = new Label() { Content = kvp.Value.sProject, HorizontalAlignment = System.Windows.HorizontalAlignment.Center } };
                    Border onlineTextBorder = new Border() { Child = new Label() { Content = kvp.Value.sOnline, HorizontalAlignment = System.Windows.HorizontalAlignment.Center } };
                    Grid.SetRow(driveLabel, slaveGrid.RowDefinitions.Count - 1);
                    Grid.SetRow(nPortLabel, slaveGrid.RowDefinitions.Count - 1);
                    Grid.SetRow(projectTextBorder, slaveGrid.RowDefinitions.Count - 1);
                    Grid.SetRow(onlineTextBorder, slaveGrid.RowDefinitions.Count - 1);
                    Grid.SetColumn(driveLabel, 0);
                    Grid.SetColumn(nPortLabel, 1);
                    Grid.SetColumn(projectTextBorder, 2);
                    Grid.SetColumn(onlineTextBorder, 3);
                    slaveGrid.Children.Add(driveLabel);
                    slaveGrid.Children.Add(nPortLabel);
                    slaveGrid.Children.Add(projectTextBorder);
                    slaveGrid.Children.Add(onlineTextBorder);
                }
            }

            return result;
        }

        /// <summary>
        /// Each of the three categories follows the same pattern. One mismatch gives a message
        /// formatted with that mismatch's port, more than one gives text built by
        /// WarningForm.GetList, and zero leaves the text block and grid as the XAML defines them.
        /// DeviceDifferences and its three lists are read without null checks.
        /// </summary>
        private bool InitDeviceDiffs()
        {
            bool configDiffsExist = false;

            DeviceDiffs deviceDiff = m_info.DeviceDifferences;
            #region adding direct diffs
            // Example: a single type mismatch on port 3 puts 3 into the single-device message and
            // adds one row to typeMismatchGrid.
            if (deviceDiff.DeviceTypeMismatches.Count == 1)
            {
                tbTypeMismatch.Text = string.Format(Properties.Resources.DownloadInfoDeviceTypeSingle, m_info.DeviceDifferences.DeviceTypeMismatches[0].nPort);
                tbTypeMismatch.Visibility = Visibility.Visible;
                AddDeviceDiffsToGrid(typeMismatchGrid.mismatchGrid, m_info.DeviceDifferences.DeviceTypeMismatches);
                typeMismatchGrid.Visibility = Visibility.Visible;
                configDiffsExist = true;
            }
            else if (deviceDiff.DeviceTypeMismatches.Count > 1)
            {
                tbTypeMismatch.Text = WarningForm.GetList(Properties.Resources.DownloadInfoDeviceTypeMultiple, m_info.DeviceDifferences.DeviceTypeMismatches);
                tbTypeMismatch.Visibility = Visibility.Visible;
                AddDeviceDiffsToGrid(typeMismatchGrid.mismatchGrid, m_info.DeviceDifferences.DeviceTypeMismatches);
                typeMismatchGrid.Visibility = Visibility.Visible;
                configDiffsExist = true;
            }


            if (deviceDiff.RevisionMismatches.Count == 1)
            {
                tbRevisionMismatch.Text = string.Format(Properties.Resources.DownloadInfoRevisionSignle, m_info.DeviceDifferences.RevisionMismatches[0].nPort);
                tbRevisionMismatch.Visibility = Visibility.Visible;
                AddDeviceDiffsToGrid(revisionMismatchGrid.mismatchGrid, m_info.DeviceDifferences.RevisionMismatches);
                revisionMismatchGrid.Visibility = Visibility.Visible;
                configDiffsExist = true;
            }
            else if (deviceDiff.RevisionMismatches.Count > 1)
            {
                tbRevisionMismatch.Text = WarningForm.GetList(Properties.Resources.DownloadInfoRevisionMultiple, m_info.DeviceDifferences.RevisionMismatches);
                tbRevisionMismatch.Visibility = Visibility.Visible;
                AddDeviceDiffsToGrid(revisionMismatchGrid.mismatchGrid, m_info.DeviceDifferences.RevisionMismatches);
                revisionMismatchGrid.Visibility = Visibility.Visible;
                configDiffsExist = true;
            }

            if (deviceDiff.RatingMismatches.Count == 1)
            {
                tbRatingMismatch.Text = string.Format(Properties.Resources.DownloadInfoConfigSingle, m_info.DeviceDifferences.RatingMismatches[0].nPort);
                tbRatingMismatch.Visibility = Visibility.Visible;
                AddDeviceDiffsToGrid(ratingMismatchGrid.mismatchGrid, m_info.DeviceDifferences.RatingMismatches);
                ratingMismatchGrid.Visibility = Visibility.Visible;
                configDiffsExist = true;
            }
            else if (deviceDiff.RatingMismatches.Count > 1)
            {
                tbRatingMismatch.Text = WarningForm.GetList(Properties.Resources.DownloadInfoConfigMultiple, m_info.DeviceDifferences.RatingMismatches);
                tbRatingMismatch.Visibility = Visibility.Visible;
                AddDeviceDiffsToGrid(ratingMismatchGrid.mismatchGrid, m_info.DeviceDifferences.RatingMismatches);
                ratingMismatchGrid.Visibility = Visibility.Visible;
                configDiffsExist = true;
            }
            #endregion
            return configDiffsExist;
        }
        /// <summary>
        /// Appends one auto-height row per mismatch, with port, project value and online value each
        /// wrapped in a Border. It never clears the grid, so calling it twice for the same list
        /// duplicates the rows.
        /// </summary>
        private void AddDeviceDiffsToGrid(Grid grid, List<Mismatch> mismatchList)
        {
            foreach (Mismatch m in mismatchList)
            {
                
                grid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
                Border lbToAdd = new Border() { Child = new Label { Content = m.nPort.ToString() } };
                Border lbToAdd2 = new Border() { Child = new Label { Content = m.sProject } };
                Border lbToAdd3 = new Border() { Child = new Label { Content = m.sOnline } };
                Grid.SetRow(lbToAdd, grid.RowDefinitions.Count  - 1 );
                Grid.SetRow(lbToAdd2, grid.RowDefinitions.Count  - 1 );
                Grid.SetRow(lbToAdd3, grid.RowDefinitions.Count  - 1 );
                Grid.SetColumn(lbToAdd, 0);
                Grid.SetColumn(lbToAdd2, 1);
                Grid.SetColumn(lbToAdd3, 2);
                grid.Children.Add(lbToAdd);
                grid.Children.Add(lbToAdd2);
                grid.Children.Add(lbToAdd3);
            }

        }

        #region event handlers

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so only an explicit false sets the flag; a checked or
            // indeterminate box leaves it false.
            if (this.useNodeAddressesCheckBox.IsChecked == false)
            {
                this.NeedToHandleSkippedData = true;
            }              
            // In WPF, setting DialogResult is only allowed on a window opened with ShowDialog, and
            // it returns true to that caller.
            DialogResult = true;
            Close();
        }

        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            // DialogResult false leaves NeedToHandleSkippedData at its constructor value of false.
            DialogResult = false;
            Close();
        }

        #endregion

        /// <summary>
        /// The private setter means only the constructor and the OK handler can change it.
        /// </summary>
        public bool NeedToHandleSkippedData
        {
            get;
            private set;
        }

        /// <summary>
        /// Returns true in every path, including when nothing was copied or a module lookup failed.
        /// </summary>
        public bool SetUpChildWithSkippedChanges()
        {
            if (NeedToHandleSkippedData)
            {
                
                // set master values
                if (m_info.MasterDifferences.IsNotNull() && m_info.MasterDifferences.Count > 0)
                {
                    IDsiCommModbus localMod = null;
                    IDsiCommModbus otherMod = null;
                    // The master copy needs both the project's cached primary module and the
                    // online node's primary module to expose IDsiCommModbus. If either lookup
                    // fails, the step is skipped without any error.
                    if (m_info.ProjectNode.ChildCache.PrimaryModule.Data_TryGetValue<IDsiCommModbus>(out localMod))
                    {
                        if (m_info.OtherNode.PrimaryModule.Data_TryGetValue<IDsiCommModbus>(out otherMod))
                        {
                            // The online address data is saved and loaded back into the project
                            // module as a whole, so every master address is replaced, not just the
                            // entries shown as mismatched.
                            localMod.ModbusAddrData.LoadConfigData(otherMod.ModbusAddrData.SaveConfigData(), LoadConfigOptions.None);
                        }
                    }
                  
                  
                }

                // get port values
                if (m_info.SlaveDifferences.IsNotNull())
                {
                    // Unlike the master block, this runs for a non-null but empty dictionary too;
                    // the loop then does nothing.
                    IDsiDriveModbus localDrive = null, otherDrive = null;
                    foreach (KeyValuePair<int, Mismatch> kvp in m_info.SlaveDifferences)
                    {
                        // Reset on each pass so a drive found in an earlier iteration is never
                        // reused when the lookups for this key fail.
                        localDrive = null;
                        otherDrive = null;
                        // The int key is cast to byte to index both port tables. The && chain runs
                        // in order, so each indexer is reached only after its ContainsKey check
                        // passes.
                        if (m_info.OtherNode.Ports.ContainsKey((byte)kvp.Key) && m_info.ProjectNode.ChildCache.Ports.ContainsKey((byte)kvp.Key) &&
                            m_info.ProjectNode.ChildCache.Ports[(byte)kvp.Key].Data_TryGetValue<IDsiDriveModbus>(out localDrive) &&
                            m_info.OtherNode.Ports[(byte)kvp.Key].Data_TryGetValue<IDsiDriveModbus>(out otherDrive))
                        {
                            // Writes the online drive's last read node address into the project
                            // drive, so the value is whatever was last read from the device, not a
                            // fresh read.
                            localDrive.CommNodeAddr.SynchronousWrite(otherDrive.CommNodeAddr.LastRead.Value_Data);
                        }
                    }
                }
            }

                return true;
        }

        #region Help
        /// <summary>
        /// Opens the "ConfigDifferences" help topic through the host. Any exception is swallowed so
        /// that a help failure does not affect the open dialog.
        /// </summary>
        private void Help_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            try
            {
                if (m_host.IsNotNull())
                {
                    m_host.DisplayHelpTopic("ConfigDifferences");
                }
            }
            catch
            {
            }
        }
        #endregion
    }
}

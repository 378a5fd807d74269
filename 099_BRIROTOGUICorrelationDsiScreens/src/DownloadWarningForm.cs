/*
 * Builds the warning shown before a download by comparing a project device node with the node
 * found online. The constructor stores both nodes, fills the connection path box and then calls
 * AddWarningMessages. That method gets the device-type, revision and rating differences, keeps
 * them in fields, and adds one details section per non-empty category plus a closing prompt. Each
 * section's click handler later opens a dialog listing the mismatches kept for its category, so
 * the handlers rely on AddWarningMessages having run.
 */
using System;
using System.Windows.Forms;
using BRIROTO.DataModel;
using BRIROTO.GUI.IBaseUserControl;
using BRIROTO.GUI.Utilities;
using BRIROTO.StdDrive.DSI;
using BRIROTO.StdDrive.DSI.MultiDrive_Modbus;
using ElnoVan;
using BRIROTO.GUI.Correlation.SelectDevice;

namespace BRIROTO.GUI.Correlation.DsiScreens
{
    public partial class DownloadWarningForm : WarningForm
    {
        public DownloadWarningForm()
        {
            InitializeComponent();
        }

        public DownloadWarningForm(INode projectNode, INode onlineNode)
        {
            m_baseDeviceNode = projectNode;
            m_onlineNode = onlineNode;
            InitializeComponent();

            if (m_onlineNode != null)
            {
                PathTextBox.Text = m_onlineNode.Connection.ConnectionPath;
            }

            // This covers a null online node and an empty connection path alike, since either way
            // the box would be left without a path.
            if (PathTextBox.Text.Length == 0)
            {
                PathTextBox.Text = "Error getting path";
            }

            AddWarningMessages();
        }

        /// <summary>
        /// Add the warning messages as finds the differences between the devices
        /// </summary>
        private void AddWarningMessages()
        {
            DeviceDiffs diffs = DetermineDeviceDifferences(m_baseDeviceNode, m_onlineNode);

            m_deviceTypeMismatches = diffs.DeviceTypeMismatches;
            m_ratingMismatches = diffs.RatingMismatches;
            m_revisionMismatches = diffs.RevisionMismatches;
            
            // Each category adds at most one section. One mismatch uses the single-port text with
            // that entry's nPort, two or more go through GetList with the plural text, and none
            // adds nothing. Sections appear in the order device type, revision, rating.
            if (m_deviceTypeMismatches.Count == 1)
            {
                AddNewDetailsSection(string.Format(Properties.Resources.DownloadInfoDeviceTypeSingle, m_deviceTypeMismatches[0].nPort), new EventHandler(DeviceTypeMismatchButton_Click));
            }
            else if (m_deviceTypeMismatches.Count > 1)
            {
                AddNewDetailsSection(GetList(Properties.Resources.DownloadInfoDeviceTypeMultiple, m_deviceTypeMismatches), new EventHandler(DeviceTypeMismatchButton_Click));
            }

            if (m_revisionMismatches.Count == 1)
            {
                AddNewDetailsSection(string.Format(Properties.Resources.DownloadInfoRevisionSignle, m_revisionMismatches[0].nPort), new EventHandler(RevisionMismatchButton_Click));
            }
            else if (m_revisionMismatches.Count > 1)
            {
                AddNewDetailsSection(GetList(Properties.Resources.DownloadInfoRevisionMultiple, m_revisionMismatches), new EventHandler(RevisionMismatchButton_Click));
            }

            // Rating mismatches are described with the DownloadInfoConfig texts.
            if (m_ratingMismatches.Count == 1)
            {
                AddNewDetailsSection(string.Format(Properties.Resources.DownloadInfoConfigSingle, m_ratingMismatches[0].nPort), new EventHandler(RatingMismatchButton_Click));
            }
            else if (m_ratingMismatches.Count > 1)
            {
                AddNewDetailsSection(GetList(Properties.Resources.DownloadInfoConfigMultiple, m_ratingMismatches), new EventHandler(RatingMismatchButton_Click));
            }

            // This is always added last, even when there are no mismatches. The leading newline
            // separates it from the sections above, and it is passed no click handler.
            AddNewDetailsSection(Environment.NewLine + Properties.Resources.ContinueDownload, null);
        }

        /// <summary>
        /// Display Device Type Mismatch when clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void DeviceTypeMismatchButton_Click(object sender, EventArgs e)
        {
            // Reads the list stored by AddWarningMessages; the other two handlers do the same with
            // their own lists.
            ShowMismatchDialog(Properties.Resources.DeviceTypeMismatch, m_deviceTypeMismatches);
        }

        /// <summary>
        /// Display Revision Mismatch when clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void RevisionMismatchButton_Click(object sender, EventArgs e)
        {
            ShowMismatchDialog(Properties.Resources.RevisionMismatch, m_revisionMismatches);
        }

        /// <summary>
        /// Display Rating Mismatch when clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void RatingMismatchButton_Click(object sender, EventArgs e)
        {
            ShowMismatchDialog(Properties.Resources.RatingMismatch, m_ratingMismatches);
        }

    }
}

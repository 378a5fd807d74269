/*
 * A modal warning dialog, plus static helpers that compare a project node's modules with an online
 * node's modules port by port. DetermineDeviceDifferences puts each differing port into exactly
 * one of three lists (device type, revision or rating), and each list is sorted by port number.
 * GetList turns such a list into a sentence naming the ports. Protected helpers let a derived form
 * build its details area: AddNewDetailsSection adds a text row with an optional Details button,
 * and ShowMismatchDialog opens a modal list of mismatches. RequiresShow reads the three protected
 * mismatch lists, and the Continue and Cancel buttons close the form with OK or Cancel.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DSI;
using System.Drawing;

namespace BRIROTO.GUI.Correlation.DsiScreens
{
    /// <summary>
    /// Warning given when there are differences between device information and information being written or when connecting over a different MELVIZA configuration.
    /// </summary>
    public partial class WarningForm : Form
    {
        protected INode m_baseDeviceNode;
        protected INode m_onlineNode;

        /// <summary>
        /// These three lists are the only state RequiresShow reads, so they must be non-null before
        /// it is called; they share their categories with the three DeviceDiffs lists.
        /// </summary>
        protected List<Mismatch> m_deviceTypeMismatches;
        protected List<Mismatch> m_ratingMismatches;
        protected List<Mismatch> m_revisionMismatches;

        public WarningForm()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        #region Public Functions
        //
        // Convert mismatch list to sentence
        //
        /// <summary>
        /// Formats the sentence with the port numbers of the mismatches.
        /// </summary>
        /// <param name="sentence"></param>
        /// <param name="mismatchList"></param>
        /// <returns></returns>
        public static string GetList(string sentence, List<Mismatch> mismatchList)
        {
            StringBuilder stringBuilder = new StringBuilder();
            // The list must not be empty, because the last entry is read at index Count - 1. For
            // ports 1, 2 and 5, count is 2, so the loop appends "1" and "2", each followed by the
            // list separator.
            var count = mismatchList.Count - 1;
            for (var i = 0; i < count; i++)
            {
                stringBuilder.Append(mismatchList[i].nPort.ToString());
                stringBuilder.Append(Properties.Resources.DownloadInfo_ListSeparator);
            }

            // The joined leading ports fill the first format slot, and the last port fills the
            // second. This lets the sentence resource put its own wording, such as a final
            // conjunction, before the last port.
            return string.Format(sentence, stringBuilder.ToString(), mismatchList[count].nPort.ToString());
        }

        /// <summary>
        /// Sorting function to compare port numbers
        /// </summary>
        /// <param name="mismatch1"></param>
        /// <param name="mismatch2"></param>
        /// <returns></returns>
        protected static int SortByPortNumber(Mismatch mismatch1, Mismatch mismatch2)
        {
            int port1, port2;
            // When both port strings parse as integers, they compare by number, so "2" sorts
            // before "10"; a plain string compare would put "10" first.
            if (int.TryParse(mismatch1.nPort, out port1) && int.TryParse(mismatch2.nPort, out port2))
            {
                return port1.CompareTo(port2);
            }
            else
            {
                // If either port is not numeric, the two strings are compared as text instead.
                return mismatch1.nPort.CompareTo(mismatch2.nPort);
            }
        }

        /// <summary>
        /// Shows the mismatch dialog with the specified mismatch list
        /// </summary>
        /// <param name="title"></param>
        /// <param name="mismatchList"></param>
        protected void ShowMismatchDialog(string title, List<Mismatch> mismatchList)
        {
            // The dialog is shown modally with this form as its owner, so the call returns only
            // after the user closes it.
            var form = new MismatchDialog(title, mismatchList);
            form.ShowDialog(this);
        }

        //----------------------------------------------
        //
        // Public Virtual Functions
        //

        #region EVENTS

        private void ContinueButton_Click(object sender, EventArgs e)
        {
            // Setting DialogResult lets the caller of ShowDialog tell Continue apart from Cancel
            // after Close returns.
            DialogResult = DialogResult.OK;
            Close();
        }

        private void CancelButton_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        #endregion

        /// <summary>
        /// Creates a new section in the details tablelayout
        /// </summary>
        /// <param name="text"></param>
        /// <param name="buttonClick"></param>
        protected void AddNewDetailsSection(string text, EventHandler buttonClick)
        {
            //
            // Add a new row to the details table layout
            //
            var newRowCounter = detailsLayoutPanel.RowCount;
            // The old RowCount becomes the new row's index: with 2 rows, the label and button go
            // into row 2 and RowCount becomes 3. The AutoSize row style lets the row grow to fit a
            // wrapped label.
            detailsLayoutPanel.RowCount += 1;
            detailsLayoutPanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));

            //
            // Create a new label that will display the new error details
            //
            var label = new Label()
            {
                Text = text,
                Dock = DockStyle.Fill,
                AutoSize = true,
                MaximumSize = new System.Drawing.Size(515, 10000)
            };

            //
            // Create a new button for viewing the details
            //
            Button button = null;
            // With a null handler no button is made, and column 1 of the row stays empty.
            // Otherwise the Details button takes the Continue button's size, so the buttons match.
            if (buttonClick != null)
            {
                button = new Button()
                {
                    Text = BRIROTO.GUI.Correlation.DsiScreens.Properties.Resources.Details,
                    Anchor = AnchorStyles.None,
                    Size = this.ContinueButton.Size
                };
                button.Click += buttonClick;
            }

            //
            // Add the newly created items to the details table layout
            //
            detailsLayoutPanel.Controls.Add(label, 0, newRowCounter);
            if (button != null)
                detailsLayoutPanel.Controls.Add(button, 1, newRowCounter);
        }

        public virtual bool RequiresShow()
        {
            // The dialog is needed when any one of the three categories has at least one mismatch,
            // whatever the others hold.
            if (m_deviceTypeMismatches.Count > 0 || m_revisionMismatches.Count > 0 || m_ratingMismatches.Count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Determines the device differences between two different nodes
        /// </summary>
        /// <param name="node1"></param>
        /// <param name="node2"></param>
        /// <returns></returns>
        public static DeviceDiffs DetermineDeviceDifferences(INode node1, INode node2)
        {
            // The three lists start empty rather than null, so callers can read their Count even
            // when the early returns below are taken.
            var diffs = new DeviceDiffs();
            diffs.DeviceTypeMismatches = new List<Mismatch>();
            diffs.RevisionMismatches = new List<Mismatch>();
            diffs.RatingMismatches = new List<Mismatch>();

            IDsiNode projectNode = node1 as IDsiNode;
            // If either node is not an IDsiNode, the result has three empty lists, which reads the
            // same as no differences.
            if (projectNode == null) return diffs;

            IDsiNode onlineNode = node2 as IDsiNode;
            if (onlineNode == null) return diffs;

            // This starts as every online port. Each port found in the project is removed below,
            // so whatever is left at the end exists only on the online device.
            List<byte> portsToRemove = new List<byte>(onlineNode.Ports.Keys);

            if (node1 is IDsiNode)
            {
                Module module;
                IDsiDeviceInfo info;

                foreach (var modulePair in projectNode.Ports)
                {
                    // The port number comes from asking the project node where this module sits,
                    // and that number is then used to find the online module at the same port.
                    byte nPort = (byte)projectNode.GetPort((Module)modulePair.Value);
                    module = onlineNode.GetPort(nPort);
                    if (module != null)
                    {
                        // This port is matched, so the online-only pass below does not report it
                        // again.
                        portsToRemove.Remove(nPort);

                        // The checks run from the strongest to the weakest: incompatible modules
                        // count as a device type mismatch, then a differing version as a revision
                        // mismatch, then any other ModuleID difference as a rating mismatch. Each
                        // port lands in at most one list.
                        if (!projectNode.AreModulesCompatible(modulePair.Value, module))
                        {
                            var mismatch = new Mismatch(nPort);
                            if (module.Data_TryGetValue(out info))
                            {
                                mismatch.sOnline = info.FamilyText;
                            }
                            else
                            {
                                mismatch.sOnline = Properties.Resources.Unknown;
                            }
                            if (modulePair.Value.Data_TryGetValue(out info))
                            {
                                mismatch.sProject = info.FamilyText;
                            }
                            else
                            {
                                mismatch.sProject = Properties.Resources.Unknown;
                            }
                            diffs.DeviceTypeMismatches.Add(mismatch);
                        }
                        else if (modulePair.Value.ModuleID.Version.CompareTo(module.ModuleID.Version) != 0)
                        {
                            var mismatch = new Mismatch(nPort);
                            // The version shows as major.minor with the minor padded to three
                            // digits; for example, version 2.1 becomes "2.001" before it is put
                            // into the Version resource text.
                            mismatch.sOnline = String.Format(Properties.Resources.Version, module.ModuleID.Version.Major.ToString() + "." + module.ModuleID.Version.Minor.ToString("D3"));
                            mismatch.sProject = String.Format(Properties.Resources.Version, modulePair.Value.ModuleID.Version.Major.ToString() + "." + modulePair.Value.ModuleID.Version.Minor.ToString("D3"));
                            diffs.RevisionMismatches.Add(mismatch);
                        }
                        else if (modulePair.Value.ModuleID != module.ModuleID)
                        {
                            // This point is reached only when the modules are compatible and have
                            // equal versions but still differ in ModuleID. The device descriptions
                            // are compared instead of the family names.
                            var mismatch = new Mismatch(nPort);
                            if (module.Data_TryGetValue(out info))
                            {
                                mismatch.sOnline = info.DeviceDescription;
                            }
                            else
                            {
                                mismatch.sOnline = Properties.Resources.Unknown;
                            }
                            if (modulePair.Value.Data_TryGetValue(out info))
                            {
                                mismatch.sProject = info.DeviceDescription;
                            }
                            else
                            {
                                mismatch.sProject = Properties.Resources.Unknown;
                            }
                            diffs.RatingMismatches.Add(mismatch);
                        }                        
                    }
                    else
                    {
                        // There is no online module at this project port, so the online side reads
                        // NoDevice and the project side shows its family name.
                        var mismatch = new Mismatch(nPort);
                        mismatch.sOnline = Properties.Resources.NoDevice;

                        if (modulePair.Value.Data_TryGetValue(out info))
                        {
                            mismatch.sProject = info.FamilyText;
                        }
                        else
                        {
                            mismatch.sProject = Properties.Resources.Unknown;
                        }
                        diffs.DeviceTypeMismatches.Add(mismatch);
                    }                   
                }

                // Each remaining port exists only online. These are reported as device type
                // mismatches with NoDevice on the project side.
                foreach (var item in portsToRemove)
                {
                    var mismatch = new Mismatch(item);
                    mismatch.sProject = Properties.Resources.NoDevice;

                    module = onlineNode.GetPort(item);
                    if (module.Data_TryGetValue(out info))
                    {
                        mismatch.sOnline = info.FamilyText;
                    }
                    else
                    {
                        mismatch.sOnline = Properties.Resources.Unknown;
                    }

                    diffs.DeviceTypeMismatches.Add(mismatch);
                }
            }

            // The lists are built in dictionary order, so sorting makes the port order stable for
            // GetList and the dialogs.
            diffs.DeviceTypeMismatches.Sort(SortByPortNumber);
            diffs.RevisionMismatches.Sort(SortByPortNumber);
            diffs.RatingMismatches.Sort(SortByPortNumber);

            return diffs;
        }

        #endregion

        #region Control
        protected override void Dispose(bool disposing)
        {
            // The designer's components container is released only on an explicit dispose, not
            // during finalization.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion
    }
}

using System;
using System.Windows.Forms;
using System.Drawing;

using BRIROTO.BasicObjects;
using BRIROTO.GUI.Utilities;
using BRIROTO.GUI.MainPage;

using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI.Node;

using System.Collections.Generic;
using ElnoVan;

namespace BRIROTO.GUI.MainPage.DpiMainPage
{
    /// <summary>
    /// The add page of the main page
    /// </summary>
    public class TabPage_Add : TabPage
    {
        /// <summary>
        /// List view that inherits from list view in order to default it to double buffer 
        /// </summary>
        public class AddPageListView : ListView
        {
            /// <summary>
            /// Constructor, to make it do double buffer automatically
            /// </summary>
            public AddPageListView()
            {
                // DoubleBuffered is protected on ListView, which is why a subclass is needed to
                // turn it on.
                this.DoubleBuffered = true;
            }
        }

        #region Private Member Variables

        /// <summary>
        /// The root device node
        /// </summary>
        private INode m_deviceRootNode = null;

        private AddPageListView guiListView;
        private TableLayoutPanel myTableLayoutPanel;
        private ImageList guiImageList;
        private ComboBox guiPortComboBox;
        private System.Windows.Forms.Label guiPortLabel;
        private System.Windows.Forms.Button m_btnAdd;

        /// <summary>
        /// Internal lock that prevents for two add peripherals happening at once
        /// </summary>
        private bool m_bCurrentlyAdding = false;

        /// <summary>
        /// The width of the port combo box when it is initially constructed.
        /// </summary>
        private int m_nInitialPortComboWidth;

        private System.ComponentModel.IContainer components = null;

        #endregion

        #region Public Properties

        /// <summary>
        /// The response back from discovery
        /// </summary>
        public INode DeviceRootNode
        {
            get
            {
                return m_deviceRootNode;
            }

            set
            {
                // A refresh happens only when the node really changes to a non-null value. Setting
                // null leaves the current items on screen.
                if (m_deviceRootNode != value)
                {
                    m_deviceRootNode = value;

                    if (m_deviceRootNode != null)
                    {
                        RefreshInformation();
                    }
                }
            }
        }

        /// <summary>
        /// Is there anything to do?
        /// </summary>
        public bool AvailablePeripherals
        {
            get
            {
                // This is true whenever the list shows at least one peripheral, regardless of
                // selection.
                if (guiListView.Items.Count == 0)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public TabPage_Add()
        {
            InitializeComponent();

            SetupInitial();
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="setCurrentNode">The root device node</param>
        public TabPage_Add(BRIROTO.DataModel.Node setCurrentNode)
        {
            InitializeComponent();

            SetupInitial();

            // This sets the field directly and skips the property setter, so nothing is loaded
            // yet. Assigning the same node through DeviceRootNode later is also ignored because
            // the values are equal, so RefreshInformation must be called explicitly.
            m_deviceRootNode = setCurrentNode;
        }

        /// <summary>
        /// Called at the end of every constructor
        /// </summary>
        private void SetupInitial()
        {
            this.Padding = new Padding(15, 15, 15, 15);

            guiPortLabel = new Label();
            guiPortComboBox = new ComboBox();
            m_btnAdd = new Button();

            guiPortLabel.Text = BRIROTO.GUI.MainPage.DpiMainPage.Properties.Resources.Port;
            m_btnAdd.Text = BRIROTO.GUI.MainPage.DpiMainPage.Properties.Resources.AddTitle;

            m_btnAdd.AutoSize = true;
            m_btnAdd.Click += GUIAddButton_Click;

            guiPortLabel.AutoSize = true;
            guiPortLabel.TextAlign = ContentAlignment.MiddleRight;
            guiPortLabel.Dock = DockStyle.Right;

            guiPortComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            // Because the list is sorted, item indexes follow display-text order, not the order of
            // ValidAdds. The selection loop below works on those sorted indexes.
            guiPortComboBox.Sorted = true;
            // This is captured before any items exist and is used as the minimum width in
            // UpdatePortComboWidth.
            m_nInitialPortComboWidth = guiPortComboBox.Width;

            guiPortLabel.Enabled = false;
            guiPortComboBox.Enabled = false;
            m_btnAdd.Enabled = false;

            myTableLayoutPanel = new TableLayoutPanel();
            myTableLayoutPanel.RowCount = 1;
            myTableLayoutPanel.ColumnCount = 3;
            myTableLayoutPanel.AutoSize = true;
            myTableLayoutPanel.Controls.Add(guiPortLabel, 0, 0);
            myTableLayoutPanel.Controls.Add(guiPortComboBox, 1, 0);
            myTableLayoutPanel.Controls.Add(m_btnAdd, 2, 0);
            myTableLayoutPanel.Margin = new Padding(15, 15, 15, 15);
            myTableLayoutPanel.Padding = new Padding(15, 15, 15, 15);
            myTableLayoutPanel.Dock = DockStyle.Top;

            this.Controls.Add(myTableLayoutPanel);
            
            
            guiListView = new AddPageListView();
            guiImageList = new ImageList();
            guiImageList.ImageSize = new System.Drawing.Size(32, 32);

            guiListView.LargeImageList = guiImageList;
            guiListView.View = View.LargeIcon;
            guiListView.LabelWrap = true;
            // The list is docked to the top, so its height is set by hand to the space under the
            // button row, less 20. For example, 400 - 60 - 20 = 320.
            guiListView.Height = this.Height - myTableLayoutPanel.Height - 20;          
            guiListView.Dock = DockStyle.Top;
            guiListView.Margin = new Padding(15, 15, 15, 15);
            guiListView.MultiSelect = false;
            guiListView.HideSelection = false;
            guiListView.SelectedIndexChanged += GUIListView_SelectedIndexChanged;
            guiListView.DoubleClick += guiListView_DoubleClick;
            

            this.Controls.Add(guiListView);
        }
        #endregion

        #region Events

        /// <summary>
        /// Enter event
        /// </summary>
        /// <param name="sender">Standard WinForms Parameter</param>
        /// <param name="e">Standard WinForms Parameter</param>
        private void TabPage_Add_Enter(object sender, EventArgs e)
        {            
        }

        /// <summary>
        /// Do the Add on a double click
        /// </summary>
        /// <param name="sender">Standard WinForms Parameter</param>
        /// <param name="e">Standard WinForms Parameter</param>
        void guiListView_DoubleClick(object sender, EventArgs e)
        {
            // The combo is rebuilt before adding, so a double click always adds with the default
            // port for the clicked item (the preferred port, or the first fallback choice). Any
            // port the user picked by hand beforehand is discarded.
            SetupPortComboBox();
            
            Add();
        }

        /// <summary>
        /// The add button
        /// </summary>
        /// <param name="sender">Standard WinForms Parameter</param>
        /// <param name="e">Standard WinForms Parameter</param>
        private void GUIAddButton_Click(object sender, EventArgs e)
        {
            Add();
        }

        /// <summary>
        /// Selection changed, create the possible options in the drop down list
        /// </summary>
        /// <param name="sender">Standard WinForms Parameter</param>
        /// <param name="e">Standard WinForms Parameter</param>
        private void GUIListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            SetupPortComboBox();
        }

        /// <summary>
        /// Resize event - needed to resize with the list view
        /// </summary>
        /// <param name="sender">Standard WinForms Parameter</param>
        /// <param name="e">Standard WinForms Parameter</param>
        private void TabPage_Add_Resize(object sender, EventArgs e)
        {
            guiListView.Height = this.Height - myTableLayoutPanel.Height - 20;
        }
        #endregion

        #region Add Helpers

        /// <summary>
        /// Helper method, to keep all event driven GUI happy
        /// </summary>
        private void Add()
        {
            if (m_bCurrentlyAdding == false)
            {
                m_bCurrentlyAdding = true;

                // With nothing selected the add does nothing, but the flag is still released
                // below.
                if (guiPortComboBox.SelectedItem != null && (guiPortComboBox.SelectedItem as ComboBoxItem).AddPeripheralInfo is IDpiAddPeripheral)
                {
                    DialogResult dr = DialogResult.Cancel;
                    IDpiAddPeripheral peripheralToAdd = (guiPortComboBox.SelectedItem as ComboBoxItem).AddPeripheralInfo as IDpiAddPeripheral;

                    // The user is asked to confirm only when the add needs extra changes. A Cancel
                    // answer skips DoDisplace.
                    if (peripheralToAdd.ExtraChangesNeeded)
                    {
                        dr = MessageBoxLocalized.Show(this, peripheralToAdd.ModificationMessage, Properties.Resources.AddTitle, MessageBoxButtons.OKCancel);
                    }
                    else
                    {
                        dr = DialogResult.OK;
                    }

                    if (dr == DialogResult.OK)
                    {
                        ResultInfo resultInfo = (DeviceRootNode as IDpiNode).PortManagement.DoDisplace(peripheralToAdd);

                        if (!resultInfo.IsSuccess)
                        {
                            ResultInfoForm errorForm = new ResultInfoForm(resultInfo);
                            errorForm.ShowDialog(this);
                        }
                    }
                    // The list is rebuilt after every attempt, whether it was cancelled, failed or
                    // succeeded. That clears the selection and disables the port controls again.
                    RefreshInformation();
                }

                m_bCurrentlyAdding = false;
            }
        }

        /// <summary>
        /// Generate the items for the combo from the selected item
        /// </summary>
        private void SetupPortComboBox()
        {
            guiPortComboBox.Items.Clear();

            // Enable/Disable things based on selection
            if (guiListView.SelectedItems.Count == 0)
            {
                guiPortLabel.Enabled = false;
                guiPortComboBox.Items.Clear();
                guiPortComboBox.Enabled = false;
                m_btnAdd.Enabled = false;
                return;
            }
            else
            {
                guiPortLabel.Enabled = true;
                guiPortComboBox.Enabled = true;
                m_btnAdd.Enabled = true;
            }

            // Get the existing ports
            ResponseMessage<SortedList<int, string>> getSortedPortNames = (DeviceRootNode as IDpiNode).PortManagement.GetPortTextsToDisplay();
            SortedList<int, string> portList;
            // A missing name list is treated as empty. Every entry then falls back to showing its
            // bare port number.
            if (getSortedPortNames.ResponseData != null)
            {
                portList = getSortedPortNames.ResponseData;
            }
            else
            {
                portList = new SortedList<int, string>();
            }

            IDpiAddPeripheralInfo addInfo;
            string portName;
            int nPreferredPort = -1;

            // A selected item whose Tag is not add info cannot offer ports, so everything stays
            // disabled.
            if (guiListView.SelectedItems[0].Tag is IDpiAddPeripheralInfo)
            {
                addInfo = guiListView.SelectedItems[0].Tag as IDpiAddPeripheralInfo;
                nPreferredPort = addInfo.PreferredPort;

                foreach (IDpiAddPeripheral add in addInfo.ValidAdds)
                {
                    // The device-supplied name is preferred. Otherwise the number itself is shown,
                    // e.g. port 3 shows "3".
                    if (portList.TryGetValue(add.NewPortNumber, out portName))
                    {
                        guiPortComboBox.Items.Add(new ComboBoxItem(portName, add));
                    }
                    else
                    {
                        guiPortComboBox.Items.Add(new ComboBoxItem(add.NewPortNumber.ToString(), add));
                    }
                }
            }
            else
            {
                guiPortLabel.Enabled = false;
                guiPortComboBox.Items.Clear();
                guiPortComboBox.Enabled = false;
                m_btnAdd.Enabled = false;
                return;
            }

            if (guiPortComboBox.Items.Count > 0)
            {
                int nSelected = 0;

                for (int i = 0; i < guiPortComboBox.Items.Count; i++)
                {
                    // First handle if there is a preferred port - if so, select it in the box if it is there
                    if (nPreferredPort != -1)
                    {
                        // First try to get a add peripheral
                        IDpiAddPeripheral add = (guiPortComboBox.Items[i] as ComboBoxItem).AddPeripheralInfo as IDpiAddPeripheral;

                        if (add.NewPortNumber != nPreferredPort)
                        {
                            continue;
                        }
                        else
                        {
                            nSelected = i;
                            break;
                        }
                    }
                    else // No preferred port, select the first port whose text does not contain " - "
                    {
                        // Without a preferred port, the first text lacking " - " is chosen. If
                        // every text contains it, index 0 is used.
                        if (!guiPortComboBox.Items[i].ToString().Contains(" - "))
                        {
                            nSelected = i;
                            break;
                        }
                    }
                }

                guiPortComboBox.SelectedIndex = nSelected;
            }

            UpdatePortComboWidth();
        }

        /// <summary>
        /// Widen the combo box to fit its items, or reset it to its original size
        /// </summary>
        private void UpdatePortComboWidth()
        {
            int nMaxWidth = 0;
            int nCurrentWidth = 0;

            foreach (object item in guiPortComboBox.Items)
            {
                nCurrentWidth = TextRenderer.MeasureText(item.ToString(), guiPortComboBox.Font).Width;
                if (nCurrentWidth > nMaxWidth)
                {
                    nMaxWidth = nCurrentWidth;
                }
            }

            // The width only grows to fit the widest text and never shrinks to it. It snaps back
            // to the initial width only when all texts fit within that. For example, with an
            // initial width of 120, a widest text of 200 gives 200, a later 150 keeps 200, and a
            // later 90 returns to 120.
            if (nMaxWidth > guiPortComboBox.Width)
            {
                guiPortComboBox.Width = nMaxWidth;
            }

            if (nMaxWidth < m_nInitialPortComboWidth)
            {
                guiPortComboBox.Width = m_nInitialPortComboWidth;
            }

        }

        #endregion

        #region Public Interface

        /// <summary>
        /// Refresh the device image list from the DeviceRootNode
        /// </summary>
        public void RefreshInformation()
        {
            // Every exit path below must call ResumeLayout to balance this, including the early
            // return.
            this.SuspendLayout();

            guiListView.Clear();
            guiImageList.Images.Clear();

            // Disable Add since we will reset the selection from the list view
            guiPortLabel.Enabled = false;
            guiPortComboBox.Items.Clear();
            guiPortComboBox.Enabled = false;
            m_btnAdd.Enabled = false;

            //  No root device so nothing to do
            if (m_deviceRootNode == null)
            {
                // With no root node, the page is left empty and disabled.
                this.ResumeLayout();
                return;
            }

            //  Get the new peripherals that are found
            if (DeviceRootNode is IDpiNode)
            {
                ResponseMessage<List<IDpiAddPeripheralInfo>> allAddItems = (DeviceRootNode as IDpiNode).PortManagement.GetNewPeripherals();

                if (allAddItems.ResponseData != null)
                {
                    // Keep track of the groups we are creating
                    Dictionary<string, ListViewGroup> groupTracker = new Dictionary<string, ListViewGroup>();

                    foreach (IDpiAddPeripheralInfo addItem in allAddItems.ResponseData)
                    {
                        // Add the group
                        if (groupTracker.ContainsKey(addItem.GroupName) == false)
                        {
                            ListViewGroup newGroup = new ListViewGroup(addItem.GroupName, addItem.GroupName);
                            groupTracker.Add(addItem.GroupName, newGroup);
                            guiListView.Groups.Add(newGroup);
                        }

                        // Add the image
                        if (addItem.Image != null)
                        {
                            // Every item gets exactly one image, with a blank bitmap when it has
                            // none, so Images.Count - 1 is always the index of the image just
                            // added for this item. Skipping the placeholder would shift every
                            // later item onto the wrong picture.
                            guiImageList.Images.Add(addItem.Image.GetThumbnail(guiImageList.ImageSize));
                        }
						else
						{
							guiImageList.Images.Add(new Bitmap(16, 16));
						}

                        // Add the item
                        ListViewItem lvi = new ListViewItem(addItem.Name, guiImageList.Images.Count - 1);
                        lvi.Group = groupTracker[addItem.GroupName];
                        lvi.Tag = addItem;
                        guiListView.Items.Add(lvi);
                    }
                }
            }

            this.ResumeLayout();
        }

        #endregion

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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TabPage_Add));
			this.SuspendLayout();
			// 
			// TabPage_Add
			// 
			resources.ApplyResources(this, "$this");
			this.BackColor = System.Drawing.Color.White;
			this.ForeColor = System.Drawing.Color.Black;
			this.Enter += new System.EventHandler(this.TabPage_Add_Enter);
			this.Resize += new System.EventHandler(this.TabPage_Add_Resize);
			this.ResumeLayout(false);
        }

        
        #endregion

        /// <summary>
        /// Simple combo box item to specifically hold display text and the peripheral.  Display text is always
        /// what shows on the item, even if you set it directly
        /// </summary>
        public class ComboBoxItem
        {
            /// <summary>
            /// What the user will see
            /// </summary>
            private string m_displayText = null;

            private Object m_addPeripheralInfo = null;

            /// <summary>
            /// Get the add peripheral info to then ask for the add object
            /// </summary>
            public Object AddPeripheralInfo
            {
                get
                {
                    return m_addPeripheralInfo;
                }
            }

            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="displayText">What the user will see</param>
            /// <param name="addPeripheralInfo">The add peripheral info to the new peripheral</param>
            public ComboBoxItem(string displayText, Object addPeripheralInfo)
            {
                m_displayText = displayText;
                m_addPeripheralInfo = addPeripheralInfo;
            }

            /// <summary>
            /// Overridden display text
            /// </summary>
            /// <returns>Combo Box display text</returns>
            public override string ToString()
            {
                // This text is what the combo displays, what UpdatePortComboWidth measures, and
                // what the " - " test checks.
                return m_displayText;
            }
        }
    }
}

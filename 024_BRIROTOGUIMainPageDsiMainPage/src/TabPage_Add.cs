/*
 * Lists the peripherals that can be added to a device node and lets the user add one to a chosen
 * port. Setting DeviceRootNode to a non-null node, or entering the tab, runs RefreshInformation.
 * It asks the node's ModuleManagement for new peripherals and fills an icon list view, grouped by
 * group name. Selecting an item runs SetupPortComboBox, which lists every valid port and picks a
 * default. The Add button or a double-click then runs Add, which confirms any extra changes, calls
 * DoDisplace, reports failures and refreshes. The m_bCurrentlyAdding flag keeps Add from running
 * twice at once.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using BRIROTO.DataModel;
using BRIROTO.GUI.Utilities;
using BRIROTO.BasicObjects;
using BRIROTO.StdDrive.DSI;
using ElnoVan;

namespace BRIROTO.GUI.MainPage.DsiMainPage
{
    /// <summary>
    /// Tab page for main screen
    /// </summary>
    public class TabPage_Add : TabPage
    {
        #region Objects
            #region Public Properties
                /// <summary>
                /// Backing field for DeviceRootNode. The Node constructor writes it directly, so
                /// that path does not refresh the page until the tab is entered or
                /// RefreshInformation is called.
                /// </summary>
                private INode m_deviceRootNode;
                /// <summary>
                /// Set/get the current device node associated with this screen
                /// </summary>
                public INode DeviceRootNode
                {
                    get { return m_deviceRootNode; }
                    set 
                    { 
                        m_deviceRootNode = value;
                        // Assigning null stores the null but leaves the current list and controls
                        // as they are; only a non-null node triggers a rebuild.
                        if (m_deviceRootNode != null) { RefreshInformation(); }
                    }
                }
            #endregion

            #region My Objects
                #region Classes
                    /// <summary>
                    /// ListView without Flicker
                    /// </summary>
                    public class AddPageListView : ListView
                    {
                        /// <summary>
                        /// Constructor
                        /// </summary>
                        public AddPageListView()
                        {
                            // DoubleBuffered is protected on Control, so a subclass is needed to
                            // set it; it reduces flicker while RefreshInformation clears and
                            // refills the list.
                            DoubleBuffered = true;
                        }
                    }  

                    /// <summary>
                    /// Combo box item object
                    /// </summary>
                    public class ComboBoxItem
                    {
                        /// <summary>
                        /// Text to display in Combobox
                        /// </summary>
                        private string m_displayText;
                        /// <summary>
                        /// Add peripheral info this combobox item is associated with
                        /// </summary>
                        private object m_addPeripheralInfo;
                        /// <summary>
                        /// Get the Add Peripheral Info for this combo box item
                        /// </summary>
                        public object AddPeripheralInfo
                        {
                            get { return m_addPeripheralInfo; }
                        }
                        /// <summary>
                        /// Constructor
                        /// </summary>
                        /// <param name="displayText">Text to display in Combobox</param>
                        /// <param name="addPeripheralInfo">Add peripheral info this item is associated with</param>
                        public ComboBoxItem(string displayText, object addPeripheralInfo)
                        {
                            // Pairs the visible text with the IDsiAddPeripheral it stands for, so
                            // Add can recover the peripheral from the selected combo entry through
                            // AddPeripheralInfo.
                            m_displayText = displayText;
                            m_addPeripheralInfo = addPeripheralInfo;
                        }
                        /// <summary>
                        /// To string method to display text in Combobox
                        /// </summary>
                        public override string ToString()
                        {
                            // The ComboBox displays this text, and SetupPortComboBox also searches
                            // it for " - " to tell occupied ports from free ones.
                            return m_displayText;
                        }
                    }

                #endregion
                private TabPage_Add.AddPageListView guiListView;
                private System.Windows.Forms.TableLayoutPanel myTableLayoutPanel;
                private ImageList guiImageList;
                private ComboBox guiPortComboBox;
                private Label guiPortLabel;
                private Button m_btnAdd;
                /// <summary>
                /// Currently trying to add a new peripheral
                /// </summary>
                private bool m_bCurrentlyAdding;
            #endregion
        #endregion

        #region Public Properties
        /// <summary>
        /// True if there are peripherals available to add
        /// </summary>
        public bool AvailablePeripherals
        {
            // True once RefreshInformation has added at least one item; false after a refresh that
            // found nothing.
            get { return guiListView.Items.Count > 0; }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public TabPage_Add()
        {
            // InitializeComponent applies resources and hooks the Enter and Resize handlers;
            // SetupInitial then builds the child controls in code.
            InitializeComponent();
            SetupInitial();
        }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="setCurrentNode">Device node associated with this screen</param>
        public TabPage_Add(Node setCurrentNode)
        {
            InitializeComponent();
            SetupInitial();
            // Set after SetupInitial because the controls must already exist. It assigns the field
            // directly, so no refresh runs here.
            m_deviceRootNode = setCurrentNode;
        }
        /// <summary>
        /// Seutp initial look of the Tabpage
        /// </summary>
        private void SetupInitial()
        {
            // Gap between the tab edge and the docked port row and list view.
            Padding = new Padding(15, 15, 15, 15);
            //GUIPortLabel
            guiPortLabel = new Label();
            guiPortLabel.Text = Properties.Resources.Port;
            guiPortLabel.AutoSize = true;
            guiPortLabel.TextAlign = ContentAlignment.MiddleRight;
            guiPortLabel.Dock = DockStyle.Right;
            // The label, combo box and Add button all start disabled. SetupPortComboBox enables
            // them only when a list item carrying peripheral info is selected.
            guiPortLabel.Enabled = false;
            //GUIPortComboBox
            guiPortComboBox = new ComboBox();
            // DropDownList stops typed text, so SelectedItem is either null or one of the
            // ComboBoxItem objects added by SetupPortComboBox.
            guiPortComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            guiPortComboBox.Enabled = false;
            //Add Button
            m_btnAdd = new Button();
            m_btnAdd.Text = Properties.Resources.AddTitle;
            m_btnAdd.AutoSize = true;
            m_btnAdd.Click += new EventHandler(GUIAddButton_Click);
            // The button click goes to Add, which uses whatever port is currently selected in the
            // combo box.
            m_btnAdd.Enabled = false;
            //TableLayoutPanel
            myTableLayoutPanel = new TableLayoutPanel();
            myTableLayoutPanel.RowCount = 1;
            myTableLayoutPanel.ColumnCount = 3;
            myTableLayoutPanel.AutoSize = true;
            // One row: the label in column 0, the port combo in column 1 and the Add button in
            // column 2.
            myTableLayoutPanel.Controls.Add(guiPortLabel, 0, 0);
            myTableLayoutPanel.Controls.Add(guiPortComboBox, 1, 0);
            myTableLayoutPanel.Controls.Add(m_btnAdd, 2, 0);
            myTableLayoutPanel.Margin = new Padding(15, 15, 15, 15);
            myTableLayoutPanel.Padding = new Padding(15, 15, 15, 15);
            myTableLayoutPanel.Dock = DockStyle.Top;
            Controls.Add(myTableLayoutPanel);
            //ListView
            guiListView = new TabPage_Add.AddPageListView();
            guiImageList = new ImageList();
            guiImageList.ImageSize = new Size(32,32);
            guiListView.LargeImageList = guiImageList;
            guiListView.View = View.LargeIcon;
            guiListView.LabelWrap = true;
            // The list fills the page height minus the port row and a 20 px gap;
            // TabPage_Add_Resize repeats this whenever the page is resized.
            guiListView.Height = Height - myTableLayoutPanel.Height - 20;
            guiListView.Dock = DockStyle.Top;
            guiListView.Margin = new Padding(15, 15, 15, 15);
            guiListView.MultiSelect = false;
            guiListView.HideSelection = false;
            // SelectionIndexChanged rebuilds the port list each time the selection changes.
            guiListView.SelectedIndexChanged += new EventHandler(GUIListView_SelectedIndexChanged);
            // A double-click adds straight away to the default port, without using the Add button.
            guiListView.DoubleClick += new EventHandler(guiListView_DoubleClick);
            Controls.Add(guiListView);            
        }
        #endregion

        #region GUI Events
        /// <summary>
        /// Tab page entered
        /// </summary>
        private void TabPage_Add_Enter(object sender, EventArgs e)
        {
            // Re-queries the device each time the tab is entered, so the list reflects any changes
            // made elsewhere.
            RefreshInformation();
        }
        /// <summary>
        /// User double clicked on ListView, fill the port list and add to the default port
        /// </summary>
        void guiListView_DoubleClick(object sender, EventArgs e)
        {
            // Rebuilds the combo first so Add uses the default port (the first without a device)
            // rather than an earlier manual choice.
            SetupPortComboBox();
            Add();
        }
        /// <summary>
        /// User clicked on the Add Peripheral Button, add to the selected port.
        /// </summary>
        private void GUIAddButton_Click(object sender, EventArgs e)
        {
            Add();
        }
        /// <summary>
        /// Selected item index changed for ListView
        /// </summary>
        private void GUIListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            // This also fires with nothing selected, in which case SetupPortComboBox disables the
            // port controls.
            SetupPortComboBox();
        }       
        /// <summary>
        /// TabPage has been resized
        /// </summary>
        private void TabPage_Add_Resize(object sender, EventArgs e)
        {
            // For example, a 400 px page with a 60 px port row gives the list 400 - 60 - 20 = 320
            // px.
            guiListView.Height = this.Height - myTableLayoutPanel.Height - 20;
        }        
        #endregion

        /// <summary>
        /// Function does the displace to the selected port
        /// and prompts user for further options if needed.
        /// </summary>
        private void Add()
        {
            // Add shows modal dialogs, which keep processing messages, so another click or
            // double-click can call Add again; the flag makes that nested call do nothing.
            if (!m_bCurrentlyAdding)
            {
                m_bCurrentlyAdding = true;
                //Has user selected what port they want to add to?
                if (guiPortComboBox.SelectedItem != null && guiPortComboBox.SelectedItem is ComboBoxItem && (guiPortComboBox.SelectedItem as ComboBoxItem).AddPeripheralInfo is IDsiAddPeripheral)
                {
                    // Starts as Cancel so the displace runs only after an explicit OK, or when no
                    // confirmation is needed.
                    DialogResult dlgResult = DialogResult.Cancel;
                    IDsiAddPeripheral addPeripheral = (guiPortComboBox.SelectedItem as ComboBoxItem).AddPeripheralInfo as IDsiAddPeripheral;
                    //See if we need to prompt user to do something further (ex Add to Dual)
                    if (addPeripheral.ExtraChangesNeeded)
                    {
                        // The peripheral supplies the message describing the extra changes.
                        // Choosing Cancel skips the displace but still refreshes the page below.
                        dlgResult = MessageBoxLocalized.Show(this, addPeripheral.ModificationMessage, Properties.Resources.AddTitle, MessageBoxButtons.OKCancel);
                    }
                    else { dlgResult = DialogResult.OK; }
                    //Do Displace
                    if (dlgResult == DialogResult.OK)
                    {
                        // DoDisplace performs the add on the device. Only a failed ResultInfo is
                        // shown, in a modal ResultInfoForm; success is silent.
                        ResultInfo displaceResult = (DeviceRootNode as IDsiNode).ModuleManagement.DoDisplace(addPeripheral);
                        if (!displaceResult.IsSuccess)
                        {
                            ResultInfoForm resultInfoForm = new ResultInfoForm(displaceResult);
                            resultInfoForm.ShowDialog(this);
                        }
                    }
                    // Runs whether the user confirmed or cancelled. It rebuilds the list, drops
                    // the selection and disables the port controls again.
                    RefreshInformation();
                }
                // Cleared after the dialogs and refresh finish, so later clicks can add again.
                m_bCurrentlyAdding = false;
            }
        }
        /// <summary>
        /// Populate the Port ComboBox
        /// </summary>
        private void SetupPortComboBox()
        {
            // Cleared first so repeated selection changes don't pile up entries from earlier
            // selections.
            guiPortComboBox.Items.Clear();
            // With no selection there is nothing to add, so every port control is disabled and the
            // method exits.
            if (guiListView.SelectedItems.Count == 0)
            {
                guiPortLabel.Enabled = false;
                guiPortComboBox.Items.Clear();
                guiPortComboBox.Enabled = false;
                m_btnAdd.Enabled = false;
                return;
            }
            //Enable / Disable controls
            guiPortLabel.Enabled = true;
            guiPortComboBox.Enabled = true;
            m_btnAdd.Enabled = true;
            //Populate
            if (guiListView.SelectedItems[0].Tag is IDsiAddPeripheralInfo)
            {
                // The Tag was set to this object by RefreshInformation when the item was created.
                IDsiAddPeripheralInfo addPeripheralInfo = guiListView.SelectedItems[0].Tag as IDsiAddPeripheralInfo;
                
                // One combo entry is made for each valid add, labelled with the port number it
                // would use.
                foreach (IDsiAddPeripheral addPeripheral in addPeripheralInfo.ValidAdds)
                {
                    Module currModule;
                    try
                    {
                        // Looks up what currently occupies the target port. If the lookup throws,
                        // the catch below still lists the port, using the bare number.
                        currModule = (DeviceRootNode as IDsiNode).GetPort(addPeripheral.NewPortNumber);
                        string sDevice = string.Empty;
                        if (currModule != null)
                        {
                            IDsiDeviceInfo deviceInfo;
                            // Only a module that carries IDsiDeviceInfo contributes a family name;
                            // otherwise sDevice stays empty.
                            if (currModule.Data_TryGetValue<IDsiDeviceInfo>(out deviceInfo))
                            {
                                sDevice = deviceInfo.FamilyText.Trim();
                            }
                        }
                        if (!String.IsNullOrEmpty(sDevice))
                        {
                            // An occupied port is shown as "3 - <family>", for example. That " - "
                            // separator is what the default-selection loop below looks for.
                            guiPortComboBox.Items.Add(new ComboBoxItem(addPeripheral.NewPortNumber.ToString() + " - " + sDevice, addPeripheral));
                        }
                        else
                        {
                            guiPortComboBox.Items.Add(new ComboBoxItem(addPeripheral.NewPortNumber.ToString(), addPeripheral));
                        }
                    }
                    catch
                    {
                        // The port stays selectable even when its lookup fails, and it counts as
                        // free for the default choice.
                        guiPortComboBox.Items.Add(new ComboBoxItem(addPeripheral.NewPortNumber.ToString(), addPeripheral));
                    }
                }
            }
            else
            {
                // An item without peripheral info can't be added, so the controls are disabled
                // just as when nothing is selected.
                guiPortLabel.Enabled = false;
                guiPortComboBox.Items.Clear();
                guiPortComboBox.Enabled = false;
                m_btnAdd.Enabled = false;
                return;
            }
            //Set default value to be first unassigned port
            if (guiPortComboBox.Items.Count > 0)
            {
                // Falls back to the first entry when every port shows a device.
                int defaultIndex = 0;
                for (int i = 0; i < guiPortComboBox.Items.Count; i++)
                {
                    // The first entry without " - " is a port where no device was found. For
                    // example, with "1 - X", "2" and "3" the default becomes index 1.
                    if (!guiPortComboBox.Items[i].ToString().Contains(" - "))
                    {
                        defaultIndex = i;
                        break;
                    }
                }
                // Setting SelectedIndex here does not re-enter this method, because it is driven
                // by the list view and not the combo box.
                guiPortComboBox.SelectedIndex = defaultIndex;
            }
        }
        /// <summary>
        /// Refresh all information in this tabpage from the device
        /// </summary>
        public void RefreshInformation()
        {
            // The image list is cleared together with the items, so image indexes restart at 0 and
            // match the images added below.
            guiListView.Clear();
            guiImageList.Images.Clear();
            guiPortLabel.Enabled = false;
            guiPortComboBox.Items.Clear();
            guiPortComboBox.Enabled = false;
            m_btnAdd.Enabled = false;
            // Without a node the page stays empty, with all port controls disabled.
            if (m_deviceRootNode == null) { return; }
            // A node that is not an IDsiNode also leaves the page empty.
            if (DeviceRootNode is IDsiNode)
            {
                ResponseMessage<List<IDsiAddPeripheralInfo>> getNewInfo = (DeviceRootNode as IDsiNode).ModuleManagement.GetNewPeripherals();
                // A null ResponseData leaves the list empty; no other part of the response is
                // checked here.
                if (getNewInfo.ResponseData != null)
                {
                    // A SortedDictionary keeps the groups ordered by name under the default string
                    // comparer, so they appear sorted in the view.
                    SortedDictionary<string, ListViewGroup> groupDictionary = new SortedDictionary<string, ListViewGroup>();
                    foreach (IDsiAddPeripheralInfo addPeripheralInfo in getNewInfo.ResponseData)
                    {
                        // Each distinct GroupName gets one group, used both as its key and as its
                        // header.
                        if (!groupDictionary.ContainsKey(addPeripheralInfo.GroupName))
                        {
                            ListViewGroup group = new ListViewGroup(addPeripheralInfo.GroupName, addPeripheralInfo.GroupName);
                            groupDictionary.Add(addPeripheralInfo.GroupName, group);
                        }

                        if (addPeripheralInfo.Image != null)
                        {
                            // The image is scaled to the list's 32x32 icon size.
                            guiImageList.Images.Add(addPeripheralInfo.Image.GetThumbnail(guiImageList.ImageSize));
                        }
                        else { guiImageList.Images.Add(new Bitmap(16, 16)); }
                        // The item uses Count - 1, the image just added; the third peripheral, for
                        // example, gets image index 2. That is why the placeholder above is
                        // needed, to keep one image per item.
                        ListViewItem item = new ListViewItem(addPeripheralInfo.Name, guiImageList.Images.Count - 1);
                        // Groups are shared by name, so every peripheral with the same GroupName
                        // ends up under the same header.
                        item.Group = groupDictionary[addPeripheralInfo.GroupName];
                        item.Tag = addPeripheralInfo;
                        guiListView.Items.Add(item);
                    }
                    //Put group in tree in alphabetical order
                    ListViewGroup[] groupArray = new ListViewGroup[groupDictionary.Count];
                    groupDictionary.Values.CopyTo(groupArray, 0);
                    // Groups are added after their items were assigned, in the dictionary's sorted
                    // order.
                    guiListView.Groups.AddRange(groupArray);
                }
            }
        }

        #region Auto-Generated GUI code 
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // The designer container is disposed only on an explicit Dispose and only if it was
            // created; the base class then releases the control itself.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TabPage_Add));
            this.SuspendLayout();
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.BackColor = System.Drawing.Color.White;
            this.ForeColor = System.Drawing.Color.Black;
            this.Enter += new System.EventHandler(this.TabPage_Add_Enter);
            this.Resize += new System.EventHandler(this.TabPage_Add_Resize);
            this.ResumeLayout(false);

        }

        #endregion
        #endregion
    }
}

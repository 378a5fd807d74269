namespace SELDALOR.ShellInterop
{
    using System;
    using System.Windows.Forms;

    /// <summary>
    /// Page of the CCW preferences (Tools > Options): folders, datalog, recipe, quick start and
    /// communication timeout. CCWPreferencesDialog copies the folder and timeout boxes when the page
    /// is left; the other choices are written as soon as they change.
    /// </summary>
    public class PreferencesCtrl : UserControl
    {
        private readonly CCWPreferencesDialog optionsPage;

        internal TextBox DefaultFolderTextBox;
        internal TextBox CustomPathDlTxt;
        internal TextBox CustomPathRcTxt;
        internal TextBox timeoutTxt;
        internal ComboBox UploadFilesDlCmb;
        internal ComboBox UploadHierarchyDlCmb;
        internal ComboBox UploadFilesRcCmb;
        internal CheckBox ShowQuickStartChk;
        private Label CustomPathDlLbl;
        private Label CustomPathRcLbl;
        private ToolTip toolTip;

        /// <summary>
        /// Builds the page and shows the values of the given options page.
        /// </summary>
        public PreferencesCtrl(CCWPreferencesDialog page)
        {
            optionsPage = page;
            InitializeComponent();

            DefaultFolderTextBox.Text = page.DefaultProjectFolder;
            CustomPathDlTxt.Text = page.DatalogFolderPath;
            CustomPathRcTxt.Text = page.RecipeFolderPath;
            // NewEnabledCombo lists the True item first, so index 0 means upload to the project
            // and index 1 means do not.
            UploadFilesDlCmb.SelectedIndex = page.UploadDatalogFilesToProject ? 0 : 1;
            UploadFilesRcCmb.SelectedIndex = page.UploadReceipeFilesToProject ? 0 : 1;
            UploadHierarchyDlCmb.SelectedItem = page.DatalogfolderHierarchy;
            // A stored hierarchy that matches no item leaves the index at -1, so the first item is
            // chosen.
            if (UploadHierarchyDlCmb.SelectedIndex < 0)
            {
                UploadHierarchyDlCmb.SelectedIndex = 0;
            }
            ShowQuickStartChk.Checked = page.ShowQuickStart;
            timeoutTxt.Text = page.CommunicationTimeout.ToString();
            UpdateCustomPathVisibility();

            // The handlers are attached only after the initial values are set, so filling the page
            // writes nothing back to the options page.
            UploadFilesDlCmb.SelectedIndexChanged += OnUploadFilesDlChanged;
            UploadFilesRcCmb.SelectedIndexChanged += OnUploadFilesRcChanged;
            UploadHierarchyDlCmb.SelectedIndexChanged += OnUploadHierarchyDlChanged;
            ShowQuickStartChk.CheckedChanged += OnShowQuickStartChanged;
        }

        private void OnUploadFilesDlChanged(object sender, EventArgs e)
        {
            optionsPage.UploadDatalogFilesToProject = UploadFilesDlCmb.SelectedIndex == 0;
            UpdateCustomPathVisibility();
        }

        private void OnUploadFilesRcChanged(object sender, EventArgs e)
        {
            optionsPage.UploadReceipeFilesToProject = UploadFilesRcCmb.SelectedIndex == 0;
            UpdateCustomPathVisibility();
        }

        private void OnUploadHierarchyDlChanged(object sender, EventArgs e)
        {
            // The items are resource strings, so the stored value is the displayed text of the
            // chosen item.
            optionsPage.DatalogfolderHierarchy = (string)UploadHierarchyDlCmb.SelectedItem;
        }

        private void OnShowQuickStartChanged(object sender, EventArgs e)
        {
            optionsPage.ShowQuickStart = ShowQuickStartChk.Checked;
        }

        /// <summary>
        /// Files uploaded to the project go to the project folder, so the custom path is only
        /// offered when uploading to the project is disabled.
        /// </summary>
        private void UpdateCustomPathVisibility()
        {
            // Index 0 is the True item, so each custom path row shows only when False is chosen.
            CustomPathDlLbl.Visible = CustomPathDlTxt.Visible = UploadFilesDlCmb.SelectedIndex != 0;
            CustomPathRcLbl.Visible = CustomPathRcTxt.Visible = UploadFilesRcCmb.SelectedIndex != 0;
        }

        /// <summary>
        /// AddRow has already raised RowCount, so the row it just filled is RowCount - 1, and
        /// GetControlFromPosition(0, RowCount - 1) fetches that row's caption label for the
        /// visibility toggles.
        /// </summary>
        private void InitializeComponent()
        {
            toolTip = new ToolTip();
            var layout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, AutoScroll = true };
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));

            AddHeader(layout, PreferencesDialogResources.PreferencesFolders);
            DefaultFolderTextBox = AddRow(layout, PreferencesDialogResources.PreferencesDefaultFolder, NewPathBox("DefaultFolderTextBox"));

            AddHeader(layout, PreferencesDialogResources.PreferencesDatalog);
            UploadFilesDlCmb = AddRow(layout, PreferencesDialogResources.PreferencesUploadFileCaption, NewEnabledCombo("UploadFilesDlCmb"));
            toolTip.SetToolTip(UploadFilesDlCmb, PreferencesDialogResources.UploadFilesToProjectComboboxTooltip);
            UploadHierarchyDlCmb = AddRow(layout, PreferencesDialogResources.PreferencesFolderHierarchy, NewCombo("UploadHierarchyDlCmb",
                PreferencesDialogResources.PreferencesHierarchyPreserve, PreferencesDialogResources.PreferencesHierarchySingleen));
            toolTip.SetToolTip(UploadHierarchyDlCmb, PreferencesDialogResources.UploadHierarchyDlCmbToolTip);
            CustomPathDlTxt = AddRow(layout, PreferencesDialogResources.PreferencesCustomPath, NewPathBox("CustomPathDlTxt"));
            CustomPathDlLbl = (Label)layout.GetControlFromPosition(0, layout.RowCount - 1);
            toolTip.SetToolTip(CustomPathDlTxt, PreferencesDialogResources.PreferencesCustomPathDatalogToolTip);

            AddHeader(layout, PreferencesDialogResources.PreferencesRecipe);
            UploadFilesRcCmb = AddRow(layout, PreferencesDialogResources.PreferencesUploadFileCaption, NewEnabledCombo("UploadFilesRcCmb"));
            toolTip.SetToolTip(UploadFilesRcCmb, PreferencesDialogResources.UploadFilesToProjectComboboxTooltip);
            CustomPathRcTxt = AddRow(layout, PreferencesDialogResources.PreferencesCustomPath, NewPathBox("CustomPathRcTxt"));
            CustomPathRcLbl = (Label)layout.GetControlFromPosition(0, layout.RowCount - 1);
            toolTip.SetToolTip(CustomPathRcTxt, PreferencesDialogResources.PreferencesCustomPathRecipeToolTip);

            AddHeader(layout, PreferencesDialogResources.PreferencesShowQuickStartCaption);
            ShowQuickStartChk = AddRow(layout, string.Empty, new CheckBox { Name = "ShowQuickStartChk", Text = PreferencesDialogResources.PreferencesShowQuickStart, AutoSize = true });

            AddHeader(layout, PreferencesDialogResources.PreferencesCommunicationHeader);
            timeoutTxt = AddRow(layout, PreferencesDialogResources.PreferencesTimeout, new TextBox { Name = "timeoutTxt", Width = 80 });
            AddRow(layout, string.Empty, new Label { Text = PreferencesDialogResources.MillisecondLabel + "  " + PreferencesDialogResources.CommunicationTimeoutRange, AutoSize = true });

            Controls.Add(layout);
            Size = new System.Drawing.Size(420, 330);
        }

        /// <summary>
        /// The header spans both columns. RowCount grows after the add so that the next row lands
        /// below it.
        /// </summary>
        private static void AddHeader(TableLayoutPanel layout, string text)
        {
            var header = new Label { Text = text, AutoSize = true, Font = new System.Drawing.Font(Control.DefaultFont, System.Drawing.FontStyle.Bold) };
            layout.Controls.Add(header, 0, layout.RowCount);
            layout.SetColumnSpan(header, 2);
            layout.RowCount++;
        }

        /// <summary>
        /// The caption goes in column 0 and the control in column 1. The control is returned so the
        /// caller can keep it in a field.
        /// </summary>
        private static T AddRow<T>(TableLayoutPanel layout, string caption, T control) where T : Control
        {
            layout.Controls.Add(new Label { Text = caption, AutoSize = true, Anchor = AnchorStyles.Left }, 0, layout.RowCount);
            layout.Controls.Add(control, 1, layout.RowCount);
            layout.RowCount++;
            return control;
        }

        private static TextBox NewPathBox(string name)
        {
            return new TextBox { Name = name, Anchor = AnchorStyles.Left | AnchorStyles.Right };
        }

        private static ComboBox NewEnabledCombo(string name)
        {
            return NewCombo(name, PreferencesDialogResources.PreferencesCtrlTrue, PreferencesDialogResources.PreferencesCtrlFalse);
        }

        private static ComboBox NewCombo(string name, params string[] items)
        {
            // DropDownList allows no typed text, so only the listed items can be chosen and the
            // index-based reads stay valid.
            var combo = new ComboBox { Name = name, DropDownStyle = ComboBoxStyle.DropDownList };
            combo.Items.AddRange(items);
            return combo;
        }
    }
}

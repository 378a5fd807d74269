/*
 * Edits one recipe inside a Visual Studio tool window: its name, file name and status tag, and a
 * grid of ingredients with one extra column per dataset, all held by a VM.RecipeEditorVM view
 * model. The constructor subscribes to shell selection events, locale and tag-list events, and
 * project-organizer closed and saved events. Locale and tag-list changes only set flags, which are
 * acted on when a RecipeToolWindow frame becomes active. InitializeEditor must run before any
 * other member that reads _viewModel. Button handlers and the clipboard commands change the view
 * model and then recompute which buttons are enabled through UIDataSet and UIIngredient.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio;
using JALROTIX.PVcBridgePackage.Interfaces.PVcEventPublisher;
using JALROTIX.PVcBridgePackage.Interfaces;
using JALROTIX.PVcPrjOrgPackage.Interfaces;
using JALROTIX.PVcRecipePackage.EditableHeader;
using System.Reflection;
using System.Linq;

namespace JALROTIX.PVcRecipePackage
{
    public partial class RecipeControl : UserControl, IVsSelectionEvents
    {
        /// <summary>
        /// Set by the locale event or by InvalidateText(false). Cleared only after RefreshText has
        /// run, either in InvalidateText(true) or when a RecipeToolWindow frame becomes active in
        /// OnElementValueChanged.
        /// </summary>
        private bool m_AppLanguageTextChanged = false;
        /// <summary>
        /// Set by the tag-list event and cleared by OnElementValueChanged after RefreshTagName has
        /// run, so tag names are reloaded only when the window is activated.
        /// </summary>
        private bool m_TagListChanged = false;
        /// <summary>
        /// Null until InitializeEditor creates it. The button handlers and the
        /// Can/Cut/Copy/Paste/Delete/SelectAll members all dereference it, so they assume
        /// InitializeEditor has already run.
        /// </summary>
        public VM.RecipeEditorVM _viewModel = null;

        /// <summary>
        /// Constructor
        /// </summary>
        public RecipeControl()
        {
            InitializeComponent();

            #region hock app events
            // hock app selection changed
            IVsMonitorSelection appSelection = Package.GetGlobalService(typeof(SVsShellMonitorSelection)) as IVsMonitorSelection;
            // The selection monitor is fetched with an as-cast, so registration is skipped when
            // the service is absent. When present, this control receives IVsSelectionEvents, which
            // drive the deferred refresh in OnElementValueChanged.
            if (appSelection != null)
            {
                uint key;
                appSelection.AdviseSelectionEvents(this, out key);
            }

            // hock app language text changed
            IPVcEventPublisher appEventPublisher = Package.GetGlobalService(typeof(SPVcBridgeServices)) as IPVcEventPublisher;
            // The bridge service is cast to IPVcEventPublisher. Both handlers it registers only
            // set flags and do no UI work at event time.
            if(appEventPublisher != null)
            {
                EventHandler<EventArgs> appLanguageCB = new EventHandler<EventArgs>(
                    this.OnAppLanguageTextChanged);
                appEventPublisher.SubscribePVcLocaleManagerEvent<EventArgs>(
                    PVcLocaleManagerEventType.PVcLeomaticLocaleChanged, appLanguageCB);

                EventHandler<EventArgs> tagListCB = new EventHandler<EventArgs>(
                    this.OnTagListChanged);
                appEventPublisher.SubscribePVcTagManagerEvent<EventArgs>(
                    PVcTagManagerEventType.TagListChanged, tagListCB);
            }

            // hock project organizer closed && saved
            IPVcPrjOrgService prjOrgService = Package.GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
            // Closing and saving the project organizer both route to CleanupDirtyGridData, so an
            // unfinished grid edit is dropped in either case.
            if (prjOrgService != null)
            {
                EventHandler<EventArgs> PjoClosedCB = new EventHandler<EventArgs>(
                    this.OnApplicationClosed);
                EventHandler<EventArgs> PjoSavedCB = new EventHandler<EventArgs>(
                    this.OnApplicationSaved);
                prjOrgService.SubscribePVcProjectOrganizerEvent<EventArgs>(PVcProjectOrganizerEventType.PVcProjectOrganizerClosed, PjoClosedCB);
                prjOrgService.SubscribePVcProjectOrganizerEvent<EventArgs>(PVcProjectOrganizerEventType.PVcProjectOrganizerSaved, PjoSavedCB);
            }

            #endregion
        }

        private void OnApplicationClosed(object sender, EventArgs args)
        {
            this.CleanupDirtyGridData();
        }

        private void OnApplicationSaved(object sender, EventArgs args)
        {
            this.CleanupDirtyGridData();
        }

        private void CleanupDirtyGridData()
        {
            // CancelEdit reverts the current cell to its last committed value, and EndEdit then
            // leaves edit mode. Together they discard typed-but-uncommitted text instead of
            // pushing it into the bound ingredient.
            if (this._ingredientGridView.IsCurrentCellDirty == true)
            {
                this._ingredientGridView.CancelEdit();
                this._ingredientGridView.EndEdit();
            }
        }

        [System.Security.Permissions.UIPermission(System.
            Security.Permissions.SecurityAction.LinkDemand, Window = System.Security.Permissions.UIPermissionWindow.AllWindows)]
        protected override bool ProcessDialogChar(char charCode)
        {
            // A space is never offered to ProcessMnemonic. It goes straight to the base
            // implementation, as does any other character that no mnemonic claims.
            if (charCode != ' ' && this.ProcessMnemonic(charCode))
            {
                return true;
            }

            return base.ProcessDialogChar(charCode);
        }

        protected override bool CanEnableIme
        {
            get
            {
                // Returning true lets an input method editor be active for the text boxes and grid
                // in this control.
                return true;
            }
        }

        #region public methods

        public void InitializeEditor()
        {
            // The order matters. SetupIngreGrid binds the grid to the view model's
            // IngredientSource and calls Columns.Clear, so the view model must exist first, and
            // AddDSColumns must come after the grid setup or its columns would be wiped.
            this._viewModel = new VM.RecipeEditorVM();
            this._viewModel.InitRuntimeService();
            this._viewModel.InitRecipeInfo();
            SetupIngreGrid();
            SetupRecipePropBinding();
            // With a recipe, the dataset columns are added after the five fixed columns, so
            // dataset columns always start at index 5. Without a recipe, the ingredient panel is
            // hidden and no dataset columns are added.
            if (this._viewModel.HasRecipe == true)
            {
                UIWithRecipe();
                this.AddDSColumns();
            }
            else
            {
                UIWithoutRecipe();
            }
            UIDataSet();
            UIIngredient();
        }

        private void AddDSColumns()
        {
            VM.DataSetDispInfo[] dispInfos = this._viewModel.DataSetDispInfo;
            // Only datasets marked InUse get a column. Each one is appended in the order the view
            // model lists them.
            foreach (VM.DataSetDispInfo info in dispInfos)
            {
                if (info.InUse == true)
                {
                    this.InsertDSColumn(info);
                }
            }
        }

        private void UIWithRecipe()
        {
            this._btnCreateRec.Enabled = false;
            this._btnDeleteRec.Enabled = true;
            // Showing the ingredient panel and enabling the recipe fields is the state that
            // UIWithoutRecipe reverses. Create and Delete are mutually exclusive.
            this._panelIngre.Enabled = true;
            this._panelIngre.Visible = true;
            this._panelRecipe.Enabled = true;
        }

        private void UIWithoutRecipe()
        {
            this._btnCreateRec.Enabled = true;
            this._btnDeleteRec.Enabled = false;
            this._panelIngre.Enabled = false;
            this._panelIngre.Visible = false;
            this._panelRecipe.Enabled = false;
            // The recipe text boxes are blanked so that no values from the previous recipe show
            // while the fields are disabled.
            this._txtbxRecFileName.Text = string.Empty;
            this._txtbxRecName.Text = string.Empty;
        }

        private void UIDataSet()
        {
            int count = this._viewModel.DataSetCount();
            // Add is disabled only when the count equals kDSLimit. Delete is disabled when exactly
            // one dataset is left, so the last dataset cannot be removed from the UI. For example,
            // a count of 1 enables Add and disables Delete.
            if (count == VM.RecipeEditorVM.kDSLimit)
            {
                this._btnAddDS.Enabled = false;
            }
            else
            {
                this._btnAddDS.Enabled = true;
            }
            if (count == 1)
            {
                this._btnDelDS.Enabled = false;
            }
            else
            {
                this._btnDelDS.Enabled = true;
            }
        }

        private void UIIngredient()
        {
            int count = this._viewModel.IngredientCount();
            // The ingredient count is compared against the same kDSLimit constant used for
            // datasets. A count of 1 disables Delete, matching CanCut, which also requires more
            // than one ingredient.
            if (count == VM.RecipeEditorVM.kDSLimit)
            {
                this._btnAddIngre.Enabled = false;
            }
            else
            {
                this._btnAddIngre.Enabled = true;
            }
            if (count == 1)
            {
                this._btnDelIngre.Enabled = false;
            }
            else
            {
                this._btnDelIngre.Enabled = true;
            }
        }

        private void _btnCreateRec_Click(object sender, EventArgs e)
        {
            // The UI is switched to the recipe state before CreateRecipe runs. Dataset columns and
            // button states are then rebuilt from the new recipe's view model data.
            UIWithRecipe();
            this._viewModel.CreateRecipe();
            this.AddDSColumns();
            this.UIDataSet();
            this.UIIngredient();
        }

        private void _btnDeleteRec_Click(object sender, EventArgs e)
        {
            DialogResult dialogResult = MessageBox.Show(PVcRecipePkgStrRes.RecipeDeleteConfirm, PVcRecipePkgStrRes.Confirm, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if(dialogResult == DialogResult.Yes)
            {
                UIWithoutRecipe();

                int columnCount = this._ingredientGridView.Columns.Count;
                // Columns are walked from last to first so that RemoveAt does not shift the
                // columns still to be visited. For example, with 7 columns, index 6 is checked
                // first. The fixed columns (Name, TagName, DataType, MinValue, MaxValue) do not
                // start with DATASET and are kept.
                for (int i = columnCount; i > 0; i--)
                {
                    string colName = this._ingredientGridView.Columns[i - 1].Name;
                    if (colName.StartsWith("DATASET") == true)
                    {
                        this._ingredientGridView.Columns.RemoveAt(i - 1);
                    }
                }

                // The grid columns are removed before the view model deletes the recipe, so no
                // column remains bound to a dataset property of the deleted recipe.
                _viewModel.DeleteRecipe();
            }
        }

        private void _btnAddIngre_Click(object sender, EventArgs e)
        {
            this._viewModel.AddIngredient();
            // The Add button may become disabled here once the ingredient count reaches kDSLimit.
            UIIngredient();
        }

        private void _btnDelIngre_Click(object sender, EventArgs e)
        {
            DialogResult dialogResult = MessageBox.Show(PVcRecipePkgStrRes.IngredDeleteConfirm, PVcRecipePkgStrRes.Confirm, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if(dialogResult == DialogResult.Yes)
            {
                // Deleting needs a Yes from the user. Keyboard Delete routes through the same
                // prompt, while Cut deletes without asking.
                deleteSelectedIngres();
            }
        }

        public void deleteSelectedIngres()
        {
            // Collects the bound VMIngredient of each selected row and hands them to the view
            // model in one call.
            List<VM.VMIngredient> deletedIngredients = new List<VM.VMIngredient>();

            DataGridViewSelectedRowCollection selectedRows = this._ingredientGridView.SelectedRows;
            bool deletingAllRows = false;
            int rowCount = this._ingredientGridView.RowCount;
            // All rows count as selected when the selected count equals the grid's row count.
            if(rowCount == selectedRows.Count)
            {
                deletingAllRows = true;
            }

            for (int i = 0; i < selectedRows.Count; i++ )
            {
                DataGridViewRow row = selectedRows[i];
                VM.VMIngredient ingredient = (VM.VMIngredient)(row.DataBoundItem);
                int ingreIdx = row.Index;
                // When every row is selected, the ingredient at index 0 is left out. For example,
                // with 3 rows all selected, only rows 1 and 2 go to DeleteIngredients and one
                // ingredient remains. Otherwise row 0 is deleted like any other row.
                if (ingreIdx == 0)
                {
                    //row at index 0 will be replaced by the row at index 1 in binding source
                    //no need to delete that row
                    //index 1 need to interpret as index 0 try to delete

                    //row at index 0 will be replaced by the row at index 1,
                    //index 1 need to interpret as index 0 try to delete,
                    //it cannot be deleted (blank row is hidden)
                    //if deleting all rows, eventually a blank row will be deleted,
                    //need to handle this situation

                    //if deleting all rows including row 0, eventually a blank row
                    //will be deleted, need to address this situation
                    if (deletingAllRows == false)
                    {
                        deletedIngredients.Add(ingredient);
                    }
                }
                else
                {
                    deletedIngredients.Add(ingredient);
                }
            }

            // After the view model drops the ingredients, the Add and Delete buttons are
            // re-evaluated against the new count.
            this._viewModel.DeleteIngredients(deletedIngredients);

            UIIngredient();
        }

        private void _btnAddDS_Click(object sender, EventArgs e)
        {
            // AddDataset returns the display info of the new dataset. Its column is appended at
            // the end of the grid, after any existing dataset columns.
            VM.DataSetDispInfo startupDispInfo = this._viewModel.AddDataset();
            this.InsertDSColumn(startupDispInfo); 

            UIDataSet();
        }

        private void InsertDSColumn(VM.DataSetDispInfo dispInfo)
        {
            // An editable-header column lets the user rename a dataset in the header. Such edits
            // arrive in _ingredientGridView_CellValueChanged with a row index of -1.
            DataGridViewEditableTextBoxColumn DSColumn = new DataGridViewEditableTextBoxColumn();

            // SortMode is set before the column is added. The grid may be in ColumnHeaderSelect
            // mode, and DataGridView rejects adding a column with Automatic sort mode in that
            // mode.
            DSColumn.SortMode = DataGridViewColumnSortMode.Programmatic;
            // Name and DataPropertyName both use the dataset's internal name. That name is the key
            // for cell binding and for DelDataset, SetDatasetName and RefreshText. HeaderText
            // carries only the display name.
            DSColumn.Name = dispInfo.Name;
            DSColumn.HeaderText = dispInfo.DisplayName;
            DSColumn.DataPropertyName = dispInfo.Name;
            this._ingredientGridView.Columns.Add(DSColumn);
        }

        private void _btnDelDS_Click(object sender, EventArgs e)
        {
            DataGridViewSelectedColumnCollection selectedColumns = this._ingredientGridView.SelectedColumns;

            // Columns at index 0 to 4 are the fixed ingredient columns, so they are subtracted
            // from the count. What remains is the number of selected dataset columns.
            int dataNameCount = selectedColumns.Count;
            foreach(DataGridViewColumn column in selectedColumns)
            {
                if(column.Index < 5)
                {
                    dataNameCount--;
                }
            }
            
            bool deleteAll = false;

            // deleteAll means every dataset column is selected.
            if(dataNameCount == this._viewModel.DataSetCount())
            {
                deleteAll = true;
            }

            if(dataNameCount > 0)
            {
                // The prompt appears only if at least one dataset column is selected and more than
                // one dataset exists. When a single dataset is left, nothing would be removed, so
                // no prompt is needed.
                if(this._viewModel.DataSetCount() > 1)
                {
                    DialogResult dialogResult = MessageBox.Show(PVcRecipePkgStrRes.DatasetDeleteConfirm, PVcRecipePkgStrRes.Confirm, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                    if(dialogResult == DialogResult.No)
                    {
                        return;
                    }
                }
            }

            foreach(DataGridViewColumn column in selectedColumns)
            {
                // Each selected dataset column is removed from the view model first, then from the
                // grid. When every dataset is selected, the column at index 5 is kept. For
                // example, with datasets at 5, 6 and 7 all selected, 6 and 7 are removed and 5
                // survives. With 5 and 6 selected out of three, both are removed.
                if(column.Index >= 5)
                {
                    if(column.Index == 5)
                    {
                        if(deleteAll == false)
                        {
                            this._viewModel.DelDataset(column.Name);
                            this._ingredientGridView.Columns.Remove(column);
                        }
                    }
                    else
                    {
                        this._viewModel.DelDataset(column.Name);
                        this._ingredientGridView.Columns.Remove(column);
                    }
                }
            }

            // Button states are recomputed from the view model's new dataset count.
            this.UIDataSet();
        }

        private void SetupIngreGrid()
        {
            try
            {
                //force select row, not cell, need to disable cell selection
                this._ingredientGridView.SelectionMode = DataGridViewSelectionMode.RowHeaderSelect;

                this._ingredientGridView.Columns.Clear();
                this._ingredientGridView.Rows.Clear();
                this._ingredientGridView.AllowUserToAddRows = false;
                this._ingredientGridView.AllowUserToDeleteRows = false;
                this._ingredientGridView.AllowUserToResizeRows = false;
                // Columns are defined by hand. Each DataPropertyName names the VMIngredient
                // property that its cells read and write through IngredientSource.
                this._ingredientGridView.AutoGenerateColumns = false;
                this._ingredientGridView.DataSource = this._viewModel.IngredientSource;

                int colIdx = 0;

                DataGridViewTextBoxColumn ingredName = new DataGridViewTextBoxColumn();
                // Typed ingredient names are limited to 31 characters by the grid editor.
                ingredName.MaxInputLength = 31;
                ingredName.Name = "Name";
                ingredName.HeaderText = PVcRecipePkgStrRes.Ingredient;
                colIdx = this._ingredientGridView.Columns.Add(ingredName);
                this._ingredientGridView.Columns[colIdx].DataPropertyName = "Name";
                this._ingredientGridView.Columns[colIdx].SortMode = DataGridViewColumnSortMode.Programmatic;
                this._ingredientGridView.Columns[colIdx].Frozen = true;

                //dropdown textbox
                JALROTIX.PVcTagEditorPackage.DropTextBoxColumn tagNameDrop = new JALROTIX.PVcTagEditorPackage.DropTextBoxColumn();
                tagNameDrop.Name = "TagName";
                tagNameDrop.DataPropertyName = "TagName";
                tagNameDrop.HeaderText = PVcRecipePkgStrRes.TagName;
                tagNameDrop.DropDownStyle = ComboBoxStyle.DropDown;
                // The tag drop-down offers the same AvailableStatusTags list as the status combo
                // box. DropDown style still allows free text.
                tagNameDrop.Items = this._viewModel.AvailableStatusTags;
                colIdx = this._ingredientGridView.Columns.Add(tagNameDrop);

                DataGridViewComboBoxColumn DataTypeCB = new DataGridViewComboBoxColumn();
                // The drop-down button is drawn only in the current cell. Choices come from the
                // view model's DataTypes list.
                DataTypeCB.DisplayStyleForCurrentCellOnly = true;
                DataTypeCB.DataSource = this._viewModel.DataTypes;
                DataTypeCB.DataPropertyName = "DataType";
                DataTypeCB.Name = "DataType";
                DataTypeCB.HeaderText = PVcRecipePkgStrRes.DataType;
                colIdx = this._ingredientGridView.Columns.Add(DataTypeCB);
                // Freezing a column also freezes every column to its left. Name, TagName and
                // DataType therefore stay in view while dataset columns scroll.
                this._ingredientGridView.Columns[colIdx].Frozen = true;
                this._ingredientGridView.Columns[colIdx].SortMode = DataGridViewColumnSortMode.Programmatic;

                // Columns.Add(name, header) creates a text column with Automatic sort mode, which
                // the next lines change to Programmatic. CellFormatting relies on the names
                // MinValue and MaxValue.
                colIdx = this._ingredientGridView.Columns.Add("MinValue", PVcRecipePkgStrRes.MinValue);
                this._ingredientGridView.Columns[colIdx].DataPropertyName = "MinValue";
                this._ingredientGridView.Columns[colIdx].SortMode = DataGridViewColumnSortMode.Programmatic;

                colIdx = this._ingredientGridView.Columns.Add("MaxValue", PVcRecipePkgStrRes.MaxValue);
                this._ingredientGridView.Columns[colIdx].DataPropertyName = "MaxValue";
                this._ingredientGridView.Columns[colIdx].SortMode = DataGridViewColumnSortMode.Programmatic;

                // The grid starts in column-selection mode so that clicking a dataset header
                // selects the column for _btnDelDS_Click. MouseDown switches between the two
                // selection modes afterwards.
                this._ingredientGridView.SelectionMode = DataGridViewSelectionMode.ColumnHeaderSelect;
            }
            catch(Exception )
            {
            }
        }

        private void SetupRecipePropBinding()
        {
            //recipe name
            this._txtbxRecName.DataBindings.Clear();
            // A binding is built with formatting enabled, so parse or setter errors are reported
            // through BindingComplete instead of being thrown. OnPropertyChanged writes every
            // keystroke into the view model. Clearing the bindings first keeps a repeated
            // InitializeEditor from adding a second binding to Text, which DataBindings rejects.
            Binding ReciName_binding = new Binding("Text", this._viewModel, "RecipeName", true, DataSourceUpdateMode.OnPropertyChanged);
            this._txtbxRecName.DataBindings.Add(ReciName_binding);
            ReciName_binding.BindingComplete += new BindingCompleteEventHandler(this.ReciName_binding_BindingComplete);

            //recipe file name
            this._txtbxRecFileName.DataBindings.Clear();
            Binding FileName_binding = new Binding("Text", this._viewModel, "RecipeFileName", true, DataSourceUpdateMode.OnPropertyChanged);
            this._txtbxRecFileName.DataBindings.Add(FileName_binding);
            FileName_binding.BindingComplete += new BindingCompleteEventHandler(this.FileName_binding_BindingComplete);

            //status
            this._cbBoxStatusTag.Items.Clear();
            // The combo box items are the status tags known at this moment. OnElementValueChanged
            // rebuilds them each time the tool window is activated.
            this._cbBoxStatusTag.Items.AddRange(this._viewModel.AvailableStatusTags.ToArray());

            this._cbBoxStatusTag.DataBindings.Clear();
            Binding TagStatus_binding = new Binding("Text", this._viewModel, "RecipeStatusTag", true, DataSourceUpdateMode.OnPropertyChanged);
            this._cbBoxStatusTag.DataBindings.Add(TagStatus_binding);
        }

        void ReciName_binding_BindingComplete(object sender, BindingCompleteEventArgs e)
        {
            //If successful, clear out the error glyph. 
            if (e.BindingCompleteState != BindingCompleteState.Success)
            {
                // Any state other than Success shows the binding's ErrorText beside the text box.
                // Passing an empty string on success clears the error icon.
                this._errorProviderReciName.SetError(this._txtbxRecName, e.ErrorText);
            }
            else
            {
                this._errorProviderReciName.SetError(this._txtbxRecName, "");
            }
        }

        private void _txtbxRecName_Leave(object sender, EventArgs e)
        {
            // On leaving the box, the text is reset to what the view model holds. If the setter
            // rejected or changed the typed name, the box shows the stored value.
            this._txtbxRecName.Text = this._viewModel.RecipeName;
        }

        void FileName_binding_BindingComplete(object sender, BindingCompleteEventArgs e)
        {
            //If successful, clear out the error glyph. 
            if (e.BindingCompleteState != BindingCompleteState.Success)
            {
                // Mirrors the recipe-name handler for the file-name text box and its own error
                // provider.
                this._errorProviderFileName.SetError(this._txtbxRecFileName, e.ErrorText);
            }
            else
            {
                this._errorProviderFileName.SetError(this._txtbxRecFileName, "");
            }
        }

        private void _txtbxRecFileName_Leave(object sender, EventArgs e)
        {
            // Resets the file-name box to the view model's value on leave, as the recipe-name box
            // does.
            this._txtbxRecFileName.Text = this._viewModel.RecipeFileName;
        }
        #endregion public methods

        private void _ingredientGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            int rowIdx = e.RowIndex;
            // Only header edits (row index -1) are handled here. Ordinary cell edits reach the
            // view model through data binding.
            if(rowIdx == -1)
            {
                int colIdx = e.ColumnIndex;
                string colName = this._ingredientGridView.Columns[colIdx].Name;
                string newDisplayName = this._ingredientGridView.Columns[colIdx].HeaderText;
                string errorMessage = string.Empty;
                // The column Name is the stable dataset key. HeaderText holds the name the user
                // just typed.
                bool success = this._viewModel.SetDatasetName(colName, 
                    newDisplayName, out errorMessage);
                if(success == false)
                {
                    VM.DataSetDispInfo[] dispInfos = this._viewModel.DataSetDispInfo;
                    IEnumerable<VM.DataSetDispInfo> infos = dispInfos.Where(element => element.Name == colName);
                    // The old display name comes from the view model's entry whose Name matches
                    // this column. First() requires that such an entry exists.
                    string previousDisplayName = infos.First().DisplayName;
                    // the message box changes focus, which raises this event again;
                    // unregister the handler while showing the message and restoring
                    // the previous header text, then register it again
                    this._ingredientGridView.CellValueChanged -= new DataGridViewCellEventHandler(this._ingredientGridView_CellValueChanged);
                    MessageBox.Show(errorMessage, PVcRecipePkgStrRes.Warning, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    this._ingredientGridView.Columns[colIdx].HeaderText = previousDisplayName;
                    this._ingredientGridView.CellValueChanged += new DataGridViewCellEventHandler(this._ingredientGridView_CellValueChanged);
                }
            }
        }

        private void _ingredientGridView_MouseDown(object sender, MouseEventArgs e)
        {
            DataGridView.HitTestInfo hitTest = this._ingredientGridView.HitTest(e.X, e.Y);
            // A click on a row header (column -1, row 0 or more) switches to row selection, used
            // for ingredient delete and copy. A click on a column header (row -1) switches to
            // column selection, used for dataset deletion. The mode is assigned only when it
            // differs.
            if((hitTest.ColumnIndex == -1) && (hitTest.RowIndex >= 0))
            {
                if(this._ingredientGridView.SelectionMode != DataGridViewSelectionMode.RowHeaderSelect)
                {
                    this._ingredientGridView.SelectionMode = DataGridViewSelectionMode.RowHeaderSelect;
                }
            }
            else if((hitTest.RowIndex == -1) && (hitTest.ColumnIndex >= 0))
            {
                if(this._ingredientGridView.SelectionMode != DataGridViewSelectionMode.ColumnHeaderSelect)
                {
                    this._ingredientGridView.SelectionMode = DataGridViewSelectionMode.ColumnHeaderSelect;
                }
            }
        }

        private void _ingredientGridView_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            DataGridViewCell cell = this._ingredientGridView.CurrentCell;

            // Only the two drop-down columns are committed at once. The picked tag or data type
            // then reaches the bound ingredient without the user leaving the cell, and the
            // MinValue/MaxValue formatting, which reads the DataType cell, sees the new type.
            if(this._ingredientGridView.Columns[cell.ColumnIndex].Name == "TagName" 
                || this._ingredientGridView.Columns[cell.ColumnIndex].Name == "DataType")
            {
                if(this._ingredientGridView.IsCurrentCellDirty == true)
                {
                    this._ingredientGridView.CommitEdit(DataGridViewDataErrorContexts.Commit);
                }
            }
        }

        private void _ingredientGridView_CellFormatting(object sender, 
            DataGridViewCellFormattingEventArgs e)
        {
            int rowIdx = e.RowIndex;
            int colIdx = e.ColumnIndex;
            // Header cells (negative indexes) are skipped. Only MinValue and MaxValue data cells
            // are affected.
            if((rowIdx >= 0) && (colIdx >= 0))
            {
                string columnName = this._ingredientGridView.Columns[colIdx].Name;
                if(columnName == "MinValue" || columnName == "MaxValue")
                {
                    DataGridViewCell cell = this._ingredientGridView.Rows[rowIdx].Cells[colIdx];
                    // The DataType cell value of the same row decides the result. The value is
                    // cast to string.
                    string type = (string)this._ingredientGridView.Rows[rowIdx].Cells["DataType"].Value;
                    // For a String row, the limit cells are locked, grayed and shown blank.
                    // FormattingApplied stops further formatting. Only the displayed value is
                    // blanked, and the bound MinValue and MaxValue are left as they are. Other
                    // types unlock the cell and restore the default back color.
                    if(type == "String")
                    {
                        cell.ReadOnly = true;
                        cell.Style.BackColor = Color.LightGray;
                        e.Value = string.Empty;
                        e.FormattingApplied = true;
                    }
                    else
                    {
                        cell.ReadOnly = false;
                        cell.Style.BackColor = Color.Empty;
                    }
                }
            }
        }

        private void OnAppLanguageTextChanged(object sender, EventArgs args)
        {
            // Only marks text as stale. The refresh happens later on window activation or through
            // InvalidateText(true).
            m_AppLanguageTextChanged = true;
        }

        private void OnTagListChanged(object sender, EventArgs args)
        {
            m_TagListChanged = true;
        }

        #region InvalidateText
        public void InvalidateText(bool refresh)
        {
            // With false, the refresh is deferred by setting the flag. With true, it runs now and
            // the flag is cleared because nothing is pending.
            if(refresh == false)
            {
                m_AppLanguageTextChanged = true;
            }
            else
            {
                this.RefreshText();
                m_AppLanguageTextChanged = false;
            }
        }

        /// <summary>
        /// Refresh text by InvalidateText Call
        /// called by ToolWindow when activate frame.
        /// </summary>
        private void RefreshText()
        {
            // The view model refreshes its texts first. Dataset headers are then re-read from its
            // DataSetDispInfo.
            this._viewModel.RefreshText();

            //recipe name doesn't need refresh text since valid name is language independent

            this._ingredientGridView.CellValueChanged -= new DataGridViewCellEventHandler(this._ingredientGridView_CellValueChanged);
            // Only editable-header columns, which are the dataset columns, are updated, each
            // matched by Name. While the CellValueChanged handler is detached, these header
            // rewrites never reach SetDatasetName as renames.
            foreach(DataGridViewColumn column in this._ingredientGridView.Columns)
            {
                DataGridViewEditableTextBoxColumn DSColumn = column as DataGridViewEditableTextBoxColumn;
                if(DSColumn != null)
                {
                    foreach(VM.DataSetDispInfo info in this._viewModel.DataSetDispInfo)
                    {
                        if(info.Name == DSColumn.Name)
                        {
                            DSColumn.HeaderText = info.DisplayName;
                            break;
                        }
                    }
                }
            }
            this._ingredientGridView.CellValueChanged += new DataGridViewCellEventHandler(this._ingredientGridView_CellValueChanged);
        }

        /// <summary>
        /// Refresh tag names
        /// </summary>
        private void RefreshTagName()
        {
            // Tag names are refreshed entirely in the view model.
            this._viewModel.RefreshTagName();
        }
        #endregion InvalidateText

        #region IVsSelectionEvents Interface
        private delegate void EnableWindowDelegate(bool bEnable);

        public void EnableWindow(bool bEnable)
        {
            // When called from another thread, the call is re-posted to the control's thread with
            // BeginInvoke and the method returns at once. Enabled changes later on the UI thread.
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new EnableWindowDelegate(this.EnableWindow), new object[] { bEnable });
                return;
            }

            this.Enabled = bEnable;
        }

        public int OnCmdUIContextChanged(uint dwCmdUICookie, int fActive)
        {
           // Command UI context changes are ignored.
           return VSConstants.S_OK;
        }

        public int OnElementValueChanged(uint elementid, object varValueOld, object varValueNew)
        {
            // Only window-frame and document-frame changes are examined. The new frame's DocView
            // must be a RecipeToolWindow for the deferred work to run.
            if (elementid == (uint)(VSConstants.VSSELELEMID.SEID_WindowFrame)
                     || elementid == (uint)(VSConstants.VSSELELEMID.SEID_DocumentFrame)
            )
            {
                // Window frame or document frame changed
                IVsWindowFrame frame = varValueNew as IVsWindowFrame;
                if (frame != null)
                {
                    object frameType;
                    if (!ErrorHandler.Failed(frame.GetProperty((int)(__VSFPROPID.VSFPROPID_DocView), out frameType)))
                    {
                        RecipeToolWindow curType = frameType as RecipeToolWindow;
                        if (curType != null)
                        {
                            // refresh text if app language ever changed
                            if (m_AppLanguageTextChanged == true)
                            {
                                // The pending text refresh runs once, and its flag is cleared so
                                // the next activation skips it unless the locale changes again.
                                this.RefreshText();
                                m_AppLanguageTextChanged = false;
                            }

                            // refresh tag names if tag list ever changed
                            if (true == m_TagListChanged)
                            {
                                this.RefreshTagName();
                                m_TagListChanged = false;
                            }

                            //status
                            this._cbBoxStatusTag.Items.Clear();
                            // Status tag choices are rebuilt on every activation, whether or not
                            // the tag-list flag was set.
                            this._cbBoxStatusTag.Items.AddRange(this._viewModel.AvailableStatusTags.ToArray());
                        }
                    }
                }
            }

            return VSConstants.S_OK;
        }

        public int OnSelectionChanged(IVsHierarchy pHierOld, uint itemidOld, IVsMultiItemSelect pMISOld, ISelectionContainer pSCOld, IVsHierarchy pHierNew, uint itemidNew, IVsMultiItemSelect pMISNew, ISelectionContainer pSCNew)
        {
            // Selection changes are ignored. Only element value changes matter to this control.
            return VSConstants.S_OK;
        }
        #endregion

        private void _ingredientGridView_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            // Handling DataError suppresses the grid's default error dialog. A generic message is
            // shown instead, and the cell edit is cancelled so the previous value returns.
            MessageBox.Show(PVcRecipePkgStrRes.InvalidData, PVcRecipePkgStrRes.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
            this._ingredientGridView.CancelEdit();
        }

        #region IPVcRecipeEditor Interface
        public bool CanCut()
        {
            bool canCut = false;

            // All clipboard commands require a recipe. The target is chosen by the active control:
            // a text box, an editable (DropDown) combo box, or else the ingredient grid.
            if (this._viewModel.HasRecipe == true)
            {
                TextBox activeTextBox = this.ActiveControl as TextBox;
                ComboBox activeCombobox = this.ActiveControl as ComboBox;

                if (activeTextBox != null)
                {
                    canCut = (activeTextBox.SelectionLength > 0);
                }
                else if ((activeCombobox != null) && (activeCombobox.DropDownStyle == ComboBoxStyle.DropDown))
                {
                    canCut = (activeCombobox.SelectionLength > 0);
                }
                else 
                {
                    int ingredientCount = this._viewModel.IngredientCount();

                    // Cutting grid rows needs more than one ingredient plus a row selection. A
                    // single remaining ingredient cannot be cut, matching the disabled Delete
                    // button.
                    if (ingredientCount > 1)
                    {
                        int count = this._ingredientGridView.SelectedRows.Count;
                        if (count > 0)
                        {
                            canCut = true;
                        }
                    }
                }
            }

            return canCut;
        }

        public bool CanCopy()
        {
            bool canCopy = false;

            if (this._viewModel.HasRecipe == true)
            {
                TextBox activeTextBox = this.ActiveControl as TextBox;
                ComboBox activeCombobox = this.ActiveControl as ComboBox;

                if (activeTextBox != null)
                {
                    canCopy = (activeTextBox.SelectionLength > 0);
                }
                else if ((activeCombobox != null) && (activeCombobox.DropDownStyle == ComboBoxStyle.DropDown))
                {
                    canCopy = (activeCombobox.SelectionLength > 0);
                }
                else
                {
                    // Copying rows has no minimum ingredient count. Any row selection is enough.
                    canCopy = (this._ingredientGridView.SelectedRows.Count > 0);
                }
            }

            return canCopy;
        }

        public bool CanPaste()
        {
            bool canPaste = false;

            bool textOk = false;

            if (this._viewModel.HasRecipe == true)
            {
                // Pasting needs non-empty text on the clipboard, whatever the target control.
                IDataObject dataObject = Clipboard.GetDataObject();
                if (dataObject.GetDataPresent(DataFormats.Text))
                {
                    string text = (String)dataObject.GetData(DataFormats.Text);
                    if (text.Length > 0)
                    {
                        textOk = true;
                    }
                }

                TextBox activeTextBox = this.ActiveControl as TextBox;
                ComboBox activeCombobox = this.ActiveControl as ComboBox;

                if (activeTextBox != null)
                {
                    canPaste = textOk;
                }
                else if ((activeCombobox != null) && (activeCombobox.DropDownStyle == ComboBoxStyle.DropDown))
                {
                    canPaste = textOk;
                }
                else if(this._viewModel.IngredientCount() < VM.RecipeEditorVM.kDSLimit && this._panelIngre.Enabled == true)
                {
                    canPaste = textOk;
                }
            }

            return canPaste;
        }

        public bool CanDelete()
        {
            // Delete follows exactly the same conditions as Cut, so grid rows can be deleted only
            // while more than one ingredient exists.
            return CanCut();
        }

        public bool CanSelectAll()
        {
            bool canSelectAll = false;

            // Select All needs only a recipe. It has no selection or count condition.
            if (this._viewModel.HasRecipe == true)
            {
                canSelectAll = true;
            }

            return canSelectAll;
        }

        public void Cut()
        {
            if (!CanCut())
            {
                return;
            }

            TextBox activeTextBox = this.ActiveControl as TextBox;
            ComboBox activeCombobox = this.ActiveControl as ComboBox;

            if (activeTextBox != null)
            {
                activeTextBox.Cut();
            }
            else if ((activeCombobox != null) && (activeCombobox.DropDownStyle == ComboBoxStyle.DropDown))
            {
                // The combo box cut is done by hand: the selected text is saved, replaced with an
                // empty string, the caret is restored to the selection start, and the saved text
                // is placed on the clipboard.
                if (activeCombobox.SelectedText != string.Empty)
                {
                    string text = activeCombobox.SelectedText;
                    int pos = activeCombobox.SelectionStart;
                    activeCombobox.SelectedText = activeCombobox.SelectedText.Replace(text, "");
                    activeCombobox.SelectionStart = pos;
                    Clipboard.SetText(text);
                }
            }
            else
            {
                // For the grid, the selected rows are copied to the clipboard and then deleted
                // without a confirmation prompt.
                CutIngredients();
            }
        }

        public void Copy()
        {
            if (!CanCopy())
            {
                return;
            }

            TextBox activeTextBox = this.ActiveControl as TextBox;
            ComboBox activeCombobox = this.ActiveControl as ComboBox;

            if (activeTextBox != null)
            {
                activeTextBox.Copy();
            }
            else if ((activeCombobox != null) && (activeCombobox.DropDownStyle == ComboBoxStyle.DropDown))
            {
                if (activeCombobox.SelectedText != string.Empty)
                {
                    // Only the selected part of an editable combo box is copied.
                    Clipboard.SetText(activeCombobox.SelectedText);
                }
            }
            else
            {
                CopyIngredients();
            }
        }

        public void Paste()
        {
            if (!CanPaste())
            {
                return;
            }

            TextBox activeTextBox = this.ActiveControl as TextBox;
            ComboBox activeCombobox = this.ActiveControl as ComboBox;

            if (activeTextBox != null)
            {
                activeTextBox.Paste();
            }
            else if ((activeCombobox != null) && (activeCombobox.DropDownStyle == ComboBoxStyle.DropDown))
            {
                string text = Clipboard.GetText();
                // The caret position is read before Text is reassigned, so the caret can be placed
                // after the inserted text. For example, Text "AB" with the caret at 1 and
                // clipboard "x" gives "AxB" with the caret at 2.
                int pos = activeCombobox.SelectionStart;
                if (activeCombobox.SelectedText != string.Empty)
                {
                    //if any text selected, just replate old contents
                    activeCombobox.SelectedText = activeCombobox.SelectedText.Replace(activeCombobox.SelectedText, text);
                }
                else
                {
                    //if no text selected, insert
                    activeCombobox.Text = activeCombobox.Text.Insert(activeCombobox.SelectionStart, text);
                    activeCombobox.SelectionStart = pos + text.Length;
                }
            }
            else
            {
                // For the grid, clipboard text is parsed into records and added as new
                // ingredients.
                PasteIngredients();
            }
        }

        public void Delete()
        {
            if (!CanDelete())
            {
                return;
            }

            TextBox activeTextBox = this.ActiveControl as TextBox;
            ComboBox activeCombobox = this.ActiveControl as ComboBox;

            if (activeTextBox != null)
            {
                // CanDelete guarantees a non-empty selection here. The selected span is removed
                // and the caret is left where the selection began.
                int pos = activeTextBox.SelectionStart;
                activeTextBox.Text = activeTextBox.Text.Remove(activeTextBox.SelectionStart, activeTextBox.SelectionLength);
                activeTextBox.Select(pos, 0);
            }
            else if ((activeCombobox != null) && (activeCombobox.DropDownStyle == ComboBoxStyle.DropDown))
            {
                if (activeCombobox.SelectedText != string.Empty)
                {
                    string text = activeCombobox.SelectedText;
                    int pos = activeCombobox.SelectionStart;
                    activeCombobox.SelectedText = activeCombobox.SelectedText.Replace(text, "");
                    activeCombobox.SelectionStart = pos;
                }
            }
            else 
            {
                // Keyboard Delete on the grid asks the same question as the delete-ingredient
                // button.
                DialogResult dialogResult = MessageBox.Show(PVcRecipePkgStrRes.IngredDeleteConfirm, PVcRecipePkgStrRes.Confirm, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if(dialogResult == DialogResult.Yes)
                {
                    deleteSelectedIngres();
                }
            }
        }

        public void SelectAll()
        {
            if (!CanSelectAll())
            {
                return;
            }

            TextBox activeTextBox = this.ActiveControl as TextBox;
            ComboBox activeCombobox = this.ActiveControl as ComboBox;

            if (activeTextBox != null)
            {
                activeTextBox.SelectAll();
            }
            else if ((activeCombobox != null) && (activeCombobox.DropDownStyle == ComboBoxStyle.DropDown))
            {
                activeCombobox.SelectAll();
            }
            else
            {
                // With neither kind of text control active, every grid cell or row is selected,
                // depending on the current selection mode.
                this._ingredientGridView.SelectAll();
            }
        }
        #endregion

        private void CopyIngredients()
        {
            // The data object returned by setDataObject is not needed here. Putting it on the
            // clipboard is the whole effect.
            setDataObject();
        }

        private void CutIngredients()
        {
            // Rows are copied before deletion, so the clipboard holds every selected row, even the
            // index 0 row that deleteSelectedIngres keeps when all rows are selected.
            setDataObject();

            deleteSelectedIngres();
        }

        private void PasteIngredients()
        {
            IDataObject dataObject = Clipboard.GetDataObject();
            if (dataObject.GetDataPresent(DataFormats.Text))
            {
                string content = (String)dataObject.GetData(DataFormats.Text);
                if(content.Length > 0)
                {
                    // Each record becomes one list of field strings, which AddIngredients turns
                    // into new ingredients. Buttons are then re-evaluated against the new count.
                    List<List<string>> records = GetRecordsFromClipboard(content);
                    this._viewModel.AddIngredients(records);
                    UIIngredient();
                }
            }
        }

        private IDataObject setDataObject()
        {
            IDataObject dataObject = new DataObject();
            VM.VMIngredient[] vmIngredients = new VM.VMIngredient[this._ingredientGridView.SelectedRows.Count];
            StringBuilder contents = new StringBuilder();

            //the order of row selection is decided by the order of starting point,
            //need to reverse the order to keep following logic correct
            //because dataobject class may not be used in other app
            //need to keep a policy to write selected data into clipboard
            //according to its order in the grid, not the origianl selection order 
            int selectedRowCount = this._ingredientGridView.SelectedRows.Count;
            for (int i = 0; i < selectedRowCount; i++)
            {
                // Each selected row's bound ingredient Id is passed to GetIngreInfo, and each
                // result becomes one line ending in '\n', the record separator
                // GetRecordsFromClipboard splits on.
                vmIngredients[i] = this._ingredientGridView.SelectedRows[selectedRowCount - 1 - i].DataBoundItem as VM.VMIngredient;
                string info = this._viewModel.GetIngreInfo(vmIngredients[i].Id);
                contents.Append(info);
                contents.Append('\n');
            }

            dataObject.SetData(DataFormats.Text, contents.ToString());
            // Passing true asks Windows Forms to keep the data on the clipboard after this
            // application exits.
            Clipboard.SetDataObject(dataObject, true);

            return dataObject;
        }

        private List<List<string>> GetRecordsFromClipboard(string buffer)
        {
            List<List<string>> records = new List<List<string>>();
            List<string> fields = new List<string>();

            StringBuilder fieldBuffer = new StringBuilder();

            int bufferLength = buffer.Length;
            if(bufferLength == 0)
            {
                return records;
            }
            int pos = 0;
            bool isInQuotes = false;
            // A small state machine parses the text. Tabs separate fields, '\n' ends a record and
            // '\r' is ignored outside quotes. Inside quotes, tabs and newlines are kept as text
            // and a doubled quote yields one quote character.
            while(pos < bufferLength)
            {
                char c = buffer[pos];
                if(isInQuotes)
                {
                    if(c == '\"')
                    {
                        //see last quote N-1, it's the end of buffer, so Nth never exist
                        if(pos + 1 >= bufferLength - 1)
                        {
                            // A quote inside a quoted field at one of the last two positions stops
                            // the loop. The code after the loop then flushes the open field. For
                            // example, a<tab>"b""c"<newline> stops at the last quote and still
                            // yields the fields a and b"c.
                            break;
                        }
                        else
                        {
                            //peek next one
                            char c1 = buffer[pos + 1];
                            if(c1 == '\"')
                            {
                                // A doubled quote inside quotes becomes one literal quote, and pos
                                // is advanced past the second one.
                                fieldBuffer.Append('\"');
                                //skip next one too
                                pos++;
                            }
                            else
                            {
                                // A single quote only leaves quote mode. Characters after it, up
                                // to the next tab or newline, still join the same field, so "ab"cd
                                // gives abcd.
                                isInQuotes = false;
                            }
                        }
                    }
                    else
                    {
                        fieldBuffer.Append(c);
                    }
                }
                else if(c == '\"')
                {
                    // The opening quote itself is not stored. It only switches to quote mode.
                    isInQuotes = true;
                }
                else if(c == '\t')
                {
                    fields.Add(fieldBuffer.ToString());
                    fieldBuffer = new StringBuilder();
                }
                else if(c == '\r')
                {
                    //skip
                    ;
                }
                else if(c == '\n')
                {
                    fields.Add(fieldBuffer.ToString());
                    // A record whose fields are all empty, such as a blank line, is dropped. A
                    // fresh buffer and field list then start the next record.
                    if(IsEmptyFields(fields) == false)
                    {
                        records.Add(fields);
                    }
                    fieldBuffer = new StringBuilder();
                    fields = new List<string>();
                }
                else
                {
                    fieldBuffer.Append(c);
                }
                pos++;
            }

            //if buffer end without '\n', record not finished,
            //need to handle the situation
            if(fieldBuffer.Length > 0)
            {
                // A record without a final newline is added here. Its last field is non-empty, so
                // it can never be an all-empty record.
                fields.Add(fieldBuffer.ToString());
                records.Add(fields);
            }

            return records;
        }

        private bool IsEmptyFields(List<string> fields)
        {
            // Returns true for an empty list or when every field has zero length. For example, two
            // empty fields give true, while an empty field followed by x gives false.
            bool empty = true;
            if(fields.Count != 0)
            {
                foreach(string fld in fields)
                {
                    if(fld.Length > 0)
                    {
                        empty = false;
                        break;
                    }
                }
            }

            return empty;
        }
    }
}

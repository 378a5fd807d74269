/*
 * Edits four tag tables inside a Visual Studio tool window: external tags, memory tags, read-only
 * system tags and global connections, each shown in its own grid bound to data held by a
 * TagEditorVM view model. The constructor only builds the controls and subscribes to shell
 * selection events and project closed and saved events. InitializeEditor must run next, because it
 * creates the view model that the other members read. Edit-menu commands choose a grid from the
 * selected tab: index 0 is external, index 1 is memory, and the other tabs do nothing. After each
 * add, delete, undo, redo or paste, UIExternalTag or UIMemoryTag refreshes the Add and Delete
 * buttons and the tag-count label.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using System.Collections.Generic;
using System.Reflection;
using JALROTIX.PVcTagEditorPackage.VM;
using JALROTIX.CommonLibrary.Designtime;
using JALROTIX.CommonLibrary.Runtime.TagManager;

namespace JALROTIX.PVcTagEditorPackage
{
    /// <summary>
    /// Interaction logic for TagEditorControl.
    /// </summary>
    public class TagEditorControl : UserControl, IVsSelectionEvents
    {
        /// <summary>
        /// Created by InitializeEditor and null until then, so every member that reads it depends
        /// on InitializeEditor having run first.
        /// </summary>
        private VM.TagEditorVM _viewModel;
        /// <summary>
        /// 0 shows only the basic external-tag columns; 1 also shows every column whose index is in
        /// _colIndex. The mode link label flips it between the two values.
        /// </summary>
        private int _dispMode; // 0: typical 1: advanced
        /// <summary>
        /// Indices of the external-grid columns hidden in typical mode, appended in creation order
        /// by initExternalTagTab: MinValue, MaxValue, AccessType, UpdateRate, Scaling, RawMin,
        /// RawMax, ScaledMin and ScaledMax.
        /// </summary>
        private List<int> _colIndex = new List<int>();
        /// <summary>
        /// Suggested entries for the UpdateRate drop-down, held as strings. The column uses
        /// DropDown style, so a value outside this list can still be typed.
        /// </summary>
        private string[] _predefUpdateRate = new string[] 
                { "50", "100", "200",  "300", 
                  "400", "500", "1000", "1500",
                  "2000", "3000", "4000", "5000", 
                  "10000", "15000", "20000", "30000",
                  "60000", "90000", "120000", "180000",  "360000",
                };
        /// <summary>
        /// Drives the highlight animation that Flash starts. Each tick toggles a colour, and the
        /// tick handler stops the timer by itself.
        /// </summary>
        private Timer tmrRowFlash = new Timer();
        /// <summary>
        /// Ticks counted since the last Flash call. The tick handler stops the animation once it
        /// reaches 7.
        /// </summary>
        private int flashCounter;

        /// <summary>
        /// Matches the signature of EnableWindow, so EnableWindow can queue itself onto the UI
        /// thread through BeginInvoke.
        /// </summary>
        private delegate void EnableWindowDelegate(bool bEnable);

        /// <summary>
        /// Builds the controls and hooks external events. The grids get no columns or data here;
        /// that waits for InitializeEditor.
        /// </summary>
        public TagEditorControl()
        {
            // Must come first, because every field referenced below, including the grids, is
            // created inside InitializeComponent.
            InitializeComponent();

            //Add the viewmanager as a select events to catch changes in value of pane elements and notification of document switches
            IVsMonitorSelection VsMonitorSelection = Microsoft.VisualStudio.Shell.Package.GetGlobalService(typeof(SVsShellMonitorSelection)) as IVsMonitorSelection;
            // The cookie returned by AdviseSelectionEvents lives only in this local variable.
            uint pdwCookie;
            // If the selection-monitor service is unavailable, no subscription is made, and
            // OnElementValueChanged is then never called.
            if (VsMonitorSelection != null)
                VsMonitorSelection.AdviseSelectionEvents(this, out pdwCookie);

            // A 500 ms interval means the seven ticks allowed by tmrRowFlash_Tick make a flash
            // last about 3.5 seconds.
            tmrRowFlash.Interval = 500;
            tmrRowFlash.Tick += new EventHandler( this.tmrRowFlash_Tick);

            // Get the project organizer service
            JALROTIX.PVcPrjOrgPackage.Interfaces.IPVcPrjOrgService prjOrgSvc = Microsoft.VisualStudio.Shell.Package.GetGlobalService(typeof(JALROTIX.PVcPrjOrgPackage.Interfaces.SPVcPrjOrgService)) as JALROTIX.PVcPrjOrgPackage.Interfaces.IPVcPrjOrgService;
            // Without the project organizer service, closing or saving a project does not discard
            // a pending cell edit.
            if (prjOrgSvc != null)
            {
                // Both events share one effect: a half-typed grid cell is discarded before the
                // project is saved or closed.
                EventHandler<EventArgs> onAppClosed = OnApplicationClosed;
                EventHandler<EventArgs> onAppSaved = OnApplicationSaved;
                prjOrgSvc.SubscribePVcProjectOrganizerEvent(JALROTIX.PVcPrjOrgPackage.Interfaces.PVcProjectOrganizerEventType.PVcProjectClosed, onAppClosed);
                prjOrgSvc.SubscribePVcProjectOrganizerEvent(JALROTIX.PVcPrjOrgPackage.Interfaces.PVcProjectOrganizerEventType.PVcProjectSaved, onAppSaved);          
            }
        }

        /// <summary>
        /// Runs when the project closes; any uncommitted cell text is dropped rather than written
        /// to the view model.
        /// </summary>
        private void OnApplicationClosed(object sender, EventArgs args)
        {
            CleanupDirtyGridData();
        }

        /// <summary>
        /// Runs when the project is saved, so the saved data does not pick up a cell that is still
        /// being edited.
        /// </summary>
        private void OnApplicationSaved(object sender, EventArgs args)
        {
            CleanupDirtyGridData();
        }

        /// <summary>
        /// Applies the same two steps to all four grids. When the current cell holds uncommitted
        /// input, CancelEdit restores the bound value and EndEdit leaves edit mode, so the typed
        /// text never reaches the bound object.
        /// </summary>
        private void CleanupDirtyGridData()
        {
            if (_extTagsGridView.IsCurrentCellDirty)
            {
                _extTagsGridView.CancelEdit();
                _extTagsGridView.EndEdit();
            }

            if (_memTagsGridView.IsCurrentCellDirty)
            {
                _memTagsGridView.CancelEdit();
                _memTagsGridView.EndEdit();
            }

            if (_systemTagsGridView.IsCurrentCellDirty)
            {
                _systemTagsGridView.CancelEdit();
                _systemTagsGridView.EndEdit();
            }

            if (_globalConnsGridView.IsCurrentCellDirty)
            {
                _globalConnsGridView.CancelEdit();
                _globalConnsGridView.EndEdit();
            }
        }

        /// <summary>
        /// Every character except a space is first offered to ProcessMnemonic, so Alt-less
        /// mnemonics can fire buttons. A space always goes straight to the base class and can never
        /// trigger a mnemonic.
        /// </summary>
        [System.Security.Permissions.UIPermission(System.Security.Permissions.SecurityAction.LinkDemand, Window = System.Security.Permissions.UIPermissionWindow.AllWindows)]
        protected override bool ProcessDialogChar(char charCode)
        {
            if (charCode != ' ' && ProcessMnemonic(charCode))
                return true;

            // let the base class to process them
            return base.ProcessDialogChar(charCode);
        }

        /// <summary>
        /// Returning true lets an input method editor be used in this control, so text that needs
        /// an IME can be typed into the grid cells.
        /// </summary>
        protected override bool CanEnableIme
        {
            get
            {
                return true;
            }
        }

        public void InitializeEditor()
        {
            _viewModel = new VM.TagEditorVM();
            // Resetting to typical mode matches initExternalTagTab, which creates the advanced
            // columns hidden.
            _dispMode = 0;
            UpdateModeLabel();

            initExternalTagTab();

            initMemoryTagTab();


            // Unlike the other grids, the system-tag grid takes its columns from the bound data
            // source, so _systemTagsGridView_CellFormatting can find the Description column only
            // by name.
            _systemTagsGridView.Columns.Clear();
            _systemTagsGridView.AutoGenerateColumns = true;
            // The system grid is view-only: no edits, no added rows and no deleted rows.
            _systemTagsGridView.ReadOnly = true;
            _systemTagsGridView.AllowUserToDeleteRows = false;
            _systemTagsGridView.AllowUserToAddRows = false;
            _systemTagsGridView.AllowUserToResizeRows = false;
            _systemTagsGridView.DefaultCellStyle.WrapMode = DataGridViewTriState.True;
            _systemTagsGridView.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;
            _systemTagsGridView.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
            _systemTagsGridView.DataSource = _viewModel.SystemTagBindingSource;

            _viewModel.InitRuntimeService();

            // The InitGlobalConns then initGlobalConnTab pair is run again, after
            // ClearAllDataBinding, every time the global connections tab is selected.
            _viewModel.InitGlobalConns();
            initGlobalConnTab();
            // Starts on the external tab. SelectedIndexChanged fires only if the index actually
            // changes, so the explicit UIExternalTag call below sets the buttons and label either
            // way.
            _tagTab.SelectedIndex = 0;
            _systemTagsGridView.ReadXMLDataFromFile(false);

            UIExternalTag();
        }

        /// <summary>
        /// Builds the external-tag columns by hand, because AutoGenerateColumns is off. Each
        /// column's Name is used elsewhere: CellFormatting and CurrentCellDirtyStateChanged match
        /// on it, and tmrRowFlash_Tick relies on Address being at position 2 after Name and Type.
        /// </summary>
        private void initExternalTagTab()
        {
            _extTagsGridView.AllowUserToResizeRows = false;
            _extTagsGridView.Columns.Clear();
            _extTagsGridView.AutoGenerateColumns = false;
            // With AutoGenerateColumns false, binding before adding the columns creates no
            // automatic columns. Each column added later is filled through its DataPropertyName.
            _extTagsGridView.DataSource = _viewModel.Source;
            int index;

            DataGridViewTextBoxColumn nameColumn = new DataGridViewTextBoxColumn();
            // Caps typed input at 100 characters; the description column below allows 255.
            nameColumn.MaxInputLength = 100;
            nameColumn.Name = "Name";
            nameColumn.HeaderText = PVcTagEditorPkgStrRes.TagName;
            index = _extTagsGridView.Columns.Add(nameColumn);
            _extTagsGridView.Columns[index].DataPropertyName = "Name";
            // Name and Type are the two leftmost columns and are both frozen, so they stay visible
            // while the hidden range columns are scrolled in advanced mode.
            _extTagsGridView.Columns[index].Frozen = true;

            DataGridViewComboBoxColumn typeColumn = new DataGridViewComboBoxColumn();
            typeColumn.DisplayStyleForCurrentCellOnly = true;
            // The Type text chosen here is what _extTagsGridView_CellFormatting passes to
            // DataTypes.FromDesc to decide whether the min and max cells are editable.
            typeColumn.DataSource = _viewModel.ValidDataTypes;
            typeColumn.DataPropertyName = "Type";
            typeColumn.Name = "Type";
            typeColumn.HeaderText = PVcTagEditorPkgStrRes.DataType;
            typeColumn.SortMode = DataGridViewColumnSortMode.Automatic;
            index = _extTagsGridView.Columns.Add(typeColumn);
            _extTagsGridView.Columns[index].Frozen = true;

            // The Address column is a plain text column when IsCCWRunning is false, and uses the
            // custom TagAddressCell otherwise. In both cases it is named Address and sits at index
            // 2.
            if (!_viewModel.IsCCWRunning)
            {
                // This Columns.Add overload creates a text-box column with the given name and
                // header.
                index = _extTagsGridView.Columns.Add("Address", PVcTagEditorPkgStrRes.Address);
                _extTagsGridView.Columns[index].DataPropertyName = "Address";
            }
            else
            {
                TagAddressCell addrCell = new TagAddressCell();
                DataGridViewColumn addrColumn = new DataGridViewColumn(addrCell);
                addrColumn.Name = "Address";
                addrColumn.HeaderText = PVcTagEditorPkgStrRes.Address;
                index = _extTagsGridView.Columns.Add(addrColumn);
                _extTagsGridView.Columns[index].DataPropertyName = "Address";
            }

            DropTextBoxColumn controllerColumn = new DropTextBoxColumn();
            controllerColumn.Name = "Controller";
            controllerColumn.HeaderText = PVcTagEditorPkgStrRes.Controller;
            controllerColumn.DataPropertyName = "Controller";
            // DropDown style lets the user either pick one of the listed controllers or type a
            // different one.
            controllerColumn.DropDownStyle = ComboBoxStyle.DropDown;
            controllerColumn.Items = _viewModel.Controllers;
            index = _extTagsGridView.Columns.Add(controllerColumn);
           

            DataGridViewTextBoxColumn descColumn = new DataGridViewTextBoxColumn();
            descColumn.MaxInputLength = 255;
            descColumn.Name = "Description";
            descColumn.HeaderText = PVcTagEditorPkgStrRes.Description;
          
            index = _extTagsGridView.Columns.Add(descColumn);
            _extTagsGridView.Columns[index].DataPropertyName = "Description";

            // Min and max value stay hidden until advanced mode. _extTagsGridView_CellFormatting
            // also greys them out for Boolean and String tags.
            index = _extTagsGridView.Columns.Add("MinValue", PVcTagEditorPkgStrRes.DataEntryMin);
            _extTagsGridView.Columns[index].DataPropertyName = "MinValue";
            _extTagsGridView.Columns[index].Visible = false;
            _colIndex.Add(index);

            index = _extTagsGridView.Columns.Add("MaxValue", PVcTagEditorPkgStrRes.DataEntryMax);
            _extTagsGridView.Columns[index].DataPropertyName = "MaxValue";
            _extTagsGridView.Columns[index].Visible = false;
            _colIndex.Add(index);

            // Access type is picked from ValidAccessTypes and is an advanced-mode column.
            DataGridViewComboBoxColumn accessColumn = new DataGridViewComboBoxColumn();
            accessColumn.DisplayStyleForCurrentCellOnly = true;
            accessColumn.DataSource = _viewModel.ValidAccessTypes;
            accessColumn.DataPropertyName = "AccessType";
            accessColumn.Name = "AccessType";
            accessColumn.HeaderText = PVcTagEditorPkgStrRes.Access;
            index = _extTagsGridView.Columns.Add(accessColumn);
            _extTagsGridView.Columns[index].Visible = false;
            _colIndex.Add(index);

            DropTextBoxColumn updateRateColumn = new DropTextBoxColumn();
            updateRateColumn.Name = "UpdateRate";
            updateRateColumn.HeaderText = PVcTagEditorPkgStrRes.UpdateRate;
            updateRateColumn.DataPropertyName = "UpdateRate";
            updateRateColumn.DropDownStyle = ComboBoxStyle.DropDown;
            updateRateColumn.Items = _predefUpdateRate;
            index = _extTagsGridView.Columns.Add(updateRateColumn);
            _extTagsGridView.Columns[index].Visible = false;
            _colIndex.Add(index);


            // Scaling uses a custom state checkbox cell.
            // _extTagsGridView_CurrentCellDirtyStateChanged commits a click on it at once, instead
            // of waiting for the cell to lose focus.
            StateCheckBoxGridViewCell scaleCell = new StateCheckBoxGridViewCell();
            DataGridViewColumn scaleColumn = new DataGridViewColumn(scaleCell);
            scaleColumn.DataPropertyName = "Scaling";
            scaleColumn.Name = "Scaling";
            scaleColumn.HeaderText = PVcTagEditorPkgStrRes.Scaling;
            index = _extTagsGridView.Columns.Add(scaleColumn);
            _extTagsGridView.Columns[index].Visible = false;

            _colIndex.Add(index);


            // RawMin, RawMax, ScaledMin and ScaledMax use the custom state text-box cell and, like
            // Scaling, are listed in _colIndex for advanced mode.
            StateTextBoxGridViewCell scaleRawMinCell = new StateTextBoxGridViewCell();
            DataGridViewColumn scaleColumnRawMin = new DataGridViewColumn(scaleRawMinCell);
            scaleColumnRawMin.DataPropertyName = "RawMin";
            scaleColumnRawMin.Name = "RawMin";
            scaleColumnRawMin.HeaderText = PVcTagEditorPkgStrRes.RawMin;
            index = _extTagsGridView.Columns.Add(scaleColumnRawMin);
            _extTagsGridView.Columns[index].Visible = false;

            _colIndex.Add(index);

            StateTextBoxGridViewCell scaleRawMaxCell = new StateTextBoxGridViewCell();
            DataGridViewColumn scaleColumnRawMax = new DataGridViewColumn(scaleRawMaxCell);
            scaleColumnRawMax.DataPropertyName = "RawMax";
            scaleColumnRawMax.Name = "RawMax";
            scaleColumnRawMax.HeaderText = PVcTagEditorPkgStrRes.RawMax;
            index = _extTagsGridView.Columns.Add(scaleColumnRawMax);
            _extTagsGridView.Columns[index].Visible = false;

            _colIndex.Add(index);

            StateTextBoxGridViewCell scaleScaledMinCell = new StateTextBoxGridViewCell();
            DataGridViewColumn scaleColumnScaledMin = new DataGridViewColumn(scaleScaledMinCell);
            scaleColumnScaledMin.DataPropertyName = "ScaledMin";
            scaleColumnScaledMin.Name = "ScaledMin";
            scaleColumnScaledMin.HeaderText = PVcTagEditorPkgStrRes.ScaledMin;
            index = _extTagsGridView.Columns.Add(scaleColumnScaledMin);
            _extTagsGridView.Columns[index].Visible = false;

            _colIndex.Add(index);

            StateTextBoxGridViewCell scaleScaledMaxCell = new StateTextBoxGridViewCell();
            DataGridViewColumn scaleColumnScaledMax = new DataGridViewColumn(scaleScaledMaxCell);
            scaleColumnScaledMax.DataPropertyName = "ScaledMax";
            scaleColumnScaledMax.Name = "ScaledMax";
            scaleColumnScaledMax.HeaderText = PVcTagEditorPkgStrRes.ScaledMax;
            index = _extTagsGridView.Columns.Add(scaleColumnScaledMax);
            _extTagsGridView.Columns[index].Visible = false;

            _colIndex.Add(index);
            // Sorts by Name, which is column 0, in ascending order.
            _extTagsGridView.Sort(_extTagsGridView.Columns[0], ListSortDirection.Ascending);
            _extTagsGridView.ReadXMLDataFromFile(false);
        }

        /// <summary>
        /// Finds the first external tag whose id equals tagId and overwrites its Address and Type.
        /// If no tag matches, nothing changes; if several match, only the first is updated.
        /// </summary>
        public void SetTagValue(int tagId, string tagDataType, string tagAddress)
        {
            for (int i = 0; i < _viewModel.ExternalTags.Count; i++)
            {
                if (_viewModel.ExternalTags[i].GetTagId() == tagId)
                {
                    _viewModel.ExternalTags[i].Address = tagAddress;
                    _viewModel.ExternalTags[i].Type = tagDataType;
                    break;
                }
            }          
        }

        /// <summary>
        /// Builds the memory-tag columns in the same way as the external grid: Name (frozen), Type,
        /// Retentive, InitialValue and Description. It has no advanced columns.
        /// </summary>
        private void initMemoryTagTab()
        {
            _memTagsGridView.AllowUserToResizeRows = false;
            _memTagsGridView.Columns.Clear();
            _memTagsGridView.AutoGenerateColumns = false;
            _memTagsGridView.DataSource = _viewModel.MemoryTagBindingSource;

            int index;

            DataGridViewTextBoxColumn nameColumn = new DataGridViewTextBoxColumn();
            nameColumn.MaxInputLength = 100;
            nameColumn.Name = "Name";
            nameColumn.HeaderText = PVcTagEditorPkgStrRes.TagName;
            index = _memTagsGridView.Columns.Add(nameColumn);
            _memTagsGridView.Columns[index].DataPropertyName = "Name";
            _memTagsGridView.Columns[index].Frozen = true;

            DataGridViewComboBoxColumn typeColumn = new DataGridViewComboBoxColumn();
            typeColumn.DisplayStyleForCurrentCellOnly = true;
            typeColumn.DataSource = _viewModel.ValidDataTypes;
            typeColumn.DataPropertyName = "Type";
            typeColumn.Name = "Type";
            typeColumn.HeaderText = PVcTagEditorPkgStrRes.DataType;
            typeColumn.SortMode = DataGridViewColumnSortMode.Automatic;
            index = _memTagsGridView.Columns.Add(typeColumn);

            // Columns.Add returns the new column's index, which is then used to set its name,
            // header and bound property.
            index = _memTagsGridView.Columns.Add(new DataGridViewCheckBoxColumn());
            _memTagsGridView.Columns[index].Name = "Retentive";
            _memTagsGridView.Columns[index].HeaderText = PVcTagEditorPkgStrRes.RetainedValue;
            _memTagsGridView.Columns[index].DataPropertyName = "Retentive";

            DataGridViewTextBoxColumn intValueColumn = new DataGridViewTextBoxColumn();
            intValueColumn.MaxInputLength = 255;
            intValueColumn.Name = "InitialValue";
            intValueColumn.HeaderText = PVcTagEditorPkgStrRes.InitialValue;
          
            index = _memTagsGridView.Columns.Add(intValueColumn);
            _memTagsGridView.Columns[index].DataPropertyName = "InitialValue";
            // Setting SortMode after the Add still applies, because intValueColumn is the same
            // object the grid now holds.
            intValueColumn.SortMode = DataGridViewColumnSortMode.NotSortable;

            DataGridViewTextBoxColumn memDescColumn = new DataGridViewTextBoxColumn();
            memDescColumn.MaxInputLength = 255;
            memDescColumn.Name = "Description";
            memDescColumn.HeaderText = PVcTagEditorPkgStrRes.Description;
     
            index = _memTagsGridView.Columns.Add(memDescColumn);
            _memTagsGridView.Columns[index].DataPropertyName = "Description";

            // Sorts memory tags by Name, column 0, in ascending order.
            _memTagsGridView.Sort(_memTagsGridView.Columns[0], ListSortDirection.Ascending);
            _memTagsGridView.ReadXMLDataFromFile(false);
        }

        /// <summary>
        /// Rebuilds the global-connection grid from scratch. It has exactly four columns
        /// (SourceTag, SystemTag, DestTag and AccType), which is the layout
        /// _globalConnsGridView_RowsAdded checks with its Cells.Count == 4 test. It then rebinds
        /// the update-rate text box.
        /// </summary>
        private void initGlobalConnTab()
        {
            _globalConnsGridView.Columns.Clear();
            _globalConnsGridView.AutoGenerateColumns = false;
            _globalConnsGridView.DataSource = _viewModel.GlobalConnBindingSource;
            _globalConnsGridView.AllowUserToResizeRows = false;
            int index;

            StateComboBoxGridViewCell srcTagCell = new StateComboBoxGridViewCell();
            DataGridViewComboBoxColumn srcTagColumn = new DataGridViewComboBoxColumn();
            srcTagColumn.DisplayStyleForCurrentCellOnly = true;
            // Source and destination combos share the GlobalConnectionTags list as their item
            // source. ClearAllDataBinding detaches both before that list is cleared.
            srcTagColumn.DataSource = _viewModel.GlobalConnectionTags;
            srcTagColumn.DataPropertyName = "SourceTag";
            srcTagColumn.Name = "SourceTag";
            srcTagColumn.HeaderText = PVcTagEditorPkgStrRes.SourceTag;
            index = _globalConnsGridView.Columns.Add(srcTagColumn);
            _globalConnsGridView.Columns[index].MinimumWidth = 180;

            index = _globalConnsGridView.Columns.Add("SystemTag", PVcTagEditorPkgStrRes.SystemTag);
            _globalConnsGridView.Columns[index].DataPropertyName = "SystemTag";
            _globalConnsGridView.Columns[index].MinimumWidth = 180;

            DataGridViewComboBoxColumn dstTagColumn = new DataGridViewComboBoxColumn();
            dstTagColumn.DisplayStyleForCurrentCellOnly = true;
            dstTagColumn.DataSource = _viewModel.GlobalConnectionTags;
            dstTagColumn.DataPropertyName = "DestTag";
            dstTagColumn.Name = "DestTag";
            dstTagColumn.HeaderText = PVcTagEditorPkgStrRes.DestinationTag;
            index = _globalConnsGridView.Columns.Add(dstTagColumn);
            _globalConnsGridView.Columns[index].MinimumWidth = 180;

            // The column is named AccType but bound to the AccessType property; RowsAdded reads
            // the cell by the name AccType.
            index = _globalConnsGridView.Columns.Add("AccType", PVcTagEditorPkgStrRes.AccessType);
            _globalConnsGridView.Columns[index].DataPropertyName = "AccessType";
            _globalConnsGridView.Columns[index].MinimumWidth = 100;

            // Sorts by SystemTag, which is column index 1.
            _globalConnsGridView.Sort(_globalConnsGridView.Columns[1], ListSortDirection.Ascending);
            // This method runs again on every visit to tab 3. WinForms rejects a second binding to
            // the same Text property, so the old binding has to be removed first.
            _gcUpdateRateTBox.DataBindings.Clear();
            // Clears any error icon left over from an earlier failed conversion.
            this._errorProvider.SetError(_gcUpdateRateTBox, "");
            _gcUpdateRateTBox.Text = _viewModel.GlobalConnectionUpdateRate.ToString();
            // OnPropertyChanged pushes each keystroke to the view model. BindingComplete reports
            // whether that conversion succeeded.
            Binding b = new Binding("Text", _viewModel, "GlobalConnectionUpdateRate", true, DataSourceUpdateMode.OnPropertyChanged);
            _gcUpdateRateTBox.DataBindings.Add(b);
            b.BindingComplete += new BindingCompleteEventHandler(binding_BindingComplete);

            _globalConnsGridView.ReadXMLDataFromFile(false);
        }

        /// <summary>
        /// Shows the binding error next to the update-rate box when a conversion fails, for example
        /// after typing letters into the numeric rate. The icon is cleared again on the next
        /// successful update.
        /// </summary>
        private void binding_BindingComplete(object sender, BindingCompleteEventArgs e)
        {
            if (e.BindingCompleteState != BindingCompleteState.Success)
            {
                this._errorProvider.SetError(_gcUpdateRateTBox, e.ErrorText);
                return;
            }
            this._errorProvider.SetError(_gcUpdateRateTBox, "");
        }

        /// <summary>
        /// Reacts to a tab switch. The count label is hidden first and shown again only for tabs 0
        /// and 1. Tab 2, system tags, needs nothing; tab 3 unbinds, reloads and rebuilds the global
        /// connections on every visit.
        /// </summary>
        private void _tagTab_SelectedIndexChanged(object sender, EventArgs e)
        {
            // hide the control first
            m_LabelTagCount.Visible = false;
          
            int index = this._tagTab.SelectedIndex;
            switch (index)
            {
                case 0:
                    m_LabelTagCount.Visible = true;
                    UIExternalTag();
                    break;

                case 1:
                    m_LabelTagCount.Visible = true;
                    UIMemoryTag();
                    break;

              
                case 2:
                   
                    break;

                case 3:
                    // Unbinding before InitGlobalConns ensures no column is still attached to the
                    // lists while they are refilled and rebound.
                    ClearAllDataBinding();
                    _viewModel.InitGlobalConns();
                    initGlobalConnTab();
                    break;

                default:
                    break;
            }
     
        }

        /// <summary>
        /// Empties the global-connection binding source and tag list, then sets each combo column's
        /// DataSource and the grid's DataSource to null, leaving the grid unbound until
        /// initGlobalConnTab runs.
        /// </summary>
        private void ClearAllDataBinding()
        {
            _viewModel.GlobalConnBindingSource.Clear();
            _viewModel.GlobalConnectionTags.Clear();
            foreach (DataGridViewColumn col in this._globalConnsGridView.Columns)
            {
                if (col is DataGridViewComboBoxColumn)
                {
                    DataGridViewComboBoxColumn comboCol = col as DataGridViewComboBoxColumn;
                    comboCol.DataSource = null;
                }
            }

            _globalConnsGridView.DataSource = null;
        }

        /// <summary>
        /// Add is disabled only when the external count equals kTagLimit exactly, and Delete is
        /// disabled when the count is 0. With 0 tags, Add is enabled, Delete is disabled and the
        /// label reads TagCount followed by 0. The label shows the count for whichever of tabs 0
        /// and 1 is selected.
        /// </summary>
        private void UIExternalTag()
        {
            int count = _viewModel.ExternalTags.Count;
            // user can add
            if (count == VMExtTag.kTagLimit)
            {
                _btnAddETag.Enabled = false;
            }
            else
            {
                _btnAddETag.Enabled = true;
            }

            // user can delete
            if (count == 0)
            {
                _btnDeleteETag.Enabled = false;
            }
            else
            {
                _btnDeleteETag.Enabled = true;
            }
 
            if (_tagTab.SelectedIndex == 0)
            {
                 m_LabelTagCount.Text = PVcTagEditorPkgStrRes.TagCount + _viewModel.ExternalTags.Count.ToString();
            }
            else if (_tagTab.SelectedIndex == 1)
            {
                 m_LabelTagCount.Text = PVcTagEditorPkgStrRes.TagCount + _viewModel.MemoryTags.Count.ToString();
            }
        }

        /// <summary>
        /// Same logic as UIExternalTag, but for the memory buttons. The limit compared against is
        /// VMExtTag.kTagLimit.
        /// </summary>
        private void UIMemoryTag()
        {
            int count = _viewModel.MemoryTags.Count;
            // user can add
            if (count == VMExtTag.kTagLimit)
            {
                _btnAddMTag.Enabled = false;
            }
            else
            {
                _btnAddMTag.Enabled = true;
            }

            // user can delete
            if (count == 0)
            {
                _btnDeleteMTag.Enabled = false;
            }
            else
            {
                _btnDeleteMTag.Enabled = true;
            }

            if (_tagTab.SelectedIndex == 0)
            {
                m_LabelTagCount.Text = PVcTagEditorPkgStrRes.TagCount + _viewModel.ExternalTags.Count.ToString();
            }
            else if (_tagTab.SelectedIndex == 1)
            {
                m_LabelTagCount.Text = PVcTagEditorPkgStrRes.TagCount + _viewModel.MemoryTags.Count.ToString();
            }
        }

        // add external tag button event
        private void _btnAdd_Click(object sender, EventArgs e)
        {
            // The view model adds the tag; UIExternalTag then updates the buttons and the count.
            _viewModel.AddVMExtTag();
            UIExternalTag();
        }

        /// <summary>
        /// Adds an external tag and returns, through strTagName, the Name of whatever entry is last
        /// in ExternalTags after the add.
        /// </summary>
        public void AddExternalTag(out string strTagName)
        {
            strTagName = string.Empty;
            _viewModel.AddVMExtTag();
            UIExternalTag();
            strTagName = _viewModel.ExternalTags[_viewModel.ExternalTags.Count - 1].Name;
        }

        private void _btnDelete_Click(object sender, EventArgs e)
        {
            deleteSelectedExtTags();
            UIExternalTag();
        }

        private void deleteSelectedExtTags()
        {
            // The bound items are gathered first and deleted in a single view-model call, so the
            // SelectedRows collection is not changed while it is being read.
            List<VM.VMExtTag> tags = new List<VM.VMExtTag>();
            DataGridViewSelectedRowCollection selectedRows = _extTagsGridView.SelectedRows;
            for (int i = 0; i < selectedRows.Count; i++)
            {
                DataGridViewRow row = selectedRows[i];
                // A selected new-row placeholder has no bound item; it is skipped.
                VM.VMExtTag tag = (VM.VMExtTag)row.DataBoundItem;
                if (tag != null)
                    tags.Add(tag);
            }

            _viewModel.DeleteVMExtTag(tags);
            UIExternalTag();
        }        

        // Edit menu functions
        public bool CanUndo()
        {
            // Only tabs 0 and 1 have undo histories, keyed by ExternalTag and MemoryTag; every
            // other tab reports false.
            bool canAction = false;
            int index = this._tagTab.SelectedIndex;
            if (index == 0)
            {
                canAction = _viewModel.CanUndo("ExternalTag");
            }
            else if (index == 1)
            {
                canAction = _viewModel.CanUndo("MemoryTag");
            }

            return canAction;
        }

        public void Undo()
        {
            // Undoes on the history of the selected tab, then refreshes that tab's buttons and
            // count. Tabs 2 and 3 do nothing.
            int index = this._tagTab.SelectedIndex;
            if (index == 0)
            {
                _viewModel.Undo("ExternalTag");
                UIExternalTag();
            }
            else if (index == 1)
            {
                _viewModel.Undo("MemoryTag");
                UIMemoryTag();
            }

            return;
        }

        public bool CanRedo()
        {
            // Mirrors CanUndo: the redo history for tab 0 or tab 1, and false on any other tab.
            bool canAction = false;
            int index = this._tagTab.SelectedIndex;
            if (index == 0)
            {
                canAction = _viewModel.CanRedo("ExternalTag");
            }
            else if (index == 1)
            {
                canAction = _viewModel.CanRedo("MemoryTag");
            }
            return canAction;
        }

        public void Redo()
        {
            // Redoes on the history of the selected tab and refreshes its buttons; tabs 2 and 3
            // are ignored.
            int index = this._tagTab.SelectedIndex;
            if (index == 0)
            {
                _viewModel.Redo("ExternalTag");
                UIExternalTag();
            }
            else if (index == 1)
            {
                _viewModel.Redo("MemoryTag");
                UIMemoryTag();
            }

            return;
        }

        private void _btnUndoETag_Click(object sender, EventArgs e)
        {
            // The external tab's own Undo button always uses the external history, whichever tab
            // is selected.
            _viewModel.Undo("ExternalTag");
            UIExternalTag();
        }

        private void _btnRedoETag_Click(object sender, EventArgs e)
        {
            _viewModel.Redo("ExternalTag");
            UIExternalTag();
        }

        public void SelectAll()
        {
            // Selects every row of the grid on tab 0 or tab 1. The other tabs are left unchanged.
            int index = this._tagTab.SelectedIndex;
            if (index == 0)
            {
                _extTagsGridView.SelectAll();

            }
            else if (index == 1)
            {
                _memTagsGridView.SelectAll();
            }
        }

        /// <summary>
        /// Combo and checkbox edits normally stay pending until the cell loses focus. Committing
        /// Type and Scaling as soon as they change writes them to the bound tag at once, so
        /// CellFormatting reads the new Type when it redraws the min and max cells.
        /// </summary>
        private void _extTagsGridView_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            DataGridViewCell dataGridViewCell = _extTagsGridView.CurrentCell;
            if ((_extTagsGridView.Columns[dataGridViewCell.ColumnIndex].Name == "Type") ||
                (_extTagsGridView.Columns[dataGridViewCell.ColumnIndex].Name == "Scaling"))
            {
                if (_extTagsGridView.IsCurrentCellDirty)
                {
                    _extTagsGridView.CommitEdit(DataGridViewDataErrorContexts.Commit);
                }
            }
        }

        /// <summary>
        /// Commits Type and Retentive changes as soon as the cell becomes dirty, for the same
        /// reason as the external grid: the picked value reaches the bound memory tag without
        /// waiting for focus to leave.
        /// </summary>
        private void _memTagsGridView_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {

            DataGridViewCell dataGridViewCell = _memTagsGridView.CurrentCell;

            if ((_memTagsGridView.Columns[dataGridViewCell.ColumnIndex].Name == "Type") ||
            (_memTagsGridView.Columns[dataGridViewCell.ColumnIndex].Name == "Retentive"))
            {
                if (_memTagsGridView.IsCurrentCellDirty)
                {
                    _memTagsGridView.CommitEdit(DataGridViewDataErrorContexts.Commit);

                }
            }

        }

        private void _btnAddMTag_Click(object sender, EventArgs e)
        {
            _viewModel.AddVMMemTag();
            UIMemoryTag();
        }

        private void _btnDeleteMTag_Click(object sender, EventArgs e)
        {
            deleteSelectedMemTags();
            UIMemoryTag();
        }

        private void deleteSelectedMemTags()
        {
            List<VM.VMMemTag> tags = new List<VM.VMMemTag>();
            DataGridViewSelectedRowCollection selectedRows = _memTagsGridView.SelectedRows;
            for (int i = 0; i < selectedRows.Count; i++)
            {
                DataGridViewRow row = selectedRows[i];
                VM.VMMemTag tag = (VM.VMMemTag)row.DataBoundItem;
                if (tag != null)
                    tags.Add(tag);
            }

            _viewModel.DeleteVMMemTag(tags);
            UIMemoryTag();
        }

        private void _btnUndoMTag_Click(object sender, EventArgs e)
        {
            _viewModel.Undo("MemoryTag");
            UIMemoryTag();
        }

        private void _btnRedoMTag_Click(object sender, EventArgs e)
        {
            _viewModel.Redo("MemoryTag");
            UIMemoryTag();
        }

        /// <summary>
        /// For each new row, makes one tag column read-only and grey according to the access type.
        /// Read locks SourceTag, Write locks DestTag, and any other text unlocks both. Unlocked
        /// cells copy the AccType cell's back colour. Rows seen while fewer than four cells exist
        /// are skipped, because the named-cell lookups need all four columns.
        /// </summary>
        private void _globalConnsGridView_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
        {
            for (int i = 0; i < e.RowCount; i++)
            {
                DataGridViewRow row = _globalConnsGridView.Rows[e.RowIndex + i];
                if (row.Cells.Count == 4)
                {
                    string acctype = (string)row.Cells["AccType"].Value;
                    Color bgBackColor = row.Cells["AccType"].Style.BackColor;
                    if (acctype == PVcTagEditorPkgStrRes.Read)
                    {
                        row.Cells["SourceTag"].ReadOnly = true;
                        row.Cells["SourceTag"].Style.BackColor = Color.LightGray;
                        row.Cells["DestTag"].ReadOnly = false;
                        row.Cells["DestTag"].Style.BackColor = bgBackColor;
                    }
                    else if (acctype == PVcTagEditorPkgStrRes.Write)
                    {
                        row.Cells["DestTag"].ReadOnly = true;
                        row.Cells["DestTag"].Style.BackColor = Color.LightGray;
                        row.Cells["SourceTag"].ReadOnly = false;
                        row.Cells["SourceTag"].Style.BackColor = bgBackColor;
                    }
                    else
                    {
                        row.Cells["DestTag"].ReadOnly = false;
                        row.Cells["DestTag"].Style.BackColor = bgBackColor;
                        row.Cells["SourceTag"].ReadOnly = false;
                        row.Cells["SourceTag"].Style.BackColor = bgBackColor;
                    }
                }
            }
        }

        // Cut, Copy, Paste, and Delete
        public bool CanCut()
        {
            // Cutting is allowed exactly when copying is, since Cut copies first and then deletes.
            return CanCopy();
        }

        public bool CanCopy()
        {
            // Picks the grid of the selected tab. If a text-box editor is active, the answer
            // depends on selected text; otherwise it depends on selected rows. A combo-box editor
            // is not a TextBox, so with one open the answer falls back to the selected rows.
            bool canCopy = false;
            int index = this._tagTab.SelectedIndex;
            DataGridView dataGridView = null;
            if (index == 0)
            {
                dataGridView = _extTagsGridView;
            }
            else if (index == 1)
            {
                dataGridView = _memTagsGridView;
            }

            if (dataGridView != null)
            {
                TextBox textBox = dataGridView.EditingControl as TextBox;
                if (textBox != null)
                {
                    if (textBox.SelectionLength > 0)
                        canCopy = true;
                }
                else
                {
                    if (dataGridView.SelectedRows.Count > 0)
                        canCopy = true;
                }
            }

            return canCopy;
        }

        public bool CanPaste()
        {
            // Checks the clipboard text once, up front. On tab 0 or 1, any non-empty text is
            // enough, with or without an active editor, and so is the tab's custom tag format. For
            // example, plain text such as abc with no cell in edit mode returns true, and Paste
            // then parses it as a one-field record.
            bool canPaste = false;
            bool isStringInBuffer = false;
            int index = this._tagTab.SelectedIndex;

            IDataObject clipBoardData = Clipboard.GetDataObject();
            string buffer = "";
            if (clipBoardData.GetDataPresent(DataFormats.Text))
            {
                buffer = (string)clipBoardData.GetData(DataFormats.Text);
            }
            if (buffer.Length > 0)
            {
                isStringInBuffer = true;
            }

            if (index == 0)
            {
                TextBox textBox = _extTagsGridView.EditingControl as TextBox;
                if (textBox != null && isStringInBuffer != false)
                {
                    canPaste = true;
                }
                else if (clipBoardData.GetDataPresent(PVcClipBoardFormats.PVC_CBF_EXTERNAL_TAG_FORMAT)
                    || isStringInBuffer)
                {
                    canPaste = true;
                }
            }
            else if (index == 1)
            {
                TextBox textBox = _memTagsGridView.EditingControl as TextBox;
                if (textBox != null && isStringInBuffer != false)
                {
                    canPaste = true;
                }
                else if (clipBoardData.GetDataPresent(PVcClipBoardFormats.PVC_CBF_MEMORY_TAG_FORMAT)
                    || isStringInBuffer)
                {
                    canPaste = true;
                }
            }

            return canPaste;
        }

        public bool CanDelete()
        {
            // Same rule as CanCopy: selected text when a text editor is open, otherwise at least
            // one selected row. Tabs other than 0 and 1 return false.
            bool canDelete = false;
            int index = this._tagTab.SelectedIndex;
            DataGridView dataGridView = null;
            if (index == 0)
            {
                dataGridView = _extTagsGridView;
            }
            else if (index == 1)
            {
                dataGridView = _memTagsGridView;
            }

            if (dataGridView != null)
            {
                TextBox textBox = dataGridView.EditingControl as TextBox;
                if (textBox != null)
                {
                    canDelete = (textBox.SelectionLength > 0);
                }
                else
                {
                    canDelete = (dataGridView.SelectedRows.Count > 0);
                }
            }

            return canDelete;
        }

        public void Cut()
        {
            // Does nothing if CanCut fails. Otherwise it cuts the selected text from an open text
            // editor, or copies the selected rows and then deletes them; the delete helpers
            // refresh the buttons themselves.
            if (!CanCut())
            {
                return;
            }

            int index = this._tagTab.SelectedIndex;
            if (index == 0)
            {
                TextBox textBox = _extTagsGridView.EditingControl as TextBox;
                if (textBox != null)
                {
                    textBox.Cut();
                }
                else
                {
                    CopyExtTagsToClipboard();
                    deleteSelectedExtTags();
                }
            }
            else if (index == 1)
            {
                TextBox textBox = _memTagsGridView.EditingControl as TextBox;
                if (textBox != null)
                {
                    textBox.Cut();
                }
                else
                {
                    CopyMemTagsToClipboard();
                    deleteSelectedMemTags();
                }
            }
        }

        public void Copy()
        {
            // Copies the selected text of an open text editor, or copies the selected rows in both
            // the custom format and tab-separated text.
            if (!CanCopy())
            {
                return;
            }

            int index = this._tagTab.SelectedIndex;
            if (index == 0)
            {
                TextBox textBox = _extTagsGridView.EditingControl as TextBox;
                if (textBox != null)
                {
                    textBox.Copy();
                }
                else
                {

                    CopyExtTagsToClipboard();
                }
            }
            else if (index == 1)
            {
                TextBox textBox = _memTagsGridView.EditingControl as TextBox;
                if (textBox != null)
                {
                    textBox.Copy();
                }
                else
                {
                    CopyMemTagsToClipboard();
                }
            }
        }

        public void Paste()
        {
            // Pastes into an open text editor when there is one. Otherwise the tab's custom tag
            // format is preferred and converted through the view model; only when it is absent is
            // the text parsed into records and handed to AddVMRawExtTags or AddVMRawMemTags.
            if (!CanPaste())
            {
                return;
            }

            int index = this._tagTab.SelectedIndex;

            if (index == 0)
            {
                TextBox textBox = _extTagsGridView.EditingControl as TextBox;
                if (textBox != null)
                {
                    // paste into a textbox
                    textBox.Paste();
                }
                else
                {
                    IDataObject clipBoardData = Clipboard.GetDataObject();

                    if (clipBoardData.GetDataPresent(PVcClipBoardFormats.PVC_CBF_EXTERNAL_TAG_FORMAT))
                    {
                        // get tags from clipboard
                        List<ExternalTag> extTags = null;
                        GetExtTagsFromClipboard(out extTags);

                        // The list is null when the clipboard object is not a List<ExternalTag>;
                        // in that case nothing is added.
                        if (extTags != null)
                        {
                            // convert external tags to VM types
                            List<VMExtTag> VMExtTags = new List<VMExtTag>();
                            foreach (var tag in extTags)
                            {
                                VMExtTag vmExtTag = _viewModel.ConvertToVMExtTag(tag);
                                VMExtTags.Add(vmExtTag);
                            }

                            _viewModel.AddVMExtTags(VMExtTags);
                        }
                    }
                    else if (clipBoardData.GetDataPresent(DataFormats.Text))
                    {
                        // get tags from clipboard
                        string buffer = (string)clipBoardData.GetData(DataFormats.Text);
                        if(buffer.Length > 0)
                        {
                            List<List<string>> richTags = GetRecordsFromClipboard(buffer);
                            _viewModel.AddVMRawExtTags(richTags);
                        }
                    }

                    UIExternalTag();
                }
            }
            else if (index == 1)
            {
                TextBox textBox = _memTagsGridView.EditingControl as TextBox;
                if (textBox != null)
                {
                    // paste into a textbox
                    textBox.Paste();
                }
                else
                {
                    IDataObject clipBoardData = Clipboard.GetDataObject();

                    if (clipBoardData.GetDataPresent(PVcClipBoardFormats.PVC_CBF_MEMORY_TAG_FORMAT))
                    {
                        // get tags from clipboard
                        List<MemoryTag> memTags = null;
                        GetMemTagsFromClipboard(out memTags);

                        if (memTags != null)
                        {
                            // convert memory tags to VM types
                            List<VMMemTag> VMMemTags = new List<VMMemTag>();
                            foreach (var tag in memTags)
                            {
                                VMMemTag vmMemTag = _viewModel.ConvertToVMMemTag(tag);
                                VMMemTags.Add(vmMemTag);
                            }

                            _viewModel.AddVMMemTags(VMMemTags);
                        }
                    }
                    else if (clipBoardData.GetDataPresent(DataFormats.Text))
                    {
                        // get tags from clipboard
                        string buffer = (string)clipBoardData.GetData(DataFormats.Text);
                        if (buffer.Length > 0)
                        {
                            List<List<string>> richTags = GetRecordsFromClipboard(buffer);
                            _viewModel.AddVMRawMemTags(richTags);
                        }
                    }

                    UIMemoryTag();
                }
            }
        }

        /// <summary>
        /// Unlike Cut, Copy and Paste, this does not check CanDelete first. With a text editor
        /// open, it removes the selection and leaves the caret where the selection began. For
        /// example, Tank01 with selection start 4 and length 2 becomes Tank, with the caret at 4.
        /// With zero length, the text is unchanged.
        /// </summary>
        public void Delete()
        {
            int index = this._tagTab.SelectedIndex;
            if (index == 0)
            {
                TextBox textBox = _extTagsGridView.EditingControl as TextBox;
                if (textBox != null)
                {
                    int pos = textBox.SelectionStart;
                    textBox.Text = textBox.Text.Remove(textBox.SelectionStart, textBox.SelectionLength);
                    textBox.Select(pos, 0);
                }
                else
                {
                    // With no text editor open, the selected rows are deleted from the view model.
                    deleteSelectedExtTags();
                    UIExternalTag();
                    return;
                }
            }
            else if (index == 1)
            {
                TextBox textBox = _memTagsGridView.EditingControl as TextBox;
                if (textBox != null)
                {
                    int pos = textBox.SelectionStart;
                    textBox.Text = textBox.Text.Remove(textBox.SelectionStart, textBox.SelectionLength);
                    textBox.Select(pos, 0);
                }
                else
                {
                    deleteSelectedMemTags();
                    UIMemoryTag();
                    return;
                }
            }
        }
        /// <summary>
        /// Builds two clipboard formats from the selected external rows: a list of ExternalTag
        /// objects in the custom format, and tab-separated text with one line per tag.
        /// </summary>
        private void CopyExtTagsToClipboard()
        {
            string buffer = "";

            DataObject clipBoardData = new DataObject();

            // Entries whose bound item is not a VMExtTag stay null in this array and are skipped
            // by the loop.
            VMExtTag[] sel = new VMExtTag[_extTagsGridView.SelectedRows.Count];
            List<ExternalTag> extTags = new List<ExternalTag>();

            // Copy the selected tags in the clipboard.
            // Build a string that can be pasted in Excel sperated by tabs.
            for (int i = _extTagsGridView.SelectedRows.Count, k = 0; k < i; k++)
            {
                // Walks SelectedRows backwards. With three selected rows, k = 0, 1, 2 reads
                // entries 2, 1, 0, so the output order is the reverse of the collection's order.
                sel[k] = _extTagsGridView.SelectedRows[i - 1 - k].DataBoundItem as VMExtTag;
                if (sel[k] == null)
                {
                    continue;
                }
                // create a mini string
                string selBuffer = sel[k].ToTabbedString();
                buffer += selBuffer;
                buffer += '\n';

                // create non-gui object to save to clipboard
                ExternalTag extTag = _viewModel.ConvertToExternalTag(sel[k]);
                extTags.Add(extTag);
            }

            // save to clipboard
            clipBoardData.SetData(PVcClipBoardFormats.PVC_CBF_EXTERNAL_TAG_FORMAT, false, extTags);
            // The text form ends every line with \n. GetRecordsFromClipboard splits on that and
            // drops any \r, so the text can be pasted back into this grid.
            clipBoardData.SetText(buffer);
            // Passing true asks the clipboard to keep the data after this application exits.
            Clipboard.SetDataObject(clipBoardData, true);
        }

        private void GetExtTagsFromClipboard(out List<ExternalTag> extTagList)
        {
            // Left null when the custom format is missing or holds something other than a
            // List<ExternalTag>.
            extTagList = null;
            // try to get tags from clipboard
            IDataObject clipBoardData = Clipboard.GetDataObject();
            if (clipBoardData.GetDataPresent(PVcClipBoardFormats.PVC_CBF_EXTERNAL_TAG_FORMAT))
            {
                extTagList = clipBoardData.GetData(PVcClipBoardFormats.PVC_CBF_EXTERNAL_TAG_FORMAT) as List<ExternalTag>;
            }
        }

        /// <summary>
        /// Memory-tag counterpart of CopyExtTagsToClipboard: the same reverse walk over
        /// SelectedRows, the same one-line-per-tag text, and MemoryTag objects in the memory
        /// format.
        /// </summary>
        private void CopyMemTagsToClipboard()
        {
            string buffer = "";

            DataObject clipBoardData = new DataObject();

            VMMemTag[] sel = new VMMemTag[_memTagsGridView.SelectedRows.Count];
            List<MemoryTag> memTags = new List<MemoryTag>();

            // Copy the selected cells in the clipboard.
            // Build a string that can be pasted in Excel sperated by tabs.
            for (int i = _memTagsGridView.SelectedRows.Count, k = 0; k < i; k++)
            {
                sel[k] = _memTagsGridView.SelectedRows[i - 1 - k].DataBoundItem as VMMemTag;
                if (sel[k] == null)
                {
                    continue;
                }
                // create a mini string
                string selBuffer = sel[k].ToTabbedString();
                buffer += selBuffer;
                buffer += '\n';

                // create non-gui object to save to clipboard
                MemoryTag memTag = _viewModel.ConvertToMemoryTag(sel[k]);
                memTags.Add(memTag);
            }

            // save to clipboard
            clipBoardData.SetData(PVcClipBoardFormats.PVC_CBF_MEMORY_TAG_FORMAT, false, memTags);
            clipBoardData.SetText(buffer);
            Clipboard.SetDataObject(clipBoardData, true);
        }

        private void GetMemTagsFromClipboard(out List<MemoryTag> memTagList)
        {
            // Left null when the memory format is missing or is not a List<MemoryTag>.
            memTagList = null;
            // try to get tags from clipboard
            IDataObject clipBoardData = Clipboard.GetDataObject();
            if (clipBoardData.GetDataPresent(PVcClipBoardFormats.PVC_CBF_MEMORY_TAG_FORMAT))
            {
                memTagList = clipBoardData.GetData(PVcClipBoardFormats.PVC_CBF_MEMORY_TAG_FORMAT) as List<MemoryTag>;
            }
        }

        // Get a list of string, from a Tab separated clipboard string buffer.
        private List<List<string>> GetRecordsFromClipboard(string buffer)
        {
            // Splits text into records on \n and into fields on tab, and ignores \r. A double
            // quote starts a quoted run in which tab and newline are kept literally, "" stands for
            // one quote, and a lone quote ends the run. For example, A, then tab, then "x""y",
            // then tab, then B, then \r\n gives one record: A, x"y, B.
            List<List<string>> records = new List<List<string>>();

            List<string> fields = new List<string>();
            StringBuilder strBuilder = new StringBuilder();

            int buflen = buffer.Length;

            if (buflen == 0)
            {
                return records;
            }

            bool quoted = false;

            for (int i = 0; i < buflen; i++)
            {
                char ch = buffer[i];
                if (quoted)
                {
                    // Inside a quoted run, a quote is either the first half of an escaped "" pair
                    // or the end of the run.
                    if (ch == '\"')
                    {
                        // A quote that is the last character of the buffer ends parsing; text
                        // already gathered is still saved by the check after the loop.
                        if (i + 1 >= buflen)
                        {
                            break;
                        }

                        char nextch = buffer[i + 1];
                        if (nextch == '\"')
                        {
                            strBuilder.Append('\"');
                            i++;
                        }
                        else
                        {
                            quoted = false;
                        }
                    }
                    else
                    {
                        strBuilder.Append(ch);
                    }
                }
                else if (ch == '\"')
                {
                    quoted = true;
                }
                else if (ch == '\t')
                {
                    fields.Add(strBuilder.ToString());
                    strBuilder = new StringBuilder();
                }
                else if (ch == '\r')
                {
                    // Ignore the carriage return from the end of line.
                }
                else if (ch == '\n')
                {
                    fields.Add(strBuilder.ToString());
                    // A line whose fields are all empty, such as a lone tab followed by \n, is
                    // dropped, so blank lines add no rows.
                    if (!IsEmptyFields(fields))
                    {
                        records.Add(fields);
                    }
                    strBuilder = new StringBuilder();
                    fields = new List<string>();
                }
                else
                {
                    strBuilder.Append(ch);
                }
            }

            // Text after the final \n becomes one more record only if its last field is non-empty.
            // This record skips the empty-fields test.
            if (strBuilder.Length > 0)
            {
                fields.Add(strBuilder.ToString());
                records.Add(fields);
            }

            return records;
        }

        /// <summary>
        /// True when the list is empty or every field has zero length; one non-empty field makes it
        /// false.
        /// </summary>
        private bool IsEmptyFields(List<string> fields)
        {
            bool isEmpty = true;
            if (fields.Count != 0)
            {
                foreach (var field in fields)
                {
                    if (field.Length > 0)
                    {
                        isEmpty = false;
                        break;
                    }
                }
            }

            return isEmpty;
        }

        private void UpdateModeLabel()
        {
            // The label names the mode that a click switches to: Typical while advanced is shown,
            // Advanced otherwise.
            if (_dispMode == 1) //advanced mode
            {
                _dispModeLabel.Text = "<< " + PVcTagEditorPkgStrRes.Typical;
            }
            else
            {
                _dispModeLabel.Text = PVcTagEditorPkgStrRes.Advanced + " >>";
            }
        }

        // Show/hide some of the columns in the grid view
        private void _dispModeLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Flips between the two modes, then sets Visible on every column listed in _colIndex
            // to match the new mode.
            if (_dispMode == 0)
            {
                _dispMode = 1;
            }
            else
            {
                _dispMode = 0;
            }

            UpdateModeLabel();

            if (_dispMode == 0)
            {
                foreach (int index in _colIndex)
                {
                    _extTagsGridView.Columns[index].Visible = false;
                }
            }
            else
            {
                foreach (int index in _colIndex)
                {
                    _extTagsGridView.Columns[index].Visible = true;
                }
            }

        }

        // Do data conversion here
        private void _extTagsGridView_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            // Header cells have index -1, so only data cells are checked.
            int row = e.RowIndex;
            int col = e.ColumnIndex;
            if (row >= 0 && col >= 0)
            {
                string name = _extTagsGridView.Columns[col].Name;
                // For Boolean or String tags, min and max are greyed, made read-only and shown
                // blank; only the displayed value changes, not the bound value. For any other type
                // the cell becomes editable again, and Color.Empty lets the default style show
                // through. This runs every time a cell is formatted, so a committed Type change
                // takes effect on the next redraw.
                if (name == "MinValue" || name == "MaxValue")
                {
                    DataGridViewCell cell = _extTagsGridView.Rows[row].Cells[col];
                    string type = (string)_extTagsGridView.Rows[row].Cells["Type"].Value;
                    if (VM.DataTypes.FromDesc(type) == VM.DataType.Boolean || VM.DataTypes.FromDesc(type) == VM.DataType.String)
                    {
                        cell.ReadOnly = true;
                        cell.Style.BackColor = Color.LightGray;
                        e.Value = String.Empty;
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

        private void _systemTagsGridView_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            // Copies the cell's description into its tooltip, so the whole text can be read even
            // when the column is narrow.
            if (e.ColumnIndex == _systemTagsGridView.Columns["Description"].Index)
            {
                if (e.Value != null)
                {
                    DataGridViewCell cell = _systemTagsGridView.Rows[e.RowIndex].Cells[e.ColumnIndex];
                    cell.ToolTipText = cell.Value as string;
                }
            }
        }

        private void _tabPageGCon_Resize(object sender, EventArgs e)
        {
            // Redraws the tab page each time it is resized; the other three page handlers below do
            // the same for their pages.
            _tabPageGCon.Refresh();
        }

        private void _tabPageSystem_Resize(object sender, EventArgs e)
        {
            _tabPageSystem.Refresh();
        }

        private void _tabPageMemory_Resize(object sender, EventArgs e)
        {
            _tabPageMemory.Refresh();
        }

        private void _tabPageExternal_Resize(object sender, EventArgs e)
        {
            _tabPageExternal.Refresh();
        }

        /// <summary>
        /// Toggles a highlight on the first row of the external grid. When Tag is 1, the whole
        /// row's back colour switches between white and red; for any other Tag, only cell index 2,
        /// the Address column, switches. A starting colour that is not white goes white first, so
        /// the seven ticks give white, red, white, red, white, red and white again, after which the
        /// timer stops.
        /// </summary>
        private void tmrRowFlash_Tick(object sender, EventArgs e)
        {
            flashCounter++;

            if ((int)tmrRowFlash.Tag == 1) // by name
            {
                if (_extTagsGridView.Rows[0].DefaultCellStyle.BackColor == Color.White)
                {
                    _extTagsGridView.Rows[0].DefaultCellStyle.BackColor = Color.Red;
                }
                else
                {
                    _extTagsGridView.Rows[0].DefaultCellStyle.BackColor = Color.White;
                }

                if (flashCounter >= 7)
                {
                    tmrRowFlash.Stop();
                    // At the end of a by-name flash the row is set to white; a by-address flash
                    // instead resets the cell to Color.Empty so it takes its colour from the row
                    // style again.
                    _extTagsGridView.Rows[0].DefaultCellStyle.BackColor = Color.White;
                }
            }
            else // by address
            {
                if (_extTagsGridView.Rows[0].Cells[2].Style.BackColor == Color.White)
                {
                    _extTagsGridView.Rows[0].Cells[2].Style.BackColor = Color.Red;
                }
                else
                {
                    _extTagsGridView.Rows[0].Cells[2].Style.BackColor = Color.White;
                }

                if (flashCounter >= 7)
                {
                    tmrRowFlash.Stop();
                    _extTagsGridView.Rows[0].Cells[2].Style.BackColor = Color.Empty;
                }
            }

        }

        /// <summary>
        /// Restarts the animation from tick 0. The given id is stored in the timer's Tag, where the
        /// tick handler compares it with 1. Clearing the selection keeps the selection colour from
        /// covering the red highlight.
        /// </summary>
        public void Flash(int tagID)
        {
            flashCounter = 0;
            _extTagsGridView.ClearSelection();
            tmrRowFlash.Tag = tagID;
            tmrRowFlash.Start();
        }


        /// <summary>
        /// Copies the current external tags into a new list. Adding to or removing from that list
        /// does not change the view model, but its elements are the same VMExtTag objects.
        /// </summary>
        public void GetExternalTags(out List<VMExtTag> extTags)
        {
            VMExtTag[] externals = new VMExtTag[_viewModel.ExternalTags.Count];
            _viewModel.ExternalTags.CopyTo(externals, 0);
            extTags = new List<VMExtTag>(externals);
        }

        /// <summary>
        /// Copies memory tags from the memory binding source into a new list, taking all items in
        /// source order.
        /// </summary>
        public void GetMemoryTags(out List<VMMemTag> extTags)
        {
            VMMemTag[] memory = new VMMemTag[_viewModel.MemoryTagBindingSource.Count];
            _viewModel.MemoryTagBindingSource.CopyTo(memory, 0);
            extTags = new List<VMMemTag>(memory);
        }

        /// <summary>
        /// Copies the rows of the global-connection binding source into a new list, as VMGlobalConn
        /// objects.
        /// </summary>
        public void GetGlobalTags(out List<VMGlobalConn> globalTags)
        {
            VMGlobalConn[] global = new VMGlobalConn[_viewModel.GlobalConnBindingSource.Count];
            _viewModel.GlobalConnBindingSource.CopyTo(global, 0);
            globalTags = new List<VMGlobalConn>(global);
        }
        ///<summary>Enable or disable window objects</summary>
        public void EnableWindow(bool bEnable)
        {
            // When called from another thread, BeginInvoke queues this same method on the UI
            // thread and returns without waiting. On the UI thread, setting Enabled affects this
            // control and all of its children.
            if (InvokeRequired)
            {
                EnableWindowDelegate del = EnableWindow;
                BeginInvoke(del, bEnable);
            }
            else
            {
                Enabled = bEnable;
            }
        }

        #region IVsSelectionEvents Members
        
        /// <summary>
        /// Command UI context changes are not needed here, so the event is just acknowledged.
        /// </summary>
        public int OnCmdUIContextChanged(uint dwCmdUICookie, int fActive)
        {
            return VSConstants.S_OK;
        }

        public int OnElementValueChanged(uint elementid, object varValueOld, object varValueNew)
        {
            // Reacts only when the active window frame or document frame changes. If the new
            // frame's document view is a TagEditorToolWindow, the view model refreshes its
            // controllers list, the same list given to the Controller column's drop-down.
            if (elementid == (uint)VSConstants.VSSELELEMID.SEID_WindowFrame || elementid == (uint)VSConstants.VSSELELEMID.SEID_DocumentFrame)
            {
                IVsWindowFrame newWindowFrame = (varValueNew as IVsWindowFrame);
                if (newWindowFrame != null)
                {
                    object windowDocView;
                    // If the property lookup fails, or the frame's view is some other window,
                    // nothing is refreshed.
                    int hr = newWindowFrame.GetProperty((int)__VSFPROPID.VSFPROPID_DocView,
                                                         out windowDocView);
                    if (!ErrorHandler.Failed(hr))
                    {
                        TagEditorToolWindow tooWindow = windowDocView as TagEditorToolWindow;
                        if (tooWindow != null) // the window containing the control is Tag editor tool window
                        {
                            _viewModel.RefreshControllersList();   
                        }
                    }
                }
            }
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Selection changes in the shell hierarchy are not used and are just acknowledged.
        /// </summary>
        public int OnSelectionChanged(IVsHierarchy pHierOld, uint itemidOld, IVsMultiItemSelect pMISOld, ISelectionContainer pSCOld, IVsHierarchy pHierNew, uint itemidNew, IVsMultiItemSelect pMISNew, ISelectionContainer pSCNew)
        {
            return VSConstants.S_OK;
        }

        #endregion

        /// <summary>
        /// Handles a value the grid cannot convert or accept by showing the localized invalid-data
        /// message and reverting the edit. Because this handler is attached, the grid's own default
        /// error dialog does not appear.
        /// </summary>
        private void _extTagsGridView_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            MessageBox.Show(PVcTagEditorPkgStrRes.InvalidData, PVcTagEditorPkgStrRes.Error, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, 0);
            _extTagsGridView.CancelEdit();
        }

        private void _memTagsGridView_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            // Same handling for the memory grid: show the error, then restore the cell's previous
            // value.
            MessageBox.Show(PVcTagEditorPkgStrRes.InvalidData, PVcTagEditorPkgStrRes.Error, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, 0);
            _memTagsGridView.CancelEdit();
        }

        #region Component Designer generated code

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // The components container holds the ErrorProvider created in InitializeComponent, so
            // disposing it releases that provider too.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the controls, applies localized resources and wires every event handler used
        /// above, with layout suspended until all controls are in place. The tab pages are added in
        /// the order External, Memory, System and Global Connections, which fixes the 0 to 3
        /// indices used everywhere else in this class.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TagEditorControl));
            this._btnAddETag = new System.Windows.Forms.Button();
            this._btnDeleteETag = new System.Windows.Forms.Button();
            this._tagTab = new System.Windows.Forms.TabControl();
            this._tabPageExternal = new System.Windows.Forms.TabPage();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this._dispModeLabel = new System.Windows.Forms.LinkLabel();
            this._btnRedoETag = new System.Windows.Forms.Button();
            this._btnUndoETag = new System.Windows.Forms.Button();
            this._extTagsGridView = new JALROTIX.CommonLibrary.Designtime.PVcDataGridView();
            this._tabPageMemory = new System.Windows.Forms.TabPage();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this._btnAddMTag = new System.Windows.Forms.Button();
            this._btnDeleteMTag = new System.Windows.Forms.Button();
            this._btnUndoMTag = new System.Windows.Forms.Button();
            this._btnRedoMTag = new System.Windows.Forms.Button();
            this._memTagsGridView = new JALROTIX.CommonLibrary.Designtime.PVcDataGridView();
            this._tabPageSystem = new System.Windows.Forms.TabPage();
            this._systemTagsGridView = new JALROTIX.CommonLibrary.Designtime.PVcDataGridView();
            this._tabPageGCon = new System.Windows.Forms.TabPage();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.label1 = new System.Windows.Forms.Label();
            this._gcUpdateRateTBox = new System.Windows.Forms.TextBox();
            this._globalConnsGridView = new JALROTIX.CommonLibrary.Designtime.PVcDataGridView();
            this._errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.m_LabelTagCount = new System.Windows.Forms.Label();
            this._tagTab.SuspendLayout();
            this._tabPageExternal.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._extTagsGridView)).BeginInit();
            this._tabPageMemory.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._memTagsGridView)).BeginInit();
            this._tabPageSystem.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._systemTagsGridView)).BeginInit();
            this._tabPageGCon.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._globalConnsGridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._errorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // _btnAddETag
            // 
            resources.ApplyResources(this._btnAddETag, "_btnAddETag");
            this._btnAddETag.Name = "_btnAddETag";
            this._btnAddETag.UseVisualStyleBackColor = true;
            this._btnAddETag.Click += new System.EventHandler(this._btnAdd_Click);
            // 
            // _btnDeleteETag
            // 
            resources.ApplyResources(this._btnDeleteETag, "_btnDeleteETag");
            this._btnDeleteETag.Name = "_btnDeleteETag";
            this._btnDeleteETag.UseVisualStyleBackColor = true;
            this._btnDeleteETag.Click += new System.EventHandler(this._btnDelete_Click);
            // 
            // _tagTab
            // 
            resources.ApplyResources(this._tagTab, "_tagTab");
            this._tagTab.Controls.Add(this._tabPageExternal);
            this._tagTab.Controls.Add(this._tabPageMemory);
            this._tagTab.Controls.Add(this._tabPageSystem);
            this._tagTab.Controls.Add(this._tabPageGCon);
            this._tagTab.Name = "_tagTab";
            this._tagTab.SelectedIndex = 0;
            this._tagTab.SelectedIndexChanged += new System.EventHandler(this._tagTab_SelectedIndexChanged);
            // 
            // _tabPageExternal
            // 
            this._tabPageExternal.Controls.Add(this.tableLayoutPanel2);
            this._tabPageExternal.Controls.Add(this._extTagsGridView);
            resources.ApplyResources(this._tabPageExternal, "_tabPageExternal");
            this._tabPageExternal.Name = "_tabPageExternal";
            this._tabPageExternal.UseVisualStyleBackColor = true;
            this._tabPageExternal.Resize += new System.EventHandler(this._tabPageExternal_Resize);
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
            this.tableLayoutPanel2.Controls.Add(this._btnAddETag, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this._dispModeLabel, 6, 0);
            this.tableLayoutPanel2.Controls.Add(this._btnDeleteETag, 1, 0);
            this.tableLayoutPanel2.Controls.Add(this._btnRedoETag, 4, 0);
            this.tableLayoutPanel2.Controls.Add(this._btnUndoETag, 3, 0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // _dispModeLabel
            // 
            resources.ApplyResources(this._dispModeLabel, "_dispModeLabel");
            this._dispModeLabel.Name = "_dispModeLabel";
            this._dispModeLabel.TabStop = true;
            this._dispModeLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this._dispModeLabel_LinkClicked);
            // 
            // _btnRedoETag
            // 
            resources.ApplyResources(this._btnRedoETag, "_btnRedoETag");
            this._btnRedoETag.Name = "_btnRedoETag";
            this._btnRedoETag.UseVisualStyleBackColor = true;
            this._btnRedoETag.Click += new System.EventHandler(this._btnRedoETag_Click);
            // 
            // _btnUndoETag
            // 
            resources.ApplyResources(this._btnUndoETag, "_btnUndoETag");
            this._btnUndoETag.Name = "_btnUndoETag";
            this._btnUndoETag.UseVisualStyleBackColor = true;
            this._btnUndoETag.Click += new System.EventHandler(this._btnUndoETag_Click);
            // 
            // _extTagsGridView
            // 
            resources.ApplyResources(this._extTagsGridView, "_extTagsGridView");
            this._extTagsGridView.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.Disable;
            this._extTagsGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this._extTagsGridView.Name = "_extTagsGridView";
            this._extTagsGridView.RowTemplate.Height = 24;
            this._extTagsGridView.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this._extTagsGridView_CellFormatting);
            this._extTagsGridView.CurrentCellDirtyStateChanged += new System.EventHandler(this._extTagsGridView_CurrentCellDirtyStateChanged);
            this._extTagsGridView.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this._extTagsGridView_DataError);
            // 
            // _tabPageMemory
            // 
            this._tabPageMemory.Controls.Add(this.tableLayoutPanel3);
            this._tabPageMemory.Controls.Add(this._memTagsGridView);
            resources.ApplyResources(this._tabPageMemory, "_tabPageMemory");
            this._tabPageMemory.Name = "_tabPageMemory";
            this._tabPageMemory.UseVisualStyleBackColor = true;
            this._tabPageMemory.Resize += new System.EventHandler(this._tabPageMemory_Resize);
            // 
            // tableLayoutPanel3
            // 
            resources.ApplyResources(this.tableLayoutPanel3, "tableLayoutPanel3");
            this.tableLayoutPanel3.Controls.Add(this._btnAddMTag, 0, 0);
            this.tableLayoutPanel3.Controls.Add(this._btnDeleteMTag, 1, 0);
            this.tableLayoutPanel3.Controls.Add(this._btnUndoMTag, 3, 0);
            this.tableLayoutPanel3.Controls.Add(this._btnRedoMTag, 4, 0);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            // 
            // _btnAddMTag
            // 
            resources.ApplyResources(this._btnAddMTag, "_btnAddMTag");
            this._btnAddMTag.Name = "_btnAddMTag";
            this._btnAddMTag.UseVisualStyleBackColor = true;
            this._btnAddMTag.Click += new System.EventHandler(this._btnAddMTag_Click);
            // 
            // _btnDeleteMTag
            // 
            resources.ApplyResources(this._btnDeleteMTag, "_btnDeleteMTag");
            this._btnDeleteMTag.Name = "_btnDeleteMTag";
            this._btnDeleteMTag.UseVisualStyleBackColor = true;
            this._btnDeleteMTag.Click += new System.EventHandler(this._btnDeleteMTag_Click);
            // 
            // _btnUndoMTag
            // 
            resources.ApplyResources(this._btnUndoMTag, "_btnUndoMTag");
            this._btnUndoMTag.Name = "_btnUndoMTag";
            this._btnUndoMTag.UseVisualStyleBackColor = true;
            this._btnUndoMTag.Click += new System.EventHandler(this._btnUndoMTag_Click);
            // 
            // _btnRedoMTag
            // 
            resources.ApplyResources(this._btnRedoMTag, "_btnRedoMTag");
            this._btnRedoMTag.Name = "_btnRedoMTag";
            this._btnRedoMTag.UseVisualStyleBackColor = true;
            this._btnRedoMTag.Click += new System.EventHandler(this._btnRedoMTag_Click);
            // 
            // _memTagsGridView
            // 
            resources.ApplyResources(this._memTagsGridView, "_memTagsGridView");
            this._memTagsGridView.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.Disable;
            this._memTagsGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this._memTagsGridView.Name = "_memTagsGridView";
            this._memTagsGridView.RowTemplate.Height = 24;
            this._memTagsGridView.CurrentCellDirtyStateChanged += new System.EventHandler(this._memTagsGridView_CurrentCellDirtyStateChanged);
            this._memTagsGridView.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this._memTagsGridView_DataError);
            // 
            // _tabPageSystem
            // 
            this._tabPageSystem.Controls.Add(this._systemTagsGridView);
            resources.ApplyResources(this._tabPageSystem, "_tabPageSystem");
            this._tabPageSystem.Name = "_tabPageSystem";
            this._tabPageSystem.UseVisualStyleBackColor = true;
            this._tabPageSystem.Resize += new System.EventHandler(this._tabPageSystem_Resize);
            // 
            // _systemTagsGridView
            // 
            resources.ApplyResources(this._systemTagsGridView, "_systemTagsGridView");
            this._systemTagsGridView.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.Disable;
            this._systemTagsGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this._systemTagsGridView.Name = "_systemTagsGridView";
            this._systemTagsGridView.RowTemplate.Height = 24;
            this._systemTagsGridView.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this._systemTagsGridView_CellFormatting);
            // 
            // _tabPageGCon
            // 
            this._tabPageGCon.Controls.Add(this._globalConnsGridView);
            this._tabPageGCon.Controls.Add(this.tableLayoutPanel1);
            resources.ApplyResources(this._tabPageGCon, "_tabPageGCon");
            this._tabPageGCon.Name = "_tabPageGCon";
            this._tabPageGCon.UseVisualStyleBackColor = true;
            this._tabPageGCon.Resize += new System.EventHandler(this._tabPageGCon_Resize);
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.label1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this._gcUpdateRateTBox, 1, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // _gcUpdateRateTBox
            // 
            resources.ApplyResources(this._gcUpdateRateTBox, "_gcUpdateRateTBox");
            this._gcUpdateRateTBox.Name = "_gcUpdateRateTBox";
            // 
            // _globalConnsGridView
            // 
            resources.ApplyResources(this._globalConnsGridView, "_globalConnsGridView");
            this._globalConnsGridView.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.Disable;
            this._globalConnsGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this._globalConnsGridView.Name = "_globalConnsGridView";
            this._globalConnsGridView.RowTemplate.Height = 24;
            this._globalConnsGridView.RowsAdded += new System.Windows.Forms.DataGridViewRowsAddedEventHandler(this._globalConnsGridView_RowsAdded);
            // 
            // _errorProvider
            // 
            this._errorProvider.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
            this._errorProvider.ContainerControl = this;
            // 
            // m_LabelTagCount
            // 
            resources.ApplyResources(this.m_LabelTagCount, "m_LabelTagCount");
            this.m_LabelTagCount.Name = "m_LabelTagCount";
            // 
            // TagEditorControl
            // 
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.m_LabelTagCount);
            this.Controls.Add(this._tagTab);
            this.Name = "TagEditorControl";
            resources.ApplyResources(this, "$this");
            this._tagTab.ResumeLayout(false);
            this._tabPageExternal.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._extTagsGridView)).EndInit();
            this._tabPageMemory.ResumeLayout(false);
            this.tableLayoutPanel3.ResumeLayout(false);
            this.tableLayoutPanel3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._memTagsGridView)).EndInit();
            this._tabPageSystem.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._systemTagsGridView)).EndInit();
            this._tabPageGCon.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._globalConnsGridView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._errorProvider)).EndInit();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Owns components created with it, such as _errorProvider, so they are disposed along with
        /// the control.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button _btnAddETag;
        private System.Windows.Forms.Button _btnDeleteETag;
        /// <summary>
        /// Page order External, Memory, System, Global Connections maps to SelectedIndex 0 to 3 in
        /// every tab dispatch.
        /// </summary>
        private System.Windows.Forms.TabControl _tagTab;
        private System.Windows.Forms.TabPage _tabPageExternal;
        private System.Windows.Forms.TabPage _tabPageMemory;
        private System.Windows.Forms.TabPage _tabPageSystem;
        private System.Windows.Forms.TabPage _tabPageGCon;
        private JALROTIX.CommonLibrary.Designtime.PVcDataGridView _systemTagsGridView;
        private JALROTIX.CommonLibrary.Designtime.PVcDataGridView _extTagsGridView;
        private System.Windows.Forms.Button _btnRedoETag;
        private System.Windows.Forms.Button _btnUndoETag;
        private System.Windows.Forms.Button _btnRedoMTag;
        private System.Windows.Forms.Button _btnUndoMTag;
        private JALROTIX.CommonLibrary.Designtime.PVcDataGridView _memTagsGridView;
        private System.Windows.Forms.Button _btnAddMTag;
        private System.Windows.Forms.Button _btnDeleteMTag;
        private System.Windows.Forms.Label label1;
        private JALROTIX.CommonLibrary.Designtime.PVcDataGridView _globalConnsGridView;
        private System.Windows.Forms.TextBox _gcUpdateRateTBox;
        private System.Windows.Forms.LinkLabel _dispModeLabel;
        private System.Windows.Forms.ErrorProvider _errorProvider;
        private System.Windows.Forms.Label m_LabelTagCount;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;

        #endregion
    }
}

/*
 * Provides a DataGridView base for parameter lists that fixes editing, selection and clipboard
 * behaviour and marks live data visually. Three TimedUpdates streams raise Update events, which
 * are forwarded through m_mainInvoker to virtual hooks that derived classes override. The base
 * class owns the shared state those hooks use: the parameter-id-to-row map, the set of
 * run-dependent read-only parameters, and the fading row-header counters. While IsOnline is set,
 * value cells of rows not reported as updated are overlaid with a hatch. Row headers show a "* "
 * that fades out over timer ticks after SetRowUpdated.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.GUI.Utilities;
using ElnoVan;
using Timer = System.Windows.Forms.Timer;

namespace BRIROTO.GUI.ParameterList {
	/// <summary>
	/// Most behaviour is reached through virtual hooks whose defaults here return false or do
	/// nothing, so a derived class must fill RowForParam and RunReadOnlyParams and override the
	/// hooks it needs.
	/// </summary>
	public class BasicParameterDataGridView : DataGridView {
		/// <summary>
		/// Bold copy of Font used by row header cells to draw their asterisk; the Font setter and
		/// OnCreateControl rebuild it, disposing the previous instance.
		/// </summary>
		internal Font m_headerFont;
		private Timer m_rowHeaderUpdateTimer;
		/// <summary>
		/// Header cells whose fade counter is still above zero; RowHeaderUpdate decrements them and
		/// drops each one when it reaches zero.
		/// </summary>
		private readonly HashSet<BasicDgvRowHeaderCell> m_rowHeadersToUpdate = new HashSet<BasicDgvRowHeaderCell>();
		/// <summary>
		/// Configured in the constructor as right-aligned and vertically centred, with trailing
		/// spaces measured, so the space in "* " keeps the asterisk off the right edge.
		/// </summary>
		internal StringFormat m_headerFormat = new StringFormat(StringFormat.GenericDefault);
		private object m_preEditValue;
		/// <summary>
		/// Filled by derived classes; UpdateForStatusRead skips any parameter id that has no entry
		/// here.
		/// </summary>
		private Dictionary<ushort, DataGridViewRow> m_rowForParam = new Dictionary<ushort, DataGridViewRow>();
		/// <summary>
		/// Parameters whose read-only state is re-evaluated only when CurrentRunning changes value.
		/// </summary>
		private HashSet<ushort> m_runReadOnlyParams = new HashSet<ushort>();
		/// <summary>
		/// Starts false, so UpdateForStatusRead does nothing until CurrentRunning first reports
		/// true.
		/// </summary>
		private bool m_prevRunning;
		/// <summary>
		/// Built once from ForeColor in the constructor; a later ForeColor change does not recolour
		/// the hatch.
		/// </summary>
		private Brush m_hatchBrush;
		private TimedUpdates m_parameterUpdates;
		private TimedUpdates m_statusUpdates;
		private TimedUpdates m_listUpdates;
		/// <summary>
		/// Captured at construction; every update handler and WriteCallback posts its work through
		/// it rather than touching cells directly.
		/// </summary>
		protected ThreadInvoker m_mainInvoker;
		private IContainer components;
		protected DataGridViewTextBoxColumn NumberCol;
		protected DataGridViewTextBoxColumn NameCol;
		protected DataGridViewTextBoxColumn ValueCol;
		protected DataGridViewTextBoxColumn UnitsCol;
		protected DataGridViewTextBoxColumn IntValueCol;
		protected DataGridViewTextBoxColumn DefaultCol;
		protected DataGridViewTextBoxColumn MinCol;
		protected DataGridViewTextBoxColumn MaxCol;

		#region Properties

		public Brush HatchBrush { get { return m_hatchBrush; } }
		protected BRIROTO.DataModel.Module Module { get; set; }
		public bool IsOnline { get; set; }
		protected Timer RowHeaderUpdateTimer { get { return m_rowHeaderUpdateTimer; } }
		protected TimedUpdates StatusUpdates { get { return m_statusUpdates; } }
		protected TimedUpdates ListUpdates { get { return m_listUpdates; } }
		protected TimedUpdates ParameterUpdates { get { return m_parameterUpdates; } }
		protected Dictionary<ushort, DataGridViewRow> RowForParam { get { return m_rowForParam; } }
		protected HashSet<ushort> RunReadOnlyParams { get { return m_runReadOnlyParams; } }
		protected Object PreEditValue { get { return m_preEditValue; } set { m_preEditValue = value; } }

		/// <summary>
		/// With this default the status handler never sees a change, so run-dependent read-only
		/// rows are never re-evaluated.
		/// </summary>
		protected virtual bool CurrentRunning { get { return false; } }

		#region DesignerSerializationVisibility Hack

		/// <summary>
		/// Hidden from designer serialization so forms hosting the grid do not write out their own
		/// copy of the columns that InitializeComponent already creates.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DesignOnly(true), Browsable(false), ImmutableObject(true)]
		public new DataGridViewColumnCollection Columns { [DebuggerStepThrough] get { return base.Columns; } }
		/// <summary>
		/// These private getter-only redeclarations hide the base setters from users of this type;
		/// the constructor sets the base values once.
		/// </summary>
		private new bool AllowUserToAddRows { [DebuggerStepThrough] get { return base.AllowUserToAddRows; } }
		private new bool AllowUserToDeleteRows { [DebuggerStepThrough] get { return base.AllowUserToDeleteRows; } }
		private new bool AllowUserToResizeRows { [DebuggerStepThrough] get { return base.AllowUserToResizeRows; } }
		private new DataGridViewColumnHeadersHeightSizeMode ColumnHeadersHeightSizeMode { [DebuggerStepThrough] get { return base.ColumnHeadersHeightSizeMode; } }
		private new DataGridViewRowHeadersWidthSizeMode RowHeadersWidthSizeMode { [DebuggerStepThrough] get { return base.RowHeadersWidthSizeMode; } }
		private new DataGridViewSelectionMode SelectionMode { [DebuggerStepThrough] get { return base.SelectionMode; } }
		private new bool ShowEditingIcon { [DebuggerStepThrough] get { return base.ShowEditingIcon; } }

		#endregion

		#endregion

		public BasicParameterDataGridView() {
			base.AllowUserToAddRows = false;
			base.AllowUserToDeleteRows = false;
			base.AllowUserToResizeRows = false;
			base.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
			base.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			base.ShowEditingIcon = false;
			base.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			DoubleBuffered = true;

			// In design mode only the columns are built; timers, brushes and update streams stay
			// null, which is why Dispose null-checks each one.
			m_mainInvoker = ThreadInvoker.Current;
			if (DesignMode) {
				InitializeComponent();
				return;
			}

			//Creates update timer for matched rows and toggles modified ones off after set time
			m_rowHeaderUpdateTimer = new Timer { Interval = 100 };
			// SetRowUpdated sets a counter of 10, so at 100 ms per tick an asterisk fades out over
			// about ten ticks, roughly one second.
			m_rowHeaderUpdateTimer.Tick += RowHeaderUpdate;

			m_headerFormat.Alignment = StringAlignment.Far;
			m_headerFormat.LineAlignment = StringAlignment.Center;
			m_headerFormat.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;

			m_hatchBrush = new System.Drawing.Drawing2D.HatchBrush(System.Drawing.Drawing2D.HatchStyle.LightDownwardDiagonal, ForeColor,
			                                        Color.Transparent);

			// Parameter reads arrive every 500 ms, list value changes with the interval given as
			// -1 ms, and status every 3 s; each stream is started immediately.
			m_parameterUpdates = new TimedUpdates(TimeSpan.FromMilliseconds(500), MessagePriority.Medium,
			                                      DataInvalidation.Parameter, CallbackData.Checked, CallbackFrequency.Always);
			m_parameterUpdates.Update += UpdateParameter;
			m_parameterUpdates.StartUpdates();

			m_listUpdates = new TimedUpdates(TimeSpan.FromMilliseconds(-1), MessagePriority.Medium,
				DataInvalidation.Parameter, CallbackData.ValueChange, CallbackFrequency.Always);
			m_listUpdates.Update += UpdateList;
			m_listUpdates.StartUpdates();

			m_statusUpdates = new TimedUpdates(TimeSpan.FromSeconds(3), MessagePriority.Status,
			                                   DataInvalidation.Parameter, CallbackData.ValueChange, CallbackFrequency.Always);
			m_statusUpdates.Update += UpdateStatus;
			m_statusUpdates.StartUpdates();

			// Columns are created here, so ValueCol and IntValueCol are null until this call
			// completes.
			InitializeComponent();
		}

		/// <summary>
		/// Exposes the protected key handling so a host control can forward key presses to the
		/// grid.
		/// </summary>
		public void ProcessKey(KeyEventArgs e) { ProcessDataGridViewKey(e); }

		/// <summary>
		/// Each tick lowers every registered header counter by one, clamps it at zero and repaints
		/// the cell. A cell is removed once it reaches zero or no longer belongs to this grid; for
		/// example, 10 becomes 9 and is kept, while 1 becomes 0 and is removed.
		/// </summary>
		internal void RowHeaderUpdate(object sender, EventArgs e) {
			m_rowHeadersToUpdate.RemoveWhere(cell => {
				                                 if (!ReferenceEquals(cell.DataGridView, this))
					                                 return true;
				                                 var value = Math.Max((int) cell.Value - 1, 0);
				                                 cell.Value = value;
				                                 InvalidateCell(cell);
				                                 return value == 0;
			                                 });
		}

		/// <summary>
		/// All three handlers post asynchronously, so the hooks run later on the invoker's thread
		/// with the same event args.
		/// </summary>
		private void UpdateParameter(object sender, TimedUpdateEventArgs e) { m_mainInvoker.BeginThreadInvoke(new Action<TimedUpdateEventArgs>(UpdateForParamRead), e); }

		private void UpdateList(object sender, TimedUpdateEventArgs e) { m_mainInvoker.BeginThreadInvoke(new Action<TimedUpdateEventArgs>(UpdateForListValueChange), e); }

		private void UpdateStatus(object sender, TimedUpdateEventArgs e) { m_mainInvoker.BeginThreadInvoke(new Action<TimedUpdateEventArgs>(UpdateForStatusRead), e); }

		/// <summary>
		/// Acts only on a change of running state, for example false to true, then recomputes
		/// read-only state for each run-dependent parameter that has a row.
		/// </summary>
		private void UpdateForStatusRead(TimedUpdateEventArgs e) {
			if (CurrentRunning == m_prevRunning)
				return;
			m_prevRunning = CurrentRunning;
			foreach (var paramId in m_runReadOnlyParams) {
				DataGridViewRow dgvRow;
				if (!m_rowForParam.TryGetValue(paramId, out dgvRow))
					continue;
				UpdateRowReadOnly(dgvRow, GetRowIsReadOnly(dgvRow));
			}
		}

		/// <summary>
		/// Default treats every row as editable.
		/// </summary>
		protected virtual bool GetRowIsReadOnly(DataGridViewRow dgvRow) { return false; }

		protected virtual void UpdateRowReadOnly(DataGridViewRow dgvRow, bool readOnly) {
			var valueCell = dgvRow.Cells[ValueCol.Index];

			// A grey Control background means the cell is already read-only, so only an edit in an
			// editable value cell is cancelled, discarding the typed text before the cell is
			// locked.
			if (IsCurrentCellInEditMode && ReferenceEquals(CurrentCell, valueCell) && (CurrentCell.Style.BackColor != SystemColors.Control)) {
				if (readOnly) {
					CancelEdit();
					EndEdit();
				}
			}

			dgvRow.Cells[ValueCol.Index].Style.BackColor = readOnly ? SystemColors.Control : SystemColors.Window;
			dgvRow.Cells[IntValueCol.Index].Style.BackColor = readOnly ? SystemColors.Control : SystemColors.Window;

			// Combo-box value cells keep their ReadOnly flag and only change background colour.
			if (!(valueCell is DataGridViewComboBoxCell))
				valueCell.ReadOnly = readOnly;

			dgvRow.Cells[IntValueCol.Index].ReadOnly = readOnly;
			// Rows not currently in this grid have an index outside the valid range and are not
			// repainted.
			if ((Rows.Count > dgvRow.Index) && (dgvRow.Index >= 0))
				InvalidateRow(dgvRow.Index);
		}

		/// <summary>
		/// Because the set ignores duplicates, marking an already fading row again simply restarts
		/// its counter at 10.
		/// </summary>
		protected void SetRowUpdated(BasicDgvRowHeaderCell BasicDgvRowHeaderCell) {
			m_rowHeadersToUpdate.Add(BasicDgvRowHeaderCell);
			BasicDgvRowHeaderCell.Value = 10;
		}
		/// <summary>
		/// While a text cell is being edited, only its selected text is copied; in every other
		/// case, including combo editing, the base copies the selected cells.
		/// </summary>
		public override DataObject GetClipboardContent() {
			//handle textbox
			if (CurrentCell != null && CurrentCell.IsInEditMode) {
				var editBox = EditingControl as TextBox;
				if (editBox.IsNotNull()) {
					//Only copy selected portion
					var content = new DataObject();
					content.SetText(editBox.SelectedText);
					return content;
				}
			}
			return base.GetClipboardContent();
		}

		#region Overrides

		/// <summary>
		/// Setting the font also rebuilds the bold header font so row headers stay in the same
		/// family and size.
		/// </summary>
		public override Font Font {
			get { return base.Font; }
			set {
				base.Font = value;
				if (m_headerFont != null)
					m_headerFont.Dispose();
				m_headerFont = new Font(Font, FontStyle.Bold);
			}
		}

		protected override void OnCreateControl() {
			base.OnCreateControl();
			// GetFirstRow returns -1 when no row is displayed, so SetupUpdates overrides must
			// accept -1.
			SetupUpdates(Rows.GetFirstRow(DataGridViewElementStates.Displayed));
			if (m_headerFont != null) m_headerFont.Dispose();
			m_headerFont = new Font(Font, FontStyle.Bold);
		}

		/// <summary>
		/// Only vertical scrolling changes which rows are visible, so only that case re-targets the
		/// updates.
		/// </summary>
		protected override void OnScroll(ScrollEventArgs e) {
			base.OnScroll(e);
			if (e.ScrollOrientation == ScrollOrientation.VerticalScroll)
				SetupUpdates(e.NewValue);
		}

		protected override void OnResize(EventArgs e) {
			base.OnResize(e);
			SetupUpdates(Rows.GetFirstRow(DataGridViewElementStates.Displayed));
		}

		protected override void OnSorted(EventArgs e) {
			base.OnSorted(e);
			SetupUpdates(Rows.GetFirstRow(DataGridViewElementStates.Displayed));
		}

		protected override void OnDataError(bool displayErrorDialogIfNoHandler,
		                                    DataGridViewDataErrorEventArgs e) {
			// Data errors in combo-box cells, such as a value missing from the item list, get no
			// default error dialog; other cells keep the default behaviour.
			if (e.ColumnIndex >= 0 && e.RowIndex >= 0 && (this[e.ColumnIndex, e.RowIndex] is DataGridViewComboBoxCell))
				displayErrorDialogIfNoHandler = false;
			base.OnDataError(displayErrorDialogIfNoHandler, e);
		}

		/// <summary>
		/// A double click opens the parameter editor only when no cell is already being edited.
		/// </summary>
		protected override void OnCellDoubleClick(DataGridViewCellEventArgs e) {
			base.OnCellDoubleClick(e);
			if (!IsCurrentCellInEditMode)
				LoadParameterEditor(e);
		}

		public bool EnterEditByCellClick { get; private set; }

		/// <summary>
		/// A single click on a selected editable cell starts editing at once with its text
		/// selected. EnterEditByCellClick is true only during that BeginEdit call, so code running
		/// inside it can tell the edit came from a click.
		/// </summary>
		protected override void OnCellClick(DataGridViewCellEventArgs e) {
			base.OnCellClick(e);
			if ((e.RowIndex >= 0) && (e.ColumnIndex >= 0) && !this[e.ColumnIndex, e.RowIndex].ReadOnly &&
			    this[e.ColumnIndex, e.RowIndex].Selected) {
				EnterEditByCellClick = true;
				BeginEdit(true);
				EnterEditByCellClick = false;
			}
		}

		protected override void OnCellEnter(DataGridViewCellEventArgs e) { //will set drop down to maximum size
			base.OnCellEnter(e);
			if ((e.ColumnIndex < 0) || (e.RowIndex < 0))
				return;
			var cell = this[e.ColumnIndex, e.RowIndex] as DataGridViewComboBoxCell;
			if (cell.IsNull())
				return;

			int maxWidth = 0;
			object testValue;
			PropertyInfo propInfo = null;
			// The DisplayMember property is looked up on the first item's type and then reused for
			// every item.
			if (!string.IsNullOrEmpty(cell.DisplayMember) && (cell.Items.Count > 0))
				propInfo = cell.Items[0].GetType().GetProperty(cell.DisplayMember);

			using (var g = Graphics.FromHwnd(Handle)) {
				foreach (var item in cell.Items) {
					if (item.IsNull()) continue;
					if (propInfo.IsNotNull()) {
						testValue = propInfo.GetValue(item, null);
					} else {
						testValue = item;
					}
					if (testValue.IsNotNull())
						maxWidth = Math.Max(maxWidth, (int) g.MeasureString(testValue.ToString(), Font).Width);
				}
			}
			maxWidth++; // In case they truncated it
			maxWidth += SystemInformation.VerticalScrollBarWidth; // for potential scroll bar
			// For example, a widest item of 120 px plus 1, plus a 17 px scroll bar, gives a 138 px
			// drop-down.
			cell.DropDownWidth = maxWidth;
		}

		/// <summary>
		/// A current cell that is not being edited is drawn with an inset border and without
		/// highlight colours. While online, value and integer-value cells whose row Tag is not
		/// reported updated are fully painted, then hatched, and marked handled so the base does
		/// not paint them again.
		/// </summary>
		protected override void OnCellPainting(DataGridViewCellPaintingEventArgs e) {
			if ((e.ColumnIndex >= 0) && (e.RowIndex >= 0) && ReferenceEquals(CurrentCell, this[e.ColumnIndex, e.RowIndex])
			    && !IsCurrentCellInEditMode) { //removes selection UI from current cell
				e.AdvancedBorderStyle.All = DataGridViewAdvancedCellBorderStyle.Inset;
				e.CellStyle.SelectionBackColor = e.CellStyle.BackColor;
				e.CellStyle.SelectionForeColor = e.CellStyle.ForeColor;
			}
			base.OnCellPainting(e);

			if (!IsOnline || (e.RowIndex < 0))
				return;
			if ((e.ColumnIndex != ValueCol.Index) && (e.ColumnIndex != IntValueCol.Index))
				return;
			if (IsUpdated(Rows[e.RowIndex].Tag))
				return;
			e.Paint(e.ClipBounds, DataGridViewPaintParts.All);
			e.Graphics.FillRectangle(m_hatchBrush, e.CellBounds);
			e.Handled = true;
		}

		/// <summary>
		/// The mouse wheel does not scroll the grid while an editing control is open.
		/// </summary>
		protected override void OnMouseWheel(MouseEventArgs e) {
			if (EditingControl == null) {
				base.OnMouseWheel(e);
			}
		}

		protected override void OnCellBeginEdit(DataGridViewCellCancelEventArgs e) {
			base.OnCellBeginEdit(e);
			m_preEditValue = this[e.ColumnIndex, e.RowIndex].Value;
		}

		/// <summary>
		/// A successful write does nothing; a failure shows its result in a modal dialog owned by
		/// the top-level control, posted to the invoker's thread.
		/// </summary>
		protected void WriteCallback<TData>(ResponseMessage<TData> response) {
			if (!response.ResultInfo.IsSuccess)
				m_mainInvoker.BeginThreadInvoke(new Action<ResultInfo>(result => new ResultInfoForm(result).ShowDialog(TopLevelControl)), response.ResultInfo);
		}

		protected override void OnEditingControlShowing(DataGridViewEditingControlShowingEventArgs e) {
			base.OnEditingControlShowing(e);
			// Validates the initial text immediately, so an invalid value is already red when
			// editing starts.
			var txtBox = e.Control as BasicDgvTextBoxEditControl;
			if (!ReferenceEquals(txtBox, null))
				txtBox.UpdateTextColor();
			var cmbBox = e.Control as ComboBox;
			if (!ReferenceEquals(cmbBox, null)) //expand box size
				BeginInvoke(new Action<ComboBox>(cb => { cb.DroppedDown = true; }), cmbBox);
		}

		protected override void Dispose(bool disposing) {
			if (disposing && (components != null))
				components.Dispose();
			base.Dispose(disposing);
			// The brush, update streams, format, font and timer are released only on explicit
			// disposal.
			if (disposing) {
				if (m_hatchBrush != null) m_hatchBrush.Dispose();
				if (m_parameterUpdates != null) m_parameterUpdates.Dispose();
				if (m_listUpdates != null) m_listUpdates.Dispose();
				if (m_statusUpdates != null) m_statusUpdates.Dispose();
				if (m_headerFormat != null) m_headerFormat.Dispose();
				if (m_headerFont != null) m_headerFont.Dispose();
				if (m_rowHeaderUpdateTimer != null) m_rowHeaderUpdateTimer.Dispose();
			}
		}

		#endregion
		#region Helper Functions

		/// <summary>
		/// With this default, every value cell is hatched whenever IsOnline is true.
		/// </summary>
		protected virtual bool IsUpdated(Object tag) { return false; }

		protected virtual void LoadParameterEditor(DataGridViewCellEventArgs e) {}

		protected virtual void SetupUpdates(int start) {}

		protected virtual void UpdateForParamRead(TimedUpdateEventArgs e) {}
		protected virtual void UpdateForListValueChange(TimedUpdateEventArgs e) {}

		public virtual void UpdateRowForLastRead(DataGridViewRow dgvRow) {}

		#endregion
		#region Component Designer generated code

		/// <summary>
		/// Only ValueCol and IntValueCol are editable and NumberCol is frozen. The grey default
		/// cell background is replaced with Window by UpdateRowReadOnly for editable rows.
		/// </summary>
		private void InitializeComponent() {
			var resources = new ComponentResourceManager(typeof (BasicParameterDataGridView));
			var defaultCellStyle = new DataGridViewCellStyle();
			NumberCol = new DataGridViewTextBoxColumn();
			NameCol = new DataGridViewTextBoxColumn();
			ValueCol = new DataGridViewTextBoxColumn();
			UnitsCol = new DataGridViewTextBoxColumn();
			IntValueCol = new DataGridViewTextBoxColumn();
			DefaultCol = new DataGridViewTextBoxColumn();
			MinCol = new DataGridViewTextBoxColumn();
			MaxCol = new DataGridViewTextBoxColumn();
			((ISupportInitialize) this).BeginInit();
			SuspendLayout();
			// 
			// NumberCol
			// 
			NumberCol.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
			NumberCol.Frozen = true;
			resources.ApplyResources(NumberCol, "NumberCol");
			NumberCol.Name = "NumberCol";
			NumberCol.ReadOnly = true;
			NumberCol.Resizable = DataGridViewTriState.False;
			// 
			// NameCol
			// 
			resources.ApplyResources(NameCol, "NameCol");
			NameCol.Name = "NameCol";
			NameCol.ReadOnly = true;
			// 
			// ValueCol
			// 
			resources.ApplyResources(ValueCol, "ValueCol");
			ValueCol.Name = "ValueCol";
			ValueCol.SortMode = DataGridViewColumnSortMode.NotSortable;
			// 
			// UnitsCol
			// 
			resources.ApplyResources(UnitsCol, "UnitsCol");
			UnitsCol.Name = "UnitsCol";
			UnitsCol.ReadOnly = true;
			UnitsCol.SortMode = DataGridViewColumnSortMode.NotSortable;
			// 
			// IntValueCol
			// 
			resources.ApplyResources(IntValueCol, "IntValueCol");
			IntValueCol.Name = "IntValueCol";
			IntValueCol.SortMode = DataGridViewColumnSortMode.NotSortable;
			// 
			// DefaultCol
			// 
			resources.ApplyResources(DefaultCol, "DefaultCol");
			DefaultCol.Name = "DefaultCol";
			DefaultCol.ReadOnly = true;
			DefaultCol.SortMode = DataGridViewColumnSortMode.NotSortable;
			// 
			// MinCol
			// 
			resources.ApplyResources(MinCol, "MinCol");
			MinCol.Name = "MinCol";
			MinCol.ReadOnly = true;
			MinCol.SortMode = DataGridViewColumnSortMode.NotSortable;
			// 
			// MaxCol
			// 
			resources.ApplyResources(MaxCol, "MaxCol");
			MaxCol.Name = "MaxCol";
			MaxCol.ReadOnly = true;
			MaxCol.SortMode = DataGridViewColumnSortMode.NotSortable;
			// 
			// BasicParameterDataGridView
			// 
			resources.ApplyResources(this, "$this");
			Columns.AddRange(new DataGridViewColumn[] {NumberCol, NameCol, ValueCol, UnitsCol, IntValueCol, DefaultCol, MinCol, MaxCol});
			defaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
			defaultCellStyle.BackColor = SystemColors.Control;
			defaultCellStyle.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
			defaultCellStyle.ForeColor = SystemColors.ControlText;
			defaultCellStyle.SelectionBackColor = SystemColors.Highlight;
			defaultCellStyle.SelectionForeColor = SystemColors.HighlightText;
			defaultCellStyle.WrapMode = DataGridViewTriState.False;
			DefaultCellStyle = defaultCellStyle;
			MultiSelect = false;
			((ISupportInitialize) this).EndInit();
			ResumeLayout(false);
		}

		#endregion
		#region Input Validation
		/// <summary>
		/// The editing control calls this on every text change and shows the text in red when the
		/// result is not a success.
		/// </summary>
		public virtual ResultInfo ValidateCellEdit(DataGridViewRow dgvRow, int columnIndex, string newValue) {
			//Default allows all edits
			return ResultInfo.GetSuccessResult();
		}
		/// <summary>
		/// A text cell whose editor is BasicDgvTextBoxEditControl; Clone returns a new instance of
		/// the same type.
		/// </summary>
		protected class BasicDataGridViewTextBoxCell : DataGridViewTextBoxCell {
			public override Type EditType { get { return typeof (BasicDgvTextBoxEditControl); } }

			public override object Clone() {
				return new BasicDataGridViewTextBoxCell();
			}
		}

		/// <summary>
		/// Recolours its text after every change. The foreColor field remembers the colour, so a
		/// restyle through ApplyCellStyleToEditingControl does not reset it to the cell's colour.
		/// </summary>
		protected class BasicDgvTextBoxEditControl : DataGridViewTextBoxEditingControl {
			protected override void OnTextChanged(EventArgs e) {
				base.OnTextChanged(e);
				UpdateTextColor();
			}
			private Color foreColor = DefaultForeColor;
			private static readonly Color ErrorTextColor = Color.Red;
			/// <summary>
			/// The colour is left unchanged when there is no editing row, when the text is empty,
			/// or when validation returns null.
			/// </summary>
			internal void UpdateTextColor() {
				//We May enter this state when first editing a parameter in an instance
				if ((EditingControlRowIndex < 0) || string.IsNullOrEmpty(Text))
					return;
				var dataGridView = EditingControlDataGridView as BasicParameterDataGridView;
				var resultInfo = dataGridView.ValidateCellEdit(dataGridView.Rows[EditingControlRowIndex],
				                                               dataGridView.CurrentCell.ColumnIndex, Text);
				if (ReferenceEquals(resultInfo, null))
					return;
				if (resultInfo.IsSuccess) {
					ForeColor = DefaultForeColor;
					foreColor = DefaultForeColor;
				} else {
					ForeColor = ErrorTextColor;
					foreColor = ErrorTextColor;
				}
				Invalidate();
			}
			public override void ApplyCellStyleToEditingControl(DataGridViewCellStyle dataGridViewCellStyle) {
				dataGridViewCellStyle.ForeColor = foreColor;
				base.ApplyCellStyleToEditingControl(dataGridViewCellStyle);
			}
		}
		#endregion
		#region Helper Classes

		/// <summary>
		/// Holds an integer counter from 0 to 10 and paints "* " with an alpha of counter*255/20,
		/// so 10 gives 127, 5 gives 63 and 0 is invisible.
		/// </summary>
		protected class BasicDgvRowHeaderCell : DataGridViewRowHeaderCell {
			private BasicParameterDataGridView m_owner;

			public BasicDgvRowHeaderCell(BasicParameterDataGridView dataGridView) {
				m_owner = dataGridView;
				Value = 0;
			}

			public override Type FormattedValueType { [DebuggerStepThrough] get { return typeof (int); } }

			protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex,
			                              DataGridViewElementStates cellState, object value, object formattedValue, string errorText,
			                              DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle,
			                              DataGridViewPaintParts paintParts) {
				base.Paint(graphics, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue, errorText, cellStyle,
				           advancedBorderStyle, paintParts);
				var selected = (cellState & DataGridViewElementStates.Selected) != 0;
				var adjustedColor = Color.FromArgb(((int) value)*255/20,
				                                   selected ? cellStyle.SelectionForeColor : cellStyle.ForeColor);
				using (var brush = new SolidBrush(adjustedColor)) {
					graphics.DrawString("* ", m_owner.m_headerFont, brush, cellBounds, m_owner.m_headerFormat);
				}
			}
		}

		#endregion
	}
}

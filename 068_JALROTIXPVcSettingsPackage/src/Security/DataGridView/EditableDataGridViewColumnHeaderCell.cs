using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.Drawing;
using System.ComponentModel;
using System.Resources;

using JALROTIX.PVcValidationLibrary;
using JALROTIX.PVcSettingsPackage.Security.VM;
using JALROTIX.PVcBridgePackage.Interfaces;
using JALROTIX.PVcValidationUIPackage.Interfaces;

namespace JALROTIX.PVcSettingsPackage.Security.DataGridView
{
    /// <summary>
    /// Defines the behavior of a column header cell in PlanetVue DataGridView control.
    /// </summary>
    public class EditableDataGridViewColumnHeaderCell : DataGridViewColumnHeaderCell
    {

        #region Fields

        // whether a HeaderTextbox is currently being displayed by this type of header cell
        bool m_TextBoxShowing;

        // the bounds of the editor button
        Rectangle m_EditButtonBoundsValue = Rectangle.Empty;

        // whether the editor button was clicked while the edit textbox had the input focus
        bool m_LostFocusOnEditButtonClick;

        // the number of pixels of padding that are added to the left side of the cell as a result of the editor button
        int m_CurrentEditButtonPaddingOffset;

        // the original text of the column header, before editing
        string m_OriginalText = string.Empty;

        // text box used for editing text
        static HeaderTextbox m_TextBox = new HeaderTextbox();

        #endregion


        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="EditableDataGridViewColumnHeaderCell"/> class based on the specified base header cell. This constructor is used to support cloning.
        /// </summary>
        /// <param name="oldHeaderCell">The header cell on whose properties the new instance should be based.</param>
        public EditableDataGridViewColumnHeaderCell(DataGridViewColumnHeaderCell oldHeaderCell)
        {
            // Copies only the settable public state of the source cell, so Clone() yields a cell
            // of this type that keeps the menu, tooltip, value and tag.
            this.ContextMenuStrip = oldHeaderCell.ContextMenuStrip;
            this.ErrorText = oldHeaderCell.ErrorText;
            this.Tag = oldHeaderCell.Tag;
            this.ToolTipText = oldHeaderCell.ToolTipText;
            this.Value = oldHeaderCell.Value;
            this.ValueType = oldHeaderCell.ValueType;

            // Style is assigned only when the source has its own style, so a clone does not turn
            // inherited formatting into a local style.
            if (oldHeaderCell.HasStyle)
                this.Style = oldHeaderCell.Style;
        }

        /// <summary>
        /// Parameterless constructor used when the grid creates a header cell of this type
        /// directly.
        /// </summary>
        public EditableDataGridViewColumnHeaderCell()
            : base()
        {
        }

        #endregion

        #region Methods

        #region Public Methods

        /// <summary>
        /// Creates a copy of this cell.
        /// </summary>
        /// <returns>A copy of this cell.</returns>
        public override object Clone()
        {
            // Clone must return this subclass, or the grid would replace the cell with a plain
            // header cell that has no editor button.
            return new EditableDataGridViewColumnHeaderCell(this);
        }

        /// <summary>
        /// Displays a HeaderTextbox in place of the column header text.
        /// </summary>
        public void ShowHeaderTextBox()
        {
            // select an empty row if the current row is a new row
            if (this.DataGridView.CurrentRow != null && this.DataGridView.CurrentRow.IsNewRow)
                this.DataGridView.CurrentCell = null;

            // initialize textbox to hold text
            m_TextBox.Text = this.OwningColumn.HeaderText;
            // The text before editing is kept so HideHeaderTextBox can pass it to RenameRight as
            // the name being renamed.
            m_OriginalText = this.OwningColumn.HeaderText;
            // Sixteen characters at most in the editor.
            m_TextBox.MaxLength = 16;

            // The text box is static and shared by every header cell, so handlers are attached
            // only while this cell edits and are detached again in HideHeaderTextBox.
            HandleTextBoxEvents();

            // initialize the textbox bounds and visibility
            SetHeaderTextBoxBounds();
            
            // The text box is made visible and the showing flag is set before the box is added and
            // focused, so a LostFocus raised during focus sees the editor as open.
            m_TextBox.Visible = true;
            m_TextBoxShowing = true;

            this.DataGridView.Controls.Add(m_TextBox);

            // set focus on the textbox
            m_TextBox.Focus();

            // The cell is repainted so the editor button is drawn pressed while the text box
            // shows.
            this.DataGridView.InvalidateCell(this);
        }

        /// <summary>
        /// Hides the HeaderTextbox that is being displayed.
        /// </summary>
        /// <param name="update"><c>true</c> to update the underlying data to the value entered in the HeaderTextbox; otherwise <c>false</c>.</param>
        public void HideHeaderTextBox(bool update)
        {
            // Without this guard a second call, such as Escape followed by LostFocus, would remove
            // the box twice and apply the rename twice.
            if (m_TextBoxShowing)
            {
                // Both names are uppercased and trimmed before comparing, so " design" and
                // "DESIGN" count as the same and no rename is attempted.
                String toName = m_TextBox.Text.ToUpper().Trim();
                m_OriginalText = m_OriginalText.ToUpper().Trim();
                
                // update underlying data if required
                string name = m_OriginalText;
                // A rename is attempted only when changes are accepted and the name differs; if
                // RenameRight fails, the header goes back to the old name.
                if (update && string.Compare(m_OriginalText, toName) != 0)
                {
                    if (UserRightsVM.RenameRight(m_OriginalText, toName) == true)
                        name = toName;
                }
                
                // Reads the header text before the new name is written, so the field holds the
                // pre-edit text.
                m_OriginalText = this.OwningColumn.HeaderText;
                m_TextBoxShowing = false;
                m_TextBox.Visible = false;

                // Handlers are detached before the box leaves the grid, because removing a focused
                // control can raise LostFocus, which would call this method again.
                UnhandleTextBoxEvents();

                this.DataGridView.Controls.Remove(m_TextBox);
                // The header is set to the normalised old name or the new name, so after any edit
                // it shows uppercase text.
                this.OwningColumn.HeaderText = name;
                this.DataGridView.InvalidateCell(this);
            }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Gets the bounds of the editor button, measured against the top-left corner of the column header cell.
        /// </summary>
        protected Rectangle EditorButtonBounds
        {
            // The bounds are computed lazily, because Rectangle.Empty marks them as stale after
            // resizes and scrolls.
            get
            {
                if (m_EditButtonBoundsValue == Rectangle.Empty)
                    SetEditButtonBounds();

                return m_EditButtonBoundsValue;
            }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Called when the value of the <see cref="P:System.Windows.Forms.DataGridViewColumnHeaderCell.DataGridView"/> property changes.
        /// </summary>
        protected override void OnDataGridViewChanged()
        {
            // The cell is detached from a grid when DataGridView becomes null; there is nothing to
            // hook or measure then.
            if (this.DataGridView == null)
                return;

            // This subscribes again each time the cell joins a grid and never unsubscribes.
            HandleDataGridViewEvents();
            SetEditButtonBounds();

            base.OnDataGridViewChanged();
        }

        /// <summary>
        /// Called when the <see cref="T:System.Windows.Forms.DataGridView"/> scrolls.
        /// </summary>
        void DataGridView_Scroll(object sender, ScrollEventArgs e)
        {
            // hide any displayed HeaderTextBox if the DataGridView scrolls horizontally
            if (e.ScrollOrientation == ScrollOrientation.HorizontalScroll)
                ResetTextBox();
        }

        /// <summary>
        /// Called when the <see cref="P:System.Windows.Forms.DataGridViewColumn.DisplayIndex"/> property of a column changes.
        /// </summary>
        void DataGridView_ColumnDisplayIndexChanged(object sender, DataGridViewColumnEventArgs e)
        {
            // A moved column leaves the editor box and the cached button bounds at the old
            // position, so the edit is cancelled.
            ResetTextBox();
        }

        /// <summary>
        /// Called when the <see cref="P:System.Windows.Forms.DataGridViewColumn.Width"/> property of a column changes.
        /// </summary>
        void DataGridView_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
        {
            // A changed width moves the button and makes the text box the wrong width, so the edit
            // is cancelled.
            ResetTextBox();
        }

        /// <summary>
        /// Called when the value of the <see cref="P:System.Windows.Forms.DataGridView.ColumnHeadersHeight"/> property of a column changes.
        /// </summary>
        void DataGridView_ColumnHeadersHeightChanged(object sender, EventArgs e)
        {
            // Only the cached bounds are cleared; an open editor stays open when the header height
            // changes.
            InvalidateEditButtonBounds();
        }

        /// <summary>
        /// Called when the size of the grid changes.
        /// </summary>
        void DataGridView_SizeChanged(object sender, EventArgs e)
        {
            // Resizing the grid can move the header, so the edit is cancelled.
            ResetTextBox();
        }

        /// <summary>
        /// Called after the source of the data displayed by the <see cref="T:System.Windows.Forms.DataGridView"/> is changed.
        /// </summary>
        void DataGridView_DataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs e)
        {
            // Only a full reset, not single-item changes, cancels an open header edit.
            if (e.ListChangedType == ListChangedType.Reset)
                ResetTextBox();
        }

        /// <summary>
        /// Called when the data source of the <see cref="T:System.Windows.Forms.DataGridView"/> is changed.
        /// </summary>
        void DataGridView_DataSourceChanged(object sender, EventArgs e)
        {
            // A new data source can rebuild the columns, so the edit is cancelled.
            ResetTextBox();
        }

        /// <summary>
        /// Invalidates the editor button bounds and hides any displayed HeaderTextbox without updating.
        /// </summary>
        private void ResetTextBox()
        {
            // The bounds are cleared first so the next paint or hit test measures them again.
            InvalidateEditButtonBounds();

            // Hides without renaming, so a layout change never commits half-typed text.
            if (m_TextBoxShowing)
                HideHeaderTextBox(false);
        }
        #endregion

        #region Painting

        /// <summary>
        /// Paints the current <see cref="EditableDataGridViewColumnHeaderCell"/>.
        /// </summary>
        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState, object value,
            object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            // paint the base content
            base.Paint(graphics, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);

            // paint the editor button
            Rectangle buttonBounds = EditorButtonBounds;

            // The button can shrink to zero or below on a narrow or short header; it is then not
            // drawn.
            if (buttonBounds.Width >= 1 && buttonBounds.Height >= 1)
            {
                // With visual styles, the "..." button is drawn pressed while editing.
                if (Application.RenderWithVisualStyles)
                {
                    PushButtonState state = PushButtonState.Normal;
                    if (m_TextBoxShowing)
                        state = PushButtonState.Pressed;

                    ButtonRenderer.DrawButton(graphics, buttonBounds, "...", this.InheritedStyle.Font, false, state);
                }
                else
                {
                    // paint the required type of button
                    int offset = 0;

                    // Without visual styles, a plain button with a drawn arrow is used instead.
                    PushButtonState state = PushButtonState.Normal;
                    if (m_TextBoxShowing)
                    {
                        state = PushButtonState.Pressed;
                        // Moves the arrow one pixel right and down so the pressed button looks
                        // pushed in.
                        offset = 1;
                    }

                    ButtonRenderer.DrawButton(graphics, buttonBounds, state);

                    // paint a simple triangular down arrow on the button
                    graphics.FillPolygon(
                        SystemBrushes.ControlText,
                        new Point[] {
                        new Point(buttonBounds.Width / 2 + buttonBounds.Left - 1 + offset, buttonBounds.Height*3/4 + buttonBounds.Top - 1 + offset),
                        new Point(buttonBounds.Width / 4 + buttonBounds.Left + offset, buttonBounds.Height / 2 + buttonBounds.Top - 1 + offset),
                        new Point(buttonBounds.Width*3/4 + buttonBounds.Left - 1 + offset, buttonBounds.Height / 2 + buttonBounds.Top - 1 + offset) }
                    );
                }
            }
        }

        /// <summary>
        /// Called when the control has been clicked.
        /// </summary>
        /// <param name="e">A <see cref="T:System.Windows.Forms.DataGridViewCellMouseEventArgs"/> that contains the event data.</param>
        protected override void OnMouseDown(DataGridViewCellMouseEventArgs e)
        {
            // A click on the button that just took focus from the text box already closed the
            // editor; this swallows that click so the editor does not reopen at once.
            if (m_LostFocusOnEditButtonClick)
            {
                m_LostFocusOnEditButtonClick = false;
                return;
            }

            // Row index -1 selects the column header row.
            Rectangle headerBounds = this.DataGridView.GetCellDisplayRectangle(e.ColumnIndex, -1, false);

            // return if the column is resizable, and e represents a mouse-down event on the resize bar, not on the button
            if (OwningColumn.Resizable == DataGridViewTriState.True)
            {
                // Clicks within 6 pixels of an edge belong to column resizing. Because && binds
                // tighter than ||, the left-edge test applies in either layout direction.
                if (this.DataGridView.RightToLeft == System.Windows.Forms.RightToLeft.No && headerBounds.Width - e.X < 6 || e.X < 6)
                    return;
            }

            // Pixels of a partly scrolled-off first column; used to shift the click into the
            // coordinates of the cached button bounds.
            int dx = 0;

            // get the number of pixels of the column header that are to the left of the visible bounds of the DataGridView control
            if (this.DataGridView.RightToLeft == RightToLeft.No && this.DataGridView.FirstDisplayedScrollingColumnIndex == this.ColumnIndex)
                dx = this.DataGridView.FirstDisplayedScrollingColumnHiddenWidth;

            // e.X and e.Y are relative to the cell, while the button bounds are relative to the
            // grid, so the header origin is added first.
            if (EditorButtonBounds.Contains(e.X + headerBounds.Left - dx, e.Y + headerBounds.Top))
            {
                // A pending cell edit is committed before the header editor takes focus.
                if (this.DataGridView.IsCurrentCellInEditMode)
                {
                    // Commits the cell edit that is in progress.
                    this.DataGridView.EndEdit();

                    // end edits on the current record of any parent binding managers in the case of master/detail scenarios
                    BindingSource dataSource = this.DataGridView.DataSource as BindingSource;
                    // Also ends the edit on a BindingSource data source, so the underlying record
                    // is committed as well.
                    if (dataSource != null)
                        dataSource.EndEdit();
                }

                // Opens the editor only for clicks inside the button; other clicks fall through to
                // base sorting and selection.
                ShowHeaderTextBox();
            }

            // The base handler always runs, including after the editor opens.
            base.OnMouseDown(e);
        }
        #endregion

        #region HeaderTextbox Events Handlers
        // The user hit the Enter key while typing in the Headertextbox
        void EditTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter commits the rename and Escape discards it. Other keys pass through to the box.
            switch (e.KeyCode)
            {
                // Enter commits and hides the editor.
                case Keys.Return:
                    HideHeaderTextBox(true);
                    break;

                // Escape hides the editor without renaming.
                case Keys.Escape:
                    HideHeaderTextBox(false);
                    break;
            }
        }

        // The textbox lost the input focus
        void EditTextBox_LostFocus(object sender, EventArgs e)
        {
            // don't show the HeaderTextbox when user clicks on EditorButton
            Rectangle buttonBounds = EditorButtonBounds;
            // Marks a click on the button so the OnMouseDown that follows is ignored instead of
            // reopening the editor.
            if (buttonBounds.Contains(this.DataGridView.PointToClient(new Point(Control.MousePosition.X, Control.MousePosition.Y))))
                m_LostFocusOnEditButtonClick = true;

            // hide HeaderTextBox containing invalid values
            if (m_TextBoxShowing)
                HideHeaderTextBox(true);
        }

        #endregion
        // General method that adds the event handlers of interest to the owning DataGridView control.
        void HandleDataGridViewEvents()
        {
            // Subscribes to every grid event that can move or invalidate the header editor.
            this.DataGridView.Scroll += DataGridView_Scroll;
            this.DataGridView.ColumnDisplayIndexChanged += DataGridView_ColumnDisplayIndexChanged;
            this.DataGridView.ColumnWidthChanged += DataGridView_ColumnWidthChanged;
            this.DataGridView.ColumnHeadersHeightChanged += DataGridView_ColumnHeadersHeightChanged;
            this.DataGridView.SizeChanged += DataGridView_SizeChanged;
            this.DataGridView.DataSourceChanged += DataGridView_DataSourceChanged;
            this.DataGridView.DataBindingComplete += DataGridView_DataBindingComplete;
        }

        /// <summary>
        /// Attaches the shared text box's key and focus handlers to this cell.
        /// </summary>
        void HandleTextBoxEvents()
        {
            if (m_TextBox != null)
            {
                m_TextBox.LostFocus += EditTextBox_LostFocus;
                m_TextBox.KeyDown += EditTextBox_KeyDown;
            }
        }

        /// <summary>
        /// Detaches them again so another header cell can use the shared box.
        /// </summary>
        void UnhandleTextBoxEvents()
        {
            if (m_TextBox != null)
            {
                m_TextBox.LostFocus -= EditTextBox_LostFocus;
                m_TextBox.KeyDown -= EditTextBox_KeyDown;
            }
        }

        /// <summary>
        /// Rectangle.Empty acts as the "recompute" marker read by EditorButtonBounds.
        /// </summary>
        void InvalidateEditButtonBounds()
        {
            if (m_EditButtonBoundsValue != Rectangle.Empty)
                m_EditButtonBoundsValue = Rectangle.Empty;
        }

        // Sets the bounds for the editor button
        void SetEditButtonBounds()
        {
            // get the rectangle of the header cell
            Rectangle headerBounds = this.DataGridView.GetCellDisplayRectangle(this.ColumnIndex, -1, false);

            // start with the largest possible width and height for the editor button
            int buttonSize = this.InheritedStyle.Font.Height + 5;

            // calculate the height that's available for the button
            Rectangle dummy = BorderWidths(this.DataGridView.AdjustColumnHeaderBorderStyle(this.DataGridView.AdvancedColumnHeadersBorderStyle, new DataGridViewAdvancedBorderStyle(), false, false));
            // Height taken by borders, padding and one spare pixel, with 2 more pixels under
            // visual styles; this caps the button size.
            int availableHeight = 1 + dummy.Top + dummy.Height + this.InheritedStyle.Padding.Vertical;
            // Visual styles count only when both the application and the grid enable them.
            bool renderWithVisualStyles = Application.RenderWithVisualStyles && this.DataGridView.EnableHeadersVisualStyles;
            if (renderWithVisualStyles)
                availableHeight += 2;

            // shrink the button if it is too big to fit in the available height or width
            if (buttonSize > this.DataGridView.ColumnHeadersHeight - availableHeight)
                buttonSize = this.DataGridView.ColumnHeadersHeight - availableHeight;
            // The button keeps at least 3 pixels of the header's width free.
            if (buttonSize > headerBounds.Width - 3)
                buttonSize = headerBounds.Width - 3;

            // calculate the button location
            int top = renderWithVisualStyles ? 4 : 1;
            // The button sits at the bottom of the header, 4 pixels up with visual styles and 1
            // without. The cache is in grid coordinates and goes stale on scroll.
            int buttonTop = headerBounds.Bottom - buttonSize - top;

            // Horizontal position of the button; its side depends on the layout direction.
            int left;
            // Gap between the button and the cell edge: 3 pixels with visual styles, 1 without.
            int horizontalOffset = renderWithVisualStyles ? 3 : 1;

            // The button goes at the right edge in left-to-right layout and at the left edge
            // otherwise.
            if (this.DataGridView.RightToLeft == System.Windows.Forms.RightToLeft.No)
                left = headerBounds.Right - buttonSize - horizontalOffset;
            else
                left = headerBounds.Left + horizontalOffset;

            // The button is square: buttonSize by buttonSize.
            m_EditButtonBoundsValue = new Rectangle(left, buttonTop, buttonSize, buttonSize);

            // update the padding if necessary
            AdjustPadding(buttonSize + horizontalOffset);
        }

        // Adjust the padding to compensate for the presence of the editor button.
        void AdjustPadding(int newEditButtonPaddingOffset)
        {
            // Adds only the change in width to the right padding, so repeated calls do not stack.
            // Example: an offset of 20 followed by 23 adds 20 and then 3.
            int diff = newEditButtonPaddingOffset - m_CurrentEditButtonPaddingOffset;
            // Padding changes only when the offset changes.
            if (diff != 0)
            {
                // Records the applied offset so the next call adds only the difference.
                m_CurrentEditButtonPaddingOffset = newEditButtonPaddingOffset;
                // Reserves room on the right for the button.
                Padding newPadding = new Padding(0, 0, diff, 0);
                // Writing Style gives the cell its own style, which is then copied by the cloning
                // constructor.
                this.Style.Padding = Padding.Add(this.InheritedStyle.Padding, newPadding);
            }
        }

        // Positions the HeaderTextbox on top of the current column header text.
        void SetHeaderTextBoxBounds()
        {
            // get the rectangle of the header cell
            Rectangle cellBounds = this.DataGridView.GetCellDisplayRectangle(this.ColumnIndex, -1, false);

            // The box starts at the left edge of the cell.
            int left = cellBounds.Left;

            // Aligned with the top of the button.
            int top = EditorButtonBounds.Top;

            // The width leaves room for the button plus 3 pixels. Example: a 100-pixel cell with a
            // 20-pixel button gives 77.
            int width = cellBounds.Width - EditorButtonBounds.Width - 3;

            // The height is fixed at 24 pixels and does not follow the header height.
            int height = 24;

            // These bounds are in grid coordinates, because the box is added to the grid's
            // Controls.
            m_TextBox.Bounds = new Rectangle(left, top, width, height);
        }
        #endregion

    }
}

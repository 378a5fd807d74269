/*
 * Shows a cell's stored color as a filled swatch and, while the cell is selected, a small edit
 * button at its right edge (left edge in right-to-left grids); pressing that button changes the
 * value. The value is kept as the uint that ColorPalette.TranslateColor makes from a Color, and
 * Paint turns it back into a Color for the swatch. Paint places the button through
 * GetEditButtonBounds using the painted bounds. OnMouseDown hit-tests against EditorButtonBounds,
 * which repeats the same geometry from the grid's display rectangle and also widens the cell's
 * right padding by the button width. When ColorPalette.IsMono is set, the button is drawn as a
 * plain square, and a press toggles the value between black and ColorPressedButton instead of
 * opening ColorPickerDialog.
 */
using System;
using System.Linq;
using System.Windows;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using JALROTIX.PVcCommonLibrary.Designtime;

namespace JALROTIX.CommonLibrary.Designtime.DataGridView
{
    // a cell that lets you pick a color
    /// <summary>
    /// A cell for the column that shows a color swatch. You can click on the color and it brings up the color picker dialog.
    /// </summary>
    public class ColorPickerCell : DataGridViewTextBoxCell
    {
        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public ColorPickerCell()
        {
            // default value
            this.Value = ColorPalette.TranslateColor(System.Drawing.Color.White) ;
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Resizable attribute - not resizable
        /// </summary>
        public override bool Resizable
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Property - IsReadOnly - to stop text from being edited
        /// </summary>
        public override bool ReadOnly
        {
            get
            {
                // Reporting read-only keeps the grid from starting a text edit on this cell; in
                // this class the value is changed in OnMouseDown.
                return true;
            }
        }

        /// <summary>
        /// Helper function to get the edit button bounds
        /// </summary>
        /// <param name="cellBounds"></param>
        /// <returns></returns>
        Rectangle GetEditButtonBounds(Rectangle cellBounds)
        {
            // The button height starts at the font height plus 5 and is then clamped to fit the
            // column header height and the cell width; e.g. a 13-pixel font gives 18, kept unless
            // ColumnHeadersHeight minus borders and padding is below 18 or the cell is under 20
            // pixels wide.
            int buttonSize = this.InheritedStyle.Font.Height + 5;
            // Border widths come from the grid's column header border style, so the button is
            // sized as if it sat in a header cell.
            Rectangle BorderWidths = this.BorderWidths(DataGridView.AdjustColumnHeaderBorderStyle(DataGridView.AdvancedColumnHeadersBorderStyle, new DataGridViewAdvancedBorderStyle(), false, false));
            int bordersAndPadding = (1 + BorderWidths.Top) + BorderWidths.Height;
            bordersAndPadding += this.InheritedStyle.Padding.Vertical;
            // Visual styles count only when the application renders with them and the grid enables
            // them for headers; they add 2 to the reserved space and widen the margins below.
            bool useVisualStyles = System.Windows.Forms.Application.RenderWithVisualStyles && DataGridView.EnableHeadersVisualStyles;
            if (useVisualStyles)
            {
                bordersAndPadding += 2;
            }
            if (buttonSize > (DataGridView.ColumnHeadersHeight - bordersAndPadding))
            {
                buttonSize = DataGridView.ColumnHeadersHeight - bordersAndPadding;
            }
            if (buttonSize > (cellBounds.Width - 2))
            {
                buttonSize = cellBounds.Width - 2;
            }
            int bottomMargin = useVisualStyles ? 4 : 1;
            // The button hugs the cell bottom: with visual styles, an 18-pixel button and a cell
            // bottom at 40, y = 40 - 18 - 4 = 18.
            int y = (cellBounds.Bottom - buttonSize) - bottomMargin;
            int sideMargin = useVisualStyles ? 3 : 1;
            int x = 0;
            // In left-to-right grids the button sits at the right edge, otherwise at the left
            // edge, inset by the side margin.
            if (DataGridView.RightToLeft == RightToLeft.No)
            {
                x = (cellBounds.Right - buttonSize) - sideMargin;
            }
            else
            {
                x = cellBounds.Left + sideMargin;
            }
            // The rectangle is 3 pixels wider than it is tall, e.g. 21 by 18.
            return new Rectangle(x, y, buttonSize + 3, buttonSize);
        }
        /// <summary>
        /// Last button rectangle computed by SetEditButtonBounds, in grid coordinates.
        /// </summary>
        Rectangle editButtonBoundsValue = Rectangle.Empty;
        /// <summary>
        /// Right-padding width currently added to the style for the button; it starts at 0, so the
        /// first AdjustPadding call adds the full width.
        /// </summary>
        int currentEditButtonPaddingOffset;

        /// <summary>
        /// Property - nice wrapper function to get button boundays. Recomputes values and returns a rectangle
        /// </summary>
        protected Rectangle EditorButtonBounds
        {
            get
            {
                // Each read recomputes the bounds and may change the cell's padding, so the result
                // follows column resizes and scrolling.
                this.SetEditButtonBounds();
                return this.editButtonBoundsValue;
            }
        }

        /// <summary>
        /// Calls the helper function to get the bounds and sets it to a member variable.
        /// </summary>
        void SetEditButtonBounds()
        {
            // Uses the on-screen part of this cell in grid coordinates, so the cell must belong to
            // a grid row and column; the arithmetic that follows repeats GetEditButtonBounds.
            Rectangle cellBounds = this.DataGridView.GetCellDisplayRectangle(this.ColumnIndex, this.RowIndex, false);
            int buttonSize = this.InheritedStyle.Font.Height + 5;
            Rectangle BorderWidths = this.BorderWidths(DataGridView.AdjustColumnHeaderBorderStyle(DataGridView.AdvancedColumnHeadersBorderStyle, new DataGridViewAdvancedBorderStyle(), false, false));
            int bordersAndPadding = (1 + BorderWidths.Top) + BorderWidths.Height;
            bordersAndPadding += this.InheritedStyle.Padding.Vertical;
            bool useVisualStyles = System.Windows.Forms.Application.RenderWithVisualStyles && DataGridView.EnableHeadersVisualStyles;
            if (useVisualStyles)
            {
                bordersAndPadding += 2;
            }
            if (buttonSize > (DataGridView.ColumnHeadersHeight - bordersAndPadding))
            {
                buttonSize = DataGridView.ColumnHeadersHeight - bordersAndPadding;
            }
            if (buttonSize > (cellBounds.Width - 2))
            {
                buttonSize = cellBounds.Width - 2;
            }
            int bottomMargin = useVisualStyles ? 4 : 1;
            int y = (cellBounds.Bottom - buttonSize) - bottomMargin;
            int sideMargin = useVisualStyles ? 3 : 1;
            int x = 0;
            if (DataGridView.RightToLeft == RightToLeft.No)
            {
                x = (cellBounds.Right - buttonSize) - sideMargin;
            }
            else
            {
                x = cellBounds.Left + sideMargin;
            }
            editButtonBoundsValue = new Rectangle(x, y, buttonSize + 3, buttonSize);
            // The reserved padding is the button size plus its side margin, e.g. 18 + 3 = 21, not
            // the drawn width.
            AdjustPadding(buttonSize + sideMargin);
        }

        /// <summary>
        /// Adjusts the top/bottom left/right margins
        /// </summary>
        /// <param name="newDropDownButtonPaddingOffset"></param>
        void AdjustPadding(int newDropDownButtonPaddingOffset)
        {
            // Only the change since the last call is applied: going from 0 to 21 adds 21 to the
            // right padding, and a later call with 21 does nothing.
            int diffOFfset = newDropDownButtonPaddingOffset - currentEditButtonPaddingOffset;
            if (diffOFfset != 0)
            {
                currentEditButtonPaddingOffset = newDropDownButtonPaddingOffset;
                Padding paddingDiff = new Padding(0, 0, diffOFfset, 0);
                // The new right padding is computed from the inherited style and stored on the
                // cell's own style.
                this.Style.Padding = Padding.Add(this.InheritedStyle.Padding, paddingDiff);
            }
        }

        /// <summary>
        /// Overriden since the base class doesn't paint
        /// </summary>
        /// <param name="graphics"></param>
        /// <param name="clipBounds"></param>
        /// <param name="cellBounds"></param>
        /// <param name="rowIndex"></param>
        /// <param name="elementState"></param>
        /// <param name="value"></param>
        /// <param name="formattedValue"></param>
        /// <param name="errorText"></param>
        /// <param name="cellStyle"></param>
        /// <param name="advancedBorderStyle"></param>
        /// <param name="paintParts"></param>
        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates elementState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            // Clearing the formatted value makes the base text box cell paint its background and
            // borders without any text, which leaves room for the swatch.
            formattedValue = null;
            base.Paint(graphics, clipBounds, cellBounds, rowIndex, elementState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);

            // where to put sample, how big
            Rectangle workingArea = new Rectangle();
            // For a cell at (0,0) sized 100 by 22, the swatch is at (3,1) and sized 94 by 16.
            GetDisplayLayout(cellBounds, ref workingArea);

            // see what color is set
            SolidBrush brush;
            // Only a boxed uint is treated as a color; any other value, including null, paints the
            // swatch in the style's back color.
            if ((value != null) && value.GetType() == typeof(uint))
            {
                Color MyColor = ColorPalette.TranslateColor((uint)value);
                brush = new SolidBrush(MyColor);
            }
            else
            {
                brush = new SolidBrush(cellStyle.BackColor);
            }

            // sample
            graphics.FillRectangle(brush, workingArea);
            graphics.DrawRectangle(Pens.White, workingArea);
            brush.Dispose();

            // The edit button is drawn only on selected cells, which matches OnMouseDown ignoring
            // presses on unselected ones.
            if ((elementState & DataGridViewElementStates.Selected) != 0)
            {
                Rectangle rect = GetEditButtonBounds(cellBounds);
                // A cell too narrow or short for the clamped size yields a zero or negative size,
                // and nothing more is drawn.
                if (rect.Width < 1 || rect.Height < 1)
                    return;

                if (!ColorPalette.IsMono)
                {
                    PushButtonState state = PushButtonState.Normal;
                    ButtonRenderer.DrawButton(graphics, rect, "...", InheritedStyle.Font, false, state);
                }
                else
                {
                    // This branch reads the cell's own Value rather than the value argument and
                    // casts it straight to uint.
                    Color colorValue = ColorPalette.TranslateColor((uint)Value);
                    Color ColorPressedButton = Color.FromArgb(248, 248, 248);

                    SolidBrush br;
                    // The fill is the opposite of the stored color: a black value fills with
                    // ColorPressedButton, any other value fills black, and the outline uses the
                    // stored color.
                    if (colorValue.R == 0 && colorValue.G == 0 && colorValue.B == 0)
                    {
                        br = new SolidBrush(ColorPressedButton);
                    }
                    else
                    {
                        br = new SolidBrush(Color.Black);
                    }
                    // The square moves down one pixel, loses 3 pixels of height when taller than
                    // 3, and takes a width of height plus 1; an 18-pixel-tall button becomes 16
                    // wide and 15 tall.
                    rect.Y += 1;
                    if (rect.Height > 3)
                        rect.Height -= 3;
                    rect.Width = rect.Height + 1;

                    graphics.FillRectangle(br, rect);
                    graphics.DrawRectangle(new Pen(colorValue), rect);
                }
            }
        }

        /// <summary>
        /// Helper function to get the cell boundaries
        /// </summary>
        /// <param name="CellRect"></param>
        /// <param name="colorBoxRect"></param>
        protected virtual void GetDisplayLayout(Rectangle CellRect, ref Rectangle colorBoxRect)
        {
            // Leaves 3 pixels at each side, 1 at the top and 5 at the bottom of the cell.
            colorBoxRect.X = CellRect.X + 3;
            colorBoxRect.Y = CellRect.Y + 1;
            colorBoxRect.Size = new System.Drawing.Size(CellRect.Width - 6, CellRect.Height - 6);
        }

        /// <summary>
        /// Overriden to bring up the ColorPicker dialog.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseDown(DataGridViewCellMouseEventArgs e)
        {
            int rowIndex = e.RowIndex;
            int columnIndex = e.ColumnIndex;
            // Presses on header cells arrive with a negative row or column index and are ignored.
            if ((rowIndex < 0) || (columnIndex < 0))
            {
                return;
            }
            // A press on a cell that is not yet selected does nothing here and never reaches the
            // base handler; only an already selected cell can have its button hit.
            if (this.DataGridView.Rows[rowIndex].Cells[columnIndex].Selected)
            {
                // resizable?
                Rectangle cellDisplayRectangle = this.DataGridView.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false);
                // When the owning column is resizable, presses within 6 pixels of the right edge
                // (in left-to-right grids) or of the left edge return early without calling the
                // base handler; ColorPickerColumn always reports False here.
                if (this.OwningColumn.Resizable == DataGridViewTriState.True)
                {
                    if (((this.DataGridView.RightToLeft == RightToLeft.No) && ((cellDisplayRectangle.Width - e.X) < 6)) || (e.X < 6))
                    {
                        return;
                    }
                }

                int offset = 0;
                // In a left-to-right grid, when this cell is the first displayed scrolling column
                // in the first displayed row, the column's hidden width is subtracted from the x
                // position before the hit test.
                if ((this.DataGridView.RightToLeft == RightToLeft.No) && ((this.DataGridView.FirstDisplayedScrollingColumnIndex == this.ColumnIndex) && (this.DataGridView.FirstDisplayedScrollingRowIndex == this.RowIndex)))
                {
                    offset = this.DataGridView.FirstDisplayedScrollingColumnHiddenWidth;
                }

                // if gridview is read-only, shouldn't get here
                if (this.EditorButtonBounds.Contains((e.X + cellDisplayRectangle.Left) - offset, e.Y + cellDisplayRectangle.Top))
                {
                    // Reached only when the press point falls inside EditorButtonBounds; the point
                    // is first moved into grid coordinates by adding the display rectangle's
                    // origin.
                    if (!ColorPalette.IsMono)
                    {
                        // The dialog opens on blue rather than the current value; any result other
                        // than OK leaves Value unchanged, and the dialog is disposed after either
                        // result.
                        ColorPickerDialog dlg = new ColorPickerDialog(System.Drawing.Color.Blue);
                        if (dlg.ShowDialog() == DialogResult.OK)
                        {
                            this.Value = ColorPalette.TranslateColor(dlg.SelectedValue);
                        }
                        dlg.Dispose();
                    }
                    else
                    {
                        Color colorValue = ColorPalette.TranslateColor((uint)Value);
                        // Any nonzero channel turns the value black, and a black value becomes
                        // ColorPressedButton, so repeated presses alternate between the two.
                        if ((colorValue.R > 0) || (colorValue.G > 0) || (colorValue.B > 0))
                        {
                            this.Value = ColorPalette.TranslateColor(System.Drawing.Color.Black);
                        }
                        else
                        {
                            Color ColorPressedButton = Color.FromArgb(248, 248, 248);
                            this.Value = ColorPalette.TranslateColor( ColorPressedButton);
                        }
                    }
                }
                // The base handler runs for every press on a selected cell that passed the
                // resize-edge check, whether or not the button was hit.
                base.OnMouseDown(e);
            }
        }

        #endregion
    }
}

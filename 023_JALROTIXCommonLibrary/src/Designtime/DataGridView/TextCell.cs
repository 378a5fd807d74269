/*
 * Shows a single-line string, trimmed to fit the cell, and while the cell is selected draws a
 * "..." button beside it; pressing that button opens a text dialog and stores the edited string
 * back as the value. When the owning column is a TextColumn, it chooses between VariableTextDialog
 * and the plain TextDialog. VariableTextDialog is given a tag list from the column's global data
 * service. Paint places the button through GetEditButtonBounds, and OnMouseDown hit-tests through
 * EditorButtonBounds; both compute the same vertically centred rectangle, and both widen the
 * cell's right padding by the button width. Dialog results longer than 255 characters are cut to
 * that length after a warning.
 */
using System;
using System.Linq;
using System.Windows;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using JALROTIX.PVcCommonLibrary.Designtime;
using JALROTIX.PVcGlobalDataService.Interfaces;
using System.Drawing.Drawing2D;

namespace JALROTIX.CommonLibrary.Designtime.DataGridView
{
    /// <summary>
    /// A cell for the column that shows a text. You can click on the edit button and it brings up a text dialog.
    /// </summary>
    public class TextCell : DataGridViewTextBoxCell 
    {
        #region Constnats
        /// <summary>
        /// Limit applied to dialog results in OnMouseDown and returned by MaxInputLength.
        /// </summary>
        const int MAX_TEXT_LEN = 255;
        #endregion

        #region Construction

        /// <summary>
        /// Constructor to initialize default values
        /// </summary>
        public TextCell()
        {
            // default value
            this.Value = string.Empty;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Maximum number of characters that can be entered
        /// </summary>
        public override int MaxInputLength
        {
            get
            {
                // Reads always return MAX_TEXT_LEN; the setter hands its value to the base class
                // without changing what this getter returns.
                return MAX_TEXT_LEN;
            }
            set
            {
                base.MaxInputLength = value;
            }
        }
        #endregion

        #region Graphics Helper Functions

        /// <summary>
        /// Last button rectangle computed by SetEditButtonBounds, in grid coordinates.
        /// </summary>
        Rectangle editButtonBoundsValue = Rectangle.Empty;
        /// <summary>
        /// Right-padding width currently added to the style for the button; it starts at 0, so the
        /// first AdjustPadding call adds the whole width.
        /// </summary>
        int currentEditButtonPaddingOffset;

        /// <summary>
        /// Helper function to get the edit button bounds
        /// </summary>
        /// <param name="cellBounds"></param>
        /// <returns></returns>
        Rectangle GetEditButtonBounds(Rectangle cellBounds)
        {
            Rectangle rect;
            // Here the size starts from the grid's font, and the cell's own style padding is
            // subtracted rather than the inherited one; a 13-pixel font gives 18 before clamping
            // to the header height and to the cell width less 2.
            int buttonSize = DataGridView.Font.Height + 5;
            Rectangle BorderWidths = this.BorderWidths(DataGridView.AdjustColumnHeaderBorderStyle(DataGridView.AdvancedColumnHeadersBorderStyle, new DataGridViewAdvancedBorderStyle(), false, false));
            int bordersAndPadding = (1 + BorderWidths.Top) + BorderWidths.Height;
            bordersAndPadding += this.Style.Padding.Vertical;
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
            // Left-to-right grids put the button at the right edge and right-to-left grids at the
            // left edge, inset by a side margin of 3 with visual styles or 1 without.
            if (DataGridView.RightToLeft == RightToLeft.No)
            {
                x = (cellBounds.Right - buttonSize) - sideMargin;
            }
            else
            {
                x = cellBounds.Left + sideMargin;
            }
            rect = new Rectangle(x, y, buttonSize + 3, buttonSize);
            // The bottom-aligned y is replaced by a vertically centred one: a cell at y 10 that is
            // 24 tall with an 18-pixel button gives 10 + (24 - 18) / 2 = 13.
            rect.Y = cellBounds.Y + (cellBounds.Height - rect.Height) / 2;
            // This is called from Paint, so painting a selected cell can change its padding; the
            // reserved width is button size plus side margin, e.g. 18 + 3 = 21.
            AdjustPadding(buttonSize + sideMargin);
            return rect;
        }

        /// <summary>
        /// Property - nice wrapper function to get button boundays. Recomputes values and returns a rectangle
        /// </summary>
        protected Rectangle EditorButtonBounds
        {
            get
            {
                // Every read recomputes the rectangle from the current display rectangle, so it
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
            // The cell must belong to a grid row and column; the rest repeats GetEditButtonBounds
            // using the on-screen rectangle in grid coordinates.
            Rectangle cellBounds = this.DataGridView.GetCellDisplayRectangle(this.ColumnIndex, this.RowIndex, false);
            int buttonSize = this.DataGridView.Font.Height + 5;
            Rectangle BorderWidths = this.BorderWidths(DataGridView.AdjustColumnHeaderBorderStyle(DataGridView.AdvancedColumnHeadersBorderStyle, new DataGridViewAdvancedBorderStyle(), false, false));
            int bordersAndPadding = (1 + BorderWidths.Top) + BorderWidths.Height;
            bordersAndPadding += this.Style.Padding.Vertical;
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
            editButtonBoundsValue.Y = cellBounds.Y + (cellBounds.Height - editButtonBoundsValue.Height) / 2;
            AdjustPadding(buttonSize + sideMargin);
        }

        /// <summary>
        /// Adjusts the top/bottom left/right margins
        /// </summary>
        /// <param name="newDropDownButtonPaddingOffset"></param>
        void AdjustPadding(int newDropDownButtonPaddingOffset)
        {
            // Only the change since the last call is applied: going from 0 to 21 adds 21 to the
            // right padding, and repeated calls with 21 leave it alone.
            int diffOFfset = newDropDownButtonPaddingOffset - currentEditButtonPaddingOffset;
            if (diffOFfset != 0)
            {
                currentEditButtonPaddingOffset = newDropDownButtonPaddingOffset;
                Padding paddingDiff = new Padding(0, 0, diffOFfset, 0);
                // The extra width is added to the cell's own style padding, which is also the
                // padding the size calculation subtracts.
                this.Style.Padding = Padding.Add(this.Style.Padding, paddingDiff);
            }
         }

        #endregion

        #region Handlers

        /// <summary>
        /// Service taken from the owning TextColumn on each button press; if the owning column is
        /// not a TextColumn, the value from an earlier press remains.
        /// </summary>
        JALROTIX.PVcGlobalDataService.Interfaces.IPVcGlobalDataService m_GlobalDataServiceCell;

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
            // Clearing the formatted value lets the base cell paint its background and borders
            // with no text; the text is drawn below instead.
            formattedValue = null;
            base.Paint(graphics, clipBounds, cellBounds, rowIndex, elementState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);
            PushButtonState state = PushButtonState.Normal;
            // Null and empty values both print as an empty string.
            string valToPrint = (string) value;
            if (string.IsNullOrEmpty(valToPrint))
            {
                valToPrint = "";
            }

            RectangleF rF;
            SizeF sF = new SizeF();
            // Line breaks are removed so the text is measured and drawn on one line.
            valToPrint = valToPrint.Replace("\n","");
        sF = graphics.MeasureString(valToPrint, cellStyle.Font);
            // Vertical offset that centres the measured text: a 24-pixel cell with 15-pixel-high
            // text gives 4.5.
            float test2 = ((cellBounds.Height - sF.Height) / 2);
            rF = new RectangleF(cellBounds.X + 2, cellBounds.Y + test2 , sF.Width, sF.Height);
            // Unselected cells draw only the text, with no button.
            if ((elementState & DataGridViewElementStates.Selected) == 0)
            {
                int rMid = cellBounds.Width;

                // Text wider than the cell is cut by the same fraction as the width: a 100-pixel
                // cell and 250-pixel text give 40 percent, so 50 characters become 20.
                if (rMid < sF.Width)
                {
                    int maxLength = Convert.ToInt32(sF.Width);
                    int percentCol = (100 * rMid) / maxLength;
                    int newStrLen = (valToPrint.Length * percentCol) / 100;
                    if (newStrLen < 0)
                        newStrLen = 0;
                    valToPrint = valToPrint.Substring(0, newStrLen);
                }

                graphics.DrawString(valToPrint, cellStyle.Font, Brushes.Black, rF );
                return;
            }

            // Selected cells keep room for the button, so the text only gets the width the button
            // does not take.
            Rectangle rect = GetEditButtonBounds(cellBounds);
            int rMid1 = cellBounds.Width - rect.Width;

            if (rMid1 < sF.Width)
            {
                int maxLength = Convert.ToInt32(sF.Width);
                // A zero measured width gives zero percent, which leaves an empty string.
                int percentCol = maxLength > 0 ? (100 * rMid1) / maxLength : 0;
                int newStrLen = (valToPrint.Length * percentCol) / 100;
                if (newStrLen < 0)
                    newStrLen = 0;
                valToPrint = valToPrint.Substring(0, newStrLen);
            }

            // The text is drawn in black, 2 pixels in from the cell's left edge, into a rectangle
            // as wide as the untrimmed text.
            graphics.DrawString(valToPrint, cellStyle.Font, Brushes.Black, rF); 


            // The button is skipped when clamping left it with no width or height.
            if (rect.Width < 1 || rect.Height < 1)
                return;

            ButtonRenderer.DrawButton(graphics, rect, "...", this.DataGridView.Font, false, state);
        }

        /// <summary>
        /// Overriden to bring up the text dialog.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseDown(DataGridViewCellMouseEventArgs e)
        {
            int rowIndex = e.RowIndex;
            int columnIndex = e.ColumnIndex;
            // Header presses arrive with a negative row or column index and are ignored.
            if ((rowIndex < 0) || (columnIndex < 0))
            {
                return;
            }
            // Only a press on an already selected cell is handled, and only then is the base
            // handler called.
            if (this.DataGridView.Rows[rowIndex].Cells[columnIndex].Selected)
            {
                // resizable?
                Rectangle cellDisplayRectangle = this.DataGridView.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false);
                // For a resizable owning column, presses within 6 pixels of the right edge (in
                // left-to-right grids) or of the left edge return early without calling the base
                // handler.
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
                    // Reached only for presses inside the button, after the point is moved into
                    // grid coordinates; a null value is replaced by an empty string so the dialog
                    // receives text.
                    if (this.Value == null)
                    {
                        this.Value = string.Empty;
                    }
                    // Non-string values are left alone, and no dialog opens.
                    if (this.Value.GetType() == typeof(string))
                    {
                        string Line = (string)this.Value;
                        // Exceptions from building, showing or reading either dialog are caught
                        // and discarded without any message.
                        try
                        {
                            // Variable text is the default when the owning column is not a
                            // TextColumn.
                            bool isVariableText = true;
                            TextColumn textColumn = OwningColumn as TextColumn;
                            if(textColumn != null)
                            {
                            	isVariableText = textColumn.IsVariableText;
                            	m_GlobalDataServiceCell = textColumn.GlobalDataService;
                            }
                            
                            if(isVariableText)
                            {
                                List<string> tagList = new List<string> ();

                                // Without a service the dialog gets an empty tag list.
                                if(m_GlobalDataServiceCell != null)
                                    m_GlobalDataServiceCell.GetTagList(out tagList);

                                JALROTIX.PVcCommonLibrary.Designtime.VariableTextDialog dlg = new  JALROTIX.PVcCommonLibrary.Designtime.VariableTextDialog(Line, tagList);
                                // The dialog is read-only when the owning column reports ReadOnly.
                                dlg.ReadOnly = this.OwningColumn.ReadOnly;
                                if (dlg.ShowDialog() == DialogResult.OK)
                                {
                                    string newString = dlg.Result;
                                    // A 300-character result shows a warning and keeps the first
                                    // 255 characters.
                                    if (newString.Length > MAX_TEXT_LEN)
                                    {
                                        string lMessage = string.Format(PVcCommonLibraryStrRes.MaximumStringLengthMessage, MAX_TEXT_LEN);
                                        MessageBox.Show(lMessage, PVcCommonLibraryStrRes.ValidationWarning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                        newString = newString.Substring(0, MAX_TEXT_LEN);
                                    }
                                    // Only an OK result changes the value.
                                    this.Value = newString;
                                }
                                dlg.Dispose();
                            }
                            else
                            {
                                // Same flow as above, but with no tag list.
                                JALROTIX.PVcCommonLibrary.Designtime.TextDialog dlg = new JALROTIX.PVcCommonLibrary.Designtime.TextDialog(Line);
                                dlg.ReadOnly = this.OwningColumn.ReadOnly;
                                if (dlg.ShowDialog() == DialogResult.OK)
                                {
                                    string newString = dlg.Result;
                                    if (newString.Length > MAX_TEXT_LEN)
                                    {
                                        string lMessage = string.Format(PVcCommonLibraryStrRes.MaximumStringLengthMessage, MAX_TEXT_LEN);
                                        MessageBox.Show(lMessage, PVcCommonLibraryStrRes.ValidationWarning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                        newString = newString.Substring(0, MAX_TEXT_LEN);
                                    }
                                    this.Value = newString;
                                }
                                dlg.Dispose();
                            }
                          
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                // Runs for every handled press on a selected cell, whether or not the button was
                // hit.
                base.OnMouseDown(e);
            }
        }
        #endregion
    }
}

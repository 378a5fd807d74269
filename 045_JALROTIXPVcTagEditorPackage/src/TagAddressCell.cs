using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices.ComTypes;
using JALROTIX.PVcTagEditorPackage.VM;

namespace JALROTIX.PVcTagEditorPackage
{
    /// <summary>
    /// Text cell that paints the address itself. When the cell is selected it also paints an
    /// ellipsis button, and a click on that button asks the tag editor service to open the address
    /// editor for the row's tag.
    /// </summary>
    public class TagAddressCell : DataGridViewTextBoxCell
    {
        /// <summary>
        /// Right padding already added for the button, so AdjustPadding applies only the
        /// difference.
        /// </summary>
        int currentEditButtonPaddingOffset;

        public TagAddressCell() 
            : base()
        {
            this.Value = string.Empty;
        }

        /// <summary>
        /// Last computed button rectangle, shared by painting and click testing.
        /// </summary>
        System.Drawing.Rectangle m_CellBoundsValue = Rectangle.Empty;    

        /// <summary>
        /// Gets the bounds of the editor button, and updates the <see cref="Padding"/>
        /// member with any necessary padding adjustments.
        /// </summary>
        /// <param name="cellBounds">The bounds of the enclosing <see cref="DataGridViewCell"/>.</param>
        /// <returns>The bounds of the editor button, if there is one.</returns>
        private Rectangle GetEditButtonBounds(Rectangle cellBounds)
        {
            // The button size follows the font (height + 5), then shrinks to fit the header height
            // less borders and padding, and the cell width less 2. For example, font height 15
            // gives 20, and with a header height of 23 and bordersAndPadding of 5 it becomes 18.
            int width = this.InheritedStyle.Font.Height + 5;
            Rectangle borderWidths = this.BorderWidths(
                DataGridView.AdjustColumnHeaderBorderStyle(
                    DataGridView.AdvancedColumnHeadersBorderStyle,
                    new DataGridViewAdvancedBorderStyle(),
                    false,
                    false));
            int bordersAndPadding = 1 + borderWidths.Top + borderWidths.Height + this.InheritedStyle.Padding.Vertical;
            // With visual styles the margin grows by 2 and the side inset is 7 instead of 1.
            bool useVisualStyles = Application.RenderWithVisualStyles && this.DataGridView.EnableHeadersVisualStyles;
            if (useVisualStyles)
            {
                bordersAndPadding += 2;
            }
            if (width > this.DataGridView.ColumnHeadersHeight - bordersAndPadding)
            {
                width = this.DataGridView.ColumnHeadersHeight - bordersAndPadding;
            }
            if (width > cellBounds.Width - 2)
            {
                width = cellBounds.Width - 2;
            }
            int bottomMargin = useVisualStyles ? 4 : 1;
            int y = (cellBounds.Bottom - width) - bottomMargin;
            int sideMargin = useVisualStyles ? 7 : 1;
            int x = 0;
            if (this.DataGridView.RightToLeft == RightToLeft.No)
            {
                x = (cellBounds.Right - width) - sideMargin;
            }
            else
            {
                x = (cellBounds.Left + sideMargin);
            }
            // The button is 3 pixels wider than tall. Y is then recomputed to centre it: a cell at
            // Y 40 with height 22 and an 18-pixel button puts it at Y 42.
            m_CellBoundsValue = new Rectangle(x, y, width + 3, width);
            m_CellBoundsValue.Y = cellBounds.Y + (cellBounds.Height - m_CellBoundsValue.Height) / 2;
            // Reserves right padding for the button width plus the inset.
            AdjustPadding(width + sideMargin);
            return m_CellBoundsValue;
        }

        protected Rectangle EditorButtonBounds
        {
            get
            {
                // Recomputed on every read from the cell's current display rectangle, so a click
                // is tested against the layout at that moment.
                SetEditButtonBounds();
                return m_CellBoundsValue;
            }
        }

        private void SetEditButtonBounds()
        {
            Rectangle cellBounds = this.DataGridView.GetCellDisplayRectangle(ColumnIndex, RowIndex, false);
            int width = this.InheritedStyle.Font.Height + 5;
            Rectangle borderWidths = this.BorderWidths(
                DataGridView.AdjustColumnHeaderBorderStyle(
                    DataGridView.AdvancedColumnHeadersBorderStyle,
                    new DataGridViewAdvancedBorderStyle(),
                    false,
                    false));
            int bordersAndPadding = 1 + borderWidths.Top + borderWidths.Height + this.InheritedStyle.Padding.Vertical;
            bool useVisualStyles = Application.RenderWithVisualStyles && this.DataGridView.EnableHeadersVisualStyles;
            if (useVisualStyles)
            {
                bordersAndPadding += 2;
            }
            if (width > this.DataGridView.ColumnHeadersHeight - bordersAndPadding)
            {
                width = this.DataGridView.ColumnHeadersHeight - bordersAndPadding;
            }
            if (width > cellBounds.Width - 2)
            {
                width = cellBounds.Width - 2;
            }
            int bottomMargin = useVisualStyles ? 4 : 1;
            int y = (cellBounds.Bottom - width) - bottomMargin;
            int sideMargin = useVisualStyles ? 3 : 1;
            int x = 0;
            if (this.DataGridView.RightToLeft == RightToLeft.No)
            {
                x = (cellBounds.Right - width) - sideMargin;
            }
            else
            {
                x = (cellBounds.Left + sideMargin);
            }
            m_CellBoundsValue = new Rectangle(x, y, width + 3, width);
            m_CellBoundsValue.Y = cellBounds.Y + (cellBounds.Height - m_CellBoundsValue.Height) / 2;
            AdjustPadding(width + sideMargin);
        }

        private void AdjustPadding(int newEditorButtonPaddingOffset)
        {
            // The padding is written into Style and built on InheritedStyle, so it accumulates.
            // Only the change is added: going from 0 to 24 adds 24, and a second call with 24 adds
            // nothing.
            int change = newEditorButtonPaddingOffset - currentEditButtonPaddingOffset;
            if (change != 0)
            {
                currentEditButtonPaddingOffset = newEditorButtonPaddingOffset;
                Padding newPadding = new Padding(0, 0, change, 0);
                this.Style.Padding = Padding.Add(this.InheritedStyle.Padding, newPadding);
            }
        }

        /// <summary>
        /// Override method to Render the cell at visible location.
        /// </summary>
        protected override void Paint(Graphics graphics,
                                      Rectangle clipBounds,
                                      Rectangle cellBounds,
                                      int rowIndex,
                                      DataGridViewElementStates elementState,
                                      object value,
                                      object formattedValue,
                                      string errorText,
                                      DataGridViewCellStyle cellStyle,
                                      DataGridViewAdvancedBorderStyle advancedBorderStyle,
                                      DataGridViewPaintParts paintParts)
        {
            // Nulling the formatted value makes the base paint background and borders without
            // text. The text is drawn below instead.
            formattedValue = null;
            base.Paint(graphics, clipBounds, cellBounds, rowIndex, elementState, value,
                           formattedValue, errorText, cellStyle,
                           advancedBorderStyle, paintParts);

            //Setting default state to Normal state.
            System.Windows.Forms.VisualStyles.PushButtonState state = System.Windows.Forms.VisualStyles.PushButtonState.Normal;

            //Assigning the grid data to local variables.
            string strTagAddr = (string)value;
            // Null becomes an empty string so Replace and MeasureString always get a string.
            if (string.IsNullOrEmpty(strTagAddr))
                strTagAddr = "";

            //Assigning the string size to local variables.
            SizeF sizeOfString;
            sizeOfString = new SizeF();

            // Line breaks are removed so the address draws on one line.
            strTagAddr = strTagAddr.Replace("\n", "");
            sizeOfString = graphics.MeasureString(strTagAddr, cellStyle.Font);

            // The offset centres the text vertically, and the text starts 2 pixels in from the
            // left.
            float val = (cellBounds.Height - sizeOfString.Height) / 2;

            RectangleF rect = new RectangleF(cellBounds.X + 2, cellBounds.Y + val,
                                                 sizeOfString.Width, sizeOfString.Height);

            //If Tag Address is not selected.
            if ((elementState & DataGridViewElementStates.Selected) == 0)
            {
                int tmpGridwidth = cellBounds.Width;
                //If grid width is less than the tag address text size, then need to calculate the number of characters to crop to fit the text within the gridcell.
                if (tmpGridwidth < sizeOfString.Width)
                {
                    int tmpCellSize = Convert.ToInt32(sizeOfString.Width);
                    // Crops by width ratio with integer division. A 100-pixel cell and 250-pixel
                    // text give 40, so a 50-character address keeps 20 characters.
                    int widthPercent = (100 * tmpGridwidth) / tmpCellSize;
                    int keptLength = (strTagAddr.Length * widthPercent) / 100;
                    strTagAddr = strTagAddr.Substring(0, keptLength);
                }
                graphics.DrawString(strTagAddr, cellStyle.Font, Brushes.Black, rect);
            }
            //If Tag Address is selected.
            else
            {
                // Computing the button bounds also updates the padding.
                Rectangle btnBounds = GetEditButtonBounds(cellBounds);
                int grdWidth = cellBounds.Width - btnBounds.Width;
                //If grid width is less than the tag address text size, then need to calculate the number of characters to crop to fit the text within the gridcell.
                if (grdWidth < sizeOfString.Width)
                {
                    int tmpCellSize = Convert.ToInt32(sizeOfString.Width);
                    int widthPercent = (100 * grdWidth) / tmpCellSize;
                    int keptLength = (strTagAddr.Length * widthPercent) / 100;
                    strTagAddr = strTagAddr.Substring(0, Math.Max(0, keptLength));
                }
                // Selected text is white over the selection colour. Unselected text is black.
                graphics.DrawString(strTagAddr, cellStyle.Font, Brushes.White, rect);
                // No button is drawn when its width or height is under 1, as in a very narrow
                // cell.
                if (btnBounds.Width < 1 || btnBounds.Height < 1)
                    return;
                ButtonRenderer.DrawButton(graphics, btnBounds, "...", this.InheritedStyle.Font, false, state);
            }
        }

        /// <summary>
        /// Method to pop-up Tag Address Editor window as soon as the Tag Address button is pressed.
        /// </summary>
        protected override void OnMouseDown(DataGridViewCellMouseEventArgs e)
        {
            int rowIndex = e.RowIndex;
            int columnIndex = e.ColumnIndex;

            //No Action if mouse is pressed somewhere else.
            if (rowIndex < 0 || columnIndex < 0)
                return;

            //Process the event only when the Tag Address cell is selected.
            if (this.DataGridView.Rows[rowIndex].Cells[columnIndex].Selected)
            {
                //Assigning the relative posions of Tag Address button.
                Rectangle cellBounds = this.DataGridView.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false);

                // In resizable columns, clicks within 6 pixels of the right edge (left-to-right)
                // or of the left edge are left for column resizing.
                if (this.OwningColumn.Resizable == DataGridViewTriState.True)
                {
                    if ((this.DataGridView.RightToLeft == RightToLeft.No && cellBounds.Width - e.X < 6)
                        || e.X < 6)
                    {
                        return;
                    }
                }

                // When this is the first displayed cell, the hidden width of its partly scrolled
                // column is subtracted so the click lines up with the button's position.
                int hiddenWidth = 0;
                if ((this.DataGridView.RightToLeft == RightToLeft.No)
                    && ((this.DataGridView.FirstDisplayedScrollingColumnIndex == this.ColumnIndex)
                            && (this.DataGridView.FirstDisplayedScrollingRowIndex == this.RowIndex)))
                {
                    hiddenWidth = this.DataGridView.FirstDisplayedScrollingColumnHiddenWidth;
                }

                if (EditorButtonBounds.Contains(e.X + cellBounds.Left - hiddenWidth, e.Y + cellBounds.Top))
                {
                    try
                    {
                        //Get tag id for currently selected row.
                        VMExtTag tempTag = (VMExtTag)DataGridView.Rows[e.RowIndex].DataBoundItem;
                        if (tempTag != null)
                        {
                            // Get the tag editor service and notify it that the tag address button was pressed
                            ITagEditorService service = Microsoft.VisualStudio.Shell.Package.GetGlobalService(typeof(STagEditorService)) as ITagEditorService;
                            service.FireTagAddressDoubleClickedEvent(tempTag.GetTagId(), tempTag.Name);
                        }
                    }
                    catch (Exception)
                    {
                        //Not Handled.
                    }
                }
                // Base handling runs whether or not the button was hit, but only for selected
                // cells.
                base.OnMouseDown(e);
            }
        }
    }
}

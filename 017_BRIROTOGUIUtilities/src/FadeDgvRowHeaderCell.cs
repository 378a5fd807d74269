using System;
using System.Drawing;
using System.Windows.Forms;

namespace BRIROTO.GUI.Utilities
{
    /// <summary>
    /// Row header cell of an UpdatingDataGridView. Its Value counts down from 10 to 0 after the row
    /// is updated; the header is highlighted in proportion and shows the row number in bold.
    /// </summary>
    public class FadeDgvRowHeaderCell : DataGridViewRowHeaderCell
    {
        private readonly UpdatingDataGridView m_grid;
        private object m_value = 0;

        public FadeDgvRowHeaderCell(UpdatingDataGridView grid)
        {
            m_grid = grid;
        }

        // The count is held by the cell itself (Mono's row header cell only stores strings).
        protected override object GetValue(int rowIndex)
        {
            return m_value;
        }

        protected override bool SetValue(int rowIndex, object value)
        {
            m_value = value;
            return true;
        }

        public override object Clone()
        {
            return new FadeDgvRowHeaderCell(m_grid);
        }

        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex,
            DataGridViewElementStates cellState, object value, object formattedValue, string errorText,
            DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            // The base paints background and border only; the fade and the number are drawn here.
            base.Paint(graphics, clipBounds, cellBounds, rowIndex, cellState, null, null, errorText, cellStyle,
                advancedBorderStyle, paintParts & ~DataGridViewPaintParts.ContentForeground);

            int fade = value is int ? Math.Max(0, Math.Min(10, (int)value)) : 0;
            if (fade > 0)
            {
                using (var brush = new SolidBrush(Color.FromArgb(fade * 20, Color.Orange)))
                    graphics.FillRectangle(brush, cellBounds);
            }
            if (m_grid.m_headerFont != null && rowIndex >= 0)
            {
                using (var brush = new SolidBrush(cellStyle.ForeColor))
                    graphics.DrawString((rowIndex + 1).ToString(), m_grid.m_headerFont, brush, cellBounds, m_grid.m_headerFormat);
            }
        }
    }
}

namespace JALROTIX.PVcValidationUIPackage
{
    using System.Drawing;
    using System.Drawing.Printing;
    using System.Windows.Forms;

    /// <summary>
    /// Prints the validation results: the application name as the title, then one line per row
    /// of the grid with its visible text cells, over as many pages as needed.
    /// </summary>
    public static class PrintValidationResults
    {
        public static void Print_DataGridView(DataGridView grid, string applicationName)
        {
            // Declared outside the handler so that each PrintPage call resumes at the first row
            // the previous page did not print.
            int row = 0;
            using (var document = new PrintDocument { DocumentName = applicationName })
            using (var dialog = new PrintDialog { Document = document, UseEXDialog = true })
            using (var font = new Font(FontFamily.GenericSansSerif, 9))
            using (var titleFont = new Font(FontFamily.GenericSansSerif, 12, FontStyle.Bold))
            {
                document.PrintPage += (sender, e) =>
                {
                    float y = e.MarginBounds.Top;
                    // Only the first page gets the title, followed by a gap of twice the title's
                    // line height.
                    if (row == 0)
                    {
                        e.Graphics.DrawString(applicationName, titleFont, Brushes.Black, e.MarginBounds.Left, y);
                        y += titleFont.GetHeight(e.Graphics) * 2;
                    }
                    float lineHeight = font.GetHeight(e.Graphics);
                    // Stops when the next line would cross the bottom margin. A row is counted
                    // only after it has been drawn.
                    for (; row < grid.Rows.Count && y + lineHeight <= e.MarginBounds.Bottom; row++, y += lineHeight)
                    {
                        var text = new System.Text.StringBuilder();
                        foreach (DataGridViewCell cell in grid.Rows[row].Cells)
                        {
                            // Hidden columns and image cells are skipped. Each kept value is
                            // followed by four spaces, so columns are not aligned.
                            if (cell.OwningColumn.Visible && !(cell.Value is Image))
                                text.Append(cell.FormattedValue).Append("    ");
                        }
                        e.Graphics.DrawString(text.ToString(), font, Brushes.Black, e.MarginBounds.Left, y);
                    }
                    // Asks for another page while rows remain. Reaching the end of the grid ends
                    // the print job.
                    e.HasMorePages = row < grid.Rows.Count;
                };
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    document.Print();
                }
            }
        }
    }
}

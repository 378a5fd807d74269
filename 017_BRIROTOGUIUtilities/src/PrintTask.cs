/*
 * Turns a tree of print tasks into laid-out pages. Each task receives the page currently being
 * filled, whose Y is the vertical cursor, and appends strings and rectangles to it. When content
 * would cross the bottom margin it starts fresh pages, and it returns the pages it touched with
 * the page it finished on last. Tasks are linked through AddSubTask, and PrintHeader walks that
 * Parent chain to build a combined title.
 */
namespace BRIROTO.GUI.Utilities
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Windows.Forms;

	/// <summary>
	/// printtask represents a piece of data
	/// </summary>
	public abstract class PrintTask
	{
		private PrintTask m_owner;
		private List<PrintTask> m_subTasks;
		/// <summary>
		/// Read-only view over m_subTasks, so tasks added or removed later show through without
		/// copying.
		/// </summary>
		private ReadOnlyCollection<PrintTask> m_roSubTasks;

		public PrintTask() {
			this.m_subTasks = new List<PrintTask>();
			this.m_roSubTasks = new ReadOnlyCollection<PrintTask>(this.m_subTasks);
			this.PageOptions = PrintPageOptions.AppendHeader;
		}

		public PrintTask(string header)
			: this() {
			this.Header = header;
		}

		public object Tag { get; set; }
		public PrintOptions Options { get; set; }
		public PrintPageOptions PageOptions { get; set; }
		public string Header { get; set; }
		internal abstract List<PrintPage> GetPrintPages(PrintPage firstPage);
		
		/// <summary>
		/// Starts with this task's own Header (or an empty string if its PageOptions differs) and
		/// prepends, separated by spaces, the Header of each ancestor whose PageOptions is
		/// AppendHeader. Example: root "A" and self "C" both appending, middle "B" not, gives "A
		/// C"; if self did not append, the result would be "A " with a trailing space.
		/// </summary>
		public string PrintHeader {
			get {
				string result = this.PageOptions == PrintPageOptions.AppendHeader ? this.Header : string.Empty;
				for (PrintTask task = this.Parent; task != null; task = task.Parent) {
					if (task.PageOptions == PrintPageOptions.AppendHeader) {
						result = task.Header + " " + result;
					}
				}
				return result;
			}
		}
		public string SelectionText { get; set; }

		public PrintTask Parent {
			get { return this.m_owner; }
			private set { this.m_owner = value; }
		}
		internal ReadOnlyCollection<PrintTask> SubTasks {
			get { return this.m_roSubTasks; }
		}

		/// <summary>
		/// Sets Parent before adding; the task is not removed from any earlier parent, and adding
		/// it twice lists it twice.
		/// </summary>
		public void AddSubTask(PrintTask task) {
			task.Parent = this;
			this.m_subTasks.Add(task);
		}

		public void RemoveSubTask(PrintTask task) {
			this.m_subTasks.Remove(task);
		}
	}

	/// <summary>
	/// PrintTaskNoData is a printtask without any data, so the GetPrintPages method returns a list with the firstpage.
	/// </summary>
	public class PrintTaskNoData : PrintTask
	{
		public PrintTaskNoData() {
		}

		internal override List<PrintPage> GetPrintPages(PrintPage firstPage) {
			return new List<PrintPage> { firstPage };
		}
	}

	/// <summary>
	/// PrintTaskDataGridView is a printtask for a datagridview
	/// </summary>
	public class PrintTaskDataGridView : PrintTask
	{
		private DataGridView m_dataGridView;
		public List<int> ColumnsToPrint{get;set;}
		/// <summary>
		/// Keyed by grid column index and filled once by CalculateDGVPrintHeaders with each printed
		/// column's x position and scaled width.
		/// </summary>
		private Dictionary<int, int> ColumnLefts;
		private Dictionary<int, int> ColumnWidths;
		private int TotalWidth;
		/// <summary>
		/// Height of the column-header row, also used as the height of the section title.
		/// </summary>
		private int HeaderHeight;

		public PrintTaskDataGridView(DataGridView dataGridView, string header, bool printAllColumns=true)
			: base(header) {
			// Init.
			this.m_dataGridView = dataGridView;
			this.ColumnWidths = new Dictionary<int, int>();
			this.ColumnLefts = new Dictionary<int, int>();
			this.Header = header;
			this.SelectionText = this.Header;
			this.ColumnsToPrint = new List<int>();
            // With printAllColumns true every visible column index is listed; with false the list
            // starts empty and the caller must fill it, otherwise no cells print.
            if (printAllColumns)
            {
                for (int i = 0; i < m_dataGridView.Columns.Count; i++)
                {
                    if (m_dataGridView.Columns[i].Visible)
                        ColumnsToPrint.Add(i);
                }
            }
		}

		/// <summary>
		/// Outer loop runs once per page: it places the section title or a suggested header, then
		/// the column-header row, then as many rows as fit. row persists across iterations, so a
		/// new page resumes where the previous one broke.
		/// </summary>
		internal override List<PrintPage> GetPrintPages(PrintPage firstPage) {
			this.CalculateDGVPrintHeaders(firstPage);
			List<PrintPage> printPages = new List<PrintPage>();
			PrintPage page = firstPage;
			
			int row = 0;
			int rowHeight = 0;
			int rowPrintedHeight = 0;
			while (true) {
                // A page already holding content gets a title block; a page still at its top
                // margin only records SuggestedHeader.
                if (page.Y != page.MarginBounds.Y){
                    if (m_dataGridView.Rows.Count > row)
                    {
                        // Space the title, header row and next data row need together, e.g.
                        // HeaderHeight 30 and row height 22 give 104; when no row is left it keeps
                        // its previous value, 0 on the first pass.
                        rowPrintedHeight = 52 + HeaderHeight + m_dataGridView.Rows[row].Height;
                    }
                    // If that block would reach the bottom margin, the current page is closed and
                    // a fresh page carrying the combined header is started, and no title is drawn
                    // on it.
                    if (page.Y + rowPrintedHeight >= page.MarginBounds.Height + page.MarginBounds.Top) {
					printPages.Add(page);
					PrintPage tempPage;
						tempPage = new PrintPage {
							MarginBounds = page.MarginBounds,
							Y = page.MarginBounds.Y,
							PrintTime = page.PrintTime
						};
                        if (this.PageOptions == PrintPageOptions.AppendHeader)
                        {
                            tempPage.Header = this.PrintHeader;
                        }
                        else
                        {
                            tempPage.Header = this.PrintHeader;
                        }
					
					page = tempPage;
				} else {
					System.Drawing.Rectangle tempMarginBounds = page.MarginBounds;
					System.Drawing.Rectangle headerRectangle;
					headerRectangle = new System.Drawing.Rectangle(
						tempMarginBounds.X,
						page.Y + 13,	// Fix for dgv headers being printed too high
						page.MarginBounds.Width,
						this.HeaderHeight);
					page.PrintStrings.Add(
						new PrintString {
							Text = this.Parent != null ? this.PrintHeader : this.Header,
							Font = page.PrintFont,
							Brush = new System.Drawing.SolidBrush(System.Drawing.Color.Black),
							RectangleF = headerRectangle
						}
					);
					page.Y += 26 + this.HeaderHeight;
				}
				}
				else {
					page.SuggestedHeader = this.Parent != null ? this.PrintHeader : this.Header;
				}
				// Header cells are filled and outlined in each column's own font and colour and
				// are repeated on every page.
				for (int columnIndex = 0; columnIndex < this.m_dataGridView.Columns.Count; columnIndex++) {
					if (this.ColumnsToPrint.Contains(columnIndex)) {
						System.Windows.Forms.DataGridViewColumn column = this.m_dataGridView.Columns[columnIndex];
						System.Drawing.Rectangle rowRectangle = new System.Drawing.Rectangle(this.ColumnLefts[columnIndex], page.Y, this.ColumnWidths[columnIndex], this.HeaderHeight);
						page.FillRectangles.Add(rowRectangle);
						page.PrintRectangles.Add(rowRectangle);
						page.PrintStrings.Add(
							new PrintString {
								Text = column.HeaderText,
								Font = column.InheritedStyle.Font,
								Brush = new System.Drawing.SolidBrush(column.InheritedStyle.ForeColor),
								RectangleF = rowRectangle,
								StringFormat = new System.Drawing.StringFormat()
							}
						);
					}
				}
				page.Y += this.HeaderHeight;

				bool pageFull = false;
				while (row < this.m_dataGridView.Rows.Count) {
					System.Windows.Forms.DataGridViewRow dataRow = this.m_dataGridView.Rows[row];
					if (dataRow.IsNewRow) {
						row++;
					} else {
						rowHeight = dataRow.Height;
						int cellsPartOfNextRow = 0;
						for (int columnIndex = 0; columnIndex < this.m_dataGridView.Columns.Count; columnIndex++) {
							if (this.ColumnsToPrint.Contains(columnIndex)) {
								System.Drawing.Rectangle rowCellBounds = new System.Drawing.Rectangle(
									this.ColumnLefts[columnIndex],	// Should be fine
									page.Y,
									this.ColumnWidths[columnIndex],	// Should be fine
									rowHeight);

								// Calculate the cell-size including the cell content using the TextRenderer.MeasureText method
								System.Windows.Forms.DataGridViewCell cell = dataRow.Cells[columnIndex];
								System.Drawing.Size cellSize = System.Windows.Forms.TextRenderer.MeasureText(
										cell.FormattedValue.ToString(),
										cell.InheritedStyle.Font,
										rowCellBounds.Size
									);
								// Both operands are integers, so the ratio is truncated before it
								// becomes a float. Example: 250 px text in a 100 px column gives
								// 260 / 100 = 2, adding 5 and then 10 once, so the row grows by
								// 15.
								float textDividedByRectangle = (cellSize.Width + 10) / rowCellBounds.Width;
								// Only a ratio larger than the largest seen so far in this row
								// adds height. Its increment, 5 plus 10 for each step above 1, is
								// added on top of what earlier columns added.
								if (textDividedByRectangle > 0 && textDividedByRectangle > cellsPartOfNextRow) {
									cellsPartOfNextRow = (int)textDividedByRectangle;
									rowHeight += 5;
									textDividedByRectangle--;

									for (; textDividedByRectangle > 0; textDividedByRectangle--) {
										rowHeight += 10;
									}
								}
							}
						}

						// The first condition lets a row that follows only the column-header row
						// print even when it overflows, so an oversized row cannot cause an
						// endless run of empty pages. On a break the row is not advanced, so it is
						// retried at the top of the new page.
						if (page.Y > page.MarginBounds.Y + this.HeaderHeight && page.Y + rowHeight >= page.MarginBounds.Height + page.MarginBounds.Top) {
							printPages.Add(page);
							PrintPage tempPage;
							tempPage = new PrintPage {
								MarginBounds = page.MarginBounds,
								Y = page.MarginBounds.Y,
								PrintTime = page.PrintTime,
								Header = this.Parent != null ? this.PrintHeader : this.Header
							};

							page = tempPage;
							pageFull = true;
							break;
						}

						for (int columnIndex = 0; columnIndex < this.m_dataGridView.Columns.Count; columnIndex++) {
							if (this.ColumnsToPrint.Contains(columnIndex)) {
								System.Windows.Forms.DataGridViewCell cell = dataRow.Cells[columnIndex];
								System.Drawing.Brush printBrush = new System.Drawing.SolidBrush(cell.InheritedStyle.ForeColor);
								System.Drawing.RectangleF rowCellBounds = new System.Drawing.RectangleF(
                                    this.ColumnLefts[columnIndex],
									page.Y,
									this.ColumnWidths[columnIndex],
									rowHeight);
								if (cell.Value != null) {
									page.PrintStrings.Add(new PrintString {
										Text = cell.FormattedValue.ToString(),
										Font = cell.InheritedStyle.Font,
										Brush = printBrush,
										RectangleF = rowCellBounds,
										StringFormat = new System.Drawing.StringFormat()
									});
								}
								page.PrintRectangles.Add(new System.Drawing.Rectangle(this.ColumnLefts[columnIndex], page.Y, this.ColumnWidths[columnIndex], rowHeight));
							}
						}
					

						// Increase row printing location
						page.Y += rowHeight;
						row++;
					}
				}
				// A full page goes round again to repeat the column headers on the new page;
				// otherwise all rows are done.
				if (pageFull) {
					continue;
				}
				break;
			}

			// The page the grid ended on is returned last, with Y below the final row.
			printPages.Add(page);
			return printPages;
		}

		private void CalculateDGVPrintHeaders(PrintPage e) {
			// Layout is computed once; if ColumnsToPrint is empty the dictionaries stay empty and
			// this runs again on each call.
			if (this.ColumnLefts.Count != 0 &&
				this.ColumnWidths.Count != 0) {
				return;
			}
			System.Windows.Forms.DataGridView dataGridView = this.m_dataGridView;
			int NumCharsFit, nCurCharOffset, lastIndex;
			double nCharFitFloat;
			int left = e.MarginBounds.Left;

			for (lastIndex = 0; lastIndex < this.m_dataGridView.Columns.Count; lastIndex++) {
				if (this.ColumnsToPrint.Contains(lastIndex)) {
					System.Windows.Forms.DataGridViewColumn column = dataGridView.Columns[lastIndex];
					// Enlarges the grid's own columns at these indices to a minimum width, which
					// changes the on-screen grid as well as the print layout.
					if (lastIndex == 1 && column.Width < 170)
						column.Width = 170;
					if (lastIndex == 2 && column.Width < 170)
						column.Width = 170;
					if (lastIndex == 6 || lastIndex == 7) {
						if (column.Width < 120)
							column.Width = 120;
					}
					this.TotalWidth += column.Width;
				}
			}
			for (nCurCharOffset = 0; nCurCharOffset < this.m_dataGridView.Columns.Count; nCurCharOffset++) {
				if (this.ColumnsToPrint.Contains(nCurCharOffset)) {
					System.Windows.Forms.DataGridViewColumn column = dataGridView.Columns[nCurCharOffset];
					double totalWidth = this.TotalWidth;
					// Reduces to floor(column width × margin width ÷ total width), scaling printed
					// columns to fill the margin. Example: widths 200 and 300 with a 650 px margin
					// give 260 and 390, placed at Left and Left + 260; rounding down can leave a
					// few pixels unused.
					nCharFitFloat = Math.Floor(column.Width / totalWidth * totalWidth * (e.MarginBounds.Width / totalWidth));
					NumCharsFit = (int)nCharFitFloat;

					int nCurCharWidth = System.Windows.Forms.TextRenderer.MeasureText(column.HeaderText, column.InheritedStyle.Font).Height;

					// Recomputed per column, so the header font of the last printed column decides
					// the height.
					this.HeaderHeight = nCurCharWidth + 11;

					this.ColumnLefts.Add(nCurCharOffset, left);
					this.ColumnWidths.Add(nCurCharOffset, NumCharsFit);
					left += NumCharsFit;	// Width of column
				}
			}
		}
	}
	/// <summary>
	/// PrintTaskText is a printtask for a string
	/// </summary>
	public class PrintTaskText : PrintTask
	{
		public PrintTaskText(string header)
			: base(header) {
		}

		/// <summary>
		/// Prints only its header line, using the same title-block rules as the grid task, with the
		/// measured text height in place of HeaderHeight.
		/// </summary>
		internal override List<PrintPage> GetPrintPages(PrintPage firstPage) {
			List<PrintPage> printPages = new List<PrintPage>();
			PrintPage page = firstPage;
			
			int height = System.Windows.Forms.TextRenderer.MeasureText(PrintHeader, page.PrintFont).Height;

            if (page.Y != page.MarginBounds.Y)
            {
				// When the title block does not fit, the page is closed and a fresh page carrying
				// the combined header is returned last, with no title drawn on it.
				if (page.Y + 26 + height >= page.MarginBounds.Height + page.MarginBounds.Top) {
					printPages.Add(page);
					PrintPage tempPage;
						tempPage = new PrintPage {
							MarginBounds = page.MarginBounds,
							Y = page.MarginBounds.Y,
							PrintTime = page.PrintTime
						};
						if (this.PageOptions == PrintPageOptions.AppendHeader)
						{
							tempPage.Header = this.PrintHeader;
						}
						else
						{
							tempPage.Header = this.PrintHeader;
						}
					
					page = tempPage;
				}
				else {
					System.Drawing.Rectangle tempMarginBounds = page.MarginBounds;
					System.Drawing.Rectangle headerRectangle;
					headerRectangle = new System.Drawing.Rectangle(
						tempMarginBounds.X,
						page.Y + 13,	// Fix for dgv headers being printed too high
						page.MarginBounds.Width,
						height);
					page.PrintStrings.Add(
						new PrintString {
							Text = this.Parent != null ? this.PrintHeader : this.Header,
							Font = page.PrintFont,
							Brush = new System.Drawing.SolidBrush(System.Drawing.Color.Black),
							RectangleF = headerRectangle
						}
					);
					page.Y += 26 + height;
				}
			}
				else {
					page.SuggestedHeader = this.Parent != null ? this.PrintHeader : this.Header;
				}
			
			printPages.Add(page);
			return printPages;
		}

	}
}

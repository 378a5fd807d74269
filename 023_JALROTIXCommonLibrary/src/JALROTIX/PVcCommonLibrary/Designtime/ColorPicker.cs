/*
 * Provides a modal color picker made of two color grids, a one-row short palette and a larger full
 * palette, both drawn by the same ColorSwatch control. ColorSwatch paints its palette as a grid of
 * 15-pixel squares with 5-pixel gaps, hit-tests mouse positions against that grid, outlines the
 * selected entry and raises SwatchClicked or SwatchDoubleClicked. ColorPickerDialog listens to
 * both grids, keeps at most one outline visible, and copies the picked color into SelectedValue. A
 * double click or Return in either grid sets DialogResult to OK, while the OK and Cancel buttons
 * close the form with their own results.
 */
namespace JALROTIX.PVcCommonLibrary.Designtime
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using System.Drawing.Design;
	using System.Diagnostics;
	using System.ComponentModel;

	public class ColorPickerDialog : Form
	{
		/// <summary>
		/// Holds the constructor's color until a grid click, double click or Return replaces it;
		/// Cancel does not restore it, so callers should read SelectedValue only after an OK
		/// result.
		/// </summary>
		protected Color m_SelectedValue = Color.Black;
		public Color SelectedValue
		{
			get { return m_SelectedValue; }
		}
		private ColorSwatch _clrSwatchShort;
		private ColorSwatch _clrSwatchFull;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button m_OKButton;
		private System.Windows.Forms.Button m_CancelButton;

		public ColorPickerDialog(Color color)
		{
			m_SelectedValue = color;

			InitializeComponent();

			// Option 1 selects the one-row short palette and any other value selects the full one;
			// SelectionIndex -1 keeps the short grid from drawing an outline until the user picks
			// from it.
			_clrSwatchShort = new ColorSwatch(1);
			_clrSwatchShort.Location = new Point(66, 3);
			_clrSwatchShort.Size = new Size(280, 30);
			_clrSwatchShort.SelectionIndex = -1;

			// The full grid keeps the 335x275 size set in its InitializeComponent;
			// SetSelectedColor outlines the incoming color when it finds it, otherwise the outline
			// stays on entry 0.
			_clrSwatchFull = new ColorSwatch(0);
			_clrSwatchFull.Location = new Point(6, 30);
			_clrSwatchFull.SetSelectedColor(color);

			// no tab control - just use controls on form
			Controls.Add(_clrSwatchFull);
			Controls.Add(_clrSwatchShort);
			_clrSwatchFull.Focus();

			// Both grids share one click handler, which tells them apart by comparing sender with
			// the two fields.
			_clrSwatchShort.SwatchClicked += new EventHandler(this.ColorSwatch_SwatchClicked);
			_clrSwatchFull.SwatchClicked += new EventHandler(this.ColorSwatch_SwatchClicked);

			// whenever user double clicks a color, we want to return that color and close the dialog
			// (just as the OK button would do)
			_clrSwatchFull.SwatchDoubleClicked += new EventHandler(this.ColorSwatchFull_SwatchDoubleClicked);
			_clrSwatchShort.SwatchDoubleClicked += new EventHandler(this.ColorSwatchFull_SwatchDoubleClicked);
		}

		/// <summary>
		/// Serves double clicks and Return from both grids; a grid whose index is -1 (never picked,
		/// or cleared by the other grid) leaves SelectedValue unchanged, yet the dialog still
		/// closes because setting DialogResult on a modal form closes it.
		/// </summary>
		private void ColorSwatchFull_SwatchDoubleClicked(object sender, EventArgs e)
		{
			ColorSwatch cs = sender as ColorSwatch;
			if (cs != null && cs.SelectionIndex >= 0)
			{
				m_SelectedValue = cs.GetSelectedColor();
			}
			DialogResult = DialogResult.OK;
		}

		private void ColorSwatch_SwatchClicked(object sender, EventArgs e)
		{
			ColorSwatch clrSwatch = sender as ColorSwatch;
			if (clrSwatch != null)
			{
				// Clearing the other grid's outline and setting its index to -1 keeps a single
				// outline on screen, and a later Return in that grid then leaves SelectedValue
				// alone.
				if (clrSwatch == _clrSwatchFull)
				{
					_clrSwatchShort.HideSelection();
					_clrSwatchShort.SelectionIndex = -1;

					_clrSwatchFull.Focus();
					// The clicking grid's MouseClick handler stores the hit index before raising
					// the event, so GetSelectedColor reads an entry inside the palette.
					m_SelectedValue = _clrSwatchFull.GetSelectedColor();
				}
				else if (clrSwatch == _clrSwatchShort)
				{
					_clrSwatchFull.HideSelection();
					_clrSwatchFull.SelectionIndex = -1;

					_clrSwatchShort.Focus();
					m_SelectedValue = _clrSwatchShort.GetSelectedColor();
				}
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ColorPickerDialog));
			this.m_OKButton = new System.Windows.Forms.Button();
			this.m_CancelButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// m_OKButton
			// 
			this.m_OKButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			resources.ApplyResources(this.m_OKButton, "m_OKButton");
			this.m_OKButton.Name = "m_OKButton";
			this.m_OKButton.UseVisualStyleBackColor = true;
			// 
			// m_CancelButton
			// 
			this.m_CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(this.m_CancelButton, "m_CancelButton");
			this.m_CancelButton.Name = "m_CancelButton";
			this.m_CancelButton.UseVisualStyleBackColor = true;
			// 
			// ColorPickerDialog
			// 
			this.AcceptButton = m_OKButton;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = m_CancelButton;
			this.Controls.Add(m_CancelButton);
			this.Controls.Add(m_OKButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ColorPickerDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);

		}
		#endregion
	}

	/// <summary>
	/// Entry i of the palette sits at row i / m_entriesInRow and column i % m_entriesInRow;
	/// m_iSelectedIdx is either -1 for no selection or an index into m_Entries.
	/// </summary>
	public class ColorSwatch : Control
	{
		public event EventHandler SwatchClicked;
		public event EventHandler SwatchDoubleClicked;

		// full 16x16 palette
		private static Color[] m_FullEntries = { Color.FromArgb(0,0,0), Color.FromArgb(0,0,80), Color.FromArgb(0,72,0), Color.FromArgb(0,72,80), Color.FromArgb(0,144,0), Color.FromArgb(0,144,80), Color.FromArgb(0,216,0), Color.FromArgb(0,216,80), Color.FromArgb(0,0,168), Color.FromArgb(0,0,248), Color.FromArgb(0,72,168), Color.FromArgb(0,72,248), Color.FromArgb(0,144,168), Color.FromArgb(0,144,248), Color.FromArgb(0,216,168), Color.FromArgb(0,216,248), 
																						Color.FromArgb(0,32,0), Color.FromArgb(0,32,80), Color.FromArgb(0,104,0), Color.FromArgb(0,104,80), Color.FromArgb(0,176,0), Color.FromArgb(0,176,80), Color.FromArgb(0,248,0), Color.FromArgb(0,248,80), Color.FromArgb(0,32,168), Color.FromArgb(0,32,248), Color.FromArgb(0,104,168), Color.FromArgb(0,104,248), Color.FromArgb(0,176,168), Color.FromArgb(0,176,248), Color.FromArgb(0,248,168), Color.FromArgb(0,248,248), 
																						Color.FromArgb(32,0,0), Color.FromArgb(32,0,80), Color.FromArgb(32,72,0), Color.FromArgb(32,72,80), Color.FromArgb(32,144,0), Color.FromArgb(32,144,80), Color.FromArgb(32,216,0), Color.FromArgb(32,216,80), Color.FromArgb(32,0,168), Color.FromArgb(32,0,248), Color.FromArgb(32,72,168), Color.FromArgb(32,72,248), Color.FromArgb(32,144,168), Color.FromArgb(32,144,248), Color.FromArgb(32,216,168), Color.FromArgb(32,216,248), 
																						Color.FromArgb(72,0,0), Color.FromArgb(72,0,80), Color.FromArgb(72,72,0), Color.FromArgb(72,72,80), Color.FromArgb(72,144,0), Color.FromArgb(72,144,80), Color.FromArgb(72,216,0), Color.FromArgb(72,216,80), Color.FromArgb(72,0,168), Color.FromArgb(72,0,248), Color.FromArgb(72,72,168), Color.FromArgb(72,72,248), Color.FromArgb(72,144,168), Color.FromArgb(72,144,248), Color.FromArgb(72,216,168), Color.FromArgb(72,216,248),
																						Color.FromArgb(72,32,0), Color.FromArgb(72,32,80), Color.FromArgb(72,104,0), Color.FromArgb(72,104,80), Color.FromArgb(72,176,0), Color.FromArgb(72,176,80), Color.FromArgb(72,248,0), Color.FromArgb(72,248,80), Color.FromArgb(72,32,168), Color.FromArgb(72,32,248), Color.FromArgb(72,104,168), Color.FromArgb(72,104,248), Color.FromArgb(72,176,168), Color.FromArgb(72,176,248), Color.FromArgb(72,248,168), Color.FromArgb(72,248,248), 
																						Color.FromArgb(104,0,0), Color.FromArgb(104,0,80), Color.FromArgb(104,72,0), Color.FromArgb(104,72,80), Color.FromArgb(104,144,0), Color.FromArgb(104,144,80), Color.FromArgb(104,216,0), Color.FromArgb(104,216,80), Color.FromArgb(104,0,168), Color.FromArgb(104,0,248), Color.FromArgb(104,72,168), Color.FromArgb(104,72,248), Color.FromArgb(104,144,168), Color.FromArgb(104,144,248), Color.FromArgb(104,216,168), Color.FromArgb(104,216,248),
																						Color.FromArgb(104,32,0), Color.FromArgb(104,32,80), Color.FromArgb(104,104,0), Color.FromArgb(104,104,80), Color.FromArgb(104,176,0), Color.FromArgb(104,176,80), Color.FromArgb(104,248,0), Color.FromArgb(104,248,80), Color.FromArgb(104,32,168), Color.FromArgb(104,32,248), Color.FromArgb(104,104,168), Color.FromArgb(104,104,248), Color.FromArgb(104,176,168), Color.FromArgb(104,176,248), Color.FromArgb(104,248,168), Color.FromArgb(104,248,248), 
																						Color.FromArgb(144,32,0), Color.FromArgb(144,32,80), Color.FromArgb(144,104,0), Color.FromArgb(144,104,80), Color.FromArgb(144,176,0), Color.FromArgb(144,176,80), Color.FromArgb(144,248,0), Color.FromArgb(144,248,80), Color.FromArgb(144,32,168), Color.FromArgb(144,32,248), Color.FromArgb(144,104,168), Color.FromArgb(144,104,248), Color.FromArgb(144,176,168), Color.FromArgb(144,176,248), Color.FromArgb(144,248,168), Color.FromArgb(144,248,248), 
																						Color.FromArgb(176,0,0), Color.FromArgb(176,0,80), Color.FromArgb(176,72,0), Color.FromArgb(176,72,80), Color.FromArgb(176,144,0), Color.FromArgb(176,144,80), Color.FromArgb(176,216,0), Color.FromArgb(176,216,80), Color.FromArgb(176,0,168), Color.FromArgb(176,0,248), Color.FromArgb(176,72,168), Color.FromArgb(176,72,248), Color.FromArgb(176,144,168), Color.FromArgb(176,144,248), Color.FromArgb(176,216,168), Color.FromArgb(176,216,248), 
																						Color.FromArgb(176,32,0), Color.FromArgb(176,32,80), Color.FromArgb(176,104,0), Color.FromArgb(176,104,80), Color.FromArgb(176,176,0), Color.FromArgb(176,176,80), Color.FromArgb(176,248,0), Color.FromArgb(176,248,80), Color.FromArgb(176,32,168), Color.FromArgb(176,32,248), Color.FromArgb(176,104,168), Color.FromArgb(176,104,248), Color.FromArgb(176,176,168), Color.FromArgb(176,176,248), Color.FromArgb(176,248,168), Color.FromArgb(176,248,248), 
																						Color.FromArgb(216,32,0), Color.FromArgb(216,32,80), Color.FromArgb(216,104,0), Color.FromArgb(216,104,80), Color.FromArgb(216,176,0), Color.FromArgb(216,176,80), Color.FromArgb(216,248,0), Color.FromArgb(216,248,80), Color.FromArgb(216,32,168), Color.FromArgb(216,32,248), Color.FromArgb(216,104,168), Color.FromArgb(216,104,248), Color.FromArgb(216,176,168), Color.FromArgb(216,176,248), Color.FromArgb(216,248,168), Color.FromArgb(216,248,248), 
																						Color.FromArgb(248,0,0), Color.FromArgb(248,0,80), Color.FromArgb(248,72,0), Color.FromArgb(248,72,80), Color.FromArgb(248,144,0), Color.FromArgb(248,144,80), Color.FromArgb(248,216,0), Color.FromArgb(248,216,80), Color.FromArgb(248,0,168), Color.FromArgb(248,0,248), Color.FromArgb(248,72,168), Color.FromArgb(248,72,248), Color.FromArgb(248,144,168), Color.FromArgb(248,144,248), Color.FromArgb(248,216,168), Color.FromArgb(248,216,248), 
																						Color.FromArgb(248,32,0), Color.FromArgb(248,32,80), Color.FromArgb(248,104,0), Color.FromArgb(248,104,80), Color.FromArgb(248,176,0), Color.FromArgb(248,176,80), Color.FromArgb(248,248,0), Color.FromArgb(248,248,80), Color.FromArgb(248,32,168), Color.FromArgb(248,32,248), Color.FromArgb(248,104,168), Color.FromArgb(248,104,248), Color.FromArgb(248,176,168), Color.FromArgb(248,176,248), Color.FromArgb(248,248,168), Color.FromArgb(248,248,248) };

		// short palette - one row of 10
		private static Color[] m_ShortEntries = { Color.FromArgb(0,0,0), Color.FromArgb(248,248,248), Color.FromArgb(248,0,0), Color.FromArgb(0,248,0), Color.FromArgb(0,0,248), Color.FromArgb(0,248,248), Color.FromArgb(248,0,248), Color.FromArgb(248,248,0), Color.FromArgb(72,72,80), Color.FromArgb(176,176,168) };


		/// <summary>
		/// Layout values shared by Paint, hit-testing, RectFromIndex and tooltip placement; the
		/// 5-pixel gap between squares is written as a literal in each of those methods, not kept
		/// in a field.
		/// </summary>
		private int m_entriesInRow = 16;
		private int m_swatchDX = 15;
		private int m_swatchDY = 15;
		private int m_marginX = 10;
		private int m_marginY = 10;
		/// <summary>
		/// Points at one of the two static palettes; m_rows is its length divided by
		/// m_entriesInRow, so a length that is not a multiple of the row width leaves its last
		/// partial row undrawn and unclickable.
		/// </summary>
		private Color[] m_Entries;
		private int m_rows;
		/// <summary>
		/// Starts at 0, so a full grid whose SetSelectedColor finds no match outlines the first
		/// entry.
		/// </summary>
		private int m_iSelectedIdx = 0;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ToolTip m_toolTip;

		public ColorSwatch(int clrOption)
		{
			InitializeComponent();
			// Selectable and TabStop let the control take focus, which it needs to receive the
			// KeyDown events used for arrow navigation.
			SetStyle(ControlStyles.Selectable, true);
			TabStop = true;

			if (clrOption == 1)
			{
				m_Entries = m_ShortEntries;
				m_entriesInRow = 10;
			}
			else
			{
				m_Entries = m_FullEntries;
			}
			m_rows = m_Entries.Length/m_entriesInRow;
			// ID is a static counter, so each instance takes the next number; it only labels the
			// trace lines written in IsInputKey.
			m_intId = ID++;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Puts the tooltip in components so Dispose releases it, sets the default 335x275 size,
		/// and wires the paint, mouse and key handlers that drive the grid.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.m_toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.SuspendLayout();
			// 
			// ColorSwatch
			// 
			this.Size = new System.Drawing.Size(335, 275);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorSwatch_Paint);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ColorSwatch_MouseMove);
			this.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.ColorSwatch_MouseDoubleClick);
			this.MouseClick += new System.Windows.Forms.MouseEventHandler(this.ColorSwatch_MouseClick);
			this.MouseHover += new System.EventHandler(this.ColorSwatch_MouseHover);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ColorSwatch_KeyDown);
			this.ResumeLayout(false);
		}
		#endregion


		//override to implement Tab and arrow key navigation
		protected override bool IsInputKey(Keys keyData)
		{
			// Returning true for arrows, Return and Tab sends them to KeyDown instead of letting
			// the form use them for focus movement or the AcceptButton; KeyDown has no branch for
			// Tab.
			switch (keyData)
			{
				case Keys.Up:
				case Keys.Down:
				case Keys.Left:
				case Keys.Right:
					Trace.WriteLine(DateTime.Now.Ticks + ": Up or Down - " + m_intId);
					return true;

                case Keys.Return:
                case Keys.Tab:
					Trace.WriteLine(DateTime.Now.Ticks + ": Return - " + m_intId);
					return true;
				default:
					return base.IsInputKey(keyData);
			}
		}

		/// <summary>
		/// Redraws every square from m_Entries and then the outline for m_iSelectedIdx, so outlines
		/// drawn directly through CreateGraphics elsewhere are rebuilt from state whenever the
		/// control repaints.
		/// </summary>
		private void ColorSwatch_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			System.Drawing.Graphics g = e.Graphics;
			int x = m_marginX;
			int y = m_marginY;
			for (int row = 0; row < m_rows; row++)
			{
				for (int col = 0; col < m_entriesInRow; col++)
				{
					// Example: in the full palette, row 1 column 1 is entry 17 and its square
					// starts at (10 + 20, 10 + 20) = (30, 30).
					Color color = m_Entries[col + row*m_entriesInRow];
					Rectangle rect = new Rectangle(x, y, m_swatchDX, m_swatchDY);
					using (SolidBrush sb = new SolidBrush(color))
					{
						g.FillRectangle(sb, rect);
					}
					x += m_swatchDX + 5; // 5 pixel gaps
				}
				x = m_marginX;
				y += m_swatchDY + 5; // 5 pixel gaps
			}

			DrawSelection(g, m_iSelectedIdx);
			return;
		}

		/// <summary>
		/// Focus comes first so arrow keys act on this grid after a click; a click in a margin or
		/// gap returns -1 and changes nothing, and SwatchClicked fires only after m_iSelectedIdx
		/// holds the hit entry.
		/// </summary>
		private void ColorSwatch_MouseClick(object sender, MouseEventArgs e)
		{
			Focus();
			int idx = HighlightSelected(e.Location);
			if (idx != -1)
			{
				m_iSelectedIdx = idx;
				// if we have anyone listening, let subscribers know we were clicked
				if (SwatchClicked != null)
				{
					SwatchClicked(this, EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Same steps as the click handler but raises SwatchDoubleClicked, on which the dialog
		/// closes.
		/// </summary>
		private void ColorSwatch_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			Focus();

			int idx = HighlightSelected(e.Location);
			if (idx != -1)
			{
				m_iSelectedIdx = idx;
				// if we have anyone listening, let subscribers know we were double-clicked
				if (SwatchDoubleClicked != null)
				{
					SwatchDoubleClicked(this, EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Hit-tests pt against each square in row order and, on a hit, moves the outline at once
		/// through a temporary Graphics before returning the entry index; storing the index is left
		/// to the callers. Points in the gaps or margins return -1.
		/// </summary>
		private int HighlightSelected(Point pt)
		{
			int x = m_marginX;
			int y = m_marginY;
			for (int row = 0; row < m_rows; row++)
			{
				for (int col = 0; col < m_entriesInRow; col++)
				{
					Color color = m_Entries[col + row*m_entriesInRow];
					Rectangle rect = new Rectangle(x, y, m_swatchDX, m_swatchDY);
					if (rect.Contains(pt)) // OK('ish) - found it
					{
						Graphics g = this.CreateGraphics();
						// clear current selection first - if current
						UndrawSelection(g, m_iSelectedIdx);
						int newIdx = col + row*m_entriesInRow;
						DrawSelection(g, newIdx);
						g.Dispose();

						return newIdx;
					}
					x += m_swatchDX + 5; // 5 pixel gaps 
				}
				x = m_marginX;
				y += m_swatchDY + 5; // 5 pixel gaps 
			} // end for row loop
			return -1; // yup, not found
		}

		/// <summary>
		/// output Rectangle follows/encloses original swatch rectangle
		/// </summary>
		/// <param name="idx"></param>
		/// <returns></returns>
		private Rectangle RectFromIndex(int idx)
		{
			// Example: index 17 with 16 per row gives row 1, column 1, square at (30, 30); the
			// result (28, 28, 18, 18) is drawn just outside the 15x15 square, so the outline never
			// covers the color.
			int row = idx/m_entriesInRow;
			int col = idx%m_entriesInRow;

			int x = m_marginX + (m_swatchDX + 5) * col; // 5 pixel gaps 
			int y = m_marginY + (m_swatchDY + 5) * row; // 5 pixel gaps 

			return new Rectangle(x - 2, y - 2, m_swatchDX + 3, m_swatchDY + 3);
		}

		/// <summary>
		/// Changes the tooltip only when the pointer enters a different square than m_lastRow and
		/// m_lastCol; the text is ColorTranslator.ToHtml of that entry, and Active is switched off
		/// and on after the text changes.
		/// </summary>
		private void ColorSwatch_MouseMove(object sender, MouseEventArgs e)
		{
			Point pt = e.Location;
			int x = m_marginX;
			int y = m_marginY;

			bool bFoundOne = false;
			for (int row = 0; row < m_rows; row++)
			{
				for (int col = 0; col < m_entriesInRow; col++)
				{
					Rectangle rect = new Rectangle(x, y, m_swatchDX, m_swatchDY);
					if (rect.Contains(pt)) // OK('ish) - found it
					{
						bFoundOne = true;
						// if we've got a new selection, deactivate current tool tip
						if ((row != m_lastRow) || (col != m_lastCol))
						{
							Color c = m_Entries[col + row*m_entriesInRow];
							m_lastRow = row;
							m_lastCol = col;
							string s = ColorTranslator.ToHtml(c);
							m_toolTip.SetToolTip(this, s);
							m_toolTip.Active = false;
							m_toolTip.Active = true;
						}
						break;
					}
					x += m_swatchDX + 5; // 5 pixel gaps 
				}
				if (bFoundOne)
				{
					break;
				}
				x = m_marginX;
				y += m_swatchDY + 5; // 5 pixel gaps 
			}
			// Outside every square the tooltip is hidden, but m_lastRow and m_lastCol keep the
			// last square, so moving back onto that same square does not set its text again.
			if (!bFoundOne)
			{
				m_toolTip.Hide(this);
			}
		}

		int m_lastRow = -1;
		int m_lastCol = -1;

		/// <summary>
		/// Places the tooltip at the right edge of the last hovered square, one row step below its
		/// top; for row 0, column 0 that is (10 + 15, 10 + 20) = (25, 30). Before any square was
		/// entered it shows at the default position.
		/// </summary>
		private void ColorSwatch_MouseHover(object sender, EventArgs e)
		{
			string s = m_toolTip.GetToolTip(this);
			if ((m_lastRow != -1) && (m_lastCol != -1))
			{
				int x = m_marginX + m_lastCol * (m_swatchDX + 5) + m_swatchDX;
				int y = m_marginY + (m_lastRow+1) * (m_swatchDY + 5);
				m_toolTip.Show(s, this, x, y);
			}
			else
			{
				m_toolTip.Show(s, this);
			}
			return;
		}

		private void ColorSwatch_KeyDown(object sender, KeyEventArgs e)
		{
			// Arrows walk the palette as a flat list, not by rows: Down and Right step forward and
			// wrap from the last entry to 0, Up and Left step back and wrap from 0 to the last;
			// from -1, Down gives 0 and Up gives the last entry. Keys never raise SwatchClicked,
			// so the dialog's SelectedValue changes only when Return raises SwatchDoubleClicked.
			if ((e.KeyCode == Keys.Down) || (e.KeyCode == Keys.Right))
			{
				Trace.WriteLine("received key.Down");
				Graphics g = CreateGraphics();
				UndrawSelection(g, m_iSelectedIdx);
				m_iSelectedIdx++;
				if (m_iSelectedIdx > m_Entries.Length - 1)
				{
					m_iSelectedIdx = 0;
				}
				DrawSelection(g, m_iSelectedIdx);
				g.Dispose();
			}
			else if ((e.KeyCode == Keys.Up) || (e.KeyCode == Keys.Left))
			{
				Trace.WriteLine("received key.Down");
				Graphics g = CreateGraphics();
				UndrawSelection(g, m_iSelectedIdx);
				m_iSelectedIdx--;
				if (m_iSelectedIdx < 0)
				{
					m_iSelectedIdx = m_Entries.Length - 1;
				}
				DrawSelection(g, m_iSelectedIdx);
				g.Dispose();
			}
			else if ((e.KeyCode == Keys.Return) && (SwatchDoubleClicked != null))
			{
				SwatchDoubleClicked(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Erases the outline only; the dialog also sets SelectionIndex to -1 so the next Paint
		/// does not draw it back.
		/// </summary>
		public void HideSelection()
		{
			Graphics g = CreateGraphics();
			UndrawSelection(g, m_iSelectedIdx);
			g.Dispose();
		}

		/// <summary>
		/// Erasing repaints the outline rectangle in BackColor; index -1 means there is nothing to
		/// erase.
		/// </summary>
		private void UndrawSelection(Graphics g, int idx)
		{
			if (idx >= 0)
			{
				Color clrWhite = this.BackColor;
				Rectangle rect = RectFromIndex(idx);
				using (Pen pen = new Pen(clrWhite))
				{
					g.DrawRectangle(pen, rect);
				} //end using pen
			}
		}

		private void DrawSelection(Graphics g, int idx)
		{
			if (idx >= 0)
			{
				Rectangle rect = RectFromIndex(idx);
				using (Pen pen = new Pen(Color.Gray))
				{
					g.DrawRectangle(pen, rect);
				} //end using pen
			}
		}


		int m_intId;

		static int ID = 0;

		/// <summary>
		/// The setter accepts any value without checks and does not repaint; GetSelectedColor needs
		/// it within 0 to length - 1.
		/// </summary>
		public int SelectionIndex
		{
			get { return m_iSelectedIdx; }
			set { m_iSelectedIdx = value; }
		}

		/// <summary>
		/// Requires a valid index; with -1, which the dialog sets on the cleared grid, the array
		/// access throws.
		/// </summary>
		public Color GetSelectedColor()
		{
			return m_Entries[m_iSelectedIdx];
		}

		/// <summary>
		/// Compares by ToArgb, so a named color and a FromArgb color with the same channels count
		/// as equal, and both palettes are searched whichever one an instance shows.
		/// </summary>
		internal static bool InPalette(Color color)
		{
			return System.Array.Exists(m_FullEntries, c => c.ToArgb() == color.ToArgb()) || System.Array.Exists(m_ShortEntries, c => c.ToArgb() == color.ToArgb());
		}

		/// <summary>
		/// Searches only this instance's palette with Color's == operator, which also compares
		/// named-color state, so Color.Black does not match an equal-channel FromArgb entry here
		/// although InPalette accepts it; with no match the index is left unchanged.
		/// </summary>
		public void SetSelectedColor(Color color)
		{
			for (int i = 0; i < m_Entries.Length; i++)
			{
				if (color == m_Entries[i])
				{
					m_iSelectedIdx = i;
					break;
				}
			}
		}

	} // end class ColorSwatch

} // end namespace 

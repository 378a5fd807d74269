/*
 * DataGridView that marks recently updated rows with a fading row header. SetRowUpdated sets a
 * FadeDgvRowHeaderCell's Value to 10 and tracks the cell; each 100 ms timer tick lowers every
 * tracked value by one, repaints the cell and drops it once it reaches 0, so a mark lasts about
 * ten ticks. The timer is created but not started here, so a caller has to Start it through
 * RowHeaderUpdateTimer. A bold copy of Font and a right-aligned, vertically centred StringFormat
 * are kept as internal fields for header drawing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace BRIROTO.GUI.Utilities
{
	public class UpdatingDataGridView : DataGridView
	{
		internal Font m_headerFont;
		internal StringFormat m_headerFormat = new StringFormat(StringFormat.GenericDefault);

		private Timer m_rowHeaderUpdateTimer;
		/// <summary>
		/// A set, so marking the same row twice keeps one entry and only resets its count to 10.
		/// </summary>
		private HashSet<FadeDgvRowHeaderCell> m_rowHeadersToUpdate = new HashSet<FadeDgvRowHeaderCell>();

		public Timer RowHeaderUpdateTimer
		{
			get { return m_rowHeaderUpdateTimer; }
		}

		public UpdatingDataGridView()
		{
			InitializeComponent();

			if (DesignMode)
				return;

			m_rowHeaderUpdateTimer = new Timer();
			m_rowHeaderUpdateTimer.Interval = 100;
			m_rowHeaderUpdateTimer.Tick += RowHeaderUpdate;

			m_headerFormat.Alignment = StringAlignment.Far;
			m_headerFormat.LineAlignment = StringAlignment.Center;
			m_headerFormat.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
		}

		/// <summary>
		/// The bold header font is rebuilt on each assignment so it follows the grid font; the old
		/// one is disposed first.
		/// </summary>
		public override Font Font
		{
			get { return base.Font; }
			set
			{
				base.Font = value;

				if (m_headerFont != null)
					m_headerFont.Dispose();

				m_headerFont = new Font(Font, FontStyle.Bold);
			}
		}

		/// <summary>
		/// Also rebuilt on creation, because a font inherited from the parent never goes through
		/// the setter.
		/// </summary>
		protected override void OnCreateControl()
		{
			base.OnCreateControl();

			if (m_headerFont != null)
				m_headerFont.Dispose();

			m_headerFont = new Font(Font, FontStyle.Bold);
		}

		public void SetRowUpdated(int row)
		{
			// Rows[row] throws for an index out of range; rows whose header cell is some other
			// type are ignored.
			FadeDgvRowHeaderCell cell = Rows[row].HeaderCell as FadeDgvRowHeaderCell;

			if (cell == null)
				return;

			m_rowHeadersToUpdate.Add(cell);
			cell.Value = 10;
		}

		private void RowHeaderUpdate(object sender, EventArgs e)
		{
			m_rowHeadersToUpdate.RemoveWhere(cell =>
				{
					// A cell no longer in this grid is dropped without changing its value.
					if (!ReferenceEquals(cell.DataGridView, this))
						return true;

					// Math.Max keeps the count from going below 0.
					int value = Math.Max((int)cell.Value - 1, 0);
					cell.Value = value;
					InvalidateCell(cell);

					return value == 0;
				});
		}

		/// <summary>
		/// Designer components go first, then the base grid; the format, font and timer are
		/// released only when disposing is true.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
				components.Dispose();

			base.Dispose(disposing);

			if (!disposing)
				return;

			if (m_headerFormat != null)
				m_headerFormat.Dispose();

			if (m_headerFont != null)
				m_headerFont.Dispose();

			if (m_rowHeaderUpdateTimer != null)
				m_rowHeaderUpdateTimer.Dispose();
		}

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private IContainer components = null;

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
		#endregion
	}
}

/*
 * Grid column contract adding header, width, divider, sort mode, tooltip, cell style and value
 * type on top of the band members.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace SELDALOR.UI.Framework {
	public interface IDgvColumn : IDgvBand, IComponent, IDisposable {
		System.Windows.Forms.DataGridViewCellStyle DefaultCellStyle { get; set; }
		Int32 DividerWidth { get; set; }
		String HeaderText { get; set; }
		String Name { get; set; }
		DataGridViewColumnSortMode SortMode { get; set; }
		String ToolTipText { get; set; }
		Type ValueType { get; set; }
		Int32 Width { get; set; }
	}
}

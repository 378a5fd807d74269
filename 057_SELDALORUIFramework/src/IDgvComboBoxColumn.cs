/*
 * Combo box column contract: item source, displayed and stored member names, and drop-down display
 * style.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace SELDALOR.UI.Framework {
	public interface IDgvComboBoxColumn : IDgvColumn, IDgvBand, IComponent, IDisposable {
		Object DataSource { get; set; }
		String DisplayMember { get; set; }
		DataGridViewComboBoxDisplayStyle DisplayStyle { get; set; }
		String ValueMember { get; set; }
	}
}

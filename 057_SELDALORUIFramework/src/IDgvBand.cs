/*
 * Common contract for a grid band: its grid, position index, and read-only and visibility flags.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace SELDALOR.UI.Framework {
	public interface IDgvBand : IComponent, IDisposable {
		DataGridView DataGridView { get; }
		Int32 Index { get; }
		bool ReadOnly { get; set; }
		bool Visible { get; set; }
	}
}

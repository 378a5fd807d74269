/*
 * Checkbox column contract adding the objects that stand for checked, unchecked and indeterminate
 * cell states.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;

namespace SELDALOR.UI.Framework {
	public interface IDgvCheckBoxColumn : IDgvColumn, IDgvBand, IComponent, IDisposable {
		Object FalseValue { get; set; }
		Object TrueValue { get; set; }
		Object IndeterminateValue { get; set; }
	}
}

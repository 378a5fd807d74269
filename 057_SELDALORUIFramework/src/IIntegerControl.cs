/*
 * Numeric input control contract with decimal bounds and value, a value type, and an event raised
 * when the value changes.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;

namespace SELDALOR.UI.Framework {
	public interface IIntegerControl : IComponent, IDisposable, IDropTarget, IWin32Window {
		Decimal Maximum { get; set; }
		Decimal Minimum { get; set; }
		Type ValueType { get; set; }
		Decimal Value { get; set; }
		event EventHandler ValueChanged;
	}
}

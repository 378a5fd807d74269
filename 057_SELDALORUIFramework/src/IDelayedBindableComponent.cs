/*
 * Bindable component contract that also exposes a binding specification string.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace SELDALOR.UI.Framework {
	public interface IDelayedBindableComponent : IBindableComponent, IComponent, IDisposable {
		String BindingSpec { get; }
	}
}

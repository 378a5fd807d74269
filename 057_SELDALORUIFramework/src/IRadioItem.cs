/*
 * One choice in a radio group, carrying a typed value and a checked state.
 */
using System;

namespace SELDALOR.UI.Framework {
	public interface IRadioItem<T> {
		T Value { get; set; }
		bool Checked { get; set; }
		event EventHandler CheckedChanged;
	}
}

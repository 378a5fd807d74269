/*
 * Adds a typed Value to the bindable button so it can serve as one choice in a radio-style group
 * through IRadioItem<T>. The interface's Checked property and CheckedChanged event are explicit
 * implementations that forward to the ToolStripButton's own members. The Double and Int subclasses
 * are non-generic, closed forms for the two common value types.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace SELDALOR.UI.Framework
{
    public class BindableToolStripButton<T> : BindableToolStripButton, IRadioItem<T>
        where T : IEquatable<T>
    {
        /// <summary>
        /// Stored as given, with no change event; T must be IEquatable&lt;T&gt; so that callers can
        /// compare item values with each other.
        /// </summary>
        private T currValue;

        [Description("The value associated with this item.")]
        [Category("Data")]
        public T Value
        {
            get { return this.currValue; }
            set { this.currValue = value; }
        }

        public BindableToolStripButton() : base()
        {
        }

        bool IRadioItem<T>.Checked
        {
            get { return this.Checked; }
            set { this.Checked = value; }
        }

        event EventHandler IRadioItem<T>.CheckedChanged
        {
            add { CheckedChanged += value; }
            remove { CheckedChanged -= value; }
        }
    }

    public class BindableToolStripButtonDouble : BindableToolStripButton<Double>
    {
        public  BindableToolStripButtonDouble() : base()
        {
        }
    }

    public class BindableToolStripButtonInt : BindableToolStripButton<Int32>
    {
        public BindableToolStripButtonInt() : base()
        {
        }
    }
}

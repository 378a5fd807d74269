using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Automation;
using System.Windows.Automation.Provider;
using System.Windows.Forms;

using CC = TorvaZa.ConnectedComponentsWorkbench.Utilities.Utility;

namespace SELDALOR.UI.Framework
{
    /// <summary>
    /// An integer version of a <see cref="NumericUpDown"/>.
    /// </summary>
    /// <remarks>
    /// <see cref="NumericUpDown"/> does not allow accessing its Minimum and Maximum properties via
    /// its designer, so I had to create a new control that is a limited <see cref="NumericUpDown"/>
    /// that can be modified via the designer, so I've chosen only to modify those properties that will be used.
    /// </remarks>
    [DefaultProperty("Value")]
    [DefaultEvent("ValueChanged")]
    public class IntegerUpDown : NumericUpDown, IIntegerControl, IRawElementProviderSimple, IRangeValueProvider
    {
        /// <summary>
        /// Used within WndProc
        /// </summary>
        /// <seealso cref="WndProc" />
        const int WM_GETOBJECT = 0x003D;

        /// <summary>
        /// The maximum value allowed to be entered.
        /// </summary>
        [Description("The maximum value allowed to be entered.")]
        [Category("Behavior")]
        public new decimal Maximum
        {
            get
            {
                return base.Maximum;
            }
            set
            {
                // Fractions are dropped toward zero, so 9.7 becomes 9 and -9.7 becomes -9.
                decimal rounded = decimal.Truncate(value);
                // With no ValueType set, any limit accepted by NumericUpDown is allowed.
                if (valueType != null && rounded > TorvaZa.ConnectedComponentsWorkbench.Utilities.Types.IntegerMaxValues[valueType])
                {
                    throw new ArgumentOutOfRangeException("Maximum");
                }
                base.Maximum = rounded;
            }
        }

        /// <summary>
        /// The minimum value allowed to be entered.
        /// </summary>
        [Description("The minimum value allowed to be entered.")]
        [Category("Behavior")]
        public new decimal Minimum
        {
            get
            {
                return base.Minimum;
            }
            set
            {
                decimal rounded = decimal.Truncate(value);
                if (valueType != null && rounded < TorvaZa.ConnectedComponentsWorkbench.Utilities.Types.IntegerMinValues[valueType])
                {
                    throw new ArgumentOutOfRangeException("Minimum");
                }
                base.Minimum = rounded;
            }
        }

        /// <summary>
        /// The underlying type of the displayed values.
        /// </summary>
        private Type valueType;

        /// <summary>
        /// The underlying type of the displayed values.
        /// </summary>
        [Category("Behavior")]
        [Description("The underlying type of the displayed values.")]
        public Type ValueType
        {
            get
            {
                return valueType;
            }
            set
            {
                // Setting the same type again is ignored, so the limits are not re-clamped.
                if (value == valueType)
                {
                    return;
                }
                if (!TorvaZa.ConnectedComponentsWorkbench.Utilities.Types.IsInteger(value))
                {
                    // A null value throws a NullReferenceException here before the exception is
                    // built.
                    throw new TorvaZa.ConnectedComponentsWorkbench.Utilities.TypeMismatchException(value.GetType(), TorvaZa.ConnectedComponentsWorkbench.Utilities.Types.IntegerTypes);
                }
                // The type is stored before clamping so that the Minimum and Maximum setters check
                // against the new type's limits.
                valueType = value;
                // Only widens-to-narrows are corrected; limits already inside the new type's range
                // are kept.
                if (Minimum < TorvaZa.ConnectedComponentsWorkbench.Utilities.Types.IntegerMinValues[valueType])
                {
                    Minimum = TorvaZa.ConnectedComponentsWorkbench.Utilities.Types.IntegerMinValues[valueType];
                }
                if (Maximum > TorvaZa.ConnectedComponentsWorkbench.Utilities.Types.IntegerMaxValues[valueType])
                {
                    Maximum = TorvaZa.ConnectedComponentsWorkbench.Utilities.Types.IntegerMaxValues[valueType];
                }
            }
        }

        /// <summary>
        /// The current displayed value.
        /// </summary>
        [Category("Behavior")]
        [Description("The current displayed value.")]
        public new decimal Value
        {
            get
            {
                return base.Value;
            }
            set
            {
                decimal rounded = decimal.Truncate(value);
                // NumericUpDown still throws when the truncated value is outside Minimum and
                // Maximum.
                base.Value = rounded;
            }
        }

        /// <summary>
        /// <see cref="NumericUpDown.DecimalPlaces"/>.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [Browsable(false)]
        public new int DecimalPlaces
        {
            get
            {
                return base.DecimalPlaces;
            }
            // Assignments are ignored so the control always shows whole numbers.
            set
            {
            }
        }
        #region WindowsMessages
        /// <summary>
        /// Processes Windows messages.
        /// </summary>
        /// <param name="m">The Windows <see cref="Message"/> to process.</param>
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_GETOBJECT)
            {
                // Answers only the root-object request with this server-side provider; all other
                // WM_GETOBJECT requests go to the default handling.
                if (m.LParam.ToInt64() == AutomationInteropProvider.RootObjectId)
                {
                    m.Result = AutomationInteropProvider.ReturnRawElementProvider(
                        Handle,
                        m.WParam,
                        m.LParam,
                        this);
                    return;
                }
            }
            base.WndProc(ref m);
        }
#endregion WindowsMessages
        #region AutomationProperties
        #region IRawElementProviderSimple
        /// <summary>
        /// Gets the host <see cref="IRawElementProviderSimple"/> for this control's window.
        /// </summary>
        IRawElementProviderSimple IRawElementProviderSimple.HostRawElementProvider
        {
            get
            {
                IntPtr hwnd = IntPtr.Zero;
                System.Windows.Forms.MethodInvoker hwndGetterForThread = () =>
                {
                    hwnd = Handle;
                };
                // Automation calls arrive on other threads, so the handle is read on the UI thread
                // through Invoke.
                Invoke(hwndGetterForThread);
                return AutomationInteropProvider.HostProviderFromHandle(hwnd);
            }
        }

        /// <summary>
        /// Returns the control pattern of the specified control pattern from the interface indicated by the specified AutomationPattern.
        /// </summary>
        /// <param name="patternId">Specifies the ID of the pattern whose interface is to be obtained.</param>
        /// <returns>
        /// If successful, returns an interface pointer to the object that supports the specified pattern and interface indicated by patterId; otherwise, returns NULL.
        /// </returns>
        object IRawElementProviderSimple.GetPatternProvider(int patternId)
        {
            // Only the range-value pattern is exposed; any other pattern request returns null.
            return (patternId == RangeValuePatternIdentifiers.Pattern.Id) ? this : null;
        }

        /// <summary>
        /// Returns the value of the specified property.
        /// </summary>
        /// <param name="propertyId">Specifies the ID of the property whose value is to be returned.</param>
        /// <returns>
        /// If successful, returns the Value of the property's pattern. Otherwise, returns NULL.
        /// </returns>
        object IRawElementProviderSimple.GetPropertyValue(int propertyId)
        {
            object propertyValue = null;
            if (propertyId == AutomationElementIdentifiers.ControlTypeProperty.Id)
            {
                propertyValue = ControlType.Spinner.Id;
            }
            else if (propertyId == AutomationElementIdentifiers.NameProperty.Id ||
                                    propertyId == AutomationElementIdentifiers.AutomationIdProperty.Id)
            {
                // Name doubles as the automation ID, so it should be unique among sibling
                // controls.
                propertyValue = Name;
            }
            else if (propertyId == AutomationElementIdentifiers.ClassNameProperty.Id)
            {
                propertyValue = GetType().ToString();
            }
            else if (propertyId == AutomationElementIdentifiers.HasKeyboardFocusProperty.Id)
            {
                // Reports CanFocus, meaning the control can take focus, not that it currently has
                // it.
                bool canFocus = false;
                System.Windows.Forms.MethodInvoker canFocusGetter = () =>
                {
                    canFocus = CanFocus;
                };
                Invoke(canFocusGetter);
                propertyValue = canFocus;
            }
            else if (propertyId == AutomationElementIdentifiers.IsEnabledProperty.Id)
            {
                // Enabled is read without Invoke, unlike the other cross-thread reads here.
                propertyValue = Enabled;
            }
            return propertyValue;
        }
        /// <summary>
        /// Gets the provider options.
        /// </summary>
        ProviderOptions IRawElementProviderSimple.ProviderOptions
        {
            get
            {
                return ProviderOptions.ServerSideProvider;
            }
        }
#endregion IRawElementProviderSimple
        #region IRangeValueProvider
        /// <summary>
        /// Gets the large change value of Range.
        /// </summary>
        double IRangeValueProvider.LargeChange { get { return (double)Increment; } }
        /// <summary>
        /// Gets the small change value of Range.
        /// </summary>
        double IRangeValueProvider.SmallChange { get { return (double)Increment; } }
        /// <summary>
        /// Gets the maximum value of Range.
        /// </summary>
        double IRangeValueProvider.Maximum { get { return (double)Maximum; } }
        /// <summary>
        /// Gets the minimum value of Range.
        /// </summary>
        double IRangeValueProvider.Minimum { get { return (double)Minimum; } }
        /// <summary>
        /// Gets indication whether the Range the control is read only.
        /// </summary>
        bool IRangeValueProvider.IsReadOnly { get { return ReadOnly; } }
        /// <summary>
        /// Gets the current value of Range.
        /// </summary>
        double IRangeValueProvider.Value
        {
            get
            {
                decimal currentValue = 0;
                System.Windows.Forms.MethodInvoker valueGetter = () =>
                {
                    currentValue = Value;
                };
                Invoke(valueGetter);
                return (double)currentValue;
            }
        }
        /// <summary>
        /// Sets Value of the control.
        /// </summary>
        /// <param name="value">The value to set.</param>
        void IRangeValueProvider.SetValue(double value)
        {
            // Checked before the hop to the UI thread so an out-of-range request throws in the
            // caller; fractions are later truncated by the Value setter.
            if (value < (double)Minimum || value > (double)Maximum)
            {
                throw new ArgumentOutOfRangeException();
            }
            System.Windows.Forms.MethodInvoker nameSetter = () =>
            {
                Value = (decimal)value;
            };
            Invoke(nameSetter);
        }
#endregion IRangeValueProvider
#endregion AutomationProperties 
        #region IIntegerControl
        /// <summary>
        /// <see cref="IntegerUpDown"/> implements the <see cref="IIntegerControl"/> interface explicitly, forwarding to the
        /// base class's <see cref="NumericUpDown.ValueChanged"/> event.
        /// </summary>
        /// <seealso cref="IIntegerControl.ValueChanged"/>
        event EventHandler IIntegerControl.ValueChanged
        {
            // Forwards to the base event, so handlers receive NumericUpDown's own sender and
            // arguments.
            add
            {
                ValueChanged += value;
            }

            remove
            {
                ValueChanged -= value;
            }
        }
#endregion IIntegerControl
    }
}

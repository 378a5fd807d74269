/*
 * Edits an indirect parameter reference as three cascading choices: a port (slot), a parameter on
 * that port, and, for digital indirects, a bit of that parameter. Initialize decodes the item's
 * last-read raw value into the three parts and rebuilds the port list. That rebuild in turn
 * rebuilds the parameter list and then the bit list, so each list depends on the selection above
 * it. When the user changes one drop-down, the parts below it are cleared and rebuilt, the tooltip
 * text is refreshed and ValueChanged is raised; m_makingChange is set during this, so any
 * ValueChanged the drop-downs raise while being refilled is ignored. Value reassembles the parts
 * into a DpiIndirect, parsing typed text where needed, and a tooltip showing it stays open while
 * keyboard focus is inside the control.
 */
using BRIROTO.GUI.Utilities;
using BRIROTO.GUI.ParameterList.DpiParameterList.Properties;

using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

using BRIROTO.GUI.Utilities;
using System.Collections;

using BRIROTO.GUI.InfoControls.DpiInfoControls;
using BRIROTO.BasicObjects;
using BRIROTO.GUI.IBaseUserControl;

using BRIROTO.StdDrive.DPI;
using BRIROTO.StdDrive.DPI.Node;
using BRIROTO.StdDrive.DPI.Parameters;
using BRIROTO.StdDrive.DPI.BasicParameters;

using BRIROTO.GUI.ParameterEditor.DpiParameterEditor;
using ElnoVan;

using BRIROTO.ActionButton;


namespace BRIROTO.GUI.ParameterList.DpiParameterList.IndirectEdit
{
    /// <summary>
    /// Interaction logic for IndirectEditPopupControl.xaml
    /// </summary>
    public partial class IndirectEditPopupControl : UserControl
    {
        #region private class PartValue : IChoiceValue

        /// <summary>
        /// One entry of a drop-down list; Value holds the port, parameter or bit number, and
        /// IsDisabled marks the single "no reference" entry offered in the port list.
        /// </summary>
        private class PartValue : IChoiceValue
        {
            #region IChoiceValue Members

            public string TextEditDisplay { get; set; }
            public string FullText { get; set; }

            #endregion

            public ushort Value { get; set; }
            public bool IsDisabled { get; set; }

            public override string ToString()
            {
                return FullText;
            }
            
            /// <summary>
            /// Hashes the same two fields that Equals compares, so equal entries hash alike.
            /// </summary>
            public override int GetHashCode()
            {
                return IntHashAlgorithm.GetHashCode(Value, IsDisabled);
            }
            
            /// <summary>
            /// Equality ignores the display texts, so the disabled entry (Value 0, IsDisabled true)
            /// never equals an enabled port 0, while two port-5 entries built by separate list
            /// rebuilds do compare equal.
            /// </summary>
            public override bool Equals(object obj)
            {
                PartValue val = obj as PartValue;

                return (val.IsNotNull() && (val.Value == Value) && (val.IsDisabled == IsDisabled));
            }
        }

        #endregion
        
        #region public event EventHandler<EventArgs> ValueChanged;

        /// <summary>
        /// Raised only from the three drop-down handlers after a user change, never during
        /// Initialize, because Initialize holds m_makingChange.
        /// </summary>
        public event EventHandler<EventArgs> ValueChanged;
        
        #endregion

        #region public IDpiParameterClass Parameters { get; private set; }

        /// <summary>
        /// The parameter class that owns the edited item, set in Initialize; its Node is passed to
        /// every DpiIndirect built by Value.
        /// </summary>
        public IDpiParameterClass Parameters { get; private set; }

        #endregion

        #region public DpiIndirect Value

        /// <summary>
        /// Rebuilt on every read from the current parts, so the tooltip and ValueChanged listeners
        /// always see the latest selection.
        /// </summary>
        public DpiIndirect Value
        {
            get
            {
                string special;
                // Falls back to "0" when the item supplies no zero text; only the final
                // all-PartValue path below uses this fallback.
                special = m_item.GetTextForZero();
                if (special.IsNull())
                    special = 0.ToString();

                #region if any part is not a PartValue, try and parse it

                // A part that is not a PartValue (null, a UserTypedChoiceValue or other typed text
                // from a drop-down) sends the getter down the parsing branch.
                PartValue slotVal = m_portValue as PartValue;
                PartValue paramVal = m_paramValue as PartValue;
                PartValue bitVal = m_bitValue as PartValue;

                // The bit part is only required when the parameter uses bits; otherwise m_bitValue
                // is ignored entirely.
                if (slotVal.IsNull() || paramVal.IsNull() || (m_usesBits && bitVal.IsNull()))
                {
                    // try to parse it

                    bool success;
                    // success is ANDed with every TryParse, so one bad part fails the whole value,
                    // e.g. a typed slot "300" overflows byte.TryParse.
                    success = true;

                    // get the values

                    byte slot;
                    byte bit;
                    ushort param;

                    slot = 0;
                    bit = 0;
                    param = 0;

                    // Parts that are still PartValues are taken as is; only the others are parsed
                    // from their ToString text.
                    if (slotVal.IsNotNull())
                        slot = (byte)slotVal.Value;
                    else
                        success &= byte.TryParse(m_portValue.ToString(), out slot);

                    if (paramVal.IsNotNull())
                        param = paramVal.Value;
                    else
                        success &= ushort.TryParse(m_paramValue.ToString(), out param);

                    // Example: slot typed "3", parameter entry 120, bit typed "x" gives success
                    // false, so a disabled DpiIndirect is built from the text "3 120 x", with "-"
                    // standing for any null part.
                    if (m_usesBits)
                    {
                        if (bitVal.IsNotNull())
                            bit = (byte)bitVal.Value;
                        else
                            success &= byte.TryParse(m_bitValue.ToString(), out bit);
                    }

                    // return the parsed value

                    if (success)
                    {

                        // create from parsed values

                        if (m_usesBits)
                            return new DpiIndirect(this.Parameters.Node, slot, param, bit, m_item.GetTextForZero());
                        else
                            return new DpiIndirect(this.Parameters.Node, slot, param, null, m_item.GetTextForZero());
                    }

                    // return a disabled value that will throw an exception when trying to write

                    if (m_usesBits)
                        return new DpiIndirect(string.Format("{0} {1} {2}", m_portValue.IsNull() ? "-" : m_portValue.ToString(), m_paramValue.IsNull() ? "-" : m_paramValue.ToString(), m_bitValue.IsNull() ? "-" : m_bitValue.ToString()).Trim());
                    else
                        return new DpiIndirect(string.Format("{0} {1}", m_portValue.IsNull() ? "-" : m_portValue.ToString(), m_paramValue.IsNull() ? "-" : m_paramValue.ToString()).Trim());
                }

                #endregion

                // All parts are PartValues here; without bits a null byte? is passed as the bit,
                // and a disabled slot entry carries Value 0 into the reference.
                return new DpiIndirect(this.Parameters.Node, slotVal.Value, paramVal.Value, m_usesBits ? ((byte)bitVal.Value) : new byte?(), special);
            }
        }

        #endregion

        #region internal IndirectEditDgvControl Owner

        internal IndirectEditDgvControl Owner
        {
            get
            {
                return m_owner;
            }
            set
            {
                m_owner = value;
            }
        }

        #endregion

        #region private ToolTip m_toolTip = new ToolTip();

        /// <summary>
        /// A single tooltip instance is reused; its Content and IsOpen are updated rather than
        /// recreated.
        /// </summary>
        private ToolTip m_toolTip = new ToolTip();

        #endregion

        #region public IndirectEditPopupControl()

        /// <summary>
        /// Places the tooltip to the right of the control and listens to focus changes inside each
        /// drop-down's parts, because the control's own IsKeyboardFocusWithin does not cover those
        /// parts.
        /// </summary>
        public IndirectEditPopupControl()
        {
            InitializeComponent();

            m_toolTip.Placement = System.Windows.Controls.Primitives.PlacementMode.Right;
            m_toolTip.SnapsToDevicePixels = true;
            m_toolTip.PlacementTarget = this;

            slotDropDown.IsKeyboardFocusWithinAnyPartChanged += DropDown_IsKeyboardFocusWithinAnyPartChanged;
            paramDropDown.IsKeyboardFocusWithinAnyPartChanged += DropDown_IsKeyboardFocusWithinAnyPartChanged;
            bitDropDown.IsKeyboardFocusWithinAnyPartChanged += DropDown_IsKeyboardFocusWithinAnyPartChanged;
        }

        #endregion

        private void DropDown_IsKeyboardFocusWithinAnyPartChanged(object sender, EventArgs e)
        {
            UpdateShowToolTip();
        }

        #region protected override void OnIsKeyboardFocusWithinChanged(DependencyPropertyChangedEventArgs e)

        protected override void OnIsKeyboardFocusWithinChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnIsKeyboardFocusWithinChanged(e);
            UpdateShowToolTip();
        }

        #endregion

        #region private void UpdateShowToolTip()

        /// <summary>
        /// Open while focus is in the control or in any part of any of the three drop-downs; it
        /// closes only when all of them have lost focus.
        /// </summary>
        private void UpdateShowToolTip()
        {
            m_toolTip.IsOpen = (this.IsKeyboardFocusWithin || slotDropDown.IsKeyboardFocusWithinAnyPart || paramDropDown.IsKeyboardFocusWithinAnyPart || bitDropDown.IsKeyboardFocusWithinAnyPart);
        }

        #endregion

        #region private void UpdateToolTip()

        /// <summary>
        /// Reads Value, so the tooltip shows either the assembled reference or the disabled text
        /// built from the typed parts.
        /// </summary>
        private void UpdateToolTip()
        {
            m_toolTip.Content = Value.ToString();
        }

        #endregion

        #region public bool ProcessTab()

        /// <summary>
        /// Moves focus between the drop-downs on Tab and returns true when it did; false leaves the
        /// key to the caller, for example Tab from the bit drop-down or Shift+Tab from the slot
        /// drop-down.
        /// </summary>
        public bool ProcessTab()
        {
            // Shift+Tab always moves back a step, without checking IsEnabled on the target.
            if ((Keyboard.Modifiers & ModifierKeys.Shift) != 0)
            {
                if (paramDropDown.IsKeyboardFocusWithinAnyPart)
                {
                    slotDropDown.FocusOnTextBox();
                    return true;
                }
                else if (bitDropDown.IsKeyboardFocusWithinAnyPart)
                {
                    paramDropDown.FocusOnTextBox();
                    return true;
                }
            }
            else
            {
                // Forward moves skip a disabled parameter drop-down and a disabled or hidden bit
                // drop-down, so Tab then returns false.
                if (slotDropDown.IsKeyboardFocusWithinAnyPart && paramDropDown.IsEnabled)
                {
                    paramDropDown.FocusOnTextBox();
                    return true;
                }
                else if (paramDropDown.IsKeyboardFocusWithinAnyPart && bitDropDown.IsEnabled && bitDropDown.IsVisible)
                {
                    bitDropDown.FocusOnTextBox();
                    return true;
                }
            }

            return false;
        }

        #endregion

        #region public void Initialize(IDpiParameterInstance item)

        /// <summary>
        /// Must run before the control is used: Value, the handlers and the Update methods all rely
        /// on m_item, m_allParams and Parameters set here.
        /// </summary>
        public void Initialize(IDpiParameterInstance item)
        {
            // Held for the whole setup so that drop-down value changes during the initial fill
            // raise no ValueChanged.
            m_makingChange = true;

            try
            {
                // item must implement IDpiParameterInstanceParRef, otherwise this cast throws and
                // the control stays uninitialised.
                m_item = (IDpiParameterInstanceParRef)item;

                this.Parameters = item.Owner;

                // Keyed by port number; SortedList keeps the ports in ascending order in the port
                // drop-down.
                m_allParams = m_item.GetAllAvailableReferences();
                if (item is IDpiParameterInstanceIndirect)
                {
                    // Only digital indirect parameters get a bit part; every other item type edits
                    // port and parameter only.
                    m_usesBits = ((IDpiParameterInstanceIndirect)item).IsDigitalIndirect;
                }
                else
                {
                    m_usesBits = false;
                }

                // The disabled "no reference" port entry is offered unless the item's extended
                // descriptor has the DisablePlusZeroWithEqualValue flag set.
                m_allowsDisabled = (!(((item.ExtendedDescriptor) & DpiParameterExtendedDescriptor.DisablePlusZeroWithEqualValue) != 0));

                if (!m_usesBits)
                {
                    bitDropDown.Visibility = System.Windows.Visibility.Hidden;
                    // Collapsing the third grid column lets the first two columns take its space
                    // while the bit drop-down is hidden.
                    grid.ColumnDefinitions[2].Width = new GridLength(0);
                }
                else
                {
                    bitDropDown.Visibility = System.Windows.Visibility.Visible;
                    grid.ColumnDefinitions[2].Width = new GridLength(22, GridUnitType.Star);
                }

                DpiIndirect storedValue;
                // Decodes the raw last-read value; m_usesBits tells the decoder whether a bit
                // field is present.
                storedValue = new DpiIndirect(this.Parameters.Node, item.InternalValue.LastRead.Value_Data.GetUIntToWrite(), m_usesBits, m_item.GetTextForZero());

                {
                    string FullText;

                    // A disabled stored reference is shown as "-" in the slot part; the parameter
                    // and bit parts are never marked disabled.
                    FullText = storedValue.IsDisabled ? "-" : storedValue.Slot.ToString();
                    m_portValue = new PartValue()
                    {
                        Value = storedValue.Slot,
                        IsDisabled = storedValue.IsDisabled,
                        TextEditDisplay = FullText,
                        FullText = FullText
                    };
                }

                {
                    string FullText;

                    FullText = storedValue.Parameter.ToString();
                    m_paramValue = new PartValue()
                    {
                        Value = storedValue.Parameter,
                        IsDisabled = false,
                        TextEditDisplay = FullText,
                        FullText = FullText
                    };
                }

                if (m_usesBits)
                {
                    string FullText;

                    FullText = storedValue.Bit.ToString();
                    m_bitValue = new PartValue()
                    {
                        Value = storedValue.Bit,
                        IsDisabled = false,
                        TextEditDisplay = FullText,
                        FullText = FullText
                    };
                }

                // Rebuilds the port list, which cascades into the parameter and bit lists, and
                // each rebuild selects the entry matching the stored parts.
                UpdatePortDropDown();
                UpdateToolTip();
            }
            finally
            {
                m_makingChange = false;
            }
        }

        #endregion
        
        private IndirectEditDgvControl m_owner;

        /// <summary>
        /// Each part holds whatever its drop-down reports as Value; anything other than a PartValue
        /// is treated as typed text by Value.
        /// </summary>
        private object m_portValue;
        private object m_paramValue;
        private object m_bitValue;
        private IDpiParameterInstanceParRef m_item;
        /// <summary>
        /// Port number to the parameters that may be referenced on that port; filled once per
        /// Initialize.
        /// </summary>
        private SortedList<ushort, DpiParRefList> m_allParams;
        private bool m_usesBits;
        /// <summary>
        /// True when the port list starts with the disabled "no reference" entry.
        /// </summary>
        private bool m_allowsDisabled;
        /// <summary>
        /// Re-entrancy guard; while true, the three ValueChanged handlers return without doing
        /// anything.
        /// </summary>
        private bool m_makingChange;

        /// <summary>
        /// A new port invalidates the parameter and bit choices, so both are cleared before the
        /// parameter list is rebuilt; that rebuild then picks the first parameter and the bit
        /// rebuild picks the first bit.
        /// </summary>
        private void slotDropDown_ValueChanged(object sender, EventArgs e)
        {
            // Only the test-and-set of the guard is inside the lock; the reset in finally is not.
            lock (this)
            {
                if (m_makingChange)
                    return;
                m_makingChange = true;
            }

            try
            {
                m_portValue = slotDropDown.Value;
                m_paramValue = null;
                m_bitValue = null;
                UpdateParamDropDown();
                UpdateToolTip();
                // Raised after the lists and tooltip are rebuilt, so handlers reading Value see
                // the new, complete reference.
                ThreadInvoker.InvokeEvent(ValueChanged, this, EventArgs.Empty);
            }
            finally
            {
                m_makingChange = false;
            }
        }

        /// <summary>
        /// A new parameter keeps the port but clears the bit, so the bit list is rebuilt and its
        /// first available bit is selected.
        /// </summary>
        private void paramDropDown_ValueChanged(object sender, EventArgs e)
        {
            lock (this)
            {
                if (m_makingChange)
                    return;
                m_makingChange = true;
            }

            try
            {
                m_paramValue = paramDropDown.Value;
                m_bitValue = null;
                UpdateBitDropDown();
                UpdateToolTip();
                ThreadInvoker.InvokeEvent(ValueChanged, this, EventArgs.Empty);
            }
            finally
            {
                m_makingChange = false;
            }
        }

        /// <summary>
        /// The bit is the last part, so nothing below it needs rebuilding.
        /// </summary>
        private void bitDropDown_ValueChanged(object sender, EventArgs e)
        {
            lock (this)
            {
                if (m_makingChange)
                    return;
                m_makingChange = true;
            }

            try
            {
                m_bitValue = bitDropDown.Value;
                UpdateToolTip();
                ThreadInvoker.InvokeEvent(ValueChanged, this, EventArgs.Empty);
            }
            finally
            {
                m_makingChange = false;
            }
        }

        /// <summary>
        /// Rebuilds the port list and reselects the current port, then cascades into the parameter
        /// list.
        /// </summary>
        private void UpdatePortDropDown()
        {
            List<IChoiceValue> items;
            items = new List<IChoiceValue>();

            PartValue val;

            object toSelect;

            toSelect = m_portValue;

            PartValue current = m_portValue as PartValue;

            // The disabled entry is listed first and shows "-" in the edit box; it is selected
            // when the current port part is disabled.
            if (m_allowsDisabled)
            {
                val = new PartValue()
                {
                    Value = 0,
                    IsDisabled = true,
                    FullText = (m_item.GetTextForZero() ?? 0.ToString()).Trim(),
                    TextEditDisplay = "-"
                };
                if (current.IsNotNull() && (current.IsDisabled))
                {
                    toSelect = val;
                }
                items.Add(val);
            }

            // Selection matches on number and on not being disabled, so the disabled entry and
            // port 0 stay distinct.
            foreach (ushort portVal in m_allParams.Keys)
            {
                val = new PartValue()
                {
                    FullText = string.Format(Properties.Resources.PortX, portVal),
                    TextEditDisplay = portVal.ToString(),
                    Value = portVal
                };
                // If the current port is a PartValue that matches no listed port, toSelect keeps
                // the old object, so a stored port 5 missing from m_allParams stays displayed.
                if (current.IsNotNull() && (portVal == current.Value) && !current.IsDisabled)
                {
                    toSelect = val;
                }
                items.Add(val);
            }

            // Only a null current part falls back: first to the first list entry, or to a typed
            // "0" when there are no ports at all.
            if (toSelect.IsNull())
            {
                if (items.Count > 0)
                {
                    toSelect = items[0];
                }
                else
                {
                    toSelect = new UserTypedChoiceValue()
                    {
                        FullText = 0.ToString(),
                        TextEditDisplay = 0.ToString()
                    };
                }
            }

            m_portValue = toSelect;
            slotDropDown.Items = items;
            slotDropDown.Value = toSelect;
            // Called last, after m_portValue is final, because the parameter list is derived from
            // it.
            UpdateParamDropDown();
        }

        /// <summary>
        /// Builds the parameter list for the selected port; a missing or disabled port disables the
        /// drop-down and selects one empty disabled entry.
        /// </summary>
        private void UpdateParamDropDown()
        {
            List<IChoiceValue> items;
            items = new List<IChoiceValue>();

            PartValue val;

            object toSelect;
            toSelect = m_paramValue;

            PartValue current = m_paramValue as PartValue;
            PartValue port = m_portValue as PartValue;

            if (port.IsNull() || port.IsDisabled)
            {
                paramDropDown.IsEnabled = false;
                val = new PartValue()
                {
                    Value = 0,
                    IsDisabled = true,
                    FullText = string.Empty,
                    TextEditDisplay = string.Empty
                };
                toSelect = val;
                items.Add(val);
            }
            else
            {
                paramDropDown.IsEnabled = true;
                DpiParRefList All;
                IDpiParameterClass pclass = null;
                // A port with no entry in m_allParams gets an empty reference list, so only the
                // fallback selection below applies.
                if(port.IsNull() || (!m_allParams.TryGetValue(port.Value, out All)))
                {
                    All = new DpiParRefList(new List<ushort>(), new List<ushort>());
                }

                IDpiParameterInstance pinstance;

                string text;

                DpiPort PortOut;
                // Port number 0 takes its parameter class from Real and every other port from
                // Virtual; the class is only used to add names to the entries.
                if (port.IsNotNull() && m_item.Owner.Node.Ports.TryGetValue((byte)port.Value, out PortOut))
                {
                    if (PortOut.Number == 0)
                    {
                        if (PortOut.Real.IsNotNull())
                        {
                            PortOut.Real.Data_TryGetValue(out pclass);
                        }
                    }
                    else
                    {
                        if (PortOut.Virtual.IsNotNull())
                        {
                            PortOut.Virtual.Data_TryGetValue(out pclass);
                        }
                    }
                }

                // Each entry reads "120 - Name" when the port's class has parameter 120, or just
                // "120" when it does not.
                foreach (ushort paramVal in All.Parameters)
                {
                    if (pclass.IsNotNull() && pclass.Parameters.TryGetValue(paramVal, out pinstance))
                    {
                        text = paramVal.ToString() + " - " + pinstance.Name.OfflineValue.Value_Data.Trim();
                    }
                    else
                    {
                        text = paramVal.ToString();
                    }

                    val = new PartValue()
                    {
                        Value = paramVal,
                        IsDisabled = false,
                        FullText = text,
                        TextEditDisplay = paramVal.ToString()
                    };
                    // Matches by number only, since parameter entries are never disabled.
                    if(current.IsNotNull() && (current.Value == val.Value))
                    {
                        toSelect = val;
                    }
                    items.Add(val);    
                }
            }

            // Same fallback as the port list; an enabled port with no parameters gets a typed "0"
            // selection.
            if (toSelect.IsNull())
            {
                if (items.Count > 0)
                {
                    toSelect = items[0];
                }
                else
                {
                    toSelect = new UserTypedChoiceValue()
                    {
                        FullText = 0.ToString(),
                        TextEditDisplay = 0.ToString()
                    };
                }
            }

            m_paramValue = toSelect;
            paramDropDown.Items = items;
            paramDropDown.Value = toSelect;
            UpdateBitDropDown();
        }

        /// <summary>
        /// Resolves port, then parameter class, then the parameter instance chosen in the parameter
        /// part, returning null as soon as any step is missing or a part is not a PartValue.
        /// </summary>
        private IDpiParameterInstance GetCurrentValueParameter()
        {
            DpiPort PortOut;

            PartValue port = m_portValue as PartValue;
            if (port.IsNull() || port.IsDisabled)
                return null;
            if (!m_item.Owner.Node.Ports.TryGetValue((byte)port.Value, out PortOut))
                return null;

            IDpiParameterClass pclass;
            // Uses the same Real/Virtual choice as UpdateParamDropDown so that the names and bits
            // come from the same class.
            if (PortOut.Number == 0)
            {
                if (PortOut.Real.IsNull())
                    return null;
                PortOut.Real.Data_TryGetValue(out pclass);
            }
            else
            {
                if (PortOut.Virtual.IsNull())
                    return null;
                PortOut.Virtual.Data_TryGetValue(out pclass);
            }

            if (pclass.IsNull())
                return null;

            IDpiParameterInstance pinstance;
            PartValue param = m_paramValue as PartValue;

            if (param.IsNull())
                return null;

            // A parameter number missing from the class leaves pinstance null.
            pclass.Parameters.TryGetValue(param.Value, out pinstance);

            return pinstance;
        }

        /// <summary>
        /// Lists the available bits of the chosen parameter; it runs after every parameter list
        /// rebuild and after a parameter change.
        /// </summary>
        private void UpdateBitDropDown()
        {
            // Without bits the list is left untouched and m_bitValue keeps its value, which Value
            // ignores in that case.
            if (!m_usesBits)
            {
                return;
            }

            List<IChoiceValue> items;
            items = new List<IChoiceValue>();

            PartValue val;

            object toSelect;
            toSelect = m_bitValue;

            PartValue current = m_bitValue as PartValue;
            PartValue param = m_paramValue as PartValue;
            PartValue port = m_portValue as PartValue;

            // A typed (non-PartValue) port or parameter, or a disabled port, disables the
            // drop-down with a single empty entry.
            if (port.IsNull() || param.IsNull() || port.IsDisabled)
            {
                bitDropDown.IsEnabled = false;
                val = new PartValue()
                {
                    Value = 0,
                    IsDisabled = true,
                    FullText = string.Empty,
                    TextEditDisplay = string.Empty
                };
                toSelect = val;
                items.Add(val);
            }
            else
            {
                bitDropDown.IsEnabled = true;

                // If the chosen parameter is not a bit parameter, the list stays empty but
                // enabled, and the fallback below selects a typed "0".
                IDpiParameterInstanceBit par = GetCurrentValueParameter() as IDpiParameterInstanceBit;

                if (par.IsNotNull())
                {
                    string text;
                    int mask;

                    int mostSigBit;
                    int idx;
                    BitVector32 bits;
                    bits = par.AvailableBits;
                    // The loop tests each index from 0 up to the bound returned here against
                    // AvailableBits, so the bound must reach the highest available bit.
                    mostSigBit = Math2.MostSignificantBitSet((uint)bits.Data);
                    for (idx = 0; idx <= mostSigBit; idx++)
                    {
                        mask = 1 << idx;

                        // Only set bits are listed: for AvailableBits 0b1010 the entries are bits
                        // 1 and 3, each labelled "3 - text" when EnumValues has a name for that
                        // bit.
                        if ((mask & par.AvailableBits.Data) != 0)
                        {
                            if (par.EnumValues.TryGetValue((byte)idx, out text))
                            {
                                text = idx.ToString() + " - " + text.Trim();
                            }
                            else
                            {
                                text = idx.ToString();
                            }

                            val = new PartValue()
                            {
                                Value = (ushort)idx,
                                FullText = text,
                                TextEditDisplay = idx.ToString(),
                                IsDisabled = false
                            };

                            if (current.IsNotNull() && (current.Value == val.Value))
                            {
                                toSelect = val;
                            }

                            items.Add(val);
                        }
                    }
                }
            }

            // A typed bit that is not a PartValue stays selected as it is; only a null bit part
            // falls back to the first bit.
            if (toSelect.IsNull())
            {
                if (items.Count > 0)
                {
                    toSelect = items[0];
                }
                else
                {
                    toSelect = new UserTypedChoiceValue()
                    {
                        FullText = 0.ToString(),
                        TextEditDisplay = 0.ToString()
                    };
                }
            }

            // Stored before the drop-down is refilled, so Value reflects the same selection the
            // drop-down shows.
            m_bitValue = toSelect;
            bitDropDown.Items = items;
            bitDropDown.Value = toSelect;
        }
    }
}

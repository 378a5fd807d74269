/*
 * Edits a parameter reference through three linked drop-downs: a slot (port), a parameter number
 * on that slot and, for digital references, a bit. Initialize loads the references available per
 * slot, decides whether the bit part is used, then sets ValueUint. That setter splits the number
 * into three PartValue parts and rebuilds the port list, which rebuilds the parameter list, which
 * rebuilds the bit list. When the user picks a part, the handlers clear the parts after it and
 * rebuild only those lists. The m_makingChange flag stops these programmatic rebuilds from
 * re-entering the handlers. Value puts the parts back together into a DpiIndirect, which the
 * tooltip also displays.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ElnoVan;
using System.Windows.Forms.Integration;
using BRIROTO.StdDrive.DPI;
using BRIROTO.StdDrive.DPI.BasicParameters;
using BRIROTO.StdDrive.DPI.Parameters;
using ws = System.Windows;
using wf = System.Windows.Forms;
using BRIROTO.GUI.Utilities;


namespace BRIROTO.GUI.ParameterEditor.DpiParameterEditor
{
    /// <summary>
    /// Interaction logic for ParRefValueEdit.xaml
    /// </summary>
    public partial class ParRefValueEdit : UserControl
    {
        /// <summary>
        /// The tooltip opens to the right of the control. All three drop-downs share one focus
        /// handler, so the tooltip opens while any part of any of them has keyboard focus.
        /// </summary>
        public ParRefValueEdit()
        {
            InitializeComponent();
            // Captures the invoker of the constructing thread; IsReadOnly and ValueUint run their
            // drop-down updates through it.
            m_mainInvoker = ThreadInvoker.Current;
            m_toolTip.Placement = System.Windows.Controls.Primitives.PlacementMode.Right;
            m_toolTip.SnapsToDevicePixels = true;
            m_toolTip.PlacementTarget = this;

            slotDropDown.IsKeyboardFocusWithinAnyPartChanged += DropDown_IsKeyboardFocusWithinAnyPartChanged;
            paramDropDown.IsKeyboardFocusWithinAnyPartChanged += DropDown_IsKeyboardFocusWithinAnyPartChanged;
            bitDropDown.IsKeyboardFocusWithinAnyPartChanged += DropDown_IsKeyboardFocusWithinAnyPartChanged;
        }

        #region private fields

        

        private ThreadInvoker m_mainInvoker;
        private IDpiParameterInstanceParRef m_item;
        /// <summary>
        /// Available references keyed by slot number. The keys fill the port list, and each
        /// DpiParRefList supplies the parameter numbers offered for its slot.
        /// </summary>
        private SortedList<ushort, DpiParRefList> m_allParams;
        /// <summary>
        /// True only for items that are IDpiParameterInstanceIndirect and flagged digital. It
        /// decides whether the bit drop-down is visible and whether a bit goes into the value.
        /// </summary>
        private bool m_usesBits;
        /// <summary>
        /// When true, the port list starts with a disabled "-" entry.
        /// </summary>
        private bool m_allowsDisabled;



        /// <summary>
        /// Each part holds the PartValue chosen from its list, or whatever other object the
        /// drop-down reports. The handlers set a part to null after an earlier part changes, until
        /// its list is rebuilt.
        /// </summary>
        private object m_portValue = String.Empty;
        private object m_paramValue = String.Empty;
        private object m_bitValue = String.Empty;
        private ToolTip m_toolTip = new ToolTip();

        #endregion private fields




        /// <summary>
        /// The getter reads only the slot drop-down, while the setter switches all three between
        /// the long FullText and the short TextEditDisplay. While full text is shown, the tooltip
        /// stays closed.
        /// </summary>
        public bool ShowFullText
        {
            get
            {
                return slotDropDown.TextBoxDisplayMemberPath == "FullText";
            }
            set
            {
                string textBoxDisplayMemberPath = value ? "FullText" : "TextEditDisplay";
                slotDropDown.TextBoxDisplayMemberPath = textBoxDisplayMemberPath;
                paramDropDown.TextBoxDisplayMemberPath = textBoxDisplayMemberPath;
                bitDropDown.TextBoxDisplayMemberPath = textBoxDisplayMemberPath;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return slotDropDown.IsReadOnly;
            }
            set
            {
                // Applies the flag to all three drop-downs through the invoker, with a 30-second
                // timeout, passing the value as the action's argument.
                m_mainInvoker.TryThreadInvoke(new TimeSpan(0, 0, 30), new Action<bool>((b) =>
                {
                    slotDropDown.IsReadOnly = b;
                    paramDropDown.IsReadOnly = b;
                    bitDropDown.IsReadOnly = b;
                }), value);
            }
        }

        internal IFilterDropDownOwner Owner { get; set; }

        public uint ValueUint
        {
            get
            {
                // Encodes the assembled Value back to its numeric form.
                return Value.NumericValue;
            }
            set
            {
                // Set so that drop-down ValueChanged events raised by the rebuild below return
                // early, instead of clearing parts and raising ValueChanged.
                m_makingChange = true;
                try
                {
                    // DpiIndirect decodes the raw number into slot, parameter and bit according to
                    // m_usesBits.
                    DpiIndirect newVal = new DpiIndirect(Parameters.Node, value, m_usesBits, m_item.GetTextForZero());

                    // A disabled reference shows "-" in both texts; otherwise both show the slot
                    // number.
                    string s = !newVal.IsDisabled ? newVal.Slot.ToString() : "-";

                    this.m_portValue = new PartValue
                    {
                        Value = newVal.Slot,
                        IsDisabled = newVal.IsDisabled,
                        TextEditDisplay = s,
                        FullText = s
                    };

                    s = newVal.Parameter.ToString();
                    this.m_paramValue = new PartValue
                    {
                        Value = newVal.Parameter,
                        IsDisabled = false,
                        TextEditDisplay = s,
                        FullText = s
                    };

                    // Without bits, m_bitValue is left as it was, and Value ignores it.
                    if (m_usesBits)
                    {
                        s = newVal.Bit.ToString();
                        this.m_bitValue = new PartValue
                        {
                            Value = newVal.Bit,
                            IsDisabled = false,
                            TextEditDisplay = s,
                            FullText = s
                        };
                    }

                    // UpdatePortDropDown cascades into the parameter and bit lists. The new parts
                    // select the rebuilt entries because PartValue equality compares only Value
                    // and IsDisabled. The tooltip is then refreshed from the assembled Value.
                    m_mainInvoker.TryThreadInvoke(ThreadInvoker.InfiniteTimeout, new Action(() =>
                    {
                        UpdatePortDropDown();
                        UpdateToolTip();
                    }));
                }
                finally
                {
                    m_makingChange = false;
                }
            }
        }

        public DpiIndirect Value
        {
            get
            {
                m_makingChange = true;
                try
                {
                    // A null text for zero is replaced by "0" only on the fast path below; the
                    // other paths pass GetTextForZero through unchanged.
                    string _textAsZero = m_item.GetTextForZero();
                    if (_textAsZero.IsNull())
                    {
                        _textAsZero = 0.ToString();
                    }

                    PartValue port = this.m_portValue as PartValue;
                    PartValue param = this.m_paramValue as PartValue;
                    PartValue bit = this.m_bitValue as PartValue;
                    // Slow path, taken when a needed part is not a PartValue. Parts that are
                    // PartValue give their numbers, and the others are parsed from their ToString
                    // text. For example, a port object whose text is "3" and a parameter PartValue
                    // 12 give slot 3, parameter 12.
                    if (port.IsNull() || param.IsNull() || (m_usesBits && bit.IsNull()))
                    {
                        bool ok = true;
                        byte slot = 0;
                        byte bitValue = 0;
                        ushort paramValue = 0;
                        // byte.TryParse accepts only 0 to 255, so a typed slot of 300 makes ok
                        // false.
                        if (port.IsNotNull()) slot = (byte)port.Value; else ok &= byte.TryParse(m_portValue.ToString(), out slot);
                        if (param.IsNotNull()) paramValue = param.Value; else ok &= ushort.TryParse(m_paramValue.ToString(), out paramValue);
                        if (m_usesBits)
                        {
                            if (bit.IsNotNull())
                                bitValue = (byte)bit.Value;
                            else
                                ok &= byte.TryParse(m_bitValue.ToString(), out bitValue);
                        }

                        if (ok)
                        {
                            if (m_usesBits)
                            {
                                return new DpiIndirect(Parameters.Node, slot, paramValue, bitValue, m_item.GetTextForZero());
                            }
                            else
                            {
                                return new DpiIndirect(Parameters.Node, slot, paramValue, null, m_item.GetTextForZero());
                            }
                        }
                        else
                        {
                            // When any part fails to parse, the reference is built from text
                            // instead: each part's ToString is joined with spaces, with "-" for a
                            // null part. For example, without bits, a port text "x" and a
                            // parameter whose FullText is "12" give "x 12".
                            if (m_usesBits)
                            {
                                return new DpiIndirect(string.Format("{0} {1} {2}",
                                    m_portValue.IsNull() ? "-" : m_portValue.ToString(),
                                    m_paramValue.IsNull() ? "-" : m_paramValue.ToString(),
                                    m_bitValue.IsNull() ? "-" : m_bitValue.ToString()).Trim()); 
                            }
                            else
                            {
                                return new DpiIndirect(string.Format("{0} {1}",
                                    m_portValue.IsNull() ? "-" : m_portValue.ToString(),
                                    m_paramValue.IsNull() ? "-" : m_paramValue.ToString()).Trim()); 
                            }
                        }
                    }
                    else
                    {
                        // Fast path: every needed part came from a list, so their numbers go
                        // straight in; the bit is passed as null when bits are not used.
                        return new DpiIndirect(Parameters.Node, port.Value, param.Value, m_usesBits ? (byte?)bit.Value : null, _textAsZero);
                    }
                }
                finally
                {
                    m_makingChange = false;
                }
            }
        }




        #region event handlers

        /// <summary>
        /// Update IsOpen value for the tooltip
        /// </summary>
        private void DropDown_IsKeyboardFocusWithinAnyPartChanged(object sender, EventArgs e)
        {
            // Reopens or closes the tooltip whenever focus enters or leaves any drop-down part.
            UpdateShowToolTip();
        }
        #endregion


        ///<summary>
        /// Read-Only Property
        /// The parameters that this DPI-Parameter-Editor is connected to.
        ///</summary>
        public IDpiParameterClass Parameters { get; private set; }

        ///<summary>
        /// Will raise a selection changed event
        ///</summary>
        public event EventHandler<EventArgs> ValueChanged;
        /// <summary>
        /// Guard shared by ValueUint, Value and the three handlers. While it is true, drop-down
        /// events do not clear parts or raise ValueChanged.
        /// </summary>
        private bool m_makingChange;


        protected override void OnIsKeyboardFocusWithinChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnIsKeyboardFocusWithinChanged(e);
            UpdateShowToolTip();
        }

        private void UpdateShowToolTip()
        {
            // The tooltip is only useful in short display mode, where the drop-downs show bare
            // numbers.
            if (ShowFullText)
            {
                m_toolTip.IsOpen = false;
            }
            else
            {
                // Opens while the control itself, or any part of any drop-down, has keyboard
                // focus.
                m_toolTip.IsOpen = IsKeyboardFocusWithin || slotDropDown.IsKeyboardFocusWithinAnyPart || paramDropDown.IsKeyboardFocusWithinAnyPart || bitDropDown.IsKeyboardFocusWithinAnyPart;
            }
        }

        private void UpdateToolTip()
        {
            // Shows the assembled reference as text. Because Value runs the whole assembly, this
            // must follow any change to the parts.
            m_toolTip.Content = ((Object)Value).ToString();
        }


        /// <summary>
        /// Moves focus between the parts. It returns true when it consumed Tab, and false so the
        /// caller can move focus out of the control. Shift+Tab from the slot part, or Tab from the
        /// last usable part, returns false. Forward Tab skips a disabled parameter drop-down, and a
        /// bit drop-down that is disabled or hidden.
        /// </summary>
        public bool ProcessTab()
        {
            if (Keyboard.Modifiers.HasFlag(ModifierKeys.Shift))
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

        #region functions

        /// <summary>
        /// Initialize this editor with theitem
        /// </summary>
        public void Initialize(IDpiParameterInstance item)
        {
            // remember the item
            m_item = (IDpiParameterInstanceParRef)item;
            Parameters = item.Owner;

            // and the available values
            m_allParams = m_item.GetAllAvailableReferences();

            // Only indirect items can use bits; any other item always edits just slot and
            // parameter.
            IDpiParameterInstanceIndirect indirectItem = item as IDpiParameterInstanceIndirect;
            if (indirectItem.IsNotNull())
            {
                m_usesBits = indirectItem.IsDigitalIndirect;
            }
            else
            {
                m_usesBits = false;
            }

            // The disabled "-" entry is offered unless the item's extended descriptor sets
            // IndirectCannotBeDisabled.
            m_allowsDisabled = !EnumHelper.IsBitSetUInt32(item.ExtendedDescriptor, DpiParameterExtendedDescriptor.IndirectCannotBeDisabled);

            // Collapsing the outer border hides the bit drop-down, which also makes ProcessTab
            // stop at the parameter part.
            if (!m_usesBits)
            {
                bitOuterBorder.Visibility = Visibility.Collapsed;
            }
            else
            {
                bitOuterBorder.Visibility = Visibility.Visible;
            }


            // Must run last, because ValueUint depends on m_item, m_usesBits and m_allParams, all
            // set above. The starting value comes from the last read data.
            this.ValueUint = m_item.InternalValue.LastRead.Value_Data.GetUIntToWrite();
        }


        #endregion functions

        #region event handlers


        private void slotDropDown_ValueChanged(object sender, EventArgs e)
        {
            // The lock and flag test together: events raised while a rebuild or another handler is
            // running return here without doing anything.
            lock (this)
            {
                if (m_makingChange)
                {
                    return;
                }
                else
                {
                    m_makingChange = true;
                }
            }

            try
            {
                m_portValue = slotDropDown.Value;
                // Clearing the later parts makes the rebuild select the first available parameter
                // for the new slot, and then the first bit.
                m_paramValue = null;
                m_bitValue = null;

                UpdateParamDropDown();
                UpdateToolTip();
                ThreadInvoker.InvokeEvent(ValueChanged, this, EventArgs.Empty);
            }
            finally
            {
                m_makingChange = false;
            }
            // The slot handler also redraws the control; the other two handlers do not.
            this.InvalidateVisual();
        }

        private void paramDropDown_ValueChanged(object sender, EventArgs e)
        {
            lock (this)
            {
                if (m_makingChange)
                {
                    return;
                }
                else
                {
                    m_makingChange = true;
                }
            }

            try
            {
                m_paramValue = paramDropDown.Value;
                // Clearing the bit makes UpdateBitDropDown select the first available bit of the
                // new parameter.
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



        private void bitDropDown_ValueChanged(object sender, EventArgs e)
        {
            lock (this)
            {
                if (m_makingChange)
                {
                    return;
                }
                else
                {
                    m_makingChange = true;
                }
            }

            try
            {
                // The bit is the last part, so no further list depends on it and nothing is
                // rebuilt.
                m_bitValue = bitDropDown.Value;

                UpdateToolTip();

                ThreadInvoker.InvokeEvent(ValueChanged, this, EventArgs.Empty);
            }
            finally
            {
                m_makingChange = false;
            }
        }
        #endregion event handlers


        #region privates

        /// <summary>
        /// Rebuilds the port list and keeps the current selection by matching, then cascades into
        /// the parameter list. If the current part is not null but matches no entry, that object
        /// stays selected. Only a null part falls back to the first entry, or to a typed "0" when
        /// the list is empty.
        /// </summary>
        private void UpdatePortDropDown()
        {
            List<IChoiceValue> list = new List<IChoiceValue>();

            PartValue p;

            object value = this.m_portValue;
            PartValue cValue = this.m_portValue as PartValue;

            if (m_allowsDisabled)
            {
                // The disabled entry has Value 0. Its full text is the item's text for zero, or
                // "0" when that text is null, and it is selected only when the current port is
                // disabled.
                p = new PartValue
                {
                    Value = 0,
                    IsDisabled = true,
                    FullText = (m_item.GetTextForZero() ?? 0.ToString()).Trim(),
                    TextEditDisplay = "-",
                };
                if (cValue.IsNotNull() && cValue.IsDisabled)
                    value = p;
                list.Add(p);
            }

            // Slots come out in ascending order because m_allParams is a SortedList.
            foreach (ushort slot in m_allParams.Keys)
            {
                p = new PartValue
                {
                    FullText = string.Format(Properties.Resources.PortX, slot),
                    TextEditDisplay = slot.ToString(),
                    Value = slot,
                };
                // A disabled current value never matches a slot entry, even slot 0.
                if (cValue.IsNotNull() && (slot == cValue.Value && !cValue.IsDisabled))
                    value = p;
                list.Add(p);
            }

            if (value.IsNull())
            {
                if (list.Count > 0)
                    value = list[0];
                else
                    value = new UserTypedChoiceValue { FullText = 0.ToString(), TextEditDisplay = 0.ToString() };
            }
            m_portValue = value;
            slotDropDown.Items = list;
            slotDropDown.Value = value;

            UpdateParamDropDown();
        }

        private void UpdateParamDropDown()
        {
            List<IChoiceValue> list = new List<IChoiceValue>();

            PartValue p;
            object value = this.m_paramValue;
            PartValue cValue = this.m_paramValue as PartValue;

            PartValue currentPort = m_portValue as PartValue;
            // With no port object, or a disabled port, the parameter drop-down is disabled and
            // holds a single empty entry. That entry replaces any earlier parameter part.
            if (currentPort.IsNull() || currentPort.IsDisabled)
            {
                paramDropDown.IsEnabled = false;
                p = new PartValue
                {
                    Value = 0,
                    IsDisabled = true,
                    FullText = string.Empty,
                    TextEditDisplay = string.Empty,
                };
                value = p;
                list.Add(p);
            }
            else
            {
                paramDropDown.IsEnabled = true;

                DpiParRefList refs;

                IDpiParameterClass module = null;
                // A slot missing from m_allParams gets an empty reference list, so only the
                // fallback value below remains.
                if (currentPort.IsNull() || !m_allParams.TryGetValue(currentPort.Value, out refs))
                {
                    refs = new DpiParRefList(new List<ushort>(), new List<ushort>());
                }

                IDpiParameterInstance prm;
                string fullText;

                DpiPort port;
                // The module is looked up only to label the entries with names. Port number 0
                // takes its module from Real, and any other number takes it from Virtual.
                if (currentPort.IsNotNull() && m_item.Owner.Node.Ports.TryGetValue((byte)currentPort.Value, out port))
                {
                    if (port.Number == 0)
                    {
                        if (port.Real.IsNotNull())
                            port.Real.Data_TryGetValue(out module);
                    }
                    else
                    {
                        if (port.Virtual.IsNotNull())
                            port.Virtual.Data_TryGetValue(out module);
                    }
                }

                foreach (ushort r in refs.Parameters)
                {
                    if (module.IsNotNull() && module.Parameters.TryGetValue(r, out prm))
                    {
                        // For example, parameter 12 whose offline name is "Speed" is listed as "12
                        // - Speed". Without a module or a matching parameter, only the number is
                        // shown.
                        fullText = r + " - " + prm.Name.OfflineValue.Value_Data.Trim();
                    }
                    else
                    {
                        fullText = r.ToString();
                    }
                    p = new PartValue
                    {
                        Value = r,
                        IsDisabled = false,
                        FullText = fullText,
                        TextEditDisplay = r.ToString(),
                    };

                    if (cValue.IsNotNull() && cValue.Value == p.Value)
                        value = p;

                    list.Add(p);
                }
            }

            if (value.IsNull())
            {
                if (list.Count > 0)
                    value = list[0];
                else
                    value = new UserTypedChoiceValue { FullText = 0.ToString(), TextEditDisplay = 0.ToString() };
            }
            m_paramValue = value;
            paramDropDown.Items = list;
            paramDropDown.Value = value;

            UpdateBitDropDown();
        }

        /// <summary>
        /// Resolves the parameter instance that the port and parameter parts point to. It returns
        /// null for a missing or disabled port, an unknown port, a port without a module, a
        /// parameter part that is not a PartValue, or a number that the module does not have.
        /// </summary>
        private IDpiParameterInstance GetCurrentValueParameter()
        {
            DpiPort port;
            PartValue portP = m_portValue as PartValue;
            if (portP.IsNull() || portP.IsDisabled)
                return null;

            if (this.m_item.Owner.Node.Ports.TryGetValue((byte)portP.Value, out port))
            {
                // fetch the list
                IDpiParameterClass mdl;
                // Same choice as in UpdateParamDropDown: port number 0 uses Real, and any other
                // number uses Virtual.
                if (port.Number == 0)
                {
                    if (port.Real.IsNull()) return null;
                    port.Real.Data_TryGetValue(out mdl);
                }
                else
                {
                    if (port.Virtual.IsNull()) return null;
                    port.Virtual.Data_TryGetValue(out mdl);
                }

                if (mdl.IsNull())
                    return null;

                IDpiParameterInstance prm;
                PartValue _paramValue = this.m_paramValue as PartValue;
                if (_paramValue.IsNull())
                    return null;

                mdl.Parameters.TryGetValue(_paramValue.Value, out prm);

                return prm;
            }
            return null;
        }

        /// <summary>
        /// Rebuilds the bit list from the bits that the referenced parameter makes available,
        /// keeping the current bit when it is still offered.
        /// </summary>
        private void UpdateBitDropDown()
        {
            if (!m_usesBits)
                return;

            List<IChoiceValue> list = new List<IChoiceValue>();

            PartValue p;
            object value = this.m_bitValue;
            PartValue cValue = this.m_bitValue as PartValue;

            PartValue param = this.m_paramValue as PartValue;
            PartValue port = this.m_portValue as PartValue;

            // With no port or parameter object, or a disabled port, the bit drop-down is disabled
            // and holds one empty entry.
            if (port.IsNull() || param.IsNull() || port.IsDisabled)
            {
                bitDropDown.IsEnabled = false;
                p = new PartValue
                {
                    Value = 0,
                    IsDisabled = true,
                    FullText = string.Empty,
                    TextEditDisplay = string.Empty,
                };
                value = p;
                list.Add(p);
            }
            else
            {
                bitDropDown.IsEnabled = true;

                // Only a bit parameter offers bits. For any other parameter the list stays empty,
                // and a null current bit becomes a typed "0".
                var bitParameter = GetCurrentValueParameter() as IDpiParameterInstanceBit;

                if (bitParameter.IsNotNull())
                {
                    string fullText;
                    int mask;

                    var flags = bitParameter.AvailableBits;
                    // Scans from bit 0 up to the highest set bit and lists only the set ones. For
                    // example, AvailableBits 0b1010 gives highest 3, so bits 1 and 3 are listed.
                    int highest = Math2.MostSignificantBitSet((uint)flags.Data);
                    for (int bit = 0; bit <= highest; ++bit)
                    {
                        mask = 1 << bit;
                        if ((mask & bitParameter.AvailableBits.Data) != 0)
                        {
                            // Bits with an enum name are labelled like "3 - name"; the others show
                            // just the number.
                            if (bitParameter.EnumValues.TryGetValue((byte)bit, out fullText))
                            {
                                fullText = bit + " - " + fullText.Trim();
                            }
                            else
                            {
                                fullText = bit.ToString();
                            }

                            p = new PartValue
                            {
                                Value = (ushort)bit,
                                FullText = fullText,
                                TextEditDisplay = bit.ToString(),
                                IsDisabled = false,
                            };

                            if (cValue.IsNotNull() && cValue.Value == p.Value)
                                value = p;

                            list.Add(p);
                        }

                    }
                }

            }

            if (value.IsNull())
            {
                if (list.Count > 0)
                    value = list[0];
                else
                    value = new UserTypedChoiceValue { FullText = 0.ToString(), TextEditDisplay = 0.ToString() };
            }

            m_bitValue = value;
            bitDropDown.Items = list;
            bitDropDown.Value = value;
        }
        #endregion privates





        /// <summary>
        /// One entry in a part drop-down. Equality and hash use only Value and IsDisabled, so an
        /// entry rebuilt with a different label still matches the current part. It also lets the
        /// disabled "-" entry differ from slot 0, which has the same Value.
        /// </summary>
        private class PartValue : IChoiceValue
        {
            public string TextEditDisplay { get; set; }
            public string FullText { get; set; }
            public ushort Value { get; set; }

            public bool IsDisabled { get; set; }

            /// <summary>
            /// Value's text fallback uses this full text, which can include the name after the
            /// number.
            /// </summary>
            public override string ToString()
            {
                return FullText;
            }

            public override int GetHashCode()
            {
                return IntHashAlgorithm.GetHashCode(Value, IsDisabled);
            }

            public override bool Equals(object obj)
            {
                var cValue = obj as PartValue;
                return cValue.IsNotNull()
                    && cValue.Value == this.Value
                    && cValue.IsDisabled == this.IsDisabled;
            }
        }
    }
}

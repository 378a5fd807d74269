using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace SELDALOR.UI.Framework
{
    /// <summary>
    /// Manages the <see cref="ComboBox"/> portion of a label-value set of controls.
    /// </summary>
    public class LabeledComboBoxMgr : LabeledControlMgr
    {
        /// <summary>
        /// The contents of the <see cref="AutoCompleteCustomSource"/>.
        /// </summary>
        private AutoCompleteStringCollection autoCompleteCustomSource;

        /// <summary>
        /// Determines the style of the combo box part of the ComboBox control.
        /// </summary>
        private ComboBoxStyle dropDownStyle = ComboBoxStyle.DropDownList;

        /// <summary>
        /// Determines the source of the autocomplete values for the ComboBox control.
        /// </summary>
        private AutoCompleteSource autoCompleteSource = AutoCompleteSource.ListItems;

        /// <summary>
        /// Determines the mode of the autocomplete feature for the ComboBox control.
        /// </summary>
        private AutoCompleteMode autoCompleteMode = AutoCompleteMode.Append;

        /// <summary>
        /// Constructs a new instance of <see cref="LabeledComboBoxMgr"/>.
        /// </summary>
        public LabeledComboBoxMgr()
            : base()
        {
        }

        /// <summary>
        /// Constructs a new instance of <see cref="LabeledComboBoxMgr"/>.
        /// </summary>
        /// <param name="container">The <see cref="IContainer"/> to associated with this <see cref="LabeledComboBoxMgr"/>.</param>
        public LabeledComboBoxMgr(IContainer container)
            : base(container)
        {
        }

        /// <summary>
        /// Gets or sets the <see cref="ComboBox"/> being managed.
        /// </summary>
        [Browsable(false)]
        protected override Control Control
        {
            get
            {
                return base.Control;
            }

            set
            {
                if (value != base.Control)
                {
                    // Handlers are moved from the old combo box to the new one so a replaced
                    // control no longer raises ValueChanged here; in design mode none are
                    // attached.
                    if (ComboBox != null && !DesignMode)
                    {
                        ComboBox.SelectedIndexChanged -= ComboBox_SelectedIndexChanged;
                    }

                    base.Control = value;

                    if (ComboBox != null && !DesignMode)
                    {
                        ComboBox.SelectedIndexChanged += ComboBox_SelectedIndexChanged;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="ComboBox"/> being managed.
        /// </summary>
        [Category("Managed Controls")]
        [Description("The ComboBox being managed.")]
        public ComboBox ComboBox
        {
            get
            {
                return Control as ComboBox;
            }
            set
            {
                Control = value;

                // Applies the manager's stored settings to a newly assigned combo box, so settings
                // made before the control was assigned still take effect.
                if (ComboBox != null)
                {
                    ComboBox.DropDownStyle = dropDownStyle;
                    ComboBox.AutoCompleteSource = autoCompleteSource;
                    ComboBox.AutoCompleteMode = AutoCompleteMode;
                    // The custom list is only applied when the source is CustomSource; changing
                    // AutoCompleteSource later does not apply it.
                    if (ComboBox.AutoCompleteSource == AutoCompleteSource.CustomSource)
                    {
                        ComboBox.AutoCompleteCustomSource = autoCompleteCustomSource;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the current contents of the <see cref="ComboBox"/>.
        /// </summary>
        [Browsable(false)]
        public override IdentifiedValue Value
        {
            get
            {
                return ComboBox != null ? ComboBox.SelectedItem as IdentifiedValue : null;
            }
            set
            {
                if (ComboBox != null)
                {
                    // Selection matches items from ValueRange by equality, so the value should be
                    // an entry of that list, as SetDefaultValue arranges.
                    ComboBox.SelectedItem = value;
                }
            }
        }

        /// <summary>
        /// Specifies the style of the combo box part of the ComboBox control.
        /// </summary>
        /// <seealso cref="ComboBox.DropDownStyle"/>
        [Category("Behavior")]
        [DefaultValue(ComboBoxStyle.DropDownList)]
        [Description("Specifies the style of the combo box.")]
        public ComboBoxStyle DropDownStyle
        {
            get
            {
                return dropDownStyle;
            }

            set
            {
                if (value != dropDownStyle)
                {
                    dropDownStyle = value;
                    if (ComboBox != null)
                    {
                        ComboBox.DropDownStyle = dropDownStyle;
                    }
                }
            }
        }

        /// <summary>
        /// Specifies the source of complete strings used for automatic completion.
        /// </summary>
        /// <seealso cref="ComboBox.AutoCompleteSource"/>
        [DefaultValue(AutoCompleteSource.ListItems)]
        [Category("Behavior")]
        [Description("Specifies the source of complete strings used for automatic completion.")]
        public AutoCompleteSource AutoCompleteSource
        {
            get
            {
                return autoCompleteSource;
            }

            set
            {
                if (value != autoCompleteSource)
                {
                    autoCompleteSource = value;
                    if (ComboBox != null)
                    {
                        ComboBox.AutoCompleteSource = autoCompleteSource;
                    }
                }
            }
        }

        /// <summary>
        /// Indicates the mode for the ComboBox automatic completion feature.
        /// </summary>
        /// <seealso cref="ComboBox.AutoCompleteMode"/>
        /// The default value of Append.
        [Category("Behavior")]
        [Description("Specifies the mode for the ComboBox automatic completion feature.")]
        [DefaultValue(AutoCompleteMode.Append)]
        public AutoCompleteMode AutoCompleteMode
        {
            get
            {
                return autoCompleteMode;
            }

            set
            {
                if (value != autoCompleteMode)
                {
                    autoCompleteMode = value;
                    if (ComboBox != null)
                    {
                        ComboBox.AutoCompleteMode = autoCompleteMode;
                    }
                }
            }
        }

        /// <summary>
        /// Contains custom source for auto-completion.
        /// </summary>
        /// <seealso cref="ComboBox.AutoCompleteCustomSource"/>
        [Description("The autocomplete custom source.")]
        [Category("Behavior")]
        public AutoCompleteStringCollection AutoCompleteCustomSource
        {
            get
            {
                return autoCompleteCustomSource;
            }

            set
            {
                if (value != autoCompleteCustomSource)
                {
                    autoCompleteCustomSource = value;
                    if (ComboBox != null)
                    {
                        ComboBox.AutoCompleteCustomSource = autoCompleteCustomSource;
                    }
                }
            }
        }

        /// <summary>
        /// <see cref="ComboBox.SelectedIndexChanged"/>
        /// </summary>
        /// <param name="sender">Not used.</param>
        /// <param name="e">Not used.</param>
        private void ComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Raises ValueChanged with null when the selection is cleared or the item is not an
            // IdentifiedValue.
            OnValueChanged(new ValueChangedEventArgs(ComboBox.SelectedItem as IdentifiedValue, this));
        }

        /// <summary>
        /// Overrides base <see cref="LabeledControlMgr.VerifyProperty"/> to check that <see cref="PropDescriptor.ValueRangeType"/> is <see cref="RangeType.Discrete"/>.
        /// </summary>
        protected override void VerifyProperty()
        {
            base.VerifyProperty();
            // A combo box can only list a fixed set of values, so other range types are rejected.
            if (PropDesc != null && PropDesc.ValueRangeType != RangeType.Discrete)
            {
                throw new NotSupportedException("PropDesc.ValueRangeType is not Discrete.");
            }
        }

        /// <summary>
        /// Sets the value range for the <see cref="ComboBox"/>.
        /// </summary>
        /// <param name="valueRange">The new value range <see cref="IList&lt;T>"/>.</param>
        protected override void SetValueRange(IList<IdentifiedValue> valueRange)
        {
            // Only the first entry's descriptor is checked; an empty, null-first or non-discrete
            // range clears the list. ComboBox must be assigned before this runs.
            if (valueRange != null && valueRange.Count > 0 && valueRange[0] != null && valueRange[0].PropDesc.ValueRangeType == RangeType.Discrete)
            {
                ComboBox.DataSource = valueRange;
                // Each item is displayed by its StringRepresentation while SelectedItem remains
                // the IdentifiedValue itself.
                ComboBox.DisplayMember = "StringRepresentation";
            }
            else
            {
                ComboBox.DataSource = null;
            }
        }
    }
}

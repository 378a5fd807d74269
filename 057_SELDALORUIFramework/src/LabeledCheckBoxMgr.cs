/*
 * Binds a CheckBox to a boolean value through LabeledControlMgr: setting Value checks or unchecks
 * the box, and each change to Checked is turned back into a new Value and a ValueChanged
 * notification. The caption goes to the Label when one is set, or to the CheckBox's own text when
 * IsManagingCheckBoxText is on and no Label exists.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;


namespace SELDALOR.UI.Framework
{
    public class LabeledCheckBoxMgr: LabeledControlMgr
    {
        public LabeledCheckBoxMgr()
            : base()
        {
            // Empty
        }
        public LabeledCheckBoxMgr(IContainer container)
            : base(container)
        {
            // Empty
        }

        /// <summary>
        /// With no Label and text management on, the CheckBox itself acts as the caption component.
        /// </summary>
        protected override IComponent CaptionCpt
        {
            get
            {
                if (IsManagingCheckBoxText)
                {
                    return CheckBox;
                }
                else
                {
                    return captionCpt;
                }
            }
        }

        [Browsable(false)]
        protected override Control Control
        {
            get
            {
                return base.Control;
            }
            set
            {
                if (value == base.Control) return;
                // The handler moves from the old CheckBox to the new one, and none is attached in
                // the designer; assigning the same control returns early so the handler is never
                // attached twice.
                if (CheckBox != null && !DesignMode)
                {
                    CheckBox.CheckedChanged -= new EventHandler(CheckBox_CheckedChanged);
                }
                base.Control = value;
                if (CheckBox != null && !DesignMode)
                {
                    CheckBox.CheckedChanged += new EventHandler(CheckBox_CheckedChanged);
                }
            }
        }

        [Category("Managed Controls"),
            Description("The CheckBox being managed.")]
        public CheckBox CheckBox
        {
            get
            {
                return Control as CheckBox;
            }
            set
            {
                Control = value;
            }
        }
        IdentifiedValue value; // Backing field for Value property.
        [Browsable(false)]
        public override IdentifiedValue Value
        {
            get
            {
                return this.value;
            }
            set
            {
                this.value = value;
                // A null value is stored without touching the box. Otherwise the payload must be a
                // boxed bool or the cast throws; if Checked actually changes,
                // CheckBox_CheckedChanged replaces the stored value with a new IdentifiedValue and
                // raises ValueChanged.
                if (this.value != null && CheckBox != null)
                {
                    CheckBox.Checked = (bool)value.Value;
                }
            }
        }
        bool isManagingCheckBoxText;
        [Category("Behavior"),
         Description("Indicates whether the CheckBox.Text property should be managed if no Label is specified.")]
        public bool IsManagingCheckBoxText
        {
            get
            {
                // A Label set later overrides the flag without clearing it, and the setter is
                // ignored while a Label is set.
                return (Label == null) && isManagingCheckBoxText;
            }
            set
            {
                if (Label == null)
                {
                    isManagingCheckBoxText = value;
                }
            }
        }

        void CheckBox_CheckedChanged(object sender, EventArgs e)
        {
            value = new IdentifiedValue(PropDesc, CheckBox.Checked);
            OnValueChanged(new ValueChangedEventArgs(value, this));
        }

        protected override void VerifyProperty()
        {
            base.VerifyProperty();
            // The bound property must be convertible from a string; otherwise a type mismatch
            // against bool is reported.
            if (PropDesc != null && !PropDesc.CanConvertFromString)
            {
                throw new TypeMismatchException(PropDesc.RawValueType, typeof(bool));
            }
        }

        protected override void SetValueRange(IList<IdentifiedValue> valueRange)
        {
            // Checkbox has no need for a value range
        }

        protected override void UpdateLabelTextLocked()
        {
            lock (internalLock)
            {
                // Text is written only outside the designer, and only once both the property and a
                // caption component exist.
                if (PropDesc != null && CaptionCpt != null && !DesignMode)
                {
                    SetLabelText();
                }
            }
        }

        protected override void SetLabelText()
        {
            if (Label != null || IsManagingCheckBoxText)
            {
                if (IsManagingCheckBoxText)
                {
                    CheckBox.Text = FormattedText;
                }
                else
                {
                    Label.Text = FormattedText;
                }
            }
        }
    }
}

using System.Collections.Generic;
using System.Windows.Forms;
using RADrvAPI;

namespace RADrvWizardControls
{
    /// <summary>Selects the value of an enumerated parameter by its text.</summary>
    public class ParameterComboBox : ComboBox, IParameterControl
    {
        ParameterID id = new ParameterID(0, 0, ParameterType.Integer);
        CachedParameter cached;
        bool showing;

        class Choice
        {
            public int Value;
            public string Text;
            public override string ToString() => Text;
        }

        public ParameterID ParameterID { get => id; set => id = value; }
        public int ParameterNumber { get => id.Number; set => id = new ParameterID(id.Port, value, id.Type); }
        public int PortNumber { get => id.Port; set => id = new ParameterID(value, id.Number, id.Type); }
        public bool KeepFocusWhenInvalid { get; set; }
        public bool AllowReserved { get; set; }
        public bool HideReserved { get; set; }

        /// <summary>The value of the selected text, -1 when none is selected.</summary>
        public int SelectedEnum
        {
            get => SelectedItem is Choice c ? c.Value : -1;
            set
            {
                // Selection is cleared first, so a value without a matching item leaves nothing
                // selected.
                SelectedIndex = -1;
                foreach (Choice c in Items)
                    if (c.Value == value) SelectedItem = c;
            }
        }

        IEnumerable<CachedParameter> IParameterControl.BoundParameters
        {
            get { if (cached != null) yield return cached; }
        }

        public void DeviceContextSet()
        {
            cached = WizardPage.Bind(this, id, cached, (s, e) => ShowValue());
            // Items are rebuilt on every bind because the parameter and its texts may differ.
            Items.Clear();
            if (cached != null)
            {
                var texts = cached.pi.strEnumTexts;
                // Each choice keeps its text's index as its value. Hiding "Reserved" entries
                // therefore does not shift the values of the others.
                for (int i = 0; i < texts.Length; i++)
                    if (!(HideReserved && texts[i] == "Reserved"))
                        Items.Add(new Choice { Value = i, Text = texts[i] });
                // Read-only parameters show their value but cannot be changed.
                Enabled = !cached.DescriptorAttributes.bReadOnly;
            }
            ShowValue();
        }

        void ShowValue()
        {
            showing = true;
            // When unbound, -1 selects nothing.
            SelectedEnum = cached?.InternalValue ?? -1;
            showing = false;
        }

        protected override void OnSelectedIndexChanged(System.EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            // Skips updates made while showing, an empty selection, and reselecting the current
            // value, so none of these mark the page as edited.
            if (showing || cached == null || SelectedEnum < 0 || SelectedEnum == cached.InternalValue) return;
            cached.SetInternalValue(SelectedEnum);
            WizardPage.MarkEdited(this, null);
        }

        public bool Commit() => true;
    }
}

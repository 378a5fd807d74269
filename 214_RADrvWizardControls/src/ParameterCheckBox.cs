using System.Collections.Generic;
using System.Windows.Forms;
using RADrvAPI;

namespace RADrvWizardControls
{
    /// <summary>Shows and sets one bit of a bit-enumerated parameter.</summary>
    public class ParameterCheckBox : CheckBox, IParameterControl
    {
        ParameterID id = new ParameterID(0, 0, ParameterType.Integer);
        CachedParameter cached;
        /// <summary>
        /// Set while ShowValue updates Checked, so displaying a value never writes it back.
        /// </summary>
        bool showing;

        public ParameterID ParameterID { get => id; set => id = value; }
        public int ParameterNumber { get => id.Number; set => id = new ParameterID(id.Port, value, id.Type); }
        public int PortNumber { get => id.Port; set => id = new ParameterID(value, id.Number, id.Type); }
        public int BitNumber { get; set; }
        public bool KeepFocusWhenInvalid { get; set; }

        /// <summary>Shows the drive's name of the bit as the text.</summary>
        public bool UseParameterBitText { get; set; }

        IEnumerable<CachedParameter> IParameterControl.BoundParameters
        {
            get { if (cached != null) yield return cached; }
        }

        public void DeviceContextSet()
        {
            cached = WizardPage.Bind(this, id, cached, (s, e) => ShowValue());
            // The bit text is used only when the drive has a text for that bit.
            if (cached != null && UseParameterBitText && BitNumber < cached.pi.strEnumTexts.Length)
                Text = cached.pi.strEnumTexts[BitNumber];
            ShowValue();
        }

        void ShowValue()
        {
            showing = true;
            // Tests a single bit. For example, value 5 (binary 101) shows bit 2 as checked and bit
            // 1 as unchecked.
            Checked = cached != null && ((cached.InternalValue >> BitNumber) & 1) == 1;
            showing = false;
        }

        protected override void OnCheckedChanged(System.EventArgs e)
        {
            base.OnCheckedChanged(e);
            if (showing || cached == null) return;
            int mask = 1 << BitNumber;
            // Sets or clears only this bit and keeps the others. For example, 5 with bit 1 checked
            // becomes 7.
            cached.SetInternalValue(Checked ? cached.InternalValue | mask : cached.InternalValue & ~mask);
            WizardPage.MarkEdited(this, null);
        }

        /// <summary>
        /// Clicks already update the cached value, so nothing is left to commit.
        /// </summary>
        public bool Commit() => true;
    }
}

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
using RADrvAPI;

namespace RADrvWizardControls
{
    /// <summary>
    /// Shows a parameter's engineering value; an edit is checked against the parameter's limits (or the user
    /// limits when OverrideParameterBounds is set) before it enters the cache.
    /// </summary>
    public class ParameterTextBox : TextBox, IParameterControl
    {
        ParameterID id = new ParameterID(0, 0, ParameterType.Integer);
        CachedParameter cached;
        /// <summary>
        /// While set, Commit returns true at once, so text set by ShowValue is never validated or
        /// written back.
        /// </summary>
        bool showing;

        public ParameterID ParameterID { get => id; set => id = value; }
        public int ParameterNumber { get => id.Number; set => id = new ParameterID(id.Port, value, id.Type); }
        public int PortNumber { get => id.Port; set => id = new ParameterID(value, id.Number, id.Type); }
        public bool KeepFocusWhenInvalid { get; set; }
        public bool OverrideParameterBounds { get; set; }
        /// <summary>
        /// Parsed with the current culture and used only when OverrideParameterBounds is set; both
        /// default to "0", which accepts only zero.
        /// </summary>
        public string UserEngMaxValue { get; set; } = "0";
        public string UserEngMinValue { get; set; } = "0";
        public int UserInternalMaxValue { get; set; }
        public int UserInternalMinValue { get; set; }

        IEnumerable<CachedParameter> IParameterControl.BoundParameters
        {
            get { if (cached != null) yield return cached; }
        }

        public void DeviceContextSet()
        {
            cached = WizardPage.Bind(this, id, cached, OnCachedValueChanged);
            if (cached != null) ReadOnly = cached.DescriptorAttributes.bReadOnly;
            ShowValue();
        }

        void OnCachedValueChanged(object sender, ParameterValueEventArgs e) => ShowValue();

        void ShowValue()
        {
            showing = true;
            Text = cached?.Value ?? "";
            showing = false;
        }

        protected override void OnValidating(CancelEventArgs e)
        {
            base.OnValidating(e);
            // Focus stays in the box only when KeepFocusWhenInvalid is set; otherwise an invalid
            // entry is reverted in Commit.
            if (!Commit() && KeepFocusWhenInvalid) e.Cancel = true;
        }

        public bool Commit()
        {
            // Unchanged text, a read-only box or no bound parameter count as a successful commit.
            if (cached == null || ReadOnly || showing || Text == cached.Value) return true;
            string error = Check(Text);
            // The range check comes first; SetValue can still reject text that passes it.
            if (error == null && !cached.SetValue(Text)) error = "'" + Text + "' is no value of " + cached.pi.strName + ".";
            // Without KeepFocusWhenInvalid a rejected entry is replaced by the cached value; with
            // it the entry stays for correction.
            if (error != null && !KeepFocusWhenInvalid) ShowValue();
            // Called on success too, with a null error.
            WizardPage.MarkEdited(this, error);
            return error == null;
        }

        string Check(string text)
        {
            double value, min, max;
            // NumberStyles.Float allows a sign, a decimal point and an exponent but no group
            // separators, so "1e2" parses as 100.
            if (!double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out value)) return "'" + text + "' is not a number.";
            string engMin = OverrideParameterBounds ? UserEngMinValue : cached.piEng.strEngMin;
            string engMax = OverrideParameterBounds ? UserEngMaxValue : cached.piEng.strEngMax;
            min = Convert.ToDouble(engMin, CultureInfo.CurrentCulture);
            max = Convert.ToDouble(engMax, CultureInfo.CurrentCulture);
            return value < min || value > max ? "The value must be between " + engMin + " and " + engMax + "." : null;
        }
    }
}

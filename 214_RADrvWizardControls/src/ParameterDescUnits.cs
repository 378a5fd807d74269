/*
 * Frames a parameter control placed inside the panel with a description label docked left, shown
 * only while its text is non-empty, and a units label docked right. DeviceContextSet finds the
 * parameter, either the one set or that of the first ParameterTextBox child, and asks the wizard's
 * drive whether it exists. If it does, the units come from the cached parameter's engineering
 * units, unless Units was set explicitly. The panel binds no parameters and Commit returns true,
 * so a page's ApplyChanges writes nothing for it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using RADrvAPI;

namespace RADrvWizardControls
{
    /// <summary>
    /// Frames a parameter control with its description (the Text, on the left) and its units (on the right,
    /// from the drive unless set).
    /// </summary>
    public class ParameterDescUnits : Panel, IParameterControl
    {
        readonly Label description = new Label { Dock = DockStyle.Left, Width = 200, Visible = false, TextAlign = System.Drawing.ContentAlignment.MiddleLeft };
        readonly Label units = new Label { Dock = DockStyle.Right, Width = 60, TextAlign = System.Drawing.ContentAlignment.MiddleLeft };
        ParameterID id;
        /// <summary>
        /// Once Units is set, even to an empty string, the drive's units never replace it, because
        /// this flag is never reset.
        /// </summary>
        bool unitsSet;

        public ParameterDescUnits()
        {
            Controls.Add(description);
            Controls.Add(units);
        }

        public override string Text
        {
            get => description.Text;
            set
            {
                description.Text = value;
                description.Visible = !string.IsNullOrEmpty(value);
            }
        }

        public string Units
        {
            get => units.Text;
            set
            {
                units.Text = value;
                unitsSet = true;
            }
        }

        /// <summary>The parameter described: the one set, else the one of the control inside.</summary>
        public ParameterID ParameterID
        {
            // Only direct children are searched, so a nested ParameterTextBox is not found and the
            // result is null.
            get => id ?? Controls.OfType<ParameterTextBox>().Select(c => c.ParameterID).FirstOrDefault();
            set => id = value;
        }

        IEnumerable<CachedParameter> IParameterControl.BoundParameters => Enumerable.Empty<CachedParameter>();

        public void DeviceContextSet()
        {
            var pid = ParameterID;
            var wizard = WizardPage.PageOf(this)?.Wizard;
            bool exists = false;
            if (wizard != null && pid != null && pid.IsValid) wizard.DeviceAccessObj.GetDoesParameterExists(pid, out exists);
            // The flag exists stays false unless wizard was non-null, so wizard is never null when
            // it is used here.
            if (exists && !unitsSet) units.Text = wizard.GetCachedParameter(pid).piEng.strUnits;
        }

        public bool Commit() => true;
    }
}

using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using RADrvAPI;

namespace RADrvWizardControls
{
    /// <summary>Edits an IP address kept in four consecutive parameters, one octet each, from FirstParameterID on.</summary>
    public class ParameterIPControl : UserControl, IParameterControl
    {
        readonly TextBox[] octets = new TextBox[4];
        readonly CachedParameter[] cached = new CachedParameter[4];
        readonly ParameterValueEventHandler[] handlers = new ParameterValueEventHandler[4];

        public ParameterIPControl()
        {
            for (int i = 0; i < 4; i++)
            {
                octets[i] = new TextBox { BorderStyle = BorderStyle.None, TextAlign = HorizontalAlignment.Center, MaxLength = 3, Width = 28 };
                Controls.Add(octets[i]);
                // Dots go only between boxes, so Controls alternates box, dot, box. OnLayout
                // relies on this order.
                if (i < 3) Controls.Add(new Label { Text = ".", AutoSize = true, Tag = i });
                // Each handler captures its own copy. The loop variable is shared by all
                // iterations.
                int index = i;
                handlers[i] = (s, e) => ShowValue(index);
            }
        }

        public ParameterID FirstParameterID { get; set; } = new ParameterID(0, 0, ParameterType.Integer);
        public bool KeepFocusWhenInvalid { get; set; }

        public bool ReadOnly
        {
            get => octets[0].ReadOnly;
            set { foreach (var t in octets) t.ReadOnly = value; }
        }

        IEnumerable<CachedParameter> IParameterControl.BoundParameters => cached.Where(c => c != null);

        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            int x = 2;
            foreach (Control c in Controls)
            {
                c.Location = new Point(x, 2);
                // Boxes advance by their width, dots by 8 px.
                x += c is TextBox ? c.Width : 8;
            }
        }

        public void DeviceContextSet()
        {
            for (int i = 0; i < 4; i++)
            {
                var id = new ParameterID(FirstParameterID.Port, FirstParameterID.Number + i, FirstParameterID.Type);
                // The four octets use consecutive numbers on the same port. For example, a first
                // number of 10 binds 10 to 13.
                cached[i] = WizardPage.Bind(this, FirstParameterID.IsValid ? id : null, cached[i], handlers[i]);
                ShowValue(i);
            }
        }

        void ShowValue(int i) => octets[i].Text = cached[i]?.InternalValue.ToString() ?? "";

        public bool Commit()
        {
            string error = null;
            for (int i = 0; i < 4; i++)
            {
                // Unbound octets, and octets whose text still matches the cached value, are
                // skipped and never written.
                if (cached[i] == null || octets[i].Text == cached[i].InternalValue.ToString()) continue;
                int value;
                if (int.TryParse(octets[i].Text, out value) && value >= 0 && value <= 255)
                {
                    cached[i].SetInternalValue(value);
                    continue;
                }
                // Valid octets are still applied. Only the message of the last invalid octet is
                // kept.
                error = "'" + octets[i].Text + "' is no address byte (0 to 255).";
                // Invalid text reverts to the cached value unless focus is to stay on the control.
                if (!KeepFocusWhenInvalid) ShowValue(i);
            }
            WizardPage.MarkEdited(this, error);
            return error == null;
        }

        protected override void OnValidating(System.ComponentModel.CancelEventArgs e)
        {
            base.OnValidating(e);
            // Cancelling keeps focus on the control until the address is valid.
            if (!Commit() && KeepFocusWhenInvalid) e.Cancel = true;
        }
    }
}

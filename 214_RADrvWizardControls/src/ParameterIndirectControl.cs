using System.Collections.Generic;
using System.Windows.Forms;
using RADrvAPI;

namespace RADrvWizardControls
{
    /// <summary>Selects the parameter an indirect (link) parameter points at, among the drive's link targets.</summary>
    public class ParameterIndirectControl : ComboBox, IParameterControl
    {
        /// <summary>
        /// Ports 0 to 14 inclusive are queried for link targets; port 0 entries get no "Port n:"
        /// prefix.
        /// </summary>
        const int LastPort = 14;
        CachedParameter cached;
        /// <summary>
        /// Set while ShowValue changes the selection, so that change is not written back to the
        /// cache as a user edit.
        /// </summary>
        bool showing;

        class Choice
        {
            public int Link;
            public string Text;
            public override string ToString() => Text;
        }

        public ParameterIndirectControl()
        {
            DropDownStyle = ComboBoxStyle.DropDownList;
        }

        public ParameterID ParameterID { get; set; } = new ParameterID(0, 0, ParameterType.Integer);
        public bool KeepFocusWhenInvalid { get; set; }
        public bool HideReserved { get; set; }

        /// <summary>The parameter linked now (number 0: none).</summary>
        public ParameterID ParameterLinkID => ParameterID.FromLinkValue(cached?.InternalValue ?? 0);

        public event ParameterLinkEventHandler ParameterLinkChangeEvent;

        IEnumerable<CachedParameter> IParameterControl.BoundParameters
        {
            get { if (cached != null) yield return cached; }
        }

        public void DeviceContextSet()
        {
            // The handler refreshes the selection whenever the cached value changes.
            cached = WizardPage.Bind(this, ParameterID, cached, (s, e) => ShowValue());
            Items.Clear();
            if (cached != null)
            {
                // Link 0 stands for no link and always comes first, so a cached 0 selects this
                // entry.
                Items.Add(new Choice { Link = 0, Text = "0 - None" });
                var device = WizardPage.PageOf(this).DeviceAccessObj;
                for (int port = 0; port <= LastPort; port++)
                {
                    ParameterName_ID[] targets;
                    // A port that fails the query adds no entries and is not treated as an error.
                    if (device.GetParametersForIndirects(port, ParameterID, out targets) != DeviceAccess.Success) continue;
                    foreach (var t in targets)
                        Items.Add(new Choice { Link = t.ParameterID.LinkValue, Text = (port == 0 ? "" : "Port " + port + ": ") + t.ParameterID.Number + " - " + t.Name });
                }
            }
            ShowValue();
        }

        void ShowValue()
        {
            showing = true;
            // Cleared first, so a cached link that matches no entry leaves nothing selected.
            SelectedIndex = -1;
            foreach (Choice c in Items)
                if (cached != null && c.Link == cached.InternalValue) SelectedItem = c;
            showing = false;
        }

        protected override void OnSelectedIndexChanged(System.EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            var choice = SelectedItem as Choice;
            // Selections made by ShowValue, or equal to the cached link, neither mark the page
            // edited nor raise ParameterLinkChangeEvent.
            if (showing || cached == null || choice == null || choice.Link == cached.InternalValue) return;
            cached.SetInternalValue(choice.Link);
            WizardPage.MarkEdited(this, null);
            ParameterLinkChangeEvent?.Invoke(this, new ParameterLinkEventArgs(ParameterID, ParameterLinkID));
        }

        public bool Commit() => true;
    }
}

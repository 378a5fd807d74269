using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using SELDALOR.UI.Framework;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsFeaturePages
{
    /// <summary>
    /// The plain feature page: one row per property of its presenter (the property's text and its current value),
    /// kept current as the presenter's values change.
    /// </summary>
    public class FeaturePage : CCWUserControl
    {
        private readonly PresenterBase presenter;

        public FeaturePage(PresenterBase presenter)
        {
            this.presenter = presenter;
            Name = "FeaturePage";
            Properties = new ListView { Name = "propertiesList", Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true };
            Properties.Columns.Add("Property", 200);
            Properties.Columns.Add("Value", 200);
            Controls.Add(Properties);
        }

        /// <summary>The list of the presenter's properties and values.</summary>
        public ListView Properties { get; private set; }

        protected override IEnumerable<PresenterBase> GetPresenters()
        {
            // The base presenters come first. This page's presenter is appended only when one was
            // given.
            List<PresenterBase> presenters = base.GetPresenters().ToList();
            if (presenter != null)
            {
                presenters.Add(presenter);
            }
            return presenters;
        }

        protected override void UpdatePresenterInfo()
        {
            base.UpdatePresenterInfo();
            // The list is emptied first because each refresh rebuilds every row. Without this,
            // rows would be duplicated.
            Properties.Items.Clear();
            if (presenter != null)
            {
                // Pictures (the controller's image) and properties without a text are not listed.
                foreach (PropDescriptor property in presenter.SupportedProperties.Where(p => !string.IsNullOrEmpty(p.Text) && !typeof(Image).IsAssignableFrom(p.RawValueType)))
                {
                    IndexedPropDescriptor indexed = property as IndexedPropDescriptor;
                    if (indexed == null)
                    {
                        AddRow(property.Text, presenter.GetValue(property));
                    }
                    else
                    {
                        // MaxIndex is inclusive: a MaxIndex of 2 gives three rows, "Text 0", "Text
                        // 1" and "Text 2". A negative MaxIndex gives no row.
                        for (int index = 0; index <= indexed.MaxIndex; index++)
                        {
                            AddRow(property.Text + " " + index, presenter.GetValue(indexed, index));
                        }
                    }
                }
            }
        }

        private void AddRow(string text, IdentifiedValue value)
        {
            // A null value shows as an empty cell.
            Properties.Items.Add(new ListViewItem(new[] { text, value == null ? string.Empty : value.StringRepresentation }));
        }

        protected override void HandleValueChanged(PresenterBase sender, ValueChangedEventArgs e)
        {
            base.HandleValueChanged(sender, e);
            // Any value change rebuilds the whole list, not just the changed row.
            UpdatePresenterInfo();
        }
    }
}

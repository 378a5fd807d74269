using System.Windows.Forms;

namespace RADrvWizardControls
{
    /// <summary>Holds a parameter control (CollapsibleControl) that fills it.</summary>
    public class PopupParameterHolder : Panel
    {
        Control collapsible;

        public Control CollapsibleControl
        {
            get => collapsible;
            set
            {
                // The previous control is removed first, so only one fills the panel; null leaves
                // it empty.
                if (collapsible != null) Controls.Remove(collapsible);
                collapsible = value;
                if (value == null) return;
                value.Dock = DockStyle.Fill;
                Controls.Add(value);
            }
        }
    }
}

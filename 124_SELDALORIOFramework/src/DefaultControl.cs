namespace SELDALOR.IOFramework
{
    using System.Windows.Forms;

    /// <summary>
    /// The editor shown for a module that has no configuration page: its catalog name.
    /// </summary>
    public class DefaultControl : UserControl
    {
        public DefaultControl(string catalogName)
        {
            this.Dock = DockStyle.Fill;
            this.Controls.Add(new Label { Text = catalogName, Dock = DockStyle.Fill });
        }
    }
}

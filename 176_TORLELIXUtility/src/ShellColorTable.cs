using System.Windows.Media;

namespace TORLELIX.Utility
{
    /// <summary>
    /// The colours of the host shell's tool strips, for WPF tool bars that sit among them.
    /// </summary>
    public sealed class ShellColorTable
    {
        private static readonly ShellColorTable instance_ = new ShellColorTable();

        public static ShellColorTable Instance
        {
            get { return instance_; }
        }

        public Color ToolStripGradientBegin
        {
            get { return ToMediaColor(System.Drawing.SystemColors.Control); }
        }

        public Color ToolStripContentPanelGradientBegin
        {
            get { return ToMediaColor(System.Drawing.SystemColors.ControlLight); }
        }

        private static Color ToMediaColor(System.Drawing.Color color)
        {
            return Color.FromArgb(color.A, color.R, color.G, color.B);
        }
    }
}

using System.Drawing;

namespace JALROTIX.CommonLibrary.Designtime
{
    /// <summary>
    /// Sections (caption, text, image) of a device's tooltip; Sections tells how many are used.
    /// </summary>
    public class ToolTipInfo
    {
        public const int MaxSections = 4;

        public string[] Caption = new string[MaxSections];
        public string[] Text = new string[MaxSections];
        public Image[] Image = new Image[MaxSections];
        public int Sections;
    }
}

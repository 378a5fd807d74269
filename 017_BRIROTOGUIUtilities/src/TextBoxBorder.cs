using System.Windows.Controls;

namespace BRIROTO.GUI.Utilities
{
    /// <summary>
    /// The border around the text box part of FilterDropDownBox2's template (PART_Border).
    /// </summary>
    public class TextBoxBorder : Border
    {
    }
}

using System.Windows.Controls;

namespace BRIROTO.GUI.Utilities
{
    /// <summary>
    /// Content of one side of a flipper.
    /// </summary>
    public class SideContentInternal : ContentControl
    {
    }
}

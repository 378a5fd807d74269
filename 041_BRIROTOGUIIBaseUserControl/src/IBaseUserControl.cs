using System;

namespace BRIROTO.GUI.IBaseUserControl
{
    /// <summary>
    /// Contract for action controls; hosts cast to it, so every control created as a view must
    /// implement it.
    /// </summary>
    public interface IBaseUserControl
    {
        ModulePort CurrentModulePort { get; set; }
        string DisplayTitle { get; }
        string DisplayCaption { get; set; }
        Boolean isOKToClose(); // indicates if the UserControl can be closed
        string HelpContext { get; } // Currently used in Connect button to select enum list
        event EventHandler OnHelpContextChanged;

    }
}

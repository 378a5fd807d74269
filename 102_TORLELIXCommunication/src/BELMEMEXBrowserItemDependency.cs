using BRIROTO.Comm;

namespace TORLELIX.Communication
{
    /// <summary>
    /// Browser dependency handed to the FenleRo browser for every BELMEMEX dependency key; the
    /// relay accepts any selected device, as the base class does.
    /// </summary>
    public class BELMEMEXBrowserItemDependency : BrowserItemDependency
    {
    }
}

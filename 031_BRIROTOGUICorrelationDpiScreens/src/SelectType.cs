/*
 * The three selection kinds: entire device, single port, or several ports.
 */
namespace BRIROTO.GUI.Correlation.DpiScreens
{
    public enum SelectType
    {
        Entire,
        Port,
        MultiPort
    }
}

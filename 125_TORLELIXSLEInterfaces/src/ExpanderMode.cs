/*
 * Three expander modes, with the default values 0, 1 and 2.
 */
namespace TORLELIX.SLE.Interfaces
{
    public enum ExpanderMode
    {
        Normal,
        ExpandAll,
        CollapseAll,
    }
}

/*
 * Two display states an editor element can take: normal or selected.
 */
namespace TORLELIX.SLE.Interfaces
{
    public enum DisplayEffectEnum
    {
        Normal,
        Selected
    }
}

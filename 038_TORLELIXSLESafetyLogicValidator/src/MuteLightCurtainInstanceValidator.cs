/*
 * SMF validation whose errors routed through GetRowIndex land one row above the instance ID, e.g.
 * instance 3 on row 2.
 */
namespace TORLELIX.SLE.SafetyLogicValidator
{
    public class MuteLightCurtainInstanceValidator : SMFInstanceValidator
    {
        #region protected functions

        protected override int GetRowIndex(int fwInstanceID)
        {
            return fwInstanceID - 1;
        }
        #endregion //protected functions

    }
}

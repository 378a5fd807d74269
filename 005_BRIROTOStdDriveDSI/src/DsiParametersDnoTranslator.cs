/*
 * Reuses the DDB parameter translation unchanged; cloning keeps this derived type.
 */
namespace BRIROTO.StdDrive.DSI
{
    internal class DsiParametersDnoTranslator : DsiParametersDdbTranslator, IDsiParametersTranslator
    {
        protected override DataModel.Translator CloneWithoutData()
        {
            return new DsiParametersDnoTranslator();
        }
    }
}

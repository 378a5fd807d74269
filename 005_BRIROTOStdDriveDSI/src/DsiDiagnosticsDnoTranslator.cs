/*
 * Reuses the DDB diagnostics translator unchanged; it overrides only cloning, so clones are
 * created as this subclass.
 */
namespace BRIROTO.StdDrive.DSI
{
    internal class DsiDiagnosticsDnoTranslator : DsiDiagnosticsDdbTranslator, IDsiParametersTranslator
    {
        protected override DataModel.Translator CloneWithoutData()
        {
            return new DsiDiagnosticsDnoTranslator();
        }
    }
}

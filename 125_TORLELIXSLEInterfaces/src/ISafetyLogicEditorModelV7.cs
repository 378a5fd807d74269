/*
 * Extends the safety logic model with the function block alias config.
 */
namespace TORLELIX.SLE.Interfaces
{
    public interface ISafetyLogicEditorModelV7 : ISafetyLogicEditorModel
    {
        IFunctionBlockAliasConfig FBAliasConfig { get; }
    }
}

/*
 * Contract for objects that subscribe to a consumer's variable-reference change events.
 */
namespace SELDALOR.RunModeDownload.VariableMarker
{
    public interface IVarRefMonitor
    {
        void Register(IVariableConsumer varConsumer);
    }
}

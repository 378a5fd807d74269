/*
 * Checks a SafetyParams value for one instance id, with a message in msg.
 */
namespace TORLELIX.SLE.Interfaces
{
    public interface IParamsVerifier
    {
        bool Verify(SafetyParams param, int instanceId, out string msg);
    }
}

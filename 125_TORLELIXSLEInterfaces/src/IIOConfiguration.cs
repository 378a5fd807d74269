/*
 * Reads and writes terminal IOParams by index as an editor config file.
 */
namespace TORLELIX.SLE.Interfaces
{
    public interface IIOConfiguration : ISafetyLogicEditorFileConfig
    {
        void SetTerminalParam(IOParams param, int index);

        IOParams GetTerminalParam(int index);
    }
}

/*
 * Base of every editor config file: raw ConfigData bytes under a CIP file key, with load, save,
 * clear and verify.
 */
namespace TORLELIX.SLE.Interfaces
{
    public interface ISafetyLogicEditorFileConfig
    {
        string CipFileKey { get; }

        byte[] ConfigData { get; set; }

        void SaveToCipFile();

        void LoadFromCipFile();

        void ClearConfigData();

        bool Verify(out string msg);
    }
}

/*
 * Stores a text alias for each SMF and SOF instance by instance id, as one editor config file that
 * also carries a version.
 */
namespace TORLELIX.SLE.Interfaces
{
    public interface IFunctionBlockAliasConfig : ISafetyLogicEditorFileConfig
    {
        ushort Version { get; set; }

        void SetSMFAlias(int instanceId, string alias);

        void SetSOFAlias(int instanceId, string alias);

        string GetSMFAlias(int instanceId);

        string GetSOFAlias(int instanceId);
    }
}

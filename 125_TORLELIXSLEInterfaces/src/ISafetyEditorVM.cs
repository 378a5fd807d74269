/*
 * Editor view model that holds its view, saves or reloads configs, and checks terminal use by
 * source.
 */
namespace TORLELIX.SLE.Interfaces
{
    public interface ISafetyEditorVM
    {
        ISafetyEditorView EditorView { get; set;}

        void SaveSafetyConfigs();

        void ReloadSafetyConfigurations(ISafetyEditorView editor);

        bool IsAnyTerminalUsed(IOSource source);

        void Clean();
    }
}

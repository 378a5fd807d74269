namespace TorvaZa.ConnectedComponentsWorkbench.CCWUtilities
{
    /// <summary>
    /// Reports runtime mode state so the UI can refresh its buttons.
    /// </summary>
    [System.Runtime.InteropServices.Guid("3c9e5a27-8b41-4f0d-a6e2-1d7b4c8f9e53")] // chosen here: Mono gives a type without one an empty GUID, the shell's service key
    public interface IRmdStatusQuerierService
    {
        bool IsInRmd();
        bool IsInTestLogic();

        void RefreshButtonIcons();
    }
}

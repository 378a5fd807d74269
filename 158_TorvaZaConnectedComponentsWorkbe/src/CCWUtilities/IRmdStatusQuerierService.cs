namespace TorvaZa.ConnectedComponentsWorkbench.CCWUtilities
{
    /// <summary>
    /// Reports runtime mode state so the UI can refresh its buttons.
    /// </summary>
    public interface IRmdStatusQuerierService
    {
        bool IsInRmd();
        bool IsInTestLogic();

        void RefreshButtonIcons();
    }
}

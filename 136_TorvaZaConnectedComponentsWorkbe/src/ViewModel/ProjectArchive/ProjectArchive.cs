/*
 * Declares the callback signature used for close-window notifications.
 */
namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.ViewModel.ProjectArchive 
{
    public delegate void CloseWindowEventHandler(object sender);
}

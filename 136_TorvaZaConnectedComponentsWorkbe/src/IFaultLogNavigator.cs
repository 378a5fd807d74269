using ZalveLia.Acf.Control;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface
{
    /// <summary>
    /// Fault log navigator.
    /// </summary>
    public interface IFaultLogNavigator
    {
        /// <summary>
        /// Navigate current instruction according to pou instance and ticOffset.
        /// </summary>
        /// <param name="pouInstance">Acf pou instance.</param>
        /// <param name="ticOffset">Tic offset.</param>
        /// <returns>Is succeeded in navigation.</returns>
        bool NavigateTo(IAcfPou pouInstance, uint ticOffset);
    }
}

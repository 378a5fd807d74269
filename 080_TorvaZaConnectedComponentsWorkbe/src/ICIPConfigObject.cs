using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationServiceInterface;

namespace TorvaZa.ConnectedComponentsWorkbench.InfoModelBase
{
  /// <summary>
  /// A controller configuration object: a configuration object of the device editor that is also a CIP object.
  /// </summary>
  public interface ICIPConfigObject : IConfigObject, ICIPObject
  {
  }
}

using ZalveLia.Acf.Control;

namespace TorvaZa.ConnectedComponentsWorkbench.InfoModelBase
{
  /// <summary>
  /// In the scope of the current resource
  /// </summary>
  public class LogicalValueAccess
  {
    /// <summary>
    /// Fully qualifed name of the LogicalValue in the CAM
    /// </summary>
    public string FullName { get; set; }

    /// <summary>
    /// Actual variable in the CAM where the value should be read and written
    /// </summary>
    public IAcfValue LogicalValue { get; set; }
  }
}

namespace TorvaZa.ConnectedComponentsWorkbench.InfoModelBase
{
  public enum ControllerOutputType
  {
    DontCare = 0,
    /// <summary>
    /// X has no descriptive alias, and SourceRelay24 and SinkRelay24 are the same value as Y, so
    /// they cannot be told apart.
    /// </summary>
    W = 1, Relay = 1,
    B = 2, Source24 = 2,
    V = 3, Sink24 = 3,
    X = 4,
    Y = 5, SourceRelay24 = 5,
           SinkRelay24 = 5
  }
}

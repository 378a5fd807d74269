/*
 * Each letter code shares its value with a descriptive name, so either name converts to the same
 * number.
 */
namespace TorvaZa.ConnectedComponentsWorkbench.InfoModelBase
{
  public enum ControllerOutputType
  {
    DontCare = 0,
    W = 1, Relay = 1,
    B = 2, Source24 = 2,
    V = 3, Sink24 = 3,
    X = 4, SourceRelay24 = 4,
    Y = 5,
           SinkRelay24 = 5
  }
}

namespace TorvaZa.ConnectedComponentsWorkbench.InfoModelBase
{
  public enum ControllerInputType
  {
    DontCare = 0,
    /// <summary>
    /// Each letter code shares its value with a descriptive name, so the two are interchangeable.
    /// </summary>
    A = 1, AC = 1,
    Q = 2, DC_24 = 2,
    D = 3, DC_12_24 = 3,
    // Added for 136: its name for AC inputs.
    AC_INPUTS = AC,
}
}

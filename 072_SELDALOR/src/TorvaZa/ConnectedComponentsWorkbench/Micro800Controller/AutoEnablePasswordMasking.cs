namespace TorvaZa.ConnectedComponentsWorkbench.Micro800Controller
{
    #region globals

    /// <summary>
    /// Options to automatically select password masking after the dialog box is opened
    /// </summary>
    public delegate void AutoEnablePasswordMasking();

    #endregion
}

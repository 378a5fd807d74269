namespace SELDALOR.Micro800Controller
{
    /// <summary>
    /// The choices of the download option dialog, as bits of the download option: the project, and
    /// the logical values with it (bit 2, read by the logical values download).
    /// </summary>
    public enum Micro800MessageBoxResult
    {
        Cancel = 0,
        ProjectOnly = 1,
        ProjectwithLogicalValue = 2
    }
}

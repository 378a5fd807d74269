namespace SELDALOR.Micro800Controller
{
    /// <summary>
    /// Download options as the download manager keeps them (bits of Micro800MessageBoxResult):
    /// cancelled, or the project overwritten without its logical values.
    /// </summary>
    public static class eDownloadOption
    {
        public const int Cancel = (int)Micro800MessageBoxResult.Cancel;
        public const int Overwrite = (int)Micro800MessageBoxResult.ProjectOnly;
    }
}

namespace BRIROTO.StdDrive
{
    /// <summary>
    /// The language names indexed by language (StdDrvHelper.Language_Display): the names of StdDrvHelper.ToLocalString.
    /// </summary>
    public class LanguageDisplayNames
    {
        public string this[StdDrvLanguage language]
        {
            get { return language.ToLocalString(); }
        }
    }
}

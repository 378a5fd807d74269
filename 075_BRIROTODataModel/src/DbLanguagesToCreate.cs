namespace BRIROTO.DataModel
{
    public enum DbLanguagesToCreate
    {
        Current,
        Software,
        All,
        CurrentLanguageOnly,
        None,
        Normal = Current,
        RecommendedLanguages = Normal,
        AllLanguages = All,
        UILanguage = Software,
    }
}

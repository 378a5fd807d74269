namespace BRIROTO.DataModel
{
    /// <summary>
    /// Members up to None take 0 to 4 by position. Inserting one before None shifts the later ones
    /// and can collide with MissingLanguages at 5.
    /// </summary>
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
        // The next free value: the languages the database lacks.
        MissingLanguages = 5,
        // Other names 099 reads.
        Preferred = RecommendedLanguages,
        OnlyRequired = CurrentLanguageOnly,
        CurrentLanguage = CurrentLanguageOnly, // the name 118 reads
    }
}

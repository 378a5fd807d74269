namespace BRIROTO.DataModel
{
    public enum DbLanguagesToCreate
    {
        Current,
        Software,
        All,
        Normal = Current,
    }
}

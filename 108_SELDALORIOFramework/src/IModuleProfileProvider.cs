namespace SELDALOR.IOFramework
{
    /// <summary>
    /// Where a module profile was found.
    /// </summary>
    public interface IModuleProfileProvider
    {
        string ProfileDirectory { get; }
    }

    /// <summary>
    /// A module profile given as a XAML module profile file.
    /// </summary>
    public interface IXamlModuleProfileProvider : IModuleProfileProvider
    {
        string ProfileFullName { get; }
    }
}

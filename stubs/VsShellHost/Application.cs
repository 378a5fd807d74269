// Stand-in for the members of WPF's PresentationFramework that the Visual Studio SDK reads
// before it answers a service (ThreadHelper asks for the WPF application) or that its assemblies
// carry (the theme attribute): Mono has no WPF, and here there is no WPF application. ShellHost
// hands this assembly to the runtime when PresentationFramework is asked for; on Windows the real
// one is found first.
namespace System.Windows
{
    public class Application
    {
        public static Application Current { get { return null; } }
    }

    public enum ResourceDictionaryLocation
    {
        None,
        SourceAssembly,
        ExternalAssembly
    }

    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ThemeInfoAttribute : Attribute
    {
        public ThemeInfoAttribute(ResourceDictionaryLocation themeDictionaryLocation, ResourceDictionaryLocation genericDictionaryLocation)
        {
        }
    }
}

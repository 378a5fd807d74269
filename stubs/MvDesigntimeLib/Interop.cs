// Stand-in for the COM type library MvDesigntimeLib of the operator-panel runtime engine (MvRTE):
// the version object and the designer object through which the design-time bridge (061) sends
// its requests. The engine itself is played by Engine.cs.
namespace MvDesigntimeLib
{
    public interface MvVersion
    {
        uint EngineMajorVersion { get; }
        uint EngineMinorVersion { get; }
        uint PlatformMajorVersion { get; }
        uint PlatformMinorVersion { get; }
    }

    public class MvVersionClass : MvVersion
    {
        public uint EngineMajorVersion { get { return 1; } }
        public uint EngineMinorVersion { get { return 0; } }
        public uint PlatformMajorVersion { get { return 1; } }
        public uint PlatformMinorVersion { get { return 0; } }
    }

    public interface IAxDesigner
    {
        string AxProcessRequest(string path, string qry, string request, string requestMethod);
    }

    public interface AxDesigner : IAxDesigner
    {
    }

    /// <summary>All designer objects of a process talk to the one engine, as to the COM server.</summary>
    public class AxDesignerClass : AxDesigner
    {
        public string AxProcessRequest(string path, string qry, string request, string requestMethod)
        {
            return Engine.Instance.Process(path, qry, request);
        }
    }
}

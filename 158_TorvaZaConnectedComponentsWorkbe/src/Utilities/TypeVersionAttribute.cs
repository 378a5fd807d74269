using System;

namespace TorvaZa.ConnectedComponentsWorkbench.Utilities
{
    /// <summary>The version of a persisted type, read by TypeVersionAttributeUtils.</summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class TypeVersionAttribute : VersionAttribute
    {
        public TypeVersionAttribute(string version) : base(version)
        {
        }
    }
}

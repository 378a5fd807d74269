using System;

namespace TorvaZa.ConnectedComponentsWorkbench.Utilities
{
    /// <summary>Raised when stored data has a version of a type that this build cannot read.</summary>
    [Serializable]
    public class TypeVersionException : Exception
    {
        public TypeVersionException(Type type, Version version)
            : base(string.Format("Type {0}, version {1}", type, version))
        {
            Type = type;
            Version = version;
        }

        public Type Type { get; private set; }

        public Version Version { get; private set; }
    }
}

using System;
using System.Linq;
using System.Diagnostics.CodeAnalysis;

namespace TorvaZa.ConnectedComponentsWorkbench.Utilities
{
    /// <summary>
    /// This attribute allows to add simplified version information to any types.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1711:IdentifiersShouldNotHaveIncorrectSuffix", Justification = "Type extends Attribute")]
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class VersionAttribute : Attribute
    {
        /// <summary>
        /// Creates a VersionAttribute with the specified version.
        /// </summary>
        /// <param name="version">A version object.</param>
        public VersionAttribute(Version version)
        {
            // Every other constructor chains here, so the string and numeric forms throw whatever
            // System.Version throws for bad input.
            this.Version = version;
        }

        /// <summary>
        /// Gets or sets the version.
        /// </summary>
        /// <value>The version.</value>
        public Version Version { get; set; }

        /// <summary>
        /// Creates a VersionAttribute with a version deduced from the specified version string.
        /// </summary>
        /// <param name="version">A string equivalent to 'major.minor.build.revision'.</param>
        [SuppressMessage("Microsoft.Design", "CA1055:UriReturnValuesShouldNotBeStrings", Justification = "Constructor argument converted to System.Version.")]
        public VersionAttribute(string version) : this(new Version(version)) { }

        /// <summary>
        /// Creates a VersionAttribute with a version with the specified Major and Minor version components.
        /// </summary>
        /// <param name="major">The major version component of the version.</param>
        /// <param name="minor">The minor version component of the version.</param>
        public VersionAttribute(int major, int minor) : this(new Version(major, minor)) { }

        /// <summary>
        /// Creates a VersionAttribute with a version with the specified Major, Minor, and Build version components.
        /// </summary>
        /// <param name="major">The major version component of the version.</param>
        /// <param name="minor">The minor version component of the version.</param>
        /// <param name="build">The build version component of the version.</param>
        public VersionAttribute(int major, int minor, int build) : this(new Version(major, minor, build)) { }

        /// <summary>
        /// Creates a VersionAttribute with a version with the specified Major, Minor, Build, and Revision version components.
        /// </summary>
        /// <param name="major">The major version component of the version.</param>
        /// <param name="minor">The minor version component of the version.</param>
        /// <param name="build">The build version component of the version.</param>
        /// <param name="revision">The revision version component of the version.</param>
        public VersionAttribute(int major, int minor, int build, int revision) : this(new Version(major, minor, build, revision)) { }
    }
}

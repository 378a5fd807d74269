namespace TorvaZa.ConnectedComponentsWorkbench.InfoModelBase
{
    using System;

    /// <summary>
    /// Represents a persistable object in an ObjectStore
    /// </summary>
    public interface IObjectManifestEntry
    {
        /// <summary>
        /// Gets the controller ID this object represents
        /// </summary>
        string ControllerID { get; }

        /// <summary>
        /// Gets the class guid this object represents.
        /// </summary>
        Guid ClassID { get; }

        /// <summary>
        /// Gets the type of the .NET class this object is wrapped in.
        /// </summary>
        Type Type { get; }

        /// <summary>
        /// Gets the version of the type this object is wrapped in.
        /// </summary>
        Version TypeVersion { get; }

        /// <summary>
        /// Gets the instance ID of the object.  (Note: most CIP Objects only have a singleton instance)
        /// </summary>
        int InstanceID { get; }

        /// <summary>
        /// Gets the legacy stream type, for instance .sec or .rmc
        /// </summary>
        string StreamType { get; }

        /// <summary>
        /// Gets a value indicating if the persisted data was derived directly from a CIP object (vs. legacy objects)
        /// </summary>
        bool IsCIPObject { get; }

        /// <summary>
        /// Returns true if this entry represents the same object as the provided object.
        /// </summary>
        /// <param name="otherEntry">the reference object to be compared against</param>
        /// <remarks>
        /// This method does not compare the serialized contents of the object only the metadata in the manifest.  To determine if
        /// the serialized contents of an object differ from one another it is necessary to deserialize the contents and perform
        /// string comparison on the xml contents.
        /// </remarks>
        bool ReferencesSameObjectAs(IObjectManifestEntry otherEntry);
    }
}

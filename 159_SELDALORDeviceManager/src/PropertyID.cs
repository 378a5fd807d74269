namespace SELDALOR.DeviceManager
{
    /// <summary>
    /// Property ID of a property.
    /// </summary>
    public enum PropertyID
    {
        /// <summary>Dirty flag.</summary>
        Dirty = 0,
        /// <summary>Name, e.g., file/directory name of the configuration.</summary>
        Name = 1,
        /// <summary>State (valid/invalid), or default indication.</summary>
        State = 2,
    };
}

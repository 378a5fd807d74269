using System;
using System.ComponentModel;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel.Storage;

namespace BRIROTO.DataModel.V1Files
{
    /// <summary>
    /// Hidden from IntelliSense so new code uses the V2 interfaces; kept only for V1 file support.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public interface IStoredDataNativeV1
    {
        /// <summary>
        /// Loads from new object data in a V1 file format (so there's a version embedded)
        /// </summary>
        void LoadData(object v1data, Version v1Version);

        /// <summary>
        /// Save data in this type of object out using version 1 file format.  Pass out the
        /// data in the v1data and v1Version properties.  This can be done several ways, though
        /// the way V2 objects pass data to this method will normally be to save it as XML, and
        /// this method may or might not know exactly how to read the XML back.  That's the
        /// implementation's problem.  Likewise for saving it.
        /// </summary>
        void SaveData(out object v1data, out Version v1Version);
    }

    /// <summary>
    /// Node-level V1 persistence; check IsV1Compatible before saving, because data without a V1
    /// form cannot round-trip.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public interface INodeStoredDataNativeV1 : IStoredDataNativeV1
    {
        /// <summary>
        /// Determines whether the node data can be safely saved to a V1 file
        /// format.  This might be false if an object does not have a version 1
        /// persistence mechanism, or if it does but there's data in the object that
        /// can't round-trip through it.
        /// </summary>
        bool IsV1Compatible { get; }

        /// <summary>
        /// Gets the tag object containing a node/thread's actual data from the
        /// opaque object also received by LoadData().  This is used by SaveData()
        /// and ModuleData implementations without V2-style file support to extract
        /// their LoadData() data.  It's not necessary to implement this method
        /// unless SaveData() is also implemented.
        /// </summary>
        /// <param name="v1Data">From LoadData()</param>
        /// <returns>Private, possibly nested, type from LoadData()</returns>
        /// <exception cref="ArgumentException">Incorrect type of version 1 data
        /// passed in matching this object was not loaded</exception>
        object GetTag(object v1Data);

        /// <summary>
        /// Saves the node data for a V1 file format (without a version
        /// embedded).  Given the tag from GetTag(), must return data compatible
        /// - as an argument to LoadData() - such that subsequent
        /// LoadData()/SaveData() round trips maintain the data (except for
        /// string encodings, etc.)
        /// </summary>
        /// <param name="tag">From this.GetTag()</param>
        void SaveData(object tag, out object v1data, out Version v1Version);
    }

    /// <summary>
    /// Bridges custom module data between V1 and V2 storage; SaveV2 and SaveV1 convert in opposite
    /// directions.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public interface IModuleDataCustomDefV1 : IModuleData, IEventSource
    {
        /// <summary>
        /// Converts V1 data, its version and source file into a V2 store section.
        /// </summary>
        MelvizaModuleDataStoreSection SaveV2(object v1Data, Version v1Version, string v1File);
        /// <summary>
        /// Produces V1 data and version from a V2 section, the reverse of SaveV2.
        /// </summary>
        void SaveV1(MelvizaModuleDataStoreSection v2Load, out object v1Data, out Version v1Version);
    }
}

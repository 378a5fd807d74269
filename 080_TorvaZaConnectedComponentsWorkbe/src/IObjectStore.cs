namespace TorvaZa.ConnectedComponentsWorkbench.InfoModelBase
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Defines an IObjectStore.  A store containing objects or references to objects that represent a CCW configuration.  
    /// ObjectStores are relocatable.
    /// </summary>
    public interface IObjectStore : IDisposable
    {
        /// <summary>
        /// Gets a value indicating if the ObjectStore is open or not.
        /// </summary>
        bool IsOpen { get; }

        /// <summary>
        /// Gets the manifest of the ObjectStore.
        /// </summary>
        ObjectManifest Manifest { get; }

        /// <summary>
        /// Writes controller family information to the ObjectStore.
        /// </summary>
        /// <param name="controllerID">The controller ID string</param>
        /// <param name="catalogNumber">The catalog number</param>
        /// <param name="firmwareMajorRevision">Major Revision</param>
        /// <param name="firmwareMinorRevision">Minor Revision</param>
        void Write(string controllerID, string catalogNumber, int firmwareMajorRevision, int firmwareMinorRevision);

        /// <summary>
        /// Write an individual object to the store.
        /// </summary>
        /// <param name="typeVersion">The version of the class (usually the first 2 digits of the firmware version).</param>
        void Write(string controllerID, Guid classID, Version typeVersion, int instanceID, string streamType, object obj);

        /// <summary>
        /// Writes an array of CIP objects to the ObjectStore.  Note each object batches its additions to the Manifest
        /// in a single operation.  When using a remote object store this translates to phone home action by the Info Server
        /// </summary>
        void Write(string controllerID, params ICIPConfigObject[] objects);

        /// <summary>
        /// Reads all objects for the specified controller.
        /// </summary>
        /// <param name="controllerID">The controller ID whose objects are being requested.</param>
        /// <returns>A collection of zero or more object that match the contract defined by the input parameters.</returns>
        IEnumerable<object> Read(string controllerID);

        /// <summary>
        /// Read all objects of the requested type and/or version for the requested controller.
        /// </summary>
        /// <param name="controllerID">The Controller ID whose objects are being requested</param>
        /// <param name="includeCIPObjects">Indicate if CIP configuration objects should be requested (e.g. IDENTITY_OBJECT)</param>
        /// <param name="includeNonCIPObjects">Indicate if non config (programming) objects should be included</param>
        /// <returns>A collection of zero or more object that match the contract defined by the input parameters.</returns>
        IEnumerable<object> Read(string controllerID, bool includeCIPObjects, bool includeNonCIPObjects);

        /// <summary>
        /// Read a specific object from the store.
        /// </summary>
        /// <returns>The requested object.</returns>
        object Read(IObjectManifestEntry entry);

        /// <summary>
        /// Read a specific object from the store.
        /// </summary>
        object Read(string controllerID, Guid classID, Version typeVersion, int instanceID);

        /// <summary>
        /// Read a specific object from the store.
        /// </summary>
        object Read(string controllerID, Type type, Version typeVersion, int instanceID);

        /// <summary>
        /// Gets the requested object from the ObjectStore
        /// </summary>
        /// <typeparam name="T">The type of the requested object</typeparam>
        /// <param name="controllerID">Controller ID of the object's owner</param>
        /// <param name="typeVersion">The Version of the type being requested</param>
        /// <param name="instanceID">The instance ID of the object being requested</param>
        T Read<T>(string controllerID, Version typeVersion, int instanceID);

        /// <summary>
        /// Closes the ObjectStore.
        /// </summary>
        void Close();
    }
}

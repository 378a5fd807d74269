namespace TorvaZa.ConnectedComponentsWorkbench.InfoModelBase
{
    using System;
    using System.Collections.Generic;

    public interface IDeviceInfo : System.IDisposable
    {
        /// <summary>
        /// Raised when a CIP object's data changes; the event args identify the object so listeners
        /// can refresh only what is affected.
        /// </summary>
        event EventHandler<CIPObjectChangedEventArgs> CIPObjectDataChanged;
        event EventHandler ConfigurationRefreshing;
        event EventHandler CIPObjectsRefreshed;
        event EventHandler ConfigurationRefreshed;
        event EventHandler UPConfigurationRefreshed;
        event EventHandler UnInitialized;
        event EventHandler ModuleAutoDiscovered;

        /// <summary>
        /// Lock on this object when a sequence of reads or edits must see the model in one
        /// consistent state.
        /// </summary>
        object SyncRoot { get; }
        
        IMicro800Controller Controller { get; }

        /// <summary>
        /// Call before any lookup, read or write; Initialized reports whether this has been done
        /// and not since undone by Uninitialize.
        /// </summary>
        void Initialize(CIPProductID productID, string userName, string path);
        void Uninitialize();

        string UserDefinedConfigName
        {
            get;
            set;
        }

        /// <summary>
        /// Search the controller definition for objects of the reuested class.
        /// </summary>
        /// <param name="classID">A GUID that identifies the class to be returned.</param>
        /// <returns>An List of CIPConfigObjects that match the provided class id.</returns>
        /// <remarks>
        /// The live or physically connected object will be returned if one exists.  Otherwise, the
        /// object will be read from the working configuration.
        /// </remarks>
        List<ICIPConfigObject> FindObjects(Guid classID);

        /// <summary>
        /// Search the controller definition for the requested object.
        /// </summary>
        /// <typeparam name="T">A type parameter that identifies the type of object to be returned.</typeparam>
        /// <param name="predicate">A functional predicate, taking a ICIPConfigObject Type Parameter and returns a bool value
        /// </param>
        /// <returns>An object of type T if found, otherwise null.</returns>
        /// <remarks>
        /// The live or physically connected object will be returned if one exists.  Otherwise, the
        /// object will be read from the working configuration.
        /// </remarks>
        T FindObject<T>(Func<ICIPConfigObject, bool> predicate) where T : class, ICIPConfigObject; 

        /// <summary>
        /// Search the controller definition for the requested object.
        /// </summary>
        /// <typeparam name="T">A type parameter that identifies the type of object to be returned.</typeparam>
        /// <param name="classID">A GUID that identifies the class to be returned.</param>
        /// <returns>An object of type T if found, otherwise null.</returns>
        /// <remarks>
        /// The live or physically connected object will be returned if one exists.  Otherwise, the
        /// object will be read from the working configuration.
        /// </remarks>
        T FindObject<T>(Guid classID) where T : class, ICIPConfigObject;

        /// <summary>
        /// Find the object specified by the input parameters.
        /// </summary>
        /// <param name="classID">Class ID that identifies an object type.</param>
        /// <param name="instance">Instance ID that identifies an instance of the object type.</param>
        ICIPConfigObject FindObject(Guid classID, ushort instance);

        /// <summary>
        /// Find the object specified by the input parameters.
        /// </summary>
        /// <param name="classCode">Class code that identifies an object type.</param>
        /// <param name="instance">Instance ID that identifies an instance of the object type.</param>
        ICIPConfigObject FindObject(ushort classCode, ushort instance);

        /// <summary>
        /// Adds an object to the Device Info Model.
        /// </summary>
        /// <param name="cfgObject">An ICIPConfigObject that represents a change to the configuration</param>
        /// <remarks>
        /// If cfgObject has a class id and instance id, it will replace any existing config object that has the same
        /// class and instance ids.  Objects added this way are editable configuration objects (a.k.a they are not
        /// shadow objects).
        /// </remarks>
        void SetObject(ICIPConfigObject cfgObject);

        /// <summary>
        /// Removes an existing object from the Device Info Model if it exists and replaces it with a default instance
        /// of the specified type.
        /// </summary>
        /// <param name="cfgObject">An instance of a type implementing the T interface</param>
        /// <remarks>
        /// If cfgObject has a class id and instance id, it will replace any existing config object that has the same
        /// class and instance ids.  Objects added this way are editable configuration objects (a.k.a they are not
        /// shadow objects).
        /// </remarks>
        void RemoveObject(ICIPConfigObject cfgObject);

        /// <summary>
        /// True once the working configuration differs from what was last read or written;
        /// IsWorkingConfigDirtyChanged fires when this flag flips.
        /// </summary>
        bool IsWorkingConfigDirty { get; }
        event EventHandler IsWorkingConfigDirtyChanged;

        /// <summary>
        /// Notifies the model that an edit was made to cfgObject, so dirty tracking and listeners
        /// can react.
        /// </summary>
        void EditedConfiguationChanged(ICIPConfigObject cfgObject);

        /// <summary>
        /// The overloads without a filename use the model's current configuration path.
        /// </summary>
        void Write(string filename);
        void Write();

        void Read(string filename);
        void Read();

        /// <summary>
        /// Each of these controller operations returns false when it does not succeed, so callers
        /// should check the result rather than assume the controller state changed.
        /// </summary>
        bool UploadConfiguration();
        bool DownloadConfiguration();
        bool ClearMajorError();
        bool UpdateSystemStatus();
        bool UpdateIdentityObject();
        bool SetMajorErrorHalt(Byte majorErrorHalt);

        void AfterImport(string persistFilename);

        void OpenManualFile(string manualFileName);
        bool IsCurrentLinkType(CIPTypeInfo info);

        /// <summary>
        /// The message is passed by ref so it can be extended or replaced; goOffline tells the
        /// caller whether the download requires going offline first.
        /// </summary>
        bool ProposeCommsDownload(out bool goOffline, ref string message);
        bool DownloadCommsConfiguration();
        /// <summary>
        /// Holds the messages from the most recent download attempt.
        /// </summary>
        List<string> DownloadErrors
        {
            get;
        }

        void UpdateCommsData();

        DeviceInfoState CurrentDeviceInfoState { get; }   
        /// <summary>
        /// Check this before reading state-dependent data while CurrentDeviceInfoState is still
        /// changing.
        /// </summary>
        bool IsDevInfoStateDataReady { get; }
    	
    	bool Initialized { get; }
    }
}

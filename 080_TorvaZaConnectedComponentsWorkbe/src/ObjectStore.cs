/*
 * Persists objects in an Open Packaging Conventions package file. An XML manifest part lists
 * controllers and object entries, and each stored object lives in its own part, written with
 * BinaryFormatter or XmlSerializer according to the entry's stream type. The package and the
 * manifest are opened lazily on first use through the Package and Manifest properties, and every
 * write updates the manifest part and flushes the package. Reads look entries up in the manifest
 * and deserialize the matching part, and a nested binder limits which types a part may produce.
 * Close flushes and releases the package and clears FileInfo, after which IsOpen is false and the
 * Verify checks throw.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;
using System.Runtime.Serialization.Formatters.Binary;

namespace TorvaZa.ConnectedComponentsWorkbench.InfoModelBase
{
    /// <summary>
    /// Real implementation of <see cref="IObjectStore"/>. This is a non-thread-safe class.
    /// </summary>
    public class ObjectStore : IObjectStore, IDisposable
    {
        /// <summary>
        /// The package's Version property is this prefix followed by the manifest's type version,
        /// and LoadManifest rejects files whose version string lacks it.
        /// </summary>
        private const string versionPrefix = "CCW ObjectManifest version ";
        private static readonly Uri manifestUri = PackUriHelper.CreatePartUri(new Uri("Manifest.xml", UriKind.Relative));
        /// <summary>
        /// Built once and shared, since the manifest type never changes and building an
        /// XmlSerializer is costly.
        /// </summary>
        private static readonly XmlSerializer manifestSerializer = new XmlSerializer(typeof(ObjectManifest));

        /// <summary>
        /// Opens an update-able object store.
        /// </summary>
        /// <param name="path">Open or create the store at this path.</param>
        public static IObjectStore Open(string path)
        { 
            // Same as passing false, so an existing file is kept and reopened.
            return new ObjectStore(path, false); 
        }

        /// <summary>
        /// Opens an object store, allowing an option to delete the existing store and start over.
        /// </summary>
        /// <param name="path">The path of the new store file.</param>
        /// <param name="deleteExisting">If True, delete <paramref name="path"/> if it already exists.</param>
        public static IObjectStore Open(string path, bool deleteExisting) 		
        { 
            return new ObjectStore(path, deleteExisting); 
        }

        #region Construction/Destruction 

        protected ObjectStore(string path, bool deleteExisting)
        {
            Utility.VerifyParamNotNullOrEmpty(path, "path");

            // Only a FileInfo is made here; no file is opened until Package or Manifest is first
            // read.
            FileInfo = new FileInfo(path);
            if (deleteExisting && FileInfo.Exists)
            {
                FileInfo.Delete();
                // Rebuilt from the full path so that later Exists checks, such as the one in
                // LoadManifest, read the file state anew after the delete.
                FileInfo = new FileInfo(FileInfo.FullName);
            }
        }

        ~ObjectStore()
        {
            // The finalizer passes false, so only the disposed flag is set and the package is not
            // touched.
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            // This object will be cleaned up by the Dispose method.
            // Therefore, you should call GC.SupressFinalize to
            // take this object off the finalization queue 
            // and prevent finalization code for this object
            // from executing a second time.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Runs its work once, because the disposed flag turns repeated calls into no-ops. Passing
        /// true closes the package through Close.
        /// </summary>
        protected virtual void Dispose(bool disposeManagedResources)
        {
            if (!disposed)
            {
                if (disposeManagedResources)
                {
                    Close();
                }

                disposed = true;
            }
        }

        private bool disposed;

        #endregion

        #region General

        public bool IsOpen
        {
            // Becomes false after Dispose runs or after Close clears FileInfo. Every method that
            // calls VerifyIsOpen relies on this.
            get { return (!disposed && FileInfo != null); }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Package Package
        {
            get
            {
                // The first access opens the file with OpenOrCreate and ReadWrite, so the first
                // write to a new path creates the package file. The handle is then held until
                // Close.
                if (package == null)
                {
                    package = Package.Open(FileInfo.FullName, FileMode.OpenOrCreate, FileAccess.ReadWrite);
                }

                return package;
            }
        }

        bool IsPackageOpen
        {
            // Unlike IsOpen, this is true only once the Package getter has actually opened the
            // package.
            get { return (!disposed && package != null); }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ObjectManifest Manifest
        {
            get
            {
                // Loaded once on first access and then cached. Later writes change this cached
                // copy, and CreateOrUpdateManifestPart rewrites the part from it.
                if (manifest == null)
                {
                    LoadManifest();
                }

                return manifest;
            }
            private set
            {
                manifest = value;
            }
        }

        private Package package;
        private ObjectManifest manifest;

        private System.IO.FileInfo FileInfo { get; set;  }

        /// <summary>
        /// Performs low-level System.IO-like write/save behavior. 
        /// </summary>
        private void CreateOrUpdateManifestPart()
        {
            // The part is deleted and created anew on every save, so its content is always just
            // the current serialized manifest.
            if (Package.PartExists(manifestUri))
            {
                Package.DeletePart(manifestUri);
            }

            var manifestPart = Package.CreatePart(manifestUri, "text/xml");
            manifestSerializer.Serialize(manifestPart.GetStream(), Manifest);

            // The version is stamped after the part is written. For example, a manifest type
            // version 1.2 gives "CCW ObjectManifest version 1.2", which LoadManifest later parses
            // back. Flush then commits the parts and properties to the file.
            Package.PackageProperties.Version = versionPrefix + TypeVersionAttributeUtils.GetTypeVersion(Manifest);
            Package.Flush();
        }

        private void LoadManifest()
        {
            Version packageVersion = null;
            // A missing file means a new store. The version stays null, the package is not opened,
            // and an empty manifest is used.
            if (FileInfo.Exists)
            {
                {
                    var versionString = Package.PackageProperties.Version;
                    // An existing file must carry the prefixed version string. A package whose
                    // properties lack it fails here before any part is read.
                    if (string.IsNullOrEmpty(versionString) || !versionString.StartsWith(versionPrefix))
                    {
                        throw new ApplicationException("Package version did not have the correct prefix.");
                    }

                    // The text after the prefix must parse as a Version, such as "1.2"; otherwise
                    // the Version constructor throws.
                    packageVersion = new Version(versionString.Substring(versionPrefix.Length));
                }
            }

            if (packageVersion != null)
            {
                if (!ObjectManifest.IsCompatibleTypeVersion(packageVersion))
                {
                    throw new CCWTypeVersionException(typeof(ObjectManifest), packageVersion, 
                        CCWTypeVersionException.GUID_Manifest);
                }

                // A correct version with no manifest part is treated as a broken store rather than
                // as an empty one.
                if (!Package.PartExists(manifestUri))
                {
                    throw new ApplicationException("Could not find the object manifest.");
                }

                var manifestPart = Package.GetPart(manifestUri);
                Manifest = manifestSerializer.Deserialize(manifestPart.GetStream()) as ObjectManifest;

                // Verify that the manifest for each object is the expected type and version.
                foreach (var info in Manifest.AllObjects)
                {
                    var verFromAttribute = info.Type.GetVersion();
                    // Each entry's recorded version must equal the version its Type declares now,
                    // so a single stale entry stops the whole store from loading.
                    if (verFromAttribute != info.TypeVersion)
                    {
                        throw new CCWTypeVersionException(info.Type, info.TypeVersion, info.ClassID);
                    }
                }
            }
            else
            {
                // No manifest in package. Just use the new one.
                Manifest = new ObjectManifest();
            }
        }
        #endregion

        #region IObjectStore Members

        #region Controller 

        public IControllerManifestEntry GetController(string controllerID)
        {
            VerifyIsOpen();
            IControllerManifestEntry controller = null;

            if (IsOpen)
            {
                controller = Manifest.GetController(controllerID);
            }

            return controller;
        }


        public void Write(string controllerID, string catalogNumber, int firmwareMajorRevision, int firmwareMinorRevision)
        {
            VerifyIsOpen();
            // Adds the controller, or updates the one with the same ID, then saves the manifest at
            // once so the file matches the change.
            Manifest.AddOrModifyController(controllerID, catalogNumber, firmwareMajorRevision, firmwareMinorRevision);
            CreateOrUpdateManifestPart();
        }

        /// <summary>
        /// Looks up a controller in the store. Nothing is removed.
        /// </summary>
        /// <param name="controllerID"></param>
        /// <returns>Always returns false.</returns>
        public bool Remove(string controllerID)
        {
            VerifyIsOpen();

            bool controllerRemoved = false;
            var controller =  Manifest.GetController(controllerID);

            return controllerRemoved;
        }
        #endregion

        #region Write/Read Serialized Binary Data

        public void Write(string controllerID, Guid classID, Version typeVersion, int instanceID, string streamType, object obj)
        {
            VerifyIsOpen();

            // A null or empty controllerID skips the existence check, so such objects are stored
            // without belonging to a controller.
            if (!string.IsNullOrEmpty(controllerID))
            {
                VerifyControllerExists(controllerID);
            }

            var manifestEntry = new ObjectManifestEntry(controllerID, obj, classID, typeVersion, instanceID);
            // A null or empty stream type falls back to binary. SerializeToPart accepts only
            // "application/octet-stream" and "text/xml" and throws for any other value.
            manifestEntry.StreamType = !string.IsNullOrEmpty(streamType) ? streamType : "application/octet-stream";

            SerializeToPart(obj, manifestEntry);
        }
        #endregion

        #region Write/Read CIP Config Objects

        public void Write(string controllerID, params ICIPConfigObject[] objects)
        {
            VerifyIsOpen();

            Utility.VerifyParamNotNull(controllerID, "controllerID");
            Utility.VerifyParamNotNull(objects, "objects");
            // The controller must already have been added through the four-argument Write, or this
            // throws before any object is stored.
            VerifyControllerExists(controllerID);

            foreach (var obj in objects)
            {
                var manifestEntry = new ObjectManifestEntry(controllerID, obj);
                manifestEntry.StreamType = "application/octet-stream";

                // Objects whose type is not marked serializable are skipped without error, and no
                // manifest entry is made for them.
                if (obj.GetType().IsSerializable)
                {
                    SerializeToPart(obj, manifestEntry);
                }
            }
        }

        /// <summary>
        /// The object's part is written first; only after that is the entry recorded and the
        /// manifest part saved. If serialization throws, the manifest is left unchanged.
        /// </summary>
        void SerializeToPart(object obj, ObjectManifestEntry entry)
        {
            // Package.CreatePart fails when the URI already exists, so a rewrite of a known entry
            // removes its old part first.
            if (Manifest.EntryExists(entry)) {
                Package.DeletePart(entry.URI());
            }
            
            var part = Package.CreatePart(entry.URI(), entry.StreamType);
            switch (entry.StreamType)
            {
                case "application/octet-stream":        
                    var binf = new BinaryFormatter();
                    binf.Serialize(part.GetStream(), obj);
                    break;
                case "text/xml":
                    // The XML case serializes with entry.Type, so obj must be of that type.
                    var s = new XmlSerializer(entry.Type);
                    s.Serialize(part.GetStream(), obj);
                    break;
                default:
                    throw new ApplicationException(string.Format("Unsupported stream type '{0}'.", entry.StreamType));
            }
            
            Manifest.AddOrUpdateManifestEntry(entry);
            CreateOrUpdateManifestPart();
        }

        public object Read(IObjectManifestEntry entry)
        {
            VerifyIsOpen();
            Utility.VerifyParamNotNull(entry, "entry");

            object obj = null;

            // IsPackageOpen does not open the package. It is already open after any write, or when
            // the manifest was loaded from an existing file; otherwise the method returns null.
            if (IsPackageOpen)
            {
                var part = Package.GetPart(entry.URI());

                switch (entry.StreamType)
                {
                    case "application/octet-stream":
                        var binf = new BinaryFormatter();
                        // The binder checks every type named in the binary stream, nested field
                        // types included, before any instance of it is created.
                        binf.Binder = new StoredTypeBinder();
                        obj = binf.Deserialize(part.GetStream());
                        break;

                    case "text/xml":
                        // XML reads run the entry's declared type through the same rule before
                        // building the serializer.
                        var s = new XmlSerializer(StoredTypeBinder.Verify(entry.Type));
                        obj = s.Deserialize(part.GetStream());
                        break;
                    default:
                        throw new ApplicationException(string.Format("Unsupported stream type '{0}'.", entry.StreamType));
                }
            }

            return obj;
        }

        public IEnumerable<object> Read(string controllerID)
        {
            // This is a lazy iterator: nothing is checked or read until enumeration, and each part
            // is deserialized as it is reached. A null controllerID matches entries written
            // without a controller.
            foreach (var entry in Manifest.AllObjects.Where(e => e.ControllerID == controllerID))
            {
                object obj = Read(entry);
                yield return obj;
            }
        }

        /// <summary>
        /// Convenience method for getting just CIP/nonCIP objects from a controller
        /// </summary>
        /// <param name="controllerID"></param>
        /// <param name="includeCIPObjects"></param>
        /// <param name="includeNonCIPObjects"></param>
        /// <returns></returns>
        public IEnumerable<object> Read(string controllerID, bool includeCIPObjects, bool includeNonCIPObjects)
        {
            // The filter tests the runtime type after deserializing, so every object of the
            // controller is still read. With both flags false, nothing is yielded, but every part
            // is still read.
            foreach (var obj in Read(controllerID))
            {
                bool isCipObject = obj is ICIPConfigObject;
                if ((includeCIPObjects && isCipObject) || (includeNonCIPObjects && !isCipObject))
                {
                    yield return obj;
                }
            }
        }

        public object Read(string controllerID, Guid classID, Version typeVersion, int instanceID)
        {
            VerifyIsOpen();
            object obj = null;

            // find controller stream containing matching data
            var entries = Manifest.AllObjects.Where(e => (e.ControllerID == controllerID && e.ClassID == classID &&
                      e.TypeVersion == typeVersion && e.InstanceID == instanceID));

            // if found, deserialize it
            var entry = entries.FirstOrDefault();
            if (entry != null)
            {
                obj = Read(entry);
            }

            return obj;
        }


        public object Read(string controllerID, Type type, Version typeVersion, int instanceID)
        {
            VerifyIsOpen();
            object obj = null;

            // Find controller stream containing matching data.
            var entries = Manifest.AllObjects.Where(e => (e.ControllerID == controllerID && e.Type == type &&
                                                          e.TypeVersion == typeVersion && e.InstanceID == instanceID));

            // If found, deserialize it.
            var entry = entries.FirstOrDefault();
            if (entry != null)
            {
                obj = Read(entry);
            }

            return obj;
        }

        public T Read<T>(string controllerID, Version typeVersion, int instanceID)
        {
            // A result that is not a T throws InvalidCastException. A null result with a
            // value-type T also throws when it is unboxed.
            return (T)Read(controllerID, typeof(T), typeVersion, instanceID);
        }

        #endregion

        public void Close()
        {
            // Calling Close again does nothing. Because FileInfo is cleared, this instance cannot
            // be reopened; the cached manifest object itself is kept.
            if (IsOpen)
            {
                if (package != null)
                {
                    package.Flush();
                    package.Close();
                }

                package = null;
                FileInfo = null;
            }
        }

        #endregion
        #region Misc

        private void VerifyIsOpen()
        {
            if (!IsOpen)
            {
                throw new ObjectDisposedException(string.Format("Tried to write to a closed {0} instance.", GetType().Name));
            }
        }

        private void VerifyControllerExists(string controllerID)
        {
            // This may trigger the first load of the manifest from the file.
            if (Manifest.GetController(controllerID) == null)
            {
                throw new InvalidOperationException(string.Format("No controller named '{0}' exists in the store.", controllerID));
            }
        }

        /// <summary>
        /// Lets a store file name only the types a controller's stored objects are made of: the
        /// controller data model's own types, the framework types their fields hold, and the
        /// delegates of their action tables. Any other type is refused.
        /// </summary>
        private sealed class StoredTypeBinder : SerializationBinder
        {
            /// <summary>
            /// Names are matched by prefix with StartsWith, so every type under these namespaces is
            /// allowed.
            /// </summary>
            private static readonly string[] storedNamespaces = { "TorvaZa.ConnectedComponentsWorkbench.", "SELDALOR.Micro800." };
            /// <summary>
            /// Generic types appear under their definition names with the backtick arity, such as
            /// List`1, and nested types use a plus sign. Their type arguments are checked
            /// separately.
            /// </summary>
            private static readonly HashSet<string> frameworkTypes = new HashSet<string>
            {
                "System.String", "System.Guid", "System.Text.StringBuilder",
                "System.Collections.Generic.List`1", "System.Collections.Generic.Dictionary`2", "System.Collections.Generic.KeyValuePair`2",
                "System.Collections.Generic.GenericEqualityComparer`1", "System.Collections.Generic.EnumEqualityComparer`1",
                "System.Collections.Generic.ObjectEqualityComparer`1",
                "System.Collections.ObjectModel.ObservableCollection`1", "System.Collections.ObjectModel.ObservableCollection`1+SimpleMonitor",
                "System.DelegateSerializationHolder", "System.DelegateSerializationHolder+DelegateEntry",
                "System.Reflection.MemberInfoSerializationHolder",
            };

            public override Type BindToType(string assemblyName, string typeName)
            {
                // Type.GetType is called with throwOnError set to true, so a name that cannot be
                // loaded throws before Verify runs.
                return Verify(Type.GetType(typeName + ", " + assemblyName, true));
            }

            internal static Type Verify(Type type)
            {
                if (type == null || !IsStoredType(type))
                {
                    throw new SerializationException(string.Format("Type '{0}' is not held in an object store.", type));
                }

                return type;
            }

            private static bool IsStoredType(Type type)
            {
                // Arrays are judged by their element type, so Foo[] is allowed exactly when Foo
                // is.
                if (type.IsArray)
                {
                    return IsStoredType(type.GetElementType());
                }

                // Every type argument must pass on its own. For List<Foo[]> with Foo in a listed
                // namespace, Foo[] passes, and then the definition name List`1 is found in
                // frameworkTypes. For Dictionary<string, object>, object fails, so the whole type
                // is refused.
                if (type.IsGenericType && !type.GetGenericArguments().All(IsStoredType))
                {
                    return false;
                }

                string name = (type.IsGenericType ? type.GetGenericTypeDefinition() : type).FullName;
                // Primitives such as int, bool and double pass, and so do enums from any
                // namespace.
                return type.IsPrimitive || type.IsEnum || frameworkTypes.Contains(name) || storedNamespaces.Any(name.StartsWith);
            }
        }
        #endregion
    }
}

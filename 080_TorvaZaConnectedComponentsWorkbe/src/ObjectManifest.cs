/*
 * Keeps two lists: controllers matched by controller ID, and object entries matched by
 * ReferencesSameObjectAs. It offers lookup, add-or-replace and removal over them. The enumerable
 * properties yield the live list items lazily, with CIPObjects and NonCIPObjects splitting entries
 * on IsCIPObject. Matching is by content, not by reference, so a new instance describing the same
 * object finds the stored one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;

namespace TorvaZa.ConnectedComponentsWorkbench.InfoModelBase
{
    [TypeVersion("2.0")]
    public class ObjectManifest
    {
        public List<ControllerManifestEntry> controllers = new List<ControllerManifestEntry>();
        public List<ObjectManifestEntry> objectManifestEntries = new List<ObjectManifestEntry>();

        public ObjectManifest()
        {
        }

        /// <summary>
        /// Iterated lazily over the live list, so changing controllers while a caller is still
        /// enumerating makes the List enumerator throw InvalidOperationException.
        /// </summary>
        public IEnumerable<IControllerManifestEntry> Controllers
        {
            get
            {
                foreach (var e in controllers)
                {
                    yield return e;
                }
            }
        }

        public IEnumerable<IObjectManifestEntry> AllObjects
        {
            get
            {
                foreach (var e in objectManifestEntries)
                {
                    yield return e;
                }
            }
        }

        /// <summary>
        /// Only major numbers count: any other version whose major is at most this type's major is
        /// accepted, whatever the minor parts are.
        /// </summary>
        public static bool IsCompatibleTypeVersion(Version other)
        {
            return (typeof(ObjectManifest).GetVersion().Major >= other.Major);
        }

        public IEnumerable<IObjectManifestEntry> CIPObjects
        {
            get
            {
                foreach (var entry in objectManifestEntries)
                {
                    if (entry.IsCIPObject)
                    {
                        yield return entry;
                    }
                }
            }
        }

        public IEnumerable<IObjectManifestEntry> NonCIPObjects
        {
            get
            {
                foreach (var entry in objectManifestEntries)
                {
                    if (!entry.IsCIPObject)
                    {
                        yield return entry;
                    }
                }
            }
        }

        public ControllerManifestEntry GetController(string controllerID)
        {
            // Returns null when no controller has that ID; if several share it, the first match
            // wins.
            return controllers.FirstOrDefault(entry => entry.ControllerID == controllerID);
        }

        public void AddOrModifyController(string controllerID, string catalogNumber, int firmwareMajorRevision, int firmwareMinorRevision)
        {
            var revision = new ControllerManifestEntry(controllerID, catalogNumber, firmwareMajorRevision, firmwareMinorRevision);
            controllers.ReplaceOrAdd(e => e.ControllerID == controllerID, revision);
        }

        internal bool EntryExists(ObjectManifestEntry entry)
        {
            var existing = objectManifestEntries.FirstOrDefault(e => e.ReferencesSameObjectAs(entry));
            return (existing != null);
        }

        internal void AddOrUpdateManifestEntry(ObjectManifestEntry entry)
        {
            objectManifestEntries.ReplaceOrAdd(e => e.ReferencesSameObjectAs(entry), entry);
        }

        internal void RemoveManifestEntry(ObjectManifestEntry entry)
        {
            // Removes every matching entry, not just the first; with no match the list is
            // unchanged.
            objectManifestEntries.RemoveAll(e => e.ReferencesSameObjectAs(entry));
        }
    }
}

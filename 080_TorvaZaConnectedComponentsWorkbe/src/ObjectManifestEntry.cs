using System;
using System.IO.Packaging;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;
using System.Xml.Serialization;

namespace TorvaZa.ConnectedComponentsWorkbench.InfoModelBase
{
  /// <summary>
  /// Manifest record that names one stored object by controller, class, type, type version and
  /// instance. Type and version are kept as strings so the XML serializer can save them.
  /// </summary>
  public class ObjectManifestEntry : IObjectManifestEntry
  {
    /// <summary>
    /// Protected constructor that supports default initialization and serializer usage
    /// </summary>
    protected ObjectManifestEntry()
    {
      IsCIPObject = false;
    }

    /// <summary>
    /// Global object constructor
    /// </summary>
    internal ObjectManifestEntry(string controllerID, object obj, Guid classID, Version typeVersion, int instanceID)
      : this()
    {
      // Only obj is checked here; a null controllerID is allowed and is written in the URI as
      // "Global__".
      Utility.VerifyParamNotNull(obj, "obj");
      ControllerID = controllerID;
      ClassID = classID;
      Type = obj.GetType();
      TypeVersion = null;

      // An explicit typeVersion wins. Otherwise the version comes from the object's type version
      // attribute, and without either the version stays null.
      if (typeVersion != null)
      {
        TypeVersion = typeVersion;
      }
      else
        if (TypeVersionAttributeUtils.GetTypeVersion(obj) != null)
        {
          TypeVersion = TypeVersionAttributeUtils.GetTypeVersion(obj);
        }

      InstanceID = instanceID;
      // Set from the runtime type rather than from which constructor was used, so a CIP object
      // passed to this constructor is still flagged.
      IsCIPObject = obj is ICIPConfigObject;
    }

    /// <summary>
    /// CIP Object constructor
    /// </summary>
    internal ObjectManifestEntry(string controllerID, ICIPConfigObject cipObj)
      : this()
    {
      Utility.VerifyParamNotNull(controllerID, "controllerID");
      Utility.VerifyParamNotNull(cipObj, "cipObj");

      ControllerID = controllerID;
      ClassID = cipObj.GetGuid();
      Type = cipObj.GetType();
      TypeVersion = TypeVersionAttributeUtils.GetTypeVersion(cipObj);
      InstanceID = cipObj.CIPInstance();
      IsCIPObject = true;
    }

    /// <summary>
    /// Controller identifier
    /// </summary>
    public string ControllerID { get; set; }

    /// <summary>
    /// Class identifier
    /// </summary>
    public Guid ClassID { get; set; }

    /// <summary>
    /// Backing field for the public type declared as a string to aid serialization
    /// By comparison you can serialize Guid, string, Version
    /// </summary>
    public string TypeName;
    
    private Type type;

    /// <summary>
    /// Runtime type of the object implied by the TypeName
    /// </summary>
    [XmlIgnore]
    public Type Type
    {
      get
      {
        // The type is resolved from TypeName only after deserialization and only once, then
        // cached. If no loaded assembly has the type, the result is null and the search runs again
        // on the next access.
        if (type == null && TypeName != null)
        {
          type = FindType(TypeName);
        }

        return type;
      }
      private set
      {
        type = value;
        // Throws if value is null; both constructors pass obj.GetType(), which is never null.
        TypeName = type.FullName;
      }
    }

    /// <summary>
    /// Backing field for the public string form of the Version to aid serialization
    /// </summary>
    public string typeVersion;

    /// <summary>
    /// Runtime Version of the type implied by the typeVersion
    /// </summary>
    [XmlIgnore]
    public Version TypeVersion
    {
      get
      {
        // Builds a new Version on every read. A malformed typeVersion string makes this getter
        // throw.
        return typeVersion == null ? null : new Version(typeVersion);
      }
      private set
      {
        typeVersion = value != null ? value.ToString() : null;
      }
    }

    /// <summary>
    /// Instance identifier
    /// </summary>
    public int InstanceID { get; set; }

    /// <summary>
    /// Identifies the stream types used for synchronizing the configuration
    /// </summary>
    public string StreamType { get; set; }

    /// <summary>
    /// Boolean tracking if the object is a CIP Object
    /// </summary>
    public bool IsCIPObject { get; set; }

    /// <summary>
    /// Compares two ObjectManifestEntries to check if they reference the same object.
    /// This means they have the same domain/controller, class, type version, and instance
    /// </summary>
    /// <param name="otherEntry"></param>
    /// <returns></returns>
    public bool ReferencesSameObjectAs(IObjectManifestEntry otherEntry)
    {
      Utility.VerifyParamNotNull(otherEntry, "otherEntry");
      // Version's == operator compares values, and two null versions count as equal. StreamType
      // and IsCIPObject take no part in the match.
      return (ControllerID == otherEntry.ControllerID) &&
             (ClassID == otherEntry.ClassID) &&
             (TypeVersion == otherEntry.TypeVersion) &&
             (InstanceID == otherEntry.InstanceID);
    }

    private static Type FindType(string typeName)
    {
      Type type = null;
      // Only assemblies already loaded into the AppDomain are searched, and the first one that
      // holds the name wins.
      foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
      {
        type = assembly.GetType(typeName, false);
        if (type != null)
        {
          break;
        }
      }

      return type;
    }
  }

  public static class ObjectManifestEntryExtensions
  {
    internal static Uri URI(this IObjectManifestEntry entry)
    {
      Utility.VerifyParamNotNull(entry, "entry");
      // Backslashes are used as the separator; the pack URI helper turns these into part segments.
      // The class Guid is preferred over the type name, and a null version is written as
      // "undefined", for example "Global__\\<guid>\\1.0\\3".
      var relativeUriString = string.Format("{0}\\{1}\\{2}\\{3}",
        entry.ControllerID ?? "Global__",
        entry.ClassID != Guid.Empty ? entry.ClassID.ToString() : entry.Type.Name,
        entry.TypeVersion != null ? entry.TypeVersion.ToString() : "undefined",
        entry.InstanceID);
      return PackUriHelper.CreatePartUri(new Uri(relativeUriString, UriKind.Relative));
    }
  }
}

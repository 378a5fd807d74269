/*
 * Extends TypeVersionException with the Guid of the configuration object whose version caused the
 * failure, and puts that Guid ahead of the base text in ToString.
 */
using System;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;

namespace TorvaZa.ConnectedComponentsWorkbench.InfoModelBase
{
  public class CCWTypeVersionException : TypeVersionException
  {
    /// <summary>
    /// This static Guid is exposed for callers; nothing in this class reads it.
    /// </summary>
    public static readonly Guid GUID_Manifest = new Guid("928CF420-58FA-4e35-AA98-013491DB1B40");

    public CCWTypeVersionException(Type type, Version version, Guid guidConfigObject)
      : base(type, version)
    {
      Version = version;
      this.Guid = guidConfigObject;
    }

    public override string ToString()
    {
      return string.Format("Project Version Incompatibility with Guid: {0}\n{1}", this.Guid.ToString(), base.ToString());
    }

    public Guid Guid { get; private set; }
    public Version Version { get; private set; }
  }
}

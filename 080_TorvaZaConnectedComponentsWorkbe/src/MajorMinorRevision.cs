using System;
using System.Linq;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;

namespace TorvaZa.ConnectedComponentsWorkbench.InfoModelBase
{
  /// <summary>
  /// Firmware or OS revision made of a major and a minor number, each an unsigned 16-bit value.
  /// </summary>
  public sealed class MajorMinorRevision {

    #region Public

    /// <summary>
    /// Compares two <see cref="MajorMinorRevision"/> firmware revision.
    /// </summary>
    /// <param name="lhs">Left hand side Collator.</param>
    /// <param name="rhs">Right hand side Collator.</param>
    /// <returns>
    /// <list type="bullet">
    /// <item><description>0 - if the firmware revisions are equivalient</description></item>
    /// <item><description>&lt;0 - Left hand value is major revision and minor revision of lhs is less than the minor revision of rhs</description></item>
    /// <item><description>&gt;0 - Left hand value is major revision and minor revision of lhs is greater than the minor revision of rhs</description></item>
    /// </list>
    /// </returns>
    public static int Compare(MajorMinorRevision lhs, MajorMinorRevision rhs)
    {
      // Calls Equals on lhs, so a null lhs throws NullReferenceException.
      if (lhs.Equals(rhs))
        return 0;
      // The major revision decides first and the minor only breaks ties. For example, 2.5 against
      // 3.1 gives -1, and 2.5 against 2.3 gives 2.
      return lhs.MajorRev != rhs.MajorRev ? lhs.MajorRev - rhs.MajorRev : lhs.MinorRev - rhs.MinorRev;
    }

    /// <summary>
    /// Construct a MajorMinorRevision from a version string
    /// </summary>
    /// <param name="version">
    /// The version.
    /// </param>
    /// <example>
    /// 2.0001 would be a version of 2, 001
    /// </example>
    public MajorMinorRevision(string version)
    {
      FromString(version);
    }

    /// <summary>
    /// Construct a MajorMinorRevision from a major and minor revision
    /// </summary>
    /// <param name="majorRev">The major revision</param>
    /// <param name="minorRev">The minor revision</param>
    public MajorMinorRevision(ushort majorRev, ushort minorRev)
    {
      MajorRev = majorRev;
      MinorRev = minorRev;
    }

    /// <summary>
    /// Format for display of MajorMinorRevision in the UI
    /// </summary>
    public string FWOSRevisionString
    {
      get 
      {
        // Pads the minor revision to three digits, so major 2 with minor 1 shows as "2.001".
        return string.Format(MajorMinorRevision.FWOSRevisionStandardFormat, MajorRev, MinorRev);
      }
    }

    /// <summary>
    /// Format string for FWOSRevisionString.
    /// </summary>
    public static string FWOSRevisionStandardFormat
    {
      get
      {
        return "{0:D}.{1:D3}";
      }
    }

    /// <summary>
    /// Returns a string representation of the version for CIP transmission.
    /// This may differ from the ToString method.
    /// </summary>
    /// <returns>The string for CIP transmission.</returns>
    public override string ToString()
    {
      // Unlike FWOSRevisionString, the minor revision is not padded here, so 2 and 1 give "2.1".
      return string.Format("{0:d}.{1:d}", MajorRev, MinorRev);
    }

    /// <summary>
    /// Detect MajorMinorRevision equality
    /// </summary>
    /// <param name="obj">MajorMinorRevision Object</param>
    /// <returns>True - if the firmware revisions are the same, otherwise false</returns>
    public override bool Equals(object obj)
    {
        MajorMinorRevision hasher = obj as MajorMinorRevision;
        return ((obj != null) && (hasher != null) && (MinorRev == hasher.MinorRev) && (MajorRev == hasher.MajorRev));
    }

    public override int GetHashCode()
    {
      Int32 hash = MinorRev;
      // Shifts the major revision left by 7 before mixing it in, so that 1.0 (hash 128) and 0.1
      // (hash 1) do not collide. Equal revisions always give equal hashes.
      hash ^= MajorRev << 7;

      return hash;
    }

    #endregion

    #region Private

    /// <summary>
    /// A null or empty string gives 0.0. Otherwise the text before the first dot becomes the major
    /// revision and the text after it becomes the minor. Anything after a second dot is ignored,
    /// and when there is no dot the minor is parsed from null.
    /// </summary>
    private void FromString(string version)
    {
      if (string.IsNullOrEmpty(version))
      {
        Init();
        return;
      }

      MajorRev = Utility.UInt16Parse(version.Split('.').ElementAtOrDefault(0));
      MinorRev = Utility.UInt16Parse(version.Split('.').ElementAtOrDefault(1));
    }

    private void Init()
    {
      MajorRev = 0;
      MinorRev = 0;
    }

#endregion

    #region Properties

    /// <summary>
    /// See <see cref="MinorRev"/>
    /// </summary>
    public ushort MajorRev { get; private set; }

    /// <summary>
    /// See <see cref="MajorRev"/>
    /// </summary>
    public ushort MinorRev { get; private set; }

    #endregion

  }

}

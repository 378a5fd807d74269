using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using BRIROTO.Cip.Basic;
using ElnoVan;

namespace BRIROTO.StdDrive.DSI.CommIo {
  /// <summary>
  /// This subclass defines the tags to be exposed to FenleRo.
  /// </summary>
  public class HsDsiCommIoTag {
    /// <summary>
    /// This is the *unique* name of the tag, as presented in FenleRo.  It must be
    /// unique and must follow the rules defined in CommIo specifications.
    /// </summary>
    public string Name { get; private set; }
    public bool IsPad { get; private set; }
    /// <summary>
    /// This is the data type of the tag to be created.
    /// </summary>
    public CipDataType TagType { get; private set; }

    public IList<string> BitNames { get; private set; }

    public HsDsiCommIoTag(string name, bool isPad, CipDataType tagType, IEnumerable<string> bitNames) {
      Name = name;
      IsPad = isPad;
      TagType = tagType;
      // Only the bit-string types carry bit names, and for them bitNames is required.
      switch (tagType) {
        case CipDataType.BYTE:
        case CipDataType.WORD:
        case CipDataType.DWORD:
        case CipDataType.LWORD:
          if(bitNames.IsNull()) throw new ArgumentNullException("bitNames");
          // The names are copied into a read-only list, so later changes to the caller's sequence
          // do not reach the tag.
          BitNames = new ReadOnlyCollection<string>(new List<string>(bitNames));
          break;
        default:
          // For other types, any bitNames passed in is ignored.
          BitNames = null;
          break;
      }
    }
  }
}

using System;
using System.Collections.Generic;
using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive.DPI.Config
{
  // Summary:
  //     Compares DpiConfigDataPieces by location. Used for sorting and equality determination.
  public class DpiConfigPartLocationComparer : Comparer<DpiConfigDataPiece>, IEqualityComparer<DpiConfigDataPiece>
  {
    // Summary:
    //     Compares the location value of the two objects.
    //
    // Parameters:
    //   x:
    //     The x DpiConfigDataPiece object to compare.
    //
    //   y:
    //     The y DpiConfigDataPiece object to compare.
    public override int Compare(DpiConfigDataPiece x, DpiConfigDataPiece y)
    { return x.Location.CompareTo(y.Location); }

    #region IEqualityComparer<DpiConfigDataPiece> Members
    // Summary:
    //     Compares the location value of the two objects.
    //
    // Parameters:
    //   x:
    //     The x DpiConfigDataPiece object to compare.
    //
    //   y:
    //     The y DpiConfigDataPiece object to compare.
    public bool Equals(DpiConfigDataPiece x, DpiConfigDataPiece y) { return Compare(x, y) == 0; }

    // Summary:
    //     Gets the hash code of the Location value.
    //
    // Parameters:
    //   obj:
    //     The source DpiConfigDataPiece object.
    public int GetHashCode(DpiConfigDataPiece obj) { return obj.Location.GetHashCode(); }
    #endregion
  }
}

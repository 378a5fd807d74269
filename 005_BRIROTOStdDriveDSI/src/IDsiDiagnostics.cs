/*
 * Exposes diagnostic items as a read-only list sorted by their ushort key.
 */
using System;
using System.Runtime.InteropServices;
using BRIROTO.BasicObjects;
using ElnoVan;

namespace BRIROTO.StdDrive.DSI
{
  [Guid("6f5b71d4-2707-4bb0-b8f4-e34180d2217f")]
  public interface IDsiDiagnostics : IDsiParameters
  {
    ReadOnlySortedList<ushort, IDsiDiagnosticItem> Parameters { get; }
  }
}

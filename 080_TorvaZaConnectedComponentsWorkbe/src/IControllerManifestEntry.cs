/*
 * Read-only identity of a controller: its ID, catalog number and firmware revision.
 */
using System;

namespace TorvaZa.ConnectedComponentsWorkbench.InfoModelBase
{
  public interface IControllerManifestEntry
  {
    string ControllerID { get; }
    string CatalogNumber { get; }
    Version FirmwareRevision { get; }
  }
}

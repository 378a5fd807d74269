/*
 * Supplies the GUIDs that attributes use to identify the package, its command set and its tool
 * window.
 */
using System;

namespace SELDALOR.GUI.Action
{
  public static class GuidList
  {
    public const string GuidActionPkgString = "39737f71-74c1-4935-87ed-614bfeb0e42b";
    public const string GuidActionCmdSetString = "6b42b238-e069-44a7-8505-699c9da4aad3";
    public const string GuidToolWindowPersistanceString = "c4c3bd91-043f-4e49-a853-2866e7c4b95b";

    /// <summary>
    /// Parsed once, for building the menu CommandID in Initialize.
    /// </summary>
    public static readonly Guid GuidActionCmdSet = new Guid(GuidActionCmdSetString);
  };
}

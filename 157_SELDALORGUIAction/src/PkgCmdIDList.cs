/*
 * Holds the command ID that, paired with the command set GUID, shows the tool window.
 */
using System;

namespace SELDALOR.GUI.Action
{
  public static class PkgCmdIDList
  {
    public const uint CmdidAction = 0x101;
  };
}

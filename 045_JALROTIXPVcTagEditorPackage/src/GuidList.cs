/*
 * Holds the package, command-set and tool-window GUID strings, and also parses the command-set
 * string into a Guid.
 */
using System;

namespace JALROTIX.PVcTagEditorPackage
{
    static class GuidList
    {
        public const string guidPVcTagEditorPackagePkgString  = "d2680cd4-ea08-43a9-a1f0-f4d627a23a8f";
        public const string guidPVcTagEditorPackageCmdSetString = "579176e6-c405-4449-9e3d-ee738792f224";
        /// <summary>
        /// OnShow and CloseToolWindow look up the tool-window frame by this value.
        /// </summary>
        public const string guidToolWindowPersistanceString = "93062c96-7134-4b7c-9314-d606df1c7052";

        public static readonly Guid guidPVcTagEditorPackageCmdSet = new Guid(guidPVcTagEditorPackageCmdSetString);
    };
}

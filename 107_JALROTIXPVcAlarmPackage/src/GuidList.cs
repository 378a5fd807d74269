/*
 * Holds the GUID strings used by the package's registration attributes, and parses the command-set
 * string once into a Guid for code that needs the struct.
 */
namespace JALROTIX.PVcAlarmPackage
{
    using System;

    static class GuidList
    {
        public const string guidPVcAlarmPackagePkgString = "0c3f6840-de57-4ac2-8712-11b5e65dd031";
        public const string guidPVcAlarmPackageCmdSetString = "40a2b159-5c62-4952-ab98-8713f13e6cf9";
        public const string guidToolWindowPersistanceString = "c8c27de8-de0f-40ca-b3ce-fd29cc240bd2";

        public static readonly Guid guidPVcAlarmPackageCmdSet = new Guid(guidPVcAlarmPackageCmdSetString);
    }
}

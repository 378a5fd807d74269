/*
 * Holds the GUID strings that register the package, its command set and the tool window, plus a
 * parsed Guid used to build command IDs.
 */
using System;

namespace SELDALOR.QuickStart
{
    static class GuidList
    {
        public const string guidSELDALOR_QuickStartPkgString = "b644d684-7f5a-4521-a14b-e50460d9e02b";
        public const string guidSELDALOR_QuickStartCmdSetString = "afad72fa-cb54-443f-8bd0-f829352005a3";
		public const string guidToolWindowPersistanceString = "bfce7296-c0f6-4bf9-90dc-7b2293d4d61a";

        public static readonly Guid guidSELDALOR_QuickStartCmdSet = new Guid(guidSELDALOR_QuickStartCmdSetString);
    };
}

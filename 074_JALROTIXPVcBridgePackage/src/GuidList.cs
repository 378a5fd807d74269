/*
 * Holds the package and command-set GUID values; the string constant and the Guid field for the
 * command set carry the same value.
 */
using System;

namespace JALROTIX.PVcBridgePackage
{
    static class GuidList
    {
        public const string guidPVcBridgePackagePkgString = "7a46c0dd-1b99-4da9-ab32-219964dbb73c";
        public const string guidPVcBridgePackageCmdSetString = "5846769d-16e1-4ab4-ad9b-69f5613f8808";

        public static readonly Guid guidPVcBridgePackageCmdSet = new Guid("5846769d-16e1-4ab4-ad9b-69f5613f8808");
    };
}

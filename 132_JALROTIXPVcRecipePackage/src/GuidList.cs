/*
 * GUID strings used to register the package and to key the tool window's persistence slot, plus
 * the command-set GUID parsed once into a Guid.
 */
using System;

namespace JALROTIX.PVcRecipePackage
{
    static class GuidList
    {
        public const string guidPVcRecipePackagePkgString = "444a4993-ec91-4a83-b632-eca30ea21729";
        public const string guidPVcRecipePackageCmdSetString = "9e292896-ec3c-4137-826b-a10783b73786";
        public const string guidToolWindowPersistanceString = "53717766-a383-49cb-ba25-861bf47f1d02";

        public static readonly Guid guidPVcRecipePackageCmdSet = new Guid(guidPVcRecipePackageCmdSetString);
    };
}

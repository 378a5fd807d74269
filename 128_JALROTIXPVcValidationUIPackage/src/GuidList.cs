/*
 * Holds the GUID strings for the package, its menu command set and the validation tool window.
 */
using System;

namespace JALROTIX.PVcValidationUIPackage
{
    static class GuidList
    {
        public const string guidPVcValidationUIPackagePkgString = "99f2e967-8edd-43ac-adec-91ddfbd04f8d";
        public const string guidPVcValidationUIPackageCmdSetString = "7bf4bb9c-402b-47b1-a187-0631e661204e";
        public const string guidToolWindowPersistanceString = "7185347e-46c5-4dad-99a7-e89da59a7e0c";

        /// <summary>
        /// The package pairs this parsed form with command ID 257 to register the
        /// show-validation-results menu command.
        /// </summary>
        public static readonly Guid guidPVcValidationUIPackageCmdSet = new Guid(guidPVcValidationUIPackageCmdSetString);
    };
}

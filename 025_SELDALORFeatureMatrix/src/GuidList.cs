// Guids.cs
using System;

namespace SELDALOR.FeatureMatrix
{
    /// <summary>
    /// Holds the GUIDs as const strings so they can be used in attribute arguments, such as the
    /// package's Guid attribute.
    /// </summary>
    static class GuidList
    {
        public const string guidSELDALOR_FeatureMatrixPkgString = "6f2dcb76-36b3-4adb-91b0-0658d0134ba3";
        public const string guidSELDALOR_FeatureMatrixCmdSetString = "e96565a7-c4ab-452f-a9bc-2850b39aa273";

        /// <summary>
        /// Built once from the constant above, so the command-set GUID is available as text and as
        /// a Guid.
        /// </summary>
        public static readonly Guid guidSELDALOR_FeatureMatrixCmdSet = new Guid(guidSELDALOR_FeatureMatrixCmdSetString);
     };
}

using System;
using System.Runtime.InteropServices;

using BRIROTO.BasicObjects;
using BRIROTO.StdDrive.DPI.Diagnostics;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI
{
    using BasicParameters;
    using Device;

    /// <summary>
    /// A fixed GUID keeps the COM identity of this interface stable, so it must not change.
    /// </summary>
    [Guid("8CC8F8D6-326F-416b-A441-9A1C7454E51A")]
    public interface IDpiDiagnosticClass : IDpiBasicParameters
    {
        /// <summary>
        /// The Diagnostic Items of this Diagnostic Class.
        /// 
        /// The key is the Diagnostic Item number.
        /// </summary>
        ReadOnlySortedList<ushort, IDpiDiagnosticInstance> Items
        {
            get;
        }
    }
}

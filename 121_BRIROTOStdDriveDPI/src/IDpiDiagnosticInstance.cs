/*
 * Declares a diagnostic item linked back to its owning diagnostic class, with both descriptors,
 * plus text and value interfaces; the text adds a kindred offline string.
 */
using BRIROTO.StdDrive.DPI.Diagnostics;
using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive.DPI
{
using BasicParameters;

    public interface IDpiDiagnosticInstance : IDpiBasicParameterItem
    {
        IDpiDiagnosticClass Owner { get; }
        DpiDiagnosticExtendedDescriptor ExtendedDescriptor { get; }
        DpiDiagnosticDescriptor Descriptor { get; }
    }

    public interface IDpiDiagnosticText : IDpiBasicParameterText
    {
        KindredData<string> OfflineValue { get; }
    }
    public interface IDpiDiagnosticValue :
        IDpiBasicParameterValue
    {
        IDpiDiagnosticInstance Owner { get; }
    }
}

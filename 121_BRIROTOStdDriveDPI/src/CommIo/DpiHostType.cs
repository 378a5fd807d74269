/*
 * Host value kinds 0–2: parameter value, reference or link.
 */
namespace BRIROTO.StdDrive.DPI.CommIo
{
    public enum DpiHostType
    {
        ParameterValue = 0,
        ParameterReference = 1,
        ParameterLink = 2,
    }
}

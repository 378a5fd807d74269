/*
 * Exposes a value's data usage, its real and integer forms, and display text for each.
 */
namespace BRIROTO.BasicObjects
{
    public interface IKindredHelper
    {
        DataUsage DataUsage { get; }

        double Value_Real { get; }
        string GetPrintedValue(double value);

        decimal Value_Integer { get; }
        string GetPrintedValue(decimal value);
    }
}

/*
 * Holds two ushort values, Value and Default, with no behavior of its own.
 */
namespace BRIROTO.StdDrive.DPI.Parameters
{
    public class LinkDefault
    {
        public ushort Value { get; set; }

        public ushort Default { get; set; }
    }
}

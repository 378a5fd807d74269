/*
 * Settable record that pairs a parameter's descriptor with its integer value, name, units,
 * minimum, maximum and default.
 */
namespace BRIROTO.StdDrive.DSI
{
    public class DsiOnlineFull
    {
        public DsiParameterDescriptor Descriptor { get; set; }
        public int Value { get; set; }
        public string Name { get; set; }
        public string Units { get; set; }
        public int Minimum { get; set; }
        public int Maximum { get; set; }
        public int Default { get; set; }
    }
}

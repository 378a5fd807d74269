/*
 * Settable pair of definitions for a feedback value and a reference value, each with a descriptor,
 * units and unsigned 16-bit minimum, maximum and default; only the reference has a preload.
 */
using ElnoVan;

namespace BRIROTO.StdDrive.DSI
{
    public class DsiRefFdbkDefinitionData
    {
        public DsiParameterDescriptor FeedbackDescriptor { get; set; }
        public string FeedbackUnits { get; set; }
        public ushort FeedbackMinimum { get; set; }
        public ushort FeedbackMaximum { get; set; }
        public ushort FeedbackDefault { get; set; }

        public DsiParameterDescriptor ReferenceDescriptor { get; set; }
        public string ReferenceUnits { get; set; }
        public ushort ReferenceMinimum { get; set; }
        public ushort ReferenceMaximum { get; set; }
        public ushort ReferenceDefault { get; set; }
        public ushort ReferencePreload { get; set; }
    }
}

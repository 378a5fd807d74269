/*
 * Groups the compare tab pages for one Port value with the header and connection strings of its
 * source and target sides.
 */
using System.Collections.Generic;

namespace BRIROTO.GUI.Compare {
    public class PortData {
        public byte Port { get; set; }
        public List<CompareTabPage> TabPages { get; set; }
        public string SourceHeader { get; set; }
        public string SourceConnection { get; set; }
        public string TargetHeader { get; set; }
        public string TargetConnection { get; set; }
    }
}

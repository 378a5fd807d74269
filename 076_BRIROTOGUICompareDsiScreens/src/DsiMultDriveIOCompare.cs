using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using BRIROTO.DataModel;
using BRIROTO.GUI.Utilities;
using BRIROTO.StdDrive.DSI;

namespace BRIROTO.GUI.Compare.DsiScreens
{
    /// <summary>
    /// The I/O (datalink) compare of a multi-drive DSI node: one <see cref="DsiIOCompare"/> for each port of the
    /// source node that holds comm I/O data, against the matching port of the target node (or its defaults).
    /// </summary>
    public class DsiMultDriveIOCompare : UserControl, IDsiIoCompare
    {
        readonly FlowLayoutPanel m_panel = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, WrapContents = false, AutoScroll = true };
        readonly List<DsiIOCompare> m_compares = new List<DsiIOCompare>();

        public DsiMultDriveIOCompare()
        {
            PrintTasks = new SortedList<ushort, PrintTask>();
            Controls.Add(m_panel);
        }

        public SortedList<ushort, PrintTask> PrintTasks { get; private set; }

        public bool ContainsDifferences
        {
            get { return m_compares.Any(c => c.ContainsDifferences); }
        }

        public bool ContainsModeDifferences
        {
            get { return m_compares.Any(c => c.ContainsModeDifferences); }
        }

        public void ChangeSourceTargetHeaders(string sourceText, string targetText)
        {
            foreach (DsiIOCompare compare in m_compares)
                compare.ChangeSourceTargetHeaders(sourceText, targetText);
        }

        /// <summary>
        /// Builds the compare of every drive's comm I/O data; false when no port of the source holds any, or,
        /// unless createWithoutDifferences, when no port differs.
        /// </summary>
        public static bool TryCreateCompare(IDsiNode source, IDsiNode target, bool compareToDefaults, bool createWithoutDifferences, ref DsiMultDriveIOCompare compare)
        {
            var created = new DsiMultDriveIOCompare();
            ushort task = 1;
            foreach (KeyValuePair<byte, Module> port in source.Ports)
            {
                Module targetPort = null;
                if (!compareToDefaults)
                {
                    int match = source.GetMatchingPortInOtherNode(target, port.Key);
                    if (match == -1)
                        continue;
                    targetPort = target.GetPort(match);
                }
                DsiIOCompare io;
                if (!DsiIOCompare.TryCreateIOCompare(port.Value, targetPort, compareToDefaults, out io))
                    continue;
                io.Width = 520;
                io.Height = 240;
                created.m_compares.Add(io);
                created.m_panel.Controls.Add(new Label { AutoSize = true, Text = port.Key.ToString() });
                created.m_panel.Controls.Add(io);
                foreach (PrintTask printTask in io.PrintTasks.Values)
                    created.PrintTasks.Add(task++, printTask);
            }
            if (created.m_compares.Count == 0 || !(createWithoutDifferences || created.ContainsDifferences))
            {
                created.Dispose();
                return false;
            }
            compare = created;
            return true;
        }
    }
}

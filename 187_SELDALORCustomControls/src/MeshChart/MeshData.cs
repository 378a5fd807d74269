using System.Collections.Generic;

namespace SELDALOR.CustomControls.MeshChart
{
    /// <summary>
    /// A cell of a mesh chart, by column (X) and row (Y).
    /// </summary>
    public class MeshPoint
    {
        public int X { get; set; }

        public int Y { get; set; }
    }

    /// <summary>
    /// What a mesh chart draws: the row and column captions, the unit of the columns, the marked
    /// cells, and how many columns make one shaded band.
    /// </summary>
    public class MeshData
    {
        public MeshData()
        {
            XaxisMarks = new List<string>();
            YaxisMarks = new List<string>();
            Points = new List<MeshPoint>();
        }

        public List<string> XaxisMarks { get; private set; }

        public List<string> YaxisMarks { get; private set; }

        public string XaxisUnitMark { get; set; }

        public List<MeshPoint> Points { get; private set; }

        public int ColumnAlternationCount { get; set; }
    }
}

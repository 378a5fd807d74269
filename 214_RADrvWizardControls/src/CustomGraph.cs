using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace RADrvWizardControls
{
    /// <summary>Draws lines and curves over an X/Y range, with the axes through zero.</summary>
    public class CustomGraph : Control
    {
        const int Samples = 100;

        public delegate double EquationLineFunction(double x);

        class Line
        {
            public string Name, Label;
            public List<PointF[]> Segments = new List<PointF[]>();
            public Pen Pen;
        }

        readonly List<Line> lines = new List<Line>();
        bool showGraph = true;

        public CustomGraph()
        {
            // Double buffering avoids flicker, and ResizeRedraw repaints on every resize. Range,
            // colour and label setters do not invalidate; they show at the next paint.
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw, true);
        }

        public bool ShowGraph { get => showGraph; set { showGraph = value; Invalidate(); } }
        public bool ShowAxisNumbers { get; set; }
        public Color XAxisColor { get; set; } = Color.Black;
        public Color YAxisColor { get; set; } = Color.Black;
        public double XAxisRangeToZero { get; set; } = -10;
        public double XAxisRangeZeroTo { get; set; } = 10;
        public double YAxisRangeToZero { get; set; } = -10;
        public double YAxisRangeZeroTo { get; set; } = 10;
        public string XAxisLabel { get; set; } = "";
        public string YAxisLabel { get; set; } = "";

        public void ClearGraph()
        {
            lines.Clear();
            Invalidate();
        }

        public void AddVerticalLine(string name, double x, double yFrom, double yTo, string label, Pen pen)
        {
            var line = new Line { Name = name, Label = label, Pen = pen };
            line.Segments.Add(new[] { new PointF((float)x, (float)yFrom), new PointF((float)x, (float)yTo) });
            lines.Add(line);
            Invalidate();
        }

        /// <summary>Adds the curve y = function(x) from x1 to x2; points where it gives NaN are left out.</summary>
        public void AddEquationLine(string name, double x1, double x2, EquationLineFunction function, Pen pen)
        {
            var line = new Line { Name = name, Label = "", Pen = pen };
            var segment = new List<PointF>();
            for (int i = 0; i <= Samples; i++)
            {
                // Samples + 1 evenly spaced points, both ends included. For example, 0 to 10 is
                // sampled every 0.1.
                double x = x1 + (x2 - x1) * i / Samples, y = function(x);
                if (double.IsNaN(y) || double.IsInfinity(y))
                {
                    // NaN or infinity splits the curve into separate runs. A run of a single point
                    // is dropped because DrawLines needs at least two points.
                    if (segment.Count > 1) line.Segments.Add(segment.ToArray());
                    segment.Clear();
                    continue;
                }
                segment.Add(new PointF((float)x, (float)y));
            }
            // Keeps the last run, which no invalid point closed.
            if (segment.Count > 1) line.Segments.Add(segment.ToArray());
            lines.Add(line);
            Invalidate();
        }

        PointF Map(double x, double y, RectangleF area)
        {
            double xSpan = XAxisRangeZeroTo - XAxisRangeToZero, ySpan = YAxisRangeZeroTo - YAxisRangeToZero;
            // A zero-width range is treated as 1 to avoid dividing by zero.
            if (xSpan == 0) xSpan = 1;
            if (ySpan == 0) ySpan = 1;
            // Screen Y grows downward, so y is measured up from the bottom. With the range -10 to
            // 10 and a width of 200, x = 0 maps to Left + 100.
            return new PointF(area.Left + (float)((x - XAxisRangeToZero) / xSpan * area.Width),
                area.Bottom - (float)((y - YAxisRangeToZero) / ySpan * area.Height));
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (!showGraph) return;
            var g = e.Graphics;
            // This leaves 30 px on the left for numbers and 30 px below for labels. Math.Max keeps
            // the area at least 1 px on tiny controls.
            var area = new RectangleF(30, 10, Math.Max(1, Width - 40), Math.Max(1, Height - 40));
            // The axes cross at zero clamped into the range. For the range 2 to 8 the axis sits at
            // 2, and for -8 to -2 it sits at -2.
            double x0 = Math.Min(Math.Max(0, XAxisRangeToZero), XAxisRangeZeroTo), y0 = Math.Min(Math.Max(0, YAxisRangeToZero), YAxisRangeZeroTo);
            using (var xPen = new Pen(XAxisColor))
                g.DrawLine(xPen, Map(XAxisRangeToZero, y0, area), Map(XAxisRangeZeroTo, y0, area));
            using (var yPen = new Pen(YAxisColor))
                g.DrawLine(yPen, Map(x0, YAxisRangeToZero, area), Map(x0, YAxisRangeZeroTo, area));
            using (var brush = new SolidBrush(ForeColor))
            {
                if (ShowAxisNumbers)
                {
                    g.DrawString(XAxisRangeToZero.ToString("G4"), Font, brush, area.Left, area.Bottom + 2);
                    g.DrawString(XAxisRangeZeroTo.ToString("G4"), Font, brush, area.Right - 30, area.Bottom + 2);
                    g.DrawString(YAxisRangeZeroTo.ToString("G4"), Font, brush, 0, area.Top);
                    g.DrawString(YAxisRangeToZero.ToString("G4"), Font, brush, 0, area.Bottom - 12);
                }
                g.DrawString(XAxisLabel, Font, brush, area.Left + area.Width / 2, area.Bottom + 14);
                g.DrawString(YAxisLabel, Font, brush, 0, area.Top + area.Height / 2);
                foreach (var line in lines)
                    foreach (var segment in line.Segments)
                    {
                        var points = Array.ConvertAll(segment, p => Map(p.X, p.Y, area));
                        // The pens belong to the caller and are not disposed here.
                        g.DrawLines(line.Pen, points);
                        // The label is drawn at the first point of every segment.
                        if (!string.IsNullOrEmpty(line.Label)) g.DrawString(line.Label, Font, brush, points[0]);
                    }
            }
        }
    }
}

/*
 * Holds one laid-out page as lists of filled rectangles, outlined rectangles and positioned
 * strings, plus the header, time and font that PrintManager draws around it, and replays them onto
 * a Graphics.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace BRIROTO.GUI.Utilities
{
    class PrintPage
    {
        public PrintPage()
        {
            this.FillRectangles = new List<Rectangle>();
            this.PrintRectangles = new List<Rectangle>();
            this.PrintStrings = new List<PrintString>();
            this.PrintFont = new Font(FontFamily.GenericSansSerif, 10);
        }

        public Rectangle MarginBounds { get; set; }

        public int Y { get; set; }

        public String Header { get; set; }

        public String SuggestedHeader { get; set; }

        public String PrintTime { get; set; }

        public Font PrintFont { get; set; }

        public List<Rectangle> FillRectangles { get; set; }

        public List<Rectangle> PrintRectangles { get; set; }

        public List<PrintString> PrintStrings { get; set; }

        /// <summary>
        /// Draws in a fixed order: light-gray fills first, then black outlines, then text, so no
        /// fill covers an outline or a string.
        /// </summary>
        public void Print(Graphics g)
        {
            foreach (Rectangle fillRectangle in FillRectangles)
            {
                g.FillRectangle(new SolidBrush((Color.LightGray)), fillRectangle);
            }
            foreach (Rectangle printRectangle in PrintRectangles)
            {
                g.DrawRectangle(new Pen(Color.Black), printRectangle);
            }
            foreach (PrintString printString in PrintStrings)
            {
                g.DrawString(printString.Text, printString.Font,
                    printString.Brush, printString.RectangleF, printString.StringFormat);
            }
        }
    }

    /// <summary>
    /// Describes one string for DrawString's rectangle overload, which lays the text out inside
    /// RectangleF according to StringFormat.
    /// </summary>
    public class PrintString
    {
        public String Text { get; set; }
        public Font Font { get; set; }
        public Brush Brush { get; set; }
        public RectangleF RectangleF { get; set; }
        public StringFormat StringFormat { get; set; }
    }
}

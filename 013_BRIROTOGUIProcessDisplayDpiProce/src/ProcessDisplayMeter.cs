using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace BRIROTO.GUI.ProcessDisplay.DpiProcessDisplay
{
    /// <summary>
    /// Draws one process display slot as a bar meter: the parameter name, the custom text, a bar
    /// filled from the minimum to the value, and the value with the scaled limits.
    /// </summary>
    public class ProcessDisplayMeter : UserControl, IProcessDisplay
    {
        private float m_minValue;
        private float m_maxValue;
        private float m_value;
        private string m_customText = string.Empty;
        private string m_parameterName = string.Empty;

        public ProcessDisplayMeter()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
            BackColor = Color.White;
        }

        #region IProcessDisplay Members

        public float MinValue { set { m_minValue = value; Invalidate(); } }

        public float MaxValue { set { m_maxValue = value; Invalidate(); } }

        public float Value { set { m_value = value; Invalidate(); } }

        public string CustomText { set { m_customText = value ?? string.Empty; Invalidate(); } }

        public string ParameterName { set { m_parameterName = value ?? string.Empty; Invalidate(); } }

        #endregion

        /// <summary>
        /// Share of the bar filled by the value, 0 to 1; a value outside the limits fills the bar
        /// to the nearer end.
        /// </summary>
        internal float FillFraction
        {
            get
            {
                float range = m_maxValue - m_minValue;
                if (range <= 0) return 0;
                return Math.Max(0, Math.Min(1, (m_value - m_minValue) / range));
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            int line = Font.Height;
            using (Brush text = new SolidBrush(ForeColor))
            {
                g.DrawString(m_parameterName, Font, text, 2, 2);
                g.DrawString(m_customText, Font, text, 2, 2 + line);

                Rectangle bar = new Rectangle(2, 4 + 2 * line, Math.Max(0, Width - 5), line);
                g.FillRectangle(Brushes.Green, bar.X, bar.Y, (int)(bar.Width * FillFraction), bar.Height);
                g.DrawRectangle(SystemPens.ControlDark, bar);

                int y = bar.Bottom + 2;
                g.DrawString(m_minValue.ToString("F2", CultureInfo.CurrentCulture), Font, text, 2, y);
                string max = m_maxValue.ToString("F2", CultureInfo.CurrentCulture);
                g.DrawString(max, Font, text, Width - 3 - g.MeasureString(max, Font).Width, y);
                string value = m_value.ToString("F2", CultureInfo.CurrentCulture);
                g.DrawString(value, Font, text, (Width - g.MeasureString(value, Font).Width) / 2, y);
            }
        }
    }
}

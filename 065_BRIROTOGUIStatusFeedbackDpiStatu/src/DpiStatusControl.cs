using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using ElnoVan;

namespace BRIROTO.GUI.StatusFeedback.DpiStatusFeedback
{
    /// <summary>
    /// This is draws the status bits of a bitfield. It is used instead of putting multiple windows controls on the view
    /// so that it can be scrolled as a group
    /// </summary>
    public class DpiStatusControl : Control
    {
        /// <summary>
        /// Lines the text up on the left and centres it vertically next to the indicators.
        /// </summary>
        StringFormat m_stringFormat = new StringFormat(StringFormat.GenericDefault);
        UInt32 m_statusValue = 0;
        IList<String> m_statusTextArray = null;
        private System.ComponentModel.IContainer components;

        #region public members
        /// <summary>
        /// construct
        /// </summary>
        public DpiStatusControl()
        {
            InitializeComponent();

            //setup some items
            m_stringFormat.Alignment = StringAlignment.Near;
            m_stringFormat.LineAlignment = StringAlignment.Center;
        }

        /// <summary>
        /// Get the width this control should be in order to display all of its own text.
        /// This can be used to set the width of all panels to be the same as the widest one.
        /// </summary>
        public float DesiredWidth
        {
            get
            {
                float ret = 0;
                using (var gx = CreateGraphics())
                {
                    foreach (var stat in m_statusTextArray)
                    {
                        // Each text gets "= " prepended again here. Room is left for one indicator
                        // per mask bit plus 1.5 font heights. For example, with a 3-bit mask and a
                        // 13 px font this adds 4.5 × 13 = 58.5 px to the text width. Set
                        // StatusTextArray first, or the loop meets a null list.
                        ret = Math.Max(ret, gx.MeasureString("= " + stat, Font, 1000, StringFormat.GenericTypographic).Width + (1.5f + Math2.GetNumberOfBitsSet(StatusMask)) * Font.Height);
                    }
                }
                return ret;
            }
        }

        /// <summary>
        /// Array of texts corresponding to the bits in the StatusMask
        /// the length of this array should equal the number of bits set in the StatusMask
        /// </summary>
        public IList<String> StatusTextArray
        {
            private get { return m_statusTextArray; }
            set
            {
                m_statusTextArray = value;
                // Changes the caller's list in place; a fixed-size array is fine because only
                // elements are replaced.
                for (int i = 0; i < m_statusTextArray.Count; ++i)
                    m_statusTextArray[i] = "= " + m_statusTextArray[i];
            }
        }

        /// <summary>
        /// bits set represent status, 
        /// should be same length as the array of strings (StatusTextArray)
        /// </summary>
        public UInt32 StatusValue
        {
            private get { return m_statusValue; }
            set
            {
                m_statusValue = value;
                // Only marks the control for repaint; the LEDs and text change on the next paint.
                Invalidate();
            }
        }

        /// <summary>
        /// one bit is set for every item in the
        /// Should not have to deal with endianness because control platform will
        /// probably always be LSB.
        /// </summary>
        public UInt32 StatusMask
        {
            get;
            set;
        }

        #endregion

        #region private members

        protected override Size DefaultSize => new Size(100, Font.Height);

        protected override Padding DefaultPadding => new Padding(0);

        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);
            pe.Graphics.Clear(BackColor);

            // Bits outside the mask are dropped before both the LEDs and the text index use them.
            uint bitsToDisplay = StatusValue & StatusMask;
            int xoffset = 0;
            string text = string.Empty;
            // Goes from the most significant bit down, so higher bits are drawn further left. Only
            // masked bits take up an indicator slot.
            for (int i = 31; i >= 0; --i)
            {
                uint bitmask = 1U << i;
                if ((StatusMask & bitmask) != 0)
                {
                    if ((bitsToDisplay & bitmask) != 0)
                        pe.Graphics.DrawImage(Properties.Resources.LED_Green, ClientRectangle.Left + xoffset, ClientRectangle.Top, Font.Height, Font.Height);
                    else
                        pe.Graphics.DrawImage(Properties.Resources.LED_Off, ClientRectangle.Left + xoffset, ClientRectangle.Top, Font.Height, Font.Height);

                    xoffset += Font.Height;
                }
            }
            using (Brush brush = new SolidBrush(ForeColor))
            {
                // The masked field, shifted down to bit 0, picks the text. For example, mask 0x30
                // with value 0x20 gives index 2. A contiguous mask needs 2^n texts to cover every
                // value.
                var txtIdx = (int)(bitsToDisplay >> Math2.LeastSignificantBitSet(StatusMask));
                // An index past the end of the list leaves the text empty instead of throwing.
                if (StatusTextArray.Count > txtIdx)
                {
                    text = StatusTextArray[txtIdx];
                }
                pe.Graphics.DrawString(text, Font, brush,
                    new RectangleF(ClientRectangle.Left + xoffset, ClientRectangle.Top, ClientRectangle.Width - xoffset, ClientRectangle.Height),
                    m_stringFormat);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            if (disposing)
                m_stringFormat.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DpiStatusControl));
            this.SuspendLayout();
            // 
            // DpiStatusControl
            // 
            resources.ApplyResources(this, "$this");
            this.ResumeLayout(false);
        }
        #endregion
    }
}

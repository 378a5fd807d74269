/*
 * Supplies custom tool strip colors by overriding properties of the WinForms
 * ProfessionalColorTable so that each one returns a public field. Callers construct the table,
 * assign the fields, and then hand the table to a renderer, which reads the overridden properties
 * when it paints. Any property not overridden here keeps the base table's system-derived color.
 */
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace BRIROTO.GUI.MainPage.MainPage
{
    public class Gradient : ProfessionalColorTable
    {
        public Color m_ToolStripBorder;
        /// <summary>
        /// The fields are public and mutable, and each getter reads its field at call time, so a
        /// change made after the table is in use shows on the next repaint.
        /// </summary>
        public Color m_GripLight;
        public Color m_GripDark;
        public Color m_ToolStripGradientBegin;
        public Color m_ToolStripGradientMiddle;
        public Color m_ToolStripGradientEnd;
        public Color m_ToolStripContentPanelGradientBegin;
        public Color m_ToolStripContentPanelGradientEnd;
        public Color m_OverflowButtonGradientBegin;
        public Color m_OverflowButtonGradientMiddle;
        public Color m_OverflowButtonGradientEnd;
        public Color m_ButtonSelectedHighlight;
        public Color m_ButtonSelectedHighlightBorder;
        
        /// <summary>
        /// The constructor sets nothing, so every field starts as default(Color), which is
        /// Color.Empty, until a caller assigns it.
        /// </summary>
        public Gradient()
        {
        }

        public override Color ToolStripBorder
        {
            [DebuggerStepThrough]
            get { return this.m_ToolStripGradientEnd; }
        }

        public override Color GripLight
        {
            // DebuggerStepThrough makes the debugger step over these one-line getters instead of
            // stopping inside each of them.
            [DebuggerStepThrough]
            get { return this.m_GripLight; }
        }

        public override Color GripDark
        {
            [DebuggerStepThrough]
            get { return this.m_GripDark; }
        }

        /// <summary>
        /// Begin, Middle and End together give the three stops of the tool strip background
        /// gradient.
        /// </summary>
        public override Color ToolStripGradientBegin
        {
            [DebuggerStepThrough]
            get { return this.m_ToolStripGradientBegin; }
        }

        public override Color ToolStripGradientMiddle
        {
            [DebuggerStepThrough]
            get { return this.m_ToolStripGradientMiddle; }
        }

        public override Color ToolStripGradientEnd
        {
            [DebuggerStepThrough]
            get { return this.m_ToolStripGradientEnd; }
        }

        public override Color ToolStripContentPanelGradientBegin
        {
            [DebuggerStepThrough]
            get { return this.m_ToolStripContentPanelGradientBegin; }
        }

        public override Color ToolStripContentPanelGradientEnd
        {
            [DebuggerStepThrough]
            get { return this.m_ToolStripContentPanelGradientEnd; }
        }

        /// <summary>
        /// These three properties give the overflow button its own gradient stops, separate from
        /// the strip's.
        /// </summary>
        public override Color OverflowButtonGradientBegin
        {
            [DebuggerStepThrough]
            get { return this.m_OverflowButtonGradientBegin; }
        }

        public override Color OverflowButtonGradientMiddle
        {
            [DebuggerStepThrough]
            get { return this.m_OverflowButtonGradientMiddle; }
        }

        public override Color OverflowButtonGradientEnd
        {
            [DebuggerStepThrough]
            get { return this.m_OverflowButtonGradientEnd; }
        }

        public override Color ButtonSelectedHighlight
        {
            [DebuggerStepThrough]
            get { return this.m_ButtonSelectedHighlight; }
        }
        /// <summary>
        /// This property and ButtonSelectedHighlight are both read from their fields, so each must
        /// be set for a selected button to show the custom fill and border.
        /// </summary>
        public override Color ButtonSelectedHighlightBorder
        {
            [DebuggerStepThrough]
            get { return this.m_ButtonSelectedHighlightBorder; }
        }
    }
}

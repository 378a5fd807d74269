using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Windows.Forms.Design;
using System.Windows.Forms.VisualStyles;
using System.Diagnostics.CodeAnalysis;

namespace SELDALOR.CatalogPackage
{
    /// <summary>
    /// CatalogPanel class as a panel that can be opened and closed, providing a more word-processor-like
    /// explorer bar panel that is seen in the ZalveLia catalog tool box window.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "CCW", Justification = "CCW is an acronym, compound of initials of the name of a product.")]
    [SuppressMessage("UsageRules", "CA1805:DoNotInitializeUnnecessarily", Justification = "Some hackish primitive type assignments to gradient colors for initializing CatalogPanel.")]
    public class CatalogPanel :
        Panel
    {
        /// <summary>
        /// This stays null unless designer code adds components; the check in Dispose depends on
        /// that.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Defaults follow the system caption gradient colours until a caller sets them.
        /// </summary>
        private Color m_PanelStartColor = SystemColors.GradientInactiveCaption;
        private Color m_PanelEndColor = SystemColors.GradientInactiveCaption;
        private Color m_PanelAccentColor = SystemColors.GradientInactiveCaption;
        private Color m_PanelAccentBorderColor = SystemColors.GradientActiveCaption;
        private string m_Title = "";
        /// <summary>
        /// A new panel starts closed.
        /// </summary>
        private bool m_Open;

        /// <summary>
        /// Constructor for the class.
        /// </summary>
        public CatalogPanel()
        {
            // InitializeComponent hooks the Paint handler; without it the panel draws as a plain
            // Panel.
            InitializeComponent();
        }

        /// <summary>
        /// Constructor for the class that takes the component container as its argument.
        /// </summary>
        /// <param name="container">Container interface pointer, as a role indicator.</param>
        public CatalogPanel(IContainer container)
        {
            ///
            /// Required for Windows.Forms Class Composition Designer support
            ///
            container.Add(this);

            // The container must not be null, and the panel is added to it before the Paint
            // handler is hooked.
            InitializeComponent();
        }

        /// <summary>
        /// A property handler for the PanelStartColor property
        /// </summary>
        public Color PanelStartColor
        {
            get
            {
                return m_PanelStartColor;
            }

            set
            {
                // None of the setters repaint, so a change shows only on the next paint.
                m_PanelStartColor = value;
            }
        }

        /// <summary>
        /// A property handler for the PanelEndColor property
        /// </summary>
        public Color PanelEndColor
        {
            get
            {
                return m_PanelEndColor;
            }

            set
            {
                m_PanelEndColor = value;
            }
        }

        /// <summary>
        /// A property handler for the PanelAccentColor property
        /// </summary>
        public Color PanelAccentColor
        {
            get
            {
                return m_PanelAccentColor;
            }

            set
            {
                m_PanelAccentColor = value;
            }
        }

        /// <summary>
        /// A property handler for the PanelAccentBorderColor property
        /// </summary>
        public Color PanelAccentBorderColor
        {
            get
            {
                return m_PanelAccentBorderColor;
            }

            set
            {
                m_PanelAccentBorderColor = value;
            }
        }

        /// <summary>
        /// A property handler for the Open property, indicating whether this CatalogPanel
        /// is open or not.
        /// </summary>
        public bool Open
        {
            get
            {
                return m_Open;
            }

            set
            {
                // Changing Open does not invalidate; the fill and glyph switch only when the panel
                // is next painted.
                m_Open = value;
            }
        }

        /// <summary>
        /// A localizable (via inheritance from System.Windows.Forms.Control) property handler
        /// for the Title property, indicating this CatalogPanel's current title.
        /// </summary>
        [Localizable(true)]
        [SuppressMessage("Microsoft.Design", "CA1811:AvoidUncalledPrivateCode", Justification = "Handler for custom properties (not designer-driven) that may not be used yet, but will be needed in the future.")]
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "double", Justification = "Correct syntax is that used here, explicit assignment of decimal type presents Microsoft.Dev10 with parse problems.")]
        public string Title
        {
            get
            {
                return m_Title;
            }

            set
            {
                m_Title = value;
            }
        }

        #region Overridden Members
        /// <summary>
        /// A Paint event handler for CatalogPanel.  It renders the glyph differently depending on
        /// whether Visual Studio visual styles / themes are in use or not.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2208:InstantiateArgumentExceptionsCorrectly", MessageId = "System.ArgumentOutOfRangeException.#ctor(System.String,System.Object,System.String)", Justification = "Invalid argument index / position.")]
        [SuppressMessage("Microsoft.Usage", "CA2208:InstantiateArgumentExceptionsCorrectly", MessageId = "System.ArgumentOutOfRangeException.#ctor(System.String,System.String)", Justification = "Invalid argument index / position.")]
        private void CatalogPanel_Paint(object sender, PaintEventArgs e)
        {
            // The rectangle starts at the origin, so rectClient.X and Y are always zero below.
            Rectangle rectClient = new Rectangle(0, 0, this.ClientSize.Width, this.ClientSize.Height);

            if (m_Open)
            {
                // Fill the entire rectangle with the accent color.
                SolidBrush brush = new SolidBrush(m_PanelAccentColor);
                e.Graphics.FillRectangle(brush, rectClient);

                // Add the border.
                Pen borderPen = new Pen(m_PanelAccentBorderColor, 1);
                // DrawRectangle covers width+1 by height+1 pixels, hence the narrower, shorter
                // box. On a 200×30 client the outline covers x 0–199 and y 1–29.
                e.Graphics.DrawRectangle(
                    borderPen,
                    new Rectangle(rectClient.X, rectClient.Y + 1, rectClient.Width - 1, rectClient.Height - 2));
            }
            else if (rectClient.Width > 0 && rectClient.Height > 0)
            {
                // Refer to GradientBrush for information about gradient angles.
                LinearGradientBrush fillBrush = new LinearGradientBrush(rectClient, m_PanelEndColor, m_PanelStartColor, 270);
                // With angle 270 the gradient runs upward, with PanelEndColor at the bottom edge
                // and PanelStartColor at the top.
                e.Graphics.FillRectangle(fillBrush, rectClient);
            }

            // Initialize variables that are used to render the plus/minus sign.
            int plusMinusSignLeft = 10; // left margin.
            // The glyph size scales with DPI relative to 96; for example, at 144 DPI it is 10 ×
            // 144 / 96 = 15 pixels. The left margin of 10 does not scale.
            int plusMinusSignWidth = (int)(10F * e.Graphics.DpiX / 96F);
            int plusMinusSignHeight = (int)(10F * e.Graphics.DpiY / 96F);

            // Render the closed/open glyph.
            if (Application.RenderWithVisualStyles)
            {
                // Use visual styles to render the plus/minus sign.
                VisualStyleRenderer openRenderer = new VisualStyleRenderer(VisualStyleElement.TreeView.Glyph.Opened);
                VisualStyleRenderer closedRenderer = new VisualStyleRenderer(VisualStyleElement.TreeView.Glyph.Closed);

                if (m_Open)
                {
                    // The glyph is centred vertically on Height alone. For example, a height of 30
                    // at 96 DPI gives a top of (30 − 10) / 2 = 10.
                    openRenderer.DrawBackground(e.Graphics, new Rectangle(rectClient.X + plusMinusSignLeft, (rectClient.Height - plusMinusSignHeight) / 2, plusMinusSignWidth, plusMinusSignHeight));
                }
                else
                {
                    closedRenderer.DrawBackground(e.Graphics, new Rectangle(rectClient.X + plusMinusSignLeft, (rectClient.Height - plusMinusSignHeight) / 2, plusMinusSignWidth, plusMinusSignHeight));
                }
            }
            else
            {
                // Render the glyph without visual styles.
                int size = 8;
                // Without visual styles the glyph is a fixed 8-pixel box that ignores DPI.
                int x = rectClient.X + plusMinusSignLeft;
                // The box is centred vertically; for example, a height of 30 gives y = 15 − 4 =
                // 11.
                int y = rectClient.Y + (rectClient.Height / 2) - (size / 2);

                e.Graphics.DrawRectangle(new Pen(SystemBrushes.ControlDark), x, y, size, size);
                // The white fill sits one pixel inside the outline, so the border stays visible.
                e.Graphics.FillRectangle(new SolidBrush(Color.White), x + 1, y + 1, size - 1, size - 1);
                // The minus bar runs from x+2 to x+6 at the box's middle row.
                e.Graphics.DrawLine(new Pen(new SolidBrush(Color.Black)), x + 2, y + (size / 2), x + (size - 2), y + (size / 2));

                // When the state is closed, need to draw the "+" as well as the "-".
                if (!m_Open)
                {
                    // The vertical bar turns the minus into a plus, marking the closed state.
                    e.Graphics.DrawLine(new Pen(new SolidBrush(Color.Black)), x + (size / 2), y + 2, x + (size / 2), y + size - 2);
                }
            }

            // Ready to draw the title now.

            // Initialize the local bold font.
            Font boldFont = new Font(Font, FontStyle.Bold);

            // Determine the rendering location.
            float x2 = rectClient.X + plusMinusSignWidth + (plusMinusSignLeft * 2);
            // The title starts after the glyph plus twice the margin, for example 10 + 20 = 30 at
            // 96 DPI. It is centred on the measured height of the bold title.
            float y2 = rectClient.Y + ((rectClient.Height - e.Graphics.MeasureString(m_Title, boldFont).Height) / 2);

            // Draw the text.
            e.Graphics.DrawString(m_Title, boldFont, Brushes.Black, new PointF(x2, y2));
        }
        #endregion

        #region Methods

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing"></param>
        [SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed", MessageId = "components", Justification = "components only used if using designer-generated code.")]
        protected override void Dispose(bool disposing)
        {
            // components is null unless designer code filled it.
            if (disposing && components != null)
            {
                components.Dispose();
            }

            // The base always disposes, whether or not components exists.
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.Paint += new PaintEventHandler(CatalogPanel_Paint);
            this.ResumeLayout(false);
        }

        #endregion
        #endregion
    }
}

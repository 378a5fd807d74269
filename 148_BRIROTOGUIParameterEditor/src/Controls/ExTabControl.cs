/*
 * A tab control that, when AutoSize is on, resizes itself to fit the contents of its pages. A
 * static constructor measures once how much larger a tab control is than the client area of its
 * page. RefreshSize adds that frame to the largest extent found over all pages, then applies
 * AutoSizeMode, MinimumSize and MaximumSize. RefreshSize runs when AutoSize or AutoSizeMode is
 * set, when a page is added or removed, and when any page raises Layout. OnControlAdded and
 * OnControlRemoved hook and unhook that Layout event, and the noRecursive flag stops the resulting
 * Size change from re-entering.
 */
using System;
using System.Linq;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace BRIROTO.GUI.ParameterEditor.Controls
{
    public class ExTabControl : TabControl
    {
        #region Fields (5) 

        /// <summary>
        /// Pixels the tab strip and borders add around a page's client area, shared by all
        /// instances and set once by the static constructor.
        /// </summary>
        private static int extraWidth;
        private static int extraHeight;

        private bool m_autoSize;
        /// <summary>
        /// True only while RefreshSize runs, so Layout events raised by its own Size change return
        /// at once.
        /// </summary>
        private bool noRecursive;
        private System.ComponentModel.IContainer components;

        #endregion Fields 

        #region Constructors (1) 

        /// <summary>
        /// Uses a throwaway TabControl rather than any real instance, so the frame size is known
        /// before the first RefreshSize.
        /// </summary>
        static ExTabControl()
        {
            using(TabControl ctrl = new TabControl())
            {
                // The control needs a page, and its handle must be created, before the page's
                // ClientRectangle reflects the tab strip and borders.
                ctrl.TabPages.Add(new TabPage());
                ctrl.PerformLayout();
                ctrl.CreateControl();

                // For example, bounds 200 wide with a page client area 192 wide gives extraWidth
                // 8.
                extraWidth = ctrl.Bounds.Width - ctrl.TabPages[0].ClientRectangle.Width;
                extraHeight = ctrl.Bounds.Height - ctrl.TabPages[0].ClientRectangle.Height;
            }
        }

        #endregion Constructors 

        #region Properties (2) 

        [Category("Layout")]
        [Browsable(true)]
        [DefaultValue(false)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public override bool AutoSize
        {
            get {return m_autoSize;}
            // Turning AutoSize on resizes immediately; turning it off only stores the flag, since
            // RefreshSize then returns early and leaves the current size.
            set {m_autoSize = value; RefreshSize();}
        }

        [Category("Layout")]
        [DefaultValue(typeof(AutoSizeMode), "GrowOnly")]
        public AutoSizeMode AutoSizeMode
        {
            get { return m_autoSizeMode; }
            set { m_autoSizeMode = value; RefreshSize(); }
        }


        /// <summary>
        /// Starts at GrowOnly to match the DefaultValue attribute on the property.
        /// </summary>
        private AutoSizeMode m_autoSizeMode = AutoSizeMode.GrowOnly;

        #endregion Properties 

        #region Constructors (1) 

        public ExTabControl()
        {
            InitializeComponent();
        }

        #endregion Constructors 

        #region Methods (5) 

        // Protected Methods (2) 

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            // Each added child of a TabControl is a tab page, so changes inside any page re-run
            // the size calculation.
            e.Control.Layout += new LayoutEventHandler(Control_Layout);
            RefreshSize();
        }

        protected override void OnControlRemoved(ControlEventArgs e)
        {
            base.OnControlRemoved(e);
            // A newly built delegate still removes the handler because delegates compare equal by
            // target and method.
            e.Control.Layout -= new LayoutEventHandler(Control_Layout);
            RefreshSize();
        }

        // Private Methods (3) 

        private void Control_Layout(object sender, LayoutEventArgs e)
        {
            RefreshSize();
        }

        private void RefreshSize()
        {
            // Skipped when auto-sizing is off, in the designer, or when already inside a resize.
            if (!m_autoSize || this.DesignMode || noRecursive) return;
            // needed since setting new size may still trigger calls to layout events
            noRecursive = true;

            // The finally block clears the flag even if setting Size throws, so later resizes are
            // not blocked.
            try
            {
                // start with zero size
                Size sizeMax = new Size();

                // go through all container controls
                foreach (Control container in Controls)
                {
                    // container size
                    Size sizeCont = new Size();
                    // go through all children
                    foreach (Control chd in container.Controls)
                    {
                        // Dock is fill, handle it separately
                        if (chd.Dock == DockStyle.Fill)
                        {
                            // for width we need to look at MinimumSize since it will automatically expand
                            sizeCont.Width = Math.Max(sizeCont.Width,
                                chd.MinimumSize.Width + container.Padding.Horizontal);
                            // A Fill-docked child follows the page's size, so only its MinimumSize
                            // plus the page padding counts. Children anchored to the bottom or
                            // right edge are skipped in that direction because they move with the
                            // page and would keep pushing it larger.
                            sizeCont.Height = Math.Max(sizeCont.Height,
                                chd.MinimumSize.Height + container.Padding.Vertical);
                        }
                        else
                        {
                            // if the bottom side is not anchored, adjust bottom side
                            if ((chd.Anchor & AnchorStyles.Bottom) == AnchorStyles.None)
                                sizeCont.Height = Math.Max(sizeCont.Height,
                                    chd.Bounds.Bottom + chd.Margin.Bottom + container.Padding.Bottom);

                            // if the right side is not anchored, adjust right side
                            if ((chd.Anchor & AnchorStyles.Right) == AnchorStyles.None)
                                sizeCont.Width = Math.Max(sizeCont.Width,
                                    chd.Bounds.Right + chd.Margin.Right + container.Padding.Right);
                        }
                    }
                    // adjust maximum size
                    sizeMax = new Size(Math.Max(sizeMax.Width, sizeCont.Width),
                                       Math.Max(sizeMax.Height, sizeCont.Height));
                }

                // container size plus extra area
                sizeMax = new Size(sizeMax.Width + extraWidth, sizeMax.Height + extraHeight);

                // if we only grow, never shrink
                if (m_autoSizeMode == AutoSizeMode.GrowOnly)
                {
                    // GrowOnly keeps the current size as a floor. For example, content needing
                    // 300x200 on a control of 350x180 gives 350x200.
                    sizeMax.Width = Math.Max(sizeMax.Width, Width);
                    sizeMax.Height = Math.Max(sizeMax.Height, Height);
                }

                // respect minimum size
                sizeMax.Width = Math.Max(sizeMax.Width, MinimumSize.Width);
                // MinimumSize is applied after GrowOnly, and MaximumSize last, so the maximum wins
                // any conflict.
                sizeMax.Height = Math.Max(sizeMax.Height, MinimumSize.Height);

                // respect maximum size
                if (MaximumSize.Width > 0)
                    sizeMax.Width = Math.Min(sizeMax.Width, MaximumSize.Width);

                // A zero maximum component means no limit in that direction.
                if (MaximumSize.Height > 0)
                    sizeMax.Height = Math.Min(sizeMax.Height, MaximumSize.Height);

                // set new size if necessary only
                if (sizeMax != Size)
                    Size = sizeMax;
            }
            finally
            {
                // Always reset, so the next Layout or property change can resize again.
                noRecursive = false;
            }

        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Only the components container is disposed here; child controls are left to the base
            // class.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Only brackets an empty setup with SuspendLayout and ResumeLayout; no child controls are
        /// created.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // ExTabControl
            // 
            this.ResumeLayout(false);
        }

       
        #endregion Methods 
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Diagnostics;
using CC = TorvaZa.ConnectedComponentsWorkbench.Utilities.Utility;

namespace SELDALOR.UI.Framework
{
    /// <summary>
    /// <see cref="Label"/> class for creating overlay labels in a container.
    /// </summary>
    public class OverlayLabel : Label
    {
        /// <summary>
        /// <see cref="OverlayRegion"/> for this <see cref="OverlayLabel"/>.
        /// </summary>
        private OverlayRegion overlayRegion;

        /// <summary>
        /// Custom <see cref="Index "/> for this <see cref="OverlayLabel"/>, if set , it overrides <see cref="OverlayRegion.Index"/>.
        /// </summary>
        private Nullable<int> index;

        /// <summary>
        /// Indicates whether the contained <see cref="OverlayRegion"/> has been hidden.
        /// </summary>
        private bool isHidden = false;

        /// <summary>
        /// Indicates whether the <see cref="OverlayLabel"/> is selected.
        /// </summary>
        private bool isSelected = false;

        /// <summary>
        /// Indicates whether the <see cref="OverlayLabel"/> border is visible.
        /// </summary>
        /// <seealso cref="BorderColor"/>
        private bool isDrawBorder = false;

        /// <summary>
        /// Color of the area outside the <see cref="Image" />.
        /// </summary>
        private Color backColor;

        /// <summary>
        /// Text to to be displayed in the <see cref="OverlayLabel" />.
        /// </summary>
        private string text;

        /// <summary>
        /// Image to to be displayed in the <see cref="OverlayLabel" />.
        /// </summary>
        private Image image;

        /// <summary>
        /// The image index to use to display the image on the <see cref="OverlayLabel" />.
        /// </summary>
        private int imageIndex = -1;

        /// <summary>
        /// Color of the highlight that appears when a user cliks on a <see cref="OverlayLabel"/>.
        /// </summary>
        private Pen selectionPen = new Pen(Color.Black, 2.0f);

        /// <summary>
        /// Color of the highlight that appears around the <see cref="OverlayLabel"/>.
        /// </summary>
        private Pen borderPen = new Pen(Color.Blue, 2.0f);

        /// <summary>
        /// Parent of this <see cref="OverlayLabel"/>
        /// </summary>
        private Control currParent;

        /// <summary>
        /// Initializes a new instance of <see cref="OverlayLabel"/>, using the supplied values.
        /// </summary>
        /// <param name="container">Parent container to which this instance will belong.</param>
        /// <param name="overlayRegion">The <see cref="OverlayRegion"/> associated with this <see cref="OverlayLabel"/>.</param>
        public OverlayLabel(Control container, OverlayRegion overlayRegion)
        {
            // The label adds itself to the container, so the container owns it from construction
            // on.
            CC.VerifyParamNotNull(container, "container");
            BackColor = Color.Transparent;
            // base setters are used because this class overrides AutoSize and Dock with setters
            // that ignore assignments.
            base.AutoSize = false;
            base.Dock = DockStyle.None;
            Margin = new Padding(0);
            ImageAlign = ContentAlignment.MiddleCenter;
            TextAlign = ContentAlignment.MiddleCenter;
            // Matches the declared DefaultValue(false) attribute; labels do not select on click
            // unless a caller enables it.
            SelectWhenClicked = false;
            if (overlayRegion != null)
            {
                // Only assigned when non-null because the OverlayRegion setter calls Equals on the
                // new value and would throw on null.
                OverlayRegion = overlayRegion;
            }
            // Inset alignment keeps the whole selection stroke inside the label, where a centered
            // stroke on the edge would be half clipped.
            selectionPen.Alignment = System.Drawing.Drawing2D.PenAlignment.Inset;
            container.Controls.Add(this);
        }

        /// <summary>
        /// Gets/sets the associated <see cref="OverlayRegion"/>.
        /// </summary>
        public OverlayRegion OverlayRegion
        {
            get
            {
                return overlayRegion;
            }
            set
            {
                // The region type must supply Equals; a region equal to the current one skips the
                // geometry update.
                if (!value.Equals(overlayRegion))
                {
                    overlayRegion = value;
                    UpdateGeometry();
                }
            }
        }

        /// <summary>
        /// Gets/sets the name of this <see cref="OverlayLabel"/>; substitutes <see cref="OverlayRegion.Category"/> if <see cref="Control.Name"/> is set to null.
        /// </summary>
        [DefaultValue(null)]
        public new string Name
        {
            get
            {
                // Falls back to the region's category when a region has been assigned.
                return string.IsNullOrEmpty(base.Name) && OverlayRegion != null ? OverlayRegion.Category : base.Name;
            }
            set
            {
                base.Name = value;
            }
        }

        /// <summary>
        /// Gets/sets a custom value to indicate the z-order where this <see cref="OverlayLabel"/> belongs; if not specified
        /// <see cref="OverlayRegion.Index"/> will be substituted.
        /// </summary>
        /// <value>A custom value to indicate the z-order where this <see cref="OverlayLabel"/> belongs.</value>
        public int Index
        {
            get => this.index == null
                   ? OverlayRegion.Index
                   : (int)this.index;

            set
            {
                // int.MinValue acts as a sentinel that clears the custom index and restores the
                // region's index.
                this.index = value != int.MinValue
                             ? value
                             : null;
            }
        }

        /// <summary>
        /// Gets/sets the ID of the help topic corresponding to this <see cref="OverlayLabel"/>.
        /// </summary>
        public string HelpTopic { get; set; }

        /// <summary>
        /// Gets/sets <c>True</c> if the image <see cref="Image" />is supposed to be hidden, <c>false</c> if not.
        /// </summary>
        [DefaultValue(false)]
        [Category("Behavior")]
        public bool IsHidden
        {

            get
            {
                return isHidden;
            }

            set
            {
                // Each visual is re-applied, so hiding blanks text, image and back colour while
                // keeping the stored values for when the label is shown again.
                isHidden = value;
                UpdateBackColor();
                UpdateText();
                UpdateImage();
                UpdateImageIndex();
            }
        }

        /// <summary>
        /// Gets/sets the indication of whether the <see cref="OverlayLabel"/> is currently selected; use <see cref="IsSelected" />to 
        /// keep track of which <see cref="OverlayLabel"/> labels are selected.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                // Repaints only on a real change, so repeated selection does not cause extra
                // redraws.
                if (value != isSelected)
                {
                    isSelected = value;
                    // Refresh repaints synchronously so the selection border appears at once.
                    Refresh();
                }
            }
        }

        /// <summary>
        /// Gets/sets whether a border is drawn around the <see cref="OverlayLabel"/>.
        /// </summary>
        public bool IsDrawBorder
        {
            get
            {
                return isDrawBorder;
            }
            set
            {
                isDrawBorder = value;
                Refresh();
            }
        }

        /// <summary>
        /// Gets/sets the list of lists or points whose connecting lines form the border for the <see cref="OverlayLabel"/>.
        /// </summary>
        public IList<Point[]> BorderPointsList{get;set;}

        /// <summary>
        /// Gets/sets an indication of whether the <see cref="OverlayLabel"/> should be highlighted on click. The
        /// <see cref="OverlayLabel"/> will show a border around it.
        /// </summary>
        /// <value>The flag value.</value>
        [Description("Indicates whether the control should be selected when the mouse is clicked on it.")]
        [DefaultValue(false)]
        [Category("Behavior")]
        public bool SelectWhenClicked { get; set; }

        /// <summary>
        /// Gets/sets the backcolor for the area outside the <see cref="Image" />.
        /// </summary>
        /// <value>The backcolor value to use.</value>
        public new Color BackColor
        {

            get
            {
                return backColor;
            }

            set
            {
                // The colour is kept separately so it can be restored after IsHidden forces the
                // base back colour to transparent.
                backColor = value;
                UpdateBackColor();
            }
        }

        /// <summary>
        /// Updates the <see cref="OverlayLabel" />with the current <see cref="BackColor" />.
        /// </summary>
        /// <remarks>Descendents can use <see cref="IsHidden" /> to determine whether to use the actual top level <see cref="BackColor" />.</remarks>
        protected virtual void UpdateBackColor()
        {
            base.BackColor = isHidden ? Color.Transparent : backColor;
        }

        /// <summary>
        /// Gets/sets the <see cref="OverlayLabel" />'s display text.
        /// </summary>
        /// <value>The display text.</value>
        public new string Text
        {
            get
            {
                return text;
            }

            set
            {
                text = value;
                UpdateText();
            }
        }

        /// <summary>
        /// Updates the <see cref="OverlayLabel" />'s with the top level <see cref="Text" />.
        /// </summary>
        /// <remarks>Descendents can use <see cref="IsHidden" /> to determine whether to use the actual top level <see cref="Text" />.</remarks>
        protected virtual void UpdateText()
        {
            base.Text = isHidden ? null : text;
        }

        /// <summary>
        /// Gets/sets the <see cref="Image" /> for the <see cref="OverlayLabel" />.
        /// </summary>
        /// <value>The <see cref="Image" />for the <see cref="OverlayLabel" />.</value>
        public new Image Image
        {
            get
            {
                return image;
            }

            set
            {
                image = value;
                UpdateImage();
            }
        }

        /// <summary>
        /// Updates the <see cref="OverlayLabel" />'s with the top level <see cref="Image" />.
        /// </summary>
        /// <remarks>Descendents can use <see cref="IsHidden" /> to determine whether to use the actual top level <see cref="Image" />.</remarks>
        protected virtual void UpdateImage()
        {
            base.Image = isHidden ? null : image;
        }

        /// <summary>
        /// Gets/sets <see cref="Image" />Index for the <see cref="OverlayLabel" />.
        /// </summary>
        public new int ImageIndex
        {
            get
            {
                return imageIndex;
            }
            set
            {
                imageIndex = value;
                UpdateImageIndex();
            }
        }

        /// <summary>
        /// Updates the <see cref="OverlayLabel" />'s with the top level <see cref="ImageIndex" />.
        /// </summary>
        /// <remarks>Descendents can use <see cref="IsHidden" /> to determine whether to use the actual top level <see cref="ImageIndex" />.</remarks>
        protected virtual void UpdateImageIndex()
        {
            // -1 is the Label value meaning no image from the image list.
            base.ImageIndex = isHidden ? -1 : imageIndex;
        }

        /// <summary>
        /// Specifies appearance of the <see cref="OverlayLabel"/> when it is selected.
        /// </summary>
        public Color SelectionBorderColor
        {
            get
            {
                return selectionPen.Color;
            }
            set
            {
                selectionPen.Color = value;
            }
        }

        /// <summary>
        /// The thickness of the border to draw around the <see cref="OverlayLabel" /> when <see cref="IsSelected" /> is <c>True</c>.
        /// </summary>
        public float SelectionBorderThickness
        {
            get
            {
                return selectionPen.Width;
            }
            set
            {
                selectionPen.Width = value;
            }
        }

        /// <summary>
        /// The color of the border to draw around the <see cref="OverlayLabel" />.
        /// </summary>
        public Color BorderColor
        {
            get
            {
                return borderPen.Color;
            }
            set
            {
                borderPen.Color = value;
            }
        }

        /// <summary>
        /// The thickness of the border to draw around the <see cref="OverlayLabel" />.
        /// </summary>
        public float BorderThickness
        {
            get
            {
                return borderPen.Width;
            }
            set
            {
                borderPen.Width = value;
            }
        }

        /// <summary>
        /// Gets/Sets the context menu strip used by this <see cref="OverlayLabel"/> when this is righ clicked. 
        /// </summary>
        public ContextMenuStrip OverLayLabelContextMenuStrip { get; set;}

        /// <summary>
        /// Gets/sets the dock value.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override DockStyle Dock
        {
            get
            {
                return base.Dock;
            }

            // Assignments are ignored so the label never docks; its position comes only from
            // UpdateGeometry.
            set
            {
            }
        }

        /// <summary>
        /// Gets/sets the auto size value.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override bool AutoSize
        {
            get
            {
                return base.AutoSize;
            }

            // Assignments are ignored so the label never resizes to its content and keeps the
            // region's size.
            set
            {
            }
        }

        /// <summary>
        /// Updates the new parent container and wires up sizechanged and BackGroundImageChanged evente.
        /// </summary>
        /// <param name="e">Event Args</param>
        protected override void OnParentChanged(EventArgs e)
        {
            // Handlers are moved from the previous parent to the new one so a removed label stops
            // reacting to its old container and is not kept alive by it.
            base.OnParentChanged(e);
            if (currParent != null)
            {
                currParent.SizeChanged -= container_SizeChanged;
                currParent.BackgroundImageChanged -= container_BackgroundImageChanged;

            }
            if (Parent != null)
            {
                Parent.SizeChanged += container_SizeChanged;
                Parent.BackgroundImageChanged += container_BackgroundImageChanged;
            }
            // The parent is remembered because Parent already refers to the new control when this
            // runs.
            currParent = Parent;
            UpdateGeometry();
        }


        /// <summary>
        /// Overrides the this class's OnPaint to draw a border if <see cref="IsDrawBorder" /> is true,
        /// or a selection border if <see cref="OverlayLabel.IsSelected" /> is true
        /// </summary>
        /// <param name="e">PaintEvent Args</param>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // The region border takes priority; while IsDrawBorder is set, selection is not drawn.
            if (IsDrawBorder)
            {
                DrawBorder(e.Graphics);
            }
            else if (IsSelected)
            {
                DrawSelectionBorder(e.Graphics);
            }
        }

        /// <summary>
        /// Override for sender's mouse click event to set the Overlabel IsSelected to true if
        /// the mouse button is release while on the Overlylabel.
        /// </summary>
        /// <param name="e">A MouseEventArgs containing data related to this event.</param>
        protected override void OnMouseClick(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left && SelectWhenClicked)
            {
                IsSelected = true;
            }
            else if (e.Button == MouseButtons.Right && this.OverlayRegion != null && this.OverlayRegion.PopulateContextMenu != null)
            {
               // Prefers the dedicated overlay menu, then the control's own ContextMenuStrip, and
               // only then creates a new strip each time.
               ContextMenuStrip cms = OverLayLabelContextMenuStrip != null ? OverLayLabelContextMenuStrip : ContextMenuStrip == null ? new ContextMenuStrip() : ContextMenuStrip;
               OverlayRegion.PopulateContextMenu(this.OverlayRegion,cms);
               cms.Show(this,e.Location);
            }
            base.OnMouseClick(e);
        }

        /// <summary>
        /// Overlabel's container size changed event handling; resizes itself
        /// to adjust to its container's new size.
        /// </summary>
        /// <param name="sender">The sender's event.</param>
        /// <param name="e">A EventArgs containing data related to this event.</param>
        private void container_SizeChanged(object sender, EventArgs e)
        {
            UpdateGeometry();
        }

        /// <summary>
        /// Overlabel's container background changed event handling; resizes itself
        /// to adjust to its backhround image new size.
        /// </summary>
        /// <param name="sender">The sender's event.</param>
        /// <param name="e">A EventArgs containing data related to this event.</param>
        private void container_BackgroundImageChanged(object sender, EventArgs e)
        {
            UpdateGeometry();
        }

        /// <summary>
        /// Overlapped's override function to set the overlabel's IsSelect to true when 
        /// the overlabel is selected/gets focus.
        /// </summary>
        /// <param name="directed">bool to indicate if the select is directed.</param>
        /// <param name="forward">Override value to called base's select method.</param>
        protected override void Select(bool directed, bool forward)
        {
            base.Select(directed, forward);
            // Keyboard focus also selects the label, even when SelectWhenClicked is false.
            IsSelected = true;
        }

        /// <summary>
        /// Updates the size and location of the <see cref="OverlayLabel" />to adjust to changes in its container (parent). 
        /// The <see cref="OverlayRegion.LabelSizeFactor " />is used to determine the actual size
        /// </summary>
        public void UpdateGeometry()
        {
            if (Parent != null && overlayRegion != null)
            {
                // Scales against the background image height when one is set so labels stay
                // aligned with the picture rather than with the container size.
                int height = Parent.BackgroundImage == null ? Parent.Height : Parent.BackgroundImage.Height;
                Rectangle rect = overlayRegion.ToPixels(height);
                Size = rect.Size;
                Location = rect.Location;
            }
        }

        /// <summary>
        /// Draws a border around the <see cref="OverlayLabel" /> depending on 
        /// the value of <see cref="IsSelected" />.
        /// </summary>
        /// <param name="gr">The <see cref="Graphics"/> to draw on.</param>
        private void DrawSelectionBorder(Graphics gr)
        {
            Rectangle rect = new Rectangle(0, 0, Width, Height);
            gr.DrawRectangle(selectionPen, rect);
        }

        /// <summary>
        /// Draws a border around the <see cref="OverlayLabel" />.
        /// </summary>
        /// <param name="gr">The <see cref="Graphics"/> to draw on.</param>
        private void DrawBorder(Graphics gr)
        {
            // With no point lists the plain outline rectangle is drawn; otherwise each list is
            // drawn as an open polyline, so a shape is closed only if its last point repeats its
            // first.
            if (BorderPointsList == null || BorderPointsList.Count == 0)
            {
                Rectangle rect = new Rectangle(0, 0, Width, Height);
                gr.DrawRectangle(borderPen, rect);
            }
            else
            {
                foreach (var borderPoints in BorderPointsList)
                {
                    // DrawLines needs at least two points in each list and throws otherwise.
                    gr.DrawLines(borderPen, borderPoints);
                }
            }
            
        }
        
    }
}

/*
 * Gives a panel device on a screen eight resize handles and the logic for moving, resizing and
 * flashing it. The handles are labels added to the container screen, so SetParent and SetContainer
 * must both run before any other member that touches the panel or screen. Move and Resize change
 * the panel's logical Abs bounds directly, and StopMoving commits them through SetPos and shows
 * the handles again. A handle drag runs MouseDown, MouseMove and MouseUp in turn: start edges are
 * recorded, each move builds a clamped, optionally grid-snapped preview rectangle on the screen,
 * and mouse up applies it and records an undo entry.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;

namespace JALROTIX.PVcScreenEditorPackage
{
    /// <summary>
    /// Resizing handles and mouse interaction for a panel device placed on a screen
    /// </summary>
    public class PanelDeviceUI
    {
        #region Constants

        /// <summary>
        /// Side of each square handle in pixels; MoveHandles also uses it to set the handles just
        /// outside the panel's edges.
        /// </summary>
        const int BOX_SIZE = 9;
        /// <summary>
        /// Smallest width and height, in logical units, that Resize and handle drags allow.
        /// </summary>
        const int MIN_SIZE = 10;

        #endregion

        #region UI Variables

        /// <summary>
        /// Array of labels acting as resizing handles
        /// </summary>
        private Label[] m_lblHandles = new Label[8];

        /// <summary>
        /// Container dialog control
        /// </summary>
        private ScreenDevice m_screenDevice;

        /// <summary>
        /// Panel device corresponding to this UI
        /// </summary>
        private PanelDevice m_panelDevice;
        
        private Cursor oldCursor;

        #endregion

        #region Interaction Variables

        /// <summary>
        /// Is the device being dragged
        /// </summary>
        public bool m_bDragging = false;

        /// <summary>
        /// Is the device being resized
        /// </summary>
        public bool m_bResizing = false;

        /// <summary>
        /// Is the device being moved
        /// </summary>
        public bool m_bMoving = false;

        /// <summary>
        /// Has the device been moved since the last stop
        /// </summary>
        private bool m_bMoved = false;

        /// <summary>
        /// Has the size changed during the current resize operation
        /// </summary>
        private bool m_bResized = false;

        /// <summary>
        /// Start left co-ordinate before movement
        /// </summary>
        private int m_startL;

        /// <summary>
        /// Start top co-ordinate before movement
        /// </summary>
        private int m_startT;

        /// <summary>
        /// Start right co-ordinate before movement
        /// </summary>
        private int m_startR;

        /// <summary>
        /// Start bottom co-ordinate before movement
        /// </summary>
        private int m_startB;

        /// <summary>
        /// Bounds from the latest handle drag step, in logical units, held until mouse up writes
        /// them to the panel.
        /// </summary>
        private int m_ResizeL;
        private int m_ResizeT;
        private int m_ResizeW;
        private int m_ResizeH;

        /// <summary>
        /// Number of visibility toggles since Flash started; the timer stops once it reaches 7.
        /// </summary>
        private int flashCounter;

        private Timer tmrDeviceFlash = new Timer();

        /// <summary>
        /// Point inside the pressed handle where the mouse went down, so drag movement is measured
        /// from there rather than from the handle's corner.
        /// </summary>
        private Point m_ResizeOffSet = new Point();

        #endregion

        #region Constructor

        /// <summary>
        /// Builds the eight hidden handles; each handle's index is stored as TabIndex, which
        /// lbl_MouseMove reads to tell which edges the handle drags.
        /// </summary>
        public PanelDeviceUI()
        {
            // Initialize resize handles

            Color BOX_COLOR = Color.White;

            // Cursor per handle index, clockwise from top left: 0 top-left, 1 top-middle, 2
            // top-right, 3 middle-right, 4 bottom-right, 5 bottom-middle, 6 bottom-left, 7
            // middle-left; MoveHandles and lbl_MouseMove use the same order.
            Cursor[] arrArrow = { Cursors.SizeNWSE, Cursors.SizeNS, Cursors.SizeNESW, Cursors.SizeWE, 
			                      Cursors.SizeNWSE, Cursors.SizeNS, Cursors.SizeNESW, Cursors.SizeWE
        		                };

            for (int i = 0; i < 8; i++)
            {
                this.m_lblHandles[i] = new Label();
                this.m_lblHandles[i].TabIndex = i;
                this.m_lblHandles[i].FlatStyle = FlatStyle.Flat;
                this.m_lblHandles[i].BorderStyle = BorderStyle.FixedSingle;
                this.m_lblHandles[i].BackColor = BOX_COLOR;
                this.m_lblHandles[i].Cursor = arrArrow[i];
                this.m_lblHandles[i].Text = "";
                this.m_lblHandles[i].BringToFront();
                this.m_lblHandles[i].MouseDown += new MouseEventHandler(this.lbl_MouseDown);
                this.m_lblHandles[i].MouseMove += new MouseEventHandler(this.lbl_MouseMove);
                this.m_lblHandles[i].MouseUp += new MouseEventHandler(this.lbl_MouseUp);
                this.m_lblHandles[i].Visible = false;
            }

            // Each tick toggles the panel's visibility, so the panel blinks every half second.
            tmrDeviceFlash.Interval = 500;
            tmrDeviceFlash.Tick += new EventHandler(tmrDeviceFlash_Tick);
        }

        #endregion

        #region Configuration

        public void SetParent(PanelDevice panelDevice)
        {
            this.m_panelDevice = panelDevice;
        }

        /// <summary>
        /// Handles can only appear once they are children of the screen, so this must run before
        /// Select or ShowHandles can show them.
        /// </summary>
        public void SetContainer(ScreenDevice screenDevice)
        {
            this.m_screenDevice = screenDevice;

            for (int i = 0; i < 8; i++)
                this.m_screenDevice.Controls.Add(this.m_lblHandles[i]);
        }

        #endregion

        #region Panel Devices

        /// <summary>
        /// Select this panel device
        /// </summary>
        public void Select()
        {
            // Handles are placed from the panel's current pixel bounds before they are shown, so
            // they appear at its corners and edge midpoints.
            this.MoveHandles();
            this.ShowHandles();
            this.m_panelDevice.Cursor = Cursors.SizeAll;
        }

        /// <summary>
        /// After seven ticks, about 3.5 seconds, the panel has toggled an odd number of times, so
        /// it is forced visible to end the blink shown.
        /// </summary>
        private void tmrDeviceFlash_Tick(object sender, EventArgs e)
        {
            this.m_panelDevice.Visible = !this.m_panelDevice.Visible;

            this.flashCounter++;
            if (this.flashCounter >= 7)
            {
                this.tmrDeviceFlash.Stop();
                this.m_panelDevice.Visible = true;
            }
        }

        /// <summary>
        /// Resets the count so each call blinks seven times, after the screen deselects the panel.
        /// </summary>
        public void Flash()
        {
            this.flashCounter = 0;
            this.m_screenDevice.DeselectDevice(this.m_panelDevice);
            this.tmrDeviceFlash.Start();
        }

        /// <summary>
        /// De-select this panel device
        /// </summary>
        public void DeSelect()
        {
            this.HideHandles();
            this.m_panelDevice.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Move this panel device
        /// </summary>
        /// <param name="nPosX">DeltaX</param>
        /// <param name="nPosY">DeltaY</param>
        public void Move(int nPosX, int nPosY)
        {
            // Exit if exact same position
            if (nPosX == 0 && nPosY == 0) return;
            
            // Hide the resizing handles
            // If the mouse was lifted soon after we created this,
            // we might not have had a move at all. Also we don't want
            // to do any of this stuff if we only resized w/o moving
            if (!m_bMoved)
            {
                if (nPosX != 0 || nPosY != 0)
                {
                    // Handles are hidden on the first nonzero step only; m_bMoved then stays set
                    // until StopMoving, which shows them again.
                    this.HideHandles();
                    m_bMoved = true;
                }
            }

            // Verify that the location is not outside the range
            int nX = this.m_panelDevice.AbsX + nPosX;
            int nY = this.m_panelDevice.AbsY + nPosY;
            int nDeviceW = this.m_panelDevice.AbsWidth;
            int nDeviceH = this.m_panelDevice.AbsHeight;

            // Set position
            if (nPosX != 0)
            {
                // Clamps the left edge into the screen's logical width, client pixels divided by
                // zoom: with client width 800, zoom 2 and device width 50, nX 380 gives 380+50 >
                // 400, so nX becomes 350, and nX -5 becomes 0. Only a changed axis is written.
                nX = nX < 0 ? 0 : (nX + nDeviceW > (int)(this.m_screenDevice.ClientRectangle.Width / this.m_screenDevice.ZoomFactor) ? (int)(this.m_screenDevice.ClientRectangle.Width / this.m_screenDevice.ZoomFactor) - nDeviceW : nX);
                this.m_panelDevice.AbsX = nX;
            }

            if (nPosY != 0)
            {
                // Same clamp vertically, against the logical client height.
                nY = nY < 0 ? 0 : (nY + nDeviceH > (int)(this.m_screenDevice.ClientRectangle.Height / this.m_screenDevice.ZoomFactor) ? (int)(this.m_screenDevice.ClientRectangle.Height / this.m_screenDevice.ZoomFactor) - nDeviceH : nY);
                this.m_panelDevice.AbsY = nY;
            }
        }

        /// <summary>
        /// Stop move operation
        /// </summary>
        public void StopMoving()
        {
            // SetPos runs only after a real move, and the handles follow the panel only if it
            // returns true; they are shown either way, so a click without movement still restores
            // them.
            if (m_bMoved)
            {
                m_bMoved = false;
                if (this.m_panelDevice.SetPos())
                    MoveHandles();
            }
            ShowHandles();
        }

        /// <summary>
        /// Refresh display
        /// </summary>
        public void Refresh()
        {
            // Only repositions the handles; their visibility is unchanged.
            MoveHandles();
        }

        /// <summary>
        /// Detach the resizing handles from the container
        /// </summary>
        public void Delete()
        {
            // Removing a new delegate for the same method on this instance detaches the handler
            // added in the constructor, then the label leaves the screen's controls.
            for (int i = 0; i < 8; i++)
            {
                this.m_lblHandles[i].MouseDown -= new MouseEventHandler(this.lbl_MouseDown);
                this.m_lblHandles[i].MouseMove -= new MouseEventHandler(this.lbl_MouseMove);
                this.m_lblHandles[i].MouseUp -= new MouseEventHandler(this.lbl_MouseUp);
                this.m_screenDevice.Controls.Remove(this.m_lblHandles[i]);
            }
        }

		/// <summary>
		/// Resize this panel device
		/// </summary>
		/// <param name="nResizeX">DeltaX</param>
		/// <param name="nResizeY">DeltaY</param>
        public void Resize(int nResizeX, int nResizeY)
        {
            HideHandles();

            // Marks the panel as moved so the next StopMoving calls SetPos and shows the handles
            // again.
            m_bMoved = true;

            // Set the new width and height
			int nPanelX = this.m_panelDevice.AbsX;
			int nPanelW = this.m_panelDevice.AbsWidth;
			int nPanelY = this.m_panelDevice.AbsY;
			int nPanelH = this.m_panelDevice.AbsHeight;

			// Each size falls back to MIN_SIZE when it would not exceed it: width 15 with delta -8
			// gives 7, not above 10, so the width becomes 10. The position is left unchanged.
			nPanelW = this.m_panelDevice.AbsWidth + nResizeX > MIN_SIZE ? this.m_panelDevice.AbsWidth + nResizeX : MIN_SIZE;
			nPanelH = this.m_panelDevice.AbsHeight + nResizeY > MIN_SIZE ? this.m_panelDevice.AbsHeight + nResizeY : MIN_SIZE;

			this.m_panelDevice.AbsWidth = nPanelW;
			this.m_panelDevice.AbsHeight = nPanelH;
        }

        #endregion

        #region UI Functions

        private void ShowHandles()
        {
            for (int i = 0; i < 8; i++)
            {
                // BringToFront keeps each handle above sibling controls on the screen before it is
                // made visible.
                this.m_lblHandles[i].BringToFront();
                this.m_lblHandles[i].Visible = true;
            }
            this.m_screenDevice.Invalidate();
        }

        private void HideHandles()
        {
            for (int i = 0; i < 8; i++)
                this.m_lblHandles[i].Visible = false;

            this.m_screenDevice.Invalidate();
        }

        private void MoveHandles()
        {
            // For a panel at Left 100, Top 50, Width 40, Height 20 the focus box is (91, 41, 49,
            // 29); handle 0 lands at (95, 45), handle 2 at x 136 and handle 4 at y 66, each 9
            // pixels square, so each straddles the panel's edge.
            int focusX = this.m_panelDevice.Left - BOX_SIZE;
            int focusY = this.m_panelDevice.Top - BOX_SIZE;
            int focusW = this.m_panelDevice.Width + BOX_SIZE;
            int focusH = this.m_panelDevice.Height + BOX_SIZE;
            int offset = 4;

            int[] lblPosX = { focusX + offset,
			                  focusX + focusW / 2,
			                  focusX + focusW - offset,
			                  focusX + focusW - offset,
			                  focusX + focusW - offset,
			                  focusX + focusW / 2,
			                  focusX + offset,
			                  focusX + offset
		                    };

            int[] lblPosY = { focusY + offset,
			                  focusY + offset,
			                  focusY + offset,
			                  focusY + focusH / 2,
			                  focusY + focusH - offset,
			                  focusY + focusH - offset,
			                  focusY + focusH - offset,
			                  focusY + focusH / 2
		                    };

            for (int i = 0; i < 8; i++)
                this.m_lblHandles[i].SetBounds(lblPosX[i], lblPosY[i], BOX_SIZE, BOX_SIZE);

            this.m_screenDevice.Invalidate();
        }

        #endregion

        #region Catch UI Events

        /// <summary>
        /// Records the panel's logical edges and the press point and flags the screen as resizing
        /// too; the handles are hidden and not moved again until mouse up, so later mouse positions
        /// stay relative to this handle's place at the press.
        /// </summary>
        private void lbl_MouseDown(object sender, MouseEventArgs e)
        {
            this.m_bResizing = true;
            this.m_screenDevice.m_bResizing = true;

            this.m_startL = m_panelDevice.AbsX;
            this.m_startT = m_panelDevice.AbsY;
            this.m_startR = m_panelDevice.AbsX + m_panelDevice.AbsWidth;
            this.m_startB = m_panelDevice.AbsY + m_panelDevice.AbsHeight;

            m_ResizeOffSet.X = e.X;
            m_ResizeOffSet.Y = e.Y;

            HideHandles();
        }

        private void lbl_MouseMove(object sender, MouseEventArgs e)
        {
            #region Resizing Devices

            int nL = m_panelDevice.AbsX;
            int nR = m_panelDevice.AbsX + m_panelDevice.AbsWidth;
            int nT = m_panelDevice.AbsY;
            int nB = m_panelDevice.AbsY + m_panelDevice.AbsHeight;

            int MaxWidth = (int)(m_screenDevice.ClientRectangle.Width / m_screenDevice.ZoomFactor);
            int MaxHeight = (int)(m_screenDevice.ClientRectangle.Height / m_screenDevice.ZoomFactor);
            // Snapping uses twice the grid cell size, so with a 5 unit cell the edges snap to
            // multiples of 10.
            int gridWidth = (int)m_screenDevice.m_ScreenMetaObject.GridCellWidth * 2;
            int gridHeight = (int)m_screenDevice.m_ScreenMetaObject.GridCellHeight * 2;

            // Mouse displacement from the press point, turned from pixels into logical units by
            // dividing by the zoom; 30 pixels at zoom 1.5 gives 20.
            int MouseX = (int)Math.Round((double)((e.X - m_ResizeOffSet.X) / m_screenDevice.ZoomFactor));
            int MouseY = (int)Math.Round((double)((e.Y - m_ResizeOffSet.Y) / m_screenDevice.ZoomFactor));

            if (m_bResizing)
            {
                // The handle index picks which edges move; the other edges keep the panel's
                // current values.
                switch (((Label)sender).TabIndex)
                {
                    // Left and top move but stop MIN_SIZE short of the start right and bottom
                    // edges: startL 100, startR 140 and MouseX +35 give 135, not below 130, so nL
                    // is 130. Snapping then truncates, so 137 with grid width 10 becomes 130.
                    case 0:
                        // Top Left 
                        nL = m_startL + MouseX < m_startR - PanelDeviceUI.MIN_SIZE ? m_startL + MouseX : m_startR - PanelDeviceUI.MIN_SIZE;
                        nT = m_startT + MouseY < m_startB - PanelDeviceUI.MIN_SIZE ? m_startT + MouseY : m_startB - PanelDeviceUI.MIN_SIZE;
                        if (m_screenDevice.m_screenEditor.IsGridVisible)
                        {
                            nL = nL / gridWidth * gridWidth;
                            nT = nT / gridHeight * gridHeight;
                        }
                        break;
                    case 1:
                        // Top Middle
                        nT = m_startT + MouseY < m_startB - PanelDeviceUI.MIN_SIZE ? m_startT + MouseY : m_startB - PanelDeviceUI.MIN_SIZE;
                        if (m_screenDevice.m_screenEditor.IsGridVisible)
                        {
                            nT = nT / gridHeight * gridHeight;
                        }
                        break;
                    // Right and bottom edges clamp the other way, staying at least MIN_SIZE past
                    // the start left or top edge; after snapping truncates them the gap can fall
                    // below MIN_SIZE, which the size check further down covers.
                    case 2:
                        // Top Right
                        nR = m_startR + MouseX > m_startL + PanelDeviceUI.MIN_SIZE ? m_startR + MouseX : m_startL + PanelDeviceUI.MIN_SIZE;
                        nT = m_startT + MouseY < m_startB - PanelDeviceUI.MIN_SIZE ? m_startT + MouseY : m_startB - PanelDeviceUI.MIN_SIZE;
                        if (m_screenDevice.m_screenEditor.IsGridVisible)
                        {
                            nR = nR / gridWidth * gridWidth;
                            nT = nT / gridHeight * gridHeight;
                        }
                        break;
                    case 3:
                        // Middle Right
                        nR = m_startR + MouseX > m_startL + PanelDeviceUI.MIN_SIZE ? m_startR + MouseX : m_startL + PanelDeviceUI.MIN_SIZE;
                        if (m_screenDevice.m_screenEditor.IsGridVisible)
                        {
                            nR = nR / gridWidth * gridWidth;
                        }
                        break;
                    case 4:
                        // Bottom Right
                        nR = m_startR + MouseX > m_startL + PanelDeviceUI.MIN_SIZE ? m_startR + MouseX : m_startL + PanelDeviceUI.MIN_SIZE;
                        nB = m_startB + MouseY > m_startT + PanelDeviceUI.MIN_SIZE ? m_startB + MouseY : m_startT + PanelDeviceUI.MIN_SIZE;
                        if (m_screenDevice.m_screenEditor.IsGridVisible)
                        {
                            nR = nR / gridWidth * gridWidth;
                            nB = nB / gridHeight * gridHeight;
                        }
                        break;
                    case 5:
                        // Bottom Middle
                        nB = m_startB + MouseY > m_startT + PanelDeviceUI.MIN_SIZE ? m_startB + MouseY : m_startT + PanelDeviceUI.MIN_SIZE;
                        if (m_screenDevice.m_screenEditor.IsGridVisible)
                        {
                            nB = nB / gridHeight * gridHeight;
                        }
                        break;
                    case 6:
                        // Bottom Left
                        nL = m_startL + MouseX < m_startR - PanelDeviceUI.MIN_SIZE ? m_startL + MouseX : m_startR - PanelDeviceUI.MIN_SIZE;
                        nB = m_startB + MouseY > m_startT + PanelDeviceUI.MIN_SIZE ? m_startB + MouseY : m_startT + PanelDeviceUI.MIN_SIZE;
                        if (m_screenDevice.m_screenEditor.IsGridVisible)
                        {
                            nL = nL / gridWidth * gridWidth;
                            nB = nB / gridHeight * gridHeight;
                        }
                        break;
                    case 7:
                        // Middle Left
                        nL = m_startL + MouseX < m_startR - PanelDeviceUI.MIN_SIZE ? m_startL + MouseX : m_startR - PanelDeviceUI.MIN_SIZE;
                        if (m_screenDevice.m_screenEditor.IsGridVisible)
                        {
                            nL = nL / gridWidth * gridWidth;
                        }
                        break;
                }

                // Constrain
                nL = nL < 0 ? 0 : nL;
                nT = nT < 0 ? 0 : nT;
                // Left and top stay at or above 0 and right and bottom at or below the logical
                // client size, so the preview stays inside the screen.
                nB = nB > MaxHeight ? MaxHeight : nB;
                nR = nR > MaxWidth ? MaxWidth : nR;

                // Preview bounds are kept in logical units so mouse up can apply them without
                // converting back from pixels.
                m_ResizeL = nL;
                m_ResizeT = nT;
                m_ResizeH = nB - nT;
                m_ResizeW = nR - nL;

                if (m_screenDevice.m_screenEditor.IsGridVisible)
                {
                    // With the grid on, a size below MIN_SIZE becomes the smallest multiple of the
                    // doubled cell at or above it: grid width 4 gives ceil(10/4) = 3, so 12.
                    // Without the grid it becomes MIN_SIZE.
                    if (m_ResizeW < MIN_SIZE)
                        m_ResizeW = (int)(Math.Ceiling((double)((float)MIN_SIZE / gridWidth)) * gridWidth);
                    if (m_ResizeH < MIN_SIZE)
                        m_ResizeH = (int)(Math.Ceiling((double)((float)MIN_SIZE / gridHeight)) * gridHeight);
                }
                else
                {
                    m_ResizeW = m_ResizeW < MIN_SIZE ? MIN_SIZE : m_ResizeW;
                    m_ResizeH = m_ResizeH < MIN_SIZE ? MIN_SIZE : m_ResizeH;
                }

                // Rectangle is a value type, so the copy is changed and written back; the preview
                // is scaled from logical units to pixels and the screen is invalidated to redraw
                // with it.
                Rectangle r = m_screenDevice.m_rectResize;
                r.Location = new Point((int)Math.Round((double)(m_ResizeL * m_screenDevice.ZoomFactor)), (int)Math.Round((double)(m_ResizeT * m_screenDevice.ZoomFactor)));
                r.Width = (int)Math.Round((double)(m_ResizeW * m_screenDevice.ZoomFactor));
                r.Height = (int)Math.Round((double)(m_ResizeH * m_screenDevice.ZoomFactor));
                m_screenDevice.m_rectResize = r;
                m_screenDevice.Invalidate();

                // Compares pixel sizes; once set, m_bResized stays true until mouse up, so a drag
                // that returns to the old size still commits.
                if (m_panelDevice.ClientRectangle.Size != r.Size)
                    m_bResized = true;
            }
            #endregion
        }

        private void lbl_MouseUp(object sender, MouseEventArgs e)
        {
            if (m_bResizing)
            {
                // Nothing is written unless the drag changed the size at some point, so a plain
                // click on a handle leaves the panel as it was.
                if (m_bResized)
                {
                    m_panelDevice.AbsX = m_ResizeL;
                    m_panelDevice.AbsY = m_ResizeT;
                    m_panelDevice.AbsWidth = m_ResizeW;
                    m_panelDevice.AbsHeight = m_ResizeH;
               
                    // Deltas compare the new bounds with MetaObject and are taken before SetPos
                    // runs; the undo entry is recorded only when SetPos returns true.
                    int nDeltaL = m_panelDevice.AbsX - m_panelDevice.MetaObject.AbsX;
                    int nDeltaT = m_panelDevice.AbsY - m_panelDevice.MetaObject.AbsY;
                    int nDeltaW = m_panelDevice.AbsWidth - m_panelDevice.MetaObject.AbsWidth;
                    int nDeltaH = m_panelDevice.AbsHeight - m_panelDevice.MetaObject.AbsHeight;

                    if (this.m_panelDevice.SetPos())
                    {
                        MoveHandles();
                        m_screenDevice.InsertBoundsChangedCommandToUndoStack(new List<int> { m_panelDevice.MetaObject.Id }, 
                                                                            nDeltaL,
                                                                             nDeltaT, 
                                                                             nDeltaW, 
                                                                             nDeltaH, 
                                                                             m_screenDevice);
                    }
                }

                // Flags are cleared on both this object and the screen even when nothing changed,
                // so later mouse moves over a handle do no resizing.
                this.m_bResizing = false;
                m_bResized = false;
                m_screenDevice.m_bResizing = false;

                //
                // Re-sense panel device
                //
                ShowHandles();
                m_screenDevice.Invalidate();
                m_screenDevice.TrackSelection();
                
            }
        }
        #endregion
    }
}

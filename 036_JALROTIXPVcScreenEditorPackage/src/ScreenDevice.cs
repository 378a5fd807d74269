/*
 * Hosts one editable screen of panel devices as a WinForms user control inside a Visual Studio
 * editor pane, and implements IDeviceDataService so its devices can read and write their data
 * through the bridge service fetched with Package.GetGlobalService. Create loads the screen
 * metaobject, and InitScreen turns each stored device into a PanelDevice child control; from then
 * on mouse, keyboard, drag-and-drop and context-menu handlers create, select, move, resize, align,
 * reorder, paste and delete those children. The child index in Controls is the z-order, with index
 * 0 in front, and m_SelectedPanelDeviceList is the selection that nearly every operation reads,
 * with TrackSelection pushing it (or the screen metaobject when it is empty) to the property
 * browser. Undoable edits push a command on m_UndoCommands and clear m_RedoCommands, and the
 * ...ForUndoRedo methods reapply an id-based change without recording a new command.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using System.IO;
using System.Runtime.InteropServices;
using System.Reflection;
using JALROTIX.CommonLibrary.Designtime;
using JALROTIX.CommonLibrary.Runtime;
using IOleDataObject = Microsoft.VisualStudio.OLE.Interop.IDataObject;

namespace JALROTIX.PVcScreenEditorPackage
{
    /// <summary>
    /// The screen surface control. OnPaint and most handlers read m_ScreenMetaObject and
    /// m_screenEditor without null checks, so Create must have loaded the screen before the control
    /// is shown or painted. Coordinates come in two spaces: mouse and control positions are zoomed
    /// client pixels, while the Abs* values on devices and metaobjects are unzoomed units;
    /// ZoomFactor converts between them.
    /// </summary>
    public class ScreenDevice : UserControl, PanelDeviceLibrary.IDeviceDataService
    {
        /// <summary>
        /// Used by OnPaint to get a device context for the whole window, border included, so the
        /// screen frame can be drawn outside the client area; every handle it returns must be
        /// handed back through ReleaseDC.
        /// </summary>
        [DllImport("user32.dll")]
        internal static extern IntPtr GetDCEx(IntPtr hWnd, IntPtr hRgn, int flags);

        [DllImport("user32.dll")]
        static extern int ReleaseDC(IntPtr hwnd, IntPtr hDC);

        /// <summary>
        /// Win32 keyboard message ids: ProcessCmdKey reacts to the key-down pair (moving or
        /// resizing on each repeat) and ProcessKeyPreview to the key-up pair (ending the move and
        /// recording one undo entry).
        /// </summary>
        const int WM_KEYDOWN = 0x100;
        const int WM_KEYUP = 0x101;
        const int WM_SYSKEYDOWN = 0x104;
        const int WM_SYSKEYUP = 0x105;

        /// <summary>
        /// Which multipoint device is being drawn. screen_MouseDown picks it from the toolbox
        /// device type, and it decides when drawing ends: Line after its second click, FreeHand on
        /// the first mouse up, Polygon and PolyLine on a double click.
        /// </summary>
        enum MultiPointTool
        {
            Polygon = 0,
            PolyLine,
            Line,
            FreeHand
        }

        /// <summary>
        /// Client-pixel point where the rubberband drag began; m_rectRubberband is recomputed from
        /// it on every mouse move and kept normalized so it can be drawn and intersected.
        /// </summary>
        Point m_ptRubberBand;
        bool m_bRubberband;
        static Pen RubberbandPen;
        Rectangle m_rectRubberband;
        /// <summary>
        /// Public so code outside this class can drive a resize preview; while m_bResizing is true
        /// OnPaint draws m_rectResize with the dotted rubberband pen and skips the selection
        /// frames.
        /// </summary>
        public Rectangle m_rectResize;
        public bool m_bResizing;
        /// <summary>
        /// The pens are static fields but are assigned again in every constructor, so all
        /// ScreenDevice instances paint with the pens created by the most recent one.
        /// </summary>
        static Pen SelectionPen;
        static Pen BorderPen;
        static Pen BorderPenBanner;
        static Pen GridPenThick;
        static Pen GridPenThin;
        /// <summary>
        /// The current selection in the order devices were selected. Element [0] is the reference
        /// device: its displacement stands for the whole group in undo records, and the z-order
        /// commands act only on it.
        /// </summary>
        List<PanelDevice> m_SelectedPanelDeviceList;

        public List<PanelDevice> SelectedPanelDeviceList
        {
            get { return m_SelectedPanelDeviceList; }
            set { m_SelectedPanelDeviceList = value; }
        }

        /// <summary>
        /// Mouse position inside the pressed PanelDevice at mouse down, in that device's own
        /// pixels; panelDevice_MouseMove measures each drag offset from this point, not from the
        /// previous move event.
        /// </summary>
        int m_dragStartX;
        int m_dragStartY;
        public bool m_bOffScreen;
        /// <summary>
        /// True while the VS toolbox holds a PanelDeviceInfo item; set in screen_MouseEnter and
        /// cleared by PostCreateDevice or ReleaseToolBoxSelectedDevice. While set, a click on the
        /// screen creates a device instead of starting a rubberband.
        /// </summary>
        bool m_bIsToolboxItemSelected;
        /// <summary>
        /// Cursor restored after toolbox placement ends or the mouse leaves; it is set once to
        /// Cursors.Default and never changed.
        /// </summary>
        Cursor m_OldCursor;
        /// <summary>
        /// True between the first click of a multipoint tool and the creation or cancellation of
        /// the device; m_ListMultiPoints holds the vertices in zoomed client pixels until
        /// CreateMultiPointDevice converts them.
        /// </summary>
        bool m_bDrawingMultiPoint;
        List<Point> m_ListMultiPoints;
        MultiPointTool EnumMultiPointTool;
        /// <summary>
        /// The provider given to the constructor. It supplies the toolbox and track-selection
        /// services, and PostCreateDevice and OnDragDrop cast it to EditorPane, so it must be an
        /// EditorPane.
        /// </summary>
        IServiceProvider m_ServiceProvider;
        /// <summary>
        /// Created on first use and then reused; only its SelectedObjects list is replaced on each
        /// TrackSelection call.
        /// </summary>
        SelectionContainer m_SelContainer;
        System.Collections.ArrayList m_SelItems;
        /// <summary>
        /// The screen's data: size, grid cell sizes, background colour, ScreenNum and function
        /// keys, in unzoomed units. Bridge calls fill it in place through ref parameters.
        /// </summary>
        public PanelDeviceLibrary.MetaObjects.ScreenMetaObject m_ScreenMetaObject;
        public ScreenEditor m_screenEditor;
        /// <summary>
        /// Outline of the diagnostics screen's phantom and whether to show it, copied in
        /// OnVisibleChanged from a DiagnosticsDevice sibling and drawn by OnPaint; the m_Alarm...
        /// fields below do the same for an AlarmBannerDevice.
        /// </summary>
        bool m_DiagDisplayPhantom;
        int m_DiagPhantomLeft;
        int m_DiagPhantomTop;
        int m_DiagPhantomWidth;
        int m_DiagPhantomHeight;
        bool m_AlarmDisplayPhantom;
        int m_AlarmPhantomLeft;
        int m_AlarmPhantomTop;
        int m_AlarmPhantomWidth;
        int m_AlarmPhantomHeight;
        /// <summary>
        /// Cleared by UpdateSnapshots after it refreshes every child device.
        /// </summary>
        public bool m_UpdateSnapshots;
        /// <summary>
        /// Data saved for each device deleted by DeletePanelDevices (id, type, child index and
        /// serialized device data) so RecreatePanelDevicesForUndoRedo can bring it back; entries
        /// are removed once the device has been recreated.
        /// </summary>
        public List<DeviceRecreationBlob> m_DeviceRecreationBlobList;

        public List<DeviceRecreationBlob> DeviceRecreationBlobList
        {
            get { return m_DeviceRecreationBlobList; }
            set { m_DeviceRecreationBlobList = value; }
        }

        /// <summary>
        /// One record per copied device with its last pasted position and size. An empty list makes
        /// the next non-context-menu paste a first paste, which keeps the devices where they were
        /// created and fills the list.
        /// </summary>
        List<DeviceClipboardBlob> m_ClipboardBlobList;
        /// <summary>
        /// Client-pixel point of the last right click on the empty screen; a paste started from the
        /// screen context menu places the copied group there.
        /// </summary>
        Point m_ContextMenuPastePoint;

        /// <summary>
        /// Scale from unzoomed Abs units to pixels, owned by the screen editor: pixels = Abs value
        /// × ZoomFactor, so mouse positions are divided by it before they are stored.
        /// </summary>
        public float ZoomFactor
        {
            get { return m_screenEditor.ZoomFactor; }
        }

        public List<DeviceClipboardBlob> ClipboardBlobList
        {
            get { return m_ClipboardBlobList; }
            set { m_ClipboardBlobList = value; }
        }

        public bool MetaObjectDirty
        {
            get { return m_MetaObjectDirty; }
            set { m_MetaObjectDirty = value; }
        }

        /// <summary>
        /// Starts true and is cleared each time the screen metaobject is loaded from the bridge, in
        /// Create and RefreshScreenMetaObject.
        /// </summary>
        bool m_MetaObjectDirty = true;
        /// <summary>
        /// Both stacks are created with the argument 10. Every Insert...CommandToUndoStack method
        /// pushes on the undo stack and clears the redo stack, because a new edit makes the redo
        /// history no longer apply.
        /// </summary>
        public UndoRedoStack<IUndoRedoCommands> m_UndoCommands = new UndoRedoStack<IUndoRedoCommands>(10);
        public UndoRedoStack<IUndoRedoCommands> m_RedoCommands = new UndoRedoStack<IUndoRedoCommands>(10);
        public List<int> m_PropChangeDeviceList = new List<int>();
        public string m_NewTagNameFromPropertyBrowser = string.Empty;

        private System.ComponentModel.IContainer components;
        ContextMenuStrip contextMenuScreen;
        ToolStripMenuItem menuScreenProperties;

        /// <summary>
        /// Metaobject types whose properties are reloaded with GetProperties after
        /// ChangePanelDevicePropertyForUndoRedo has set a value on them.
        /// </summary>
        Type[] metaObjectTypes = {
            typeof(PanelDeviceLibrary.MetaObjects.MOCircularScale),
            typeof(PanelDeviceLibrary.MetaObjects.MOPolygon),
            typeof(PanelDeviceLibrary.MetaObjects.MOAnalogGauge),
            typeof(PanelDeviceLibrary.MetaObjects.HeaderSelector),
            typeof(PanelDeviceLibrary.MetaObjects.MOListIndicator),
            typeof(PanelDeviceLibrary.MetaObjects.MONumericEntry),
            typeof(PanelDeviceLibrary.MetaObjects.MONumericIncrDecr),
            typeof(PanelDeviceLibrary.MetaObjects.Selector)
        };

        #region Constructor/clean up

        ContextMenuStrip contextMenuDevice;
        ToolStripMenuItem menuDeviceCut;
        ToolStripMenuItem menuDeviceCopy;
        ToolStripMenuItem menuDeviceProperties;
        ToolStripMenuItem menuScreenPaste;
        ToolStripSeparator toolStripSeparator1;
        ToolStripMenuItem menuScreenSetAsStartup;
        ToolStripSeparator toolStripSeparator3;
        ToolStripMenuItem menuDeviceDelete;
        ToolStripSeparator toolStripSeparator4;
        ToolStripSeparator toolStripSeparator2;
        ToolStripSeparator toolStripSeparator6;
        ToolStripMenuItem menuScreenShowGrid;
        ToolStripSeparator toolStripSeparator5;
        ToolStripMenuItem menuScreenZoomIn;
        ToolStripMenuItem menuScreenZoomOut;
        ToolStripSeparator toolStripSeparator7;
        ToolStripMenuItem menuDeviceBringToFront;
        ToolStripMenuItem menuDeviceSendToBack;
        ToolStripMenuItem menuAddToLibrary;
        ToolStripSeparator toolStripSeparator8;

        /// <summary>
        /// Sets up the control, pens and empty lists only; no screen data is loaded and no mouse or
        /// drag handlers are attached until Create and InitScreen run.
        /// </summary>
        public ScreenDevice(IServiceProvider sp, ScreenEditor screenEditor)
        {
            InitializeComponent();
            this.SuspendLayout();
            this.BackColor = Color.White;
            this.BorderStyle = BorderStyle.FixedSingle;
            this.ForeColor = System.Drawing.SystemColors.ControlText;
            this.Location = new System.Drawing.Point(10, 10);
            this.Name = "Screen";
            this.TabIndex = 0;
            // Double buffering with painting done in WM_PAINT keeps the repeated Invalidate calls
            // during rubberband and freehand drawing from flickering.
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);

            RubberbandPen = new Pen(Color.Black, 1.0f);
            RubberbandPen.DashStyle = DashStyle.Dot;
            GridPenThick = new Pen(Color.DarkGray, 2.0F);
            GridPenThick.DashStyle = DashStyle.Dot;
            GridPenThin = new Pen(Color.LightGray, 1.0F);
            GridPenThin.DashStyle = DashStyle.Dot;
            SelectionPen = new Pen(Color.LightSlateGray, 1.0f);
            SelectionPen.DashStyle = DashStyle.Dot;
            BorderPen = new Pen(Color.Crimson, 1.0f);
            BorderPen.DashStyle = DashStyle.Solid;
            BorderPenBanner = new Pen(Color.Gray, 1.0f);
            BorderPenBanner.DashStyle = DashStyle.Solid;

            m_rectRubberband = new Rectangle();
            m_rectResize = new Rectangle();
            m_SelectedPanelDeviceList = new List<PanelDevice>();
            this.ResumeLayout(false);

            m_ServiceProvider = sp;
            m_screenEditor = screenEditor;
            m_ClipboardBlobList = new List<DeviceClipboardBlob>();
            m_ContextMenuPastePoint = new Point();
            m_DeviceRecreationBlobList = new List<DeviceRecreationBlob>();
            m_OldCursor = Cursors.Default;
            m_ListMultiPoints = new List<Point>();
        }

        #endregion Constructor/clean up

        #region Inits/Creates/Deletes screen

        /// <summary>
        /// Attaches the input and drag-drop handlers, sizes the control to the screen and adds a
        /// PanelDevice for each device the bridge reports that is not already a child. Each call
        /// attaches the handlers again, and Delete detaches them.
        /// </summary>
        public bool InitScreen()
        {
            bool bSuccess = false;
            PVcBridgePackage.Interfaces.PVcScreenManager.IPVcScreenManager panelDeviceMgr = null;
            List<Device> panelDevicesList;
            Boolean bFound = false;
            IEnumerable<PanelDevice> existingPanelDevices = null;
            PanelDeviceLibrary.PanelDeviceInfo devInfo = null;

            try
            {
                MouseDown += new MouseEventHandler(screen_MouseDown);
                MouseMove += new MouseEventHandler(screen_MouseMove);
                MouseUp += new MouseEventHandler(screen_MouseUp);
                MouseEnter += new System.EventHandler(screen_MouseEnter);
                MouseLeave += new System.EventHandler(screen_MouseLeave);
                MouseDoubleClick += new MouseEventHandler(screen_MouseDoubleClick);
                AllowDrop = true;
                DragEnter += new System.Windows.Forms.DragEventHandler(OnDragEnter);
                DragDrop += new System.Windows.Forms.DragEventHandler(OnDragDrop);

                // Size is the unzoomed screen size plus 2 pixels for the FixedSingle border;
                // Refresh later recomputes it with the zoom applied.
                this.Size = new Size(m_ScreenMetaObject.AbsWidth + 2, m_ScreenMetaObject.AbsHeight + 2);

                panelDeviceMgr = Package.GetGlobalService(typeof(PVcBridgePackage.Interfaces.SPVcBridgeServices)) as PVcBridgePackage.Interfaces.PVcScreenManager.IPVcScreenManager;
                if (panelDeviceMgr != null)
                {
                    //Create panel devices and add them here. Create an instance of PanelDevice for each device in the list.
                    panelDevicesList = new List<Device>();
                    // The device list is walked even when this returns false; bSuccess only
                    // becomes the return value.
                    bSuccess = panelDeviceMgr.GetPanelDevices(m_ScreenMetaObject.Id, out panelDevicesList);

                    this.SuspendLayout();
                    foreach (Device newDev in panelDevicesList)
                    {
                        // Check if the device with this Id is already existing in the screen. If existing, then don't add it to the screen.
                        bFound = false;
                        // Matching by metaobject id keeps a repeated InitScreen from adding a
                        // second control for a device already on the screen.
                        existingPanelDevices = Controls.OfType<PanelDevice>().Where(element => element.MetaObject.Id == newDev.Id);
                        if (existingPanelDevices.Count() > 0)
                        {
                            bFound = true;
                        }

                        if (!bFound)
                        {
                            devInfo = PanelDeviceLibrary.DeviceManager.FindPanelDeviceInfoByDeviceType(newDev.DeviceType);
                            // Zero bounds with the stored device id load an existing device, and
                            // bUndoableCommand false keeps the load off the undo stack.
                            CreatePanelDevice(devInfo.DeviceEnum, 0, 0, 0, 0, null, newDev.Id, false);
                        }
                    }
                    this.ResumeLayout();

                    TrackSelection();
                    this.Refresh();
                }
            }
            catch (Exception)
            {
            }

            // Any exception in the try block is swallowed, and the method then returns whatever
            // bSuccess held, which is false when the bridge service could not be obtained.
            return bSuccess;
        }

        /// <summary>
        /// Create a new screen given a screen number
        /// </summary>
        public virtual bool Create(int devId)
        {
            try
            {
                bool res = false;

                //call the screen manager for getting the screen attributes
                PVcBridgePackage.Interfaces.PVcScreenManager.IPVcScreenManager panelDeviceMgr = Package.GetGlobalService(typeof(PVcBridgePackage.Interfaces.SPVcBridgeServices))
                    as PVcBridgePackage.Interfaces.PVcScreenManager.IPVcScreenManager;
                if (panelDeviceMgr != null)
                {
                    // The metaobject is given this control as owner and as its data service before
                    // GetScreen fills it by ref, so that its later property changes can reach the
                    // bridge through the IDeviceDataService methods below.
                    m_ScreenMetaObject = new PanelDeviceLibrary.MetaObjects.ScreenMetaObject(this);
                    m_ScreenMetaObject.Id = devId;
                    m_ScreenMetaObject.SetDeviceDataService(this);
                    res = panelDeviceMgr.GetScreen(devId, ref m_ScreenMetaObject);
                    m_MetaObjectDirty = false;
                    // The GetScreen result is replaced by InitScreen's, so the return value
                    // reflects loading the devices; it is false when the bridge service is
                    // unavailable or an exception is thrown.
                    res = InitScreen();
                }
                return res;
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Deleting screen
        /// </summary>
        public bool Delete()
        {
            // Delegates created from the same method on the same instance compare equal, so these
            // new instances remove the handlers attached in InitScreen.
            this.MouseDown -= new MouseEventHandler(screen_MouseDown);
            this.MouseMove -= new MouseEventHandler(screen_MouseMove);
            this.MouseUp -= new MouseEventHandler(screen_MouseUp);
            this.MouseEnter -= new System.EventHandler(screen_MouseEnter);
            this.MouseLeave -= new System.EventHandler(screen_MouseLeave);
            this.MouseDoubleClick -= new MouseEventHandler(screen_MouseDoubleClick);
            this.DragEnter -= new System.Windows.Forms.DragEventHandler(OnDragEnter);
            this.DragDrop -= new System.Windows.Forms.DragEventHandler(OnDragDrop);

            // Each PanelDevice gets its own Delete before the control collection is emptied.
            foreach (Control panelDevice in Controls)
            {
                if (panelDevice is PanelDevice)
                {
                    PanelDevice pd = (PanelDevice)panelDevice;
                    pd.Delete();
                }
            }
            this.Controls.Clear();
            // The stacked commands refer to devices of this screen by id, so both stacks are
            // emptied with the screen.
            m_UndoCommands.Clear();
            m_RedoCommands.Clear();
            return true;
        }

        #endregion

        /// <summary>
        /// Publishes the selection to the property browser. Each selected device's metaobject is
        /// marked UpdateRuntime and listed; with nothing selected, the screen metaobject is shown
        /// instead, and both remaining branches do the same for that case.
        /// </summary>
        public void TrackSelection()
        {
            if (m_SelContainer == null)
            {
                m_SelContainer = new SelectionContainer();
            }

            m_SelItems = new System.Collections.ArrayList();
            if (m_SelectedPanelDeviceList.Count > 0)
            {
                foreach (PanelDevice pd in m_SelectedPanelDeviceList)
                {
                    pd.MetaObject.UpdateRuntime = true;
                    m_SelItems.Add(pd.MetaObject);
                }
            }
            else if (m_screenEditor.CurrentScreen != null)
            {
                //Show Screen MetaObject's properties as no device is selected and update the screen's metaobject.
                m_ScreenMetaObject.UpdateRuntime = true;
                m_SelItems.Add(m_ScreenMetaObject);
            }
            else
            {
                //Show Screen MetaObject's properties as no device is selected and update the screen's metaobject.
                m_ScreenMetaObject.UpdateRuntime = true;
                m_SelItems.Add(m_ScreenMetaObject);
            }

            // The container's selected objects are replaced on each call; it is then handed to
            // ITrackSelection, and nothing is sent if that service is unavailable.
            m_SelContainer.SelectedObjects = m_SelItems;

            ITrackSelection track = m_ServiceProvider.GetService(typeof(STrackSelection)) as ITrackSelection;
            if (track != null)
            {
                track.OnSelectChange(m_SelContainer);
            }
        }

        /// <summary>
        /// Makes the rectangle have a positive width and height
        /// </summary>
        public void NormalizeRect(ref Rectangle rect)
        {
            // Example: a drag from (100,80) to (60,50) gives X 100, Width −40, Y 80, Height −30;
            // Right is 60 < Left 100, so the result is X 60, Width 40, and likewise Y 50, Height
            // 30.
            Rectangle r = new Rectangle(rect.Location, rect.Size);
            if (rect.Left > rect.Right)
            {
                r.Width = -rect.Width;
                r.X = rect.Right;
            }
            if (rect.Top > rect.Bottom)
            {
                r.Height = -rect.Height;
                r.Y = rect.Bottom;
            }
            rect = r;
        }

        /// <summary>
        /// Marking devices uninitialized makes SelectDevice and SelectDevices call GetProperties
        /// the next time each device is selected, so it shows current values.
        /// </summary>
        public void InvalidatePanelDeviceMetaObjects()
        {
            foreach (Control panelDevice in Controls)
            {
                if (panelDevice is PanelDevice)
                {
                    PanelDevice pd = (PanelDevice)panelDevice;
                    pd.Initialized = false;
                }
            }
        }

        /// <summary>
        /// Reloads the screen metaobject in place from the bridge and marks it clean; it does
        /// nothing when the bridge service is unavailable.
        /// </summary>
        public void RefreshScreenMetaObject()
        {
            PVcBridgePackage.Interfaces.PVcScreenManager.IPVcScreenManager panelDeviceMgr = Package.GetGlobalService(typeof(PVcBridgePackage.Interfaces.SPVcBridgeServices))
                as PVcBridgePackage.Interfaces.PVcScreenManager.IPVcScreenManager;
            if (panelDeviceMgr != null)
            {
                panelDeviceMgr.GetScreen(m_ScreenMetaObject.Id, ref m_ScreenMetaObject);
                m_MetaObjectDirty = false;
            }
        }

        /// <summary>
        /// Refreshes every child PanelDevice and then clears m_UpdateSnapshots.
        /// </summary>
        public void UpdateSnapshots()
        {
            foreach (Control panelDevice in Controls)
            {
                if (panelDevice is PanelDevice)
                {
                    PanelDevice pd = (PanelDevice)panelDevice;
                    pd.Refresh();
                }
            }
            m_UpdateSnapshots = false;
        }

        /// <summary>
        /// After the base refresh, the colour and size follow the metaobject and current zoom.
        /// Example: AbsWidth 320 at ZoomFactor 1.5 gives Width 482, namely 480 plus 2 border
        /// pixels. Exceptions are caught and only inspected, so a failed refresh leaves the
        /// previous size.
        /// </summary>
        public override void Refresh()
        {
            try
            {
                base.Refresh();
                this.BackColor = JALROTIX.PVcCommonLibrary.Designtime.ColorPalette.TranslateColor(m_ScreenMetaObject.BackColor);
                this.Width = (int)(m_ScreenMetaObject.AbsWidth * m_screenEditor.ZoomFactor) + 2;
                this.Height = (int)(m_ScreenMetaObject.AbsHeight * m_screenEditor.ZoomFactor) + 2;
            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace(ex, true);
                StackFrame sf = st.GetFrame(0);
                string filename = sf.GetFileName();
                int linenumber = sf.GetFileLineNumber();
            }
        }

        #region Events/interacting with devices

        /// <summary>
        /// Mouse-down on a child device: ends toolbox placement, then updates the selection and
        /// arms dragging. Only the pressed device's m_bDragging is set here, since
        /// panelDevice_MouseMove checks the flag on the sender and then moves the whole selection.
        /// </summary>
        public void panelDevice_MouseDown(object sender, MouseEventArgs e)
        {
            // if in creation mode release the selection. Reset the cursor to arrow. The panelDevice stays selected
            if (m_bIsToolboxItemSelected)
            {
                ReleaseToolBoxSelectedDevice();
            }

            // Update the selection with the element
            if (sender is PanelDevice)
            {
                PanelDevice pd = (PanelDevice)sender;
                // Ctrl-click toggles: an unselected device joins the selection and starts a drag,
                // while an already selected one is removed and no drag starts.
                if ((Control.ModifierKeys & Keys.Control) == Keys.Control)
                {
                    // If the control key is pressed, add to current selection, else just select that element
                    if (!m_SelectedPanelDeviceList.Contains(pd))
                    {
                        SelectDevice(pd);
                        m_dragStartX = e.X;
                        m_dragStartY = e.Y;
                        pd.UIControl.m_bDragging = true;
                    }
                    else
                    {
                        DeselectDevice(pd);
                    }
                }
                else
                {
                    // A plain click on a device that is already selected keeps the rest of the
                    // selection, so the whole group can be dragged; clicking an unselected device
                    // clears the others first.
                    if (!m_SelectedPanelDeviceList.Contains(pd))
                    {
                        DeselectAllPanelDevices();
                    }
                    m_dragStartX = e.X;
                    m_dragStartY = e.Y;
                    pd.UIControl.m_bDragging = true;
                    SelectDevice(pd);
                }
            }
        }

        /// <summary>
        /// Drags the whole selection by one offset computed from the pressed device's mouse
        /// movement, snapped to the grid when it is visible and clamped so the group stays inside
        /// the screen.
        /// </summary>
        public void panelDevice_MouseMove(object sender, MouseEventArgs e)
        {
            //Move the Panel device if it is being dragged
            if (sender is PanelDevice)
            {
                PanelDevice pd = (PanelDevice)sender;
                if (pd.UIControl.m_bDragging)
                {
                    // Offset since mouse down converted to Abs units. Example: the mouse 30 pixels
                    // right of the start point at zoom 2.0 gives nX 15.
                    var nX = (int)Math.Round((e.X - m_dragStartX) / ZoomFactor);
                    var nY = (int)Math.Round((e.Y - m_dragStartY) / ZoomFactor);

                    // The snap step is two grid cells, the same spacing DrawGrid uses for its
                    // lines; a cell width of 5 gives gridX 10.
                    int gridX = (int)m_ScreenMetaObject.GridCellWidth * 2;
                    int gridY = (int)m_ScreenMetaObject.GridCellHeight * 2;

                    if (m_screenEditor.IsGridVisible)
                    {
                        // X: If the X position is not on the grid and x offset is non-zero, adjust the X offset so that the position of the element's
                        // top-left corner occurs at the next grid coordinate. else just round down the X position
                        if (pd.AbsX % gridX > 0 && nX != 0)
                        {
                            // A device not on a grid line jumps to the next line in the drag
                            // direction, with the offset taken from CalculateNextGridSnapPosition
                            // rather than from the mouse distance.
                            if (nX > 0)
                            {
                                nX = CalculateNextGridSnapPosition(Keys.Right, pd);
                            }
                            else
                            {
                                nX = CalculateNextGridSnapPosition(Keys.Left, pd);
                            }
                        }
                        else
                        {
                            // For a device already on the grid, the offset is cut to a whole
                            // number of steps, toward zero. With gridX 10, nX 17 becomes 10 and nX
                            // −7 becomes 0.
                            nX = (nX / gridX) * gridX;
                        }

                        // Y: If the Y position is not on the grid and y offset is non-zero, adjust the Y offset so that the position of the element's
                        // top-left corner occurs at the next grid coordinate. else just round down the Y position
                        if (pd.AbsY % gridY > 0 && nY != 0)
                        {
                            if (nY > 0)
                            {
                                nY = CalculateNextGridSnapPosition(Keys.Down, pd);
                            }
                            else
                            {
                                nY = CalculateNextGridSnapPosition(Keys.Up, pd);
                            }
                        }
                        else
                        {
                            nY = (nY / gridY) * gridY;
                        }
                    }

                    // The elements being dragged shouldn't cross the screen's boundaries
                    var varSelectedList = m_SelectedPanelDeviceList.OrderByDescending(element => element.AbsX + element.AbsWidth);
                    // The four orderings find the selected devices with the largest right edge,
                    // largest bottom edge, smallest AbsX and smallest AbsY; only those decide the
                    // clamp, and an offset is clamped on at most one side per axis.
                    var varSelectedListOrderByDescTotalHeight = m_SelectedPanelDeviceList.OrderByDescending(element => element.AbsY + element.AbsHeight);
                    var varSelectedListOrderByLeft = m_SelectedPanelDeviceList.OrderBy(element => element.AbsX);
                    var varSelectedListOrderByTop = m_SelectedPanelDeviceList.OrderBy(element => element.AbsY);

                    // Boundary constraint for X offset when moving across to the right
                    // If the actual delta X is exceeding the boundary width of the screen, then adjust the offset accordingly
                    if (varSelectedList.First().AbsX + varSelectedList.First().AbsWidth + nX > (int)(this.ClientRectangle.Width / ZoomFactor))
                    {
                        // Example: ClientRectangle.Width 402 at zoom 2.0 allows 201 units; a right
                        // edge of 190 with nX 20 would reach 210, so nX becomes 11 and that edge
                        // stops at 201.
                        nX = (int)(this.ClientRectangle.Width / ZoomFactor) - (varSelectedList.First().AbsX + varSelectedList.First().AbsWidth);
                    }
                    // If moving to the left then check if the leftmost element would cross the left edge, and adjust the offset accordingly
                    else if (varSelectedListOrderByLeft.First().AbsX + nX < 0)
                    {
                        nX = -(varSelectedListOrderByLeft.First().AbsX);
                    }

                    // Boundary constraint for Y offset when moving down
                    // If the actual delta Y is exceeding the height of the screen, then adjust the offset accordingly
                    if (varSelectedListOrderByDescTotalHeight.First().AbsY + varSelectedListOrderByDescTotalHeight.First().AbsHeight + nY > (int)(this.ClientRectangle.Height / ZoomFactor))
                    {
                        nY = (int)(this.ClientRectangle.Height / ZoomFactor) - (varSelectedListOrderByDescTotalHeight.First().AbsY + varSelectedListOrderByDescTotalHeight.First().AbsHeight);
                    }
                    // If moving up then check if the topmost element would cross the top edge, and adjust the offset accordingly
                    else if (varSelectedListOrderByTop.First().AbsY + nY < 0)
                    {
                        nY = -(varSelectedListOrderByTop.First().AbsY);
                    }

                    //iterate through the selected panel devices list and move them
                    foreach (PanelDevice selectedPd in m_SelectedPanelDeviceList)
                    {
                        // Every selected device gets the same offset, and each has m_bDragging set
                        // so that OnPaint leaves out its selection frame during the drag.
                        selectedPd.UIControl.Move(nX, nY);
                        selectedPd.UIControl.m_bDragging = true;
                    }
                }
            }
        }

        /// <summary>
        /// Ends a drag: it records one bounds undo entry when the group actually moved, shows the
        /// device menu on a right click and republishes the selection. The sender is cast directly,
        /// so this handler must only be attached to PanelDevice controls.
        /// </summary>
        public void panelDevice_MouseUp(object sender, MouseEventArgs e)
        {
            PanelDevice pd = (PanelDevice)sender;
            List<int> listIds = new List<int>();
            int nX = 0;
            int nY = 0;
            bool deviceMoved = false;

            if (pd.UIControl.m_bDragging)
            {
                if (this.SelectedPanelDeviceList.Count > 0)
                {
                    // The first selected device's distance from its metaobject position stands for
                    // the whole group, which received the same offsets during the drag. The value
                    // is read before StopMoving runs on the devices.
                    nX = this.SelectedPanelDeviceList[0].AbsX - this.SelectedPanelDeviceList[0].MetaObject.AbsX;
                    nY = this.SelectedPanelDeviceList[0].AbsY - this.SelectedPanelDeviceList[0].MetaObject.AbsY;
                    if ((nX != 0) || (nY != 0))
                    {
                        deviceMoved = true;
                    }
                }

                //iterate through the selected panel devices list and stop moving them
                foreach (PanelDevice selectedPd in m_SelectedPanelDeviceList)
                {
                    // Each device is told to stop moving and has its drag flag cleared; its id
                    // goes into the undo record.
                    selectedPd.UIControl.StopMoving();
                    selectedPd.UIControl.m_bDragging = false;
                    listIds.Add(selectedPd.MetaObject.Id);
                }

                if (listIds.Count > 0)
                {
                    if (deviceMoved)
                    {
                        // Insert undo/redo command to undo stack
                        InsertBoundsChangedCommandToUndoStack(listIds, nX, nY, 0, 0, this);
                    }
                }
            }

            // The device context menu opens at the click point in the clicked device's own
            // coordinates.
            if (e.Button == MouseButtons.Right)
            {
                Point showLocation = new Point(e.X, e.Y);
                contextMenuDevice.Show(pd, showLocation);
            }

            TrackSelection();
        }

        /// <summary>
        /// Mouse-down on the empty screen surface. It always clears the selection, then either
        /// places a toolbox item, starts or continues a multipoint drawing, or arms a rubberband
        /// selection.
        /// </summary>
        public void screen_MouseDown(object sender, MouseEventArgs e)
        {
            DeselectAllPanelDevices();

            //if in toolbox mode, create panelDevice with left top = current click point
            if (m_bIsToolboxItemSelected)
            {
                // Get the currently selected item from VS Toolbox and instantiate
                // that device on the screen.
                IVsToolbox2 toolbox2 = (IVsToolbox2)m_ServiceProvider.GetService(typeof(SVsToolbox));
                // Later clicks of an active multipoint tool also come through here; they find the
                // same toolbox item, set the drawing state again and return before a rubberband is
                // armed.
                if (toolbox2 != null)
                {
                    IOleDataObject iDataBuiOject;
                    toolbox2.GetData(out iDataBuiOject);
                    if (iDataBuiOject != null)
                    {
                        OleDataObject oleDataBuiOject = new OleDataObject(iDataBuiOject);
                        if (oleDataBuiOject.GetDataPresent(typeof(PanelDeviceLibrary.PanelDeviceInfo)))
                        {
                            PanelDeviceLibrary.PanelDeviceInfo panelDeviceInfo = (PanelDeviceLibrary.PanelDeviceInfo)(oleDataBuiOject.GetData(typeof(PanelDeviceLibrary.PanelDeviceInfo)));
                            // Single-point devices are created at once with the click as their
                            // top-left corner, and toolbox placement ends in PostCreateDevice.
                            if (panelDeviceInfo.MultiPointDevice == false)
                            {
                                // Example: a click at (125,64) at zoom 2.0 gives 62.5 and 32;
                                // Math.Round rounds halves to even, so pos is (62,32), and a grid
                                // step of 10 then snaps it down to (60,30).
                                Point pos = new Point((int)Math.Round((e.X / ZoomFactor)), (int)Math.Round((e.Y / ZoomFactor)));
                                if (m_screenEditor.IsGridVisible)
                                {
                                    var gridX = (int)m_ScreenMetaObject.GridCellWidth * 2;
                                    var gridY = (int)m_ScreenMetaObject.GridCellHeight * 2;
                                    pos.X = (pos.X / gridX) * gridX;
                                    pos.Y = (pos.Y / gridY) * gridY;
                                }
                                // Zero width and height are passed, so the device's size comes
                                // from PanelDevice.Create; the call records an undo entry.
                                PanelDevice panel = CreatePanelDevice(panelDeviceInfo.DeviceEnum, pos.X, pos.Y, 0, 0, null, 0, true);
                                // Reset the toolbox UI
                                PostCreateDevice(panel);
                                return;
                            }

                            // For multipoint devices only the drawing mode is armed here; vertices
                            // are collected by the mouse-up and mouse-move handlers. Device types
                            // not listed in the switch leave EnumMultiPointTool unchanged.
                            m_bDrawingMultiPoint = true;
                            switch (panelDeviceInfo.DeviceEnum)
                            {
                                case PanelDeviceLibrary.DeviceManager.EnumPanelDeviceType.MOPolygon:
                                    EnumMultiPointTool = MultiPointTool.Polygon;
                                    break;
                                case PanelDeviceLibrary.DeviceManager.EnumPanelDeviceType.MOPolyLineFilled:
                                    EnumMultiPointTool = MultiPointTool.PolyLine;
                                    break;
                                case PanelDeviceLibrary.DeviceManager.EnumPanelDeviceType.MOStraightLineFilled:
                                    EnumMultiPointTool = MultiPointTool.Line;
                                    break;
                                case PanelDeviceLibrary.DeviceManager.EnumPanelDeviceType.MOFreeHandDrawingFilled:
                                    EnumMultiPointTool = MultiPointTool.FreeHand;
                                    break;
                            }
                            return;
                        }
                    }
                }
            }

            //Create a rubberband forming the selection window
            m_ptRubberBand = new Point(e.X, e.Y);
            // The rubberband starts with zero size at the click point; screen_MouseMove grows it
            // and screen_MouseUp consumes it.
            m_bRubberband = true;
            m_rectRubberband.Width = 0;
            m_rectRubberband.Height = 0;
        }

        /// <summary>
        /// While a multipoint drawing is active, only the freehand tool records points on movement,
        /// and every tool repaints so OnPaint can draw the preview. Otherwise movement only updates
        /// a rubberband in progress.
        /// </summary>
        public void screen_MouseMove(object sender, MouseEventArgs e)
        {
            if (m_bDrawingMultiPoint)
            {
                if (EnumMultiPointTool == MultiPointTool.FreeHand)
                {
                    // Freehand points are taken on every move event while drawing, button held or
                    // not, in zoomed client pixels.
                    m_ListMultiPoints.Add(new Point(e.X, e.Y));
                }
                Invalidate();
                return;
            }

            if (m_bRubberband)
            {
                //If the rubberband selection is in effect then determine the size of the selection window and refresh the screen
                m_rectRubberband.Location = m_ptRubberBand;
                Point ptCurPosition = new Point(e.X, e.Y);
                // Width and height become negative when the mouse is left of or above the anchor;
                // NormalizeRect turns them back into a positive rectangle.
                m_rectRubberband.Width = ptCurPosition.X - m_ptRubberBand.X;
                m_rectRubberband.Height = ptCurPosition.Y - m_ptRubberBand.Y;
                NormalizeRect(ref m_rectRubberband);
                Invalidate();
            }
        }

        /// <summary>
        /// Mouse-up on the screen: it adds a multipoint vertex, or finishes a rubberband selection,
        /// and on a right click opens the screen menu at the point later used for context-menu
        /// paste.
        /// </summary>
        public void screen_MouseUp(object sender, MouseEventArgs e)
        {
            // While creating a multi point device, each mouse click represents a vertex. Multiple mouse clicks are required to create the multipoint device.
            if (m_bDrawingMultiPoint)
            {
                // Each click adds one vertex. Polygons and polylines keep collecting until
                // screen_MouseDoubleClick finishes them.
                m_ListMultiPoints.Add(new Point(e.X, e.Y));
                if (EnumMultiPointTool == MultiPointTool.Line)
                {
                    // A straight line is finished exactly when its second point arrives.
                    if (m_ListMultiPoints.Count == 2)
                    {
                        CreateMultiPointDevice();
                    }
                }
                else if (EnumMultiPointTool == MultiPointTool.FreeHand)
                {
                    // Freehand ends on the first mouse up, using the points gathered by
                    // screen_MouseMove since the drawing started.
                    CreateMultiPointDevice();
                }
                Invalidate();
                return;
            }

            if (m_bRubberband)
            {
                // Select all devices that intersect the selection window
                List<PanelDevice> rbPanelDeviceList = new List<PanelDevice>();
                foreach (Control panelDevice in Controls.OfType<PanelDevice>())
                {
                    // The round trip through screen coordinates leaves the bounds in this
                    // control's client pixels, the same space as m_rectRubberband.
                    Rectangle deviceRect = panelDevice.Bounds;
                    deviceRect = this.RectangleToScreen(deviceRect);
                    deviceRect = this.RectangleToClient(deviceRect);
                    // Any overlap is enough: a device only touched by the rubberband is selected
                    // too.
                    if (m_rectRubberband.IntersectsWith(deviceRect))
                    {
                        rbPanelDeviceList.Add((PanelDevice)panelDevice);
                    }
                }
                // SelectDevices replaces the list; the earlier selection was already cleared in
                // screen_MouseDown.
                SelectDevices(rbPanelDeviceList);
            }

            if (e.Button == MouseButtons.Right)
            {
                // The right-click point is kept in client pixels for PastePanelDevices to use as
                // the paste target.
                m_ContextMenuPastePoint.X = e.X;
                m_ContextMenuPastePoint.Y = e.Y;
                contextMenuScreen.Show(this, m_ContextMenuPastePoint);
            }

            // The rubberband ends on every mouse up, including a right click, and the repaint
            // removes its outline.
            m_bRubberband = false;
            Invalidate();
            TrackSelection();
        }

        /// <summary>
        /// Checks whether an item is selected in the VS Toolbox and sets the cursor accordingly.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void screen_MouseEnter(object sender, System.EventArgs e)
        {
            //See if an item is selected in the VS Toolbox
            m_bIsToolboxItemSelected = false;

            // The flag is reset first, so an empty toolbox leaves it false and the cursor
            // unchanged; an item that is not a PanelDeviceInfo also restores the default cursor.
            IVsToolbox2 toolbox2 = (IVsToolbox2)m_ServiceProvider.GetService(typeof(SVsToolbox));
            IOleDataObject iDataBuiOject;
            toolbox2.GetData(out iDataBuiOject);
            if (iDataBuiOject != null)
            {
                OleDataObject oleDataBuiOject = new OleDataObject(iDataBuiOject);
                if (oleDataBuiOject.GetDataPresent(typeof(PanelDeviceLibrary.PanelDeviceInfo)))
                {
                    m_bIsToolboxItemSelected = true;
                    this.Cursor = Cursors.Cross;
                }
                else
                {
                    m_bIsToolboxItemSelected = false;
                    this.Cursor = m_OldCursor;
                }
            }
        }

        /// <summary>
        /// Restores the stored default cursor; m_bIsToolboxItemSelected stays as it is until the
        /// next enter or device creation.
        /// </summary>
        public void screen_MouseLeave(object sender, System.EventArgs e)
        {
            this.Cursor = m_OldCursor;
        }

        /// <summary>
        /// Called on a mouse double click. If a polygon/polyline tool is currently active, it finishes the polygon/polyline and inserts it.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void screen_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // Ends Polygon and PolyLine drawing; a double click has no effect for the other tools
            // or when no drawing is active.
            if (m_bDrawingMultiPoint)
            {
                if (EnumMultiPointTool == MultiPointTool.Polygon || EnumMultiPointTool == MultiPointTool.PolyLine)
                {
                    CreateMultiPointDevice();
                }
            }
        }

        #endregion

        #region Selection Mgmt

        /// <summary>
        /// Clears every child's selected and dragging state, not only those in the list, then
        /// empties the list, raises the selection-changed event and republishes the selection.
        /// </summary>
        public void DeselectAllPanelDevices()
        {
            //Clear the devices' selection state
            foreach (PanelDevice panelDevice in Controls.OfType<PanelDevice>())
            {
                panelDevice.UIControl.DeSelect();
                panelDevice.UIControl.m_bDragging = false;
            }
            m_SelectedPanelDeviceList.Clear();

            //Let anyone who is interested know that the selection changed
            IScreenEditorService service = Package.GetGlobalService(typeof(SScreenEditorService)) as IScreenEditorService;
            service.FirePanelDeviceSelectionChangedEvent();
            TrackSelection();
        }

        /// <summary>
        /// Selects all panel devices on this screen
        /// </summary>
        public void SelectAllPanelDevices()
        {
            //Select all controls on the Screen
            SelectDevices(Controls.OfType<PanelDevice>().ToList());
        }

        /// <summary>
        /// Number of selected devices; together with GetPanelDeviceCount it decides which device
        /// menu items are enabled.
        /// </summary>
        public int GetSelectedPanelDeviceCount()
        {
            return m_SelectedPanelDeviceList.Count();
        }

        public int GetPanelDeviceCount()
        {
            IEnumerable<PanelDevice> panelDevicesList = Controls.OfType<PanelDevice>().Select(element => element);
            return panelDevicesList.Count();
        }

        /// <summary>
        /// Select the device
        /// </summary>
        /// <param name="device"></param>
        public void SelectDevice(PanelDevice device)
        {
            // The device's UI is marked selected even when it is already in the list; the event is
            // raised and properties are loaded only when it is newly added.
            device.UIControl.Select();
            if (!m_SelectedPanelDeviceList.Contains(device))
            {
                m_SelectedPanelDeviceList.Add(device);

                //if the PanelDevice has not been initialized, make sure that the latest values are reflected
                if (!device.Initialized)
                {
                    device.GetProperties();
                }

                //Let listeners know that the selection changed
                IScreenEditorService service = Package.GetGlobalService(typeof(SScreenEditorService)) as IScreenEditorService;
                service.FirePanelDeviceSelectionChangedEvent();
            }
            TrackSelection();
        }

        /// <summary>
        /// Deselect the panelDevice
        /// </summary>
        /// <param name="device"></param>
        public void DeselectDevice(PanelDevice device)
        {
            // Clears the UI state and drag flag unconditionally; the event fires only if the
            // device was actually in the selection.
            device.UIControl.DeSelect();
            device.UIControl.m_bDragging = false;
            if (m_SelectedPanelDeviceList.Contains(device))
            {
                m_SelectedPanelDeviceList.Remove(device);
                IScreenEditorService service = Package.GetGlobalService(typeof(SScreenEditorService)) as IScreenEditorService;
                service.FirePanelDeviceSelectionChangedEvent();
            }
            TrackSelection();
        }

        /// <summary>
        /// Select multiple panelDevices
        /// </summary>
        /// <param name="devices"></param>
        public void SelectDevices(List<PanelDevice> devices)
        {
            //Clear the devices' selection state
            m_SelectedPanelDeviceList.Clear();
            // The list is replaced but the UI state of devices dropped from it is not reset, so
            // callers clear the old selection first, as screen_MouseDown does before a rubberband
            // and DeselectAllPanelDevices does before paste and undo.
            foreach (PanelDevice panelDevice in devices)
            {
                panelDevice.UIControl.Select();
                m_SelectedPanelDeviceList.Add(panelDevice);

                //if the PanelDevice has not been initialized, make sure that the latest values are reflected
                if (!panelDevice.Initialized)
                {
                    panelDevice.GetProperties();
                }
            }

            //Let anyone who is interested know that the selection changed
            IScreenEditorService service = Package.GetGlobalService(typeof(SScreenEditorService)) as IScreenEditorService;
            service.FirePanelDeviceSelectionChangedEvent();
            TrackSelection();
        }

        #endregion

        #region Panel Device Mgmt

        /// <summary>
        /// Creates one PanelDevice through PanelDevice.Create, adds it as a child and brings it to
        /// the front. deviceId 0 makes a new device while a non-zero id loads an existing one; zero
        /// bounds and null points let PanelDevice.Create choose them.
        /// </summary>
        public PanelDevice CreatePanelDevice(PanelDeviceLibrary.DeviceManager.EnumPanelDeviceType devType, int nPosX, int nPosY, int nWidth, int nHeight, List<Point> listPoints, int deviceId, bool bUndoableCommand)
        {
            PanelDevice panelDevice = new PanelDevice();
            // On failure the user sees an error and null comes back, so every caller has to allow
            // for a null device.
            if (!panelDevice.Create(this, devType, nPosX, nPosY, nWidth, nHeight, listPoints, m_ScreenMetaObject.Id, deviceId))
            {
                MessageBox.Show(PanelDeviceLibrary.PVcPanelDeviceLibStrRes.FailedCreateDeviceMessage, PanelDeviceLibrary.PVcPanelDeviceLibStrRes.Error,
                    MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return null;
            }
            Controls.Add(panelDevice);
            // BringToFront gives the new control child index 0, putting it on top of all existing
            // devices.
            panelDevice.BringToFront();

            if (bUndoableCommand)
            {
                // Only devices that the user creates directly are undoable; loading, pasting, UDO
                // creation and undo recreation pass false here and record their own entry or none.
                InsertAddCommandToUndoStack(new List<int> { panelDevice.MetaObject.Id }, this);
            }

            return panelDevice;
        }

        /// <summary>
        /// Turns the collected vertices into a device. The bounding box's top-left becomes the
        /// device position and the vertices are made relative to it, both converted from zoomed
        /// pixels to Abs units.
        /// </summary>
        public PanelDevice CreateMultiPointDevice()
        {
            // With one point or none nothing is created; PostCreateDevice(null) still ends the
            // tool and clears the points.
            if (m_ListMultiPoints.Count <= 1)
            {
                PostCreateDevice(null);
                return null;
            }

            PanelDevice panelDevice = null;
            PVcBridgePackage.Interfaces.PanelDevices.IPVcPanelDevices panelDeviceMgr = Package.GetGlobalService(typeof(PVcBridgePackage.Interfaces.SPVcBridgeServices))
                as PVcBridgePackage.Interfaces.PanelDevices.IPVcPanelDevices;
            if (panelDeviceMgr != null)
            {
                List<Point> listVertices = new List<Point>();
                // Example at zoom 2.0: points (40,60), (100,60), (70,120) give nLeft 40 and nTop
                // 60, relative vertices (0,0), (30,0), (15,30), a position of (20,30), and a size
                // of 31 by 31.
                int nLeft = m_ListMultiPoints.Min(item => item.X);
                int nTop = m_ListMultiPoints.Min(item => item.Y);
                listVertices = (m_ListMultiPoints.Select(x => new Point((int)Math.Round((x.X - nLeft) / ZoomFactor), (int)Math.Round((x.Y - nTop) / ZoomFactor)))).ToList();
                nLeft = (int)Math.Round(nLeft / ZoomFactor);
                nTop = (int)Math.Round(nTop / ZoomFactor);
                // One is added because the vertex coordinates are inclusive: a largest X of 30
                // needs a width of 31.
                int nWidth = listVertices.Max(item => item.X) + 1;
                int nHeight = listVertices.Max(item => item.Y) + 1;

                switch (EnumMultiPointTool)
                {
                    case MultiPointTool.Polygon:
                        {
                            panelDevice = CreatePanelDevice(PanelDeviceLibrary.DeviceManager.EnumPanelDeviceType.MOPolygon, nLeft, nTop, nWidth, nHeight, listVertices, 0, true);
                            break;
                        }
                    case MultiPointTool.FreeHand:
                        {
                            panelDevice = CreatePanelDevice(PanelDeviceLibrary.DeviceManager.EnumPanelDeviceType.MOFreeHandDrawingFilled, nLeft, nTop, nWidth, nHeight, listVertices, 0, true);
                            break;
                        }
                    case MultiPointTool.PolyLine:
                        {
                            panelDevice = CreatePanelDevice(PanelDeviceLibrary.DeviceManager.EnumPanelDeviceType.MOPolyLineFilled, nLeft, nTop, nWidth, nHeight, listVertices, 0, true);
                            break;
                        }
                    case MultiPointTool.Line:
                        {
                            panelDevice = CreatePanelDevice(PanelDeviceLibrary.DeviceManager.EnumPanelDeviceType.MOStraightLineFilled, nLeft, nTop, nWidth, nHeight, listVertices, 0, true);
                            break;
                        }
                }

                // Runs even when CreatePanelDevice returned null, so the tool state is always
                // reset.
                PostCreateDevice(panelDevice);
            }
            return panelDevice;
        }

        /// <summary>
        /// Passes the live selection list itself; DeletePanelDevices clears it at the end, after
        /// the ids have been copied out.
        /// </summary>
        public void DeleteSelectedPanelDevices(bool bUndoableCommand)
        {
            DeletePanelDevices(m_SelectedPanelDeviceList, bUndoableCommand);
        }

        /// <summary>
        /// Deletes devices in the bridge first, and only when that succeeds saves a recreation
        /// record for each one and removes its control. It then clears the selection, refreshes the
        /// function key list and raises the selection-changed event.
        /// </summary>
        public void DeletePanelDevices(List<PanelDevice> listDevices, bool bUndoableCommand)
        {
            List<string> deviceData;
            PVcBridgePackage.Interfaces.PanelDevices.IPVcPanelDevices panelDeviceMgr = Package.GetGlobalService(typeof(PVcBridgePackage.Interfaces.SPVcBridgeServices))
                as PVcBridgePackage.Interfaces.PanelDevices.IPVcPanelDevices;
            if (panelDeviceMgr != null)
            {
                // The ids are copied into a new list, so they survive the clearing of
                // m_SelectedPanelDeviceList below and can be stored in the undo command.
                List<int> deviceIds = listDevices.Select(x => x.MetaObject.Id).ToList();
                int screenId = m_ScreenMetaObject.Id;
                // deviceData comes back in the same order as deviceIds; the loop below pairs
                // entries by position, so the two lists must have equal length.
                bool res = panelDeviceMgr.DeletePanelDevices(screenId, deviceIds, out deviceData);
                if (res)
                {
                    int deviceDataIndex = 0;
                    foreach (PanelDevice panelDevice in listDevices)
                    {
                        var deviceRecreationBlob = new DeviceRecreationBlob();
                        deviceRecreationBlob.m_DeletedDevice = new Device();
                        deviceRecreationBlob.m_DeletedDevice.Id = panelDevice.MetaObject.Id;
                        deviceRecreationBlob.m_DeletedDevice.DeviceType = PanelDeviceLibrary.DeviceManager.FindPanelDeviceInfoByDesignTimeType(panelDevice.MetaObject.GetType()).DeviceType;
                        // The child index, which is the z-order, is read before any control is
                        // removed, so each saved index reflects the original stacking.
                        deviceRecreationBlob.m_ZIndex = Controls.GetChildIndex(panelDevice);
                        deviceRecreationBlob.m_DeviceData = deviceData[deviceDataIndex];
                        DeviceRecreationBlobList.Add(deviceRecreationBlob);
                        deviceDataIndex++;
                        panelDevice.Delete();
                    }

                    //Remove the devices from the collection
                    foreach (PanelDevice panelDevice in listDevices)
                    {
                        Controls.Remove(panelDevice);
                        panelDevice.Delete();
                    }
                }

                if (bUndoableCommand)
                {
                    InsertDeleteCommandToUndoStack(deviceIds, this);
                }
            }

            // The list may be the one passed in as listDevices, so it is cleared only after both
            // loops are done with it.
            m_SelectedPanelDeviceList.Clear();
            DeselectAllPanelDevices();
            Refresh();

            //Recreate the function key list after the delete. If there's any function key panel device which was deleted, then its function key will be 'unassigned' again.
            PanelDeviceLibrary.IDeviceDataService deviceDataService = this;
            // Deleted function-key devices free their keys in the bridge, so the screen's
            // unassigned-key list is reloaded.
            deviceDataService.RefreshFunctionKeyList();

            //fire Selection Change to update the property browser
            IScreenEditorService service = Package.GetGlobalService(typeof(SScreenEditorService)) as IScreenEditorService;
            service.FirePanelDeviceSelectionChangedEvent();
        }

        /// <summary>
        /// Asks the bridge to create the devices of a user-defined object at the given Abs
        /// position, adds a PanelDevice for each, selects them and records one add entry for all.
        /// It returns true even when the bridge service is unavailable.
        /// </summary>
        public bool CreateUDO(int udoId, int nPosX, int nPosY)
        {
            var panelDeviceMgr = Package.GetGlobalService(typeof(PVcBridgePackage.Interfaces.SPVcBridgeServices))
                as PVcBridgePackage.Interfaces.PVcScreenManager.IPVcScreenManager;
            if (panelDeviceMgr != null)
            {
                bool res = false;
                List<Device> displayDeviceList;
                res = panelDeviceMgr.CreateUDO(m_ScreenMetaObject.Id, udoId, nPosX, nPosY, out displayDeviceList);
                if (!res)
                {
                    MessageBox.Show(PVcScreenEditorPkgStrRes.UDOCreateError, PanelDeviceLibrary.PVcPanelDeviceLibStrRes.Error, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return false;
                }

                List<int> udoIds = new List<int>();
                // Devices that fail to load produce an error message and are left out of both the
                // selection and the undo record.
                foreach (Device dev in displayDeviceList)
                {
                    PanelDevice res1 = CreatePanelDevice(PanelDeviceLibrary.DeviceManager.FindPanelDeviceInfoByDeviceType(dev.DeviceType).DeviceEnum, 0, 0, 0, 0, null, dev.Id, false);
                    if (res1 == null)
                    {
                        MessageBox.Show(PanelDeviceLibrary.PVcPanelDeviceLibStrRes.FailedCreateDeviceMessage, PanelDeviceLibrary.PVcPanelDeviceLibStrRes.Error, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    }
                    else
                    {
                        udoIds.Add(res1.MetaObject.Id);
                    }
                }

                // Select all the UDO panelDevices
                SelectDevices(Controls.OfType<PanelDevice>().Where(x => udoIds.Contains(x.MetaObject.Id)).ToList());

                // No undo entry is made when none of the devices could be created.
                if (udoIds.Count > 0)
                {
                    InsertAddCommandToUndoStack(udoIds, this);
                }
            }
            return true;
        }

        /// <summary>
        /// Saves the selected devices as a named user-defined object in the library after asking
        /// for a name. A name that matches an existing entry, ignoring case, is overwritten only if
        /// the user confirms; declining skips the save but still returns true.
        /// </summary>
        public bool AddUDOToLibrary()
        {
            IScreenEditorService screenEditorService = Package.GetGlobalService(typeof(SScreenEditorService)) as IScreenEditorService;
            var panelDeviceMgr = Package.GetGlobalService(typeof(PVcBridgePackage.Interfaces.SPVcBridgeServices))
                as PVcBridgePackage.Interfaces.PVcScreenManager.IPVcScreenManager;
            if (screenEditorService == null || panelDeviceMgr == null)
            {
                return false;
            }

            //Get the Devices in the Order that they were added.
            var deviceIdsList = m_SelectedPanelDeviceList.OfType<PanelDevice>().OrderByDescending(element => Controls.GetChildIndex(element));
            // The ids go in descending child index, so the device at the back comes first and the
            // front-most device last.
            List<int> ids = new List<int>();
            foreach (PanelDevice dev in deviceIdsList)
            {
                ids.Add(dev.MetaObject.Id);
            }

            using (UDONameDialog udoDialog = new UDONameDialog())
            {
                // A cancelled dialog returns false without contacting the library.
                if (udoDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    //Validate the Name. If a UDO with the given Name already exists, then ask the user whether to overwrite it.
                    int udoLibraryId = 0;
                    bool success = false;
                    bool proceedAhead = true;
                    List<Device> retDevices;
                    // If the library collection can't be read, nothing is saved and false is
                    // returned.
                    success = panelDeviceMgr.GetUDOCollection(out retDevices);
                    if (!success)
                    {
                        return false;
                    }

                    foreach (Device device in retDevices)
                    {
                        String udoName = String.Empty;
                        panelDeviceMgr.GetUDOName(device.Id, out udoName);
                        // Only the first match is considered: Yes removes that entry and goes on
                        // to save, No stops the save.
                        if (udoName.Equals(udoDialog.UDOName, StringComparison.OrdinalIgnoreCase))
                        {
                            if (MessageBox.Show(PVcScreenEditorPkgStrRes.OverWriteUDO, PVcScreenEditorPkgStrRes.Confirm, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                            {
                                int existingUDOLibraryId = device.Id;
                                panelDeviceMgr.RemoveUDOFromLibrary(existingUDOLibraryId, udoName);
                                proceedAhead = true;
                                break;
                            }
                            proceedAhead = false;
                            break;
                        }
                    }

                    // AddUDOToLibrary's returned library id is not used; the library window is
                    // shown after the save.
                    if (proceedAhead)
                    {
                        panelDeviceMgr.AddUDOToLibrary(m_ScreenMetaObject.Id, ids, udoDialog.UDOName, out udoLibraryId);
                        screenEditorService.ShowUDOLib(true);
                    }
                    udoDialog.Dispose();
                    // The library view is refreshed on every confirmed dialog, whether or not a
                    // save happened.
                    screenEditorService.RefreshUDOLib();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Ends toolbox placement and multipoint drawing; with a created device it also selects it
        /// and focuses the editor pane so keyboard commands act on it. Passing null only resets the
        /// tool state.
        /// </summary>
        public void PostCreateDevice(PanelDevice device)
        {
            IVsToolbox2 toolbox2 = (IVsToolbox2)m_ServiceProvider.GetService(typeof(SVsToolbox));
            if (toolbox2 != null)
            {
                // Release the currently selected item from the toolbox
                toolbox2.SelectItem(null);
            }
            // Clearing this flag means the next click on the screen starts a rubberband again
            // instead of placing another device.
            m_bIsToolboxItemSelected = false;
            this.Cursor = m_OldCursor;

            //reset multi point tool settings
            m_bDrawingMultiPoint = false;
            // Vertices are dropped even when creation failed, so the next multipoint drawing
            // starts empty.
            m_ListMultiPoints.Clear();

            // Nothing was created e.g. only one mouse click has been done for a multipoint device.
            if (device != null)
            {
                //if the creation was successful then select the newly created panel device.
                SelectDevice(device);
                ((EditorPane)m_ServiceProvider).SetFocus();
                // SelectDevice has already published the selection; this repeats it after the
                // focus change.
                TrackSelection();
            }
        }

        /// <summary>
        /// Same tool reset as PostCreateDevice but with no device to select; a click on an existing
        /// device uses it to cancel placement.
        /// </summary>
        public void ReleaseToolBoxSelectedDevice()
        {
            //Put the toolbox into a normal selection mode.
            IVsToolbox2 toolbox2 = (IVsToolbox2)m_ServiceProvider.GetService(typeof(SVsToolbox));
            if (toolbox2 != null)
            {
                // Release the currently selected item from the toolbox
                toolbox2.SelectItem(null);
            }
            m_bIsToolboxItemSelected = false;
            this.Cursor = m_OldCursor;
            m_bDrawingMultiPoint = false;
            m_ListMultiPoints.Clear();
        }

        #endregion

        /// <summary>
        /// Paints the screen frame, then, except for screen number 1000, the grid, the rubberband
        /// or resize outline, the phantom outlines, the selection frames and the multipoint
        /// preview, in that order so later items draw on top.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            //Set the border based on the nature of the screen
            if (m_ScreenMetaObject.ScreenNum != 1001 && m_ScreenMetaObject.ScreenNum != 1002)
            {
                // The frame is drawn on a window device context because the border lies outside
                // the client area that e.Graphics covers; screens numbered 1001 and 1002 get no
                // frame.
                IntPtr whdc = Handle;
                IntPtr hrgn = IntPtr.Zero;
                // DCX_WINDOW | DCX_CACHE | DCX_LOCKWINDOWUPDATE
                IntPtr hdc = GetDCEx(whdc, hrgn, 0x400 | 0x2 | 0x1);
                using (Graphics g = Graphics.FromHdc(hdc))
                {
                    //Create a rectangle to enclose the screen
                    Rectangle screenRect = new Rectangle(0, 0, this.Width - 1, this.Height - 1);
                    // Screen number 1000 gets the gray frame; every other framed screen gets the
                    // crimson one.
                    if (m_ScreenMetaObject.ScreenNum == 1000)
                    {
                        g.DrawRectangle(BorderPenBanner, screenRect);
                    }
                    else
                    {
                        g.DrawRectangle(BorderPen, screenRect);
                    }
                }
                // Always release the GetDCEx object.
                ReleaseDC(whdc, hdc);
            }

            // Screen number 1000 stops after its frame: no grid, selection frames or multipoint
            // preview are painted on it.
            if (m_ScreenMetaObject.ScreenNum == 1000)
            {
                return;
            }

            if (m_screenEditor.IsGridVisible)
            {
                DrawGrid(e);
            }

            // The rubberband takes precedence; the resize outline is drawn only when no rubberband
            // is active.
            if (m_bRubberband)
            {
                e.Graphics.DrawRectangle(RubberbandPen, m_rectRubberband);
            }
            else if (m_bResizing)
            {
                e.Graphics.DrawRectangle(RubberbandPen, m_rectResize);
            }

            // Draw the phantoms of the Diagnostics and Alarm Banner screens on the other screens
            if (this.GetType() != typeof(DiagnosticsDevice) && this.GetType() != typeof(AlarmBannerDevice))
            {
                // The phantoms appear only on ordinary screens: the DiagnosticsDevice and
                // AlarmBannerDevice types skip this block, and a screen never shows its own
                // phantom. The cached bounds are used unscaled by the zoom factor.
                if (m_ScreenMetaObject.ScreenNum != 1001 && m_DiagDisplayPhantom)
                {
                    Pen diagPhantomPen = new Pen(Color.Black, 1.0f);
                    // The diagnostics phantom is drawn solid; the alarm phantom below uses a 5-on,
                    // 5-off dash so the two can be told apart.
                    e.Graphics.DrawRectangle(diagPhantomPen, m_DiagPhantomLeft, m_DiagPhantomTop, m_DiagPhantomWidth - 2, m_DiagPhantomHeight);
                    diagPhantomPen.Dispose();
                }

                if (m_ScreenMetaObject.ScreenNum != 1002 && m_AlarmDisplayPhantom)
                {
                    float[] dashValues = { 5, 5, 5, 5 };
                    Pen alarmPhantomPen = new Pen(Color.Black, 1.0f);
                    alarmPhantomPen.DashPattern = dashValues;
                    e.Graphics.DrawRectangle(alarmPhantomPen, m_AlarmPhantomLeft, m_AlarmPhantomTop, m_AlarmPhantomWidth - 2, m_AlarmPhantomHeight);
                    alarmPhantomPen.Dispose();
                }
            }

            // Draw rectangles around selected panel devices
            if (!m_bResizing)
            {
                // Frames are skipped for devices being dragged or moved by keyboard, so they don't
                // trail behind the device while it moves.
                foreach (PanelDevice pd in m_SelectedPanelDeviceList)
                {
                    if (!pd.UIControl.m_bDragging && !pd.UIControl.m_bMoving)
                    {
                        Rectangle bound = pd.Bounds;
                        // Inflating by 2 on each side puts the frame 2 pixels outside the device
                        // bounds; a 40 by 20 device gets a 44 by 24 frame.
                        bound.Inflate(new Size(2, 2));
                        e.Graphics.DrawRectangle(SelectionPen, bound);
                    }
                }
            }

            // Freehand is previewed as a connected line, which needs at least two points; the
            // other tools show only their vertices so far.
            if (m_bDrawingMultiPoint)
            {
                //Free hand tool: draw lines between the recorded mouse positions
                if (EnumMultiPointTool == MultiPointTool.FreeHand)
                {
                    if (m_ListMultiPoints.Count > 1)
                    {
                        e.Graphics.DrawLines(Pens.Black, m_ListMultiPoints.ToArray());
                    }
                }
                else
                {
                    //Draw small black squares at each vertex
                    foreach (Point pt in m_ListMultiPoints)
                    {
                        // Each vertex becomes a filled square 5 pixels wide centred on the click
                        // point: a 1 by 1 rectangle inflated by 2 on each side.
                        Rectangle rcVertices = new Rectangle(pt.X, pt.Y, 1, 1);
                        rcVertices.Inflate(new Size(2, 2));
                        e.Graphics.DrawRectangle(Pens.Black, rcVertices);
                        e.Graphics.FillRectangle(Brushes.Black, rcVertices);
                    }
                }
            }
        }

        /// <summary>
        /// Each time the screen becomes visible, it copies the phantom bounds and visibility from
        /// the DiagnosticsDevice and AlarmBannerDevice siblings in the screen editor, so the
        /// outlines reflect those screens as of that moment.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (this.Visible)
            {
                DiagnosticsDevice diagDevice;
                AlarmBannerDevice abDevice;
                PanelDeviceLibrary.MetaObjects.DiagnosticsMetaObject diagScreenMetaObject;
                PanelDeviceLibrary.MetaObjects.AlarmBannerMetaObject abScreeMetaObject;

                // Only a diagnostics device whose metaobject has ScreenNum 1001, and an alarm
                // banner device whose metaobject has ScreenNum 1002, supply phantom data.
                foreach (Control c in m_screenEditor.Controls)
                {
                    if (c is DiagnosticsDevice)
                    {
                        diagDevice = (DiagnosticsDevice)c;
                        diagScreenMetaObject = (PanelDeviceLibrary.MetaObjects.DiagnosticsMetaObject)diagDevice.m_ScreenMetaObject;
                        if (diagScreenMetaObject.ScreenNum == 1001)
                        {
                            m_DiagDisplayPhantom = diagScreenMetaObject.DisplayPhantom;
                            m_DiagPhantomHeight = diagScreenMetaObject.AbsHeight;
                            m_DiagPhantomLeft = diagScreenMetaObject.AbsX;
                            m_DiagPhantomTop = diagScreenMetaObject.AbsY;
                            m_DiagPhantomWidth = diagScreenMetaObject.AbsWidth;
                        }
                    }
                    else if (c is AlarmBannerDevice)
                    {
                        abDevice = (AlarmBannerDevice)c;
                        abScreeMetaObject = (PanelDeviceLibrary.MetaObjects.AlarmBannerMetaObject)abDevice.m_ScreenMetaObject;
                        if (abScreeMetaObject.ScreenNum == 1002)
                        {
                            m_AlarmDisplayPhantom = abScreeMetaObject.DisplayPhantom;
                            m_AlarmPhantomHeight = abScreeMetaObject.AbsHeight;
                            m_AlarmPhantomLeft = abScreeMetaObject.AbsX;
                            m_AlarmPhantomTop = abScreeMetaObject.AbsY;
                            m_AlarmPhantomWidth = abScreeMetaObject.AbsWidth;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Key-down handling for the selection: arrows move, Shift+arrows resize, with Ctrl
        /// choosing 1 instead of 5 units when the grid is hidden, and Delete removes the selection.
        /// Holding a key repeats the action on each auto-repeat key-down.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message m, Keys keyData)
        {
            if ((m.Msg == WM_KEYDOWN) || (m.Msg == WM_SYSKEYDOWN))
            {
                bool bDelete = false;
                int nOffset;
                // With no selection the loop does not run, so arrows and Delete do nothing here
                // and are passed on to the base class.
                foreach (PanelDevice pd in m_SelectedPanelDeviceList)
                {
                    // CalculateNextGridSnapPosition ignores modifier bits, so with the grid
                    // visible Ctrl makes no difference, and the Shift resize cases use the step
                    // derived from the device's AbsX or AbsY rather than from its size.
                    nOffset = CalculateNextGridSnapPosition(keyData, pd);
                    switch (keyData)
                    {
                        case Keys.Up:
                            {
                                pd.UIControl.m_bMoving = true;
                                // The m_bMoving flag, cleared again in ProcessKeyPreview on key
                                // up, hides the selection frame while the device moves.
                                pd.UIControl.Move(0, m_screenEditor.IsGridVisible ? nOffset : -5);
                                break;
                            }
                        case Keys.Up | Keys.Control:
                            {
                                pd.UIControl.m_bMoving = true;
                                pd.UIControl.Move(0, m_screenEditor.IsGridVisible ? nOffset : -1);
                                break;
                            }
                        case Keys.Up | Keys.Shift:
                            {
                                pd.UIControl.Resize(0, m_screenEditor.IsGridVisible ? nOffset : -5);
                                break;
                            }
                        case Keys.Up | Keys.Shift | Keys.Control:
                            {
                                pd.UIControl.Resize(0, m_screenEditor.IsGridVisible ? nOffset : -1);
                                break;
                            }
                        case Keys.Down:
                            {
                                pd.UIControl.m_bMoving = true;
                                pd.UIControl.Move(0, m_screenEditor.IsGridVisible ? nOffset : 5);
                                break;
                            }
                        case Keys.Down | Keys.Control:
                            {
                                pd.UIControl.m_bMoving = true;
                                pd.UIControl.Move(0, m_screenEditor.IsGridVisible ? nOffset : 1);
                                break;
                            }
                        case Keys.Down | Keys.Shift:
                            {
                                pd.UIControl.Resize(0, m_screenEditor.IsGridVisible ? nOffset : 5);
                                break;
                            }
                        case Keys.Down | Keys.Shift | Keys.Control:
                            {
                                pd.UIControl.Resize(0, m_screenEditor.IsGridVisible ? nOffset : 1);
                                break;
                            }
                        case Keys.Left:
                            {
                                pd.UIControl.m_bMoving = true;
                                pd.UIControl.Move(m_screenEditor.IsGridVisible ? nOffset : -5, 0);
                                break;
                            }
                        case Keys.Left | Keys.Control:
                            {
                                pd.UIControl.m_bMoving = true;
                                pd.UIControl.Move(m_screenEditor.IsGridVisible ? nOffset : -1, 0);
                                break;
                            }
                        case Keys.Left | Keys.Shift:
                            {
                                pd.UIControl.Resize(m_screenEditor.IsGridVisible ? nOffset : -5, 0);
                                break;
                            }
                        case Keys.Left | Keys.Shift | Keys.Control:
                            {
                                pd.UIControl.Resize(m_screenEditor.IsGridVisible ? nOffset : -1, 0);
                                break;
                            }
                        case Keys.Right:
                            {
                                pd.UIControl.m_bMoving = true;
                                pd.UIControl.Move(m_screenEditor.IsGridVisible ? nOffset : 5, 0);
                                break;
                            }
                        case Keys.Right | Keys.Control:
                            {
                                pd.UIControl.m_bMoving = true;
                                pd.UIControl.Move(m_screenEditor.IsGridVisible ? nOffset : 1, 0);
                                break;
                            }
                        case Keys.Right | Keys.Shift:
                            {
                                pd.UIControl.Resize(m_screenEditor.IsGridVisible ? nOffset : 5, 0);
                                break;
                            }
                        case Keys.Right | Keys.Shift | Keys.Control:
                            {
                                pd.UIControl.Resize(m_screenEditor.IsGridVisible ? nOffset : 1, 0);
                                break;
                            }
                        // Deletion is only flagged inside the loop: deleting clears
                        // m_SelectedPanelDeviceList, and changing the list while the foreach
                        // enumerates it would throw.
                        case Keys.Delete:
                            {
                                bDelete = true;
                                break;
                            }
                    }
                }

                if (bDelete)
                {
                    DeleteSelectedPanelDevices(true);
                }
            }
            // The base class still sees every key, including the ones handled above.
            return base.ProcessCmdKey(ref m, keyData);
        }

        /// <summary>
        /// Key-up handling: when an arrow key is released it ends keyboard moves and records one
        /// bounds undo entry for the whole key hold, since the offsets are measured against the
        /// metaobject rather than per key repeat.
        /// </summary>
        protected override bool ProcessKeyPreview(ref Message m)
        {
            if (m.Msg == WM_KEYUP || m.Msg == WM_SYSKEYUP)
            {
                List<int> listIds = new List<int>();
                int nX = 0;
                int nY = 0;
                int nW = 0;
                int nH = 0;
                bool deviceMoved = false;

                // Position and size changes of the first selected device stand for the group, as
                // all selected devices received the same Move or Resize calls.
                if (SelectedPanelDeviceList.Count > 0)
                {
                    nX = SelectedPanelDeviceList[0].AbsX - SelectedPanelDeviceList[0].MetaObject.AbsX;
                    nY = SelectedPanelDeviceList[0].AbsY - SelectedPanelDeviceList[0].MetaObject.AbsY;
                    nW = SelectedPanelDeviceList[0].AbsWidth - SelectedPanelDeviceList[0].MetaObject.AbsWidth;
                    nH = SelectedPanelDeviceList[0].AbsHeight - SelectedPanelDeviceList[0].MetaObject.AbsHeight;
                    if ((nX != 0) || (nY != 0) || (nW != 0) || (nH != 0))
                    {
                        deviceMoved = true;
                    }
                }

                // For a key-up message WParam holds the virtual-key code without modifier bits; it
                // is narrowed through long and int to a Keys value.
                Keys keyData = (Keys)(int)(long)m.WParam;
                foreach (PanelDevice selectedPd in m_SelectedPanelDeviceList)
                {
                    // Releasing Ctrl or Shift on its own adds nothing; the record is made when the
                    // arrow key itself comes up.
                    if ((keyData & Keys.KeyCode) == Keys.Up || (keyData & Keys.KeyCode) == Keys.Down || (keyData & Keys.KeyCode) == Keys.Right || (keyData & Keys.KeyCode) == Keys.Left)
                    {
                        selectedPd.UIControl.StopMoving();
                        selectedPd.UIControl.m_bMoving = false;
                        listIds.Add(selectedPd.MetaObject.Id);
                    }
                }

                if (listIds.Count > 0)
                {
                    if (deviceMoved)
                    {
                        // Insert undo/redo command to undo stack
                        InsertBoundsChangedCommandToUndoStack(listIds, nX, nY, nW, nH, this);
                    }
                }

                // Asks the shell to refresh command states, so commands such as Undo reflect the
                // new record; this runs on every key up.
                IVsUIShell uiShell = Package.GetGlobalService(typeof(SVsUIShell)) as IVsUIShell;
                if (uiShell != null)
                {
                    uiShell.UpdateCommandUI(0);
                }
            }
            return base.ProcessKeyPreview(ref m);
        }

        /// <summary>
        /// Handles the DragEnter event if a device is dragged onto the screen.
        /// By default the drag is not allowed in this control.
        /// </summary>
        private void OnDragEnter(object sender, System.Windows.Forms.DragEventArgs e)
        {
            // The drag effect stays at its default unless the data is a single-point toolbox
            // device, which is copied, or a Device with the user-defined-object type string, which
            // takes the allowed effect.
            if (e.Data.GetDataPresent(typeof(PanelDeviceLibrary.PanelDeviceInfo)))
            {
                var panelDeviceInfo = (PanelDeviceLibrary.PanelDeviceInfo)e.Data.GetData(typeof(PanelDeviceLibrary.PanelDeviceInfo));
                // multipoint devices cannot be dropped
                if (panelDeviceInfo.MultiPointDevice == false)
                {
                    e.Effect = DragDropEffects.Copy;
                }
            }
            else if (e.Data.GetDataPresent(typeof(Device)))
            {
                // only user defined objects can be dropped
                var dev = (Device)e.Data.GetData(typeof(Device));
                if (dev.DeviceType == "IMvUserDefinedObject")
                {
                    e.Effect = e.AllowedEffect;
                }
            }
        }

        /// <summary>
        /// Handles the DragDrop event for this control.
        /// </summary>
        private void OnDragDrop(object sender, System.Windows.Forms.DragEventArgs e)
        {
            // The drop point arrives in screen coordinates and is converted to client pixels,
            // optionally snapped to the grid, and then divided by the zoom to get Abs units.
            Point pt = this.PointToClient(new Point(e.X, e.Y));
            if (m_screenEditor.IsGridVisible)
            {
                //Adjust the Position of the device to the Grid
                pt.X = (int)((pt.X / m_ScreenMetaObject.GridCellWidth) * m_ScreenMetaObject.GridCellWidth);
                pt.Y = (int)((pt.Y / m_ScreenMetaObject.GridCellHeight) * m_ScreenMetaObject.GridCellHeight);
            }

            // The effect is reset to None whatever gets dropped, so the drag source never sees a
            // completed move or copy.
            e.Effect = DragDropEffects.None;
            if (e.Data.GetDataPresent(typeof(PanelDeviceLibrary.PanelDeviceInfo)))
            {
                var panelDeviceInfo = (PanelDeviceLibrary.PanelDeviceInfo)e.Data.GetData(typeof(PanelDeviceLibrary.PanelDeviceInfo));
                DeselectAllPanelDevices();
                // Unlike a toolbox click, a dropped device is not rejected for being multipoint
                // here; OnDragEnter is what refuses such drags.
                PanelDevice panel = CreatePanelDevice(panelDeviceInfo.DeviceEnum, (int)(pt.X / ZoomFactor), (int)(pt.Y / ZoomFactor), 0, 0, null, 0, true);
                // Reset the toolbox UI
                PostCreateDevice(panel);
            }
            else if (e.Data.GetDataPresent(typeof(Device)))
            {
                var dev = (Device)e.Data.GetData(typeof(Device));
                if (dev.DeviceType == "IMvUserDefinedObject")
                {
                    DeselectAllPanelDevices();
                    // Focus goes to the editor pane after the UDO is created, as PostCreateDevice
                    // does for single devices.
                    CreateUDO(dev.Id, (int)(pt.X / ZoomFactor), (int)(pt.Y / ZoomFactor));
                    ((EditorPane)m_ServiceProvider).SetFocus();
                }
            }
        }

        /// <summary>
        /// Opens the property browser through the project service; it does nothing when that
        /// service is unavailable.
        /// </summary>
        private void menuScreenProperties_Click(object sender, EventArgs e)
        {
            PVcPrjOrgPackage.Interfaces.IPVcPrjOrgService minosService = Package.GetGlobalService(typeof(PVcPrjOrgPackage.Interfaces.SPVcPrjOrgService))
                as PVcPrjOrgPackage.Interfaces.IPVcPrjOrgService;
            if (minosService != null)
            {
                minosService.ShowPropertyBrowser();
            }
        }

        /// <summary>
        /// Makes this screen's number the project's startup screen via the project service.
        /// </summary>
        private void menuScreenSetAsStartup_Click(object sender, EventArgs e)
        {
            PVcPrjOrgPackage.Interfaces.IPVcPrjOrgService minosService = Package.GetGlobalService(typeof(PVcPrjOrgPackage.Interfaces.SPVcPrjOrgService))
                as PVcPrjOrgPackage.Interfaces.IPVcPrjOrgService;
            if (minosService != null)
            {
                minosService.SetStartupScreen(m_ScreenMetaObject.ScreenNum);
            }
        }

        /// <summary>
        /// true marks a context-menu paste, which places the copied devices at
        /// m_ContextMenuPastePoint.
        /// </summary>
        private void menuScreenPaste_Click(object sender, EventArgs e)
        {
            m_screenEditor.DoPaste(true);
        }

        private void menuScreenZoomIn_Click(object sender, EventArgs e)
        {
            m_screenEditor.ZoomIn();
        }

        private void menuScreenZoomOut_Click(object sender, EventArgs e)
        {
            m_screenEditor.ZoomOut();
        }

        private void menuScreenShowGrid_Click(object sender, EventArgs e)
        {
            m_screenEditor.ToggleGrid();
        }

        /// <summary>
        /// Updates the screen menu each time before it opens. The string keys must match the item
        /// Name values set in InitializeComponent, or the lookup returns null.
        /// </summary>
        private void contextMenuScreen_Opening(object sender, CancelEventArgs e)
        {
            if (m_ScreenMetaObject.ScreenNum == 1001 ||
                m_ScreenMetaObject.ScreenNum == 1002)
            {
                contextMenuScreen.Items["menuScreenSetAsStartup"].Enabled = false;
            }
            // Paste, zoom and grid items follow the editor's current state, and the grid item's
            // text names the action that a click will perform.
            contextMenuScreen.Items["menuScreenPaste"].Enabled = m_screenEditor.CanPaste();
            contextMenuScreen.Items["menuScreenZoomIn"].Enabled = m_screenEditor.CanZoomIn();
            contextMenuScreen.Items["menuScreenZoomOut"].Enabled = m_screenEditor.CanZoomOut();
            if (m_screenEditor.IsGridVisible)
            {
                contextMenuScreen.Items["menuScreenShowGrid"].Text = PVcScreenEditorPkgStrRes.HideGrid;
            }
            else
            {
                contextMenuScreen.Items["menuScreenShowGrid"].Text = PVcScreenEditorPkgStrRes.ShowGrid;
            }
        }

        private void menuDeviceCut_Click(object sender, EventArgs e)
        {
            m_screenEditor.DoCut();
        }

        private void menuDeviceCopy_Click(object sender, EventArgs e)
        {
            m_screenEditor.DoCopy();
        }

        private void menuDeviceProperties_Click(object sender, EventArgs e)
        {
            // invoke the property browser
            PVcPrjOrgPackage.Interfaces.IPVcPrjOrgService projectMgr = Package.GetGlobalService(typeof(PVcPrjOrgPackage.Interfaces.SPVcPrjOrgService))
                as PVcPrjOrgPackage.Interfaces.IPVcPrjOrgService;
            if (projectMgr != null)
            {
                projectMgr.ShowPropertyBrowser();
            }
        }

        private void menuDeviceDelete_Click(object sender, EventArgs e)
        {
            DeleteSelectedPanelDevices(true);
        }

        private void menuDeviceBringToFront_Click(object sender, EventArgs e)
        {
            BringDevicesToFront();
        }

        private void menuDeviceSendToBack_Click(object sender, EventArgs e)
        {
            SendDevicesToBack();
        }

        private void menuAddToLibrary_Click(object sender, EventArgs e)
        {
            AddUDOToLibrary();
        }

        private void contextMenuDevice_Opening(object sender, CancelEventArgs e)
        {
            // Z-order items are enabled only for exactly one selected device with at least one
            // other device on the screen, because the z-order methods act on element [0] alone;
            // for example, 1 selected of 1 in total disables them.
            bool zOrder = (((GetSelectedPanelDeviceCount() == 1) && (GetSelectedPanelDeviceCount() != GetPanelDeviceCount())));
            contextMenuDevice.Items["menuDeviceBringToFront"].Enabled = zOrder;
            contextMenuDevice.Items["menuDeviceSendToBack"].Enabled = zOrder;
            zOrder = (GetSelectedPanelDeviceCount() > 0);
            contextMenuDevice.Items["menuAddToLibrary"].Enabled = zOrder;
        }

        /// <summary>
        /// Draws dotted lines every two grid cells in zoomed pixels. Example: cell width 5 at zoom
        /// 1.5 steps by 15 pixels; each float position is rounded before drawing, so the
        /// accumulated error never exceeds half a pixel.
        /// </summary>
        public void DrawGrid(PaintEventArgs e)
        {
            //draw vertical lines in the surface area rectangle
            Rectangle surfaceRect = this.ClientRectangle;

            //step by twice the horizontal cell size until the width of the screen is reached
            for (float i = 0; i < surfaceRect.Width; i += m_ScreenMetaObject.GridCellWidth * ZoomFactor * 2)
            {
                e.Graphics.DrawLine(GridPenThin, new Point((int)Math.Round(i), 0), new Point((int)Math.Round(i), surfaceRect.Height));
            }

            //draw horizontal lines in the surface area rectangle
            //step by twice the vertical cell size until the height of the screen is reached
            for (float i = 0; i < surfaceRect.Height; i += m_ScreenMetaObject.GridCellHeight * ZoomFactor * 2)
            {
                e.Graphics.DrawLine(GridPenThin, new Point(0, (int)Math.Round(i)), new Point(surfaceRect.Width, (int)Math.Round(i)));
            }
        }

        /// <summary>
        /// Returns the offset in Abs units that moves the device's top-left corner to the next grid
        /// line in the arrow's direction, with a grid step of two cells. A device already on a
        /// line, or 1 unit past it, jumps a full step, so one key press always moves it. Other keys
        /// return 0.
        /// </summary>
        private int CalculateNextGridSnapPosition(Keys keyData, PanelDevice panelDevice)
        {
            var gridWidth = (int)m_ScreenMetaObject.GridCellWidth * 2;
            var gridHeight = (int)m_ScreenMetaObject.GridCellHeight * 2;
            int nOffset = 0;

            if ((keyData & Keys.KeyCode) == Keys.Up)
            {
                // Example with gridHeight 10: AbsY 23 gives 20 − 23 = −3, moving to 20; AbsY 20
                // gives 0, which becomes −10, moving to 10; AbsY 21 gives −1, which becomes −11,
                // also moving to 10.
                nOffset = (panelDevice.AbsY / gridHeight) * gridHeight - panelDevice.AbsY;
                nOffset = (nOffset == 0) || (nOffset == -1) ? -gridHeight + nOffset : nOffset;
            }
            else if ((keyData & Keys.KeyCode) == Keys.Down)
            {
                // Example with gridHeight 10: AbsY 23 gives 20 − 23 + 10 = 7, moving to 30; AbsY
                // 20 gives 10, moving to 30; AbsY 29 gives 1, which becomes 11, moving to 40.
                nOffset = (panelDevice.AbsY / gridHeight) * gridHeight - panelDevice.AbsY + gridHeight;
                nOffset = (nOffset == 0) || (nOffset == 1) ? gridHeight + nOffset : nOffset;
            }
            else if ((keyData & Keys.KeyCode) == Keys.Left)
            {
                nOffset = (panelDevice.AbsX / gridWidth) * gridWidth - panelDevice.AbsX;
                nOffset = (nOffset == 0) || (nOffset == -1) ? -gridWidth + nOffset : nOffset;
            }
            else if ((keyData & Keys.KeyCode) == Keys.Right)
            {
                nOffset = (panelDevice.AbsX / gridWidth) * gridWidth - panelDevice.AbsX + gridWidth;
                nOffset = (nOffset == 0) || (nOffset == 1) ? gridWidth + nOffset : nOffset;
            }
            return nOffset;
        }

        /// <summary>
        /// Moves every selected device to the smallest AbsY in the selection; with fewer than two
        /// devices nothing happens. Each device's change from its metaobject position goes into one
        /// alignment undo entry.
        /// </summary>
        public void AlignTop()
        {
            if (m_SelectedPanelDeviceList.Count < 2)
            {
                return;
            }

            var orderedByY = m_SelectedPanelDeviceList.OrderBy(element => element.AbsY);
            int nY;
            Dictionary<int, List<int>> offsets = new Dictionary<int, List<int>>();
            foreach (PanelDevice pd in m_SelectedPanelDeviceList)
            {
                pd.AbsY = orderedByY.First().AbsY;
                nY = pd.AbsY - pd.MetaObject.AbsY;
                pd.SetPos();
                // Offsets are stored as [x, y] per device id, the format
                // ChangeAlignmentPropertyForUndoRedo adds back; a device id can appear only once
                // since Dictionary.Add throws on duplicates.
                offsets.Add(pd.MetaObject.Id, new List<int> { 0, nY });
            }

            if (offsets.Count > 0)
            {
                // Insert undo/redo command to undo stack
                InsertAlignmentChangedCommandToUndoStack(offsets, this);
            }
        }

        /// <summary>
        /// Right edges are aligned to the largest right edge. Example: right edges 120 and 200, and
        /// a device 50 wide gets AbsX 150 so its right edge is also 200.
        /// </summary>
        public void AlignRight()
        {
            if (m_SelectedPanelDeviceList.Count < 2)
            {
                return;
            }

            var orderedByRightMostX = m_SelectedPanelDeviceList.OrderByDescending(element => element.AbsX + element.AbsWidth);
            int nX;
            Dictionary<int, List<int>> offsets = new Dictionary<int, List<int>>();
            foreach (PanelDevice pd in m_SelectedPanelDeviceList)
            {
                pd.AbsX = orderedByRightMostX.First().AbsX + orderedByRightMostX.First().AbsWidth - pd.AbsWidth;
                nX = pd.AbsX - pd.MetaObject.AbsX;
                pd.SetPos();
                offsets.Add(pd.MetaObject.Id, new List<int> { nX, 0 });
            }

            if (offsets.Count > 0)
            {
                // Insert undo/redo command to undo stack
                InsertAlignmentChangedCommandToUndoStack(offsets, this);
            }
        }

        /// <summary>
        /// Moves every selected device to the smallest AbsX in the selection and records the x
        /// offsets.
        /// </summary>
        public void AlignLeft()
        {
            if (m_SelectedPanelDeviceList.Count < 2)
            {
                return;
            }

            var orderedByLeftX = m_SelectedPanelDeviceList.OrderBy(element => element.AbsX);
            int nX;
            Dictionary<int, List<int>> offsets = new Dictionary<int, List<int>>();
            foreach (PanelDevice pd in m_SelectedPanelDeviceList)
            {
                pd.AbsX = orderedByLeftX.First().AbsX;
                nX = pd.AbsX - pd.MetaObject.AbsX;
                pd.SetPos();
                offsets.Add(pd.MetaObject.Id, new List<int> { nX, 0 });
            }

            if (offsets.Count > 0)
            {
                // Insert undo/redo command to undo stack
                InsertAlignmentChangedCommandToUndoStack(offsets, this);
            }
        }

        /// <summary>
        /// Bottom edges go to the lowest bottom edge: each device's AbsY becomes that edge minus
        /// its own height.
        /// </summary>
        public void AlignBottom()
        {
            if (m_SelectedPanelDeviceList.Count < 2)
            {
                return;
            }

            var orderedByBottom = m_SelectedPanelDeviceList.OrderByDescending(element => element.AbsY + element.AbsHeight);
            int nY;
            Dictionary<int, List<int>> offsets = new Dictionary<int, List<int>>();
            foreach (PanelDevice pd in m_SelectedPanelDeviceList)
            {
                pd.AbsY = orderedByBottom.First().AbsY + orderedByBottom.First().AbsHeight - pd.AbsHeight;
                nY = pd.AbsY - pd.MetaObject.AbsY;
                pd.SetPos();
                offsets.Add(pd.MetaObject.Id, new List<int> { 0, nY });
            }

            if (offsets.Count > 0)
            {
                // Insert undo/redo command to undo stack
                InsertAlignmentChangedCommandToUndoStack(offsets, this);
            }
        }

        /// <summary>
        /// Horizontal centres are aligned to the centre of the widest device. Example: widest at X
        /// 10 and 100 wide gives a centre of 60, so a device 30 wide gets X 45; halves are cut by
        /// integer division.
        /// </summary>
        public void AlignCenters()
        {
            if (m_SelectedPanelDeviceList.Count < 2)
            {
                return;
            }

            var orderedByWidth = m_SelectedPanelDeviceList.OrderByDescending(element => element.AbsWidth);
            int xPosition = orderedByWidth.First().AbsX + orderedByWidth.First().AbsWidth / 2;
            int nX;
            Dictionary<int, List<int>> offsets = new Dictionary<int, List<int>>();
            foreach (PanelDevice pd in m_SelectedPanelDeviceList)
            {
                pd.AbsX = xPosition - pd.AbsWidth / 2;
                nX = pd.AbsX - pd.MetaObject.AbsX;
                pd.SetPos();
                offsets.Add(pd.MetaObject.Id, new List<int> { nX, 0 });
            }

            if (offsets.Count > 0)
            {
                // Insert undo/redo command to undo stack
                InsertAlignmentChangedCommandToUndoStack(offsets, this);
            }
        }

        /// <summary>
        /// Vertical centres are aligned to the centre of the tallest device, computed the same way
        /// as AlignCenters does for widths.
        /// </summary>
        public void AlignMiddles()
        {
            if (m_SelectedPanelDeviceList.Count < 2)
            {
                return;
            }

            var orderedByHeight = m_SelectedPanelDeviceList.OrderByDescending(element => element.AbsHeight);
            int yPosition = orderedByHeight.First().AbsY + orderedByHeight.First().AbsHeight / 2;
            int nY;
            Dictionary<int, List<int>> offsets = new Dictionary<int, List<int>>();
            foreach (PanelDevice pd in m_SelectedPanelDeviceList)
            {
                pd.AbsY = yPosition - pd.AbsHeight / 2;
                nY = pd.AbsY - pd.MetaObject.AbsY;
                pd.SetPos();
                offsets.Add(pd.MetaObject.Id, new List<int> { 0, nY });
            }

            if (offsets.Count > 0)
            {
                // Insert undo/redo command to undo stack
                InsertAlignmentChangedCommandToUndoStack(offsets, this);
            }
        }

        /// <summary>
        /// Spreads three or more devices evenly between the leftmost and rightmost, which stay put.
        /// When the free space between them is too small, the devices are packed edge to edge
        /// instead, starting from the leftmost or, when that would overflow, ending at the client
        /// area's right edge.
        /// </summary>
        public void DistributeHorizontally()
        {
            if (m_SelectedPanelDeviceList.Count < 3)
            {
                return;
            }

            // The order is copied to a list once, so setting AbsX inside the loops does not
            // reorder the devices being walked.
            List<PanelDevice> orderedByLeftX = m_SelectedPanelDeviceList.OrderBy(element => element.AbsX).ToList();
            Dictionary<int, List<int>> offsets = new Dictionary<int, List<int>>();

            // Example: A at X 0 and 20 wide, B at 30 and 20 wide, C at 100 and 20 wide. The gap
            // from A's right edge to C's left is 80, inner widths total 20, so 60 units of space
            // give 30 per gap and B moves to X 50.
            int rightMostClientCoord = orderedByLeftX.First().AbsX + orderedByLeftX.First().AbsWidth;
            int leftMostXCoord = orderedByLeftX.Last().AbsX;
            int gapSpace = leftMostXCoord - rightMostClientCoord;
            int totalWidth = m_SelectedPanelDeviceList.Sum(item => item.AbsWidth) - orderedByLeftX.First().AbsWidth - orderedByLeftX.Last().AbsWidth;
            int totalSpace = gapSpace - totalWidth;
            int amountToIncrement = totalSpace / (orderedByLeftX.Count() - 1);

            // Only the inner devices move; remainder units from the integer division stay in the
            // last gap.
            if (totalSpace > 0)
            {
                //Iterate through the ordered list and set the left position of each element to the right of the previous element + the space
                for (int i = 1; i < orderedByLeftX.Count() - 1; i++)
                {
                    orderedByLeftX.ElementAt(i).AbsX = orderedByLeftX.ElementAt(i - 1).AbsX + orderedByLeftX.ElementAt(i - 1).AbsWidth + amountToIncrement;
                    int nX = orderedByLeftX.ElementAt(i).AbsX - orderedByLeftX.ElementAt(i).MetaObject.AbsX;
                    orderedByLeftX.ElementAt(i).SetPos();
                    offsets.Add(orderedByLeftX.ElementAt(i).MetaObject.Id, new List<int> { nX, 0 });
                }
            }
            //If the gap width is not sufficient to accommodate all of the devices then place the devices side by side
            else
            {
                // If the devices together are wider than the client area, nothing is changed and
                // no undo entry is made.
                if (m_SelectedPanelDeviceList.Sum(item => item.AbsWidth) > this.ClientRectangle.Width)
                {
                    return;
                }

                // If packing rightward from the first device would overflow, the last device is
                // put at the right edge and the others are packed leftward behind it.
                if (m_SelectedPanelDeviceList.Sum(item => item.AbsWidth) > this.ClientRectangle.Width - orderedByLeftX.First().AbsX)
                {
                    orderedByLeftX.Last().AbsX = this.ClientRectangle.Width - orderedByLeftX.Last().AbsWidth;
                    int nX = orderedByLeftX.Last().AbsX - orderedByLeftX.Last().MetaObject.AbsX;
                    orderedByLeftX.Last().SetPos();
                    offsets.Add(orderedByLeftX.Last().MetaObject.Id, new List<int> { nX, 0 });

                    for (int i = orderedByLeftX.Count() - 2; i >= 0; i--)
                    {
                        orderedByLeftX.ElementAt(i).AbsX = orderedByLeftX.ElementAt(i + 1).AbsX - orderedByLeftX.ElementAt(i).AbsWidth;
                        nX = orderedByLeftX.ElementAt(i).AbsX - orderedByLeftX.ElementAt(i).MetaObject.AbsX;
                        orderedByLeftX.ElementAt(i).SetPos();
                        offsets.Add(orderedByLeftX.ElementAt(i).MetaObject.Id, new List<int> { nX, 0 });
                    }
                }
                else
                {
                    // Otherwise the devices are packed rightward, each one starting at the
                    // previous one's right edge, from the first device's position.
                    for (int i = 1; i < orderedByLeftX.Count(); i++)
                    {
                        orderedByLeftX.ElementAt(i).AbsX = orderedByLeftX.ElementAt(i - 1).AbsX + orderedByLeftX.ElementAt(i - 1).AbsWidth;
                        int nX = orderedByLeftX.ElementAt(i).AbsX - orderedByLeftX.ElementAt(i).MetaObject.AbsX;
                        orderedByLeftX.ElementAt(i).SetPos();
                        offsets.Add(orderedByLeftX.ElementAt(i).MetaObject.Id, new List<int> { nX, 0 });
                    }
                }
            }

            if (offsets.Count > 0)
            {
                // Insert undo/redo command to undo stack
                InsertAlignmentChangedCommandToUndoStack(offsets, this);
            }
        }

        /// <summary>
        /// Vertical counterpart of DistributeHorizontally, working on AbsY and AbsHeight against
        /// the client area height.
        /// </summary>
        public void DistributeVertically()
        {
            if (m_SelectedPanelDeviceList.Count < 3)
            {
                return;
            }

            // The order is taken from the controls' Top in pixels, while all spacing below is
            // computed in AbsY units.
            var orderedByTop = m_SelectedPanelDeviceList.OrderBy(element => element.Top).ToList();
            Dictionary<int, List<int>> offsets = new Dictionary<int, List<int>>();

            int bottomMostClientCoord = orderedByTop.First().AbsY + orderedByTop.First().AbsHeight;
            int topMostYCoord = orderedByTop.Last().AbsY;
            int gapSpace = topMostYCoord - bottomMostClientCoord;
            int totalHeight = m_SelectedPanelDeviceList.Sum(item => item.AbsHeight) - orderedByTop.First().AbsHeight - orderedByTop.Last().AbsHeight;
            int totalSpace = gapSpace - totalHeight;
            int amountToIncrement = totalSpace / (orderedByTop.Count() - 1);

            if (totalSpace > 0)
            {
                for (int i = 1; i < orderedByTop.Count() - 1; i++)
                {
                    orderedByTop.ElementAt(i).AbsY = orderedByTop.ElementAt(i - 1).AbsY + orderedByTop.ElementAt(i - 1).AbsHeight + amountToIncrement;
                    int nY = orderedByTop.ElementAt(i).AbsY - orderedByTop.ElementAt(i).MetaObject.AbsY;
                    orderedByTop.ElementAt(i).SetPos();
                    offsets.Add(orderedByTop.ElementAt(i).MetaObject.Id, new List<int> { 0, nY });
                }
            }
            else
            {
                if (m_SelectedPanelDeviceList.Sum(item => item.AbsHeight) > this.ClientRectangle.Height)
                {
                    return;
                }

                if (m_SelectedPanelDeviceList.Sum(item => item.AbsHeight) > this.ClientRectangle.Height - orderedByTop.First().AbsY)
                {
                    orderedByTop.Last().AbsY = this.ClientRectangle.Height - orderedByTop.Last().AbsHeight;
                    int nY = orderedByTop.Last().AbsY - orderedByTop.Last().MetaObject.AbsY;
                    orderedByTop.Last().SetPos();
                    offsets.Add(orderedByTop.Last().MetaObject.Id, new List<int> { 0, nY });

                    for (int i = orderedByTop.Count() - 2; i >= 0; i--)
                    {
                        orderedByTop.ElementAt(i).AbsY = orderedByTop.ElementAt(i + 1).AbsY - orderedByTop.ElementAt(i).AbsHeight;
                        nY = orderedByTop.ElementAt(i).AbsY - orderedByTop.ElementAt(i).MetaObject.AbsY;
                        orderedByTop.ElementAt(i).SetPos();
                        offsets.Add(orderedByTop.ElementAt(i).MetaObject.Id, new List<int> { 0, nY });
                    }
                }
                else
                {
                    for (int i = 1; i < orderedByTop.Count(); i++)
                    {
                        orderedByTop.ElementAt(i).AbsY = orderedByTop.ElementAt(i - 1).AbsY + orderedByTop.ElementAt(i - 1).AbsHeight;
                        int nY = orderedByTop.ElementAt(i).AbsY - orderedByTop.ElementAt(i).MetaObject.AbsY;
                        orderedByTop.ElementAt(i).SetPos();
                        offsets.Add(orderedByTop.ElementAt(i).MetaObject.Id, new List<int> { 0, nY });
                    }
                }
            }

            if (offsets.Count > 0)
            {
                // Insert undo/redo command to undo stack
                InsertAlignmentChangedCommandToUndoStack(offsets, this);
            }
        }

        /// <summary>
        /// Brings the first selected device to the very front in the bridge and then on screen, and
        /// records an undo entry. As used in these z-order calls, a reference device means the
        /// moved device goes directly behind it, and no reference means the front.
        /// </summary>
        public void BringDevicesToFront()
        {
            PVcBridgePackage.Interfaces.PanelDevices.IPVcPanelDevices panelDeviceMgr = Package.GetGlobalService(typeof(PVcBridgePackage.Interfaces.SPVcBridgeServices))
                as PVcBridgePackage.Interfaces.PanelDevices.IPVcPanelDevices;
            // Ordering by child index puts the front-most device first, because index 0 is on top.
            if (panelDeviceMgr != null)
            {
                //order devices by zindex
                var devicesOrderedByZIndex = Controls.OfType<PanelDevice>().OrderBy(element => Controls.GetChildIndex(element));

                //check if the selected device is already at front, if so then return
                if (devicesOrderedByZIndex.First() == m_SelectedPanelDeviceList[0])
                {
                    return;
                }

                List<Device> panelDeviceList = new List<Device>();
                Device panelDevice = new Device();
                panelDevice.Id = m_SelectedPanelDeviceList[0].MetaObject.Id;
                panelDeviceList.Add(panelDevice);

                //get index of this device and previous device
                var srcIndex = devicesOrderedByZIndex.ToList().IndexOf(m_SelectedPanelDeviceList[0]);
                // For the undo entry, null is the reference for the new front position, and the id
                // of the device directly in front before the move is the reference that puts it
                // back.
                var prevZOrder = (int?)null;
                var newZOrder = (int?)devicesOrderedByZIndex.ElementAt(srcIndex - 1).MetaObject.Id;

                //move the device to the front
                bool res = panelDeviceMgr.ChangeZOrder(m_ScreenMetaObject.Id, panelDeviceList, null);
                // The child index changes only after the bridge accepted the move, so screen and
                // stored order stay alike when the call fails.
                if (res)
                {
                    //update z-order of device on the screen
                    Controls.SetChildIndex(m_SelectedPanelDeviceList[0], 0);
                    // Reselecting republishes the device to the property browser and the selection
                    // listeners after its index changed.
                    SelectDevice(m_SelectedPanelDeviceList[0]);

                    //insert Z-Order undo record
                    InsertZOrderChangedCommandToUndoStack(panelDevice.Id, prevZOrder, newZOrder, this);
                }
            }
        }

        /// <summary>
        /// Sends the first selected device behind the current back-most device, in the bridge and
        /// on screen, and records the undo entry.
        /// </summary>
        public void SendDevicesToBack()
        {
            PVcBridgePackage.Interfaces.PanelDevices.IPVcPanelDevices panelDeviceMgr = Package.GetGlobalService(typeof(PVcBridgePackage.Interfaces.SPVcBridgeServices))
                as PVcBridgePackage.Interfaces.PanelDevices.IPVcPanelDevices;
            if (panelDeviceMgr != null)
            {
                //order panel devices by zindex order
                var devicesOrderedByZIndex = Controls.OfType<PanelDevice>().OrderBy(element => Controls.GetChildIndex(element));

                //check if the selected device is already at back, if so then return
                if (devicesOrderedByZIndex.Last() == m_SelectedPanelDeviceList[0])
                {
                    return;
                }

                //get the child index of the device at the back
                int srcIndex = Controls.GetChildIndex(devicesOrderedByZIndex.Last());

                // The back-most device is the reference, so the moved device is placed directly
                // behind it.
                List<Device> panelDeviceList = new List<Device>();
                Device panelDevice = new Device();
                panelDevice.Id = m_SelectedPanelDeviceList[0].MetaObject.Id;
                panelDeviceList.Add(panelDevice);

                Device refPanelDevice = new Device();
                refPanelDevice.Id = devicesOrderedByZIndex.Last().MetaObject.Id;

                var destIndex = devicesOrderedByZIndex.ToList().IndexOf(m_SelectedPanelDeviceList[0]);
                // Undo data: the back-most device is the reference for the new position, and the
                // device that was directly in front of the moved one, or null if it was at the
                // front, restores the old position.
                var prevZOrder = (int?)refPanelDevice.Id;
                var newZOrder = (destIndex - 1 < 0) ? null : (int?)devicesOrderedByZIndex.ElementAt(destIndex - 1).MetaObject.Id;

                //move the device behind the reference device
                bool res = panelDeviceMgr.ChangeZOrder(m_ScreenMetaObject.Id, panelDeviceList, refPanelDevice);
                if (res)
                {
                    //update z-order of device on the screen
                    Controls.SetChildIndex(m_SelectedPanelDeviceList[0], srcIndex);
                    SelectDevice(m_SelectedPanelDeviceList[0]);

                    //insert Z-Order undo record
                    InsertZOrderChangedCommandToUndoStack(panelDevice.Id, prevZOrder, newZOrder, this);
                }
            }
        }

        /// <summary>
        /// Moves the first selected device one step toward the front, past the device directly in
        /// front of it.
        /// </summary>
        public void BringDevicesForward()
        {
            PVcBridgePackage.Interfaces.PanelDevices.IPVcPanelDevices panelDeviceMgr = Package.GetGlobalService(typeof(PVcBridgePackage.Interfaces.SPVcBridgeServices))
                as PVcBridgePackage.Interfaces.PanelDevices.IPVcPanelDevices;
            if (panelDeviceMgr != null)
            {
                //order devices by zindex
                var devicesOrderedByZIndex = Controls.OfType<PanelDevice>().OrderBy(x => Controls.GetChildIndex(x));

                //check if the selected device is already at front, if so then return
                if (devicesOrderedByZIndex.First() == m_SelectedPanelDeviceList[0])
                {
                    return;
                }

                //initialize vars used to swap z-index
                var destIndex = 0;
                var destContIndex = 0;

                //get index of this device, compute new z-index
                destIndex = devicesOrderedByZIndex.ToList().IndexOf(m_SelectedPanelDeviceList[0]) - 1;
                // The target child index is that of the device being passed, so the swap works
                // even if non-PanelDevice children occupy other indexes.
                destContIndex = Controls.GetChildIndex(devicesOrderedByZIndex.ElementAt(destIndex));

                List<Device> panelDeviceList = new List<Device>();
                Device panelDevice = new Device();
                panelDevice.Id = m_SelectedPanelDeviceList[0].MetaObject.Id;
                panelDeviceList.Add(panelDevice);

                // With a device further in front, the moved device goes behind it; with none, it
                // goes to the front, so the reference is null in that case.
                var prevZOrder = (destIndex - 1 < 0) ? null : (int?)devicesOrderedByZIndex.ElementAt(destIndex - 1).MetaObject.Id;
                var newZOrder = (int?)devicesOrderedByZIndex.ElementAt(destIndex).MetaObject.Id;

                var res1 = false;
                if (destIndex - 1 < 0)
                {
                    res1 = panelDeviceMgr.ChangeZOrder(m_ScreenMetaObject.Id, panelDeviceList, null);
                }
                else
                {
                    Device refPanelDevice = new Device();
                    refPanelDevice.Id = devicesOrderedByZIndex.ElementAt(destIndex - 1).MetaObject.Id;
                    res1 = panelDeviceMgr.ChangeZOrder(m_ScreenMetaObject.Id, panelDeviceList, refPanelDevice);
                }

                if (res1)
                {
                    //update z-ordering of this device on the screen and set the device to selected
                    Controls.SetChildIndex(m_SelectedPanelDeviceList[0], destContIndex);
                    SelectDevice(m_SelectedPanelDeviceList[0]);

                    //add undo/redo record for this change
                    InsertZOrderChangedCommandToUndoStack(panelDevice.Id, prevZOrder, newZOrder, this);
                }
            }
        }

        /// <summary>
        /// Moves the first selected device one step back, behind the device directly behind it,
        /// which serves as the reference.
        /// </summary>
        public void SendDevicesBackward()
        {
            PVcBridgePackage.Interfaces.PanelDevices.IPVcPanelDevices panelDeviceMgr = Package.GetGlobalService(typeof(PVcBridgePackage.Interfaces.SPVcBridgeServices))
                as PVcBridgePackage.Interfaces.PanelDevices.IPVcPanelDevices;
            if (panelDeviceMgr != null)
            {
                //order devices by zindex
                var devicesOrderedByZIndex = Controls.OfType<PanelDevice>().OrderBy(x => Controls.GetChildIndex(x));

                //check if the selected device is already at back, if so then return
                if (devicesOrderedByZIndex.Last() == m_SelectedPanelDeviceList[0])
                {
                    return;
                }

                //initialize vars used to swap z-index
                var destIndex = 0;
                var destContIndex = 0;

                //get index of this device, compute new z-index
                destIndex = devicesOrderedByZIndex.ToList().IndexOf(m_SelectedPanelDeviceList[0]) + 1;
                // As in BringDevicesForward, the target index is the child index of the device
                // being passed.
                destContIndex = Controls.GetChildIndex(devicesOrderedByZIndex.ElementAt(destIndex));

                List<Device> panelDeviceList = new List<Device>();
                Device panelDevice = new Device();
                panelDevice.Id = m_SelectedPanelDeviceList[0].MetaObject.Id;
                panelDeviceList.Add(panelDevice);

                Device refPanelDevice = new Device();
                refPanelDevice.Id = devicesOrderedByZIndex.ElementAt(destIndex).MetaObject.Id;

                var srcIndex = devicesOrderedByZIndex.ToList().IndexOf(m_SelectedPanelDeviceList[0]);
                // Undo data: the passed device is the new-position reference, and the device
                // directly in front before the move, or null at the front, restores the old
                // position.
                var prevZOrder = (int?)refPanelDevice.Id;
                var newZOrder = (srcIndex - 1 < 0) ? null : (int?)devicesOrderedByZIndex.ElementAt(srcIndex - 1).MetaObject.Id;

                bool res1 = panelDeviceMgr.ChangeZOrder(m_ScreenMetaObject.Id, panelDeviceList, refPanelDevice);
                if (res1)
                {
                    //update z-ordering of this device on the screen and set the device to selected
                    Controls.SetChildIndex(m_SelectedPanelDeviceList[0], destContIndex);
                    SelectDevice(m_SelectedPanelDeviceList[0]);

                    //add undo/redo record for this change
                    InsertZOrderChangedCommandToUndoStack(panelDevice.Id, prevZOrder, newZOrder, this);
                }
            }
        }

        /// <summary>
        /// Appends one record per selected device with its metaobject position and size; records
        /// already in ClipboardBlobList are kept.
        /// </summary>
        public void CreateClipboardBlob()
        {
            foreach (PanelDevice pd in m_SelectedPanelDeviceList)
            {
                DeviceClipboardBlob clipboardRecord = new DeviceClipboardBlob();
                var dev = new Device();
                dev.Id = pd.MetaObject.Id;
                clipboardRecord.m_clipboardDevice = dev;
                clipboardRecord.m_LastPastedX = pd.MetaObject.AbsX;
                clipboardRecord.m_LastPastedY = pd.MetaObject.AbsY;
                clipboardRecord.m_Height = pd.MetaObject.AbsHeight;
                clipboardRecord.m_Width = pd.MetaObject.AbsWidth;
                ClipboardBlobList.Add(clipboardRecord);
            }
        }

        /// <summary>
        /// Creates devices the bridge already made for a paste and positions them. A context-menu
        /// paste puts the group at the click point; otherwise the first paste leaves the devices
        /// where they were created and each later paste shifts them 10 units from their last pasted
        /// position. Every pasted device is selected and one add entry is recorded.
        /// </summary>
        public void PastePanelDevices(List<DeviceClipboardData> deviceClipboardDataList, bool bPasteFromContextMenu)
        {
            //Each repeated paste is drawn at an offset w.r.t the previously pasted one. On the first paste, the device is pasted exactly in the same position from
            //where it was copied. If the paste is from the context menu, the devices are pasted at the clicked point.
            int nPasteOffsetX = 10; //pixels
            int nPasteOffsetY = 10; //pixels
            bool isFirstPaste = true;

            DeselectAllPanelDevices();

            // Example: the leftmost copied X is 40 and the topmost Y is 30; a click at (200,150)
            // gives offsets of 160 and 120, putting the group's top-left at the click.
            if (bPasteFromContextMenu)
            {
                isFirstPaste = false;

                //Sort the copied device list to determine the outermost devices.
                var deviceOrderedByDescRightWidthXPos = deviceClipboardDataList.OrderByDescending(element => element.copiedDevicePos.X + element.copiedDeviceWidth);
                var deviceOrderedByDescBottomWidthYPos = deviceClipboardDataList.OrderByDescending(element => element.copiedDevicePos.Y + element.copiedDeviceHeight);
                var deviceOrderedByXPos = deviceClipboardDataList.OrderBy(element => element.copiedDevicePos.X);
                var deviceOrderedByYPos = deviceClipboardDataList.OrderBy(element => element.copiedDevicePos.Y);

                nPasteOffsetX = m_ContextMenuPastePoint.X - deviceOrderedByXPos.First().copiedDevicePos.X;
                nPasteOffsetY = m_ContextMenuPastePoint.Y - deviceOrderedByYPos.First().copiedDevicePos.Y;

                //If the screen boundary would be crossed, paste the devices at the top-left corner of the screen.
                if (deviceOrderedByDescRightWidthXPos.First().copiedDevicePos.X + deviceOrderedByDescRightWidthXPos.First().copiedDeviceWidth + nPasteOffsetX > m_ScreenMetaObject.AbsWidth ||
                    deviceOrderedByDescBottomWidthYPos.First().copiedDevicePos.Y + deviceOrderedByDescBottomWidthYPos.First().copiedDeviceHeight + nPasteOffsetY > m_ScreenMetaObject.AbsHeight)
                {
                    // A group that would cross the right or bottom edge is moved so its leftmost
                    // and topmost edges sit at 0 instead.
                    nPasteOffsetX = -deviceOrderedByXPos.First().copiedDevicePos.X;
                    nPasteOffsetY = -deviceOrderedByYPos.First().copiedDevicePos.Y;
                }
            }
            else if (ClipboardBlobList.Count > 0)
            {
                // A repeated paste keeps the 10-unit offset unless the last pasted group shifted
                // by 10 would cross the screen edge, in which case it goes to the top-left: a
                // leftmost last X of 30 gives an offset of −30.
                isFirstPaste = false;

                //Sort the last pasted positions to determine the outermost devices
                var deviceOrderedByDescRightWidthXPos = ClipboardBlobList.OrderByDescending(element => element.m_LastPastedX + element.m_Width);
                var deviceOrderedByDescBottomWidthYPos = ClipboardBlobList.OrderByDescending(element => element.m_LastPastedY + element.m_Height);
                var deviceOrderedByXPos = ClipboardBlobList.OrderBy(element => element.m_LastPastedX);
                var deviceOrderedByYPos = ClipboardBlobList.OrderBy(element => element.m_LastPastedY);

                // If the pasted devices would cross the screen boundaries then paste them at the top-left corner of the screen
                if (deviceOrderedByDescRightWidthXPos.First().m_LastPastedX + deviceOrderedByDescRightWidthXPos.First().m_Width + nPasteOffsetX > m_ScreenMetaObject.AbsWidth ||
                    deviceOrderedByDescBottomWidthYPos.First().m_LastPastedY + deviceOrderedByDescBottomWidthYPos.First().m_Height + nPasteOffsetY > m_ScreenMetaObject.AbsHeight)
                {
                    nPasteOffsetX = -deviceOrderedByXPos.First().m_LastPastedX;
                    nPasteOffsetY = -deviceOrderedByYPos.First().m_LastPastedY;
                }
            }

            //Add the newly created devices to the controls
            var deviceDataListOrderedByDescZIndex = deviceClipboardDataList.OrderByDescending(element => element.copiedDeviceZIndex);
            List<int> deviceIds = new List<int>();
            foreach (DeviceClipboardData deviceClipboardData in deviceDataListOrderedByDescZIndex)
            {
                // Devices are created in descending copiedDeviceZIndex order and CreatePanelDevice
                // brings each new one to the front, so the lowest index ends up on top. Devices
                // that fail to load are skipped.
                PanelDevice panelDevice = CreatePanelDevice(PanelDeviceLibrary.DeviceManager.FindPanelDeviceInfoByDeviceType(deviceClipboardData.pastedDevice.DeviceType).DeviceEnum, 0, 0, 0, 0, null, deviceClipboardData.pastedDevice.Id, false);

                //position the newly created device
                if (panelDevice != null)
                {
                    deviceIds.Add(panelDevice.MetaObject.Id);
                    int nLeft = 0;
                    int nTop = 0;

                    // On the first paste the device stays where the bridge put it, and that
                    // position becomes its last pasted position for the next paste.
                    if (isFirstPaste)
                    {
                        var deviceClipboardBlob = new DeviceClipboardBlob();
                        var dev = new Device();
                        dev.Id = deviceClipboardData.copiedDevice.Id;
                        deviceClipboardBlob.m_clipboardDevice = dev;
                        nLeft = panelDevice.MetaObject.AbsX;
                        nTop = panelDevice.MetaObject.AbsY;
                        deviceClipboardBlob.m_LastPastedX = nLeft;
                        deviceClipboardBlob.m_LastPastedY = nTop;
                        ClipboardBlobList.Add(deviceClipboardBlob);
                    }
                    else if (bPasteFromContextMenu)
                    {
                        // Context-menu pastes move relative to where the device was copied and
                        // leave the last pasted records unchanged.
                        nLeft = deviceClipboardData.copiedDevicePos.X + nPasteOffsetX;
                        nTop = deviceClipboardData.copiedDevicePos.Y + nPasteOffsetY;
                    }
                    else
                    {
                        //Update the Paste offset for this device
                        var deviceClipboardBlobForLastPastedXY = ClipboardBlobList.Where(element => element.m_clipboardDevice.Id == deviceClipboardData.copiedDevice.Id);
                        // The record is found by the copied device's id and updated, so the next
                        // paste steps another 10 units from here.
                        nLeft = deviceClipboardBlobForLastPastedXY.First().m_LastPastedX + nPasteOffsetX;
                        nTop = deviceClipboardBlobForLastPastedXY.First().m_LastPastedY + nPasteOffsetY;
                        deviceClipboardBlobForLastPastedXY.First().m_LastPastedX = nLeft;
                        deviceClipboardBlobForLastPastedXY.First().m_LastPastedY = nTop;
                    }

                    panelDevice.AbsX = nLeft;
                    panelDevice.AbsY = nTop;
                    panelDevice.SetPos();
                }
            }

            // The screen is refreshed before the pasted devices are selected, and the add entry is
            // made only when at least one device was created.
            Refresh();

            //select all pasted panel devices
            var pastedDevices = Controls.OfType<PanelDevice>().Where(x => deviceIds.Contains(x.MetaObject.Id));
            SelectDevices(pastedDevices.ToList());

            if (deviceIds.Count > 0)
            {
                InsertAddCommandToUndoStack(deviceIds, this);
            }
        }

        #region Flash devices

        /// <summary>
        /// Flashes PanelDevice children in control order and stops after the deviceId-th one, so
        /// devices 1 through deviceId flash; with deviceId 0 or less the counter never matches and
        /// every device flashes.
        /// </summary>
        public void Flash(int deviceId)
        {
            int i = 0;
            foreach (Control panelDevice in this.Controls)
            {
                if (panelDevice is PanelDevice)
                {
                    ++i;
                    ((PanelDevice)panelDevice).UIControl.Flash();
                    if (i == deviceId)
                    {
                        break;
                    }
                }
            }
        }

        #endregion

        #region Undo/redo

        /// <summary>
        /// Reapplies up to levels commands, stopping early when the redo stack empties; each one
        /// moves back to the undo stack.
        /// </summary>
        public void Redo(int levels)
        {
            for (int i = 1; i <= levels; i++)
            {
                if (m_RedoCommands.Count == 0)
                {
                    break;
                }
                IUndoRedoCommands command = m_RedoCommands.Pop();
                command.Redo();
                m_UndoCommands.Push(command);
            }
        }

        /// <summary>
        /// Undoes up to levels commands, stopping early when the undo stack empties; each one moves
        /// to the redo stack so Redo can reapply it.
        /// </summary>
        public void Undo(int levels)
        {
            for (int i = 1; i <= levels; i++)
            {
                if (m_UndoCommands.Count == 0)
                {
                    break;
                }
                IUndoRedoCommands command = m_UndoCommands.Pop();
                command.Undo();
                m_RedoCommands.Push(command);
            }
        }

        /// <summary>
        /// Each Insert... method wraps one change in its command object and clears the redo stack,
        /// since redoing older commands after a new edit would act on a different state.
        /// </summary>
        public void InsertAddCommandToUndoStack(List<int> deviceIdList, ScreenDevice sd)
        {
            IUndoRedoCommands command = new AddCommand(deviceIdList, sd);
            m_UndoCommands.Push(command);
            m_RedoCommands.Clear();
        }

        public void InsertDeleteCommandToUndoStack(List<int> deviceIdList, ScreenDevice sd)
        {
            IUndoRedoCommands command = new DeleteCommand(deviceIdList, sd);
            m_UndoCommands.Push(command);
            m_RedoCommands.Clear();
        }

        public void InsertPropertyChangedCommandToUndoStack(List<int> deviceIdList, string propName, object propValue, object oldPropValue, ScreenDevice screenDevice)
        {
            IUndoRedoCommands command = new PropertyChangedCommand(deviceIdList, propName, propValue, oldPropValue, screenDevice);
            m_UndoCommands.Push(command);
            m_RedoCommands.Clear();
        }

        public void InsertScreenPropertyChangedCommandToUndoStack(string propName, object propValue, object oldPropValue, ScreenDevice screenDevice)
        {
            IUndoRedoCommands command = new ScreenPropertyChangedCommand(propName, propValue, oldPropValue, screenDevice);
            m_UndoCommands.Push(command);
            m_RedoCommands.Clear();
        }

        /// <summary>
        /// The first reference restores the position after the change and the second the position
        /// before it; the z-order methods above supply them in that order.
        /// </summary>
        public void InsertZOrderChangedCommandToUndoStack(int deviceId, int? newReference, int? oldReference, ScreenDevice screenDevice)
        {
            IUndoRedoCommands command = new ZOrderChangedCommand(deviceId, newReference, oldReference, screenDevice);
            m_UndoCommands.Push(command);
            m_RedoCommands.Clear();
        }

        /// <summary>
        /// The offsets are the change from the old bounds to the new ones, measured on the first
        /// selected device and applied to every listed id.
        /// </summary>
        public void InsertBoundsChangedCommandToUndoStack(List<int> deviceIdList, int xOffset, int yOffset, int wOffset, int hOffset, ScreenDevice screenDevice)
        {
            IUndoRedoCommands command = new BoundsChangedCommand(deviceIdList, xOffset, yOffset, wOffset, hOffset, screenDevice);
            m_UndoCommands.Push(command);
            m_RedoCommands.Clear();
        }

        /// <summary>
        /// Per-device [x, y] offsets, as built by the align and distribute methods.
        /// </summary>
        public void InsertAlignmentChangedCommandToUndoStack(Dictionary<int, List<int>> offsetList, ScreenDevice screenDevice)
        {
            IUndoRedoCommands command = new AlignmentChangedCommand(offsetList, screenDevice);
            m_UndoCommands.Push(command);
            m_RedoCommands.Clear();
        }

        /// <summary>
        /// Recreates deleted devices from their saved records: the bridge restores them, each gets
        /// a PanelDevice, its saved child index is restored and its record is discarded, and the
        /// recreated devices are selected.
        /// </summary>
        public void RecreatePanelDevicesForUndoRedo(List<int> deviceIds)
        {
            DeselectAllPanelDevices();

            // Ids with no saved record are ignored; with no records at all the method returns
            // after clearing the selection.
            List<DeviceRecreationBlob> deviceRecreationBlobList = DeviceRecreationBlobList.Where(x => deviceIds.Contains(x.m_DeletedDevice.Id)).ToList();
            if (deviceRecreationBlobList.Count == 0)
            {
                return;
            }

            PVcBridgePackage.Interfaces.PanelDevices.IPVcPanelDevices panelDeviceMgr = Package.GetGlobalService(typeof(PVcBridgePackage.Interfaces.SPVcBridgeServices))
                as PVcBridgePackage.Interfaces.PanelDevices.IPVcPanelDevices;
            if (panelDeviceMgr != null)
            {
                List<Device> newDevices;
                // The bridge returns the recreated devices; their ids are used to match both the
                // new controls and the saved records.
                bool res = panelDeviceMgr.RecreatePanelDevicesForUndoRedo(m_ScreenMetaObject.Id, deviceRecreationBlobList, out newDevices);
                if (res)
                {
                    foreach (Device dev in newDevices)
                    {
                        // Created without an undo entry, since this already is an undo or redo
                        // step.
                        PanelDevice newPanelDevice = CreatePanelDevice(PanelDeviceLibrary.DeviceManager.FindPanelDeviceInfoByDeviceType(dev.DeviceType).DeviceEnum, 0, 0, 0, 0, null, dev.Id, false);
                        if (newPanelDevice != null)
                        {
                            newPanelDevice.SetPos();
                            newPanelDevice.Refresh();
                        }
                    }

                    foreach (Device dev in newDevices)
                    {
                        var panelDevice = Controls.OfType<PanelDevice>().Where(x => x.MetaObject.Id == dev.Id).First();
                        // Indexes are restored one at a time in newDevices order; every later
                        // SetChildIndex shifts other children, so the final stacking depends on
                        // that order.
                        Controls.SetChildIndex(panelDevice, DeviceRecreationBlobList.Where(x => x.m_DeletedDevice.Id == dev.Id).First().m_ZIndex);
                        DeviceRecreationBlobList.RemoveAll(x => x.m_DeletedDevice.Id == dev.Id);
                    }

                    var newDevicesPresent = Controls.OfType<PanelDevice>().Where(x => (newDevices.Select(y => y.Id).ToList()).Contains(x.MetaObject.Id));
                    SelectDevices(newDevicesPresent.ToList());
                }
            }

            //Refresh Property Browser
            PanelDeviceLibrary.IDeviceDataService deviceDataService = this;
            deviceDataService.RefreshPropertyBrowser();
        }

        /// <summary>
        /// Deletes the listed devices without recording a new undo entry; ids with no control on
        /// this screen are skipped.
        /// </summary>
        public void DeletePanelDevicesForUndoRedo(List<int> deviceIds)
        {
            var deletePanelDevices = Controls.OfType<PanelDevice>().Where(x => deviceIds.Contains(x.MetaObject.Id));
            DeletePanelDevices(deletePanelDevices.ToList(), false);
        }

        /// <summary>
        /// Sets one property on each listed device in the bridge and, when that succeeds, on its
        /// metaobject through reflection, then refreshes and reselects the devices.
        /// </summary>
        public void ChangePanelDevicePropertyForUndoRedo(List<int> deviceIds, string propName, object propValue)
        {
            DeselectAllPanelDevices();

            var panelDeviceList = Controls.OfType<PanelDevice>().Where(element => deviceIds.Contains(element.MetaObject.Id));

            PVcBridgePackage.Interfaces.PanelDevices.IPVcPanelDevices panelDeviceMgr = Package.GetGlobalService(typeof(PVcBridgePackage.Interfaces.SPVcBridgeServices))
                as PVcBridgePackage.Interfaces.PanelDevices.IPVcPanelDevices;
            if (panelDeviceMgr == null)
            {
                return;
            }

            foreach (PanelDevice panelDevice in panelDeviceList)
            {
                Type t = panelDevice.MetaObject.GetType();
                bool res = panelDeviceMgr.SetPanelDeviceProperty(m_ScreenMetaObject.Id, panelDevice.MetaObject.Id, t, propName, propValue);
                if (res)
                {
                    // The value is already in the bridge through SetPanelDeviceProperty;
                    // UpdateRuntime is held false while the reflection setter runs and then
                    // restored to what it was.
                    PropertyInfo prop = t.GetProperty(propName);
                    bool updateState = panelDevice.MetaObject.UpdateRuntime;

                    //Set UpdateRuntime property to false while the value is being set
                    panelDevice.MetaObject.UpdateRuntime = false;
                    prop.SetValue(panelDevice.MetaObject, propValue, null);

                    //Set the UpdateRuntime of the panel device once again to the previous value.
                    panelDevice.MetaObject.UpdateRuntime = updateState;
                    panelDevice.Refresh();

                    //Some device types need their properties to be reloaded
                    if (metaObjectTypes.Contains(panelDevice.MetaObject.GetType()))
                    {
                        // Devices of the metaObjectTypes list reload all their properties after
                        // the change.
                        panelDevice.GetProperties();
                    }
                }
            }

            SelectDevices(panelDeviceList.ToList());

            //Refresh Property Browser
            PanelDeviceLibrary.IDeviceDataService deviceDataService = this;
            deviceDataService.RefreshPropertyBrowser();
        }

        /// <summary>
        /// Puts a device back at a z-position: with no reference it goes to the front at child
        /// index 0, otherwise directly next to the reference device, then it is reselected.
        /// </summary>
        public void ChangeZOrderForUndoRedo(int deviceId, int? referenceDeviceId)
        {
            DeselectAllPanelDevices();

            var panelDevices = Controls.OfType<PanelDevice>().Where(element => deviceId == element.MetaObject.Id);
            var panelDevice = panelDevices.First();

            PVcBridgePackage.Interfaces.PanelDevices.IPVcPanelDevices panelDeviceMgr = Package.GetGlobalService(typeof(PVcBridgePackage.Interfaces.SPVcBridgeServices))
                as PVcBridgePackage.Interfaces.PanelDevices.IPVcPanelDevices;
            if (panelDeviceMgr == null)
            {
                return;
            }

            Device dev = new Device();
            dev.Id = panelDevice.MetaObject.Id;
            Device refDev = new Device();
            if (referenceDeviceId != null)
            {
                // Without a reference id, refDev keeps its default id and is not passed; null goes
                // to the bridge instead.
                refDev.Id = referenceDeviceId.Value;
            }

            // The bridge is updated first; the controls are reordered only when it accepts the
            // change.
            bool res = panelDeviceMgr.ChangeZOrder(m_ScreenMetaObject.Id, new List<Device>(new Device[] { dev }), referenceDeviceId == null ? null : refDev);
            if (res)
            {
                if (referenceDeviceId == null)
                {
                    Controls.SetChildIndex(panelDevice, 0);
                }
                else
                {
                    //Set the z-order relative to the reference device
                    panelDevices = Controls.OfType<PanelDevice>().Where(element => referenceDeviceId == element.MetaObject.Id);
                    var refPanelDevice = panelDevices.First();
                    int panelDeviceIndex = Controls.GetChildIndex(panelDevice);
                    int refPanelDeviceIndex = Controls.GetChildIndex(refPanelDevice);
                    // Moving toward a reference with a higher index takes the reference's index;
                    // otherwise the index after it. Either way the device ends up directly behind
                    // the reference.
                    if (panelDeviceIndex < refPanelDeviceIndex)
                    {
                        Controls.SetChildIndex(panelDevice, Controls.GetChildIndex(panelDevices.First()));
                    }
                    else
                    {
                        Controls.SetChildIndex(panelDevice, Controls.GetChildIndex(panelDevices.First()) + 1);
                    }
                }
                SelectDevice(panelDevice);
            }

            //Refresh Property Browser
            PanelDeviceLibrary.IDeviceDataService deviceDataService = this;
            deviceDataService.RefreshPropertyBrowser();
        }

        /// <summary>
        /// Adds the recorded offsets to each listed device's position and size and reapplies it
        /// with SetPos; for undo the caller supplies the offsets with the sign that reverses the
        /// change.
        /// </summary>
        public void ChangeBoundsForUndoRedo(List<int> deviceIds, int xOffset, int yOffset, int wOffset, int hOffset)
        {
            DeselectAllPanelDevices();

            var panelDevices = Controls.OfType<PanelDevice>().Where(element => deviceIds.Contains(element.MetaObject.Id));
            foreach (PanelDevice panelDevice in panelDevices)
            {
                panelDevice.AbsX += xOffset;
                panelDevice.AbsY += yOffset;
                panelDevice.AbsWidth += wOffset;
                panelDevice.AbsHeight += hOffset;
                panelDevice.SetPos();
            }

            SelectDevices(panelDevices.ToList());

            //Refresh Property Browser
            PanelDeviceLibrary.IDeviceDataService deviceDataService = this;
            deviceDataService.RefreshPropertyBrowser();
        }

        /// <summary>
        /// Sets one screen property in the bridge and, when that succeeds, on the screen metaobject
        /// through reflection with UpdateRuntime held false, then refreshes the screen.
        /// </summary>
        public void ChangeScreenPropertyForUndoRedo(string propName, object propValue)
        {
            DeselectAllPanelDevices();

            PVcBridgePackage.Interfaces.PVcScreenManager.IPVcScreenManager panelDeviceMgr = Package.GetGlobalService(typeof(PVcBridgePackage.Interfaces.SPVcBridgeServices))
                as PVcBridgePackage.Interfaces.PVcScreenManager.IPVcScreenManager;
            if (panelDeviceMgr == null)
            {
                return;
            }

            Type t = m_ScreenMetaObject.GetType();
            bool res = panelDeviceMgr.SetScreenProperty(m_ScreenMetaObject.Id, propName, propValue, t);
            if (res)
            {
                PropertyInfo prop = t.GetProperty(propName);
                bool updateState = m_ScreenMetaObject.UpdateRuntime;

                //Set UpdateRuntime property to false while the value is being set
                m_ScreenMetaObject.UpdateRuntime = false;
                prop.SetValue(m_ScreenMetaObject, propValue, null);

                //Set the UpdateRuntime of the screen once again to the previous value.
                m_ScreenMetaObject.UpdateRuntime = updateState;
                Refresh();
            }

            //Refresh Property Browser
            PanelDeviceLibrary.IDeviceDataService deviceDataService = this;
            deviceDataService.RefreshPropertyBrowser();
        }

        /// <summary>
        /// Adds each device's stored [x, y] offset to its position. Devices are matched by position
        /// in the filtered query, so every id in offsetList must have a control on this screen.
        /// </summary>
        public void ChangeAlignmentPropertyForUndoRedo(Dictionary<int, List<int>> offsetList)
        {
            DeselectAllPanelDevices();

            var panelDevices = Controls.OfType<PanelDevice>().Where(element => offsetList.Keys.Contains(element.MetaObject.Id));
            for (int i = 0; i < offsetList.Count(); i++)
            {
                panelDevices.ElementAt(i).AbsX += offsetList[panelDevices.ElementAt(i).MetaObject.Id][0];
                panelDevices.ElementAt(i).AbsY += offsetList[panelDevices.ElementAt(i).MetaObject.Id][1];
                panelDevices.ElementAt(i).SetPos();
            }

            SelectDevices(panelDevices.ToList());

            //Refresh Property Browser
            PanelDeviceLibrary.IDeviceDataService deviceDataService = this;
            deviceDataService.RefreshPropertyBrowser();
        }

        #endregion

        #region IDeviceDataService interface

        /// <summary>
        /// Screen size in unzoomed Abs units, not the control's pixel size.
        /// </summary>
        public System.Drawing.Size GetScreenSize()
        {
            return new System.Drawing.Size { Width = m_ScreenMetaObject.AbsWidth, Height = m_ScreenMetaObject.AbsHeight };
        }

        /// <summary>
        /// The IDeviceDataService methods below forward a device's request to the bridge with this
        /// screen's id and return false or an empty result when the bridge service is unavailable.
        /// </summary>
        bool PanelDeviceLibrary.IDeviceDataService.SetRuntimePropertyValue<T>(int deviceId, System.Type metaObjectType, string propName, ref T propValue)
        {
            bool res = false;
            PVcBridgePackage.Interfaces.PanelDevices.IPVcPanelDevices panelDeviceMgr = Package.GetGlobalService(typeof(PVcBridgePackage.Interfaces.SPVcBridgeServices))
                as PVcBridgePackage.Interfaces.PanelDevices.IPVcPanelDevices;
            if (panelDeviceMgr != null)
            {
                res = panelDeviceMgr.SetPanelDeviceProperty(m_ScreenMetaObject.Id, deviceId, metaObjectType, propName, propValue);
            }
            return res;
        }

        /// <summary>
        /// Forwards the deletion of the listed records of type T from the given device to the
        /// bridge.
        /// </summary>
        bool PanelDeviceLibrary.IDeviceDataService.DeleteRuntimePanelDeviceT(int deviceId, List<int> listIds, string T)
        {
            bool res = false;
            PVcBridgePackage.Interfaces.PanelDevices.IPVcPanelDevices panelDeviceMgr = Package.GetGlobalService(typeof(PVcBridgePackage.Interfaces.SPVcBridgeServices))
                as PVcBridgePackage.Interfaces.PanelDevices.IPVcPanelDevices;
            if (panelDeviceMgr != null)
            {
                res = panelDeviceMgr.DeletePanelDeviceT(m_ScreenMetaObject.Id, deviceId, listIds, T);
            }
            return res;
        }

        bool PanelDeviceLibrary.IDeviceDataService.SetRuntimeModifies<T>(int deviceId, List<T> modifiedStates, string typeName)
        {
            bool res = false;
            PVcBridgePackage.Interfaces.PanelDevices.IPVcPanelDevices panelDeviceMgr = Package.GetGlobalService(typeof(PVcBridgePackage.Interfaces.SPVcBridgeServices))
                as PVcBridgePackage.Interfaces.PanelDevices.IPVcPanelDevices;
            if (panelDeviceMgr != null)
            {
                res = panelDeviceMgr.SetRuntimeModifies<T>(m_ScreenMetaObject.Id, deviceId, modifiedStates, typeName);
            }
            return res;
        }

        bool PanelDeviceLibrary.IDeviceDataService.SetRuntimeModifiedRow<T>(int deviceId, T modifiedStates, string typeName)
        {
            bool res = false;
            PVcBridgePackage.Interfaces.PanelDevices.IPVcPanelDevices panelDeviceMgr = Package.GetGlobalService(typeof(PVcBridgePackage.Interfaces.SPVcBridgeServices))
                as PVcBridgePackage.Interfaces.PanelDevices.IPVcPanelDevices;
            if (panelDeviceMgr != null)
            {
                res = panelDeviceMgr.SetRuntimeModifiedRow<T>(m_ScreenMetaObject.Id, deviceId, modifiedStates, typeName);
            }
            return res;
        }

        bool PanelDeviceLibrary.IDeviceDataService.SetRuntimeCurrentStateIndex(int deviceId, uint curStateIndex)
        {
            bool res = false;
            PVcBridgePackage.Interfaces.PanelDevices.IPVcPanelDevices panelDeviceMgr = Package.GetGlobalService(typeof(PVcBridgePackage.Interfaces.SPVcBridgeServices))
                as PVcBridgePackage.Interfaces.PanelDevices.IPVcPanelDevices;
            if (panelDeviceMgr != null)
            {
                res = panelDeviceMgr.SetRuntimeCurrentStateIndex(m_ScreenMetaObject.Id, deviceId, curStateIndex);
            }
            return res;
        }

        bool PanelDeviceLibrary.IDeviceDataService.NewRuntimeRecord<T>(int deviceId, T dataInfo, ref int newId, int? curId, string typeName)
        {
            bool res = false;
            PVcBridgePackage.Interfaces.PanelDevices.IPVcPanelDevices panelDeviceMgr = Package.GetGlobalService(typeof(PVcBridgePackage.Interfaces.SPVcBridgeServices))
                as PVcBridgePackage.Interfaces.PanelDevices.IPVcPanelDevices;
            if (panelDeviceMgr != null)
            {
                res = panelDeviceMgr.NewRuntimeRecord<T>(m_ScreenMetaObject.Id, deviceId, dataInfo, ref newId, curId, typeName);
            }
            return res;
        }

        /// <summary>
        /// Copies the first 12 entries of the screen's function key list, so FuncKeyList must hold
        /// at least 12.
        /// </summary>
        void PanelDeviceLibrary.IDeviceDataService.GetFunctionKeyList(out bool[] funcKeyList)
        {
            funcKeyList = new bool[12];
            for (int i = 0; i < 12; i++)
            {
                funcKeyList[i] = m_ScreenMetaObject.FuncKeyList[i];
            }
        }

        /// <summary>
        /// Reloads only the "UnAssignedKeyList" property into the screen metaobject;
        /// DeletePanelDevices calls it so keys of deleted devices show as free again.
        /// </summary>
        void PanelDeviceLibrary.IDeviceDataService.RefreshFunctionKeyList()
        {
            PVcBridgePackage.Interfaces.PVcScreenManager.IPVcScreenManager panelDeviceMgr = Package.GetGlobalService(typeof(PVcBridgePackage.Interfaces.SPVcBridgeServices))
                as PVcBridgePackage.Interfaces.PVcScreenManager.IPVcScreenManager;
            if (panelDeviceMgr != null)
            {
                panelDeviceMgr.GetScreenProperty(m_ScreenMetaObject.Id, "UnAssignedKeyList", ref m_ScreenMetaObject);
            }
        }

        /// <summary>
        /// Asks the shell to refresh the property browser so it shows values changed outside it.
        /// </summary>
        void PanelDeviceLibrary.IDeviceDataService.RefreshPropertyBrowser()
        {
            IVsUIShell uiShell = Package.GetGlobalService(typeof(SVsUIShell)) as IVsUIShell;
            if (uiShell != null)
            {
                uiShell.RefreshPropertyBrowser(0);
            }
        }

        /// <summary>
        /// Reloads each selected device's properties with UpdateRuntime held false, restoring each
        /// flag afterwards, then refreshes the property browser.
        /// </summary>
        void PanelDeviceLibrary.IDeviceDataService.RefreshSelectedPanelDevicesProperties()
        {
            foreach (PanelDevice panelDevice in m_SelectedPanelDeviceList)
            {
                bool updateState = panelDevice.MetaObject.UpdateRuntime;
                panelDevice.MetaObject.UpdateRuntime = false;
                panelDevice.GetProperties();
                //Keep the Update Runtime property as the previous value
                panelDevice.MetaObject.UpdateRuntime = updateState;
            }

            //Refresh Property Browser
            PanelDeviceLibrary.IDeviceDataService deviceDataService = this;
            deviceDataService.RefreshPropertyBrowser();
        }

        /// <summary>
        /// Returns an empty table when the bridge service is unavailable.
        /// </summary>
        DataTable PanelDeviceLibrary.IDeviceDataService.GetScreenList(int deviceId)
        {
            DataTable res = new DataTable();
            PVcBridgePackage.Interfaces.PanelDevices.IPVcPanelDevices panelDeviceMgr = Package.GetGlobalService(typeof(PVcBridgePackage.Interfaces.SPVcBridgeServices))
                as PVcBridgePackage.Interfaces.PanelDevices.IPVcPanelDevices;
            if (panelDeviceMgr != null)
            {
                res = panelDeviceMgr.GetScreenList(m_ScreenMetaObject.Id, deviceId);
            }
            return res;
        }

        /// <summary>
        /// Returns an empty list when the bridge service is unavailable.
        /// </summary>
        List<string> PanelDeviceLibrary.IDeviceDataService.GetTagList()
        {
            List<string> res = new List<string>();
            PVcBridgePackage.Interfaces.PanelDevices.IPVcPanelDevices panelDeviceMgr = Package.GetGlobalService(typeof(PVcBridgePackage.Interfaces.SPVcBridgeServices))
                as PVcBridgePackage.Interfaces.PanelDevices.IPVcPanelDevices;
            if (panelDeviceMgr != null)
            {
                res = panelDeviceMgr.GetTagList();
            }
            return res;
        }

        #endregion

        /// <summary>
        /// The designer container owns both context menus, which were created with it, so disposing
        /// it disposes them.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the screen and device context menus. The Name given to each item here is the key
        /// that the Opening handlers use to find it.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ScreenDevice));
            this.contextMenuScreen = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.menuScreenPaste = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.menuScreenSetAsStartup = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            this.menuScreenShowGrid = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.menuScreenZoomIn = new System.Windows.Forms.ToolStripMenuItem();
            this.menuScreenZoomOut = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.menuScreenProperties = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuDevice = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.menuDeviceCut = new System.Windows.Forms.ToolStripMenuItem();
            this.menuDeviceCopy = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.menuDeviceDelete = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
            this.menuAddToLibrary = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator8 = new System.Windows.Forms.ToolStripSeparator();
            this.menuDeviceBringToFront = new System.Windows.Forms.ToolStripMenuItem();
            this.menuDeviceSendToBack = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.menuDeviceProperties = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuScreen.SuspendLayout();
            this.contextMenuDevice.SuspendLayout();
            this.SuspendLayout();
            // 
            // contextMenuScreen
            // 
            this.contextMenuScreen.AccessibleDescription = null;
            this.contextMenuScreen.AccessibleName = null;
            resources.ApplyResources(this.contextMenuScreen, "contextMenuScreen");
            this.contextMenuScreen.BackgroundImage = null;
            this.contextMenuScreen.Font = null;
            this.contextMenuScreen.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuScreenPaste,
            this.toolStripSeparator1,
            this.menuScreenSetAsStartup,
            this.toolStripSeparator6,
            this.menuScreenShowGrid,
            this.toolStripSeparator5,
            this.menuScreenZoomIn,
            this.menuScreenZoomOut,
            this.toolStripSeparator3,
            this.menuScreenProperties});
            this.contextMenuScreen.Name = "contextMenuScreen";
            this.contextMenuScreen.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuScreen_Opening);
            // 
            // menuScreenPaste
            // 
            this.menuScreenPaste.AccessibleDescription = null;
            this.menuScreenPaste.AccessibleName = null;
            resources.ApplyResources(this.menuScreenPaste, "menuScreenPaste");
            this.menuScreenPaste.BackgroundImage = null;
            this.menuScreenPaste.Name = "menuScreenPaste";
            this.menuScreenPaste.ShortcutKeyDisplayString = null;
            this.menuScreenPaste.Click += new System.EventHandler(this.menuScreenPaste_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.AccessibleDescription = null;
            this.toolStripSeparator1.AccessibleName = null;
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            // 
            // menuScreenSetAsStartup
            // 
            this.menuScreenSetAsStartup.AccessibleDescription = null;
            this.menuScreenSetAsStartup.AccessibleName = null;
            resources.ApplyResources(this.menuScreenSetAsStartup, "menuScreenSetAsStartup");
            this.menuScreenSetAsStartup.BackgroundImage = null;
            this.menuScreenSetAsStartup.Name = "menuScreenSetAsStartup";
            this.menuScreenSetAsStartup.ShortcutKeyDisplayString = null;
            this.menuScreenSetAsStartup.Click += new System.EventHandler(this.menuScreenSetAsStartup_Click);
            // 
            // toolStripSeparator6
            // 
            this.toolStripSeparator6.AccessibleDescription = null;
            this.toolStripSeparator6.AccessibleName = null;
            resources.ApplyResources(this.toolStripSeparator6, "toolStripSeparator6");
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            // 
            // menuScreenShowGrid
            // 
            this.menuScreenShowGrid.AccessibleDescription = null;
            this.menuScreenShowGrid.AccessibleName = null;
            resources.ApplyResources(this.menuScreenShowGrid, "menuScreenShowGrid");
            this.menuScreenShowGrid.BackgroundImage = null;
            this.menuScreenShowGrid.Name = "menuScreenShowGrid";
            this.menuScreenShowGrid.ShortcutKeyDisplayString = null;
            this.menuScreenShowGrid.Click += new System.EventHandler(this.menuScreenShowGrid_Click);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.AccessibleDescription = null;
            this.toolStripSeparator5.AccessibleName = null;
            resources.ApplyResources(this.toolStripSeparator5, "toolStripSeparator5");
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            // 
            // menuScreenZoomIn
            // 
            this.menuScreenZoomIn.AccessibleDescription = null;
            this.menuScreenZoomIn.AccessibleName = null;
            resources.ApplyResources(this.menuScreenZoomIn, "menuScreenZoomIn");
            this.menuScreenZoomIn.BackgroundImage = null;
            this.menuScreenZoomIn.Name = "menuScreenZoomIn";
            this.menuScreenZoomIn.ShortcutKeyDisplayString = null;
            this.menuScreenZoomIn.Click += new System.EventHandler(this.menuScreenZoomIn_Click);
            // 
            // menuScreenZoomOut
            // 
            this.menuScreenZoomOut.AccessibleDescription = null;
            this.menuScreenZoomOut.AccessibleName = null;
            resources.ApplyResources(this.menuScreenZoomOut, "menuScreenZoomOut");
            this.menuScreenZoomOut.BackgroundImage = null;
            this.menuScreenZoomOut.Name = "menuScreenZoomOut";
            this.menuScreenZoomOut.ShortcutKeyDisplayString = null;
            this.menuScreenZoomOut.Click += new System.EventHandler(this.menuScreenZoomOut_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.AccessibleDescription = null;
            this.toolStripSeparator3.AccessibleName = null;
            resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            // 
            // menuScreenProperties
            // 
            this.menuScreenProperties.AccessibleDescription = null;
            this.menuScreenProperties.AccessibleName = null;
            resources.ApplyResources(this.menuScreenProperties, "menuScreenProperties");
            this.menuScreenProperties.BackgroundImage = null;
            this.menuScreenProperties.Name = "menuScreenProperties";
            this.menuScreenProperties.ShortcutKeyDisplayString = null;
            this.menuScreenProperties.Click += new System.EventHandler(this.menuScreenProperties_Click);
            // 
            // contextMenuDevice
            // 
            this.contextMenuDevice.AccessibleDescription = null;
            this.contextMenuDevice.AccessibleName = null;
            resources.ApplyResources(this.contextMenuDevice, "contextMenuDevice");
            this.contextMenuDevice.BackgroundImage = null;
            this.contextMenuDevice.Font = null;
            this.contextMenuDevice.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuDeviceCut,
            this.menuDeviceCopy,
            this.toolStripSeparator2,
            this.menuDeviceDelete,
            this.toolStripSeparator7,
            this.menuAddToLibrary,
            this.toolStripSeparator8,
            this.menuDeviceBringToFront,
            this.menuDeviceSendToBack,
            this.toolStripSeparator4,
            this.menuDeviceProperties});
            this.contextMenuDevice.Name = "contextMenuScreen";
            this.contextMenuDevice.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuDevice_Opening);
            // 
            // menuDeviceCut
            // 
            this.menuDeviceCut.AccessibleDescription = null;
            this.menuDeviceCut.AccessibleName = null;
            resources.ApplyResources(this.menuDeviceCut, "menuDeviceCut");
            this.menuDeviceCut.BackgroundImage = null;
            this.menuDeviceCut.Name = "menuDeviceCut";
            this.menuDeviceCut.ShortcutKeyDisplayString = null;
            this.menuDeviceCut.Click += new System.EventHandler(this.menuDeviceCut_Click);
            // 
            // menuDeviceCopy
            // 
            this.menuDeviceCopy.AccessibleDescription = null;
            this.menuDeviceCopy.AccessibleName = null;
            resources.ApplyResources(this.menuDeviceCopy, "menuDeviceCopy");
            this.menuDeviceCopy.BackgroundImage = null;
            this.menuDeviceCopy.Name = "menuDeviceCopy";
            this.menuDeviceCopy.ShortcutKeyDisplayString = null;
            this.menuDeviceCopy.Click += new System.EventHandler(this.menuDeviceCopy_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.AccessibleDescription = null;
            this.toolStripSeparator2.AccessibleName = null;
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            // 
            // menuDeviceDelete
            // 
            this.menuDeviceDelete.AccessibleDescription = null;
            this.menuDeviceDelete.AccessibleName = null;
            resources.ApplyResources(this.menuDeviceDelete, "menuDeviceDelete");
            this.menuDeviceDelete.BackgroundImage = null;
            this.menuDeviceDelete.Name = "menuDeviceDelete";
            this.menuDeviceDelete.ShortcutKeyDisplayString = null;
            this.menuDeviceDelete.Click += new System.EventHandler(this.menuDeviceDelete_Click);
            // 
            // toolStripSeparator7
            // 
            this.toolStripSeparator7.AccessibleDescription = null;
            this.toolStripSeparator7.AccessibleName = null;
            resources.ApplyResources(this.toolStripSeparator7, "toolStripSeparator7");
            this.toolStripSeparator7.Name = "toolStripSeparator7";
            // 
            // menuAddToLibrary
            // 
            this.menuAddToLibrary.AccessibleDescription = null;
            this.menuAddToLibrary.AccessibleName = null;
            resources.ApplyResources(this.menuAddToLibrary, "menuAddToLibrary");
            this.menuAddToLibrary.BackgroundImage = null;
            this.menuAddToLibrary.Name = "menuAddToLibrary";
            this.menuAddToLibrary.ShortcutKeyDisplayString = null;
            this.menuAddToLibrary.Click += new System.EventHandler(this.menuAddToLibrary_Click);
            // 
            // toolStripSeparator8
            // 
            this.toolStripSeparator8.AccessibleDescription = null;
            this.toolStripSeparator8.AccessibleName = null;
            resources.ApplyResources(this.toolStripSeparator8, "toolStripSeparator8");
            this.toolStripSeparator8.Name = "toolStripSeparator8";
            // 
            // menuDeviceBringToFront
            // 
            this.menuDeviceBringToFront.AccessibleDescription = null;
            this.menuDeviceBringToFront.AccessibleName = null;
            resources.ApplyResources(this.menuDeviceBringToFront, "menuDeviceBringToFront");
            this.menuDeviceBringToFront.BackgroundImage = null;
            this.menuDeviceBringToFront.Name = "menuDeviceBringToFront";
            this.menuDeviceBringToFront.ShortcutKeyDisplayString = null;
            this.menuDeviceBringToFront.Click += new System.EventHandler(this.menuDeviceBringToFront_Click);
            // 
            // menuDeviceSendToBack
            // 
            this.menuDeviceSendToBack.AccessibleDescription = null;
            this.menuDeviceSendToBack.AccessibleName = null;
            resources.ApplyResources(this.menuDeviceSendToBack, "menuDeviceSendToBack");
            this.menuDeviceSendToBack.BackgroundImage = null;
            this.menuDeviceSendToBack.Name = "menuDeviceSendToBack";
            this.menuDeviceSendToBack.ShortcutKeyDisplayString = null;
            this.menuDeviceSendToBack.Click += new System.EventHandler(this.menuDeviceSendToBack_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.AccessibleDescription = null;
            this.toolStripSeparator4.AccessibleName = null;
            resources.ApplyResources(this.toolStripSeparator4, "toolStripSeparator4");
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            // 
            // menuDeviceProperties
            // 
            this.menuDeviceProperties.AccessibleDescription = null;
            this.menuDeviceProperties.AccessibleName = null;
            resources.ApplyResources(this.menuDeviceProperties, "menuDeviceProperties");
            this.menuDeviceProperties.BackgroundImage = null;
            this.menuDeviceProperties.Name = "menuDeviceProperties";
            this.menuDeviceProperties.ShortcutKeyDisplayString = null;
            this.menuDeviceProperties.Click += new System.EventHandler(this.menuDeviceProperties_Click);
            // 
            // ScreenDevice
            // 
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.BackgroundImage = null;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Font = null;
            this.ForeColor = System.Drawing.SystemColors.ControlText;
            this.Name = "ScreenDevice";
            this.contextMenuScreen.ResumeLayout(false);
            this.contextMenuDevice.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}

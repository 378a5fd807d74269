/*
 * Shows one panel device of a screen as a WinForms control in the screen designer, and gives it an
 * owner-drawn tooltip. Create must run first: it creates or adopts the device through the bridge
 * service, builds the matching MetaObject by reflection and sets the ScreenDevice that ZoomFactor,
 * Delete and background painting depend on. Refresh asks the service for a snapshot, loads the
 * resulting PNG from the install folder's www tree, and copies the MetaObject's unzoomed geometry
 * onto the control through the Abs* properties. SetPos sends the control's geometry back and
 * mirrors it into the MetaObject. When the image has transparency, OnPaintBackground fakes
 * see-through drawing by rendering the parent and the sibling devices behind this one into a
 * cached bitmap.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Shell;
using JALROTIX.PanelDeviceLibrary;
using JALROTIX.PanelDeviceLibrary.MetaObjects;
using JALROTIX.PVcBridgePackage.Interfaces.PanelDevices;
using JALROTIX.PVcBridgePackage.Interfaces;
using JALROTIX.CommonLibrary.Designtime;
using JALROTIX.PVcGlobalDataService.Interfaces;
using EnumPanelDeviceType = JALROTIX.PanelDeviceLibrary.DeviceManager.EnumPanelDeviceType;


namespace JALROTIX.PVcScreenEditorPackage
{
   
    #region UI Implementation

    /// <summary>
    /// Win32 interop for the screen editor: SendMessage with an out parameter marshalled as a COM
    /// IUnknown, plus the standard mouse message identifiers.
    /// </summary>
    internal static class NativeMethods
    {
        [DllImport("user32.dll")]
        public static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wp,
            [MarshalAs(UnmanagedType.IUnknown)] out object lp);

        public const int WM_LBUTTONDOWN = 0x0201;
        public const int WM_LBUTTONDBLCLK = 0x0203; 
        public const int WM_RBUTTONDOWN = 0x0204;
        public const int WM_MBUTTONDOWN = 0x0207;
    }

    /// <summary>
    /// Hidden from the designer toolbox, because instances are built only through Create.
    /// </summary>
    [ToolboxItem(false)]
    public class PanelDevice : UserControl
    {

        #region MEMBERS

        /// <summary>
        /// Design-time model of the device. It is replaced by Create and filled in place by the
        /// service calls that pass it by ref.
        /// </summary>
        private MetaObject m_MetaObject = null;
        /// <summary>
        /// Screen the device lives on. It is sent with every bridge service call together with the
        /// MetaObject Id.
        /// </summary>
        private int m_ScreenId = 0;
        /// <summary>
        /// Owning screen, set by Create. It supplies the zoom, receives mouse events and holds the
        /// sibling controls used when painting the background.
        /// </summary>
        private ScreenDevice m_ScreenDevice = null;
        private PanelDeviceUI m_pdUIControl = null;
        private bool m_bInitialized = false;
        /// <summary>
        /// Snapshot drawn by OnPaint. Setting it invalidates the control so the new image shows.
        /// </summary>
        private Image m_BackImage = null;
        /// <summary>
        /// Set by Refresh from IsImageTransparent. When false, OnPaintBackground draws nothing.
        /// </summary>
        private bool m_bIsTransparent = false;

        #endregion

        #region ACCESSORS

        public MetaObject MetaObject
        {
            get
            {
                return m_MetaObject;
            }
            set
            {
                m_MetaObject = value;
            }
        }


        public Image BackImage
        {
            get 
            {
                return m_BackImage; 

            }
            set
            {
                m_BackImage = value;
                this.Invalidate();
            }
        }

        /// <summary>
        /// Read from the owning ScreenDevice, so any Abs* property throws until Create has set
        /// m_ScreenDevice.
        /// </summary>
        public float ZoomFactor
        {
            get
            {
                return m_ScreenDevice.ZoomFactor;
            }

        }

        /// <summary>
        /// The Abs* properties convert between zoomed control pixels and unzoomed device units.
        /// With ZoomFactor 1.5, a Left of 150 reads as AbsX 100, and setting AbsX 101 gives Left =
        /// Math.Round(151.5) = 152.
        /// </summary>
        public int AbsX
        {
            get
            {
                return (int)Math.Round((double)((double)(Left)/this.ZoomFactor));
            }
            set
            {
                this.Left = (int)Math.Round((double)(value*this.ZoomFactor));
            }
        }

        public int AbsY
        {
            get
            {
                return (int)Math.Round((double)((double)(Top) / this.ZoomFactor));
            }
            set
            {
                this.Top = (int)Math.Round((double)(value * this.ZoomFactor));
            }
        }

        public int AbsWidth
        {
            get
            {
                return (int)Math.Round((double)((double)(Width) / this.ZoomFactor));
            }
            set
            {
                this.Width = (int)Math.Round((double)(value * this.ZoomFactor));
            }
        }

        public int AbsHeight
        {
            get
            {
                return (int)Math.Round((double)((double)(Height) / this.ZoomFactor));
            }
            set
            {
                this.Height = (int)Math.Round((double)(value * this.ZoomFactor));
            }
        }


        /// <summary>
        /// Owner-drawn tooltip. Its m_Parent is set in the constructor so it can read this device's
        /// ToolTipInfo.
        /// </summary>
        private PanelDeviceToolTip m_ToolTip = new PanelDeviceToolTip();

        #endregion

        #region PUBLIC METHODS

        /// <summary>
        /// User painting with double buffering cuts flicker. The transparent back colour lets
        /// OnPaintBackground supply what shows behind the image.
        /// </summary>
        public PanelDevice()
        {
            // set styles to help with flicker

            SetStyle(
                ControlStyles.UserPaint |
                ControlStyles.AllPaintingInWmPaint |
                ControlStyles.OptimizedDoubleBuffer, true);
            this.BackColor = Color.Transparent;

            m_pdUIControl = new PanelDeviceUI();
            // Two-way link with the companion UI control, which Refresh and Delete drive later.
            m_pdUIControl.SetParent(this);
            m_ToolTip.m_Parent = this;
            m_ToolTip.AutoPopDelay = 10000;
        }


        /// <summary>
        /// Returns true only when the file's pixel format can carry alpha or a palette and at least
        /// one pixel's alpha differs from the fixed byte pair tested below. Other formats return
        /// false without reading any pixels.
        /// </summary>
        public static bool IsImageTransparent(string fullName)
        {
            // Read through a stream, as Refresh reads the picture: the path may hold backslashes,
            // which only the managed file layer maps on Mono.
            using (FileStream stream = new FileStream(fullName, FileMode.Open, FileAccess.Read))
            using (Bitmap img = Image.FromStream(stream) as Bitmap)
            {
                PixelFormat[] pxfTransparent = new PixelFormat[] {  
            PixelFormat.Indexed, PixelFormat.Gdi, PixelFormat.Alpha,  
            PixelFormat.PAlpha, PixelFormat.Canonical,  
            PixelFormat.Format1bppIndexed, PixelFormat.Format4bppIndexed,  
            PixelFormat.Format8bppIndexed, PixelFormat.Format16bppArgb1555,  
            PixelFormat.Format32bppArgb, PixelFormat.Format32bppPArgb,  
            PixelFormat.Format64bppArgb, PixelFormat.Format64bppPArgb};

                if (Array.Exists(pxfTransparent, x => x == img.PixelFormat))
                {
                    // Locking as Format64bppArgb makes GDI+ convert every pixel to 8 bytes (16-bit
                    // B, G, R, A, little-endian), so bytes 6 and 7 of each pixel hold its alpha.
                    var oldData = img.LockBits(
                       new Rectangle(Point.Empty, img.Size),
                       ImageLockMode.ReadOnly,
                       PixelFormat.Format64bppArgb);
                    unsafe
                    {
                        byte* imgLine = (byte*)oldData.Scan0;
                        int len = img.Width * img.Height;
                        // Walks Width*Height pixels in 8-byte steps straight from Scan0. It stops
                        // and unlocks at the first pixel whose alpha bytes differ.
                        for (int i = 0; i < len * 8; i += 8)
                        {
                            if (imgLine[6 + i] != 0 || imgLine[7 + i] != 32)
                            {
                                img.UnlockBits(oldData);
                                return true;
                            }
                        }
                        img.UnlockBits(oldData);
                        return false;
                    }
                }
                return false;
            }
        }


        /// <summary>
        /// Delegates to the MetaObject, so it needs Create to have run. Both the tooltip sizing and
        /// drawing code call it.
        /// </summary>
        public ToolTipInfo GetToolTipInfo()
        {
            return m_MetaObject.GetTooltipInfo();
        }


        public PanelDeviceUI UIControl
        {
            get
            {
                return m_pdUIControl;
            }
        }

        public int ScreenId
        {
            get
            {
                return m_ScreenId;
            }
            set
            {
                m_ScreenId = value;
            }
        }

        public bool Initialized
        {
            get
            {
                return m_bInitialized;
            }
            set
            {
                m_bInitialized = value;
            }
        }

        /// <summary>
        /// Asks the bridge service to render the device snapshot and update the MetaObject in
        /// place. Returns false when the service cannot be obtained.
        /// </summary>
        public bool GetImage()
        {
            bool bRes = false;

            IPVcPanelDevices panelDevicesService = Package.GetGlobalService(typeof(SPVcBridgeServices)) as IPVcPanelDevices;
            if (panelDevicesService != null)
            {
                bRes = panelDevicesService.GetPanelDeviceSnapshot(m_ScreenId,
                    m_MetaObject.Id, ref m_MetaObject);
            }

            return bRes;
        }

        public override void Refresh()
        {
            // The result is ignored: the image is loaded from disk either way, and the FileStream
            // throws if the file is missing.
            GetImage();

            // If the install folder is empty, nothing is loaded or repositioned and only the base
            // refresh runs.
            string InstallPath = SystemInfo.GetInstallFolder();
            if (InstallPath != string.Empty)
            {
                string wwwPath = InstallPath + "\\www\\";
                // With no snapshot path, the cached file name is built from the ids. Screen 3,
                // device 7 gives "Cache\Screens_3_PanelDevices_7_.png". Otherwise the relative
                // path has its forward slashes turned into backslashes.
                if (m_MetaObject.SnapshotPath == "")
                {
                    wwwPath += "Cache\\Screens_" + m_ScreenId.ToString() + "_PanelDevices_" + m_MetaObject.Id.ToString() + "_.png";
                }
                else
                {
                    wwwPath += m_MetaObject.SnapshotPath.Replace("/","\\");
                }

                // The image is loaded from a stream and copied into a new bitmap before the stream
                // is closed; GDI+ images read from a stream may need that stream to stay open when
                // they are later drawn.
                using (FileStream stream = new FileStream(wwwPath, FileMode.Open, FileAccess.Read))
                using (Image loaded = Image.FromStream(stream))
                {
                    BackImage = new Bitmap(loaded);
                }

                // The file is opened a second time to test transparency. The flag only takes
                // effect on the next background paint.
                m_bIsTransparent = IsImageTransparent(wwwPath);

                // Each setter multiplies by ZoomFactor, so the model's unzoomed coordinates become
                // on-screen pixels at the current zoom.
                this.AbsY = m_MetaObject.AbsY;
                this.AbsX = m_MetaObject.AbsX;
                this.AbsWidth = m_MetaObject.AbsWidth;
                this.AbsHeight = m_MetaObject.AbsHeight;

                this.UIControl.Refresh();
            }
            base.Refresh();
        }


        /// <summary>
        /// Fills the MetaObject's position from the service in place. Create calls it just before
        /// Refresh, which then applies that position to the control.
        /// </summary>
        public bool GetPos()
        {
            bool bRes = false;

            IPVcPanelDevices panelDevicesService = Package.GetGlobalService(typeof(SPVcBridgeServices)) as IPVcPanelDevices;
            if (panelDevicesService != null)
            {
                bRes = panelDevicesService.GetPanelDevicePosition(m_ScreenId,
                    m_MetaObject.Id, ref m_MetaObject);
            }

            return bRes;
        }

        /// <summary>
        /// Pushes the control's current geometry, unzoomed via the Abs* getters, to the runtime. On
        /// success it mirrors the geometry into the MetaObject and redraws as needed. Any exception
        /// is caught, and the method returns whatever bRes held at that moment.
        /// </summary>
        public bool SetPos()
        {
            bool bRes = false;
            bool bShouldRefresh = true;

            try
            {
                IPVcPanelDevices panelDevicesService = Package.GetGlobalService(typeof(SPVcBridgeServices)) as IPVcPanelDevices;
                if (panelDevicesService != null)
                {
                    bRes = panelDevicesService.SetPanelDevicePosition(m_ScreenId,
                        m_MetaObject.Id, m_MetaObject.GetType(), this.AbsX, this.AbsY, this.AbsWidth, this.AbsHeight);

                    if (bRes)
                    {
                        // UpdateRuntime is switched off while the four values are copied back and
                        // then restored, so those assignments run with the flag cleared.
                        bool update = m_MetaObject.UpdateRuntime;
                        m_MetaObject.UpdateRuntime = false;

                        // The old model size is compared before the copy below overwrites it. A
                        // pure move (same width and height) skips the redraw and snapshot reload.
                        if ((m_MetaObject.AbsHeight == this.AbsHeight)
                            && (m_MetaObject.AbsWidth == this.AbsWidth))
                        {
                            bShouldRefresh = false;
                        }

                        // important
                        m_MetaObject.AbsX = this.AbsX;
                        m_MetaObject.AbsY = this.AbsY;
                        m_MetaObject.AbsWidth = this.AbsWidth;
                        m_MetaObject.AbsHeight = this.AbsHeight;

                        m_MetaObject.UpdateRuntime = update;

                        // For these three model types the selected-device properties and the
                        // property browser are refreshed after every successful move or resize.
                        if ((m_MetaObject.GetType() == typeof(MOCircularScale))
                            || (m_MetaObject.GetType() == typeof(MOAnalogGauge))
                            || (m_MetaObject.GetType() == typeof(MOPolygon)))
                        {
                            IDeviceDataService dds = this.m_ScreenDevice;
                            if (dds != null)
                            {
                                dds.RefreshSelectedPanelDevicesProperties();
                                dds.RefreshPropertyBrowser();
                            }                            
                        }

                        if (bShouldRefresh)
                        {
                            // RE-DRAWING 
                            if ((m_MetaObject.GetType() == typeof(MOLine))
                            || (m_MetaObject.GetType() == typeof(MOPolygon))
                            || (m_MetaObject.GetType() == typeof(MOPolyline))
                            || (m_MetaObject.GetType() == typeof(MOFreeForm)))
                            {
                                // For line-like devices, LineColor is set to a fixed value and
                                // then back to the model's colour 50 ms later. This makes the
                                // runtime redraw the shape at its new size.
                                Line mol = m_MetaObject as Line;
                                panelDevicesService.SetPanelDeviceProperty(m_ScreenId,
                                    m_MetaObject.Id, m_MetaObject.GetType(), "LineColor", 0xA8F8F8);
                                System.Threading.Thread.Sleep(50);
                                panelDevicesService.SetPanelDeviceProperty(m_ScreenId,
                                    m_MetaObject.Id, m_MetaObject.GetType(), "LineColor", mol.LineColor);
                            }
                        }

                        if (bShouldRefresh)
                        {
                            // Reloads the snapshot and reapplies the model geometry, because a
                            // resize changes the rendered image.
                            this.Refresh();
                        }

                        // Refresh UI
                        this.UIControl.Refresh();
                    }
                }
            }
            catch (Exception ex)
            {
                string message = ex.Message;
            }

            return bRes;
        }

        /// <summary>
        /// Loads the full property set into the MetaObject. Success marks the device initialized,
        /// so OnMouseEnter stops reloading it. The control Name is taken from the model in every
        /// case.
        /// </summary>
        public bool GetProperties()
        {
            bool bRes = false;

            IPVcPanelDevices panelDevicesService = Package.GetGlobalService(typeof(SPVcBridgeServices)) as IPVcPanelDevices;
            if (panelDevicesService != null)
            {
                bRes = panelDevicesService.GetPanelDeviceProperties(m_ScreenId,
                    m_MetaObject.Id, ref m_MetaObject);
            }

            if (bRes)
            {
                Initialized = true;
            }

            this.Name = this.m_MetaObject.Name;

            return bRes;
        }

        /// <summary>
        /// Undoes the handler wiring done by Create, so it needs m_ScreenDevice to be set. Always
        /// returns true.
        /// </summary>
        public bool Delete()
        {
            bool bRes = true;

            this.MouseDown -= new MouseEventHandler(m_ScreenDevice.panelDevice_MouseDown);
            this.MouseMove -= new MouseEventHandler(m_ScreenDevice.panelDevice_MouseMove);
            this.MouseUp -= new MouseEventHandler(m_ScreenDevice.panelDevice_MouseUp);
            this.MouseDoubleClick -= new MouseEventHandler(OnMouseDoubleClick);
            this.MouseEnter -= new EventHandler(OnMouseEnter);

            // The companion UI control is torn down along with this control.
            m_pdUIControl.Delete();
            return bRes;
        }

        /// <summary>
        /// A deviceId of 0 asks the service to create a new device. Without a point list the size
        /// is sent as 0×0; with one, width, height and points are sent. A nonzero id adopts an
        /// existing device. Returns false only when creation was attempted and failed.
        /// </summary>
        public bool Create(ScreenDevice screenDevice, EnumPanelDeviceType deviceEnum, int nPosX, int nPosY, int nWidth, int nHeight, List<Point> listPoint, int nCurrentScreenId, int deviceId)
        {
            bool bRes = false;

            IPVcPanelDevices panelDevicesService = Package.GetGlobalService(typeof(SPVcBridgeServices)) as IPVcPanelDevices;
            // When the service is unavailable, no device is created and the id stays as passed.
            if (((deviceId == 0)) && (panelDevicesService != null))
            {
                if (listPoint == null)
                {
                    bRes = panelDevicesService.CreatePanelDevice(deviceEnum, nPosX, nPosY, 0, 0, nCurrentScreenId, out deviceId);
                }
                else
                {
                    bRes = panelDevicesService.CreatePanelDevice(deviceEnum, nPosX, nPosY, nWidth, nHeight, listPoint, nCurrentScreenId, out deviceId);
                }

                if (!bRes)
                {
                    return false;
                }
            }
            m_ScreenDevice = screenDevice;

            m_pdUIControl.SetContainer(m_ScreenDevice);

            object[] cArguments = new object[] { this };

            PanelDeviceInfo designInfo = DeviceManager.PanelDeviceInfo[deviceEnum];

            // The design-time type registered for the device type is built by reflection. Its
            // constructor must accept this PanelDevice as its only argument.
            m_MetaObject = (MetaObject)Activator.CreateInstance(designInfo.DesignTimeType, cArguments);

            m_MetaObject.Id = deviceId;
            m_MetaObject.SetDeviceDataService(m_ScreenDevice);

            IPVcGlobalDataService globalDataService = Package.GetGlobalService(typeof(SPVcGlobalDataService)) as IPVcGlobalDataService;

            m_MetaObject.SetGlobalDataService(globalDataService);

            m_MetaObject.InitMyStates();

            m_ScreenId = nCurrentScreenId;

            // Position is fetched before Refresh, because Refresh copies the model geometry onto
            // the control.
            this.GetPos();

            Refresh();

            // Mouse handling is forwarded to the owning screen for selection and dragging. The
            // matching removals are in Delete.
            this.MouseDown += new MouseEventHandler(m_ScreenDevice.panelDevice_MouseDown);
            this.MouseMove += new MouseEventHandler(m_ScreenDevice.panelDevice_MouseMove);
            this.MouseUp += new MouseEventHandler(m_ScreenDevice.panelDevice_MouseUp);
            this.MouseDoubleClick += new MouseEventHandler(OnMouseDoubleClick);
            this.MouseEnter += new EventHandler(OnMouseEnter);


            string name = null;
            // The name from the service replaces the one set elsewhere. If the lookup fails, the
            // control keeps its current Name.
            if (panelDevicesService != null && panelDevicesService.GetPanelDeviceName(nCurrentScreenId, deviceId, out name))
                this.Name = name;
            return true;
        }

        private void OnMouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (m_MetaObject != null)
            {
                m_MetaObject.ShowEditor();
            }
        }

        /// <summary>
        /// Converts a point from one window's client coordinates to another's. OnPaintBackground
        /// uses it to find this control's origin inside the parent.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        private static extern int MapWindowPoints(HandleRef hWndFrom,
           HandleRef hWndTo, ref POINT lpPoints, [MarshalAs(UnmanagedType.U4)] int cPoints);

        /// <summary>
        /// Field layout matches the Win32 POINT that MapWindowPoints fills by ref.
        /// </summary>
        public struct POINT
        {
            public int X;

            public int Y;

            public POINT(int X, int Y)
            {
                this.X = X;
                this.Y = Y;
            }
        }

        /// <summary>
        /// Stretches the snapshot over the whole client area, so a resize before the next Refresh
        /// scales the old image.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            if (BackImage != null)
            {
                e.Graphics.DrawImage(BackImage, this.ClientRectangle);
            }

        }

       /// <summary>
       /// Off-screen image that the parent and the siblings behind this control are composed into
       /// before being copied to the screen.
       /// </summary>
       Bitmap backgroundCache = null;
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // Opaque snapshots skip this step entirely, because the image covers the whole
            // control.
            if (!this.m_bIsTransparent)
                return;
             // A new bitmap and Graphics are created on every paint; the previous bitmap and the
             // Graphics are disposed.
             if (backgroundCache != null)
                 backgroundCache.Dispose();
             backgroundCache = new Bitmap(Width, Height);
            Graphics graphics = Graphics.FromImage(backgroundCache);
            Rectangle rc = new Rectangle(0, 0, this.Width, this.Height);
            if (this.Parent != null)
            {
                POINT pt = new POINT();
                // Get the location of this control relative to the parent.
                pt.X = pt.Y = 0;
                // Starting from (0,0), this yields the control's top-left corner in the parent's
                // client coordinates.
                MapWindowPoints(new HandleRef(this, this.Handle), new
                    HandleRef(Parent, this.Parent.Handle), ref pt, 1);
                // Move the rect into that location.
                rc.Offset(pt.X, pt.Y);
                PaintEventArgs args = new PaintEventArgs(graphics, rc);
                // Now, get the parent to paint it's background into the image.
                GraphicsState state = graphics.Save();
                try
                {
                    graphics.TranslateTransform(-pt.X, -pt.Y);
                    // Have the parent draw as much of it's background into the image as it can.
                    this.InvokePaintBackground(this.Parent, args);
                    // Parent does not have solid background so call paint method such that
                    // Parent paints as normal.
                    graphics.Restore(state);
                    // A fresh translated state lets the parent's normal paint draw on top of its
                    // background at the same offset.
                    state = graphics.Save();
                    graphics.TranslateTransform(-pt.X, -pt.Y);
                    this.InvokePaint(this.Parent, args);
                }
                finally
                {
                    // reverse the transformation.
                    graphics.Restore(state);
                }
                // Move the rect back out.
                rc.Offset(-pt.X, -pt.Y);
            }
            else
            {
                // With no parent, the background is a plain system-colour fill.
                graphics.FillRectangle(SystemBrushes.Control, rc);
            }
            // Now, draw any sibling controls this control is on top of.
            int index = m_ScreenDevice.Controls.GetChildIndex(this);
            ControlCollection pColl = m_ScreenDevice.Controls;


            // In WinForms a higher child index is further back in the z-order, so this picks the
            // devices lying behind this one.
            var query = from x in pColl.OfType<PanelDevice>()
                        where pColl.GetChildIndex(x) > index
                        select x;

            List<PanelDevice> list = query.ToList();
            // Iterating from the end paints the rearmost sibling first, so nearer ones overwrite
            // it.
            for (int i = list.Count - 1; i >= 0; i--)
            {
                Control siblingControl = list[i];
                POINT ptSibling = new POINT();
                // Determine the fromWindow location of the sibling.
                // Transform into client coordinates of the sibling.
                var p = this.Bounds.X - siblingControl.Bounds.X;
                {
                    // The offset is this control's position minus the sibling's. With this at X
                    // 100 and the sibling at X 80, the translation of -20 places the sibling's
                    // pixel at its own x=20 onto bitmap column 0.
                    var pp = this.Bounds.Y - siblingControl.Bounds.Y;
                    ptSibling.X = p;
                    ptSibling.Y = pp;
                    // Offset the child controls rectangle to be relative to the parent.
                    rc.Offset(ptSibling.X, ptSibling.Y);

                    PaintEventArgs pe = new PaintEventArgs(graphics, rc);
                    GraphicsState gstate = graphics.Save();
                    try
                    {
                        gstate = graphics.Save();
                        graphics.TranslateTransform(-ptSibling.X, -ptSibling.Y);
                        this.InvokePaint(siblingControl, pe);
                    }
                    finally
                    {
                        graphics.Restore(gstate);
                    }

                }
            }

            // Draw the generated background on the supplied graphics.
            Graphics g = e.Graphics;
            // The composed bitmap goes first, and OnPaint then draws the snapshot over it, so
            // transparent pixels show what lies behind.
            g.DrawImage(backgroundCache, 0, 0);
            graphics.Dispose();
        }

        /// <summary>
        /// Before the move, the old area (grown by 5 pixels on every side) is invalidated in the
        /// parent together with its children. For example, bounds (10,10,50,40) become (5,5,60,50).
        /// </summary>
        protected override void SetBoundsCore(int x, int y, int width, int height,
                  BoundsSpecified specified)
        {
            // Determine how much the parent needs to redraw.  
            Rectangle parentRect = this.Bounds;
            parentRect.Inflate(new Size(5, 5));

            // Redraw parent's background in formerly occupied space.  This
            // is a MUST!  Otherwise visual artifacts will occur, because
            // the OptimizedDoubleBuffer style will prevent the parent from
            // redrawing its background in newly uncovered regions.
            if (this.Parent != null)
                this.Parent.Invalidate(parentRect, true);

            // Redraw ourselves's background (ok for ourselves to flicker).
            this.Invalidate();

            // Move me!  
            base.SetBoundsCore(x, y, width, height, specified);
        }

        #endregion

        #region PRIVATE METHODS

        /// <summary>
        /// The tooltip is disabled while its state is updated, then re-enabled. Only a non-empty
        /// first text section gives the control a tooltip.
        /// </summary>
        private void OnMouseEnter(object sender, EventArgs e)
        {
            m_ToolTip.Active = false;
            if (this.GetToolTipInfo().Text[0] != String.Empty)
            {
                // The string only makes the tooltip appear. The owner-draw handler paints from
                // ToolTipInfo and ignores this text.
                m_ToolTip.SetToolTip(this, "xxx"); 
                                            
                // Properties are loaded lazily on the first hover, until GetProperties reports
                // success.
                if (!this.Initialized)
                {
                    this.GetProperties();
                }
            }
            m_ToolTip.Active = true;
        }

        #endregion
    }

    /// <summary>
    /// Owner-drawn tooltip: Popup sizes it from the parent device's ToolTipInfo, and Draw paints
    /// each section's icon, caption and text on a light yellow box.
    /// </summary>
    public class PanelDeviceToolTip : System.Windows.Forms.ToolTip
    {
        #region MEMBERS
        const int IMAGE_SIZE = 16;
        const int PADDING = 12;
        static Font m_Font = new Font("Consolas", 9);
        static Font m_CaptionFont = new Font("Consolas", 11, FontStyle.Bold);
        /// <summary>
        /// Must be set before the tooltip pops up, because GetToolTipSize reads the ToolTipInfo
        /// through it.
        /// </summary>
        public PanelDevice m_Parent = null;
        StringFormat m_TextFormat = new StringFormat();
        Brush m_BackColorBrush = new SolidBrush(Color.LightYellow);
        Brush m_TextBrush = new SolidBrush(Color.Black);
        Pen m_BorderPen = new Pen(Color.Black);
        /// <summary>
        /// Hidden text box that only supplies a Graphics object for measuring strings before the
        /// tooltip exists.
        /// </summary>
        System.Windows.Forms.TextBox m_TextBox = new System.Windows.Forms.TextBox();
        #endregion


        #region PUBLIC METHODS
        public PanelDeviceToolTip()
        {
            // OwnerDraw is needed for the Draw event to fire in place of the default rendering.
            OwnerDraw = true;
            m_TextFormat.FormatFlags = StringFormatFlags.LineLimit;
            m_TextFormat.Alignment = StringAlignment.Near;
            m_TextFormat.LineAlignment = StringAlignment.Center;
            m_TextFormat.Trimming = StringTrimming.None;
            Popup += new PopupEventHandler(PanelDeviceToolTip_Popup);
            Draw += new DrawToolTipEventHandler(PanelDeviceToolTip_Draw);
        }
        #endregion
        #region PRIVATE METHODS

        private void PanelDeviceToolTip_Popup(object sender, PopupEventArgs e)
        {
            e.ToolTipSize = GetToolTipSize();
        }
        /// <summary>
        /// Stacks the sections vertically. Each one gets a caption, a gap of PADDING, then its
        /// text, and every caption starts PADDING below the previous text. For one section with a
        /// 100×18 caption and 150×14 text: the text starts at 12+18+12=42, height is 56, width is
        /// 150+24=174 and the final height is 68.
        /// </summary>
        private Size GetToolTipSize()
        {
            Size size = new Size();
            using (Graphics g = m_TextBox.CreateGraphics())
            {
                ToolTipInfo ttInfo = m_Parent.GetToolTipInfo();
                int height = 0;
                int tWidth = 0;
                int cWidth = 0;
                int numSections = ttInfo.Sections;

                for (int i = 0; i < numSections; i++)
                {
                    Point cLoc = new Point(40, height + PADDING);
                    SizeF pos = g.MeasureString(ttInfo.Caption[i], m_CaptionFont, cLoc, m_TextFormat);
                    if (pos.Width > cWidth)
                        cWidth = (int)pos.Width;
                    cLoc.X = PADDING;
                    cLoc.Y = height + PADDING + (int)pos.Height + PADDING;
                    pos = g.MeasureString(ttInfo.Text[i], m_Font, cLoc, m_TextFormat);
                    height = cLoc.Y + (int)pos.Height;
                    if (pos.Width > tWidth)
                        tWidth = (int)pos.Width;
                }
                // A caption that is the widest element also needs room for the icon and the gap
                // beside it, hence three paddings plus IMAGE_SIZE.
                if (cWidth >= tWidth)
                    size.Width = cWidth + PADDING * 3 + IMAGE_SIZE;
                else
                    size.Width = tWidth + PADDING * 2 ;
                size.Height = height + PADDING;
            }
            return size;
        }
        /// <summary>
        /// Paints the border, then a fill inset by one pixel, then the sections from last to first.
        /// A section without an image is skipped entirely, caption and text included. Any drawing
        /// exception is swallowed.
        /// </summary>
        private void PanelDeviceToolTip_Draw(object sender, DrawToolTipEventArgs e)
        {
            try
             {
                e.Graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                Rectangle outlineRect = new Rectangle();
                outlineRect.Size = e.Bounds.Size;
                e.Graphics.DrawRectangle(m_BorderPen, outlineRect);
                Rectangle fillRect = new Rectangle();
                fillRect = Rectangle.Inflate(outlineRect, -1, -1);
                e.Graphics.FillRectangle(m_BackColorBrush, fillRect);
                PanelDevice pd = e.AssociatedControl as PanelDevice;
                ToolTipInfo ttInfo = pd.GetToolTipInfo();
                Rectangle textRect = new Rectangle();
                Rectangle imageRect = new Rectangle();
                int top = 0;
                for (int i = ttInfo.Sections - 1; i >= 0; i--)
                {
                    Image img = ttInfo.Image[i];
                    if (img == null)
                        continue;
                    imageRect.Size = new Size(IMAGE_SIZE, IMAGE_SIZE);
                    // The icon sits at the left padding. Its caption starts PADDING to its right,
                    // level with the icon's top.
                    imageRect.Location = new Point(PADDING, PADDING + top);
                    e.Graphics.DrawImage(img, imageRect);
                    Point textLoc = new Point(imageRect.Right + PADDING, imageRect.Top);
                    SizeF textSize = e.Graphics.MeasureString(ttInfo.Caption[i], m_CaptionFont, textLoc,
                        m_TextFormat);
                    textRect.Location = textLoc;
                    textRect.Width = outlineRect.Width - imageRect.Right;
                    textRect.Height = (int)textSize.Height;
                    e.Graphics.DrawString(ttInfo.Caption[i], m_CaptionFont, m_TextBrush, textRect, m_TextFormat);
                    textLoc.X = PADDING;
                    textLoc.Y = textRect.Bottom + PADDING;
                    textSize = e.Graphics.MeasureString(ttInfo.Text[i], m_Font, textLoc,
                        m_TextFormat);
                    textRect.Location = textLoc;
                    textRect.Width = outlineRect.Width - PADDING;
                    textRect.Height = (int)textSize.Height;
                    e.Graphics.DrawString(ttInfo.Text[i], m_Font, m_TextBrush, textRect, m_TextFormat);
                    // The next section is placed below the bottom of this section's text.
                    top = textRect.Bottom;
                }
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Releases the drawing objects when disposing. base.Dispose runs in the finally block even
        /// if releasing them throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    if (m_Font != null)
                        m_Font.Dispose();
                    if (m_CaptionFont != null)
                        m_Font.Dispose();
                    if (m_TextBrush != null)
                        m_TextBrush.Dispose();
                    if (m_BackColorBrush != null)
                        m_BackColorBrush.Dispose();
                    if (m_TextFormat != null)
                        m_TextFormat.Dispose();
                }
            }
            catch (Exception ex)
            {
            }
            finally
            {
                base.Dispose(disposing);
            }
        }


        #endregion
    }

    #endregion
}

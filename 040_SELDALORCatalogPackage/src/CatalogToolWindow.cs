using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using SELDALOR.CatalogService;
using SELDALOR.Logger;
using System.Reflection;

namespace SELDALOR.CatalogPackage
{
    /// <summary>
    /// The CatalogToolWwindow class encapsulates the contained DeviceBrowserControl, and
    /// extends the ToolWindowPane base class of the Visual Studio shell when the package of
    /// catalog functionality is loaded.  It handles events that the embedded DeviceCatalog
    /// posts and services Visual Studio VSX events that are procedure or event based.
    /// </summary>
    [Guid("fab60ffe-85D2-458a-a6f1-4ae737557552")]
    [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "CCW", Justification = "CCW is an acronym of a product name and punctuated accordingly.")]
    public class CatalogToolWindow :
        ToolWindowPane,
        IVsDebuggerEvents
    {
        /// <summary>
        /// The logger is keyed on the type found by reflection from the static initializer, so
        /// renaming the class needs no edit here.
        /// </summary>
        private static CCWLogger logger =
        CCWLogger.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        // Maximum length of a font face name.
        private const int LF_FACESIZE = 32;

        #region Fields
        /// <summary>
        /// The control and the catalog are created once in the constructor and kept for the
        /// lifetime of the pane.
        /// </summary>
        private DeviceBrowserControl _deviceBrowserControl;
        /// <summary>
        /// Whatever is assigned here must also implement IDeviceCatalogDragEvents, or the three
        /// forwarding handlers throw InvalidCastException when an event fires.
        /// </summary>
        private IDeviceCatalog2 _deviceCatalog;

        // Cookie for debugger events (see IVSDebuggerEvents).
        private uint m_DebugEventsCookie;

        // Overridden Member data
        public override System.Windows.Forms.IWin32Window Window
        {
            get
            {
                // The shell hosts whatever this returns, so it must be the same instance that
                // receives the colours, font, handlers and selection context.
                return _deviceBrowserControl;
            }
        }

        /// <summary>
        /// Keyword added to the frame's F1 lookup context in SetUserContext.
        /// </summary>
        private String _organizerHelpTopic = "ccw_device_toolbox";
        #endregion

        #region Methods

        /// <summary>
        /// Constructor for the CatalogToolWindow class.
        /// </summary>
        public CatalogToolWindow() : base(null)
        {
            // Set the window title reading it from the resources.  (You may change this to a
            // localized string if the string is not already in the Resources).
            this.Caption = Resources.ToolWindowTitle;

            // Set the image that will appear on the tab of the window frame
            // when docked with an other window
            // The resource ID correspond to the one defined in the resx file
            // while the Index is the offset in the bitmap strip. Each image in
            // the strip being 16x16.
            this.BitmapResourceID = 302;
            this.BitmapIndex = 0;
            // The catalog must exist before the browser control, which takes it in its
            // constructor.
            _deviceCatalog = new CcwCatalogManager();

            _deviceBrowserControl = new DeviceBrowserControl(_deviceCatalog);
            // Drag and select events are wired here, so they are forwarded from the moment the
            // control exists, before Initialize runs.
            _deviceBrowserControl.OnBeginItemDragEvent += _deviceBrowserControl_OnBeginItemDragEvent;
            _deviceBrowserControl.OnEndItemDragEvent += _deviceBrowserControl_OnEndItemDragEvent;
            _deviceBrowserControl.OnAfterItemSelectEvent += _deviceBrowserControl_OnAfterItemSelectEvent;
        }

        /// <summary>
        /// BeginItemDragEvent handler to dispatch Drag/Drop "BEGIN" events to the DeviceCatalog for
        /// forwarding to other VSTA entities.
        /// </summary>
        private void _deviceBrowserControl_OnBeginItemDragEvent(object obj, ItemDragEventArgs e)
        {
            _deviceCatalog.BeginDragEventRaised(e);
        }

        /// <summary>
        /// EndItemDragEvent handler to dispatch Drag/Drop "END" events to the DeviceCatalog for
        /// forwarding to other VSTA entities.
        /// </summary>
        private void _deviceBrowserControl_OnEndItemDragEvent(object obj, ItemDragEventArgs e)
        {
            _deviceCatalog.EndDragEventRaised(e);
        }

        /// <summary>
        /// AfterItemSelectEvent handler to dispatch Item Select events to the DeviceCatalog for
        /// forwarding to other VSTA entities.
        /// </summary>
        private void _deviceBrowserControl_OnAfterItemSelectEvent(object obj, TreeViewEventArgs e)
        {
            _deviceCatalog.ItemAfterSelectEventRaised(e);
        }

        /// <summary>
        /// This method is executed when the tool window is first set up to express an IDE Shell Service
        /// that will carry out global housekeeping chores that are shared across the entire IDE
        /// (specifically, Debugger events, for the purposes of this class).
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            // Register for environment color changes.
            IVsUIShell2 shell = GetService(typeof(SVsUIShell)) as IVsUIShell2;

            // If the shell service is missing or is not IVsUIShell2, the control keeps its own
            // default colours.
            if (shell != null)
            {
                // Determine the colors of various elements based on the global environment.
                uint color;

                // Main menu start color.
                shell.GetVSSysColorEx(-158, out color);
                // The value is a Win32 COLORREF laid out as 0x00BBGGRR, which FromWin32 reads in
                // that order; for example, 0x000000FF gives pure red.
                _deviceBrowserControl.MainButtonStartColor = ColorTranslator.FromWin32((int)color);

                // Main menu end color.
                shell.GetVSSysColorEx(-159, out color);
                _deviceBrowserControl.MainButtonEndColor = ColorTranslator.FromWin32((int)color);

                // Main menu accent color.
                shell.GetVSSysColorEx(-20, out color);
                _deviceBrowserControl.MainButtonAccentColor = ColorTranslator.FromWin32((int)color);

                // Main menu border color.
                shell.GetVSSysColorEx(-10, out color);
                _deviceBrowserControl.MainButtonAccentBorderColor = ColorTranslator.FromWin32((int)color);

                // Panel background color.
                shell.GetVSSysColorEx(-159, out color);
                // This uses the same colour index as MainButtonEndColor, so the two always match.
                _deviceBrowserControl.SubButtonColor = ColorTranslator.FromWin32((int)color);

                // Background color.
                shell.GetVSSysColorEx(-153, out color);
                _deviceBrowserControl.BackColor = ColorTranslator.FromWin32((int)color);
            }

            // Set the font.
            IUIHostLocale locale = (IUIHostLocale)GetService(typeof(IUIHostLocale));

            // Without the locale service the control keeps the font it already has.
            if (locale != null)
            {
                // GetDialogFont fills a caller-supplied array, so a one-element array is passed.
                UIDLGLOGFONT[] fonts = new UIDLGLOGFONT[1];
                locale.GetDialogFont(fonts);
                UIDLGLOGFONT uidFont = fonts[0];

                // Determine the font name
                StringBuilder name = new StringBuilder();

                // The face name is a fixed array of UTF-16 units ended by a zero. Copying stops at
                // the first zero and never reads past LF_FACESIZE, so a name filling all 32 units
                // is taken whole. For example, the units 'A','r','i','a','l',0 give "Arial".
                for (int i = 0; i < LF_FACESIZE; i++)
                {
                    ushort unicodeValue = uidFont.lfFaceName[i];

                    if (unicodeValue == 0)
                    {
                        break;
                    }

                    name.Append((char)unicodeValue);
                }

                // Font.FromLogFont needs a managed object with the Win32 LOGFONT layout. The
                // fields are copied one by one because UIDLGLOGFONT holds the face name as a
                // ushort array, not a string.
                CatalogToolWindow.LOGFONT logFont = new CatalogToolWindow.LOGFONT();
                logFont.lfHeight = uidFont.lfHeight;
                logFont.lfWidth = uidFont.lfWidth;
                logFont.lfEscapement = uidFont.lfEscapement;
                logFont.lfOrientation = uidFont.lfOrientation;
                logFont.lfWeight = uidFont.lfWeight;
                logFont.lfItalic = uidFont.lfItalic;
                logFont.lfUnderline = uidFont.lfUnderline;
                logFont.lfStrikeOut = uidFont.lfStrikeOut;
                logFont.lfCharSet = uidFont.lfCharSet;
                logFont.lfOutPrecision = uidFont.lfOutPrecision;
                logFont.lfClipPrecision = uidFont.lfClipPrecision;
                logFont.lfQuality = uidFont.lfQuality;
                logFont.lfPitchAndFamily = uidFont.lfPitchAndFamily;
                logFont.lfFaceName = name.ToString();

                // If the font cannot be built, the control keeps its previous font and
                // initialization goes on to register for debugger events.
                try
                {
                    // Set tool window font to the dialog font.
                    Font font = Font.FromLogFont(logFont);
                    _deviceBrowserControl.Font = font;
                }
                catch (ArgumentException)
                {
                    // The font is not installed.
                }
            }

            // Registers the tool window to receive debugger events via IVsDebuggerEvents.
            IVsDebugger debugger = Microsoft.VisualStudio.Shell.Package.GetGlobalService(typeof(IVsDebugger)) as IVsDebugger;

            // Without the debugger service, OnModeChange is never called and the controls stay in
            // their initial enabled state.
            if (debugger != null)
            {
                // The cookie identifies this subscription; UnadviseDebuggerEvents takes it to end
                // the subscription.
                debugger.AdviseDebuggerEvents(this, out m_DebugEventsCookie);
            }
        }

        /// <summary>
        /// Additional initialization method for the CatalogToolWindow class, invoked after invoking
        /// base class startup when the tool window is created by VSTA.
        /// </summary>
        public override void OnToolWindowCreated()
        {
            base.OnToolWindowCreated();
            // SetUserContext reads Frame, so it runs here, once the window has been created and
            // has a frame.
            SetUserContext();
        }

        /// <summary>
        /// Configures the selection context and associates it with the tool box DeviceBrowserControl.
        /// </summary>
        private void SetUserContext()
        {
            // Get the current selection context of the window frame.
            object obj;
            // A failing HRESULT is logged and rethrown, so window creation stops instead of going
            // on without a context.
            HandleCOMerror(((IVsWindowFrame)Frame).GetProperty(-3010, out obj));
            // A null property value gives a null curContext.
            IVsUserContext curContext = (IVsUserContext)obj;

            // Add more context information to the existing one when the user control is active.
            try
            {
                if (curContext != null)
                {
                    // Any exception from adding the F1 keyword is swallowed, so a missing help
                    // keyword never stops the window from opening.
                    HandleCOMerror(curContext.AddAttribute(VSUSERCONTEXTATTRIBUTEUSAGE.VSUC_Usage_LookupF1, "keyword", _organizerHelpTopic));
                }
            }
            catch
            {
            }

            IVsMonitorUserContext monitorContext = (IVsMonitorUserContext)GetService(typeof(SVsMonitorUserContext));
            IVsUserContext newUserContext;
            // The subcontext starts empty; the control receives it through SelectionContext.
            HandleCOMerror(monitorContext.CreateEmptyContext(out newUserContext));

            uint dwCookie;
            // This call requires the frame to have returned a context; the null check above guards
            // only the keyword attribute.
            HandleCOMerror(curContext.AddSubcontext(newUserContext, 1000, out dwCookie));

            // Associate the local user context with the tool window panel
            _deviceBrowserControl.SelectionContext = newUserContext;
        }

        #region Helper Methods
        /// <summary>
        /// Helper method to handle COM errors with Visual Studio interface calls.
        /// </summary>
        /// <param name="nExc">An error code</param>
        private void HandleCOMerror(int nExc)
        {
            // Any value other than S_OK is treated as an error, including positive success codes.
            if (nExc != VSConstants.S_OK)
            {
                Exception e = Marshal.GetExceptionForHR(nExc);
                logger.ErrorFormat("Exception thrown when attempting to show window: {0}", e.StackTrace);
                throw e;
            }
        }

        #endregion

        #region IVsDebuggerEvents Implementation
        // Method of the IVsDebuggerEvents interface that is called when the
        // debugger mode changes.
        //
        // Implement this method to enable or disable controls on the tool window.
        public int OnModeChange(DBGMODE dbgmodeNew)
        {
            // Controls are enabled only in design mode. Run, break and any other mode value
            // disable them.
            _deviceBrowserControl.ToolBoxControlsEnabled = dbgmodeNew == DBGMODE.DBGMODE_Design;
            return VSConstants.S_OK;
        }
        #endregion
        #endregion

        /// <summary>
        /// LOGFONT Class is a container (memento) object for hearing font interop configuration between unmanaged
        /// code and the CCW subsystem.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public class LOGFONT
        {
            /// <summary>
            /// Field order and types must match the Win32 LOGFONT exactly, because FromLogFont
            /// reads this object by position.
            /// </summary>
            public int lfHeight;
            public int lfWidth;
            public int lfEscapement;
            public int lfOrientation;
            public int lfWeight;
            public byte lfItalic;
            public byte lfUnderline;
            public byte lfStrikeOut;
            public byte lfCharSet;
            public byte lfOutPrecision;
            public byte lfClipPrecision;
            public byte lfQuality;
            public byte lfPitchAndFamily;

            /// <summary>
            /// ByValTStr with SizeConst 32 marshals to a fixed buffer that includes the terminating
            /// zero, so a longer name is cut to 31 characters. CharSet.Auto selects Unicode on
            /// Windows NT-based systems.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = LF_FACESIZE)]
            public string lfFaceName = string.Empty;
        }
    }
}

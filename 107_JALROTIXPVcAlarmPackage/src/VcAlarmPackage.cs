/*
 * Implements the alarm service behind SAlarmService and the alarm tool window it opens.
 * AlarmService finds the single tool window through the package, shows or hides its frame, and
 * reads the window's AlarmControl view model to build report rows. AlarmToolWindow hosts that
 * control. It subscribes in OnCreate to project, locale and validation events and drops the same
 * subscriptions in OnClose. When it is shown while no application is open, it hides itself from a
 * background thread. Selection tracking passes the solution node to the shell's selection service.
 */
namespace JALROTIX.PVcAlarmPackage
{
    using Microsoft.VisualStudio;
    using Microsoft.VisualStudio.Shell;
    using Microsoft.VisualStudio.Shell.Interop;
    using JALROTIX.PVcBridgePackage.Interfaces;
    using PVcCommonLibrary.Designtime.TypeConverters;
    using JALROTIX.PVcValidationUIPackage.Interfaces;
    using PVcPrjOrgPackage.Interfaces;
    using PVcReportViewerLibrary;
    using JALROTIX.PVcAlarmPackage.VM;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Windows.Forms;

    /// <summary>
    /// Keeps only the owning package, which it needs to find the tool window; the package creates
    /// one instance and serves it.
    /// </summary>
    public class AlarmService : IAlarmService, SAlarmService
    {
        PVcAlarmPackagePackage m_Package;
        
        public AlarmService(PVcAlarmPackagePackage package)
        {
            m_Package = package;
        }

        #region IAlarmService Members

        void IAlarmService.OpenAlarmEditor()
        {
            // Get the instance number 0 of this tool window. This window is single instance so this instance
            // is actually the only one.
            // The last flag is set to true so that if the tool window does not exists it will be created.
            AlarmToolWindow window = m_Package.FindToolWindow(typeof(AlarmToolWindow), 0, true) as AlarmToolWindow;
            // A null window or frame means the shell couldn't create the pane, and this is
            // reported as NotSupportedException with the localized text.
            if ((null == window) || (null == window.Frame))
            {
                throw new NotSupportedException(Resources.CanNotCreateWindow);
            }

            IVsWindowFrame windowFrame = (IVsWindowFrame)window.Frame;
            // ThrowOnFailure turns a failing HRESULT from Show into an exception instead of
            // letting it pass.
            Microsoft.VisualStudio.ErrorHandler.ThrowOnFailure(windowFrame.Show());

            // track selection on this editor
            IPVcPrjOrgService tla = Package.GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
            // Without the project organizer service the window still shows, only without selection
            // tracking.
            if (tla != null)
            {
                IVsHierarchy hier = null;
                uint id = 0;
                // Asks for the solution-level node; if hier stays null, TrackNodeSelection does
                // nothing.
                tla.GetNodeHierarchy(PVcNodeHierarchy.PVcImSolution, out hier, out id);
                window.TrackNodeSelection(hier, id);
            }
        }

        void IAlarmService.CloseAlarmEditor()
        {
            // False means closing never creates a window that doesn't exist yet; with no window,
            // nothing happens.
            ToolWindowPane window = m_Package.FindToolWindow(typeof(AlarmToolWindow), 0, false);
            if (window != null)
            {
                IVsWindowFrame windowFrame = (IVsWindowFrame)window.Frame;
                Microsoft.VisualStudio.ErrorHandler.ThrowOnFailure(windowFrame.Hide());
            }
        }

        /// <summary>
        /// Fills two lists for a report. The first gets two global rows: history clearing on power
        /// cycle, as localized True or False, and the history size. The second gets one row per
        /// alarm, with enums and colors turned into strings by their type converters. Both lists
        /// start empty and stay empty if the pane's window is not an AlarmControl.
        /// </summary>
        void IAlarmService.GetAlarmReportData(out List<AlarmGlobalData> globalData, out List<AlarmReportData> alarms)
        {
            alarms = new List<AlarmReportData>();
            globalData = new List<AlarmGlobalData>();

            // True forces creation, because the data lives only in the control's view model, so
            // the window must exist even if it was never shown.
            ToolWindowPane window = m_Package.FindToolWindow(typeof(AlarmToolWindow), 0, true);
            if ((null == window) || (null == window.Frame))
            {
                throw new NotSupportedException(Resources.CanNotCreateWindow);
            }

            // Window returns the control built in the pane's constructor; the as-cast yields null
            // for any other type, which skips all report rows.
            AlarmControl ctrl = window.Window as AlarmControl;
            if (null != ctrl)
            {
                AlarmGlobalData reportGlobalData = new AlarmGlobalData();
                reportGlobalData.Caption = PVcAlarmPkgStrRes.ClearAlarmHistory;
                reportGlobalData.Value = ctrl.m_AlarmsVM.GlobalAlarmSetting.HistoryPowerCycle ? PVcAlarmPkgStrRes.True : PVcAlarmPkgStrRes.False;
                globalData.Add(reportGlobalData);

                reportGlobalData = new AlarmGlobalData();
                reportGlobalData.Caption = PVcAlarmPkgStrRes.AlarmHistorySize;
                reportGlobalData.Value = ctrl.m_AlarmsVM.GlobalAlarmSetting.HistorySize.ToString();
                globalData.Add(reportGlobalData);

                // The converters are created once and shared by every row, and one color converter
                // serves both back and fore colors.
                TriggerDataTypeEnumConverter triggerTypeConverter = new TriggerDataTypeEnumConverter();
                DeadBandTypeEnumConverter deadBandTypeConverter = new DeadBandTypeEnumConverter();
                EdgeDetectEnumConverter edgeDetectConverter = new EdgeDetectEnumConverter();
                ColorConverter colorConverter = new ColorConverter();

                // ToList snapshots the bound list, so the loop enumerates a copy rather than the
                // live BindingList.
                foreach (VMAlarmConfigSpec alarmConfigSpec in ctrl.m_AlarmsVM.AlarmConfigSpecs.ToList())
                {
                    AlarmReportData reportAlarm = new AlarmReportData();
                    reportAlarm.AckRequired = alarmConfigSpec.AckRequired;
                    reportAlarm.AlarmMessage = alarmConfigSpec.AlarmMessage;
                    reportAlarm.BackColor = (string)colorConverter.ConvertTo(alarmConfigSpec.BackColor, typeof(string));
                    reportAlarm.DeadBandLevel = alarmConfigSpec.DeadBandLevel;
                    reportAlarm.DeadBandType = (string)deadBandTypeConverter.ConvertTo(alarmConfigSpec.DeadBandType, typeof(string));
                    reportAlarm.DispReq = alarmConfigSpec.DispReq;
                    reportAlarm.EdgeDetect = (string)edgeDetectConverter.ConvertTo(alarmConfigSpec.EdgeDetect, typeof(string));
                    reportAlarm.ForeColor = (string)colorConverter.ConvertTo(alarmConfigSpec.ForeColor, typeof(string));
                    reportAlarm.Log = alarmConfigSpec.Log;
                    reportAlarm.TriggDataType = (string)triggerTypeConverter.ConvertTo(alarmConfigSpec.TriggDataType, typeof(string));
                    reportAlarm.TriggerAddress = alarmConfigSpec.TriggerAddress;
                    reportAlarm.TriggerValue = alarmConfigSpec.TriggerValue;

                    alarms.Add(reportAlarm);
                }
            }
        }

        #endregion
    }

    ///<summary>
    ///This class implements the tool window exposed by this package and hosts a user control.
    ///
    ///In Visual Studio tool windows are composed of a frame (implemented by the shell) and a pane, 
    ///usually implemented by the package implementer.
    ///
    ///This class derives from the ToolWindowPane class provided from the MPF in order to use its 
    ///implementation of the IVsWindowPane interface.
    ///</summary>
    [System.Runtime.InteropServices.Guid("c8c27de8-de0f-40ca-b3ce-fd29cc240bd2")]
    public class AlarmToolWindow : ToolWindowPane, IVsWindowFrameNotify3
    {
        #region Attributes

        /// <summary>
        /// Created in the constructor and returned by Window, so the shell hosts this one control
        /// for the pane's whole life.
        /// </summary>
        AlarmControl control = null;
        /// <summary>
        /// Only OnShow sets this flag, and only CloseToolWindow clears it.
        /// </summary>
        bool m_IsClosing = false;   // prevent multi close on tool window

        #endregion

        #region ToolWindowPane Overriden Methods

        /// <summary>
        /// The base gets a null service provider. The caption starts as WindowTitle and OnCreate
        /// may replace it.
        /// </summary>
        public AlarmToolWindow()
            : base(null)
        {
            this.Caption = PVcAlarmPkgStrRes.WindowTitle;
            this.BitmapResourceID = 301;
            this.BitmapIndex = 0;
            control = new AlarmControl();
        }

        public override IWin32Window Window
        {
            get
            {
                return this.control;
            }
        }

        /// <summary>
        /// Runs when the shell creates the pane. Service lookups happen here rather than in the
        /// constructor, which gave the base no provider.
        /// </summary>
        protected override void OnCreate()
        {
            base.OnCreate();

            EventHandler<EventArgs> OnProjectCreated = new EventHandler<EventArgs>(OnApplicationCreated);
            EventHandler<EventArgs> OnProjectClosed = new EventHandler<EventArgs>(OnApplicationClosed);

            // Project create and close events are wired only when the organizer service exists.
            // The same service decides whether the CCW title replaces the default one.
            IPVcPrjOrgService sp = this.GetService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
            if (sp != null)
            {
                sp.SubscribePVcProjectOrganizerEvent<EventArgs>(PVcProjectOrganizerEventType.PVcProjectCreated, OnProjectCreated);
                sp.SubscribePVcProjectOrganizerEvent<EventArgs>(PVcProjectOrganizerEventType.PVcProjectClosed, OnProjectClosed);

                if (sp.GetPVcShellEnvironment() == PVcShellEnvironment.PVcCCW)
                {
                    this.Caption = PVcAlarmPkgStrRes.WindowTitleCCW;
                }	            
            }
            
            // The bridge-services object is cast to the event-publisher interface here, which is a
            // different interface from the alarm manager used by AlarmsVM; if the cast fails,
            // locale changes are not followed.
            PVcBridgePackage.Interfaces.PVcEventPublisher.IPVcEventPublisher lm = this.GetService(typeof(SPVcBridgeServices)) as PVcBridgePackage.Interfaces.PVcEventPublisher.IPVcEventPublisher;
            if (null != lm)
            {
                EventHandler<EventArgs> OnLocaleChange =  new EventHandler<EventArgs>(OnAppLanguageChanged);
                lm.SubscribePVcLocaleManagerEvent<EventArgs>(PVcBridgePackage.Interfaces.PVcEventPublisher.PVcLocaleManagerEventType.LocaleChanged, OnLocaleChange);
            }

            // Validation start and end events switch the control off and on, so the editor can't
            // be changed while validation runs.
            IValidationUIService validationUIPackageSvc = this.GetService(typeof(SValidationUIService)) as IValidationUIService;
            if (null != validationUIPackageSvc)
            {
                EventHandler<EventArgs> OnValidationStarted = new EventHandler<EventArgs>(this.OnValidationStarted);
                validationUIPackageSvc.SubscribePVcValidationEvent<EventArgs>(PVcValidationUIPackageEventType.PVcValidationStarted, OnValidationStarted);
                EventHandler<EventArgs> OnValidationComplete = new EventHandler<EventArgs>(this.OnValidationComplete);
                validationUIPackageSvc.SubscribePVcValidationEvent<EventArgs>(PVcValidationUIPackageEventType.PVcValidationComplete, OnValidationComplete);
            }
            
            // Loads the editor data once at creation; OnApplicationCreated repeats the load each
            // time a project is created.
            InitializeEditor();
            
        }
        /// <summary>
        /// Mirrors the subscriptions made in OnCreate. It builds new delegates instead of reusing
        /// the ones from OnCreate; delegates compare equal by target and method, so these name the
        /// same handlers.
        /// </summary>
        protected override void OnClose()
        {
            base.OnClose();
            
            EventHandler<EventArgs> OnProjectCreated = new EventHandler<EventArgs>(OnApplicationCreated);
            EventHandler<EventArgs> OnProjectClosed = new EventHandler<EventArgs>(OnApplicationClosed);

            IPVcPrjOrgService sp = this.GetService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
            if (sp != null)
            {
                sp.UnsubscribePVcProjectOrganizerEvent<EventArgs>(PVcProjectOrganizerEventType.PVcProjectCreated, OnProjectCreated);
                sp.UnsubscribePVcProjectOrganizerEvent<EventArgs>(PVcProjectOrganizerEventType.PVcProjectClosed, OnProjectClosed);
            }

            PVcBridgePackage.Interfaces.PVcEventPublisher.IPVcEventPublisher lm = this.GetService(typeof(SPVcBridgeServices)) as PVcBridgePackage.Interfaces.PVcEventPublisher.IPVcEventPublisher;
            if (null != lm)
            {
                EventHandler<EventArgs> OnLocaleChange =  new EventHandler<EventArgs>(OnAppLanguageChanged);
                lm.UnsubscribePVcLocaleManagerEvent<EventArgs>(PVcBridgePackage.Interfaces.PVcEventPublisher.PVcLocaleManagerEventType.LocaleChanged, OnLocaleChange);
            }
            
            IValidationUIService validUIPackageSvc = this.GetService(typeof(SValidationUIService)) as IValidationUIService;
            if (null != validUIPackageSvc)
            {
                EventHandler<EventArgs> OnValidationStarted = new EventHandler<EventArgs>(this.OnValidationStarted);
                validUIPackageSvc.UnsubscribePVcValidationEvent<EventArgs>(PVcValidationUIPackageEventType.PVcValidationStarted, OnValidationStarted);
                EventHandler<EventArgs> OnValidationComplete = new EventHandler<EventArgs>(this.OnValidationComplete);
                validUIPackageSvc.UnsubscribePVcValidationEvent<EventArgs>(PVcValidationUIPackageEventType.PVcValidationComplete, OnValidationComplete);
            }
        }

        /// <summary>
        /// Paired with OnValidationComplete: the control is disabled for the span of a validation
        /// run.
        /// </summary>
        void OnValidationStarted(object sender, EventArgs args)
        {
            control.EnableWindow(false);
        }

        void OnValidationComplete(object sender, EventArgs args)
        {
            control.EnableWindow(true);
        }

        /// <summary>
        /// A newly created project gets a fresh editor load, so the control shows that project's
        /// alarms.
        /// </summary>
        void OnApplicationCreated(object sender, EventArgs args)
        {
            InitializeEditor();
        }

        void OnApplicationClosed(object sender, EventArgs args)
        {
        }
        
        void InitializeEditor()
        {
            control.InitializeEditor();
        }
        
        /// <summary>
        /// On a locale change, asks the control to redraw its text and passes whether the frame is
        /// on screen; if IsOnScreen does not return S_OK, nothing is refreshed.
        /// </summary>
        private void OnAppLanguageChanged(object sender, EventArgs args)
        {
            IVsWindowFrame gridEditor = this.Frame as IVsWindowFrame;
            int isVisible;
            if (gridEditor != null)
            {
                if (gridEditor.IsOnScreen(out isVisible) == VSConstants.S_OK)
                {
                    // IsOnScreen reports visibility as an int, where any nonzero value means
                    // visible; it is mapped to a bool here.
                    control.InvalidateText((0 == isVisible) ? false : true);
                }
            }
        }
        #endregion
        #region IVsWindowFrameNotify3
        /// <summary>
        /// The frame notifications other than OnShow only acknowledge with S_OK and change nothing.
        /// </summary>
        public int OnClose(ref uint pgrfSaveOptions)
        {
            return VSConstants.S_OK;
        }

        public int OnDockableChange(int fDockable, int x, int y, int w, int h)
        {
            return VSConstants.S_OK;
        }

        public int OnMove(int x, int y, int w, int h)
        {
            return VSConstants.S_OK;
        }

        /// <summary>
        /// When the frame is shown but no application is open, the window hides itself. The hide
        /// runs on a new thread, so it happens outside this notification call, and S_OK is returned
        /// at once. m_IsClosing stops a repeated show from starting a second thread while one is
        /// pending.
        /// </summary>
        public int OnShow(int fShow)
        {
            IPVcPrjOrgService sp = this.GetService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
            if (sp != null)
            {
                if (sp.IsApplicationOpen() == false)
                {
                    IVsUIShell shell = this.GetService(typeof(SVsUIShell)) as IVsUIShell;
                    if (null != shell)
                    {
                        IVsWindowFrame frame = null;
                        // typeof(AlarmToolWindow).GUID reads the Guid attribute on this class,
                        // which is the same value as GuidList.guidToolWindowPersistanceString, so
                        // the shell lookup finds this window's frame.
                        Guid DSCompilerSetGuid = typeof(AlarmToolWindow).GUID;
                        shell.FindToolWindow(0x1000000, ref DSCompilerSetGuid, out frame);
                        if (null != frame)
                        {
                            if (!m_IsClosing)
                            {
                                m_IsClosing = true;
                                // The thread only starts when the frame was found, so a show with
                                // no frame leaves m_IsClosing false.
                                Thread closeThread = new Thread(new ThreadStart(CloseToolWindow));
                                closeThread.Start();
                            }
                        }
                    }  
                }
            }
            return VSConstants.S_OK;
        }

        public int OnSize(int x, int y, int w, int h)
        {
            return VSConstants.S_OK;
        }
        /// <summary>
        /// Runs on the background thread. It looks up the frame again and hides it, then clears
        /// m_IsClosing so a later show can trigger another close. Exceptions are caught and
        /// dropped.
        /// </summary>
        void CloseToolWindow()
        {
            try
            {
                IVsUIShell shell = this.GetService(typeof(SVsUIShell)) as IVsUIShell;
                if (null != shell)
                {
                    IVsWindowFrame frame = null;
                    Guid DSCompilerSetGuid = typeof(AlarmToolWindow).GUID;
                    shell.FindToolWindow(0x1000000, ref DSCompilerSetGuid, out frame);
                    if (null != frame)
                    {
                        frame.Hide();
                    }
                }

                this.m_IsClosing = false;   
            }
            catch (Exception)
            {
                // no implmementation
            }
        }
        #endregion
        #region Tracking Selections
        /// <summary>
        /// Tells the shell's selection tracker that the given hierarchy item is selected, and
        /// leaves the selection container unchanged; a null hierarchy or a missing tracker does
        /// nothing.
        /// </summary>
        public void TrackNodeSelection(IVsHierarchy hierarchy, uint itemId)
        {
            if (hierarchy != null)
            {
                IVsTrackSelectionEx trackSel = this.GetService(typeof(ITrackSelection)) as IVsTrackSelectionEx;
                if (trackSel != null)
                {
                    IntPtr unkPtr = IntPtr.Zero;
                    try
                    {
                        // GetComInterfaceForObject returns an AddRef'd IVsHierarchy pointer for
                        // the native call; the finally releases it exactly once, even if
                        // OnSelectChangeEx throws.
                        unkPtr = Marshal.GetComInterfaceForObject(hierarchy, typeof(IVsHierarchy));

                        trackSel.OnSelectChangeEx(
                            unkPtr,
                            itemId,
                            null,
                            VSConstants.SELCONTAINER_DONTCHANGE);
                    }
                    finally
                    {
                        if (unkPtr != IntPtr.Zero)
                        {
                            Marshal.Release(unkPtr);
                        }
                    }
                }
            }
        }
        #endregion
    }
}

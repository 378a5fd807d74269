/*
 * Hosts the screen editor inside Visual Studio. It registers an editor factory, a tool window, a
 * screen editor service that the shell creates on demand, and a set of layout, zoom, library and
 * language menu commands. The constructor builds one ScreenEditorService and gives the shell a
 * callback that returns that same instance. Initialize then subscribes to language-change and
 * application-created events, registers the editor factory and adds each command with its status
 * handler. Command handlers look up the service and forward one call to it, while status handlers
 * decide visibility and enabled state from the open document windows, the service's Can* checks or
 * whether an application is open. The language combo shows a cached "name (number)" string that
 * the event handlers refresh from the locale service and that OnSetLanguage parses back.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.Win32;
using System.Diagnostics;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Globalization;
using JALROTIX.PVcBridgePackage.Interfaces;
using JALROTIX.PVcBridgePackage.Interfaces.PVcEventPublisher;
using JALROTIX.PVcPrjOrgPackage.Interfaces;

namespace JALROTIX.PVcScreenEditorPackage
{
    /// <summary>
    /// Keeps the package, command set and editor factory GUIDs as constant strings, which attribute
    /// arguments such as the package's Guid attribute require, and as parsed Guid values for
    /// runtime code that needs Guid objects.
    /// </summary>
    internal static class GuidList
    {
        public const string guidPVcScreenEditorPackagePkgString = "5f873ad7-d19a-4593-8e89-00141c5f6c0b";
        public const string guidPVcScreenEditorPkgCmdSetString = "4b716004-4cbd-4ff6-a87b-44160b4fa3ec";
        public const string guidPVcScreenEditorPkgEditorFactoryString = "03074034-32e5-409d-b240-15195bf023b8";

        /// <summary>
        /// Parsed once, when the class is first used. Every CommandID built in Initialize is paired
        /// with this set, so the numeric command IDs only need to be unique inside it.
        /// </summary>
        public static readonly Guid guidPVcScreenEditorPkgCmdSet = new Guid(guidPVcScreenEditorPkgCmdSetString);
        public static readonly Guid guidPVcScreenEditorPkgEditorFactory = new Guid(guidPVcScreenEditorPkgEditorFactoryString);
    };

    /// <summary>
    /// Registration attributes used when the package is registered with the shell. They declare the
    /// editor factory and an extra logical view for it, a single tabbed tool window, auto-loading
    /// under the given UI context, the proffered screen editor service, the menu resource and the
    /// package GUID, which must equal guidPVcScreenEditorPackagePkgString.
    /// </summary>
    [InstalledProductRegistration("#110", "#112", "1.0", IconResourceID = 400)]
    [ProvideEditorLogicalView(typeof(EditorFactory), "{7651a703-06e5-11d1-8ebd-00a0c90f26ea}")] // This attribute is to add editor supporting multiple views.
    [ProvideToolWindow(typeof(UserDefinedObjectToolWindow), MultiInstances = false,
       Transient = false, Style = VsDockStyle.Tabbed)]
    [ProvideAutoLoad("ADFC4E64-0397-11D1-9F4E-00A0C911004F")]

    [ProvideService(typeof(SScreenEditorService))]
    [Guid(GuidList.guidPVcScreenEditorPackagePkgString)]
    [ProvideMenuResource("VSPackage.ctmenu", 1)]
    [PackageRegistration(UseManagedResourcesOnly = true)]
    [ProvideEditorFactory(typeof(EditorFactory), 105)] // 105: used to be in the 100 region with the group of designer elements. 
    public sealed class PVcScreenEditorPkgPackage : Package
    {
        //#################################
        // service functions                
        //#################################
        private ScreenEditorService m_ScrEditorSvcProvider;

        /// <summary>
        /// Hands the provider to the package's single ScreenEditorService. CreateService returns
        /// that same instance, so every later lookup of SScreenEditorService, through this package
        /// or globally, sees the new provider. Relies on the field being set, which the constructor
        /// does before any other member can run.
        /// </summary>
        public void SetScreenEditorServiceProvider(IScreenEditorService svcProvider)
        {
            m_ScrEditorSvcProvider.SetServiceProvider(svcProvider);
        }

        /// <summary>
        /// Display text of the application language in the form "name (number)", which
        /// OnSetLanguage returns when the combo asks for its current value. Nothing in Initialize
        /// fills it, so it stays empty until OnAppLanguageChanged or OnAppCreated runs
        /// GetApplicationLanguage.
        /// </summary>
        private string m_CurrentApplicationLanguage = string.Empty;

        /// <summary>
        /// Default constructor of the class PVcScreenEditorPkgPackage.
        /// </summary>
        public PVcScreenEditorPkgPackage()
        {
            Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "Entering constructor for: {0}", this.ToString()));

            // The service object is created eagerly here, but the shell only reaches it through
            // CreateService, so each request for SScreenEditorService yields this one instance,
            // with the package passed to its constructor.
            m_ScrEditorSvcProvider = new ScreenEditorService(this); // service provider is instantiated in service constructor with a designtime package object.

            //this package's services are demand loaded and instantiated; the provide service call below provides the factory callback. 
            IServiceContainer container = this;
            ServiceCreatorCallback callback = new ServiceCreatorCallback(CreateService);
            // Passing true promotes the service to the shell, so other code and the status
            // handlers below can find it with GetGlobalService. The callback defers handing it out
            // until it is first requested.
            container.AddService(typeof(SScreenEditorService), callback, true);
        }

        /// <summary>
        /// Callback to the service factory method.
        /// </summary>
        /// <param name="container">the service container providing the service</param>
        /// <param name="serviceType">the type of service</param>
        /// <returns></returns>
        private object CreateService(IServiceContainer container, Type serviceType)
        {
            // Only the screen editor service type is served. For it the constructor's instance is
            // returned, and for any other type null is returned, which tells the container the
            // service is not available here.
            if (typeof(SScreenEditorService) == serviceType)
            {
                return m_ScrEditorSvcProvider;
            }

            return null;
        }

        #region Package Members

        /// <summary>
        /// Initialization of the package; this method is called right after the package is sited, so this is the place
        /// where you can put all the initialization code that rely on services provided by VisualStudio.
        /// </summary>
        protected override void Initialize()
        {
            Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "Entering Initialize() of: {0}", this.ToString()));
            // base.Initialize sets up the package's own service container, including the menu
            // command service fetched below, so it has to run before the GetService calls that
            // follow.
            base.Initialize();

            // Subscribe to application language changes
            IPVcEventPublisher eventPublisher = GetGlobalService(typeof(SPVcBridgeServices)) as IPVcEventPublisher;
            // If the bridge service is missing or is not an event publisher, no language-change
            // subscription is made and the cached language text is not refreshed by language
            // changes.
            if (eventPublisher != null)
            {
                // The same SPVcBridgeServices object is used as the event publisher here and as
                // the locale manager in GetApplicationLanguage and the combo handlers.
                EventHandler<EventArgs> langChangedHandler = new EventHandler<EventArgs>(OnAppLanguageChanged);
                eventPublisher.SubscribePVcLocaleManagerEvent<EventArgs>(PVcLocaleManagerEventType.ApplicationLanguageChanged, langChangedHandler);
            }

            // Subscribe to application creation
            IPVcPrjOrgService prjOrgSvc = GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
            // If the project organizer service is missing, creating an application does not
            // refresh the cached language text.
            if (prjOrgSvc != null)
            {
                EventHandler<EventArgs> appCreatedHandler = new EventHandler<EventArgs>(OnAppCreated);
                // Creating an application also rebuilds the combo's current text, so it reflects
                // the new application as well as later language changes.
                prjOrgSvc.SubscribePVcProjectOrganizerEvent<EventArgs>(PVcProjectOrganizerEventType.ApplicationCreated, appCreatedHandler);
            }
 
            // Registers the factory instance with the shell and passes it this package. The
            // factory type is the one named in the ProvideEditorFactory and
            // ProvideEditorLogicalView attributes.
            base.RegisterEditorFactory(new EditorFactory(this));

            // Proffer the command handlers
            OleMenuCommandService mcs = this.GetService(typeof(IMenuCommandService)) as OleMenuCommandService;
            // Without the menu command service none of the commands below is added, so no execute
            // or status handler is attached to any of them.
            if (null != mcs)
            {
                // Show Grid command
                CommandID showGridCommandID = new CommandID(GuidList.guidPVcScreenEditorPkgCmdSet, 0x0100);
                // Each numeric ID here has to match the command's ID in the menu resource within
                // the same command set, or the menu item is not routed to this handler.
                OleMenuCommand showGridMenuCommand = new OleMenuCommand(OnShowGrid, showGridCommandID);
                mcs.AddCommand(showGridMenuCommand);
                // Here the status handler is attached after AddCommand, while the other commands
                // attach it first. Either order works because the handler only runs when the shell
                // later queries status.
                showGridMenuCommand.BeforeQueryStatus += new EventHandler(OnShowGridQueryStatus);

                // Align Left command
                CommandID alignLeftCommandID = new CommandID(GuidList.guidPVcScreenEditorPkgCmdSet, 0x0101);
                OleMenuCommand alignLeftMenuCommand = new OleMenuCommand(OnAlignLeft, alignLeftCommandID);
                // All six alignment commands share OnAlignmentQueryStatus, which adds the
                // service's CanAlign check to the document-visible check.
                alignLeftMenuCommand.BeforeQueryStatus += new EventHandler(OnAlignmentQueryStatus);
                mcs.AddCommand(alignLeftMenuCommand);

                // Align Right command
                CommandID alignRightCommandID = new CommandID(GuidList.guidPVcScreenEditorPkgCmdSet, 0x0102);
                OleMenuCommand alignRightMenuCommand = new OleMenuCommand(OnAlignRight, alignRightCommandID);
                alignRightMenuCommand.BeforeQueryStatus += new EventHandler(OnAlignmentQueryStatus);
                mcs.AddCommand(alignRightMenuCommand);

                // Align Top command
                CommandID alignTopCommandID = new CommandID(GuidList.guidPVcScreenEditorPkgCmdSet, 0x0103);
                OleMenuCommand alignTopMenuCommand = new OleMenuCommand(OnAlignTop, alignTopCommandID);
                alignTopMenuCommand.BeforeQueryStatus += new EventHandler(OnAlignmentQueryStatus);
                mcs.AddCommand(alignTopMenuCommand);

                // Align Bottom command
                CommandID alignBottomCommandID = new CommandID(GuidList.guidPVcScreenEditorPkgCmdSet, 0x0104);
                OleMenuCommand alignBottomMenuCommand = new OleMenuCommand(OnAlignBottom, alignBottomCommandID);
                alignBottomMenuCommand.BeforeQueryStatus += new EventHandler(OnAlignmentQueryStatus);
                mcs.AddCommand(alignBottomMenuCommand);

                // Align Centers command
                CommandID alignCentersCommandID = new CommandID(GuidList.guidPVcScreenEditorPkgCmdSet, 0x0105);
                OleMenuCommand alignCentersMenuCommand = new OleMenuCommand(OnAlignCenters, alignCentersCommandID);
                alignCentersMenuCommand.BeforeQueryStatus += new EventHandler(OnAlignmentQueryStatus);
                mcs.AddCommand(alignCentersMenuCommand);

                // Align Middles command
                CommandID alignMiddlesCommandID = new CommandID(GuidList.guidPVcScreenEditorPkgCmdSet, 0x0106);
                OleMenuCommand alignMiddlesMenuCommand = new OleMenuCommand(OnAlignMiddles, alignMiddlesCommandID);
                alignMiddlesMenuCommand.BeforeQueryStatus += new EventHandler(OnAlignmentQueryStatus);
                mcs.AddCommand(alignMiddlesMenuCommand);

                // Distribute Horizontally command
                CommandID distributeHorizontallyCommandID = new CommandID(GuidList.guidPVcScreenEditorPkgCmdSet, 0x0107);
                OleMenuCommand distributeHorizontallyMenuCommand = new OleMenuCommand(OnDistributeHorizontally, distributeHorizontallyCommandID);
                // Both distribute commands share OnDistributeQueryStatus, which gates them on
                // CanDistribute.
                distributeHorizontallyMenuCommand.BeforeQueryStatus += new EventHandler(OnDistributeQueryStatus);
                mcs.AddCommand(distributeHorizontallyMenuCommand);

                // Distribute Vertically command
                CommandID distributeVerticallyCommandID = new CommandID(GuidList.guidPVcScreenEditorPkgCmdSet, 0x0108);
                OleMenuCommand distributeVerticallyMenuCommand = new OleMenuCommand(OnDistributeVertically, distributeVerticallyCommandID);
                distributeVerticallyMenuCommand.BeforeQueryStatus += new EventHandler(OnDistributeQueryStatus);
                mcs.AddCommand(distributeVerticallyMenuCommand);

                // Bring to Front command
                CommandID BringToFrontCommandID = new CommandID(GuidList.guidPVcScreenEditorPkgCmdSet, 0x0109);
                OleMenuCommand BringToFrontMenuCommand = new OleMenuCommand(OnBringToFront, BringToFrontCommandID);
                // The four z-order commands share OnReOrderQueryStatus, which gates them on
                // CanReOrder.
                BringToFrontMenuCommand.BeforeQueryStatus += new EventHandler(OnReOrderQueryStatus);
                mcs.AddCommand(BringToFrontMenuCommand);

                // Send to Back command
                CommandID SendToBackCommandID = new CommandID(GuidList.guidPVcScreenEditorPkgCmdSet, 0x0110);
                OleMenuCommand SendToBackMenuCommand = new OleMenuCommand(OnSendToBack, SendToBackCommandID);
                SendToBackMenuCommand.BeforeQueryStatus += new EventHandler(OnReOrderQueryStatus);
                mcs.AddCommand(SendToBackMenuCommand);

                // Bring Forward command
                CommandID BringForwardCommandID = new CommandID(GuidList.guidPVcScreenEditorPkgCmdSet, 0x0111);
                OleMenuCommand BringForwardMenuCommand = new OleMenuCommand(OnBringForward, BringForwardCommandID);
                BringForwardMenuCommand.BeforeQueryStatus += new EventHandler(OnReOrderQueryStatus);
                mcs.AddCommand(BringForwardMenuCommand);

                // Send Backward command
                CommandID SendBackwardCommandID = new CommandID(GuidList.guidPVcScreenEditorPkgCmdSet, 0x0112);
                OleMenuCommand SendBackwardMenuCommand = new OleMenuCommand(OnSendBackward, SendBackwardCommandID);
                SendBackwardMenuCommand.BeforeQueryStatus += new EventHandler(OnReOrderQueryStatus);
                mcs.AddCommand(SendBackwardMenuCommand);

                // Zoom In command
                CommandID ZoomInCommandID = new CommandID(GuidList.guidPVcScreenEditorPkgCmdSet, 0x0113);
                OleMenuCommand ZoomInMenuCommand = new OleMenuCommand(OnZoomIn, ZoomInCommandID);
                // Zoom in and zoom out have separate status handlers so that each can be disabled
                // on its own through CanZoomIn or CanZoomOut.
                ZoomInMenuCommand.BeforeQueryStatus += new EventHandler(OnZoomInQueryStatus);
                mcs.AddCommand(ZoomInMenuCommand);

                // Zoom Out command
                CommandID ZoomOutCommandID = new CommandID(GuidList.guidPVcScreenEditorPkgCmdSet, 0x0114);
                OleMenuCommand ZoomOutMenuCommand = new OleMenuCommand(OnZoomOut, ZoomOutCommandID);
                ZoomOutMenuCommand.BeforeQueryStatus += new EventHandler(OnZoomOutQueryStatus);
                mcs.AddCommand(ZoomOutMenuCommand);

                // The UDOLib command's status depends only on whether an application is open, not
                // on a screen editor document being shown.
                CommandID udoLibID = new CommandID(GuidList.guidPVcScreenEditorPkgCmdSet, 0x0115);
                OleMenuCommand udoLibMenuCmd = new OleMenuCommand(OnUDOLib, udoLibID);
                udoLibMenuCmd.BeforeQueryStatus += new EventHandler(OnUDOLibQueryStatus);
                mcs.AddCommand(udoLibMenuCmd);

                // set language command
                CommandID setLanguageCmdID = new CommandID(GuidList.guidPVcScreenEditorPkgCmdSet, 0x0200);
                OleMenuCommand menuCommand1 = new OleMenuCommand(OnSetLanguage, setLanguageCmdID);
                // "$" declares that the command takes its whole argument as one string. That is
                // the form in which the chosen combo text arrives in OnSetLanguage as InValue.
                menuCommand1.ParametersDescription = "$";
                // The combo is enabled only while an application is open; its visibility is never
                // changed by its status handler.
                menuCommand1.BeforeQueryStatus += new EventHandler(OnLanguageComboQueryStatus);
                mcs.AddCommand(menuCommand1);

                CommandID idSetLanguageListCmd = new CommandID(GuidList.guidPVcScreenEditorPkgCmdSet, 0x0201);
                // Supplies the combo's item list. The shell invokes this command with an output
                // pointer that OnGetLanguageList fills. No status handler is attached.
                MenuCommand menuAddLanguage = new OleMenuCommand(OnGetLanguageList, idSetLanguageListCmd);
                mcs.AddCommand(menuAddLanguage);
            }
        }

        /// <summary>
        /// Rebuilds m_CurrentApplicationLanguage from the locale service. The language enum's
        /// display name comes from LanguageEnumConverter and its numeric value is appended: a value
        /// 7 whose name is "X" gives "X (7)". This is the same format that OnGetLanguageList uses
        /// for items and that OnSetLanguage parses, so the current text matches one of the listed
        /// entries. If the service is missing, the old text is kept.
        /// </summary>
        private void GetApplicationLanguage()
        {
            JALROTIX.PVcCommonLibrary.Designtime.TypeConverters.LanguageEnumConverter xConv = new JALROTIX.PVcCommonLibrary.Designtime.TypeConverters.LanguageEnumConverter();
            JALROTIX.PVcCommonLibrary.Designtime.Enumerations.EnumLanguage langEnum;
            IPVcLocaleManager localeSvc = (IPVcLocaleManager)this.GetService(typeof(SPVcBridgeServices));
            if (localeSvc != null)
            {
                localeSvc.GetApplicationLanguage(out langEnum);
                string strLang = (string)xConv.ConvertTo(langEnum, typeof(string));
                // Convert.ToInt32 on the boxed enum gives its underlying numeric value, which is
                // the number OnSetLanguage later reads back out of the parentheses.
                int numLang = Convert.ToInt32(langEnum);
                strLang += " (" + numLang.ToString() + ")";
                m_CurrentApplicationLanguage = strLang;
            }
        }

        /// <summary>
        /// Ignores sender and args and re-reads the language from the locale service instead of
        /// taking it from the event.
        /// </summary>
        private void OnAppLanguageChanged(object sender, EventArgs args)
        {
            GetApplicationLanguage();
        }

        /// <summary>
        /// Same refresh as for a language change, triggered when the project organizer reports a
        /// new application.
        /// </summary>
        private void OnAppCreated(object sender, EventArgs args)
        {
            GetApplicationLanguage();
        }

        /// <summary>
        /// Fills the combo's drop-down. When called with no input and a non-zero output pointer, it
        /// writes a string array with one "name (number)" entry per language from
        /// GetLocalePreferences into that VARIANT. A null or EventArgs.Empty argument, args that
        /// are not OleMenuCmdEventArgs, any input value, a zero output pointer or a missing locale
        /// service make the call do nothing.
        /// </summary>
        private void OnGetLanguageList(object sender, EventArgs e)
        {
            // Only OleMenuCmdEventArgs carries the in and out values, so a null or EventArgs.Empty
            // argument is ignored.
            if (e == null || e == EventArgs.Empty)
                return;

            //  OleMenuCmdEventArgs contains both an input and output variant value.
            OleMenuCmdEventArgs args = e as OleMenuCmdEventArgs;
            if (null != args)
            {
                // A list request never carries input, so any input value makes the call a no-op
                // even if an output pointer is present.
                object argValue = args.InValue;
                IntPtr vOut = args.OutValue;

                // input values are not accepted
                if (null != argValue)
                    return;

                // return available languages
                if (vOut != IntPtr.Zero)
                {
                    // The locale manager is asked on every request, so the list reflects the
                    // current locale preferences rather than a copy taken earlier.
                    IPVcLocaleManager localeSvc = (IPVcLocaleManager)GetGlobalService(typeof(SPVcBridgeServices));
                    if (localeSvc != null)
                    {
                        List<string> sSupportedLanguages = new List<string>();

                        List<JALROTIX.PVcCommonLibrary.Designtime.Enumerations.EnumLanguage> languageList;
                        localeSvc.GetLocalePreferences(out languageList);
                        // Languages keep the order returned by GetLocalePreferences, and a
                        // repeated language appears twice. An empty list writes an empty array.
                        foreach (JALROTIX.PVcCommonLibrary.Designtime.Enumerations.EnumLanguage lang in languageList)
                        {
                            // Each entry uses the same "name (number)" format as
                            // GetApplicationLanguage, so the cached current text matches an item.
                            JALROTIX.PVcCommonLibrary.Designtime.TypeConverters.LanguageEnumConverter xConv = new JALROTIX.PVcCommonLibrary.Designtime.TypeConverters.LanguageEnumConverter();
                            string strLang = (string)xConv.ConvertTo(lang, typeof(string));
                            int numLang = Convert.ToInt32(lang);
                            sSupportedLanguages.Add(strLang + " (" + numLang.ToString() + ")");
                        }
                        //return the list of available languages
                        System.Runtime.InteropServices.Marshal.GetNativeVariantForObject(sSupportedLanguages.ToArray(), vOut);
                    }
                }
            }
        }

        /// <summary>
        /// Serves the language combo in both directions. With a non-zero output pointer and no
        /// input, it returns the cached current language text. With input text and no output
        /// pointer, it reads the number from the text and sets the application language. Input
        /// together with an output pointer is rejected, and neither does nothing.
        /// </summary>
        private void OnSetLanguage(object sender, EventArgs e)
        {
            // A null e is not tested here. It fails the "as" cast below, so nothing is done for
            // it.
            if (e == EventArgs.Empty)
                return;

            OleMenuCmdEventArgs args = e as OleMenuCmdEventArgs;
            if (null != args)
            {
                // An input value that is not a string becomes null and is treated as no input.
                string strLanguage = args.InValue as string;
                IntPtr vOut = args.OutValue;

                // both in and out parameters can't have values
                if (null != strLanguage && vOut != IntPtr.Zero)
                    return;

                // return the current application language
                if (vOut != IntPtr.Zero)
                {
                    // Returns the cache rather than querying the locale service, so the text
                    // reflects the last language or application event handled.
                    Marshal.GetNativeVariantForObject(m_CurrentApplicationLanguage, vOut);
                }
                else if (null != strLanguage)
                {
                    // The locale service is looked up only once the input is known to be present.
                    // Without the service the selection is dropped.
                    IPVcLocaleManager localeSvc = (IPVcLocaleManager)GetGlobalService(typeof(SPVcBridgeServices));
                    if (localeSvc == null)
                        return;

                    JALROTIX.PVcCommonLibrary.Designtime.TypeConverters.LanguageEnumConverter xConv = new JALROTIX.PVcCommonLibrary.Designtime.TypeConverters.LanguageEnumConverter();

                    // Only the number inside the last pair of parentheses is used, and the name
                    // part is ignored. For "X (12)", iStart points just past '(' and the substring
                    // up to ')' is "12". Text without both parentheses and a number between
                    // them is ignored.
                    int iStart = strLanguage.LastIndexOf('(') + 1;
                    int iEnd = strLanguage.LastIndexOf(')');
                    int iNum;
                    if (iStart == 0 || iEnd < iStart || !int.TryParse(strLanguage.Substring(iStart, iEnd - iStart), out iNum))
                        return;
                    JALROTIX.PVcCommonLibrary.Designtime.Enumerations.EnumLanguage langEnum = (JALROTIX.PVcCommonLibrary.Designtime.Enumerations.EnumLanguage)iNum;

                    localeSvc.SetApplicationLanguage(langEnum);
                }
            }
        }

        /// <summary>
        /// Enables the combo while the project organizer reports an open application. If that
        /// service is missing, the command keeps whatever enabled state it had before.
        /// </summary>
        private void OnLanguageComboQueryStatus(object sender, EventArgs e)
        {
            IPVcPrjOrgService localizationSvc = GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
            if (null != localizationSvc)
            {
                OleMenuCommand menuCommand = sender as OleMenuCommand;
                if (menuCommand != null)
                {
                    menuCommand.Enabled = localizationSvc.IsApplicationOpen();
                }
            }
        }

        /// <summary>
        /// ShowGrid
        /// </summary>
        /// <param name="sender">object payload</param>
        /// <param name="e">corresponding event arguments</param>
        private void OnShowGrid(object sender, EventArgs e)
        {
            // Forwards to the service. The menu's checked state comes from IsGridVisible in
            // OnShowGridQueryStatus, not from this handler.
            IScreenEditorService editorSvc = GetService(typeof(SScreenEditorService)) as IScreenEditorService;
            if (editorSvc != null)
            {
                editorSvc.ShowGrid();
            }
        }

        /// <summary>
        /// Passes true on every invocation; this command never calls ShowUDOLib with false.
        /// </summary>
        private void OnUDOLib(object sender, EventArgs e)
        {
            IScreenEditorService editorSvc = GetService(typeof(SScreenEditorService)) as IScreenEditorService;
            if (editorSvc != null)
            {
                editorSvc.ShowUDOLib(true);
            }
        }

        /// <summary>
        /// Function to test if the ShowGrid Command should be displayed
        /// </summary>
        /// <param name="sender">object test</param>
        /// <param name="e">corresponding event arguments</param>
        private void OnShowGridQueryStatus(object sender, EventArgs e)
        {
            OleMenuCommand menuCommand = sender as OleMenuCommand;
            if (menuCommand != null)
            {
                // Resets to hidden, unchecked and disabled first, so a missing service leaves the
                // command hidden instead of keeping an earlier state.
                menuCommand.Visible = false;
                menuCommand.Checked = false;
                menuCommand.Enabled = false;

                IScreenEditorService editorSvc = GetService(typeof(SScreenEditorService)) as IScreenEditorService;
                if (editorSvc != null)
                {
                    // Checked mirrors the service's grid visibility each time the shell queries
                    // status.
                    menuCommand.Checked = editorSvc.IsGridVisible();
                    menuCommand.Enabled = CheckLayoutCommandEnableState();
                    // Enabled and Visible both come from the document-visible check, with no Can*
                    // condition like the alignment commands have.
                    menuCommand.Visible = CheckLayoutCommandEnableState();
                }
            }
        }

        /// <summary>
        /// AlignLeft
        /// </summary>
        /// <param name="sender">object test</param>
        /// <param name="e">corresponding event arguments</param>
        private void OnAlignLeft(object sender, EventArgs e)
        {
            // Each layout command handler follows this pattern: look up the service through this
            // package, call one method on it and do nothing if it is missing. Which controls are
            // affected is left to the service.
            IScreenEditorService editorSvc = GetService(typeof(SScreenEditorService)) as IScreenEditorService;
            if (editorSvc  != null)
            {
                editorSvc.AlignLeft();
            }
        }

        /// <summary>
        /// AlignRight
        /// </summary>
        /// <param name="sender">object test</param>
        /// <param name="e">corresponding event arguments</param>
        private void OnAlignRight(object sender, EventArgs e)
        {
            IScreenEditorService editorSvc = GetService(typeof(SScreenEditorService)) as IScreenEditorService;
            if (editorSvc != null)
            {
                editorSvc.AlignRight();
            }
        }

        /// <summary>
        /// AlignTop
        /// </summary>
        /// <param name="sender">object test</param>
        /// <param name="e">corresponding event arguments</param>
        private void OnAlignTop(object sender, EventArgs e)
        {
            IScreenEditorService editorSvc = GetService(typeof(SScreenEditorService)) as IScreenEditorService;
            if (editorSvc != null)
            {
                editorSvc.AlignTop();
            }
        }

        /// <summary>
        /// AlignBottom
        /// </summary>
        /// <param name="sender">object test</param>
        /// <param name="e">corresponding event arguments</param>
        private void OnAlignBottom(object sender, EventArgs e)
        {
            IScreenEditorService editorSvc = GetService(typeof(SScreenEditorService)) as IScreenEditorService;
            if (editorSvc != null)
            {
                editorSvc.AlignBottom();
            }
        }

        /// <summary>
        /// AlignCenters
        /// </summary>
        /// <param name="sender">object test</param>
        /// <param name="e">corresponding event arguments</param>
        private void OnAlignCenters(object sender, EventArgs e)
        {
            IScreenEditorService editorSvc = GetService(typeof(SScreenEditorService)) as IScreenEditorService;
            if (editorSvc != null)
            {
                editorSvc.AlignCenters();
            }
        }

        /// <summary>
        /// AlignMiddles
        /// </summary>
        /// <param name="sender">object test</param>
        /// <param name="e">corresponding event arguments</param>
        private void OnAlignMiddles(object sender, EventArgs e)
        {
            IScreenEditorService editorSvc = GetService(typeof(SScreenEditorService)) as IScreenEditorService;
            if (editorSvc != null)
            {
                editorSvc.AlignMiddles();
            }
        }

        /// <summary>
        /// DistributeHorizontally
        /// </summary>
        /// <param name="sender">object test</param>
        /// <param name="e">corresponding event arguments</param>
        private void OnDistributeHorizontally(object sender, EventArgs e)
        {
            IScreenEditorService editorSvc = GetService(typeof(SScreenEditorService)) as IScreenEditorService;
            if (editorSvc != null)
            {
                editorSvc.DistributeHorizontally();
            }
        }

        /// <summary>
        /// DistributeVertically
        /// </summary>
        /// <param name="sender">object test</param>
        /// <param name="e">corresponding event arguments</param>
        private void OnDistributeVertically(object sender, EventArgs e)
        {
            IScreenEditorService editorSvc = GetService(typeof(SScreenEditorService)) as IScreenEditorService;
            if (editorSvc != null)
            {
                editorSvc.DistributeVertically();
            }
        }

        /// <summary>
        /// BringToFront
        /// </summary>
        /// <param name="sender">object test</param>
        /// <param name="e">corresponding event arguments</param>
        private void OnBringToFront(object sender, EventArgs e)
        {
            // Whether a z-order change is possible is checked only in OnReOrderQueryStatus through
            // CanReOrder; the handler does not check it again.
            IScreenEditorService editorSvc = GetService(typeof(SScreenEditorService)) as IScreenEditorService;
            if (editorSvc != null)
            {
                editorSvc.BringToFront();
            }
        }

        /// <summary>
        /// SendToBack
        /// </summary>
        /// <param name="sender">object test</param>
        /// <param name="e">corresponding event arguments</param>
        private void OnSendToBack(object sender, EventArgs e)
        {
            IScreenEditorService editorSvc = GetService(typeof(SScreenEditorService)) as IScreenEditorService;
            if (editorSvc != null)
            {
                editorSvc.SendToBack();
            }
        }

        /// <summary>
        /// BringForward
        /// </summary>
        /// <param name="sender">object test</param>
        /// <param name="e">corresponding event arguments</param>
        private void OnBringForward(object sender, EventArgs e)
        {
            IScreenEditorService editorSvc = GetService(typeof(SScreenEditorService)) as IScreenEditorService;
            if (editorSvc != null)
            {
                editorSvc.BringForward();
            }
        }

        /// <summary>
        /// SendBackward
        /// </summary>
        /// <param name="sender">object test</param>
        /// <param name="e">corresponding event arguments</param>
        private void OnSendBackward(object sender, EventArgs e)
        {
            IScreenEditorService editorSvc = GetService(typeof(SScreenEditorService)) as IScreenEditorService;
            if (editorSvc != null)
            {
                editorSvc.SendBackward();
            }
        }

        /// <summary>
        /// ZoomIn
        /// </summary>
        /// <param name="sender">object test</param>
        /// <param name="e">corresponding event arguments</param>
        private void OnZoomIn(object sender, EventArgs e)
        {
            // Whether zooming can go further is decided in OnZoomInQueryStatus through CanZoomIn;
            // this handler does not check it again.
            IScreenEditorService editorSvc = GetService(typeof(SScreenEditorService)) as IScreenEditorService;
            if (editorSvc != null)
            {
                editorSvc.ZoomIn();
            }
        }

        /// <summary>
        /// ZoomOut
        /// </summary>
        /// <param name="sender">object test</param>
        /// <param name="e">corresponding event arguments</param>
        private void OnZoomOut(object sender, EventArgs e)
        {
            // Likewise relies on OnZoomOutQueryStatus and CanZoomOut for its limit.
            IScreenEditorService editorSvc = GetService(typeof(SScreenEditorService)) as IScreenEditorService;
            if (editorSvc != null)
            {
                editorSvc.ZoomOut();
            }
        }


        /// <summary>
        /// Function to test if the Alignment Command should be displayed
        /// </summary>
        /// <param name="sender">object test</param>
        /// <param name="e">corresponding event arguments</param>
        private void OnAlignmentQueryStatus(object sender, EventArgs e)
        {
            // Status handlers find the service with GetGlobalService, which works because the
            // constructor promoted it to the shell. The command is shown while a screen editor
            // document is on screen, but is enabled only when CanAlign also holds, so it can
            // appear greyed out.
            OleMenuCommand menuCommand = sender as OleMenuCommand;
            if (menuCommand != null)
            {
                // Resets first so that a missing service leaves the command hidden and disabled.
                menuCommand.Enabled = false;
                menuCommand.Visible = false;

                IScreenEditorService editorSvc = GetGlobalService(typeof(SScreenEditorService)) as IScreenEditorService;
                if (editorSvc != null)
                {
                    // The && short-circuits, so CanAlign is only asked when a screen editor
                    // document is visible.
                    menuCommand.Enabled = CheckLayoutCommandEnableState() && editorSvc.CanAlign();
                    menuCommand.Visible = CheckLayoutCommandEnableState();
                }
            }
        }

        /// <summary>
        /// Function to test if the Distribute Command should be displayed
        /// </summary>
        /// <param name="sender">object test</param>
        /// <param name="e">corresponding event arguments</param>
        private void OnDistributeQueryStatus(object sender, EventArgs e)
        {
            // Same gating as the alignment commands, but asks CanDistribute.
            OleMenuCommand menuCommand = sender as OleMenuCommand;
            if (menuCommand != null)
            {
                menuCommand.Enabled = false;
                menuCommand.Visible = false;

                IScreenEditorService editorSvc = GetGlobalService(typeof(SScreenEditorService)) as IScreenEditorService;
                if (editorSvc != null)
                {
                    menuCommand.Enabled = CheckLayoutCommandEnableState() && editorSvc.CanDistribute();
                    menuCommand.Visible = CheckLayoutCommandEnableState();
                }
            }
        }

        /// <summary>
        /// Function to test if the ReOrder Command should be displayed
        /// </summary>
        /// <param name="sender">object test</param>
        /// <param name="e">corresponding event arguments</param>
        private void OnReOrderQueryStatus(object sender, EventArgs e)
        {
            // Same gating as the alignment commands, but asks CanReOrder.
            OleMenuCommand menuCommand = sender as OleMenuCommand;
            if (menuCommand != null)
            {
                menuCommand.Enabled = false;
                menuCommand.Visible = false;

                IScreenEditorService editorSvc = GetGlobalService(typeof(SScreenEditorService)) as IScreenEditorService;
                if (editorSvc != null)
                {
                    menuCommand.Enabled = CheckLayoutCommandEnableState() && editorSvc.CanReOrder();
                    menuCommand.Visible = CheckLayoutCommandEnableState();
                }
            }
        }

        /// <summary>
        /// Function to test if the ZoomIn Command should be displayed
        /// </summary>
        /// <param name="sender">object test</param>
        /// <param name="e">corresponding event arguments</param>
        private void OnZoomInQueryStatus(object sender, EventArgs e)
        {
            // Same gating as the alignment commands, but asks CanZoomIn, so zoom in can be
            // disabled while zoom out stays enabled.
            OleMenuCommand menuCommand = sender as OleMenuCommand;
            if (menuCommand != null)
            {
                menuCommand.Enabled = false;
                menuCommand.Visible = false;

                IScreenEditorService editorSvc = GetGlobalService(typeof(SScreenEditorService)) as IScreenEditorService;
                if (editorSvc != null)
                {
                    menuCommand.Enabled = CheckLayoutCommandEnableState() && editorSvc.CanZoomIn();
                    menuCommand.Visible = CheckLayoutCommandEnableState();
                }
            }
        }

        /// <summary>
        /// Function to test if the ZoomOut Command should be displayed
        /// </summary>
        /// <param name="sender">object test</param>
        /// <param name="e">corresponding event arguments</param>
        private void OnZoomOutQueryStatus(object sender, EventArgs e)
        {
            // Same gating as the alignment commands, but asks CanZoomOut.
            OleMenuCommand menuCommand = sender as OleMenuCommand;
            if (menuCommand != null)
            {
                menuCommand.Enabled = false;
                menuCommand.Visible = false;

                IScreenEditorService editorSvc = GetGlobalService(typeof(SScreenEditorService)) as IScreenEditorService;
                if (editorSvc != null)
                {
                    menuCommand.Enabled = CheckLayoutCommandEnableState() && editorSvc.CanZoomOut();
                    menuCommand.Visible = CheckLayoutCommandEnableState();
                }
            }
        }

        /// <summary>
        /// Function to test if the UDOLib Command should be displayed
        /// </summary>
        /// <param name="sender">object test</param>
        /// <param name="e">corresponding event arguments</param>
        private void OnUDOLibQueryStatus(object sender, EventArgs e)
        {
            // Does not reset the command first, so with no project organizer service the command
            // keeps its previous state. Otherwise it is shown and enabled together, exactly while
            // an application is open.
            OleMenuCommand menuCommand = sender as OleMenuCommand;
            if (menuCommand != null)
            {
                IPVcPrjOrgService prjSvc = GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
                if (prjSvc != null)
                {
                    menuCommand.Enabled = prjSvc.IsApplicationOpen();
                    menuCommand.Visible = prjSvc.IsApplicationOpen();
                }
            }
        }

        /// <summary>
        /// Function to test if any Command should be displayed (if a PVcScreenEditorDoc Document is open)
        /// </summary>
        private bool CheckLayoutCommandEnableState()
        {
            // Walks the shell's document frames and stops at the first one whose document data is
            // an EditorPane; the result is whether that frame is on screen. Only that first
            // matching frame decides, and later frames are not examined. With no matching frame
            // the result is false.
            bool bDocFound=false , bIsDocvisible=false;
            IVsUIShell shell = (IVsUIShell)GetGlobalService(typeof(SVsUIShell));
            IEnumWindowFrames ppenum;
            shell.GetDocumentWindowEnum(out ppenum);
            IVsWindowFrame[] ppFrame = new IVsWindowFrame[1];
            uint pceltFetched;

            // Frames are fetched one at a time. The loop ends when Next returns anything other
            // than S_OK or fetches no frame, such as at the end of the list.
            while (ppenum.Next(1, ppFrame, out pceltFetched) == Microsoft.VisualStudio.VSConstants.S_OK && pceltFetched == 1)
            {
                IVsWindowFrame fm = ppFrame[0];
                object v;
                // A frame matches when its document data object is an EditorPane; frames of other
                // editors fail the "as" cast and are skipped.
                fm.GetProperty((Int32)__VSFPROPID.VSFPROPID_DocData, out v);
                EditorPane docView = v as EditorPane;
                if (docView != null)
                {
                    bDocFound = true;
                    int r = 0;
                    fm.IsOnScreen(out r);
                    // IsOnScreen reports through an int, and Convert.ToBoolean maps any non-zero
                    // value to true.
                    bIsDocvisible = Convert.ToBoolean(r);
                    break;
                }
            }
            ppFrame = null;
            if(bDocFound)
                return bIsDocvisible; 
            else
                return false;
        }
        #endregion
    }
}

/*
 * Hosts the configuration page for one I/O module inside a tool window and relays events between
 * the host and that page. A constructor or ShowEditor asks the module manager for the page that
 * matches a module and page identifier. It puts that page, or a DefaultControl placeholder, into a
 * single-cell layout panel and adopts the page's manager through ModuleConfigPageMgr, which moves
 * the dirty-flag and revision subscriptions onto it. Changes raised by that manager come back out
 * as ModuleConfigChanged and ModuleRevisionChanged. Project, download, upload, build, online and
 * run-mode notifications go the other way: first to the page manager, then to the page. Dispose
 * releases the page manager and raises EditorClosed.
 */
namespace SELDALOR.IOFramework
{
    using log4net;
    using TorvaZa.ConnectedComponentsWorkbench.CCWHelpContext;
    using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using SELDALOR.RunModeDownload;

    /// <summary>
    /// This control will be used by the IOModule editor tool window.
    /// </summary>
    internal class ModuleEditorControl
        : UserControl, IModuleEditorContainer, IModuleEvent
    {
        static ILog logger_ = LogManager.GetLogger(typeof(DefaultControl));

        #region Fields

        /// <summary>
        /// Copy of the page manager's IsDirty; only the constructors (false) and
        /// ModuleConfigPageMgr_DirtyFlagChanged write it.
        /// </summary>
        private bool isDirty;

        /// <summary>
        /// This field reserved for the case when the associated packages saved both a standalone module and a sub module.
        /// In this case we may need to display a page on the editor control for each of them.
        /// </summary>
        private IConfigPage configPage_;

        /// <summary>
        /// Backing field of ModuleConfigPageMgr; assign through the property so the event
        /// subscriptions follow the manager.
        /// </summary>
        private IModuleConfigPageMgr configPageMgr;

        /// <summary>
        /// Last online state taken from the module manager; UpdateOnlineStatusControl compares
        /// against it so that OnIsOnlineChanged fires only when the state differs.
        /// </summary>
        private bool isOnline;
        private IIOModuleManager ModuleMgr;
        private IIOModule editingModule;

        #endregion Fields

        #region disponse
        /// <summary>
        /// Order matters: designer components go first, then the page manager, and EditorClosed is
        /// raised before base.Dispose, so subscribers still see a live control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            // required to release the hook for project whic was kept on the page text.
            if (this.ModuleConfigPageMgr != null)
            {
                this.ModuleConfigPageMgr.Dispose();
            }
            // EditorClosed is raised on every Dispose call, after the page manager has been
            // disposed.
            OnEditorClosed();

            base.Dispose(disposing);
        }
        #endregion disponse

        #region Component Designer generated code
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.tlpModuleControl = new System.Windows.Forms.TableLayoutPanel();
            this.SuspendLayout();
            // 
            // tlpModuleControl
            // 
            this.tlpModuleControl.AutoSize = true;
            this.tlpModuleControl.ColumnCount = 1;
            this.tlpModuleControl.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tlpModuleControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpModuleControl.Location = new System.Drawing.Point(0, 0);
            this.tlpModuleControl.Name = "tlpModuleControl";
            this.tlpModuleControl.RowCount = 1;
            this.tlpModuleControl.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tlpModuleControl.Size = new System.Drawing.Size(577, 509);
            this.tlpModuleControl.TabIndex = 2;
            // 
            // ModuleEditorControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tlpModuleControl);
            this.Name = "ModuleEditorControl";
            this.Size = new System.Drawing.Size(577, 509);
            this.MouseEnter += new System.EventHandler(this.ModuleEditorControl_MouseEnter);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        /// <summary>
        /// Single-cell panel that holds the shown config control; UpdateModuleConfigPage replaces
        /// its contents.
        /// </summary>
        private TableLayoutPanel tlpModuleControl;

        #region Construction
        /// <summary>
        /// Constructor.
        /// </summary>
        public ModuleEditorControl(IIOModuleManager moduleManager)
        {
            // Must run first, because tlpModuleControl is created here and later steps add to it.
            this.InitializeComponent();
            this.isDirty = false;
            this.ModuleMgr = moduleManager;
            if (ModuleMgr == null)
            {
                //log this event.
                logger_.ErrorFormat("ModuleEditorControl.ctor: null parameter(IIOModuleManager)");
                // A null manager is logged and then reported as ArgumentException rather than
                // ArgumentNullException.
                throw new ArgumentException("ModuleEditorControl.ctor: second parameter is invalid");
            }
            // Starting from false means an already-online manager makes UpdateOnlineStatusControl
            // flip isOnline to true. With no page manager attached yet in this constructor, the
            // relayed event reaches no page.
            this.isOnline = false;
            UpdateOnlineStatusControl();
            // Queries the current run mode; in this constructor no page manager exists, so nothing
            // is forwarded.
            UpdateRMDModeStatusControl();
        }

        /// <summary>
        /// Construction.
        /// </summary>
        /// <param name="module">The module that supposed to call the editor.</param>
        /// <param name="moduleManager">This parameter reserved for later usage. Remain the same for current stage.</param>
        /// <param name="pageIdentifier">This parameter used for case when single Module has multiple editors</param>
        public ModuleEditorControl(IIOModule module, IIOModuleManager moduleManager, Guid pageIdentifier)
        {
            //Initialize App is dirty = false
            this.InitializeComponent();
            this.isDirty = false;

            this.editingModule = module;
            if (this.editingModule == null)
            {
                //log this event.
                logger_.ErrorFormat("ModuleEditorControl.ctor: Invalid IIOModule parameter, IIOModuleEx type expected");
                throw new ArgumentException("ModuleEditorControl.ctor: first parameter is invalid");
            }
            this.ModuleMgr = moduleManager;
            if (ModuleMgr == null)
            {
                //log this event.
                logger_.ErrorFormat("ModuleEditorControl.ctor: null parameter(IIOModuleManager)");
                throw new ArgumentException("ModuleEditorControl.ctor: second parameter is invalid");
            }

            // The page is loaded before the online and run-mode updates below, so those updates
            // reach the new page manager and page.
            UpdateModuleConfigPage(module, pageIdentifier);

            if (this.editingModule != null)
            {
                // The module's catalog name becomes the window title that WindowTitle returns.
                this.Text = this.editingModule.CatalogName;
            }
            this.isOnline = false;
            UpdateOnlineStatusControl();
            UpdateRMDModeStatusControl();

        }

        #endregion

        #region Routine(functional)
        /// <summary>
        /// Swaps the displayed page for the one the manager returns for module and pageIdentifier.
        /// It disposes the old page and any placeholders, installs the new page or a placeholder,
        /// and switches ModuleConfigPageMgr to match.
        /// </summary>
        private void UpdateModuleConfigPage(IIOModule module, Guid pageIdentifier)
        {
            if (ModuleMgr == null)
            {
                logger_.ErrorFormat("ModuleEditorControl.UpdateModuleConfigPage: null reference of IIOModuleManager");
                return;
            }

            // if we don't find a IConfigPage linked with the given IIOModule,
            // we'll create a default page for the editing window
            // code change made for Flex IO device expander module's module identity
            IConfigPage page = ModuleMgr.FindConfigPage(module, pageIdentifier);
            // The same page instance is already shown, so layout, manager and dirty state are left
            // untouched.
            if (configPage_ != null && object.ReferenceEquals(configPage_, page))
            {
                return;
            }

            if (this.configPage_ != null)
            {
                UserControl userCtrl = configPage_ as UserControl;
                if (userCtrl != null)
                {
                    // Disposing the old page removes it from the layout panel.
                    userCtrl.Dispose();
                }
            }

            // Walks backwards so that removing an entry does not shift the ones still to be
            // visited.
            for (int i = tlpModuleControl.Controls.Count - 1; i >= 0; i--)
            {
                Control oldCtrl = tlpModuleControl.Controls[i];
                if (oldCtrl is DefaultControl)
                {
                    tlpModuleControl.Controls.Remove(oldCtrl);
                    oldCtrl.Dispose();
                }
            }

            UserControl configCtrl;

            if (page == null)
            {
                // No page was found, so configPage_ and the page manager are cleared.
                configPage_ = null;
                // Assigning null through the property unsubscribes and disposes the previous
                // manager.
                this.ModuleConfigPageMgr = null;
                // The placeholder is labelled with the module's catalog name.
                configCtrl = new DefaultControl(module.CatalogName);
            }
            else
            {
                configPage_ = page;
                // Adopts the page's own manager; the setter disposes the previous manager only if
                // it is a different instance.
                this.ModuleConfigPageMgr = configPage_.ModulePageMgr;

                // A page that is not a UserControl still gets events through configPage_, but a
                // placeholder is what is displayed.
                configCtrl = configPage_ as UserControl;
                if (configCtrl == null)
                {
                    configCtrl = new DefaultControl(module.CatalogName);
                }
            }
            tlpModuleControl.Controls.Add(configCtrl);
            // Fill docking makes the control occupy the panel's only cell.
            configCtrl.Dock = DockStyle.Fill;
        }
        private void UpdateOnlineStatusControl()
        {
            if (ModuleMgr != null)
            {
                // Example: isOnline is false and the manager reports true, so isOnline becomes
                // true and one event carrying true is raised; a second call raises nothing.
                if (isOnline != ModuleMgr.IsOnline)
                {
                    isOnline = ModuleMgr.IsOnline;

                    OnlineStateChangeEventArgs onlineEventArgs = new OnlineStateChangeEventArgs(ModuleMgr.IsOnline);

                    this.OnIsOnlineChanged(onlineEventArgs);
                }
            }
        }

        // RMD changes
        private void UpdateRMDModeStatusControl()
        {
            // Forwarded through OnRmdModeChanged, which reaches the page only when a page manager
            // is attached.
            RmdModeChangedEventArgs args = new RmdModeChangedEventArgs(RmdFacade.GetRmdStatusQuerier().GetCurrentMode());
            this.OnRmdModeChanged(args);
        }
        private void ModuleConfigPageMgr_DirtyFlagChanged(object sender, EventArgs e)
        {
            // Senders that are not page managers are ignored; otherwise the dirty state is copied
            // and the change is re-raised to the host with the editing module.
            IModuleConfigPageMgr cfgPageMgr = sender as IModuleConfigPageMgr;
            if (cfgPageMgr != null)
            {
                this.isDirty = cfgPageMgr.IsDirty;

                //notify editor to update
                ModuleConfigChangedEventArgs args = new ModuleConfigChangedEventArgs(this.editingModule);

                this.OnModuleConfigChanged(args);
            }
        }
        private void GeneralPage_ModuleRevisionChanged(object sender, ModuleSelectedEventArgs e)
        {
            ModuleSelectedEventArgs args = null;
            // Only events carrying a module are forwarded. A null args or module throws a generic
            // Exception inside the manager's event raise.
            if (e != null && e.Module != null)
            {
                args = e;
            }
            else
            {
                throw new Exception("ModuleEditorControl.GeneralPage_ModuleRevisionChanged: null reference");
            }

            this.OnModuleRevisionChanged(args);
        }
        #endregion Member Functions

        #region Interface Implementations

        #region IModuleEditorContainer interface implementation

        #region IModuleEditorContainer events
        public event EventHandler<ModuleConfigChangedEventArgs> ModuleConfigChanged;
        private void OnModuleConfigChanged(ModuleConfigChangedEventArgs e)
        {
            // Copying the delegate first means a handler removed between the null check and the
            // call cannot cause a null invocation; the other raisers below follow the same
            // pattern.
            EventHandler<ModuleConfigChangedEventArgs> moduleConfigChanged = ModuleConfigChanged;
            if (moduleConfigChanged != null)
            {
                moduleConfigChanged(this, e);
            }
        }
        public event EventHandler EditorClosed;
        private void OnEditorClosed()
        {
            EventHandler editorClosed = EditorClosed;
            if (editorClosed != null)
            {
                editorClosed(this, new EventArgs());
            }
        }
        public event EventHandler<ModuleSelectedEventArgs> ModuleRevisionChanged;
        private void OnModuleRevisionChanged(ModuleSelectedEventArgs e)
        {
            EventHandler<ModuleSelectedEventArgs> moduleRevisionChanged = ModuleRevisionChanged;
            if (moduleRevisionChanged != null)
            {
                moduleRevisionChanged(this, e);
            }
        }
        #endregion IModuleEditorContainer events

        #region IModuleEditorContainer properties

        /// <summary>
        /// Returns the value last reported by the page manager; it is not queried live.
        /// </summary>
        public bool IsDirty
        {
            get
            {
                return this.isDirty;
            }
        }

        /// <summary>
        /// Cached value; in this control only UpdateOnlineStatusControl updates it, and only the
        /// constructors call that.
        /// </summary>
        public bool IsOnline
        {
            get
            {
                return this.isOnline;
            }
        }
        /// <summary>
        /// Set from the catalog name by the module constructor; otherwise it is the designer name.
        /// </summary>
        public string WindowTitle
        {
            get
            {
                return this.Text;
            }
        }
        /// <summary>
        /// Null when the control was built with the manager-only constructor.
        /// </summary>
        public IIOModule ModuleObj
        {
            get
            {
                return editingModule;
            }
        }
        #endregion IModuleEditorContainer properties

        #region  IModuleEditorContainer methods implementation
        /// <summary>
        /// It's similar with the Ctor.
        /// </summary>
        /// <param name="module">Mainly used as the first parameter of UpdateModuleConfigPage.</param>
        /// <param name="pageID">Mainly used as the second parameter of UpdateModuleConfigPage.</param>
        public void ShowEditor(IIOModule module, Guid pageID)
        {
            // Only the page changes; editingModule and Text keep their constructor values, so
            // ModuleObj and ModuleConfigChanged still refer to the original module.
            UpdateModuleConfigPage(module, pageID);
        }

        public void ForceToClose()
        {
            // Disposes the page manager but leaves it assigned and subscribed; the page stays in
            // the panel and EditorClosed is not raised.
            if (ModuleConfigPageMgr != null)
            {
                ModuleConfigPageMgr.Dispose();
            }
        }
        #endregion IModuleEditorContainer methods

        /// <summary>
        /// Moust move cursor on the editor control to inquire its help.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ModuleEditorControl_MouseEnter(object sender, EventArgs e)
        {
            // Hooked to MouseEnter in InitializeComponent.
            UpdateHelpTopic();
        }

        private void UpdateHelpTopic()
        {
            if (configPage_ != null)
            {
                string helpTopic = configPage_.GetHelpTopic();
                // An empty topic leaves the current help keyword as it was.
                if (helpTopic.Length > 0)
                {
                    // RS_CCW_HelpContext_001 Set Current Context
                    CCWHelpContextProvider.Instance.SetKeyword(helpTopic);
                }
            }
        }

        #endregion IModuleEditorContainer interface implementation

        #region IOModuleManageMember
        public IIOModuleManager IOModuleManager
        {
            get
            {
                return this.ModuleMgr;
            }
        }
        #endregion IOModuleManageMember

        #region ModuleConfigPageMgrMember
        public IModuleConfigPageMgr ModuleConfigPageMgr
        {
            get
            {
                return this.configPageMgr;
            }
            private set
            {
                // A reference comparison, so reassigning the same manager neither resubscribes nor
                // disposes it.
                if (this.configPageMgr != value)
                {
                    if (this.configPageMgr != null)
                    {
                        // The old manager is unsubscribed before it is disposed, so its late
                        // events no longer reach this control.
                        this.configPageMgr.IsDirtyChanged -= new EventHandler(this.ModuleConfigPageMgr_DirtyFlagChanged);
                        this.configPageMgr.ModuleRevisionChanged -= new EventHandler<ModuleSelectedEventArgs>(this.GeneralPage_ModuleRevisionChanged);
                        this.configPageMgr.Dispose();
                    }
                    this.configPageMgr = value;
                    if (this.configPageMgr != null)
                    {
                        this.configPageMgr.IsDirtyChanged += new EventHandler(this.ModuleConfigPageMgr_DirtyFlagChanged);
                        this.configPageMgr.ModuleRevisionChanged += new EventHandler<ModuleSelectedEventArgs>(this.GeneralPage_ModuleRevisionChanged);
                    }
                }
            }
        }
        #endregion ModuleConfigPageMgrMember

        #region IModuleEvent interface implementation
        /// <summary>
        /// Returns the module instance itself, not a type object.
        /// </summary>
        public IIOModule GetEditingModuleType()
        {
            return this.editingModule;
        }

        public void OnProjectOpen(EventArgs e)
        {
            // Each IModuleEvent method forwards through an explicit interface cast to the manager
            // first and then to configPage_. Both are skipped when no manager is attached.
            if (this.ModuleConfigPageMgr != null)
            {
                ((IModuleEvent)this.ModuleConfigPageMgr).OnProjectOpen(e);
                // Relies on configPage_ being set whenever a manager is, which
                // UpdateModuleConfigPage keeps true by assigning them together.
                configPage_.OnProjectOpen(e);
            }
        }

        public void OnProjectClosed(EventArgs e)
        {
            if (this.ModuleConfigPageMgr != null)
            {
                ((IModuleEvent)this.ModuleConfigPageMgr).OnProjectClosed(e);
                configPage_.OnProjectClosed(e);
            }
        }

        public void OnProjectImproted(EventArgs e)
        {
            if (this.ModuleConfigPageMgr != null)
            {
                ((IModuleEvent)this.ModuleConfigPageMgr).OnProjectImproted(e);
                configPage_.OnProjectImproted(e);
            }
        }

        public void OnProjectExported(EventArgs e)
        {
            if (this.ModuleConfigPageMgr != null)
            {
                ((IModuleEvent)this.ModuleConfigPageMgr).OnProjectExported(e);
                configPage_.OnProjectExported(e);
            }
        }

        /// <summary>
        /// Download notifications reach the manager before the page, so manager-side state is
        /// updated before the page reacts.
        /// </summary>
        public void OnBeforeDownload(EventArgs e)
        {
            if (this.ModuleConfigPageMgr != null)
            {
                ((IModuleEvent)this.ModuleConfigPageMgr).OnBeforeDownload(e);
                configPage_.OnBeforeDownload(e);
            }
        }

        public void OnAfterDownload(EventArgs e)
        {
            if (this.ModuleConfigPageMgr != null)
            {
                ((IModuleEvent)this.ModuleConfigPageMgr).OnAfterDownload(e);
                configPage_.OnAfterDownload(e);
            }
        }

        public void OnBeforeUpload(EventArgs e)
        {
            if (this.ModuleConfigPageMgr != null)
            {
                ((IModuleEvent)this.ModuleConfigPageMgr).OnBeforeUpload(e);
                configPage_.OnBeforeUpload(e);
            }
        }

        public void OnAfterUpload(EventArgs e)
        {
            if (this.ModuleConfigPageMgr != null)
            {
                ((IModuleEvent)this.ModuleConfigPageMgr).OnAfterUpload(e);
                configPage_.OnAfterUpload(e);
            }
        }

        public void OnStartBuild(EventArgs e)
        {
            if (this.ModuleConfigPageMgr != null)
            {
                ((IModuleEvent)this.ModuleConfigPageMgr).OnStartBuild(e);
                configPage_.OnStartBuild(e);
            }
        }
        /// <summary>
        /// Called by UpdateOnlineStatusControl or by the host; calling it directly does not change
        /// the cached isOnline.
        /// </summary>
        public void OnIsOnlineChanged(OnlineStateChangeEventArgs e)
        {
            if (this.ModuleConfigPageMgr != null)
            {
                ((IModuleEvent)this.ModuleConfigPageMgr).OnIsOnlineChanged(e);
                configPage_.OnIsOnlineChanged(e);
            }
        }

        public void OnControllerStateChanged(ControllerStateChangedEventArgs e)
        {
            if (this.ModuleConfigPageMgr != null)
            {
                ((IModuleEvent)this.ModuleConfigPageMgr).OnControllerStateChanged(e);
                configPage_.OnControllerStateChanged(e);
            }
        }

        public void OnConfigDataRefreshed(EventArgs e)
        {
            if (this.ModuleConfigPageMgr != null)
            {
                ((IModuleEvent)this.ModuleConfigPageMgr).OnConfigDataRefreshed(e);
                configPage_.OnConfigDataRefreshed(e);
            }
        }

        public void OnCIPObjectDataChanged(EventArgs e)
        {
            if (this.ModuleConfigPageMgr != null)
            {
                ((IModuleEvent)this.ModuleConfigPageMgr).OnCIPObjectDataChanged(e);
                configPage_.OnCIPObjectDataChanged(e);
            }
        }

        // RMD changes
        public void OnRmdModeChanged(RmdModeChangedEventArgs e)
        {
            // Reached from UpdateRMDModeStatusControl as well as from the host.
            if (this.ModuleConfigPageMgr != null)
            {
                ((IModuleEvent)this.ModuleConfigPageMgr).OnRmdModeChanged(e);
                configPage_.OnRmdModeChanged(e);
            }
        }
        #endregion IModuleEvent interface implementation

        #endregion Interface Implementations
    }
}

using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using log4net;

using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

using TorvaZa.ConnectedComponentsWorkbench.CCWHelpContext;
using BRIROTO.BasicObjects;
using BRIROTO.GUI.IBaseUserControl;
using BRIROTO.GUI.Utilities;

namespace SELDALOR.GUI.Action
{
  /// <summary>
  /// This class handles the frame events of the tool window, checks whether it may be closed
  /// and persists its size and dock state.
  /// </summary>
  public class ActionWindowEventHandler : IVsWindowFrameNotify3
  {
    public ActionWindowEventHandler(ActionToolWindow window)
    {
      m_actionToolWindow = window;
    }

    /// <summary>
    /// Window sizes keyed by "assembly#type" of the hosted control, shared by every window in the
    /// process; later code locks this dictionary to guard both it and s_docks.
    /// </summary>
    private static Dictionary<string, Size> s_sizes;

    /// <summary>
    /// Frame mode per "assembly#type" key; guarded by the lock on s_sizes, not by its own lock.
    /// </summary>
    private static Dictionary<string, int> s_docks;

    /// <summary>
    /// Set when a size or dock entry changes, so settings are written at process exit only if
    /// something differs.
    /// </summary>
    private static bool s_bSaveSettings;

    /// <summary>
    /// Each stored entry reads "key#type#width#height" or "key#type#mode"; the key is rebuilt from
    /// the first two parts. A malformed entry or a repeated key throws here and fails the type
    /// initializer.
    /// </summary>
    static ActionWindowEventHandler()
    {
      s_sizes = new Dictionary<string, Size>();
      s_docks = new Dictionary<string, int>();

      lock (s_sizes)
      {
        foreach (string item in Properties.Settings.Default.WindowSizes)
        {
          var split = item.Split('#');
          
          // For example "A, Version=1.0#N.T#640#480" becomes key "A, Version=1.0#N.T" with size
          // 640 by 480. Numbers parse with the invariant culture so the stored text reads the same
          // under any locale.
          s_sizes.Add(split[0] + "#" + split[1], new Size(int.Parse(split[2], CultureInfo.InvariantCulture), int.Parse(split[3], CultureInfo.InvariantCulture)));
        }
      }

      lock (s_docks)
      {
        foreach (string item in Properties.Settings.Default.WindowDocks)
        {
          var split = item.Split('#');

          s_docks.Add(split[0] + "#" + split[1], int.Parse(split[2], CultureInfo.InvariantCulture));
        }
      }

      // Settings are saved once at process exit instead of on every close.
      AppDomain.CurrentDomain.ProcessExit += new EventHandler(CurrentDomain_ProcessExit);
    }

    /// <summary>
    /// Writes both collections back in the same "#" layout the static constructor parses, using the
    /// invariant culture.
    /// </summary>
    [SuppressMessage("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters", MessageId = "System.Globalization.CultureInfo.InvariantCulture", Justification = "Do not use locale-specific settings.")]
    private static void CurrentDomain_ProcessExit(object sender, EventArgs e)
    {
      if (s_bSaveSettings)
      {
        lock (s_sizes)
        {
          Properties.Settings.Default.WindowSizes.Clear();

          foreach (var item in s_sizes)
          {
            Properties.Settings.Default.WindowSizes.Add(string.Format(CultureInfo.InvariantCulture, "{0}#{1}#{2}", item.Key, item.Value.Width, item.Value.Height));
          }

          // Docks are written under the s_sizes lock, matching how they are changed elsewhere.
          Properties.Settings.Default.WindowDocks.Clear(); 
          foreach (var item in s_docks)
          {
            Properties.Settings.Default.WindowDocks.Add(string.Format(CultureInfo.InvariantCulture, "{0}#{1}", item.Key, item.Value));
          }

          Properties.Settings.Default.Save();
          // Cleared so a second exit notification does not save again.
          s_bSaveSettings = false;
        }
      }
    }

    /// <summary>
    /// The tool window whose frame events are handled.
    /// </summary>
    private ActionToolWindow m_actionToolWindow;

    #region IVsWindowFrameNotify3 Members

    /// <summary>
    /// Called when the window dockable state changes.
    /// <returns>S_OK if window operation was allowed.</returns>
    /// </summary>
    /// <param name="fDockable">
    /// 1 if window is dockable.
    /// 0 if window is undockable.
    /// </param>
    /// <param name="x">New x position.</param>
    /// <param name="y">New y position.</param>
    /// <param name="w">New window width.</param>
    /// <param name="h">New window height.</param>
    public int OnDockableChange(int fDockable, int x, int y, int w, int h)
    {
      return VSConstants.S_OK;
    }

    /// <summary>
    /// Called by Windows Framework when the window moves.
    /// <returns>S_OK if window operation was allowed.</returns>
    /// </summary>
    /// <param name="x">New x position.</param>
    /// <param name="y">New y position.</param>
    /// <param name="w">New window width.</param>
    /// <param name="h">New window height.</param>
    public int OnMove(int x, int y, int w, int h)
    {
      return VSConstants.S_OK;
    }

    /// <summary>
    /// Called when the window is resized.
    /// <returns>S_OK if window operation was allowed.</returns>
    /// </summary>
    /// <param name="x">New x position.</param>
    /// <param name="y">New y position.</param>
    /// <param name="w">New window width.</param>
    /// <param name="h">New window height.</param>
    public int OnSize(int x, int y, int w, int h)
    {
      return VSConstants.S_OK;
    }

    /// <summary>
    /// Called when a window is shown or hidden.
    /// <returns>S_OK if window operation was allowed.</returns>
    /// </summary>
    /// <param name="fShow">
    /// __FRAMESHOW value describing the change.
    /// </param>
    public int OnShow(int fShow)
    {
      // Only the first show restores dock and size; a close records them.
      switch ((__FRAMESHOW)fShow)
      {
        case __FRAMESHOW.FRAMESHOW_WinShown:
          if (!isShown)
          {
            // Dock mode is restored before size so the size applies to the frame in its final
            // mode.
            LoadWindowDock();
            LoadWindowSize();
            // Later shows of the same frame keep whatever the user has set since.
            isShown = true;
          }

          break;
        case __FRAMESHOW.FRAMESHOW_WinClosed:
          // tool window is closed and the window frame still exists
          SaveWindowDock();
          SaveWindowSize();

          break;
        case __FRAMESHOW.FRAMESHOW_WinHidden:
          break;
        case __FRAMESHOW.FRAMESHOW_DestroyMultInst:
          break;
        case __FRAMESHOW.FRAMESHOW_AutoHideSlideBegin:
          break;
        default:
          break;
      }

      return VSConstants.S_OK;
    }

    private bool isShown;

    /// <summary>
    /// Called when a window is about to close.
    /// <returns>
    /// S_OK if window operation was allowed,
    /// OLE_E_PROMPTSAVECANCELLED if the hosted control does not allow closing,
    /// which will cause the window not to close
    /// </returns>
    /// </summary>
    /// <param name="pgrfSaveOptions">Collection of VSSLNSAVEOPTIONS describing the options required for saving solutions.</param>
    public int OnClose(ref uint pgrfSaveOptions)
    {
      // Check if it is OK to close the window
      if (!m_actionToolWindow.isOKToClose())
      {
        // Returning this code keeps the frame open when the hosted control refuses to close.
        return VSConstants.OLE_E_PROMPTSAVECANCELLED;
      }

      return VSConstants.S_OK;
    }

    #endregion

    /// <summary>
    /// Loads the size of the window.
    /// Settings are only available after base.Create() is called.
    /// </summary>
    [SuppressMessage("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters", MessageId = "System.Globalization.CultureInfo.InvariantCulture", Justification = "Do not use locale-specific settings.")]
    private void LoadWindowSize()
    {
      // The frame mode read here is not used; sizing goes by the stored value alone.
      IVsWindowFrame windowFrame = (IVsWindowFrame)m_actionToolWindow.Frame;
      object windowMode;
      windowFrame.GetProperty((int)__VSFPROPID.VSFPROPID_FrameMode, out windowMode);
      VSFRAMEMODE mode = (VSFRAMEMODE)windowMode;
      lock (s_sizes)
      {
        string currentKey = GetKey();

        Guid guidEmpty = Guid.Empty;

        Size size;
        if (s_sizes.TryGetValue(currentKey, out size))
        {
          // Only SFP_fSize is set, so the zero x and y are ignored and the position is left as it
          // is.
          windowFrame.SetFramePos(VSSETFRAMEPOS.SFP_fSize, ref guidEmpty, 0, 0, size.Width, size.Height);
        }
        else
        {
          // if not yet exist, take the initial size
          if (m_actionToolWindow.ActionUserControl is IBaseUserControl)
          {
            // With no stored size, the control's preferred size is used; an empty result leaves
            // the default frame size in place.
            size = m_actionToolWindow.ActionUserControl.GetPreferredSize(Size.Empty);

            if (size != Size.Empty)
            {
              windowFrame.SetFramePos(VSSETFRAMEPOS.SFP_fSize, ref guidEmpty, 0, 0, size.Width, size.Height);
            }
          }
        }
      }
    }

    private void SaveWindowSize()
    {
      IVsWindowFrame windowFrame = (IVsWindowFrame)m_actionToolWindow.Frame;
      int hr = windowFrame.GetProperty((int)__VSFPROPID.VSFPROPID_FrameMode, out object windowMode);

      // Docked and MDI-child sizes come from the shell layout, so only floating sizes are
      // remembered.
      VSFRAMEMODE mode = (VSFRAMEMODE)Convert.ToInt32(windowMode, CultureInfo.InvariantCulture);
      if (mode == VSFRAMEMODE.VSFM_Dock || mode == VSFRAMEMODE.VSFM_MdiChild)
      {
        return;
      }

      string currentKey = GetKey();
      Size currentSize = m_actionToolWindow.ActionUserControl.Size;

      lock (s_sizes)
      {
        // The dirty flag is set only when the size is new or has changed, which avoids needless
        // saves at exit.
        if (!s_sizes.TryGetValue(currentKey, out Size oldSize) || currentSize != oldSize)
        {
          s_sizes[currentKey] = currentSize;
          s_bSaveSettings = true;
        }
      }
    }

    /// <summary>
    /// Loads the dock state of the window.
    /// </summary>
    private void LoadWindowDock()
    {
      // Locks s_sizes on purpose: that one lock guards both dictionaries.
      lock (s_sizes)
      {
        var windowFrame = (IVsWindowFrame)m_actionToolWindow.Frame;
        var currentKey = GetKey();

        if (s_docks.TryGetValue(currentKey, out int dock))
        {
          windowFrame.SetProperty((int)__VSFPROPID.VSFPROPID_FrameMode, dock);
        }
      }
    }

    private void SaveWindowDock()
    {
      IVsWindowFrame windowFrame = (IVsWindowFrame)m_actionToolWindow.Frame;
      windowFrame.GetProperty((int)__VSFPROPID.VSFPROPID_FrameMode, out object dockObj);

      var currentKey = GetKey();
      // The frame mode comes back boxed and is unboxed straight to int.
      var currentDock = (int)dockObj;

      lock (s_sizes)
      {
        if (!s_docks.TryGetValue(currentKey, out int dock) || currentDock != dock)
        {
          s_docks[currentKey] = currentDock;
          s_bSaveSettings = true;
        }
      }
    }

    private string GetKey()
    {
      // The key is made from the hosted control's assembly full name and its type name, so every
      // window hosting the same control type shares one entry. It needs ActionUserControl set, so
      // it must not be called before SetupToolWindow.
      return m_actionToolWindow.ActionUserControl.GetType().Assembly.ToString() + "#" + m_actionToolWindow.ActionUserControl.GetType().ToString();
    }
  }

  /// <summary>
  /// This class implements the tool window exposed by this package and hosts a user control.
  ///
  /// In Visual Studio tool windows are composed of a frame (implemented by the shell) and a pane, 
  /// usually implemented by the package implementer.
  ///
  /// This class derives from the ToolWindowPane class provided from the MPF in order to use its
  /// implementation of the IVsWindowPane interface.
  /// </summary>  
  [Guid(GuidList.GuidToolWindowPersistanceString)]
  public class ActionToolWindow : ToolWindowPane
  {
    private static ILog logger = LogManager.GetLogger(typeof(ActionToolWindow));

    /// <summary>
    /// Handles the frame events of this window.
    /// </summary>
    private ActionWindowEventHandler m_actionWindowEventHandler;

    /// <summary>
    /// This container is what the shell hosts; the device control and the progress host are both
    /// added to it as children.
    /// </summary>
    private UserControl m_baseControl;

    private ProgressItem m_progressItem;
    private System.Windows.Forms.Integration.ElementHost m_progressHost;

    public override IWin32Window Window
    {
      get
      {
        return m_baseControl;
      }
    }

    internal UserControl ActionUserControl
    {
      get;
      private set;
    }


    public bool IgnoreChanges
    {
      get;
      set;
    }

    private string m_strDeviceName = string.Empty;

    private string m_strHelpContext = "";

    /// <summary>
    /// Standard constructor for the tool window.
    /// </summary>
    public ActionToolWindow() : base(null)
    {
      // Set the window title reading it from the resources.
      this.Caption = Resources.ToolWindowTitle;

      // Clear the device name
      m_strDeviceName = string.Empty;

      // Create our base control
      m_baseControl = new UserControl();
      // Scaling is turned off so restored pixel sizes are not stretched again by DPI scaling.
      m_baseControl.AutoScaleMode = AutoScaleMode.None;

      m_actionWindowEventHandler = new ActionWindowEventHandler(this);
    }

    /// <summary>
    /// A null type leaves the window empty and unhooked, so no frame events are handled. This needs
    /// Frame, so it must run after the pane is created.
    /// </summary>
    public void SetupToolWindow(Type typeOfUserControl, ModulePort currentModulePort, IUDCHost host)
    {
      if (typeOfUserControl == null)
      {
        return;
      }

      // The control type needs a public parameterless constructor.
      ActionUserControl = (UserControl)Activator.CreateInstance(typeOfUserControl);

      // Check if this control implements the new interface or not
      if (ActionUserControl is IBaseUserControl)
      {
        // Pass current module reference to the UDC
        (ActionUserControl as IBaseUserControl).CurrentModulePort = currentModulePort;

        // ask for the display caption and use that as well
        this.Caption = (ActionUserControl as IBaseUserControl).DisplayTitle;

        // Add the device name, if we have it
        if (m_strDeviceName.Length > 0)
        {
          this.Caption = this.Caption + " - " + m_strDeviceName;
        }

        // The help keyword is set only the first time; later changes arrive through
        // OnHelpContextChanged.
        if (m_strHelpContext == null || m_strHelpContext == "")
        {
          // set new value
          m_strHelpContext = (ActionUserControl as IBaseUserControl).HelpContext;

          var mapping = HelpTopicProvider.Instance.GetTopic(m_strHelpContext);

          SetUserContext(mapping);
        }

        // Register event handler so that we know when this user control provides
        //  new help context to display
        (ActionUserControl as IBaseUserControl).OnHelpContextChanged += new EventHandler(ActionToolWindow_OnHelpContextChanged);
      }

      // Add the user control to the base window and reparent all the visible entities
      m_baseControl.Controls.Add(ActionUserControl);

      m_baseControl.BackColor = Color.White;
      m_baseControl.Dock = DockStyle.Fill;

      ActionUserControl.BackColor = Color.White;
      ActionUserControl.Dock = DockStyle.Fill;

      // Set the window event handler
      ((IVsWindowFrame)Frame).SetProperty((int)__VSFPROPID.VSFPROPID_ViewHelper, m_actionWindowEventHandler);
    }

    public void SetSelectionTracking(uint itemId, IVsHierarchy vsHierarchy)
    {
      if (vsHierarchy == null)
      {
        return;
      }

      // get the needed interface to set the selection
      IVsTrackSelectionEx track = this.GetService(typeof(ITrackSelection)) as IVsTrackSelectionEx;
      if (track == null)
      {
        return;
      }

      IntPtr iVsHierarchy = IntPtr.Zero;
      try
      {
        //from the hierarchy we get the com interface pointer
        iVsHierarchy = Marshal.GetComInterfaceForObject(vsHierarchy, typeof(IVsHierarchy));

        // call the track selection to select our initial element
        track.OnSelectChangeEx(
              iVsHierarchy,
              itemId,
              null,
              VSConstants.SELCONTAINER_DONTCHANGE);
      }
      finally
      {
        if (iVsHierarchy != IntPtr.Zero)
        {
          Marshal.Release(iVsHierarchy);  // must release the COM pointer
        }
      }
    }

    void ActionToolWindow_OnHelpContextChanged(object sender, EventArgs e)
    {
      m_strHelpContext = (ActionUserControl as IBaseUserControl).HelpContext;

      var mapping = HelpTopicProvider.Instance.GetTopic(m_strHelpContext);

      SetUserContext(mapping);
    }

    public void ToggleReconnectionScreen(TaskEventArgs e, string dialogTitle)
    {
      // Locking on this serializes start and stop requests so at most one progress host is
      // attached.
      lock (this)
      {
        if (e.IsStarting)
        {
          // A second start replaces the earlier progress host instead of stacking another one.
          if (!object.ReferenceEquals(m_progressHost, null))
          {
            m_baseControl.Controls.Remove(m_progressHost);
            m_progressHost.Dispose();
          }

          ProgressItem progressItem = new ProgressItem(e.Owner);
          ActionUserControl.Visible = false;
          progressItem.Background = System.Windows.Media.Brushes.White;

          m_progressHost = new System.Windows.Forms.Integration.ElementHost();
          // The progress screen docks at the top while the device control is hidden under it.
          m_progressHost.Dock = System.Windows.Forms.DockStyle.Top;
          m_baseControl.Controls.Add(m_progressHost);

          m_progressHost.Child = progressItem;

          m_progressItem = progressItem;
        }
        else
        {
          // A stop without a start does nothing.
          if (object.ReferenceEquals(m_progressHost, null))
          {
            return;
          }

          m_baseControl.Controls.Remove(m_progressHost);
          m_progressHost.Dispose();
          m_progressHost = null;

          ActionUserControl.Visible = true;
        }
      }
    }

    public void UpdateCurrentModule(ModulePort currentModulePort)
    {
      if (ActionUserControl == null)
      {
        return;
      }

      // Check if this control implements the new interface or not
      if (ActionUserControl is IBaseUserControl)
      {
        // Pass current module reference to the UDC
        (ActionUserControl as IBaseUserControl).CurrentModulePort = currentModulePort;

        // ask for the display caption and use that as well
        this.Caption = (ActionUserControl as IBaseUserControl).DisplayTitle;

        // Add the device name, if we have it
        if (m_strDeviceName.Length > 0)
        {
          this.Caption = this.Caption + " - " + m_strDeviceName;
        }
      }
    }

    /// <summary>
    /// This assumes ActionUserControl implements IBaseUserControl; the caption is pushed back to
    /// the control only when a name is present.
    /// </summary>
    public void SetDeviceName(string newDeviceName)
    {
      // Remember the device name for future calls to UpdateCurrentModule
      m_strDeviceName = newDeviceName;

      // Set the caption again
      this.Caption = (ActionUserControl as IBaseUserControl).DisplayTitle;

      // Add the device name, if we have it
      if (m_strDeviceName.Length > 0)
      {
        this.Caption = this.Caption + " - " + m_strDeviceName;

        (ActionUserControl as IBaseUserControl).DisplayCaption = Caption;
      }
    }

    #region Help Context

    string oldValue;

    /// <summary>
    /// A null topic leaves the current F1 keyword in place.
    /// </summary>
    private void SetUserContext(string helpTopic)
    {
      if (helpTopic == null)
      {
        return;
      }
      IVsUserContext context;


      HandleCOMerror(((IVsWindowFrame)Frame).GetProperty((int)__VSFPROPID.VSFPROPID_UserContext, out object variant));
      context = (IVsUserContext)variant;


      // The previous keyword is removed first so that F1 resolves only the latest topic.
      if (!object.ReferenceEquals(oldValue, null))
      {

        HandleCOMerror(context.RemoveAttributeIncludeChildren("keyword", oldValue));
      }
      oldValue = helpTopic;


      HandleCOMerror(context.AddAttribute(VSUSERCONTEXTATTRIBUTEUSAGE.VSUC_Usage_LookupF1, "keyword", helpTopic));



      IVsMonitorUserContext monitorContext = (IVsMonitorUserContext)GetService(typeof(SVsMonitorUserContext));

      HandleCOMerror(monitorContext.CreateEmptyContext(out IVsUserContext subContext));
      // An empty subcontext with priority 1000 is added each time; its cookie is not kept.
      HandleCOMerror(context.AddSubcontext(subContext, 1000, out uint cookieSubContext));
    }

    /// <summary>
    /// Any HRESULT other than S_OK, including success codes such as S_FALSE, is logged and thrown
    /// as an exception.
    /// </summary>
    private static void HandleCOMerror(int errorCode)
    {
      if (errorCode != VSConstants.S_OK)
      {
        Exception e = Marshal.GetExceptionForHR(errorCode);
        logger.Debug("Exception thrown when attempting to show window", e);

        throw e;
      }
    }

    #endregion

    public object GetHostedControl()
    {
      return ActionUserControl;
    }

    /// <summary>
    /// Check if this window can be closed.
    /// </summary>
    /// <remarks>This method is called by IVsWindowFrameNotify3::OnClose() handler.</remarks>
    internal bool isOKToClose()
    {
      // When IgnoreChanges is set, closing is allowed without asking the control.
      if (IgnoreChanges)
      {
        return true;
      }

      // We can only check the sub-controls that inherit from our interface.
      if (!(ActionUserControl is IBaseUserControl))
      {
        // Since this control does not support our interface,
        //  we assume that it is always ok to close
        return true;
      }

      // Call into our custom interface and see if it is OK to close
      IBaseUserControl currentUserControl = ActionUserControl as IBaseUserControl;
      return currentUserControl.isOKToClose();
    }
  }
}

/*
 * Builds and runs a WPF toolbar for a DPI device's control bar inside a Windows Forms control.
 * CreateControlBar reads the device's control bar description, adds the command buttons, a
 * reference selector and an optional direction indicator, and leaves the toolbar disabled.
 * StartControl takes control of the device and enables the toolbar only after the reference
 * definition has been read. StopControl disables the toolbar again. Background timed updates
 * follow the write-enable mask, which sets the launch button, and the common status bits, which
 * drive the direction indicator. Their callbacks run off the UI thread and are marshalled back
 * through the invoker captured in CreateControlBar.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Media;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.StdDrive;
using BRIROTO.StdDrive.DPI;
using BRIROTO.StdDrive.DPI.Node;
using BRIROTO.StdDrive.DPI.NetworkIo;
using BRIROTO.GUI.MainPage.IMainPage;
using BRIROTO.GUI.Utilities;
using Convert=System.Convert;
using Module=BRIROTO.DataModel.Module;
using ElnoVan;

namespace BRIROTO.GUI.InfoControls.DpiInfoControls
{
    /// <summary>
    /// Must be set up with CreateControlBar before StartControl or StopControl is called, because
    /// both use the control and reference selector created there.
    /// </summary>
    public class DpiControlBarToolBar : ControlBarWpf
    {
        private IBaseUserControl.ModulePort m_currentModulePort;
        private Module m_currentModule;
        private IDpiControl m_control;
        /// <summary>
        /// UI-thread invoker captured in CreateControlBar. All update callbacks post their UI work
        /// through it.
        /// </summary>
        private ThreadInvoker m_mainInvoker;
        private IStdDrvControlBarInfo m_controlBarInfo;
        private IDpiControlBar m_controlBar;
        private ReferenceSelect m_refSelect;
        private IDpiNetworkIo m_networkIo;
        private ImageSource m_forwardImage;
        private ImageSource m_backwardImage;
        /// <summary>
        /// Status bits polled for the direction indicator; null unless the control bar includes
        /// one.
        /// </summary>
        private IDpiCommonStatusBits m_currentCommonStatus;
        private TimedUpdates m_writeMaskUpdates;
        /// <summary>
        /// Stops a lost-control notice from being handled more than once per control session. It is
        /// cleared again by StartControl.
        /// </summary>
        private bool m_controlLost;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Shows the forward image on side A and the backward image on side B.
        /// </summary>
        private Flipper m_directionFlipper = new Flipper();
        /// <summary>
        /// Polls the common status bits every 500 ms while control is active. It is started in
        /// StartControl and stopped in StopControl.
        /// </summary>
        private TimedUpdates m_updates = new TimedUpdates();
        private static log4net.ILog logger =
            log4net.LogManager.GetLogger(typeof (DpiControlBarToolBar));
        #region DEFAULT CTOR
        
        public DpiControlBarToolBar()
        {
            InitializeComponent();
            // Starts with an empty toolbar, so its content comes only from
            // CreateControlBarElements.
            ToolBar.Items.Clear();
            Margin = new Padding(3, 1, 3, 1);
            MinimumSize = new System.Drawing.Size(50, 32);

            // The bitmaps are temporary and are disposed once converted into WPF image sources.
            using (System.Drawing.Bitmap bmp = Properties.Resources.Forward.ToBitmap())
            {
                m_forwardImage = bmp.GetImageSource(System.Drawing.Imaging.ImageFormat.Png);
            }
            using (System.Drawing.Bitmap bmp = Properties.Resources.Reverse.ToBitmap())
            {
                m_backwardImage = bmp.GetImageSource(System.Drawing.Imaging.ImageFormat.Png);
            }
            // Checks the write-enable mask every 2 seconds and calls back only on changes. It runs
            // for the whole lifetime of the control, not only during control.
            m_writeMaskUpdates = new TimedUpdates(new TimeSpan(0, 0, 2), MessagePriority.Background,
                                         DataInvalidation.HardReadWrite, CallbackData.EventArgs, CallbackFrequency.ChangesOnly);
            m_writeMaskUpdates.Update += WriteMaskUpdate;
            m_writeMaskUpdates.StartUpdates();
        }
        #endregion //DEFAULT CTOR
        
        #region PROPERTIES

        private ToolStripButton LaunchButton { get; set; }
        #endregion //PROPERTIES

        /// <summary>
        /// Create a control bar for specific dpi variant.
        /// </summary>
        /// <returns>p true if the Control Bar was able to be Created, false otherwise</returns>
        public override bool CreateControlBar(IBaseUserControl.ModulePort modulePort)
        {
            // Removes the write-enable source of any previous module, so a second call tracks only
            // the new one.
            m_writeMaskUpdates.ListenUpdates.Clear();
            // keep a reference to the modulePort
            m_currentModulePort = modulePort;
            // Requires the module port to be a DpiPort whose default module sits on a DPI node;
            // any other kind throws.
            m_currentModule = ((DpiPort)modulePort.Module).DefaultModule;
            m_control = (m_currentModule.Node as IDpiNode).Control;
            // build the control bar
            m_control.LostControl += ControlInfo_LostControl;
            m_mainInvoker = ThreadInvoker.Current;

            m_networkIo = m_currentModule.Data_GetValue<IDpiNetworkIo>();
            m_controlBar = m_networkIo.ControlBar;

            m_refSelect = new ReferenceSelect();
            m_refSelect.Initialize(m_currentModule);

            // Reads synchronously so that LastRead holds current data when it is used on the next
            // line.
            m_controlBar.SynchronousRead(MessagePriority.Background);
            m_controlBarInfo = m_controlBar.LastRead.Value_Data;
            // When the device's read does not include the product-specific status, the default
            // control bar layout is used instead.
            if(!m_controlBarInfo.ProdSpecStatusIncluded)
                m_controlBarInfo = m_controlBar.DefaultControlBar;
            // A device without a control bar produces nothing, and false is returned before any
            // buttons are added.
            if (!m_controlBarInfo.ControlBarPresent)
                return false;

            if (!CreateControlBarElements())
                return false;

            if(m_controlBarInfo.DirectionIndicatorIncluded)
            {
                // Any exception while setting up status polling is ignored. The bar is still
                // created, but the direction indicator is never updated.
                try
                {
                    m_currentCommonStatus = m_controlBar.Owner.CommonStatusBits;
                    m_updates.Update += CommonStatusBits_DataChanged;
                    m_updates.CallbackFrequency = CallbackFrequency.ChangesOnly;
                    m_updates.CallbackData = CallbackData.EventArgs;
                    m_updates.DataInvalidation = DataInvalidation.HardReadWrite;
                    m_updates.MessagePriority = MessagePriority.Background;
                    m_updates.UpdateInterval = new TimeSpan(0, 0, 0, 0, 500);
                    // The status source is both read on each tick and listened to for changes, so
                    // the callback fires when the bits change.
                    m_updates.ReadUpdates.Add(m_currentCommonStatus.ReadSource);
                    m_updates.ListenUpdates.Add(m_currentCommonStatus);
                    
                }
                catch (Exception)
                {
                }
            }

            m_writeMaskUpdates.ListenUpdates.Add(m_control.Owner.WriteEnabled);
            // Stays disabled until StartControl has read the reference definition and updated the
            // selector's ranges.
            ToolBar.IsEnabled = false;

            

            return true;
        }

        #region STANDARD CONTROL BAR FUNCTIONS

        public override bool ControlActive
        {
            get { 
                // False before CreateControlBar has run, as well as when control is not held.
                return m_control != null && m_control.Controlling;
            }
        }

        /// <summary>
        /// Set the launch button for the current Module Port
        /// </summary>
        public override void SetLaunchButton(ToolStripButton controlBarButton)
        {
            LaunchButton = controlBarButton;
            // Uses the last known mask right away. Because updates report only changes, the button
            // might otherwise keep its default state until the mask changes.
            if(m_control != null)
                UpdateWriteEnabled(m_control.Owner.WriteEnabled.LastRead);
        }

        /// <summary>
        /// Either start the control on the current Module Port or bring the control window to the foreground.
        /// </summary>
        /// <returns>p True if able to start control, false otherwise</returns>
        public override ResponseMessage StartControl()
        {
            // Re-arms lost-control handling for the new session.
            m_controlLost = false;
            // Waits up to 5 seconds to take control.
            ResponseMessage response = m_control.StartControl(new TimeSpan(0, 0, 5));
            // If control was not gained, the response is returned without starting reads or status
            // polling, and the toolbar stays disabled.
            if (!m_control.Controlling)
                return response;
            // The reference definition is read asynchronously; UpdateReferenceControls enables the
            // toolbar once the read completes.
            m_controlBar.Owner.RefFdbkDefinition.BeginRead(MessagePriority.Background, null,
                UpdateReferenceControls);
            m_updates.StartUpdates();
            return response;
        }

        public override ResponseMessage StopControl()
        {
            // Disables the toolbar and stops polling before giving up control, so no command can
            // be sent after control is released.
            ToolBar.IsEnabled = false;
            m_updates.StopUpdates();
            m_refSelect.Close();
            return m_control.StopControl();
        }
        #endregion //STANDARD CONTROL BAR FUNCTIONS

        #region EVENT HANDLERS

        /// <summary>
        /// Runs on the update thread, so UI work is only posted here. Nothing is done once the
        /// status source is gone or the control is disposed.
        /// </summary>
        private void CommonStatusBits_DataChanged(object sender, TimedUpdateEventArgs e)
        {
            if (m_currentCommonStatus != null && !IsDisposed)
            {
                foreach (TimedUpdateInfo info in e.CurrentUpdates)
                {
                    if (info.DataSource.RefEquals(m_currentCommonStatus))
                    {
                        m_mainInvoker.BeginThreadInvoke(UpdateCommonStatusBits,
                                                        e);
                    }
                }
            }
        }

        /// <summary>
        /// Set forward/backward images based on Flags field in NetworkCommonStatusBits
        /// </summary>
        private void UpdateCommonStatusBits(TimedUpdateEventArgs e)
        {
            // Bit mask 8 (bit 3) marks forward. For example, a value of 0x0C gives 0x0C & 8 = 8,
            // which means forward, while 0x04 gives 0, which means backward.
            bool bIsForward = (m_currentCommonStatus.LastRead.Value_Data & 8u) != 0;
            // Flips only when the direction differs from the side shown, so an unchanged direction
            // does not flip again.
            if (bIsForward != m_directionFlipper.ShowingSideA)
                m_directionFlipper.Flip(bIsForward ? FlipType.FlipToA : FlipType.FlipToB);
        }

        private void ControlInfo_LostControl(object sender, ResponseMessage<Node> e)
        {
            if (!m_controlLost)
            {
                // The bar is removed before the warning is shown.
                RemoveControlBar();
                StatusConnection status = m_currentModulePort.Node.Connection.Status.Status;
                m_controlLost = true;
                // A connection that is no longer up is reported as a communication loss;
                // otherwise, control was lost while still connected.
                if (status != StatusConnection.Connected)
                {
                    ShowCommLossWarning(e);
                }
                else
                {
                    ShowControlLossWarning(e);
                }
            }
        }

        private void WriteMaskUpdate(object sender, TimedUpdateEventArgs e)
        {
            foreach (TimedUpdateInfo info in e.CurrentUpdates)
            {
                // Matches by reference, so only the current control's write-enable source is acted
                // on.
                if (ReferenceEquals(info.DataSource, m_control.Owner.WriteEnabled))
                {
                    m_mainInvoker.BeginThreadInvoke(UpdateWriteEnabled, info.Data);
                }
            }
        }

        /// <summary>
        /// Enable or disable the Control Bar button, based on writability.
        /// </summary>
        /// <param name="lastRead">p The write mask of the IDpiModule network port.</param>
        private void UpdateWriteEnabled(KindredData<DpiWriteEnable> lastRead)
        {
            // While control is held, the launch button keeps its current state whatever the mask
            // says.
            if (ControlActive)
                return;
            if (LaunchButton == null)
                return;
            bool newWrittable = true;
            // Missing mask data is treated as writable, so the button is enabled.
            if (!ReferenceEquals(lastRead.Value_Data, null))
                newWrittable = lastRead.Value_Data.CanWrite;
            if (newWrittable)
                LaunchButton.Enabled = true;
            else
                LaunchButton.Enabled = false;
        }

        private void UpdateReferenceControls(ResponseMessage response)
        {
            // The read callback may arrive on another thread, so the range update and the enabling
            // are posted to the UI thread.
            m_mainInvoker.BeginThreadInvoke(new Action(() =>
                                                              {
                                                                  m_refSelect.UpdateRanges();
                                                                  ToolBar.IsEnabled = true;
                                                              }));
        }

        #endregion //event handlers

        /// <summary>
        /// Adds the buttons in the order the device lists them, then a separator, the reference
        /// selector, another separator and, if included, the direction indicator. Button types
        /// other than the three handled are skipped. Always returns true.
        /// </summary>
        private bool CreateControlBarElements()
        {
            foreach(IStdDrvControlBarButtonInfo button in m_controlBarInfo.Buttons)
            {
                switch(button.ButtonType)
                {
                    case StdDrvControlBarButtonType.PressbutttonCommand:
                        ControlBarButton ctrlBtn = new ControlBarButton();
                        ctrlBtn.Initialize(button, m_controlBar);
                        ToolBar.Items.Add(ctrlBtn);
                        break;
                    case StdDrvControlBarButtonType.TogglebuttonCommand:
                        ControlBarToggleButton ctrlBtnToggle = new ControlBarToggleButton();
                        ctrlBtnToggle.Initialize(button, m_controlBar);
                        ToolBar.Items.Add(ctrlBtnToggle);
                        break;
                    case StdDrvControlBarButtonType.Separator:
                        ToolBar.Items.Add(new Separator());
                        break;
                }
            }
            ToolBar.Items.Add(new Separator());
            ToolBar.Items.Add(m_refSelect);
            ToolBar.Items.Add(new Separator());
            // Both sides use the same tooltip and a 32 by 32 size; the initial side is left to the
            // flipper until the first status update.
            if(m_controlBarInfo.DirectionIndicatorIncluded)
            {
                m_directionFlipper.FlipDirection = FlipDirection.Left;
                m_directionFlipper.SideAContent = new System.Windows.Controls.Image
                                                      {
                                                          Source = m_forwardImage,
                                                          ToolTip = Properties.Resources.DirectionToolTip,
                                                          Width = 32,
                                                          Height = 32
                                                      };


                m_directionFlipper.SideBContent = new System.Windows.Controls.Image
                                                      {
                                                          Source = m_backwardImage,
                                                          ToolTip = Properties.Resources.DirectionToolTip,
                                                          Width = 32,
                                                          Height = 32
                                                      };
                
                
                ToolBar.Items.Add(m_directionFlipper);
            }
            return true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
            // Disposes the write-mask updates and the reference selector after the base dispose
            // has run.
            if (disposing)
            {
                if (m_writeMaskUpdates != null)
                    m_writeMaskUpdates.Dispose();
                if (m_refSelect != null)
                    m_refSelect.Dispose();
            }
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            AutoScaleMode = AutoScaleMode.Inherit;
        }
    }
}

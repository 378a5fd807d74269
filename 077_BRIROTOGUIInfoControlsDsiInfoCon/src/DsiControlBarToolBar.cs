using System;
using System.Windows.Forms;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.GUI.IBaseUserControl;
using BRIROTO.GUI.MainPage.IMainPage;
using BRIROTO.GUI.Utilities;
using BRIROTO.StdDrive;
using BRIROTO.StdDrive.DSI;
using ElnoVan;
using System.Windows.Media;
using log4net;

namespace BRIROTO.GUI.InfoControls.DsiInfoControls
{
    /// <summary>
    /// A toolbar of drive commands for a DSI module, hosted in Windows Forms. CreateControlBar
    /// reads the control bar layout from the module's network I/O, or its default when the reply
    /// lacks that status. It builds the buttons, reference selector and, optionally, a direction
    /// indicator, and leaves the toolbar disabled. StartControl and StopControl only raise a static
    /// event shared by every instance; each instance whose node matches takes or releases control
    /// and ORs its result into the shared request. While in control, status bits polled every 500
    /// ms flip the direction indicator on the UI thread. Losing control removes the bar and shows a
    /// warning.
    /// </summary>
    public class DsiControlBarToolBar : ControlBarWpf
    {
        public override bool CreateControlBar(ModulePort modulePort)  // Fill the control bar with the buttons and action available on the data card.
        {
            m_currentModulePort = modulePort;
            m_currentModule = (Module)modulePort.Module;
            m_control = (m_currentModule.Node as IDsiNode).Control;
            // LostControl is hooked before any check that can return false, so even a module
            // without a control bar reacts to control loss.
            m_control.LostControl += ControlInfo_LostControl;
            // The thread that calls CreateControlBar becomes the one that status and reference
            // updates are marshalled to.
            m_mainInvoker = ThreadInvoker.Current;

            m_networkIo = m_currentModule.Data_GetValue<IDsiDriveNetworkIo>();
            m_controlBar = m_networkIo.ControlBar;
            m_refSelect = new ReferenceSelect();
            m_refSelect.Initialize(m_currentModule);

            // The read is synchronous, so LastRead holds this reply on the next line.
            m_controlBar.SynchronousRead(MessagePriority.Subscription);
            m_controlBarInfo = m_controlBar.LastRead.Value_Data;

            if (!m_controlBarInfo.ProdSpecStatusIncluded)  // if this is not a "card info status reply"/StdDrvNetworkIo then get the default control bar settings.
            {
                m_controlBarInfo = m_controlBar.DefaultControlBar;
            }

            if (!m_controlBarInfo.ControlBarPresent)  // if no control bar then exit.
            {
                // Returning false here happens before any elements are added, so the toolbar stays
                // empty.
                return false;
            }

            if (!CreateControlBarElements()) // create control bar elements (buttons, icons, and reference select).
            {
                return false;
            }

            if (m_controlBarInfo.DirectionIndicatorIncluded) // if direction indicator is included.
            {
                // Failures while wiring the status subscription are ignored, so CreateControlBar
                // still returns true and the indicator keeps its initial side.
                try
                {
                    m_currentStatus = m_controlBar.Owner.StatusBits; // Get status bits from the control bar instance of this node.
                    m_updates.Update += StatusBits_DataChanged;
                    m_updates.CallbackFrequency = CallbackFrequency.FrequencyBased;
                    m_updates.CallbackData = CallbackData.RawData;
                    m_updates.DataInvalidation = DataInvalidation.OfflineOnlyInvalidData;
                    m_updates.MessagePriority = MessagePriority.Subscription;
                    // The status bits are polled every 500 ms; updates only begin when
                    // DoStartControl calls StartUpdates.
                    m_updates.UpdateInterval = new TimeSpan(0, 0, 0, 0, 500);
                    m_updates.ReadUpdates.Add(m_currentStatus.ReadSource);
                    m_updates.ListenUpdates.Add(m_currentStatus);
                }
                catch (Exception)
                {
                }
            }

            // The toolbar stays disabled until control is started, so no button can send a command
            // earlier.
            ToolBar.IsEnabled = false;
            return true;
        }

        public override bool ControlActive
        {
            get { return m_control.IsNotNull() && m_control.Controlling; }
        }

        public override void SetLaunchButton(ToolStripButton controlBarButton)
        {
            LaunchButton = controlBarButton;
        }

        private ToolStripButton LaunchButton { get; set; }

        /// <summary>
        /// The result is read right after Invoke, so it combines the outcomes of the matching
        /// handlers that ran; with no matching instance it stays success.
        /// </summary>
        public override ResponseMessage StartControl()
        {
            var cData = new ControlChangeData
                            {
                                Node = m_currentModule.Node,
                                StartingControl = true
                            };
            ControlChangeEvent.Invoke(this, new EventArgs<ControlChangeData>(cData));
            return new ResponseMessage(
                null,
                cData.Result,
                DateTime.UtcNow);


        }

        public override ResponseMessage StopControl()
        {
            var cData = new ControlChangeData
                            {
                                Node = m_currentModule.Node,
                                StartingControl = false
                            };
            ControlChangeEvent.Invoke(this, new EventArgs<ControlChangeData>(cData));
            return new ResponseMessage(
                null,
                cData.Result,
                DateTime.UtcNow);
        }

        /// <summary>
        /// Being static, one request reaches every toolbar registered in its constructor;
        /// ControlChangeRequest filters by node.
        /// </summary>
        private static WeakEvent<EventArgs<ControlChangeData>> ControlChangeEvent = new WeakEvent<EventArgs<ControlChangeData>>();
        private class ControlChangeData
        {
            public bool StartingControl { get; set; }
            public INode Node { get; set; }
            /// <summary>
            /// Starts as success so each handler can OR its own outcome into it.
            /// </summary>
            public ResultInfo Result = ResultInfo.GetSuccessResult();
        }

        private void ControlChangeRequest(object sender, EventArgs<ControlChangeData> args)
        {
            // Requests for other nodes are ignored, so several toolbars can share the event safely
            // per node.
            if(!args.Value.Node.RefEquals(m_currentModule.Node))
            {
                return;
            }
            if(args.Value.StartingControl)
            {
                args.Value.Result |= DoStartControl().ResultInfo;
            }
            else
            {
                args.Value.Result |= DoStopControl().ResultInfo;
            }
        }

        private ResponseMessage DoStartControl()
        {
            m_controlLost = false;
            // Control is requested with a five-second timeout. The toolbar is enabled and updates
            // are started whether or not it succeeds; only Visible follows the result.
            var response = m_control.StartControl(new TimeSpan(0, 0, 5));
            m_refSelect.UpdateRanges(); // Update reference select box.
            ToolBar.IsEnabled = true;
            m_updates.StartUpdates();
            Visible = response.ResultInfo.IsSuccess;
            return response;
        }

        private ResponseMessage DoStopControl()
        {
            // The toolbar is disabled and polling stopped before control is released; the finally
            // block hides the bar even if StopControl throws.
            try
            {
                ToolBar.IsEnabled = false;
                m_updates.StopUpdates();
                m_refSelect.Close();
                return m_control.StopControl();
            }
            finally
            {
                Visible = false;
            }
        }

        public IDsiControl DsiControl { get { return m_control; } } 

        #region DirectionIndicator

        /// <summary>
        /// Created with the instance, so Dispose can stop it even when CreateControlBar never ran.
        /// </summary>
        private TimedUpdates m_updates = new TimedUpdates();
        private IDsiStatus m_currentStatus;

        /// <summary>
        /// Side A holds the forward image and side B the reverse one; ShowingSideA therefore means
        /// forward is displayed.
        /// </summary>
        private Flipper m_directionFlipper = new Flipper();
        private ImageSource m_forwardImage;
        private ImageSource m_backwardImage;

        private void StatusBits_DataChanged(object sender, TimedUpdateEventArgs e)
        {
            // Updates that arrive after disposal or before the status is set are dropped; the rest
            // are marshalled to the main thread.
            if((m_currentStatus) != null && !IsDisposed)
            {
                m_mainInvoker.BeginThreadInvoke(new Action<TimedUpdateEventArgs>(UpdateStatusBits), e);
            }
        }

        private void UpdateStatusBits(TimedUpdateEventArgs e)
        {
            // The status word is masked with DriveDirectionStatusBit; any nonzero result means
            // forward.
            bool forward = (((ushort)m_currentStatus.LastRead.Value_Data & (ushort)DsiNetworkStatuses.DriveDirectionStatusBit) > 0); // decode the status bits (forward or reverse here)
            // Flipping only on a change keeps identical readings every 500 ms from replaying the
            // animation.
            if (forward != m_directionFlipper.ShowingSideA) // Change the icon if changed from what is shown.
            {
                m_directionFlipper.Flip(forward ? FlipType.SideBToSideA : FlipType.SideAToSideB);
            }
        }
        #endregion

        private void ControlInfo_LostControl(object sender, ResponseMessage<Node> e)
        {
            // m_controlLost makes repeated LostControl events remove the bar and warn only once;
            // DoStartControl clears it.
            if(!m_controlLost)
            {
                RemoveControlBar();
                var connectionState = m_currentModulePort.Node.Connection.Status.Status;
                m_controlLost = true;
                // A connection that is no longer online gets the communication-loss warning; an
                // online one gets the control-loss warning.
                if(connectionState != StatusConnection.Online)
                {
                    ShowCommLossWarning(e);
                }
                else
                {
                    ShowControlLossWarning(e);
                }
            }
        }

        #region Fields
        private ModulePort m_currentModulePort;
        private Module m_currentModule;
        private IDsiControl m_control;
        private ThreadInvoker m_mainInvoker;
        private IStdDrvControlBarInfo m_controlBarInfo;
        private IDsiControlBar m_controlBar;
        private ReferenceSelect m_refSelect;
        private IDsiDriveNetworkIo m_networkIo;
        private bool m_controlLost;
        private System.ComponentModel.IContainer components;
        private static readonly ILog logger = LogManager.GetLogger(typeof (DsiControlBarToolBar));
        #endregion

        private void UpdateReferenceControls(ResponseMessage response)
        {
            // Range updates and enabling the toolbar touch UI elements, so they run through the
            // main thread's invoker.
            m_mainInvoker.BeginThreadInvoke(new Action(() =>
                                                           {
                                                               m_refSelect.UpdateRanges(); // Update reference select.
                                                               ToolBar.IsEnabled = true;
                                                           }));
        }

        private bool CreateControlBarElements()
        {
            foreach (var buttonInfo in m_controlBarInfo.Buttons)
            {
                // Button types other than the three handled are skipped and add nothing.
                switch(buttonInfo.ButtonType)
                {
                    // button with image and text, send down signal on click.
                    case StdDrvControlBarButtonType.Button:
                        var ctrlBarButton = new ControlBarButton(); // Create button from info on the network module.
                        ctrlBarButton.Initialize(buttonInfo, m_controlBar);
                        ToolBar.Items.Add(ctrlBarButton);
                        break;

                    // button with image and text, toggle between down and up on click.
                    case StdDrvControlBarButtonType.ToggleButton:
                        var ctrlBarToggleButton = new ControlBarToggleButton(); // Create toggle button from info on the network module.
                        ctrlBarToggleButton.Initialize(buttonInfo, m_controlBar);
                        ToolBar.Items.Add(ctrlBarToggleButton);
                        break;

                    case StdDrvControlBarButtonType.Separator:
                        ToolBar.Items.Add(new System.Windows.Controls.Separator());
                        break;
                }
            }

            // The reference selector is always added, framed by separators, after the module's own
            // buttons.
            ToolBar.Items.Add(new System.Windows.Controls.Separator());
            ToolBar.Items.Add(m_refSelect); // Add reference select box.
            ToolBar.Items.Add(new System.Windows.Controls.Separator());

            if (m_controlBarInfo.DirectionIndicatorIncluded)  // If the direction indicator is included
            {
                m_directionFlipper.FlipDirection=FlipDirection.SlideOut; // sets how the direction indicator flips between its two sides.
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
            // Every path through this method reaches this return, so the check in CreateControlBar
            // always passes.
            return true;
        }

        public DsiControlBarToolBar()
        {
            InitializeComponent();
            // Removes any designer items so the toolbar holds only what CreateControlBar adds.
            ToolBar.Items.Clear();
            Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            MinimumSize = new System.Drawing.Size(50, 32);
            // The temporary bitmaps are disposed as soon as they are converted to image sources.
            using (var image = Properties.Resources.Forward.ToBitmap())
            {
                m_forwardImage = image.GetImageSource(System.Drawing.Imaging.ImageFormat.Png);
            }
            using (var image = Properties.Resources.Reverse.ToBitmap())
            {
                m_backwardImage = image.GetImageSource(System.Drawing.Imaging.ImageFormat.Png);
            }
            // Registration here is undone in Dispose; StartControl and StopControl rely on it to
            // reach this instance.
            ControlChangeEvent.Add(ControlChangeRequest);
        }

        protected override void Dispose(bool disposing)
        {
            if(disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
            // The null checks cover a toolbar disposed before CreateControlBar ran, when
            // m_refSelect and m_control are still unset.
            if(disposing)
            {
                ControlChangeEvent.Remove(ControlChangeRequest);
                m_updates.StopUpdates();
                m_updates.Update -= StatusBits_DataChanged;
                if (m_refSelect != null)
                {
                    m_refSelect.Dispose();
                }
                if(m_control != null)
                {
                    m_control.LostControl -= ControlInfo_LostControl;
                }
            }
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
        }
    }
}

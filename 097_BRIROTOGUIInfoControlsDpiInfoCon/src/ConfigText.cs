/*
 * Shows one device's configuration text in a Windows Forms label. Assigning CurrentModulePort
 * picks the port's real module, or else its virtual one, decides once whether the device
 * advertises rating-table support, and then calls RefreshText. With that support the label shows
 * the active rating text and subscribes to timed updates for it. The update callback is handed
 * back to the thread captured in the constructor before Text changes. Without that support the
 * label shows the trimmed configuration text from the device-info data, or an empty string.
 */
using System.Diagnostics;
using System.Windows.Forms;
using System.ComponentModel;

using BRIROTO.DataModel;

using BRIROTO.StdDrive.DPI;
using BRIROTO.StdDrive.DPI.DeviceInfo;
using BRIROTO.StdDrive.DPI.RatingTable;
using BRIROTO.GUI.IBaseUserControl;
using BRIROTO.ActionButton;

using BRIROTO.BasicObjects;

using ElnoVan;
using System;

namespace BRIROTO.GUI.InfoControls.DpiInfoControls
{
    #pragma warning disable 1587
    /// <summary>
    /// A Label derived control to display a particular device's configuration text.
    /// </summary>
    #pragma warning restore 1587
    public class ConfigText : Label, IModuleControl
    {
        private ModulePort m_CurrentModulePort = null;
        private DpiPort m_CurrentDpiPort = null;

        /// <summary>
        /// The real module wins over the virtual one. This stays null until CurrentModulePort is
        /// set, and RefreshText then treats it as nothing to show.
        /// </summary>
        private Module m_WorkingModule;

        /// <summary>
        /// Cached by the CurrentModulePort setter so that RefreshText can choose its branch without
        /// reading the support bits again.
        /// </summary>
        private bool m_bSupportsRatingTable;

        /// <summary>
        /// Created on the first refresh that finds a rating table, reused by every later refresh,
        /// and disposed in Dispose.
        /// </summary>
        private TimedUpdates m_ratingTextUpdates;
        private ThreadInvoker m_mainInvoker;

        private IContainer components;

        #region --- Constructor ---
        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigText"/> class.
        /// </summary>
        public ConfigText()
        {
            InitializeComponent();

            m_ratingTextUpdates = null;
            // Captured on the thread that builds the control; UpdateRatingText posts its Text
            // changes through it.
            m_mainInvoker = ThreadInvoker.Current;
        }
        #endregion

        #region --- Interface Implementation ---
        /// <summary>
        /// Returns the current module port.
        /// </summary>
        public ModulePort CurrentModulePort
        {
            [DebuggerStepThrough]
            get
            {
                return m_CurrentModulePort;
            }
            [DebuggerStepThrough]
            set
            {
                m_CurrentModulePort = value;
                m_CurrentDpiPort = (value.Module as DpiPort);

                m_WorkingModule = null;
                if (m_CurrentDpiPort.Real != null)
                    m_WorkingModule = m_CurrentDpiPort.Real;
                else if (m_CurrentDpiPort.Virtual != null)
                    m_WorkingModule = m_CurrentDpiPort.Virtual;

                // If m_WorkingModule is null, we should get an exception here.
                m_bSupportsRatingTable = false;

                IDpiDeviceInfoClass deviceInfo;
                // Support is true only when device-info data exists and its constant extended
                // options have the rating-table bit set; otherwise RefreshText takes the
                // configuration-text path.
                if (m_WorkingModule.Data_TryGetValue(out deviceInfo) &&
                    deviceInfo.ExtendedSupportBits.ConstantOptions.IsBitSetUInt64(DpiProductExtendedSupportOptions.RatingTable))
                    m_bSupportsRatingTable = true;
                
                RefreshText();
            }
        }
        #endregion

        #region --- Private Methods ---

        /// <summary>
        /// Refreshes the text.
        /// </summary>
        public void RefreshText()
        {
            // Clear the listen updates that were previously added, if any.
            if (m_ratingTextUpdates != null)
                m_ratingTextUpdates.ListenUpdates.Clear();

            // The listen list has already been emptied above. A refresh after switching ports
            // therefore never keeps following the previous port's rating text, even when it ends
            // here with a blank label.
            if (m_WorkingModule == null)
            {
                Text = "";
                return;
            }

            if (m_bSupportsRatingTable)
            {
                IDpiRatingTable ratingTable;
                if (m_WorkingModule.Data_TryGetValue(out ratingTable))
                {
                    // Shows the last value read at once; later changes arrive through the timed
                    // updates.
                    Text = ratingTable.ActiveRatingText.LastRead.Value_Data;

                    if (m_ratingTextUpdates == null)
                    {
                        // Built once and started immediately. Its listen list is emptied and
                        // refilled on every refresh, so repeated refreshes register the active
                        // rating text only once.
                        m_ratingTextUpdates = new TimedUpdates(new TimeSpan(0, 0, 0, 0, -1),
                                                               MessagePriority.HighExpediteUi,
                                                               DataInvalidation.Invalidates,
                                                               CallbackData.MultiThreadedData,
                                                               CallbackFrequency.HalfOfTimeout);
                        m_ratingTextUpdates.Update += UpdateRatingText;
                        m_ratingTextUpdates.StartUpdates();
                    }
                    
                    m_ratingTextUpdates.ListenUpdates.Add(ratingTable.ActiveRatingText);
                    
                    return;
                }
            }
            else
            {
                IDpiDeviceInfoClass devInfo;
                if (m_WorkingModule.Data_TryGetValue(out devInfo) &&
                    devInfo.ConfigText != null)
                {
                    // Display only the configuration text but trimmed off of surrounding spaces.
                    Text = devInfo.ConfigText.Trim();

                    return;
                }

                Text = string.Empty;
            }
        }

        private void UpdateRatingText(object sender, TimedUpdateEventArgs e)
        {
            // The callback may run on a worker thread, so the Text change is posted asynchronously
            // to the thread captured in the constructor.
            m_mainInvoker.BeginThreadInvoke(UpdateForRatingTextChange, e);
        }

        private void UpdateForRatingTextChange(TimedUpdateEventArgs e)
        {
            // If we were disposed, then we no longer care about updating anything
            if (IsDisposed)
                return;

            // Each entry whose source is an active rating text overwrites Text, so when several
            // arrive in one batch the last one is shown.
            foreach (var update in e.CurrentUpdates)
            {
                var actRatText = update.DataSource as IDpiActiveRatingText;

                if (!ReferenceEquals(actRatText, null))
                {
                    Text = actRatText.LastRead.Value_Data;
                }
            }
        }
        #endregion

        #region --- Disposal ---
        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            // The timed updates are disposed after the base control. A change posted before that
            // can still reach UpdateForRatingTextChange, which then returns early on IsDisposed.
            base.Dispose(disposing);
            
            // Dispose unmanaged managed resources.
            if (disposing && m_ratingTextUpdates != null)
                m_ratingTextUpdates.Dispose();
        }

        #endregion

        #region --- Designer ---
        /// <summary>
        /// UseMnemonic is off, so an ampersand in device text is drawn literally instead of being
        /// read as an access-key marker.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ConfigText));
            this.SuspendLayout();
            resources.ApplyResources(this, "$this");
            UseMnemonic = false;
            this.ResumeLayout(false);
        }
        #endregion
    }
}

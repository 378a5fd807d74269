using System;
using System.Linq;
using System.Windows.Forms;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI.BasicParameters;
using BRIROTO.StdDrive.DPI.Parameters;
using BRIROTO.StdDrive.DPI.ProcessDisplay;
using ElnoVan;
using FormsPanel = System.Windows.Forms.Panel;
using BRIROTO.StdDrive.DPI;

namespace BRIROTO.GUI.ProcessDisplay.DpiProcessDisplay
{
    /// <summary>
    /// GUI for the Process Display module with the Edit and Event "buttons".
    /// </summary>
    public partial class ProcessDisplayControl : UserControl
    {
        #region private members

        /// <summary>
        /// The Owner Control of this object
        /// </summary>
        protected ProcessDisplayCollectionControl m_owner;

        /// <summary>
        /// Main thread invoker
        /// </summary>
        private ThreadInvoker m_mainInvoker;

        /// <summary>
        /// The parameter value type
        /// </summary>
        private ParameterValueType m_parameterValueType;

        /// <summary>
        /// Is control disabled?
        /// </summary>
        private bool m_controlDisabled;

        /// <summary>
        /// A display for the Process Display
        /// </summary>
        protected IDpiProcessDisplayInstance m_processDisplay;

        /// <summary>
        /// Reference to the parameter item that has been selected
        /// </summary>
        private IDpiParameterInstance m_parameterItem;

        /// <summary>
        /// Scale value
        /// </summary>
        private short m_scalingValue;

        /// <summary>
        /// Parameter value change wait timer
        /// </summary>
        private TimedUpdates m_parameterItemUpdates;

        /// <summary>
        /// Changing value wait timer
        /// </summary>
        private TimedUpdates m_processDisplayUpdates;

        /// <summary>
        /// The display interface
        /// </summary>
        private IProcessDisplay m_displayInterface;

        #endregion

        #region constructor and virtual overrides

        /// <summary>
        /// Initializes a new instance of the <see cref="ProcessDisplayControl"/> class.
        /// </summary>
        /// <param name="instance">The process display instance.</param>
        /// <param name="owner">The owner.</param>
        public ProcessDisplayControl(IDpiProcessDisplayInstance instance, ProcessDisplayCollectionControl owner)
        {
            // The meter is created here rather than in the designer and is reached only through
            // IProcessDisplay; DisableControls and EnableControls cast it back to UserControl, so
            // any replacement must be a UserControl too.
            InitializeComponent();
            ProcessDisplayMeter newDisplay = new ProcessDisplayMeter();
            this.Controls.Add(newDisplay);
            newDisplay.Size = this.Size;
            m_displayInterface = newDisplay;

            m_owner = owner;
            m_processDisplay = instance;

            m_parameterValueType = ParameterValueType.Unknown;

            // Context changing refresh enabled
            m_parameterItemUpdates = new TimedUpdates(
                new TimeSpan(0, 0, 0, 0, 200),
                MessagePriority.Moderate,
                DataInvalidation.ReferencedDataCheck,
                CallbackData.ReferencedDataOnly,
                CallbackFrequency.EveryUpdate);

            // Process Display Enabled
            m_processDisplayUpdates = new TimedUpdates(
                new TimeSpan(0, 0, 0, 0, 2000),
                MessagePriority.Moderate,
                DataInvalidation.ReferencedDataCheck,
                CallbackData.ReferencedDataOnly,
                CallbackFrequency.EveryUpdate);

            m_parameterItemUpdates.Update += new EventHandler<TimedUpdateEventArgs>(m_parameterItemUpdates_Update);
            m_processDisplayUpdates.Update += new EventHandler<TimedUpdateEventArgs>(m_processDisplayUpdates_Update);
        }

        /// <summary>
        /// Handles the Load event of the ProcessDisplayControl control.
        /// </summary>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected override void OnLoad(EventArgs e)
        {
            // The invoker is captured in OnLoad, which runs on the UI thread; both update handlers
            // marshal through it, so the timers must not start before this line runs.
            m_mainInvoker = ThreadInvoker.Current;
            
            // Enable the global process display update timer
            m_processDisplayUpdates.ReadUpdates.Add(m_processDisplay.FullAllInfo);
            // Only the process display record is polled here, every 2000 ms; the parameter value
            // poll at 200 ms is started later, once a usable parameter has been resolved.
            m_processDisplayUpdates.StartUpdates();
        }

        #endregion

        #region Process Display update events

        /// <summary>
        /// Handles the Update event of the m_processDisplayUpdates control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="BRIROTO.DataModel.TimedUpdateEventArgs"/> instance containing the event data.</param>
        private void m_processDisplayUpdates_Update(object sender, TimedUpdateEventArgs e)
        {
            foreach (TimedUpdateInfo update in e.CurrentUpdates)
            {
                // The reference check keeps results from any other data source out of
                // UpdateProcessDisplay, which casts the data to the process display record.
                if (update.UpdateSuccessful && ReferenceEquals(update.DataSource, m_processDisplay.FullAllInfo))
                {
                    // The timer raises Update off the UI thread, so the control is only touched
                    // from the marshalled call.
                    m_mainInvoker.BeginThreadInvoke(
                        UpdateProcessDisplay, 
                        (KindredData<DpiProcessDisplayFullAllInfo>)update.Data);
                }
            }
        }

        /// <summary>
        /// Callback for updating the state with a new process display item
        /// </summary>
        /// <param name="lastRead">The read that was returned</param>
        private void UpdateProcessDisplay(KindredData<DpiProcessDisplayFullAllInfo> lastRead)
        {
            // A marshalled call can arrive after the control has been disposed, or with a read
            // that holds no data; both are ignored.
            if (ReferenceEquals(lastRead.Value_Data, null) || this.IsDisposed)
            {
                return;
            }
            
            // If parameter number is one that we have loaded in our dictionary of parameters
            if (m_owner.Parameters.Parameters.Keys.Contains(lastRead.Value_Data.ParameterNumber))
            {
                // get parameter item reference
                m_parameterItem = m_owner.Parameters.Parameters[lastRead.Value_Data.ParameterNumber];

                // store scale to multiply
                m_scalingValue = lastRead.Value_Data.ScalingFactorValue;

                // update custom text that was read
                this.m_displayInterface.CustomText = lastRead.Value_Data.CustomTextString.Trim();

                // update the values
                UpdateParameterItemValues();
                
                // done
                return;
            }
            else if (lastRead.Value_Data.ParameterNumber == 0)
            {
                // set to disabled
                m_parameterItem = null;
                // Parameter number 0 means the slot is unassigned; clearing the item keeps
                // UpdateParameterItemValues from reusing the previous parameter.
                DisableControls(Resources.Inactive);
            }
            else
            {
                // set to disabled
                m_parameterItem = null;
                // A nonzero number that is not among the owner's loaded parameters is shown as
                // reserved rather than being looked up.
                DisableControls(Resources.Reserved);
            }
        }

        #endregion

        /// <summary>
        /// Updates the parameter item values
        /// </summary>
        private void UpdateParameterItemValues()
        {
            // This is called on every process display refresh, so it is also what restarts the
            // value poll after the parameter changes.
            if (ReferenceEquals(m_parameterItem, null))
            {
                return;
            }

            // General parameter mask check
            int typeMask = 0x07;
            // The low three bits of the descriptor carry the value type; the remaining bits are
            // flags, such as the real modifier tested on the next line.
            DpiParameterValueType paramType = (DpiParameterValueType)((int)m_parameterItem.Descriptor & typeMask);
            bool parameterRealModsApply = EnumHelper.IsBitSetUInt32(m_parameterItem.Descriptor, DpiParameterDescriptor.RealModifierAETypeActive);

            switch (paramType)
            {
                // Enumerated types
                case DpiParameterValueType.Unknown:
                // Unknown, Void and Enumerated all count as enumerated and therefore end up
                // disabled below, whether or not the real modifier applies.
                case DpiParameterValueType.Void:
                case DpiParameterValueType.Enumerated:
                    m_parameterValueType = parameterRealModsApply ?
                        ParameterValueType.EnumeratedReal : ParameterValueType.EnumeratedInteger;
                    break;

                // Integer types
                case DpiParameterValueType.Bool:
                case DpiParameterValueType.Integer8:
                case DpiParameterValueType.Integer16:
                    m_parameterValueType = parameterRealModsApply ?
                        ParameterValueType.Real : ParameterValueType.Integer;
                    break;

                // Char type
                case DpiParameterValueType.Character:
                    m_parameterValueType = ParameterValueType.Char;
                    break;

                // Real type
                case DpiParameterValueType.Real:
                    m_parameterValueType = ParameterValueType.Real;
                    break;

                // Unknown
                default:
                    // An unmatched type leaves m_parameterValueType unchanged, so the result of
                    // the previous parameter still decides the branch below.
                    break;
            }

            // Only Integer and Real Types with scale enabled
            if (m_parameterValueType == ParameterValueType.Integer ||
                m_parameterValueType == ParameterValueType.Real)
            {
                // Re-enabling happens only on a transition, so a refresh of an already enabled
                // display does not reset the label.
                if (m_controlDisabled)
                {
                    EnableControls();
                }

                // update the parameter name
                this.m_displayInterface.ParameterName = m_parameterItem.Name.LastRead.Value_Data.Trim();

                // add the value checker
                m_parameterItemUpdates.StopUpdates();
                // Clearing before adding means at most one parameter is polled, so UpdateValue
                // never receives values from a previous selection.
                m_parameterItemUpdates.ReadUpdates.Clear();
                m_parameterItemUpdates.ReadUpdates.Add(m_parameterItem.ScaledValue);
                m_parameterItemUpdates.StartUpdates();

                // convert values
                double scale = m_scalingValue / 100.0;
                // ScalingFactorValue is stored in hundredths: 150 gives a scale of 1.5, so a
                // scaled minimum of -10 shows as -15. UpdateValue applies the same factor so the
                // value stays within these limits.
                this.m_displayInterface.MinValue = (float)(scale * m_parameterItem.MinimumScaledData.LastRead.Value_Real);
                this.m_displayInterface.MaxValue = (float)(scale * m_parameterItem.MaximumScaledData.LastRead.Value_Real);
            }
            else
            {
                // disable the control
                DisableControls(Resources.EnumSelected);
            }
        }

        /// <summary>
        /// Disable the controls due to invalid value
        /// </summary>
        /// <param name="errorText">The error text.</param>
        private void DisableControls(string errorText)
        {
            ((UserControl)this.m_displayInterface).Visible = false;
            // The label replaces the meter while no integer or real parameter is selected; the
            // value poll is stopped so UpdateValue has nothing to draw.
            invalidSelectionLabel.Text = errorText;
            invalidSelectionLabel.Visible = true;
            m_controlDisabled = true;
            this.m_parameterItemUpdates.StopUpdates();
            this.m_parameterItemUpdates.ReadUpdates.Clear();
        }

        /// <summary>
        /// Enables the controls.
        /// </summary>
        private void EnableControls()
        {
            ((UserControl)this.m_displayInterface).Visible = true;
            invalidSelectionLabel.Text = string.Empty;
            invalidSelectionLabel.Visible = false;
            // The value poll is not restarted here; UpdateParameterItemValues restarts it right
            // after calling this.
            m_controlDisabled = false;
        }

        /// <summary>
        /// Handles the Update event of the m_parameterItemUpdates control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="BRIROTO.DataModel.TimedUpdateEventArgs"/> instance containing the event data.</param>
        private void m_parameterItemUpdates_Update(object sender, TimedUpdateEventArgs e)
        {
            foreach (TimedUpdateInfo update in e.CurrentUpdates)
            {
                // No source check is needed here because this timer only ever holds the single
                // ScaledValue read.
                if (update.UpdateSuccessful)
                {
                    m_mainInvoker.BeginThreadInvoke(
                        UpdateValue, 
                        (KindredData<DpiParameterData>)update.Data);
                }
            }
        }

        /// <summary>
        /// Updates the value.
        /// </summary>
        /// <param name="lastRead">The last read.</param>
        private void UpdateValue(KindredData<DpiParameterData> lastRead)
        {
            // Values still queued on the UI thread when the display is disabled are dropped.
            if (!m_controlDisabled)
            {
                // Same hundredths scale as the limits, e.g. 250 with a raw 4.0 shows 10.0.
                float scale = m_scalingValue / 100.0f;
                this.m_displayInterface.Value = (float)(scale * lastRead.Value_Real);
            }
        }

        /// <summary>
        /// Handles the Click event of the editButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void editButton_Click(object sender, EventArgs e)
        {
            // onces confirmed that the process display object is loaded, launch the edit pop-up
            if (ReferenceEquals(m_processDisplay.FullAllInfo.LastRead.Value_Data, null))
            {
                // The dialog seeds its fields from LastRead, so it is opened only after a read has
                // returned data; if the blocking read still yields nothing, no dialog is shown.
                m_processDisplay.FullAllInfo.SynchronousRead(MessagePriority.Moderate);
                if (ReferenceEquals(m_processDisplay.FullAllInfo.LastRead.Value_Data, null))
                {
                    return;
                }
            }

            Form dialog = new Form();
            dialog.MinimizeBox = false;
            dialog.MaximizeBox = false;
            dialog.FormBorderStyle = FormBorderStyle.SizableToolWindow;
            dialog.ShowInTaskbar = false;
            dialog.ShowIcon = false;
            dialog.Padding = new Padding(5, 5, 5, 5);
            dialog.BackColor = System.Drawing.Color.White;
            dialog.AutoSize = true;
            dialog.SizeGripStyle = SizeGripStyle.Hide;

            // The scale limits are passed in raw hundredths; the edit control divides them by 100
            // itself.
            ProcessDisplayEditControl pdec = new ProcessDisplayEditControl(this.m_processDisplay, m_owner.Parameters, m_processDisplay.Owner.ScaleFactorMin, m_processDisplay.Owner.ScaleFactorMax);

            dialog.Text = Resources.ProcessDisplay + m_processDisplay.Instance.ToString();
            dialog.AutoSize = true;
            dialog.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            dialog.Controls.Add(pdec);
            dialog.StartPosition = FormStartPosition.CenterParent;
            dialog.Location = (sender as Button).PointToScreen(new System.Drawing.Point((sender as Button).Location.X, (sender as Button).Location.Y));

            // ButtonOK and cancelButton carry DialogResult values, so clicking either one closes
            // this modal form.
            DialogResult result = dialog.ShowDialog(this);

            // on okay, commit the item changes
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                ushort newNumber;
                string newString;
                short newMultiplier;
                pdec.GetSelection(out newNumber, out newString, out newMultiplier);

                DpiProcessDisplayFullAllInfo newData = new DpiProcessDisplayFullAllInfo();
                newData.ParameterNumber = newNumber;
                newData.ScalingFactorValue = newMultiplier;
                newData.CustomTextString = newString;

                // Only the write is done here; the meter changes when the next 2000 ms poll reads
                // the record back.
                m_processDisplay.FullAllInfo.SynchronousWrite(newData, MessagePriority.Moderate);
            }
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);

            // The timers are disposed after base.Dispose so that nothing created here outlives the
            // control.
            if (disposing)
            {
                if (!ReferenceEquals(m_parameterItemUpdates, null))
                {
                    m_parameterItemUpdates.Dispose();
                }

                if (!ReferenceEquals(m_processDisplayUpdates, null))
                {
                    m_processDisplayUpdates.Dispose();
                }
            }
        }
    }
}

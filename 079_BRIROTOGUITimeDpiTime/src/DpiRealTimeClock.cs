/*
 * Shows a device's real-time clock and lets the user write a new time to it, either the PC's
 * current time or a value picked in a dialog. OnLoad reads the time data from the DPI port given
 * through CurrentModulePort, so that property must be set before the control loads. If the data
 * has a predefined timer, two TimedUpdates objects start: one reads that timer's value and the
 * other listens for the node's write-enable flag. Their callbacks run through the invoker captured
 * in OnLoad, which refreshes the text box and the button states. Writes go out through BeginWrite,
 * and WriteCallback reports any failure.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using ElnoVan;

using BRIROTO.BasicObjects;
using BRIROTO.GUI;
using BRIROTO.GUI.IBaseUserControl;
using BRIROTO.DataModel;

using BRIROTO.StdDrive.DPI;
using BRIROTO.StdDrive.DPI.Time;
using BRIROTO.StdDrive.DPI.Node;

namespace BRIROTO.GUI.Time.DpiTime
{
   public partial class DpiRealTimeClock : UserControl, IBaseUserControl.IBaseUserControl
   {
      /// <summary>
      /// Captured in OnLoad on the thread that owns the controls, so that update callbacks and
      /// write failures can reach the controls through BeginThreadInvoke.
      /// </summary>
      private ThreadInvoker m_mainInvoker;

      /// <summary>
      /// m_updates reads the timer value on a 20 ms interval, and m_onlyChangedUpdates listens for
      /// write-enable changes on a one-second interval.
      /// </summary>
      private TimedUpdates m_updates, m_onlyChangedUpdates;

      private IDpiTime m_time;
      /// <summary>
      /// Stays 0 when the predefined timer is not found in m_time.Timers.
      /// </summary>
      private ushort m_timerIndex;

      private ModulePort m_currentModulePort;
      private DpiPort m_currentDpiPort;
      private DateTime m_currentDateTime;

      private string m_sTitleCaption = "Need to Set Caption Title";
      private string m_sHelpContext = string.Empty;

      public DpiRealTimeClock()
      {
         InitializeComponent();
         this.DisplayTitle = "Real Time Clock";

         // The constructor only builds the updaters and subscribes to them; nothing is read until
         // OnLoad starts them.
         m_updates = new TimedUpdates(new TimeSpan(0, 0, 0, 0, 20), MessagePriority.NORMAL,
            DataInvalidation.INVALIDATE_ONLY, CallbackData.ONLY_LISTENED_THREADS, CallbackFrequency.EVERYTIME);
         
         m_onlyChangedUpdates = new TimedUpdates(new TimeSpan(0, 0, 0, 1, 0), MessagePriority.NORMAL,
            DataInvalidation.INVALIDATE_ONLY, CallbackData.ALL_DATA, CallbackFrequency.EVERYTIME);

         m_updates.Update += TimedUpdates_Update;
         m_onlyChangedUpdates.Update += ChangedUpdated_Update;
      }

      #region IBaseUserControl Members

      public bool isOKToClose()
      {
         return true;
      }

      public ModulePort CurrentModulePort
      {
         get { return m_currentModulePort; }
         // The cast with as gives a null m_currentDpiPort when the module is not a DpiPort, and
         // OnLoad dereferences that field.
         set
         {
            m_currentModulePort = value;
            m_currentDpiPort = value.Module as DpiPort;
         }
      }

      public string DisplayTitle { get; private set; }

      public string DisplayCaption
      {
         get { return m_sTitleCaption; }
         set { m_sTitleCaption = value; }
      }

      public string HelpContext
      {
         get { return m_sHelpContext; }
      }
      
      #endregion

      #region Overridden UserControl Methods and TimedUpdates Event

      protected override void OnLoad(EventArgs e)
      {
         base.OnLoad(e);

         m_mainInvoker = ThreadInvoker.Current;

         m_time = m_currentDpiPort.Real.Data_GetValue<IDpiTime>();

         // Without time data or timers, both buttons are disabled and no updates start, so the
         // handlers below never run.
         if (m_time == null || m_time.Timers.Count < 1)
         {
            buttonMatchToPCTime.Enabled = false;
            buttonSetDeviceTime.Enabled = false;
            return;
         }

         // Without a predefined timer, no updates start and the buttons keep their designer state.
         if (m_time.PredefinedTimer.IsNotNull())
         {
            IDpiTimer timer = m_time.PredefinedTimer;

            int timerIndex = m_time.Timers.IndexOf(timer);
            if (timerIndex >= 0)
               m_timerIndex = (ushort)timerIndex;

            // Applies the last read write-enable value first, so the buttons are correct before
            // the first change callback arrives.
            UpdateWriteEnabled(m_time.Node.WriteEnabled.LastRead);
            m_onlyChangedUpdates.ListenUpdates.Add(m_time.Node.WriteEnabled);
            m_onlyChangedUpdates.StartUpdates();

            m_updates.ReadUpdates.Add(timer.TimerValue);
            m_updates.StartUpdates();
         }
      }

      /// <summary>
      /// Runs on the updater's thread, so it forwards the data instead of touching controls
      /// directly.
      /// </summary>
      private void TimedUpdates_Update(object sender, TimedUpdateEventArgs e)
      {
         foreach (TimedUpdateInfo info in e.CurrentUpdates)
         {
            // Only updates for the selected timer's value are forwarded; m_timerIndex is set in
            // OnLoad to the predefined timer's position.
            if (ReferenceEquals(info.DataSource, m_time.Timers[m_timerIndex].TimerValue))
            {
               m_mainInvoker.BeginThreadInvoke(new Action<KindredData<DpiTimerValueData>>(this.UpdateRtcTime), 
                  ((KindredData<DpiTimerValueData>)info.Data));
            }
         }
      }

      private void ChangedUpdated_Update(object sender, TimedUpdateEventArgs e)
      {
         foreach (TimedUpdateInfo info in e.CurrentUpdates)
         {
            if (ReferenceEquals(info.DataSource, m_time.Node.WriteEnabled))
            {
               m_mainInvoker.BeginThreadInvoke(new Action<KindredData<DpiWriteEnable>>(this.UpdateWriteEnabled),
                  ((KindredData<DpiWriteEnable>)info.Data));
            }
         }
      }
      
      /// <summary>
      /// Runs through m_mainInvoker; formats the timer value as an RTC string for the read-only
      /// text box.
      /// </summary>
      private void UpdateRtcTime(KindredData<DpiTimerValueData> lastRead)
      {
         DpiTimerValueData timerValueData = lastRead.Value_Data;

         m_currentDateTime = timerValueData.GetAsDateTime();

         textBoxCurrentDeviceTime.Text = DpiTimerValueData.GetFormattedString(DpiTimerType.RTC, m_currentDateTime);
      }

      /// <summary>
      /// When no write-enable data has been read, the value is null and the control treats the
      /// device as writable.
      /// </summary>
      private void UpdateWriteEnabled(KindredData<DpiWriteEnable> lastRead)
      {
         bool canWrite = true;

         if (!ReferenceEquals(lastRead.Value_Data, null))
         {
            canWrite = lastRead.Value_Data.CanWrite;
         }

         if(canWrite)
         {
            buttonMatchToPCTime.Enabled = true;
            buttonSetDeviceTime.Enabled = true;
         }
         else
         {
            buttonMatchToPCTime.Enabled = false;
            buttonSetDeviceTime.Enabled = false;
         }
      }

      #endregion

      #region Event Handlers

      /// <summary>
      /// Sends the local PC time field by field as an RTC value, whereas SetDeviceTime_Click sends
      /// the same fields as a Set_Time value.
      /// </summary>
      private void MatchToPCTime_Click(Object sender, EventArgs e)
      {
         DateTime dateTime = DateTime.Now;
         var timerValueData = new DpiTimerValueData(
            DpiTimerType.RTC,
            dateTime.Millisecond,
            dateTime.Second,
            dateTime.Minute,
            dateTime.Hour,
            dateTime.Day,
            dateTime.Month,
            dateTime.Year
            ); 
         m_time.Timers[m_timerIndex].TimerValue.BeginWrite(timerValueData, MessagePriority.NORMAL, m_time,
                                                 WriteCallback<KindredData<DpiTimerValueData>>);
      }

      /// <summary>
      /// Builds a tool-window dialog that hosts DpiTimeValueSelect, seeded with the timer's last
      /// read value, and writes the chosen time only when the dialog returns OK.
      /// </summary>
      private void SetDeviceTime_Click(Object sender, EventArgs e)
      {
         var form = new Form();
         form.MinimizeBox = false;
         form.MaximizeBox = false;
         form.FormBorderStyle = FormBorderStyle.SizableToolWindow;
         form.ShowInTaskbar = false;
         form.ShowIcon = false;
         form.Padding = new Padding(5, 5, 5, 5);
         form.BackColor = Color.White;
         form.AutoSize = true;
         form.StartPosition = FormStartPosition.Manual;
         form.SizeGripStyle = SizeGripStyle.Hide;

         DpiTimerValueData timerValueData = (DpiTimerValueData)m_time.Timers[m_timerIndex].TimerValue.LastRead;
         DateTime timeValue = timerValueData.GetAsDateTime();

         var control = new DpiTimeValueSelect(timeValue);

         form.Text = "Set Time Value Selection";
         // Adds 20 pixels to each dimension so the hosted control fits inside the 5-pixel padding
         // and the window frame.
         form.Height = control.Height + 20;
         form.Width = control.Width + 20;
         form.Controls.Add(control);
         // Places the dialog to the left of the button; for example, a button at X=200 and a form
         // 300 wide give a client X of -100 before the point is converted to screen coordinates.
         form.Location = (sender as Button).PointToScreen(
            new Point((sender as Button).Location.X - form.Width, (sender as Button).Location.Y));

         DialogResult result = form.ShowDialog();
         
         if(result == DialogResult.OK )
         {
            DateTime newTime = control.NewDateTime;

            var tD = new DpiTimerValueData(DpiTimerType.Set_Time,
               newTime.Millisecond,
               newTime.Second,
               newTime.Minute,
               newTime.Hour,
               newTime.Day,
               newTime.Month,
               newTime.Year);
           
            m_time.Timers[m_timerIndex].TimerValue.BeginWrite(tD, MessagePriority.NORMAL, m_time,
                                                    WriteCallback<KindredData<DpiTimerValueData>>);
         }
      }

      #endregion

      [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1030:UseEventsWhereAppropriate")]
      public event EventHandler OnHelpContextChanged;

      /// <summary>
      /// Successful writes are ignored; a failure opens a modal ResultInfoForm owned by the
      /// top-level window, marshalled through m_mainInvoker.
      /// </summary>
      private void WriteCallback<TData>(ResponseMessage<TData> response)
      {
         if (!response.ResultInfo.IsSuccess)
         {
            m_mainInvoker.BeginThreadInvoke(new Action<ResultInfo>((result) =>
            {
               var form = new GUI.Utilities.ResultInfoForm(result);
               form.ShowDialog(TopLevelControl);
            }), response.ResultInfo);
         }
      }

      protected override void Dispose(bool disposing)
      {
         if (disposing && (components != null))
         {
            components.Dispose();
         }

         base.Dispose(disposing);

         // The updaters are disposed after base.Dispose, with a null check before each one.
         if (disposing)
         {
            if (!ReferenceEquals(m_updates, null))
               m_updates.Dispose();

            if (!ReferenceEquals(m_onlyChangedUpdates, null))
               m_onlyChangedUpdates.Dispose();
         }
      }
   }
}

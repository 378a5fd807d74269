using System;
using System.Drawing;
using System.Windows.Forms;

using ElnoVan;

using BRIROTO.BasicObjects;
using BRIROTO.GUI.IBaseUserControl;
using BRIROTO.DataModel;

using BRIROTO.StdDrive.DPI;
using BRIROTO.StdDrive.DPI.Time;

namespace BRIROTO.GUI.Time.DpiTime
{
   /// <summary>
   /// Time tab of a drive whose predefined timer is a system time: shows the drive time, sets it
   /// to the PC time and selects the drive's time zone.
   /// </summary>
   public class DpiSystemTime : UserControl, IBaseUserControl.IBaseUserControl
   {
      private ThreadInvoker m_mainInvoker;
      private TimedUpdates m_updates;
      private IDpiTime m_time;
      private ModulePort m_currentModulePort;
      private DpiPort m_currentDpiPort;
      private string m_sTitleCaption = "Need to Set Caption Title";

      private TextBox textBoxCurrentDeviceTime;
      private Button buttonMatchToPCTime;
      private Button buttonTimeZone;

      public DpiSystemTime()
      {
         DisplayTitle = "System Time";

         var group = new GroupBox { Text = "Current Device Time (UTC)", Location = new Point(3, 3), Size = new Size(220, 50) };
         textBoxCurrentDeviceTime = new TextBox { ReadOnly = true, Location = new Point(8, 20), Width = 200 };
         group.Controls.Add(textBoxCurrentDeviceTime);
         buttonMatchToPCTime = new Button { Text = "Match to PC Time", Location = new Point(230, 8), Width = 120 };
         buttonTimeZone = new Button { Text = "Time Zone...", Location = new Point(230, 36), Width = 120 };
         buttonMatchToPCTime.Click += MatchToPCTime_Click;
         buttonTimeZone.Click += TimeZone_Click;
         Controls.AddRange(new Control[] { group, buttonMatchToPCTime, buttonTimeZone });

         // The drive time and the zone data are read once a second.
         m_updates = new TimedUpdates(new TimeSpan(0, 0, 0, 1, 0), MessagePriority.NORMAL,
            DataInvalidation.INVALIDATE_ONLY, CallbackData.ALL_DATA, CallbackFrequency.EVERYTIME);
         m_updates.Update += TimedUpdates_Update;
      }

      public bool isOKToClose()
      {
         return true;
      }

      public ModulePort CurrentModulePort
      {
         get { return m_currentModulePort; }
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
         get { return string.Empty; }
      }

      public event EventHandler OnHelpContextChanged;

      protected override void OnLoad(EventArgs e)
      {
         base.OnLoad(e);
         // This is captured on the UI thread in OnLoad. Read and write results arriving on other
         // threads reach the controls through it.
         m_mainInvoker = ThreadInvoker.Current;

         m_time = m_currentDpiPort.Real.Data_GetValue<IDpiTime>();
         // Without a time object or predefined timer no reads start, and the time box stays empty.
         if (m_time == null || m_time.PredefinedTimer.IsNull())
            return;

         // The zone index and custom zone are read only so their LastRead is filled for
         // TimeZone_Click. Only the timer value is shown.
         m_updates.ReadUpdates.Add(m_time.PredefinedTimer.TimerValue);
         m_updates.ReadUpdates.Add(m_time.ActiveTimeZoneListIndex);
         m_updates.ReadUpdates.Add(m_time.CustomTimeZoneData);
         m_updates.StartUpdates();
      }

      private void TimedUpdates_Update(object sender, TimedUpdateEventArgs e)
      {
         foreach (TimedUpdateInfo info in e.CurrentUpdates)
         {
            // Entries are matched to the timer by reference, not by value.
            if (ReferenceEquals(info.DataSource, m_time.PredefinedTimer.TimerValue))
            {
               // The call is asynchronous, so the update thread does not wait for the text box.
               m_mainInvoker.BeginThreadInvoke(new Action<KindredData<DpiTimerValueData>>(UpdateTime),
                  (KindredData<DpiTimerValueData>)info.Data);
            }
         }
      }

      private void UpdateTime(KindredData<DpiTimerValueData> lastRead)
      {
         textBoxCurrentDeviceTime.Text = DpiTimerValueData.GetFormattedString(DpiTimerType.SystemTime, lastRead.Value_Data);
      }

      private void MatchToPCTime_Click(object sender, EventArgs e)
      {
         // The system timer runs in UTC; the time zone gives the local time on the drive.
         DateTime now = DateTime.UtcNow;
         // Fields go smallest first: 13:05:09.250 UTC is passed as 250, 9, 5, 13, then day, month
         // and year.
         var timerValueData = new DpiTimerValueData(DpiTimerType.SystemTime,
            now.Millisecond, now.Second, now.Minute, now.Hour, now.Day, now.Month, now.Year);
         m_time.PredefinedTimer.TimerValue.BeginWrite(timerValueData, MessagePriority.NORMAL, m_time,
            WriteCallback<KindredData<DpiTimerValueData>>);
      }

      private void TimeZone_Click(object sender, EventArgs e)
      {
         DpiTimeZoneData customData = m_time.CustomTimeZoneData.LastRead.Value_Data;
         ushort listIndex = m_time.ActiveTimeZoneListIndex.LastRead.Value_Data;
         // The zones and the custom zone must have been read before they can be shown.
         if (customData == null || listIndex >= m_time.TimeZones.Count)
            return;

         // Disposing the form also disposes the select control it contains.
         using (var form = new Form())
         {
            var control = new DpiTimeZoneSelect(customData, m_time.TimeZones, listIndex);
            form.Text = "Time Zone Selection";
            form.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            form.ShowInTaskbar = false;
            form.StartPosition = FormStartPosition.CenterParent;
            // The dialog takes the size of the control.
            form.ClientSize = control.Size;
            form.Controls.Add(control);
            if (form.ShowDialog(this) != DialogResult.OK)
               return;

            ushort index;
            bool isCustom;
            control.GetSelection(out customData, out index, out isCustom);
            // The custom zone is sent only when it was chosen, and before the active zone ID.
            if (isCustom)
            {
               m_time.CustomTimeZoneData.BeginWrite(customData, MessagePriority.NORMAL, m_time,
                  WriteCallback<KindredData<DpiTimeZoneData>>);
            }
            // GetSelection gives the list position; the drive is written the zone's ID.
            m_time.ActiveTimeZoneID.BeginWrite(m_time.TimeZones[index].ID, MessagePriority.NORMAL, m_time,
               WriteCallback<KindredData<ushort>>);
         }
      }

      /// <summary>
      /// Successful writes show nothing. A failure is shown as a modal dialog on the UI thread
      /// through the captured invoker.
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
         base.Dispose(disposing);
         // m_updates is disposed only on an explicit Dispose, not from the finalizer.
         if (disposing && !ReferenceEquals(m_updates, null))
            m_updates.Dispose();
      }
   }
}

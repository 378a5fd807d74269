using System;
using System.Drawing;
using System.Windows.Forms;

namespace BRIROTO.GUI.Time.DpiTime
{
   /// <summary>
   /// Picks a new date and time for a drive timer. The control carries its own OK and Cancel
   /// buttons, which close the form that holds it with their DialogResult.
   /// </summary>
   public class DpiTimeValueSelect : UserControl
   {
      private DateTimePicker m_datePicker;
      private DateTimePicker m_timePicker;
      private Button m_okButton;
      private Button m_cancelButton;

      public DpiTimeValueSelect(DateTime timeValue)
      {
         // A value the pickers cannot hold (an unread timer gives DateTime.MinValue) starts at now.
         if (timeValue < DateTimePicker.MinimumDateTime || timeValue > DateTimePicker.MaximumDateTime)
            timeValue = DateTime.Now;

         m_datePicker = new DateTimePicker { Format = DateTimePickerFormat.Short, Value = timeValue,
            Location = new Point(3, 3), Width = 110 };
         m_timePicker = new DateTimePicker { Format = DateTimePickerFormat.Time, ShowUpDown = true, Value = timeValue,
            Location = new Point(119, 3), Width = 110 };
         m_okButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(73, 33) };
         m_cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(154, 33) };
         m_okButton.Click += Button_Click;
         m_cancelButton.Click += Button_Click;

         Controls.AddRange(new Control[] { m_datePicker, m_timePicker, m_okButton, m_cancelButton });
         Size = new Size(235, 62);
      }

      /// <summary>The date of the date picker with the time of day of the time picker.</summary>
      public DateTime NewDateTime
      {
         get { return m_datePicker.Value.Date + m_timePicker.Value.TimeOfDay; }
      }

      private void Button_Click(object sender, EventArgs e)
      {
         Form form = FindForm();
         if (form != null)
            form.DialogResult = ((Button)sender).DialogResult;
      }
   }
}

/*
 * A Windows Forms control for picking a time zone from a list or editing a custom standard and
 * daylight rule. The constructor sets the spin ranges, loads the given custom data into the
 * fields, fills the list with display names, selects the given index and then enables or disables
 * the custom panel. Each later selection change runs the same check, so the custom fields can be
 * edited only while the selected entry's ID is 65535. GetSelection reads every field back into a
 * new DpiTimeZoneData, together with the list's selected index and the custom flag.
 */
namespace BRIROTO.GUI.Time.DpiTime
{
	using BRIROTO.StdDrive.DPI.Time;
	using System;
	using System.Collections.ObjectModel;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;

	public class DpiTimeZoneSelect : UserControl
	{
		/// <summary>
		/// The order of timeZones must match the combo items, because m_timeZoneArray is later
		/// indexed by the combo's SelectedIndex. Every element must be a DpiTimeZone, or the cast
		/// below throws InvalidCastException.
		/// </summary>
		public DpiTimeZoneSelect(DpiTimeZoneData customTimeZone, ReadOnlyCollection<IDpiTimeZone> timeZones, ushort activeTimeZoneIndex)
		{
			InitializeComponent();
			
			// Local reference to avoid two levels of indirection.
			m_timeZoneArray = timeZones;

			// Bias limits
			m_ctrlStdBiasSpinButton.Minimum = -1000;
			// These limits must be set before the Value assignments below, because NumericUpDown
			// throws ArgumentOutOfRangeException for a Value outside Minimum..Maximum.
			m_ctrlStdBiasSpinButton.Maximum = 1000;
			// Week is 1 to 5
			m_ctrlStdWeekSpinButton.Minimum = 1;
			m_ctrlStdWeekSpinButton.Maximum = 5;
			// Hour is 0 t0 23
			m_ctrlStdHourSpinButton.Minimum = 0;
			m_ctrlStdHourSpinButton.Maximum = 23;
			// Minute is 0 to 59
			m_ctrlStdMinuteSpinButton.Minimum = 0;
			m_ctrlStdMinuteSpinButton.Maximum = 59;
			// Second is 0 to 59
			m_ctrlStdSecondSpinButton.Minimum = 0;
			m_ctrlStdSecondSpinButton.Maximum = 59;

			// Bias limits
			m_ctrlDstBiasSpinButton.Minimum = -1000;
			m_ctrlDstBiasSpinButton.Maximum = 1000;
			// Week is 1 to 5
			m_ctrlDstWeekSpinButton.Minimum = 1;
			m_ctrlDstWeekSpinButton.Maximum = 5;
			// Hour is 0 t0 23
			m_ctrlDstHourSpinButton.Minimum = 0;
			m_ctrlDstHourSpinButton.Maximum = 23;
			// Minute is 0 to 59
			m_ctrlDstMinuteSpinButton.Minimum = 0;
			m_ctrlDstMinuteSpinButton.Maximum = 59;
			// Second is 0 to 59
			m_ctrlDstSecondSpinButton.Minimum = 0;
			m_ctrlDstSecondSpinButton.Maximum = 59;

			// Initialize the UI
			m_ctrlStdBiasSpinButton.Value = customTimeZone.StandardBias;
			// Month and day-of-week are used unclamped as list positions. The month lists hold 13
			// items and the day lists hold 7, so any value past those bounds throws
			// ArgumentOutOfRangeException.
			m_ctrlStdMonthComboBox.SelectedIndex = customTimeZone.StandardMonth;
			m_ctrlStdDayOfWeekComboBox.SelectedIndex = customTimeZone.StandardDayOfWeek;
			// Each value is clamped into its spin range before it is assigned. For example, week
			// 0 becomes 1 and 7 becomes 5.
			m_ctrlStdWeekSpinButton.Value = customTimeZone.StandardWeek >= 1 ? (customTimeZone.StandardWeek > 5 ? 5 : customTimeZone.StandardWeek) : 1;
			m_ctrlStdHourSpinButton.Value = customTimeZone.StandardHour >= 0 ? (customTimeZone.StandardHour > 23 ? 23 : customTimeZone.StandardHour) : 0;
			m_ctrlStdMinuteSpinButton.Value = customTimeZone.StandardMinute >= 0 ? (customTimeZone.StandardMinute > 59 ? 59 : customTimeZone.StandardMinute) : 0;
			m_ctrlStdSecondSpinButton.Value = customTimeZone.StandardSecond >= 0 ? (customTimeZone.StandardSecond > 59 ? 59 : customTimeZone.StandardSecond) : 0;
			// Bias is not clamped, so a value outside -1000..1000 throws here.
			m_ctrlDstBiasSpinButton.Value = customTimeZone.DaylightBias;
			m_ctrlDstMonthComboBox.SelectedIndex = customTimeZone.DaylightMonth;
			m_ctrlDstDayOfWeekComboBox.SelectedIndex = customTimeZone.DaylightDayOfWeek;
			m_ctrlDstWeekSpinButton.Value = customTimeZone.DaylightWeek >= 1 ? (customTimeZone.DaylightWeek > 5 ? 5 : customTimeZone.DaylightWeek) : 1;
			m_ctrlDstHourSpinButton.Value = customTimeZone.DaylightHour >= 0 ? (customTimeZone.DaylightHour > 23 ? 23 : customTimeZone.DaylightHour) : 0;
			m_ctrlDstMinuteSpinButton.Value = customTimeZone.DaylightMinute >= 0 ? (customTimeZone.DaylightMinute > 59 ? 59 : customTimeZone.DaylightMinute) : 0;
			m_ctrlDstSecondSpinButton.Value = customTimeZone.DaylightSecond >= 0 ? (customTimeZone.DaylightSecond > 59 ? 59 : customTimeZone.DaylightSecond) : 0;

			// Populate the timezone combo box.
			foreach (IDpiTimeZone updzone in timeZones)
			{
				// The double cast goes through object, so it compiles for any element type and
				// fails only at run time.
				DpiTimeZone dzone = (DpiTimeZone)(object)updzone;
				m_ctrlTimeZoneCombo.Items.Add(dzone.DisplayName);
			}
			// The index must be below the number of zones. Assigning it raises
			// SelectedIndexChanged, which also runs the panel check.
			m_ctrlTimeZoneCombo.SelectedIndex = activeTimeZoneIndex;

			CheckEnableCustomTimeZone();
		}

		protected void CheckEnableCustomTimeZone()
		{
			// The -1 test runs first, so the collection is never indexed when nothing is selected.
			// For example, if the entry at index 2 has ID 65535, selecting index 2 enables the
			// panel.
			CustomPanel.Enabled = (m_ctrlTimeZoneCombo.SelectedIndex != -1 && m_timeZoneArray[(ushort)m_ctrlTimeZoneCombo.SelectedIndex].ID == 65535);
		}

		private void TimeZoneCombo_SelectedIndexChanged(object sender, EventArgs e)
		{
			CheckEnableCustomTimeZone();
		}

		public void GetSelection(out DpiTimeZoneData customData, out ushort activeTimeZoneID, out bool isCustomTimeZone)
		{
			// This is the combo position, not the entry's ID. With no selection, -1 cast to ushort
			// gives 65535.
			activeTimeZoneID = (ushort)m_ctrlTimeZoneCombo.SelectedIndex;
			// The fields are read even while the panel is disabled, so they then return what the
			// constructor loaded. In an unchecked context, a SelectedIndex of -1 becomes 255 when
			// cast to byte.
			customData = new DpiTimeZoneData((short)m_ctrlStdBiasSpinButton.Value,
				(byte)m_ctrlStdMonthComboBox.SelectedIndex,
				(byte)m_ctrlStdDayOfWeekComboBox.SelectedIndex,
				(byte)m_ctrlStdWeekSpinButton.Value,
				(byte)m_ctrlStdHourSpinButton.Value,
				(byte)m_ctrlStdMinuteSpinButton.Value,
				(byte)m_ctrlStdSecondSpinButton.Value,
				(short)m_ctrlDstBiasSpinButton.Value,
				(byte)m_ctrlDstMonthComboBox.SelectedIndex,
				(byte)m_ctrlDstDayOfWeekComboBox.SelectedIndex,
				(byte)m_ctrlDstWeekSpinButton.Value,
				(byte)m_ctrlDstHourSpinButton.Value,
				(byte)m_ctrlDstMinuteSpinButton.Value,
				(byte)m_ctrlDstSecondSpinButton.Value);
			// This is the same test that CheckEnableCustomTimeZone uses.
			isCustomTimeZone = (m_ctrlTimeZoneCombo.SelectedIndex != -1 && m_timeZoneArray[(ushort)m_ctrlTimeZoneCombo.SelectedIndex].ID == 65535);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary>
		/// The standard group sits inside the custom group box. That box, the daylight group and
		/// both bias spins are children of CustomPanel, so disabling CustomPanel disables all of
		/// them. The zone combo and both buttons sit outside the panel and stay enabled.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(DpiTimeZoneSelect));
			this.button1 = new System.Windows.Forms.Button();
			this.button2 = new System.Windows.Forms.Button();
			this.m_ctrlTimeZoneCombo = new System.Windows.Forms.ComboBox();
			this.m_ctrlDstWeekSpinButton = new System.Windows.Forms.NumericUpDown();
			this.m_ctrlDstDayOfWeekComboBox = new System.Windows.Forms.ComboBox();
			this.m_ctrlDstMonthComboBox = new System.Windows.Forms.ComboBox();
			this.m_ctrlDstBiasSpinButton = new System.Windows.Forms.NumericUpDown();
			this.m_ctrlStdBiasSpinButton = new System.Windows.Forms.NumericUpDown();
			this.m_ctrlDstHourSpinButton = new System.Windows.Forms.NumericUpDown();
			this.m_ctrlDstMinuteSpinButton = new System.Windows.Forms.NumericUpDown();
			this.m_ctrlDstSecondSpinButton = new System.Windows.Forms.NumericUpDown();
			this.m_ctrlStdSecondSpinButton = new System.Windows.Forms.NumericUpDown();
			this.m_ctrlStdMinuteSpinButton = new System.Windows.Forms.NumericUpDown();
			this.m_ctrlStdHourSpinButton = new System.Windows.Forms.NumericUpDown();
			this.m_ctrlStdMonthComboBox = new System.Windows.Forms.ComboBox();
			this.m_ctrlStdDayOfWeekComboBox = new System.Windows.Forms.ComboBox();
			this.m_ctrlStdWeekSpinButton = new System.Windows.Forms.NumericUpDown();
			this.m_ctrlCustomTimeZoneGroupBox = new System.Windows.Forms.GroupBox();
			this.label14 = new System.Windows.Forms.Label();
			this.m_ctrlStdGroupBox = new System.Windows.Forms.GroupBox();
			this.label9 = new System.Windows.Forms.Label();
			this.label10 = new System.Windows.Forms.Label();
			this.label8 = new System.Windows.Forms.Label();
			this.label11 = new System.Windows.Forms.Label();
			this.label12 = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.m_ctrlDstGroupBox = new System.Windows.Forms.GroupBox();
			this.label6 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.label13 = new System.Windows.Forms.Label();
			this.CustomPanel = new System.Windows.Forms.Panel();
			((System.ComponentModel.ISupportInitialize)(this.m_ctrlDstWeekSpinButton)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_ctrlDstBiasSpinButton)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_ctrlStdBiasSpinButton)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_ctrlDstHourSpinButton)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_ctrlDstMinuteSpinButton)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_ctrlDstSecondSpinButton)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_ctrlStdSecondSpinButton)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_ctrlStdMinuteSpinButton)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_ctrlStdHourSpinButton)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_ctrlStdWeekSpinButton)).BeginInit();
			this.m_ctrlCustomTimeZoneGroupBox.SuspendLayout();
			this.m_ctrlStdGroupBox.SuspendLayout();
			this.m_ctrlDstGroupBox.SuspendLayout();
			this.CustomPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// button1
			// 
			this.button1.BackColor = System.Drawing.SystemColors.Control;
			this.button1.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.button1.ForeColor = System.Drawing.SystemColors.ControlText;
			resources.ApplyResources(this.button1, "button1");
			this.button1.Name = "button1";
			this.button1.UseVisualStyleBackColor = false;
			// 
			// button2
			// 
			this.button2.BackColor = System.Drawing.SystemColors.Control;
			this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.button2.ForeColor = System.Drawing.SystemColors.ControlText;
			resources.ApplyResources(this.button2, "button2");
			this.button2.Name = "button2";
			this.button2.UseVisualStyleBackColor = false;
			// 
			// m_ctrlTimeZoneCombo
			// 
			this.m_ctrlTimeZoneCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_ctrlTimeZoneCombo.FormattingEnabled = true;
			resources.ApplyResources(this.m_ctrlTimeZoneCombo, "m_ctrlTimeZoneCombo");
			this.m_ctrlTimeZoneCombo.Name = "m_ctrlTimeZoneCombo";
			this.m_ctrlTimeZoneCombo.SelectedIndexChanged += new System.EventHandler(this.TimeZoneCombo_SelectedIndexChanged);
			// 
			// m_ctrlDstWeekSpinButton
			// 
			resources.ApplyResources(this.m_ctrlDstWeekSpinButton, "m_ctrlDstWeekSpinButton");
			this.m_ctrlDstWeekSpinButton.Name = "m_ctrlDstWeekSpinButton";
			// 
			// m_ctrlDstDayOfWeekComboBox
			// 
			this.m_ctrlDstDayOfWeekComboBox.FormattingEnabled = true;
			this.m_ctrlDstDayOfWeekComboBox.Items.AddRange(new object[] {
            resources.GetString("m_ctrlDstDayOfWeekComboBox.Items"),
            resources.GetString("m_ctrlDstDayOfWeekComboBox.Items1"),
            resources.GetString("m_ctrlDstDayOfWeekComboBox.Items2"),
            resources.GetString("m_ctrlDstDayOfWeekComboBox.Items3"),
            resources.GetString("m_ctrlDstDayOfWeekComboBox.Items4"),
            resources.GetString("m_ctrlDstDayOfWeekComboBox.Items5"),
            resources.GetString("m_ctrlDstDayOfWeekComboBox.Items6")});
			resources.ApplyResources(this.m_ctrlDstDayOfWeekComboBox, "m_ctrlDstDayOfWeekComboBox");
			this.m_ctrlDstDayOfWeekComboBox.Name = "m_ctrlDstDayOfWeekComboBox";
			// 
			// m_ctrlDstMonthComboBox
			// 
			this.m_ctrlDstMonthComboBox.Items.AddRange(new object[] {
            resources.GetString("m_ctrlDstMonthComboBox.Items"),
            resources.GetString("m_ctrlDstMonthComboBox.Items1"),
            resources.GetString("m_ctrlDstMonthComboBox.Items2"),
            resources.GetString("m_ctrlDstMonthComboBox.Items3"),
            resources.GetString("m_ctrlDstMonthComboBox.Items4"),
            resources.GetString("m_ctrlDstMonthComboBox.Items5"),
            resources.GetString("m_ctrlDstMonthComboBox.Items6"),
            resources.GetString("m_ctrlDstMonthComboBox.Items7"),
            resources.GetString("m_ctrlDstMonthComboBox.Items8"),
            resources.GetString("m_ctrlDstMonthComboBox.Items9"),
            resources.GetString("m_ctrlDstMonthComboBox.Items10"),
            resources.GetString("m_ctrlDstMonthComboBox.Items11"),
            resources.GetString("m_ctrlDstMonthComboBox.Items12")});
			resources.ApplyResources(this.m_ctrlDstMonthComboBox, "m_ctrlDstMonthComboBox");
			this.m_ctrlDstMonthComboBox.Name = "m_ctrlDstMonthComboBox";
			// 
			// m_ctrlDstBiasSpinButton
			// 
			resources.ApplyResources(this.m_ctrlDstBiasSpinButton, "m_ctrlDstBiasSpinButton");
			this.m_ctrlDstBiasSpinButton.Name = "m_ctrlDstBiasSpinButton";
			// 
			// m_ctrlStdBiasSpinButton
			// 
			resources.ApplyResources(this.m_ctrlStdBiasSpinButton, "m_ctrlStdBiasSpinButton");
			this.m_ctrlStdBiasSpinButton.Name = "m_ctrlStdBiasSpinButton";
			// 
			// m_ctrlDstHourSpinButton
			// 
			resources.ApplyResources(this.m_ctrlDstHourSpinButton, "m_ctrlDstHourSpinButton");
			this.m_ctrlDstHourSpinButton.Name = "m_ctrlDstHourSpinButton";
			// 
			// m_ctrlDstMinuteSpinButton
			// 
			resources.ApplyResources(this.m_ctrlDstMinuteSpinButton, "m_ctrlDstMinuteSpinButton");
			this.m_ctrlDstMinuteSpinButton.Name = "m_ctrlDstMinuteSpinButton";
			// 
			// m_ctrlDstSecondSpinButton
			// 
			resources.ApplyResources(this.m_ctrlDstSecondSpinButton, "m_ctrlDstSecondSpinButton");
			this.m_ctrlDstSecondSpinButton.Name = "m_ctrlDstSecondSpinButton";
			// 
			// m_ctrlStdSecondSpinButton
			// 
			resources.ApplyResources(this.m_ctrlStdSecondSpinButton, "m_ctrlStdSecondSpinButton");
			this.m_ctrlStdSecondSpinButton.Name = "m_ctrlStdSecondSpinButton";
			// 
			// m_ctrlStdMinuteSpinButton
			// 
			resources.ApplyResources(this.m_ctrlStdMinuteSpinButton, "m_ctrlStdMinuteSpinButton");
			this.m_ctrlStdMinuteSpinButton.Name = "m_ctrlStdMinuteSpinButton";
			// 
			// m_ctrlStdHourSpinButton
			// 
			resources.ApplyResources(this.m_ctrlStdHourSpinButton, "m_ctrlStdHourSpinButton");
			this.m_ctrlStdHourSpinButton.Name = "m_ctrlStdHourSpinButton";
			// 
			// m_ctrlStdMonthComboBox
			// 
			this.m_ctrlStdMonthComboBox.Items.AddRange(new object[] {
            resources.GetString("m_ctrlStdMonthComboBox.Items"),
            resources.GetString("m_ctrlStdMonthComboBox.Items1"),
            resources.GetString("m_ctrlStdMonthComboBox.Items2"),
            resources.GetString("m_ctrlStdMonthComboBox.Items3"),
            resources.GetString("m_ctrlStdMonthComboBox.Items4"),
            resources.GetString("m_ctrlStdMonthComboBox.Items5"),
            resources.GetString("m_ctrlStdMonthComboBox.Items6"),
            resources.GetString("m_ctrlStdMonthComboBox.Items7"),
            resources.GetString("m_ctrlStdMonthComboBox.Items8"),
            resources.GetString("m_ctrlStdMonthComboBox.Items9"),
            resources.GetString("m_ctrlStdMonthComboBox.Items10"),
            resources.GetString("m_ctrlStdMonthComboBox.Items11"),
            resources.GetString("m_ctrlStdMonthComboBox.Items12")});
			resources.ApplyResources(this.m_ctrlStdMonthComboBox, "m_ctrlStdMonthComboBox");
			this.m_ctrlStdMonthComboBox.Name = "m_ctrlStdMonthComboBox";
			// 
			// m_ctrlStdDayOfWeekComboBox
			// 
			this.m_ctrlStdDayOfWeekComboBox.Items.AddRange(new object[] {
            resources.GetString("m_ctrlStdDayOfWeekComboBox.Items"),
            resources.GetString("m_ctrlStdDayOfWeekComboBox.Items1"),
            resources.GetString("m_ctrlStdDayOfWeekComboBox.Items2"),
            resources.GetString("m_ctrlStdDayOfWeekComboBox.Items3"),
            resources.GetString("m_ctrlStdDayOfWeekComboBox.Items4"),
            resources.GetString("m_ctrlStdDayOfWeekComboBox.Items5"),
            resources.GetString("m_ctrlStdDayOfWeekComboBox.Items6")});
			resources.ApplyResources(this.m_ctrlStdDayOfWeekComboBox, "m_ctrlStdDayOfWeekComboBox");
			this.m_ctrlStdDayOfWeekComboBox.Name = "m_ctrlStdDayOfWeekComboBox";
			// 
			// m_ctrlStdWeekSpinButton
			// 
			resources.ApplyResources(this.m_ctrlStdWeekSpinButton, "m_ctrlStdWeekSpinButton");
			this.m_ctrlStdWeekSpinButton.Name = "m_ctrlStdWeekSpinButton";
			// 
			// m_ctrlCustomTimeZoneGroupBox
			// 
			this.m_ctrlCustomTimeZoneGroupBox.Controls.Add(this.label14);
			this.m_ctrlCustomTimeZoneGroupBox.Controls.Add(this.m_ctrlStdGroupBox);
			resources.ApplyResources(this.m_ctrlCustomTimeZoneGroupBox, "m_ctrlCustomTimeZoneGroupBox");
			this.m_ctrlCustomTimeZoneGroupBox.Name = "m_ctrlCustomTimeZoneGroupBox";
			this.m_ctrlCustomTimeZoneGroupBox.TabStop = false;
			// 
			// label14
			// 
			resources.ApplyResources(this.label14, "label14");
			this.label14.Name = "label14";
			// 
			// m_ctrlStdGroupBox
			// 
			this.m_ctrlStdGroupBox.Controls.Add(this.m_ctrlStdHourSpinButton);
			this.m_ctrlStdGroupBox.Controls.Add(this.label9);
			this.m_ctrlStdGroupBox.Controls.Add(this.m_ctrlStdSecondSpinButton);
			this.m_ctrlStdGroupBox.Controls.Add(this.m_ctrlStdMinuteSpinButton);
			this.m_ctrlStdGroupBox.Controls.Add(this.label10);
			this.m_ctrlStdGroupBox.Controls.Add(this.label8);
			this.m_ctrlStdGroupBox.Controls.Add(this.m_ctrlStdMonthComboBox);
			this.m_ctrlStdGroupBox.Controls.Add(this.label11);
			this.m_ctrlStdGroupBox.Controls.Add(this.m_ctrlStdDayOfWeekComboBox);
			this.m_ctrlStdGroupBox.Controls.Add(this.m_ctrlStdWeekSpinButton);
			this.m_ctrlStdGroupBox.Controls.Add(this.label12);
			this.m_ctrlStdGroupBox.Controls.Add(this.label7);
			resources.ApplyResources(this.m_ctrlStdGroupBox, "m_ctrlStdGroupBox");
			this.m_ctrlStdGroupBox.Name = "m_ctrlStdGroupBox";
			this.m_ctrlStdGroupBox.TabStop = false;
			// 
			// label9
			// 
			resources.ApplyResources(this.label9, "label9");
			this.label9.Name = "label9";
			// 
			// label10
			// 
			resources.ApplyResources(this.label10, "label10");
			this.label10.Name = "label10";
			// 
			// label8
			// 
			resources.ApplyResources(this.label8, "label8");
			this.label8.Name = "label8";
			// 
			// label11
			// 
			resources.ApplyResources(this.label11, "label11");
			this.label11.Name = "label11";
			// 
			// label12
			// 
			resources.ApplyResources(this.label12, "label12");
			this.label12.Name = "label12";
			// 
			// label7
			// 
			resources.ApplyResources(this.label7, "label7");
			this.label7.Name = "label7";
			// 
			// m_ctrlDstGroupBox
			// 
			this.m_ctrlDstGroupBox.Controls.Add(this.label6);
			this.m_ctrlDstGroupBox.Controls.Add(this.m_ctrlDstMinuteSpinButton);
			this.m_ctrlDstGroupBox.Controls.Add(this.label5);
			this.m_ctrlDstGroupBox.Controls.Add(this.label3);
			this.m_ctrlDstGroupBox.Controls.Add(this.label4);
			this.m_ctrlDstGroupBox.Controls.Add(this.label2);
			this.m_ctrlDstGroupBox.Controls.Add(this.m_ctrlDstWeekSpinButton);
			this.m_ctrlDstGroupBox.Controls.Add(this.label1);
			this.m_ctrlDstGroupBox.Controls.Add(this.m_ctrlDstSecondSpinButton);
			this.m_ctrlDstGroupBox.Controls.Add(this.m_ctrlDstMonthComboBox);
			this.m_ctrlDstGroupBox.Controls.Add(this.m_ctrlDstDayOfWeekComboBox);
			this.m_ctrlDstGroupBox.Controls.Add(this.m_ctrlDstHourSpinButton);
			resources.ApplyResources(this.m_ctrlDstGroupBox, "m_ctrlDstGroupBox");
			this.m_ctrlDstGroupBox.Name = "m_ctrlDstGroupBox";
			this.m_ctrlDstGroupBox.TabStop = false;
			// 
			// label6
			// 
			resources.ApplyResources(this.label6, "label6");
			this.label6.Name = "label6";
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// label13
			// 
			resources.ApplyResources(this.label13, "label13");
			this.label13.Name = "label13";
			// 
			// CustomPanel
			// 
			this.CustomPanel.Controls.Add(this.label13);
			this.CustomPanel.Controls.Add(this.m_ctrlDstGroupBox);
			this.CustomPanel.Controls.Add(this.m_ctrlDstBiasSpinButton);
			this.CustomPanel.Controls.Add(this.m_ctrlStdBiasSpinButton);
			this.CustomPanel.Controls.Add(this.m_ctrlCustomTimeZoneGroupBox);
			resources.ApplyResources(this.CustomPanel, "CustomPanel");
			this.CustomPanel.Name = "CustomPanel";
			// 
			// DpiTimeZoneSelect
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.Controls.Add(this.m_ctrlTimeZoneCombo);
			this.Controls.Add(this.button2);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.CustomPanel);
			this.Name = "DpiTimeZoneSelect";
			resources.ApplyResources(this, "$this");
			((System.ComponentModel.ISupportInitialize)(this.m_ctrlDstWeekSpinButton)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_ctrlDstBiasSpinButton)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_ctrlStdBiasSpinButton)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_ctrlDstHourSpinButton)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_ctrlDstMinuteSpinButton)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_ctrlDstSecondSpinButton)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_ctrlStdSecondSpinButton)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_ctrlStdMinuteSpinButton)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_ctrlStdHourSpinButton)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_ctrlStdWeekSpinButton)).EndInit();
			this.m_ctrlCustomTimeZoneGroupBox.ResumeLayout(false);
			this.m_ctrlStdGroupBox.ResumeLayout(false);
			this.m_ctrlDstGroupBox.ResumeLayout(false);
			this.CustomPanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Indexed by the combo's SelectedIndex, so it stays parallel to the combo items.
		/// </summary>
		private ReadOnlyCollection<IDpiTimeZone> m_timeZoneArray;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Button button2;
		private System.Windows.Forms.ComboBox m_ctrlTimeZoneCombo;
		private System.Windows.Forms.NumericUpDown m_ctrlDstWeekSpinButton;
		private System.Windows.Forms.ComboBox m_ctrlDstDayOfWeekComboBox;
		private System.Windows.Forms.ComboBox m_ctrlDstMonthComboBox;
		private System.Windows.Forms.NumericUpDown m_ctrlDstBiasSpinButton;
		private System.Windows.Forms.NumericUpDown m_ctrlStdBiasSpinButton;
		private System.Windows.Forms.NumericUpDown m_ctrlDstHourSpinButton;
		private System.Windows.Forms.NumericUpDown m_ctrlDstMinuteSpinButton;
		private System.Windows.Forms.NumericUpDown m_ctrlDstSecondSpinButton;
		private System.Windows.Forms.NumericUpDown m_ctrlStdSecondSpinButton;
		private System.Windows.Forms.NumericUpDown m_ctrlStdMinuteSpinButton;
		private System.Windows.Forms.NumericUpDown m_ctrlStdHourSpinButton;
		private System.Windows.Forms.ComboBox m_ctrlStdMonthComboBox;
		private System.Windows.Forms.ComboBox m_ctrlStdDayOfWeekComboBox;
		private System.Windows.Forms.NumericUpDown m_ctrlStdWeekSpinButton;
		private System.Windows.Forms.GroupBox m_ctrlCustomTimeZoneGroupBox;
		private System.Windows.Forms.GroupBox m_ctrlStdGroupBox;
		private System.Windows.Forms.GroupBox m_ctrlDstGroupBox;
		private System.Windows.Forms.Label label13;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.Label label12;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label14;
		/// <summary>
		/// CheckEnableCustomTimeZone sets Enabled on this panel, which turns every custom field on
		/// or off at once.
		/// </summary>
		private System.Windows.Forms.Panel CustomPanel;
	}
}

/*
 * Builds the configuration page for one channel of a four-channel temperature input module and
 * keeps its controls in step with a shared configuration byte array. Each channel owns a four-byte
 * config word at ChannelID * 4 and a two-byte cable-resistance value at ChannelID * 2 + 48. The
 * byte-level properties read and write bit fields inside those bytes and report every write
 * through OnIsDirtyChanged. UpdateUIElements copies the stored values into the controls, and the
 * change handlers write user choices back through the same properties. Sensor, filter update time,
 * frequency and 50/60 Hz rejection are linked through two lookup tables, so changing one rebuilds
 * the lists of the others. The sensor choice also decides which of the units, wiring and cable
 * controls stay enabled.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
namespace SELDALOR.Expansion.IRT4
{
	using SELDALOR.DataAccessor;
	using SELDALOR.IOFramework;
	using SELDALOR.Logger;
	using TorvaZa.ConnectedComponentsWorkbench.Utilities;
	public class IRT4CH : SELDALOR.IOFramework.ConfigPageBase
	{
		/// <summary>
		/// Sensor codes for which CanRTDEnabled is false, which also disables the wiring and cable
		/// controls. By sensorRangeValue these are the 0 to 100 mV entry and every thermocouple
		/// entry.
		/// </summary>
		private List<byte> UnsupportedSensorForRTDAndFilter4 = new List<byte>
		{
			112,
			128,
			136,
			144,
			152,
			160,
			168,
			176,
			184,
			192,
			200
		};
		/// <summary>
		/// Sensor codes for which CanTempUnitEnabled is false. By sensorRangeValue they are the 0
		/// to 100 mV and 0 to 500 ohm entries, whose unit is then forced back to degrees C.
		/// </summary>
		private List<byte> UnsupportedSensorForTempUnit = new List<byte>
		{
			112,
			80
		};
		private List<byte> UnsupportedSensorForFilter8 = new List<byte>
		{
			128,
			184,
			192
		};
		/// <summary>
		/// Frequencies in Hz shown in the frequency label, indexed by the second entry of each
		/// filterDict row. For example, filter code 128 has frequency index 7, which gives 4.7.
		/// </summary>
		private List<float> filterFrequenceyFloatValueList = new List<float>
		{
			114f,
			60f,
			30f,
			14f,
			12f,
			9.4f,
			8f,
			4.7f,
			4f,
			3f,
			2.4f,
			2f,
			1.5f,
			1f
		};
		/// <summary>
		/// Update times in milliseconds listed in cmbFilterUpdateTime, indexed by the first entry
		/// of each filterDict row. Filter code 16 has index 0 (4 ms) and code 240 has index 13 (480
		/// ms).
		/// </summary>
		private List<float> filterUpdateTimeRangeValueList = new List<float>
		{
			4f,
			8f,
			16f,
			32f,
			40f,
			48f,
			60f,
			101f,
			120f,
			160f,
			200f,
			240f,
			320f,
			480f
		};
		public const string Page0IDStr = "B7383479-D099-4451-8E17-062D64936119";
		public const string Page1IDStr = "89D647E4-D8FC-40E8-8DFB-A70D9A3A946E";
		public const string Page2IDStr = "275049C9-7A0C-4A6D-BBDC-633CBCEFB9F2";
		public const string Page3IDStr = "75FDA9F5-0B19-42E1-942B-EF2EEF464BC9";
		/// <summary>
		/// Masks within the channel's config word. Byte 0 holds the sensor in its top five bits.
		/// Byte 1 holds the enable flag in bit 7, the unit in bit 4 and the wiring in bits 0-1.
		/// Byte 2 holds the filter in its high nibble and the data format in its low nibble. Byte 3
		/// holds the open-circuit response in bits 0-1.
		/// </summary>
		public const byte ChannelEanbleMask = 128;
		public const byte DataFormatMask = 15;
		public const byte UnitMask = 16;
		public const byte OpenCircuitResponseMask = 3;
		public const byte RTDWiringTypeMask = 3;
		public const byte FilterMask = 240;
		public const byte SensorMask = 248;
		/// <summary>
		/// Cable resistance is stored as a whole number of hundredths of an ohm. These two
		/// constants convert between that raw ushort and the decimal shown in the NumericUpDown.
		/// </summary>
		private const ushort IncreaseConvertUnit = 100;
		private const double DecreaseConvertUnit = 0.01;
		private IContainer components;
		private CheckBox chbEnableChannel;
		private Label lblDataFormat;
		private ComboBox cmbDataFormat;
		private Label lblUnits;
		private ComboBox cmbUnit;
		private Label lblOpenCircuitResponse;
		private ComboBox cmbOpenCircuitResponse;
		private Label lblRTDWiringType;
		private ComboBox cmbRTDWiringType;
		private Label lblFilterUpdateTime;
		private ComboBox cmbFilterUpdateTime;
		private Label lblFilterUpdateTimeUnit;
		private Label lblFilterFrequence;
		private Label lblSensor;
		private ComboBox cmbSensor;
		private Label lblReject5060Hz;
		private ComboBox cmbReject5060Hz;
		private Button restoreBtn;
		private Label lblFilterFrequenceyUnit;
		private Label lblRTDCableOhm;
		private NumericUpDown numUDRTDCableOhmValue;
		private Label lblRTDCableUnit;
		private Label lblFilterFrequencyValue;
		private TableLayoutPanel topLayoutPnl;
		/// <summary>
		/// Maps a filter code (the high nibble of config byte 2) to a three-entry row: update-time
		/// index, frequency index and 50/60 Hz rejection index.
		/// </summary>
		private IDictionary<byte, int[]> filterDict;
		/// <summary>
		/// Maps a sensor code to the filter codes that sensor permits. It drives both the
		/// update-time list for a given sensor and the sensor list for a given filter.
		/// </summary>
		private IDictionary<byte, byte[]> sensorAndFilterUpdateDict;
		/// <summary>
		/// Dropdown positions of the 2-wire RTD item and the degrees C item, both 0. The reset
		/// methods use them to force those controls back.
		/// </summary>
		private int RTD2WireTypeIndex;
		private int TemperatureUnitCIndex;
		/// <summary>
		/// Dropdown contents keyed by display position. Each ComboBoxItem carries the code written
		/// into the config bits, or, for update time, frequency and rejection, a table index.
		/// </summary>
		protected SortedList<int, ComboBoxItem> dataFormatRangeValue;
		protected SortedList<int, ComboBoxItem> unitsRangeValue;
		protected SortedList<int, ComboBoxItem> openCircuitResRangeValue;
		protected SortedList<int, ComboBoxItem> rtdWirtingTypeRangeValue;
		protected SortedList<int, ComboBoxItem> filterUpdateTimeRangeValue;
		protected SortedList<int, ComboBoxItem> filterFrequenceyRangeValue;
		protected SortedList<int, ComboBoxItem> sensorRangeValue;
		protected SortedList<int, ComboBoxItem> reject5060HzRangeValue;
		/// <summary>
		/// Channel number 0 to 3 passed in by the owner; every offset property is derived from it.
		/// </summary>
		protected byte ChannelID;
		/// <summary>
		/// Releases the container's components before the base control is disposed.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}
		/// <summary>
		/// Lays out a 7-column, 6-row table of label and control pairs, with the enable check box
		/// above it. The decimal int arrays carry scale 2 in their flags word, so the cable field
		/// steps by 0.01 and tops out at 655.35. That maximum equals the largest raw ushort, 65535
		/// hundredths.
		/// </summary>
		private void InitializeComponent()
		{
			this.chbEnableChannel = new CheckBox();
			this.lblDataFormat = new Label();
			this.cmbDataFormat = new ComboBox();
			this.lblUnits = new Label();
			this.cmbUnit = new ComboBox();
			this.lblOpenCircuitResponse = new Label();
			this.cmbOpenCircuitResponse = new ComboBox();
			this.lblRTDWiringType = new Label();
			this.cmbRTDWiringType = new ComboBox();
			this.lblFilterUpdateTime = new Label();
			this.cmbFilterUpdateTime = new ComboBox();
			this.lblFilterUpdateTimeUnit = new Label();
			this.lblFilterFrequence = new Label();
			this.lblSensor = new Label();
			this.cmbSensor = new ComboBox();
			this.lblReject5060Hz = new Label();
			this.cmbReject5060Hz = new ComboBox();
			this.restoreBtn = new Button();
			this.lblFilterFrequenceyUnit = new Label();
			this.lblRTDCableOhm = new Label();
			this.numUDRTDCableOhmValue = new NumericUpDown();
			this.lblRTDCableUnit = new Label();
			this.lblFilterFrequencyValue = new Label();
			this.topLayoutPnl = new TableLayoutPanel();
			this.numUDRTDCableOhmValue.BeginInit();
			this.topLayoutPnl.SuspendLayout();
			base.SuspendLayout();
			this.chbEnableChannel.AutoSize = true;
			this.chbEnableChannel.Location = new Point(10, 10);
			this.chbEnableChannel.Name = "chbEnableChannel";
			this.chbEnableChannel.Size = new Size(101, 17);
			this.chbEnableChannel.TabIndex = 1;
			this.chbEnableChannel.Text = "Enable Channel";
			this.chbEnableChannel.UseVisualStyleBackColor = true;
			this.chbEnableChannel.CheckedChanged += new EventHandler(this.chbEnableChannel_CheckedChanged);
			this.lblDataFormat.Anchor = AnchorStyles.Left;
			this.lblDataFormat.AutoSize = true;
			this.lblDataFormat.Location = new Point(3, 173);
			this.lblDataFormat.Name = "lblDataFormat";
			this.lblDataFormat.Size = new Size(71, 13);
			this.lblDataFormat.TabIndex = 2;
			this.lblDataFormat.Text = "Data  Format:";
			this.lblDataFormat.TextAlign = ContentAlignment.MiddleLeft;
			this.cmbDataFormat.Anchor = AnchorStyles.Left;
			this.cmbDataFormat.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cmbDataFormat.FormattingEnabled = true;
			this.cmbDataFormat.Location = new Point(99, 169);
			this.cmbDataFormat.Name = "cmbDataFormat";
			this.cmbDataFormat.Size = new Size(188, 21);
			this.cmbDataFormat.TabIndex = 3;
			this.cmbDataFormat.SelectedIndexChanged += new EventHandler(this.cmbDataFormat_SelectedIndexChanged);
			this.lblUnits.Anchor = AnchorStyles.Left;
			this.lblUnits.AutoSize = true;
			this.lblUnits.Location = new Point(3, 53);
			this.lblUnits.Name = "lblUnits";
			this.lblUnits.Size = new Size(34, 13);
			this.lblUnits.TabIndex = 4;
			this.lblUnits.Text = "Units:";
			this.lblUnits.TextAlign = ContentAlignment.MiddleLeft;
			this.cmbUnit.Anchor = AnchorStyles.Left;
			this.cmbUnit.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cmbUnit.FormattingEnabled = true;
			this.cmbUnit.Location = new Point(99, 49);
			this.cmbUnit.Name = "cmbUnit";
			this.cmbUnit.Size = new Size(188, 21);
			this.cmbUnit.TabIndex = 5;
			this.cmbUnit.SelectedIndexChanged += new EventHandler(this.cmbUnit_SelectedIndexChanged);
			this.lblOpenCircuitResponse.Anchor = AnchorStyles.Left;
			this.lblOpenCircuitResponse.Location = new Point(336, 126);
			this.lblOpenCircuitResponse.Name = "lblOpenCircuitResponse";
			this.lblOpenCircuitResponse.Size = new Size(96, 27);
			this.lblOpenCircuitResponse.TabIndex = 6;
			this.lblOpenCircuitResponse.Text = "Open Circuit Response:";
			this.lblOpenCircuitResponse.TextAlign = ContentAlignment.MiddleLeft;
			this.cmbOpenCircuitResponse.Anchor = AnchorStyles.Left;
			this.cmbOpenCircuitResponse.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cmbOpenCircuitResponse.FormattingEnabled = true;
			this.cmbOpenCircuitResponse.Location = new Point(444, 129);
			this.cmbOpenCircuitResponse.Name = "cmbOpenCircuitResponse";
			this.cmbOpenCircuitResponse.Size = new Size(155, 21);
			this.cmbOpenCircuitResponse.TabIndex = 7;
			this.cmbOpenCircuitResponse.SelectedIndexChanged += new EventHandler(this.cmbOpenCircuitResponse_SelectedIndexChanged);
			this.lblRTDWiringType.Anchor = AnchorStyles.Left;
			this.lblRTDWiringType.Location = new Point(3, 80);
			this.lblRTDWiringType.Name = "lblRTDWiringType";
			this.lblRTDWiringType.Size = new Size(90, 39);
			this.lblRTDWiringType.TabIndex = 8;
			this.lblRTDWiringType.Text = "RTD Wiring Type:";
			this.lblRTDWiringType.TextAlign = ContentAlignment.MiddleLeft;
			this.cmbRTDWiringType.Anchor = AnchorStyles.Left;
			this.cmbRTDWiringType.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cmbRTDWiringType.FormattingEnabled = true;
			this.cmbRTDWiringType.Location = new Point(99, 89);
			this.cmbRTDWiringType.Name = "cmbRTDWiringType";
			this.cmbRTDWiringType.Size = new Size(188, 21);
			this.cmbRTDWiringType.TabIndex = 9;
			this.cmbRTDWiringType.SelectedIndexChanged += new EventHandler(this.cmbRTDWiringType_SelectedIndexChanged);
			this.lblFilterUpdateTime.Anchor = AnchorStyles.Left;
			this.lblFilterUpdateTime.Location = new Point(336, 0);
			this.lblFilterUpdateTime.Name = "lblFilterUpdateTime";
			this.lblFilterUpdateTime.Size = new Size(96, 40);
			this.lblFilterUpdateTime.TabIndex = 10;
			this.lblFilterUpdateTime.Text = "Filter Update Time:";
			this.lblFilterUpdateTime.TextAlign = ContentAlignment.MiddleLeft;
			this.cmbFilterUpdateTime.Anchor = AnchorStyles.Left;
			this.cmbFilterUpdateTime.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cmbFilterUpdateTime.FormattingEnabled = true;
			this.cmbFilterUpdateTime.Location = new Point(444, 9);
			this.cmbFilterUpdateTime.Name = "cmbFilterUpdateTime";
			this.cmbFilterUpdateTime.Size = new Size(155, 21);
			this.cmbFilterUpdateTime.TabIndex = 11;
			this.cmbFilterUpdateTime.SelectedIndexChanged += new EventHandler(this.cmbFilterUpdateTime_SelectedIndexChanged);
			this.lblFilterUpdateTimeUnit.Anchor = AnchorStyles.Left;
			this.lblFilterUpdateTimeUnit.AutoSize = true;
			this.lblFilterUpdateTimeUnit.Location = new Point(605, 13);
			this.lblFilterUpdateTimeUnit.Name = "lblFilterUpdateTimeUnit";
			this.lblFilterUpdateTimeUnit.Size = new Size(20, 13);
			this.lblFilterUpdateTimeUnit.TabIndex = 12;
			this.lblFilterUpdateTimeUnit.Text = "ms";
			this.lblFilterFrequence.Anchor = AnchorStyles.Left;
			this.lblFilterFrequence.Location = new Point(336, 41);
			this.lblFilterFrequence.Name = "lblFilterFrequence";
			this.lblFilterFrequence.Size = new Size(96, 38);
			this.lblFilterFrequence.TabIndex = 13;
			this.lblFilterFrequence.Text = "Filter Frequency (-3db):";
			this.lblFilterFrequence.TextAlign = ContentAlignment.MiddleLeft;
			this.lblSensor.Anchor = AnchorStyles.Left;
			this.lblSensor.AutoSize = true;
			this.lblSensor.Location = new Point(3, 13);
			this.lblSensor.Name = "lblSensor";
			this.lblSensor.Size = new Size(70, 13);
			this.lblSensor.TabIndex = 15;
			this.lblSensor.Text = "Sensor Type:";
			this.lblSensor.TextAlign = ContentAlignment.MiddleLeft;
			this.cmbSensor.Anchor = AnchorStyles.Left;
			this.cmbSensor.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cmbSensor.FormattingEnabled = true;
			this.cmbSensor.Location = new Point(99, 9);
			this.cmbSensor.Name = "cmbSensor";
			this.cmbSensor.Size = new Size(188, 21);
			this.cmbSensor.TabIndex = 16;
			this.cmbSensor.SelectedIndexChanged += new EventHandler(this.cmbSensor_SelectedIndexChanged);
			this.lblReject5060Hz.Anchor = AnchorStyles.Left;
			this.lblReject5060Hz.Location = new Point(336, 80);
			this.lblReject5060Hz.Name = "lblReject5060Hz";
			this.lblReject5060Hz.Size = new Size(102, 40);
			this.lblReject5060Hz.TabIndex = 17;
			this.lblReject5060Hz.Text = "50/60 Hz Noise Rejection:";
			this.lblReject5060Hz.TextAlign = ContentAlignment.MiddleLeft;
			this.cmbReject5060Hz.Anchor = AnchorStyles.Left;
			this.cmbReject5060Hz.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cmbReject5060Hz.FormattingEnabled = true;
			this.cmbReject5060Hz.Location = new Point(444, 89);
			this.cmbReject5060Hz.Name = "cmbReject5060Hz";
			this.cmbReject5060Hz.Size = new Size(155, 21);
			this.cmbReject5060Hz.TabIndex = 18;
			this.cmbReject5060Hz.SelectedIndexChanged += new EventHandler(this.cmbReject5060Hz_SelectedIndexChanged);
			this.restoreBtn.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
			this.restoreBtn.AutoSize = true;
			this.topLayoutPnl.SetColumnSpan(this.restoreBtn, 2);
			this.restoreBtn.Location = new Point(477, 203);
			this.restoreBtn.Name = "restoreBtn";
			this.restoreBtn.Size = new Size(122, 29);
			this.restoreBtn.TabIndex = 19;
			this.restoreBtn.Text = "Restore Defaults";
			this.restoreBtn.UseVisualStyleBackColor = true;
			this.restoreBtn.Click += new EventHandler(this.restoreBtn_Click);
			this.lblFilterFrequenceyUnit.Anchor = AnchorStyles.Left;
			this.lblFilterFrequenceyUnit.AutoSize = true;
			this.lblFilterFrequenceyUnit.Location = new Point(605, 53);
			this.lblFilterFrequenceyUnit.Name = "lblFilterFrequenceyUnit";
			this.lblFilterFrequenceyUnit.Size = new Size(20, 13);
			this.lblFilterFrequenceyUnit.TabIndex = 20;
			this.lblFilterFrequenceyUnit.Text = "Hz";
			this.lblRTDCableOhm.Anchor = AnchorStyles.Left;
			this.lblRTDCableOhm.Location = new Point(3, 120);
			this.lblRTDCableOhm.Name = "lblRTDCableOhm";
			this.lblRTDCableOhm.Size = new Size(90, 39);
			this.lblRTDCableOhm.TabIndex = 22;
			this.lblRTDCableOhm.Text = "RTD 2-Wire Cable Resistance:";
			this.lblRTDCableOhm.TextAlign = ContentAlignment.MiddleLeft;
			this.numUDRTDCableOhmValue.Anchor = AnchorStyles.Left;
			this.numUDRTDCableOhmValue.DecimalPlaces = 2;
			this.numUDRTDCableOhmValue.Increment = new decimal(new int[]
			{
				1,
				0,
				0,
				131072
			});
			this.numUDRTDCableOhmValue.Location = new Point(99, 130);
			this.numUDRTDCableOhmValue.Maximum = new decimal(new int[]
			{
				65535,
				0,
				0,
				131072
			});
			this.numUDRTDCableOhmValue.Name = "numUDRTDCableOhmValue";
			this.numUDRTDCableOhmValue.Size = new Size(188, 20);
			this.numUDRTDCableOhmValue.TabIndex = 23;
			this.numUDRTDCableOhmValue.TextAlign = HorizontalAlignment.Right;
			this.numUDRTDCableOhmValue.ValueChanged += new EventHandler(this.numUDRTDCableOhmValue_ValueChanged);
			this.lblRTDCableUnit.Anchor = AnchorStyles.Left;
			this.lblRTDCableUnit.AutoSize = true;
			this.lblRTDCableUnit.Location = new Point(293, 133);
			this.lblRTDCableUnit.Margin = new Padding(3, 0, 13, 0);
			this.lblRTDCableUnit.Name = "lblRTDCableUnit";
			this.lblRTDCableUnit.Size = new Size(27, 13);
			this.lblRTDCableUnit.TabIndex = 24;
			this.lblRTDCableUnit.Text = "ohm";
			this.lblFilterFrequencyValue.Anchor = AnchorStyles.Left;
			this.lblFilterFrequencyValue.Location = new Point(444, 48);
			this.lblFilterFrequencyValue.Name = "lblFilterFrequencyValue";
			this.lblFilterFrequencyValue.Size = new Size(100, 23);
			this.lblFilterFrequencyValue.TabIndex = 0;
			this.lblFilterFrequencyValue.TextAlign = ContentAlignment.MiddleLeft;
			this.topLayoutPnl.ColumnCount = 7;
			this.topLayoutPnl.ColumnStyles.Add(new ColumnStyle());
			this.topLayoutPnl.ColumnStyles.Add(new ColumnStyle());
			this.topLayoutPnl.ColumnStyles.Add(new ColumnStyle());
			this.topLayoutPnl.ColumnStyles.Add(new ColumnStyle());
			this.topLayoutPnl.ColumnStyles.Add(new ColumnStyle());
			this.topLayoutPnl.ColumnStyles.Add(new ColumnStyle());
			this.topLayoutPnl.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 37f));
			this.topLayoutPnl.Controls.Add(this.lblSensor, 0, 0);
			this.topLayoutPnl.Controls.Add(this.restoreBtn, 3, 5);
			this.topLayoutPnl.Controls.Add(this.lblFilterFrequenceyUnit, 5, 1);
			this.topLayoutPnl.Controls.Add(this.cmbOpenCircuitResponse, 4, 3);
			this.topLayoutPnl.Controls.Add(this.cmbReject5060Hz, 4, 2);
			this.topLayoutPnl.Controls.Add(this.lblOpenCircuitResponse, 3, 3);
			this.topLayoutPnl.Controls.Add(this.lblFilterFrequencyValue, 4, 1);
			this.topLayoutPnl.Controls.Add(this.lblUnits, 0, 1);
			this.topLayoutPnl.Controls.Add(this.lblRTDCableUnit, 2, 3);
			this.topLayoutPnl.Controls.Add(this.lblRTDWiringType, 0, 2);
			this.topLayoutPnl.Controls.Add(this.numUDRTDCableOhmValue, 1, 3);
			this.topLayoutPnl.Controls.Add(this.lblRTDCableOhm, 0, 3);
			this.topLayoutPnl.Controls.Add(this.lblFilterFrequence, 3, 1);
			this.topLayoutPnl.Controls.Add(this.lblDataFormat, 0, 4);
			this.topLayoutPnl.Controls.Add(this.lblFilterUpdateTimeUnit, 5, 0);
			this.topLayoutPnl.Controls.Add(this.cmbSensor, 1, 0);
			this.topLayoutPnl.Controls.Add(this.cmbFilterUpdateTime, 4, 0);
			this.topLayoutPnl.Controls.Add(this.cmbUnit, 1, 1);
			this.topLayoutPnl.Controls.Add(this.lblFilterUpdateTime, 3, 0);
			this.topLayoutPnl.Controls.Add(this.cmbRTDWiringType, 1, 2);
			this.topLayoutPnl.Controls.Add(this.cmbDataFormat, 1, 4);
			this.topLayoutPnl.Controls.Add(this.lblReject5060Hz, 3, 2);
			this.topLayoutPnl.Location = new Point(10, 33);
			this.topLayoutPnl.Name = "topLayoutPnl";
			this.topLayoutPnl.RowCount = 6;
			this.topLayoutPnl.RowStyles.Add(new RowStyle(SizeType.Percent, 17f));
			this.topLayoutPnl.RowStyles.Add(new RowStyle(SizeType.Percent, 17f));
			this.topLayoutPnl.RowStyles.Add(new RowStyle(SizeType.Percent, 17f));
			this.topLayoutPnl.RowStyles.Add(new RowStyle(SizeType.Percent, 17f));
			this.topLayoutPnl.RowStyles.Add(new RowStyle(SizeType.Percent, 17f));
			this.topLayoutPnl.RowStyles.Add(new RowStyle(SizeType.Percent, 15f));
			this.topLayoutPnl.Size = new Size(645, 237);
			this.topLayoutPnl.TabIndex = 25;
			base.AutoScaleDimensions = new SizeF(6f, 13f);
			base.AutoScaleMode = AutoScaleMode.Font;
			this.AutoScroll = true;
			base.Controls.Add(this.topLayoutPnl);
			base.Controls.Add(this.chbEnableChannel);
			base.Name = "IRT4CH";
			base.Size = new Size(658, 270);
			this.numUDRTDCableOhmValue.EndInit();
			this.topLayoutPnl.ResumeLayout(false);
			this.topLayoutPnl.PerformLayout();
			base.ResumeLayout(false);
			base.PerformLayout();
		}
		/// <summary>
		/// The order of steps matters. Controls must exist before the tables and lists are built.
		/// ChannelID must be set before the page ID, the page name and UpdateUIElements, because
		/// every offset is computed from it. UpdateUIElements reads configData_, so the array must
		/// already be filled when this body runs.
		/// </summary>
		public IRT4CH(IModuleConfigPageMgr mgr, byte channelID) : base(mgr)
		{
			this.InitializeComponent();
			this.filterDict = this.InitFilterDict();
			this.sensorAndFilterUpdateDict = this.InitMapingForSensorAndFilterUpdateDict();
			this.InitDropDownListRangeValues();
			this.ChannelID = channelID;
			this.InitPageID();
			this.InitPageName();
			this.UpdateUIElements();
			this.UpdateRestoreButtonSatus();
		}
		protected override void OnLoad(EventArgs e)
		{
			// Replaces the built-in captions with resource strings before the base load runs.
			this.UpdateModuleTypeInfo();
			base.OnLoad(e);
		}
		/// <summary>
		/// Takes config bytes from the data accessor's item and clones the whole array the first
		/// time. On later calls, only the first two bytes of this channel's config word are copied
		/// over: the sensor byte and the enable/unit/wiring byte. Without a stored item, the
		/// manager's defaults are cloned, so edits go to a copy rather than to the manager's array.
		/// </summary>
		protected override void InitializeConfigData(IConfigDataAccessor dataAccessor)
		{
			byte[] storedConfig = null;
			if (dataAccessor != null)
			{
				// The item is cast to a byte array; any other type throws InvalidCastException
				// here.
				storedConfig = (byte[])dataAccessor.GetConfigItemValue("7DD0EB59-6620-4c2e-8BE3-29B3BBE332ED");
			}
			if (storedConfig != null)
			{
				if (this.configData_ == null)
				{
					this.configData_ = (byte[])storedConfig.Clone();
				}
				else
				{
					this.configData_[this.ConfigWordOffset] = storedConfig[this.ConfigWordOffset];
					this.configData_[this.ConfigWordOffset + 1] = storedConfig[this.ConfigWordOffset + 1];
				}
			}
			else
			{
				this.configData_ = (byte[])this.mgr_.DefaultConfigData.Clone();
			}
		}
		/// <summary>
		/// Returns an empty ID and name; the real ones are set by InitPageID and InitPageName once
		/// ChannelID is known.
		/// </summary>
		protected override Guid InitializePageID()
		{
			return Guid.Empty;
		}
		protected override string InitializedPageName()
		{
			return string.Empty;
		}
		/// <summary>
		/// Channels 0 to 3 each get a fixed page GUID; any other ChannelID leaves pageID_
		/// unchanged.
		/// </summary>
		private void InitPageID()
		{
			if (this.ChannelID == 0)
			{
				this.pageID_ = new Guid("B7383479-D099-4451-8E17-062D64936119");
			}
			else
			{
				if (this.ChannelID == 1)
				{
					this.pageID_ = new Guid("89D647E4-D8FC-40E8-8DFB-A70D9A3A946E");
				}
				else
				{
					if (this.ChannelID == 2)
					{
						this.pageID_ = new Guid("275049C9-7A0C-4A6D-BBDC-633CBCEFB9F2");
					}
					else
					{
						if (this.ChannelID == 3)
						{
							this.pageID_ = new Guid("75FDA9F5-0B19-42E1-942B-EF2EEF464BC9");
						}
					}
				}
			}
		}
		/// <summary>
		/// Builds the page name from the format resource, the manager's catalog name and the
		/// channel's resource name. For a ChannelID outside 0 to 3, the channel part is an empty
		/// string.
		/// </summary>
		private void InitPageName()
		{
			string channelPageName = string.Empty;
			if (this.ChannelID == 0)
			{
				channelPageName = IRT4Resources.CH0PageName;
			}
			else
			{
				if (this.ChannelID == 1)
				{
					channelPageName = IRT4Resources.CH1PageName;
				}
				else
				{
					if (this.ChannelID == 2)
					{
						channelPageName = IRT4Resources.CH2PageName;
					}
					else
					{
						if (this.ChannelID == 3)
						{
							channelPageName = IRT4Resources.CH3PageName;
						}
					}
				}
			}
			this.pageName_ = string.Format(IRT4Resources.PageNameFormatStr, this.mgr_.CatalogName, channelPageName);
		}
		/// <summary>
		/// Four channels per module; a derived class may override this.
		/// </summary>
		protected virtual int ChannelCount
		{
			get
			{
				return 4;
			}
		}
		/// <summary>
		/// Start of this channel's four-byte config word. For example, channel 2 starts at byte 8
		/// and uses bytes 8 to 11.
		/// </summary>
		protected int ConfigWordOffset
		{
			get
			{
				return this.ChannelID * 4;
			}
		}
		/// <summary>
		/// Reads or writes the whole four-byte word in BitConverter's byte order. The setter
		/// reports a mask of all 32 bits. restoreBtn_Click uses it to copy a channel's defaults in
		/// one step.
		/// </summary>
		protected uint ConfigWord
		{
			get
			{
				return BitConverter.ToUInt32(this.configData_, this.ConfigWordOffset);
			}
			set
			{
				byte[] bytes = BitConverter.GetBytes(value);
				if (bytes != null)
				{
					this.configData_[this.ConfigWordOffset] = bytes[0];
					this.configData_[this.ConfigWordOffset + 1] = bytes[1];
					this.configData_[this.ConfigWordOffset + 2] = bytes[2];
					this.configData_[this.ConfigWordOffset + 3] = bytes[3];
					base.OnIsDirtyChanged<uint>(this.ConfigWordOffset, 4294967295u, value);
				}
			}
		}
		/// <summary>
		/// Start of this channel's two-byte cable value: channel 0 uses bytes 48-49 and channel 3
		/// uses bytes 54-55.
		/// </summary>
		protected int RTD2WCableOffset
		{
			get
			{
				return this.ChannelID * 2 + 48;
			}
		}
		/// <summary>
		/// Raw cable resistance in hundredths of an ohm; for example, raw 250 is shown as 2.50.
		/// </summary>
		protected ushort RTD2WCableOhm
		{
			get
			{
				return BitConverter.ToUInt16(this.configData_, this.RTD2WCableOffset);
			}
			set
			{
				byte[] bytes = BitConverter.GetBytes(value);
				if (bytes != null)
				{
					this.configData_[this.RTD2WCableOffset] = bytes[0];
					this.configData_[this.RTD2WCableOffset + 1] = bytes[1];
					base.OnIsDirtyChanged<ushort>(this.RTD2WCableOffset, 65535, value);
				}
			}
		}
		protected int ChannelEnableAttrOffset
		{
			get
			{
				return this.ConfigWordOffset + 1;
			}
		}
		/// <summary>
		/// Bit 7 of config byte 1. The setter sets it with OR or clears it with AND 127, leaving
		/// the unit and wiring bits in the same byte untouched.
		/// </summary>
		protected bool ChannelEnable
		{
			get
			{
				return (this.configData_[this.ChannelEnableAttrOffset] & ChannelEanbleMask) != 0;
			}
			set
			{
				byte configByte = this.configData_[this.ChannelEnableAttrOffset];
				configByte = (value ? (byte)(configByte | ChannelEanbleMask) : (byte)(configByte & 127));
				this.configData_[this.ChannelEnableAttrOffset] = configByte;
				base.OnIsDirtyChanged<byte>(this.ChannelEnableAttrOffset, ChannelEanbleMask, configByte);
			}
		}
		protected int DataFormatOffset
		{
			get
			{
				return this.ConfigWordOffset + 2;
			}
		}
		/// <summary>
		/// Low nibble of byte 2. The setter keeps the filter nibble through FilterMask and replaces
		/// only the format. For example, byte 52 (filter 48, format 4) set to format 1 becomes 49.
		/// </summary>
		protected byte DataFormatValue
		{
			get
			{
				return (byte)(this.configData_[this.DataFormatOffset] & DataFormatMask);
			}
			set
			{
				byte configByte = this.configData_[this.DataFormatOffset];
				configByte = (byte)(((configByte & FilterMask) | (value & DataFormatMask)) & 255);
				this.configData_[this.DataFormatOffset] = configByte;
				base.OnIsDirtyChanged<byte>(this.DataFormatOffset, DataFormatMask, configByte);
			}
		}
		protected int UnitOffset
		{
			get
			{
				return this.ConfigWordOffset + 1;
			}
		}
		/// <summary>
		/// Bit 4 of byte 1. AND 239 clears only that bit before the new value is merged, so 0 is
		/// degrees C and 16 is degrees F per unitsRangeValue.
		/// </summary>
		protected byte UnitValue
		{
			get
			{
				return (byte)(this.configData_[this.UnitOffset] & UnitMask);
			}
			set
			{
				byte configByte = this.configData_[this.UnitOffset];
				configByte = (byte)(((configByte & 239) | (value & UnitMask)) & 255);
				this.configData_[this.UnitOffset] = configByte;
				base.OnIsDirtyChanged<byte>(this.UnitOffset, UnitMask, configByte);
			}
		}
		protected int OpenCircuitResponseOffset
		{
			get
			{
				return this.ConfigWordOffset + 3;
			}
		}
		/// <summary>
		/// Bits 0-1 of byte 3; AND 252 keeps the other six bits.
		/// </summary>
		protected byte OpenCircuitResponseValue
		{
			get
			{
				return (byte)(this.configData_[this.OpenCircuitResponseOffset] & OpenCircuitResponseMask);
			}
			set
			{
				byte configByte = this.configData_[this.OpenCircuitResponseOffset];
				configByte = (byte)(((configByte & 252) | (value & OpenCircuitResponseMask)) & 255);
				this.configData_[this.OpenCircuitResponseOffset] = configByte;
				base.OnIsDirtyChanged<byte>(this.OpenCircuitResponseOffset, OpenCircuitResponseMask, configByte);
			}
		}
		protected int RTDWiringTypeOffset
		{
			get
			{
				return this.ConfigWordOffset + 1;
			}
		}
		/// <summary>
		/// Bits 0-1 of byte 1, which also holds the unit and enable bits; AND 252 preserves them.
		/// </summary>
		protected byte RTDWiringTypeValue
		{
			get
			{
				return (byte)(this.configData_[this.RTDWiringTypeOffset] & RTDWiringTypeMask);
			}
			set
			{
				byte configByte = this.configData_[this.RTDWiringTypeOffset];
				configByte = (byte)(((configByte & 252) | (value & RTDWiringTypeMask)) & 255);
				this.configData_[this.RTDWiringTypeOffset] = configByte;
				base.OnIsDirtyChanged<byte>(this.RTDWiringTypeOffset, RTDWiringTypeMask, configByte);
			}
		}
		protected int SensorOffset
		{
			get
			{
				return this.ConfigWordOffset;
			}
		}
		/// <summary>
		/// Top five bits of byte 0. The sensor codes in sensorRangeValue are multiples of 8, so
		/// they fit, and AND 7 keeps the low three bits.
		/// </summary>
		protected byte SensorValue
		{
			get
			{
				return (byte)(this.configData_[this.SensorOffset] & SensorMask);
			}
			set
			{
				byte configByte = this.configData_[this.SensorOffset];
				configByte = (byte)(((configByte & 7) | (value & SensorMask)) & 255);
				this.configData_[this.SensorOffset] = configByte;
				base.OnIsDirtyChanged<byte>(this.SensorOffset, SensorMask, configByte);
			}
		}
		protected int FilterOffset
		{
			get
			{
				return this.ConfigWordOffset + 2;
			}
		}
		/// <summary>
		/// High nibble of byte 2; the setter keeps the data-format nibble. The filterDict lookups
		/// in this class assume this value is one of the table's keys, 16 to 240 in steps of 16.
		/// </summary>
		protected byte FilterValue
		{
			get
			{
				return (byte)(this.configData_[this.FilterOffset] & FilterMask);
			}
			set
			{
				byte configByte = this.configData_[this.FilterOffset];
				configByte = (byte)(((configByte & DataFormatMask) | (value & FilterMask)) & 255);
				this.configData_[this.FilterOffset] = configByte;
				base.OnIsDirtyChanged<byte>(this.FilterOffset, FilterMask, configByte);
			}
		}
		/// <summary>
		/// Refreshes every control from configData_. The selections made here fire the change
		/// handlers, but each handler writes only when the control differs from the stored bits.
		/// The enable-state and cable updates run after the lists, so CanRTDCableEnable sees the
		/// final wiring selection.
		/// </summary>
		private void UpdateUIElements()
		{
			this.suspendIsDirtyChangedEvent = true;
			this.chbEnableChannel.Checked = this.ChannelEnable;
			this.UpdateDataFormatControls();
			this.UpdateUnitsControls();
			this.UpdateOpenCircuitResponseControls();
			this.UpdateRTDWiringTypeControls();
			this.UpdateFilterUpdateTimeControls();
			this.UpdateFilterFrequenceyControls();
			this.UpdateSensorControls();
			this.UpdateReject5060HzControls();
			this.UpdateUIControlsForEnableCheckBox();
			this.UpdateRTDCableControl();
			this.suspendIsDirtyChangedEvent = false;
		}
		/// <summary>
		/// Adds every format and selects the one whose code equals the stored bits. Using the key
		/// as SelectedIndex works because keys run 0 to 3 in add order. A stored code not in the
		/// list leaves nothing selected.
		/// </summary>
		private void UpdateDataFormatControls()
		{
			this.cmbDataFormat.Items.Clear();
			foreach (KeyValuePair<int, ComboBoxItem> keyValuePair in this.dataFormatRangeValue)
			{
				this.cmbDataFormat.Items.Add(keyValuePair.Value);
				if ((byte)keyValuePair.Value.Value == this.DataFormatValue)
				{
					this.cmbDataFormat.SelectedIndex = keyValuePair.Key;
				}
			}
		}
		/// <summary>
		/// Same pattern for units: code 0 selects position 0 and code 16 selects position 1.
		/// </summary>
		private void UpdateUnitsControls()
		{
			this.cmbUnit.Items.Clear();
			foreach (KeyValuePair<int, ComboBoxItem> keyValuePair in this.unitsRangeValue)
			{
				this.cmbUnit.Items.Add(keyValuePair.Value);
				if ((byte)keyValuePair.Value.Value == this.UnitValue)
				{
					this.cmbUnit.SelectedIndex = keyValuePair.Key;
				}
			}
		}
		/// <summary>
		/// Same pattern for the four open-circuit response codes, 0 to 3.
		/// </summary>
		private void UpdateOpenCircuitResponseControls()
		{
			this.cmbOpenCircuitResponse.Items.Clear();
			foreach (KeyValuePair<int, ComboBoxItem> keyValuePair in this.openCircuitResRangeValue)
			{
				this.cmbOpenCircuitResponse.Items.Add(keyValuePair.Value);
				if ((byte)keyValuePair.Value.Value == this.OpenCircuitResponseValue)
				{
					this.cmbOpenCircuitResponse.SelectedIndex = keyValuePair.Key;
				}
			}
		}
		/// <summary>
		/// Same pattern for wiring codes 0 to 2; a stored 3 matches no item.
		/// </summary>
		private void UpdateRTDWiringTypeControls()
		{
			this.cmbRTDWiringType.Items.Clear();
			foreach (KeyValuePair<int, ComboBoxItem> keyValuePair in this.rtdWirtingTypeRangeValue)
			{
				this.cmbRTDWiringType.Items.Add(keyValuePair.Value);
				if ((byte)keyValuePair.Value.Value == this.RTDWiringTypeValue)
				{
					this.cmbRTDWiringType.SelectedIndex = keyValuePair.Key;
				}
			}
		}
		/// <summary>
		/// Shows the raw value as ohms if it lies between the control's Minimum and Maximum,
		/// otherwise shows 0.
		/// </summary>
		private void UpdateRTDCableControl()
		{
			if (this.ConvertRawValueToUnit(this.RTD2WCableOhm) >= this.numUDRTDCableOhmValue.Minimum && this.ConvertRawValueToUnit(this.RTD2WCableOhm) <= this.numUDRTDCableOhmValue.Maximum)
			{
				this.numUDRTDCableOhmValue.Value = this.ConvertRawValueToUnit(this.RTD2WCableOhm);
			}
			else
			{
				this.numUDRTDCableOhmValue.Value = new decimal(0);
			}
		}
		/// <summary>
		/// Lists only the update times allowed for the current sensor and selects the stored
		/// filter's time. The list keys are table indexes with gaps, so the selection uses the
		/// position just added rather than the key.
		/// </summary>
		private void UpdateFilterUpdateTimeControls()
		{
			this.cmbFilterUpdateTime.Items.Clear();
			SortedList<int, ComboBoxItem> filterUpdateTimeRangeValue = this.GetFilterUpdateTimeRangeValue();
			int filterUpdateTime = this.GetFilterUpdateTime();
			foreach (KeyValuePair<int, ComboBoxItem> keyValuePair in filterUpdateTimeRangeValue)
			{
				this.cmbFilterUpdateTime.Items.Add(keyValuePair.Value);
				if ((int)keyValuePair.Value.Value == filterUpdateTime)
				{
					this.cmbFilterUpdateTime.SelectedIndex = this.cmbFilterUpdateTime.Items.Count - 1;
				}
			}
		}
		/// <summary>
		/// Collects update-time indexes from the sensor's allowed filter codes. Keying by index
		/// sorts the list by time and drops duplicates. For example, sensor 128 allows codes 48 to
		/// 240, giving indexes 2 to 13 (16 ms upward); codes 144 and 160 both give index 8 (120
		/// ms), which appears once.
		/// </summary>
		private SortedList<int, ComboBoxItem> GetFilterUpdateTimeRangeValue()
		{
			SortedList<int, ComboBoxItem> sortedList = new SortedList<int, ComboBoxItem>();
			byte[] allowedFilters = this.sensorAndFilterUpdateDict[this.SensorValue];
			for (int i = 0; i < allowedFilters.Length; i++)
			{
				byte filterCode = allowedFilters[i];
				foreach (byte key in this.filterDict.Keys)
				{
					if (filterCode == key)
					{
						int updateTimeIndex = this.filterDict[key][0];
						if (!sortedList.Keys.Contains(updateTimeIndex))
						{
							sortedList.Add(updateTimeIndex, this.filterUpdateTimeRangeValue[updateTimeIndex]);
						}
					}
				}
			}
			return sortedList;
		}
		/// <summary>
		/// Update-time index of the stored filter: the first entry of its filterDict row.
		/// </summary>
		private int GetFilterUpdateTime()
		{
			return this.filterDict[this.FilterValue][0];
		}
		/// <summary>
		/// Sets the frequency label to the name of the stored filter's frequency. The label is
		/// display only, and its text is left as it was if no entry matches.
		/// </summary>
		private void UpdateFilterFrequenceyControls()
		{
			SortedList<int, ComboBoxItem> filterFrequenceyRangeValue = this.GetFilterFrequenceyRangeValue();
			int filterFrequencey = this.GetFilterFrequencey();
			foreach (KeyValuePair<int, ComboBoxItem> keyValuePair in filterFrequenceyRangeValue)
			{
				if ((int)keyValuePair.Value.Value == filterFrequencey)
				{
					this.lblFilterFrequencyValue.Text = keyValuePair.Value.Name;
				}
			}
		}
		/// <summary>
		/// Frequencies of all filter codes that share the stored filter's update time, keyed by
		/// frequency index. Every row has equal first and second entries, so this yields one
		/// frequency; for example, update index 8 gives only index 8 (4 Hz).
		/// </summary>
		private SortedList<int, ComboBoxItem> GetFilterFrequenceyRangeValue()
		{
			SortedList<int, ComboBoxItem> sortedList = new SortedList<int, ComboBoxItem>();
			int filterUpdateTime = this.GetFilterUpdateTime();
			foreach (byte key in this.filterDict.Keys)
			{
				int[] filterIndexes = this.filterDict[key];
				if (filterIndexes[0] == filterUpdateTime)
				{
					int frequencyIndex = this.filterDict[key][1];
					if (!sortedList.Keys.Contains(frequencyIndex))
					{
						sortedList.Add(frequencyIndex, this.filterFrequenceyRangeValue[frequencyIndex]);
					}
				}
			}
			return sortedList;
		}
		/// <summary>
		/// Frequency index of the stored filter: the second entry of its row.
		/// </summary>
		private int GetFilterFrequencey()
		{
			return this.filterDict[this.FilterValue][1];
		}
		/// <summary>
		/// Lists only the sensors that permit the stored filter and selects the stored sensor by
		/// position.
		/// </summary>
		private void UpdateSensorControls()
		{
			this.cmbSensor.Items.Clear();
			SortedList<int, ComboBoxItem> sensorRangeValue = this.GetSensorRangeValue();
			foreach (KeyValuePair<int, ComboBoxItem> keyValuePair in sensorRangeValue)
			{
				this.cmbSensor.Items.Add(keyValuePair.Value);
				if ((byte)keyValuePair.Value.Value == this.SensorValue)
				{
					this.cmbSensor.SelectedIndex = this.cmbSensor.Items.Count - 1;
				}
			}
		}
		/// <summary>
		/// Walks each sensor whose allowed filters include the stored filter and finds its position
		/// in sensorRangeValue. Keying by that position keeps the master order. With filter 16,
		/// only the nine codes 0 to 80 qualify; with 32, codes 128, 184 and 192 drop out. Because
		/// every sensor offered permits the current filter, picking one leaves the stored filter
		/// valid.
		/// </summary>
		private SortedList<int, ComboBoxItem> GetSensorRangeValue()
		{
			SortedList<int, ComboBoxItem> sortedList = new SortedList<int, ComboBoxItem>();
			byte filterValue = this.FilterValue;
			foreach (byte key in this.sensorAndFilterUpdateDict.Keys)
			{
				byte[] allowedFilters = this.sensorAndFilterUpdateDict[key];
				if (allowedFilters.Contains(filterValue))
				{
					for (int i = 0; i < this.sensorRangeValue.Count; i++)
					{
						if (key == (byte)this.sensorRangeValue[i].Value)
						{
							sortedList.Add(i, this.sensorRangeValue[i]);
						}
					}
				}
			}
			return sortedList;
		}
		/// <summary>
		/// Lists the rejection options available at the stored update time and selects the stored
		/// filter's option by position.
		/// </summary>
		private void UpdateReject5060HzControls()
		{
			this.cmbReject5060Hz.Items.Clear();
			int reject5060Hz = this.GetUpdateReject5060Hz();
			SortedList<int, ComboBoxItem> updateReject5060HzRangeValue = this.GetUpdateReject5060HzRangeValue();
			foreach (KeyValuePair<int, ComboBoxItem> keyValuePair in updateReject5060HzRangeValue)
			{
				this.cmbReject5060Hz.Items.Add(keyValuePair.Value);
				if ((int)keyValuePair.Value.Value == reject5060Hz)
				{
					this.cmbReject5060Hz.SelectedIndex = this.cmbReject5060Hz.Items.Count - 1;
				}
			}
		}
		/// <summary>
		/// Rejection indexes of every filter code with the stored update time. Only update index 8
		/// has two codes: 144 with index 2 and 160 with index 0. That is the only time offering a
		/// real choice; every other time gives a single entry.
		/// </summary>
		private SortedList<int, ComboBoxItem> GetUpdateReject5060HzRangeValue()
		{
			SortedList<int, ComboBoxItem> sortedList = new SortedList<int, ComboBoxItem>();
			int filterUpdateTime = this.GetFilterUpdateTime();
			foreach (byte key in this.filterDict.Keys)
			{
				int[] filterIndexes = this.filterDict[key];
				if (filterIndexes[0] == filterUpdateTime)
				{
					int rejectIndex = this.filterDict[key][2];
					if (!sortedList.Keys.Contains(rejectIndex))
					{
						sortedList.Add(rejectIndex, this.reject5060HzRangeValue[rejectIndex]);
					}
				}
			}
			return sortedList;
		}
		/// <summary>
		/// Rejection index of the stored filter: the third entry of its row, which indexes
		/// reject5060HzRangeValue.
		/// </summary>
		private int GetUpdateReject5060Hz()
		{
			return this.filterDict[this.FilterValue][2];
		}
		/// <summary>
		/// Builds every master list. Data format, unit, open-circuit, wiring and sensor items carry
		/// byte codes matching their config bits. Update-time, frequency and rejection items carry
		/// int indexes into the float tables and filterDict rows. The handlers unbox Value to byte
		/// or int, so each boxed type must stay as added here.
		/// </summary>
		private void InitDropDownListRangeValues()
		{
			this.dataFormatRangeValue = new SortedList<int, ComboBoxItem>();
			int index = 0;
			this.dataFormatRangeValue.Add(index++, new ComboBoxItem(IRT4Resources.DataFormatRawProportionalRangeValue, (byte)0));
			this.dataFormatRangeValue.Add(index++, new ComboBoxItem(IRT4Resources.DataFormatEngineeringUnits1RangeValue, (byte)1));
			this.dataFormatRangeValue.Add(index++, new ComboBoxItem(IRT4Resources.DataFormatEngineeringUnits10RangeValue, (byte)4));
			this.dataFormatRangeValue.Add(index++, new ComboBoxItem(IRT4Resources.DataFormatPercentRangeRangeValue, (byte)3));
			index = 0;
			this.unitsRangeValue = new SortedList<int, ComboBoxItem>();
			// Recorded before the add, so it holds the position of the C item, 0.
			this.TemperatureUnitCIndex = index;
			this.unitsRangeValue.Add(index++, new ComboBoxItem(IRT4Resources.UnitCRangeValue, (byte)0));
			this.unitsRangeValue.Add(index++, new ComboBoxItem(IRT4Resources.UnitFRangeValue, (byte)16));
			index = 0;
			this.openCircuitResRangeValue = new SortedList<int, ComboBoxItem>();
			this.openCircuitResRangeValue.Add(index++, new ComboBoxItem(IRT4Resources.OpenCriuitResponseUpscaleRangeValue, (byte)0));
			this.openCircuitResRangeValue.Add(index++, new ComboBoxItem(IRT4Resources.OpenCriuitResponseDownscaleRangeValue, (byte)1));
			this.openCircuitResRangeValue.Add(index++, new ComboBoxItem(IRT4Resources.OpenCriuitResponseHoldLastStateRangeValue, (byte)2));
			this.openCircuitResRangeValue.Add(index++, new ComboBoxItem(IRT4Resources.OpenCriuitResponseZeroRangeValue, (byte)3));
			index = 0;
			this.rtdWirtingTypeRangeValue = new SortedList<int, ComboBoxItem>();
			// Likewise holds position 0, the 2-wire item, which CanRTDCableEnable compares
			// against.
			this.RTD2WireTypeIndex = index;
			this.rtdWirtingTypeRangeValue.Add(index++, new ComboBoxItem(IRT4Resources.RTDWiringType2WireRangeValue, (byte)0));
			this.rtdWirtingTypeRangeValue.Add(index++, new ComboBoxItem(IRT4Resources.RTDWiringType3WireRangeValue, (byte)1));
			this.rtdWirtingTypeRangeValue.Add(index++, new ComboBoxItem(IRT4Resources.RTDWiringType4WireRangeValue, (byte)2));
			index = 0;
			this.filterUpdateTimeRangeValue = new SortedList<int, ComboBoxItem>();
			// Update-time and frequency names come from the float tables in table order, so each
			// item's position and Value equal the index used in filterDict.
			List<string> updateTimeNames = Utility.ConvertFloatsToStrings(this.filterUpdateTimeRangeValueList);
			foreach (string name in updateTimeNames)
			{
				this.filterUpdateTimeRangeValue.Add(index, new ComboBoxItem(name, index));
				index++;
			}
			index = 0;
			this.filterFrequenceyRangeValue = new SortedList<int, ComboBoxItem>();
			List<string> frequencyNames = Utility.ConvertFloatsToStrings(this.filterFrequenceyFloatValueList);
			foreach (string name in frequencyNames)
			{
				this.filterFrequenceyRangeValue.Add(index, new ComboBoxItem(name, index));
				index++;
			}
			index = 0;
			this.sensorRangeValue = new SortedList<int, ComboBoxItem>();
			this.sensorRangeValue.Add(index++, new ComboBoxItem(IRT4Resources.Sensor100Platinum385, (byte)0));
			this.sensorRangeValue.Add(index++, new ComboBoxItem(IRT4Resources.Sensor200Platinum385, (byte)8));
			this.sensorRangeValue.Add(index++, new ComboBoxItem(IRT4Resources.Sensor100Platinum3916, (byte)16));
			this.sensorRangeValue.Add(index++, new ComboBoxItem(IRT4Resources.Sensor200Platinum3916, (byte)24));
			this.sensorRangeValue.Add(index++, new ComboBoxItem(IRT4Resources.Sensor100Nickel618, (byte)32));
			this.sensorRangeValue.Add(index++, new ComboBoxItem(IRT4Resources.Sensor200Nickel618, (byte)40));
			this.sensorRangeValue.Add(index++, new ComboBoxItem(IRT4Resources.Sensor120Nickel672, (byte)48));
			this.sensorRangeValue.Add(index++, new ComboBoxItem(IRT4Resources.Sensor10Copper427, (byte)56));
			this.sensorRangeValue.Add(index++, new ComboBoxItem(IRT4Resources.Sensor0To500Ohm, (byte)80));
			this.sensorRangeValue.Add(index++, new ComboBoxItem(IRT4Resources.Sensor0to100mV, (byte)112));
			this.sensorRangeValue.Add(index++, new ComboBoxItem(IRT4Resources.SensorThermocoupleB, (byte)128));
			this.sensorRangeValue.Add(index++, new ComboBoxItem(IRT4Resources.SensorThermocoupleC, (byte)136));
			this.sensorRangeValue.Add(index++, new ComboBoxItem(IRT4Resources.SensorThermocoupleE, (byte)144));
			this.sensorRangeValue.Add(index++, new ComboBoxItem(IRT4Resources.SensorThermocoupleJ, (byte)152));
			this.sensorRangeValue.Add(index++, new ComboBoxItem(IRT4Resources.SensorThermocoupleK, (byte)160));
			this.sensorRangeValue.Add(index++, new ComboBoxItem(IRT4Resources.SensorThermocoupleL, (byte)168));
			this.sensorRangeValue.Add(index++, new ComboBoxItem(IRT4Resources.SensorThermocoupleN, (byte)176));
			this.sensorRangeValue.Add(index++, new ComboBoxItem(IRT4Resources.SensorThermocoupleR, (byte)184));
			this.sensorRangeValue.Add(index++, new ComboBoxItem(IRT4Resources.SensorThermocoupleS, (byte)192));
			this.sensorRangeValue.Add(index++, new ComboBoxItem(IRT4Resources.SensorThermocoupleT, (byte)200));
			index = 0;
			// Rejection items use their own position as Value, matching the third entry of
			// filterDict rows.
			this.reject5060HzRangeValue = new SortedList<int, ComboBoxItem>();
			this.reject5060HzRangeValue.Add(index, new ComboBoxItem(IRT4Resources.Reject5060HzYesRangeValue, index));
			index++;
			this.reject5060HzRangeValue.Add(index, new ComboBoxItem(IRT4Resources.Reject5060HzNoRangeValue, index));
			index++;
			this.reject5060HzRangeValue.Add(index, new ComboBoxItem(IRT4Resources.Reject5060Hz50OnlyRangeValue, index));
			index++;
			this.reject5060HzRangeValue.Add(index, new ComboBoxItem(IRT4Resources.Reject5060Hz60OnlyRangeValue, index));
		}
		/// <summary>
		/// Applies the captions from IRT4Resources; called from OnLoad.
		/// </summary>
		private void UpdateModuleTypeInfo()
		{
			this.chbEnableChannel.Text = IRT4Resources.EnableChannelCaption;
			this.lblDataFormat.Text = IRT4Resources.DataFormatCaption;
			this.lblUnits.Text = IRT4Resources.UnitsCaption;
			this.lblOpenCircuitResponse.Text = IRT4Resources.OpenCircuitResponseCaption;
			this.lblRTDWiringType.Text = IRT4Resources.RTDWritingTypeCaption;
			this.lblFilterUpdateTime.Text = IRT4Resources.FilterUpdateTimeCaption;
			this.lblFilterUpdateTimeUnit.Text = IRT4Resources.FilerUndateTimeUnitCaption;
			this.lblFilterFrequence.Text = IRT4Resources.FilterFrequenceyCaption;
			this.lblFilterFrequenceyUnit.Text = IRT4Resources.FilterFrequenceyUnitCaption;
			this.lblSensor.Text = IRT4Resources.SensorCaption;
			this.lblReject5060Hz.Text = IRT4Resources.Reject5060Caption;
			this.restoreBtn.Text = IRT4Resources.RestoreDefaultCaption;
			this.lblRTDCableOhm.Text = IRT4Resources.IRT4RTDCableCaption;
			this.lblRTDCableUnit.Text = IRT4Resources.IRT4RTDCableUnitCaption;
		}
		/// <summary>
		/// Each filter code is a multiple of 16 from 16 to 240, matching the high nibble of config
		/// byte 2. Update time and frequency rise with the row, except that 144 and 160 share 120
		/// ms and 4 Hz and differ only in rejection (2 against 0). For example, code 128 gives 101
		/// ms, 4.7 Hz and rejection 3.
		/// </summary>
		private IDictionary<byte, int[]> InitFilterDict()
		{
			IDictionary<byte, int[]> dictionary = new Dictionary<byte, int[]>();
			dictionary.Add(16, new int[]
			{
				0,
				0,
				1
			});
			dictionary.Add(32, new int[]
			{
				1,
				1,
				1
			});
			dictionary.Add(48, new int[]
			{
				2,
				2,
				1
			});
			dictionary.Add(64, new int[]
			{
				3,
				3,
				1
			});
			dictionary.Add(80, new int[]
			{
				4,
				4,
				1
			});
			dictionary.Add(96, new int[]
			{
				5,
				5,
				1
			});
			dictionary.Add(112, new int[]
			{
				6,
				6,
				1
			});
			dictionary.Add(128, new int[]
			{
				7,
				7,
				3
			});
			dictionary.Add(144, new int[]
			{
				8,
				8,
				2
			});
			dictionary.Add(160, new int[]
			{
				8,
				8,
				0
			});
			dictionary.Add(176, new int[]
			{
				9,
				9,
				0
			});
			dictionary.Add(192, new int[]
			{
				10,
				10,
				0
			});
			dictionary.Add(208, new int[]
			{
				11,
				11,
				0
			});
			dictionary.Add(224, new int[]
			{
				12,
				12,
				0
			});
			dictionary.Add(240, new int[]
			{
				13,
				13,
				0
			});
			return dictionary;
		}
		/// <summary>
		/// Sensor codes 0 to 80 allow all fifteen filter codes. Codes 112, 136 to 176 and 200 start
		/// at 32, and 128, 184 and 192 start at 48. Every sensor in sensorRangeValue has an entry
		/// here, which GetFilterUpdateTimeRangeValue relies on when it indexes by SensorValue.
		/// </summary>
		private IDictionary<byte, byte[]> InitMapingForSensorAndFilterUpdateDict()
		{
			IDictionary<byte, byte[]> dictionary = new Dictionary<byte, byte[]>();
			dictionary.Add(0, new byte[]
			{
				16,
				32,
				48,
				64,
				80,
				96,
				112,
				128,
				144,
				160,
				176,
				192,
				208,
				224,
				240
			});
			dictionary.Add(8, new byte[]
			{
				16,
				32,
				48,
				64,
				80,
				96,
				112,
				128,
				144,
				160,
				176,
				192,
				208,
				224,
				240
			});
			dictionary.Add(16, new byte[]
			{
				16,
				32,
				48,
				64,
				80,
				96,
				112,
				128,
				144,
				160,
				176,
				192,
				208,
				224,
				240
			});
			dictionary.Add(24, new byte[]
			{
				16,
				32,
				48,
				64,
				80,
				96,
				112,
				128,
				144,
				160,
				176,
				192,
				208,
				224,
				240
			});
			dictionary.Add(32, new byte[]
			{
				16,
				32,
				48,
				64,
				80,
				96,
				112,
				128,
				144,
				160,
				176,
				192,
				208,
				224,
				240
			});
			dictionary.Add(40, new byte[]
			{
				16,
				32,
				48,
				64,
				80,
				96,
				112,
				128,
				144,
				160,
				176,
				192,
				208,
				224,
				240
			});
			dictionary.Add(48, new byte[]
			{
				16,
				32,
				48,
				64,
				80,
				96,
				112,
				128,
				144,
				160,
				176,
				192,
				208,
				224,
				240
			});
			dictionary.Add(56, new byte[]
			{
				16,
				32,
				48,
				64,
				80,
				96,
				112,
				128,
				144,
				160,
				176,
				192,
				208,
				224,
				240
			});
			dictionary.Add(80, new byte[]
			{
				16,
				32,
				48,
				64,
				80,
				96,
				112,
				128,
				144,
				160,
				176,
				192,
				208,
				224,
				240
			});
			dictionary.Add(112, new byte[]
			{
				32,
				48,
				64,
				80,
				96,
				112,
				128,
				144,
				160,
				176,
				192,
				208,
				224,
				240
			});
			dictionary.Add(128, new byte[]
			{
				48,
				64,
				80,
				96,
				112,
				128,
				144,
				160,
				176,
				192,
				208,
				224,
				240
			});
			dictionary.Add(136, new byte[]
			{
				32,
				48,
				64,
				80,
				96,
				112,
				128,
				144,
				160,
				176,
				192,
				208,
				224,
				240
			});
			dictionary.Add(144, new byte[]
			{
				32,
				48,
				64,
				80,
				96,
				112,
				128,
				144,
				160,
				176,
				192,
				208,
				224,
				240
			});
			dictionary.Add(152, new byte[]
			{
				32,
				48,
				64,
				80,
				96,
				112,
				128,
				144,
				160,
				176,
				192,
				208,
				224,
				240
			});
			dictionary.Add(160, new byte[]
			{
				32,
				48,
				64,
				80,
				96,
				112,
				128,
				144,
				160,
				176,
				192,
				208,
				224,
				240
			});
			dictionary.Add(168, new byte[]
			{
				32,
				48,
				64,
				80,
				96,
				112,
				128,
				144,
				160,
				176,
				192,
				208,
				224,
				240
			});
			dictionary.Add(176, new byte[]
			{
				32,
				48,
				64,
				80,
				96,
				112,
				128,
				144,
				160,
				176,
				192,
				208,
				224,
				240
			});
			dictionary.Add(184, new byte[]
			{
				48,
				64,
				80,
				96,
				112,
				128,
				144,
				160,
				176,
				192,
				208,
				224,
				240
			});
			dictionary.Add(192, new byte[]
			{
				48,
				64,
				80,
				96,
				112,
				128,
				144,
				160,
				176,
				192,
				208,
				224,
				240
			});
			dictionary.Add(200, new byte[]
			{
				32,
				48,
				64,
				80,
				96,
				112,
				128,
				144,
				160,
				176,
				192,
				208,
				224,
				240
			});
			return dictionary;
		}
		/// <summary>
		/// Enables or greys out the general controls according to the enable bit, then passes the
		/// sensor-dependent ones on.
		/// </summary>
		private void UpdateUIControlsForEnableCheckBox()
		{
			this.lblDataFormat.Enabled = this.ChannelEnable;
			this.cmbDataFormat.Enabled = this.ChannelEnable;
			this.lblOpenCircuitResponse.Enabled = this.ChannelEnable;
			this.cmbOpenCircuitResponse.Enabled = this.ChannelEnable;
			this.lblFilterUpdateTime.Enabled = this.ChannelEnable;
			this.cmbFilterUpdateTime.Enabled = this.ChannelEnable;
			this.lblFilterUpdateTimeUnit.Enabled = this.ChannelEnable;
			this.lblFilterFrequence.Enabled = this.ChannelEnable;
			this.lblFilterFrequenceyUnit.Enabled = this.ChannelEnable;
			this.lblFilterFrequencyValue.Enabled = this.ChannelEnable;
			this.lblSensor.Enabled = this.ChannelEnable;
			this.cmbSensor.Enabled = this.ChannelEnable;
			this.lblReject5060Hz.Enabled = this.ChannelEnable;
			this.cmbReject5060Hz.Enabled = this.ChannelEnable;
			this.UpdateRedundantItems();
		}
		/// <summary>
		/// Units and wiring are enabled only on an enabled channel whose sensor supports them.
		/// </summary>
		private void UpdateRedundantItems()
		{
			this.lblRTDWiringType.Enabled = (this.ChannelEnable && this.CanRTDEnabled());
			this.cmbRTDWiringType.Enabled = (this.ChannelEnable && this.CanRTDEnabled());
			this.lblUnits.Enabled = (this.ChannelEnable && this.CanTempUnitEnabled());
			this.cmbUnit.Enabled = (this.ChannelEnable && this.CanTempUnitEnabled());
			this.UpdateRTDCableOhmItems();
		}
		/// <summary>
		/// The cable field needs an enabled channel, an RTD-capable sensor and the 2-wire item
		/// selected.
		/// </summary>
		private void UpdateRTDCableOhmItems()
		{
			this.lblRTDCableOhm.Enabled = (this.ChannelEnable && this.CanRTDCableEnable());
			this.lblRTDCableUnit.Enabled = (this.ChannelEnable && this.CanRTDCableEnable());
			this.numUDRTDCableOhmValue.Enabled = (this.ChannelEnable && this.CanRTDCableEnable());
		}
		/// <summary>
		/// Enables Restore only while the channel is checked and its six bytes differ from the
		/// defaults. With no manager or no defaults, the button keeps its current state.
		/// </summary>
		private void UpdateRestoreButtonSatus()
		{
			if (this.mgr_ != null && this.mgr_.DefaultConfigData != null)
			{
				bool matchesDefaults = this.ByteEquals(this.configData_, this.mgr_.DefaultConfigData);
				this.restoreBtn.Enabled = (!matchesDefaults && this.chbEnableChannel.Checked);
			}
		}
		/// <summary>
		/// Returns false on a null array or a length mismatch. Otherwise it compares only this
		/// channel's four config bytes and two cable bytes, so differences in other channels' bytes
		/// count as equal.
		/// </summary>
		private bool ByteEquals(byte[] comp1, byte[] comp2)
		{
			bool result;
			if (comp1 == null || comp2 == null)
			{
				result = false;
			}
			else
			{
				if (comp1.Length != comp2.Length)
				{
					result = false;
				}
				else
				{
					for (int i = 0; i < 4; i++)
					{
						if (comp1[this.ConfigWordOffset + i] != comp2[this.ConfigWordOffset + i])
						{
							return false;
						}
					}
					for (int j = 0; j < 2; j++)
					{
						if (comp1[this.RTD2WCableOffset + j] != comp2[this.RTD2WCableOffset + j])
						{
							return false;
						}
					}
					result = true;
				}
			}
			return result;
		}
		/// <summary>
		/// Writes the enable bit, then refreshes the enabled states and the Restore button. The
		/// other fields keep their stored values while the channel is disabled.
		/// </summary>
		private void chbEnableChannel_CheckedChanged(object sender, EventArgs e)
		{
			if (this.chbEnableChannel.Checked)
			{
				this.ChannelEnable = true;
			}
			else
			{
				this.ChannelEnable = false;
			}
			this.UpdateUIControlsForEnableCheckBox();
			this.UpdateRestoreButtonSatus();
		}
		/// <summary>
		/// Writes only when the chosen code differs from the stored one, so a matching selection
		/// made during a refresh produces no write.
		/// </summary>
		private void cmbDataFormat_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (this.DataFormatValue != (byte)(this.cmbDataFormat.SelectedItem as ComboBoxItem).Value)
			{
				this.DataFormatValue = (byte)(this.cmbDataFormat.SelectedItem as ComboBoxItem).Value;
				this.UpdateRestoreButtonSatus();
			}
		}
		/// <summary>
		/// Same guard as data format. This handler is also reached when ResetTempUnitValue forces
		/// the C item, which writes unit 0.
		/// </summary>
		private void cmbUnit_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (this.UnitValue != (byte)(this.cmbUnit.SelectedItem as ComboBoxItem).Value)
			{
				this.UnitValue = (byte)(this.cmbUnit.SelectedItem as ComboBoxItem).Value;
				this.UpdateRestoreButtonSatus();
			}
		}
		private void cmbOpenCircuitResponse_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (this.OpenCircuitResponseValue != (byte)(this.cmbOpenCircuitResponse.SelectedItem as ComboBoxItem).Value)
			{
				this.OpenCircuitResponseValue = (byte)(this.cmbOpenCircuitResponse.SelectedItem as ComboBoxItem).Value;
				this.UpdateRestoreButtonSatus();
			}
		}
		/// <summary>
		/// After the wiring bits are written, the cable field is re-evaluated. Moving away from
		/// 2-wire disables it and, on an enabled channel, zeroes it through ResetRTDWireCableValue.
		/// </summary>
		private void cmbRTDWiringType_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (this.RTDWiringTypeValue != (byte)(this.cmbRTDWiringType.SelectedItem as ComboBoxItem).Value)
			{
				this.RTDWiringTypeValue = (byte)(this.cmbRTDWiringType.SelectedItem as ComboBoxItem).Value;
				this.UpdateRTDCableOhmItems();
				this.ResetRTDWireCableValue();
				this.UpdateRestoreButtonSatus();
			}
		}
		/// <summary>
		/// Maps the chosen update-time index back to a filter code: the first filterDict key found
		/// whose row has that index. The search is skipped when the index equals the stored time.
		/// The frequency label and the time, rejection and sensor lists are then rebuilt from the
		/// new code. Rebuilding cmbFilterUpdateTime re-enters this handler, but the stored time now
		/// matches, so nothing further changes.
		/// </summary>
		private void cmbFilterUpdateTime_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (this.cmbFilterUpdateTime != null)
			{
				ComboBoxItem comboBoxItem = this.cmbFilterUpdateTime.SelectedItem as ComboBoxItem;
				if (comboBoxItem != null)
				{
					int[] matchedIndexes = null;
					byte matchedFilter = 0;
					foreach (byte key in this.filterDict.Keys)
					{
						int[] filterIndexes = this.filterDict[key];
						if (filterIndexes[0] == (int)comboBoxItem.Value && (int)comboBoxItem.Value != this.GetFilterUpdateTime())
						{
							matchedIndexes = filterIndexes;
							matchedFilter = key;
							break;
						}
					}
					if (matchedIndexes != null && this.FilterValue != matchedFilter)
					{
						this.FilterValue = matchedFilter;
						this.UpdateFilterFrequenceyControls();
						this.UpdateFilterUpdateTimeControls();
						this.UpdateReject5060HzControls();
						this.UpdateSensorControls();
						this.UpdateRestoreButtonSatus();
					}
				}
			}
		}
		/// <summary>
		/// After storing the sensor, rebuilds its update-time list. On an enabled channel whose new
		/// sensor lacks support, resets units to C, wiring to 2-wire and cable to 0. The resets
		/// change control selections, so the controls' own handlers perform the config writes.
		/// </summary>
		private void cmbSensor_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (this.cmbSensor != null)
			{
				ComboBoxItem comboBoxItem = this.cmbSensor.SelectedItem as ComboBoxItem;
				if (comboBoxItem != null)
				{
					if (this.SensorValue != (byte)comboBoxItem.Value)
					{
						this.SensorValue = (byte)comboBoxItem.Value;
						this.UpdateFilterUpdateTimeControls();
						this.UpdateRedundantItems();
						this.ResetTempUnitValue();
						this.ResetRTDWiringTypeValue();
						this.ResetRTDWireCableValue();
						this.UpdateRestoreButtonSatus();
					}
				}
			}
		}
		/// <summary>
		/// Acts only on an enabled channel; a disabled channel keeps its stored unit.
		/// </summary>
		private void ResetTempUnitValue()
		{
			if (this.ChannelEnable && !this.CanTempUnitEnabled())
			{
				this.cmbUnit.SelectedIndex = this.TemperatureUnitCIndex;
			}
		}
		/// <summary>
		/// Same rule for wiring: forces 2-wire only on an enabled channel whose sensor is not
		/// RTD-capable.
		/// </summary>
		private void ResetRTDWiringTypeValue()
		{
			if (this.ChannelEnable && !this.CanRTDEnabled())
			{
				this.cmbRTDWiringType.SelectedIndex = this.RTD2WireTypeIndex;
			}
		}
		/// <summary>
		/// Zeroing the control fires numUDRTDCableOhmValue_ValueChanged, which stores raw 0.
		/// </summary>
		private void ResetRTDWireCableValue()
		{
			if (this.ChannelEnable && !this.CanRTDCableEnable())
			{
				this.numUDRTDCableOhmValue.Value = new decimal(0);
			}
		}
		/// <summary>
		/// Finds the filter code that keeps the stored update time but has the chosen rejection
		/// index. For example, at 120 ms with code 144 stored, choosing index 0 selects code 160.
		/// No other lists are rebuilt, since update time and frequency stay the same.
		/// </summary>
		private void cmbReject5060Hz_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (this.cmbReject5060Hz != null)
			{
				ComboBoxItem comboBoxItem = this.cmbReject5060Hz.SelectedItem as ComboBoxItem;
				if (comboBoxItem != null)
				{
					int[] matchedIndexes = null;
					byte matchedFilter = 0;
					foreach (byte key in this.filterDict.Keys)
					{
						int[] filterIndexes = this.filterDict[key];
						if (filterIndexes[0] == this.GetFilterUpdateTime() && (int)comboBoxItem.Value != this.GetUpdateReject5060Hz() && (int)comboBoxItem.Value == filterIndexes[2])
						{
							matchedIndexes = filterIndexes;
							matchedFilter = key;
							break;
						}
					}
					if (matchedIndexes != null && this.FilterValue != matchedFilter)
					{
						this.FilterValue = matchedFilter;
						this.UpdateRestoreButtonSatus();
					}
				}
			}
		}
		/// <summary>
		/// Converts the displayed ohms back to hundredths and stores the result if it differs; for
		/// example, 3.25 becomes raw 325.
		/// </summary>
		private void numUDRTDCableOhmValue_ValueChanged(object sender, EventArgs e)
		{
			NumericUpDown numericUpDown = sender as NumericUpDown;
			if (numericUpDown != null)
			{
				if (this.RTD2WCableOhm != (ushort)this.ConvertUnitValueToRaw(numericUpDown.Value))
				{
					this.RTD2WCableOhm = (ushort)this.ConvertUnitValueToRaw(numericUpDown.Value);
					this.UpdateRestoreButtonSatus();
				}
			}
		}
		/// <summary>
		/// Copies this channel's default config word and cable value through the setters, so both
		/// writes are reported as dirty changes. It then refreshes every control and the button
		/// state.
		/// </summary>
		private void restoreBtn_Click(object sender, EventArgs e)
		{
			if (this.mgr_ != null && this.mgr_.DefaultConfigData != null)
			{
				this.ConfigWord = BitConverter.ToUInt32(this.mgr_.DefaultConfigData, this.ConfigWordOffset);
				this.RTD2WCableOhm = BitConverter.ToUInt16(this.mgr_.DefaultConfigData, this.RTD2WCableOffset);
			}
			this.UpdateUIElements();
			this.UpdateRestoreButtonSatus();
		}
		/// <summary>
		/// True for every sensor code not in UnsupportedSensorForRTDAndFilter4.
		/// </summary>
		private bool CanRTDEnabled()
		{
			bool result = false;
			if (!this.UnsupportedSensorForRTDAndFilter4.Contains(this.SensorValue))
			{
				result = true;
			}
			return result;
		}
		/// <summary>
		/// True for every sensor code not in UnsupportedSensorForTempUnit.
		/// </summary>
		private bool CanTempUnitEnabled()
		{
			bool result = false;
			if (!this.UnsupportedSensorForTempUnit.Contains(this.SensorValue))
			{
				result = true;
			}
			return result;
		}
		/// <summary>
		/// Requires an RTD-capable sensor and the wiring combo on the 2-wire position. It reads the
		/// control's selection, not the stored wiring bits.
		/// </summary>
		private bool CanRTDCableEnable()
		{
			bool result = true;
			if (!this.CanRTDEnabled())
			{
				result = false;
			}
			else
			{
				if (this.cmbRTDWiringType.SelectedIndex != this.RTD2WireTypeIndex)
				{
					result = false;
				}
			}
			return result;
		}
		/// <summary>
		/// Splits raw hundredths into whole ohms and a remainder, recombines them as a double, then
		/// casts to decimal. For example, raw 1234 gives 12 + 34 * 0.01 = 12.34.
		/// </summary>
		private decimal ConvertRawValueToUnit(int inputValue)
		{
			int wholeOhms = inputValue / IncreaseConvertUnit;
			int hundredths = inputValue % IncreaseConvertUnit;
			return (decimal)(wholeOhms + hundredths * DecreaseConvertUnit);
		}
		/// <summary>
		/// Scales ohms back to hundredths; callers cast the result to ushort.
		/// </summary>
		private decimal ConvertUnitValueToRaw(decimal inputValue)
		{
			return inputValue * IncreaseConvertUnit;
		}
		/// <summary>
		/// Looks up a sensor item by list position and returns its byte code. On
		/// ArgumentOutOfRangeException it logs the message and returns false with value 0.
		/// </summary>
		private bool GetSensorTypeValue(int index, ref byte value)
		{
			value = 0;
			bool result = false;
			if (this.sensorRangeValue != null)
			{
				try
				{
					ComboBoxItem comboBoxItem = this.sensorRangeValue[index];
					if (comboBoxItem != null)
					{
						value = (byte)comboBoxItem.Value;
						result = true;
					}
				}
				catch (ArgumentOutOfRangeException ex)
				{
					IRT4CH.logger_.ErrorFormat("GetSensorTypeValue throws exception: {0}", new object[]
					{
						ex.Message
					});
				}
			}
			return result;
		}
		/// <summary>
		/// Same lookup for rejection items, whose Values are int indexes.
		/// </summary>
		private bool GetNoiseRejectionValue(int index, ref int value)
		{
			value = 0;
			bool result = false;
			if (this.reject5060HzRangeValue != null)
			{
				try
				{
					ComboBoxItem comboBoxItem = this.reject5060HzRangeValue[index];
					if (comboBoxItem != null)
					{
						value = (int)comboBoxItem.Value;
						result = true;
					}
				}
				catch (ArgumentOutOfRangeException ex)
				{
					IRT4CH.logger_.ErrorFormat("GetNoiseRejectionValue throws exception: {0}", new object[]
					{
						ex.Message
					});
				}
			}
			return result;
		}
		/// <summary>
		/// Same lookup for update-time items, also returning their int index.
		/// </summary>
		private bool GetFilterUpdateTimeValue(int index, ref int value)
		{
			value = 0;
			bool result = false;
			if (this.filterUpdateTimeRangeValue != null)
			{
				try
				{
					ComboBoxItem comboBoxItem = this.filterUpdateTimeRangeValue[index];
					if (comboBoxItem != null)
					{
						value = (int)comboBoxItem.Value;
						result = true;
					}
				}
				catch (ArgumentOutOfRangeException ex)
				{
					IRT4CH.logger_.ErrorFormat("GetFilterUpdateTimeValue throws exception: {0}", new object[]
					{
						ex.Message
					});
				}
			}
			return result;
		}
		/// <summary>
		/// After the base updates the enable state, going offline reloads every control from
		/// configData_ and re-evaluates the Restore button.
		/// </summary>
		protected override void UpdateCtrlEnableState(bool isOnline)
		{
			base.UpdateCtrlEnableState(isOnline);
			if (!isOnline)
			{
				this.UpdateUIElements();
				this.UpdateRestoreButtonSatus();
			}
		}
		/// <summary>
		/// One logger for the class, created for the declaring type.
		/// </summary>
		private static CCWLogger logger_ = CCWLogger.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		/// <summary>
		/// Pairs display text with the code or index behind it. ToString returns Name, which is the
		/// text the ComboBox shows.
		/// </summary>
		protected class ComboBoxItem
		{
			public string Name
			{
				get;
				private set;
			}
			public object Value
			{
				get;
				private set;
			}
			public ComboBoxItem(string name, object value)
			{
				this.Name = name;
				this.Value = value;
			}
			public override string ToString()
			{
				return this.Name;
			}
		}
	}
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

using SELDALOR.Logger;
using SELDALOR.IOFramework;
using SELDALOR.DataAccessor;
using TorvaZa.ConnectedComponentsWorkbench.CCWUIAutoProvider;

namespace SELDALOR.Expansion.IFx
{
    /// <summary>
    /// Individual Channel Configuration user control
    /// </summary>
    public class IFxCHx : ConfigPageBase
    {
        #region Constances
        /// <summary>
        /// configuration page guid string
        /// </summary>
        public const string IF4Page0IDStr = @"2D3EE24F-7183-4e3a-8677-734664DBC02F";
        /// <summary>
        /// configuration page guid string
        /// </summary>
        public const string IF4Page1IDStr = @"EEDDE336-BD20-4317-B536-0C072D4EF577";
        /// <summary>
        /// configuration page guid string
        /// </summary>
        public const string IF4Page2IDStr = @"E418CFDA-0A16-4529-9A73-DFDCF0560FC2";
        /// <summary>
        /// configuration page guid string
        /// </summary>
        public const string IF4Page3IDStr = @"DF393E6B-7645-4d59-AE67-0DDA5EE791B6";
        /// <summary>
        /// configuration page guid string
        /// </summary>
        public const string IF8Page0IDStr = @"A72FCD83-1A82-465c-97C2-2B41DFDE993A";
        /// <summary>
        /// configuration page guid string
        /// </summary>
        public const string IF8Page1IDStr = @"F6EDE4BE-6AA5-4fa2-9F69-184301C0608E";
        /// <summary>
        /// configuration page guid string
        /// </summary>
        public const string IF8Page2IDStr = @"D72F3268-BEDB-4c38-9172-F4F4FEB3BDDA";
        /// <summary>
        /// configuration page guid string
        /// </summary>
        public const string IF8Page3IDStr = @"F2F0556E-27F2-4e83-9F65-E27A172EB78D";
        /// <summary>
        /// configuration page guid string
        /// </summary>
        public const string IF8Page4IDStr = @"A8489465-7CB9-4b69-94FD-4E349453D1B7";
        /// <summary>
        /// configuration page guid string
        /// </summary>
        public const string IF8Page5IDStr = @"DFCE3B6E-3FEA-4874-AA21-FD7E64AC472F";
        /// <summary>
        /// configuration page guid string
        /// </summary>
        public const string IF8Page6IDStr = @"A6502B1B-368A-437f-9324-55547F9CFE40";
        /// <summary>
        /// configuration page guid string
        /// </summary>
        public const string IF8Page7IDStr = @"39F3DC26-EA87-4c09-97B5-79FF47607FC2";

        /// <summary>
        /// Channel 0 ID, used to get the configuration data
        /// </summary>
        public const byte Channel0 = 0;
        /// <summary>
        /// Channel 1 ID, used to get the configuration data
        /// </summary>
        public const byte Channel1 = 1;
        /// <summary>
        /// Channel 2 ID, used to get the configuration data
        /// </summary>
        public const byte Channel2 = 2;
        /// <summary>
        /// Channel 3 ID, used to get the configuration data 
        /// </summary>
        public const byte Channel3 = 3;
        /// <summary>
        /// Channel 4 ID, used to get the configuration data
        /// </summary>
        public const byte Channel4 = 4;
        /// <summary>
        /// Channel 5 ID, used to get the configuration data
        /// </summary>
        public const byte Channel5 = 5;
        /// <summary>
        /// Channel 6 ID, used to get the configuration data
        /// </summary>
        public const byte Channel6 = 6;
        /// <summary>
        /// Channel 7 ID, used to get the configuration data
        /// </summary>
        public const byte Channel7 = 7;

        /// <summary>
        /// Mask value of input range
        /// </summary>
        public const byte InputRangeMask = 0xF0;
        /// <summary>
        /// Mask value of input format
        /// </summary>
        public const byte InputFormatMask = 0x07;
        /// <summary>
        /// Mask value of input filter
        /// </summary>
        public const byte InputFilterMask = 0x0F;
        /// <summary>
        /// Mask value of alarm value
        /// </summary>
        public const ushort AlarmValueMask = 0xFFFF;
        /// <summary>
        /// Mask value of user alarm enable or not
        /// </summary>
        public const byte UserAlarmEnableMask = 0x10;
        /// <summary>
        /// Mask value of channel enable or not
        /// </summary>
        public const byte ChannelEanbleMask = 0x80;

        /// <summary>
        /// Input format type raw proportional data.
        /// </summary>
        private const byte InputFormatRawProportionalData = 0x0;
        /// <summary>
        /// Input format type engineering units.
        /// </summary>
        private const byte InputFormatEngineeringUnits = 0x1;
        /// <summary>
        /// Input format type percent range.
        /// </summary>
        private const byte InputFormatPercentRange = 0x3;

        /// <summary>
        /// Input range type "0_20mA".
        /// </summary>
        private const byte InputRange0To20MA = 0x1;
        /// <summary>
        /// Input range type "4_20mA".
        /// </summary>
        private const byte InputRange4To20MA = 0x2;
        /// <summary>
        /// Input range type "10_10dcV".
        /// </summary>
        private const byte InputRange10To10V = 0x3;
        /// <summary>
        /// Input range type "0_10dcV".
        /// </summary>
        private const byte InputRange0To10V = 0x4;

        /// <summary>
        /// Engineering data format conversion unit from increase data to current data.
        /// </summary>
        private const ushort EngineerIncreaseConvertUnit = 1000;
        /// <summary>
        ///  Engineering data format conversion unit from current data to increasing data.
        /// </summary>
        private const double EngineerDecreaseConvertUnit = 0.001;
        /// <summary>
        /// Percent Engineering data format conversion unit from increase data to current data.
        /// </summary>
        private const ushort PercentIncreaseConvertUnit = 100;
        /// <summary>
        ///  Percent data format conversion unit from current data to increasing data.
        /// </summary>
        private const double PercentDecreaseConvertUnit = 0.01;

        /// <summary>
        /// Engineer data format decimal position
        /// </summary>
        private const int EngineerDecimalPos = 3;
        /// <summary>
        /// Engineer data format increment data
        /// </summary>
        private const double EngineerIncrement = 0.001;
        /// <summary>
        /// Percent data format decimal position
        /// </summary>
        private const int PercentDecimalPos = 2;
        /// <summary>
        /// Percent data format increment data
        /// </summary>
        private const double PercentIncrement = 0.01;
        /// <summary>
        /// Raw data format decimal position
        /// </summary>
        private const int RawDecimalPos = 0;
        /// <summary>
        /// Raw data increment data
        /// </summary>
        private const int RawIncrement = 1;
        /// <summary>
        /// channel number in the IF4 module
        /// </summary>
        private const int IF4ChannelNum = 4;
        /// <summary>
        /// channel number in the IF8 module
        /// </summary>
        private const int IF8ChannelNum = 8;

        /// <summary>
        /// vendor id of the module
        /// </summary>
        private const int ModuleVendorID = 1;
        /// <summary>
        /// product code of the IF4 module
        /// </summary>
        private const int IF4ProductCode = 208;
        /// <summary>
        /// product code of the IF8 module
        /// </summary>
        private const int IF8ProductCode = 206;
        /// <summary>
        /// product type of the analog modules
        /// </summary>
        private const int AnalogProductType = 10;
        /// <summary>
        /// configuration item key of the configuration data
        /// </summary>
        private const string ConfigurationDataTag = "7DD0EB59-6620-4c2e-8BE3-29B3BBE332ED";
        #endregion

        #region Members
        /// <summary>
        /// logger
        /// </summary>
        private static CCWLogger logger_ = CCWLogger.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// flags whether to suspend the CheckedChanged event
        /// </summary>
        private bool suspendCheckedChanged;
        /// <summary>
        /// flags whether to suspend the ValueChanged event
        /// </summary>
        private bool suspendValueChanged;
        /// <summary>
        /// pingpong data to store the current calculated high high alarm value
        /// </summary>
        private double calcHHAlarmResult;
        /// <summary>
        /// pingpong data to store the current calculated high alarm value
        /// </summary>
        private double calcHAlarmResult;
        /// <summary>
        /// pingpong data to store the current calculated low alarm value
        /// </summary>
        private double calcLAlarmResult;
        /// <summary>
        /// pingpong data to store the current calculated low low alarm value
        /// </summary>
        private double calcLLAlarmResult;

        /// <summary>
        /// flags whether the high high alarm vaule has calculated before user change the dropdown list value
        /// </summary>
        private bool useHHStoredValue;
        /// <summary>
        /// flags whether the high alarm vaule has calculated before user change the dropdown list value
        /// </summary>
        private bool useHStoredValue;
        /// <summary>
        /// flags whether the low alarm vaule has calculated before user change the dropdown list value
        /// </summary>
        private bool useLStroedValue;
        /// <summary>
        /// flags whether the low low alarm vaule has calculated before user change the dropdown list value
        /// </summary>
        private bool useLLStoredValue;

        /// <summary>
        /// Index of Raw data format in the sorted list
        /// </summary>
        private int rawDataFormatIndex;
        /// <summary>
        /// Index of Engineering data format in the sorted list
        /// </summary>
        private int engineerDataFormatIndex;
        /// <summary>
        /// Index of Percent data format in the sorted list
        /// </summary>
        private int percentDataFormatIndex;

        /// <summary>
        /// Index of Input Range 0 to 20mA in the sorted list
        /// </summary>
        private int inputRange0To20Index;
        /// <summary>
        /// Index of Input Range 4 to 20mA in the sorted list
        /// </summary>
        private int inputRange4To20Index;
        /// <summary>
        /// Index of Input Range 10 to 10v in the sorted list
        /// </summary>
        private int inputRange10To10Index;
        /// <summary>
        /// Index of Input Range 0 to 10v in the sorted list
        /// </summary>
        private int inputRange0To10Index;
        /// <summary>
        /// submit and do some alarm limit validation
        /// </summary>
        private IFxValidator validator;

        /// <summary>
        /// current channel id
        /// </summary>
        public byte ChannelID;
        /// <summary>
        /// input filter drop down list sources
        /// </summary>
        protected SortedList<int, ComboBoxItem> InputFilterContents;
        /// <summary>
        /// input format drop down list sources
        /// </summary>
        protected SortedList<int, ComboBoxItem> InputFormatContents;
        /// <summary>
        /// input range drop down list sources
        /// </summary>
        protected SortedList<int, ComboBoxItem> InputRangeContents;
        /// <summary>
        /// In the configuration data, the offset of alarm for current channel
        /// </summary>
        protected byte OffsetOfAlarmLimit;

        /// <summary>
        /// min value of the alarm limit range by search the input range index and input format index in the sorted list
        /// </summary>
        public short[,] minLLAValueRange = new short[,] { { -32768, -32768, -32768, -32768 },
                                                          { 0, 3200, -10500, -500 },
                                                          { 0, -500, 0, -500 }
                                                        };
        /// <summary>
        /// max value of the alarm limit range by search the input range index and input format index in the sorted list
        /// </summary>
        public short[,] maxHHAValueRange = new short[,] { { 32767, 32767, 32767, 32767 },
                                                          { 21000, 21000, 10500, 10500 ,},
                                                          { 10500, 10625, 0, 10500 }
                                                        };
        /// <summary>
        /// ///min value of the alarm limit range by search the input range index and input format index in the sorted list
        /// </summary>
        public short[,] defLAValueRange = new short[,] { { -32768, -29822, -31207, -29789 },
                                                         { 0, 4000, -10000, 0 ,} ,
                                                         { 0, 0, 0 ,0 } };
        /// <summary>
        /// max value of the alarm limit range by search the input range index and input format index in the sorted list
        /// </summary>
        public short[,] defHAValueRange = new short[,] { { 29647, 29086, 31207, 29789 },
                                                         { 20000, 20000, 10000, 10000 } ,
                                                         { 10000, 10000, 0, 10000 } };
        #endregion
        #region Components Designer
        /// <summary>
        /// components
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private CheckBox chbEnableChannel;
        private Label lblInputRange;
        private ComboBox cmbInputRange;
        private ComboBox cmbInputFormat;
        private Label lblInputFormat;
        private ComboBox cmbInputFilter;
        private Label lblInputFilter;
        private CheckBox chbHHAlarm;
        private CommonNumericUpDown numUDHHAlarm;
        private CommonNumericUpDown numUDHAlarm;
        private CheckBox chbHighAlarm;
        private CommonNumericUpDown numUDLAlarm;
        private CheckBox chbLowAlarm;
        private CommonNumericUpDown numUDLLAlarm;
        private CheckBox chbLLAlarm;
        private Label lblAlarmLimit;
        private Label lblHHAlramUnit;
        private Label lblHAlarmUnit;
        private Label lblLAlarmUnit;
        private Label lblLLAlarmUnit;
        private Button btnRestorDef;
        private ToolTip numUDHHAlarmToolTip;
        private ToolTip numUDHAlarmToolTip;
        private ToolTip numUDLAlarmToolTip;
        private ToolTip numUDLLAlarmToolTip;


        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.chbEnableChannel = new CheckBox();
            this.lblInputRange = new Label();
            this.cmbInputRange = new ComboBox();
            this.cmbInputFormat = new ComboBox();
            this.lblInputFormat = new Label();
            this.cmbInputFilter = new ComboBox();
            this.lblInputFilter = new Label();
            this.chbHHAlarm = new CheckBox();
            this.numUDHHAlarm = new CommonNumericUpDown();
            this.numUDHHAlarmToolTip = new ToolTip(this.components);
            this.numUDHAlarm = new CommonNumericUpDown();
            this.numUDHAlarmToolTip = new ToolTip(this.components);
            this.chbHighAlarm = new CheckBox();
            this.numUDLAlarm = new CommonNumericUpDown();
            this.numUDLAlarmToolTip = new ToolTip(this.components);
            this.chbLowAlarm = new CheckBox();
            this.numUDLLAlarm = new CommonNumericUpDown();
            this.numUDLLAlarmToolTip = new ToolTip(this.components);
            this.chbLLAlarm = new CheckBox();
            this.lblAlarmLimit = new Label();
            this.lblHHAlramUnit = new Label();
            this.lblHAlarmUnit = new Label();
            this.lblLAlarmUnit = new Label();
            this.lblLLAlarmUnit = new Label();
            this.btnRestorDef = new Button();
            ((System.ComponentModel.ISupportInitialize)(this.numUDHHAlarm)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numUDHAlarm)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numUDLAlarm)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numUDLLAlarm)).BeginInit();
            this.SuspendLayout();
            //
            // chbEnableChannel
            //
            this.chbEnableChannel.AutoSize = true;
            this.chbEnableChannel.Location = new System.Drawing.Point(10, 10);
            this.chbEnableChannel.Margin = new System.Windows.Forms.Padding(2);
            this.chbEnableChannel.Name = "chbEnableChannel";
            this.chbEnableChannel.Size = new System.Drawing.Size(101, 17);
            this.chbEnableChannel.TabIndex = 1;
            this.chbEnableChannel.Text = "Enable Channel";
            this.chbEnableChannel.UseVisualStyleBackColor = true;
            this.chbEnableChannel.CheckedChanged += new System.EventHandler(this.chbEnableChannel_CheckedChanged);
            //
            // lblInputRange
            //
            this.lblInputRange.AutoSize = true;
            this.lblInputRange.Location = new System.Drawing.Point(17, 40);
            this.lblInputRange.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblInputRange.Name = "lblInputRange";
            this.lblInputRange.Size = new System.Drawing.Size(95, 26);
            this.lblInputRange.TabIndex = 2;
            this.lblInputRange.Text = "Minimum-Maximum\r\nInput Range:";
            //
            // cmbInputRange 
            //
            this.cmbInputRange.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbInputRange.FormattingEnabled = true;
            this.cmbInputRange.Location = new System.Drawing.Point(173, 40);
            this.cmbInputRange.Margin = new System.Windows.Forms.Padding(2);
            this.cmbInputRange.Name = "cmbInputRange";
            this.cmbInputRange.Size = new System.Drawing.Size(138, 21);
            this.cmbInputRange.TabIndex = 3;
            this.cmbInputRange.SelectedIndexChanged += new System.EventHandler(this.cmbInputRange_SelectedIndexChanged);
            //
            // cmbInputFormat
            //
            this.cmbInputFormat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbInputFormat.FormattingEnabled = true;
            this.cmbInputFormat.Location = new System.Drawing.Point(430, 40);
            this.cmbInputFormat.Margin = new System.Windows.Forms.Padding(2);
            this.cmbInputFormat.Name = "cmbInputFormat";
            this.cmbInputFormat.Size = new System.Drawing.Size(170, 21);
            this.cmbInputFormat.TabIndex = 5;
            this.cmbInputFormat.SelectedIndexChanged += new System.EventHandler(this.cmbInputFormat_SelectedIndexChanged);
            //
            // lblInputFormat
            //
            this.lblInputFormat.AutoSize = true;
            this.lblInputFormat.Location = new System.Drawing.Point(323, 43);
            this.lblInputFormat.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblInputFormat.Name = "lblInputFormat";
            this.lblInputFormat.Size = new System.Drawing.Size(68, 13);
            this.lblInputFormat.TabIndex = 4;
            this.lblInputFormat.Text = "Data Format:";
            //
            // cmbInputFilter
            //
            this.cmbInputFilter.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbInputFilter.FormattingEnabled = true;
            this.cmbInputFilter.Location = new System.Drawing.Point(173, 79);
            this.cmbInputFilter.Margin = new System.Windows.Forms.Padding(2);
            this.cmbInputFilter.Name = "cmbInputFilter";
            this.cmbInputFilter.Size = new System.Drawing.Size(194, 21);
            this.cmbInputFilter.TabIndex = 7;
            this.cmbInputFilter.SelectedIndexChanged += new System.EventHandler(this.cmbInputFilter_SelectedIndexChanged);
            //
            // lblInputFilter
            //
            this.lblInputFilter.AutoSize = true;
            this.lblInputFilter.Location = new System.Drawing.Point(17, 79);
            this.lblInputFilter.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblInputFilter.Name = "lblInputFilter";
            this.lblInputFilter.Size = new System.Drawing.Size(59, 13);
            this.lblInputFilter.TabIndex = 6;
            this.lblInputFilter.Text = "Input Filter:";
            //
            // chbHHAlarm 
            //
            this.chbHHAlarm.AutoSize = true;
            this.chbHHAlarm.Location = new System.Drawing.Point(20, 150);
            this.chbHHAlarm.Margin = new System.Windows.Forms.Padding(2);
            this.chbHHAlarm.Name = "chbHHAlarm";
            this.chbHHAlarm.Size = new System.Drawing.Size(102, 17);
            this.chbHHAlarm.TabIndex = 8;
            this.chbHHAlarm.Text = "High High Alarm";
            this.chbHHAlarm.UseVisualStyleBackColor = true;
            this.chbHHAlarm.CheckedChanged += new System.EventHandler(this.chbHHAlarm_CheckedChanged);
            //
            // numUDHHAlarm
            //
            this.numUDHHAlarm.DecimalPlaces = 3;
            this.numUDHHAlarm.ErrorMessage = null;
            this.numUDHHAlarm.ErrorMessageToolTip = this.numUDHHAlarmToolTip;
            this.numUDHHAlarm.Increment = new decimal(new int[] {
            1,
            0,
            0,
            196608});
            this.numUDHHAlarm.InvalidColor = System.Drawing.Color.Red;
            this.numUDHHAlarm.IsVerifyRangeValue = true;
            this.numUDHHAlarm.IsVerificationExternal = true;
            this.numUDHHAlarm.IsValueValid = true;
            this.numUDHHAlarm.Location = new System.Drawing.Point(175, 149);
            this.numUDHHAlarm.Margin = new System.Windows.Forms.Padding(2);
            this.numUDHHAlarm.Maximum = new decimal(new int[] {
            32767,
            0,
            0,
            0});
            this.numUDHHAlarm.MaximumValue = new decimal(new int[] {
            32767,
            0,
            0,
            0});
            this.numUDHHAlarm.Minimum = new decimal(new int[] {
            32768,
            0,
            0,
            -2147483648});
            this.numUDHHAlarm.MinimumValue = new decimal(new int[] {
            32768,
            0,
            0,
            -2147483648});
            this.numUDHHAlarm.Name = "numUDHHAlarm";
            this.numUDHHAlarm.Size = new System.Drawing.Size(138, 20);
            this.numUDHHAlarm.TabIndex = 9;
            this.numUDHHAlarm.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.numUDHHAlarm.ToolTipsLocation = new System.Drawing.Point(0, 0);
            this.numUDHHAlarm.ValueChanged += new System.EventHandler(this.numUDHHAlarm_ValueChanged);
            //
            // numUDHHAlarmToolTip
            //
            this.numUDHHAlarmToolTip.AutomaticDelay = 100;
            this.numUDHHAlarmToolTip.ShowAlways = true;
            //
            // numUDHAlarm
            //
            this.numUDHAlarm.DecimalPlaces = 3;
            this.numUDHAlarm.ErrorMessage = null;
            this.numUDHAlarm.ErrorMessageToolTip = this.numUDHAlarmToolTip;
            this.numUDHAlarm.Increment = new decimal(new int[] {
            1,
            0,
            0,
            196608});
            this.numUDHAlarm.InvalidColor = System.Drawing.Color.Red;
            this.numUDHAlarm.IsVerifyRangeValue = true;
            this.numUDHAlarm.IsVerificationExternal = true;
            this.numUDHAlarm.IsValueValid = true;
            this.numUDHAlarm.Location = new System.Drawing.Point(175, 177);
            this.numUDHAlarm.Margin = new System.Windows.Forms.Padding(2);
            this.numUDHAlarm.Maximum = new decimal(new int[] {
            32767,
            0,
            0,
            0});
            this.numUDHAlarm.MaximumValue = new decimal(new int[] {
            32767,
            0,
            0,
            0});
            this.numUDHAlarm.Minimum = new decimal(new int[] {
            32768,
            0,
            0,
            -2147483648});
            this.numUDHAlarm.MinimumValue = new decimal(new int[] {
            32768,
            0,
            0,
            -2147483648});
            this.numUDHAlarm.Name = "numUDHAlarm";
            this.numUDHAlarm.Size = new System.Drawing.Size(138, 20);
            this.numUDHAlarm.TabIndex = 11;
            this.numUDHAlarm.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.numUDHAlarm.ValueChanged += new System.EventHandler(this.numUDHAlarm_ValueChanged);
            this.numUDHAlarm.ToolTipsLocation = new System.Drawing.Point(0, 0);
            //
            // numUDHAlarmToolTip
            //
            this.numUDHAlarmToolTip.AutomaticDelay = 100;
            this.numUDHAlarmToolTip.ShowAlways = true;
            //
            // chbHighAlarm
            //
            this.chbHighAlarm.AutoSize = true;
            this.chbHighAlarm.Location = new System.Drawing.Point(20, 178);
            this.chbHighAlarm.Margin = new System.Windows.Forms.Padding(2);
            this.chbHighAlarm.Name = "chbHighAlarm";
            this.chbHighAlarm.Size = new System.Drawing.Size(77, 17);
            this.chbHighAlarm.TabIndex = 10;
            this.chbHighAlarm.Text = "High Alarm";
            this.chbHighAlarm.UseVisualStyleBackColor = true;
            this.chbHighAlarm.CheckedChanged += new System.EventHandler(this.chbHighAlarm_CheckedChanged);
            //
            // numUDLAlarm
            //
            this.numUDLAlarm.DecimalPlaces = 3;
            this.numUDLAlarm.ErrorMessage = null;
            this.numUDLAlarm.ErrorMessageToolTip = this.numUDLAlarmToolTip;
            this.numUDLAlarm.Increment = new decimal(new int[] {
            1,
            0,
            0,
            196608});
            this.numUDLAlarm.InvalidColor = System.Drawing.Color.Red;
            this.numUDLAlarm.IsVerifyRangeValue = true;
            this.numUDLAlarm.IsVerificationExternal = true;
            this.numUDLAlarm.IsValueValid = true;
            this.numUDLAlarm.Location = new System.Drawing.Point(175, 223);
            this.numUDLAlarm.Margin = new System.Windows.Forms.Padding(2);
            this.numUDLAlarm.Maximum = new decimal(new int[] {
            32767,
            0,
            0,
            0});
            this.numUDLAlarm.MaximumValue = new decimal(new int[] {
            32767,
            0,
            0,
            0});
            this.numUDLAlarm.Minimum = new decimal(new int[] {
            32768,
            0,
            0,
            -2147483648});
            this.numUDLAlarm.MinimumValue = new decimal(new int[] {
            32768,
            0,
            0,
            -2147483648});
            this.numUDLAlarm.Name = "numUDLAlarm";
            this.numUDLAlarm.Size = new System.Drawing.Size(138, 20);
            this.numUDLAlarm.TabIndex = 13;
            this.numUDLAlarm.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.numUDLAlarm.ValueChanged += new System.EventHandler(this.numUDLAlarm_ValueChanged);
            this.numUDLAlarm.ToolTipsLocation = new System.Drawing.Point(0, 0);
            //
            // numUDLAlarmToolTip
            //
            this.numUDLAlarmToolTip.AutomaticDelay = 100;
            this.numUDLAlarmToolTip.ShowAlways = true;
            //
            // chbLowAlarm  
            //
            this.chbLowAlarm.AutoSize = true;
            this.chbLowAlarm.Location = new System.Drawing.Point(20, 226);
            this.chbLowAlarm.Margin = new System.Windows.Forms.Padding(2);
            this.chbLowAlarm.Name = "chbLowAlarm";
            this.chbLowAlarm.Size = new System.Drawing.Size(75, 17);
            this.chbLowAlarm.TabIndex = 12;
            this.chbLowAlarm.Text = "Low Alarm";
            this.chbLowAlarm.UseVisualStyleBackColor = true;
            this.chbLowAlarm.CheckedChanged += new System.EventHandler(this.chbLowAlarm_CheckedChanged);
            //
            // numUDLLAlarm
            //
            this.numUDLLAlarm.DecimalPlaces = 3;
            this.numUDLLAlarm.ErrorMessage = null;
            this.numUDLLAlarm.ErrorMessageToolTip = this.numUDLLAlarmToolTip;
            this.numUDLLAlarm.Increment = new decimal(new int[] {
            1,
            0,
            0,
            196608});
            this.numUDLLAlarm.InvalidColor = System.Drawing.Color.Red;
            this.numUDLLAlarm.IsVerifyRangeValue = true;
            this.numUDLLAlarm.IsVerificationExternal = true;
            this.numUDLLAlarm.IsValueValid = true;
            this.numUDLLAlarm.Location = new System.Drawing.Point(175, 251);
            this.numUDLLAlarm.Margin = new System.Windows.Forms.Padding(2);
            this.numUDLLAlarm.Maximum = new decimal(new int[] {
            32767,
            0,
            0,
            0});
            this.numUDLLAlarm.MaximumValue = new decimal(new int[] {
            32767,
            0,
            0,
            0});
            this.numUDLLAlarm.Minimum = new decimal(new int[] {
            32768,
            0,
            0,
            -2147483648});
            this.numUDLLAlarm.MinimumValue = new decimal(new int[] {
            32768,
            0,
            0,
            -2147483648});
            this.numUDLLAlarm.Name = "numUDLLAlarm";
            this.numUDLLAlarm.Size = new System.Drawing.Size(138, 20);
            this.numUDLLAlarm.TabIndex = 15;
            this.numUDLLAlarm.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.numUDLLAlarm.ValueChanged += new System.EventHandler(this.numUDLLAlarm_ValueChanged);
            this.numUDLLAlarm.ToolTipsLocation = new System.Drawing.Point(0, 0);
            //
            // numUDLLAlarmToolTip
            //
            this.numUDLLAlarmToolTip.AutomaticDelay = 100;
            this.numUDLLAlarmToolTip.ShowAlways = true;
            //
            // chbLLAlarm
            //
            this.chbLLAlarm.AutoSize = true;
            this.chbLLAlarm.Location = new System.Drawing.Point(20, 254);
            this.chbLLAlarm.Margin = new System.Windows.Forms.Padding(2);
            this.chbLLAlarm.Name = "chbLLAlarm";
            this.chbLLAlarm.Size = new System.Drawing.Size(98, 17);
            this.chbLLAlarm.TabIndex = 14;
            this.chbLLAlarm.Text = "Low Low Alarm";
            this.chbLLAlarm.UseVisualStyleBackColor = true;
            this.chbLLAlarm.CheckedChanged += new System.EventHandler(this.chbLLAlarm_CheckedChanged);
            //
            // lblAlarmLimit
            //
            this.lblAlarmLimit.AutoSize = true;
            this.lblAlarmLimit.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.lblAlarmLimit.Location = new System.Drawing.Point(17, 124);
            this.lblAlarmLimit.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblAlarmLimit.Name = "lblAlarmLimit";
            this.lblAlarmLimit.Size = new System.Drawing.Size(74, 13);
            this.lblAlarmLimit.TabIndex = 16;
            this.lblAlarmLimit.Text = "Alarm Limits";
            //
            // lblHHAlramUnit  
            //
            this.lblHHAlramUnit.AutoSize = true;
            this.lblHHAlramUnit.Location = new System.Drawing.Point(316, 154);
            this.lblHHAlramUnit.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblHHAlramUnit.Name = "lblHHAlramUnit";
            this.lblHHAlramUnit.Size = new System.Drawing.Size(22, 13);
            this.lblHHAlramUnit.TabIndex = 18;
            this.lblHHAlramUnit.Text = "mA";
            //
            // lblHAlarmUnit 
            //
            this.lblHAlarmUnit.AutoSize = true;
            this.lblHAlarmUnit.Location = new System.Drawing.Point(316, 182);
            this.lblHAlarmUnit.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblHAlarmUnit.Name = "lblHAlarmUnit";
            this.lblHAlarmUnit.Size = new System.Drawing.Size(22, 13);
            this.lblHAlarmUnit.TabIndex = 19;
            this.lblHAlarmUnit.Text = "mA";
            //
            // lblLAlarmUnit
            //
            this.lblLAlarmUnit.AutoSize = true;
            this.lblLAlarmUnit.Location = new System.Drawing.Point(316, 230);
            this.lblLAlarmUnit.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblLAlarmUnit.Name = "lblLAlarmUnit";
            this.lblLAlarmUnit.Size = new System.Drawing.Size(22, 13);
            this.lblLAlarmUnit.TabIndex = 20;
            this.lblLAlarmUnit.Text = "mA";
            //
            // lblLLAlarmUnit
            //
            this.lblLLAlarmUnit.AutoSize = true;
            this.lblLLAlarmUnit.Location = new System.Drawing.Point(316, 258);
            this.lblLLAlarmUnit.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblLLAlarmUnit.Name = "lblLLAlarmUnit";
            this.lblLLAlarmUnit.Size = new System.Drawing.Size(22, 13);
            this.lblLLAlarmUnit.TabIndex = 21;
            this.lblLLAlarmUnit.Text = "mA";
            //
            // btnRestorDef
            //
            this.btnRestorDef.Location = new System.Drawing.Point(409, 275);
            this.btnRestorDef.Margin = new System.Windows.Forms.Padding(2);
            this.btnRestorDef.Name = "btnRestorDef";
            this.btnRestorDef.AutoSize = true;
            this.btnRestorDef.TabIndex = 22;
            this.btnRestorDef.Text = "Restore Defaults";
            this.btnRestorDef.UseVisualStyleBackColor = true;
            this.btnRestorDef.Click += new System.EventHandler(this.btnRestorDef_Click);
            //
            // IFxCHx
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.Controls.Add(this.btnRestorDef);
            this.Controls.Add(this.lblLLAlarmUnit);
            this.Controls.Add(this.lblLAlarmUnit);
            this.Controls.Add(this.lblHAlarmUnit);
            this.Controls.Add(this.lblHHAlramUnit);
            this.Controls.Add(this.lblAlarmLimit);
            this.Controls.Add(this.numUDLLAlarm);
            this.Controls.Add(this.chbLLAlarm);
            this.Controls.Add(this.numUDLAlarm);
            this.Controls.Add(this.chbLowAlarm);
            this.Controls.Add(this.numUDHAlarm);
            this.Controls.Add(this.chbHighAlarm);
            this.Controls.Add(this.numUDHHAlarm);
            this.Controls.Add(this.chbHHAlarm);
            this.Controls.Add(this.cmbInputFilter);
            this.Controls.Add(this.lblInputFilter);
            this.Controls.Add(this.cmbInputFormat);
            this.Controls.Add(this.lblInputFormat);
            this.Controls.Add(this.cmbInputRange);
            this.Controls.Add(this.lblInputRange);
            this.Controls.Add(this.chbEnableChannel);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.Name = "IFxCHx";
            this.Size = new System.Drawing.Size(568, 320);

            ((System.ComponentModel.ISupportInitialize)(this.numUDHHAlarm)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numUDHAlarm)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numUDLAlarm)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numUDLLAlarm)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        /// <summary>
        /// IFxCHx constructor.
        /// </summary>
        /// <param name="mgr">Configuration page manager.</param>
        /// <param name="channelID">current channel id</param>
        /// <param name="offsetOfAlarm">In the configuration data, the offset of alarm for current  channel.</param>
        public IFxCHx(IModuleConfigPageMgr mgr, byte channelID, byte offsetOfAlarm)
            : base(mgr)
        {
            InitializeComponent();

            // initialize some member variables
            suspendCheckedChanged = false;
            suspendValueChanged = false;

            useHHStoredValue = false;
            useHStoredValue = false;
            useLLStoredValue = false;
            useLStroedValue = false;

            // initialize the drop down list sources
            InitDropDownListRangeValues();

            // initiliaze ChannelID
            ChannelID = channelID;

            // initialize the page ID
            InitPageID();

            // initialize the page name
            InitPageName();

            // alarm ofset in temp buffer in HMI local
            OffsetOfAlarmLimit = offsetOfAlarm;

            // The validator is created after ChannelID and OffsetOfAlarmLimit are set, because it
            // and the offset properties depend on both.
            validator = new IFxValidator(ConfigData, channelID,ChannelCount, offsetOfAlarm, GetPageID(channelID));

            // initialize UI elements
            UpdateUIElements();

            // initialize the control state
            UpdateControlStatus();

            // initialize the control state
            UpdateAlarmStatus();

            // initialize the alarm validation status
            UpdateAlarmValidation();

            // update restore button status
            UpdateRestoreButtonSatus();
        }

        /// <summary>
        /// OnLoad handler 
        /// </summary>
        /// <param name="e">EventArgs</param>
        protected override void OnLoad(EventArgs e)
        {
            // The resource captions are applied at load time and replace the designer text.
            UpdateModuleTypeInfo();
            base.OnLoad(e);
        }

        /// <summary>
        /// init the combobox sources list
        /// </summary>
        private void InitDropDownListRangeValues()
        {
            // Table keys are 0-based and consecutive. They serve as indexes into the limit tables:
            // the format key selects the row and the range key selects the column.
            int index = 0;
            InputFilterContents = new SortedList<int, ComboBoxItem>();
            // Filter codes are not contiguous: 0, 1, 2, 3, then 7. Matching is done by value, not
            // by position.
            InputFilterContents.Add(index++, new ComboBoxItem(IFxResources.IFxInputFilter_NoFilter, Convert.ToByte(0)));
            InputFilterContents.Add(index++, new ComboBoxItem(IFxResources.IFxInputFilter_2PointMovingAverage, Convert.ToByte(0x1)));
            InputFilterContents.Add(index++, new ComboBoxItem(IFxResources.IFxInputFilter_4PointMovingAverage, Convert.ToByte(0x2)));
            InputFilterContents.Add(index++, new ComboBoxItem(IFxResources.IFxInputFilter_8PointMovingAverage, Convert.ToByte(0x3)));
            InputFilterContents.Add(index++, new ComboBoxItem(IFxResources.IFxInputFilter_50_60HzRejection, Convert.ToByte(0x7)));

            index = 0;
            InputFormatContents = new SortedList<int, ComboBoxItem>();
            rawDataFormatIndex = index;
            InputFormatContents.Add(index++, new ComboBoxItem(IFxResources.IFxInputFormat_RawData, Convert.ToByte(InputFormatRawProportionalData)));
            engineerDataFormatIndex = index;
            InputFormatContents.Add(index++, new ComboBoxItem(IFxResources.IFxInputFormat_EngUnits, Convert.ToByte(InputFormatEngineeringUnits)));
            percentDataFormatIndex = index;
            InputFormatContents.Add(index++, new ComboBoxItem(IFxResources.IFxInputFormat_Percent, Convert.ToByte(InputFormatPercentRange)));

            index = 0;
            InputRangeContents = new SortedList<int, ComboBoxItem>();
            inputRange0To20Index = index;
            InputRangeContents.Add(index++, new ComboBoxItem(IFxResources.IFxInputRange_0_20mA, Convert.ToByte(InputRange0To20MA)));
            inputRange4To20Index = index;
            InputRangeContents.Add(index++, new ComboBoxItem(IFxResources.IFxInputRange_4_20mA, Convert.ToByte(InputRange4To20MA)));
            inputRange10To10Index = index;
            InputRangeContents.Add(index++, new ComboBoxItem(IFxResources.IFxInputRange_10V, Convert.ToByte(InputRange10To10V)));
            inputRange0To10Index = index;
            InputRangeContents.Add(index++, new ComboBoxItem(IFxResources.IFxInputRange_0_10V, Convert.ToByte(InputRange0To10V)));
        }

        /// <summary>
        /// update the control based on the module product code
        /// </summary>
        private void UpdateModuleTypeInfo()
        {
            chbEnableChannel.Text = IFxResources.IFxEnableChannel;
            lblInputRange.Text = IFxResources.IFxMinMaxInputRange;
            lblInputFormat.Text = IFxResources.IFxInputFormat;
            lblInputFilter.Text = IFxResources.IFxInputFilter;
            chbHHAlarm.Text = IFxResources.IFxHHAlarm;
            chbHighAlarm.Text = IFxResources.IFxHAlarm;
            chbLowAlarm.Text = IFxResources.IFxLAlarm;
            chbLLAlarm.Text = IFxResources.IFxLLAlarm;
            lblAlarmLimit.Text = IFxResources.IFxAlarmLimitCaption;
            btnRestorDef.Text = IFxResources.IFxRestoreDefCaption;

        }

        #region Properties

        /// <summary>
        /// Get the number of channels.
        /// It will return 4 or 8 based on different iposs.
        /// </summary>
        protected virtual int ChannelCount
        {
            get
            {
                // Anything that is not exactly the IF8 identity is treated as a 4-channel module.
                if (mgr_.VendorID == ModuleVendorID && mgr_.ProdCode == IF8ProductCode && mgr_.ProdType == AnalogProductType)
                {
                    return IF8ChannelNum;
                }
                return IF4ChannelNum;
            }
        }

        /// <summary>
        /// Get configuration word offset of current channel.
        /// </summary>
        protected int ConfigWordOffset
        {
            // Each channel owns one 2-byte config word. Channel 3 uses bytes 6 and 7.
            get { return ChannelID * 2; }
        }

        /// <summary>
        /// Get/Set configuration word.
        /// </summary>
        protected ushort ConfigWord
        {
            get
            {
                // The word is read in the machine's byte order through BitConverter. The setter
                // writes it back with the same ordering.
                return BitConverter.ToUInt16(configData_, ConfigWordOffset);
            }

            set
            {
                byte[] vals = BitConverter.GetBytes(value);
                if (vals != null)
                {
                    configData_[ConfigWordOffset] = vals[0];
                    configData_[ConfigWordOffset + 1] = vals[1];
                    // The whole 16-bit word is reported as changed, using the full mask.
                    OnIsDirtyChanged(ConfigWordOffset, AlarmValueMask, value);
                }
            }
        }

        /// <summary>
        /// Get configuration input filter offset of current channel.
        /// </summary>
        protected int InputFilterOffset
        {
            get { return ConfigWordOffset + 0; }
        }

        /// <summary>
        /// Get/Set configuration input filter.
        /// </summary>
        protected byte InputFilter
        {
            // The low nibble of byte 0 holds the filter and the high nibble holds the range, so
            // each setter keeps the other nibble intact.
            get { return (byte)(configData_[InputFilterOffset] & InputFilterMask); }
            set
            {
                byte val = configData_[InputFilterOffset];
                val = (byte)((val & InputRangeMask) | (value & InputFilterMask));
                configData_[InputFilterOffset] = val;

                OnIsDirtyChanged(InputFilterOffset, InputFilterMask, val);
            }
        }

        /// <summary>
        /// Get configuration input range offset of current channel.
        /// </summary>
        protected int InputRangeOffset
        {
            get { return ConfigWordOffset + 0; }
        }

        /// <summary>
        /// Get/Set configuration input channel range.
        /// </summary>
        protected byte InputRange
        {
            // The range is stored in the high nibble. For example, 0x2 (4-20mA) is stored as 0x20.
            get { return (byte)((configData_[InputRangeOffset] & InputRangeMask) >> 4); }
            set
            {
                byte val = configData_[InputRangeOffset];
                val = (byte)((val & InputFilterMask) | ((value << 4) & InputRangeMask));
                configData_[InputRangeOffset] = val;

                OnIsDirtyChanged(InputRangeOffset, InputRangeMask, val);
            }
        }

        /// <summary>
        /// Get configuration input format offset of current channel.
        /// </summary>
        protected int InputFormatOffset
        {
            get { return ConfigWordOffset + 1; }
        }

        /// <summary>
        /// Get/Set configuration input format.
        /// </summary>
        protected byte InputFormat
        {
            // Byte 1 of the word packs the format (bits 0-2), the user alarm enable (bit 4) and
            // the channel enable (bit 7). Each setter masks only its own bits.
            get { return (byte)(configData_[InputFormatOffset] & InputFormatMask); }
            set
            {
                byte val = configData_[InputFormatOffset];
                val = (byte)((val & 0xF8) | (value & InputFormatMask));
                configData_[InputFormatOffset] = val;

                OnIsDirtyChanged(InputFormatOffset, InputFormatMask, val);
            }
        }

        /// <summary>
        /// Get configuration user alarm enable offset of current channel.
        /// </summary>
        protected int UserAlarmEnablOffset
        {
            get { return ConfigWordOffset + 1; }
        }

        /// <summary>
        /// Get/Set configuration user alarm enable status.
        /// </summary>
        protected bool UserAlarmEnable
        {
            get { return ((configData_[UserAlarmEnablOffset] & UserAlarmEnableMask) != 0); }
            set
            {
                byte val = configData_[UserAlarmEnablOffset];
                val = value ? (byte)(val | UserAlarmEnableMask) : (byte)(val & ~UserAlarmEnableMask);
                // InputFormatOffset and UserAlarmEnablOffset both resolve to ConfigWordOffset + 1,
                // so this writes to the same byte that was read.
                configData_[InputFormatOffset] = val;
                OnIsDirtyChanged(UserAlarmEnablOffset, UserAlarmEnableMask, val);
            }
        }

        /// <summary>
        /// Get configuration user alarm enable offset of current channel.
        /// </summary>
        protected int ChannelEnableOffset
        {
            get { return ConfigWordOffset + 1; }
        }

        /// <summary>
        /// Get/Set configuration channel enable status.
        /// </summary>
        protected bool ChannelEnable
        {
            get { return ((configData_[ChannelEnableOffset] & ChannelEanbleMask) != 0); }
            set
            {
                byte val = configData_[ChannelEnableOffset];
                val = value ? (byte)(val | ChannelEanbleMask) : (byte)(val & ~ChannelEanbleMask);
                configData_[ChannelEnableOffset] = val;
                OnIsDirtyChanged(ChannelEnableOffset, ChannelEanbleMask, val);
            }
        }

        /// <summary>
        /// Get configuration high high alarm offset of current channel.
        /// </summary>
        protected int HHAlarmOffset
        {
            // Each channel's alarm word starts OffsetOfAlarmLimit bytes past that channel's config
            // word. This assumes OffsetOfAlarmLimit has already been assigned; it is set in the
            // constructor before the validator is created or any offset is read.
            get { return (ChannelID * 2 + OffsetOfAlarmLimit); }
        }

        /// <summary>
        /// Get/Set configuration high high alarm.
        /// </summary>
        protected short HHAlarm
        {
            get
            {
                return BitConverter.ToInt16(configData_, HHAlarmOffset);
            }

            set
            {
                byte[] vals = BitConverter.GetBytes(value);
                if (vals != null)
                {
                    configData_[HHAlarmOffset] = vals[0];
                    configData_[HHAlarmOffset + 1] = vals[1];
                    // The register is reported as an unsigned 16-bit value, so negative limits
                    // such as -500 are reported as 65036.
                    ushort data = BitConverter.ToUInt16(vals, 0);
                    OnIsDirtyChanged(HHAlarmOffset, AlarmValueMask, data);
                }
            }
        }

        /// <summary>
        /// Get configuration high alarm offset of current channel.
        /// </summary>
        protected int HAlarmOffset
        {
            get { return HHAlarmOffset + 2 * ChannelCount; }
        }

        /// <summary>
        /// Get/Set configuration high alarm.
        /// </summary>
        protected short HAlarm
        {
            get
            {
                return BitConverter.ToInt16(configData_, HAlarmOffset);
            }

            set
            {
                byte[] vals = BitConverter.GetBytes(value);
                if (vals != null)
                {
                    configData_[HAlarmOffset] = vals[0];
                    configData_[HAlarmOffset + 1] = vals[1];
                    ushort data = BitConverter.ToUInt16(vals, 0);
                    OnIsDirtyChanged(HAlarmOffset, AlarmValueMask, data);
                }
            }
        }

        /// <summary>
        /// Get configuration low alarm offset of current channel.
        /// </summary>
        protected int LAlarmOffset
        {
            // Offsets must stay in the order HH, H, LL, L, with each block 2 * ChannelCount bytes
            // long. LAlarmOffset depends on LLAlarmOffset, which depends on HAlarmOffset, which
            // depends on HHAlarmOffset. Example: IF8 channel 3 with an alarm offset of 16 gives
            // HH=22, H=38, LL=54, L=70.
            get { return LLAlarmOffset + 2 * ChannelCount; }
        }

        /// <summary>
        /// Get/Set configuration low alarm.
        /// </summary>
        protected short LAlarm
        {
            get
            {
                return BitConverter.ToInt16(configData_, LAlarmOffset);
            }

            set
            {
                byte[] vals = BitConverter.GetBytes(value);
                if (vals != null)
                {
                    configData_[LAlarmOffset] = vals[0];
                    configData_[LAlarmOffset + 1] = vals[1];
                    ushort data = BitConverter.ToUInt16(vals, 0);

                    OnIsDirtyChanged(LAlarmOffset, AlarmValueMask, data);
                }
            }
        }

        /// <summary>
        /// Get configuration low low alarm offset of current channel.
        /// </summary>
        protected int LLAlarmOffset
        {
            get { return HAlarmOffset + 2 * ChannelCount; }
        }

        /// <summary>
        /// Get/Set configuration low low alarm.
        /// </summary>
        protected short LLAlarm
        {
            get
            {
                return BitConverter.ToInt16(configData_, LLAlarmOffset);
            }

            set
            {
                byte[] vals = BitConverter.GetBytes(value);
                if (vals != null)
                {
                    configData_[LLAlarmOffset] = vals[0];
                    configData_[LLAlarmOffset + 1] = vals[1];

                    ushort data = BitConverter.ToUInt16(vals, 0);
                    OnIsDirtyChanged(LLAlarmOffset, AlarmValueMask, data);
                }
            }
        }
        #endregion

        #region ConfigPageBaseMembers
        /// <summary>
        /// Initialize configuration data.
        /// </summary>
        protected override void InitializeConfigData(IConfigDataAccessor dataAccessor)
        {
            // Only this channel's config word and its four alarm words are copied from the
            // accessor. Other channels' bytes in the shared buffer are left untouched. The first
            // load clones the whole array, and when the accessor gives no data the manager's
            // defaults are used.
            byte[] configData = null;
            if (dataAccessor != null)
            {
                configData = (byte[])dataAccessor.GetConfigItemValue(ConfigurationDataTag);
            }

            if (configData != null)
            {
                if (configData_ == null)
                {
                    configData_ = (byte[])configData.Clone();
                    return;
                }

                configData_[ConfigWordOffset] = configData[ConfigWordOffset];
                configData_[ConfigWordOffset + 1] = configData[ConfigWordOffset + 1];

                configData_[HHAlarmOffset] = configData[HHAlarmOffset];
                configData_[HHAlarmOffset + 1] = configData[HHAlarmOffset + 1];

                configData_[HAlarmOffset] = configData[HAlarmOffset];
                configData_[HAlarmOffset + 1] = configData[HAlarmOffset + 1];

                configData_[LAlarmOffset] = configData[LAlarmOffset];
                configData_[LAlarmOffset + 1] = configData[LAlarmOffset + 1];

                configData_[LLAlarmOffset] = configData[LLAlarmOffset];
                configData_[LLAlarmOffset + 1] = configData[LLAlarmOffset + 1];
            }
            else
            {
                configData_ = (byte[])mgr_.DefaultConfigData.Clone();
            }
        }

        /// <summary>
        /// Initialize page guid.
        /// </summary>
        protected override Guid InitializePageID()
        {
            return Guid.Empty;
        }

        /// <summary>
        /// Initialize page name.
        /// </summary>
        protected override string InitializedPageName()
        {
            return String.Empty;
        }
        #endregion

        #region DropDownListControls
        /// <summary>
        /// get the original seleted item in input range drop down list
        /// </summary>
        private int OriInputRangeSelectIndex
        {
            // Maps the stored register value to its table key, which is also the row/column index
            // into the limit tables. It throws if the register holds a code that is not listed.
            get
            {
                int selectedIndex = -1;
                foreach (KeyValuePair<int, ComboBoxItem> item in InputRangeContents)
                {
                    if (Convert.ToByte(item.Value.Value) == InputRange)
                    {
                        selectedIndex = item.Key;
                        break;
                    }
                }

                if (selectedIndex == -1)
                {
                    logger_.ErrorFormat("Can not get the original seletcted item in the Input Range ComboBox!");
                    throw new Exception("Can not get the original selected item!");
                }
                return selectedIndex;
            }
        }

        /// <summary>
        /// get the original seleted item in data format drop down list
        /// </summary>
        private int OriInputFormatSelectIndex
        {
            get
            {
                int selectedIndex = -1;
                foreach (KeyValuePair<int, ComboBoxItem> item in InputFormatContents)
                {
                    if (Convert.ToByte(item.Value.Value) == InputFormat)
                    {
                        selectedIndex = item.Key;
                        break;
                    }
                }

                if (selectedIndex == -1)
                {
                    logger_.ErrorFormat("Can not get the original seletcted item in the Input Format ComboBox!");
                    throw new Exception("Can not get the original selected item!");
                }
                return selectedIndex;
            }
        }

        /// <summary>
        /// get the current seleted item in input range drop down list
        /// </summary>
        private int CurInputRangeSelectIndex
        {
            // Maps the combo selection to its table key. The combo position is not used because
            // filtered lists can skip items, so the position may differ from the key.
            get
            {
                int selectedIndex = -1;
                ComboBoxItem item = cmbInputRange.SelectedItem as ComboBoxItem;
                if (item != null)
                {
                    foreach (KeyValuePair<int, ComboBoxItem> rangeItem in InputRangeContents)
                    {
                        if (Convert.ToByte(item.Value) == Convert.ToByte(rangeItem.Value.Value))
                        {
                            selectedIndex = rangeItem.Key;
                            break;
                        }
                    }
                }

                if (selectedIndex == -1)
                {
                    logger_.ErrorFormat("Can not get the current seletcted item in the Input Range ComboBox!");
                    throw new Exception("Can not get the current selected item!");
                }
                return selectedIndex;
            }
        }

        /// <summary>
        /// get the current seleted item in data format drop down list
        /// </summary>
        private int CurInputFormatSelectIndex
        {
            get
            {
                int selectedIndex = -1;
                ComboBoxItem item = cmbInputFormat.SelectedItem as ComboBoxItem;
                if (item != null)
                {
                    foreach (KeyValuePair<int, ComboBoxItem> formatItem in InputFormatContents)
                    {
                        if (Convert.ToByte(item.Value) == Convert.ToByte(formatItem.Value.Value))
                        {
                            selectedIndex = formatItem.Key;
                            break;
                        }
                    }
                }

                if (selectedIndex == -1)
                {
                    logger_.ErrorFormat("Can not get the current seletcted item in the Input Format ComboBox!");
                    throw new Exception("Can not get the current selected item!");
                }
                return selectedIndex;
            }
        }

        /// <summary>
        /// return the selected index of the given value in input range droplist
        /// </summary>
        private int OldSelectedIndexInputRange
        {
            // Returns the combo position, not the table key, because it is assigned back to
            // SelectedIndex.
            get
            {
                int selectedIndex = -1;
                ComboBoxItem item;
                for (int i = 0; i < this.cmbInputRange.Items.Count; i++)
                {
                    item = cmbInputRange.Items[i] as ComboBoxItem;
                    if (item == null)
                    {
                        logger_.ErrorFormat("Can not get the item in the Input Range ComboBox!");
                        throw new Exception("Can not get the item!");
                    }

                    if (Convert.ToByte(item.Value) == InputRange)
                    {
                        selectedIndex = i;
                        break;
                    }
                }

                if (selectedIndex == -1)
                {
                    logger_.ErrorFormat("Can not get the original seletcted item in the Input Range ComboBox!");
                    throw new Exception("Can not get the original selected item!");
                }
                return selectedIndex;
            }
        }
        #endregion

        #region EventHandlers
        /// <summary>
        /// Event handler of CheckedChanged event (chbEnableChannel_CheckedChanged).
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event data.</param>
        private void chbEnableChannel_CheckedChanged(object sender, EventArgs e)
        {
            if (suspendCheckedChanged)
            {
                return;
            }

            // This sets the bit directly instead of going through ChannelEnable, then reports
            // dirty once after the UI has been updated.
            if (chbEnableChannel.Checked)
            {
                configData_[ChannelEnableOffset] = (byte)(configData_[ChannelEnableOffset] | ChannelEanbleMask);
            }
            else
            {
                configData_[ChannelEnableOffset] = (byte)(configData_[ChannelEnableOffset] & ~ChannelEanbleMask);
            }

            UpdateControlStatus();
            UpdateAlarmStatus();
            UpdateAlarmValidation();
            Refresh();

            OnIsDirtyChanged(ChannelEnableOffset, ChannelEanbleMask, configData_[ChannelEnableOffset]);
        }

        /// <summary>
        /// update the status of the restore button
        /// </summary>
        private void UpdateRestoreButtonSatus()
        {
            if (mgr_ != null && mgr_.DefaultConfigData != null)
            {
                bool isEqual = ByteEquals(this.configData_, this.mgr_.DefaultConfigData);
                // Restore is enabled only when the channel is enabled and this channel's bytes
                // differ from the defaults.
                btnRestorDef.Enabled = !isEqual && chbEnableChannel.Checked;
            }
        }

        /// <summary>
        /// Verify whether the input byte array argument is equal.
        /// </summary>
        /// <param name="comp1">The first array argument</param>
        /// <param name="comp2">The second array argument</param>
        /// <returns>equal or not</returns>
        private bool ByteEquals(byte[] comp1, byte[] comp2)
        {
            // Compares only the bytes that belong to this channel. A null array or a length
            // mismatch counts as different.
            if (comp1 == null || comp2 == null)
            {
                return false;
            }

            if (comp1.Length != comp2.Length)
            {
                return false;
            }

            if (comp1[ConfigWordOffset] != comp2[ConfigWordOffset])
            {
                return false;
            }

            if (comp1[ConfigWordOffset + 1] != comp2[ConfigWordOffset + 1])
            {
                return false;
            }

            if (comp1[HHAlarmOffset] != comp2[HHAlarmOffset])
            {
                return false;
            }

            if (comp1[HHAlarmOffset + 1] != comp2[HHAlarmOffset + 1])
            {
                return false;
            }

            if (comp1[HAlarmOffset] != comp2[HAlarmOffset])
            {
                return false;
            }

            if (comp1[HAlarmOffset + 1] != comp2[HAlarmOffset + 1])
            {
                return false;
            }

            if (comp1[LAlarmOffset] != comp2[LAlarmOffset])
            {
                return false;
            }

            if (comp1[LAlarmOffset + 1] != comp2[LAlarmOffset + 1])
            {
                return false;
            }

            if (comp1[LLAlarmOffset] != comp2[LLAlarmOffset])
            {
                return false;
            }

            if (comp1[LLAlarmOffset + 1] != comp2[LLAlarmOffset + 1])
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// handle the input range selected is changed
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">event data</param>
        private void cmbInputRange_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.suspendValueChanged || cmbInputRange == null)
            {
                return;
            }

            ComboBoxItem item = cmbInputRange.SelectedItem as ComboBoxItem;
            if (item == null)
            {
                logger_.ErrorFormat("Can not get the ComboBox items in the Input Range!");
                return;
            }

            // Re-selecting the stored range does nothing. This also stops the revert at the "No"
            // answer below from running the handler a second time.
            if (Convert.ToByte(item.Value) == InputRange)
            {
                return;
            }

            // The prompt appears only when the limits differ from the defaults for the stored
            // range and format, because the steps below replace all four limits with the new
            // range's defaults.
            bool isDefaultAlarmConfig = IsDefaultAlarmConfig();

            // if current alarm setting is not default , prompt user
            if (!isDefaultAlarmConfig)
            {
                DialogResult dialogResult = MessageBox.Show(IFxResources.IFxInputRangeChangeMessage,
                                                            IFxResources.IFxMessageCaption,
                                                            MessageBoxButtons.YesNo,
                                                            MessageBoxIcon.Warning);
                if (dialogResult == DialogResult.No)
                {
                    // Restoring SelectedIndex raises this handler again, but the early return
                    // above ends it because the item then matches InputRange.
                    cmbInputRange.SelectedIndex = OldSelectedIndexInputRange;
                    return;
                }
            }

            // While the controls are loaded with new defaults, ValueChanged is suppressed. The
            // CurInputRangeSelectIndex lookups already see the new range because they read the
            // combo, while the register still holds the old one.
            suspendValueChanged = true;
            UpdateUnit();

            // update the alarm setting controls
            UpdateAlarmSettings();

            // update the alarm settings
            UpdateHHAlarmControl(maxHHAValueRange[CurInputFormatSelectIndex, CurInputRangeSelectIndex], true);
            UpdateHAlarmControl(defHAValueRange[CurInputFormatSelectIndex, CurInputRangeSelectIndex], true);
            UpdateLAlarmControl(defLAValueRange[CurInputFormatSelectIndex, CurInputRangeSelectIndex], true);
            UpdateLLAlarmControl(minLLAValueRange[CurInputFormatSelectIndex, CurInputRangeSelectIndex], true);

            suspendValueChanged = false;
            // New defaults replace any stored unrounded values, so the next format change starts
            // from the controls.
            useHHStoredValue = false;
            useHStoredValue = false;
            useLStroedValue = false;
            useLLStoredValue = false;

            // update the register value
            UpdateHHAlarmValue();
            UpdateHAlarmValue();
            UpdateLAlarmValue();
            UpdateLLAlarmValue();

            // update the input range register value
            InputRange = Convert.ToByte(item.Value);

            // update the validation condition
            UpdateAlarmValidation();
            // update data format if necessary
            UpdateInputFormatControl();

            // update restore button status
            UpdateRestoreButtonSatus();

            Refresh();
        }
        /// <summary>
        /// handle the data format selecte item is changed
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">event data</param>
        private void cmbInputFormat_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.suspendValueChanged || cmbInputFormat == null)
            {
                return;
            }

            ComboBoxItem item = cmbInputFormat.SelectedItem as ComboBoxItem;
            if (item == null)
            {
                logger_.ErrorFormat("Can not get the ComboBox items in Input Format!");
                return;
            }

            if (Convert.ToByte(item.Value) == InputFormat)
            {
                return;
            }

            // set the suspenValueChanged to true to suspend the ValueChange event when update the alarm control values
            suspendValueChanged = true;

            // update the unit display
            UpdateUnit();

            // Each alarm either starts from the value shown in its control, converted with the old
            // format, or from the unrounded double kept from the previous format change. Reusing
            // the double keeps repeated format switches from piling up rounding error. Any edit to
            // a control or a checkbox clears its flag, so the next switch starts from the control
            // again.
            double hhAlarmValue = 0;
            double hAlarmValue = 0;
            double lAlarmValue = 0;
            double lLAlarmValue = 0;

            if (!useHHStoredValue)
            {
                hhAlarmValue = (double)CalcUnitToRawValue(numUDHHAlarm.Value);
                useHHStoredValue = true;
            }
            else
            {
                hhAlarmValue = calcHHAlarmResult;
            }

            if (!useHStoredValue)
            {
                hAlarmValue = (double)CalcUnitToRawValue(numUDHAlarm.Value);
                useHStoredValue = true;
            }
            else
            {
                hAlarmValue = calcHAlarmResult;
            }

            if (!useLStroedValue)
            {
                lAlarmValue = (double)CalcUnitToRawValue(numUDLAlarm.Value);
                useLStroedValue = true;
            }
            else
            {
                lAlarmValue = calcLAlarmResult;
            }

            if (!useLLStoredValue)
            {
                lLAlarmValue = (double)CalcUnitToRawValue(numUDLLAlarm.Value);
                useLLStoredValue = true;
            }
            else
            {
                lLAlarmValue = calcLLAlarmResult;
            }

            // The control limits, decimals and increment must be switched to the new format before
            // the rescaled values are written into the controls. Otherwise NumericUpDown could
            // reject or clamp those values against the old limits.
            UpdateAlarmSettings();

            // A checkbox that is not checked means its register holds the sentinel value: the
            // range maximum for HH/H and the range minimum for L/LL. The sentinel is reset for the
            // new format rather than rescaled.
            if (chbHHAlarm.Checked && CalAlarmValue(hhAlarmValue, out calcHHAlarmResult))
            {
                short hhFormatAlarmValue = FormatAlarmValue(calcHHAlarmResult);
                UpdateHHAlarmControl(hhFormatAlarmValue, true);
                HHAlarm = hhFormatAlarmValue;
            }
            else
            {
                // If the box is unchecked, or the rescale is rejected, the new format's maximum is
                // used, so the box stays unchecked.
                UpdateHHAlarmControl(maxHHAValueRange[CurInputFormatSelectIndex, CurInputRangeSelectIndex], true);
                UpdateHHAlarmValue();
            }

            if (chbHighAlarm.Checked && CalAlarmValue(hAlarmValue, out calcHAlarmResult))
            {
                short hFormatAlarmValue = FormatAlarmValue(calcHAlarmResult);
                UpdateHAlarmControl(hFormatAlarmValue, true);
                HAlarm = hFormatAlarmValue;
            }
            else
            {
                UpdateHAlarmControl(maxHHAValueRange[CurInputFormatSelectIndex, CurInputRangeSelectIndex], true);
                // The fallback High value is the maximum sentinel, not the table default.
                HAlarm = maxHHAValueRange[CurInputFormatSelectIndex, CurInputRangeSelectIndex];
            }

            if (chbLowAlarm.Checked && CalAlarmValue(lAlarmValue, out calcLAlarmResult))
            {
                short lFormatAlarmValue = FormatAlarmValue(calcLAlarmResult);
                UpdateLAlarmControl(lFormatAlarmValue, true);
                LAlarm = lFormatAlarmValue;
            }
            else
            {
                UpdateLAlarmControl(minLLAValueRange[CurInputFormatSelectIndex, CurInputRangeSelectIndex], true);
                // The fallback Low value is the minimum sentinel.
                LAlarm = minLLAValueRange[CurInputFormatSelectIndex, CurInputRangeSelectIndex];
            }

            if (chbLLAlarm.Checked && CalAlarmValue(lLAlarmValue, out calcLLAlarmResult))
            {
                short llFormatAlarmValue = FormatAlarmValue(calcLLAlarmResult);
                UpdateLLAlarmControl(llFormatAlarmValue, true);
                LLAlarm = llFormatAlarmValue;
            }
            else
            {
                UpdateLLAlarmControl(minLLAValueRange[CurInputFormatSelectIndex, CurInputRangeSelectIndex], true);
                UpdateLLAlarmValue();
            }

            // donot trace the value change envent when update the alarm value
            suspendValueChanged = false;

            // update the data format
            InputFormat = Convert.ToByte(item.Value);

            // update the input range
            UpdateInputRangeControl();

            // update the validation condition
            UpdateAlarmValidation();

            // update restore button status
            UpdateRestoreButtonSatus();

            this.Refresh();
        }
        /// <summary>
        /// handle the input filter selected item is changed
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">event data</param>
        private void cmbInputFilter_SelectedIndexChanged(object sender, EventArgs e)
        {
            ComboBoxItem item = cmbInputFilter.SelectedItem as ComboBoxItem;
            if (item != null)
            {
                if (InputFilter == Convert.ToByte(item.Value))
                {
                    return;
                }
                InputFilter = Convert.ToByte(item.Value);
            }

            // update restore button status
            UpdateRestoreButtonSatus();
        }

        #region ConvertFunctions
        /// <summary>
        /// Calc the user alarm value from the inputValue, the alarm limit will format to the alarm limit register value
        /// </summary>
        /// <param name="value">user alarm value</param>
        /// <param name="convertValue">convert alarm limit</param>
        /// <returns>user alarm limit(no rounded)</returns>
        private bool CalAlarmValue(double value, out double convertValue)
        {
            convertValue = 0;
            try
            {
                // The subtraction and division are done in double arithmetic, so they do not throw
                // on overflow. Clamping to short happens later, in FormatAlarmValue.
                double middleResult = value - minLLAValueRange[OriInputFormatSelectIndex, OriInputRangeSelectIndex];
                convertValue = middleResult * (maxHHAValueRange[CurInputFormatSelectIndex, CurInputRangeSelectIndex] - minLLAValueRange[CurInputFormatSelectIndex, CurInputRangeSelectIndex])
                            / (maxHHAValueRange[OriInputFormatSelectIndex, OriInputRangeSelectIndex] - minLLAValueRange[OriInputFormatSelectIndex, OriInputRangeSelectIndex])
                            + minLLAValueRange[CurInputFormatSelectIndex, CurInputRangeSelectIndex];
                return true;
            }
            catch (OverflowException ex)
            {
                logger_.ErrorFormat("CalAlarmValue throws exception: {0}", ex.Message);
                return false;
            }
        }

        /// <summary>
        /// update current high high alarm register value
        /// </summary>
        private void UpdateHHAlarmValue()
        {
            // Reset helpers take the limits for the range and format currently selected in the
            // combos.
            HHAlarm = maxHHAValueRange[CurInputFormatSelectIndex, CurInputRangeSelectIndex];
        }

        /// <summary>
        /// update current high alarm register value
        /// </summary>
        private void UpdateHAlarmValue()
        {
            HAlarm = defHAValueRange[CurInputFormatSelectIndex, CurInputRangeSelectIndex];
        }

        /// <summary>
        /// update current low alarm register value
        /// </summary>
        private void UpdateLAlarmValue()
        {
            LAlarm = defLAValueRange[CurInputFormatSelectIndex, CurInputRangeSelectIndex];
        }

        /// <summary>
        /// update current low low alarm register value
        /// </summary>
        private void UpdateLLAlarmValue()
        {
            LLAlarm = minLLAValueRange[CurInputFormatSelectIndex, CurInputRangeSelectIndex];
        }

        #endregion


        /// <summary>
        /// handle the hhalarm value is changed
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">event data</param>
        private void numUDHHAlarm_ValueChanged(object sender, EventArgs e)
        {
            if (suspendValueChanged)
            {
                return;
            }

            NumericUpDown numUD = sender as NumericUpDown;
            if (numUD == null)
            {
                return;
            }

            useHHStoredValue = false;

            // The typed value is converted with the stored format and rounded half away from zero.
            // When the box is unchecked, the register keeps the "off" sentinel.
            short newAlarm = GetAlarmRawValue(CalcUnitToRawValue(numUD.Value));
            UpdateHHAlarmControl(newAlarm, false);
            if (chbHHAlarm.Checked)
            {
                HHAlarm = newAlarm;
            }
            else
            {
                // An unchecked High High alarm stores the range maximum, the same sentinel that
                // UpdateHHAlarmControl reads back as "off".
                HHAlarm = maxHHAValueRange[CurInputFormatSelectIndex, CurInputRangeSelectIndex];
            }

            UpdateAlarmValidation();
            Refresh();

            // update restore button status
            UpdateRestoreButtonSatus();
        }

        /// <summary>
        /// handle the halarm  value is changed
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">event data</param>
        private void numUDHAlarm_ValueChanged(object sender, EventArgs e)
        {
            if (suspendValueChanged)
            {
                return;
            }

            NumericUpDown numUD = sender as NumericUpDown;
            if (numUD == null)
            {
                return;
            }

            useHStoredValue = false;

            short newAlarm = GetAlarmRawValue(CalcUnitToRawValue(numUD.Value));
            UpdateHAlarmControl(newAlarm, false);
            if (chbHighAlarm.Checked)
            {
                HAlarm = newAlarm;
            }
            else
            {
                HAlarm = maxHHAValueRange[CurInputFormatSelectIndex, CurInputRangeSelectIndex];
            }

            UpdateAlarmValidation();
            Refresh();

            // update restore button status
            UpdateRestoreButtonSatus();
        }

        /// <summary>
        /// handle the lalarm value is changed
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">event data</param>
        private void numUDLAlarm_ValueChanged(object sender, EventArgs e)
        {
            if (suspendValueChanged)
            {
                return;
            }

            NumericUpDown numUD = sender as NumericUpDown;
            if (numUD == null)
            {
                return;
            }

            useLStroedValue = false;
            short newAlarm = GetAlarmRawValue(CalcUnitToRawValue(numUD.Value));
            UpdateLAlarmControl(newAlarm, false);
            if (chbLowAlarm.Checked)
            {
                LAlarm = newAlarm;
            }
            else
            {
                // An unchecked Low alarm stores the range minimum.
                LAlarm = minLLAValueRange[CurInputFormatSelectIndex, CurInputRangeSelectIndex];
            }

            // Each edit re-runs validation, because the limits are checked against one another.
            UpdateAlarmValidation();
            Refresh();

            // update restore button status
            UpdateRestoreButtonSatus();
        }

        /// <summary>
        /// handle the llalarm value is changed
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">event data</param>
        private void numUDLLAlarm_ValueChanged(object sender, EventArgs e)
        {
            if (suspendValueChanged)
            {
                return;
            }

            NumericUpDown numUD = sender as NumericUpDown;
            if (numUD == null)
            {
                return;
            }

            useLLStoredValue = false;
            short newAlarm = GetAlarmRawValue(CalcUnitToRawValue(numUD.Value));
            UpdateLLAlarmControl(newAlarm, false);
            if (chbLLAlarm.Checked)
            {
                LLAlarm = newAlarm;
            }
            else
            {
                LLAlarm = minLLAValueRange[CurInputFormatSelectIndex, CurInputRangeSelectIndex];
            }

            UpdateAlarmValidation();
            Refresh();

            // update restore button status
            UpdateRestoreButtonSatus();
        }

        /// <summary>
        /// handle the restore default value
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">event data</param>
        private void btnRestorDef_Click(object sender, EventArgs e)
        {
            if (mgr_ != null && mgr_.DefaultConfigData != null)
            {
                // The default word is read from this channel's ConfigWordOffset. The alarm
                // defaults are read from this channel's own offsets.
                this.ConfigWord = BitConverter.ToUInt16(mgr_.DefaultConfigData, ConfigWordOffset);
                this.HHAlarm = BitConverter.ToInt16(mgr_.DefaultConfigData, HHAlarmOffset);
                this.HAlarm = BitConverter.ToInt16(mgr_.DefaultConfigData, HAlarmOffset);
                this.LAlarm = BitConverter.ToInt16(mgr_.DefaultConfigData, LAlarmOffset);
                this.LLAlarm = BitConverter.ToInt16(mgr_.DefaultConfigData, LLAlarmOffset);
            }
            UpdateRestoreButtonSatus();

            // The UI is rebuilt from the register after the restore, and the stored unrounded
            // values are dropped.
            UpdateUIElements();
            UpdateAlarmValidation();

            Refresh();

            UpdateUnit();
            useHHStoredValue = false;
            useHStoredValue = false;
            useLStroedValue = false;
            useLLStoredValue = false;
        }
        #endregion

        #region UpdateUI
        /// <summary>
        /// update the UI elements
        /// </summary>
        private void UpdateUIElements()
        {
            // Both suppression flags are set before any control is touched, so loading from the
            // register never writes the register back or raises dirty notifications.
            this.suspendValueChanged = true;
            this.suspendCheckedChanged = true;
            this.chbEnableChannel.Checked = this.ChannelEnable;
            this.suspendCheckedChanged = false;

            // Range is loaded before format because each list filters on the other's register
            // value. The combos must also be populated before UpdateAlarmSettings, which reads the
            // Cur* indexes.
            UpdateInputRangeControl();
            UpdateInputFormatControl();
            UpdateInputFilterControl();
            UpdateAlarmSettings();

            // update the alarm values and the alarm enable checkbox status
            this.UpdateHHAlarmControl(this.HHAlarm, true);
            this.UpdateHAlarmControl(this.HAlarm, true);
            this.UpdateLAlarmControl(this.LAlarm, true);
            this.UpdateLLAlarmControl(this.LLAlarm, true);
            this.suspendValueChanged = false;
        }

        /// <summary>
        /// update the alarm limit validation conditions
        /// </summary>
        private void UpdateAlarmValidation()
        {
            if (validator != null)
            {
                // The validator works on its own reference to the data and is refreshed before
                // every check.
                validator.UpdateConfigData(this.ConfigData);
            }

            // The same errorMsg is reused for each check, so a control reports the text from the
            // last check that set it.
            string errorMsg = String.Empty;
            bool hhAlarm = true;
            bool lAlarm = true;

            // The enable-setting checks come first, and an HH or LL failure from them marks that
            // control invalid. The range checks below skip HH and LL when that happened, so the
            // first error message is kept.
            hhAlarm = validator.ValidateHAlarmEnableSetting(ref errorMsg);
            if (!hhAlarm)
            {
                this.numUDHHAlarm.IsValueValid = false;
                this.numUDHHAlarm.ErrorMessage = errorMsg;
            }

            lAlarm = validator.ValidateLAlarmEnableSetting(ref errorMsg);
            if (!lAlarm)
            {
                this.numUDLLAlarm.IsValueValid = false;
                this.numUDLLAlarm.ErrorMessage = errorMsg;
            }

            if (chbHHAlarm.Checked && hhAlarm != false)
            {
                bool validHHAlarm = validator.ValidateHHAlarmRange(ref errorMsg);
                this.numUDHHAlarm.IsValueValid = validHHAlarm;
                if (!validHHAlarm)
                {
                    this.numUDHHAlarm.ErrorMessage = errorMsg;
                }
            }
            else if (!chbHHAlarm.Checked)
            {
                this.numUDHHAlarm.IsValueValid = true;
                this.numUDHHAlarm.ErrorMessage = string.Empty;
            }

            if (chbHighAlarm.Checked)
            {
                bool validHAlarm = validator.ValidateHAlarmRange(ref errorMsg);
                this.numUDHAlarm.IsValueValid = validHAlarm;
                if (!validHAlarm)
                {
                    this.numUDHAlarm.ErrorMessage = errorMsg;
                }
            }
            else
            {
                this.numUDHAlarm.IsValueValid = true;
                this.numUDHAlarm.ErrorMessage = string.Empty;
            }

            if (chbLowAlarm.Checked)
            {
                bool validLAlarm = validator.ValidateLAlarmRange(ref errorMsg);
                this.numUDLAlarm.IsValueValid = validLAlarm;
                if (!validLAlarm)
                {
                    this.numUDLAlarm.ErrorMessage = errorMsg;
                }
            }
            else
            {
                this.numUDLAlarm.IsValueValid = true;
                this.numUDLAlarm.ErrorMessage = string.Empty;
            }

            if (chbLLAlarm.Checked && lAlarm != false)
            {
                bool validLLAlarm = validator.ValidateLLAlarmRange(ref errorMsg);
                this.numUDLLAlarm.IsValueValid = validLLAlarm;
                if (!validLLAlarm)
                {
                    this.numUDLLAlarm.ErrorMessage = errorMsg;
                    // Nothing follows this return, so it does not change which checks run.
                    return;
                }
            }
            else if (!chbLLAlarm.Checked)
            {
                this.numUDLLAlarm.IsValueValid = true;
                this.numUDLLAlarm.ErrorMessage = string.Empty;
            }
        }

        /// <summary>
        /// update the user alarm settings
        /// </summary>
        private void UpdateAlarmSettings()
        {
            // update the HH alarm value settings
            this.numUDHHAlarm.Maximum = CalcRawValueToUnit(AlarmValueMask / 2);
            // AlarmValueMask / 2 is integer 32767, and -AlarmValueMask / 2 - 1 is promoted to int
            // and gives -32768. So the hard Minimum and Maximum always cover the full short range.
            // MinimumValue and MaximumValue are the table limits for the current range/format, and
            // the CommonNumericUpDown checks them separately.
            this.numUDHHAlarm.MaximumValue = CalcRawValueToUnit(maxHHAValueRange[CurInputFormatSelectIndex, CurInputRangeSelectIndex]);
            this.numUDHHAlarm.MinimumValue = CalcRawValueToUnit(minLLAValueRange[CurInputFormatSelectIndex, CurInputRangeSelectIndex]);
            this.numUDHHAlarm.Minimum = CalcRawValueToUnit(-AlarmValueMask / 2 - 1);
            this.numUDHHAlarm.DecimalPlaces = GetAlarmDecimalPos();
            // Increment and decimals follow the format: engineering uses 3 places in steps of
            // 0.001, percent uses 2 in steps of 0.01, and raw uses 0 in steps of 1.
            this.numUDHHAlarm.Increment = GetAlarmIncrement();

            // update the H alarm value settings
            this.numUDHAlarm.Maximum = CalcRawValueToUnit(AlarmValueMask / 2);
            this.numUDHAlarm.MaximumValue = CalcRawValueToUnit(maxHHAValueRange[CurInputFormatSelectIndex, CurInputRangeSelectIndex]);
            this.numUDHAlarm.MinimumValue = CalcRawValueToUnit(minLLAValueRange[CurInputFormatSelectIndex, CurInputRangeSelectIndex]);
            this.numUDHAlarm.Minimum = CalcRawValueToUnit(-AlarmValueMask / 2 - 1);
            this.numUDHAlarm.DecimalPlaces = GetAlarmDecimalPos();
            this.numUDHAlarm.Increment = GetAlarmIncrement();

            // update the L alarm value settings
            this.numUDLAlarm.Maximum = CalcRawValueToUnit(AlarmValueMask / 2);
            this.numUDLAlarm.MaximumValue = CalcRawValueToUnit(maxHHAValueRange[CurInputFormatSelectIndex, CurInputRangeSelectIndex]);
            this.numUDLAlarm.MinimumValue = CalcRawValueToUnit(minLLAValueRange[CurInputFormatSelectIndex, CurInputRangeSelectIndex]);
            this.numUDLAlarm.Minimum = CalcRawValueToUnit(-AlarmValueMask / 2 - 1);
            this.numUDLAlarm.DecimalPlaces = GetAlarmDecimalPos();
            this.numUDLAlarm.Increment = GetAlarmIncrement();

            // update the LL alarm value settings
            this.numUDLLAlarm.Maximum = CalcRawValueToUnit(AlarmValueMask / 2);
            this.numUDLLAlarm.MaximumValue = CalcRawValueToUnit(maxHHAValueRange[CurInputFormatSelectIndex, CurInputRangeSelectIndex]);
            this.numUDLLAlarm.MinimumValue = CalcRawValueToUnit(minLLAValueRange[CurInputFormatSelectIndex, CurInputRangeSelectIndex]);
            this.numUDLLAlarm.Minimum = CalcRawValueToUnit(-AlarmValueMask / 2 - 1);
            this.numUDLLAlarm.DecimalPlaces = GetAlarmDecimalPos();
            this.numUDLLAlarm.Increment = GetAlarmIncrement();
        }

        /// <summary>
        /// update the alarm value control according register value
        /// </summary>
        /// <param name="alarmValue">register value</param>
        private void UpdateHHAlarmControl(short alarmValue, bool setControlValue)
        {
            // The checkbox state is derived from the register. A value equal to the range maximum
            // means this alarm is off, so the box is unchecked and the control shows the maximum.
            // Any other value checks the box.
            if (alarmValue != maxHHAValueRange[CurInputFormatSelectIndex, CurInputRangeSelectIndex])
            {
                // The checkbox is set with its handler suppressed. Otherwise the handler would
                // overwrite the register with max - 1 or with the sentinel value.
                suspendCheckedChanged = true;
                chbHHAlarm.Checked = true;
                suspendCheckedChanged = false;
                // setControlValue is false when the call comes from the control's own ValueChanged
                // handler. Writing the control's Value there would re-enter the handler and
                // replace what the user typed with the rounded value.
                if (setControlValue)
                {
                    numUDHHAlarm.Value = CalcRawValueToUnit(alarmValue);
                }
            }
            else
            {
                // didnot set trip-point by user, use the default value.
                numUDHHAlarm.Value = CalcRawValueToUnit(maxHHAValueRange[CurInputFormatSelectIndex, CurInputRangeSelectIndex]);

                // no alarm tripped so uncheck the box, do not update register value
                suspendCheckedChanged = true;
                chbHHAlarm.Checked = false;
                suspendCheckedChanged = false;
            }
        }

        /// <summary>
        /// update the user high alarm control according register value
        /// </summary>
        /// <param name="alarmValue">register value</param>
        private void UpdateHAlarmControl(short alarmValue, bool setControlValue)
        {
            if (alarmValue != maxHHAValueRange[CurInputFormatSelectIndex, CurInputRangeSelectIndex])
            {
                suspendCheckedChanged = true;
                chbHighAlarm.Checked = true;
                suspendCheckedChanged = false;
                if (setControlValue)
                {
                    numUDHAlarm.Value = CalcRawValueToUnit(alarmValue);
                }
            }
            else
            {
                // didnot set trip-point by user, use the default value.
                numUDHAlarm.Value = CalcRawValueToUnit(maxHHAValueRange[CurInputFormatSelectIndex, CurInputRangeSelectIndex]);

                // no alarm tripped so uncheck the box, do not update register value
                suspendCheckedChanged = true;
                chbHighAlarm.Checked = false;
                suspendCheckedChanged = false;
            }
        }

        /// <summary>
        /// update the user low alarm control according register value
        /// </summary>
        /// <param name="alarmValue">register value</param>
        private void UpdateLAlarmControl(short alarmValue, bool setControlValue)
        {
            // The low alarms use the range minimum, not the maximum, as their "off" value.
            if (alarmValue != minLLAValueRange[CurInputFormatSelectIndex, CurInputRangeSelectIndex])
            {
                suspendCheckedChanged = true;
                chbLowAlarm.Checked = true;
                suspendCheckedChanged = false;
                if (setControlValue)
                {
                    this.numUDLAlarm.Value = CalcRawValueToUnit(alarmValue);
                }
            }
            else
            {
                // didnot set trip-point by user, use the default value.
                this.numUDLAlarm.Value = CalcRawValueToUnit(minLLAValueRange[CurInputFormatSelectIndex, CurInputRangeSelectIndex]);

                // no alarm tripped so uncheck the box, do not update register value
                suspendCheckedChanged = true;
                chbLowAlarm.Checked = false;
                suspendCheckedChanged = false;
            }
        }

        /// <summary>
        /// update the user low low alarm control according register value
        /// </summary>
        /// <param name="alarmValue">register value</param>
        private void UpdateLLAlarmControl(short alarmValue, bool setControlValue)
        {
            if (alarmValue != minLLAValueRange[CurInputFormatSelectIndex, CurInputRangeSelectIndex])
            {
                suspendCheckedChanged = true;
                chbLLAlarm.Checked = true;
                suspendCheckedChanged = false;
                if (setControlValue)
                {
                    numUDLLAlarm.Value = CalcRawValueToUnit(alarmValue);
                }
            }
            else
            {
                // didnot set trip-point by user, use the default value.
                numUDLLAlarm.Value = CalcRawValueToUnit(minLLAValueRange[CurInputFormatSelectIndex, CurInputRangeSelectIndex]);

                // no alarm tripped so uncheck the box, do not update register value
                suspendCheckedChanged = true;
                chbLLAlarm.Checked = false;
                suspendCheckedChanged = false;
            }
        }

        /// <summary>
        /// update input filter selectected item according to register value
        /// </summary>
        private void UpdateInputFilterControl()
        {
            this.cmbInputFilter.Items.Clear();
            foreach (KeyValuePair<int, ComboBoxItem> item in InputFilterContents)
            {
                this.cmbInputFilter.Items.Add(item.Value);
                if (Convert.ToByte(item.Value.Value) == InputFilter)
                {
                    cmbInputFilter.SelectedIndex = cmbInputFilter.Items.Count - 1;
                }
            }

            // update the unit
            this.UpdateUnit();
        }

        /// <summary>
        /// Update alarm value unit
        /// </summary>
        private void UpdateUnit()
        {
            // In engineering format, current ranges are labeled in amps and voltage ranges in
            // volts. Percent gets its own unit, and raw data has no unit.
            if (CurInputRangeSelectIndex == inputRange0To20Index || CurInputRangeSelectIndex == inputRange4To20Index)
            {
                if (CurInputFormatSelectIndex == engineerDataFormatIndex)
                {
                    lblHHAlramUnit.Text = this.lblHAlarmUnit.Text = this.lblLAlarmUnit.Text = lblLLAlarmUnit.Text = IFxResources.IFxInputRangeUnitA;
                    return;
                }
            }

            if (CurInputRangeSelectIndex == inputRange10To10Index || CurInputRangeSelectIndex == inputRange0To10Index)
            {
                if (CurInputFormatSelectIndex == engineerDataFormatIndex)
                {
                    lblHHAlramUnit.Text = this.lblHAlarmUnit.Text = this.lblLAlarmUnit.Text = lblLLAlarmUnit.Text = IFxResources.IFxInputRangeUnitV;
                    return;
                }
            }

            if (CurInputFormatSelectIndex == percentDataFormatIndex)
            {
                lblHHAlramUnit.Text = this.lblHAlarmUnit.Text = this.lblLAlarmUnit.Text = lblLLAlarmUnit.Text= IFxResources.IFxPercentRangeUnitCaption;
                return;
            }

            lblHHAlramUnit.Text = this.lblHAlarmUnit.Text = this.lblLAlarmUnit.Text = lblLLAlarmUnit.Text = string.Empty;
        }

        /// <summary>
        /// update the control status
        /// </summary>
        private void UpdateControlStatus()
        {
            if (this.chbEnableChannel.Checked)
            {
                // Enabling the channel does not enable the numeric controls. UpdateAlarmStatus
                // enables each one according to its checkbox.
                this.lblInputRange.Enabled = lblInputFormat.Enabled = lblInputFilter.Enabled =
                    cmbInputRange.Enabled = cmbInputFormat.Enabled = cmbInputFilter.Enabled =
                    chbHHAlarm.Enabled = chbHighAlarm.Enabled = chbLowAlarm.Enabled = chbLLAlarm.Enabled =
                    lblAlarmLimit.Enabled = true;

                // update restore button status
                UpdateRestoreButtonSatus();
            }
            else
            {
                this.lblInputRange.Enabled = lblInputFormat.Enabled = lblInputFilter.Enabled =
                    cmbInputRange.Enabled = cmbInputFormat.Enabled = cmbInputFilter.Enabled =
                    chbHHAlarm.Enabled = chbHighAlarm.Enabled = chbLowAlarm.Enabled = chbLLAlarm.Enabled =
                    lblAlarmLimit.Enabled =
                    numUDHHAlarm.Enabled = numUDHAlarm.Enabled = numUDLAlarm.Enabled = numUDLLAlarm.Enabled =
                    lblHAlarmUnit.Enabled = lblLAlarmUnit.Enabled = lblLLAlarmUnit.Enabled = btnRestorDef.Enabled = false;
            }
        }

        /// <summary>
        /// update the control status
        /// </summary>
        private void UpdateAlarmStatus()
        {
            // A control is enabled only when its checkbox is both enabled and checked, so
            // disabling the channel disables every alarm value control.
            if (chbHHAlarm.Enabled && chbHHAlarm.Checked)
            {
                numUDHHAlarm.Enabled = true;
                lblHHAlramUnit.Enabled = true;
            }
            else
            {
                numUDHHAlarm.Enabled = false;
                lblHHAlramUnit.Enabled = false;
            }

            if (chbHighAlarm.Enabled && chbHighAlarm.Checked)
            {
                numUDHAlarm.Enabled = true;
                lblHAlarmUnit.Enabled = true;
            }
            else
            {
                numUDHAlarm.Enabled = false;
                lblHAlarmUnit.Enabled = false;
            }

            if (chbLowAlarm.Enabled && chbLowAlarm.Checked)
            {
                numUDLAlarm.Enabled = true;
                lblLAlarmUnit.Enabled = true;
            }
            else
            {
                numUDLAlarm.Enabled = false;
                lblLAlarmUnit.Enabled = false;
            }

            if (chbLLAlarm.Enabled && chbLLAlarm.Checked)
            {
                numUDLLAlarm.Enabled = true;
                lblLLAlarmUnit.Enabled = true;
            }
            else
            {
                numUDLLAlarm.Enabled = false;
                lblLLAlarmUnit.Enabled = false;
            }
        }

        /// <summary>
        /// inti the page id accroding to the module type , prod code and  channelID
        /// </summary>
        private void InitPageID()
        {
            // For a module that matches neither identity, pageID_ is left as the base class set
            // it. Unknown channel numbers fall back to the page for channel 0.
            if (mgr_.VendorID == ModuleVendorID && mgr_.ProdCode == IF4ProductCode && mgr_.ProdType == AnalogProductType)
            {
                switch (ChannelID)
                {
                    case Channel0:
                        pageID_ = new Guid(IF4Page0IDStr);
                        break;
                    case Channel1:
                        pageID_ = new Guid(IF4Page1IDStr);
                        break;
                    case Channel2:
                        pageID_ = new Guid(IF4Page2IDStr);
                        break;
                    case Channel3:
                        pageID_ = new Guid(IF4Page3IDStr);
                        break;
                    default:
                        pageID_ = new Guid(IF4Page0IDStr);
                        break;
                }
            }
            else if (mgr_.VendorID == ModuleVendorID && mgr_.ProdCode == IF8ProductCode && mgr_.ProdType == AnalogProductType)
            {
                switch (ChannelID)
                {
                    case Channel0:
                        pageID_ = new Guid(IF8Page0IDStr);
                        break;
                    case Channel1:
                        pageID_ = new Guid(IF8Page1IDStr);
                        break;
                    case Channel2:
                        pageID_ = new Guid(IF8Page2IDStr);
                        break;
                    case Channel3:
                        pageID_ = new Guid(IF8Page3IDStr);
                        break;
                    case Channel4:
                        pageID_ = new Guid(IF8Page4IDStr);
                        break;
                    case Channel5:
                        pageID_ = new Guid(IF8Page5IDStr);
                        break;
                    case Channel6:
                        pageID_ = new Guid(IF8Page6IDStr);
                        break;
                    case Channel7:
                        pageID_ = new Guid(IF8Page7IDStr);
                        break;
                    default:
                        pageID_ = new Guid(IF8Page0IDStr);
                        break;
                }
            }
        }

        /// <summary>
        /// init the page name 
        /// </summary>
        private void InitPageName()
        {
            string channelName = string.Empty;
            switch (ChannelID)
            {
                case Channel0:
                    channelName = IFxResources.IFxCH0PageName;
                    break;
                case Channel1:
                    channelName = IFxResources.IFxCH1PageName;
                    break;
                case Channel2:
                    channelName = IFxResources.IFxCH2PageName;
                    break;
                case Channel3:
                    channelName = IFxResources.IFxCH3PageName;
                    break;
                case Channel4:
                    channelName = IFxResources.IFxCH4PageName;
                    break;
                case Channel5:
                    channelName = IFxResources.IFxCH5PageName;
                    break;
                case Channel6:
                    channelName = IFxResources.IFxCH6PageName;
                    break;
                case Channel7:
                    channelName = IFxResources.IFxCH7PageName;
                    break;
                default:
                    channelName = IFxResources.IFxCH0PageName;
                    break;
            }

            // The catalog name and the channel name are combined through a resource format string.
            pageName_ = String.Format(IFxResources.PageNameFormatStr, mgr_.CatalogName, channelName);
        }


        /// <summary>
        /// update the control status
        /// </summary>
        private void UpdateInputFormatControl()
        {
            cmbInputFormat.Items.Clear();

            // update data format control
            foreach (KeyValuePair<int, ComboBoxItem> item in InputFormatContents)
            {
                // Percent is not offered for ±10V; the percent table column for ±10V is all zeros.
                // UpdateInputRangeControl applies the same pairing from the other side.
                if ((InputRange == InputRange10To10V && Convert.ToByte(item.Value.Value) == InputFormatPercentRange))
                {
                    continue;
                }
                this.cmbInputFormat.Items.Add(item.Value);
                if (Convert.ToByte(item.Value.Value) == InputFormat)
                {
                    // The selection is the item whose value matches the register. Because items
                    // may be skipped, this uses the list position and not the table key. If
                    // nothing matches, nothing is selected, and CurInput*SelectIndex will then
                    // throw.
                    cmbInputFormat.SelectedIndex = cmbInputFormat.Items.Count - 1;
                }
            }
        }

        /// <summary>
        /// update the control status ,setted the selected item , hide some items when needed
        /// </summary>
        private void UpdateInputRangeControl()
        {
            cmbInputRange.Items.Clear();
            foreach (KeyValuePair<int, ComboBoxItem> item in InputRangeContents)
            {
                // ±10V is hidden while Percent is selected, the mirror of the rule in
                // UpdateInputFormatControl.
                if ((InputFormat == InputFormatPercentRange && Convert.ToByte(item.Value.Value) == InputRange10To10V))
                {
                    continue;
                }
                this.cmbInputRange.Items.Add(item.Value);
                if (Convert.ToByte(item.Value.Value) == InputRange)
                {
                    cmbInputRange.SelectedIndex = cmbInputRange.Items.Count - 1;
                }
            }
        }

        #endregion

        #region Check Events
        /// <summary>
        /// handle the high high alarm checkbox status
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">event data</param>
        private void chbHHAlarm_CheckedChanged(object sender, EventArgs e)
        {
            // The enable state follows the box even during suppressed, programmatic changes. That
            // is why this assignment comes before the suppression check.
            numUDHHAlarm.Enabled = lblHHAlramUnit.Enabled = chbHHAlarm.Checked;
            if (suspendCheckedChanged)
            {
                return;
            }

            useHHStoredValue = false;
            // update the HHAlarm register value according to the checkbox
            if (chbHHAlarm.Checked)
            {
                chbHighAlarm.Checked = true;
                // Turning HH on also checks High, and that raises High's own handler because the
                // suppression flag is clear at that point. Both registers start one count inside
                // the maximum so that they differ from the "off" sentinel.
                HHAlarm = Convert.ToInt16(maxHHAValueRange[CurInputFormatSelectIndex, CurInputRangeSelectIndex] - 1);
            }
            else
            {
                HHAlarm = maxHHAValueRange[CurInputFormatSelectIndex, CurInputRangeSelectIndex];
            }

            // Writing the control while ValueChanged is suppressed stops the handler from
            // converting the value back and rounding the register that was just set.
            suspendValueChanged = true;
            this.numUDHHAlarm.Value = CalcRawValueToUnit(this.HHAlarm);
            suspendValueChanged = false;

            UpdateAlarmValidation();

            // update restore button status
            UpdateRestoreButtonSatus();
            Refresh();
        }

        /// <summary>
        /// handle the highalarm checkbox status
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">event data</param>
        private void chbHighAlarm_CheckedChanged(object sender, EventArgs e)
        {
            numUDHAlarm.Enabled = lblHAlarmUnit.Enabled = chbHighAlarm.Checked;
            if (suspendCheckedChanged)
            {
                return;
            }

            useHStoredValue = false;
            // update the HAlarm register value according to the checkbox
            if (chbHighAlarm.Checked)
            {
                HAlarm = Convert.ToInt16(maxHHAValueRange[CurInputFormatSelectIndex, CurInputRangeSelectIndex] - 1);
            }
            else
            {
                // Unchecking High restores the maximum sentinel.
                HAlarm = maxHHAValueRange[CurInputFormatSelectIndex, CurInputRangeSelectIndex];
            }

            suspendValueChanged = true;
            this.numUDHAlarm.Value = CalcRawValueToUnit(this.HAlarm);
            suspendValueChanged = false;

            UpdateAlarmValidation();

            // update restore button status
            UpdateRestoreButtonSatus();
            Refresh();
        }

        /// <summary>
        /// handle the lowalarm checkbox status
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">event data</param>
        private void chbLowAlarm_CheckedChanged(object sender, EventArgs e)
        {
            numUDLAlarm.Enabled = lblLAlarmUnit.Enabled = chbLowAlarm.Checked;
            if (suspendCheckedChanged)
            {
                return;
            }

            useLStroedValue = false;
            if (chbLowAlarm.Checked)
            {
                LAlarm = Convert.ToInt16(minLLAValueRange[CurInputFormatSelectIndex, CurInputRangeSelectIndex] + 1);
            }
            else
            {
                // Unchecking Low restores the minimum sentinel.
                LAlarm = minLLAValueRange[CurInputFormatSelectIndex, CurInputRangeSelectIndex];
            }

            suspendValueChanged = true;
            this.numUDLAlarm.Value = CalcRawValueToUnit(this.LAlarm);
            suspendValueChanged = false;

            UpdateAlarmValidation();

            // update restore button status
            UpdateRestoreButtonSatus();

            Refresh();
        }

        /// <summary>
        /// handle the low low alarm checkbox status
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">event data</param>
        private void chbLLAlarm_CheckedChanged(object sender, EventArgs e)
        {
            numUDLLAlarm.Enabled = lblLLAlarmUnit.Enabled = chbLLAlarm.Checked;
            if (suspendCheckedChanged)
            {
                return;
            }

            useLLStoredValue = false;
            // update the LLAlarm register value according to the checkbox
            if (chbLLAlarm.Checked)
            {
                chbLowAlarm.Checked = true; 
                // Turning LL on also checks Low. Both start one count above the minimum so that
                // they differ from the "off" sentinel.
                LLAlarm = Convert.ToInt16(minLLAValueRange[CurInputFormatSelectIndex, CurInputRangeSelectIndex] + 1);
            }
            else
            {
                LLAlarm = minLLAValueRange[CurInputFormatSelectIndex, CurInputRangeSelectIndex];
            }

            suspendValueChanged = true;
            this.numUDLLAlarm.Value = CalcRawValueToUnit(this.LLAlarm);
            suspendValueChanged = false;

            UpdateAlarmValidation();

            // update restore button status
            UpdateRestoreButtonSatus();

            Refresh();
        }
        #endregion

        #region SelfFunctions
        /// <summary>
        /// format the input alarm limit to the raw value
        /// </summary>
        /// <param name="alarmValue">current input alarm value raw value</param>
        /// <returns>formated alarm limit</returns>
        private short FormatAlarmValue(double alarmValue)
        {
            // Truncates the rescaled double to a register value. Zero or below truncates toward
            // zero, for example -499.7 becomes -499. A positive value in raw format is bumped up
            // by one, for example 123.4 becomes 124. A positive value in other formats truncates,
            // for example 12100.14 becomes 12100.
            short result = 0;
            // if convert to 0 and below 0 the format value, use the no rounded number
            if (alarmValue <= 0)
            {
                result = (short)alarmValue;
            }
            // if convert to smaller than 0 format number, means the current data format is raw , double will ignore the integer,so we add extra 1
            else if (alarmValue > 0 && CurInputFormatSelectIndex == rawDataFormatIndex)
            {
                result = (short)(alarmValue + 1);
            }
            else
            {
                result = (short)alarmValue;
            }
            return result;
        }

        /// <summary>
        /// Convert input value from register to display.
        /// </summary>
        /// <param name="inputValue">register raw value</param>
        /// <returns>decimal value</returns>
        private decimal CalcRawValueToUnit(int inputValue)
        {
            // Splits the raw value into a whole part and a remainder so that the sign carries into
            // both. In engineering format, 21000 becomes 21 + 0 = 21.000 and -10500 becomes -10 +
            // (-500 * 0.001) = -10.5. In percent format, 10625 becomes 106 + 25 * 0.01 = 106.25.
            // Raw format passes the value through unchanged.
            decimal returnValue = inputValue;

            if (CurInputFormatSelectIndex == engineerDataFormatIndex)
            {
                int intValue = inputValue / EngineerIncreaseConvertUnit;
                int fractionValue = inputValue % EngineerIncreaseConvertUnit;
                returnValue = (decimal)(intValue + fractionValue * EngineerDecreaseConvertUnit);
            }
            else if (CurInputFormatSelectIndex == percentDataFormatIndex)
            {
                int intValue = inputValue / PercentIncreaseConvertUnit;
                int fractionValue = inputValue % PercentIncreaseConvertUnit;
                returnValue = (decimal)(intValue + fractionValue * PercentDecreaseConvertUnit);
            }

            return returnValue;
        }

        /// <summary>
        /// Convert input value from display to register.
        /// </summary>
        /// <param name="inputValue">display decimal value</param>
        /// <returns>register raw value</returns>
        private decimal CalcUnitToRawValue(decimal inputValue)
        {
            /* The orginal value is up direction, so must use the original input range&format here */
            decimal returnValue = inputValue;
            // This scales up using the format stored in the register, not the format in the combo.
            // During a format change the control still shows a value in the old format. Example:
            // with engineering format stored, 4.0005 becomes 4000.5.
            if (OriInputFormatSelectIndex == engineerDataFormatIndex)
            {
                returnValue = inputValue * EngineerIncreaseConvertUnit;
            }
            else if (OriInputFormatSelectIndex == percentDataFormatIndex)
            {
                returnValue = inputValue * PercentIncreaseConvertUnit;
            }

            return returnValue;
        }

        /// <summary>
        /// get the decimalpos of the input format
        /// </summary>
        /// <returns>decimal pos</returns>
        private int GetAlarmDecimalPos()
        {
            if (CurInputFormatSelectIndex == engineerDataFormatIndex)
            {
                return EngineerDecimalPos;
            }
            else if (CurInputFormatSelectIndex == percentDataFormatIndex)
            {
                return PercentDecimalPos;
            }
            return RawDecimalPos;
        }

        /// <summary>
        /// get the increment of the input format
        /// </summary>
        /// <returns>increment</returns>
        private decimal GetAlarmIncrement()
        {
            if (CurInputFormatSelectIndex == engineerDataFormatIndex)
            {
                // new decimal(double) rounds 0.001 to a decimal value of exactly 0.001.
                return new decimal(EngineerIncrement);
            }
            else if (CurInputFormatSelectIndex == percentDataFormatIndex)
            {
                return new decimal(PercentIncrement);
            }

            return new decimal(RawIncrement);
        }

        /// <summary>
        /// Verify whether these alarm register value equals to default.
        /// </summary>
        /// <returns>equal or not</returns>
        private bool IsDefaultAlarmConfig()
        {
            if (HHAlarm != maxHHAValueRange[OriInputFormatSelectIndex, OriInputRangeSelectIndex]
                || HAlarm != defHAValueRange[OriInputFormatSelectIndex, OriInputRangeSelectIndex]
                || LAlarm != defLAValueRange[OriInputFormatSelectIndex, OriInputRangeSelectIndex]
                || LLAlarm != minLLAValueRange[OriInputFormatSelectIndex, OriInputRangeSelectIndex])
            {
                return false;
            }

            return true;
        }


        /// <summary>
        /// get the register value of the input value
        /// </summary>
        /// <param name="inputValue">unformat input value</param>
        /// <returns>formated alarm value</returns>
        private short GetAlarmRawValue(decimal inputValue)
        {
            /* for increase value, round up & truncate, for decrease value round down & truncate */
            decimal offset = new decimal(0.5);
            decimal resultValue = 0;
            if (inputValue >= 0)
            {
                resultValue = inputValue + offset;
            }
            else
            {
                resultValue = inputValue - offset;
            }

            return (short)resultValue;
        }
        #endregion

        #region Page Helpers
        /// <summary>
        /// Get the page guid string by channel id.
        /// </summary>
        /// <param name="channelID">The channel id of current configuration page.</param>
        /// <returns>Page guid string.</returns>
        public string GetPageID(byte channelID)
        {
            string pageID = string.Empty;
            // Unlike InitPageID, this returns an empty string for a channel outside the module's
            // count.
            if (ChannelCount == IF4ChannelNum)
            {
                switch (channelID)
                {
                    case Channel0:
                        pageID = IF4Page0IDStr;
                        break;
                    case Channel1:
                        pageID = IF4Page1IDStr;
                        break;
                    case Channel2:
                        pageID = IF4Page2IDStr;
                        break;
                    case Channel3:
                        pageID = IF4Page3IDStr;
                        break;
                }
            }
            else
            {
                switch (channelID)
                {
                    case Channel0:
                        pageID = IF8Page0IDStr;
                        break;
                    case Channel1:
                        pageID = IF8Page1IDStr;
                        break;
                    case Channel2:
                        pageID = IF8Page2IDStr;
                        break;
                    case Channel3:
                        pageID = IF8Page3IDStr;
                        break;
                    case Channel4:
                        pageID = IF8Page4IDStr;
                        break;
                    case Channel5:
                        pageID = IF8Page5IDStr;
                        break;
                    case Channel6:
                        pageID = IF8Page6IDStr;
                        break;
                    case Channel7:
                        pageID = IF8Page7IDStr;
                        break;
                }
            }
            return pageID;
        }

        /// <summary>
        /// update the page control state
        /// </summary>
        /// <param name="isOnline">true if module is online.</param>
        protected override void UpdateCtrlEnableState(bool isOnline)
        {
            base.UpdateCtrlEnableState(isOnline);
            // Going offline reloads the controls from the register and recomputes enable states,
            // validation and the restore button.
            if (!isOnline)
            {
                UpdateUIElements();
                UpdateControlStatus();
                UpdateAlarmStatus();
                UpdateAlarmValidation();
                UpdateRestoreButtonSatus();
            }
        }
    #endregion

        #region Helper Class
        /// <summary>
        /// store and show the items in the comboBox
        /// </summary>
        protected class ComboBoxItem
        {
            /// <summary>
            /// Gets the name of the comboBoxItem
            /// </summary>
            public string Name { get; private set; }

            /// <summary>
            /// Gets the value of the comboBoxItem,the value is mapping to the register value
            /// </summary>
            public object Value { get; private set; }

            /// <summary>
            /// Initializes a new instance of the ComboBoxItem class.
            /// </summary>
            /// <param name="name">combobox showed name</param>
            /// <param name="value">bound register value</param>
            public ComboBoxItem(string name, object value)
            {
                Name = name;
                Value = value;
            }

            /// <summary>
            /// Overrided the ToString function to return the Name
            /// </summary>
            /// <returns>combobox item name</returns>
            public override string ToString()
            {
                // The combo displays Name, because ComboBox shows the result of ToString.
                return Name;
            }
        }
        #endregion
    }
}

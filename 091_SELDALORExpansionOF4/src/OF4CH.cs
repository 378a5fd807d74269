/*
 * Edits one channel of a four-channel output module, which is a ten-byte block of the shared
 * configData_ array at offset ChannelID * 10. Properties decode and encode the block's bit fields
 * and 16-bit clamp values, and each property setter reports its change through OnIsDirtyChanged.
 * The format and range combo boxes use sorted-list keys that are also the row and column into four
 * tables of raw limits and defaults. Changing the format rescales the clamps, and changing the
 * range resets them. Suspend flags stop the handlers from writing back while code syncs the
 * controls. The Update calls need ChannelID set and both combos selected, or the Cur index
 * properties throw.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Reflection;
using System.Collections.Generic;
using SELDALOR.IOFramework;
using SELDALOR.DataAccessor;
using SELDALOR.Logger;
using TorvaZa.ConnectedComponentsWorkbench.CCWUIAutoProvider;

namespace SELDALOR.Expansion.OF4
{
    /// <summary>
    /// Each instance edits only the channel passed to its constructor, and every read and write
    /// goes through configData_ at offsets computed from ChannelID.
    /// </summary>
    public class OF4CH : ConfigPageBase
    {
        /// <summary>
        /// Fixed page GUID strings, one per channel. GetPageID returns them as text for the
        /// validator, and InitPageID parses them into pageID_.
        /// </summary>
        public const string Page0IDStr = "021912DA-A320-4DF3-90AF-4F456AFA66F6";
        public const string Page1IDStr = "2B9184DA-46F2-456A-A6C4-C0F9AD52AA85";
        public const string Page2IDStr = "465C3B8D-3115-460B-A647-19F4D15A2FDF";
        public const string Page3IDStr = "F23CEEDC-DD24-44CA-B599-F8D12A5725AC";

        /// <summary>
        /// Pairs a display caption with the byte code it selects. Value is always set from one of
        /// the byte constants below, so the (byte) unboxing casts applied to it elsewhere match its
        /// boxed type.
        /// </summary>
        protected class ComboBoxItem
        {
            public string Name  { get; private set; }
            public object Value { get; private set; }

            public ComboBoxItem( string name, object value )
            {
                this.Name   = name;
                this.Value  = value;
            }

            /// <summary>
            /// ComboBox draws its items through ToString, so the caption is the visible text and
            /// Value stays hidden.
            /// </summary>
            public override string ToString() 
            {
                return this.Name;
            }
        } 

        /// <summary>
        /// Logs failed item lookups just before the lookup properties throw. The four short tables
        /// that follow are indexed [format, range]. The row is the data-format key (0 raw, 1
        /// engineering, 2 percent), the column is the output-range key (0 to 3) from
        /// InitDropDownListRangeValues, and every entry is a raw Int16 value. For example, row 1,
        /// column 1 holds 3200 and 21000, which are shown as 3.200 and 21.000.
        /// </summary>
        private static CCWLogger logger_ = CCWLogger.GetLogger( MethodBase.GetCurrentMethod().DeclaringType );
        // The value range in engineering units and raw value for the mim-max low alarm. The order is -32768 ~ 32767.
        public short[,] minLAValueRange = new short[,]
        {
            {-32768, -32768, -32768, -32768},
            {0,  3200, -10500,  0},
            {0,  -500,      0,  0},
        };
        // The value range in engineering units and raw value for the mim-max high alarm. The order is -32768 ~ 32767.
        public short[,] maxHAValueRange = new short[,]
        {
            {32767, 32767, 32767, 32767},
            {21000, 21000, 10500, 10500},
            {10500,  10625,    0, 10500},
        };
        // The default low alarm values in engineering units and raw value. The order is -32768 ~ 32767
        public short[,] defLAValueRange = new short[,]
        {
            {-32768, -29822,     - 31207,  -32768},
            {0,       4000,        -10000,       0},
            {0,       0,                0,       0},
        };
        // The default high alarm values in engineering units and raw value. The order is -32768 ~ 32767
        public short[,] defHAValueRange = new short[,]
        {
            { 29647,  29086,     31207,  29647},
            { 20000,  20000,      10000,  10000},
            { 10000,  10000,          0,  10000},
        };

        /// <summary>
        /// Channel numbers matched by InitPageID, InitPageName and GetPageID. Other values fall
        /// back to channel 0 in the first two and to an empty ID in GetPageID.
        /// </summary>
        public const int Channel0        = 0;
        public const int Channel1        = 1;
        public const int Channel2        = 2;
        public const int Channel3        = 3;

        /// <summary>
        /// ChannelEanbleMask, OutputUnitMask, MinMaxOutputValueMask and EnableLowClampMask apply to
        /// byte 1 of the channel block, and the other masks apply to byte 0. The same value 0x80
        /// therefore means channel enable in byte 1 but high clamp enable in byte 0.
        /// </summary>
        public const byte ChannelEanbleMask = 0x80;
        public const byte OutputUnitMask    = 0x70;
        public const byte MinMaxOutputValueMask = 0x7;
        public const byte EnableHighClampMask = 0x80;
        public const byte EnableLowClampMask = 0x08;
        /// <summary>
        /// SIO and SIU each back two checkboxes: the clamp-value trigger when that clamp is
        /// enabled, and the output-value trigger otherwise.
        /// </summary>
        public const byte SIOValueMask = 0x20;
        public const byte SIUValueMask = 0x40;
        public const byte LAMask       = 0x10;

        /// <summary>
        /// Codes stored in bits 4 to 6 of byte 1. Only these three are offered in the format combo
        /// box.
        /// </summary>
        private const byte OutputUnitRawProportionalData    = 0;
        private const byte OutputUnitEngineeringUnits       = 1;
        private const byte OutputPercentRangeRange          = 3;

        /// <summary>
        /// Codes stored in bits 0 to 2 of byte 1, one per output range. A stored code outside this
        /// set makes the Ori lookup properties throw.
        /// </summary>
        private const byte MinMaxOutput0To20MA               = 1;
        private const byte MinMaxOutput4To20MA               = 2;
        private const byte MinMaxOutput10To10V               = 3;
        private const byte MinMaxOutput0To10V                = 4;

        // Increase or decrease constants that convert engineering unit to raw data.
        private const ushort EngineerIncreaseConvertUnit = 1000;
        private const double EngineerDecreaseConvertUnit = 0.001;
        // Increase or decrease constants that convert engineering unit to raw data.
        private const ushort PercentIncreaseConvertUnit = 100;
        private const double PercentDecreaseConvertUnit = 0.01;
        // Decimal position show in the UI.
        private const int EngineerDecimalPos = 3;
        /// <summary>
        /// Each increment moves the raw value by exactly one unit, because 0.001 × 1000 and 0.01 ×
        /// 100 both give 1.
        /// </summary>
        private const double EngineerIncrement = 0.001;
        private const int PercentDecimalPos = 2;
        private const double PercentIncrement = 0.01;
        private const int RawDecimalPos = 0;
        private const int RawIncrement = 1;

        // Flag used to make sure if the use stroed value in use or not.
        private bool useHCStoredValue = false;
        private bool useLCStoredValue = false;

        /// <summary>
        /// The last rescaled clamp values in raw units, kept unrounded. While the stored-value
        /// flags are set, the next format change starts from these instead of re-reading the
        /// rounded control value, so repeated format switches do not pile up rounding.
        /// </summary>
        private double calcHCResult = 0;
        private double calcLCResult = 0;

        /// <summary>
        /// Set while UpdateUIElements assigns chbEnableChannel.Checked, so
        /// chbEnableChannel_CheckedChanged neither writes the bit back nor marks the page dirty.
        /// </summary>
        private bool suspendEnableChannelChanged = false;

        #region Private State Variables
        /// <summary>
        /// While true, the checkbox handlers return before writing to configData_. It is set around
        /// code that mirrors stored bits into checkboxes.
        /// </summary>
        private bool suspendCheckedChanged       = false;
        /// <summary>
        /// While true, the combo-box and numeric handlers return early, so programmatic selections
        /// and value changes neither rescale nor store clamp values.
        /// </summary>
        private bool suspendValueChanged         = false;
        #endregion
        /// <summary>
        /// Keys recorded by InitDropDownListRangeValues. They equal the table row (format) and
        /// column (range) numbers and are compared against the Cur index properties.
        /// </summary>
        private int  rawDataFormatIndex    = 0;
        private int  engineerDataFormatIndex  = 0;
        private int  percentDataFormatIndex  = 0;
        private int  OutputRange0To20Index   = 0;
        private int  OutputRange4To20Index   = 0;
        private int  OutputRange10To10Index   = 0;
        private int  OutputRange0To10Index   = 0;

        /// <summary>
        /// The key is the table index, and the value holds the caption and bit code. SortedList
        /// enumerates in key order, so the combo boxes list items in that order.
        /// </summary>
        protected SortedList<int, ComboBoxItem> outputUnitRangeValue  = null;
        protected SortedList<int, ComboBoxItem> minMaxOutRangeValue  = null;
        #region Private ReadOnly Properties

        /// <summary>
        /// Fixed at four here, and derived classes can override it.
        /// </summary>
        protected virtual int ChannelCount
        {
            get { return 4; }
        }

        /// <summary>
        /// Each channel owns ten bytes: bytes 0 and 1 hold flags and codes, bytes 6 and 7 the low
        /// clamp, and bytes 8 and 9 the high clamp. Example: ChannelID 2 gives offset 20, with the
        /// low clamp at 26 and the high clamp at 28.
        /// </summary>
        protected int ConfigWordOffset
        {
            get { return ChannelID * 10; }
        }

        /// <summary>
        /// Reads or writes bytes 0 and 1 of the block as one UInt16 in the machine's byte order, so
        /// it covers every flag and code bit at once. The setter reports all sixteen bits through
        /// the 0xffff mask, and btnRestorDef_Click uses it to restore them together.
        /// </summary>
        protected UInt16 ConfigWord
        {
            get { return BitConverter.ToUInt16( configData_, ConfigWordOffset ); }
            set
            {
                byte[] mergedBytes = BitConverter.GetBytes( value );
                
                if ( mergedBytes != null )
                {
                    configData_[ConfigWordOffset]     = mergedBytes[0];
                    configData_[ConfigWordOffset + 1] = mergedBytes[1];

                    this.OnIsDirtyChanged( ConfigWordOffset, (UInt16)0xffff, value );
                }
            }
        }

        protected int ChannelEnableOffset
        {
            get { return ConfigWordOffset + 1; }
        }

        /// <summary>
        /// Bit 7 of byte 1. The setter keeps the other bits of that byte and reports the whole byte
        /// with the channel-enable mask.
        /// </summary>
        protected bool ChannelEnable
        {
            get
            {
                return (configData_[ChannelEnableOffset] & ChannelEanbleMask) != 0;   // Get Bit 7 for Enable Channel
            }
            set
            {
                byte tmp = configData_[ChannelEnableOffset];
                // Sets the bit with OR or clears it with the complement mask, so no other bit of
                // the byte changes.
                tmp = value ? (byte)(tmp | ChannelEanbleMask) : (byte)(tmp & (~ChannelEanbleMask));
                configData_[ChannelEnableOffset] = tmp;

                this.OnIsDirtyChanged( ChannelEnableOffset, ChannelEanbleMask, tmp );
            }
        }

        protected int OutputUnitOffset
        {
            get { return ConfigWordOffset + 1; }
        }

        /// <summary>
        /// Bits 4 to 6 of byte 1. The getter shifts them down to 0 to 7. The setter shifts value up
        /// four places and masks it, so 3 becomes 0x30 and bits above the third are dropped (8
        /// stores as 0).
        /// </summary>
        protected byte OutputUnitValue
        {
            get
            {
                return (byte)((configData_[OutputUnitOffset] & OutputUnitMask) >> 4); // This value of bit4, bit5 and bit6 as bit2, bit1 and bit0
            }
            set
            {
                byte tmp = configData_[OutputUnitOffset];
                tmp = (byte)( (tmp & ( ~OutputUnitMask )) | (( value << 4 ) & OutputUnitMask) );   /* The valid value of output Unit is   */             
                    // 0 : Raw proportional data                     
                    // 1 : Engineering units
                    // 3 : Percent range.     bit4, bit5 and bit6     000~111            

                configData_[OutputUnitOffset] = tmp;

                this.OnIsDirtyChanged( OutputUnitOffset, OutputUnitMask, tmp );
            }
        }

        protected int MinMaxOutputValueOffset
        {
            get { return ConfigWordOffset + 1; }
        }

        /// <summary>
        /// Bits 0 to 2 of byte 1 hold the output-range code. The setter masks value to three bits
        /// and leaves the other five untouched.
        /// </summary>
        protected byte MinMaxOutputValue
        {
            get
            {
                return (byte)(configData_[MinMaxOutputValueOffset] & MinMaxOutputValueMask);  // bit0, bit1 and bit2   000 ~ 100
            }
            set
            {
                byte tmp = configData_[MinMaxOutputValueOffset];
                tmp = (byte)((tmp & (~MinMaxOutputValueMask)) | (value & (MinMaxOutputValueMask)));
                configData_[MinMaxOutputValueOffset] = tmp;

                this.OnIsDirtyChanged( MinMaxOutputValueOffset, MinMaxOutputValueMask, tmp );
            }
        }

        protected int EnableHighClampOffset
        {
            get { return ConfigWordOffset; }
        }

        /// <summary>
        /// Bit 7 of byte 0. When it is set, the high clamp value controls and the High Clamp Value
        /// trigger are used instead of the Maximum Output Value trigger.
        /// </summary>
        protected bool EnableHighClampValue
        {
            get { return (configData_[EnableHighClampOffset] & EnableHighClampMask) != 0;  }  // Get bit7
            set
            {
                byte tmp = configData_[EnableHighClampOffset];
                tmp = value ? (byte)(tmp | EnableHighClampMask) : (byte)(tmp & (~EnableHighClampMask));
                configData_[EnableHighClampOffset] = tmp;

                this.OnIsDirtyChanged( EnableHighClampOffset, EnableHighClampMask, tmp );
            }
        }

        protected int HighClampOffset
        {
            get { return ConfigWordOffset + 8; }
        }

        /// <summary>
        /// A signed 16-bit value in bytes 8 and 9, in raw units whatever the selected format.
        /// CalcRawValueToUnit converts it for display.
        /// </summary>
        protected Int16 HighClampValue
        {
            get { return BitConverter.ToInt16( configData_, HighClampOffset ); }
            set
            {
                byte[] mergedBytes = BitConverter.GetBytes( value );

                if ( mergedBytes != null )
                {
                    configData_[HighClampOffset]     = mergedBytes[0];
                    configData_[HighClampOffset + 1] = mergedBytes[1];

                    // The dirty report takes an unsigned word, so the same two bytes are reread as
                    // UInt16, and -1 is reported as 0xFFFF.
                    UInt16 tempShort = BitConverter.ToUInt16( mergedBytes, 0 );

                    this.OnIsDirtyChanged( HighClampOffset, (UInt16)0xffff, tempShort );
                }

            }
        }

        protected int EnableLowClampOffset
        {
            get { return ConfigWordOffset + 1; }
        }

        /// <summary>
        /// Bit 3 of byte 1, the low clamp enable, mirrored by chxLowClamp.
        /// </summary>
        protected bool EnableLowClampValue
        {
            get { return (configData_[EnableLowClampOffset] & EnableLowClampMask) != 0;  }  // bit3
            set
            {
                byte tmp = configData_[EnableLowClampOffset];
                tmp = value ? (byte)(tmp | EnableLowClampMask) : (byte)(tmp & (~EnableLowClampMask));
                configData_[EnableLowClampOffset] = tmp;

                this.OnIsDirtyChanged( EnableLowClampOffset, EnableLowClampMask, tmp );
            }
        }

        protected int LowClampOffset
        {
            get { return ConfigWordOffset + 6; }
        }

        /// <summary>
        /// A signed 16-bit raw value in bytes 6 and 7, written and reported the same way as
        /// HighClampValue.
        /// </summary>
        protected Int16 LowClampValue
        {
            get { return BitConverter.ToInt16( configData_, LowClampOffset ); }
            set
            {
                byte[] mergedBytes = BitConverter.GetBytes( value );

                if ( mergedBytes != null )
                {
                    configData_[LowClampOffset]     = mergedBytes[0];
                    configData_[LowClampOffset + 1] = mergedBytes[1];

                    UInt16 tempShort = BitConverter.ToUInt16( mergedBytes, 0 );

                    this.OnIsDirtyChanged( LowClampOffset, (UInt16)0xffff, tempShort );
                }
            }
        }

        protected int SIOOffset
        {
            get { return ConfigWordOffset; }
        }

        /// <summary>
        /// Bit 5 of byte 0, the over-range trigger. chxHighClampValue writes it when the high clamp
        /// is enabled, and chxMaxOutputValue writes it otherwise.
        /// </summary>
        protected bool SIOValue
        {
            get { return (configData_[SIOOffset] & SIOValueMask) != 0;  }  // bit5
            set
            {
                byte tmp = configData_[SIOOffset];
                tmp = value ? (byte)(tmp | SIOValueMask) : (byte)(tmp & (~SIOValueMask));
                configData_[SIOOffset] = tmp;

                this.OnIsDirtyChanged( SIOOffset, SIOValueMask, tmp );
            }
        }

        protected int SIUOffset
        {
            get { return ConfigWordOffset; }
        }

        /// <summary>
        /// Bit 6 of byte 0, the under-range trigger, shared the same way by chxLowClampValue and
        /// chxMinOutputValue.
        /// </summary>
        protected bool SIUValue
        {
            get { return (configData_[SIUOffset] & SIUValueMask) != 0;  }  // bit6
            set
            {
                byte tmp = configData_[SIUOffset];
                tmp = value ? (byte)(tmp | SIUValueMask) : (byte)(tmp & (~SIUValueMask));
                configData_[SIUOffset] = tmp;

                this.OnIsDirtyChanged( SIUOffset, SIUValueMask, tmp );
            }
        }

        protected int LAOffset
        {
            get { return ConfigWordOffset; }
        }

        /// <summary>
        /// Bit 4 of byte 0, mirrored by chxLOUA. UpdateLAStatus(true) clears it when the latch
        /// cannot be used.
        /// </summary>
        protected bool LAValue
        {
            get { return (configData_[LAOffset] & LAMask) != 0;  }  // bit4
            set
            {
                byte tmp = configData_[LAOffset];
                tmp = value ? (byte)(tmp | LAMask) : (byte)(tmp & (~LAMask));
                configData_[LAOffset] = tmp;

                this.OnIsDirtyChanged( LAOffset, LAMask, tmp );
            }
        }

        /// <summary>
        /// The table column for the range stored in configData_, found by matching each list item's
        /// code against MinMaxOutputValue. It throws when nothing matches. Ori indices describe the
        /// saved bytes, while Cur indices describe the combo selection.
        /// </summary>
        private int OriOutputRangeSelectIndex
        {
            get
            {
                int selectIndex = -1;
                foreach (KeyValuePair<int, ComboBoxItem> kp in minMaxOutRangeValue)
                {
                    if ((byte)kp.Value.Value == MinMaxOutputValue)
                    {
                        selectIndex = kp.Key;
                        break;
                    }
                }
                if (selectIndex == -1)
                {
                    logger_.ErrorFormat("Can not get the original seletcted item in the Input Range ComboBox!");
                    throw new Exception("Can not get the original selected item!");
                }
                return selectIndex;
            }
        }
        /// <summary>
        /// The table row for the format stored in configData_, matched the same way against
        /// OutputUnitValue. It throws on an unknown code.
        /// </summary>
        private int OriOutputFormatSelectIndex
        {
            get
            {
                int selectIndex = -1;
                foreach (KeyValuePair<int, ComboBoxItem> kp in outputUnitRangeValue)
                {
                    if ((byte)kp.Value.Value == OutputUnitValue)
                    {
                        selectIndex = kp.Key;
                        break;
                    }
                }
                if (selectIndex == -1)
                {
                    logger_.ErrorFormat("Can not get the original seletcted item in the Input Format ComboBox!"); 
                    throw new Exception("Can not get the original selected item!");
                }
                return selectIndex;
            }
        }
        /// <summary>
        /// The table column for the range selected in cmbMinMaxOutputValue. It matches by code
        /// rather than SelectedIndex because the list can leave out the MinMaxOutput10To10V item,
        /// and then positions no longer equal keys. It throws when nothing is selected.
        /// </summary>
        private int CurOutputRangeSelectIndex
        {
            get
            {
                int selectIndex = -1;
                ComboBoxItem cItem = cmbMinMaxOutputValue.SelectedItem as ComboBoxItem;
                if( cItem != null )
                {
                    foreach (KeyValuePair<int, ComboBoxItem> kp in minMaxOutRangeValue)
                    {
                        if( ( byte )cItem.Value == ( byte )kp.Value.Value )
                        {
                            selectIndex = kp.Key;
                            break;
                        }
                    }
                }
                if (selectIndex == -1)
                {
                    logger_.ErrorFormat("Can not get the current seletcted item in the Input Range ComboBox!");
                    throw new Exception("Can not get the current selected item!");
                }
                return selectIndex ;
            }
        }
        /// <summary>
        /// The table row for the format selected in cmbOutputUnit, matched by code because the
        /// percent item can be left out of the list. It throws when nothing is selected, so every
        /// caller of a Cur property needs both combo boxes filled and selected.
        /// </summary>
        private int CurOutputFormatSelectIndex
        {
            get
            {
                int selectIndex = -1;
                ComboBoxItem cItem = cmbOutputUnit.SelectedItem as ComboBoxItem;
                if( cItem != null )
                {
                    foreach (KeyValuePair<int, ComboBoxItem> kp in outputUnitRangeValue)
                    {
                        if( ( byte )cItem.Value == ( byte )kp.Value.Value )
                        {
                            selectIndex = kp.Key;
                            break;
                        }
                    }
                }
                if (selectIndex == -1)
                {
                    logger_.ErrorFormat("Can not get the current seletcted item in the Input Format ComboBox!");
                    throw new Exception("Can not get the current selected item!");
                }
                return selectIndex;
            }
        }
        /// <summary>
        /// The position within cmbMinMaxOutputValue.Items (not the table key) of the item whose
        /// code equals the stored range. It is used to put the combo back when a range change is
        /// declined, and it throws if an item is not a ComboBoxItem or none matches.
        /// </summary>
        private int OldSelectedIndexOutputRange
        {
            get
            {
                int selectIndex = -1;
                for (int i = 0; i < cmbMinMaxOutputValue.Items.Count; i++)
                {
                    ComboBoxItem cItem = cmbMinMaxOutputValue.Items[i] as ComboBoxItem;
                    if (cItem == null)
                    {
                        logger_.ErrorFormat("Can not get the item in the Output Range ComboBox!");
                        throw new Exception("Can not get the item!");
                    }
                    if ((byte)cItem.Value == MinMaxOutputValue)
                    {
                        selectIndex = i;
                        break;
                    }
                }
                if (selectIndex == -1)
                {
                    logger_.ErrorFormat("Can not get the original seletcted item in the Output Range ComboBox!");
                    throw new Exception("Can not get the original selected item!");
                }
                return selectIndex;
            }
        }
        #endregion

        /// <summary>
        /// Checks clamp values against the channel's data. UpdateAlarmValidation feeds it fresh
        /// bytes before each check.
        /// </summary>
        private OF4Validator validator = null;

        /// <summary>
        /// Selects the ten-byte block and the page ID. Every offset property reads it, so it must
        /// be assigned before any of them is used.
        /// </summary>
        public byte ChannelID;

        #region Ctor, Initialize Routines
        public OF4CH( IModuleConfigPageMgr mgr, byte channelID )
            : base( mgr )
        {
            InitializeComponent();
            // The validator gets the config data and the page-ID string for this channel.
            validator = new OF4Validator( this.ConfigData, channelID, GetPageID( channelID ) );
            suspendCheckedChanged    = false;
            suspendValueChanged      = false;
            useHCStoredValue         = false;
            useLCStoredValue         = false;
            // The lists must exist before UpdateUIElements fills the combo boxes from them.
            InitDropDownListRangeValues();
            // Assigned before InitPageID and the Update calls, since every offset depends on it.
            ChannelID        = channelID;
            InitPageID();
            InitPageName();
            // Syncs controls from the bytes, then sets their enabled states, then flags invalid
            // clamps and sets the Restore Defaults button. The validation step reads the clamp
            // checkbox states set by the first two calls.
            UpdateUIElements();
            UpdateControlStatus();
            UpdateAlarmValidation();
            UpdateRestoreButtonSatus();
        }

        /// <summary>
        /// Captions are applied before base.OnLoad runs.
        /// </summary>
        protected override void OnLoad( EventArgs e )
        {
            UpdateModuleTypeInfo();
            base.OnLoad( e );
        }

        /// <summary>
        /// Loads the module's config bytes from the accessor under a fixed GUID key.
        /// </summary>
        protected override void InitializeConfigData( IConfigDataAccessor dataAccessor )
        {
            byte[] moduleSwithConfigData = null;

            if ( dataAccessor != null )
            {
                moduleSwithConfigData = (byte[])dataAccessor.GetConfigItemValue( "7DD0EB59-6620-4c2e-8BE3-29B3BBE332ED" );
            }

            if ( moduleSwithConfigData != null )
            {
                // The first load takes a copy of the whole array.
                if ( configData_ == null )
                {
                    configData_ = (byte[])moduleSwithConfigData.Clone();
                }
                // The configurations of one channel are dependent. These six bytes should be read or written together  
                else
                {
                    // Later loads refresh only this channel's flag and clamp bytes (0, 1, 6, 7, 8
                    // and 9). The other channels' bytes and bytes 2 to 5 keep whatever configData_
                    // already holds.
                    configData_[ConfigWordOffset]     = moduleSwithConfigData[ConfigWordOffset];
                    configData_[ConfigWordOffset + 1] = moduleSwithConfigData[ConfigWordOffset + 1];
                    configData_[LowClampOffset]       = moduleSwithConfigData[LowClampOffset];
                    configData_[LowClampOffset + 1]   = moduleSwithConfigData[LowClampOffset + 1];
                    configData_[HighClampOffset]      = moduleSwithConfigData[HighClampOffset];
                    configData_[HighClampOffset + 1]  = moduleSwithConfigData[HighClampOffset + 1];  
                }
            }
            else
            { 
                // With no accessor data, it falls back to a copy of the manager's defaults.
                configData_ = (byte[])mgr_.DefaultConfigData.Clone();
            }
        }

        /// <summary>
        /// Returns an empty GUID. The constructor sets pageID_ itself through InitPageID once
        /// ChannelID is known.
        /// </summary>
        protected override Guid InitializePageID()
        {
            return Guid.Empty;
        }

        /// <summary>
        /// Returns an empty name. The constructor sets pageName_ through InitPageName once
        /// ChannelID is known.
        /// </summary>
        protected override string InitializedPageName()
        {
            return string.Empty;
        }
        // initialize the UIControls with string resource.
        private void UpdateModuleTypeInfo()
        {
            this.chbEnableChannel.Text     = OF4Resources.OF4EnableChannelCaption;
            this.lblOutputUnit.Text        = OF4Resources.OF4OutputUnitCaption;
            this.lblMinMaxOutputUnit.Text  = OF4Resources.OF4MinMaxOutputValueCaption;
            this.chxHighClamp.Text         = OF4Resources.OF4HighClampCaption;
            this.chxLowClamp.Text          = OF4Resources.OF4LowClampCaption;
            this.lblHighClampValue.Text    = OF4Resources.OF4ValueCaption;
            this.lblLowClampValue.Text     = OF4Resources.OF4ValueCaption;
            this.lblORAT.Text              = OF4Resources.OF4OverRangeAlarmTriggerCaption;
            this.lblURAT.Text              = OF4Resources.OF4UnderRangeAlarmTriggerCaption;
            this.chxHighClampValue.Text    = OF4Resources.OF4HighClampValueCaption;
            this.chxMaxOutputValue.Text    = OF4Resources.OF4MaxOutputValueCaption;
            this.chxLowClampValue.Text     = OF4Resources.OF4LowClampValueCaption;
            this.chxMinOutputValue.Text    = OF4Resources.OF4MinOutputValueCaption;
            this.chxLOUA.Text              = OF4Resources.OF4LatchUnderAlarmCaption;
            this.btnRestorDef.Text         = OF4Resources.OF4RestoreDefCaption;
        }

        private void InitPageID()
        {
            // Parses the channel's GUID string into pageID_. Unknown IDs get channel 0's GUID.
            switch (ChannelID)
            {
                case OF4CH.Channel0:
                    this.pageID_ = new Guid( Page0IDStr );
                    break;
                case OF4CH.Channel1:
                    this.pageID_ = new Guid( Page1IDStr );
                    break;
                case OF4CH.Channel2:
                    this.pageID_ = new Guid( Page2IDStr );
                    break;
                case OF4CH.Channel3:
                    this.pageID_ = new Guid( Page3IDStr );
                    break;

                default:
                    this.pageID_ = new Guid( Page0IDStr );
                    break;
            }
        }

        private void InitPageName()
        {
            // Builds pageName_ from the resource format string, the manager's catalog name and the
            // channel caption. Unknown IDs use channel 0's caption.
            string channelName = string.Empty;

            switch (ChannelID)
            {
                case OF4CH.Channel0:
                    channelName = OF4Resources.OF4CH0PageName;
                    break;

                case OF4CH.Channel1:
                    channelName = OF4Resources.OF4CH1PageName;
                    break;

                case OF4CH.Channel2:
                    channelName = OF4Resources.OF4CH2PageName;
                    break;

                case OF4CH.Channel3:
                    channelName = OF4Resources.OF4CH3PageName;
                    break;

                default:
                    channelName = OF4Resources.OF4CH0PageName;
                    break;
            }

            pageName_ = string.Format( OF4Resources.PageNameFormatStr, mgr_.CatalogName, channelName );
        }

        private void InitDropDownListRangeValues()
        {
            // Add format option to the combox box.
            this.outputUnitRangeValue = new SortedList<int, ComboBoxItem>();
            // Keys count up from 0 in insertion order, giving raw 0, engineering 1 and percent 2,
            // which match the table rows.
            int itemIndex = 0;

            this.rawDataFormatIndex = itemIndex;
            this.outputUnitRangeValue.Add( itemIndex ++, new ComboBoxItem( OF4Resources.OutputUnitRawProportionalDataRangeValue, OutputUnitRawProportionalData ) );

            this.engineerDataFormatIndex = itemIndex;
            this.outputUnitRangeValue.Add( itemIndex ++, new ComboBoxItem( OF4Resources.OutputUnitEngineeringUnitsRangeValue, OutputUnitEngineeringUnits ) );

            this.percentDataFormatIndex = itemIndex;
            this.outputUnitRangeValue.Add( itemIndex ++, new ComboBoxItem( OF4Resources.OutputPercentRangeRangeValue, OutputPercentRangeRange ) );
            
            // Keys restart at 0 for the range list, giving columns 0 to 3 for MinMaxOutput0To20MA,
            // MinMaxOutput4To20MA, MinMaxOutput10To10V and MinMaxOutput0To10V.
            itemIndex = 0;

            // Add Min-Max option to the Combox Box
            this.minMaxOutRangeValue = new SortedList<int, ComboBoxItem>( );

            this.OutputRange0To20Index = itemIndex;
            this.minMaxOutRangeValue.Add( itemIndex ++, new ComboBoxItem( OF4Resources.MinMaxOutputValue0, MinMaxOutput0To20MA ) );

            this.OutputRange4To20Index = itemIndex;
            this.minMaxOutRangeValue.Add( itemIndex ++, new ComboBoxItem( OF4Resources.MinMaxOutputValue1, MinMaxOutput4To20MA ) );

            this.OutputRange10To10Index = itemIndex;
            this.minMaxOutRangeValue.Add( itemIndex ++, new ComboBoxItem( OF4Resources.MinMaxOutputValue2, MinMaxOutput10To10V ) );

            this.OutputRange0To10Index = itemIndex;
            this.minMaxOutRangeValue.Add( itemIndex ++, new ComboBoxItem( OF4Resources.MinMaxOutputValue3, MinMaxOutput0To10V ) );
        }

        private void UpdateUIElements()
        {
            // Handlers for value changes are suspended while every stored field is pushed into the
            // controls.
            suspendValueChanged = true;
            this.suspendEnableChannelChanged = true;
            this.chbEnableChannel.Checked = ChannelEnable;
            this.suspendEnableChannelChanged = false;
            // The range combo is filled first, then the format combo. The format combo's
            // UpdateUnit call and the UpdateAlarmSettings call after it read both Cur indices and
            // throw if either combo has no selection.
            UpdateMinMaxOutputValue();
            UpdateOutputUnitControls();
            UpdateAlarmSettings();
            UpdateHighClampControls();
            UpdateLowClampControls();
            UpdateOverRangeAlarmTriggerControls();
            UpdateUnderRangeAlarmTriggerControls();
            // Passing false only mirrors LAValue and never clears it.
            UpdateLAStatus(false);
            suspendValueChanged = false;
        }

        private void UpdateLAStatus(bool resetValue)
        {
            // Enables chxLOUA only when the channel is enabled and at least one enabled trigger
            // box is checked. With resetValue true, an unusable latch also clears LAValue in
            // configData_. In every case the checkbox is then set from LAValue with the handlers
            // suspended.
            this.suspendCheckedChanged = true;
            if ((chxHighClampValue.Checked && chxHighClampValue.Enabled) ||
                (chxMaxOutputValue.Checked && chxMaxOutputValue.Enabled) ||
                (chxLowClampValue.Checked  && chxLowClampValue.Enabled)  ||
                (chxMinOutputValue.Checked && chxMinOutputValue.Enabled))
            {
                // With the channel disabled the latch is never usable, even if a trigger box is
                // checked.
                if (chbEnableChannel.Checked)
                {
                    chxLOUA.Enabled = true;
                }
                else
                {
                    chxLOUA.Enabled = false;

                    if (resetValue)
                    {
                        LAValue = false;
                    }
                }
            }
            else
            {
                chxLOUA.Enabled = false;

                if (resetValue)
                {
                    LAValue = false;
                }
            }
            chxLOUA.Checked = LAValue;
            this.suspendCheckedChanged = false;
        }

        private void UpdateRestoreButtonSatus()
        {
            // Enables Restore Defaults only when this channel's ten bytes differ from the
            // manager's defaults. With no manager or no defaults, the button keeps its current
            // state.
            if ( mgr_ != null && mgr_.DefaultConfigData != null )
            {
                bool compResult = this.ByteEquals(configData_, mgr_.DefaultConfigData);
                btnRestorDef.Enabled = !compResult;
            }
        }
        //Compare each element in the two byte arrays.
        private bool ByteEquals(byte[] comp1, byte[] comp2)
        {
            // Returns false for a null array or unequal lengths. Otherwise it compares only the
            // ten bytes of this channel's block, so differences in other channels do not count.
            if (comp1 == null || comp2 == null)
            {
                return false;
            }
            if (comp1.Length != comp2.Length)
            {
                return false;
            }
            for (int i = 0; i < 10; i++)
            {
                if (comp1[ConfigWordOffset + i] != comp2[ConfigWordOffset + i])
                {
                    return false;
                }
            }
            return true;
        }

        private void UpdateControlStatus()
        {
            // On an enabled channel, it turns the top-level controls back on and lets the Update
            // methods set the dependent ones (clamp values, triggers, latch and Restore Defaults).
            // On a disabled channel, every editing control and the button are switched off.
            if (chbEnableChannel.Checked)
            {
                lblOutputUnit.Enabled            =
                cmbOutputUnit.Enabled            =
                lblMinMaxOutputUnit.Enabled      =
                cmbMinMaxOutputValue.Enabled      =
                lblMinMaxOutputUnit.Enabled      =
                chxHighClamp.Enabled             =
                chxLowClamp.Enabled              =
                lblORAT.Enabled                  =
                lblURAT.Enabled                  = true;
                UpdateHighClampControls();
                UpdateLowClampControls();
                UpdateAlarmLatchControl();
                UpdateAlarmControls();
                UpdateLAStatus(false);
                UpdateRestoreButtonSatus();
            }
            else
            {
                lblOutputUnit.Enabled            =
                cmbOutputUnit.Enabled            =
                lblMinMaxOutputUnit.Enabled      =
                cmbMinMaxOutputValue.Enabled     =
                lblMinMaxOutputUnit.Enabled      =
                chxHighClamp.Enabled             =
                chxLowClamp.Enabled              =
                lblORAT.Enabled                  =
                lblURAT.Enabled                  =
                lblHighClampValue.Enabled        =
                numUDHighClampValue.Enabled      =
                lblHighClampUnit.Enabled         =
                lblLowClampValue.Enabled         =
                numUDLowClampValue.Enabled       =
                lblLowClampUnit.Enabled          =
                chxHighClampValue.Enabled        =
                chxMaxOutputValue.Enabled        =
                chxLowClampValue.Enabled         =
                chxMinOutputValue.Enabled        =
                chxLOUA.Enabled                  =
                btnRestorDef.Enabled             = false;
            }
        }

        private void UpdateOutputUnitControls()
        {
            // Rebuilds the format list, leaving out the percent format while the stored range is
            // MinMaxOutput10To10V, and selects the item whose code matches OutputUnitValue. It
            // then refreshes the unit labels.
            this.cmbOutputUnit.Items.Clear();

            foreach (KeyValuePair<int, ComboBoxItem> kp in this.outputUnitRangeValue)
            {
                if( ( MinMaxOutputValue == MinMaxOutput10To10V ) && ( byte )kp.Value.Value == OutputPercentRangeRange )
                {
                    continue;
                }
                
                this.cmbOutputUnit.Items.Add( kp.Value );
                
                if ((byte)kp.Value.Value == OutputUnitValue)
                {
                    cmbOutputUnit.SelectedIndex = cmbOutputUnit.Items.Count - 1;
                }
            }
            UpdateUnit();
        }

        private void UpdateAlarmControls()
        {
            // Re-applies the exclusion between the trigger boxes without changing their checked
            // state.
            UpdateHighAlarmControls( false );
            UpdateLowAlarmControls( false );
        }

        private void UpdateHighAlarmControls( bool changeValue )
        {
            // When the high clamp is on, only the High Clamp Value trigger is usable, and
            // otherwise only Maximum Output Value. With changeValue true, the now-disabled box is
            // also unchecked, and its handler clears SIOValue unless suspendCheckedChanged is set.
            if (chxHighClamp.Enabled && chxHighClamp.Checked)
            {
                this.chxHighClampValue.Enabled = true;
                this.chxMaxOutputValue.Enabled = false;
                
                if( changeValue && chxMaxOutputValue.Checked )
                {
                    this.chxMaxOutputValue.Checked = false;
                }
            }
            else
            {
                this.chxHighClampValue.Enabled = false;
                this.chxMaxOutputValue.Enabled = true;
                
                if( changeValue && chxHighClampValue.Checked )
                {
                    this.chxHighClampValue.Checked = false;
                }
            }
        }

        private void UpdateLowAlarmControls( bool changeValue )
        {
            // Applies the same rule on the low side, Low Clamp Value versus Minimum Output Value,
            // both sharing SIUValue.
            if (chxLowClamp.Enabled && chxLowClamp.Checked)
            {
                this.chxLowClampValue.Enabled = true;
                this.chxMinOutputValue.Enabled = false;
                
                if( changeValue && chxMinOutputValue.Checked )
                {
                    this.chxMinOutputValue.Checked = false;
                }
            }
            else
            {
                this.chxLowClampValue.Enabled = false;
                this.chxMinOutputValue.Enabled = true;
                
                if( changeValue && chxLowClampValue.Checked )
                {
                    this.chxLowClampValue.Checked = false;
                }
            }
        }

        // Enable or disable LOUA
        private void UpdateAlarmLatchControl()
        {
            // Enables chxLOUA if any trigger box is checked, enabled or not. UpdateLAStatus, which
            // UpdateControlStatus calls after this, applies the stricter test.
            if (chxHighClampValue.Checked ||
                chxMaxOutputValue.Checked ||
                chxLowClampValue.Checked  ||
                chxMinOutputValue.Checked)
            {
                chxLOUA.Enabled = true;
            }
            else
            {
                chxLOUA.Enabled = false;
            }
        }

        private void UpdateMinMaxOutputValue()
        {
            // Rebuilds the range list, leaving out MinMaxOutput10To10V while the stored format is
            // percent, and selects the stored range.
            this.cmbMinMaxOutputValue.Items.Clear();

            foreach (KeyValuePair<int, ComboBoxItem> kp in minMaxOutRangeValue)
            {
                if( ( OutputUnitValue == OutputPercentRangeRange ) && ( byte )kp.Value.Value == MinMaxOutput10To10V )
                {
                    continue;
                }
                    
                cmbMinMaxOutputValue.Items.Add( kp.Value );
                        
                if ((byte)kp.Value.Value == MinMaxOutputValue)
                {
                    cmbMinMaxOutputValue.SelectedIndex = cmbMinMaxOutputValue.Items.Count - 1;
                }
            }
        }
        
        // Do round to the close integral.
        private short GetCloseValue( double value )
        {
            // Rounds by text. It takes the first character after the '.' in value.ToString(); a
            // digit of 5 or more adds one to the truncated value, and otherwise the value is
            // truncated. Example: 12.6 gives 13, and 12.4 gives 12.
            string valueStr = value.ToString();
            int tmp = valueStr.IndexOf( '.' );
            string strTmp = valueStr.Substring( tmp + 1, 1 );

            ushort carryValue = 0;

            if ( ushort.TryParse( strTmp, out carryValue ) )
            {

                if ( carryValue >= 5 )
                {
                    return (short)(((short)value) + 1);
                }
                else
                {
                    return ((short)value);
                }
            }
            else
            {
                return ((short)value);
            }
        }

        private void UpdateAlarmValidation()
        {
            // Copies the current bytes into the validator, then checks each clamp that is both
            // enabled and checked. A failure marks that control invalid and attaches the
            // validator's message. Unchecked clamps keep their previous valid flag.
            if ( validator != null )
            {
                validator.UpdateConfigData( this.ConfigData );
            }

            string errStr = string.Empty;
            if ( chxHighClamp.Enabled && chxHighClamp.Checked )
            {
                bool rs = validator.ValidateHClampRange( ref errStr );
                this.numUDHighClampValue.IsValueValid = rs;

                if( !rs )
                {
                    this.numUDHighClampValue.ErrorMessage = errStr;
                }
            }

            if ( chxLowClamp.Enabled && chxLowClamp.Checked )
            {
                bool rs = validator.ValidateLClampRange( ref errStr );
                this.numUDLowClampValue.IsValueValid = rs;

                if( !rs )
                {
                    this.numUDLowClampValue.ErrorMessage = errStr;
                }
            }
        }

        //Update maximum and minimum values of the high clamp and low clamp controls.
        private void UpdateAlarmSettings()
        {
            // Maximum and Minimum are the full Int16 range in the current display unit (32.767 and
            // -32.768 in engineering format). MaximumValue and MinimumValue come from the tables
            // for the selected format and range. Both clamp controls get the same bounds, running
            // from minLAValueRange to maxHAValueRange. For example, engineering column 1 gives
            // 3.200 to 21.000.
            this.numUDHighClampValue.Maximum = this.CalcRawValueToUnit(32767);
            this.numUDHighClampValue.MaximumValue = this.CalcRawValueToUnit(maxHAValueRange[this.CurOutputFormatSelectIndex, this.CurOutputRangeSelectIndex]);
            this.numUDHighClampValue.Minimum = this.CalcRawValueToUnit(-32768);
            this.numUDHighClampValue.MinimumValue = this.CalcRawValueToUnit(minLAValueRange[this.CurOutputFormatSelectIndex, this.CurOutputRangeSelectIndex]);
            // Decimal places and increment follow the selected format.
            this.numUDHighClampValue.DecimalPlaces = this.GetClampDecimalPos();
            this.numUDHighClampValue.Increment = this.GetClampIncrement();

            this.numUDLowClampValue.Maximum = this.CalcRawValueToUnit(32767);
            this.numUDLowClampValue.MaximumValue = this.CalcRawValueToUnit(maxHAValueRange[this.CurOutputFormatSelectIndex, this.CurOutputRangeSelectIndex]);
            this.numUDLowClampValue.Minimum = this.CalcRawValueToUnit(-32768);
            this.numUDLowClampValue.MinimumValue = this.CalcRawValueToUnit(minLAValueRange[this.CurOutputFormatSelectIndex, this.CurOutputRangeSelectIndex]);
            this.numUDLowClampValue.DecimalPlaces = this.GetClampDecimalPos();
            this.numUDLowClampValue.Increment = this.GetClampIncrement();
        }

        private void UpdateHighClampControls()
        {
            // Mirrors EnableHighClampValue into chxHighClamp, which can raise
            // chxHighClamp_CheckedChanged. It then matches the value controls' enabled state and
            // shows HighClampValue in the selected format's unit.
            this.chxHighClamp.Checked = EnableHighClampValue;

            if (chxHighClamp.Checked)
            {
                lblHighClampValue.Enabled   = true;
                numUDHighClampValue.Enabled = true;
                lblHighClampUnit.Enabled    = true;
            }
            else
            {
                lblHighClampValue.Enabled   = false;
                numUDHighClampValue.Enabled = false;
                lblHighClampUnit.Enabled    = false;
            }

            numUDHighClampValue.Value = CalcRawValueToUnit(HighClampValue);
        }

        private void UpdateLowClampControls()
        {
            // The low-side counterpart, driven by EnableLowClampValue and LowClampValue.
            chxLowClamp.Checked = EnableLowClampValue;

            if (chxLowClamp.Checked)
            {
                lblLowClampValue.Enabled   = true;
                numUDLowClampValue.Enabled = true;
                lblLowClampUnit.Enabled    = true;
            }
            else
            {
                lblLowClampValue.Enabled   = false;
                numUDLowClampValue.Enabled = false;
                lblLowClampUnit.Enabled    = false;
            }

            numUDLowClampValue.Value = CalcRawValueToUnit(LowClampValue);
        }

        private void UpdateOverRangeAlarmTriggerControls()
        {
            // Shows SIOValue on whichever over-range box belongs to the current high-clamp
            // setting, and clears and disables the other. On a disabled channel both end up
            // disabled and unchecked. The handlers are suspended so the shared bit is not
            // rewritten.
            this.suspendCheckedChanged = true;
            if (EnableHighClampValue)
            {
                this.chxHighClampValue.Enabled = this.chbEnableChannel.Checked;
                this.chxHighClampValue.Checked = (this.SIOValue && this.chbEnableChannel.Checked);
                this.chxMaxOutputValue.Enabled = false;
                this.chxMaxOutputValue.Checked = false;
            }
            else
            {
                this.chxHighClampValue.Enabled = false;
                this.chxHighClampValue.Checked = false;
                this.chxMaxOutputValue.Enabled = this.chbEnableChannel.Checked;
                this.chxMaxOutputValue.Checked = (this.SIOValue && this.chbEnableChannel.Checked);
            }
            this.suspendCheckedChanged = false;
        }

        private void UpdateUnderRangeAlarmTriggerControls()
        {
            // The under-range counterpart, showing SIUValue according to the low-clamp setting.
            this.suspendCheckedChanged = true;
            if (this.EnableLowClampValue)
            {
                this.chxLowClampValue.Enabled = this.chbEnableChannel.Checked;
                this.chxLowClampValue.Checked = (this.SIUValue && this.chbEnableChannel.Checked);
                this.chxMinOutputValue.Enabled = false;
                this.chxMinOutputValue.Checked = false;
            }
            else
            {
                this.chxLowClampValue.Enabled = false;
                this.chxLowClampValue.Checked = false;
                this.chxMinOutputValue.Enabled = this.chbEnableChannel.Checked;
                this.chxMinOutputValue.Checked = (this.SIUValue && this.chbEnableChannel.Checked);
            }
            this.suspendCheckedChanged = false;
        }

        //Convert the value.
        private bool CalClampValue(double value, ref double convertValue)
        {
            // The default result is 0.
            convertValue = 0;
            // Maps a raw value linearly from the stored format and range (Ori indices) to the
            // selected ones (Cur indices): (value − oldMin) × (newMax − newMin) / (oldMax −
            // oldMin) + newMin. Example: engineering column 1 (3200 to 21000) to percent column 1
            // (0 to 10625) with value 12000 gives 8800 × 10625 / 17800 ≈ 5252.8. If an
            // OverflowException is caught, it logs and returns false with convertValue left at 0.
            try
            {
                double formatValue = value - minLAValueRange[this.OriOutputFormatSelectIndex, this.OriOutputRangeSelectIndex];

                convertValue = (formatValue * (maxHAValueRange[this.CurOutputFormatSelectIndex, this.CurOutputRangeSelectIndex] -
                                               minLAValueRange[this.CurOutputFormatSelectIndex, this.CurOutputRangeSelectIndex]) /
                               (maxHAValueRange[this.OriOutputFormatSelectIndex, this.OriOutputRangeSelectIndex] -
                                minLAValueRange[this.OriOutputFormatSelectIndex, this.OriOutputRangeSelectIndex])) +
                               minLAValueRange[this.CurOutputFormatSelectIndex, this.CurOutputRangeSelectIndex];

                return true;
            }
            catch (OverflowException oex)
            {
                logger_.ErrorFormat("CalClampValue throws exception: {0}", oex.Message);
                return false;
            }


        }

        // Update the enginee unit which displayed in the UI control.
        private void UpdateUnit()
        {
            // Picks the unit caption. Engineering format uses the current-unit resource for the
            // two mA range indices and the voltage resource for the two V range indices. Percent
            // format uses the percent caption, and raw data shows no unit.
            if ((this.CurOutputRangeSelectIndex == this.OutputRange0To20Index || this.CurOutputRangeSelectIndex == this.OutputRange4To20Index))
            {
                if (this.CurOutputFormatSelectIndex == this.engineerDataFormatIndex)
                {
                    lblHighClampUnit.Text = lblLowClampUnit.Text = OF4Resources.OF4MinMacOutputValueUnitA;
                    return;
                }
            }
            if ((this.CurOutputRangeSelectIndex == this.OutputRange0To10Index || this.CurOutputRangeSelectIndex == this.OutputRange10To10Index))
            {
                if (this.CurOutputFormatSelectIndex == this.engineerDataFormatIndex)
                {
                    lblHighClampUnit.Text = lblLowClampUnit.Text = OF4Resources.OF4MinMaxOutputValueUnitV;
                    return;
                }
            }
            
            if (this.CurOutputFormatSelectIndex == this.percentDataFormatIndex)
            {
                this.lblHighClampUnit.Text = this.lblLowClampUnit.Text = OF4Resources.OF4PercentRangeUnitCaption;
                return;
            }

            lblHighClampUnit.Text = lblLowClampUnit.Text = string.Empty;        // the raw data or proportional format.
        }

        private void SetHighClampValue(Int16 highClampValue)
        {
            // Writes the display and the raw value together with value handlers suspended, so the
            // raw value is stored exactly instead of being recomputed from the rounded display.
            suspendValueChanged = true;
            this.numUDHighClampValue.Value = CalcRawValueToUnit(highClampValue);
            HighClampValue = highClampValue;
            suspendValueChanged = false;
        }

        private void SetLowClampValue(Int16 lowClampValue)
        {
            // The low-side counterpart of SetHighClampValue.
            suspendValueChanged = true;
            this.numUDLowClampValue.Value = CalcRawValueToUnit(lowClampValue);
            LowClampValue = lowClampValue;
            suspendValueChanged = false;
        }
        #endregion

        #region UI Event Handlers
        private void chbEnableChannel_CheckedChanged( object sender, EventArgs e )
        {
            // Returns at once while UpdateUIElements is syncing the box. Otherwise it writes the
            // enable bit directly, re-evaluates control states and validation, and then reports
            // the byte with the enable mask.
            if (suspendEnableChannelChanged)
            {
                return;
            }

            if ( chbEnableChannel.Checked )
            {
                configData_[ChannelEnableOffset] = (byte)(configData_[ChannelEnableOffset] | OF4CH.ChannelEanbleMask);
            }
            else
            {
                configData_[ChannelEnableOffset] = (byte)(configData_[ChannelEnableOffset] & ~OF4CH.ChannelEanbleMask);
            }
            UpdateControlStatus();
            this.UpdateAlarmValidation();
            this.Refresh();
            this.OnIsDirtyChanged( ChannelEnableOffset, OF4CH.ChannelEanbleMask, configData_[ChannelEnableOffset] ); 
        }

        private void cmbOutputUnit_SelectedIndexChanged( object sender, EventArgs e )
        {
            // Converts both clamp values to the newly chosen format.
            if (suspendValueChanged)
            {
                return;
            }

            ComboBoxItem value = cmbOutputUnit.SelectedItem as ComboBoxItem;

            if (value == null)
            {
                logger_.ErrorFormat("Can not get the ComboBox items in output Format!");
                return;
            }

            // Reselecting the stored format changes nothing.
            if ((byte)value.Value == OutputUnitValue)
            {
                return;
            }

            UpdateUnit();

            // Peform conversion
            double preHCValue = 0;
            double preLCValue = 0;

            // On the first change since the value was edited, it reads the control and converts
            // with the stored (old) format. Consecutive changes reuse the unrounded calcHCResult.
            if (!this.useHCStoredValue)
            {
                preHCValue = (double)this.CalcUnitToRawValue(this.numUDHighClampValue.Value);
                this.useHCStoredValue = true;
            }
            else
            {
                preHCValue = this.calcHCResult;
            }

            if (!useLCStoredValue)
            {
                preLCValue = (double)CalcUnitToRawValue(this.numUDLowClampValue.Value);
                this.useLCStoredValue = true;
            }
            else
            {
                preLCValue = this.calcLCResult;
            }

            // Sets new limits and decimal places for the chosen format. This is suspended because
            // setting Maximum or Minimum on a NumericUpDown can change its Value and raise
            // ValueChanged.
            suspendValueChanged = true;
            this.UpdateAlarmSettings(); 
            suspendValueChanged = false;

            // A checked clamp is rescaled from the old format to the new one. An unchecked clamp,
            // or a failed conversion, gets the default for the new format and range. Example:
            // 12000 in engineering becomes 5252 in percent, shown as 52.52.
            if (this.chxHighClamp.Checked && CalClampValue(preHCValue, ref calcHCResult))
            {
                this.SetHighClampValue( this.FormatClampValue(calcHCResult) ); 
            }
            else
            {
                // The default is also kept as calcHCResult, so a further format change without
                // edits rescales from it.
                calcHCResult = defHAValueRange[this.CurOutputFormatSelectIndex, this.CurOutputRangeSelectIndex];
                this.SetHighClampValue((Int16)calcHCResult);
            }

            if (this.chxLowClamp.Checked && CalClampValue(preLCValue, ref calcLCResult))
            {
                this.SetLowClampValue( this.FormatClampValue( calcLCResult ) ); 
            }
            else
            {
                calcLCResult = defLAValueRange[this.CurOutputFormatSelectIndex, this.CurOutputRangeSelectIndex];
                this.SetLowClampValue((Int16)calcLCResult);
            }

            // The stored format is updated only now, because CalcUnitToRawValue and CalClampValue
            // above rely on the Ori indices still describing the old format.
            OutputUnitValue = (byte)value.Value;

            // The range list is rebuilt because percent format leaves out MinMaxOutput10To10V.
            UpdateMinMaxOutputValue();
            UpdateAlarmValidation();
            UpdateRestoreButtonSatus();
            this.Refresh();
        }

        private void cmbMinMaxOutputValue_SelectedIndexChanged( object sender, EventArgs e )
        {
            // Changes the output range and resets both clamps to the new range's defaults.
            if ( suspendValueChanged )
            {
                return;
            }

            ComboBoxItem value = cmbMinMaxOutputValue.SelectedItem as ComboBoxItem;
            if (value == null)
            {
                logger_.ErrorFormat("Can not get the ComboBox items in Output Range!");
                return;
            }

            if ((byte)value.Value == MinMaxOutputValue)
            {
                return;
            }

            // If either clamp differs from the stored combination's default, it asks before
            // discarding it. On No the old item is reselected, which raises this handler again,
            // but that call stops at the equal-code check above.
            if ( !this.IsDefaultClampValue() )
            {
                DialogResult dialogResult = MessageBox.Show( OF4Resources.OF4OuputRangeChangeMessage,
                                                             OF4Resources.OF4MessageCaption,
                                                             MessageBoxButtons.YesNo,
                                                             MessageBoxIcon.Warning );

                if( dialogResult == DialogResult.No )
                {
                    this.cmbMinMaxOutputValue.SelectedIndex = this.OldSelectedIndexOutputRange;
                    return;
                }
            }

            UpdateUnit();
            UpdateAlarmSettings();

            // Clamps restart from table defaults, so the stored unrounded results no longer apply.
            useHCStoredValue = false;
            useLCStoredValue = false;

            // Setting the controls raises their ValueChanged handlers, which are not suspended
            // here and store a value recomputed from the display. The direct assignments that
            // follow overwrite it with the exact table default.
            this.numUDHighClampValue.Value = CalcRawValueToUnit( defHAValueRange[ this.CurOutputFormatSelectIndex, this.CurOutputRangeSelectIndex ] );
            this.numUDLowClampValue.Value  = CalcRawValueToUnit( defLAValueRange[ this.CurOutputFormatSelectIndex, this.CurOutputRangeSelectIndex ] );
            HighClampValue                 = defHAValueRange[ this.CurOutputFormatSelectIndex, this.CurOutputRangeSelectIndex ];
            LowClampValue                  = defLAValueRange[ this.CurOutputFormatSelectIndex, this.CurOutputRangeSelectIndex ];
            MinMaxOutputValue              = (byte)value.Value;

            // The format list is rebuilt because MinMaxOutput10To10V leaves out the percent
            // format.
            UpdateOutputUnitControls();
            UpdateAlarmValidation();
            UpdateRestoreButtonSatus();
            this.Refresh();
        }

        private void chxHighClamp_CheckedChanged( object sender, EventArgs e )
        {
            // The value controls and trigger boxes follow the checkbox even during syncing; only
            // writing the enable bit is skipped while suspendCheckedChanged is set. Toggling the
            // clamp drops the stored unrounded high value.
            lblHighClampValue.Enabled   = this.numUDHighClampValue.Enabled = lblHighClampUnit.Enabled = chxHighClamp.Checked;
            UpdateHighAlarmControls( true );

            if (suspendCheckedChanged)
            {
                return;
            }

            useHCStoredValue = false;

            EnableHighClampValue = chxHighClamp.Checked;
            UpdateAlarmValidation();
            UpdateRestoreButtonSatus();
            this.Refresh();
        }

        private void chxLowClamp_CheckedChanged( object sender, EventArgs e )
        {
            // The low-side counterpart, writing EnableLowClampValue and dropping the stored
            // unrounded low value.
            lblLowClampValue.Enabled   = this.numUDLowClampValue.Enabled = lblLowClampUnit.Enabled = chxLowClamp.Checked;
            UpdateLowAlarmControls( true );

            if (suspendCheckedChanged)
            {
                return;
            }

            useLCStoredValue = false;

            EnableLowClampValue = chxLowClamp.Checked;
            UpdateAlarmValidation();
            UpdateRestoreButtonSatus();
            this.Refresh();
        }

        private void numUDHighClampValue_ValueChanged( object sender, EventArgs e )
        {
            // Converts the display back to raw using the stored format, rounding half away from
            // zero (12.345 in engineering gives 12345). With the high clamp unchecked, it stores
            // the range maximum from maxHAValueRange instead. Clearing the stored-value flag makes
            // the next format change read this new value.
            if (suspendValueChanged)
            {
                return;
            }

            NumericUpDown nud = sender as NumericUpDown;
            
            if( nud == null )
            {
                return;
            }

            useHCStoredValue = false;

            if ( this.chxHighClamp.Checked )
            {
                HighClampValue = this.GetClampRawValue( CalcUnitToRawValue( nud.Value ) );
            }
            else
            {
                HighClampValue = maxHAValueRange[this.CurOutputFormatSelectIndex, this.CurOutputRangeSelectIndex];
            }

            UpdateAlarmValidation();
            this.Refresh();
            UpdateRestoreButtonSatus();
        }
        private void numUDLowClampValue_ValueChanged( object sender, EventArgs e )
        {
            // The low-side counterpart. An unchecked low clamp stores the range minimum from
            // minLAValueRange.
            if (suspendValueChanged)
            {
                return;
            }
            
            NumericUpDown nud = sender as NumericUpDown;
            
            if( nud == null )
            {
                return;
            }
            useLCStoredValue = false;

            if ( chxLowClamp.Checked )
            {                
                LowClampValue = this.GetClampRawValue( CalcUnitToRawValue( nud.Value ) );             
            }
            else
            {
                LowClampValue = minLAValueRange[this.CurOutputFormatSelectIndex, this.CurOutputRangeSelectIndex];
            }

            UpdateAlarmValidation();
            this.Refresh();
            UpdateRestoreButtonSatus();
        }

        private void chxHighClampValue_CheckedChanged( object sender, EventArgs e )
        {
            // Both over-range boxes write the same SIO bit, and UpdateLAStatus(true) then clears
            // the latch if it can no longer be used.
            if (suspendCheckedChanged)
            {
                return;
            }
            SIOValue = chxHighClampValue.Checked;
            UpdateLAStatus( true );
            UpdateRestoreButtonSatus();
        }

        private void chxMaxOutputValue_CheckedChanged( object sender, EventArgs e )
        {
            // Writes the same SIO bit as chxHighClampValue, used while the high clamp is disabled.
            if (suspendCheckedChanged)
            {
                return;
            }

            SIOValue = chxMaxOutputValue.Checked;
            UpdateLAStatus( true );
            UpdateRestoreButtonSatus();
        }

        private void chxLowClampValue_CheckedChanged( object sender, EventArgs e )
        {
            // Both under-range boxes write the same SIU bit, followed by the same latch check.
            if (suspendCheckedChanged)
            {
                return;
            }

            SIUValue = chxLowClampValue.Checked;
            UpdateLAStatus( true );
            UpdateRestoreButtonSatus();
        }

        private void chxMinOutputValue_CheckedChanged( object sender, EventArgs e )
        {
            // Writes the same SIU bit as chxLowClampValue, used while the low clamp is disabled.
            if (suspendCheckedChanged)
            {
                return;
            }

            SIUValue = chxMinOutputValue.Checked;
            UpdateLAStatus( true );
            UpdateRestoreButtonSatus();
        }

        private void chxLOUA_CheckedChanged( object sender, EventArgs e )
        {
            // Writes the latch bit directly from the checkbox.
            if (suspendCheckedChanged)
            {
                return;
            }

            LAValue = chxLOUA.Checked;
            UpdateRestoreButtonSatus();
        }

        private void btnRestorDef_Click( object sender, EventArgs e )
        {
            // Restore Default button is disable when the device is not attached, so here the mgr_ will not be null.
            if ( mgr_ != null && mgr_.DefaultConfigData != null )
            {   
                ConfigWord    = BitConverter.ToUInt16( mgr_.DefaultConfigData, ConfigWordOffset );
                HighClampValue= BitConverter.ToInt16( mgr_.DefaultConfigData, HighClampOffset );
                LowClampValue = BitConverter.ToInt16( mgr_.DefaultConfigData, LowClampOffset );
            }

            UpdateUIElements();
            UpdateUnit();
            UpdateControlStatus();

            useHCStoredValue = false;
            useLCStoredValue = false;

            ResetInvalidStatus();
        }
        #endregion

        #region Other Helpers
        private short FormatClampValue( double clampValue )
        {
            // Converts a rescaled clamp to Int16. Values at or below zero, and positive values in
            // engineering or percent format, are truncated toward zero. Positive raw-format values
            // get one added before truncation, so 12.3 becomes 13 and -12.7 becomes -12.
            short formatValue = 0;

            if ( clampValue <= 0 )
            {
                formatValue = ((short)clampValue);
            }
            else if (( clampValue > 0 ) && ( CurOutputFormatSelectIndex == rawDataFormatIndex ))
            {
                formatValue = ((short)(clampValue + 1));
            }
            else if (( clampValue > 0 ))
            {
                formatValue = ((short)clampValue);
            }

            return formatValue;
        }

        private decimal CalcRawValueToUnit( int inputValue )
        {
            // Converts raw to display units using the selected (Cur) format. Engineering splits
            // the value at 1000 and percent at 100, and both parts keep the sign because C#
            // division and remainder truncate toward zero. So -10500 gives -10 and -500, shown as
            // -10.5, and 10625 in percent gives 106.25. Raw format returns the value unchanged.
            decimal result = inputValue;
            
            if (this.CurOutputFormatSelectIndex == this.engineerDataFormatIndex)
            {
                int interA = inputValue / EngineerIncreaseConvertUnit;
                int interB = inputValue % EngineerIncreaseConvertUnit;
                result = (decimal)(interA + interB * EngineerDecreaseConvertUnit);
            }
            else if (this.CurOutputFormatSelectIndex == this.percentDataFormatIndex)
            {
                int interA = inputValue / PercentIncreaseConvertUnit;
                int interB = inputValue % PercentIncreaseConvertUnit;
                result = (decimal)(interA + interB * PercentDecreaseConvertUnit);
            }

            return result;
        }

        private decimal CalcUnitToRawValue(decimal inputValue)
        {
            // The inverse, scaling by 1000 or 100 according to the stored (Ori) format rather than
            // the selection. The cmbOutputUnit handler relies on this to read the old value before
            // OutputUnitValue changes. The result is unrounded.
            decimal result = inputValue;

            if (this.OriOutputFormatSelectIndex == this.engineerDataFormatIndex)
            {
                result = inputValue * EngineerIncreaseConvertUnit;
            }
            else if (this.OriOutputFormatSelectIndex == this.percentDataFormatIndex )
            {
                result = inputValue * PercentIncreaseConvertUnit;
            }

            return result;
        }

        private int GetClampDecimalPos()
        {
            // Decimal places for the selected format: 3, 2 or 0.
            if (this.CurOutputFormatSelectIndex == this.engineerDataFormatIndex)
            {
                return EngineerDecimalPos;
            }
            else if (this.CurOutputFormatSelectIndex == this.percentDataFormatIndex)
            {
                return PercentDecimalPos;
            }

            return RawDecimalPos;
        }

        private decimal GetClampIncrement()
        {
            // The step for the selected format, which is one raw unit in every format.
            if (this.CurOutputFormatSelectIndex == this.engineerDataFormatIndex)
            {
                return (decimal)EngineerDecreaseConvertUnit;
            }
            else if (this.CurOutputFormatSelectIndex == this.percentDataFormatIndex)
            {
                return (decimal)PercentDecreaseConvertUnit;
            }

            return RawIncrement;
        }

        // To whether the current clamp-value is the default value or not.
        private bool IsDefaultClampValue()
        {
            // True only when both clamp values equal the defaults for the stored format and range.
            if( this.HighClampValue != defHAValueRange[ this.OriOutputFormatSelectIndex, this.OriOutputRangeSelectIndex ]  ||
                this.LowClampValue  != defLAValueRange[ this.OriOutputFormatSelectIndex, this.OriOutputRangeSelectIndex ] )
            {
                return false;
            }

            return true;
        }

        private void ShowMessageBox(string shownInfo, MessageBoxIcon messageBoxIcon)
        {
            // Shows an OK-only message box under the module's message caption.
            MessageBox.Show(shownInfo, OF4Resources.OF4MessageCaption, MessageBoxButtons.OK, messageBoxIcon);
        }

        //Round the raw clamp value half away from zero.
        private short GetClampRawValue(decimal inputValue)
        {
            // Rounds half away from zero, then the Int16 cast truncates: 12345.5 gives 12346, -3.5
            // gives -4, and 2.4 gives 2. A result outside the Int16 range makes the cast throw
            // OverflowException.
            decimal interV = new decimal(0.5);
            decimal result = 0;
            if (inputValue >= 0)
            {
                result = inputValue + interV;
            }
            else
            {
                result = inputValue - interV;
            }
            return (Int16)result;
        }

        private void ResetInvalidStatus()
        {
            // Marks both clamp controls valid again and repaints, skipping all of it when both are
            // already valid.
            if( this.numUDHighClampValue.IsValueValid && this.numUDLowClampValue.IsValueValid )
            {
                return;
            }

            this.numUDHighClampValue.IsValueValid = true;
            this.numUDLowClampValue.IsValueValid  = true;

            this.Refresh();
        }

        public string GetPageID(byte channelID)
        {
            // Returns the channel's page-ID string, or an empty string for any ID above 3.
            string pageID = string.Empty;

            switch ( channelID )
            {
                case OF4CH.Channel0:
                    pageID = OF4CH.Page0IDStr;
                    break;

                case OF4CH.Channel1:
                    pageID = OF4CH.Page1IDStr;
                    break;

                case OF4CH.Channel2:
                    pageID = OF4CH.Page2IDStr;
                    break;

                case OF4CH.Channel3:
                    pageID = OF4CH.Page3IDStr;
                    break;
            }

            return pageID;
        }
        #endregion

        protected override void UpdateCtrlEnableState( bool isOnline )
        {
            // After the base class updates the enable states, an offline page is fully resynced
            // from configData_, revalidated and its Restore Defaults state recomputed.
            base.UpdateCtrlEnableState( isOnline );

            if ( !isOnline )
            {
                this.UpdateUIElements();
                this.UpdateControlStatus();
                this.UpdateAlarmValidation();
                this.UpdateRestoreButtonSatus();
            }
        }
        
        protected override void Dispose( bool disposing )
        {
            // Disposes the designer container, which owns the two tooltips, when managed resources
            // are being released.
            if( disposing && (components != null) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code
        /// <summary>
        /// Owns the tooltips created in InitializeComponent so that Dispose can release them.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.CheckBox chbEnableChannel;
        private System.Windows.Forms.Label lblOutputUnit;
        private System.Windows.Forms.ComboBox cmbOutputUnit;
        private System.Windows.Forms.Label lblMinMaxOutputUnit;
        private System.Windows.Forms.ComboBox cmbMinMaxOutputValue;
        private System.Windows.Forms.CheckBox chxHighClamp;
        private System.Windows.Forms.Label lblHighClampValue;
        private CommonNumericUpDown numUDHighClampValue;
        private System.Windows.Forms.CheckBox chxLowClamp;
        private System.Windows.Forms.Label lblLowClampValue;
        private CommonNumericUpDown numUDLowClampValue;
        private System.Windows.Forms.Label lblORAT;
        private System.Windows.Forms.CheckBox chxHighClampValue;
        private System.Windows.Forms.CheckBox chxMaxOutputValue;
        private System.Windows.Forms.Label lblURAT;
        private System.Windows.Forms.CheckBox chxLowClampValue;
        private System.Windows.Forms.CheckBox chxMinOutputValue;
        private System.Windows.Forms.CheckBox chxLOUA;
        private System.Windows.Forms.Label lblHighClampUnit;
        private System.Windows.Forms.Label lblLowClampUnit;
        private System.Windows.Forms.Button btnRestorDef;
        private System.Windows.Forms.TableLayoutPanel OverRangeAlarmLayoutPnl;
        private System.Windows.Forms.TableLayoutPanel UnderRangeAarmLayoutPnl;
        private System.Windows.Forms.TableLayoutPanel topLayoutPnl;
        private System.Windows.Forms.ToolTip numUDHighClampValueToolTip;
        private System.Windows.Forms.ToolTip numUDLowClampValueToolTip;
        
        /// <summary>
        /// Designer layout. It creates and places every control, wires each interactive control to
        /// its handler, and gives both clamp controls external verification with error tooltips.
        /// The numeric settings made here are replaced by UpdateAlarmSettings during construction.
        /// </summary>
        private void InitializeComponent()
        {
            this.components                    = new System.ComponentModel.Container();
            this.chbEnableChannel              = new System.Windows.Forms.CheckBox();
            this.lblOutputUnit                 = new System.Windows.Forms.Label();
            this.cmbOutputUnit                 = new System.Windows.Forms.ComboBox();
            this.lblMinMaxOutputUnit           = new System.Windows.Forms.Label();
            this.cmbMinMaxOutputValue          = new System.Windows.Forms.ComboBox();
            this.chxHighClamp                  = new System.Windows.Forms.CheckBox();
            this.lblHighClampValue             = new System.Windows.Forms.Label();
            this.numUDHighClampValue           = new TorvaZa.ConnectedComponentsWorkbench.CCWUIAutoProvider.CommonNumericUpDown();
            this.numUDHighClampValueToolTip    = new System.Windows.Forms.ToolTip(this.components);
            this.chxLowClamp                   = new System.Windows.Forms.CheckBox();
            this.lblLowClampValue              = new System.Windows.Forms.Label();
            this.numUDLowClampValue            = new TorvaZa.ConnectedComponentsWorkbench.CCWUIAutoProvider.CommonNumericUpDown();
            this.numUDLowClampValueToolTip     = new System.Windows.Forms.ToolTip(this.components);
            this.lblORAT                       = new System.Windows.Forms.Label();
            this.chxHighClampValue             = new System.Windows.Forms.CheckBox();
            this.chxMaxOutputValue             = new System.Windows.Forms.CheckBox();
            this.lblURAT                       = new System.Windows.Forms.Label();
            this.chxLowClampValue              = new System.Windows.Forms.CheckBox();
            this.chxMinOutputValue             = new System.Windows.Forms.CheckBox();
            this.chxLOUA                       = new System.Windows.Forms.CheckBox();
            this.lblHighClampUnit              = new System.Windows.Forms.Label();
            this.lblLowClampUnit               = new System.Windows.Forms.Label();
            this.btnRestorDef                  = new System.Windows.Forms.Button();
            this.OverRangeAlarmLayoutPnl       = new System.Windows.Forms.TableLayoutPanel();
            this.UnderRangeAarmLayoutPnl       = new System.Windows.Forms.TableLayoutPanel();
            this.topLayoutPnl                  = new System.Windows.Forms.TableLayoutPanel();
            ((System.ComponentModel.ISupportInitialize)(this.numUDHighClampValue)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numUDLowClampValue)).BeginInit();
            this.OverRangeAlarmLayoutPnl.SuspendLayout();
            this.UnderRangeAarmLayoutPnl.SuspendLayout();
            this.topLayoutPnl.SuspendLayout();
            this.SuspendLayout();
            // 
            // chbEnableChannel
            // 
            this.chbEnableChannel.AutoSize = true;
            this.chbEnableChannel.Location = new System.Drawing.Point( 10, 10 );
            this.chbEnableChannel.Name = "chbEnableChannel";
            this.chbEnableChannel.Size = new System.Drawing.Size( 101, 17 );
            this.chbEnableChannel.TabIndex = 0;
            this.chbEnableChannel.Text = "Enable Channel";
            this.chbEnableChannel.UseVisualStyleBackColor = true;
            this.chbEnableChannel.CheckedChanged += new System.EventHandler( this.chbEnableChannel_CheckedChanged );
            // 
            // lblOutputUnit
            // 
            this.lblOutputUnit.Anchor = (System.Windows.Forms.AnchorStyles.Left);
            this.lblOutputUnit.AutoSize = true;
            this.lblOutputUnit.Location = new System.Drawing.Point( 296, 14 );
            this.lblOutputUnit.Name = "lblOutputUnit";
            this.lblOutputUnit.Size = new System.Drawing.Size( 68, 13 );
            this.lblOutputUnit.TabIndex = 1;
            this.lblOutputUnit.Text = "Data Format:";
            // 
            // cmbOutputUnit
            // 
            this.cmbOutputUnit.Anchor = (System.Windows.Forms.AnchorStyles.Left);
            this.cmbOutputUnit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbOutputUnit.FormattingEnabled = true;
            this.cmbOutputUnit.Location = new System.Drawing.Point( 370, 10 );
            this.cmbOutputUnit.Name = "cmbOutputUnit";
            this.cmbOutputUnit.Size = new System.Drawing.Size( 170, 21 );
            this.cmbOutputUnit.TabIndex = 2;
            this.cmbOutputUnit.SelectedIndexChanged += new System.EventHandler( this.cmbOutputUnit_SelectedIndexChanged );
            // 
            // lblMinMaxOutputUnit
            // 
            this.lblMinMaxOutputUnit.Anchor = (System.Windows.Forms.AnchorStyles.Left);
            this.lblMinMaxOutputUnit.Location = new System.Drawing.Point( 3, 0 );
            this.lblMinMaxOutputUnit.Name = "lblMinMaxOutputUnit";
            this.lblMinMaxOutputUnit.Size = new System.Drawing.Size( 105, 42 );
            this.lblMinMaxOutputUnit.TabIndex = 3;
            this.lblMinMaxOutputUnit.Text = "Minimum-Maximum Output Range:";
            this.lblMinMaxOutputUnit.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cmbMinMaxOutputValue
            // 
            this.cmbMinMaxOutputValue.Anchor = (System.Windows.Forms.AnchorStyles.Left);
            this.topLayoutPnl.SetColumnSpan( this.cmbMinMaxOutputValue, 2 );
            this.cmbMinMaxOutputValue.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbMinMaxOutputValue.FormattingEnabled = true;
            this.cmbMinMaxOutputValue.Location = new System.Drawing.Point( 114, 10 );
            this.cmbMinMaxOutputValue.Name = "cmbMinMaxOutputValue";
            this.cmbMinMaxOutputValue.Size = new System.Drawing.Size( 141, 21 );
            this.cmbMinMaxOutputValue.TabIndex = 4;
            this.cmbMinMaxOutputValue.SelectedIndexChanged += new System.EventHandler( this.cmbMinMaxOutputValue_SelectedIndexChanged );
            // 
            // chxHighClamp
            // 
            this.chxHighClamp.Anchor = (System.Windows.Forms.AnchorStyles.Left);
            this.chxHighClamp.AutoSize = true;
            this.chxHighClamp.Location = new System.Drawing.Point( 3, 72 );
            this.chxHighClamp.Name = "chxHighClamp";
            this.chxHighClamp.Size = new System.Drawing.Size( 80, 17 );
            this.chxHighClamp.TabIndex = 5;
            this.chxHighClamp.Text = "High Clamp";
            this.chxHighClamp.UseVisualStyleBackColor = true;
            this.chxHighClamp.CheckedChanged += new System.EventHandler( this.chxHighClamp_CheckedChanged );
            // 
            // lblHighClampValue
            // 
            this.lblHighClampValue.Anchor = (System.Windows.Forms.AnchorStyles.Left);
            this.lblHighClampValue.AutoSize = true;
            this.lblHighClampValue.Location = new System.Drawing.Point( 111, 74 );
            this.lblHighClampValue.Margin = new System.Windows.Forms.Padding( 0 );
            this.lblHighClampValue.Name = "lblHighClampValue";
            this.lblHighClampValue.Size = new System.Drawing.Size( 37, 13 );
            this.lblHighClampValue.TabIndex = 6;
            this.lblHighClampValue.Text = "Value:";
            // 
            // numUDHighClampValue
            // 
            this.numUDHighClampValue.Anchor = (System.Windows.Forms.AnchorStyles.Right);
            this.numUDHighClampValue.DecimalPlaces = 3;
            this.numUDHighClampValue.ErrorMessage = null;
            this.numUDHighClampValue.ErrorMessageToolTip = this.numUDHighClampValueToolTip;
            this.numUDHighClampValue.Increment = new decimal( new int[] {
            1,
            0,
            0,
            196608});
            this.numUDHighClampValue.InvalidColor = System.Drawing.Color.Red;
            this.numUDHighClampValue.IsMaxValueAllowable = false;
            this.numUDHighClampValue.IsMinValueAllowable = false;
            this.numUDHighClampValue.IsValueValid = true;
            this.numUDHighClampValue.IsVerificationExternal = true;
            this.numUDHighClampValue.IsVerifyRangeValue = true;
            this.numUDHighClampValue.Location = new System.Drawing.Point( 161, 71 );
            this.numUDHighClampValue.Maximum = new decimal( new int[] {
            32767,
            0,
            0,
            0});
            this.numUDHighClampValue.MaximumValue = new decimal( new int[] {
            32767,
            0,
            0,
            0});
            this.numUDHighClampValue.Minimum = new decimal( new int[] {
            32768,
            0,
            0,
            -2147483648});
            this.numUDHighClampValue.MinimumValue = new decimal( new int[] {
            32768,
            0,
            0,
            -2147483648});
            this.numUDHighClampValue.Name = "numUDHighClampValue";
            this.numUDHighClampValue.Size = new System.Drawing.Size( 94, 20 );
            this.numUDHighClampValue.TabIndex = 7;
            this.numUDHighClampValue.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.numUDHighClampValue.ToolTipsLocation = new System.Drawing.Point( 0, 0 );
            this.numUDHighClampValue.ValueChanged += new System.EventHandler( this.numUDHighClampValue_ValueChanged );
            // 
            // numUDHighClampValueToolTip
            // 
            this.numUDHighClampValueToolTip.AutomaticDelay = 100;
            this.numUDHighClampValueToolTip.ShowAlways = true;
            // 
            // chxLowClamp
            // 
            this.chxLowClamp.Anchor = (System.Windows.Forms.AnchorStyles.Left);
            this.chxLowClamp.AutoSize = true;
            this.chxLowClamp.Location = new System.Drawing.Point( 3, 150 );
            this.chxLowClamp.Name = "chxLowClamp";
            this.chxLowClamp.Size = new System.Drawing.Size( 78, 17 );
            this.chxLowClamp.TabIndex = 8;
            this.chxLowClamp.Text = "Low Clamp";
            this.chxLowClamp.UseVisualStyleBackColor = true;
            this.chxLowClamp.CheckedChanged += new System.EventHandler( this.chxLowClamp_CheckedChanged );
            // 
            // lblLowClampValue
            // 
            this.lblLowClampValue.Anchor = (System.Windows.Forms.AnchorStyles.Left);
            this.lblLowClampValue.AutoSize = true;
            this.lblLowClampValue.Location = new System.Drawing.Point( 111, 152 );
            this.lblLowClampValue.Margin = new System.Windows.Forms.Padding( 0 );
            this.lblLowClampValue.Name = "lblLowClampValue";
            this.lblLowClampValue.Size = new System.Drawing.Size( 37, 13 );
            this.lblLowClampValue.TabIndex = 9;
            this.lblLowClampValue.Text = "Value:";
            // 
            // numUDLowClampValue
            // 
            this.numUDLowClampValue.Anchor = (System.Windows.Forms.AnchorStyles.Right);
            this.numUDLowClampValue.DecimalPlaces = 3;
            this.numUDLowClampValue.ErrorMessage = null;
            this.numUDLowClampValue.ErrorMessageToolTip = this.numUDLowClampValueToolTip;
            this.numUDLowClampValue.Increment = new decimal( new int[] {
            1,
            0,
            0,
            196608});
            this.numUDLowClampValue.InvalidColor = System.Drawing.Color.Red;
            this.numUDLowClampValue.IsMaxValueAllowable = false;
            this.numUDLowClampValue.IsMinValueAllowable = false;
            this.numUDLowClampValue.IsValueValid = true;
            this.numUDLowClampValue.IsVerificationExternal = true;
            this.numUDLowClampValue.IsVerifyRangeValue = true;
            this.numUDLowClampValue.Location = new System.Drawing.Point( 161, 149 );
            this.numUDLowClampValue.Maximum = new decimal( new int[] {
            32767,
            0,
            0,
            0});
            this.numUDLowClampValue.MaximumValue = new decimal( new int[] {
            32767,
            0,
            0,
            0});
            this.numUDLowClampValue.Minimum = new decimal( new int[] {
            32768,
            0,
            0,
            -2147483648});
            this.numUDLowClampValue.MinimumValue = new decimal( new int[] {
            32768,
            0,
            0,
            -2147483648});
            this.numUDLowClampValue.Name = "numUDLowClampValue";
            this.numUDLowClampValue.Size = new System.Drawing.Size( 94, 20 );
            this.numUDLowClampValue.TabIndex = 10;
            this.numUDLowClampValue.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.numUDLowClampValue.ToolTipsLocation = new System.Drawing.Point( 0, 0 );
            this.numUDLowClampValue.ValueChanged += new System.EventHandler( this.numUDLowClampValue_ValueChanged );
            // 
            // numUDLowClampValueToolTip
            // 
            this.numUDLowClampValueToolTip.AutomaticDelay = 100;
            this.numUDLowClampValueToolTip.ShowAlways = true;
            // 
            // lblORAT
            // 
            this.lblORAT.Anchor = (System.Windows.Forms.AnchorStyles.Left);
            this.lblORAT.AutoSize = true;
            this.lblORAT.Font = new System.Drawing.Font( "Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.lblORAT.Location = new System.Drawing.Point( 3, 5 );
            this.lblORAT.Name = "lblORAT";
            this.lblORAT.Size = new System.Drawing.Size( 154, 13 );
            this.lblORAT.TabIndex = 13;
            this.lblORAT.Text = "Over Range Alarm Trigger";
            // 
            // chxHighClampValue
            // 
            this.chxHighClampValue.Anchor = (System.Windows.Forms.AnchorStyles.Left);
            this.chxHighClampValue.AutoSize = true;
            this.chxHighClampValue.Location = new System.Drawing.Point( 6, 26 );
            this.chxHighClampValue.Margin = new System.Windows.Forms.Padding( 6, 3, 3, 3 );
            this.chxHighClampValue.Name = "chxHighClampValue";
            this.chxHighClampValue.Size = new System.Drawing.Size( 110, 17 );
            this.chxHighClampValue.TabIndex = 14;
            this.chxHighClampValue.Text = "High Clamp Value";
            this.chxHighClampValue.UseVisualStyleBackColor = true;
            this.chxHighClampValue.CheckedChanged += new System.EventHandler( this.chxHighClampValue_CheckedChanged );
            // 
            // chxMaxOutputValue
            // 
            this.chxMaxOutputValue.Anchor = (System.Windows.Forms.AnchorStyles.Left);
            this.chxMaxOutputValue.AutoSize = true;
            this.chxMaxOutputValue.Location = new System.Drawing.Point( 6, 49 );
            this.chxMaxOutputValue.Margin = new System.Windows.Forms.Padding( 6, 3, 3, 3 );
            this.chxMaxOutputValue.Name = "chxMaxOutputValue";
            this.chxMaxOutputValue.Size = new System.Drawing.Size( 135, 17 );
            this.chxMaxOutputValue.TabIndex = 15;
            this.chxMaxOutputValue.Text = "Maximum Output Value";
            this.chxMaxOutputValue.UseVisualStyleBackColor = true;
            this.chxMaxOutputValue.CheckedChanged += new System.EventHandler( this.chxMaxOutputValue_CheckedChanged );
            // 
            // lblURAT
            // 
            this.lblURAT.Anchor = (System.Windows.Forms.AnchorStyles.Left);
            this.lblURAT.AutoSize = true;
            this.lblURAT.Font = new System.Drawing.Font( "Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.lblURAT.Location = new System.Drawing.Point( 3, 5 );
            this.lblURAT.Name = "lblURAT";
            this.lblURAT.Size = new System.Drawing.Size( 165, 13 );
            this.lblURAT.TabIndex = 16;
            this.lblURAT.Text = "Under Range Alarm Trigger ";
            // 
            // chxLowClampValue
            // 
            this.chxLowClampValue.Anchor = (System.Windows.Forms.AnchorStyles.Left);
            this.chxLowClampValue.AutoSize = true;
            this.chxLowClampValue.Location = new System.Drawing.Point( 6, 26 );
            this.chxLowClampValue.Margin = new System.Windows.Forms.Padding( 6, 3, 3, 3 );
            this.chxLowClampValue.Name = "chxLowClampValue";
            this.chxLowClampValue.Size = new System.Drawing.Size( 108, 17 );
            this.chxLowClampValue.TabIndex = 17;
            this.chxLowClampValue.Text = "Low Clamp Value";
            this.chxLowClampValue.UseVisualStyleBackColor = true;
            this.chxLowClampValue.CheckedChanged += new System.EventHandler( this.chxLowClampValue_CheckedChanged );
            // 
            // chxMinOutputValue
            // 
            this.chxMinOutputValue.Anchor = (System.Windows.Forms.AnchorStyles.Left);
            this.chxMinOutputValue.AutoSize = true;
            this.chxMinOutputValue.Location = new System.Drawing.Point( 6, 49 );
            this.chxMinOutputValue.Margin = new System.Windows.Forms.Padding( 6, 3, 3, 3 );
            this.chxMinOutputValue.Name = "chxMinOutputValue";
            this.chxMinOutputValue.Size = new System.Drawing.Size( 132, 17 );
            this.chxMinOutputValue.TabIndex = 18;
            this.chxMinOutputValue.Text = "Minimum Output Value";
            this.chxMinOutputValue.UseVisualStyleBackColor = true;
            this.chxMinOutputValue.CheckedChanged += new System.EventHandler( this.chxMinOutputValue_CheckedChanged );
            // 
            // chxLOUA
            // 
            this.chxLOUA.Anchor = (System.Windows.Forms.AnchorStyles.Left);
            this.chxLOUA.AutoSize = true;
            this.topLayoutPnl.SetColumnSpan( this.chxLOUA, 2 );
            this.chxLOUA.Location = new System.Drawing.Point( 299, 215 );
            this.chxLOUA.Margin = new System.Windows.Forms.Padding( 6, 3, 3, 3 );
            this.chxLOUA.Name = "chxLOUA";
            this.chxLOUA.Size = new System.Drawing.Size( 164, 17 );
            this.chxLOUA.TabIndex = 19;
            this.chxLOUA.Text = "Latch Over and  Under Alarm";
            this.chxLOUA.UseVisualStyleBackColor = true;
            this.chxLOUA.CheckedChanged += new System.EventHandler( this.chxLOUA_CheckedChanged );
            // 
            // lblHighClampUnit
            // 
            this.lblHighClampUnit.Anchor = (System.Windows.Forms.AnchorStyles.Left);
            this.lblHighClampUnit.AutoSize = true;
            this.lblHighClampUnit.Location = new System.Drawing.Point( 258, 74 );
            this.lblHighClampUnit.Margin = new System.Windows.Forms.Padding( 0, 0, 3, 0 );
            this.lblHighClampUnit.Name = "lblHighClampUnit";
            this.lblHighClampUnit.Size = new System.Drawing.Size( 25, 13 );
            this.lblHighClampUnit.TabIndex = 11;
            this.lblHighClampUnit.Text = " mA";
            // 
            // lblLowClampUnit
            // 
            this.lblLowClampUnit.Anchor = (System.Windows.Forms.AnchorStyles.Left);
            this.lblLowClampUnit.AutoSize = true;
            this.lblLowClampUnit.Location = new System.Drawing.Point( 258, 152 );
            this.lblLowClampUnit.Margin = new System.Windows.Forms.Padding( 0, 0, 3, 0 );
            this.lblLowClampUnit.Name = "lblLowClampUnit";
            this.lblLowClampUnit.Size = new System.Drawing.Size( 25, 13 );
            this.lblLowClampUnit.TabIndex = 12;
            this.lblLowClampUnit.Text = " mA";
            // 
            // btnRestorDef
            // 
            this.btnRestorDef.Anchor = (System.Windows.Forms.AnchorStyles.Right);
            this.btnRestorDef.AutoSize = true;
            this.topLayoutPnl.SetColumnSpan( this.btnRestorDef, 2 );
            this.btnRestorDef.Location = new System.Drawing.Point( 440, 244 );
            this.btnRestorDef.Name = "btnRestorDef";
            this.btnRestorDef.Size = new System.Drawing.Size( 100, 23 );
            this.btnRestorDef.TabIndex = 20;
            this.btnRestorDef.Text = "Restore Defaults";
            this.btnRestorDef.UseVisualStyleBackColor = true;
            this.btnRestorDef.Click += new System.EventHandler( this.btnRestorDef_Click );
            // 
            // OverRangeAlarmLayoutPnl
            // 
            this.OverRangeAlarmLayoutPnl.Anchor = (System.Windows.Forms.AnchorStyles.Left);
            this.OverRangeAlarmLayoutPnl.AutoSize = true;
            this.OverRangeAlarmLayoutPnl.ColumnCount = 1;
            this.topLayoutPnl.SetColumnSpan( this.OverRangeAlarmLayoutPnl, 3 );
            this.OverRangeAlarmLayoutPnl.ColumnStyles.Add( new System.Windows.Forms.ColumnStyle() );
            this.OverRangeAlarmLayoutPnl.Controls.Add( this.lblORAT, 0, 0 );
            this.OverRangeAlarmLayoutPnl.Controls.Add( this.chxMaxOutputValue, 0, 2 );
            this.OverRangeAlarmLayoutPnl.Controls.Add( this.chxHighClampValue, 0, 1 );
            this.OverRangeAlarmLayoutPnl.Location = new System.Drawing.Point( 293, 46 );
            this.OverRangeAlarmLayoutPnl.Margin = new System.Windows.Forms.Padding( 0, 3, 3, 3 );
            this.OverRangeAlarmLayoutPnl.Name = "OverRangeAlarmLayoutPnl";
            this.OverRangeAlarmLayoutPnl.RowCount = 3;
            this.OverRangeAlarmLayoutPnl.RowStyles.Add( new System.Windows.Forms.RowStyle( System.Windows.Forms.SizeType.Percent, 33.33333F ) );
            this.OverRangeAlarmLayoutPnl.RowStyles.Add( new System.Windows.Forms.RowStyle( System.Windows.Forms.SizeType.Percent, 33.33333F ) );
            this.OverRangeAlarmLayoutPnl.RowStyles.Add( new System.Windows.Forms.RowStyle( System.Windows.Forms.SizeType.Percent, 33.33333F ) );
            this.OverRangeAlarmLayoutPnl.Size = new System.Drawing.Size( 160, 69 );
            this.OverRangeAlarmLayoutPnl.TabIndex = 21;
            // 
            // UnderRangeAarmLayoutPnl
            // 
            this.UnderRangeAarmLayoutPnl.Anchor = (System.Windows.Forms.AnchorStyles.Left);
            this.UnderRangeAarmLayoutPnl.AutoSize = true;
            this.UnderRangeAarmLayoutPnl.ColumnCount = 1;
            this.topLayoutPnl.SetColumnSpan( this.UnderRangeAarmLayoutPnl, 3 );
            this.UnderRangeAarmLayoutPnl.ColumnStyles.Add( new System.Windows.Forms.ColumnStyle() );
            this.UnderRangeAarmLayoutPnl.ColumnStyles.Add( new System.Windows.Forms.ColumnStyle( System.Windows.Forms.SizeType.Absolute, 20F ) );
            this.UnderRangeAarmLayoutPnl.Controls.Add( this.lblURAT, 0, 0 );
            this.UnderRangeAarmLayoutPnl.Controls.Add( this.chxLowClampValue, 0, 1 );
            this.UnderRangeAarmLayoutPnl.Controls.Add( this.chxMinOutputValue, 0, 2 );
            this.UnderRangeAarmLayoutPnl.Location = new System.Drawing.Point( 293, 124 );
            this.UnderRangeAarmLayoutPnl.Margin = new System.Windows.Forms.Padding( 0, 3, 3, 3 );
            this.UnderRangeAarmLayoutPnl.Name = "UnderRangeAarmLayoutPnl";
            this.UnderRangeAarmLayoutPnl.RowCount = 3;
            this.UnderRangeAarmLayoutPnl.RowStyles.Add( new System.Windows.Forms.RowStyle( System.Windows.Forms.SizeType.Percent, 33.33333F ) );
            this.UnderRangeAarmLayoutPnl.RowStyles.Add( new System.Windows.Forms.RowStyle( System.Windows.Forms.SizeType.Percent, 33.33333F ) );
            this.UnderRangeAarmLayoutPnl.RowStyles.Add( new System.Windows.Forms.RowStyle( System.Windows.Forms.SizeType.Percent, 33.33333F ) );
            this.UnderRangeAarmLayoutPnl.Size = new System.Drawing.Size( 171, 69 );
            this.UnderRangeAarmLayoutPnl.TabIndex = 22;
            // 
            // topLayoutPnl
            // 
            this.topLayoutPnl.ColumnCount = 7;
            this.topLayoutPnl.ColumnStyles.Add( new System.Windows.Forms.ColumnStyle() );
            this.topLayoutPnl.ColumnStyles.Add( new System.Windows.Forms.ColumnStyle() );
            this.topLayoutPnl.ColumnStyles.Add( new System.Windows.Forms.ColumnStyle() );
            this.topLayoutPnl.ColumnStyles.Add( new System.Windows.Forms.ColumnStyle( System.Windows.Forms.SizeType.Absolute, 35F ) );
            this.topLayoutPnl.ColumnStyles.Add( new System.Windows.Forms.ColumnStyle() );
            this.topLayoutPnl.ColumnStyles.Add( new System.Windows.Forms.ColumnStyle() );
            this.topLayoutPnl.ColumnStyles.Add( new System.Windows.Forms.ColumnStyle( System.Windows.Forms.SizeType.Absolute, 108F ) );
            this.topLayoutPnl.Controls.Add( this.lblLowClampUnit, 3, 2 );
            this.topLayoutPnl.Controls.Add( this.lblOutputUnit, 4, 0 );
            this.topLayoutPnl.Controls.Add( this.numUDLowClampValue, 2, 2 );
            this.topLayoutPnl.Controls.Add( this.lblHighClampUnit, 3, 1 );
            this.topLayoutPnl.Controls.Add( this.lblLowClampValue, 1, 2 );
            this.topLayoutPnl.Controls.Add( this.cmbOutputUnit, 5, 0 );
            this.topLayoutPnl.Controls.Add( this.chxLowClamp, 0, 2 );
            this.topLayoutPnl.Controls.Add( this.chxLOUA, 4, 4 );
            this.topLayoutPnl.Controls.Add( this.UnderRangeAarmLayoutPnl, 4, 2 );
            this.topLayoutPnl.Controls.Add( this.OverRangeAlarmLayoutPnl, 4, 1 );
            this.topLayoutPnl.Controls.Add( this.numUDHighClampValue, 2, 1 );
            this.topLayoutPnl.Controls.Add( this.lblMinMaxOutputUnit, 0, 0 );
            this.topLayoutPnl.Controls.Add( this.lblHighClampValue, 1, 1 );
            this.topLayoutPnl.Controls.Add( this.cmbMinMaxOutputValue, 1, 0 );
            this.topLayoutPnl.Controls.Add( this.chxHighClamp, 0, 1 );
            this.topLayoutPnl.Controls.Add( this.btnRestorDef, 4, 5 );
            this.topLayoutPnl.Location = new System.Drawing.Point( 10, 33 );
            this.topLayoutPnl.Name = "topLayoutPnl";
            this.topLayoutPnl.RowCount = 6;
            this.topLayoutPnl.RowStyles.Add( new System.Windows.Forms.RowStyle( System.Windows.Forms.SizeType.Percent, 16F ) );
            this.topLayoutPnl.RowStyles.Add( new System.Windows.Forms.RowStyle( System.Windows.Forms.SizeType.Percent, 30F ) );
            this.topLayoutPnl.RowStyles.Add( new System.Windows.Forms.RowStyle( System.Windows.Forms.SizeType.Percent, 30F ) );
            this.topLayoutPnl.RowStyles.Add( new System.Windows.Forms.RowStyle( System.Windows.Forms.SizeType.Absolute, 10F ) );
            this.topLayoutPnl.RowStyles.Add( new System.Windows.Forms.RowStyle( System.Windows.Forms.SizeType.Percent, 12F ) );
            this.topLayoutPnl.RowStyles.Add( new System.Windows.Forms.RowStyle( System.Windows.Forms.SizeType.Percent, 12F ) );
            this.topLayoutPnl.Size = new System.Drawing.Size( 617, 273 );
            this.topLayoutPnl.TabIndex = 23;
            // 
            // OF4CH
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.Controls.Add( this.topLayoutPnl );
            this.Controls.Add( this.chbEnableChannel );
            this.Name = "OF4CH";
            this.Size = new System.Drawing.Size( 630, 306 );
            ((System.ComponentModel.ISupportInitialize)(this.numUDHighClampValue)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numUDLowClampValue)).EndInit();
            this.OverRangeAlarmLayoutPnl.ResumeLayout( false );
            this.OverRangeAlarmLayoutPnl.PerformLayout();
            this.UnderRangeAarmLayoutPnl.ResumeLayout( false );
            this.UnderRangeAarmLayoutPnl.PerformLayout();
            this.topLayoutPnl.ResumeLayout( false );
            this.topLayoutPnl.PerformLayout();
            this.ResumeLayout( false );
            this.PerformLayout();
        }
        #endregion
    }
}

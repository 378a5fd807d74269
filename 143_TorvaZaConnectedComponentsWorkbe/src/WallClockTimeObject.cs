/*
 * Holds a wall-clock-time object's local and UTC time, each both as broken-down fields and as a
 * 64-bit value, and converts between these properties and attribute-level CIP requests. A Get
 * action yields four single-attribute reads for attributes 5, 6, 7 and 11, and their replies come
 * back through FromPacket, which picks the target properties by service code and attribute. A Set
 * action packs the same four attributes from the current properties. The nested DateTime class
 * supplies the 28-byte layout of seven UInt32 fields used for attributes 5 and 7.
 */
#region Using Directives
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationServiceInterface;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using System.ComponentModel;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;
#endregion

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
    /// <summary>
    /// Expandable in a property grid; every property is a plain auto-property, so values change
    /// only through FromPacket or direct assignment.
    /// </summary>
    [Serializable]
    [TypeVersion("1.0")]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class WallClockTimeObject : CIPObject
    {
        /// <summary>
        /// Inside WallClockTimeObject this nested type hides System.DateTime, so every DateTime
        /// named in this class means this seven-field structure.
        /// </summary>
        public class DateTime
        {
            public DateTime(UInt32 year, UInt32 month, UInt32 day, UInt32 hour, UInt32 minute, UInt32 second, UInt32 usecond)
            {
                Year = year;
                Month = month;
                Day = day;
                Hour = hour;
                Minute = minute;
                Second = second;
                USecond = usecond;
            }

            /// <summary>
            /// The parameterless form starts with all fields at 0 and is filled by FromPacket.
            /// </summary>
            public DateTime()
            { 
            }
            public UInt32 Year { get; set; }
            public UInt32 Month { get; set; }
            public UInt32 Day { get; set; }
            public UInt32 Hour { get; set; }
            public UInt32 Minute { get; set; }
            public UInt32 Second { get; set; }
            public UInt32 USecond { get; set; }

            /// <summary>
            /// Writes the seven fields as 4-byte values in the order Year, Month, Day, Hour,
            /// Minute, Second, USecond at offsets 0, 4, ..., 24, filling exactly 28 bytes in host
            /// byte order.
            /// </summary>
            public byte[] ToPacket()
            {
                byte[] result = new byte[28];
                byte[] arrayYear = BitConverter.GetBytes(Year);
                byte[] arrayMonth = BitConverter.GetBytes(Month);
                byte[] arrayDay = BitConverter.GetBytes(Day);
                byte[] arrayHour = BitConverter.GetBytes(Hour);
                byte[] arrayMin = BitConverter.GetBytes(Minute);
                byte[] arraySec = BitConverter.GetBytes(Second);
                byte[] arrayMilliSec = BitConverter.GetBytes(USecond);
                int position = 0;
                
                arrayYear.CopyTo(result, position);
                // Every step advances by arrayYear's length, which is 4 like every other UInt32
                // array here, so the offsets match those read by FromPacket.
                position += arrayYear.Count();
                arrayMonth.CopyTo(result, position);
                position += arrayYear.Count();
                arrayDay.CopyTo(result, position);
                position += arrayYear.Count();
                arrayHour.CopyTo(result, position);
                position += arrayYear.Count();
                arrayMin.CopyTo(result, position);
                position += arrayYear.Count();
                arraySec.CopyTo(result, position);
                position += arrayYear.Count();
                arrayMilliSec.CopyTo(result, position);

                return result;
            }

            /// <summary>
            /// Reads the seven fields back at 4-byte steps; data needs at least 28 bytes or
            /// BitConverter throws, and any bytes beyond 28 are ignored.
            /// </summary>
            public void FromPacket( byte[] data)
            {
                int position = 0;
                Year = BitConverter.ToUInt32(data, position);
                position += 4;
                Month = BitConverter.ToUInt32(data, position);
                position += 4;
                Day = BitConverter.ToUInt32(data, position);
                position += 4;
                Hour = BitConverter.ToUInt32(data, position);
                position += 4;
                Minute = BitConverter.ToUInt32(data, position);
                position += 4;
                Second = BitConverter.ToUInt32(data, position);
                position += 4;
                USecond = BitConverter.ToUInt32(data, position);
            }

            public override int GetHashCode()
            {
                return base.GetHashCode();
            }

            public override bool Equals(object obj)
            {
                // Base case: if they are the same instance - no further comparisons necessary
                if (ReferenceEquals(this, obj))
                {
                    return true;
                }

                var iObj = obj as DateTime;

                // Equality fails if the instance to compare can't be converted 
                // to this type.
                if (iObj == null)
                    return false;

                // Compares all seven fields, so two structures decoded from identical packets are
                // equal.
                return Year == iObj.Year &&
                       Month == iObj.Month &&
                       Day == iObj.Day &&
                       Hour == iObj.Hour &&
                       Minute == iObj.Minute &&
                       Second == iObj.Second &&
                       USecond == iObj.USecond;
            }
        }

        /// <summary>
        /// Only the year, month and day fields are zeroed explicitly; the other properties also
        /// start at their default 0.
        /// </summary>
        public WallClockTimeObject()
            : base(0x8B, 1)
        {
            LocalYear = 0;
            LocalMonth = 0;
            LocalDay = 0;
            UTCYear = 0;
            UTCMonth = 0;
            UTCDay = 0;
        }

        /// <summary>
        /// Category and Description feed a property grid, which groups the local fields under one
        /// heading and the UTC fields under another.
        /// </summary>
        [Description("Year")]
        [Category("Wall Clock Time Local Time Settings")]
        public UInt32 LocalYear { get; set; }

        [Category("Wall Clock Time Local Time Settings")]
        [Description("Month")]
        public UInt32 LocalMonth { get; set; }

        [Category("Wall Clock Time Local Time Settings")]
        [Description("Day")]
        public UInt32 LocalDay { get; set; }

        [Category("Wall Clock Time Local Time Settings")]
        [Description("Hour")]
        public UInt32 LocalHour { get; set; }

        [Description("Minute")]
        [Category("Wall Clock Time Local Time Settings")]
        public UInt32 LocalMinute { get; set; }

        [Description("Second")]
        [Category("Wall Clock Time Local Time Settings")]
        public UInt32 LocalSecond { get; set; }

        [Category("Wall Clock Time Local Time Settings")]
        [Description("USecond")]
        public UInt32 LocalUSecond { get; set; }

        /// <summary>
        /// CurrentUTCTime travels as attribute 6 and CurrentLocalTime as attribute 11, each an
        /// 8-byte Int64 whose units are not interpreted here.
        /// </summary>
        [Category("Wall Clock Time UTC Time Settings")]
        [Description("CurrentUTC")]
        public Int64 CurrentUTCTime { get; set; }
        
        [Category("Wall Clock Time UTC Time Settings")]
        [Description("Year")]
        public UInt32 UTCYear { get; set; }

        [Description("Month")]
        [Category("Wall Clock Time UTC Time Settings")]
        public UInt32 UTCMonth { get; set; }

        [Category("Wall Clock Time UTC Time Settings")]
        [Description("Day")]
        public UInt32 UTCDay { get; set; }

        [Description("Hour")]
        [Category("Wall Clock Time UTC Time Settings")]
        public UInt32 UTCHour { get; set; }

        [Description("Minute")]
        [Category("Wall Clock Time UTC Time Settings")]
        public UInt32 UTCMinute { get; set; }

        [Description("Second")]
        [Category("Wall Clock Time UTC Time Settings")]
        public UInt32 UTCSecond { get; set; }

        [Description("USecond")]
        [Category("Wall Clock Time UTC Time Settings")]
        public UInt32 UTCUSecond { get; set; }

        [Category("Wall Clock Time local Time Settings")]
        [Description("CurrentTime")]
        public Int64 CurrentLocalTime { get; set; }

        /// <summary>
        /// Dispatches on the reply's service code: code 1 fills CurrentLocalTime from the first 8
        /// bytes, code 14 routes by attribute to one of four property groups, and any other code
        /// changes nothing.
        /// </summary>
        public override void FromPacket(ICIPServiceCommand cmd, byte[] data)
        {
            // A null cmd or an empty payload fails before any property changes.
            if (null == cmd)
            {
                throw new ArgumentNullException();
            }

            if (null == data 
                || data.Count() <= 0)
            {
                throw new ArgumentException();
            }

            // This path has no length check: fewer than 8 bytes makes BitConverter throw, and
            // bytes past the eighth are ignored.
            if (cmd.ServiceCode() == 1)
            {
                int position = 0;
                CurrentLocalTime = BitConverter.ToInt64(data, position);
            }
            else if(cmd.ServiceCode() == 14)
            {
                // Attributes 5 and 7 require exactly 28 bytes and attributes 6 and 11 exactly 8; a
                // wrong length throws ArgumentException with nothing assigned, and any other
                // attribute is ignored without error.
                if (cmd.Attribute() == 5)
                {
                    if (data.Count() != 28)
                    {
                        throw new ArgumentException();
                    }
                    var dateStructure = new DateTime();
                    dateStructure.FromPacket(data);
                    
                    LocalYear = dateStructure.Year;
                    LocalMonth = dateStructure.Month;
                    LocalDay = dateStructure.Day;
                    LocalHour = dateStructure.Hour;
                    LocalMinute = dateStructure.Minute;
                    LocalSecond = dateStructure.Second;
                    LocalUSecond = dateStructure.USecond;
                }
                else if (cmd.Attribute() == 6)
                {

                    if (data.Count() != 8)
                    {
                        throw new ArgumentException();
                    }
                    CurrentUTCTime = BitConverter.ToInt64(data,0);
                }

                // A separate if rather than else-if, but each attribute value matches at most one
                // test, so only one branch ever runs.
                if (cmd.Attribute() == 7)
                {
                    if (data.Count() != 28)
                    {
                        throw new ArgumentException();
                    }
                    var dateStructure = new DateTime();
                    dateStructure.FromPacket(data);
                    UTCYear = dateStructure.Year;
                    UTCMonth = dateStructure.Month;
                    UTCDay = dateStructure.Day;
                    UTCHour = dateStructure.Hour;
                    UTCMinute = dateStructure.Minute;
                    UTCSecond = dateStructure.Second;
                    UTCUSecond = dateStructure.USecond;
                }

                if (cmd.Attribute() == 11)
                {
                    if (data.Count() != 8)
                    {
                        throw new ArgumentException();
                    }
                    var position = 0;
                    CurrentLocalTime = BitConverter.ToInt64(data, position);
                }
            }
        }

        /// <summary>
        /// Returns null; Set requests carry their own payloads, built in SetToServiceConversion.
        /// </summary>
        public override byte[] ToPacket(ICIPServiceCommand cmd)
        {
            return null;
        }

        /// <summary>
        /// Set and Get map to the four-attribute request lists below; any other action goes to the
        /// base conversion.
        /// </summary>
        public override System.Collections.Generic.List<ICIPServiceCommand> ActionToServiceConversion(Guid action)
        {
            action.ToString();
            if (action == SuperTDBConstants.GUID_Set)
            {
                return SetToServiceConversion();
            }
            else if (action == SuperTDBConstants.GUID_Get)
            {
                return GetToServiceConversion();
            }

            return base.ActionToServiceConversion(action);
        }

        /// <summary>
        /// Mandated GetGuid method implementation, identifies protocol-specific actions to
        ///     configure this object in a device.
        /// </summary>
        /// <returns>the protocol-specific GUID of this object</returns>
        public override Guid GetGuid()
        {
            return SuperTDBConstants.GUID_WallClockTime;
        }

        /// <summary>
        /// ToServiceConversion method implementation for {guid} action {SuperTDBConstants.GUID_Get}.
        /// </summary>
        /// <returns>List of ICIPServiceCommands converted from the action</returns>
        private List<ICIPServiceCommand> GetToServiceConversion()
        {
            // Each request registers FromPacket as its reply handler, so one Get refreshes
            // attributes 5, 6, 7 and 11 through the attribute branches there.
            return new List<ICIPServiceCommand>()
            {
                GetAttributeSingle(Instance, 5, FromPacket),
                GetAttributeSingle(Instance, 6, FromPacket),
                GetAttributeSingle(Instance, 7, FromPacket),
                GetAttributeSingle(Instance, 11, FromPacket)  
            };
        }

        /// <summary>
        /// ToServiceConversion method implementation for {guid} action {SuperTDBConstants.GUID_Set}.
        /// </summary>
        /// <returns>List of ICIPServiceCommands converted from the action</returns>
        private List<ICIPServiceCommand> SetToServiceConversion()
        {
            // Packs both broken-down times into 28-byte structures and both Int64 values into 8
            // bytes each, so every payload has the length FromPacket demands for the same
            // attribute.
            var result = new List<ICIPServiceCommand>();
            var lDataTime = new DateTime(LocalYear, LocalMonth, LocalDay, LocalHour, LocalMinute, LocalSecond, LocalUSecond);
            var lsData = lDataTime.ToPacket();

            var uDataTime = new DateTime(UTCYear, UTCMonth, UTCDay, UTCHour, UTCMinute, UTCSecond, UTCUSecond);
            var usData = uDataTime.ToPacket();
            var lUTCValue = BitConverter.GetBytes(CurrentUTCTime);
            var lLocalValue = BitConverter.GetBytes(CurrentLocalTime);

            // The order 5, 6, 7, 11 mirrors the Get list; the broken-down and the 64-bit values
            // are sent as they stand, and nothing here derives one from the other.
            result.Add(SetAttributeSingle(Instance, 5, lsData));
            result.Add(SetAttributeSingle(Instance, 6, lUTCValue));
            result.Add(SetAttributeSingle(Instance, 7, usData));
            result.Add(SetAttributeSingle(Instance, 11, lLocalValue));
            return result;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            // Base case: if they are the same instance - no further comparisons necessary
            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // notEqual ends true only when base.Equals holds, obj is a WallClockTimeObject and all
            // sixteen time properties match; otherwise it stays false.
            var notEqual = false;
           
            if (base.Equals(obj))
            {
                var iDevice = obj as WallClockTimeObject;

                if (iDevice != null)
                {
                    notEqual = LocalYear == iDevice.LocalYear &&
                           LocalMonth == iDevice.LocalMonth &&
                           LocalDay == iDevice.LocalDay &&
                           LocalHour == iDevice.LocalHour &&
                           LocalMinute == iDevice.LocalMinute &&
                           LocalSecond == iDevice.LocalSecond &&
                           LocalUSecond == iDevice.LocalUSecond &&
                           CurrentUTCTime == iDevice.CurrentUTCTime &&
                           UTCYear == iDevice.UTCYear &&
                           UTCMonth == iDevice.UTCMonth &&
                           UTCDay == iDevice.UTCDay &&
                           UTCHour == iDevice.UTCHour &&
                           UTCMinute == iDevice.UTCMinute &&
                           UTCSecond == iDevice.UTCSecond &&
                           UTCUSecond == iDevice.UTCUSecond &&
                           CurrentLocalTime == iDevice.CurrentLocalTime;
                }
            }

            return notEqual;
        }
    }
}

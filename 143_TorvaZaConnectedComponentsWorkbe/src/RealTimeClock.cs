/*
 * Models a controller's real-time clock as a CIP file: the date and time fields, the day of the
 * week, status flags and a summer-time flag. ToPacket writes these in a fixed order and stores the
 * written length in FileSize; FromPacket rejects a buffer of any other length and reads the same
 * order back. Micro810 and Micro820 controllers get no status bits: these are written as zero and
 * replaced by fixed values when read. Both the DateTime getter and ClipDateTime bound every field,
 * so that an invalid stored date never reaches the DateTime constructor.
 */
namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
	using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationServiceInterface;
	using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
	using TorvaZa.ConnectedComponentsWorkbench.Utilities;

	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.IO;
	using System.Linq;
	using System.Xml.Serialization;

	using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;

	[Serializable]
	[TypeVersion( "1.0" )]
	public class RealTimeClock : CIPFile
	{
		#region Constants

		/// <summary>
		/// These are bit positions in the clock status word; bit 2 is neither written nor read.
		/// </summary>
		private const int RTCPresentBit = 0;
		private const int RTCEnableBit = 1;
		private const int BatteryLowBit = 3;

		#endregion Constants

		#region Types

		/// <summary>
		/// Numbered from 0 for Sunday; ToPacket and FromPacket cast directly between this and the
		/// stored day value.
		/// </summary>
		public enum eWeek
		{
			Sunday,
			Monday,
			Tuesday,
			Wednesday,
			Thursday,
			Friday,
			Saturday
		};

		#endregion Types

		#region Properties

		[Category( "Real Time Clock Settings" )]
		[Description( "Year" )]
		public ushort Year { get; set; }

		[Category( "Real Time Clock Settings" )]
		[Description( "Month" )]
		public ushort Month { get; set; }

		[Category( "Real Time Clock Settings" )]
		[Description( "Day" )]
		public ushort Day { get; set; }

		[Category( "Real Time Clock Settings" )]
		[Description( "Hours" )]
		public ushort Hours { get; set; }

		[Category( "Real Time Clock Settings" )]
		[Description( "Minutes" )]
		public ushort Minutes { get; set; }

		[Category( "Real Time Clock Settings" )]
		[Description( "Seconds" )]
		public ushort Seconds { get; set; }

		[Category( "Real Time Clock Settings" )]
		[Description( "Day of Week" )]
		[ReadOnly( true )]
		public eWeek DayOfWeek { get; set; }

		[Category( "Real Time Clock Settings" )]
		[ReadOnly( true )]
		[Description( "RTC Battery Low" )]
		public bool BatteryLow { get; set; }

		/// <summary>The battery no longer holds the clock (the page's warning; no status bit gives it).</summary>
		public bool BatteryDead { get; set; }

		/// <summary>The clock may be changed while the controller runs, and whether it is.</summary>
		public bool IsRunModeClockChangeConfigurable { get; set; }

		/// <summary>
		/// Whether changing the clock in run mode is turned on. Like BatteryDead and the other two
		/// flags near it, it is not part of the packet or of Equals.
		/// </summary>
		public bool IsRunModeClockChangeEnabled { get; set; }

		/// <summary>The clock runs freely when not set by the program.</summary>
		public bool IsFreeRunningRtcOptionEnabled { get; set; }

		[Category( "Real Time Clock Settings" )]
		[Description( "RTC Enable" )]
		public bool RTCEnable { get; set; }

		[Category( "Real Time Clock Settings" )]
		[ReadOnly( true )]
		[Description( "RTC Present" )]
		public bool RTCPresent { get; set; }

		[Category( "Real Time Clock Settings" )]
		[Description( "Summer Time" )]
		public bool SummerTime { get; set; }

		/// <summary>
		/// Excluded from XML because its value is built entirely from the separate fields.
		/// </summary>
		[XmlIgnore]
		public DateTime DateTime
		{
			get
			{
				// Every field is bounded before the DateTime constructor sees it, so out-of-range
				// stored values give the nearest valid moment instead of an exception.
				var year = MathUtils.Clip( this.Year, PPICDConstants.RTCYearBounds[(int)eIndex.Low], PPICDConstants.RTCYearBounds[(int)eIndex.High] );

				// year has priority
				var month = MathUtils.Clip( this.Month, 1, 12 );

				// The day limit depends on the already bounded year and month. For example, Day 31
				// with Month 4 becomes 30, and Day 0 becomes 1.
				var day = MathUtils.Clip( this.Day, 1, DateTime.DaysInMonth( year, month ) );

				var now = new DateTime(
					year,
					month,
					day,
					MathUtils.Clip( this.Hours, 0, 23 ),
					MathUtils.Clip( this.Minutes, 0, 59 ),
					MathUtils.Clip( this.Seconds, 0, 59 ),
					DateTimeKind.Local );

				return now;
			}
			// Copies the parts down to seconds; DayOfWeek keeps its old value and milliseconds are
			// dropped.
			set
			{
				this.Year = (ushort)value.Year;
				this.Month = (ushort)value.Month;
				this.Day = (ushort)value.Day;
				this.Hours = (ushort)value.Hour;
				this.Minutes = (ushort)value.Minute;
				this.Seconds = (ushort)value.Second;
			}
		}
		#endregion Properties

		#region Constructors

		/// <summary>
		/// Clear, called here, queries DeviceInfo.Instance.Controller, so a controller must be set
		/// before a clock is created.
		/// </summary>
		public RealTimeClock()
			: base( 307, 18u )
		{
			this.Clear();
		}
		#endregion Constructors

		#region System.Object  Overrides

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public override bool Equals( object obj )
		{
			bool isEqual = false;

			if( object.ReferenceEquals( this, obj ) )
			{
				isEqual = true;
			}
			else if( base.Equals( obj ) )
			{
				// Reached only when the base already reports equality; every field the packet
				// carries must then match as well.
				var other = obj as RealTimeClock;
				if( other != null )
				{
					isEqual =
						(this.Year == other.Year) &&
						(this.Month == other.Month) &&
						(this.Day == other.Day) &&
						(this.Hours == other.Hours) &&
						(this.Minutes == other.Minutes) &&
						(this.Seconds == other.Seconds) &&
						(this.DayOfWeek == other.DayOfWeek) &&
						(this.BatteryLow == other.BatteryLow) &&
						(this.RTCEnable == other.RTCEnable) &&
						(this.RTCPresent == other.RTCPresent) &&
						(this.SummerTime == other.SummerTime);
				}
			}

			return isEqual;
		}
		#endregion System.Object  Overrides

		#region Public  Methods

		public override Guid GetCategory()
		{
			return SuperTDBConstants.CAT_UP;
		}

		public override Guid GetGuid()
		{
			return SuperTDBConstants.GUID_RTCFile;
		}

		/// <summary>
		/// Any type other than Download gets the upload info.
		/// </summary>
		public override IUploadDownloadInfo GetUploadDownloadInfo( eUploadDownload uploadDownloadType )
		{
			if( uploadDownloadType == eUploadDownload.Download )
			{
				return new UploadDownloadInfo( eUploadDownload.Download, new List<Guid> { SuperTDBConstants.GUID_Download }, 10 );
			}

			return new UploadDownloadInfo( eUploadDownload.Upload, new List<Guid> { SuperTDBConstants.GUID_Upload }, 10 );
		}

		public override byte[] ToPacket( ICIPServiceCommand cmd )
		{
			OptimusWriter writer = new OptimusWriter();

			// The order here is the packet layout that FromPacket reads back: six date and time
			// fields, the day of the week, the status word, then summer time.
			writer.Add( Year );
			writer.Add( Month );
			writer.Add( Day );
			writer.Add( Hours );
			writer.Add( Minutes );
			writer.Add( Seconds );
			writer.Add( (ushort)DayOfWeek );

			ushort clock_status = 0;
			// Micro810 and Micro820 controllers get an all-zero status word.
			if( !DeviceInfo.Instance.Controller.IsMicro810() && !DeviceInfo.Instance.Controller.IsMicro820() )
			{
				clock_status = BitMath.SetBit( clock_status, BatteryLowBit, BatteryLow );
				clock_status = BitMath.SetBit( clock_status, RTCEnableBit, RTCEnable );
				clock_status = BitMath.SetBit( clock_status, RTCPresentBit, RTCPresent );
			}
			writer.Add( clock_status );

			// Summer time is written as 1 or 0.
			writer.Add( SummerTime ? (ushort)1 : (ushort)0 );

			// FromPacket accepts only buffers of exactly this length.
			FileSize = (byte)writer.Count;
			return writer.Data.ToArray();
		}

		public override void FromPacket( ICIPServiceCommand cmd, byte[] data )
		{
			// The buffer must be exactly FileSize long, a value ToPacket updates each time it
			// runs; a null buffer or one of any other length throws ArgumentException.
			if( data == null || data.Count() != FileSize )
			{
				throw new System.ArgumentException();
			}

			MemoryStream stream = new MemoryStream( data );
			OptimusReader reader = new OptimusReader( stream );

			Year = reader.ReadUInt16();
			Month = reader.ReadUInt16();
			Day = reader.ReadUInt16();
			Hours = reader.ReadUInt16();
			Minutes = reader.ReadUInt16();
			Seconds = reader.ReadUInt16();
			DayOfWeek = (eWeek)reader.ReadUInt16();

			// The status word is read on every controller, so that the summer-time value after it
			// is read from the right place.
			var clock_status = reader.ReadUInt16();
			if( !DeviceInfo.Instance.Controller.IsMicro810() && !DeviceInfo.Instance.Controller.IsMicro820() )
			{
				BatteryLow = BitMath.BitIsSet( clock_status, BatteryLowBit );
				RTCEnable = BitMath.BitIsSet( clock_status, RTCEnableBit );
				RTCPresent = BitMath.BitIsSet( clock_status, RTCPresentBit );
			}
			else
			{
				// On Micro810 and Micro820 the status is fixed rather than read: enabled, not
				// present, battery not low.
				BatteryLow = false;
				RTCEnable = true;
				RTCPresent = false;
			}
			// Any non-zero value means summer time.
			SummerTime = reader.ReadUInt16() == 0 ? false : true;
		}

		/// <summary>
		/// Resets to an empty clock; which defaults apply depends on the controller.
		/// </summary>
		public void Clear()
		{
			if( !DeviceInfo.Instance.Controller.IsMicro810() && !DeviceInfo.Instance.Controller.IsMicro820() )
			{
				// Month and day are set to 0 here; the DateTime getter and ClipDateTime raise them
				// to 1 when used.
				Year = 0;
				Month = 0;
				Day = 0;
				Hours = 0;
				Minutes = 0;
				Seconds = 0;
				DayOfWeek = eWeek.Sunday;
				BatteryLow = false;
				RTCEnable = false;
				RTCPresent = false;
				SummerTime = false;
			}
			else
			{
				// These controllers start at the earliest allowed year, on the first day of the
				// first month, with the clock enabled; DayOfWeek keeps its current value.
				Year = PPICDConstants.RTCYearBounds[(int)eIndex.Low];
				Month = 1;
				Day = 1;
				Hours = 0;
				Minutes = 0;
				Seconds = 0;
				BatteryLow = false;
				RTCEnable = true;
				RTCPresent = false;
				SummerTime = false;
			}
		}

		/// <summary>
		/// Clamps the stored fields in place, writing only those that change. Unlike the DateTime
		/// getter, it keeps the bounded values.
		/// </summary>
		public void ClipDateTime()
		{
			var clippedYear = MathUtils.Clip( Year, PPICDConstants.RTCYearBounds[(int)eIndex.Low], PPICDConstants.RTCYearBounds[(int)eIndex.High]);
			if( Year != clippedYear )
			{
				Year = clippedYear;
			}

			var clippedMonth = MathUtils.Clip( Month, (ushort)1, (ushort)12 );
			if( Month != clippedMonth )
			{
				Month = clippedMonth;
			}

			// The day bound uses the clipped year and month, so the month has to be fixed first.
			// For example, Month 13 with Day 31 becomes month 12, and day 31 stays.
			var clippedDay = MathUtils.Clip( Day, (ushort)1, (ushort)DateTime.DaysInMonth( clippedYear, clippedMonth ) );
			if( Day != clippedDay )
			{
				Day = clippedDay;
			}

			// Hours go up to 23, minutes and seconds up to 59. The fields are unsigned, so only
			// the upper bound can change a value.
			var clippedHours = MathUtils.Clip( Hours, 0, 23 );
			if( Hours != clippedHours )
			{
				Hours = (ushort)clippedHours;
			}

			var clippedMinutes = MathUtils.Clip( Minutes, 0, 59 );
			if( Minutes != clippedMinutes )
			{
				Minutes = (ushort)clippedMinutes;
			}

			var clippedSeconds = MathUtils.Clip( Seconds, 0, 59 );
			if( Seconds != clippedSeconds )
			{
				Seconds = (ushort)clippedSeconds;
			}
		}
		#endregion Public  Methods
	}
}

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Xml;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.DataModel.Storage;
using BRIROTO.StdDrive.DPI.DisplayLanguage;
using BRIROTO.StdDrive.DPI.Properties;
using BRIROTO.StdDrive.DPI.Time;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI
{
  /// <summary>
  /// Base module data for DPI and VirtualDPI time module data.
  /// </summary>
  public class DpiTime : DpiLangModuleData, IDpiTime
  {
    /// <summary>Module GUID string.</summary>
    internal const string IDpiTimeGuid = "0A050C6E-412B-4850-AB04-C6DF7713C40A";
    //What index and instanceID is the predefined timer
    private const int PredefinedTimerIndex = 0;
    private const int PredefinedTimerInstance = 1;

    internal object LockObject_1 = new Object();

    /// <summary>
    /// Interprets self describing time stamp data.
    /// </summary>
    public static DpiTimerData InterpretTimeStamp(byte[] response, int startIndex)
    {
      string name = String.Empty;
      DpiTimerValueData timerValueData = new DpiTimerValueData(DpiTimerType.Unknown, 0, 0, 0, 0, 0, 0, 0);
      DpiTimerDescriptorData descriptorData = new DpiTimerDescriptorData(DpiTimerType.Unknown, false);

      //Descriptor
      int descriptorIndex = startIndex + 8;
      // The descriptor is the byte just past the 8-byte payload, so the caller must supply at
      // least startIndex + 9 bytes.
      byte descriptor = response[descriptorIndex];
      byte[] descriptorBytes = new byte[8];
      Buffer.BlockCopy(response, startIndex, descriptorBytes, 0, 8);
      const int VaildMask = 0x01;
      const int RTC = 0x02;
      const int MicrosecondAndSecondMask = 0x04;
      const int Length = 8;
      const int NextTime = 0;

      // Bit 0x01 marks a valid timer value and takes precedence; only when it is clear are the
      // system-time bits (0x04 and 0x08) checked.
      if ((descriptor & VaildMask) == VaildMask)
      {
        if ((descriptor & RTC) == RTC)
        {
          // RTC payload layout: bytes 0-1 hold the year as a little-endian Int16 on x86, then
          // month, day, hour, minute and second take one byte each.
          Int16 year = BitConverter.ToInt16(descriptorBytes, NextTime);
          byte month = Convert.ToByte(descriptorBytes[NextTime + 2]);
          byte day = Convert.ToByte(descriptorBytes[NextTime + 3]);
          byte hour = Convert.ToByte(descriptorBytes[NextTime + 4]);
          byte minute = Convert.ToByte(descriptorBytes[NextTime + 5]);
          byte second = Convert.ToByte(descriptorBytes[NextTime + 6]);
          byte wieredDeviceCenteryear = Convert.ToByte(descriptorBytes[NextTime + 7]);
          // Byte 7 counts from 1972, so a raw 0 gives 1972 and a raw 50 gives 2022.
          int centuryYear = wieredDeviceCenteryear + 1972;

          timerValueData = new DpiTimerValueData(DpiTimerType.RealTimeClock, year, month, day, hour, minute, second, centuryYear);
          name = Resources.RealTimeClock;
          descriptorData.Type = DpiTimerType.RealTimeClock;
        }
        else
        {
          // Elapsed time arrives as a millisecond count. For example, 3723456 ms gives 3723 s,
          // which is 1 h, 2 min, 3 s and 456 ms.
          long elapsedTime = BitConverter.ToInt64(descriptorBytes, NextTime);
          int totalSeconds = (int)(elapsedTime / 1000);
          int milliseconds = (int)(elapsedTime % 1000);
          int seconds = totalSeconds % 60;
          int minutes = (totalSeconds / 60) % 60;
          // Hours are not wrapped at 24, so a long elapsed time gives an hour count above 23.
          int hours = (totalSeconds / 60) / 60;

          int day = 0;//Elapsed time will not have a date so just default to 0.
          int month = 0;
          int year = 0;

          // This constructor takes its fields in the order milliseconds, seconds, minutes, hours,
          // day, month, year, while the RTC branch passes year first; the type argument is what
          // tells them apart.
          timerValueData = new DpiTimerValueData(DpiTimerType.ElapsedTime, milliseconds, seconds, minutes, hours, day, month, year);
          name = Resources.ElapsedTime;
          descriptorData.Type = DpiTimerType.ElapsedTime;
        }
        descriptorData.ValidData = true;
      }
      else if ((descriptor & MicrosecondAndSecondMask) == MicrosecondAndSecondMask && (descriptor & Length) == Length)
      {
        // System-time payload: bytes 0-3 hold a microsecond count and bytes 4-7 hold seconds since
        // 1970-01-01.
        Int32 microseconds = BitConverter.ToInt32(descriptorBytes, NextTime);
        Int32 seconds = BitConverter.ToInt32(descriptorBytes, NextTime + 4);

        // Microseconds are truncated to whole milliseconds, so 1999 µs becomes 1 ms.
        int ms = (int)(microseconds * 0.001);
        DateTime start = new DateTime(1970, 1, 1, 0, 0, 0, 0);
        DateTime systemTime;
        TimeSpan span = new TimeSpan(0, 0, 0, seconds, ms);
        systemTime = start + span;

        int day = systemTime.Day;
        int month = systemTime.Month;
        int year = systemTime.Year;

        // Time-of-day fields come from the span, not from systemTime, while the date comes from
        // systemTime. Because span.Hours wraps at 24 and midnight is the epoch origin, both agree.
        timerValueData = new DpiTimerValueData(DpiTimerType.SystemTime, ms, span.Seconds, span.Minutes, span.Hours, day, month, year);
        name = Resources.SystemTime;
        descriptorData.Type = DpiTimerType.SystemTime;
        descriptorData.ValidData = true;
      }

      // When neither branch matched, the result keeps the Unknown type, ValidData false and an
      // empty name.
      DpiTimerData timerData = new DpiTimerData(name, timerValueData, descriptorData);
      return timerData;
    }

    /// <summary>
    /// Adjust passed in time stamp to the given time zone.
    /// </summary>
    public static DateTime AdjustForTimeZone(DpiTimerValueData valueData, DpiTimeZoneData data)
    {
      // The bias is in minutes and is subtracted from the device time. For example, a StandardBias
      // of 300 gives -5 h.
      TimeSpan adjust = new TimeSpan(0, -(data.StandardBias), 0);
      DateTime current = valueData.GetAsDateTime();

      // Daylight handling needs a standard month from 1 to 12. Otherwise only the standard bias is
      // applied.
      if (data.StandardMonth > 0 && data.StandardMonth < 13 && DpiTimeZoneData.ContainsValidData(data))
      {
        DateTime standardDate = new DateTime(current.Year, data.StandardMonth, 1, data.StandardHour, data.StandardMinute, data.StandardSecond);
        // The date starts on the first day of the month, moves forward Week × 7 days, then steps
        // back 1 to 7 days to the target weekday, so week 1 is the month's first such weekday.
        standardDate = standardDate.AddDays(data.StandardWeek * 7);
        standardDate = standardDate.AddDays((data.StandardDayOfWeek - (int)standardDate.DayOfWeek + 7) % 7 - 7);

        DateTime daylightDatePassed = new DateTime(current.Year, data.DaylightMonth, 1, data.DaylightHour, data.DaylightMinute, data.DaylightSecond);
        daylightDatePassed = daylightDatePassed.AddDays(data.DaylightWeek * 7);
        daylightDatePassed = daylightDatePassed.AddDays((data.DaylightDayOfWeek - (int)daylightDatePassed.DayOfWeek + 7) % 7 - 7);

        // If daylight time begins after standard time in the calendar year, the daylight period
        // wraps the year end. The daylight bias is then added outside the interval between the two
        // dates.
        if (daylightDatePassed > standardDate)
        {
          if (current < standardDate || current > daylightDatePassed)
          {
            adjust = adjust + new TimeSpan(0, -(data.DaylightBias), 0);
          }
        }
        else if (daylightDatePassed < standardDate)
        {
          if (current < standardDate && current > daylightDatePassed)
          {
            adjust = adjust + new TimeSpan(0, -(data.DaylightBias), 0);
          }
        }
      }
      return current + adjust;
    }

    private readonly List<IDpiTimer> m_timers;
    private readonly ReadOnlyCollection<IDpiTimer> m_roTimers;

    private readonly List<IDpiTimeZone> m_timeZones;
    private readonly ReadOnlyCollection<IDpiTimeZone> m_roTimeZones;
    private readonly DpiActiveTimeZoneID m_activeTimeZoneID;
    private readonly DpiActiveTimeZoneData m_activeTimeZoneData;
    private readonly DpiCustomTimeZoneData m_customTimeZoneData;
    private readonly DpiActiveTimeZoneListIndex m_activeTimeZoneListIndex;
    private readonly DpiTimeCommandWrite m_timeCommandWrite;

    /// <summary>
    /// Constructor.
    /// </summary>
    public DpiTime()
      : base(new Guid(IDpiTimeGuid))
    {
      // Both flags start false and are set only by the initialization paths below.
      IsSystemTimeSupported = IsRTCSupported = false;

      m_timers = new List<IDpiTimer>();
      // The read-only views wrap the live lists, so items added during initialization appear
      // through Timers and TimeZones.
      m_roTimers = new ReadOnlyCollection<IDpiTimer>(m_timers);

      m_timeZones = new List<IDpiTimeZone>();
      m_roTimeZones = new ReadOnlyCollection<IDpiTimeZone>(m_timeZones);
      m_activeTimeZoneID = new DpiActiveTimeZoneID(this);
      m_activeTimeZoneData = new DpiActiveTimeZoneData(this);
      m_customTimeZoneData = new DpiCustomTimeZoneData(this);
      m_activeTimeZoneListIndex = new DpiActiveTimeZoneListIndex(this);
      m_timeCommandWrite = new DpiTimeCommandWrite(this);
    }

    /// <summary>
    /// Called to initialize the module.
    /// </summary>
    /// <param name="dbObject">The saved data for the module.</param>
    /// <param name="langObject">The saved language data for the module.</param>
    /// <param name="loadNode">XML node that contains all of the new data to be loaded.</param>
    /// <param name="progressTask">This is the thread progress task. This task should be updated to show progress.</param>
    /// <param name="dbCanInitFrom">The priority of initialization.</param>
    /// <param name="langCanInitFrom">The priority of initialization.</param>
    /// <returns>Returns a result</returns>
    protected override ResultInfo InitializeDpi(MelvizaModuleDataStore dbObject, MelvizaModuleDataStore langObject, XmlNode loadNode, ProgressTask progressTask, InitializeFrom dbCanInitFrom, InitializeFrom langCanInitFrom, out InitializeFrom didInitializeFrom)
    {
      didInitializeFrom = 0;
      progressTask.UpdateCompletion(0.0, Resources.SettingUpTime);
      try
      {
        DpiTimeDefinitionData dbData = null;
        DpiTimeLanguageData langData = null;

        // Support bits are read before anything is built. An unsupported device or one in boot
        // mode succeeds with no timers or zones.
        IsSupported = EnumHelper.IsBitSetUInt64(DeviceInfo.SupportBits.ConstantOptions, DpiProductSupportOptions.TimeObj);
        IsRTCSupported = EnumHelper.IsBitSetUInt64(DeviceInfo.SupportBits.ConstantOptions, DpiProductSupportOptions.TimeObjSupportsRTC);
        if (!IsSupported || DpiInterpreter.IsInBootMode(DeviceInfo.SupportBits.LastRead.Value_Data))
          return ResultInfo.GetSuccessResult();

         
        // The saved project takes priority over reading the device, so this check must stay first.
        if (EnumHelper.IsBitSetUInt32(dbCanInitFrom, InitializeFrom.MelvizaFile)) //needs to be first if statement
        {
          dbData = dbObject as DpiTimeDefinitionData;
          langData = langObject as DpiTimeLanguageData;

          // Timer instance numbers are 1-based while the saved list is 0-based.
          for (UInt16 i = 1; i <= dbData.Timers.Count; ++i)
          {
            DpiTimer timer = new DpiTimer(this, i);
            // didInitializeFrom is overwritten by each timer call, so the module bit is OR-ed in
            // after the loop.
            ResultInfo timerResult = timer.Initialize(dbData.Timers[i - 1], DpiModuleData.Version1, dbCanInitFrom, out didInitializeFrom);
            if (progressTask.Cancel) return ResultInfo.GetCanceledResult();
            if (!timerResult.IsSuccess) return timerResult;
            if (timer.TimerType == DpiTimerType.SystemTime)
            {
              IsSystemTimeSupported = true;
            }
            else if (timer.TimerType == DpiTimerType.RealTimeClock)
            {
              IsRTCSupported = true;
            }
            m_timers.Add(timer);
          }

          // Time zones exist only when a system-time timer was found in the preceding loop, so
          // this block must follow it.
          if (IsSystemTimeSupported)
          {
            List<DpiTimeZoneDefinitionData> defTimeZone = dbData.TimeZones;
            // Without language data, zones get empty display names. Otherwise the language list is
            // read by the same index and must be at least as long as the zone list.
            if (langData.IsNull() || (langCanInitFrom == 0))
            {
              for (int i = 0; i < dbData.TimeZones.Count; ++i)
              {
                DpiTimeZone zone = new DpiTimeZone(defTimeZone[i].ID, string.Empty);
                m_timeZones.Add(zone);
              }
            }
            else
            {
              List<DpiTimeZoneLanguageData> langTimeZone = langData.TimeZones;
              for (int i = 0; i < dbData.TimeZones.Count; ++i)
              {
                DpiTimeZone zone = new DpiTimeZone(defTimeZone[i].ID, langTimeZone[i].DisplayName);
                m_timeZones.Add(zone);
              }
            }

            m_activeTimeZoneListIndex.SetLastRead(new KindredData<ushort>(dbData.DefaultActiveTimeZoneListIndex), DateTime.UtcNow);
            // The active ID is looked up by the saved default index, which must lie within the
            // zone list.
            m_activeTimeZoneID.SetLastRead(m_timeZones[m_activeTimeZoneListIndex.LastRead].ID, DateTime.UtcNow);
            m_customTimeZoneData.SetLastRead(DpiTimeZoneData.DefaultTimeZoneData, DateTime.UtcNow);
            m_activeTimeZoneData.SetLastRead(new KindredData<DpiTimeZoneData>(DpiTimeZoneData.DefaultTimeZoneData), DateTime.UtcNow);
          }
          foreach (DpiTimer timer in m_timers)
          {
            if (timer.TimerType == DpiTimerType.RealTimeClock)
            {
              (timer.TimerValue as DpiTimerValue).SetLastRead(DpiTimerValueData.DefaultRTCTimerValue, DateTime.UtcNow);
            }
            else if (timer.TimerType == DpiTimerType.SystemTime)
            {
              (timer.TimerValue as DpiTimerValue).SetLastRead(DpiTimerValueData.DefaultSystemTimerValue, DateTime.UtcNow);
            }
            else if (timer.TimerType == 0) //set predefined timer to RTC
            {
              (timer.TimerValue as DpiTimerValue).SetLastRead(DpiTimerValueData.DefaultRTCTimerValue, DateTime.UtcNow);
            }
          }
          
          didInitializeFrom |= InitializeFrom.MelvizaFile;
        }
        else if (EnumHelper.IsBitSetUInt32(dbCanInitFrom, InitializeFrom.Node))
        {
          ResponseMessage<ushort> supportedRes = Translator.ReadNumberOfInstances(Port.Number, IsVirtualDevice, MessagePriority.RuntimeRead);
          if (progressTask.Cancel) return ResultInfo.GetCanceledResult();
          if (!supportedRes.ResultInfo.IsSuccess) return supportedRes.ResultInfo;
          ushort timerCount = supportedRes.ResponseData;
          // The device-reported count uses a byte loop variable, so a count above 255 would make
          // the loop wrap.
          for (byte i = 1; i <= timerCount; ++i)
          {
            byte index = i;
            DpiTimer timer = new DpiTimer(this, index);
            ResultInfo timerResult = timer.Initialize(null, DpiModuleData.Version1, dbCanInitFrom, out didInitializeFrom);
            if (progressTask.Cancel) return ResultInfo.GetCanceledResult();
            if (!timerResult.IsSuccess) return timerResult;
            if (timer.TimerType == DpiTimerType.SystemTime)
            {
              IsSystemTimeSupported = true;
            }
            else if (timer.TimerType == DpiTimerType.RealTimeClock)
            {
              IsRTCSupported = true;
            }
            m_timers.Add(timer);
          }

          if (IsSystemTimeSupported)
          {
            supportedRes = Translator.ReadNumberOfSupportedTimeZones(Port.Number, IsVirtualDevice, MessagePriority.RuntimeRead);
            if (progressTask.Cancel) return ResultInfo.GetCanceledResult();
            if (!supportedRes.ResultInfo.IsSuccess) return supportedRes.ResultInfo;

            ushort count = supportedRes.ResponseData;
            // Progress runs from 0 toward 1 as zones are read; the finally block sets it to 1.
            for (ushort i = 0; i < count; i++)
            {
              progressTask.UpdateCompletion((double)i / count, Resources.SettingUpTimeZoneInfo);
              ResponseMessage<DpiTimeZone> timeZone = Translator.ReadTimeZoneListIndex(Port.Number, IsVirtualDevice, i);
              if (progressTask.Cancel) return ResultInfo.GetCanceledResult();
              if (!timeZone.ResultInfo.IsSuccess) return timeZone.ResultInfo;
              m_timeZones.Add(timeZone.ResponseData);
            }

            // Each opening read also records the value's device timestamp as its last-read time.
            ResponseMessage<KindredData<ushort>> oActiveID = UpdateValue.OpeningRead<ushort>(m_activeTimeZoneID, MessagePriority.RuntimeRead);
            if (progressTask.Cancel) return ResultInfo.GetCanceledResult();
            if (!oActiveID.ResultInfo.IsSuccess) return oActiveID.ResultInfo;
            m_activeTimeZoneID.SetLastRead(oActiveID.ResponseData, oActiveID.ResponseData.UtcTimeStamp);

            var activeData = UpdateValue.OpeningRead<DpiTimeZoneData>(m_activeTimeZoneData, MessagePriority.RuntimeRead);
            if (progressTask.Cancel) return ResultInfo.GetCanceledResult();
            if (!activeData.ResultInfo.IsSuccess) return activeData.ResultInfo;
            m_activeTimeZoneData.SetLastRead(activeData.ResponseData, activeData.ResponseData.UtcTimeStamp);

            activeData = UpdateValue.OpeningRead<DpiTimeZoneData>(m_customTimeZoneData, MessagePriority.RuntimeRead);
            if (progressTask.Cancel) return ResultInfo.GetCanceledResult();
            if (!activeData.ResultInfo.IsSuccess) return activeData.ResultInfo;
            m_customTimeZoneData.SetLastRead(activeData.ResponseData, activeData.ResponseData.UtcTimeStamp);

            ResponseMessage<KindredData<ushort>> activeIndex = UpdateValue.OpeningRead<ushort>(m_activeTimeZoneListIndex, MessagePriority.RuntimeRead);
            if (progressTask.Cancel) return ResultInfo.GetCanceledResult();
            if (!activeIndex.ResultInfo.IsSuccess) return activeIndex.ResultInfo;
            m_activeTimeZoneListIndex.SetLastRead(activeIndex.ResponseData, activeIndex.ResponseData.UtcTimeStamp);
          }
          
          didInitializeFrom |= InitializeFrom.Node;
        }
        return ResultInfo.GetSuccessResult();
      }
      finally
      {
        // Progress always ends at 1 and its text is cleared, even on an early return or an
        // exception.
        progressTask.UpdateCompletion(1, String.Empty);
      }
    }

    /// <summary>
    /// True if the device supports the module
    /// </summary>
    public bool IsSupported
    {
      get;
      private set;
    }

    /// <summary>
    /// True if the device supports the Sytem time portion of the object
    /// </summary>
    public bool IsSystemTimeSupported
    {
      get;
      private set;
    }

    /// <summary>
    /// Get if the device supports the RTC portion of the object
    /// </summary>
    public bool IsRTCSupported
    {
      get;
      private set;
    }

    /// <summary>
    /// Gets the predefined timer on the DPI device. (Index 0)
    /// </summary>
    public IDpiTimer PredefinedTimer
    {
      get
      {
        // The predefined timer is the first entry, so it is null when no timers exist.
        if (Timers.Count > PredefinedTimerIndex)
        {
          return Timers[PredefinedTimerIndex];
        }
        return null;
      }
    }

    /// <summary>
    /// Timers on the DPI device
    /// </summary>
    public ReadOnlyCollection<IDpiTimer> Timers
    {
      get { return m_roTimers; }
    }

    /// <summary>
    /// The time zones available on device
    /// </summary>
    public ReadOnlyCollection<IDpiTimeZone> TimeZones
    {
      get { return m_roTimeZones; }
    }

    /// <summary>
    /// The actual time zone being used of the TimeZones above
    /// (Assuming System Time is supported)
    /// </summary>
    public IDpiActiveTimeZoneID ActiveTimeZoneID
    {
      get { return m_activeTimeZoneID; }
    }

    /// <summary>
    /// The active time zone that is being used.
    /// (Assuming System Time is supported)
    /// </summary>
    public IDpiTimeZoneData ActiveTimeZoneData
    {
      get { return m_activeTimeZoneData; }
    }

    /// <summary>
    /// The custom time zone in TimeZone list.
    /// (Assuming System Time is supported)
    /// </summary>
    public IDpiCustomTimeZoneData CustomTimeZoneData
    {
      get { return m_customTimeZoneData; }
    }

    /// <summary>
    /// The active time zone list index.
    /// (Assuming System Time is supported)
    /// </summary>
    public IDpiActiveTimeZoneListIndex ActiveTimeZoneListIndex
    {
      get { return m_activeTimeZoneListIndex;  }
    }

    /// <summary>
    /// The time command write for the device.
    /// </summary>
    public IDpiTimeCommandWrite TimeCommandWrite
    {
      get { return m_timeCommandWrite; }
    }

    /// <summary>Gets the translator for this module.</summary>
    internal new IDpiTimeTranslator Translator
    {
      get { return base.Translator as IDpiTimeTranslator; }
    }

    #region Implementation of IDefinitionModuleData
    /// <summary>
    /// This function is called by the framework to get the module data from the GUI where all of the module
    /// defintion data is stored.
    /// </summary>
    /// <returns></returns>
    public MelvizaModuleDataStore GetNewDefinitionObj()
    {
      return new DpiTimeDefinitionData();
    }

    /// <summary>
    /// Called by the framework to get a filled in definition module data object that will get stored.
    /// </summary>
    /// <returns>Returns a filled in definition module data object that will get stored.</returns>
    public MelvizaModuleDataStore SaveDefinitionData()
    {
      List<DpiTimerDefinitionData> timers = new List<DpiTimerDefinitionData>();

      DpiTimerDefinitionData timerDefinitionData;
      foreach (IDpiTimer timer in m_timers)
      {
        (timer as DpiTimer).SaveDefinitionData(out timerDefinitionData);
        timers.Add(timerDefinitionData);
      }

      List<DpiTimeZoneDefinitionData> timeZones = new List<DpiTimeZoneDefinitionData>();
      DpiTimeZoneDefinitionData timeZoneDefinitionData;
      // Zones are saved only with system-time support, which mirrors how they are rebuilt on load.
      if (IsSystemTimeSupported)
      {
        foreach (IDpiTimeZone timeZone in m_timeZones)
        {
          timeZoneDefinitionData = new DpiTimeZoneDefinitionData()
          {
            ID = timeZone.ID,
          };
          timeZones.Add(timeZoneDefinitionData);
        }
      }
      return new DpiTimeDefinitionData()
      {
        DefaultActiveTimeZoneListIndex = m_activeTimeZoneListIndex.LastRead,
        TimeZones = timeZones,
        Timers = timers,
      };
    }
    #endregion

    #region Implementation of IConfigModuleData
    /// <summary>
    /// This method is called when the framework has detemined an XML node that specifically maps to this 
    /// module. Attributes from that node are to be loaded into the supplied module data store object.
    /// </summary>
    public void LoadConfigData(MelvizaModuleDataStore loadObject, LoadConfigOptions options)
    {
      DpiTimeConfigData configData = (DpiTimeConfigData)loadObject;

      // The lock keeps config loading from interleaving with config and language saves on the same
      // object.
      lock (LockObject_1)
      {
        // Time-zone values from config are ignored unless this device supports system time.
        if (IsSystemTimeSupported)
        {
          if (configData.ActiveTimeZoneID.HasValue)
          {
            (ActiveTimeZoneID as DpiActiveTimeZoneID).SetLastRead(configData.ActiveTimeZoneID.Value, configData.UtcTimeStamp);
          }

          if (configData.CustomTimeZoneData != null)
          {
            // Once the custom zone block is present, every field must have a value, or Value
            // throws.
            DpiTimeZoneData customData = new DpiTimeZoneData(
              configData.CustomTimeZoneData.StandardBias.Value,
              configData.CustomTimeZoneData.StandardMonth.Value,
              configData.CustomTimeZoneData.StandardDayOfWeek.Value,
              configData.CustomTimeZoneData.StandardWeek.Value,
              configData.CustomTimeZoneData.StandardHour.Value,
              configData.CustomTimeZoneData.StandardMinute.Value,
              configData.CustomTimeZoneData.StandardSecond.Value,
              configData.CustomTimeZoneData.DaylightBias.Value,
              configData.CustomTimeZoneData.DaylightMonth.Value,
              configData.CustomTimeZoneData.DaylightDayOfWeek.Value,
              configData.CustomTimeZoneData.DaylightWeek.Value,
              configData.CustomTimeZoneData.DaylightHour.Value,
              configData.CustomTimeZoneData.DaylightMinute.Value,
              configData.CustomTimeZoneData.DaylightSecond.Value);

            (CustomTimeZoneData as DpiCustomTimeZoneData).SetLastRead(customData, configData.UtcTimeStamp);
          }
        }

        // Config entries map to timers by position, so the config list must not be longer than the
        // timer list.
        for (int i = 0; i < configData.TimerValues.Count; ++i)
        {
          IDpiTimer timer = m_timers[i];
          DpiTimerConfigData timerData = configData.TimerValues[i];
          if (timerData.IsNotNull())
          {
            DpiTimerValueData data = new DpiTimerValueData(
            timer.TimerType,
            timerData.Millisecond.Value,
            timerData.Second.Value,
            timerData.Minute.Value,
            timerData.Hour.Value,
            timerData.Day.Value,
            timerData.Month.Value,
            timerData.Year.Value);
            (m_timers[i] as DpiTimer).SetLastRead(data, configData.UtcTimeStamp);
          }
          else if (!options.HasBit(LoadConfigOptions.OnlyCacheCanData))
          {
            (m_timers[i] as DpiTimer).OfflineReset(configData.UtcTimeStamp);
          }
        }
      }
      // The data-read event fires outside the lock.
      FireDataRead(new DataChangingInfo());
    }

    /// <summary>
    /// This function is called by the framework to get the module data from the GUI where all of the
    /// module config data is stored.
    /// </summary>
    public MelvizaModuleDataStore GetNewConfigObj()
    {
      return new DpiTimeConfigData();
    }

    /// <summary>
    /// This method is called by the framework to get filled in module data configuration data object to be stored.
    /// </summary>
    /// <returns>Returns a filled in module data configuration data object to be stored.</returns>
    public MelvizaModuleDataStore SaveConfigData()
    {
      return SaveConfigData(SaveConfigOptions.None);
    }

    /// <summary>
    /// This method is called by the framework to get filled in module data configuration data object to be stored.
    /// </summary>
    /// <returns>Returns a filled in module data configuration data object to be stored.</returns>
    public MelvizaModuleDataStore SaveConfigData(SaveConfigOptions options)
    {
      DpiTimeZoneConfigData timeZoneData = new DpiTimeZoneConfigData();
      List<DpiTimerConfigData> timers = new List<DpiTimerConfigData>();

      lock (LockObject_1)
      {
        if (IsSystemTimeSupported)
        {
          timeZoneData = new DpiTimeZoneConfigData()
          {
            StandardBias = CustomTimeZoneData.LastRead.Value_Data.StandardBias,
            StandardMonth = CustomTimeZoneData.LastRead.Value_Data.StandardMonth,
            StandardDayOfWeek = CustomTimeZoneData.LastRead.Value_Data.StandardDayOfWeek,
            StandardWeek = CustomTimeZoneData.LastRead.Value_Data.StandardWeek,
            StandardHour = CustomTimeZoneData.LastRead.Value_Data.StandardHour,
            StandardMinute = CustomTimeZoneData.LastRead.Value_Data.StandardMinute,
            StandardSecond = CustomTimeZoneData.LastRead.Value_Data.StandardSecond,

            DaylightBias = CustomTimeZoneData.LastRead.Value_Data.DaylightBias,
            DaylightMonth = CustomTimeZoneData.LastRead.Value_Data.DaylightMonth,
            DaylightDayOfWeek = CustomTimeZoneData.LastRead.Value_Data.DaylightDayOfWeek,
            DaylightWeek = CustomTimeZoneData.LastRead.Value_Data.DaylightWeek,
            DaylightHour = CustomTimeZoneData.LastRead.Value_Data.DaylightHour,
            DaylightMinute = CustomTimeZoneData.LastRead.Value_Data.DaylightMinute,
            DaylightSecond = CustomTimeZoneData.LastRead.Value_Data.DaylightSecond,
          };

        }

        foreach (IDpiTimer timer in m_timers)
        {
          // Timers without a value are skipped, so saved list positions can shift relative to
          // timer positions on reload.
          if (timer.TimerValue.LastRead.Value_Data != null)
          {
            DpiTimerConfigData timerData = new DpiTimerConfigData()
            {
              Millisecond = timer.TimerValue.LastRead.Value_Data.Millisecond,
              Second = timer.TimerValue.LastRead.Value_Data.Second,
              Minute = timer.TimerValue.LastRead.Value_Data.Minute,
              Hour = timer.TimerValue.LastRead.Value_Data.Hour,
              Day = timer.TimerValue.LastRead.Value_Data.Day,
              Month = timer.TimerValue.LastRead.Value_Data.Month,
              Year = timer.TimerValue.LastRead.Value_Data.Year
            };
            timers.Add(timerData);
          }
        }
      }
      return new DpiTimeConfigData()
        {
          CustomTimeZoneData = timeZoneData,
          ActiveTimeZoneID = ActiveTimeZoneID.LastRead.Value_Data,
          TimerValues = timers
        };
    }

    /// <summary>
    /// This method is called when the framework detects a time shift or offline changes it
    /// wants to reset all of the data for this module back to the initial Version.1 state.
    /// </summary>
    /// <param name="utcTimeStamp"></param>
    public void ResetInternalValues(DateTime utcTimeStamp)
    {
      foreach (DpiTimer timer in m_timers)
      {
        timer.OfflineReset(utcTimeStamp);
      }
    }

    /// <summary>
    /// Definitions are the smallest type of data, it is easy to read all of the properties in 
    /// quickly.
    /// </summary>
    public uint DefinitionLoadRatio
    {
      get { return 200; }
    }

    /// <summary>
    /// This is the ratio for Config. This is used along with the "CountOfConfigToRead"
    /// to determine how much this task will take to read from the device and load into 
    /// the device.
    /// </summary>
    public uint ConfigLoadRatio
    {
      get { return 1; }
    }
    #endregion

    #region LanguageTaskHelper Methods
    /// <summary>
    /// Loads the language
    /// </summary>
    /// <param name="langData">The language data to load.</param>
    protected override ResultInfo LoadLanguage(MelvizaModuleDataStore langData)
    {
      if (langData.IsNull())
        return ResultInfo.GetSuccessResult();
      lock (LockObject_1)
      {
        ResultInfo result = ResultInfo.GetSuccessResult();
        DpiTimeLanguageData dpiLangData = (DpiTimeLanguageData)langData;
        // Language lists are matched by index and must hold at least as many entries as the zones
        // and timers.
        for (UInt16 i = 0; i < m_timeZones.Count; i++)
        {
          DpiTimeZoneLanguageData timeZone = dpiLangData.TimeZones[i];
          (m_timeZones[i] as DpiTimeZone).LoadLanguageData(timeZone);
        }

        for (UInt16 i = 0; i < m_timers.Count; i++)
        {
          DpiTimerLanguageData timer = dpiLangData.Timers[i];
          (m_timers[i] as DpiTimer).LoadLanguageData(timer);
        }
        return result;
      }
    }

    /// <summary>
    /// Gets the new instance of the language's save data object.
    /// </summary>
    protected internal override MelvizaModuleDataStore GetNewLanguageObj()
    {
      return new DpiTimeLanguageData();
    }

    /// <summary>
    /// Saves the language and returns the data object that was saved.
    /// </summary>
    /// <param name="saveObject">An instance of the save data object to save the language data in.</param>
    protected override ResultInfo SaveLanguage(out MelvizaModuleDataStore saveObject)
    {
      lock (LockObject_1)
      {
        DpiTimerLanguageData timerLanguageData;
        DpiTimeZoneLanguageData timeZoneLanguageData;
        List<DpiTimerLanguageData> timers = new List<DpiTimerLanguageData>();
        List<DpiTimeZoneLanguageData> timeZones = new List<DpiTimeZoneLanguageData>();
        // The lock is re-entrant on the same thread, so this nested lock does not deadlock.
        lock (LockObject_1)
        {
          for (int i = 0; i < m_timers.Count; ++i)
          {
            timerLanguageData = new DpiTimerLanguageData();
            (m_timers[i] as DpiTimer).SaveLanguageData(ref timerLanguageData);
            timers.Add(timerLanguageData);
          }

          for (int i = 0; i < m_timeZones.Count; ++i)
          {
            timeZoneLanguageData = new DpiTimeZoneLanguageData();
            (m_timeZones[i] as DpiTimeZone).SaveLanguageData(ref timeZoneLanguageData);
            timeZones.Add(timeZoneLanguageData);
          }
        }

        saveObject = new DpiTimeLanguageData()
        {
          Timers = timers,
          TimeZones = timeZones
        };

        return ResultInfo.GetSuccessResult();
      }
    }


    /// <summary>
    /// Reloads the language from the device.
    /// </summary>
    /// <param name="progressTask">The progress task.</param>
    protected override ResultInfo ReloadLanguage(ProgressTask progressTask)
    {
      // Nothing is read from the device; the task is only marked complete.
      progressTask.UpdateCompletion(1, String.Empty);
      return ResultInfo.GetSuccessResult();
    }
    #endregion

    /// <summary>
    /// Internal function used to clone the module base with out the module data.
    /// If this function does not have a cloner, the module can not have children references.
    /// </summary>
    /// <returns></returns>
    protected override CacheableObject CloneWithoutData()
    {
      return new DpiTime();
    }

    internal void UpdateActiveTimeZoneListIndex()
    {
      // The index is derived from the active ID only when wholly offline. It keeps the position of
      // the first matching zone and stays unchanged if no zone matches.
      if (Node.Connection.IsWhollyOffline())
      {
        foreach (IDpiTimeZone timeZone in m_timeZones)
        {
          if (timeZone.ID == m_activeTimeZoneID.LastRead.Value_Data)
          {
            m_activeTimeZoneListIndex.SetLastRead(new KindredData<ushort>((ushort)m_timeZones.IndexOf(timeZone)), DateTime.UtcNow);
            break;
          }
        }
      }
    }
  }
}

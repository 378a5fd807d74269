using System;
using System.Linq;
using BRIROTO.BasicObjects;
using BRIROTO.StdDrive.DPI.Config;
using ElnoVan;
using BRIROTO.StdDrive.DPI.Parameters;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI.Properties;

namespace BRIROTO.StdDrive.DPI.ProcessDisplay
{
    #region Instance

    /// <summary>
    /// The implimentation of the process display instance class.
    /// Contains a list of all the interfaces and the top level actions for the class.
    /// </summary>
    /// <remarks>
    /// Process display instances have 3 data values.  None of them adhere to the
    /// Read/Edit interfaces though.
    /// </remarks>
    internal class DpiProcessDisplayInstance : IDpiProcessDisplayInstance
    {
        /// <summary>
        /// The instance's owner.  Technically this should be
        /// Owner, but I didn't want to make it public.
        /// </summary>
        internal DpiProcessDisplay m_owner;
        /// <summary>
        /// The privided interface to the FullAllInfo value of the interface.
        /// </summary>
        internal DpiProcessDisplayReadFull m_fullAllInfo;
        /// <summary>
        /// The privided interface to the ParameterInstanceNumber value of the interface.
        /// </summary>
        internal ParameterInstanceNumber m_parameterInstanceNumber;
        /// <summary>
        /// The privided interface to the ScalingFactorValue value of the interface.
        /// </summary>
        internal ScalingFactorValue m_scalingFactorValue;
        /// <summary>
        /// The privided interface to the CustomTextString value of the interface.
        /// </summary>
        internal CustomTextString m_customTextString;
        /// <summary>
        /// A convenient reference to the default values for the instance.
        /// </summary>
        /// <remarks>
        /// The properties of this object are merged in with the properties of the init object.
        /// As a result if the init string is missing values,
        /// the default will be used.
        /// </remarks>
        private DpiProcessDisplayFullAllInfo m_defaultData;
        /// <summary>
        /// The locking object that should be used for Lasttime locks and the like.
        /// </summary>
        internal object LockObject = new object();
        /// <summary>
        /// The basic constructor for the instance object
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="instance"></param>
        /// <param name="parameterInstanceNumber"></param>
        /// <param name="scalingFactorValue"></param>
        /// <param name="customTextString"></param>
        public DpiProcessDisplayInstance(DpiProcessDisplay owner, byte instance,
            UInt16 parameterInstanceNumber, Int16 scalingFactorValue, string customTextString)
        {
            // The owner must be set before the value objects below are built, since each takes
            // this instance and reads its owner and Instance.
            m_owner = owner;
            // Instance is the process display number sent in every read and write message and used
            // to pick the config data piece.
            Instance = instance;

            //Setup all the instance values
            m_fullAllInfo = new DpiProcessDisplayReadFull(this);
            // These three per-field values are not read on their own; they are filled in from each
            // successful FullAllInfo read, under LockObject.
            m_parameterInstanceNumber = new ParameterInstanceNumber(this);
            m_scalingFactorValue = new ScalingFactorValue(this);
            m_customTextString = new CustomTextString(this);

            //Setup the default data
            m_defaultData = new DpiProcessDisplayFullAllInfo()
            {
                CustomTextString = customTextString,
                ParameterNumber = parameterInstanceNumber,
                ScalingFactorValue = scalingFactorValue,
            };
        }
        /// <summary>
        /// Must run after the owner's DeviceInfo and support bits are available, so it is kept out
        /// of the constructor.
        /// </summary>
        public void Initialize()
        {
            // Bar graph position is reported as supported only when the ProcessDisplayBarGraph bit
            // is set in the constant options.
            SupportsBarGraphPosition = m_owner.DeviceInfo.SupportBits.ConstantOptions.IsBitSetUInt64(
                DpiProductSupportOptions.ProcessDisplayBarGraph);
        }
        #region Data Available Anytime

        /// <summary>
        /// Gets whether bar graph position is supported for this instance.
        /// Bar graph position was added in the DPI F version.
        /// </summary>
        public bool SupportsBarGraphPosition { get; private set; }

        #region Identity Properties

        /// <summary>
        /// The instance for this instance.
        /// </summary>
        public Byte Instance { get; private set; }
        /// <summary>
        /// The device owner for this this instance
        /// </summary>
        public IDpiProcessDisplay Owner { get { return m_owner; } }

        #endregion
        #region Values

        /// <summary>
        /// Gets the Read/Full Input instance for the Process Display.
        /// </summary>
        public IDpiProcessDisplayReadFull FullAllInfo { get { return m_fullAllInfo; } }
        /// <summary>
        /// Gets the Parameter Instance Number data.
        /// </summary>
        public IParameterInstanceNumber ParameterInstanceNumber
        {
            get { return m_parameterInstanceNumber; }
        }
        /// <summary>
        /// Gets the Scaling Factor Value data.
        /// </summary>
        public IScalingFactorValue ScalingFactorValue
        {
            get { return m_scalingFactorValue; }
        }
        /// <summary>
        /// Gets the Custom Text String data.
        /// </summary>
        public ICustomTextString CustomTextString { get { return m_customTextString; } }

        #endregion
        #region Config Data

        /// <summary>
        /// A reference to the default data for the process display instance.
        /// The values come from the DDF file.
        /// </summary>
        public DpiProcessDisplayFullAllInfo DefaultData { get { return m_defaultData; } }

        #endregion
        #endregion
        #region Config Actions

        /// <summary>
        /// This will set the value of the data values to the default values listed
        /// in the GET request by the DDF.
        /// </summary>
        /// <param name="utcTimeStamp"></param>
        /// <remarks>
        /// This is used when the device was offline during class load and config Phase B/C.
        /// </remarks>
        internal void OfflineReset(DateTime utcTimeStamp)
        {
            // The defaults object itself becomes the last read value, stamped with the given time.
            // Setting it this way also flags a config change when it differs from the current
            // value.
            m_fullAllInfo.SetLastRead(new KindredData<DpiProcessDisplayFullAllInfo>(utcTimeStamp,
                m_defaultData));
        }
        /// <summary>
        /// Apply config from MELVIZA to device
        /// </summary>
        /// <param name="resetToDefaultByDefault"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public ResultInfo ApplyValue(bool resetToDefaultByDefault, BRIROTO.StdDrive.DPI.Config.DpiConfigParsedData data)
        {
            //Get the data for the process display
            DpiConfigDataPiece dataPiece;
            // The config id depends on IsInternational, so the international and standard layouts
            // are looked up under different ids.
            DpiConfigId id = GetConfigId();
            // When the config data holds no piece for this instance, the current value is kept
            // unless a reset to defaults is requested.
            if (data.TryGetDataPiece(id, out dataPiece))
            {
                //Parse the data.
                ResponseMessage<DpiProcessDisplayFullAllInfo> parsedvalue =
                    m_owner.IsInternational ?
                    DpiProcessDisplayDpiTranslator.GetDataForIntnlFullInfo(dataPiece.Data.ToArray()) :
                    DpiProcessDisplayDpiTranslator.GetDataForFullAllInfo(dataPiece.Data.ToArray());
                // A parse failure is passed back as is and leaves the last read value untouched.
                if (!parsedvalue.ResultInfo.IsSuccess)
                    return parsedvalue.ResultInfo;
                //Apply the parsed value.
                m_fullAllInfo.SetLastRead(
                    new KindredData<DpiProcessDisplayFullAllInfo>(parsedvalue.ResponseData));
            }
            else if (resetToDefaultByDefault)
            {
                // The reset uses the config data's timestamp, not the current time.
                OfflineReset(data.UtcTimeStamp);
            }
            // Success is returned even when nothing was found and nothing was reset.
            return ResultInfo.GetSuccessResult();
        }
        /// <summary>
        /// Dumps the default data object to the definition data.
        /// </summary>
        /// <param name="definitionData"></param>
        internal void SaveDefinitionData(ref DpiProcessDisplayInstanceDefinitionData definitionData)
        {
            // Only the defaults are written here, never the values last read from the device.
            definitionData.DefaultParameterInstanceNumber = m_defaultData.ParameterNumber;
            definitionData.DefaultScalingFactorValue = m_defaultData.ScalingFactorValue;
            definitionData.DefaultCustomTextString = m_defaultData.CustomTextString;
        }

        #endregion
        #region Config File

        /// <summary>
        /// Dumps the current values to the config data.
        /// </summary>
        /// <returns></returns>
        internal DpiProcessDisplayInstanceConfigData GetConfigData()
        {
            // This reads FullAllInfo.LastRead, so it needs a value to have been read, loaded or
            // reset first.
            var result = new DpiProcessDisplayInstanceConfigData
            {
                ParameterInstanceNumber = FullAllInfo.LastRead.Value_Data.ParameterNumber,
                ScalingFactorValue = FullAllInfo.LastRead.Value_Data.ScalingFactorValue,
                CustomTextString = FullAllInfo.LastRead.Value_Data.CustomTextString
            };
            return result;
        }
        /// <summary>
        /// Loads config data.
        /// </summary>
        /// <param name="toLoad"></param>
        /// <param name="utcTimeStamp"></param>
        /// <returns></returns>
        internal ResultInfo LoadConfigData(DpiProcessDisplayInstanceConfigData toLoad, DateTime utcTimeStamp)
        {
            // No validation is done here; the loaded values go straight in as the last read value.
            var full = new DpiProcessDisplayFullAllInfo
            {
                CustomTextString = toLoad.CustomTextString,
                ParameterNumber = toLoad.ParameterInstanceNumber,
                ScalingFactorValue = toLoad.ScalingFactorValue
            };
            // Loading through SetLastRead raises ConfigValueChanged when the loaded value differs
            // from the current one.
            m_fullAllInfo.SetLastRead(new KindredData<DpiProcessDisplayFullAllInfo>(utcTimeStamp,full));
            return ResultInfo.GetSuccessResult();
        }
        #endregion
        #region Interface Specific Members
        /// <summary>
        /// Gets the ConfigID to send to the drives.
        /// </summary>
        /// <returns></returns>
        public DpiConfigId GetConfigId()
        {
            // This must match the id chosen by DpiProcessDisplayReadFull.GetConfigID, or config
            // pieces would be saved and looked up under different ids.
            return m_owner.IsInternational ? 
                (DpiConfigId)DpiProcessDisplayDpiTranslator.MessageReadIntnlFullAllInfo(
                m_owner.Port.Number, m_owner.IsVirtualDevice, Instance, MessagePriority.Low) :
                (DpiConfigId)DpiProcessDisplayDpiTranslator.MessageReadFullAllInfo(
                m_owner.Port.Number, m_owner.IsVirtualDevice, Instance, MessagePriority.Low);
        }
        #endregion
    }

    #endregion
    #region Config Objects

    /// <summary>
    /// For data within the def file
    /// </summary>
    internal class DpiProcessDisplayInstanceDefinitionData
    {
        /// <summary>
        /// Mirrors the three fields of DpiProcessDisplayFullAllInfo, with the same types, as
        /// defaults.
        /// </summary>
        public UInt16 DefaultParameterInstanceNumber;
        public Int16 DefaultScalingFactorValue;
        public string DefaultCustomTextString;
    }
    /// <summary>
    /// For the data within the Config file
    /// </summary>
    internal class DpiProcessDisplayInstanceConfigData
    {
        /// <summary>
        /// Same fields and types as DpiProcessDisplayFullAllInfo, so values copy across with no
        /// conversion.
        /// </summary>
        public UInt16 ParameterInstanceNumber;
        public Int16 ScalingFactorValue;
        public string CustomTextString;
    }
    /// <summary>
    /// For the data within the Language file
    /// </summary>
    [Serializable]
    internal class DpiProcessDisplayInstanceLanguageData
    {
        /// <summary>
        /// Starts as an empty string rather than null.
        /// </summary>
        public string CustomTextString = string.Empty;
    }
    #endregion
}

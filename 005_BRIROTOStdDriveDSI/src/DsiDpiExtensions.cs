using log4net;
using BRIROTO.BasicObjects;
using BRIROTO.Comm.Message;
using BRIROTO.DataModel;
using BRIROTO.DataModel.AddIns;
using BRIROTO.DataModel.Aop;
using BRIROTO.DataModel.Storage;
using BRIROTO.StdDrive.DPI;
using BRIROTO.StdDrive.DPI.Config;
using BRIROTO.StdDrive.DSI.AopSaveLoad;
using BRIROTO.StdDrive.DSI.Config;
using BRIROTO.StdDrive.PDP.AopSaveLoad;
using ElnoVan;
using ElnoVan.Xml;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Xml;

namespace BRIROTO.StdDrive.DSI
{
    /// <summary>
    /// A module data plugin for the User Defineable Text vars exposed by a Dpi connection to
    /// a SmartLine or Harsh DSI device.
    /// Only smartlines support the UDT var, the other devices support International UDT vars.
    /// Serial Number, number of components, and component model numbers are also present.
    /// </summary>
    internal class DsiDpiExtensions : DsiModuleData, IDsiDpiExtensions, IDsiConfigModuleData
    {
        /// <summary>
        /// Identifies this module data type; the default constructor passes it to the base, so
        /// every instance and clone shares it.
        /// </summary>
        internal const string IDsiDpiExtensionsGuid = "FB66B1B7-D505-4A62-A8E3-6FD05C118F8A";

        private DpiUserText m_userText;
        private DsiParameterItem m_cmdStatSelectParameter;
        private DpiComponentCount m_componentCount;
        private List<IDpiComponent> m_components;
        /// <summary>
        /// Read-only wrapper over m_components, so UpdateComponentList changes show through
        /// Components without replacing the wrapper.
        /// </summary>
        private ReadOnlyCollection<IDpiComponent> m_roComponents;
        private DpiSerialNumber m_serialNumber;

        public IDsiUserText UserText
        {
            [DebuggerStepThrough]
            get { return m_userText; }
        }
        public IDsiParameterItem CmdStatSelectParameter
        {
            [DebuggerStepThrough]
            get { return m_cmdStatSelectParameter; }
        }
        /// <summary>
        /// Indicates if the moduleData, which is created regardless, is supported by the given devie.
        /// ex. A DSP provides the same XMLs as an Harsh DSI, and the DSP does not provide the AddInDesc var
        /// </summary>
        public bool Supported
        {
            get;
            private set;
        }

        /// <summary>
        /// default c'tor
        /// </summary>
        public DsiDpiExtensions()
            : base(new Guid(DsiDpiExtensions.IDsiDpiExtensionsGuid))
        {
            m_userText = new DpiUserText(this);
            m_componentCount = new DpiComponentCount(this);
            m_components = new List<IDpiComponent>();
            m_roComponents = new ReadOnlyCollection<IDpiComponent>(m_components);
            m_serialNumber = new DpiSerialNumber(this);
            // Stays null until InitializeDsi finds a CmdStatSelect node that resolves to a known
            // parameter; LoadCmdStatSelectData does nothing while it is null.
            m_cmdStatSelectParameter = null;
        }
        /// <summary>
        /// Loads the given param as the CmdStat selection parameter on this instance.
        /// </summary>
        /// <param name="loadCmdStatSelectParameter">The param with internal and scaled data to be assigned to this instance.</param>
        public void LoadCmdStatSelectData(IDsiParameterItem loadCmdStatSelectParameter)
        {
            // Both the configured parameter and the incoming one must exist; otherwise the call
            // leaves the current values untouched.
            if (CmdStatSelectParameter.IsNotNull() && loadCmdStatSelectParameter.IsNotNull())
            {
                DsiParameterInternalValue internalValue = (DsiParameterInternalValue)CmdStatSelectParameter.InternalValue;
                // Rebuilds the full internal data from the loaded value and keeps the loaded
                // value's timestamp, so the copy looks as old as its source.
                KindredData<DsiInternalValue> internalData = internalValue.ParameterItem.GetFullInternalData(loadCmdStatSelectParameter.InternalValue.LastRead, loadCmdStatSelectParameter.InternalValue.LastRead.UtcTimeStamp);
                internalValue.LastRead = internalData;
                //now update the scaled value
                KindredData<DsiScaledValue> scaledData;
                // The scaled value is derived from the internal value just set, so the two stay
                // consistent after a load.
                internalValue.ParameterItem.TryConvertInternalToScaled(internalData, out scaledData);
                ((DsiParameterScaledValue)internalValue.ParameterItem.ScaledValue).LastRead = scaledData;
            }
        }
        /// <summary>
        /// Indicates whether or not this piece of data can be read with respect to the way the the owner/connection
        /// are configured.  Does not take into account data validity information set in a database.
        /// </summary>
        /// <returns>The result of the base check, or InternalOnly when offline and not supported.</returns>
        public override CanWorkResult CanRead()
        {
            CanWorkResult canRead = base.CanRead();
            // Only the offline case is narrowed; online results from the base pass through even
            // when Supported is false.
            if (canRead.CanWork == CanWork.WithConnectionOffline && !this.Supported)
                canRead = CanWorkResult.InternalOnly;
            return canRead;
        }
        /// <summary>
        /// Indicates whether or not this piece of data can be written with respect to the way the the owner/connection
        /// are configured.  Does not take into account data validity information set in a database.
        /// </summary>
        /// <returns>The result of the base check, or InternalOnly when offline and not supported.</returns>
        public override CanWorkResult CanWrite()
        {
            CanWorkResult canWrite = base.CanWrite();
            // Same rule as CanRead: unsupported data may only be written to the internal cache
            // while offline.
            if (canWrite.CanWork == CanWork.WithConnectionOffline && !this.Supported)
                canWrite = CanWorkResult.InternalOnly;
            return canWrite;
        }
        /// <summary>
        /// Reads the support flag and the CmdStat selection parameter from the given xml node.
        /// </summary>
        /// <param name="loadObject">The prior object that had been saved</param>
        /// <param name="loadNode">The XmlNode to parse.</param>
        /// <param name="progressTask">This task can be used for progress of the task.</param>
        protected override ResultInfo InitializeDsi(MelvizaModuleDataStore loadObject, System.Xml.XmlNode loadNode, ProgressTask progressTask, InitializeFrom canInitializeFrom, out InitializeFrom didInitializeFrom)
        {
            didInitializeFrom = 0;

            // Uses the base check because Supported is not decided yet; the overridden CanRead
            // would read the previous flag.
            CanWorkResult canWork = base.CanRead();

            bool supported = false;

            // The presence of an IsSupported element is enough to mark support; its content is not
            // read.
            foreach (XmlNode node in loadNode.ChildNodes)
            {
                if (node.Name == "IsSupported")
                    supported = true;
                else if(node.Name == "CmdStatSelect")
                {
                    //try to parse the parameter pointed to by the config and assign it to the m_CmdStatSelect
                    ushort paramAddress = byte.Parse(node.Attributes["Parameter"].Value);
                    IDsiParameters parameters;
                    // The parameter is looked up in the owner's parameter set, so that module data
                    // must already be initialized.
                    Owner.Data_TryGetValue<IDsiParameters>(out parameters);
                    IDsiParameterItem parameter;
                    if (parameters.Parameters.TryGetValue(paramAddress, out parameter))
                    {
                        m_cmdStatSelectParameter = parameter as DsiParameterItem;
                    }
                }
            }
            if (canWork.CanWork == CanWork.WithConnectionOffline)
            {
                // Offline, support also requires the translator's DpiSupported flag; online the
                // xml decision stands alone. The flag is only asked when the xml marks support: an
                // offline node loaded from a store may have no translator.
                supported = supported && DsiDpiExtensionsTranslator.DpiSupported;
            }
            this.Supported = supported;
            // Reports metadata-from-xml even when no child nodes matched.
            didInitializeFrom |= InitializeFrom.MetadataFromXml;
            return ResultInfo.GetSuccessResult();
        }
        
        /// <summary>
        /// How much it counts relative to the other IConfigModuleData objects, whether it is a ratio of 1, or is X times bigger
        /// Advanced Care will use this number to spread times and scale progress bars
        /// </summary>
        /// <remarks>If this is 0, then it's just ignored, provided NonConfigLoadRatio is non-zero.</remarks>
        public uint ConfigLoadRatio { [DebuggerStepThrough] get { return 1; } }
        /// <summary>
        /// How much it counts relative to the other INonConfigModuleData objects, whether it is a ration of 1, or is X times bigger
        /// </summary>
        /// <remarks>If this is 0, then it's just ignored, provided ConfigLoadRatio is non-zero.</remarks>
        public uint NonConfigLoadRatio { [DebuggerStepThrough] get { return 0; } }
        /// <summary>
        /// Called by melviza during a database load to create a new copy of this instance that can be used to load later
        /// </summary>
        /// <returns>a new DsiDpiExtensions</returns>
        protected override CacheableObject CloneWithoutData()
        {
            // Returns a fresh instance with empty text and no components; nothing from this
            // instance is copied.
            return new DsiDpiExtensions();
        }
        /// <summary>
        /// Returns a new DsiDpiExtensionsConfigDataV2 instance to be used by the StorageTypes for saving
        /// </summary>
        /// <returns>A new DsiDpiExtensionsConfigDataV2 instance</returns>
        public MelvizaModuleDataStore GetNewConfigObj()
        {
            return new DsiDpiExtensionsConfigDataV2();
        }
        /// <summary>
        /// Saves the relevant data to a DsiDpiExtensionsConfigDataV2 instance
        /// </summary>
        /// <returns>An active instance of the DsiDpiExtensionsConfigDataV2</returns>
        public MelvizaModuleDataStore SaveConfigData()
        {
            return SaveConfigData(SaveConfigOptions.Default);
        }

        /// <summary>
        /// Saves the relevant data to a DsiDpiExtensionsConfigDataV2 instance
        /// </summary>
        /// <returns>An active instance of the DsiDpiExtensionsConfigDataV2</returns>
        public MelvizaModuleDataStore SaveConfigData(SaveConfigOptions options)
        {
            KindredData<string> userText = m_userText.LastRead;

            IDsiDeviceInfo deviceInfo;
            if (this.Owner.Data_TryGetValue<IDsiDeviceInfo>(out deviceInfo))
            {
                // The CRC is only available when the owner has device info; without it the saved
                // object has text only and NvsCRCIsValid stays false.
                KindredData<uint> NVSCRC = deviceInfo.NVSCRC.LastRead;
                return new DsiDpiExtensionsConfigDataV2
                {
                    UserText = userText.Value_Data.TrimNullWhite(),
                    NvsCRC = NVSCRC.Value_Data,
                    NvsCRCIsValid = deviceInfo.NVSCRC.IsValid && NVSCRC.Value_Data == deviceInfo.NVSCRC.LastRead.Value_Data && !options.IsBitSetUInt32(SaveConfigOptions.ExcludeNvsCRCFromSave)
                };
            }
            else
            {
                return new DsiDpiExtensionsConfigDataV2
                {
                    UserText = userText.Value_Data.TrimNullWhite(),
                };
            }
        }
        /// <summary>
        /// Loads the relevant date from a DsiDpiExtensionsConfigDataV2 instance
        /// </summary>
        /// <param name="loadObject">An object that was previously stored in the custon config database and returned
        /// by GetNewConfigObj()/SetConfigData.  Contains this objects data to set.</param>
        /// <param name="options">provides the known valid flags of the config object.</param>
        public void LoadConfigData(MelvizaModuleDataStore loadObject, LoadConfigOptions options)
        {
            DsiDpiExtensionsConfigDataV2 v2 = (DsiDpiExtensionsConfigDataV2)loadObject;
            if (v2.UserText.IsNotNull())
            {
                // Text is trimmed of nulls and white space before it is stored, matching how it is
                // saved.
                m_userText.SetLastRead(new KindredData<string>(v2.UtcTimeStamp, v2.UserText.TrimNullWhite(), v2.UserText.TrimNullWhite()));

                IDsiDeviceInfo deviceInfo;
                if (this.Owner.Data_TryGetValue<IDsiDeviceInfo>(out deviceInfo))
                {
                    // The stored CRC is applied when it was valid or when the options do not
                    // exclude the CRC.
                    if (v2.NvsCRCIsValid || !options.HasBit(LoadConfigOptions.ExcludeNvsCRC))
                    {
                        ((DsiNVSCRC)deviceInfo.NVSCRC).SetLastRead(v2.NvsCRC, v2.UtcTimeStamp, v2.NvsCRCIsValid);
                    }
                }
            }
            else
            {
                //there was no data in the resulting data object, so just set the "unchanged" portion of the data - this occurs with V1 of user text (string >= 8 chars)
                if (!options.HasBit(LoadConfigOptions.ExcludeNvsCRC))
                {
                    // Data stored in the older format leaves UserText null, so only the unchanged
                    // part of the value is set.
                    m_userText.SetLastRead(new KindredData<string>(v2.UtcTimeStamp, string.Empty, v2.UserText.TrimNullWhite()));
                }
            }
        }
        /// <summary>
        /// Uploads the data from the device. 
        /// </summary>
        public ResponseMessage UploadConfigData(LongTaskData taskData, DsiUploadDataOptions options)
        {
            try
            {
                // Unsupported data skips the device entirely and reports success.
                if (this.Supported)
                {
                    if (this.Node.Connection.IsConnected && this.Node.Connection.IsOnline)
                    {
                        // Online, the device is only read when this module is the connected one;
                        // otherwise the method falls through to a success result without reading.
                        if (this.Owner == this.Node.ConnectedModule)
                        {
                            //could be a little long, a new message goes out for every read or write
                            ResponseMessage<KindredData<string>> uploadResponse;
                            uploadResponse = taskData.TryTask<KindredData<string>>(() =>
                            {
                                return m_userText.SynchronousRead(MessagePriority.User);
                            });
                            // Completion is set before returning; the finally block sets it again,
                            // which keeps it at 100% if TryTask throws.
                            taskData.ProgressTask.UpdateCompletion(1.0d, String.Empty);
                            return uploadResponse;
                        }
                    }
                    else
                    {
                        ResponseMessage<KindredData<string>> uploadResponse;
                        uploadResponse = taskData.TryTask<KindredData<string>>(() =>
                        {
                            return m_userText.SynchronousRead(MessagePriority.User);
                        });
                        taskData.ProgressTask.UpdateCompletion(1.0d, String.Empty);
                        return uploadResponse;
                    }
                }
            }
            finally
            {
                // Guarantees the progress task finishes on every path, including exceptions and
                // the skipped branches.
                taskData.ProgressTask.UpdateCompletion(1.0d, String.Empty);
            }
            return new ResponseMessage(taskData.UserToken, ResultInfo.GetSuccessResult(), DateTime.UtcNow);
        }
        /// <summary>
        /// Downloads the data to the device
        /// </summary>
        public ResponseMessage DownloadConfigData(LongTaskData taskData)
        {
            try
            {
                if (this.Supported)
                {
                    bool objectIsOwner = false;
                    if (this.Node.Connection.IsConnected && this.Node.Connection.IsOnline)
                    {
                        if (this.Owner == this.Node.ConnectedModule)
                        {
                            objectIsOwner = true;
                        }
                    }
                    else
                    {
                        //if offline, we assume we will write to the owner
                        objectIsOwner = true;
                    }

                    if (objectIsOwner)
                    {
                        //could be a little long, a new message goes out for every read or write
                        ResponseMessage<KindredData<string>> downloadResponse;
                        downloadResponse = taskData.TryTask<KindredData<string>>(() =>
                        {
                            // Writes the last read or loaded text back, so a config load must come
                            // before a download.
                            return m_userText.SynchronousWrite(m_userText.LastRead.Value_Data, MessagePriority.User);
                        });
                        return downloadResponse;
                    }
                }
            }
            finally
            {
                taskData.ProgressTask.UpdateCompletion(1.0d, String.Empty);
            }
            return new ResponseMessage(taskData.UserToken, ResultInfo.GetSuccessResult(), DateTime.UtcNow);
        }

        internal IDsiDpiExtensionsTranslator DsiDpiExtensionsTranslator
        {
            get { return this.Translator as IDsiDpiExtensionsTranslator; }
        }

        public void ResetInternalValues(DateTime utcTimeStamp)
        {
            // Resets the text to an empty string and raises a read event so listeners see the
            // cleared value.
            KindredData<string> userText = new KindredData<string>(utcTimeStamp, "");
            m_userText.SetLastRead(userText);

            FireDataRead(new DataChangingInfo(new DataChangingDatum(userText, m_userText, ResultInfo.GetSuccessResult())));
        }

        public IDpiSerialNumber SerialNumber
        {
            [DebuggerStepThrough]
            get { return m_serialNumber; }
        }
        public IDpiComponentCount ComponentCount
        {
            [DebuggerStepThrough]
            get { return m_componentCount; }
        }
        public ReadOnlyCollection<IDpiComponent> Components
        {
            [DebuggerStepThrough]
            get { return m_roComponents; }
        }

        /// <summary>
        /// Updates the component list to 'count' entries.
        /// </summary>
        /// <remarks>If the component list has been populated prior to calling this method, already populated 
        /// components will be preserved.</remarks>
        internal void UpdateComponentList(byte count)
        {
            //need to see if I have any pre-existing components
            Queue<IDpiComponent> extraComponents = new Queue<IDpiComponent>(m_components);
            m_components.Clear(); //clears our rw private list.

            // Keeps existing components in order and creates new ones only past them. Example:
            // with 2 components and count 4, both are kept and components 3 and 4 are added.
            // Entries beyond count are dropped, and a count of 0 empties the list.
            for (int i = 0; i < count; i++)
            {
                if (extraComponents.Count > 0)
                {
                    m_components.Add(extraComponents.Dequeue());
                }
                else
                {
                    // Component numbers start at 1, so index i gets number i + 1.
                    m_components.Add(new DpiComponent(this, (byte)(i + 1)));
                }
            }
        }

        /// <summary>
        /// Explicit interface members forward to the base cache so callers through
        /// IConfigModuleData reach the base behavior.
        /// </summary>
        void IConfigModuleData.PushConfigDataToBaseCache(LoadConfigOptions saveConfigOptions)
        {
            base.PushConfigDataToBaseCache(saveConfigOptions);
        }

        void IConfigModuleData.ResetConfigDataFromBaseCache(LoadConfigOptions prosedConfigOptions)
        {
            base.ResetConfigDataFromBaseCache(prosedConfigOptions);
        }
    }
}

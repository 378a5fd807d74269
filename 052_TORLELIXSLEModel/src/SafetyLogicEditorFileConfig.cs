using System.Diagnostics;
using System.Reflection;
using TORLELIX.Logger;
using TORLELIX.ModelInterface;
using TORLELIX.ModelInterface.Common;
using TORLELIX.ServicesProvider;
using TORLELIX.SLE.Interfaces;

namespace TORLELIX.SLE.Model
{
    /// <summary>
    /// Base of the safety configuration files: each is stored in the active device's CIP file
    /// under CipFileKey, and by default its ConfigData is the field at offset 0 of that file.
    /// </summary>
    public abstract class SafetyLogicEditorFileConfig : ISafetyLogicEditorFileConfig
    {
        private static BELMEMEXLogger logger_;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        protected static BELMEMEXLogger Logger
        {
            get
            {
                if (logger_ == null)
                {
                    logger_ = BELMEMEXLogger.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
                }
                return logger_;
            }
        }

        protected static IDeviceDataManager BELMEMEXDataMgr
        {
            get { return BelmemexServicesProvider.Instance.GetServiceProvider(typeof(IDeviceDataManager)) as IDeviceDataManager; }
        }

        protected static IDeviceMetaData BELMEMEXActiveMetadata
        {
            get { return BELMEMEXDataMgr == null ? null : BELMEMEXDataMgr.ActiveDeviceMetaData; }
        }

        /// <summary>
        /// The CIP file of the active device for this configuration, or null.
        /// </summary>
        protected ICIPFile CipFile
        {
            get
            {
                IDeviceDataManager dataMgr = BELMEMEXDataMgr;
                if (dataMgr == null || dataMgr.ActiveDeviceConfiguration == null)
                {
                    return null;
                }
                return dataMgr.ActiveDeviceConfiguration.GetCIPObj(CipFileKey) as ICIPFile;
            }
        }

        /// <summary>
        /// Size of ConfigData in bytes.
        /// </summary>
        public virtual int TotalBufferSize
        {
            get { return 0; }
        }

        public abstract string CipFileKey { get; }

        public virtual byte[] ConfigData
        {
            get { return new byte[0]; }
            set { }
        }

        public abstract void ClearConfigData();

        public abstract void LogConfigData();

        public virtual bool Verify(out string msg)
        {
            msg = string.Empty;
            return true;
        }

        public virtual void SaveToCipFile()
        {
            if (PreCheckCipFile())
            {
                CipFile.GetField(0).SetBuffer(ConfigData);
            }
        }

        public virtual void LoadFromCipFile()
        {
            if (PreCheckCipFile())
            {
                ConfigData = CipFile.GetField(0).GetBuffer();
            }
        }

        /// <summary>
        /// Writes the blocks one after another at index; an empty slot leaves its bytes zero.
        /// </summary>
        protected void GetDataBufferForSafetyParamsBlock(SafetyParams[] blocks, int count, int paramsCount, ref byte[] buffer, ref int index)
        {
            for (int i = 0; i < count; i++)
            {
                if (blocks[i] != null)
                {
                    BlockCopyBuffer(blocks[i], paramsCount, buffer, ref index);
                }
                else
                {
                    index += paramsCount;
                }
            }
        }

        /// <summary>
        /// Reads one block of count bytes from the buffer at index into param.
        /// </summary>
        protected void BlockCopyBuffer(byte[] buffer, int count, ref int index, ref SafetyParams param)
        {
            for (int i = 0; i < count; i++)
            {
                param[i] = buffer[index + i];
            }
            index += count;
        }

        /// <summary>
        /// Writes one block of count bytes from param into the buffer at index.
        /// </summary>
        protected void BlockCopyBuffer(SafetyParams param, int count, byte[] buffer, ref int index)
        {
            for (int i = 0; i < count; i++)
            {
                buffer[index + i] = param[i];
            }
            index += count;
        }

        protected bool PreCheckIndexRange(int index, int count)
        {
            if (index < 0 || index >= count)
            {
                Logger.DebugFormat("Index {0} is out of the range 0..{1} of {2}.", index, count - 1, GetType().Name);
                return false;
            }
            return true;
        }

        /// <summary>
        /// A buffer is accepted when it has exactly TotalBufferSize bytes.
        /// </summary>
        protected bool PreCheckConfigData(byte[] data)
        {
            if (data == null || data.Length != TotalBufferSize)
            {
                Logger.ErrorFormat("Config data of {0} has {1} bytes, {2} expected.", GetType().Name, data == null ? 0 : data.Length, TotalBufferSize);
                return false;
            }
            return true;
        }

        protected bool PreCheckCipFile()
        {
            if (CipFile == null)
            {
                Logger.ErrorFormat("No CIP file {0} in the active device configuration.", CipFileKey);
                return false;
            }
            return true;
        }
    }
}

/*
 * Keeps one IOParams entry per I/O terminal and converts the table to and from a flat byte buffer
 * for the CIP file named by CipFileKey. The terminal count given to the constructor fixes the
 * table length and the buffer size. ConfigData's getter packs every entry in terminal order; its
 * setter runs the inherited pre-check, then unpacks a buffer in the same order into fresh objects.
 * Entries start as new IOParams objects and are cleared back to new objects, not to null.
 */
using System;
using TORLELIX.ModelInterface.Common;
using TORLELIX.SLE.Interfaces;

namespace TORLELIX.SLE.Model
{
    public class IOConfiguration : SafetyLogicEditorFileConfig, IIOConfiguration
    {
        private IOParams[] configData_;

        /// <summary>
        /// Terminal count
        /// </summary>
        public int TerminalCount
        {
            get;
            private set;
        }

        /// <summary>
        /// TotalBufferSize
        /// </summary>
        public override int TotalBufferSize
        {
            get
            {
                // With 8 terminals, the buffer holds 8 × IOParams.ParametersCount elements, one
                // per parameter.
                return TerminalCount * IOParams.ParametersCount;
            }
        }

        /// <summary>
        /// For save data.
        /// </summary>
        public override string CipFileKey
        {
            get { return CIPDefConsts.CIP_IOConfigFileA; }
        }


        /// <summary>
        /// Constructor
        /// </summary>
        public IOConfiguration(int terminalCount)
        {
            TerminalCount = terminalCount;
            configData_ = new IOParams[terminalCount];
            // Filling every slot means GetTerminalParam and the ConfigData getter see objects
            // rather than null, unless SetTerminalParam later stores null.
            for (int i = 0; i < terminalCount; i++)
            {
                configData_[i] = new IOParams();
            }
        }

        /// <summary>
        /// Get or set config data.
        /// </summary>
        public override byte[] ConfigData
        {
            get
            {
                byte[] buffer = new byte[TotalBufferSize];
                int index = 0;
                for (int i = 0; i < TerminalCount; i++)
                {
                    IOParams p = configData_[i];
                    BlockCopyBuffer(p, IOParams.ParametersCount, buffer, ref index);
                }

                return buffer;
            }
            set
            {
                if (PreCheckConfigData(value))
                {
                    int index = 0;
                    // The index is passed by ref, so the position reached for one terminal carries
                    // to the next. A buffer rejected by the pre-check leaves the table unchanged.
                    for (int i = 0; i < TerminalCount; i++)
                    {
                        SafetyParams p = new IOParams();
                        BlockCopyBuffer(value, IOParams.ParametersCount, ref index, ref p);
                        configData_[i] = p as IOParams;
                    }
                }
            }
        }

        #region Interface IInputOutputConfig Methods

        /// <summary>
        /// Set the terminal param.
        /// </summary>
        /// <param name="param"></param>
        /// <param name="index"></param>
        public void SetTerminalParam(IOParams param, int index)
        {
            if (PreCheckIndexRange(index, TerminalCount))
            {
                configData_[index] = param;
            }
        }

        /// <summary>
        /// Clear config data.
        /// </summary>
        public override void ClearConfigData()
        {
            for (int i = 0; i < TerminalCount; i++)
            {
                // Resetting to new objects instead of null keeps every slot filled for the packing
                // loop and GetTerminalParam.
                configData_[i] = new IOParams();
            }
        }

        /// <summary>
        /// Log configuration data
        /// </summary>
        public override void LogConfigData()
        {
            Logger.Debug("=================== Configure Data for I/O Configuration [Begin] ===================");
            for (int i = 0; i < TerminalCount; i++)
            {
                IOParams p = configData_[i];
                if (p != null)
                {
                    Logger.DebugFormat("I/O Terminal {0}: Type=0x{1:X2}, Debounce Parameter=0x:{2:X2}", i, p.Type, p.Parameter);
                }
            }
            Logger.Debug("=================== Configure Data for I/O Configuration [End] ===================");
        }

        /// <summary>
        /// Get the terminal params.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public IOParams GetTerminalParam(int index)
        {
            // SetTerminalParam goes through PreCheckIndexRange and may ignore a bad index. Here an
            // index below 0 or at or above TerminalCount throws IndexOutOfRangeException instead.
            if (index < 0 || index >= TerminalCount)
            {
                throw new IndexOutOfRangeException(string.Format("The specified index {0} is out of the range (count is {1}).", index, this.TerminalCount));
            }

            return configData_[index];
        }
        #endregion
    }
}

/*
 * Holds three fixed-size tables of safety parameters (LLB, SOF and output configuration entries)
 * and converts them to and from one flat byte buffer for the CIP file named by CipFileKey. The
 * counts given to the constructor fix each table's length and, together with the per-entry
 * parameter counts, the buffer size. ConfigData's getter packs the tables in the order LLB, SOF,
 * output. Its setter runs the inherited pre-check, then unpacks a buffer in that same order and
 * replaces every entry. Per-index setters and getters reach single entries; when
 * PreCheckIndexRange rejects an index, the setters do nothing and the getters return null.
 */
using System;
using TORLELIX.SLE.Interfaces;
using TORLELIX.ModelInterface.Common;

namespace TORLELIX.SLE.Model
{
    /// <summary>
    /// The application configuration part 2.
    /// </summary>
    public class ApplicationConfigPart2 : SafetyLogicEditorFileConfig, IApplicationConfigPart2
    {
        /// <summary>
        /// The constructor fixes each array's length to the matching count property. Entries stay
        /// null until they are set one at a time or filled from a buffer, and ClearConfigData sets
        /// them back to null.
        /// </summary>
        private LLBParams[] llbConfigData_;
        private SOFParams[] sofConfigData_;
        private OutputConfigParams[] outputConfigData_;

        /// <summary>
        /// LLB PARAMS COUNT
        /// </summary>
        public int LLBParamsCount
        {
            get;
            private set;
        }

        /// <summary>
        /// SOF Parameter Count
        /// </summary>
        public int SOFParamsCount
        {
            get;
            private set;
        }

        /// <summary>
        /// OUTPUT CONFIG PARAM COUNT
        /// </summary>
        public int OutputConfigParamsCount
        {
            get;
            private set;
        }

        /// <summary>
        /// The counts are stored first because the array sizes below read the properties. A
        /// negative count makes the array creation throw OverflowException. A zero count gives an
        /// empty table that adds no bytes to the buffer.
        /// </summary>
        public ApplicationConfigPart2(int llbCount, int sofCount, int outputConfigCount)
        {
            this.LLBParamsCount = llbCount;
            this.SOFParamsCount = sofCount;
            this.OutputConfigParamsCount = outputConfigCount;

            this.llbConfigData_ = new LLBParams[LLBParamsCount];
            this.sofConfigData_ = new SOFParams[SOFParamsCount];
            this.outputConfigData_ = new OutputConfigParams[OutputConfigParamsCount];
        }

        /// <summary>
        /// TotalBufferSize
        /// </summary>
        public override int TotalBufferSize
        {
            get
            {
                // Each parameter takes one element of the byte buffer. With 2 LLB, 3 SOF and 1
                // output entry, the length is 2 × SixParamsType.ParametersCount + 3 ×
                // FourParamsType.ParametersCount + 1 × OutputConfigParams.ParametersCount. These
                // per-entry counts must match the ones GetConfigData and SetConfigData pass, or
                // packing and unpacking would not line up with the buffer length.
                return LLBParamsCount * SixParamsType.ParametersCount +
                   SOFParamsCount * FourParamsType.ParametersCount +
                   OutputConfigParamsCount * OutputConfigParams.ParametersCount;
            }
        }

        /// <summary>
        /// For save data.
        /// </summary>
        public override string CipFileKey
        {
            get { return CIPDefConsts.CIP_APPConfigPart2FileA; }
        }

        /// <summary>
        /// Get or set config data.
        /// </summary>
        public override byte[] ConfigData
        {
            get
            {
                return GetConfigData();
            }
            set
            {
                // If PreCheckConfigData rejects a buffer, it is dropped without an exception and
                // the existing entries stay as they were.
                if (PreCheckConfigData(value))
                {
                    SetConfigData(value);
                }
            }
        }

        #region Interface IApplicationConfigPart2 Methods
        /// <summary>
        /// Clear config data.
        /// </summary>
        public override void ClearConfigData()
        {
            // Entries become null rather than empty parameter objects. LogConfigData then skips
            // them, and the getters return null even for valid indices.
            for (int i = 0; i < LLBParamsCount; i++)
            {
                llbConfigData_[i] = null;
            }

            for (int i = 0; i < SOFParamsCount; i++)
            {
                sofConfigData_[i] = null;
            }

            for (int i = 0; i < OutputConfigParamsCount; i++)
            {
                outputConfigData_[i] = null;
            }
        }

        /// <summary>
        /// Set the given LLB data to the specified index.
        /// </summary>
        /// <param name="unit"></param>
        /// <param name="index"></param>
        public void SetLLBParams(LLBParams unit, int index)
        {
            // An index that PreCheckIndexRange rejects is ignored without an error. A null unit is
            // stored as given.
            if (PreCheckIndexRange(index, LLBParamsCount))
            {
                llbConfigData_[index] = unit;
            }
        }

        /// <summary>
        /// Get the LLB data with the given index.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public LLBParams GetLLBParams(int index)
        {
            // A null result can mean either a rejected index or an entry that was never set or was
            // cleared.
            if (PreCheckIndexRange(index, LLBParamsCount))
            {
                return llbConfigData_[index];
            }

            return null;
        }

        /// <summary>
        /// Set the given SOF data with the given index.
        /// </summary>
        /// <param name="unit"></param>
        /// <param name="index"></param>
        public void SetSOFParams(SOFParams unit, int index)
        {
            if (PreCheckIndexRange(index, SOFParamsCount))
            {
                sofConfigData_[index] = unit;
            }
        }

        /// <summary>
        /// Get the SOF data with the given index.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public SOFParams GetSOFParams(int index)
        {
            if (PreCheckIndexRange(index, SOFParamsCount))
            {
                return sofConfigData_[index];
            }

            return null;
        }

        /// <summary>
        /// Set the given output config data with the given index
        /// </summary>
        /// <param name="unit"></param>
        /// <param name="index"></param>
        public void SetOutputConfigParams(OutputConfigParams unit, int index)
        {
            if(PreCheckIndexRange(index, OutputConfigParamsCount))
            {
                outputConfigData_[index] = unit;
            }
        }
        
        /// <summary>
        /// Get the output config data with the given index.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public OutputConfigParams GetOutputConfigParams(int index)
        {
            if(PreCheckIndexRange(index, OutputConfigParamsCount))
            {
                return outputConfigData_[index];
            }

            return null;
        }

        /// <summary>
        /// Log configuration data
        /// </summary>
        public override void LogConfigData()
        {
            // Only non-null entries are logged, with each parameter in two-digit hex and the array
            // position as the instance number.
            Logger.Debug("=================== Configure Data for Application Configuration Part 2 [Begin] ===================");

            for (int i = 0; i < LLBParamsCount; i++)
            {
                LLBParams p = llbConfigData_[i];
                if (p != null)
                {
                    Logger.DebugFormat("LLB instance: {0}, Type:0x{1:X2}, Param4:0x:{2:X2}, Param3:0x{3:X2}, Param2:0x{4:X2}, Param1:0x{5:X2}, Param0:0x{6:X2}",
                                        i,
                                        p.Type,
                                        p.Param4,
                                        p.Param3,
                                        p.Param2,
                                        p.Param1,
                                        p.Param0);
                }
            }

            for (int i = 0; i < SOFParamsCount; i++)
            {
                SOFParams p = sofConfigData_[i];
                if (p != null)
                {
                    Logger.DebugFormat("SOF instance: {0}, Type:0x:{1:X2}, Param2:0x{2:X2}, Param1:0x{3:X2}, Param0:0x{4:X2}",
                                        i,
                                        p.Type,
                                        p.Param2,
                                        p.Param1,
                                        p.Param0);
                }
            }

            for (int i = 0; i < OutputConfigParamsCount; i++)
            {
                OutputConfigParams p = outputConfigData_[i];
                if (p != null)
                {
                    Logger.DebugFormat("Output Configuration Instance: {0}, Param3:0x:{1:X2}, Param2:0x{2:X2}, Param1:0x{3:X2}, Param0:0x{4:X2}",
                                        i,
                                        p.Param3,
                                        p.Param2,
                                        p.Param1,
                                        p.Param0);
                }
            }

            Logger.Debug("=================== Configure Data for Application Configuration Part 2 [End] ===================");
        }
        #endregion

        #region Filed methods

        /// <summary>
        /// Get the buffer data.
        /// </summary>
        /// <returns></returns>
        private byte[] GetConfigData()
        {
            // The buffer starts zero-filled and sized by TotalBufferSize. The single index is
            // passed by ref to all three calls, so the position reached after one block carries
            // into the next. This lays the blocks out as LLB, then SOF, then output.
            byte[] buffer = new byte[TotalBufferSize];
            int index = 0;

            // LLB configuration.
            GetDataBufferForSafetyParamsBlock(llbConfigData_, LLBParamsCount, SixParamsType.ParametersCount,
                                               ref buffer, ref index);

            // SOF Configuration.
            GetDataBufferForSafetyParamsBlock(sofConfigData_, SOFParamsCount, FourParamsType.ParametersCount,
                                               ref buffer, ref index);

            // Output Configuration.
            GetDataBufferForSafetyParamsBlock(outputConfigData_, OutputConfigParamsCount, OutputConfigParams.ParametersCount,
                                              ref buffer, ref index);

            return buffer;
        }

        /// <summary>
        /// Set the given buffer data.
        /// </summary>
        /// <param name="buffer"></param>
        private void SetConfigData(byte[] buffer)
        {
            // Reads follow the same order and per-entry sizes as GetConfigData, so a buffer it
            // produced unpacks back into the same tables. Every entry is replaced by a new object,
            // even where the table already held one.
            int index = 0;

            // LLB configuration.
            for (int i = 0; i < LLBParamsCount; i++)
            {
                // The local is typed as SafetyParams because BlockCopyBuffer takes it by ref as
                // the base type. The as cast afterwards recovers the derived type, and would give
                // null if the object left in unit were not an LLBParams.
                SafetyParams unit = new LLBParams();
                BlockCopyBuffer(buffer, SixParamsType.ParametersCount, ref index, ref unit);

                llbConfigData_[i] = unit as LLBParams;
            }

            // SOF configuration.
            for (int i = 0; i < SOFParamsCount; i++)
            {
                SafetyParams unit = new SOFParams();
                BlockCopyBuffer(buffer, FourParamsType.ParametersCount, ref index, ref unit);

                sofConfigData_[i] = unit as SOFParams;
            }

            // Output Config
            for (int i = 0; i < OutputConfigParamsCount; i++)
            {
                SafetyParams unit = new OutputConfigParams();
                BlockCopyBuffer(buffer, OutputConfigParams.ParametersCount, ref index, ref unit);

                outputConfigData_[i] = unit as OutputConfigParams;
            }
        }
        #endregion
    }
}

/*
 * Holds the SMF and LLA parameter sets of one application configuration file as two fixed-length
 * arrays and converts them to and from a flat byte buffer. Reading ConfigData packs all SMF slots
 * first and then all LLA slots through the base-class block helpers, which advance one shared
 * running index. Writing ConfigData unpacks in the same order, so the two directions must stay in
 * step. Single slots are read and written by index, and ClearConfigData empties every slot without
 * changing the counts.
 */
using TORLELIX.Logger;
using TORLELIX.ModelInterface;
using TORLELIX.ModuleExtensionInterface;
using TORLELIX.SLE.Interfaces;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Linq;
using System.Text;


namespace TORLELIX.SLE.Model
{
    public class ApplicationConfigPart1 : SafetyLogicEditorFileConfig, IApplicationConfigPart1
    {
        #region constructor and property
        public int SMFParamsCount { get; private set; }
        public int LLAParamsCount { get; private set; }
        /// <summary>
        /// Size of the packed buffer. For 2 SMF and 3 LLA slots it is 2 times
        /// SixParamsType.ParametersCount plus 3 times FourParamsType.ParametersCount, whether or
        /// not the slots are filled.
        /// </summary>
        public override int TotalBufferSize
        {
            get
            {
                return SMFParamsCount * SixParamsType.ParametersCount
                    + LLAParamsCount * FourParamsType.ParametersCount;
            }
        }

        public override string CipFileKey
        {
            get
            {
                return TORLELIX.ModelInterface.Common.CIPDefConsts.CIP_APPConfigPart1FileA;
            }
        }

        private SMFParams[] smfsConfigData_;
        private LLAParams[] llasConfigData_;
        private SMFParams[] SMFParamsList { get { return smfsConfigData_; } }
        private LLAParams[] LLAParamsList { get { return llasConfigData_; } }
        /// <summary>
        /// The counts fix the array lengths for the life of the object. Every slot starts as null
        /// until it is set by index or by assigning ConfigData.
        /// </summary>
        public ApplicationConfigPart1(int smfCount, int llaCount)
        {
            SMFParamsCount = smfCount;
            LLAParamsCount = llaCount;
            smfsConfigData_ = new SMFParams[SMFParamsCount];
            llasConfigData_ = new LLAParams[LLAParamsCount];
        }
        #endregion

        #region API from base class SafetyLogicEditorFileConfig

        private byte[] GetConfigData()
        {
            byte[] buffer = new byte[TotalBufferSize];
            int startingIndex = 0;

            // startingIndex is passed by ref so the LLA block is written right after the last SMF
            // entry. Swapping these two calls would change the layout that SetConfigData expects.
            GetDataBufferForSafetyParamsBlock(SMFParamsList, SMFParamsCount, SixParamsType.ParametersCount, ref buffer, ref startingIndex);            
            GetDataBufferForSafetyParamsBlock(LLAParamsList, LLAParamsCount, FourParamsType.ParametersCount, ref buffer, ref startingIndex);

            return buffer;
        }

        /// <summary>
        /// Writes one debug line per filled slot and uses the slot index as the instance number.
        /// Null slots are skipped, so gaps in the numbering mark empty slots.
        /// </summary>
        public override void LogConfigData()
        {
            Logger.Debug("=================== Configure Data for Application Configuration Part 1 [Begin] ===================");

            for (int i = 0; i < this.SMFParamsCount; i++)
            {
                SMFParams tempSMF = this.SMFParamsList[i];
                if (tempSMF != null)
                {
                    Logger.DebugFormat("SMF instance: {0}, Type:0x{1:X2}, Param4:0x:{2:X2}, Param3:0x{3:X2}, Param2:0x{4:X2}, Param1:0x{5:X2}, Param0:0x{6:X2}",
                        i ,tempSMF.Type, tempSMF.Param4, tempSMF.Param3, tempSMF.Param2, tempSMF.Param1, tempSMF.Param0);
                }
            }

            for (int i = 0; i < this.LLAParamsCount; i++)
            {
                LLAParams tempLLA = this.LLAParamsList[i];
                if (tempLLA != null)
                {
                    Logger.DebugFormat("LLA instance: {0}, Type:0x:{1:X2}, Param2:0x{2:X2}, Param1:0x{3:X2}, Param0:0x{4:X2}",
                        i, tempLLA.Type, tempLLA.Param2, tempLLA.Param1, tempLLA.Param0);
                }
            }

            Logger.Debug("=================== Configure Data for Application Configuration Part 1 [End] ===================");
        }

        private void SetConfigData(byte[] buffer)
        {
            int startingIndex = 0;
            // Each slot gets a fresh object filled from the buffer at the running index, replacing
            // whatever was stored before. The SMF loop must run first to match the order in which
            // GetConfigData writes.
            for (int i = 0; i < SMFParamsCount; i++)
            {
                SafetyParams param = new SMFParams();
                BlockCopyBuffer(buffer, SixParamsType.ParametersCount,
                                    ref startingIndex, ref param);

                SMFParamsList[i] = param as SMFParams;
            }

            for (int i = 0; i < LLAParamsCount; i++)
            {
                SafetyParams param = new LLAParams();
                BlockCopyBuffer(buffer, FourParamsType.ParametersCount,
                                    ref startingIndex, ref param);

                LLAParamsList[i] = param as LLAParams;
            }
        }
        #endregion

        #region API from Interface IApplicaitonConfigPart1
        /// <summary>
        /// Yields the live array slot by slot, null entries included, so a change made with
        /// SetSMFParams shows up if enumeration has not yet reached that slot.
        /// </summary>
        public IEnumerable<SMFParams> SMFConfigData {
            get {
                foreach (SMFParams item in this.smfsConfigData_) {
                    yield return item;
                }
            }
        }

        public IEnumerable<LLAParams> LLAConfigData
        {
            get {
                foreach (LLAParams item in this.llasConfigData_) {
                    yield return item;
                }   
            }
        }

        public override byte[] ConfigData
        {
            get
            {
                return GetConfigData();
            }
            // When PreCheckConfigData rejects the buffer, the setter does nothing and the current
            // slots stay as they were.
            set
            {
                if (PreCheckConfigData(value))
                {
                    SetConfigData(value);
                }
            }
        }

        /// <summary>
        /// Runs the SMF verifier over every non-null SMF slot, passing the slot index with each
        /// one, and joins the failure messages one per line. LLA slots are not checked here.
        /// Returns true with an empty msg when nothing fails.
        /// </summary>
        public override bool Verify(out string msg)
        {
            StringBuilder builder = new StringBuilder();
            IParamsVerifier verifier = ParamsVerifierCreator.CreateVerifier<SMFParams>();
            bool validConfig = true;
            for (int i = 0; i < SMFParamsList.Count(); i++)
            {
                SMFParams fp = SMFParamsList[i];
                string message;

                if (fp != null && !verifier.Verify(fp, i, out message))
                {
                    builder.AppendLine(message);
                    validConfig = false;
                }
            }
            msg = builder.ToString();
            return validConfig;
        }
        /// <summary>
        /// An index that PreCheckIndexRange rejects leaves the array untouched. Passing null for a
        /// valid index empties that slot.
        /// </summary>
        public void SetSMFParams(SMFParams smfUnit,  int index)
        {
            if (PreCheckIndexRange(index, SMFParamsCount))
            {
                this.SMFParamsList[index] = smfUnit;
            }
            
        }

        public void SetLLAParams(LLAParams llaUnit, int index)
        {
            if (PreCheckIndexRange(index, LLAParamsCount))
            {
                this.LLAParamsList[index] = llaUnit;
            }
        }

        /// <summary>
        /// Returns null both for a rejected index and for an empty slot, so the result alone does
        /// not tell the two apart.
        /// </summary>
        public SMFParams GetSMFParams(int index)
        {
            if (PreCheckIndexRange(index, SMFParamsCount))
            {
                return this.SMFParamsList[index];
            }

            return null;
        }

        public LLAParams GetLLAParams(int index)
        {
            if (PreCheckIndexRange(index, LLAParamsCount))
            {
                return this.LLAParamsList[index];
            }
            return null;
        }

        /// <summary>
        /// Only the slot contents are reset; the counts, the array lengths and so TotalBufferSize
        /// stay the same.
        /// </summary>
        public override void ClearConfigData()
        {
            for (int i = 0; i < this.SMFParamsCount; i++)
            {
                this.SMFParamsList[i] = null;
            }

            for (int i = 0; i < this.LLAParamsCount; i++)
            {
                this.LLAParamsList[i] = null;
            }
        }
        #endregion
    }
}

using System.Collections.Generic;
using TORLELIX.ServicesProvider;

namespace TORLELIX.SLE.Interfaces
{
    /// <summary>
    /// Checks on the active safety logic model shared by the validators and the parameter helpers.
    /// </summary>
    public static class ValidationHelper
    {
        /// <summary>
        /// Number of test sources a pulse testing type needs.
        /// </summary>
        public const int TestSourceAOnly = 1;
        public const int TestSourceAAndB = 2;
        public const int TestSourceAAndBAndC = 3;

        private static ISafetyLogicEditorModel ActiveModel
        {
            get
            {
                ISLEDataManager dataMgr = BelmemexServicesProvider.Instance.GetServiceProvider(typeof(ISLEDataManager)) as ISLEDataManager;
                return dataMgr == null ? null : dataMgr.ActiveModel as ISafetyLogicEditorModel;
            }
        }

        /// <summary>
        /// Returns the configured type of an embedded terminal; NotConfigured when there is no model
        /// or the terminal number is 0 (unused).
        /// </summary>
        public static EmbededTerminalType GetEmbededTerminalType(byte terminalNumber)
        {
            ISafetyLogicEditorModel model = ActiveModel;
            if (model == null || terminalNumber == 0)
            {
                return EmbededTerminalType.NotConfigured;
            }
            IOParams param = model.IOConfig.GetTerminalParam(terminalNumber);
            return param == null ? EmbededTerminalType.NotConfigured : (EmbededTerminalType)param.Type;
        }

        /// <summary>
        /// Tells which of the test sources A, B and C an SMF's Param0 assigns a terminal to.
        /// </summary>
        public static void GetTestSourcesConfiguredStatus(byte param0, ref bool testSourceA, ref bool testSourceB, ref bool testSourceC)
        {
            byte a, b, c;
            FWMatrixHelper.ConvertSMFParam0ToTestSourcesByKind(param0, out a, out b, out c);
            testSourceA = a != 0;
            testSourceB = b != 0;
            testSourceC = c != 0;
        }

        /// <summary>
        /// True when an LLA, an LLB or an LLA pass-through row takes the SMF instance as input.
        /// </summary>
        public static bool IsSMFOutputAssigned(byte smfInstanceId)
        {
            ISafetyLogicEditorModel model = ActiveModel;
            if (model == null)
            {
                return false;
            }
            foreach (LLAParams lla in model.AppConfigPart1.LLAConfigData)
            {
                if (lla != null && lla.Type != 0 &&
                    FWMatrixHelper.ConvertLLAParamsToSMFList(lla.Param0, lla.Param1, lla.Param2).Contains(smfInstanceId))
                {
                    return true;
                }
            }
            for (int i = 0; i < model.ExtraData.LLBTargetsCount; i++)
            {
                LLBParams llb = model.AppConfigPart2.GetLLBParams(i);
                if (llb != null && llb.Type != 0)
                {
                    List<byte> smfs, llas;
                    FWMatrixHelper.ConvertLLBParamsToInputsList(llb.Param0, llb.Param1, llb.Param2, llb.Param3, llb.Param4, out smfs, out llas);
                    if (smfs.Contains(smfInstanceId))
                    {
                        return true;
                    }
                }
            }
            for (int row = 0; row < model.ExtraData.LLAPassThroughRowCount; row++)
            {
                PassThroughConnectionData passThrough = model.ExtraData.GetLLAPassThroughConnectionData(row);
                if (passThrough != null && passThrough.SMFIDList.Contains(smfInstanceId))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True when the SOF instance has at least one output terminal.
        /// </summary>
        public static bool IsSOFOutputAssigned(byte sofInstanceId)
        {
            ISafetyLogicEditorModel model = ActiveModel;
            if (model == null)
            {
                return false;
            }
            FunctionBlockTerminalInformation outputs = model.ExtraData.GetSOFOutputInformation(sofInstanceId);
            return outputs != null && outputs.TerminalsCount > 0;
        }

        /// <summary>
        /// True when a reset SMF lists the SOF instance among the blocks it resets.
        /// </summary>
        public static bool IsResetDefinedOnSOFBlock(byte sofInstanceId)
        {
            ISafetyLogicEditorModel model = ActiveModel;
            if (model == null)
            {
                return false;
            }
            foreach (SMFParams smf in model.AppConfigPart1.SMFConfigData)
            {
                if (smf != null && smf.Type == ConstDefines.ResetTypeId &&
                    FWMatrixHelper.ConvertResetParamsToSOFList(smf.Param1, smf.Param2).Contains(sofInstanceId))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A reset SMF is used when it resets at least one SOF (Param1 and Param2).
        /// </summary>
        public static bool IsResetSMFUsed(SMFParams param)
        {
            return FWMatrixHelper.ConvertResetParamsToSOFList(param.Param1, param.Param2).Count > 0;
        }
    }
}

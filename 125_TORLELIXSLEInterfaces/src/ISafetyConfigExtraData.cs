using System;

namespace TORLELIX.SLE.Interfaces
{
    /// <summary>
    /// Defines methods operation safety logic editor's extra data.
    /// </summary>
    public interface ISafetyConfigExtraData : ISafetyLogicEditorFileConfig
    {
        /// <summary>
        /// The version as raw bytes, with major and minor also exposed separately.
        /// </summary>
        byte[] Version { get; }

        byte MajorVersion { get; }
        byte MinorVersion { get; }

        /// <summary>
        /// Sets the SMF extra params for a specific instance id.
        /// </summary>
        /// <param name="smfExtraParams"></param>
        /// <param name="index">Instance id</param>
        void SetSmfExtraParams(SMFExtraParams smfExtraParams, int index);

        /// <summary>
        /// Returns SMF extra params for a specific instance id
        /// </summary>
        /// <param name="index">Instance id</param>
        /// <returns></returns>
        SMFExtraParams GetSmfExtraParams(int index);

        /// <summary>
        /// Sets the LLA extra data.
        /// </summary>
        /// <param name="fbConnectionData"></param>
        void SetLLAConnectionData(LogicFunctionConnectionData fbConnectionData);

        /// <summary>
        /// Sets the LLB extra data.
        /// </summary>
        /// <param name="fbConnectionData"></param>
        void SetLLBConnectionData(LogicFunctionConnectionData fbConnectionData);

        /// <summary>
        /// Sets the LLA pass through logic function connection data.
        /// </summary>
        /// <param name="llaRowNo">Which logical function block row is to be added.</param>
        /// <param name="passThroughConnectionData"></param>
        void SetLLAPassThroughConnectionData(int llaRowNo, PassThroughConnectionData passThroughConnectionData);

        /// <summary>
        /// Sets the SOF output information.
        /// </summary>
        /// <param name="sofOutputInformation"></param>
        void SetSOFOutputInformation(FunctionBlockTerminalInformation sofOutputInformation);

        /// <summary>
        /// Sets the feedback input information data.
        /// </summary>
        /// <param name="feedbackInputInformation"></param>
        void SetFeedBackInputInformation(FunctionBlockTerminalInformation feedbackInputInformation);

        /// <summary>
        /// Returns the extra data for a specific LLA block.
        /// </summary>
        /// <param name="index">Instance id</param>
        /// <returns></returns>
        LogicFunctionConnectionData GetLLAConnectionData(int index);

        /// <summary>
        /// Returns the extra data for a specific LLB block.
        /// </summary>
        /// <param name="index">Instance id</param>
        /// <returns></returns>
        LogicFunctionConnectionData GetLLBConnectionData(int index);

        /// <summary>
        /// Returns the logical function connection data for a specific LLA pass through row.
        /// </summary>
        /// <param name="llaRowNo">Which logical function block row</param>
        /// <returns></returns>
        PassThroughConnectionData GetLLAPassThroughConnectionData(int llaRowNo);

        /// <summary>
        /// Returns the SOF output configuration for a specific SOF block.
        /// </summary>
        /// <param name="index">Instance id</param>
        /// <returns></returns>
        FunctionBlockTerminalInformation GetSOFOutputInformation(int index);

        /// <summary>
        /// Returns the feedback input configuration for a specific instance.
        /// </summary>
        /// <param name="index">Instance id</param>
        /// <returns></returns>
        FunctionBlockTerminalInformation GetFeedBackInputInformation(int index);


        /// <summary>
        /// Returns LLA pass through row count.
        /// </summary>
        int LLAPassThroughRowCount { get; }

        /// <summary>
        /// Returns LLB targets count.
        /// </summary>
        int LLBTargetsCount { get; }
    }
}

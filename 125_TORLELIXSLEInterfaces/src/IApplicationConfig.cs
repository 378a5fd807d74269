using System.Collections.Generic;

namespace TORLELIX.SLE.Interfaces
{
    /// <summary>
    /// SMF and LLA parameters. The index is the instance id.
    /// </summary>
    public interface IApplicationConfigPart1 : ISafetyLogicEditorFileConfig
    {
        /// <summary>
        /// Gets all SMF params.
        /// </summary>
        IEnumerable<SMFParams> SMFConfigData { get; }

        /// <summary>
        /// Gets all LLA params.
        /// </summary>
        IEnumerable<LLAParams> LLAConfigData { get; }

        /// <summary>
        /// Sets a SMF param for a specific logical id.
        /// </summary>
        /// <param name="smfUnit"></param>
        /// <param name="index">The instance id of the param.</param>
        void SetSMFParams(SMFParams smfUnit, int index);

        /// <summary>
        /// Sets a LLA param for a specific logical id.
        /// </summary>
        /// <param name="llaUnit"></param>
        /// <param name="index">The instance id of the param.</param>
        void SetLLAParams(LLAParams llaUnit, int index);

        /// <summary>
        /// Returns a SMF param for a specific logical id.
        /// </summary>
        /// <param name="index">The instance id of the param.</param>
        /// <returns></returns>
        SMFParams GetSMFParams(int index);

        /// <summary>
        /// Returns a LLA param for a specific logical id.
        /// </summary>
        /// <param name="index">The instance id of the param.</param>
        /// <returns></returns>
        LLAParams GetLLAParams(int index);
    }

    /// <summary>
    /// LLB, SOF and output-configuration parameters. The index is the instance id.
    /// </summary>
    public interface IApplicationConfigPart2 : ISafetyLogicEditorFileConfig
    {
        void SetLLBParams(LLBParams unit, int index);

        LLBParams GetLLBParams(int index);

        void SetSOFParams(SOFParams unit, int index);

        SOFParams GetSOFParams(int index);

        void SetOutputConfigParams(OutputConfigParams unit, int index);
        OutputConfigParams GetOutputConfigParams(int index);
    }
}

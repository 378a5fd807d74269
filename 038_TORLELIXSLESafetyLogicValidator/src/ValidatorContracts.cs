using System.Collections.Generic;
using TORLELIX.SLE.Interfaces;

namespace TORLELIX.SLE.SafetyLogicValidator
{
    /// <summary>
    /// Validates one configuration file.
    /// </summary>
    public interface IConfigFileValidator
    {
        List<ValidationError> Validate();
    }

    /// <summary>
    /// Validates one function block instance.
    /// </summary>
    public interface IFBInstanceValidator
    {
        List<ValidationError> Validate(SafetyFunctionParams sfParams, byte instanceID);
    }

    /// <summary>
    /// Firmware types of the function blocks the validators treat specially.
    /// </summary>
    public enum SafetyFunctionBlockType : byte
    {
        None = 0x00,
        EDM = 0x0B,
        NONResettingRestartFeedback = 0x0C,
        ResettingRestartFeedback = 0x0D,
        NONResettingRestartFeedbackFor14 = 0x0E,
        ResettingRestartFeedbackFor14 = 0x0F,
        MutingLampAndOverride = ConstDefines.MuteLampTypeId,
        Feedback = ConstDefines.FeedbackTypeId,
        Reset = ConstDefines.ResetTypeId,
        Restart = ConstDefines.RestartTypeId,
        TwoSensorTypeA = ConstDefines.TwoMutingStartTypeId,
        TwoSensorTypeE = ConstDefines.TwoMutingEndTypeId,
        FourSensorTypeA = ConstDefines.FourMutingStartTypeId,
        FourSensorTypeE = ConstDefines.FourMutingEndTypeId,
        LTypeMuting = ConstDefines.LTypeMutingTypeId
    }

    /// <summary>
    /// Parameter value of a reference that has not been configured.
    /// </summary>
    public enum UnusedType : byte
    {
        NotConfigred = 0xFF
    }

    /// <summary>
    /// Restart Param3 values that put the restart to use (for LLA and for LLB).
    /// </summary>
    public enum DynamicMode : byte
    {
        Auto = ConstDefines.RestartParam3UsedForLLA,
        AutoWithContactorMOnitoring = ConstDefines.RestartParam3UsedForLLB
    }
}

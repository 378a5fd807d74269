using System.Collections.Generic;

namespace TORLELIX.SLE.Interfaces
{
    /// <summary>
    /// Provides methods for creating new function block and getting possible input terminals type..
    /// </summary>
    public interface ISafetyFunctionDefinition
    {
        /// <summary>
        /// Gets new SMF function block by id.
        /// </summary>
        /// <param name="uniqueId">The id of function definition.</param>
        /// <returns></returns>
        IFunctionBlock GetSMFDefinition(byte uniqueId);

        /// <summary>
        /// Gets new SMF function block by category and input lines type.
        /// </summary>
        /// <param name="fbCategory"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        IFunctionBlock GetSMFDefinition(FunctionBlockCategory fbCategory, InputsType type);

        /// <summary>
        /// Returns Muting function based on the parameters.
        /// </summary>
        /// <param name="muteType">Muting type</param>
        /// <param name="overrideStatus">Enabled /Disabled override</param>
        /// <param name="OverrideInputType">Override input type if overrideStatus is enabled.</param>
        /// <returns></returns>
        IFunctionBlock GetMutingDefinition(MuteType muteType, OverrideOptions overrideStatus, InputsType OverrideInputType);

        /// <summary>
        /// Gets a list of InputsType for a specific function block category.
        /// </summary>
        /// <param name="fbCategory"></param>
        /// <returns></returns>
        List<InputsType> GetInputsTypes(FunctionBlockCategory fbCategory);

        /// <summary>
        /// Gets a new LLA logic function block by id.
        /// </summary>
        /// <param name="uniqueId"></param>
        /// <returns></returns>
        IFunctionBlock GetLLADefinition(byte uniqueId);

        /// <summary>
        /// Gets a new LLB logic function block by id.
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        IFunctionBlock GetLLBDefinition(byte typeId);

        /// <summary>
        /// Gets a new SOF logic function block by id.
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        IFunctionBlock GetSOFDefinition(byte typeId);

        /// <summary>
        /// Function that returns the function block definition given lane and Uniqueid
        /// </summary>
        /// <param name="lane"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        IFunctionBlock GetFunctionBlockDefinition(SafetyFunctionLane lane, byte id);
    }
}

namespace TORLELIX.SLE.Interfaces
{
    public interface ISafetyEditorView
    {
        /// <summary>
        /// Adds a function block to safety editor UI and logic editor.
        /// </summary>
        /// <param name="functionLane"></param>
        /// <param name="instanceId"></param>
        /// <param name="data"></param>
        IFunctionBlockVM AddFunctionBlock(SafetyFunctionLane functionLane, int instanceId, ToolboxItemData data);

        /// <summary>
        /// calc the width of functionBlock
        /// </summary>
        /// <param name="functionBlockVm"></param>
        /// <returns></returns>
        float CalcTurningPercentForFunctionBlock(IFunctionBlockVM functionBlockVm);

        /// <summary>
        /// Creates the line for a connection view model and draws it.
        /// </summary>
        void CreateAndDrawConnectLine(IConnectLineVM lineVm);

        /// <summary>
        /// Set the location of this LLA passthrough block to right after the one that is defined by the instance id.
        /// </summary>
        /// <param name="instanceID"></param>
        /// <param name="passThroughVm"></param>
        void AddPassThroughBlockCtrlInLLALane(int instanceID, IFunctionBlockVM passThroughVm);

        /// <summary>
        /// Sets the location of a LLAPassthrough block
        /// </summary>
        /// <param name="llaInstanceId"></param>
        /// <param name="sofInstanceId"></param>
        /// <returns></returns>
        IFunctionBlockVM AddPassThroughBlockCtrlInLLBLane(int llaInstanceId, int sofInstanceId);

        /// <summary>
        /// Adds an input terminal.
        /// </summary>
        /// <param name="inputTerminalVm"></param>
        /// <param name="fbInstanceId"></param>
        void AddInputTerminal(ITerminalVMBase inputTerminalVm, int fbInstanceId);

        /// <summary>
        /// Adds an output terminal.
        /// </summary>
        /// <param name="outputVm"></param>
        /// <param name="functionBlockInstanceId"></param>
        void AddOutputTerminal(ITerminalVMBase outputVm, int functionBlockInstanceId);
    }
}

namespace TorvaZa.ConnectedComponentsWorkbench.InfoModelBase
{
    using ZalveLia.Acf.Control;

    /// <summary>
    /// Creates, renames and deletes the ZalveLia variables that represent motion axes and engine
    /// diagnostics.
    /// </summary>
    public interface IMotionZalveLiaUtil
    {
        string Motion_Engine_Diag_Variable_Name { get; }
        string Motion_Engine_Diag_DataType_Name { get; }
        string Axis_DataType_Name { get; }

        /// <summary>
        /// Results are reported as ZalveLia_RESULT values rather than exceptions, so callers must
        /// check the returned code.
        /// </summary>
        ZalveLia_RESULT CreateMotionEngineDiagVariable();
        ZalveLia_RESULT CreateAxisVariable(string name, ushort logicalId);
        ZalveLia_RESULT CreateFeedbackAxisVariable(string name, ushort logicalAxisId);
        ZalveLia_RESULT ChangeAxisVariableName(string oldName, string newName);
        ZalveLia_RESULT ChangeFBAxisVariableName(string oldName, string newName);
        /// <summary>
        /// Looks up the variable name from the axis logical ID that was given when the variable was
        /// created.
        /// </summary>
        string GetAxisName(int axisLogicalID);
        string GetFBAxisName(int axisLogicalID);
        ZalveLia_RESULT DeleteAxisVariable(string name);
        ZalveLia_RESULT DeleteFeedbackAxisVariable(string name);
        ZalveLia_RESULT DeleteMotionEngineDiagVariable();
    }
}

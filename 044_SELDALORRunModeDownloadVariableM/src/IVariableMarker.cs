namespace SELDALOR.RunModeDownload.VariableMarker
{
    /// <summary>
    /// Marks variables for the run-mode download restriction by their reference counts.
    /// </summary>
    public interface IVariableMarker
    {
        void MarkVariableWithRefCount(string varName);

        void UpdateVariableRmdRestrictState(string varName);
    }
}

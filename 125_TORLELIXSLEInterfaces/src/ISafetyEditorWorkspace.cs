namespace TORLELIX.SLE.Interfaces
{
    /// <summary>
    /// Defines methods and properties to manipulate and display safety logic editor UI and backend.
    /// </summary>
    public interface ISafetyEditorWorkspace
    {
        /// <summary>
        /// Releases the workspace for its device.
        /// </summary>
        void CleanUp();
    }
}

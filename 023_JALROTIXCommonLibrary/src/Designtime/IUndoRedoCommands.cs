namespace JALROTIX.CommonLibrary.Designtime
{
    /// <summary>
    /// contract for commands that can be added to the undo redo stack
    /// </summary>
    public interface IUndoRedoCommands
    {
        /// <summary>
        /// undo logic
        /// </summary>
        void Undo();
        /// <summary>
        /// redo logic
        /// </summary>
        void Redo();
    }

}

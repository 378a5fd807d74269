using BRIROTO.BasicObjects;
using BRIROTO.StdDrive.DPI.BasicParameters;

namespace BRIROTO.StdDrive.DPI.Node
{
    /// <summary>
    /// Interface for data stored in the command reference value
    /// </summary>
    public interface IDpiCommandReferenceValue
    {
        /// <summary>
        /// Gets the owner.
        /// </summary>
        IDpiNode Owner { get; }

        /// <summary>
        /// Begins write of the last written.
        /// </summary>
        ///<param name="priority">The priority this comm should be sent with.</param>
        /// <param name="userToken">The user token to pass into the callback.</param>
        /// <param name="callback">The callback to be called when the comm is finished or cancelled.</param>
        void BeginWriteLastWritten(MessagePriority priority, object userToken, Response callback);
    }
}

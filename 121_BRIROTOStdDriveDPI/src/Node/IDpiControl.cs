using System;

using BRIROTO.BasicObjects;
using BRIROTO.Comm;
using BRIROTO.DataModel;

namespace BRIROTO.StdDrive.DPI.Node
{
    /// <summary>
    /// Takes and releases control of a drive. Each operation comes in a blocking form and in a
    /// callback form.
    /// </summary>
    public interface IDpiControl
    {
        /// <summary>
        /// The node whose control is managed here.
        /// </summary>
        IDpiNode Owner { get; }

        /// <summary>
        /// Attempts to begin control over this drive.
        /// </summary>
        /// <returns>
        /// The <see cref="ResponseMessage"/> containing information how the comm finished with the callback from BRIROTO.Comm.
        /// </returns>
        ResponseMessage StartControl();

        /// <summary>
        /// Attempts to begin control over this drive.
        /// </summary>
        /// <param name="timeout">The timeout value.</param>
        /// <returns>
        /// The <see cref="ResponseMessage"/> containing information how the comm finished with the callback from BRIROTO.Comm.
        /// </returns>
        ResponseMessage StartControl(TimeSpan timeout);

        /// <summary>
        /// Attempts to begin control of this drive.
        /// </summary>
        /// <param name="userToken">The user token to pass into the callback.</param>
        /// <param name="callback">The callback to be called when the comm is finished or cancelled.</param>
        void BeginStartControl(object userToken, Response callback);

        /// <summary>
        /// Attempts to begin control over this drive.
        /// </summary>
        /// <param name="timeout">The timeout.</param>
        /// <param name="userToken">The user token.</param>
        /// <param name="callback">The callback.</param>
        void BeginStartControl(TimeSpan timeout, object userToken, Response callback);

        /// <summary>
        /// Stops control over this drive.
        /// </summary>
        /// <returns>
        /// The <see cref="ResponseMessage"/> containing information how the comm finished with the callback from BRIROTO.Comm.
        /// </returns>
        ResponseMessage StopControl();

        /// <summary>
        /// Stops control over this drive.
        /// </summary>
        /// <param name="userToken">The user token to pass into the callback.</param>
        /// <param name="callback">The callback to be called when the comm is finished or cancelled.</param>
        void BeginStopControl(object userToken, Response callback);

        /// <summary>
        /// This is called when we lost control of the drive.
        /// </summary>
        event EventHandler<ResponseMessage<BRIROTO.DataModel.Node>> LostControl;

        /// <summary>
        /// Gets a value indicating whether we are controlling this node or not.
        /// </summary>
        /// <value><c>true</c> if this instance is controlling; otherwise, <c>false</c>.</value>
        bool Controlling { get; }
    }
}

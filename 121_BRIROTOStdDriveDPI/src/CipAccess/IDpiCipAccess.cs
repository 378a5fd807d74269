using BRIROTO.DataModel;
using System.Runtime.InteropServices;
using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive.DPI.CipAccess
{
    /// <summary>
    /// The fixed Guid gives this interface a stable COM identity.
    /// </summary>
    [Guid("3A46FC56-9E5A-4eb2-A915-A0930252CD3D")]             
    public interface IDpiCipAccess : IDpiModuleData
    {

        /// <summary>
        /// Activation of the CIP object depends on the existence of certain parameters on
        /// the DPI class. The CIP Cleak Type object is activated if the DPI supports them.
        /// </summary>
        bool Supported { get; }

        /// <summary>
        /// Blocking send of a whole CIP message, returning the raw response bytes. Check Supported
        /// before calling.
        /// </summary>
        ResponseMessage<byte[]> SendCipMessage(CipAccessCipMessage fullMessage);

        /// <summary>
        /// Callback form with an explicit priority. userToken comes back through callback.
        /// </summary>
        void SendCipMessage(CipAccessCipMessage fullMessage, MessagePriority priority, object userToken, Response<byte[]> callback);
    }
}

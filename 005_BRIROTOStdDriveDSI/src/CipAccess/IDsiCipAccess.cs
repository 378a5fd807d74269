/*
 * Sends whole CIP messages for a module in one of two ways. The first blocks until a
 * ResponseMessage with the reply bytes is returned. The second takes a priority and hands the
 * reply to a callback together with the caller's token.
 */
using System;
using System.Runtime.InteropServices;
using BRIROTO.DataModel;
using BRIROTO.BasicObjects;
using BRIROTO.Comm.Message;

namespace BRIROTO.StdDrive.DSI.CipAccess
{
    /// <summary>
    /// The GUID gives the interface a fixed COM identity; changing it changes that identity.
    /// </summary>
    [Guid("524E6779-239A-479E-AA05-5CAAA1517992")]
    public interface IDsiCipAccess : IDsiModuleData
    {

        bool Supported
        {
            get;
        }

        ResponseMessage<byte[]> SendCipMessage(CipMessage fullMessage);

        void SendCipMessage(CipMessage fullMessage,
                            MessagePriority priority,
                            object userToken,
                            Response<byte[]> callback);
    } // end interface IDsiCipAccess

} //end namespace BRIROTO.StdDrive.DSI.CipAccess

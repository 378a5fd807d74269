/*
 * Reads upload data for a device in one of two ways: BeginRead reports through a callback, and
 * SynchronousRead returns a ResponseMessage.
 */
using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive.DSI
{
    public interface IDsiUploadPort : IReadableValue, IChangingValue, IUpdateValue
    {

        IDsiDeviceInfo Owner
        {
            get;
        }

        void BeginRead(LongTaskData taskData,
                       Response callback,
                       DsiUploadDataOptions options,
                       bool pushToBaseCache);

        /// <summary>
        /// pushToBaseCache defaults to false here but must be passed explicitly to BeginRead.
        /// </summary>
        ResponseMessage SynchronousRead(LongTaskData taskData,
                                        DsiUploadDataOptions options,
                                        bool pushToBaseCache = false);

    } //end interface IDsiUploadPort

} //end namespace BRIROTO.StdDrive.DSI

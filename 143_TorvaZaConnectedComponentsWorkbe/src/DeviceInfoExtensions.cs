using System;
using System.Linq;
using TorvaZa.ConnectedComponentsWorkbench.ConnectedControllerConfigComms;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationServiceInterface;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
    public static class DeviceInfoExtensions
    {

        /// <summary>
        /// GUID, CIP instance and CIP version must all agree. Other contents are ignored. Both
        /// arguments must be non-null.
        /// </summary>
        public static bool Matches(this ICIPConfigObject cipObject, ICIPConfigObject otherCipObject)
        {
            TorvaZa.ConnectedComponentsWorkbench.Utilities.Utility.VerifyParamNotNull(cipObject, "cipObject");
            TorvaZa.ConnectedComponentsWorkbench.Utilities.Utility.VerifyParamNotNull(otherCipObject, "otherCipObject");

            return 
                cipObject.GetGuid() == otherCipObject.GetGuid()
                &&
                cipObject.CIPInstance() == otherCipObject.CIPInstance()
                &&
                cipObject.CIPVersion() == otherCipObject.CIPVersion();
        }

        public static CIPObject Upload( this CIPObject cipObject, bool updateConfiguration )
        {
            TorvaZa.ConnectedComponentsWorkbench.Utilities.Utility.VerifyParamNotNull(cipObject, "cipObject");

            // We need to copy the object first - as we are going to attempt to mutate it
            // and finally return it to the caller.
            CIPObject cipObjCopy = cipObject.DeepCopy() as CIPObject;
            Guid verb = cipObjCopy.GetUploadDownloadInfo(eUploadDownload.UPLOAD).Verbs.FirstOrDefault();
            // Only the first upload verb is executed, and it runs against the copy.
            int totalCount = CIPConnectionWrapper.ExecuteAction(verb, cipObjCopy);

            // A total count of zero counts as success. Any other count discards the copy, so the
            // caller gets null.
            if (totalCount == 0)
            {
                // Update the configuration if needed - should be done if the upload was initiated due to user action
                // otherwise, this probably was an automated upload and we can bypass any cache update
                // Automated uploads are only at the device upload level (since that's how conn components and transition
                // from offline -> online). In that case, we'll update the Device Info after the upload.
                if (updateConfiguration)
                {
                    // On success the uploaded copy replaces the held device information only when
                    // asked. The caller's own object is left as it was passed in.
                    DeviceInfo.Instance.SetObject(cipObjCopy);
                }
            }
            else
            {
                // No point returning back the copy since it didn't upload successfully
                cipObjCopy = null;
            }

            return cipObjCopy;
        }

        /// <summary>
        /// The caller's object is sent directly, without a copy, and the held device information is
        /// not updated. The result is true only when the count is zero.
        /// </summary>
        public static bool Download(this CIPObject cipObject)
        {
            TorvaZa.ConnectedComponentsWorkbench.Utilities.Utility.VerifyParamNotNull(cipObject, "cipObject");

            Guid verb = cipObject.GetUploadDownloadInfo(eUploadDownload.DOWNLOAD).Verbs.FirstOrDefault();
            int totalCount = CIPConnectionWrapper.ExecuteAction(verb, cipObject);

            return totalCount == 0;            
        }
    }
}

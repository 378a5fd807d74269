/*
 * An IFlexLM implementation that forwards each call to the static Activation function of the same
 * name, so callers can depend on the interface rather than the statics. Only two members add
 * logic: Flex_GetAPIVersion caches its result in a static field, and IsPersonalized turns an
 * integer into a bool. Out and ref parameters pass straight through, so they hold whatever the
 * Activation call writes.
 */
using System;

namespace SELDALOR.ActivationPkg
{
    public class FlexLM : IFlexLM
    {
        /// <summary>
        /// Static, so the cached version is shared by every FlexLM instance; 0 means not fetched
        /// yet.
        /// </summary>
        static uint _apiVersion = 0;
        public FlexLM() { }

        #region IFlexLM Members

        /// <summary>
        /// This NET variant takes the standard-call callback type plus an nSystemType argument that
        /// the plain Flex_CheckOutLicense lacks.
        /// </summary>
        public int Flex_CheckOutLicenseNET( out IntPtr hJobs, string szFeature, string szFeatureVersion,
        out Int32 SerialNumber, Int32 LockNew, Activation.FLEX_EXITCALL_CALLBACK_STD pFxn, out Int32 LicenseType, int nSuppressFinder, Int32 nSystemType)
        {
            return Activation.Flex_CheckOutLicenseNET( out hJobs, szFeature, szFeatureVersion,
                                out SerialNumber, LockNew, pFxn, out LicenseType, nSuppressFinder, nSystemType);
        }

        public int Flex_CheckOutLicenseInfoNET(string szFeature, string szFeatureVersion, Int32 LockNew, Activation.FLEX_EXITCALL_CALLBACK_STD pFxn, 
            int nSuppressFinder, Int32 nSystemType, ref Activation.ActivationFeatureInfo pInfo)
        {
            return Activation.Flex_CheckOutLicenseInfoNET(szFeature, szFeatureVersion, LockNew, pFxn, nSuppressFinder, nSystemType, ref pInfo);
        }

        /// <summary>
        /// A native result of 0 is never cached, so each call asks Activation again until a nonzero
        /// version comes back.
        /// </summary>
        public uint Flex_GetAPIVersion()
        { 
            if (0 != _apiVersion)
                return _apiVersion;

            _apiVersion = Activation.Flex_GetAPIVersion();
            return _apiVersion;
        }
        /// <summary>
        /// The Pers variants additionally pass PersData by ref, letting the native side read and
        /// fill personalization data.
        /// </summary>
        public int Flex_CheckOutPersNET( out IntPtr hJobs, string szFeature, string szFeatureVersion,
        out Int32 SerialNumber, Int32 LockNew, Activation.FLEX_EXITCALL_CALLBACK_STD pFxn, out Int32 LicenseType, int nSuppressFinder, Int32 nSystemType, ref Activation.PersData pPersInfo)
        {
            return Activation.Flex_CheckOutPersNET( out hJobs, szFeature, szFeatureVersion,
                                out SerialNumber, LockNew, pFxn, out LicenseType, nSuppressFinder, nSystemType, ref pPersInfo);
        }
        public int Flex_CheckOutPersInfoNET(string szFeature, string szFeatureVersion, Int32 LockNew, Activation.FLEX_EXITCALL_CALLBACK_STD pFxn, 
            int nSuppressFinder, Int32 nSystemType, ref Activation.ActivationFeatureInfo pInfo, ref Activation.PersData pPersInfo)
        {
            return Activation.Flex_CheckOutPersInfoNET(szFeature, szFeatureVersion, LockNew, pFxn, nSuppressFinder, nSystemType, 
                                                               ref pInfo, ref pPersInfo);
        }
        /// <summary>
        /// Uses the FLEX_EXITCALL_CALLBACK delegate type instead of the standard-call one and takes
        /// no system type.
        /// </summary>
        public int Flex_CheckOutLicense(out IntPtr hJobs, string szFeature, string szFeatureVersion, 
            out Int32 SerialNumber, Int32 LockNew, Activation.FLEX_EXITCALL_CALLBACK pFxn, out Int32 LicenseType, int nSuppressFinder)
        {
            return Activation.Flex_CheckOutLicense(out hJobs, szFeature, szFeatureVersion, out SerialNumber, LockNew, pFxn, out LicenseType, nSuppressFinder);
        }

        public void Flex_CheckInLicense(IntPtr hJob, string szFeature, int fKeepConnection)
        {
            Activation.Flex_CheckInLicense(hJob, szFeature, fKeepConnection);
        }

        public int Flex_GetSearchList(out IntPtr szSearchList)
        {
            return Activation.Flex_GetSearchList(out szSearchList);
        }

        public IntPtr Flex_GetFeatureList(IntPtr hJob, int fSearchAll)
        {
            return Activation.Flex_GetFeatureList(hJob, fSearchAll);
        }

        public int Flex_GetFeatureInfo(IntPtr hJob, string szFeature, IntPtr pFeatInfo, IntPtr pVendorcode)
        {
            return Activation.Flex_GetFeatureInfo(hJob, szFeature, pFeatInfo, pVendorcode); 
        }

        /// <summary>
        /// dwBufLen is passed by ref, so the native call can read the buffer size and write back a
        /// new length.
        /// </summary>
        public int Flex_GetFeatureInfoEx(IntPtr hJob, string szFeature, IntPtr pFeatInfo, ref Int32 dwBufLen)
        {
            return Activation.Flex_GetFeatureInfoEx(hJob, szFeature, pFeatInfo, ref dwBufLen);
        }

        public IntPtr Flex_GetErrorString(IntPtr hJob)
        {
            return Activation.Flex_GetErrorString(hJob);
        }

        public IntPtr Flex_GetErrorInfo(IntPtr hJob)
        {
            return Activation.Flex_GetErrorInfo(hJob);
        }

        /// <summary>
        /// Only a positive result counts as personalized: rc = 1 gives true, while 0 or -1 give
        /// false.
        /// </summary>
        public bool IsPersonalized()
        {
            int rc = Activation.IsPersonalized();
            
            return (0<rc);
        }

        public int Flex_GraceRegHwnd(IntPtr hwnd)
        {
            return Activation.Flex_GraceRegHwnd(hwnd);
        }

        public int Flex_GraceClearAllGracePeriods()
        {
            return Activation.Flex_GraceClearAllGracePeriods();
        }

        public Activation.FLEX_ERRS Unload()
        {
            // The raw integer from Flex_Unload is cast to FLEX_ERRS without checking that it is a
            // defined member.
            return (Activation.FLEX_ERRS)Activation.Flex_Unload();
        }
        #endregion
    }
}

using System;
using System.Windows.Forms;

namespace SELDALOR.ActivationPkg
{
    /// <summary>
    /// The licence check the package offers other packages (registered under SActivationService).
    /// </summary>
    public interface IActivationService
    {
        IActivationRecord ActivationRecord { get; set; }

        bool IsPersonalized();

        bool CheckActivation();

        Activation.FLEX_ERRS UnloadFTAClient();

        bool FTAInit(out object loader, IWin32Window window, out string errMsg);

        string GetProductName();
    }

    /// <summary>
    /// Service id of the activation service.
    /// </summary>
    [System.Runtime.InteropServices.Guid("3A6C2E1B-9D40-4F87-8C1E-5B2A7D9E0F61")]
    public interface SActivationService
    {
    }

    /// <summary>
    /// The licence features the service checks out: the plain one, the personalized one, and their version.
    /// </summary>
    public interface IActivationRecord
    {
        string ActivationFeatureName { get; }

        string ActivationPerFeatureName { get; }

        string ActivationFeatureVersion { get; }

        bool IsStandEdition();
    }

    /// <summary>
    /// The developer edition's licence features. A record that names no feature is the standard edition,
    /// which has nothing to check out.
    /// </summary>
    public class ActivationRecord : IActivationRecord
    {
        public ActivationRecord()
        {
            ActivationFeatureName = "CCWDeveloperEdition";
            ActivationPerFeatureName = "CCWDeveloperEditionPers";
            ActivationFeatureVersion = "1.0";
        }

        public string ActivationFeatureName { get; private set; }

        public string ActivationPerFeatureName { get; private set; }

        public string ActivationFeatureVersion { get; private set; }

        public bool IsStandEdition()
        {
            return string.IsNullOrEmpty(ActivationFeatureName) && string.IsNullOrEmpty(ActivationPerFeatureName);
        }
    }

    /// <summary>
    /// The result codes of the FactoryTalk activation client's Init, in its order.
    /// </summary>
    public enum eFTAAppInit
    {
        Success,
        CreateEventFail,
        CreateThreadFail,
        LoadLibraryFail,
        InitFail,
        PathFail,
        LoadCommonFail
    }

    /// <summary>
    /// Creates and initializes the FactoryTalk activation client.
    /// </summary>
    public interface IFTALoader
    {
        eFTAAppInit Init(string uniqueID, string productID, string stubPath, bool hasUI, IWin32Window owner, System.Globalization.CultureInfo culture);

        void SetOwnerHwnd(IWin32Window owner);
    }

    /// <summary>
    /// The FlexLM calls of the activation library (FTAStub).
    /// </summary>
    public interface IFlexLM
    {
        int Flex_CheckOutLicenseNET(out IntPtr hJobs, string szFeature, string szFeatureVersion,
            out Int32 SerialNumber, Int32 LockNew, Activation.FLEX_EXITCALL_CALLBACK_STD pFxn, out Int32 LicenseType, int nSuppressFinder, Int32 nSystemType);

        int Flex_CheckOutLicenseInfoNET(string szFeature, string szFeatureVersion, Int32 LockNew, Activation.FLEX_EXITCALL_CALLBACK_STD pFxn,
            int nSuppressFinder, Int32 nSystemType, ref Activation.ActivationFeatureInfo pInfo);

        uint Flex_GetAPIVersion();

        int Flex_CheckOutPersNET(out IntPtr hJobs, string szFeature, string szFeatureVersion,
            out Int32 SerialNumber, Int32 LockNew, Activation.FLEX_EXITCALL_CALLBACK_STD pFxn, out Int32 LicenseType, int nSuppressFinder, Int32 nSystemType, ref Activation.PersData pPersInfo);

        int Flex_CheckOutPersInfoNET(string szFeature, string szFeatureVersion, Int32 LockNew, Activation.FLEX_EXITCALL_CALLBACK_STD pFxn,
            int nSuppressFinder, Int32 nSystemType, ref Activation.ActivationFeatureInfo pInfo, ref Activation.PersData pPersInfo);

        int Flex_CheckOutLicense(out IntPtr hJobs, string szFeature, string szFeatureVersion,
            out Int32 SerialNumber, Int32 LockNew, Activation.FLEX_EXITCALL_CALLBACK pFxn, out Int32 LicenseType, int nSuppressFinder);

        void Flex_CheckInLicense(IntPtr hJob, string szFeature, int fKeepConnection);

        int Flex_GetSearchList(out IntPtr szSearchList);

        IntPtr Flex_GetFeatureList(IntPtr hJob, int fSearchAll);

        int Flex_GetFeatureInfo(IntPtr hJob, string szFeature, IntPtr pFeatInfo, IntPtr pVendorcode);

        int Flex_GetFeatureInfoEx(IntPtr hJob, string szFeature, IntPtr pFeatInfo, ref Int32 dwBufLen);

        IntPtr Flex_GetErrorString(IntPtr hJob);

        IntPtr Flex_GetErrorInfo(IntPtr hJob);

        bool IsPersonalized();

        int Flex_GraceRegHwnd(IntPtr hwnd);

        int Flex_GraceClearAllGracePeriods();

        Activation.FLEX_ERRS Unload();
    }
}

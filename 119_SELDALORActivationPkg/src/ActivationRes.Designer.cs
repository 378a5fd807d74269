namespace SELDALOR.ActivationPkg {
    /// <summary>
    /// Strongly typed access to the strings embedded under the base name "SELDALOR.ActivationPkg.ActivationRes".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCode()]
    internal class ActivationRes {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal ActivationRes() {
        }

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("SELDALOR.ActivationPkg.ActivationRes", typeof(ActivationRes).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        internal static string ActivationCCWProductIDParameter {
            get {
                return ResourceManager.GetString("ActivationCCWProductIDParameter", resourceCulture);
            }
        }

        internal static string ActivationCCWUniqueIDParameter {
            get {
                return ResourceManager.GetString("ActivationCCWUniqueIDParameter", resourceCulture);
            }
        }

        internal static string ActivationCreateBackGroundFailedCaption {
            get {
                return ResourceManager.GetString("ActivationCreateBackGroundFailedCaption", resourceCulture);
            }
        }

        internal static string ActivationCreateFTAFailedCaption {
            get {
                return ResourceManager.GetString("ActivationCreateFTAFailedCaption", resourceCulture);
            }
        }

        internal static string ActivationCreateThreadSynFailedCaption {
            get {
                return ResourceManager.GetString("ActivationCreateThreadSynFailedCaption", resourceCulture);
            }
        }

        internal static string ActivationFTAInitFailedCaption {
            get {
                return ResourceManager.GetString("ActivationFTAInitFailedCaption", resourceCulture);
            }
        }

        internal static string ActivationFactoryTalkInitFailedMessage {
            get {
                return ResourceManager.GetString("ActivationFactoryTalkInitFailedMessage", resourceCulture);
            }
        }

        internal static string ActivationFactoryTalkLicenceCheckFailedMessage {
            get {
                return ResourceManager.GetString("ActivationFactoryTalkLicenceCheckFailedMessage", resourceCulture);
            }
        }

        internal static string ActivationFlexAttrErrorMessage {
            get {
                return ResourceManager.GetString("ActivationFlexAttrErrorMessage", resourceCulture);
            }
        }

        internal static string ActivationFlexBadAgeErrorMessage {
            get {
                return ResourceManager.GetString("ActivationFlexBadAgeErrorMessage", resourceCulture);
            }
        }

        internal static string ActivationFlexBadCheckSumErrorMessage {
            get {
                return ResourceManager.GetString("ActivationFlexBadCheckSumErrorMessage", resourceCulture);
            }
        }

        internal static string ActivationFlexBadCodeErrorMessage {
            get {
                return ResourceManager.GetString("ActivationFlexBadCodeErrorMessage", resourceCulture);
            }
        }

        internal static string ActivationFlexBadHostErrorMessage {
            get {
                return ResourceManager.GetString("ActivationFlexBadHostErrorMessage", resourceCulture);
            }
        }

        internal static string ActivationFlexBadSysdateErrorMessage {
            get {
                return ResourceManager.GetString("ActivationFlexBadSysdateErrorMessage", resourceCulture);
            }
        }

        internal static string ActivationFlexBorrowExpiredErrorMessage {
            get {
                return ResourceManager.GetString("ActivationFlexBorrowExpiredErrorMessage", resourceCulture);
            }
        }

        internal static string ActivationFlexBorrowTooLongErrorMessage {
            get {
                return ResourceManager.GetString("ActivationFlexBorrowTooLongErrorMessage", resourceCulture);
            }
        }

        internal static string ActivationFlexCanNotConnectErrorMessage {
            get {
                return ResourceManager.GetString("ActivationFlexCanNotConnectErrorMessage", resourceCulture);
            }
        }

        internal static string ActivationFlexCheckOutErrorMessage {
            get {
                return ResourceManager.GetString("ActivationFlexCheckOutErrorMessage", resourceCulture);
            }
        }

        internal static string ActivationFlexClockBadErrorMessage {
            get {
                return ResourceManager.GetString("ActivationFlexClockBadErrorMessage", resourceCulture);
            }
        }

        internal static string ActivationFlexDefalutErrorMessage {
            get {
                return ResourceManager.GetString("ActivationFlexDefalutErrorMessage", resourceCulture);
            }
        }

        internal static string ActivationFlexDemoMessage {
            get {
                return ResourceManager.GetString("ActivationFlexDemoMessage", resourceCulture);
            }
        }

        internal static string ActivationFlexEatExcludeErrorMessage {
            get {
                return ResourceManager.GetString("ActivationFlexEatExcludeErrorMessage", resourceCulture);
            }
        }

        internal static string ActivationFlexEncryptErrorMessage {
            get {
                return ResourceManager.GetString("ActivationFlexEncryptErrorMessage", resourceCulture);
            }
        }

        internal static string ActivationFlexExpiredErrorMessage {
            get {
                return ResourceManager.GetString("ActivationFlexExpiredErrorMessage", resourceCulture);
            }
        }

        internal static string ActivationFlexFileErrorMessage {
            get {
                return ResourceManager.GetString("ActivationFlexFileErrorMessage", resourceCulture);
            }
        }

        internal static string ActivationFlexGraceEventErrorMessage {
            get {
                return ResourceManager.GetString("ActivationFlexGraceEventErrorMessage", resourceCulture);
            }
        }

        internal static string ActivationFlexGraceExistsErrorMessage {
            get {
                return ResourceManager.GetString("ActivationFlexGraceExistsErrorMessage", resourceCulture);
            }
        }

        internal static string ActivationFlexGraceExpiredErrorMessage {
            get {
                return ResourceManager.GetString("ActivationFlexGraceExpiredErrorMessage", resourceCulture);
            }
        }

        internal static string ActivationFlexHostDownErrorMessage {
            get {
                return ResourceManager.GetString("ActivationFlexHostDownErrorMessage", resourceCulture);
            }
        }

        internal static string ActivationFlexHostErrorMessage {
            get {
                return ResourceManager.GetString("ActivationFlexHostErrorMessage", resourceCulture);
            }
        }

        internal static string ActivationFlexLogFailErrorMessage {
            get {
                return ResourceManager.GetString("ActivationFlexLogFailErrorMessage", resourceCulture);
            }
        }

        internal static string ActivationFlexMaxLimitErrorMessage {
            get {
                return ResourceManager.GetString("ActivationFlexMaxLimitErrorMessage", resourceCulture);
            }
        }

        internal static string ActivationFlexMaxUserErrorMessage {
            get {
                return ResourceManager.GetString("ActivationFlexMaxUserErrorMessage", resourceCulture);
            }
        }

        internal static string ActivationFlexNewJobErrorMessage {
            get {
                return ResourceManager.GetString("ActivationFlexNewJobErrorMessage", resourceCulture);
            }
        }

        internal static string ActivationFlexNoBorrowSuppErrorMessage {
            get {
                return ResourceManager.GetString("ActivationFlexNoBorrowSuppErrorMessage", resourceCulture);
            }
        }

        internal static string ActivationFlexNoDiagErrorMessage {
            get {
                return ResourceManager.GetString("ActivationFlexNoDiagErrorMessage", resourceCulture);
            }
        }

        internal static string ActivationFlexNoDongleDriverErrorMessage {
            get {
                return ResourceManager.GetString("ActivationFlexNoDongleDriverErrorMessage", resourceCulture);
            }
        }

        internal static string ActivationFlexNoDongleErrorMessage {
            get {
                return ResourceManager.GetString("ActivationFlexNoDongleErrorMessage", resourceCulture);
            }
        }

        internal static string ActivationFlexNoEtherErrorMessage {
            get {
                return ResourceManager.GetString("ActivationFlexNoEtherErrorMessage", resourceCulture);
            }
        }

        internal static string ActivationFlexNoEventErrorMessage {
            get {
                return ResourceManager.GetString("ActivationFlexNoEventErrorMessage", resourceCulture);
            }
        }

        internal static string ActivationFlexNoFeatureErrorMessage {
            get {
                return ResourceManager.GetString("ActivationFlexNoFeatureErrorMessage", resourceCulture);
            }
        }

        internal static string ActivationFlexNoFileErrorMessage {
            get {
                return ResourceManager.GetString("ActivationFlexNoFileErrorMessage", resourceCulture);
            }
        }

        internal static string ActivationFlexNoGoldMasterErrorMessage {
            get {
                return ResourceManager.GetString("ActivationFlexNoGoldMasterErrorMessage", resourceCulture);
            }
        }

        internal static string ActivationFlexNoGraceRecErrorMessage {
            get {
                return ResourceManager.GetString("ActivationFlexNoGraceRecErrorMessage", resourceCulture);
            }
        }

        internal static string ActivationFlexNoGuiErrorMessage {
            get {
                return ResourceManager.GetString("ActivationFlexNoGuiErrorMessage", resourceCulture);
            }
        }

        internal static string ActivationFlexNoJobErrorMessage {
            get {
                return ResourceManager.GetString("ActivationFlexNoJobErrorMessage", resourceCulture);
            }
        }

        internal static string ActivationFlexNoLicfileErrorMessage {
            get {
                return ResourceManager.GetString("ActivationFlexNoLicfileErrorMessage", resourceCulture);
            }
        }

        internal static string ActivationFlexNoNameErrorMessage {
            get {
                return ResourceManager.GetString("ActivationFlexNoNameErrorMessage", resourceCulture);
            }
        }

        internal static string ActivationFlexNoNetoBorrowErrorMessage {
            get {
                return ResourceManager.GetString("ActivationFlexNoNetoBorrowErrorMessage", resourceCulture);
            }
        }

        internal static string ActivationFlexNoNetworkErrorMessage {
            get {
                return ResourceManager.GetString("ActivationFlexNoNetworkErrorMessage", resourceCulture);
            }
        }

        internal static string ActivationFlexNoPersErrorMessage {
            get {
                return ResourceManager.GetString("ActivationFlexNoPersErrorMessage", resourceCulture);
            }
        }

        internal static string ActivationFlexNoReadLICErrorMessage {
            get {
                return ResourceManager.GetString("ActivationFlexNoReadLICErrorMessage", resourceCulture);
            }
        }

        internal static string ActivationFlexNoServRespErrorMessage {
            get {
                return ResourceManager.GetString("ActivationFlexNoServRespErrorMessage", resourceCulture);
            }
        }

        internal static string ActivationFlexNoServSuppErrorMessage {
            get {
                return ResourceManager.GetString("ActivationFlexNoServSuppErrorMessage", resourceCulture);
            }
        }

        internal static string ActivationFlexNoServerErrorMessage {
            get {
                return ResourceManager.GetString("ActivationFlexNoServerErrorMessage", resourceCulture);
            }
        }

        internal static string ActivationFlexNotIncludeErrorMessage {
            get {
                return ResourceManager.GetString("ActivationFlexNotIncludeErrorMessage", resourceCulture);
            }
        }

        internal static string ActivationFlexOKMessage {
            get {
                return ResourceManager.GetString("ActivationFlexOKMessage", resourceCulture);
            }
        }

        internal static string ActivationFlexOldVerErrorMessage {
            get {
                return ResourceManager.GetString("ActivationFlexOldVerErrorMessage", resourceCulture);
            }
        }

        internal static string ActivationFlexPersOnlyErrorMessage {
            get {
                return ResourceManager.GetString("ActivationFlexPersOnlyErrorMessage", resourceCulture);
            }
        }

        internal static string ActivationFlexRegErrorMessage {
            get {
                return ResourceManager.GetString("ActivationFlexRegErrorMessage", resourceCulture);
            }
        }

        internal static string ActivationFlexResvForOthersErrorMessage {
            get {
                return ResourceManager.GetString("ActivationFlexResvForOthersErrorMessage", resourceCulture);
            }
        }

        internal static string ActivationFlexServBusyErrorMessage {
            get {
                return ResourceManager.GetString("ActivationFlexServBusyErrorMessage", resourceCulture);
            }
        }

        internal static string ActivationFlexServOlderErrorMessage {
            get {
                return ResourceManager.GetString("ActivationFlexServOlderErrorMessage", resourceCulture);
            }
        }

        internal static string ActivationFlexServerLinesErrorMessage {
            get {
                return ResourceManager.GetString("ActivationFlexServerLinesErrorMessage", resourceCulture);
            }
        }

        internal static string ActivationFlexServerMaxedOutErrorMessage {
            get {
                return ResourceManager.GetString("ActivationFlexServerMaxedOutErrorMessage", resourceCulture);
            }
        }

        internal static string ActivationFlexServerRemovedErrorMessage {
            get {
                return ResourceManager.GetString("ActivationFlexServerRemovedErrorMessage", resourceCulture);
            }
        }

        internal static string ActivationFlexTooEarlyErrorMessage {
            get {
                return ResourceManager.GetString("ActivationFlexTooEarlyErrorMessage", resourceCulture);
            }
        }

        internal static string ActivationFlexTooManyErrorMessage {
            get {
                return ResourceManager.GetString("ActivationFlexTooManyErrorMessage", resourceCulture);
            }
        }

        internal static string ActivationFlexTsOKErrorMessage {
            get {
                return ResourceManager.GetString("ActivationFlexTsOKErrorMessage", resourceCulture);
            }
        }

        internal static string ActivationFlexUnpersErrorMessage {
            get {
                return ResourceManager.GetString("ActivationFlexUnpersErrorMessage", resourceCulture);
            }
        }

        internal static string ActivationFlexUnspecErrorMessage {
            get {
                return ResourceManager.GetString("ActivationFlexUnspecErrorMessage", resourceCulture);
            }
        }

        internal static string ActivationFlexUserBasedErrorMessage {
            get {
                return ResourceManager.GetString("ActivationFlexUserBasedErrorMessage", resourceCulture);
            }
        }

        internal static string ActivationFlexVendorDownErrorMessage {
            get {
                return ResourceManager.GetString("ActivationFlexVendorDownErrorMessage", resourceCulture);
            }
        }

        internal static string ActivationGracePeriodInitFailedCaption {
            get {
                return ResourceManager.GetString("ActivationGracePeriodInitFailedCaption", resourceCulture);
            }
        }

        internal static string ActivationInitFailCaption {
            get {
                return ResourceManager.GetString("ActivationInitFailCaption", resourceCulture);
            }
        }

        internal static string ActivationLoadCommonFailCaption {
            get {
                return ResourceManager.GetString("ActivationLoadCommonFailCaption", resourceCulture);
            }
        }

        internal static string ActivationLoadLibraryFailCaption {
            get {
                return ResourceManager.GetString("ActivationLoadLibraryFailCaption", resourceCulture);
            }
        }

        internal static string ActivationNoGracePeriodNameCaption {
            get {
                return ResourceManager.GetString("ActivationNoGracePeriodNameCaption", resourceCulture);
            }
        }

        internal static string ActivationPathFailCaption {
            get {
                return ResourceManager.GetString("ActivationPathFailCaption", resourceCulture);
            }
        }
    }
}

using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using SELDALOR.Logger;
using SELDALOR.Micro800.Globalization;
using TorvaZa.ConnectedComponentsWorkbench.CCWSingletons;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata.RemoteLCD;

#if MOCK
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase.Mock;
#endif

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.RemoteLCD
{
    /// <summary>
    /// Static logic to validate edited value of the custom remote lcd screen properties
    /// </summary>
    public static class RemoteLCDValidator
    {
        #region Private Fields

        //CCW Logger
        static CCWLogger logger = null;

        static List<string> errors = new List<string>();

        static List<string> warnings = new List<string>();

        #endregion

        #region Properties

        /// <summary>
        /// CCWLogger: Logger of this class.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static CCWLogger Logger
        {
            get
            {
                if (logger == null)
                {
                    logger = CCWLogger.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
                }
                return logger;
            }
        }

        public static List<string> Errors => errors;

        public static List<string> Warnings => warnings;

        #endregion Properties

        #region Public Methods
        /// <summary>
        /// Clear all errors and warnings
        /// </summary>       
        public static void ClearErrorsAndWarnings()
        {
            errors.Clear();
            warnings.Clear();
        }

        /// <summary>
        /// Validates value of the edited remote lcd screen property: Contrast
        /// </summary>
        public static string ValidateLCDContrast(ushort value)
        {
            if (value < RemoteLCD_PPICD_Constants.RemoteLCD_Contrast_Min || value > RemoteLCD_PPICD_Constants.RemoteLCD_Contrast_Max)
            {
                //error: out of range
                return string.Format(PresentationAndUIRes.RemoteLCD_ContrastValidationError, RemoteLCD_PPICD_Constants.RemoteLCD_Contrast_Min, RemoteLCD_PPICD_Constants.RemoteLCD_Contrast_Max);
            }
            return null;
        }

        /// <summary>
        /// Validates value of the edited remote lcd screen property: BacklightTime
        /// </summary>
        public static string ValidateBacklightTime(ushort value)
        {
            if (value < RemoteLCD_PPICD_Constants.RemoteLCD_BacklightTime_Min || value > RemoteLCD_PPICD_Constants.RemoteLCD_BacklightTime_Max)
            {
                //error: out of range
                return string.Format(PresentationAndUIRes.BackLightTimeValidationError, RemoteLCD_PPICD_Constants.RemoteLCD_BacklightTime_Min, RemoteLCD_PPICD_Constants.RemoteLCD_BacklightTime_Max);
            }
            return null;
        }

        /// <summary>
        /// Validates value of the edited remote lcd screen property: BootMessageDisplayTime
        /// </summary>
        public static string ValidateBootMessageDisplayTime(ushort value)
        {
            if (value != RemoteLCD_PPICD_Constants.RemoteLCD_BootMessageTimeDefault)
            {
                if (value < RemoteLCD_PPICD_Constants.RemoteLCD_BootMessageTimeMin || value > RemoteLCD_PPICD_Constants.RemoteLCD_BootMessageTimeMax)
                {
                    //error: out of range
                    return string.Format(PresentationAndUIRes.RemoteLCD_BootMessageTimeError, RemoteLCD_PPICD_Constants.RemoteLCD_BootMessageTimeMin, RemoteLCD_PPICD_Constants.RemoteLCD_BootMessageTimeMax);
                }
            }
            return null;
        }

        public static string ValidateBootMessageText(RemoteLCD_CBM_FONT font, string text)
        {
            if (string.IsNullOrEmpty(text)) return null;

            int length = RemoteLCD_PPICD_Constants.RemoteLCD_BOOTMSG_MAXCHARS_SMALL;
            switch (font)
            {
                case RemoteLCD_CBM_FONT.Small:
                    length = RemoteLCD_PPICD_Constants.RemoteLCD_BOOTMSG_MAXCHARS_SMALL;
                    break;
                case RemoteLCD_CBM_FONT.Default:
                    length = RemoteLCD_PPICD_Constants.RemoteLCD_BOOTMSG_MAXCHARS_DEFAULT;
                    break;
                case RemoteLCD_CBM_FONT.Large:
                    length = RemoteLCD_PPICD_Constants.RemoteLCD_BOOTMSG_MAXCHARS_LARGE;
                    break;
                case RemoteLCD_CBM_FONT.Ecclarge:
                    length = RemoteLCD_PPICD_Constants.RemoteLCD_BOOTMSG_MAXCHARS_EXTRALARGE;
                    break;
            }

            if (text.Length > length)
            {
                //error: out of range
                return string.Format(PresentationAndUIRes.RemoteLCD_BootMessageSizeError, length);
            }
            return null;
        }

        public static void RemoveAllLCDVariables()
        {
            ICCWShellUtilities _ccwShellUtils = CCWSingleton.Instance.GetServiceProvider(CCWSingleton.Provider_CCWShellUtilities) as ICCWShellUtilities;
            if (_ccwShellUtils != null)
            {
                using (ISymbolTableUtils symbolTableUtils = _ccwShellUtils.SymbolTableUtils)
                {
                    if (symbolTableUtils != null)
                    {
                        symbolTableUtils.RemoveAllLCDVariables();
                    }
                }
            }
        }

        /// <summary>
        /// Remove or update non LCD Complex variables, this function is only for LCD screen configuration scenario
        /// </summary>
        public static void RemoveCIPForNonLCDVariables(out bool hasChanges)
        {
            hasChanges = false;
            ICCWShellUtilities _ccwShellUtils = CCWSingleton.Instance.GetServiceProvider(CCWSingleton.Provider_CCWShellUtilities) as ICCWShellUtilities;
            if (_ccwShellUtils == null)
            {
                Logger.Error("Failed to get ICCWShellUtilities interface!");
                errors.Add(PresentationAndUIRes.UnknownBuildError);
                return;
            }

            using (ISymbolTableUtils symbolTableUtils = _ccwShellUtils.SymbolTableUtils)
            {
                if (symbolTableUtils == null)
                {
                    Logger.Error("Failed to get ISymbolTableUtils interface!");
                    errors.Add(PresentationAndUIRes.UnknownBuildError);
                }
                else
                {
                    List<string> removedVariables = new List<string>();
                    symbolTableUtils.RemoveCIPForNonLCDVariables(ref removedVariables, ref hasChanges);
                }
            }
        }

        /// <summary>
        /// Check is there complex variables assigned to LCD screens, if yes, check can we convert 
        /// Compex variables to basic ones. If more tag aliases than the supported maximum are present, report an error.
        /// All complex variable that can't be converted need to be unassigned from LCD screen.
        /// </summary>
        public static void ValidateLCDVariables(out bool hasChanges)
        {
            hasChanges = false;

            ICCWShellUtilities _ccwShellUtils = CCWSingleton.Instance.GetServiceProvider(CCWSingleton.Provider_CCWShellUtilities) as ICCWShellUtilities;
            if (_ccwShellUtils == null)
            {
                Logger.Error("Failed to get ICCWShellUtilities interface!");
                errors.Add(PresentationAndUIRes.UnknownBuildError);
                return;
            }

            using (ISymbolTableUtils symbolTableUtils = _ccwShellUtils.SymbolTableUtils)
            {
                if (symbolTableUtils == null)
                {
                    Logger.Error("Failed to get ISymbolTableUtils interface!");
                    errors.Add(PresentationAndUIRes.UnknownBuildError);
                }
                else
                {
                    List<string> removedVariables = new List<string>();
                    int tagAliasCount = symbolTableUtils.ValidateLCDVariables(out removedVariables);
                    if (tagAliasCount > SuperTDB.Instance.MaxLCDVariable)
                    {
                        errors.Add(string.Format(PresentationAndUIRes.RemoteLCD_ExceedMaxNumberOfLCDVariablesMessage, tagAliasCount, SuperTDB.Instance.MaxLCDVariable));
                    }

                    hasChanges = removedVariables.Count > 0;
                    foreach (string message in removedVariables)
                    {
                        warnings.Add(string.Format(PresentationAndUIRes.RemoteLCD_RemoveComplexLCDVariablesMessage, message));
                    }
                }
            }
        }
        #endregion
    }
}

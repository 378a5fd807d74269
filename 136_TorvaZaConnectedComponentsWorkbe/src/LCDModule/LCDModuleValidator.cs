/*
 * Checks and cleans up LCD variables and validates the backlight timeout, working against the
 * symbol table that the shell utilities service provides. Each symbol-table method fetches
 * ICCWShellUtilities from the CCWSingleton service provider and takes its ISymbolTableUtils inside
 * a using block, so it is disposed on exit. Each one returns early if either object is missing.
 * Lookup failures are logged and recorded as UnknownBuildError in the shared static error list,
 * which callers read through Errors and Warnings and reset with ClearErrorsAndWarnings.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using SELDALOR.Logger;
using SELDALOR.Micro800.Globalization;
using TorvaZa.ConnectedComponentsWorkbench.CCWSingletons;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;


namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.LCDModule
{    
    public static class LCDModuleValidator
    {
        #region Static Members

        /// <summary>
        /// Created on first read of the Logger property, not by the static constructor.
        /// </summary>
        static CCWLogger logger;
        /// <summary>
        /// Shared by every caller for the life of the process; entries stay until
        /// ClearErrorsAndWarnings runs.
        /// </summary>
        static List<String> errors;
        static List<String> warnings;

        #endregion

        #region Static Methods

        public static void ClearErrorsAndWarnings()
        {
            errors.Clear();
            warnings.Clear();
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Runs before any static member is used, so the two lists are never null when
        /// ClearErrorsAndWarnings or the properties touch them.
        /// </summary>
        static LCDModuleValidator()
        {
            errors = new List<string>();
            warnings = new List<string>();
        }

        #endregion

        #region Remove LCD Variables
        /// <summary>
        /// A missing service or symbol table skips the removal quietly, with no log entry and no
        /// error added.
        /// </summary>
        public static void RemoveAllLCDVariables()
        {
            ICCWShellUtilities shellUtils = CCWSingleton.Instance.GetServiceProvider(CCWSingleton.Provider_CCWShellUtilities) as ICCWShellUtilities;
            if (shellUtils != null)
            {
                using (ISymbolTableUtils symbolselector = shellUtils.SymbolTableUtils)
                {
                    if (symbolselector != null)
                    {
                        symbolselector.RemoveAllLCDVariables();
                    }
                }
            }
        }

        public static void RemoveCIPForNonLCDVariables(out bool hasChanges)
        {
            // Set first so the out value is defined on every early return; the symbol table call
            // may then set it true.
            hasChanges = false;

            ICCWShellUtilities shellUtils = CCWSingleton.Instance.GetServiceProvider(CCWSingleton.Provider_CCWShellUtilities) as ICCWShellUtilities;
            if (shellUtils == null)
            {
                Logger.Error("Failed to get ICCWShellUtilities interface!");
                errors.Add(PresentationAndUIRes.UnknownBuildError);
                return;
            }

            using (ISymbolTableUtils symbolselector = shellUtils.SymbolTableUtils)
            {
                if (symbolselector == null)
                {
                    Logger.Error("Failed to get ISymbolTableUtils interface!");
                    errors.Add(PresentationAndUIRes.UnknownBuildError);
                    return;
                }

                List<string> warnings = new List<string>();
                symbolselector.RemoveCIPForNonLCDVariables(ref warnings, ref hasChanges);
            }
        }
        #endregion

        #region Validate LCD Variables
        /// <summary>
        /// Inside this method errors and warnings name the caller's lists, not the static fields,
        /// so every message, including the two lookup failures, goes only to what the caller
        /// passed.
        /// </summary>
        public static void ValidateLCDVariables(ref List<string> errors, ref List<string> warnings)
        {
            ICCWShellUtilities shellUtils = CCWSingleton.Instance.GetServiceProvider(CCWSingleton.Provider_CCWShellUtilities) as ICCWShellUtilities;
            if (shellUtils == null)
            {
                Logger.Error("Failed to get ICCWShellUtilities interface!");
                errors.Add(PresentationAndUIRes.UnknownBuildError);
                return;
            }

            using (ISymbolTableUtils symbolutils = shellUtils.SymbolTableUtils)
            {
                if (symbolutils == null)
                {
                    Logger.Error("Failed to get ISymbolTableUtils interface!");
                    errors.Add(PresentationAndUIRes.UnknownBuildError);
                    return;
                }

                List<string> internalWarnings = new List<string>();
                // Returns the LCD variable count and, through out, the names to warn about; with a
                // count of 23 against a maximum of 20, one error reporting 23 and 20 is added.
                int numLCDVars = symbolutils.ValidateLCDVariables(out internalWarnings);
                if (numLCDVars > SuperTDB.Instance.MaxLCDVariable)
                {
                    errors.Add(string.Format(PresentationAndUIRes.RemoteLCD_ExceedMaxNumberOfLCDVariablesMessage, numLCDVars, SuperTDB.Instance.MaxLCDVariable));
                }
                // One formatted warning per returned name, added even when the count check has
                // already produced an error.
                foreach (string varname in internalWarnings)
                {
                    warnings.Add(string.Format(PresentationAndUIRes.RemoteLCD_RemoveComplexLCDVariablesMessage, varname));
                }
            }
        }
        #endregion

        #region Backlight Time Out Property Validation

        /// <summary>
        /// Returns null when value lies within the inclusive limits, otherwise a message naming
        /// both limits; a value equal to either limit passes.
        /// </summary>
        public static string ValidateBacklightTime(UInt16 value)
        {
            if (value < PPICDConstants.BacklightTimeLowerLimit || value > PPICDConstants.BacklightTimeUpperLimit)
            {
                return string.Format(PresentationAndUIRes.BackLightTimeValidationError, PPICDConstants.BacklightTimeLowerLimit, PPICDConstants.BacklightTimeUpperLimit);
            }

            return null;
        }

        #endregion

        #region Static Properties

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static CCWLogger Logger
        {
            get
            {
                if (null == logger)
                {
                    // Inside this getter GetCurrentMethod is the property accessor, whose
                    // declaring type is LCDModuleValidator, so the logger is named after this
                    // class.
                    logger = CCWLogger.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
                }
                return logger;
            }
        }

        /// <summary>
        /// Returns the live list, not a copy, so callers see later additions and can change it.
        /// </summary>
        public static List<string> Errors
        {
            get
            {
                return errors;
            }
        }

        public static List<string> Warnings
        {
            get
            {
                return warnings;
            }
        }

        #endregion
    }
}

/*
 * Checks the trimpot limit settings of a Micro800 device during a build and reports each failed
 * lower or upper limit check as an error tied to its slot. The trimpot configuration object is
 * fetched once in the constructor, which runs when the build manager composes its tasks, and
 * Execute reuses it on every build. Execute returns null when trimpots are unsupported. Otherwise
 * ValidateTrimpotConfig collects slot and message pairs, and GenerateBuildErrorFormat turns them
 * into navigable Micro800BuildError entries.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using SELDALOR.Micro800.Globalization;
using TorvaZa.ConnectedComponentsWorkbench.BuildTask;

namespace TorvaZa.ConnectedComponentsWorkbench.BuildTask
{
    [Export(typeof(ICCWBuildTask))]
    public class TrimpotBuildTask : Micro800BuildTask
    {
        /// <summary>
        /// Pairs a zero-based slot number with the fully formatted message for one failed limit
        /// check.
        /// </summary>
        public struct TrimpotErrorDes
        {
            /// <summary>
            /// Slot id.
            /// </summary>
            public int slot;
            /// <summary>
            /// Error description.
            /// </summary>
            public string errorDes;
        }

        private TrimPot trimPot;

        /// <summary>
        /// Initializes a new instance of the <see cref="TrimpotBuildTask"/> class.
        /// </summary>
        public TrimpotBuildTask()
        {
            // Fetched only at construction. If it is null, Execute returns an empty list without
            // validating anything.
            trimPot = BuildTaskHelper.GetCIPObject(SuperTDBConstants.GUID_TrimPot) as TrimPot;
        }

        #region Check Trimpot configuration

        /// <summary>
        /// Retrieves Trimpot is configured or not.
        /// </summary>
        /// <returns>Trimpot is configured or not.</returns>
        private bool IsTrimPotSupported()
        {
            return BuildTaskHelper.IsTrimportSupported();
        }

        /// <summary>
        /// Execute current build task, and return the errors.
        /// </summary>
        /// <returns>Build errors.</returns>
        public override List<CCWBuildError> Execute()
        {
            if (!IsTrimPotSupported())
            {
                return null;
            }
            List<CCWBuildError> results = new List<CCWBuildError>();
            List<TrimpotErrorDes> errorLists = null;
            if (trimPot != null)
            {
                bool validateResult = ValidateTrimpotConfig(out errorLists);

                if (!validateResult)
                {
                    List<CCWBuildError> buildErrors = GenerateBuildErrorFormat(errorLists);
                    // GenerateBuildErrorFormat returns null for an empty list, so this check keeps
                    // AddRange away from null.
                    if (buildErrors != null && buildErrors.Count > 0)
                    {
                        results.AddRange(buildErrors);
                    }
                }
            }
            return results;
        }

        /// <summary>
        /// Re-Constructor the upper and lower error list to validation list with full trimpot informations.
        /// </summary>
        /// <param name="errorLists"> Error list with trimpot slot id and err.</param>
        /// <returns>Validation list.</returns>
        private List<CCWBuildError> GenerateBuildErrorFormat(List<TrimpotErrorDes> errorLists)
        {
            // Returns null, not an empty list, for missing or empty input; Execute treats both as
            // nothing to add.
            if (null == errorLists || errorLists.Count == 0)
            {
                return null;
            }
            List<CCWBuildError> formatErrors = new List<CCWBuildError>();

            foreach (TrimpotErrorDes errDes in errorLists)
            {
                Micro800BuildError error = new Micro800BuildError();
                error.Navigate += new System.EventHandler(this.NavigateError);
                error.Type = CCWBuildErrorType.Error;
                error.Description = errDes.errorDes;
                // ErrorPath is "Slot" followed by the zero-based slot, so a trimpot whose ID gives
                // slot ID 1 gets "Slot0".
                error.ErrorPath = string.Format("{0}{1}", "Slot", errDes.slot);
                // The category is the trimpot GUID constant, the same key used to fetch the
                // trimpot object.
                error.FeatureCategory = SuperTDBConstants.GUID_TrimPot;
                formatErrors.Add(error);
            }
            return formatErrors;
        }

        /// <summary>
        /// Validate trimpot setting is valid or not.
        /// </summary>
        /// <param name="trimpotErrors">Trimpot build error list.</param>
        /// <returns>Trimpot setting is valid or not.</returns>
        private bool ValidateTrimpotConfig(out List<TrimpotErrorDes> trimpotErrors)
        {
            // The list is created before any check, so the caller always gets a non-null list,
            // even when trimPot is null.
            trimpotErrors = new List<TrimpotErrorDes>();
            if (trimPot != null)
            {
                foreach (TrimPotData configObject in trimPot.TrimPots)
                {
                    // Skip dummy trimpot data.
                    if (configObject != null)
                    {
                        string errDes = string.Empty;
                        TrimpotErrorDes trimpotErr = new TrimpotErrorDes();
                        // Subtracting one makes the slot zero-based for the error path. The
                        // channel ID only fills the message text.
                        int currentPortID = TrimPotData.GetSlotID(configObject.ID) - 1;
                        byte channelID = TrimPotData.GetChannelID(configObject.ID);
                        // The mixture check with true runs only when the lower limit passes its
                        // own check, so each trimpot gives at most one lower-side entry.
                        if (!TrimpotValidation.ValidateLowerLimit(configObject.LowerLimit, out errDes))
                        {
                            trimpotErr.slot = currentPortID;
                            trimpotErr.errorDes = string.Format(DataAndMetadataRes.TrimpotBuildErrorDescription, channelID,errDes);
                            trimpotErrors.Add(trimpotErr);
                        }
                        else if (!TrimpotValidation.ValidateLimitsMixture(configObject.LowerLimit, configObject.UpperLimit, true, out errDes))
                        {
                            trimpotErr.slot = currentPortID;
                            trimpotErr.errorDes = string.Format(DataAndMetadataRes.TrimpotBuildErrorDescription, channelID, errDes);
                            trimpotErrors.Add(trimpotErr);
                        }
                        // The upper side is checked whatever the lower result was, so one trimpot
                        // can give two entries. For example, an invalid lower and an invalid upper
                        // limit give two errors for the same slot. List.Add copies the struct, so
                        // reusing trimpotErr leaves earlier entries unchanged.
                        if (!TrimpotValidation.ValidateUpperLimit(configObject.UpperLimit, out errDes))
                        {
                            trimpotErr.slot = currentPortID;
                            trimpotErr.errorDes = string.Format(DataAndMetadataRes.TrimpotBuildErrorDescription, channelID,errDes);
                            trimpotErrors.Add(trimpotErr);
                        }
                        else if (!TrimpotValidation.ValidateLimitsMixture(configObject.LowerLimit, configObject.UpperLimit, false, out errDes))
                        {
                            trimpotErr.slot = currentPortID;
                            trimpotErr.errorDes = string.Format(DataAndMetadataRes.TrimpotBuildErrorDescription, channelID,errDes);
                            trimpotErrors.Add(trimpotErr);
                        }
                    }
                }
            }
            // The configuration counts as valid only when no trimpot added an entry; a null
            // trimPot therefore counts as valid.
            return trimpotErrors.Count == 0;
        }
    }
    #endregion
}

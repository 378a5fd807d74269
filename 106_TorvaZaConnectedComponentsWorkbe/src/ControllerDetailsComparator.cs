/*
 * Builds a side-by-side feature table that compares the controller in SuperTDB.Instance (the
 * source) with a chosen target controller. It also collects warning messages for features the
 * target lacks or offers in smaller amounts. GetFeatureComparison resets all per-run state,
 * creates the table through AddColumns, then calls FillFeature once per feature. Each FillFeature
 * call registers that feature's messages with FillWarningMessages, maps the "0" sentinel to the
 * localized not-applicable text, and lets SetStatus pick the row's icon and tooltip and append to
 * WarningList. GetLessCompatibilityFeatureWarnings returns the list built by the latest
 * comparison.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;
using SELDALOR.Micro800.Globalization;

namespace TorvaZa.ConnectedComponentsWorkbench.ControllerChange
{
    /// <summary>
    /// This class is used to compare the features of target controller with the source controller
    /// </summary>
    public class ControllerDetailsComparator
    {
        /// <summary>
        /// Sentinel meaning both "unsupported" and a zero count. FillFeature replaces it with
        /// PresentationAndUIRes.NotApplicable, so a numeric 0 from the TDB also shows as not
        /// applicable.
        /// </summary>
        private const string NOT_APPLICABLE = "0";
        /// <summary>
        /// Marks an on/off feature as present. SetStatus compares it numerically, and 1 against 1
        /// raises nothing.
        /// </summary>
        private const string IS_SUPPORTED = "1";
        /// <summary>
        /// Separator that GetCommunication places between port captions.
        /// </summary>
        private readonly string SEMI_COLON = "; ";
        private ControllerTDBInfo controllerTDBInfo;
        private DataTable table;
        private DataSet _ds;
        /// <summary>
        /// Per-comparison messages keyed by the localized feature caption. featureNotSupported is
        /// used when the target lacks a feature the source has, and featureLessCompatible when the
        /// target has less of it. GetFeatureComparison rebuilds both and FillWarningMessages fills
        /// them.
        /// </summary>
        private Dictionary<string, string> featureNotSupported;
        private Dictionary<string, string> featureLessCompatible;
        /// <summary>
        /// Messages gathered by SetStatus during the latest comparison; null until
        /// GetFeatureComparison runs with a non-null target.
        /// </summary>
        private List<OutputMessage> WarningList;        
        /// <summary>
        /// Constructor for the ControllerDetailsComparator
        /// </summary>
        public ControllerDetailsComparator()
        {

        }

        /// <summary>
        /// This is the initial point of Controller Comparator SU.
        /// </summary>
        /// <param name="Target">Target Controller CIPProductID</param>
        public DataView GetFeatureComparison(CIPProductID Target)
        {
            // A null target returns null and leaves the previous table and warning list untouched.
            if (Target != null)
            {
                // All state is recreated on each call, so repeated comparisons don't accumulate
                // rows or hit duplicate keys in the message dictionaries.
                WarningList = new List<OutputMessage>();
                AddColumns();
                featureNotSupported = new Dictionary<string, string>();
                featureLessCompatible = new Dictionary<string, string>();

                // Target figures come from TDB info looked up by the target's unique key; source
                // figures always come from SuperTDB.Instance.
                this.controllerTDBInfo = new ControllerTDBInfo(Target.UniqueKey);

                string SourceFamilyName = ControllerType.GetControllerType(SuperTDB.Instance.ProductID.DisplayName);
                string DestinationFamilyName = ControllerType.GetControllerType(Target.DisplayName);

                FillFeature(PresentationAndUIRes.ControllerChangeFeatureFamily, SourceFamilyName, DestinationFamilyName);

                FillFeature(PresentationAndUIRes.ControllerChangeFeatureInput, SuperTDB.Instance.NumEmIn, this.controllerTDBInfo.NumEmIn);

                FillFeature(PresentationAndUIRes.ControllerChangeFeatureOutput, SuperTDB.Instance.NumEmOut, this.controllerTDBInfo.NumEmOut);


                // Memory is shown as "steps / bytes" text; SetStatus later compares only the
                // leading step count.
                string SourceProgUserMemory = GetMemoryDetails(SuperTDB.Instance.MaxUserMemory);
                string DestinationProgUserMemory = GetMemoryDetails(this.controllerTDBInfo.MaxUserMemory);

                FillFeature(PresentationAndUIRes.ControllerChangeFeatureMemory, SourceProgUserMemory, DestinationProgUserMemory);

                string SourceController = GetCommunication(SuperTDB.Instance.ProductID.UniqueKey, SuperTDB.Instance.NumEmEth, SuperTDB.Instance.NumEmSer);
                string DestinationController = GetCommunication(this.controllerTDBInfo.UniqueKey, this.controllerTDBInfo.NumEmEth, this.controllerTDBInfo.NumEmSer);

                FillFeature(PresentationAndUIRes.ControllerChangeFeatureCommunication, SourceController, DestinationController);

                FillFeature(PresentationAndUIRes.ControllerChangeFeatureHSC, SuperTDB.Instance.NumHSC, this.controllerTDBInfo.NumHSC);

                // An unsupported source motion feature becomes the "0" sentinel. The target's PTO
                // count is used as is, so a target count of 0 also reads as not applicable.
                string SourceMotion = SuperTDB.Instance.IsMotionSupported ? SuperTDB.Instance.NumPTO.ToString() : NOT_APPLICABLE;

                FillFeature(PresentationAndUIRes.ControllerChangeFeatureMotion, SourceMotion, this.controllerTDBInfo.NumPTO.ToString());

                // Feedback axis counts are capped at PPICDConstants.MaxFeedbackAxisSupported. For
                // example, 5 UPMs with a cap of 3 show as 3.
                int sourceUPM = SuperTDB.Instance.NumUPM > PPICDConstants.MaxFeedbackAxisSupported ? PPICDConstants.MaxFeedbackAxisSupported : SuperTDB.Instance.NumUPM;

                string SourceFeedbackMotion = SuperTDB.Instance.IsFeedbackMotionSupported ? sourceUPM.ToString() : NOT_APPLICABLE;

                // Stays 0 when the target lacks feedback motion, and FillFeature turns that into
                // the not-applicable text.
                int destUPM = 0;
                if (this.controllerTDBInfo.IsFeedbackMotionSupported)
                {
                    destUPM = this.controllerTDBInfo.NumUPM > PPICDConstants.MaxFeedbackAxisSupported ? PPICDConstants.MaxFeedbackAxisSupported : this.controllerTDBInfo.NumUPM;
                }

                FillFeature(PresentationAndUIRes.ControllerChangeFeatureFeedBackMotion, SourceFeedbackMotion, destUPM.ToString());

                string SourceEmbeddedRTC = SuperTDB.Instance.IsEmbeddedRTCSupported ? IS_SUPPORTED : NOT_APPLICABLE;
                // For these on/off features the target flag comes from static SuperTDB checks by
                // target name, not from controllerTDBInfo.
                string DestEmbeddedRTC = SuperTDB.ControllerSupportsEmbeddedRTC(Target.Name) ? IS_SUPPORTED : NOT_APPLICABLE;

                FillFeature(PresentationAndUIRes.ControllerChangeFeatureEmbeddedRTC, SourceEmbeddedRTC, DestEmbeddedRTC);
                
                string SourceRemoteLCD = SuperTDB.Instance.IsRemoteLCDSupported ? IS_SUPPORTED : NOT_APPLICABLE;
                string DestRemoteLCD = SuperTDB.ControllerSupportsRemoteLCD(Target.Name) ? IS_SUPPORTED : NOT_APPLICABLE;

                FillFeature(PresentationAndUIRes.ControllerChangeFeatureRemoteLCD, SourceRemoteLCD, DestRemoteLCD);


                string SourceSDCard = SuperTDB.Instance.IsSDCardSupported ? IS_SUPPORTED : NOT_APPLICABLE;
                string DestSDCard = SuperTDB.ControllerSupportsSDCard(Target.Name) ? IS_SUPPORTED : NOT_APPLICABLE;

                FillFeature(PresentationAndUIRes.ControllerChangeFeatureMemoryCard, SourceSDCard, DestSDCard);

                string SourceDatalog = SuperTDB.Instance.IsDatalogSupported ? IS_SUPPORTED : NOT_APPLICABLE;
                string DestDatalog = SuperTDB.ControllerSupportsDatalog(Target.Name) ? IS_SUPPORTED : NOT_APPLICABLE;

                FillFeature(PresentationAndUIRes.ControllerChangeFeatureDatalog, SourceDatalog, DestDatalog);

                string SourceRecipe = SuperTDB.Instance.IsRecipeSupported  ? IS_SUPPORTED : NOT_APPLICABLE;
                string DestRecipe = SuperTDB.ControllerSupportsRecipe(Target.Name) ? IS_SUPPORTED : NOT_APPLICABLE;

                FillFeature(PresentationAndUIRes.ControllerChangeFeatureRecipe, SourceRecipe, DestRecipe);

                // The plug-in module count uses the raw UPM numbers, without the feedback-axis cap
                // applied above.
                FillFeature(PresentationAndUIRes.ControllerChangeFeaturePlugInModule, SuperTDB.Instance.NumUPM, this.controllerTDBInfo.NumUPM);

                FillFeature(PresentationAndUIRes.ControllerChangeFeatureExpansionIO, SuperTDB.Instance.NumNEO, controllerTDBInfo.NumNEO);              

                // Rows appear in the order FillFeature was called.
                return _ds.Tables[0].DefaultView;
            }

            return null;
        }


        /// <summary>
        /// This method will add columns to the data table
        /// </summary>
        private void AddColumns()
        {
            // Must run before any FillFeature call, because FillFeature adds rows to the table
            // field created here. All five columns hold strings.
            this._ds = new DataSet();
            table = new DataTable();
            this._ds.Tables.Add(table);
            DataColumn column;
            column = new DataColumn("featureCatagory", typeof(string));
            table.Columns.Add(column);

            column = new DataColumn("ToolTipData", typeof(string));
            table.Columns.Add(column);

            column = new DataColumn("IconStatus", typeof(string));
            table.Columns.Add(column);

            column = new DataColumn("sourceValue", typeof(string));
            table.Columns.Add(column);

            column = new DataColumn("targetValue", typeof(string));
            table.Columns.Add(column);
        }

        /// <summary>
        /// This method will fill each feature details for source and target controller and 
        /// add the row to data sources
        /// </summary>
        private void FillFeature(string Feature, object SourceControllerFamily, object TargetControllerFamily)
        {
            // The row is added before its cells are filled. FillWarningMessages must run before
            // SetStatus, because SetStatus looks up this feature's entries in the message
            // dictionaries.
            DataRow row = table.NewRow();
            table.Rows.Add(row);
            FillWarningMessages(Feature);

            // Values are compared by their ToString form, so ints and strings are both accepted.
            // For example, NumHSC 0 becomes "0" and then the not-applicable text.
            string source = SourceControllerFamily.ToString() == NOT_APPLICABLE ? PresentationAndUIRes.NotApplicable : SourceControllerFamily.ToString();
            string target = TargetControllerFamily.ToString() == NOT_APPLICABLE ? PresentationAndUIRes.NotApplicable : TargetControllerFamily.ToString();

            row["featureCatagory"] = Feature;
            row["sourceValue"] = source;
            row["targetValue"] = target;

            SetStatus(Feature, source, target, row);
        }

        #region PrivateFunctions
        /// <summary>
        /// This will get the USB port of the selected device
        /// </summary>
        private string GetUSBPort(string uniqueKey)
        {
            // Yields the USB caption when any feature of the controller has Id exactly "USB Port"
            // (ordinal, case-sensitive); otherwise returns an empty string.
            IEnumerable<ControllerFeature> controllerFeatureInfo = ControllerFeatureManager.Instance.GetControllerFeatures(uniqueKey);
            if (controllerFeatureInfo.FirstOrDefault(x => string.Equals(x.Id, "USB Port", StringComparison.Ordinal)) != null)
            {
                return PresentationAndUIRes.DeviceInfoTreeUSBPortCaption;
            }
            return string.Empty;
        }

        /// <summary>
        /// This will retrieve the communication details for ethernet and serial ports and format them for UI
        /// </summary>
        private string GetCommunication(string uniqueKey, int Ethernet, int Serial)
        {
            // Captions are joined in USB, serial, Ethernet order with "; " between them. For
            // example, USB and Ethernet without serial gives "<USB>; <Ethernet>". With none of the
            // three the result is empty.
            string outputString = GetUSBPort(uniqueKey);

            if (Serial > 0)
            {
                outputString = (string.IsNullOrEmpty(outputString) ? string.Empty : outputString + SEMI_COLON) + PresentationAndUIRes.DeviceInfoTreeSerialPortCaption;
            }

            if (Ethernet > 0)
            {
                outputString = (string.IsNullOrEmpty(outputString) ? string.Empty : outputString + SEMI_COLON) + PresentationAndUIRes.ControllerChangeEthernetCaption;
            }

            return outputString;
        }

        /// <summary>
        /// This fuction returns the 'user memory details' from 'bytes' to 'steps / bytes'
        /// </summary>
        private string GetMemoryDetails(int UserMemory)
        {
            // Steps are bytes divided by 12 using integer division. For example, 24000 bytes gives
            // "2000 <steps> / 24000 <bytes>", and 10 bytes gives 0 steps.
            return (UserMemory / 12).ToString() + " " + PresentationAndUIRes.MemoryCtrlStepCaption + " / " +
                   UserMemory.ToString() + " " + PresentationAndUIRes.MemoryCtrlBytesCaption;
        }

        /// <summary>
        /// This will set the value for icon status and tool tip info depending on the value of source and target controllers 
        /// </summary>
        private void SetStatus(string Feature, string SourceControllerValue, string TargetControllerValue, DataRow row)
        {
            // The checks run in order and the first match wins. Not-applicable is detected with
            // Contains, so any value that holds that text counts. This branch covers a source that
            // has the feature and a target that doesn't: the row warns with the not-supported
            // message.
            if (!SourceControllerValue.Contains(PresentationAndUIRes.NotApplicable) && TargetControllerValue.Contains(PresentationAndUIRes.NotApplicable))
            {
                row["IconStatus"] = Status.Warning.ToString();
                row["ToolTipData"] = featureNotSupported[Feature];
                // HSC still shows the warning icon but adds no message to WarningList; other
                // features are added as errors.
                if(Feature != PresentationAndUIRes.ControllerChangeFeatureHSC)
                    WarningList.Add(new OutputMessage(featureNotSupported[Feature], MessageType.FeatureLessCompatibilityError));
            }
            else
            {
                // For communication, only losing Ethernet is flagged, as info. A lost USB or
                // serial port matches no branch, because those strings then fail the numeric parse
                // below.
                if (Feature == PresentationAndUIRes.ControllerChangeFeatureCommunication
                     && SourceControllerValue.Contains(PresentationAndUIRes.ControllerChangeEthernetCaption)
                     && !TargetControllerValue.Contains(PresentationAndUIRes.ControllerChangeEthernetCaption))
                {
                    row["IconStatus"] = Status.Warning.ToString();
                    row["ToolTipData"] = featureLessCompatible[Feature];
                    WarningList.Add(new OutputMessage(featureLessCompatible[Feature], MessageType.FeatureLessCompatibilityInfo));
                }
                else if (Feature == PresentationAndUIRes.ControllerChangeFeatureRemoteLCD
                     && SourceControllerValue.Contains(PresentationAndUIRes.NotApplicable)
                     && !TargetControllerValue.Contains(PresentationAndUIRes.NotApplicable))
                {
                    // A target that gains remote LCD where the source had none still warns, using
                    // the configuration message.
                    row["IconStatus"] = Status.Warning.ToString();
                    row["ToolTipData"] = featureLessCompatible[Feature];
                    WarningList.Add(new OutputMessage(featureLessCompatible[Feature], MessageType.FeatureLessCompatibilityInfo));
                }
                else if (SourceControllerValue.Contains(PresentationAndUIRes.NotApplicable) && !TargetControllerValue.Contains(PresentationAndUIRes.NotApplicable))
                {
                    // Any other feature the target adds over the source gets no icon or tooltip.
                    row["IconStatus"] = null;
                    row["ToolTipData"] = null;
                }
                else
                {
                    int sValue = 0;
                    int dValue = 0;

                    // Memory text is cut to the part before the first space, which is the step
                    // count. For example, "2000 <steps> / 24000 <bytes>" becomes "2000".
                    if (Feature == PresentationAndUIRes.ControllerChangeFeatureMemory)
                    {
                        String[] spearator = { " " };

                        SourceControllerValue = SourceControllerValue.Trim().Split(spearator, StringSplitOptions.None)[0];
                        TargetControllerValue = TargetControllerValue.Trim().Split(spearator, StringSplitOptions.None)[0];
                    }

                    // Warns only when both values parse as integers and the source exceeds the
                    // target, e.g. 24 inputs against 16. Family names and port lists fail the
                    // parse and leave the row without an icon.
                    if (Int32.TryParse(SourceControllerValue, out sValue) && Int32.TryParse(TargetControllerValue, out dValue) && sValue > dValue)
                    {
                        row["IconStatus"] = Status.Warning.ToString();
                        row["ToolTipData"] = featureLessCompatible[Feature];
                        WarningList.Add(new OutputMessage(featureLessCompatible[Feature], MessageType.FeatureLessCompatibilityInfo));
                    }
                }
            }
        }

        /// <summary>
        /// Registers the messages for one feature caption. Family has no branch. The RTC, memory
        /// card, datalog and recipe features get only a not-supported message, because their values
        /// are "1" or not-applicable and 1 &gt; 1 never holds. Dictionary.Add throws on a repeated
        /// key, so each feature may be filled only once per comparison.
        /// </summary>
        private void FillWarningMessages(string Feature)
        {
            if (Feature == PresentationAndUIRes.ControllerChangeFeatureInput)
            {
                featureNotSupported.Add(Feature, PresentationAndUIRes.ControllerChangeInputFeatureWarning);
                featureLessCompatible.Add(Feature, PresentationAndUIRes.ControllerChangeInputFeatureLessInputWarning);
            }
            else if (Feature == PresentationAndUIRes.ControllerChangeFeatureOutput)
            {
                featureNotSupported.Add(Feature, PresentationAndUIRes.ControllerChangeOutputFeatureWarning);
                featureLessCompatible.Add(Feature, PresentationAndUIRes.ControllerChangeOutputFeatureLessOutputWarning);
            }
            else if (Feature == PresentationAndUIRes.ControllerChangeFeatureMemory)
            {
                featureNotSupported.Add(Feature, PresentationAndUIRes.ControllerChangeMemoryFeatureWarning);
                featureLessCompatible.Add(Feature, PresentationAndUIRes.ControllerChangeMemoryFeatureWarning);
            }
            else if (Feature == PresentationAndUIRes.ControllerChangeFeatureHSC)
            {
                featureNotSupported.Add(Feature, PresentationAndUIRes.ControllerChangeHSCFeatureWarning);
                featureLessCompatible.Add(Feature, PresentationAndUIRes.ControllerChangeHSCFeatureLessNumberWarning);
            }
            else if (Feature == PresentationAndUIRes.ControllerChangeFeatureMotion)
            {
                featureNotSupported.Add(Feature, PresentationAndUIRes.ControllerChangeMotionFeatureWarning);
                featureLessCompatible.Add(Feature, PresentationAndUIRes.ControllerChangeMotionFeatureLessAxisWarning);
            }
            else if (Feature == PresentationAndUIRes.ControllerChangeFeatureFeedBackMotion)
            {
                featureNotSupported.Add(Feature, PresentationAndUIRes.ControllerChangeFBMotionFeatureWarning);
                featureLessCompatible.Add(Feature, PresentationAndUIRes.ControllerChangeFBMotionFeatureLessAxisWarning);
            }
            else if (Feature == PresentationAndUIRes.ControllerChangeFeaturePlugInModule)
            {
                featureNotSupported.Add(Feature, PresentationAndUIRes.ControllerChangePlugInModuleFeatureWarning);
                featureLessCompatible.Add(Feature, PresentationAndUIRes.ControllerChangePlugInModuleFeatureLessModulesWarning);
            }
            else if (Feature == PresentationAndUIRes.ControllerChangeFeatureExpansionIO)
            {
                featureNotSupported.Add(Feature, PresentationAndUIRes.ControllerChangeExpansionIOFeatureWarning);
                featureLessCompatible.Add(Feature, PresentationAndUIRes.ControllerChangeExpansionIOFeatureLessModuleWarning);
            }
            else if (Feature == PresentationAndUIRes.ControllerChangeFeatureCommunication)
            {
                featureNotSupported.Add(Feature, PresentationAndUIRes.ControllerChangeCommunicationFeatureWarning);
                featureLessCompatible.Add(Feature, PresentationAndUIRes.ControllerChangeCommunicationFeatureLessCommWarning);
            }
            else if (Feature == PresentationAndUIRes.ControllerChangeFeatureEmbeddedRTC)
            {
                featureNotSupported.Add(Feature, PresentationAndUIRes.ControllerChangeEmbeddedRTCFeatureWarning);
            }
            else if (Feature == PresentationAndUIRes.ControllerChangeFeatureRemoteLCD)
            {
                featureNotSupported.Add(Feature, PresentationAndUIRes.ControllerChangeRemoteLCDFeatureWarning);
                featureLessCompatible.Add(Feature, PresentationAndUIRes.ControllerChangeRemoteLCDFeatureConfigWarning);
            }
            else if (Feature == PresentationAndUIRes.ControllerChangeFeatureMemoryCard)
            {
                featureNotSupported.Add(Feature, PresentationAndUIRes.ControllerChangeMemoryCardFeatureWarning);
            }
            else if (Feature == PresentationAndUIRes.ControllerChangeFeatureDatalog)
            {
                featureNotSupported.Add(Feature, PresentationAndUIRes.ControllerChangeDatalogFeatureWarning);
            }
            else if (Feature == PresentationAndUIRes.ControllerChangeFeatureRecipe)
            {
                featureNotSupported.Add(Feature, PresentationAndUIRes.ControllerChangeRecipeFeatureWarning);
            }
        }

        /// <summary>
        /// This will return the warning messages that are generated during controller change for less compatability
        /// </summary>
        public List<OutputMessage> GetLessCompatibilityFeatureWarnings()
        {
            // Returns the live list, not a copy. It is replaced on the next comparison with a
            // non-null target.
            return WarningList;
        }
        #endregion
    }
}

/*
 * Converts embedded I/O settings from a Micro820-style source IOConfig, whose TDB info is handed
 * to the base constructor, into a destination IOConfig for either an 830 or an 820 target. Both
 * directions report their results as a list of output messages, and they write per-filter-group
 * values straight into the destination data element. The filter-group loop is bounded by both the
 * source debounce count and the destination's NumFilGp. ToMicro830 turns each 820 input debounce
 * into an 830 input filter and warns about lost inputs and invalid values. ToMicro820 passes
 * debounces through GetValidInputDebounce and then assigns the source calibrations to the
 * destination.
 */
using System.Collections.Generic;
using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using SELDALOR.Micro800.Globalization;

namespace TorvaZa.ConnectedComponentsWorkbench.ControllerChange
{
    /// <summary>
    /// This class defines a converter which can convert cip objects between 820 and 83x
    /// </summary>
    public class M820EmbeddedIOConfig : M830EmbeddedIOConfig
    {
        public M820EmbeddedIOConfig(IOConfig cipObj, ControllerTDBInfo tdbInfo)
            : base(cipObj, tdbInfo)
        {
        }

        /// <summary>
        /// Returns an empty list and changes nothing when either data element is not of the
        /// expected 820 or 830 type, or when either config element is missing.
        /// </summary>
        public override List<OutputMessage> ToMicro830(IOConfig destCipObj, ControllerTDBInfo destTDBInfo)
        {
            List<OutputMessage> msgList = new List<OutputMessage>();

            EmbeddedIODataElement820 srcEmbeddedIODataEle = srcCipObj.EmbeddedIO.DataElement as EmbeddedIODataElement820;
            EmbeddedIODataElement830 destEmbeddedIODataEle = destCipObj.EmbeddedIO.DataElement as EmbeddedIODataElement830;

            EmbeddedIOConfigElement srcEmbeddedIOConfigEle = srcCipObj.EmbeddedIO.ConfigElement;
            EmbeddedIOConfigElement destEmbeddedIOConfigEle = destCipObj.EmbeddedIO.ConfigElement;

            if (srcEmbeddedIODataEle == null || srcEmbeddedIOConfigEle == null ||
                    destEmbeddedIODataEle == null || destEmbeddedIOConfigEle == null)
            {
                return msgList;
            }

            // Warns when the destination has fewer embedded inputs; for example, a source with 12
            // and a destination with 8 formats the message with 8 and 11.
            if (srcTDBInfo.NumEmIn > destTDBInfo.NumEmIn)
            {
                msgList.Add(new OutputMessage(string.Format(PresentationAndUIRes.ControllerChangeDeleteEmbeddedIOWarningMessage, destTDBInfo.NumEmIn, (srcTDBInfo.NumEmIn - 1)), MessageType.Warning));
            }

            int i = 0;
            // Only iterate up to the number of filter groups of the destination
            for (i = 0; i < srcEmbeddedIODataEle.InputDebounces.Count && i < destTDBInfo.NumFilGp; ++i)
            {
                InputDebounceConfigurationElement srcInputDebounceConfigElement = srcEmbeddedIODataEle.InputDebounces[i];
                InputFilterConfigurationElement destInputFilterConfigElement = destEmbeddedIODataEle.InputFilters[i];

                if (srcInputDebounceConfigElement != null && destInputFilterConfigElement != null)
                {
                    bool warningAdded = false;

                    // 820's value may not supported by 830, we do a check here.
                    ushort srcFilterDebounceVal = DebounceToFilter(srcInputDebounceConfigElement.InputDebounce);
                    // Only the warning flag from GetValidInputFilter is used; its return value is
                    // discarded, and the value written below is the DebounceToFilter result from
                    // the line above.
                    GetValidInputFilter(srcInputDebounceConfigElement.InputDebounce, out warningAdded);
                    if (warningAdded)
                    {
                        // The range shown in the warning comes from PPICDConstants.FilterGroups at
                        // the same index i as the group being converted.
                        msgList.Add(new OutputMessage(string.Format(PresentationAndUIRes.ControllerChangeInvalidInputFilterWarningMessage, PPICDConstants.FilterGroups[i].Min, PPICDConstants.FilterGroups[i].Max), MessageType.Warning));
                    }

                    destInputFilterConfigElement.InputFilter = srcFilterDebounceVal;
                }
            }

            // This informational message is appended whenever the type checks pass, even if the
            // loop converted no group.
            msgList.Add(new OutputMessage(PresentationAndUIRes.ControllerChangeEmbeddedIOGainOffsetWarning, MessageType.Message));

            return msgList;
        }

        public override List<OutputMessage> ToMicro820(IOConfig destCipObj, ControllerTDBInfo destTDBInfo)
        {
            List<OutputMessage> msgList = new List<OutputMessage>();

            EmbeddedIODataElement820 srcEmbeddedIODataEle = srcCipObj.EmbeddedIO.DataElement as EmbeddedIODataElement820;
            EmbeddedIODataElement820 destEmbeddedIODataEle = destCipObj.EmbeddedIO.DataElement as EmbeddedIODataElement820;

            EmbeddedIOConfigElement srcEmbeddedIOConfigEle = srcCipObj.EmbeddedIO.ConfigElement;
            EmbeddedIOConfigElement destEmbeddedIOConfigEle = destCipObj.EmbeddedIO.ConfigElement;

            // Unlike ToMicro830, only the destination elements are checked here before the loop.
            if (destEmbeddedIODataEle == null || destEmbeddedIOConfigEle == null)
            {
                return msgList;
            }

            int i = 0;
            // Only iterate up to the number of filter groups of the destination
            for (i = 0; i < srcEmbeddedIODataEle.InputDebounces.Count && i < destTDBInfo.NumFilGp ; ++i)
            {
                InputDebounceConfigurationElement srcInputDebounceConfigElement = srcEmbeddedIODataEle.InputDebounces[i];
                InputDebounceConfigurationElement destInputDebounceConfigElement = destEmbeddedIODataEle.InputDebounces[i];

                if (destInputDebounceConfigElement != null)
                {
                    bool isValueUsed;
                    // GetValidInputDebounce receives the group index i and reports through
                    // isValueUsed when a warning is needed; its return value is what gets written
                    // to the destination.
                    byte destDebounceVal = GetValidInputDebounce(srcInputDebounceConfigElement.InputDebounce, i, out isValueUsed);
                    if (isValueUsed)
                    {
                        msgList.Add(new OutputMessage(string.Format(PresentationAndUIRes.ControllerChangeInvalidInputFilterWarningMessage, PPICDConstants.FilterGroups[i].Min, PPICDConstants.FilterGroups[i].Max), MessageType.Warning));
                    }

                    destInputDebounceConfigElement.InputDebounce = destDebounceVal;
                }
            }

            // The calibrations are assigned once after the loop, with no per-group limit, so they
            // do not depend on NumFilGp.
            destEmbeddedIODataEle.InputCalibrations = srcEmbeddedIODataEle.InputCalibrations;
            destEmbeddedIODataEle.OutputCalibrations = srcEmbeddedIODataEle.OutputCalibrations;

            return msgList;
        }
    }
}

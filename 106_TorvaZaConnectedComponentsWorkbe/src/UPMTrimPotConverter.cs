/*
 * Copies the trim pot settings for one slot from the source configuration into the working
 * controller. It finds every working trim pot whose ID encodes that slot, matches each one by ID
 * in the source, and copies the lower limit, upper limit and value when a match exists. No
 * messages are produced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using SELDALOR.Micro800.Globalization;

namespace TorvaZa.ConnectedComponentsWorkbench.ControllerChange
{
    public class UPMTrimPotConverter : FeatureConverterBase 
    {
        public UPMTrimPotConverter()
        {
        }

        public override List<OutputMessage> Convert(ControllerFeature feature, int slotIndex, ControllerConfiguration srcConfig, ref ControllerConfiguration destConfig)
        {
            outputMsgs.Clear();

            // The trim pot object is identified by the feature's first CIP GUID; an empty CIPGuids
            // sequence makes First throw.
            Guid uniqueGuid = feature.CIPGuids.First();

            TrimPot destTrimPotConfig = ControllerChangeHelper.GetWorkingConfigObject(uniqueGuid) as TrimPot;
            TrimPot srcTrimPotConfig = srcConfig.GetConfigObject(uniqueGuid) as TrimPot;

            // The slot sits in bits 8 to 12 of the ID, stored one higher than slotIndex. For
            // example, ID 0x0203 gives (0x0200 >> 8) - 1 = 1, so it belongs to slot 1; trim pots
            // of other slots are left alone.
            var trimPotIDList = from TrimPotData tpData in destTrimPotConfig.TrimPots where ((((tpData.ID & 0x1F00) >> 8) - 1) == slotIndex) select tpData.ID;

            foreach (var id in trimPotIDList)
            {
                // The source lookup gives null when no ID matches, so the null check below skips a source
                // that lacks that trim pot.
                TrimPotData destTrimpot = destTrimPotConfig.TrimPots.First(tpData => tpData.ID == id);
                TrimPotData srcTrimPot = srcTrimPotConfig?.TrimPots.FirstOrDefault(tpData => tpData.ID == id);
                                       
                if (destTrimpot != null && srcTrimPot != null)
                {
                    // Only these three fields are copied; any other TrimPotData fields keep the
                    // working values.
                    destTrimpot.LowerLimit = srcTrimPot.LowerLimit;
                    destTrimpot.UpperLimit = srcTrimPot.UpperLimit;
                    destTrimpot.Value = srcTrimPot.Value;
                }
            }
            return outputMsgs;
        }
    }
}

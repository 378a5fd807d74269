/*
 * Rebuilds the user interrupt setup for a new controller. Convert replaces the destination's
 * interrupt configuration with a fresh UserInterruptObjects, prunes entries the new controller
 * cannot hold, reports what was lost against the source, and then commits. Validation runs before
 * the warnings so they compare the source with the list as it will actually be committed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationServiceInterface;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;
using SELDALOR.BridgedObjects;
using SELDALOR.Micro800.Globalization;

namespace TorvaZa.ConnectedComponentsWorkbench.ControllerChange
{
    public class InterruptConverter : FeatureConverterBase
    {
        public override List<OutputMessage> Convert(ControllerFeature feature, ControllerConfiguration srcConfig, ref ControllerConfiguration destConfig)
        {
            outputMsgs.Clear();

            // Any interrupt configuration already on the destination is discarded here, not
            // merged.
            destConfig.InterruptConfig = new UserInterruptObjects();
            DoValidation(destConfig.InterruptConfig);
            GenerateWarningMessage(srcConfig.InterruptConfig, destConfig.InterruptConfig);            
            destConfig.InterruptConfig.Commit();

            return outputMsgs;
        }

        /// <summary>
        /// Drops each entry whose interrupt instance has no matching interrupt type, whose POU
        /// number has no matching POU, or whose input selection is out of range. Entries are
        /// gathered first and removed afterwards because removing from InterruptList while
        /// enumerating it would break the loop.
        /// </summary>
        private void DoValidation(UserInterruptObjects data)
        {
            List<BridgedInterruptData.InterruptEntry> removedEntries = new List<BridgedInterruptData.InterruptEntry>();

            foreach (BridgedInterruptData.InterruptEntry entry in data.InterruptList)
            {
                bool interruptTypeFound = data.InterruptTypes.Exists(t => t.Number == entry.InterruptInstance);
                bool pouFound = data.PouList.Exists(p => p.PouNumber == entry.PouNumber);
                if (!interruptTypeFound ||
                    !pouFound ||
                    !IsInputSelectionValid(entry, data.InterruptTypeOf(entry)))
                {
                    removedEntries.Add(entry);
                    continue;
                }
            }

            foreach (BridgedInterruptData.InterruptEntry entry in removedEntries)
            {
                data.InterruptList.Remove(entry);
            }
        }

        /// <summary>
        /// For each interrupt group in the source, a group the destination lacks gives one
        /// Downgraded message and skips its entries. Otherwise each source entry of that group
        /// gives a Warning when no destination entry has an equal InterruptType.
        /// </summary>
        private void GenerateWarningMessage(UserInterruptObjects srcData, UserInterruptObjects destData)
        {
            IEnumerable<string> targetInterruptTypes = destData.InterruptGroups as IList<string>;

            foreach (string interrupt in srcData.InterruptGroups)
            {
                if (!targetInterruptTypes.Contains(interrupt))
                {
                    outputMsgs.Add(new OutputMessage(string.Format(PresentationAndUIRes.ControllerChangeWarningInterruptTypeSmaller, interrupt), MessageType.Downgraded));
                    continue;
                }

                List<BridgedInterruptData.InterruptEntry> sourceInterruptInstances = srcData.GetSpecificTypeEntryList(interrupt);
                foreach (BridgedInterruptData.InterruptEntry interruptData in sourceInterruptInstances)
                {
                    if (destData.InterruptList.Find(x => x.InterruptType.Equals(interruptData.InterruptType)) == null)
                    {
                        outputMsgs.Add(new OutputMessage(string.Format(PresentationAndUIRes.ControllerChangeInterruptTypeDowngradeWarning, interrupt, interruptData.InterruptType), MessageType.Warning));
                    }
                }
            }
        }

        /// <summary>
        /// Finds the position of the field named "IS" and reads the value at that same position in
        /// the comma-separated entry value. For example, with fields [A, IS, C] and value "3,7,1",
        /// fieldId is 1 and 7 is checked against 0 &lt;= 7 &lt; NumEII. If there is no "IS" field,
        /// fieldId ends equal to the field count and the entry passes. It also passes when the
        /// value has too few parts.
        /// </summary>
        private bool IsInputSelectionValid(BridgedInterruptData.InterruptEntry entry, BridgedInterruptData.InterruptType interruptType)
        {
            int fieldId = 0;
            foreach (var field in interruptType.Fields)
            {
                if (field.Name == "IS") // INPUT SELECTION
                {
                    break;
                }
                fieldId++;
            }

            if (fieldId < interruptType.Fields.Count)   // Input field is available.
            {
                // check if the value is in the valid input range
                string[] values = entry.Value.Split(',');
                if (fieldId < values.Length)
                {
                    int EII_LIMIT = SuperTDB.Instance.NumEII;
                    int valueOfField = 0;
                    // A part that does not parse leaves 0, which passes whenever NumEII is above
                    // zero.
                    int.TryParse(values[fieldId], out valueOfField);
                    if (valueOfField < 0 || valueOfField >= EII_LIMIT)
                    {
                        return false;       // Invalid EII configuration
                    }
                }
            }
            return true;
        }
    }
}

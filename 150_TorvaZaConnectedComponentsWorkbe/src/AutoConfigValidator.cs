/*
 * Checks an IO auto-configuration record and adds every problem it finds to the supplied
 * ValidationResults, so it does not stop at the first failure. DoValidate first bounds the header
 * fields. It then walks the generic structure elements and counts how many are embedded, expansion
 * or Universal Port entries, and uses those three counts as the required lengths of the matching
 * type-specific arrays. Each type-specific element is then range-checked, with packed fields split
 * out through BitVector32 sections. Universal Port entries are also compared with module metadata,
 * looked up first in SuperTDB and then in UPModuleConfig.
 */
using System;
using Microsoft.Practices.EnterpriseLibrary.Validation;
using Microsoft.Practices.EnterpriseLibrary.Validation.Configuration;
using System.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using SELDALOR.IOFramework;
using System.Collections.Specialized;
using SELDALOR.Micro800.Globalization;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using System.Xml.Linq;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsValidators
{
    /// <summary>
    /// The attribute lets Enterprise Library validation configuration build this class as a custom
    /// validator, which is why a NameValueCollection constructor sits beside the tag constructor.
    /// </summary>
    [ConfigurationElementType(typeof(CustomValidatorData))]
    public class AutoConfigValidator : CIPObjectValidator<IOAutoConfig>
    {
        public AutoConfigValidator(string tag)
            : base(tag)
        {
        }

        /// <summary>
        /// Used when configuration creates the validator; the attributes are ignored and the tag is
        /// empty.
        /// </summary>
        public AutoConfigValidator(NameValueCollection attributes)
            : base(string.Empty)
        {
        }

        /// <summary>
        /// The key argument is not used; every finding is logged against currentTarget under a
        /// member name for the field, so one call can add many entries to valResults.
        /// </summary>
        protected override void DoValidate(IOAutoConfig objectToValidate, object currentTarget, string key, ValidationResults valResults)
        {
            // Both arguments are required because every check below reads the record and writes
            // into valResults; a null in either throws before anything is logged.
            if (objectToValidate == null || valResults == null)
            {
                throw new ArgumentNullException();
            }
            // In each ValidateRange call the upper bound comes before the lower one, so
            // "UInt16.MaxValue, 0" accepts the whole unsigned 16-bit range.
            ValidateRange(valResults, currentTarget, "Size", objectToValidate.AutoConfigFileSize, UInt16.MaxValue, 0);
            ValidateRange(valResults, currentTarget, "Number of Objects", objectToValidate.AutoConfigNumberOfObjects, UInt16.MaxValue, 0);
            if (objectToValidate.AutoIOObjectStructureElements != null)
            {
                // A mismatch between the declared object count and the array length is logged, but
                // validation continues, so the per-element checks still run over whatever elements
                // exist.
                if (objectToValidate.AutoConfigNumberOfObjects != objectToValidate.AutoIOObjectStructureElements.Length)
                {
                    string strErrorMessage = GetInconsistentMembersMessage("Number of Objects", objectToValidate.AutoConfigNumberOfObjects, "Number of Structure Elements", objectToValidate.AutoIOObjectStructureElements.Length);
                    LogValidationResult(valResults, strErrorMessage, currentTarget, ValUtils.JoinMembers("Number of Objects", "Number of Structure Elements"));
                }
                // Per-type tallies from the generic elements; they become the exact expected
                // lengths of the embedded, expansion and Universal Port arrays further down.
                int UPCount = 0;
                int expansionCount = 0;
                int embCount = 0;
                foreach (IOObjectStructureElement AutoCfgStructure in objectToValidate.AutoIOObjectStructureElements)
                {
                    // The type must lie between the Embedded and UniversalPort enum values. An
                    // element whose type matches none of the three cases in the switch is counted
                    // in no tally.
                    ValidateRange(valResults, currentTarget, "IO Type", AutoCfgStructure.IOObjectType, (ushort)IOAutoConfig.eIOType.UniversalPort, (ushort)IOAutoConfig.eIOType.Embedded);
                    ValidateRange(valResults, currentTarget, "Address offset", AutoCfgStructure.ConfigurationStructureIndex, UInt16.MaxValue, 0);

                    switch (AutoCfgStructure.IOObjectType)
                    {
                        case (byte)IOAutoConfig.eIOType.Embedded:
                            embCount++;
                            break;
                        case (byte)IOAutoConfig.eIOType.Expansion:
                            expansionCount++;
                            break;
                        case (byte)IOAutoConfig.eIOType.UniversalPort:
                            UPCount++;
                            break;
                        default:
                            break;
                    }
                }
                if (objectToValidate.AutoEmbeddedIOStructureElements != null)
                {
                    #region EmbeddedIO

                    // Passing embCount as both bounds demands an exact match: with two embedded
                    // entries among the structure elements, the embedded array must hold exactly
                    // two items.
                    ValidateRange(valResults, currentTarget, "Count of Embedded IO", objectToValidate.AutoEmbeddedIOStructureElements.Length, embCount, embCount);
                    // ControllerType packs three 4-bit fields, and each section is chained after
                    // the previous one: output type in bits 0–3, input type in bits 4–7 and
                    // power-supply type in bits 8–11. For example, 0x0321 gives output 1, input 2
                    // and power supply 3.
                    BitVector32.Section MSBControllerOutput = BitVector32.CreateSection(15);
                    BitVector32.Section MSBControllerInput = BitVector32.CreateSection(15, MSBControllerOutput);
                    BitVector32.Section MSBControllerPowerSupply = BitVector32.CreateSection(15, MSBControllerInput);

                    foreach (AutoEmbeddedIOConfigurationStructureElement objIOSEmbedded in objectToValidate.AutoEmbeddedIOStructureElements)
                    {
                        BitVector32 bvElement = new BitVector32(objIOSEmbedded.ControllerType);
                        // Each extracted nibble is cast to its enum and must be a defined value of
                        // it, so a bad code in any of the three fields is reported on its own.
                        this.ValidateEnumValue(valResults, currentTarget, "Controller Input Type", (AutoEmbeddedIOConfigurationStructureElement.eInputType)bvElement[MSBControllerInput], typeof(AutoEmbeddedIOConfigurationStructureElement.eInputType));
                        this.ValidateEnumValue(valResults, currentTarget, "Controller Output Type", (AutoEmbeddedIOConfigurationStructureElement.eOutputType)bvElement[MSBControllerOutput], typeof(AutoEmbeddedIOConfigurationStructureElement.eOutputType));
                        this.ValidateEnumValue(valResults, currentTarget, "Controller Power Supply Type", (AutoEmbeddedIOConfigurationStructureElement.ePS)bvElement[MSBControllerPowerSupply], typeof(AutoEmbeddedIOConfigurationStructureElement.ePS));
                        ValidateRange(valResults, currentTarget, "Series", objIOSEmbedded.Series, UInt16.MaxValue, 0);
                        ValidateRange(valResults, currentTarget, "Number of Digit Output channel", objIOSEmbedded.NumberOfDigitOutputChannel, byte.MaxValue, 0);
                        ValidateRange(valResults, currentTarget, "Number of Digit Input channel", objIOSEmbedded.NumberOfDigitInputChannel, byte.MaxValue, 0);
                        ValidateRange(valResults, currentTarget, "Num of EII Input", objIOSEmbedded.NumOfEIIInput, byte.MaxValue, 0);
                        ValidateRange(valResults, currentTarget, "Number of Latch Groups", objIOSEmbedded.NumberOfLatchGroups, byte.MaxValue, 0);
                        ValidateRange(valResults, currentTarget, "Number of Input Filter Groups", objIOSEmbedded.NumberOfInputFilterGroups, byte.MaxValue, 0);
                        #endregion
                    }
                }
                else if (embCount != 0)
                {
                    // The embedded array is null although the structure elements declare embedded
                    // entries, so this is reported as a count mismatch against zero. A null array
                    // with no embedded entries passes without a message.
                    string strErrorMessage = GetInconsistentMembersMessage("Number of Embedded IO in Structure elements", embCount, "Number of Embedded IO", 0);
                    LogValidationResult(valResults, strErrorMessage, currentTarget, ValUtils.JoinMembers("Number of Embedded IO in Structure elements", "Number of Embedded IO"));
                }

                if (objectToValidate.AutoExpansionIOStructureElements != null)
                {
                    #region ExpansionIO
                    // Exact-match check again: the expansion array length must equal the expansion
                    // tally from the structure elements.
                    ValidateRange(valResults, currentTarget, "Count of Expansion IO", objectToValidate.AutoExpansionIOStructureElements.Length, expansionCount, expansionCount);
                    // ModuleNumber packs the slot in bits 0–4 (mask 31) and the module type in the
                    // next eight bits. For example, 37 (binary 1_00101) gives slot 5 and module
                    // type 1.
                    BitVector32.Section MSBitSlot = BitVector32.CreateSection(31);
                    BitVector32.Section MSBitModType = BitVector32.CreateSection(255, MSBitSlot);
                    foreach (AutoExpansionIOConfigurationStructureElement objAutoCfgStructure in objectToValidate.AutoExpansionIOStructureElements)
                    {
                        BitVector32 bvElement = new BitVector32(objAutoCfgStructure.ModuleNumber);

                        // Expansion modules must carry module type exactly 1 and a slot from 1 to
                        // 31, so slot 0 is rejected.
                        ValidateRange(valResults, currentTarget, "Module Type of IO", bvElement[MSBitModType], 1, 1);
                        ValidateRange(valResults, currentTarget, "Slot ID of the Module", bvElement[MSBitSlot], 31, 1);
                        ValidateRange(valResults, currentTarget, "Number of Input Words", objAutoCfgStructure.NumberOfInputWords, UInt16.MaxValue, 0);
                        ValidateRange(valResults, currentTarget, "Number of Discrete Input Bits", objAutoCfgStructure.NumberOfDiscreteInputBits, UInt16.MaxValue, 0);
                        // DataEcho is bounded by the EchoOn value as upper limit and the NoEcho
                        // value as lower limit of the enum.
                        ValidateRange(valResults, currentTarget, "DataEcho", objAutoCfgStructure.DataEcho, (byte)ExpansionIOAutoConfigurationStructureElement.eDataEcho.EchoOn, (byte)ExpansionIOAutoConfigurationStructureElement.eDataEcho.NoEcho);
                        ValidateRange(valResults, currentTarget, "Number of Output Words", objAutoCfgStructure.NumberOfOutputWords, UInt16.MaxValue, 0);
                        ValidateRange(valResults, currentTarget, "Number of Discrete Output Bits", objAutoCfgStructure.NumberOfDiscreteOutputWords, UInt16.MaxValue, 0);
                        ValidateRange(valResults, currentTarget, "Number of Configuration Words", objAutoCfgStructure.NumberOfConfigurationWords, UInt16.MaxValue, 0);
                        ValidateRange(valResults, currentTarget, "Vendor ID", objAutoCfgStructure.VendorID, UInt16.MaxValue, 0);
                        ValidateRange(valResults, currentTarget, "Product Type", objAutoCfgStructure.ProductType, UInt16.MaxValue, 0);
                        ValidateRange(valResults, currentTarget, "Product Code", objAutoCfgStructure.ProductCode, UInt16.MaxValue, 0);
                        ValidateRange(valResults, currentTarget, "Series Revision", objAutoCfgStructure.SeriesRevision, UInt16.MaxValue, 0);
                        ValidateRange(valResults, currentTarget, "Features Word 0", objAutoCfgStructure.FeaturesWord0, UInt16.MaxValue, 0);
                        ValidateRange(valResults, currentTarget, "Features Word 1", objAutoCfgStructure.FeaturesWord1, UInt16.MaxValue, 0);
                    }
                    #endregion
                }
                else if (expansionCount != 0)
                {
                    // Same rule as for embedded IO: a missing expansion array is reported only if
                    // the structure elements declared expansion entries.
                    string strErrorMessage = GetInconsistentMembersMessage("Number of Expansion IO in Structure elements", expansionCount, "Number of Expansion IO", 0);
                    LogValidationResult(valResults, strErrorMessage, currentTarget, ValUtils.JoinMembers("Number of Expansion IO in Structure elements", "Number of Expansion IO"));
                }

                if (objectToValidate.AutoUniversalPortIOStructureElements != null)
                {
                    #region UP
                    // The Universal Port list is capped at PPICDConstants.UPPlugIn_SLOT_MAX
                    // entries, and the next line also requires it to equal the UP tally exactly.
                    ValidateRange(valResults, currentTarget, "UniversalIOCount", (byte)objectToValidate.AutoUniversalPortIOStructureElements.Length, (byte)PPICDConstants.UPPlugIn_SLOT_MAX, 0);
                    ValidateRange(valResults, currentTarget, "Count of Universal Port IO", objectToValidate.AutoUniversalPortIOStructureElements.Length, UPCount, UPCount);
                    // Uses the same slot and module-type packing as the expansion entries. For
                    // example, ModuleNumber 66 (2 × 32 + 2) decodes to slot 2 and type 2.
                    BitVector32.Section MSBitSlot = BitVector32.CreateSection(31);
                    BitVector32.Section MSBitModType = BitVector32.CreateSection(255, MSBitSlot);
                    foreach (AutoUniversalPortIOConfigurationStructureElement objAutoCfgStructure in objectToValidate.AutoUniversalPortIOStructureElements)
                    {
                        BitVector32 bvElement = new BitVector32(objAutoCfgStructure.ModuleNumber);

                        // Universal Port modules must have module type 2 and a slot from 1 up to
                        // UPPlugIn_SLOT_MAX.
                        ValidateRange(valResults, currentTarget, "Module Type of IO", bvElement[MSBitModType], 2, 2);
                        ValidateRange(valResults, currentTarget, "Slot ID of the Module", bvElement[MSBitSlot], PPICDConstants.UPPlugIn_SLOT_MAX, 1);
                        ValidateRange(valResults, currentTarget, "Vendor ID", objAutoCfgStructure.VendorID, UInt16.MaxValue, 0);
                        ValidateRange(valResults, currentTarget, "Product Type", objAutoCfgStructure.ProductType, UInt16.MaxValue, 0);
                        ValidateRange(valResults, currentTarget, "Product Code", objAutoCfgStructure.ProductCode, UInt16.MaxValue, 0);
                        ValidateRange(valResults, currentTarget, "Series Revision", objAutoCfgStructure.SeriesRevision, UInt16.MaxValue, 0);

                        // The module identity (vendor, product type, product code, series
                        // revision) is looked up in SuperTDB first. UPModuleConfig is consulted
                        // only when no XML element comes back, so a SuperTDB entry takes
                        // precedence.
                        XElement upModule = SuperTDB.Instance.GetIOUPElement(objAutoCfgStructure.VendorID, objAutoCfgStructure.ProductType, objAutoCfgStructure.ProductCode, objAutoCfgStructure.SeriesRevision);
                        IIOModule manifestModule = null;
                        // The expected channel and configuration sizes stay zero, and the name
                        // stays empty, unless one of the two lookups succeeds.
                        byte manifestInputData = 0;
                        byte manifestOutputData = 0;
                        UInt16 manifestNumOfConfigData = 0;
                        string upModuleName = string.Empty;
                        if (upModule != null)
                        {
                            // SuperTDB values are parsed from XML attributes of the module
                            // element, and the name attribute supplies the module name used in
                            // messages.
                            manifestInputData = Utility.ByteParse(upModule.Attribute("NumInputChan").Value);
                            manifestOutputData = Utility.ByteParse(upModule.Attribute("NumOutputChan").Value);
                            manifestNumOfConfigData = Utility.UInt16Parse(upModule.Attribute("NumOfConfigByte").Value);
                            upModuleName = upModule.Attribute("name").Value;
                        }
                        else
                        {
                            manifestModule = UPModuleConfig.GetIOModule(objAutoCfgStructure.VendorID, objAutoCfgStructure.ProductType, objAutoCfgStructure.ProductCode, objAutoCfgStructure.SeriesRevision);
                            if (manifestModule != null)
                            {
                                manifestInputData = manifestModule.InputDataCount;
                                manifestOutputData = manifestModule.OutputDataCount;
                                manifestNumOfConfigData = manifestModule.NumOfConfigData;
                                upModuleName = manifestModule.CatalogName;
                            }
                        }

                        // Each of the three size mismatches is logged separately with the same
                        // message text. The entries differ only in member name, and the message
                        // names the module and its slot.
                        if (upModule != null || manifestModule != null)
                        {
                            if (manifestInputData != objAutoCfgStructure.NumberOfInputChannel)
                            {
                                LogValidationResult(valResults, string.Format(ValidationRes.IOConfigInvalidUPModuleTemplateMessage, upModuleName, bvElement[MSBitSlot]), currentTarget, "NumInputChan");
                            }
                            if (manifestOutputData != objAutoCfgStructure.NumberOfOutputChannel)
                            {
                                LogValidationResult(valResults, string.Format(ValidationRes.IOConfigInvalidUPModuleTemplateMessage, upModuleName, bvElement[MSBitSlot]), currentTarget, "NumOutputChan");
                            }
                            if (manifestNumOfConfigData != objAutoCfgStructure.NumberOfConfigurationBytes)
                            {
                                LogValidationResult(valResults, string.Format(ValidationRes.IOConfigInvalidUPModuleTemplateMessage, upModuleName, bvElement[MSBitSlot]), currentTarget, "NumOfConfigByte");
                            }
                        }
                        else
                        {
                            // Neither source knows the module, so only an unknown-module entry
                            // carrying the slot is logged and no channel or configuration sizes
                            // are compared.
                            LogValidationResult(valResults, string.Format(ValidationRes.IOConfigUnknownUPModuleFoundMessage, bvElement[MSBitSlot]), currentTarget, "UnknownUPMType");
                        }
                    }
                    #endregion
                }
                else if (UPCount != 0)
                {
                    string strErrorMessage = GetInconsistentMembersMessage("Number of Universal Port in Structure elements", UPCount, "Number of Universal Port", 0);
                    LogValidationResult(valResults, strErrorMessage, currentTarget, ValUtils.JoinMembers("Number of Universal Port in Structure elements", "Number of Universal Port"));
                }
            }
            else if (objectToValidate.AutoConfigNumberOfObjects != 0)
            {
                // Without structure elements, the only check is that the header declares zero
                // objects; the type-specific arrays are not examined at all on this path.
                string strErrorMessage = GetInconsistentMembersMessage("Number of Objects", objectToValidate.AutoConfigNumberOfObjects, "Number of Structure Elements", 0);
                LogValidationResult(valResults, strErrorMessage, currentTarget, ValUtils.JoinMembers("Number of Objects", "Number of Structure Elements"));
            }
        } 
    }
}

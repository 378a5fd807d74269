/*
 * Fills the datalink entries of a DPI communication module from drive parameters. InitializeDpi
 * reads four parameter numbers from its XML node and resolves them against the owner's parameter
 * list into DpiIOConfig, DpiIOActual, MSInput and MSOutput. It then calls SetupDatalinks, which
 * reads two bit masks from the first two of these parameters. SetupDatalinks then walks the host
 * datalinks on port 0's default module, creating two entries per host link and counting configured
 * and actual links. InitializeDpi must therefore run before SetupDatalinks can succeed, and
 * CanCompare tests the same port 0 data that SetupDatalinks needs.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;

using log4net;

using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.DataModel.Storage;
using ElnoVan;

using BRIROTO.StdDrive.DPI.BasicParameters;
using BRIROTO.StdDrive.DPI.Node;
using BRIROTO.StdDrive.DPI.Parameters;

namespace BRIROTO.StdDrive.DPI.Datalinks
{
    internal class DpiCommDatalinks : DpiBasicCommDatalinks,
        IDpiCommDatalinks
    {
        #region CTOR/DTOR
        public DpiCommDatalinks()
            : base()
        {
        }
        #endregion

        #region IDpiCommDatalinks
        public IDpiParameterInstance DpiIOConfig { get; private set; }
        public IDpiParameterInstance DpiIOActual { get; private set; }
        public IDpiParameterInstance MSInput { get; private set; }
        public IDpiParameterInstance MSOutput { get; private set; }
        #endregion

        protected override ResultInfo InitializeDpi(BRIROTO.DataModel.Storage.MelvizaModuleDataStore loadObject, XmlNode loadNode, ProgressTask progressTask, BRIROTO.DataModel.InitializeFrom canInitializeFrom, out BRIROTO.DataModel.InitializeFrom didInitializeFrom)
        {
            // Assigned first because it is an out parameter, and every exit, including the
            // boot-mode return, must set it.
            didInitializeFrom = default(InitializeFrom);
            try
            {
                // In boot mode nothing is read, so the four parameters stay null and any later
                // SetupDatalinks call reports failure.
                if (DpiInterpreter.IsInBootMode(DeviceInfo.SupportBits.LastRead.Value_Data))
                {
                    return ResultInfo.GetSuccessResult();
                }

                // A missing element, or text that ushort.TryParse rejects, leaves its ID at 0,
                // which is then looked up like any other number.
                ushort dpiIOConfigParamID = 0;
                ushort dpiIOActualParamID = 0;
                ushort msInputParamID = 0;
                ushort msOutputParamID = 0;
                foreach (XmlNode node in loadNode.ChildNodes)
                {
                    // Child elements with other names are ignored, and a repeated element
                    // overwrites the earlier value.
                    switch (node.Name)
                    {
                        case "DpiIOConfig":
                            {
                                ushort.TryParse(node.InnerText, out dpiIOConfigParamID);
                                break;
                            }
                        case "DpiIOActual":
                            {
                                ushort.TryParse(node.InnerText, out dpiIOActualParamID);
                                break;
                            }
                        case "MSInput":
                            {
                                ushort.TryParse(node.InnerText, out msInputParamID);
                                break;
                            }
                        case "MSOutput":
                            {
                                ushort.TryParse(node.InnerText, out msOutputParamID);
                                break;
                            }

                    }
                }

                {
                    IDpiParameterClass parameterList;
                    // A parameter that is not found leaves its property null, and SetupDatalinks
                    // then returns a failure.
                    if (Owner.Data_TryGetValue<IDpiParameterClass>(out parameterList))
                    {
                        if (parameterList.Parameters.ContainsKey(dpiIOConfigParamID))
                        {
                            DpiIOConfig = parameterList.Parameters[dpiIOConfigParamID];
                        }

                        if (parameterList.Parameters.ContainsKey(dpiIOActualParamID))
                        {
                            DpiIOActual = parameterList.Parameters[dpiIOActualParamID];
                        }

                        if (parameterList.Parameters.ContainsKey(msInputParamID))
                        {
                            MSInput = parameterList.Parameters[msInputParamID];
                        }

                        if (parameterList.Parameters.ContainsKey(msOutputParamID))
                        {
                            MSOutput = parameterList.Parameters[msOutputParamID];
                        }
                    }
                    // The setup result becomes InitializeDpi's result, so a missing config or
                    // actual parameter surfaces here as a failure.
                    return SetupDatalinks();
                }
            }
            finally
            {
                // Runs on every exit, including the boot-mode return and exceptions, so the
                // progress task always ends at completion 1.0.
                progressTask.UpdateCompletion(1.0, string.Empty);
            }
        }

        #region IComparableModuleData

        /// <summary>
        /// True only when port 0 exists and its default module carries both host datalinks and a
        /// parameter list. This is the same test SetupDatalinks makes before adding links.
        /// </summary>
        public override bool CanCompare
        {
            get
            {
                DpiPort port0;
                IDpiHostDatalinks hostDatalinks;
                IDpiParameterClass parameterList;
                return ((DpiNode)Node).Ports.TryGetValue(0, out port0) &&
                    port0.DefaultModule.Data_TryGetValue<IDpiHostDatalinks>(out hostDatalinks) &&
                    port0.DefaultModule.Data_TryGetValue<IDpiParameterClass>(out parameterList);
            }
        }
        public override ResultInfo SetupDatalinks()
        {
            // Only a missing DpiIOConfig or DpiIOActual returns an error. A missing port 0 or
            // missing host data still returns this success value, with no links.
            ResultInfo retVal = ResultInfo.GetSuccessResult();
            // setup the datalinks from config
            m_datalinks.Clear();
            // The counts are reset together with the dictionary so that repeated calls do not
            // accumulate.
            m_basicConfiguration.ActualLinks = 0;
            m_basicConfiguration.ConfiguredLinks = 0;

            int configMask;
            int actualMask;

            // Both masks rely on DpiIOConfig and DpiIOActual having been resolved during
            // InitializeDpi; without them the links stay empty and the setup fails.
            if (DpiIOConfig == null || DpiIOActual == null)
            {
                return new ResultInfo(new ResultInfoErrorText(Properties.Resources.Datalinks, CommonStrings.UnableToRead(Properties.Resources.Datalinks)));
            }
             // Bit 0 is not read; bits with values 2, 4, 8 and 16 map to links A to D. Example:
             // configMask 10 (binary 1010) enables A and C and leaves B and D off.
             configMask = (int)(DpiIOConfig.ScaledValue.LastRead.Value_Integer);
            actualMask = (int)(DpiIOActual.ScaledValue.LastRead.Value_Integer);

            // configuredValueEnabled comes from the config mask and drives Enabled and
            // ConfiguredLinks. config comes from the actual mask and drives only ActualLinks.
            Dictionary<char, bool> configuredValueEnabled = new Dictionary<char, bool>();
            Dictionary<char, bool> config = new Dictionary<char, bool>();
            configuredValueEnabled.Add('A', ((configMask & 2) == 2));
            config.Add('A', ((actualMask & 2) == 2));
            configuredValueEnabled.Add('B', ((configMask & 4) == 4));
            config.Add('B', ((actualMask & 4) == 4));
            configuredValueEnabled.Add('C', ((configMask & 8) == 8));
            config.Add('C', ((actualMask & 8) == 8));
            configuredValueEnabled.Add('D', ((configMask & 16) == 16));
            config.Add('D', ((actualMask & 16) == 16));

            DpiPort port0;
            IDpiHostDatalinks hostDatalinks;
            IDpiParameterClass parameterList;
            if (((DpiNode)Node).Ports.TryGetValue(0, out port0) &&
                    port0.DefaultModule.Data_TryGetValue<IDpiHostDatalinks>(out hostDatalinks) &&
                    port0.DefaultModule.Data_TryGetValue<IDpiParameterClass>(out parameterList))
            {
                IDpiParameterInstance inParameter;
                IDpiParameterInstance outParameter;
                // Each host link is looked up by its key in the two maps above, so the key must be
                // 'A' to 'D', or the indexer throws KeyNotFoundException.
                foreach(KeyValuePair<char, IDpiDatalink> datalink in hostDatalinks.DataLinks)
                {
                    inParameter = null;
                    outParameter = null;
                    string inText1 = Properties.Resources.DefaultDisabledText;
                    string outText1 = Properties.Resources.DefaultDisabledText;
                    // The text source depends on the host kind. An SI host shows the scaled
                    // value's string. Without UseLink, the value is a parameter number resolved to
                    // that parameter's name. With UseLink, the Link value's string is shown. In
                    // every case a zero value means unassigned and keeps DefaultDisabledText.
                    if (hostDatalinks.IsSIHost)
                    {
                        if (datalink.Value.In1.ScaledValue.LastRead.Value_Integer != 0)
                        {
                            inText1 = datalink.Value.In1.ScaledValue.LastRead.Value_String;
                        }
                        if (datalink.Value.Out1.ScaledValue.LastRead.Value_Integer != 0)
                        {
                            outText1 = datalink.Value.Out1.ScaledValue.LastRead.Value_String;
                        }
                    }
                    else if (!hostDatalinks.UseLink)
                    {
                        if (datalink.Value.In1.ScaledValue.LastRead.Value_Integer != 0)
                        {
                            // A parameter number missing from the list also keeps the disabled
                            // text, and inParameter stays null.
                            if (parameterList.Parameters.TryGetValue((ushort)(datalink.Value.In1.ScaledValue.LastRead.Value_Integer), out inParameter))
                            {
                                inText1 = inParameter.Name.LastRead.Value_String;
                            }
                        }
                        if (datalink.Value.Out1.ScaledValue.LastRead.Value_Integer != 0)
                        {
                            if (parameterList.Parameters.TryGetValue((ushort)(datalink.Value.Out1.ScaledValue.LastRead.Value_Integer), out outParameter))
                            {
                                outText1 = outParameter.Name.LastRead.Value_String;
                            }
                        }
                    }
                    else
                    {
                        if ((ushort)datalink.Value.In1.Link.LastRead != 0)
                        {
                            inText1 = datalink.Value.In1.Link.LastRead.Value_String;
                        }
                        if ((ushort)datalink.Value.Out1.Link.LastRead != 0)
                        {
                            outText1 = datalink.Value.Out1.Link.LastRead.Value_String;
                        }
                    }


                    // Keyed by Character plus "1", for example "A1". A second host link with the
                    // same Character would make Add throw ArgumentException.
                    m_datalinks.Add(datalink.Value.Character + "1", new DpiBasicCommDatalink()
                        {
                            Enabled = configuredValueEnabled[datalink.Key],
                            DatalinkID = datalink.Value.Character.ToString(),
                            InID = Properties.Resources.In1,
                            InLink = inParameter,
                            InText = inText1,
                            OutID = Properties.Resources.Out1,
                            OutLink = outParameter,
                            OutText = outText1,
                        });

                    // Cleared so the "2" entry does not inherit parameters resolved for the "1"
                    // entry, because the lookups below are skipped when a value is zero.
                    inParameter = null;
                    outParameter = null;
                    inText1 = outText1 = Properties.Resources.DefaultDisabledText;
                    string inText2 = Properties.Resources.DefaultDisabledText;
                    string outText2 = Properties.Resources.DefaultDisabledText;
                    if (hostDatalinks.IsSIHost)
                    {
                        if (datalink.Value.In2.ScaledValue.LastRead.Value_Integer != 0)
                        {
                            inText2 = datalink.Value.In2.ScaledValue.LastRead.Value_String;
                        }
                        if (datalink.Value.Out2.ScaledValue.LastRead.Value_Integer != 0)
                        {
                            outText2 = datalink.Value.Out2.ScaledValue.LastRead.Value_String;
                        }
                    }
                    else if (!hostDatalinks.UseLink)
                    {
                        if (datalink.Value.In2.ScaledValue.LastRead.Value_Integer != 0)
                        {
                            if (parameterList.Parameters.TryGetValue((ushort)(datalink.Value.In2.ScaledValue.LastRead.Value_Integer), out inParameter))
                            {
                                inText2 = inParameter.Name.LastRead.Value_String;
                            }
                        }
                        if (datalink.Value.Out2.ScaledValue.LastRead.Value_Integer != 0)
                        {
                            if (parameterList.Parameters.TryGetValue((ushort)(datalink.Value.Out2.ScaledValue.LastRead.Value_Integer), out outParameter))
                            {
                                outText2 = outParameter.Name.LastRead.Value_String;
                            }
                        }
                    }
                    else
                    {
                        if ((ushort)datalink.Value.In2.Link.LastRead != 0)
                        {
                            inText2 = datalink.Value.In2.Link.LastRead.Value_String;
                        }
                        if ((ushort)datalink.Value.Out2.Link.LastRead != 0)
                        {
                            outText2 = datalink.Value.Out2.Link.LastRead.Value_String;
                        }
                    }

                    // Uses the same Enabled flag as the "1" entry, because the mask bits are per
                    // host link, not per input/output pair.
                    m_datalinks.Add(datalink.Value.Character + "2", new DpiBasicCommDatalink()
                    {
                        Enabled = configuredValueEnabled[datalink.Key],
                        DatalinkID = datalink.Value.Character.ToString(),
                        InID = Properties.Resources.In2,
                        InLink = inParameter,
                        InText = inText2,
                        OutID = Properties.Resources.Out2,
                        OutLink = outParameter,
                        OutText = outText2,
                    });
                    // Counted once per host link, not per entry. With config mask 10 and actual
                    // mask 2 over links A to D, ConfiguredLinks ends at 2 and ActualLinks at 1.
                    if (configuredValueEnabled[datalink.Key])
                    {
                        m_basicConfiguration.ConfiguredLinks++;
                    }
                    if (config[datalink.Key])
                    {
                        m_basicConfiguration.ActualLinks++;
                    }
                }
            }

            return retVal;
        }
        #endregion

        /// <summary>
        /// Returns a new DpiCommDatalinks so that clones keep the derived setup logic.
        /// </summary>
        protected override CacheableObject CloneWithoutData()
        {
            return new DpiCommDatalinks();
        }
    }
}

using System.Collections.Generic;
using System.Linq;
using JALROTIX.PVcBridgePackage.Interfaces;
using JALROTIX.PVcSettingsPackage;
using JALROTIX.PVcSettingsPackage.Communication;
using JALROTIX.PVcSettingsPackage.Communication.CommXmlParser;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using VsShellHost;
using Xunit;

namespace PanelDesigner.Tests
{
    /// <summary>
    /// The communication editor's metadata (068): the driver list, each driver's schema and the
    /// server-main description, read as the editor reads them, and a changed setting saved to the
    /// engine stand-in and read back. The writer's config is static, hence the shared collection.
    /// </summary>
    [Collection("Shell")]
    public class CommunicationTests
    {
        // The editor's driver key to protocol choice (SetCurProtocolByDriverKey).
        static readonly Dictionary<string, EnumCommProtocol> Protocols = new Dictionary<string, EnumCommProtocol>
        {
            { "df1", EnumCommProtocol.DF1 }, { "allenbradley_dh485", EnumCommProtocol.AB_DH485 },
            { "modbus", EnumCommProtocol.MODBUS }, { "modbus_ascii", EnumCommProtocol.MODBUS_ASCII },
            { "modbus_unsolicited", EnumCommProtocol.MODBUS_UNSOLICITED }, { "allenbradley_micro800_serial", EnumCommProtocol.AB_MICRO800_SERIAL },
            { "allenbradley_ethernet", EnumCommProtocol.AB_ETHERNET }, { "controllogix_ethernet", EnumCommProtocol.CONTROLLOGIX_ETHERNET },
            { "modbus_ethernet", EnumCommProtocol.MODBUS_ETHERNET }, { "allenbradley_micro800_ethernet", EnumCommProtocol.AB_MICRO800_ETHERNET },
        };

        [Fact]
        public void EveryListedDriverHasASchemaWhoseSettingsLieInItsDefaultConfiguration()
        {
            var drivers = new DriverInfoExtractor();
            drivers.Process();
            // Sorted key lists must match, so every listed driver has a protocol here and no
            // protocol lacks a driver.
            Assert.Equal(Protocols.Keys.OrderBy(k => k), drivers.AllDrivers.Select(d => d.Key).OrderBy(k => k));
            foreach (DriverPropDesc driver in drivers.AllDrivers)
            {
                var schema = new SchemaParser(Protocols[driver.Key]);
                schema.Process();
                Assert.NotEmpty(schema.GetValidTypes());
                // The writer's config is static, so each driver starts from a reset before its
                // default is built.
                CommsConfigWriter.ResetComms();
                CommsConfigWriter.InitializeCommsConfig(driver.Key);
                // The default configuration must hold at least one device.
                string device = CommsConfigReader.GetJsonStrOfDeviceByIndex(0);
                foreach (CustPropDesc prop in Leaves(schema.CustChannelProperties, CommsConfigWriter.CurCommsconfig, false, schema))
                    Assert.True(CommsConfigReader.GetJTokenByPathNoJArray(JObject.Parse(CommsConfigWriter.CurCommsconfig), prop.PropPath) is JValue, driver.Key + ": " + prop.PropPath);
                // 8 is the length of ";Device;". Cutting after it turns
                // ".;DeviceList;Device;CustomDeviceProperties;X" into "CustomDeviceProperties;X",
                // a path relative to the device's own JSON.
                foreach (CustPropDesc prop in Leaves(schema.CustDevProperties, device, true, schema))
                    Assert.True(CommsConfigReader.GetJTokenByPathNoJArray(JObject.Parse(device), prop.PropPath.Substring(prop.PropPath.IndexOf(";Device;") + 8)) is JValue, driver.Key + ": " + prop.PropPath);
            }
        }

        /// <summary>The properties with a value of their own: groups opened, a choice's selected branch only, popup grids and properties dropped when disabled left out.</summary>
        static IEnumerable<CustPropDesc> Leaves(List<CustPropDesc> props, string json, bool device, SchemaParser schema)
        {
            foreach (CustPropDesc prop in props)
            {
                if (prop.DispStyle == EnumDisplayStyle.PROTOCOL_CHOICE)
                {
                    // The selected branch of a choice is stored under ";xs-choice;value" beside
                    // the choice's path.
                    string path = prop.PropPath + ";xs-choice;value";
                    string choice = device ? CommsConfigReader.GetDevPropValueByPath(path, json) : CommsConfigReader.GetValueByPropertyPath(path, json);
                    // The stored choice must be one of the choice's listed values.
                    Assert.Contains(prop.EnumList, e => choice == (string)e.Value);
                    // Sub-properties carry the branch they belong to in Tag.
                    foreach (CustPropDesc sub in prop.SubProperties.Where(s => choice == (string)s.Tag))
                        yield return sub;
                }
                else if (prop.IsGroupProperty && prop.DispStyle == EnumDisplayStyle.NONE)
                {
                    // Only groups shown as NONE are opened. Other groups, such as popup grids and
                    // panels, fall through and are skipped, because the last branch takes
                    // non-groups only.
                    foreach (CustPropDesc sub in Leaves(prop.SubProperties, json, device, schema))
                        yield return sub;
                }
                else if (!prop.IsGroupProperty && !schema.TokensNoSaveIfDisabled.Any(t => t.EndsWith(prop.Name)))
                    yield return prop;
            }
        }

        [Fact]
        public void Df1SchemaGivesTheEditorItsColumnsChoicesAndRules()
        {
            var schema = new SchemaParser(EnumCommProtocol.DF1);
            schema.Process();
            CustPropDesc link = schema.CustChannelProperties.Single();
            Assert.Equal(EnumDisplayStyle.NONE, link.DispStyle); // a group the editor opens into columns
            CustPropDesc protocol = link.SubProperties.Single(p => p.Name == "Protocol");
            Assert.Equal(EnumDisplayStyle.PROTOCOL_CHOICE, protocol.DispStyle);
            CustPropDesc onlyStation = protocol.SubProperties.Single(p => p.Name == "OnlyAcceptResponsesForStationNum");
            Assert.Equal("FullDuplex", onlyStation.Tag);
            // The selected branch's name sits in the property path between the choice and the
            // property.
            Assert.Equal("Project;ChannelList;Channel;CustomChannelProperties;LinkSettings;Protocol;FullDuplex;OnlyAcceptResponsesForStationNum", onlyStation.PropPath);
            // SLCModule takes its list's path; its slots open in a grid.
            CustPropDesc modules = schema.CustDevProperties.Single(p => p.Name == "SLCModuleList").SubProperties.Single();
            Assert.Equal(EnumDisplayStyle.POPUP_GRID, modules.DispStyle);
            Assert.Equal("Project;ChannelList;Channel;DeviceList;Device;CustomDeviceProperties;SLCModuleList", modules.PropPath);
            // Only the string "1" sets a flag, and each flag is read from its own block.
            Assert.True(schema.HasTiming && schema.EnableConnectTimeOutInEEFlags);
            Assert.False(schema.EnableConnectTimeOutInFlags);
            Assert.Contains("SwapPLC5FloatWords", schema.TokensNoSaveIfDisabled);

            var servermain = new ServermainParser();
            servermain.Process();
            CustPropDesc flowControl = servermain.SerialProps.Single(p => p.Name == "FlowControl");
            Assert.DoesNotContain(flowControl.EnumList, e => (string)e.Value == "RTS Manual"); // the last choice is not supported
            Assert.Equal("Project;ChannelList;Channel;DeviceList;Device;ModelInfo;Model", servermain.DeviceProps.Single(p => p.Name == "ModelInfo").PropPath);
            Assert.Equal(EnumDisplayStyle.POPUP_PANEL, servermain.DeviceProps.Single(p => p.Name == "Timing").DispStyle);
        }

        [Fact]
        public void ChangedStationAddressIsSavedToTheEngineAndReadBack()
        {
            ShellHost shell = ShellHost.Instance;
            shell.Add(typeof(SPVcBridgeServices), BridgeTests.StartBridge());
            Assert.Equal(0, ((IVsPackage)new PVcSettingsPackagePackage()).SetSite(shell));
            var settings = (ISettingsService)Package.GetGlobalService(typeof(SSettingsService));
            // The writer is static, so a config left by another test is cleared before the default
            // is built.
            CommsConfigWriter.ResetComms();
            settings.InitializeDefaultComms("allenbradley_dh485");
            // A freshly built default does not count as modified.
            Assert.False(settings.IsCommsModified());

            var schema = new SchemaParser(EnumCommProtocol.AB_DH485);
            schema.Process();
            string path = schema.CustChannelProperties.Single(p => p.Name == "StationAddress").PropPath;
            JObject config = JObject.Parse(CommsConfigWriter.CurCommsconfig);
            CommsConfigWriter.SetValueByPropertyPath(path, ref config, 5u);
            // The change reaches the settings service only when written back to CurCommsconfig.
            CommsConfigWriter.CurCommsconfig = config.ToString(Formatting.None);
            Assert.True(settings.IsCommsModified());
            Assert.True(settings.SaveCommsToRuntime());

            // The local config is cleared so the read below can only come from the engine.
            CommsConfigWriter.ResetComms();
            Assert.True(CommsConfigReader.GetCommsConfigFromRuntime());
            // The value written as 5u reads back as the text "5".
            Assert.Equal("5", CommsConfigReader.GetValueByPropertyPath(path, CommsConfigReader.CurCommsConfig));
            // The port the panel uses comes from the channel's port name, DH485 naming no connection.
            Assert.Equal("DHX2", CommsConfigReader.GetValueByPropertyName("CHMIPort", CommsConfigReader.CurCommsConfig));
        }

        [Fact]
        public void DefaultControllerOfAConfigurationWithEveryControllerDeletedIsEmpty()
        {
            ShellHost shell = ShellHost.Instance;
            shell.Add(typeof(SPVcBridgeServices), BridgeTests.StartBridge());
            Assert.Equal(0, ((IVsPackage)new PVcSettingsPackagePackage()).SetSite(shell));
            var settings = (ISettingsService)Package.GetGlobalService(typeof(SSettingsService));
            CommsConfigWriter.ResetComms();
            settings.InitializeDefaultComms("df1");
            JObject config = JObject.Parse(CommsConfigWriter.CurCommsconfig);
            // Every device is removed, leaving the configuration with no controller at all.
            CommsConfigReader.GetJArrayOfDevices(config).RemoveAll();
            CommsConfigWriter.CurCommsconfig = config.ToString(Formatting.None);

            string name;
            settings.GetDefaultControllerName(out name);
            // With no controller, the name is empty rather than null.
            Assert.Equal(string.Empty, name);
        }
    }
}

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using SELDALOR.IOFramework;
using SELDALOR.MSP.Exception;
using SELDALOR.MSP.ModuleProfileLoader;
using SELDALOR.MSP.ModuleProfileLoader.Base;
using SELDALOR.MSP.ModuleProfileLoader.Base.ModuleInfoInterface;
using SELDALOR.MSP.XamlConfig;
using SELDALOR.MSP.XamlConfig.ViewModel;
using Xunit;

namespace IOFramework.Tests
{
    public class XamlConfigTests
    {
        private static readonly string ProfileDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ModuleProfile");

        /// <summary>
        /// Loads the module profile and builds the page settings for its feature page, as the
        /// I/O framework's XAML page manager does.
        /// </summary>
        private static XamlConfigInfo LoadFeaturePageConfig(out IOModuleDataAccessor accessor, Action configDataChanged, string dataSourceFile = null)
        {
            XElement root = XElement.Load(Path.Combine(ProfileDir, "ModuleProfile.xml"));
            IList<IModule> modules = ModuleProfileUtilities.LoadModuleProfile(root, ModuleProfileUtilities.GetProfileFileVersion(null, root));
            IPageLayoutDef page = ModuleProfileUtilities.GetPageLayoutDefs(modules).Single();
            accessor = new IOModuleDataAccessor(modules[0].IdentityInfo.CatalogName, modules[0].ConfigDataInfo.DefConfigData.ToArray());
            return new XamlConfigInfo
            {
                XAMLPagePath = Path.Combine(ProfileDir, page.FeaturePageLayout),
                DataSourceConfigPath = dataSourceFile ?? Path.Combine(ProfileDir, page.ConfigDataDef),
                ResConfigPath = Path.Combine(ProfileDir, "Resources.xml"),
                DataAccessor = accessor,
                CurrentUICulture = CultureInfo.InvariantCulture,
                ConfigDataChangedCallback = configDataChanged,
            };
        }

        [Fact]
        public void XamlModuleProfile_FeaturePageDataReadsAndWritesTheModuleConfigData()
        {
            int changes = 0;
            IOModuleDataAccessor accessor;
            IXamlMainViewModel viewModel = XamlMainViewModelCreator.GetViewModel(LoadFeaturePageConfig(out accessor, () => changes++));

            Assert.Equal("Speed", viewModel.LocalizedSource["Title"]);
            var speed = viewModel.DataSource["Speed"];
            Assert.Equal((ushort)100, speed.Value);
            Assert.Equal(string.Empty, speed.Validate());

            speed.Value = "1200";

            var configData = (byte[])accessor.GetConfigItemValue(Definitions.IOConfigDataName);
            Assert.Equal(1200, BitConverter.ToUInt16(configData, 2));
            Assert.Equal(1, changes);
            Assert.Equal("Speed must be between 0 and 1000.", speed.Validate());
        }

        [Fact]
        public void DataSourcesSharingAName_AreADataStructureError()
        {
            string file = Path.Combine(Path.GetTempPath(), "ConfigData" + Guid.NewGuid().ToString("N") + ".xml");
            new XElement("XamlDataSources", new XAttribute("Version", "1.0"),
                new XElement("DataSource", new XAttribute("Name", "Speed"), new XAttribute("Type", "UInt16")),
                new XElement("DataSource", new XAttribute("Name", "Speed"), new XAttribute("Type", "Byte"))).Save(file);
            try
            {
                IOModuleDataAccessor accessor;
                Assert.Throws<XamlConfigDataStructException>(() => XamlMainViewModelCreator.GetViewModel(LoadFeaturePageConfig(out accessor, null, file)));
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}

using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using JALROTIX.PanelDeviceLibrary;
using JALROTIX.PanelDeviceLibrary.MetaObjects;
using Xunit;

namespace PanelDesigner.Tests
{
    public class PanelDeviceLibraryTests
    {
        [Fact]
        public void EveryCatalogueDeviceShowsLocalizedPropertiesAndHasAToolboxBitmap()
        {
            var assembly = typeof(DeviceManager).Assembly;
            // Every entry in the catalogue is checked, so a device added without a bitmap or
            // localized names fails here.
            foreach (PanelDeviceInfo info in DeviceManager.PanelDeviceInfo.Values)
            {
                // Bitmap names a manifest resource in the DeviceManager assembly itself.
                using (var stream = assembly.GetManifestResourceStream(info.Bitmap))
                    Assert.NotNull(stream);
                // Each lookup must return the catalogue's own entry.
                Assert.Same(info, DeviceManager.FindPanelDeviceInfoByDeviceType(info.DeviceType));
                Assert.Same(info, DeviceManager.FindPanelDeviceInfoByDesignTimeType(info.DesignTimeType));

                // Every design-time type needs a constructor taking a UserControl, or
                // CreateInstance throws.
                var device = (MetaObject)Activator.CreateInstance(info.DesignTimeType, new UserControl());
                PropertyDescriptorCollection props = TypeDescriptor.GetProperties(device);
                Assert.True(props.Count > 0, info.DeviceType);
                Assert.All(props.Cast<PropertyDescriptor>(), p => Assert.False(string.IsNullOrEmpty(p.DisplayName), info.DeviceType + "." + p.Name));
            }
            Assert.True(DeviceManager.FindPanelDeviceInfoByDeviceEnum(DeviceManager.EnumPanelDeviceType.MOPolygon).MultiPointDevice);
        }
    }
}

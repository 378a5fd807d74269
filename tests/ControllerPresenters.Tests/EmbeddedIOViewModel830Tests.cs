using System.Linq;
using SELDALOR.Micro800.Globalization;
using SELDALOR.Micro800Controller;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.EmbeddedIO;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using Xunit;

namespace ControllerPresenters.Tests
{
    // The embedded I/O page (136) of a Micro850 with DC inputs (143): the choices of an input filter.
    public class EmbeddedIOViewModel830Tests
    {
        [Fact]
        public void Dc_filter_choices_name_milliseconds_and_microseconds()
        {
            // Loads the page's data objects from the configuration before the filter choices are
            // read.
            var page = new EmbeddedIOViewModel830(Micro850.OpenConfiguration(Micro850.NewFolder()), ConnectedController.Instance);
            page.UpdateDataObjects();

            // Only the first input filter is checked.
            var choices = page.InputFilters.First().ValueRange;
            // The expected text is built from the same resource formats, so the test holds in any
            // language. The DC choices give 1 ms, 2 ms and 500 µs.
            Assert.Equal(string.Format(PresentationAndUIRes.InputDebounceFilter_DC_ms, 1), choices.Single(c => c.Value == (byte)InputFilterConfigurationElement.eInputFilter.e1ms_DC).DisplayText);
            Assert.Equal(string.Format(PresentationAndUIRes.InputDebounceFilter_DC_ms, 2), choices.Single(c => c.Value == (byte)InputFilterConfigurationElement.eInputFilter.e2ms_DC).DisplayText);
            Assert.Equal(string.Format(PresentationAndUIRes.InputDebounceFilter_DC_us, 500), choices.Single(c => c.Value == (byte)InputFilterConfigurationElement.eInputFilter.e500us_DC).DisplayText);
        }
    }
}

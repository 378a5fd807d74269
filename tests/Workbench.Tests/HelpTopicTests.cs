using TorvaZa.ConnectedComponentsWorkbench.CCWHelpContext;
using Xunit;

namespace Workbench.Tests
{
    // Help topics (156) come from the topics XML of SELDALOR.Core.Globalization.HelpRes, then from run-time additions.
    public class HelpTopicTests
    {
        [Fact]
        public void Topic_is_found_from_its_key_in_the_topics_xml_before_added_topics()
        {
            // The provider is shared by the process, and added topics stay for later tests.
            var provider = HelpTopicProvider.Instance;

            Assert.Equal("CCW.device_details", provider.GetTopic("DeviceDetails"));
            // A key already in the topics XML cannot be added, and the XML value is kept.
            Assert.False(provider.AddHelpTopic("DeviceDetails", "other"));
            Assert.Equal("CCW.device_details", provider.GetTopic("DeviceDetails"));
            // An unknown key gives null, and only GetTopicOrDefault substitutes the fallback.
            Assert.Null(provider.GetTopic("Unknown.Page"));
            Assert.Equal("def", provider.GetTopicOrDefault("Unknown.Page", "def"));

            Assert.True(provider.AddHelpTopic("Added.Page", "CCW.added"));
            // Adding the same key twice is refused, and the first value is kept.
            Assert.False(provider.AddHelpTopic("Added.Page", "CCW.again"));
            Assert.Equal("CCW.added", provider.GetTopicOrDefault("Added.Page", "def"));
        }

        [Fact]
        public void Keyword_and_help_requests_go_to_the_callbacks_the_host_registers()
        {
            var provider = CCWHelpContextProvider.Instance;
            string keyword = null, shown = null;
            // Setting a keyword before any callback is registered must not throw.
            provider.SetKeyword("before.registration");
            provider.SetHelpContextCallBack = k => keyword = k;
            provider.DisplayHelpCallBack = k => shown = k;
            try
            {
                provider.SetKeyword(HelpTopicProvider.Instance.GetTopic("DeviceDetails"));
                provider.DisplayHelp("CCW.added");
            }
            finally
            {
                // The callbacks are cleared in finally because the provider is shared.
                provider.SetHelpContextCallBack = null;
                provider.DisplayHelpCallBack = null;
            }

            Assert.Equal("CCW.device_details", keyword);
            Assert.Equal("CCW.added", shown);
        }
    }
}

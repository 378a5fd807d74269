using System.Linq;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using Xunit;

namespace ControllerPresenters.Tests
{
    // The trim pot page's presenter (136) over the trim pots that a trim pot plug-in module writes into the configuration (143).
    public class TrimPotsChannelsPresenterTests
    {
        [Fact]
        public void Page_rows_show_the_trim_pots_written_for_the_slot()
        {
            var info = Micro850.OpenConfiguration(Micro850.NewFolder());
            var trimPots = info.FindObject<TrimPot>(SuperTDBConstants.GUID_TrimPot);
            // Two trim pots are written for slot 1, the slot the presenter below is built for.
            trimPots.AddNewTrimPotData(1, 0);
            trimPots.AddNewTrimPotData(1, 1);

            var presenter = new TrimPotsChannelsPresenter(1);

            Assert.Equal(2, presenter.NoOfTrimPotInCurrentSlot);
            // Row 0 of slot 1 shows the ID of the second trim pot in the list.
            Assert.Equal(trimPots.TrimPots.ElementAt(1).ID, presenter.GetValue<ushort>(presenter.TrimPotIDProp, 1, 0));
            // A trim pot just written has an upper limit of 255.
            Assert.Equal((ushort)255, presenter.GetValue<ushort>(presenter.UpperLimitProp, 1, 0));
        }
    }
}

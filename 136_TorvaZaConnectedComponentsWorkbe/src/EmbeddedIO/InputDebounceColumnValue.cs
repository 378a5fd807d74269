/*
 * Pairs the text shown for one filter or debounce choice with the byte code stored in the model
 * when that choice is picked. Rows compare Value with their current code to find their selected
 * entry.
 */
using static TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.ConfigPresenter;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.EmbeddedIO
{
    public class InputDebounceColumnValue
    {
        public InputDebounceColumnValue(string display, byte value)
        {
            this.DisplayText = display;
            this.Value = value;
        }

        #region Data Binding Properties
        public string DisplayText { get; set; }
        public byte Value { get; set; }
        #endregion

        /// <summary>
        /// Returns the display text, so controls listing these objects show it without a template.
        /// </summary>
        public override string ToString()
        {
            return DisplayText;
        }
    }
}

using SELDALOR.UI.Framework;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsFeaturePages
{
    /// <summary>
    /// The page of a trim pot channel: the properties of its presenter. The device editor enables or disables it
    /// as one control, with its rows.
    /// </summary>
    public class TrimPotChannelCtrl : FeaturePage
    {
        public TrimPotChannelCtrl(PresenterBase presenter) : base(presenter)
        {
        }
    }
}

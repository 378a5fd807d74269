using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using SELDALOR.IOFramework;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsFeaturePages;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsWinFormGUI
{
    public partial class Micro800ConfigPropertiesCtrl
    {
        /// <summary>
        /// The factory that creates the feature page of the selected tree node; the General node's page is the
        /// controller overview (the controller's picture with its overlays).
        /// </summary>
        public FeaturePagesUIFactory CIPGuiObject { get; } = new OverviewPagesUIFactory();

        private class OverviewPagesUIFactory : FeaturePagesUIFactory
        {
            public override UserControl CreateEditor(DeviceInfoTreeTag tag)
            {
                return tag.Category == SuperTDBConstants.CAT_General ? new Micro800ConfigOverview() : base.CreateEditor(tag);
            }
        }

        /// <summary>
        /// Whether the page is the I/O framework's WPF container. Where WPF is missing (Mono) that type can't load,
        /// and no page can be one.
        /// </summary>
        private static bool IsWpfControlContainer(Control ctrl)
        {
            try
            {
                return IsOfWpfControlContainerType(ctrl);
            }
            catch (TypeLoadException)
            {
                return false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool IsOfWpfControlContainerType(Control ctrl)
        {
            return ctrl is WPFControlContainer;
        }
    }
}

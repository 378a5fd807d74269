using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using SELDALOR.IOFramework;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsFeaturePages;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsWinFormGUI
{
    public partial class Micro800ConfigPropertiesCtrl
    {
        /// <summary>
        /// The factory that creates the feature page of the selected tree node.
        /// </summary>
        public FeaturePagesUIFactory CIPGuiObject { get; } = new FeaturePagesUIFactory();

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

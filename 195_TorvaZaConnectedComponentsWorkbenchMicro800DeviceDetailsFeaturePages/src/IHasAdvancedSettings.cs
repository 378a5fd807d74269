using System;
using SELDALOR.UI.Framework;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsFeaturePages
{
    /// <summary>
    /// A feature page that brings its own advanced-settings control, which the device editor shows
    /// below the page.
    /// </summary>
    public interface IHasAdvancedSettings
    {
        /// <summary>Raised when the page replaced its advanced-settings control.</summary>
        event EventHandler AdvancedSettingsUIChanged;

        /// <summary>Gives the page's current advanced-settings control.</summary>
        CCWUserControl GetAdvancedSettingsUI();
    }
}

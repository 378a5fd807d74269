using System.Windows.Forms;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface
{
    /// <summary>
    /// Presenter for config object.
    /// </summary>
    public interface IConfigPresenter
    {
        /// <summary>
        /// Gets the config object of this presenter.
        /// </summary>
        ICIPConfigObject CIPObject
        {
            // The configuration object this presenter edits and shows.
            get;
        }

        /// <summary>
        /// Add a changed event to the current presenter.
        /// </summary>
        /// <param name="e">The event do be added to the current presenter.</param>
        void AddChangedEvent(PropertyValueChangedEventHandler e);

        /// <summary>
        /// Remove a changed event from the current presenter.
        /// </summary>
        /// <param name="e">The event do be removed from the current presenter.</param>
        void RemoveChangedEvent(PropertyValueChangedEventHandler e);

        /// <summary>
        /// Get Control
        /// </summary>
        /// <returns>Control of Current Presenter.</returns>
        Control GetControl();
    }
}

namespace TORLELIX.DeviceDetailsView
{
    using System.Windows.Controls;
    using TORLELIX.ModelInterface;
    using TORLELIX.ModelInterface.View;
    using TORLELIX.ServicesProvider;

    /// <summary>
    /// Common part of the view creators: the shared view model and the active device's data.
    /// </summary>
    public abstract class ViewCreatorBase : IViewCreator
    {
        /// <summary>
        /// The view model shared by every control the creator returns.
        /// </summary>
        protected IViewModel vm_;

        /// <summary>
        /// The registered device data manager, or null when none is registered.
        /// </summary>
        protected static IDeviceDataManager DataMgr
        {
            get { return BelmemexServicesProvider.Instance.GetServiceProvider(typeof(IDeviceDataManager)) as IDeviceDataManager; }
        }

        public abstract UserControl GetControl();

        public IViewModel GetViewModel()
        {
            return vm_;
        }

        public void Clear()
        {
            if (vm_ != null)
            {
                vm_.Clear();
                vm_ = null;
            }
        }
    }
}

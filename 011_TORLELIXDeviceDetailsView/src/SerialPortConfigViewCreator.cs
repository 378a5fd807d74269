/*
 * Supplies the serial port configuration view together with its view model. The view model is kept
 * in the inherited vm_ field and reused across calls, and it is built from DataMgr's active device
 * configuration and metadata. Each request yields a fresh view bound to that shared model.
 */
namespace TORLELIX.DeviceDetailsView
{
    #region NameSpaces

    using TORLELIX.DeviceDetailsViewModel;

    #endregion //NameSpaces

    /// <summary>
    /// Serial Port Configuration Creator
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.StyleCop.CSharp.OrderingRules", "SA1201:ElementsMustAppearInTheCorrectOrder", Justification = "Already reviewed by Microsoft")]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.StyleCop.CSharp.DocumentationRules", "SA1649:FileHeaderFileNameDocumentationMustMatchFileName", Justification = "Already reviewed by Microsoft")]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Already reviewed by Microsoft")]
    public class SerialPortConfigViewCreator : ViewCreatorBase
    {
        #region Private members

        /// <summary>
        /// Instance holder
        /// </summary>
        private ushort instance;

        #endregion Private members

        #region IViewCreator Members

        /// <summary>
        /// Gets the module specific configuration user control object.
        /// </summary>
        /// <returns>
        /// Module specific configuration user control object.
        /// </returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Already reviewed by Microsoft")]
        public override System.Windows.Controls.UserControl GetControl()
        {
            // The instance number is reset to 2 on every call, so the model always targets that
            // instance whatever it held before.
            this.instance = 2;
            // The view model is created only on the first call, and later calls reuse it so its
            // state carries over between views.
            if (vm_ == null)
            {
                // The model takes its data from the configuration and metadata of the device that
                // is active at this moment.
                vm_ = new SerialPortViewModel(DataMgr.ActiveDeviceConfiguration, DataMgr.ActiveDeviceMetaData, this.instance);
            }
            else if ((vm_ as SerialPortViewModel).Instance != this.instance)
            {
                (vm_ as SerialPortViewModel).Instance = this.instance;
            }

            // A new view is returned on each call, but every view shares the same view model as
            // its DataContext.
            return new SerialPortConfigView { DataContext = vm_ };
        }

        #endregion IViewCreator Members
    }
}

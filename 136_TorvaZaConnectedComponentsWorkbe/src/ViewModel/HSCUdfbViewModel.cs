namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.ViewModel
{
    /// <summary>
    /// ViewModel for the UDFB Control for HSC
    /// </summary>
    public class HSCUdfbViewModel : CCWViewModelBase
    {       
        /// <summary>
        /// Initializes a new instance of the <see cref="HSCUdfbViewModel"/> class.
        /// </summary>        
        public HSCUdfbViewModel() : base()
        {            
        }
    }
}

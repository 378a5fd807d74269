using RADrvAPI;
using RADrvWizardControls;

namespace PF755_StartupWizard
{
    /// <summary>
    /// The drive's start-up wizard on port 0: the reference and Ethernet port pages. This part holds no encoder page
    /// for the feedback device the reference page links to, so it adds and removes none.
    /// </summary>
    public class PF755_Wizard : RADrvAPIForm, iPF750_encoderAddRemovable
    {
        public PF755_Wizard(DeviceAccess deviceAccess) : base(deviceAccess, 0)
        {
            AddPage(PF755_StartupWizardResources.PF755_StartupWizard2.ReferencePage, new PF755_Reference(this));
            AddPage(PF755_StartupWizardResources.PF755_StartupWizard2.EthernetPortPage, new PF755_EthernetPort(this));
        }

        public void AddEncoderPage(ParameterID selectParameter, ParameterID linkedParameter, WizardPage page)
        {
        }

        public void RemoveEncoderPage(ParameterID selectParameter, ParameterID linkedParameter)
        {
        }
    }
}

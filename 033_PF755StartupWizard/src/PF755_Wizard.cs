using System.Collections.Generic;
using RADrvAPI;
using RADrvWizardControls;

namespace PF755_StartupWizard
{
    /// <summary>
    /// The drive's start-up wizard on port 0: the reference and Ethernet port pages. It keeps the feedback
    /// parameters the reference page links to (EncoderLinks); this part holds no encoder page to show for them.
    /// </summary>
    public class PF755_Wizard : RADrvAPIForm, iPF750_encoderAddRemovable
    {
        readonly List<ParameterID> encoderLinks = new List<ParameterID>();

        public PF755_Wizard(DeviceAccess deviceAccess) : base(deviceAccess, 0)
        {
            Text = PF755_StartupWizardResources.PF755_StartupWizard2.WizardTitle;
            AddPage(PF755_StartupWizardResources.PF755_StartupWizard2.ReferencePage, new PF755_Reference(this));
            AddPage(PF755_StartupWizardResources.PF755_StartupWizard2.EthernetPortPage, new PF755_EthernetPort(this));
        }

        public IList<ParameterID> EncoderLinks => encoderLinks.AsReadOnly();

        public void AddEncoderPage(ParameterID selectParameter, ParameterID linkedParameter, WizardPage page)
        {
            if (linkedParameter != null && linkedParameter.IsValid && !encoderLinks.Contains(linkedParameter))
                encoderLinks.Add(linkedParameter);
        }

        public void RemoveEncoderPage(ParameterID selectParameter, ParameterID linkedParameter)
        {
            if (linkedParameter != null) encoderLinks.Remove(linkedParameter);
        }
    }
}

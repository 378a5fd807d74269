using RADrvAPI;
using RADrvWizardControls;

namespace PF755_StartupWizard
{
    /// <summary>A wizard that adds and removes the encoder page of the feedback device a page links to.</summary>
    public interface iPF750_encoderAddRemovable
    {
        void AddEncoderPage(ParameterID selectParameter, ParameterID linkedParameter, WizardPage page);
        void RemoveEncoderPage(ParameterID selectParameter, ParameterID linkedParameter);
    }
}

using BRIROTO.GUI.Utilities;
using BRIROTO; 
using BRIROTO.DataModel; 

namespace BRIROTO.GUI.Properties.DsiProperties.CommEditControls
{
    /// <summary>
    /// Edit controls for DSI communication settings, bound to one module, with pending-change
    /// tracking.
    /// </summary>
    public interface IDsiCommConfig : IPendingChanges
    {
        Module CurrentModule { get; set; } 

        /// <summary>
        /// Disables or enables all input controls for this UDC.
        /// This operation is useful when a user is "allowed" to make changes.
        /// </summary>
        void UpdateReadOnly(bool bIsReadOnly);
    }
}

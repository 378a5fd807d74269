using System.Collections.Generic;

namespace TORLELIX.SLE.Interfaces
{
    /// <summary>
    /// Validates the current safety logic. 
    /// If validation passed, the current logic is safety-legal and allowed to save.
    /// </summary>
    public interface ILogicValidator
    {
        /// <summary>
        /// Returns an empty list when the logic is valid.
        /// </summary>
        List<ValidationError> Validate(ISafetyLogicEditorModelBase sleModel);
    }
}

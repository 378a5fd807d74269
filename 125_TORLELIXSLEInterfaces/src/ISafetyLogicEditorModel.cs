namespace TORLELIX.SLE.Interfaces
{
    /// <summary>
    /// Provides methods and attributes to operate the logic files.
    /// </summary>
    public interface ISafetyLogicEditorModel : ISafetyLogicEditorModelBase
    {
        /// <summary>
        /// Adds the typed configuration files to the base model.
        /// </summary>
        IIOConfiguration IOConfig { get; }

        IApplicationConfigPart1 AppConfigPart1 { get; }

        IApplicationConfigPart2 AppConfigPart2 { get; }

        ISafetyConfigExtraData ExtraData { get; }
    }
}

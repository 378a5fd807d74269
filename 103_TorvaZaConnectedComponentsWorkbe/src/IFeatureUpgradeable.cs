namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata
{
    /// <summary>
    /// This part implements IFeatureUpgradeable interface for class ControllerFeature. The sole purpose of this
    /// interface is to hide logic for features whose upgrade path is to make the least possible changes
    /// when downgrading is performed.
    /// </summary>
    internal interface IFeatureUpgradeable
    {
        /// <summary>
        /// This is to tell whether an upgrader exists for an instance of ControllerFeature
        /// </summary>
        bool IsUpgradeable();

        /// <summary>
        /// This is to tell whether the ControllerFeature instance is of the latest version.
        /// Think of upgradeable features as a linked-list. Each feature, depending on the hardware model, might or might not be actively used.
        /// The linked-list ensures that we do not need to change UPM-related code each time we have new features/revision of existing features.
        /// </summary>
        bool IsLatestVersion();

        /// <summary>
        /// This is to get the ControllerFeature instance of the latest version, that is the instance of controller feature that is among the "end" of the linked list
        /// and is of the latest software/hardware revision.
        /// </summary>        
        ControllerFeature GetLatestVersion();
    }
}

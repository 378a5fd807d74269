namespace BRIROTO.StdDrive.DPI.PeripheralPorts
{
    using BRIROTO.BasicObjects;

    /// <summary> The manual reference information as a read only, changing value </summary>
    public interface IDpiManualReferenceInformationValue : IReadableValue<ManualReferenceInformation>, IChangingValue<ManualReferenceInformation>
    {
        /// <summary>
        /// The peripheral port class this manual reference belongs to.
        /// </summary>
        IDpiPeripheralPortClass Owner { get; }
    }
}

namespace BRIROTO.StdDrive.DPI.PeripheralPorts
{
    using System;
    using BRIROTO.BasicObjects;

    /// <summary> Access Level to deactivate peripheral device per port </summary>
    public interface IDpiAccessLevelValue : IConfigValue, IReadableValue<byte>, IWritableValue<byte>
    {
        /// <summary>
        /// The peripheral port whose access level this value holds.
        /// </summary>
        IDpiPeripheralPortInstance Owner { get; }
    }

    /// <summary> For one address port </summary>
    public interface IDpiInstanceReferenceAndFeedbackValue : IReadableValue<ReferenceAndFeedbackInformation>, 
        IChangingValue<ReferenceAndFeedbackInformation>
    {
        /// <summary>
        /// The peripheral port instance whose reference and feedback data this value holds.
        /// </summary>
        IDpiPeripheralPortInstance Owner { get; }
    }

    /// <summary> This object is defined in all live peripherals (keypad, hmi, ...). Reference
    /// Manual.</summary>
    public interface IDpiClassReferenceAndFeedbackValue : IReadableValue<ReferenceAndFeedbackInformation>,
        IChangingValue<ReferenceAndFeedbackInformation>
    {
        /// <summary>
        /// The peripheral port class whose reference and feedback data this value holds.
        /// </summary>
        IDpiPeripheralPortClass Owner { get; }
    }

    /// <summary> Dpi Logix bitmask for all online peripheral ports</summary>
    public interface IDpiLogicMaskActiveValue : IWritableValue<PortMask>, 
        IReadableValue<PortMask>
    {
        /// <summary>
        /// Each bit of the mask stands for one peripheral port.
        /// </summary>
        IDpiPeripheralPortClass Owner { get; }

        /// <summary> Not supported for 3MP and CIP</summary>
        bool IsSupported { get; }
    }

    /// <summary> An object related information for the Gui data view and assignment.</summary>
    public enum DeviceCode : byte
    {
        /// <summary> (0) Device is Polled and aceept command requests.</summary>
        PolledOEM = 0,
        /// <summary> (1) Device is Polled and can be commanded by Human Interface.</summary>
        PolledHumanInterface,
        /// <summary> (2) Device is Polled and can be commanded by MVB/MVB dog housing gateway.</summary>
        PolledCommGateway,
        /// <summary> (3) Device is Polled and is Digital Input/Output.</summary>
        PolledIO,
        /// <summary> (4) Device is Peer to peer and can be commanded from other peer devices.</summary>
        PeerOEM,
        /// <summary> (5) Device is Peer to peer and can be commanded from human interface.</summary>
        PeerHumanInterface,
        /// <summary> (6) Device is Peer to peer and receive command from MVB/MVB dog housing gateway.</summary>
        PeerCommGateway,
        /// <summary> (7) Device is Peer to peer IO and can be commanded by Human Interface or peer device.</summary>
        PeerIO,
        /// <summary> (8) Device is Converter directed-access. E.g. HIM(Converter)-Analog Pot</summary>
        ActiveConverter,
        /// <summary> (9) Device is Peer to peer and is a Human Interface.</summary>
        CustomOemPeerHumanInterface,
    }

    /// <summary> Flags to define the general feedback capability of a peripheral</summary>
    [Flags]
    public enum FeedbackDescriptorFlags : uint
    {
        /// <summary> No Feedback possible</summary>
        None = 0x00,
        /// <summary> Non volatile binary feedback available </summary>
        DataTypeBit1 = 0x01,
        /// <summary> Volatile binary feedback available </summary>
        DataTypeBit2 = 0x02,
        /// <summary> Volatile analog feedback availale</summary>
        DataTypeBit3 = 0x04,
        /// <summary> Analog Feedback available with sign</summary>
        SignType = 0x08,
        /// <summary> Decimal place bit 0 of length 4</summary>
        DecimalPlaceBit0 = 0x100,
        /// <summary> Decimal place bit 1 of length 4</summary>
        DecimalPlaceBit1 = 0x200,
        /// <summary> Decimal place bit 2 of length 4</summary>
        DecimalPlaceBit2 = 0x400,
        /// <summary> Decimal place bit 3 of length 4</summary>
        DecimalPlaceBit3 = 0x800
    }

    /// <summary>
    /// Describes what values of logicprocessing trigger the device or transmission of feedback..
    /// </summary>
    [Flags]
    public enum AllocationTypeFlags : byte
    {
        /// <summary> No Triggers for FB changes.</summary>
        None = 0x00,
        /// <summary> Change of logicprocessing in module do feedback</summary>
        Type0 = 0x01 << 0,
        /// <summary> Change of logicprocessing in module do feedback</summary>
        Type1 = 0x01 << 1,
        /// <summary> Change of logicprocessing in module do feedback</summary>
        Type2 = 0x01 << 2,
        /// <summary> Change of logicprocessing in module do feedback</summary>
        Type3 = 0x01 << 3,
        /// <summary> Change of logicprocessing in module do feedback</summary>
        Type4 = 0x01 << 4,
        /// <summary> Change of logicprocessing in module do feedback</summary>
        Type5 = 0x01 << 5,
        /// <summary> Change of logicprocessing in module do feedback</summary>
        Type6 = 0x01 << 6,
        /// <summary> Change of logicprocessing in module do feedback</summary>
        Type7 = 0x01 << 7,
    }
}

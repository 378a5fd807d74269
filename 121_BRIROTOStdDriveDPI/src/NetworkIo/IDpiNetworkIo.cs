using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using BRIROTO.Comm;
using BRIROTO.DataModel;
using BRIROTO.BasicObjects;
using BRIROTO.StdDrive.DPI.BasicParameters;
using BRIROTO.StdDrive.DPI.PeripheralPorts;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.NetworkIo
{
    /// <summary>
    /// Interface for a DPI NetworkIO.
    /// </summary>
    /// <remarks>
    /// This object supports IDpiModuleData & Operational interfaces.
    /// </remarks>
    [Guid("4E9FA647-C73A-40c3-BFC6-5A0A07935B99")]
    public interface IDpiNetworkIo : IDpiModuleData, IEventSource
    {
        /// <summary>
        /// True is the network IO object is support, false otherwize.
        /// </summary>
        bool IsSupported { get; }

        /// <summary>
        /// Gets the command value.
        /// </summary>
        IDpiCommandBits CommandBits { get; }

        /// <summary>
        /// Gets the status value.
        /// </summary>
        IDpiStatusBits StatusBits { get; }

        /// <summary>
        /// Gets the common command bits value.
        /// </summary>
        IDpiCommonStatusBits CommonStatusBits { get; }

        /// <summary>
        /// Gets the dictionary storing the common status text values.
        /// </summary>
        /// <remarks>
        /// Key: Bit, Value: Text
        /// </remarks>
        ReadOnlyDictionary<uint, IList<string>> CommonStatusTexts { get; }


        /// <summary>
        /// Returns if the drive is supporting SI references
        /// </summary>
        bool IsSI { get; }

        /// <summary>
        /// Gets the device active value.
        /// </summary>
        IDpiDeviceActive DeviceActive { get; }

        /// <summary>
        /// Gets the feedback value.
        /// </summary>
        IDpiFeedback Feedback { get; }

        /// <summary>
        /// Gets the reference value.
        /// </summary>
        IDpiReference Reference { get; }

        /// <summary>
        /// Gets the used reference and feedback definition.
        /// </summary>
        IDpiUsedRefFdbkDef RefFdbkDefinition { get; }

        /// <summary>
        /// Gets the current DPI reference and feedback definition.
        /// </summary>
        IDpiDpiRefFdbkDef DpiRefFdbkDefinition { get; }

        /// <summary>
        /// Gets the current SI reference and feedback definition.
        /// </summary>
        IDpiSiRefFdbkDef SiRefFdbkDefinition { get; }
        
        /// <summary>
        /// Gets the control bar value.
        /// </summary>
        IDpiControlBar ControlBar { get; }

        /// <summary>
        /// Gets the speed reference value.
        /// </summary>
        IDpiSpeedReference SpeedReference { get; }
    }

    /// <summary>
    /// Interface for data stored in the command bits value.
    /// </summary>
    /// <remarks>
    /// This value supports IThreadMarshal interface.
    /// </remarks>
    public interface IDpiCommandBits : IWritableValue<uint>
    {
        /// <summary>
        /// Gets the owner.
        /// </summary>
        IDpiNetworkIo Owner { get; }

        /// <summary>
        /// Gets the last value used in a write.
        /// </summary>
        KindredData<uint> LastWritten { get; }
    }

    /// <summary>
    /// Interface for data stored in the status value.
    /// </summary>
    /// <remarks>
    /// This value supports IThreadMarshal interface.
    /// </remarks>
    public interface IDpiStatusBits : IChangingValue<uint>, ITrendable
    {
        /// <summary>
        /// Gets the owner.
        /// </summary>
        IDpiNetworkIo Owner { get; }
    }

    /// <summary>
    /// Interface for data stored in the common status bits value.
    /// </summary>
    /// <remarks>
    /// This value supports IThreadMarshal interface.
    /// </remarks>
    public interface IDpiCommonStatusBits : IReadableValue<uint>, ITrendable
    {
        /// <summary>
        /// Gets the owner.
        /// </summary>
        IDpiNetworkIo Owner { get; }
    }

    /// <summary>
    /// Interface for data stored in the device active value.
    /// </summary>
    /// <remarks>
    /// This value supports IThreadMarshal interface.
    /// </remarks>
    public interface IDpiDeviceActive : IChangingValue<bool>, IGraphableInteger
    {
        /// <summary>
        /// Gets the owner.
        /// </summary>
        IDpiNetworkIo Owner { get; }
    }

    /// <summary>
    /// Interface for data stored in the feedback value.
    /// </summary>
    /// <remarks>
    /// This value supports IThreadMarshal interface.
    /// </remarks>
    public interface IDpiFeedback : IDpiBasicParameterItem
    {
        /// <summary>
        /// Gets the owner.
        /// </summary>
        IDpiNetworkIo Owner { get; }

        /// <summary>
        /// Gets the current internal value.
        /// </summary>
        IDpiFeedbackValue InternalValue { get; }

        /// <summary>
        /// Gets the current scaled value.
        /// </summary>
        IDpiFeedbackValue ScaledValue { get; }

        /// <summary>
        /// Gets the feedback minimum internal value.
        /// </summary>
        IDpiFeedbackValue MinimumInternalData { get; }

        /// <summary>
        /// Gets the feedback maximum internal value.
        /// </summary>
        IDpiFeedbackValue MaximumInternalData { get; }

        /// <summary>
        /// Gets the feedback minimum scaled value.
        /// </summary>
        IDpiFeedbackValue MinimumScaledData { get; }

        /// <summary>
        /// Gets the feedback maximum scaled value.
        /// </summary>
        IDpiFeedbackValue MaximumScaledData { get; }

        /// <summary>
        /// Gets the units.
        /// </summary>
        IDpiFeedbackUnits Units { get; }
    }

    /// <summary>
    /// Interface for the data stored in the feedback value.
    /// </summary>
    /// <remarks>
    /// This value supports IThreadMarshal interface.
    /// </remarks>
    public interface IDpiFeedbackValue : IChangingValue<DpiParameterData>, IGraphableReal, IGraphableInteger
    {
        /// <summary>
        /// Gets the owner.
        /// </summary>
        IDpiFeedback Owner { get; }
    }

    /// <summary>
    /// Interface for the data stored in the feedback Units value.
    /// </summary>
    /// <remarks>
    /// This value supports IThreadMarshal interface.
    /// </remarks>
    public interface IDpiFeedbackUnits : IChangingValue<string>, ITrendable
    {
        /// <summary>
        /// Gets the owner.
        /// </summary>
        IDpiFeedback Owner { get; }
    }

    /// <summary>
    /// Structure returned in a getting of a command reference value.
    /// </summary>
    public interface IDpiReference : IDpiBasicParameterItem
    {
        /// <summary>
        /// Gets the owner.
        /// </summary>
        IDpiNetworkIo Owner { get; }

        /// <summary>
        /// Gets the internal command reference value.
        /// </summary>
        IDpiReferenceValue InternalValue { get; }

        /// <summary>
        /// Gets the scaled command reference value.
        /// </summary>
        IDpiReferenceValue ScaledValue { get; }

        /// <summary>
        /// Gets the reference minimum internal value.
        /// </summary>
        IDpiRefNumericInfo MinimumInternalData { get; }

        /// <summary>
        /// Gets the reference minimum scaled value.
        /// </summary>
        IDpiRefNumericInfo MinimumScaledData { get; }

        /// <summary>
        /// Gets the reference maximum internal value.
        /// </summary>
        IDpiRefNumericInfo MaximumInternalData { get; }

        /// <summary>
        /// Gets the reference maximum scaled value.
        /// </summary>
        IDpiRefNumericInfo MaximumScaledData { get; }

        /// <summary>
        /// Gets the reference preload internal value.
        /// </summary>
        IDpiRefNumericInfo PreloadInternalData { get; }

        /// <summary>
        /// Gets the reference preload scaled value.
        /// </summary>
        IDpiRefNumericInfo PreloadScaledData { get; }

        /// <summary>
        /// Gets the reference units value.
        /// </summary>
        IDpiReferenceUnits Units { get; }
    }

    /// <summary>
    /// Interface for the data stored in the command reference value.
    /// </summary>
    /// <remarks>
    /// This value supports IThreadMarshal interface.
    /// </remarks>
    public interface IDpiReferenceValue : IWritableValue<DpiParameterData>
    {
        /// <summary>
        /// Gets the owner.
        /// </summary>
        IDpiReference Owner { get; }

        /// <summary>
        /// Gets the last value used in a write.
        /// </summary>
        KindredData<DpiParameterData> LastWritten { get; }

        #region Leftover Conversions because we need to support all numeric types, but we still want to know what the drive type is
        
        /// <summary>
        /// Raw typed writes keep the value's numeric type so the drive type is still known on the
        /// wire. This overload takes a uint and reports through the callback without blocking.
        /// </summary>
        void BeginWrite(uint data, MessagePriority priority, 
                        object userToken, Response<KindredData<uint>> callback);
        /// <summary>
        /// Blocking form of the uint write.
        /// </summary>
        ResponseMessage<KindredData<uint>> SynchronousWrite(uint data, MessagePriority priority);

        /// <summary>
        /// Parses text into a uint wrapper, and the returned ResultInfo reports whether it
        /// succeeded.
        /// </summary>
        ResultInfo TryParse(string strData, out KindredData<uint> data);
        /// <summary>
        /// Checks a uint against the reference limits without sending anything.
        /// </summary>
        ValidateResponse<uint> Validate(uint data);

        /// <summary>
        /// Float form of the raw write, which reports through the callback.
        /// </summary>
        void BeginWrite(float data, MessagePriority priority, 
                        object userToken, Response<KindredData<float>> callback);
        /// <summary>
        /// Blocking form of the float write.
        /// </summary>
        ResponseMessage<KindredData<float>> SynchronousWrite(float data, MessagePriority priority);

        /// <summary>
        /// Parses text into a float wrapper.
        /// </summary>
        ResultInfo TryParse(string strData, out KindredData<float> data);
        /// <summary>
        /// Checks a float without sending anything.
        /// </summary>
        ValidateResponse<float> Validate(float data);

        /// <summary>
        /// Double form of the raw write, which reports through the callback.
        /// </summary>
        void BeginWrite(double data, MessagePriority priority,
                        object userToken, Response<KindredData<double>> callback);
        /// <summary>
        /// Blocking form of the double write.
        /// </summary>
        ResponseMessage<KindredData<double>> SynchronousWrite(double data, MessagePriority priority);

        /// <summary>
        /// Parses text into a double wrapper.
        /// </summary>
        ResultInfo TryParse(string strData, out KindredData<double> data);
        /// <summary>
        /// Checks a double without sending anything.
        /// </summary>
        ValidateResponse<double> Validate(double data);

        #endregion Leftover Conversions

        #region Overrides that pass along the command
        /// <summary>
        /// These overloads hide the base write members by using new, and they add an optional
        /// command word that is sent together with the reference. Null means no command accompanies
        /// the reference.
        /// </summary>
        new ResponseMessage<KindredData<DpiParameterData>> SynchronousWrite(DpiParameterData data, uint? command, MessagePriority priority);

        /// <summary>
        /// Text form, which is parsed before it is written along with the optional command.
        /// </summary>
        new ResponseMessage<KindredData<DpiParameterData>> SynchronousWrite(string strData, uint? command, MessagePriority priority);

        /// <summary>
        /// Asynchronous form that carries the optional command.
        /// </summary>
        new void BeginWrite(DpiParameterData data, uint? command, MessagePriority priority, object userToken, Response<KindredData<DpiParameterData>> callback);

        /// <summary>
        /// Asynchronous text form that carries the optional command.
        /// </summary>
        new void BeginWrite(string strData, uint? command, MessagePriority priority, object userToken, Response<KindredData<DpiParameterData>> callback);

        /// <summary>
        /// The uint reference is written with the optional command.
        /// </summary>
        new ResponseMessage<KindredData<uint>> SynchronousWrite(uint data, uint? command, MessagePriority priority);

        /// <summary>
        /// Asynchronous uint form that carries the optional command.
        /// </summary>
        new void BeginWrite(uint data, uint? command, MessagePriority priority, object userToken, Response<KindredData<uint>> callback);

        /// <summary>
        /// The float reference is written with the optional command.
        /// </summary>
        new ResponseMessage<KindredData<float>> SynchronousWrite(float data, uint? command, MessagePriority priority);

        /// <summary>
        /// Asynchronous float form that carries the optional command.
        /// </summary>
        new void BeginWrite(float data, uint? command, MessagePriority priority, object userToken, Response<KindredData<float>> callback);

        /// <summary>
        /// The double reference is written with the optional command.
        /// </summary>
        new ResponseMessage<KindredData<double>> SynchronousWrite(double data, uint? command, MessagePriority priority);

        /// <summary>
        /// Asynchronous double form that carries the optional command.
        /// </summary>
        new void BeginWrite(double data, uint? command, MessagePriority priority, object userToken, Response<KindredData<double>> callback);
        #endregion Overrides that pass along the command
    }

    /// <summary>
    /// Interface for the data accessed through a partial reference read.
    /// </summary>
    /// <remarks>
    /// This value supports IThreadMarshal interface.
    /// </remarks>
    public interface IDpiRefNumericInfo : IChangingValue<DpiParameterData>, IGraphableReal, IGraphableInteger
    {
        /// <summary>
        /// Gets the owner.
        /// </summary>
        IDpiReference Owner { get; }
    }
    

    /// <summary>
    /// Interface for the data stored in the reference units value.
    /// </summary>
    /// <remarks>
    /// This value supports IThreadMarshal interface.
    /// </remarks>
    public interface IDpiReferenceUnits : IChangingValue<string>, ITrendable
    {
        /// <summary>
        /// Gets the owner.
        /// </summary>
        IDpiReference Owner { get; }
    }

    /// <summary>
    /// Interface for data stored in the used reference and feedback definition
    /// </summary>
    public interface IDpiUsedRefFdbkDef : IReadableValue
    {

        ///<summary>
        ///The owner of this value.
        ///</summary>
        IDpiNetworkIo Owner { get; }
    }

    /// <summary>
    /// Interface for data stored in the DPI reference and feedback definition value
    /// </summary>
    public interface IDpiDpiRefFdbkDef : IReadableValue<ReferenceAndFeedbackInformation>
    {

        ///<summary>
        ///The owner of this value.
        ///</summary>
        IDpiNetworkIo Owner { get; }
    }

    /// <summary>
    /// Interface for data stored in the SI reference and feedback definition value
    /// </summary>
    public interface IDpiSiRefFdbkDef : IReadableValue<SIReferenceAndFeedbackInformation>
    {

        ///<summary>
        ///The owner of this value.
        ///</summary>
        IDpiNetworkIo Owner { get; }
    }

    /// <summary>
    /// Interface for data stored in the control bar value
    /// </summary>
    public interface IDpiControlBar : IReadableValue<IStdDrvControlBarInfo>
    {
        ///<summary>
        ///The owner of this value.
        ///</summary>
        IDpiNetworkIo Owner { get; }

        /// <summary>
        /// Gets the default control bar.
        /// </summary>
        IStdDrvControlBarInfo DefaultControlBar { get; }

        /// <summary>
        /// Sends the command of the given button when it is pressed.
        /// </summary>
        /// <param name="buttonPressed">The button that was pressed.</param>
        ResponseMessage SetCommandButtonPressed(IStdDrvControlBarButtonInfo buttonPressed);

        /// <summary>
        /// Sends the command of the given button when it is released.
        /// </summary>
        /// <param name="buttonReleased">The button that was released.</param>
        ResponseMessage SetCommandButtonReleased(IStdDrvControlBarButtonInfo buttonReleased);
    }

    /// <summary>
    /// Interface for Speed Reference control.
    /// </summary>
    public interface IDpiSpeedReference
    {
        /// <summary>
        /// Gets the parameter for the speed reference.
        /// </summary>
        ushort Parameter { get; }

        /// <summary>
        /// Gets the mapping of the port to the speed reference's value.
        /// </summary>
        ReadOnlySortedList<byte, Int32> PortToParameterValue { get; }
    }
}

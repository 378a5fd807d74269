using BRIROTO.UseServices.Export;
using BRIROTO.UseServices.Tags;
using System;
using System.Linq;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel.UseComm;

namespace BRIROTO.StdDrive.DPI.PeripheralPorts
{
  /// <summary>
  /// The Peripheral Ports Translator object containg the methods to access the object services of the
  /// Ports Control class of the DPI module.
  /// </summary>
  public interface IDpiPeripheralPortsTranslator
  {
    /// <summary>
    /// The version of the source the translator reads (its Translator's DataSourceVersion).
    /// </summary>
    System.Version DataSourceVersion { get; }

    /// <summary>
    /// Read a list of ports that the DPI host can communicate with. (synchronous version)
    /// </summary>
    /// <returns>The synchronous response of a list of available port IDs</returns>
    ResponseMessage<PortBitFlags> ReadAvailablePeripheralPorts();

    // no events

    /// <summary>
    /// Reads the port control smart parameter list (from the drive). (synchronous version)
    /// </summary>
    /// <returns>The synchronous response to the smart parameter list.</returns>
    ResponseMessage<ParameterList> ReadSmartParameterList();

    /// <summary>
    /// Reads the port control smart parameter list (from the drive). (asynchronous version)
    /// </summary>
    /// <param name="userToken">The user's information for the callback task</param>
    /// <param name="priority">The priority of the message sent</param>
    /// <param name="clientCallback">The client's callback during the EventQueue's asynchronous call</param>
    void ReadSmartParameterList(object userToken, MessagePriority priority,
      Response<ParameterList> clientCallback);

    /// <summary>
    /// Reads the last user set selection (from the drive). (synchronous version)
    /// </summary>
    /// <returns>The synchronous response to the read command.</returns>
    ResponseMessage<uint> ReadUserSetSelectionInstance();

    /// <summary>
    /// User set - execute command and input/output data.  Request to write payload data. (synchronous version)
    /// </summary>
    /// <param name="data">The request where data.Command is command and data.InOutData is in-out data.</param>
    /// <returns>The synchronous response which contains the accepted data.</returns>
    ResponseMessage<UserSetCommandData> WriteUserSetCommandWrite(UserSetCommandData data);

    /// <summary>
    /// User set - execute command and input/output data.  Request to write payload data. (asynchronous version)
    /// </summary>
    /// <param name="data">The request where data.Command is command and data.InOutData is in-out data.</param>
    /// <param name="userToken">The user's information for the callback task</param>
    /// <param name="priority">The priority of the message sent</param>
    /// <param name="clientCallback">The client's callback during the EventQueue's asynchronous call</param>
    void WriteUserSetCommandWrite(UserSetCommandData data, object userToken, MessagePriority priority,
      Response<UserSetCommandData> clientCallback);

    /// <summary>
    /// Reads the status block port 1-14 default selection for each linear topology block position (from the drive).
    /// (synchronous version)
    /// </summary>
    /// <returns>The synchronous response to the status block port 1-14 default selection.</returns>
    ResponseMessage<ParameterList> ReadStatusParameterList();

    /// <summary>
    /// Reads the status block port 1-14 default selection for each linear topology block position (from the drive).
    /// (asynchronous version)
    /// </summary>
    /// <param name="userToken">The user's information for the callback task</param>
    /// <param name="priority">The priority of the message sent</param>
    /// <param name="clientCallback">The client's callback during the EventQueue's asynchronous call</param>
    void ReadStatusParameterList(object userToken, MessagePriority priority,
      Response<ParameterList> clientCallback);

    /// <summary>
    /// Reads the reference and feedback format information. (synchronous version)
    /// </summary>
    /// <returns>The synchronous response to the read command.</returns>
    ResponseMessage<ReferenceAndFeedbackInformation> ReadReferenceAndFeedbackInformation();

    /// <summary>
    /// Reads the reference and feedback format information. (asynchronous version)
    /// </summary>
    /// <param name="userToken">The user's information for the callback task</param>
    /// <param name="priority">The priority of the message sent</param>
    /// <param name="clientCallback">The client's callback during the EventQueue's asynchronous call</param>
    void ReadReferenceAndFeedbackInformation(object userToken, MessagePriority priority,
      Response<ReferenceAndFeedbackInformation> clientCallback);

    /// <summary>
    /// Reads the manual reference information. (synchronous version).
    /// </summary>
    /// <returns>The synchronous response to the read command.</returns>
    ResponseMessage<ManualReferenceInformation> ReadManualReferenceInformation();

    /// <summary>
    /// Reads the manual reference information. (asynchronous version).
    /// </summary>
    /// <param name="userToken">The user's information for the callback task</param>
    /// <param name="priority">The priority of the message sent</param>
    /// <param name="clientCallback">The client's callback during the EventQueue's asynchronous call</param>
    void ReadManualReferenceInformation(object userToken, MessagePriority priority,
      Response<ManualReferenceInformation> clientCallback);

    /// <summary>
    /// Reads the access level selection instance. (synchronous version)
    /// </summary>
    /// <returns>The synchronous response to the read command.</returns>
    ResponseMessage<uint> ReadAccessLevelSelectionInstance();

    /// <summary>
    /// Reads the control source select smart parameter list (from the drive). (synchronous version)
    /// </summary>
    /// <returns>The synchronous response to the smart parameter list.</returns>
    ResponseMessage<ParameterList> ReadControlSourceSelectParameterList();

    // no ReadReferenceFeedback, WriteReferenceFeedback

    /// <summary>
    /// Reads the active write mask. (synchronous version)
    /// </summary>
    /// <returns>The synchronous response to the ReadWriteMaskActive command.</returns>
    ResponseMessage<PortMask> ReadWriteMaskActive();

    /// <summary>
    /// Reads the active write mask. (asynchronous version)
    /// </summary>
    /// <param name="userToken">The user's information for the callback task</param>
    /// <param name="priority">The priority of the message sent</param>
    /// <param name="clientCallback">The client's callback during the EventQueue's asynchronous call</param>
    void ReadWriteMaskActive(object userToken, MessagePriority priority,
      Response<PortMask> clientCallback);

    /// <summary>
    /// Writes the active write mask containing the bits for the 15 ports. (synchronous version)
    /// </summary>
    /// <returns>The synchronous response to the write command.  This should be the same value that was passed
    /// into the command (but got through the FEP transfer).</returns>
    ResponseMessage<PortMask> WriteWriteMaskActive(PortMask data);

    /// <summary>
    /// Writes the active write mask containing the bits for the 15 ports. (asynchronous version)
    /// </summary>
    /// <param name="userToken">The user's information for the callback task</param>
    /// <param name="priority">The priority of the message sent</param>
    /// <param name="clientCallback">The client's callback during the EventQueue's asynchronous call</param>
    void WriteWriteMaskActive(PortMask data, object userToken, MessagePriority priority,
      Response<PortMask> clientCallback);

    /// <summary>
    /// Reads the active logic mask. (synchronous version)  This is the storage for logic mask.  This is for reads
    /// only - writes should be written with the "logic enable bit" on write mask writes.
    /// </summary>
    /// <returns>The synchronous response to the read logic mask command.</returns>
    ResponseMessage<PortMask> ReadLogicMaskActive();

    /// <summary>
    /// Reads the active logic mask. (asynchronous version) This is the storage for logic mask.  This is for reads
    /// only - writes should be written with the "logic enable bit" on write mask writes.
    /// </summary>
    /// <returns>The synchronous response to the read logic mask command.</returns>
    /// <param name="userToken">The user's information for the callback task</param>
    /// <param name="priority">The priority of the message sent</param>
    /// <param name="clientCallback">The client's callback during the EventQueue's asynchronous call</param>
    void ReadLogicMaskActive(object userToken, MessagePriority priority,
      Response<PortMask> clientCallback);

    /// <summary>
    /// Writes the active logic mask containing the 15 port bits. (synchronous version)
    /// </summary>
    /// <returns>The synchronous response to the write command.  This should be the same value that was passed
    /// into the command (but got through the FEP transfer).</returns>
    ResponseMessage<PortMask> WriteLogicMaskActive(PortMask data);

    /// <summary>
    /// Writes the active logic mask containing the 15 port bits. (asynchronous version)
    /// </summary>
    /// <param name="userToken">The user's information for the callback task</param>
    /// <param name="priority">The priority of the message sent</param>
    /// <returns>The synchronous response to the write command.  This should be the same value that was passed
    /// into the command (but got through the FEP transfer).</returns>
    /// <param name="clientCallback">The client's callback during the EventQueue's asynchronous call</param>
    void WriteLogicMaskActive(PortMask data, object userToken, MessagePriority priority,
      Response<PortMask> clientCallback);

    /// <summary>
    /// Reads the active port mask. (synchronous version)
    /// </summary>
    /// <returns>The synchronous response to the read command.  The result are the 14 active peripherals...</returns>
    ResponseMessage<PortMask> ReadPortMaskActive();

    /// <summary>
    /// Reads the active port mask. (asynchronous version)
    /// </summary>
    /// <param name="userToken">The user's information for the callback task</param>
    /// <param name="priority">The priority of the message sent</param>
    /// <param name="clientCallback">The client's callback during the EventQueue's asynchronous call</param>
    void ReadPortMaskActive(object userToken, MessagePriority priority,
      Response<PortMask> clientCallback);

    /// <summary>
    /// Writes the active port mask. (synchronous version)
    /// </summary>
    /// <param name="data">The 15 bits to write where bit 15 is security, and then the 14 active peripherals...</param>
    /// <returns>The synchronous response to the write command.  This should be the same value that was passed
    /// into the command (but got through the FEP transfer).</returns>
    ResponseMessage<PortMask> WritePortMaskActive(PortMask data);

    /// <summary>
    /// Writes the active port mask. (asynchronous version)
    /// </summary>
    /// <param name="data">The 15 bits to write where bit 15 is security, and then the 14 active peripherals...</param>
    /// <param name="userToken">The user's information for the callback task</param>
    /// <param name="priority">The priority of the message sent</param>
    /// <param name="clientCallback">The client's callback during the EventQueue's asynchronous call</param>
    void WritePortMaskActive(PortMask data, object userToken, MessagePriority priority,
      Response<PortMask> clientCallback);

    // no ReadSupportedSpeedSelect, no ReadSupportedUserSetCommands, no ReadSupportedLogicCommands

    /// <summary>
    /// Reads the list of ports that the DPI host can communicate with and which port the jumper is configured to
    /// physically communicate with. (synchronous version)
    /// </summary>
    /// <returns>The synchronous response of a list of available port IDs</returns>
    ResponseMessage<PortBitFlags> ReadAvailablePorts();

    /// <summary>
    /// Reads the speed select association. (synchronous version)
    /// </summary>
    /// <returns>The synchronous response to the read command.</returns>
    ResponseMessage<SIReferenceAndFeedbackInformation> ReadSIReferenceAndFeedbackInformation();

    /// <summary>
    /// Reads the speed select association. (asynchronous - event queue - version)
    /// </summary>
    /// <param name="userToken">The user's information for the callback task</param>
    /// <param name="priority">The priority of the message sent</param>
    /// <param name="clientCallback">The client's callback during the EventQueue's asynchronous call</param>
    void ReadSIReferenceAndFeedbackInformation(object userToken, MessagePriority priority,
      Response<SIReferenceAndFeedbackInformation> clientCallback);

    /// <summary>
    /// Reads the required virtual IO devices.
    /// </summary>
    /// <returns>The synchronous response to the read command.</returns>
    ResponseMessage<RequiredVirtualDevices> ReadRequiredVirtualDevices();

    /// <summary>
    /// Reads the port allocation list (from the drive). (synchronous version)
    /// </summary>
    /// <param name="instance">The instance to read, 0 is host.  Can read up to 14 for 15 max instances on the drive.</param>
    /// <returns>The synchronous response to the group of port allocation attributes.</returns>
    ResponseMessage<PortAllocationRead> ReadInstancePortAllocation(UInt16 instance);

    /// <summary>
    /// Reads the port allocation list (from the drive). (asynchronous version)
    /// </summary>
    /// <param name="instance">The instance to read, 0 is host.  Can read up to 14 for 15 max instances on the drive.</param>
    /// <param name="userToken">The user's information for the callback task</param>
    /// <param name="priority">The priority of the message sent</param>
    /// <param name="clientCallback">The client's callback during the EventQueue's asynchronous call</param>
    void ReadInstancePortAllocation(UInt16 instance, object userToken, MessagePriority priority,
      Response<PortAllocationRead> clientCallback);

    /// <summary>
    /// Reads the instance access level value. (synchronous version)
    /// </summary>
    /// <param name="instance">The instance to read</param>
    /// <returns>The synchronous response to the read command.</returns>
    ResponseMessage<byte> ReadInstanceAccessLevel(UInt16 instance);

    /// <summary>
    /// Reads the instance access level value. (asynchronous version)
    /// </summary>
    /// <param name="instance">The instance to read</param>
    /// <param name="userToken">The user's information for the callback task</param>
    /// <param name="priority">The priority of the message sent</param>
    /// <param name="clientCallback">The client's callback during the EventQueue's asynchronous call</param>
    void ReadInstanceAccessLevel(UInt16 instance, object userToken, MessagePriority priority,
      Response<byte> clientCallback);

    /// <summary>
    /// Writes the instance access level value. (synchronous version)
    /// </summary>
    /// <param name="instance">The instance to read</param>
    /// <param name="data">The value to write</param>
    /// <returns>The synchronous response to the read command.</returns>
    ResponseMessage<byte> WriteInstanceAccessLevel(UInt16 instance, byte data);

    /// <summary>
    /// Writes the instance access level value. (asynchronous version)
    /// </summary>
    /// <param name="instance">The instance to read</param>
    /// <param name="data">The value to write</param>
    /// <param name="userToken">The user's information for the callback task</param>
    /// <param name="priority">The priority of the message sent</param>
    /// <param name="clientCallback">The client's callback during the EventQueue's asynchronous call</param>
    void WriteInstanceAccessLevel(UInt16 instance, byte data, object userToken, MessagePriority priority,
      Response<byte> clientCallback);

    /// <summary>
    /// Reads the instance reference and feedback format information. (synchronous version)
    /// </summary>
    /// <param name="instance">The instance to read</param>
    /// <returns>The synchronous response to the read command.</returns>
    ResponseMessage<ReferenceAndFeedbackInformation> ReadInstanceReferenceAndFeedbackInformation(UInt16 instance);

    /// <summary>
    /// Reads the instance reference and feedback format information. (asynchronous version)
    /// </summary>
    /// <param name="instance">The instance to read</param>
    /// <param name="userToken">The user's information for the callback task</param>
    /// <param name="priority">The priority of the message sent</param>
    /// <param name="clientCallback">The client's callback during the EventQueue's asynchronous call</param>
    void ReadInstanceReferenceAndFeedbackInformation(UInt16 instance, object userToken, MessagePriority priority,
      Response<ReferenceAndFeedbackInformation> clientCallback);

    // no writing of reference and feedback, that is done via manual reference info

    /// <summary>
    /// Reads the instance number of driver selections. (synchronous version)
    /// </summary>
    /// <param name="instance">The instance to read</param>
    /// <returns>The synchronous response to the read command.</returns>
    ResponseMessage<ushort> ReadInstanceNumberOfCompatibleDrivers(UInt16 instance);

    /// <summary>
    /// Reads the instance driver selections. (synchronous version)
    /// </summary>
    /// <param name="instance">The instance to read</param>
    /// <param name="index">The offset of the driver selections that we want to read</param>
    /// <returns>The synchronous response to the read command.</returns>
    ResponseMessage<DriverInfo[]> ReadInstanceCompatibleDriversList(UInt16 instance, ushort index);

    // no secondary read/write access level
  }
}

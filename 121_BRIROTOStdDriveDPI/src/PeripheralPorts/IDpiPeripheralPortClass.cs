using BRIROTO.UseServices.Export;
using BRIROTO.UseServices.Tags;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices; // Guid
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using ElnoVan;
using BRIROTO.StdDrive.DPI.Selections;
using BRIROTO.StdDrive.DPI.RatingTable;

namespace BRIROTO.StdDrive.DPI.PeripheralPorts
{
  /// <summary>
  /// The PeripheralPort object will be different from the old version.  This will not contain any
  /// extra attributes.  Instead, it will contain multiple instances to provide all the
  /// complicated configuration values.
  // When an intersterted client subscribes to the IDpiDeviceClass events, they can make a call
  // to DpiPeripheralPortClass.UpdateValues() to get all initial values.  The AttributeClass that holds these values will
  // first perform a ReadAll() call to get back all the values.  This will ensure that when the client
  // subscribes to the EventSourceUpdated event at the argument object's GetValueTemplate(EventSourceArgTypes.
  // DpiPeripheralPortClassFullLoad), it will have all the initial values it will need to load the full class.
  // </summary>
  [Guid("DE0256A2-451A-42A8-A55C-52613A022258")]
  public interface IDpiPeripheralPortClass : IDpiModuleData
  {
    /// <summary>
    /// Container of each peripheral port instance.  Each port will contain its own
    /// available driver list and its own selection.
    /// </summary>
    ReadOnlySortedList<UInt16, IDpiPeripheralPortInstance> PeripheralPorts { get; }

    /// <summary>
    /// The ReadParameterList()/WriteParameterList() command content is the smart parameter database,
    /// which is unique for each product...
    /// This will contain the list of parameters that is used.
    /// </summary>
    ParameterList ControlSourceSelectParameterList { get; }

    /// <summary>
    /// The ReadParameterList()/WriteParameterList() command contents are a list of "parameters" used with the
    /// Get Attribute Single, Set Attribute Single commands..
    /// This implements a smart parameter database for status block ports 1-14 default selection
    /// for each linear topology block position.
    /// </summary>
    IDpiSmartParameterListValue SmartParameterList { get; }

    /// <summary>
    /// The ReadParameterList()/WriteParameterList() command contents is a list of "parameters" to be used
    /// with the Get Attribute Single, Set Attribute Single commands..
    /// This will contain the status parameter data object holding the list of parameter values associated with the ports.
    /// </summary>
    IDpiStatusParameterListValue StatusParameterList { get; }

    /// <summary>
    /// User set - execute command and input/output data...
    /// </summary>
    IDpiUserSetCommandValue UserSetCommandWrite { get; }

    /// <summary>
    /// The ReadReferenceAndFeedbackInformation command is used to read the Reference and Feedback 
    /// Format data. The default is: Low speed reference low byte; High speed
    /// reference low byte; Low speed reference high byte; High speed reference high byte; Feedback
    /// low byte; Feedback high byte; Reference and feedback word 1.
    /// </summary>
    IDpiClassReferenceAndFeedbackValue ReferenceAndFeedbackInfo { get; }

    /// <summary>
    /// For the manual reference information.  This contains a list of the <see cref="DataParameter"/>s
    /// needed to send to the drive.
    /// </summary>
    IDpiManualReferenceInformationValue ManualReferenceInfo { get; }

    /// <summary>
    /// Active ports to perform Write Mask.
    /// </summary>
    IDpiWriteMaskActiveValue WriteMaskActive { get; }

    /// <summary>
    /// Active ports to perform Logic Mask.
    /// </summary>
    IDpiLogicMaskActiveValue LogicMaskActive { get; }

    /// <summary>
    /// Active ports to perform Port Mask
    /// </summary>
    IDpiPortMaskActiveValue PortMaskActive { get; }

    /// <summary>
    /// All available port devices (including the DPI host and DPI virtual port)
    /// </summary>
    PortBitFlags AvailablePorts { get; }

    /// <summary>
    /// All currently available peripheral port devices (including the DPI host and DPI virtual port)
    /// </summary>
    PortBitFlags AvailablePeripheralPorts { get; }

    /// <summary>
    /// Gets if the port verification and masks is supported for this class.
    /// </summary>
    bool IsSupported { get; }

    /// <summary>
    /// Provides a list of selection choices for access level values.
    /// </summary>
    List<SelectionChoice> AccessLevelSelections { get; }

    /// <summary>
    /// Provides a list of selection choices for user set selection values.
    /// </summary>
    List<SelectionChoice> UserSetSelections { get; }

    /// <summary>
    /// Gets the required IO for Speed Reference A.
    /// </summary>
    RequiredVirtualDevices RequiredVirtualDevs { get; }

    /// <summary>
    /// The ReadReferenceAndFeedbackInformationForSelectedInstances command is used to read the class defined
    /// Reference and Feedback Format data for the selected Reference instance.  The default is:
    /// Low speed reference low byte; High speed reference low byte; Low speed reference high byte;
    /// High speed reference high byte; Feedback low byte; Feedback high byte; Reference and feedback word 1.
    /// </summary>
    IDpiSIClassReferenceAndFeedbackValue SIReferenceAndFeedbackInfo { get; }

    /// <summary>
    /// Determines if the peripheral is or should be excluded from the various lists.
    /// </summary>
    bool IsPeripheralExcluded(DpiId id);
  }
  #region Enums
  /// <summary>
  /// Bit flags for the ports; used for the AvailablePorts class value, not used for the masks.
  /// </summary>
  [Flags]
  public enum PortBitFlags : ushort
  {
    None = 0,
    // Every port bit, the host and ports 1 to 14.
    SetAllPorts = 0x7FFF,
    /// <summary>
    /// Host is bit 0 and port N is bit N, so port p maps to 1 &lt;&lt; p. For example, Port05 = 1
    /// &lt;&lt; 5 = 0x0020 and Port14 = 1 &lt;&lt; 14 = 0x4000. Only bits 0 to 14 are named, so bit
    /// 15 never carries a port here.
    /// </summary>
    Host = 0x0001,
    Port01 = 0x0002,
    Port02 = 0x0004,
    Port03 = 0x0008,
    Port04 = 0x0010,
    Port05 = 0x0020,
    Port06 = 0x0040,
    Port07 = 0x0080,
    Port08 = 0x0100,
    Port09 = 0x0200,
    Port10 = 0x0400,
    Port11 = 0x0800,
    Port12 = 0x1000,
    Port13 = 0x2000,
    Port14 = 0x4000
  }

  /// <summary>
  /// Bit flags for the masks; used for the WriteMask, LogicMask and PortMask.
  /// </summary>
  [Flags]
  public enum PortMaskFlags : ushort
  {
    None = 0,
    /// <summary>
    /// Bits 0 to 14 match PortBitFlags value for value, so a port set can be cast between the two
    /// enums without remapping. Keep both layouts in step if either changes.
    /// </summary>
    Host = 0x0001,
    Port01 = 0x0002,
    Port02 = 0x0004,
    Port03 = 0x0008,
    Port04 = 0x0010,
    Port05 = 0x0020,
    Port06 = 0x0040,
    Port07 = 0x0080,
    Port08 = 0x0100,
    Port09 = 0x0200,
    Port10 = 0x0400,
    Port11 = 0x0800,
    Port12 = 0x1000,
    Port13 = 0x2000,
    Port14 = 0x4000,
    /// <summary>
    /// Bit 15 is named only in the mask enum. A mask with every port plus security is 0xFFFF. Cast
    /// to PortBitFlags, that leaves 0x8000 with no named member.
    /// </summary>
    AdvancedSecurity = 0x8000
  }

  /// <summary>
  /// There are multi-bit fields  that specify the data type, the decimal place and a special field to indicate
  /// when to use "Preload" on the old style PowerFlex Periperal CraftPort Protocol...
  /// </summary>
  [Flags]
  public enum ReferenceDescriptorFlags : uint
  {
    /// <summary>
    /// Default value with no flags set.
    /// </summary>
    None = 0x0,

    /// <summary>
    /// The first low-order bit of the data type.
    /// </summary>
    DataTypeBit1 = 0x0001,

    /// <summary>
    /// The second low-order bit of the data type.
    /// </summary>
    DataTypeBit2 = 0x0002,

    /// <summary>
    /// The thrid low-order bit of the data type.
    /// </summary>
    DataTypeBit3 = 0x0004,

    /// <summary>
    /// Set this sign-bit if the type is signed.
    /// </summary>
    SignType = 0x0008,

    /// <summary>
    /// The first low-order bit of the decimal place.
    /// </summary>
    DecimalPlaceBit0 = 0x0100,

    /// <summary>
    /// The second low-order bit of the decimal place.
    /// </summary>
    DecimalPlaceBit1 = 0x0200,

    /// <summary>
    /// The third low-order bit of the decimal place.
    /// </summary>
    DecimalPlaceBit2 = 0x0400,

    /// <summary>
    /// The fourth low-order bit of the decimal place.
    /// </summary>
    DecimalPlaceBit3 = 0x0800,

    /// <summary>
    /// Set this preload-bit to use preloading on Peripheral CraftPort Protocol
    /// </summary>
    UsePreload = 0x4000,

    /// <summary>
    /// The bit value to set when it is a bipolar (signed) type.
    /// </summary>
    Bipolar = 0x8000
  }

  /// <summary>
  /// The commands that may be written to the User Set command clas value.
  /// </summary>
  public enum UserSetCommand : byte
  {
    /// <summary>
    /// This does nothing when set.  Useful for when it is reset on the drive.
    /// </summary>
    Nop = 0,

    /// <summary>
    /// Load the values from the selected User Set location into the Active Drive Settings registers for
    /// the currently selected User Set...
    /// </summary>
    TransferSourceToDestination = 1,

    /// <summary>
    /// Loads factory default values for the currently selected User Set bank to the Active Drive
    /// Settings registers.  I.e., sets all EEPROM active parameters back to factory default values.
    /// </summary>
    SetDefaultValuesToDestination = 2
  }
  #endregion //Enums
}

using System;
using System.Linq;
using System.Windows.Forms.Design;
using System.Windows.Forms;
//from ZalveLia.ACF - ZalveLia For ACF.dll
using ZalveLia.Acf.Control;

using SELDALOR.Logger;

using TorvaZa.ConnectedComponentsWorkbench.Utilities;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
    /// <summary>
    /// These are the validation results IsValidMBAddr can report; NoErr means the address was
    /// accepted.
    /// </summary>
    public enum InvalidMBAddr
    {
        NoErr,
        Empty,
        InvalidFormat,
        InvalidRegType,
        ExceedMaxAddr
    };

    /// <summary>
    /// The numeric values 0 through 3 identify each Modbus register type.
    /// </summary>
    public enum ModbusServerRegisterType
    {
        COILS = 0,
        DISCRETES_INPUTS = 1,
        INPUT_REGISTERS = 2,
        HOLDING_REGISTERS = 3
    };

    public interface IModbusAddrMapItem
    {
        IMBVarTypeInfo MBVarInfo { get; }
        int DataTypeSize { get; }
        /// <summary>
        /// Returns whether an address is in use and gives it through the out parameter.
        /// </summary>
        bool GetUsedMBAddr(out String usedAddress);
        /// <summary>Tests whether this map entry is a array type data</summary>
        bool IsArrayType();

        /// <summary>Tests whether this map entry is a boolean array type data</summary>
        bool IsBoolArray();

        /// <summary>Tests whether this map entry is a boolean type scaler type</summary>
        bool IsBoolType();

        /// <summary>Tests whether this entry is a coil(i.e. read/write discrete value)coil</summary>
        bool IsCoil();

        /// <summary>Tests whether this entry is a discrete inputs(i.e. read only discrete value)</summary>
        bool IsDiscreteInputs();

        /// <summary>Tests whether this target variable is Bool array or USInt array</summary>
        bool IsSingleByteArray();

        /// <summary>Tests whether this target variable is Bool or any type of integer</summary>
        bool IsSingleByteType();

        /// <summary>Is this a valid map int to RefDB obj?</summary>
        bool IsValidAcfVar();

        /// <summary>Is the specified modbus address valid for this map entry?</summary>
        bool IsValidMBAddr(String modbusAddress, out InvalidMBAddr errType);
        String ModbusAddress { get; set; }
        String ParentName { get; }
        /// <summary>
        /// This is the Modbus protocol address, which is separate from the display string in
        /// ModbusAddress.
        /// </summary>
        ushort PDUAddress { get; }
        ModbusServerRegisterType RegisterType { get; }
        /// <summary>
        /// Rebinds this entry to a variable, assigning its type, Modbus address and VA together.
        /// </summary>
        void UpdateMapping(IAcfVariable acfVar, String defDataType, String mbAddr, UInt32 va);
        void UpdateMapping(String varName, String parentName, String defDataType, IMBVarTypeInfo mbVarInfo, String mbAddr, UInt32 va);
        /// <summary>
        /// VA is the variable's virtual address; a value of 0 marks an entry that RemoveEmptyMap
        /// will drop.
        /// </summary>
        void UpdateVA(UInt32 va);
        UInt32 VA { get; set; }
        /// <summary>Get data type for the target variable.</summary>
        String VariableDataType { get; }
        String VariableName { get; }
    }

    /// <summary>Interface for modifing and retrieving modbus server address mapping table</summary>
    public interface IMBAddrMapTable
    {
        /// <summary>Initialize address mapping table from CIP multicast message</summary>
        void InitializeMapping();

        /// <summary>Gets underline AddressMapTable</summary>
        SortableBindingList<ModbusServerMapping> MappingTable { get; }

        /// <summary>Modify the data type of the modbus address map at the given index.</summary>
        /// <remarks>
        /// The internal address mapping table must be already built and ex) InitializeMapping() is already called</remarks>
        /// <returns>returns true if the mapping is modified successfully</returns>
        Boolean ModifyMapping(Int32 index, IAcfVariable var, String defDataType, String modbusAddress, UInt32 vaAddress, bool bShowMessage);

        /// <summary>Scan the mapping table and remove any entry that VA value is 0</summary>
        /// <remarks>VA value of 0 usually means that the target variable is deleted since the init of map table</remarks>
        void RemoveEmptyMap();

        /// <summary>Remove a row specified by a given index</summary>
        /// <remarks>Removes modbus map at the given index of internal map table</remarks>
        void RemoveMapping(Int32 index);

        /// <summary>Sort the local copy of AddressMapTable by the mapping entries' VA value</summary>
        /// <remarks>VA = virtual address used in the 'emulated PLC' memory model</remarks>
        void SortMapEntries();
        /// <summary>update the Address of the mapping item based on mapping table entry value</summary>
        void UpdateVA(ModbusServerMapping mappingItem, UInt32 vaAddress);
    }
}

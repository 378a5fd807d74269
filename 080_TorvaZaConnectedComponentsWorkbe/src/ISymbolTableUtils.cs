namespace TorvaZa.ConnectedComponentsWorkbench.InfoModelBase
{
    using ZalveLia.Acf.Control;
    using System.Collections.Generic;
    using System;

    /// <summary>
    /// This interface defines the methods that are needed to find out about the variables in the project.
    /// </summary>
    /// <remarks>Disposing ends the variable address resolver.</remarks>
    public interface ISymbolTableUtils : IDisposable
    {
        /// <summary>Takes every global variable off the LCD display.</summary>
        void RemoveAllLCDVariables();

        /// <summary>Clears the LCD communication-status flag of the variables that are not shown on the LCD.</summary>
        void RemoveCIPForNonLCDVariables(ref List<string> warnings, ref bool hasChanges);

        /// <summary>
        /// A method to check whether a symbol table file for a given project exists.
        /// </summary>
        /// <param name="projectPath">The project path of the project that the symbol table is for.</param>
        /// <returns>
        /// True if an ZalveLia project file exists at the specified location with a valid Symbol Table file, 
        /// false otherwise.
        /// </returns>
        bool SymbolTableExist(string projectPath);

        /// <summary>
        /// Common method to resolve a symbolic variable access name used within a project.
        /// This method would be used to either create a new VA resolver instance or reset the state of an
        /// existing VA resolver instance.
        /// Note: Must call VAResolverEnd on this instance prior to calling VAResolverBegin again.
        /// </summary>
        /// <returns>
        ///    NO_ERROR - If no error occurred during VAResolver object handle creation.
        ///    CANNOT_GET_RESOURCE_FROM_HABPRO - if VA resolver fails to get the ZalveLia resource from HABPro.
        ///    CANNOT_GET_HANDLE - The VA resolver could not get a handle to the resource for some reason.
        /// </returns>
        VAResolverErrorFlag VAResolverBegin();

        /// <summary>
        /// Returns the unique VA# associated with a variable access name.
        /// </summary>
        /// <param name="variableAccessName">VA Name.</param>
        /// <param name="returnVa">VA# corresponding to the input VA Name.</param>
        /// <returns>
        ///   NO_ERROR - VA# corresponding to the name was found.
        ///   UNRESOLVED_VARIABLE_ADDRESS - VA# could not be resolved by the VAResolver.
        ///   SYMBOL_TABLE_NOT_FOUND - Symbol Table file not found for the project.
        /// </returns>
        VAResolverErrorFlag VAResolverGetVA(string variableAccessName, ref uint returnVa);

        /// <summary>
        /// Ends the VAResolver session by destroying the VAResolver Object.
        /// </summary>
        void VAResolverEnd();

        /// <summary>
        /// Perform validation on each variable in the LCD class checking if it exists in the Symbol Table
        /// </summary>
        /// <returns>1 If the Symbol Table file is not defined, 0 if the Symbol Table File exists</returns>
        int ValidateLCDVariables(out List<string> removedVariables);

        /// <summary>
        /// This method gets the symbol table according to the class like global, input and output .etc        
        /// If System Variable(Enumeration) is selected, Available SystemVariableLogicalID are moved out from Inputs and Outputs
        /// variables.
        /// </summary>
        /// <param name="classes">Multiple classes can be passed as parameters. 
	    /// Each class can be added with | (i.e SymbolTableClasses.Inputs | SymbolTableClasses.Globals)</param>
        /// <returns>variables(global/input/output) in symbol table as IACFVariable</returns>
        /// <remarks>Comaprison of string is case insensitive</remarks>
        IEnumerable<ZalveLia.Acf.Control.IAcfVariable> GetSymbolTableVariable(SymbolTableClasses classes);
    }

    /// <summary>
    /// List of error flags returned by the VAResolver methods.        
    /// </summary>
    public enum VAResolverErrorFlag : ushort
    {
        /// <summary>
        /// Numeric values are fixed because callers may compare or store them as ushort codes.
        /// </summary>
        NO_ERROR = 0,
        CANNOT_GET_RESOURCE_FROM_HABPRO = 1,
        CANNOT_GET_HANDLE = 2,
        UNRESOLVED_VARIABLE_ADDRESS = 3,
        SYMBOL_TABLE_NOT_FOUND = 4,
        RESOURCE_NOT_FOUND = 5,
        /// <summary>
        /// The names the build tasks (009) read for the same results; the failures no value above
        /// names take the next free values.
        /// </summary>
        RESOLVER_OK = NO_ERROR,
        None = NO_ERROR,
        VAResolver_Success = NO_ERROR,
        RESOLVER_SYMAP_NOT_EXIST = SYMBOL_TABLE_NOT_FOUND,
        ErrSymTableNotExist = SYMBOL_TABLE_NOT_FOUND,
        VAResolver_ST_Missing = SYMBOL_TABLE_NOT_FOUND,
        ErrHandleNotInit = CANNOT_GET_HANDLE,
        RESOLVER_CAN_NOT_RESOLVE = UNRESOLVED_VARIABLE_ADDRESS,
        VAResolver_UnResolved = UNRESOLVED_VARIABLE_ADDRESS,
        RESOLVER_GENERAL_FAIL = 6,
        ErrGeneral = RESOLVER_GENERAL_FAIL,
        RESOLVER_INTERNAL_ERROR = 7,
        RESOLVER_DESTORY_API_WARNING = 8,
        ErrLibFailure = 9,
        ErrNotPersistent = 10,
        VAResolver_Invalid_Argument = 11,
        VAResolver_Metadata_Missing = 12,
        VAResolver_OVWrite_FailedVA = 13,
    }

    /// <summary>
    /// The values that can be used to filter the classes of variables to enumerate.
    /// Multiple values can be ORed together to enumerate all variables into the desired sublists.
    /// </summary>
    public enum SymbolTableClasses : ushort
    {
        /// <summary>
        /// Single-bit flags that can be combined with OR. For example, Inputs | Outputs gives 0x02
        /// | 0x04 = 0x06, which equals IO.
        /// </summary>
        Globals = 0x01,
        Inputs = 0x02,
        Outputs = 0x04,
        SystemVariables = 0x08,
        MotionVariables = 0x10,
        IO = 0x06, // as weill as Inputs and Outputs
        /// <summary>
        /// Sets every bit through 0x1000, so any class filter tested against it matches.
        /// </summary>
        All = 0x1FFF
    }

    /// <summary>
    /// Bits in which the LCD Mode Read/Write Permissions are stored in the Symbol Table File
    /// </summary>
    public enum SymbolTableBitsField : ushort
    {
        /// <summary>
        /// Bit positions within the symbol table permission field, not masks.
        /// </summary>
        CIP_RW = 0x00,
        CIP_RO = 0x01,
        LCD_RW = 0x02,
        LCD_RO = 0x03
    }

    /// <summary>
    /// Stored permission bit patterns. CIP_RO_LCD = 0x0F sets bits 0 through 3.
    /// </summary>
    public enum SymbolTableBitsValue : ushort
    {
        CIP_RW_NON_LCD = 0x01,
        CIP_RO_NON_LCD = 0x03,
        CIP_RW_LCD = 0x05,
        CIP_RO_LCD = 0x0F
    }
}

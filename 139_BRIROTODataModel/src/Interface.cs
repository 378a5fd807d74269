namespace BRIROTO.DataModel
{
    using System.Data;
    using BRIROTO.BasicObjects;

    /// <summary>
    /// The types of columns 
    /// CompareType
    ///   Col_0 for Source Module, 
    ///   Col_1 for Target module, 
    ///   Col_2 for Header information of Module,
    ///   Col_3 for Header infomation of module.
    ///   
    /// Offline Compare:
    ///    At run-time, MELVIZA Editor calls "Compare" with Target Module set from a .MELVIZA file.
    ///    MELVIZA Editor fills the first column with Source 
    ///    Module: Online variable value,
    ///    Comare function needs to fill in "Target Module" values in SecondColumn. Derived class needs to fill in
    ///    "dirty" bool values as well.
    ///    MELVIZA Editor will then fill in diagnostic information in ThirdColumn and FourthColumn of each row.
    ///    The derived image text depends on whether the module is Online or in Offline context. This is diffrent
    ///    because the name of the .ACD file may differ, etc.
    ///    This could be used in offline for example to highlight variables in the Online Image that don't match the
    ///    file. It could also invoke the BL variable.Download from here to compare the values and fixit, etc.
    ///    
    ///Online Compare:
    ///    At run-time, MELVIZA Editor calls "Compare" with no parameters.
    ///    Derived class fills in the Source modules
    ///    values in the firstColumn. MELVIZA Editor then Loads the modules from file, deserializes them and becomes the
    ///    Target Module.
    ///    MELVIZA Editor will then fill in diagnostic information in ThirdColumn and FourthColumn of each row.
    ///    The derived image text depends on whether the module is Online or in Offline context. This is diffrent
    ///    because the name of the .ACD file may differ, etc.
    ///    This could be used in offline for example to highlight variables in the Online Image that don't match the
    ///    file. It could also invoke the BL variable.Download from here to compare the values and fixit, etc.
    /// </summary>
    public enum CompareTableType
    {
        /// <summary>
        /// The Source Data
        /// </summary>
        Source,

        /// <summary>
        /// The target (arbitrary, in the case of online vs a file, it's the file version)
        /// </summary>
        Target,

        /// <summary>
        /// Header information
        /// </summary>
        SourceHeader,

        /// <summary>
        /// Header information
        /// </summary>
        TargetHeader,

        /// <summary>
        /// Unknown
        /// </summary>
        Unknown,

        // Other names callers use.
        Default = Source,
        Basic = Source,
        CompareSource = Source,
        CompareTarget = Target,
        Title = SourceHeader,
        TargetTitle = TargetHeader,
        Difference = Target,
        Compare = Source, FullCompare = Source, Integrity = Source, SourceModuleData = Source, TargetModuleData = Target,
        // Parameter tables of a DPI compare: the parameter table itself and the kinds of other parameter tables.
        Parameter = Source,
        HostConfigParameter = Unknown + 1,
        Function,
        ProgramParameter,
        ProgramMessageParameter,
        // The DSI parameter compare's full tables, the next free values.
        SourceFull,
        TargetFull,
    }

    /// <summary>
    /// Defines an interface which Panel/Module Forms implement to indicate compare support. This is useful when you wish to compare two modules 
    /// are equal but status may be elsewhere in the file. For example, when comparing two different instances of a class (ladder logic).
    /// </summary>
    public interface IComparableModuleData
    {
        /// <summary>
        /// Compares the default value of the object the 2 module.
        /// </summary>
        /// <returns>returns a 2 Column dataset of information</returns>
        DataSet CompareToDefaults();

        /// <summary>
        ///  Compares the current value of the object the 2 module.
        /// </summary>
        /// <param name="target">object against which to compare</param>
        /// <returns>returns a 2 Column dataset of information</returns>
        DataSet Compare(Module target);

        /// <summary>
        /// Gets a value indicating whether this object is usefully comparable. If you do not wish 
        /// an IProperty page to be shown in online mode, for example. 
        /// </summary>
        bool CanCompare { get; }
    }
}

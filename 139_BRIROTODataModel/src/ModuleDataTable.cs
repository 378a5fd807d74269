namespace BRIROTO.DataModel
{
    using System.Data;

    /// <summary>
    /// We derive from the base Datatable class in order to store the table type (which is different in
    /// Offline compare and Online compare). It distinguishes Column positions and also distiguishes whether the value
    /// used is in the Source or Target module.
    /// </summary>
    public class ModuleDataTable : DataTable
    {
        /// <summary>
        /// Our constructor 
        /// </summary>
        /// <param name="tableName">inherited from base class</param>
        /// <param name="tableType">store the table type</param>
        public ModuleDataTable(string tableName, CompareTableType tableType)
            : base(tableName)
        {
            // The table type is fixed at construction and the setter is private, so a table cannot
            // later change between source, target or header roles.
            this.TableType = tableType;
        }

        /// <summary>
        /// The TableType enum is also derived here so a property can be used. Stores the TableType value.
        /// </summary>
        public CompareTableType TableType { get; private set; }
    }
}

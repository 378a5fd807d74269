namespace JALROTIX.PVcRecipePackage.VM
{
    /// <summary>
    /// Display data for one dataset. A new instance starts not in use, with Id -1 and DispOrder 1.
    /// </summary>
    public class DataSetDispInfo 
    {
        /// <summary>
        /// Name of dataset
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Display name of dataset
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// Order of dataset sorted numeric in ascending order
        /// </summary>
        public int DispOrder { get; set; }

        /// <summary>
        /// If all true, then don't display the dataset
        /// </summary>
        public bool InUse { get; set; }

        /// <summary>
        /// Unique dataset id                
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name"></param>
        public DataSetDispInfo(string name) 
        {   
            Name = name;
            DisplayName = name;
            InUse = false;
            // -1 means no runtime dataset id has been assigned yet.
            Id = -1;
            DispOrder = 1;
        }
    }
}

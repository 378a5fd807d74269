namespace SdCardUtilityToolBase
{
    using System.Diagnostics.CodeAnalysis;
    using Microsoft.Win32;      
    using System.Windows;
    
    /// <summary>
    /// SdCard name and memory in bytes
    /// </summary>
    public class SdCardInfo
    {
        public string    Name { get; set; }
        /// <summary>
        /// Free bytes available to the current user, taken from DriveInfo.AvailableFreeSpace.
        /// </summary>
        public long      AvaliableUsageMemory { get; set; }
        public long      TotalMemory { get; set; }        
    }
}

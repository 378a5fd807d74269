/*
 * Lists the removable drives that are ready, each as an SdCardInfo holding its name with free and
 * total space in bytes.
 */
namespace SdCardUtilityToolBase
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Collections.Generic;
    using System.IO;
    using Microsoft.Win32;      
    using System.Windows;
    
    /// <summary>
    /// General utilities for SDCard/ControlFlash package tool
    /// </summary>
    public class Utility
    {        
        /// <summary>
        /// gather information of ready removable drives like available usage memory, drive name etc.
        /// </summary>
        /// <returns></returns>
        public static IList<SdCardInfo> GetAvaliableSdCard()
        {                        
            var lst = new List<SdCardInfo>();
            try
            {
                DriveInfo[] allDrives = DriveInfo.GetDrives();
                foreach (DriveInfo d in allDrives)
                {
                    // The IsReady test guards the reads of AvailableFreeSpace and TotalSize below,
                    // which throw for a drive that is not ready.
                    if (d.DriveType == DriveType.Removable && d.IsReady == true)
                    {
                        lst.Add(new SdCardInfo()
                        {
                            Name = d.Name,                                
                            AvaliableUsageMemory = d.AvailableFreeSpace,
                            TotalMemory = d.TotalSize
                        });
                    }
                }    		
                return lst;
            }
            catch (Exception)
            {
                // Any failure returns only the drives gathered so far, possibly an empty list,
                // never null.
                return lst;
            }
        }
    }
}

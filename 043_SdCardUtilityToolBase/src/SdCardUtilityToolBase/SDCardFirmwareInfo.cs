/*
 * Firmware details are read from a package folder, such as one on an SD card, by scanning every
 * line of every .nvs file in it. Nothing is filtered by revision: each NewRevision line sets
 * Revision and adds its file's length, each FileSize line adds its stated byte count, and each
 * Identity1 line sets CatalogName. False is returned only when the folder does not exist.
 */
namespace SdCardUtilityToolBase
{      
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using Microsoft.Win32;      
    using System.Windows;
    
    public class SDCardFirmwareInfo
    {
        public string CatalogName { get; set; }
        public string Revision { get; set; }        
        public string FirmwarePkgPath { get; set; }                
        public string TotalSize { get; set; }
        
        /// <summary>
        /// Get firmware information from the package folder on the SD card.
        /// </summary>
        /// <param name="fwPath"></param>
        /// <returns></returns>
        public bool GetInfoFromSDCard(string fwPath)
        {           
            try
            {
                double totalSize = 0;
                DirectoryInfo di = new DirectoryInfo(fwPath);
                if (!di.Exists)
                {
                    return false;
                }

                foreach (FileInfo f in di.GetFiles("*.nvs"))
                {
                    StreamReader sr = f.OpenText();
                    string strLine = string.Empty;
                    while ((strLine = sr.ReadLine()) != null)
                    {
                        if (strLine.StartsWith("NewRevision"))
                        {
                            string[] strRev = strLine.Split(' ');
                            // When several files carry a NewRevision line, the one read last, in
                            // the order GetFiles returns them, decides Revision.
                            Revision = strRev[strRev.Length - 1];
                            totalSize += Convert.ToDouble(f.Length);
                        }
                        if (strLine.StartsWith("FileSize"))
                        {
                            string[] lengthRev = strLine.Split(' ');
                            totalSize += Convert.ToDouble(lengthRev[lengthRev.Length - 1]);
                        }
                        if (strLine.StartsWith("Identity1"))
                        {
                            string[] idRev = strLine.Split(' ');
                            // Takes the last space-separated token and keeps the part before the
                            // first ';', so "Identity1 ABC;12" gives "ABC".
                            CatalogName = idRev[idRev.Length - 1].Split(';')[0];
                        }
                    }
                    sr.Close();
                }
                // Same kilobyte formatting as FirmwareInfo.GetFiles; with no .nvs files it gives
                // "0KB" and leaves Revision and CatalogName as they were.
                TotalSize = Math.Round(totalSize / 1024.0, 1) + "KB";                
                FirmwarePkgPath = fwPath;
                return true;
            }
            catch (IOException)
            {
                throw;
            }
        }
    }
}

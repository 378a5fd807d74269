using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using ElnoVan;
using System.IO.Compression;
using BRIROTO.BasicObjects;
using System.ComponentModel;

namespace BRIROTO.DataModel.V1Files
{
    /// <summary>
    /// This class manages the schema databases that are on this system.  It manages directories and files to 
    /// store the schema.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class DatabasesV1
    {
        internal static log4net.ILog logger = log4net.LogManager.GetLogger(typeof(DatabasesV1));

        #region - File Void Functions -

        internal static string PathForDatabase(ModuleId id, bool includeExtension) { return PathForDatabase( id.AllIdParts, includeExtension ); }
        /// <summary>
        /// Builds the database path as one directory per id part, then a file named D_ and a hash
        /// of all the parts; the same parts in the same order always give the same path.
        /// </summary>
        internal static string PathForDatabase(IList<ModuleCatalogIdPart> parts, bool includeExtension)
        {
            int hashCode = 0;
            StringBuilder bldr = new StringBuilder(Package.DatabasesV2.m_strDatabaseDirectory);
            foreach (ModuleCatalogIdPart part in parts)
            {
                // Each part is chained into the running hash, so swapping two parts changes the
                // file name as well as the folders.
                hashCode = IntHashAlgorithm.GetHashCode(new object[] { part }, hashCode);
                bldr.Append(part.ToString() + "\\");
            }

            // The hash is cast to uint so a negative value prints as eight hex digits with no
            // minus sign.
            return bldr.ToString() + "D_" + ((uint)hashCode).ToString("X8") + (includeExtension ? DbFileExtension : string.Empty);
        }

        /// <summary>
        /// Auxiliary constant for the DbFilename file function
        /// </summary>
        internal const string DbFileExtension = ".iudb";

        #endregion

        #region - Platform Standard Storage -

        /// <summary>
        /// Determines if the schema is available for a given module.  We do this because there
        /// can be many modules whose version dependencies aren't available.
        /// 
        /// Ignores the node - since that won't really be able to be distinguished through this.
        /// 
        /// Doesn't pay attention to most of the data in the ModuleId node - since that isn't guaranteed to be unique.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static bool DoesDatabaseExist(ModuleId id)
        {
            // A null id has no database, so this returns false instead of building a path.
            if (id.IsNull())
                return false;

            List<ModuleCatalogIdPart> strBldr = id.AllIdParts;
            string strFilename = PathForDatabase(strBldr, true);
            if (File.Exists(strFilename))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Returns the stream for the file based off which mode we are in.
        /// </summary>
        /// <param name="parts">Id parts of the module whose database is accessed</param>
        /// <param name="access">Either read or write access</param>
        /// <returns>Stream or null if access failed</returns>
        internal static Stream GetDatabaseStream(IList<ModuleCatalogIdPart> parts, FileAccess access)
        {
            if (parts == null)
                return null;

            // Only Read or Write is supported, because a deflate stream can only compress or
            // decompress, never both.
            if (access == FileAccess.ReadWrite)
            {
                if (logger.IsErrorEnabled)
                    logger.Error("access must be either read or write");
                return null;
            }

            try
            {
                string strFilename = PathForDatabase(parts, true);
                DatabaseStream stmRet = new DatabaseStream(strFilename);

                if (access == FileAccess.Read)
                {
                    // Change the mode to read only
                    Stream toReturn = stmRet.GetReadStream();
                    // When the read stream cannot be opened, the caller gets null instead of an
                    // exception.
                    if (toReturn.IsNull())
                        return null;
                    // Files are stored deflate-compressed, so reads are decompressed and writes
                    // below are compressed.
                    return new DeflateStream(toReturn, CompressionMode.Decompress);
                }
                else // So FileAccess.Write
                {
                    Stream toReturn = stmRet.GetWriteStream();
                    return new DeflateStream( toReturn, CompressionMode.Compress );
                }
            }
            catch (Exception exceptErr)
            {
                if (logger.IsErrorEnabled)
                    logger.Error("Unexpected exception: GetDatabaseStream", exceptErr);
                return null;
            }
        }

        /// <summary>
        /// Removes a file and an empty directory that is pointed to by the module id.
        /// </summary>
        /// <param name="id">ModuleId pointing to the module to remove</param>
        internal static void RemoveDatabase(ModuleId id)
        {
            if (id == null)
                return;

            string strFilename = PathForDatabase(id, true);
            try
            {
                // Only the file is deleted here; failures are logged and not passed on.
                File.Delete(strFilename);
            }
            catch (Exception exceptErr)
            {
                if (logger.IsErrorEnabled)
                    logger.Error("Unexpected exception: RemoveDatabase: Delete", exceptErr);
            }
        }

        #endregion
    }
}

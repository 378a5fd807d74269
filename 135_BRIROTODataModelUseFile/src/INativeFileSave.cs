/*
 * Extends IFileSaving with a COM-visible Save overload that takes a file path and a saveConfigData
 * flag.
 */
using System;

using ElnoVan;
using BRIROTO.BasicObjects;



namespace BRIROTO.DataModel.UseFile
{
    #region Interfaces
    [System.Runtime.InteropServices.Guid("211107fd-5285-4882-a175-52dafd2b8896")]
    public interface INativeFileSave : IFileSaving
    {
        void Save(string file, bool saveConfigData);
    }
    #endregion

}

using System;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Resources;
using System.Runtime.InteropServices;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.DataModel.AddIns;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.DisplayLanguage
{
  /// <summary>
  /// DPI Display Language Class Interface.
  /// </summary>
  [Guid("30BC1392-0958-44b5-AEC9-CBC0EF416471")]
  public interface IDpiDisplayLanguage : IDpiModuleData, IEventSource
  {
    /// <summary>
    /// Property to retrieve and set the current display language for the DPI drive.
    /// </summary>
    StdDrvLanguage CurrentLanguage { get; set; }

    /// <summary>
    /// Gets a list of available languages for the DPI drive.
    /// </summary>
    ReadOnlyCollection<StdDrvLanguage> AvailableLanguages { get; }

    /// <summary>
    /// Gets the LCID (Locale Identification Number) for the specified language.
    /// </summary>
    /// <param name="language">The language.</param>
    /// <param name="lcid">Returns the LCID.</param>
    bool TryGetLcid(StdDrvLanguage language, out int lcid);

    /// <summary>
    /// Gets the Language for the specified Locale Identification Number.
    /// </summary>
    /// <param name="lcid">The LCID.</param>
    /// <param name="language">Returns the first corresponding language.</param>
    bool TryGetLanguage(int lcid, out StdDrvLanguage language);

    /// <summary>
    /// Loads the translation resources for the language into memory.
    /// </summary>
    /// <param name="language">The language.</param>
    InitResult LoadLanguage(StdDrvLanguage language);

    /// <summary>
    /// Indicates the closest supported language to the desired language.
    /// </summary>
    /// <param name="desiredLanguage">The desired language.</param>
    /// <returns>The closest supported language.</returns>
    StdDrvLanguage GetBestLanguage(StdDrvLanguage desiredLanguage);
  }
}

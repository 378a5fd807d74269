/*
 * Exposes the current display language and the available ones, and converts between a language and
 * an integer LCID. The Try methods follow the usual pattern and return false instead of a result
 * when there is no match.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Collections.ObjectModel;

using BRIROTO.DataModel;
using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive.DSI
{
  [Guid("6114e665-3bdc-4c0c-b0dc-d6cb5115b81f")]
  public interface IDsiDisplayLanguage : IDsiModuleData
  {
    StdDrvLanguage CurrentLanguage { get; set; }
    ReadOnlyCollection<StdDrvLanguage> AvailableLanguages { get; }

    bool TryGetLcid(StdDrvLanguage language, out int lcid);
    bool TryGetLanguage(int lcid, out StdDrvLanguage language);

    ResultInfo LoadLanguage(StdDrvLanguage language);
    StdDrvLanguage GetBestLanguage(StdDrvLanguage desiredLanguage);
    Stream GetLanguageDataStream(StdDrvLanguage language);
  }
}

/*
 * Configuration load data: it sets itself from parsed upload data with an optional reset to
 * defaults, uploads piecemeal under a long task, and builds a list of download pieces from the
 * required parsed data.
 */
using System.Collections.Generic;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI.Config;

namespace BRIROTO.StdDrive.DPI
{
    public interface IDpiLoadModuleData : IConfigModuleData
    {
        ResultInfo SetDataFromUpload(bool resetToDefaultByDefault, DpiConfigParsedData data);

        uint UploadConfigLoadRatio { get; }
        uint NonConfigLoadRatio { get; }

        ResultInfo UploadPiecemeal(LongTaskData taskData, DpiUploadDataOptions options, MessagePriority priority);

        List<DpiConfigDataPiece> GetDownloadData(DpiConfigParsedData requiredData, bool includeDefaultData);
    }
}

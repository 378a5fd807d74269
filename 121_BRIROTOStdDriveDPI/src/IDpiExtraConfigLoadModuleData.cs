/*
 * Load module data with an extra configuration set. Its upload ratio comes from a blocking
 * request, while its download ratio is a plain property. Its upload takes parsed config data.
 */
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI.BasicParameters;
using BRIROTO.StdDrive.DPI.Config;
using BRIROTO.StdDrive.DPI.Parameters;

namespace BRIROTO.StdDrive.DPI
{
    public interface IDpiExtraConfigLoadModuleData: IDpiLoadModuleData
    {
        ResponseMessage<uint> GetUploadExtraConfigLoadRatio(LongTaskData taskData, MessagePriority priority);
        uint DownloadExtraConfigLoadRatio { get; }

        ResultInfo UploadExtraConfigData(DpiConfigParsedData configData, LongTaskData taskData, MessagePriority priority);

        ResultInfo DownloadExtraConfigData(LongTaskData taskData, MessagePriority priority);
    }
}

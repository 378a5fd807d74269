/*
 * A value that gives its config id, builds its config piece from parsed data and applies itself
 * from parsed data.
 */
using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive.DPI.Config
{
    public interface IDpiConfigWritableValue
    {
        DpiConfigId GetConfigId();
        DpiConfigDataPiece GetConfigPart(DpiConfigParsedData requiredData, bool includeDefaultData);
        ResultInfo ApplyValue(bool resetToDefaultByDefault, DpiConfigParsedData parsedData);
    }
}

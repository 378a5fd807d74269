/*
 * Assembles, parses and applies config data for its owning class. Assembly from a named file
 * yields block data, and parsing turns blocks into parsed data. Each Apply method takes either
 * form and targets either the module or the node. Header blocks for a module are returned through
 * out parameters.
 */
using System;
using System.Collections.Generic;
using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive.DPI.Config
{
    public interface IDpiConfigHelper
    {
        IDpiConfigClass Owner { get; }

        ResponseMessage<DpiConfigBlockData> TryAssembleCurrentModule(String fileName, LongTaskData taskData, out List<DpiConfigDataPiece> downloadPieces);
        ResponseMessage<DpiConfigBlockData> TryAssembleBlockData(DpiConfigLoadType type, String fileName, bool excludeResetToDefaults, LongTaskData taskData);
        ResponseMessage<DpiConfigParsedData> TryParseDataBlocks(DpiConfigBlockData blocks);

        ResultInfo ApplyToModule(DpiConfigBlockData blocks);
        ResultInfo ApplyToModule(DpiConfigParsedData parsed);
        ResultInfo ApplyToNode(DpiConfigBlockData blocks);
        ResultInfo ApplyToNode(DpiConfigParsedData parsed);

        void GetHeaderBlocksForModule(UInt16 numberOfBlocks, String fileName, out DpiConfigHeaderBlockOne first, out DpiConfigHeaderBlockTwo second);
    }
}

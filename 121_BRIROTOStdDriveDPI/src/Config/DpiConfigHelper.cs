/*
 * Builds and applies DPI configuration block images for a drive port, working through the
 * DpiConfigClass given at construction. TryAssembleBlockData settles the file name and then,
 * depending on the load type, does one of three things. It assembles this module through
 * TryAssembleCurrentModule, joins the real and virtual ports' block sets for dual port, or gathers
 * every port's sets under new node headers. TryAssembleCurrentModule collects pieces from each
 * IDpiLoadModuleData on the owning module, patches placed order-dependent pieces into copies of
 * existing blocks, packs the rest into 64-byte blocks, and writes header blocks 0 and 1 last. The
 * apply path runs the other way: it parses blocks, checks the load type against the device, sorts
 * pieces by location, checks ID compatibility and hands the data to each IDpiLoadModuleData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.GUI.Utilities;
using BRIROTO.StdDrive.DPI.DeviceInfo;
using BRIROTO.StdDrive.DPI.Node;
using BRIROTO.StdDrive.DPI.Parameters;
using BRIROTO.StdDrive.DPI.Properties;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.Config
{
    internal class DpiConfigHelper : IDpiConfigHelper
    {
        /// <summary>
        /// Set once in the constructor. Every method reads its Owner module, Port, Node, DeviceInfo
        /// and order-dependent data through it.
        /// </summary>
        private DpiConfigClass m_owner;
        public IDpiConfigClass Owner { get { return m_owner; } }

        public DpiConfigHelper(DpiConfigClass owner)
        {
            m_owner = owner;
        }

        /// <summary>
        /// Rating code stays 0 unless the rating table is supported. For a virtual device, block
        /// two records the DpiId of the node's port 0 and the product series of that port's real
        /// module. For a real device it records an all-zero DpiId and series 0.
        /// </summary>
        public void GetHeaderBlocksForModule(ushort numberOfBlocks, string fileName, out DpiConfigHeaderBlockOne first, out DpiConfigHeaderBlockTwo second)
        {
            RatingTable.IDpiRatingTable rateT = m_owner.Owner.Data_GetValue<RatingTable.IDpiRatingTable>();
            UInt32 ratingCode = 0;
            if (rateT.Supported)
            {
                ratingCode = rateT.RatingCode.LastRead.Value_Data;
            }

            first = new DpiConfigHeaderBlockOne(numberOfBlocks, m_owner.Port.DpiId, m_owner.DeviceInfo.ProductSeriesNumber, 1, ratingCode, Guid.Empty, fileName);

            second = new DpiConfigHeaderBlockTwo(
                m_owner.DeviceInfo.FamilyText, m_owner.IsVirtualDevice ? DpiConfigSourceType.VirtualData : DpiConfigSourceType.RealData,
                m_owner.Port.Number, 0,
                m_owner.IsVirtualDevice ? m_owner.Node.Ports[0].DpiId : new DpiId(new Version(), default(RaStdDrvBrandCode), 0, 0, 0, new Version()),
                m_owner.IsVirtualDevice ? m_owner.Node.Ports[0].Real.Data_GetValue<IDpiDeviceInfoClass>().ProductSeriesNumber : (byte)0,
                m_owner.DeviceInfo.ConfigText);
        }

        /// <summary>
        /// Compares by Location only and ignores the Int32 original index, so a dummy pair with the
        /// same location matches any entry at that location.
        /// </summary>
        private static Int32 ComparePiecesPair(ValuePair<DpiConfigDataPiece, Int32> first, ValuePair<DpiConfigDataPiece, Int32> second)
        {
            return first.Value1.Location.CompareTo(second.Value1.Location);
        }

        /// <summary>
        /// Slots 0 and 1 of the result are reserved for the header blocks. downloadPieces receives
        /// pieces in the order they are placed or handled, including unmatched placements the task
        /// lets through.
        /// </summary>
        public ResponseMessage<DpiConfigBlockData> TryAssembleCurrentModule(string fileName, LongTaskData taskData, out List<DpiConfigDataPiece> downloadPieces)
        {
            Boolean excludeResetToDefaults = EnumHelper.IsBitSetUInt32(Owner.DeviceInfo.DownloadXmlOptions, DpiXmlLoadOptions.ExcludeResetToDefault);

            downloadPieces = new List<DpiConfigDataPiece>();
            // Any piece still at this default location is skipped by the packing loop, so slot 0
            // of dataPieces is only packed if it is replaced at the reset-to-defaults step below.
            DpiConfigId resetLocation = DpiConfigDataPiece.GetDefault().Location;
            List<IDpiLoadModuleData> options;
            m_owner.Owner.Data_GetAllOfInterface<IDpiLoadModuleData>(out options);

            List<DpiConfigDataPiece> dataPieces = new List<DpiConfigDataPiece>();
            dataPieces.Add(DpiConfigDataPiece.GetDefault());

            // A sorted copy of the order-dependent pieces is wrapped with the stored headers, no
            // sub stores and a MinValue timestamp, then handed to every option's GetDownloadData.
            List<DpiConfigDataPiece> orderDependantPieces = new List<DpiConfigDataPiece>(m_owner.OrderDependantData.ConfigData);
            ListExtensions.MergeSort(orderDependantPieces, new DpiConfigPartLocationComparer());
            DpiConfigParsedData orderDependantData = new DpiConfigParsedData(m_owner.OrderDependantData.HeaderBlock1, m_owner.OrderDependantData.HeaderBlock2,
                new List<DpiConfigParsedData>(), orderDependantPieces, DateTime.MinValue);

            foreach (IDpiLoadModuleData option in options)
            {
                // Options that return null contribute nothing.
                List<DpiConfigDataPiece> p = option.GetDownloadData(orderDependantData, excludeResetToDefaults);
                if (!ReferenceEquals(p, null))
                {
                    dataPieces.AddRange(p);
                }
            }

            // The placement gives each order-dependent piece a block and byte index inside the
            // existing order-dependent blocks. A failure is passed back wrapped.
            ResponseMessage<List<DpiConfigDataPieceInBlock>> piecePlacement = m_owner.OrderDependantData.TryGetConfigDataPlacement();
            if (!piecePlacement.ResultInfo.IsSuccess)
            {
                return new ResponseMessage<DpiConfigBlockData>(piecePlacement);
            }

            // Two null placeholders hold the positions of header blocks 0 and 1 until the total
            // block count is known.
            List<DpiConfigBlock> results = new List<DpiConfigBlock>();
            results.Add(null);
            results.Add(null);

            IDpiParameterClass param = m_owner.Owner.Data_GetValue<IDpiParameterClass>();

            if (piecePlacement.ResponseData.Count > 0)
            {
                // Each pair keeps the piece's original index in dataPieces, so after sorting a
                // matched piece can still be blanked in the unsorted list at the matching step.
                List<ValuePair<DpiConfigDataPiece, Int32>> orderedPairs = new List<ValuePair<DpiConfigDataPiece, Int32>>();

                for (int ipc = 0; ipc < dataPieces.Count; ipc++)
                {
                    orderedPairs.Add(new ValuePair<DpiConfigDataPiece, Int32>(dataPieces[ipc], ipc));
                }

                ListExtensions.MergeSort(orderedPairs, ComparePiecesPair);

                List<List<Byte>> resultBlocks = new List<List<Byte>>();

                // Copies blocks from index 2 on, skipping the two headers. resultBlocks[k]
                // therefore holds block number k+2, which is why BlockNumber - 2 is used when
                // patching.
                for (int iBlk = 2; iBlk < m_owner.OrderDependantBlocks.Blocks.Count; iBlk++)
                {
                    resultBlocks.Add(new List<Byte>(m_owner.OrderDependantBlocks.Blocks[iBlk].Data));
                }

                foreach (DpiConfigDataPieceInBlock piece in piecePlacement.ResponseData)
                {
                    // A negative byte index means the placement cannot be written, so the whole
                    // assembly fails.
                    if (piece.ByteIndex < 0)
                    {
                        return new ResponseMessage<DpiConfigBlockData>(new ResultInfo(new ResultInfoErrorText(
                            Resources.BadConfigBlock_Header, Resources.BadConfigBlock_Message)));
                    }

                    // Reset-to-defaults locations are not patched into blocks. The placed piece
                    // itself is queued with its own progress text and an error text naming the
                    // port number.
                    if (param.IsResetToDefaults(piece.Location))
                    {
                        piece.WriteProgressText = Resources.DownloadingResetToDefaults;
                        piece.ErrorText.Header = String.Format(Resources.CantWriteResetToDefaults, m_owner.Port.Number);
                        piece.ErrorText.Causes.Add(Resources.CantWriteResetToDefaults_Cause1);
                        downloadPieces.Add(piece);
                        continue;
                    }

                    // Searches with a dummy piece at the same location. The pair's Int32 is
                    // irrelevant because ComparePiecesPair ignores it, and a negative index is
                    // treated as not found.
                    Int32 pieceIdx = ListExtensions.BinarySearch(orderedPairs, new ValuePair<DpiConfigDataPiece, int>(
                        new DpiConfigDataPiece(piece.Location, new List<Byte>(), String.Empty, String.Empty), 0), ComparePiecesPair);

                    // Steps back to the first sorted entry with an equal location. Example:
                    // locations [A,B,B,B,C] with the search landing on index 3 ends at index 1.
                    while (pieceIdx > 0)
                    {
                        ValuePair<DpiConfigDataPiece, Int32> otherPair = orderedPairs[pieceIdx - 1];
                        DpiConfigId otherId = otherPair.Value1.Location;

                        if (otherId.Equals(piece.Location))
                        {
                            pieceIdx--;
                        }
                        else
                        {
                            break;
                        }
                    }

                    // No download piece exists for this placed location. The missing-data error,
                    // naming class, instance and attribute, goes through taskData.TryTask. A
                    // failing result aborts the assembly; otherwise the copied block bytes stay as
                    // they were and the placement piece is queued.
                    if (pieceIdx < 0)
                    {
                        Object userToken = taskData.UserToken;
                        String header = Resources.NotEnoughData;
                        String message = String.Format(Resources.MissingConfigData_Message, piece.Location.ClassNumber, piece.Location.InstanceNumber,
                            piece.Location.AttributeNumber);
                        String[] solutions = new String[1];
                        solutions[0] = Resources.MissingConfigData_Solution1;
                        ResponseMessage response = new ResponseMessage(userToken, new ResultInfo(new ResultInfoErrorText(header, message, null, solutions)), DateTime.UtcNow);
                        response = taskData.TryTask(() => response);
                        if (!response.ResultInfo.IsSuccess)
                        {
                            return new ResponseMessage<DpiConfigBlockData>(response);
                        }
                        else
                        {
                            downloadPieces.Add(piece);
                        }
                    }
                    else
                    {
                        ValuePair<DpiConfigDataPiece, Int32> foundValue = orderedPairs[pieceIdx];
                        DpiConfigDataPiece foundPiece = foundValue.Value1;

                        // The data must fill exactly the slot reserved by the placement, or the
                        // block layout would shift.
                        if (foundPiece.Data.Count != piece.Data.Count)
                        {
                            return new ResponseMessage<DpiConfigBlockData>(new ResultInfo(new ResultInfoErrorText(
                            Resources.BadConfigBlock_Header, Resources.BadConfigBlock_Message)));
                        }

                        for (int ib = 0; ib < foundPiece.Data.Count; ib++)
                        {
                            // Example: a 3-byte piece placed in block 4 at byte 10 overwrites
                            // resultBlocks[2][10..12].
                            resultBlocks[piece.Block.BlockNumber - 2][piece.ByteIndex + ib] = foundPiece.Data[ib];
                        }

                        downloadPieces.Add(foundPiece);
                        // Blanking the original entry to the default piece makes the packing loop
                        // skip it, so the same data is not also packed into a trailing block.
                        dataPieces[orderedPairs[pieceIdx].Value2] = DpiConfigDataPiece.GetDefault();
                    }
                }

                // Numbered from results.Count, which starts at 2, so patched blocks keep the block
                // numbers they had in the order-dependent set.
                foreach (List<Byte> blockData in resultBlocks)
                {
                    results.Add(new DpiConfigBlock((UInt16)results.Count, blockData));
                }
            }
            else if(!excludeResetToDefaults && !EnumHelper.IsBitSetUInt32(Owner.DeviceInfo.DownloadXmlOptions, DpiXmlLoadOptions.ResetInIndividualMessage))
            {
                // Only reached when nothing was placed, reset is not excluded and reset is not
                // sent as an individual message. Slot 0 becomes the reset-to-defaults piece, so it
                // is packed first.
                dataPieces[0] = param.GetResetToDefaults();
            }

            // GetDataForBlock receives the previous piece's location. At the start of a new block
            // it receives the default id instead, which is why partBytes is recomputed after a
            // flush.
            DpiConfigId currentId = default(DpiConfigId);
            List<byte> curBlock = new List<Byte>();

            foreach (DpiConfigDataPiece part in dataPieces)
            {
                if (!part.Location.Equals(resetLocation))
                {
                    List<Byte> partBytes = part.GetDataForBlock(currentId);
                    // Blocks are fixed at 64 bytes. Example: with 60 bytes already in the block
                    // and an 8-byte part, 4 zero bytes are padded, the block is emitted and the
                    // part starts a new block.
                    if (curBlock.Count + partBytes.Count > 64)
                    {
                        while (curBlock.Count < 64)
                        {
                            curBlock.Add(0);
                        }
                        results.Add(new DpiConfigBlock((UInt16)results.Count, curBlock));
                        curBlock.Clear();
                        partBytes = part.GetDataForBlock(default(DpiConfigId));
                    }

                    // A single piece longer than 64 bytes can never fit in one block, so assembly
                    // fails.
                    if (partBytes.Count > 64)
                    {
                        return new ResponseMessage<DpiConfigBlockData>(new ResultInfo(new ResultInfoErrorText(
                        Resources.BadConfigBlock_Header, Resources.BadConfigBlock_Message)));
                    }

                    curBlock.AddRange(partBytes);
                    // The piece is queued after its bytes are committed to the current block.
                    downloadPieces.Add(part);
                    currentId = part.Location;
                }
            }

            // The final partial block is zero-padded to 64 bytes as well. An empty trailing block
            // is not emitted.
            if (curBlock.Count > 0)
            {
                while (curBlock.Count < 64)
                {
                    curBlock.Add(0);
                }
                results.Add(new DpiConfigBlock((UInt16)results.Count, curBlock));
            }

            // Block numbers and the header's block count are UInt16, so more than 65535 blocks
            // including the headers are rejected.
            if (results.Count > UInt16.MaxValue)
            {
                return new ResponseMessage<DpiConfigBlockData>(new ResultInfo(new ResultInfoErrorText(Resources.TooMuchInformation, Resources.TooManyBlocks_Message)));
            }

            // Falls back to the user text if it is non-empty and West-European encodable,
            // otherwise to the family text. No 16-character limit is applied on this path.
            if (String.IsNullOrEmpty(fileName))
            {
                fileName = m_owner.DeviceInfo.UserText.LastRead.Value_Data;
                if (String.IsNullOrEmpty(fileName) || !OtherEncoding.WestEurope.MeetsEncoding(fileName))
                {
                    fileName = m_owner.DeviceInfo.FamilyText;
                }
            }

            DpiConfigHeaderBlockOne head1;
            DpiConfigHeaderBlockTwo head2;
            // Headers are built only after all blocks exist, so the block count includes both
            // headers and every data block.
            GetHeaderBlocksForModule((ushort)results.Count, fileName, out head1, out head2);

            // Header one becomes block 0 and header two block 1. The returned timestamp comes from
            // header two's response.
            ResponseMessage<DpiConfigBlock> h1asByt = head1.TryAssemble(0);
            if (!h1asByt.ResultInfo.IsSuccess)
            {
                return new ResponseMessage<DpiConfigBlockData>(h1asByt);
            }
            results[0] = h1asByt.ResponseData;

            h1asByt = head2.TryAssemble(1);
            if (!h1asByt.ResultInfo.IsSuccess)
            {
                return new ResponseMessage<DpiConfigBlockData>(h1asByt);
            }
            results[1] = h1asByt.ResponseData;

            return new ResponseMessage<DpiConfigBlockData>(new DpiConfigBlockData(results), h1asByt.ReceiveTimeStamp);
        }

        /// <summary>
        /// Validates or derives the file name, then dispatches on the load type. The Real and
        /// Virtual cases build this module, while DualPort and NodeLoad recurse into other modules'
        /// helpers and join their blocks.
        /// </summary>
        public ResponseMessage<DpiConfigBlockData> TryAssembleBlockData(DpiConfigLoadType type, string fileName, bool excludeResetToDefaults, LongTaskData taskData)
        {
            // An empty name falls back to the user text. If that is null, not encodable or longer
            // than 16 characters, the config text is used, and if that is empty, the family text.
            // Example: a 20-character user text yields the config text.
            if (String.IsNullOrEmpty(fileName))
            {
                fileName = m_owner.DeviceInfo.UserText.LastRead.Value_Data;
                if (fileName == null || !OtherEncoding.WestEurope.MeetsEncoding(fileName) || fileName.Length > 16)
                {
                    fileName = m_owner.DeviceInfo.ConfigText;
                }
                if (String.IsNullOrEmpty(fileName))
                {
                    fileName = m_owner.DeviceInfo.FamilyText;
                }
            }
            else
            {
                // Names passed in by the caller are rejected rather than replaced when over 16
                // characters or containing characters outside the West-European encoding.
                if (fileName.Length > 16)
                {
                    return new ResponseMessage<DpiConfigBlockData>(new ResultInfo(new ResultInfoErrorText(
                          Resources.StringTooLong_Header,
                          String.Format(Resources.StringTooLong_Message, 16))));
                }
                else if (!OtherEncoding.WestEurope.MeetsEncoding(fileName))
                {
                    return new ResponseMessage<DpiConfigBlockData>(new ResultInfo(new ResultInfoErrorText(
                          Resources.BadCharacter_Header,
                          Resources.BadCharacter_Message)));
                }
            }

            switch (type)
            {
                case DpiConfigLoadType.RealData:
                case DpiConfigLoadType.VirtualData:
                    {
                        // The requested type must match the device kind. A mismatch returns a
                        // ValidateResponse with FailInvalidValue instead of assembling.
                        if (type == DpiConfigLoadType.RealData && m_owner.IsVirtualDevice)
                        {
                            return new ValidateResponse<DpiConfigBlockData>(new ValidateResultInfo(ValidateResult.FailInvalidValue, new ResultInfoErrorText(
                        CommonStrings.Header_InvalidValue(), Resources.ConfigRealVirt_Message)));
                        }
                        else if (type == DpiConfigLoadType.VirtualData && m_owner.IsRealDevice)
                        {
                            return new ValidateResponse<DpiConfigBlockData>(new ValidateResultInfo(ValidateResult.FailInvalidValue, new ResultInfoErrorText(
                        CommonStrings.Header_InvalidValue(), Resources.ConfigRealVirt_Message)));
                        }

                        List<DpiConfigDataPiece> dataPieces;

                        // The download piece list is not needed here and is discarded.
                        return TryAssembleCurrentModule(fileName, taskData, out dataPieces);
                    }
                case DpiConfigLoadType.DualPort:
                    {
                        DpiConfigBlockData real = null;
                        DpiConfigBlockData virt = null;

                        // Dual port needs both a real and a virtual module on the port.
                        if (ReferenceEquals(m_owner.Port.Real, null) || ReferenceEquals(m_owner.Port.Virtual, null))
                        {
                            return new ValidateResponse<DpiConfigBlockData>(new ValidateResultInfo(ValidateResult.FailInvalidValue, new ResultInfoErrorText(
                        CommonStrings.Header_InvalidValue(), Resources.ConfigNoDual_Message)));
                        }

                        // Recurses into the real module's own helper as RealData. Its result
                        // already includes that module's two header blocks.
                        ResponseMessage<DpiConfigBlockData> w = m_owner.Port.Real.Data_GetValue<IDpiConfigClass>().ConfigHelper.TryAssembleBlockData(DpiConfigLoadType.RealData, fileName, excludeResetToDefaults, taskData);

                        if (!w.ResultInfo.IsSuccess)
                        {
                            return w;
                        }

                        real = w.ResponseData;

                        w = m_owner.Port.Virtual.Data_GetValue<IDpiConfigClass>().ConfigHelper.TryAssembleBlockData(DpiConfigLoadType.VirtualData, fileName,
                            excludeResetToDefaults, taskData);

                        if (!w.ResultInfo.IsSuccess)
                        {
                            return w;
                        }

                        virt = w.ResponseData;

                        // Real blocks come first, then virtual, each keeping the numbering from
                        // its own assembly. The timestamp is taken from the virtual response.
                        List<DpiConfigBlock> data = new List<DpiConfigBlock>(real.Blocks);
                        data.AddRange(virt.Blocks);
                        return new ResponseMessage<DpiConfigBlockData>(new DpiConfigBlockData(data), w.ReceiveTimeStamp);
                    }
                case DpiConfigLoadType.NodeLoad:
                    {
                        // Two placeholders hold the node-level headers. Each port then contributes
                        // its real set and then its virtual set, each assembled with an empty name
                        // so it falls back to its own device texts.
                        List<DpiConfigBlock> data = new List<DpiConfigBlock>();
                        data.Add(null);
                        data.Add(null);

                        foreach (DpiPort port in m_owner.Node.Ports.Values)
                        {
                            if (!ReferenceEquals(port.Real, null))
                            {
                                ResponseMessage<DpiConfigBlockData> w2 = port.Real.Data_GetValue<IDpiConfigClass>().ConfigHelper.TryAssembleBlockData(
                                    DpiConfigLoadType.RealData, String.Empty, excludeResetToDefaults, taskData);
                                if (!w2.ResultInfo.IsSuccess)
                                {
                                    return w2;
                                }
                                data.AddRange(w2.ResponseData.Blocks);
                            }

                            if (!ReferenceEquals(port.Virtual, null))
                            {
                                ResponseMessage<DpiConfigBlockData> w3 = port.Virtual.Data_GetValue<IDpiConfigClass>().ConfigHelper.TryAssembleBlockData(
                                    DpiConfigLoadType.VirtualData, String.Empty, excludeResetToDefaults, taskData);
                                if (!w3.ResultInfo.IsSuccess)
                                {
                                    return w3;
                                }
                                data.AddRange(w3.ResponseData.Blocks);
                            }
                        }

                        // The count covers the two node headers plus all sub-blocks. The DpiId
                        // carries only this port's brand code, and every other identifying field
                        // is zero.
                        DpiConfigHeaderBlockOne h1 = new DpiConfigHeaderBlockOne((UInt16)data.Count, new DpiId(new Version(), m_owner.Port.DpiId.BrandCode, 0, 0, 0, new Version()), 0, 0, 0, Guid.Empty, fileName);
                        ResponseMessage<DpiConfigBlock> h1asByt = h1.TryAssemble(0);
                        if (!h1asByt.ResultInfo.IsSuccess)
                        {
                            return new ResponseMessage<DpiConfigBlockData>(h1asByt);
                        }
                        data[0] = h1asByt.ResponseData;

                        // Header two marks the data as NodeLoadData and records the port number
                        // with an all-zero DpiId and empty texts.
                        DpiConfigHeaderBlockTwo h2 = new DpiConfigHeaderBlockTwo(String.Empty, DpiConfigSourceType.NodeLoadData, m_owner.Port.Number, 0,
                            new DpiId(new Version(), default(RaStdDrvBrandCode), 0, 0, 0, new Version()), 0, String.Empty);
                        h1asByt = h2.TryAssemble(0);
                        if (!h1asByt.ResultInfo.IsSuccess)
                        {
                            return new ResponseMessage<DpiConfigBlockData>(h1asByt);
                        }
                        data[1] = h1asByt.ResponseData;

                        return new ResponseMessage<DpiConfigBlockData>(new DpiConfigBlockData(data), h1asByt.ReceiveTimeStamp);
                    }
                case DpiConfigLoadType.NodeAllInstances:
                    {
                        // Assembling all node instances is not supported and throws.
                        throw new NotSupportedException();
                    }
            }

            // Reached for any load type value not handled by the switch.
            throw new ArgumentOutOfRangeException("type", "type must be a legal source type");
        }

        public ResponseMessage<DpiConfigParsedData> TryParseDataBlocks(DpiConfigBlockData blocks)
        {
            // Parses every block from index 0 to the end of the set.
            return DpiConfigParsedData.TryParseDataBlocks(blocks, 0, blocks.Blocks.Count, false);
        }

        /// <summary>
        /// A parse failure is returned as is. Otherwise the parsed data goes through the load-type
        /// checks of the parsed overload.
        /// </summary>
        public ResultInfo ApplyToModule(DpiConfigBlockData blocks)
        {
            ResponseMessage<DpiConfigParsedData> parse = TryParseDataBlocks(blocks);
            if (!parse.ResultInfo.IsSuccess)
            {
                return parse.ResultInfo;
            }

            return ApplyToModule(parse.ResponseData);
        }

        public ResultInfo ApplyToModule(DpiConfigParsedData parsed)
        {
            // A real device accepts RealData or DualPort and a virtual device accepts VirtualData
            // or DualPort. Anything else throws ArgumentException rather than returning a failed
            // ResultInfo.
            if (m_owner.DeviceInfo.IsRealDevice && parsed.LoadType != DpiConfigLoadType.RealData && parsed.LoadType != DpiConfigLoadType.DualPort)
            {
                throw new ArgumentException("cannot apply config data to module.  You can only apply real data");
            }
            if (m_owner.DeviceInfo.IsVirtualDevice && parsed.LoadType != DpiConfigLoadType.VirtualData && parsed.LoadType != DpiConfigLoadType.DualPort)
            {
                throw new ArgumentException("cannot apply config data to module.  You can only apply virtual data");
            }


            if (parsed.LoadType == DpiConfigLoadType.DualPort)
            {
                // Sub store 0 is applied to the real module and sub store 1 to the virtual one.
                // The loop stops at the first failure, so the real module may already be updated
                // when the virtual one fails.
                for (int i = 0; i < 2; i++)
                {
                    DpiConfigParsedData d = parsed.SubDataStores[i];
                    // Pieces are sorted by location into new parsed data with the same headers,
                    // sub stores and timestamp before being applied.
                    List<DpiConfigDataPiece> sorted = new List<DpiConfigDataPiece>(d.ConfigData);
                    ListExtensions.MergeSort(sorted, new DpiConfigPartLocationComparer());

                    DpiConfigParsedData dat = new DpiConfigParsedData(d.HeaderBlock1, d.HeaderBlock2, d.SubDataStores, sorted, d.UtcTimeStamp);
                    ResultInfo res = ApplyToPort(i == 1, dat);
                    if (!res.IsSuccess)
                    {
                        return res;
                    }
                }
            }
            else
            {
                List<DpiConfigDataPiece> sorted = new List<DpiConfigDataPiece>(parsed.ConfigData);
                ListExtensions.MergeSort(sorted, new DpiConfigPartLocationComparer());

                DpiConfigParsedData dat = new DpiConfigParsedData(parsed.HeaderBlock1, parsed.HeaderBlock2, parsed.SubDataStores, sorted, parsed.UtcTimeStamp);
                // A non-dual load goes to the virtual module only when the type is VirtualData.
                ResultInfo res = ApplyToPort(parsed.LoadType == DpiConfigLoadType.VirtualData, dat);
                if (!res.IsSuccess)
                {
                    return res;
                }
            }

            return ResultInfo.GetSuccessResult();
        }

        public ResultInfo ApplyToPort(Boolean isVirtual, DpiConfigParsedData parsed)
        {
            // The chosen module's ID must be compatible with the ID stored in the parsed data,
            // checked by the node against the device's compatible family codes.
            DpiId idOfModule = (DpiId)(isVirtual ? m_owner.Port.Virtual.ModuleID : m_owner.Port.Real.ModuleID);

            ResponseMessage<DpiId> res = parsed.GetId();
            if (!res.ResultInfo.IsSuccess)
            {
                return res.ResultInfo;
            }

            Boolean isMatching = m_owner.Node.AreIdsCompatibleForConfig(idOfModule, res.ResponseData, m_owner.DeviceInfo.CompatibleFamilyCodes, CompatabilityOptions.None);

            if (!isMatching)
            {
                return new ResultInfo(new ResultInfoErrorText(Resources.IncompatibleDevice_Header, Resources.IncompatibleConfig_Message));
            }

            Module m = isVirtual ? m_owner.Port.Virtual : m_owner.Port.Real;
            List<IDpiLoadModuleData> options;
            m.Data_GetAllOfInterface<IDpiLoadModuleData>(out options);
            // Whether the data contains reset-to-defaults is computed once and passed to every
            // option. The first failing option stops the loop, leaving earlier options already
            // applied.
            Boolean resetToDef = m.Data_GetValue<IDpiParameterClass>().HasResetToDefaults(parsed);

            foreach (IDpiLoadModuleData option in options)
            {
                ResultInfo r = option.SetDataFromUpload(resetToDef, parsed);
                if (!r.IsSuccess) { return r; }
            }

            return ResultInfo.GetSuccessResult();
        }

        public ResultInfo ApplyToNode(DpiConfigBlockData blocks)
        {
            // Parse failures are returned. Otherwise the parsed node overload decides.
            ResponseMessage<DpiConfigParsedData> parse = TryParseDataBlocks(blocks);
            if (!parse.ResultInfo.IsSuccess)
            {
                return parse.ResultInfo;
            }

            return ApplyToNode(parse.ResponseData);
        }

        public ResultInfo ApplyToNode(DpiConfigParsedData parsed)
        {
            // Only NodeAllInstances and NodeLoad are accepted, and other types throw
            // ArgumentException. Accepted types still end in NotSupportedException.
            if (parsed.LoadType != DpiConfigLoadType.NodeAllInstances && parsed.LoadType != DpiConfigLoadType.NodeLoad)
            {
                throw new ArgumentException("Cannot apply config data to node.  You can only apply Node data.");
            }

            throw new NotSupportedException();
        }
    }
}

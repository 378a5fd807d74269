/*
 * Builds the ordered block list for a configuration download out of data pieces.
 * TryAssembleBlockData keeps slots 0 and 1 for the header blocks. It can first patch required
 * pieces into the old data blocks, taken from block 2 onward. It then packs the remaining pieces
 * into 64-byte blocks, and builds the headers last, because header block one records the final
 * block count. Alongside the blocks, it fills downloadPieces with the pieces to be written, in the
 * order they were handled.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using BRIROTO.BasicObjects;
using BRIROTO.StdDrive.DPI.Parameters;
using BRIROTO.StdDrive.DPI.Properties;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.Config
{
    public static class DpiConfigWorker
    {
        /// <summary>
        /// Parses every block, starting at index 0.
        /// </summary>
        public static ResponseMessage<DpiConfigParsedData> TryParseDataBlocks(DpiConfigBlockData blocks)
        {
            return DpiConfigParsedData.TryParseDataBlocks(blocks, 0, blocks.Blocks.Count, false);
        }

        public static ResponseMessage<DpiConfigBlockData> TryAssembleBlockData(LongTaskData taskData,
            DpiConfigAssembleBlockData data,
            out List<DpiConfigDataPiece> downloadPieces)
        {
            // RequiredData and RequiredBlocksWithHeaders must be set together or both left null;
            // any other mix throws ArgumentException.
            if ((data.RequiredData.IsNull() != data.RequiredBlocksWithHeaders.IsNull()))
            {
                throw new ArgumentException("Must have RequiredData and RequiredBlocks, or neither");
            }

            // A negative port number, which is the default of -1, shows as "?" in error texts.
            string portString = "?";
            if (data.PortNumber >= 0)
            {
                portString = data.PortNumber.ToString(CultureInfo.CurrentUICulture);
            }

            List<DpiConfigDataPiece> pieces = new List<DpiConfigDataPiece>();
            // Index 0 holds a default placeholder that a reset-to-defaults piece can replace.
            // Pieces still at the default location are skipped when blocks are packed.
            pieces.Add(DpiConfigDataPiece.GetDefault());
            pieces.AddRange(data.DataPieces);
            downloadPieces = new List<DpiConfigDataPiece>();

            int i;
            // Two null entries reserve block numbers 0 and 1 for the headers, so data blocks are
            // numbered from 2. A slot stays null if its header data is not supplied.
            List<DpiConfigBlock> blocks = new List<DpiConfigBlock> { null, null };
            if (data.RequiredData.IsNotNull())
            {
                #region sort old data blocks
                // Each piece is paired with its index in pieces, so that once the pairs are sorted
                // by location a matched piece can still be replaced at its original position.
                List<ValuePair<DpiConfigDataPiece, int>> offsetValuesByLocation = new List<ValuePair<DpiConfigDataPiece, int>>();
                for (i = 0; i < pieces.Count; i++)
                {
                    offsetValuesByLocation.Add(new ValuePair<DpiConfigDataPiece, int>(
                        pieces[i], i));
                }
                offsetValuesByLocation.MergeSort(ComparePiecesPair);
                #endregion

                #region get old data blocks into an easy to parse format
                List<List<byte>> oldDataPieces = new List<List<byte>>();
                // Blocks 0 and 1 are headers, so oldDataPieces[k] holds block k + 2; this is why
                // the copy below indexes with BlockNumber - 2.
                for (i = 2; i < data.RequiredBlocksWithHeaders.Blocks.Count; i++)
                {
                    oldDataPieces.Add(new List<byte>(data.RequiredBlocksWithHeaders.Blocks[i].Data));
                }
                #endregion

                #region copy required config to the new data pieces
                foreach (DpiConfigDataPieceInBlock requiredPiece in data.RequiredData)
                {
                    // A negative byte index fails the whole assembly with the bad-block error.
                    if (requiredPiece.ByteIndex < 0)
                    {
                        return new ResponseMessage<DpiConfigBlockData>(
                            new ResultInfo(new ResultInfoErrorText(
                                Resources.BadConfigBlock_Header,
                                Resources.BadConfigBlock_Message)));
                    }
                    else if (DpiParameterClass.IsResetToDefaults_AnyPort(
                        requiredPiece.Location))
                    {
                        // reset to defaults is downloaded on its own, with its own progress and error text
                        requiredPiece.WriteProgressText = Resources.DownloadingResetToDefaults;
                        requiredPiece.ErrorText.Header = string.Format(
                            Resources.CantWriteResetToDefaults, portString);
                        requiredPiece.ErrorText.Causes.Add(
								Resources.CantWriteResetToDefaults_Cause1);
                        downloadPieces.Add(requiredPiece);
                    }
                    else
                    {
                        DpiConfigDataPiece matchingLocation = new DpiConfigDataPiece(requiredPiece.Location,
                            new List<byte>(), String.Empty, string.Empty);
                        // A negative result is treated below as no matching piece.
                        i = offsetValuesByLocation.BinarySearch(new ValuePair<DpiConfigDataPiece, int>(matchingLocation, 0), ComparePiecesPair);

                        // the search may land on any of several identical pieces,
                        // so go to the first of them
                        DpiConfigDataPiece pieceInLowerSpot;
                        // For example, with sorted locations A, B, B, B, a search landing at index
                        // 3 walks back to 1, the first B. The i > 0 test stops at the start and
                        // leaves a negative result unchanged.
                        while (i > 0 &&
                            (pieceInLowerSpot = offsetValuesByLocation[i - 1].Value1).Location.Equals(matchingLocation.Location))
                        {
                            i--;
                        }

                        // When no piece matches, a failure response is built and passed through
                        // taskData.TryTask. If the outcome is still a failure, assembly stops;
                        // otherwise the required piece itself, with its existing value, is
                        // downloaded.
                        if (i < 0)
                        {
                            ResponseMessage response = new ResponseMessage(
                                    taskData.UserToken,
                                    new ResultInfo(new ResultInfoErrorText(
                                            Resources.NotEnoughData,
                                            string.Format(Resources.MissingConfigData_Message,
                                                requiredPiece.Location.ClassNumber,
                                                requiredPiece.Location.InstanceNumber,
                                                requiredPiece.Location.AttributeNumber),
                                            null,
                                            new string[] { Resources.MissingConfigData_Solution1})),
                                        DateTime.UtcNow);

                            response = taskData.TryTask(delegate
                            {
                                return response;
                            });

                            if (!response.ResultInfo.IsSuccess)
                            {
                                return new ResponseMessage<DpiConfigBlockData>(
                                    response);
                            }
                            downloadPieces.Add(requiredPiece);
                        }
                        else
                        {
                            DpiConfigDataPiece sourcePiece = offsetValuesByLocation[i].Value1;

                            // The bytes overwrite the old block in place, so the source and
                            // required pieces must be the same length.
                            if (sourcePiece.Data.Count != requiredPiece.Data.Count)
                            {
                                return new ResponseMessage<DpiConfigBlockData>(
                                    new ResultInfo(new ResultInfoErrorText(
                                        Resources.BadConfigBlock_Header,
                                        Resources.BadConfigBlock_Message)));
                            }
                            // For example, a required piece in block 3 at byte 10 with 4 bytes
                            // overwrites oldDataPieces[1] at bytes 10 to 13.
                            sourcePiece.Data.CopyTo(0,
                                oldDataPieces[requiredPiece.Block.BlockNumber - 2],
                                requiredPiece.ByteIndex,
                                sourcePiece.Data.Count);

                            // put the new data to download
                            downloadPieces.Add(sourcePiece);

                            // set the currently defined data to nothing
                            pieces[offsetValuesByLocation[i].Value2] = DpiConfigDataPiece.GetDefault();
                        }
                    }
                }
                #endregion

                // The patched old blocks follow the two header slots and are numbered by their
                // position.
                foreach (List<byte> blockData in oldDataPieces)
                {
                    blocks.Add(new DpiConfigBlock((ushort)blocks.Count, blockData));
                }
            }
            else if (data.AddResetToDefaults)
            {
                // Only when there is no required data does the reset-to-defaults piece take
                // placeholder slot 0, so it is packed before every other piece.
                pieces[0] = DpiParameterClass.GetResetToDefaults(portString);
            }

            // Each piece's bytes are requested given the location of the piece before it in the
            // same block; the first piece of a block gets a fresh DpiConfigId instead.
            DpiConfigId newDataId = new DpiConfigId();
            List<byte> newData = new List<byte>();
            DpiConfigId defaultLocation = DpiConfigDataPiece.GetDefault().Location;
            foreach (DpiConfigDataPiece piece in pieces)
            {
                if (!piece.Location.Equals(defaultLocation))
                {
                    List<byte> dataToAdd = piece.GetDataForBlock(newDataId);
                    // If the piece does not fit, the current block is padded with zeros to 64
                    // bytes and closed, and the piece's bytes are requested again for a new block.
                    // For example, with 60 bytes used and a piece of 8, 4 zeros are added and the
                    // piece starts the next block.
                    if (newData.Count + dataToAdd.Count > 64)
                    {
                        while (newData.Count < 64)
                        {
                            newData.Add(0);
                        }
                        blocks.Add(new DpiConfigBlock((ushort)blocks.Count, newData));
                        newData.Clear();
                        dataToAdd = piece.GetDataForBlock(new DpiConfigId());
                    }
                    // A piece is never split across blocks, so any piece longer than 64 bytes
                    // fails the assembly.
                    if (dataToAdd.Count > 64)
                    {
                        return new ResponseMessage<DpiConfigBlockData>(
                            new ResultInfo(new ResultInfoErrorText(
                                Resources.BadConfigBlock_Header,
                                Resources.BadConfigBlock_Message)));
                    }
                    newData.AddRange(dataToAdd);
                    // Packed pieces come after any required or reset-to-defaults pieces already
                    // added to downloadPieces.
                    downloadPieces.Add(piece);
                    newDataId = piece.Location;
                }
            }

            // The last partial block is padded to 64 bytes; if no pieces were packed, no extra
            // block is added.
            if (newData.Count > 0)
            {
                while (newData.Count < 64)
                {
                    newData.Add(0);
                }
                blocks.Add(new DpiConfigBlock((ushort)blocks.Count, newData));
            }

            // Block numbers are ushort values, so a list of more than 65535 blocks is rejected.
            if (blocks.Count > 65535)
            {
                return new ResponseMessage<DpiConfigBlockData>(
                    new ResultInfo(new ResultInfoErrorText(
                        Resources.TooMuchInformation,
                        Resources.TooManyBlocks_Message)));
            }

            #region handle header blocks
            ResponseMessage<DpiConfigBlock> responseMessage;

            if (data.HeaderBlockOne.IsNotNull())
            {
                // Header block one is built after all data blocks, so blocks.Count here is the
                // final total, both header slots included.
                DpiConfigHeaderBlockOne headerBlockOne = new DpiConfigHeaderBlockOne((ushort)blocks.Count,
                                                                                    data.HeaderBlockOne.DeviceId,
                                                                                    data.HeaderBlockOne.SeriesNumber,
                                                                                    data.HeaderBlockOne.CharSetCode,
                                                                                    data.HeaderBlockOne.RatingCode,
                                                                                    data.HeaderBlockOne.CustomFirmwareUuid,
                                                                                    data.HeaderBlockOne.Name);
                responseMessage = headerBlockOne.TryAssemble(0);
                if (!responseMessage.ResultInfo.IsSuccess)
                {
                    return new ResponseMessage<DpiConfigBlockData>(
                        responseMessage);
                }
                blocks[0] = responseMessage.ResponseData;
            }

            if (data.HeaderBlockTwo.IsNotNull())
            {
                // Header block two is assembled for position 1, the slot reserved for it.
                responseMessage = data.HeaderBlockTwo.TryAssemble(1);
                if (!responseMessage.ResultInfo.IsSuccess)
                {
                    return new ResponseMessage<DpiConfigBlockData>(
                        responseMessage);
                }
                blocks[1] = responseMessage.ResponseData;
            }
            #endregion

            // Block 0 or 1 is null in the result if its header data was not supplied.
            return new ResponseMessage<DpiConfigBlockData>(new DpiConfigBlockData(blocks), DateTime.UtcNow);
        }

        /// <summary>
        /// Returns a list of 64 zero bytes, the size of one block.
        /// </summary>
        private static List<byte> GetNewBlock()
        {
            List<byte> newBlock = new List<byte>();
            for (int i = 0; i < 64; i++)
            {
                newBlock.Add(0);
            }
            return newBlock;
        }

        /// <summary>
        /// Compares by Location only and ignores the index, so pieces at the same location compare
        /// as equal.
        /// </summary>
        private static int ComparePiecesPair(ValuePair<DpiConfigDataPiece, int> first, ValuePair<DpiConfigDataPiece, int> second)
        {
            return first.Value1.Location.CompareTo(second.Value1.Location);
        }
    }

    /// <summary>
    /// Holds the inputs for TryAssembleBlockData.
    /// </summary>
    public class DpiConfigAssembleBlockData
    {
        /// <summary>
        /// Used only when RequiredData is null.
        /// </summary>
        public bool AddResetToDefaults { get; set; }

        /// <summary>
        /// all of the pieces of data to use
        /// </summary>
        public IEnumerable<DpiConfigDataPiece> DataPieces { get; set; }

        /// <summary>
        /// Data that will not be changed
        /// </summary>
        public System.Collections.Generic.IList<DpiConfigDataPieceInBlock> RequiredData { get; set; }
        
        /// <summary>
        /// required for RequiredData to be set
        /// </summary>
        public DpiConfigBlockData RequiredBlocksWithHeaders { get; set; }

        public DpiConfigHeaderBlockOne HeaderBlockOne { get; set; }

        public DpiConfigHeaderBlockTwo HeaderBlockTwo { get; set; }

        /// <summary>
        /// Used only for error texts; -1 shows as "?".
        /// </summary>
        public int PortNumber { get; set; }

        public DpiConfigAssembleBlockData()
        {
            PortNumber = -1;
        }
    }
}

/*
 * Holds one parsed DPI configuration store, or a store that groups several of them, and classifies
 * it from its two header blocks and its child stores. The static TryParseDataBlocks overloads read
 * the header blocks of each store. They recurse into child stores when the second header marks
 * node-load data, keep the blocks each store covers and call UpdateLoadType to set LoadType. The
 * raw blocks are only decoded into data pieces when the public TryParseConfigDataBlocks runs
 * afterwards. It fills m_configData in location order, which the BinarySearch lookups depend on.
 * GetAsVirtualFormat and FixHost return altered copies with a rebuilt second header.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using BRIROTO.BasicObjects;
using BRIROTO.Comm;
using BRIROTO.Comm.Message;
using BRIROTO.DataModel;
using ElnoVan;
using System.Collections.ObjectModel;
using BRIROTO.StdDrive.DPI.Properties;

namespace BRIROTO.StdDrive.DPI.Config
{
   public class DpiConfigParsedData
   {
      /// <summary>
      /// Read-only view over m_subDataStores, created once in the private constructor, so entries
      /// added to that list later show through SubDataStores without rebuilding the view.
      /// </summary>
      private ReadOnlyCollection<DpiConfigParsedData> m_roSubDataStores;
      /// <summary>
      /// The blocks this store was parsed from, starting with its two header blocks; the
      /// config-data parse and TryGetConfigDataPlacement decode from index 2 onward.
      /// </summary>
      private DpiConfigBlockData m_allBlocks;
   
      #region Properties
      public DpiConfigHeaderBlockOne HeaderBlock1 { get; private set; }
      public DpiConfigHeaderBlockTwo HeaderBlock2 { get; private set; }
      public DateTime UtcTimeStamp { get; private set; }
      /// <summary>
      /// Computed by UpdateLoadType after construction or parsing; GetAsVirtualFormat sets
      /// VirtualData directly and FixHost carries the source's value over.
      /// </summary>
      public DpiConfigLoadType LoadType { get; private set; }
      public bool HasConfigData { get; private set; }
      public ReadOnlyCollection<DpiConfigDataPiece> ConfigData { get; private set; }
      public ReadOnlyCollection<DpiConfigParsedData> SubDataStores
      {
         [DebuggerStepThrough]
         get { return m_roSubDataStores; }
      }
      #endregion

      #region Constructors
      private List<DpiConfigDataPiece> m_configData = new List<DpiConfigDataPiece>();
      private List<DpiConfigParsedData> m_subDataStores = new List<DpiConfigParsedData>();
      /// <summary>
      /// Every other constructor and factory goes through here first, so SubDataStores has a view
      /// over the private list from the start.
      /// </summary>
      private DpiConfigParsedData()
      {
         m_roSubDataStores = new ReadOnlyCollection<DpiConfigParsedData>(m_subDataStores);
      }

      /// <summary>
      /// The list contents are copied into this instance's own lists before classifying. For
      /// example, null headers, no config data and two children whose load types are RealData then
      /// VirtualData give DualPort.
      /// </summary>
      public DpiConfigParsedData(DpiConfigHeaderBlockOne headerBlock1, DpiConfigHeaderBlockTwo headerBlock2, IList<DpiConfigParsedData> subDataStores, IList<DpiConfigDataPiece> configData, DateTime utcTimeStamp) : this()
      {
         HeaderBlock1 = headerBlock1;
         HeaderBlock2 = headerBlock2;
         m_subDataStores.AddRange(subDataStores);
         m_configData.AddRange(configData);
         UtcTimeStamp = utcTimeStamp;
         HasConfigData = (configData.Count > 0);
         ConfigData = new ReadOnlyCollection<DpiConfigDataPiece>(m_configData);
         UpdateLoadType();
      }
      
      /// <summary>
      /// Returns a copy whose second header is rebuilt with source type VirtualData and every other
      /// header field kept. LoadType is forced to VirtualData instead of being recomputed. The copy
      /// shares m_allBlocks and the same child store objects with this instance.
      /// </summary>
      [EditorBrowsable(EditorBrowsableState.Never)]
      internal DpiConfigParsedData GetAsVirtualFormat()
      {
         var ret = new DpiConfigParsedData();
         ret.HeaderBlock1 = HeaderBlock1;

         ret.HeaderBlock2 = new DpiConfigHeaderBlockTwo(HeaderBlock2.FamilyText, DpiConfigSourceType.VirtualData,
                                                        HeaderBlock2.SourcePortNumber, HeaderBlock2.SourceConfigInstance,
                                                        HeaderBlock2.HostId, HeaderBlock2.HostSeriesNumber, HeaderBlock2.ConfigText);
         if(ConfigData.IsNotNull())
         {
            ret.ConfigData = new ReadOnlyCollection<DpiConfigDataPiece>(ret.m_configData);
         }

         ret.HasConfigData = HasConfigData;
         ret.LoadType = DpiConfigLoadType.VirtualData;
         ret.m_allBlocks = m_allBlocks;
         ret.m_subDataStores.AddRange(this.m_subDataStores);
         ret.UtcTimeStamp = UtcTimeStamp;
         return ret;
      }

      /// <summary>
      /// Returns a copy whose second header carries the given host id, with the source type and the
      /// other header fields unchanged. LoadType is taken over as is, so it is not re-derived from
      /// the new header.
      /// </summary>
      internal DpiConfigParsedData FixHost(DpiId hostId)
      {
         var ret = new DpiConfigParsedData();
         ret.HeaderBlock1 = HeaderBlock1;

         ret.HeaderBlock2 = new DpiConfigHeaderBlockTwo(HeaderBlock2.FamilyText, HeaderBlock2.SourceType,
                                                        HeaderBlock2.SourcePortNumber, HeaderBlock2.SourceConfigInstance,
                                                        hostId, HeaderBlock2.HostSeriesNumber, HeaderBlock2.ConfigText);
         if (ConfigData.IsNotNull())
         {
            ret.ConfigData = new ReadOnlyCollection<DpiConfigDataPiece>(ret.m_configData);
         }

         ret.HasConfigData = HasConfigData;
         ret.LoadType = LoadType;
         ret.m_allBlocks = m_allBlocks;
         ret.m_subDataStores.AddRange(this.m_subDataStores);
         ret.UtcTimeStamp = UtcTimeStamp;
         return ret;
      }

      /// <summary>
      /// Only single real or virtual stores have an id. A virtual store's id pairs the device id
      /// from the first header with the host id from the second one in a DpiSiId; a real store
      /// returns the device id alone.
      /// </summary>
      public ResponseMessage<DpiId> GetId()
      {
         if (LoadType != DpiConfigLoadType.RealData &&
             LoadType != DpiConfigLoadType.VirtualData)
         {
            return new ResponseMessage<DpiId>(new ResultInfo(
               new ResultInfoErrorText(string.Empty, Resources.IncorrectConfigType_Message)));
         }

         if(LoadType == DpiConfigLoadType.VirtualData)
         {
            return new ResponseMessage<DpiId>(new DpiSiId(HeaderBlock1.DeviceId, HeaderBlock2.HostId), DateTime.UtcNow);
         } else
         {
            return new ResponseMessage<DpiId>(HeaderBlock1.DeviceId, DateTime.UtcNow);
         }
      }

      /// <summary>
      /// Only node-load stores have ports. The first child whose port number and instance match is
      /// returned, provided its source type also fits the requested kind of port. If no child
      /// matches, the result is an error naming the port.
      /// </summary>
      public ResponseMessage<DpiConfigParsedData> GetPortInstance(byte port, bool virtualPort, ushort instance)
      {
         if (LoadType != DpiConfigLoadType.NodeAllInstances &&
             LoadType != DpiConfigLoadType.NodeLoad)
         {
            return new ResponseMessage<DpiConfigParsedData>(new ResultInfo(
               new ResultInfoErrorText(string.Empty, Resources.IncorrectConfigType_Message)));
         }

         // A plain NodeLoad store has only one instance per port. For example, asking it for
         // instance 2 fails here, while a NodeAllInstances store goes on to search its children.
         if (instance != 1 && LoadType != DpiConfigLoadType.NodeAllInstances)
         {
            return new ResponseMessage<DpiConfigParsedData>(new ResultInfo(
               new ResultInfoErrorText(string.Empty, Resources.IncorrectConfigType_Message)));
         }

         foreach (var pair in SubDataStores)
         {
            if (pair.HeaderBlock2.SourcePortNumber == port && pair.HeaderBlock2.SourceConfigInstance == instance)
            {
               // A source type of 0 counts as real data here, just as it does in UpdateLoadType.
               if (virtualPort && (pair.HeaderBlock2.SourceType == DpiConfigSourceType.VirtualData))
               {
                  return new ResponseMessage<DpiConfigParsedData>(pair, DateTime.UtcNow);
               } else if((!virtualPort) && ((pair.HeaderBlock2.SourceType == 0) || 
                                            (pair.HeaderBlock2.SourceType == DpiConfigSourceType.RealData)))
               {
                  return new ResponseMessage<DpiConfigParsedData>(pair, DateTime.UtcNow);
               }
            }
         }

         return new ResponseMessage<DpiConfigParsedData>(new ResultInfo(
            new ResultInfoErrorText(string.Empty, string.Format(Resources.NoPort_Message, port))));
      }
      #endregion

      /// <summary>
      /// The checks run in order and the first match wins; anything else ends as Unknown. DualPort
      /// needs null headers, no config data and exactly two children, RealData first and
      /// VirtualData second. A store with headers and no children is RealData or VirtualData by its
      /// source type. A store with headers, children, no config data and node-load source type is
      /// NodeLoad or NodeAllInstances.
      /// </summary>
      private void UpdateLoadType()
      {
         if(HeaderBlock1.IsNull() && HeaderBlock2.IsNull() && 
            SubDataStores.Count == 2 && !HasConfigData &&
            SubDataStores[0].LoadType == DpiConfigLoadType.RealData &&
            SubDataStores[1].LoadType == DpiConfigLoadType.VirtualData)
         {
            LoadType = DpiConfigLoadType.DualPort;
            return;
         }

         if (HeaderBlock1.IsNotNull() && HeaderBlock2.IsNotNull() && SubDataStores.Count == 0)
         {
            // A virtual store without a host id drops through to Unknown.
            if(HeaderBlock2.SourceType == 0 || HeaderBlock2.SourceType == DpiConfigSourceType.RealData)
            {
               LoadType = DpiConfigLoadType.RealData;
               return;
            } else if(HeaderBlock2.SourceType == DpiConfigSourceType.VirtualData && HeaderBlock2.HostId != null)
            {
               LoadType = DpiConfigLoadType.VirtualData;
               return;
            }
            LoadType = DpiConfigLoadType.Unknown;
            return;
         }

         if (HeaderBlock1.IsNotNull() && HeaderBlock2.IsNotNull() && SubDataStores.Count > 0 && !HasConfigData &&
             HeaderBlock2.SourceType == DpiConfigSourceType.NodeLoadData)
         {
            bool isPossibleNodeLoad = true;
            bool isAllInstances = true;
            var instances = new Dictionary<PortInst, HashSet<int>>();

            // NodeLoad needs every child to be RealData or VirtualData, with each port and kind
            // pair appearing once. NodeAllInstances also accepts NodeLoad children and repeated
            // port keys, as long as their instance numbers differ. Any other child type ends the
            // loop with Unknown.
            foreach (var pair in SubDataStores)
            {
               if (pair.LoadType != DpiConfigLoadType.RealData && pair.LoadType != DpiConfigLoadType.VirtualData)
               {
                  isPossibleNodeLoad = false;
                  if (pair.LoadType != DpiConfigLoadType.NodeLoad)
                  {
                     isAllInstances = false;
                     break;
                  }
               }
               var hashThis = new PortInst()
               {
                  Number = pair.HeaderBlock2.SourcePortNumber,
                  IsVirtual = (pair.HeaderBlock2.SourceType == DpiConfigSourceType.VirtualData)
               };
               // Example: two real children on port 3 with instances 1 and 2 give
               // NodeAllInstances. Two real children on port 3 that both have instance 1 fail the
               // HashSet add and give Unknown.
               if (instances.ContainsKey(hashThis))
               {
                  isPossibleNodeLoad = false;
                  if (instances[hashThis].Add(pair.HeaderBlock2.SourceConfigInstance) == false)
                  {
                     isAllInstances = false;
                     break;
                  }
                  continue;
               } else
               {
                  instances.Add(hashThis, new HashSet<int>());
                  instances[hashThis].Add(pair.HeaderBlock2.SourceConfigInstance);
               }
            }
            if(isPossibleNodeLoad)
            {
               LoadType = DpiConfigLoadType.NodeLoad;
               return;
            } else if(isAllInstances)
            {
               LoadType = DpiConfigLoadType.NodeAllInstances;
               return;
            }

            LoadType = DpiConfigLoadType.Unknown;
            return;
         }
         LoadType = DpiConfigLoadType.Unknown;
      }

      /// <summary>
      /// Builds a store from messages alone, keeping their order. It has no headers, no children
      /// and no raw blocks, and LoadType is not computed here.
      /// </summary>
      public static DpiConfigParsedData Create(IEnumerable<DpiMessage> messages)
      {
         var ret = new DpiConfigParsedData();

         foreach (var message in messages)
         {
           ret.m_configData.Add(new DpiConfigDataPiece(message));
         }

         ret.HasConfigData = (ret.m_configData.Count > 0);
         ret.ConfigData = new ReadOnlyCollection<DpiConfigDataPiece>(ret.m_configData);

         return ret;
      }

      /// <summary>
      /// Parses one store starting at startBlock. For a node-load store it also parses its
      /// children, and it moves startBlock past the store by the count in its first header.
      /// HasConfigData stays false, which the node-load and DualPort checks in UpdateLoadType need.
      /// </summary>
      private static ResponseMessage<DpiConfigParsedData> TryParseDataBlocks(DpiConfigBlockData allBlocks, ref int startBlock, int numberOfBlocks, bool isPartialRead)
      {
         // A store needs at least its two header blocks, all within the block list.
         if (numberOfBlocks < 2 || startBlock < 0 || startBlock + numberOfBlocks > allBlocks.Blocks.Count)
         {
            return new ResponseMessage<DpiConfigParsedData>(new ResultInfo(
              new ResultInfoErrorText(Resources.NotEnoughData, Resources.TooFewConfigBlocks_Message)));
         }

         ResponseMessage<DpiConfigHeaderBlockOne> headerOne = DpiConfigHeaderBlockOne.TryParse(allBlocks.Blocks[startBlock]);

         if (!headerOne.ResultInfo.IsSuccess)
         {
            return new ResponseMessage<DpiConfigParsedData>(headerOne.ResultInfo);
         }
         //If the first block doesn't have enough blocks to hold the stated amount of blocks, this doesn't
         //  look like valid  data...
         if (headerOne.ResponseData.NumberOfBlocks < 2 ||
             (!isPartialRead && (headerOne.ResponseData.NumberOfBlocks > numberOfBlocks)))
         {
            return new ResponseMessage<DpiConfigParsedData>(new ResultInfo(
               new ResultInfoErrorText(Resources.BadConfigBlock_Header, Resources.BadConfigBlock_Message)));
         }

         ResponseMessage<DpiConfigHeaderBlockTwo> headerTwo = DpiConfigHeaderBlockTwo.TryParse(allBlocks.Blocks[startBlock + 1]);

         if (!headerTwo.ResultInfo.IsSuccess)
         {
            return new ResponseMessage<DpiConfigParsedData>(headerTwo.ResultInfo);
         }

         DpiConfigParsedData ret = new DpiConfigParsedData();
         ret.HeaderBlock1 = headerOne.ResponseData;
         ret.HeaderBlock2 = headerTwo.ResponseData;
         ret.UtcTimeStamp = DateTime.UtcNow;

         // The header's own block count limits the store. On a partial read the caller's count
         // is used if the header asks for more.
         numberOfBlocks = Math.Min(numberOfBlocks, ret.HeaderBlock1.NumberOfBlocks);

         // Each child is parsed from the blocks left before this store's end, and blockNumber is
         // moved on by ref after each one. Children are parsed as complete reads, so a child's
         // header may not claim more blocks than remain. The first child that fails aborts the
         // whole parse.
         if ((headerTwo.ResponseData.SourceType == DpiConfigSourceType.NodeLoadData))
         {
            // Start reading the sub datastores...
            int blockNumber = startBlock + 2;
            List<DpiConfigParsedData> dataStores = new List<DpiConfigParsedData>();
            while (blockNumber < (startBlock + numberOfBlocks))
            {
               ResponseMessage<DpiConfigParsedData> subData = TryParseDataBlocks(allBlocks, ref blockNumber, numberOfBlocks - blockNumber + startBlock, false);

               if (!subData.ResultInfo.IsSuccess)
               {
                  return subData;
               }
               dataStores.Add(subData.ResponseData);
            }
            ret.m_subDataStores.AddRange(dataStores);
            ret.ConfigData = new ReadOnlyCollection<DpiConfigDataPiece>(ret.m_configData);
         }

         // The copied range includes the header blocks and, for a node-load store, the children's
         // blocks as well.
         List<DpiConfigBlock> partData = new List<DpiConfigBlock>();

         for (int count2 = startBlock; count2 < (startBlock + numberOfBlocks); ++count2)
         {
            partData.Add(allBlocks.Blocks[count2]);
         }

         ret.m_allBlocks = new DpiConfigBlockData(partData);
         ret.UpdateLoadType();

         // Advances by the header's count, not by the reduced count. Example: start 0, caller
         // count 10 and a header count of 6 copy blocks 0 to 5 and leave startBlock at 6. On a
         // partial read where the header asks for more blocks than are given, this moves past the
         // caller's range and so ends the caller's loop.
         startBlock += headerOne.ResponseData.NumberOfBlocks;
         return new ResponseMessage<DpiConfigParsedData>(ret, DateTime.UtcNow);
      }

      /// <summary>
      /// Parses consecutive stores until the given range is used up; the do-while runs at least
      /// once, so an empty range fails in the first call. Each call gets the blocks that remain in
      /// the range.
      /// </summary>
      public static ResponseMessage<DpiConfigParsedData> TryParseDataBlocks(DpiConfigBlockData allBlocks, int startBlock, int numberOfBlocks, bool isPartialRead)
      {
         int startB = startBlock;
         
         List<DpiConfigParsedData> storeList = new List<DpiConfigParsedData>();
         
         ResponseMessage<DpiConfigParsedData> parsed;

         

         do
         {
            parsed = TryParseDataBlocks(allBlocks, ref startB, numberOfBlocks - startB + startBlock, isPartialRead);
            
            if (!parsed.ResultInfo.IsSuccess)
            {
               return parsed;
            }

            storeList.Add(parsed.ResponseData);
                        
         } while (startB < (startBlock + numberOfBlocks));

         // A single store is returned as is, without a wrapper.
         if(storeList.Count == 1)
         {
            return new ResponseMessage<DpiConfigParsedData>(storeList[0], DateTime.UtcNow);
         }

         // The wrapper has no headers and keeps the whole block range, so UpdateLoadType can only
         // give DualPort, for a real store followed by a virtual one, or Unknown.
         DpiConfigParsedData ret = new DpiConfigParsedData();

         ret.HeaderBlock1 = null;
         ret.HeaderBlock2 = null;
         ret.m_allBlocks = allBlocks;
         ret.m_subDataStores.AddRange(storeList);
         ret.ConfigData = new ReadOnlyCollection<DpiConfigDataPiece>(ret.m_configData);

         ret.UpdateLoadType();

         return new ResponseMessage<DpiConfigParsedData>(ret, DateTime.UtcNow);
      }

      /// <summary>
      /// Byte-level state machine over the data blocks, whose state carries from one block to the
      /// next. An entry is a class byte (0 ends the block), a 2-byte instance read by BitConverter,
      /// an attribute byte, then runs of a length byte and that many data bytes until a length of
      /// 0. Each run reports one piece, with the instance rising by one per run.
      /// </summary>
      private static ResultInfo TryParseConfigDataBlocks(IList<DpiConfigBlock> blocks, int startBlock, int numberOfBlocks, Action<DpiConfigId, int, DpiConfigBlock, List<byte>> dataFound)
      {
         DpiConfigBlock block = null;
         List<byte> block2CreateDataPieces = new List<byte>();

         DataBlockSection state = DataBlockSection.Class;
         byte cClass = 0x00;
         byte att = 0x00;
         byte lenOfData = 0x00;
         int instance = -1;

         bool inFencedOperation = false;

         // From here numberOfBlocks holds the end index, not a count.
         numberOfBlocks = numberOfBlocks + startBlock;

         for (int blockNum = startBlock; blockNum < (numberOfBlocks); ++blockNum)
         {
            block = blocks[blockNum];
            byte[] newData = block.Data.ToArray();
            bool endOfBlock = false;
            int i = 0;
            while (!endOfBlock && i < newData.Length)
            {
               switch (state)
               {

                  case DataBlockSection.Class:
                     cClass = newData[i];
                     if (cClass == 0x00)
                     {
                        endOfBlock = true;
                        break;
                     }
                     ++i;
                     state = DataBlockSection.Instance;
                     break;
                  case DataBlockSection.Instance:
                     // If the 2 instance bytes do not both fit in this block, the state stays at
                     // Instance, and the check after the block rejects that split.
                     if ((i + 1) >= (newData.Length))
                     {
                        endOfBlock = true;
                     } else
                     {
                        // The decrement is undone by the increment at each nonzero length.
                        // Example: instance bytes giving 5, then lengths 2, 1 and 0, report pieces
                        // for instances 5 and 6, then go back to reading a class byte.
                        instance = BitConverter.ToUInt16(newData, i); instance--;
                        i = i + 2;
                        state = DataBlockSection.Attribute;
                     }
                     break;
                  case DataBlockSection.Attribute:
                     att = newData[i];
                     ++i;
                     state = DataBlockSection.SizeOfData;
                     break;
                  case DataBlockSection.SizeOfData:
                     lenOfData = newData[i];
                     if (lenOfData == 0x00)
                     {
                        ++i;
                        state = DataBlockSection.Class;
                     } else
                     {
                        instance++;
                        ++i;
                        state = DataBlockSection.Data;
                     }
                     break;
                  case DataBlockSection.Data:
                     // Data running past the block end leaves the state at Data, which the check
                     // after the block treats as an entry split across blocks.
                     if ((i + lenOfData) > newData.Length)
                     {
                        endOfBlock = true;
                     } else
                     {
                        // One list object is cleared and refilled for every piece, so a callback
                        // must not keep the list itself for later use.
                        block2CreateDataPieces.Clear();
                        for (int jj2 = 0; jj2 < lenOfData; ++jj2)
                        {
                           block2CreateDataPieces.Add(newData[i + jj2]);
                        }
                        i += lenOfData;

                        // The class, instance and attribute values tested here switch the fenced
                        // flag on and off, and it is read only when a block ends mid-entry.
                        if (cClass == 0x1E && instance == 0)
                        {
                           if (att == 0xFE)
                           {
                              inFencedOperation = true;
                           } else if (att == 0xFF)
                           {
                              inFencedOperation = false;
                           }
                        }

                        // The offset passed is where this piece's data starts within the block.
                        dataFound.Invoke(new DpiConfigId(cClass, (ushort)instance, att), i - lenOfData, block, block2CreateDataPieces);

                        state = DataBlockSection.SizeOfData;
                     }
                     break;
                  default:
                     return new ResultInfo(
                        new ResultInfoErrorText(Resources.BadConfigBlock_Header, Resources.BadConfigBlock_Message));

               } //end switch (state)

            } //end while (!endOfBlock && i < newData.Length)

            // A block may end between runs (SizeOfData) or before a class byte. Ending anywhere
            // else is an error, except in the last block while fenced, which only logs a warning.
            if (state == DataBlockSection.SizeOfData)
            {
               state = DataBlockSection.Class;
            } else if (state != DataBlockSection.Class)
            {
               //special case:  If we are in a fenced operation, then The Fence End marker is called for.  Two ENIP messages can
               //  sometimes combine in the device to create a single package, discarding the end of the first ENIP message.
               // While this is not valid Configuration Data, it is valid actual Device Data, so just keep it as is.
               if (inFencedOperation && (blockNum == numberOfBlocks - 1))
               {
                  DpiConfigClass.logger.Warn("Fenced data (probably DeviceLogix) did not end with a fence-end!");
               } else
               {
                  return new ResultInfo(
                     new ResultInfoErrorText(Resources.BadConfigBlock_Header, Resources.BadConfigBlock_Message));
               }
            }
         }

         return ResultInfo.GetSuccessResult();
      }

      /// <summary>
      /// The probe piece carries only the id, and the location comparer locates it.
      /// </summary>
      public bool Contains(DpiConfigId configId)
      {
         // Binary search assumes m_configData is sorted by location under
         // DpiConfigPartLocationComparer; the list is sorted that way when the blocks are parsed.
         int num = m_configData.BinarySearch(new DpiConfigDataPiece(configId, new List<byte>(), string.Empty, string.Empty), new DpiConfigPartLocationComparer());
         return (num >= 0);
      }

      public bool TryGetDataPiece(DpiConfigId configId, out DpiConfigDataPiece dataPiece)
      {
         dataPiece = null;
         int num = m_configData.BinarySearch(new DpiConfigDataPiece(configId, new List<byte>(), string.Empty, string.Empty), new DpiConfigPartLocationComparer());
         if (num >= 0)
         {
            dataPiece = m_configData[num];
            return true;
         }
         return false;
      }

      public List<DpiConfigDataPiece> GetAllDataPieces(DpiConfigId configId)
      {
         List<DpiConfigDataPiece> ret = new List<DpiConfigDataPiece>();
         int i = m_configData.BinarySearch(new DpiConfigDataPiece(configId, new List<byte>(), string.Empty, string.Empty), new DpiConfigPartLocationComparer());
         if (i < 0) return ret;

         // BinarySearch can land on any one of several pieces with the same id, so the search
         // first walks back to the earliest one before collecting.
         while (i > 0 && m_configData[i - 1].Location.Equals(configId))
         {
            --i;
         }

         while (i < m_configData.Count && m_configData[i].Location.Equals(configId))
         {
            ret.Add(m_configData[i]);
            ++i;
         }

         return ret;
      }

      public List<DpiConfigDataPiece> GetAllNormalData(byte classNumber)
      {
         // The probe is (class, 0, 0). When it is not found, ~i is the insertion point, and pieces
         // are collected from there until the class number changes.
         int i = m_configData.BinarySearch(new DpiConfigDataPiece(new DpiConfigId(classNumber, 0, 0), new List<byte>(), string.Empty, string.Empty), new DpiConfigPartLocationComparer());

         if (i < 0)
         {
            i = ~i;
         }

         List<DpiConfigDataPiece> ret = new List<DpiConfigDataPiece>();
         for (; i < m_configData.Count; ++i)
         {
            if (m_configData[i].Location.ClassNumber != classNumber)
            {
               break;
            }
            ret.Add(m_configData[i]);
         }
         return ret;
      }

      /// <summary>
      /// A store with children delegates to each child and stops at the first failure, so children
      /// parsed before that failure keep their results.
      /// </summary>
      public ResultInfo TryParseConfigDataBlocks()
      {
         ResultInfo ret = ResultInfo.GetSuccessResult();

         if(SubDataStores.Count > 0)
         {
            foreach(var store in m_subDataStores)
            {
               ret = store.TryParseConfigDataBlocks();
               if(!ret.IsSuccess)
               {
                  return ret;
               }
            }
         } else
         {
            List<DpiConfigDataPiece> pieces = new List<DpiConfigDataPiece>();

            // Starts at block 2 so that the two header blocks are not decoded as data.
            ret = TryParseConfigDataBlocks(m_allBlocks.Blocks, 2, m_allBlocks.Blocks.Count - 2,
                   (id, startIndex, block, data) =>
                   {
                      pieces.Add(new DpiConfigDataPiece(id, data, string.Empty, string.Empty));
                   });

            if (!ret.IsSuccess)
            {
               return ret;
            }

            // The pieces replace m_configData only after the whole parse has succeeded. They are
            // ordered by the same comparer that the BinarySearch lookups use.
            m_configData.Clear();
            m_configData.AddRange(pieces.OrderBy(p => p, new DpiConfigPartLocationComparer()));
            ConfigData = new ReadOnlyCollection<DpiConfigDataPiece>(m_configData);
         }
         return ret;
      } 

      /// <summary>
      /// Runs the same decoding over this store's own blocks but records each piece's block and
      /// offset. It leaves m_configData and ConfigData unchanged.
      /// </summary>
      public ResponseMessage<List<DpiConfigDataPieceInBlock>> TryGetConfigDataPlacement()
      {
         List<DpiConfigDataPieceInBlock> ret = new List<DpiConfigDataPieceInBlock>();

         var result = TryParseConfigDataBlocks(m_allBlocks.Blocks, 2, m_allBlocks.Blocks.Count - 2,
            (id, startIndex, block, data) =>
            {
               ret.Add(new DpiConfigDataPieceInBlock(id, data, block, startIndex));
            });

         if (!result.IsSuccess)
         {
            return new ResponseMessage<List<DpiConfigDataPieceInBlock>>(result);
         }

         return new ResponseMessage<List<DpiConfigDataPieceInBlock>>(ret, DateTime.UtcNow);
      }

      private enum DataBlockSection
      {
         Class,
         Instance,
         Attribute,
         SizeOfData,
         Data
      }

      /// <summary>
      /// Key for the port check in UpdateLoadType: a port number together with whether the port is
      /// virtual.
      /// </summary>
      private struct PortInst
      {
         public byte Number;
         public bool IsVirtual;

         public override bool Equals(object obj)
         {
            if (!(obj is PortInst))
            {
               return false;
            }
            var that = (PortInst)obj;
            return (Number == that.Number && IsVirtual == that.IsVirtual);
         }
         public override int GetHashCode()
         {
            // Virtual ports get negated hashes, so real port 3 hashes to 3 and virtual port 3 to
            // -3. Port 0 hashes to 0 in both cases, and Equals tells the two apart.
            int val = Number;
            if (IsVirtual)
            {
               val = -val;
            }
            return val;
         }
      }
   }

   public class DpiConfigPort
   {
      #region Properties
      public byte Port { get; private set; }
      public DpiId DpiId { get; private set; }
      public DpiConfigParsedData Real { get; private set; }
      public DpiConfigParsedData Virtual { get; private set; }
      #endregion

   }
}

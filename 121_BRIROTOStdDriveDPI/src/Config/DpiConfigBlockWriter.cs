/*
 * Writes the blocks of one configuration instance to the device through the translator held by the
 * instance's owner. For instances without the storage bit, blocks 0 and 1 are dropped and the
 * remaining blocks are rebuilt with their list index before sending. Any exception is returned as
 * an ExceptionResult.
 */
using System;
using System.Collections.Generic;
using BRIROTO.BasicObjects;
using BRIROTO.Comm;
using BRIROTO.DataModel;
using BRIROTO.Comm.Message;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.Config
{
  // Summary:
  //     Writes the blocks of a the specified instance.
  internal class DpiConfigBlockWriter
  {
     // Fields:
    private MessagePriority m_priority;
    private ProgressTask m_progressTask;
    private DpiConfigInstance m_owner;
    private DpiConfigBlockData m_dataToWrite;

     // Constructors:
    public DpiConfigBlockWriter(DpiConfigInstance owner, MessagePriority priority, ProgressTask progressTask,
                                DpiConfigBlockData blockData)
    {
      m_owner = owner;
      m_priority = priority;
      m_progressTask = progressTask;
      m_dataToWrite = blockData;
    }

     // Methods:
    public ResultInfo WriteBlocks()
    {
      ResultInfo retVal = ResultInfo.GetSuccessResult();
      try
      {
        IList<DpiConfigBlock> blocksToWrite = m_dataToWrite.Blocks;
        // Descriptor is tested as a bit field. Only instances without the StorageInstance bit are
        // trimmed.
        if (!EnumHelper.IsBitSetUInt32(m_owner.Descriptor, DpiConfigInstanceDescriptor.StorageInstance))
        {
          // Do not write blocks 0 or 1 for non-storage instances.
          if (blocksToWrite.Count <= 2)
            return ResultInfo.GetSuccessResult();

          // For example, five blocks give three new blocks built with indexes 2, 3 and 4.
          List<DpiConfigBlock> tmp = new List<DpiConfigBlock>();
          for (int i = 2; i < blocksToWrite.Count; i++)
            tmp.Add(new DpiConfigBlock(blocksToWrite[i], (UInt16)i));
          blocksToWrite = tmp;
        }

        // Only the ResultInfo is kept. A cancelled write or a failed block comes back here as a
        // non-success result.
        retVal = WriteBlocks(blocksToWrite, m_priority).ResultInfo;
      }
      catch (Exception ex)
      {
        retVal = new ExceptionResult(ex);
      }

      return retVal;
    }

    private ResponseMessage<IList<DpiConfigBlock>> WriteBlocks(IList<DpiConfigBlock> blocks, MessagePriority priority)
    {
      // The translator sends the blocks one at a time and waits for each reply, so this call
      // blocks until every block is written, one fails, or the progress task is cancelled.
      return m_owner.m_owner.Translator.WriteDataBlocks(m_owner.m_owner.Port.Number, m_owner.m_owner.IsVirtualDevice, m_owner.Instance,
                                                         blocks, m_progressTask, m_priority);
    }
  }
}

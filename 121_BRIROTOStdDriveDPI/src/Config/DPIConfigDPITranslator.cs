using System;
using System.Collections.Generic;
using System.Text;
using BRIROTO.Comm;
using BRIROTO.BasicObjects;
using BRIROTO.Comm.Message;
using System.IO;
using BRIROTO.DataModel;
using BRIROTO.DataModel.UseComm;
using ElnoVan;
using BRIROTO.StdDrive.DPI.Properties;

namespace BRIROTO.StdDrive.DPI.Config
{
  // Summary:
  //     A Translator class for DPI get and set configuration data.
  internal class DpiConfigDpiTranslator : DpiCommTranslator, IDpiConfigTranslator
  {
    // Summary:
    //     Helper class which handles reading data blocks
    private class DataBlocksReader : MultiMessage<DpiConfigBlock>
    {
      // ** members **
      private byte m_portNumber;
      /// <summary>
      /// These fields are set before the messages are built because the progress and interpret
      /// overrides read them while responses arrive.
      /// </summary>
      private bool m_isVirtual;
      private DpiConfigDpiTranslator m_owner;
      private int m_firstBlock;
      private ushort m_instance;

      /// <summary>
      /// A fresh reader is made per call, since the state fields hold one request at a time.
      /// </summary>
      public ResponseMessage<List<DpiConfigBlock>> ReadDataBlocks(DpiConfigDpiTranslator owner, byte portNumber, bool virtualPort,
        ushort instance, ushort firstBlock, int numberOfBlocks, ProgressTask progressTask, MessagePriority priority)
      {
        m_portNumber = portNumber;
        m_isVirtual = virtualPort;
        m_owner = owner;
        m_instance = instance;
        m_firstBlock = firstBlock;

        List<OnlineMessage> toRead = new List<OnlineMessage>();
        // Progress starts at zero before any message is sent, so the first label shows the first
        // block number.
        UpdateProgress(progressTask, 0, 0);
        // One message per block, numbered firstBlock up to firstBlock + numberOfBlocks - 1; 3
        // blocks from block 2 request 2, 3 and 4.
        for (int i = firstBlock; i < firstBlock + numberOfBlocks; i++)
          toRead.Add(owner.MessageReadDataBlock(portNumber, virtualPort, instance, (ushort)i, priority));

        return base.ReadData((CommConnection)owner.Connection, toRead, progressTask);
      }

      // ** overrides **
      protected override ResponseMessage<DpiConfigBlock> InterpretResponse(OnlineResponseMessage response,
        int messageSentIndex, out int listIndex)
      {
        // Responses map one to one onto send order, so the result list keeps the requested block
        // order.
        listIndex = messageSentIndex;
        // Block number checking is left to InterpretReadDataBlock, which compares against the
        // message user token.
        return m_owner.InterpretReadDataBlock(response, null);
      }

      protected override void UpdateProgress(ProgressTask progressTask, double percentDone, int messagesReceived)
      {
        // Instance 1 has its own label; other instances are shown as instance minus one, so
        // instance 3 appears as 2.
        if (m_instance == 1)
          progressTask.UpdateCompletion(percentDone, string.Format(Resources.ReadingConfigBlock1, messagesReceived +
            m_firstBlock));
        else
          progressTask.UpdateCompletion(percentDone, string.Format(Resources.ReadingConfigBlockX, m_instance - 1,
            messagesReceived + m_firstBlock));
      }
    }

    // Summary:
    //     A structure for holding the list of all of the online messages that make up a read
    //     instance and if the connection informaion so that we can use it on a callback.
    private class ReadWriteBlocksInfo
    {
      public List<OnlineMessage> AllMessages;
      public CommConnection CommConnection;

      // Summary:
      //     User clicked cancel
      public void DoCancel() { CommConnection.Cancel(AllMessages); }
    }

    // Summary:
    //     Clones this translator within the scope of a single method, for the purposes of
    //     doing multiple synchronous mesages.
    //
    // Returns:
    //     The cloned translator.
    protected override Translator CloneWithoutData()
    {
      // A clone carries no data or connection state, only a new translator.
      return new DpiConfigDpiTranslator();
    }
    // Summary:
    //     The asynchronous version of ReadNumberOfInstances.
    //
    // Parameters:
    //   portNumber:
    //     The port to read from.
    //
    //   virtualPort:
    //     Whether the port is virtual
    //
    //   userToken:
    //     User data to be passed through to the user callback.
    //
    //   priority:
    //     The priority of the message to send.
    //
    //   clientCallback:
    //     The callback to call when the operation has completed.
    public void ReadNumberOfInstances(byte portNumber, bool virtualPort, object userToken, MessagePriority priority, Response<ushort> clientCallback)
    {
      SendMessage(userToken, null, clientCallback, ReadNumberOfInstancesHandler, MessageReadNumberOfInstances(portNumber,
        virtualPort, priority));
    }

    private void ReadNumberOfInstancesHandler(OnlineResponseMessage response, object userToken, Response<ushort> clientCallback)
    {
      clientCallback(InterpretUInt16Read(response, userToken));
    }

    private DpiMessage MessageReadNumberOfInstances(byte portNumber, bool virtualPort, MessagePriority priority)
    {
      DpiMessage retVal = new DpiMessage();
      retVal.ServiceType = DpiService.GetAttributeSingle;
      retVal.Path = MessagePath(portNumber, virtualPort);
      // Class 0x1e with instance 0 addresses class-level attributes: 2 instance count, 3 class
      // descriptor, 4 order-dependant block count, 5 config command.
      retVal.ClassNumber = 0x1e;
      retVal.InstanceNumber = 0;
      retVal.AttributeNumber = 2;
      retVal.Priority = priority;

      return retVal;
    }

    // Summary:
    //     Reads the configuration descriptor from the specified port.
    //
    // Parameters:
    //   portNumber:
    //     The port to read from.
    //
    //   virtualPort:
    //     Whether to use virtual addressing for the specified port.
    //
    // Returns:
    //     The descriptor.
    public ResponseMessage<DpiConfigClassDescriptor> ReadClassDescriptor(byte portNumber, bool virtualPort)
    {
      OnlineResponseMessage responseMessage = SendSynchronous(MessageReadClassDescriptor(portNumber, virtualPort, MessagePriority.Normal));

      return InterpretReadClassDescriptor(responseMessage, null);
    }

    private ResponseMessage<DpiConfigClassDescriptor> InterpretReadClassDescriptor(OnlineResponseMessage response,
      object userToken)
    {
      int retDataIndex = 0;
      // Four bytes of response data are expected past the header before the descriptor is read.
      ResponseMessage<DpiConfigClassDescriptor> retVal = InterpretBaseDpi<DpiConfigClassDescriptor>(response, null, 4, ref retDataIndex);
      if (retVal.ResultInfo.IsSuccess)
        retVal.ResponseData = (DpiConfigClassDescriptor)BitConverter.ToUInt32(response.ResponseData, retDataIndex);

      return retVal;
    }

    private DpiMessage MessageReadClassDescriptor(byte portNumber, bool virtualPort, MessagePriority priority)
    {
      DpiMessage retVal = new DpiMessage();
      retVal.ServiceType = DpiService.GetAttributeSingle;
      retVal.Path = MessagePath(portNumber, virtualPort);
      retVal.ClassNumber = 0x1e;
      retVal.InstanceNumber = 0;
      retVal.AttributeNumber = 3;
      retVal.Priority = priority;

      return retVal;
    }

    // Summary:
    //     Gets the number of blocks in the certain instances which affect the collation order
    //     of the nodes blocks.
    //
    // Parameters:
    //   portNumber:
    //     The port to read from.
    //
    //   virtualPort:
    //     Whether to use virtual addressing for the specified port.
    //
    // Returns:
    //     The number.
    public ResponseMessage<UInt16> ReadNumOrderDependantBlocks(byte portNumber, bool virtualPort)
    {
      OnlineResponseMessage responseMessage = SendSynchronous(MessageReadNumOrderDependantBlocks(portNumber, virtualPort, MessagePriority.Normal));

      return InterpretUInt16Read(responseMessage, null);
    }

    private DpiMessage MessageReadNumOrderDependantBlocks(byte portNumber, bool virtualPort, MessagePriority priority)
    {
      DpiMessage retVal = new DpiMessage();
      retVal.ServiceType = DpiService.GetAttributeSingle;
      retVal.Path = MessagePath(portNumber, virtualPort);
      retVal.ClassNumber = 0x1e;
      retVal.InstanceNumber = 0;
      retVal.AttributeNumber = 4;
      retVal.Priority = priority;

      return retVal;
    }

    // Summary:
    //     The asynchronous version of ReadConfigCommand.
    //
    // Parameters:
    //   portNumber:
    //     The port number.
    //
    //   virtualPort:
    //     Whether the port is virtual.
    //
    //   userToken:
    //     User data which will be passed through to the callback method.
    //
    //   priority:
    //     The priority of the message to send.
    //
    //   clientCallback:
    //     The method to call when the operation has completed.
    public void ReadConfigCommand(byte portNumber, bool virtualPort, object userToken, MessagePriority priority,
      Response<DpiConfigCommands> clientCallback)
    {
      SendMessage(userToken, null, clientCallback, ReadConfigCommandHandler, MessageReadConfigCommand(portNumber,
        virtualPort, priority));
    }

    // Summary:
    //     The asynchronous version of WriteConfigCommand.
    //
    // Parameters:
    //   portNumber:
    //     The port number.
    //
    //   virtualPort:
    //     Whether the port is virtual.
    //
    //   data:
    //     The configuration command to write.
    //
    //   userToken:
    //     User data which will be passed through to the callback method.
    //
    //   priority:
    //     The priority of the message to send.
    //
    //   clientCallback:
    //     The method to call when the operation has completed.
    public void WriteConfigCommand(byte portNumber, bool virtualPort, DpiConfigCommands data, object userToken,
      MessagePriority priority, Response<DpiConfigCommands> clientCallback)
    {
      SendMessage(userToken, data, clientCallback, BasicWriteHandler, MessageWriteConfigCommand(portNumber, virtualPort,
        data, priority));
    }

    private void ReadConfigCommandHandler(OnlineResponseMessage response, object userToken,
      Response<DpiConfigCommands> clientCallback)
    {
      clientCallback(InterpretReadConfigCommand(response, userToken));
    }

    private ResponseMessage<DpiConfigCommands> InterpretReadConfigCommand(OnlineResponseMessage response, object userToken)
    {
      int retDataIndex = 0;
      ResponseMessage<DpiConfigCommands> retVal = InterpretBaseDpi<DpiConfigCommands>(response, userToken, 1, ref retDataIndex);
      if (retVal.ResultInfo.IsSuccess)
        retVal.ResponseData = (DpiConfigCommands)response.ResponseData[retDataIndex];

      return retVal;
    }

    private DpiMessage MessageReadConfigCommand(byte portNumber, bool virtualPort, MessagePriority priority)
    {
      DpiMessage retVal = new DpiMessage();
      retVal.ServiceType = DpiService.GetAttributeSingle;
      retVal.Path = MessagePath(portNumber, virtualPort);
      retVal.ClassNumber = 0x1e;
      retVal.InstanceNumber = 0;
      retVal.AttributeNumber = 5;
      retVal.Priority = priority;

      return retVal;
    }

    private DpiMessage MessageWriteConfigCommand(byte portNumber, bool virtualPort, DpiConfigCommands data, MessagePriority priority)
    {
      DpiMessage retVal = new DpiMessage();
      retVal.ServiceType = DpiService.SetAttributeSingle;
      retVal.Path = MessagePath(portNumber, virtualPort);
      retVal.ClassNumber = 0x1e;
      retVal.InstanceNumber = 0;
      retVal.AttributeNumber = 5;
      // Only the low byte of the command value is sent.
      retVal.ServiceData = new byte[] { (byte)data };
      retVal.Priority = priority;

      return retVal;
    }

    // Summary:
    //      The asynchronous version of ReadName.
    //
    // Parameters:
    //   portNumber:
    //     The port number.
    //
    //   virtualPort:
    //     Whether the port is virtual.
    //
    //   instance:
    //     The instance number to read the data from.
    //
    //   userToken:
    //     User data which will be passed through to the callback method.
    //
    //   priority:
    //     The priority of the message to send.
    //
    //   clientCallback:
    //     The method to call when the operation has completed.
    public void ReadName(byte portNumber, bool virtualPort, ushort instance, object userToken, MessagePriority priority, Response<string> clientCallback)
    {
      SendMessage(userToken, null, clientCallback, ReadNameHandler, MessageReadName(portNumber, virtualPort, instance, priority));
    }

    private void ReadNameHandler(OnlineResponseMessage response, object userToken, Response<string> clientCallback)
    {
      // Names are read as strings of 16 characters.
      clientCallback(InterpretStringRead(response, 16, userToken));
    }

    private DpiMessage MessageReadName(byte portNumber, bool virtualPort, ushort instance, MessagePriority priority)
    {
      DpiMessage retVal = new DpiMessage();
      retVal.ServiceType = DpiService.GetAttributeSingle;
      retVal.Path = MessagePath(portNumber, virtualPort);
      retVal.ClassNumber = 0x1e;
      // For a nonzero instance, attribute 1 is the name, 2 the descriptor, 3 the block count, 4
      // the error count and 5 one data block.
      retVal.InstanceNumber = instance;
      retVal.AttributeNumber = 1;
      retVal.Priority = priority;

      return retVal;
    }

    // Summary:
    //     Gets the configuration descriptor for the certain instances.
    //
    // Parameters:
    //   portNumber:
    //     The port to read from.
    //
    //   virtualPort:
    //     Whether to use virtual addressing for the specified port.
    //
    //   instance:
    //     The instance number to read the data from.
    //
    // Returns:
    //     The descriptor.
    public ResponseMessage<DpiConfigInstanceDescriptor> ReadConfigurationDescriptor(byte portNumber, bool virtualPort, ushort instance)
    {
      OnlineResponseMessage responseMessage = SendSynchronous(MessageReadConfigurationDescriptor(portNumber, virtualPort, instance,
        MessagePriority.Normal));

      return InterpretReadConfigurationDescriptor(responseMessage, null);
    }

    private ResponseMessage<DpiConfigInstanceDescriptor> InterpretReadConfigurationDescriptor(OnlineResponseMessage response,
      object userToken)
    {
      int retDataIndex = 0;
      ResponseMessage<DpiConfigInstanceDescriptor> retVal = InterpretBaseDpi<DpiConfigInstanceDescriptor>(response, null, 4, ref retDataIndex);
      if (retVal.ResultInfo.IsSuccess)
        retVal.ResponseData = (DpiConfigInstanceDescriptor)BitConverter.ToUInt32(response.ResponseData, retDataIndex);

      return retVal;
    }

    private DpiMessage MessageReadConfigurationDescriptor(byte portNumber, bool virtualPort, ushort instance, MessagePriority priority)
    {
      DpiMessage retVal = new DpiMessage();
      retVal.ServiceType = DpiService.GetAttributeSingle;
      retVal.Path = MessagePath(portNumber, virtualPort);
      retVal.ClassNumber = 0x1e;
      retVal.InstanceNumber = instance;
      retVal.AttributeNumber = 2;
      retVal.Priority = priority;

      return retVal;
    }

    // Summary:
    //     The asynchronous version of ReadNumberOfBlocks.
    //
    // Parameters:
    //   portNumber:
    //     The port number.
    //
    //   virtualPort:
    //     Whether the port is virtual.
    //
    //   instance:
    //     The instance number to read the data from.
    //
    //   userToken:
    //     User data which will be passed through to the callback method.
    //
    //   priority:
    //     The priority of the message to send.
    //
    //   clientCallback:
    //     The method to call when the operation has completed.
    public void ReadNumberOfBlocks(byte portNumber, bool virtualPort, ushort instance, object userToken, MessagePriority priority, Response<ushort> clientCallback)
    {
      SendMessage(userToken, null, clientCallback, ReadNumberOfBlocksHandler, MessageReadNumberOfBlocks(portNumber,
        virtualPort, instance, priority));
    }

    private void ReadNumberOfBlocksHandler(OnlineResponseMessage response, object userToken, Response<ushort> clientCallback)
    {
      clientCallback(InterpretUInt16Read(response, userToken));
    }

    private DpiMessage MessageReadNumberOfBlocks(byte portNumber, bool virtualPort, ushort instance, MessagePriority priority)
    {
      DpiMessage retVal = new DpiMessage();
      retVal.ServiceType = DpiService.GetAttributeSingle;
      retVal.Path = MessagePath(portNumber, virtualPort);
      retVal.ClassNumber = 0x1e;
      retVal.InstanceNumber = instance;
      retVal.AttributeNumber = 3;
      retVal.Priority = priority;

      return retVal;
    }

    // Summary:
    //     The asynchronous version of ReadErrorCount.
    //
    // Parameters:
    //   portNumber:
    //     The port number.
    //
    //   virtualPort:
    //     Whether the port is virtual.
    //
    //   instance:
    //     The instance number to read the data from.
    //
    //   userToken:
    //     User data which will be passed through to the callback method.
    //
    //   priority:
    //     The priority of the message to send.
    //
    //   clientCallback:
    //     The method to call when the operation has completed.
    public void ReadErrorCount(byte portNumber, bool virtualPort, ushort instance, object userToken, MessagePriority priority, Response<ushort> clientCallback)
    {
      SendMessage(userToken, null, clientCallback, ReadErrorCountHandler, MessageReadErrorCount(portNumber,
        virtualPort, instance, priority));
    }

    private void ReadErrorCountHandler(OnlineResponseMessage response, object userToken, Response<ushort> clientCallback)
    {
      clientCallback(InterpretUInt16Read(response, userToken));
    }

    private DpiMessage MessageReadErrorCount(byte portNumber, bool virtualPort, ushort instance, MessagePriority priority)
    {
      DpiMessage retVal = new DpiMessage();
      retVal.ServiceType = DpiService.GetAttributeSingle;
      retVal.Path = MessagePath(portNumber, virtualPort);
      retVal.ClassNumber = 0x1e;
      retVal.InstanceNumber = instance;
      retVal.AttributeNumber = 4;
      retVal.Priority = priority;

      return retVal;
    }

    // Summary:
    //     Attempts to read the specified blocks from the device.
    //
    // Parameters:
    //   portNumber:
    //     The port to read from.
    //
    //   virtualPort:
    //     Whether to use virtual addressing for the specified port.
    //
    //   instance:
    //     The instance number to read the data from.
    //
    //   firstBlock:
    //     The first block to read.
    //
    //   numberOfBlocks:
    //     The number of blocks to read.
    //
    //   priority:
    //     The priority of the messages to read the blocks.
    //
    //   progressTask:
    //     A progress task object for updating the progress, and listening for cancellation.
    //
    // Returns:
    //     The DpiConfigBlocks read from the device.
    public ResponseMessage<List<DpiConfigBlock>> ReadDataBlocks(byte portNumber, bool virtualPort, ushort instance, ushort firstBlock, ushort numberOfBlocks, MessagePriority priority, ProgressTask progressTask)
    {
      DataBlocksReader br = new DataBlocksReader();
      // Blocks are read with several messages handed to the multi-message reader, unlike writes,
      // which go one at a time.
      return br.ReadDataBlocks(this, portNumber, virtualPort, instance, firstBlock, numberOfBlocks, progressTask, priority);
    }

    // Summary:
    //     Attempts to write the specified blocks to the device.
    //
    // Parameters:
    //   portNumber:
    //     The port to write to.
    //
    //   virtualPort:
    //     Whether to use virtual addressing for the specified port.
    //
    //   instance:
    //     The instance number to write the data to.
    //
    //   data:
    //     The blocks to write.
    //
    //   progressTask:
    //     A progress task object for updating the progress, and listening for cancellation.
    //
    //   priority:
    //     The priority of the messages to read the blocks.
    //
    // Returns:
    //     The blocks actually written. An error will be returned if any blocks could not
    //     be written.
    public ResponseMessage<IList<DpiConfigBlock>> WriteDataBlocks(byte portNumber, bool virtualPort, ushort instance, IList<DpiConfigBlock> data, ProgressTask progressTask, MessagePriority priority)
    {
      // We write the blocks synchronously, to make cancelling more simple
      for (int i = 0; i < data.Count; i++)
      {
        // Progress is set before each send, so the fraction counts blocks already done; for 4
        // blocks it moves 0, 0.25, 0.5, 0.75, then 1 at the end.
        if (instance == 1)
          progressTask.UpdateCompletion(1.0 * i / data.Count, String.Format(Resources.WritingConfigBlock1, i));
        else
          progressTask.UpdateCompletion(1.0 * i / data.Count, String.Format(Resources.WritingConfigBlockX, instance - 1, i));

        OnlineResponseMessage rm = SendSynchronous(MessageWriteDataBlock(portNumber, virtualPort, instance, data[i], priority));
        // Cancellation is checked only after a block's write completes, so the block in flight is
        // still sent before the method returns canceled.
        if (progressTask.Cancel)
          return new ResponseMessage<IList<DpiConfigBlock>>(null, ResultInfo.GetCanceledResult(), data,
            rm.ReceiveTimeStamp);

        // The first failure stops the loop; later blocks are not attempted, and the header names
        // port, instance and failing block number.
        if (!rm.ResultInfo.IsSuccess)
        {
          rm.ResultInfo.ErrorMessage.Header = String.Format(Resources.CantWriteConfigBlock_Header, portNumber, instance,
            data[i].BlockNumber);
          // The failure result carries no block data, so callers cannot tell which blocks were
          // written from the return value.
          return new ResponseMessage<IList<DpiConfigBlock>>(rm.ResultInfo);
        }
      }

      progressTask.UpdateCompletion(1, String.Empty);
      // Success returns the input list unchanged, stamped with the current UTC time.
      return new ResponseMessage<IList<DpiConfigBlock>>(null, ResultInfo.GetSuccessResult(), data, DateTime.UtcNow);
    }

    #region ReadDataBlock

    private void ReadDataBlocksHandler(OnlineResponseMessage response, object userToken,
      Response<DpiConfigBlock> clientCallback)
    {
      clientCallback(InterpretReadDataBlock(response, userToken));
    }

    private ResponseMessage<DpiConfigBlock> InterpretReadDataBlock(OnlineResponseMessage response, object userToken)
    {
      int retDataIndex = 0;
      // A block response needs 66 bytes: a 2-byte block number followed by 64 data bytes.
      ResponseMessage<DpiConfigBlock> retVal = InterpretBaseDpi<DpiConfigBlock>(response, null, 2 + 64, ref retDataIndex);
      if (retVal.ResultInfo.IsSuccess)
      {
        byte[] blockData = new byte[64];
        // Data bytes start two past the index, skipping the block number.
        Buffer.BlockCopy(response.ResponseData, retDataIndex + 2, blockData, 0, 64);
        retVal.ResponseData = new DpiConfigBlock(BitConverter.ToUInt16(response.ResponseData, retDataIndex), blockData);
        // The block number that comes back must match the number stored in the message user token;
        // a mismatch turns success into an error result.
        if ((int)response.UserToken != retVal.ResponseData.BlockNumber)
          retVal.ResultInfo = new ResultInfo(new ResultInfoErrorText(Resources.BadCfgBlockNum_Header,
            String.Format(Resources.BadCfgBlockNum_Message, (int)response.UserToken, retVal.ResponseData.BlockNumber)));
      }

      return retVal;
    }

    private DpiMessage MessageReadDataBlock(byte portNumber, bool virtualPort, ushort instance, ushort block, MessagePriority priority)
    {
      DpiMessage retVal = new DpiMessage();
      retVal.ServiceType = DpiService.GetAttributeSingle;
      retVal.Path = MessagePath(portNumber, virtualPort);
      retVal.ClassNumber = 0x1e;
      retVal.InstanceNumber = instance;
      retVal.AttributeNumber = 5;
      // The requested block number goes in the service data as two bytes.
      retVal.ServiceData = BitConverter.GetBytes(block);
      retVal.Priority = priority;

      return retVal;
    }
    #endregion

    #region WriteDataBlock
    private DpiMessage MessageWriteDataBlock(byte portNumber, bool virtualPort, ushort instance, DpiConfigBlock data, MessagePriority priority)
    {
      DpiMessage retVal = new DpiMessage();
      retVal.ServiceType = DpiService.SetAttributeSingle;
      retVal.Path = MessagePath(portNumber, virtualPort);
      retVal.ClassNumber = 0x1e;
      retVal.InstanceNumber = instance;
      retVal.AttributeNumber = 5;
      // The block supplies its own write payload, which holds its block number along with its
      // data.
      retVal.ServiceData = data.GetBytesToWrite();
      retVal.Priority = priority;

      return retVal;
    }
    #endregion
  }
}

/*
 * Lists the low-level config reads and writes sent to a port, real or virtual. The class-level
 * values are the instance count, class descriptor, order dependent block count and config command.
 * The per-instance values are name, descriptor, block and error counts, and data blocks. Some
 * calls answer at once with a ResponseMessage, others later through a client callback that takes a
 * user token and priority.
 */
using System;
using System.Collections.Generic;
using BRIROTO.BasicObjects;
using BRIROTO.StdDrive.DPI.Parameters;

namespace BRIROTO.StdDrive.DPI.Config
{
    public interface IDpiConfigTranslator
    {
        void ReadNumberOfInstances(byte portNumber, bool virtualPort, Object userToken, MessagePriority priority, Response<UInt16> clientCallback);
        ResponseMessage<DpiConfigClassDescriptor> ReadClassDescriptor(byte portNumber, bool virtualPort);
        ResponseMessage<UInt16> ReadNumOrderDependantBlocks(byte portNumber, bool virtualPort);
        void ReadConfigCommand(byte portNumber, bool virtualPort, Object userToken, MessagePriority priority, Response<DpiConfigCommands> clientCallback);
        void WriteConfigCommand(byte portNumber, bool virtualPort, DpiConfigCommands data, Object userToken, MessagePriority priority, Response<DpiConfigCommands> clientCallback);
        void ReadName(byte portNumber, bool virtualPort, UInt16 instance, Object userToken, MessagePriority priority, Response<string> clientCallback);
        ResponseMessage<DpiConfigInstanceDescriptor> ReadConfigurationDescriptor(byte portNumber, bool virtualPort, UInt16 instance);
        void ReadNumberOfBlocks(byte portNumber, bool virtualPort, UInt16 instance, Object userToken, MessagePriority priority, Response<UInt16> clientCallback);
        void ReadErrorCount(byte portNumber, bool virtualPort, UInt16 instance, Object userToken, MessagePriority priority, Response<UInt16> clientCallback);
        /// <summary>
        /// Reads numberOfBlocks blocks from one instance, starting at firstBlock, and reports
        /// progress on the task.
        /// </summary>
        ResponseMessage<List<DpiConfigBlock>> ReadDataBlocks(byte portNumber, bool virtualPort, UInt16 instance, UInt16 firstBlock, UInt16 numberOfBlocks, MessagePriority priority, ProgressTask progressTask);
    
        /// <summary>
        /// Writes a list of blocks to one instance and answers with a list of blocks. Unlike
        /// ReadDataBlocks, it takes the progress task before the priority.
        /// </summary>
        ResponseMessage<IList<DpiConfigBlock>> WriteDataBlocks(byte portNumber, bool virtualPort, UInt16 instance, IList<DpiConfigBlock> data, ProgressTask progressTask, MessagePriority priority);
    }
}

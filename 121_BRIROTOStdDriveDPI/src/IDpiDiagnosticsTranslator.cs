/*
 * Diagnostic item translator built on the basic parameter translator, adding blocking reads and
 * writes of values. Most reads, including the Intnl ones, come in a blocking form that returns a
 * ResponseMessage and a form that takes a user token and a Response callback. Each call is
 * addressed by port number and virtual-port flag. The enum-text and read-all operations are
 * blocking only and take a ProgressTask.
 */
using System.Collections.Generic;
using BRIROTO.BasicObjects;
using BRIROTO.StdDrive.DPI.BasicParameters;
using BRIROTO.StdDrive.DPI.Diagnostics;

namespace BRIROTO.StdDrive.DPI
{
    public interface IDpiDiagnosticsTranslator : IDpiBasicParameterTranslator
    {
        ResponseMessage<ushort> ReadNumberOfInstances(byte portNumber, bool virtualPort, MessagePriority priority);
        void ReadNumberOfInstances(byte portNumber, bool virtualPort, object userToken, MessagePriority priority, Response<ushort> clientCallback);

        ResponseMessage<ushort> ReadEnumOffset(byte portNumber, bool virtualPort, MessagePriority priority);
        void ReadEnumOffset(byte portNumber, bool virtualPort, object userToken, MessagePriority priority, Response<ushort> clientCallback);

        ResponseMessage<DpiDiagnosticOnlineFull> ReadFullInfo(byte portNumber, bool virtualPort, ushort instance, MessagePriority priority);
        void ReadFullInfo(byte portNumber, bool virtualPort, ushort instance, object userToken, MessagePriority priority, Response<DpiDiagnosticOnlineFull> clientCallback);

        /// <summary>
        /// Differs from the inherited callback ReadValue: it takes a diagnostic descriptor instead
        /// of a parameter descriptor, and that descriptor comes before the instance.
        /// </summary>
        ResponseMessage<BasicParameters.DpiParameterData> ReadValue(byte portNumber, bool virtualPort, DpiDiagnosticDescriptor descriptor, ushort instance, MessagePriority priority);
        ResponseMessage<BasicParameters.DpiParameterData> WriteValue(byte portNumber, bool virtualPort, ushort instance, BasicParameters.DpiParameterData data, MessagePriority priority);

        ResponseMessage<InternationalDiagnosticText> ReadIntnlDiagnosticItemText(byte portNumber, bool virtualPort, ushort instance, MessagePriority priority);
        void ReadIntnlDiagnosticItemText(byte portNumber, bool virtualPort, ushort instance, object userToken, MessagePriority priority, Response<InternationalDiagnosticText> clientCallback);

        ResponseMessage<DpiDiagnosticOnlineFull> ReadIntnlFullInfo(byte portNumber, bool virtualPort, ushort instance, MessagePriority priority);
        void ReadIntnlFullInfo(byte portNumber, bool virtualPort, ushort instance, object userToken, MessagePriority priority, Response<DpiDiagnosticOnlineFull> clientCallback);

        /// <summary>
        /// Returns value-text pairs for one parameter over the byte range given by minimumValue and
        /// maximumValue.
        /// </summary>
        ResponseMessage<List<KeyValuePair<byte, string>>> ReadEnumText(byte portNumber, bool virtualPort, ushort parameter, byte minimumValue, byte maximumValue, ProgressTask progressTask);
        ResponseMessage<List<KeyValuePair<byte, string>>> ReadIntnlEnumText(byte portNumber, bool virtualPort, ushort parameter, byte minimumValue, byte maximumValue, ProgressTask progressTask);

        /// <summary>
        /// Takes a count, numberOfParameter, and returns one full online record per entry in a
        /// single list.
        /// </summary>
        ResponseMessage<List<DpiDiagnosticOnlineFull>> ReadAllIntnlOnlineReadFull(byte portNumber, bool virtualPort, ushort numberOfParameter, ProgressTask progressTask);
        ResponseMessage<List<DpiDiagnosticOnlineFull>> ReadAllOnlineFull(byte portNumber, bool virtualPort, ushort numberOfParameter, ProgressTask progressTask);
    }
}

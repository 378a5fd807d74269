/*
 * Reads the selection choices of a parameter instance on a port: fetch the count, then each choice
 * by byte index. The international pair mirrors this, and none of these calls takes a priority or
 * a callback.
 */
using System;
using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive.DPI.Selections 
{
    public interface IDpiSelectionsTranslator
    {
        ResponseMessage<UInt16> ReadNumberOfChoices(byte portNumber, bool virtualPort, uint instance);
        ResponseMessage<SelectionChoice> ReadChoice(byte portNumber, bool virtualPort, uint instance, byte index);

        ResponseMessage<UInt16> ReadInternationalNumberOfChoices(Byte portNumber, Boolean virtualPort, UInt32 instance);
        ResponseMessage<SelectionChoice> ReadInternationalChoice(byte portNumber, bool virtualPort, uint instance, byte index);
    }
}

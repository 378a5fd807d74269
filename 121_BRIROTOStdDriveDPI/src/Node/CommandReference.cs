/*
 * Holds a nullable command word and a nullable reference word; DpiCommandReferenceValue replaces a
 * null half with its last written value.
 */
namespace BRIROTO.StdDrive.DPI.Node
{
    public class CommandReference
    {
        public uint? Command { get; private set; }
        public uint? Reference { get; private set; }

        public CommandReference(uint? command, uint? reference)
        {
            this.Command = command;
            this.Reference = reference;
        }

        public CommandReference()
        {
            this.Command = 0;
            this.Reference = 0;
        }
    }
}

/*
 * Holds a user-set command with a source and a destination byte, and writes them as three bytes in
 * that order.
 */
namespace BRIROTO.StdDrive.DPI.PeripheralPorts
{
    public class UserSetCommandData
    {
        public UserSetCommand Command { get;set; }
        public byte Source { get; set; }
        public byte Destination { get;set; }

        public byte[] GetBytesToWrite()
        { 
            // The cast keeps only the command's low eight bits.
            return  new[] {(byte)Command,Source,Destination};
        }

        public override string ToString()
        {
            return Command+ "," + Source.ToString("X2") + "," + Destination.ToString("X2");
        }
    }
}

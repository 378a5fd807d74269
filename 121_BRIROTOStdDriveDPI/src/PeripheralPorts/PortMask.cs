/*
 * Holds a selection of up to 16 ports and writes it as three bytes: the two bytes of the port
 * mask, then a key based on how many ports are set.
 */
using System;

namespace BRIROTO.StdDrive.DPI.PeripheralPorts
{
    public class PortMask
    {
        public PortMaskFlags Ports{ get;set; }
        public byte Key
        {
            get
            {
                uint ports = (ushort)Ports;
                byte key=0;
                // Each pass clears the lowest set bit, so the loop runs once per set port; e.g.
                // 0x0005 has two ports set, giving key 2 and a result of 16 (0x10).
                for (key = 0; ports != 0; key++) ports &= ports - 1; // Drops least-significant 1-bit each time thru loop    
                return (byte)((key*8)%256);
            }
        }
        
        public byte[] GetBytesToWrite()
        { 
            // BitConverter follows host byte order, so on little-endian machines index 0 is the
            // low byte of the mask.
            return  new[] { BitConverter.GetBytes((ushort)Ports)[0], BitConverter.GetBytes((ushort)Ports)[1], Key};
        }
        public override string ToString()
        {
            return Ports + "," + Key.ToString("X2");
        }
    }
}

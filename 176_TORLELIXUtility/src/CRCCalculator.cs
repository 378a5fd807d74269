namespace TORLELIX.Utility
{
    /// <summary>
    /// CRC-16 (CCITT polynomial 0x1021, start value 0xFFFF) over a byte buffer.
    /// </summary>
    public static class CRCCalculator
    {
        public static ushort CalculateCRC(byte[] data)
        {
            ushort crc = 0xFFFF;
            foreach (byte b in data)
            {
                crc ^= (ushort)(b << 8);
                for (int i = 0; i < 8; i++)
                {
                    crc = (crc & 0x8000) != 0 ? (ushort)((crc << 1) ^ 0x1021) : (ushort)(crc << 1);
                }
            }
            return crc;
        }
    }
}

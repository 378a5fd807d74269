namespace SELDALOR.CommsUtility
{
    /// <summary>
    /// CIP common service codes of the UCMM messages sent by CommsUcmmIXLObjectMessaging
    /// </summary>
    public enum CommonServiceCode : byte
    {
        GetAttributeAll = 0x01,
        GetAttributeSingle = 0x0E
    }
}

/*
 * Holds the last status word of the network IO node as a monitored value; new values are pushed in
 * through UpdateLastRead, while reads go to the node's StatusFeedback. Each stored value carries a
 * bit-string display whose width depends on whether the owner is SI.
 */
using System;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.NetworkIo
{
  // ---------- ---------- ---------- ---------- ---------- ----------
  internal class DpiStatusBits: IDpiStatusBits
  {
    private DpiNetworkIo m_owner;

    // ---------- ---------- ---------- ---------- ---------- ----------
    public IDpiNetworkIo Owner
    { get { return m_owner; } }

    // ---------- ---------- ---------- ---------- ---------- ----------
    public DpiStatusBits(DpiNetworkIo owner)
    {
      // Must be set before the placeholder below, because UpdateLastRead reads m_owner.IsSI.
      m_owner= owner;
      // Null Initialize
      UpdateLastRead(0, DateTime.MinValue);
    }

    // ---------- ---------- ---------- ---------- ---------- ----------
    public KindredData<uint> LastRead
    { get; private set; }
    KindredData IChangingValue.LastRead
    { get { return LastRead; } }

    /// <summary>
    /// Events come from the node of the owner's owner, not from the read source.
    /// </summary>
    public IEventSource EventSource
    { get { return m_owner.Owner.Node; } }

    public DataUsage DataUsage
    { get { return DataUsage.Monitoring; } }

    public IReadableValue ReadSource
    { get { return m_owner.Node.StatusFeedback; } }

    // ---------- ---------- ---------- ---------- ---------- ----------
    internal void UpdateLastRead(uint status
                               , DateTime timestamp)
    {
      // For a non-SI owner the status is cast to ushort before formatting, so its upper 16 bits
      // are dropped from the string; for example 0x00010001 formats as 0x0001, while the stored
      // value keeps all 32 bits.
      LastRead= new KindredData<uint>(timestamp
                                    , status
                                    , (m_owner.IsSI) ? Math2.ToBitString(status) : Math2.ToBitString((ushort) status)
                                    , status
                                    , status);
    }
  } // class DpiStatusBits
}

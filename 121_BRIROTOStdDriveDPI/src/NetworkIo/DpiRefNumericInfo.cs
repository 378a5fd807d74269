/*
 * Holds one numeric reference value (preload, minimum or maximum, as internal or scaled data) as
 * the last value pushed into it; it never reads the device itself. DpiUsedRefFdbkDef computes
 * these values after a reference/feedback definition read and stores them through SetLastRead.
 * Reads and events are routed through the owner reference's owner, whose RefFdbkDefinition is the
 * read source.
 */
using BRIROTO.BasicObjects;
using BRIROTO.StdDrive.DPI.BasicParameters;

namespace BRIROTO.StdDrive.DPI.NetworkIo
{
  // ---------- ---------- ---------- ---------- ---------- ----------
  internal class DpiRefNumericInfo: IDpiRefNumericInfo, IDpiBasicParameterOnOffInfo<DpiParameterData>
  {
    // ---------- ---------- ---------- ---------- ---------- ----------
    private DpiReference m_owner;
    /// <summary>
    /// Kept so the placeholder value built in the constructor is a DpiReal of the matching internal
    /// or scaled kind.
    /// </summary>
    private bool m_isInternal;

    // ---------- ---------- ---------- ---------- ---------- ----------
    public IDpiReference Owner
    { get { return m_owner; } }

    // ---------- ---------- ---------- ---------- ---------- ----------
    public DpiRefNumericInfo(DpiReference owner, bool isInternal)
    {
      // The owner must be set before ReadSource or EventSource is used, since both walk
      // m_owner.Owner.
      m_owner = owner;
      m_isInternal= isInternal;
      // Null Initialize
      LastRead= new KindredData<DpiParameterData>(System.DateTime.MinValue
                                                , new DpiReal(0.0f, m_isInternal)
                                                , 0.ToString()
                                                , 0
                                                , 0);
      // Starts as Writing; the internal setter lets other code in the assembly change it.
      DataUsage= DataUsage.Writing;
    }

    // ---------- ---------- ---------- ---------- ---------- ----------
    //  IDpiRefNumeric
    public KindredData<DpiParameterData> LastRead
    { get; private set; }
    /// <summary>
    /// Exposes the typed LastRead through the non-generic IChangingValue interface.
    /// </summary>
    KindredData IChangingValue.LastRead
    { get { return LastRead; } }

    /// <summary>
    /// Taken from ReadSource on every call, so it follows whatever definition the owner exposes at
    /// that moment.
    /// </summary>
    public IEventSource EventSource
    { get { return ReadSource.EventSource; } }

    /// <summary>
    /// Both GetPrintedValue overloads use plain ToString, with no units or decimal limits applied.
    /// </summary>
    public string GetPrintedValue(double value)
    { return value.ToString(); }

    public DataUsage DataUsage
    { get; internal set; }
    /// <summary>
    /// Reading this single value means reading the whole reference/feedback definition through the
    /// owner chain.
    /// </summary>
    public IReadableValue ReadSource
    { get { return m_owner.Owner.RefFdbkDefinition; } }

    // ---------- ---------- ---------- ---------- ---------- ----------
    public string GetPrintedValue(decimal value)
    { return value.ToString(); }

    // ---------- ---------- ---------- ---------- ---------- ----------
    internal void SetLastRead(KindredData<DpiParameterData> lastRead)
    { LastRead= lastRead; }

    // ---------- ---------- ---------- ---------- ---------- ----------
    IDpiBasicParameterItem IDpiBasicParameterOnOffInfo<DpiParameterData>.Owner
    { get { return null; } }
  } // class DpiRefNumericInfo
}

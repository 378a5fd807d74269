/*
 * Hold the units text for a drive's feedback and reference values. Neither class reads anything
 * itself. ReadSource points at the owner's combined reference and feedback definition, and new
 * text arrives only through SetLastRead. The offline value is simply the last text set. The two
 * classes differ only in how they find their event source.
 */
using System;
using BRIROTO.DataModel;
using BRIROTO.BasicObjects;
using ElnoVan;
using BRIROTO.StdDrive.DPI.BasicParameters;
using BRIROTO.GUI.Utilities;

namespace BRIROTO.StdDrive.DPI.NetworkIo
{
  internal class DpiFeedbackUnits : IDpiFeedbackUnits, IDpiBasicParameterText
  {
    private DpiFeedback m_owner;

    public IDpiFeedback Owner { [System.Diagnostics.DebuggerStepThrough]get { return m_owner; } }

    public DpiFeedbackUnits(DpiFeedback owner) 
    { m_owner = owner; LastRead = new KindredData<string>(DateTime.MinValue, string.Empty, string.Empty); }

    // IChangingValue<string> Members

    public KindredData<string> LastRead { get; private set; }

    KindredData IChangingValue.LastRead { [System.Diagnostics.DebuggerStepThrough] get { return this.LastRead; } }

    // IUpdateValue Members
    public IEventSource EventSource { [System.Diagnostics.DebuggerStepThrough] get { return m_owner.Owner; } }

    // ITrendable Members

    public DataUsage DataUsage
    {
      [System.Diagnostics.DebuggerStepThrough]
      get { return DataUsage.Global; }
    }


    /// <summary>
    /// Refreshing the units means reading the whole reference and feedback definition, not a
    /// separate units value.
    /// </summary>
    public IReadableValue ReadSource
    {
      [System.Diagnostics.DebuggerStepThrough]
      get { return m_owner.Owner.RefFdbkDefinition; }
    }

    /// <summary>
    /// This replaces the value without raising any event; change notification comes from whoever
    /// calls this after a read.
    /// </summary>
    internal void SetLastRead(KindredData<string> lastRead)
    {
      LastRead = lastRead;
    }

    // IDpiBasicParameterText Members

    IDpiBasicParameterItem IDpiBasicParameterText.Owner { get { return null; } }

    /// <summary>
    /// Offline, the last text that was set is shown, or the empty placeholder if none was.
    /// </summary>
    KindredData<string> IDpiBasicParameterText.OfflineValue
    {
      get { return LastRead; }
    }
  }

  internal class DpiReferenceUnits : IDpiReferenceUnits, IDpiBasicParameterText
  {
    private DpiReference m_owner;

    public IDpiReference Owner { [System.Diagnostics.DebuggerStepThrough]get { return m_owner; } }

    public DpiReferenceUnits(DpiReference owner)
    { m_owner = owner; LastRead = new KindredData<string>(DateTime.MinValue, string.Empty, string.Empty); }

    // IChangingValue<string> Members

    public KindredData<string> LastRead { get; private set; }

    KindredData IChangingValue.LastRead { [System.Diagnostics.DebuggerStepThrough] get { return this.LastRead; } }

    // IUpdateValue Members
    public IEventSource EventSource { [System.Diagnostics.DebuggerStepThrough] get { return ReadSource.EventSource; } }

    // ITrendable Members

    public DataUsage DataUsage
    {
      [System.Diagnostics.DebuggerStepThrough]
      get { return DataUsage.Global; }
    }


    public IReadableValue ReadSource
    {
      [System.Diagnostics.DebuggerStepThrough]
      get { return Owner.Owner.RefFdbkDefinition; }
    }

    internal void SetLastRead(KindredData<string> lastRead)
    {
      LastRead = lastRead;
    }

    // IDpiBasicParameterText Members

    IDpiBasicParameterItem IDpiBasicParameterText.Owner { get { return null; } }

    /// <summary>
    /// Unlike DpiFeedbackUnits, this is public rather than an explicit interface member, but it
    /// returns the same LastRead.
    /// </summary>
    public KindredData<string> OfflineValue
    {
      get { return LastRead; }
    }
  }
}

using BRIROTO.DataModel;
using BRIROTO.GUI.Utilities;
using BRIROTO.StdDrive.DPI.Config;
using ElnoVan;
using System;
using System.Threading;

namespace BRIROTO.GUI.Properties.DpiProperties
{
  /// <summary>
  /// User control to display the templates of the DPI
  /// </summary>
  public partial class HimCopyCatControl : System.Windows.Forms.UserControl
  {
    /// <summary>
    /// Event that is hoisted when this control needs to be removed (no HIM's to display)
    /// </summary>
    public event EventHandler<EventArgs> RemoveMe;

    /// <summary>
    /// Polls every 3 seconds and calls back on the first read and after each change.
    /// </summary>
    TimedUpdates m_updates = new TimedUpdates(TimeSpan.FromSeconds(3), BasicObjects.MessagePriority.Medium, DataInvalidation.CurrentAndLast, CallbackData.CurrentAndValid, CallbackFrequency.FirstAndChanges);
    private IDpiConfigClass m_config;
    private ThreadInvoker m_invoker;

    public HimCopyCatControl()
    {
      InitializeComponent();

      m_updates.Update += new EventHandler<TimedUpdateEventArgs>(m_updates_Update);

      // Captured on the constructing thread. Update callbacks post every grid change back through
      // it.
      m_invoker = ThreadInvoker.Current;
    }
    private void m_updates_Update(object sender, TimedUpdateEventArgs e)
    {
      // If the grid is already locked, this tick is skipped rather than queued.
      if (!System.Threading.Monitor.TryEnter(copyCatDgv))
      {
        return;
      }
      try
      {
        var list = m_config.Instances;

        //ensure new rows have the correct RowHeaderCell type
        m_invoker.BeginThreadInvoke(new Action(EnsureFadeHeaderCells));

        var index = 0;
        var anyValid = false;

        //skip index 0- it is the undocumented current configuration object
        for (int i = 1; i < list.Count; i++, index++)
        {
          if (!EnumHelper.IsBitSetUInt32(list[i].Descriptor, DpiConfigInstanceDescriptor.Configuration))
          {
            //not a configuration descriptor instance
            --index;
            continue;
          }
          // Set before the block count is read, so a configuration instance with zero blocks still
          // keeps the control.
          anyValid = true;

          var blockResponse = list[i].NumberOfBlocks.SynchronousRead(BasicObjects.MessagePriority.Medium);
          if (!blockResponse.ResultInfo.IsSuccess)
          {
            // A failed read still takes a row with an empty name, so later rows keep their
            // positions.
            m_invoker.BeginThreadInvoke(new Action<int, string>(SetRow), index, string.Empty);
            continue;
          }

          if (blockResponse.ResponseData.Value_Data == 0)
          {
            //not a valid configuration type instance (not attached to the device)
            --index;
            continue;
          }

          var nameResponse = list[i].Name.SynchronousRead(BasicObjects.MessagePriority.Medium);
          if (!nameResponse.ResultInfo.IsSuccess)
          {
            m_invoker.BeginThreadInvoke(new Action<int, string>(SetRow), index, string.Empty);
            continue;
          }

          //valid configuration type instance
          m_invoker.BeginThreadInvoke(new Action<int, string>(SetRow), index, nameResponse.ResponseData.Value_Data);
        }

        //UpdatingDataGridView does not properly handle removing rows if the CellEditState is not None
        m_invoker.BeginThreadInvoke(new Action<int>(SetMaxRowCount), index);

        if (!anyValid)
        {
          m_invoker.BeginThreadInvoke(new Action(RemoveControl));
        }
      }
      finally
      {
        System.Threading.Monitor.Exit(copyCatDgv);
      }
    }

    private void EnsureFadeHeaderCells()
    {
      //UI thread only
      if (IsDisposed) return;

      foreach (System.Windows.Forms.DataGridViewRow row in copyCatDgv.Rows)
      {
        if (!(row.HeaderCell is FadeDgvRowHeaderCell))
        {
          row.HeaderCell = new FadeDgvRowHeaderCell(copyCatDgv);
        }
      }
    }

    /// <summary>
    /// Raises the RemoveMe event
    /// </summary>
    private void RemoveControl()
    {
      RemoveMe.InvokeEvent(this, EventArgs.Empty);
    }

    private void SetRow(int index, string name)
    {
      //UI thread only
      if (IsDisposed) return;

      // Rows are only ever added here, one at a time up to index, each with a fade header cell.
      while (copyCatDgv.Rows.Count <= index)
      {
        var newRow = new System.Windows.Forms.DataGridViewRow();
        newRow.CreateCells(copyCatDgv);
        newRow.HeaderCell = new FadeDgvRowHeaderCell(copyCatDgv);
        copyCatDgv.Rows.Add(newRow);
      }

      copyCatDgv[nameCol.Index, index].Value = name;
      // Empty names and offline connections are never marked as updated.
      if (!string.IsNullOrEmpty(name) && !m_config.Connection.IsWhollyOffline())
      {
        copyCatDgv.SetRowUpdated(index);
      }
    }

    private void SetMaxRowCount(int count)
    {
      if (IsDisposed) return;
      // Only shrinks the grid. Growth is left to SetRow.
      if (copyCatDgv.Rows.Count > count)
      {
        copyCatDgv.RowCount = count;
      }
    }

    /// <summary>
    /// Initialize the control
    /// </summary>
    /// <param name="module"></param>
    public void Initialize(DataModel.Module module)
    {
      // Clears items from any earlier module before this module's count is added.
      m_updates.ReadUpdates.Clear();

      if (!module.Node.Connection.IsWhollyOffline())
      {
        copyCatDgv.RowHeaderUpdateTimer.Start();
      }

      m_config = module.Data_GetValue<IDpiConfigClass>();

      m_updates.ReadUpdates.Add(m_config.InstanceCount);
      m_updates.StartUpdates();
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);

      if (disposing)
      {
        m_updates.Dispose();
      }
    }
  }
}

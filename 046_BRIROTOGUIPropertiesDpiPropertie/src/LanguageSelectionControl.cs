using BRIROTO.DataModel;
using BRIROTO.GUI.Utilities;
using BRIROTO.StdDrive;
using BRIROTO.StdDrive.DPI.DeviceLanguage;
using ElnoVan;
using System;

namespace BRIROTO.GUI.Properties.DpiProperties
{
  /// <summary>
  /// UserControl that will be displayed in the Device Language tab of the DPI properties dialog
  /// </summary>
  public partial class LanguageSelectionControl : System.Windows.Forms.UserControl
  {
    /// <summary>Event that is raised if the control should be removed due to incompatible surrounding information</summary>
    public event EventHandler<EventArgs> RemoveMe;

    TimedUpdates m_updates;

    IDpiDeviceLanguageClass m_devLanguage;

    /// <summary>
    /// Captured on the constructing thread and used to post read and write results back to it.
    /// </summary>
    ThreadInvoker m_mainInvoker = ThreadInvoker.Current;

    /// <summary>Constructor</summary>
    public LanguageSelectionControl()
    {
      InitializeComponent();
      // Invalid marks that no language has been shown yet.
      labelCurrentDeviceLanguageValue.Tag = StdDrvLanguage.Invalid;
      labelCurrentDeviceLanguageValue.Text = "";
      m_updates = new TimedUpdates(TimeSpan.FromSeconds(2), BasicObjects.MessagePriority.Medium, DataInvalidation.CurrentAndLast, CallbackData.CurrentAndLast, CallbackFrequency.FirstAndChanges);
      m_updates.Update += new EventHandler<TimedUpdateEventArgs>(m_updates_Update);
    }

    /// <summary>Initializes the control with the specified information</summary>
    /// <param name="module">The module to have its language displayed in the control</param>
    public void Initialize(DataModel.Module module)
    {
      // The control stays disabled with a busy cursor until Init2 has filled the list.
      Enabled = false;
      Cursor = System.Windows.Forms.Cursors.AppStarting;
      m_updates.ReadUpdates.Clear();

      m_devLanguage = module.Data_GetValue<IDpiDeviceLanguageClass>();

      //if not the primary module, the update should ignore this node and hide this control
      if (!module.RefEquals(module.Node.PrimaryModule))
      {
        RemoveMe.InvokeEvent(this, EventArgs.Empty);
        return;
      }

      m_devLanguage.SupportedLanguages.BeginRead(BasicObjects.MessagePriority.Medium, null, response =>
        {
          // The read callback is posted through the invoker, so Init2 always touches the list box
          // on the UI thread.
          m_mainInvoker.BeginThreadInvoke(new BasicObjects.Response(Init2), response);
        });
    }

    void Init2(BasicObjects.ResponseMessage response)
    {
      // On a failed read or an empty list, the control asks to be removed and stays disabled.
      if (!response.ResultInfo.IsSuccess)
      {
        RemoveMe.InvokeEvent(this, EventArgs.Empty);
        return;
      }

      listBoxDeviceLanguages.Items.Clear();
      var languages = m_devLanguage.SupportedLanguages.LastRead.Value_Data;
      if (languages.Count == 0)
      {
        RemoveMe.InvokeEvent(this, EventArgs.Empty);
        return;
      }
      foreach (var lang in languages)
      {
        listBoxDeviceLanguages.Items.Add(lang);
      }

      var language = m_devLanguage.Language.LastRead.Value_Data;
      // The current language is preselected only when it appears in the supported list.
      if (listBoxDeviceLanguages.Items.Contains(language))
      {
        listBoxDeviceLanguages.SelectedItem = language;
      }

      Enabled = true;
      Cursor = System.Windows.Forms.Cursors.Default;

      // Polling of the current language starts only after the list is populated.
      m_updates.ReadUpdates.Add(m_devLanguage.Language);
      m_updates.StartUpdates();
    }

    /// <summary>
    /// Gets if the apply button is pushable
    /// </summary>
    public bool applyButtonState
    {
      get { return buttonApplyDeviceLanguage.Enabled; }
    }

    /// <summary>
    /// Disables the selection of a device language
    /// </summary>
    public void DisableDeviceLanguageSelection()
    {
      listBoxDeviceLanguages.Enabled = false;
      listBoxDeviceLanguages.BackColor = System.Drawing.SystemColors.Control;
      buttonApplyDeviceLanguage.Enabled = false;
    }

    /// <summary>Raises the event indicating that a client wishes to change the language on the device</summary>
    /// <param name="sender">Sender of the event</param>
    /// <param name="e">Event arguments</param>
    void RaiseDeviceLanguageChangeEvent(object sender, EventArgs e)
    {
      if (listBoxDeviceLanguages.SelectedItem == null)
      {
        return;
      }
      // The write completes asynchronously, and Language_WriteCallback reports any error.
      m_devLanguage.Language.BeginWrite((StdDrvLanguage)listBoxDeviceLanguages.SelectedItem, BasicObjects.MessagePriority.Medium, null, Language_WriteCallback);
    }

    private void Language_WriteCallback(BasicObjects.ResponseMessage<BasicObjects.KindredData<StdDrvLanguage>> response)
    {
      TaskManager.ShowIfError(response.ResultInfo, this, m_mainInvoker);
    }

    void listBoxDeviceLanguages_SelectedIndexChanged(object sender, EventArgs e)
    {
      // Apply is enabled only while a language is selected.
      buttonApplyDeviceLanguage.Enabled = listBoxDeviceLanguages.SelectedItem != null;
    }

    void m_updates_Update(object sender, TimedUpdateEventArgs e)
    {
      // The string is read on the update thread and passed as an argument, so the label is set
      // only on the UI thread.
      m_mainInvoker.BeginThreadInvoke(new Action<string>(s =>
          {
            labelCurrentDeviceLanguageValue.Text = s;
          }), m_devLanguage.Language.LastRead.Value_String);
    }
  }
}

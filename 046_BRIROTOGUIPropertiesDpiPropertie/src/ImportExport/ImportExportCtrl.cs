using System;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.GUI.Correlation.DpiScreens;
using BRIROTO.GUI.IBaseUserControl;
using BRIROTO.StdDrive.DPI;
using ElnoVan;
using BRIROTO.GUI.Utilities;

namespace BRIROTO.GUI.Properties.DpiProperties.ImportExport
{
  /// <summary>
  /// A control for import/exporting DPI data
  /// </summary>
  public partial class ImportExportCtrl : System.Windows.Forms.UserControl
  {
    DpiPort m_port;
    IUDCHost m_host;

    /// <summary>
    /// Constructor
    /// </summary>
    public ImportExportCtrl()
    {
      InitializeComponent();
      attentionLabel.Text = string.Empty;
      exportLabel.Text = Properties.Resources.ExportDescription;
      importLabel.Text = Properties.Resources.ImportDescription;
      pictureBox1.Visible = false;
    }

    /// <summary>
    /// Initializes the control with a specified port and host, checks to see if this control should be created for a given port
    /// </summary>
    /// <param name="port"></param>
    /// <param name="host"></param>
    /// <returns></returns>
    public bool Initialize(DpiPort port, IUDCHost host)
    {
      m_port = port;
      m_host = host;
      var dev = port.Node;
      if (dev.IsNull())
      {
        return false;
      }
      // Import is allowed only while the connection is wholly offline.
      importButton.Enabled = dev.Connection.IsWhollyOffline();
      DataModel.UseFile.NodeCompatibility dataRulesExport;
      DataModel.UseFile.NodeCompatibility envelopeRulesExport;
      DpiImportFile.CanImportExport(port, out dataRulesExport, out envelopeRulesExport);
      // The control is created when either the data rules or the envelope rules include Export.
      if (!((dataRulesExport & DataModel.UseFile.NodeCompatibility.Export) == DataModel.UseFile.NodeCompatibility.Export)
        && !((envelopeRulesExport & DataModel.UseFile.NodeCompatibility.Export) == DataModel.UseFile.NodeCompatibility.Export))
      {
        return false;
      }
      return true;
    }

    /// <summary>
    /// Handles the Import button click
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void importButton_Click(object sender, EventArgs e)
    {
      var import = new Correlation.DpiScreens.DpiImportFile();
      import.ImportData(m_port, m_host);
    }

    /// <summary>
    /// Handles the Export button click
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void exportButton_Click(object sender, EventArgs e)
    {
      // While online, the device data is uploaded before exporting. A failed upload shows its
      // error and nothing is exported.
      if (!m_port.Node.Connection.IsWhollyOffline())
      {
        var upload = new DpiModalProcess();
        var response = upload.StandardUpload(m_port, null, m_port.Node.Description, true, m_host);
        if (!response.IsSuccess)
        {
          TaskManager.ShowIfError(response, this);
          return;
        }
      }
      var export = new Correlation.MelvizaCorrelation.ExportFile();
      export.ExportData(m_port.DefaultModule, m_host);
    }

  }

} 

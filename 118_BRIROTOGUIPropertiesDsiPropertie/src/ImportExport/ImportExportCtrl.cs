/*
 * Provides a panel that imports data into a module and exports it to a file. Initialize must run
 * before either button is clicked, because it stores the module and host that both click handlers
 * use. It also enables import only when the connection is wholly offline, and it reports whether
 * the node can import or export at all. Export uploads from the device first if any part of the
 * connection is online. Import is handed to DsiImportFile.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using BRIROTO.GUI.Correlation.DsiScreens;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DSI;
using BRIROTO.GUI.Correlation;
using ElnoVan;
using BRIROTO.GUI.Utilities;
using BRIROTO.BasicObjects;


namespace BRIROTO.GUI.Properties.DsiProperties.ImportExport
{
    public partial class ImportExportCtrl : UserControl
    {
        /// <summary>
        /// Stays null until Initialize assigns it.
        /// </summary>
        Module m_module;
        IBaseUserControl.IUDCHost m_host;

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="T:ImportExportCtrl"/>
        /// class.
        /// </summary>
        public ImportExportCtrl()
        {
            InitializeComponent();

            // The warning text and icon start hidden, and nothing in this file reveals them.
            this.attentionLabel.Text = String.Empty;

            this.exportLabel.Text = Properties.Resources.ExportDescription;
            this.importLabel.Text = Properties.Resources.ImportDescription;
            this.pictureBox1.Visible = false;
        }

        public bool Initialize(Module module, IBaseUserControl.IUDCHost host)
        {
            // The button state and the fields are set before the node check, so they are updated
            // even when Initialize returns false.
            importButton.Enabled = module.Node.Connection.IsWhollyOffline();
            this.m_module = module;
            this.m_host = host;

            IDsiNode node = module.Node as IDsiNode;
            // The node is null here either when Node itself is null or when it is not an IDsiNode.
            if (node.IsNull())
            {
                return false;
            }


            BRIROTO.DataModel.UseFile.NodeCompatibility onlineCompatibility, offlineCompatibility;

            DsiImportFile.CanImportExport(module, out onlineCompatibility, out offlineCompatibility);

            // Returns false only when neither compatibility value has the FullySupported bit. For
            // example, if online support is partial but offline support is full, the method
            // returns true.
            if (!onlineCompatibility.IsBitSetUInt32(DataModel.UseFile.NodeCompatibility.FullySupported) &&
                !offlineCompatibility.IsBitSetUInt32(DataModel.UseFile.NodeCompatibility.FullySupported))
            {
                return false;
            }
            return true;
        }

       

        private void importButton_Click(object sender, EventArgs e)
        {
            DsiImportFile importFile = new DsiImportFile();
            importFile.ImportData(m_module, m_host);

        }

        private void exportButton_Click(object sender, EventArgs e)
        {
            // When the connection is not wholly offline, the module is uploaded before exporting.
            // A failed upload shows its error and no file is written.
            if (!m_module.Node.Connection.IsWhollyOffline())
            {
                //	Upload from the module:	

                ModalProcessModuleInfo moduleInfo = new ModalProcessModuleInfo();
                // The cast relies on the node being an IDsiNode, which Initialize checked.
                moduleInfo.ModulePort = (m_module.Node as IDsiNode).GetPort(m_module);
                moduleInfo.Node = m_module.Node;
                moduleInfo.NodeName = m_module.Node.Description;

                ResultInfo resultOfUpload = ModalProcess.StandardUpload(moduleInfo, this, m_host);
                if (!resultOfUpload.IsSuccess)
                {
                    TaskManager.ShowIfError(resultOfUpload, this);
                    return;
                }
            }

            BRIROTO.GUI.Correlation.MelvizaCorrelation.ExportFile exportFile = new BRIROTO.GUI.Correlation.MelvizaCorrelation.ExportFile();
            exportFile.ExportData(m_module, m_host);
        }
    }
}

using BRIROTO.ActionButton;
using BRIROTO.DataModel;
using BRIROTO.GUI.InfoControls.DpiInfoControls.Properties;
using BRIROTO.GUI;
using BRIROTO.GUI.IBaseUserControl;
using BRIROTO.StdDrive.DPI;
using ElnoVan;
using System;
using System.Windows.Forms;

namespace BRIROTO.GUI.InfoControls.DpiInfoControls
{
    /// <summary>
    /// Module info label used in info panel.
    /// <para>Displays SAPI/SAPIS/ReferenceFeedback SW version, eg. M.005</para>
    /// </summary>
    public class Revision : System.Windows.Forms.Label, IModuleControl
    {
        ModulePort m_CurrentModulePort;
        DpiPort m_CurrentDpiPort;
        BRIROTO.DataModel.Module m_WorkingModule;
        /// <summary>
        /// Defaults to false, giving text with no "Rev" prefix.
        /// </summary>
        bool showRevisionLabel;
        System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Setup text formatting.
        /// </summary>
        public Revision()
        {
            InitializeComponent();
        }


        /// <summary>
        /// The port to which this info panel is currently attached.
        /// </summary>
        public ModulePort CurrentModulePort
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            { return m_CurrentModulePort; }
            [System.Diagnostics.DebuggerStepThrough]
            set
            {
                m_CurrentModulePort = value;
                m_CurrentDpiPort = value.Module as DpiPort;


                m_WorkingModule = null;
                // A port whose module is not a DpiPort leaves no working module.
                if (m_CurrentDpiPort != null && m_CurrentDpiPort.Real != null)
                {
                    m_WorkingModule = m_CurrentDpiPort.Real;
                }
                else if (m_CurrentDpiPort != null && m_CurrentDpiPort.Virtual != null)
                {
                    m_WorkingModule = m_CurrentDpiPort.Virtual;
                }
                // Text is rebuilt only when the port changes; changing ShowRevisionLabel on its
                // own does not refresh the label.
                RefreshText();
            }
        }






        /// <summary>
        /// Repeats "Rev " + "Major.Minor" or just "Major.Minor" depending on whether <see cref="ShowRevisionLabel"/> is <c>true</c>/<c>false</c>.
        /// </summary>
        /// <value>
        /// <c>true</c>/<c>false</c>.
        /// </value>
        public bool ShowRevisionLabel
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            { return showRevisionLabel; }
            [System.Diagnostics.DebuggerStepThrough]
            set
            {
                // Takes effect only on the next RefreshText or port assignment.
                showRevisionLabel = value;
            }
        }



        /// <summary>
        /// Returns text model for the current <see cref="CurrentModulePort"/>.
        /// <para>Text is a combination of Major.Minor revision and, if <see cref="ShowRevisionLabel"/> , the Revision text.</para>
        /// </summary>
        /// <returns>
        /// Revision text or <see cref="string.Empty"/>.
        /// </returns>
        protected string GetRevisionText()
        {
            // Builds the same string as RefreshText without touching the label.
            if (m_WorkingModule == null)
            {
                return string.Empty;
            }
            string txtResult = string.Empty;


            if (ShowRevisionLabel)
            {
                txtResult = Properties.Resources.RevisionLabel + " ";
            }



            txtResult += m_WorkingModule.ModuleID.Version.Major.ToString();
            txtResult += ".";
            // The minor number is padded to three digits, so major 2 with minor 5 gives "2.005".
            txtResult += m_WorkingModule.ModuleID.Version.Minor.ToString("000");

            return txtResult;
        }






        /// <summary>
        /// Repeats "Rev " + "Major.Minor" or just "Major.Minor" depending on whether <see cref="ShowRevisionLabel"/> is <c>true</c>/<c>false</c>.
        /// </summary>
        public void RefreshText()
        {
            // The text is assembled in steps on the label itself, so each += raises a text change.
            Text = "";
            if (m_WorkingModule == null)
            {
                this.Text = "";
                return;
            }
            if (ShowRevisionLabel)
            {
                Text = Properties.Resources.RevisionLabel + " ";
            }
            else
            {
                Text = "";
            }

            Text += m_WorkingModule.ModuleID.Version.Major.ToString();
            Text += ".";
            Text += m_WorkingModule.ModuleID.Version.Minor.ToString("000");
        }










        #region Component Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Revision));
            this.SuspendLayout();
            // 
            // Revision
            // 
            resources.ApplyResources(this, "$this");
            this.ResumeLayout(false);

        }
        #endregion
    }
}

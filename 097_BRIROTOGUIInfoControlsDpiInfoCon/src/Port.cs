using BRIROTO.ActionButton;
using BRIROTO.GUI;
using BRIROTO.GUI.IBaseUserControl;
using BRIROTO.StdDrive.DPI;
using BRIROTO.StdDrive.DPI.Node;
using ElnoVan;
using System;
using System.Windows.Forms;

namespace BRIROTO.GUI.InfoControls.DpiInfoControls
{
    /// <summary>
    /// Module info label used in info panel.
    /// <para>Displays the port number that the device is connected to.</para>
    /// </summary>
    public class Port : System.Windows.Forms.Label, IModuleControl
    {
        ModulePort m_CurrentModulePort;
        DpiPort m_CurrentDpiPort;
        BRIROTO.DataModel.Module m_WorkingModule;
        System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Defaults to true, so the primary module's port label is hidden unless the designer or
        /// code clears this.
        /// </summary>
        bool hideIfPrimary = true;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public Port()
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
                // Both branches test for null, so a module that is not a DpiPort leaves the
                // working module null and the label blank.
                if (m_CurrentDpiPort != null && m_CurrentDpiPort.Real != null)
                {
                    m_WorkingModule = m_CurrentDpiPort.Real;
                }
                else if (m_CurrentDpiPort != null && m_CurrentDpiPort.Virtual != null)
                {
                    m_WorkingModule = m_CurrentDpiPort.Virtual;
                }
                
                
                
                
                // The same visibility rule is repeated in the HideIfPrimary setter; when changing
                // it, keep both copies in step.
                if (HideIfPrimary)
                {
                    if (m_CurrentModulePort.Module != null)
                    {
                        // The primary module is hidden; any other module is shown, and a port with
                        // no module is hidden.
                        if (m_CurrentModulePort.IsPrimary)
                        {
                            this.Visible = false;
                        }
                        else
                        {
                            this.Visible = true;
                        }
                    }
                    else
                    {
                        this.Visible = false;
                    }
                }
                else
                {
                    this.Visible = true;
                }
                
                
                
                if (m_WorkingModule != null)
                {
                    bool isCentralRack;
                    // The node is cast to IDpiNode, and GetPort supplies the port number; the
                    // central-rack flag it returns is ignored here.
                    this.Text = String.Format(Properties.Resources.PortX, (m_WorkingModule.Node as IDpiNode).GetPort(m_WorkingModule, out isCentralRack).Number);
                }
                else
                {
                    this.Text = string.Empty;
                }
            }
        }

        /// <summary>
        /// If this is the SAPI then hide this label.
        /// </summary>
        public bool HideIfPrimary
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            { return hideIfPrimary; }
            set
            {
                hideIfPrimary = value;
                if (HideIfPrimary)
                {
                    // This reads m_CurrentModulePort; until a port is assigned the label is hidden,
                    // and assigning a port applies the rule again.
                    if (m_CurrentModulePort != null && m_CurrentModulePort.Module != null)
                    {
                        if (m_CurrentModulePort.IsPrimary)
                        {
                            this.Visible = false;
                        }
                        else
                        {
                            this.Visible = true;
                        }
                    }
                    else
                    {
                        this.Visible = false;
                    }
                }
                else
                {
                    this.Visible = true;
                }
            }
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Port));
            this.SuspendLayout();
            // 
            // Port
            // 
            resources.ApplyResources(this, "$this");
            this.ResumeLayout(false);

        }
        #endregion
    }
}

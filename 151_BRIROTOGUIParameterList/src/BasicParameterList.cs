using BRIROTO.GUI.IBaseUserControl;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace BRIROTO.GUI.ParameterList {
    /// <summary>
    /// A basic GUI container to host a list of parameters
    /// </summary>
    public partial class BasicParameterList : UserControl, IBaseUserControl.IBaseUserControl {
        /// <summary>
        /// Variable to store the system's current module-port
        /// </summary>
        private ModulePort m_currentModulePort;
        /// <summary>
        /// Variable to store the required search features for the current object's list of parameters
        /// </summary>
        private ParameterListFeatures m_features;
        /// <summary>
        /// To enable windows designer:
        /// </summary>
        private Size m_preferredSize;

        /// <summary>
        /// Get the variable m_features
        /// </summary>
        protected virtual ParameterListFeatures Features {
            get {
                return m_features;
            }
            set {
                m_features = value;
            }
        }

        /// <summary>
        /// To enable windows designer:
        /// </summary>
        public override Size GetPreferredSize(Size proposedSize) {
            // The proposed size is ignored, so layout always gets the size recorded in the
            // constructor.
            return m_preferredSize;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public BasicParameterList() {
            InitializeComponent();
            // The size set by InitializeComponent is kept as a fixed preferred size.
            m_preferredSize = Size;
        }

        /// <summary>
        /// Function used by GuiDocumentViewForm when attempting to close.
        /// Return false to deny request.
        /// </summary>
        public virtual bool isOKToClose() {
            //Returning true by default.
            //this control requires a form to host it.
            //Anything which should prevent the windows from
            //closing, can be specified by the host form.
            return true;
        }

        #region IBaseUserControl implementation
        /// <summary>
        /// To store/retrieve the system's attribute CurrentModulePort
        /// </summary>
        public ModulePort CurrentModulePort {
            get {
                return m_currentModulePort;
            }
            set {
                // Store the port before rebuilding, so SetUpFeatures overrides can already read
                // the new value.
                m_currentModulePort = value;
                // Every assignment, even of the same port, removes and disposes all current tabs.
                SetUpFeatures();
            }
        }

        /// <summary>
        /// To retrieve the system's attribute DisplayTitle
        /// </summary>
        public string DisplayTitle {
            get;
            protected set;
        }

        /// <summary>
        /// To store/retrieve the value of system's attribute DisplayCaption
        /// </summary>
        public string DisplayCaption {
            get;
            set;
        }

        /// <summary>
        /// To retrieve the system's attribute HelpContext
        /// </summary>
        public virtual string HelpContext {
            get;
            protected set;
        }

        /// <summary>
        /// Event is raised whenever the variable HelpContext changes
        /// </summary>
        public event EventHandler OnHelpContextChanged;
        #endregion

        /// <summary>
        /// Event handler for printing a page.
        /// </summary>
        private void printDocument_PrintPage(System.Object sender, PrintPageEventArgs e) {
        }

        /// <summary>
        /// Function to initialize the values of the features (filters)
        /// Should be overriden in the child.
        /// </summary>
        protected virtual void SetUpFeatures() {
            // Copy the pages first: Clear() empties the collection without disposing its members,
            // so disposing afterwards needs this separate list to release the old pages and the
            // lists they host.
            List<Control> x = new List<Control>();
            foreach(Control c in tabControlParameters.Controls) {
                x.Add(c);
            }
            tabControlParameters.Controls.Clear();
            foreach(Control c in x) {
                c.Dispose();
            }
        }

        /// <summary>
        /// Add a list to the tab named "tabTitle"
        /// </summary>
        protected void AddList(Control list, string tabTitle) {
            // The tab page takes ownership of the list, so the list is disposed on the next
            // SetUpFeatures.
            list.Dock = DockStyle.Fill;
            TabPage tabpage = new TabPage(tabTitle);
            tabpage.Controls.Add(list);
            // Tabs show in the order of the AddList calls. Overrides of SetUpFeatures must call
            // the base first, or their new tabs are disposed.
            tabControlParameters.TabPages.Add(tabpage);
        }
    }
}

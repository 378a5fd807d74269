/*
 * A Windows Forms parameter-list control that hands its close check and help topic to an inner DSI
 * list and builds print jobs from that list. HelpContext switches topic while the list's custom
 * group editor is open, and isOKToClose asks the list before the base class. The print handler may
 * first refresh all items from a connected, online drive, then queues a landscape grid print task.
 * GetPreferredSize returns the size captured right after the designer layout ran.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using log4net;
using BRIROTO.ActionButton;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.GUI.IBaseUserControl;
using BRIROTO.GUI.ParameterList.DsiParameterList.Properties;
using BRIROTO.GUI.Utilities;
using BRIROTO.StdDrive.DSI;
using ElnoVan;
namespace BRIROTO.GUI.ParameterList.DsiParameterList
{
    /// <summary>
    /// The user control class of DsiParameterList.
    /// </summary>
    public class DsiParameterList : BasicParameterList
    {
        #region Static Data
        static ILog logger = LogManager.GetLogger(typeof(DsiParameterList));
        #endregion
        #region Private Data
        DsiList m_paramList;
        private Size m_preferredSize;
        #endregion
        #region Override Functions
        public override string HelpContext
        {
            get
            {
                // While the custom group editor is open its own help topic wins; otherwise the
                // fixed default in m_helpContext is returned.
                if (m_paramList != null && m_paramList.CustomGroupEditorOpen)
                    return "DsiCustomGroupEditor";

                return m_helpContext;
            }
        }
        string m_helpContext = "DsiParameterList";
        
        #endregion
        #region Constructors
        public DsiParameterList()
        {
            InitializeComponent();
            DisplayTitle = Resources.Parameters;
            // Captured after InitializeComponent, so GetPreferredSize returns this designer size
            // whatever size is proposed.
            m_preferredSize = Size;
        }

        #endregion
        #region IUserControl Interface

        public override bool isOKToClose()
        {
            // The inner list can veto closing; the base class is only asked when the list agrees.
            if (!m_paramList.IsOkToClose())
                return false;

            return base.isOKToClose();
        }

        #endregion

        #region IPreferredSize Interface
        public override Size GetPreferredSize(Size proposedSize)
        {
            return m_preferredSize;
        }
        #endregion       
        #region Printing

        void m_paramList_PrintRequested(object sender, EventArgs e)
        {
            bool upload = false;

            // The upload question is only asked when the connection is both connected and online;
            // otherwise upload stays false and the current table is printed as is.
            if (CurrentModulePort.Node.Connection.IsConnected && CurrentModulePort.Node.Connection.IsOnline)
            {
                DialogResult printRefresh = MessageBoxLocalized.Show (Win32WindowWrapper.CurrentProcessWindow, Resources.UploadCurrentData, Resources.UploadHeader, MessageBoxButtons.YesNoCancel);

                // Cancel aborts printing entirely, while No prints without refreshing.
                if (printRefresh == DialogResult.Cancel)
                    return;

                upload = printRefresh == DialogResult.Yes;
            }

            PrintManager pm = new PrintManager ();
            pm.Options |= PrintManagerOptions.Portrait;

            if (m_paramList.IsNotNull ())
            {
				if (upload)
				{
					// Reads every item back from the drive and reapplies the filter so the printed
					// table matches the fresh, filtered rows; a cancelled refresh returns before
					// any task is queued or printing starts.
					ResponseMessage result = m_paramList.UpdateAllItems ();
					m_paramList.ApplyFilter ();
					if (result.ResultInfo.IsCanceled) 
						return;
				}
                PrintTaskDataGridView printTask = new PrintTaskDataGridView (m_paramList.PrintTable, m_paramList.PrintHeader, true);
                printTask.Options |= PrintOptions.AlwaysFirstPage;
                printTask.Options |= PrintOptions.Landscape;
                pm.AddPrintTask (printTask);
            }

            // Starts whatever tasks were added; when the list is null no task was added.
            pm.BeginPrintTasks ();
        }
        #endregion
        #region IDispose

        protected override void Dispose (bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose ();
            }
            base.Dispose (disposing);
        }
        #endregion

        #region Component Designer generated code
        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            this.SuspendLayout ();
            // 
            // DsiParameterList
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Name = "DsiParameterList";
            this.ResumeLayout (false);

        }
        #endregion
    }
}

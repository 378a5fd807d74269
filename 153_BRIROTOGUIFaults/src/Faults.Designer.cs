using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using BRIROTO.GUI.IBaseUserControl;
using ElnoVan;
using System.ComponentModel;

namespace BRIROTO.GUI.Faults
{
    public class Faults : UserControl, IBaseUserControl.IBaseUserControl
    {
        ModulePort m_currentModulePort;

        /// <summary>
        /// Preferred size for our caller to size us properly
        /// </summary>
        protected Size m_preferredSize = new Size();

        private IContainer components;

        public Faults()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns the requested dimensions
        /// </summary>
        public override Size GetPreferredSize(Size proposedSize)
        {
            return m_preferredSize;
        }

        public virtual ModulePort CurrentModulePort
        {
            get { return m_currentModulePort; }
            set { m_currentModulePort = value; }
        }

        /// <summary>
        /// Sets and delives the long full name of the control
        /// Gets - The long full name of the control
        /// </summary>
        public string DisplayTitle { get; protected set; }

        /// <summary>
        /// Sets display text for the current control.  This allows
        /// us to place additional instructions while the control
        /// is active. The Control must be refreshed for the text
        /// to appear
        /// </summary>
        public string DisplayCaption { get; set; }

        /// <summary>
        /// Used by the HelpView.... it allows us to change the help
        /// view as the user interacts with the UserControl.... so
        /// Please include the state that the control is in....
        /// </summary>
        public string HelpContext { get; protected set; }

        protected bool IsPeripheral {get; set;}

        /// <summary>
        /// Contains the data required to print this module's information.
        /// </summary>
        protected PrintData PrintData { get; set; }

        /// <summary>
        /// Call this method when exiting this control to ensure
        /// it is OK to exit
        /// </summary>
        /// <returns></returns>
        public bool isOKToClose()
        {
            return true;
        }

        /// <summary>
        /// Event fired when the control's HelpContext changes.
        /// </summary>
        public event EventHandler OnHelpContextChanged;

        /// <summary>
        /// Sets up the grid of a fault queue: read-only, whole rows selected, no row headers, a column a header (the
        /// third, the text, fills the width); the code column (the second) takes the width the settings keep, if any.
        /// </summary>
        protected static void SetUpQueueGrid(DataGridView grid, int codeWidth, params string[] headers)
        {
            grid.Name = "gridFaults";
            grid.AllowUserToAddRows = false;
            grid.AllowUserToDeleteRows = false;
            grid.ReadOnly = true;
            grid.RowHeadersVisible = false;
            grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            grid.Dock = DockStyle.Fill;
            foreach (string header in headers)
                grid.Columns.Add(header, header);
            grid.Columns[2].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            if (codeWidth > 0)
                grid.Columns[1].Width = codeWidth;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleMode = AutoScaleMode.Inherit;
            this.BackColor = Color.White;
            this.Name = "Faults";
            this.ResumeLayout(false);
        }
    }

    /// <summary>
    /// Data used to track and format printing of the Faults and/or Alarms
    /// </summary>
    public class PrintData : IPrintData
    {
        private string m_baseTitle;
        private string m_faultText;

        public PrintData()
        {
            ColumnLefts = new List<int>();
            ColumnWidths = new List<int>();
            HeaderHeight = 0;
            ColumnsToPrint = 3;

            StringFormat = new StringFormat();
            StringFormat.Alignment = StringAlignment.Near;
            StringFormat.Trimming = StringTrimming.EllipsisCharacter;

            CellHeight = 22;
            RowsPerPage = 0;
            TotalWidth = 0;
            PageNumber = 1;
            NumberOfPages = 1;
            NewPage = true;
            RowPosition = 0;
            PrintSelections = PrintSelection.None;
        }

        /// <summary>
        /// Changes the present print status to reflect changes in the PrintSelection. Alarms are
        /// printed after Faults, so the print status toggles between the two when necessary.
        /// </summary>
        public void IncrementPrintStatus()
        {
            if (PrintStatus == PrintSelection.Faults)
            {
                PrintStatus = EnumHelper.IsBitSetUInt08(PrintSelections, PrintSelection.Alarms) ? PrintSelection.Alarms : PrintSelection.None;
            }
            else
            {
                PrintStatus = PrintSelection.None;
            }

            ColumnLefts.Clear();
            ColumnWidths.Clear();
            HeaderHeight = 0;
            CellHeight = 22;
            TotalWidth = 0;
            RowPosition = 0;
        }

        private void UpdatePrintTitle()
        {
        }

        public int TotalWidth { get; set; }
        public int RowPosition { get; set; }
        public bool NewPage { get; set; }
        public int PageNumber { get; set; }
        public int NumberOfPages { get; set; }
        public StringFormat StringFormat { get; set; }
        public List<int> ColumnLefts { get; set; }
        public List<int> ColumnWidths { get; set; }
        public int CellHeight { get; set; }
        public int RowsPerPage { get; set; }
        public int HeaderHeight { get; set; }
        public int ColumnsToPrint { get; set; }
        public PrintSelection PrintSelections { get; set; }
        public PrintSelection PrintStatus { get; set; }
        public string PrintTitle 
        {
            get
            {
                var selectionString = string.Empty;

                if (PrintStatus == PrintSelection.Faults)
                {
                    selectionString = m_faultText;
                }
                else if (PrintStatus == PrintSelection.Alarms)
                {
                    selectionString = My.Resources.Resources.Alarms;
                }

                return selectionString + m_baseTitle;
            }
            set
            {
                var cleansedTitle = value.Replace("*", "");
                var selectionText = cleansedTitle.Substring(0, cleansedTitle.IndexOf('-'));
                m_faultText = selectionText.TrimEnd(' ');
                m_baseTitle = " " + cleansedTitle.Remove(0, cleansedTitle.IndexOf('-'));
            }
        }
        public string PrintTime { get; set; }
        public Font Font { get; set; }
    }

    public interface IPrintData
    {
        int TotalWidth { get; }
        int RowPosition { get; }
        bool NewPage { get; }
        int PageNumber { get; }
        int NumberOfPages { get; }
        StringFormat StringFormat { get; }
        List<int> ColumnLefts { get; }
        List<int> ColumnWidths { get; }
        int CellHeight { get; }
        int RowsPerPage { get; }
        int HeaderHeight { get; }
        int ColumnsToPrint { get; }
        PrintSelection PrintSelections { get; }
        PrintSelection PrintStatus { get; }
        string PrintTitle { get; }
        string PrintTime { get; }
        Font Font { get; }
    }

    [Flags]
    public enum PrintSelection : byte
    {
        Faults = 0x01,
        Alarms = 0x02,
        None = 0x08
    }

}

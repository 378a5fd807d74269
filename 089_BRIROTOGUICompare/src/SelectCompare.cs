/*
 * Defines the compare choices and a modal dialog that collects them. Each radio button carries its
 * CompareType or CompareMode in Tag, and the CheckedChanged handlers copy the Tag of the button
 * raising the event into m_compareOptions. GetChoice shows the dialog and returns that struct
 * unless the user cancels. The constructors chain, so the preselection runs first, then any
 * exclusions, and the help host is stored last.
 */
using System;
using System.Windows.Forms;

using ElnoVan;
using BRIROTO.BasicObjects;

namespace BRIROTO.GUI.Compare
{
    public enum CompareCategory
    {
        DeviceInfo,
        Parameters,
        Diagnostics,
        ProcessDisplay,
        IO,
        Communications,
        DeviceLogix,
        CustomGroup,
        Process = ProcessDisplay,
        // Names the DSI compare uses.
        General = DeviceInfo, Parameter = Parameters, Diagnostic = Diagnostics, Communication = Communications,
    }


    public enum DiagnosticState
    {
        Online,
        Offline,
        Dne,
        Connected = Online,
        NotConnected = Offline,
        Unknown = Dne,
        // Names the DSI compare uses: online and connected; no state read (no module).
        Ok = Online, NotValid = Dne,
    }

    /// <summary>
    /// Flags, so excludeCompare can name several types at once, such as Default | Online.
    /// </summary>
    [Flags]
    public enum CompareType : byte
    {
        None = 0,
        Default = 0x01,
        Online = 0x02,
        File = 0x04,
        ToDefault = Default,
        ToOnline = Online,
        ToFile = File,
        Unknown = None,
    }

    public enum CompareMode
    {
        None,
        AllPorts,
        ThisPort,
        EntireDevice = AllPorts,
        ThisPortOnly = ThisPort,
    }

    public struct CompareOptions
    {
        public CompareType SelectedCompareType;
        public CompareMode SelectedCompareMode;
    }

    public interface ICompareControl
    {
        void FilterReadOnly(bool showReadOnly);
        void UpdateFormatting();
    }

    public partial class SelectCompare : Form
    {
        CompareOptions m_compareOptions;
        IBaseUserControl.IUDCHost m_udchost;

        /// <summary>
        /// Of defaultSelection only the mode is used: AllPorts preselects AllPorts, and None or
        /// ThisPort preselect ThisPort.
        /// </summary>
        public SelectCompare(CompareOptions defaultSelection)
            : base()
        {
            InitializeComponent();

            m_compareOptions = new CompareOptions();
            // Matches the designer, where the Default button starts checked before its handler is
            // attached.
            m_compareOptions.SelectedCompareType = CompareType.Default;
            m_compareOptions.SelectedCompareMode = CompareMode.None;

            // Tags must be set before any Checked change, since checking a button raises a handler
            // that casts its Tag.
            CT_CompareToDefault.Tag = CompareType.Default;
            CT_CompareToFile.Tag = CompareType.File;
            CT_CompareToOnline.Tag = CompareType.Online;
            CM_CompareAllPorts.Tag = CompareMode.AllPorts;
            CM_CompareThisPort.Tag = CompareMode.ThisPort;

            if (defaultSelection.SelectedCompareMode == CompareMode.AllPorts)
                CM_CompareAllPorts.Checked = true;
            else
                CM_CompareThisPort.Checked = true;
        }

        public SelectCompare(CompareOptions defaultSelection, CompareType excludeCompare)
            : this(defaultSelection)
        {
            // An excluded type is hidden and disabled; if it is Default, another available type
            // becomes the preselected choice.
            if ((excludeCompare & CompareType.File) == CompareType.File)
            {
                CT_CompareToFile.Visible = false;
                CT_CompareToFile.Enabled = false;
            }

            if ((excludeCompare & CompareType.Default) == CompareType.Default)
            {
                CT_CompareToDefault.Visible = false;
                CT_CompareToDefault.Enabled = false;
                // Unchecking raises compareType_CheckedChanged, which stores Default, so None is
                // written right after.
                CT_CompareToDefault.Checked = false;
                m_compareOptions.SelectedCompareType = CompareType.None;
            }

            if ((excludeCompare & CompareType.Online) == CompareType.Online)
            {
                CT_CompareToOnline.Visible = false;
                CT_CompareToOnline.Enabled = false;
            }

            // Picks a replacement for Default: Online if still enabled, else File, else the type
            // stays None. Example: excluding Default | Online checks File and stores File.
            if ((excludeCompare & CompareType.Default) == CompareType.Default)
            {
                if (CT_CompareToOnline.Enabled)
                {
                    // Checking also raises the handler, which stores the same value.
                    CT_CompareToOnline.Checked = true;
                    m_compareOptions.SelectedCompareType = CompareType.Online;
                }
                else if (CT_CompareToFile.Enabled)
                {
                    CT_CompareToFile.Checked = true;
                    m_compareOptions.SelectedCompareType = CompareType.File;
                }
            }
        }

        public SelectCompare(CompareOptions defaultSelection, IBaseUserControl.IUDCHost host)
            : this(defaultSelection)
        {
            m_udchost = host;
        }

        public SelectCompare(CompareOptions defaultSelection, CompareType excludeCompare, IBaseUserControl.IUDCHost host)
            : this(defaultSelection, excludeCompare)
        {
            m_udchost = host;
        }

        private CompareOptions SelectedCompareOptions { get { return m_compareOptions; } }

        /// <summary>
        /// Only DialogResult.Cancel counts as cancellation; any other result returns success with
        /// the options gathered by the handlers.
        /// </summary>
        public ResponseMessage<CompareOptions> GetChoice(IWin32Window topWindow)
        {
            DialogResult dlgResult = this.ShowDialog();

            if (dlgResult == DialogResult.Cancel)
                return new ResponseMessage<CompareOptions>(ResultInfo.GetCanceledResult());

            ResponseMessage<CompareOptions> response = new ResponseMessage<CompareOptions>();
            response.ResponseData = this.SelectedCompareOptions;
            response.ResultInfo = ResultInfo.GetSuccessResult();
            return response;
        }

        private void compareType_CheckedChanged(object sender, EventArgs e)
        {
            m_compareOptions.SelectedCompareType = (CompareType)(sender as RadioButton).Tag;
        }

        private void compareMode_CheckedChanged(object sender, EventArgs e)
        {
            m_compareOptions.SelectedCompareMode = (CompareMode)(sender as RadioButton).Tag;
        }

        public string HelpContext { get { return "CompareChoice"; } }

        private void SelectCompare_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            // Help is shown only when a host came through one of the constructors that take one.
            if (m_udchost.IsNotNull())
                m_udchost.DisplayHelpTopic(HelpContext);
        }
    }
}

/*
 * Hosts the settings home page: a header showing the current application's platform, a four-entry
 * navigation tree, and a content area that shows one editor at a time. After construction,
 * InitializeEditor reads the current application from the project organization service, fills the
 * header, sets it as DataContext, and then builds the tree. Selecting a node creates the matching
 * editor on first use and keeps it in a field, so later selections reuse it. Toolbar buttons
 * forward to the same service or to help, clipboard commands reach only the Languages editor, and
 * report data comes from the Communication editor when it exists. ValidityConverter turns a bool
 * into localized True or False text.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Data;
using System.Windows.Automation.Peers;

using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

using JALROTIX.CommonLibrary.Data.DataServer;
using JALROTIX.CommonLibrary.Data.CommLibLoader;
using JALROTIX.CommonLibrary.Data.CommLibData;
using JALROTIX.CommonLibrary.Runtime.ApplicationManager;
using JALROTIX.CommonLibrary.Runtime.ErrorMessageManager;
using JALROTIX.CommonLibrary.Runtime.Automation;
using JALROTIX.CommonLibrary.Runtime.Symbol;
using JALROTIX.CommonLibrary.Communication;
using JALROTIX.CommonLibrary.Runtime.Language;
using JALROTIX.PVcReportViewerLibrary;
using JALROTIX.CommonLibrary.Common;
using JALROTIX.PVcBridgePackage.Interfaces;
using JALROTIX.PVcPrjOrgPackage.Interfaces;
using JALROTIX.PVcValidationLibrary;
using JALROTIX.CommonLibrary.Variants;
using System.Windows.Controls.Primitives;
using JALROTIX.PVcSettingsPackage.Communication;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


using DataGridViewButtonColumn = System.Windows.Forms.DataGridViewButtonColumn;
using DataGridViewCellStyle = System.Windows.Forms.DataGridViewCellStyle;
using DataGridView = System.Windows.Forms.DataGridView;
#endregion


namespace JALROTIX.PVcSettingsPackage
{
    #region TreeViewModel

    /// <summary>
    /// One node of the settings tree; its key decides which editor
    /// SettingsTreeView_SelectedItemChanged shows.
    /// </summary>
    public class TreeViewModel
    {
        /// <summary>
        /// Communication starts at 0 and the rest follow in order; PopulateTreeView adds the nodes
        /// in this same order.
        /// </summary>
        public enum items
        {
            Communication = 0,
            UserAccount,
            Languages,
            Advanced
        };
        public string displayName { get; set; }
        public items key { get; set; }
        /// <summary>
        /// Only the Communication node starts with this set to true.
        /// </summary>
        public bool isSelected { get; set; }
    }
    #endregion TreeViewModel

    #region UI

    /// <summary>
    /// Interaction logic for SettingsHomePageWPF.xaml
    /// </summary>
    public partial class SettingsHomePageWPF : System.Windows.Controls.UserControl
    {
        #region Static variables
        /// <summary>
        /// Semicolon-separated paths into the communication JSON, in the form CommsConfigReader
        /// walks segment by segment.
        /// </summary>
        const string CHANNEL_PATH = "Project;ChannelList;Channel";
        const string SERIAL_PATH = "Project;ChannelList;Channel;Serial";

        const string ENETENCAPS_PATH = "Project;ChannelList;Channel;EthernetEncapsulation";
        const string UENETENCAPS_PATH = "Project;ChannelList;Channel;UnsolicitedEthernetEncapsulation";

        const string ENETENCAPS = "EthernetEncapsulation";
        const string UENETENCAPS = "UnsolicitedEthernetEncapsulation";
        const string SAVE_NETWORKADAPTER_DEFAULT = "{\"NetworkAdapter\":\"Default\"}";
        #endregion

        #region Public variables
        /// <summary>
        /// The four editors stay null until their tree node is first selected. After that each
        /// instance is kept and reused, so its state survives switching between nodes.
        /// </summary>
        public CommunicationEditorWPF m_CommunicationEditorWPF;
        public LanguagesEditorWPF m_LanguagesEditorWPF;
        public SecurityEditorWPF m_SecurityEditorWPF;
        public AdvancedSettingsEditorWPF m_AdvancedSettingsEditorWPF;
        /// <summary>
        /// Window passed in through the constructor and handed to the service as the owner when
        /// downloading the application.
        /// </summary>
        public System.Windows.Forms.IWin32Window parentWindow;
        #endregion

        #region Private variables

        /// <summary>
        /// Frees the GDI bitmap handle that CreateBitmapSourceFromBitmap obtains from GetHbitmap.
        /// </summary>
        [DllImport("gdi32.dll", EntryPoint = "DeleteObject")]
        private static extern bool DeleteObject(IntPtr hObject);


        #endregion Private variables

        #region private member functions

        private string _curChoice = string.Empty;
        System.Drawing.Font font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f, System.Drawing.FontStyle.Bold);
        #region "GUI Components"
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
        private System.Windows.Forms.Panel _SettingTitlePanel = new System.Windows.Forms.Panel();
        private System.Windows.Forms.DataGridView _pvcSettingGridView = new System.Windows.Forms.DataGridView();
        private System.Windows.Forms.Panel _twoButtonPanel = new System.Windows.Forms.Panel();
        private System.Windows.Forms.DataGridView _controllerGridView = new System.Windows.Forms.DataGridView();
        private System.Windows.Forms.Label _promptMessageLabel = new System.Windows.Forms.Label();
        private System.Windows.Forms.Label _controllerLabel = new System.Windows.Forms.Label();
        private System.Windows.Forms.Panel _panelCheckEthernetEncap = new System.Windows.Forms.Panel();
        private System.Windows.Forms.Button _writeOptiButton = new System.Windows.Forms.Button();
        private System.Windows.Forms.Label _settingTitleLabel = new System.Windows.Forms.Label();
        private System.Windows.Forms.Button _buttonEtherEncaps = new System.Windows.Forms.Button();
        private System.Windows.Forms.Label label1 = new System.Windows.Forms.Label();
        private System.Windows.Forms.CheckBox _EncapsuCheckBox = new System.Windows.Forms.CheckBox();
        private System.Windows.Forms.Button _addControllerButton = new System.Windows.Forms.Button();
        private System.Windows.Forms.Button _deleteControllersButton = new System.Windows.Forms.Button();
        #endregion

        #endregion

        #region Public member functions

        /// <summary>
        /// Stores the owner window before InitializeComponent builds the XAML tree.
        /// InitializeEditor must be called afterwards to fill the header and the tree.
        /// </summary>
        public SettingsHomePageWPF(System.Windows.Forms.IWin32Window window)
        {
            parentWindow = window;
            InitializeComponent();

        }
        public void InitializeEditor()
        {
            // With no project organization service, the header stays unset but the tree is still
            // built.
            IPVcPrjOrgService pvcOrgSvc = Package.GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
            if (pvcOrgSvc != null)
            {
                PVcApplication pvcApp = pvcOrgSvc.GetCurrentApplicationInfo();
                // With no current application the method returns before PopulateTreeView, so the
                // tree stays empty.
                if (pvcApp == null)
                    return;

                // Setting DataContext lets XAML bindings read members of the current application.
                this.DataContext = pvcApp;

                JALROTIX.CommonLibrary.Runtime.SystemInfo.PlatformTypeEnum platform = pvcApp.Platform.PlatformType;

                m_Title.Content = pvcApp.Platform.PlatformName.PlatformDisplayName;

                this._lblVersion.Content = pvcApp.Version;

                // The platform image is copied into a new Bitmap and converted to a WPF
                // BitmapSource for the Image control.
                m_TerminalImage.Source = CreateBitmapSourceFromBitmap(new Bitmap(pvcApp.Platform.PlatformImageLarge));
            }

            PopulateTreeView();

        }
        #endregion TreeView Population

        public static BitmapSource CreateBitmapSourceFromBitmap(Bitmap bitmap)
        {
            if (bitmap == null)
                throw new ArgumentNullException("bitmap");

            // GetHbitmap creates a separate GDI handle that has to be released with DeleteObject.
            // The finally block frees it whether or not the conversion throws.
            var hBitmap = bitmap.GetHbitmap();

            try
            {
                // Int32Rect.Empty converts the whole bitmap, and IntPtr.Zero supplies no palette.
                return System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
                    hBitmap,
                    IntPtr.Zero,
                    Int32Rect.Empty,
                    BitmapSizeOptions.FromEmptyOptions());
            }
            finally
            {
                DeleteObject(hBitmap);
            }
        }

        #region Command Processing

        #region Toolbar events

        /// <summary>
        /// This will invoke the help file for the platform 
        /// </summary>
        private void helpBtn_Click(object snder, RoutedEventArgs e)
        {
            IPVcPrjOrgService pvcOrgSvc = Package.GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
            if (pvcOrgSvc == null)
                return;

            // The generic shell uses the application's own help. Inside the Visual Studio shell,
            // the topic is opened through DTE by its F1 keyword. A missing service, DTE or Help
            // object makes the click do nothing.
            if (pvcOrgSvc.GetPVcShellEnvironment() == PVcShellEnvironment.GenericPVc)
            {
                PVcApplication.InvokeHelp();
            }
            else
            {

                //Create a DTE 2 instance
                EnvDTE80.DTE2 dte2 =
                    Package.GetGlobalService(typeof(SDTE)) as EnvDTE80.DTE2;
                if (dte2 != null)
                {
                    Microsoft.VisualStudio.VSHelp.Help helpFile;
                    helpFile = dte2.GetObject("Help") as Microsoft.VisualStudio.VSHelp.Help;

                    if (helpFile != null)
                    {
                        //Navigate to the topic and open its Help topic.
                        helpFile.DisplayTopicFromF1Keyword("PVc_DesignStation_main");
                    }
                }
            }
        }

        private void downloadBtn_Click(object sender, RoutedEventArgs e)
        {
            IPVcPrjOrgService pvcOrgSvc = Package.GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
            if (pvcOrgSvc == null)
                return;

            // Passes an empty string together with the owner window stored by the constructor.
            pvcOrgSvc.DownloadApplicationToPvc(string.Empty, parentWindow);
        }

        /// <summary>
        /// Report generation is handed to the project organization service; nothing happens if that
        /// service is missing.
        /// </summary>
        private void generateReportBtn_Click(object sender, RoutedEventArgs e)
        {
            IPVcPrjOrgService pvcOrgSvc = Package.GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
            if (pvcOrgSvc == null)
                return;

            pvcOrgSvc.GenerateApplicationReport();
        }

        /// <summary>
        /// Validation is handed to the project organization service; nothing happens if that
        /// service is missing.
        /// </summary>
        private void validateBtn_Click(object sender, RoutedEventArgs e)
        {
            IPVcPrjOrgService pvcOrgSvc = Package.GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
            if (pvcOrgSvc == null)
                return;

            pvcOrgSvc.ValidateApplication();
        }
        #endregion


        #endregion Command Events

        //Populate TreeView with Communication, User Account, Languages and Advanced Items.
        private void PopulateTreeView() 
        {
            // Builds four nodes in a fixed order with Communication preselected. Assigning
            // ItemsSource last replaces any earlier list, so calling this again rebuilds the tree.
            List<TreeViewModel> treeViewModelEntryItems = new List<TreeViewModel>();

            //create Communication Items
            TreeViewModel communicationItem = new TreeViewModel();
            communicationItem.displayName = PVcSettingsPkgStrRes.Communication;
            communicationItem.key = TreeViewModel.items.Communication;
            communicationItem.isSelected = true;

            //create Security Items.
            TreeViewModel userAccountsItem = new TreeViewModel();
            userAccountsItem.displayName = PVcSettingsPkgStrRes.UserAccount;
            userAccountsItem.key = TreeViewModel.items.UserAccount;
            userAccountsItem.isSelected = false;

            //create Language Items.
            TreeViewModel languageSettingItem = new TreeViewModel();
            languageSettingItem.displayName = PVcSettingsPkgStrRes.Languages;
            languageSettingItem.key = TreeViewModel.items.Languages;
            languageSettingItem.isSelected = false;

            //create Advanced Items.
            TreeViewModel advancedItem = new TreeViewModel();
            advancedItem.displayName = PVcSettingsPkgStrRes.Advanced;
            advancedItem.key = TreeViewModel.items.Advanced;
            advancedItem.isSelected = false;

            treeViewModelEntryItems.Add(communicationItem);
            treeViewModelEntryItems.Add(userAccountsItem);
            treeViewModelEntryItems.Add(languageSettingItem);
            treeViewModelEntryItems.Add(advancedItem);

            this.SettingsTreeView.ItemsSource = treeViewModelEntryItems;
        }

        private void SettingsTreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // The selected node is cast back to TreeViewModel, because ItemsSource holds only
            // those objects.
            TreeViewModel selectedItem = (TreeViewModel)this.SettingsTreeView.SelectedItem;

            // Each case creates its editor on the first visit, then puts it in ControlContrainer.
            // The previous editor is only removed from view; its field still holds it.
            switch (selectedItem.key)
            {
                case TreeViewModel.items.Communication:
                    if (m_CommunicationEditorWPF == null)
                        m_CommunicationEditorWPF = new CommunicationEditorWPF();
                    this.ControlContrainer.Content = m_CommunicationEditorWPF;
                    break;
                case TreeViewModel.items.Languages:
                    {
                        if (m_LanguagesEditorWPF == null)
                            m_LanguagesEditorWPF = new LanguagesEditorWPF();
                        this.ControlContrainer.Content = m_LanguagesEditorWPF;
                    }
                    break;
                case TreeViewModel.items.UserAccount:
                    {
                        if (m_SecurityEditorWPF == null)
                        {
                            m_SecurityEditorWPF = new SecurityEditorWPF();
                        }
                        this.ControlContrainer.Content = m_SecurityEditorWPF;
                    }
                    break;
                case TreeViewModel.items.Advanced:
                    {
                        if (m_AdvancedSettingsEditorWPF == null)
                        {
                            m_AdvancedSettingsEditorWPF = new AdvancedSettingsEditorWPF();
                        }
                        this.ControlContrainer.Content = m_AdvancedSettingsEditorWPF;

                    }
                    break;
            }
        }

        #region public functions

        ///Invoked to retrive datatable object and other required values for report generation
        public void GetCommDataSets(out DataTable pvcCommSettingsDS, out DataTable controllerSettingsDS, out string protocol, out string connection, ref ReportSettings pvcReportSettings, ref ReportSettings contReportSettings)
        {
            // Create empty tables first just in case if we return early because of error.
            pvcCommSettingsDS = new DataTable();
            controllerSettingsDS = new DataTable();
            protocol = "";
            connection = "";
           
            // If the Communication editor was never opened, callers get empty tables and empty
            // protocol and connection strings, and both ReportSettings stay as they were passed
            // in.
            if(m_CommunicationEditorWPF !=null)
                m_CommunicationEditorWPF.GetCommDataSets(out pvcCommSettingsDS, out controllerSettingsDS, out protocol, out connection, ref pvcReportSettings, ref contReportSettings);  
        }
        #endregion

        #region --Copy Cut and paste support
        public bool CanCopy()
        {
            // Clipboard commands apply only to the Languages node, and other nodes give false. A
            // missing tree or a missing Languages editor also gives false and writes a trace
            // message.
            bool retVal = false;

            if (this.SettingsTreeView != null)
            {
                // SelectedItem is null when no node is selected, and then the command reports
                // false.
                TreeViewModel treeview = (TreeViewModel)this.SettingsTreeView.SelectedItem;

                if (treeview != null && treeview.key == TreeViewModel.items.Languages)
                {

                    if (m_LanguagesEditorWPF != null)
                    {
                        retVal = m_LanguagesEditorWPF.CanCopy();
                    }
                    else
                    {
                        Trace.WriteLine("SettingsHomePageWPF::CanCopy() ****LanguagesEditorWPF Not Yet created,can't launch Copy Command");
                    }
                }
            }
            else
            {
                Trace.WriteLine("SettingsHomePageWPF::CanCopy() ****SettingsTreeView Not Yet created,can't launch Copy Command");
            }
            return retVal;
        }

        /// <summary>
        /// Forwards to the Languages editor only when the Languages node is selected. For other
        /// nodes nothing happens, and a missing editor or tree only writes a trace message.
        /// </summary>
        public void Copy()
        {
            if (this.SettingsTreeView != null)
            {
                TreeViewModel treeview = (TreeViewModel)this.SettingsTreeView.SelectedItem;

                if (treeview.key == TreeViewModel.items.Languages)
                {

                    if (m_LanguagesEditorWPF != null)
                    {
                        m_LanguagesEditorWPF.Copy();
                    }
                    else
                    {
                        Trace.WriteLine("SettingsHomePageWPF::Copy() ****LanguagesEditorWPF Not Yet created,can't launch Copy Command");
                    }
                }
            }
            else
            {
                Trace.WriteLine("SettingsHomePageWPF::Copy() ****SettingsTreeView Not Yet created,can't launch Copy Command");
            }
        }

        /// <summary>
        /// Same rule as CanCopy: only the Languages node with an existing editor can report true,
        /// and the answer comes from that editor.
        /// </summary>
        public bool CanCut()
        {
            bool retVal = false;

            if (this.SettingsTreeView != null)
            {
                TreeViewModel treeview = (TreeViewModel)this.SettingsTreeView.SelectedItem;
                if (treeview != null && treeview.key == TreeViewModel.items.Languages)
                {

                    if (m_LanguagesEditorWPF != null)
                    {
                        retVal = m_LanguagesEditorWPF.CanCut();
                    }
                    else
                    {
                        Trace.WriteLine("SettingsHomePageWPF::CanCut() ****LanguagesEditorWPF Not Yet created,can't launch Cut Command");
                    }
                }
            }
            else
            {
                Trace.WriteLine("SettingsHomePageWPF::CanCut() ****SettingsTreeView Not Yet created,can't launch Cut Command");
            }
            return retVal;
        }

        /// <summary>
        /// Cut uses the same routing as Copy and forwards to the Languages editor.
        /// </summary>
        public void Cut()
        {
            if (this.SettingsTreeView != null)
            {
                TreeViewModel treeview = (TreeViewModel)this.SettingsTreeView.SelectedItem;

                if (treeview.key == TreeViewModel.items.Languages)
                {

                    if (m_LanguagesEditorWPF != null)
                    {
                        m_LanguagesEditorWPF.Cut();
                    }
                    else
                    {
                        Trace.WriteLine("SettingsHomePageWPF::Cut() ****LanguagesEditorWPF Not Yet created,can't launch Cut Command");
                    }
                }
            }
            else
            {
                Trace.WriteLine("SettingsHomePageWPF::Cut() ****SettingsTreeView Not Yet created,can't launch Cut Command");
            }
        }

        /// <summary>
        /// Paste availability comes from the Languages editor alone, behind the same node check as
        /// CanCopy.
        /// </summary>
        public bool CanPaste()
        {
            bool retVal = false;
            if (this.SettingsTreeView != null)
            {
                TreeViewModel treeview = (TreeViewModel)this.SettingsTreeView.SelectedItem;
                if (treeview != null && treeview.key == TreeViewModel.items.Languages)
                {
                    if (m_LanguagesEditorWPF != null)
                    {
                        retVal = m_LanguagesEditorWPF.CanPaste();
                    }
                    else
                    {
                        Trace.WriteLine("SettingsHomePageWPF::CanPaste() ****LanguagesEditorWPF Not Yet created,can't launch Copy Command");
                    }
                }
            }
            else
            {
                Trace.WriteLine("SettingsHomePageWPF::CanPaste() ****SettingsTreeView Not Yet created,can't launch Copy Command");
            }
            return retVal;
        }

        /// <summary>
        /// Paste uses the same routing as Copy and forwards to the Languages editor.
        /// </summary>
        public void Paste()
        {
            if (this.SettingsTreeView != null)
            {
                TreeViewModel treeview = (TreeViewModel)this.SettingsTreeView.SelectedItem;
                if (treeview.key == TreeViewModel.items.Languages)
                {
                    if (m_LanguagesEditorWPF != null)
                    {
                        m_LanguagesEditorWPF.Paste();
                    }
                    else
                    {
                        Trace.WriteLine("SettingsHomePageWPF::Paste() ****LanguagesEditorWPF Not Yet created,can't launch Paste Command");
                    }
                }
            }
            else
            {
                Trace.WriteLine("SettingsHomePageWPF::Paste() ****SettingsTreeView Not Yet created,can't launch Paste Command");
            }
        }
        #endregion
    }

    #endregion UI

    #region Configuration

    /// <summary>
    /// Shows a bool binding value as the localized True or False string.
    /// </summary>
    public class ValidityConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType,
        object parameter, System.Globalization.CultureInfo culture)
        {
            // The unboxing cast requires value to be a boxed bool; null or any other type throws.
            if ((bool)value == true)
            {
                return PVcSettingsPkgStrRes.True;
            }
            else
            {
                return PVcSettingsPkgStrRes.False;
            }
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            // Conversion is one-way; a binding that writes back to its source gets
            // NotSupportedException.
            throw new NotSupportedException();
        }
    }

    #endregion
}

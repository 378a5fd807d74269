/*
 * Lets a user edit a RecipeVM's name, file name and status tag, and rolls the edits back if the
 * dialog is not confirmed. Save takes a snapshot of the three values, so it has to run after
 * DataContext is set and before editing starts. OK closes and keeps the edits. Cancel, or closing
 * any other way, leaves ClickedOK false and runs Restore. Restore writes the snapshot back when
 * any of txtName, txtFileName or cbbStatusTag differs from it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using JALROTIX.PVcRecipePackage.ViewModel;
using JALROTIX.PVcPrjOrgPackage.Interfaces;
using TELVEVIO.Common.ErrorHandling;

namespace JALROTIX.PVcRecipePackage
{
    /// <summary>
    /// Interaction logic for RecipeDetailDialog.xaml
    /// </summary>
    public partial class RecipeDetailDialog : Window
    {
        private string _name_backup;
        private string _filename_backup;
        private string _statustag_backup;
        private bool ClickedOK;

        public RecipeDetailDialog()
        {
            InitializeComponent();
        }

        void OnClickOK(object sender, RoutedEventArgs e)
        {
            ClickedOK = true;
            Close();
        }

        void OnClickCancel(object sender, RoutedEventArgs e)
        {
            Restore();
            Close();
        }

        public bool Save()
        {
            // DataContext must be a RecipeVM; otherwise ctxt is null and the next line throws. The
            // method returns true in every case.
            RecipeVM ctxt = DataContext as RecipeVM;
            _name_backup = ctxt.Name;
            _filename_backup = ctxt.FileName;
            _statustag_backup = ctxt.StatusTag;
            return true;
        }

        public void Restore()
        {
            if ( _name_backup != txtName.Text || 
                 _filename_backup !=  txtFileName.Text ||
                 _statustag_backup != cbbStatusTag.Text)
            {
                RecipeVM ctxt = DataContext as RecipeVM;
                ctxt.Name = _name_backup;
                ctxt.FileName = _filename_backup;
                ctxt.StatusTag = _statustag_backup;
            }
        }

        /// <summary>
        /// The Cancel path also ends here, because ClickedOK is still false, so Restore runs a
        /// second time against values it has already written back.
        /// </summary>
        void Window_Closed(object sender, EventArgs e)
        {
            if (!ClickedOK)
            {
                Restore();
                Close();
                ClickedOK = false;
            }

        }
    }
}

/*
 * WPF dialog code-behind for choosing which database languages to create; the choice is held in
 * Selection, and the OK and Cancel buttons close the window with DialogResult true or false.
 */
using System.Windows.Controls;

namespace BRIROTO.GUI.Correlation.SelectDevice
{
    //==========================================================================

    /// <summary>
    /// Interaction logic for SelectDatabaseLanguages.xaml
    /// </summary>
    public partial class SelectDatabaseLanguages
    {
        public DataModel.DbLanguagesToCreate Selection { get; set; }

        //----------------------------------------------------------------------

        public SelectDatabaseLanguages()
        {
            // The default is assigned before InitializeComponent loads the markup, so it is
            // already in place when the window's controls are created.
            Selection = DataModel.DbLanguagesToCreate.RecommendedLanguages;
            InitializeComponent();
        }

        //----------------------------------------------------------------------

        private void okButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            DialogResult = true;
            this.Close();
        }

        //----------------------------------------------------------------------

        private void cancelButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            DialogResult = false;
            this.Close();
        }
    }

    //==========================================================================
}

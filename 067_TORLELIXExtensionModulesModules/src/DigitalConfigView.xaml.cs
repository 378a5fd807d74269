/*
 * Builds a digital configuration view for one slot and binds it to a view model that is created on
 * the first GetControl call and then reused for every later view.
 */
using System.Windows;
using System.Windows.Controls;

namespace TORLELIX.ExtensionModules.Modules
{
    public class DigitalConfigViewCreator:PluginViewCreatorBase
    {

        public DigitalConfigViewCreator(int slotIndex)
        {
            slotIndex_ = slotIndex;
        }

        public override object GetControl()
        {
            DigitalConfigView dcv = new DigitalConfigView();
            // Creating the model only once means repeated views share the same settings.
            if (vm_ == null)
            {
                vm_ = new DigitalPluginViewModel(slotIndex_);
            }
            dcv.DataContext = vm_;
            return dcv;
        }

    }

    /// <summary>
    /// Interaction logic for DigitalConfigView.xaml
    /// </summary>
    public partial class DigitalConfigView : UserControl
    {
        public DigitalConfigView()
        {
            InitializeComponent();
            
        }
      
    }
}

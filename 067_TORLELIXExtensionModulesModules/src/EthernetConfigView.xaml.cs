/*
 * Builds the Ethernet configuration view for one slot. Its view model is created in the
 * constructor with the read-only flag, so each view returned by GetControl binds to that same
 * model. Delete resets the model's configuration before the base deletion runs.
 */
using TORLELIX.ExtensionModules.Modules.Ethernet;
using System.Windows;
using System.Windows.Controls;

namespace TORLELIX.ExtensionModules.Modules
{
    public class EthernetConfigViewCreator:PluginViewCreatorBase
    {
        private readonly bool isReadOnly_;
        public EthernetConfigViewCreator(int slotIndex,bool isReadOnly=false)
        {
            slotIndex_ = slotIndex;
            isReadOnly_ = isReadOnly;
            vm_ = new EthernetPluginViewModel(slotIndex_) { IsReadOnly = isReadOnly_ };
        }

        public override object GetControl()
        {
            EthernetConfigView ptc = new EthernetConfigView();
            // Runs only when vm_ is null, and then builds the model with the same slot and
            // read-only flag that the constructor used.
            if (vm_ == null)
            {
                vm_ = new EthernetPluginViewModel(slotIndex_) {  IsReadOnly = isReadOnly_ };
            }
            ptc.DataContext = vm_;
            return ptc;
        }

        public override void Delete()
        {
            vm_.ResetConfig();
            base.Delete();
        }

    }

    /// <summary>
    /// Interaction logic for EthernetConfigView.xaml
    /// </summary>
    public partial class EthernetConfigView : UserControl
    {
        public EthernetConfigView()
        {
            InitializeComponent();
        }
    }
}

using System.Drawing;
using System.Windows.Forms;

namespace BRIROTO.GUI.Utilities
{
  /// <summary>
  /// this is used to be a place to show a message box with out displaying your own UI(say when your plugin gets activated)
  /// </summary>
  public partial class InvisibleForm : Form
  {
    public InvisibleForm( )
    {
      InitializeComponent();
      // An empty region makes the window paint nothing, so it can own message boxes while staying
      // invisible.
      Region = new Region( new Rectangle( 0 , 0 , 0 , 0 ) );
    }
  }
}

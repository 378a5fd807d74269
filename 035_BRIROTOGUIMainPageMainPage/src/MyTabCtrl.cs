/*
 * A tab control created with the Win32 control-parent extended style, so dialog keyboard
 * navigation can move into its pages' child controls.
 */
using System.Windows.Forms;
namespace BRIROTO.GUI.MainPage.MainPage
{
	internal class MyTabCtrl : TabControl
	{

		public MyTabCtrl() : base()
		{
			
		}

		private int WS_EX_CONTROLPARENT = 0x10000;

		protected override CreateParams CreateParams {
			get {
				CreateParams cp = base.CreateParams;
				cp.ExStyle |= WS_EX_CONTROLPARENT;
				return cp;
			}
		}
	}
}

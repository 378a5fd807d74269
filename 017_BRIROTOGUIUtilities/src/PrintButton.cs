/*
 * Wraps one image button and re-raises its clicks as this control's own Click event.
 */
using System;
using System.Windows.Forms;
namespace BRIROTO.GUI.Utilities {
    public partial class PrintButton : UserControl {
        public PrintButton() {
            InitializeComponent();
        }

        private void button1_Click(object sender, EventArgs e) {
            base.InvokeOnClick(this, e);
        }
    }
}

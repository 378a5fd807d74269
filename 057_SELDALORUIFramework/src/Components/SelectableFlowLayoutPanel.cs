/*
 * Makes a flow layout panel take keyboard focus when it or any control inside it is clicked while
 * unfocused. The constructor hooks the panel's own click event and its control-added and
 * control-removed events. Each added control and its nested children get the same click handler,
 * which is detached again when the control is removed.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace SELDALOR.UI.Framework.Components {
	public class SelectableFlowLayoutPanel : FlowLayoutPanel {

		private System.ComponentModel.IContainer components;

		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			this.MouseClick += new MouseEventHandler(SelectableFlowLayoutPanel_MouseClick);
			this.ControlAdded += new ControlEventHandler(SelectableFlowLayoutPanel_ControlAdded);
			this.ControlRemoved += new ControlEventHandler(SelectableFlowLayoutPanel_ControlRemoved);
		}

		public SelectableFlowLayoutPanel() {
			InitializeComponent();
		}

		private void SelectableFlowLayoutPanel_MouseClick(object sender, MouseEventArgs e) {
			Control control = sender as Control;
			// A click on a control that already has focus leaves focus where it is.
			if (control != null && !control.Focused) {
				this.Focus();
			}
		}

		private void SelectableFlowLayoutPanel_ControlAdded(object sender, ControlEventArgs e) {
			AddMouseClickHandlerToControl(e.Control, SelectableFlowLayoutPanel_MouseClick);
		}

		private void SelectableFlowLayoutPanel_ControlRemoved(object sender, ControlEventArgs e) {
			RemoveMouseEventFromControl(e.Control, SelectableFlowLayoutPanel_MouseClick);
		}

		/// <summary>
		/// Recurses so that clicks on nested children also reach the panel.
		/// </summary>
		private void AddMouseClickHandlerToControl(Control control, MouseEventHandler handler) {
			control.MouseClick += handler;
			foreach(Control ctl in control.Controls) {
				AddMouseClickHandlerToControl(ctl, handler);
			}
		}

		private void RemoveMouseEventFromControl(Control control, MouseEventHandler handler) {
			control.MouseClick -= handler;
			foreach(Control ctl in control.Controls) {
				RemoveMouseEventFromControl(ctl, handler);
			}
		}
	}
}

using System.ComponentModel;

namespace BRIROTO.GUI.ParameterList.DsiParameterList
{
	public partial class DsiList
	{
		private IContainer components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (this.components != null))
			{
				this.components.Dispose();
			}

			if(disposing && !ReferenceEquals(this._timedUpdates, null))
			{
				this._timedUpdates.Dispose();
			}
			
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// DsiList
			// 
			base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.Name = "DsiList";
			this.ResumeLayout(false);
		}

		#endregion

	}
}

namespace BRIROTO.GUI.InfoControls.DsiInfoControls
{
	partial class Revision
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Revision));
			this.SuspendLayout();
			resources.ApplyResources(this, "$this");
			this.ResumeLayout(false);
		}

		#endregion
	}
}

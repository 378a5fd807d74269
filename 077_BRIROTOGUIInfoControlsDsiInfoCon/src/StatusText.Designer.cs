namespace BRIROTO.GUI.InfoControls.DsiInfoControls
{
	partial class StatusText
	{
		private System.ComponentModel.IContainer components = null;

		#region Component Designer generated code

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StatusText));
			this.SuspendLayout();
			resources.ApplyResources(this, "$this");
			this.UseMnemonic = false;
			this.ResumeLayout(false);
		}

		#endregion
	}
}

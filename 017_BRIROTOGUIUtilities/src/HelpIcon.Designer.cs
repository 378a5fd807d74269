namespace BRIROTO.GUI.Utilities
{
  partial class HelpIcon
  {
    private System.ComponentModel.IContainer components = null;

    protected override void Dispose( bool disposing )
    {
      if( disposing && ( components != null ) )
      {
        components.Dispose( );
      }
      base.Dispose( disposing );
    }

    #region Component Designer generated code

    private void InitializeComponent( )
    {
      this.components = new System.ComponentModel.Container( );
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( HelpIcon ) );
      this.pictureBox1 = new System.Windows.Forms.PictureBox( );
      this.toolTip1 = new System.Windows.Forms.ToolTip( this.components );
      ( (System.ComponentModel.ISupportInitialize)( this.pictureBox1 ) ).BeginInit( );
      this.SuspendLayout( );
      // 
      // pictureBox1
      // 
      this.pictureBox1.BackColor = System.Drawing.Color.Transparent;
      resources.ApplyResources( this.pictureBox1 , "pictureBox1" );
      this.pictureBox1.Image = global::BRIROTO.GUI.Utilities.Properties.Resources.Help;
      this.pictureBox1.Name = "pictureBox1";
      this.pictureBox1.TabStop = false;
      this.pictureBox1.Click += new System.EventHandler( this.pictureBox1_Click );
      // 
      // HelpIcon
      // 
      resources.ApplyResources( this , "$this" );
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add( this.pictureBox1 );
      this.Name = "HelpIcon";
      ( (System.ComponentModel.ISupportInitialize)( this.pictureBox1 ) ).EndInit( );
      this.ResumeLayout( false );
    }

    #endregion

    private System.Windows.Forms.PictureBox pictureBox1;
    private System.Windows.Forms.ToolTip toolTip1;
  }
}

using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using ElnoVan;

namespace BRIROTO.GUI.Utilities
{
  /// <summary>
  /// wrapper around the Help class showing a compiled help topic
  ///
  ///      <UserControl>
  ///			<HelpIcon url="Helpme.chm" TopicID="123"/>
  ///		</UserControl>
  /// </summary>
  public partial class HelpIcon : UserControl
  {
    private string m_url;
    private bool m_validHelp;

    static readonly Image m_disabledImage;

    static HelpIcon( )
    {
      // Copy of the help image that is drawn over in grey; the shared resource itself is left
      // untouched.
      var img = new Bitmap( Properties.Resources.Help );
      using( var g = Graphics.FromImage( img ) )
      {
        ControlPaint.DrawImageDisabled( g , Properties.Resources.Help , 0 , 0 , Color.Transparent );
      }
      m_disabledImage = img;
    }

    public HelpIcon( )
    {
      InitializeComponent();
    }

    /// <summary>
    /// go through and change the button underneath
    /// </summary>
    /// <param name="e"></param>
    protected override void OnEnabledChanged( EventArgs e )
    {
      base.OnEnabledChanged( e );
      // The enabled image shows only when help is valid and the control is enabled, matching the
      // URL setter.
      pictureBox1.Image = m_validHelp &&Enabled ? Properties.Resources.Help : m_disabledImage;
    }

    /// <summary>
    /// The Url to reference for the help topic
    /// </summary>
    public String URL
    {
      get { return m_url; }
      set
      {
        m_url = value;
        // Help counts as valid only for a non-empty path with no invalid path characters that
        // exists on disk; the check runs once per assignment, so a file added later is not seen
        // until URL is set again.
        m_validHelp = (value != null) &&
            value.Length > 0 &&
            value.IndexOfAny( Path.GetInvalidPathChars( ) ) == -1 &&
            File.Exists( value );

        pictureBox1.Image = m_validHelp && Enabled ? Properties.Resources.Help : m_disabledImage;
        if( m_validHelp )
        {
          toolTip1.SetToolTip( pictureBox1 , Properties.Resources.HasHelpInstalled );
        }
        else
        {
          toolTip1.SetToolTip( pictureBox1 , Properties.Resources.NoHelpInstalled );
        }
      }
    }

    /// <summary>
    /// TopicID
    /// </summary>
    public int TopicID { get; set; }

    private void pictureBox1_Click( object sender , EventArgs e )
    {
      int topicid = TopicID;
      string url = URL;
      // Clicking without valid help does nothing; the disabled image and the tooltip already tell
      // the user.
      if( !m_validHelp )
      {
        return;
      }
      // Opens the topic by number; without a topic id, the help file at its default page.
      if( topicid != 0 )
        Help.ShowHelp( this , url , HelpNavigator.TopicId , topicid.ToString( ) );
      else
        Help.ShowHelp( this , url );
    }
  }
}

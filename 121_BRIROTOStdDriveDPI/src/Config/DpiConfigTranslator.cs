using System;
using BRIROTO.DataModel;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.Config
{
  // Summary:
  //     Translator class for configuring a Dpi drive.
  public abstract class DpiConfigTranslator : Translator
  {
    private IDpiConfigConnection m_connection;

    /// <summary>
    /// Always reports the zero version, whatever the data source.
    /// </summary>
    public override Version DataSourceVersion { get { return Math2.Version0; } }

    protected IDpiConfigConnection ConfigConnection { get { return m_connection; } }

    // This is called when the translator is first created and also when it is cloned.
    // If there is any validation code that is required by both the constructor and the
    //  Clone methods then it should be placed in this virtual override.
    protected override void Initialize()
    {
      base.Initialize();
      // The cast gives null when the connection is not an IDpiConfigConnection, so
      // ConfigConnection can be null.
      m_connection = Connection as IDpiConfigConnection;
    }
  }
}

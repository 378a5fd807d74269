using Softing.OPCToolbox.Server;
using Softing.OPCToolbox;


namespace ZalveLia.OPC.DA
{
  /// <summary>
  /// Holds one server instance shared through a static field by every ZalveliaOPCDa object.
  /// </summary>
  public class ZalveliaOPCDa 
  {
    private static IsaOpcServer m_opcServer;
    public IsaOpcServer IsaOpcServer {
      get {
        return m_opcServer;
      }
    }


    /// <summary>
    /// Creates the OPC server.	
    /// </summary>
    public void CreateOpcServer ()
    {
      // Creates the server only on the first call; later calls keep the existing instance.
      if ( m_opcServer == null ) {
        m_opcServer = new IsaOpcServer ();
      }
    }



  }
}

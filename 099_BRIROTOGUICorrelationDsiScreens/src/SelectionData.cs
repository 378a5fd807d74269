/*
 * Carries the online DSI node and an error-check-load flag, both set only by the constructor.
 */
using System.Diagnostics.CodeAnalysis;
using BRIROTO.StdDrive.DSI;
using BRIROTO.BasicObjects;

namespace BRIROTO.GUI.Correlation.DsiScreens {
  public class SelectionData {
    public BRIROTO.StdDrive.DSI.IDsiNode OnlineNode { get; private set; }
    public bool ErrorCheckLoad { get; private set; }

    public SelectionData(IDsiNode onlineNode, bool errorCheckLoad) {
      OnlineNode = onlineNode;
      ErrorCheckLoad = errorCheckLoad;
    }
  }
}

namespace TorvaZa.ConnectedComponentsWorkbench.CCWHelpContext {
  using System;

  public sealed class CCWHelpContextProvider {

    private CCWHelpContextProvider() : base() { }

    static CCWHelpContextProvider() { Instance = new CCWHelpContextProvider(); }

    public static CCWHelpContextProvider Instance { get; private set; }

    /// <summary>
    /// Register the call back function for help context change notification
    /// </summary>
    public Action<string> SetHelpContextCallBack;

    /// <summary>
    /// Register the call back function for help context request
    /// </summary>
    public Action<string> DisplayHelpCallBack;


    public void SetKeyword(string keyword) {
      // Invoking is skipped while no host callback is registered, so calls before registration are
      // silently dropped.
      if (SetHelpContextCallBack != null) {
        SetHelpContextCallBack.Invoke(keyword);
      }
    }

    public void DisplayHelp(string keyword) {
      if (DisplayHelpCallBack != null) {
        DisplayHelpCallBack.Invoke(keyword);
      }
    }
  }

  public static class HelpTopicConstants {
    /// <summary>
    /// Fixed help collection identifiers in ms-help URL form.
    /// </summary>
    public const string ZalveliaCollectionName = @"ms-help://CCW.v10/CCW_Coll_ISa5_acf";
    public const string RACDCollectionName = @"ms-help://CCW.v10/Coll_RACDACP_Help";
  }
}

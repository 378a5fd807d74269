/*
 * Maps a controller name to a Micro800 family name by looking for an LC code inside it, and
 * returns an empty string when no code appears.
 */
using System;
using System.Linq;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;


namespace TorvaZa.ConnectedComponentsWorkbench.CCWUtilities
{
    public class ControllerType
    {
      private const string Is810 = "LC10";
      private const string Is820 = "LC20";
      private const string Is830 = "LC30";
      private const string Is850 = "LC50";
      private const string Micro810 = "Micro810";  
      private const string Micro820 = "Micro820";
      private const string Micro830 = "Micro830";
      private const string Micro850 = "Micro850";

      public static string GetControllerType(string ControllerName)
      {
        // The checks run in this order and the first match wins, so a name holding both LC10 and
        // LC50 yields Micro810; a null name throws from Contains.
        if (ControllerName.Contains(Is810))
          return Micro810;
        else if (ControllerName.Contains(Is820))
          return Micro820;
        else if (ControllerName.Contains(Is830))
          return Micro830;
        else if (ControllerName.Contains(Is850))
          return Micro850;
        return string.Empty;
      }
    }
}

/*
 * Turns a disable-clear-faults flag into a work result: true gives CanWork.Warning, false gives
 * CanWork.OK, and the flag stays readable afterwards.
 */
using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive
{
   public class OnlyClearFaultsResult:CanWorkResult
   {
      public bool DisableClearFaults { get; private set; }
      //===============================================================================================================
      public OnlyClearFaultsResult(bool disableClearFaults, ResultInfoErrorText text)
         : base(disableClearFaults ? CanWork.Warning : CanWork.OK, text)
      {
         DisableClearFaults = disableClearFaults;
      }
   }
}

using BRIROTO.BasicObjects;

namespace BRIROTO.DataModel
{
   /// <summary>
   /// Result used for updates that were skipped
   /// </summary>
   internal class SkippedResult : ResultInfo
   {
      /// <summary>
      /// The constructor is private, so Default is the only instance; it passes false to the base.
      /// </summary>
      private SkippedResult()
         : base(false)
      { }

      /// <summary>
      /// Shared instance of the skipped result
      /// </summary>
      public static readonly SkippedResult Default = new SkippedResult();
   }
}

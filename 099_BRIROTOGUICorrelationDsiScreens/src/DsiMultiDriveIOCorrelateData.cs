namespace BRIROTO.GUI.Correlation.DsiScreens
{
   using BRIROTO.BasicObjects;
   using BRIROTO.GUI.Compare.DsiScreens;
   using BRIROTO.StdDrive.DSI;

   /// <summary>
   /// Data class used to pass into one use screen to initialize the contents.
   /// </summary>
   public class DsiMultiDriveIOCorrelateData
   {
      /// <summary>
      /// Gets or sets the compare control that holds the two local data
      /// </summary>
      public DsiMultDriveIOCompare CompareControl { get; set; }

      /// <summary>
      /// Gets or sets the node on the MELVIZA station side.
      /// </summary>
      public IDsiNode Source { get; set; }

      /// <summary>
      /// Gets or sets the node on the drive side.
      /// </summary>
      public IDsiNode Target { get; set; }

      /// <summary>
      /// Gets or sets text display the data.
      /// </summary>
      public string SourceText { get; set; }

      /// <summary>
      /// Gets or sets text display the data.
      /// </summary>
      public string TargetText { get; set; }

      /// <summary>
      /// Gets or sets text to tell the user what will happen during the action.
      /// </summary>
      public string InfoText { get; set; }

      /// <summary>
      /// Gets or sets a value indicating whether the continue button will active
      /// to move on.
      /// </summary>
      public bool ContinueEnabled { get; set; }

      /// <summary>
      /// Gets or sets data used to publish long task data.
      /// </summary>
      public LongTaskData TaskData { get; set; }

      /// <summary>
      /// Gets or sets the result of the overall command.
      /// </summary>
      public ResultInfo Result { get; set; }
   }
}

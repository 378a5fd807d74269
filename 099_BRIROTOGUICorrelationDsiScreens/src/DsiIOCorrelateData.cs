namespace BRIROTO.GUI.Correlation.DsiScreens
{
   using BRIROTO.GUI.Compare.DsiScreens;
   using BRIROTO.StdDrive.DSI;
   using BRIROTO.StdDrive.DSI.CommIo;

   /// <summary>
   /// Data class used to pass into one use screen to initialize the contents.
   /// </summary>
   public class DsiIOCorrelateData
   {
      /// <summary>
      /// Gets or sets the compare control that holds the two local data
      /// </summary>
      public DsiIOCompare CompareControl { get; set; }

      /// <summary>    
      /// Gets or sets source data class. (from)
      /// </summary>    
      public IHsDsiCommIoClass Source { get; set; }

      /// <summary>    
      /// Gets or sets target data class.  (to)   
      /// </summary>    
      public IHsDsiCommIoClass Target { get; set; }

      /// <summary>    
      /// Gets or sets source data class extensions. (from)
      /// </summary>    
      public IDsiDpiExtensions SourceDsiDpiExtensions { get; set; }

      /// <summary>    
      /// Gets or sets target data class extensions. (to)
      /// </summary>    
      public IDsiDpiExtensions TargetDsiDpiExtensions { get; set; }

      /// <summary>
      /// Gets or sets text display the data.
      /// </summary>
      public string SourceText { get; set; }

      /// <summary>
      /// Gets or sets text display the data.
      /// </summary>
      public string TargetText { get; set; }

      /// <summary>
      /// Gets or sets a value indicating whether the continue button will active
      /// to move on.
      /// </summary>
      public bool ContinueEnabled { get; set; }
   }
}

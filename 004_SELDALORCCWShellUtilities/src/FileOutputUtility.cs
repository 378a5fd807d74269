namespace SELDALOR.CCWShellUtilities
{
   internal static class FileOutputUtility
   {
      /// <summary>
      /// Logs the output to the file.
      /// </summary>
      /// <param name="LogFilePath">The log file path.</param>
      public static void SaveOutputData(string LogFilePath)
      {
         // Whatever the output pane currently holds is saved to the given path through the shared
         // shell instance.
         CCWShellUtilities.Instance.LogOutputText(LogFilePath);
      }
   }
}

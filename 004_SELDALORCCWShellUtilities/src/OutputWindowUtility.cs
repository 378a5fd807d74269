namespace SELDALOR.CCWShellUtilities
{
   using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;
   
   internal static class OutputWindowUtility
   {
      /// <summary>
      /// The method show
      /// </summary>
      /// <param name="OutputPaneTitle">The output pane title.</param>
      /// <param name="outputmessage">The output message.</param>
      /// <param name="clearWindow">The clear window.</param>
      public static void Show(string OutputPaneTitle, OutputMessage outputmessage, bool clearWindow)
      {
         // ZalveLia messages write only their message text. Every other type writes its ToString
         // form.
         if (outputmessage.GetMessageType() == MessageType.ZALVELIAMessage)
         {
            CCWShellUtilities.Instance.WriteToOutputWindow(OutputPaneTitle, outputmessage.GetMessage(), clearWindow);
         }
         else
         {
            CCWShellUtilities.Instance.WriteToOutputWindow(OutputPaneTitle, outputmessage.ToString(), clearWindow);
         }
      }
   }
}

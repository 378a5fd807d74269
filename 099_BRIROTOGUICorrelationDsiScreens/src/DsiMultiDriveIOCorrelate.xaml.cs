namespace BRIROTO.GUI.Correlation.DsiScreens
{
   using System;
   using System.Collections.Generic;
   using System.Windows;
   using System.Windows.Controls;

   using BRIROTO.BasicObjects;
   using BRIROTO.DataModel;
   using BRIROTO.GUI.Compare.DsiScreens;
   using BRIROTO.GUI.Correlation.DsiScreens.Properties;
   using BRIROTO.StdDrive.DSI;
   using ElnoVan;

   /// <summary>  
   /// Interaction logic for DsiMultiDriveIOCorrelate.xaml  
   /// </summary>  
   public partial class DsiMultiDriveIOCorrelate : UserControl
   {
      /// <summary>
      /// Events that is invoked after user click continue button.
      /// </summary>
      public event EventHandler OnActionComplete;

      /// <summary>
      /// Project-side node; each of its ports is matched to a port of the target node by GetPort.
      /// </summary>
      private IDsiNode m_sourceNode;

      /// <summary>
      /// Connected-device node that receives the writes on Continue.
      /// </summary>
      private IDsiNode m_targetNode;

      /// <summary>
      /// Shared with the caller; Result is set here and TaskData supplies progress and cancel.
      /// </summary>
      private DsiMultiDriveIOCorrelateData m_data;

      /// <summary>
      /// Initializes a new instance of the <see cref="DsiMultiDriveIOCorrelate"/> class.  
      /// </summary>  
      public DsiMultiDriveIOCorrelate()
      {
         this.InitializeComponent();
      }

      /// <summary>
      /// Reads all the parameters from device.
      /// </summary>
      /// <param name="taskData">Task Data object to publish state</param>
      /// <param name="node">DSI node object to get the parameters.</param>
      /// <returns>Task result.</returns>
      public static ResultInfo UploadData(LongTaskData taskData, IDsiNode node)
      {
         ResultInfo returnResult = ResultInfo.GetSuccessResult();

         try
         {
            //// 1) Find all the parameters
            List<IDsiParameterItem> paramItems = new List<IDsiParameterItem>();

            // Only ports carrying DPI extensions with a mode parameter are read; the other ports
            // are skipped.
            foreach (Module module in node.Ports.Values)
            {
               IDsiDpiExtensions dpiExtensions;

               if (module.Data_TryGetValue(out dpiExtensions) && dpiExtensions.CmdStatSelectParameter.IsNotNull())
               {
                  paramItems.Add(dpiExtensions.CmdStatSelectParameter);
               }
            }

            //// 2) Read all the parameters one by one.
            for (int ixParam = 0; ixParam < paramItems.Count; ixParam++)
            {
               // Progress is reported before each read, so it runs from 0 up to (n-1)/n and never
               // reaches 1 here; with 4 parameters it shows 0, 0.25, 0.5, 0.75.
               taskData.ProgressTask.UpdateCompletion(
                  1.0 * ixParam / paramItems.Count,
                  string.Empty);

               returnResult = paramItems[ixParam].InternalValue.SynchronousRead().ResultInfo;

               // Cancel is checked only after the read has finished, so the current read is never
               // interrupted.
               if (taskData.ProgressTask.Cancel)
               {
                  return ResultInfo.GetCanceledResult();
               }

               if (!returnResult.IsSuccess)
               {
                  return returnResult;
               }
            }
         }
         catch (Exception error)
         {
            returnResult = new ExceptionResult(error);
         }

         return returnResult;
      }

      /// <summary>  
      /// Method to initialize the class by data insted of using constructor.  
      /// </summary>  
      /// <param name="data">the input object</param>  
      public void Initialize(
         DsiMultiDriveIOCorrelateData data)
      {
         // Result starts as success so that a click with nothing to write still reports success.
         this.m_data = data;
         this.m_data.Result = ResultInfo.GetSuccessResult();

         data.CompareControl.ChangeSourceTargetHeaders(
            Properties.Resources.Project1,
            Properties.Resources.ConnectedDevice);

         this.lblProjectName.Content = data.SourceText;
         this.lblDrivePath.Content = data.TargetText;
         this.winFormsHost.Child = data.CompareControl;
         this.m_sourceNode = data.Source;
         this.m_targetNode = data.Target;
         this.txtInfo.Text = data.InfoText;
         this.btnContinue.IsEnabled = data.ContinueEnabled;

         if (!data.ContinueEnabled)
         {
            this.imgInfo.Source = Properties.Resources.Warning.GetImageSource();
         }
      }

      /// <summary>  
      /// Writes all the parameters to device.  
      /// </summary>  
      /// <param name="sender">the series control sender</param>  
      /// <param name="e">the event parameters</param>  
      private void button_clickContinue(
         object sender,
         RoutedEventArgs e)
      {
         // Counts every port visited, including skipped ones, so the progress fraction stays
         // relative to the full port count.
         int ixPort = 0;

         try
         {
            //// 1) Find all the paramters
            foreach (Module source in this.m_sourceNode.Ports.Values)
            {
               // The source port is looked up on the source node and its counterpart on the target
               // node; target may be null when the device lacks that port.
               var port = this.m_sourceNode.GetPort(source);
               var target = this.m_targetNode.GetPort(port);

               if (this.m_data.TaskData.ProgressTask.Cancel)
               {
                  // Cancel is polled once per port before any write, so ports already written stay
                  // written.
                  this.m_data.Result = ResultInfo.GetCanceledResult();
                  return;
               }

               IDsiDpiExtensions sourceData;
               IDsiDpiExtensions targetData;

               if (source.Data_TryGetValue(out sourceData) &&
                   target.IsNotNull() &&
                   target.Data_TryGetValue(out targetData) &&
                   sourceData.CmdStatSelectParameter.IsNotNull() && 
                   targetData.CmdStatSelectParameter.IsNotNull())
               {
                  this.m_data.TaskData.ProgressTask.UpdateCompletion(1.0 * ixPort / this.m_sourceNode.Ports.Values.Count, string.Empty);

                  var sourceValue = sourceData.CmdStatSelectParameter.InternalValue.LastRead.Value_Data;

                  // Writes only when the last read values differ, which relies on both sides
                  // having been read beforehand (see UploadData).
                  if (sourceValue != targetData.CmdStatSelectParameter.InternalValue.LastRead.Value_Data)
                  {
                     this.m_data.Result = targetData.CmdStatSelectParameter.InternalValue.SynchronousWrite(sourceValue).ResultInfo;

                     //// 2) Stop on the first failed write.
                     if (!this.m_data.Result.IsSuccess)
                     {
                        return;
                     }
                  }
               }

               ixPort++;
            }
         }
         catch (Exception error)
         {
            this.m_data.Result = new ExceptionResult(error);
         }
         finally
         {
            // Raised in finally so the host is notified on success, cancel, failure and exception
            // alike; an exception is recorded in Result before the host is notified.
            EventHandler handler = this.OnActionComplete;

            if (handler.IsNotNull())
            {
               handler(this, new EventArgs());
            }
         }
      }
   }
}

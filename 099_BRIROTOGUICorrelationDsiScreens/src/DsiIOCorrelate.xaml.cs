namespace BRIROTO.GUI.Correlation.DsiScreens
{
   using System;
   using System.Collections.Generic;
   using System.Windows;
   using System.Windows.Controls;

   using BRIROTO.BasicObjects;
   using BRIROTO.GUI.Compare.DsiScreens;
   using BRIROTO.GUI.Correlation.DsiScreens.Properties;
   using BRIROTO.StdDrive.DSI;
   using BRIROTO.StdDrive.DSI.CommIo;
   using ElnoVan;

   /// <summary>    
   /// Interaction logic for DsiIOCorrelate.xaml    
   /// </summary>    
   public partial class DsiIOCorrelate : UserControl
   {
      /// <summary>
      /// Events that is invoked after user click continue button.
      /// </summary>
      public event EventHandler OnActionComplete;

      /// <summary>  
      /// Datalinks of the project side to copy from.  
      /// </summary>  
      private IHsDsiCommIoClass m_sourceDatalinks;

      /// <summary>  
      /// Datalinks of the connected device to write to.  
      /// </summary>  
      private IHsDsiCommIoClass m_targetDatalinks;

      /// <summary>  
      /// Extensions of the project side to copy the mode from.  
      /// </summary>  
      private IDsiDpiExtensions m_sourceDsiDpiExtensions;

      /// <summary>  
      /// Extensions of the connected device to write the mode to.  
      /// </summary>  
      private IDsiDpiExtensions m_targetDsiDpiExtensions;

      private DsiIOCorrelateData m_data;

      /// <summary>    
      /// Initializes a new instance of the <see cref="DsiIOCorrelate"/> class.    
      /// </summary>    
      public DsiIOCorrelate()
      {
         this.InitializeComponent();
      }

      /// <summary>
      /// Method to initialize the class by data insted of using constructor.
      /// </summary>
      /// <param name="data">Data class used to pass into one use screen to initialize the contents.</param>
      public void Initialize(DsiIOCorrelateData data)
      {
         // The data object is kept only for reference; the fields below hold what
         // WriteStuffToDrive uses.
         this.m_data = data;
         data.CompareControl.ChangeSourceTargetHeaders(Properties.Resources.Project1, Properties.Resources.ConnectedDevice);

         this.lblProjectName.Content = data.SourceText;
         this.lblDrivePath.Content = data.TargetText;

         this.winFormsHost.Child = data.CompareControl;

         // Datalinks are copied only when both sides exist; otherwise the compare grid is hidden
         // and the datalink step is skipped.
         if (data.Source.IsNotNull() && data.Target.IsNotNull())
         {
            this.m_sourceDatalinks = data.Source;
            this.m_targetDatalinks = data.Target;
            this.winFormsHost.Visibility = Visibility.Visible;
         }
         else
         {
            this.m_sourceDatalinks = null;
            this.m_targetDatalinks = null;
            this.winFormsHost.Visibility = Visibility.Collapsed;
         }

         // The mode row appears, and the mode write is enabled, only when both sides have the mode
         // parameter; in every other case both extension fields are cleared.
         if (data.SourceDsiDpiExtensions.IsNotNull() && data.TargetDsiDpiExtensions.IsNotNull())
         {
            if (data.SourceDsiDpiExtensions.CmdStatSelectParameter.IsNotNull() && data.TargetDsiDpiExtensions.CmdStatSelectParameter.IsNotNull())
            {
               // Shows the scaled text of the last read, so no device access happens during setup.
               this.ProjectModeActual.Content = data.SourceDsiDpiExtensions.CmdStatSelectParameter.ScaledValue.LastRead.Value_String;
               this.ConnectedNodeModeActual.Content = data.TargetDsiDpiExtensions.CmdStatSelectParameter.ScaledValue.LastRead.Value_String;
               this.Grid_Mode.Visibility = Visibility.Visible;
               this.m_sourceDsiDpiExtensions = data.SourceDsiDpiExtensions;
               this.m_targetDsiDpiExtensions = data.TargetDsiDpiExtensions;
            }
            else
            {
               this.Grid_Mode.Visibility = Visibility.Collapsed;
               this.m_sourceDsiDpiExtensions = null;
               this.m_targetDsiDpiExtensions = null;
            }
         }
         else
         {
            this.Grid_Mode.Visibility = Visibility.Collapsed;
            this.m_sourceDsiDpiExtensions = null;
            this.m_targetDsiDpiExtensions = null;
         }

         this.btnContinue.IsEnabled = data.ContinueEnabled;

         if (!data.ContinueEnabled)
         {
            this.imgInfo.Source = Properties.Resources.Warning.GetImageSource();
         }
      }

      /// <summary>    
      /// Invoked when the user clicks on the button Continue.    
      /// </summary>    
      /// <param name="sender"> sender object of type <see cref="object" /> specifies sender.</param>    
      /// <param name="e"> e object of type <see cref="RoutedEventArgs" /> specifies the event args objects</param>    
      private void button_clickContinue(object sender, RoutedEventArgs e)
      {
         // Continue only notifies the host; the writes happen later when the host calls
         // WriteStuffToDrive.
         EventHandler handler = this.OnActionComplete;

         if (handler.IsNotNull())
         {
            handler(this, new EventArgs());
         }
      }

      /// <summary>
      /// Method that can get called from the parent controller to notify that read only state has changed.
      /// </summary>
      /// <param name="hostReadOnly">Value indicating MELVIZA station is read only access.</param>
      public void HostReadOnlyChange(bool hostReadOnly)
      {
         // Read-only access overrides ContinueEnabled from Initialize, and the info text and icon
         // are replaced to match.
         bool continueAllowed = this.m_data == null || this.m_data.ContinueEnabled;
         this.btnContinue.IsEnabled = !hostReadOnly && continueAllowed;

         if (hostReadOnly)
         {
            this.imgInfo.Source = Properties.Resources.Warning.GetImageSource();
            this.txtInfo.Text = Properties.Resources.IoConfigNeither_ControllerHardRun;
         }
         else if (continueAllowed)
         {
            this.imgInfo.Source = Properties.Resources.info.GetImageSource();
            this.txtInfo.Text = Properties.Resources.IoConfigContinueEnabled;
         }
         else
         {
            this.imgInfo.Source = Properties.Resources.Warning.GetImageSource();
         }
      }

      /// <summary>
      /// Writes all the parameters to device.
      /// </summary>
      /// <param name="taskData"> Task Data object to publish state</param>
      /// <returns>Task result</returns>
      public ResultInfo WriteStuffToDrive(LongTaskData taskData)
      {
         // Starts as success so that a step that is skipped counts as success.
         ResultInfo returnResult = ResultInfo.GetSuccessResult();

         if (this.m_sourceDatalinks.IsNotNull() && this.m_targetDatalinks.IsNotNull())
         {
            returnResult = this.PushDatalinkValues(taskData, this.m_sourceDatalinks, this.m_targetDatalinks);
         }

         // Cancel is checked even when no datalinks were pushed, so a cancel before the mode write
         // stops it.
         if (taskData.ProgressTask.Cancel)
         {
            return ResultInfo.GetCanceledResult();
         }

         if (!returnResult.IsSuccess)
         {
            return returnResult;
         }

         // Datalinks are written before the mode; a failed datalink push returns before the mode
         // is touched.
         if (this.m_sourceDsiDpiExtensions.IsNotNull() && this.m_targetDsiDpiExtensions.IsNotNull() &&
             this.m_sourceDsiDpiExtensions.CmdStatSelectParameter.IsNotNull() &&
             this.m_targetDsiDpiExtensions.CmdStatSelectParameter.IsNotNull())
         {
            var sourceData = this.m_sourceDsiDpiExtensions.CmdStatSelectParameter.InternalValue.LastRead.Value_Data;

            if (sourceData != this.m_targetDsiDpiExtensions.CmdStatSelectParameter.InternalValue.LastRead.Value_Data)
            {
               // The mode write goes out at high message priority, unlike the datalink writes.
               returnResult = this.m_targetDsiDpiExtensions.CmdStatSelectParameter.InternalValue.SynchronousWrite(sourceData, MessagePriority.High).ResultInfo;
            }
         }

         // Cancel is checked after the mode write, so the result is cancelled even when that write
         // succeeded.
         if (taskData.ProgressTask.Cancel)
         {
            return ResultInfo.GetCanceledResult();
         }

         if (!returnResult.IsSuccess)
         {
            return returnResult;
         }

         return returnResult;
      }

      /// <summary>
      /// Builds a list of differing datalinks first and then writes them, so the progress total is
      /// known before the first write.
      /// </summary>
      private ResultInfo PushDatalinkValues(LongTaskData taskData, IHsDsiCommIoClass fromData, IHsDsiCommIoClass toData)
      {
         List<DatalinkWrite> allWriteDatalinks = new List<DatalinkWrite>();

         for (int ixDatalink = 0; ixDatalink < fromData.ToDriveHostDatalinks.Count; ixDatalink++)
         {
            // Datalinks are paired by index; entries beyond the shorter list are ignored, e.g. 8
            // project and 6 device datalinks compare only indexes 0 to 5.
            if (ixDatalink < toData.ToDriveHostDatalinks.Count)
            {
               IHsDsiDatalinkValue from = fromData.ToDriveHostDatalinks[ixDatalink];
               IHsDsiDatalinkValue to = toData.ToDriveHostDatalinks[ixDatalink];

               // Equal values are skipped, so nothing is written when every datalink already
               // matches.
               if (from.LastRead.Value_Data.Value != to.LastRead.Value_Data.Value)
               {
                  allWriteDatalinks.Add(new DatalinkWrite() { Datalink = to, Value = from.LastRead.Value_Data.Value });
               }
            }
         }

         for (int ixDatalink = 0; ixDatalink < fromData.ToNetworkHostDatalinks.Count; ixDatalink++)
         {
            if (ixDatalink < toData.ToNetworkHostDatalinks.Count)
            {
               IHsDsiDatalinkValue from = fromData.ToNetworkHostDatalinks[ixDatalink];
               IHsDsiDatalinkValue to = toData.ToNetworkHostDatalinks[ixDatalink];

               if (from.LastRead.Value_Data.Value != to.LastRead.Value_Data.Value)
               {
                  allWriteDatalinks.Add(new DatalinkWrite() { Datalink = to, Value = from.LastRead.Value_Data.Value });
               }
            }
         }

         for (int ixWrite = 0; ixWrite < allWriteDatalinks.Count; ixWrite++)
         {
            // Progress runs from 0 up to (n-1)/n and is labelled with the parameter name of the
            // datalink being written.
            taskData.ProgressTask.UpdateCompletion(
               1.0 * ixWrite / allWriteDatalinks.Count,
               string.Format(Properties.Resources.DownloadingDatalink, allWriteDatalinks[ixWrite].Datalink.Parameter.Name));

            ResultInfo returnResult = allWriteDatalinks[ixWrite].Datalink.SynchronousWrite(allWriteDatalinks[ixWrite].Value).ResultInfo;

            // Cancel is checked after each write, so the current write is always completed first.
            if (taskData.ProgressTask.Cancel)
            {
               return ResultInfo.GetCanceledResult();
            }

            if (!returnResult.IsSuccess)
            {
               return returnResult;
            }
         }

         return ResultInfo.GetSuccessResult();
      }

      /// <summary>
      /// A pending write: the device-side datalink and the project value to put into it.
      /// </summary>
      private class DatalinkWrite
      {
         public IHsDsiDatalinkValue Datalink { get; set; }

         public ushort Value { get; set; }
      }
   }
}

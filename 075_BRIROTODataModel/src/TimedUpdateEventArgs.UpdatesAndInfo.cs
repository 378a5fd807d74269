using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;

using BRIROTO.BasicObjects;
using ElnoVan;

namespace BRIROTO.DataModel
{
   /// <summary>
   /// Event args used when data has been gathered from a source for the TimedUpdates
   /// </summary>
   [DebuggerStepThrough]
   public partial class TimedUpdateEventArgs : EventArgs
   {
      /// <summary>
      /// Accessor for the updates that are going to go to the client
      /// </summary>
      public ReadOnlyCollection<TimedUpdateInfo> CurrentUpdates { get; private set; }

      /// <summary>
      /// Accessor for the interval start that was used when these updates were gathered
      /// </summary>
      public DateTime IntervalStart { get; private set; }

      /// <summary>
      /// Constructor
      /// </summary>
      /// <param name="currentUpdates">updates for the event</param>
      /// <param name="intervalStart">interval start for the event</param>
      public TimedUpdateEventArgs(IEnumerable<TimedUpdateInfo> currentUpdates, DateTime intervalStart)
      {
         // The updates are copied into a new list, so later changes to the caller's sequence do
         // not show up in CurrentUpdates.
         CurrentUpdates = new ReadOnlyCollection<TimedUpdateInfo>(new List<TimedUpdateInfo>(currentUpdates));
         IntervalStart = intervalStart;
      }
   }

   /// <summary>
   /// Class to contain the data from an update from TimedUpdate
   /// </summary>
   [DebuggerDisplay("{DataSource} - {Data}")]
   public class TimedUpdateInfo
   {
      /// <summary>
      /// Accessor for the gathered data
      /// </summary>
      public KindredData Data { get; private set; }

      /// <summary>
      /// Accessor for the data source the data was gathered from
      /// </summary>
      public IChangingValue DataSource { get; private set; }

      /// <summary>
      /// Indicates if the update call was successful
      /// </summary>
      public bool UpdateSuccessful { get; private set; }

      /// <summary>
      /// Constructor
      /// </summary>
      /// <param name="data">data from a gather of updates</param>
      /// <param name="dataSource">data source the data was gathered from</param>
      public TimedUpdateInfo(KindredData data, IChangingValue dataSource)
      {
         // This constructor always marks the update as successful; use the three-argument
         // constructor to report a failed read.
         this.Data = data;
         this.DataSource = dataSource;
         UpdateSuccessful = true;
      }

      /// <summary>
      /// Constructor for internal use, where we have more data than just the data source
      /// </summary>
      /// <param name="data">data from the update</param>
      /// <param name="dataSource">data source the data came from</param>
      /// <param name="updateSuccessful">was the update successful</param>
      public TimedUpdateInfo(KindredData data, IChangingValue dataSource, bool updateSuccessful)
      {
         // Here success is whatever the caller passes, so a failed read can still carry data and a
         // source.
         this.Data = data;
         this.DataSource = dataSource;
         this.UpdateSuccessful = updateSuccessful;
      }
   }
}

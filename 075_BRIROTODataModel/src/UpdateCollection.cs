/*
 * Keeps the ordered list of data sources that one owning TimedUpdates object gathers, and a
 * per-source record of the last data recorded, the last data passed on to the client and flags for
 * the current interval. A gather feeds each result into UpdateForDataRetrieved_2, which records it
 * and marks the source as updated; AllItemsUpdated_2, PartiallyUpdated_2 and NoItemsUpdated_2 read
 * an interval counter to report progress; GetToSendToClient_2 drains the recorded results;
 * ResetCollectedUpdates_2 or GetItemsToInvalidate_2 clear the interval state for the next round.
 * Every member that touches the list locks SyncRoot, which is the owner's lock, and every add or
 * remove is reported back to the owner. The two sealed subclasses only fix the element type.
 */
using System.Collections.Generic;
using BRIROTO.BasicObjects;
using ElnoVan;
using System.Text;
using System.Diagnostics;
using System;
using System.Runtime.CompilerServices;

namespace BRIROTO.DataModel
{
   /// <summary>
   /// Collection over readable sources; all behaviour comes from the base class.
   /// </summary>
   internal sealed class ReadUpdateCollection : UpdateCollection<IReadableValue>
   {
      internal ReadUpdateCollection(TimedUpdates owner)
         : base(owner)
      { }
   }

   /// <summary>
   /// Collection over changing sources; all behaviour comes from the base class.
   /// </summary>
   internal sealed class ListenUpdateCollection : UpdateCollection<IChangingValue>
   {
      internal ListenUpdateCollection(TimedUpdates owner)
         : base(owner)
      { }
   }

   /// <summary>
   /// Entries are keyed by reference, so two distinct objects that compare equal can both be in the
   /// list, while the same object can be in it only once.
   /// </summary>
   public abstract class UpdateCollection<TData> : IList<TData>
      where TData : class, IChangingValue
   {
      /// <summary>
      /// Per-source state; it is only read or written while the owner's lock is held.
      /// </summary>
      private class LastUpdateInfo
      {
         internal TData UpdateValue_2;

         /// <summary>
         /// Stays null until GetToSendToClient_2 passes a value on, so null means nothing has been
         /// sent yet for this source.
         /// </summary>
         internal KindredData OldUpdate_2;
         internal KindredData LastUpdate_2;
         /// <summary>
         /// Set once the source has reported in the current interval, whether or not its data was
         /// recorded.
         /// </summary>
         internal bool UpdatedInInterval_2;
         /// <summary>
         /// Set when new data was recorded and cleared when GetToSendToClient_2 next looks at the
         /// entry, so each recording is offered to the client once.
         /// </summary>
         internal bool ReadyForClient_2;
         internal bool SuccessfulRead_2;

         internal LastUpdateInfo(TData updateValue)
         {
            UpdateValue_2 = updateValue;
            LastUpdate_2 = new KindredData(DateTime.MinValue);
            UpdatedInInterval_2 = false;
            ReadyForClient_2 = false;
            SuccessfulRead_2 = false;
         }

         /// <summary>
         /// Called only from inside lock (SyncRoot) blocks of the outer class.
         /// </summary>
         internal bool DataChanged_2Unlocked
         {
            get
            {
               // A source that has never sent anything counts as changed, so its first value is
               // always passed on when only changes are sent.
               if (OldUpdate_2 == null ||
                   OldUpdate_2.UtcTimeStamp == DateTime.MinValue)
                  return true;

               // Only ITrendable sources supply their own DataUsage to the comparison; all others
               // compare with the default DataUsage.
               DataUsage usage = default(DataUsage);
               if (UpdateValue_2 is ITrendable)
                  usage = (UpdateValue_2 as ITrendable).DataUsage;

               // Example: 10 was sent and 10 was read again, so the values are equal and this
               // returns false.
               return !LastUpdate_2.Equals(OldUpdate_2, usage);
            }
         }
      }

      /// <summary>
      /// Owner whose lock, flags, settings and notifications this collection uses.
      /// </summary>
      private readonly TimedUpdates m_timedUpdate_0;

      [DebuggerStepThrough]
      internal UpdateCollection(TimedUpdates update)
      {
         m_timedUpdate_0 = update;
      }

      private readonly OrderedDictionary<TData, LastUpdateInfo> m_updateList_2 = new OrderedDictionary<TData, LastUpdateInfo>(RefEqualityComparer<TData>.Instance);
      /// <summary>
      /// Kept equal to the number of entries whose UpdatedInInterval_2 flag is set; each place that
      /// changes a flag adjusts this counter with it.
      /// </summary>
      private int m_updatedInInterval_2;

      /// <summary>
      /// Called only while the lock is held; the counter is lowered only if the removed entry was
      /// counted, keeping the counter in step with the flags.
      /// </summary>
      private void OnItemRemoved_2Unlocked(LastUpdateInfo removed)
      {
         if (removed.UpdatedInInterval_2)
            m_updatedInInterval_2--;
         removed.UpdatedInInterval_2 = false;

         m_timedUpdate_0.UpdateItemRemoved_2(this, removed.UpdateValue_2);
      }

      /// <summary>
      /// When the owner is not accepting updates, the new item is counted as already updated for
      /// this interval, so it does not hold back AllItemsUpdated_2, and its read flags are cleared.
      /// </summary>
      private void OnItemAdded_2Unlocked(LastUpdateInfo added)
      {
         if (!m_timedUpdate_0.m_acceptingUpdates_2)
         {
            m_updatedInInterval_2++;
            added.UpdatedInInterval_2 = true;
            added.SuccessfulRead_2 = false;
            added.ReadyForClient_2 = false;
         }

         m_timedUpdate_0.UpdateItemAdded_2(this, added.UpdateValue_2);
      }

      internal bool AllItemsUpdated_2
      {
         get
         {
            lock (SyncRoot)
            {
               // Example: 5 items with 5 updated gives 0 and true; an empty list also gives 0 and
               // true.
               int updateCount = m_updateList_2.Count - m_updatedInInterval_2;

               // A negative count is logged but still reported as all updated.
               if (updateCount < 0 && TimedUpdates.s_logger_0.IsErrorEnabled)
                  TimedUpdates.s_logger_0.Error("There have been more updates than items in the list!");

               return updateCount <= 0;
            }
         }
      }

      internal bool NoItemsUpdated_2
      {
         get
         {
            lock (SyncRoot)
            {
               return m_updatedInInterval_2 == 0;
            }
         }
      }

      internal bool PartiallyUpdated_2
      {
         get
         {
            lock (SyncRoot)
            {
               int count = m_updatedInInterval_2;
               // True only when some but not all items reported: 3 of 5 is partial, while 0 of 5
               // and 5 of 5 are not; an empty list is never partial.
               if (count == 0 || count >= m_updateList_2.Count)
               {
                  if (count > m_updateList_2.Count && TimedUpdates.s_logger_0.IsErrorEnabled)
                     TimedUpdates.s_logger_0.Error("There have been more updates than items in the list!");
                  return false;
               }

               // The per-item listing is built only when debug logging is on.
               if (TimedUpdates.s_loggerDebug_0)
               {
                  StringBuilder builder = new StringBuilder();
                  builder.AppendLine(string.Format("Collection is partially updated: Items={0}; Updated={1}", Count, m_updatedInInterval_2));

                  foreach (LastUpdateInfo info in m_updateList_2.Values)
                  {
                     if (!info.UpdatedInInterval_2)
                        builder.AppendLine("Not Updated: " + info.UpdateValue_2);
                  }

                  TimedUpdates.s_logger_0.Debug(builder.ToString());
               }

               return true;
            }
         }
      }

      /// <summary>
      /// Clears interval progress but keeps the recorded data and OldUpdate_2, so change detection
      /// still compares against what was last sent.
      /// </summary>
      internal void ResetCollectedUpdates_2()
      {
         lock (SyncRoot)
         {
            m_updatedInInterval_2 = 0;
            foreach (LastUpdateInfo info in m_updateList_2.Values)
            {
               info.UpdatedInInterval_2 = false;
               info.ReadyForClient_2 = false;
            }
         }
      }

      /// <summary>
      /// Builds the list for the client; entries are produced outside the lock's scope only as a
      /// new list, so the caller can use it without holding the lock.
      /// </summary>
      internal List<TimedUpdates.TimedUpdateInternalInfo> GetToSendToClient_2()
      {
         List<TimedUpdates.TimedUpdateInternalInfo> retVal = new List<TimedUpdates.TimedUpdateInternalInfo>();

         lock (SyncRoot)
         {
            bool onlyChanged = m_timedUpdate_0.CallbackData == CallbackData.OnlyChanged;
            foreach (LastUpdateInfo info in m_updateList_2.Values)
            {
               if (info.ReadyForClient_2)
               {
                  // Cleared even when the entry is then left out, so an unchanged or failed result
                  // is dropped rather than offered again on the next call.
                  info.ReadyForClient_2 = false;

                  // Failed reads are passed on only when the owner is set to send them.
                  if (m_timedUpdate_0.SendFailedUpdates || info.SuccessfulRead_2)
                  {
                     if (!onlyChanged || info.DataChanged_2Unlocked)
                     {
                        // OldUpdate_2 moves only when a value is actually sent, so the next
                        // comparison is against the last value the client received.
                        info.OldUpdate_2 = info.LastUpdate_2;
                        retVal.Add(new TimedUpdates.TimedUpdateInternalInfo(info.LastUpdate_2, info.UpdateValue_2, info.SuccessfulRead_2));
                     }
                  }
               }
            }
         }
         return retVal;
      }

      /// <summary>
      /// Null items and items not in the list are ignored and do not change the interval counter.
      /// </summary>
      internal void UpdateForDataRetrieved_2(TData item, UpdateResult updateResult, KindredData data)
      {
         lock (SyncRoot)
         {
            LastUpdateInfo oldInfo;
            bool attemptRecord = true;
            if (item != null)
            {
               if (m_updateList_2.TryGetValue(item, out oldInfo))
               {
                  // we hit an error previously and then didn't get one in the middle of the analysis interval, just 
                  // discard any failed success attempts in this interval once this is true
                  if (oldInfo.ReadyForClient_2 && oldInfo.SuccessfulRead_2 && updateResult == UpdateResult.Failure)
                  {
                     if (TimedUpdates.s_logger_0.IsDebugEnabled)
                        TimedUpdates.s_logger_0.Debug(string.Format("TU{0} not recording KD{1} because it is failed and the TU has a success for it in this interval", RuntimeHelpers.GetHashCode(m_timedUpdate_0), RuntimeHelpers.GetHashCode(data)));

                     attemptRecord = false;
                  }

                  // Data older than what is already recorded is not recorded; an equal time stamp
                  // is still accepted.
                  if (data.UtcTimeStamp < oldInfo.LastUpdate_2.UtcTimeStamp)
                  {
                     // The warning is written only for successful reads, since failed reads are
                     // expected to carry older data.
                     if (TimedUpdates.s_logger_0.IsWarnEnabled && updateResult == UpdateResult.Success)
                     {
                        TimedUpdates.s_logger_0.Warn("Timed Updates got update and found data did not get newer for: " + item.ToString() +
                                                      System.Environment.NewLine + "\tThe data has a time stamp of: " + data.UtcTimeStamp.ToString("yyyy-MM-dd hh:mm:ss.fff") + ", but should have been newer than: " + oldInfo.LastUpdate_2.UtcTimeStamp.ToString("yyyy-MM-dd hh:mm:ss.fff") +
                                                      System.Environment.NewLine + "\tThe new value is: " + oldInfo.LastUpdate_2.Value_String);
                     }

                     attemptRecord = false;
                  }

                  if (TimedUpdates.s_loggerDebug_0)
                  {
                     TimedUpdates.s_logger_0.Debug(string.Format("TU{0} recorded KD{1} as {2} ({3})", RuntimeHelpers.GetHashCode(m_timedUpdate_0), RuntimeHelpers.GetHashCode(data), updateResult, item.ToString()));
                  }

                  // A skipped result never replaces recorded data, but the item still counts as
                  // having reported in this interval.
                  if (updateResult == UpdateResult.Skipped)
                  {
                     if (oldInfo.ReadyForClient_2 && TimedUpdates.s_logger_0.IsDebugEnabled)
                        TimedUpdates.s_logger_0.Debug(string.Format("TU{0} not recording KD{1} because it is skipped (someone stopped updates) and the TU has a success for it in this interval", RuntimeHelpers.GetHashCode(m_timedUpdate_0), RuntimeHelpers.GetHashCode(data)));

                     attemptRecord = false;
                  }

                  // Example: a success was recorded and is still waiting for the client, then a
                  // failure arrives; the success is kept, and the item is still counted once as
                  // updated.
                  if (attemptRecord)
                  {
                     oldInfo.LastUpdate_2 = data;
                     oldInfo.ReadyForClient_2 = true;
                     oldInfo.SuccessfulRead_2 = updateResult == UpdateResult.Success;
                  }

                  // The counter is raised only on the first report of the interval, so repeated
                  // reports for one source count once.
                  if (!oldInfo.UpdatedInInterval_2)
                     m_updatedInInterval_2++;
                  oldInfo.UpdatedInInterval_2 = true;
               }
            }
         }
      }

      /// <summary>
      /// Clears the interval counter and flags but leaves ReadyForClient_2 alone, then sorts each
      /// source into one of the two output lists.
      /// </summary>
      internal void GetItemsToInvalidate_2(DateTime invalidationTime, out List<TData> toInvalidate, out List<ValuePair<TData, KindredData>> alreadyUpdated)
      {
         toInvalidate = new List<TData>();
         alreadyUpdated = new List<ValuePair<TData, KindredData>>();
         lock (SyncRoot)
         {
            m_updatedInInterval_2 = 0;
            foreach (KeyValuePair<TData, LastUpdateInfo> info in m_updateList_2)
            {
               info.Value.UpdatedInInterval_2 = false;

               // Sources that have never sent a value are always invalidated.
               if (info.Value.OldUpdate_2 == null || info.Value.OldUpdate_2.UtcTimeStamp == DateTime.MinValue)
               {
                  toInvalidate.Add(info.Value.UpdateValue_2);
                  if (TimedUpdates.s_loggerDebug_0)
                     TimedUpdates.s_logger_0.Debug("Invalidating Not yet updated: " + info.Key.ToString());
                  continue;
               }

               // The source's own last read is checked, which can be newer than what this
               // collection recorded.
               KindredData lastUpdated = GetLastUpdate_0(info.Value.UpdateValue_2);

               // Example: recorded at 10:00:00 and the source last read at 10:00:05; with an
               // invalidation time of 10:00:03 the source is reported as already updated with that
               // read, with 10:00:06 it is invalidated.
               if (lastUpdated.UtcTimeStamp > info.Value.LastUpdate_2.UtcTimeStamp &&
                   lastUpdated.UtcTimeStamp > invalidationTime)
               {
                  alreadyUpdated.Add(new ValuePair<TData, KindredData>(info.Value.UpdateValue_2, lastUpdated));
                  if (TimedUpdates.s_loggerDebug_0)
                     TimedUpdates.s_logger_0.Debug("Already Updated: " + info.Key.ToString());
                  continue;
               }

               if (TimedUpdates.s_loggerDebug_0)
                  TimedUpdates.s_logger_0.Debug("Invalidating Standard: " + info.Key.ToString());
               toInvalidate.Add(info.Value.UpdateValue_2);
            }
         }
      }

      /// <summary>
      /// Unknown sources get a fresh value built from DateTime.MinValue rather than null.
      /// </summary>
      internal KindredData GetLastRecordedValue_2(TData source)
      {
         LastUpdateInfo found;
         lock (SyncRoot)
         {
            if (!m_updateList_2.TryGetValue(source, out found))
               return new KindredData(DateTime.MinValue);

            return found.LastUpdate_2;
         }
      }

      /// <summary>
      /// Copies only the sources, in list order, not their recorded state.
      /// </summary>
      [DebuggerStepThrough]
      public void CopyTo(Array array, int index)
      {
         lock (SyncRoot)
         {
            m_timedUpdate_0.CheckDisposed_0();
            ((System.Collections.ICollection)m_updateList_2.Keys).CopyTo(array, index);
         }
      }

      public int Count
      {
         [DebuggerStepThrough]
         get
         {
            lock (SyncRoot)
            {
               m_timedUpdate_0.CheckDisposed_0();
               return m_updateList_2.Count;
            }
         }
      }

      /// <summary>
      /// Reported as synchronized because members that touch the list take the owner's lock.
      /// </summary>
      public bool IsSynchronized
      {
         [DebuggerStepThrough]
         get
         {
            return true;
         }
      }

      /// <summary>
      /// Accessor for sync root object, which is the lock of the owning timed updates
      /// </summary>
      public object SyncRoot
      {
         // Returning the owner's lock means code that locks the owner's lock excludes these
         // collection operations, and vice versa.
         [DebuggerStepThrough]
         get { return m_timedUpdate_0.m_2_localLock; }
      }

      #region IEnumerable ...

      #region IEnumerable Members

      [DebuggerStepThrough]
      System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
      {
         return GetEnumerator();
      }
      #endregion

      #endregion

      #region IList<TData> Members

      /// <summary>
      /// The success flag of Add is dropped here, so a duplicate added through ICollection is
      /// silently ignored.
      /// </summary>
      [DebuggerStepThrough]
      void System.Collections.Generic.ICollection<TData>.Add(TData item)
      {
         Add(item);
      }

      /// <summary>
      /// Returns false for a source already in the list, where Insert and the indexer throw
      /// instead.
      /// </summary>
      public bool Add(TData item)
      {
         lock (SyncRoot)
         {
            m_timedUpdate_0.CheckDisposed_0();
            if (object.ReferenceEquals(item, null))
               throw new System.ArgumentNullException("item", "Cannot add null to collection");
            if (m_updateList_2.ContainsKey(item))
               return false;

            LastUpdateInfo newObj = new LastUpdateInfo(item);
            m_updateList_2.Add(item, newObj);
            OnItemAdded_2Unlocked(newObj);
            return true;
         }
      }

      /// <summary>
      /// Each entry is reported to the owner before the list is emptied, and the counter falls back
      /// to zero through the removal handler.
      /// </summary>
      public void Clear()
      {
         lock (SyncRoot)
         {
            m_timedUpdate_0.CheckDisposed_0();
            foreach (LastUpdateInfo info in m_updateList_2.Values)
               OnItemRemoved_2Unlocked(info);
            m_updateList_2.Clear();
         }
      }

      public bool Contains(TData item)
      {
         // Checked before locking, so a null query neither takes the lock nor checks disposal.
         if (item == null)
            return false;

         lock (SyncRoot)
         {
            m_timedUpdate_0.CheckDisposed_0();
            return m_updateList_2.ContainsKey(item);
         }
      }

      public void CopyTo(TData[] array, int arrayIndex)
      {
         lock (SyncRoot)
         {
            m_timedUpdate_0.CheckDisposed_0();
            m_updateList_2.Keys.CopyTo(array, arrayIndex);
         }
      }

      public bool IsReadOnly
      {
         [DebuggerStepThrough]
         get { return false; }
      }

      /// <summary>
      /// The entry's info is fetched before removing, because the removal handler needs it
      /// afterwards.
      /// </summary>
      public bool Remove(TData item)
      {
         lock (SyncRoot)
         {
            m_timedUpdate_0.CheckDisposed_0();
            LastUpdateInfo removed;
            if (m_updateList_2.TryGetValue(item, out removed) && m_updateList_2.Remove(item))
            {
               // The stored info object is passed on here, so the interval count is decremented
               // if the removed item was counted.
               OnItemRemoved_2Unlocked(removed);
               return true;
            }
            return false;
         }
      }

      /// <summary>
      /// Indices are gathered first and removed from the highest down, so earlier indices stay
      /// valid; with matches at 1 and 3, removing 3 first leaves 1 pointing at the right entry.
      /// </summary>
      public int RemoveWhere(System.Predicate<TData> condition)
      {
         lock (SyncRoot)
         {
            m_timedUpdate_0.CheckDisposed_0();
            List<ValuePair<int, LastUpdateInfo>> toRemove = new List<ValuePair<int, LastUpdateInfo>>();
            for (int index = 0; index < m_updateList_2.Count; index++)
            {
               if (condition(m_updateList_2[index].Value.UpdateValue_2))
                  toRemove.Add(new ValuePair<int, LastUpdateInfo>(index, m_updateList_2[index].Value));
            }

            for (int index = toRemove.Count - 1; index >= 0; index--)
            {
               m_updateList_2.RemoveAt(toRemove[index].Value1);
               OnItemRemoved_2Unlocked(toRemove[index].Value2);
            }

            return toRemove.Count;
         }
      }

      /// <summary>
      /// Rebuilds the list in the order of newValues; sources that stay keep their recorded data
      /// and flags, and only new or dropped sources are reported to the owner.
      /// </summary>
      public void ResetCollectionTo(IEnumerable<TData> newValues)
      {
         lock (SyncRoot)
         {
            m_timedUpdate_0.CheckDisposed_0();
            if (TimedUpdates.s_loggerDebug_0)
            {
               StringBuilder build = new StringBuilder();
               build.AppendLine("Reset Collection to: ");
               foreach (TData val in newValues)
                  build.AppendLine(val.ToString());
               TimedUpdates.s_logger_0.Debug(build.ToString());
            }

            // Keyed by reference, matching the list, so a kept source is recognised only if it is
            // the same object.
            Dictionary<TData, LastUpdateInfo> previousItems = new Dictionary<TData, LastUpdateInfo>(RefEqualityComparer<TData>.Instance);
            foreach (LastUpdateInfo info in m_updateList_2.Values)
               previousItems.Add(info.UpdateValue_2, info);

            List<LastUpdateInfo> addedItems = new List<LastUpdateInfo>();

            // Clearing the list does not touch the counter; counted entries that stay keep their
            // flags, and dropped ones are discounted by the removal handler below.
            m_updateList_2.Clear();
            foreach (TData val in newValues)
            {
               LastUpdateInfo info;
               // If newValues contains the same reference twice, only the first is kept.
               if (m_updateList_2.ContainsKey(val))
                  continue;
               // Entries still left in previousItems after this loop are the ones dropped by the
               // reset.
               if (previousItems.TryGetValue(val, out info))
               {
                  previousItems.Remove(val);
               }
               else
               {
                  info = new LastUpdateInfo(val);
                  addedItems.Add(info);
               }
               m_updateList_2.Add(info.UpdateValue_2, info);
            }

            if (TimedUpdates.s_loggerDebug_0)
            {
               StringBuilder builder = new StringBuilder();
               builder.AppendLine("Reset Collection to (ADDED): ");
               foreach (LastUpdateInfo val in addedItems)
                  builder.AppendLine(val.UpdateValue_2.ToString());
               TimedUpdates.s_logger_0.Debug(builder.ToString());

               builder.Length = 0;
               builder.AppendLine("Reset Collection to (REMOVED): ");
               foreach (LastUpdateInfo val in previousItems.Values)
                  builder.AppendLine(val.UpdateValue_2.ToString());
               TimedUpdates.s_logger_0.Debug(builder.ToString());
            }

            // Notifications are sent after the list is rebuilt, so the owner sees the final
            // contents; additions are reported before removals.
            foreach (LastUpdateInfo info in addedItems)
               OnItemAdded_2Unlocked(info);
            foreach (LastUpdateInfo info in previousItems.Values)
               OnItemRemoved_2Unlocked(info);
         }
      }
      #region IEnumerable<TData> Members

      /// <summary>
      /// Enumerates the sources in list order.
      /// </summary>
      public IEnumerator<TData> GetEnumerator()
      {
         m_timedUpdate_0.CheckDisposed_0();
         return m_updateList_2.Keys.GetEnumerator();
      }

      #endregion

      public int IndexOf(TData item)
      {
         lock (SyncRoot)
         {
            m_timedUpdate_0.CheckDisposed_0();
            return m_updateList_2.Keys.IndexOf(item);
         }
      }

      /// <summary>
      /// Rejects null and duplicates before any change, so a failed insert leaves list and counter
      /// as they were.
      /// </summary>
      public void Insert(int index, TData item)
      {
         lock (SyncRoot)
         {
            m_timedUpdate_0.CheckDisposed_0();
            if (object.ReferenceEquals(item, null))
               throw new System.ArgumentNullException("item", "Cannot add null to collection");
            if (m_updateList_2.ContainsKey(item))
               throw new System.InvalidOperationException("Cannot insert an item that already exists in the collection");

            LastUpdateInfo newItem = new LastUpdateInfo(item);
            m_updateList_2.Insert(index, new KeyValuePair<TData, LastUpdateInfo>(item, newItem));
            OnItemAdded_2Unlocked(newItem);
         }
      }

      public void RemoveAt(int index)
      {
         LastUpdateInfo toRemove;
         lock (SyncRoot)
         {
            m_timedUpdate_0.CheckDisposed_0();
            // Read before removal, since the entry is gone from the list afterwards.
            toRemove = m_updateList_2.Values[index];
            m_updateList_2.RemoveAt(index);
            OnItemRemoved_2Unlocked(toRemove);
         }
      }

      public TData this[int index]
      {
         get
         {
            lock (SyncRoot)
            {
               m_timedUpdate_0.CheckDisposed_0();
               return m_updateList_2.Keys[index];
            }
         }
         set
         {
            lock (SyncRoot)
            {
               m_timedUpdate_0.CheckDisposed_0();
               if (object.ReferenceEquals(value, null))
                  throw new System.ArgumentNullException("item", "Cannot add null to collection");

               // Setting the same source again passes the duplicate check and still replaces its
               // entry.
               LastUpdateInfo lastUpdate = m_updateList_2.Values[index];
               if (!object.ReferenceEquals(lastUpdate.UpdateValue_2, value) && m_updateList_2.ContainsKey(value))
                  throw new System.InvalidOperationException("Cannot insert an item that already exists in the collection");
               // A fresh entry is always created, so even when the same source is set again its
               // recorded data and flags start over and the owner gets both a removal and an
               // addition.
               LastUpdateInfo newValue = new LastUpdateInfo(value);
               // The entry at the index is replaced by one keyed by the new value.
               m_updateList_2.RemoveAt(index);
               m_updateList_2.Insert(index, new KeyValuePair<TData, LastUpdateInfo>(value, newValue));

               // Removal is reported first so the counter drops for the old entry before the new
               // one can be counted.
               OnItemRemoved_2Unlocked(lastUpdate);
               OnItemAdded_2Unlocked(newValue);
            }
         }
      }
      #endregion

      /// <summary>
      /// Reads the source's own last read, independent of anything recorded in this collection;
      /// used by GetItemsToInvalidate_2.
      /// </summary>
      protected KindredData GetLastUpdate_0(IChangingValue item)
      {
         return item.LastRead;
      }
   }
}

/*
 * Lets a caller watch a set of IChangingValue items and get one Update event per changed value.
 * Adding items to Items registers this object through UpdateDirector once per distinct event
 * source, with a listener count; removing the last item of a source unregisters it. When a source
 * reports data, the handler compares it with the value stored per item. It raises Update for
 * values that are newer or, with OnlyChanged, different. The collection and the handler share
 * m_2_localLock, so item changes, refreshes and event handling do not interleave.
 */
using System;
using System.Collections.Generic;
using BRIROTO.DataModel.DirectUpdates;
using BRIROTO.BasicObjects;
using ElnoVan;
using log4net;

namespace BRIROTO.DataModel
{
    /// <summary>
    /// An object that can be passed to
    /// <see cref="BRIROTO.DataModel.MELVIZAObject.AddDirectUpdate"/> so that every time a
    /// value on the ArchesObject is changed and LoadedData is fired, one event,
    /// DirectUpdate, is fired.
    /// </summary>
    public class DirectUpdate
    {
        /// <summary>
        /// <b>NonNull Collection</b><br/>
        /// The underlying 
        /// <see cref="BRIROTO.DataModel.DirectUpdates.DirectUpdateItems"/> containing
        /// the actual Guids and AttribNames. 
        /// </summary>
        public DirectUpdateItems Items { get { return m_updates; } }
        /// <summary>
        /// Also holds the per-item last-delivered values that the handler compares against.
        /// </summary>
        readonly DirectUpdateItems m_updates;

        internal static ILog s_logger_0 = log4net.LogManager.GetLogger(typeof(DirectUpdate));

        /// <summary>
        /// Callback Data to determine when should I call your callback?
        /// </summary>
        public CallbackData CallbackData { get; set; }

        /// <summary>
        /// The update event that fires
        /// </summary>
        public event EventHandler<ElnoVan.EventArgs<DirectUpdateInfo>> Update;

        /// <summary>
        /// Construct a blank DirectUpdate.
        /// </summary>
        public DirectUpdate()
        {
            m_updates = new DirectUpdateItems(this);
        }

        /// <summary>
        /// Also serves as the collection's SyncRoot, so one lock covers both objects.
        /// </summary>
        internal object m_2_localLock = new object();

		/// <summary>
		/// Sets each stored value to the item's current LastRead without raising Update, so later
		/// comparisons start from current values.
		/// </summary>
		public void UpdateToCurrentValues()
		{
			lock (m_2_localLock)
			{
				foreach (var kvp in m_updates.m_values_2)
				{
                    KindredData data = kvp.Key.LastRead;
					kvp.Value.Data = data;
				}
			}
		}

        /// <summary>
        /// Called by DirectUpdateItems while it holds the shared lock. The first item from a source
        /// registers the handler; later items only raise the count.
        /// </summary>
        internal void ItemAdded_Unlocked2(IChangingValue item)
        {
            SourceInfo info;
            if (!m_eventSources_2.TryGetValue(item.EventSource, out info))
            {
                info = new SourceInfo();
                info.UpdateDirector = UpdateDirector.AddDirectUpdate(item.EventSource, EventSource_DataRead_2);
                m_eventSources_2[item.EventSource] = info;
            }

            info.ListenerCount++;
        }

        /// <summary>
        /// Example: two items on one source give a count of 2. The first removal drops it to 1; the
        /// second unregisters the handler and removes the source entry.
        /// </summary>
        internal void ItemRemoved_Unlocked2(IChangingValue item)
        {
            SourceInfo info = m_eventSources_2[item.EventSource];
            if (info.ListenerCount == 1)
            {
                info.UpdateDirector.RemoveDirectUpdate(EventSource_DataRead_2);
                m_eventSources_2.Remove(item.EventSource);
            }
            else
            {
                info.ListenerCount--;
            }
        }


        class SourceInfo
        {
            public int ListenerCount;
            public UpdateDirector UpdateDirector;
        }

        /// <summary>
        /// Keyed by reference identity, so sources that are equal by Equals but are distinct
        /// objects are registered separately.
        /// </summary>
        Dictionary<IEventSource, SourceInfo> m_eventSources_2 = new Dictionary<IEventSource, SourceInfo>(RefEqualityComparer<IEventSource>.Instance);

		private void EventSource_DataRead_2(object sender, DataChangingInfo e)
		{
			lock (m_2_localLock)
			{
				var eventSource = sender as IEventSource;
                if (Object.ReferenceEquals(eventSource, null))
                {
                    if (TimedUpdates.s_logger_0.IsErrorEnabled)
                    { TimedUpdates.s_logger_0.Error("Got update whose sender is not an IEventSource."); }
                    return;
                }

				// A full refresh carries no per-value list, so every item from this sender is
				// checked against its LastRead.
				if (e.FullRefresh)
				{
					foreach (var x in this.Items)
					{
						if (Object.ReferenceEquals(x.EventSource, sender))
						{
							DirectUpdateItems.ValueData kvp;
							if (m_updates.m_values_2.TryGetValue(x, out kvp))
							{
								KindredData last = kvp.Data;
								KindredData newer = x.LastRead;

                                // Example: a stored timestamp of 10:00 with LastRead at 10:00 is
                                // skipped, while 10:05 passes. With no stored value yet, any
                                // LastRead passes.
                                if (last.IsNotNull() && newer.UtcTimeStamp <= last.UtcTimeStamp)
                                    { continue; }

                                if (CallbackData == CallbackData.OnlyChanged && Object.Equals(newer, last))
                                    { continue; }

								// The value is stored before raising the event, so a listener that
								// throws does not cause the same value to be raised again.
								m_updates.m_values_2[x].Data = newer;
                                try
                                {
                                    ThreadInvoker.InvokeEvent(
                                    Update,
                                    this,
                                    new ElnoVan.EventArgs<DirectUpdateInfo>(
                                        new DirectUpdateInfo(newer, x)
                                        )
                                    );
                                }
                                catch (Exception ex)
                                {
                                    // A failing listener is logged, and the loop continues with
                                    // the next item.
                                    DirectUpdate.s_logger_0.Error("Error from listener of direct update", ex);
                                }
							}
						}
					}
				}
				else
				{
					// Incremental updates carry their own data. Only successful results for items
					// in this collection are delivered, with no timestamp check.
					foreach (var x in e.UpdateData)
					{
						if (x.Result.IsSuccess && x.Source.IsNotNull() && m_updates.m_values_2.ContainsKey(x.Source))
						{
							DirectUpdateItems.ValueData kvp;
							if (m_updates.m_values_2.TryGetValue(x.Source, out kvp) && kvp != null)
							{
								var last = kvp.Data;

                                // In any mode other than OnlyChanged, every successful update is
                                // delivered even when the value is unchanged.
                                if (CallbackData == CallbackData.OnlyChanged && Object.Equals(last, x.Data))
                                    { continue; }

                                m_updates.m_values_2[x.Source].Data = x.Data;
                                try
                                {
                                    ThreadInvoker.InvokeEvent(
                                        Update,
                                        this,
                                        new ElnoVan.EventArgs<DirectUpdateInfo>(
                                            new DirectUpdateInfo(x.Data, x.Source)
                                            )
                                        );
                                }
                                catch (Exception ex)
                                {
                                    DirectUpdate.s_logger_0.Error("Error from listener of direct update", ex);
                                }
							}
						}
					}
				}
			}
		}
    }
}

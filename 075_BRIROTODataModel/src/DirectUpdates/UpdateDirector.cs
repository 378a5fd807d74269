/*
 * Keeps one UpdateDirector per event source in a static table that matches sources by reference
 * and holds each director through a weak reference. Each director subscribes once to its source's
 * DataRead and passes every event to two listener lists, direct first, then timed. The Add methods
 * find or create the director and subscribe under its lock. Callers keep the returned director to
 * remove their listener later.
 */
using BRIROTO.BasicObjects;
using System;
using log4net;
using ElnoVan;

namespace BRIROTO.DataModel.DirectUpdates {
  internal class UpdateDirector {
    internal static ILog s_logger = LogManager.GetLogger(typeof(UpdateDirector));

    /// <summary>
    /// Keys are compared by reference, not Equals, so two sources that are equal by value still get
    /// separate directors.
    /// </summary>
    private static WeakKeyDictionary<IEventSource, ElnoVan.WeakReference<UpdateDirector>> s_Updates = new WeakKeyDictionary<IEventSource, ElnoVan.WeakReference<UpdateDirector>>(RefEqualityComparer<IEventSource>.Instance);
    private EventHandler<DataChangingInfo> m_directEvent;
    private EventHandler<DataChangingInfo> m_timedEvent;
    private IEventSource m_source;

    private UpdateDirector() { }

    public static UpdateDirector AddTimedUpdate(IEventSource source, EventHandler<DataChangingInfo> listener) {
      UpdateDirector retval = GetDirector(source);
      // Locking the director orders this change against the Remove methods that alter the same
      // delegate field.
      lock (retval) {
        retval.m_timedEvent += listener;
      }

      return retval;
    }

    public static UpdateDirector AddDirectUpdate(IEventSource source, EventHandler<DataChangingInfo> listener) {
      UpdateDirector retval = GetDirector(source);
      lock (retval) {
        retval.m_directEvent += listener;
      }
      return retval;
    }

    private static UpdateDirector GetDirector(IEventSource source) {
      UpdateDirector retval;
      lock (s_Updates) {
        ElnoVan.WeakReference<UpdateDirector> oldEntry;
        // A director is created when the source has no entry or the director's weak reference has
        // been cleared. The new director subscribes to DataRead and overwrites the stale entry.
        if (!s_Updates.TryGetValue(source, out oldEntry) ||
            (retval = oldEntry.Target).IsNull()) {
          retval = new UpdateDirector();
          retval.m_source = source;
          source.DataRead += retval.source_DataRead;
          s_Updates[source] = new ElnoVan.WeakReference<UpdateDirector>(retval);
        }
      }
      return retval;
    }

    public void RemoveTimedUpdate(EventHandler<DataChangingInfo> listener) {
      lock (this) {
        m_timedEvent -= listener;
      }
    }

    public void RemoveDirectUpdate(EventHandler<DataChangingInfo> listener) {
      lock (this) {
        m_directEvent -= listener;
      }
    }

    /// <summary>
    /// Each list is raised in its own try, so an exception from the direct listeners is logged and
    /// the timed listeners still run.
    /// </summary>
    private void source_DataRead(object sender, DataChangingInfo e) {
      try {
        ThreadInvoker.InvokeEvent(m_directEvent, sender, e);
      }
      catch (Exception ex) {
        s_logger.Error("Error from Direct Update listening to event", ex);
      }
      try {
        ThreadInvoker.InvokeEvent(m_timedEvent, sender, e);
      }
      catch (Exception ex) {
        s_logger.Error("Error from Timed Updates listening to event", ex);
      }
    }
  }
}

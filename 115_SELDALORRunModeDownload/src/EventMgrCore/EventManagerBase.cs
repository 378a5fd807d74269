/*
 * Keeps a name-keyed table of published events and their combined handler delegates, guarded by a
 * single lock. An event exists once Publish adds its name with a null delegate. InnerSubscribe and
 * InnerUnsubscribe replace the stored delegate with a new, larger or smaller one, and
 * InnerClearEventHandlers resets it to null. UnPublish removes a name only while it has no
 * handlers. InnerFire reads the current delegate under the lock and passes it to EventHelper
 * outside the lock.
 */
using System;
using System.Collections.Generic;
using SELDALOR.Logger;

namespace SELDALOR.RunModeDownload.EventMgrCore
{
    /// <summary>
    ///  提供事件管理器基础功能.
    /// 可由调用者自行派生Event Manager类.
    /// </summary>
    internal abstract class EventManagerBase
    {
        #region Private Fields

        private static SELDALOR.Logger.ICCWLogger _logger;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private static SELDALOR.Logger.ICCWLogger Logger
        {
            get
            {
                return _logger ?? (_logger = SELDALOR.Logger.CCWLogger.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType));
            }
        }

        /// <summary>
        /// A key being present means the event is published; a null value means it is published
        /// with no handlers. Values are replaced, never changed in place, because delegates are
        /// immutable.
        /// </summary>
        readonly Dictionary<string, Delegate> _delegatesDict = new Dictionary<string, Delegate>();
        /// <summary>
        /// Guards every read and write of _delegatesDict. The methods below call IsContainedKey
        /// while already holding this lock; Monitor locks are reentrant for the same thread, so the
        /// nested lock does not block.
        /// </summary>
        readonly object _syncLock = new object();

        #endregion

        #region Public Methods

        #region <<Publish and UnPublish Event>>

        /// <summary>
        /// Publish event specified by name.
        /// </summary>
        /// <param name="eventName">string. name of the event.</param>
        /// <returns>If the event is published return true, otherwise return false.</returns>
        protected bool Publish(string eventName)
        {
            lock (_syncLock)
            {
                // The check and the Add happen under one lock, so two threads publishing the same
                // name cannot both reach Add, which throws on a duplicate key.
                if (!IsContainedKey(eventName))
                {
                    _delegatesDict.Add(eventName, null);
                    return true;
                }
                RmdLogUtilities.ErrorFormat(Logger, "The Event {0} has been published.", eventName);
                return false;
            }
        }

        /// <summary>
        /// Publish event specified by eventNames.
        /// </summary>
        /// <param name="eventNames">string List of the event name.</param>
        protected void Publish(IList<string> eventNames)
        {
            // The results of the single-name Publish are discarded; a duplicate only produces its
            // log entry.
            foreach (var eventName in eventNames)
            {
                Publish(eventName);
            }
        }

        /// <summary>
        /// UnPublish event specified by name.
        /// </summary>
        /// <returns>If the event is unpublished return true, otherwise return false. </returns>
        protected bool UnPublish(string eventName)
        {
            lock (_syncLock)
            {
                if (IsContainedKey(eventName))
                {
                    Delegate eventHandler = _delegatesDict[eventName];
                    // Refuses to drop an event that still has subscribers, so handlers are not
                    // lost. Callers must unsubscribe or clear the handlers first.
                    if (eventHandler != null && eventHandler.GetInvocationList().Length > 0)
                    {
                        RmdLogUtilities.ErrorFormat(Logger, "Event handler of KeyName:{0} is not null when call the UnPublish method.", eventName);
                        return false;
                    }
                    return _delegatesDict.Remove(eventName);
                }
                RmdLogUtilities.ErrorFormat(Logger, "{0} of eventname is not exist when call the UnPublish method.", eventName);
                return false;
            }
        }

        /// <summary>
        /// UnPublish event specified by eventNames.
        /// </summary>
        /// <param name="eventNames">string List of the event name. </param>
        protected void UnPublish(IList<string> eventNames)
        {
            foreach (var eventName in eventNames)
            {
                UnPublish(eventName);
            }
        }

        /// <summary>
        /// Return whether the eventName specified event has been published. 
        /// </summary>
        /// <param name="eventName">string. name of the event.</param>
        /// <returns>If the event is published return true, otherwise return false.</returns>
        protected bool IsContainedKey(string eventName)
        {
            lock (_syncLock)
            {
                return _delegatesDict.ContainsKey(eventName);
            }
        }

        #endregion

        #region <<Modify EventHandler of the Event>>

        protected bool InnerClearEventHandlers(string eventName)
        {
            lock (_syncLock)
            {
                if (IsContainedKey(eventName))
                {
                    // The key is kept, so the event stays published and can later be unpublished
                    // or subscribed to again.
                    _delegatesDict[eventName] = null;
                    return true;
                }
                RmdLogUtilities.ErrorFormat(Logger, "{0} of key name is not exist when calls ClearEventHandlers method", eventName);
                return false;
            }
        }

        /// <summary>
        /// 订阅事件.
        /// </summary>
        /// <typeparam name="A">该事件对应的EventHandler回调函数所需的EventArgs类型.</typeparam>
        /// <param name="keyName">string. event的名字.</param>
        /// <param name="eventHandler">EventHandler类型. 被订阅的函数.</param>
        protected bool InnerSubscribe<A>(string keyName, EventHandler<A> eventHandler) where A : EventArgs
        {
            lock (_syncLock)
            {
                if (IsContainedKey(keyName))
                {
                    var evt = _delegatesDict[keyName];
                    // Rejects a handler when the stored delegate cannot be treated as
                    // EventHandler<A>, so one event's invocation list keeps a single delegate type
                    // for Combine.
                    if (evt != null && evt as EventHandler<A> == null)
                    {
                        RmdLogUtilities.ErrorFormat(Logger,
                            "Subscribe fail when register a handler which key is {0} because of the type of eventarg are mismatch", keyName);
                        return false;
                    }
                    // The first subscriber is stored as it is.
                    if (evt == null)
                        _delegatesDict[keyName] = eventHandler;
                    else
                    {
                        // 为避免同一个事件处理函数被绑定多次，调用Remove方法进行过滤.
                        evt = Delegate.Remove(evt, eventHandler) as EventHandler<A>;
                        // Remove followed by Combine keeps one copy. Subscribing h when the list
                        // is [h, g] gives [g] after Remove and [g, h] after Combine, so a repeated
                        // subscribe moves h to the end instead of duplicating it.
                        _delegatesDict[keyName] = Delegate.Combine(evt, eventHandler) as EventHandler<A>;
                    }
                    return true;
                }
                RmdLogUtilities.ErrorFormat(Logger, "{0} of key name is not exist when calls InnerSubscribe method", keyName);
                return false;
            }
        }

        /// <summary>
        /// 取消订阅事件.
        /// </summary>
        /// <typeparam name="A">该事件对应的EventHandler回调函数所需的EventArgs类型.</typeparam>
        /// <param name="keyName">string. event的名字.</param>
        /// <param name="eventHandler">EventHandler类型. 被取消订阅的函数.</param>
        protected bool InnerUnsubscribe<A>(string keyName, EventHandler<A> eventHandler) where A : EventArgs
        {
            lock (_syncLock)
            {
                if (IsContainedKey(keyName))
                {
                    // 使用Delegate.Remove方法从特定Event事件中删除特定的事件处理程序. 返回值为一个新的委托, 其调用列表中不含value元素.
                    var oldEvent = (EventHandler<A>)_delegatesDict[keyName];
                    // Delegate.Remove returns null once the last handler is gone, so the entry
                    // goes back to the published-without-handlers state that UnPublish accepts.
                    // Removing a handler that is not in the list leaves the list unchanged.
                    _delegatesDict[keyName] = Delegate.Remove(oldEvent, eventHandler) as EventHandler<A>;
                    return true;
                }
                RmdLogUtilities.ErrorFormat(Logger, "{0} of key name is not exist when calls InnerUnsubscribe method", keyName);
                return false;
            }
        }

        /// <summary>
        /// 触发事件.
        /// </summary>
        /// <typeparam name="A">该事件对应的EventHandler回调函数所需的EventArgs类型.</typeparam>
        /// <param name="keyName">被触发的事件名称.</param>
        /// <param name="args">被触发的事件的参数. <see cref="EventArgs">表示跟事件相关的参数. 如果使用默认参数，请将其置为EventArgs.Empty. 切不可以为NULL值.</see>.</param>
        /// <returns>true:触发成功; false:触发失败.</returns>
        protected bool InnerFire<A>(string keyName, object sender, A args, bool asyncCall) where A : EventArgs
        {
            Delegate eventDelegate = null;
            lock (_syncLock)
            {
                if (!IsContainedKey(keyName))
                {
                    RmdLogUtilities.ErrorFormat(Logger, "{0} of keyname is not exist when call the InnerFire method.", keyName);
                    return false;
                }

                // The delegate is copied to a local under the lock and used after the lock is
                // released. Handlers therefore run without holding this lock, and later
                // subscription changes do not alter this firing.
                eventDelegate = _delegatesDict[keyName];
                // A published event with no subscribers counts as a successful fire.
                if (eventDelegate == null)
                    return true;
            }

            if (asyncCall)
                EventHelper.FireAsync(eventDelegate, sender, args);
            else
                EventHelper.FireSync(eventDelegate, sender, args);

            // True is returned once EventHelper has been called; no result from the handlers is
            // checked here.
            return true;
        }

        #endregion

        #endregion
    }
}

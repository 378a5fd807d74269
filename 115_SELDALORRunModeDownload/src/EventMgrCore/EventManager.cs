/*
 * Maps enum members onto the string-keyed event store of EventManagerBase, so callers work with
 * enum values instead of event names. Each enum member becomes the key "EnumTypeName.MemberName".
 * Publish and UnPublish register or remove every member of an enum type at once. Subscribe,
 * Unsubscribe, the Fire overloads and ClearEventHandlers turn a single member into its key and
 * then call the base class's locked dictionary operations. An event must be published before
 * handlers can be attached or fired; otherwise the base calls log an error and return false. A
 * type argument that is not an enum is logged and rejected with false.
 */
using System;
using System.Collections.Generic;
using SELDALOR.Logger;

namespace SELDALOR.RunModeDownload.EventMgrCore
{
    /// <summary>
    /// 该类封装事件处理函数的订阅和取消订阅, 以及事件的触发.
    /// 此类提供给VSE、RMD等使用者自行派生.
    /// </summary>
    internal class EventManager : EventManagerBase, IEventManager
    {
        #region Private Fields

        /// <summary>
        /// Key format shared by GetEventNameList and GetEnumName, so the names built from a whole
        /// type match the names built from single members; an enum named Color with member Red
        /// gives "Color.Red".
        /// </summary>
        private const string NameFormat = "{0}.{1}";

        private static SELDALOR.Logger.ICCWLogger _logger;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private static SELDALOR.Logger.ICCWLogger Logger
        {
            get
            {
                // The logger is created on first use and cached. DeclaringType resolves to
                // EventManager, so entries from this class use their own logger rather than the
                // base class's.
                return _logger ?? (_logger = SELDALOR.Logger.CCWLogger.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType));
            }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// 发布Enum类型employType中定义的事件.
        /// </summary>
        /// <param name="enumType">Type类型对象. 必须为Enum类型. </param>
        protected void Publish(Type enumType)
        {
            // No enum check is done here; Enum.GetNames inside GetEventNameList throws
            // ArgumentException for a type that is not an enum. Names that are already published
            // are logged and skipped by the base Publish.
            IList<string> eventNames = GetEventNameList(enumType);
            Publish(eventNames);
        }

        /// <summary>
        /// 取消发布Enum类型enumType中定义的事件. 只能取消未订阅回调的事件, 如果一个事件已经订阅过回调, 那么此方法将返回false.
        /// </summary>
        /// <param name="enumType"><para>Type类型对象. 必须为Enum类型. </para></param>
        protected void UnPublish(Type enumType)
        {
            // Every member is attempted. Members that still have handlers, or that were never
            // published, are logged and left as they are.
            IList<string> eventNames = GetEventNameList(enumType);
            UnPublish(eventNames);
        }

        /// <summary>
        ///是否支持指定枚举编号的事件.
        /// </summary>
        /// <typeparam name="T">泛型T表示一个enum类型.</typeparam>
        /// <param name="enumItem">泛型对象. 必须为enum类型.</param>
        /// <returns>true:支持;false:不支持.</returns>
        public bool IsSupportedEvent<T>(T enumItem)
        {
            // Checked against typeof(T), so a type argument that is not an enum is logged and
            // reported as unsupported instead of producing an empty key.
            if (IsNotEnumType(typeof(T)))
            {
                return false;
            }
            var eventName = GetEnumName<T>(enumItem);
            // True only while the member's key is published, whether or not any handlers are
            // attached.
            return IsContainedKey(eventName);
        }

        /// <summary>
        /// 订阅事件.
        /// </summary>
        /// <typeparam name="T">泛型T表示一个enum类型. </typeparam>
        /// <typeparam name="A">该事件对应的EventHandler回调函数所需的EventArgs类型.</typeparam>
        /// <param name="enumItem">泛型对象,必须为Enum类型.</param>
        /// <param name="eventHandler">EventHandler类型.被订阅的函数.</param>
        /// <returns>订阅 成功返回true. 如果该事件已经订阅过回调函数, 则返回false.</returns>
        public bool Subscribe<T, A>(T enumItem, EventHandler<A> eventHandler) where A : EventArgs
        {
            if (IsNotEnumType(typeof(T)))
            {
                return false;
            }
            var eventName = GetEnumName(enumItem);
            // Returns false when the key is not published or when the stored handlers use a
            // different EventArgs type. Subscribing the same handler again leaves a single copy.
            return InnerSubscribe(eventName, eventHandler);
        }

        /// <summary>
        /// 取消订阅事件.
        /// </summary>
        /// <typeparam name="T">泛型T表示一个enum类型. </typeparam>
        /// <typeparam name="A">该事件对应的EventHandler回调函数所需的EventArgs类型.</typeparam>
        /// <param name="enumItem">泛型对象,必须为Enum类型.</param>
        /// <param name="eventHandler">EventHandler类型.被订阅的函数. 也可以是被的匿名方法.</param>
        /// <returns>取消成功返回true， 取消失败返回false.</returns>
        public bool Unsubscribe<T, A>(T enumItem, EventHandler<A> eventHandler) where A : EventArgs
        {
            if (IsNotEnumType(typeof(T)))
            {
                return false;
            }
            var eventName = GetEnumName(enumItem);
            // Returns true for any published key, even when the handler was never subscribed.
            return InnerUnsubscribe(eventName, eventHandler);
        }

        /// <summary>
        /// 同步触发该事件.
        /// </summary>
        /// <typeparam name="T">泛型T表示一个enum类型. </typeparam>
        /// <param name="enumItem">泛型对象,必须为Enum类型.</param>
        /// <param name="sender">第一个参数,表示调用此函数的对象. 一般传入this.</param>
        /// <returns>触发成功返回true. 触发失败返回false.</returns>
        public bool FireSync<T>(T enumItem, object sender)
        {
            return Fire<T>(enumItem, sender, false);
        }

        /// <summary>
        /// 异步触发该事件.
        /// </summary>
        /// <typeparam name="T">泛型T表示一个enum类型. </typeparam>
        /// <param name="enumItem">泛型对象,必须为Enum类型.</param>
        /// <param name="sender">第一个参数,表示调用此函数的对象. 一般传入this.</param>
        /// <returns>触发成功返回true. 触发失败返回false.</returns>
        public bool FireAsync<T>(T enumItem, object sender)
        {
            return Fire<T>(enumItem, sender, true);
        }

        /// <summary>
        /// 同步触发该事件.
        /// </summary>
        /// <typeparam name="T">泛型T表示一个enum类型. </typeparam>
        /// <typeparam name="A">该事件对应的EventHandler回调函数所需的EventArgs类型.</typeparam>
        /// <param name="enumItem">泛型对象,必须为Enum类型.</param>
        /// <param name="sender">第一个参数,表示调用此函数的对象. 一般传入this.</param>
        /// <param name="args"><see cref="EventArgs">表示跟事件相关的参数. </param>
        /// <returns>触发成功返回true. 触发失败返回false.</returns>
        public bool FireSync<T, A>(T enumItem, object sender, A args)
            where A : EventArgs
        {
            return Fire<T, A>(enumItem, sender, args, false);
        }

        /// <summary>
        /// 异步触发该事件.
        /// </summary>
        /// <typeparam name="T">泛型T表示一个enum类型. </typeparam>
        /// <typeparam name="A">该事件对应的EventHandler回调函数所需的EventArgs类型.</typeparam>
        /// <param name="enumItem">泛型对象,必须为Enum类型.</param>
        /// <param name="sender">第一个参数,表示调用此函数的对象. 一般传入this.</param>
        /// <param name="args"><see cref="EventArgs">表示跟事件相关的参数.</param>
        /// <returns>触发成功返回true. 触发失败返回false.</returns>
        public bool FireAsync<T, A>(T enumItem, object sender, A args)
            where A : EventArgs
        {
            return Fire<T, A>(enumItem, sender, args, true);
        }

        /// <summary>
        /// 触发事件.
        /// </summary>
        /// <typeparam name="T">泛型T表示一个enum类型. </typeparam>
        /// <param name="enumItem">泛型对象,必须为Enum类型.</param>
        /// <param name="sender">第一个参数,表示调用此函数的对象. 一般传入this.</param>
        /// <param name="bAsync">true:异步触发,false:同步触发.</param>
        /// <returns>触发成功时返回true, 触发失败时返回false.</returns>
        protected bool Fire<T>(T enumItem, object sender, bool bAsync)
        {
            if (IsNotEnumType(typeof(T)))
            {
                return false;
            }
            var eventName = GetEnumName(enumItem);
            // Supplies a fresh EventArgs rather than null, because the args passed to InnerFire
            // are documented as never null.
            return InnerFire<EventArgs>(eventName, sender, new EventArgs(), bAsync);
        }

        /// <summary>
        /// 触发事件.
        /// </summary>
        /// <typeparam name="T">泛型T表示一个enum类型. </typeparam>
        /// <typeparam name="A">该事件对应的Eventhandler回调函数所需的Eventargs类型.</typeparam>
        /// <returns>触发成功时返回true,触发失败时返回false.</returns>
        protected bool Fire<T, A>(T enumItem, object sender, A args, bool bAsync) where A : EventArgs
        {
            if (IsNotEnumType(typeof(T)))
            {
                return false;
            }
            var eventName = GetEnumName(enumItem);
            // A published event with no handlers still returns true; only an unknown key or a type
            // that is not an enum gives false.
            return InnerFire(eventName, sender, args, bAsync);
        }

        /// <summary>
        /// 清除事件的所有事件处理函数.
        /// </summary>
        /// <param name="enumType">Type类型表示一个Enum类型.</param>
        protected void ClearEventHandlers(Type enumType)
        {
            if (IsNotEnumType(enumType))
            {
                return;
            }
            IList<string> eventNames = GetEventNameList(enumType);
            // Each member's handlers are reset to null, but the member stays published. Members
            // that were never published are logged by the base and skipped.
            foreach (string eventName in eventNames)
            {
                InnerClearEventHandlers(eventName);
            }
        }

        /// <summary>
        /// 清除事件的所有事件处理函数.
        /// </summary>
        /// <typeparam name="T">泛型T表示一个enum类型.</typeparam>
        /// <param name="enumItem">泛型对象,必须为Enum类型.</param>
        protected bool ClearEventHandlers<T>(T enumItem)
        {
            if (IsNotEnumType(typeof(T)))
            {
                return false;
            }
            var eventName = GetEnumName(enumItem);
            return InnerClearEventHandlers(eventName);
        }
        

        /// <summary>
        /// Logs the rejected type before returning true, so every public entry point leaves a trace
        /// of a rejected call.
        /// </summary>
        private static bool IsNotEnumType(Type enumType)
        {
            bool res = !enumType.IsEnum;
            if (res)
            {
                RmdLogUtilities.ErrorFormat(Logger, "Input type is not enum. :--->{0}", enumType.ToString());
            }
            return res;
        }

        /// <summary>
        /// Builds one key per name that Enum.GetNames returns, using the simple type name without
        /// its namespace; enum Color { Red, Green } gives "Color.Red" and "Color.Green".
        /// </summary>
        private static IList<string> GetEventNameList(Type enumType)
        {
            string enumName = enumType.Name;
            string[] names = System.Enum.GetNames(enumType);
            IList<string> nameList = new List<string>();
            foreach (var name in names)
            {
                nameList.Add(String.Format(NameFormat, enumName, name));
            }
            return nameList;
        }

        private string GetEnumName<T>(T enumItem)
        {
            if (typeof(T).IsEnum)
            {
                string enumTypeName = typeof(T).Name;
                // Enum.GetName returns null for a value with no named member, and String.Format
                // prints null as empty. So (Color)7 maps to "Color.", which is never published,
                // and every lookup for it fails.
                string element = Enum.GetName(typeof(T), enumItem);
                return String.Format(NameFormat, enumTypeName, element);
            }
            // A type argument that is not an enum yields an empty key; the public callers already
            // reject that case before reaching here.
            return String.Empty;
        }

        #endregion
    }
}

/*
 * Extension helpers over readable and writable values. An opening read reuses a cached value when
 * one exists, and overloads without a priority use Normal. The string-based validate and write
 * paths parse first and reach the value only when parsing succeeds. Parse failures come back as a
 * response, or through the callback, instead of an exception. Two checks compiled only under DEBUG
 * trace a warning when a synchronous message is sent from thread 1 or from a thread named "Main
 * Thread".
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Threading;
using ElnoVan;

namespace BRIROTO.BasicObjects
{
    public static class UpdateValue
    {
        public static ResponseMessage OpeningRead(this IReadableValue readable, MessagePriority priority)
        {
            // A timestamp other than DateTime.MinValue means a read already happened, so the
            // cached value is reported as a success without a new read. A value that was never
            // read, such as a new ConnectionStatusData, falls through to SynchronousRead.
            var lastRead = readable.LastRead;
            if (lastRead.UtcTimeStamp != DateTime.MinValue)
            {
                // The untyped response carries only the cached timestamp and no data.
                return new ResponseMessage(null, ResultInfo.GetSuccessResult(), lastRead.UtcTimeStamp);
            }

            return readable.SynchronousRead(priority);
        }

        public static ResponseMessage<KindredData<TData>> OpeningRead<TData>(this IReadableValue<TData> readable, MessagePriority priority = MessagePriority.Normal)
        {
            var lastRead = readable.LastRead;
            if (lastRead.UtcTimeStamp != DateTime.MinValue)
            {
                // The typed form returns the cached KindredData itself as the payload.
                return new ResponseMessage<KindredData<TData>>(lastRead, lastRead.UtcTimeStamp);
            }

            return readable.SynchronousRead(priority);
        }

        /// <summary>
        /// A read with no priority given goes at normal priority.
        /// </summary>
        public static ResponseMessage SynchronousRead(this IReadableValue readable)
        {
            return readable.SynchronousRead(MessagePriority.Normal);
        }

        public static ResponseMessage<KindredData<TData>> SynchronousRead<TData>(this IReadableValue<TData> readable)
        {
            return readable.SynchronousRead(MessagePriority.Normal);
        }

        /// <summary>
        /// A write with no priority given goes at normal priority.
        /// </summary>
        public static ResponseMessage<KindredData<TData>> SynchronousWrite<TData>(this IWritableValue<TData> writable, TData data)
        {
            return writable.SynchronousWrite(data, MessagePriority.Normal);
        }

        public static ValidateResponse<TData> Validate<TData>(this IWritableValue<TData> writable, string strData)
        {
            KindredData<TData> data;
            // Parses first; only a parsed value reaches the value's own Validate.
            var result = writable.TryParse(strData, out data);

            if (result.IsSuccess)
            {
                return writable.Validate(data.Value_Data);
            }

            // A parse failure maps to ValidateResult.UnableToParse and keeps the parser's error
            // text.
            return new ValidateResponse<TData>(new ValidateResultInfo(ValidateResult.UnableToParse, result.ErrorMessage));
        }

        public static ResponseMessage<KindredData<TData>> SynchronousWrite<TData>(this IWritableValue<TData> writable, string strValue, MessagePriority priority)
        {
            KindredData<TData> data;
            var result = writable.TryParse(strValue, out data);
            if (!result.IsSuccess)
            {
                // Returns the parse result and whatever TryParse left in data, without writing.
                return new ResponseMessage<KindredData<TData>>(null, result, data, DateTime.UtcNow);
            }

            return writable.SynchronousWrite(data.Value_Data, priority);
        }

        public static void BeginWrite<TData>(this IWritableValue<TData> writable, string strValue, MessagePriority priority, object userToken, Response<KindredData<TData>> callback)
        {
            KindredData<TData> data;
            var result = writable.TryParse(strValue, out data);
            if (!result.IsSuccess)
            {
                // Without a callback, a parse failure is not reported anywhere; the method returns
                // without writing.
                if (callback != null)
                {
                    ThreadInvoker.BeginInvoke(callback, new ResponseMessage<KindredData<TData>>(userToken, result, data, DateTime.UtcNow));
                }

                return;
            }

            writable.BeginWrite(data.Value_Data, priority, userToken, callback);
        }

        /// <summary>
        /// Adapts an untyped Response to a typed one; a null response stays null.
        /// </summary>
        public static Response<TData> GetTypeResponse<TData>(this Response response)
        {
            if (response == null)
            {
                return null;
            }

            // The lambda passes the typed message on to the untyped delegate.
            return res => response(res);
        }

        /// <summary>
        /// When true, the two DEBUG checks below return at once.
        /// </summary>
        public static bool DisableTestSyncMessage
        {
            get;
            set;
        }

        /// <summary>
        /// Conditional("DEBUG") drops calls to this method from builds where DEBUG is not defined.
        /// message is not used; only the current thread is checked.
        /// </summary>
        [Conditional("DEBUG")]
        public static void TestSyncMsgOnMainThread(OnlineMessage message)
        {
            if (DisableTestSyncMessage)
            {
                return;
            }

            // Thread id 1, or the name "Main Thread", is taken to be the GUI thread. The finding
            // is only written to Trace, and nothing is thrown.
            if (Thread.CurrentThread.ManagedThreadId == 1 || Thread.CurrentThread.Name == "Main Thread")
            {
                StringBuilder builder = new StringBuilder();
                builder.AppendLine("Synchronous Comm message sent on a GUI thread.");
                builder.AppendLine("Thread: " + Thread.CurrentThread.ManagedThreadId.ToString());

                System.Diagnostics.Trace.Write(builder.ToString());
            }
        }

        [Conditional("DEBUG")]
        public static void TestSyncMsgOnMainThread(Type callerType)
        {
            if (DisableTestSyncMessage)
            {
                return;
            }

            if (Thread.CurrentThread.ManagedThreadId == 1 || Thread.CurrentThread.Name == "Main Thread")
            {
                StringBuilder builder = new StringBuilder();
                builder.AppendLine("Synchronous Comm message sent on a GUI thread.");
                builder.AppendLine("Thread: " + Thread.CurrentThread.ManagedThreadId.ToString());

                System.Diagnostics.Trace.Write(builder.ToString());
            }
        }
    }
}

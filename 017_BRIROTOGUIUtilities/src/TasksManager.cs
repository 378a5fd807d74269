using System;
using System.Drawing;
using ElnoVan;
using BRIROTO.BasicObjects;
using ElnoVan.Logging;
using System.Threading;
using System.Threading.Tasks;

using System.Globalization;

namespace BRIROTO.GUI.Utilities
{
    /// <summary>
    /// Represents a regular to be executed for long-running tasks.
    /// </summary>
    /// <typeparam name="TData">The type of auxiliary information that will be sent to the function to be executed.</typeparam>
    public class TaskRegular<TData> : Task
    {
        private Func<LongTaskData, TData, ResponseMessage > m_toCall;
        private TData m_data;

        /// <summary>
        /// Initializes a new instance of the <see cref="TaskRegular{TData}" /> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <param name="toCall">To call.</param>
        /// <param name="data">The auxiliary data required by the method to be executed.</param>
        /// <param name="userToken">The user token.</param>
        /// <param name="image">The image.</param>
        /// <param name="title">The title.</param>
        internal TaskRegular(TaskManager owner, Func<LongTaskData, TData, ResponseMessage > toCall, TData data, 
                             Object userToken, Image image, String title)
            :
            base(owner, userToken, image, title)
        {
            m_toCall = toCall;
            m_data = data;
        }

        /// <summary>
        /// Does the task.
        /// </summary>
        /// <returns>A <see cref="ResponseMessage" /> with the result of the execution.</returns>
        protected override ResponseMessage DoTask()
        {
            // The field is read when the task runs, not when it is built, so a value assigned
            // through Data1 before then is the one passed in.
            return m_toCall(TaskData, m_data);
        }

        /// <summary>
        /// Gets the error response.
        /// </summary>
        /// <param name="e">The e.</param>
        /// <returns>The response.</returns>
        protected override ResponseMessage GetErrorResponse(Exception e)
        {
            // The error is wrapped as a result with a UTC timestamp and the token held in
            // TaskData, so callers receive it as an ordinary response.
            return new ResponseMessage(TaskData.UserToken, new ExceptionResult(e), DateTime.UtcNow);
        }

        /// <summary>
        /// Assigning this while the task runs races with DoTask, which reads the field on the
        /// worker thread.
        /// </summary>
        public TData Data1
        {
            get { return m_data; }
            set { m_data = value; }
        }
    }

    /// <summary>
    /// Represents a regular to be executed for long-running tasks.
    /// </summary>
    /// <typeparam name="TData1">The type of the first auxiliary information that will be sent to the function to be executed.</typeparam>
    /// <typeparam name="TData2">The type of the second auxiliary information that will be sent to the function to be executed.</typeparam>
    public class TaskRegular<TData1, TData2> : Task
    {
        private Func<LongTaskData, TData1, TData2, ResponseMessage > m_toCall;
        private TData1 m_data1;
        private TData2 m_data2;

        /// <summary>
        /// Initializes a new instance of the <see cref="TaskRegular{TData1, TData2}" /> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <param name="toCall">To call.</param>
        /// <param name="data1">The first auxiliary data required by the method to be executed.</param>
        /// <param name="data2">The second auxiliary data required by the method to be executed.</param>
        /// <param name="userToken">The user token.</param>
        /// <param name="image">The image.</param>
        /// <param name="title">The title.</param>
        internal TaskRegular(TaskManager owner, Func<LongTaskData, TData1, TData2, ResponseMessage > toCall,
                             TData1 data1, TData2 data2, Object userToken, Image image, String title)
            :
            base(owner, userToken, image, title)
        {
            m_toCall = toCall;
            m_data1 = data1;
            m_data2 = data2;
        }

        /// <summary>
        /// Does the task.
        /// </summary>
        /// <returns>A <see cref="ResponseMessage" /> with the result of the execution.</returns>
        protected override ResponseMessage DoTask()
        {
            // Both data fields are read when the task runs, so values assigned through Data1 and
            // Data2 before then are the ones passed in.
            return m_toCall(TaskData, m_data1, m_data2);
        }

        /// <summary>
        /// Gets the error response.
        /// </summary>
        /// <param name="e">The e.</param>
        /// <returns>The response.</returns>
        protected override ResponseMessage GetErrorResponse(Exception e)
        {
            // Same error shape as the single-data task: an exception result, the TaskData token
            // and a UTC timestamp.
            return new ResponseMessage(TaskData.UserToken, new ExceptionResult(e), DateTime.UtcNow);
        }

        /// <summary>
        /// Assigning this while the task runs races with DoTask, which reads the field on the
        /// worker thread.
        /// </summary>
        public TData1 Data1
        {
            get { return m_data1; }
            set { m_data1 = value; }
        }

        /// <summary>
        /// Assigning this while the task runs races with DoTask, which reads the field on the
        /// worker thread.
        /// </summary>
        public TData2 Data2
        {
            get { return m_data2; }
            set { m_data2 = value; }
        }
    }

    /// <summary>
    /// Represents a regular to be executed for long-running tasks.
    /// </summary>
    /// <typeparam name="TRet">The type of the result.</typeparam>
    public abstract class Task<TRet> : Task
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Task{TRet}" /> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <param name="userToken">The user token.</param>
        /// <param name="image">The image.</param>
        /// <param name="title">The title.</param>
        internal Task(TaskManager owner, Object userToken, Image image, String title)
            : 
            base(owner, userToken, image, title)
        {
        }

        /// <summary>
        /// Begins this task. Not valid over a generic task. Use <see cref="Begin(object,BRIROTO.BasicObjects.Response{TRet})"/> instead.
        /// </summary>
        /// <param name="userToken">The user token.</param>
        /// <param name="callback">The callback.</param>
        private new void Begin(Object userToken, Response callback)
        {
            // Hidden and made private so callers of a typed task must supply a typed callback
            // through the public overload.
            base.Begin(userToken, callback);
        }

        /// <summary>
        /// Begins this task.
        /// </summary>
        /// <param name="userToken">The user token.</param>
        /// <param name="callback">The callback.</param>
        public void Begin(Object userToken, Response<TRet> callback)
        {
            // Start the process in a secondary thread
            var thread = new Thread((o) =>
            {
                // The cast is safe because Begin always starts the thread with a BeginTaskData.
                var data = (BeginTaskData)o;

                // Set the culture
                Thread.CurrentThread.CurrentCulture = data.CurrentCulture;
                // Set the UI culture
                Thread.CurrentThread.CurrentUICulture = data.CurrentUICulture;

                // Run the task
                ResponseMessage<TRet> resp;
                try
                {
                    resp = Run();
                }
                catch (Exception exception)
                {
                    if (BRIROTO.GUI.Utilities.TaskManager.logger.IsErrorEnabled)
                        BRIROTO.GUI.Utilities.TaskManager.logger.Error("Task could not be run", exception);

                    resp = (ResponseMessage<TRet>)GetErrorResponse(exception);
                }
                // With no callback the response is built and then dropped. The task still runs to
                // completion.
                if (data.Callback.IsNotNull())
                {
                    // The token passed to Begin replaces the token in the response, so the
                    // callback always sees the token of this call, not the one given at
                    // construction.
                    resp.UserToken = data.UserToken;
                    // Invoke the user callback
                    data.Callback(resp);
                }
            });
            // A background thread does not keep the process alive, so closing the tool ends a
            // running task without waiting for it.
            thread.IsBackground = true;
            // The culture and callback travel in one object because a parameterized thread start
            // accepts a single argument.
            thread.Start(new BeginTaskData()
            {
                UserToken = userToken,
                Callback = callback
            });
        }
        /// <summary>
        /// Begin Task data
        /// </summary>
        private class BeginTaskData
        {
            public Response<TRet> Callback;
            public Object UserToken;
            /// <summary>
            /// These initializers run when Begin builds this object on the calling thread. They
            /// capture the caller's culture before the worker thread exists.
            /// </summary>
            public CultureInfo CurrentCulture = CultureInfo.CurrentCulture;
            public CultureInfo CurrentUICulture = CultureInfo.CurrentUICulture;
        }

        /// <summary>
        /// Executes the task.
        /// </summary>
        /// <returns>The response.</returns>
        public new ResponseMessage<TRet> Run()
        {
            // The cast holds only while DoTask and GetErrorResponse return ResponseMessage of
            // TRet. The override below keeps error results in that typed form.
            return (ResponseMessage<TRet>)base.Run();
        }

        /// <summary>
        /// Gets the error response.
        /// </summary>
        /// <param name="e">The e.</param>
        /// <returns>The response.</returns>
        protected override ResponseMessage GetErrorResponse(Exception e)
        {
            // Error results are built in the typed form so that Run can cast them the same way as
            // normal results.
            return new ResponseMessage<TRet>(TaskData.UserToken, e);
        }
    }

    /// <summary>
    /// Defines a task to be executed for long-running tasks.
    /// </summary>
    /// <typeparam name="TRet">The expected return type of the task..</typeparam>
    public class TaskRet<TRet> : Task<TRet>
    {
        private Func<LongTaskData, ResponseMessage<TRet> > m_toCall;

        /// <summary>
        /// Initializes a new instance of the <see cref="TaskRet{TRet}" /> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <param name="toCall">To call.</param>
        /// <param name="userToken">The user token.</param>
        /// <param name="image">The image.</param>
        /// <param name="title">The title.</param>
        internal TaskRet(TaskManager owner, Func<LongTaskData, ResponseMessage<TRet> > toCall, Object userToken, Image image, String title)
            :
            base(owner, userToken, image, title)
        {
            m_toCall = toCall;
        }

        /// <summary>
        /// Does the task.
        /// </summary>
        /// <returns>A <see cref="ResponseMessage" /> with the result of the execution</returns>
        protected override ResponseMessage DoTask()
        {
            // The delegate must return a typed response. An untyped one would make the cast in Run
            // fail.
            return m_toCall(TaskData);
        }
    }

    /// <summary>
    /// Defines a task to be executed for long-running tasks.
    /// </summary>
    /// <typeparam name="TData">The type of auxiliary information that will be sent to the function to be executed.</typeparam>
    /// <typeparam name="TRet">The expected return type of the task.</typeparam>
    public class TaskRet<TData, TRet> : Task<TRet>
    {
        private Func<LongTaskData, TData, ResponseMessage<TRet> > m_toCall;
        private TData m_data;

        /// <summary>
        /// Initializes a new instance of the <see cref="TaskRet{TData, TRet}" /> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <param name="toCall">To call.</param>
        /// <param name="data">The auxiliary data required by the method to be executed.</param>
        /// <param name="userToken">The user token.</param>
        /// <param name="image">The image.</param>
        /// <param name="title">The title.</param>
        internal TaskRet(TaskManager owner, Func<LongTaskData, TData, ResponseMessage<TRet> > toCall, TData data,
                        Object userToken, Image image, String title)
            :
            base(owner, userToken, image, title)
        {
            m_toCall = toCall;
            m_data = data;
        }

        /// <summary>
        /// Does the task.
        /// </summary>
        /// <returns>A <see cref="ResponseMessage" /> with the result of the execution</returns>
        protected override ResponseMessage DoTask()
        {
            // The data field is read when the task runs, so a value assigned through Data1 before
            // then is used.
            return m_toCall(TaskData, m_data);
        }

        /// <summary>
        /// Assigning this while the task runs races with DoTask, which reads the field on the
        /// worker thread.
        /// </summary>
        public TData Data1
        {
            get { return m_data; }
            set { m_data = value; }
        }
    }

    /// <summary>
    /// Defines a task to be executed for long-running tasks.
    /// </summary>
    /// <typeparam name="TData1">The type of the first auxiliary information that will be sent to the function to be executed.</typeparam>
    /// <typeparam name="TData2">The type of the second auxiliary information that will be sent to the function to be executed.</typeparam>
    /// <typeparam name="TRet">The expected return type of the task.</typeparam>
    public class TaskRet<TData1, TData2, TRet> : Task<TRet>
    {
        private Func<LongTaskData, TData1, TData2, ResponseMessage<TRet> > m_toCall;
        private TData1 m_data1;
        private TData2 m_data2;

        /// <summary>
        /// Initializes a new instance of the <see cref="TaskRet{TData1, TData2, TRet}" /> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <param name="toCall">To call.</param>
        /// <param name="data1">The first auxiliary data required by the method to be executed.</param>
        /// <param name="data2">The second auxiliary data required by the method to be executed.</param>
        /// <param name="userToken">The user token.</param>
        /// <param name="image">The image.</param>
        /// <param name="title">The title.</param>
        internal TaskRet(TaskManager owner, Func<LongTaskData, TData1, TData2, ResponseMessage<TRet> > toCall,
                        TData1 data1, TData2 data2, Object userToken, Image image, String title)
            :
            base(owner, userToken, image, title)
        {
            m_toCall = toCall;
            m_data1 = data1;
            m_data2 = data2;
        }

        /// <summary>
        /// Does the task.
        /// </summary>
        /// <returns>A <see cref="ResponseMessage" /> with the result of the execution</returns>
        protected override ResponseMessage DoTask()
        {
            // Both data fields are read when the task runs, so values assigned through Data1 and
            // Data2 before then are used.
            return m_toCall(TaskData, m_data1, m_data2);
        }

        /// <summary>
        /// Assigning this while the task runs races with DoTask, which reads the field on the
        /// worker thread.
        /// </summary>
        public TData1 Data1
        {
            get { return m_data1; }
            set { m_data1 = value; }
        }

        /// <summary>
        /// Assigning this while the task runs races with DoTask, which reads the field on the
        /// worker thread.
        /// </summary>
        public TData2 Data2
        {
            get { return m_data2; }
            set { m_data2 = value; }
        }
    }

    /// <summary>
    /// Represents a regular to be executed for long-running tasks.
    /// </summary>
    public class TaskAsync : Task
    {
        private ResponseMessage m_response;
        /// <summary>
        /// Starts unsignalled, so DoTask waits until TaskDone supplies a response. One Set releases
        /// one wait.
        /// </summary>
        private AutoResetEvent m_resetEvent = new AutoResetEvent(false);

        /// <summary>
        /// Initializes a new instance of the <see cref="TaskAsync" /> class.
        /// </summary>
        /// <param name="owner">The manager this task is managed in.</param>
        /// <param name="userToken">The user token.</param>
        /// <param name="image">The image.</param>
        /// <param name="title">The title.</param>
        internal TaskAsync(TaskManager owner, Object userToken, Image image, String title)
            :
            base(owner, userToken, image, title)
        {
        }

        /// <summary>
        /// Does the task.
        /// </summary>
        /// <returns>A response mesage with the result of the execution.</returns>
        protected override ResponseMessage DoTask()
        {
            // Blocks the task's thread until TaskDone is called. If TaskDone came first, the event
            // stays signalled and this returns at once. If TaskDone is never called, this waits
            // forever.
            m_resetEvent.WaitOne();
            return m_response;
        }

        /// <summary>
        /// Gets the error response.
        /// </summary>
        /// <param name="e">The exception occurred.</param>
        /// <returns>The response.</returns>
        protected override ResponseMessage GetErrorResponse(Exception e)
        {
            // Failures while waiting come back in the same untyped error shape as the other
            // untyped tasks.
            return new ResponseMessage(TaskData.UserToken, new ExceptionResult(e), DateTime.UtcNow);
        }
        
        /// <summary>
        /// The task has finished. Provide the response so that the caller can stop its waiting.
        /// </summary>
        /// <param name="response">The response.</param>
        /// <exception cref="ArgumentNullException">response;A proper response must be provided to end the task!</exception>
        public void TaskDone(ResponseMessage response)
        {
            // A null response is rejected here, so DoTask never returns null through this path and
            // the waiting thread is not released without a result.
            if (response.IsNull())
                throw new ArgumentNullException("response", "A proper response must be provided to end the task!");
            m_response = response;
            // The response is stored before the event is set, so the thread woken in DoTask reads
            // this response and not an earlier value.
            m_resetEvent.Set();
        }
    }

    /// <summary>
    /// Defines a task to be executed for long-running tasks.
    /// </summary>
    public class TaskIndependent : Task
    {
        private Func<LongTaskData, ResponseMessage> m_toCall;

        /// <summary>
        /// Initializes a new instance of the <see cref="TaskIndependent" /> class.
        /// </summary>
        /// <param name="toCall">To call.</param>
        /// <param name="userToken">The user token.</param>
        /// <param name="image">The image.</param>
        /// <param name="title">The title.</param>
        public TaskIndependent(Func<LongTaskData, ResponseMessage> toCall, Object userToken, Image image, String title)
            :
            base(null, userToken, image, title)
        {
            // This task is created with no owning manager.
            m_toCall = toCall;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TaskIndependent" /> class.
        /// </summary>
        /// <param name="toCall">To call.</param>
        /// <param name="userToken">The user token.</param>
        /// <param name="image">The image.</param>
        /// <param name="title">The title.</param>
        /// <param name="successText">The success text.</param>
        [Obsolete]
        public TaskIndependent(Func<LongTaskData, ResponseMessage> toCall, Object userToken, Image image, String title, String successText)
            :
            base(null, userToken, image, title)
        {
            m_toCall = toCall;
        }

        /// <summary>
        /// Does the task.
        /// </summary>
        /// <returns>The response of the task.</returns>
        protected override ResponseMessage DoTask()
        {
            return m_toCall(TaskData);
        }

        /// <summary>
        /// Gets the error response.
        /// </summary>
        /// <param name="e">The e.</param>
        /// <returns>The response.</returns>
        protected override ResponseMessage GetErrorResponse(Exception e)
        {
            // Same untyped error shape as the other untyped tasks, with a UTC timestamp.
            return new ResponseMessage(TaskData.UserToken, new ExceptionResult(e), DateTime.UtcNow);
        }
    }
}

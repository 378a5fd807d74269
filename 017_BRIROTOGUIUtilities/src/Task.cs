/*
 * Runs a long operation in coordination with a TaskManager and tells StartStop listeners when it
 * starts and ends. Run refuses a second concurrent run and records the task with its manager. On
 * the GUI thread it starts RunTask on a new STA worker and calls the manager's ShowDialog;
 * elsewhere it runs RunTask inline. RunTask raises StartStop around DoTask and turns cancellation,
 * exceptions and a missing ResultInfo into a consistent response. Begin wraps Run on a background
 * thread and hands the result to a callback, and TaskRegular supplies DoTask from a delegate.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using ElnoVan;
using BRIROTO.BasicObjects;
using System.Drawing;
using System.Diagnostics;
using System.Globalization;

namespace BRIROTO.GUI.Utilities
{
   public abstract class Task : ITask
   {
      private WeakEvent<TaskEventArgs> m_startStop = new WeakEvent<TaskEventArgs>();
      private WeakEvent<ReplyResponseMessage> m_errorOccurred = new WeakEvent<ReplyResponseMessage>();
      private WeakEvent<RetryAbortEventArgs> m_retryAbort = new WeakEvent<RetryAbortEventArgs>();

      private bool m_isRunning;
      private ITask m_retryAbortTask;

      /// <summary>
      /// Skips ShowDialog for the next inline, non-GUI run only; Run resets it to false after
      /// RunTask returns.
      /// </summary>
      internal bool DontShowDialog;
      protected abstract ResponseMessage DoTask();
      protected abstract ResponseMessage GetErrorResponse(Exception e);

      internal ThreadInvoker MainContext { get; private set; }

      public ITaskManager TaskManager
      {
         get { return m_taskManager; }
      }
      internal TaskManager m_taskManager;

      public LongTaskData TaskData { get; private set; }
      public TaskEventArgs LastEvent { get; private set; }
      public Image Image { get; set; }
      public string Title { get; set; }
      public string ErrorQuestion { get; set; }
      public IConnection Connection { get; set; }
      public bool AllowIgnoreError { get; set; }
      public ITask RetryAbortTask
      {
         [DebuggerStepThrough]
         get { return m_retryAbortTask; }
         [DebuggerStepThrough]
         set
         {
            // The previous task is unsubscribed, but the new one is subscribed only while a run is
            // in progress. Run attaches and detaches the handler itself, and the shared lock keeps
            // the two from interleaving.
            lock (this)
            {
               if (m_retryAbortTask.IsNotNull())
                  m_retryAbortTask.StartStop -= RetryAbortTask_StartStop;
               m_retryAbortTask = value;
               if (m_retryAbortTask.IsNotNull() && m_isRunning)
                  m_retryAbortTask.StartStop += RetryAbortTask_StartStop;
            }
         }
      }

      /// <summary>
      /// A null title becomes an empty string, and LastEvent is filled here so it is already set
      /// before the first run.
      /// </summary>
      internal Task(TaskManager owner, object userToken, Image image, string title)
      {
         AllowIgnoreError = true;
         m_taskManager = owner;
         if (owner.IsNotNull())
            MainContext = owner.MainContext;
         Image = image;
         if (ReferenceEquals(title, null))
            title = string.Empty;
         Title = title;
         TaskData = new LongTaskData(new ProgressTask(null, userToken), this);

         LastEvent = new TaskEventArgs(this, TaskData);
      }

      /// <summary>
      /// Sets the cancel flag that RunTask checks after DoTask returns, and cancels outstanding
      /// messages on the connection if one is set. RunTask clears the flag before it starts, so a
      /// cancel made earlier than that is dropped.
      /// </summary>
      public void CancelTask()
      {
         TaskData.ProgressTask.Cancel = true;
         IConnection connection = Connection;
         if (connection.IsNotNull())
            connection.CancelAllMessages();
      }

      public event EventHandler<TaskEventArgs> StartStop
      {
         add { m_startStop.Add(value); }
         remove { m_startStop.Remove(value); }
      }

      #region Error callback
      public event EventHandler<ReplyResponseMessage> ErrorOccurred
      {
         add { m_errorOccurred.Add(value); }
         remove { m_errorOccurred.Remove(value); }
      }
      public event EventHandler<RetryAbortEventArgs> RetryAbort
      {
         add { m_retryAbort.Add(value); }
         remove { m_retryAbort.Remove(value); }
      }
      #endregion

      /// <summary>
      /// Exceptions from Run, including its refusal to run twice, are logged and converted by
      /// GetErrorResponse. A given callback receives the response with its UserToken replaced by
      /// the one passed here; without a callback the response is dropped.
      /// </summary>
      public void Begin(object userToken, Response callback)
      {
         Thread t = new Thread(o =>
            {
               BeginTaskData data = (BeginTaskData)o;
               Thread.CurrentThread.CurrentCulture = data.CurrentCulture;
               Thread.CurrentThread.CurrentUICulture = data.CurrentUICulture;

               ResponseMessage response;
               try
               {
                  response = Run();
               }
               catch (Exception exception)
               {
                  if (BRIROTO.GUI.Utilities.TaskManager.logger.IsErrorEnabled)
                     BRIROTO.GUI.Utilities.TaskManager.logger.Error("Task could not be run", exception);

                  response = GetErrorResponse(exception);
               }

               if (data.Callback.IsNotNull())
               {
                  response.UserToken = data.UserToken;
                  data.Callback(response);
               }
            });
         t.IsBackground = true;
         t.Start(new BeginTaskData { UserToken = userToken, Callback = callback });
      }
      private class BeginTaskData
      {
         public Response Callback;
         public object UserToken;
         /// <summary>
         /// Field initializers run when the object is built in Begin, on the caller's thread, so
         /// the worker takes on the caller's cultures.
         /// </summary>
         public CultureInfo CurrentCulture = CultureInfo.CurrentCulture;
         public CultureInfo CurrentUICulture = CultureInfo.CurrentUICulture;
      }

      public ResponseMessage Run()
      {
         lock (this)
         {
            if (m_isRunning)
               throw new InvalidOperationException("Cannot restart a task while it is running!");

            m_isRunning = true;
            if (m_retryAbortTask.IsNotNull())
               m_retryAbortTask.StartStop += RetryAbortTask_StartStop;
         }

         // The checks below throw inside this try, so the finally still clears m_isRunning and
         // detaches the retry/abort handler.
         try
         {
            bool isGUIThread = false;

            ThreadInvoker currentContext = ThreadInvoker.Current;

            if (m_taskManager.IsNotNull())
            {
               isGUIThread = TaskManager.MainContext.Equals(currentContext);
               // With the Modeless option set, a call from the GUI thread is refused. A task
               // without a manager is refused on any thread whose ThreadInvoker can invoke.
               if (m_taskManager.m_options.IsBitSetUInt32(LongTaskOptions.Modeless))
               {
                  if (isGUIThread)
                     throw new ArgumentException("You must have a modal window when calling from a GUI thread.");
               }
               m_taskManager.RecordTask(this);
            }
            else if (currentContext.CanInvoke)
            {
               throw new InvalidOperationException("Can only run independant tasks on a non-GUI thread.");
            }

            RunData data = new RunData();

            // On the GUI thread the work moves to an STA background thread while ShowDialog runs
            // here. data.Response is read only after ShowDialog returns.
            if (isGUIThread)
            {
               Thread runTaskThread = new Thread(RunTask);
               runTaskThread.IsBackground = true;
               runTaskThread.SetApartmentState(ApartmentState.STA);
               runTaskThread.Name = "Run Long Task";
               runTaskThread.Start(data);
               m_taskManager.ShowDialog();
            }
            else
            {
               if (m_taskManager.IsNotNull() && !DontShowDialog)
                  m_taskManager.ShowDialog();
               RunTask(data);
               DontShowDialog = false;
            }

            return data.Response;
         }
         finally
         {
            lock (this)
            {
               m_isRunning = false;
               if (m_retryAbortTask.IsNotNull())
                  m_retryAbortTask.StartStop -= RetryAbortTask_StartStop;
            }
         }
      }
      private class RunData
      {
         public ResponseMessage Response;
         /// <summary>
         /// These are captured on the thread that calls Run and applied in RunTask, which may run
         /// on the worker.
         /// </summary>
         public CultureInfo CurrentCulture = CultureInfo.CurrentCulture;
         public CultureInfo CurrentUICulture = CultureInfo.CurrentUICulture;
      }

      /// <summary>
      /// Reacts only to RetryAbortTask's ending event. A successful result raises RetryAbort with
      /// no result, and any other raises it carrying the failed ResultInfo.
      /// </summary>
      private void RetryAbortTask_StartStop(object sender, TaskEventArgs e)
      {
         if (e.IsEnding)
         {
            if (e.EndingResponse.ResultInfo.IsSuccess)
               RetryError();
            else
               AbortError(e.EndingResponse.ResultInfo);
         }
      }

      public void AbortError(ResultInfo result)
      {
         m_retryAbort.Invoke(this, new RetryAbortEventArgs(result));
      }

      public void RetryError()
      {
         m_retryAbort.Invoke(this, new RetryAbortEventArgs());
      }

      [Obsolete("Error handling is done differently now.", false)]
      public void ErrorEncountered(ReplyResponseMessage reply)
      {
         m_errorOccurred.Invoke(this, reply);
      }

      private void RunTask(object o)
      {
         RunData data = (RunData)o;

         Thread.CurrentThread.CurrentCulture = data.CurrentCulture;
         Thread.CurrentThread.CurrentUICulture = data.CurrentUICulture;
         // With a manager, the worker waits for the dialog's shown signal before any start event
         // or DoTask call.
         if (TaskManager.IsNotNull())
            m_taskManager.m_dialogShown.WaitOne();

         TaskData.ProgressTask.Cancel = false;

         TaskEventArgs e = new TaskEventArgs(this, true, TaskData, new ResponseMessage(TaskData.UserToken, ResultInfo.GetSuccessResult(), DateTime.MinValue));
         LastEvent = e;
         try
         {
            // Subscriber exceptions are logged and swallowed so a failing listener cannot stop the
            // task.
            m_startStop.Invoke(this, e);
         }
         catch (Exception toLog)
         {
            if (BRIROTO.GUI.Utilities.TaskManager.logger.IsErrorEnabled)
               BRIROTO.GUI.Utilities.TaskManager.logger.Error("Client threw exception when informed of task start", toLog);
         }

         try
         {
            data.Response = DoTask();
         }
         catch (Exception exception)
         {
            if (BRIROTO.GUI.Utilities.TaskManager.logger.IsErrorEnabled)
               BRIROTO.GUI.Utilities.TaskManager.logger.Error("Task threw exception", exception);

            data.Response = GetErrorResponse(exception);
         }

         // Cancellation overrides whatever DoTask returned, success included. A response with no
         // ResultInfo gets an ExceptionResult wrapping a NullReferenceException, so end-event
         // listeners get a ResultInfo.
         if (TaskData.ProgressTask.Cancel)
            data.Response.ResultInfo = ResultInfo.GetCanceledResult();
         if (data.Response.ResultInfo.IsNull())
         {
            if (BRIROTO.GUI.Utilities.TaskManager.logger.IsErrorEnabled)
               BRIROTO.GUI.Utilities.TaskManager.logger.Error("Task didn't return a ResultInfo!");

            data.Response.ResultInfo = new BRIROTO.BasicObjects.ExceptionResult(new NullReferenceException("Task didn't return a ResultInfo!"));
         }

         e = new TaskEventArgs(this, false, TaskData, data.Response);
         LastEvent = e;
         try
         {
            m_startStop.Invoke(this, e);
         }
         catch (Exception toLog)
         {
            if (BRIROTO.GUI.Utilities.TaskManager.logger.IsErrorEnabled)
               BRIROTO.GUI.Utilities.TaskManager.logger.Error("Client threw exception when informed of task end", toLog);
         }
      }
   }

   /// <summary>
   /// The work is the delegate given at construction, called with TaskData. Failures become an
   /// ExceptionResult response stamped with the current UTC time.
   /// </summary>
   public class TaskRegular : Task
   {
      Func<LongTaskData, ResponseMessage> m_toCall;

      internal TaskRegular(TaskManager owner, Func<LongTaskData, ResponseMessage> toCall, object userToken, Image image, string title)
         : base(owner, userToken, image, title)
      {
         m_toCall = toCall;
      }

      protected override ResponseMessage DoTask()
      {
         return m_toCall(TaskData);
      }

      protected override ResponseMessage GetErrorResponse(Exception e)
      {
         return new ResponseMessage(TaskData.UserToken, new ExceptionResult(e), DateTime.UtcNow);
      }
   }
}

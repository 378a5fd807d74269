using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using BRIROTO.BasicObjects;
using ElnoVan;
using log4net;

namespace BRIROTO.GUI.Utilities
{
    /// <summary>
    /// Creates the long tasks of one window, shows them in the progress window while they run and
    /// shows their errors to the user.
    /// </summary>
    public class TaskManager : ITaskManager
    {
        internal static readonly ILog logger = LogManager.GetLogger(typeof(TaskManager));

        /// <summary>
        /// Results already shown to the user; ShowIfError shows them again only when asked to.
        /// </summary>
        private static readonly ConditionalWeakTable<ResultInfo, object> s_shownResults = new ConditionalWeakTable<ResultInfo, object>();

        internal LongTaskOptions m_options;

        /// <summary>
        /// Set once the progress window is up; a task starts only after that.
        /// </summary>
        internal ManualResetEvent m_dialogShown = new ManualResetEvent(false);

        private readonly IWin32Window m_owner;
        private readonly string m_title;
        private readonly List<Task> m_tasks = new List<Task>();
        /// <summary>
        /// The ProgressWindowWpf, held as object so that this class loads where WPF is missing (Mono).
        /// </summary>
        private object m_window;

        public TaskManager(IWin32Window owner, LongTaskOptions options, string title)
            : this(owner, ThreadInvoker.Current, options, title)
        {
        }

        public TaskManager(IWin32Window owner, ThreadInvoker mainContext, LongTaskOptions options, string title)
        {
            m_owner = owner;
            MainContext = mainContext;
            m_options = options;
            m_title = title;
        }

        public object Tag { get; set; }

        public ThreadInvoker MainContext { get; private set; }

        public IWin32Window CurrentTopWindow
        {
            get { return m_owner; }
        }

        #region Creating tasks
        public TaskRegular CreateTask(Func<LongTaskData, ResponseMessage> toCall, object userToken, Image image, string title)
        {
            return new TaskRegular(this, toCall, userToken, image, title);
        }

        public TaskRegular<TData> CreateTask<TData>(Func<LongTaskData, TData, ResponseMessage> toCall, TData data, object userToken, Image image, string title, string successText = null)
        {
            return new TaskRegular<TData>(this, toCall, data, userToken, image, title);
        }

        public TaskRegular<TData1, TData2> CreateTask<TData1, TData2>(Func<LongTaskData, TData1, TData2, ResponseMessage> toCall, TData1 data1, TData2 data2, object userToken, Image image, string title, string successText = null)
        {
            return new TaskRegular<TData1, TData2>(this, toCall, data1, data2, userToken, image, title);
        }

        public TaskRet<TRet> CreateTask<TRet>(Func<LongTaskData, ResponseMessage<TRet>> toCall, object userToken, Image image, string title, string successText = null)
        {
            return new TaskRet<TRet>(this, toCall, userToken, image, title);
        }

        /// <summary>
        /// A task with data and a result; taskCompleteOutput, when given, is what the task outputs once its work has
        /// succeeded: its last progress line.
        /// </summary>
        public TaskRet<TData, TRet> CreateTask<TData, TRet>(Func<LongTaskData, TData, ResponseMessage<TRet>> toCall, TData data, object userToken = null, Image image = null, string title = null, string successText = null, string taskCompleteOutput = null)
        {
            Func<LongTaskData, TData, ResponseMessage<TRet>> call = taskCompleteOutput == null ? toCall : (task, value) =>
            {
                ResponseMessage<TRet> response = toCall(task, value);
                if (response.IsNotNull() && response.ResultInfo.IsNotNull() && response.ResultInfo.IsSuccess)
                    task.ProgressTask.UpdateCompletion(1.0, taskCompleteOutput);
                return response;
            };
            return new TaskRet<TData, TRet>(this, call, data, userToken, image, title);
        }

        public TaskRet<TData1, TData2, TRet> CreateTask<TData1, TData2, TRet>(Func<LongTaskData, TData1, TData2, ResponseMessage<TRet>> toCall, TData1 data1, TData2 data2, object userToken, Image image, string title, string successText = null)
        {
            return new TaskRet<TData1, TData2, TRet>(this, toCall, data1, data2, userToken, image, title);
        }

        public TaskAsync CreateTask(object userToken, Image image, string title)
        {
            return new TaskAsync(this, userToken, image, title);
        }
        #endregion

        /// <summary>
        /// Cancels every task of this manager.
        /// </summary>
        public void CancelTask()
        {
            foreach (Task task in GetTasks())
                task.CancelTask();
        }

        private Task[] GetTasks()
        {
            lock (m_tasks)
                return m_tasks.ToArray();
        }

        /// <summary>
        /// Called by a task when it starts to run.
        /// </summary>
        internal void RecordTask(Task task)
        {
            object window;
            lock (m_tasks)
            {
                if (!m_tasks.Contains(task))
                    m_tasks.Add(task);
                window = m_window;
            }
            if (window.IsNotNull())
                AddTask(window, task);
        }

        private static void AddTask(object window, Task task)
        {
            ((ProgressWindowWpf)window).AddTask(task);
        }

        /// <summary>
        /// Shows the progress window. Called on the main thread it returns only when the recorded
        /// tasks have ended; called elsewhere it returns at once.
        /// </summary>
        internal void ShowDialog()
        {
            if (MainContext.IsNull() || !MainContext.Equals(ThreadInvoker.Current))
            {
                if (MainContext.IsNull())
                    ShowWindow_GUI();
                else
                    MainContext.BeginThreadInvoke(new Action(ShowWindow_GUI));
                return;
            }

            ShowWindow_GUI();
            // The tasks run on other threads and may call back into this thread, so it keeps
            // handling messages while it waits.
            while (!AllTasksEnded())
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        private bool AllTasksEnded()
        {
            foreach (Task task in GetTasks())
            {
                if (!task.LastEvent.IsEnding)
                    return false;
            }
            return true;
        }

        private void ShowWindow_GUI()
        {
            try
            {
                ShowProgressWindow_GUI();
            }
            catch (Exception e) when (e is FileNotFoundException || e is TypeLoadException)
            {
                // WPF is missing (Mono): the tasks run and report their progress without the window.
                if (logger.IsWarnEnabled)
                    logger.Warn("The progress window cannot be shown", e);
            }
            m_dialogShown.Set();
        }

        private void ShowProgressWindow_GUI()
        {
            if (m_window.IsNull())
            {
                var window = new ProgressWindowWpf(this, m_title);
                window.Topmost = EnumHelper.IsBitSetUInt32(m_options, LongTaskOptions.TopMost);
                foreach (Task task in GetTasks())
                    window.AddTask_GUI(task);
                lock (m_tasks)
                    m_window = window;
            }
            ((ProgressWindowWpf)m_window).Show();
        }

        #region Showing errors
        public void ShowIfError(ResultInfo result)
        {
            ShowIfError(result, CurrentTopWindow, MainContext, false);
        }

        public void ShowIfError(ResultInfo result, bool showIfPriorKnown)
        {
            ShowIfError(result, CurrentTopWindow, MainContext, showIfPriorKnown);
        }

        public static void ShowIfError(ResultInfo result, IWin32Window window)
        {
            ShowIfError(result, window, ThreadInvoker.Current, false);
        }

        public static void ShowIfError(ResultInfo result, IWin32Window window, bool showIfPriorKnown)
        {
            ShowIfError(result, window, ThreadInvoker.Current, showIfPriorKnown);
        }

        public static void ShowIfError(ResultInfo result, IWin32Window window, ThreadInvoker mainContext)
        {
            ShowIfError(result, window, mainContext, false);
        }

        /// <summary>
        /// Shows a failed result in a ResultInfoForm on the main thread. Successes and cancels show
        /// nothing; a result shown before is shown again only when showIfPriorKnown is true.
        /// </summary>
        private static void ShowIfError(ResultInfo result, IWin32Window window, ThreadInvoker mainContext, bool showIfPriorKnown)
        {
            if (result.IsNull() || result.IsSuccess || result.IsCanceled)
                return;
            object known;
            lock (s_shownResults)
            {
                if (!showIfPriorKnown && s_shownResults.TryGetValue(result, out known))
                    return;
                s_shownResults.Remove(result);
                s_shownResults.Add(result, null);
            }
            Action show = () =>
            {
                using (var form = new ResultInfoForm(result))
                    form.ShowDialog(window);
            };
            RunOnMainThread(mainContext, show);
        }

        void ITaskManager.ShowReplyError(ReplyResponseMessage response, string question)
        {
            ShowReplyError(response, question, true, null, CurrentTopWindow, MainContext);
        }

        void ITaskManager.ShowReplyError(ReplyResponseMessage response, string question, ITask retryAbortTask)
        {
            ShowReplyError(response, question, true, retryAbortTask, CurrentTopWindow, MainContext);
        }

        void ITaskManager.ShowReplyError(ReplyResponseMessage response, string question, bool allowIgnoreError, ITask retryAbortTask)
        {
            ShowReplyError(response, question, allowIgnoreError, retryAbortTask, CurrentTopWindow, MainContext);
        }

        public static void ShowReplyError(ReplyResponseMessage response, string question, bool allowIgnoreError, ITask retryAbortTask)
        {
            ShowReplyError(response, question, allowIgnoreError, retryAbortTask, null, ThreadInvoker.Current);
        }

        /// <summary>
        /// Asks the user what to do about an error; the form writes the answer to response.Reply.
        /// </summary>
        private static void ShowReplyError(ReplyResponseMessage response, string question, bool allowIgnoreError, ITask retryAbortTask, IWin32Window window, ThreadInvoker mainContext)
        {
            Action show = () =>
            {
                using (var form = new ResultInfoForm(response, question, allowIgnoreError, retryAbortTask))
                    form.ShowDialog(window);
            };
            RunOnMainThread(mainContext, show);
        }

        private static void RunOnMainThread(ThreadInvoker mainContext, Action action)
        {
            if (mainContext.IsNull() || mainContext.Equals(ThreadInvoker.Current))
                action();
            else
                mainContext.TryThreadInvoke(ThreadInvoker.InfiniteTimeout, action);
        }
        #endregion
    }
}

/*
 * Declares a long-running task as the task manager sees it: display image and title, connection,
 * Run and CancelTask, start/stop and retry/abort events, and error members, with AllowIgnoreError
 * and RetryAbortTask shaping how a failed reply is handled.
 */
using System;
using System.Drawing;
using ElnoVan;

namespace BRIROTO.BasicObjects
{
    public interface ITask
    {
        Image Image { get; set; }

        string Title { get; set; }

        string ErrorQuestion { get; set; }

        ITaskManager TaskManager { get; }

        IConnection Connection { get; set; }

        ITask RetryAbortTask { get; set; }

        LongTaskData TaskData { get; }

        TaskEventArgs LastEvent { get; }

        void AbortError(ResultInfo result);

        void RetryError();

        ResponseMessage Run();

        void CancelTask();

        event EventHandler<TaskEventArgs> StartStop;

        event EventHandler<RetryAbortEventArgs> RetryAbort;

        void ErrorEncountered(ReplyResponseMessage reply);

        event EventHandler<ReplyResponseMessage> ErrorOccurred;

        bool AllowIgnoreError { get; set; }
    }
}

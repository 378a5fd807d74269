/*
 * Checks two base pieces of the drive code: the AsaKey's text form and ordering, and the retry,
 * abort and progress behaviour of LongTaskData and ProgressTask. The LongTaskData tests steer the
 * task through its ErrorOccurred event. Its handler sets the error reply to choose whether a
 * failed attempt is retried or aborted.
 */
using System;
using BRIROTO.BasicObjects;
using BRIROTO.Cip.Basic;
using ElnoVan;
using Xunit;

namespace DriveBase.Tests
{
    public class CipAndLongTaskTests
    {
        [Fact]
        public void AsaKeyFormatsAndCompares()
        {
            // Each field prints as fixed-width hex: 0x0001, 0x000C and 0x0036 as four digits each,
            // then 3 and 2 as two each, giving "0001000C00360302".
            var key = new AsaKey(0x0001, 0x000C, 0x0036, 3, 2);
            Assert.Equal("0001000C00360302", key.String);
            Assert.True(key == new AsaKey(0x0001, 0x000C, 0x0036, 3, 2));
            // Keys that differ only in the third field order by it: 0x0036 against 0x0037 gives a
            // negative result.
            Assert.True(key.CompareTo(new AsaKey(0x0001, 0x000C, 0x0037, 3, 2)) < 0);
        }

        [Fact]
        public void TryTaskRetriesWhenTheHandlerAsksForIt()
        {
            var data = new LongTaskData("token");
            int attempts = 0;
            // Asks for a retry while fewer than three attempts were made; the attempt below fails
            // on attempts 1 and 2 and succeeds on 3, so exactly three calls run.
            data.ErrorOccurred += (s, e) => { if (attempts < 3) e.Value.ErrorReply.Reply = new RetryResult(); };
            ResponseMessage response = data.TryTask(() => new ResponseMessage(null,
                ++attempts < 3 ? new ResultInfo(new ResultInfoErrorText("Busy", "Try again")) : ResultInfo.GetSuccessResult(), DateTime.UtcNow));
            Assert.True(response.ResultInfo.IsSuccess);
            Assert.Equal(3, attempts);
            // The user token given to LongTaskData comes back on the response.
            Assert.Equal("token", response.UserToken);

            var failing = new LongTaskData("token");
            // With no handler attached nothing asks for a retry, so the first failure ends the
            // task as a NonResult.
            var result = failing.TryTask(() => new ResponseMessage(null, new ResultInfo(new ResultInfoErrorText("Busy", "No")), DateTime.UtcNow));
            Assert.False(result.ResultInfo.IsSuccess);
            Assert.IsType<NonResult>(result.ResultInfo);
        }

        [Fact]
        public void ErrorHandledInsideTheEventReleasesTheTask()
        {
            // The handler answers at once, before ErrorEncountered starts waiting for it.
            var data = new LongTaskData("token");
            // The handler marks the error as handled by the user and reports it handled at once,
            // from inside the event.
            EventHandler<EventArgs<TaskErrorInfo>> handler = (s, e) => { e.Value.UserWillHandle = true; data.UserHandledError(); };
            data.ErrorOccurred += handler;
            var run = System.Threading.Tasks.Task.Run(() => data.ErrorEncountered(
                new ReplyResponseMessage(null, new ResultInfo(new ResultInfoErrorText("Busy", "No")), DateTime.UtcNow)));
            // The run gets ten seconds; Cancel is set before the assert so a task still waiting is
            // released and not left running.
            bool returned = run.Wait(10000);
            data.ProgressTask.Cancel = true;
            Assert.True(returned);
            // Keeps the handler delegate referenced until the test's end.
            GC.KeepAlive(handler);
        }

        [Fact]
        public void AbortReplyEndsTheTaskWithItsError()
        {
            var data = new LongTaskData("token");
            int attempts = 0;
            // AbortReply sets the reply so the failed attempt is not retried.
            EventHandler<EventArgs<TaskErrorInfo>> handler = (s, e) => ReplyResponseMessage.AbortReply(e.Value.ErrorReply);
            data.ErrorOccurred += handler;
            ResponseMessage response = data.TryTask(() => new ResponseMessage(null,
                ++attempts < 2 ? new ResultInfo(new ResultInfoErrorText("Busy", "No")) : ResultInfo.GetSuccessResult(), DateTime.UtcNow));
            // Only the first attempt ran, so its "Busy" error is what the response carries.
            Assert.Equal(1, attempts);
            Assert.False(response.ResultInfo.IsSuccess);
            Assert.Equal("Busy", response.ResultInfo.ErrorMessage.Header);
            GC.KeepAlive(handler);
        }

        [Fact]
        public void ProgressUpdateCarriesTheTopLevelTask()
        {
            var root = new ProgressTask(null, "token");
            var tops = new System.Collections.Generic.List<string>();
            EventHandler<ProgressUpdateInfo> handler = (s, e) => tops.Add(e.TopLevelTask);
            root.Update += handler;
            // The root is split into two sub-tasks of equal weight, and the first one is used.
            ProgressTask step = root.CreateSubTasks(new uint[] { 1, 1 })[0];
            root.UpdateCompletion("Load");
            step.UpdateCompletion(0.5, "Step 2");
            // Both updates, the root's own and the sub-task's, report the root's "Load" as the
            // top-level task.
            Assert.Equal(new[] { "Load", "Load" }, tops);
            GC.KeepAlive(handler);
        }
    }
}

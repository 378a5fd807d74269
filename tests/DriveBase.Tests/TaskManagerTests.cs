using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using BRIROTO.BasicObjects;
using BRIROTO.GUI.Utilities;
using ElnoVan;
using Xunit;

namespace DriveBase.Tests
{
    public class TaskManagerTests
    {
        [Fact]
        public void TaskRunsWithProgressAndEnds()
        {
            var manager = new TaskManager(null, LongTaskOptions.AutoCloseProgress, "Upload");
            var events = new List<string>();
            var progress = new List<double>();
            var task = manager.CreateTask<int, int>((data, value) =>
            {
                data.ProgressTask.UpdateCompletion(0.5, "half");
                return new ResponseMessage<int>(data.UserToken, ResultInfo.GetSuccessResult(), value * 2, DateTime.UtcNow);
            }, 21, "token", null, "Doubling", taskCompleteOutput: @"AB_ETH-1\127.0.0.2");
            task.StartStop += (s, e) => events.Add(e.IsStarting ? "start" : "end");
            // PercentDone is recorded as a fraction: UpdateCompletion(0.5) shows as 0.5.
            task.TaskData.ProgressTask.Update += (s, e) => progress.Add(task.TaskData.ProgressTask.PercentDone);

            ResponseMessage<int> response = task.Run();

            Assert.True(response.ResultInfo.IsSuccess);
            Assert.Equal(42, response.ResponseData);
            // Exactly one start followed by one end.
            Assert.Equal(new[] { "start", "end" }, events);
            Assert.Contains(0.5, progress);
            // the task's output once it has succeeded: its last progress line
            Assert.Equal(@"AB_ETH-1\127.0.0.2", task.TaskData.ProgressTask.CurrentTask);
            Assert.True(task.LastEvent.IsEnding);
        }

        [Fact]
        public void ExceptionInTaskBecomesItsResult()
        {
            var manager = new TaskManager(null, LongTaskOptions.None, "Download");
            // The exception does not escape Run; it returns inside an ExceptionResult.
            var task = manager.CreateTask(data => { throw new InvalidOperationException("broken"); }, null, null, "Failing");
            ResponseMessage response = task.Run();
            Assert.IsType<ExceptionResult>(response.ResultInfo);
            Assert.Equal("broken", ((ExceptionResult)response.ResultInfo).Exception.Message);
        }

        [Fact]
        public void CanceledTaskReportsCancel()
        {
            var manager = new TaskManager(null, LongTaskOptions.None, "Cancel");
            TaskRegular task = null;
            // A cancel during the run overrides the task's own success result.
            task = manager.CreateTask(data => { manager.CancelTask(); return new ResponseMessage(null, ResultInfo.GetSuccessResult(), DateTime.UtcNow); }, null, null, "Canceled");
            Assert.True(task.Run().ResultInfo.IsCanceled);
        }

        [Fact]
        public void BeginWhileRunningGivesItsCallbackTheError()
        {
            // A task begun again while it runs cannot restart; the callback gets that error on the
            // Begin thread instead of the exception ending the process.
            var manager = new TaskManager(null, LongTaskOptions.None, "Twice");
            ResponseMessage plain = null;
            ResponseMessage<int> typed = null;
            TaskRegular task = null;
            TaskRet<int, int> typedTask = null;
            task = manager.CreateTask(data =>
            {
                var done = new ManualResetEvent(false);
                task.Begin(null, r => { plain = r; done.Set(); });
                // Bounded wait: a callback that never comes fails the assertions below instead of
                // hanging the run.
                done.WaitOne(10000);
                return new ResponseMessage(null, ResultInfo.GetSuccessResult(), DateTime.UtcNow);
            }, null, null, "Plain");
            typedTask = manager.CreateTask<int, int>((data, value) =>
            {
                var done = new ManualResetEvent(false);
                typedTask.Begin(null, r => { typed = r; done.Set(); });
                done.WaitOne(10000);
                return new ResponseMessage<int>(data.UserToken, ResultInfo.GetSuccessResult(), value, DateTime.UtcNow);
            }, 7, title: "Typed");

            // The outer runs still succeed; only the nested Begin fails.
            Assert.True(task.Run().ResultInfo.IsSuccess);
            Assert.True(typedTask.Run().ResultInfo.IsSuccess);

            // The ?. makes a missing callback a failed assertion, not a NullReferenceException.
            Assert.IsType<InvalidOperationException>(Assert.IsType<ExceptionResult>(plain?.ResultInfo).Exception);
            Assert.IsType<InvalidOperationException>(Assert.IsType<ExceptionResult>(typed?.ResultInfo).Exception);
        }
    
        [Fact]
        public void ErrorResultOpensResultInfoFormWithItsText()
        {
            var result = new ResultInfo(new ResultInfoErrorText("Upload failed", "The device did not answer.", new[] { "Unplugged." }, new string[0]));
            using (var form = new ResultInfoForm(result))
            {
                form.Show();
                Application.DoEvents();
                // Searches child controls as well.
                string text = form.Controls.Find("ResultRichTextBox", true).Single().Text;
                Assert.Equal("Upload failed", form.Text.Trim());
                Assert.Contains("The device did not answer.", text);
                Assert.Contains("Unplugged.", text);
                Assert.True(form.Controls.Find("buttonOk", true).Single().Visible);
                // A plain error result offers OK only, never Retry.
                Assert.False(form.Controls.Find("buttonRetry", true).Single().Visible);
                form.Close();
            }
        }
    }
}

// Example: a task run through TaskManager reports its progress and ends with an error; the
// error opens ResultInfoForm. Pass a number of seconds to close the form by itself.
using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using BRIROTO.BasicObjects;
using BRIROTO.GUI.Utilities;

static class Program
{
    [STAThread]
    static void Main(string[] args)
    {
        var manager = new TaskManager(null, LongTaskOptions.AutoCloseProgress, "Example");
        var task = manager.CreateTask(data =>
        {
            for (int step = 1; step <= 4; step++)
            {
                Thread.Sleep(100);
                // Dividing by 4.0 keeps the fraction: steps 1 to 4 give 0.25, 0.5, 0.75 and 1.0.
                // Integer division would give 0 until the last step.
                data.ProgressTask.UpdateCompletion(step / 4.0, "Step " + step);
            }
            return new ResponseMessage(data.UserToken, new ResultInfo(new ResultInfoErrorText("Upload failed",
                "The device did not answer.", new[] { "The cable is unplugged." }, new[] { "Check the cable." })), DateTime.UtcNow);
        }, null, null, "Upload");
        // Both handlers are attached before Run, so the start and every progress update are
        // printed.
        task.TaskData.ProgressTask.Update += (s, e) => Console.WriteLine("Progress {0:P0} {1}", task.TaskData.ProgressTask.PercentDone, task.TaskData.ProgressTask.CurrentTask);
        task.StartStop += (s, e) => Console.WriteLine(e.IsStarting ? "Task started" : "Task ended: " + (e.EndingResponse.ResultInfo.IsSuccess ? "success" : "error"));

        ResponseMessage response = task.Run();

        if (args.Length > 0)
        {
            // The argument is in seconds. For example, "3" gives 3000 ms. A non-numeric argument
            // makes int.Parse throw.
            var timer = new System.Windows.Forms.Timer { Interval = int.Parse(args[0]) * 1000 };
            timer.Tick += (s, e) =>
            {
                // ToArray takes a snapshot, because closing a form removes it from OpenForms
                // during the loop.
                foreach (var form in Application.OpenForms.Cast<Form>().ToArray())
                {
                    // First() throws if the form has no control named ResultRichTextBox.
                    Console.WriteLine("Shown: {0} - {1}", form.Text, form.Controls.Find("ResultRichTextBox", true).First().Text.Replace("\n", " | "));
                    form.Close();
                }
            };
            // The timer is started before ShowIfError, so it is already running while the error
            // form is up.
            timer.Start();
        }
        TaskManager.ShowIfError(response.ResultInfo, null);
    }
}

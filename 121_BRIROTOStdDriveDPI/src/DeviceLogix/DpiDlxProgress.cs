/*
 * Drives a progress window for the DeviceLogix editor through IDlxProgressDlg. Show starts a
 * background thread that creates and runs a long task; the task body publishes its LongTaskData in
 * TaskData and then blocks on resetEvent until Hide signals it. While TaskData is set, SetMessage,
 * SetPosition and Step push completion into the task, and Step also passes a user cancel on to the
 * owner's editor messaging. Range, position, message and title are kept locally for GetRange,
 * GetPosition and the task title.
 */
using System;
using System.Diagnostics;
using BRIROTO.DeviceLogix;
using System.Threading;
using ElnoVan;
using System.Windows.Forms;
using BRIROTO.GUI.Utilities;
using BRIROTO.BasicObjects;
using System.Runtime.InteropServices;


namespace BRIROTO.StdDrive.DPI.DeviceLogix
{
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("67F0C8CB-39D4-4601-A1FC-57E48BD16731")]
    public class DpiDlxProgress : IDlxProgressDlg
    {
        public ThreadInvoker GuiThread { get; set; }
        public LongTaskData TaskData { get; set; }

        uint m_rangeMin;
        uint m_rangeMax;
        uint m_currentPos;
        string m_message;
        string m_title;
        /// <summary>
        /// Starts unsignaled; Show resets it and Hide sets it to release the waiting task body.
        /// </summary>
        AutoResetEvent resetEvent = new AutoResetEvent(false);
        IAsyncResult result;

        DpiDeviceLogix m_owner;

        public DpiDlxProgress(DpiDeviceLogix owner)
        {
            TaskData = null;

            m_rangeMin = 0;
            m_rangeMax = 0;
            m_currentPos = 0;
            m_message = string.Empty;
            m_title = "DeviceLogix";
            
            GuiThread = null;
            m_owner = owner;
        }

        public HResult GetPosition(out uint position)
        {
            position = m_currentPos;
            return HResult.S_OK;
        }

        public HResult GetRange(out uint min, out uint max)
        {
            min = m_rangeMin;
            max = m_rangeMax;
            return HResult.S_OK;
        }

        public HResult Hide()
        {
            // Signals before clearing TaskData, so the blocked task body returns and its task
            // ends.
            resetEvent.Set();

            if (result.IsNotNull())
            {
                Process.GetCurrentProcess().SynchronizingObject.EndInvoke(result);
                result = null;
            }

            TaskData = null;

            return HResult.S_OK;
        }

        public HResult SetCaption(string title)
        {
            m_title = title;
            return HResult.S_OK;
        }

        public HResult SetMessage(string message)
        {
            m_message = message;

            if (!ReferenceEquals(TaskData, null))
            {
                TaskData.ProgressTask.UpdateCompletion(message);
            }
            return HResult.S_OK;
        }
        public HResult SetPosition(uint position)
        {
            m_currentPos = position;

            if (!ReferenceEquals(TaskData, null))
            {
                // Completion is the position divided by the range width; with a range of 0 to 200,
                // position 50 gives 0.25.
                TaskData.ProgressTask.UpdateCompletion(
                        ((1.0) * (position / (double)(m_rangeMax - m_rangeMin))), m_message);
            }
            return HResult.S_OK;
        }
        public HResult SetRange(uint min, uint max)
        {
            m_rangeMin = min;
            m_rangeMax = max;
            return HResult.S_OK;
        }

        public HResult Show(IntPtr hwndParent)
        {
            // A new window is opened only when no task is active, so repeated Show calls reuse the
            // running one.
            if (ReferenceEquals(TaskData, null))
            {
                ShowNewProgressDialog(hwndParent);
            }

            return HResult.S_OK;
        }

        private void ShowNewProgressDialog(IntPtr hwndParent)
        {
            Win32WindowWrapper winWrapper = null;
            if (hwndParent != IntPtr.Zero)
            {
                winWrapper = new Win32WindowWrapper(hwndParent);
            }
            else
            {
                winWrapper = new Win32WindowWrapper(Process.GetCurrentProcess().MainWindowHandle);
            }
            resetEvent.Reset();
            // The manager is created with a cancel button, and a background thread runs the task
            // so that this call returns at once.
            TaskManager manager = new TaskManager(winWrapper, GuiThread, LongTaskOptions.ShowCancelButton, string.Empty);
            Thread th = new Thread(new ParameterizedThreadStart(func));
            th.IsBackground = true;
            th.Start(manager);
        }

        private void func(object o)
        {
            TaskManager manager = o as TaskManager;


            // The task runs func2 as its body and uses the device image and the current title, so
            // a caption must be set through SetCaption before Show to take effect.
            manager.CreateTask(func2,
                null,
                m_owner.DeviceInfo.Image,
                m_title).Run();
            

        }

        private ResponseMessage func2(LongTaskData o)
        {
            // Progress updates start once this is published; until then, SetPosition and Step only
            // update the local fields.
            TaskData = o;

            resetEvent.WaitOne();

            // Clear this task's data so the next Show can open a new window.
            if (ReferenceEquals(TaskData, o))
            {
                TaskData = null;
            }

            return new ResponseMessage(null, ResultInfo.GetSuccessResult(), DateTime.UtcNow);
        }

        public HResult Step()
        {
            m_currentPos++;

            if (!ReferenceEquals(TaskData, null))
            {
                // A cancel from the window becomes the UserCanceled flag on the owner's
                // CommAccess, which must be a DpiDlxEditorMessaging; its next TransmitMessage then
                // aborts.
                if (TaskData.ProgressTask.Cancel)
                {
                    ((DpiDlxEditorMessaging)m_owner.CommAccess).UserCanceled = true;
                }
                TaskData.ProgressTask.UpdateCompletion(
                        ((1.0) * (m_currentPos / (double)(m_rangeMax - m_rangeMin))), m_message);
            }

            return HResult.S_OK;
        }
    }
}

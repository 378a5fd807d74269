using System;
using System.Threading;
using System.Windows.Forms;
using ElnoVan;
using Xunit;

namespace ElnoVan.Tests
{
    public class ThreadInvokerTests
    {
        [Fact]
        public void PostableContext_RunsPostedAndInvokedWorkOnItsLoopThread()
        {
            PostableContext context = null;
            int loopThread = 0;
            var ready = new ManualResetEvent(false);
            var thread = new Thread(() =>
            {
                // The context is made on the loop thread itself, so posted work runs there.
                context = new PostableContext();
                loopThread = Thread.CurrentThread.ManagedThreadId;
                ready.Set();
                // Application.Run blocks until ExitThread ends the loop.
                Application.Run(context);
            });
            // Background so a hung loop can't keep the test process alive.
            thread.IsBackground = true;
            // A Windows Forms message loop needs an STA thread.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            // Waits until context and loopThread are set before the test thread reads them.
            Assert.True(ready.WaitOne(10000));

            ThreadInvoker loopInvoker = null;
            int postedOn = 0;
            var posted = new ManualResetEvent(false);
            // x is the posted argument 0, so adding it leaves the thread id unchanged and shows
            // Post passes it through.
            context.Post(new Action<int>(x =>
            {
                postedOn = Thread.CurrentThread.ManagedThreadId + x;
                loopInvoker = ThreadInvoker.Current;
                posted.Set();
            }), 0);
            Assert.True(posted.WaitOne(10000));
            Assert.Equal(loopThread, postedOn);
            Assert.True(loopInvoker.CanInvoke);
            // The test thread's invoker must not equal the loop thread's.
            Assert.False(ThreadInvoker.Current.Equals(loopInvoker));

            int ranOn;
            Assert.True(loopInvoker.TryThreadInvoke(TimeSpan.FromSeconds(10), () => Thread.CurrentThread.ManagedThreadId, out ranOn));
            Assert.Equal(loopThread, ranOn);

            // An exception of the invoked method comes back to the waiting caller.
            Assert.Throws<InvalidOperationException>(() =>
                loopInvoker.TryThreadInvoke(TimeSpan.FromSeconds(10), new Action(() => { throw new InvalidOperationException(); })));

            // ExitThread is posted so it runs on the loop thread and ends Application.Run.
            context.Post(new Action(context.ExitThread));
            Assert.True(thread.Join(10000));
        }
    }
}
